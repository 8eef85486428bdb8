/*
 * Value converters for the player's bindings. Most of them read state from `AXPlayerController`,
 * either passed as the first binding value or taken from the singleton. When input is missing or
 * nothing is loaded, they return the `NotAvailable` text or null rather than throwing. Every
 * `ConvertBack` throws `NotImplementedException`, so these converters serve one-way bindings only.
 */
namespace CommonControls.Controls.MainPlayer.PlayerControlForCompar
{
    using CommonControls.Code.MainPlayer.Data;
    using CommonControls.Code.MainPlayer.DolbyVision;
    using static CommonControls.Code.MainPlayer.DolbyVision.Data.Shot;
    using static CommonControls.Code.MainPlayer.Encompass.EncompassManager;
    using static CommonControls.Controls.MainPlayer.Markers.Markers;
    using IXVELIO.DataTypeHandle;
    using IXVELIO.Video;
    using IXVELIO.WPF.Bindings.Converters;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;
    using System.Windows.Media;
    #region CONVERTER_IMPLEMENTATIONS

    /// <summary>
    /// Builds the AFD tooltip by formatting the description and the change count from the
    /// controller's statistics.
    /// </summary>
    public class STRING_AFDErrorTooltipToolTipConverter : IMultiValueConverter
    {
        /// <summary>
        /// vals[0] is bound to the axPlayerController
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the first binding value is read. The counter advances past it but is not used
            // again.
            int index = 0;

            if (values.Length == 0)
            {
                return CommonControls.resources.Strings.NotAvailable;
            }
            AXPlayerController axPlayerController = values[index++] as AXPlayerController;
            if (axPlayerController == null)
            {
                return CommonControls.resources.Strings.NotAvailable;
            }

            AXPlayerWrapper.AFD afd = axPlayerController.statistics.afd;

            // When media is not loaded or no AFD data exists, the format still runs, receiving
            // `NotAvailable` and a count of 0.
            string description = CommonControls.resources.Strings.NotAvailable;
            int noOfChanges = 0;

            if (axPlayerController.isLoaded && afd != null)
            {
                description = afd.description;
                noOfChanges = afd.noOfChanges;
            }
            return string.Format(resources.Strings.StatisticsErrorIndictator_AFD_Tooltip_Format, description, noOfChanges);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Shows the total duration in the controller's current highlight format. A highlight type
    /// other than `TIME`, `TCR` or `CTC` (such as `FRAME`) leaves the `NotAvailable` text.
    /// </summary>
    public class STRING_FileInfoTotalTimeDisplayConverter : IMultiValueConverter
    {
        public bool ForTooltip { get; set; }
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string displayStr = resources.Strings.NotAvailable;
            if (values.Length == 0)
            {
                return resources.Strings.NotAvailable;
            }
            AXPlayerController axPlayerController = values[0] as AXPlayerController;
            if (axPlayerController == null)
            {
                return resources.Strings.NotAvailable;
            }
            if (axPlayerController.isLoaded == false)
            {
                return displayStr;
            }
            AXPlayerController.PositionInfo.HighlightType highlightType = axPlayerController.positionInfo.highlightType;
            long totalFrames = axPlayerController.totalFrames;
            if (highlightType == AXPlayerController.PositionInfo.HighlightType.TIME)
            {
                displayStr = VideoHelper.GetTimeDataFromFrame(totalFrames, axPlayerController.FrameRate).getDisplayString;
            }
            else if (highlightType == AXPlayerController.PositionInfo.HighlightType.TCR)
            {
                // `TCR` uses the media's drop-frame flag, whereas `CTC` below uses
                // `isCTCDropFrame`. Both go through the rounded-frame-rate timecode helper.
                displayStr = VideoHelper.GetTimecodeDataFromFrame_WithRoundedFrameRate(totalFrames, axPlayerController.FrameRate, axPlayerController.isDropFrame).getDisplayString;
            }
            else if (highlightType == AXPlayerController.PositionInfo.HighlightType.CTC)
            {
                displayStr = VideoHelper.GetTimecodeDataFromFrame_WithRoundedFrameRate(totalFrames, axPlayerController.FrameRate, axPlayerController.isCTCDropFrame).getDisplayString;
            }
            return displayStr;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Formats a frame position using the singleton controller's current highlight type. It returns
    /// null when the position is missing or not a boxed double, when nothing is loaded, or when the
    /// type is unknown.
    /// </summary>
    public class STRING_PositionFrameToHighlightDisplayConverter : IMultiValueConverter
    {
        /// <summary>
        /// vals[0]  double position (to occupy bindig position 0)
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only a boxed `double` passes this cast. An `int` or `long` binding value yields
            // null, and the converter returns null.
            double? position = values[0] as double?;
            if (position == null)
            {
                return null;
            }
            // `Convert.ToInt64` rounds to the nearest integer with ties to even, so 12.6 becomes
            // 13 and 12.5 becomes 12.
            long frame = System.Convert.ToInt64(position);

            // Reads `AXPlayerController.Instance()` itself, not the comparison controller that the
            // control above binds to.
            AXPlayerController axPlayerController = AXPlayerController.Instance();
            if (axPlayerController.isLoaded == false)
            {
                return null;
            }
            AXPlayerController.PositionInfo.HighlightType displayMode = axPlayerController.positionInfo.highlightType;

            if (displayMode == AXPlayerController.PositionInfo.HighlightType.CTC)
            {
                return axPlayerController.GetCurrentControlTimecodeString_ForCurrentDisplay(frame);
            }
            if (displayMode == AXPlayerController.PositionInfo.HighlightType.TCR)
            {
                return axPlayerController.GetCurrentTimecodeString_ForCurrentDisplay(frame);
            }
            if (displayMode == AXPlayerController.PositionInfo.HighlightType.TIME)
            {
                return VideoHelper.GetTimeDataFromFrame(frame, axPlayerController.FrameRate).getDisplayString;
            }
            if (displayMode == AXPlayerController.PositionInfo.HighlightType.FRAME)
            {
                return axPlayerController.GetDisplayFrameNo(frame);
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Maps each highlight type to the `PositionDisplayMode` member with the same name. Null or any
    /// other value gives null.
    /// </summary>
    public class SearchMode_HighlightTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            AXPlayerController.PositionInfo.HighlightType? highlightType = value as AXPlayerController.PositionInfo.HighlightType?;
            if (highlightType == null)
            {
                return null;
            }
            switch (highlightType)
            {
                case AXPlayerController.PositionInfo.HighlightType.TIME: return AXPlayerWrapper.PositionDisplayMode.TIME;
                case AXPlayerController.PositionInfo.HighlightType.TCR: return AXPlayerWrapper.PositionDisplayMode.TCR;
                case AXPlayerController.PositionInfo.HighlightType.CTC: return AXPlayerWrapper.PositionDisplayMode.CTC;
                case AXPlayerController.PositionInfo.HighlightType.FRAME: return AXPlayerWrapper.PositionDisplayMode.FRAME;
                default: return null;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Joins the values with ", ". Each number is formatted with the current thread culture, not
    /// the `culture` argument, so the decimal separator follows the thread.
    /// </summary>
    public class String_DolbyVisionArrayValueJoinConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            List<double> doubles = value as List<double>;
            if (doubles == null)
            {
                return null;
            }
            return doubles.Select(number => number.ToString()).sJoin(", ");
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Picks the trim for the currently selected Dolby Vision target display from a shot's trim
    /// list. It returns null when the list is empty, nothing is selected or no entry matches.
    /// </summary>
    public class Trim_DolbyVisionFrameTrimDataConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.IsNullOrEmpty())
            {
                return null;
            }
            List<TrimData> shotTrimData = values[0] as List<TrimData>;
            if (shotTrimData.IsNullOrEmpty())
            {
                return null;
            }
            // Reads the controller through its `instance` member rather than `Instance()`.
            DolbyVisionManager dVMgr = AXPlayerController.instance.dolbyVisionMgr;
            if (dVMgr.SelectedTargetDisplay == null)
            {
                return null;
            }
            // If several entries share the selected display ID, only the first in list order is
            // used.
            TrimData trimData = shotTrimData.FirstOrDefault(t => t.TargetDisplayID == dVMgr.SelectedTargetDisplay.ID);
            if (trimData == null)
            {
                return null;
            }
            return trimData.Trim;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    /// <summary>
    /// Colours Encompass metadata markers by their segment pair, cycling through a fixed palette.
    /// </summary>
    public class EncompassSegmentPairColorConverter : IValueConverter
    {
        /// <summary>
        /// Six colours. The wrap-around in `Convert` uses the current `Count`, so adding or
        /// removing entries changes which index maps to which colour.
        /// </summary>
        public static List<Color> colors = new List<Color>()
        {
             (Color)ColorConverter.ConvertFromString("#ff0000ff"),
             (Color)ColorConverter.ConvertFromString("#ff00ff00"),

             (Color)ColorConverter.ConvertFromString("#ffff0000"),
             (Color)ColorConverter.ConvertFromString("#ffffff00"),
             (Color)ColorConverter.ConvertFromString("#ffff00ff"),
             (Color)ColorConverter.ConvertFromString("#ff00ffff"),
         };

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            Marker marker = value as Marker;
            if (marker == null)
            {
                return null;
            }
            EncompassMetadataMarkerData emd = marker.extData as EncompassMetadataMarkerData;
            if (emd == null)
            {
                return null;
            }
            int segmentPairIndex = emd.SegmentPairIndex;
            // For example, index 7 gives 7 % 6 = 1, the second colour, and index 6 wraps to the
            // first.
            segmentPairIndex %= colors.Count;

            // A new brush is created on every call.
            return new SolidColorBrush(colors[segmentPairIndex]);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    #endregion CONVERTER_IMPLEMENTATIONS
}
