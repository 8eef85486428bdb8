/*
 * Options page code-behind that builds its XAML content in the constructor and raises
 * PropertyChanged with the supplied name; the class holds no state and handles no events of its
 * own.
 */
using CommonControls.Code;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings;

namespace CommonControls.Controls.MainPlayer.Options.Pages
{
    public partial class HDR : UserControl, INotifyPropertyChanged
    {
        public HDR()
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
