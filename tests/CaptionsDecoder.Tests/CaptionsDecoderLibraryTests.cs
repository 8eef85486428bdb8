using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CaptionsDecoderLibrary;
using SubtitleConverter.Converters;
using Xunit;
using Library = CaptionsDecoderLibrary.CaptionsDecoderLibrary;

namespace CaptionsDecoder.Tests
{
    /// <summary>
    /// CaptionsDecoderLibrary as the player calls it: the subtitles of a sidecar or media file,
    /// and on a later load the player's cached AST file for the same video.
    /// </summary>
    public class CaptionsDecoderLibraryTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), "CaptionsDecoderLibraryTests", Guid.NewGuid().ToString("N"));

        public CaptionsDecoderLibraryTests()
        {
            Directory.CreateDirectory(Path.Combine(dir, "work", "temp"));
        }

        public void Dispose()
        {
            try { Directory.Delete(dir, true); } catch { }
        }

        private Library NewLibrary(string cachedFile, string videoFile, string subtitleFiles) =>
            // The extraction folder and its parent are removed when the library is done, as the
            // player's own temp folder is.
            new Library(cachedFile, videoFile, subtitleFiles, Path.Combine(dir, "work", "temp"), true, false, false,
                new Library.cPACCodePages(), false, false, true, 29.97, false, 0, "",
                new Captions_Decoder.ScenaristClosedCaption.SCCFrameRateData { SCCFrameRate = 29.97, dropFrame = false }, null);

        [Fact]
        public void SidecarSccFileIsDecodedThroughThe608Decoder()
        {
            string scc = Path.Combine(dir, "sidecar.scc");
            File.WriteAllText(scc, "Scenarist_SCC V1.0\r\n\r\n00:00:01:00\t9420 9420 94d0 94d0 c845 4c4c 4f80 942f 942f\r\n\r\n00:00:03:00\t942c 942c\r\n\r\n");

            var library = NewLibrary(null, null, scc);
            library.ProcessSubtitles(false);

            var subtitle = Assert.Single(library.GetSubtitlesList());
            Assert.Equal(scc, subtitle.FileName2);
            Assert.Contains(subtitle.Paragraphs, p => p.Text.Contains("HELLO"));
        }

        [Fact]
        public void TracksOfOneFileAreNumberedByTheirPlaceInTheList()
        {
            string ast = Path.Combine(dir, "two.ast");
            File.WriteAllText(ast, "[Track_1]\r\n[00:00:01.000-00:00:02.000]\r\nText=ONE\r\n[Track_2]\r\n[00:00:03.000-00:00:04.000]\r\nText=TWO\r\n");

            var library = NewLibrary(null, null, ast);
            library.ProcessSubtitles(false);

            Assert.Equal(2, library.GetSubtitlesList().Count);
            Assert.Equal(new[] { "Track 0 ", "Track 1 " }, library.GetSubtitlesNames().Select(n => n.Substring(0, 8)));
        }

        [Fact]
        public void FilesBesideTheExtractionFolderAreKeptWhenItIsCleared()
        {
            string keep = Path.Combine(dir, "work", "keep.txt");
            File.WriteAllText(keep, "kept");

            NewLibrary(null, null, null);

            Assert.False(Directory.Exists(Path.Combine(dir, "work", "temp")));
            Assert.Equal("kept", File.ReadAllText(keep));
        }

        [Fact]
        public void SccDecodeLeavesTheGivenTempFolderAndItsFiles()
        {
            string scc = Path.Combine(dir, "sidecar.scc");
            File.WriteAllText(scc, "Scenarist_SCC V1.0\r\n\r\n00:00:01:00\t9420 9420 94d0 94d0 c845 4c4c 4f80 942f 942f\r\n\r\n00:00:03:00\t942c 942c\r\n\r\n");
            string temp = Path.Combine(dir, "work", "temp");
            string other = Path.Combine(temp, "other.txt");
            File.WriteAllText(other, "kept");

            var subtitle = new Captions_Decoder.ScenaristClosedCaption().Decode(temp, scc,
                new Captions_Decoder.ScenaristClosedCaption.SCCFrameRateData { SCCFrameRate = 29.97, dropFrame = false });

            Assert.Contains(subtitle.Paragraphs, p => p.Text.Contains("HELLO"));
            Assert.True(File.Exists(other));
        }

        /// <summary>
        /// The library runs mediainfo from its start folder as mediainfo.exe; here that is
        /// Debian's mediainfo under that name.
        /// </summary>
        private static void EnsureMediaInfo()
        {
            string mediaInfo = Path.Combine(Application.StartupPath, "mediainfo.exe");
            if (!File.Exists(mediaInfo))
                Process.Start("ln", $"-sf /usr/bin/mediainfo \"{mediaInfo}\"").WaitForExit();
        }

        [Fact]
        public void MediaFileTextTrackIsReadAndTheCachedAstServesTheNextLoad()
        {
            EnsureMediaInfo();
            string video = Path.Combine(dir, "clip.mp4");
            File.WriteAllBytes(video, Streams.Mp4WithText("Hello media"));

            var first = NewLibrary(null, null, video);
            first.ProcessSubtitles(false);
            var subtitle = Assert.Single(first.GetSubtitlesList());
            Assert.Equal("Hello media", subtitle.Paragraphs.Single().Text);

            // The player writes what it loaded to the cache under the video's name, date and size.
            string cacheDir = Path.Combine(dir, "cache");
            Directory.CreateDirectory(cacheDir);
            string cached = SubtitleCache.ConvertFileNameToSubtitleCacheFormat(cacheDir, video, 0);
            new ASTFileWriter(cached).ConvertToAST(subtitle, 0, false);

            Assert.Equal(cached, SubtitleCache.FileExistsInSubtitleCache(cacheDir, video, 0));
            var second = NewLibrary(cached, video, null);
            second.ProcessSubtitles(false);
            var fromCache = Assert.Single(second.GetSubtitlesList());
            Assert.Equal(cached, fromCache.FileName2);
            Assert.Contains(fromCache.Paragraphs, p => p.Text.Contains("Hello media"));
        }
    }
}
