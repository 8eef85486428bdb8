/*
 * Code-behind for the DCP options page. It only loads its XAML and exposes a PropertyChanged event
 * with a virtual OnPropertyChanged helper for raising it.
 */
namespace CommonControls.Controls.MainPlayer.Options.Pages
{
    /// <summary>
    /// Interaction logic for DCP.xaml
    /// </summary>
    public partial class DCP : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        // ##### Constructor & Destructor #####
        #region - Constructor & Destructor ----------------------------------------------------------------------------

        public DCP()
        {
            InitializeComponent();
        }

        #endregion


        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual so a derived page can add to or replace the notification.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
