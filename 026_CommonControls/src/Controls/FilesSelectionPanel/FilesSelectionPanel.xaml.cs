/*
 * Lets the user build an ordered list of folder paths. A folder picker adds entries, and routed
 * commands remove, clear and reorder the entries selected in a templated DataGrid. The five static
 * commands are bound per instance in the constructor, and Remove, MoveUp and MoveDown are enabled
 * only while the grid has a selection. OnApplyTemplate finds the grid and copies the picker's
 * title and start folder into the dialog, so those values must be set before the template is
 * applied. Adding, removing, counting and moving go through the virtual FileDatas* hooks, which a
 * subclass may override to keep the list elsewhere; Clear works on FileDatas directly.
 */
using Microsoft.WindowsAPICodePack.Dialogs;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CommonControls.Controls.FilesSelectionPanel
{
    /// <summary>
    /// FilesSelectionPanel.xaml 的互動邏輯
    /// </summary>
    public partial class FilesSelectionPanel : UserControl, System.Windows.Markup.IComponentConnector, System.ComponentModel.INotifyPropertyChanged
    {
        #region RoutedUICommand
        /// <summary>
        /// The commands are static and shared by every panel, with labels taken from the localized
        /// resource strings; each instance attaches its own handlers in the constructor.
        /// </summary>
        public static readonly RoutedUICommand CMD_Add = new RoutedUICommand(
            CommonControls.resources.Strings.Add,
            "Add",
            typeof(FilesSelectionPanel)
        );
        public static readonly RoutedUICommand CMD_Clear = new RoutedUICommand(
            CommonControls.resources.Strings.Clear,
            "Clear",
            typeof(FilesSelectionPanel)
        );
        public static readonly RoutedUICommand CMD_Remove = new RoutedUICommand(
            CommonControls.resources.Strings.Remove,
            "Remove",
            typeof(FilesSelectionPanel)
        );
        public static readonly RoutedUICommand CMD_MoveUp = new RoutedUICommand(
            CommonControls.resources.Strings.MoveUp,
            "MoveUp",
            typeof(FilesSelectionPanel)
        );
        public static readonly RoutedUICommand CMD_MoveDown = new RoutedUICommand(
            CommonControls.resources.Strings.MoveDown,
            "MoveDown",
            typeof(FilesSelectionPanel)
        );
        #endregion

        #region Dependency Properties
        /// <summary>
        /// Start folder for the picker. It is read only in OnApplyTemplate, so a later change does
        /// not reach the dialog of a panel whose template is already applied.
        /// </summary>
        public static readonly DependencyProperty FolderBrowserDialogStartLocationProperty =
            DependencyProperty.Register(
                "FolderBrowserDialogStartLocation",
                typeof(string),
                typeof(FilesSelectionPanel),
                new PropertyMetadata((PropertyChangedCallback)null)
            );
        /// <summary>
        /// The list the panel edits. It may start as null: Add then creates an empty collection on
        /// first use, and the null-conditional Clear does nothing.
        /// </summary>
        public static readonly DependencyProperty FileDatasProperty =
            DependencyProperty.Register(
                "FileDatas",
                typeof(System.Collections.ObjectModel.ObservableCollection<string>),
                typeof(FilesSelectionPanel),
                new PropertyMetadata((PropertyChangedCallback)null)
            );
        #endregion

        #region INotifyPropertyChanged
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(String propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region oprop
        private string folderBrowserDialogDescription;
        /// <summary>
        /// Title for the picker. Like the start folder, it is copied into the dialog only when the
        /// template is applied.
        /// </summary>
        public string FolderBrowserDialogDescription
        {
            get
            {
                return this.folderBrowserDialogDescription;
            }
            set
            {
                if (string.Equals(this.folderBrowserDialogDescription, value, StringComparison.Ordinal))
                    return;
                this.folderBrowserDialogDescription = value;
                this.OnPropertyChanged(nameof(FolderBrowserDialogDescription));
            }
        }
        [System.ComponentModel.Bindable(true)]
        public string FolderBrowserDialogStartLocation
        {
            get
            {
                return (string)this.GetValue(FolderBrowserDialogStartLocationProperty);
            }
            set
            {
                // The ordinal check skips SetValue and the notification when the text is
                // unchanged. Bindings that write the dependency property directly bypass this
                // setter and raise no PropertyChanged.
                if (string.Equals(this.FolderBrowserDialogStartLocation, value, StringComparison.Ordinal))
                    return;
                this.SetValue(FolderBrowserDialogStartLocationProperty, (object)value);
                this.OnPropertyChanged(nameof(FolderBrowserDialogStartLocation));
            }
        }
        [System.ComponentModel.Bindable(true)]
        public ObservableCollection<string> FileDatas
        {
            get
            {
                return (ObservableCollection<string>)this.GetValue(FileDatasProperty);
            }
            set
            {
                // Object.Equals compares collection references here. Assigning the same instance
                // is ignored, while a different collection with equal contents still replaces it.
                if (Object.Equals((object)this.FileDatas, (object)value))
                    return;
                this.SetValue(FileDatasProperty, (object)value);
                this.OnPropertyChanged(nameof(FileDatas));
            }
        }

        /// <summary>
        /// One folder-only picker is created per panel and reused by every Add call.
        /// </summary>
        public CommonOpenFileDialog fbd = new CommonOpenFileDialog() { IsFolderPicker = true };
        #endregion

        #region FilesSelectionPanel
        public FilesSelectionPanel()
        {
            this.InitializeComponent();
            this.CommandBindings.Add(
                new CommandBinding(
                    command: CMD_Add,
                    executed: Add_Executed
                )
            );
            this.CommandBindings.Add(
                new CommandBinding(
                    command: CMD_Clear,
                    executed: Clear_Executed
                )
            );
            // Remove, MoveUp and MoveDown get a CanExecute handler, so controls bound to them are
            // disabled while nothing is selected. Add and Clear have no such handler and stay
            // enabled.
            this.CommandBindings.Add(
                new CommandBinding(
                    command: CMD_Remove,
                    executed: Remove_Executed,
                    canExecute: Remove_CanExecute
                )
            );
            this.CommandBindings.Add(
                new CommandBinding(
                    command: CMD_MoveUp,
                    executed: MoveUp_Executed,
                    canExecute: Up_CanExecute
                )
            );
            this.CommandBindings.Add(
                new CommandBinding(
                    command: CMD_MoveDown,
                    executed: MoveDown_Executed,
                    canExecute: Down_CanExecute
                )
            );
        }
        #endregion

        #region OnApplyTemplate
        #region Resource
        public static ResourceKey RK_container
        {
            get
            {
                // The key is created on first read and cached in the static field, so every read
                // returns the same key instance for resource lookups.
                return _RK_container ?? (_RK_container = new ComponentResourceKey(typeof(FilesSelectionPanel), "RK_container"));
            }
        }
        private static ResourceKey _RK_container = null;
        public static ResourceKey RK_container_GENERIC
        {
            get
            {
                return _RK_container_GENERIC ?? (_RK_container_GENERIC = new ComponentResourceKey(typeof(FilesSelectionPanel), "RK_container_GENERIC"));
            }
        }
        private static ResourceKey _RK_container_GENERIC = null;

        public static ResourceKey RK_DataGrid
        {
            get
            {
                return _RK_DataGrid ?? (_RK_DataGrid = new ComponentResourceKey(typeof(FilesSelectionPanel), "RK_DataGrid"));
            }
        }
        private static ResourceKey _RK_DataGrid = null;
        #endregion

        private const string CC_DataGrid = "CC_DataGrid";
        private DataGrid dataGrid;
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The grid is expected as the Content of a ContentControl named CC_DataGrid in the
            // template. If it is not found, dataGrid keeps its previous value, which is null
            // before the first match, and the selection-based commands stay disabled.
            if (this.GetTemplateChild(CC_DataGrid) is ContentControl cc)
            {
                this.dataGrid = cc.Content as DataGrid;
            }
            if (dataGrid != null)
            {
                // Detaching before attaching keeps a single handler when the template is applied
                // more than once to the same grid.
                dataGrid.PreviewKeyDown -= DataGrid_PreviewKeyDown;
                dataGrid.PreviewKeyDown += DataGrid_PreviewKeyDown;
            }
            fbd.Title = FolderBrowserDialogDescription;
            // An empty start location leaves the picker's own default folder in place.
            if (!this.FolderBrowserDialogStartLocation.IsNullOrEmpty())
                fbd.InitialDirectory = FolderBrowserDialogStartLocation;
        }
        #endregion

        #region fe.Listener
        private void DataGrid_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Delete)
            {
                // With a null target the routed command starts at the element with keyboard focus,
                // here inside the grid, and bubbles up to this panel's binding.
                CMD_Remove.Execute(null, null);
                // Marking the key handled keeps the DataGrid from also processing Delete in its
                // own key handling.
                e.Handled = true;
            }
        }
        #endregion

        #region Commands
        internal void Add_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.Add();
        }

        internal void Remove_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            // Returns before touching dataGrid when there is no grid or no selection.
            if (!DataGrid_HasSelectedItems())
                return;
            var items = this.dataGrid.SelectedItems;
            // The step expression leaves i at 0, so each pass reads the first selected item. The
            // loop ends only when SelectedItems.Count reaches zero, which relies on each removal
            // from the list also dropping that item from the grid's selection.
            for (int i = 0; i < items.Count; i--, i++)
            {
                var item = items[i];
                this.FileDatasRemove(item);
            }
            this.dataGrid.Items.Refresh();
        }

        internal void MoveUp_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            Move(isMoveDown: false);
        }

        internal void MoveDown_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            Move(isMoveDown: true);
        }

        internal void Clear_Executed(object sender, System.Windows.Input.ExecutedRoutedEventArgs e)
        {
            this.FileDatas?.Clear();
        }
        #endregion

        #region CanExecute
        internal void Remove_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DataGrid_HasSelectedItems();
        }
        internal void Up_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DataGrid_HasSelectedItems();
        }
        internal void Down_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = DataGrid_HasSelectedItems();
        }
        #endregion

        #region Utility
        private bool DataGrid_HasSelectedItems()
        {
            if (this.dataGrid == null)
                return false;
            if (this.dataGrid.SelectedItems == null)
                return false;
            return this.dataGrid.SelectedItems.Count > 0;
        }
        #endregion

        #region Move
        /// <summary>
        /// Returns the selected entries ordered by their position in the list, or null for an empty
        /// selection, with each position taken from FileDatasIndexOf. Dictionary.Add throws if two
        /// selected entries report the same index, for example equal strings that both resolve to
        /// the first match.
        /// </summary>
        private System.Collections.IList GetSelectedItems_Sorted(bool descending = false)
        {
            var item = this.dataGrid.SelectedItems;
            if (item == null || item.Count <= 0)
                return null;
            Dictionary<int, object> mapping = new Dictionary<int, object>();
            foreach (object obj in item)
            {
                mapping.Add(this.FileDatasIndexOf(obj), obj);
            }
            // Moving down handles the bottom-most entry first and moving up the top-most first.
            // The other order would swap adjacent selected entries back: moving B and C up in
            // A,B,C,D with C first ends as A,B,C,D instead of B,C,A,D.
            if (descending)
                return mapping.OrderByDescending((KeyValuePair<int, object> f) => f.Key).Select((KeyValuePair<int, object> f) => f.Value).ToList<object>();
            else
                return mapping.OrderBy((KeyValuePair<int, object> f) => f.Key).Select((KeyValuePair<int, object> f) => f.Value).ToList<object>();
        }

        private void Move(bool isMoveDown = false)
        {
            var items = this.GetSelectedItems_Sorted(descending: isMoveDown);
            if (items == null || items.Count <= 0)
                return;
            // With every entry selected no entry can change position, so the method stops early.
            if (items.Count == this.FileDatasCount())
                return;

            // Holds the index of an entry that could not move because it was already at the edge.
            // It is cleared once the next item has moved, and passed on when that item stays too.
            int? skip = null;
            // Example moving up in A,B,C,D: with A and B selected, A is at the edge (skip 0), then
            // B's target 0 equals skip, so B stays and skip becomes 1. With A and C selected, A
            // sets skip 0 and C's target 1 differs, so C moves and the list becomes A,C,B,D.
            foreach (var obj in items)
            {
                int foundIdx = this.FileDatasIndexOf(obj);
                // An entry no longer in the list has index -1; it is passed over and leaves skip
                // unchanged.
                if (foundIdx >= 0)
                {
                    int newIdx = foundIdx + (isMoveDown ? 1 : -1);
                    bool isOver = false;
                    if (isMoveDown)
                    {
                        // Moving down is past the edge when the target index equals the count,
                        // e.g. target 4 in a list of 4.
                        isOver = (newIdx > this.FileDatasCount() - 1);
                    }
                    else
                    {
                        isOver = (newIdx < 0);
                    }
                    if (isOver)
                    {
                        skip = foundIdx;
                    }
                    else
                    {
                        if (
                           skip.HasValue
                            &&
                            skip == newIdx
                        )
                        {
                            skip = foundIdx;
                            continue;
                        }

                        this.FileDatasMove(foundIdx, newIdx);

                        skip = null;
                    }
                }
            }
            // Refresh makes the grid re-read the reordered list.
            this.dataGrid.Items.Refresh(); 
        }
        #endregion

        #region Add
        public virtual void Add()
        {
            var fbdRet = this.fbd.ShowDialog();
            // Only an Ok result changes anything; a cancelled dialog leaves the list as it was.
            if (fbdRet == CommonFileDialogResult.Ok)
            {
                var newVal = this.fbd.FileName;
                this.FileDatasIsEmptyThanCreate();
                // The default check uses the collection's string equality, which is
                // case-sensitive, so paths that differ only in letter case are both kept.
                if (this.FileDatasCheckPathExist(newVal))
                {
                    // The duplicate warning appears only in GUI mode; otherwise the repeated path
                    // is dropped without notice.
                    if (CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().isGUIMode())
                    {
                        MessageBox.Show(
                        "The same path is already added.",
                        "Same path exists",
                        MessageBoxButton.OK,
                        MessageBoxImage.Asterisk
                        );
                    }
                    return;
                }
                this.FileDatasAdd(newVal);
            }
        }
        #endregion

        #region Abstract
        /// <summary>
        /// Add, Remove and Move reach the list only through these hooks. Except for the one that
        /// creates the collection, the defaults forward to FileDatas and assume it is not null.
        /// </summary>
        public virtual void FileDatasRemove(object item)
        {
            // The cast to string throws for grid items that are not strings.
            this.FileDatas.Remove((string)item);
        }
        public virtual void FileDatasIsEmptyThanCreate()
        {
            if (this.FileDatas == null)
                this.FileDatas = new System.Collections.ObjectModel.ObservableCollection<string>();
        }
        public virtual bool FileDatasCheckPathExist(string path)
        {
            return this.FileDatas.Contains(path);
        }
        public virtual void FileDatasAdd(string path)
        {
            this.FileDatas.Add(path);
        }
        public virtual int FileDatasIndexOf(object item)
        {
            return FileDatas.IndexOf((string)item);
        }
        public virtual int FileDatasCount()
        {
            return FileDatas.Count;
        }
        public virtual void FileDatasMove(int foundIdx, int newIdx)
        {
            // ObservableCollection.Move raises a single Move change notification rather than a
            // remove followed by an add.
            FileDatas.Move(foundIdx, newIdx);
        }
        #endregion
    }
}
