/*
 * One-way WPF converter that turns a stored key-map string into its display text by asking the
 * ShortcutKeyMappingSettingsManager singleton.
 */
using System;

using System.Windows.Controls;
using System.Windows.Data;
using System.Windows;
using System.Globalization;
using CommonControls.Code.MainPlayer;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Controls.ShortcutKeysMappingHelper
{
    public class STRING_GetShortcutKeyMapDisplay_Converter : IValueConverter
    {


        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var keymap_string = value as string;
            // Input that the extension reports as null or empty is returned unchanged rather than
            // being sent to the manager.
            if (keymap_string.IsNullOrEmpty(true))
            {
                return keymap_string;
            }

            return Code.MainPlayer.ApplicationSettings.ShortcutKeyMappingSettingsManager.Instance.GetDisplayKeyMapString(keymap_string);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Converting back always throws, so bindings that use this converter must be one-way.
            throw new NotSupportedException();
        }
    }
}
