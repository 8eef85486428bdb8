/*
 * Both converters format the shared player controller's state for multi-bindings and ignore their
 * bound values. The first renders the speed as text and the second reports rewind. ConvertBack is
 * unsupported, so only one-way bindings work.
 */
using CommonControls.Code.MainPlayer.Data;
using System;
using System.Globalization;
using System.Windows.Data;
namespace CommonControls.Controls.MainPlayer.PlaybackButtons
{
    /// <summary>
    /// 实际速度转换器
    /// </summary>
    public class ActualSpeedConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var controller = AXPlayerController.Instance();
            // In slow mode a fraction is shown: slowMode -4 gives "1/4". The sign is dropped, so
            // direction must come from SlowModeIsRewindConverter.
            if (controller.isInSlowMode) return "1/" + Math.Abs(controller.slowMode).ToString();

            // Normal mode shows a multiplier: speed -2 gives "x2".
            return "x" + Math.Abs(controller.speed).ToString();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// 减速模式是否反向转换器
    /// </summary>
    public class SlowModeIsRewindConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The sign of speed, not of slowMode, decides rewind, including in slow mode.
            return AXPlayerController.Instance().speed < 0 ? true : false;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
