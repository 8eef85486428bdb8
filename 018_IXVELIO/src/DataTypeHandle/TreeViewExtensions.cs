/*
 * Walks TreeView containers: GetAllTreeViewItems lazily passes each top-level TreeViewItem and a
 * selector of its TreeViewItem children to GetChildren, running an optional action on each result,
 * and the expand, collapse and container-search helpers recurse through generated containers. Only
 * items placed directly as TreeViewItem objects, or containers that already exist, are reached.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IXVELIO.DataTypeHandle
{
	public static class TreeViewExtensions
	{
		public static IEnumerable<TreeViewItem> GetAllTreeViewItems(this TreeView self, System.Action<TreeViewItem> action = null)
		{
			foreach (TreeViewItem item in self.Items.OfType<TreeViewItem>())
			{
				foreach (var c in item.GetChildren(c => c.Items.OfType<TreeViewItem>()))
				{
					action?.Invoke(c);
					yield return c;
				}
			}
		}

		public static void ExpandAll(this TreeView self)
		{
			// ToList forces the lazy iterator to run; without it the expanding action would never
			// execute.
			self.GetAllTreeViewItems(c => c.IsExpanded = true).ToList();
		}


		private static void ExpandAll(ItemsControl items, bool expand)
		{
			foreach (var value in items.Items)
			{
				// When expanding, the parent is expanded before its children; when collapsing, children
				// are handled before the parent. Only realized containers are reached,
				// since ContainerFromItem returns null for ungenerated ones.
				if (expand && items.ItemContainerGenerator.ContainerFromItem(value) is TreeViewItem expandingItem)
				{
					expandingItem.IsExpanded = true;
				}

				if (items.ItemContainerGenerator.ContainerFromItem(value) is ItemsControl subitems)
				{
					ExpandAll(subitems, expand);
				}

				if (items.ItemContainerGenerator.ContainerFromItem(value) is TreeViewItem treeViewItem)
				{
					treeViewItem.IsExpanded = expand;
				}
			}
		}

		public static void ExpandAll(this TreeViewItem self)
		{
			self.IsExpanded = true;
			ExpandAll(self, true);
		}
		public static void CollapseAll(this TreeViewItem self)
		{
			// Children are collapsed before the item itself, the reverse of the order ExpandAll
			// uses for an item.
			ExpandAll(self, false);
			self.IsExpanded = false;
		}

		/// <summary>
		/// Depth-first search that checks this generator, then the generator of each realized child
		/// container, and returns the first match or null.
		/// </summary>
		public static TreeViewItem ContainerFromItemRecursive(
			this ItemContainerGenerator root, object item)
		{
			if (root.ContainerFromItem(item) is TreeViewItem treeViewItem)
				return treeViewItem;

			foreach (var subItem in root.Items)
			{
				treeViewItem = root.ContainerFromItem(subItem) as TreeViewItem;
				var resultContainer = treeViewItem?.ItemContainerGenerator.ContainerFromItemRecursive(item);
				if (resultContainer != null)
					return resultContainer;
			}

			return null;
		}
	}
}
