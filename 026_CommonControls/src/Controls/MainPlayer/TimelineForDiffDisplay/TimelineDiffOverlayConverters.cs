/*
 * Holds the WPF converters that drive a timeline of file-comparison differences. A scrollbar
 * converter syncs the scrollbar with the visible range in both directions. Convert writes the
 * visible window (DisplayMinimum/DisplayMaximum of MarkersState) into the scrollbar position, and
 * a ValueChanged handler writes scrollbar moves back into that window. A second converter sizes
 * the scrollbar thumb from the zoom factor. The rest build a marker renderer per series, compose
 * marker tooltips from the diff type, and turn a pointer position inside a diff marker into a file
 * position string through the comparison manager.
 */
using System;
using System.Linq;
using IXVELIO.DataTypeHandle;
using System.Windows;
using System.Windows.Data;
using CommonControls.Controls.MainPlayer.Timeline;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using System.Windows.Controls.Primitives;
using static CommonControls.Code.MainPlayer.CompareFileDifference.CompareFileDifferenceManager;
using static CommonControls.Controls.MainPlayer.Timeline.Util;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.AXPlayerController.PositionInfo;
using CommonControls.Code.MainPlayer.CompareFileDifference;
using FileDiff = CommonControls.Code.MainPlayer.CompareFileDifference.FileDiff;

namespace CommonControls.Controls.MainPlayer.TimelineForDiffDisplay
{
    /// <summary>
    /// Its result is always null; the work is done by side effects. It sets ScrollBar.Value from
    /// the current zoom window and hooks the scrollbar so that user scrolling moves the window.
    /// </summary>
    public class TimleineScrollbar_ValueConverter : IMultiValueConverter
    {
        /// <summary>
        /// Subscription happens only on the first Convert call that passes every check. Later
        /// calls, even with another ScrollBar instance, skip the hookup.
        /// </summary>
        private bool ScrollBarValueChangedAttached
        {
            get;
            set;
        }

        /// <summary>
        /// While true, ScrollBar_ValueChanged returns at once. This stops Convert's own assignment
        /// to ScrollBar.Value from being fed back into DisplayMinimum/DisplayMaximum.
        /// </summary>
        private bool ScrollBarValueSetByThisConverter
        {
            get;
            set;
        }

        /// <summary>
        /// Set on each Convert call that passes its checks and read by ScrollBar_ValueChanged,
        /// which has no other way to reach a timeline.
        /// </summary>
        private TimelineForDiffDisplay Timeline //there is only 1 instance of the TimleineScrollbar_ValueConverter in the TimelineControl's ResourceDictionary.   ie Because there is only 1 scroll bar for all Timelines. ie. The last timeline that made a call to this converter will win.
        {
            get;
            set;
        }

        /// <summary>
        /// Expects values[0] to be the ScrollBar and values[1] the TimelineForDiffDisplay. If
        /// either is missing, or the timeline lacks MarkersState or Data, it returns null before
        /// touching any state.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (EnumerableExtensions.IsNullOrEmpty(values))
            {
                return null;
            }

            if (values.Length < 2)
            {
                return null;
            }

            ScrollBar scrollBar = values[0] as ScrollBar;
            if (scrollBar == null)
            {
                return null;
            }

            TimelineForDiffDisplay timeline = values[1] as TimelineForDiffDisplay;
            if (timeline == null)
            {
                return null;
            }

            if (timeline.MarkersState == null)
            {
                return null;
            }

            if (timeline.Data == null)
            {
                return null;
            }

            Timeline = timeline;

            if (ScrollBarValueChangedAttached == false)
            {
                // Removing before adding keeps the handler from being attached twice to the same
                // scrollbar.
                scrollBar.ValueChanged -= ScrollBar_ValueChanged;
                scrollBar.ValueChanged += ScrollBar_ValueChanged;
                ScrollBarValueChangedAttached = true;
            }

            ZoomFactorCalculatedResult calculatedResult = ZoomFactorCalculatedResult.Calculate(timeline);
            if (calculatedResult == null)
            {
                return null;
            }

            double start = calculatedResult.start;
            double zoomFactor = calculatedResult.zoomFactor;

            double scrollerValue = 0;

            // A zoomFactor of 1 means the whole data range is visible and would divide by zero, so
            // the value stays 0. Example: data 0..1000 shown as 200..700 gives zoomFactor 0.5, so
            // the value is 200 * (1 / 0.5) = 400.
            if (zoomFactor != 1)
            {
                scrollerValue = start * (1 / (1 - zoomFactor));
            }
            ScrollBarValueSetByThisConverter = true;

            // NaN comes from a zero-width data range, where zoomFactor is 0/0. The scrollbar is
            // then left unchanged and the flag is cleared only after a real assignment.
            if (!Double.IsNaN(scrollerValue))
            {
                scrollBar.Value = scrollerValue;
                ScrollBarValueSetByThisConverter = false;
            }

            return null;
        }

        /// <summary>
        /// Inverts Convert's formula: start = value * (1 - zoomFactor), end = start + zoomFactor *
        /// (max - min). Example: value 400, zoomFactor 0.5 and data 0..1000 give a window of
        /// 200..700, so the window width stays the same while it moves.
        /// </summary>
        void ScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (ScrollBarValueSetByThisConverter)
            {
                return;
            }

            TimelineForDiffDisplay timeline = Timeline;
            if (timeline == null)
            {
                return;
            }
            if (timeline.MarkersState == null)
            {
                return;
            }

            ZoomFactorCalculatedResult calculatedResult = ZoomFactorCalculatedResult.Calculate(timeline);
            if (calculatedResult == null)
            {
                return;
            }

            double zoomFactor = calculatedResult.zoomFactor;

            double timelineDataMax = calculatedResult.max;
            double timelineDataMin = calculatedResult.min;

            double scrollBarValue = e.NewValue;

            double startValue = 0;

            if (zoomFactor != 1)
            {
                startValue = scrollBarValue / (1 / (1 - zoomFactor));
            }
            double endValue = zoomFactor * (timelineDataMax - timelineDataMin) + startValue;
            timeline.MarkersState.DisplayMinimum = startValue;
            timeline.MarkersState.DisplayMaximum = endValue;
        }


        /// <summary>
        /// Each converter here is one-way; ConvertBack throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A snapshot of the data bounds (max/min), the visible window (start/end) and their ratio,
        /// shared by Convert and the ValueChanged handler.
        /// </summary>
        public class ZoomFactorCalculatedResult
        {
            public double max;
            public double min;

            public double start;
            public double end;

            public double zoomFactor;

            /// <summary>
            /// Returns null when the timeline, its Data or its MarkersState is missing. An unset
            /// display bound falls back to the matching data bound, so an unzoomed timeline yields
            /// zoomFactor 1. Example: window 250..500 on data 0..1000 gives 250 / 1000 = 0.25.
            /// Equal data max and min make the ratio infinite or NaN.
            /// </summary>
            public static ZoomFactorCalculatedResult Calculate(TimelineForDiffDisplay timeline)
            {
                if (timeline == null)
                {
                    return null;
                }
                TimelineData timelineData = timeline.Data;
                if (timelineData == null)
                {
                    return null;
                }
                TimelineForDiffDisplay.MarkersSyncState markersState = timeline.MarkersState;
                if (markersState == null)
                {
                    return null;
                }

                double timelineDataMax = timelineData.Max;
                double endValue = 0;
                if (markersState.DisplayMaximum.HasValue)
                {
                    endValue = markersState.DisplayMaximum.Value;
                }
                else if (timeline.Data != null)
                {
                    endValue = timeline.Data.Max;
                }
                double timelineDataMin = timelineData.Min;
                double startValue = 0;
                if (markersState.DisplayMinimum.HasValue)
                {
                    startValue = markersState.DisplayMinimum.Value;
                }
                else if (timeline.Data != null)
                {
                    startValue = timeline.Data.Min;
                }

                double zoomFactor = 1;
                zoomFactor = (endValue - startValue) / (timelineDataMax - timelineDataMin);

                return new ZoomFactorCalculatedResult()
                {
                    max = timelineDataMax,
                    min = timelineDataMin,

                    start = startValue,
                    end = endValue,

                    zoomFactor = zoomFactor,
                };
            }
        }
    }
    public class TimleineScrollbar_ViewportSizeConverter : IMultiValueConverter //Converts the ScrollBar's ViewportSize from infinity into (1/ZoomPercentage)*(ScrollBarMaximum - ScrollBarMinimum), and from there converts (1/ZoomPercentage)*(ScrollBarMaximum - ScrollBarMinimum) to 0-100%, where 0% is ZoomPercentage 100% and 100% is ZoomPercentage of 0%. Inversion of zoomLevel Formula.
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (EnumerableExtensions.IsNullOrEmpty(values))
            {
                return Double.MaxValue;
            }

            if (values.Length < 2)
            {
                return Double.MaxValue;
            }

            ScrollBar scrollBar = values[0] as ScrollBar;
            if (scrollBar == null)
            {
                return Double.MaxValue;
            }

            TimelineForDiffDisplay timeline = values[1] as TimelineForDiffDisplay;
            if (timeline == null)
            {
                return Double.MaxValue;
            }

            // Double.MaxValue is the answer whenever input is missing or no zoom factor is set.
            double result = Double.MaxValue;
            var markerRendererState = timeline.MarkersState;
            if (markerRendererState != null)
            {
                if (markerRendererState.ZoomFactor != null)
                {//inversion of ZoomLevel code.
                    double zoomLevel = markerRendererState.ZoomFactor.Value;

                    // WPF sizes the thumb as ViewportSize / (Maximum - Minimum + ViewportSize), so
                    // this viewport makes the thumb cover 1/zoomLevel of the track. Example:
                    // zoomLevel 4 on a 0..100 scrollbar gives 0.25 * 100 / 0.75 = 33.33, and 33.33
                    // / 133.33 = 0.25.
                    double inverted = 1 / zoomLevel;
                    result = (inverted * (scrollBar.Maximum - scrollBar.Minimum)) / (1 - inverted);
                }
            }
            // A zoomLevel of 1 makes inverted 1 and the division infinite; Double.MaxValue stands
            // in because ViewportSize needs a finite number.
            if (Double.IsInfinity(result))
            {
                result = Double.MaxValue;
            }

            return result;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// Expects values[0] to be the TimelineMarkerControl and values[1] the TimelineMarkerSeries,
    /// and returns null unless the series has a CategoryParent. Each call builds a new renderer.
    /// </summary>
    public class TimelineMarkerRendererConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (EnumerableExtensions.IsNullOrEmpty(values))
            {
                return null;
            }

            if (values.Length < 2)
            {
                return null;
            }

            TimelineMarkerControl timelineVisual = values[0] as TimelineMarkerControl;
            if (timelineVisual == null)
            {
                return null;
            }

            TimelineMarkerSeries timelineMarkerSeries = values[1] as TimelineMarkerSeries;
            if (timelineMarkerSeries == null)
            {
                return null;
            }
            if (timelineMarkerSeries.CategoryParent == null)
            {
                return null;
            }

            // Only this exact series ID marks the renderer as Source 1; any other ID renders as
            // not Source 1.
            bool isForSource1 = timelineMarkerSeries.ID == "FileDifference_Source1";

            return new TimelineForDiffDisplayMarkerRenderer(timelineVisual, null, null, isForSource1);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// Builds text such as "5 frames changed from Source 2" for markers whose ExtData is comparison
    /// data, and null otherwise. Changed diffs get a second line with the peak dissimilarity.
    /// </summary>
    public class MarkerTooltip_Converter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            TimelineMarker marker = value as TimelineMarker;
            if (marker == null)
            {
                return null;
            }
            CompareFileDifference_MarkerData extData = marker.ExtData as CompareFileDifference_MarkerData;
            if (extData == null)
            {
                return null;
            }
            string toolTip = null;
            {
                double? markerEnd = marker.End;
                double markerStart = marker.Start;

                // The count is inclusive, so Start 10 and End 14 give 5 frames. A null End makes
                // the length null, which concatenates as an empty string.
                double? markerLength = (markerEnd - markerStart) + 1; //Sample:1, 1 ; 2, 2; 
                toolTip = markerLength + " frames "; //ie .** frames

                // These defaults hold for any source type other than Source2 and any diff type
                // outside the three tested; note the trailing space in the default action.
                string source = "from Source 1";
                string action = "changed ";
                string dissimilarity = "";
                if (extData.diff.sourceType == FileDiff.FileDiffHelper.DiffResult.Diff.SourceType.Source2)
                {
                    source = "from Source 2";
                }

                if (extData.diff.diffType == FileDiff.FileDiffHelper.DiffResult.Diff.DiffType.Added)
                {
                    action = "added";
                }
                else if (extData.diff.diffType == FileDiff.FileDiffHelper.DiffResult.Diff.DiffType.Removed)
                {
                    action = "removed";
                }
                else if (extData.diff.diffType == FileDiff.FileDiffHelper.DiffResult.Diff.DiffType.Changed)
                {
                    action = "changed";
                    // A null magnitude gives an empty value through ?.; otherwise it is shown with
                    // two decimals, for example 12.34.
                    dissimilarity = "" + Environment.NewLine + "(Peak frame dissimilarity: " + extData.diff.maxDiffMagnitudeInPercent?.ToString("0.00") + "%)";
                }

                toolTip = toolTip + action + " " + source + dissimilarity;
            }
            return toolTip;

        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
    /// <summary>
    /// Expects values[0] to be the pointer's player position (double), values[1] a HighlightType
    /// and values[2] the marker under the pointer. Without a diff marker it returns the raw double.
    /// When the comparison manager cannot map the position it returns "--", and otherwise a
    /// formatted position string.
    /// </summary>
    public class TimelinePositionDisplayStringConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (EnumerableExtensions.IsNullOrEmpty(values))
            {
                return null;
            }

            if (values[0] == DependencyProperty.UnsetValue)
            {
                return null;
            }
            if (values[0] == null)
            {
                return null;
            }

            double playerPositionAtTimelinePosition = (double)values[0];
            if (values.Length < 3)
            {
                return playerPositionAtTimelinePosition;
            }

            TimelineMarker timelineMarker = values[2] as TimelineMarker;
            if (timelineMarker == null)
            {
                return playerPositionAtTimelinePosition;
            }

            CompareFileDifference_MarkerData extData = timelineMarker.ExtData as CompareFileDifference_MarkerData;
            if (extData == null)
            {
                return playerPositionAtTimelinePosition;
            }
            if (extData.diff == null)
            {
                return playerPositionAtTimelinePosition;
            }

            // Both the marker start and the pointer are turned into play positions, so the clamp
            // below compares like units.
            HighlightType highlightType = (HighlightType)values[1];
            long diffPositionStart = Timeline.Util.GetPlayPosition(timelineMarker.Start);
            long inMarkerPointerPositionOffset = Timeline.Util.GetPlayPosition(playerPositionAtTimelinePosition);

            long pointerPosition = inMarkerPointerPositionOffset;

            AXPlayerController controller = AXPlayerController.Instance();

            // The manager is read from the main controller before the swap below. For Source2
            // diffs, only the formatting call gets the comparison-source controller.
            var compareFileDifferenceManager = controller.compareFileDifferenceManager;
            if (extData.diff.sourceType == FileDiff.FileDiffHelper.DiffResult.Diff.SourceType.Source2)
            {
                controller = controller.Comparison_CompareSource_OCX.Value;
            }
            if (compareFileDifferenceManager != null)
            {
                // Clamps the pointer to the diff's frame span. Example: the marker starts at play
                // position 100 and the diff spans frames 50..80, a length of 30. A pointer at 140
                // is 40 past the start, so it becomes 130.
                if (extData.diff.frameNoStart != null && extData.diff.frameNoEnd != null)
                {
                    var length = extData.diff.frameNoEnd - extData.diff.frameNoStart;
                    if (inMarkerPointerPositionOffset - diffPositionStart > length)
                    { //limits the ruler's On-screen Highlight, which is probably out of range for the video file.
                        inMarkerPointerPositionOffset = diffPositionStart + length.Value;
                    }
                }
                // Maps the timeline position to a position in the chosen source's file. Without a
                // manager, pointerPosition stays the unclamped play position.
                pointerPosition = compareFileDifferenceManager.GetActualFilePosition(inMarkerPointerPositionOffset, extData.diff.sourceType);
            }
            // -1 from the manager means the position has no counterpart in that file.
            if (pointerPosition == -1)
            {
                return "--";
            }

            // Formatting follows highlightType and the controller picked for the diff's source.
            return DisplayHelper.GetDisplayString(pointerPosition, highlightType, controller);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
