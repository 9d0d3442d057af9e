/*
 * Writes a two-frame 3×2 video at 25 fps to a temporary file, then checks header fields, the
 * second frame's pixel bytes and the index at fixed byte offsets.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using ComputationVisualizer.Encoder;
using Xunit;

namespace Tests
{
    public class AviEncoderTests
    {
        [Fact]
        public void WritesUncompressedFramesWithHeadersAndIndex()
        {
            Bitmap[] frames = { new Bitmap(3, 2, PixelFormat.Format24bppRgb), new Bitmap(3, 2, PixelFormat.Format24bppRgb) };
            frames[1].SetPixel(0, 0, Color.FromArgb(40, 50, 60));
            frames[1].SetPixel(0, 1, Color.FromArgb(10, 20, 30));
            byte[] avi;
            using (TempFolder folder = new TempFolder())
            {
                string file = Path.Combine(folder.Path, "video.avi");
                AviEncoder.Write(file, 25, frames.Length, index => frames[index]);
                avi = File.ReadAllBytes(file);
            }

            Assert.Equal("RIFF", Encoding.ASCII.GetString(avi, 0, 4));
            // The RIFF size counts everything after its own eight bytes, so this file is 328 bytes
            // in all.
            Assert.Equal(avi.Length - 8, BitConverter.ToInt32(avi, 4));
            Assert.Equal(2, BitConverter.ToInt32(avi, 48));     // avih: frames
            Assert.Equal(3, BitConverter.ToInt32(avi, 64));     // width
            Assert.Equal(2, BitConverter.ToInt32(avi, 68));     // height
            Assert.Equal(1, BitConverter.ToInt32(avi, 128));    // strh: scale
            Assert.Equal(25, BitConverter.ToInt32(avi, 132));   // rate
            // The second frame's chunk: rows of 9 bytes padded to 12, the bottom row first, blue-green-red.
            Assert.Equal("00db", Encoding.ASCII.GetString(avi, 256, 4));
            // The second chunk starts at byte 256. That is the 212 bytes of headers, plus the
            // 12-byte 'movi' list header, plus the first chunk's 8-byte header and 24 bytes of
            // pixels.
            Assert.Equal(24, BitConverter.ToInt32(avi, 260));
            Assert.Equal(new byte[] { 30, 20, 10 }, avi.Skip(264).Take(3));
            Assert.Equal(new byte[] { 60, 50, 40 }, avi.Skip(276).Take(3));
            // The index takes the last 40 bytes: its own 8-byte header and one 16-byte entry per
            // frame.
            Assert.Equal("idx1", Encoding.ASCII.GetString(avi, avi.Length - 40, 4));
        }
    }
}
