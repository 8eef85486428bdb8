/*
 * Attached properties that let a Panel push a margin or a vertical alignment onto its children
 * from XAML. Each change callback only hooks the panel's Loaded event. The Loaded handler then
 * reads the current value and writes it to every FrameworkElement child, optionally skipping the
 * first or last child. The values are therefore applied only when Loaded fires, and setting them
 * on something that is not a Panel does nothing.
 */
using System.Windows;
using System.Windows.Controls;

namespace IXVELIO.WPF.AttachedProperty
{
    public class AP_Panel
    {
        /// <summary>
        /// The default is an empty Thickness. The callback runs only when the effective value
        /// changes, so setting a zero margin never hooks Loaded.
        /// </summary>
        public static readonly DependencyProperty MarginProperty =
           DependencyProperty.RegisterAttached("Margin", typeof(Thickness), typeof(AP_Panel), new UIPropertyMetadata(new Thickness(), MarginChangedCallback));

        public static readonly DependencyProperty MarginExcludeLastItemProperty =
          DependencyProperty.RegisterAttached("MarginExcludeLastItem", typeof(Thickness), typeof(AP_Panel), new UIPropertyMetadata(new Thickness(), MarginExcludeLastItemChangedCallback));

        public static readonly DependencyProperty MarginExcludeFirstItemProperty =
          DependencyProperty.RegisterAttached("MarginExcludeFirstItem", typeof(Thickness), typeof(AP_Panel), new UIPropertyMetadata(new Thickness(), MarginExcludeFirstItemChangedCallback));

        /// <summary>
        /// Top is the default, so setting Top explicitly raises no callback and leaves the
        /// children's own alignment untouched.
        /// </summary>
        public static readonly DependencyProperty ChildrenVerticalAlignmentProperty =
          DependencyProperty.RegisterAttached("ChildrenVerticalAlignment", typeof(VerticalAlignment), typeof(AP_Panel), new UIPropertyMetadata(VerticalAlignment.Top, ChildrenVerticalAlignmentChangedCallback));


        /// <summary>
        /// Selects which end of Children ApplyMargin leaves alone.
        /// </summary>
        private enum ApplyMode
        {
            NORMAL = 0,
            SKIP_LAST = 1,
            SKIP_FIRST = 2,
        }

        /// <summary>
        /// With three children, NORMAL sets indices 0-2, SKIP_LAST sets 0-1 and SKIP_FIRST sets
        /// 1-2. With no children, SKIP_LAST makes forEnd -1 and the loop still runs zero times.
        /// Children that are not FrameworkElements are skipped.
        /// </summary>
        private static void ApplyMargin(Panel panel, Thickness margin, ApplyMode applyMode = ApplyMode.NORMAL)
        {
            var childCount = panel.Children.Count;
            var forStart = 0;
            var forEnd = childCount;
            if (applyMode == ApplyMode.SKIP_LAST)
                forEnd = childCount - 1;
            else if (applyMode == ApplyMode.SKIP_FIRST)
                forStart = 1;

            for (var i = forStart; i < forEnd; i++)
                if (panel.Children[i] is FrameworkElement)
                    (panel.Children[i] as FrameworkElement).Margin = margin;
        }

        public static Thickness GetMargin(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(MarginProperty);
        }

        public static void SetMargin(DependencyObject obj, Thickness value)
        {
            obj.SetValue(MarginProperty, value);
        }

        public static void MarginChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
            var panel_ = sender as Panel;
            if (panel_ == null) return;
            // Removing the handler before adding it keeps one subscription even when the property
            // changes several times, so the margin is applied once per Loaded.
            panel_.Loaded -= panel_Loaded_forMargin;
            panel_.Loaded += panel_Loaded_forMargin;
        }

        private static void panel_Loaded_forMargin(object sender, RoutedEventArgs e)
        {
            // The value is read at Loaded time, so the latest setting wins however many changes
            // came before.
            ApplyMargin(sender as Panel, GetMargin(sender as Panel));
        }

        public static Thickness GetMarginExcludeLastItem(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(MarginExcludeLastItemProperty);
        }

        public static void SetMarginExcludeLastItem(DependencyObject obj, Thickness value)
        {
            obj.SetValue(MarginExcludeLastItemProperty, value);
        }

        public static void MarginExcludeLastItemChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
            var panel_ = sender as Panel;
            if (panel_ == null) return;
            panel_.Loaded -= panel_Loaded_forMarginExcludeLastItem;
            panel_.Loaded += panel_Loaded_forMarginExcludeLastItem;
        }

        private static void panel_Loaded_forMarginExcludeLastItem(object sender, RoutedEventArgs e)
        {
            // All three margin properties write the children's same Margin property. If more than
            // one is set, the handler subscribed last overwrites the others on the children they
            // share.
            ApplyMargin(sender as Panel, GetMarginExcludeLastItem(sender as Panel), ApplyMode.SKIP_LAST);
        }

        public static Thickness GetMarginExcludeFirstItem(DependencyObject obj)
        {
            return (Thickness)obj.GetValue(MarginExcludeFirstItemProperty);
        }

        public static void SetMarginExcludeFirstItem(DependencyObject obj, Thickness value)
        {
            obj.SetValue(MarginExcludeFirstItemProperty, value);
        }

        public static void MarginExcludeFirstItemChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
            var panel_ = sender as Panel;
            if (panel_ == null) return;
            panel_.Loaded -= panel_Loaded_forMarginExcludeFirstItem;
            panel_.Loaded += panel_Loaded_forMarginExcludeFirstItem;
        }

        private static void panel_Loaded_forMarginExcludeFirstItem(object sender, RoutedEventArgs e)
        {
            ApplyMargin(sender as Panel, GetMarginExcludeFirstItem(sender as Panel), ApplyMode.SKIP_FIRST);
        }

        public static VerticalAlignment GetChildrenVerticalAlignment(DependencyObject obj)
        {
            return (VerticalAlignment)obj.GetValue(ChildrenVerticalAlignmentProperty);
        }

        public static void SetChildrenVerticalAlignment(DependencyObject obj, VerticalAlignment value)
        {
            obj.SetValue(ChildrenVerticalAlignmentProperty, value);
        }

        public static void ChildrenVerticalAlignmentChangedCallback(object sender, DependencyPropertyChangedEventArgs e)
        {
            var panel_ = sender as Panel;
            if (panel_ == null) return;
            panel_.Loaded -= panel_Loaded_forChildrenVerticalAlignment;
            panel_.Loaded += panel_Loaded_forChildrenVerticalAlignment;
        }

        private static void panel_Loaded_forChildrenVerticalAlignment(object sender, RoutedEventArgs e)
        {
            var panel = sender as Panel;
            foreach (var child in panel.Children)
            {
                var childAsFE = child as FrameworkElement;
                if (childAsFE == null)
                    continue;

                // Reads the attached value from the panel, not from the child, so every child gets
                // the same alignment.
                childAsFE.VerticalAlignment = GetChildrenVerticalAlignment(panel);
            }
        }
    }
}
