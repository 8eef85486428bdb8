/*
 * Holds the SDI output options page, which only loads its XAML and offers PropertyChanged, and a
 * multi-binding converter for color space and depth choices on an AJA card. The converter returns
 * true only when the controller reports an AJA card and values[0] is a ValueDisplayNameData whose
 * Value is a ColorSpaceAndDepth outside YUV 4:2:2 10-bit, RGB 4:4:4 10-bit and RGB 4:4:4 12-bit.
 */
using System;
using System.Linq;

namespace CommonControls.Controls.MainPlayer.Options.Pages
{
    /// <summary>
    /// Interaction logic for SDIOutput.xaml
    /// </summary>
    public partial class SDIOutput : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        // ##### Constructor & Destructor #####
        #region - Constructor & Destructor ----------------------------------------------------------------------------

        public SDIOutput()
        {
            InitializeComponent();
        }

        #endregion


        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }


    public class Bool_IsNotAvailableColorSpaceAndComponentDepthForAja : System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only the count is checked; values[1] is never read, so the second binding just makes
            // the converter run again when its source changes.
            if (values.Count() < 2)
            {
                return false;
            }

            // The card type is read from the controller singleton on each call, not bound, so a
            // card change shows only after a bound value changes.
            if (Code.MainPlayer.Data.AXPlayerController.Instance().sdiCardType != Code.MainPlayer.Data.AXPlayerWrapper.SDICardType.AJA)
            {
                return false;
            }


            IXVELIO.DataTypeHandle.EnumHelper.ValueDisplayNameData ds = values[0] as IXVELIO.DataTypeHandle.EnumHelper.ValueDisplayNameData;
            if (ds == null)
            {
                return false;
            }

            // The as-cast to a nullable enum yields null when Value is absent or of another type,
            // and that case returns false.
            Code.MainPlayer.Data.AXPlayerWrapper.ColorSpaceAndDepth? colorSpaceAndComponentDepth = ds.Value as Code.MainPlayer.Data.AXPlayerWrapper.ColorSpaceAndDepth?;
            if (!colorSpaceAndComponentDepth.HasValue)
            {
                return false;
            }


            // For example, on an AJA card RGB_444_12bit gives false, while any other
            // ColorSpaceAndDepth value gives true.
            if (colorSpaceAndComponentDepth == Code.MainPlayer.Data.AXPlayerWrapper.ColorSpaceAndDepth.YUV_422_10bit
                || colorSpaceAndComponentDepth == Code.MainPlayer.Data.AXPlayerWrapper.ColorSpaceAndDepth.RGB_444_10bit
                || colorSpaceAndComponentDepth == Code.MainPlayer.Data.AXPlayerWrapper.ColorSpaceAndDepth.RGB_444_12bit)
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
