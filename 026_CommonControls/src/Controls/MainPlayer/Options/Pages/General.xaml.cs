/*
 * Options page for general settings. It exposes fixed availability flags for the view to bind to.
 * It also provides a Browse command that opens a folder picker and writes the chosen temp folder
 * into the General settings object found in the clicked element's DataContext.
 */
using IXVELIO.DataTypeHandle;

namespace CommonControls.Controls.MainPlayer.Options.Pages
{
    /// <summary>
    /// Interaction logic for General.xaml
    /// </summary>
    public partial class General : System.Windows.Controls.UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Routed command whose display text comes from the Browse resource string; this page
        /// handles it through its own CommandBinding.
        /// </summary>
        public static readonly System.Windows.Input.RoutedUICommand TempFolderBrowse = new System.Windows.Input.RoutedUICommand(resources.Strings.Browse, nameof(TempFolderBrowse), typeof(Subtitle));


        public bool isAssetsErrorsLogToTimeline_Waveforms_Available { get { return true; } }
        public bool isAssetsErrorsLogToTimeline_Vectorscope_Available { get { return true; } }
        /// <summary>
        /// True if either flag is; with both fixed at true, it is always true.
        /// </summary>
        public bool isTimelineSectionAvailable { get { return isAssetsErrorsLogToTimeline_Waveforms_Available || isAssetsErrorsLogToTimeline_Vectorscope_Available; } }

        public bool isAnyScopeRelatedColorRangeSettingsAvailable { get { return true; } }


        // ##### Constructor & Destructor #####
        #region - Constructor & Destructor ----------------------------------------------------------------------------

        public General()
        {
            // Bound on the page itself, so the command raised from any element inside it routes up
            // to this handler.
            CommandBindings.Add(new System.Windows.Input.CommandBinding(TempFolderBrowse, TempFolderBrowse_Executed));

            InitializeComponent();
        }

        #endregion


        // ##### Command handlers #####
        #region - Command handlers -------------------------------------------------------------------------------------

        internal void TempFolderBrowse_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // The settings object comes from the DataContext of the element that raised the
            // command, so the Browse button must sit where a General instance is its data context.
            Code.MainPlayer.ApplicationSettings.AppSettings.General general = (e.OriginalSource as System.Windows.FrameworkElement).DataContext as Code.MainPlayer.ApplicationSettings.AppSettings.General;

            var dialog = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog() { IsFolderPicker = true };
            dialog.Title = resources.Strings.TempFolder_BrowseDialog_Description;
            // An empty or unset folder leaves the dialog at its default start location.
            if (!general.tempFolder.IsNullOrEmpty(true))
            {
                dialog.InitialDirectory = general.tempFolder;
            }

            if (dialog.ShowDialog() == Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
            {
                // A cancelled dialog leaves tempFolder as it was.
                general.tempFolder = dialog.FileName;
            }
        }

        #endregion


        // ##### INotifyPropertyChanged members #####
        #region - INotifyPropertyChanged members ----------------------------------------------------------------------

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
