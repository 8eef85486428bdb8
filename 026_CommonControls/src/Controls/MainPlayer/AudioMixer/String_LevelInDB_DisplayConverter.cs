/*
 * Formats a level as text with exactly two decimals followed by the localized dB unit string, so
 * -3.5 becomes "-3.50 " plus the unit. Anything that is not a boxed double gives null, and
 * converting back throws.
 */
using System;
using System.Windows.Data;

using CommonControls.resources;

namespace CommonControls.Controls.MainPlayer.AudioMixer
{
	/// <summary>
	///
	/// Convert double value to string (0.00 dB)
	///
	/// </summary>

	/////////////////////////////////////////////////////////////////////////////////////////
#region class String_LevelInDB_DisplayConverter

public class String_LevelInDB_DisplayConverter : IValueConverter
{
	///////////////////////////////////////////////////////////////////////////
	#region IValueConverter interface

    public object Convert( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
	{
		// The as-cast yields null for a null value and for any other boxed type, including int or
		// float, so those produce no text.
		double? sValue = value as double?;
		if( sValue == null )
			return null;

		// string.Format is called without the culture argument, so the decimal separator comes
		// from the current thread culture.
		return string.Format( "{0:0.00} " + Strings.Unit_dB, sValue );
	}

	public object ConvertBack( object value, Type targetType, object parameter, System.Globalization.CultureInfo culture )
	{
		throw new NotImplementedException();
	}
	
	#endregion
	///////////////////////////////////////////////////////////////////////////
}

#endregion class String_LevelInDB_DisplayConverter
/////////////////////////////////////////////////////////////////////////////////////////
}
