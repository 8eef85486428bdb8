/*
 * Compares the bound value with ConverterParameter: Convert gives true on a match, false otherwise
 * and null for a null value.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace IXVELIO.WPF.Bindings.Converters
{
	public class ComparisonConverter : IValueConverter
	{
		public object Convert(object value, Type targetType,
			object parameter, System.Globalization.CultureInfo culture)
		{
			return value == null ? (bool?)null : value.Equals(parameter);
		}

		public object ConvertBack(object value, Type targetType,
			object parameter, System.Globalization.CultureInfo culture)
		{
			// Only a true bool writes the parameter back; false or null returns Binding.DoNothing
			// and leaves the source unchanged.
			return value != null && value.Equals(true) ? parameter : Binding.DoNothing;
		}
	}
}
