/*
 * Singleton that builds frame pools. A directory gives a pool with one frame per file, loaded on
 * demand under a memory budget. A single file gives a pool parsed in full at once, and the stub
 * gives an empty pool.
 */
using System.IO;

namespace DissipativeInputProcessing
{
    /// <summary>
    /// Строит пулы кадров.
    /// </summary>
    public class FramePoolFactory
    {
        /// <summary>
        /// Указывает разрешенное количество мегабайт для хранения изображений.
        /// </summary>
        public int AllocatableSize { get; set; }

        /// <summary>
        /// Синхронизация.
        /// </summary>
        private static object syncRoot = new object();
        private static FramePoolFactory instance;
        public static FramePoolFactory Instance
        {
            get
            {
                // Double-checked locking: the lock is taken only while the instance is null, and
                // the second check stops two waiting threads from each creating one.
                if (instance == null)
                {
                    lock(syncRoot)
                    {
                        if (instance == null)
                        {
                            // AllocatableSize defaults to 512 megabytes.
                            instance = new FramePoolFactory()
                            {
                                AllocatableSize = 512
                            };
                        }
                    }
                }
                return instance;
            }
        }

        public IFramePool CreateFramePool(DirectoryInfo directory)
        {
            // Each pool gets its own queue, and the budget is AllocatableSize as it stands at call
            // time.
            MultipleFilesFramePool pool = new MultipleFilesFramePool(new MultipleFramesMemoryManagementQueue(),
                AllocatableSize);
            pool.ReadFramesFromCatalog(directory);
            return pool;
        }

        public IFramePool CreateFramePool(FileInfo file)
        {
            SingleFileFramePool pool = new SingleFileFramePool();
            pool.ReadFramesFromFile(file);
            return pool;
        }

        public IFramePool CreateStub()
        {
            return new FramePoolStub();
        }

    }
}
