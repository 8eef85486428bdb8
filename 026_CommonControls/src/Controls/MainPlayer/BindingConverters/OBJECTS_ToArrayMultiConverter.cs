using System;
using System.Globalization;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.BindingConverters
{
    /// <summary>
    /// Gives the bound values as one object array, in binding order, for command parameters that
    /// are read as object[] (ShortcutKeysMappingHelper's Clear/Remove, LoadProfile's Rename).
    /// </summary>
    public class OBJECTS_ToArrayMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The binding engine reuses the array it passes in, so a copy is handed out.
            return values.Clone();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
