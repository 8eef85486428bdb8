/*
 * Tests the AS-02 and Apple reference movie parsers, which learn a package's tracks from MediaInfo
 * output. MediaInfoReports writes a MediaInfo XML document and a shell script that prints it, then
 * points the configured MediaInfo path at the script. The parsers therefore read exactly the
 * tracks each test describes. The package files themselves are empty, and only their names and
 * places matter. Dispose puts back the original MediaInfo path and removes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using CommonControls.Code.AppleReference;
using CommonControls.Code.AS02;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using Xunit;

namespace CommonControls.Tests
{
    // MediaInfo is played by a script printing what MediaInfo reports for the package.
    public class AssetPackageParserTests : IDisposable
    {
        /// <summary>
        /// The folder is created as the instance is built, so each test gets its own.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cc_ap_" + Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// Captured so that Dispose can restore the setting after MediaInfoReports has changed it.
        /// </summary>
        readonly string mediaInfo = Config.Paths.MediaInfo;
        public void Dispose() { Config.Paths.MediaInfo = mediaInfo; try { Directory.Delete(dir, true); } catch { } }

        void MediaInfoReports(string tracks)
        {
            File.WriteAllText(Path.Combine(dir, "mi.xml"), "<MediaInfo xmlns=\"https://mediaarea.net/mediainfo\"><media>" + tracks + "</media></MediaInfo>\n");
            var script = Path.Combine(dir, "mediainfo.sh");
            File.WriteAllText(script, "#!/bin/sh\ncat '" + Path.Combine(dir, "mi.xml") + "'\n");
            // chmod makes the script runnable, which needs a Unix-like system.
            Process.Start("chmod", "+x " + script).WaitForExit();
            Config.Paths.MediaInfo = script;
        }

        static string Track(string type, string body) => $"<track type=\"{type}\">{body}</track>";
        static string Source(string s) => $"<extra><Source>{s}</Source></extra>";
        /// <summary>
        /// Turns a parser's absolute path back into a path relative to the test folder, with
        /// forward slashes. For example, dir plus a separator plus "sub\\a.mxf" gives "sub/a.mxf",
        /// because Substring skips the folder's length plus one separator.
        /// </summary>
        string Rel(string path) => path.Replace('\\', '/').Substring(dir.Length + 1);

        [Fact]
        public void AS02AndAppleReferencePackagesListTheirSources()
        {
            var mxf = Path.Combine(dir, "clip.mxf");
            File.WriteAllText(mxf, "");
            // OP-1b in the General track is what makes Load treat the file as AS-02. The sources
            // are bare names, and the expected paths show they resolve inside the mxf's folder.
            MediaInfoReports(Track("General", "<Format_Profile>OP-1b</Format_Profile>") + Track("Video", Source("video_v0.mxf")) +
                Track("Audio", Source("audio_a0.mxf")) + Track("Audio", Source("audio_a1.mxf")) +
                Track("Text", Source("VIDEO_V0.MXF")) + Track("Text", Source("subs.xml")));

            var as02 = AS02Parser.Load(mxf);

            Assert.Equal(CommonControls.Code.MainPlayer.Data.AssetPackage.Type.AS_02, as02.type);
            Assert.Equal(new[] { "video_v0.mxf" }, as02.videos.Select(v => Rel(v.path)));
            // Both audio sources end up in a single audio channel group, in track order.
            Assert.Equal(new[] { "audio_a0.mxf", "audio_a1.mxf" }, as02.audioChannels.Single().audios.Select(a => Rel(a.path)));
            // The text track naming the video file is not a subtitle.
            Assert.Equal(new[] { "subs.xml" }, as02.subtitles.Select(s => Rel(s.path)));
            Assert.True(as02.enableSubtitlePreProcessing);

            var mov = Path.Combine(dir, "ref.mov");
            File.WriteAllText(mov, "");
            File.WriteAllText(Path.Combine(dir, "pict.mov"), "");
            // The video source sits under a backslash subfolder, but pict.mov exists beside
            // ref.mov. The audio source has no file on disk.
            MediaInfoReports(Track("Video", Source("media.dir\\pict.mov")) + Track("Audio", Source("sound.aif")));

            var apple = AppleReferenceParser.Load(mov);

            Assert.Equal(CommonControls.Code.MainPlayer.Data.AssetPackage.Type.APPLE_REFERENCE, apple.type);
            // "media.dir\" is dropped when the file lies beside the reference movie.
            Assert.Equal(new[] { "pict.mov" }, apple.videos.Select(v => Rel(v.path)));
            Assert.Equal(new[] { "sound.aif" }, apple.audioChannels.Single().audios.Select(a => Rel(a.path)));
        }

        [Fact]
        public void FilesThatAreNotSuchPackagesGiveNothing()
        {
            var mxf = Path.Combine(dir, "clip.mxf");
            File.WriteAllText(mxf, "");
            // OP-1a gives null, and so does a file MediaInfo is not asked to treat as MXF: the XML
            // file itself.
            MediaInfoReports(Track("General", "<Format_Profile>OP-1a</Format_Profile>") + Track("Video", Source("v.mxf")));
            Assert.Null(AS02Parser.Load(mxf));
            Assert.Null(AS02Parser.Load(Path.Combine(dir, "mi.xml")));

            var mov = Path.Combine(dir, "plain.mov");
            File.WriteAllText(mov, "");
            // A movie whose tracks name only an audio source is not taken as an Apple reference
            // package.
            MediaInfoReports(Track("General", "") + Track("Audio", Source("a.aif")));
            Assert.Null(AppleReferenceParser.Load(mov));
        }
    }
}
