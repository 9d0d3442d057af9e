/*
 * Holds a 2D float matrix and renders it to a Bitmap through the shared InputParser only when
 * needed. Setting SourceData or a different Palette, or calling Update, only marks the image
 * stale, and the Image getter rebuilds it on the next read. The matrix's min and max are cached
 * apart from the image and are recomputed only after new data is set. With no palette, the first
 * render builds a black-to-white palette from the range the parser reports.
 */
using System;
using System.Drawing;
using InputParsing;

namespace DissipativeInputProcessing
{
    /// <summary>
    /// Соотносит объект 2D-матрицы и объекта изображения.
    /// </summary>
    class Frame : IFrame
    {
        /// <summary>
        /// Парсер ввода.
        /// </summary>
        private static InputParser parser = InputParser.Instance;

        /// <summary>
        /// Last rendered image, returned as is while _imageOutdated is false.
        /// </summary>
        private Bitmap _image;

        /// <summary>
        /// Источник данных.
        /// </summary>
        private float[,] _sourceData;

        private FramePalette _palette;

        /// <summary>
        /// Минимальное значение источника данных.
        /// </summary>
        private float _minSource;

        /// <summary>
        /// Максимальное значение источника данных.
        /// </summary>
        private float _maxSource;

        /// <summary>
        /// Создает изображение и сохраняет его.
        /// </summary>
        private void CreateImage()
        {
            // With no palette, the parser gets the whole float range and reports the range it
            // found. That range becomes a black-to-white palette and also fills the cached min and
            // max, so FindMinMaxFromSource need not scan.
            if (Palette == null)
            {
                BitmapResult result = parser.ParseToBitmap(SourceData, float.MinValue, float.MaxValue);
                _image = result.Bitmap;
                // Assigning through the Palette setter sets _imageOutdated to true, and the
                // assignment at the end of this method clears it again.
                Palette = new FramePalette()
                    {
                        MinColor = Color.Black,
                        MaxColor = Color.White,
                        MaxValue = result.MaxValue,
                        MinValue = result.MinValue
                    };
                _sourceDataUpdated = false;
                _minSource = result.MinValue;
                _maxSource = result.MaxValue;
            }
            else
            {
                // With a palette, the parser gets the palette's two colors and its value range.
                _image = parser.ParseToBitmap(SourceData,
                    _palette.MinColor, _palette.MaxColor, Palette.MinValue, Palette.MaxValue).Bitmap;
            }
            // A fresh image now exists, so no rebuild is pending.
            _imageOutdated = false;
        }

        /// <summary>
        /// Указывает актуально изображение или нет.
        /// </summary>
        private bool _imageOutdated = true;

        /// <summary>
        /// Указывает, обновлены ли данные.
        /// </summary>
        private bool _sourceDataUpdated = true;

        /// <summary>
        /// Data goes through the SourceData setter, so a new frame starts with a stale image and no
        /// cached min or max.
        /// </summary>
        public Frame(float[,] source, string description = "")
        {
            SourceData = source;
            Description = description;
        }

        public Frame(float[,] source, FramePalette palette, String description = "")
            : this(source, description)
        {
            // Set after the data, so the first render uses this palette instead of building one.
            Palette = palette;
        }

        /// <summary>
        /// Leaves SourceData null; FrameFileProxy creates frames this way and fills the data later.
        /// </summary>
        public Frame(string description)
        {
            Description = description;
        }

        public Bitmap Image
        {
            get
            {
                if (_imageOutdated)
                {
                    CreateImage();
                }
                return _image;
            }
            set
            {
                _image = value;
                // An assigned image is kept; assigning null marks it stale, so the next get
                // rebuilds it from SourceData.
                _imageOutdated = value == null;
            }
        }

        public string Description { get; private set; }

        public FramePalette Palette
        {
            get
            {
                return _palette;
            }
            set
            {
                // Only a different reference marks the image stale. Reassigning the same palette
                // object keeps the current image even if its fields changed, so call Update in
                // that case.
                if (_palette != value)
                {
                    _palette = value;
                    _imageOutdated = true;
                }
            }
        }

        /// <summary>
        /// Returns true when a rebuild is pending.
        /// </summary>
        public bool IsOutdated
        {
            get { return _imageOutdated; }
        }

        public float[,] SourceData
        {
            get
            {
                return _sourceData;
            }
            set
            {
                _sourceData = value;
                // Setting null leaves both flags as they are, so the matrix can be dropped without
                // discarding the rendered image.
                if (_sourceData != null)
                {
                    _imageOutdated = true;
                    _sourceDataUpdated = true;
                }
            }
        }

        public void Update()
        {
            _imageOutdated = true;
        }

        public void Update(bool instantly)
        {
            // With instantly true, the image is rebuilt now instead of on the next Image read.
            if (instantly)
            {
                CreateImage();
            }
            else
            {
                _imageOutdated = true;
            }
        }

        public override string ToString()
        {
            return Description;
        }

        public float MinSourceValue
        {
            get
            {
                // The cached values stay valid until SourceData is set again or CreateImage
                // reports a range.
                if (_sourceDataUpdated)
                {
                    FindMinMaxFromSource();
                }
                return _minSource;
            }
        }

        public float MaxSourceValue
        {
            get
            {
                if (_sourceDataUpdated)
                {
                    FindMinMaxFromSource();
                }
                return _maxSource;
            }
        }

        /// <summary>
        /// Makes a single pass that starts from [0,0], so the matrix needs at least one element.
        /// The else-if is enough because min and max start equal and a value can beat only one of
        /// them. For example, the values 3, 1, 5 give min 1 and max 5.
        /// </summary>
        private void FindMinMaxFromSource()
        {
            float min = _sourceData[0, 0];
            float max = min;
            for (int i = 0; i < _sourceData.GetLength(0); i++)
            {
                for (int j = 0; j < _sourceData.GetLength(1); j++)
                {
                    if (_sourceData[i, j] < min)
                        min = _sourceData[i, j];
                    else if (_sourceData[i, j] > max)
                        max = _sourceData[i, j];
                }
            }
            _minSource = min;
            _maxSource = max;
            _sourceDataUpdated = false;
        }

        /// <summary>
        /// Drops the image but keeps SourceData, so the next Image read re-renders from the matrix.
        /// </summary>
        public void ReleaseResources()
        {
            _image = null;
            _imageOutdated = true;
        }
    }
}
