/*
 * User control for entering a network stream URL inside a dialog window. The constructor picks or
 * creates the AssetPackage that the URL binds into, then wires the OK and Cancel commands. OK
 * validates the trimmed URL and only then sets the host window's DialogResult to true; Cancel sets
 * it to false. The assetPackage property raises PropertyChanged, so bindings follow a replaced
 * package.
 */
using IXVELIO.DataTypeHandle;

namespace CommonControls.Controls.MainPlayer.OpenNetworkStream
{
    /// <summary>
    /// Interaction logic for OpenNetworkStream.xaml
    /// </summary>
    public partial class OpenNetworkStream : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged
    {

        #region - INotifyPropertyChanged Member -----------------------------------------------------------------------

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion


        #region - Public Properties -----------------------------------------------------------------------------------

        private Code.MainPlayer.Data.AssetPackage _assetPackage;
        public Code.MainPlayer.Data.AssetPackage assetPackage
        {
            get { return _assetPackage; }
            set
            {
                // Assigning an equal package returns early, so no PropertyChanged is raised and
                // nothing rebinds.
                if (object.Equals(_assetPackage, value))
                {
                    return;
                }
                _assetPackage = value;
                OnPropertyChanged("assetPackage");
            }
        }

        #endregion


        public OpenNetworkStream(Code.MainPlayer.Data.AssetPackage inEditAssetPackage = null)
        {
            if (inEditAssetPackage != null)
            {
                // An existing package is kept for editing only when it is already a network
                // stream; any other package is replaced by a fresh one and left untouched.
                if (inEditAssetPackage.isNetworkStream)
                {
                    assetPackage = inEditAssetPackage;
                }
                else
                {
                    assetPackage = Code.MainPlayer.Data.AssetPackage.GetNewAssetPackageFromNetworkStream();
                }
            }
            else
            {
                // With no package given, the new one is pre-filled with the last URL saved in the
                // dialog state.
                assetPackage = Code.MainPlayer.Data.AssetPackage.GetNewAssetPackageFromNetworkStream();

                var ss = Code.MainPlayer.ApplicationSettings.StateSettingsManager.Instance.data;
                assetPackage.networkStream.Url = ss.dialogPaths.networkStreamUrl;
            }


            // Runs after assetPackage is set, so the first binding pass resolves against the
            // chosen package.
            InitializeComponent();


            // #1. Binding Commands        
            CommandBindings.Add(new System.Windows.Input.CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
            CommandBindings.Add(new System.Windows.Input.CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.Cancel, Cancel_Executed));
        }


        #region - Event Handler ---------------------------------------------------------------------------------------

        void OK_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            System.Windows.Window window = System.Windows.Window.GetWindow(this);
            // Without a host window there is no DialogResult to set, so the command does nothing.
            if (window == null)
            {
                return;
            }

            string url = assetPackage?.networkStream?.Url;
            if (url != null)
            {
                // Trimming makes a URL of only spaces count as empty and keeps surrounding spaces
                // out of the format check; the trimmed text is validated but not written back to
                // the package.
                url = url.Trim();
            }

            if (url.IsNullOrEmpty(true))
            {
                System.Windows.MessageBox.Show(window, "Please enter a network stream URL.", resources.Strings.OpenNetworkStream);
                return;
            }
            else if (!Code.MainPlayer.Data.AXPlayerController.IsPossibleNetworkStreamPath(url))
            {
                System.Windows.MessageBox.Show(window, "Please enter a valid network stream URL.", resources.Strings.OpenNetworkStream);
                return;
            }

            window.DialogResult = true;
        }

        void OK_CanExecute(object sender, System.Windows.Input.CanExecuteRoutedEventArgs e)
        {
            // OK is enabled as soon as the bound URL passes the library's non-empty check; the
            // full format validation happens only in OK_Executed.
            bool canExecute = !assetPackage.networkStream.Url.IsNullOrEmpty(true);
            e.CanExecute = canExecute;
        }

        void Cancel_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            System.Windows.Window.GetWindow(this).DialogResult = false;
        }

        #endregion
    }
}
