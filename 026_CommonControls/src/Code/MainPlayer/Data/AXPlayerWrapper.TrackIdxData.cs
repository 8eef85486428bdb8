/*
 * Pairs an int fileIndex with an int relativeTrackIndex, with no logic.
 */
namespace CommonControls.Code.MainPlayer.Data
{
	public partial class AXPlayerWrapper
	{
		public class TrackIdxData
		{
			public int fileIndex;
			public int relativeTrackIndex;
		}
	}
}
