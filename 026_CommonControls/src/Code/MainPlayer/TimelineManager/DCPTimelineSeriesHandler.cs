/*
 * Builds the DCP category on the main player's timeline from the controller's current asset
 * package and hands it to the timeline manager. The constructor subscribes to the controller's
 * property changes, so each change of currentAssetPackage reruns SetSeries. SetSeries checks the
 * package type, then PrepareDCPSeries builds up to three marker series: video, the first audio
 * channel, and subtitles. Each series uses only items that carry composition data. For a package
 * that is not a DCP, the DCP series are cleared, but only when no package is loaded at all.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.TimelineManager
{
    /// <summary>
    /// class which process all DCP package series for timeline 
    /// </summary>
    public class DCPTimelineSeriesHandler : AbstractPackagesTimelineSeriesHandler
    {
        /// <summary>
        /// Category extension 
        /// </summary>
        public class DCPCategory : Category
        {
        }

        /// <summary>
        /// TimelineMarkerSeries extension
        /// </summary>
        public class DCPTimelineMarkerSeries : TimelineMarkerSeries
        {
        }

        //Category IDs
        public class CategoryIDs
        {
            private const string Prefix = "DCP_";

            //DCP
            public const string DCP = Prefix + "DCP";
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="inTimelineManager"></param>
        /// <param name="inAXPlayerController"></param>
        public DCPTimelineSeriesHandler(TimelineManager inTimelineManager, AXPlayerController inAXPlayerController) : base(inTimelineManager, inAXPlayerController)
        {
            // Unsubscribing before subscribing leaves at most one subscription of this handler on
            // the controller.
            axPlayerController.PropertyChanged -= AxPlayerController_PropertyChanged;
            axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged;
        }

        private void AxPlayerController_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only a package change rebuilds the series; all other property notifications are
            // ignored.
            if (e.PropertyName == nameof(AXPlayerController.currentAssetPackage))
            {
                SetSeries();
            }
        }

        /// <summary>
        /// Creating DCP category
        /// </summary>
        private DCPCategory GetIMFCategory()
        {
            // A fresh category is made on each rebuild, so every rebuild gets its own ExtData and
            // Children.
            var res = new DCPCategory()
            {
                ID = CategoryIDs.DCP,
                Name = "DCP"
            };

            return res;
        }

        /// <summary>
        /// Checking if assetPackage type is simple DCP or Custom DCP
        /// </summary>
        /// <param name="assetPackage"></param>
        /// <returns></returns>
        private bool isDCPAssetPackage(AssetPackage assetPackage)
        {
            if (assetPackage == null)
                return false;

            // Both the plain and the custom DCP type qualify; any other type, and null, give
            // false.
            if (assetPackage.type == AssetPackage.Type.DCP)
                return true;

            if (assetPackage.type == AssetPackage.Type.DCP_CUSTOM)
                return true;

            return false;
        }

        /// <summary>
        /// Setting main timeline series
        /// </summary>
        public override void SetSeries()
        {
            // Without a manager or its Data there is nowhere to put series, so nothing is built or
            // cleared.
            if (timelineManager == null)
                return;

            if (timelineManager.Data == null)
                return;


            var assetPackage = axPlayerController.currentAssetPackage;
            if (!isDCPAssetPackage(assetPackage))
            {
                // ClearTimelines acts only when no package is loaded, so a loaded non-DCP package
                // leaves any existing DCP series in place.
                ClearTimelines();
                return;
            }

            var newCategory = PrepareDCPSeries(assetPackage);
            // When no child series has markers, the manager is left unchanged rather than given an
            // empty category.
            if (newCategory == null)
                return;

            var newTimelineSeries = new TimelineManager.TimelineSeriesWithCategory()
            {
                Category = newCategory,
            };

            timelineManager.SetTimelineSeriesWithCategory(newTimelineSeries);
            // The change is announced only after the category is set, so listeners read the new
            // series.
            timelineManager.FireDataChanged();
        }

        /// <summary>
        /// Preparing DCP package series
        /// </summary>
        /// <param name="assetPackage"></param>
        private DCPCategory PrepareDCPSeries(AssetPackage assetPackage)
        {
            if (assetPackage == null)
                return null;

            var category = GetIMFCategory();
            // The source package rides along on the category as ExtData for whoever consumes it.
            category.ExtData = assetPackage;

            var childrenList = new List<TimelineNode>();

            //Video Series
            var videoWithCompositionData = assetPackage.videos.Where(a => a.compositionData != null);
            // Items without compositionData are dropped first; if none remain, no Video series is
            // added.
            if (!videoWithCompositionData.IsNullOrEmpty())
            {
                var series = GettingSeriesFromCompositionData(videoWithCompositionData);
                // An empty marker result from the base helper also skips the series, so no series
                // is ever added without markers.
                if (!series.IsNullOrEmpty())
                {
                    var timelineSeries = new DCPTimelineMarkerSeries()
                    {
                        SeriesName = "Video",
                        CategoryParent = category,
                        Markers = series
                    };
                    childrenList.Add(timelineSeries);
                }
            }

            //Audio Series (only first AudioChannel)
            var aMainAudioChannel = assetPackage.audioChannels.FirstOrDefault();
            if (aMainAudioChannel != null)
            {
                var audioWithCompositionData = aMainAudioChannel.audios.Where(a => a.compositionData != null);
                if (!audioWithCompositionData.IsNullOrEmpty())
                {
                    var series = GettingSeriesFromCompositionData(audioWithCompositionData);
                    if (!series.IsNullOrEmpty())
                    {
                        var timelineSeries = new DCPTimelineMarkerSeries()
                        {
                            SeriesName = "Audio",
                            CategoryParent = category,
                            Markers = series
                        };
                        childrenList.Add(timelineSeries);
                    }
                }
            }

            //Subtitles Series
            var subtitlesWithCompositionData = assetPackage.subtitles.Where(a => a.compositionData != null);
            // Subtitles follow the same filter-then-build rule as video and audio.
            if (!subtitlesWithCompositionData.IsNullOrEmpty())
            {
                var series = GettingSeriesFromCompositionData(subtitlesWithCompositionData);
                if (!series.IsNullOrEmpty())
                {
                    var timelineSeries = new DCPTimelineMarkerSeries()
                    {
                        SeriesName = "Subtitles",
                        CategoryParent = category,
                        Markers = series
                    };
                    childrenList.Add(timelineSeries);
                }
            }

            // Example: a package whose subtitles alone have composition data yields one child
            // named Subtitles; a package where no item has it yields null here.
            if (childrenList.Count() <= 0)
                return null;

            category.Children = childrenList;

            return category;
        }

        /// <summary>
        /// Remove DCP timelines when no asset package is loaded
        /// </summary>
        private void ClearTimelines()
        {
            // Clearing is limited to the case where no package is loaded at all.
            if (axPlayerController.currentAssetPackage != null)
                return;

            if (timelineManager == null)
                return;

            // Removal goes by type, so only DCP categories and DCP marker series are dropped and
            // series from other handlers stay.
            timelineManager.ClearTimelinesByType(typeof(DCPCategory), typeof(DCPTimelineMarkerSeries));
        }
    }
}
