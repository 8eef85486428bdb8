/*
 * Extends TreeView so that clicks build a multi-item selection that Ctrl and Shift change, stored
 * in an IsItemSelected attached flag on each TreeViewItem container rather than in the built-in
 * single SelectedItem. OnPreviewMouseDown finds the clicked container and hands it to SelectItem.
 * SelectItem clears, toggles or extends the flags, keeps _lastItemSelected as the Shift anchor,
 * and raises SelectedItemsChanged. GetTreeViewItems walks the generated containers in display
 * order, and both the range logic and SelectedItems are built on that walk. The ResourceKeys
 * region exposes lazily created ComponentResourceKeys for the control's styles.
 */
using IXVELIO.WPF.Transversing;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CommonControls.Controls.TreeViewExtend
{
    /**
     * With this custom control,
     * Ctrl and Shift can be used to select TreeViewItems multiple
     * */
    public class TreeViewExtend : TreeView
    {
        /// <summary>
        /// Carries no data. Handlers read SelectedItems from the sender to see the new selection.
        /// </summary>
        public class SelectedItemsChangedArgs : EventArgs
        {
            public SelectedItemsChangedArgs()
            {

            }
        }

        public event EventHandler<SelectedItemsChangedArgs> SelectedItemsChanged;

        protected void OnSelectedItemsChanged(SelectedItemsChangedArgs args)
        {
            if (SelectedItemsChanged != null)
                SelectedItemsChanged(this, args);
        }

        /// <summary>
        /// Attached bool flag, registered in the static constructor without metadata, so every
        /// container reads false until it is set.
        /// </summary>
        public static readonly DependencyProperty IsItemSelectedProperty;

        public static void SetIsItemSelected(UIElement element, bool value)
        {
            element.SetValue(IsItemSelectedProperty, value);
        }

        public static bool GetIsItemSelected(UIElement element)
        {
            return (bool)element.GetValue(IsItemSelectedProperty);
        }

        public IList<TreeViewItem> SelectedItems
        {
            get
            {
                // Builds a new list on each call, including items under collapsed nodes. Only
                // items whose containers have been generated can appear.
                return this.GetTreeViewItems(this, true).Where(GetIsItemSelected).ToList();
            }
        }

        static TreeViewExtend()
        {
            IsItemSelectedProperty = DependencyProperty.RegisterAttached("IsItemSelected", typeof(bool), typeof(TreeViewExtend));

            // Points the default style lookup at this type's key instead of TreeView's.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(TreeViewExtend), new FrameworkPropertyMetadata(typeof(TreeViewExtend)));
        }

        /// <summary>
        /// The constructor binds Style as a resource reference to RK_container, so the style is
        /// looked up by that key and follows later changes to the resource.
        /// </summary>
        public TreeViewExtend()
        {
            //设置
            this.SetResourceReference(StyleProperty, RK_container);
        }


        private bool IsCtrlPressed
        {
            // Reads live keyboard state at click time, not any state stored on the event.
            get { return Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl); }
        }

        private bool IsShiftPressed
        {
            get { return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift); }
        }

        //排除特殊Element
        private bool IsUnselectableFrameworkElement(FrameworkElement el)
        {
            // A click whose source sits under a ToggleButton, as found by FindVisualParent, is
            // treated as unselectable. That lets the expander toggle work without changing the
            // selection.
            return el.FindVisualParent<ToggleButton>() != null;
        }

        public void SetAllItemsSelected(bool selected)
        {
            // Walks every container, including those under collapsed nodes, so hidden items are
            // cleared or set too.
            foreach (TreeViewItem tvItem in this.GetTreeViewItems(this, true))
            {
                SetIsItemSelected(tvItem, selected);
            }
        }


        //钩出所有TreeViewItem项
        public List<TreeViewItem> GetTreeViewItems(ItemsControl parentItem, bool includeCollapsedItems = true, List<TreeViewItem> itemList = null)
        {
            // The list is shared through the recursion so that items come out in depth-first
            // display order: each parent is followed by its descendants.
            if (itemList == null) itemList = new List<TreeViewItem>();

            for (int i = 0; i < parentItem.Items.Count; i++)
            {
                // ContainerFromIndex returns null for items whose containers are not generated
                // yet, and those items and their subtrees are skipped.
                TreeViewItem tvItem = parentItem.ItemContainerGenerator.ContainerFromIndex(i) as TreeViewItem;

                if (tvItem != null)
                {
                    itemList.Add(tvItem);
                    // When includeCollapsedItems is false, children of collapsed nodes are left
                    // out, so the list matches what is visible on screen.
                    if (includeCollapsedItems || tvItem.IsExpanded)
                        GetTreeViewItems(tvItem, includeCollapsedItems, itemList);
                }
            }

            return itemList;
        }

        //钩出start至end的范围列表
        private List<TreeViewItem> GetTreeViewItemRange(TreeViewItem start, TreeViewItem end)
        {
            // Uses only visible items, so a Shift range never reaches into collapsed branches.
            var items = this.GetTreeViewItems(this, false);

            int indexStart = items.IndexOf(start);
            int indexEnd = items.IndexOf(end);

            // Picks the smaller index as the start. Example: start at 5 and end at 2 give index 2
            // and range 5 - 2 + 1 = 4, which covers items 2 to 5 whichever way the user clicked.
            int index = (indexStart > indexEnd || indexStart == -1) ? indexEnd : indexStart;
            int range = (indexStart > indexEnd) ? indexStart - indexEnd + 1 : indexEnd - indexStart + 1;

            // If neither item is in the visible list, the result is empty. If start is missing,
            // index is already indexEnd and range becomes 1, so only the end item is returned.
            if (indexStart == -1 && indexEnd == -1)
                range = 0;
            else if (indexStart == -1 || indexEnd == -1)
                range = 1;

            if (range <= 0)
                return new List<TreeViewItem>();

            return items.GetRange(index, range);
        }

        private bool SelectItem(TreeViewItem tvItem)
        {
            // Unselectable items still report true, so the click is marked handled and the base
            // TreeView does not select them either.
            if (!ItemIsSelectable(tvItem)) return true;

            // Without Ctrl, the previous selection is cleared first. That means the toggle branch
            // below can only deselect when Ctrl is held.
            if (!IsCtrlPressed)
            {
                SetAllItemsSelected(false);
            }

            // Shift extends from the anchor. With no anchor, the click falls through to a plain
            // select or toggle.
            if (IsShiftPressed && _lastItemSelected != null)
            {
                //SHIFT键
                var range = this.GetTreeViewItemRange(_lastItemSelected, tvItem);

                if (range.Count > 0)
                {
                    foreach (var item in range.Where(it => ItemIsSelectable(it)))
                        SetIsItemSelected(item, true);

                    // The anchor moves to the last item of the range in display order, which may
                    // be the anchor itself when the click was above it, not the clicked item.
                    _lastItemSelected = range.Last();
                }
            }
            else if (!GetIsItemSelected(tvItem))
            {
                // A fresh selection becomes the new Shift anchor.
                SetIsItemSelected(tvItem, true);
                _lastItemSelected = tvItem;
            }
            else
            {
                // Deselecting clears the anchor, so the next Shift click acts like a plain click.
                SetIsItemSelected(tvItem, false);
                _lastItemSelected = null;
            }

            // Raised for every selectable click, even when the selection ends up unchanged.
            OnSelectedItemsChanged(new SelectedItemsChangedArgs());

            return true;
        }



        /// <summary>
        /// Override point for derived trees. It filters both single clicks and every item inside a
        /// Shift range.
        /// </summary>
        public virtual bool ItemIsSelectable(TreeViewItem item)
        {
            return true;
        }

        /// <summary>
        /// Shift-range anchor. It is only set by SelectItem and holds a container, so it can point
        /// at an item whose container has since been removed.
        /// </summary>
        private TreeViewItem _lastItemSelected;

        //重写
        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            base.OnPreviewMouseDown(e);

            // Only the left button changes the selection. Other buttons keep the base behaviour.
            if (e.ChangedButton != MouseButton.Left) return;

            var framework = (FrameworkElement)e.OriginalSource;

            if (IsUnselectableFrameworkElement(framework)) return;

            TreeViewItem tvItem = framework.FindVisualParent<TreeViewItem>();

            if (tvItem == null) return;

            // Focus is taken here because the event is marked handled below, so the base TreeView
            // will not move focus itself.
            this.Focus();

            // SelectItem always returns true, so every click on an item is handled here and stops
            // the built-in selection.
            e.Handled = SelectItem(tvItem);
        }

        #region ResourceKeys        

        /// <summary>
        /// 容器
        /// </summary>
        public static ResourceKey RK_container
        {
            // Created on first access and then cached, so each getter returns the same key
            // instance. Keys built from the same type and id also compare equal.
            get { return _RK_container ?? (_RK_container = new ComponentResourceKey(typeof(TreeViewExtend), "RK_container")); }
        }
        private static ResourceKey _RK_container;

        /// <summary>
        /// 容器
        /// </summary>
        public static ResourceKey RK_container_GENERIC
        {
            get { return _RK_container_GENERIC ?? (_RK_container_GENERIC = new ComponentResourceKey(typeof(TreeViewExtend), "RK_container_GENERIC")); }
        }
        private static ResourceKey _RK_container_GENERIC;

        /// <summary>
        /// 节点
        /// </summary>
        public static ResourceKey RK_treeview_item
        {
            get { return _RK_treeview_item ?? (_RK_treeview_item = new ComponentResourceKey(typeof(TreeViewExtend), "RK_treeview_item")); }
        }
        private static ResourceKey _RK_treeview_item;

        /// <summary>
        /// 节点
        /// </summary>
        public static ResourceKey RK_treeview_item_GENERIC
        {
            get { return _RK_treeview_item_GENERIC ?? (_RK_treeview_item_GENERIC = new ComponentResourceKey(typeof(TreeViewExtend), "RK_treeview_item_GENERIC")); }
        }
        private static ResourceKey _RK_treeview_item_GENERIC;


        #endregion


    }



}
