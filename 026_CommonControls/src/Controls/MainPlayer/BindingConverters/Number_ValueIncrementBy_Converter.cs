using System;
using System.Globalization;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer
{
    /// <summary>
    /// Adds Increment to a bound number (for example totalFrames with Increment -1 gives the last
    /// zero-based frame position) and hands the sum back in the binding target's type. A value that
    /// is not a number is passed through unchanged.
    /// </summary>
    public class Number_ValueIncrementBy_Converter : IValueConverter
    {
        public double Increment { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value == null || !(value is IConvertible) || value is string || value is bool)
                return value;

            double result = System.Convert.ToDouble(value, culture) + Increment;
            if (targetType == null || targetType == typeof(object))
                return result;
            return System.Convert.ChangeType(result, Nullable.GetUnderlyingType(targetType) ?? targetType, culture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
