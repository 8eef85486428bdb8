/*
 * Saves and restores a user's settings as one JSON document in the database, keyed by user ID and
 * a product type string. UserIrisSettings bundles environment data, state settings and the
 * IrisSettingsStoreToDB flags, and is serialized with Newtonsoft.Json while members declared on
 * ApplicationSettingsBase are skipped. LoadUsersIrisSettings reads and deserializes the stored
 * row. RestoreLastUsersIrisSettings applies that row to EnvironmentManager, StateSettingsManager
 * and CurrentIrisSettingsStoreToDB. SaveUsersIrisSettings gathers the live values on the UI
 * thread, keeps some fields from the stored copy, and writes the result inside a transaction.
 * Errors are swallowed throughout and end in null or no change.
 */
using CommonControls.Code.MainPlayer.AnnotationProject;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.Serialization.JsonNet;
using IXVELIO.Util;
using System;
using System.ComponentModel;
using System.Configuration;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;

namespace CommonControls.Code.MainPlayer.AnnotationProject.Users
{
    public class UsersSettingsManager : ObjectWithNotifyChanges
    {
        /// <summary>
        /// Supplies the logged-in user and new database instances; set once in the constructor.
        /// </summary>
        AnnotationProjectManager apm;
        IrisSettingsStoreToDB _CurrentIrisSettingsStoreToDB = null;
        /// <summary>
        /// Set by RestoreLastUsersIrisSettings and written back by SaveUsersIrisSettings; cleared
        /// to null when sign-out starts.
        /// </summary>
        public IrisSettingsStoreToDB CurrentIrisSettingsStoreToDB
        {
            get { return _CurrentIrisSettingsStoreToDB; }
            set
            {
                if (object.Equals(_CurrentIrisSettingsStoreToDB, value)) return;
                _CurrentIrisSettingsStoreToDB = value;
                OnPropertyChanged();
            }
        }

        public UsersSettingsManager(AnnotationProjectManager in_apm)
        {
            this.apm = in_apm;
        }

        /// <summary>
        /// When SignOutInitiated changes to true, this drops the current flags, so the previous
        /// user's values are not kept after sign-out.
        /// </summary>
        private void Annotations_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var annotations = Data.AXPlayerController.Instance().annotations;
            if (e.PropertyName == nameof(annotations.SignOutInitiated))
            {
                if (annotations.SignOutInitiated == true)
                {
                    CurrentIrisSettingsStoreToDB = null;
                }
            }
        }

        /// <summary>
        /// The shape of the stored JSON document; each property raises PropertyChanged by name only
        /// when its value actually changes.
        /// </summary>
        public class UserIrisSettings : INotifyPropertyChanged
        {
            EnvironmentManager.Data.EnvironmentData _Environment = null;
            public EnvironmentManager.Data.EnvironmentData Environment
            {
                get { return _Environment; }
                set
                {
                    if (object.Equals(_Environment, value)) return;
                    _Environment = value;
                    OnPropertyChanged(nameof(Environment));
                }
            }

            ApplicationSettings.StateSettings _StateSettings = null;
            public ApplicationSettings.StateSettings StateSettings
            {
                get { return _StateSettings; }
                set
                {
                    if (object.Equals(_StateSettings, value)) return;
                    _StateSettings = value;
                    OnPropertyChanged(nameof(StateSettings));
                }
            }

            IrisSettingsStoreToDB _IrisSettingsStoreToDB = null;
            public IrisSettingsStoreToDB IrisSettingsStoreToDB
            {
                get { return _IrisSettingsStoreToDB; }
                set
                {
                    if (object.Equals(_IrisSettingsStoreToDB, value)) return;
                    _IrisSettingsStoreToDB = value;
                    OnPropertyChanged(nameof(IrisSettingsStoreToDB));
                }
            }

            /// <summary>
            /// A new instance starts with default flags, though deserialized JSON holding null can
            /// still replace them with null.
            /// </summary>
            public UserIrisSettings()
            {
                IrisSettingsStoreToDB = new IrisSettingsStoreToDB();
            }

            /// <summary>
            /// Properties declared on ApplicationSettingsBase are neither written nor read, so a
            /// StateSettings object contributes only the properties its own class declares.
            /// </summary>
            public class CustomContractResolver : Newtonsoft.Json.Serialization.DefaultContractResolver
            {
                protected override Newtonsoft.Json.Serialization.JsonProperty CreateProperty(MemberInfo member, Newtonsoft.Json.MemberSerialization memberSerialization)
                {
                    var jsonProperty = base.CreateProperty(member, memberSerialization);
                    if (jsonProperty.DeclaringType == typeof(ApplicationSettingsBase))
                    {
                        jsonProperty.ShouldDeserialize = (instance) =>
                        {
                            return false;
                        };
                        jsonProperty.ShouldSerialize = (instance) =>
                        {
                            return false;
                        };
                    }
                    return jsonProperty;
                }
            }

            static Newtonsoft.Json.JsonSerializerSettings _SerializeSetting = null;
            /// <summary>
            /// Built on first use and then shared by every Serialize and Deserialize call.
            /// </summary>
            static Newtonsoft.Json.JsonSerializerSettings SerializeSetting
            {
                get
                {
                    if (_SerializeSetting == null)
                    {
                        Newtonsoft.Json.JsonSerializerSettings setting = JsonSerializerHelper.GetJsonSerializerSettingsWithErrorIgnored();

                        // Replaces the helper's resolver, so the ApplicationSettingsBase exclusion
                        // applies to every (de)serialization here.
                        setting.ContractResolver = new CustomContractResolver();

                        _SerializeSetting = setting;
                    }
                    return _SerializeSetting;
                }
            }

            /// <summary>
            /// Returns null instead of throwing on malformed or null JSON; empty text also yields
            /// null.
            /// </summary>
            public static UserIrisSettings Deserialize(string json)
            {
                try
                {
                    return Newtonsoft.Json.JsonConvert.DeserializeObject<UserIrisSettings>(json, SerializeSetting);
                }
                catch (Exception)
                {
                    return null;
                }
            }

            public string Serialize()
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(this, SerializeSetting);
            }

            /// <summary>
            /// Deep copy by JSON round trip: members skipped by the resolver are not carried over,
            /// and a failed round trip returns null.
            /// </summary>
            public UserIrisSettings Clone()
            {
                return Deserialize(Serialize());
            }

            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                if (PropertyChanged != null)
                {
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        /// <summary>
        /// Returns null when there is no logged-in user, no database instance, no stored row,
        /// unreadable JSON or any exception. The row stored under the current product type is
        /// preferred.
        /// </summary>
        public UserIrisSettings LoadUsersIrisSettings()
        {
            var loggedInUser = apm.loggedInUser;
            if (loggedInUser == null) return null;
            var userID = loggedInUser.ID;

            try
            {
                using (Database.cPostGresDatabase db = apm.getDbNewInstance())
                {
                    if (db == null) return null;

                    try
                    {
                        var data = db.User_Iris_Settings_GetSettings(userID, ApplicationSettings.Config.ProductInfo.LicAppTypeInString);

                        if (data == null)
                        {
                            // Falls back to the row stored under the "IRIS" key when the current
                            // product type has none.
                            data = db.User_Iris_Settings_GetSettings(userID, "IRIS");
                        }

                        if (data == null) return null;

                        return UserIrisSettings.Deserialize(data.settings);
                    }
                    catch (Exception ex)
                    {
                    }
                    finally
                    {
                        // Closes the connection on every exit, including the early returns above.
                        db.CloseConnection();
                    }
                }
            }
            catch (Exception ex)
            {
            }

            return null;
        }

        /// <summary>
        /// Loads the stored settings and applies them; if nothing is stored, nothing changes, and
        /// any exception is swallowed partway through.
        /// </summary>
        public void RestoreLastUsersIrisSettings(bool restoreEnvironment = true, bool restoreDockingLayoutOnlyInEnvironmentProfile = false)
        {
            try
            {
                var settingsWaitedToRestore = LoadUsersIrisSettings();
                if (settingsWaitedToRestore == null) return;

                if (restoreEnvironment && settingsWaitedToRestore.Environment != null)
                {
                    // With the flag true, the skip predicate passed on is the negation of this
                    // filter. Exactly the docking-layout handlers are therefore skipped and all
                    // other handlers apply; with the flag false, no handler is skipped.
                    Predicate<EnvironmentManager.SettingHandlers.ISettingHandler> handlerFilteringFunc = null;
                    if (restoreDockingLayoutOnlyInEnvironmentProfile)
                    {
                        handlerFilteringFunc = (h) =>
                        {
                            if (h is EnvironmentManager.SettingHandlers.SettingHandler_DockingLayout)
                            {
                                return false;
                            }
                            return true;
                        };
                    }
                    EnvironmentManager.EnvironmentManager.Instance.ApplyEnvironmentData(settingsWaitedToRestore.Environment, settingHandlerSkipPredicate: handlerFilteringFunc == null ? null : (Predicate<EnvironmentManager.SettingHandlers.ISettingHandler>)(h => !handlerFilteringFunc(h)));
                }

                var stateSettignssWaitedToRestore = settingsWaitedToRestore.StateSettings;

                if (stateSettignssWaitedToRestore != null)
                {
                    var stateSetting = ApplicationSettings.StateSettingsManager.Instance;
                    var stateSettings = stateSetting.data;

                    // Reflection copies every property marked UserScopedSetting onto the live
                    // state data, except the properties of type Timeline, which keep their current
                    // values.
                    foreach (var p in stateSettignssWaitedToRestore.GetType().GetProperties())
                    {
                        if (p.GetCustomAttribute<UserScopedSettingAttribute>() != null)
                        {
                            if (p.PropertyType == typeof(ApplicationSettings.StateSettings.Timeline))
                            {
                                continue;
                            }

                            object v = p.GetValue(stateSettignssWaitedToRestore);
                            p.SetValue(stateSettings, v);
                        }
                    }

                    // Runs after the copy, and the data object's Save then persists the copied
                    // values.
                    stateSetting.Load();
                    stateSettings.Save();
                }

                var irisSettingsWaitedToRestore = settingsWaitedToRestore.IrisSettingsStoreToDB;
                // A missing block becomes defaults, so after a successful restore
                // CurrentIrisSettingsStoreToDB is never null.
                if (irisSettingsWaitedToRestore == null) irisSettingsWaitedToRestore = new IrisSettingsStoreToDB();
                CurrentIrisSettingsStoreToDB = irisSettingsWaitedToRestore;
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Does nothing without a logged-in user or a database instance. Any failure after the
        /// transaction begins rolls it back, and exceptions never reach the caller.
        /// </summary>
        public void SaveUsersIrisSettings()
        {
            var loggedInUser = apm.loggedInUser;
            if (loggedInUser == null) return;
            var userID = loggedInUser.ID;

            try
            {
                using (Database.cPostGresDatabase db = apm.getDbNewInstance())
                {
                    if (db == null) return;

                    try
                    {
                        UserIrisSettings irisSettingsToSave = new UserIrisSettings();

                        // Invoke runs synchronously on the UI thread, so the snapshot is complete
                        // before the transaction starts. StateSettingsManager saves before its
                        // data is read.
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            var stateSetting = ApplicationSettings.StateSettingsManager.Instance;
                            stateSetting.Save();

                            var stateSettings = stateSetting.data;

                            irisSettingsToSave.Environment = EnvironmentManager.EnvironmentManager.Instance.getCurrentEnvironmentData();
                            irisSettingsToSave.StateSettings = stateSettings;
                            irisSettingsToSave.IrisSettingsStoreToDB = CurrentIrisSettingsStoreToDB;
                        });

                        db.BeginTransaction();

                        //load other settings saved, only but not apply to acc.
                        var dbSessionData = LoadUsersIrisSettings();
                        // The stored copy overrides the live values for the fields below. These
                        // are HDR testSplitScreen, SDI output isEnabled, playback autoPlayOnLoad
                        // and enablePCdisplay, the whole docking layout and the performance
                        // settings. Session changes to them are therefore not written by this
                        // method.
                        if (dbSessionData != null && dbSessionData.Environment != null)
                        {
                            var sdi_videoOutputSetting = irisSettingsToSave?.Environment?.Overall?.appSettings_HDR;
                            var sdi_videoOutputSetting_dbv = dbSessionData?.Environment?.Overall?.appSettings_HDR;

                            if (sdi_videoOutputSetting != null && sdi_videoOutputSetting_dbv != null)
                            {
                                sdi_videoOutputSetting.testSplitScreen = sdi_videoOutputSetting_dbv.testSplitScreen;
                            }

                            var hdrSetting = irisSettingsToSave?.Environment?.Overall?.appSettings_SDI_Output;
                            var hdrSetting_dbv = dbSessionData?.Environment?.Overall?.appSettings_SDI_Output;

                            if (hdrSetting != null && hdrSetting_dbv != null)
                            {
                                hdrSetting.isEnabled = hdrSetting_dbv.isEnabled;
                            }

                            var playbackSettings = irisSettingsToSave?.Environment?.Overall?.appSettings_Playback;
                            var playbackSettings_dbv = dbSessionData?.Environment?.Overall?.appSettings_Playback;

                            if (playbackSettings != null && playbackSettings_dbv != null)
                            {
                                playbackSettings.autoPlayOnLoad = playbackSettings_dbv.autoPlayOnLoad;
                                playbackSettings.enablePCdisplay = playbackSettings_dbv.enablePCdisplay;
                            }

                            if (irisSettingsToSave != null && irisSettingsToSave.Environment != null)
                            {
                                var settingsFromEnvConfig = dbSessionData?.Environment?.DockingLayout;
                                // If the stored layout or performance settings are null, the saved
                                // document holds null for them too.
                                irisSettingsToSave.Environment.DockingLayout = settingsFromEnvConfig;

                                var perforSettignsFromEnvConfig = dbSessionData?.Environment?.Overall?.appSettings_Performance;
                                irisSettingsToSave.Environment.Overall.appSettings_Performance = perforSettignsFromEnvConfig;
                            }
                        }

                        // Always written under the current product type key, never the "IRIS"
                        // fallback key.
                        db.User_Iris_Settings_SaveSettings(userID, new IrisDB.cPostGresDatabase.User_Iris_Settings_Data
                        {
                            settings = irisSettingsToSave.Serialize(),
                        }, ApplicationSettings.Config.ProductInfo.LicAppTypeInString);
                        db.Commit();
                    }
                    catch (Exception ex)
                    {
                        // Rolls back on any exception, including serialization errors, and leaves
                        // the stored row as it was.
                        db.Rollback();
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }
    }
}
