/*
 * Handles the routed commands of the audio mixer's track list and hands each one to the mixer
 * manager, the player controller or the profiles manager, keeping the list's selection and
 * in-place editing in step. The constructor binds all six commands before the XAML is loaded.
 * Adding selects the new track, removing selects the track just before the first removed one, and
 * renaming puts the track's name block into edit mode. The Common resource dictionary supplies the
 * profile-rename validation callback, which starts an asynchronous rename and later reverts or
 * commits the edited text depending on the result.
 */
using CommonControls.Code.MainPlayer.AudioMixerManager;
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using CommonControls.Code.MainPlayer.AudioMixerManager.Profiles;
using CommonControls.Code.MainPlayer.AudioMixerManager.Profiles.Data;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.resources;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF.AttachedProperty;
using IXVELIO.WPF.Commands;
using IXVELIO.WPF.Controls.TextBlockExtended;
using IXVELIO.WPF.Transversing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;


namespace CommonControls.Controls.MainPlayer.AudioMixer
{
    #region Class : AudioMixer
    public partial class AudioMixer : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        #region Events
        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
        #endregion


        #region Attributes
        #endregion


        #region Constructors
        public AudioMixer()
        {
            // Bindings are added before InitializeComponent so they are already in place when the
            // XAML content loads; routed commands raised inside the control bubble up to these
            // handlers.
            CommandBindings.Add(new CommandBinding(Commands.ToggleMixingActive, ToggleMixingActive_Executed, ToggleMixingActive_CanExecute));
            CommandBindings.Add(new CommandBinding(ListRoutedUICommands.Add, Add_Executed, Add_CanExecute));
            CommandBindings.Add(new CommandBinding(ListRoutedUICommands.Remove, Remove_Executed, Remove_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Rename, Rename_Executed, Rename_CanExecute));
            CommandBindings.Add(new CommandBinding(Commands.SaveAsProfile, SaveAsProfile_Executed, SaveAsProfile_CanExecute));
            CommandBindings.Add(new CommandBinding(Commands.ApplyProfile, ApplyProfile_Executed, ApplyProfile_CanExecute));
            InitializeComponent();
        }
        #endregion


        #region Methods : Commands
        #region ToggleMixingActive_CanExecute / ToggleMixingActive_Executed
        void ToggleMixingActive_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        /// <summary>
        /// The command is always enabled; whatever the parameter is, the `as` cast turns anything
        /// that is not a MixingTrack into null, and that value is passed on unchanged.
        /// </summary>
        void ToggleMixingActive_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var trackItem = e.Parameter as MixingTrack;
            AXPlayerController.Instance().ToggleAudioMixerMixingActive(trackItem);
        }
        #endregion
        #region Add_CanExecute / Add_Executed
        void Add_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var amm = AudioMixerManager.Instance;

            // Enablement is decided entirely by the manager and is re-queried by WPF, so the Add
            // button follows its state without extra code here.
            e.CanExecute = amm.CanAddMixedTrack();
        }
        void Add_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var amm = AudioMixerManager.Instance;
            // A null result ends the command with the selection untouched; otherwise the new track
            // becomes the selected list item.
            var newMixingTrack = amm.OpenAddNewMixingDialog();
            if (newMixingTrack == null) { return; }

            LB_MixingTracks.SelectedItem = newMixingTrack;
        }
        #endregion
        #region Remove_CanExecute / Remove_Executed
        void Remove_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = ListBoxExtensions.HasSelectedItems(LB_MixingTracks);
        }
        void Remove_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var amm = AudioMixerManager.Instance;
            // OfType drops any entry that is not a MixingTrack; the query is lazy, so Count and
            // Min each re-read the current selection.
            var removeMixingTracks = LB_MixingTracks.SelectedItems.OfType<MixingTrack>();
            if (removeMixingTracks.Count() <= 0) { return; }
            // The lowest position is taken before removal, while the selected tracks still sit in
            // MixingTracks.
            var previousTrackIndex = removeMixingTracks.Min(m => amm.MixingTracks.IndexOf(m));

            // If the manager reports failure the selection is left as it was.
            if (!amm.RemoveMixings(removeMixingTracks))
            { return; }

            // Selects the item just above the first removed one, e.g. removing positions 2 and 4
            // gives Min 2 and selects index 1; removing position 0 gives -1, which is clamped to
            // 0.
            previousTrackIndex--;
            if (previousTrackIndex < 0)
            { previousTrackIndex = 0; }
            LB_MixingTracks.SelectedIndex = previousTrackIndex;
        }
        #endregion
        #region Rename_CanExecute / Rename_Executed
        void Rename_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        void Rename_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var track = e.Parameter as MixingTrack;
            if (track == null) { return; }

            // ContainerFromItem returns null when no container has been generated for the item,
            // for example when it is virtualized out of view, so the rename silently does nothing
            // then.
            var listBoxItem = LB_MixingTracks.ItemContainerGenerator.ContainerFromItem(track) as ListBoxItem;
            if (listBoxItem == null) { return; }

            // The name editor is located by its element name, compared case-insensitively, inside
            // the item's visual tree.
            var tbe = UIElementExtension.FindVisualChild<TextBlockExtended>(listBoxItem, c => string.Equals(c.Name, "TBE_Name", StringComparison.OrdinalIgnoreCase));
            if (tbe == null) { return; }
            tbe.IsInEdit = true;
        }
        #endregion
        #region SaveAsProfile_CanExecute / SaveAsProfile_Executed
        void SaveAsProfile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        void SaveAsProfile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var track = e.Parameter as MixingTrack;
            if (track == null) { return; }

            // The nearest parent window is passed as the owner of the profile dialog.
            var window = UIElementExtension.FindParent<Window>(this);
            AudioMixerManager.Instance.profilesManager.OpenSaveAsProfileDialog(window, track);
        }
        #endregion
        #region ApplyProfile_CanExecute / ApplyProfile_Executed
        void ApplyProfile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        void ApplyProfile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var track = e.Parameter as MixingTrack;
            if (track == null) { return; }

            var window = UIElementExtension.FindParent<Window>(this);
            AudioMixerManager.Instance.profilesManager.OpenLoadProfileDialog(window, track);
        }
        #endregion
        #endregion


        #region Class : Commands
        public class Commands
        {
            #region Commands
            public static readonly RoutedUICommand ToggleMixingActive = new RoutedUICommand("ToggleMixingActive", "ToggleMixingActive", typeof(Commands));
            public static readonly RoutedUICommand SaveAsProfile = new RoutedUICommand("SaveAsProfile", "SaveAsProfile", typeof(Commands));
            public static readonly RoutedUICommand ApplyProfile = new RoutedUICommand("ApplyProfile", "ApplyProfile", typeof(Commands));
            #endregion
        }
        #endregion
    }
    #endregion


    #region Class : Common
    public partial class Common : ResourceDictionary
    {
        #region Methods : Static
        /// <summary>
        /// Removing the handler before adding it keeps exactly one Closed subscription per window
        /// however many renames are started.
        /// </summary>
        static async void RenameProfile(MixingProfile profile, string newName, TextBlockExtended tbe, Window owner)
        {
            owner.Closed -= RenameProfiles_WindowOwner_Closed;
            owner.Closed += RenameProfiles_WindowOwner_Closed;
            var result = await AudioMixerManager.Instance.profilesManager.RenameProfile(profile, newName);
            // The binding is fetched up front so the result can either refresh the displayed text
            // from the source (failure) or push the edited text into the source (success).
            var binding = tbe.GetBindingExpression(TextBlockExtended.TextProperty);
            if (!result.Success)
            {
                var title = "Rename Profile";
                var message = "Error";
                // Each known error type picks its own message; any other error keeps the generic
                // text.
                if (result.Error == ProfilesManager.RenameProfileResult.ErrorType.SameNameExists)
                { message = "Profile with same name exists"; }
                else if (result.Error == ProfilesManager.RenameProfileResult.ErrorType.NotLogin)
                { message = Strings.IrisDatabaseAction_NotLogin; }
                else if (result.Error == ProfilesManager.RenameProfileResult.ErrorType.NetworkError)
                { message = Strings.IrisDatabaseAction_NetworkError; }
                else if (result.Error == ProfilesManager.RenameProfileResult.ErrorType.NoLoginGroup)
                { message = Strings.IrisDatabaseAction_NotLoginGroup; }
                else if (result.Error == ProfilesManager.RenameProfileResult.ErrorType.ProfileNotExist)
                { message = Strings.AudioMixer_Profiles_NotExist; }

                await Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // 오류 발생시 값이 갱신된 후 블럭이 원상복귀 되어야 하기 때문
                    binding.UpdateTarget();

                    // The flag is set by RenameProfiles_WindowOwner_Closed, so no message box is
                    // shown owned by a window that closed while the rename was awaited.
                    if ((bool)owner.GetValue(AP_Window.IsClosedProperty))
                    { return; }
                    if (AXPlayerController.Instance().isGUIMode())
                    { MessageBox.Show(owner, message, title, MessageBoxButton.OK, MessageBoxImage.Error); }
                }));
            }
            else
            {
                // On success the edited text is written back through the binding to the profile's
                // source.
                binding.UpdateSource();
            }
        }
        /// <summary>
        /// Marks the window with an attached flag that the pending rename reads after its await.
        /// </summary>
        static void RenameProfiles_WindowOwner_Closed(object sender, EventArgs e)
        {
            var window = sender as Window;
            if (window == null) { return; }
            window.SetValue(AP_Window.IsClosedProperty, true);
        }

        /// <summary>
        /// Returns false to reject the edit, e.g. when Tag holds no MixingProfile, the trimmed text
        /// is empty, or it equals the current name ordinally; "  Bass  " is trimmed to "Bass", and
        /// "bass" versus "Bass" still counts as a change. Returns true as soon as the rename is
        /// started; the real outcome is applied later through the binding.
        /// </summary>
        private static bool _ProfileRename_ValueUpdateValidateCallback(TextBlockExtended sender, FrameworkElement editControl, BindingExpression binding, string value)
        {
            var profile = sender.Tag as MixingProfile;
            if (profile == null) { return false; }

            if (value != null)
            {
                value = value.Trim();
            }
            if (value.IsNullOrEmpty())
            { return false; }
            if (string.Equals(value, profile.Name, StringComparison.Ordinal))
            { return false; }

            var owner = Window.GetWindow(sender);
            RenameProfile(profile, value, sender, owner);

            return true;
        }
        /// <summary>
        /// Exposes the private method as a delegate of the handler type TextBlockExtended expects.
        /// </summary>
        public static TextBlockExtended.ValueUpdateValidateCallbackHandler ProfileRename_ValueUpdateValidateCallback
        {
            get
            {
                return _ProfileRename_ValueUpdateValidateCallback;
            }
        }
        #endregion
    }
    #endregion
}
