/*
 * Turns a plain string into TextBlock inlines. Setting TextWithNavigation passes the text and the
 * block to the NavigationHelper singleton. The helper returns inline elements with hyperlinks
 * attached, and these replace the block's current inlines. Non-TextBlock targets are ignored.
 */
using IXVELIO.ProgramPattern;
using IXVELIO.WPF.Naviation;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IXVELIO.WPF.AttachedProperty
{
    public static class AP_TextBlock
    {
        public static readonly DependencyProperty TextWithNavigationProperty = DependencyProperty.RegisterAttached(
            "TextWithNavigation",
            typeof(string),
            typeof(AP_TextBlock),
            new PropertyMetadata(null, OnTextWithNavigationChanged));

        public static string GetTextWithNavigation(DependencyObject d) =>
            d.GetValue(TextWithNavigationProperty) as string;

        public static void SetTextWithNavigation(DependencyObject d, string value) =>
            d.SetValue(TextWithNavigationProperty, value);

        private static void OnTextWithNavigationChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if(!(d is TextBlock textBlock))
            {
                return;
            }

            // A null value empties the block without calling the helper.
            if(e.NewValue == null)
            {
                textBlock.Inlines.Clear();
                return;
            }

            var runs = Singleton<NavigationHelper>.Instance.AutoAttachHyperlink(textBlock, e.NewValue.ToString(), null);
            // Clearing happens only after the helper returns. The old inlines are then replaced
            // wholesale rather than appended to.
            textBlock.Inlines.Clear();
            textBlock.Inlines.AddRange(runs);
        }
    }
}
