/*
 * Turns a logger LogState value into the label shown for it in bound UI. It returns "Info",
 * "Warning" or "Error", and "Unknown" for null, for values that are not enums and for any other
 * state. The conversion is one-way, because ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.Dialog.Logging
{
    public class LogStateConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null && value.GetType().IsEnum)
            {
                IXVELIO.Util.Logger.LogState state = (IXVELIO.Util.Logger.LogState)value;

                switch (state)
                {
                    case IXVELIO.Util.Logger.LogState.Info:
                        return "Info";
                    case IXVELIO.Util.Logger.LogState.Warning:
                        return "Warning";
                    case IXVELIO.Util.Logger.LogState.Error:
                        return "Error";
                }
            }

            return "Unknown";
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
