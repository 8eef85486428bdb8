/*
 * Asks for a name and creates an annotations project through the player controller. The
 * constructor prefills the name from the first video in the current asset package and binds the OK
 * and Cancel commands. OK rejects blank names, creates the project while the controller is marked
 * busy, and closes the window on success. On failure it logs the error on the UI dispatcher, marks
 * the connection closed, and lets the user choose between retrying and closing.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;

using CommonClass;
using static CommonClass.Data.AssetPackage;

using IrisDB;

using Npgsql;

using DatabaseCOM;

using IXVELIO.WPF.Commands;
using IXVELIO.WPF.Windows.RWindow;

using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Database;
using cPostGresDatabase = CommonControls.Code.MainPlayer.Database.cPostGresDatabase;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.resources;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for NewProjectDialog.xaml
    /// </summary>
    public partial class ImportProjectDialog : RWindow
    {
        private int m_iProjectID = -1;

        public ImportProjectDialog()
        {
            InitializeComponent();
            AXPlayerController playerController = AXPlayerController.Instance();

            if (playerController.currentAssetPackage != null && playerController.currentAssetPackage.videos.Any())
            {
                // Uses the first video's file name when the asset package has any videos.
                tbProjectName.Text = System.IO.Path.GetFileNameWithoutExtension(playerController.currentAssetPackage.videos[0].path);
            }
            tbProjectName.Focus();

            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, Cancel_Executed));
        }

        /// <summary>
        /// Returns the text as typed, without the trimming that the blank-name check applies.
        /// </summary>
        public string ProjectName
        {
            get
            {
                return tbProjectName.Text;
            }
        }

        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Names made only of whitespace count as empty: "   " trims to length 0, so it is
            // rejected and the window stays open.
            if (tbProjectName.Text.Trim().Length == 0)
            {
                MessageBox.Show("Please enter project name.","",System.Windows.MessageBoxButton.OK,MessageBoxImage.Error);
                return;
            }

            AXPlayerController playerController = AXPlayerController.Instance();

            playerController.isBusy = true;

            try
            {
                // The project is created from the untrimmed text, so any leading or trailing
                // spaces stay in the name.
                playerController.annotations.CreateProject(tbProjectName.Text, 1);

                Close();
                    
            }
            catch (Npgsql.NpgsqlException exc)
            {
                // The log call runs on the application's UI dispatcher through Invoke, which waits
                // for it to finish before the connection flag is cleared.
                Application.Current.Dispatcher.Invoke(new Action(()=>
                {
                    cPostGresDatabase.LogError(exc);
                }));

                // Marks the connection closed before the user is asked whether to retry.
                playerController.annotations.CurrentConnectionOpen = false;

                // If the user declines a retry the window closes; otherwise it stays open so OK
                // can be pressed again. All four catch blocks, including the final catch-all for
                // any other Exception, handle errors this same way.
                if (!cPostGresDatabase.AskRetryOnDBException())
                {
                    Close();
                }
                return;
            }
            catch (System.IO.IOException exc)
            {
                Application.Current.Dispatcher.Invoke(new Action(()=>
                {
                    cPostGresDatabase.LogError(exc);
                }));

                playerController.annotations.CurrentConnectionOpen = false;

                if (!cPostGresDatabase.AskRetryOnDBException())
                {
                    Close();
                }
                return;
            }
            catch (DatabaseCOM.UnrecognisedPglException exc)
            {
                Application.Current.Dispatcher.Invoke(new Action(()=>
                {
                    cPostGresDatabase.LogError(exc);
                }));

                playerController.annotations.CurrentConnectionOpen = false;

                if (!cPostGresDatabase.AskRetryOnDBException())
                {
                    Close();
                }
                return;
            }
            catch(Exception exc)
            {
                Application.Current.Dispatcher.Invoke(new Action(()=>
                {
                    cPostGresDatabase.LogError(exc);
                }));

                playerController.annotations.CurrentConnectionOpen = false;

                if (!cPostGresDatabase.AskRetryOnDBException())
                {
                    Close();
                }

                return;
            }
            finally
            {
                // Runs on every path, including the early returns from the catch blocks, so isBusy
                // does not stay set after OK finishes.
                playerController.isBusy = false;
            }
        }
        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Cancel reports false as the dialog result before closing.
            DialogResult = false;
            Close();
        }
    }
}
