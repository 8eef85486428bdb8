using System;
using System.Globalization;
using System.Windows.Data;

namespace IXVELIO.WPF.Bindings.Converters
{
    /// <summary>
    /// Gives a new object on every evaluation, so a target bound through it sees a changed value
    /// whenever any of the source bindings updates.
    /// </summary>
    public class Object_ReturnNewObject_MultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return new object();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
