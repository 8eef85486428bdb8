using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace IXVELIO.Util
{
    /// <summary>
    /// Timecode, time and frame arithmetic. A timecode is HH:MM:SS:FF, or HH:MM:SS;FF for drop
    /// frame; a time is HH:MM:SS,mmm or HH:MM:SS.mmm. Drop frame (29.97, 59.94) skips the first
    /// 2 (or 4) frame numbers of every minute except each tenth minute.
    /// </summary>
    public static class VideoMaths
    {
        public const double NTSC24 = 24000.0 / 1001.0;
        public const double NTSC30 = 30000.0 / 1001.0;
        public const double NTSC60 = 60000.0 / 1001.0;

        /// <summary>Nominal (whole) frame rate used for counting timecode frames: 29.97 gives 30.</summary>
        private static int TimecodeBase(double dblFrameRate)
        {
            return (int)Math.Round(dblFrameRate);
        }

        /// <summary>Frame numbers dropped per minute: 2 at 29.97, 4 at 59.94.</summary>
        private static int DropFramesPerMinute(double dblFrameRate)
        {
            return (int)Math.Round(dblFrameRate * 0.066666);
        }

        /// <summary>
        /// Rates quoted loosely (29.97, 23.976, 59.94 ...) become their exact NTSC values; other
        /// rates are returned as given.
        /// </summary>
        public static double GetExactFrameRate(double dblFrameRate)
        {
            foreach (double dblNominal in new double[] { 24, 30, 48, 60, 120 })
            {
                double dblNTSC = dblNominal * 1000.0 / 1001.0;
                if (Math.Abs(dblFrameRate - dblNTSC) < 0.01)
                    return dblNTSC;
            }
            return dblFrameRate;
        }

        #region timecode <-> frames

        public static long ConvertTimeToFrame(int iHour, int iMin, int iSec, int iFrame, bool bIsDropFrame, double dblFrameRate)
        {
            int iBase = TimecodeBase(dblFrameRate);
            long lFrames = ((long)iHour * 3600 + (long)iMin * 60 + iSec) * iBase + iFrame;
            if (bIsDropFrame)
            {
                long lTotalMinutes = (long)iHour * 60 + iMin;
                lFrames -= DropFramesPerMinute(dblFrameRate) * (lTotalMinutes - lTotalMinutes / 10);
            }
            return lFrames;
        }

        /// <summary>
        /// A timecode to its frame number. Without bIsDropFrame a ';' in the timecode marks it
        /// drop frame. Anything that is not four numeric fields throws FormatException.
        /// </summary>
        public static long ConvertTimeCodeToFrame(this string sTimeCode, double dblFrameRate, bool? bIsDropFrame = null)
        {
            int[] parts = SplitTimeCode(sTimeCode);
            if (parts == null)
                throw new FormatException("Invalid timecode: " + sTimeCode);

            bool bDrop = bIsDropFrame ?? sTimeCode.Contains(";");
            return ConvertTimeToFrame(parts[0], parts[1], parts[2], parts[3], bDrop, dblFrameRate);
        }

        public static void ConvertFrameToTime(long lFrames, double dblFrameRate, ref int iHour, ref int iMin, ref int iSec, ref int iFrames)
        {
            int iBase = TimecodeBase(dblFrameRate);
            iFrames = (int)(lFrames % iBase);
            long lSeconds = lFrames / iBase;
            iSec = (int)(lSeconds % 60);
            iMin = (int)(lSeconds / 60 % 60);
            iHour = (int)(lSeconds / 3600);
        }

        public static string ConvertNonDropFrameToTimeCode(long lFrames, double dblFrameRate)
        {
            int iHour = 0, iMin = 0, iSec = 0, iFrames = 0;
            ConvertFrameToTime(lFrames, dblFrameRate, ref iHour, ref iMin, ref iSec, ref iFrames);
            return string.Format("{0:00}:{1:00}:{2:00}:{3:00}", iHour, iMin, iSec, iFrames);
        }

        public static string ConvertDropFrameToTimecode(long lFrames, double dblFrameRate)
        {
            int iDrop = DropFramesPerMinute(dblFrameRate);
            int iBase = TimecodeBase(dblFrameRate);
            long lFramesPerMinute = iBase * 60 - iDrop;
            long lFramesPer10Minutes = lFramesPerMinute * 10 + iDrop;

            long lTens = lFrames / lFramesPer10Minutes;
            long lRest = lFrames % lFramesPer10Minutes;
            long lNumber = lFrames + iDrop * 9 * lTens;
            if (lRest > iDrop)
                lNumber += iDrop * ((lRest - iDrop) / lFramesPerMinute);

            int iHour = 0, iMin = 0, iSec = 0, iFrames = 0;
            ConvertFrameToTime(lNumber, dblFrameRate, ref iHour, ref iMin, ref iSec, ref iFrames);
            return string.Format("{0:00}:{1:00}:{2:00};{3:00}", iHour, iMin, iSec, iFrames);
        }

        public static string ConvertFrameToTimecode(long lFrames, double dblFrameRate, bool bIsDropFrame)
        {
            return bIsDropFrame ? ConvertDropFrameToTimecode(lFrames, dblFrameRate) : ConvertNonDropFrameToTimeCode(lFrames, dblFrameRate);
        }

        public static string AddFramesToTimecode(long lFrames, string sTimeCode, double dblFrameRate)
        {
            bool bDrop = sTimeCode.Contains(";");
            long lFrame = ConvertTimeCodeToFrame(sTimeCode, dblFrameRate, bDrop) + lFrames;
            if (lFrame < 0)
                lFrame = 0;
            return ConvertFrameToTimecode(lFrame, dblFrameRate, bDrop);
        }

        public static string NextFrame(string sTimeCode, double dblFrameRate)
        {
            return AddFramesToTimecode(1, sTimeCode, dblFrameRate);
        }

        public static string PrevFrame(string sTimeCode, double dblFrameRate)
        {
            return AddFramesToTimecode(-1, sTimeCode, dblFrameRate);
        }

        /// <summary>
        /// The span from start to end as a timecode, both ends counted (start equals end gives
        /// one frame). The result is drop frame when the start is.
        /// </summary>
        public static string GetDurationFromTimecode(string sStartTimeCode, string sEndTimeCode, double dblFrameRate)
        {
            bool bDrop = sStartTimeCode.Contains(";");
            long lDuration = ConvertTimeCodeToFrame(sEndTimeCode, dblFrameRate) - ConvertTimeCodeToFrame(sStartTimeCode, dblFrameRate) + 1;
            if (lDuration < 0)
                lDuration = 0;
            return ConvertFrameToTimecode(lDuration, dblFrameRate, bDrop);
        }

        /// <summary>
        /// The timecode counted at one rate is re-expressed at another, keeping its time: the
        /// frame number is scaled by the ratio of the rates.
        /// </summary>
        public static string AdjustTimecodeForFrameRate(string sTimeCode, double dblFromFrameRate, double dblToFrameRate)
        {
            bool bDrop = sTimeCode.Contains(";");
            long lFrame = ConvertTimeCodeToFrame(sTimeCode, dblFromFrameRate);
            long lNewFrame = (long)Math.Round(lFrame * dblToFrameRate / dblFromFrameRate);
            return ConvertFrameToTimecode(lNewFrame, dblToFrameRate, bDrop);
        }

        /// <summary>
        /// A timecode read at one rate, converted to the same time at another rate, written with
        /// the drop-frame flag given. Null when the timecode cannot be read.
        /// </summary>
        public static string ConvertTimecodeFrame(string sTimeCode, double dblFromFrameRate, double dblToFrameRate, bool bIsDropFrame)
        {
            if (!IsTimeCode(sTimeCode))
                return null;
            long lFrame = ConvertTimeCodeToFrame(sTimeCode, dblFromFrameRate, bIsDropFrame);
            long lNewFrame = (long)Math.Round(lFrame * dblToFrameRate / dblFromFrameRate);
            return ConvertFrameToTimecode(lNewFrame, dblToFrameRate, bIsDropFrame);
        }

        /// <summary>HH:MM:SS:FF becomes HH:MM:SS;FF (the last separator is made ';').</summary>
        public static string ConvertTimecodeFormatToDropFrame(string sTimeCode)
        {
            if (string.IsNullOrEmpty(sTimeCode))
                return sTimeCode;
            int iLast = sTimeCode.LastIndexOfAny(new char[] { ':', ';', '.', ',' });
            if (iLast < 0)
                return sTimeCode;
            return sTimeCode.Substring(0, iLast) + ";" + sTimeCode.Substring(iLast + 1);
        }

        /// <summary>
        /// HH:MM:SS.mmm (or with ',') becomes the timecode of the frame the milliseconds fall
        /// in; a value that is already a timecode is returned as is; null when neither.
        /// </summary>
        public static string ConvertTimeCodeWithMSToTimeCode(string sTimeCodeWithMS, double dblFrameRate)
        {
            if (string.IsNullOrEmpty(sTimeCodeWithMS))
                return null;
            Match m = Regex.Match(sTimeCodeWithMS.Trim(), @"^(\d+):(\d{1,2}):(\d{1,2})[.,](\d{1,3})$");
            if (!m.Success)
                return IsTimeCode(sTimeCodeWithMS) ? sTimeCodeWithMS : null;

            int iHour = int.Parse(m.Groups[1].Value);
            int iMin = int.Parse(m.Groups[2].Value);
            int iSec = int.Parse(m.Groups[3].Value);
            double dblMS = double.Parse("0." + m.Groups[4].Value, CultureInfo.InvariantCulture) * 1000.0;
            int iFrame = (int)Math.Floor(dblMS / 1000.0 * TimecodeBase(dblFrameRate));
            return string.Format("{0:00}:{1:00}:{2:00}:{3:00}", iHour, iMin, iSec, iFrame);
        }

        #endregion

        #region time <-> frames

        /// <summary>
        /// HH:MM:SS,mmm / HH:MM:SS.mmm / HH:MM:SS:mmm to the (fractional) frame it falls on.
        /// </summary>
        public static double ConvertTimeToFrames(string sTime, double dblFrameRate)
        {
            return ParseTimeInSeconds(sTime) * dblFrameRate;
        }

        public static long ConvertTimeToFramesWithRounding(string sTime, bool bRoundUp, double dblFrameRate)
        {
            double dblFrames = ConvertTimeToFrames(sTime, dblFrameRate);
            return bRoundUp ? (long)Math.Ceiling(Math.Round(dblFrames, 6)) : (long)Math.Floor(Math.Round(dblFrames, 6));
        }

        /// <summary>The time at the start of a frame: HH:MM:SS,mmm with the separators given.</summary>
        public static string ConvertFrameToTime(long lFrame, double dblFrameRate, char cSeparator, char cMSSeparator)
        {
            return FormatTime(lFrame / dblFrameRate * 1000.0, true, cSeparator, cMSSeparator);
        }

        /// <summary>
        /// The time at the start of a frame as HH:MM:SS,mmm. bRound rounds the milliseconds to
        /// the nearest; otherwise they are truncated.
        /// </summary>
        public static string GetTimeFromFrame(long lFrame, double dblFrameRate, bool bRound = true, char cMSSeparator = ',')
        {
            return FormatTime(lFrame / dblFrameRate * 1000.0, bRound, ':', cMSSeparator);
        }

        public static long GetFrameNoFromTimeInSeconds(double dblSeconds, double dblFrameRate)
        {
            return (long)Math.Floor(Math.Round(dblSeconds * dblFrameRate, 6));
        }

        public static long ConvertMSToFrame(double dblMilliseconds, double dblFrameRate)
        {
            return GetFrameNoFromTimeInSeconds(dblMilliseconds / 1000.0, dblFrameRate);
        }

        public static double ConvertFrameToMS(long lFrame, double dblFrameRate)
        {
            return lFrame * 1000.0 / dblFrameRate;
        }

        /// <summary>Seconds covered by iNoOfDataPack edit units at the edit rate.</summary>
        public static double GetTimeInSecondsFromEditRateAndNoOfDataPack(double dblEditRate, long lNoOfDataPack)
        {
            return lNoOfDataPack / dblEditRate;
        }

        /// <summary>Adds milliseconds to a time HH:MM:SS.mmm, keeping its separator; never below zero.</summary>
        public static string AddToTime(string sTime, int iMilliseconds)
        {
            double dblMS = ParseTimeInSeconds(sTime) * 1000.0 + iMilliseconds;
            if (dblMS < 0)
                dblMS = 0;
            char cMSSeparator = sTime.Contains(",") ? ',' : '.';
            return FormatTime(dblMS, true, ':', cMSSeparator);
        }

        #endregion

        #region checks

        /// <summary>Four numeric fields separated by ':', ';', '.' or ','.</summary>
        public static bool IsTimeCode(string sTimeCode)
        {
            return SplitTimeCode(sTimeCode) != null;
        }

        public static bool TCIsNumericOrNull(string sTimeCode)
        {
            return string.IsNullOrEmpty(sTimeCode) || IsTimeCode(sTimeCode);
        }

        public static bool TCIsNumeric(string[] sTimeComponents)
        {
            if (sTimeComponents == null || sTimeComponents.Length == 0)
                return false;
            foreach (string s in sTimeComponents)
            {
                int i;
                if (!int.TryParse(s, NumberStyles.None, CultureInfo.InvariantCulture, out i))
                    return false;
            }
            return true;
        }

        #endregion

        private static int[] SplitTimeCode(string sTimeCode)
        {
            if (string.IsNullOrWhiteSpace(sTimeCode))
                return null;
            string[] sParts = sTimeCode.Trim().Split(new char[] { ':', ';', '.', ',' });
            if (sParts.Length != 4 || !TCIsNumeric(sParts))
                return null;
            return new int[] { int.Parse(sParts[0]), int.Parse(sParts[1]), int.Parse(sParts[2]), int.Parse(sParts[3]) };
        }

        private static double ParseTimeInSeconds(string sTime)
        {
            if (string.IsNullOrWhiteSpace(sTime))
                throw new FormatException("Invalid time: " + sTime);
            string[] sParts = sTime.Trim().Split(new char[] { ':', ';', '.', ',' });
            if (sParts.Length < 3 || sParts.Length > 4 || !TCIsNumeric(sParts))
                throw new FormatException("Invalid time: " + sTime);
            double dblSeconds = int.Parse(sParts[0]) * 3600.0 + int.Parse(sParts[1]) * 60.0 + int.Parse(sParts[2]);
            if (sParts.Length == 4)
                dblSeconds += double.Parse("0." + sParts[3], CultureInfo.InvariantCulture);
            return dblSeconds;
        }

        private static string FormatTime(double dblMilliseconds, bool bRound, char cSeparator, char cMSSeparator)
        {
            long lMS = bRound ? (long)Math.Round(dblMilliseconds) : (long)Math.Floor(dblMilliseconds);
            long lSeconds = lMS / 1000;
            return string.Format("{0:00}{4}{1:00}{4}{2:00}{5}{3:000}", lSeconds / 3600, lSeconds / 60 % 60, lSeconds % 60, lMS % 1000, cSeparator, cMSSeparator);
        }
    }
}
