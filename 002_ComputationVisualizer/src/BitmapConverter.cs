using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace ComputationVisualizer
{
    /// <summary>
    /// Переводит изображения System.Drawing в изображения WPF.
    /// </summary>
    public static class BitmapConverter
    {
        /// <summary>
        /// Copies the pixels as 24-bit BGR rows; the result is frozen, so any thread may use it.
        /// </summary>
        public static BitmapSource ToBitmapSource(Bitmap bitmap)
        {
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height),
                ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            try
            {
                BitmapSource source = BitmapSource.Create(data.Width, data.Height, 96, 96, PixelFormats.Bgr24, null,
                    data.Scan0, data.Stride * data.Height, data.Stride);
                source.Freeze();
                return source;
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
        }
    }
}
