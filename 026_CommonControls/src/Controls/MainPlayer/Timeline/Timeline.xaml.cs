/*
 * Shows the main player's marker series on a timeline that can be zoomed and panned, and keeps its
 * visible window, zoom factor, hover cursor line and play-head line in step with the player. The
 * constructor binds Data, SeriesChanged and PlayPosition to the player controller singleton and
 * its timeline manager. Their change callbacks raise PropertyChanged, and Timeline_PropertyChanged
 * dispatches on the property name to reset MarkersState, pick a selected series, release mouse
 * capture or move the play-head. Template parts fetched in OnApplyTemplate get the mouse handlers:
 * a left press starts a pan or, with Ctrl, a drag-zoom; moves feed DragView or DragZoom; release
 * ends both. Every zoom path (drag-zoom, Ctrl+wheel, and Refresh after Data.Max changes) goes
 * through DoZoom, which writes new bounds and scale into the shared MarkersSyncState. Routed
 * commands toggle series visibility, scroll to a series, open the frame offset dialog, seek to a
 * clicked marker and manage per-kind error logging.
 */
using CommonControls.Code.MainPlayer.TimelineManager;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using Gma.System.MouseKeyHook;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF.PropertyValueChangedMonitor;
using IXVELIO.WPF.Transversing;
using IXVELIO.WPF.Windows.RWindow;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using System.Windows.Threading;
using static CommonControls.Controls.MainPlayer.Timeline.Util;

namespace CommonControls.Controls.MainPlayer.Timeline
{
    /// <summary>
    /// Interaction logic for Timeline.xaml
    /// </summary>
    public partial class Timeline : UserControl, INotifyPropertyChanged
    {

        /// <summary>
        /// Names of template parts looked up with GetTemplateChild in OnApplyTemplate, plus the
        /// ScrollViewer searched for inside the list. Each must match an x:Name in the control
        /// template, otherwise the matching property stays null.
        /// </summary>
        public class ControlsName
        {
            public const string LB_Markers = "LB_Markers";
            public const string SV_Markers = "SV_Markers";
            public const string LineMouseCursor = "LineMouseCursor";
            public const string LinePlayPosition = "LinePlayPosition";
            public const string C_MarkersContainer = "C_MarkersContainer";
            public const string TTB_TickBar = "TTB_TickBar";
            public const string TV_Data = "TV_Data";
        }
        

        /// <summary>
        /// Routed UI commands that the constructor binds to handlers on this control. Elements
        /// inside the control raise them with a series, category or marker as the command
        /// parameter.
        /// </summary>
        public class Commands
        {
            #region CheckAllTimelineSeries
            public static readonly RoutedUICommand CheckAllTimelineSeries = new RoutedUICommand(
                "Check All Timelines"
               , "CheckAllTimelineSeries", typeof(Commands)
              );
            #endregion //CheckAllTimelineSeries
            #region UncheckAllTimelineSeries
            public static readonly RoutedUICommand UncheckAllTimelineSeries = new RoutedUICommand(
                "Uncheck All Timelines"
               , "UncheckAllTimelineSeries", typeof(Commands)
              );
            #endregion //UncheckAllTimelineSeries
            #region ScrollToTimelineSeries
            public static readonly RoutedUICommand ScrollToTimelineSeries = new RoutedUICommand(
                "Scroll to Timeline"
               , "ScrollToTimelineSeries", typeof(Commands)
              );
            #endregion //ScrollToTimelineSeries
            #region DolbyVisionFrameOffsetEdit
            public static readonly RoutedUICommand DolbyVisionFrameOffsetEdit = new RoutedUICommand(
                "DolbyVisionFrameOffsetEdit"
               , "DolbyVisionFrameOffsetEdit", typeof(Commands)
              );
            #endregion //DolbyVisionFrameOffsetEdit
            #region MarkerClick
            public static readonly RoutedUICommand MarkerClick = new RoutedUICommand(
                "Marker Click", "MarkerClick", typeof(Commands)
              );
            #endregion //MarkerClick
            #region EnableDisableLogAssetsErrors
            public static readonly RoutedUICommand EnableDisableLogAssetsErrors = new RoutedUICommand("Disable Log Assets Errors", "EnableDisableLogAssetsErrors", typeof(Commands));
            #endregion //EnableDisableLogAssetsErrors
            #region ExportAssetsErrors
            public static readonly RoutedUICommand ExportAssetsErrors = new RoutedUICommand("Export Errors", "ExportAssetsErrors", typeof(Commands));
            #endregion //ExportAssetsErrors
            #region EnableDisableMediaMatchLogs
            public static readonly RoutedUICommand EnableDisableMediaMatchLogs = new RoutedUICommand("Enable / Disable MediaMatch Logging", "EnableDisableMediaMatchLogs", typeof(Commands));
            #endregion //EnableDisableMediaMatchLogs
            #region ExportMediaMatchLogs
            public static readonly RoutedUICommand ExportMediaMatchLogs = new RoutedUICommand("Export MediaMatch Logs", "ExportMediaMatchLogs", typeof(Commands));
            #endregion //ExportMediaMatchLogs
        }

        /// <summary>
        /// Holds the marker area's shared view state: the visible value window, the zoom factor,
        /// selected markers, clipboard data and the trigger objects. Listeners observe it through
        /// property change notifications. Timeline_PropertyChanged replaces the whole instance when
        /// Data becomes null, so listeners must follow MarkersState itself and not only the
        /// properties of one instance.
        /// </summary>
        public class MarkersSyncState : IXVELIO.Object.ObjectWithNotifyChanges
        {
            private double? displayMaximum;
            public double? DisplayMaximum
            {
                get { return displayMaximum; }
                set
                {
                    // Nullable.Equals treats two nulls as equal and compares values otherwise, so
                    // assigning an unchanged bound raises no notification and sets off no
                    // redundant re-render.
                    if (Nullable.Equals(displayMaximum, value)) return;
                    displayMaximum = value;
                    OnPropertyChanged();
                }
            }

            private double? displayMinimum;
            public double? DisplayMinimum
            {
                get { return displayMinimum; }
                set
                {
                    if (Nullable.Equals(displayMinimum, value)) return;
                    displayMinimum = value;
                    OnPropertyChanged();
                }
            }

            private double? zoomFactor;
            public double? ZoomFactor
            {
                get { return zoomFactor; }
                set
                {
                    if (Nullable.Equals(zoomFactor, value)) return;
                    zoomFactor = value;
                    // CurrentZoomFactor is derived from ZoomFactor, so its change is announced
                    // here too. Without this, bindings to CurrentZoomFactor would keep showing the
                    // old scale.
                    OnPropertyChanged("CurrentZoomFactor");
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Gives a non-null scale: the stored ZoomFactor, or 1 (the whole data range shown)
            /// while none is set. Drag and wheel code relies on this to start zooming from a fresh
            /// state.
            /// </summary>
            public double CurrentZoomFactor
            {
                get
                {
                    if (ZoomFactor.HasValue) return ZoomFactor.Value;
                    if (false == ZoomFactor.HasValue) return 1;
                    return 1;
                }
            }


            private IEnumerable<TimelineMarker> dataItemsSelected;
            /// <summary>
            /// object.Equals on a sequence is normally reference equality, so assigning a new
            /// enumerable with the same markers still counts as a change and notifies.
            /// </summary>
            public IEnumerable<TimelineMarker> DataItemsSelected
            {
                get { return dataItemsSelected; }
                set
                {
                    if (object.Equals(dataItemsSelected, value)) return;
                    dataItemsSelected = value;
                    OnPropertyChanged();
                }
            }


            private bool draggingItemStartForSync;
            public bool DraggingItemStartForSync
            {
                get { return draggingItemStartForSync; }
                set
                {
                    if (draggingItemStartForSync == value) return;
                    draggingItemStartForSync = value;
                    OnPropertyChanged();
                }
            }

            private SyncTrigger renderForSync;
            /// <summary>
            /// A change is raised only when a different SyncTrigger instance is assigned; assigning
            /// the same instance again is swallowed by the Equals check. Firing twice therefore
            /// needs a fresh instance each time. The same applies to the other trigger properties
            /// below.
            /// </summary>
            public SyncTrigger RenderForSync
            {
                get { return renderForSync; }
                set
                {
                    if (object.Equals(renderForSync, value)) return;
                    renderForSync = value;
                    OnPropertyChanged();
                }
            }
            
            private SyncTrigger renderForSyncWithDelay;
            public SyncTrigger RenderForSyncWithDelay
            {
                get { return renderForSyncWithDelay; }
                set
                {
                    if (object.Equals(renderForSyncWithDelay, value)) return;
                    renderForSyncWithDelay = value;
                    OnPropertyChanged();
                }
            }

            private SyncTrigger renderForSelectedItemsForSync;
            public SyncTrigger RenderForSelectedItemsForSync
            {
                get { return renderForSelectedItemsForSync; }
                set
                {
                    if (object.Equals(renderForSelectedItemsForSync, value)) return;
                    renderForSelectedItemsForSync = value;
                    OnPropertyChanged();
                }
            }

            private SyncTrigger tooltipHideForSync;
            public SyncTrigger TooltipHideForSync
            {
                get { return tooltipHideForSync; }
                set
                {
                    if (object.Equals(tooltipHideForSync, value)) return;
                    tooltipHideForSync = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Clipboard action and clipboard contents live on the shared state object, so every
            /// marker control bound to the same MarkersSyncState sees the same copy or paste
            /// request and data.
            /// </summary>
            private TimelineMarkerControl.ClipboardActionSyncTrigger clipboardActionForSync;
            public TimelineMarkerControl.ClipboardActionSyncTrigger ClipboardActionForSync
            {
                get { return clipboardActionForSync; }
                set
                {
                    if (object.Equals(clipboardActionForSync, value)) return;
                    clipboardActionForSync = value;
                    OnPropertyChanged();
                }
            }

            private TimelineMarkerControl.ClipboardData clipboard;
            public TimelineMarkerControl.ClipboardData Clipboard
            {
                get { return clipboard; }
                set
                {
                    if (object.Equals(clipboard, value)) return;
                    clipboard = value;
                    OnPropertyChanged();
                }
            }


            private TimelineMarkerControl.DeleteMarkerSyncTrigger deleteMarkerForSync;
            public TimelineMarkerControl.DeleteMarkerSyncTrigger DeleteMarkerForSync
            {
                get { return deleteMarkerForSync; }
                set
                {
                    if (object.Equals(deleteMarkerForSync, value)) return;
                    deleteMarkerForSync = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Raised for this control's own plain properties and, through the dependency property
        /// callbacks, for Data, SeriesChanged, PlayPosition and MouseCursorState.
        /// Timeline_PropertyChanged subscribes to it to react by name.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// CallerMemberName fills in the calling property's name, so setters can call this with no
        /// arguments.
        /// </summary>
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Width of the image header column, read from a resource after InitializeComponent. While
        /// any series shows an image header, a pointer x at or left of this value is treated as
        /// header: double-click seeking is skipped and the cursor and play-head lines are hidden
        /// there.
        /// </summary>
        private double timelineImageHolderWidth;
        /// <summary>
        /// Watches Data.Max through a binding set up in the constructor and calls Refresh when it
        /// changes, so the zoom window is recomputed against the new upper bound.
        /// </summary>
        private PropertyValueChangedMonitor<MonitorPropertyNames> propertyValueChangedMonitor;
        private object lockObj = new object();

        private MarkersSyncState _MarkersState;
        /// <summary>
        /// Current shared view state. The constructor creates it before any handler can read it, so
        /// the handlers here dereference it in most places without a null check.
        /// </summary>
        public MarkersSyncState MarkersState
        {
            get { return _MarkersState; }
            set
            {
                if (object.Equals(_MarkersState, value)) return;
                _MarkersState = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Keys for the properties the monitor watches. Data_Max is the one registered and the one
        /// PropertyValueChangedMonitor_PropertyValueChanged acts on.
        /// </summary>
        private enum MonitorPropertyNames
        {
            Data_Max,
        }

        #region Other Bind DependencyObject
        #region LB_Markers
        /// <summary>
        /// The template part properties below are filled in OnApplyTemplate and stay null until the
        /// template is applied, which is why the mouse and command handlers guard on them before
        /// use.
        /// </summary>
        private ListBox _LB_Markers;
        public ListBox LB_Markers
        {
            get { return _LB_Markers; }
            set
            {
                if (object.Equals(_LB_Markers, value)) return;
                _LB_Markers = value;
                OnPropertyChanged();
            }
        }
        #endregion //LB_Markers

        #region SV_Markers
        /// <summary>
        /// Not a direct template part: it is searched for inside the ListBox's visual tree once
        /// that ListBox has loaded, so it can still be null while LB_Markers is already set.
        /// </summary>
        private ScrollViewer _SV_Markers;
        public ScrollViewer SV_Markers
        {
            get { return _SV_Markers; }
            set
            {
                if (object.Equals(_SV_Markers, value)) return;
                _SV_Markers = value;
                OnPropertyChanged();
            }
        }
        #endregion //SV_Markers

        #region TV_Data
        private TreeView _TV_Data;
        public TreeView TV_Data
        {
            get { return _TV_Data; }
            set
            {
                if (object.Equals(_TV_Data, value)) return;
                _TV_Data = value;
                OnPropertyChanged();
            }
        }
        #endregion //TV_Data

        #region LineMouseCursor
        private Rectangle _LineMouseCursor;
        public Rectangle LineMouseCursor
        {
            get { return _LineMouseCursor; }
            set
            {
                if (object.Equals(_LineMouseCursor, value)) return;
                _LineMouseCursor = value;
                OnPropertyChanged();
            }
        }
        #endregion //LineMouseCursor

        #region LinePlayPosition
        private Rectangle _LinePlayPosition;
        public Rectangle LinePlayPosition
        {
            get { return _LinePlayPosition; }
            set
            {
                if (object.Equals(_LinePlayPosition, value)) return;
                _LinePlayPosition = value;
                OnPropertyChanged();
            }
        }
        #endregion //LinePlayPosition

        #region C_MarkersContainer
        private FrameworkElement _C_MarkersContainer;
        public FrameworkElement C_MarkersContainer
        {
            get { return _C_MarkersContainer; }
            set
            {
                if (object.Equals(_C_MarkersContainer, value)) return;
                _C_MarkersContainer = value;
                OnPropertyChanged();
            }
        }
        #endregion //C_MarkersContainer

        #region TTB_TickBar
        private TimelineTickBar _TTB_TickBar;
        public TimelineTickBar TTB_TickBar
        {
            get { return _TTB_TickBar; }
            set
            {
                if (object.Equals(_TTB_TickBar, value)) return;
                _TTB_TickBar = value;
                OnPropertyChanged();
            }
        }
        #endregion //TTB_TickBar

        #region axPlayerController
        /// <summary>
        /// Player controller singleton obtained in the constructor. It is the binding source for
        /// the play position, and seeking goes through it.
        /// </summary>
        private Code.MainPlayer.Data.AXPlayerController _axPlayerController;
        private Code.MainPlayer.Data.AXPlayerController axPlayerController
        {
            get { return _axPlayerController; }
            set
            {
                if (object.Equals(_axPlayerController, value)) return;
                _axPlayerController = value;
                OnPropertyChanged();
            }
        }
        #endregion //axPlayerController

        #region DraggingView
        /// <summary>
        /// Non-null only while a left-button pan is pending or running. Setting it back to null
        /// raises a change that makes Timeline_PropertyChanged release the mouse capture.
        /// </summary>
        private Util.DragViewHelper.DraggingViewObject _DraggingView;
        private Util.DragViewHelper.DraggingViewObject DraggingView
        {
            get { return _DraggingView; }
            set
            {
                if (object.Equals(_DraggingView, value)) return;
                _DraggingView = value;
                OnPropertyChanged();
            }
        }
        #endregion //DraggingView
        #region DraggingZoom
        /// <summary>
        /// Non-null only while a Ctrl+left-button drag-zoom is pending or running. It holds the
        /// window and zoom factor from the press, so each move zooms relative to the press and not
        /// cumulatively.
        /// </summary>
        private Util.DragZoomHelper.DraggingZoomObject _DraggingZoom;
        private Util.DragZoomHelper.DraggingZoomObject DraggingZoom
        {
            get { return _DraggingZoom; }
            set
            {
                if (object.Equals(_DraggingZoom, value)) return;
                _DraggingZoom = value;
                OnPropertyChanged();
            }
        }
        #endregion //DraggingZoom
        #endregion //Other Bind DependencyObject

        #region Bind DependencyObject      

        #region Data
        /// <summary>
        /// Timeline content: value range (Min/Max) and series. It is bound to the timeline
        /// manager's Data in the constructor, so it is normally fed by that binding and not set
        /// directly.
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(TimelineData), typeof(Timeline),
                new PropertyMetadata(null, DataPropertyChanged)
            );
        /// <summary>
        /// Forwards the dependency property change as an INotifyPropertyChanged event named "Data".
        /// Timeline_PropertyChanged handles it by resetting the view window to the full range.
        /// </summary>
        private static void DataPropertyChanged(
            DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            Timeline run = (Timeline)element;
            if (e.NewValue != e.OldValue)
            {
                run.OnPropertyChanged("Data");
            }
        }
        /// <summary>
        /// The setter also raises "Data" after SetValue, so a direct assignment can notify through
        /// both the callback and the setter. The handlers for this name give the same result when
        /// repeated.
        /// </summary>
        public Data.TimelineData Data
        {
            get { return (Data.TimelineData)this.GetValue(DataProperty); }
            set
            {
                if (object.Equals(this.Data, value)) return;
                this.SetValue(DataProperty, value);
                this.OnPropertyChanged();
            }
        }
        #endregion //Data

        #region SeriesChanged
        /// <summary>
        /// The value is never inspected here; any change of the bound Data.SeriesChanged object
        /// serves only to trigger the series selection logic in Timeline_PropertyChanged.
        /// </summary>
        public static readonly DependencyProperty SeriesChangedProperty =
            DependencyProperty.Register("SeriesChanged", typeof(Object), typeof(Timeline),
                new PropertyMetadata(null, SeriesChangedPropertyChanged)
            );
        private static void SeriesChangedPropertyChanged(
            DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            Timeline run = (Timeline)element;
            if (e.NewValue != e.OldValue)
            {
                run.OnPropertyChanged("SeriesChanged");
            }
        }
        public Object SeriesChanged
        {
            get { return this.GetValue(SeriesChangedProperty); }
            set
            {
                if (object.Equals(this.SeriesChanged, value)) return;
                this.SetValue(SeriesChangedProperty, value);
                this.OnPropertyChanged();
            }
        }
        #endregion //SeriesChanged

        #region PlayPosition
        /// <summary>
        /// Current player position in the same units as Data.Min/Max, bound to the controller's
        /// positionForTrack. Null means no position, which hides the play-head line.
        /// </summary>
        public static readonly DependencyProperty PlayPositionProperty =
            DependencyProperty.Register("PlayPosition", typeof(double?), typeof(Timeline),
                new PropertyMetadata(null, PlayPositionPropertyChanged)
            );
        private static void PlayPositionPropertyChanged(
            DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            Timeline run = (Timeline)element;
            if (e.NewValue != e.OldValue)
            {
                run.OnPropertyChanged("PlayPosition");
            }
        }
        public double? PlayPosition
        {
            get { return (double?)this.GetValue(PlayPositionProperty); }
            set
            {
                if (Nullable.Equals(this.PlayPosition, value)) return;
                this.SetValue(PlayPositionProperty, value);
                this.OnPropertyChanged();
            }
        }
        #endregion //PlayPosition

        #region MouseCursorState
        /// <summary>
        /// Cursor shape requested by dragging code. Timeline_PropertyChanged turns it into an
        /// application-wide Mouse.OverrideCursor.
        /// </summary>
        public static readonly DependencyProperty MouseCursorStateProperty =
            DependencyProperty.Register("MouseCursorState", typeof(CursorState), typeof(Timeline), new PropertyMetadata(CursorState.Default, MouseCursorStatePropertyChanged));
        private static void MouseCursorStatePropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            Timeline run = (Timeline)element;
            if (e.NewValue != e.OldValue)
            {
                run.OnPropertyChanged("MouseCursorState");
            }
        }
        /// <summary>
        /// The setter has no equality guard: SetValue with the same value raises no callback, and a
        /// real change notifies once through the callback.
        /// </summary>
        public CursorState MouseCursorState
        {
            get { return (CursorState)this.GetValue(MouseCursorStateProperty); }
            set
            {
                this.SetValue(MouseCursorStateProperty, value);
            }
        }
        #endregion //MouseCursorState
        #endregion //Bind DependencyObject
        
        #region Constructor
        /// <summary>
        /// Order matters: the bindings and MarkersState exist before InitializeComponent builds the
        /// visual tree. Timeline_PropertyChanged is attached last, so notifications raised earlier
        /// in the constructor do not reach it. In that case MarkersState keeps null bounds, and
        /// GetDisplayMinimum/Maximum fall back to Data.Min/Max.
        /// </summary>
        public Timeline()
        {
            // Gets the shared controller. Everything bound below hangs off this one instance, so
            // every Timeline shows the same data and play position.
            axPlayerController = Code.MainPlayer.Data.AXPlayerController.Instance(null);
            
            Binding bindingData = new Binding();
            bindingData.Source = this.axPlayerController.timelineManager;
            bindingData.Path = new PropertyPath("Data");
            BindingOperations.SetBinding(this, Timeline.DataProperty, bindingData);

            Binding bindingSeriesChanged = new Binding();
            bindingSeriesChanged.Source = this.axPlayerController.timelineManager;
            // A path through Data lets the binding follow both a replaced Data object and a new
            // SeriesChanged value inside the current Data.
            bindingSeriesChanged.Path = new PropertyPath("Data.SeriesChanged");
            BindingOperations.SetBinding(this, Timeline.SeriesChangedProperty, bindingSeriesChanged);

            Binding bindingPlayPosition = new Binding();
            bindingPlayPosition.Source = this.axPlayerController;
            bindingPlayPosition.Path = new PropertyPath("positionForTrack");
            BindingOperations.SetBinding(this, Timeline.PlayPositionProperty, bindingPlayPosition);

            // The callback gives the monitor a target dependency property, which it binds to this
            // control's Data.Max. A change of Data.Max or of the whole Data with a different Max
            // then raises PropertyValueChanged.
            this.propertyValueChangedMonitor = new PropertyValueChangedMonitor<MonitorPropertyNames>();
            this.propertyValueChangedMonitor.RegisterProperty(MonitorPropertyNames.Data_Max, typeof(double), (dp, obj) =>
            {
                Binding bMonitorMaxPropertyBinding = new Binding("Data.Max");
                bMonitorMaxPropertyBinding.Source = this;
                BindingOperations.SetBinding(obj, dp, bMonitorMaxPropertyBinding);
            });
            // Removing before adding keeps a single subscription even if this registration code
            // runs more than once.
            this.propertyValueChangedMonitor.PropertyValueChanged -= this.PropertyValueChangedMonitor_PropertyValueChanged;
            this.propertyValueChangedMonitor.PropertyValueChanged += this.PropertyValueChangedMonitor_PropertyValueChanged;

            // Creates an empty state: null bounds and null zoom, which CurrentZoomFactor reports
            // as 1.
            this.ResetMarkersState();

            #region CheckAllTimelineSeries
            // Each command binding pairs an Executed handler with a CanExecute handler.
            // MarkerClick has no CanExecute handler, so a command binding on this control with no
            // CanExecute handler treats it as always executable.
            this.CommandBindings.Add(new CommandBinding(Timeline.Commands.CheckAllTimelineSeries, CheckAllTimelineSeries_Executed, CheckAllTimelineSeries_CanExecute));
            #endregion //CheckAllTimelineSeries
            #region UncheckAllTimelineSeries
            this.CommandBindings.Add(new CommandBinding(Timeline.Commands.UncheckAllTimelineSeries, UncheckAllTimelineSeries_Executed, UncheckAllTimelineSeries_CanExecute));
            #endregion //UncheckAllTimelineSeries
            #region ScrollToTimelineSeries
            this.CommandBindings.Add(new CommandBinding(Timeline.Commands.ScrollToTimelineSeries, ScrollToTimelineSeries_Executed, ScrollToTimelineSeries_CanExecute));
            #endregion //ScrollToTimelineSeries
            #region DolbyVisionFrameOffsetEdit
            this.CommandBindings.Add(new CommandBinding(Timeline.Commands.DolbyVisionFrameOffsetEdit, DolbyVisionFrameOffsetEdit_Executed, DolbyVisionFrameOffsetEdit_CanExecute));
            #endregion //DolbyVisionFrameOffsetEdit
            #region MarkerClick
            this.CommandBindings.Add(new CommandBinding(Timeline.Commands.MarkerClick, MarkerClick_executed));
            #endregion //MarkerClick
            #region EnableDisableLogAssetsErrors
            this.CommandBindings.Add(new CommandBinding(Commands.EnableDisableLogAssetsErrors, EnableDisableLogAssetsErrors_Executed, EnableDisableLogAssetsErrors_CanExecute));
            #endregion //EnableDisableLogAssetsErrors
            #region ExportAssetsErrors
            this.CommandBindings.Add(new CommandBinding(Commands.ExportAssetsErrors, ExportAssetsErrors_Executed, ExportAssetsErrors_CanExecute));
            #endregion //ExportAssetsErrors
            #region EnableDisableMediaMatchLogs
            this.CommandBindings.Add(new CommandBinding(Commands.EnableDisableMediaMatchLogs, EnableDisableMediaMatchLogs_Executed, EnableDisableMediaMatchLogs_CanExecute));
            #endregion //EnableDisableMediaMatchLogs
            #region ExportMediaMatchLogs
            this.CommandBindings.Add(new CommandBinding(Commands.ExportMediaMatchLogs, ExportMediaMatchLogs_Executed, ExportMediaMatchLogs_CanExecute));
            #endregion //ExportMediaMatchLogs

            this.InitializeComponent();

            // FindResource throws when the key is missing, so the resource must be reachable from
            // this control after InitializeComponent.
            this.timelineImageHolderWidth = (double)this.FindResource(ResourceKeys.TimelineImageHolderWidth);

            this.PropertyChanged -= this.Timeline_PropertyChanged;
            this.PropertyChanged += this.Timeline_PropertyChanged;

        }


        /// <summary>
        /// Any change to the monitored Data.Max reapplies the current zoom through Refresh, so the
        /// window and tick bar stay valid for the new range.
        /// </summary>
        private void PropertyValueChangedMonitor_PropertyValueChanged(object sender, PropertyValueChangedMonitor<MonitorPropertyNames>.PropertyValueChangedEventArgs e)
        {
            if (MonitorPropertyNames.Data_Max == e.PropertyName)
            {
                this.Refresh();
            }
        }

        /// <summary>
        /// Fetches each named template part and hooks the marker container's mouse events. The -=
        /// before each += keeps one subscription per handler if the template is applied again on
        /// the same element.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            #region LB_Markers
            this.LB_Markers = this.GetTemplateChild(ControlsName.LB_Markers) as ListBox;
            // The ScrollViewer inside the ListBox exists only after the ListBox's own template is
            // applied, so it is searched for on Loaded rather than here.
            RoutedEventHandler LB_MarkersLoaded = (sender, e) =>
            {
                this.SV_Markers = LB_Markers.FindVisualChild<ScrollViewer>((sv) =>
                {
                    return sv.Name == ControlsName.SV_Markers;
                });
            };
            this.LB_Markers.Loaded -= LB_MarkersLoaded;
            this.LB_Markers.Loaded += LB_MarkersLoaded;
            #endregion //LB_Markers

            #region LineMouseCursor
            this.LineMouseCursor = this.GetTemplateChild(ControlsName.LineMouseCursor) as Rectangle;
            #endregion //LineMouseCursor

            #region LinePlayPosition
            this.LinePlayPosition = this.GetTemplateChild(ControlsName.LinePlayPosition) as Rectangle;
            #endregion //LinePlayPosition

            #region C_MarkersContainer
            // The marker container is the surface for hover, click, drag and Ctrl+wheel handling.
            // The Preview events fire before child elements such as marker controls handle the
            // input.
            this.C_MarkersContainer = this.GetTemplateChild(ControlsName.C_MarkersContainer) as FrameworkElement;

            C_MarkersContainer.MouseEnter -= this.C_MarkersContainer_MouseEnter;
            C_MarkersContainer.MouseEnter += this.C_MarkersContainer_MouseEnter;

            C_MarkersContainer.MouseLeave -= this.C_MarkersContainer_MouseLeave;
            C_MarkersContainer.MouseLeave += this.C_MarkersContainer_MouseLeave;

            C_MarkersContainer.PreviewMouseMove -= this.C_MarkersContainer_PreviewMouseMove;
            C_MarkersContainer.PreviewMouseMove += this.C_MarkersContainer_PreviewMouseMove;

            C_MarkersContainer.PreviewMouseLeftButtonDown -= C_MarkersContainer_PreviewMouseLeftButtonDown;
            C_MarkersContainer.PreviewMouseLeftButtonDown += C_MarkersContainer_PreviewMouseLeftButtonDown;

            C_MarkersContainer.PreviewMouseLeftButtonUp -= C_MarkersContainer_PreviewMouseLeftButtonUp;
            C_MarkersContainer.PreviewMouseLeftButtonUp += C_MarkersContainer_PreviewMouseLeftButtonUp;

            // Wheel input over the whole marker container goes to the tick bar wheel handler, so
            // Ctrl+wheel zooms anywhere over the markers.
            C_MarkersContainer.PreviewMouseWheel -= TimelineTickBar_PreviewMouseWheel;
            C_MarkersContainer.PreviewMouseWheel += TimelineTickBar_PreviewMouseWheel;
            #endregion //C_MarkersContainer

            #region TTB_TickBar
            // The tick bar defines the value-to-pixel mapping used by zooming, seeking and the
            // line positions, and its left edge is the reference for pointer coordinates.
            this.TTB_TickBar = this.GetTemplateChild(ControlsName.TTB_TickBar) as TimelineTickBar;
            #endregion //TTB_TickBar

            #region TV_Data
            this.TV_Data = this.GetTemplateChild(ControlsName.TV_Data) as TreeView;
            #endregion //TV_Data
        }

        #endregion //Constructor

        #region event handler
        #region Commands
        #region CheckAllTimelineSeries

        /// <summary>
        /// Sets Show on every TimelineMarkerSeries directly under each category in the flattened
        /// tree of the given category. When checking, a series with an ancestor category whose ID
        /// is "Curio_Peoples" is skipped and keeps its state; when unchecking, every series is
        /// hidden. A null category changes nothing.
        /// </summary>
        private void CheckAllTimelineSeries(Category category, bool checkAll = true)
        {
            if (null == category) return;
            category.FlattenCategoryChildren.ForEach(c =>
            {
                if (null == c.Children) return;
                c.Children.OfType<TimelineMarkerSeries>().ForEach(tm =>
                {
                    // The ancestor lookup runs only when checking and only for series with a
                    // parent category, so unchecking reaches every series regardless of its
                    // category.
                    if (checkAll && null != tm.CategoryParent)
                    {
                        var curioCategoryParent = tm.GetHierarchicalCategoryParent((p) =>
                        {
                            return "Curio_Peoples" == p.ID;
                        });
                        if (null != curioCategoryParent) return;
                    }


                    tm.Show = checkAll;
                });
            });
        }
        /// <summary>
        /// Same walk as checking, with checkAll false, so the "Curio_Peoples" exception does not
        /// apply.
        /// </summary>
        private void UncheckAllTimelineSeries(Category category)
        {
            this.CheckAllTimelineSeries(category, false);
        }



        /// <summary>
        /// The command parameter must be a Category. Any other value becomes null and the call does
        /// nothing.
        /// </summary>
        private void CheckAllTimelineSeries_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Category category = e.Parameter as Category;
            this.CheckAllTimelineSeries(category, true);
        }
        /// <summary>
        /// Always executable; a null or wrong parameter is tolerated by the executed handler.
        /// </summary>
        private void CheckAllTimelineSeries_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        private void UncheckAllTimelineSeries_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Category category = e.Parameter as Category;
            this.UncheckAllTimelineSeries(category);
        }
        private void UncheckAllTimelineSeries_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion //CheckAllTimelineSeries

        #region ScrollToTimelineSeries
        /// <summary>
        /// Scrolls to the bottom first so that ScrollIntoView has to move back up to reach the
        /// series, then brings the series into view.
        /// </summary>
        private void ScrollToTimelineSeries_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (null == this.LB_Markers) return;
            TimelineMarkerSeries tms = e.Parameter as TimelineMarkerSeries;
            this.SV_Markers.ScrollToBottom();
            this.LB_Markers.ScrollIntoView(tms);
        }
        /// <summary>
        /// When LB_Markers is null, CanExecute is left at its default false. Otherwise the command
        /// is enabled only for a non-null series that is actually visible, since a hidden series
        /// has no row to scroll to.
        /// </summary>
        private void ScrollToTimelineSeries_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (null == this.LB_Markers) return;
            TimelineMarkerSeries tms = e.Parameter as TimelineMarkerSeries;
            e.CanExecute = null != tms && tms.IsActualVisible;
        }
        #endregion //ScrollToTimelineSeries
        #region EnableDisableLogAssetsErrors
        /// <summary>
        /// Flips the log-to-timeline setting for the kind of error data the series carries,
        /// waveform or vectorscope, and saves the settings only when one was flipped. Series of
        /// other kinds change nothing.
        /// </summary>
        private void EnableDisableLogAssetsErrors_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            TimelineMarkerSeries tms = e.Parameter as TimelineMarkerSeries;
            var appSettings = Code.MainPlayer.ApplicationSettings.SettingsManagerBase<Code.MainPlayer.ApplicationSettings.AppSettingsManager, Code.MainPlayer.ApplicationSettings.AppSettings>.Instance.data;
            var timelineAppSettings = appSettings.timeline;

            bool isChanged = false;
            if (tms.ExtData is VideoErrorsTimelineSeriesHandler.VideoErrors_Waveforms_TimelineData)
            {
                timelineAppSettings.assetsErrorsLogToTimeline_Waveforms = !(timelineAppSettings.assetsErrorsLogToTimeline_Waveforms);
                isChanged = true;
            }
            else if (tms.ExtData is VideoErrorsTimelineSeriesHandler.VideoErrors_Vectorscope_TimelineData)
            {
                timelineAppSettings.assetsErrorsLogToTimeline_Vectorscope = !(timelineAppSettings.assetsErrorsLogToTimeline_Vectorscope);
                isChanged = true;
            }

            if (isChanged)
            {
                appSettings.Save();
            }
        }

        /// <summary>
        /// Enabled only when the parameter is a series whose ExtData is waveform or vectorscope
        /// error data, which are the two kinds the executed handler can toggle.
        /// </summary>
        private void EnableDisableLogAssetsErrors_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            bool enable = false;
            TimelineMarkerSeries tms = e.Parameter as TimelineMarkerSeries;
            if (null == tms) { e.CanExecute = false; return; }
            if (tms.ExtData is VideoErrorsTimelineSeriesHandler.VideoErrors_Waveforms_TimelineData)
            {
                enable = true;
            }
            else if (tms.ExtData is VideoErrorsTimelineSeriesHandler.VideoErrors_Vectorscope_TimelineData)
            {
                enable = true;
            }

            e.CanExecute = enable;
        }

        

        /// <summary>
        /// Exports the error log for the series' kind, but only while logging for that kind is on.
        /// With logging off it does nothing, matching ExportAssetsErrors_CanExecute.
        /// </summary>
        private void ExportAssetsErrors_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            TimelineMarkerSeries tms = e.Parameter as TimelineMarkerSeries;
            var appSettings = Code.MainPlayer.ApplicationSettings.SettingsManagerBase<Code.MainPlayer.ApplicationSettings.AppSettingsManager, Code.MainPlayer.ApplicationSettings.AppSettings>.Instance.data;
            var assetsErrorsManager = this.axPlayerController.assetsErrorsManager;
            var timelineAppSettings = appSettings.timeline;

            if (tms.ExtData is VideoErrorsTimelineSeriesHandler.VideoErrors_Waveforms_TimelineData)
            {
                if (true == timelineAppSettings.assetsErrorsLogToTimeline_Waveforms) assetsErrorsManager.Export_VideoError_Waveforms();
            }
            else if (tms.ExtData is VideoErrorsTimelineSeriesHandler.VideoErrors_Vectorscope_TimelineData)
            {
                if (true == timelineAppSettings.assetsErrorsLogToTimeline_Vectorscope) assetsErrorsManager.Export_VideoError_Vectorscope();
            }
        }

        /// <summary>
        /// Mirrors the export rule: enabled only when the series carries waveform or vectorscope
        /// error data and logging for that kind is enabled in the settings.
        /// </summary>
        private void ExportAssetsErrors_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            bool enable = false;
            TimelineMarkerSeries tms = e.Parameter as TimelineMarkerSeries;
            if (null == tms) { e.CanExecute = false; return; }
            var appSettings = Code.MainPlayer.ApplicationSettings.SettingsManagerBase<Code.MainPlayer.ApplicationSettings.AppSettingsManager, Code.MainPlayer.ApplicationSettings.AppSettings>.Instance.data;
            var timelineAppSettings = appSettings.timeline;

            if (tms.ExtData is VideoErrorsTimelineSeriesHandler.VideoErrors_Waveforms_TimelineData)
            {
                if (true == timelineAppSettings.assetsErrorsLogToTimeline_Waveforms) enable = true;
            }
            else if (tms.ExtData is VideoErrorsTimelineSeriesHandler.VideoErrors_Vectorscope_TimelineData)
            {
                if (true == timelineAppSettings.assetsErrorsLogToTimeline_Vectorscope) enable = true;
            }

            e.CanExecute = enable;
        }
        #endregion //EnableDisableLogAssetsErrors
        #region EnableDisableMediaMatchLogs
        /// <summary>
        /// Has no body; with CanExecute always false, the command stays disabled and this is not
        /// invoked through it.
        /// </summary>
        private void EnableDisableMediaMatchLogs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Always reports false, so controls bound to this command are disabled.
        /// </summary>
        private void EnableDisableMediaMatchLogs_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            bool enable = false;

            e.CanExecute = enable;
        }
        #endregion //EnableDisableMediaMatchLogs
        #region ExportMediaMatchLogs
        private void ExportMediaMatchLogs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Always reports false, so the export command stays disabled.
        /// </summary>
        private void ExportMediaMatchLogs_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            bool enable = false;

            e.CanExecute = enable;
        }
        #endregion //ExportMediaMatchLogs

        #region DolbyVisionFrameOffsetEdit
        /// <summary>
        /// Opens the frame offset editor as a modal dialog owned by the parent window, with a fixed
        /// 440 by 180 starting size that is also its minimum, centered on the owner. ShowDialog
        /// blocks until it closes.
        /// </summary>
        private void DolbyVisionFrameOffsetEdit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            RWindow rWindow = RWindow.WindowWrapper(new DolbyVisionFrameOffsetEdit(), this.FindParentWindow());
            rWindow.Width = 440;
            rWindow.MinWidth = 440;
            rWindow.Height = 180;
            rWindow.MinHeight = 180;
            rWindow.SizeToContent = SizeToContent.Manual;
            rWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            rWindow.Title = CommonControls.resources.Strings.DolbyVisionMetadata_EditFrameOffset_DialogTitle;
            rWindow.ShowDialog();
        }
        private void DolbyVisionFrameOffsetEdit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }
        #endregion //DolbyVisionFrameOffsetEdit

        #region MarkerClick
        /// <summary>
        /// Seeks the player to the clicked marker's start and pauses. The parameter is cast
        /// directly, so a value of another type throws, while null is ignored.
        /// </summary>
        private void MarkerClick_executed(object sender, ExecutedRoutedEventArgs e)
        {
            TimelineMarker tm = (TimelineMarker)e.Parameter;
            if (null == tm) return;
            // Start is truncated to a whole number for the controller, so for example 1234.9 seeks
            // to 1234.
            long position = (long)tm.Start;
            this.axPlayerController.PauseAndGoToPosition(position);
        }
        #endregion //MarkerClick
        #endregion //Commands

       
        /// <summary>
        /// Left press on the marker area. Presses on marker controls, scroll bars, popups or the
        /// element named C_HeaderRightSide are left to those elements. A double-click seeks to the
        /// time under the pointer. Any other press starts a pan, or a drag-zoom when Ctrl is the
        /// only modifier, using the current window as the reference.
        /// </summary>
        private void C_MarkersContainer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            FrameworkElement source = e.OriginalSource as FrameworkElement;
            // Walks from the hit element up through its ancestors, including itself, so a press
            // anywhere inside one of the listed elements counts as a press on it.
            DependencyObject ignorePointer = source.FindParentAndSelf<DependencyObject>(
                (c) =>
                {
                    if (c is TimelineMarkerControl) return true;
                    if (c is ScrollBar) return true;
                    if (c is Popup) return true;

                    if (c is FrameworkElement && ((FrameworkElement)c).Name == "C_HeaderRightSide")
                    {
                        return true;
                    }

                    return false;
                }
            );
            // Returning without setting Handled lets the press reach the marker control or scroll
            // bar, which handle their own dragging and clicking.
            if (null != ignorePointer) return;

            if (e.ClickCount == 2)
            {
                // Play at hovering position
                bool doGoTo = true;
                // Presses inside the image header column are not treated as timeline positions, so
                // no seek happens there while any series shows headers.
                if (null != Data && Data.AnySeriesShowImageHeader)
                {
                    Point positionAtCMarkerContainer = e.GetPosition(C_MarkersContainer);
                    if (positionAtCMarkerContainer.X <= this.timelineImageHolderWidth)
                    {
                        doGoTo = false;
                    }
                }

                if (doGoTo)
                {
                    Point positionAtTTB_TickBar = e.GetPosition(TTB_TickBar);
                    // The pointer x relative to the tick bar is converted into a data value and
                    // then into a whole play position, for example a value of 1500.6 becomes the
                    // position returned by GetPlayPosition.
                    long position = GetPlayPosition(TTB_TickBar.GetValueByPointXRelativeToElement(positionAtTTB_TickBar.X));
                    axPlayerController.PauseAndGoToPosition(position);

                    // Marking the event handled stops the double-click from also starting a drag.
                    e.Handled = true;
                    return;
                }
            }

            // Without a window (no Data or no MarkersState) there is nothing to drag, so no drag
            // object is created.
            double? displayMinimum = GetDisplayMinimum();
            double? displayMaximum = GetDisplayMaximum();
            if (false == displayMinimum.HasValue
                || false == displayMaximum.HasValue)
            {
                return;
            }

            Point mousePosition = e.GetPosition(TTB_TickBar);
            // The comparison is exact: Ctrl together with Shift or Alt falls through to a normal
            // pan.
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                // Stores the pointer position, window and zoom factor at the press; DragZoom zooms
                // from these on every move so the result depends only on the total drag distance.
                Util.DragZoomHelper.DraggingZoomObject data = new Util.DragZoomHelper.DraggingZoomObject
                {
                    startMousePos = mousePosition,
                    originalDisplayMin = (double)displayMinimum,
                    originalDisplayMax = (double)displayMaximum,
                    originalZoomFactor = MarkersState.CurrentZoomFactor
                };
                this.StartDraggingZoom(data);
            }
            else
            {
                Util.DragViewHelper.DraggingViewObject data = new Util.DragViewHelper.DraggingViewObject
                {
                    startMousePos = mousePosition,
                    originalDisplayMin = (double)displayMinimum,
                    originalDisplayMax = (double)displayMaximum
                };
                this.StartDraggingView(data);
            }
        }

        /// <summary>
        /// Mouse capture keeps move and release events coming to the container when the pointer
        /// leaves it during the drag. It is taken through the dispatcher, after the current press
        /// has finished routing.
        /// </summary>
        private void StartDraggingZoom(Util.DragZoomHelper.DraggingZoomObject data)
        {
            this.DraggingZoom = data;
            Application.Current.Dispatcher.BeginInvoke((System.Action)(() =>
            {
                this.C_MarkersContainer.CaptureMouse();
            }));
        }

        /// <summary>
        /// Turns horizontal drag distance into a zoom amount. The zoom does not start until the
        /// pointer has moved far enough from the press, so a plain click does not zoom.
        /// </summary>
        private void DragZoom(Point mousePos)
        {
            if (null == this.Data) return;

            var dragZoom = this.DraggingZoom;
            if (null == dragZoom) return;

            // While AboutToStart, this move only checks the minimum drag distance and may switch
            // the object into dragging state; no zoom is applied on that move.
            if (dragZoom.state == DragZoomHelper.DraggingZoomObject.State.AboutToStart)
            {
                dragZoom.StartDraggingWhenExceedMinimumDragDistance(mousePos);
                return;
            }


            // Each pixel counts as 120, one standard wheel notch, measured from the press point.
            // For example, 5 pixels right gives 600 and 3 pixels left gives -360.
            int delta = (int)((mousePos.X - dragZoom.startMousePos.X) * 120);

            // Passing the original window and zoom factor makes every move recompute from the
            // press state instead of stacking changes from earlier moves.
            this.DoZoom(
                delta,
                mousePos,
                dragZoom.originalDisplayMin,
                dragZoom.originalDisplayMax,
                dragZoom.originalZoomFactor
                );
        }

        /// <summary>
        /// Same capture timing as StartDraggingZoom: capture is taken after the press routing
        /// finishes and is released when DraggingView is set back to null.
        /// </summary>
        private void StartDraggingView(Util.DragViewHelper.DraggingViewObject data)
        {
            this.DraggingView = data;
            Application.Current.Dispatcher.BeginInvoke((System.Action)(() =>
            {
                this.C_MarkersContainer.CaptureMouse();
            }));
        }
        /// <summary>
        /// Pans the visible window by the horizontal drag distance, converted into data units. At
        /// zoom factor 1 the whole range is already visible, so nothing moves. A pan changes the
        /// window bounds but not the zoom factor.
        /// </summary>
        private void DragView(Point mousePos)
        {
            if (null == this.Data) return;

            var dragView = this.DraggingView;
            if (null == dragView) return;

            if (this.MarkersState.CurrentZoomFactor == 1)
            {
                dragView = null;
                return;
            }

            // A pan starts only after the pointer passes the minimum drag distance, so small
            // jitter during a click moves nothing.
            if (dragView.state == DragViewHelper.DraggingViewObject.State.AboutToStart)
            {
                dragView.StartDraggingWhenExceedMinimumDragDistance(mousePos);
                return;
            }

            // Switches the application cursor to the move cursor through Timeline_PropertyChanged;
            // the button-up handler restores it.
            MouseCursorState = CursorState.Dragging;

            // The pixel offset is converted into a value offset and negated, so dragging right
            // shows earlier values and the content follows the pointer.
            double difference = -1 * TTB_TickBar.GetValueByPointX(mousePos.X - dragView.startMousePos.X);
            Util.NewMinMax newValues = dragView.CalculateNewValuesForMinMax(difference, this.Data.Min, this.Data.Max);

            // When the new window reaches Data.Min or Data.Max, the drag is rebased to the current
            // pointer and bounds. Reversing direction then starts from the edge instead of first
            // working back to the press point.
            if (newValues.min <= Data.Min || newValues.max >= this.Data.Max)
            {
                dragView.startMousePos = mousePos;
                dragView.originalDisplayMax = newValues.max;
                dragView.originalDisplayMin = newValues.min;
            }

            // An unchanged minimum means the window did not move, so the state update and render
            // request are skipped.
            if (newValues.min == MarkersState.DisplayMinimum)
            {
                return;
            }

            this.MarkersState.DisplayMinimum = newValues.min;
            this.MarkersState.DisplayMaximum = newValues.max;

            // The tick bar is asked to re-render after the new bounds are stored; marker rendering
            // follows the shared state.
            this.TTB_TickBar.TriggerRenderSyncWithDelay();
        }

        /// <summary>
        /// Ends any pan or drag-zoom. Setting either object to null raises its change, and
        /// Timeline_PropertyChanged releases the mouse capture. The cursor is reset only if a drag
        /// object existed.
        /// </summary>
        private void C_MarkersContainer_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (this.DraggingView != null) this.MouseCursorState = CursorState.Default;
            this.DraggingView = null;


            if (this.DraggingZoom != null) this.MouseCursorState = CursorState.Default;
            this.DraggingZoom = null;
        }


        /// <summary>
        /// Central dispatcher for change notifications from this control. Each branch handles one
        /// property name, so a name with no branch has no effect here.
        /// </summary>
        private void Timeline_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MouseCursorState")
            {

                // Mouse.OverrideCursor applies to the whole application, not only this control, so
                // it must be cleared once dragging or resizing ends.
                if (MouseCursorState == CursorState.Dragging)
                {
                    Mouse.OverrideCursor = Cursors.SizeAll;
                }
                else if (MouseCursorState == CursorState.Resizing)
                {
                    Mouse.OverrideCursor = Cursors.SizeWE;
                }
                else
                {
                    Mouse.OverrideCursor = null;
                }
            }
            
            // New Data shows its full range at zoom 1. Null Data replaces MarkersState with a
            // fresh empty instance instead of clearing fields, so stale selection and clipboard
            // data go with it.
            if (e.PropertyName == "Data")
            {
                if (null != this.Data)
                {
                    this.MarkersState.DisplayMinimum = Data.Min;
                    this.MarkersState.DisplayMaximum = Data.Max;
                    this.MarkersState.ZoomFactor = 1;
                }
                else
                {
                    this.ResetMarkersState();
                }
            }

            // When series change, the first actually visible series is selected if the list has no
            // selection or the selection is a CurioTimelineMarkerSeries. A user's selection of any
            // other series is kept.
            if (e.PropertyName == "SeriesChanged")
            {
                if (null != this.LB_Markers)
                {
                    if (null != this.Data)
                    {
                        if (false == this.Data.Series.IsNullOrEmpty())
                        {
                            // FirstOrDefault returns null when no series is visible, in which case
                            // the selection is left alone.
                            TimelineMarkerSeries targetTimelineMarkers = this.Data.Series.FirstOrDefault((s) => s.IsActualVisible);
                            if (null != targetTimelineMarkers)
                            {
                                if (null == LB_Markers.SelectedItem || LB_Markers.SelectedItem is Code.MainPlayer.TimelineManager.CurioTimelineSeriesHandler.CurioTimelineMarkerSeries)
                                {// 美女特殊处理，加载过程中有可能会洗掉以前选取的
                                    LB_Markers.SelectedItem = targetTimelineMarkers;
                                }
                            }
                        }
                    }
                }
            };
            // Capture is released only when the drag object becomes null. Setting a new drag
            // object does not release capture taken for an earlier one.
            if (e.PropertyName == "DraggingView")
            {
                if (null == this.DraggingView)
                {
                    if (null != C_MarkersContainer)
                    {
                        C_MarkersContainer.ReleaseMouseCapture();
                    }
                }
            }
            else if (e.PropertyName == "DraggingZoom")
            {
                if (null == this.DraggingZoom)
                {
                    if (null != C_MarkersContainer)
                    {
                        C_MarkersContainer.ReleaseMouseCapture();
                    }
                }
            }
            else if (e.PropertyName == "PlayPosition")
            {
                // Each player position change moves or hides the play-head line.
                this.HandlePlayPosition();
            }
        }

        /// <summary>
        /// The hover line is shown only while the pointer is over the marker container.
        /// </summary>
        private void C_MarkersContainer_MouseLeave(object sender, MouseEventArgs e)
        {
            if (null == LineMouseCursor) return;
            LineMouseCursor.Visibility = Visibility.Collapsed;
        }

        private void C_MarkersContainer_MouseEnter(object sender, MouseEventArgs e)
        {
            if (null == LineMouseCursor) return;
            LineMouseCursor.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Moves the hover line to the pointer and drives an active drag. The line is placed in
        /// container coordinates, while drag code works in tick bar coordinates.
        /// </summary>
        private void C_MarkersContainer_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (null == LineMouseCursor) return;

            Point positionAtTTB_TickBar = e.GetPosition(TTB_TickBar);
            // Offset of the tick bar's left edge inside the container, needed because the line
            // lives in the container while values are measured from the tick bar.
            Point TTB_TickBar_TranslatetPoint = TTB_TickBar.TranslatePoint(new Point(0, 0), C_MarkersContainer);
            // Example: pointer at 250 in tick bar coordinates with the tick bar starting at 150 in
            // the container gives x = 400.
            double x = positionAtTTB_TickBar.X + TTB_TickBar_TranslatetPoint.X;
            // Inside the image header column the hover line is hidden, since x there maps to no
            // timeline value.
            if (null != this.Data
                && this.Data.AnySeriesShowImageHeader
                && x <= timelineImageHolderWidth
                )
            {
                LineMouseCursor.Visibility = Visibility.Collapsed;
            }
            else
            {
                // A left margin of x minus half the line width centers the line on the pointer;
                // with x = 400 and width 2 the margin is 399.
                LineMouseCursor.Margin = new Thickness((x - (LineMouseCursor.ActualWidth / 2)), 0, 0, 0);
                LineMouseCursor.Visibility = Visibility.Visible;
            }

            // Drag handling runs only while the left button is down; DragZoom or DragView return
            // at once when their drag object is null.
            if (e.LeftButton == MouseButtonState.Pressed)
            {

                // Ctrl is checked on every move, so each move is routed by the current modifier
                // state. DragZoom and DragView return when their own drag object is null.
                if (Keyboard.Modifiers == ModifierKeys.Control)
                {
                    this.DragZoom(positionAtTTB_TickBar);
                }
                else
                {
                    this.DragView(positionAtTTB_TickBar);
                }
            }
        }

        /// <summary>
        /// Ctrl+wheel zooms around the pointer. Without Ctrl the event is left unhandled, so normal
        /// scrolling still works; a zero delta is ignored.
        /// </summary>
        private void TimelineTickBar_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (null == this.Data) return;

            if (Keyboard.Modifiers != ModifierKeys.Control) { return;  }
            if (e.Delta == 0) return;

            // Handled before the window check, so a Ctrl+wheel over the markers never scrolls the
            // list even when no zoom results.
            e.Handled = true;

            double? displayMinimum = this.GetDisplayMinimum();
            double? displayMaximum = this.GetDisplayMaximum();
            if (false == displayMinimum.HasValue
                || false == displayMaximum.HasValue)
            {
                return;
            }

            Point mousePos = e.GetPosition(TTB_TickBar);

            if (null != MarkersState)
            {
                // Zooms relative to the current window and zoom factor, so repeated wheel notches
                // accumulate.
                DoZoom(e.Delta, mousePos, (double)displayMinimum, (double)displayMaximum, MarkersState.CurrentZoomFactor);
            }
        }

        /// <summary>
        /// Selects the tree item that contains the pressed checkbox, so the clicked row becomes the
        /// selected item in TV_Data.
        /// </summary>
        private void CheckBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (null == this.TV_Data) return;

            CheckBox cb = sender as CheckBox;
            if (null == cb) return;

            TreeViewItem tvi = cb.FindParent<TreeViewItem>();
            if (null != tvi)
            {
                tvi.IsSelected = true;
            }
        }

        /// <summary>
        /// Reapplies the current window and zoom with a zero delta around the tick bar's center, so
        /// bounds are recomputed against changed Data.Min/Max without changing the zoom.
        /// </summary>
        private void Refresh()
        {
            // For a tick bar 800 wide the center is x = 400. Without a tick bar it stays at 0, and
            // DoZoom then returns at once.
            Point centerPos = new Point();
            if (null != this.TTB_TickBar)
            {
                centerPos.X = this.TTB_TickBar.ActualWidth / 2;
            }

            double? displayMinimum = this.GetDisplayMinimum();
            double? displayMaximum = this.GetDisplayMaximum();
            if (false == displayMinimum.HasValue
                || false == displayMaximum.HasValue)
            {
                return;
            }

            this.DoZoom(0, centerPos, displayMinimum.Value, displayMaximum.Value, this.MarkersState.CurrentZoomFactor);
        }

        /// <summary>
        /// Computes a new window and scale from the data range, a start window and zoom factor, the
        /// wheel-style delta and the pointer's pixel and value positions. It stores them in
        /// MarkersState and asks the tick bar to re-render. Callers check Data before calling,
        /// since Data.Min and Data.Max are read here.
        /// </summary>
        private void DoZoom(int delta, Point mousePos, double displayMinimum, double displayMaximum, double zoomFactor)
        {
            if (null == this.TTB_TickBar) return;
            // The value under the pointer is computed from the tick bar's current mapping; the
            // zoom is anchored at this value.
            double mousePosX = this.TTB_TickBar.GetValueByPointXRelativeToElement(mousePos.X);
            Util.ZoomHelper.ZoomResult zoomResult = Util.ZoomHelper.CalculateNewValuesForZooming(
                this.Data.Min, this.Data.Max,
                displayMinimum,
                displayMaximum,
                zoomFactor,
                delta,
                mousePos,
                mousePosX
                , TTB_TickBar.ActualWidth
                );
            // A null result from the helper means no new window, so the state and rendering are
            // left unchanged.
            if (zoomResult != null)
            {
                this.MarkersState.DisplayMinimum = zoomResult.newValues.min;
                this.MarkersState.DisplayMaximum = zoomResult.newValues.max;
                this.MarkersState.ZoomFactor = zoomResult.scale;

                this.TTB_TickBar.TriggerRenderSyncWithDelay();
            }
        }

        /// <summary>
        /// A new instance rather than field resets, so anything bound to the old state object stops
        /// receiving its updates.
        /// </summary>
        private void ResetMarkersState()
        {
            this.MarkersState = new MarkersSyncState();
        }

        /// <summary>
        /// Returns the stored visible minimum, or Data.Min while none is stored, such as before the
        /// first Data notification. Returns null when there is no Data or no state; callers treat
        /// null as "no window" and do nothing. GetDisplayMaximum follows the same rule.
        /// </summary>
        private double? GetDisplayMinimum()
        {
            if (null == this.Data) return null;
            if (null == this.MarkersState) return null;
            if (this.MarkersState.DisplayMinimum.HasValue)
            {
                return this.MarkersState.DisplayMinimum;
            }
            return Data.Min;
        }
        private double? GetDisplayMaximum()
        {
            if (null == this.Data) return null;
            if (null == this.MarkersState) return null;
            if (this.MarkersState.DisplayMaximum.HasValue)
            {
                return this.MarkersState.DisplayMaximum;
            }
            return Data.Max;
        }

        /// <summary>
        /// Places the play-head line at PlayPosition within the visible window. The line is hidden
        /// when there is no position, the position lies outside Data.Min to Data.Max, or it would
        /// fall inside the image header column.
        /// </summary>
        public void HandlePlayPosition()
        {
            if (null == LinePlayPosition) return;
            if (null == this.C_MarkersContainer) return;
            if (null == this.Data) return;

            double? displayMinimum = this.GetDisplayMinimum();
            double? displayMaximum = this.GetDisplayMaximum();
            if (false == displayMinimum.HasValue
                || false == displayMaximum.HasValue)
            {
                return;
            }

            double? dataPosition = this.PlayPosition;

            // The range check uses the full data range, not the visible window. A position inside
            // the data but outside the zoomed window gives x before or after the tick bar's width
            // and is not hidden by this check.
            if (false == dataPosition.HasValue
                || dataPosition < this.Data.Min
                || dataPosition > this.Data.Max)
            {
                LinePlayPosition.Visibility = Visibility.Collapsed;
                return;
            }

            Point TTB_TickBar_TranslatetPoint = TTB_TickBar.TranslatePoint(new Point(0, 0), this.C_MarkersContainer);
            double x = 0;
            // A zero-width window cannot be mapped, so x stays 0 and the line sits at the tick
            // bar's left edge.
            if ((displayMaximum - displayMinimum) != 0)
            {
                double playHeadWidthForValue = dataPosition.Value - displayMinimum.Value;
                double totalWidthForValue = displayMaximum.Value - displayMinimum.Value;
                double ratio = playHeadWidthForValue / totalWidthForValue;
                double orignalWidth = TTB_TickBar.ActualWidth;
                // Example: window 1000 to 3000, position 1500, tick bar width 800 gives ratio 0.25
                // and x = 200.
                x = ratio * orignalWidth;
            }
            // Adds the tick bar's left offset in the container; with an offset of 150 the line's x
            // becomes 350.
            x += TTB_TickBar_TranslatetPoint.X;
            if (null != this.Data
                && this.Data.AnySeriesShowImageHeader
                && x <= timelineImageHolderWidth
                )
            {
                LinePlayPosition.Visibility = Visibility.Collapsed;
            }
            else
            {
                // Centers the line on x the same way as the hover line: margin is x minus half the
                // line width.
                LinePlayPosition.Margin = new Thickness((x - (LinePlayPosition.ActualWidth / 2)), 0, 0, 0);
                LinePlayPosition.Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Returns count distinct integers from min inclusive to max exclusive, in random order. It
        /// throws ArgumentOutOfRangeException when max is not above min, count is negative, or
        /// count exceeds the range size. Example: count 3 over 0 to 10 draws from 0..7, 0..8 and
        /// 0..9, adds the top value on a collision, then shuffles.
        /// </summary>
        public static List<int> GenerateRandom(int count, int min, int max)
        {

            // initialize set S to empty
            // for J := N-M + 1 to N do
            //   T := RandInt(1, J)
            //   if T is not in S then
            //     insert T in S
            //   else
            //     insert J in S
            //
            // adapted for C# which does not have an inclusive Next(..)
            // and to make it From inculsive and To exclusive

            if (max <= min || count < 0 ||
                    // max - min > 0 required to avoid overflow
                    (count > max - min && max - min > 0))
            {
                // need to use 64-bit to support big ranges (negative min, positive max)
                throw new ArgumentOutOfRangeException("Range " + min + " to " + max +
                        " (" + ((Int64)max - (Int64)min) + " values), or count " + count + " is illegal");
            }

            // generate count random values.
            HashSet<int> candidates = new HashSet<int>();

            // start count values before max, and end at max
            for (int top = max - count; top < max; top++)
            {
                // May strike a duplicate.
                // Need to add +1 to make inclusive generator
                // +1 is safe even for MaxVal max value because top < max
                if (!candidates.Add(random.Next(min, top + 1)))
                {
                    // collision, add inclusive max.
                    // which could not possibly have been added before.
                    candidates.Add(top);
                }
            }

            // load them in to a list, to sort
            List<int> result = candidates.ToList();

            // shuffle the results because HashSet has messed
            // with the order, and the algorithm does not produce
            // random-ordered results (e.g. max-1 will never be the first value)
            for (int i = result.Count - 1; i > 0; i--)
            {
                // Swaps each position, from the end down, with a random index from 0 up to itself,
                // so every order of the values is equally likely.
                int k = random.Next(i + 1);
                int tmp = result[k];
                result[k] = result[i];
                result[i] = tmp;
            }
            return result;
        }

        /// <summary>
        /// Shared by calls to GenerateRandom, so consecutive calls continue one sequence instead of
        /// reseeding each time.
        /// </summary>
        static Random random = new Random();
        /// <summary>
        /// Builds sample data over 0 to 4000 with ten series named "Series 0" to "Series 9". The
        /// first is editable and has 11 markers; the others have 41 markers. Markers are spaced 200
        /// apart, and the marker at index 2 in each series gets an End 50 after its Start.
        /// </summary>
        private TimelineData PrepareTestData()
        {
            TimelineData result = new TimelineData();

            result.Min = 0;
            result.Max = 4000;


            Random rand = new Random();

            // 4000 / 4 gives 1000. The call below therefore asks for 1000 distinct values from 0
            // to 4000 inclusive, since max is passed as Max + 1.
            int randCount = (int)(result.Max / 4);
            for (int j = 0; j < 10; j++)
            {
                TimelineMarkerSeries markerSeries = new TimelineMarkerSeries
                {
                    SeriesName = $"Series {j}"
                };
                if (j == 0)
                {
                    markerSeries.IsMarkersEditable = true;
                }

                ObservableCollection<TimelineMarker> markers = new ObservableCollection<TimelineMarker>();
                List<int> randNumbers = GenerateRandom(randCount, (int)result.Min, (int)result.Max + 1);


                // The loop bound is inclusive, so 10 yields markers at 0 to 2000 and 40 yields
                // markers at 0 to 8000, past Max.
                int randCountWithStart = 40;
                if (j == 0)
                {
                    randCountWithStart = 10;
                }
                for (int i = 0; i <= randCountWithStart; i++)
                {
                    TimelineMarker marker = new TimelineMarker
                    {
                        Start = i * 200
                    };
                    // Index 2 starts at 400, so that marker covers 400 to 450 as a range rather
                    // than a point.
                    if (i == 2)
                    {
                        marker.End = marker.Start + 50;
                    }
                    markers.Add(marker);
                }
                markerSeries.Markers = markers;
                // Series are added under lockObj, so this addition is serialized with any other
                // code in this class that locks the same object.
                lock (this.lockObj)
                {
                    result.Series.Add(markerSeries);
                }
            }

            return result;
        }

        /// <summary>
        /// Reports an edit in a marker control by raising a "MarkerHasChanged" notification on the
        /// series that is the control's DataContext. Anything observing that series learns its
        /// markers changed. Senders that are not marker controls, or controls without a series, are
        /// ignored.
        /// </summary>
        private void TMC_MarkerChangedEvent(object sender, EventArgs e)
        {
            TimelineMarkerControl tmc = sender as TimelineMarkerControl;
            if (null == tmc) return;

            TimelineMarkerSeries tms = tmc.DataContext as TimelineMarkerSeries;
            if (null == tms) return;

            ((IXVELIO.Object.ObjectWithNotifyChanges)tms).OnPropertyChanged("MarkerHasChanged");
        }

        /// <summary>
        /// Hooks the marker row's TimelineMarkerControl to TMC_MarkerChangedEvent: for an event of this
        /// assembly's own controls inside a template the markup compiler writes no hookup, only the
        /// handler's name.
        /// </summary>
        private void MarkersRow_Loaded(object sender, RoutedEventArgs e)
        {
            Panel row = sender as Panel;
            if (null == row) return;

            // Loaded can fire again when the row re-enters the visual tree, so removing the
            // handler before adding it keeps one subscription per marker control.
            foreach (TimelineMarkerControl tmc in row.Children.OfType<TimelineMarkerControl>())
            {
                tmc.MarkerChangedEvent -= this.TMC_MarkerChangedEvent;
                tmc.MarkerChangedEvent += this.TMC_MarkerChangedEvent;
            }
        }

        /// <summary>
        /// Marks the press handled so it stops bubbling from the popup to elements above it.
        /// </summary>
        private void Popup_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Selects every emotion filter of the people series bound to the button, then unchecks the
        /// toggle button stored in the button's Tag. Without filters it returns early and the
        /// toggle keeps its state.
        /// </summary>
        private void AllEmotionsButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Button button = sender as Button;
            if (null == button) return;

            Code.MainPlayer.TimelineManager.CurioTimelineSeriesHandler.CurioTimelinePeopleMarkerSeries people = button.DataContext as Code.MainPlayer.TimelineManager.CurioTimelineSeriesHandler.CurioTimelinePeopleMarkerSeries;
            if (null == people) return;

            if (people.EmotionFilters.IsNullOrEmpty()) return;

            people.EmotionFilters.ForEach((ef) =>
            {
                ef.IsSelected = true;
            });


            // The toggle is reached through Tag, set in markup, rather than through the visual
            // tree. A missing or non-toggle Tag leaves the filters selected and skips unchecking.
            ToggleButton filterToggleButton = button.Tag as ToggleButton;
            if (null == filterToggleButton) return;
            filterToggleButton.IsChecked = false;
        }

        /// <summary>
        /// After the user drags the splitter, the persisted state of the series editor column is
        /// marked as not collapsed. Nothing changes when the timeline state or column state is
        /// missing.
        /// </summary>
        private void GridSplitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            var sessionSetting = Code.MainPlayer.ApplicationSettings.SettingsManagerBase<Code.MainPlayer.ApplicationSettings.StateSettingsManager, Code.MainPlayer.ApplicationSettings.StateSettings>.Instance.data;
            if (null == sessionSetting.timeline) return;

            IXVELIO.WPF.UI.UIHelper.GridState.Column colState = sessionSetting.timeline.CD_TimelineSeriesEditor_ColumnState;
            if (null == colState) return;

            colState.Collapsed = false;
        }
        #endregion //event handler
    }
}
