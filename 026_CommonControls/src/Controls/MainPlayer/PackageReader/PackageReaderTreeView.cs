/*
 * Extends TreeViewExtend as the package tree; it is styled through a dynamic resource and selects
 * a default node once loaded. SelectDefaultFirstItem walks every TreeViewItem in order and selects
 * the first one that ItemIsSelectable accepts. That check accepts only a CPL node that is not
 * already selected and has a VIDEO node whose file exists, and it calls SetAllItemsSelected(false)
 * before accepting. The node-type overloads select or deselect every item whose TData has a given
 * type.
 */
using CommonControls.Code.PackageReader.Datas;
using CommonControls.Controls.TreeViewExtend;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.PackageReader
{
    public class PackageReaderTreeView : TreeViewExtend.TreeViewExtend
    {
        public static readonly DependencyProperty PackageDataProperty = DependencyProperty.Register("PackageData", typeof(AData), typeof(PackageReaderTreeView), null);
        [System.ComponentModel.Bindable(true)]
        public AData PackageData
        {
            get { return (AData)GetValue(PackageDataProperty); }
            set { SetValue(PackageDataProperty, value); }
        }

        static PackageReaderTreeView()
        {
            // Points the default style key at the base TreeViewExtend type, so this subclass uses
            // the base's default style.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PackageReaderTreeView), new FrameworkPropertyMetadata(typeof(TreeViewExtend.TreeViewExtend)));
        }

        public PackageReaderTreeView()
        {
            // SetResourceReference binds Style dynamically, so the style under RK_container can be
            // defined or replaced in resources after construction.
            this.SetResourceReference(StyleProperty, RK_container);
            this.Loaded += this.PackageReaderTreeView_Loaded;
        }

        private void PackageReaderTreeView_Loaded(object sender, RoutedEventArgs e)
        {
            this.SelectDefaultFirstItem();
        }

        public void SelectDefaultFirstItem(bool clearSelection = false)
        {
            List<TreeViewItem> items = this.GetTreeViewItems(this, true);
            // With clearSelection true, every item is deselected first, so the already-selected
            // check in ItemIsSelectable cannot skip a CPL.
            if (clearSelection)
            {
                items.ForEach(i =>
                {
                    SetIsItemSelected(i, false);
                });
            }
            foreach (TreeViewItem item in items)
            {
                if (this.ItemIsSelectable(item))
                {
                    // The break stops after the first accepted item, so only one default is
                    // chosen.
                    SetIsItemSelected(item, true);
                    break;
                }
            }
        }

        public override bool ItemIsSelectable(TreeViewItem item)
        {
            TData segData = item.DataContext as TData;
            // An item that is already selected is not offered again.
            if (this.SelectedItems.OfType<TreeViewItem>().Contains(item))
            {
                return false;
            }
            if (segData.Type == TData.NodeType.CPL)
            {
                // The CPL qualifies only if GetFirstChildren finds a VIDEO node below it whose
                // BaseFileAsset file exists.
                if (segData.GetFirstChildren((TData td) => { return td.Children; }, (TData td) => td.Type == CommonControls.Code.PackageReader.Datas.TData.NodeType.VIDEO && (td.data as BaseFileAsset).fileInformation.IsActualFileExist) == null)
                    return false;

                // This check has a side effect: it deselects all items before returning true, and
                // the caller then selects this item.
                this.SetAllItemsSelected(false);
                return true;
            }

            // All node types other than CPL are rejected.
            return false;
        }

        private void SetAllItemsSelectedByNodeType(bool selected, List<CommonControls.Code.PackageReader.Datas.TData.NodeType> nodeTypes)
        {
            // Runs the single-type overload once for each listed type, and each pass walks the
            // full item list again.
            nodeTypes.ForEach(n =>
            {
                this.SetAllItemsSelectedByNodeType(selected, n);
            });
        }

        private void SetAllItemsSelectedByNodeType(bool selected, CommonControls.Code.PackageReader.Datas.TData.NodeType nodeType)
        {
            foreach (TreeViewItem item in this.GetTreeViewItems(this, true))
            {
                // Items whose DataContext is not a TData are left untouched.
                if (item.DataContext is TData && (item.DataContext as TData).Type == nodeType)
                {
                    SetIsItemSelected(item, selected);
                }
            }
        }

        #region ResourceKey
        private static ResourceKey _RK_container;
        public static ResourceKey RK_container
        {
            get
            {
                // Each key is created on first access and cached in its static field.
                return _RK_container ?? (_RK_container = new ComponentResourceKey(typeof(PackageReaderTreeView), "RK_container"));
            }
        }

        private static ResourceKey _RK_container_GENERIC;
        public static ResourceKey RK_container_GENERIC
        {
            get
            {
                return _RK_container_GENERIC ?? (_RK_container_GENERIC = new ComponentResourceKey(typeof(PackageReaderTreeView), "RK_container_GENERIC"));
            }
        }

        private static ResourceKey _RK_treeview_item;
        public static ResourceKey RK_treeview_item
        {
            get
            {
                return _RK_treeview_item ?? (_RK_treeview_item = new ComponentResourceKey(typeof(PackageReaderTreeView), "RK_treeview_item"));
            }
        }

        private static ResourceKey _RK_treeview_item_GENERIC;
        public static ResourceKey RK_treeview_item_GENERIC
        {
            get
            {
                return _RK_treeview_item_GENERIC ?? (_RK_treeview_item_GENERIC = new ComponentResourceKey(typeof(PackageReaderTreeView), "RK_treeview_item_GENERIC"));
            }
        }
        #endregion ResourceKey
    }
}
