/*
 * Turns the controller's play duration, a frame count, into text in the display format currently
 * selected in its position info. Only the first bound value is read, and it must be the
 * controller; any further values only make the binding convert again when they change. Frame
 * format prints the raw count and time format goes through VideoHelper. The two timecode formats
 * use the rounded-frame-rate helper with different drop-frame flags.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.resources;
using IXVELIO.Video;

namespace CommonControls.Controls.MainPlayer.StatusPanel
{
  public class STRING_PlayDurationConverter : IMultiValueConverter
  {
    #region Properties
    public string EmptyString { get; set; }
    #endregion

    #region Constructors
    public STRING_PlayDurationConverter() : base()
    {
      EmptyString = Strings.NotAvailable;
    }
    #endregion

    #region IMultiValueConverter
    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      if (values.Length == 0)
        return EmptyString;

      AXPlayerController ctrl = values[0] as AXPlayerController;
      if (ctrl == null)
        return EmptyString;

      if (ctrl.isLoaded == false)
        return EmptyString;

      AXPlayerController.PositionInfo.HighlightType displayFormat = ctrl.positionInfo.highlightType;
      long value = ctrl.playDuration;
      // A display format matching none of the four branches returns this resource string directly,
      // so changing EmptyString does not affect that case.
      string result = Strings.NotAvailable;

      if (displayFormat == AXPlayerController.PositionInfo.HighlightType.FRAME)
      {
        result = value.ToString();
      }
      else if (displayFormat == AXPlayerController.PositionInfo.HighlightType.TIME)
      {
        TimeData timeData = VideoHelper.GetTimeDataFromFrame(value, ctrl.FrameRate);
        result = timeData.getDisplayString;
      }
      else if (displayFormat == AXPlayerController.PositionInfo.HighlightType.TCR)
      {
        TimecodeData timecodeData = VideoHelper.GetTimecodeDataFromFrame_WithRoundedFrameRate(value, ctrl.FrameRate, ctrl.isDropFrame);
        result = timecodeData.getDisplayString;
      }
      else if (displayFormat == AXPlayerController.PositionInfo.HighlightType.CTC)
      {
        // Same helper as the TCR branch; only the drop-frame flag differs.
        TimecodeData timecodeData = VideoHelper.GetTimecodeDataFromFrame_WithRoundedFrameRate(value, ctrl.FrameRate, ctrl.isCTCDropFrame);
        result = timecodeData.getDisplayString;
      }

      return result;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
    #endregion
  }
}
