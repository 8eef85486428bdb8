using System.Windows;

namespace IXVELIO.WPF.AttachedProperty
{
    public static class AP_TreeViewItem
    {
        /// <summary>
        /// Flag only: marks a tree view item whose children, as they are populated, should all
        /// be expanded. Whoever builds the children reads it from the item or its ancestors.
        /// </summary>
        public static readonly DependencyProperty ExpandAllWhenPopulatingChildrenProperty = DependencyProperty.RegisterAttached(
            "ExpandAllWhenPopulatingChildren", typeof(bool), typeof(AP_TreeViewItem), new PropertyMetadata(false));

        public static bool GetExpandAllWhenPopulatingChildren(DependencyObject obj) => (bool)obj.GetValue(ExpandAllWhenPopulatingChildrenProperty);

        public static void SetExpandAllWhenPopulatingChildren(DependencyObject obj, bool value) => obj.SetValue(ExpandAllWhenPopulatingChildrenProperty, value);
    }
}
