namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    using System;

    using IXVELIO.WPF.Windows.RWindow;

    /// <summary>
    /// Interaction logic for SendProjectInviteDialog.xaml
    /// </summary>
    public partial class SendProjectInviteDialog : RWindow
    {
        public SendProjectInvite sendProjectInviteCtrl
        {
            get
            {
                return sendProjectInvite;
            }
        }

        /// <summary>
        /// Create a dialog window to send the project invite
        /// </summary>
        public SendProjectInviteDialog()
        {
            InitializeComponent();

            // The embedded control's ExitEvent closes this window, which covers its Close button.
            sendProjectInvite.ExitEvent += new System.EventHandler<System.EventArgs>(projectUsersManagement_ExitEvent);
        }

        /// <summary>
        /// Exit the dialog
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Additionnal arguments</param>
        private void projectUsersManagement_ExitEvent(object sender, EventArgs e)
        {
            Close();
        }
    }
}
