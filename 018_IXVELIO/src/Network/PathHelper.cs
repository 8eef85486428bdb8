/*
 * Converts a path on a mapped network drive into a UNC path by asking the Windows networking API
 * (mpr.dll) for the drive's remote name. It then checks the result by parsing it as a URI.
 * GetUNCPathAndCheckValidity chains these two steps and returns the path only when it parses as
 * UNC, otherwise null.
 */
using System;
using System.Text;

using System.Runtime.InteropServices;
using System.IO;

namespace IXVELIO.Network
{
    public class PathHelper
    {
        #region UNC

        [DllImport("mpr.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern int WNetGetConnection(
            [MarshalAs(UnmanagedType.LPTStr)] string localName,
            [MarshalAs(UnmanagedType.LPTStr)] StringBuilder remoteName,
            ref int length);

        /// <summary>
        /// Try to get UNC path name if the original path uses network drive: 
        /// E.g., "D:\tmp\mon3" should be "\\server\share\mon3".
        /// </summary>
        /// <param name="originalPath"></param>
        /// <returns></returns>
        public static string GetUNCPath(string originalPath)
        {
            StringBuilder sb = new StringBuilder(512);
            // size starts at the 512-character buffer capacity and is passed by reference as the
            // buffer length.
            int size = sb.Capacity;

            // look for the {LETTER}:\ pattern
            if (originalPath.Length > 2 && originalPath[1] == ':'
                && ((originalPath[0] >= 'a' && originalPath[0] <= 'z') || (originalPath[0] >= 'A' && originalPath[0] <= 'Z')))
            {
                // Only the drive part is sent, e.g. "D:"; a nonzero return means the drive is not
                // mapped, or the call failed, and the path falls through unchanged.
                int error = WNetGetConnection(originalPath.Substring(0, 2), sb, ref size);
                if (error == 0)
                {
                    DirectoryInfo dir = new DirectoryInfo(originalPath);
                    // Worked example: for "D:\tmp\mon3" the full path minus its root "D:\" is
                    // "tmp\mon3". Combined with a remote name "\\server\share", this gives
                    // "\\server\share\tmp\mon3".
                    string path = Path.GetFullPath(originalPath)
                        .Substring(Path.GetPathRoot(originalPath).Length);
                    return Path.Combine(sb.ToString().TrimEnd(), path);
                }
            }

            // Relative paths, paths without a drive letter and local drives come back exactly as
            // given.
            return originalPath;
        }

        /// <summary>
        /// Checks whether the path is a UNC path.
        /// </summary>
        /// <param name="sPath"></param>
        /// <returns></returns>
        public static bool PathIsUNC(string sPath)
        {
            if (string.IsNullOrEmpty(sPath))
            {
                return false;
            }

            // Relative or unparseable strings make the Uri constructor throw; that exception is
            // reported as false.
            try
            {
                var uri = new Uri(sPath);
                if (uri.IsUnc)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }

            return false;
        }

        public static string GetUNCPathAndCheckValidity(string originalPath)
        {
            string uncPath = GetUNCPath(originalPath);

            // A local drive path stays non-UNC after conversion, so callers get null for it.
            if (PathIsUNC(uncPath))
            {
                return uncPath;
            }

            return null;
        }
        #endregion

    }
}
