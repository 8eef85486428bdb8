/*
 * Flattens a context menu's nested items into one lazy sequence, optionally filtered by a
 * predicate.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace IXVELIO.DataTypeHandle
{
    public static class ContextMenuExtensions
    {
        /// <summary>
        /// Walks depth first and yields each MenuItem's children before the item itself. Items that
        /// are not of type T are skipped together with everything below them. The predicate chooses
        /// what is yielded but does not stop the walk into submenus.
        /// </summary>
        public static IEnumerable<T> GetAllItems<T>(IEnumerable<T> mis, Predicate<T> predicate = null)
        {
            foreach (T mi in mis)
            {
                var childContextMenu = mi as MenuItem;

                // Only items of type T that are MenuItems with children are descended into.
                if (childContextMenu != null && childContextMenu.HasItems)
                {
                    var allChildCM = GetAllItems(childContextMenu.Items.OfType<T>(), predicate);

                    foreach (T child in allChildCM)
                        yield return child;
                }

                if (predicate == null || predicate(mi))
                    yield return mi;
            }
        }

        /// <summary>
        /// For example, GetAllItems&lt;MenuItem&gt; leaves out separators and any MenuItem that
        /// sits under a non-MenuItem item.
        /// </summary>
        public static IEnumerable<T> GetAllItems<T>(this ContextMenu cm, Predicate<T> predicate = null) => GetAllItems<T>(cm.Items.OfType<T>(), predicate);
        public static IEnumerable<Control> GetAllControlItems(this ContextMenu cm, Predicate<Control> predicate = null) => GetAllItems<Control>(cm.Items.OfType<Control>(), predicate);
        public static IEnumerable<MenuItem> GetAllMenuItems(this ContextMenu cm, Predicate<MenuItem> predicate = null) => GetAllItems<MenuItem>(cm.Items.OfType<MenuItem>(), predicate);
    }
}
