/*
 * Applies stored environment profiles through the EnvironmentManager singleton and raises
 * ProfileLoadedEvent after each apply that succeeds with a profile. Profiles come from the
 * database connection held by the AnnotationProjectManager. Whenever the annotations'
 * currentProject changes, the project's preset is loaded by its id. A group default profile can
 * also be loaded for the logged-in user's groups; in GUI mode, the user picks the group when
 * several match. Other paths combine that load with restoring the users' last settings, or reapply
 * a held snapshot of local settings by copying its user-scoped state properties into the live
 * StateSettings.
 */
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.EnvironmentManager;
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;
using CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.Data;
using IrisDB;
using Newtonsoft.Json;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using CommonControls.Controls.MainPlayer.AnnotationProject.SelectFromGroupsForCurrentLoginUser;
using System.Windows.Controls;
using CommonControls.Controls.CustomMessageBox;
using CommonControls.resources;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using System.Configuration;

namespace CommonControls.Code.MainPlayer.AnnotationProject
{
    public class EnvironmentProfileManager : IXVELIO.Object.ObjectWithNotifyChanges
    {
        /// <summary>
        /// Supplies the database connection (dbAndIsLogin), the logged-in user and the
        /// usersSettingsManager; most methods return early when the parts they need are null.
        /// </summary>
        AnnotationProjectManager apm;

        public event EventHandler<ProfileLoadedEventArgs> ProfileLoadedEvent;

        /// <summary>
        /// Callers invoke this only after AppliedResult.Success is true and a non-null Profile came
        /// back, so subscribers always receive a profile.
        /// </summary>
        public void OnProfileLoaded(EnvironmentProfile profile)
        {
            if (ProfileLoadedEvent != null)
            {
                this.ProfileLoadedEvent(this, new ProfileLoadedEventArgs()
                {
                    Profile = profile,
                });
            }
        }

        public EnvironmentProfileManager(AnnotationProjectManager in_apm)
        {
            apm = in_apm;
            // Removing before adding keeps one subscription per instance; the weak manager lets
            // the project manager hold this handler without keeping this object alive.
            WeakEventManager<AnnotationProjectManager, PropertyChangedEventArgs>.RemoveHandler(apm, "PropertyChanged", apm_PropertyChanged);
            WeakEventManager<AnnotationProjectManager, PropertyChangedEventArgs>.AddHandler(apm, "PropertyChanged", apm_PropertyChanged);

            var annotations = AXPlayerController.Instance().annotations;
            // The annotations object holds this handler through a normal event, so it keeps this
            // manager referenced; the -= first avoids a double subscription.
            annotations.PropertyChanged -= Annotations_PropertyChanged;
            annotations.PropertyChanged += Annotations_PropertyChanged;
        }

        private void apm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(apm.IsLogin))
            {
            }
        }

        private void Annotations_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var annotations = AXPlayerController.Instance().annotations;
            // Only a currentProject change triggers a load; other property changes on annotations
            // are ignored.
            if (e.PropertyName == nameof(annotations.currentProject))
            {
                LoadEnvironmentProfileForProject(annotations.currentProject);
            }
        }

        private void LoadGroupDefaultEnvironmentProfileOrRestoreLastIrisSettings()
        {
            try
            {
                if (apm == null)
                    return;

                // The returned result is still inspected below, so a failed or null apply changes
                // which settings are restored.
                var result = LoadGroupDefaultEnvironmentProfile(); // no matter it is successful or not,go to continue to do.
                if (apm.usersSettingsManager == null)
                    return;

                bool DontApply_userSettings = false;
                bool DontApply_personalSettings = false;

                bool load = false;
                bool dockingLayoutLoaded = true;
                if (result != null)
                {
                    if (result.AppliedResult != null)
                    {
                        if (result.AppliedResult.Success)
                        {
                            if (result.Profile != null)
                            {
                                load = true;
                            }
                        }
                    }
                }
                if (load)
                {
                    dockingLayoutLoaded = result.AppliedResult.DockingLayoutApplied;
                }
                // Three outcomes: apply succeeded with layout → both flags false and everything is
                // restored; no successful apply → user settings skipped, personal settings
                // restored; apply succeeded without layout → both are skipped.
                if (load == false || dockingLayoutLoaded == false)
                {
                    DontApply_userSettings = true;
                    if (load && dockingLayoutLoaded == false)
                    {
                        DontApply_personalSettings = true;
                    }
                }
                apm.usersSettingsManager.RestoreLastUsersIrisSettings(DontApply_userSettings, DontApply_personalSettings);
            }
            catch (Exception ex)
            {

            }
        }

        public EnvironmentManager.EnvironmentManager.ApplyEnvironmentDataFromProfileResult LoadGroupDefaultEnvironmentProfile()
        {
            var db = this.apm.dbAndIsLogin;
            if (db == null)
            {
                return null;
            }
            IrisUser loggedInUser = apm.loggedInUser;
            // A null user or a user with null Groups yields a null list, which IsNullOrEmpty
            // treats like an empty one, so no query is made.
            List<int> groupIdsForLoginUser = ((loggedInUser != null) ? loggedInUser.Groups?.Select((Group g) => g.ID).ToList() : null);
            if (groupIdsForLoginUser.IsNullOrEmpty())
            {
                return null;
            }
            try
            {
                var deserializeObjectResult2 = db.EnvironmentProfile_GetGroupDefaultProfilesJson(groupIdsForLoginUser);
                if (deserializeObjectResult2.IsNullOrEmpty())
                {
                    return null;
                }
                // The first row is the default choice; it is replaced only when several groups
                // match and the app runs in GUI mode, so in non-GUI mode the first row wins.
                IrisDB.cPostGresDatabase.GroupEnvironmentProfile groupEnvironmentProfile = deserializeObjectResult2.First();
                if (deserializeObjectResult2.Count > 1)
                {
                    // only for GUI.
                    var controller = AXPlayerController.Instance();
                    if (controller.isGUIMode())
                    {
                        CustomMessageBox cb = new CustomMessageBox();
                        cb.Title = "Load environment profile from group";
                        SelectGroupFromGroupsForCurrentLoginUser s = new SelectGroupFromGroupsForCurrentLoginUser();
                        cb.Content = s;
                        cb.Width = 400;
                        cb.MinHeight = 150;

                        cb.SizeToContent = SizeToContent.Height;
                        cb.TEXT_Okay = Strings.OK;
                        cb.TEXT_Cancel = Strings.Cancel;
                        cb.button = MessageBoxButton.OKCancel;
                        cb.Owner = controller.mainWindowAsOwner;
                        cb.CanMaximize = false;
                        cb.CanMinimize = false;
                        var result = cb.ShowDialog();
                        if (result == MessageBoxResult.OK)
                        {
                            // Matches the group picked in the dialog; a pick with no matching row,
                            // or Cancel, returns null and nothing is applied.
                            groupEnvironmentProfile = deserializeObjectResult2.FirstOrDefault((IrisDB.cPostGresDatabase.GroupEnvironmentProfile p) => p.groupID == s.groupID);
                            if (groupEnvironmentProfile == null)
                            {
                                return null;
                            }
                        }
                        else
                        {
                            return null;
                        }
                    }
                }
                string json = groupEnvironmentProfile.environmentProfile;
                // result2 is returned even when the apply failed, so the caller can still read
                // AppliedResult and DockingLayoutApplied.
                var result2 = Singleton<EnvironmentManager.EnvironmentManager>.Instance.ApplyEnvironmentDataFromProfile(json);
                if (result2 != null)
                {
                    if (result2.AppliedResult != null)
                    {
                        if (result2.AppliedResult.Success)
                        {
                            if (result2.Profile != null)
                            {
                                this.OnProfileLoaded(result2.Profile);
                            }
                        }
                    }
                }
                return result2;
            }
            catch (Exception)
            {
            }
            // Any exception while querying, asking or applying ends here and is reported as null,
            // the same as "no profile".
            return null;
        }

        private void LoadEnvironmentProfileForProject(PersonalProjectDetails project)
        {
            if (project == null)
            {
                return;
            }
            // Projects without a preset id keep the current environment unchanged.
            if (!project.environmentProfilePresetId.HasValue)
                return;

            var db = this.apm.dbAndIsLogin;
            if (db == null)
            {
                return;
            }
            
            try
            {
                // Looks up the preset by id; a missing preset or empty data_json leaves the
                // environment as it is.
                var result = db.EnvironmentProfile_GetEnvironmentProfilePreset(project.environmentProfilePresetId.Value);
                if (result == null)
                {
                    return;
                }
                // user scope.
                var json = result.data_json;
                if (json.IsNullOrEmpty())
                    return;
                // Same apply-and-notify path as the group default profile; a failed apply raises
                // no event and the result is discarded.
                var result2 = Singleton<EnvironmentManager.EnvironmentManager>.Instance.ApplyEnvironmentDataFromProfile(json);
                if (result2 != null)
                {
                    if (result2.AppliedResult != null)
                    {
                        if (result2.AppliedResult.Success)
                        {
                            if (result2.Profile != null)
                            {
                                this.OnProfileLoaded(result2.Profile);
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Pairs the environment data with a StateSettings snapshot so both can be restored
        /// together.
        /// </summary>
        public class LocalEnvironmentSettings
        {
            public EnvironmentData environmentData { get; set; }
            public StateSettings stateSettings { get; set; }
        }

        public class ProfileLoadedEventArgs : EventArgs
        {
            public EnvironmentProfile Profile { get; set; }
        }

        /// <summary>
        /// A one-shot snapshot: RestoreLocalEnvironmentData does nothing while it is null and
        /// clears it after use.
        /// </summary>
        private LocalEnvironmentSettings localEnvironmentSettings;
        private void RestoreLocalEnvironmentData()
        {
            if (this.localEnvironmentSettings == null)
            {
                return;
            }

            EnvironmentData environmentData = this.localEnvironmentSettings.environmentData;
            // The environment data is applied first, passing false, before any state settings are
            // touched.
            Singleton<EnvironmentManager.EnvironmentManager>.Instance.ApplyEnvironmentData(environmentData, false);

            var stateSettings = this.localEnvironmentSettings.stateSettings;

            if (stateSettings != null)
            {
                var mgmr = StateSettingsManager.Instance;
                var localSettings = mgmr.data;

                // Copies by reflection only the properties marked UserScopedSetting, skipping any
                // of type StateSettings.Timeline, so the live timeline state and
                // application-scoped values stay as they are.
                foreach (PropertyInfo pi in stateSettings.GetType().GetProperties())
                {
                    // only user settings should be restored from specific profile.
                    if (pi.GetCustomAttribute<UserScopedSettingAttribute>() == null)
                        continue;
                    if (pi.PropertyType == typeof(StateSettings.Timeline))
                        continue;
                    object value = pi.GetValue(stateSettings);
                    pi.SetValue(localSettings, value);
                }

                // Load pushes the copied values into the player controller; Save then persists
                // them.
                mgmr.Load();
                // only save here.
                localSettings.Save();
            }

            // Cleared so a second call is a no-op until a new snapshot is set.
            this.localEnvironmentSettings = null;
        }
    }
}
