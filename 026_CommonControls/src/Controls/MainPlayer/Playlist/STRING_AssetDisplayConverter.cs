/*
 * Turns a path string into the text shown for a playlist asset: the file name when there is one,
 * otherwise the folder name from GetFolderName.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using IXVELIO.IO;
using System;
using System.Globalization;
using System.IO;
using System.Windows.Data;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Controls.MainPlayer.Playlist
{
    public class STRING_AssetDisplayConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var path = value as string;
            var display = Path.GetFileName(path);

            // A path ending in a separator, such as "D:\clips\", has an empty file name, so a
            // folder path shows its folder name instead.
            if (display.IsNullOrEmpty())
                display = path.GetFolderName();

            return display;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
