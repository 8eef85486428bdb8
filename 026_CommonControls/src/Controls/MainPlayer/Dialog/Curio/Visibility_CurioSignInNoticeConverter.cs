using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Globalization;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Controls.MainPlayer.Dialog.Curio
{
    /// <summary>
    /// Expects four bound values: signed in (bool), available (bool), the API object, and a flag
    /// that forces the notice. Fewer than four values hide the notice.
    /// </summary>
    public class Visibility_CurioSignInNoticeConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.IsNullOrEmpty())
                return Visibility.Collapsed;

            if (values.Count() < 4)
                return Visibility.Collapsed;

            //Check data to see if values are correct
            //if index[0] is false then the user is not signed in
            //else if index[0] is true and index[1] is false then curio is not installed.

            if ((values[0] as bool?) != true)
                return Visibility.Visible;

            if ((values[1] as bool?) != true)
                return Visibility.Visible;

            // values[3] being true shows the notice even when the user is signed in and the API
            // object is present.
            if ((values[3] as bool?) == true)
                return Visibility.Visible;

            // The notice is hidden only when values[2] is an actual CurioAPI instance.
            if (!(values[2] is CurioAPI.CurioAPI))
                return Visibility.Visible;

            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
