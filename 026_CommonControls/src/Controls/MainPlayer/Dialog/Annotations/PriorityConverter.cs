/*
 * Converts an Annotation to true when it has unread messages or a positive priority, and a null
 * value to false, for flagging annotations in bound views.
 */
using CommonControls.Code.MainPlayer.Data;
using System;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    public class PriorityConverter : System.Windows.Data.IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // Any non-null value must be an Annotation; another type throws
                // InvalidCastException.
                Annotation annotation = (Annotation)value;

                return annotation.NumUnreadMsgs > 0 || annotation.Priority > 0;
            }
            else
                return false;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
