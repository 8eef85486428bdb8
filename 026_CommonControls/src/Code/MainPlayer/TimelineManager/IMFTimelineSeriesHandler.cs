/*
 * Builds an IMF category on the player timeline whenever the controller's current asset package
 * changes. For IMF or IMF_CUSTOM packages, PrepareIMFSeries creates a fresh category holding up to
 * four marker series: Video, Audio from the first audio channel, Subtitles, and Markers read from
 * the package's CPL. The video, audio and subtitle series come from assets with composition data
 * through GettingSeriesFromCompositionData. The Markers series is positioned here by accumulating
 * resource durations per segment and sequence. The result goes to the TimelineManager with a
 * data-changed notification; other packages lead to ClearTimelines.
 */
using CommonControls.Code.IMF.Datas;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using IXVELIO.Object;

namespace CommonControls.Code.MainPlayer.TimelineManager
{
    public class IMFTimelineSeriesHandler : AbstractPackagesTimelineSeriesHandler
    {
        /// <summary>
        /// Listens for controller property changes; removing the handler first keeps a single
        /// subscription of it on the controller.
        /// </summary>
        public IMFTimelineSeriesHandler(TimelineManager inTimelineManager, AXPlayerController inAXPlayerController) : base(inTimelineManager, inAXPlayerController)
        {
            ((ObjectWithNotifyChanges)axPlayerController).PropertyChanged -= AxPlayerController_PropertyChanged;
            ((ObjectWithNotifyChanges)axPlayerController).PropertyChanged += AxPlayerController_PropertyChanged;
        }

        private void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of currentAssetPackage rebuilds the IMF rows; other controller
            // properties are ignored.
            if (e.PropertyName == nameof(AXPlayerController.currentAssetPackage))
            {
                SetSeries();
            }
        }

        private IMFCategory GetIMFCategory()
        {
            return new IMFCategory
            {
                ID = CategoryIDs.IMF,
                Name = "IMF",
            };
        }

        /// <summary>
        /// IMF and IMF_CUSTOM both count as IMF; null or any other type is rejected.
        /// </summary>
        bool isIMFAssetPackage(AssetPackage assetPackage)
        {
            if (assetPackage == null) return false;
            if (assetPackage.type == AssetPackage.Type.IMF) return true;
            if (assetPackage.type == AssetPackage.Type.IMF_CUSTOM) return true;
            return false;
        }

        public override void SetSeries()
        {
            if (timelineManager == null) return;
            if (timelineManager.Data == null) return;
            AssetPackage assetPackage = axPlayerController.currentAssetPackage;

            // Non-IMF packages and a null package both go to ClearTimelines, which removes IMF
            // rows only when no package is loaded.
            if (!isIMFAssetPackage(assetPackage))
            {
                ClearTimelines();
                return;
            }


            //series
            var imfCategory = PrepareIMFSeries(assetPackage);
            // A null category means the package produced no series, and the timeline is left
            // untouched.
            if (imfCategory == null) return;

            //set data into TimelineManager
            TimelineManager.TimelineSeriesWithCategory ts = new TimelineManager.TimelineSeriesWithCategory();
            ts.Category = imfCategory as CommonControls.Controls.MainPlayer.Timeline.Data.Category;

            // A new category instance is built on every call, unlike the cached Dolby Vision
            // category.
            timelineManager.SetTimelineSeriesWithCategory(ts, false);
            timelineManager.FireDataChanged();
        }



        /// <summary>
        /// Converts the marker resources of the CPL chosen by the package's IMF extension data into
        /// timeline markers. Returns null when the package is not IMF, when the IMF extension or
        /// the Data payload is missing, or when no CPL matches cplID; otherwise returns a
        /// collection that may be empty.
        /// </summary>
        private ObservableCollection<TimelineMarker> GettingMarkersFromIMF(AssetPackage assetPackage)
        {
            if (assetPackage == null)
            {
                return null;
            }
            if (!isIMFAssetPackage(assetPackage))
            {
                return null;
            }
            AssetPackage.ExtData_IMF ed_imf = assetPackage.type_extData as AssetPackage.ExtData_IMF;


            if (ed_imf == null) return null;
            if (!(assetPackage.extData is CommonControls.Code.IMF.Datas.Data data))
            {
                return null;
            }
            //get CPL
            CPL<Segment> cpl = data.cplList.FirstOrDefault((c) => c.Id == ed_imf.cplID);
            if (cpl == null) return null;

            //get segment
            IEnumerable<MarkerResource> markerResourceList = cpl.SegmentList.SelectMany((seg) => seg.markerResources);

            // Each resource gets a frame-based CompositionData copying its entry point, duration,
            // edit rate, and segment and sequence indices, so its duration can be converted with
            // GetValueInFrames below.
            List<MarkerResourceWithCompositionData> markerResourceWithCompositionDataList = new List<MarkerResourceWithCompositionData>();
            foreach (MarkerResource markerResource in markerResourceList)
            {
                CommonClass.Data.AssetPackage.Asset.CompositionData compositionData = new CommonClass.Data.AssetPackage.Asset.CompositionData
                {
                    valueType = CommonClass.Data.AssetPackage.Asset.CompositionData.ValueType.FRAME,
                    entryPoint = markerResource.EntryPoint,
                    duration = markerResource.Duration,
                    editRate = markerResource.EditRate,
                    SegmentIndex = markerResource.SegmentIndex,
                    SequenceIndex = markerResource.SequenceIndex
                };
                MarkerResourceWithCompositionData markerResourceWithCompositionData = new MarkerResourceWithCompositionData()
                {
                    markerResource = markerResource,
                    compositionData = compositionData
                };
                markerResourceWithCompositionDataList.Add(markerResourceWithCompositionData);
            }
            ObservableCollection<TimelineMarker> timelineMarkers = new ObservableCollection<TimelineMarker>();

            // Each segment starts where the longest sequence of the previous segment ended, and
            // within a segment each sequence index keeps its own running start. Example: segment 0
            // has sequence 1 resources of 100 and 50 and sequence 2 of 120. Sequence 1 ends at 150
            // and sequence 2 at 120, so segment 1 starts at 150, and a marker with offset 10 in
            // its first resource lands at 160.
            double frameRate = axPlayerController.FrameRate;
            double startOfSplit = 0;
            Dictionary<int, double> startOfSequenceIndex = new Dictionary<int, double>();
            int curSegmentIndex = -1;
            for (int i = 0; i < markerResourceWithCompositionDataList.Count(); i++)
            {
                MarkerResourceWithCompositionData markerResourceWithCompositionData = markerResourceWithCompositionDataList.ElementAt(i);
                CommonClass.Data.AssetPackage.Asset.CompositionData compositionData = markerResourceWithCompositionData.compositionData;
                // Resources arrive in segment order from SelectMany, so a change of SegmentIndex
                // marks a new segment; for the first segment the dictionary is empty and
                // startOfSplit stays 0.
                if (compositionData.SegmentIndex != curSegmentIndex)
                {
                    if (startOfSequenceIndex.Count > 0)
                    {
                        startOfSplit = startOfSequenceIndex.Max((o) => o.Value);
                    }
                    startOfSequenceIndex = new Dictionary<int, double>();
                    curSegmentIndex = compositionData.SegmentIndex;
                }

                // When a frame conversion is available, its duration at the player's frame rate
                // replaces the raw resource duration.
                CommonClass.Data.AssetPackage.Asset.CompositionData.ValueInFrames valueInFrame = compositionData.GetValueInFrames(frameRate);
                double duration = compositionData.duration;
                if (valueInFrame != null)
                {
                    duration = valueInFrame.duration;
                }
                // A sequence seen for the first time in this segment starts at the segment's
                // start.
                if (!startOfSequenceIndex.ContainsKey(compositionData.SequenceIndex))
                {
                    startOfSequenceIndex[compositionData.SequenceIndex] = startOfSplit;
                }
                double start = startOfSequenceIndex[compositionData.SequenceIndex];
                foreach (var markerData in markerResourceWithCompositionData.markerResource.Markers)
                {
                    TimelineMarker timelineMarker = new TimelineMarker
                    {
                        ExtData = markerData,
                    };
                    // Markers without an Offset are dropped; the rest are placed at the resource
                    // start plus the offset as given, without conversion.
                    if (!markerData.Offset.HasValue) continue;

                    timelineMarker.Start = start;
                    timelineMarker.Start += markerData.Offset.Value;

                    timelineMarkers.Add(timelineMarker);
                }
                // The sequence's running start advances even when the resource yielded no markers,
                // so later resources in that sequence stay in position.
                startOfSequenceIndex[compositionData.SequenceIndex] += duration;
            }
            return timelineMarkers;
        }

        /// <summary>
        /// Returns null when the package is null or when none of the four series has content, which
        /// makes SetSeries skip the update.
        /// </summary>
        private IMFCategory PrepareIMFSeries(AssetPackage assetPackage)
        {
            if (assetPackage == null)
            {
                return null;
            }
            IMFCategory imfCategory = GetIMFCategory();
            // The package itself travels with the category as its ExtData.
            imfCategory.ExtData = assetPackage;

            //series
            List<TimelineNode> series = new List<TimelineNode>();

            //Video
            var videos = assetPackage.videos.Where((a) => a.compositionData != null);
            // Only assets with composition data reach GettingSeriesFromCompositionData, and a
            // series is added only when it returns markers.
            if (!videos.IsNullOrEmpty())
            {
                var timelineMarkers = GettingSeriesFromCompositionData(videos);
                if (!timelineMarkers.IsNullOrEmpty())
                {
                    IMFTimelineMarkerSeries videoSeries = new IMFTimelineMarkerSeries
                    {
                        SeriesName = "Video",
                        CategoryParent = imfCategory,
                        Markers = timelineMarkers,
                    };
                    series.Add(videoSeries);
                }
            }


            //Audio
            AssetPackage.AudioChannel audioChannel = assetPackage.audioChannels.FirstOrDefault();
             // Only the first audio channel contributes an Audio series; other channels are not
             // shown.
             if (audioChannel != null)
            {
                var audios = audioChannel.audios.Where((a) => a.compositionData != null);

                if (!audios.IsNullOrEmpty())
                {
                    var timelineMarkers = GettingSeriesFromCompositionData(audios);
                    if (!timelineMarkers.IsNullOrEmpty())
                    {
                        IMFTimelineMarkerSeries audioSeries = new IMFTimelineMarkerSeries
                        {
                            SeriesName = "Audio",
                            CategoryParent = imfCategory,
                            Markers = timelineMarkers,
                        };
                        series.Add(audioSeries);
                    }
                }
            }


            //Subtitle
            var subtitles = assetPackage.subtitles.Where((a) => a.compositionData != null);

            if (!subtitles.IsNullOrEmpty())
            {
                var timelineMarkers = GettingSeriesFromCompositionData(subtitles);
                if (!timelineMarkers.IsNullOrEmpty())
                {
                    IMFTimelineMarkerSeries subtitleSeries = new IMFTimelineMarkerSeries
                    {
                        SeriesName = "Subtitles",
                        CategoryParent = imfCategory,
                        Markers = timelineMarkers,
                    };
                    series.Add(subtitleSeries);
                }
            }


            //Markers
            var markers = GettingMarkersFromIMF(assetPackage);

            // The Markers series is skipped when GettingMarkersFromIMF found nothing.
            if (!markers.IsNullOrEmpty())
            {
                IMFTimelineMarkerSeries markerSeries = new IMFTimelineMarkerSeries
                {
                    SeriesName = "Markers",
                    CategoryParent = imfCategory,
                    Markers = markers,
                };
                series.Add(markerSeries);
            }

            // An empty series list yields null rather than an empty category.
            if (series.Count() <= 0) return null;
            imfCategory.Children = series;

            return imfCategory;
        }

        private void ClearTimelines()
        {
            // Same rule as the Dolby Vision handler: IMF rows are removed only when no asset
            // package is current.
            if (axPlayerController.currentAssetPackage != null) return;
            if (timelineManager == null) return;
            timelineManager.ClearTimelinesByType(typeof(IMFCategory), typeof(IMFTimelineMarkerSeries));
        }
        //Define Classes
        public class IMFCategory : CommonControls.Controls.MainPlayer.Timeline.Data.Category
        {

        }
        public class IMFTimelineMarkerSeries : TimelineMarkerSeries
        {
        }
        public class CategoryIDs
        {
            const string Prefix = "IMF_";
            /// <summary>
            /// The resulting ID is "IMF_IMF".
            /// </summary>
            public const string IMF = Prefix + nameof(IMF);
        }

        /// <summary>
        /// Pairs a marker resource with the frame-based position data built for it in
        /// GettingMarkersFromIMF.
        /// </summary>
        public class MarkerResourceWithCompositionData
        {
            public MarkerResource markerResource { get; set; }
            public CommonClass.Data.AssetPackage.Asset.CompositionData compositionData { get; set; }
        }
    }
}
