/*
 * Code-behind for a user control that hosts the player's audio waveform window and its commands.
 * The constructor registers command bindings, then passes the hosted window's handle and size to
 * the shared player controller through handleHost callbacks. On Loaded it queues waveform data
 * loading on the dispatcher, asking the user first when playback is running in GUI mode. Commands
 * start a loudness analysis, open the loudness settings page, and expand or collapse tree items.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.AssetMetadata;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using IXVELIO.WPF;
using IXVELIO.WPF.AttachedProperty;
using IXVELIO.WPF.Commands;
using IXVELIO.WPF.Transversing;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.AudioWaveform
{
    /// <summary>
    /// Interaction logic for AudioWaveform.xaml
    /// </summary>
    public partial class AudioWaveform : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Reads the shared settings data on each access instead of holding a copy.
        /// </summary>
        AppSettings appSet { get { return AppSettingsManager.Instance.data; } }

        AXPlayerController axPlayerController = AXPlayerController.Instance();

        /// <summary>
        /// Routed commands this control defines; AnalyzedLoudness uses the same text and name and
        /// is owned by this class.
        /// </summary>
        public class Commands
        {
            public static readonly RoutedUICommand AnalyzedLoudness = new RoutedUICommand("AnalyzedLoudness", "AnalyzedLoudness", typeof(Commands));

        }
        public AudioWaveform()
        {
            // Expand and collapse reuse the commands declared by AssetMetadata, so the same
            // commands raised inside this control are handled here.
            this.CommandBindings.Add(new CommandBinding(AssetMetadata.AssetMetadata.Commands.ExpandXmlNode, ExpandXmlNode_Executed, ExpandXmlNode_CanExecute));
            this.CommandBindings.Add(new CommandBinding(AssetMetadata.AssetMetadata.Commands.CollapseXmlNode, CollapseXmlNode_Executed, CollapseXmlNode_CanExecute));
            this.CommandBindings.Add(new CommandBinding(Commands.AnalyzedLoudness, AnalyzedLoudness_Executed, AnalyzedLoudness_CanExecute));
            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Settings,Settings_Executed));
            InitializeComponent();

            // The first callback registers the hosted window's handle before the waveform settings
            // are applied; the second passes the new width and height with zero offsets.
            this.handleHost.AttachContextMenu(this, (c) =>
            {
                axPlayerController.SetAudioWaveformWindowHandle(c.Handle);
                axPlayerController.ApplyAppSettings_AudioWaveforms();
            }, (c) =>
            {
                axPlayerController.SetAudioWaveformWindowSize(c.Width, c.Height, 0, 0);
            });
            // Removing before adding keeps a single subscription even if this line runs again.
            this.Loaded -= AudioWaveform_Loaded;
            this.Loaded += AudioWaveform_Loaded;
        }

        private void AudioWaveform_Loaded(object sender, RoutedEventArgs e)
        {
            // A non-negative LoadAudioWaveformPercent skips loading; only a negative value starts
            // it.
            if (axPlayerController.LoadAudioWaveformPercent >= 0)
                return;

            // When not playing, loading is queued on the dispatcher with no prompt.
            if (!axPlayerController.isPlaying)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() => { axPlayerController.LoadAudioWaveformData(); }));
                return;
            }

            // While playing, the prompt and the load run later on the dispatcher; in GUI mode a No
            // answer cancels the load, and outside GUI mode it loads without asking.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                if (AXPlayerController.Instance().isGUIMode())
                {
                    var r = MessageBox.Show(CommonControls.resources.Strings.AudioWaveform_LoadingInterrupt_MessageBoxContent, CommonControls.resources.Strings.AudioWaveform_LoadingInterrupt_MessageBoxTitle,
                       MessageBoxButton.YesNo, MessageBoxImage.Warning);
                    if (r == MessageBoxResult.No)
                        return;
                }

                axPlayerController.LoadAudioWaveformData();
            }));
        }

        private void AnalyzedLoudness_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var axpController = AXPlayerController.Instance();
            // Analysis is offered only while the controller holds a current asset package.
            e.CanExecute = (axpController.currentAssetPackage != null);
        }

        private void AnalyzedLoudness_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Started by the user, not by the player.
            Singleton<AudioLoudnessManager>.Instance.StartEntireLoudnessCalculation(startedByOCX: false);
        }

        private void Settings_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens the options dialog directly on the loudness measurement page.
            AXPlayerController.Instance().OpenOptionsDialog(Options.Options.Page.LoudnessMeasurement);
        }

        internal void ExpandXmlNode_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Always allowed; the Executed handlers skip any parameter they cannot resolve to a
            // tree item.
            e.CanExecute = true;
        }

        internal void CollapseXmlNode_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        internal void ExpandXmlNode_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter may be the TreeViewItem itself or any element inside one, which is
            // resolved to its nearest TreeViewItem parent; other parameters leave the command
            // unhandled.
            TreeViewItem tvi = e.Parameter as TreeViewItem;
            if (tvi == null)
            {
                FrameworkElement fe = e.Parameter as FrameworkElement;
                if (fe == null)
                    return;
                tvi = fe.FindParent<TreeViewItem>();
            }

            if (tvi == null)
                return;

            tvi.SetValue(AP_TreeViewItem.ExpandAllWhenPopulatingChildrenProperty, true);
            tvi.ExpandAll();

            // Marking the event handled stops the command from routing further.
            e.Handled = true;
        }

        internal void CollapseXmlNode_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Resolves the target item the same way as ExpandXmlNode_Executed.
            TreeViewItem tvi = e.Parameter as TreeViewItem;
            if (tvi == null)
            {
                FrameworkElement fe = e.Parameter as FrameworkElement;
                if (fe == null)
                    return;
                tvi = fe.FindParent<TreeViewItem>();
            }

            if (tvi == null)
                return;

            tvi.CollapseAll();
            e.Handled = true;
        }

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with this control as sender, and does nothing when there are no
        /// subscribers.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
