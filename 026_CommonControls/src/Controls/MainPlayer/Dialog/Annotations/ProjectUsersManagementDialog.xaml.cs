/*
 * Window that hosts the project users management control and closes itself when that control
 * raises ExitEvent, which the constructor subscribes to after the markup is loaded.
 */
using IXVELIO.WPF.Windows.RWindow;
using System;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for ProjectUsersManagementDialog.xaml
    /// </summary>
    public partial class ProjectUsersManagementDialog : RWindow
    {
        public ProjectUsersManagementDialog()
        {
            InitializeComponent();
            this.projectUsersManagement.ExitEvent += projectUsersManagement_ExitEvent;
        }

        private void projectUsersManagement_ExitEvent(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
