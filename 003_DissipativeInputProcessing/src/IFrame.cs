using System.Drawing;

namespace DissipativeInputProcessing
{
    /// <summary>
    /// Отображает кадр в виде изображения и имеет указатель на свою матрицу.
    /// </summary>
    public interface IFrame
    {
        /// <summary>
        /// Содержимое кадра в виде объекта типа Bitmap.
        /// </summary>
        Bitmap Image { get; set; }
        /// <summary>
        /// Палетка для построения изображения.
        /// </summary>
        FramePalette Palette { get; set; }
        /// <summary>
        /// Двухмерный массив, содержащий данные.
        /// </summary>
        float[,] SourceData { get; set; }

        /// <summary>
        /// Помечает изображение для обновления.
        /// </summary>
        void Update();

        /// <summary>
        /// When true, the image is rebuilt immediately; otherwise it is only marked for a rebuild
        /// on the next Image access.
        /// </summary>
        void Update(bool instantly);

        /// <summary>
        /// Описание.
        /// </summary>
        string Description { get; }

        /// <summary>
        /// True means the image will be rebuilt on the next access.
        /// </summary>
        bool IsOutdated { get; }

        /// <summary>
        /// Минимальное значение.
        /// </summary>
        float MinSourceValue { get; }

        /// <summary>
        /// Максимальное значение
        /// </summary>
        float MaxSourceValue { get; }

        /// <summary>
        /// Освобождает занятые ресурсы.
        /// </summary>
        void ReleaseResources();
    }
}
