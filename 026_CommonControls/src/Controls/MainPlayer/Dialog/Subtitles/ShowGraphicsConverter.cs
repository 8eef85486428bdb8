using CommonControls.Code.MainPlayer.Data;
using System;
using System.Windows;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.Dialog.Subtitles
{
    /// <summary>
    /// Local conversion functions as nested XAML style triggers are not available.
    /// </summary>
    public class ShowGraphicsConverter : IValueConverter
    {
        private bool _not = false;
        /// <summary>
        /// Inverts the result, so one converter can show an element for teletext and hide another.
        /// </summary>
        public bool Not
        {
            get { return _not; }
            set { _not = value; }
        }

        /// <summary>
        /// Convert a subtitle format to a visibility, visible for teletext.
        /// </summary>
        public object Convert(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            // Converts the value to a 16-bit integer first, so a value out of that range or not
            // numeric throws here rather than giving Collapsed.
            if (System.Convert.ToInt16(value) == (int)Code.MainPlayer.Data.Subtitles.E_CCTYPES.WST)
            {
                if (Not)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
            else
            {
                if (Not)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Convert back from parameter to source type.
        /// </summary>
        public object ConvertBack(Object value, Type targetType, Object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
