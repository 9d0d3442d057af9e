using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace ComputationVisualizer.Encoder
{
    /// <summary>
    /// Записывает кадры в несжатый AVI-файл (24-битный RGB).
    /// </summary>
    public static class AviEncoder
    {
        /// <summary>
        /// Every frame is taken at the size of the first one. The file holds the headers, one
        /// '00db' chunk a frame with bottom-up rows padded to 4 bytes, and the idx1 index.
        /// </summary>
        public static void Write(string fileName, int frameRate, int frameCount, Func<int, Bitmap> getFrame)
        {
            Bitmap first = getFrame(0);
            int width = first.Width;
            int height = first.Height;
            int rowSize = (width * 3 + 3) / 4 * 4;
            int frameSize = rowSize * height;
            int moviSize = 4 + frameCount * (8 + frameSize);
            // The header list 'hdrl' is 200 bytes: its own 12, avih 64, and 'strl' 124 (strh 64, strf 48).

            using (BinaryWriter writer = new BinaryWriter(File.Create(fileName)))
            {
                WriteFourCC(writer, "RIFF");
                writer.Write(4 + 200 + 8 + moviSize + 8 + 16 * frameCount);
                WriteFourCC(writer, "AVI ");

                WriteFourCC(writer, "LIST");
                writer.Write(192);
                WriteFourCC(writer, "hdrl");
                WriteFourCC(writer, "avih");
                writer.Write(56);
                writer.Write(1000000 / frameRate);      // microseconds per frame
                writer.Write(frameSize * frameRate);    // max bytes per second
                writer.Write(0);                        // padding granularity
                writer.Write(0x10);                     // AVIF_HASINDEX
                writer.Write(frameCount);
                writer.Write(0);                        // initial frames
                writer.Write(1);                        // streams
                writer.Write(frameSize);                // suggested buffer size
                writer.Write(width);
                writer.Write(height);
                writer.Write(new byte[16]);             // reserved

                WriteFourCC(writer, "LIST");
                writer.Write(116);
                WriteFourCC(writer, "strl");
                WriteFourCC(writer, "strh");
                writer.Write(56);
                WriteFourCC(writer, "vids");
                WriteFourCC(writer, "DIB ");
                writer.Write(0);                        // flags
                writer.Write(0);                        // priority and language
                writer.Write(0);                        // initial frames
                writer.Write(1);                        // scale
                writer.Write(frameRate);                // rate: frames per second is rate / scale
                writer.Write(0);                        // start
                writer.Write(frameCount);               // length
                writer.Write(frameSize);                // suggested buffer size
                writer.Write(-1);                       // quality: default
                writer.Write(0);                        // sample size
                writer.Write((short)0);                 // frame rectangle
                writer.Write((short)0);
                writer.Write((short)width);
                writer.Write((short)height);
                WriteFourCC(writer, "strf");
                writer.Write(40);
                writer.Write(40);                       // BITMAPINFOHEADER
                writer.Write(width);
                writer.Write(height);                   // positive: rows go bottom-up
                writer.Write((short)1);                 // planes
                writer.Write((short)24);                // bits per pixel
                writer.Write(0);                        // BI_RGB
                writer.Write(frameSize);
                writer.Write(new byte[16]);             // resolution and colour counts

                WriteFourCC(writer, "LIST");
                writer.Write(moviSize);
                WriteFourCC(writer, "movi");
                byte[] row = new byte[rowSize];
                for (int i = 0; i < frameCount; i++)
                {
                    Bitmap frame = i == 0 ? first : getFrame(i);
                    BitmapData data = frame.LockBits(new Rectangle(0, 0, width, height),
                        ImageLockMode.ReadOnly, PixelFormat.Format24bppRgb);
                    WriteFourCC(writer, "00db");
                    writer.Write(frameSize);
                    for (int y = height - 1; y >= 0; y--)
                    {
                        Marshal.Copy(data.Scan0 + y * data.Stride, row, 0, width * 3);
                        writer.Write(row);
                    }
                    frame.UnlockBits(data);
                }

                WriteFourCC(writer, "idx1");
                writer.Write(16 * frameCount);
                for (int i = 0; i < frameCount; i++)
                {
                    WriteFourCC(writer, "00db");
                    writer.Write(0x10);                 // AVIIF_KEYFRAME
                    writer.Write(4 + i * (8 + frameSize)); // offset from 'movi'
                    writer.Write(frameSize);
                }
            }
        }

        private static void WriteFourCC(BinaryWriter writer, string fourCC)
        {
            writer.Write(Encoding.ASCII.GetBytes(fourCC));
        }
    }
}
