/*
 * Turns enum values into items ready for binding: each value not marked NotAsVisibleItemSourceItem
 * becomes a ValueDisplayNameData holding the value, its Description text or else its name, and its
 * display order, and the results are sorted by that order.
 */
using IXVELIO.Attributes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace IXVELIO.DataTypeHandle
{
	public static class EnumHelper
	{
		public static IEnumerable<T> ToEnumerable<T>() => Enum.GetValues(typeof(T)).Cast<T>();
		public static IEnumerable<ValueDisplayNameData> GetItemsSourceFromEnumType(Type type, Func<object, bool> predicte = null)
		{
			IEnumerable<object> values = Enum.GetValues(type).Cast<object>();
			// The caller's filter runs before hidden values are dropped.
			if (predicte != null)
				values = values.Where(predicte);
			return values
				.Where(e => e.GetAttribute<NotAsVisibleItemSourceItemAttribute>() == null)
				.Select(e =>
				{
					var str = e.ToString();
					var des = e.GetAttribute<DescriptionAttribute>();
					if (des != null)
					{
						str = des.Description;
					}

					// Values without DisplayOrderAttribute get -1 and sort first; OrderBy is
					// stable, so ties keep the order from Enum.GetValues.
					var order = -1;
					var orderAttr = e.GetAttribute<DisplayOrderAttribute>();
					if (orderAttr != null)
					{
						order = orderAttr.Order;
					}
					var item = new ValueDisplayNameData()
					{
						Value = e,
						DisplayName = str,
						DisplayOrder = order
					};
					return item;
				})
				.OrderBy(e => e.DisplayOrder);
		}

		public class ValueDisplayNameData
		{
			public object Value { get; set; }
			public string DisplayName { get; set; }
			public int DisplayOrder { get; set; }
		}
	}
}
