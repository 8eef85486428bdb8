using System;
using System.Windows;
using System.Windows.Controls;

using IXVELIO.WPF.Transversing;

namespace IXVELIO.WPF.AttachedProperty
{
    /// <summary>
    /// TextBox拓展属性
    /// </summary>
    public class AP_TextBox
    {
        /// <summary>
        /// 类型"Thickness?",调整TextBox的TextBoxView的Margin。
        /// </summary>
        public static readonly DependencyProperty TextBoxViewMarginProperty =
            DependencyProperty.RegisterAttached(
                "TextBoxViewMargin",
                typeof(Thickness?),
                typeof(AP_TextBox),
                new PropertyMetadata(null, OnTextBoxViewMarginChanged));

        public static void SetTextBoxViewMargin(TextBox element, Thickness? value)
        {
            element.SetValue(TextBoxViewMarginProperty, value);
        }

        [AttachedPropertyBrowsableForType(typeof(TextBox))]
        [AttachedPropertyBrowsableForChildren(IncludeDescendants = false)]
        public static Thickness? GetTextBoxViewMargin(TextBox element)
        {
            return (Thickness?)element.GetValue(TextBoxViewMarginProperty);
        }

        private static void OnTextBoxViewMarginChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Throws if the property is set on anything other than a TextBox.
            OnTextBoxViewMarginChanged(
                (TextBox)d,
                e.NewValue as Thickness?);
        }

        private static void OnTextBoxViewMarginChanged(
            TextBox textBox, Thickness? margin)
        {
            // Before load the template parts do not exist yet, so the change is retried when the
            // Loaded event fires, with the value captured now. If the value is set again before load, each
            // retry runs in order and the last one wins.
            if (!textBox.IsLoaded)
            {
                RoutedEventHandler handler = null;
                handler = (s, args) =>
                {
                    textBox.Loaded -= handler;
                    OnTextBoxViewMarginChanged(textBox, margin);
                };
                textBox.Loaded += handler;
                return;
            }

            // The element is matched by type name because TextBoxView is not a public type. If
            // none is found, nothing changes.
            DependencyObject scrollContentPresenter = textBox.FindVisualChild<DependencyObject>
                (x => x.GetType().Name == "TextBoxView");

            if (!margin.HasValue)
            {
                // Null clears the local Margin, so the template's own value applies again.
                if (scrollContentPresenter != null)
                {
                    scrollContentPresenter.ClearValue(FrameworkElement.MarginProperty);
                }
                return;
            }

            scrollContentPresenter?.SetValue(FrameworkElement.MarginProperty, margin);
        }
    }
}
