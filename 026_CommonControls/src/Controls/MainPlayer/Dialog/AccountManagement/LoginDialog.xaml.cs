/*
 * Hosts the login control in a window and ties the window's lifetime to player-wide state. Loaded
 * and Closed set and clear the controller's LoginDialogOpened flag, and closing also asks the
 * license manager to prompt for a license import when none exists. The control's ExitEvent records
 * whether login was cancelled, closes the window and notifies AnnotationProjectManager of
 * IsLoginDialogClosed. On unload, a cancelled login turns off opening the annotation project at
 * start.
 */
using IXVELIO.WPF.Windows.RWindow;
using System.Windows;
using System.Windows.Controls;
using CommonControls.Code.MainPlayer.AnnotationProject;
using System;
using CommonControls.Code.MainPlayer.Applications;
using IXVELIO.ProgramPattern;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Controls.MainPlayer.Dialog.AccountManagement
{
    /// <summary>
    /// Interaction logic for LoginDialog.xaml
    /// </summary>
    public partial class LoginDialog : RWindow
    {
        /// <summary>
        /// Starts true so that a window closed any way other than the control's ExitEvent counts as
        /// cancelled in the Unloaded handler.
        /// </summary>
        bool m_bWasCancelled = true;
        AXPlayerController axPlayerController = AXPlayerController.Instance(null, false, null);

        /// <summary>
        /// Constructor.
        /// </summary>
        public LoginDialog(bool bFirstLoad, bool bAutoLoginBlocking = false)
        {
            InitializeComponent();

            var appSettings = CommonControls.Code.MainPlayer.ApplicationSettings.SettingsManagerBase<CommonControls.Code.MainPlayer.ApplicationSettings.AppSettingsManager, CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings>.Instance.data;

            this.Unloaded += LoginDialog_Unloaded;

            // Both settings are passed to the login control during construction, before the window
            // can be shown.
            loginControl.SetAutoLoginBlocking(bAutoLoginBlocking);
            loginControl.FirstLoad = bFirstLoad;
            loginControl.ExitEvent += new System.EventHandler<Login.LoginDialogExitEventArgs>(loginControl_ExitEvent);

            Closed += LoginDialog_Closed;
            Loaded += LoginDialog_Loaded;
        }

        private void LoginDialog_Loaded(object sender, RoutedEventArgs e)
        {
            axPlayerController.LoginDialogOpened = true;
        }

        private void LoginDialog_Closed(object sender, EventArgs e)
        {
            axPlayerController.LoginDialogOpened = false;
            LicenseMgr.Instance(null).PromptImportLicenseDialogIfNoLicense();
        }

        void LoginDialog_Unloaded(object sender, RoutedEventArgs e)
        {
            if (m_bWasCancelled)
            {
                AXPlayerController.Instance(null, false, null).annotations.OpenProjectOnStart = false;
            }
        }

        void loginControl_ExitEvent(object sender, Login.LoginDialogExitEventArgs e)
        {
            m_bWasCancelled = e.Cancelled;
            this.Close();

            // Raised after Close rather than before, so listeners are notified once the window's
            // Closed handler has run.
            Singleton<AnnotationProjectManager>.Instance.OnPropertyChanged(nameof(AnnotationProjectManager.IsLoginDialogClosed));
        }

        public void SetUser(string sUsername)
        {
            loginControl.SetUser(sUsername);
        }
    }
}
