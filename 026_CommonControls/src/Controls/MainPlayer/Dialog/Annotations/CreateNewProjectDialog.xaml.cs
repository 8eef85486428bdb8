/*
 * Modal window that asks for a name and saves the controller's current assets as a new annotation
 * project. The constructor proposes a name from the loaded asset package and wires the OK and
 * Cancel commands. OK marks the controller busy, saves, clears annotations and closes. Database or
 * other failures go through the reconnect helper, which decides whether the window stays open.
 */
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using DatabaseCOM;
using Npgsql;
using IXVELIO.WPF.Commands;
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;


namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for CreateNewProjectDialog.xaml
    /// </summary>
    public partial class CreateNewProjectDialog : IXVELIO.WPF.Windows.RWindow.RWindow
    {
        public CreateNewProjectDialog()
        {
            InitializeComponent();

            AXPlayerController axPlayerController = AXPlayerController.Instance(null, false, null);
            if(axPlayerController.currentAssetPackage != null)
            {
                // An image sequence takes its first sequence's start file name as is; otherwise
                // the first video's file name without extension is used, so a video at take1.mov
                // proposes take1. With no package, or empty lists, the box stays empty.
                if(axPlayerController.currentAssetPackage.isImageSequence && axPlayerController.currentAssetPackage.imageSequences.Count > 0)
                {
                    this.tbProjectName.Text = axPlayerController.currentAssetPackage.imageSequences[0].startFilename; 
                }
                else if (axPlayerController.currentAssetPackage.videos.Count > 0)
                {
                    this.tbProjectName.Text = System.IO.Path.GetFileNameWithoutExtension(axPlayerController.currentAssetPackage.videos[0].path);
                }
            }
            this.tbProjectName.Focus();

            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, Cancel_Executed));
        }

        /// <summary>
        /// Returns the box text untrimmed, as entered.
        /// </summary>
        public string ProjectName
        {
            get { return tbProjectName.Text; }
        }

        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.tbProjectName.Text.Trim().Length == 0)
            {
                MessageBox.Show("Please enter project name.", "", MessageBoxButton.OK, MessageBoxImage.Hand);
                return;
            }

            AXPlayerController axPlayerController = AXPlayerController.Instance(null, false, null);

            // The finally block clears this flag on every path, including each caught exception.
            axPlayerController.isBusy = true;

            try
            {
                // Only with a loaded package is annotation mode switched off and the annotation ID
                // reset to -1 before saving; the save itself runs even when the package is null.
                if (axPlayerController.currentAssetPackage != null)  // Create new project
                {
                    axPlayerController.AnnotationMode = false;
                    axPlayerController.annotations.annotationID = -1;
                }

                axPlayerController.annotations.SaveAsProjectBasedOnAssets(this.tbProjectName.Text, axPlayerController.currentAssetPackage, 2);
                axPlayerController.annotations.ClearAllAnnotations();

                this.Close();
            }
            catch (NpgsqlException nex)
            {
                // When the helper returns true the window is left open, so the user can press OK
                // again; otherwise it closes. The same handling repeats for each exception type
                // below.
                if (!cPostGresDatabase.ReconnectOnDBException(nex, true))
                {
                    this.Close();
                }
            }
            catch (IOException ioex)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(ioex, true))
                {
                    this.Close();
                }
            }
            catch (UnrecognisedPglException uex)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(uex, true))
                {
                    this.Close();
                }
            }
            catch (Exception ex)
            {
                if (!cPostGresDatabase.ReconnectOnDBException(ex, true))
                {
                    this.Close();
                }
            }
            finally
            {
                axPlayerController.isBusy = false;
            }
        }

        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Only Cancel sets DialogResult; the successful OK path closes without assigning it.
            this.DialogResult = false;
            this.Close();
        }
    }
}
