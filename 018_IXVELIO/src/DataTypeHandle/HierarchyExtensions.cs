/*
 * Flattens a tree into one lazy sequence in pre-order, with each node before its children.
 */
using System;
using System.Collections.Generic;

namespace IXVELIO.DataTypeHandle
{
    public static class HierarchyExtensions
    {
        /// <summary>
        /// The item itself and then, depth first, every descendant reached through
        /// childSelector.
        /// </summary>
        public static IEnumerable<T> GetChildren<T>(this T item, Func<T, IEnumerable<T>> childSelector)
        {
            yield return item;
            IEnumerable<T> children = childSelector(item);
            if (children == null)
            {
                yield break;
            }
            foreach (T child in children)
            {
                // Recursion runs through nested iterators, so childSelector is called only as
                // enumeration reaches each node, and a selector that leads back to an ancestor
                // never ends.
                foreach (T descendant in child.GetChildren(childSelector))
                {
                    yield return descendant;
                }
            }
        }
    }
}
