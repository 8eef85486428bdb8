using IXVELIO.DataTypeHandle;

using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace IXVELIO.IO
{
    public static class FileHelper
    {
       

        /// <summary>
        /// Check if file exists with timeout
        /// </summary>
        /// <param name="path"></param>
        /// <param name="timeout"></param>
        /// <returns></returns>
        public static bool IsFileExistsWithTimeout(string path, int timeout = 2000)
        {
            if (path.IsNullOrEmpty(true))
                return false;

            // The check runs on a worker task so a slow or unreachable network path cannot block
            // the caller beyond timeout ms.
            var task = new Task<bool>(() =>
            {
                return new FileInfo(path).Exists;
            });

            task.Start();

            // On timeout this returns false while the task keeps running. If the task faults, Wait
            // rethrows as AggregateException.
            return task.Wait(timeout) && task.Result;
        }





        /// <summary>
        /// This method accepts two strings the represent two files to 
        /// compare. A return value of true indicates that the contents of the files
        /// are the same. A return value of false indicates that the 
        /// files are not the same.
        /// </summary>
        /// <param name="file1"></param>
        /// <param name="file2"></param>
        /// <returns></returns>
        public static bool FilesEqual(String file1, String file2)
        {
            // A null path or a missing file gives false, even when both arguments name the same
            // missing file.
            if (file1 == null || file2 == null)
                return false;

            // trim for safety
            file1 = file1.Trim();
            file2 = file2.Trim();

            if (!File.Exists(file1))
            {
                return false;
            }

            if (!File.Exists(file2))
            {
                return false;
            }

            // Identical paths after trimming count as equal without reading. Differently written
            // paths to one file are still compared byte by byte.
            if (file1 == file2)
                return true;


            using (FileStream fs1 = new FileStream(file1, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (FileStream fs2 = new FileStream(file2, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return FilesEqual(fs1, fs2);
            }
        }


        /// <summary>
        /// a FilesEqual method to check whether a byte array is equal to the file content in file2
        /// </summary>
        /// <param name="file1"></param>
        /// <param name="file2"></param>
        /// <returns></returns>
        public static bool FilesEqual(byte[] file1, String file2)
        {
            // An empty array gives false, even when the file is empty too.
            if (file1.IsNullOrEmpty() || file2 == null)
                return false;

            // trim for safety
            file2 = file2.Trim();

            if (!File.Exists(file2))
            {
                return false;
            }

            using (MemoryStream fs1 = new MemoryStream(file1))
            using (FileStream fs2 = new FileStream(file2, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                return FilesEqual(fs1, fs2);
            }
        }



        /// <summary>
        /// Compare whether two file streams are equal
        /// </summary>
        /// <param name="fs1"></param>
        /// <param name="fs2"></param>
        /// <returns></returns>
        public static bool FilesEqual(Stream fs1, Stream fs2)
        {
            // Length requires seekable streams; otherwise NotSupportedException is caught and
            // gives false. Reading starts at each stream's current position.
            try
            {
                if (fs1.Length != fs2.Length)
                {
                    return false;
                }

                int file1byte;
                int file2byte;

                // Stops at the first differing byte or when both streams return -1. Equal lengths
                // make both reach the end together.
                do
                {
                    file1byte = fs1.ReadByte();
                    file2byte = fs2.ReadByte();
                }
                while ((file1byte == file2byte) && (file1byte != -1));

                if (file1byte == file2byte)
                {
                    return true;
                }
            }
            catch(Exception)
            {
            }
            // Any read error is reported as "not equal".
            return false;
        }



        public static string GetSafeFilename(string filename, string replaceIllegalWith = "_")
        {
            // Each invalid character is replaced, so "a:b?.txt" becomes "a_b_.txt". A null
            // filename throws.
            return string.Join(replaceIllegalWith, filename.Split(Path.GetInvalidFileNameChars()));
        }

        /// <summary>
        /// Get next path without conflicting with existing files
        /// </summary>
        /// <param name="path"></param>
        /// <param name="filenameReplaceFormat"></param>
        /// <param name="tryCount"></param>
        /// <returns></returns>
        public static string GetNextUniquePath(string path, string filenameReplaceFormat = "{0}_{1}", int tryCount = 100)
        {
            string directoryPath = Path.GetDirectoryName(path);
            string filenameWithoutExt = Path.GetFileNameWithoutExtension(path);
            string fileExt = Path.GetExtension(path);

            string nextUniquePath = path;

            int i = 1;
            // Tries report_1.pdf, report_2.pdf and so on up to tryCount. If all are taken, the
            // last candidate is returned even though it exists. Only files are checked, not
            // folders.
            while (File.Exists(nextUniquePath) && i <= tryCount)
            {
                // {0} is the name without extension and {1} the counter. The extension is appended
                // after formatting.
                nextUniquePath = Path.Combine(directoryPath, string.Format(filenameReplaceFormat, filenameWithoutExt, i++) + fileExt);
            }

            return nextUniquePath;
        }

        /// <summary>
        /// get a path to a file within parent directory, with the prefix and suffix given, that is not yet taken
        /// </summary>
        /// <returns></returns>
        public static string GetUniqueFilePath(string parentDir, string fileNamePrefix = null, string fileNameSuffix = null)
        {
            string path;

            // Random names are retried with no limit. The name is not reserved, so it can be taken
            // before the caller uses it.
            do
            {
                path = Path.Combine(parentDir, fileNamePrefix + Path.GetRandomFileName() + fileNameSuffix);
            } while (File.Exists(path));
            return path;
        }

        /// <summary>
        /// A wrapper of GetUniqueFilePath
        /// </summary>
        /// <param name="reservedByCreatingFileFirst"></param>
        /// <param name="fileNamePrefix"></param>
        /// <param name="fileNameSuffix"></param>
        /// <returns></returns>
        public static string GetTempFileName(bool reservedByCreatingFileFirst = false, string fileNamePrefix = null, string fileNameSuffix = null)
        {
            string path = GetUniqueFilePath(Path.GetTempPath(), fileNamePrefix, fileNameSuffix);
            if (reservedByCreatingFileFirst)
            {
                try
                {
                    // Creating an empty file reserves the name. A failure is ignored and the path
                    // is returned anyway, so callers cannot tell whether it was reserved.
                    File.Create(path).Dispose();

                }
                catch (Exception) { }
            }

            return path;
        }
    }
}
