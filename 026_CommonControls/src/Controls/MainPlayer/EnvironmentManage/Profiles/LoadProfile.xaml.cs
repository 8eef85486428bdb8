/*
 * A WPF user control lets the user pick an environment profile from one of four sources (local,
 * preset, online, online group) and then apply, delete, rename or export it. Each source has its
 * own bindable selection property. GetSelectedProfile chooses among them by the shared profiles
 * manager's CurrentLoadProfileType. The constructor may switch that type to PRESET, starts loading
 * online profiles and registers the routed command handlers. OK applies the chosen profile through
 * the manager and closes the window only if that succeeds; Cancel just closes it; Delete, Rename
 * and Export act on the profile passed as the command parameter.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.EnvironmentManager;
using CommonControls.Code.MainPlayer.EnvironmentManager.Profiles;
using CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.Data;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.WPF.Commands;
using IXVELIO.WPF.Controls.TextBlockExtended;
using IXVELIO.WPF.Transversing;

namespace CommonControls.Controls.MainPlayer.EnvironmentManage.Profiles
{
    /// <summary>
    /// Logique d'interaction pour LoadProfile.xaml
    /// </summary>
    public partial class LoadProfile : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// One backing field per profile source. GetSelectedProfile reads only the field that
        /// matches the manager's current load type, so the other selections are ignored but kept.
        /// </summary>
        private Code.MainPlayer.EnvironmentManager.Profiles.Data.EnvironmentProfilePreset _selectedProfilePreset;
        private Code.MainPlayer.EnvironmentManager.Profiles.Data.EnvironmentProfile _selectedProfile;
        private Code.MainPlayer.EnvironmentManager.Profiles.Data.EnvironmentProfileOnline _selectedProfileOnline;
        private Code.MainPlayer.EnvironmentManager.Profiles.Data.EnvironmentProfileOnlineGroup _selectedProfileOnlineGroup;

        public Code.MainPlayer.EnvironmentManager.Profiles.Data.EnvironmentProfilePreset SelectedProfilePreset
        {
            get => _selectedProfilePreset;
            set
            {
                // Returning early on an equal value keeps bindings from receiving a
                // PropertyChanged for a selection that did not change. The other three setters
                // follow the same pattern.
                if (Equals(_selectedProfilePreset, value))
                    return;
                _selectedProfilePreset = value;
                OnPropertyChanged();
            }
        }

        public Code.MainPlayer.EnvironmentManager.Profiles.Data.EnvironmentProfile SelectedProfile
        {
            get => _selectedProfile;
            set
            {
                if (Equals(_selectedProfile, value))
                    return;
                _selectedProfile = value;
                OnPropertyChanged();
            }
        }

        public Code.MainPlayer.EnvironmentManager.Profiles.Data.EnvironmentProfileOnline SelectedProfileOnline
        {
            get => _selectedProfileOnline;
            set
            {
                if (Equals(_selectedProfileOnline, value))
                    return;
                _selectedProfileOnline = value;
                OnPropertyChanged();
            }
        }

        public Code.MainPlayer.EnvironmentManager.Profiles.Data.EnvironmentProfileOnlineGroup SelectedProfileOnlineGroup
        {
            get => _selectedProfileOnlineGroup;
            set
            {
                if (Equals(_selectedProfileOnlineGroup, value))
                    return;
                _selectedProfileOnlineGroup = value;
                OnPropertyChanged();
            }
        }

        public LoadProfile()
        {
            var profilesManager = Singleton<EnvironmentManager>.Instance.profilesManager;

            // With no local profiles, the dialog opens on the preset source instead of an empty
            // local list. This changes the shared manager's state, not just this control's.
            if (profilesManager.ProfilesLocal.IsNullOrEmpty())
                profilesManager.CurrentLoadProfileType = ProfilesManager.ProfileType.PRESET;

            // The constructor does not wait on this call, so online lists may fill in after the
            // control is shown.
            profilesManager.LoadOnlineProfilesAsync();

            // Commands raised from elements inside this control route up to it and are handled by
            // these bindings. Cancel, Delete, Rename and Export always report CanExecute true;
            // only OK depends on the current selection.
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, Cancel_Executed, Cancel_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Delete, Delete_Executed, Delete_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Rename, Rename_Executed, Rename_CanExecute));

            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Export, Export_Executed, Export_CanExecute));

            InitializeComponent();
        }
        
        private void Cancel_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.CloseWindow();
        }

        /// <summary>
        /// Maps the current load type to its selection property. For example, with ONLINE it
        /// returns SelectedProfileOnline even if SelectedProfile is set. It returns null when that
        /// selection is null or when the type matches none of the four branches.
        /// </summary>
        private EnvironmentProfile GetSelectedProfile()
        {
            var profilesManager = Singleton<EnvironmentManager>.Instance.profilesManager;
            EnvironmentProfile selectedProfile = null;
            if (profilesManager.CurrentLoadProfileType == ProfilesManager.ProfileType.LOCAL)
            {
                selectedProfile = SelectedProfile;
            }
            else if (profilesManager.CurrentLoadProfileType == ProfilesManager.ProfileType.PRESET)
            {
                selectedProfile = SelectedProfilePreset;
            }
            else if (profilesManager.CurrentLoadProfileType == CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.ProfilesManager.ProfileType.ONLINE)
            {
                selectedProfile = SelectedProfileOnline;
            }
            else if (profilesManager.CurrentLoadProfileType == CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.ProfilesManager.ProfileType.ONLINE_GROUP)
            {
                selectedProfile = SelectedProfileOnlineGroup;
            }
            return selectedProfile;
        }

        /// <summary>
        /// OK stays disabled until the selection for the active source is non-null. WPF re-queries
        /// this as the UI state changes.
        /// </summary>
        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            EnvironmentProfile selectedProfile = GetSelectedProfile();
            e.CanExecute = selectedProfile != null;
        }

        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var parentWindow = Window.GetWindow(this);
            var profilesManager = Singleton<EnvironmentManager>.Instance.profilesManager;

            var selectedProfile = GetSelectedProfile();

            // The null check is repeated because Executed can be invoked without CanExecute being
            // consulted first.
            if (selectedProfile == null)
                return;

            // If ApplyProfile returns false, the window stays open so the user can pick another
            // profile or cancel.
            if (profilesManager.ApplyProfile(selectedProfile))
                this.CloseWindow();
        }

        private void Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A parameter that is not an EnvironmentProfile is silently ignored. Any confirmation
            // is left to the manager, which is given this control's window as the parent.
            var profile = e.Parameter as EnvironmentProfile;
            if (profile == null)
                return;
            Singleton<EnvironmentManager>.Instance.profilesManager.RemoveProfileWithPrompt(profile, Window.GetWindow(this));
        }

        private void Rename_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void Rename_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter must be an object array holding the profile at index 0 and the ListBox
            // that shows it at index 1. Any mismatch ends the command without an error.
            var parameters = e.Parameter as object[];

            if (parameters.IsNullOrEmpty() || parameters.Length < 2)
                return;

            var profile = parameters[0] as CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.Data.EnvironmentProfile;
            if (profile == null)
                return;

            var listbox = parameters[1] as ListBox;
            if (listbox == null)
                return;

            // ContainerFromItem returns null when no container has been generated for the item,
            // for example when it is scrolled out of a virtualized list. In that case nothing is
            // edited.
            var container = listbox.ItemContainerGenerator.ContainerFromItem(profile);
            if (container == null)
                return;

            // The first TextBlockExtended found in the item's visual tree is put into edit mode,
            // so the item template is expected to contain one.
            var textblock = container.FindVisualChild<TextBlockExtended>();
            if (textblock == null)
                return;

            textblock.StartEdit();
        }

        private void Export_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void Export_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var profile = e.Parameter as CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.Data.EnvironmentProfile;
            if (profile == null)
                return;
            // Export passes only the profile; the second argument is left null.
            Singleton<EnvironmentManager>.Instance.profilesManager.ExportProfile(profile, null);
        }

        private void RemoveProfile(EnvironmentProfile profile)
        {
            // A single profile is wrapped as a sequence so that it shares the multi-profile
            // removal path.
            RemoveProfiles(profile.ToEnumerable());
        }

        private async void RemoveProfiles(IEnumerable<EnvironmentProfile> profiles)
        {
            var profilesManager = Singleton<EnvironmentManager>.Instance.profilesManager;
            var parentWindow = Window.GetWindow(this);

            string caption = "Remove Profile";
            string message = "Are you sure to remove this profile ?";

            // The confirmation is shown only in GUI mode, with No as the default button. Outside
            // GUI mode the profiles are removed without asking.
            if(AXPlayerController.Instance().isGUIMode() && MessageBox.Show(parentWindow, message, caption, MessageBoxButton.YesNo, MessageBoxImage.Exclamation, MessageBoxResult.No) !=
                (MessageBoxResult.Yes))
                return;

            await profilesManager.RemoveProfiles(profiles);
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName supplies the calling property's name, which is why the setters call
        /// this with no argument.
        /// </summary>
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
