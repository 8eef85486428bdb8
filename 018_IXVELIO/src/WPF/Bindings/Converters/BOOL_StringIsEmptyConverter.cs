/*
 * Converts a bound value to a Boolean by handing it, cast to string, to the IsNullOrEmpty
 * extension, then inverting the result when Inverted is set; ConvertBack is not supported.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using IXVELIO.DataTypeHandle;

namespace IXVELIO.WPF.Bindings.Converters
{
    /// <summary>
    /// Note: Does not check string.IsNullOrWhiteSpace
    /// </summary>
	public class BOOL_StringIsEmptyConverter : IValueConverter
	{
        private Boolean _inverted;
        public Boolean Inverted
        {
            get { return this._inverted; }
            set { this._inverted = value; }
        }

        private Boolean _Trim;
        public Boolean Trim
        {
            get { return this._Trim; }
            set { this._Trim = value; }
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value becomes null through the cast, and Trim is passed as the
            // extension's argument rather than trimming here.
            bool breturn = ((value as string).IsNullOrEmpty(Trim));
            return Inverted ? !breturn : breturn;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
