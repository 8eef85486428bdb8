/*
 * A window that opens centred on screen, takes its style from the resource keyed by its own type,
 * and uses itself as DataContext so that style can bind to its members.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace CommonControls.Controls.LoadingWindow
{
    public class LoadingWindow : Window, INotifyPropertyChanged
    {
        static LoadingWindow()
        {
        }

        public LoadingWindow()
        {
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            // A resource reference, unlike a one-time lookup, keeps the Style in step if the keyed
            // resource is replaced later.
            this.SetResourceReference(StyleProperty, typeof(LoadingWindow));

            this.DataContext = this;
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Copying the event to a local before the null check means a handler removed between the
        /// check and the call is still safe to invoke.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
