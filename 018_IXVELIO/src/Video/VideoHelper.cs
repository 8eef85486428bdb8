/*
 * Converts among frame numbers, seconds, TimeSpan, TimeData and timecode, as strings or as
 * TimecodeData, for a given frame rate. Seconds come from frame / frameRate and frames from time *
 * frameRate, rounded half away from zero when a whole frame is needed. VideoMaths does the
 * timecode arithmetic, while TimeData and TimecodeData do the parsing. An optional start timecode
 * shifts frame numbers: it is added when producing a timecode and subtracted when reading one
 * back.
 */
using System;
using IXVELIO.Util;
using IXVELIO.DataTypeHandle;

#nullable enable

namespace IXVELIO.Video
{
	public class VideoHelper
	{
		private static int DoubleRoundedToInt( double value )
		{
			// Rounds half away from zero, so 2.5 becomes 3 and -2.5 becomes -3, unlike
			// Math.Round's default of rounding halves to even.
			return ( int ) Math.Round( value, 0, MidpointRounding.AwayFromZero );
		}

		/* Frame Calc */
		public static int GetNearestFrameNo( double value )
		{
			return VideoHelper.DoubleRoundedToInt( value );
		}

		/* TimeSpan */
		public static TimeSpan GetTimeSpanFromFrame( double frame, double frameRate )
		{
			// 48 frames at 24 fps gives 2 seconds. A frame rate of 0 yields an infinite or NaN
			// second count, which TimeSpan.FromSeconds rejects with an exception.
			return TimeSpan.FromSeconds( frame / frameRate );
		}

		public static TimeSpan GetTimeSpanFromFrame( long frame, double frameRate )
		{
			// The long is promoted to double, so the division keeps fractions: 25 frames at 24 fps
			// is about 1.0417 seconds.
			return TimeSpan.FromSeconds( frame / frameRate );
		}

		/* Time Data */
		public static TimeData GetTimeDataFromFrame( double frame, double frameRate )
		{
			return TimeData.ParseFromTimespan( VideoHelper.GetTimeSpanFromFrame( frame, frameRate ) );
		}

		public static TimeData GetTimeDataFromFrame( long frame, double frameRate )
		{
			return VideoHelper.GetTimeDataFromFrame( ( double ) frame, frameRate );
		}

		/* Timecode Data */
		public static TimecodeData GetTimecodeDataFromFrame( long frame, double frameRate, bool isDropFrame, bool frameRateRoundedToInteger = false, TimecodeData? startTimecode = null )
		{
			// The start offset is computed from the start timecode's display string at the rate as
			// passed, before any rounding below.
			var _startTimecodeInFrame		= startTimecode == null ? 0 : VideoMaths.ConvertTimeCodeToFrame( startTimecode.getDisplayString, frameRate );
			
			if ( frameRateRoundedToInteger )
			{
				// For example, 29.97 becomes 30 and 23.976 becomes 24.
				frameRate		= Math.Round( frameRate, 0, MidpointRounding.AwayFromZero );
			}

			return TimecodeData.ParseFromString(
				VideoMaths.ConvertFrameToTimecode( _startTimecodeInFrame + frame, frameRate, isDropFrame )
			);
		}

		public static TimecodeData GetTimecodeDataFromFrame_WithRoundedFrameRate( long frame, double frameRate, bool isDropFrame )
		{
			return VideoHelper.GetTimecodeDataFromFrame( frame, frameRate, isDropFrame, true, null );
		}

		/* Frame and Time */
		public static long? GetRoundedFrameFromTime( string time, double frameRate )
		{
			return VideoHelper.GetRoundedFrameFromTime( TimeData.ParseFromString( time ), frameRate );
		}

		public static long? GetRoundedFrameFromTime( TimeData time, double frameRate )
		{
			// A null TimeData gives null instead of a frame.
			if ( time == null )
			{
				return null;
			}

			return VideoHelper.GetRoundedFrameFromTime( time.totalInSeconds, frameRate );
		}

		public static long GetRoundedFrameFromTime( double time, double frameRate )
		{
			// For example, 1.5 seconds at 25 fps is 37.5 frames, which rounds to 38.
			return VideoHelper.DoubleRoundedToInt(
				VideoHelper.GetFrameFromTime( time, frameRate )
			);
		}

		public static double GetFrameFromTime( double time, double frameRate )
		{
			return time * frameRate;
		}

		public static double GetFrameFromTime( TimeData time, double frameRate )
		{
			return VideoHelper.GetFrameFromTime( time.totalInSeconds, frameRate );
		}

		public static double GetTimeFromFrame( long frame, double frameRate )
		{
			// For example, 50 frames at 25 fps gives 2.0 seconds.
			return frame / frameRate;
		}

		/* Frame and Timecode */
		public static string GetTimecodeStringFromFrame( long frame, double frameRate, bool isDropFrame, TimecodeData? startTimecode = null )
		{			
			// For example, a start timecode worth 100 frames plus frame 20 is formatted as frame
			// 120.
			var _timeStampInFrame	= startTimecode == null ? 0 : VideoMaths.ConvertTimeCodeToFrame( startTimecode.getDisplayString, frameRate );
			frame					+= _timeStampInFrame;

			return VideoMaths.ConvertFrameToTimecode( frame, frameRate, isDropFrame );
		}

		public static string GetTimecodeStringFromTime( string time, double frameRate, bool isDropFrame )
		{
			return VideoHelper.GetTimecodeStringFromTime(
				TimeData.ParseFromString( time ),
				frameRate,
				isDropFrame
			);
		}

		public static string GetTimecodeStringFromTime( TimeData time, double frameRate, bool isDropFrame )
		{
			if ( time == null )
			{
				return null;
			}

			return VideoHelper.GetTimecodeStringFromTime( time.totalInSeconds, frameRate, isDropFrame );
		}

		public static string GetTimecodeStringFromTime( double time, double frameRate, bool isDropFrame )
		{
			// The time is snapped to the nearest whole frame before formatting.
			var _roundedFrame		= VideoHelper.GetRoundedFrameFromTime( time, frameRate );

			return VideoMaths.ConvertFrameToTimecode( _roundedFrame, frameRate, isDropFrame );
		}

		public static long? GetFrameFromTimecode( string timecodeStr, double frameRate, string startTimecodeStr = null )
		{
			var _timecode 		= TimecodeData.ParseFromString( timecodeStr );
			var _startTimecode	= (TimecodeData?) null;

			// A blank start string means no start offset.
			if ( !startTimecodeStr.IsNullOrEmpty( true ) )
			{
				_startTimecode	= TimecodeData.ParseFromString( startTimecodeStr );
			}

			return VideoHelper.GetFrameFromTimecode(
				_timecode,
				frameRate,
				_startTimecode
			);
		}

		public static long? GetFrameFromTimecode( TimecodeData timecode, double frameRate, TimecodeData? startTimecode = null )
		{
			if ( timecode == null )
			{
				return null;
			}

			var _h				= timecode.hours;
			var _m				= timecode.minutes;
			var _s				= timecode.seconds;
			var _f				= timecode.frames;
			var _dropFrame		= timecode.dropFrame;

			// The timecode's own dropFrame flag decides how its fields become a frame count.
			var _frame			= VideoMaths.ConvertTimeToFrame( _h, _m, _s, _f, _dropFrame, frameRate );

			/* Calc Minus Start TC */
			if ( startTimecode != null )
			{
				var _shS		= startTimecode.hours;
				var _smS		= startTimecode.minutes;
				var _ssS		= startTimecode.seconds;
				var _sfS		= startTimecode.frames;
				var _dropFrameS	= startTimecode.dropFrame;

				var _frameS		= VideoMaths.ConvertTimeToFrame( _shS, _smS, _ssS, _sfS, _dropFrameS, frameRate );

				// The start is converted with its own dropFrame flag. The result is relative to
				// the start and is negative when the timecode lies before it.
				_frame			= _frame - _frameS;
			}

			return _frame;
		}

		/* Miscellaneous */
		public static bool IsFrameRateSupportDropFrame( double frameRate )
		{
			// Only rates within 0.01 of 29.97 qualify, so 30000/1001 (about 29.97003) does and
			// 59.94 does not.
			return Math.Abs( frameRate - 29.97 ) < 0.01;
		}

		public static string GetFrameRateDisplayString( double frameRate )
		{
			// Rounds to two decimals, half away from zero: 23.976 shows as "23.98" and 25.0 as
			// "25". ToString uses the current culture's decimal separator.
			return Math.Round( frameRate, 2, MidpointRounding.AwayFromZero ).ToString();
		}
    }
}
