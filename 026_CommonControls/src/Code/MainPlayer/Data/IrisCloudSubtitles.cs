using Dorvorio.SubtitleEdit.Logic;
using System.Collections.Generic;

namespace CommonControls.Code.MainPlayer.Data
{
    // Classes for serializing the POST data
    public class IrisCloudSubtitles
    {
        /// <summary>
        /// Body sent in a POST to the cloud player, one per subtitle track.
        /// </summary>
        public int SubtitleType { get; set; }
        public string TrackName { get; set; }
        public List<IrisCloudSubtitleData> SubtitleData { get; set; }

        // the normal subtitle offset settings that exists in a Subrip object in the player.
        // there is no folding factor here since javascript cannot handle a lot of numbers in the format time value so we do the folding in the client
        public Subtitle.OffsetSettings offsetSettings { get; set; }

        // folded version of subtitle offset, which is subtitleOffsetFrames + (partial_folds * FOLDING FACTOR)
        public double totalOffset { get; set; }
    }

    public class IrisCloudSubtitleData
    {
        public int SubtitleType { get; set; }
        public string TimeIn { get; set; }
        public string TimeOut { get; set; }
        public long TimeInFrames { get; set; }
        public long TimeOutFrames { get; set; }
        public string inTimeErrorMsg { get; set; }
        public string outTimeErrorMsg { get; set; }
        public bool invalidTimeIn { get; set; }
        public bool invalidTimeOut { get; set; }
        public string SubtitleText { get; set; }
        public string Display { get; set; }
        public string Origin { get; set; }
        public string Extent { get; set; }
        public string HAlign { get; set; }
        public string VAlign { get; set; }
    }
}
