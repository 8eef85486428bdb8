using System;
using System.IO;

namespace IXVELIO.Util
{
    public static class FilePathHelper
    {
        /// <summary>
        /// A 32-bit process sees the 64-bit system folder through the virtual folder
        /// %windir%\Sysnative; such a path is returned as the real %windir%\System32 path. Any
        /// other path is returned as given.
        /// </summary>
        public static string GetRealPathIfIsValidVirtualPath(string path)
        {
            if (string.IsNullOrEmpty(path))
                return path;

            string windir = Environment.GetFolderPath(Environment.SpecialFolder.Windows);
            if (string.IsNullOrEmpty(windir))
                return path;

            string virtualDir = Path.Combine(windir, "Sysnative");
            if (path.StartsWith(virtualDir, StringComparison.OrdinalIgnoreCase))
                return Path.Combine(windir, "System32") + path.Substring(virtualDir.Length);

            return path;
        }
    }
}
