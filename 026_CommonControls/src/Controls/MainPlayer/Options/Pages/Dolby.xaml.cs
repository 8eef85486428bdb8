/*
 * Code-behind for a Dolby options page. It only loads its XAML in the constructor and offers
 * OnPropertyChanged for raising PropertyChanged; no property of this class calls it.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.Options.Pages
{
    /// <summary>
    /// Dolby.xaml 的互動邏輯
    /// </summary>
    public partial class Dolby : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public Dolby() => InitializeComponent();

        public virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged == null)
                return;
            this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
