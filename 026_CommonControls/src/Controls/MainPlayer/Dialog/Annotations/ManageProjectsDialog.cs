/*
 * Window that hosts the manageProjects control and closes itself when that control raises
 * ExitEvent.
 */
namespace CommonControls.Controls.MainPlayer.Dialog.Annotations {
using IXVELIO.WPF.Windows.RWindow;
using System;

/// <summary>
/// Interaction logic for ManageProjectsDialog.xaml
/// </summary>
public partial class ManageProjectsDialog : RWindow {
        public ManageProjectsDialog() {
            // InitializeComponent creates manageProjects from the XAML, so it must run before the
            // subscription.
            this.InitializeComponent();
            manageProjects.ExitEvent += new EventHandler<EventArgs>(manageProjects_ExitEvent);
        }

        private void manageProjects_ExitEvent(object sender, EventArgs e) {
            this.Close();
        }
}
}
