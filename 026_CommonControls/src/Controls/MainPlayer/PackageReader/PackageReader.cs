/*
 * Hosts a package browser that shows a package as a tree or a grid and serves as the content of a
 * dialog window: OK sets the window's DialogResult and Cancel closes it. When PackageData is set,
 * the control either acts at once or first waits, through a PropertyChanged handler on the
 * package, until the package's searchingMissingAsset flag turns false. It then reselects the
 * tree's default node and, if the package reports missing asset map files, queues the search-paths
 * dialog. A true dialog result raises AssetsSearchPathsUpdated, and Quit detaches the package
 * handler.
 */
using CommonControls.Code.IMF;
using CommonControls.Code.PackageReader;
using CommonControls.Code.PackageReader.Datas;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.WPF;
using IXVELIO.WPF.Commands;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;
using Path = System.IO.Path;

namespace CommonControls.Controls.MainPlayer.PackageReader
{
    /// <summary>
    /// PackageReader.xaml の相互作用ロジック
    /// </summary>
    public partial class PackageReader : UserControl, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Decides which part sets the OK state: TREEVIEW checks the selected tree nodes, and any
        /// other value checks the grid's selected item.
        /// </summary>
        public enum ViewType
        {
            TREEVIEW = 0,
            GRID = 1,
        }

        private ViewType _viewType;

        /// <summary>
        /// Raised after the search-paths dialog returns true, whether it opened automatically or
        /// through the command.
        /// </summary>
        public event EventHandler AssetsSearchPathsUpdated;

        private void OnAssetsSearchPathsUpdated(EventArgs e = null)
        {
            this.AssetsSearchPathsUpdated?.Invoke(this, e);
        }

        public ViewType viewType
        {
            get => this._viewType;
            set
            {
                if (this._viewType == value)
                {
                    return;
                }

                this._viewType = value;
                this.OnPropertyChanged();
            }
        }
        private string _OpenFile;
        public string OpenFile
        {
            get { return this._OpenFile; }
            set
            {
                if (string.Equals(this._OpenFile, value, StringComparison.Ordinal))
                {
                    return;
                }

                this._OpenFile = value;
                this.OnPropertyChanged();
            }
        }

        private bool _ShowGridViewSwitchStackPanel;
        public bool ShowGridViewSwitchStackPanel
        {
            get => this._ShowGridViewSwitchStackPanel;
            set
            {
                if (this._ShowGridViewSwitchStackPanel == value)
                {
                    return;
                }

                this._ShowGridViewSwitchStackPanel = value;
                this.OnPropertyChanged();
            }
        }

        /// <summary>
        /// The change callback starts the missing-asset handling; bindings set the value through
        /// SetValue directly, so the CLR setter's equality check and notification run only when
        /// code assigns the property.
        /// </summary>
        public static readonly DependencyProperty PackageDataProperty = DependencyProperty.Register("PackageData", typeof(AData), typeof(PackageReader), new PropertyMetadata(null, PackageDataPropertyChanged));
        /// <summary>
        /// A null new value, such as when PackageData is cleared, is ignored here.
        /// </summary>
        private static void PackageDataPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            PackageReader packageReader = element as PackageReader;
            AData newData = e.NewValue as AData;
            if (newData == null)
            {
                return;
            }
            // If the package is still searching, the attached handler calls
            // PopSearchingMissingAsset once the flag turns false; otherwise it runs now.
            bool searchingMissingAsset = newData.searchingMissingAsset;
            if (!searchingMissingAsset)
            {
                packageReader.PopSearchingMissingAsset();
            }
            else
            {
                packageReader.AttachMonitorEventPackageDataSearchingMissingAsset();
            }
        }
        [System.ComponentModel.Bindable(true)]
        public AData PackageData
        {
            get { return (AData)GetValue(PackageDataProperty); }
            set
            {
                if (Equals(this.PackageData, value))
                {
                    return;
                }
                SetValue(PackageDataProperty, value);
                this.OnPropertyChanged();
            }
        }
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(List<TData>), typeof(PackageReader), null);
        [System.ComponentModel.Bindable(true)]
        public List<TData> Data
        {
            get { return (List<TData>)GetValue(DataProperty); }
            set
            {
                if (Equals(this.Data, value))
                {
                    return;
                }

                SetValue(DataProperty, value);
                this.OnPropertyChanged();
            }
        }

        public static readonly DependencyProperty SegmentTypeProperty = DependencyProperty.Register("SegmentType", typeof(System.Type), typeof(PackageReader), null);
        [System.ComponentModel.Bindable(true)]
        public System.Type SegmentType
        {
            get { return (System.Type)GetValue(SegmentTypeProperty); }
            set
            {
                if (Equals(this.SegmentType, value))
                {
                    return;
                }

                SetValue(SegmentTypeProperty, value);
                this.OnPropertyChanged();
            }
        }

        public PackageReader()
        {
            // Set before InitializeComponent, so the bindings it creates see GRID and a visible
            // switch panel from the start; the field defaults to TREEVIEW (0), so this assignment
            // raises PropertyChanged.
            this.ShowGridViewSwitchStackPanel = true;
            this.viewType = ViewType.GRID;
            this.InitializeComponent();
            // Of these three bindings, only OK has a CanExecute handler.
            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.OK, this.OK_Executed, this.OK_CanExecute));
            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, this.Cancel_Executed));
            this.CommandBindings.Add(new CommandBinding(Commands.OpenAssetsSearchPathsDialog, this.OpenAssetsSearchPathsDialog_Executed));
        }

        /// <summary>
        /// Names of the template parts that OnApplyTemplate looks up; the control template must use
        /// exactly these names.
        /// </summary>
        public class ControlsName
        {
            public const string PART_PackageReaderTreeView = "PART_PackageReaderTreeView";
            public const string PART_PackageReaderGrid = "PART_PackageReaderGrid";
        }

        #region Control parts
        private PackageReaderTreeView treeView;
        private PackageReaderGrid.PackageReaderGrid grid;
        #endregion

        public override void OnApplyTemplate()
        {
            // The as-casts leave a field null when the template lacks the part or the part has
            // another type, and GetSelectedData needs the tree part to be present.
            this.treeView = this.GetTemplateChild(ControlsName.PART_PackageReaderTreeView) as PackageReaderTreeView;
            this.grid = this.GetTemplateChild(ControlsName.PART_PackageReaderGrid) as PackageReaderGrid.PackageReaderGrid;

            base.OnApplyTemplate();
        }

        public IEnumerable<TData> GetSelectedData()
        {
            // The LINQ projection is deferred, so it runs when the caller enumerates it.
            return this.treeView.SelectedItems.Select(item => item.DataContext as TData);
        }

        public object GetSelectedDataFromGrid()
        {
            return this.grid.SelectedItem;
        }

        /// <summary>
        /// Detaches the searching handler from the current package, so the package's event no
        /// longer holds a reference to this control.
        /// </summary>
        public void Quit()
        {
            this.RemoveMonitorEventPackageDataSearchingMissingAsset();
        }

        private void AttachMonitorEventPackageDataSearchingMissingAsset()
        {
            var p = this.PackageData;
            // Removing first prevents a double subscription when the same package is assigned
            // again; removing a handler that is not attached has no effect.
            this.RemoveMonitorEventPackageDataSearchingMissingAsset();
            p.PropertyChanged += this.PackageData_PropertyChanged_SearchingMissingAsset;
        }
        private void RemoveMonitorEventPackageDataSearchingMissingAsset()
        {
            this.PackageData.PropertyChanged -= this.PackageData_PropertyChanged_SearchingMissingAsset;
        }

        private void PopSearchingMissingAsset()
        {
            // Invoke runs synchronously on the UI thread, so the tree reset and the PackageData
            // read happen on the thread that owns them, whichever thread raised the package's
            // PropertyChanged.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (this.treeView != null)
                {
                    // Passing true clears the current selection, so the first qualifying CPL is
                    // chosen again.
                    this.treeView.SelectDefaultFirstItem(true);
                }
            });

            AData ap = null;
            Application.Current.Dispatcher.Invoke(() =>
            {
                ap = this.PackageData;
            });
            if (ap == null)
            {
                return;
            }

            if (!ap.HasMissingAssetMapFiles())
            {
                return;
            }
            // BeginInvoke queues the dialog instead of running it inline, so the modal ShowDialog
            // does not block this method or the property-change notification that led here.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                this.OpenSearchingMissingAssetDialog();
            }));
        }

        private void OpenSearchingMissingAssetDialog()
        {
            CommonControls.Controls.MainPlayer.Dialog.AssetsSearchPaths.AssetsSearchPaths win = new CommonControls.Controls.MainPlayer.Dialog.AssetsSearchPaths.AssetsSearchPaths();
            win.Owner = Window.GetWindow(this);
            // When a file is open, the dialog starts in that file's folder.
            if (!this.OpenFile.IsNullOrEmpty(false))
            {
                win.StartLocation = Path.GetDirectoryName(this.OpenFile);
            }
            // ShowDialog returns bool?, and a null or false result counts as no update.
            if (win.ShowDialog().GetValueOrDefault())
            {
                this.OnAssetsSearchPathsUpdated();
            }
        }

        private void PackageData_PropertyChanged_SearchingMissingAsset(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            AData data = sender as AData;
            // Reacts only when the flag turns false; other properties, and the flag turning true,
            // are ignored.
            if ((e.PropertyName == nameof(AData.searchingMissingAsset) && !data.searchingMissingAsset))
            {
                this.PopSearchingMissingAsset();
            }
        }
        #region Command events

        protected void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            // Setting DialogResult closes the window and makes ShowDialog return true; this throws
            // if the window was not shown modally.
            window.DialogResult = true;
        }

        protected void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Window window = Window.GetWindow(this);
            window.Close();
        }

        protected void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            bool canExecute = false;
            //OK 按鈕是否可以點
            if (this.viewType == ViewType.TREEVIEW)
            {
                //TreeView 沒有內容
                if (this.treeView != null)
                {
                    // In tree mode, OK becomes enabled as soon as one selected node yields an
                    // existing video file; for a SEGMENT or CPL, only the single VIDEO node that
                    // GetFirstChildren returns is checked, not every video under it.
                    foreach (TData data in this.treeView.SelectedItems.Select(item => item.DataContext as TData))
                    {
                        if (data.Type == TData.NodeType.VIDEO)
                        {
                            // A selected video with a missing file is skipped rather than blocking
                            // OK, so another selected node can still enable it.
                            if (!((Video)data.data).fileInformation.IsActualFileExist)
                                continue;
                            canExecute = true;
                            break;
                        }
                        else if (data.Type == TData.NodeType.SEGMENT || data.Type == TData.NodeType.CPL)
                        {
                            //在此 SEGMENT 或 CPL 中最少要有一個影片
                            TData video = data.GetFirstChildren((TData d) => { return d.Children; }, (TData d) => { return d.Type == TData.NodeType.VIDEO; });
                            if (video != null && ((Video)video.data).fileInformation.IsActualFileExist)
                            {
                                canExecute = true;
                                break;
                            }
                        }
                    }
                }
            }
            else
            {
                if (this.grid != null && this.grid.SelectedItem != null)
                {
                    // dynamic defers the HasNonExistingFiles lookup to run time, so the type of
                    // the grid's selected item must provide that method, or a
                    // RuntimeBinderException is thrown.
                    dynamic item = this.grid.SelectedItem;
                    canExecute = item.HasNonExistingFiles() == false;
                }
            }

            e.CanExecute = canExecute;
        }
        #endregion Command events

        #region Commands
        public class Commands
        {
            /// <summary>
            /// The display text comes from the resource strings; the constructor's CommandBinding
            /// routes the command to OpenAssetsSearchPathsDialog_Executed.
            /// </summary>
            public static RoutedUICommand OpenAssetsSearchPathsDialog = new RoutedUICommand(CommonControls.resources.Strings.AssetsSearchPaths, nameof(OpenAssetsSearchPathsDialog), typeof(Commands));
        }

        protected void OpenAssetsSearchPathsDialog_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.OpenSearchingMissingAssetDialog();
        }
        #endregion Commands

        #region ResourceKey
        private static ResourceKey _RK_container;
        public static ResourceKey RK_container
        {
            get
            {
                // The key is created on first access and cached, so every later access returns the
                // same instance.
                return _RK_container ?? (_RK_container = new ComponentResourceKey(typeof(PackageReader), "RK_container"));
            }
        }
        #endregion ResourceKey

        #region INotifyPropertyChanged
        [field: NonSerialized]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // Copying the handler to a local means an unsubscribe between the null check and the
            // call cannot leave it null.
            System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion INotifyPropertyChanged
    }
}
