/*
 * Gives ListBox a selection getter that returns null instead of an empty list, and
 * HasSelectedItems tests for that null.
 */
using System.Collections;
using System.Windows.Controls;

namespace IXVELIO.DataTypeHandle
{
	public static class ListBoxExtensions
	{
		public static IList GetSelectedItems(this ListBox self)
		{
			if (self == null) return null;
			if (self.SelectedItems == null) return null;
			if (self.SelectedItems.Count <= 0) return null;
			return self.SelectedItems;
		}

		public static bool HasSelectedItems(this ListBox self) => self.GetSelectedItems() != null;
	}
}
