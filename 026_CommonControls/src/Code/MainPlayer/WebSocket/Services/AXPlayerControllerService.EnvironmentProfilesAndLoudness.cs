/*
 * Exposes environment-profile and loudness operations of the player controller service as async
 * calls, each running its work through TaskRun or TaskRunWithAsyncTask. The profile methods look
 * up online profiles by id through the online profile handler and then apply, rename, remove,
 * save, import or export them. Most of them catch exceptions inside their work and report failure
 * through an error code, an error message or an unset Success on a result object.
 * EnvironmentProfiles_PrepareEnvironmentData is the shared step for save and export: it reads the
 * current environment on the UI dispatcher and merges it into a profile's data. The loudness
 * methods read state from the player controller, the app settings or the loudness manager
 * singleton, and a few start a reset or an analysis.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings;
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using static CommonControls.Code.MainPlayer.Data.IrisUser;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.EnvironmentManager;
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;
using CommonControls.Code.MainPlayer.EnvironmentManager.Profiles;
using CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.Data;
using CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.ProfileHandlers;
using static CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.ProfilesManager;
using CommonControls.Code.MainPlayer.WebSocket.Options;
using static CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.ProfileHandlers.ProfileHandler_Online;
using static IrisDB.cPostGresDatabase;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;

namespace CommonControls.Code.MainPlayer.WebSocket.Services
{
    public partial class AXPlayerControllerService : IAXPlayerControllerService
    {
        /// <summary>
        /// Loads a preset by id from the Postgres database and applies its JSON through the
        /// EnvironmentManager singleton. It then reapplies the host's init settings. A missing
        /// preset only sets CannotFindProfileById. An empty JSON string or a failed apply throws,
        /// and the catch turns that into an entry in ErrMsgs with Success left false.
        /// </summary>
        public async System.Threading.Tasks.Task<EnvironmentProfiles_LoadPresetProfile_Result> EnvironmentProfiles_LoadPresetProfile(int id)
        {
            return await TaskRun<EnvironmentProfiles_LoadPresetProfile_Result>(null, () =>
            {
                EnvironmentProfiles_LoadPresetProfile_Result rs = new EnvironmentProfiles_LoadPresetProfile_Result();
                // The whole lookup and apply runs on the UI thread. Dispatcher.Invoke blocks until
                // the delegate finishes, so rs is fully filled in before it is returned below.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        EnvironmentProfilePreset_Data preset = Database.cPostGresDatabase.Instance().EnvironmentProfile_GetEnvironmentProfilePreset(id);
                        if (preset == null)
                        {
                            rs.ErrorCode = EnvironmentProfiles_LoadPresetProfile_Result.eErrorCode.CannotFindProfileById;
                        }
                        else
                        {
                            string json_from_profile = preset.data_json;
                            // A missing or empty JSON string counts as a failure here, so it never
                            // reaches ApplyEnvironmentDataFromProfile.
                            if (json_from_profile.IsNullOrEmpty(false))
                            {
                                throw new Exception("Profile json is empty");
                            }
                            var applied_result = EnvironmentManager.EnvironmentManager.Instance.ApplyEnvironmentDataFromProfile(json_from_profile);
                            // Three conditions count as a failure: no result at all, a result with
                            // no AppliedResult, or an AppliedResult whose Success is false.
                            if (applied_result == null || applied_result.AppliedResult == null || !applied_result.AppliedResult.Success)
                            {
                                throw new Exception("Fail to apply environment profile");
                            }

                            // This runs only after a successful apply, still on the dispatcher and
                            // before Success is set. An exception here therefore still leaves
                            // Success false.
                            wampHostManager.ApplyInitSetting();
                            rs.Success = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only the message is kept. ErrorCode stays at its default on these
                        // failure paths.
                        rs.ErrMsgs.Add(ex.Message);
                    }
                });
                return rs;
            });
        }

        /// <summary>
        /// The list comes from the online handler's load task process. The work is itself
        /// asynchronous, so the async variant of the runner is used.
        /// </summary>
        public async System.Threading.Tasks.Task<LoadTaskResult> EnvironmentProfiles_GetProfiles()
        {
            return await TaskRunWithAsyncTask<LoadTaskResult>(null, async () =>
            {
                var rs = await wampHostManager.environmentManager.profilesManager.ProfileHandler_Online.loadTaskProcess.RunActionTaskAsync();
                return rs;
            });
        }

        /// <summary>
        /// Unlike the preset path, the database lookup runs off the UI thread and only the apply
        /// step is marshalled to the dispatcher. On success the profile's web client setting is
        /// returned so the caller can restore its own state. Errors other than apply failures are
        /// swallowed by the outer catch, which leaves Success false with no error code.
        /// </summary>
        public async System.Threading.Tasks.Task<EnvironmentProfiles_LoadProfile_Result> EnvironmentProfiles_LoadProfile(int id)
        { 
            return await TaskRun<EnvironmentProfiles_LoadProfile_Result>(null, () =>
            {
                var rs = new EnvironmentProfiles_LoadProfile_Result();
                EnvironmentManager.EnvironmentManager em = wampHostManager.environmentManager;

                try
                {
                    EnvironmentProfileOnline profile = em.profilesManager.ProfileHandler_Online.GetProfileByIDFromDb(id);
                    if (profile == null)
                    {
                        rs.ErrorCode = EnvironmentProfiles_LoadProfile_Result.eErrorCode.CannotFindProfileById;
                        return rs;
                    }

                    // This inner try exists to tell apply failures, reported as
                    // FailToApplyEnvironmentData, apart from the other errors that the outer catch
                    // handles.
                    try
                    {
                        // An exception thrown inside a WPF Dispatcher.Invoke delegate is rethrown
                        // to the caller of Invoke. That is how the throw below reaches the catch
                        // that sets FailToApplyEnvironmentData.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (!wampHostManager.irisAppSettingsManager.ApplyEnvironmentData(profile.Data, null, true))
                            {
                                throw new Exception("Fail to apply environment profile");
                            }
                            wampHostManager.ApplyInitSetting();
                        });
                    }
                    catch (Exception)
                    {
                        rs.ErrorCode = EnvironmentProfiles_LoadProfile_Result.eErrorCode.FailToApplyEnvironmentData;
                        return rs;
                    }

                    // When the profile data has no IrisAnywhereSetting,
                    // IrisAnywhereSettingForWebClient keeps its default and Success is still set
                    // to true.
                    var irisanywhereSetting = profile.Data.IrisAnywhereSetting;
                    if (irisanywhereSetting != null)
                    {
                        rs.IrisAnywhereSettingForWebClient = irisanywhereSetting.WebClient;
                    }

                    rs.Success = true;
                }
                catch (Exception)
                {
                }
                return rs;
            });
        }


        /// <summary>
        /// The existence check comes first so that an unknown id gives ProfileNotExist instead of
        /// reaching the handler. After that, the handler's own RenameProfileResult replaces rs
        /// entirely.
        /// </summary>
        public async System.Threading.Tasks.Task<RenameProfileResult?> EnvironmentProfiles_RenameProfile(int id, string name)
        {
            return await TaskRun<RenameProfileResult?>(null, () =>
            {
                RenameProfileResult rs = new RenameProfileResult();
                EnvironmentManager.EnvironmentManager em = wampHostManager.environmentManager;
                try
                {
                    EnvironmentProfileOnline profile = em.profilesManager.ProfileHandler_Online.GetProfileByIDFromDb(id);
                    if (profile == null)
                    {
                        rs.Error = RenameProfileResult.ErrorType.ProfileNotExist;
                        return rs;
                    }

                    rs = em.profilesManager.ProfileHandler_Online.RenameProfile(profile, name);
                    return rs;
                }
                catch (Exception e)
                {
                    // The exception message is written into whatever rs holds when the exception
                    // occurs.
                    rs.ErrorMsg = e.Message;
                }
                return rs;
            });
        }

        /// <summary>
        /// Follows the same pattern as rename. RemoveProfile takes a collection, so the single
        /// profile is wrapped with ToEnumerable.
        /// </summary>
        public async System.Threading.Tasks.Task<RemoveProfileResult?> EnvironmentProfiles_RemoveProfile(int id)
        {
            return await TaskRun<RemoveProfileResult?>(null, () =>
            {
                RemoveProfileResult rs = new RemoveProfileResult();
                EnvironmentManager.EnvironmentManager em = wampHostManager.environmentManager;

                try
                {
                    EnvironmentProfileOnline profile = em.profilesManager.ProfileHandler_Online.GetProfileByIDFromDb(id);
                    if (profile == null)
                    {
                        rs.Error = RemoveProfileResult.ErrorType.ProfileNotExist;
                        return rs;
                    }

                    rs = em.profilesManager.ProfileHandler_Online.RemoveProfile(profile.ToEnumerable<EnvironmentProfile>());
                    return rs;
                }
                catch (Exception e)
                {
                    rs.ErrorMsg = e.Message;
                }
                return rs;
            });
        }


        /// <summary>
        /// Builds the EnvironmentData to store in a profile. With no dataFromProfile, the current
        /// environment is used as it is. Otherwise the profile's data is kept as the base, and the
        /// current values for meters, scopes, waveforms, DCP settings and the IrisAnywhere-marked
        /// Overall settings are written into it. In both cases the result is the same object that
        /// was passed in or read, not a new one. IrisAnywhereSetting is always rebuilt from the
        /// live state.
        /// </summary>
        private EnvironmentData EnvironmentProfiles_PrepareEnvironmentData(object irisAnywhereSettingForWebClient, EnvironmentData dataFromProfile = null)
        {
            EnvironmentManager.EnvironmentManager em = wampHostManager.environmentManager;

            EnvironmentData currData = null;
            // The read is marshalled to the UI thread. When the caller is already on that thread,
            // as in the export path, WPF's Dispatcher.Invoke runs the delegate directly.
            Application.Current.Dispatcher.Invoke(() =>
            {
                currData = em.getCurrentEnvironmentData();
            });

            var dataToSave = dataFromProfile;
            if (dataToSave == null)
            {
                dataToSave = currData;
            }
            else
            {
                // These sections always come from the current environment and replace whatever the
                // stored profile held for them.
                dataToSave.LoudnessMonitor = currData.LoudnessMonitor;
                dataToSave.AudioMeter = currData.AudioMeter;
                dataToSave.AudioPhaseMeter = currData.AudioPhaseMeter;
                dataToSave.Vectorscope = currData.Vectorscope;
                dataToSave.Spectrascope = currData.Spectrascope;
                dataToSave.Waveforms = currData.Waveforms;
                dataToSave.DCPMgrSetting = currData.DCPMgrSetting;

                // When the current data has no Overall section, the profile's Overall is left
                // exactly as stored.
                if (currData.Overall != null)
                {
                    // Only properties of the profile's Overall type marked
                    // SettingAvailableInIrisAnywhere are merged. Suppose property X holds the
                    // current object A and the stored object B, and A's class has
                    // OptionInIrisAnywhereParentClass with p1 marked OptionInIrisAnywhere and p2
                    // not. B then gets p1 from A, keeps its own p2, and is written back to X. If
                    // A's class lacks the attribute, A itself replaces B.
                    foreach (var prop in dataToSave.Overall.GetType().GetProperties())
                    {
                        var attr = prop.GetCustomAttribute<SettingAvailableInIrisAnywhereAttribute>();
                        if (attr != null)
                        {
                            var settingObj = prop.GetValue(currData.Overall);
                            // A null current value leaves the profile's stored value for that
                            // property untouched.
                            if (settingObj != null)
                            {
                                var currSettingObj = prop.GetValue(dataToSave.Overall);
                                // A fresh instance of the declared property type gives the
                                // selected options somewhere to land when the profile has no
                                // object yet. This needs a parameterless constructor on that type.
                                if (currSettingObj == null)
                                    currSettingObj = Activator.CreateInstance(prop.PropertyType);

                                // The do/while(false) is a block that can be left early. Breaking
                                // out skips the per-option copy, so the whole current object is
                                // assigned below.
                                do
                                {
                                    var optionClassAttr = settingObj.GetType().GetCustomAttribute<OptionInIrisAnywhereParentClassAttribute>();
                                    if (optionClassAttr == null)
                                        break;

                                    foreach (var p in settingObj.GetType().GetProperties())
                                    {
                                        var optionAttr = p.GetCustomAttribute<OptionInIrisAnywhereAttribute>();
                                        if (optionAttr != null)
                                        {
                                            p.SetValue(currSettingObj, p.GetValue(settingObj));
                                        }
                                    }

                                    // Redirecting settingObj to the merged profile object means
                                    // the SetValue below writes that object back, including one
                                    // freshly created above.
                                    settingObj = currSettingObj;
                                }
                                while (false);
                                prop.SetValue(dataToSave.Overall, settingObj);
                            }
                        }
                    }
                }
            }


            // Any IrisAnywhereSetting already in the profile is discarded. Mixer and routing come
            // from the current environment, package reader settings and shortcut key mappings come
            // from their managers, and WebClient is whatever the caller passed, which is null for
            // export.
            dataToSave.IrisAnywhereSetting = new EnvironmentData.IrisAnywhereSettingData
            {
                IrisClient = new EnvironmentData.IrisAnywhereSettingData.IrisClientSetting
                {
                    AudioMixer = currData.AudioMixer,
                    AudioRouting = currData.AudioRouting,
                    PackageReader = wampHostManager.packageReaderManager.settings,
                    ShortcutKeysMappings = CommonControls.Code.MainPlayer.ApplicationSettings.ShortcutKeyMappingSettingsManager.Instance.GetCurrentData()
                },
                WebClient = irisAnywhereSettingForWebClient
            };

            return dataToSave;

        }


        /// <summary>
        /// With an id, the existing profile's data is merged with the current environment and
        /// written back through SaveToProfile. Without an id, a new group or plain online profile
        /// is created from the current environment and saved through SaveNewProfile, which receives
        /// the overwrite flag. forGroup, name, groupIDs and overwrite only matter on the
        /// new-profile path.
        /// </summary>
        public async System.Threading.Tasks.Task<SaveProfileResult?> EnvironmentProfiles_SaveProfile(object irisAnywhereSettingForWebClient, bool forGroup, int? id = null, string name = null, List<int> groupIDs = null, bool overwrite = false)
        {
            return await TaskRun<SaveProfileResult?>(null, () =>
            {
                SaveProfileResult rs = new SaveProfileResult();
                EnvironmentManager.EnvironmentManager em = wampHostManager.environmentManager;
                
                try
                {
                    if(id != null)
                    {
                        EnvironmentProfileOnline profileToOverwrite = em.profilesManager.ProfileHandler_Online.GetProfileByIDFromDb(id.Value);
                        if (profileToOverwrite == null)
                        {
                            rs.Error = SaveProfileResult.ErrorType.ProfileNotExist;
                            return rs;
                        }

                        // PrepareEnvironmentData changes the stored Data in place and returns it.
                        // The same object is then passed to SaveToProfile both as the profile's
                        // data and as the data argument.
                        profileToOverwrite.Data = EnvironmentProfiles_PrepareEnvironmentData(irisAnywhereSettingForWebClient, profileToOverwrite.Data);

                        rs = em.profilesManager.ProfileHandler_Online.SaveToProfile(profileToOverwrite, profileToOverwrite.Data, true);
                    }
                    else
                    {
                        EnvironmentProfile profile = null;
                        if (forGroup)
                        {
                            profile = new EnvironmentProfileOnlineGroup
                            {
                                Groups = groupIDs?.Select(groupID => new GroupData { ID = groupID }).ToList()
                            };
                        }
                        else
                        {
                            profile = new EnvironmentProfileOnline();
                        }

                        profile.Name = name;
                        profile.Data = EnvironmentProfiles_PrepareEnvironmentData(irisAnywhereSettingForWebClient);

                        rs = em.profilesManager.ProfileHandler_Online.SaveNewProfile(profile, overwrite);
                    }

                    return rs;
                }
                catch (Exception e)
                {
                    rs.ErrorMsg = e.Message;
                }
                return rs;
            });
        }


        /// <summary>
        /// Routes to SaveToProfile or SaveNewProfile the same way as
        /// EnvironmentProfiles_SaveProfile. Here, though, the data comes from the imported file
        /// content and is stored without merging in the current environment. Only the Data of the
        /// deserialized profile is used; the name comes from the parameter.
        /// </summary>
        public async System.Threading.Tasks.Task<SaveProfileResult?> EnvironmentProfiles_ImportProfile(string importFileContent, bool forGroup, int? id = null, string name = null, List<int> groupIDs = null, bool overwrite = false)
        {
            return await TaskRun<SaveProfileResult?>(null, () =>
            {
                SaveProfileResult rs = new SaveProfileResult();
                EnvironmentManager.EnvironmentManager em = wampHostManager.environmentManager;

                try
                {
                    var profileDeserialized = EnvironmentProfile.Deserialize(importFileContent);
                    if (profileDeserialized == null)
                    {
                        // Error is set before throwing, so the catch adds the message and rs
                        // carries both ProfileIsNull and ErrorMsg.
                        rs.Error = SaveProfileResult.ErrorType.ProfileIsNull;
                        throw new Exception("No valid profile found from the selected file");
                    }

                    if (profileDeserialized.Data == null)
                    {
                        rs.Error = SaveProfileResult.ErrorType.ProfileIsNull;
                        throw new Exception("No valid profile found from the selected file");
                    }

                    EnvironmentData environmentData = profileDeserialized.Data;

                    if (id != null)
                    {
                        EnvironmentProfileOnline profileToOverwrite = em.profilesManager.ProfileHandler_Online.GetProfileByIDFromDb(id.Value);
                        if (profileToOverwrite == null)
                        {
                            rs.Error = SaveProfileResult.ErrorType.ProfileNotExist;
                            return rs;
                        }
                        

                        // The imported data replaces the stored profile's data as it is, with no
                        // merge.
                        rs = em.profilesManager.ProfileHandler_Online.SaveToProfile(profileToOverwrite, environmentData, true);
                    }
                    else
                    {
                        EnvironmentProfile profile = null;
                        if (forGroup)
                        {
                            profile = new EnvironmentProfileOnlineGroup
                            {
                                Groups = groupIDs?.Select(groupID => new GroupData { ID = groupID }).ToList()
                            };
                        }
                        else
                        {
                            profile = new EnvironmentProfileOnline();
                        }

                        profile.Name = name;
                        profile.Data = environmentData;

                        rs = em.profilesManager.ProfileHandler_Online.SaveNewProfile(profile, overwrite);
                    }

                    return rs;
                }
                catch (Exception e)
                {
                    rs.ErrorMsg = e.Message;
                }
                return rs;
            });
        }

        /// <summary>
        /// Builds a new export profile and fills it with the current environment, passing null for
        /// the web client setting. Exceptions are swallowed, which leaves profile unset in the
        /// result.
        /// </summary>
        public async System.Threading.Tasks.Task<EnvironmentProfiles_ExportCurrentEnvironmentAsProfileResult> EnvironmentProfiles_ExportCurrentEnvironmentAsProfile()
        {
            return await TaskRun<EnvironmentProfiles_ExportCurrentEnvironmentAsProfileResult>(null, () =>
            {
                EnvironmentManager.EnvironmentManager em = null;
                var rs = new EnvironmentProfiles_ExportCurrentEnvironmentAsProfileResult();

                try
                {
                    em = wampHostManager.environmentManager;
                    // Running on the dispatcher covers PrepareNewExportProfile. The nested Invoke
                    // inside PrepareEnvironmentData then runs inline on the same thread.
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        var profile = em.profilesManager.PrepareNewExportProfile();
                        profile.Data = EnvironmentProfiles_PrepareEnvironmentData(null);
                        rs.profile = profile;
                    });
                }
                catch (Exception)
                {
                }
                return rs;
            });
        }

        /// <summary>
        /// Returns the stored profile together with a default export file name derived from its
        /// name. An unknown id sets CannotFindProfileById, and any exception leaves Success false.
        /// </summary>
        public async System.Threading.Tasks.Task<EnvironmentProfiles_ExportProfileResult> EnvironmentProfiles_ExportProfile(int id)
        {
            return await TaskRun<EnvironmentProfiles_ExportProfileResult>(null, () =>
            {
                var rs = new EnvironmentProfiles_ExportProfileResult();
                try
                {
                    EnvironmentProfileOnline profile = wampHostManager.environmentManager.profilesManager.ProfileHandler_Online.GetProfileByIDFromDb(id);
                    if (profile == null)
                    {
                        rs.ErrorCode = EnvironmentProfiles_ExportProfileResult.eErrorCode.CannotFindProfileById;
                        return rs;
                    }

                    rs.defaultFilename = EnvironmentManager.Profiles.ProfilesManager.Config.GetExportFileName(profile.Name);
                    rs.profile = profile;
                    rs.Success = true;
                    return rs;
                }
                catch (Exception)
                {
                }
                return rs;
            });
        }

        public async System.Threading.Tasks.Task<LoudnessData> GetLiveLoudnessData()
        {
            return await TaskRun<LoudnessData>(null, () =>
            {
                // Returns the controller's most recent live loudness sample as it stands when the
                // call runs.
                return axPlayerController.loudness.live.lastLiveData;
            });
        }

        public async System.Threading.Tasks.Task<LoudnessMonitor> GetLoudnessMonitorSettings()
        {
            return await TaskRun<LoudnessMonitor>(null, () =>
            {
                // Returns the loudnessMonitor section of the in-memory app settings.
                return AppSettingsManager.Instance.data.loudnessMonitor;
            });
        }

        public async System.Threading.Tasks.Task<LoudnessProfile> GetLoudnessProfile()
        {
            return await TaskRun<LoudnessProfile>(null, () =>
            {
                AudioLoudnessManager.AudioLoudnessManager manager = AudioLoudnessManager.AudioLoudnessManager.Instance;
                // The result is null when the loudness manager singleton does not exist.
                if (manager != null)
                {
                    return manager.currentLoudnessProfile;
                }
                return null;
            });
        }

        public async System.Threading.Tasks.Task<ExObservableCollection<LoudnessMonitor.SeriesConfig>> GetLoudnessSeriesConfig()
        {
            return await TaskRun<ExObservableCollection<LoudnessMonitor.SeriesConfig>>(null, () =>
            {
                var appsettings = AppSettingsManager.Instance.data;
                // The result is null when app settings data is not loaded.
                if (appsettings != null)
                {
                    return appsettings.loudnessMonitor.seriesConfigs;
                }
                return null;
            });
        }

        public async System.Threading.Tasks.Task<int?> GetDialNorm()
        {
            return await TaskRun<int?>(null, () =>
            {
                return axPlayerController.dialnorm;
            });
        }

        public async System.Threading.Tasks.Task<LoudnessDecoderType> GetLoudnessDecoderType()
        {
            // LoudnessDecoderType.Standard is the first argument to TaskRun here, where the
            // reference-typed getters pass null.
            return await TaskRun<LoudnessDecoderType>(LoudnessDecoderType.Standard, () =>
            {
                return axPlayerController.loudnessDecoderType;
            });
        }

        public async System.Threading.Tasks.Task<bool> GetAudioLoudnessSourceFromInput()
        {
            // false is the first argument to TaskRun here, matching the default of the bool
            // result.
            return await TaskRun<bool>(false, () =>
            {
                return axPlayerController.AudioLoudnessSourceFromInput;
            });
        }

        public async System.Threading.Tasks.Task<List<LoudnessChannelMappingDataOnly>> GetCurrentLoudnessChannelMapping()
        {
            return await TaskRun<List<LoudnessChannelMappingDataOnly>>(null, () =>
            {
                return axPlayerController.currentLoudnessChannelMapping;
            });
        }

        public async System.Threading.Tasks.Task ResetAudioLoudness()
        {
            await TaskRun(() =>
            {
                axPlayerController.ResetLoudness();
            });
        }

        public async System.Threading.Tasks.Task AudioPhaseMeterSetShowDBScale(bool value)
        {
            await TaskRun(() =>
            {
                var appsettings = AppSettingsManager.Instance.data;
                // The flag is set only when both the settings data and its audioPhaseMeter section
                // exist; otherwise the call does nothing. The value is stored in showInLogScale.
                if (appsettings != null && appsettings.audioPhaseMeter != null)
                {
                    appsettings.audioPhaseMeter.showInLogScale = value;
                }
            });
        }

        public async System.Threading.Tasks.Task AnalyseAudioLoudness()
        {
            await TaskRun(() =>
            {
                // Starts a loudness analysis on the player controller. Nothing is returned to the
                // caller.
                axPlayerController.AnalyseLoudness();
            });
        }
    }
}
