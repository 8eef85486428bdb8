/*
 * Multi-value converter that takes a left position and a width and returns the left position
 * shifted back by half the width, which centres an element of that width on the given x
 * coordinate. It only converts one way.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace CommonControls.Controls.Track
{
    public class DOUBLE_TooltipHorizontalOffsetConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // If any input binding has not produced a value yet, it returns NaN instead of a
            // number.
            if (values.FirstOrDefault(v => v == DependencyProperty.UnsetValue) != null)
                return double.NaN;

            var left = values[0] == null ? 0 : (double)values[0];
            var width = values[1] == null ? 0 : (double)values[1];

            // Example: left 100 and width 40 give 100 - 20 = 80. A null input counts as 0, so a
            // missing width returns left unchanged.
            return left - width / 2;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
