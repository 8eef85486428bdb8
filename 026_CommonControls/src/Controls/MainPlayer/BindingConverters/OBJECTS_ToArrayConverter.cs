using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.BindingConverters
{
    /// <summary>
    /// Gives a copy of the bound collection as an object array (null stays null), so a view shows
    /// the list as it was when its PropertyChanged last came, not the live list, which may be
    /// changed on another thread (the recent-files menus; RecentFiles_Add runs on the loader's
    /// worker).
    /// </summary>
    public class OBJECTS_ToArrayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as IEnumerable)?.Cast<object>().ToArray();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
