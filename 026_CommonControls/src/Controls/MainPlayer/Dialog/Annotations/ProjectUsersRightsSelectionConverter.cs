using System;
using System.Windows.Data;
using System.Windows; 

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Turns an enum value into its integer for a selection binding; ConvertBack maps an integer
    /// back to the matching member of the target enum type.
    /// </summary>
    public class ProjectUsersRightsSelectionConverter : IValueConverter
    {
        public object Convert(object value, Type targetType,
                                  object parameter, System.Globalization.CultureInfo culture)
        {
            try
            {
                // Null or non-enum input lands in the catch and yields an empty string instead of
                // a number.
                return System.Convert.ToInt32(Enum.Parse(value.GetType(), value.ToString()));
            }
            catch
            {
                return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType,
            object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // GetName returns null when the value matches no member of targetType.
                string name = Enum.GetName(targetType, value);
                return name != null ? Enum.Parse(targetType, name) : null;
            }
            else
            {
                return null;
            }
        }
    }
}
