/*
 * Hosts the modifyUser control in an RWindow and closes the window when it raises ExitEvent, which
 * happens on OK or after a failed user load.
 */
using IXVELIO.WPF.Windows.RWindow;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    public partial class ModifyUserDialog : RWindow
    {
        public ModifyUserDialog()
        {
            InitializeComponent();
            this.modifyUser.ExitEvent += projectUsersManagement_ExitEvent;
        }

        private void projectUsersManagement_ExitEvent(object sender, EventArgs e)
        {
            Close();
        }
    }
}
