/*
 * Captures and restores the player's environment settings by running a fixed, ordered list of
 * setting handlers. getCurrentEnvironmentData builds a new EnvironmentData by having each handler
 * read from the app, state and public app settings and write into it. ApplyEnvironmentData does
 * the reverse while playback is paused, skipping handlers by flag or predicate. It saves the app
 * settings and pushes them to the player only when a handler or the extra callback reports a
 * change. ApplyEnvironmentDataFromProfile deserializes a JSON profile and sends its data down that
 * same apply path.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;
using CommonControls.Code.MainPlayer.EnvironmentManager.Profiles;
using CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.Data;
using CommonControls.Code.MainPlayer.EnvironmentManager.SettingHandlers;
using IXVELIO.ProgramPattern;
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace CommonControls.Code.MainPlayer.EnvironmentManager
{
    public class EnvironmentManager:Singleton<EnvironmentManager>, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The null-conditional call means raising with no subscribers does nothing.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        #region public object axPlayerController {get;set;}
        private AXPlayerController _axPlayerController;
        public AXPlayerController axPlayerController
        {
            get { return this._axPlayerController; }
            set
            {
                // object.Equals treats the same instance, or null against null, as equal, so
                // reassigning the current controller raises no notification; assigning null is
                // allowed and does notify.
                if (object.Equals(this._axPlayerController, value))
                {
                    return;
                }
                this._axPlayerController = value;
                this.OnPropertyChanged("axPlayerController");
            }
        }
        #endregion


        #region public ProfilesManager profilesManager {get;set;}
        private ProfilesManager _profilesManager;
        public ProfilesManager profilesManager
        {
            get { return this._profilesManager; }
            set
            {
                if (object.Equals(this._profilesManager, value))
                {
                    return;
                }
                this._profilesManager = value;
                this.OnPropertyChanged("profilesManager");
            }
        }
        #endregion
        /// <summary>
        /// Handlers run in this list order for both capture and apply, so the public app settings
        /// handler, placed last, always runs after every other handler that is not skipped.
        /// </summary>
        public List<ISettingHandler> settingHandlers=new List<ISettingHandler>()
        {
            new SettingHandler_AudioMixer(),
            new SettingHandler_LoudnessMonitor(),
            new SettingHandler_AudioMeter(),
            new SettingHandler_AudioRouting(),
            new SettingHandler_AudioPhaseMeter(),
            new SettingHandler_AudioWaveforms(),
            new SettingHandler_Vectorscope(),
            new SettingHandler_Spectrascope(),
            new SettingHandler_Waveforms(),
            new SettingHandler_Overall(),
            new SettingHandler_DockingLayout(),
            new SettingHandler_ShortcutKeyMapping(),
            new SettingHandler_DCPManager(),

            //Always last
            new SettingHandler_PublicAppSettings()
        };
        /// <summary>
        /// The controller is assigned before the ProfilesManager is built, so the manager passed to
        /// it already holds a controller.
        /// </summary>
        public EnvironmentManager()
        {
            this.axPlayerController = AXPlayerController.Instance();
            this.profilesManager = new ProfilesManager(this);
        }
        /// <summary>
        /// Every handler gets a fresh params object, but all of them point to the same data and the
        /// same three settings objects, so their writes build up in one EnvironmentData.
        /// </summary>
        public EnvironmentData getCurrentEnvironmentData()
        {
            EnvironmentData data = new EnvironmentData();
            AppSettings appSet = AppSettingsManager.Instance.data;
            StateSettings stateSet=StateSettingsManager.Instance.data;
            PublicAppSettings publicAppSet = PublicAppSettingsManager.Instance.data;
            foreach (var handler in this.settingHandlers)
            {
                handler.PrepareEnvironmentData(new SettingHandler_Params() {
                    data=data,
                    appSet=appSet,
                    stateSet=stateSet,
                    publicAppSet=publicAppSet
                });
            }
            return data;
        }
        /// <summary>
        /// Skipping is decided per handler: docking layout, then audio mixer, then the predicate,
        /// where true means skip. The callback runs once after all the handlers, and Success is
        /// true only after the whole action has finished.
        /// </summary>
        public EnvironmentAppliedResult ApplyEnvironmentData(
            EnvironmentData data,
            bool skipApplyDockingLayout=false,
            bool skipApplyAudioMixer = false,
            Func<AppSettingsManager, SettingHandle_ApplySettingResult> extendedSettingHandlerCallback=null,
            Predicate<ISettingHandler> settingHandlerSkipPredicate=null)
        {
            var applyOutsidePlayerPlayingThread=true; //When we apply audio mixer(and who knows what else in the long run, we need to reinit the AudioManager, which must be outside of AXPlayer's playing thread
            EnvironmentAppliedResult rs = new EnvironmentAppliedResult();
            // Playback is paused first, and the handler work is wrapped between OnLoadDataBefore
            // and OnLoadDataFinish on the same AppSettingsManager instance.
            Action onSyncAction = () => {
                axPlayerController.Pause();

                var appSetManager = AppSettingsManager.Instance;
                appSetManager.OnLoadDataBefore();

                AppSettings appSet = appSetManager.data;
                StateSettings stateSet = StateSettingsManager.Instance.data;
                bool appSetChanged = false;
                PublicAppSettings publicAppSet = PublicAppSettingsManager.Instance.data;
                foreach (var handler in this.settingHandlers)
                {
                    if (skipApplyDockingLayout && handler is SettingHandler_DockingLayout) continue;
                    if (skipApplyAudioMixer && handler is SettingHandler_AudioMixer) continue;
                    if (settingHandlerSkipPredicate != null)
                    {
                        if (settingHandlerSkipPredicate(handler)) continue;
                    }

                    var result = handler.ApplySetting(new SettingHandler_Params()
                    {
                        data = data,
                        appSet = appSet,
                        stateSet = stateSet,
                        publicAppSet=publicAppSet
                    });
                    // The flag is sticky: once set it stays set. For example, results of false,
                    // true, false still give one save at the end.
                    if (result.AppSetChanged)
                    {
                        appSetChanged = true;
                    }
                    //post setting handler tasks
                    if (handler is SettingHandler_DockingLayout)
                    {
                        // The as-cast gives null for any other result type, which leaves
                        // DockingLayoutApplied false. It also stays false when the docking handler
                        // is skipped.
                        var dockingLayoutResult = result as SettingHandler_DockingLayout.SettingHandle_DockingLayout_ApplySettingResult;
                        if (dockingLayoutResult != null)
                        {
                            rs.DockingLayoutApplied = dockingLayoutResult.DockingLayoutApplied;
                        }
                    }
                }


                // The callback runs even if every handler was skipped, and its AppSetChanged can
                // trigger the save by itself.
                if (extendedSettingHandlerCallback != null)
                {
                    var extended_result = extendedSettingHandlerCallback(appSetManager);
                    if (extended_result.AppSetChanged)
                    {
                        appSetChanged = true;
                    }
                }
                // Saving and pushing settings to the player happen at most once per apply, not
                // once per handler.
                if (appSetChanged)
                {
                    appSet.Save();
                    axPlayerController.ApplyAppSettings(appSet);
                }
                // This call and Success are reached only if no earlier step in the action threw an
                // exception.
                appSetManager.OnLoadDataFinish();
                rs.Success = true;
            };
            if (applyOutsidePlayerPlayingThread)
            {
                // rs is filled in by the action, so the caller reads Success and
                // DockingLayoutApplied from the same object after this call returns.
                this.axPlayerController.DoActionMayDisruptPlayback(onSyncAction);
            }
            else
            {
                onSyncAction();
            }
            return rs;
        }
        #region class EnvironmentAppliedResult
        /// <summary>
        /// Both flags start false, so a default instance reports no success and no docking layout
        /// applied.
        /// </summary>
        public class EnvironmentAppliedResult : INotifyPropertyChanged
        {
            #region public bool Success {get;set;}
            private bool _Success;
            public bool Success
            {
                get { return this._Success; }
                set
                {
                    if (this._Success == value)
                    {
                        return;
                    }
                    this._Success = value;
                    this.OnPropertyChanged("Success");
                }
            }
            #endregion

            #region public bool DockingLayoutApplied {get;set;}

            private bool _DockingLayoutApplied;
            public bool DockingLayoutApplied
            {
                get { return this._DockingLayoutApplied; }
                set
                {
                    if (this._DockingLayoutApplied == value)
                    {
                        return;
                    }
                    this._DockingLayoutApplied = value;
                    this.OnPropertyChanged("DockingLayoutApplied");
                }
            }
            #endregion

            /// <summary>
            /// The field target puts NonSerialized on the event's backing field, so subscribers are
            /// not included when the object is serialized.
            /// </summary>
            [field: System.NonSerializedAttribute()]
            public event PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(string propertyName)
            {
                // Copying the delegate to a local before the null check keeps a concurrent
                // unsubscribe from causing a null call between the check and the invoke.
                PropertyChangedEventHandler handler = this.PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }
        #endregion
        /// <summary>
        /// There are four outcomes. A null deserialization gives Profile and AppliedResult both
        /// null. A profile with null Data sets Profile only. A full profile sets both. An exception
        /// is swallowed, and rs returns with whatever had already been set.
        /// </summary>
        public ApplyEnvironmentDataFromProfileResult ApplyEnvironmentDataFromProfile(string profileInJson)
        {
            ApplyEnvironmentDataFromProfileResult rs = new ApplyEnvironmentDataFromProfileResult();
            try
            {
                var profile = EnvironmentProfile.Deserialize(profileInJson);
                rs.Profile = profile;
                if (profile == null)
                {
                    return rs;
                }
                var data = profile.Data;
                if (data == null)
                {
                    return rs;
                }
                // Default arguments apply here, so nothing is skipped and no extended callback
                // runs.
                rs.AppliedResult = this.ApplyEnvironmentData(data);
                return rs;
            }
            catch (Exception)
            {

            }
            return rs;
        }
        #region class ApplyEnvironmentDataFromProfileResult
        /// <summary>
        /// Profile is set as soon as deserialization succeeds, so a caller can tell a profile with
        /// no data apart from a parse failure by checking Profile when AppliedResult is null.
        /// </summary>
        public class ApplyEnvironmentDataFromProfileResult
        {
            public EnvironmentAppliedResult AppliedResult { get; set; }
            public EnvironmentProfile Profile { get; set; }
        }
        #endregion
    }
}
