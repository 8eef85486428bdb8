/*
 * Stores and restores a per-user settings bundle in the database. GetCurrentIrisSettingsData
 * gathers the environment, state settings, tool panel visibility, package reader settings and
 * web-client settings into one IrisSettingsData. _SaveIrisSettings serializes that bundle under
 * the logged-in user's ID inside a transaction. SaveIrisSettings debounces saves with a 200 ms
 * one-shot timer, so a burst of calls leads to one write on a timer thread. LoadSettings reads the
 * stored bundle and, on the UI dispatcher, applies either the group default environment profile or
 * the stored environment, then copies user-scoped state settings, restores panel visibility and
 * loads package reader settings. The audio mixer and performance values captured during loading
 * replace the live ones in later saves.
 */
using System;
using IXVELIO;
using System.Timers;

using System.Xml.Serialization;
using CommonControls.Code.MainPlayer.AnnotationProject.Users;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.Data;

using IrisDB;
using CommonControls.Code.MainPlayer.WebSocket.IrisAppSettings.Data;
using CommonControls.Code.MainPlayer.EnvironmentManager;
using IXVELIO.ProgramPattern;
using IXVELIO.DataTypeHandle;
using System.ServiceModel;
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;
using System.Reflection;
using System.Configuration;
using CommonControls.Code.MainPlayer.AudioMixerManager;

namespace CommonControls.Code.MainPlayer.WebSocket.IrisAppSettings
{
    public class IrisAppSettingsManager
    {
        /// <summary>
        /// Supplies the package reader manager, the annotation project manager and ApplyInitSetting
        /// used when gathering and applying settings; it is set once in the constructor.
        /// </summary>
        WampHostManager wampHostManager;
        /// <summary>
        /// Holds the most recent debounce timer, so the next SaveIrisSettings call can stop it
        /// before it fires.
        /// </summary>
        System.Timers.Timer delayTimerForSaveIrisSettings;
        public IrisAppSettingsManager(WampHostManager inWampHostManager)
        {
            wampHostManager = inWampHostManager;
        }
        /// <summary>
        /// Runs on a thread-pool thread when the one-shot timer elapses. Any exception from the
        /// save is caught and dropped, so nothing is reported back to the caller of
        /// SaveIrisSettings.
        /// </summary>
        private void DelayTimerForSaveSettings_Elapsed(object sender, ElapsedEventArgs e)
        {
            try
            {
                _SaveIrisSettings();
            }
            catch (Exception)
            {

            }
        }
        /// <summary>
        /// StateSettingsManager.Save runs before its data is attached, so the bundle holds the
        /// latest state values. The method reads MainDockingManager, which is why _SaveIrisSettings
        /// calls it through the UI dispatcher.
        /// </summary>
        public IrisSettingsData GetCurrentIrisSettingsData()
        {
            IrisSettingsData settingsData = new IrisSettingsData();
            var stateSetManager = StateSettingsManager.Instance;
            stateSetManager.Save();
            var stateSettings = stateSetManager.data;
            settingsData.Environment = EnvironmentManager.EnvironmentManager.Instance.getCurrentEnvironmentData();
            settingsData.StateSettings = stateSettings;
            var win_appView = MainDockingManager.Instance();
            settingsData.ToolPanels = WebSocket.Data.ToolPanelState.GetAllToolPanelStateFromMainDockingManager(win_appView);
            settingsData.PackageReaderSettings = wampHostManager.packageReaderManager.settings;
            settingsData.SettingsForWebClient = this.settingsForWebClient;
            settingsData.IrisSettingsStoreToDB = wampHostManager.annotationProjectManager.usersSettingsManager.CurrentIrisSettingsStoreToDB;
            return settingsData;
        }
        /// <summary>
        /// Returns null when nobody is logged in, when no database instance is available, or when
        /// the read throws. When the stored string is empty or fails to deserialize, a Settings is
        /// still returned, carrying only the raw database record with IrisSettingsData left null.
        /// </summary>
        Settings _LoadSettings()
        {

            var apm = AnnotationProjectManager.Instance;
            IrisUser loggedInUser = apm.loggedInUser;
            if (loggedInUser == null)
            {
                return null;
            }
            int userID = loggedInUser.ID;
            using (var d = apm.getDbNewInstance())
            {
                if (d == null)
                {
                    return null;
                }
                try
                {
                    IrisDB.cPostGresDatabase.IrisAnywhere_Settings_SettingsData FromDb = d.IrisAnywhere_Settings_GetSettings(userID);
                    var settings = new Settings()
                    {
                        DataFromDb = FromDb
                    };
                    if (!FromDb.settings.IsNullOrEmpty())
                    {
                        try
                        {
                            var data = IrisSettingsData.Deserialize(FromDb.settings);
                            // A bundle stored without this part gets a default instance, so
                            // LoadSettings hands a non-null value to CurrentIrisSettingsStoreToDB.
                            if (data.IrisSettingsStoreToDB == null)
                            {
                                data.IrisSettingsStoreToDB = new IrisSettingsStoreToDB();
                            }
                            settings.IrisSettingsData = data;


                        }
                        catch (Exception)
                        {

                        }
                    }
                    return settings;

                }
                catch (Exception)
                {

                }
            }

            return null;
        }
        /// <summary>
        /// When IsIrisAnywherePlay is not given, it is derived from the product code and is true
        /// for either of the two listed codes. With applyFromProfile, a callback passed to the
        /// environment manager applies the IrisClient's package reader settings and shortcut key
        /// mappings. The method returns true only if the environment manager returns a result with
        /// Success set.
        /// </summary>
        public bool ApplyEnvironmentData(CommonControls.Code.MainPlayer.EnvironmentManager.Data.EnvironmentData data, bool? IsIrisAnywherePlay=null, bool applyFromProfile=false)
        {
            if (IsIrisAnywherePlay == null)
            {
                IsIrisAnywherePlay = ApplicationSettings.Config.ProductInfo.Code == "IRIS_ANYWHERE_PLAY" || ApplicationSettings.Config.ProductInfo.Code == "IRIS_ANYWHERE_PLAY_PLUS";
            }
            var env = data;
            Func<AppSettingsManager, CommonControls.Code.MainPlayer.EnvironmentManager.SettingHandlers.SettingHandle_ApplySettingResult> settingCallback=null;
            if (applyFromProfile)
            {
                // Cloning keeps the caller's profile data unchanged while its mixer and routing
                // are overwritten from the IrisClient sub-setting.
                env = data.Clone();
                var irisClient = env.IrisAnywhereSetting?.IrisClient;
                if (irisClient != null)
                {
                    env.AudioMixer = irisClient.AudioMixer;
                    env.AudioRouting = irisClient.AudioRouting;
                }
                settingCallback = new Func<AppSettingsManager, CommonControls.Code.MainPlayer.EnvironmentManager.SettingHandlers.SettingHandle_ApplySettingResult>((AppSettingsManager appSetManager) =>
                {
                var settings = appSetManager.data;
                var result = new CommonControls.Code.MainPlayer.EnvironmentManager.SettingHandlers.SettingHandle_ApplySettingResult();
                if (irisClient != null)
                    {
                        // Package reader settings are loaded only when asset search locations are
                        // present, so a client entry without them keeps the current package reader
                        // settings.
                        if (irisClient.PackageReader != null && irisClient.PackageReader.AssetSearchLocations != null)
                        {
                            wampHostManager.packageReaderManager.LoadSettings(irisClient.PackageReader);
                        }

                        if (irisClient.ShortcutKeysMappings != null)
                        {
                            CommonControls.Code.MainPlayer.ApplicationSettings.ShortcutKeyMappingSettingsManager.Instance.RestoreCurrentData(irisClient.ShortcutKeysMappings);
                        }

                        result.AppSetChanged = false;//set false for no need to save app settings

                    }
                    return result;
                });
            };
            var applyResult = EnvironmentManager.EnvironmentManager.Instance.ApplyEnvironmentData(env, true, IsIrisAnywherePlay == true, settingCallback);
            return applyResult != null && applyResult.Success;
        }
        /// <summary>
        /// Returns null when _LoadSettings returns null. Otherwise all applying happens
        /// synchronously on the UI thread through Dispatcher.Invoke before the Settings is
        /// returned. If IrisSettingsData is null, nothing is applied.
        /// </summary>
        public Settings LoadSettings(bool IsIrisAnywherePlay = false)
        {
            var settings = _LoadSettings();
            if (settings == null)
            {
                return null;
            }

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                EnvironmentManager.EnvironmentManager.ApplyEnvironmentDataFromProfileResult envProfileResult = null;
                try
                {
                    // A failure to load the group default profile is ignored and treated the same
                    // as having no profile.
                    envProfileResult = wampHostManager.annotationProjectManager.environmentProfileManager.LoadGroupDefaultEnvironmentProfile();
                }
                catch (Exception exp)
                {
                }
                var settingsData = settings.IrisSettingsData;
                if (settingsData != null)
                {
                    // The stored mixer is remembered only in this mode. Once set,
                    // _SaveIrisSettings writes it into each saved bundle instead of the live
                    // mixer.
                    if (IsIrisAnywherePlay)
                    {
                        previousAudioMixerSetting = settingsData.Environment.AudioMixer;
                    }
                    previousPerformanceSetting = settingsData.Environment.Overall?.appSettings_Performance;
                    bool loadedEnvProfile = false;
                    // A group default profile that exists and was applied successfully takes
                    // precedence, and the stored environment is then not applied.
                    if (envProfileResult != null && envProfileResult.AppliedResult != null && envProfileResult.AppliedResult.Success && envProfileResult.Profile != null)
                    {
                        loadedEnvProfile = true;
                        
                    }
                    if (!loadedEnvProfile)
                    {
                        ApplyEnvironmentData(settingsData.Environment, IsIrisAnywherePlay);
                    }
                    wampHostManager.annotationProjectManager.usersSettingsManager.CurrentIrisSettingsStoreToDB = settingsData.IrisSettingsStoreToDB;
                    if (IsIrisAnywherePlay)
                    {
                        Singleton<AudioMixerManager.AudioMixerManager>.Instance.Reset();//if audio mixer is visible, the selected mix on the panel should be selected.
                    }
                    var stateSettings = settingsData.StateSettings;
                    if (stateSettings != null)
                    {

                        var stateSetManager = StateSettingsManager.Instance;
                        var currStateSettings = stateSetManager.data;
                        // Only properties marked UserScopedSetting are copied, and the
                        // Timeline-typed one is skipped, so the other properties keep their
                        // current values.
                        foreach (var propInfo in stateSettings.GetType().GetProperties())
                        {
                            var attrs = propInfo.GetCustomAttribute<UserScopedSettingAttribute>();
                            var ignore = false;


                            if (attrs == null)
                            {
                                ignore = true;

                            }
                            if (!ignore && propInfo.PropertyType == typeof(StateSettings.Timeline))
                            {
                                ignore = true;
                            }
                            if (!ignore)
                            {
                                var propValue = propInfo.GetValue(stateSettings);
                                propInfo.SetValue(currStateSettings, propValue);
                            }

                        }
                        // Load is called after the reflected copy, and Save then persists the
                        // current data.
                        stateSetManager.Load();
                        currStateSettings.Save();
                        var stateSettingsToolPanels = settingsData.ToolPanels;
                        if (stateSettingsToolPanels != null)
                        {
                            var mainDockingManager = MainDockingManager.Instance();
                            // Each stored panel is shown or hidden by its ID. Panels missing from
                            // the list keep their current state.
                            foreach (var stateSettingsToolPanel in stateSettingsToolPanels)
                            {
                                if (stateSettingsToolPanel.isVisible)
                                {
                                    mainDockingManager.ShowPanel(stateSettingsToolPanel.panelID);
                                }
                                else
                                {
                                    mainDockingManager.HidePanel(stateSettingsToolPanel.panelID);
                                }
                            }
                        }
                    }
                    // Package reader settings are loaded before ApplyInitSetting runs.
                    wampHostManager.packageReaderManager.LoadSettings(settingsData.PackageReaderSettings);
                    wampHostManager.ApplyInitSetting();
                }
            });

            return settings;
        }
        /// <summary>
        /// Returns without saving when no user is logged in or no database instance is available.
        /// The bundle is gathered on the UI dispatcher, patched with the values remembered by
        /// LoadSettings, serialized and saved in one transaction. Any exception rolls the
        /// transaction back.
        /// </summary>
        public void _SaveIrisSettings()
        {
            var apm = AnnotationProjectManager.Instance;

            IrisUser loggedInUser = apm.loggedInUser;
            if (loggedInUser == null)
            {
                return;
            }
            int userID = loggedInUser.ID;

            using (var d = apm.getDbNewInstance())
            {
                if (d == null)
                {
                    return;
                }
                IrisSettingsData settingsData ;
                try
                {
                    settingsData = null;
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        settingsData = GetCurrentIrisSettingsData();
                    });
                    if (previousAudioMixerSetting != null)
                    {
                        settingsData.Environment.AudioMixer = previousAudioMixerSetting;
                    }
                    // Unlike the mixer, the performance value is always overwritten, including
                    // with null when LoadSettings has not captured one.
                    settingsData.Environment.Overall.appSettings_Performance = previousPerformanceSetting;
                    if(settingsData == null)
                    {
                        return;
                    }
                    d.BeginTransaction();
                    d.IrisAnywhere_Settings_SaveSettings(userID, new IrisDB.cPostGresDatabase.IrisAnywhere_Settings_SettingsData() { settings = settingsData.Serialize() });
                    d.Commit();
                }
                catch (Exception exp)
                {
                    d.Rollback();
                }
            }

        }
        /// <summary>
        /// Each call stops the pending timer and starts a fresh 200 ms one-shot timer. For example,
        /// three calls 50 ms apart give a single save about 200 ms after the last call.
        /// </summary>
        public void SaveIrisSettings()
        {
            if (delayTimerForSaveIrisSettings!=null)
            {
                delayTimerForSaveIrisSettings.Stop();
            }

            System.Timers.Timer t = new System.Timers.Timer(200);//delay  in ms
            t.Elapsed -= DelayTimerForSaveSettings_Elapsed;
            t.Elapsed += DelayTimerForSaveSettings_Elapsed;
            // AutoReset set to false makes the timer fire only once.
            t.AutoReset = false;


            delayTimerForSaveIrisSettings = t;

            delayTimerForSaveIrisSettings.Start();
        }

        /// <summary>
        /// Set by LoadSettings (the mixer only when IsIrisAnywherePlay is true) and read by
        /// _SaveIrisSettings to override the values taken from live state.
        /// </summary>
        CommonControls.Code.MainPlayer.EnvironmentManager.Data.EnvironmentData.AudioMixerSetting previousAudioMixerSetting;
        CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Performance previousPerformanceSetting;
        /// <summary>
        /// Copied as-is into every bundle that GetCurrentIrisSettingsData builds. Nothing in this
        /// class assigns it.
        /// </summary>
        public SettingsForIrisAnywhereWebClient settingsForWebClient;
    }
}
