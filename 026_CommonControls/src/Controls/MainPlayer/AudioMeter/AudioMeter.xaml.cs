/*
 * Hosts the audio meter of the shared player controller and lets the user scroll which audio
 * channels it shows. The settings value audioMeter.visibleChannelStartNo holds the first visible
 * channel. The Previous, Next, First and Last commands each check that value against zero or
 * against the controller's maximum channel count minus the visible channel count before changing
 * it. The meter is drawn into a hosted native window: the handle callback passes the window to the
 * controller and applies the meter settings, and the size callback reports each new size. A reset
 * command asks the controller to clear every peak value.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonControls.Code;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.ApplicationSettings;


namespace CommonControls.Controls.MainPlayer.AudioMeter
{
    public partial class AudioMeter : UserControl, INotifyPropertyChanged
    {
        public static ResourceKey RK_container
        {
            // Created on first read and reused afterwards, so every reader gets the same key.
            get { return _RK_container ?? (_RK_container = new ComponentResourceKey(typeof(AudioMeter), "RK_container")); }
        }
        private static ResourceKey _RK_container;

        private AXPlayerController _axPlayerController;
        public AXPlayerController axPlayerController
        {
            get { return _axPlayerController; }
            set
            {
                // The change notification is raised only when a different controller is assigned.
                if (object.Equals(_axPlayerController, value))
                    return;
                _axPlayerController = value;
                OnPropertyChanged(nameof(axPlayerController));
            }
        }

        #region Constructors

        public AudioMeter()
        {
            // Assigned before InitializeComponent, so the controller is already in place while the
            // XAML content is built.
            axPlayerController = AXPlayerController.Instance();
            InitializeComponent();

            // ** bindings are not in xaml because of WPF uses ** parent **  as a base Datacontext
            WeakEventManager<AXPlayerController, PropertyChangedEventArgs>.AddHandler(axPlayerController, nameof(axPlayerController.PropertyChanged), this.axPlayerController_PropertyChanged);

            this.CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.Previous, Previous_Executed, Previous_CanExecute));
            this.CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.Next, Next_Executed, Next_CanExecute));
            this.CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.First, First_Executed, First_CanExecute));
            this.CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.Last, Last_Executed, Last_CanExecute));
            // This binding has no CanExecute handler, so WPF treats the reset command as always
            // available.
            this.CommandBindings.Add(new CommandBinding(Commands.ResetAllPeakValue, ResetAllPeakValue_Executed));

            // The first callback receives the hosted window and gives its handle to the controller
            // before applying the meter settings. The second callback reports the window's width
            // and height.
            this.handleHost.AttachContextMenu(handleHost, c =>
            {
                axPlayerController.SetAudioMeterWindowHandle(c.Handle);
                axPlayerController.ApplyAppSettings_AudioMeter();
            }, c =>
            {
                axPlayerController.SetAudioMeterWindowSize(c.Width, c.Height);
            });
        }

        private void axPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(axPlayerController.currentAssetPackage))
            {
            }
        }
        #endregion

        #region INotifyPropertyChanged
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Commands
        public class Commands
        {
            public static readonly RoutedUICommand ResetAllPeakValue = new RoutedUICommand("Reset All Peak Value", nameof(ResetAllPeakValue), typeof(Commands));

        }

        #region Commands.Previous
        /// <summary>
        /// True once the view has moved off channel 0.
        /// </summary>
        bool CanDoPrevious(AppSettings appSet)
        {
            return appSet.audioMeter.visibleChannelStartNo > 0;
        }

        void Previous_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            AppSettings appSet = AppSettingsManager.Instance.data;

            e.CanExecute = CanDoPrevious(appSet);
        }

        void Previous_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var appSet = AppSettingsManager.Instance.data;
            // The condition is checked again here because a command can be executed without its
            // CanExecute having been queried.
            if (!CanDoPrevious(appSet))
                return;

            appSet.audioMeter.visibleChannelStartNo--;
            e.Handled = true;
        }
        #endregion

        #region Commands.Next
        /// <summary>
        /// The highest allowed start is the channel count minus the visible count. For example,
        /// with 16 channels and 8 visible, Next is enabled while the start is below 8, so the start
        /// stays within 0 to 8.
        /// </summary>
        bool CanDoNext(AppSettings appSet)
        {
            var am = appSet.audioMeter;

            var maxChannel = AXPlayerController.Instance().GetMaximumAudioChannelCount(am.audioSource, appSet);

            // If the visible count is equal to or greater than the channel count, the limit is
            // zero or below, and Next stays disabled.
            return appSet.audioMeter.visibleChannelStartNo < maxChannel - am.noOfVisibleChannels;
        }

        void Next_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var appSet = AppSettingsManager.Instance.data;

            e.CanExecute = CanDoNext(appSet);
        }

        void Next_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var appSet = AppSettingsManager.Instance.data;
            if (!CanDoNext(appSet))
                return;

            appSet.audioMeter.visibleChannelStartNo++;
            e.Handled = true;
        }
        #endregion

        #region Commands.First
        /// <summary>
        /// Jumping to the start is allowed under the same condition as stepping back, which is any
        /// start above zero.
        /// </summary>
        bool CanDoFirst(AppSettings appSet)
        {
            return CanDoPrevious(appSet);
        }

        void First_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            AppSettings appSet = AppSettingsManager.Instance.data;

            e.CanExecute = CanDoFirst(appSet);
        }

        void First_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AppSettings appSet = AppSettingsManager.Instance.data;

            if (!CanDoFirst(appSet))
                return;

            appSet.audioMeter.visibleChannelStartNo = 0;
            e.Handled = true;
        }
        #endregion

        #region Commands.Last
        /// <summary>
        /// Jumping to the end is allowed under the same condition as stepping forward, which is any
        /// start below the highest allowed start.
        /// </summary>
        bool CanDoLast(AppSettings appSet)
        {
            return CanDoNext(appSet);
        }

        void Last_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            AppSettings appSet = AppSettingsManager.Instance.data;

            e.CanExecute = CanDoLast(appSet);
        }

        void Last_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AppSettings appSet = AppSettingsManager.Instance.data;
            if (!CanDoLast(appSet))
                return;

            // The channel count is read again rather than reused from CanDoLast, so it reflects
            // the current audio source.
            var maxChannel = AXPlayerController.Instance().GetMaximumAudioChannelCount(appSet.audioMeter.audioSource, appSet);

            // This puts the last channels on screen. With 16 channels and 8 visible, the start
            // becomes 8 and channels 8 to 15 are shown.
            appSet.audioMeter.visibleChannelStartNo = maxChannel - appSet.audioMeter.noOfVisibleChannels;
            e.Handled = true;
        }
        #endregion

        private void ResetAllPeakValue_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            axPlayerController.audioMeterResetAllPeakValue();
            e.Handled = true;
        }

        #endregion
    }
}
