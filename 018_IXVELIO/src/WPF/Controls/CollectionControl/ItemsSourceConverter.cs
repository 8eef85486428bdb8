/*
 * Converters that put a placeholder entry into a bound list: the first prepends NullItemObject to
 * an items source, the second turns a null selection into that placeholder and back, and NullItem
 * can serve as the placeholder. Both converters need the same object for the round trip to work.
 */
namespace IXVELIO.WPF.Controls.CollectionControl
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Windows.Data;

    public class ItemsSourceAddNullItemConverter : IValueConverter
    {
        public object NullItemObject { get; set; }

        private IEnumerable<object> returnNullItem()
        {
            yield return NullItemObject;
        }

        private IEnumerable<object> returnIEnumerableWithAddedNullItem(IEnumerable<object> coll)
        {
            yield return NullItemObject;
            foreach (var item in coll)
                yield return item;
        }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Anything that isn't an IEnumerable<object>, including null or a sequence of value
            // types, yields a list holding only the placeholder; both results are lazy, so the
            // source is read each time the result is enumerated.
            var coll = value as IEnumerable<object>;
            if (coll == null)
                return returnNullItem();
            else
                return returnIEnumerableWithAddedNullItem(coll);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }

    public class NullItem
    {
        public string displayText { get; set; }
    }

    public class SelectedItemDealWithNullItemConverter : IValueConverter
    {
        public object NullItemObject { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
                return value;
            return NullItemObject;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Object == compares references, so only the exact placeholder instance turns back
            // into null.
            if (value == NullItemObject)
                return null;
            return value;
        }
    }
}
