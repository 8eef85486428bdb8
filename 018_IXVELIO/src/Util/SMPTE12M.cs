using System;

namespace IXVELIO.Util
{
    /// <summary>
    /// SMPTE 12M timecode (HH:MM:SS:FF, ';' before the frames for drop frame) to frame numbers.
    /// The timecode counts at most 30 frames a second; callers above that rate count at half
    /// rate and double.
    /// </summary>
    public class SMPTE12M
    {
        public const double SMPTE12M_FRAMERATE_LIMIT = 30.0;

        public static long ConvertTimeStringToFrame(string[] sTimeComponents, double dblFrameRate, bool bIsDropFrame)
        {
            if (sTimeComponents == null || sTimeComponents.Length != 4 || !VideoMaths.TCIsNumeric(sTimeComponents))
                throw new FormatException("Invalid timecode: " + (sTimeComponents == null ? "null" : string.Join(":", sTimeComponents)));
            return VideoMaths.ConvertTimeToFrame(int.Parse(sTimeComponents[0]), int.Parse(sTimeComponents[1]), int.Parse(sTimeComponents[2]), int.Parse(sTimeComponents[3]), bIsDropFrame, dblFrameRate);
        }

        public static long ConvertTimeStringToFrame(string sTimeCode, double dblFrameRate, bool bIsDropFrame)
        {
            return VideoMaths.ConvertTimeCodeToFrame(sTimeCode, dblFrameRate, bIsDropFrame);
        }

        /// <summary>A ';' in the timecode marks it drop frame. No timecode (034 passes none when a
        /// project has no second timecode track) is frame 0.</summary>
        public static long ConvertTimeStringToFrame(string sTimeCode, double dblFrameRate)
        {
            if (sTimeCode == null)
                return 0;
            return VideoMaths.ConvertTimeCodeToFrame(sTimeCode, dblFrameRate);
        }
    }
}
