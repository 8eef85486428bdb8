/*
 * Gives ListView a selection getter that returns null instead of an empty list, and
 * HasSelectedItems tests for that null.
 */
using System.Collections;
using System.Windows.Controls;

namespace IXVELIO.DataTypeHandle
{
	public static class ListViewExtensions
	{
		public static IList GetSelectedItems(this ListView self)
		{
			if (self == null) return null;
			if (self.SelectedItems == null) return null;
			if (self.SelectedItems.Count <= 0) return null;
			return self.SelectedItems;
		}

		public static bool HasSelectedItems(this ListView self) => self.GetSelectedItems() != null;
	}
}
