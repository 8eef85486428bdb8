/*
 * Declares a nullable Thickness ItemIndentMargin for tree views, with no change callback and a
 * null default, so unset elements read null. The value is only stored here. The per-depth
 * indentation is applied wherever it is read.
 */
using System.Windows;

namespace IXVELIO.WPF.AttachedProperty
{
    public class AP_TreeView
    {
        #region #? ItemIndentMargin


        /// <summary>
        /// depth가 누적될 때마다 지정된 Margin만큼 아이템이 밀려서 보여진다. 
        /// </summary>
        public static readonly DependencyProperty ItemIndentMarginProperty = DependencyProperty.RegisterAttached("ItemIndentMargin", typeof(Thickness?), typeof(AP_TreeView), new FrameworkPropertyMetadata(default(PropertyChangedCallback)));


        public static void SetItemIndentMargin(DependencyObject element, Thickness? value) => element.SetValue(ItemIndentMarginProperty, value);


        public static Thickness? GetItemIndentMargin(DependencyObject element) => (Thickness?)element.GetValue(ItemIndentMarginProperty);


        #endregion #! ItemIndentMargin

    }

}
