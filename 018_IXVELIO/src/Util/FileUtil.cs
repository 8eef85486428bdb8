using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;

namespace IXVELIO.Util
{
    /// <summary>Marks the program puts on files it made, checked with FileUtil.HasFileAttribute.</summary>
    public enum FileAttribute
    {
        /// <summary>A subtitle file the player generated beside a video.</summary>
        GENERATED_SUB,
    }

    public class FileUtil
    {
        public enum KnownFolder
        {
            Desktop,
            Documents,
            Pictures,
            Videos,
            Music,
            Temp,
        }

        /// <summary>Progress values above 100: 101 finished, 102 failed, 103 cancelled.</summary>
        public const int FTP_FINISHED = 101;
        public const int FTP_FAILED = 102;
        public const int FTP_CANCELLED = 103;

        /// <summary>0-100 while the transfer runs, then FTP_FINISHED, FTP_FAILED or FTP_CANCELLED.</summary>
        public static int FTPUploadProgress { get; private set; }
        public static int FTPDownloadProgress { get; private set; }
        public static int FTPDeleteDirectoryProgress { get; private set; }

        private static volatile bool bCancelUpload;
        private static volatile bool bCancelDownload;

        /// <summary>
        /// On Windows a rooted path gets the \\?\ prefix (\\?\UNC\ for a share) so programs
        /// given it accept paths past MAX_PATH. Elsewhere, or when already prefixed, the path is
        /// returned as given.
        /// </summary>
        public static string PrependStringForLongFilenames(string sFilename)
        {
            if (string.IsNullOrEmpty(sFilename) || Path.DirectorySeparatorChar != '\\' || sFilename.StartsWith(@"\\?\"))
                return sFilename;
            if (sFilename.StartsWith(@"\\"))
                return @"\\?\UNC\" + sFilename.Substring(2);
            if (Path.IsPathRooted(sFilename) && sFilename.Length > 1 && sFilename[1] == ':')
                return @"\\?\" + sFilename;
            return sFilename;
        }

        /// <summary>The file's bytes; with bDeleteFile the file is deleted after reading.</summary>
        public static byte[] GetBytesFromFile(string sFilename, bool bDeleteFile)
        {
            byte[] bytes = File.ReadAllBytes(sFilename);
            if (bDeleteFile)
                File.Delete(sFilename);
            return bytes;
        }

        /// <summary>
        /// A mark is kept as an empty file named after the file and the mark
        /// ("movie.srt.GENERATED_SUB").
        /// </summary>
        public static bool HasFileAttribute(string sFilename, FileAttribute attribute)
        {
            return File.Exists(sFilename + "." + attribute.ToString());
        }

        /// <summary>The name with every character that may not stand in a file name replaced by '_'.</summary>
        public static string CleanFilename(string sFilename)
        {
            if (sFilename == null)
                return null;
            var invalid = Path.GetInvalidFileNameChars();
            return new string(sFilename.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }

        /// <summary>A new name in the temp folder with the extension given (no file is made).</summary>
        public static string GenerateUniqueTempFilename(string sExtension)
        {
            return Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString() + "." + sExtension.TrimStart('.'));
        }

        /// <summary>A name in the folder (made if missing) that no file has yet.</summary>
        public static string GenerateUniqueTempFilenameWithFileExistCheck(string sFolder)
        {
            Directory.CreateDirectory(sFolder);
            string sFilename;
            do
            {
                sFilename = Path.Combine(sFolder, Guid.NewGuid().ToString() + ".tmp");
            }
            while (File.Exists(sFilename));
            return sFilename;
        }

        public static string GetPath(KnownFolder folder)
        {
            switch (folder)
            {
                case KnownFolder.Desktop: return Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
                case KnownFolder.Documents: return Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                case KnownFolder.Pictures: return Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);
                case KnownFolder.Videos: return Environment.GetFolderPath(Environment.SpecialFolder.MyVideos);
                case KnownFolder.Music: return Environment.GetFolderPath(Environment.SpecialFolder.MyMusic);
                default: return Path.GetTempPath();
            }
        }

        /// <summary>Free bytes on a drive given by its letter ("C") or any path on it; -1 when unknown.</summary>
        public static long GetFreeDriveSpace(string sDrive)
        {
            string sRoot = sDrive.Length == 1 ? sDrive + @":\" : Path.GetPathRoot(Path.GetFullPath(sDrive));
            var drive = DriveInfo.GetDrives().FirstOrDefault(d => string.Equals(d.Name, sRoot, StringComparison.OrdinalIgnoreCase));
            return drive != null && drive.IsReady ? drive.AvailableFreeSpace : -1;
        }

        /// <summary>True when the folder has no files and no subfolders.</summary>
        public static bool DirectoryIsEmpty(string sPath)
        {
            return !Directory.EnumerateFileSystemEntries(sPath).Any();
        }

        #region FTP

        private static FtpWebRequest CreateFtpRequest(string sHost, string sRemotePath, string sUsername, string sPassword, bool bUseSSL, string sMethod)
        {
            var uri = new Uri("ftp://" + sHost.TrimEnd('/') + "/" + sRemotePath.Replace('\\', '/').TrimStart('/'));
            var request = (FtpWebRequest)WebRequest.Create(uri);
            request.Method = sMethod;
            request.Credentials = new NetworkCredential(sUsername, sPassword);
            request.EnableSsl = bUseSSL;
            request.UseBinary = true;
            return request;
        }

        /// <summary>
        /// Starts sending a local file to the server on a background thread, making the remote
        /// folders on the way; FTPUploadProgress follows it. With bDeleteAfterUpload the local
        /// file is deleted once sent.
        /// </summary>
        public static void FTPUpload(string sHost, string sLocalFile, string sRemotePath, string sUsername, string sPassword, bool bDeleteAfterUpload, bool bUseSSL)
        {
            bCancelUpload = false;
            FTPUploadProgress = 0;
            new Thread(() =>
            {
                try
                {
                    string sRemoteDir = Path.GetDirectoryName(sRemotePath.Replace('/', '\\'))?.Replace('\\', '/');
                    string sCurrent = "";
                    foreach (string sPart in (sRemoteDir ?? "").Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                    {
                        sCurrent += "/" + sPart;
                        try
                        {
                            using (CreateFtpRequest(sHost, sCurrent, sUsername, sPassword, bUseSSL, WebRequestMethods.Ftp.MakeDirectory).GetResponse()) { }
                        }
                        catch (WebException) { } // already there
                    }

                    var request = CreateFtpRequest(sHost, sRemotePath, sUsername, sPassword, bUseSSL, WebRequestMethods.Ftp.UploadFile);
                    using (var source = File.OpenRead(sLocalFile))
                    using (var target = request.GetRequestStream())
                    {
                        if (!Copy(source, target, source.Length, p => FTPUploadProgress = p, () => bCancelUpload))
                        {
                            FTPUploadProgress = FTP_CANCELLED;
                            return;
                        }
                    }
                    using (request.GetResponse()) { }

                    if (bDeleteAfterUpload)
                        File.Delete(sLocalFile);
                    FTPUploadProgress = FTP_FINISHED;
                }
                catch (Exception)
                {
                    FTPUploadProgress = FTP_FAILED;
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>Starts fetching a server file to a local path on a background thread; FTPDownloadProgress follows it.</summary>
        public static void FTPDownload(string sHost, string sLocalFile, string sRemotePath, string sUsername, string sPassword, bool bUseSSL)
        {
            bCancelDownload = false;
            FTPDownloadProgress = 0;
            new Thread(() =>
            {
                try
                {
                    long lSize = -1;
                    try
                    {
                        using (var sizeResponse = (FtpWebResponse)CreateFtpRequest(sHost, sRemotePath, sUsername, sPassword, bUseSSL, WebRequestMethods.Ftp.GetFileSize).GetResponse())
                            lSize = sizeResponse.ContentLength;
                    }
                    catch (WebException) { }

                    var request = CreateFtpRequest(sHost, sRemotePath, sUsername, sPassword, bUseSSL, WebRequestMethods.Ftp.DownloadFile);
                    bool bCompleted;
                    using (var response = request.GetResponse())
                    using (var source = response.GetResponseStream())
                    using (var target = File.Create(sLocalFile))
                    {
                        bCompleted = Copy(source, target, lSize, p => FTPDownloadProgress = p, () => bCancelDownload);
                    }
                    if (!bCompleted)
                    {
                        File.Delete(sLocalFile);
                        FTPDownloadProgress = FTP_CANCELLED;
                        return;
                    }
                    FTPDownloadProgress = FTP_FINISHED;
                }
                catch (Exception)
                {
                    FTPDownloadProgress = FTP_FAILED;
                }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// Starts removing a server folder with everything in it on a background thread;
        /// FTPDeleteDirectoryProgress becomes FTP_FINISHED (or FTP_FAILED).
        /// </summary>
        public static void FTPDeleteDirectory(string sHost, string sRemoteDir, string sUsername, string sPassword, bool bUseSSL)
        {
            FTPDeleteDirectoryProgress = 0;
            new Thread(() =>
            {
                try
                {
                    DeleteFtpDirectory(sHost, sRemoteDir.Replace('\\', '/').TrimEnd('/'), sUsername, sPassword, bUseSSL);
                    FTPDeleteDirectoryProgress = FTP_FINISHED;
                }
                catch (Exception)
                {
                    FTPDeleteDirectoryProgress = FTP_FAILED;
                }
            }) { IsBackground = true }.Start();
        }

        private static void DeleteFtpDirectory(string sHost, string sRemoteDir, string sUsername, string sPassword, bool bUseSSL)
        {
            string sListing;
            using (var response = CreateFtpRequest(sHost, sRemoteDir + "/", sUsername, sPassword, bUseSSL, WebRequestMethods.Ftp.ListDirectoryDetails).GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                sListing = reader.ReadToEnd();

            foreach (string sLine in sListing.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                // Unix style listing: the name is the last field, 'd' first marks a folder.
                string[] sFields = sLine.Split(new[] { ' ' }, 9, StringSplitOptions.RemoveEmptyEntries);
                string sName = sFields[sFields.Length - 1];
                if (sName == "." || sName == "..")
                    continue;
                if (sLine.StartsWith("d") || sLine.Contains("<DIR>"))
                    DeleteFtpDirectory(sHost, sRemoteDir + "/" + sName, sUsername, sPassword, bUseSSL);
                else
                    using (CreateFtpRequest(sHost, sRemoteDir + "/" + sName, sUsername, sPassword, bUseSSL, WebRequestMethods.Ftp.DeleteFile).GetResponse()) { }
            }
            using (CreateFtpRequest(sHost, sRemoteDir, sUsername, sPassword, bUseSSL, WebRequestMethods.Ftp.RemoveDirectory).GetResponse()) { }
        }

        public static void CancelFTPUpload()
        {
            bCancelUpload = true;
        }

        public static void CancelFTPDownload()
        {
            bCancelDownload = true;
        }

        /// <summary>Copies in blocks, reporting percent; false when cancelled part way.</summary>
        private static bool Copy(Stream source, Stream target, long lTotal, Action<int> progress, Func<bool> cancelled)
        {
            byte[] buffer = new byte[81920];
            long lDone = 0;
            int iRead;
            while ((iRead = source.Read(buffer, 0, buffer.Length)) > 0)
            {
                if (cancelled())
                    return false;
                target.Write(buffer, 0, iRead);
                lDone += iRead;
                if (lTotal > 0)
                    progress((int)Math.Min(100, lDone * 100 / lTotal));
            }
            return true;
        }

        #endregion
    }
}
