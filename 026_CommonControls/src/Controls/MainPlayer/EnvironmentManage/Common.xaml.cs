/*
 * Supports inline renaming of environment profiles in a TextBlockExtended. The validate callback
 * checks the trimmed text, starts the asynchronous rename without awaiting it and returns true at
 * once. When the rename finishes, a success writes the text to the binding source. A failure
 * restores the displayed text from the source and shows an error dialog only in GUI mode. The
 * dialog is also skipped if the owner window was closed meanwhile, which the Closed handler
 * records in an attached property.
 */
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.EnvironmentManager;
using CommonControls.Code.MainPlayer.EnvironmentManager.Profiles;
using CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.Data;
using CommonControls.resources;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF;
using IXVELIO.WPF.Controls.TextBlockExtended;
using System;
using System.Resources;
using System.Windows;

namespace CommonControls.Controls.MainPlayer.EnvironmentManage
{
    public partial class Common : ResourceDictionary
    {
        private static async void RenameProfile(EnvironmentProfile profile, string newName, TextBlockExtended tbe, Window owner)
        {
            // Removing the handler before adding it keeps one subscription per window across
            // repeated renames.
            owner.Closed -= RenameProfiles_WindowOwner_Closed;
            owner.Closed += RenameProfiles_WindowOwner_Closed;

            var result = await IXVELIO.ProgramPattern.Singleton<EnvironmentManager>.Instance.profilesManager.RenameProfile(profile, newName);
            var binding = tbe.GetBindingExpression(TextBlockExtended.TextProperty);
            if (!result.Success)
            {
                // The message stays "Error" for any error type not matched below.
                string title = "Rename Profile";
                string message = "Error";
                if (result.Error == ProfilesManager.RenameProfileResult.ErrorType.SameNameExists)
                {
                    message = "Profile with same name exists";
                }
                else if (result.Error == ProfilesManager.RenameProfileResult.ErrorType.NotLogin)
                {
                    message = Strings.IrisDatabaseAction_NotLogin;
                }
                else if (result.Error == ProfilesManager.RenameProfileResult.ErrorType.NetworkError)
                {
                    message = Strings.IrisDatabaseAction_NetworkError;
                }
                else if (result.Error == ProfilesManager.RenameProfileResult.ErrorType.NoLoginGroup)
                {
                    message = Strings.IrisDatabaseAction_NotLoginGroup;
                }
                else if (result.Error == ProfilesManager.RenameProfileResult.ErrorType.ProfileNotExist)
                {
                    message = Strings.AudioMixer_Profiles_NotExist;
                }
                // The target refresh and the dialog go through the application dispatcher, so they
                // run on the UI thread whichever thread the continuation resumes on.
                await System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    // Re-reads the bound value, discarding the rejected text the user typed.
                    binding.UpdateTarget();
                    // This flag is set by RenameProfiles_WindowOwner_Closed, so no dialog is
                    // parented to a window that has closed.
                    if ((bool)owner.GetValue(IXVELIO.WPF.AttachedProperty.AP_Window.IsClosedProperty)) { return; }
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        MessageBox.Show(owner, message, title, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }));
            }
            else
            {
                // The new text reaches the bound source only after the manager reports success.
                binding.UpdateSource();
            }
        }

        /// <summary>
        /// Marks the window as closed so that pending renames can tell their owner is gone.
        /// </summary>
        private static void RenameProfiles_WindowOwner_Closed(object sender, EventArgs e)
        {
            var window = sender as Window;
            if (window == null) { return; }
            window.SetValue(IXVELIO.WPF.AttachedProperty.AP_Window.IsClosedProperty, true);
        }

        /// <summary>
        /// Rejects the edit when the Tag holds no profile, when the trimmed text is empty, or when
        /// the text equals the current name. The comparison is ordinal, so a change of case alone
        /// counts as a new name.
        /// </summary>
        private static bool _ProfileRename_ValueUpdateValidateCallback(TextBlockExtended sender, FrameworkElement editControl, System.Windows.Data.BindingExpression binding, string value)
        {
            var profile = sender.Tag as EnvironmentProfile;
            if (profile == null) { return false; }

            value = value?.Trim();
            if (StringExtensions.IsNullOrEmpty(value)) { return false; }
            if (string.Equals(value, profile.Name, StringComparison.Ordinal)) { return false; }

            var owner = Window.GetWindow(sender);
            // Not awaited: the return value only signals that the rename was started, not that it
            // succeeded.
            Common.RenameProfile(profile, value, sender, owner);

            return true;
        }
        /// <summary>
        /// Exposes the validation method as the delegate type TextBlockExtended expects.
        /// </summary>
        public static TextBlockExtended.ValueUpdateValidateCallbackHandler ProfileRename_ValueUpdateValidateCallback { get => _ProfileRename_ValueUpdateValidateCallback; }
    }
}
