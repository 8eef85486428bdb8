/*
 * Multi-binding converter that gives the height left for an element. It takes the first value's
 * ActualHeight, subtracts a fixed 20, and subtracts the ActualHeight of each later value that is a
 * FrameworkElement, skipping any other values. For example, 500, 60 and 40 give 380. Null or empty
 * input, or a first value that is not an element, yields 0, and the result is not clamped at zero.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.Dialog.Curio
{
    public class HeightConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values != null)
            {
                if (values.Count() == 0)
                    return 0;

                var frameworkElement = values[0] as FrameworkElement;
                if (frameworkElement != null)
                {
                    var height = frameworkElement.ActualHeight - 20;
                    for (int i=1;i< values.Count();i++)
                    {
                        var frame = values[i] as FrameworkElement;
                        if (frame != null)
                        {
                            height -= frame.ActualHeight;
                        }
                    }
                    return height;
                }
            }
            return 0;
           
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
