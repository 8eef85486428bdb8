/*
 * One-way value converter that turns a tree XML key into a localized options header by looking up
 * "Options_Header_" plus the key in the Strings resources.
 */
using CommonControls.resources;
using System;
using System.Globalization;
using System.Text;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.Options
{
    public class STRING_HeaderFromTreeXMLKeyConverter : IValueConverter
    {
        private const string STRING_RESOURCE_PREFIX = "Options_Header_";

        public Object Convert(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            var key = value as string;
            // Strings.Culture is used instead of the binding's culture argument. A non-string
            // value gives a lookup of the bare prefix, and a missing resource yields null.
            var stringValue = Strings.ResourceManager.GetString(STRING_RESOURCE_PREFIX + key, Strings.Culture);
            return stringValue;
        }

        public Object ConvertBack(Object value, Type targetType, Object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
