using IXVELIO.DataTypeHandle;

using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;

namespace IXVELIO.IO
{
    public static class DirectoryHelper
    {
        /// <summary>
        /// Returns a DirectoryInfo only when the folder was created, or when it existed and the
        /// flag is true. In every other case it returns null, so null does not mean failure.
        /// </summary>
        public static DirectoryInfo CreateDirectoryIfNotExist(string path, bool returnDirectoryInfoIfExist = false)
        {
            if (!Directory.Exists(path))
                return Directory.CreateDirectory(path);

            if (!returnDirectoryInfoIfExist)
                return null;

            return new DirectoryInfo(path);
        }

        /// <summary>
        /// Empties the folder but keeps the folder itself. Throws if the folder is missing or any
        /// file cannot be deleted, leaving it partly cleared.
        /// </summary>
        public static void ClearDirectory(string path)
        {
            var folder = new DirectoryInfo(path);

            foreach (FileInfo file in folder.GetFiles())
                file.Delete();

            foreach (DirectoryInfo folder_ in folder.GetDirectories())
                folder_.Delete(true);

        }


        /// <summary>
        /// Extension for DirectoryInfo - Copy current directory to target directory
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <param name="copySubDir"></param>
        /// <param name="overwriteFiles"></param>
        public static void Copy(this DirectoryInfo source, DirectoryInfo target, bool copySubDir = true, bool overwriteFiles = false)
        {
            DirectoryCopy(source, target, copySubDir, overwriteFiles);
        }

        /// <summary>
        /// A wrapper of DirectoryCopy(DirectoryInfo...)
        /// </summary>
        /// <param name="sourceDirectory"></param>
        /// <param name="targetDirectory"></param>
        /// <param name="copySubDir"></param>
        /// <param name="overwriteFiles"></param>
        public static void DirectoryCopy(string sourceDirectory, string targetDirectory, bool copySubDir = true, bool overwriteFiles = false)
        {
            var sourceDirInfo = new DirectoryInfo(sourceDirectory);
            var targetDirInfo = new DirectoryInfo(targetDirectory);

            DirectoryCopy(sourceDirInfo, targetDirInfo, copySubDir, overwriteFiles);
        }

        /// <summary>
        /// Copy source dir info to target dir info
        /// </summary>
        /// <param name="source"></param>
        /// <param name="target"></param>
        /// <param name="copySubDir"></param>
        /// <param name="overwriteFiles"></param>
        public static void DirectoryCopy(DirectoryInfo source, DirectoryInfo target, bool copySubDir = true, bool overwriteFiles = false)
        {
            // return if source not found
            if (!source.Exists)
                return;

            // create target dir if not exists
            Directory.CreateDirectory(target.FullName);

            // Copy each file into the new directory.
            foreach (FileInfo file in source.GetFiles())
                file.CopyTo(Path.Combine(target.FullName, file.Name), overwriteFiles);

            if (copySubDir)
                foreach (DirectoryInfo diSourceSubDir in source.GetDirectories())
                {
                    // CreateSubdirectory also succeeds when the folder already exists, so copying
                    // into an existing tree merges the two.
                    DirectoryInfo nextTargetSubDir =
                        target.CreateSubdirectory(diSourceSubDir.Name);
                    DirectoryCopy(diSourceSubDir, nextTargetSubDir, copySubDir, overwriteFiles);
                }
        }





        /// <summary>
        /// Check if directory exists with timeout
        /// </summary>
        /// <param name="path"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public static bool IsDirectoryExistsWithTimeout(string path, int timeout = 2000)
        {
            if (path.IsNullOrEmpty(true))
                return false;

            // Runs on a worker task so an unreachable network path cannot block the caller beyond
            // timeout ms. On timeout this returns false.
            var task = new Task<bool>(() =>
            {
                return new DirectoryInfo(path).Exists;
            });

            task.Start();

            return task.Wait(timeout) && task.Result;
        }



        /// <summary>
        /// Get next path without conflicting with existing direcotry path
        /// </summary>
        /// <param name="path"></param>
        /// <param name="repeatedReplaceFormat"></param>
        /// <param name="tryCount"></param>
        /// <returns></returns>
        public static string GetNextUniquePath(string path, string repeatedReplaceFormat = "{0}_{1}", int tryCount = 100)
        {
            string nextUniquePath = path;

            int i = 1;
            // The counter is appended to the whole path, so C:\out becomes C:\out_1. Unlike the
            // file version, nothing is split off. After tryCount tries, an existing path is
            // returned.
            while (Directory.Exists(nextUniquePath) && i <= tryCount)
            {
                nextUniquePath = string.Format(repeatedReplaceFormat, path, i++);
            }

            return nextUniquePath;
        }


        /// <summary>
        /// A wrapper of GetUniqueDirectoryPath - temp parent directory
        /// </summary>
        /// <returns></returns>
        public static string GetUniqueDirectoryPathInTempDirectory() => GetUniqueDirectoryPath(Path.GetTempPath());

        /// <summary>
        /// get string path to a directory within parent directory that haven't been taken
        /// </summary>
        /// <returns></returns>
        public static string GetUniqueDirectoryPath(string parentDir)
        {
            string path;

            do
            {
                // Random names are retried with no limit. Nothing is created, so the path is not
                // reserved.
                path = Path.Combine(parentDir, Path.GetRandomFileName());
            } while (Directory.Exists(path));

            return path;
        }


        /// <summary>
        /// A null path gives null and a blank one gives an empty string. "C:\data\logs\" gives
        /// "logs".
        /// </summary>
        public static string GetFolderName(this string dirPath)
        {
            if (dirPath == null)
                return null;

            if (dirPath.IsNullOrEmpty(true))
                return string.Empty;

            var trimmedDirPath = dirPath.Trim();

            // Without this, GetFileName of a path ending in a separator would return an empty
            // string.
            trimmedDirPath = trimmedDirPath.Trim(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);

            if (trimmedDirPath.IsNullOrEmpty())
                return string.Empty;

            return Path.GetFileName(trimmedDirPath);
        }
    }
}
