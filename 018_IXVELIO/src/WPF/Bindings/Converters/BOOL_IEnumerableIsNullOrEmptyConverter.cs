/*
 * Converts a sequence to true when it is null or empty, and to false otherwise. Setting Not
 * inverts the result. The conversion is one-way only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace IXVELIO.WPF.Bindings.Converters
{
    /// <summary>
    /// Returns always True / False
    /// </summary>
    public class BOOL_IEnumerableIsNullOrEmptyConverter : IValueConverter
    {

        private bool _not;
        public bool Not { get => _not; set => _not = value; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A value that is not an IEnumerable<object>, such as a List<int>, makes this cast
            // throw.
            IEnumerable<object> enumerable = (IEnumerable<object>)value;
            // Example: an empty list with Not set to true gives true ^ true, which is false.
            return (enumerable == null || !(enumerable.Count() > 0)) ^ Not;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new Exception();
        }
    }
}
