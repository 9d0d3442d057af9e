/*
 * Pool for one file that holds many frames. InputParser splits the file into matrices, and each
 * becomes an in-memory Frame named frame1, frame2 and so on, with no memory queue.
 */
using System.Collections.Generic;
using System.Linq;
using InputParsing;
using System.IO;

namespace DissipativeInputProcessing
{
    /// <summary>
    /// Пул для большого файла с данными.
    /// </summary>
    class SingleFileFramePool: FramePool
    {

        public SingleFileFramePool()
            : base()
        {
        }

        /// <summary>
        /// Выполняет парсинг файла фиксированного формата.
        /// </summary>
        /// <param name="fileInfo"></param>
        public void ReadFramesFromFile(FileInfo fileInfo)
        {
            if (!fileInfo.Exists)
            {
                throw new IOException("Несуществующая директория.");
            }
            // Replaces any earlier frames instead of appending to them.
            Frames = new List<IFrame>();
            int count = 1;
            foreach (float[,] source in _parser.ParseOneBigFile(fileInfo.FullName))
            {
                Frames.Add(new Frame(source, "frame" + count++));
            }
            // The next CreateCommonPalette rescans the new frames.
            ClearCache();
        }

    }
}
