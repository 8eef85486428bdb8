/*
 * Returns a horizontal offset that ignores the bound value. The offset is minus half the
 * MarkerDefaultWidth application resource, so a width of 10 yields -5, and the result is 0 when
 * that resource is not a double.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.Markers
{
    public class MarkerCanvasLeftConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            double? width = Application.Current.FindResource(ResourceKeys.MarkerDefaultWidth) as double?;
            double offset = 0;
            if (width.HasValue)
            {
                offset = width.Value / 2;
            }

            return -1 * offset;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
