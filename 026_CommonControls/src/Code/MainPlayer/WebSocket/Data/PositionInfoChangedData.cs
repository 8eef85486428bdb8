/*
 * Produces a position payload in two ways: by copying an existing PositionInfo, or by computing
 * every display string from a frame count and the player's frame rate.
 */
using CommonControls.Code.MainPlayer.Data;

using IXVELIO.Video;

namespace CommonControls.Code.MainPlayer.WebSocket.Data
{

	public class PositionInfoChangedData
	{
		public long? frameNo;
		public string TCR;
		public string CTC;
		public string frameNo_forDisplay;
		public string time_forDisplay;

		public static PositionInfoChangedData Create(AXPlayerController.PositionInfo posInfo)
		{
			// A null position gives a null payload.
			if (posInfo == null)
				return null;

			PositionInfoChangedData d = new PositionInfoChangedData();
			d.frameNo = posInfo.frameNumber;
			d.TCR = posInfo.timecode;
			d.CTC = posInfo.controlTimecode;
			d.frameNo_forDisplay = posInfo.frame;
			d.time_forDisplay = posInfo.time;
			return d;
		}

		public static PositionInfoChangedData CreateForDuration(AXPlayerController axPlayerController, long frames)
		{
			// The time string uses the exact frame rate. TCR and CTC both use the rounded-rate
			// timecode conversion but with separate drop-frame flags, so the two strings can
			// differ for the same frame count.
			var timeStringInPos = VideoHelper.GetTimeDataFromFrame(frames, axPlayerController.FrameRate).getDisplayString;
			var timecodeStringInPos = VideoHelper.GetTimecodeDataFromFrame_WithRoundedFrameRate(frames, axPlayerController.FrameRate, axPlayerController.isDropFrame).getDisplayString;
			var ctcStringInPos = VideoHelper.GetTimecodeDataFromFrame_WithRoundedFrameRate(frames, axPlayerController.FrameRate, axPlayerController.isCTCDropFrame).getDisplayString;

			PositionInfoChangedData d = new PositionInfoChangedData();
			d.frameNo = frames;
			d.TCR = timecodeStringInPos;
			d.CTC = ctcStringInPos;
			// The frame display is the plain decimal frame count, for example 1500 becomes "1500".
			d.frameNo_forDisplay = frames.ToString();
			d.time_forDisplay = timeStringInPos;
			return d;
		}
	}
}
