using System;
using System.Collections.Generic;
using System.IO;
using InputParsing;

namespace DissipativeInputProcessing
{
    /// <summary>
    /// Представляет механизм кадрового пула.
    /// </summary>
    class MultipleFilesFramePool : FramePool
    {

        /// <summary>
        /// Очередь управления памятью кадров.
        /// </summary>
        private IFrameMemoryManagementQueue _queue;

        /// <summary>
        /// Инициализирует кадровый пул. В качестве памяти используется каталог.
        /// </summary>
        public MultipleFilesFramePool(IFrameMemoryManagementQueue managementQueue,
            int maxSizeInMegabytes)
        {
            _queue = managementQueue;
            megabytesForImages = maxSizeInMegabytes;
        }

        /// <summary>
        /// Читает файлы из каталога и создает из них кадр.
        /// </summary>
        /// <param name="di"></param>
        public void ReadFramesFromCatalog(DirectoryInfo di)
        {
            // Frames are built in a local list and assigned only after every file succeeds, so a
            // FormatException leaves the previous Frames in place.
            List<IFrame> frames = new List<IFrame>();
            if (!di.Exists)
            {
                throw new IOException("Несуществующая директория.");
            }
            foreach (var file in di.GetFiles())
            {
                try
                {
                    // Only a description is set here; data is read lazily by the proxy.
                    frames.Add(new FrameFileProxy(file, new Frame(file.Name)));
                }
                catch (FormatException ex)
                {
                    // Wrapped as IOException with Source set to the failing file path, so callers
                    // can report which file could not be parsed.
                    IOException ioex = new IOException(ex.Message, ex);
                    ioex.Source = file.FullName;
                    throw ioex;
                }
            }
            Frames = frames;
            if (Frames.Count > 0)
            {
                // Sets the budget on the queue before Initialize, which reads it when computing
                // frames per budget. With the default 512 MB this is 536870912 bytes; from 2048
                // MB on it is held at int.MaxValue.
                MaxAllocatableBytes = (int)Math.Min((long)Megabyte * megabytesForImages, int.MaxValue);
                // The first frame is rendered to measure the per-frame size, so every file is
                // assumed to have the same dimensions.
                _queue.Initialize(Frames[0]);
            }
            ClearCache();
        }

        private const int Megabyte = 1048576; 

        /// <summary>
        /// Читает кадры из набора файлов и создает объекты типа IFrame.
        /// </summary>
        /// <param name="path"></param>
        public void ReadFramesFromCatalog(string path)
        {
            ReadFramesFromCatalog(new DirectoryInfo(path));
        }

        /// <summary>
        /// Читает файл и формирует объект типа float[,].
        /// </summary>
        /// <param name="file"></param>
        /// <returns></returns>
        private float[,] ReadFromFile(FileInfo file)
        {
            using (StreamReader reader = new StreamReader(file.FullName))
            {
                return _parser.ParseToMatrix(reader);
            }
        }

        /// <summary>
        /// Проверяет информацию о кадре, при необходимости загружает изображение.
        /// </summary>
        /// <param name="number"></param>
        /// <returns></returns>
        public override IFrame GetFrame(double number)
        {
            IFrame frame = base.GetFrame(number);
            ProcessPriorities(frame);
            return frame;
        }

        private void ProcessPriorities(IFrame selected)
        {
            // Marks the frame as most recently viewed, which may release the least recent one.
            _queue.PickFrame(selected);
        }

        /// <summary>
        /// Максимально допустимое число в байтах.
        /// Это число общее для всех кадров.
        /// </summary>
        public int MaxAllocatableBytes
        {
            get { return _queue.MaxAllowableSpace; }
            set { _queue.MaxAllowableSpace = value; }
        }

        /// <summary>
        /// Допустимое количество памяти для хранения кадров в виде 2D-изображений.
        /// Устанавливается при создании.
        /// </summary>
        private int megabytesForImages;
    }
}
