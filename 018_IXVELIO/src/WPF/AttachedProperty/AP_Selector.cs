/*
 * Attached ItemsSource for any Selector that forwards its value to Selector.ItemsSource while
 * shielding a binding on SelectedValue. If SelectedValue is bound, the binding is swapped for a
 * placeholder before ItemsSource changes and put back afterwards. This way the selection change
 * caused by the new items does not reach the original binding's source.
 */
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
namespace IXVELIO.WPF.AttachedProperty
{
    /// <summary>
    /// Selector的所有子类拓展属性
    /// </summary>
    public class AP_Selector
    {
        // Using a DependencyProperty as the backing store for ItemsSource.  This enables animation, styling, binding, etc...
        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.RegisterAttached(
                "ItemsSource",
                typeof(IEnumerable),
                typeof(AP_Selector),
                new PropertyMetadata(null, ItemsSourcePropertyChanged));

        public static void SetItemsSource(UIElement element, IEnumerable value)
        {
            element.SetValue(ItemsSourceProperty, value);
        }

        public static IEnumerable GetItemsSource(UIElement element)
        {
            return (IEnumerable)element.GetValue(ItemsSourceProperty);
        }

        private static void ItemsSourcePropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            // Anything that is not a Selector is ignored.
            Selector selector = element as Selector;
            if (selector == null)
            {
                return;
            }
          
            // 用来解决更换ItemsSource时SelectedValue的绑定被重置的问题
            // 一般情况下都不会使用该attach property SelectedValue和Selector里面的SelectedValue冲突就会报错
            BindingBase selectedValueBindingBase = BindingOperations.GetBindingBase(selector, Selector.SelectedValueProperty);
            try
            {
                if (selectedValueBindingBase != null)
                {
                    // A OneWay binding with no path stands in, so no value flows back to a source
                    // while ItemsSource is replaced.
                    Binding newSelectedValueBinding = new Binding { Mode = BindingMode.OneWay };
                    BindingOperations.SetBinding(selector, Selector.SelectedValueProperty, newSelectedValueBinding);
                }
                // Null, or a value that is not an IEnumerable, clears ItemsSource.
                selector.ItemsSource = e.NewValue as IEnumerable;
            }
            finally
            {
                if (selectedValueBindingBase != null)
                {
                    // This runs in finally, so the original binding is restored even if assigning
                    // ItemsSource throws. Setting it again makes it read its source and reapply
                    // the selected value against the new items.
                    BindingOperations.SetBinding(selector, Selector.SelectedValueProperty, selectedValueBindingBase);
                }
            }
        }
    }
}
