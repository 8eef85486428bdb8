/*
 * Turns a timeline position in milliseconds into display text, which DisplayHelper formats
 * according to a highlight type. An unset or null position gives null, and so does an unset
 * highlight type. When only one value is bound, the raw millisecond double is returned unchanged.
 */
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.DataTypeHandle;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using static CommonControls.Controls.MainPlayer.Timeline.Util;

namespace CommonControls.Controls.MainPlayer.Timeline
{
    public class TimelinePositionDisplayStringConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values.IsNullOrEmpty())
            {
                return null;
            }

            if (values[0] == DependencyProperty.UnsetValue)
            {
                return null;
            }

            if (values[0] == null)
            {
                return null;
            }

            // values[0] must be a boxed double, because unboxing any other type throws
            // InvalidCastException.
            double ms = (double)values[0];
            if (values.Length < 2)
            {
                return ms;
            }

            if (values[1] == DependencyProperty.UnsetValue)
            {
                return null;
            }

            // values[1] must be a boxed HighlightType value for this cast to succeed.
            AXPlayerController.PositionInfo.HighlightType type = (AXPlayerController.PositionInfo.HighlightType)values[1];
            return DisplayHelper.GetDisplayString(ms, type);
        }


        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
