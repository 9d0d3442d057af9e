/*
 * Runs the RandomInputGenerator and BitmapCreator programs through TempFolder.Run, with a
 * temporary folder as the current one, and checks the files they write.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// Checks one generated file: height and width come first, then exactly height × width
        /// values, each at least min and below max.
        /// </summary>
        private static void AssertGrid(string file, int height, int width, float min, float max)
        {
            string[] tokens = File.ReadAllText(file).Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            Assert.Equal(new[] { height.ToString(), width.ToString() }, tokens.Take(2));
            Assert.Equal(2 + height * width, tokens.Length);
            Assert.All(tokens.Skip(2), token =>
            {
                float value = float.Parse(token, CultureInfo.GetCultureInfo("en-US"));
                Assert.InRange(value, min, max);
                Assert.NotEqual(max, value);
            });
        }

        [Fact]
        public void GeneratorWritesZeroPaddedGridFiles()
        {
            using (TempFolder folder = new TempFolder())
            {
                // The arguments are height 3, width 5, 10 files, minimum -1, maximum 1 and a name
                // pattern. The % takes the file index zero-padded to two digits, so names run from
                // E_00 to E_09.
                folder.Run("RandomInputGenerator", "3", "5", "10", "-1", "1", "E_%.txt");

                string[] files = Directory.GetFiles(Path.Combine(folder.Path, "generatedInput"));
                Assert.Equal(Enumerable.Range(0, 10).Select(i => "E_0" + i + ".txt"), files.Select(Path.GetFileName).OrderBy(name => name));
                Assert.All(files, file => AssertGrid(file, 3, 5, -1, 1));
            }
        }

        [Fact]
        public void GeneratorAsksAtPromptsWithoutArguments()
        {
            TextReader input = Console.In;
            TextWriter output = Console.Out;
            // With no arguments, the same six values are read from standard input in this order. A
            // single file gets the name P_0, with no padding.
            Console.SetIn(new StringReader("2\n3\n1\n0.5\n1.5\nP_%.txt\n"));
            // Prompts go to a writer that is thrown away. Both console streams are restored in
            // finally because they are process-wide.
            Console.SetOut(new StringWriter());
            try
            {
                using (TempFolder folder = new TempFolder())
                {
                    folder.Run("RandomInputGenerator");

                    AssertGrid(Path.Combine(folder.Path, "generatedInput", "P_0.txt"), 2, 3, 0.5f, 1.5f);
                }
            }
            finally
            {
                Console.SetIn(input);
                Console.SetOut(output);
            }
        }

        [Fact]
        public void GeneratorRejectsBadArgumentsWritingNothing()
        {
            using (TempFolder folder = new TempFolder())
            {
                // A maximum below the minimum, or a pattern without %, throws a plain Exception
                // carrying these messages.
                Assert.Equal("Максимум меньше минимума!",
                    Assert.Throws<Exception>(() => folder.Run("RandomInputGenerator", "3", "5", "2", "10", "0", "E_%.txt")).Message);
                Assert.Equal("Некорректный шаблон файла",
                    Assert.Throws<Exception>(() => folder.Run("RandomInputGenerator", "3", "5", "2", "0", "10", "E.txt")).Message);
                folder.Run("RandomInputGenerator", "3", "5", "2");

                // Neither failed run, nor the run with only three arguments, leaves any file or
                // folder behind.
                Assert.Empty(Directory.GetFileSystemEntries(folder.Path));
            }
        }

        [Fact]
        public void BitmapCreatorWritesTheGridAsBlackToWhiteBmp()
        {
            using (TempFolder folder = new TempFolder())
            {
                // A tab and CRLF separate tokens just as spaces do. The grid has 2 rows and 3
                // columns, holding the values 0 1 2 3 4 -5.
                folder.Write("E_x.txt", "2\t3\r\n0 1 2\n3 4 -5\n");

                folder.Run("BitmapCreator");

                string file = Path.Combine(folder.Path, "bitmap.bmp");
                Assert.Equal("BM", Encoding.ASCII.GetString(File.ReadAllBytes(file), 0, 2));
                using (Bitmap bitmap = new Bitmap(file))
                {
                    // The value at index x*H+y lands on pixel (x, y); -5 reads as 5, the largest.
                    Assert.Equal(new Size(3, 2), bitmap.Size);
                    Assert.Equal(Color.Black.ToArgb(), bitmap.GetPixel(0, 0).ToArgb());
                    // Index 2 lands on (1, 0). Over the range 0..5, the value 2 gives 2/5 of 255,
                    // which is 102 grey.
                    Assert.Equal(Color.FromArgb(102, 102, 102).ToArgb(), bitmap.GetPixel(1, 0).ToArgb());
                    Assert.Equal(Color.White.ToArgb(), bitmap.GetPixel(2, 1).ToArgb());
                }
            }
        }
    }
}
