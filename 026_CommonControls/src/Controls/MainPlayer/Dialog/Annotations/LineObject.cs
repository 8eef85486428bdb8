/*
 * Provides a one-way binding converter that picks black or white from a priority's color, plus two
 * data holders pairing an ID and point set with a dash pattern or a thickness.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    public class DiamondsColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
                      object parameter, CultureInfo culture)
        {
            if (value == null)
                return null;

            // The value becomes an int priority; a non-null, non-black color yields Black, while
            // black or null yields White.
            var color = InstantMessaging.GetPriorityColor(System.Convert.ToInt32(value));
            if (color != null && color != Colors.Black)
                return Colors.Black;
            return Colors.White;
        }

        public object ConvertBack(object value, Type targetTypes,
            object parameter, CultureInfo culture)
        {
            // Only source-to-target bindings work; converting back throws.
            throw new NotSupportedException();
        }
    }

    public class LineStyle
    {
        public int ID { get; set; }
        public PointCollection Points { get; set; }
        public DoubleCollection StrokesAndDashes { get; set; }
    }

    public class LineThickness
    {
        public int ID { get; set; }
        public PointCollection Points { get; set; }
        public double Thickness { get; set; }
    }
}
