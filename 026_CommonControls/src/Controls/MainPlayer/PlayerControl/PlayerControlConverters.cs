/*
 * WPF binding converters that turn player position data into display text or enum values. The two
 * string converters read the display format from the controller's positionInfo.highlightType and
 * format a frame count as time, timecode, control timecode or frame number. The first takes the
 * controller from the binding; the second uses the shared AXPlayerController.Instance(). The third
 * maps a HighlightType to the AXPlayerWrapper.PositionDisplayMode of the same name. All are
 * one-way, and each ConvertBack throws NotImplementedException.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.resources;
using IXVELIO.DataTypeHandle;
using IXVELIO.Video;
using System;
using System.Globalization;
using System.Windows.Data;
using static CommonControls.Code.MainPlayer.Data.AXPlayerController;

namespace CommonControls.Controls.MainPlayer.PlayerControl
{
    public class STRING_FileInfoTotalTimeDisplayConverter : IMultiValueConverter
    {
        public bool ForTooltip { get; set; }
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Stays NotAvailable unless the switch below matches, so FRAME and any other format
            // show NotAvailable rather than a total.
            var sResult = Strings.NotAvailable;

            if (values.Length == 0) return Strings.NotAvailable;

            object oObject0 = values[0];

            var axController = oObject0 as AXPlayerController;

            if (axController == null) return Strings.NotAvailable;            

            // An unloaded controller yields NotAvailable before totalFrames or FrameRate are read.
            if (!axController.isLoaded) return sResult;

            PositionInfo.HighlightType displayFormat = axController.positionInfo.highlightType;            
            long nTotalFrames = axController.totalFrames;

            switch (displayFormat)
            {
                case PositionInfo.HighlightType.TIME:
                    sResult = VideoHelper.GetTimeDataFromFrame(nTotalFrames, axController.FrameRate).getDisplayString;
                    break;
                case PositionInfo.HighlightType.TCR:
                    // TCR and CTC differ only in the drop-frame flag passed: isDropFrame for
                    // timecode, isCTCDropFrame for control timecode.
                    sResult = VideoHelper.GetTimecodeDataFromFrame_WithRoundedFrameRate(nTotalFrames, axController.FrameRate, axController.isDropFrame).getDisplayString;
                    break;
                case PositionInfo.HighlightType.CTC:
                    sResult = VideoHelper.GetTimecodeDataFromFrame_WithRoundedFrameRate(nTotalFrames, axController.FrameRate, axController.isCTCDropFrame).getDisplayString;
                    break;
            }
            return sResult;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }

    public class STRING_PositionFrameToHighlightDisplayConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Only values[0] is read, and it must be a boxed double; any other value makes the
            // converter return null.
            double? dValue = values[0] as double?;

            if (dValue == null) return null;

            // Convert.ToInt64 rounds to the nearest whole frame, sending halves to the even
            // number: 12.6 becomes 13, and 12.5 becomes 12.
            long nValue = System.Convert.ToInt64(dValue);

            // Format and frame rate come from the shared controller instance, not from the
            // binding's other values.
            AXPlayerController axController = AXPlayerController.Instance();

            if (!axController.isLoaded) return null;
            PositionInfo.HighlightType displayFormat = axController.positionInfo.highlightType;            

            // TIME is formatted here from FrameRate, while the other three formats delegate to
            // controller methods; an unmatched format returns null.
            switch (displayFormat)
            {
                case PositionInfo.HighlightType.CTC:
                    return axController.GetCurrentControlTimecodeString_ForCurrentDisplay(nValue);
                case PositionInfo.HighlightType.TCR:
                    return axController.GetCurrentTimecodeString_ForCurrentDisplay(nValue);
                case PositionInfo.HighlightType.TIME:
                    return VideoHelper.GetTimeDataFromFrame(nValue, axController.FrameRate).getDisplayString;
                case PositionInfo.HighlightType.FRAME:
                    return axController.GetDisplayFrameNo(nValue);
            }
            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }

    public class SearchMode_HighlightTypeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            PositionInfo.HighlightType? eValue = value as PositionInfo.HighlightType?;

            if (eValue == null) return null;

            // Each case maps to the member of the same name; null input or a value outside these
            // four gives null.
            switch (eValue)
            {
                case PositionInfo.HighlightType.TIME:
                    return AXPlayerWrapper.PositionDisplayMode.TIME;
                case PositionInfo.HighlightType.TCR:
                    return AXPlayerWrapper.PositionDisplayMode.TCR;
                case PositionInfo.HighlightType.CTC:
                    return AXPlayerWrapper.PositionDisplayMode.CTC;
                case PositionInfo.HighlightType.FRAME:
                    return AXPlayerWrapper.PositionDisplayMode.FRAME;
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotImplementedException();
    }
}
