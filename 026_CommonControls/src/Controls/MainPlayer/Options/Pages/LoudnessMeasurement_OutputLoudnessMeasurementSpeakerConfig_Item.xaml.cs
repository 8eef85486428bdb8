/*
 * Serves as the content of the modal Add/Edit dialog for one loudness measurement config. The host
 * sets ForAudioInput and the full config list in both modes; in Edit mode it also sets the
 * original item and a clone to edit. The OK command trims the name, then rejects an empty name or
 * one matching another list item without regard to case. It returns true through the window's
 * DialogResult only when both checks pass. The host then reads OutputLoudnessMeasurementConfig
 * back and inserts it.
 */
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.WPF.Windows.RWindow;
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer;

namespace CommonControls.Controls.MainPlayer.Options.Pages
{
    /// <summary>
    /// Interaction logic for LoudnessMeasurement_OutputLoudnessMeasurementSpeakerConfigs_Item.xaml
    /// </summary>
    public partial class LoudnessMeasurement_OutputLoudnessMeasurementSpeakerConfigs_Item : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Only Add changes constructor behaviour; Edit relies on the host to supply the config.
        /// </summary>
        public enum DataMode
        {
            Add,
            Edit
        }

        #region Variable

        bool forAudioInput = default;
        public bool ForAudioInput
        {
            get { return forAudioInput; }
            set
            {
                if (forAudioInput == value) return;

                forAudioInput = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Read only by the duplicate-name check; this control never changes the list.
        /// </summary>
        ExObservableCollection<AppSettings.LoudnessMonitor.OutputLoudnessMeasurementConfig> outputLoudnessMeasurementConfigs = default;
        public ExObservableCollection<AppSettings.LoudnessMonitor.OutputLoudnessMeasurementConfig> OutputLoudnessMeasurementConfigs
        {
            get { return outputLoudnessMeasurementConfigs; }
            set
            {
                if (object.Equals(outputLoudnessMeasurementConfigs, value)) return;

                outputLoudnessMeasurementConfigs = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The working config that OK validates and the host reads back after the dialog closes.
        /// </summary>
        AppSettings.LoudnessMonitor.OutputLoudnessMeasurementConfig outputLoudnessMeasurementConfig = new AppSettings.LoudnessMonitor.OutputLoudnessMeasurementConfig();
        public AppSettings.LoudnessMonitor.OutputLoudnessMeasurementConfig OutputLoudnessMeasurementConfig
        {
            get { return outputLoudnessMeasurementConfig; }
            set
            {
                if (object.Equals(outputLoudnessMeasurementConfig, value)) return;

                outputLoudnessMeasurementConfig = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The list item being edited, skipped by the duplicate check so an unchanged name is
        /// accepted. It stays null in Add mode, so every list item is compared.
        /// </summary>
        AppSettings.LoudnessMonitor.OutputLoudnessMeasurementConfig outputLoudnessMeasurementConfig_OriginSource = default;
        public AppSettings.LoudnessMonitor.OutputLoudnessMeasurementConfig OutputLoudnessMeasurementConfig_OriginSource
        {
            get { return outputLoudnessMeasurementConfig_OriginSource; }
            set
            {
                if (object.Equals(outputLoudnessMeasurementConfig_OriginSource, value)) return;

                outputLoudnessMeasurementConfig_OriginSource = value;
                OnPropertyChanged();
            }
        }

        DataMode mode = default;
        public DataMode Mode
        {
            get { return mode; }
            set
            {
                if (mode == value) return;

                mode = value;
                OnPropertyChanged();
            }
        }

        #endregion

        public LoudnessMeasurement_OutputLoudnessMeasurementSpeakerConfigs_Item(DataMode inMode)
        {
            Mode = inMode;

            // In Edit mode the host's object initializer runs after this constructor and puts its
            // clone here.
            if (Mode == DataMode.Add) OutputLoudnessMeasurementConfig = new AppSettings.LoudnessMonitor.OutputLoudnessMeasurementConfig();

            this.CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.OK, OK_Executed));

            InitializeComponent();
        }

        #region Function
        #region Command

        void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Without a hosting window there is nothing to close or report to, so OK does nothing.
            var window = Window.GetWindow(this);
            if (window == null) return;

            var ownerCaption = ForAudioInput ? CommonControls.resources.Strings.InputLoudnessMeasurementConfig_WindowTitle : CommonControls.resources.Strings.OutputLoudnessMeasurementConfig_WindowTitle;

            //Check Name
            if (OutputLoudnessMeasurementConfig.Name != null) OutputLoudnessMeasurementConfig.Name = OutputLoudnessMeasurementConfig.Name.Trim();
            // Trimming ran first, so a name of only spaces reaches this check as an empty string.
            if (OutputLoudnessMeasurementConfig.Name.IsNullOrEmpty())
            {
                // The message box appears only when the controller reports GUI mode. Either way
                // the dialog stays open with no DialogResult.
                if (AXPlayerController.Instance(null, false).isGUIMode()) MessageBox.Show(window, CommonControls.resources.Strings.OutputLoudnessMeasurementConfig_PleaseEnterName, ownerCaption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }
            // Ordinal, case-insensitive comparison: with "Main" in the list, adding "main" is
            // rejected, while editing "Main" and keeping the name passes because the original is
            // skipped.
            if (OutputLoudnessMeasurementConfigs.Any(c => c != OutputLoudnessMeasurementConfig_OriginSource && string.Equals(c.Name, OutputLoudnessMeasurementConfig.Name, StringComparison.OrdinalIgnoreCase)))
            {
                if (AXPlayerController.Instance(null, false).isGUIMode()) MessageBox.Show(window, CommonControls.resources.Strings.OutputLoudnessMeasurementConfig_SameNameExists, ownerCaption, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Setting DialogResult to true makes the host's ShowDialog return true, which is what
            // triggers its add or replace.
            window.DialogResult = true;
            window.Close();
        }

        #endregion
        #region Interface Implementation

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName lets each property setter raise the event with its own name.
        /// </summary>
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        #endregion
        #endregion
        #endregion
    }
}
