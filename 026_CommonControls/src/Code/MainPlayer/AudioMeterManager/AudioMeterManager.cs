/*
 * Keeps the audio meter's settings in step with the player by binding a non-visual dependency
 * object to the persisted audio-meter settings, and to two peak flags in the state settings. Data
 * flows one way: a settings change updates a bound dependency property, its change callback raises
 * PropertyChanged, and the handler reads the new value back from the settings data, saves it for
 * most properties and pushes it into AXPlayerController. The handler is detached while settings
 * load and reattached afterwards, so a reload neither saves nor reconfigures the player. Once the
 * docking manager is ready, the audio meter tool window title is also refreshed from the player's
 * audioMeterSourceFromInput flag: at that moment, on each applied layout, and whenever that player
 * property changes.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.Events;
using IXVELIO.ProgramPattern;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using static CommonControls.Code.MainPlayer.ApplicationSettings.MainDockingManager;
using static CommonControls.Code.MainPlayer.Data.AXPlayerController;

namespace CommonControls.Code.MainPlayer.AudioMeterManager {
    /// <summary>
    /// The constructor does all the wiring. Each subscription is removed before it is added, so a
    /// handler is attached at most once per source from this instance.
    /// </summary>
    public class AudioMeterManager : Singleton<AudioMeterManager>, INotifyPropertyChanged {

        /// <summary>
        /// Assigned inside the constructor before any event is subscribed; the load and change
        /// handlers below dereference it without a null check, so that order must be kept.
        /// </summary>
        private MonitorDependencyObject monitorDependencyObject {
            get { return _monitorDependencyObject; }
            set {
                if (Equals(_monitorDependencyObject, value)) return;
                _monitorDependencyObject = value;
                this.OnPropertyChanged("monitorDependencyObject");
            }
        }
        private MonitorDependencyObject _monitorDependencyObject;

        /// <summary>
        /// Reset to false in the constructor; changes are announced through this class's own
        /// PropertyChanged.
        /// </summary>
        public bool useOldAudioMeter {
            get { return _useOldAudioMeter; }
            set {
                if (_useOldAudioMeter == value) return;
                _useOldAudioMeter = value;
                this.OnPropertyChanged("useOldAudioMeter");
            }
        }
        private bool _useOldAudioMeter;

        public AudioMeterManager() {
            this.useOldAudioMeter = false;

            var appSetMgr = ApplicationSettings.AppSettingsManager.Instance;

            //audioMeter
            Application.Current.Dispatcher.Invoke(() => {
                // Created and bound through the dispatcher because a DependencyObject belongs to
                // the thread that creates it. Invoke is synchronous, so the object already exists
                // when the constructor continues after this block.
                monitorDependencyObject = new MonitorDependencyObject();

                // These bindings use the default mode, which for dependency properties registered
                // without a two-way flag is one-way: settings values flow into the object and are
                // never written back by it.
                Binding b = new Binding();
                b.Source = appSetMgr;
                b.Path = new PropertyPath("data.audioMeter.audioSource");
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.AudioSourceProperty, b);

                b = new Binding();
                b.Source = appSetMgr;
                b.Path = new PropertyPath("data.audioMeter.noOfVisibleChannels");
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.NoOfVisibleChannelsProperty, b);

                b = new Binding();
                b.Source = appSetMgr;
                b.Path = new PropertyPath("data.audioMeter.visibleChannelStartNo");
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.VisibleChannelStartNoProperty, b);

                b = new Binding();
                b.Source = appSetMgr;
                b.Path = new PropertyPath("data.audioMeter.dbValueMode");
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.DbValueModeProperty, b);

                b = new Binding();
                b.Source = appSetMgr;
                b.Path = new PropertyPath("data.audioMeter.threshold.yellow");
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.YellowThresholdProperty, b);

                b = new Binding();
                b.Source = appSetMgr;
                b.Path = new PropertyPath("data.audioMeter.threshold.red");
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.RedThresholdProperty, b);

                b = new Binding();
                b.Source = appSetMgr;
                b.Path = new PropertyPath("data.audioMeter.orientation");
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.OrientationProperty, b);
                
                // ShowPeak and EnableManualPeakHold come from StateSettingsManager rather than
                // AppSettingsManager. That is why the handler reads them from that manager and
                // does not save them.
                b = new Binding();
                b.Source = StateSettingsManager.Instance;
                b.Path = new PropertyPath("data.audioMeter.ShowPeak");
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.ShowPeakProperty, b);

                b = new Binding();
                b.Source = StateSettingsManager.Instance;
                b.Path = new PropertyPath("data.audioMeter.EnableManualPeakHold");
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.EnableManualPeakHoldProperty, b);

                // The range bindings target object-typed properties, so whatever type the settings
                // expose is passed through without conversion.
                b = new Binding();
                b.Source = appSetMgr;
                b.Path = new PropertyPath("data.audioMeter.rangeMax");
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.audioMeterRangeMaxProperty, b);

                b = new Binding();
                b.Source = appSetMgr;
                b.Path = new PropertyPath("data.audioMeter.rangeMin");
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.audioMeterRangeMinProperty, b);

                b = new Binding();
                b.Source = appSetMgr;
                b.Path = new PropertyPath("data.audioMeter.rangeStep");
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.audioMeterRangeStepProperty, b);
            });
            // Subscribed only after Invoke has returned and the object exists.
            monitorDependencyObject.PropertyChanged -= monitorDependencyObject_PropertyChanged;
            monitorDependencyObject.PropertyChanged += monitorDependencyObject_PropertyChanged;

            //재설정 무력화.
            appSetMgr.LoadDataBefore -= Instance_LoadDataBefore;
            // Detaching before a load stops the binding updates caused by the reload from being
            // handled as edits. Otherwise every loaded value would trigger a save and a player
            // call.
            appSetMgr.LoadDataBefore += Instance_LoadDataBefore;

            //복구.
            appSetMgr.LoadDataFinish -= Instance_LoadDataFinish;
            // Reattaches once loading has finished. Values that changed during the load are not
            // replayed here, so this class does not forward them to the player.
            appSetMgr.LoadDataFinish += Instance_LoadDataFinish;

            //ap
            var apc = AXPlayerController.Instance();
            // Title handling needs the docking manager's panels, so it waits for
            // DockingManagerReady before doing anything.
            apc.DockingManagerReady -= axPlayerController_DockingManagerReady;
            apc.DockingManagerReady += axPlayerController_DockingManagerReady;
        }

        private void Instance_LoadDataBefore(object sender, EventArgs e) {
            monitorDependencyObject.PropertyChanged -= monitorDependencyObject_PropertyChanged;
        }

        private void Instance_LoadDataFinish(object sender, EventArgs e) {
            monitorDependencyObject.PropertyChanged += monitorDependencyObject_PropertyChanged;
        }

        /// <summary>
        /// Dispatches on the name raised by MonitorDependencyObject, and the strings must match its
        /// names exactly, including the lower-case audioMeterRange ones. A name with no branch is
        /// ignored. Values are read from the settings objects that the one-way bindings mirror, not
        /// from the sender.
        /// </summary>
        private void monitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            var appSetMgr = ApplicationSettings.AppSettingsManager.Instance;
            var appSetData = ApplicationSettings.AppSettingsManager.Instance.data;
            var audioMeter = appSetData.audioMeter;

            var ap = AXPlayerController.Instance();

            if (e.PropertyName == "AudioSource") {
                if (!AXPlayerController.Instance().GetUseAudioSourceFromInput(audioMeter.audioSource)) {
                    // Example: when the source is not taken from input, a start of 12 with 8
                    // visible channels gives 20 > 16, so the start is reset to 0. A start of 8
                    // with 8 channels gives exactly 16 and is kept. The limit is not applied to
                    // input sources.
                    if (audioMeter.visibleChannelStartNo + audioMeter.noOfVisibleChannels > 16) {
                        audioMeter.visibleChannelStartNo = 0;
                    }
                }

                // Saved immediately, as are DbValueMode and Orientation, so any start-channel
                // reset is persisted together with the new source before the player switches.
                appSetData.Save();

                ap.SetAudioMeterAudioSource(audioMeter.audioSource);
            } else if( e.PropertyName == "NoOfVisibleChannels") {
                // This case, the thresholds and the range values use saveSettingsWithDelay instead
                // of Save. Start and count are always sent to the player as a pair, so a change to
                // either one reapplies both.
                appSetMgr.saveSettingsWithDelay();

                ap.SetAudioMeterDisplayCount(appSetData.audioMeter.visibleChannelStartNo, appSetData.audioMeter.noOfVisibleChannels);
            } else if( e.PropertyName == "VisibleChannelStartNo") {
                appSetMgr.saveSettingsWithDelay();

                ap.SetAudioMeterDisplayCount(appSetData.audioMeter.visibleChannelStartNo, appSetData.audioMeter.noOfVisibleChannels);
            } else if( e.PropertyName == "DbValueMode") {
                appSetData.Save();

                ap.audioMeterMode = audioMeter.dbValueMode;
            } else if( e.PropertyName == "YellowThreshold" ||
                        e.PropertyName == "RedThreshold") {
                // Both levels are pushed whichever of the two changed, so the player always
                // receives the current pair from the settings.
                appSetMgr.saveSettingsWithDelay();

                ap.audioMeterYellowLevel = audioMeter.threshold.yellow;
                ap.audioMeterRedLevel = audioMeter.threshold.red;
            } else if( e.PropertyName == "Orientation") {
                appSetData.Save();

                ap.audioMeterOrientation = appSetData.audioMeter.orientation;
            } else if( e.PropertyName == "audioMeterRangeMin") {
                appSetMgr.saveSettingsWithDelay();

                ap.audioMeterRangeMin = appSetData.audioMeter.rangeMin;
            } else if( e.PropertyName == "audioMeterRangeMax") {
                appSetMgr.saveSettingsWithDelay();

                ap.audioMeterRangeMax = appSetData.audioMeter.rangeMax;
            } else if( e.PropertyName == "audioMeterRangeStep") {
                appSetMgr.saveSettingsWithDelay();

                ap.audioMeterRangeStep = appSetData.audioMeter.rangeStep;
            } else if (e.PropertyName == "ShowPeak") {
                // The peak options are only forwarded to the player; nothing is saved for them
                // here.
                ap.audioMeterShowPeaks = StateSettingsManager.Instance.data.audioMeter.ShowPeak;
            } else if (e.PropertyName == "EnableManualPeakHold") {
                ap.audioMeterEnableManualPeakHold = StateSettingsManager.Instance.data.audioMeter.EnableManualPeakHold;
            }
        }

        /// <summary>
        /// Attaches the player's PropertyChanged through the weak event helper, sets the title
        /// once, then subscribes to layout changes.
        /// </summary>
        private void axPlayerController_DockingManagerReady(object sender, EventArgs e) {

            var ap = AXPlayerController.Instance();
            
            //윈도우 연속 리프레시 방지하기 위해 haddler 제거함.
            ExWeakEventManagerHelper.RemoveAndAddHandler<AXPlayerController, PropertyChangedEventArgs>(ap, "PropertyChanged", axPlayerController_PropertyChanged);
            
            // Sets the title right away, because the player flag may already hold its value before
            // the change handler could see it.
            UpdateToolWindowTitle();

            // Remove-then-add keeps a single LayoutApplied subscription even if
            // DockingManagerReady fires more than once.
            var mdm = MainDockingManager.Instance();
            mdm.LayoutApplied -= Mdm_LayoutApplied;
            mdm.LayoutApplied += Mdm_LayoutApplied;
        }

        /// <summary>
        /// Only audioMeterSourceFromInput affects the title; every other player property change is
        /// ignored.
        /// </summary>
        private void axPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            var ap = AXPlayerController.Instance();
            if (e.PropertyName == "audioMeterSourceFromInput") {                
                UpdateToolWindowTitle();
            }
        }

        /// <summary>
        /// Reapplies the title each time the docking manager applies a layout.
        /// </summary>
        private void Mdm_LayoutApplied(object sender, EventArgs e) {
            UpdateToolWindowTitle();
        }

        /// <summary>
        /// Looks up the audio meter panel and passes it, with the player's current
        /// audioMeterSourceFromInput flag, to the docking manager's title setter.
        /// </summary>
        private void UpdateToolWindowTitle() {
            var ap = AXPlayerController.Instance();

            var mdm = MainDockingManager.Instance();
            var panel = mdm.GetPanel(AppDockPanel.PanelID.AudioMeter);

            //툴 윈도우 타이틀 설정
            mdm.SetToolWindowTitle_ForAudio(panel, ap.audioMeterSourceFromInput);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copying the delegate to a local before the null check means a handler removed between
        /// the check and the call cannot cause a null invocation.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName) {
            var handler = this.PropertyChanged;
            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// A binding target that turns each settings change into a PropertyChanged event. Every
    /// property follows one pattern: a registered dependency property, a static change callback
    /// that raises PropertyChanged with that property's name, and a CLR wrapper. Bindings set the
    /// dependency property directly, so the callback, not the wrapper's setter, is the path that
    /// reaches AudioMeterManager.
    /// </summary>
    public class MonitorDependencyObject : DependencyObject, INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName) {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// The metadata callback runs only when the effective value actually changes, so a binding
        /// that delivers an equal value raises nothing.
        /// </summary>
        public static readonly DependencyProperty AudioSourceProperty = DependencyProperty.Register(
            "AudioSource", typeof(AXPlayerController.AudioSource), typeof(MonitorDependencyObject),
            new FrameworkPropertyMetadata(OnAudioSourcePropertyChanged));
        /// <summary>
        /// The cast guards against a call for another object type; in that case nothing is raised.
        /// </summary>
        private static void OnAudioSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var o = d as MonitorDependencyObject;
            if (o == null) { return; }

            o.OnPropertyChanged("AudioSource");
        }
        /// <summary>
        /// The wrapper serves code access only. Its name string must stay equal to the registered
        /// name and to the string AudioMeterManager compares against.
        /// </summary>
        public AXPlayerController.AudioSource AudioSource {
            get { return (AXPlayerController.AudioSource)GetValue(AudioSourceProperty); }
            set {
                if (this.AudioSource == value) return;

                SetValue(AudioSourceProperty, value);
                OnPropertyChanged("AudioSource");
            }
        }

        /// <summary>
        /// No default value is given, so this reads 0 until the binding delivers the settings
        /// value.
        /// </summary>
        public static readonly DependencyProperty NoOfVisibleChannelsProperty = DependencyProperty.Register(
            "NoOfVisibleChannels", typeof(int), typeof(MonitorDependencyObject),
            new FrameworkPropertyMetadata(OnNoOfVisibleChannelsPropertyChanged));
        private static void OnNoOfVisibleChannelsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var o = d as MonitorDependencyObject;
            if (o == null) { return; }

            o.OnPropertyChanged("NoOfVisibleChannels");
        }
        public int NoOfVisibleChannels {
            get { return (int)GetValue(NoOfVisibleChannelsProperty); }
            set {
                if (this.NoOfVisibleChannels == value) return;

                SetValue(NoOfVisibleChannelsProperty, value);
                OnPropertyChanged("NoOfVisibleChannels");
            }
        }

        /// <summary>
        /// Together with NoOfVisibleChannels this forms the start/count pair that AudioMeterManager
        /// sends to the player in one call.
        /// </summary>
        public static readonly DependencyProperty VisibleChannelStartNoProperty = DependencyProperty.Register(
            "VisibleChannelStartNo", typeof(int), typeof(MonitorDependencyObject),
            new FrameworkPropertyMetadata(OnVisibleChannelStartNoPropertyChanged));
        private static void OnVisibleChannelStartNoPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var o = d as MonitorDependencyObject;
            if (o == null) { return; }

            o.OnPropertyChanged("VisibleChannelStartNo");
        }
        public int VisibleChannelStartNo {
            get { return (int)GetValue(VisibleChannelStartNoProperty); }
            set {
                if (this.VisibleChannelStartNo == value) return;

                SetValue(VisibleChannelStartNoProperty, value);
                OnPropertyChanged("VisibleChannelStartNo");
            }
        }

        /// <summary>
        /// The enum type comes from AXPlayerWrapper. The handler assigns the settings value of the
        /// same property to the player's audioMeterMode.
        /// </summary>
        public static readonly DependencyProperty DbValueModeProperty = DependencyProperty.Register(
            "DbValueMode", typeof(AXPlayerWrapper.AudioMeterDBValueMode), typeof(MonitorDependencyObject),
            new FrameworkPropertyMetadata(OnDbValueModePropertyChanged));
        private static void OnDbValueModePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var o = d as MonitorDependencyObject;
            if (o == null) { return; }
            
            o.OnPropertyChanged("DbValueMode");
        }
        public AXPlayerWrapper.AudioMeterDBValueMode DbValueMode {
            get { return (AXPlayerWrapper.AudioMeterDBValueMode)GetValue(DbValueModeProperty); }
            set {
                if (this.DbValueMode == value) return;

                SetValue(DbValueModeProperty, value);
                OnPropertyChanged("DbValueMode");
            }
        }


        /// <summary>
        /// The yellow and red thresholds are separate properties, but the handler treats a change
        /// to either one as a change to both.
        /// </summary>
        public static readonly DependencyProperty YellowThresholdProperty = DependencyProperty.Register(
            "YellowThreshold", typeof(int), typeof(MonitorDependencyObject),
            new FrameworkPropertyMetadata(OnYellowThresholdPropertyChanged));
        private static void OnYellowThresholdPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var o = d as MonitorDependencyObject;
            if (o == null) { return; }

            o.OnPropertyChanged("YellowThreshold");
        }
        public int YellowThreshold {
            get { return (int)GetValue(YellowThresholdProperty); }
            set {
                if (this.YellowThreshold == value) return;

                SetValue(YellowThresholdProperty, value);
                OnPropertyChanged("YellowThreshold");
            }
        }


        /// <summary>
        /// Shares one handler branch with YellowThreshold.
        /// </summary>
        public static readonly DependencyProperty RedThresholdProperty = DependencyProperty.Register(
            "RedThreshold", typeof(int), typeof(MonitorDependencyObject),
            new FrameworkPropertyMetadata(OnRedThresholdPropertyChanged));
        private static void OnRedThresholdPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var o = d as MonitorDependencyObject;
            if (o == null) { return; }

            o.OnPropertyChanged("RedThreshold");
        }
        public int RedThreshold {
            get { return (int)GetValue(RedThresholdProperty); }
            set {
                if (this.RedThreshold == value) return;

                SetValue(RedThresholdProperty, value);
                OnPropertyChanged("RedThreshold");
            }
        }


        /// <summary>
        /// Uses the WPF Orientation enum, so the settings value must be of that type for the
        /// binding to apply it.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register(
            "Orientation", typeof(Orientation), typeof(MonitorDependencyObject),
            new FrameworkPropertyMetadata(OnOrientationPropertyChanged));
        private static void OnOrientationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var o = d as MonitorDependencyObject;
            if (o == null) { return; }

            o.OnPropertyChanged("Orientation");
        }
        public Orientation Orientation {
            get { return (Orientation)GetValue(OrientationProperty); }
            set {
                if (this.Orientation == value) return;

                SetValue(OrientationProperty, value);
                OnPropertyChanged("Orientation");
            }
        }

        /// <summary>
        /// Bound to StateSettingsManager, unlike most properties here.
        /// </summary>
        public static readonly DependencyProperty ShowPeakProperty = DependencyProperty.Register(
            "ShowPeak", typeof(bool), typeof(MonitorDependencyObject),
            new FrameworkPropertyMetadata(OnShowPeakPropertyChanged));
        private static void OnShowPeakPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var o = d as MonitorDependencyObject;
            if (o == null) { return; }

            o.OnPropertyChanged("ShowPeak");
        }
        public bool ShowPeak {
            get { return (bool)GetValue(ShowPeakProperty); }
            set {
                if (this.ShowPeak == value) return;

                SetValue(ShowPeakProperty, value);
                OnPropertyChanged("ShowPeak");
            }
        }

        /// <summary>
        /// Bound to StateSettingsManager as well; the handler only forwards this value and never
        /// saves it.
        /// </summary>
        public static readonly DependencyProperty EnableManualPeakHoldProperty = DependencyProperty.Register(
            "EnableManualPeakHold", typeof(bool), typeof(MonitorDependencyObject),
            new FrameworkPropertyMetadata(OnEnableManualPeakHoldPropertyChanged));
        private static void OnEnableManualPeakHoldPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var o = d as MonitorDependencyObject;
            if (o == null) { return; }

            o.OnPropertyChanged("EnableManualPeakHold");
        }
        public bool EnableManualPeakHold {
            get { return (bool)GetValue(EnableManualPeakHoldProperty); }
            set {
                if (this.EnableManualPeakHold == value) return;

                SetValue(EnableManualPeakHoldProperty, value);
                OnPropertyChanged("EnableManualPeakHold");
            }
        }

        /// <summary>
        /// Registered as object so any settings value arrives unconverted; the default is null
        /// until the binding resolves.
        /// </summary>
        public static readonly DependencyProperty audioMeterRangeMinProperty = DependencyProperty.Register(
            "audioMeterRangeMin", typeof(object), typeof(MonitorDependencyObject),
            new FrameworkPropertyMetadata(OnAudioMeterRangeMinChanged));
        private static void OnAudioMeterRangeMinChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var o = d as MonitorDependencyObject;
            if (o == null) { return; }

            o.OnPropertyChanged("audioMeterRangeMin");
        }
        public object audioMeterRangeMin {
            get { return GetValue(audioMeterRangeMinProperty); }
            set {
                // object.Equals compares boxed values by content, so a boxed 5 equals another
                // boxed 5. A reference comparison would treat them as different and write again.
                if (object.Equals(this.audioMeterRangeMin, value)) return;

                SetValue(audioMeterRangeMinProperty, value);
                OnPropertyChanged("audioMeterRangeMin");
            }
        }

        /// <summary>
        /// Same object-typed pattern as the minimum; the raised name is the lower-case
        /// audioMeterRangeMax that the handler matches.
        /// </summary>
        public static readonly DependencyProperty audioMeterRangeMaxProperty = DependencyProperty.Register(
            "audioMeterRangeMax", typeof(object), typeof(MonitorDependencyObject),
            new FrameworkPropertyMetadata(OnAudioMeterRangeMaxChanged));
        private static void OnAudioMeterRangeMaxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var o = d as MonitorDependencyObject;
            if (o == null) { return; }

            o.OnPropertyChanged("audioMeterRangeMax");
        }
        public object audioMeterRangeMax {
            get { return GetValue(audioMeterRangeMaxProperty); }
            set {
                if (object.Equals(this.audioMeterRangeMax, value)) return;

                SetValue(audioMeterRangeMaxProperty, value);
                OnPropertyChanged("audioMeterRangeMax");
            }
        }

        /// <summary>
        /// Same pattern again; the handler forwards the settings value to the player's
        /// audioMeterRangeStep.
        /// </summary>
        public static readonly DependencyProperty audioMeterRangeStepProperty = DependencyProperty.Register(
            "audioMeterRangeStep", typeof(object), typeof(MonitorDependencyObject),
            new FrameworkPropertyMetadata(OnAudioMeterRangeStepChanged));
        private static void OnAudioMeterRangeStepChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            var o = d as MonitorDependencyObject;
            if (o == null) { return; }

            o.OnPropertyChanged("audioMeterRangeStep");
        }
        public object audioMeterRangeStep {
            get { return GetValue(audioMeterRangeStepProperty); }
            set {
                if (object.Equals(this.audioMeterRangeStep, value)) return;

                SetValue(audioMeterRangeStepProperty, value);
                OnPropertyChanged("audioMeterRangeStep");
            }
        }
    }
}
