/*
 * Hosts ProjectFilesSummary in a window that closes when the control raises ExitEvent, and marks
 * the control cancelled when the window closes without OK.
 */
using IXVELIO.WPF.Windows.RWindow;
using System.ComponentModel;
using System.Windows;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for ProjectFilesSummaryDialog.xaml
    /// </summary>
    public partial class ProjectFilesSummaryDialog : RWindow
    {
        public ProjectFilesSummaryDialog()
        {
            InitializeComponent();
            projectFilesSummary.ExitEvent += ProjectFilesSummary_ExitEvent;
        }

        private void ProjectFilesSummary_ExitEvent(object sender, System.EventArgs e)
        {
            Close();
        }

        private void RWindow_Closing(object sender, CancelEventArgs e)
        {
            // This covers closing from the window frame, which runs no Cancel command.
            if (!projectFilesSummary.OKClicked)
            {
                projectFilesSummary.Cancelled = true;
            }
        }
    }
}
