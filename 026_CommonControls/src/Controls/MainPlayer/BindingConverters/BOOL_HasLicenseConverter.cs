using CommonClass.Applications;
using CommonControls.Code.MainPlayer.Applications;
using System;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.BindingConverters
{
    /// <summary>
    /// True when the licensed options bound as the value (LicenseMgr.licensedOptions) hold the
    /// licence flag named by the parameter; a value that is not a UInt64 holds no flag.
    /// (Missing in the first commit; written from MainDockingManager's licence wrapper.)
    /// </summary>
    public class BOOL_HasLicenseConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is UInt64 options))
                return false;

            // Enum.Parse throws for a name that is not a LicenseFlag member.
            var flag = (LicenseFlag)Enum.Parse(typeof(LicenseFlag), (string)parameter);
            return LicenseMgr.Instance().HasFlag(flag, options);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Negates a bool.
    /// (Missing in the first commit; written from MainDockingManager's licence wrapper.)
    /// </summary>
    public class Bool_InvertedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(value is bool b && b);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(value is bool b && b);
        }
    }

    /// <summary>
    /// Turns a bool into a Visibility. As MainDockingManager uses it (Inverted = true after
    /// BOOL_HasLicenseConverter, to hide a panel's content while it is unlicensed), Inverted gives
    /// Visible for true and Collapsed for false; without Inverted, true gives Collapsed.
    /// (Missing in the first commit; written from its caller.)
    /// </summary>
    public class Visibility_BoolConverter : IValueConverter
    {
        public bool Inverted { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool b = value is bool v && v;
            return (b == Inverted) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool visible = value is System.Windows.Visibility v && v == System.Windows.Visibility.Visible;
            return visible == Inverted;
        }
    }
}
