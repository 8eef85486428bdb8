/*
 * Value converter that returns null for any input, so a binding using it receives no tree data;
 * converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.PackageReaderNew.Converters
{
    public class TreeData_FromPackageDataConverter : IValueConverter
    {
        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            return null;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
