/*
 * Reports where an item sits among the other items of its own runtime type in a bound asset list,
 * for a multi-binding that passes the list first and the item second. Any missing or unusable
 * input gives -1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.PackageReader.PackageReaderGrid.Converters
{
    public class INT_ElementIndexAtAllAssetsConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values.Count() != 2)
                return -1;

            if (!(values[0] is IEnumerable<dynamic> assets))
                return -1;

            var val = values[1];
            if (val == null)
                return -1;

            var valueType = val.GetType();
            // Only items of exactly the same runtime type are counted. With assets [A1, B1, A2] of
            // types A, B, A and the item A2, the filtered list is [A1, A2] and the result is 1.
            assets = assets.Where(l => l.GetType() == valueType);

            for (int i = 0; i < assets.Count(); i++)
            {
                // Both sides are dynamic, so == is resolved at run time against the items' actual
                // types.
                if (assets.ElementAt(i) == val)
                    return i;
            }
            return -1;

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
