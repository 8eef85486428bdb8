/*
 * Exports one workspace to an XML file the user picks, with optional date filtering and a tree of
 * export options. SetWorkspace loads the workspace's export details, which both the rename
 * handlers and the export read, so it is expected to run before the dialog is used. Window_Loaded
 * fills the options tree, building a default one when none was assigned. Open_Click turns the
 * first options entry and the date range into WorkspaceExportOptions, calls ExportWorkspace, and
 * on success copies dependency files beside the XML. The bound properties raise PropertyChanged
 * only when their value changes, and DisplayWaitMessage stays true while an export runs.
 */
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.Data;
using Microsoft.Win32;
using IXVELIO.ProgramPattern;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Shapes;
using IXVELIO.WPF.Windows.RWindow;
using IXVELIO.WPF.Transversing;
using IXVELIO.WPF.Commands;
using Xceed.Wpf.Toolkit;
using static IrisDB.WorkspacesExporter;
using CommonControls.Code.MainPlayer.DataTypeHandle;

namespace CommonControls.Controls.MainPlayer.Dialog.ImportExport
{
    /// <summary>
    /// Interaction logic for ExportSingleWorkspaceDialog.xaml
    /// </summary>
    public partial class ExportSingleWorkspaceDialog : RWindow, INotifyPropertyChanged 
    {
        private List<ExportOptions> _exportOptions;

        private DateTime _startDate;
        private DateTime _endDate;
        /// <summary>
        /// Joins the short date and short time patterns of the InstanceManager culture with a
        /// space, for example "M/d/yyyy" and "h:mm tt" give "M/d/yyyy h:mm tt".
        /// </summary>
        public string DateTimeCurrentCultureFormatString
        {
            get
            {
                InstanceManager manager = Singleton<InstanceManager>.Instance;
                return manager.currentCulture.DateTimeFormat.ShortDatePattern + " " + manager.currentCulture.DateTimeFormat.ShortTimePattern;
            }
        }

        /// <summary>
        /// Fetched once per dialog with a null argument; its annotations object supplies both the
        /// export details and the export call.
        /// </summary>
        AXPlayerController axPlayerController = AXPlayerController.Instance(null);
        /// <summary>
        /// Skips notification when the new list equals the current one under Object.Equals.
        /// </summary>
        public List<ExportOptions> exportOptions
        {
            get { return _exportOptions; }
            set
            {
                if (Object.Equals(_exportOptions, value))
                    return;
                _exportOptions = value;
                OnPropertyChanged();
            }
        }
        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                if (EqualityComparer<DateTime>.Default.Equals(_startDate, value))
                    return;
                _startDate = value;
                OnPropertyChanged();
            }
        }
        public DateTime EndDate
        {
            get { return _endDate; }
            set
            {
                if (EqualityComparer<DateTime>.Default.Equals(_endDate, value))
                    return;
                _endDate = value;
                OnPropertyChanged();
            }
        }


        WorkspaceExportDetails _workspaceExportDetails;
        public WorkspaceExportDetails workspaceExportDetails
        {
            get { return _workspaceExportDetails; }
            set
            {
                if (Object.Equals(_workspaceExportDetails, value))
                    return;
                _workspaceExportDetails = value;
                OnPropertyChanged();
            }
        }

        public ExportSingleWorkspaceDialog()
        {
            InitializeComponent();
            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, Cancel_Executed));
        }

        private bool _DisplayWaitMessage;
        public bool DisplayWaitMessage
        {
            get { return _DisplayWaitMessage; }
            set
            {
                if (_DisplayWaitMessage == value)
                    return;

                _DisplayWaitMessage = value;

                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Marking Export true includes this workspace in the list passed to ExportWorkspace.
        /// </summary>
        public void SetWorkspace(int iWorkspaceID)
        {

            workspaceExportDetails = axPlayerController.annotations.GetWorkspacesToBeExported(iWorkspaceID);
            workspaceExportDetails.Export = true;
        }

        void OK_Executed(
            object sender,
            ExecutedRoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Always true, so OK is never disabled.
        /// </summary>
        void OK_CanExecute(
            object sender,
            CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        void Cancel_Executed(
            object sender,
            ExecutedRoutedEventArgs e)
        {
            DialogResult = false;
            this.Close();
        }

        private void Open_Click(object sender, RoutedEventArgs e)
        {
            // Picks the destination file; the export only runs if the user confirms a name.
            SaveFileDialog dlg = new SaveFileDialog();

            dlg.Filter = "XML files|*.xml|All files (*.*)|*.*";

            dlg.FilterIndex = 0;
            dlg.RestoreDirectory = true;


            // GetValueOrDefault turns a null result into false, so cancelling the dialog skips the
            // whole export.
            if (dlg.ShowDialogWithoutException().GetValueOrDefault())
            {
                DisplayWaitMessage = true;

                WorkspaceExportOptions options = new WorkspaceExportOptions();

                
                // Only the first entry of the options list is applied; with no list, the options
                // keep their defaults.
                if (exportOptions != null)
                {
                    ExportOptions.SetWorkSpaceExportOptions(exportOptions[0], options);
                }

                options.StartDate = StartDate;
                options.EndDate = EndDate;

                // An unchecked box widens the range to all dates; a null (indeterminate) state
                // falls into the else branch.
                if (cbOnlyIncludeMessagesWithinDateRange.IsChecked == false)
                {
                    options.StartDate = DateTime.MinValue;
                    options.EndDate = DateTime.MaxValue;
                }
                else
                {
                    // EndDate still at its default DateTime.MinValue makes the range open-ended:
                    // StartDate set and EndDate untouched gives StartDate to DateTime.MaxValue.
                    if (EndDate == DateTime.MinValue)
                    {
                        options.EndDate = DateTime.MaxValue;
                    }
                }

                // The export takes a one-element list; the returned string "1" means success, and
                // any other string is shown as the failure text.
                string exe_return = axPlayerController.annotations.ExportWorkspace(dlg.FileName, new List<WorkspaceExportDetails>() { workspaceExportDetails }, options, null);

                if (exe_return == "1")
                {
                    try
                    {
                        // Dependency files go into the XML file's directory; an exception here is
                        // reported as a failed export even though the export call already returned
                        // success.
                        ExportOptions.CopyDependencyFiles(System.IO.Path.GetDirectoryName(dlg.FileName));
                        System.Windows.MessageBox.Show(resources.Strings.SuccessExportProject, resources.Strings.ExportProject);
                    }
                    catch (Exception e1)
                    {
                        System.Windows.MessageBox.Show(string.Format(resources.Strings.FailedExportReason, e1.Message), resources.Strings.ExportProject);
                    }
                }
                else
                {
                    System.Windows.MessageBox.Show(string.Format(resources.Strings.FailExportProject, exe_return), resources.Strings.ExportProject);
                }

                // Cleared only after the message box closes, since MessageBox.Show blocks until
                // dismissed.
                DisplayWaitMessage = false;
            }
        }

        /// <summary>
        /// Switches the row into editing mode, then focuses the name box and selects its text so
        /// typing replaces the old name.
        /// </summary>
        private void ButtonRename_Click(object sender, RoutedEventArgs e)
        {
            workspaceExportDetails.EditingName = true;

            Keyboard.Focus(tbEditName);

            tbEditName.SelectAll();
        }

        /// <summary>
        /// Commits the edit: the row's bound WorkspaceExportDetails, found through the containing
        /// DataGridRow, gets the typed name and leaves editing mode.
        /// </summary>
        private void tbEditName_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox textBox = sender as TextBox;

            if (textBox != null)
            {
                var datagrid_row = textBox.FindParent<DataGridRow>();

                if (datagrid_row != null)
                    if (datagrid_row.Item is WorkspaceExportDetails workspace)
                    {
                        workspace.Name = textBox.Text;

                        workspace.EditingName = false;
                }
            }
        }

        /// <summary>
        /// Enter writes the name but leaves EditingName true; editing mode ends only when the box
        /// loses focus.
        /// </summary>
        private void tbEditName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                TextBox textBox = sender as TextBox;

                if (textBox != null)
                {
                    var datagrid_row = textBox.FindParent<DataGridRow>();

                    if (datagrid_row != null)
                        if (datagrid_row.Item is WorkspaceExportDetails workspace)
                            workspace.Name = textBox.Text;
                }
            }
        }

        /// <summary>
        /// A list assigned before the window loads is kept; otherwise the default tree from
        /// ExportOptions.SetTree is used. ItemsSource is set directly rather than through a
        /// binding.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            if (exportOptions == null)
            {
                exportOptions = ExportOptions.SetTree();
            }


            this.treeViewExportOptions.ItemsSource = exportOptions;
        }

        /// <summary>
        /// Tests the window's Visibility, not the text box's. Focus is deferred at Render priority
        /// so it runs after layout, then the caret moves to the end of the text.
        /// </summary>
        private void tbEditName_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {

            if (this.Visibility == Visibility.Visible)
            {
                TextBox tb = sender as TextBox;

                if (tb != null)
                {
                    Dispatcher.BeginInvoke(new Action(() =>
                    {
                        Keyboard.Focus(tb);
                        tb.CaretIndex = tb.Text.Length;
                    }), System.Windows.Threading.DispatcherPriority.Render);
                }
            }
            
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the handler to a local keeps a concurrent unsubscribe from nulling it
            // between the check and the call.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
