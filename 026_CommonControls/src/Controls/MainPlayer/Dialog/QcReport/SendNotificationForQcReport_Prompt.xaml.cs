using CommonControls.Code.MainPlayer.AnnotationProject;
using IXVELIO;
using IXVELIO.WPF.Windows;
using IXVELIO.WPF.Windows.RWindow;
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.Dialog.QcReport
{
    public partial class SendNotificationForQcReport_Prompt : RWindow, INotifyPropertyChanged
    {
        #region Variables

        AnnotationProjectManager _apm;
        /// <summary>
        /// apm must be set before Generate runs, because Generate_Executed reads
        /// apm.qcReportManager without a null check.
        /// </summary>
        public AnnotationProjectManager apm { get => _apm; set { if (Object.Equals(_apm, value)) return; _apm = value; OnPropertyChanged("apm"); } }

        // Callback
        Action _callback_Generate;
        /// <summary>
        /// Callbacks are optional; each is invoked only after the prompt has closed.
        /// </summary>
        public Action Callback_Generate { get => _callback_Generate; set { if (Object.Equals(_callback_Generate, value)) return; _callback_Generate = value; OnPropertyChanged("Callback_Generate"); } }
        Action _callback_GenerateWithoutLoudness;
        public Action Callback_GenerateWithoutLoudness { get => _callback_GenerateWithoutLoudness; set { if (Object.Equals(_callback_GenerateWithoutLoudness, value)) return; _callback_GenerateWithoutLoudness = value; OnPropertyChanged("Callback_GenerateWithoutLoudness"); } }
        Action _callback_Cancel;
        public Action Callback_Cancel { get => _callback_Cancel; set { if (Object.Equals(_callback_Cancel, value)) return; _callback_Cancel = value; OnPropertyChanged("Callback_Cancel"); } }
        #endregion

        #region Classes

        public class Commands
        {
            //Static RoutedUICommand Variables
            public static readonly RoutedUICommand Generate = new RoutedUICommand("Generate", "Generate", typeof(SendNotificationForQcReport_Prompt.Commands));
            public static readonly RoutedUICommand GenerateWithoutLoudness = new RoutedUICommand("GenerateWithoutLoudness", "GenerateWithoutLoudness", typeof(SendNotificationForQcReport_Prompt.Commands));
            public static readonly RoutedUICommand StartLoudnessMeasurement = new RoutedUICommand("StartLoudnessMeasurement", "StartLoudnessMeasurement", typeof(SendNotificationForQcReport_Prompt.Commands));
        }
        #endregion

        #region Constructor

        /// <summary>
        /// Command bindings are added before InitializeComponent so the commands the XAML uses
        /// already have handlers when the controls are built.
        /// </summary>
        public SendNotificationForQcReport_Prompt()
        {
            // Adding CommandBindings StaticCommands
            // Adding CommandBindings for the PromptBox (These commands can also be bounded from the parentWindow in which this UC is held) - Generate
            this.CommandBindings.Add(new CommandBinding(SendNotificationForQcReport_Prompt.Commands.Generate, new ExecutedRoutedEventHandler(Generate_Executed)));
            // Adding CommandBindings for the PromptBox (These commands can also be bounded from the parentWindow in which this UC is held) - GenerateWithoutLoudness
            this.CommandBindings.Add(new CommandBinding(SendNotificationForQcReport_Prompt.Commands.GenerateWithoutLoudness, new ExecutedRoutedEventHandler(GenerateWithoutLoudness_Executed)));
            // Adding CommandBindings for the PromptBox (These commands can also be bounded from the parentWindow in which this UC is held) - StartLoudnessMeasurement
            this.CommandBindings.Add(new CommandBinding(SendNotificationForQcReport_Prompt.Commands.StartLoudnessMeasurement, new ExecutedRoutedEventHandler(StartLoudnessMeasurement_Executed)));
            // Adding CommandBindings for the PromptBox (These commands can also be bounded from the parentWindow in which this UC is held) - Cancel
            this.CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.Cancel, new ExecutedRoutedEventHandler(Cancel_Executed)));

            // Adding CommandBindings for the parentWindow from which this UC is held - None

            InitializeComponent();
        }
        #endregion

        #region Functions

        #region WindowCommands

        #region Generate

        private void Generate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Generate does nothing, and the prompt stays open, until all report data is ready.
            if (!apm.qcReportManager.AllDataIsReady)
                return;

            //Close() - close this prompt first so it no longer blocks the subsequent thread
            Close();

            this.Callback_Generate?.Invoke();
        }
        #endregion

        #region GenerateWithoutLoudness

        /// <summary>
        /// Unlike Generate, this path does not wait for AllDataIsReady.
        /// </summary>
        private void GenerateWithoutLoudness_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();

            this.Callback_GenerateWithoutLoudness?.Invoke();
        }
        #endregion

        #region StartLoudnessMeasurement

        /// <summary>
        /// Shows the audio waveform panel so loudness can be measured; the prompt stays open.
        /// </summary>
        private void StartLoudnessMeasurement_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var mainDockingManager = CommonControls.Code.MainPlayer.ApplicationSettings.MainDockingManager.Instance();
            var audioWaveformsPanel = mainDockingManager.GetPanel(CommonControls.Code.MainPlayer.ApplicationSettings.MainDockingManager.AppDockPanel.PanelID.AudioWaveforms);

            // A panel that is visible but has loaded nothing (percent 0 or below) is hidden first,
            // so the show that follows rebuilds it and starts the load again.
            if (mainDockingManager.IsPanelVisible(audioWaveformsPanel) && CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().LoadAudioWaveformPercent <= 0)
                mainDockingManager.HidePanel(audioWaveformsPanel); // This will also dispose the AudioWaveforms CustomControls instances

            mainDockingManager.ShowPanel(audioWaveformsPanel);
        }
        #endregion

        #region Cancel

        /// <summary>
        /// Closing comes before the callback, as with the other commands.
        /// </summary>
        void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();

            Callback_Cancel?.Invoke();
        }
        #endregion

        #endregion

        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
