/*
 * Tests whether the first bound value lies within the bounds given by the others, using dynamic
 * comparison so any types with matching operators work. The second value is the lower bound, or
 * the upper when FirstBoundValueIsUpper is set. An optional third value is the opposite bound,
 * checked only if the first check passed. Not inverts only this final result.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Data;

using IXVELIO.DataTypeHandle;

namespace IXVELIO.WPF.Bindings.Converters
{
    public class Bool_ValueCompare_Converter : IMultiValueConverter
    {
        public bool Not { get; set; }
        public bool LowerBoundExclusive { get; set; }
        public bool UpperBoundExclusive { get; set; }
        public bool FirstBoundValueIsUpper { get; set; }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.IsNullOrEmpty())
                return false;
            // Null or unset inputs are rejected before the dynamic comparisons, and this false is
            // returned even when Not is set.
            if (values.Any(v => (v == null) || v == DependencyProperty.UnsetValue))
                return false;
            var count = values.Count();
            if (count < 2 || count > 3)
                return false;

            var value1 = values[0];
            var value2 = values[1];

            var result = true;
            if (FirstBoundValueIsUpper)
                result = CheckUpperBoundValue(value1, value2);
            else
                result = CheckLowerBoundValue(value1, value2);

            if (result && (count == 3))
            {
                var value3 = values[2];
                if (FirstBoundValueIsUpper)
                    result = CheckLowerBoundValue(value1, value3);
                else
                    result = CheckUpperBoundValue(value1, value3);
            }
            return Not ? !result : result;
        }
        private bool CheckLowerBoundValue(dynamic testValue, dynamic boundValue)
        {
            // Example: test 5 against bound 5 passes when inclusive (5 < 5 is false) but fails
            // when LowerBoundExclusive is set (5 <= 5).
            var lowerBound = !LowerBoundExclusive && testValue < boundValue;
            return (lowerBound || LowerBoundExclusive && testValue <= boundValue) ? false : true;
        }
        private bool CheckUpperBoundValue(dynamic testValue, dynamic boundValue)
        {
            // Mirrors the lower check: equality passes only while UpperBoundExclusive is false.
            var upperBound = !UpperBoundExclusive && testValue > boundValue;
            return (upperBound || UpperBoundExclusive && testValue >= boundValue) ? false : true;
        }
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
