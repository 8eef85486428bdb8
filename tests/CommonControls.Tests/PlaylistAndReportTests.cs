/*
 * Tests two file readers against files written into a temporary folder: the M3U playlist reader,
 * which follows a master playlist into the rendition playlists it names, and the XML report
 * reader, which turns task alerts into entries with levels, locations and frame numbers. Each test
 * writes its inputs with Write, calls the reader's static entry point and checks both the returned
 * status and the parsed fields. xUnit creates a new instance for each test, so each test gets its
 * own folder, and Dispose removes that folder afterwards.
 */
using System;
using System.IO;
using System.Linq;
using CommonControls.Code.Playback.Playlist.M3U;
using QuameRoReader = CommonControls.Code.QuameRo.Reader;
using Xunit;

namespace CommonControls.Tests
{
    public class PlaylistAndReportTests : IDisposable
    {
        /// <summary>
        /// Each instance creates its own GUID-named folder, so tests never see each other's files
        /// and can reuse names such as none.m3u8.
        /// </summary>
        readonly string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "cc_pl_" + Guid.NewGuid().ToString("N"))).FullName;
        /// <summary>
        /// Cleanup errors are swallowed, so a file that is still held open cannot turn a passing
        /// test into a failing one.
        /// </summary>
        public void Dispose() { try { Directory.Delete(dir, true); } catch { } }

        /// <summary>
        /// Returns the full path so it can be passed straight to a reader; the playlists name their
        /// renditions relative to this same folder.
        /// </summary>
        string Write(string name, string text) { var p = Path.Combine(dir, name); File.WriteAllText(p, text); return p; }

        [Fact]
        public void M3UMasterPlaylistReadsStreamsMediaAndSegments()
        {
            // The rendition playlists are written before the master so that the reader can open
            // them when it follows the master's URI lines.
            Write("video.m3u8", "#EXTM3U\n#EXT-X-VERSION:3\n#EXTINF:10.5,Intro\n#EXT-X-BYTERANGE:1000@0\nseg1.ts\n#EXTINF:4,Outro\nseg2.ts\n");
            Write("audio.m3u8", "#EXTM3U\n#EXTINF:14.5,Audio\naudio.aac\n");
            var master = Write("master.m3u8",
                "#EXTM3U\n#EXT-X-VERSION:6\n" +
                "#EXT-X-MEDIA:TYPE=AUDIO,GROUP-ID=\"aud\",LANGUAGE=\"en\",NAME=\"English\",DEFAULT=YES,URI=\"audio.m3u8\"\n" +
                "#EXT-X-STREAM-INF:BANDWIDTH=1280000,CODECS=\"avc1.4d401f,mp4a.40.2\",RESOLUTION=1920x1080,FRAME-RATE=25.000,AUDIO=\"aud\"\n" +
                "video.m3u8\n");

            var res = M3UReader.LoadM3Ufile(master);

            Assert.Equal(M3UReader.ParseResult.ParseStatus.SUCCESS, res.status);
            Assert.Equal(6, res.m3u.version);
            var stream = res.m3u.streamINFs.Single();
            Assert.Equal(1280000, stream.bandwidth);
            Assert.Equal("avc1.4d401f,mp4a.40.2", stream.codecs);
            // FRAME-RATE=25.000 is read as a number, so it compares equal to 25.
            Assert.Equal(25, stream.framerate);
            Assert.Equal("aud", stream.audio);
            var segments = stream.renditionPlaylist.mediaSegments;
            // Each EXTINF gives a duration and, after the comma, a title; the next line that is
            // not a tag is the segment URI. Only the first segment has an EXT-X-BYTERANGE, which
            // is kept as the raw text 1000@0.
            Assert.Equal(new[] { 10.5, 4 }, segments.Select(s => s.duration));
            Assert.Equal(new[] { "Intro", "Outro" }, segments.Select(s => s.title));
            Assert.Equal(new[] { "seg1.ts", "seg2.ts" }, segments.Select(s => s.resourceURI));
            Assert.Equal("1000@0", segments[0].byteRange);
            var media = res.m3u.medias.Single();
            Assert.Equal("English", media.name);
            // DEFAULT=YES maps to isDefault being true. The media's URI is followed as well, so
            // the single segment of its own playlist can be read.
            Assert.True(media.isDefault);
            Assert.Equal("audio.aac", media.renditionPlaylist.mediaSegments.Single().resourceURI);
        }

        [Fact]
        public void M3UErrorsAreReported()
        {
            // A missing file and a file without the #EXTM3U header are told apart by status, not
            // by an exception.
            Assert.Equal(M3UReader.ParseResult.ParseStatus.FILE_NOT_FOUND, M3UReader.LoadM3Ufile(Path.Combine(dir, "none.m3u8")).status);
            Assert.Equal(M3UReader.ParseResult.ParseStatus.NOT_M3U_FORMAT, M3UReader.LoadM3Ufile(Write("x.m3u", "seg1.ts\n")).status);
            // A playlist naming itself as a rendition stops there instead of recursing.
            var self = Write("self.m3u8", "#EXTM3U\n#EXT-X-STREAM-INF:BANDWIDTH=1\nself.m3u8\n");
            var res = M3UReader.LoadM3Ufile(self);
            Assert.Equal(M3UReader.ParseResult.ParseStatus.SUCCESS, res.status);
            // A self-reference still yields SUCCESS and a stream entry; only that entry's
            // rendition playlist stays null.
            Assert.Null(res.m3u.streamINFs.Single().renditionPlaylist);
        }

        /// <summary>
        /// One task with two alerts. The first has a full begin time, a nil end time, a stream
        /// index and a channel mask. The second has an unknown level and no time or stream index.
        /// The template section carries one user note.
        /// </summary>
        const string Report =
            "<Report xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\"><ArrayOfTask><Task>" +
            "<Filename>C:\\media\\clip.mxf</Filename><Template>Broadcast</Template>" +
            "<StreamInfo><VideoStreams><VideoStreamInfo><FrameRate>25</FrameRate></VideoStreamInfo></VideoStreams></StreamInfo>" +
            "<TaskAlerts>" +
            "<TaskAlert><Level>AlReject</Level><Type>Silence</Type><AlertTypeId>12</AlertTypeId><Detail>silent</Detail><Location>StAudio</Location><StreamIndex>2</StreamIndex><ChannelMaskStr>L R</ChannelMaskStr>" +
            "<BeginTime><TotalSeconds>10</TotalSeconds><Hours>0</Hours><Minutes>0</Minutes><Seconds>10</Seconds><FractionalSeconds>0</FractionalSeconds><Frames>0</Frames><DropFrame>false</DropFrame></BeginTime>" +
            "<EndTime i:nil=\"true\" /></TaskAlert>" +
            "<TaskAlert><Level>Odd</Level><Type>Black</Type><AlertTypeId>3</AlertTypeId><Detail>black</Detail><Location>StVideo</Location></TaskAlert>" +
            "</TaskAlerts></Task></ArrayOfTask>" +
            "<ArrayOfTemplate><Template><UserNotes><Note><Title>T</Title><Created>today</Created><Text>check</Text></Note></UserNotes></Template></ArrayOfTemplate></Report>";

        [Fact]
        public void QuameRoReportReadsAlertsWithFramesAndLocations()
        {
            var res = QuameRoReader.Parse(Write("report.xml", Report));

            Assert.Equal(QuameRoReader.ParseResult.State.PARSED, res.state);
            Assert.Equal(@"C:\media\clip.mxf", res.data.videoFilepath);
            // The frame rate comes from the video stream listed under StreamInfo.
            Assert.Equal(25, res.data.frameRate);
            Assert.Equal("Broadcast", res.data.template);
            // A note is shown as its title, then " (created at ", the created text and ")", then a
            // newline and the note's text.
            Assert.Equal("T (created at today)" + Environment.NewLine + "check", res.data.userNotes);
            var silence = res.data.datas[0];
            Assert.Equal(CommonControls.Code.QuameRo.DataEntry.Level.AlReject, silence.level);
            Assert.Equal("Audio stream 2 channel(s) L R", silence.location);
            // Frame numbers come from the begin time: 10 total seconds at 25 fps gives 250.
            // Because the end time is nil, the end frame equals the start frame, while endTimecode
            // stays null.
            Assert.Equal(250, silence.startFrameNo);
            Assert.Equal(250, silence.endFrameNo);
            Assert.Equal(10, silence.startTimecode.seconds);
            Assert.Null(silence.endTimecode);
            var black = res.data.datas[1];
            // An unrecognised level such as Odd is read as AlInfo. A location of StVideo with no
            // stream index becomes plain "Video".
            Assert.Equal(CommonControls.Code.QuameRo.DataEntry.Level.AlInfo, black.level);
            Assert.Equal("Video", black.location);
            // With no BeginTime, the start frame is null rather than zero.
            Assert.Null(black.startFrameNo);
        }

        [Fact]
        public void QuameRoReportErrorsAreReported()
        {
            Assert.Equal(QuameRoReader.ParseResult.State.FILE_NOT_EXIST, QuameRoReader.Parse(Path.Combine(dir, "none.xml")).state);
            Assert.Equal(QuameRoReader.ParseResult.State.NOT_VALID_FORMAT, QuameRoReader.Parse(Write("other.xml", "<Other/>")).state);
            // Leaving out the Level element entirely makes the whole report invalid, unlike giving
            // it an unknown value.
            Assert.Equal(QuameRoReader.ParseResult.State.NOT_VALID_FORMAT, QuameRoReader.Parse(Write("nolevel.xml", Report.Replace("<Level>Odd</Level>", ""))).state);
        }
    }
}
