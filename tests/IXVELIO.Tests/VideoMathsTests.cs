using System;
using IXVELIO.Util;
using Xunit;

namespace IXVELIO.Tests
{
    public class VideoMathsTests
    {
        [Fact]
        public void NonDropFrameTimecodeAndFramesConvertBothWays()
        {
            Assert.Equal(90025, VideoMaths.ConvertTimeCodeToFrame("01:00:01:00", 25));
            Assert.Equal("01:00:01:00", VideoMaths.ConvertFrameToTimecode(90025, 25, false));
        }

        [Fact]
        public void DropFrameSkipsTwoFrameNumbersEachMinuteButTheTenth()
        {
            // 00:01:00;02 is the first frame of minute one: 1800 frames counted minus 2 dropped.
            Assert.Equal(1800, VideoMaths.ConvertTimeCodeToFrame("00:01:00;02", VideoMaths.NTSC30));
            Assert.Equal("00:01:00;02", VideoMaths.ConvertFrameToTimecode(1800, VideoMaths.NTSC30, true));
            Assert.Equal("00:10:00;00", VideoMaths.ConvertFrameToTimecode(17982, VideoMaths.NTSC30, true));
            Assert.Equal(107892, VideoMaths.ConvertTimeCodeToFrame("01:00:00;00", VideoMaths.NTSC30));
        }

        [Fact]
        public void BadTimecodeIsRejected()
        {
            Assert.False(VideoMaths.IsTimeCode("01:00:xx:00"));
            Assert.Throws<FormatException>(() => VideoMaths.ConvertTimeCodeToFrame("01:00:00", 25));
        }

        [Fact]
        public void TimeStringsConvertToFramesAndBack()
        {
            Assert.Equal(25.0, VideoMaths.ConvertTimeToFrames("00:00:01,000", 25), 6);
            Assert.Equal("00:00:01.040", VideoMaths.GetTimeFromFrame(26, 25, true, '.'));
            Assert.Equal("00:00:02:05", VideoMaths.AddFramesToTimecode(10, "00:00:01:20", 25));
        }

        [Fact]
        public void TimespanNearTheNextSecondCarriesIntoTheSeconds()
        {
            var tc = IXVELIO.Video.TimecodeData.ParseFromTimespan(TimeSpan.FromMilliseconds(1990), 25);
            Assert.Equal("00:00:02:00", tc.getDisplayString);
        }
    }
}
