using System.Reflection;
using System.Windows;

namespace IXVELIO.WPF.Controls
{
    /// <summary>
    /// Helpers for controls that take their style by resource reference.
    /// </summary>
    public static class ControlHelper
    {
        private static readonly PropertyInfo defaultStyleKeyPropertyInfo = typeof(FrameworkElement).GetProperty("DefaultStyleKey", BindingFlags.Instance | BindingFlags.NonPublic);

        /// <summary>
        /// The element's DefaultStyleKey: the type whose style a derived control that does not
        /// override the key (a ListBox subclass, a Window subclass) should take. Falls back to the
        /// element's own type.
        /// </summary>
        public static object GetDefaultStyleKey(FrameworkElement element)
        {
            return defaultStyleKeyPropertyInfo?.GetValue(element, null) ?? element.GetType();
        }
    }
}
