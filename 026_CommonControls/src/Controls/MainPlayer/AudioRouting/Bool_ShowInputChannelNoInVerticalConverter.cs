/*
 * Returns true when an input channel number should be shown vertically, which happens when a width
 * multiplied by (index + 1) exceeds 100. It returns false when fewer than two values arrive or
 * when either value is not a boxed int.
 */
using IXVELIO.DataTypeHandle;
using System;
using System.Globalization;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.AudioRouting
{
    public class Bool_ShowInputChannelNoInVerticalConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if(values.IsNullOrEmpty() || values.Length < 2) { return false; }

            var widthCanShow = values[0] as int?;
            if(!widthCanShow.HasValue) { return false; }

            var index = values[1] as int?;
            if(!index.HasValue) { return false; }
            // For example, width 30 at index 3 gives 30 × 4 = 120, so the result is true; at index
            // 2 it gives 90, so the result is false.
            if(widthCanShow * (index + 1) > 100) { return true; }
            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
