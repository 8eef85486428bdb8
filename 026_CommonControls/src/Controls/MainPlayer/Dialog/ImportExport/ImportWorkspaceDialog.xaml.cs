using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Collections.ObjectModel;
using IrisDB;
using IXVELIO.WPF.Windows.RWindow;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.WPF.Commands;
using IXVELIO.WPF.Transversing;
using System.ComponentModel;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using System.Xml.Linq;
using System.Windows.Threading;

namespace CommonControls.Controls.MainPlayer.Dialog.ImportExport
{
    /// <summary>
    /// Interaction logic for ImportWorkspaceDialog.xaml
    /// </summary>
    public partial class ImportWorkspaceDialog : RWindow, INotifyPropertyChanged
    {
        ObservableCollection<WorkspacesImporter.WorkspaceImportDetails> m_workspaceImportDetails;
        /// <summary>
        /// A collection of all projects in the xml with the Import attribute
        /// </summary>
        public ObservableCollection<WorkspacesImporter.WorkspaceImportDetails> workspaceImportDetails
        {
            get { return m_workspaceImportDetails; }
            set
            {
                // Reference equality for collections, so the change notification fires only when a
                // different collection is assigned; the grid binds to this property by name.
                if (object.Equals(m_workspaceImportDetails, value))
                    return;
                m_workspaceImportDetails = value;
                this.OnPropertyChanged("workspaceImportDetails");
            }
        }

        bool m_bDisplayWaitMessage;
        public bool DisplayWaitMessage
        {
            get { return m_bDisplayWaitMessage; }
            set
            {
                // Skips redundant notifications; the progress panel's visibility is bound to this
                // value.
                if (m_bDisplayWaitMessage == value)
                {
                    return;
                }
                m_bDisplayWaitMessage = value;
                this.OnPropertyChanged("DisplayWaitMessage");
            }
        }

        XDocument doc;
        string m_sXMLFilename;

        AXPlayerController axPlayerController = AXPlayerController.Instance();

        public ImportWorkspaceDialog()
        {
            InitializeComponent();
            // Routes the shared Cancel command to closing the dialog with a false result; this is
            // separate from CancelImportCmd, which stops a running import.
            this.CommandBindings.
                Add(new CommandBinding(GeneralRoutedUICommands.Cancel, Cancel_Executed));
        }

        /// <summary>
        /// Called when the xml file is chosen, either through the file open dialog or by drag and dropping a file.
        /// </summary>
        /// <param name="sXMLFile">the chosen xml file.</param>
        public void Initialise(string sXMLFile, string sEmail)
        {
            try
            {
                // Any failure in loading or parsing lands in the catch below, which leaves the
                // previous file name, list and Import button as they were.
                XDocument newDoc = WorkspacesImporter.LoadWorkspaceXML(sXMLFile);
                var newDetails = WorkspacesImporter.GetWorkspaceElements(newDoc, sEmail);
                doc = newDoc;
                m_sXMLFilename = sXMLFile;
                workspaceImportDetails = newDetails;
                // An empty or null list means the user belongs to none of the projects in the
                // file, so importing is disabled and the grid and file name are left unchanged by
                // returning early.
                if (workspaceImportDetails != null && workspaceImportDetails.Count > 0)
                    ImportButton.IsEnabled = true;
                else
                {
                    ImportButton.IsEnabled = false;
                    MessageBox.Show(this, CommonControls.resources.Strings.UserNotMemberOfProjects, CommonControls.resources.Strings.ImportProject);
                    return;
                }
                ImportWorkspacesList.IsEnabled = true;
                ImportXMLFileName.Text = sXMLFile;
            }
            catch (Exception)
            {
                MessageBox.Show(this, CommonControls.resources.Strings.InvalidProjectXML, CommonControls.resources.Strings.ImportProject);
            }

        }

        private void UpdateProgress(int iPerCent)
        {
            // Invoke rather than BeginInvoke, so the bar and text are updated before the importer
            // continues; a value of 40 shows as "40% complete".
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                Progress.Value = iPerCent;
                this.tbProgress.Text = iPerCent.ToString() + "% complete";
            }), DispatcherPriority.Normal);
        }

        /// <summary>
        /// Fired when the user has clicked the import button.
        /// Imports the chosen projects, reporting the progress.
        /// </summary>
        private void ImportButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The cancel button is enabled as ImportWorkspace starts, so
            // WorkspacesImporter.CancelImport can be set from this button during the import.
            ButtonCancel.IsEnabled = false;
            if (doc != null && workspaceImportDetails != null && workspaceImportDetails.Count > 0)
            {
                this.DisplayWaitMessage = true;
                this.Progress.Value = 0;
                tbProgress.Text = "";
                // ImportWorkspace pumps UI events while its worker runs, so the progress renders
                // and the cancel button can be clicked; the progress callback marshals through the
                // dispatcher with Invoke. Result "1" means success, "2" means cancelled, and any
                // other string is shown as the failure reason.
                ButtonCancel.IsEnabled = true;
                string sResult = axPlayerController.annotations.ImportWorkspace(m_sXMLFilename, doc, workspaceImportDetails, (i) => { this.UpdateProgress(i); });
                if (sResult == "1")
                    MessageBox.Show(this, CommonControls.resources.Strings.SuccessImportProject, CommonControls.resources.Strings.ImportProject);
                else if (sResult == "2")
                    MessageBox.Show(this, CommonControls.resources.Strings.CancelledImport, CommonControls.resources.Strings.ImportProject);
                else
                    MessageBox.Show(this, string.Format(CommonControls.resources.Strings.FailImportProject, sResult), CommonControls.resources.Strings.ImportProject);
                this.DisplayWaitMessage = false;
            }
            else
            {
                MessageBox.Show(this, string.Format(CommonControls.resources.Strings.FailImportProject, CommonControls.resources.Strings.NothingToImport), CommonControls.resources.Strings.ImportProject);
            }
            ButtonCancel.IsEnabled = true;
        }

        /// <summary>
        /// The OK command can always be executed.
        /// </summary>
        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            AXPlayerController axController = AXPlayerController.Instance();
            Microsoft.Win32.OpenFileDialog od = new Microsoft.Win32.OpenFileDialog();
            od.Filter = "XML files|*.xml|All files (*.*)|*.*";
            if (od.ShowDialogWithoutException(null) == true)
            {
                Initialise(od.FileName, axController.annotations.loggedInUser.userName);
            }
        }

        #region Code to handle Select All in data grid and renaming of projects from right click
        /// <summary>
        /// Set the importing of all projects boolean to bSelected
        /// </summary>
        private void SelectAllForImport(bool bSelected)
        {
            // Throws if no file has been opened yet, since the collection is still null until
            // Initialise succeeds.
            if (workspaceImportDetails.Count > 0)
            {
                foreach (WorkspacesImporter.WorkspaceImportDetails importDetails in workspaceImportDetails)
                {
                    importDetails.Import = bSelected;
                }
            }
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SelectAllForImport(true);
        }

        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            SelectAllForImport(false);
        }

        /// <summary>
        /// Fired when the rename menu is used on a project, make the project name item in the data grid editable.
        /// </summary>
        private void RenameProject_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = (MenuItem)sender;
            if (menuItem != null)
            {
                ContextMenu cm = (ContextMenu)menuItem.Parent;
                if (cm != null)
                {
                    // The menu is only attached to the name TextBlock, so its placement target is
                    // the cell whose row is being renamed.
                    TextBlock textBlock = (TextBlock)cm.PlacementTarget;
                    if (textBlock != null)
                    {
                        DataGridRow dataGridRow = textBlock.FindParent<DataGridRow>();
                        if (dataGridRow != null)
                        {
                            ((WorkspacesImporter.WorkspaceImportDetails)dataGridRow.Item).EditingName = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The textbox has been flagged to be updated on moving focus away from it.
        /// Get the project data context, update the project name from the text of the text box, EditingName false to display text again
        /// </summary>
        private void tbEditName_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = (TextBox)sender;
            if (textBox != null)
            {
                DataGridRow dataGridRow = textBox.FindParent<DataGridRow>();
                if (dataGridRow != null)
                {
                    // Rows are assumed to hold WorkspaceImportDetails; any other item gives null
                    // and the next line throws.
                    WorkspacesImporter.WorkspaceImportDetails id = dataGridRow.Item as WorkspacesImporter.WorkspaceImportDetails;
                    // The Name binding only updates on LostFocus, so the text is copied here as
                    // well; this handler also ends editing mode by clearing EditingName, which
                    // collapses the box and shows the TextBlock again.
                    id.Name = textBox.Text;
                    id.EditingName = false;
                }
            }
        }

        /// <summary>
        /// Get the project data context, update the project name from the text of the text box
        /// </summary>
        private void tbEditName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TextBox textBox = (TextBox)sender;
                if (textBox != null)
                {
                    DataGridRow dataGridRow = textBox.FindParent<DataGridRow>();
                    if (dataGridRow != null)
                    {
                        WorkspacesImporter.WorkspaceImportDetails id = dataGridRow.Item as WorkspacesImporter.WorkspaceImportDetails;
                        // Return commits the name but leaves EditingName set, so the box stays
                        // open until focus leaves it.
                        id.Name = textBox.Text;
                    }
                }
            } 
        }

        /// <summary>
        /// focus the textbox and move the caret to the end of its text
        /// </summary>
        private void tbEditName_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This tests the window's own Visibility, not the text box's, so the focus step runs
            // whenever the window is visible, including when the box is being hidden.
            if (Visibility == Visibility.Visible)
            {
                var tb = sender as TextBox;
                if (tb != null)
                {
                    // Deferred to Render priority so the box has been laid out and made visible
                    // before it takes keyboard focus; focusing it synchronously here may not take
                    // effect.
                    Dispatcher.BeginInvoke(new System.Action(() =>
                    {
                        Keyboard.Focus(tb);
                        tb.CaretIndex = tb.Text.Length;
                    }), DispatcherPriority.Render);
                }
            }
        }

        #endregion

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Only raises the shared flag; the importer is expected to notice it and return the
            // cancelled result.
            tbProgress.Text = "Cancelling. Please wait...";
            WorkspacesImporter.CancelImport = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public class Commands
        {
            /// <summary>
            /// Bound in the XAML to ButtonCancel_Click, so invoking it requests cancellation the
            /// same way as the cancel button.
            /// </summary>
            public static readonly RoutedUICommand CancelImportCmd = new RoutedUICommand("Cancel Import", "CancelImport", typeof(ImportWorkspaceDialog));
        }
    }
}
