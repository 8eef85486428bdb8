/*
 * Code-behind that only constructs the page from XAML and lets callers raise PropertyChanged for a
 * named property, doing nothing when no listener is attached.
 */
using System.ComponentModel;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.Options.Pages
{
    public partial class TachyonWormhole : UserControl, INotifyPropertyChanged
    {
        public TachyonWormhole()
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
