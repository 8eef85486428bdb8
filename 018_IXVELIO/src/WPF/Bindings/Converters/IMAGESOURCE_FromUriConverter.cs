/*
 * Produces an ImageSource from a Uri or a string, and returns null whenever it cannot. A Uri is
 * passed straight to ImageSourceConverter. A string first gets the application pack prefix if it
 * lacks it. If that load fails, the unprefixed string is tried once more.
 */
using IXVELIO.DataTypeHandle;
using System;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;

namespace IXVELIO.WPF.Bindings.Converters
{
    public class IMAGESOURCE_FromUriConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            ImageSourceConverter converter = null;

            Uri uri = value as Uri;
            if (uri != null)
            {
                converter = new ImageSourceConverter();
                try
                {
                    // Any failure loading from the Uri returns null, so the string path below is
                    // never reached for a Uri value.
                    return converter.ConvertFrom(uri) as System.Windows.Media.ImageSource;
                }
                catch
                {
                    return null;
                }
            }

            // A value that is neither a Uri nor a string leaves strUri null here.
            string strUri = value as string;
            if (strUri.IsNullOrEmpty())
                return null;

            string urlStr = strUri.ToString();
            if(!urlStr.StartsWith("pack://application:,,,", StringComparison.InvariantCultureIgnoreCase))
                urlStr = "pack://application:,,," + urlStr;
            converter = new ImageSourceConverter();
            try
            {
                return converter.ConvertFromString(urlStr) as System.Windows.Media.ImageSource;
            }

            catch (Exception)
            {
                try
                {
                    // The retry uses the raw string, so values that are not application-resource
                    // paths get a second chance to load before null is returned.
                    urlStr = strUri.ToString();
                    return converter.ConvertFromString(urlStr) as System.Windows.Media.ImageSource;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// The conversion is one-way only, and ConvertBack throws.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
