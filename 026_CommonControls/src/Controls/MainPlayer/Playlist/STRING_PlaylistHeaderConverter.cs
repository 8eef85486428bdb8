/*
 * Turns a playlist file path into header text by dropping the directory and extension, so
 * "C:\lists\Evening.xml" shows as "Evening". A value that is not a string gives null, and
 * ConvertBack throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.Playlist
{
    public class STRING_PlaylistHeaderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.IO.Path.GetFileNameWithoutExtension(value as string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
