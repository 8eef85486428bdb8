/*
 * Attached properties for ListBox: two plain values (an EnableEmptyContent flag and EmptyContent,
 * which defaults to the text "No items") that are only stored on the element, and a pair that
 * captures the ListBox's ScrollViewer after it loads. Setting FindScrollViewerOnLoad to true hooks
 * the Loaded event. Each Loaded then asks FindVisualChild for a ScrollViewer and stores the result
 * in the ScrollViewer attached property, where GetScrollViewer and bindings can read it. Until
 * that first Loaded runs, GetScrollViewer returns the default null.
 */
using System.Windows;
using System.Windows.Controls;
using IXVELIO.WPF.Transversing;

namespace IXVELIO.WPF.AttachedProperty
{
    /// <summary>
    /// Listbox拓展属性
    /// </summary>
    public class AP_ListBox
    {
        #region EmptyContent

        /// <summary>
        /// Defaults to false and has no change callback, so setting it only stores the value on the
        /// element.
        /// </summary>
        public static readonly DependencyProperty EnableEmptyContentProperty = DependencyProperty.RegisterAttached(
            "EnableEmptyContent", typeof(bool), typeof(AP_ListBox), new FrameworkPropertyMetadata(false));

        public static void SetEnableEmptyContent(DependencyObject element, bool value)
        {
            element.SetValue(EnableEmptyContentProperty, value);
        }

        public static bool GetEnableEmptyContent(DependencyObject element)
        {
            return (bool)element.GetValue(EnableEmptyContentProperty);
        }


        /// <summary>
        /// Typed as object so any content, not only text, can be given; elements that never set it
        /// read the default text.
        /// </summary>
        public static readonly DependencyProperty EmptyContentProperty = DependencyProperty.RegisterAttached(
            "EmptyContent", typeof(object), typeof(AP_ListBox), new FrameworkPropertyMetadata("No items"));

        public static void SetEmptyContent(DependencyObject element, object value)
        {
            element.SetValue(EmptyContentProperty, value);
        }

        public static object GetEmptyContent(DependencyObject element)
        {
            return element.GetValue(EmptyContentProperty);
        }

        #endregion

        #region ScrollViewer
        public static readonly DependencyProperty FindScrollViewerOnLoadProperty = DependencyProperty.RegisterAttached(
            "FindScrollViewerOnLoad", typeof(bool), typeof(AP_ListBox), new FrameworkPropertyMetadata(false,new PropertyChangedCallback(OnFindScrollViewerOnLoadPropertyChanged)));

        /// <summary>
        /// Only a true value acts: the handler is removed before being added, so setting true
        /// several times leaves one subscription. A false value does nothing here.
        /// </summary>
        private static void OnFindScrollViewerOnLoadPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ListBox lb = d as ListBox;
            if ((bool)e.NewValue)
            {
                lb.Loaded -= ListBox_Loaded;
                lb.Loaded += ListBox_Loaded;
            }
        }

        /// <summary>
        /// Runs on every Loaded, so the stored ScrollViewer is looked up again each time the
        /// ListBox is loaded, for example after it leaves and re-enters the visual tree.
        /// </summary>
        static void ListBox_Loaded(object sender, RoutedEventArgs e)
        {
            ListBox lb = sender as ListBox;
            ScrollViewer svr = lb.FindVisualChild<ScrollViewer>();
            // Storing it in the attached property makes the found viewer available through
            // GetScrollViewer and to bindings on the ListBox.
            lb.SetValue(ScrollViewerProperty, svr);
        }

        public static void SetFindScrollViewerOnLoad(DependencyObject element, bool value)
        {
            element.SetValue(FindScrollViewerOnLoadProperty, value);
        }

        public static bool GetFindScrollViewerOnLoad(DependencyObject element)
        {
            return (bool)element.GetValue(FindScrollViewerOnLoadProperty);
        }
        

        /// <summary>
        /// Filled only by ListBox_Loaded; it stays null until then.
        /// </summary>
        public static readonly DependencyProperty ScrollViewerProperty = DependencyProperty.RegisterAttached(
            "ScrollViewer", typeof(ScrollViewer), typeof(AP_ListBox), new FrameworkPropertyMetadata(null));

        public static void SetScrollViewer(DependencyObject element, ScrollViewer value)
        {
            element.SetValue(ScrollViewerProperty, value);
        }

        public static ScrollViewer GetScrollViewer(DependencyObject element)
        {
            return (ScrollViewer)element.GetValue(ScrollViewerProperty);
        }

        #endregion
    }

}
