/*
 * Turns two bound values into the four vertices of a diamond marker, taking values[0] as height
 * and values[1] as half-width. Height 10 and width 4 give (0,0), (-4,5), (0,10) and (4,5). It
 * returns an empty PointCollection when fewer than two values arrive or any binding is still
 * UnsetValue. ConvertBack throws, so only one-way bindings can use it.
 */
using System;
using System.Windows.Data;
using System.Windows.Media;
using System.Linq;
using System.Windows;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    public class AnnotationMarkerFlagsConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            PointCollection points = new PointCollection();

            if (values != null && values.Count() > 1)
            {
                // if all of the values are NOT UnsetValue
                if (!values.Any(v => v == DependencyProperty.UnsetValue))
                {
                    // The left and right points sit at half the height, centred around x = 0, so
                    // the diamond is 2 × width wide.
                    double width = System.Convert.ToInt16(values[1]);
                    double height = System.Convert.ToDouble(values[0]);

                    points.Add(new Point(0, 0));
                    points.Add(new Point(-width, height / 2));
                    points.Add(new Point(0, height));
                    points.Add(new Point(width, height / 2));
                }
            }

            return points;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter,
        System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
