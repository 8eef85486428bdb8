/*
 * Hosts the ModifyMyDetails control in an RWindow and closes the window when that control raises
 * ExitEvent, so the control decides when the dialog ends.
 */
using IXVELIO.WPF.Windows.RWindow;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    public partial class ModifyMyDetailsDialog : RWindow
    {
        public ModifyMyDetailsDialog()
        {
            InitializeComponent();
            this.ModifyMyDetails.ExitEvent += projectUsersManagement_ExitEvent;
        }

        private void projectUsersManagement_ExitEvent(object sender, EventArgs e)
        {
            Close();
        }
    }
}
