/*
 * Wraps a frame whose matrix lives in a file and loads it through InputParser whenever
 * _targetUpToDate is false. Reading Image renders the target and then discards its matrix, keeping
 * only the bitmap. The min/max getters and Update see the null matrix and reload the file first.
 * Setting Palette or SourceData clears the loaded flag, so the next access rereads the file, and
 * ReleaseResources drops both matrix and image.
 */
using System.IO;
using InputParsing;
using System.Drawing;

namespace DissipativeInputProcessing
{
    /// <summary>
    /// Имеет ссылки на файл и на кадр.
    /// Может освобождать выделенные ресурсы и читать данные позднее.
    /// </summary>
    class FrameFileProxy : IFrame
    {
        public FrameFileProxy(FileInfo file, IFrame frame)
        {
            _file = file;
            _target = frame;
        }

        /// <summary>
        /// Возвращает кадр.
        /// Этот кадр загружается при необходимости.
        /// </summary>
        /// <returns></returns>
        public IFrame GetTarget()
        {
            if (!_targetUpToDate)
            {
                // The file is parsed into the target's SourceData, which also marks the target's
                // image stale.
                using (StreamReader reader = new StreamReader(_file.FullName))
                {
                    _target.SourceData = InputParser.Instance.ParseToMatrix(reader);
                }
                _targetUpToDate = true;
            }
            return _target;
        }

        public Bitmap Image
        {
            get
            {
                Bitmap image = GetTarget().Image;
                // Source data is dropped once the image exists, to save memory. The min/max
                // getters and Update detect this and reload the file.
                GetTarget().SourceData = null; //удаляет данные.
                return image;
            }
            set
            {
                // Assigning an image also drops the matrix, as the getter does.
                GetTarget().Image = value;
                GetTarget().SourceData = null; //удаляет данные.
            }
        }

        public FramePalette Palette
        {
            get
            {
                return _target.Palette;
            }
            set
            {
                _target.Palette = value;
                // The next GetTarget reloads the file, so the target re-renders with the new
                // palette from fresh data.
                _targetUpToDate = false;
            }
        }

        public float[,] SourceData
        {
            get
            {
                return GetTarget().SourceData;
            }
            set
            {
                _target.SourceData = value;
                // The next GetTarget replaces this value with the file's contents.
                _targetUpToDate = false;
            }
        }

        public void Update()
        {
            // A null matrix means only the image was kept, so the file must be reread before the
            // target can rebuild.
            if (_target.SourceData == null)
            {
                _targetUpToDate = false;
            }
            GetTarget().Update();
        }

        public void Update(bool instantly)
        {
            if (_target.SourceData == null)
            {
                _targetUpToDate = false;
            }
            GetTarget().Update(instantly);
        }

        public string Description
        {
            get
            {
                // Uses the file name, not the target's own Description.
                return _file.Name;
            }
        }

        public bool IsOutdated
        {
            get
            {
                return _target.IsOutdated;
            }
        }

        public float MinSourceValue
        {
            get
            {
                if (_target.SourceData == null)
                {
                    _targetUpToDate = false;
                }
                return GetTarget().MinSourceValue;
            }
        }

        public float MaxSourceValue
        {
            get
            {
                if (_target.SourceData == null)
                {
                    _targetUpToDate = false;
                }
                return GetTarget().MaxSourceValue;
            }
        }

        public void ReleaseResources()
        {
            // Clears both, so the next access reloads the file and re-renders; the memory queue
            // calls this on the least recently picked frame.
            _target.SourceData = null;
            _target.Image = null;
            _targetUpToDate = false;
        }

        private IFrame _target;

        /// <summary>
        /// Файл.
        /// </summary>
        private FileInfo _file;

        /// <summary>
        /// Изображение.
        /// </summary>
        private Image _image;

        /// <summary>
        /// Загружены ли данные кадра из файла.
        /// </summary>
        private bool _targetUpToDate;
    }
}
