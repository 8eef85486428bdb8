using CommonControls.Code.MainPlayer.Data;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using IXVELIO.Util;
using System;
using System.IO;
using System.Linq;
using static CommonControls.Code.MainPlayer.Data.AssetPackage;

namespace CommonControls.Code.MainPlayer.FileCache
{
    public class FileCacheManager
    {
        /// <summary>
        /// Read on every call, so assigning new settings changes all later lookups and cache
        /// clears.
        /// </summary>
        public FileCacheSettings settings { get; set; }

        public FileCacheManager(FileCacheSettings inSettings)
        {
            settings = inSettings;
        }

        /// <summary>
        /// Empties cacheDir\sUser but keeps the folder itself: subfolders are deleted recursively
        /// and files one by one. A missing folder returns at once. Exceptions are swallowed per
        /// entry and overall, so one locked file does not stop the others from being removed.
        /// </summary>
        public void ClearCache(string sUser)
        {
            var userCacheDir = Path.Combine(settings?.cacheDir, sUser);

            try
            {
                var cacheDirectory = new DirectoryInfo(userCacheDir);
                if (!cacheDirectory.Exists)
                    return;

                foreach (var entry in cacheDirectory.GetFileSystemInfos())
                {
                    try
                    {
                        var subDirectory = entry as DirectoryInfo;
                        if (subDirectory != null)
                        {
                            subDirectory.Delete(true);
                        }
                        else
                        {
                            // Resetting attributes to Normal first clears read-only, which would
                            // otherwise make Delete fail on that file.
                            entry.Attributes = FileAttributes.Normal;
                            entry.Delete();
                        }
                    }
                    catch { }
                }
            }
            catch { }
        }

        /// <summary>
        /// Reverse of getPlaybackLocationOfFile. The prefix test against cacheDir is
        /// case-sensitive. Example: targetDir D:/media, cacheDir C:/cache and C:/cache/a.mov give
        /// relative a.mov, so the result is D:\media\a.mov if that file exists. Otherwise the input
        /// comes back unchanged.
        /// </summary>
        public string getOriginalLocationOfFileIfExists(string sCachePathToFile)
        {
            var originalDir = settings?.targetDir;
            var cacheDir = settings?.cacheDir;
            var sPath = sCachePathToFile.Replace("/", "\\");
            var originalDirEscaped = originalDir.Replace("/", "\\").TrimEnd('\\');
            var cacheDirEscaped = cacheDir.Replace("/", "\\");

            if (!sPath.StartsWith(cacheDirEscaped))
                return sCachePathToFile;

            try
            {
                var relativeFilePath = sPath.Substring(cacheDirEscaped.Length).TrimStart('\\');
                if (File.Exists(Path.Combine(originalDirEscaped, relativeFilePath)))
                {
                    return Path.Combine(originalDirEscaped, relativeFilePath);
                }
            }
            catch { }

            return sCachePathToFile;
        }

        /// Get path to best location of destination file. Checks if it exists in the cache the user is using otherwise returns the original path
        public string getPlaybackLocationOfFile(string sPathToFile, string sUser)
        {
            // Example: targetDir D:/media, cacheDir C:/cache/, user bob and D:/media/show/a.mov
            // give relative show\a.mov and candidate C:\cache\bob\show\a.mov, which is returned
            // only if it exists. The prefix test ignores case. Any other path, or any exception,
            // returns the input unchanged.
            var originalDir = settings?.targetDir;
            var cacheDir = settings?.cacheDir;
            var sPath = sPathToFile.Replace("/", "\\");
            var originalDirEscaped = originalDir.Replace("/", "\\");
            var cacheDirEscaped = cacheDir.Replace("/", "\\").TrimEnd('\\');

            if (!sPath.ToLower().StartsWith(originalDirEscaped.ToLower()))
                return sPathToFile;

            try
            {
                // TrimStart drops the separator left after the prefix. A leading '\' would make
                // Path.Combine treat the part as rooted and discard the cache directory and user
                // folder.
                var relativeFilePath = sPath.Substring(originalDirEscaped.Length).TrimStart('\\');
                var cacheFilePath = Path.Combine(cacheDirEscaped, sUser, relativeFilePath);
                if (File.Exists(cacheFilePath))
                {
                    return cacheFilePath;
                }
            }
            catch { }

            return sPathToFile;
        }

        /// <summary>
        /// Works on the clone and returns it, with each media path replaced by its cached copy
        /// where one exists for user. Image-sequence packages come back with their paths untouched.
        /// If no path at all was swapped, ClearCache empties the user's cache, so calling this with
        /// an uncached package discards whatever else was cached for that user.
        /// </summary>
        public AssetPackage getAssetPackageWithFilesFromCache(AssetPackage assetPackage, string user)
        {
            var npackage = assetPackage.Clone();
            if (!npackage.isImageSequence)
            {
                // replace all path in video files
                var videos = npackage.videos;
                bool hasReplacedPath = false;
                if (!videos.IsNullOrEmpty())
                {
                    foreach (var video in videos)
                    {
                        var newVideoPath = getPlaybackLocationOfFile(video.path, user);
                        if (video.path != newVideoPath)
                            hasReplacedPath = true;
                        video.path = newVideoPath;
                    }
                }

                var audios = npackage.audioChannels;
                // replace all path in audio files
                if (!audios.IsNullOrEmpty())
                {
                    foreach (var audio in audios)
                    {
                        // Each audio channel holds its own list of audio files, and each file is
                        // rewritten the same way.
                        foreach (var _au in audio?.audios)
                        {
                            var newAudioPath = getPlaybackLocationOfFile(_au.path, user);
                            if (_au.path != newAudioPath)
                                hasReplacedPath = true;
                            _au.path = newAudioPath;
                        }
                    }
                }

                var subtitles = npackage.subtitles;

                // replace all path in subtitle files
                if (!subtitles.IsNullOrEmpty())
                {
                    foreach (var sub in subtitles)
                    {
                        var newSubPath = getPlaybackLocationOfFile(sub.path, user);
                        if (sub.path != newSubPath)
                            hasReplacedPath = true;
                        sub.path = newSubPath;
                    }
                }

                // Delete everything from the users cache if no data exists for the users asset package
                if (!hasReplacedPath)
                    ClearCache(user);
            }

            return npackage;
        }


    }
}
