namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    using System;

    using IXVELIO.WPF.Windows.RWindow;

    /// <summary>
    /// Interaction logic for ManageUsersDialog.xaml
    /// </summary>
    public partial class ManageUsersDialog : RWindow
    {

        /// <summary>
        /// Create a dialog window to manage the users
        /// </summary>
        public ManageUsersDialog()
        {
            InitializeComponent();

            // The dialog closes only when the embedded control raises ExitEvent; the control
            // itself cannot close its window.
            manageUsers.ExitEvent += new System.EventHandler<EventArgs>(manageUsers_ExitEvent);
        }


        /// <summary>
        /// Exit the dialog
        /// </summary>
        /// <param name="sender">Sender object</param>
        /// <param name="e">Additionnal arguments</param>
        private void manageUsers_ExitEvent(object sender, EventArgs e)
        {
            Close();
        }
    }
}
