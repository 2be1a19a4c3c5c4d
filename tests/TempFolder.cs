using System.IO;
using Xunit;

// The library keeps its paths in statics (LogFile.DirPath, the current directory), so tests run
// one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace RemoteLibrary.Tests
{
    static class TempFolder
    {
        public static string Create()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(path);
            return path;
        }
    }
}
