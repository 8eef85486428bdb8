/*
 * Options page code-behind that only loads its XAML content and raises PropertyChanged for the
 * name passed to OnPropertyChanged, skipping the call when nothing is subscribed.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.Options.Pages
{
    public partial class AssetsSearchPaths : UserControl, INotifyPropertyChanged
    {
        public AssetsSearchPaths()
        {
            InitializeComponent();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
