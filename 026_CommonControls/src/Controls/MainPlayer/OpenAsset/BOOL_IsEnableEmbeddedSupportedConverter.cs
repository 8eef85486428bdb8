/*
 * Multi-binding converter that returns true when values[0] is not an AssetPackage, including null,
 * and false when the package was opened from a package or is an image sequence. ConvertBack
 * throws, so bindings using it must be one-way.
 */
using System;
using IXVELIO.DataTypeHandle;


namespace CommonControls.Controls.MainPlayer.OpenAsset
{
    public class BOOL_IsEnableEmbeddedSupportedConverter : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            Code.MainPlayer.Data.AssetPackage assetPackage = values[0] as Code.MainPlayer.Data.AssetPackage;
            // A missing or differently typed first value falls through to true, not false.
            if (assetPackage == null)
            {
                return true;
            }

            if (assetPackage.isOpenedFromPackage)
            {
                return false;
            }
            if (assetPackage.isImageSequence)
            {
                return false;
            }

            return true;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
