using System;
using System.ComponentModel;
using System.Windows;

namespace IXVELIO.DataTypeHandle
{
    public static class DependencyObjectExtensions
    {
        /// <summary>
        /// Calls handler whenever the value of property on obj changes, however it is set.
        /// </summary>
        public static void AddValueChanged(this DependencyObject obj, DependencyProperty property, EventHandler handler)
        {
            DependencyPropertyDescriptor.FromProperty(property, obj.GetType())?.AddValueChanged(obj, handler);
        }

        public static void RemoveValueChanged(this DependencyObject obj, DependencyProperty property, EventHandler handler)
        {
            DependencyPropertyDescriptor.FromProperty(property, obj.GetType())?.RemoveValueChanged(obj, handler);
        }
    }
}
