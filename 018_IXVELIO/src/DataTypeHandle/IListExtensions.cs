using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace IXVELIO.DataTypeHandle
{
	/// <summary>
	/// The list extensions.
	/// </summary>
	public static class IListExtensions
	{
		/// <summary>
		/// List&lt;T&gt;.RemoveAll for any list (an ObservableCollection raises one change per
		/// removed item). Returns how many were removed.
		/// </summary>
		public static int RemoveAll<T>(this IList<T> self, Predicate<T> match)
		{
			int removed = 0;
			for (int i = self.Count - 1; i >= 0; i--)
			{
				if (match(self[i]))
				{
					self.RemoveAt(i);
					removed++;
				}
			}
			return removed;
		}

		/// <summary>
		/// Removes each of the given items from the collection (an ObservableCollection raises one
		/// change per removed item).
		/// </summary>
		public static void RemoveRange<T>(this ICollection<T> self, IEnumerable<T> items)
		{
			foreach (var item in items.ToList())
			{
				self.Remove(item);
			}
		}

		/// <summary>
		/// Default way to get the index of an item in the observable collection.
		/// </summary>
		/// <typeparam name="T">The type of item</typeparam>
		/// <param name="collection">The collection.</param>
		/// <param name="item">The item.</param>
		/// <returns>Index of the item.</returns>
		private static int DefaultObservableCollectionFindIndex<T>(ObservableCollection<T> collection, T item)
		{
			return collection.IndexOf(item);
		}

		/// <summary>
		/// Default way to move an item in a observable collection.
		/// </summary>
		/// <typeparam name="T">The type of collection.</typeparam>
		/// <param name="collection">The collection.</param>
		/// <param name="oldIndex">The old Index.</param>
		/// <param name="newIndex">The new Index.</param>
		private static void DefaultObservableCollectionMove<T>(ObservableCollection<T> collection, int oldIndex, int newIndex)
		{
			collection.Move(oldIndex, newIndex);
		}
		/// <summary>
		/// Sort the items in target observable collection.
		/// </summary>
		/// <typeparam name="T">The type of item.</typeparam>
		/// <param name="self">The selected items.</param>
		/// <param name="target">The target collection.</param>
		/// <param name="indexFunc">The function on how to find index in target collection for an item in selected items.</param>
		/// <param name="descending">if set to <c>true</c> [descending].</param>
		/// <returns>sorted item list</returns>
		public static IList SortItemsInTargetObservableCollection<T>(this IList self, ObservableCollection<T> target, Func<ObservableCollection<T>, T, int> indexFunc = null, bool descending = false)
		{
			// An empty or null selection yields null, not an empty list.
			if (self == null ||
				self.Count <= 0)
			{
				return null;
			}

			if (indexFunc == null)
			{
				indexFunc = DefaultObservableCollectionFindIndex;
			}

			// Keyed by target index, so two selected items at the same index (duplicates, or
			// several missing ones at -1) make Add throw.
			var targetIndexDic = new Dictionary<int, T>();
			foreach (T item in self)
			{
				targetIndexDic.Add(indexFunc(target, item), item);
			}

			if (descending)
			{
				// Moving down must process the lowest item first, so items are taken from the
				// highest index down.
				return targetIndexDic.OrderByDescending(f => f.Key).Select(f => f.Value).ToList();
			}
			return targetIndexDic.OrderBy(f => f.Key).Select(f => f.Value).ToList();
		}

		/// <summary>
		/// Moves the items in target observable collection.
		/// </summary>
		/// <typeparam name="T">The type of items</typeparam>
		/// <param name="self">The selected items.</param>
		/// <param name="target">The target collection.</param>
		/// <param name="isMoveDown">Move the item down</param>
		/// <param name="indexFunc">The function to find the specify item's index in target.</param>
		/// <param name="moveFunc">The function to move the specify item in target.</param>
		public static void MoveItemsInTargetObservableCollection<T>(
																	this IList self,
																	ObservableCollection<T> target,
																	bool isMoveDown = false,
																	Func<ObservableCollection<T>, T, int> indexFunc = null,
																	Action<ObservableCollection<T>, int, int> moveFunc = null
																   )
		{
			if (self == null ||
				self.Count <= 0)
			{
				return;
			}

			if (target == null ||
				target.Count <= 0)
			{
				return;
			}
			// Captured once; Move does not change the count, so the bound stays valid through the
			// loop.
			var targetCount = target.Count;
			if (indexFunc == null)
			{
				indexFunc = DefaultObservableCollectionFindIndex;
			}
			if (moveFunc == null)
			{
				moveFunc = DefaultObservableCollectionMove;
			}

			// Items nearest the edge being moved towards go first, so each move lands in a slot
			// already vacated or not yet claimed.
			var sortedSelectedItems = self.SortItemsInTargetObservableCollection(target, indexFunc, isMoveDown);
			int? lastBlockIndex = null;
			foreach (T item in sortedSelectedItems)
			{
				var itemIndex = indexFunc(target, item);
				if (itemIndex >= 0)
				{
					var targetIndex = itemIndex + (isMoveDown ? 1 : -1);
					// An item already at the edge stays put and blocks the next selected item from
					// swapping into it.
					if (isMoveDown ? targetIndex > targetCount - 1 : targetIndex < 0)
					{
						lastBlockIndex = itemIndex;
						continue;
					}
					// Example moving up with items at 0 and 1: item 0 is blocked, so item 1 would
					// target 0 and is also left, keeping the block together.
					if (lastBlockIndex != null && lastBlockIndex == targetIndex)
					{
						lastBlockIndex = itemIndex;
					}
					else
					{
						moveFunc(target, itemIndex, targetIndex);
						lastBlockIndex = null;
					}
				}
			}
		}
	}
}
