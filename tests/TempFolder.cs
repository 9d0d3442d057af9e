using System;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;
using Xunit;

// The console programs run in the process-wide current folder, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A new temporary folder, deleted on Dispose.
    /// </summary>
    public sealed class TempFolder : IDisposable
    {
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public TempFolder()
        {
            Directory.CreateDirectory(Path);
        }

        public string Write(string name, string text)
        {
            string file = System.IO.Path.Combine(Path, name);
            File.WriteAllText(file, text);
            return file;
        }

        /// <summary>
        /// Runs the program's own Main with this folder as the current one; its exceptions come out unwrapped.
        /// </summary>
        public void Run(string program, params string[] args)
        {
            string previous = Environment.CurrentDirectory;
            Environment.CurrentDirectory = Path;
            try
            {
                Assembly.Load(program).EntryPoint.Invoke(null, new object[] { args });
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            finally
            {
                Environment.CurrentDirectory = previous;
            }
        }

        public void Dispose()
        {
            Directory.Delete(Path, true);
        }
    }
}
