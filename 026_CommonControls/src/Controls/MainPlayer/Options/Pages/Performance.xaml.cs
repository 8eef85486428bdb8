/*
 * Code-behind for the performance options page. It loads its XAML and implements
 * INotifyPropertyChanged through a virtual OnPropertyChanged helper, with no settings logic of its
 * own.
 */
namespace CommonControls.Controls.MainPlayer.Options.Pages
{
    /// <summary>
    /// Interaction logic for Performance.xaml
    /// </summary>
    public partial class Performance : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        // ##### Constructor & Destructor #####
        #region - Constructor & Destructor ----------------------------------------------------------------------------

        public Performance()
        {
            InitializeComponent();
        }

        #endregion


        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name and does nothing when no handler is attached.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
