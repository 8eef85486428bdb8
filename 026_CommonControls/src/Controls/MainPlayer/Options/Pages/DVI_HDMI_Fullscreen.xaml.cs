/*
 * Code-behind for the DVI/HDMI fullscreen options page. It only loads its XAML and offers the
 * standard PropertyChanged event, raised through OnPropertyChanged with the changed property's
 * name.
 */
namespace CommonControls.Controls.MainPlayer.Options.Pages
{
    /// <summary>
    /// Interaction logic for DVI_HDMI_Fullscreen.xaml
    /// </summary>
    public partial class DVI_HDMI_Fullscreen : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        public DVI_HDMI_Fullscreen()
        {
            InitializeComponent();
        }

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The null-conditional call skips raising when no handler is attached.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
