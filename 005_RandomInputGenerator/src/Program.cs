/*
 * Writes a batch of text files of random floating-point numbers into a "generatedInput" directory,
 * one file per frame. Main reads height, width, frame count, minimum, maximum and a file-name
 * template from the console or from six arguments, checks them, then writes each file as a header
 * line followed by height×width values.
 */
using System;
using System.Linq;
using System.IO;
using System.Globalization;

namespace RandomInputGenerator
{
    class Program
    {
        static void Main(string[] args)
        {
            uint x, y, framecount;
            float min, max;
            string template;
            // With user overrides turned off, this format always uses '.' as the decimal point,
            // for both parsing input and writing values.
            NumberFormatInfo numberFormat = new CultureInfo("en-US", false).NumberFormat;

            // With no arguments the values are prompted in the same order as the six arguments;
            // any other argument count exits silently.
            if (args.Length == 0)
            {
                Console.WriteLine("Высота:");
                y = uint.Parse(Console.ReadLine());
                Console.WriteLine("Ширина:");
                x = uint.Parse(Console.ReadLine());
                Console.WriteLine("Количество фреймов:");
                framecount = uint.Parse(Console.ReadLine());
                Console.WriteLine("Минимальное значение:");
                min = float.Parse(Console.ReadLine(), numberFormat);
                Console.WriteLine("Максимальное значение значение:");
                max = float.Parse(Console.ReadLine(), numberFormat);
                Console.WriteLine("Шаблон файла:");
                template = Console.ReadLine();
            }
            else if (args.Length == 6)
            {
                y = uint.Parse(args[0]);
                x = uint.Parse(args[1]);
                framecount = uint.Parse(args[2]);
                min = float.Parse(args[3], numberFormat);
                max = float.Parse(args[4], numberFormat);
                template = args[5];
            }
            else
            {
                return;
            }

            if(max < min)
            {
                throw new Exception("Максимум меньше минимума!");
            }

            // The '%' is later replaced by the zero-padded frame index.
            if (template.Contains('%') == false)
            {
                throw new Exception("Некорректный шаблон файла");
            }

            DirectoryInfo dir = new DirectoryInfo("generatedInput");
            if (dir.Exists == false)
            {
                dir.Create();
            }
            Random rnd = new Random();
            float delta = max - min;
            int column = 0;
            // The padding width is the digit count of framecount, so framecount 100 gives names
            // like frame000 to frame099 for the template "frame%".
            int frameNumberLength = framecount.ToString().Length;
            for (int i = 0; i < framecount; i++)
            {
                using (StreamWriter file = new StreamWriter("generatedInput\\" + template.Replace("%", i.ToString().PadLeft(frameNumberLength, '0'))))
                {
                    // Header line: tab, height, tab, width, CRLF.
                    file.Write('\t');
                    file.Write(y);
                    file.Write('\t');
                    file.Write(x);
                    file.Write("\r\n");
                    column = 0;
                    for (int j = 0; j < x; j++)
                    {
                        for (int k = 0; k < y; k++)
                        {
                            // NextDouble is in [0, 1), so values fall in [min, max), and all equal
                            // min when min equals max.
                            double randomNumber = min + rnd.NextDouble() * delta;
                            file.Write('\t');
                            file.Write(randomNumber.ToString(numberFormat));
                            column++;
                            // Rows wrap after every fourth value. For a 3×3 frame, the 9 values
                            // give two full rows and a final single value with no trailing CRLF.
                            if (column == 4)
                            {
                                column = 0;
                                file.Write("\r\n");
                            }
                        }
                    }
                }
            }
        }
    }
}
