/*
 * Stops a ListBox from being left with no selection after an item is deselected. When a selection
 * change leaves SelectedItem null, the first removed item is selected again, provided it is still
 * in Items.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace IXVELIO.WPF.Behaviors
{
    public sealed class KeepOneItemSelectedBehavior : Behavior<ListBox>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectionChanged += AssociatedObjectOnSelectionChanged;
        }

        private void AssociatedObjectOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var target = (ListBox)sender;

            //If no item in ListBox is selected and at least one existing item was removed from 
            //ListBox, select that removed item
            if (target.SelectedItem == null && e.RemovedItems.Count > 0)
            {
                var removedItem = e.RemovedItems[0];
                // An item that was actually taken out of Items is not reselected, so the ListBox
                // can still end up with nothing selected.
                if (target.Items.Contains(removedItem))
                {
                    // This raises SelectionChanged again. SelectedItem is no longer null then, so
                    // the handler does nothing on that second pass.
                    target.SelectedItem = removedItem;
                }
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.SelectionChanged -= AssociatedObjectOnSelectionChanged;
        }
    }
}
