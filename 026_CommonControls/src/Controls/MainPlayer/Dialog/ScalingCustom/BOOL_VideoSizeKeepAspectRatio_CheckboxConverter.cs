/*
 * Converts between an enum value and a checked state, with the enum member name passed as the
 * converter parameter, so that each checkbox stands for one member.
 */
using ScalingCustom = CommonControls.Controls.MainPlayer.Dialog.ScalingCustom.ScalingCustom;
using ScalingVideoSize = CommonControls.Controls.MainPlayer.Dialog.ScalingCustom.ScalingCustom.ScalingVideoSize;
using System;
using System.Linq;

using CommonControls.Code.MainPlayer.DataTypeHandle;
using CommonControls.Controls.MainPlayer.Dialog.ScalingCustom;
using IXVELIO.DataTypeHandle;

using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;


using CommonClass.Data;
using CommonControls.Code.MainPlayer.Data;
using System.Windows;

namespace CommonControls.Controls.MainPlayer.Dialog.ScalingCustom { 
	public class BOOL_VideoSizeKeepAspectRatio_CheckboxConverter : IValueConverter
	{
		/// <summary>
		/// Returns UnsetValue when the parameter is missing or the value is not a defined member,
		/// and false for a null value. Otherwise it parses the parameter in the value's own enum
		/// type and compares. For example, value WIDTH with parameter "WIDTH" gives true, and with
		/// "HEIGHT" gives false.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			string enumString = parameter as string;
			if (enumString == null)
				return DependencyProperty.UnsetValue;

			if (value == null)
			{
				return false;
			}
			if (!Enum.IsDefined(value.GetType(), value))
				return DependencyProperty.UnsetValue;

			return Enum.Parse(value.GetType(), enumString).Equals(value);
		}

		/// <summary>
		/// An unchecked box yields null, which clears the bound value. A checked box yields the
		/// member named by the parameter. A Nullable&lt;T&gt; target is unwrapped first, so a
		/// KeepAspectRatio? property receives a plain KeepAspectRatio.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			if (!(bool)value)
				return null;

			string enumString = parameter as string;
			if (enumString == null)
				return DependencyProperty.UnsetValue;

			var type = targetType;
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Nullable<>))
			{
				type = type.GetGenericArguments().First();
			}
			return Enum.Parse(type, enumString);
		}
	}
}
