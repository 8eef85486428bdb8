/*
 * Code-behind for a user control that loads its XAML in the constructor and implements
 * INotifyPropertyChanged, where OnPropertyChanged raises PropertyChanged with the given name
 * whenever at least one handler is attached.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.ComponentModel;
using IXVELIO.WPF.Commands;

namespace IrisWebServerConfigManager.Controls.Options.Pages
{
    public partial class General : UserControl, INotifyPropertyChanged
    {
        #region Methods
        public General()
        {
            InitializeComponent();
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        #endregion
    }
}
