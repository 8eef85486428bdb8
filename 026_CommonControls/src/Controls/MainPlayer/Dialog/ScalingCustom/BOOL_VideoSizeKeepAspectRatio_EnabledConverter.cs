/*
 * Produces a boolean from the keep-aspect-ratio setting, compared with a mode named by the
 * converter parameter; it converts one way only.
 */
using ScalingCustom = CommonControls.Controls.MainPlayer.Dialog.ScalingCustom.ScalingCustom;
using ScalingVideoSize = CommonControls.Controls.MainPlayer.Dialog.ScalingCustom.ScalingCustom.ScalingVideoSize;
using System;

using CommonControls.Code.MainPlayer.DataTypeHandle;
using CommonControls.Controls.MainPlayer.Dialog.ScalingCustom;
using IXVELIO.DataTypeHandle;

using System.Windows.Controls;
using System.Windows.Data;
using System.Globalization;


using CommonClass.Data;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Controls.MainPlayer.Dialog.ScalingCustom { 
	public class BOOL_VideoSizeKeepAspectRatio_EnabledConverter : IValueConverter
	{
		/// <summary>
		/// Returns true when the value is not a KeepAspectRatio (including null) or the parameter
		/// is missing. Otherwise it returns true only when the value equals the parsed parameter.
		/// For example, value HEIGHT with parameter "WIDTH" gives false. An unknown parameter name
		/// makes Enum.Parse throw.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			ScalingVideoSize.KeepAspectRatio? keepAspectRatioValue = value as ScalingVideoSize.KeepAspectRatio?;
			if (!keepAspectRatioValue.HasValue)
				return true;

			string enumString = parameter as string;
			if (enumString == null)
				return true;

			ScalingVideoSize.KeepAspectRatio targetValue = (ScalingVideoSize.KeepAspectRatio)Enum.Parse(typeof(ScalingVideoSize.KeepAspectRatio), enumString);
			return keepAspectRatioValue.Equals(targetValue);
		}

		/// <summary>
		/// One-way conversion: writing back always throws.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
