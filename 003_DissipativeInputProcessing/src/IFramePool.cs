using System.Collections.Generic;

namespace DissipativeInputProcessing
{
    /// <summary>
    /// Характеризует множество кадров.
    /// </summary>
    public interface IFramePool
    {
        /// <summary>
        /// Палетка для изображений. Применяется ко всем кадрам из этого пула.
        /// </summary>
        FramePalette CommonPalette { get; set; }
        /// <summary>
        /// Список кадров.
        /// </summary>
        IList<IFrame> Frames { get; }

        /// <summary>
        /// Implementations may leave cached palette ranges in place.
        /// </summary>
        void Clear();

        /// <summary>
        /// Возвращает кадр по номеру.
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        IFrame GetFrame(double number);

        /// <summary>
        /// Создает палетку минимума и максимума для заданного кадра.
        /// </summary>
        /// <param name="frame"></param>
        /// <returns></returns>
        FramePalette CreatePaletteAccordingToFrame(IFrame frame);

        /// <summary>
        /// Создает палетку минимума и максимума относительно всех кадров.
        /// </summary>
        /// <returns></returns>
        FramePalette CreateCommonPalette();
    }
}
