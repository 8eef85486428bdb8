/*
 * Keeps the environment profiles in four observable lists (preset, local, online and online group)
 * and routes each load, save, rename and remove to the matching handler. The constructor builds
 * the handlers, fills the preset and local lists at once, and leaves the online lists empty until
 * LoadOnlineProfilesAsync succeeds after login. Save, rename and remove check their input first.
 * They then send online and group profiles through the online handler's awaited task processes and
 * every other profile straight to the local handler, returning a result struct. The rest wraps
 * these calls in dialogs: a confirm prompt for removal, file export and import, and the save-as
 * and load windows.
 */
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;
using CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.Data;
using CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.ProfileHandlers;
using CommonControls.Controls.MainPlayer.EnvironmentManage.Profiles;
using CommonControls.resources;
using IrisLicenseGenerator;
using Microsoft.Win32;
using Newtonsoft.Json;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Events;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using IXVELIO.ProgramPattern.Tasks;
using IXVELIO.WPF.AttachedProperty;
using IXVELIO.WPF.Windows.RWindow;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace CommonControls.Code.MainPlayer.EnvironmentManager.Profiles
{
    /// <summary>
    /// Raises property change notifications by name, so bound views refresh when a list or handler
    /// is replaced; editing a list in place only raises that collection's own events.
    /// </summary>
    public class ProfilesManager : ObjectWithApplyDefaultValue
    {
        private ObservableCollection<EnvironmentProfilePreset> _ProfilesPreset;
        public ObservableCollection<EnvironmentProfilePreset> ProfilesPreset
        {
            get { return _ProfilesPreset; }
            // The setter compares with object.Equals and skips the notification when the same
            // instance is assigned again; the same pattern repeats for every property below.
            set { if (object.Equals(this._ProfilesPreset, value)) return; _ProfilesPreset = value; OnPropertyChanged("ProfilesPreset"); }
        }
        private ObservableCollection<EnvironmentProfile> _ProfilesLocal = null;
        public ObservableCollection<EnvironmentProfile> ProfilesLocal
        {
            get 
            {
                // Created on first read, so this getter never returns null; assigning null clears
                // the field and the next read gives a fresh empty collection.
                if (_ProfilesLocal == null)
                    _ProfilesLocal = new ObservableCollection<EnvironmentProfile>();

                return _ProfilesLocal; 
            }
            set { if (object.Equals(this._ProfilesLocal, value)) return; _ProfilesLocal = value; OnPropertyChanged("ProfilesLocal"); }
        }
        private ObservableCollection<EnvironmentProfileOnline> _ProfilesOnline;
        public ObservableCollection<EnvironmentProfileOnline> ProfilesOnline
        {
            get { return _ProfilesOnline; }
            set { if (object.Equals(this._ProfilesOnline, value)) return; _ProfilesOnline = value; OnPropertyChanged("ProfilesOnline"); }
        }
        private ObservableCollection<EnvironmentProfileOnlineGroup> _ProfilesOnlineGroup;
        public ObservableCollection<EnvironmentProfileOnlineGroup> ProfilesOnlineGroup
        {
            get { return _ProfilesOnlineGroup; }
            set { if (object.Equals(this._ProfilesOnlineGroup, value)) return; _ProfilesOnlineGroup = value; OnPropertyChanged("ProfilesOnlineGroup"); }
        }

        /// <summary>
        /// Walks the lists lazily in the order preset, local, online, online group, reading the
        /// current instances on each enumeration. Only the local getter fills itself in, so the
        /// other three must be non-null; the constructor sets all four.
        /// </summary>
        public IEnumerable<EnvironmentProfile> AllProfiles
        {
            get
            {
                foreach (var p in ProfilesPreset)
                    yield return p;

                foreach (var p in ProfilesLocal)
                    yield return p;

                foreach (var p in ProfilesOnline)
                    yield return p;

                foreach (var p in ProfilesOnlineGroup)
                    yield return p;
            }
        }

        /// <summary>
        /// Starts as LOCAL and is forced back to LOCAL on logout by
        /// AnnotationProjectManager_PropertyChanged; the save type below follows the same rule.
        /// </summary>
        private ProfileType _CurrentLoadProfileType = ProfileType.LOCAL;
        public ProfileType CurrentLoadProfileType
        {
            get { return _CurrentLoadProfileType; }
            set { if (this._CurrentLoadProfileType == value) return; _CurrentLoadProfileType = value; OnPropertyChanged("CurrentLoadProfileType"); }
        }

        private ProfileType _CurrentSaveProfileType = ProfileType.LOCAL;
        public ProfileType CurrentSaveProfileType
        {
            get { return _CurrentSaveProfileType; }
            set { if (this._CurrentSaveProfileType == value) return; _CurrentSaveProfileType = value; OnPropertyChanged("CurrentSaveProfileType"); }
        }

        private ProfileHandler_Local _ProfileHandler_Local;
        public ProfileHandler_Local ProfileHandler_Local
        {
            get { return _ProfileHandler_Local; }
            set { if (object.Equals(this._ProfileHandler_Local, value)) return; _ProfileHandler_Local = value; OnPropertyChanged("ProfileHandler_Local"); }
        }

        private ProfileHandler_Preset _ProfileHandler_Preset;
        public ProfileHandler_Preset ProfileHandler_Preset
        {
            get { return _ProfileHandler_Preset; }
            set { if (object.Equals(this._ProfileHandler_Preset, value)) return; _ProfileHandler_Preset = value; OnPropertyChanged("ProfileHandler_Preset"); }
        }

        private ProfileHandler_Online _ProfileHandler_Online;
        public ProfileHandler_Online ProfileHandler_Online
        {
            get { return _ProfileHandler_Online; }
            set { if (object.Equals(this._ProfileHandler_Online, value)) return; _ProfileHandler_Online = value; OnPropertyChanged("ProfileHandler_Online"); }
        }

        private EnvironmentManager _environmentManager;
        public EnvironmentManager environmentManager
        {
            get { return _environmentManager; }
            set { if (object.Equals(this._environmentManager, value)) return; _environmentManager = value; OnPropertyChanged("environmentManager"); }
        }

        /// <summary>
        /// The handlers must exist before the lists are filled, since the preset and local lists
        /// come from their Load calls; the local and online handlers get this manager as their
        /// owner. The online lists start empty and are filled only by LoadOnlineProfilesAsync.
        /// </summary>
        public ProfilesManager(EnvironmentManager inEnvironmentManager)
        {
            environmentManager = inEnvironmentManager;

            ProfileHandler_Local = new ProfileHandler_Local(this);
            ProfileHandler_Preset = new ProfileHandler_Preset();
            ProfileHandler_Online = new ProfileHandler_Online(this);

            ProfilesPreset = ProfileHandler_Preset.Load();
            ProfilesLocal = ProfileHandler_Local.Load();
            ProfilesOnline = new ObservableCollection<EnvironmentProfileOnline>();
            ProfilesOnlineGroup = new ObservableCollection<EnvironmentProfileOnlineGroup>();

            // Hooks the shared AnnotationProjectManager's PropertyChanged, so login changes reach
            // this manager.
            ExWeakEventManagerHelper.RemoveAndAddHandler<AnnotationProjectManager, System.ComponentModel.PropertyChangedEventArgs>(
                    AnnotationProjectManager.Instance, "PropertyChanged",
                    AnnotationProjectManager_PropertyChanged);
        }

        private void AnnotationProjectManager_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            AnnotationProjectManager apm = AnnotationProjectManager.Instance;

            // Only a change of IsLogin to false has an effect here: both current types drop back
            // to LOCAL. Logging in leaves them unchanged.
            if (e.PropertyName == nameof(apm.IsLogin))
            {
                if (apm.IsLogin == false)
                {
                    CurrentLoadProfileType = ProfileType.LOCAL;
                    CurrentSaveProfileType = ProfileType.LOCAL;
                }
            }
        }

        /// <summary>
        /// This method is async void, so callers can't await it and it returns at the first await.
        /// It does nothing when not logged in, and on any status other than SUCCESS the previous
        /// online and group lists stay unchanged.
        /// </summary>
        public async void LoadOnlineProfilesAsync()
        {            
            if (!AnnotationProjectManager.Instance.IsLogin)
                return;

            var rs = await ProfileHandler_Online.loadTaskProcess.RunActionTaskAsync();

            if (rs.status == TaskResult.Status.SUCCESS)
            {
                // Whole collections are replaced, not merged, so the property setters notify bound
                // views.
                ProfilesOnline = rs.ProfilesOnline;
                ProfilesOnlineGroup = rs.ProfilesOnlineGroup;
            }
        }

        public bool ApplyProfile(EnvironmentProfile profile)
        {
            // Returns true only when the profile and its Data are non-null and the environment
            // manager returns a non-null, successful result.
            if (profile == null) return false;
            if (profile.Data == null) return false;

            var rs = environmentManager.ApplyEnvironmentData(profile.Data);

            return rs != null && rs.Success;
        }

        /// <summary>
        /// Uses the current environment when no data is given and writes it into profile.Data
        /// before either branch, so the passed profile is changed even if the save fails. Online
        /// and group profiles go through the online handler's awaited task. Every other profile is
        /// saved synchronously by the local handler, and overwrite is passed to both.
        /// </summary>
        public async Task<SaveProfileResult> SaveNewProfileAsync(EnvironmentProfile profile, bool overwrite = false, EnvironmentData data = null)
        {
            SaveProfileResult rs = new SaveProfileResult();

            if (profile == null)
            {
                rs.Error = SaveProfileResult.ErrorType.ProfileIsNull;
                return rs;
            }

            if (data == null)
                data = environmentManager.getCurrentEnvironmentData();

            profile.Data = data;

            if (profile is EnvironmentProfileOnline || profile is EnvironmentProfileOnlineGroup)
            {
                var param = new ProfileHandler_Online.SaveNewProfileParam()
                {
                    profile = profile,
                    overwrite = overwrite
                };

                var saveNewRs = await ProfileHandler_Online.saveNewProfileTaskProcess.RunActionTaskAsync(param);

                rs = saveNewRs.SaveProfileResult;
            }
            else
            {
                rs = ProfileHandler_Local.SaveNewProfile(profile, overwrite);
            }

            return rs;
        }

        /// <summary>
        /// Unlike SaveNewProfileAsync, the online branch hands the data to the handler inside the
        /// parameter and leaves profile.Data as it is. Only the local branch writes the data into
        /// the profile before saving.
        /// </summary>
        public async Task<SaveProfileResult> SaveToProfileAsync(EnvironmentProfile profile, EnvironmentData data = null)
        {
            SaveProfileResult rs = new SaveProfileResult();

            if (profile == null)
            {
                rs.Error = SaveProfileResult.ErrorType.ProfileIsNull;
                return rs;
            }

            if (data == null)
                data = environmentManager.getCurrentEnvironmentData();

            if (profile is EnvironmentProfileOnline || profile is EnvironmentProfileOnlineGroup)
            {
                var param = new ProfileHandler_Online.SaveToProfileParam()
                {
                    profile = profile,
                    data = data
                };

                var saveNewRs = await ProfileHandler_Online.saveToProfileTaskProcess.RunActionTaskAsync(param);

                rs = saveNewRs.SaveProfileResult;
            }
            else
            {
                profile.Data = data;

                rs = ProfileHandler_Local.SaveToProfile(profile);
            }

            return rs;
        }

        /// <summary>
        /// Goes online only when every item is a group profile or every item is an online profile.
        /// A mixed list, an all-local list, or one with any null item (counted in count but in no
        /// category) goes to the local handler. For example, two online profiles and one group give
        /// onlineCount 2, groupCount 1 and count 3, so the local handler gets them.
        /// </summary>
        public async Task<RemoveProfileResult> RemoveProfiles(IEnumerable<EnvironmentProfile> profiles)
        {
            RemoveProfileResult rs = new RemoveProfileResult();

            // A null or empty sequence returns ProfileIsNull without calling any handler.
            if (profiles.IsNullOrEmpty())
            {
                rs.Error = RemoveProfileResult.ErrorType.ProfileIsNull;

                return rs;
            }

            int count = profiles.Count();
            int groupCount = 0;
            int onlineCount = 0;
            int localCount = 0;

            // Each item is counted in at most one category, and the group check is made first.
            foreach (var p in profiles)
            {
                if (p is EnvironmentProfileOnlineGroup)
                    groupCount++;
                else if (p is EnvironmentProfileOnline)
                    onlineCount++;
                else if (p != null)
                    localCount++;
            }

            if (groupCount == count || onlineCount == count)
            {
                var param = new ProfileHandler_Online.RemoveProfileParam()
                {
                    profiles = profiles
                };

                var removeOnlineProfileResult = await ProfileHandler_Online.removeProfileTaskProcess.RunActionTaskAsync(param);

                rs = removeOnlineProfileResult.RemoveProfileResult;
            }
            else
            {
                rs = ProfileHandler_Local.RemoveProfiles(profiles);
            }
            
            return rs;
        }

        /// <summary>
        /// A profile without Data is rejected as ProfileIsNull, the same as a null profile. The
        /// name check runs second, so a null profile with an empty name reports ProfileIsNull. The
        /// online branch sends newName in the description field.
        /// </summary>
        public async Task<RenameProfileResult> RenameProfile(EnvironmentProfile profile, string newName)
        {
            RenameProfileResult rs = new RenameProfileResult();

            if (profile == null || profile.Data == null)
            {
                rs.Error = RenameProfileResult.ErrorType.ProfileIsNull;

                return rs;
            }

            if (newName.IsNullOrEmpty(false))
            {
                rs.Error = RenameProfileResult.ErrorType.EmptyName;

                return rs;
            }

            if (profile is EnvironmentProfileOnline || profile is EnvironmentProfileOnlineGroup)
            {
                var param = new ProfileHandler_Online.RenameProfileParam()
                {
                    profile = profile,
                    description = newName
                };

                var renameOnlineProfileResult = await ProfileHandler_Online.renameProfileTaskProcess.RunActionTaskAsync(param);

                rs = renameOnlineProfileResult.RenameProfileResult;
            }
            else
            {
                rs = ProfileHandler_Local.RenameProfile(profile, newName);
            }


            return rs;
        }

        /// <summary>
        /// Opens the save-as window modally with no data or name, unlike the import path, which
        /// passes the file's data and name. SizeToContent.Manual keeps the given width and height.
        /// </summary>
        public void OpenSaveAsProfileDialog(Window owner)
        {
            RWindow rw = RWindow.WindowWrapper(new SaveAsProfile(null, null), owner);
            rw.Title = "Save As Profile";
            rw.Width = 600;
            rw.Height = 500;
            rw.CanMinimize = false;
            rw.SizeToContent = SizeToContent.Manual;
            rw.ShowDialog();
        }

        /// <summary>
        /// Modal: returns only after the load window closes.
        /// </summary>
        public void OpenLoadProfileDialog(Window owner)
        {
            RWindow rw = RWindow.WindowWrapper(new CommonControls.Controls.MainPlayer.EnvironmentManage.Profiles.LoadProfile(), owner);
            rw.Title = "Load Profile";
            rw.Width = 400;
            rw.Height = 300;
            rw.CanMinimize = false;
            rw.SizeToContent = SizeToContent.Manual;
            rw.ShowDialog();
        }

        #region Remove 
        /// <summary>
        /// Maps the known error types to resource strings. Any other type, including ProfileIsNull,
        /// which is also the struct's default, shows the plain "Error" text.
        /// </summary>
        private void HandleRemoveProfileErrorResultErrorPrompt(Window win, string title, RemoveProfileResult rs)
        {
            string message = "Error";

            if (rs.Error == RemoveProfileResult.ErrorType.NotLogin)
            {
                message = Strings.IrisDatabaseAction_NotLogin;
            }
            else if (rs.Error == RemoveProfileResult.ErrorType.NetworkError)
            {
                message = Strings.IrisDatabaseAction_NetworkError;
            }
            else if (rs.Error == RemoveProfileResult.ErrorType.NoLoginGroup)
            {
                message = Strings.IrisDatabaseAction_NotLoginGroup;
            }
            else if (rs.Error == RemoveProfileResult.ErrorType.ProfileNotExist)
            {
                message = Strings.AudioMixer_Profiles_NotExist;
            }

            MessageBox.Show(win, message, title,
                    MessageBoxButton.OK, MessageBoxImage.Hand, MessageBoxResult.OK);
        }

        /// <summary>
        /// Wraps the single profile as a one-item sequence, so it gets the same prompt and routing
        /// as a list.
        /// </summary>
        public void RemoveProfileWithPrompt(EnvironmentProfile profile, Window owner)
        {
            RemoveProfilesWithPrompt(profile.ToEnumerable(), owner);
        }

        /// <summary>
        /// Does nothing outside GUI mode, so neither the prompt nor the removal happens there. The
        /// Closed handler is removed and then added, so repeated calls on the same window leave one
        /// subscription, and it is attached before the answer is checked.
        /// </summary>
        public async void RemoveProfilesWithPrompt(IEnumerable<EnvironmentProfile> profiles, Window owner)
        {
            if (!AXPlayerController.Instance().isGUIMode())
                return;

            string title = "Remove Profile";
            string message = "Are you sure to remove this profile ?";
            var mbr = MessageBox.Show(owner, message, title,
                        MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);

            owner.Closed -= RemoveProfiles_WindowOwner_Closed;
            owner.Closed += RemoveProfiles_WindowOwner_Closed;

            if (mbr != MessageBoxResult.Yes)
                return;

            var rs = await RemoveProfiles(profiles);

            // The owner may close while the removal is awaited; the flag set by
            // RemoveProfiles_WindowOwner_Closed stops an error box from opening over a closed
            // window.
            if ((bool)owner.GetValue(AP_Window.IsClosedProperty))
                return;

            if (rs.Success == false)
            {
                HandleRemoveProfileErrorResultErrorPrompt(owner, title, rs);
            }
        }

        /// <summary>
        /// Marks the window through the attached property, so code resuming after an await can tell
        /// it has closed.
        /// </summary>
        private void RemoveProfiles_WindowOwner_Closed(object sender, EventArgs e)
        {
            Window win = sender as Window;

            win?.SetValue(AP_Window.IsClosedProperty, true);
        }
        #endregion

        /// <summary>
        /// In DIALOG_FILTER, the text before the bar is the label shown in the file dialogs and the
        /// part after it is the pattern "*.profile".
        /// </summary>
        public struct Config
        {
            public const string EXTENSION = ".profile";
            public const string DIALOG_FILTER = "Iris Environment Profile|*" + EXTENSION;

            /// <summary>
            /// Builds "EnvProfile_", then the profile name and "_" when a name is given, then the
            /// local time as yyyyMMdd_HHmmss. It then replaces each character not allowed in a file
            /// name with "_" by splitting and rejoining. For example, the name "a/b" gives
            /// "EnvProfile_a/b_" plus the time, and splitting at "/" turns it into
            /// "EnvProfile_a_b_" plus the time.
            /// </summary>
            public static string GetExportFileName(string profileName = null)
            {
                string name = "EnvProfile_";

                if (!profileName.IsNullOrEmpty(true))
                {
                    name += profileName + "_";
                }

                name += DateTime.Now.ToString("yyyyMMdd_HHmmss");

                name = string.Join("_", name.Split(System.IO.Path.GetInvalidFileNameChars()));

                return name;
            }
        }

        /// <summary>
        /// Returns a profile with only a generated name and no Data; the name has no profile-name
        /// part.
        /// </summary>
        public EnvironmentProfile PrepareNewExportProfile()
        {
            EnvironmentProfile ep = new EnvironmentProfile();

            string fn = Config.GetExportFileName();

            ep.Name = fn;

            return ep;
        }

        public EnvironmentProfile GetCurrentEnvironmentToProfile()
        {
            // Data is a snapshot taken from the environment manager at call time.
            EnvironmentProfile ep = PrepareNewExportProfile();
            ep.Data = environmentManager.getCurrentEnvironmentData();
            return ep;
        }

        /// <summary>
        /// Open save dialog, default filename is "EnvProfile_yyyyMMdd_HHmmss"
        /// </summary>
        public void ExportCurrentAsProfile()
        {
            EnvironmentProfile ep = GetCurrentEnvironmentToProfile();
            // The generated name is passed on, so ExportProfile does not build a second name with
            // a different time.
            ExportProfile(ep, ep.Name);
        }

        /// <summary>
        /// Open save dialog, if defaultFilename is empty, filename will contain "EnvProfile_ProfileName_". Then contain current date and time.
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="defaultFilename"></param>
        public void ExportProfile(EnvironmentProfile profile, string defaultFilename = null)
        {
            // A name is built from profile.Name only when no usable default is given.
            if (defaultFilename.IsNullOrEmpty(true))
            {
                defaultFilename = Config.GetExportFileName(profile.Name);
            }

            SaveFileDialog saveDialog = new SaveFileDialog();
            saveDialog.FileName = defaultFilename;
            saveDialog.Filter = Config.DIALOG_FILTER;
            // Writing happens only on a true result; a cancelled or null result does nothing.
            var r = saveDialog.ShowDialogWithoutException();
            if (r == true)
            {
                try
                {
                    // A failure to serialize or to write lands in the catch, which shows a message
                    // in GUI mode and is silent otherwise.
                    System.IO.File.WriteAllText(saveDialog.FileName, profile.Serialize());
                }
                catch (Exception)
                {
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        MessageBox.Show("Failed to write file", Strings.EnvironmentProfile_ExportProfile_MessageBoxTitle,
                        MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }
            }

        }

        /// <summary>
        /// Open a load dialog for user to select a file.
        /// After load success, will open a SaveAsProfile Form and set the default name of EnvironmentProfile.
        /// </summary>
        public void OpenImportProfileDialog(Window owner)
        {
            OpenFileDialog openDialog = new OpenFileDialog();
            openDialog.Filter = Config.DIALOG_FILTER;
            var r = openDialog.ShowDialogWithoutException();
            if (r == true)
            {
                string fname = openDialog.FileName;
                try
                {
                    // A read failure, a null result or a profile without Data all land in the same
                    // catch, which shows one "not a valid profile" message in GUI mode; no list is
                    // changed here.
                    var data = EnvironmentProfile.Deserialize(System.IO.File.ReadAllText(fname));
                    if (data == null)
                        throw new Exception();
                    if (data.Data == null)
                        throw new Exception();
                    var name = data.Name;

                    // The imported data and name seed the save-as window, which is opened modally.
                    RWindow rw = RWindow.WindowWrapper(new SaveAsProfile(data.Data, name), owner);
                    rw.Title = "Import Profile";
                    rw.Width = 600;
                    rw.Height = 500;
                    rw.CanMinimize = false;
                    rw.SizeToContent = SizeToContent.Manual;
                    rw.ShowDialog();
                }
                catch (Exception)
                {
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        MessageBox.Show("It is not a valid profile file", Strings.EnvironmentProfile_ImportProfile_MessageBoxTitle,
                            MessageBoxButton.OK, MessageBoxImage.Hand);
                    }
                }

            }
        }

        /// <summary>
        /// As a struct, a fresh result has Success false and Error ProfileIsNull, the first enum
        /// member, so the early returns above only need to set Error.
        /// </summary>
        public struct SaveProfileResult
        {
            public bool Success { get; set; }
            public ErrorType Error { get; set; }
            public string ErrorMsg { get; set; }

            public enum ErrorType
            {
                ProfileIsNull,
                EmptyName,
                SameNameExists,
                NotLogin,
                NetworkError,
                NoLoginGroup,
                ProfileNotExist,
                NoSelectedGroup,
                SomeGroupIDNotMatchLoggedInGroups,
            }

        }

        /// <summary>
        /// Same defaults as SaveProfileResult: Success false and Error ProfileIsNull.
        /// </summary>
        public struct RemoveProfileResult
        {
            public bool Success { get; set; }
            public ErrorType Error { get; set; }
            public string ErrorMsg { get; set; }

            public enum ErrorType
            {
                ProfileIsNull,
                NotLogin,
                NetworkError,
                NoLoginGroup,
                ProfileNotExist,
            }

        }

        public struct RenameProfileResult
        {
            public bool Success { get; set; }
            public ErrorType Error { get; set; }
            public string ErrorMsg { get; set; }

            public enum ErrorType
            {
                ProfileIsNull,
                EmptyName,
                SameNameExists,
                NotLogin,
                NetworkError,
                NoLoginGroup,
                ProfileNotExist,
            }

        }

        /// <summary>
        /// Values held by CurrentLoadProfileType and CurrentSaveProfileType; LOCAL is both the
        /// start value and the value restored on logout.
        /// </summary>
        public enum ProfileType
        {
            LOCAL,
            PRESET,
            ONLINE,
            ONLINE_GROUP
        }
    }
}
