/*
 * Converts a bound tree node into a flag that says whether the data it carries is a BaseFileAsset.
 * It works one way only.
 */
using CommonControls.Code.PackageReader.Datas;
using System;
using System.Globalization;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.PackageReader.Converters
{
    public class BOOL_AssetIsBaseFileAsset : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null)
            {
                return false;
            }

            // A non-null value must be a TData, or the cast throws.
            return ((TData)value).data is BaseFileAsset;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
