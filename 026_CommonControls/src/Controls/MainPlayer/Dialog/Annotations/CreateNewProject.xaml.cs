/*
 * Presents the current annotation project's summary for naming and saving, then signals its host
 * through ExitEvent. The constructor binds the OK and Cancel commands and fills the embedded
 * summary control from the controller's current project, with the name left editable. OK validates
 * and saves the trimmed name, Cancel skips saving, and both end by raising ExitEvent.
 */
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.WPF.Commands;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    public partial class CreateNewProject : System.Windows.Controls.UserControl
    {
        public event EventHandler<EventArgs> ExitEvent;

        /// <summary>
        /// Controller instance taken once when the control is created; the constructor reads the
        /// current project through it.
        /// </summary>
        AXPlayerController axPlayerController = AXPlayerController.Instance(null, false, null);
        public CreateNewProject()
        {
            InitializeComponent();

            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
            CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, Cancel_Executed));

            this.projectSummaryControl.PopulateAssets(axPlayerController.annotations.currentProject, false);
        }

        protected void OnExit(EventArgs args)
        {
            if (ExitEvent != null)
            {
                this.ExitEvent(this, args);
            }
        }

        /// <summary>
        /// An empty or whitespace-only name stops here with a warning and no exit; otherwise the
        /// trimmed name is stored, the project saved, and ExitEvent raised whether or not the save
        /// returned true.
        /// </summary>
        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.projectSummaryControl.textBoxProjectName.Text.Trim() == "")
            {
                MessageBox.Show("Please enter project name.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            AXPlayerController axPlayerController = AXPlayerController.Instance(null, false, null);
            axPlayerController.annotations.SetProjectName(this.projectSummaryControl.textBoxProjectName.Text.Trim());
            bool bRet = axPlayerController.annotations.SaveCurrentProject();
            if (bRet)
            {
                MessageBox.Show("Project has been saved.", "", MessageBoxButton.OK, MessageBoxImage.Information);
            }

            OnExit(new EventArgs());
        }

        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OnExit(new EventArgs());
        }
    }
}
