/*
 * Reads E_x.txt, has the shared InputParser turn it into a bitmap with float.MinValue and
 * float.MaxValue as bounds, and saves that bitmap as bitmap.bmp.
 */
using System.Drawing;
using InputParsing;
using System.IO;
namespace BitmapCreator
{
    class Program
    {
        static void Main(string[] args)
        {
            InputParser inputParser = InputParser.Instance;
            // FileMode.Open throws if E_x.txt is missing from the working directory.
            FileStream input = new FileStream("E_x.txt", FileMode.Open, FileAccess.ReadWrite);
            BitmapResult result = inputParser.ParseToBitmap(new StreamReader(input), float.MinValue, float.MaxValue);
            input.Close();
            result.Bitmap.Save("bitmap.bmp", System.Drawing.Imaging.ImageFormat.Bmp);

        }
    }
}
