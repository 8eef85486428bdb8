/*
 * Shows a WPF dialog that loads the workspaces available for export, lets the user tick which ones
 * to include and which kinds of content to write, then exports them to an XML file. The
 * constructor fills the workspace grid from the annotations store, and Window_Loaded builds the
 * tri-state options tree from ExportOptions. Export_Click turns that tree and the date range into
 * a WorkspaceExportOptions object and calls ExportWorkspace, which reports progress through
 * UpdateProgress. On success it copies the report files next to the output. ExportOptions keeps
 * parent and child check states in step, and a partly checked node still counts as included.
 */
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using CommonControls.resources;
using static IrisDB.WorkspacesExporter;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.Dialog.ImportExport
{
    public partial class ExportWorkspaceDialog : IXVELIO.WPF.Windows.RWindow.RWindow, INotifyPropertyChanged
    {
        /// <summary>
        /// Joins the culture's short date and short time patterns with a space; for en-US this
        /// gives "M/d/yyyy h:mm tt".
        /// </summary>
        public string DateTimeCurrentCultureFormatString { get { InstanceManager IM = InstanceManager.Instance; return IM.currentCulture.DateTimeFormat.ShortDatePattern + " " + IM.currentCulture.DateTimeFormat.ShortTimePattern; } }

        /// <summary>
        /// Root list of the options tree, bound to the tree view in Window_Loaded. List does not
        /// override Equals, so only assigning a different list instance raises the change event.
        /// </summary>
        public List<ExportOptions> exportOptions
        {
            get { return _exportOptions; }
            set
            {
                if (Equals(this._exportOptions, value))
                    return;
                _exportOptions = value;
                OnPropertyChanged("exportOptions");
            }
        }
        private List<ExportOptions> _exportOptions;

        /// <summary>
        /// Left at DateTime.MinValue until the user picks a date; Export_Click relies on that
        /// default to detect an unset end date.
        /// </summary>
        public DateTime StartDate
        {
            get { return _startDate; }
            set
            {
                if (EqualityComparer<DateTime>.Default.Equals(this._startDate, value))
                    return;
                _startDate = value;
                OnPropertyChanged("StartDate");
            }
        }
        private DateTime _startDate;
        public DateTime EndDate
        {
            get { return _endDate; }
            set
            {
                if (EqualityComparer<DateTime>.Default.Equals(this._endDate, value))
                    return;
                _endDate = value;
                OnPropertyChanged("EndDate");
            }
        }
        private DateTime _endDate;
        /// <summary>
        /// Shared controller whose annotations object both supplies the workspace list and performs
        /// the export.
        /// </summary>
        private AXPlayerController axPlayerController = AXPlayerController.Instance();

        private const int m_iNumProjectsToExport = 1000; // If we have more than this number of projects selected then we should warn the user that the export could take a long time. 

        /// <summary>
        /// One row per workspace; each row's Export flag decides whether that workspace is written.
        /// </summary>
        public ObservableCollection<WorkspaceExportDetails> workspaceExportDetails
        {
            get { return _workspaceExportDetails; }
            set
            {
                if (Equals(this._workspaceExportDetails, value))
                    return;
                _workspaceExportDetails = value;
                OnPropertyChanged("workspaceExportDetails");
            }
        }
        private ObservableCollection<WorkspaceExportDetails> _workspaceExportDetails;
        /// <summary>
        /// True only while the export call inside Export_Click is running.
        /// </summary>
        public bool DisplayWaitMessage
        {
            get
            {
                return displayWaitMessage;
            }
            set
            {
                if (displayWaitMessage == value)
                    return;
                displayWaitMessage = value;
                OnPropertyChanged("DisplayWaitMessage");
            }
        }
        bool displayWaitMessage = false;

        public ExportWorkspaceDialog()
        {
            InitializeComponent();

            // OK is always executable and closes with DialogResult true; Cancel closes with false.
            CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
            CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.Cancel, Cancel_Executed));

            // If loading fails below, this stays empty, the error is logged and the connection is
            // flagged as closed.
            workspaceExportDetails = new ObservableCollection<WorkspaceExportDetails>();
            try
            {
                // Replaces the empty collection set just above, so the grid binds to whatever the
                // store returns.
                workspaceExportDetails = axPlayerController.annotations.GetWorkspacesToBeExported();
            }
            catch (Npgsql.NpgsqlException ex)
            {
                // Invoke runs the logging on the UI thread and waits for it to finish before the
                // connection is flagged closed.
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    CommonControls.Code.MainPlayer.Database.cPostGresDatabase.LogError(ex);
                }));

                // Each catch block logs the error and marks the connection as closed in the same
                // way.
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (IOException ex)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    CommonControls.Code.MainPlayer.Database.cPostGresDatabase.LogError(ex);
                }));

                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (DatabaseCOM.UnrecognisedPglException ex)
            {
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    CommonControls.Code.MainPlayer.Database.cPostGresDatabase.LogError(ex);
                }));

                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (Exception ex)
            {
                // The general handler must come after the specific ones, because C# rejects a
                // catch that is already covered by an earlier, more general catch.
                Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    CommonControls.Code.MainPlayer.Database.cPostGresDatabase.LogError(ex);
                }));

                axPlayerController.annotations.CurrentConnectionOpen = false;
            }


        }

        private void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }


        // Update the progress of the export
        private void UpdateProgress(int iPerCent)
        {
            // Invoked from the export's progress callback; marshalling through the dispatcher lets
            // the callback touch the controls from any thread. For example, 42 sets the bar to 42
            // and the text to "42% complete".
            Application.Current.Dispatcher.Invoke(() =>
            {
                Progress.Value = iPerCent;
                tbProgress.Text = iPerCent.ToString() + "% complete";
            }, System.Windows.Threading.DispatcherPriority.Normal);
        }

        public class Commands
        {
            /// <summary>
            /// Routed command whose owner type is this dialog, so it can be referenced from its
            /// markup.
            /// </summary>
            public static readonly RoutedUICommand CancelExportCmd = new RoutedUICommand("Cancel Export", "CancelExport", typeof(ExportWorkspaceDialog));
        }

        private void Export_Click(object sender, RoutedEventArgs e)
        {
            // Disable the cancel button while exporting
            buttonCancel.IsEnabled = false;

            // Counts only rows the user ticked, not the whole list.
            int iNumToBeExported = workspaceExportDetails.Where(x => x.Export).Count();
            // The check is inclusive: exactly 1000 ticked rows triggers the prompt, while 999 does
            // not. The prompt defaults to No, and answering No restores the cancel button and
            // abandons the export.
            if (iNumToBeExported >= m_iNumProjectsToExport)
            {
                MessageBoxResult result = MessageBox.Show(this, String.Format(Strings.ExportCouldTakeLongTime, iNumToBeExported), Strings.ExportProject, MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);

                if (result == MessageBoxResult.No)
                {
                    buttonCancel.IsEnabled = true;
                    return;
                }
            }


            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog();

            saveFileDialog.Filter = "XML files|*.xml|All files (*.*)|*.*";
            saveFileDialog.FilterIndex = 0;
            saveFileDialog.RestoreDirectory = true;

            // A null result from the file dialog counts as false, so dismissing it skips the
            // export but still re-enables the cancel button below.
            if (saveFileDialog.ShowDialogWithoutException().GetValueOrDefault())
            {
                DisplayWaitMessage = true;

                // Clears the progress left over from any earlier export in this dialog.
                Progress.Value = 0;
                tbProgress.Text = "";

                // This local hides the property of the same name; this.exportOptions still refers
                // to the options tree.
                WorkspaceExportOptions exportOptions = new WorkspaceExportOptions();
                // Only the root "Packages" node is passed, and the recursion in
                // SetWorkSpaceExportOptions reaches the rest of the tree. If the tree was never
                // built, the new object keeps its own defaults.
                if (this.exportOptions != null)
                    ExportOptions.SetWorkSpaceExportOptions(this.exportOptions[0], exportOptions); // SET all of our export options, including which objects db objects we wish to export 

                // Save our date range in the export options object
                exportOptions.StartDate = StartDate;
                exportOptions.EndDate = EndDate;

                // If we have the only include within date range  checkbox checked then we need to remove the above date settings
                if (cbOnlyIncludeMessagesWithinDateRange.IsChecked == false)
                {
                    // An unchecked box widens the range to every possible date. A null
                    // (indeterminate) state falls through to the else branch and keeps the chosen
                    // dates.
                    exportOptions.StartDate = DateTime.MinValue;
                    exportOptions.EndDate = DateTime.MaxValue;
                }
                else
                {
                    // An end date that was never set becomes open-ended. For example, a start date
                    // of 1 Jan with no end date exports everything from 1 Jan onward.
                    if (EndDate == DateTime.MinValue)
                    {
                        exportOptions.EndDate = DateTime.MaxValue;
                    }
                }


                // The result is a status string: "1" means success, "2" means cancelled, and any
                // other value is shown to the user as the failure text.
                string result = axPlayerController.annotations.ExportWorkspace(saveFileDialog.FileName, workspaceExportDetails, exportOptions, (i) => { UpdateProgress(i); });
                if (result == "1")
                {
                    try
                    {
                        // Copy the dependency files required for loading the exported files.
                        ExportOptions.CopyDependencyFiles(Path.GetDirectoryName(saveFileDialog.FileName));
                        // Success is reported only after the report files are copied, so a copy
                        // failure is shown as a failed export with the exception message.
                        MessageBox.Show(this, Strings.SuccessExportProject, Strings.ExportProject);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(this, String.Format(Strings.FailedExportReason, ex.Message), Strings.ExportProject);
                    }
                }
                else if (result == "2")
                    MessageBox.Show(this, Strings.CancelledExport, Strings.ExportProject);
                else
                    MessageBox.Show(this, String.Format(Strings.FailExportProject, result), Strings.ExportProject);


                // Runs after every result branch, so the wait message is always cleared once
                // ExportWorkspace returns normally.
                DisplayWaitMessage = false;
            }

            // Enable the cancel button  again
            buttonCancel.IsEnabled = true;
        }

        // Set all projects to been selected or non-selected
        private void SelectAllForExport(bool bSelected)
        {
            // Setting Export on each row changes the row objects in place; the collection itself
            // is not replaced.
            if (workspaceExportDetails.Count > 0)
            {
                foreach (WorkspaceExportDetails ws in workspaceExportDetails)
                {
                    ws.Export = bSelected;
                }
            }


            // The Export button follows the select-all state directly, without recounting the
            // rows.
            if (bSelected)
                ExportButton.IsEnabled = true;
            else
                ExportButton.IsEnabled = false;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SelectAllForExport(true);
        }
        private void CheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            SelectAllForExport(false);
        }

        private void RenameProject_Click(object sender, RoutedEventArgs e)
        {
            // Walks from the clicked menu item to its context menu and then to the name TextBlock
            // the menu opened on. From there it climbs to the grid row to flag that row's item as
            // being edited.
            var item = (MenuItem)sender;
            if (item != null)
            {
                var menu = (ContextMenu)item.Parent;
                if (menu != null)
                {
                    var tbName = (TextBlock)menu.PlacementTarget;
                    if (tbName != null)
                    {
                        // The row's Item is the bound WorkspaceExportDetails for that line of the
                        // grid.
                        DataGridRow parentRow = IXVELIO.WPF.Transversing.UIElementExtension.FindParent<DataGridRow>(tbName);
                        if (parentRow != null)
                            (parentRow.Item as WorkspaceExportDetails).EditingName = true;
                    }

                }
            }
        }

        /// <summary>
        /// Leaving the edit box commits the typed name and ends editing for that row.
        /// </summary>
        private void tbEditName_LostFocus(object sender, RoutedEventArgs e)
        {
            TextBox tbEditName = (TextBox)sender;
            if (tbEditName != null)
            {
                DataGridRow parentRow = IXVELIO.WPF.Transversing.UIElementExtension.FindParent<DataGridRow>(tbEditName);
                if (parentRow != null)
                {
                    WorkspaceExportDetails workspaceExportDetails = parentRow.Item as WorkspaceExportDetails;
                    workspaceExportDetails.Name = tbEditName.Text;
                    workspaceExportDetails.EditingName = false;
                }
            }
        }

        /// <summary>
        /// Return commits the name but leaves EditingName set; editing ends only when the box loses
        /// focus.
        /// </summary>
        private void tbEditName_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.Return)
            {
                TextBox tbEditName = (TextBox)sender;
                if (tbEditName != null)
                {
                    DataGridRow parentRow = IXVELIO.WPF.Transversing.UIElementExtension.FindParent<DataGridRow>(tbEditName);
                    if (parentRow != null)
                    {
                        WorkspaceExportDetails workspaceExportDetails = parentRow.Item as WorkspaceExportDetails;
                        workspaceExportDetails.Name = tbEditName.Text;
                    }
                }
            }
        }

        private void tbEditName_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (Visibility == Visibility.Visible)
            {
                var tb = sender as TextBox;
                if (tb != null)
                {
                    // Deferring to Render priority runs the focus call after the current layout
                    // pass, and the caret is then moved to the end of the existing text.
                    Dispatcher.BeginInvoke((Action)(() =>
                    {
                        Keyboard.Focus(tb);
                        tb.CaretIndex = tb.Text.Length;
                    }), System.Windows.Threading.DispatcherPriority.Render);

                }
            }
        }




        private void OptionsButton_Click(object sender, RoutedEventArgs e)
        {
        }



        /// <summary>
        /// Enables Export when at least one row is ticked; the loop stops at the first ticked row
        /// it finds.
        /// </summary>
        private void SetExportButtonEnabledState()
        {
            bool bProjectSelected = false;
            foreach (WorkspaceExportDetails ws in workspaceExportDetails)
            {
                if (ws.Export)
                {
                    bProjectSelected = true;
                    break;
                }
            }

            if (bProjectSelected)
                ExportButton.IsEnabled = true;
            else
                ExportButton.IsEnabled = false;
        }

        /// <summary>
        /// Runs after each per-row checkbox click, so the button tracks the current selection.
        /// </summary>
        private void CheckBox_Click(object sender, RoutedEventArgs e)
        {
            SetExportButtonEnabledState();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The tree is built only if nothing was assigned beforehand, so a caller can supply
            // its own options list before the window loads.
            if (this.exportOptions == null)
            {
                this.exportOptions = ExportOptions.SetTree();
            }
            treeViewExportOptions.ItemsSource = exportOptions;
        }

        private void ButtonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Sets the static CancelExport flag on IrisDB.WorkspacesExporter and shows a waiting
            // message in the progress text.
            tbProgress.Text = "Cancelling. Please wait...";
            
            // Cancel the export 
            IrisDB.WorkspacesExporter.CancelExport = true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the handler to a local means a subscriber removed between the null check and
            // the call cannot cause a null invocation.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    /// <summary>
    /// One node of the export options tree. Each node holds a display name, a matching identifier,
    /// a tri-state check and its children, and a change to one node's check state spreads both down
    /// to its children and up to its parents.
    /// </summary>
    public class ExportOptions : INotifyPropertyChanged
    {
        #region Fields, Properties

        private string _identifier;

        /// <summary>
        /// SetWorkSpaceExportOptions matches this identifier, the second constructor argument,
        /// rather than the display name.
        /// </summary>
        public string Identifier
        {
            get { return _identifier; }
            set
            {
                if (string.Equals(_identifier, value, StringComparison.Ordinal))
                    return;
                this._identifier = value;
                NotifyPropertyChanged("Identifier");
            }
        }

        private string _name;

        /// <summary>
        /// Text shown in the tree; only the constructor sets it.
        /// </summary>
        public string Name
        {
            get { return _name; }
            private set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal))
                    return;
                this._name = value;
                NotifyPropertyChanged("Name");
            }
        }

        private List<ExportOptions> _children;


        /// <summary>
        /// Created empty by the constructor, so the nodes built here always have a non-null list.
        /// </summary>
        public List<ExportOptions> Children
        {
            get { return _children; }
            private set
            {
                if (Equals(this._children, value))
                    return;
                _children = value;
                NotifyPropertyChanged("Children");
            }
        }

        private bool _initiallySelected;

        public bool IsInitiallySelected
        {
            get { return _initiallySelected; }
            private set
            {
                if (_initiallySelected == value)
                    return;
                _initiallySelected = value;
                NotifyPropertyChanged("IsInitiallySelected");
            }
        }        
        #region IsChecked

        /// <summary>
        /// Null means the children are mixed; true and false mean all are checked or all are
        /// unchecked.
        /// </summary>
        private bool? _isChecked = false;

        public bool? IsChecked
        {
            get { return _isChecked; }
            set
            {
                if (Nullable.Equals(_isChecked, value))
                    return;
                // Setting the value through the property spreads it both to children and to the
                // parent.
                SetIsChecked(value, true, true);
                NotifyPropertyChanged("IsChecked");
            }
        }

        /// <summary>
        /// Copies this node's check state into the matching flag of workspaceExportOptions, then
        /// recurses into each child that has a children list. Identifiers that no case matches set
        /// nothing.
        /// </summary>
        public static void SetWorkSpaceExportOptions(ExportOptions exportOption, WorkspaceExportOptions workspaceExportOptions)
        {
            string sIdentifier = exportOption.Identifier;
            switch (sIdentifier)
            {
                case "Packages":
                    // A partly checked node (null) counts as included. For example, unticking only
                    // Drawings leaves Annotations null, so Annotations is still exported while
                    // AnnotationDrawings is false.
                    workspaceExportOptions.Packages = exportOption.IsChecked ?? true;
                    break;
                case "MessageBoard":
                    workspaceExportOptions.MessageBoard = exportOption.IsChecked ?? true;
                    break;
                case "Annotations":
                    workspaceExportOptions.Annotations = exportOption.IsChecked ?? true;
                    break;
                case "Messages": // Message Board Messages
                    workspaceExportOptions.MessageBoardMessages = exportOption.IsChecked ?? true;
                    break;
                case "Message Board Thumbnails":
                    workspaceExportOptions.MessageBoardThumbnails = exportOption.IsChecked ?? true;
                    break;

                case "Annotation Messages":
                    workspaceExportOptions.AnnotationMessages = exportOption.IsChecked ?? true;
                    break;
                case "Annotation Drawings":
                    workspaceExportOptions.AnnotationDrawings = exportOption.IsChecked ?? true;
                    break;
                case "Annotation Message Thumbnails":
                    workspaceExportOptions.AnnotationMessageThumbnails = exportOption.IsChecked ?? true;
                    break;
                default:
                    break;
            }
            foreach( var child in exportOption.Children)
            {
                if( child.Children != null)
                {
                    SetWorkSpaceExportOptions(child, workspaceExportOptions);
                }
            }
        }


        /// <summary>
        /// Stores the value and pushes a definite value down to every descendant. Then it asks the
        /// parent to re-derive its state from its children.
        /// </summary>
        private void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            if (Nullable.Equals(value, this._isChecked))
                return;

            this._isChecked = value;
            // A null value is never pushed down, because a mixed state describes the children and
            // must not overwrite them.
            if (updateChildren && this._isChecked.HasValue)
                Children.ForEach(c => c.SetIsChecked(this._isChecked, true, false));
            // Children are updated with updateParent false, so the parent is re-evaluated once, by
            // the node that started the change, rather than once per child.
            if (updateParent && _parent != null)
                _parent.VerifyCheckedState();
            this.NotifyPropertyChanged("IsChecked");
        }

        private void VerifyCheckedState()
        {
            // Scans the children. The parent takes the first child's state if every child agrees,
            // otherwise null. For example, true, false, true gives null. A node with no children
            // yields null.
            bool? state = null;
            for (int i = 0; i < Children.Count; ++i)
            {
                bool? current = Children[i].IsChecked;
                if (i == 0)
                    state = current;
                else if (state != current)
                {
                    state = null;
                    break;
                }
            }
            // The recomputed state is not pushed back down, but it keeps climbing to this node's
            // own parent.
            this.SetIsChecked(state, false, true);
        }
        #endregion

        /// <summary>
        /// Links each child to its parent and initializes the child's subtree first. It then checks
        /// the child, and each child checked re-evaluates the parent. For Packages, the state is
        /// null after Annotations is checked and becomes true once Message Board is checked too, so
        /// the whole tree ends up checked.
        /// </summary>
        private void Initialize()
        {
            foreach (ExportOptions child in Children)
            {
                child._parent = this;
                child.Initialize();
                child.IsChecked = true;
            }
        }
        #endregion // Properties

        #region Constructors
        /// <summary>
        /// Private, so nodes are created only by SetTree, with an empty children list.
        /// </summary>
        private ExportOptions(string name, string sIdentifier)
        {
            Name = name;
            Children = new List<ExportOptions>();
            Identifier = sIdentifier;
        }

        /// <summary>
        /// Set only by Initialize; a root keeps null, which stops the upward update in
        /// SetIsChecked.
        /// </summary>
        ExportOptions _parent;

        /// <summary>
        /// These names are resolved against the application directory in CopyDependencyFiles.
        /// </summary>
        const string sReportsDirName = "Reports";
        const string sReportXSLFileName = "Report.xsl";


        #endregion // Constructors

        #region Methods, Delegates, etc...
        //Set up the tree
        public static List<ExportOptions> SetTree()
        {

            // Builds the tree with Packages at the root. Annotations holds Drawings, Messages and
            // thumbnails, and Message Board holds messages and thumbnails. Only the root is
            // returned in the list.
            List<ExportOptions> pExportOptions = new List<ExportOptions>();

            ExportOptions Packages = new ExportOptions("Packages", "Packages");

            pExportOptions.Add(Packages);



            ExportOptions MessageBoard = new ExportOptions("Message Board", "MessageBoard");
            ExportOptions AnnotationsLevel = new ExportOptions("Annotations", "Annotations");
            Packages.Children.Add(AnnotationsLevel);
            Packages.Children.Add(MessageBoard);

            ExportOptions boardThumbnails = new ExportOptions("MessageBoardThumbnails", "Message Board Thumbnails");

            ExportOptions boardMessage = new ExportOptions("Message Board Messages", "Messages");
            MessageBoard.Children.Add(boardMessage);
            MessageBoard.Children.Add(boardThumbnails);

            ExportOptions annotationMessage = new ExportOptions("Messages", "Annotation Messages");

            ExportOptions drawings = new ExportOptions("Drawings", "Annotation Drawings");

            ExportOptions annotationThumbnails = new ExportOptions("AnnotationMessageThumbnails", "Annotation Message Thumbnails");

            AnnotationsLevel.Children.Add(drawings);
            AnnotationsLevel.Children.Add(annotationMessage);
            AnnotationsLevel.Children.Add(annotationThumbnails);

            // Initialize must run after every child is attached, because it sets the parent links
            // and the checks by walking Children.
            Packages.Initialize();

            return pExportOptions;
        }

        public static List<string> GetTree()
        {

            List<string> pExportTree = new List<string>();

            return pExportTree;
        }

        //Notify us
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged for the named property when there are subscribers.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }


        /// <summary>
        /// Copy the report files from the application directory to sDir
        /// </summary>
        /// <param name="sDir"></param>
        public static void CopyDependencyFiles(string sDir)
        {
            // The source folder is the directory of the running assembly, not the current working
            // directory.
            string sAppDir = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            IXVELIO.IO.DirectoryHelper.DirectoryCopy(Path.Combine(sAppDir, sReportsDirName), sDir, true, true);
            // The overwrite flag lets the XSL file replace a copy already in the export folder.
            // Any exception here propagates to the caller.
            File.Copy(Path.Combine(sAppDir, sReportXSLFileName), Path.Combine(sDir, sReportXSLFileName), true);
        }
        #endregion // Methods
    }
}
