/*
 * Yields the realized item containers in an ItemsControl's visible range, finding its
 * VirtualizingStackPanel when none is passed.
 */
using IXVELIO.WPF.Transversing;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IXVELIO.DataTypeHandle
{
	public static class ItemsControlExtensions
	{
		public static IEnumerable<FrameworkElement> GetItemsInView(this ItemsControl self, VirtualizingStackPanel vsp = null)
		{
			if (vsp == null) vsp = self.FindVisualChild<VirtualizingStackPanel>();
			if (vsp == null) { yield break; }
			// Offset and viewport are read as item counts, as with item-based scrolling; for
			// example 3.7 and 5.2 scan indices 3 to 9, and unrealized indices are skipped.
			var firstVisibleItem = (int)vsp.VerticalOffset;
			var visibleItemCount = (int)vsp.ViewportHeight;
			for (var index = firstVisibleItem; index <= firstVisibleItem + visibleItemCount + 1; index++)
			{
				if (self.ItemContainerGenerator.ContainerFromIndex(index) is FrameworkElement item)
				{
					yield return item;
				}
			}
		}
	}
}
