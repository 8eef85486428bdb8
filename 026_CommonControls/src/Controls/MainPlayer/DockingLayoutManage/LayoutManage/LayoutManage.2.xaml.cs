/*
 * Part of a WPF user control for managing docking layouts. It holds a view model, references to
 * the shared annotation project and docking layout managers, and a SourceType dependency property
 * that says whether layouts come from an offline, online or online group source. Its apply methods
 * pass through to the view model. Two converters turn SourceType into booleans for bindings: one
 * reports whether a layout load is running, the other whether the source is an online group.
 */
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.ProgramPattern;
using ChannelAccess;
using CommonControls.Code.MainPlayer.AnnotationProject;
using static CommonControls.Code.MainPlayer.AnnotationProject.DockingLayoutManager;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media.Animation;
using Xceed.Wpf.AvalonDock.Layout.Serialization;

namespace CommonControls.Controls.MainPlayer.DockingLayoutManage.LayoutManage
{
    public partial class LayoutManage : UserControl, INotifyPropertyChanged
    {
        #region NotifyChange
        [field: NonSerializedAttribute()]
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion // NotifyChange

        #region Client Properties
        public AXPlayerController axPlayerController { get; set; } = AXPlayerController.Instance();

        private LayoutManageViewModel _ViewModel;
        public LayoutManageViewModel viewModel
        {
            get { return _ViewModel; }
            set
            {
                // Notifies only when a different instance is assigned, so assigning the same view
                // model again raises no PropertyChanged.
                if(_ViewModel != value)
                {
                    _ViewModel = value;
                    OnPropertyChanged("viewModel");
                }
            }
        }

        public AnnotationProjectManager annotationProjectManager { get; set; } = AnnotationProjectManager.Instance;
        /// <summary>
        /// Read once when the control is constructed; if the singleton later replaces its
        /// dockingLayoutManager, this property still holds the earlier instance.
        /// </summary>
        public DockingLayoutManager dockingLayoutManager { get; set; } = AnnotationProjectManager.Instance.dockingLayoutManager;
        #endregion // Client Properties

        #region Controls-Template-Name
        public class ControlsName
        {
            /// <summary>
            /// Template part name under which a layout entry list is expected in the control
            /// template.
            /// </summary>
            public const string ListLayoutEntry = "PART_ListLayoutEntry";
        }
        #endregion // Controls-Template-Name

        #region Constructor
        static LayoutManage()
        {
            // Makes WPF look up a default style keyed to LayoutManage rather than to the base
            // UserControl type.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LayoutManage), new FrameworkPropertyMetadata(typeof(LayoutManage)));
        }

        public LayoutManage()
        {
            InitializeComponent();
        }
        #endregion // Constructor

        #region Dep: DataSourceType
        public static readonly DependencyProperty SourceTypeProperty = DependencyPropertyTemplate.Register<LayoutManage, DataSourceType>("SourceType");
        [Browsable(true)]
        public DataSourceType SourceType
        {
            get { return (DataSourceType)GetValue(SourceTypeProperty); }
            set { SetValue(SourceTypeProperty, value); }
        }
        public enum DataSourceType
        {
            OFFLINE,
            ONLINE,
            ONLINE_GROUP,
        }
        #endregion // Dep: DataSourceType

        #region Methods
        public void ApplySelectedToCurrent() 
        {
            viewModel.ApplySelectedToCurrent();
        }
        /// <summary>
        /// Returns false while viewModel is null; otherwise the view model's own check decides.
        /// </summary>
        public bool CanApplySelectedToCurrent() 
        {
            return viewModel != null && viewModel.CanApplySelectedToCurrent();
        }
        #endregion
    }

    public class BOOL_IsLoadLayoutsProcessRunningConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Only values[0] is read; any further bound values only cause the binding to be
            // evaluated again. A value that is not this enum, such as
            // DependencyProperty.UnsetValue, becomes null here and yields false.
            var dataSourceType = values[0] as LayoutManage.DataSourceType?;
            if (!dataSourceType.HasValue) return false;

            switch (dataSourceType.Value)
            {
                // ONLINE and ONLINE_GROUP report the shared load task's running flag, while
                // OFFLINE and anything else give false.
                case LayoutManage.DataSourceType.ONLINE:
                case LayoutManage.DataSourceType.ONLINE_GROUP:
                    return AnnotationProjectManager.Instance.dockingLayoutManager.loadLayoutsTaskProcess.isRunning;
                default:
                    return false;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // One-way only; a binding that tries to write back gets NotSupportedException.
            throw new NotSupportedException();
        }
    }

    public class BOOL_SourceTypeIsOnlineGroupConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A missing or non-enum value becomes null and yields false, so only ONLINE_GROUP
            // yields true.
            var dataSourceType = value as LayoutManage.DataSourceType?;
            if (!dataSourceType.HasValue) return false;

            if(dataSourceType.Value == LayoutManage.DataSourceType.ONLINE_GROUP)
                return true;
            return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
