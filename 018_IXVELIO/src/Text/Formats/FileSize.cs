using IXVELIO.Util;

namespace IXVELIO.Text.Formats
{
    public static class FileSize
    {
        /// <summary>
        /// A byte count in binary units (1024 B = 1 KB): 1572864 gives "1.5 MB" with
        /// decimal_point, "2 MB" without.
        /// </summary>
        public static string ReadableFileSize(long bytes, bool decimal_point = false)
        {
            return Maths.FormatInUnits(bytes, decimal_point ? "{0:0.#} {1}" : "{0:0} {1}", 1024, new string[] { "B", "KB", "MB", "GB", "TB", "PB" });
        }
    }
}
