/*
 * Returns the grid's selected items, or null when the grid is null or nothing is selected, so
 * callers only need a null check.
 */
using System.Collections;
using System.Windows.Controls;

namespace IXVELIO.DataTypeHandle
{
	public static class DataGridExtensions
	{
		public static IList GetSelectedItems(this DataGrid self)
		{
			if (self == null) return null;
			if (self.SelectedItems == null) return null;
			if (self.SelectedItems.Count <= 0) return null;
			return self.SelectedItems;
		}
	}
}
