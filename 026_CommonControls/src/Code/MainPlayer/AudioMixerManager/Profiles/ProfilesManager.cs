/*
 * Keeps the mixer's profile lists (preset, local, online and online group) and sends each load,
 * apply, save, rename and remove request to the local or online handler. The constructor builds
 * the handlers, loads the preset and local lists at once, and watches the annotation project
 * manager so that logging out resets both type selections to LOCAL. The online lists stay null
 * until LoadOnlineProfilesAsync succeeds while logged in. Online operations run through awaited
 * task processes on the online handler, while local ones run synchronously. Prompted removal marks
 * the owner window as closed, so results that arrive after it closes show no message.
 */
#nullable enable
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using CommonControls.Code.MainPlayer.AudioMixerManager.Profiles.Data;
using CommonControls.Code.MainPlayer.AudioMixerManager.Profiles.ProfileHandlers;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using IXVELIO.ProgramPattern.Tasks;
using IXVELIO.WPF.AttachedProperty;
using IXVELIO.WPF.Windows.RWindow;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using CommonControls.resources;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Threading;

namespace CommonControls.Code.MainPlayer.AudioMixerManager.Profiles
{
    /// <summary>
    /// This object mainly provides the operation of management of audio mixer profile.
    /// </summary>
    public class ProfilesManager : ObjectWithApplyDefaultValue
    {
        /// <summary>
        /// Filled by the constructor from the preset handler's Load result; AllProfiles reads it
        /// without a null check.
        /// </summary>
        ObservableCollection<MixingProfilePreset> _profilesPreset;
        /// <summary>
        /// The profiles of presets
        /// </summary>
        public ObservableCollection<MixingProfilePreset> ProfilesPreset
        {
            get => _profilesPreset;
            set
            {
                // Equals on two collections compares them by reference, so assigning the same
                // instance again raises no change notification.
                if (Equals(_profilesPreset, value)) return;
                _profilesPreset = value;
                OnPropertyChanged("ProfilesPreset");
            }
        }
        /// <summary>
        /// The getter creates an empty collection on first read, so ProfilesLocal never returns
        /// null, even after null is assigned; that replacement raises no change notification.
        /// </summary>
        ObservableCollection<MixingProfile> _ProfilesLocal;
        /// <summary>
        /// The profiles of localized
        /// </summary>
        public ObservableCollection<MixingProfile> ProfilesLocal
        {
            get
            {
                if (_ProfilesLocal == null)
                {
                    _ProfilesLocal = new ObservableCollection<MixingProfile>();
                }
                return _ProfilesLocal;
            }
            set
            {
                if (Equals(_ProfilesLocal, value)) return;
                _ProfilesLocal = value;
                OnPropertyChanged("ProfilesLocal");
            }
        }
        /// <summary>
        /// Stays null until LoadOnlineProfilesAsync succeeds; nothing in this class sets it back to
        /// null, so logging out keeps the last loaded list.
        /// </summary>
        ObservableCollection<MixingProfileOnline>? _profilesOnline;
        /// <summary>
        /// The profiles for an online individual
        /// </summary>
        public ObservableCollection<MixingProfileOnline>? ProfilesOnline
        {
            get => _profilesOnline;
            set
            {
                if (Equals(_profilesOnline, value)) return;
                _profilesOnline = value;
                OnPropertyChanged("ProfilesOnline");
            }
        }
        /// <summary>
        /// Backing field for ProfilesOnlineGroup; its change notification uses the property name,
        /// not the field name.
        /// </summary>
        ObservableCollection<MixingProfileOnlineGroup>? _profilesLoginGroup;
        /// <summary>
        /// The profiles of the login group.
        /// </summary>
        public ObservableCollection<MixingProfileOnlineGroup>? ProfilesOnlineGroup
        {
            get => _profilesLoginGroup;
            set
            {
                if (Equals(_profilesLoginGroup, value)) return;
                _profilesLoginGroup = value;
                OnPropertyChanged("ProfilesOnlineGroup");
            }
        }
        /// <summary>
        /// Enumerates all profiles
        /// </summary>
        public IEnumerable<MixingProfile> AllProfiles
        {
            // The iterator yields presets, then local, then online, then group profiles, and skips
            // the two online lists while they are null. Nothing runs until enumeration, so each
            // pass sees the lists as they are at that moment. Example: 3 presets, 2 local, no
            // online list and 1 group profile yield 6 items.
            get
            {
                foreach (var profile in ProfilesPreset) yield return profile;
                foreach (var profile in ProfilesLocal) yield return profile;
                if (ProfilesOnline != null)
                {
                    foreach (var profile in ProfilesOnline) yield return profile;
                }
                if (ProfilesOnlineGroup != null)
                {
                    foreach (var profile in ProfilesOnlineGroup) yield return profile;
                }
            }
        }
        /// <summary>
        /// Starts as LOCAL because that is the enum's zero value; the logout handler also resets it
        /// to LOCAL.
        /// </summary>
        ProfileType _currentLoadProfileType;
        /// <summary>
        /// The type of profile currently selected for load
        /// </summary>
        public ProfileType CurrentLoadProfileType
        {
            get => _currentLoadProfileType;
            set
            {
                // Returns early on an unchanged value, so no notification fires.
                if (_currentLoadProfileType == value) return;
                _currentLoadProfileType = value;
                OnPropertyChanged("CurrentLoadProfileType");
            }
        }
        ProfileType _currentSaveProfileType;
        /// <summary>
        /// The type of profile currently selected for save
        /// </summary>
        public ProfileType CurrentSaveProfileType
        {
            get => _currentSaveProfileType;
            set
            {
                if (_currentSaveProfileType == value) return;
                _currentSaveProfileType = value;
                OnPropertyChanged("CurrentSaveProfileType");
            }
        }
        /// <summary>
        /// The local and online handlers receive this manager; the preset handler is built without
        /// it.
        /// </summary>
        ProfileHandler_Local _profileHandler_Local;
        /// <summary>
        /// Processor for localized mixer profile data
        /// </summary>
        public ProfileHandler_Local ProfileHandler_Local
        {
            get => _profileHandler_Local;
            set
            {
                if (Equals(_profileHandler_Local, value)) return;
                _profileHandler_Local = value;
                OnPropertyChanged("ProfileHandler_Local");
            }
        }
        ProfileHandler_Preset _profileHandler_Preset;
        /// <summary>
        /// Processor for preset mixer profile data
        /// </summary>
        public ProfileHandler_Preset ProfileHandler_Preset
        {
            get => _profileHandler_Preset;
            set
            {
                if (Equals(_profileHandler_Preset, value)) return;
                _profileHandler_Preset = value;
                OnPropertyChanged("ProfileHandler_Preset");
            }
        }
        ProfileHandler_Online _profileHandler_Online;
        /// <summary>
        /// Processor for the mixer profile on the online account server
        /// </summary>
        public ProfileHandler_Online ProfileHandler_Online
        {
            get => _profileHandler_Online;
            set
            {
                if (Equals(_profileHandler_Online, value)) return;
                _profileHandler_Online = value;
                OnPropertyChanged("ProfileHandler_Online");
            }
        }
        /// <summary>
        /// ApplyProfile uses it to check track membership, prepare clones and reach the player
        /// controller.
        /// </summary>
        AudioMixerManager _audioMixerManager;
        /// <summary>
        /// audio mixer manager
        /// </summary>
        public AudioMixerManager audioMixerManager
        {
            get => _audioMixerManager;
            set
            {
                if (Equals(_audioMixerManager, value)) return;
                _audioMixerManager = value;
                OnPropertyChanged("audioMixerManager");
            }
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ProfilesManager"/> class.
        /// </summary>
        public ProfilesManager(AudioMixerManager inAudioMixerManager)
        {
            // Assigned before the handlers are created, so this instance already holds it when
            // they receive it.
            audioMixerManager = inAudioMixerManager;

            ProfileHandler_Local = new ProfileHandler_Local(this);
            ProfileHandler_Preset = new ProfileHandler_Preset();
            ProfileHandler_Online = new ProfileHandler_Online(this);

            // Only preset and local profiles load here, synchronously; online lists wait for
            // LoadOnlineProfilesAsync.
            ProfilesPreset = ProfileHandler_Preset.Load();
            ProfilesLocal = ProfileHandler_Local.Load();

            // Routes the singleton's PropertyChanged events to
            // AnnotationProjectManager_PropertyChanged, which reacts to login state.
            IXVELIO.Events.ExWeakEventManagerHelper.RemoveAndAddHandler<AnnotationProjectManager, PropertyChangedEventArgs>(AnnotationProjectManager.Instance, "PropertyChanged", AnnotationProjectManager_PropertyChanged);
        }

        /// <summary>
        /// Annotation current project manager property changed event's handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void AnnotationProjectManager_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            var apm = AnnotationProjectManager.Instance;
            // Only IsLogin changes matter, and only the change to logged out does anything;
            // logging in neither changes the selections nor starts an online load.
            if (e.PropertyName == "IsLogin")
            {
                if (!apm.IsLogin)
                {
                    //變成未登入時一些行為
                    CurrentLoadProfileType = ProfileType.LOCAL;
                    CurrentSaveProfileType = ProfileType.LOCAL;
                }
            }
        }

        /// <summary>
        /// Read the profile online
        /// </summary>
        public async void LoadOnlineProfilesAsync()
        {
            // The method is async void, so callers cannot await it or observe its exceptions; when
            // logged out it returns without touching either online list.
            if (!AnnotationProjectManager.Instance.IsLogin)
            {
                return;
            }
            var rs = await ProfileHandler_Online.loadTaskProcess.RunActionTaskAsync();
            // On any other status both online lists keep their previous values, which may still be
            // null.
            if (rs.status == TaskResult.Status.Success)
            {
                ProfilesOnline = rs.ProfilesOnline;
                ProfilesOnlineGroup = rs.ProfilesOnlineGroup;
            }
        }

        /// <summary>
        /// 將profile應用到指定的mixing。
        /// </summary>
        /// <param name="mixing"></param>
        /// <param name="profile"></param>
        /// <returns></returns>
        public bool ApplyProfile(MixingTrack? mixing, MixingProfile? profile)
        {
            // Each guard returns false without changes: a null track, a null profile, a profile
            // with no mixing, or a track not found in audioMixerManager.MixingTracks.
            if (mixing == null) return false;
            if (profile == null) return false;
            if (profile.Mixing == null) return false;
            if (audioMixerManager.MixingTracks.IndexOf(mixing) < 0) return false;
            // Playback is disrupted only when the track is already added and its output layout
            // differs from the profile's layout. If the layouts match, or the track is not added,
            // the action runs directly.
            bool isPlaybackDisruptionAction = (mixing.TrackIsAdded && (mixing.OutputLayout != profile.Mixing.OutputLayout));
            bool rs = false;
            // The track object is overwritten in place, so references to it in MixingTracks stay
            // valid. It copies from a clone that PrepareMixing has prepared, not from the
            // profile's own instance. The handler is detached before SetFromOtherMixing, and
            // UpdateMixing runs afterwards.
            void action()
            {
                MixingTrack newMix = profile.Mixing.Clone();
                audioMixerManager.PrepareMixing(newMix);
                audioMixerManager.DetachPropertyChangedHandlerToMixing(mixing);
                mixing.SetFromOtherMixing(newMix);
                audioMixerManager.UpdateMixing(mixing);
                // The result becomes true only if the action has run by the time the wrapper
                // returns; if DoActionMayDisruptPlayback skips or defers it, ApplyProfile returns
                // false.
                rs = true;
            }
            if (isPlaybackDisruptionAction)
            {
                audioMixerManager.axPlayerController.DoActionMayDisruptPlayback(action);
            }
            else
            {
                action();
            }
            return rs;
        }

        /// <summary>
        /// Save as a new profile.
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="overwrite"></param>
        /// <returns></returns>
        public async Task<SaveProfileResult> SaveNewProfileAsync(MixingProfile? profile, bool overwrite = false)
        {
            SaveProfileResult rs;
            // A null profile or a profile with no mixing gives ProfileIsNull, with Success left
            // false.
            if (profile == null || profile.Mixing == null)
            {
                rs = new SaveProfileResult()
                {
                    Error = SaveProfileResult.ErrorType.ProfileIsNull
                };
                return rs;
            }
            // Online and group profiles go to the online task process; every other profile,
            // presets included, goes to the local handler's SaveNewProfile.
            if (profile is MixingProfileOnline || profile is MixingProfileOnlineGroup)
            {
                var param = new ProfileHandler_Online.SaveNewProfileParam()
                {
                    profile = profile,
                    overwrite = overwrite
                };
                // The overwrite flag passes through unchanged; the handler's result is taken from
                // the task result as is.
                var taskRs = await ProfileHandler_Online.saveNewProfileTaskProcess.RunActionTaskAsync(param);
                rs = taskRs.SaveProfileResult;
            }
            else
            {
                rs = ProfileHandler_Local.SaveNewProfile(profile, overwrite);
            }
            return rs;
        }
         
        /// <summary>
        /// Save to a existing profile.
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="mixing"></param>
        /// <returns></returns>
        public async Task<SaveProfileResult> SaveToProfileAsync(MixingProfile? profile, MixingTrack? mixing)
        {
            SaveProfileResult rs;
            // Only the profile is checked here; the target mixing may be null and goes to either
            // handler unchecked.
            if (profile == null || profile.Mixing == null)
            {
                rs = new SaveProfileResult()
                {
                    Error = SaveProfileResult.ErrorType.ProfileIsNull
                };
                return rs;
            }
            if (profile is MixingProfileOnline || profile is MixingProfileOnlineGroup)
            {
                var param = new ProfileHandler_Online.SaveToProfileParam()
                {
                    profile = profile,
                    mixing = mixing
                };
                var taskRs = await ProfileHandler_Online.saveToProfileTaskProcess.RunActionTaskAsync(param);
                rs = taskRs.SaveProfileResult;
            }
            else
            {
                rs = ProfileHandler_Local.SaveToProfile(profile, mixing);
            }
            return rs;
        }


        /// <summary>
        /// remove profiles.
        /// </summary>
        /// <param name="profiles"></param>
        /// <returns></returns>
        public async Task<RemoveProfileResult> RemoveProfiles(IEnumerable<MixingProfile> profiles)
        {
            RemoveProfileResult rs;
            // An empty or null sequence stops here with ProfileIsNull before any counting.
            if (profiles.IsNullOrEmpty())
            {
                rs = new RemoveProfileResult()
                {
                    Error = RemoveProfileResult.ErrorType.ProfileIsNull
                };
                return rs;
            }
            // The sequence is enumerated for Count, again by the loop below, and again by
            // whichever handler receives it, so a lazy sequence is evaluated several times.
            int allProfileCount = profiles.Count();
            int onlineGroupCount = 0;
            int onlineCount = 0;
            int localCount = 0;
            // Groups are tested before plain online profiles, so each item lands in one bucket;
            // null items are counted in none.
            foreach (var profile in profiles)
            {
                if (profile is MixingProfileOnlineGroup)
                {
                    onlineGroupCount++;
                    continue;
                }
                if (profile is MixingProfileOnline)
                {
                    onlineCount++;
                    continue;
                }
                if (profile != null)
                {
                    localCount++;
                }
            }
            // The online path is taken only when every item is a group profile or every item is a
            // plain online profile. Example: 2 online and 1 group (count 3) match neither count,
            // so the whole list goes to the local handler, as does a list of online profiles that
            // contains a null.
            if (onlineGroupCount == allProfileCount || onlineCount == allProfileCount)
            {
                var param = new ProfileHandler_Online.RemoveProfileParam()
                {
                    profiles = profiles
                };
                var taskRs = await ProfileHandler_Online.removeProfileTaskProcess.RunActionTaskAsync(param);
                rs = taskRs.RemoveProfileResult;
            }
            else
            {
                rs = ProfileHandler_Local.RemoveProfiles(profiles);
            }
            return rs;
        }

        /// <summary>
        /// rename a profile.
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="newName"></param>
        /// <returns></returns>
        public async Task<RenameProfileResult> RenameProfile(MixingProfile? profile, string? newName)
        {
            RenameProfileResult rs;
            // The profile is checked before the name, so a null profile with an empty name reports
            // ProfileIsNull.
            if (profile == null || profile.Mixing == null)
            {
                rs = new RenameProfileResult()
                {
                    Error = RenameProfileResult.ErrorType.ProfileIsNull
                };
                return rs;
            }
            // Only an empty or null name is rejected here; other checks on the new name are left
            // to the handlers.
            if (newName.IsNullOrEmpty())
            {
                rs = new RenameProfileResult()
                {
                    Error = RenameProfileResult.ErrorType.EmptyName
                };
                return rs;
            }
            // The new name is sent to the online handler as its description field.
            if (profile is MixingProfileOnline || profile is MixingProfileOnlineGroup)
            {
                var param = new ProfileHandler_Online.RenameProfileParam()
                {
                    profile = profile,
                    description = newName
                };
                var taskRs = await ProfileHandler_Online.renameProfileTaskProcess.RunActionTaskAsync(param);
                rs = taskRs.RenameProfileResult;
            }
            else
            {
                rs = ProfileHandler_Local.RenameProfile(profile, newName);
            }
            return rs;
        }

        /// <summary>
        /// Open the 'Save As Profile' dialog.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="mixing"></param>
        public void OpenSaveAsProfileDialog(Window owner, MixingTrack? mixing)
        {
            // ShowDialog blocks until the window closes; SizeToContent.Manual keeps the fixed 600
            // by 500 size instead of fitting the content.
            var rw = RWindow.WindowWrapper(new CommonControls.Controls.MainPlayer.AudioMixer.Profiles.SaveAsProfile(mixing), owner);
            rw.Title = "Save As Profile";
            rw.Width = 600;
            rw.Height = 500;
            rw.CanMinimize = false;
            rw.SizeToContent = SizeToContent.Manual;
            rw.ShowDialog();
        }

        /// <summary>
        /// Open the 'Load Profile' dialog.
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="mixing"></param>
        public void OpenLoadProfileDialog(Window owner, MixingTrack? mixing)
        {
            // Same modal setup as the save dialog, with a fixed 400 by 300 size.
            var rw = RWindow.WindowWrapper(new CommonControls.Controls.MainPlayer.AudioMixer.Profiles.LoadProfile(mixing), owner);
            rw.Title = "Load Profile";
            rw.Width = 400;
            rw.Height = 300;
            rw.CanMinimize = false;
            rw.SizeToContent = SizeToContent.Manual;
            rw.ShowDialog();
        }

        void HandleRemoveProfileErrorResultErrorPrompt(Window win, string title, RemoveProfileResult rs)
        {
            // ProfileIsNull and any unmapped error keep the generic "Error" text.
            string msg = "Error";
            if (rs.Error == RemoveProfileResult.ErrorType.NotLogin)
            {
                msg = Strings.IrisDatabaseAction_NotLogin;
            }
            else if (rs.Error == RemoveProfileResult.ErrorType.NetworkError)
            {
                msg = Strings.IrisDatabaseAction_NetworkError;
            }
            else if (rs.Error == RemoveProfileResult.ErrorType.NoLoginGroup)
            {
                msg = Strings.IrisDatabaseAction_NotLoginGroup;
            }
            else if (rs.Error == RemoveProfileResult.ErrorType.ProfileNotExist)
            {
                msg = Strings.AudioMixer_Profiles_NotExist;
            }
            // Outside GUI mode the error is not shown at all.
            if (AXPlayerController.Instance().isGUIMode())
            {
                MessageBox.Show(win, msg, title, MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// attemps to remove profile with prompt window.(allows remote delete)
        /// </summary>
        /// <param name="profile"></param>
        /// <param name="owner"></param>
        public void RemoveProfileWithPrompt(MixingProfile profile, Window owner)
        {
            // Wraps the single profile in a one-element array and uses the same confirmation and
            // removal path.
            RemoveProfilesWithPrompt(new[] { profile }, owner);
        }

        /// <summary>
        /// attemps to remove profiles with prompt window.(allows remote delete)
        /// </summary>
        /// <param name="profiles"></param>
        /// <param name="owner"></param>
        public async void RemoveProfilesWithPrompt(IEnumerable<MixingProfile> profiles,Window owner)
        {
            // The title is reused for the error prompt after removal.
            string title = "Remove Profile";
            string msg = "Are you sure to remove this profile ?";
            // In GUI mode the user must confirm, with No as the default; outside GUI mode removal
            // starts without asking.
            if (AXPlayerController.Instance().isGUIMode())
            {
                var msgResult = MessageBox.Show(owner, msg, title, MessageBoxButton.YesNo, MessageBoxImage.Warning, MessageBoxResult.No);
                // Removing before adding keeps at most one subscription per owner, even after
                // repeated calls. It is attached even when the user declines.
                owner.Closed -= RemoveProfiles_WindowOwner_Closed;
                owner.Closed += RemoveProfiles_WindowOwner_Closed;
                if (msgResult != MessageBoxResult.Yes)
                {
                    return;
                }
            }
            else
            {
                owner.Closed -= RemoveProfiles_WindowOwner_Closed;
                owner.Closed += RemoveProfiles_WindowOwner_Closed;
            }
            // The owner window may close while this awaits, possibly on the online task process.
            var deleteProfileRs = await RemoveProfiles(profiles);
            // The closed handler sets this flag, so results that arrive after the owner closes are
            // dropped without a prompt.
            if ((bool)owner.GetValue(AP_Window.IsClosedProperty))
            {
                return;
            }
            // Any result with Success false, including ProfileIsNull from an empty list, goes to
            // the error prompt.
            if (!deleteProfileRs.Success)
            {
                HandleRemoveProfileErrorResultErrorPrompt(owner, title, deleteProfileRs);
            }

        }

        /// <summary>
        /// Remove profiles window owner closed event's handler.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        void RemoveProfiles_WindowOwner_Closed(object? sender, EventArgs e)
        {
            // Events from anything other than a Window are ignored.
            if (sender is not Window win)
            {
                return;
            }
            win.SetValue(AP_Window.IsClosedProperty, true);
        }

        /// <summary>
        /// Result of saving a profile.
        /// </summary>
        public struct SaveProfileResult
        {
            /// <summary>
            /// A default instance has Success false and Error zero, so an unset result reads as
            /// ProfileIsNull.
            /// </summary>
            public bool Success { get; set; }
            public ErrorType Error { get; set; }
            public string ErrorMsg { get; set; }

            /// <summary>
            /// The numeric values differ between the three result structs, so error codes cannot be
            /// compared across them by number.
            /// </summary>
            public enum ErrorType
            {
                ProfileIsNull = 0,
                EmptyName = 1,
                SameNameExists = 2,
                NotLogin = 3,
                NetworkError = 4,
                NoLoginGroup = 5,
                ProfileNotExist = 6,
                NoSelectedGroup = 7,
            }
        }

        /// <summary>
        /// Result of removing profiles.
        /// </summary>
        public struct RemoveProfileResult
        {
            public bool Success { get; set; }
            public ErrorType Error { get; set; }
            public string ErrorMsg { get; set; }

            /// <summary>
            /// The removal result shares only ProfileIsNull's zero value with the others; the rest
            /// are numbered differently.
            /// </summary>
            public enum ErrorType
            {
                ProfileIsNull = 0,
                NotLogin = 1,
                NetworkError = 2,
                NoLoginGroup = 3,
                ProfileNotExist = 4,
            }
        }

        /// <summary>
        /// Result of renaming a profile.
        /// </summary>
        public struct RenameProfileResult
        {
            public bool Success { get; set; }
            public ErrorType Error { get; set; }
            public string ErrorMsg { get; set; }

            /// <summary>
            /// Matches the save result's numbering up to ProfileNotExist, but it has no
            /// NoSelectedGroup.
            /// </summary>
            public enum ErrorType
            {
                ProfileIsNull = 0,
                EmptyName = 1,
                SameNameExists = 2,
                NotLogin = 3,
                NetworkError = 4,
                NoLoginGroup = 5,
                ProfileNotExist = 6,
            }
        }

        /// <summary>
        /// The kind of profile source.
        /// </summary>
        public enum ProfileType
        {
            /// <summary>
            /// LOCAL is zero, so both current type fields start as LOCAL.
            /// </summary>
            LOCAL = 0,
            PRESET = 1,
            ONLINE = 2,
            ONLINE_GROUP = 3,
        }

    }
}
#nullable restore
