/*
 * Dialog window that offers to generate a QC report, with or without the data-ready check, to
 * start a loudness measurement, or to cancel, and hands the choice back through callbacks. The
 * caller sets apm and the callbacks, then shows the window. Buttons in the XAML raise the routed
 * commands that the constructor binds to the handlers here. Both generate handlers close the
 * window, copy the selected FrameRate into CustomSettings, and then call their callback with those
 * settings. Cancel closes the window and calls Callback_Cancel. StartLoudnessMeasurement leaves
 * the window open and only shows the waveform panel.
 */
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.AnnotationProject.QCReport;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Video;
using IXVELIO.WPF;
using IXVELIO.WPF.Commands;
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
    public partial class GenerateQcReport_Prompt : RWindow, INotifyPropertyChanged
    {
        #region Variables

        AnnotationProjectManager _apm;
        /// <summary>
        /// Must be set before Generate runs, because Generate_Executed reads its qcReportManager to
        /// decide whether to go on. Like every setter here, it raises PropertyChanged only when the
        /// value actually changes.
        /// </summary>
        public AnnotationProjectManager apm { get => _apm; set { if (Object.Equals(_apm, value)) return; _apm = value; OnPropertyChanged("apm"); } }

        // Callback
        Action<QCReportManager.GenerateQCReport_CustomSettings> _callback_Generate;
        /// <summary>
        /// Called after the prompt has closed, with CustomSettings, which stays null unless the
        /// window was built with custom settings turned on.
        /// </summary>
        public Action<QCReportManager.GenerateQCReport_CustomSettings> Callback_Generate { get => _callback_Generate; set { if (Object.Equals(_callback_Generate, value)) return; _callback_Generate = value; OnPropertyChanged("Callback_Generate"); } }
        Action<QCReportManager.GenerateQCReport_CustomSettings> _callback_GenerateWithoutLoudness;
        /// <summary>
        /// Receives the same settings as Callback_Generate, but the readiness check is skipped on
        /// the way to it.
        /// </summary>
        public Action<QCReportManager.GenerateQCReport_CustomSettings> Callback_GenerateWithoutLoudness { get => _callback_GenerateWithoutLoudness; set { if (Object.Equals(_callback_GenerateWithoutLoudness, value)) return; _callback_GenerateWithoutLoudness = value; OnPropertyChanged("Callback_GenerateWithoutLoudness"); } }
        Action _callback_Cancel;
        /// <summary>
        /// Called after Close when the shared Cancel command fires; it receives no settings.
        /// </summary>
        public Action Callback_Cancel { get => _callback_Cancel; set { if (Object.Equals(_callback_Cancel, value)) return; _callback_Cancel = value; OnPropertyChanged("Callback_Cancel"); } }

        bool _withCustomSettings;
        /// <summary>
        /// Set once by the constructor; when it is false, no CustomSettings object exists and
        /// PrepareCustomSettings does nothing.
        /// </summary>
        public bool WithCustomSettings { get => _withCustomSettings; set { if (_withCustomSettings == value) return; _withCustomSettings = value; OnPropertyChanged("WithCustomSettings"); } }

        CommonVideoFrameRate _frameRate;
        /// <summary>
        /// Starts from the player's current rate, and PrepareCustomSettings copies it into
        /// CustomSettings. The setter compares with ==, so picking the same rate again raises no
        /// event.
        /// </summary>
        public CommonVideoFrameRate FrameRate { get => _frameRate; set { if (_frameRate == value) return; _frameRate = value; OnPropertyChanged("FrameRate"); } }
        QCReportManager.GenerateQCReport_CustomSettings _customSettings;
        public QCReportManager.GenerateQCReport_CustomSettings CustomSettings { get => _customSettings; set { if (Object.Equals(_customSettings, value)) return; _customSettings = value; OnPropertyChanged("CustomSettings"); } }

        #endregion

        #region Classes

        /// <summary>
        /// Routed commands raised from the dialog's XAML; the constructor binds them on this
        /// window, and the owner type passed in only identifies them.
        /// </summary>
        public class Commands
        {
            //Static RoutedUICommand Variables
            public static readonly RoutedUICommand Generate = new RoutedUICommand("Generate", "Generate", typeof(GenerateQcReport_Prompt.Commands));
            public static readonly RoutedUICommand GenerateWithoutLoudness = new RoutedUICommand("GenerateWithoutLoudness", "GenerateWithoutLoudness", typeof(GenerateQcReport_Prompt.Commands));
            /// <summary>
            /// Unlike the two Generate commands, this one does not close the prompt.
            /// </summary>
            public static readonly RoutedUICommand StartLoudnessMeasurement = new RoutedUICommand("StartLoudnessMeasurement", "StartLoudnessMeasurement", typeof(GenerateQcReport_Prompt.Commands));
        }
        #endregion

        #region Constructor

        public GenerateQcReport_Prompt(bool inWithCustomSettings = false)
        {
            // The settings object is created only in custom mode, so in the default mode both
            // generate callbacks receive null.
            this.WithCustomSettings = inWithCustomSettings;
            if (WithCustomSettings)
                CustomSettings = new QCReportManager.GenerateQCReport_CustomSettings();

            var inst = AXPlayerController.Instance();
            // Maps the player's numeric rate and drop-frame flag to a CommonVideoFrameRate value.
            // When nothing matches, FrameRate keeps its default enum value.
            CommonVideoFrameRate? commonVideoFrameRate = CommonVideoFrameRateHelper.GetCommonVideoFrameRate(inst.FrameRate, inst.isDropFrame);
            if (commonVideoFrameRate != null)
                this.FrameRate = commonVideoFrameRate.Value;

            // Adding CommandBindings StaticCommands
            // Adding CommandBindings for the PromptBox (These commands can also be bounded from the parentWindow in which this UC is held) - Generate
            this.CommandBindings.Add(new CommandBinding(GenerateQcReport_Prompt.Commands.Generate, new ExecutedRoutedEventHandler(Generate_Executed)));
            // Adding CommandBindings for the PromptBox (These commands can also be bounded from the parentWindow in which this UC is held) - GenerateWithoutLoudness
            this.CommandBindings.Add(new CommandBinding(GenerateQcReport_Prompt.Commands.GenerateWithoutLoudness, new ExecutedRoutedEventHandler(GenerateWithoutLoudness_Executed)));
            // Adding CommandBindings for the PromptBox (These commands can also be bounded from the parentWindow in which this UC is held) - StartLoudnessMeasurement
            this.CommandBindings.Add(new CommandBinding(GenerateQcReport_Prompt.Commands.StartLoudnessMeasurement, new ExecutedRoutedEventHandler(StartLoudnessMeasurement_Executed)));
            // Adding CommandBindings for the PromptBox (These commands can also be bounded from the parentWindow in which this UC is held) - Cancel
            this.CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.Cancel, new ExecutedRoutedEventHandler(Cancel_Executed)));

            // Adding CommandBindings for the parentWindow from which this UC is held - None

            InitializeComponent();
        }
        #endregion

        #region Functions

        #region HelperFunctions

        /// <summary>
        /// Copies the numeric rate and drop-frame flag stored on the selected FrameRate's
        /// CommonVideoFrameRateDataAttribute into CustomSettings. Both generate handlers call it
        /// just before their callback, so the callback sees the rate chosen at the moment of the
        /// click.
        /// </summary>
        void PrepareCustomSettings()
        {
            if (!WithCustomSettings)
                return;
            if (CustomSettings == null)
                return;

            var valuesAttribute = FrameRate.GetAttribute<CommonVideoFrameRateDataAttribute>();
            // A FrameRate value that lacks the attribute leaves the earlier CustomSettings values
            // as they were.
            if (valuesAttribute != null)
            {
                CustomSettings.FrameRate = valuesAttribute.FrameRate;
                CustomSettings.IsDropFrame = valuesAttribute.IsDropFrame;
            }
        }
        #endregion

        #region WindowCommands

        #region Generate

        private void Generate_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // When the data is not ready, the command does nothing and the prompt stays open.
            if (!apm.qcReportManager.AllDataIsReady)
                return;

            // Close() - close this prompt first so it no longer blocks the subsequent thread
            Close();

            PrepareCustomSettings();

            this.Callback_Generate?.Invoke(CustomSettings);
        }
        #endregion

        #region GenerateWithoutLoudness

        /// <summary>
        /// Same flow as Generate_Executed but without the AllDataIsReady check, so this path goes
        /// ahead even when the QC data is not ready.
        /// </summary>
        private void GenerateWithoutLoudness_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();

            PrepareCustomSettings();

            this.Callback_GenerateWithoutLoudness?.Invoke(CustomSettings);
        }
        #endregion

        #region StartLoudnessMeasurement

        private void StartLoudnessMeasurement_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var mainDockingManager = CommonControls.Code.MainPlayer.ApplicationSettings.MainDockingManager.Instance();
            var audioWaveformsPanel = mainDockingManager.GetPanel(CommonControls.Code.MainPlayer.ApplicationSettings.MainDockingManager.AppDockPanel.PanelID.AudioWaveforms);

            // A visible panel whose waveform load is at 0 percent or less is hidden first, and
            // hiding disposes its controls, so the panel goes through a full hide-and-show cycle.
            // If the panel is hidden, or loading has already moved past zero, only ShowPanel runs.
            if (mainDockingManager.IsPanelVisible(audioWaveformsPanel) && CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().LoadAudioWaveformPercent <= 0)
                mainDockingManager.HidePanel(audioWaveformsPanel); // This will also dispose the AudioWaveforms CustomControls instances

            mainDockingManager.ShowPanel(audioWaveformsPanel);
        }
        #endregion

        #region Cancel

        void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Close();

            // Close runs first, so the window is already gone when the caller reacts to the
            // cancel.
            Callback_Cancel?.Invoke();
        }
        #endregion

        #endregion

        #endregion

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called by each property setter, and only after the stored value has changed.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
