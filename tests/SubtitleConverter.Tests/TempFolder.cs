/*
 * A per-test temporary folder: it is created on construction, builds paths inside it and
 * optionally writes text files there, and on Dispose it deletes the folder with everything in it.
 */
using System;
using System.IO;

namespace SubtitleConverter.Tests
{
    /// <summary>A folder of its own for each test's input and output files.</summary>
    public sealed class TempFolder : IDisposable
    {
        /// <summary>
        /// A GUID in "N" form makes the folder unique, so tests running in parallel never share
        /// files.
        /// </summary>
        public string Path { get; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "SubtitleConverterTests", Guid.NewGuid().ToString("N"));

        public TempFolder()
        {
            Directory.CreateDirectory(Path);
        }

        public string File(string name, string content = null)
        {
            string file = System.IO.Path.Combine(Path, name);
            // Without content only the path is returned and nothing is created.
            if (content != null)
                System.IO.File.WriteAllText(file, content);
            return file;
        }

        public void Dispose()
        {
            // An IOException during cleanup is swallowed so it cannot fail a test that already
            // passed.
            try { Directory.Delete(Path, true); } catch (IOException) { }
        }
    }
}
