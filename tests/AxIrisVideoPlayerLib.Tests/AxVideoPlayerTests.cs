/*
 * Checks the AxVideoPlayer wrapper against a small YUV4MPEG2 file written to the temp folder.
 * Loading the file must return 0, report its frame count and rate, and raise status 6. Moving the
 * position, either by setting CurrentPosition or by calling SearchTC, must raise
 * TimecodeUpdateEvent with the frame number and its timecode.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using Xunit;

namespace AxIrisVideoPlayerLib.Tests
{
    /// <summary>
    /// Drives the wrapper as the player code does, over the player stand-in it attaches where there
    /// is no COM. WinForms needs a display: run under xvfb-run.
    /// </summary>
    public class AxVideoPlayerTests
    {
        // A YUV4MPEG2 file of the given frames: 4x2 pictures, 4:2:0, 25 frames a second.
        private static string WriteY4M(int frames)
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".y4m");
            using (FileStream stream = File.Create(path))
            {
                byte[] header = Encoding.ASCII.GetBytes("YUV4MPEG2 W4 H2 F25:1 Ip A1:1 C420jpeg\n");
                stream.Write(header, 0, header.Length);
                for (int i = 0; i < frames; i++)
                {
                    byte[] frame = Encoding.ASCII.GetBytes("FRAME\n");
                    stream.Write(frame, 0, frame.Length);
                    // Each frame body is 12 zero bytes: the 4x2 luma plane takes 8, and each of
                    // the two 4:2:0 chroma planes is 2x1, adding 2 more each.
                    stream.Write(new byte[4 * 2 + 2 * 2 * 1], 0, 12);
                }
            }
            return path;
        }

        [Fact]
        public void LoadingAFileReportsItsFramesAndCompletion()
        {
            string file = WriteY4M(60);
            var player = new AxVideoPlayer();
            var statuses = new List<int>();
            player.StatusChangedEvent += (sender, e) => statuses.Add(e.status);

            Assert.Equal(0u, player.SetFileNameAsync(file, "", "", ""));

            // The 60 is the number of FRAME records written, and the 25.0 comes from the F25:1
            // header field.
            Assert.Equal(60, player.TotalFrames);
            Assert.Equal(25.0, player.FrameRate);
            Assert.Contains(6, statuses); // LOADCOMPLETE
        }

        [Fact]
        public void MovingThePositionRaisesTimecodeUpdateOnTheWrapper()
        {
            var player = new AxVideoPlayer();
            player.SetFileName(WriteY4M(60), "", "", "");
            _DVideoPlayerEvents_TimecodeUpdateEventEvent update = null;
            player.TimecodeUpdateEvent += (sender, e) => update = e;

            player.CurrentPosition = 26;

            // Frame 26 at 25 fps is 1 second and 1 frame, which gives 00:00:01:01.
            Assert.Equal(26, update.currentPos);
            Assert.Equal("00:00:01:01", update.szTCR);
            // The search lands on frame 30, which is 1 second and 5 frames at 25 fps, matching the
            // 1 and 5 passed, and it raises the event again.
            Assert.Equal(30, player.SearchTC(0, 0, 1, 5, 0, 0));
            Assert.Equal(30, update.currentPos);
        }
    }
}
