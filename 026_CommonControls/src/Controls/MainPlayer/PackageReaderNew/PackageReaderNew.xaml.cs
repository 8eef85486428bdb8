/*
 * User control that shows package data in a tree or grid view and serves as the body of a dialog
 * window, binding OK, Cancel and asset-search-path commands for it. When PackageData is assigned,
 * it checks for missing asset map files and opens the asset search paths dialog if any are
 * missing. If the data is still searching, it waits for the data's searchingMissingAsset flag to
 * become false before checking. Closing the hosting window calls Quit, which detaches that wait.
 */
using CommonControls.Code.PackageReader.Datas;
using CommonControls.Controls.MainPlayer.Dialog.AssetsSearchPaths;
using CommonControls.Controls.MainPlayer.PackageReader;
using CommonControls.Controls.MainPlayer.PackageReader.PackageReaderGrid;
using CommonControls.resources;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.WPF.Commands;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.PackageReaderNew
{
    public partial class PackageReaderNew : UserControl, INotifyPropertyChanged
    {
        public enum ViewType
        {
            TREEVIEW,
            GRID
        }

        public class ControlsName
        {
            public const string PART_PackageReaderTreeView = "PART_PackageReaderTreeView";
            public const string PART_PackageReaderGrid = "PART_PackageReaderGrid";
        }

        public class Commands
        {
            /// <summary>
            /// The command's display text comes from the localized Strings resources; the
            /// constructor binds it to the dialog-opening handler.
            /// </summary>
            public static RoutedUICommand OpenAssetsSearchPathsDialog = new RoutedUICommand(Strings.AssetsSearchPaths, "OpenAssetsSearchPathsDialog", typeof(Commands));
        }

        private ViewType _viewType;
        public ViewType viewType
        {
            get { return _viewType; }
            set
            {
                if (_viewType == value) return;
                _viewType = value;
                OnPropertyChanged("viewType");
            }
        }

        public static readonly DependencyProperty PackageDataProperty;
        private static void PackageDataPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var ctrl = element as PackageReaderNew;
            var data = e.NewValue as AData;
            if (data == null) return;
            var oldData = e.OldValue as AData;
            // Detaching from the previous data stops an old package from opening the dialog when
            // its own search ends.
            if (oldData != null) oldData.PropertyChanged -= ctrl.PackageData_PropertyChanged_SearchingMissingAsset;
            if (!data.searchingMissingAsset)
            {
                // BeginInvoke queues the check on the dispatcher, so the dialog opens after this
                // property-change callback has returned.
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    ctrl.PopSearchingMissingAsset();
                }));
            }
            else
            {
                // WPF stores the new value before calling this callback, so the PackageData read
                // inside the attach method already returns the new data.
                ctrl.AttachMonitorEventPackageDataSearchingMissingAsset();
            }
        }
        [Bindable(true)]
        public Code.PackageReader.Datas.AData PackageData
        {
            get { return (Code.PackageReader.Datas.AData)GetValue(PackageDataProperty); }
            set
            {
                // Bindings and styles call SetValue directly and skip this wrapper, so
                // OnPropertyChanged is raised only when code uses the setter.
                if (Object.Equals(PackageData, value)) return;
                SetValue(PackageDataProperty, value);
                OnPropertyChanged("PackageData");
            }
        }

        public static readonly DependencyProperty SegmentTypeProperty;
        [Bindable(true)]
        public Type SegmentType
        {
            get { return (Type)GetValue(SegmentTypeProperty); }
            set
            {
                if (Object.Equals(SegmentType, value)) return;
                SetValue(SegmentTypeProperty, value);
                OnPropertyChanged("SegmentType");
            }
        }

        public static readonly DependencyProperty DefaultCPLIDProperty;
        [Bindable(true)]
        public string DefaultCPLID
        {
            get { return (string)GetValue(DefaultCPLIDProperty); }
            set
            {
                // Ordinal comparison treats values differing only in case or culture as different
                // and re-notifies for them.
                if (String.Equals(DefaultCPLID, value, StringComparison.Ordinal)) return;
                SetValue(DefaultCPLIDProperty, value);
                OnPropertyChanged("DefaultCPLID");
            }
        }

        public PackageReaderNew()
        {
            // The field starts as TREEVIEW, the enum's zero value, so this assignment raises a
            // notification before XAML loads.
            viewType = ViewType.GRID;

            InitializeComponent();

            // OK stays disabled unless OK_CanExecute finds a grid selection.
            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.OK, OK_Executed, OK_CanExecute));
            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cancel, Cancel_Executed));

            this.CommandBindings.Add(new CommandBinding(Commands.OpenAssetsSearchPathsDialog, OpenAssetsSearchPathsDialog_Executed));

            this.Loaded += PackageReaderNew_Loaded;
        }

        static PackageReaderNew()
        {
            PackageDataProperty = DependencyProperty.Register("PackageData", typeof(Code.PackageReader.Datas.AData), typeof(PackageReaderNew), new PropertyMetadata(null, PackageDataPropertyChanged));
            SegmentTypeProperty = DependencyProperty.Register("SegmentType", typeof(Type), typeof(PackageReaderNew), new PropertyMetadata(null));
            DefaultCPLIDProperty = DependencyProperty.Register("DefaultCPLID", typeof(string), typeof(PackageReaderNew), new PropertyMetadata(null));

            // Points the default style key at this type, so WPF applies the implicit style whose
            // template supplies the PART_ children.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(PackageReaderNew), new FrameworkPropertyMetadata(typeof(PackageReaderNew)));
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = this.PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        public event EventHandler AssetsSearchPathsUpdated;
        /// <summary>
        /// Handlers receive null EventArgs when no argument is passed.
        /// </summary>
        private void OnAssetsSearchPathsUpdated(EventArgs e = null)
        {
            if (this.AssetsSearchPathsUpdated != null) this.AssetsSearchPathsUpdated(this, e);
        }

        private PackageReaderTreeView treeView;
        private PackageReaderGrid grid;
        /// <summary>
        /// With "as", either field is left null if the template lacks that part or holds a
        /// different type.
        /// </summary>
        public override void OnApplyTemplate()
        {
            this.treeView = this.GetTemplateChild(ControlsName.PART_PackageReaderTreeView) as PackageReaderTreeView;

            this.grid = this.GetTemplateChild(ControlsName.PART_PackageReaderGrid) as PackageReaderGrid;

            base.OnApplyTemplate();
        }

        /// <summary>
        /// Iterator, so nothing runs until enumeration. In GRID view it yields exactly one item,
        /// which may be null. In TREEVIEW view it yields nothing.
        /// </summary>
        public IEnumerable<Object> GetSelectedItems()
        {
            if (this.viewType == ViewType.GRID)
            {
                yield return this.grid.SelectedItem;
            }
        }

        public void Quit()
        {
            RemoveMonitorEventPackageDataSearchingMissingAsset();
        }

        /// <summary>
        /// Removing before adding keeps repeated calls from stacking duplicate handlers on the same
        /// data.
        /// </summary>
        private void AttachMonitorEventPackageDataSearchingMissingAsset()
        {
            var data = this.PackageData;
            RemoveMonitorEventPackageDataSearchingMissingAsset();
            ((ObjectWithNotifyChanges)data).PropertyChanged += PackageData_PropertyChanged_SearchingMissingAsset;
        }

        private void RemoveMonitorEventPackageDataSearchingMissingAsset()
        {
            var data = this.PackageData;
            if (data == null) return;
            ((ObjectWithNotifyChanges)data).PropertyChanged -= PackageData_PropertyChanged_SearchingMissingAsset;
        }

        private void PopSearchingMissingAsset()
        {
            // The dialog opens only when the package reports missing asset map files.
            if (!this.PackageData.HasMissingAssetMapFiles()) return;
            this.OpenSearchingMissingAssetDialog();
        }

        private void OpenSearchingMissingAssetDialog()
        {
            // The dialog is owned by the containing window. When the package has an open-file
            // path, the dialog starts in that file's directory.
            var dlg = new AssetsSearchPaths();
            dlg.Owner = Window.GetWindow(this);
            if (this.PackageData != null && !PackageData.GetOpenFilePath().IsNullOrEmpty(false))
            {
                dlg.StartLocation = Path.GetDirectoryName(this.PackageData.GetOpenFilePath());
            }
            var res = dlg.ShowDialog();
            // Only a true result, such as the user confirming, raises AssetsSearchPathsUpdated;
            // false or null is ignored.
            if (res == true)
            {
                OnAssetsSearchPathsUpdated();
            }
        }

        private void PackageReaderNew_Loaded(object sender, RoutedEventArgs e)
        {
            var mainWin = Window.GetWindow(this);
            if (mainWin == null) return;
            // Removing before adding keeps the handler single when Loaded fires again, for example
            // after the control is re-parented.
            mainWin.Closed -= Win_Closed;
            mainWin.Closed += Win_Closed;
        }

        private void Win_Closed(object sender, EventArgs e)
        {
            this.Quit();
        }

        private void PackageData_PropertyChanged_SearchingMissingAsset(object sender, PropertyChangedEventArgs e)
        {
            var data = sender as AData;
            // Only the flag turning false triggers a check. The handler stays attached, so each
            // later transition to false checks again.
            if (e.PropertyName == "searchingMissingAsset" && !data.searchingMissingAsset)
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                {
                    this.PopSearchingMissingAsset();
                }));
            }
        }

        protected void OK_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Setting DialogResult closes a window shown with ShowDialog, and that call then
            // returns true.
            Window.GetWindow(this).DialogResult = true;
        }

        protected void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Closing without setting DialogResult makes ShowDialog return false.
            Window.GetWindow(this).Close();
        }

        protected void OK_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var result = false;
            // OK requires grid view, a located grid part and a selected row; tree view never
            // enables it.
            if (this.viewType != ViewType.TREEVIEW && this.grid != null && this.grid.SelectedItem != null)
            {
                result = true;
            }
            e.CanExecute = result;
        }

        protected void OpenAssetsSearchPathsDialog_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // This manual path opens the dialog without checking for missing asset map files
            // first.
            this.OpenSearchingMissingAssetDialog();
        }
    }
}
