/*
 * Manages loudness measurement for the player. It keeps three collections of measurement works
 * (input tracks, output tracks and asset audio tracks), rebuilds them from the player controller's
 * track parameters, and updates them from the player control's loudness status events. Each update
 * raises a result event for its source. It also chooses which work feeds the live meter and runs a
 * background polling loop that moves live loudness samples into a bounded buffer while playback
 * runs. Bound settings are watched, and some changes restart asset audio track measurement after a
 * 300 ms debounce. All state is shared through AXPlayerController.Instance() and the
 * AppSettingsManager singleton.
 */
#region

using AxIrisVideoPlayerLib;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AssetMetadataValidations;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.AudioLoudnessMeter;
using CommonControls.resources;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using IXVELIO.Events;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using IXVELIO.ProgramPattern.Threads;
using IXVELIO.WPF.PropertyValueChangedMonitor;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Data;
using System.Windows.Threading;
using LoudnessChannelLayouts = CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.LoudnessMonitor.LoudnessChannelLayouts;
using LoudnessChannelMapping = CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.LoudnessMonitor.LoudnessChannelMapping;
using LoudnessChannelLayoutSupportTypesAttributes = CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.LoudnessMonitor.LoudnessChannelLayoutSupportTypesAttributes;
#endregion

namespace CommonControls.Code.MainPlayer.AudioLoudnessManager {
    public class AudioLoudnessManager : Singleton<AudioLoudnessManager>, INotifyPropertyChanged {
        #region Constants

        /// <summary>
        /// Identifiers of the built-in loudness profiles. The constructor falls back to EBU_R128
        /// (0) when the stored profile ID is neither the custom ID nor a profile that the player
        /// controller can resolve.
        /// </summary>
        public enum PredefinedProfileID { EBU_R128 = 0, BS1770_1 = 1, BS1770_2 = 2, BS1770_3 = 3, BS1770_4 = 4, }


        /// <summary>
        /// Profile ID of the user-defined profile that the constructor builds. The constructor
        /// skips the player-side profile lookup for this value, because the player does not supply
        /// this profile.
        /// </summary>
        public const int CUSTOM_PROFILE_ID = -1;

        /// <summary>
        /// Polling interval in milliseconds for the live-data loop. ReadingData compares elapsed
        /// TotalMilliseconds against it, and readingTotalHitCount divides the display period by it.
        /// </summary>
        private const double DEFAULT_READING_PERIOD = 200d;
        private const int MAX_PLOT_RENDER_POINTS = 3000;

        #endregion

        #region Internal Class

        /// <summary>
        /// Payload of the three per-source result events. State and Result are the same objects
        /// held by the work, not copies, so handlers see later in-place updates to that work.
        /// </summary>
        public class LoudnessMeasurementWorkResultUpdatedEventArgs : EventArgs {
            #region Properties

            /// <summary>
            /// Copied from the work's IDFromOCX. For input and output works this is the track
            /// unique ID. For asset works it is the physical track index that
            /// UpdateLoudnessMeasurementWork was called with.
            /// </summary>
            public ulong IDFromOCX { get; set; }

            public LoudnessMeasurementWorkState State { get; set; }
            public LoudnessMeasurementResult Result { get; set; }

            #endregion
        }

        #endregion

        #region Events

        /// <summary>
        /// The manager subscribes to this event itself in the constructor. Raising
        /// loudnessMeasurementWorks, outputLoudnessMeasurementWorks or
        /// currentLoudnessMeasurementWorkForLiveData therefore also runs
        /// AudioLoudnessManager_PropertyChanged.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region ResetLoudness

        /// <summary>
        /// Raised only through ResetLoudness and carries empty EventArgs. Listeners decide what
        /// resetting means for them.
        /// </summary>
        public event EventHandler ResetLoudnessEvent;

        protected void OnResetLoudness(EventArgs args) {
            this.ResetLoudnessEvent?.Invoke(this, args);
        }

        #endregion

        #region LoudnessMeasurementWorkResultUpdated

        /// <summary>
        /// Raised for input-source works after each per-track progress, start or complete update,
        /// and once for each work whose state changes when a batch completes.
        /// </summary>
        public event EventHandler<LoudnessMeasurementWorkResultUpdatedEventArgs> LoudnessMeasurementWorkResultUpdated;

        protected void OnLoudnessMeasurementWorkResultUpdated(LoudnessMeasurementWorkResultUpdatedEventArgs args) {
            this.LoudnessMeasurementWorkResultUpdated?.Invoke(this, args);
        }

        #endregion

        #region OutputLoudnessMeasurementWorkResultUpdated

        /// <summary>
        /// Raised under the same conditions as the input event, but for works in
        /// outputLoudnessMeasurementWorks.
        /// </summary>
        public event EventHandler<LoudnessMeasurementWorkResultUpdatedEventArgs> OutputLoudnessMeasurementWorkResultUpdated;

        protected void OnOutputLoudnessMeasurementWorkResultUpdated(LoudnessMeasurementWorkResultUpdatedEventArgs args) {
            this.OutputLoudnessMeasurementWorkResultUpdated?.Invoke(this, args);
        }

        #endregion

        #region AssetAudioTrackLoudnessMeasurementWorkResultUpdated

        /// <summary>
        /// Raised for asset audio track works. Each per-track update first writes its result into
        /// the asset metadata, then raises this event.
        /// </summary>
        public event EventHandler<LoudnessMeasurementWorkResultUpdatedEventArgs> AssetAudioTrackLoudnessMeasurementWorkResultUpdated;

        protected void OnAssetAudioTrackLoudnessMeasurementWorkResultUpdated(LoudnessMeasurementWorkResultUpdatedEventArgs args) {
            this.AssetAudioTrackLoudnessMeasurementWorkResultUpdated?.Invoke(this, args);
        }

        #endregion



        #region Properties

        /// <summary>
        /// Fixed at the 200 ms constant and not read from settings.
        /// </summary>
        public double readingPeriod {
            get { return DEFAULT_READING_PERIOD; }
        }

        /// <summary>
        /// The settings value is multiplied by 1000 so it uses the same millisecond unit as
        /// readingPeriod. readingTotalHitCount divides one by the other.
        /// </summary>
        public double totalDisplayPeriod {
            get { return SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data.loudnessMonitor.totalDisplayPeriod * 1000.0; }
        }

        #region customLoudnessProfile
        private AXPlayerWrapper.LoudnessProfile _customLoudnessProfile;

        public AXPlayerWrapper.LoudnessProfile customLoudnessProfile {
            get { 
                return this._customLoudnessProfile; 
            }
            set {
                // Besides its own name, the setter notifies every property that can change with
                // it. currentLoudnessProfile can resolve to a clone of this profile when the live
                // algorithm uses custom parameters, and loudnessProfilesWithCustom appends it.
                if (object.Equals(this._customLoudnessProfile, value)) return;

                this._customLoudnessProfile = value;
                OnPropertyChanged(nameof(currentLoudnessProfile));
                OnPropertyChanged(nameof(currentLoudnessParameters));
                OnPropertyChanged(nameof(currentEntireLoudnessProfile));
                OnPropertyChanged(nameof(loudnessProfilesWithCustom));
                OnPropertyChanged(nameof(customLoudnessProfile));
            }
        }

        #endregion

        #region currentLoudnessProfile

        /// <summary>
        /// Derived on every read from the live work's algorithm. It is null when there is no live
        /// work, no config or no algorithm, and otherwise resolves through
        /// GetLoudnessProfileForLoudnessMeasurementAlgorithm.
        /// </summary>
        public AXPlayerWrapper.LoudnessProfile currentLoudnessProfile {
            get {
                LoudnessMeasurementAlgorithm ma = currentLoudnessMeasurementWorkForLiveData?.Config?.Algorithm;
                if (ma == null) return null;

                return GetLoudnessProfileForLoudnessMeasurementAlgorithm(ma);
            }
        }

        #endregion

        #region currentLoudnessParameters

        public AXPlayerWrapper.LoudnessProfile.Parameters currentLoudnessParameters {
            get { return currentLoudnessProfile?.parameters; }
        }

        #endregion

        #region currentEntireLoudnessProfile

        private AXPlayerWrapper.LoudnessProfile _currentEntireLoudnessProfile;

        /// <summary>
        /// The getter checks three sources in order. When the settings select the Dolby Dialogue
        /// Intelligence decoder, it returns that decoder's profile for the configured mode and
        /// ignores any stored value. Otherwise it returns the stored value, and when nothing is
        /// stored it returns currentLoudnessProfile.
        /// </summary>
        public AXPlayerWrapper.LoudnessProfile currentEntireLoudnessProfile {
            get {
                AppSettings.LoudnessMonitor appSet_LM = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data.loudnessMonitor;

                if (appSet_LM.loudnessDecoderType == AXPlayerWrapper.LoudnessDecoderType.DolbyDialogueIntelligence) {
                    return AXPlayerController.Instance().getDolbyDialogueIntelligenceLoudnessProfile(appSet_LM.dolbyDialogueIntelligenceSetting.mode);
                } else

                if (this._currentEntireLoudnessProfile == null) return currentLoudnessProfile;

                return this._currentEntireLoudnessProfile;
            }
            // Setting null restores the fallback to currentLoudnessProfile.
            // axPlayerController_PropertyChanged does this when the asset package changes.
            set {
                if (object.Equals(this._currentEntireLoudnessProfile, value)) return;

                this._currentEntireLoudnessProfile = value;
                OnPropertyChanged(nameof(currentEntireLoudnessProfile));
            }
        }

        #endregion

        #region calculatingEntireLoudnessProfile

        private AXPlayerWrapper.LoudnessProfile _calculatingEntireLoudnessProfile;

        /// <summary>
        /// Snapshot of the live profile, cloned by StartEntireLoudnessCalculation when a
        /// whole-asset calculation begins. Later profile switches therefore do not change what the
        /// running calculation is labelled with. It is cleared when the asset package changes.
        /// </summary>
        public AXPlayerWrapper.LoudnessProfile calculatingEntireLoudnessProfile {
            get { return this._calculatingEntireLoudnessProfile; }
            set {
                if (object.Equals(this._calculatingEntireLoudnessProfile, value)) return;

                this._calculatingEntireLoudnessProfile = value;
                OnPropertyChanged("calculatingEntireLoudnessProfile");
            }
        }

        #endregion

        #region calculatingEntireLoudnessSetting

        /// <summary>
        /// Snapshot of the conditions under which an entire-loudness calculation started: whether
        /// the audio source was the input, and a JSON-cloned copy of the loudness monitor settings
        /// that later edits to the live settings do not reach.
        /// </summary>
        public class LoudnessSettings : ObjectWithApplyDefaultValue {
            private bool _audioSourceIsInput;
            private AppSettings.LoudnessMonitor _appSettings;

            public bool AudioSourceIsInput {
                get { return this._audioSourceIsInput; }
                set {
                    if (this._audioSourceIsInput == value) return;

                    this._audioSourceIsInput = value;
                    this.OnPropertyChanged("AudioSourceIsInput");
                }
            }

            public AppSettings.LoudnessMonitor AppSettings {
                get { return this._appSettings; }
                set {
                    if (object.Equals(this._appSettings, value)) return;

                    this._appSettings = value;
                    this.OnPropertyChanged("AppSettings");
                }
            }

        }

        private AudioLoudnessManager.LoudnessSettings _calculatingEntireLoudnessSetting;

        /// <summary>
        /// Assigned a new LoudnessSettings by StartEntireLoudnessCalculation. It is reset to null
        /// together with the other entire-loudness state when the asset package changes.
        /// </summary>
        public AudioLoudnessManager.LoudnessSettings calculatingEntireLoudnessSetting {
            get { return this._calculatingEntireLoudnessSetting; }
            set {
                if (object.Equals(this._calculatingEntireLoudnessSetting, value)) return;

                this._calculatingEntireLoudnessSetting = value;
                OnPropertyChanged("calculatingEntireLoudnessSetting");
            }
        }

        #endregion

        #region currentCalculatedEntireLoudnessSetting

        private LoudnessSettings _currentCalculatedEntireLoudnessSetting;

        /// <summary>
        /// Reset to null together with the calculating snapshots when the asset package changes.
        /// </summary>
        public LoudnessSettings currentCalculatedEntireLoudnessSetting {
            get { return this._currentCalculatedEntireLoudnessSetting; }
            set {
                if (object.Equals(this._currentCalculatedEntireLoudnessSetting, value)) return;

                this._currentCalculatedEntireLoudnessSetting = value;
                OnPropertyChanged(nameof(currentCalculatedEntireLoudnessSetting));
            }
        }

        #endregion

        #region displayValueFormat

        private string _displayValueFormat;

        /// <summary>
        /// Composite format string produced by RefreshDisplayValueFormat, for example "{0:0.00}"
        /// for two decimal places. It is rebuilt whenever app settings are applied.
        /// </summary>
        public string displayValueFormat {
            get { return this._displayValueFormat; }
            set {
                if (string.Equals(this._displayValueFormat, value)) return;

                this._displayValueFormat = value;
                OnPropertyChanged("displayValueFormat");
            }
        }

        #endregion

        #region loudnessProfilesWithCustom

        /// <summary>
        /// The player controller's predefined profiles, followed by the custom profile as the last
        /// element. Consumers can list every selectable profile from this one sequence.
        /// </summary>
        public IEnumerable<AXPlayerWrapper.LoudnessProfile> loudnessProfilesWithCustom {
            get {
                return AXPlayerController.Instance().loudnessProfiles.Concat(new[] { this.customLoudnessProfile });
            }
        }

        #endregion



        #region allowedLoudnessMeasurementTypes

        /// <summary>
        /// Pairs one channel layout with the loudness measurement type strings that its
        /// LoudnessChannelLayoutSupportTypesAttributes lists. AllowedTypes is null when the layout
        /// value has no such attribute.
        /// </summary>
        public class AllowedLoudnessMeasurementTypesForTargetChannelLayout : ObjectWithApplyDefaultValue {
            private LoudnessChannelLayouts _channelLayout;
            private List<string> _allowedTypes;

            public LoudnessChannelLayouts ChannelLayout {
                get { return this._channelLayout; }
                set {
                    if (this._channelLayout == value) return;

                    this._channelLayout = value;
                    this.OnPropertyChanged(nameof(this.ChannelLayout));
                }
            }

            public List<string> AllowedTypes {
                get { return this._allowedTypes; }
                set {
                    if (object.Equals(this._allowedTypes, value)) return;

                    this._allowedTypes = value;
                    this.OnPropertyChanged(nameof(this.AllowedTypes));
                }
            }

        }

        #endregion

        #region Loudness Measurement Works



        #region LoudnessMeasurementWork

        #region loudnessMeasurementWorks

        /// <summary>
        /// Works for input-source tracks. _prepareLoudnessMeasurementWorks replaces the whole
        /// collection instead of editing it, so the setter's notification fires. While the input is
        /// the audio source, that notification reselects the live work.
        /// </summary>
        private ExObservableCollection<LoudnessMeasurementWork> _loudnessMeasurementWorks;

        public ExObservableCollection<LoudnessMeasurementWork> loudnessMeasurementWorks {
            get { return _loudnessMeasurementWorks; }
            set {
                if (object.Equals(_loudnessMeasurementWorks, value)) return;

                _loudnessMeasurementWorks = value;
                OnPropertyChanged(nameof(loudnessMeasurementWorks));
            }
        }

        #endregion

        #region outputLoudnessMeasurementWorks

        private ExObservableCollection<LoudnessMeasurementWork> _outputLoudnessMeasurementWorks;

        /// <summary>
        /// Output-source counterpart of loudnessMeasurementWorks. Replacing it reselects the live
        /// work only while the output is the audio source.
        /// </summary>
        public ExObservableCollection<LoudnessMeasurementWork> outputLoudnessMeasurementWorks {
            get { return _outputLoudnessMeasurementWorks; }
            set {
                if (object.Equals(_outputLoudnessMeasurementWorks, value)) return;

                _outputLoudnessMeasurementWorks = value;
                OnPropertyChanged(nameof(outputLoudnessMeasurementWorks));
            }
        }

        #endregion

        #region assetAudioTrackLoudnessMeasurementWorks

        private ExObservableCollection<LoudnessMeasurementWork> _assetAudioTrackLoudnessMeasurementWorks;

        /// <summary>
        /// Works for the asset's own audio tracks. They never feed the live meter, but their
        /// results are written into the asset metadata as they arrive.
        /// </summary>
        public ExObservableCollection<LoudnessMeasurementWork> assetAudioTrackLoudnessMeasurementWorks {
            get { return _assetAudioTrackLoudnessMeasurementWorks; }
            set {
                if (object.Equals(_assetAudioTrackLoudnessMeasurementWorks, value)) return;

                _assetAudioTrackLoudnessMeasurementWorks = value;
                OnPropertyChanged(nameof(assetAudioTrackLoudnessMeasurementWorks));
            }
        }

        #endregion

        #endregion

        #region currentLoudnessMeasurementWorkForLiveData

        private LoudnessMeasurementWork _currentLoudnessMeasurementWorkForLiveData;

        /// <summary>
        /// The work whose track the live meter shows. Besides its own name, the setter notifies the
        /// three profile properties derived from it. The self-subscription then records its track
        /// ID and applies it to the player through ApplyCurrentLoudnessMeasurementWorkForLiveData.
        /// </summary>
        public LoudnessMeasurementWork currentLoudnessMeasurementWorkForLiveData {
            get { return _currentLoudnessMeasurementWorkForLiveData; }
            set {
                if (object.Equals(_currentLoudnessMeasurementWorkForLiveData, value)) return;

                _currentLoudnessMeasurementWorkForLiveData = value;
                OnPropertyChanged(nameof(currentLoudnessProfile));   
                OnPropertyChanged(nameof(currentLoudnessParameters));
                OnPropertyChanged(nameof(currentEntireLoudnessProfile));
                OnPropertyChanged(nameof(currentLoudnessMeasurementWorkForLiveData));
            }
        }

        #endregion

        #region currentLoudnessMeasurementWorkTrackIDForLiveData_ForInput

        private ulong? _currentLoudnessMeasurementWorkTrackIDForLiveData_ForInput;

        /// <summary>
        /// Last live track ID chosen from the input collection. It outlives rebuilds of the
        /// collection, so SetDefaultCurrentLoudnessMeasurementWorkForLiveData can find the same
        /// track again among newly created works. It is cleared when the asset package changes.
        /// </summary>
        public ulong? currentLoudnessMeasurementWorkTrackIDForLiveData_ForInput {
            get { return _currentLoudnessMeasurementWorkTrackIDForLiveData_ForInput; }
            set {
                if (object.Equals(_currentLoudnessMeasurementWorkTrackIDForLiveData_ForInput, value)) return;

                _currentLoudnessMeasurementWorkTrackIDForLiveData_ForInput = value;
                OnPropertyChanged(nameof(currentLoudnessMeasurementWorkTrackIDForLiveData_ForInput));
            }
        }

        #endregion

        #region currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutput

        private ulong? _currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutput;

        /// <summary>
        /// Output-side counterpart of the remembered input track ID. It is preferred over the
        /// current work's ID when the live work is chosen again for the output source.
        /// </summary>
        public ulong? currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutput {
            get { return _currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutput; }
            set {
                if (object.Equals(_currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutput, value)) return;

                _currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutput = value;
                OnPropertyChanged(nameof(currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutput));
            }
        }

        #endregion

        #endregion

        #region monitorDepObject

        private AudioLoudnessManager.MonitorDependencyObject _monitorDependencyObject;

        /// <summary>
        /// Dependency object created on the UI dispatcher and bound to the loudness monitor's
        /// audioSource setting. Through it, edits to that setting reach
        /// monitorDependencyObject_PropertyChanged.
        /// </summary>
        private AudioLoudnessManager.MonitorDependencyObject monitorDependencyObject {
            get { return this._monitorDependencyObject; }
            set {
                if (object.Equals(this._monitorDependencyObject, value)) return;

                this._monitorDependencyObject = value;
                OnPropertyChanged(nameof(monitorDependencyObject));
            }
        }

        #endregion



        #region readingTotalHitCount

        /// <summary>
        /// Size limit of the live sample buffer. A 10 second display period gives 10000 / 200 = 50,
        /// plus 1 = 51 samples. The integer cast truncates, so 0.3 s gives 300 / 200 = 1.5,
        /// truncated to 1, plus 1 = 2.
        /// </summary>
        private int readingTotalHitCount => (int)(totalDisplayPeriod / readingPeriod) + 1;

        #endregion

        #region plotRenderPropertyCount

        /// <summary>
        /// Counted once per instance by reflection: the number of LoudnessData properties that
        /// carry LoudnessPlotConfigAttribute.
        /// </summary>
        private int plotRenderPropertyCount = typeof(AXPlayerWrapper.LoudnessData).GetProperties().Count(
            p => p.GetCustomAttribute<LoudnessPlotConfigAttribute>() != null);

        #endregion

        /// <summary>
        /// Worker that wraps ReadingData. It is created idle in the constructor, started or resumed
        /// and stopped by InvalidateReadingProcess, and stopped when the application exits.
        /// </summary>
        private ThreadProcess readingProcess;

        #region settingsChangedForRestartAudioTrackLoudnessMeasurementMonitor

        /// <summary>
        /// Holds one bound value per SettingsPropertyNames entry. Its PropertyValueChanged event
        /// feeds the debounce that restarts asset audio track measurement.
        /// </summary>
        private PropertyValueChangedMonitor<SettingsPropertyNames> settingsChangedForRestartAudioTrackLoudnessMeasurementMonitor;

        #endregion

        #region actionWhenSettingsChangedForRestartAudioTrackLoudnessMeasurementTimer + INTERVAL_MILLISECONDS

        /// <summary>
        /// Debounce window in milliseconds. Bursts of settings changes less than 300 ms apart cause
        /// one restart, 300 ms after the last change.
        /// </summary>
        private const int actionWhenSettingsChangedForRestartAudioTrackLoudnessMeasurementTimer_INTERVAL_MILLISECONDS = 300;
        private DispatcherTimer actionWhenSettingsChangedForRestartAudioTrackLoudnessMeasurementTimer;

        #endregion

        /// <summary>
        /// JSON snapshots of the two collection settings. The change handler serializes the current
        /// value and compares it with these, so a restart fires only when the serialized content
        /// differs. The constructor sets both after the monitor is registered.
        /// </summary>
        private string prevCustomLoudnessMeasurementConfigsJsonStr;
        private string prevLoudnessMeasurementConfigTypeForTargetChannelLayoutsJsonStr;

        #endregion



        #region constructor

        public AudioLoudnessManager() {
            AXPlayerController axPlayerController = AXPlayerController.Instance();
            AppSettingsManager appSetMgr = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance;
            AppSettings appSet = appSetMgr.data;
            AppSettings.LoudnessMonitor appSet_LM = appSet.loudnessMonitor;
            AXPlayerWrapper.LoudnessProfile.Parameters customLoudnessProfileParameters = appSet_LM.customLoudnessProfileParams;
            // The momentary window is clamped so it never exceeds the short-term window, and the
            // settings are saved only when a clamp happened. For example, momentary 5 with
            // short-term 3 becomes momentary 3.
            if (customLoudnessProfileParameters.momentaryWindow > customLoudnessProfileParameters.shortTermWindow) {
                customLoudnessProfileParameters.momentaryWindow = customLoudnessProfileParameters.shortTermWindow;
                appSet.Save();
            }

            // A stored predefined ID that the player cannot resolve is replaced by EBU_R128. The
            // new value is saved and pushed to the player so both sides agree before any work is
            // built.
            if (appSet_LM.loudnessProfileID != CUSTOM_PROFILE_ID && axPlayerController.GetLoudnessProfile(appSet_LM.loudnessProfileID) == null) {
                appSet_LM.loudnessProfileID = (int)PredefinedProfileID.EBU_R128;
                appSet.Save();

                axPlayerController.ApplyAppSettings_LoudnessMonitor();
            }

            // The custom profile is built around the parameters object from the settings, with the
            // custom ID and localized units. Assigning it also raises the dependent property
            // notifications.
            this.customLoudnessProfile = new AXPlayerWrapper.LoudnessProfile() {
                id = CUSTOM_PROFILE_ID,
                name = Strings.AudioLoudnessMeter_LoudnessProfile_Custom,
                parameters = customLoudnessProfileParameters,
                units = new AXPlayerWrapper.LoudnessProfile.Units() {
                    loudness = Strings.Unit_LUFS,
                    loudnessRange = Strings.Unit_LoudnessRange,
                }
            };

            // The worker is only created here. InvalidateReadingProcess starts it when an asset is
            // loaded, playback runs and a live work is selected.
            readingProcess = new ThreadProcess(ReadingData);

            RefreshReadingPeriod();
            RefreshDisplayValueFormat();
            // Weak subscription, so the controller does not keep this manager alive only through
            // this handler. The remove-then-add pattern used throughout the constructor leaves
            // exactly one subscription per handler.
            ExWeakEventManagerHelper.RemoveAndAddHandler<AXPlayerController, PropertyChangedEventArgs>(axPlayerController, nameof(axPlayerController.PropertyChanged), axPlayerController_PropertyChanged);

            axPlayerController._AXPlayer.LoudnessStatusChangedEvent -= _AXPlayer_LoudnessStatusChangedEvent;
            axPlayerController._AXPlayer.LoudnessStatusChangedEvent += _AXPlayer_LoudnessStatusChangedEvent;

            axPlayerController._AXPlayer.LoudnessStatusChangedEventEx -= _AXPlayer_LoudnessStatusChangedEventEx;
            axPlayerController._AXPlayer.LoudnessStatusChangedEventEx += _AXPlayer_LoudnessStatusChangedEventEx;

            axPlayerController._AXPlayer.StatusChangedEvent -= _AXPlayer_StatusChangedEvent;
            axPlayerController._AXPlayer.StatusChangedEvent += _AXPlayer_StatusChangedEvent;

            // Invoke is synchronous, so the dependency object and its binding exist before the
            // next line subscribes to it. The binding follows the data.loudnessMonitor.audioSource
            // path on the settings manager, so a replaced data object is picked up as well.
            Application.Current.Dispatcher.Invoke(() => {
                monitorDependencyObject = new MonitorDependencyObject();
                BindingOperations.SetBinding(
                    monitorDependencyObject,
                    MonitorDependencyObject.audioSourceProperty,
                    new Binding() {
                        Source = appSetMgr,
                        Path = new PropertyPath(nameof(appSetMgr.data) + "." + nameof(appSet.loudnessMonitor) + "." + nameof(appSet_LM.audioSource))
                    });
            });

            // The handler is attached only after the binding is set, so a notification raised
            // while the binding first applies its value does not reach
            // monitorDependencyObject_PropertyChanged.
            monitorDependencyObject.PropertyChanged -= monitorDependencyObject_PropertyChanged;
            monitorDependencyObject.PropertyChanged += monitorDependencyObject_PropertyChanged;

            // Around a settings reload, the audioSource handler is detached before loading and
            // attached again afterwards. The reloaded value therefore does not trigger a save and
            // a push to the player.
            appSetMgr.LoadDataBefore -= Instance_LoadDataBefore;
            appSetMgr.LoadDataBefore += Instance_LoadDataBefore;

            appSetMgr.LoadDataFinish -= Instance_LoadDataFinish;
            appSetMgr.LoadDataFinish += Instance_LoadDataFinish;

            // The Exit subscription is queued to the dispatcher asynchronously instead of being
            // made inline like the other subscriptions.
            Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                Application.Current.Exit -= Current_Exit;
                Application.Current.Exit += Current_Exit;
            }));

            axPlayerController.DockingManagerReady -= axPlayerController_DockingManagerReady;
            axPlayerController.DockingManagerReady += axPlayerController_DockingManagerReady;

            axPlayerController.AppSettingsApplied -= AxPlayerController_AppSettingsApplied;
            axPlayerController.AppSettingsApplied += AxPlayerController_AppSettingsApplied;

            axPlayerController.MixingChanged -= AxPlayerController_MixingChanged;
            axPlayerController.MixingChanged += AxPlayerController_MixingChanged;

            // Self-subscription. Changes to the work collections and to the live work are handled
            // in AudioLoudnessManager_PropertyChanged instead of inside each setter.
            PropertyChanged -= AudioLoudnessManager_PropertyChanged;
            PropertyChanged += AudioLoudnessManager_PropertyChanged;

            // Created on the UI dispatcher, so the DispatcherTimer ticks on the UI thread. Each
            // registered property is bound to its settings path inside the monitor.
            Application.Current.Dispatcher.Invoke(() => {
                actionWhenSettingsChangedForRestartAudioTrackLoudnessMeasurementTimer = new DispatcherTimer {
                    Interval = TimeSpan.FromMilliseconds(actionWhenSettingsChangedForRestartAudioTrackLoudnessMeasurementTimer_INTERVAL_MILLISECONDS)
                };
                actionWhenSettingsChangedForRestartAudioTrackLoudnessMeasurementTimer.Tick += ActionWhenSettingsChangedForRestartAudioTrackLoudnessMeasurementTimer_Tick;

                // Each RegisterProperty call supplies a key, the value type and a callback that
                // binds the monitor's property to a path under the settings manager's data.
                settingsChangedForRestartAudioTrackLoudnessMeasurementMonitor = new PropertyValueChangedMonitor<SettingsPropertyNames>();

                // 評量資產聲軌音量
                settingsChangedForRestartAudioTrackLoudnessMeasurementMonitor.RegisterProperty(
                    SettingsPropertyNames.EnableAssetAudioTrackLoudnessMeasurement, 
                    typeof(bool),
                    (dp, obj) => 
                        BindingOperations.SetBinding(
                            obj, 
                            dp, 
                            new Binding(nameof(appSetMgr.data) + "." + nameof(appSet.loudnessMonitor) + "." + nameof(appSet_LM.enableAssetAudioTrackLoudnessMeasurement)) {
                                Source = appSetMgr
                            }
                        )
                    );

                #region 語言判定

                settingsChangedForRestartAudioTrackLoudnessMeasurementMonitor.RegisterProperty(
                    SettingsPropertyNames.LanguageDetection_Enabled, 
                    typeof(bool),
                    (dp, obj) => 
                        BindingOperations.SetBinding(
                            obj, 
                            dp, 
                            new Binding(nameof(appSetMgr.data) + "." + nameof(appSet.languageDetection) + "." + nameof(appSet.languageDetection.enabled)) {
                                Source = appSetMgr
                            }
                        )
                    );

                settingsChangedForRestartAudioTrackLoudnessMeasurementMonitor.RegisterProperty(
                    SettingsPropertyNames.LanguageDetection_StartOffsetPercent, 
                    typeof(int),
                    (dp, obj) => 
                        BindingOperations.SetBinding(
                            obj, 
                            dp, 
                            new Binding(nameof(appSetMgr.data) + "." + nameof(appSet.languageDetection) + "." + nameof(appSet.languageDetection.startOffsetPercent)) {
                                Source = appSetMgr
                            }
                        )
                    );

                settingsChangedForRestartAudioTrackLoudnessMeasurementMonitor.RegisterProperty(
                    SettingsPropertyNames.LanguageDetection_ModelName, 
                    typeof(string),
                    (dp, obj) =>
                        BindingOperations.SetBinding(
                            obj, 
                            dp, 
                            new Binding(nameof(appSetMgr.data) + "." + nameof(appSet.languageDetection) + "." + nameof(appSet.languageDetection.modelName)) {
                                Source = appSetMgr
                            }
                        )
                    );

                settingsChangedForRestartAudioTrackLoudnessMeasurementMonitor.RegisterProperty(
                    SettingsPropertyNames.LanguageDetection_ConfidenceThresholdInPercent, 
                    typeof(int),
                    (dp, obj) =>
                        BindingOperations.SetBinding(
                            obj, 
                            dp,
                            new Binding(nameof(appSetMgr.data) + "." + nameof(appSet.languageDetection) + "." + nameof(appSet.languageDetection.confidenceThresholdInPercent)) {
                                Source = appSetMgr
                            }
                        )
                    );

                settingsChangedForRestartAudioTrackLoudnessMeasurementMonitor.RegisterProperty(
                    SettingsPropertyNames.LanguageDetection_MaxNoOfInstances, 
                    typeof(int),
                    (dp, obj) => 
                        BindingOperations.SetBinding(
                            obj, 
                            dp, 
                            new Binding(nameof(appSetMgr.data) + "." + nameof(appSet.languageDetection) + "." + nameof(appSet.languageDetection.maxNoOfInstances)) {
                                Source = appSetMgr
                            }
                        )
                    );

                settingsChangedForRestartAudioTrackLoudnessMeasurementMonitor.RegisterProperty(
                    SettingsPropertyNames.LanguageDetection_MaxDurationInSeconds, 
                    typeof(int),
                    (dp, obj) => 
                        BindingOperations.SetBinding(
                            obj, 
                            dp, 
                            new Binding(nameof(appSetMgr.data) + "." + nameof(appSet.languageDetection) + "." + nameof(appSet.languageDetection.maxDurationInSeconds)) {
                                Source = appSetMgr
                            }
                        )
                    );

                settingsChangedForRestartAudioTrackLoudnessMeasurementMonitor.RegisterProperty(
                    SettingsPropertyNames.LanguageDetection_CpuThreadPercent, 
                    typeof(int),
                    (dp, obj) => 
                        BindingOperations.SetBinding(
                            obj, 
                            dp, 
                            new Binding(nameof(appSetMgr.data) + "." + nameof(appSet.languageDetection) + "." + nameof(appSet.languageDetection.cpuThreadPercent)) {
                                Source = appSetMgr
                            }
                        )
                    );

                #endregion

                // The two collection-typed registrations are special-cased in the change handler.
                // A notification for them counts only when the JSON snapshot changes.
                settingsChangedForRestartAudioTrackLoudnessMeasurementMonitor.RegisterProperty(
                    SettingsPropertyNames.Loudness_CustomLoudnessMeasurementConfigs, 
                    typeof(ExObservableCollection<LoudnessMeasurementConfig>),
                    (dp, obj) => 
                        BindingOperations.SetBinding(
                            obj, 
                            dp, 
                            new Binding(nameof(appSetMgr.data) + "."  + nameof(appSet.loudnessMonitor) + "." + nameof(appSet_LM.CustomLoudnessMeasurementConfigs)) {
                                Source = appSetMgr
                            }
                        )
                    );

                settingsChangedForRestartAudioTrackLoudnessMeasurementMonitor.RegisterProperty(
                    SettingsPropertyNames.Loudness_LoudnessMeasurementConfigTypeForTargetChannelLayouts, 
                    typeof(List<LoudnessMeasurementConfigTypeForTargetChannelLayout>),
                    (dp, obj) => 
                        BindingOperations.SetBinding(
                            obj, 
                            dp, 
                            new Binding(nameof(appSetMgr.data) + "." + nameof(appSet.loudnessMonitor) + "." + nameof(appSet_LM.LoudnessMeasurementConfigTypeForTargetChannelLayouts)) {
                                Source = appSetMgr
                            }
                        )
                    );
            });

            // Baselines taken from the current settings, so the first notification for an
            // unchanged collection does not trigger a restart.
            this.prevCustomLoudnessMeasurementConfigsJsonStr = JsonConvert.SerializeObject(appSetMgr.data.loudnessMonitor.CustomLoudnessMeasurementConfigs);
            this.prevLoudnessMeasurementConfigTypeForTargetChannelLayoutsJsonStr = JsonConvert.SerializeObject(appSetMgr.data.loudnessMonitor.LoudnessMeasurementConfigTypeForTargetChannelLayouts);




            // Subscribed last, after all registrations and baselines exist.
            settingsChangedForRestartAudioTrackLoudnessMeasurementMonitor.PropertyValueChanged -= SettingsChangedForRestartAudioTrackLoudnessMeasurementMonitor_PropertyValueChanged;
            settingsChangedForRestartAudioTrackLoudnessMeasurementMonitor.PropertyValueChanged += SettingsChangedForRestartAudioTrackLoudnessMeasurementMonitor_PropertyValueChanged;
        }

        #endregion

        #region EventHandlers

        #region _AXPlayer_StatusChangedEvent

        /// <summary>
        /// Only LOADSTARTED is acted on. When a new load begins, the reading worker is stopped or
        /// resumed according to the current package, play state and live work.
        /// </summary>
        private void _AXPlayer_StatusChangedEvent(object sender, _DVideoPlayerEvents_StatusChangedEventEvent e) {
            AXPlayerWrapper.StatusChanged loadedPlayStatus = (AXPlayerWrapper.StatusChanged) e.status;
            if (loadedPlayStatus == AXPlayerWrapper.StatusChanged.LOADSTARTED) {
                InvalidateReadingProcess();
            }
        }

        #endregion

        /// <summary>
        /// One-shot timer: it stops itself first, so each debounced burst gives at most one
        /// restart. The restart is skipped when neither asset audio track loudness measurement nor
        /// language detection is enabled on the controller.
        /// </summary>
        private void ActionWhenSettingsChangedForRestartAudioTrackLoudnessMeasurementTimer_Tick(object sender, EventArgs e) {
            this.actionWhenSettingsChangedForRestartAudioTrackLoudnessMeasurementTimer.Stop();

            AXPlayerController axpc = AXPlayerController.Instance();
            if (!(axpc.enableAudioTrackLoudnessMeasurement || axpc.EnableLanguageDetect)) return;

            axpc.StartAudioTrackLoudnessMeasurement();
        }

        /// <summary>
        /// Stopping and starting again resets the interval. Three changes at 0, 100 and 200 ms
        /// therefore give a single tick at 500 ms.
        /// </summary>
        private void FireActionWhenSettingsChangedForRestartAudioTrackLoudnessMeasurement() {
            this.actionWhenSettingsChangedForRestartAudioTrackLoudnessMeasurementTimer.Stop();
            this.actionWhenSettingsChangedForRestartAudioTrackLoudnessMeasurementTimer.Start();
        }

        /// <summary>
        /// Custom measurement configs restart measurement only when their JSON changed and some
        /// channel-layout mapping refers to a custom config by uuid. The mapping list restarts
        /// whenever its JSON changed. Every other registered setting restarts unconditionally. Each
        /// snapshot is updated even when no restart is fired.
        /// </summary>
        private void SettingsChangedForRestartAudioTrackLoudnessMeasurementMonitor_PropertyValueChanged(object sender, PropertyValueChangedMonitor<SettingsPropertyNames>.PropertyValueChangedEventArgs e) {
            if (e.PropertyName == SettingsPropertyNames.Loudness_CustomLoudnessMeasurementConfigs) {
                AppSettingsManager appSetMgr = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance;
                AppSettings.LoudnessMonitor lm = appSetMgr.data.loudnessMonitor;
                string json = JsonConvert.SerializeObject(lm.CustomLoudnessMeasurementConfigs);
                if (json != this.prevCustomLoudnessMeasurementConfigsJsonStr) {
                    if (lm.LoudnessMeasurementConfigTypeForTargetChannelLayouts?.Any(l => lm.CustomLoudnessMeasurementConfigs?.Any(c => l.LoudnessMeasurementType == c.uuid) == true) == true) {
                        FireActionWhenSettingsChangedForRestartAudioTrackLoudnessMeasurement();
                    }
                }
                this.prevCustomLoudnessMeasurementConfigsJsonStr = json;
            } else if(e.PropertyName == SettingsPropertyNames.Loudness_LoudnessMeasurementConfigTypeForTargetChannelLayouts) {
                AppSettingsManager appSetMgr = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance;
                string json = JsonConvert.SerializeObject(appSetMgr.data.loudnessMonitor.LoudnessMeasurementConfigTypeForTargetChannelLayouts);
                if (json != this.prevLoudnessMeasurementConfigTypeForTargetChannelLayoutsJsonStr) {
                    FireActionWhenSettingsChangedForRestartAudioTrackLoudnessMeasurement();
                }
                this.prevLoudnessMeasurementConfigTypeForTargetChannelLayoutsJsonStr = json;
            } else {
                FireActionWhenSettingsChangedForRestartAudioTrackLoudnessMeasurement();
            }
        }

        /// <summary>
        /// A change in mixing can change the track parameters of every source, so all three
        /// collections are rebuilt.
        /// </summary>
        private void AxPlayerController_MixingChanged(object sender, EventArgs e) {
            prepareLoudnessMeasurementWorks();
        }

        /// <summary>
        /// A replaced collection affects the live work only when it belongs to the source that the
        /// meter currently follows.
        /// </summary>
        private void AudioLoudnessManager_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            AXPlayerController axPlayerController = AXPlayerController.Instance();
            AppSettings.LoudnessMonitor lm = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data.loudnessMonitor;

            if (e.PropertyName == nameof(loudnessMeasurementWorks)) {
                if (axPlayerController.AudioLoudnessSourceFromInput) {
                    SetDefaultCurrentLoudnessMeasurementWorkForLiveData();
                }
            } else
            if (e.PropertyName == nameof(outputLoudnessMeasurementWorks)) {
                if (!axPlayerController.AudioLoudnessSourceFromInput) {
                    SetDefaultCurrentLoudnessMeasurementWorkForLiveData();
                }
            } else
            if (e.PropertyName == nameof(currentLoudnessMeasurementWorkForLiveData)) {
                // The new live work's ID is remembered in the slot of the collection that contains
                // it, with the input collection checked first. A null live work leaves both
                // remembered IDs unchanged.
                if (currentLoudnessMeasurementWorkForLiveData != null) {
                    bool isInput = false;
                    if (!loudnessMeasurementWorks.IsNullOrEmpty() && loudnessMeasurementWorks.Any(l => l == currentLoudnessMeasurementWorkForLiveData)) {
                        currentLoudnessMeasurementWorkTrackIDForLiveData_ForInput = currentLoudnessMeasurementWorkForLiveData.IDFromOCX;
                        isInput = true;
                    }
                    if (!isInput && !outputLoudnessMeasurementWorks.IsNullOrEmpty() && outputLoudnessMeasurementWorks.Any(l => l == currentLoudnessMeasurementWorkForLiveData)) {
                        currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutput = currentLoudnessMeasurementWorkForLiveData.IDFromOCX;
                    }
                }

                // Applied even when the live work became null, so the player's monitor track and
                // the live buffer are cleared.
                ApplyCurrentLoudnessMeasurementWorkForLiveData();
            }
        }

        /// <summary>
        /// The reading worker is re-evaluated first, so polling stops when the live work is gone.
        /// isOutput is computed before the null check because clearing also needs to know which
        /// side to clear.
        /// </summary>
        private void ApplyCurrentLoudnessMeasurementWorkForLiveData() {
            InvalidateReadingProcess();

            AXPlayerController axPlayerController = AXPlayerController.Instance();

            bool isOutput = outputLoudnessMeasurementWorks?.Contains(currentLoudnessMeasurementWorkForLiveData) == true;

            if (currentLoudnessMeasurementWorkForLiveData == null) {
                axPlayerController.ClearAudioLoudnessMonitorTrack(isOutput);
                ClearLiveData();
            } else {
                UInt64 trackID = currentLoudnessMeasurementWorkForLiveData.IDFromOCX;

                // The player is pointed at the new track, and its decoder type is switched to the
                // work's algorithm. The live buffer is then cleared, so samples from the previous
                // track do not mix with new ones.
                axPlayerController.SetAudioLoudnessMonitorTrack(trackID, isOutput);

                if (currentLoudnessMeasurementWorkForLiveData?.Config?.Algorithm != null) {
                    axPlayerController.loudnessDecoderType = currentLoudnessMeasurementWorkForLiveData.Config.Algorithm.loudnessDecoderType;
                    // 介面顯示是以切換的演算法為主，顯示不同演算法的 Loudness Measurement 目前最新的值
                }

                ClearLiveData();
            }
        }

        /// <summary>
        /// Chooses the live work for the active source. A null collection gives a null live work.
        /// Otherwise the remembered per-source ID wins over the current work's ID. When no work has
        /// that ID, the first work is chosen, and an empty collection gives null.
        /// </summary>
        private void SetDefaultCurrentLoudnessMeasurementWorkForLiveData() {
            AXPlayerController axPlayerController = AXPlayerController.Instance();

            ExObservableCollection<LoudnessMeasurementWork> works;
            if (axPlayerController.AudioLoudnessSourceFromInput) {
                works = loudnessMeasurementWorks;
            } else {
                works = outputLoudnessMeasurementWorks;
            }
            if (works == null) {
                currentLoudnessMeasurementWorkForLiveData = null;
                return;
            }

            // Watching the collection lets a work added later become the live work when nothing is
            // selected yet. Removing the handler first avoids a second subscription on the same
            // collection.
            works.CollectionChanged -= Works_CollectionChanged;
            works.CollectionChanged += Works_CollectionChanged;

            UInt64? trackID = currentLoudnessMeasurementWorkForLiveData?.IDFromOCX;
            // 當使用者在介面修改輸出聲軌 Channel 時
            // 新的 track ID 會因為 LoudnessMeasurementWork 為 ocx 重新產生，導致尋找要顯示的 LoudnessMeasurementWork 找不到
            // 因此這時要再尋找的 track ID 需被複寫
            if (axPlayerController.AudioLoudnessSourceFromInput) {
                if (currentLoudnessMeasurementWorkTrackIDForLiveData_ForInput != null) {
                    trackID = currentLoudnessMeasurementWorkTrackIDForLiveData_ForInput;
                }
            } else {
                if (currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutput != null) {
                    trackID = currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutput;
                }
            }

            LoudnessMeasurementWork w = null;
            if (trackID.HasValue) {
                // Example: with the remembered output ID 7 and works with IDs 5 and 7, the work
                // with ID 7 is chosen even if the current live work had ID 5.
                w = works.FirstOrDefault(w => w.IDFromOCX == trackID);
            }
            if (w == null) {
                w = works.FirstOrDefault();
            }

            currentLoudnessMeasurementWorkForLiveData = w;
        }

        /// <summary>
        /// Fills an empty live selection with the first added work. Removals and resets carry no
        /// NewItems, so the selection stays null after them.
        /// </summary>
        private void Works_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e) {
            if (currentLoudnessMeasurementWorkForLiveData == null) {
                LoudnessMeasurementWork w = e.NewItems?.OfType<LoudnessMeasurementWork>().FirstOrDefault();
                currentLoudnessMeasurementWorkForLiveData = w;
            }
        }

        /// <summary>
        /// Asset audio track events. The *_ALL statuses toggle the calculating flag and finalize
        /// all asset works. Per-track statuses update one work, where trackID is the physical track
        /// index used to find that work.
        /// </summary>
        private void _AXPlayer_LoudnessStatusChangedEvent(object sender, _DVideoPlayerEvents_LoudnessStatusChangedEventEvent e) {
            AXPlayerWrapper.LoudnessStatusChanged status = (AXPlayerWrapper.LoudnessStatusChanged) e.status;

            AXPlayerController axPlayerController = AXPlayerController.Instance();

            UInt64 trackID = (UInt64) e.trackID;

            if (status == AXPlayerWrapper.LoudnessStatusChanged.ASSET_AUDIO_TRACK_LOUDNESSMEASUREMENT_START_ALL) {
                StartLoudnessMeasurementWork(LoudnessMeasurementSource.Asset);
            } else
            if (status == AXPlayerWrapper.LoudnessStatusChanged.ASSET_AUDIO_TRACK_LOUDNESSMEASUREMENT_COMPLETE_ALL) {
                CompleteLoudnessMeasurementWork(LoudnessMeasurementSource.Asset);
            } else

            if (status == AXPlayerWrapper.LoudnessStatusChanged.ASSET_AUDIO_TRACK_LOUDNESSMEASUREMENT) {
                UpdateLoudnessMeasurementWork(trackID, source: LoudnessMeasurementSource.Asset);
            } else
            if (status == AXPlayerWrapper.LoudnessStatusChanged.ASSET_AUDIO_TRACK_LOUDNESSMEASUREMENT_START) {
                UpdateLoudnessMeasurementWork(trackID, UpdateLoudnessMeasurementWorkSource.Start, LoudnessMeasurementSource.Asset);
            } else
            if (status == AXPlayerWrapper.LoudnessStatusChanged.ASSET_AUDIO_TRACK_LOUDNESSMEASUREMENT_COMPLETE) {
                UpdateLoudnessMeasurementWork(trackID, UpdateLoudnessMeasurementWorkSource.Complete, LoudnessMeasurementSource.Asset);
            }
        }

        /// <summary>
        /// Input and output track events. Their trackID is the track unique ID, and the output
        /// statuses are routed to the output collection.
        /// </summary>
        private void _AXPlayer_LoudnessStatusChangedEventEx(object sender, _DVideoPlayerEvents_LoudnessStatusChangedEventExEvent e) {
            AXPlayerWrapper.LoudnessStatusChanged status = (AXPlayerWrapper.LoudnessStatusChanged) e.status;

            if (status == AXPlayerWrapper.LoudnessStatusChanged.LOUDNESSMEASUREMENT_START_ALL) {
                StartLoudnessMeasurementWork();
            } else
            if (status == AXPlayerWrapper.LoudnessStatusChanged.LOUDNESSMEASUREMENT_COMPLETE_ALL) {
                CompleteLoudnessMeasurementWork();
            } else

            if (status == AXPlayerWrapper.LoudnessStatusChanged.LOUDNESSMEASUREMENT) {
                UpdateLoudnessMeasurementWork(e.trackID);
            } else
            if (status == AXPlayerWrapper.LoudnessStatusChanged.LOUDNESSMEASUREMENT_START) {
                UpdateLoudnessMeasurementWork(e.trackID, UpdateLoudnessMeasurementWorkSource.Start);
            } else
            if (status == AXPlayerWrapper.LoudnessStatusChanged.LOUDNESSMEASUREMENT_COMPLETE) {
                UpdateLoudnessMeasurementWork(e.trackID, UpdateLoudnessMeasurementWorkSource.Complete);
            } else
            if (status == AXPlayerWrapper.LoudnessStatusChanged.OUTPUT_LOUDNESSMEASUREMENT_START_ALL) {
                StartLoudnessMeasurementWork(LoudnessMeasurementSource.Output);
            } else
            if (status == AXPlayerWrapper.LoudnessStatusChanged.OUTPUT_LOUDNESSMEASUREMENT_COMPLETE_ALL) {
                CompleteLoudnessMeasurementWork(LoudnessMeasurementSource.Output);
            } else

            if (status == AXPlayerWrapper.LoudnessStatusChanged.OUTPUT_LOUDNESSMEASUREMENT) {
                UpdateLoudnessMeasurementWork(e.trackID, source: LoudnessMeasurementSource.Output);
            } else
            if (status == AXPlayerWrapper.LoudnessStatusChanged.OUTPUT_LOUDNESSMEASUREMENT_START) {
                UpdateLoudnessMeasurementWork(e.trackID, UpdateLoudnessMeasurementWorkSource.Start, LoudnessMeasurementSource.Output);
            } else
            if (status == AXPlayerWrapper.LoudnessStatusChanged.OUTPUT_LOUDNESSMEASUREMENT_COMPLETE) {
                UpdateLoudnessMeasurementWork(e.trackID, UpdateLoudnessMeasurementWorkSource.Complete, LoudnessMeasurementSource.Output);
            }
        }

        #endregion



        #region GetAlgorithm

        /// <summary>
        /// Turns a measurement type string into an algorithm. Keys of
        /// LoudnessMeasurementTypes.Descriptions are predefined types: standard ones get the ID of
        /// the profile whose type matches without regard to case, and the rest become Dolby
        /// Dialogue Intelligence settings. Any other string is looked up as a custom config uuid.
        /// Null is returned when nothing matches.
        /// </summary>
        public LoudnessMeasurementAlgorithm GetAlgorithm(
            string loudnessMeasurementType, 
            ExObservableCollection<LoudnessMeasurementConfig> customConfigs = null) {
            string ltype = loudnessMeasurementType;

            LoudnessMeasurementAlgorithm algorithm = new LoudnessMeasurementAlgorithm();

            var descriptions = LoudnessMeasurementTypes.Descriptions;
            var lps = AXPlayerController.Instance().GetLoudnessProfiles();

            if (descriptions.ContainsKey(ltype)) {
                // for 3 in 1
                if (LoudnessMeasurementTypes.TypesForStandard.Contains(loudnessMeasurementType)) {
                    // standard
                    algorithm.loudnessDecoderType = AXPlayerWrapper.LoudnessDecoderType.Standard;

                    // The standard type needs a player profile with the same type. Without one,
                    // null is returned and the caller keeps an algorithm-less config.
                    AXPlayerWrapper.LoudnessProfile profile = lps.FirstOrDefault(profile => profile.type.Equals(ltype, StringComparison.OrdinalIgnoreCase));
                    if (profile != null) {
                        algorithm.loudnessProfileID = profile.id;
                    } else {
                        return null;
                    }
                } else {
                    // Dolby Dialogue Intelligence
                    algorithm.loudnessDecoderType = AXPlayerWrapper.LoudnessDecoderType.DolbyDialogueIntelligence;
                    algorithm.dolbyDialogueIntelligenceSetting = new AppSettings.LoudnessMonitor.DolbyDialogueIntelligenceSetting();
                    AppSettings.LoudnessMonitor.DolbyDialogueIntelligenceSetting dolbyDialogueIntelligenceSetting = algorithm.dolbyDialogueIntelligenceSetting;

                    // The three Dialogue Intelligence variants share a speech detection threshold
                    // of 20 and both true-peak options off; only the mode differs. These
                    // comparisons are case-sensitive, unlike the standard profile match.
                    if (ltype.Equals("DDI_WITH_BS1770_1")) {        // DDI with BS1770-1
                        dolbyDialogueIntelligenceSetting.mode = AXPlayerWrapper.DolbyDialogueIntelligenceLoudnessMode.BS1770_1;
                        dolbyDialogueIntelligenceSetting.speechDetectionThreshold = 20;
                        dolbyDialogueIntelligenceSetting.useTruePeakDCBlock = false;
                        dolbyDialogueIntelligenceSetting.useTruePeakEmphasis = false;
                    } else

                    if (ltype.Equals("DDI_WITH_BS1770_2")) {        // DDI with BS1770-2
                        dolbyDialogueIntelligenceSetting.mode = AXPlayerWrapper.DolbyDialogueIntelligenceLoudnessMode.BS1770_2;
                        dolbyDialogueIntelligenceSetting.speechDetectionThreshold = 20;
                        dolbyDialogueIntelligenceSetting.useTruePeakDCBlock = false;
                        dolbyDialogueIntelligenceSetting.useTruePeakEmphasis = false;
                    } else

                    if (ltype.Equals("DDI_WITH_LEQA")) {            // DDI with LEQA
                        dolbyDialogueIntelligenceSetting.mode = AXPlayerWrapper.DolbyDialogueIntelligenceLoudnessMode.LEQA;
                        dolbyDialogueIntelligenceSetting.speechDetectionThreshold = 20;
                        dolbyDialogueIntelligenceSetting.useTruePeakDCBlock = false;
                        dolbyDialogueIntelligenceSetting.useTruePeakEmphasis = false;
                    } else {
                        return null;
                    }
                }
            } else {
                if (customConfigs == null) {
                    // When the caller passes no list, the custom configs in the current settings
                    // are searched.
                    customConfigs = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data.loudnessMonitor.CustomLoudnessMeasurementConfigs;
                }
                LoudnessMeasurementConfig config = customConfigs.FirstOrDefault(cc => cc.uuid == ltype);
                if (config != null && config.Algorithm != null) {
                    // A JSON clone of the stored algorithm is returned, so the caller can change
                    // it without touching the settings.
                    algorithm = config.Algorithm.CloneByJsonSerialization();
                } else {
                    return null;
                }
            }

            // Stamped on every returned algorithm, including a cloned custom one, so it records
            // the type string it was resolved from.
            algorithm.loudnessMeasurementType = loudnessMeasurementType;

            return algorithm;
        }

        #endregion



        #region GetLoudnessProfileForLoudnessMeasurementAlgorithm

        /// <summary>
        /// A standard algorithm with custom parameters gets a clone of customLoudnessProfile whose
        /// parameters are replaced by the algorithm's, so it keeps the custom ID, name and units.
        /// Other standard algorithms look up the profile by ID, Dialogue Intelligence looks up by
        /// mode, and any other decoder type gives null.
        /// </summary>
        public AXPlayerWrapper.LoudnessProfile GetLoudnessProfileForLoudnessMeasurementAlgorithm(LoudnessMeasurementAlgorithm algorithm) {
            if (algorithm == null) return null;

            AXPlayerController axPlayerController = AXPlayerController.Instance();

            if (algorithm.loudnessDecoderType == AXPlayerWrapper.LoudnessDecoderType.Standard) {
                if (algorithm.useCustomLoudnessProfile) {
                    AXPlayerWrapper.LoudnessProfile profile = this.customLoudnessProfile.Clone();
                    profile.parameters = algorithm.customLoudnessProfileParams;
                    return profile;
                } else {
                    return axPlayerController.GetLoudnessProfile(algorithm.loudnessProfileID);
                }
            } else

            if (algorithm.loudnessDecoderType == AXPlayerWrapper.LoudnessDecoderType.DolbyDialogueIntelligence) {
                return axPlayerController.getDolbyDialogueIntelligenceLoudnessProfile(algorithm.dolbyDialogueIntelligenceSetting.mode);
            }

            return null;
        }

        #endregion

        #region GetLoudnessUnitsForLoudnessMeasurementAlgorithm

        /// <summary>
        /// Returns null when the profile cannot be resolved, for the same reasons as the profile
        /// lookup.
        /// </summary>
        public AXPlayerWrapper.LoudnessProfile.Units GetLoudnessUnitsForLoudnessMeasurementAlgorithm(LoudnessMeasurementAlgorithm algorithm) {
            AXPlayerWrapper.LoudnessProfile lp = GetLoudnessProfileForLoudnessMeasurementAlgorithm(algorithm);
            return lp?.units;
        }

        #endregion



        private static ExObservableCollection<LoudnessMeasurementWork> GetSampleLoudnessMeasurementWorks() {
            ExObservableCollection<LoudnessMeasurementWork> works = new ExObservableCollection<LoudnessMeasurementWork>();


            works.Add(new LoudnessMeasurementWork() {
                IDFromOCX = 0,
                Config = new LoudnessMeasurementConfig() {
                    Algorithm = new LoudnessMeasurementAlgorithm() {
                        loudnessProfileID = 0,
                        loudnessDecoderType = AXPlayerWrapper.LoudnessDecoderType.Standard,
                    },
                    ChannelLayout = LoudnessChannelLayouts.ChannelLayout_2_0_or_2_1,
                    Description = "Test 1",
                    LoudnessChannelLayoutMappings = new List<AXPlayerWrapper.LoudnessChannelLayoutMapping>() {
                        new AXPlayerWrapper.LoudnessChannelLayoutMapping() { channelName = AXPlayerWrapper.LoudnessChannelName.LEFT, trackNumber = 0, channelNumber = 0 },
                        new AXPlayerWrapper.LoudnessChannelLayoutMapping() { channelName = AXPlayerWrapper.LoudnessChannelName.RIGHT, trackNumber = 0, channelNumber = 1 },
                    },
                },
                Result = new LoudnessMeasurementResult() {
                    integrated = -122.0, maxMomentary = -1.0, maxShortTerm = -2.0,
                    range = -31.0, integratedSpeechGating = -6.0
                },
            });


            works.Add(new LoudnessMeasurementWork() {
                IDFromOCX = 0,
                Config = new LoudnessMeasurementConfig() {
                    Algorithm = new LoudnessMeasurementAlgorithm() {
                        loudnessProfileID = 1,
                        loudnessDecoderType = AXPlayerWrapper.LoudnessDecoderType.Standard,
                    },
                    ChannelLayout = LoudnessChannelLayouts.ChannelLayout_2_0_or_2_1,
                    Description = "Test 2",
                    LoudnessChannelLayoutMappings = new List<AXPlayerWrapper.LoudnessChannelLayoutMapping>() {
                        new AXPlayerWrapper.LoudnessChannelLayoutMapping() { channelName = AXPlayerWrapper.LoudnessChannelName.LEFT, trackNumber = 0, channelNumber = 0 },
                        new AXPlayerWrapper.LoudnessChannelLayoutMapping() { channelName = AXPlayerWrapper.LoudnessChannelName.RIGHT, trackNumber = 0, channelNumber = 1 },
                    },
                },
                Result = new LoudnessMeasurementResult() {
                    integrated = -22.0, maxMomentary = -1.0, maxShortTerm = -2.0,
                    range = -32.0, integratedSpeechGating = -6.0
                },
            });

            works.Add(new LoudnessMeasurementWork() {
                IDFromOCX = 0,
                Config = new LoudnessMeasurementConfig() {
                    Algorithm = new LoudnessMeasurementAlgorithm() {
                        loudnessDecoderType = AXPlayerWrapper.LoudnessDecoderType.DolbyDialogueIntelligence,
                        dolbyDialogueIntelligenceSetting = new AppSettings.LoudnessMonitor.DolbyDialogueIntelligenceSetting() {
                            mode = AXPlayerWrapper.DolbyDialogueIntelligenceLoudnessMode.LEQA,
                            useTruePeakDCBlock = true,
                        },
                    },
                    ChannelLayout = LoudnessChannelLayouts.ChannelLayout_5_1,
                    Description = "Dolby Test 1",
                    LoudnessChannelLayoutMappings = new List<AXPlayerWrapper.LoudnessChannelLayoutMapping>() {
                        new AXPlayerWrapper.LoudnessChannelLayoutMapping() { channelName = AXPlayerWrapper.LoudnessChannelName.LEFT, trackNumber = 0, channelNumber = 0 },
                        new AXPlayerWrapper.LoudnessChannelLayoutMapping() { channelName = AXPlayerWrapper.LoudnessChannelName.RIGHT, trackNumber = 0, channelNumber = 1 },
                        new AXPlayerWrapper.LoudnessChannelLayoutMapping() { channelName = AXPlayerWrapper.LoudnessChannelName.CENTRE, trackNumber = 0, channelNumber = 2, },
                        new AXPlayerWrapper.LoudnessChannelLayoutMapping() { channelName = AXPlayerWrapper.LoudnessChannelName.LFE, trackNumber = 0, channelNumber = 3, },
                        new AXPlayerWrapper.LoudnessChannelLayoutMapping() { channelName = AXPlayerWrapper.LoudnessChannelName.SIDE_LEFT, trackNumber = 0, channelNumber = 4, },
                        new AXPlayerWrapper.LoudnessChannelLayoutMapping() { channelName = AXPlayerWrapper.LoudnessChannelName.SIDE_RIGHT, trackNumber = 0, channelNumber = 5, },
                    },
                },
                Result = new LoudnessMeasurementResult() {
                    integrated = -24.0, maxMomentary = -1.0, maxShortTerm = -2.0,
                    range = -33.0, integratedSpeechGating = -6.0
                },
            });

            return works;
        }

        /// <summary>
        /// After settings are applied, the works are rebuilt and the derived values are notified.
        /// currentEntireLoudnessProfile is notified only when nothing is stored, because its
        /// fallback path then reads currentLoudnessProfile.
        /// </summary>
        private void AxPlayerController_AppSettingsApplied(object sender, EventArgs e) {
            RefreshReadingPeriod();
            prepareLoudnessMeasurementWorks();

            OnPropertyChanged(nameof(totalDisplayPeriod));

            OnPropertyChanged(nameof(currentLoudnessProfile));
            if (this._currentEntireLoudnessProfile == null) {
                OnPropertyChanged(nameof(currentEntireLoudnessProfile));
            }
            OnPropertyChanged(nameof(currentLoudnessParameters));
            RefreshDisplayValueFormat();
        }

        /// <summary>
        /// A package change clears all entire-loudness state and every collection. Nulling the
        /// collections raises notifications that can clear the live work. The remembered track IDs
        /// are reset so tracks of the old asset are not reselected, and the rebuild and worker
        /// re-evaluation run last.
        /// </summary>
        private void axPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            AXPlayerController axPlayerController = AXPlayerController.Instance();

            if (e.PropertyName == nameof(axPlayerController.currentAssetPackage)) {
                currentEntireLoudnessProfile = null;
                calculatingEntireLoudnessProfile = null;
                calculatingEntireLoudnessSetting = null;
                currentCalculatedEntireLoudnessSetting = null;

                outputLoudnessMeasurementWorks = null;
                loudnessMeasurementWorks = null;
                assetAudioTrackLoudnessMeasurementWorks = null;

                currentLoudnessMeasurementWorkTrackIDForLiveData_ForInput = null;
                currentLoudnessMeasurementWorkTrackIDForLiveData_ForOutput = null;

                prepareLoudnessMeasurementWorks();
                InvalidateReadingProcess();
            } else
            if (e.PropertyName == nameof(axPlayerController.playState)) {
                InvalidateReadingProcess();
            } else {
                // Changes to the track list or channel count alter the track parameters, so the
                // collections are rebuilt. A source switch only reselects the live work.
                if (e.PropertyName == nameof(axPlayerController.currentAudioTracksInfoHasChanged)) {
                    prepareLoudnessMeasurementWorks();
                } else
                if (e.PropertyName == nameof(axPlayerController.audioChannels)) {
                    prepareLoudnessMeasurementWorks();
                } else
                if (e.PropertyName == nameof(axPlayerController.AudioLoudnessSourceFromInput)) {
                    SetDefaultCurrentLoudnessMeasurementWorkForLiveData();
                }
            }
        }

        /// <summary>
        /// Rebuilt in the order input, output, asset. Each assignment can trigger live-work
        /// selection before the next source is built.
        /// </summary>
        private void prepareLoudnessMeasurementWorks() {
            _prepareLoudnessMeasurementWorks(LoudnessMeasurementSource.Input);
            _prepareLoudnessMeasurementWorks(LoudnessMeasurementSource.Output);
            _prepareLoudnessMeasurementWorks(LoudnessMeasurementSource.Asset);
        }

        /// <summary>
        /// Without a package the source's collection is nulled. A disabled asset measurement also
        /// wipes the metadata results. Otherwise one work is built per track parameter entry, and
        /// state and result are carried over from the old works with the same ID. The collection is
        /// then replaced as a whole.
        /// </summary>
        private void _prepareLoudnessMeasurementWorks(LoudnessMeasurementSource source = LoudnessMeasurementSource.Input) {
            AXPlayerController axPlayerController = AXPlayerController.Instance();

            if (axPlayerController.currentAssetPackage == null) {
                if (source == LoudnessMeasurementSource.Output) {
                    this.outputLoudnessMeasurementWorks = null;
                } else if (source == LoudnessMeasurementSource.Input) {
                    this.loudnessMeasurementWorks = null;
                } else {
                    this.assetAudioTrackLoudnessMeasurementWorks = null;
                }

                return;
            }

            if (source == LoudnessMeasurementSource.Asset && !axPlayerController.enableAudioTrackLoudnessMeasurement) {
                this.assetAudioTrackLoudnessMeasurementWorks = null;
                ClearAudioTrackLoudnessResultInAssetMetadata();
                return;
            }

            ExObservableCollection<LoudnessMeasurementWork> newWorks = new ExObservableCollection<LoudnessMeasurementWork>();

            List<AXPlayerWrapper.AudioTrackLoudnessParams> ls;
            if (source == LoudnessMeasurementSource.Output) {
                ls = axPlayerController.GetAllAudioTrackLoudnessParams_Output();
            } else
            if (source == LoudnessMeasurementSource.Input) {
                ls = axPlayerController.GetAllAudioTrackLoudnessParams();
            } else {
                ls = axPlayerController.GetAllAssetAudioTrackLoudnessParams();
            }

            ExObservableCollection<LoudnessMeasurementWork> oldWorks;
            if (!ls.IsNullOrEmpty()) {
                AppSettings appSet = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                ExObservableCollection<LoudnessMeasurementConfig> customConfigs = appSet.loudnessMonitor.CustomLoudnessMeasurementConfigs;
                var lps = axPlayerController.GetLoudnessProfiles();
                // Only enabled configs are kept. Entry i of these lists is paired by position with
                // track parameter entry i to label channel ranges.
                var oLM_AS_ICs = appSet.loudnessMonitor.OutputLoudnessMeasurementConfigs.Where(c => c.IsEnabled).ToList();
                var iLM_AS_ICs = appSet.loudnessMonitor.InputLoudnessMeasurementConfigs.Where(c => c.IsEnabled).ToList();
                for (int i = 0; i < ls.Count; i++) {
                    AXPlayerWrapper.AudioTrackLoudnessParams d = ls[i];

                    LoudnessMeasurementWork w = new LoudnessMeasurementWork() {
                        IDFromOCX = d.unique_id,   // ASSET_AUDIO_TRACK_LOUDNESSMEASUREMENT 時要使用 OCX Asset Track Unique ID
                        Config = new LoudnessMeasurementConfig() {
                            Description = d.description,
                        },
                        Result = new LoudnessMeasurementResult(),
                    };
                    LoudnessMeasurementConfig c = w.Config;

                    if (source == LoudnessMeasurementSource.Output) {
                        // The label shows one-based channels. StartChannelIndex 2 with 2 channels
                        // appends " (ch. 3 to 4)", and with 1 channel appends " (ch. 3)". Tracks
                        // beyond the number of enabled configs get no label.
                        if (oLM_AS_ICs.Count > i) {
                            int startChannelIndex = oLM_AS_ICs[i].StartChannelIndex;
                            int endChannelIndex = startChannelIndex + (d.channels - 1);
                            string add = (startChannelIndex + 1).ToString();
                            if (endChannelIndex != startChannelIndex) {
                                add += " to " + (endChannelIndex + 1).ToString();
                            }
                            c.Description += $" (ch. {add})";
                        }
                    } else
                    if (source == LoudnessMeasurementSource.Input) {
                        if (iLM_AS_ICs.Count > i) {
                            // Input works are labelled only when their ID is below 128.
                            if (w.IDFromOCX >= 0 && w.IDFromOCX < 128) {
                                int startChannelIndex = iLM_AS_ICs[i].StartChannelIndex;
                                int endChannelIndex = startChannelIndex + (d.channels - 1);
                                string add = (startChannelIndex + 1).ToString();
                                if (endChannelIndex != startChannelIndex) {
                                    add += " to " + (endChannelIndex + 1).ToString();
                                }
                                c.Description += $" (ch. {add})";
                            }
                        }
                    }

                    // Algorithm
                    string type = null;

                    string mode = d.measurement_mode;
                    // The reported mode string is resolved in order: a player profile with that
                    // name gives its type, a custom config with that description gives its uuid,
                    // and a Descriptions entry with that value gives its key. An unresolved mode
                    // leaves Algorithm unset.
                    AXPlayerWrapper.LoudnessProfile profile = lps.FirstOrDefault(l => l.name == mode);
                    if (profile != null) {
                        type = profile.type;
                    } else {
                        LoudnessMeasurementConfig co = customConfigs.FirstOrDefault(cc => cc.Description == mode);
                        if (co != null) {
                            type = co.uuid;
                        } else {
                            foreach (var pair in LoudnessMeasurementTypes.Descriptions) {
                                if (pair.Value == mode) {
                                    type = pair.Key;
                                    break;
                                }
                            }
                        }
                    }
                    if (type != null) {
                        LoudnessMeasurementAlgorithm ma = GetAlgorithm(type);
                        if (ma != null) {
                            c.Algorithm = ma;
                        };
                    }

                    // Channel Layout
                    var channelConfig = d.speaker_config;
                    // Speaker configuration strings map to layouts, and both x.0 and x.1 variants
                    // of stereo and three-channel layouts share one layout. An unknown or null
                    // string leaves ChannelLayout at its default.
                    Dictionary<string, LoudnessChannelLayouts> lcls = new Dictionary<string, LoudnessChannelLayouts>() {
                        { "2.0", LoudnessChannelLayouts.ChannelLayout_2_0_or_2_1 },
                        { "2.1", LoudnessChannelLayouts.ChannelLayout_2_0_or_2_1 },
                        { "3.0", LoudnessChannelLayouts.ChannelLayout_3_0_or_3_1 },
                        { "3.1", LoudnessChannelLayouts.ChannelLayout_3_0_or_3_1 },
                        { "4.0", LoudnessChannelLayouts.ChannelLayout_4_0 },
                        { "5.0", LoudnessChannelLayouts.ChannelLayout_5_0 },
                        { "5.1", LoudnessChannelLayouts.ChannelLayout_5_1 },
                        { "7.1", LoudnessChannelLayouts.ChannelLayout_7_1 },
                        { "5.1.2", LoudnessChannelLayouts.ChannelLayout_5_1_2 },
                        { "5.1.4", LoudnessChannelLayouts.ChannelLayout_5_1_4 },
                        { "7.1.2", LoudnessChannelLayouts.ChannelLayout_7_1_2 },
                        { "7.1.4", LoudnessChannelLayouts.ChannelLayout_7_1_4 },
                        { "9.1.6", LoudnessChannelLayouts.ChannelLayout_9_1_6 },
                    };
                    if (channelConfig != null && lcls.ContainsKey(channelConfig)) {
                        c.ChannelLayout = lcls[channelConfig];
                    }

                    if (c.Algorithm != null) {
                        // 在上面進行作業的原因是需要走 SDK 來得到資訊
                        AXPlayerWrapper.LoudnessProfile.Units units = GetLoudnessProfileForLoudnessMeasurementAlgorithm(c.Algorithm)?.units?.CloneByJsonSerialization();
                        c.Algorithm.units = units;

                        // The result is still empty here, so the description is derived from the
                        // config instead of a string reported by the player.
                        c.Algorithm.description = GetLoudnessMeasurementAlgorithumDescription(w.Result, c);
                    }

                    newWorks.Add(w);
                }
            }

            if (source == LoudnessMeasurementSource.Output) {
                oldWorks = this.outputLoudnessMeasurementWorks;
            } else if (source == LoudnessMeasurementSource.Input) {
                oldWorks = this.loudnessMeasurementWorks;
            } else {
                oldWorks = this.assetAudioTrackLoudnessMeasurementWorks;
            }
            // Old works with no matching ID are dropped. Matching new works take JSON clones of
            // the old state and result, so rebuilding during a measurement keeps progress and
            // values.
            if (oldWorks != null) {
                foreach (var w in oldWorks) {
                    var w2 = newWorks.FirstOrDefault(ww => ww.IDFromOCX == w.IDFromOCX);
                    if (w2 != null) {
                        w2.State = w.State.CloneByJsonSerialization();
                        w2.Result = w.Result.CloneByJsonSerialization();
                    }
                }
            }

            if (source == LoudnessMeasurementSource.Output) {
                this.outputLoudnessMeasurementWorks = newWorks;
            } else if (source == LoudnessMeasurementSource.Input) {
                this.loudnessMeasurementWorks = newWorks;
            } else {
                this.assetAudioTrackLoudnessMeasurementWorks = newWorks;
            }
        }

        /// <summary>
        /// A non-blank algorithm string reported in the result is preferred, after trimming.
        /// Otherwise the text comes from the config: a custom profile uses its custom config's
        /// description, a standard profile uses the profile name, and Dialogue Intelligence uses
        /// the mode's Description attribute. A config without an algorithm uses its own
        /// description.
        /// </summary>
        public string GetLoudnessMeasurementAlgorithumDescription(LoudnessMeasurementResult result, LoudnessMeasurementConfig config) {
            string algorithum = null;
            if (result != null) {
                algorithum = result.algorithum;
            }
            if (algorithum != null) {
                algorithum = algorithum.Trim();
            }
            if (!algorithum.IsNullOrEmpty()) {
                return algorithum;
            }

            if (config == null) return null;
            LoudnessMeasurementAlgorithm algorithm = config.Algorithm;
            // A config without an algorithm is described by its own Description text.
            if (algorithm == null) return config.Description;

            if (algorithm.useCustomLoudnessProfile) {
                // 此時不會是預定義的值
                ExObservableCollection<LoudnessMeasurementConfig> customConfigs = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data.loudnessMonitor.CustomLoudnessMeasurementConfigs;
                if (customConfigs != null) {
                    // The custom config is found by the algorithm's measurement type uuid. When it
                    // is missing, the work's own description is used.
                    LoudnessMeasurementConfig cc = customConfigs.FirstOrDefault(cc => cc.uuid == algorithm.loudnessMeasurementType);
                    if (cc != null) {
                        return cc.Description;
                    }
                }
                return config.Description;
            }

            if (algorithm.loudnessDecoderType == AXPlayerWrapper.LoudnessDecoderType.Standard) {
                var lps = AXPlayerController.Instance().loudnessProfiles;
                // Returns null when the player has no profiles or none has the algorithm's ID,
                // instead of falling back to the config description.
                if (lps.IsNullOrEmpty()) return null;

                AXPlayerWrapper.LoudnessProfile lp = lps.FirstOrDefault(lp => lp.id == algorithm.loudnessProfileID);
                if (lp == null) return null;

                return lp.name;
            }

            if (algorithm.loudnessDecoderType == AXPlayerWrapper.LoudnessDecoderType.DolbyDialogueIntelligence) {
                var a_mode = algorithm.dolbyDialogueIntelligenceSetting?.mode;
                if (a_mode == null) return null;

                DescriptionAttribute attr = a_mode.Value.GetAttribute<DescriptionAttribute>();
                if (attr == null) return null;

                return attr.Description;
            }

            // Reached only for other decoder types. The trimmed result string is returned, which
            // here is null or empty.
            return algorithum;
        }

        private void Instance_LoadDataBefore(object sender, EventArgs e) {
            monitorDependencyObject.PropertyChanged -= monitorDependencyObject_PropertyChanged;
        }

        private void Instance_LoadDataFinish(object sender, EventArgs e) {
            monitorDependencyObject.PropertyChanged += monitorDependencyObject_PropertyChanged;
        }

        /// <summary>
        /// 設定視窗有修改時，會提早將 TypeEditor 的修改觸發為效，這時再使用 AppSettings 來使用。是為正確作法
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void monitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e) {
            // The settings are saved first, then the new audio source is pushed to the player
            // together with the settings object.
            AppSettings appSet = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
            AXPlayerController axPlayerController = AXPlayerController.Instance();

            if (e.PropertyName == nameof(monitorDependencyObject.audioSource)) {
                appSet.Save();
                axPlayerController.SetAudioLoudnessAudioSource(appSet.loudnessMonitor.audioSource, appSet);
            }
        }

        /// <summary>
        /// Stops the polling worker when the application exits.
        /// </summary>
        private void Current_Exit(object sender, ExitEventArgs e) {
            readingProcess.Stop();
        }

        /// <summary>
        /// The title depends on docking panels, so the title handler is attached only once the
        /// docking manager is ready. The title is set immediately and again after every layout is
        /// applied.
        /// </summary>
        private void axPlayerController_DockingManagerReady(object sender, EventArgs e) {
            AXPlayerController axPlayerController = AXPlayerController.Instance();

            ExWeakEventManagerHelper.RemoveAndAddHandler<AXPlayerController, PropertyChangedEventArgs>(axPlayerController, nameof(axPlayerController.PropertyChanged), axPlayerController_PropertyChanged_WhenDockingManagerReady);

            // 初始化標題
            UpdateToolWindowTitle();
            var mdm = MainDockingManager.Instance();
            mdm.LayoutApplied -= Mdm_LayoutApplied;
            mdm.LayoutApplied += Mdm_LayoutApplied;
        }

        private void axPlayerController_PropertyChanged_WhenDockingManagerReady(object sender, PropertyChangedEventArgs e) {
            AXPlayerController axPlayerController = AXPlayerController.Instance();

            // The title shows the audio source and the current channel mapping, so it is refreshed
            // when either changes.
            if (e.PropertyName == nameof(axPlayerController.AudioLoudnessSourceFromInput)
                || e.PropertyName == nameof(axPlayerController.currentLoudnessChannelMapping)) {
                UpdateToolWindowTitle();
            }
        }

        private void Mdm_LayoutApplied(object sender, EventArgs e) {
            UpdateToolWindowTitle();
        }

        private void RefreshReadingPeriod() {

        }

        /// <summary>
        /// Builds one zero per decimal place. A count of 2 gives "{0:0.00}", and 0 or a negative
        /// count gives "{0:0}".
        /// </summary>
        private void RefreshDisplayValueFormat() {
            string df = "";

            AppSettings.LoudnessMonitor appSet_LM = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data.loudnessMonitor;
            int decimalCount = appSet_LM.displayValueDecimalPlaceCount;
            for (int i = 0; i < decimalCount; i++) {
                df += "0";
            }
            if (decimalCount > 0) {
                df = "." + df;
            }

            this.displayValueFormat = "{0:0" + df + "}";
        }

        /// <summary>
        /// Polling runs only while a package is loaded, the player is playing and a live work is
        /// selected. In every other case the worker is stopped.
        /// </summary>
        private void InvalidateReadingProcess() {
            AXPlayerController axPlayerController = AXPlayerController.Instance();

            if (axPlayerController.currentAssetPackage == null || !axPlayerController.isPlaying || currentLoudnessMeasurementWorkForLiveData == null) {
                readingProcess.Stop();
            } else {
                readingProcess.StartOrResume();
            }
        }

        /// <summary>
        /// Drains every pending live sample in one pass. Each sample is appended, the controller is
        /// told per sample, and the oldest sample is dropped once the count exceeds
        /// readingTotalHitCount. The live property is raised once after the drain, and the
        /// last-fetched notification is raised only for the final drain.
        /// </summary>
        private void _ReadingData(bool lastFetched = false) {
            // Without a live work there is nothing to show, so leftover samples are discarded.
            if (currentLoudnessMeasurementWorkForLiveData == null) {
                AXPlayerController.Instance().loudness.live.datas.Clear();
                return;
            }

            AXPlayerController axPlayerController = AXPlayerController.Instance();
            AXPlayerWrapper.Loudness l = axPlayerController.loudness;
            AXPlayerWrapper.Loudness.Live ll = axPlayerController.loudness.live;

            bool changed = false;
            while (true) {
                var d = axPlayerController.GetLoudnessLiveData();
                if (d == null) break;

                ll.datas.Add(d);
                axPlayerController.ChangedLiveLoudnessData();

                if (ll.datas.Count > this.readingTotalHitCount) {
                    ll.datas.RemoveAt(0);
                }

                changed = true;
            }

            if (changed) {
                l.OnPropertyChanged(nameof(l.live));

                if (lastFetched) {
                    axPlayerController.OnPropertyChanged(nameof(axPlayerController.loudnessLiveLastFetched));
                }
            }
        }

        /// <summary>
        /// Runs on the worker thread and wakes every 10 ms. Once more than 200 ms have passed and
        /// playback is running, it drains pending samples. On cancellation it drains one last time
        /// with lastFetched set, then throws to end the loop.
        /// </summary>
        private void ReadingData(CancellationToken cancelToken) {
            AXPlayerController axPlayerController = AXPlayerController.Instance();
            AXPlayerWrapper.Loudness l = axPlayerController.loudness;
            AXPlayerWrapper.Loudness.Live ll = axPlayerController.loudness.live;

            DateTime start = DateTime.Now;
            while (true) {
                if (cancelToken.IsCancellationRequested) {
                    _ReadingData(true);
                }

                cancelToken.ThrowIfCancellationRequested();

                DateTime now = DateTime.Now;
                // The timer restarts even while paused, so the first read after resuming waits for
                // one full period.
                if (now.Subtract(start).TotalMilliseconds > this.readingPeriod) {
                    start = now;
                    if (!axPlayerController.isPlaying) {
                        continue;
                    }

                    _ReadingData();
                }

                Thread.Sleep(10);
            }
        }

        private void UpdateToolWindowTitle() {
            AXPlayerController axPlayerController = AXPlayerController.Instance();
            MainDockingManager mdm = MainDockingManager.Instance();
            MainDockingManager.AppDockPanel panel =
                mdm.GetPanel(MainDockingManager.AppDockPanel.PanelID.LoudnessMonitor);
            // The Loudness Monitor panel title combines the audio source direction with the
            // current channel mapping.
            mdm.SetToolWindowTitle_ForAudio_WithLoudnessChannelMapping(panel, axPlayerController.AudioLoudnessSourceFromInput, axPlayerController.currentLoudnessChannelMapping);
        }

        /// <summary>
        /// Empties the live buffer and notifies listeners once, so meters redraw blank.
        /// </summary>
        public void ClearLiveData() {
            AXPlayerWrapper.Loudness l = AXPlayerController.Instance().loudness;
            l.live.datas.Clear();
            l.OnPropertyChanged(nameof(l.live));
        }

        /// <summary>
        /// Snapshots the current profile and settings before the calculation begins. When the
        /// player started the calculation itself, startedByOCX is true and the wave measurement is
        /// not started a second time.
        /// </summary>
        public void StartEntireLoudnessCalculation(bool startedByOCX = false) {
            calculatingEntireLoudnessProfile = currentLoudnessProfile?.Clone();

            AXPlayerController axPlayerController = AXPlayerController.Instance();
            AppSettings appSet = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
            calculatingEntireLoudnessSetting = new AudioLoudnessManager.LoudnessSettings() {
                AudioSourceIsInput = axPlayerController.AudioLoudnessSourceFromInput,
                AppSettings = appSet.loudnessMonitor.CloneByJsonSerialization()
            };

            if (!startedByOCX) {
                axPlayerController.StartAudioWaveMeasurement();
            }
        }

        /// <summary>
        /// Lists the channels named by the layout's attribute, numbered from 0 in attribute order.
        /// Channels [L, R] give L:0 and R:1. A layout without the attribute gives null.
        /// </summary>
        public static List<AppSettings.LoudnessMonitor.LoudnessChannelMapping> GetDefaultLoudnessChannelMappings(LoudnessChannelLayouts channelLayout) {
            AppSettings.LoudnessMonitor.LoudnessChannelLayoutAttributes attr = channelLayout.GetAttribute<AppSettings.LoudnessMonitor.LoudnessChannelLayoutAttributes>();
            if (attr == null) return null;

            var defaults = attr.channelLayout;

            List<AppSettings.LoudnessMonitor.LoudnessChannelMapping> mappings = new List<AppSettings.LoudnessMonitor.LoudnessChannelMapping>();
            int i = 0;
            foreach (var layout in defaults) {
                mappings.Add(new AppSettings.LoudnessMonitor.LoudnessChannelMapping() {
                    channelName = layout,
                    channelNumber = i
                });
                i++;
            }

            return mappings;
        }

        /// <summary>
        /// Starts from the layout defaults and applies the stored mappings. Duplicate channel names
        /// keep their first entry. A known channel takes the stored number, and an unknown one is
        /// appended disabled. Defaults [L:0, R:1] with stored [R:3, C:2] give L:0, R:3 and C:2
        /// disabled.
        /// </summary>
        public static List<AppSettings.LoudnessMonitor.LoudnessChannelMapping> GetLoudnessChannelMappingsFromAppSet(LoudnessChannelLayouts channelLayout, IEnumerable<AppSettings.LoudnessMonitor.LoudnessChannelMapping> mappings) {
            var mps = GetDefaultLoudnessChannelMappings(channelLayout);

            mappings = mappings.GroupBy(x => x.channelName).Select(x => x.First());

            foreach (var m in mappings) {      // 經過防呆設計，所以不會有 null
                var mc = mps.FirstOrDefault(r => r.channelName == m.channelName);
                if (mc == null) {
                    LoudnessChannelMapping ccc = new LoudnessChannelMapping() {
                        channelName = m.channelName,
                        channelNumber = m.channelNumber,
                        enabled = false,
                    };
                    mps.Add(ccc);
                } else {
                    mc.channelNumber = m.channelNumber;
                }
            }

            return mps;
        }

        /// <summary>
        /// Applies the player's channel numbers by position. Layout [L, R, C] with values [3, 4]
        /// gives L:3, R:4 and C:2. Values beyond the layout's channel count are ignored, and
        /// missing ones keep the default numbers.
        /// </summary>
        public static List<AXPlayerWrapper.LoudnessChannelMappingDataOnly> GetLoudnessChannelMappingsFromOCX(LoudnessChannelLayouts channelLayout, IEnumerable<int> mappings) {
            var mps = GetDefaultLoudnessChannelMappings(channelLayout);

            for (int i = 0; i < mappings.Count(); i++) {
                int m = mappings.ElementAt(i);
                if (i >= mps.Count) {
                    break;
                }
                mps[i].channelNumber = m;
            }

            return mps
                .Select(r => new AXPlayerWrapper.LoudnessChannelMappingDataOnly() {
                    channelName = r.channelName,
                    channelNumber = r.channelNumber
                }).ToList();
        }

        public void ResetLoudness() {
            OnResetLoudness(new EventArgs());
        }

        /// <summary>
        /// One entry for each value of the layout enumeration, in enumeration order.
        /// </summary>
        public List<AllowedLoudnessMeasurementTypesForTargetChannelLayout> GetAllowedLoudnessMeasurementTypesForTargetChannelLayout() {
            List<AllowedLoudnessMeasurementTypesForTargetChannelLayout> types = new List<AllowedLoudnessMeasurementTypesForTargetChannelLayout>();
            foreach (LoudnessChannelLayouts layout in Enum.GetValues(typeof(LoudnessChannelLayouts))) {
                types.Add(new AllowedLoudnessMeasurementTypesForTargetChannelLayout() {
                    ChannelLayout = layout,
                    AllowedTypes = layout.GetAttribute<LoudnessChannelLayoutSupportTypesAttributes>()?.types?.ToList(),
                });
            }

            return types;
        }

        /// <summary>
        /// Both limits are inclusive. With limits -24 to -22, -23 is valid and -25 gets an error
        /// message naming the range. Null is returned when the algorithm or its profile parameters
        /// cannot be resolved.
        /// </summary>
        public ValidateAudioTrackIntegratedLoudnessResult ValidateAudioTrackIntegratedLoudness(double integratedLoudness, LoudnessMeasurementAlgorithm algorithm) {
            if (algorithm == null) return null;

            AXPlayerWrapper.LoudnessProfile.Parameters cp = GetLoudnessProfileForLoudnessMeasurementAlgorithm(algorithm)?.parameters;
            if (cp == null) return null;

            var r = new ValidateAudioTrackIntegratedLoudnessResult();

            if (integratedLoudness >= cp.targetLoudnessLowerLimit && integratedLoudness <= cp.targetLoudnessUpperLimit) {
                r.IsValid = true;
            } else {
                r.ErrorMsg = $"Target loudness value : {cp.targetLoudnessLowerLimit.ToString()} to {cp.targetLoudnessUpperLimit.ToString()}";
            }

            return r;
        }

        #region SettingsPropertyNames

        /// <summary>
        /// Keys of the settings monitor. The two Loudness_ entries are compared by JSON in the
        /// change handler, and the rest restart measurement on any change.
        /// </summary>
        public enum SettingsPropertyNames {
            EnableAssetAudioTrackLoudnessMeasurement,
            LanguageDetection_Enabled,
            LanguageDetection_StartOffsetPercent,
            LanguageDetection_ModelName,
            LanguageDetection_ConfidenceThresholdInPercent,
            LanguageDetection_MaxNoOfInstances,
            LanguageDetection_MaxDurationInSeconds,
            LanguageDetection_CpuThreadPercent,
            Loudness_CustomLoudnessMeasurementConfigs,
            Loudness_LoudnessMeasurementConfigTypeForTargetChannelLayouts,
        }

        #endregion

        #region MonitorDependencyObject

        /// <summary>
        /// Lets a bound dependency property raise INotifyPropertyChanged. Values written by the
        /// binding go through OnAudioSourceChanged, which raises PropertyChanged for audioSource.
        /// </summary>
        public class MonitorDependencyObject : DependencyObject,
            INotifyPropertyChanged {      // DependencyObject 沒有實作該 Interface

            #region audioSource

            public static readonly DependencyProperty audioSourceProperty =
                DependencyProperty.Register(nameof(audioSource), typeof(AXPlayerController.AudioSource),
                    typeof(MonitorDependencyObject), new FrameworkPropertyMetadata(OnAudioSourceChanged));

            private static void OnAudioSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
                MonitorDependencyObject depObj = d as MonitorDependencyObject;
                if (depObj == null) return;

                depObj.OnPropertyChanged(nameof(audioSource));
            }

            public AXPlayerController.AudioSource audioSource {
                get { return (AXPlayerController.AudioSource) GetValue(audioSourceProperty); }
                set {
                    if (audioSource == value) return;

                    SetValue(audioSourceProperty, value);
                    OnPropertyChanged(nameof(audioSource));
                }
            }

            #endregion

            #region INotifyPropertyChanged

            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName) {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            #endregion

        }

        #endregion

        #region ValidateAudioTrackIntegratedLoudnessResult

        /// <summary>
        /// IsValid stays false and ErrorMsg is set when the integrated loudness lies outside the
        /// profile's target limits.
        /// </summary>
        public class ValidateAudioTrackIntegratedLoudnessResult : ObjectWithApplyDefaultValue {
            private bool _isValid;
            private string _errorMsg;

            public bool IsValid {
                get { return this._isValid; }
                set {
                    if (this._isValid == value) return;

                    this._isValid = value;
                    this.OnPropertyChanged(nameof(this.IsValid));
                }
            }

            public string ErrorMsg {
                get { 
                    return this._errorMsg; 
                }
                set {
                    if (string.Equals(this._errorMsg, value)) return;

                    this._errorMsg = value;
                    this.OnPropertyChanged(nameof(this.ErrorMsg));
                }
            }

        }

        #endregion



        #region LoudnessMeasurementSource

        /// <summary>
        /// Chooses which collection, result event, percent property and calculating flag a call
        /// works on.
        /// </summary>
        public enum LoudnessMeasurementSource {
            Input = 0,
            Output,
            Asset,
        }

        #endregion

        #region UpdateLoudnessMeasurementWorkSource

        /// <summary>
        /// Kind of per-track event. A null value in UpdateLoudnessMeasurementWork means a progress
        /// update.
        /// </summary>
        private enum UpdateLoudnessMeasurementWorkSource {
            Start = 0,
            Complete,
        }

        #endregion



        #region UpdateLoudnessMeasurementWork

        /// <summary>
        /// A progress update raises the source's percent property before anything else. The work
        /// matching the ID is then marked Started, its levels are fetched from the player, and they
        /// are copied into its result. The work is marked Completed on the complete event, and the
        /// source's event is raised. Asset results are also written into the metadata.
        /// </summary>
        private void UpdateLoudnessMeasurementWork(
            UInt64 trackIDOrIndex, 
            UpdateLoudnessMeasurementWorkSource? updateEvent = null, 
            LoudnessMeasurementSource source = LoudnessMeasurementSource.Input) {
            AXPlayerController axPlayerController = AXPlayerController.Instance();

            if (updateEvent == null) {
                if (source == LoudnessMeasurementSource.Output) {
                    axPlayerController.OnPropertyChanged(nameof(axPlayerController.audioWaveformOutputMeasurementPercent));
                } else if (source == LoudnessMeasurementSource.Input) {
                    axPlayerController.OnPropertyChanged(nameof(axPlayerController.audioWaveformMeasurementPercent));
                } else {
                    axPlayerController.OnPropertyChanged(nameof(axPlayerController.assetAudioTrackLoudnessMeasurementPercent));
                }
            }

            ExObservableCollection<LoudnessMeasurementWork> works;
            if (source == LoudnessMeasurementSource.Output) {
                works = this.outputLoudnessMeasurementWorks;
            } else if (source == LoudnessMeasurementSource.Input) {
                works = this.loudnessMeasurementWorks;
            } else {
                works = this.assetAudioTrackLoudnessMeasurementWorks;
            }

            // With no works, or no work with this ID, only the percent notification above has
            // happened.
            if (works.IsNullOrEmpty()) return;

            LoudnessMeasurementWork w = works.FirstOrDefault(w => w.IDFromOCX == trackIDOrIndex);
            if (w == null) return;

            var s = w.State;
            // A new state object is created when the work has none. It is assigned back to the
            // work later in the method.
            if (s == null) s = new LoudnessMeasurementWorkState();

            if (updateEvent == UpdateLoudnessMeasurementWorkSource.Start || updateEvent == null) {
                s.Status = LoudnessMeasurementWorkStatus.Started;
            }

            LoudnessMeasurementConfig config = w.Config;
            if (config == null) config = new LoudnessMeasurementConfig();

            AXPlayerWrapper.AudioWaveformLoudnessLevelsJsonResult jr = null;
            if (source == LoudnessMeasurementSource.Output) {
                jr = axPlayerController.GetAudioWaveformLoudnessLevels(trackIDOrIndex, true);
            } else if (source == LoudnessMeasurementSource.Input) {
                jr = axPlayerController.GetAudioWaveformLoudnessLevels_ForInput(trackIDOrIndex);
            } else if (source == LoudnessMeasurementSource.Asset) {
                // Asset events carry a physical index. It is converted to a track ID to fetch
                // levels, while the track within the reply is matched by that same index. Input
                // and output replies are matched by unique ID.
                UInt64 trackID = axPlayerController.GetAudioTrackIDFromPhysicalIndex((int)trackIDOrIndex);
                jr = axPlayerController.GetAssetAudioTrackLoudnessLevels(trackID);
            }

            AXPlayerWrapper.AudioWaveformLoudnessLevelsJsonResult.Track jt = null;
            if (source == LoudnessMeasurementSource.Asset) {
                jt = jr?.tracks?.FirstOrDefault(t => t.index == (int)trackIDOrIndex);
            } else {
                jt = jr?.tracks?.FirstOrDefault(t => t.unique_id == trackIDOrIndex);
            }
            if (jt != null) {
                LoudnessMeasurementResult result = w.Result;
                if (result == null) result = new LoudnessMeasurementResult();

                // The reported measurement mode string is stored here, and
                // GetLoudnessMeasurementAlgorithumDescription prefers it when it is not blank.
                result.algorithum = jt.measurement_mode;
                result.integrated = jt.integrated_loudness;
                result.range = jt.loudness_range;
                result.maxMomentary = jt.max_momentary_loudness;
                result.maxShortTerm = jt.max_short_term_loudness;
                result.truePeaksForChannels = jt.truepeaks;
                result.samplePeaksForChannels = jt.samplepeaks;
                result.integratedSpeechGating = jt.integrated_speech_gating;
                w.Result = result;

                s.PercentCompleted = jt.percentage_analysed;
            }

            // Completed is set after the values are copied, so a complete event also takes the
            // final numbers from the player.
            if (updateEvent == UpdateLoudnessMeasurementWorkSource.Complete) {
                s.Status = LoudnessMeasurementWorkStatus.Completed;
            }

            w.Config = config;
            w.State = s;

            if (source == LoudnessMeasurementSource.Output) {
                OnOutputLoudnessMeasurementWorkResultUpdated(new LoudnessMeasurementWorkResultUpdatedEventArgs() {
                    IDFromOCX = w.IDFromOCX,
                    Result = w.Result,
                    State = w.State,
                });
            } else if (source == LoudnessMeasurementSource.Input) {
                OnLoudnessMeasurementWorkResultUpdated(new LoudnessMeasurementWorkResultUpdatedEventArgs() {
                    IDFromOCX = w.IDFromOCX,
                    Result = w.Result,
                    State = w.State,
                });
            } else {
                UpdateAssetAudioTrackLoudnessResultToAssetMetadata(w);

                OnAssetAudioTrackLoudnessMeasurementWorkResultUpdated(new LoudnessMeasurementWorkResultUpdatedEventArgs() {
                    IDFromOCX = w.IDFromOCX,
                    Result = w.Result,
                    State = w.State,
                });
            }
        }

        #endregion

        #region UpdateAssetAudioTrackLoudnessResultToAssetMetadata

        /// <summary>
        /// The work's ID is used as an index into the metadata audio list. An ID outside the list
        /// is ignored, and after each write the audio validation runs again.
        /// </summary>
        private void UpdateAssetAudioTrackLoudnessResultToAssetMetadata(LoudnessMeasurementWork work) {
            if (work == null) return;
            if (work.Result == null) return;

            AssetMetadata md = AXPlayerController.Instance().assetMetadata;
            if (md == null) return;

            var audios = md.audios;
            if (audios.IsNullOrEmpty()) return;

            int trackID = (int)work.IDFromOCX;
            if (trackID >= 0 && trackID < audios.Count) {
                AssetMetadata.Audio audio = audios[trackID];
                audio.integrated_loudness = work.Result.integrated;
                audio.loudness_measurement_result = work;

                Singleton<ValidationManager>.Instance.ValidateAudio();
            }
        }

        #endregion

        #region ClearAudioTrackLoudnessResultInAssetMetadata

        /// <summary>
        /// Removes every measured loudness value from the metadata and validates again, so no stale
        /// results remain after measurement is disabled.
        /// </summary>
        private void ClearAudioTrackLoudnessResultInAssetMetadata() {
            AssetMetadata md = AXPlayerController.Instance().assetMetadata;
            if (md == null) return;

            var audios = md.audios;
            if (audios.IsNullOrEmpty()) return;

            foreach (var audio in audios) {
                audio.integrated_loudness = null;
                audio.loudness_measurement_result = null;
            }

            Singleton<ValidationManager>.Instance.ValidateAudio();
        }

        #endregion



        #region StartLoudnessMeasurementWork

        /// <summary>
        /// Only raises the calculating flag of the source. Per-track events then fill in the
        /// individual works.
        /// </summary>
        private void StartLoudnessMeasurementWork(
            LoudnessMeasurementSource source = LoudnessMeasurementSource.Input) {
            AXPlayerController axPlayerController = AXPlayerController.Instance();

            if (source == LoudnessMeasurementSource.Output) {
                axPlayerController.outputLoudnessEntireWaveformsCalculating = true;
            } else if (source == LoudnessMeasurementSource.Input) {
                axPlayerController.loudnessEntireWaveformsCalculating = true;
            } else {
                axPlayerController.assetAudioTrackLoudnessCalculating = true;
            }
        }

        #endregion

        #region SetLoudnessMeasurementWorksToComplete

        /// <summary>
        /// Marks every work of the source Completed and creates missing state objects. An event is
        /// raised only for works that actually changed, so works already completed are not reported
        /// twice.
        /// </summary>
        private void SetLoudnessMeasurementWorksToComplete(
            LoudnessMeasurementSource source) {
            ExObservableCollection<LoudnessMeasurementWork> works = null;
            if (source == LoudnessMeasurementSource.Output) {
                works = this.outputLoudnessMeasurementWorks;
            } else if (source == LoudnessMeasurementSource.Input) {
                works = this.loudnessMeasurementWorks;
            } else {
                works = this.assetAudioTrackLoudnessMeasurementWorks;
            }

            if (works == null) return;

            foreach (var w in works) {
                bool hasChanged = false;
                if (w != null) {
                    if (w.State == null) {
                        w.State = new LoudnessMeasurementWorkState();
                        hasChanged = true;
                    }
                    if (w.State.Status != LoudnessMeasurementWorkStatus.Completed) {
                        w.State.Status = LoudnessMeasurementWorkStatus.Completed;
                        hasChanged = true;
                    }

                    if (hasChanged) {
                        if (source == LoudnessMeasurementSource.Output) {
                            OnOutputLoudnessMeasurementWorkResultUpdated(new LoudnessMeasurementWorkResultUpdatedEventArgs() {
                                IDFromOCX = w.IDFromOCX,
                                Result = w.Result,
                                State = w.State,
                            });
                        } else if (source == LoudnessMeasurementSource.Input) {
                            OnLoudnessMeasurementWorkResultUpdated(new LoudnessMeasurementWorkResultUpdatedEventArgs() {
                                IDFromOCX = w.IDFromOCX,
                                Result = w.Result,
                                State = w.State,
                            });
                        } else {
                            OnAssetAudioTrackLoudnessMeasurementWorkResultUpdated(new LoudnessMeasurementWorkResultUpdatedEventArgs() {
                                IDFromOCX = w.IDFromOCX,
                                Result = w.Result,
                                State = w.State,
                            });
                        }
                    }
                }
            }
        }

        #endregion

        #region CompleteLoudnessMeasurementWork

        /// <summary>
        /// The works are finalized before the calculating flag is cleared, and the completion event
        /// comes last. Listeners therefore see the flag off and every work Completed in the
        /// collection passed with the event.
        /// </summary>
        private void CompleteLoudnessMeasurementWork(
            LoudnessMeasurementSource source = LoudnessMeasurementSource.Input) {
            AXPlayerController axPlayerController = AXPlayerController.Instance();

            SetLoudnessMeasurementWorksToComplete(source);

            if (source == LoudnessMeasurementSource.Output) {
                axPlayerController.outputLoudnessEntireWaveformsCalculating = false;

                axPlayerController.OnOutputLoudnessMeasurementCompleted(new AXPlayerController.LoudnessMeasurementCompletedArgs(this.outputLoudnessMeasurementWorks));
            } else if (source == LoudnessMeasurementSource.Input) {
                axPlayerController.loudnessEntireWaveformsCalculating = false;

                axPlayerController.OnLoudnessMeasurementCompleted(new AXPlayerController.LoudnessMeasurementCompletedArgs(this.loudnessMeasurementWorks));
            } else if (source == LoudnessMeasurementSource.Asset) {
                axPlayerController.assetAudioTrackLoudnessCalculating = false;

                axPlayerController.OnAssetLoudnessMeasurementCompleted(new AXPlayerController.LoudnessMeasurementCompletedArgs(this.assetAudioTrackLoudnessMeasurementWorks));
            }
        }

        #endregion



    }
}
