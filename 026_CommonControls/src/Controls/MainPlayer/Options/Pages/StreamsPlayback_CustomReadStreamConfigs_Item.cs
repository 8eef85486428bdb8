/*
 * Edits a single read stream configuration inside a modal dialog opened by the config list
 * control, in either Add or Edit mode. The caller supplies the full collection and, when editing,
 * the original entry; the editor binds to ReadStreamConfig and changes it directly. Browse fills
 * the command executable from a file picker. OK trims and validates the name, executable and
 * arguments, then checks for the required quoted macros and for a case-insensitive duplicate name.
 * Only after all of these pass does it set the window's DialogResult to true and close the window;
 * a failed check leaves the dialog open.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using IXVELIO;
using IXVELIO.Object;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF;
using IXVELIO.WPF.Commands;
using CommonControls.resources;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings;

namespace CommonControls.Controls.MainPlayer.Options.Pages
{
    public partial class StreamsPlayback_CustomReadStreamConfigs_Item : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Chooses the title used in warning boxes and whether the constructor starts from a fresh
        /// config.
        /// </summary>
        public enum DataMode
        {
            Add   = 0,
            Edit  = 1
        }

        //=================================
        // 'INotifyPropertyChanged' related
        //=================================
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The whole config list, read only by the duplicate-name check in OK_Executed.
        /// </summary>
        public ExObservableCollection<AppSettings.StreamsPlayback.ReadStreamConfig> ReadStreamConfigs
        {
            get
            {
                return _ReadStreamConfigs;
            }
            set
            {
                if (Equals(_ReadStreamConfigs, value)) return;

                _ReadStreamConfigs = value;
                OnPropertyChanged(nameof(ReadStreamConfigs));
            }
        }
        private ExObservableCollection<AppSettings.StreamsPlayback.ReadStreamConfig> _ReadStreamConfigs;

        /// <summary>
        /// The config being edited. In Edit mode the caller replaces it with a clone, and OK trims
        /// its string fields in place.
        /// </summary>
        public AppSettings.StreamsPlayback.ReadStreamConfig ReadStreamConfig
        {
            get
            {
                return _ReadStreamConfig;
            }
            set
            {
                if (Equals(_ReadStreamConfig, value)) return;

                _ReadStreamConfig = value;
                OnPropertyChanged(nameof(ReadStreamConfig));
            }
        }
        private AppSettings.StreamsPlayback.ReadStreamConfig _ReadStreamConfig = new AppSettings.StreamsPlayback.ReadStreamConfig();

        /// <summary>
        /// The entry in ReadStreamConfigs that is being edited, left out of the duplicate-name
        /// check. It stays null in Add mode, so every entry is compared.
        /// </summary>
        public AppSettings.StreamsPlayback.ReadStreamConfig ReadStreamConfig_OriginSource
        {
            get
            {
                return _ReadStreamConfig_OriginSource;
            }
            set
            {
                if (Equals(_ReadStreamConfig_OriginSource, value)) return;

                _ReadStreamConfig_OriginSource = value;
                OnPropertyChanged(nameof(ReadStreamConfig_OriginSource));
            }
        }
        private AppSettings.StreamsPlayback.ReadStreamConfig _ReadStreamConfig_OriginSource;

        public DataMode Mode
        {
            get
            {
                return _Mode;
            }
            set
            {
                if (_Mode == value) return;

                _Mode = value;
                OnPropertyChanged(nameof(Mode));
            }
        }
        private DataMode _Mode;
        //=================================

        public StreamsPlayback_CustomReadStreamConfigs_Item(DataMode inMode)
        {
            // Mode is set before InitializeComponent. The caller's object initializer assigns the
            // other properties only after this constructor returns, so their setters raise
            // PropertyChanged for the bindings.
            Mode = inMode;

            if (Mode == DataMode.Add)
            {
                ReadStreamConfig = new AppSettings.StreamsPlayback.ReadStreamConfig();
            }

            // OK and Browse have no CanExecute handler, so both are always enabled.
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.OK, OK_Executed));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Browse, Browse_Executed));

            InitializeComponent();
        }

        private void Browse_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var openFileDialog = new Microsoft.Win32.OpenFileDialog();

            // CommandExe changes only when the picker returns true; the chosen path is trimmed
            // later by OK.
            if (openFileDialog.ShowDialogWithoutException().GetValueOrDefault())
            {
                ReadStreamConfig.CommandExe = openFileDialog.FileName;
            }
        }

        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var parentWindow = Window.GetWindow(this);
            // Without a hosting window there is nothing to close, so OK does nothing.
            if (parentWindow == null) return;

            var windowTitle = (Mode == DataMode.Add) ? Strings.StreamsPlayback_ReadStreamConfig_Add_WindowTitle : Strings.StreamsPlayback_ReadStreamConfig_Edit_WindowTitle;

            //===================
            // Validate name
            //===================
            if (ReadStreamConfig.Name != null) { ReadStreamConfig.Name = ReadStreamConfig.Name.Trim(); }

            // Trimming first means a name of only spaces reaches this check as an empty string.
            // Every failed check below warns only in GUI mode and returns without setting
            // DialogResult, so the dialog stays open for correction.
            if (ReadStreamConfig.Name.IsNullOrEmpty())
            {
                if (AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(parentWindow, Strings.StreamsPlayback_ReadStreamConfig_PleaseEnterName, windowTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                return;
            }

            //==============================
            // Validate command command exe
            //==============================
            if (ReadStreamConfig.CommandExe != null) { ReadStreamConfig.CommandExe = ReadStreamConfig.CommandExe.Trim(); }

            if (ReadStreamConfig.CommandExe.IsNullOrEmpty())
            {
                if (AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(parentWindow, Strings.StreamsPlayback_ReadStreamConfig_PleaseEnterCommandExe, windowTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                return;
            }

            //==============================
            // Validate command arguments
            //==============================
            if (ReadStreamConfig.CommandArguments != null) { ReadStreamConfig.CommandArguments = ReadStreamConfig.CommandArguments.Trim(); }
            var commandArguments = ReadStreamConfig.CommandArguments;

            if (commandArguments.IsNullOrEmpty())
            {
                if (AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(parentWindow, Strings.StreamsPlayback_ReadStreamConfig_PleaseEnterCommandArguments, windowTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                return;
            }

            // Both macros must appear with their surrounding double quotes. For example, -i
            // "%input_url%" -o "%output_file%" passes, while -i %input_url% -o "%output_file%"
            // fails because the first macro is unquoted.
            if ((!commandArguments.Contains(@"""%input_url%""")) || (!commandArguments.Contains(@"""%output_file%""")))
            {
                if (AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(parentWindow, Strings.StreamsPlayback_ReadStreamConfig_CommandArgumentsMissingRequiredMacros, windowTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                return;
            }

            //==========================
            // Validate duplicate name
            //==========================
            if (ReadStreamConfigs.Any(c => (c != ReadStreamConfig_OriginSource) && (string.Equals(c.Name, ReadStreamConfig.Name, StringComparison.OrdinalIgnoreCase))))
            {
                // Reached when another entry has the same name, ignoring case. With an existing
                // "Night", entering "night" is rejected, while editing "Night" itself and keeping
                // its name passes because its origin source is skipped.
                if (AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(parentWindow, Strings.StreamsPlayback_ReadStreamConfig_SameNameExists, windowTitle, MessageBoxButton.OK, MessageBoxImage.Warning);
                }

                return;
            }
            //==========================
            //--------------------------

            parentWindow.DialogResult = true; // Set operation mode to OK, done!
            // A true DialogResult makes the caller's ShowDialog return true, and that is what
            // commits the edit or addition to the list.
            parentWindow.Close();
        }
    }
}
