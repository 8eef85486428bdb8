/*
 * Declares an attached nullable ComboBoxMode property whose only enum value is ReadOnly. No change
 * callback is registered, so setting it just stores the value for other code to read.
 */
using System.Windows;
using System.Windows.Controls.Primitives;

namespace IXVELIO.WPF.AttachedProperty
{
    public class AP_ButtonBase
    {
        public enum ComboBoxMode
        {
            ReadOnly
        }

        /// <summary>
        /// The default is null, meaning that no mode is set.
        /// </summary>
        public static readonly DependencyProperty ComboBoxModeProperty =
     DependencyProperty.RegisterAttached("ComboBoxMode", typeof(ComboBoxMode?), typeof(AP_ButtonBase), new FrameworkPropertyMetadata((PropertyChangedCallback)null));

        public static void SetComboBoxMode(DependencyObject element, ComboBoxMode? value)
        {
            element.SetValue(ComboBoxModeProperty, value);
        }

        public static ComboBoxMode? GetComboBoxMode(DependencyObject element)
        {
            return (ComboBoxMode?)element.GetValue(ComboBoxModeProperty);
        }
    }
}
