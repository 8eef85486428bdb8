/*
 * Builds the total-length text for the loaded media as elapsed time followed by timecode in
 * parentheses. It reads everything from the controller singleton instead of the bound value, so
 * the binding source only decides when conversion reruns. It returns EmptyString while nothing is
 * loaded.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.resources;
using IXVELIO.Video;

namespace CommonControls.Controls.MainPlayer.StatusPanel
{
  public class STRING_TotalTimeConverter : IValueConverter
  {
    #region Properties
    public string EmptyString { get; set; }
    #endregion

    #region Constructors
    public STRING_TotalTimeConverter() : base()
    {
      EmptyString = Strings.NotAvailable;
    }
    #endregion

    #region IValueConverter
    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      AXPlayerController ctrl = AXPlayerController.Instance();

      if (ctrl.isLoaded == false)
        return EmptyString;

      const string Totaltime_Format = "{0} ({1})";
      // Both conversions use the same total frame count and frame rate; only the timecode call
      // also takes the drop-frame flag.
      TimeData timeData = VideoHelper.GetTimeDataFromFrame(ctrl.totalFrames, ctrl.FrameRate);
      TimecodeData timecodeData = VideoHelper.GetTimecodeDataFromFrame(ctrl.totalFrames, ctrl.FrameRate, ctrl.isDropFrame);

      return string.Format(Totaltime_Format, timeData.getDisplayString, timecodeData.getDisplayString);
    }

    public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }
    #endregion
  }
}
