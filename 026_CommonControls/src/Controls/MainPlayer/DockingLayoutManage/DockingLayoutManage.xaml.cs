/*
 * A user control that hosts layout-management tabs in its template and routes the Close and Apply
 * commands for them. When the constructor runs with the annotation project logged in, it selects
 * the ONLINE source and starts the shared layout-loading process unless that process is already
 * running. Apply is forwarded to the LayoutManage control held in the selected tab. Its
 * availability comes from that control's single-selection rule. Close shuts the window that hosts
 * this control.
 */
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Controls.MainPlayer.DockingLayoutManage.LayoutManage;
using IXVELIO.ProgramPattern;
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using static CommonControls.Code.MainPlayer.AnnotationProject.DockingLayoutManager;

namespace CommonControls.Controls.MainPlayer.DockingLayoutManage
{
    public partial class DockingLayoutManage : UserControl, INotifyPropertyChanged
    {
        #region Const
        /// <summary>
        /// Holds the template part name this control expects. OnApplyTemplate looks the part up
        /// with an equal literal, so both must change together.
        /// </summary>
        public class ControlsName
        {
            public const string PART_TabControl = "PART_TabControl";
        }
        #endregion // Const

        #region NotifyChange
        /// <summary>
        /// The attribute targets the compiler-generated backing field of the event, so subscriber
        /// delegates are not serialized with the control.
        /// </summary>
        [field: NonSerializedAttribute()]
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion // NotifyChange

        #region Properties
        /// <summary>
        /// Changes only when a different value is assigned. In the shown code it is set only once,
        /// to ONLINE, by the constructor when the user is logged in.
        /// </summary>
        private LayoutManage.LayoutManage.DataSourceType _SelectedDataSourceType;
        public LayoutManage.LayoutManage.DataSourceType SelectedDataSourceType
        {
            get { return _SelectedDataSourceType; }
            set
            {
                if (_SelectedDataSourceType == value) return;
                _SelectedDataSourceType = value;
                OnPropertyChanged("SelectedDataSourceType");
            }
        }
        #endregion // Properties

        #region Internal control of Template
        private TabControl tabControl;
        #endregion

        #region Commands
        public class Commands
        {
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Overrides the default style key so WPF picks this type's own style and template;
        /// OnApplyTemplate relies on that template supplying the TabControl part.
        /// </summary>
        static DockingLayoutManage()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(DockingLayoutManage), new FrameworkPropertyMetadata(typeof(DockingLayoutManage)));
        }

        public DockingLayoutManage()
        {
            // Online layouts are requested only for a logged-in session; otherwise the source type
            // keeps its default value.
            if (AnnotationProjectManager.Instance.IsLogin)
            {
                SelectedDataSourceType = LayoutManage.LayoutManage.DataSourceType.ONLINE;
                LoadDockingLayouts();
            }

            // The bindings are added before InitializeComponent, so commands raised from the
            // loaded content find their handlers on this control.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Close, Close_Executed));
            CommandBindings.Add(new CommandBinding(IXVELIO.WPF.Commands.GeneralRoutedUICommands.Apply, Apply_Executed, Apply_CanExecute));

            InitializeComponent();
        }
        #endregion // Constructor

        #region LoadDockingLayouts
        /// <summary>
        /// Fire-and-forget async void. The isRunning check keeps a second load from starting while
        /// one is in progress. LayoutManage.IsLayoutsLoading reads the same shared process to block
        /// actions until the load finishes.
        /// </summary>
        private async void LoadDockingLayouts() 
        {
            var loadLayoutsProcess = AnnotationProjectManager.Instance.dockingLayoutManager.loadLayoutsTaskProcess;
            if(!loadLayoutsProcess.isRunning) await loadLayoutsProcess.RunActionTaskAsync();
        }
        #endregion // LoadDockingLayouts

        #region InitializeComponent
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            // A direct cast, so a part of another type throws; a missing part gives null, which
            // GetSelectedLayoutManageControl tolerates through its null-conditional access.
            tabControl = (TabControl)this.GetTemplateChild("PART_TabControl");
        }
        #endregion // InitializeComponent

        #region Methods
        /// <summary>
        /// Returns the LayoutManage shown in the selected tab, or null when there is no template
        /// part, no selection, the selected item is not a TabItem, or its Content is not a
        /// LayoutManage. Tabs must therefore be real TabItem elements, not bound data items.
        /// </summary>
        private CommonControls.Controls.MainPlayer.DockingLayoutManage.LayoutManage.LayoutManage GetSelectedLayoutManageControl()
        {
            var selectedItem = tabControl?.SelectedItem;
            if (selectedItem == null) return null;

            var tabItem = selectedItem as TabItem;
            if (tabItem == null) return null;

            var layoutManageControl = tabItem.Content as CommonControls.Controls.MainPlayer.DockingLayoutManage.LayoutManage.LayoutManage;
            if (layoutManageControl == null) return null;

            return layoutManageControl;
        }
        #endregion

        #region UI Commands
        internal void Close_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // GetWindow returns null when the control is not inside a Window, and then nothing is
            // closed.
            var win = Window.GetWindow(this);
            if (win != null)
            {
                win.Close();
            }
        }

        private void Apply_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var layoutManageControl = GetSelectedLayoutManageControl();
            if (layoutManageControl == null) return;

            layoutManageControl.ApplySelectedToCurrent();
        }
        /// <summary>
        /// Disabled when no LayoutManage tab is selected; otherwise enabled only while exactly one
        /// layout row is selected in that tab.
        /// </summary>
        private void Apply_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var layoutManageControl = GetSelectedLayoutManageControl();
            e.CanExecute = layoutManageControl?.CanApplySelectedToCurrent() ?? false;
        }
        #endregion
    }
}
