/*
 * Maps an enum value to a bool that says whether the member named in the converter parameter is
 * set, as reported by Bitwise.isBitEnable. ConvertBack ignores the incoming bool and returns the
 * named member parsed as the target type.
 */
using System;
using System.Windows.Controls;
using System.Windows.Data;

namespace IXVELIO.WPF.Bindings.Converters
{
    public class BOOL_EnumHasFlagConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string param = parameter as string;
            // Without a string parameter, UnsetValue is returned, so the binding falls back to its
            // default handling.
            if (param == null)
                return System.Windows.DependencyProperty.UnsetValue;

            if (value == null)
                return false;

            // The parameter is parsed against the runtime type of the value. A comma-separated
            // list of names parses to the combined members.
            object enumValue = Enum.Parse(value.GetType(), param);
            return IXVELIO.Util.Bitwise.isBitEnable(System.Convert.ToInt64(value), enumValue);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string param = parameter as string;
            if (param == null)
                return System.Windows.DependencyProperty.UnsetValue;

            return Enum.Parse(targetType, param);
        }
    }
}
