/*
 * Turns one collection into a bool that is true when the collection is null or empty, and the Not
 * property flips the result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;

namespace IXVELIO.WPF.Bindings.Converters
{
	public class BOOL_IEnumerableIsNullOrEmptyMultiConverter : IMultiValueConverter
	{
		private bool _not;
		public bool Not
		{
			get { return _not; }
			set { _not = value; }
		}

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			// A direct cast, so a value that is not an IEnumerable<object> throws here.
			IEnumerable<object> list = (IEnumerable<object>)value;
			return (list == null || !(list.Count() > 0)) ^ Not;
		}

		public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			IEnumerable<object> list = null;
			if (values.Count() > 0)
			{
				// Only the first binding value is used, and `as` turns a non-matching value into
				// null, which counts as empty; for example an empty list with Not true gives true
				// ^ true = false.
				list = values[0] as IEnumerable<object>;
			}
			return (list == null || !(list.Count() > 0)) ^ Not;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

	}
}
