/*
 * A dialog that asks for a new project name and saves the current annotation workspace under it.
 * The name box is prefilled with the workspace's name, and the OK and Cancel commands are bound
 * only when a current workspace exists. OK trims the name, rejects an empty one and marks the
 * controller busy for the duration of the save. On any exception, the dialog stays open when
 * ReconnectOnDBException returns true and closes when it returns false.
 */
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using DatabaseCOM;
using Npgsql;
using IXVELIO.WPF.Commands;
using IXVELIO.WPF.Windows.RWindow;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for SaveProjectAsDialog.xaml
    /// </summary>
    public partial class SaveProjectAsDialog : RWindow
    {
        /// <summary>
        /// Returns the raw text, including any surrounding spaces that OK_Executed trims before
        /// saving.
        /// </summary>
        public String ProjectName { get { return tbProjectName.Text; } }

        public SaveProjectAsDialog()
        {
            this.InitializeComponent();
            AXPlayerController axPlayerController = AXPlayerController.Instance();
            // Without a current workspace the box stays empty and no command bindings are added,
            // so OK_Executed can assume a workspace exists.
            if (axPlayerController.annotations.currentWorkspace != null)
            {
                tbProjectName.Text = axPlayerController.annotations.currentWorkspace.Name;
                tbProjectName.Focus();
                this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.OK, this.OK_Executed, this.OK_CanExecute));
                this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, this.Cancel_Executed));
            }
        }

        void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            String sProjectName = tbProjectName.Text.Trim();
            // A name made only of whitespace trims to length 0 and is rejected in the same way.
            if (sProjectName.Length == 0)
            {
                MessageBox.Show("Please enter project name.", "", MessageBoxButton.OK, MessageBoxImage.Error);
                return;
            }

            AXPlayerController axPlayerController = AXPlayerController.Instance();
            axPlayerController.isBusy = true;
            try
            {
                // Saves a copy of the current workspace, identified by its ID, under the new name.
                axPlayerController.annotations.SaveWorkspaceAs(axPlayerController.annotations.currentWorkspace.WorkspaceID, sProjectName);
                Close();
            }
            catch (NpgsqlException exc)
            {
                // When reconnecting returns true, the dialog stays open so the save can be
                // retried; a false result closes it.
                if (!cPostGresDatabase.ReconnectOnDBException(exc, true))
                {
                    Close();
                }
            }
            catch (IOException exc)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(exc, true))
                {
                    Close();
                }
            }
            catch (UnrecognisedPglException exc)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(exc, true))
                {
                    Close();
                }
            }
            catch (Exception exc)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(exc, true))
                {
                    Close();
                }
            }
            finally
            {
                // Runs on success and on every caught error, so the busy flag is always cleared.
                axPlayerController.isBusy = false;
            }
        }

        void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // OK is always enabled; the empty-name check happens in OK_Executed instead.
            e.CanExecute = true;
        }

        void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Setting DialogResult to false before closing tells the caller that the dialog was
            // cancelled.
            this.DialogResult = false;
            this.Close();
        }
    }
}
