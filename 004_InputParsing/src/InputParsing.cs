/*
 * Converts whitespace-separated numeric text into float grids and renders grids as 24-bit
 * colour-gradient bitmaps. GetFloatsFromFile reads one grid per stream, and ParseOneBigFile reads
 * many grids, one per line. Both paths store absolute values. Every ParseToBitmap overload funnels
 * into the array-and-colours overload, which finds the data range within optional bounds and hands
 * it to FillBitmap to interpolate each pixel between two colours. One shared instance is exposed
 * through Instance, and its fields are only read after construction.
 */
using System;
using System.IO;
using System.Globalization;
using System.Drawing;
using System.Drawing.Imaging;

namespace InputParsing
{
    public class InputParser
    {
        /// <summary>
        /// Volatile plus the second null check inside the lock make concurrent first calls create a
        /// single instance and never observe a partly built one.
        /// </summary>
        private static volatile InputParser _instance;
        private static readonly object SyncRoot = new object();

        public static InputParser Instance
        {
            get
            {
                if (_instance == null)
                {
                    lock (SyncRoot)
                    {
                        if (_instance == null)
                            _instance = new InputParser();
                    }
                }
                return _instance;
            }
        }

        private readonly char[] _separators = new char[] { ' ', '\t', '\n', '\r' };
        /// <summary>
        /// A fixed en-US format with user overrides off, so "1.5" parses with a dot decimal
        /// separator whatever the machine culture.
        /// </summary>
        private static NumberFormatInfo _numberFormat = 
            new CultureInfo("en-US", false).NumberFormat;



        /// <summary>
        /// Clamps each element to [min, max] and maps it linearly from minColor to maxColor into a
        /// locked 24bpp bitmap. The bitmap's width is the first array dimension and its height the
        /// second.
        /// </summary>
        private unsafe BitmapResult FillBitmap(float[,] numbers, float min, float max, Color minColor, Color maxColor)
        {
            // Gradient step per unit of value. For example, black to white over 0..10 gives 25.5
            // per unit, so 4 becomes 102. When all values are equal the step is 0: minColor.
            float redVal = max > min ? (maxColor.R - minColor.R) / (max - min) : 0;
            float greenVal = max > min ? (maxColor.G - minColor.G) / (max - min) : 0;
            float blueVal = max > min ? (maxColor.B - minColor.B) / (max - min) : 0;
            
            Bitmap image = new Bitmap(numbers.GetLength(0), numbers.GetLength(1), PixelFormat.Format24bppRgb);
            BitmapData imgdata = image.LockBits(new Rectangle(new Point(0, 0), image.Size), ImageLockMode.ReadWrite, PixelFormat.Format24bppRgb);
            byte* ptr = (byte*)imgdata.Scan0;
            byte minRed = minColor.R;
            byte minGreen = minColor.G;
            byte minBlue = minColor.B;
            for (int y = 0; y < image.Height; y++)            // for each line
            {
                for (int x = 0; x < image.Width; x++)        // for each pixel
                {
                    float currNumber = numbers[x, y];
                    if (currNumber < min)
                    {
                        currNumber = min;
                    }
                    else if (currNumber > max)
                    {
                        currNumber = max;
                    }
                    float relValue = currNumber - min;
                    // 24bpp pixels are laid out blue, green, red in memory, so red goes to offset
                    // 2 and blue to offset 0.
                    ptr[2] = (byte)(minRed + (relValue) * redVal);
                    ptr[1] = (byte)(minGreen + (relValue) * greenVal);
                    ptr[0] = (byte)(minBlue + (relValue) * blueVal);
                    ptr += 3;
                }
                // Rows are padded to Stride bytes, and skipping the padding puts ptr at the start
                // of the next row. For example, width 5 gives 15 data bytes with stride 16, so 1
                // byte is skipped.
                ptr += imgdata.Stride - imgdata.Width * 3;
            }
            // Pixels written through ptr only take effect in the bitmap once it is unlocked.
            image.UnlockBits(imgdata);
            return new BitmapResult() { Bitmap = image, MaxValue = max, MinValue = min };
        }

        /// <summary>
        /// The first header value becomes the second array dimension and varies fastest in the
        /// value list. For header "2 3" the array is [3,2], and element [x,y] is read from index
        /// x*2+y.
        /// </summary>
        private float[,] GetFloatsFromFile(StreamReader reader)
        {
            string[] strings = reader.ReadLine().Split(
               _separators, StringSplitOptions.RemoveEmptyEntries);
            // Header values are parsed as floats and truncated, so "3.7" gives 3. A header with
            // fewer than two tokens throws on indexing.
            int height = (int)float.Parse(strings[0], _numberFormat);
            int width = (int)float.Parse(strings[1], _numberFormat);
            strings = reader.ReadToEnd().Split(_separators, StringSplitOptions.RemoveEmptyEntries);
            // The long product keeps a large header from overflowing int. Values beyond
            // width*height are ignored.
            if (height < 0 || width < 0 || (long)width * height > strings.Length)
            {
                throw new InvalidDataException("The grid size does not match the number of values in the input.");
            }
            float[,] numbers = new float[width, height];
            for (int x = 0; x < width; x++)
            {
                for (int y = 0; y < height; y++)
                {
                    float value = float.Parse(strings[x * height + y], _numberFormat);
                    // Negative values are stored as their absolute value, so -2.5 becomes 2.5.
                    if (value < 0)
                    {
                        value = -value;
                    }
                    numbers[x, y] = value;
                }
            }
            return numbers;

        }

        /// <summary>
        /// Parses the stream, then renders between the given colours. The overloads without colours
        /// use black to white.
        /// </summary>
        public BitmapResult ParseToBitmap(StreamReader reader, Color minColor, Color maxColor,float minValue=float.MinValue,float maxValue=float.MaxValue)
        {
            float[,] numbers = GetFloatsFromFile(reader);
            return ParseToBitmap(numbers, minColor, maxColor, minValue, maxValue);
        }

        public BitmapResult ParseToBitmap(StreamReader reader, float minValue = float.MinValue, float maxValue = float.MaxValue)
        {
            float[,] numbers = GetFloatsFromFile(reader);
            return ParseToBitmap(numbers, Color.Black, Color.White, minValue, maxValue);
        }

        public BitmapResult ParseToBitmap(float[,] numbers, float minValue = float.MinValue, float maxValue = float.MaxValue)
        {
            return ParseToBitmap(numbers, Color.Black, Color.White, minValue, maxValue);
        }
        

        /// <summary>
        /// Clamps every element to [minValue, maxValue] and takes the min and max of the clamped
        /// values as the gradient range, so colours span the actual data rather than the bounds.
        /// Example: values 2, 4, 8 with bounds 0..5 give range 2..5, and 8 then draws as maxColor.
        /// The defaults float.MinValue and float.MaxValue leave values unclamped.
        /// </summary>
        public BitmapResult ParseToBitmap(float[,] numbers, Color minColor, Color maxColor, float minValue=float.MinValue,float maxValue=float.MaxValue)
        {
            float minRealValue = float.MaxValue, maxRealValue = float.MinValue;
            for (int i = 0; i < numbers.GetLength(0); i++)
            {
                for (int j = 0; j < numbers.GetLength(1); j++)
                {
                    float number = numbers[i, j];
                    if (number < minValue)
                    {
                        number = minValue;
                    }
                    else if (number > maxValue)
                    {
                        number = maxValue;
                    }
                    if (number < minRealValue)
                    {
                        minRealValue = number;
                    }
                    if (number > maxRealValue)
                    {
                        maxRealValue = number;
                    }
                }
            }
            return FillBitmap(numbers, minRealValue, maxRealValue, minColor, maxColor);
        }

        /// <summary>
        /// Returns the same absolute-value grid the bitmap paths use, without rendering.
        /// </summary>
        public float[,] ParseToMatrix(StreamReader reader)
        {
            return GetFloatsFromFile(reader);
        }

        /// <summary>
        /// Lazy iterator: the file opens on the first MoveNext and closes when enumeration ends or
        /// the enumerator is disposed. The header is count, height, width, and each following line
        /// holds one grid in the same x-major order as GetFloatsFromFile. A count of zero or less
        /// yields nothing.
        /// </summary>
        public System.Collections.Generic.IEnumerable<float[,]> ParseOneBigFile(string fileName)
        {
            using (StreamReader reader = new StreamReader(fileName))
            {

                string[] strings = reader.ReadLine().Split(
                   _separators, StringSplitOptions.RemoveEmptyEntries);
                int height = (int)float.Parse(strings[1], _numberFormat);
                int width = (int)float.Parse(strings[2], _numberFormat);
                int count = Int32.Parse(strings[0], _numberFormat);
                for (int i = count; i > 0; i--)
                {
                    string temp = reader.ReadLine();
                    // (temp.Length + 1) / 2 is the most values a line can hold with one-character
                    // values and single spaces. For example, "1 2 3" has length 5, giving 3, so a
                    // 2x2 grid would be rejected.
                    if (height < 0 || width < 0 || (long)width * height > (temp.Length + 1L) / 2)
                    {
                        throw new InvalidDataException("The grid size does not match the number of values in the input.");
                    }
                    float[,] numbers = new float[width, height];
                    int lastIndex = 0;
                    for (int x = 0; x < width; x++)
                    {
                        for (int y = 0; y < height; y++)
                        {
                            // Tokens are split on single spaces only, and the final token runs to
                            // the end of the line. Two spaces in a row produce an empty token,
                            // which float.Parse rejects.
                            int next = temp.IndexOf(' ', lastIndex);
                            if (next < 0)
                            {
                                next = temp.Length;
                            }
                            float value = float.Parse(temp.Substring(lastIndex, next - lastIndex), _numberFormat);
                            if (value < 0)
                            {
                                value = -value;
                            }
                            numbers[x, y] = value;
                            lastIndex = next + 1;
                        }
                    }
                    // Each grid is a fresh array, so callers may keep earlier ones while
                    // enumerating.
                    yield return numbers;
                }

            }
        }
    }

    /// <summary>
    /// MinValue and MaxValue are the range actually mapped to minColor and maxColor after clamping
    /// to the caller's bounds.
    /// </summary>
    public class BitmapResult
    {
        public Bitmap Bitmap { get; set; }
        public float MinValue { get; set; }
        public float MaxValue { get; set; }
    }
}
