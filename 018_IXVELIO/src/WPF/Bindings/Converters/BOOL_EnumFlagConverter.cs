/*
 * Converts between an enum value and a bool that says whether one named flag is set in it, for
 * two-way bindings. The flag name comes from the binding's ConverterParameter string. The instance
 * keeps the last source value Convert saw, and ConvertBack builds the new enum value from that
 * stored value.
 */
using IXVELIO.Util;
using System;
using System.Windows;
using System.Windows.Data;

namespace IXVELIO.WPF.Bindings.Converters
{
	public class BOOL_EnumFlagConverter : IValueConverter
	{
		private object flagValue;

		public object Convert(object value, Type targetType,
			object parameter, System.Globalization.CultureInfo culture)
		{
			var parameterString = parameter as string;
			if (parameterString == null)
				return DependencyProperty.UnsetValue;

			if (value == null)
				return false;

			object parameterValue = Enum.Parse(value.GetType(), parameterString);
			// Kept for ConvertBack, so ConvertBack only works right after a Convert on this same
			// instance; one instance shared by several bindings keeps only the latest value.
			this.flagValue = value;

			return Bitwise.isBitEnable(System.Convert.ToInt64(value), parameterValue);
		}

		public object ConvertBack(object value, Type targetType,
			object parameter, System.Globalization.CultureInfo culture)
		{
			bool _value = (bool)value;
			var parameterString = parameter as string;
			if (parameterString == null)
				return flagValue;

			object _parameterValue = Enum.Parse(targetType, parameterString);
			long _flagValue = System.Convert.ToInt64(flagValue);

			// Both results are computed and then one is picked, so each call runs both Bitwise
			// helpers whatever the bool is.
			long _resultIfBitEnable = Bitwise.setBitEnable(_parameterValue, _flagValue);
			long _resultIfBitDisable = Bitwise.setBitDisable(_parameterValue, _flagValue);

			long result = _value ? _resultIfBitEnable : _resultIfBitDisable;

			return Enum.ToObject(targetType, result);
		}

	}
}
