using System.Drawing;

namespace DissipativeInputProcessing
{
    /// <summary>
    /// Содержит данные для построения изображения.
    /// </summary>
    public class FramePalette
    {
        /// <summary>
        /// Минимальное значение для построения изображения.
        /// </summary>
        public float MinValue { get; set; }
        /// <summary>
        /// Максимальное значение для построения изображения.
        /// </summary>
        public float MaxValue { get; set; }
        /// <summary>
        /// Цвет минимального значения.
        /// </summary>
        public Color MinColor { get; set; }
        /// <summary>
        /// Цвет максимального значения.
        /// </summary>
        public Color MaxColor { get; set; }

    }
}
