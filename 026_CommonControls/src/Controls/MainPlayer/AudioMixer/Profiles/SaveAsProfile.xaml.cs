/*
 * A dialog body that saves the current MixingTrack as a profile. In SaveAs mode it creates a new
 * profile. In SaveToProfile mode it writes into an existing profile the user selected. Whether the
 * target is local, online or online-group comes from the profile manager's CurrentSaveProfileType.
 * The constructor starts loading online profiles, creates empty target profiles, builds the group
 * selection list and binds the OK, Cancel, Delete and Rename commands. OK_Executed awaits the
 * manager's save calls, offers to overwrite on a name clash and shows the errors. The window's
 * Closed handler sets a flag that stops OK_Executed after an await and cancels the online loading.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.ComponentModel;
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using CommonControls.Code.MainPlayer.AudioMixerManager.Profiles.Data;
using IXVELIO.WPF.Commands;
using IXVELIO.WPF.AttachedProperty;
using CommonControls.Code.MainPlayer.AudioMixerManager;
using CommonControls.Code.MainPlayer.AudioMixerManager.Profiles;
using IXVELIO.ProgramPattern;
using IXVELIO.DataTypeHandle;
using static CommonControls.Code.MainPlayer.AudioMixerManager.Profiles.ProfilesManager;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.AudioMixerManager.Profiles.ProfilesManager.SaveProfileResult;
using IXVELIO.WPF.Controls.TextBlockExtended;
using IXVELIO.WPF.Transversing;
using static CommonControls.Controls.MainPlayer.AnnotationProject.SelectFromLoginGroupsHelper;
using CommonControls.Controls.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.resources;

namespace CommonControls.Controls.MainPlayer.AudioMixer.Profiles
{
    /// <summary>
    /// Interaction logic for SaveAsProfile.xaml
    /// </summary>
    public partial class SaveAsProfile : UserControl, INotifyPropertyChanged
    {
        #region Properties
        // SaveMode
        private SaveMode mSaveMode;
        /// <summary>
        /// Chooses the OK branch. SaveAs builds a new profile from SaveProfile, SaveProfileOnline
        /// or SaveProfileOnlineGroup. SaveToProfile writes into the profile that
        /// GetCurrentSelectedSaveToProfile returns.
        /// </summary>
        public SaveMode SaveMode
        {
            get { return mSaveMode; }
            set
            {
                if (mSaveMode == value)
                    return;

                mSaveMode = value;
                OnPropertyChanged("SaveMode");
            }
        }

        // SaveProfile
        private MixingProfile mSaveProfile;
        /// <summary>
        /// There is one new-profile target per ProfileType, each created empty in the constructor.
        /// OK_Executed uses only the one matching CurrentSaveProfileType.
        /// </summary>
        public MixingProfile SaveProfile
        {
            get { return mSaveProfile; }
            set
            {
                if (object.Equals(mSaveProfile, value))
                    return;

                mSaveProfile = value;
                OnPropertyChanged("SaveProfile");
            }
        }

        private MixingProfileOnline mSaveProfileOnline;
        public MixingProfileOnline SaveProfileOnline
        {
            get { return mSaveProfileOnline; }
            set
            {
                if (object.Equals(mSaveProfileOnline, value))
                    return;

                mSaveProfileOnline = value;
                OnPropertyChanged("SaveProfileOnline");
            }
        }

        /// <summary>
        /// Its backing field mSaveProfileOnlineGroup is declared further down, next to mMixing.
        /// </summary>
        public MixingProfileOnlineGroup SaveProfileOnlineGroup
        {
            get { return mSaveProfileOnlineGroup; }
            set
            {
                if (object.Equals(mSaveProfileOnlineGroup, value))
                    return;

                mSaveProfileOnlineGroup = value;
                OnPropertyChanged("SaveProfileOnlineGroup");
            }
        }

        // SelectedProfile
        private MixingProfile mSelectedProfile;
        /// <summary>
        /// These are the existing profiles chosen for SaveToProfile, one field per ProfileType.
        /// They are read through GetCurrentSelectedSaveToProfile.
        /// </summary>
        private MixingProfileOnline mSelectedProfileOnline;
        private MixingProfileOnlineGroup mSelectedProfileOnlineGroup;

        public MixingProfile SelectedProfile
        {
            get { return this.mSelectedProfile; }
            set
            {
                if (object.Equals(this.mSelectedProfile, value))
                    return;

                this.mSelectedProfile = value;
                OnPropertyChanged("SelectedProfile");
            }
        }

        public MixingProfileOnline SelectedProfileOnline
        {
            get { return this.mSelectedProfileOnline; }
            set
            {
                if (object.Equals(this.mSelectedProfileOnline, value))
                    return;

                this.mSelectedProfileOnline = value;
                OnPropertyChanged("SelectedProfileOnline");
            }
        }

        public MixingProfileOnlineGroup SelectedProfileOnlineGroup
        {
            get { return this.mSelectedProfileOnlineGroup; }
            set
            {
                if (object.Equals(this.mSelectedProfileOnlineGroup, value))
                    return;

                this.mSelectedProfileOnlineGroup = value;
                OnPropertyChanged("SelectedProfileOnlineGroup");
            }
        }

        private MixingTrack mMixing;
        private List<GroupSelection> _groups;
        MixingProfileOnlineGroup mSaveProfileOnlineGroup;

        /// <summary>
        /// This is the track passed to the constructor. SaveAs attaches a clone of it to the new
        /// profile. SaveToProfile passes the track itself to the manager.
        /// </summary>
        private MixingTrack Mixing
        {
            get { return mMixing; }
            set
            {
                if (object.Equals(mMixing, value))
                    return;

                mMixing = value;
                OnPropertyChanged("Mixing");
            }
        }

        public List<GroupSelection> groups
        {
            get => _groups;
            set
            {
                if (object.Equals(_groups, value))
                    return;

                _groups = value;
                // selectedGroups is computed from groups, so replacing the list must also notify
                // its readers.
                this.OnPropertyChanged("selectedGroups");
                this.OnPropertyChanged("groups");
            }
        }

        /// <summary>
        /// Builds a new filtered list on every read. For example, groups A (checked) and B
        /// (unchecked) give [A]. Toggling isSelected on an item raises nothing here, so OK_Executed
        /// reads this at save time.
        /// </summary>
        public List<GroupSelection> selectedGroups
        {
            get
            {
                if (!groups.IsNullOrEmpty())
                {
                    return groups.Where(g => g.isSelected).ToList();
                }
                // Returns null rather than an empty list when there are no groups. OK_Executed
                // turns that null into an empty list with ??.
                return null;
            }
        }

        #endregion // #Properties

        #region PropertyChanged
        /// <summary>
        /// Multicast event for property change notifications.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Called when a property is changed
        /// </summary>
        /// <param name="propertyName">The property that has a new value.</param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion // #PropertyChanged

        #region Constructor
        public SaveAsProfile(MixingTrack inMixing)
        {
            Mixing = inMixing;

            AudioMixerManager audioMixerMgr = Singleton<AudioMixerManager>.Instance;
            // This call is not awaited, so the dialog opens while online profiles are still
            // loading. Online selections count as unavailable while loadTaskProcess.isRunning, and
            // Win_Closed cancels this load.
            audioMixerMgr.profilesManager.LoadOnlineProfilesAsync();

            SaveProfile = new MixingProfile();
            SaveProfileOnline = new MixingProfileOnline();
            var saveProfileOnlineGroup = new MixingProfileOnlineGroup();

            var annotationProjectManager = Singleton<AnnotationProjectManager>.Instance;
            // With no logged-in user, ?. yields null and ?? turns it into false, so Groups stays
            // unset. Groups is filled only when the user has at least one group ID.
            if (!annotationProjectManager.loggedInUser?.GroupIDs.IsNullOrEmpty() ?? false)
            {
                saveProfileOnlineGroup.Groups = annotationProjectManager.loggedInUser?.getGroupData();
            }
            SaveProfileOnlineGroup = saveProfileOnlineGroup;

            // These bindings catch the routed commands raised by buttons inside this control and
            // route them to the handlers below.
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, Cancel_Executed, Cancel_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Delete, Delete_Executed, Delete_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Rename, Rename_Executed, Rename_CanExecute));
            Loaded += SaveAsProfile_Loaded;

            Loaded += SaveAsProfile_Loaded;
            // The list is built before InitializeComponent so the XAML bindings find it at load
            // time.
            groups = PrepareGroupsSelectionList(annotationProjectManager.loggedInUser);
            InitializeComponent();
        }
        #endregion // #Constructor

        #region Event Handler
        /// <summary>
        /// Occurs when the <see cref="FrameworkElement"/> has been constructed
        /// and added to the object tree.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SaveAsProfile_Loaded(object sender, RoutedEventArgs e)
        {
            /*
             * Only the parent Window can get the closed event only.
             */
            Window parentWin = Window.GetWindow(this);
            // Window.GetWindow returns null until the control is hosted in a window. In that case
            // no Closed handler is attached.
            if (parentWin == null) return;
            // Removing the handler before adding it keeps Win_Closed attached only once, even if
            // Loaded fires more than once.
            parentWin.Closed -= Win_Closed;
            parentWin.Closed += Win_Closed;
        }

        /// <summary>
        /// Marks the window closed through the IsClosed attached property. OK_Executed checks that
        /// flag after each await so it stops once the dialog is gone.
        /// </summary>
        private void Win_Closed(object sender, EventArgs e)
        {
            Window win = sender as Window;
            if (win != null)
            {
                win.SetValue(AP_Window.IsClosedProperty, true);
            }
            // Stops the online profile load started in the constructor. The save tasks are
            // cancelled separately by Cancel_Executed.
            Singleton<AudioMixerManager>.Instance.profilesManager.ProfileHandler_Online.loadTaskProcess.Cancel();
        }
        #endregion // Event Handler

        #region Handle Command
        private void Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// The command parameter must be a MixingProfile, and anything else is ignored. The manager
        /// handles the confirmation prompt and uses this control's window as the owner.
        /// </summary>
        private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            MixingProfile profileToDel = e.Parameter as MixingProfile;
            if (profileToDel == null) return;

            AudioMixerManager audioMixerMgr = Singleton<AudioMixerManager>.Instance;
            audioMixerMgr.profilesManager.RemoveProfileWithPrompt(profileToDel, Window.GetWindow(this));
        }

        private void Rename_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Expects the parameter to be an object array holding the profile and the ListBox that
        /// shows it. It finds that item's container, then the TextBlockExtended inside it, and
        /// switches that text block into edit mode.
        /// </summary>
        private void Rename_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Object[] args = e.Parameter as Object[];
            if (args.IsNullOrEmpty() || args.Length < 2) return;

            MixingProfile profileToRename = args[0] as MixingProfile;
            if (profileToRename == null) return;

            ListBox lb = args[1] as ListBox;
            if (lb == null) return;

            var container = lb.ItemContainerGenerator.ContainerFromItem(profileToRename);
            // ContainerFromItem returns null for an item whose container has not been generated,
            // such as one scrolled out of a virtualized list. In that case the rename silently
            // does nothing.
            if (container == null) return;

            var tbe = container.FindVisualChild<TextBlockExtended>();
            if (tbe == null) return;

            tbe.StartEdit();
            return;
        }

        private void Cancel_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ProfilesManager profileMgr = Singleton<AudioMixerManager>.Instance.profilesManager;

            // Both pending online save tasks are cancelled before the window closes. The load task
            // is cancelled later by Win_Closed.
            profileMgr.ProfileHandler_Online.saveToProfileTaskProcess.Cancel();
            profileMgr.ProfileHandler_Online.saveNewProfileTaskProcess.Cancel();
            this.CloseWindow();
        }

        /// <summary>
        /// Gets the selected profile which the user want to apply to.
        /// </summary>
        /// <returns></returns>
        private MixingProfile GetCurrentSelectedSaveToProfile()
        {
            // Returns the selection matching CurrentSaveProfileType. For either online type it
            // returns null while the online load is still running, and it returns null for any
            // other type. A null result keeps OK disabled in SaveToProfile mode.
            ProfilesManager profileMgr = Singleton<AudioMixerManager>.Instance.profilesManager;

            MixingProfile selectedProfile = null;
            if (profileMgr.CurrentSaveProfileType == ProfileType.LOCAL)
            {
                selectedProfile = this.SelectedProfile;
            }
            else if (profileMgr.CurrentSaveProfileType == ProfileType.ONLINE && !profileMgr.ProfileHandler_Online.loadTaskProcess.isRunning)
            {
                selectedProfile = this.SelectedProfileOnline;
            }
            else if (profileMgr.CurrentSaveProfileType == ProfileType.ONLINE_GROUP && !profileMgr.ProfileHandler_Online.loadTaskProcess.isRunning)
            {
                selectedProfile = this.SelectedProfileOnlineGroup;
            }

            return selectedProfile;
        }

        /// <summary>
        /// SaveAs is always allowed, and the manager's result reports problems such as an empty
        /// name. SaveToProfile needs an existing selected profile.
        /// </summary>
        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            bool canExecute = true;
            if (SaveMode == SaveMode.SaveToProfile)
            {
                /* We can only save mixing to an exist profile */
                if (GetCurrentSelectedSaveToProfile() == null)
                {
                    canExecute = false;
                }
            }
            e.CanExecute = canExecute;
        }

        /// <summary>
        /// Maps each known ErrorType to a message, and any other error keeps the generic text
        /// "Error". The box is shown only in GUI mode, so otherwise a failed save closes nothing
        /// and reports nothing here.
        /// </summary>
        private void HandleSaveProfileErrorResult(Window win, String title, SaveProfileResult rs)
        {
            String msg = "Error";
            if (rs.Error == SaveProfileResult.ErrorType.EmptyName)
            {
                msg = "Please enter the profile name.";
            }
            else if (rs.Error == SaveProfileResult.ErrorType.NotLogin)
            {
                msg = Strings.IrisDatabaseAction_NotLogin;
            }
            else if (rs.Error == SaveProfileResult.ErrorType.NetworkError)
            {
                msg = Strings.IrisDatabaseAction_NetworkError;
            }
            else if (rs.Error == SaveProfileResult.ErrorType.NoLoginGroup)
            {
                msg = Strings.IrisDatabaseAction_NotLoginGroup;
            }
            else if (rs.Error == SaveProfileResult.ErrorType.NoSelectedGroup)
            {
                msg = Strings.AudioMixer_Profiles_NoSelectedGroup;
            }
            else if (rs.Error == SaveProfileResult.ErrorType.ProfileNotExist)
            {
                msg = Strings.AudioMixer_Profiles_NotExist;
            }

            if (AXPlayerController.Instance().isGUIMode())
            {
                MessageBox.Show(win, msg, title, MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK);
            }
        }

        private async void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AudioMixerManager audioMixerMgr = Singleton<AudioMixerManager>.Instance;
            ProfilesManager profileMgr = audioMixerMgr.profilesManager;
            Window win = Window.GetWindow(this);
            string title = "Save Profile";

            // The SaveAs branch creates a new profile. It may retry once with overwrite after the
            // user confirms.
            if (this.SaveMode == SaveMode.SaveAs)
            {
                /*
                 * Save As...
                 */
                MixingProfile profileToSave;
                if (profileMgr.CurrentSaveProfileType == ProfileType.LOCAL)
                {
                    profileToSave = SaveProfile;
                }
                else if (profileMgr.CurrentSaveProfileType == ProfileType.ONLINE)
                {
                    profileToSave = SaveProfileOnline;
                }
                else if (profileMgr.CurrentSaveProfileType == ProfileType.ONLINE_GROUP)
                {
                    // When the user has no groups, or none are checked, an empty list is passed
                    // and the manager can report the error.
                    SaveProfileOnlineGroup.Groups = (selectedGroups ?? new List<GroupSelection>()).Select(g => g.group).ToList();
                    // The checked groups are copied in at save time, replacing the groups the
                    // constructor filled in.
                    profileToSave = SaveProfileOnlineGroup;
                }
                else
                {
                    return;
                }

                if (profileToSave == null) return;

                /* Remove all space/blank */
                if (profileToSave.Name != null) profileToSave.Name = profileToSave.Name.Trim();
                // A clone is attached only when the profile has no mixing yet. A second OK press
                // on the same dialog reuses the clone made on the first press.
                if (profileToSave.Mixing == null) profileToSave.Mixing = Mixing.Clone();

                // The first attempt never overwrites. bOverride turns true only after the user
                // answers Yes to the same-name prompt.
                bool bOverride = false;
                SaveProfileResult rs = default;

                // Each pass awaits one save. The only path that loops again is Yes to overwrite.
                // For example, SameNameExists followed by Yes calls SaveNewProfileAsync again with
                // true, and Success then closes the window.
                while (true)
                {
                    rs = await profileMgr.SaveNewProfileAsync(profileToSave, bOverride);
                    // The user may close the window while the save is awaited. Win_Closed has then
                    // set IsClosed, so the result is dropped without any prompt or CloseWindow
                    // call.
                    if (win != null && (bool)win.GetValue(AP_Window.IsClosedProperty))
                    {
                        /*
                         * The windows is closed, means that we don't need to proceed anymore.
                         */
                        break;
                    }

                    if (rs.Success)
                    {
                        this.CloseWindow();
                        break;
                    }

                    if (rs.Error == SaveProfileResult.ErrorType.SameNameExists)
                    {
                        // Outside GUI mode no prompt is shown, so a name clash ends the loop
                        // without overwriting and without a message.
                        if (AXPlayerController.Instance().isGUIMode())
                        {
                            var resultBox = MessageBox.Show(win, "Profile with same name exist, Do you want to overwrite it?", title, MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No);
                            if (resultBox == MessageBoxResult.Yes)
                            {
                                bOverride = true;
                                continue;
                            }
                        }
                        break;
                    }

                    HandleSaveProfileErrorResult(win, title, rs);
                    break;
                }
            }
            else if (SaveMode == SaveMode.SaveToProfile)
            {
                // The SaveToProfile branch. It checks the selection again because the load state
                // may have changed since CanExecute ran.
                var profileToSave = GetCurrentSelectedSaveToProfile();
                if (profileToSave == null)
                {
                    return;
                }

                // Unlike SaveAs, this passes the track itself rather than a clone.
                SaveProfileResult rs = await profileMgr.SaveToProfileAsync(profileToSave, Mixing);
                // As in SaveAs, results that arrive after the dialog closed are ignored.
                if (win != null && (bool)win.GetValue(AP_Window.IsClosedProperty))
                {
                    /*
                     * The windows is closed, means that we don't need to proceed anymore.
                     */
                    return;
                }
                if (!rs.Success)
                {
                    HandleSaveProfileErrorResult(win, title, rs);
                }
                else
                {
                    this.CloseWindow();
                }
            }


        }

        #endregion // Handle Command
    }
}
