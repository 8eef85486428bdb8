/*
 * Lays out timeline markers for a sequence of assets, using each asset's segment and sequence
 * indices from its composition data. Assets in the same segment but different sequences run in
 * parallel lanes that all start where the previous segment ended. Within one lane, assets follow
 * each other back to back. The next segment starts at the latest end reached by any lane.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using static CommonClass.Data.AssetPackage;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using static CommonClass.Data.AssetPackage.Asset;
using IXVELIO.DataTypeHandle;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Code.MainPlayer.TimelineManager
{
    /// <summary>
    /// Base for series handlers that turn asset packages into marker lists. Construction is passed
    /// straight to the base handler.
    /// </summary>
    public abstract class AbstractPackagesTimelineSeriesHandler : AbstractTimelineSeriesHandler
    {
        public AbstractPackagesTimelineSeriesHandler(TimelineManager inTimelineManager, AXPlayerController inAXPlayerController) : base(inTimelineManager, inAXPlayerController)
        {
        }

        /// <summary>
        /// Returns one marker per asset, in input order, with ExtData set to that asset. Only Start
        /// is computed here. Assets must arrive grouped by segment, because a segment index that
        /// comes back after another one opens a fresh group.
        /// </summary>
        public ObservableCollection<TimelineMarker> GettingSeriesFromCompositionData<T>(IEnumerable<T> assets) where T : Asset
        {
            // When IsNullOrEmpty reports true, the result is null, not an empty collection.
            if (assets.IsNullOrEmpty()) return null;

            var framerate = this.axPlayerController.FrameRate;
            var markers = new ObservableCollection<TimelineMarker>();

            double prevEnd = 0;
            // Despite its name, this is keyed by SequenceIndex: it holds each lane's running end
            // within the current segment.
            var eachSegmentMaxEnd = new Dictionary<int, double>();
            int? prevSegment = null;
            for (int i = 0, ii = assets.Count(); i < ii; i++)
            {
                var asset = assets.ElementAt(i);
                var compositionData = asset.compositionData;

                // A segment change closes the group. Example: lane 0 has durations 2 and 3 (ends
                // at 5) and lane 1 has 4 (ends at 4), so the next segment starts at max(5, 4) = 5.
                if (prevSegment != compositionData.SegmentIndex)
                {
                    if (eachSegmentMaxEnd.Count() > 0)
                    {
                        prevEnd = eachSegmentMaxEnd.Max(o => o.Value);
                    }

                    eachSegmentMaxEnd = new Dictionary<int, double>();

                    prevSegment = compositionData.SegmentIndex;
                }

                // A frame-based value is used for the duration when one exists for the player's
                // frame rate; otherwise the raw composition duration is used.
                var valueInFrames = compositionData.GetValueInFrames(framerate);
                double duration = compositionData.duration;
                if (valueInFrames != null)
                {
                    duration = valueInFrames.duration;
                }

                var marker = new TimelineMarker();
                marker.ExtData = asset;
                
                // The first asset of a lane in this segment starts at the previous segment's end,
                // or at 0 for the first segment.
                if(eachSegmentMaxEnd.ContainsKey(compositionData.SequenceIndex) == false)
                {
                    eachSegmentMaxEnd[compositionData.SequenceIndex] = prevEnd;
                }

                var currStart = eachSegmentMaxEnd[compositionData.SequenceIndex];
                marker.Start = currStart;

                markers.Add(marker);

                // This advances the lane, so the lane's next asset starts where this one ends.
                eachSegmentMaxEnd[compositionData.SequenceIndex] += duration;
            }

            return markers;
        }
    }
}
