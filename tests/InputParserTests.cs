/*
 * Tests InputParser: colouring a grid between two colours, reading a file of many frames, and
 * rejecting grids that have too few values.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using InputParsing;
using Xunit;

namespace Tests
{
    public class InputParserTests
    {
        private static StreamReader Reader(string text)
        {
            return new StreamReader(new MemoryStream(Encoding.ASCII.GetBytes(text)));
        }

        [Fact]
        public void ParseToBitmapClampsToTheRangeBetweenTwoColours()
        {
            // The range 2..8 clamps 0 up to 2, giving red, and 10 down to 8, giving blue. The
            // value 5 lies halfway, (5-2)/6 = 0.5, so red and blue each get 127.
            BitmapResult result = InputParser.Instance.ParseToBitmap(Reader("1 3\n0 5 10"), Color.Red, Color.Blue, 2, 8);

            Assert.Equal(2, result.MinValue);
            Assert.Equal(8, result.MaxValue);
            Assert.Equal(Color.Red.ToArgb(), result.Bitmap.GetPixel(0, 0).ToArgb());
            Assert.Equal(Color.FromArgb(127, 0, 127).ToArgb(), result.Bitmap.GetPixel(1, 0).ToArgb());
            Assert.Equal(Color.Blue.ToArgb(), result.Bitmap.GetPixel(2, 0).ToArgb());
        }

        [Fact]
        public void EqualValuesTakeTheStartColour()
        {
            // An all-zero grid has no range, so every value takes the start colour.
            BitmapResult result = InputParser.Instance.ParseToBitmap(new float[2, 1], Color.Red, Color.White);

            Assert.Equal(Color.Red.ToArgb(), result.Bitmap.GetPixel(1, 0).ToArgb());
        }

        [Fact]
        public void ParseOneBigFileReadsOneFramePerLine()
        {
            using (TempFolder folder = new TempFolder())
            {
                // The header 2 1 2 gives two frames of two values each. The minus sign of -4 is
                // dropped, so the second frame reads 3 and 4.
                float[][,] frames = InputParser.Instance.ParseOneBigFile(folder.Write("big.txt", "2 1 2\n1 2\n3 -4\n")).ToArray();

                Assert.Equal(2, frames.Length);
                Assert.Equal(new float[] { 1, 2 }, frames[0].Cast<float>());
                Assert.Equal(new float[] { 3, 4 }, frames[1].Cast<float>());
                // The first dimension holds the row's two values, not the single row.
                Assert.Equal(2, frames[1].GetLength(0));
            }
        }

        [Fact]
        public void TooFewValuesRaiseInvalidDataException()
        {
            Assert.Throws<InvalidDataException>(() => InputParser.Instance.ParseToMatrix(Reader("2 2\n1 2 3")));
            using (TempFolder folder = new TempFolder())
            {
                string file = folder.Write("big.txt", "1 2 2\n1 2 3\n");
                // The file promises four values per frame but gives three. ToArray reads every
                // frame inside the lambda, so the exception is raised there.
                Assert.Throws<InvalidDataException>(() => InputParser.Instance.ParseOneBigFile(file).ToArray());
            }
        }
    }
}
