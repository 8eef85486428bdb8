using System;
using System.Collections.Generic;
using System.Windows;

namespace IXVELIO.WPF.PropertyValueChangedMonitor
{
    /// <summary>
    /// Watches values through bindings: each registered name gets a dependency property on the
    /// monitor, the caller binds it to the value to watch, and every change of the bound value
    /// raises PropertyValueChanged with that name. Create it on the thread of the bound sources.
    /// </summary>
    public class PropertyValueChangedMonitor<T> : DependencyObject
    {
        public class PropertyValueChangedEventArgs : EventArgs
        {
            public PropertyValueChangedEventArgs(T propertyName, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
            {
                PropertyName = propertyName;
                DependencyPropertyChangedEventArgs = dependencyPropertyChangedEventArgs;
            }

            public T PropertyName { get; private set; }

            public DependencyPropertyChangedEventArgs DependencyPropertyChangedEventArgs { get; private set; }
        }

        public event EventHandler<PropertyValueChangedEventArgs> PropertyValueChanged;

        /// <summary>
        /// Dependency properties are registered once per name and value type and shared by every
        /// monitor of T, since a property name can be registered only once on an owner type.
        /// </summary>
        private static readonly Dictionary<string, DependencyProperty> registeredProperties = new Dictionary<string, DependencyProperty>();
        private static readonly Dictionary<DependencyProperty, T> propertyNames = new Dictionary<DependencyProperty, T>();
        private static readonly object registerLock = new object();

        /// <summary>
        /// Registers the name with the type of the watched value and calls bind with the new
        /// property and this monitor, to set the binding.
        /// </summary>
        public DependencyProperty RegisterProperty(T propertyName, Type propertyType, Action<DependencyProperty, PropertyValueChangedMonitor<T>> bind)
        {
            DependencyProperty dp;
            string key = propertyName + "_" + propertyType.FullName;
            lock (registerLock)
            {
                if (!registeredProperties.TryGetValue(key, out dp))
                {
                    dp = DependencyProperty.Register(
                        "Monitor_" + registeredProperties.Count + "_" + propertyName,
                        propertyType,
                        typeof(PropertyValueChangedMonitor<T>),
                        new PropertyMetadata(propertyType.IsValueType ? Activator.CreateInstance(propertyType) : null, OnMonitoredPropertyChanged));
                    registeredProperties.Add(key, dp);
                    propertyNames.Add(dp, propertyName);
                }
            }

            bind?.Invoke(dp, this);
            return dp;
        }

        private static void OnMonitoredPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is PropertyValueChangedMonitor<T> monitor && propertyNames.TryGetValue(e.Property, out T name))
            {
                monitor.PropertyValueChanged?.Invoke(monitor, new PropertyValueChangedEventArgs(name, e));
            }
        }
    }
}
