/*
 * Declares a ColumnAutoSize flag for list views, default false, with no change callback. This
 * class only stores the value, so any column resizing happens wherever other code reads it.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXVELIO.WPF.AttachedProperty
{
    public class AP_ListView
    {
        #region #? ColumnAutoSize


        /// <summary>
        /// 사용자가 View의 공간을 비우지 않도록 View가 Width가 변경될 때마다 크기를 변경한다. 
        /// </summary>
        public static readonly DependencyProperty ColumnAutoSizeProperty = DependencyProperty.RegisterAttached("ColumnAutoSize", typeof(bool), typeof(AP_ListView), new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.None));


        public static void SetColumnAutoSize(DependencyObject element, bool value) => element.SetValue(ColumnAutoSizeProperty, value);


        public static bool GetColumnAutoSize(DependencyObject element) => (bool)element.GetValue(ColumnAutoSizeProperty);


        #endregion #! ColumnAutoSize
    }

}
