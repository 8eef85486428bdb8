/*
 * Code-behind for a WPF user control that only loads its XAML layout and exposes property-change
 * notification so that bindings can observe it.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace CommonControls.Controls.MainPlayer.Options.Pages
{
    /// <summary>
    /// Interaction logic for MXF.xaml
    /// </summary>
    public partial class MXF : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        #region INotifyPropertyChanged members

        [field: NonSerializedAttribute()]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the given property name; when no handler is attached, the
        /// call does nothing.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion

        public MXF()
        {
            InitializeComponent();
        }
    }
}
