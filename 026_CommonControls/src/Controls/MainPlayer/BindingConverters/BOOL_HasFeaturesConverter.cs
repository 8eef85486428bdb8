/*
 * Turns one feature name, or a collection of features given as the converter parameter, into a
 * bool that says whether the singleton FeaturesMgr reports those features enabled. AND mode needs
 * every listed feature enabled and OR mode needs any one of them. The bound value itself is
 * ignored.
 */
using CommonClass.Applications;
using IXVELIO.ProgramPattern;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.BindingConverters
{
    public class BOOL_HasFeaturesConverter : IValueConverter
    {
        public enum Mode
        {
            AND,
            OR,
        }

        public Mode mode { get; set; }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var fm = Singleton<FeaturesMgr>.Instance;
            var fs = parameter as IEnumerable<FeaturesMgr.Feature>;
            if (fs == null)
            {
                // A parameter that is not a collection is cast to string and parsed as a Feature
                // name; Enum.Parse throws on an unknown name rather than returning null.
                var f = System.Enum.Parse(typeof(FeaturesMgr.Feature), (string)parameter) as FeaturesMgr.Feature?;
                if (f == null)
                    return false;

                fs = new List<FeaturesMgr.Feature> { f.Value };
            }

            // An empty collection gives true under AND and false under OR.
            if (mode == Mode.AND)
            {
                foreach (var f in fs)
                {
                    if (!fm.IsEnable(f))
                        return false;
                }
                return true;
            }
            else if (mode == Mode.OR)
            {
                foreach (var f in fs)
                {
                    if (fm.IsEnable(f))
                        return true;
                }
                return false;
            }

            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
