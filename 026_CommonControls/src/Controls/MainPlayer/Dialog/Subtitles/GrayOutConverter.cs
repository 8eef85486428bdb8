using System;
using System.Windows.Data;
using System.Windows.Media;

namespace CommonControls.Controls.MainPlayer.Dialog.Subtitles
{
    /// <summary>
	/// Local conversion functions as nested XAML style triggers are not available.
	/// </summary>
    public class GrayOutConverter : System.Windows.Data.IValueConverter
    {
		//! <summary>Convert from a boolean to a white or gray brush.</summary>            
		public object Convert(Object value, Type targetType,
            Object parameter, System.Globalization.CultureInfo culture)
        {
            // Null converts to false, so an unset value shows gray.
            if(System.Convert.ToBoolean(value))
            {
                // White for the live format, gray (127,127,127) otherwise; a new brush is made on
                // each call.
                return new SolidColorBrush(Color.FromRgb(255, 255, 255));
            }
            return new SolidColorBrush(Color.FromRgb(127, 127, 127));
        }


		//! <summary>Convert back from parameter to source type.</summary>            
		public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
