/*
 * A user control that lists docking layouts from one data source (local, online user, online group
 * or predefined) in a DataGrid template part and offers save, apply, remove, rename, export and
 * import on the selection. SourceType drives every decision: it sets which commands may run, picks
 * the local or workspace branch, maps ONLINE_GROUP to SaveType.GROUP (otherwise USER), and through
 * the control's own PropertyChanged handler rebuilds the command labels. Each action method first
 * returns while the shared online loading process is running. It then reads the DG_Layouts
 * selection, asks for confirmation only in GUI mode, and hands the work to MainDockingManager or
 * the project's docking layout manager. DG_Layouts is assigned in OnApplyTemplate, so the commands
 * depend on the template having been applied.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Input;

using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.ProgramPattern;
using IXVELIO.WPF.Windows.RWindow;
using CommonControls.Code.MainPlayer.AnnotationProject;
using static CommonControls.Code.MainPlayer.AnnotationProject.DockingLayoutManager;
using IXVELIO.DataTypeHandle;
using static CommonControls.Code.MainPlayer.Database.cPostGresDatabase;


namespace CommonControls.Controls.MainPlayer.DockingLayoutManage.LayoutManage
{
    /// <summary>
    /// Interaction logic for LayoutManage.xaml
    /// </summary>
    public partial class LayoutManage : System.Windows.Controls.UserControl, INotifyPropertyChanged
    {
        #region INotifyPropertyChanged

        /// <summary>
        /// Raised for this control's own properties. The constructor also subscribes this control
        /// to it, so it can react to SourceType changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        #region control's name

        /// <summary>
        /// Template part name read in OnApplyTemplate to locate the layout grid.
        /// </summary>
        public class ControlsName
        {
            public const string DG_Layouts = "DG_Layouts";
        }

        #endregion

        #region nested class 

        /// <summary>
        /// ONLINE and ONLINE_GROUP share the workspace code paths and differ only in the SaveType
        /// they pass on. PREDEFINED is read-only and supports only applying a layout.
        /// </summary>
        public enum DataSourceType
        {
            LOCAL,
            ONLINE,
            PREDEFINED,
            ONLINE_GROUP
        }

        //nested class: commands

        public class Commands
        {
            /// <summary>
            /// The routed commands are owned by LayoutManage and bound to their handlers in the
            /// constructor, so the buttons and menu items that raise them must sit inside this
            /// control.
            /// </summary>
            public static readonly RoutedUICommand SaveCurrentLayoutAsNew
                = new RoutedUICommand(@"SaveCurrentLayoutAsNew", @"SaveCurrentLayoutAsNew", typeof(LayoutManage));
            public static readonly RoutedUICommand SaveCurrentLayoutToSelected
                = new RoutedUICommand(@"SaveCurrentLayoutToSelected", @"SaveCurrentLayoutToSelected", typeof(LayoutManage));
            public static readonly RoutedUICommand ApplySelectedToCurrent
                = new RoutedUICommand(@"ApplySelectedToCurrent", @"ApplySelectedToCurrent", typeof(LayoutManage));
            public static readonly RoutedUICommand RemoveSelected
                = new RoutedUICommand(@"RemoveSelected", @"RemoveSelected", typeof(LayoutManage));
            public static readonly RoutedUICommand RenameSelected
                = new RoutedUICommand(@"RenameSelected", @"RenameSelected", typeof(LayoutManage));
            public static readonly RoutedUICommand ExportSelected
                = new RoutedUICommand(@"ExportSelected", @"ExportSelected", typeof(LayoutManage));
            public static readonly RoutedUICommand Import
               = new RoutedUICommand(@"Import", @"Import", typeof(LayoutManage));
        }

        /// <summary>
        /// Bindable set of command labels. UpdateCommandDisplayText replaces the whole instance
        /// rather than changing it, so bindings see one change of commandDisplayText per source
        /// switch.
        /// </summary>
        public class CommandDisplayText : INotifyPropertyChanged
        {
            private string saveCurrentLayoutAsNew;
            public string SaveCurrentLayoutAsNew
            {
                get { return saveCurrentLayoutAsNew; }
                set
                {   
                    // The static string.Equals is an ordinal comparison that accepts null on
                    // either side. An unchanged value raises no notification, and every setter
                    // below follows the same pattern.
                    if (string.Equals(saveCurrentLayoutAsNew, value))
                    {
                        return;
                    }
                    else
                    {
                        saveCurrentLayoutAsNew = value;
                        OnPropertyChanged(@"SaveCurrentLayoutAsNew");
                    }
                }
            }
            private string saveCurrentLayoutToSelected;
            public string SaveCurrentLayoutToSelected
            {
                get { return saveCurrentLayoutToSelected; }
                set
                {
                    if (string.Equals(saveCurrentLayoutToSelected, value))
                    {
                        return;
                    }
                    else
                    {
                        saveCurrentLayoutToSelected = value;
                        OnPropertyChanged(@"SaveCurrentLayoutToSelected");
                    }
                }
            }
            private string applySelectedToCurrent;
            public string ApplySelectedToCurrent
            {
                get { return applySelectedToCurrent; }
                set
                {
                    if (string.Equals(applySelectedToCurrent, value))
                    {
                        return;
                    }
                    else
                    {
                        applySelectedToCurrent = value;
                        OnPropertyChanged(@"ApplySelectedToCurrent");
                    }
                }
            }
            private string removeSelected;
            public string RemoveSelected
            {
                get { return removeSelected; }
                set
                {
                    if (string.Equals(removeSelected, value))
                    {
                        return;
                    }
                    else
                    {
                        removeSelected = value;
                        OnPropertyChanged(@"RemoveSelected");
                    }
                }
            }
            private string renameSelected;
            public string RenameSelected
            {
                get { return renameSelected; }
                set
                {
                    if (string.Equals(renameSelected, value))
                    {
                        return;
                    }
                    else
                    {
                        renameSelected = value;
                        OnPropertyChanged(@"RenameSelected");
                    }
                }
            }
            private string exportSelected;
            public string ExportSelected
            {
                get { return exportSelected; }
                set
                {
                    if (string.Equals(exportSelected, value))
                    {
                        return;
                    }
                    else
                    {
                        exportSelected = value;
                        OnPropertyChanged(@"ExportSelected");
                    }
                }
            }
            private string import;
            public string Import
            {
                get { return import; }
                set
                {
                    if (string.Equals(import, value))
                    {
                        return;
                    }
                    else
                    {
                        import = value;
                        OnPropertyChanged(@"Import");
                    }
                }
            }
            /// <summary>
            /// Raised by each label setter. Labels are filled before the instance is published, so
            /// these notifications normally go unobserved.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(string propertyName)
            {
                this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion


        #region dependency property

        /// <summary>
        /// True only for PREDEFINED. Save, remove, rename, export and import each stop early when
        /// it is set, leaving apply as the only working action.
        /// </summary>
        public bool CanApplyOnly
        {
            get
            {
                return SourceType == DataSourceType.PREDEFINED;
            }
        }

        /// <summary>
        /// Groups both online variants. For example, ONLINE_GROUP gives true here, and
        /// SaveType.GROUP is chosen later.
        /// </summary>
        public bool IsOnlineSourceType
        {
            get
            {
                return SourceType == DataSourceType.ONLINE || SourceType == DataSourceType.ONLINE_GROUP;
            }
        }

        /// <summary>
        /// Only online sources wait for the shared loader. For LOCAL or PREDEFINED this is false
        /// even while an online load runs, so local actions are never blocked by it.
        /// </summary>
        public bool IsLayoutsLoading
        {
            get
            {
                if (IsOnlineSourceType)
                {
                    var taskProcess = AnnotationProjectManager.Instance.dockingLayoutManager.loadLayoutsTaskProcess;

                    return taskProcess.isRunning;
                }
                else
                {
                    return false;
                }
            }
        }

        private CommandDisplayText _commandDisplayText;
        /// <summary>
        /// CommandDisplayText keeps reference equality, so each new instance built by
        /// UpdateCommandDisplayText differs from the old one and raises a notification.
        /// </summary>
        public CommandDisplayText commandDisplayText
        {
            get { return _commandDisplayText; }
            set
            {
                if (Equals(_commandDisplayText, value))
                {
                    return;
                }
                else
                {
                    _commandDisplayText = value;
                    OnPropertyChanged(@"commandDisplayText");
                }
            }
        }

        /// <summary>
        /// Besides SourceType itself, the setter announces the three derived flags, since they are
        /// computed from it and have no setters of their own. SourceType is raised last, so the
        /// label rebuild in LayoutManage_PropertyChanged runs after the flags are announced.
        /// </summary>
        private DataSourceType _sourceType;
        public DataSourceType SourceType
        {
            get
            {
                return _sourceType;
            }
            set
            {
                if (_sourceType == value)
                {
                    return;
                }

                _sourceType = value;

                OnPropertyChanged(nameof(CanApplyOnly));
                OnPropertyChanged(nameof(IsOnlineSourceType));
                OnPropertyChanged(nameof(IsLayoutsLoading));
                OnPropertyChanged(nameof(SourceType));
            }
        }

        #endregion

        #region constructor

        static LayoutManage()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LayoutManage), new FrameworkPropertyMetadata(typeof(LayoutManage)));
        }

        /// <summary>
        /// _sourceType already holds LOCAL, the enum's zero value, so this assignment returns early
        /// without notifying. For that reason the labels are built by the explicit
        /// UpdateCommandDisplayText call that follows.
        /// </summary>
        public LayoutManage()
        {

            //bindings for commands.
            this.SourceType = DataSourceType.LOCAL;
            UpdateCommandDisplayText();

            // Each command gets an Execute handler and a CanExecute handler. The CanExecute side
            // decides from SourceType and the grid selection, not from the loading state, which
            // only the action methods check.
            this.CommandBindings.Add(
                new CommandBinding(Commands.SaveCurrentLayoutAsNew,
                    SaveCurrentLayoutAsNew_Executed, SaveCurrentLayoutAsNew_CanExecute)
            );

            this.CommandBindings.Add(
                new CommandBinding(Commands.SaveCurrentLayoutToSelected,
                    SaveCurrentLayoutToSelected_Executed, SaveCurrentLayoutToSelected_CanExecute)
            );

            this.CommandBindings.Add(
                new CommandBinding(Commands.ApplySelectedToCurrent,
                    ApplySelectedToCurrent_Executed, ApplySelectedToCurrent_CanExecute)
            );

            this.CommandBindings.Add(
                new CommandBinding(Commands.RemoveSelected,
                    RemoveSelected_Executed, RemoveSelected_CanExecute)
            );

            this.CommandBindings.Add(
                new CommandBinding(Commands.RenameSelected,
                    RenameSelected_Executed, RenameSelected_CanExecute)
            );

            this.CommandBindings.Add(
                new CommandBinding(Commands.ExportSelected,
                    ExportSelected_Executed, ExportSelected_CanExecute)
            );

            this.CommandBindings.Add(
                new CommandBinding(Commands.Import,
                    Import_Executed, Import_CanExecute)
            );

            // Subscribed after the initial setup, so only later changes, such as a SourceType set
            // from XAML, rebuild the labels.
            PropertyChanged += LayoutManage_PropertyChanged;

            InitializeComponent();
        }

        private void LayoutManage_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(SourceType))
            {
                UpdateCommandDisplayText();
            }
        }

        #endregion


        #region xaml depend functions and variables

        /// <summary>
        /// Null until OnApplyTemplate runs. Every command handler reads the selection through it.
        /// </summary>
        private DataGrid DG_Layouts;

        /// <summary>
        /// LOCAL takes the _Local strings and both online types take the _Workspace strings; export
        /// and import share one label. PREDEFINED matches neither branch, so every label stays null
        /// in that mode.
        /// </summary>
        private void UpdateCommandDisplayText()
        {
            CommandDisplayText cmdDisplayText = new CommandDisplayText();
            if (SourceType == DataSourceType.LOCAL)
            {
                cmdDisplayText.SaveCurrentLayoutAsNew = CommonControls.resources.Strings.DockingLayoutManage_SaveCurrentLayoutAsNew_Local;
                cmdDisplayText.SaveCurrentLayoutToSelected = CommonControls.resources.Strings.DockingLayoutManage_SaveCurrentLayoutToSelected_Local;
                cmdDisplayText.ApplySelectedToCurrent = CommonControls.resources.Strings.DockingLayoutManage_ApplySelectedToCurrent_Local;
                cmdDisplayText.RemoveSelected = CommonControls.resources.Strings.DockingLayoutManage_RemoveSelected_Local;
                cmdDisplayText.RenameSelected = CommonControls.resources.Strings.DockingLayoutManage_RenameSelected_Local;
                cmdDisplayText.ExportSelected = CommonControls.resources.Strings.DockingLayoutManage_Export;
                cmdDisplayText.Import = CommonControls.resources.Strings.DockingLayoutManage_Import;
            }
            else if (IsOnlineSourceType)
            {
                cmdDisplayText.SaveCurrentLayoutAsNew = CommonControls.resources.Strings.DockingLayoutManage_SaveCurrentLayoutAsNew_Workspace;
                cmdDisplayText.SaveCurrentLayoutToSelected = CommonControls.resources.Strings.DockingLayoutManage_SaveCurrentLayoutToSelected_Workspace;
                cmdDisplayText.ApplySelectedToCurrent = CommonControls.resources.Strings.DockingLayoutManage_ApplySelectedToCurrent_Workspace;
                cmdDisplayText.RemoveSelected = CommonControls.resources.Strings.DockingLayoutManage_RemoveSelected_Workspace;
                cmdDisplayText.RenameSelected = CommonControls.resources.Strings.DockingLayoutManage_RenameSelected_Workspace;
                cmdDisplayText.ExportSelected = CommonControls.resources.Strings.DockingLayoutManage_Export;
                cmdDisplayText.Import = CommonControls.resources.Strings.DockingLayoutManage_Import;
            }

            commandDisplayText = cmdDisplayText;
        }

        public override void OnApplyTemplate()
        {
            // An as-cast, so a missing or differently typed part leaves DG_Layouts null.
            DG_Layouts = this.GetTemplateChild(ControlsName.DG_Layouts) as DataGrid;

            base.OnApplyTemplate();
        }

        /// <summary>
        /// Only opens a dialog, and the dialog performs the save. Local uses a fixed 350×150
        /// window. Online uses 350×300 and sets the dialog's saveType first: GROUP for
        /// ONLINE_GROUP, otherwise USER. SizeToContent.Manual keeps these sizes fixed.
        /// </summary>
        private void SaveCurrentLayoutAsNew()
        {
            if (IsLayoutsLoading)
            {
                return;
            }

            if (CanApplyOnly)
            {
                //read-only data source type, so no save at all.
                return;
            }

            if (SourceType == DataSourceType.LOCAL)
            {
                SaveCurrentLayoutAsNew_Local saveDialog = new SaveCurrentLayoutAsNew_Local();
                RWindow saveWin = RWindow.WindowWrapper(saveDialog, Window.GetWindow(this));
                saveWin.Width = 350;
                saveWin.Height = 150;
                saveWin.SizeToContent = SizeToContent.Manual;
                saveWin.Title = CommonControls.resources.Strings.DockingLayoutManage_SaveCurrentLayoutAsNew_Local_DialogTitle;
                saveWin.ShowDialog();
            }
            else if (IsOnlineSourceType)
            {
                SaveCurrentLayoutAsNew_Workspace saveDialog = new SaveCurrentLayoutAsNew_Workspace();
                saveDialog.saveType = SaveType.USER;
                if (SourceType == DataSourceType.ONLINE_GROUP)
                {
                    saveDialog.saveType = SaveType.GROUP;
                }
                RWindow saveWin = RWindow.WindowWrapper(saveDialog, Window.GetWindow(this));
                saveWin.Width = 350;
                saveWin.Height = 300;
                saveWin.SizeToContent = SizeToContent.Manual;
                saveWin.Title = CommonControls.resources.Strings.DockingLayoutManage_SaveCurrentLayoutAsNew_Workspace_DialogTitle;
                saveWin.ShowDialog();
            }
        }
        /// <summary>
        /// Needs exactly one selected row of the type that belongs to the current source; any other
        /// row type makes it return silently. Local confirmations name the file name and online
        /// ones the description. Outside GUI mode the save goes ahead without a prompt and without
        /// result messages.
        /// </summary>
        private void SaveCurrentLayoutToSelected()
        {
            if (IsLayoutsLoading)
            {
                return;
            }

            if (CanApplyOnly)
            {
                //read-only data source type, so no save at all.
                return;
            }
            System.Collections.IList selectedItems = DG_Layouts.GetSelectedItems();


            if(selectedItems.Count != 1)
            {
                //no item or more than one item selectede 
                return;
            }

            if (SourceType == DataSourceType.LOCAL)
            {
                var selectedLayout = selectedItems[0] as MainDockingManager.LocalDockingLayoutData;
                if (selectedLayout == null)
                {
                    return;
                }

                string selectedName = selectedLayout.filename;
                string warningMessage = string.Format(CommonControls.resources.Strings.DockingLayoutManage_SaveCurrentLayoutToSelected_Local_Confirm_MessageBoxContent, selectedName);
                if (AXPlayerController.Instance().isGUIMode())
                {
                    if (MessageBox.Show(warningMessage, CommonControls.resources.Strings.DockingLayoutManage_SaveCurrentLayoutToSelected_Local_Confirm_MessageBoxTitle, MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
                    {
                        return;
                    }
                }

                // Failures are shown as their exception message in GUI mode and are otherwise
                // dropped, so a headless caller gets no error.
                try
                {
                    MainDockingManager.Instance().SaveCurrentLayoutToSelected_Local(selectedLayout);
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        MessageBox.Show(CommonControls.resources.Strings.DockingLayoutManage_SaveCurrentLayoutToSelected_Local_SaveSuccess_MessageBoxContent, CommonControls.resources.Strings.DockingLayoutManage_SaveCurrentLayoutToSelected_Local_SaveSuccess_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Information);

                    }
                }
                catch (Exception ex)
                {
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        MessageBox.Show(ex.Message, CommonControls.resources.Strings.DockingLayoutManage_SaveCurrentLayoutToSelected_Local_SaveError_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
            else if(IsOnlineSourceType)
            {
                var selectedLayout = selectedItems[0] as MainDockingManager.OnlineDockingLayoutData;
                if (selectedLayout == null)
                {
                    return;
                }
                string selectedName = selectedLayout.description;
                string warningMessage = string.Format(CommonControls.resources.Strings.DockingLayoutManage_SaveCurrentLayoutToSelected_Workspace_Confirm_MessageBoxContent, selectedName);
                if (AXPlayerController.Instance().isGUIMode())
                {
                    if (MessageBox.Show(warningMessage, CommonControls.resources.Strings.DockingLayoutManage_SaveCurrentLayoutToSelected_Workspace_Confirm_MessageBoxTitle, MessageBoxButton.OKCancel, MessageBoxImage.Warning) != MessageBoxResult.OK)
                    {
                        return;
                    }
                }
                try
                {
                    var annotationProject = AnnotationProjectManager.Instance;
                   
                    SaveType saveType = SaveType.USER;
                    if (SourceType == DataSourceType.ONLINE_GROUP)
                    {
                        saveType = SaveType.GROUP;
                    }
                    // Overwrites the selected online entry with the current layout, under the user
                    // or group scope chosen above.
                    annotationProject.dockingLayoutManager.SaveCurrentLayoutToSelectedLayout(selectedLayout, saveType);

                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        MessageBox.Show(CommonControls.resources.Strings.DockingLayoutManage_SaveCurrentLayoutToSelected_Workspace_SaveSuccess_MessageBoxContent, CommonControls.resources.Strings.DockingLayoutManage_SaveCurrentLayoutToSelected_Workspace_SaveSuccess_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                    }
                }
                catch (DockingLayout_EntryDoesNotExistException)
                {
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        MessageBox.Show(CommonControls.resources.Strings.DockingLayoutManage_LayoutIsDeleted, CommonControls.resources.Strings.DockingLayoutManage_SaveCurrentLayoutToSelected_Workspace_SaveError_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
                catch (Exception ex)
                {
                    if (AXPlayerController.Instance().isGUIMode())
                    {
                        MessageBox.Show(ex.Message, CommonControls.resources.Strings.DockingLayoutManage_SaveCurrentLayoutToSelected_Workspace_SaveError_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                }
            }
        }
        /// <summary>
        /// Public and also used by the hosting DockingLayoutManage to enable its Apply command. It
        /// requires exactly one selected row, whatever the source type.
        /// </summary>
        public bool CanApplySelectedToCurrent()
        {
            System.Collections.IList selectedItems = DG_Layouts.GetSelectedItems();
            return selectedItems != null && selectedItems.Count == 1;
        }
        /// <summary>
        /// Public entry point used by DockingLayoutManage. There is no CanApplyOnly check, so
        /// PREDEFINED layouts can be applied. Example: with PREDEFINED, the single row is cast to
        /// SystemPredefinedDockingLayoutData and passed to ApplySelectedToCurrent_SystemPredefined;
        /// with ONLINE_GROUP, the online branch is taken and ApplySelectedToCurrent_Workspace is
        /// called.
        /// </summary>
        public void ApplySelectedToCurrent()
        {

            if (IsLayoutsLoading)
            {
                return;
            }
            System.Collections.IList selectedItems = DG_Layouts.GetSelectedItems();

            if (!CanApplySelectedToCurrent())
            {
                return;
            }

            if (SourceType == DataSourceType.LOCAL)
            {
                var selectedLayout = selectedItems[0] as MainDockingManager.LocalDockingLayoutData;
                MainDockingManager.Instance().ApplySelectedToCurrent_Local(selectedLayout);
            }
            else if (SourceType == DataSourceType.PREDEFINED)
            {
                var selectedLayout = selectedItems[0] as MainDockingManager.SystemPredefinedDockingLayoutData;
                MainDockingManager.Instance().ApplySelectedToCurrent_SystemPredefined(selectedLayout);
            }
            else if (IsOnlineSourceType)
            {
                var selectedLayout = selectedItems[0] as MainDockingManager.OnlineDockingLayoutData;
                MainDockingManager.Instance().ApplySelectedToCurrent_Workspace(selectedLayout);
            }
        }

        /// <summary>
        /// Accepts one or more rows, and the selected names are joined into a single confirmation
        /// text. dialogResult starts as OK, so outside GUI mode removal goes ahead without asking.
        /// Local rows go through Cast, which requires every row to be a local layout; online rows
        /// go through OfType, which skips rows of other types.
        /// </summary>
        private void RemoveSelected()
        {
            if (IsLayoutsLoading)
            {
                return;
            }

            if (CanApplyOnly)
            {
                //not support delete for pre-defined  data source type.
                return;
            }
            System.Collections.IList selectedItems = DG_Layouts.GetSelectedItems();
            if (selectedItems.Count <= 0)
            {
                return;
            }

            if (SourceType == DataSourceType.LOCAL)
            {
                IEnumerable<MainDockingManager.LocalDockingLayoutData> layouts = selectedItems.Cast<MainDockingManager.LocalDockingLayoutData>();
                var selectedNamesString = layouts.Select(d => d.filename).sJoin(", ", "\"", "", "");
                selectedNamesString = selectedNamesString.TrimQuotes();
                string warningMessage = string.Format(CommonControls.resources.Strings.DockingLayoutManage_RemoveSelected_Local_Confirm_MessageBoxContent, selectedNamesString);
                MessageBoxResult dialogResult = MessageBoxResult.OK;
                if (AXPlayerController.Instance().isGUIMode())
                {
                    dialogResult = MessageBox.Show(warningMessage, CommonControls.resources.Strings.DockingLayoutManage_RemoveSelected_Local_Confirm_MessageBoxTitle, MessageBoxButton.OKCancel, MessageBoxImage.Warning);

                }
                if (dialogResult == MessageBoxResult.OK)
                {
                    MainDockingManager.Instance().RemoveSelected_Local(layouts);
                }

            }
            else if(IsOnlineSourceType)
            {
                var layouts = selectedItems.OfType<MainDockingManager.OnlineDockingLayoutData>();
                var selectedNamesString = layouts.Select(d => d.description).sJoin(", ", "\"", "", "");
                selectedNamesString = selectedNamesString.TrimQuotes();
                string warningMessage = string.Format(CommonControls.resources.Strings.DockingLayoutManage_RemoveSelected_Workspace_Confirm_MessageBoxContent, selectedNamesString);
                MessageBoxResult dialogResult = MessageBoxResult.OK;
                if (AXPlayerController.Instance().isGUIMode())
                {
                    dialogResult = MessageBox.Show(warningMessage, CommonControls.resources.Strings.DockingLayoutManage_RemoveSelected_Workspace_Confirm_MessageBoxTitle, MessageBoxButton.OKCancel, MessageBoxImage.Warning);

                }
                if (dialogResult == MessageBoxResult.OK)
                {
                    try
                    {
                        var annotationProject = AnnotationProjectManager.Instance;

                        SaveType saveType = SaveType.USER;
                        if (SourceType == DataSourceType.ONLINE_GROUP)
                        {
                            saveType = SaveType.GROUP;
                        }
                        
                        // Deletes all the listed online layouts in one call, in the user or group
                        // scope. Errors are reported only in GUI mode.
                        annotationProject.dockingLayoutManager.Delete(layouts, saveType);
                    }
                    catch (Exception ex)
                    {
                        if (AXPlayerController.Instance().isGUIMode())
                        {
                            MessageBox.Show(ex.Message, CommonControls.resources.Strings.DockingLayoutManage_RemoveSelected_Workspace_RemoveError_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Needs exactly one row and hands it to a rename dialog, which performs the rename. The
        /// workspace dialog also gets the save scope (GROUP for ONLINE_GROUP, otherwise USER). Both
        /// dialogs use a fixed 350×150 window.
        /// </summary>
        private void RenameSelected()
        {
            if (IsLayoutsLoading)
            {
                return;
            }

            if (CanApplyOnly)
            {
                //not support rename for pre-defined  data source type.
                return;
            }

            System.Collections.IList selectedItems = DG_Layouts.GetSelectedItems();
            if (selectedItems.Count != 1)
            {
                //according to WPF functions.CanRename, only one item will be validate for rename.
                return;
            }
            if (SourceType == DataSourceType.LOCAL)
            {
                var targetLayout = selectedItems[0] as MainDockingManager.LocalDockingLayoutData;
                RenameLayout_Local renameDialog = new RenameLayout_Local(targetLayout);

                RWindow renameWin = RWindow.WindowWrapper(renameDialog, Window.GetWindow(this));
                renameWin.Width = 350;
                renameWin.Height = 150;
                renameWin.SizeToContent = SizeToContent.Manual;
                renameWin.Title = CommonControls.resources.Strings.DockingLayoutManage_RenameLayout_Local_DialogTitle;
                renameWin.ShowDialog();
            }
            else if(IsOnlineSourceType)
            {
                var targetLayout = selectedItems[0] as MainDockingManager.OnlineDockingLayoutData;
                RenameLayout_Workspace renameDialog = new RenameLayout_Workspace(targetLayout);
                renameDialog.saveType = SaveType.USER;
                if (SourceType == DataSourceType.ONLINE_GROUP)
                {
                    renameDialog.saveType = SaveType.GROUP;
                }

                RWindow renameWin = RWindow.WindowWrapper(renameDialog, Window.GetWindow(this));
                renameWin.Width = 350;
                renameWin.Height = 150;
                renameWin.SizeToContent = SizeToContent.Manual;
                renameWin.Title = CommonControls.resources.Strings.DockingLayoutManage_RenameLayout_Workspace_DialogTitle;
                renameWin.ShowDialog();
            }
        }

        /// <summary>
        /// Works on one or more rows. OfType keeps only rows that match the current source, so rows
        /// of other types are left out of the export. When Export returns false, the method returns
        /// quietly with no message; thrown errors are shown only in GUI mode.
        /// </summary>
        private void ExportSelected()
        {
            if (IsLayoutsLoading)
            {
                return;
            }

            if (CanApplyOnly)
            {
                //not support export for pre-defined data source type.
                return;
            }
            System.Collections.IList selectedItems = DG_Layouts.GetSelectedItems();
            if (selectedItems.Count <= 0)
            {
                return;
            }
            MainDockingManager mainDockingManager = MainDockingManager.Instance();
            try
            {
                bool isSuccess = false;
                if (SourceType == DataSourceType.LOCAL)
                {
                    isSuccess = mainDockingManager.Export(selectedItems.OfType<MainDockingManager.LocalDockingLayoutData>());
                }
                else if (IsOnlineSourceType)
                {
                    isSuccess = mainDockingManager.Export(selectedItems.OfType<MainDockingManager.OnlineDockingLayoutData>());
                }
                if (!isSuccess)
                {
                    return;
                }
                if (AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(CommonControls.resources.Strings.DockingLayout_ExportedSuccess_MessageBoxContent, CommonControls.resources.Strings.DockingLayout_ExportedSuccess_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                }

            }
            catch (Exception ex)
            {
                if (AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(ex.Message, CommonControls.resources.Strings.DockingLayout_ExportedFail_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }

        }

        /// <summary>
        /// Needs no selection. Local import goes through ImportToLocal. Online import passes the
        /// target scope and the owner window to ImportToOnline. A false result ends without any
        /// message.
        /// </summary>
        private void Import()
        {
            if (IsLayoutsLoading)
            {
                return;
            }

            if (CanApplyOnly)
            {
                //not support for pre-defined data source type.
                return;
            }

            MainDockingManager mainDockingManager = MainDockingManager.Instance();
            try
            {
                bool isSuccess = false;
                if (SourceType == DataSourceType.LOCAL)
                {
                    isSuccess = mainDockingManager.ImportToLocal();
                }
                else if (IsOnlineSourceType)
                {
                    SaveType targetType = SaveType.USER;
                    if (SourceType == DataSourceType.ONLINE_GROUP)
                    {
                        targetType = SaveType.GROUP;
                    }

                    isSuccess = mainDockingManager.ImportToOnline(targetType, Window.GetWindow(this));
                }
                if (!isSuccess)
                {
                    return;
                }
                if (AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(CommonControls.resources.Strings.DockingLayout_ImportSuccess_MessageBoxContent, CommonControls.resources.Strings.DockingLayout_ImportedSuccess_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }
            catch (Exception ex)
            {
                if (AXPlayerController.Instance().isGUIMode())
                {
                    MessageBox.Show(ex.Message, CommonControls.resources.Strings.DockingLayout_ImportedFail_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }
        #endregion

        #region Command event handle
        internal void SaveCurrentLayoutAsNew_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SaveCurrentLayoutAsNew();
        }
        /// <summary>
        /// Ignores the selection because saving as new creates an entry, so only the read-only
        /// predefined source disables it.
        /// </summary>
        internal void SaveCurrentLayoutAsNew_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !CanApplyOnly;
        }
        internal void SaveCurrentLayoutToSelected_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SaveCurrentLayoutToSelected();
        }
        internal void SaveCurrentLayoutToSelected_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Saving over a layout needs exactly one target, matching the count check in
            // SaveCurrentLayoutToSelected.
            if (CanApplyOnly)
            {
                e.CanExecute = false;
            }
            else
            {
                System.Collections.IList selectedItems = DG_Layouts.GetSelectedItems();
                e.CanExecute = (selectedItems != null) && (selectedItems.Count == 1);
            }
        }
        internal void ApplySelectedToCurrent_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ApplySelectedToCurrent();
        }
        internal void ApplySelectedToCurrent_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = CanApplySelectedToCurrent();
        }
        internal void RemoveSelected_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            RemoveSelected();
        }
        internal void RemoveSelected_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Removal accepts multiple rows, so it is enabled for any non-empty selection outside
            // PREDEFINED.
            if (CanApplyOnly)
            {
                e.CanExecute = false;
            }
            else
            {
                System.Collections.IList selectedItems = DG_Layouts.GetSelectedItems();
                e.CanExecute = (selectedItems != null) && (selectedItems.Count > 0);
            }
        }
        internal void RenameSelected_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            RenameSelected();
        }
        /// <summary>
        /// Renaming acts on a single layout, so it is enabled only for exactly one selected row.
        /// </summary>
        internal void RenameSelected_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (CanApplyOnly)
            {
                e.CanExecute = false;
            }
            else
            {
                System.Collections.IList selectedItems = DG_Layouts.GetSelectedItems();
                e.CanExecute = (selectedItems != null) && (selectedItems.Count == 1);
            }

        }
        internal void ExportSelected_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ExportSelected();
        }
        /// <summary>
        /// Export accepts a multi-row selection, like removal.
        /// </summary>
        internal void ExportSelected_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (CanApplyOnly)
            {
                e.CanExecute = false;
            }
            else
            {
                System.Collections.IList selectedItems = DG_Layouts.GetSelectedItems();
                e.CanExecute = (selectedItems != null) && (selectedItems.Count > 0);
            }
        }
        internal void Import_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Import();
        }
        /// <summary>
        /// Always enabled, even for PREDEFINED. In that case Import returns early through its
        /// CanApplyOnly check.
        /// </summary>
        internal void Import_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion

        #region resource keys

        /// <summary>
        /// Keys for resources defined in XAML: the list and per-item context menus and the base
        /// icon-button style. They are scoped by the ResourceKeys type, so XAML must reference them
        /// through these same fields.
        /// </summary>
        public static class ResourceKeys
        {
            public static readonly ComponentResourceKey ContextMenu = new ComponentResourceKey(typeof(ResourceKeys), @"ContextMenu");
            public static readonly ComponentResourceKey ContextMenuForItem = new ComponentResourceKey(typeof(ResourceKeys), @"ContextMenuForItem");
            public static readonly ComponentResourceKey StyleIconButtonBase = new ComponentResourceKey(typeof(ResourceKeys), @"StyleIconButtonBase");
        }

        #endregion
    }
}
