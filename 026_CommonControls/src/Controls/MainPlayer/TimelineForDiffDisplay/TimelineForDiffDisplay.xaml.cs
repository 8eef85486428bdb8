/*
 * Shows the result of comparing two sources as a zoomable, pannable timeline, with the frames of
 * both sources aligned on one shared axis. At construction the control takes the player controller
 * singleton and binds its Data, SeriesChanged and PlayPosition to that controller's managers.
 * Seeking, marker navigation and difference-report export are all handed to the controller's
 * compareFileDifferenceManager. The control's own setters and dependency-property callbacks raise
 * PropertyChanged, and Timeline_PropertyChanged is where the control reacts: it resets the visible
 * range on new data, moves the play-position line, switches the cursor and releases mouse capture
 * when a drag ends. The visible range and zoom live in one MarkersSyncState object; wheel zoom,
 * panning, dragging and the zoom commands rewrite it and then ask the tick bar to re-render.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.CompareFileDifference;
using CommonControls.Code.MainPlayer.CompareFileDifference.FileDiff;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.TimelineManager;
using CommonControls.Controls.MainPlayer.Timeline;
using static CommonControls.Controls.MainPlayer.Timeline.Util;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using CommonControls.Code.MainPlayer.AssetsErrors;
using CommonControls.resources;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.WPF;
using IXVELIO.WPF.Commands;
using IXVELIO.WPF.Transversing;
using IXVELIO.WPF.UI.UIHelper;
using IXVELIO.WPF.Windows.RWindow;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;
using Xceed.Wpf.AvalonDock.Layout;
using ControlCommands = IXVELIO.WPF.Commands.GeneralRoutedUICommands;

namespace CommonControls.Controls.MainPlayer.TimelineForDiffDisplay
{
    // An implementation to display comparison result in a way, (1) the difference between 2 sources are aligned together based on frame number (2) display them using Timeline
    public partial class TimelineForDiffDisplay : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Raised by OnPropertyChanged. The control subscribes to this event itself at the end of
        /// the constructor, so Timeline_PropertyChanged sees every notification raised here,
        /// including those for private properties such as DraggingView and DraggingZoom.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// A derived control can override this. An override that skips the base call stops
        /// Timeline_PropertyChanged, and with it the range reset, cursor switching and capture
        /// release, from running.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        // Constants
        const double PanSpeed = 20;

        /// <summary>
        /// Width in pixels of the image column at the left of the rows, read from a resource once
        /// the markup has loaded. When any series shows an image header, the mouse line and the
        /// play line are hidden at an X at or left of this width, and a double click there does not
        /// seek.
        /// </summary>
        double timelineImageHolderWidth;

        // Dependency Properties
        #region Data:
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register(
            "Data",
            typeof(TimelineData),
            typeof(TimelineForDiffDisplay),
            new PropertyMetadata(null, new PropertyChangedCallback(DataPropertyChanged)));

        /// <summary>
        /// Runs when the effective value of Data changes, including updates that arrive through the
        /// binding set in the constructor. It forwards the change as a PropertyChanged notification
        /// so that Timeline_PropertyChanged can reset the visible range for the new data.
        /// </summary>
        private static void DataPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            TimelineForDiffDisplay timeline = (TimelineForDiffDisplay)element;

            if (e.NewValue != e.OldValue)
            {
                timeline.OnPropertyChanged("Data");
            }
        }

        /// <summary>
        /// Timeline content, bound to the Data of the file-difference timeline manager. A change
        /// made through this setter is announced twice, once by the callback and once here. The
        /// Data branch of Timeline_PropertyChanged only assigns values, so the repeat ends in the
        /// same state.
        /// </summary>
        public TimelineData Data
        {
            get { return (TimelineData)GetValue(DataProperty); }
            set
            {
                if (Equals(Data, value))
                    return;
                SetValue(DataProperty, value);
                OnPropertyChanged("Data");
            }
        }
        #endregion

        #region SeriesChanged:
        /// <summary>
        /// Registered with a null default, so the first non-null value delivered by the binding
        /// counts as a change and reaches the callback.
        /// </summary>
        public static readonly DependencyProperty SeriesChangedProperty = DependencyProperty.Register(
            "SeriesChanged",
            typeof(object),
            typeof(TimelineForDiffDisplay),
            new PropertyMetadata(null, new PropertyChangedCallback(SeriesChangedPropertyChanged)));

        private static void SeriesChangedPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            TimelineForDiffDisplay timeline = (TimelineForDiffDisplay)element;

            if (e.NewValue != e.OldValue)
            {
                timeline.OnPropertyChanged("SeriesChanged");
            }
        }

        /// <summary>
        /// Bound to Data.SeriesChanged. The value itself is never read here; only the change
        /// notification matters, and Timeline_PropertyChanged uses it to pick a visible series in
        /// the markers list.
        /// </summary>
        public object SeriesChanged
        {
            get { return GetValue(SeriesChangedProperty); }
            set
            {
                if (object.Equals(SeriesChanged, value))
                    return;
                SetValue(SeriesChangedProperty, value);
                OnPropertyChanged("SeriesChanged");
            }
        }
        #endregion

        #region PlayPosition:
        /// <summary>
        /// Has a null default. A null play position hides the play line in HandlePlayPosition and
        /// leaves the range unchanged in KeepPlayPositionVisibleInTimeline, because comparisons
        /// with null are false.
        /// </summary>
        public static readonly DependencyProperty PlayPositionProperty = DependencyProperty.Register(
            "PlayPosition",
            typeof(double?),
            typeof(TimelineForDiffDisplay),
            new PropertyMetadata(null, new PropertyChangedCallback(PlayPositionPropertyChanged))); //Update PlayPosition

        private static void PlayPositionPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            TimelineForDiffDisplay timeline = (TimelineForDiffDisplay)element;

            if (e.NewValue != e.OldValue)
            {
                timeline.OnPropertyChanged("PlayPosition");
            }
        }

        /// <summary>
        /// Current playback position on the aligned axis, bound to positionForTrack of the
        /// compare-result controller. Each change first shifts the visible range if the position
        /// has left it, and then redraws the play line.
        /// </summary>
        public double? PlayPosition
        {
            get { return (double?)GetValue(PlayPositionProperty); }
            set
            {
                if (Nullable.Equals(PlayPosition, value))
                    return;
                SetValue(PlayPositionProperty, value);
                OnPropertyChanged("PlayPosition");
            }
        }
        #endregion      

        #region MouseCursorState:
        public static readonly DependencyProperty MouseCursorStateProperty = DependencyProperty.Register(
            "MouseCursorState",
            typeof(CursorState),
            typeof(TimelineForDiffDisplay),
            new PropertyMetadata(CursorState.Default, new PropertyChangedCallback(MouseCursorStatePropertyChanged)));

        private static void MouseCursorStatePropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            TimelineForDiffDisplay timeline = (TimelineForDiffDisplay)element;

            if (e.NewValue != e.OldValue)
            {
                timeline.OnPropertyChanged("MouseCursorState");
            }
        }

        /// <summary>
        /// The setter has no equality check. WPF calls MouseCursorStatePropertyChanged only when
        /// the effective value really changes, so assigning Dragging on every mouse move sets the
        /// override cursor just once.
        /// </summary>
        public CursorState MouseCursorState
        {
            get { return (CursorState)GetValue(MouseCursorStateProperty); }
            set
            {
                SetValue(MouseCursorStateProperty, value);
            }
        }
        #endregion

        #region MarkersState:
        MarkersSyncState _markersState;
        /// <summary>
        /// Holds the visible range, the zoom and the marker selection for this control.
        /// ResetMarkersState replaces the whole object, and the notification raised here tells
        /// listeners to read the new instance.
        /// </summary>
        public MarkersSyncState MarkersState
        {
            get { return _markersState; }
            set
            {
                if (Equals(_markersState, value))
                    return;
                _markersState = value;
                OnPropertyChanged("MarkersState");
            }
        }

        /// <summary>
        /// Change-notifying holder of view state: the display range, the zoom factor, selected
        /// markers, a drag flag, several trigger objects and clipboard data. Each setter returns
        /// early on an equal value, so assigning the same range again raises nothing. Within this
        /// file only the range and the zoom factor are written.
        /// </summary>
        public class MarkersSyncState : ObjectWithNotifyChanges
        {
            #region DisplayMaximum:
            /// <summary>
            /// Null means no stored upper bound. GetDisplayMaximum then falls back to Data.Max, and
            /// KeepPlayPositionVisibleInTimeline does nothing because the distance it needs is
            /// null.
            /// </summary>
            double? _displayMaximum;
            public double? DisplayMaximum
            {
                get { return _displayMaximum; }
                set
                {
                    if (Nullable.Equals(_displayMaximum, value))
                        return;
                    _displayMaximum = value;
                    OnPropertyChanged("DisplayMaximum");
                }
            }
            #endregion

            #region DisplayMinimum:
            /// <summary>
            /// Null means no stored lower bound. GetDisplayMinimum then falls back to Data.Min.
            /// </summary>
            double? _displayMinimum;
            public double? DisplayMinimum
            {
                get { return _displayMinimum; }
                set
                {
                    if (Nullable.Equals(_displayMinimum, value))
                        return;
                    _displayMinimum = value;
                    OnPropertyChanged("DisplayMinimum");
                }
            }
            #endregion

            #region ZoomFactor:
            double? _zoomFactor;
            /// <summary>
            /// Null means not zoomed. ResetZoom stores null and a new Data stores 1, and
            /// CurrentZoomFactor reads both as 1. The setter also announces CurrentZoomFactor,
            /// because that value is derived from this one.
            /// </summary>
            public double? ZoomFactor
            {
                get { return _zoomFactor; }
                set
                {
                    if (Nullable.Equals(_zoomFactor, value))
                        return;
                    _zoomFactor = value;
                    OnPropertyChanged("CurrentZoomFactor");
                    OnPropertyChanged("ZoomFactor");
                }
            }
            /// <summary>
            /// DragView and PanningByMouseWheel compare this value with exactly 1 to decide whether
            /// the view is zoomed. Any other value, however close to 1, allows dragging and
            /// panning.
            /// </summary>
            public double CurrentZoomFactor
            {
                get
                {
                    if (ZoomFactor.HasValue == false)
                        return 1.0;
                    else
                        return (double)ZoomFactor;
                }
            }
            #endregion

            #region DataItemsSelected:
            /// <summary>
            /// Compared with Equals, so assigning a different collection object counts as a change
            /// and raises a notification even when it holds the same markers.
            /// </summary>
            IEnumerable<TimelineMarker> _dataItemsSelected;
            public IEnumerable<TimelineMarker> DataItemsSelected
            {
                get { return _dataItemsSelected; }
                set
                {
                    if (Equals(_dataItemsSelected, value))
                        return;
                    _dataItemsSelected = value;
                    OnPropertyChanged("DataItemsSelected");
                }
            }
            #endregion

            #region DraggingItemStartForSync:
            bool _draggingItemStartForSync = false;
            public bool DraggingItemStartForSync
            {
                get { return _draggingItemStartForSync; }
                set
                {
                    if (_draggingItemStartForSync == value)
                        return;
                    _draggingItemStartForSync = value;
                    OnPropertyChanged("DraggingItemStartForSync");
                }
            }
            #endregion
           
            #region RenderForSync:
            SyncTrigger _renderForSync;
            public SyncTrigger RenderForSync
            {
                get { return _renderForSync; }
                set
                {
                    if (Equals(_renderForSync, value))
                        return;
                    _renderForSync = value;
                    OnPropertyChanged("RenderForSync");
                }
            }
            #endregion

            #region RenderForSyncWithDelay:
            SyncTrigger _renderForSyncWithDelay;
            public SyncTrigger RenderForSyncWithDelay
            {
                get { return _renderForSyncWithDelay; }
                set
                {
                    if (Equals(_renderForSyncWithDelay, value))
                        return;
                    _renderForSyncWithDelay = value;
                    OnPropertyChanged("RenderForSyncWithDelay");
                }
            }
            #endregion

            #region RenderForSelectedItemsForSync:
            SyncTrigger _renderForSelectedItemsForSync;
            public SyncTrigger RenderForSelectedItemsForSync
            {
                get { return _renderForSelectedItemsForSync; }
                set
                {
                    if (Equals(_renderForSelectedItemsForSync, value))
                        return;
                    _renderForSelectedItemsForSync = value;
                    OnPropertyChanged("RenderForSelectedItemsForSync");
                }
            }
            #endregion

            #region TooltipHideForSync:
            SyncTrigger _tooltipHideForSync;
            public SyncTrigger TooltipHideForSync
            {
                get { return _tooltipHideForSync; }
                set
                {
                    if (Equals(_tooltipHideForSync, value))
                        return;
                    _tooltipHideForSync = value;

                    OnPropertyChanged("TooltipHideForSync");
                }
            }
            #endregion

            #region ClipboardActionForSync:
            TimelineMarkerControl.ClipboardActionSyncTrigger _clipboardActionForSync;
            public TimelineMarkerControl.ClipboardActionSyncTrigger ClipboardActionForSync
            {
                get { return _clipboardActionForSync; }
                set
                {
                    if (Equals(_clipboardActionForSync, value))
                        return;
                    _clipboardActionForSync = value;
                    OnPropertyChanged("ClipboardActionForSync");
                }
            }
            #endregion

            #region Clipboard:
            TimelineMarkerControl.ClipboardData _clipboard;
            public TimelineMarkerControl.ClipboardData Clipboard
            {
                get { return _clipboard; }
                set
                {
                    if (Equals(_clipboard, value))
                        return;
                    _clipboard = value;
                    OnPropertyChanged("Clipboard");
                }
            }
            #endregion

            #region DeleteMarkerForSync:
            TimelineMarkerControl.DeleteMarkerSyncTrigger _deleteMarkerForSync;
            public TimelineMarkerControl.DeleteMarkerSyncTrigger DeleteMarkerForSync
            {
                get { return _deleteMarkerForSync; }
                set
                {
                    if (Equals(_deleteMarkerForSync, value))
                        return;
                    _deleteMarkerForSync = value;
                    OnPropertyChanged("DeleteMarkerForSync");
                }
            }
            #endregion
        }
        #endregion

        #region LB_Markers:
        /// <summary>
        /// Set from the template in OnApplyTemplate and null before that. The scroll-to command and
        /// the SeriesChanged branch check it before use.
        /// </summary>
        ListBox _lbMarkers;
        /// <summary>
        /// the listbox contains the data
        /// </summary>
        public ListBox LB_Markers
        {
            get { return _lbMarkers; }
            set
            {
                if (Equals(_lbMarkers, value))
                    return;
                _lbMarkers = value;
                OnPropertyChanged("LB_Markers");
            }
        }
        #endregion

        #region SV_Markers:
        /// <summary>
        /// Stays null until the list box has raised Loaded, because it is searched for among the
        /// list box's visual children at that point.
        /// </summary>
        ScrollViewer _svMarkers;
        /// <summary>
        /// the scroll viewer the contains the data
        /// </summary>
        public ScrollViewer SV_Markers
        {
            get { return _svMarkers; }
            set
            {
                if (Equals(_svMarkers, value))
                    return;
                _svMarkers = value;
                OnPropertyChanged("SV_Markers");
            }
        }
        #endregion       

        #region TV_Data:
        /// <summary>
        /// Only checked for null by CheckBox_PreviewMouseLeftButtonDown, which does nothing until
        /// the template has supplied it.
        /// </summary>
        TreeView _tvData;
        /// <summary>
        /// the treeview that contains all the data series
        /// </summary>
        public TreeView TV_Data
        {
            get { return _tvData; }
            set
            {
                if (Equals(_tvData, value))
                    return;
                _tvData = value;
                OnPropertyChanged("TV_Data");
            }
        }
        #endregion

        #region LineMouseCursor:
        /// <summary>
        /// Positioned by setting its left margin so that its centre sits under the mouse. It is
        /// hidden when the mouse leaves C_MarkersContainer or is over the image column.
        /// </summary>
        Rectangle _lineMouseCursor;
        /// <summary>
        /// a line for mouse cursor follow
        /// </summary>
        public Rectangle LineMouseCursor
        {
            get { return _lineMouseCursor; }
            set
            {
                if (Equals(_lineMouseCursor, value))
                    return;
                _lineMouseCursor = value;
                OnPropertyChanged("LineMouseCursor");
            }
        }
        #endregion

        #region LinePlayPosition:
        /// <summary>
        /// Placed by HandlePlayPosition using the same left-margin technique as the mouse line.
        /// </summary>
        Rectangle _linePlayPosition;
        /// <summary>
        /// a line for video play position
        /// </summary>
        public Rectangle LinePlayPosition
        {
            get { return _linePlayPosition; }
            set
            {
                if (Equals(_linePlayPosition, value))
                    return;
                _linePlayPosition = value;
                OnPropertyChanged("LinePlayPosition");
            }
        }
        #endregion

        #region C_MarkersContainer:
        /// <summary>
        /// Receives the mouse handlers and the mouse capture used while dragging. The X positions
        /// of both lines are measured relative to this element.
        /// </summary>
        FrameworkElement _markersContainer;
        /// <summary>
        /// the control that contains the timeline markers & timeline tick bar
        /// </summary>
        public FrameworkElement C_MarkersContainer
        {
            get { return _markersContainer; }
            set
            {
                if (Equals(_markersContainer, value))
                    return;

                _markersContainer = value;
                OnPropertyChanged("C_MarkersContainer");
            }
        }
        #endregion

        #region TTB_TickBar:
        /// <summary>
        /// Converts between pixel X and timeline values, and re-renders after each range change
        /// through TriggerRenderSyncWithDelay. Most handlers use it without a null check, so they
        /// require OnApplyTemplate to have found it first.
        /// </summary>
        TimelineTickBar _tickBar;
        /// <summary>
        /// the timeline tick bar
        /// </summary>
        public TimelineTickBar TTB_TickBar
        {
            get { return _tickBar; }
            set
            {
                if (Equals(_tickBar, value))
                    return;
                _tickBar = value;
                OnPropertyChanged("TTB_TickBar");
            }
        }
        #endregion

        #region TimelineMarkerControl_DblClickCallback:
        /// <summary>
        /// Set in the constructor to seek the comparison to the position of the double-clicked
        /// marker.
        /// </summary>
        TimelineMarkerControl.DblClickCallbackFunc _dblClickCallback;
        /// <summary>
        /// a function will get called to get invoked when double clicked on a marker
        /// </summary>
        public TimelineMarkerControl.DblClickCallbackFunc TimelineMarkerControl_DblClickCallback
        {
            get { return _dblClickCallback; }
            set
            {
                if (Equals(_dblClickCallback, value))
                    return;
                _dblClickCallback = value;

                OnPropertyChanged("TimelineMarkerControl_DblClickCallback");
            }
        }
        #endregion

        #region TimelineTickBar_GetPostionDisplayStringFunc:
        /// <summary>
        /// Supplies the tick bar labels for source 1. The constructor sets it to
        /// GetPositionDisplayForEmpty with Source1.
        /// </summary>
        TimelineTickBar.PostionDisplayStringFunc _getPostionDisplayStringFunc;
        public TimelineTickBar.PostionDisplayStringFunc TimelineTickBar_GetPostionDisplayStringFunc
        {
            get { return _getPostionDisplayStringFunc; }
            set
            {
                if (Equals(_getPostionDisplayStringFunc, value))
                    return;
                _getPostionDisplayStringFunc = value;

                OnPropertyChanged("TimelineTickBar_GetPostionDisplayStringFunc");
            }
        }
        #endregion

        #region TimelineTickBar_GetPostionDisplay_ForCompareSource_StringFunc:
        /// <summary>
        /// Supplies the labels for source 2, so that each source's axis shows its own frame or
        /// timecode at the same aligned position.
        /// </summary>
        TimelineTickBar.PostionDisplayStringFunc _getPostionDisplayForCompareSourceStringFunc;
        public TimelineTickBar.PostionDisplayStringFunc TimelineTickBar_GetPostionDisplay_ForCompareSource_StringFunc
        {
            get { return _getPostionDisplayForCompareSourceStringFunc; }
            set
            {
                if (Equals(_getPostionDisplayForCompareSourceStringFunc, value))
                    return;
                _getPostionDisplayForCompareSourceStringFunc = value;

                OnPropertyChanged("TimelineTickBar_GetPostionDisplay_ForCompareSource_StringFunc");
            }
        }
        #endregion
       
        /// <summary>
        /// Turns a position on the aligned axis into a label for one source. Util.GetPlayPosition
        /// first turns the position into a frame. The difference manager then maps that frame to
        /// the source's own file frame, and also to the other source's frame. If this source has no
        /// frame there, the method returns a dash placeholder; otherwise DisplayHelper formats the
        /// frame.
        /// </summary>
        string GetPositionDisplayForEmpty(double position, FileDiffHelper.DiffResult.Diff.SourceType sourceType, AXPlayerController.PositionInfo.HighlightType positionDisplayType)
        {
            long val = Controls.MainPlayer.Timeline.Util.GetPlayPosition(position);

            long? sourceFrame = null;
            var compareFileDifferenceManager = axPlayerController.compareFileDifferenceManager;
            // Source 2 labels use the compare-source controller so that its own timecode settings
            // apply. Source 1 uses the main controller.
            var currentController = axPlayerController;
            if (sourceType == FileDiffHelper.DiffResult.Diff.SourceType.Source2)
            {
                currentController = axPlayerController_CompareSource;
            }
            // Frame of the opposite source at the same aligned position. Only its digit count is
            // used, to size the dash placeholder.
            long? emptyFrame = null;
            if (sourceType == FileDiffHelper.DiffResult.Diff.SourceType.Source1)
            {
                sourceFrame = compareFileDifferenceManager?.GetActualFilePosition(val, FileDiffHelper.DiffResult.Diff.SourceType.Source1);
                emptyFrame = compareFileDifferenceManager?.GetActualFilePosition(val, FileDiffHelper.DiffResult.Diff.SourceType.Source2);
            }
            else if (sourceType == FileDiffHelper.DiffResult.Diff.SourceType.Source2)
            {
                sourceFrame = compareFileDifferenceManager?.GetActualFilePosition(val, FileDiffHelper.DiffResult.Diff.SourceType.Source2);
                emptyFrame = compareFileDifferenceManager?.GetActualFilePosition(val, FileDiffHelper.DiffResult.Diff.SourceType.Source1);
            }

            // Both -1 and null mean this source has no frame at this position. A null manager also
            // produces null and ends up here.
            if (sourceFrame == -1 || !sourceFrame.HasValue)
            {
                if (positionDisplayType == AXPlayerController.PositionInfo.HighlightType.FRAME)
                {
                    if (emptyFrame.HasValue)
                    {
                        // For example, if the other source is at frame 1234, the placeholder is
                        // four dashes, the same width as that source's label.
                        var emptyFrameLen = emptyFrame.ToString().Length;
                        return "-".Repeat(emptyFrameLen);
                    }
                    else
                    {
                        // Used when the other source's frame is unknown as well.
                        return "--";
                    }
                }
                else if (positionDisplayType == AXPlayerController.PositionInfo.HighlightType.TCR)
                {
                    return "--:--:--.---";
                }
                else if (positionDisplayType == AXPlayerController.PositionInfo.HighlightType.TCR ||
                         positionDisplayType == AXPlayerController.PositionInfo.HighlightType.CTC)
                {
                    var isDropFrame = false;
                    if (sourceType == FileDiffHelper.DiffResult.Diff.SourceType.Source1)
                    {
                        isDropFrame = currentController.isDropFrame;
                    }
                    else if (sourceType == FileDiffHelper.DiffResult.Diff.SourceType.Source2)
                    {
                        isDropFrame = currentController.isDropFrame;
                    }
                    // The drop-frame flag of the source's controller picks the last separator:
                    // "--:--:--;--" when isDropFrame is true, otherwise "--:--:--:--".
                    return "--:--:--" + (isDropFrame ? ";" : ":") + "--";
                }
            }
            // Reached when the source has a frame. DisplayHelper formats it for the chosen display
            // type using that source's controller.
            return DisplayHelper.GetDisplayString(sourceFrame.Value, positionDisplayType, currentController);
        }

        #region axPlayerController:
        AXPlayerController _axPlayerController;
        /// <summary>
        /// The player controller singleton, taken once in the constructor. Every handler reads
        /// compareFileDifferenceManager through this controller at the moment it runs.
        /// </summary>
        AXPlayerController axPlayerController
        {
            get { return _axPlayerController; }
            set
            {
                if (Equals(_axPlayerController, value))
                    return;
                _axPlayerController = value;
                OnPropertyChanged("axPlayerController");
            }
        }
        #endregion

        #region axPlayerController_CompareSource:
        AXPlayerController _axPlayerControllerCompareSource;
        /// <summary>
        /// Controller of the second source, reached through a null-conditional chain. It is null
        /// when any link of that chain is null.
        /// </summary>
        AXPlayerController axPlayerController_CompareSource
        {
            get { return _axPlayerControllerCompareSource; }
            set
            {
                if (Equals(_axPlayerControllerCompareSource, value))
                    return;
                _axPlayerControllerCompareSource = value;
                OnPropertyChanged("axPlayerController_CompareSource");
            }
        }
        #endregion

        #region compareFileDifferenceManager:
        CompareFileDifferenceManager _compareFileDifferenceManager;
        /// <summary>
        /// A copy of the controller's manager taken at construction. If the controller later holds
        /// a different manager, this property keeps the old one, while the handlers use the
        /// controller's current manager.
        /// </summary>
        public CompareFileDifferenceManager compareFileDifferenceManager
        {
            get { return _compareFileDifferenceManager; }
            set
            {
                if (Equals(_compareFileDifferenceManager, value))
                    return;
                _compareFileDifferenceManager = value;
                OnPropertyChanged("compareFileDifferenceManager");
            }
        }
        #endregion

        #region DraggingView:
        DragViewHelper.DraggingViewObject _draggingView;
        /// <summary>
        /// Non-null while a view drag is pending or running. Setting it back to null makes
        /// Timeline_PropertyChanged release the mouse capture.
        /// </summary>
        DragViewHelper.DraggingViewObject DraggingView
        {
            get { return _draggingView; }
            set
            {
                if (Equals(_draggingView, value))
                    return;
                _draggingView = value;
                OnPropertyChanged("DraggingView");
            }
        }
        #endregion

        #region DraggingZoom:
        DragZoomHelper.DraggingZoomObject _draggingZoom;
        /// <summary>
        /// Non-null while a zoom drag is pending or running. Clearing it releases the capture in
        /// the same way as DraggingView.
        /// </summary>
        DragZoomHelper.DraggingZoomObject DraggingZoom
        {
            get { return _draggingZoom; }
            set
            {
                if (Equals(_draggingZoom, value))
                    return;
                _draggingZoom = value;
                OnPropertyChanged("DraggingZoom");
            }
        }
        #endregion

        /// <summary>
        /// The order of steps matters. The controllers and callbacks are set first, then the
        /// bindings, then ResetMarkersState so MarkersState is non-null from construction on, then
        /// the command bindings. InitializeComponent follows, then the resource lookup, which needs
        /// the loaded markup, and last the self-subscription to PropertyChanged.
        /// </summary>
        public TimelineForDiffDisplay()
        {
            // Setup axPlayerController
            axPlayerController = AXPlayerController.Instance();
            // The null-conditional chain leaves the source-2 controller null when the comparison
            // has no compare source.
            axPlayerController_CompareSource = axPlayerController?.Comparison_CompareSource_OCX?.Value;
            compareFileDifferenceManager = axPlayerController.compareFileDifferenceManager;

            // Set callbacks for TimelineMarkerControl
            this.TimelineMarkerControl_DblClickCallback = (position) =>
            {
                // Seeks the comparison to the marker's aligned position. A null manager makes the
                // call a no-op.
                axPlayerController.compareFileDifferenceManager?.GoToPosition(position);                
            };

            //Set call back function to get position strings for TimelineTickBar
            this.TimelineTickBar_GetPostionDisplayStringFunc = (position, positionDisplayType) =>
            {
                // Each label callback fixes the source, so one method serves both axes.
                return GetPositionDisplayForEmpty(position, FileDiffHelper.DiffResult.Diff.SourceType.Source1, positionDisplayType);
            };
            this.TimelineTickBar_GetPostionDisplay_ForCompareSource_StringFunc = (position, positionDisplayType) =>
            {
                return GetPositionDisplayForEmpty(position, FileDiffHelper.DiffResult.Diff.SourceType.Source2, positionDisplayType);
            };

            // Bind self properties
            SetBinding(DataProperty, new Binding() { Source = axPlayerController.timelineForFileDifferenceManager, Path = new PropertyPath("Data") });
            // The path goes through Data, so swapping in a new Data object also refreshes this
            // value from the new object's SeriesChanged.
            SetBinding(SeriesChangedProperty, new Binding() { Source = axPlayerController.timelineForFileDifferenceManager, Path = new PropertyPath("Data.SeriesChanged") });
            // The play position comes from the compare-result controller, not from the main one.
            SetBinding(PlayPositionProperty, new Binding() { Source = axPlayerController.AXPlayerController_CompareResult, Path = new PropertyPath("positionForTrack") });

            // Setup input command handling
            // Setup display range sync
            ResetMarkersState();

            #region command CheckAllTimelineSeries:
            // Routed commands reach these handlers as they bubble up to this control. A binding
            // without a CanExecute handler, such as MarkerClick or the zoom commands, is treated
            // as always executable by WPF.
            CommandBindings.Add(
                new CommandBinding(
                    TimelineForDiffDisplay.Commands.CheckAllTimelineSeries,
                    CheckAllTimelineSeries_Executed,
                    CheckAllTimelineSeries_CanExecute
                    )
                );
            #endregion

            #region command UncheckAllTimelineSeries:
            CommandBindings.Add(
                new CommandBinding(
                    TimelineForDiffDisplay.Commands.UncheckAllTimelineSeries,
                    UncheckAllTimelineSeries_Executed,
                    UncheckAllTimelineSeries_CanExecute
                    )
                );
            #endregion

            #region command ScrollToTimelineSeries:
            CommandBindings.Add(
                new CommandBinding(
                    TimelineForDiffDisplay.Commands.ScrollToTimelineSeries,
                    ScrollToTimelineSeries_Executed,
                    ScrollToTimelineSeries_CanExecute
                    )
                );
            #endregion

            #region command DolbyVisionFrameOffsetEdit:
            CommandBindings.Add(
                 new CommandBinding(
                     TimelineForDiffDisplay.Commands.DolbyVisionFrameOffsetEdit,
                     DolbyVisionFrameOffsetEdit_Executed,
                     DolbyVisionFrameOffsetEdit_CanExecute
                     )
                 );
            #endregion

            #region command MarkerClick:
            CommandBindings.Add(
                 new CommandBinding(
                     TimelineForDiffDisplay.Commands.MarkerClick,
                     MarkerClick_executed
                     )
                 );
            #endregion

            #region command EnableDisableLogAssetsErrors:
            CommandBindings.Add(
                new CommandBinding(
                    TimelineForDiffDisplay.Commands.EnableDisableLogAssetsErrors,
                    EnableDisableLogAssetsErrors_Executed,
                    EnableDisableLogAssetsErrors_CanExecute)
                );
            #endregion
            #region command ExportAssetsErrors:
            CommandBindings.Add(
              new CommandBinding(
                  TimelineForDiffDisplay.Commands.ExportAssetsErrors,
                  ExportAssetsErrors_Executed,
                  ExportAssetsErrors_CanExecute)
              );
            #endregion

            #region command EnableDisableMediaMatchLogs:
            CommandBindings.Add(
                new CommandBinding(
                    TimelineForDiffDisplay.Commands.EnableDisableMediaMatchLogs,
                    EnableDisableMediaMatchLogs_Executed,
                    EnableDisableMediaMatchLogs_CanExecute)
                );
            #endregion

            #region command ExportMediaMatchLogs:
            CommandBindings.Add(
                new CommandBinding(
                    TimelineForDiffDisplay.Commands.ExportMediaMatchLogs,
                    ExportMediaMatchLogs_Executed,
                    ExportMediaMatchLogs_CanExecute)
                );
            #endregion

            #region command ExportFileDiffReport:
            CommandBindings.Add(
                new CommandBinding(
                    TimelineForDiffDisplay.Commands.ExportFileDiffReport,
                    ExportFileDiffReport_Executed,
                    ExportFileDiffReport_CanExecute)
                );
            #endregion

            #region command ExportFileDiffReportInXML:
            CommandBindings.Add(
                new CommandBinding(
                    TimelineForDiffDisplay.Commands.ExportFileDiffReportInXML,
                    ExportFileDiffReportInXML_Executed,
                    ExportFileDiffReportInXML_CanExecute)
                );
            #endregion

            #region command ExportFileDiffMarkersForSource1:
            CommandBindings.Add(
                new CommandBinding(
                    TimelineForDiffDisplay.Commands.ExportFileDiffMarkersForSource1,
                    ExportFileDiffMarkersForSource1_Executed,
                    ExportFileDiffMarkersForSource1_CanExecute)
                );
            #endregion

            #region command ExportFileDiffMarkersForSource2:
            CommandBindings.Add(
                new CommandBinding(
                    TimelineForDiffDisplay.Commands.ExportFileDiffMarkersForSource2,
                    ExportFileDiffMarkersForSource2_Executed,
                    ExportFileDiffMarkersForSource2_CanExecute)
                );
            #endregion

            #region command First:
            // The shared First, Last, Previous and Next commands are mapped to marker navigation
            // in the difference manager.
            CommandBindings.Add(
                new CommandBinding(
                    ControlCommands.First,
                    GoToFirstMarker_Executed,
                    GoToFirstMarker_CanExecute)
                );
            #endregion

            #region command Last:
            CommandBindings.Add(
                new CommandBinding(
                    ControlCommands.Last,
                    GoToLastMarker_Executed,
                    GoToLastMarker_CanExecute)
                );
            #endregion

            #region command Previous:
            CommandBindings.Add(
                new CommandBinding(
                    ControlCommands.Previous,
                    GoToPreviousMarker_Executed,
                    GoToPreviousMarker_CanExecute)
                );
            #endregion

            #region command Next:
            CommandBindings.Add(
                new CommandBinding(
                    ControlCommands.Next,
                    GoToNextMarker_Executed,
                    GoToNextMarker_CanExecute)
                );
            #endregion

            #region command ResetZoom:
            // The shared zoom commands act on MarkersState and the tick bar; see
            // ResetZoom_Executed and DoZoomFromCenter.
            CommandBindings.Add(
                new CommandBinding(
                    ControlCommands.ResetZoom,
                    ResetZoom_Executed
                    )
                );
            #endregion

            #region command ZoomIn:
            CommandBindings.Add(
                new CommandBinding(
                    ControlCommands.ZoomIn,
                    ZoomIn_Executed
                    )
                );
            #endregion

            #region command ZoomOut:
            CommandBindings.Add(
                new CommandBinding(
                    ControlCommands.ZoomOut,
                    ZoomOut_Executed
                    )
                );
            #endregion
            
            // Load XAML
            InitializeComponent();

            // Set ImageHolder width
            this.timelineImageHolderWidth = (double)FindResource(Timeline.ResourceKeys.TimelineImageHolderWidth);

            // After loading the xaml resources -- assign events
            this.PropertyChanged -= this.Timeline_PropertyChanged;
            // Subscribed only now, after InitializeComponent. Notifications raised earlier, such
            // as a Data value the bindings may already have delivered, do not reach
            // Timeline_PropertyChanged. For that case the display-range getters fall back to
            // Data.Min and Data.Max. The removal just before keeps a single subscription.
            this.PropertyChanged += this.Timeline_PropertyChanged;
        }

        #region ApplyTemplate:
        /// <summary>
        /// Looks up the named template parts and attaches the mouse handlers to C_MarkersContainer.
        /// Each handler is removed before it is added, so applying the template again to the same
        /// element leaves one subscription per handler. The wheel handler is attached to the
        /// container, so wheel zoom and panning work anywhere over the markers area.
        /// </summary>
        public override void OnApplyTemplate()
        {
            // General initialization of Views
            base.OnApplyTemplate();
            this.LB_Markers = this.GetTemplateChild(ControlsName.LB_Markers) as ListBox;
            RoutedEventHandler action = (sender, e) => 
            {
                // Finds the scroll viewer with the expected name among the list box's visual
                // children. Until this runs, SV_Markers stays null.
                this.SV_Markers = LB_Markers.FindVisualChild<ScrollViewer>(sv => sv.Name == ControlsName.SV_Markers);
            };
            this.LB_Markers.Loaded -= action;
            this.LB_Markers.Loaded += action;
            this.LineMouseCursor = this.GetTemplateChild(ControlsName.LineMouseCursor) as Rectangle;
            this.LinePlayPosition = this.GetTemplateChild(ControlsName.LinePlayPosition) as Rectangle;
            this.C_MarkersContainer = this.GetTemplateChild(ControlsName.C_MarkersContainer) as FrameworkElement;
            this.C_MarkersContainer.MouseEnter -= C_MarkersContainer_MouseEnter;
            this.C_MarkersContainer.MouseEnter += C_MarkersContainer_MouseEnter;
            this.C_MarkersContainer.MouseLeave -= C_MarkersContainer_MouseLeave;
            this.C_MarkersContainer.MouseLeave += C_MarkersContainer_MouseLeave;
            this.C_MarkersContainer.PreviewMouseMove -= C_MarkersContainer_PreviewMouseMove;
            this.C_MarkersContainer.PreviewMouseMove += C_MarkersContainer_PreviewMouseMove;
            this.C_MarkersContainer.PreviewMouseLeftButtonDown -= C_MarkersContainer_PreviewMouseLeftButtonDown;
            this.C_MarkersContainer.PreviewMouseLeftButtonDown += C_MarkersContainer_PreviewMouseLeftButtonDown;
            this.C_MarkersContainer.PreviewMouseLeftButtonUp -= C_MarkersContainer_PreviewMouseLeftButtonUp;
            this.C_MarkersContainer.PreviewMouseLeftButtonUp += C_MarkersContainer_PreviewMouseLeftButtonUp;
            this.C_MarkersContainer.PreviewMouseWheel -= TimelineTickBar_PreviewMouseWheel;
            this.C_MarkersContainer.PreviewMouseWheel += TimelineTickBar_PreviewMouseWheel;
            this.TTB_TickBar = this.GetTemplateChild(ControlsName.TTB_TickBar) as TimelineTickBar;
            this.TV_Data = this.GetTemplateChild(ControlsName.TV_Data) as TreeView;
        }
        #endregion

        #region Commands:
        /// <summary>
        /// Names that the control template must give its parts. OnApplyTemplate and the Loaded
        /// lookup search for exactly these strings, so renaming a part in the markup leaves the
        /// matching property null.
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
        /// Routed commands bound in the constructor. For each one, the first argument is the
        /// display text and the second is the command name, with this nested class as the owner
        /// type.
        /// </summary>
        public class Commands
        {
            public static readonly RoutedUICommand CheckAllTimelineSeries = new RoutedUICommand(
                "Check All Timelines",
                "CheckAllTimelineSeries",
                typeof(TimelineForDiffDisplay.Commands)
                );

            public static readonly RoutedUICommand UncheckAllTimelineSeries = new RoutedUICommand(
                "Uncheck All Timelines",
                "UncheckAllTimelineSeries",
                typeof(TimelineForDiffDisplay.Commands)
                );

            public static readonly RoutedUICommand ScrollToTimelineSeries = new RoutedUICommand(
                "Scroll to Timeline",
                "ScrollToTimelineSeries",
                typeof(TimelineForDiffDisplay.Commands)
                );

            public static readonly RoutedUICommand DolbyVisionFrameOffsetEdit = new RoutedUICommand(
                "DolbyVisionFrameOffsetEdit",
                "DolbyVisionFrameOffsetEdit",
                typeof(TimelineForDiffDisplay.Commands)
                );

            public static readonly RoutedUICommand MarkerClick = new RoutedUICommand(
                "Marker Click",
                "MarkerClick",
                typeof(TimelineForDiffDisplay.Commands));

            public static readonly RoutedUICommand EnableDisableLogAssetsErrors = new RoutedUICommand(
                "Disable Log Assets Errors",
                "EnableDisableLogAssetsErrors",
                typeof(TimelineForDiffDisplay.Commands));

            public static readonly RoutedUICommand ExportAssetsErrors = new RoutedUICommand(
                "Export Errors",
                "ExportAssetsErrors",
                typeof(TimelineForDiffDisplay.Commands));

            public static readonly RoutedUICommand EnableDisableMediaMatchLogs = new RoutedUICommand(
                "Enable / Disable MediaMatch Logging",
                "EnableDisableMediaMatchLogs",
                typeof(TimelineForDiffDisplay.Commands));

            public static readonly RoutedUICommand ExportMediaMatchLogs = new RoutedUICommand(
                "Export MediaMatch Logs",
                "ExportMediaMatchLogs",
                typeof(TimelineForDiffDisplay.Commands));

            public static readonly RoutedUICommand ExportFileDiffReport = new RoutedUICommand(
                "Export File Difference Report",
                "ExportFileDiffReport",
                typeof(TimelineForDiffDisplay.Commands));
            
            public static readonly RoutedUICommand ExportFileDiffReportInXML = new RoutedUICommand(
                "Export File Difference Report in XML",
                "ExportFileDiffReportInXML",
                typeof(TimelineForDiffDisplay.Commands));

            public static readonly RoutedUICommand ExportFileDiffMarkersForSource1 = new RoutedUICommand(
                "Export File Difference Markers For Source 1",
                "ExportFileDiffMarkersForSource1",
                typeof(TimelineForDiffDisplay.Commands));

            public static readonly RoutedUICommand ExportFileDiffMarkersForSource2 = new RoutedUICommand(
               "Export File Difference Markers For Source 2",
               "ExportFileDiffMarkersForSource2",
               typeof(TimelineForDiffDisplay.Commands));
        }

        /// <summary>
        /// Sets Show on every TimelineMarkerSeries child of each category returned by
        /// FlattenCategoryChildren. A null category does nothing. When checking, a series that has
        /// a category parent and whose GetHierarchicalCategoryParent finds the ID tested below is
        /// left as it was. As a result, checking all never shows those series, while unchecking all
        /// hides them too.
        /// </summary>
        private void CheckAllTimelineSeries(Category category, bool checkAll = true)
        {
            if (category == null)
                return;

            category.FlattenCategoryChildren
                .ForEach(c =>
                {
                    // Categories with no child list are skipped.
                    if (c.Children == null)
                        return;

                    c.Children.OfType<TimelineMarkerSeries>().ForEach(tm =>
                    {
                        if (checkAll)
                        {
                            // ignore for persons

                            if (tm.CategoryParent != null)
                            {
                                // Finding a category with this ID skips the series, so its Show
                                // value stays unchanged.
                                var curioPeoplesCategory = tm.GetHierarchicalCategoryParent(p => p.ID == "Curio_Peoples");
                                if (curioPeoplesCategory != null)
                                    return;
                            }
                        }

                        tm.Show = checkAll;
                    });
                });
        }

        private void UncheckAllTimelineSeries(Category category)
        {
            // Passing false bypasses the exclusion above, so every series is hidden.
            CheckAllTimelineSeries(category, false);
        }

        private void CheckAllTimelineSeries_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A parameter that is not a Category becomes null, and the call below then does
            // nothing.
            var category = e.Parameter as Category;

            CheckAllTimelineSeries(category);
        }

        private void CheckAllTimelineSeries_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void UncheckAllTimelineSeries_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var category = e.Parameter as Category;

            UncheckAllTimelineSeries(category);
        }

        private void UncheckAllTimelineSeries_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>
        /// Scrolls the outer viewer to the bottom first, then lets the list box bring the series
        /// row into view. This needs SV_Markers, which is set only after the list box has loaded.
        /// </summary>
        private void ScrollToTimelineSeries_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.LB_Markers == null)
                return;
            var series = e.Parameter as TimelineMarkerSeries;

            SV_Markers.ScrollToBottom();
            LB_Markers.ScrollIntoView(series);
        }

        private void ScrollToTimelineSeries_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (this.LB_Markers == null)
                return;
            var series = e.Parameter as TimelineMarkerSeries;
            // Enabled only for a series whose IsActualVisible is true. A parameter that is not a
            // series disables the command.
            e.CanExecute = series?.IsActualVisible ?? false;
        }

        /// <summary>
        /// Flips the logging flag that matches the series' ExtData type, waveform or vectorscope,
        /// in the application settings. It saves the settings only when a flag changed, so other
        /// series leave the settings untouched.
        /// </summary>
        private void EnableDisableLogAssetsErrors_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var series = e.Parameter as TimelineMarkerSeries;
            var assetsSettings = AppSettingsManager.Instance.data;
            var timelineSettings = assetsSettings.timeline;
            var valueChanged = false;
            if (series.ExtData is CommonControls.Code.MainPlayer.TimelineManager.VideoErrorsTimelineSeriesHandler.VideoErrors_Waveforms_TimelineData)
            {
                timelineSettings.assetsErrorsLogToTimeline_Waveforms = !timelineSettings.assetsErrorsLogToTimeline_Waveforms;
                valueChanged = true;
            }
            else if (series.ExtData is CommonControls.Code.MainPlayer.TimelineManager.VideoErrorsTimelineSeriesHandler.VideoErrors_Vectorscope_TimelineData)
            {
                timelineSettings.assetsErrorsLogToTimeline_Vectorscope = !timelineSettings.assetsErrorsLogToTimeline_Vectorscope;
                valueChanged = true;
            }
            if (valueChanged)
            {
                assetsSettings.Save();
            }
        }

        /// <summary>
        /// Enabled only for the two error-series types, so command sources stay disabled for any
        /// other series.
        /// </summary>
        private void EnableDisableLogAssetsErrors_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var canExecute = false;
            var series = e.Parameter as TimelineMarkerSeries;
            if (series?.ExtData is CommonControls.Code.MainPlayer.TimelineManager.VideoErrorsTimelineSeriesHandler.VideoErrors_Waveforms_TimelineData)
            {
                canExecute = true;
            }
            else if (series?.ExtData is CommonControls.Code.MainPlayer.TimelineManager.VideoErrorsTimelineSeriesHandler.VideoErrors_Vectorscope_TimelineData)
            {
                canExecute = true;
            }
            e.CanExecute = canExecute;
        }

        /// <summary>
        /// Exports through the asset-errors manager only when logging of that error type is on.
        /// CanExecute applies the same test, so the command is disabled otherwise.
        /// </summary>
        private void ExportAssetsErrors_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var series = e.Parameter as TimelineMarkerSeries;
            var assetsSettings = AppSettingsManager.Instance.data;
            var assetsManager = axPlayerController.assetsErrorsManager;
            var timelineSettings = assetsSettings.timeline;
            if (series.ExtData is CommonControls.Code.MainPlayer.TimelineManager.VideoErrorsTimelineSeriesHandler.VideoErrors_Waveforms_TimelineData)
            {
                if (timelineSettings.assetsErrorsLogToTimeline_Waveforms)
                {
                    assetsManager.Export_VideoError_Waveforms();
                }
            }
            else if (series.ExtData is CommonControls.Code.MainPlayer.TimelineManager.VideoErrorsTimelineSeriesHandler.VideoErrors_Vectorscope_TimelineData)
            {
                if (timelineSettings.assetsErrorsLogToTimeline_Vectorscope)
                {
                    assetsManager.Export_VideoError_Vectorscope();
                }
            }
        }

        private void ExportAssetsErrors_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var canExecute = false;
            var series = e.Parameter as TimelineMarkerSeries;
            var timelineSettings = AppSettingsManager.Instance.data.timeline;
            if (series?.ExtData is CommonControls.Code.MainPlayer.TimelineManager.VideoErrorsTimelineSeriesHandler.VideoErrors_Waveforms_TimelineData)
            {
                if (timelineSettings.assetsErrorsLogToTimeline_Waveforms)
                {
                    canExecute = true;
                }
            }
            else if (series?.ExtData is CommonControls.Code.MainPlayer.TimelineManager.VideoErrorsTimelineSeriesHandler.VideoErrors_Vectorscope_TimelineData)
            {
                if (timelineSettings.assetsErrorsLogToTimeline_Vectorscope)
                {
                    canExecute = true;
                }
            }
            e.CanExecute = canExecute;
        }

        private void EnableDisableMediaMatchLogs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void EnableDisableMediaMatchLogs_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
        }

        private void ExportMediaMatchLogs_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        private void ExportMediaMatchLogs_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = false;
        }

        /// <summary>
        /// Each export handler asks the difference manager to prompt for one output: a PDF report,
        /// an XML report, or CSV markers for source 1 or source 2. All four share the
        /// CanExportResult test and stay disabled when there is no manager.
        /// </summary>
        private void ExportFileDiffReport_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var manager = axPlayerController.compareFileDifferenceManager;
            manager?.ExportDiffInPdfPrompt();
        }

        private void ExportFileDiffReport_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var manager = axPlayerController.compareFileDifferenceManager;
            e.CanExecute = manager?.CanExportResult ?? false;
        }

        private void ExportFileDiffReportInXML_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var manager = axPlayerController.compareFileDifferenceManager;
            manager?.ExportDiffInXmlPrompt();
        }

        private void ExportFileDiffReportInXML_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var manager = axPlayerController.compareFileDifferenceManager;
            e.CanExecute = manager?.CanExportResult ?? false;
        }

        private void ExportFileDiffMarkersForSource1_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var manager = axPlayerController.compareFileDifferenceManager;
            manager?.ExportDiffMarkersInCsvPrompt(FileDiffHelper.DiffResult.Diff.SourceType.Source1);
        }

        private void ExportFileDiffMarkersForSource1_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var manager = axPlayerController.compareFileDifferenceManager;
            e.CanExecute = manager?.CanExportResult ?? false;
        }

        private void ExportFileDiffMarkersForSource2_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var manager = axPlayerController.compareFileDifferenceManager;
            manager?.ExportDiffMarkersInCsvPrompt(FileDiffHelper.DiffResult.Diff.SourceType.Source2);
        }

        private void ExportFileDiffMarkersForSource2_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var manager = axPlayerController.compareFileDifferenceManager;
            e.CanExecute = manager?.CanExportResult ?? false;
        }

        /// <summary>
        /// Marker navigation hands both the move and its availability to the difference manager.
        /// The command is disabled when there is no manager or when the matching CanGoTo flag is
        /// false.
        /// </summary>
        private void GoToFirstMarker_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var manager = axPlayerController.compareFileDifferenceManager;
            manager?.GoToFirstMarker();
        }

        private void GoToFirstMarker_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var manager = axPlayerController.compareFileDifferenceManager;
            e.CanExecute = manager?.CanGoToFirstMarker ?? false;
        }

        private void GoToLastMarker_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var manager = axPlayerController.compareFileDifferenceManager;
            manager?.GoToLastMarker();
        }

        private void GoToLastMarker_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var manager = axPlayerController.compareFileDifferenceManager;
            e.CanExecute = manager?.CanGoToLastMarker ?? false;
        }

        private void GoToPreviousMarker_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var manager = axPlayerController.compareFileDifferenceManager;
            manager?.GoToPreviousMarker();
        }

        private void GoToPreviousMarker_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var manager = axPlayerController.compareFileDifferenceManager;
            e.CanExecute = manager?.CanGoToPreviousMarker ?? false;
        }

        private void GoToNextMarker_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var manager = axPlayerController.compareFileDifferenceManager;
            manager?.GoToNextMarker();
        }

        private void GoToNextMarker_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var manager = axPlayerController.compareFileDifferenceManager;
            e.CanExecute = manager?.CanGoToNextMarker ?? false;
        }

        /// <summary>
        /// Clears the zoom to null, which CurrentZoomFactor reads as 1, and widens the view to the
        /// full data range. It is skipped when there is no data or no state. The render is
        /// requested after all three values are set, so the tick bar works from the final range.
        /// </summary>
        private void ResetZoom_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.Data == null || this.MarkersState == null)
                return;
            this.MarkersState.ZoomFactor = null;
            this.MarkersState.DisplayMinimum = this.Data.Min;
            this.MarkersState.DisplayMaximum = this.Data.Max;
            this.TTB_TickBar.TriggerRenderSyncWithDelay();
        }

        private void ZoomIn_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.Data == null)
                return;
            // Zooms around the centre of the tick bar. It uses the stored range, or the full data
            // range when none is stored, and a factor of 1 when there is no state.
            DoZoomFromCenter(this.MarkersState?.DisplayMinimum ?? this.Data.Min, this.MarkersState?.DisplayMaximum ?? this.Data.Max, this.MarkersState?.CurrentZoomFactor ?? 1, false);
        }

        private void ZoomOut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.Data == null)
                return;
            // Same as ZoomIn but with a negative wheel delta.
            DoZoomFromCenter(this.MarkersState?.DisplayMinimum ?? this.Data.Min, this.MarkersState?.DisplayMaximum ?? this.Data.Max, this.MarkersState?.CurrentZoomFactor ?? 1, true);
        }

        private void DolbyVisionFrameOffsetEdit_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens the frame-offset editor in a modal window owned by the parent window. The
            // window is 440 by 180 at the start and at minimum, and is centred on its owner.
            // ShowDialog blocks until the window closes.
            var frameOffsetPanel = new Controls.MainPlayer.Timeline.DolbyVisionFrameOffsetEdit();

            var frameOffsetWindow = RWindow.WindowWrapper(frameOffsetPanel, this.FindParentWindow());
            frameOffsetWindow.Width = 440;
            frameOffsetWindow.MinWidth = 440;
            frameOffsetWindow.Height = 180;
            frameOffsetWindow.MinHeight = 180;
            frameOffsetWindow.SizeToContent = SizeToContent.Manual;
            frameOffsetWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            frameOffsetWindow.Title = Strings.DolbyVisionMetadata_EditFrameOffset_DialogTitle;
            frameOffsetWindow.ShowDialog();
        }

        private void DolbyVisionFrameOffsetEdit_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        private void MarkerClick_executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The hard cast lets a null parameter through to the check below.
            var marker = (TimelineMarker)(e.Parameter);

            if (marker == null)
                return;

            // Start is truncated to a whole position before seeking; for example, 120.9 becomes
            // 120.
            var start = (long)marker.Start;
            axPlayerController.compareFileDifferenceManager?.GoToPosition(start);
        }
        #endregion

        // Event handlers for misc                      
        private void C_MarkersContainer_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Ignores the press when the FindParentAndSelf lookup from the clicked element finds a
            // scroll bar, a popup or the element named C_HeaderRightSide. This way, using those
            // elements neither seeks nor starts a view drag.
            if ((e.OriginalSource as FrameworkElement).FindParentAndSelf<DependencyObject>(c =>
            {
                if (c is ScrollBar)
                    return true;
                if (c is Popup)
                    return true;
                if (c is FrameworkElement && ((FrameworkElement)c).Name == "C_HeaderRightSide")
                    return true;
                return false;
            }) != null)
                return;

            // A double click seeks to the value under the mouse. The exception is a click inside
            // the image column while an image header is shown; that click falls through and is
            // treated like a single press.
            if (e.ClickCount == 2)
            {
                bool fromOtherPlace = true;
                if (this.Data != null && this.Data.AnySeriesShowImageHeader == true)
                {
                    var elementMousePos = e.GetPosition(this.C_MarkersContainer);
                    if (elementMousePos.X <= this.timelineImageHolderWidth)
                    {
                        fromOtherPlace = false;
                    }
                }

                if (fromOtherPlace == true)
                {
                    var tickbarMousePos = e.GetPosition(this.TTB_TickBar);
                    // The tick bar turns the pixel X into a timeline value, and
                    // Util.GetPlayPosition turns that value into a play position for the seek.
                    var val = Controls.MainPlayer.Timeline.Util.GetPlayPosition(this.TTB_TickBar.GetValueByPointXRelativeToElement(tickbarMousePos.X));
                    axPlayerController.compareFileDifferenceManager?.GoToPosition(val);
                    // Marking the event handled stops it from routing further, and the return
                    // skips the drag start below.
                    e.Handled = true;
                    return;
                }
            }

            // A drag needs a known range. Both getters return null when Data or MarkersState is
            // missing.
            var displayMinimum = GetDisplayMinimum();
            var displayMaximum = GetDisplayMaximum();
            if (displayMinimum.HasValue == false || displayMaximum.HasValue == false)
                return;

            var mousePos = e.GetPosition(this.TTB_TickBar);
            // Any modifier state other than exactly Ctrl starts a view drag. The drag only moves
            // the view later if the view is zoomed; see DragView.
            if (Keyboard.Modifiers != ModifierKeys.Control)
            {
                StartDraggingView(new DragViewHelper.DraggingViewObject() { startMousePos = mousePos, originalDisplayMin = displayMinimum.Value, originalDisplayMax = displayMaximum.Value });
            }
        }

        /// <summary>
        /// Stores the drag object and captures the mouse on the container through
        /// Dispatcher.BeginInvoke. The capture therefore runs after the current input event, and
        /// later moves outside the container still arrive.
        /// </summary>
        private void StartDraggingZoom(DragZoomHelper.DraggingZoomObject data)
        {
            DraggingZoom = data;
            Application.Current.Dispatcher.BeginInvoke(new Action(() => { C_MarkersContainer.CaptureMouse(); }));
        }

        /// <summary>
        /// While the drag object is still AboutToStart, each move only asks it whether the minimum
        /// drag distance has been passed. After that, the horizontal distance from the start point
        /// becomes a wheel delta of 120 per pixel; for example, 10 pixels to the right gives 1200,
        /// ten notches. The zoom is always computed from the range and factor saved at the start,
        /// so the result depends on the total distance, not on how many move events arrived.
        /// </summary>
        private void DragZoom(Point mousePos)
        {
            if (this.Data == null)
                return;

            var draggingZoom = DraggingZoom;
            if (draggingZoom == null)
                return;

            if (draggingZoom.state == DragZoomHelper.DraggingZoomObject.State.AboutToStart)
            {
                draggingZoom.StartDraggingWhenExceedMinimumDragDistance(mousePos);
                return;
            }

            int delta = 0;
            var mousePosXDiff = mousePos.X - draggingZoom.startMousePos.X;
            delta = (int)(mousePosXDiff * ((double)Mouse.MouseWheelDeltaForOneLine / 1.0));

            DoZoom(delta, mousePos, draggingZoom.originalDisplayMin, draggingZoom.originalDisplayMax, draggingZoom.originalZoomFactor);
        }

        /// <summary>
        /// Same capture technique as StartDraggingZoom, applied to moving the view.
        /// </summary>
        private void StartDraggingView(DragViewHelper.DraggingViewObject data)
        {
            DraggingView = data;
            Application.Current.Dispatcher.BeginInvoke(new Action(() => { C_MarkersContainer.CaptureMouse(); }));
        }

        /// <summary>
        /// Moves the visible range with the mouse, but only while zoomed. Each move uses the
        /// distance from the stored start point and the range saved at that point, so moves do not
        /// add up.
        /// </summary>
        private void DragView(Point mousePos)
        {
            if (this.Data == null)
                return;

            var draggingView = DraggingView;
            if (draggingView == null)
                return;

            // You could do view dragging operation only when zoomed
            if (this.MarkersState.CurrentZoomFactor == 1)
            {
                draggingView = null;
                return;
            }

            if (draggingView.state == DragViewHelper.DraggingViewObject.State.AboutToStart)
            {
                draggingView.StartDraggingWhenExceedMinimumDragDistance(mousePos);
                return;
            }

            // Assigned on every move. WPF reports only a real change, so the SizeAll cursor is set
            // once per drag.
            MouseCursorState = CursorState.Dragging;

            // The pixel distance from the drag start becomes a value distance through the tick
            // bar, and its sign is flipped.
            double valueDiff = -1 /*A "Drag" gesture and "SizeAll" cursor are there at the same time*/ * this.TTB_TickBar.GetValueByPointX(mousePos.X - draggingView.startMousePos.X);
            var newValues = draggingView.CalculateNewValuesForMinMax(valueDiff, this.Data.Min, this.Data.Max);
            // When the new range reaches either data bound, the start point and saved range move
            // to the current mouse position and range. Dragging back the other way then starts
            // from the bound.
            if (newValues.min <= this.Data.Min || newValues.max >= this.Data.Max)
            {
                // Reset start point
                draggingView.startMousePos = mousePos;
                draggingView.originalDisplayMax = newValues.max;
                draggingView.originalDisplayMin = newValues.min;
            }

            // A move that leaves the minimum unchanged is skipped, so no render is requested for
            // it.
            if (newValues.min == this.MarkersState.DisplayMinimum)
                return;

            this.MarkersState.DisplayMinimum = newValues.min;
            this.MarkersState.DisplayMaximum = newValues.max;
            this.TTB_TickBar.TriggerRenderSyncWithDelay();
        }

        /// <summary>
        /// Shifts the range by a step that grows with the zoom, and clamps the step at the data
        /// bounds while keeping the range width.
        /// </summary>
        private void PanningByMouseWheel(int delta)
        {
            // You could do panning operation only when zoomed
            if (this.Data == null)
                return;
            else if (this.MarkersState.CurrentZoomFactor == 1)
                return;

            // Panning speeds up with the zoom: a factor of 10 gives 1 + log10(10) = 2, and a
            // factor of 100 gives 3.
            var log10ZoomFactorPlus1 = 1 + Math.Log10(this.MarkersState.CurrentZoomFactor);
            // For example, one notch (delta 120) at factor 10 gives 120 / 120 * 20 * 2 = 40
            // pixels, which the tick bar turns into a value step.
            double valueDiff = delta / (double)Mouse.MouseWheelDeltaForOneLine * PanSpeed * log10ZoomFactorPlus1;
            var panningStep = -1/*the value should increase from right to left*/ * this.TTB_TickBar.GetValueByPointX(valueDiff);
            double? displayMin = MarkersState.DisplayMinimum + panningStep;
            double? displayMax = MarkersState.DisplayMaximum + panningStep;

            if (panningStep < 0)
            {
                // Scrolling to left (view the previous data)
                double? underMinus = 0;
                // For example, a range of 100..300 with a step of -120 gives -20..180. underMinus
                // is 20, so the range becomes 0..200 and keeps its width of 200.
                underMinus = Data.Min - displayMin;
                if (underMinus > 0)
                {
                    // Pass threshold (Reaching the boundary)
                    // Cap the changing value
                    displayMin = Data.Min;
                    displayMax = displayMax + underMinus;
                }
            }
            else if (panningStep > 0)
            {
                // Scrolling to right (view the next data)
                var overPlus = displayMax - Data.Max;
                // Mirror case: with Data.Max 4000 and a step that gives 3900..4100, overPlus is
                // 100, so the range becomes 3800..4000.
                if (overPlus > 0)
                {
                    // Pass threshold (Reaching the boundary)
                    // Cap the changing value
                    displayMax = Data.Max;
                    displayMin = displayMin - overPlus;
                }
            }

            // With a zero step both setters see equal values and raise nothing, though a render is
            // still requested.
            MarkersState.DisplayMinimum = displayMin;
            MarkersState.DisplayMaximum = displayMax;
            this.TTB_TickBar.TriggerRenderSyncWithDelay();
        }

        /// <summary>
        /// Ends either kind of drag. The cursor goes back to Default only if a drag was active.
        /// Clearing the drag objects makes Timeline_PropertyChanged release the mouse capture.
        /// </summary>
        private void C_MarkersContainer_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (DraggingView != null)
            {
                MouseCursorState = CursorState.Default;
            }

            DraggingView = null;

            if (DraggingZoom != null)
            {
                MouseCursorState = CursorState.Default;
            }

            DraggingZoom = null;
        }

        /// <summary>
        /// The place where this control reacts to its own notifications. Each branch handles one
        /// property name, and all other names are ignored.
        /// </summary>
        private void Timeline_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MouseCursorState")
            {
                if (this.MouseCursorState == CursorState.Dragging)
                {
                    // Mouse.OverrideCursor applies to the whole application, so it is set back to
                    // null for every other state, including Default after a drag.
                    Mouse.OverrideCursor = Cursors.SizeAll;
                }
                else if (this.MouseCursorState == CursorState.Resizing)
                {
                    Mouse.OverrideCursor = Cursors.SizeWE;
                }
                else
                {
                    Mouse.OverrideCursor = null;
                }
                return;
            }
            else if (e.PropertyName == "Data")
            {
                // New data shows its full range at a zoom factor of 1. Null data replaces
                // MarkersState with an empty one, so no old range remains.
                if (this.Data != null)
                {
                    this.MarkersState.DisplayMinimum = this.Data.Min;
                    this.MarkersState.DisplayMaximum = this.Data.Max;
                    this.MarkersState.ZoomFactor = 1;
                }
                else
                {
                    ResetMarkersState();
                }
                return;
            }

            else if (e.PropertyName == "SeriesChanged")
            {
                if (LB_Markers != null && Data != null && Data.Series.IsNullOrEmpty() == false)
                {
                    // Selects the first series whose IsActualVisible is true, but only when
                    // nothing is selected or the selection is of the series type tested here. A
                    // selection of any other kind is kept.
                    TimelineMarkerSeries timelineSeriesForHighlightOnDataSelector = Data.Series.FirstOrDefault(s => s.IsActualVisible == true);
                    if (timelineSeriesForHighlightOnDataSelector != null && (LB_Markers.SelectedItem == null || LB_Markers.SelectedItem is CurioTimelineSeriesHandler.CurioTimelineMarkerSeries))
                        LB_Markers.SelectedItem = timelineSeriesForHighlightOnDataSelector;
                }
                
                return;
            }

            else if (e.PropertyName == "DraggingView")
            {
                if (DraggingView == null && C_MarkersContainer != null)
                {
                    // Releasing here pairs with the capture taken by StartDraggingView.
                    C_MarkersContainer.ReleaseMouseCapture();
                }
            }
            else if (e.PropertyName == "DraggingZoom")
            {
                if (DraggingZoom == null && C_MarkersContainer != null)
                {
                    // Releasing here pairs with the capture taken by StartDraggingZoom.
                    C_MarkersContainer.ReleaseMouseCapture();
                }
            }
            else if (e.PropertyName == "PlayPosition")
            {
                // The range is shifted first, so HandlePlayPosition places the line against the
                // final range.
                KeepPlayPositionVisibleInTimeline();
                HandlePlayPosition();
                return;
            }
        }       

        // Event handlers for mouse cursor       
        private void C_MarkersContainer_MouseLeave(object sender, MouseEventArgs e)
        {
            if (LineMouseCursor == null)
                return;
            // The mouse line is shown only while the mouse is over the markers container.
            LineMouseCursor.Visibility = Visibility.Hidden;
        }

        private void C_MarkersContainer_MouseEnter(object sender, MouseEventArgs e)
        {
            if (LineMouseCursor == null)
                return;
            LineMouseCursor.Visibility = Visibility.Visible;
        }

        /// <summary>
        /// Makes the mouse line follow the pointer and drives view dragging while the left button
        /// is held.
        /// </summary>
        private void C_MarkersContainer_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            if (LineMouseCursor == null)
                return;

            var mousePos = e.GetPosition(this.TTB_TickBar);
            var tickbarPoint = this.TTB_TickBar.TranslatePoint(new Point(0, 0), this.C_MarkersContainer);
            // The mouse X is measured on the tick bar and then shifted by the tick bar's offset
            // inside the container, so both lines share the container's coordinates. For example,
            // an offset of 150 and a mouse at 40 gives 190.
            var visualPointX = mousePos.X + tickbarPoint.X;

            if (this.Data != null && this.Data.AnySeriesShowImageHeader == true && visualPointX <= this.timelineImageHolderWidth)
            {
                LineMouseCursor.Visibility = Visibility.Hidden;
            }
            else
            {
                // A left margin of X minus half the line width centres the line; for example, 190
                // - 2 / 2 = 189 for a 2-pixel line.
                LineMouseCursor.Margin = new Thickness(visualPointX - (LineMouseCursor.ActualWidth / 2), 0, 0, 0);
                LineMouseCursor.Visibility = Visibility.Visible;
            }

            // A held left button without exactly Ctrl continues a view drag. DragView ignores the
            // call when no drag was started.
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                if (Keyboard.Modifiers != ModifierKeys.Control)
                {
                    DragView(mousePos);
                }
            }
        }        

        // Event handlers for panning/zooming
        #region TimelineTickBar_PreviewMouseWheel:
        /// <summary>
        /// For Zooming, PanningLeftRight, when receiving mouse wheel event on the TimelineTickBar control
        /// </summary>
        private void TimelineTickBar_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (this.Data == null)
                return;

            // Exactly Ctrl zooms at the mouse, and exactly Shift pans. With any other combination
            // the event is left unhandled and keeps routing to other handlers.
            bool zoom = Keyboard.Modifiers == ModifierKeys.Control;
            bool panningLeftRight = Keyboard.Modifiers == ModifierKeys.Shift;

            if (zoom || panningLeftRight)
            {
                // A zero delta is dropped before the event is marked handled.
                if (e.Delta == 0)
                    return;

                e.Handled = true;

                var displayMinimum = GetDisplayMinimum();
                var displayMaximum = GetDisplayMaximum();
                if (displayMinimum.HasValue == false || displayMaximum.HasValue == false)
                    return;

                if (zoom)
                {
                    var elementMousePos = e.GetPosition(this.TTB_TickBar);
                    // Zooms around the value under the mouse, starting from the current range and
                    // factor.
                    DoZoom(e.Delta, elementMousePos, displayMinimum.Value, displayMaximum.Value, MarkersState.CurrentZoomFactor);
                }
                else
                {
                    PanningByMouseWheel(e.Delta);
                }
            }
        }
        #endregion

        // Event handlers for checkbox
        private void CheckBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Selects the tree item that holds the clicked checkbox. As a preview handler it runs
            // before the checkbox handles the press. It does not mark the event handled, so the
            // checkbox still toggles.
            if (TV_Data == null)
                return;
            var checkbox = sender as CheckBox;
            if (checkbox == null)
                return;
            var treeviewItem = checkbox.FindParent<TreeViewItem>();
            if (treeviewItem != null)
                treeviewItem.IsSelected = true;
        }
      

        /// <summary>
        /// Reads the value under the mouse before anything changes. ZoomHelper then computes the
        /// new range and scale from the data bounds, the current range and factor, the wheel delta
        /// and the tick bar width. A null result writes nothing; otherwise the range and scale are
        /// stored together and one render is requested.
        /// </summary>
        private void DoZoom(int delta, Point mousePos, double displayMinimum, double displayMaximum, double zoomFactor)
        {
            double valueOfMouseLocation = this.TTB_TickBar.GetValueByPointXRelativeToElement(mousePos.X);
            var myZoomResult = ZoomHelper.CalculateNewValuesForZooming(Data.Min, Data.Max, displayMinimum, displayMaximum, zoomFactor, delta, mousePos, valueOfMouseLocation, this.TTB_TickBar.ActualWidth);
            if (myZoomResult != null)
            {
                this.MarkersState.DisplayMinimum = myZoomResult.newValues.min;
                this.MarkersState.DisplayMaximum = myZoomResult.newValues.max;
                this.MarkersState.ZoomFactor = myZoomResult.scale;
                this.TTB_TickBar.TriggerRenderSyncWithDelay();
            }
        }

        private void DoZoomFromCenter(double displayMinimum, double displayMaximum, double zoomFactor, bool isZoomOut)
        {
            // 120 is one wheel notch (Mouse.MouseWheelDeltaForOneLine). The point halfway across
            // the tick bar centres the zoom; for example, a width of 800 puts it at X 400.
            var delta = isZoomOut ? -120 : 120;
            Point mousePos = new Point(this.TTB_TickBar.ActualWidth / 2, 0);
            DoZoom(delta, mousePos, displayMinimum, displayMaximum, zoomFactor);
        }        

        #region MarkersSync
        /// <summary>
        /// Replaces the whole state object instead of clearing fields, so every value, including
        /// the selection and the triggers, returns to its default. The MarkersState notification
        /// tells listeners to use the new object.
        /// </summary>
        void ResetMarkersState()
        {
            this.MarkersState = new MarkersSyncState();
        }

        /// <summary>
        /// Returns the stored minimum if there is one, otherwise the data minimum. It returns null
        /// only when Data or MarkersState is missing. For example, right after ResetMarkersState
        /// with data spanning 0..4000, it returns 0.
        /// </summary>
        double? GetDisplayMinimum()
        {
            if (Data == null)
                return null;
            if (MarkersState == null)
                return null;
            if (MarkersState.DisplayMinimum.HasValue)
                return MarkersState.DisplayMinimum;
            else
                return Data.Min;
        }

        /// <summary>
        /// Mirror of GetDisplayMinimum, with the stored maximum falling back to Data.Max.
        /// </summary>
        double? GetDisplayMaximum()
        {
            if (Data == null)
                return null;
            if (MarkersState == null)
                return null;
            if (MarkersState.DisplayMaximum.HasValue)
                return MarkersState.DisplayMaximum;
            else
                return Data.Max;
        }

        #region KeepPlayPositionVisibleInTimeline:
        /// <summary>
        /// Keeps the range width and slides the range so the play position is inside it again. A
        /// position before the range ends up near the right edge; a position after it ends up near
        /// the left edge. Both are clamped to the data bounds.
        /// </summary>
        void KeepPlayPositionVisibleInTimeline()
        {
            var position = PlayPosition;
            var distance = MarkersState.DisplayMaximum - MarkersState.DisplayMinimum;

            // distance is null unless both bounds are stored. A null PlayPosition makes both
            // comparisons below false, so nothing moves.
            if (distance.HasValue == false)
                return;

            // Condition - When the play position is before the start of the displayed range
            if (position < MarkersState.DisplayMinimum)
            {
                // Calculate the new end
                var startThreshold = 1;
                // For example, with a range of 500..700 (distance 200) and position 300, the new
                // maximum is 301 and the new minimum is 101.
                var newMaximum = position + startThreshold;
                if (newMaximum > Data.Max)
                    newMaximum = Data.Max;

                // Calculate the new start
                var newMinimum = newMaximum - distance;
                // For example, with Data.Min 0 and position 50, a maximum of 51 gives a minimum of
                // -149, so the range moves to 0..200 and keeps its width.
                if (newMinimum < Data.Min)
                {
                    newMinimum = Data.Min;
                    newMaximum = newMinimum + distance;
                }

                // Assign new values
                MarkersState.DisplayMinimum = newMinimum;
                MarkersState.DisplayMaximum = newMaximum;

                this.TTB_TickBar.TriggerRenderSyncWithDelay();
            }
            // Condition - When the play position is after the end of the displayed range
            else if (position > MarkersState.DisplayMaximum)
            {
                // Calculate the new start
                var endThreshold = 1;
                // For example, with a range of 500..700 and position 900, the new range is
                // 899..1099.
                var newMinimum = position - endThreshold;
                if (newMinimum < Data.Min)
                    newMinimum = Data.Min;

                // Calculate the new end
                var newMaximum = newMinimum + distance;
                // For example, with Data.Max 1000, the range is capped to 800..1000.
                if (newMaximum > Data.Max)
                {
                    newMaximum = Data.Max;
                    newMinimum = newMaximum - distance;
                }

                // Assign new values
                MarkersState.DisplayMinimum = newMinimum;
                MarkersState.DisplayMaximum = newMaximum;

                this.TTB_TickBar.TriggerRenderSyncWithDelay();
            }
        }
        #endregion

        /// <summary>
        /// Draws the play line at the pixel X of PlayPosition within the container. It hides the
        /// line when there is no position, when the position is outside Data.Min..Data.Max, or when
        /// the line would fall in the image column.
        /// </summary>
        public void HandlePlayPosition()
        {            
            if (LinePlayPosition == null)
                return;
            if (C_MarkersContainer == null)
                return;
            if (Data == null)
                return;

            var displayMinimum = GetDisplayMinimum();
            var displayMaximum = GetDisplayMaximum();
            if (displayMinimum.HasValue == false || displayMaximum.HasValue == false)
                return;

            var playPosition = PlayPosition;

            if (playPosition.HasValue == false || playPosition < Data.Min || playPosition > Data.Max)
            {
                LinePlayPosition.Visibility = Visibility.Hidden;
                return;
            }

            var tickbarRelativePoint = this.TTB_TickBar.TranslatePoint(new Point(0, 0), this.C_MarkersContainer);
            var visualPoint = 0d;
            var displayLen = displayMaximum - displayMinimum;

            #region Child Control has zero width
            // A zero-length range leaves the X at 0, so the line sits at the left edge of the tick
            // bar.
            if (displayLen == 0)
            {

            }
            #endregion

            #region Child Control has normal width
            else
            {
                var position = (playPosition - displayMinimum);
                var range = displayMaximum - displayMinimum;
                // For example, with a range of 1000..3000, position 1500 and a tick bar 800 pixels
                // wide: (1500 - 1000) / 2000 = 0.25, which gives X 200 on the tick bar.
                var percent = position / range;
                var positionOnTickbar = percent * TTB_TickBar.ActualWidth;
                visualPoint = (double)positionOnTickbar;
            }
            #endregion

            // Shifts the X into container coordinates; for example, a tick bar offset of 150 turns
            // 200 into 350. The margin then centres the line on that X.
            visualPoint = visualPoint + tickbarRelativePoint.X;

            // Check if the line is visible
            if (this.Data != null && this.Data.AnySeriesShowImageHeader == true && visualPoint <= this.timelineImageHolderWidth)
            {
                LinePlayPosition.Visibility = Visibility.Hidden;
            }
            else
            {
                // Draw it
                LinePlayPosition.Margin = new Thickness(visualPoint - (LinePlayPosition.ActualWidth / 2), 0, 0, 0);
                LinePlayPosition.Visibility = Visibility.Visible;
            }
        }
        #endregion

        // Test: Data population
        #region Test Data
        /// <summary>
        /// Pick N random numbers between min and max, inclusive
        /// </summary>
        /// <param name="count"> how many numbers </param>
        /// <param name="min"> inclusively min </param>
        /// <param name="max"> inclusively max </param>
        /// <returns></returns>
        private static Random random = new Random();
        /// <summary>
        /// Picks count distinct values with one random draw per slot. The slot for top draws from
        /// min..top, and a duplicate is replaced by top itself. No earlier slot can have produced
        /// top, because every earlier value is at most top - 1. Since top stops at max - 1, the
        /// results lie in min..max - 1. The set is then shuffled.
        /// </summary>
        public static List<int> GenerateRandom(int count, int min, int max)
        {
            // Rejects an empty or reversed range and a negative count. For example, min 0 and max
            // 5 allow a count of up to 5. When max - min overflows to a negative int, as with
            // int.MinValue and int.MaxValue, the count test is skipped.
            if (max <= min || count < 0 ||
                    // max - min > 0 required to avoid overflow
                    (count > max - min && max - min > 0))
            {
                throw new ArgumentOutOfRangeException("Range " + min + " to " + max +
                        " (" + ((long)max - (long)min).ToString() + " values), or count " + count + " is illegal");
            }

            // generate count random values.

            // Use a HashSet<int> for an O(1) check to see whether we've picked a random
            // number already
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
                // k is drawn from 0..i, so each position is swapped with one at or before it. For
                // 3 items, i runs 2 and then 1.
                int k = random.Next(i + 1);
                int tmp = result[k];
                result[k] = result[i];
                result[i] = tmp;
            }
            return result;
        }

        /// <summary>
        /// Builds sample TimelineData spanning 0..4000 with ten series named Series 0 to Series 9.
        /// Only the first series is editable. Markers start every 200 units from 0, and the third
        /// marker of each series spans 400..450.
        /// </summary>
        private TimelineData PrepareTestData()
        {
            TimelineData timelineData = new TimelineData();
            timelineData.Min = 0;
            timelineData.Max = 4000;

            int pick = (int)(timelineData.Max / 4.0);
            for (int j = 0; j < 10; j++)
            {
                TimelineMarkerSeries timelineSeries = new TimelineMarkerSeries() { SeriesName = "Series " + j };
                if (j == 0)
                {
                    timelineSeries.IsMarkersEditable = true;
                }

                System.Collections.ObjectModel.ObservableCollection<TimelineMarker> timelineMarkers = new System.Collections.ObjectModel.ObservableCollection<TimelineMarker>();
                GenerateRandom(pick, (int)timelineData.Min, (int)timelineData.Max + 1);

                int itemCount = 40;
                if (j == 0)
                {
                    // For the first Series, we give it less items
                    itemCount = 10;
                }
                // The <= makes the loop inclusive: an itemCount of 10 gives 11 markers, and 40
                // gives 41.
                for (int i = 0; i <= itemCount; i++)
                {
                    TimelineMarker m = new TimelineMarker()
                    {
                        Start = (i) * 200
                    };
                    if (i == 2)
                    {
                        m.End = m.Start + 50;
                    }
                    timelineMarkers.Add(m);
                }
                timelineSeries.Markers = timelineMarkers;
                // Series are added to the collection under lockObj.
                lock (lockObj)
                {
                    timelineData.Series.Add(timelineSeries);
                }
            }
            return timelineData;
        }
        /// <summary>
        /// Instance field, so it is initialised with the object and exists before PrepareTestData
        /// can run, even though it is declared after that method.
        /// </summary>
        private object lockObj = new object();
        /// <summary>
        /// Forwards a marker edit from a TimelineMarkerControl as a MarkerHasChanged notification
        /// on the series bound as its DataContext. A sender of another type, or one without a
        /// series, is ignored.
        /// </summary>
        private void TMC_MarkerChangedEvent(object sender, EventArgs e)
        {
            var tmc = sender as TimelineMarkerControl;
            if (tmc == null)
                return;
            var series = tmc.DataContext as TimelineMarkerSeries;
            if (series == null)
                return;
            series.OnPropertyChanged("MarkerHasChanged");
        }

        /// <summary>
        /// Hooks the marker row's TimelineMarkerControl to TMC_MarkerChangedEvent: for an event of this
        /// assembly's own controls inside a template the markup compiler writes no hookup, only the
        /// handler's name.
        /// </summary>
        private void MarkersRow_Loaded(object sender, RoutedEventArgs e)
        {
            var row = sender as Panel;
            if (row == null)
                return;
            foreach (var tmc in row.Children.OfType<TimelineMarkerControl>())
            {
                // Removing before adding keeps a single subscription when the row raises Loaded
                // again, for example after being unloaded and reloaded.
                tmc.MarkerChangedEvent -= TMC_MarkerChangedEvent;
                tmc.MarkerChangedEvent += TMC_MarkerChangedEvent;
            }
        }
        #endregion

        /// <summary>
        /// Marks the press handled, so the bubbling MouseDown stops here and does not reach
        /// handlers higher up.
        /// </summary>
        private void Popup_MouseDown(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Selects every emotion filter of the people series behind the button, then unchecks the
        /// ToggleButton stored in the button's Tag. With no filters nothing changes, including the
        /// toggle.
        /// </summary>
        private void AllEmotionsButton_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var button = sender as Button;
            if (button == null)
                return;
            var data = button.DataContext as CurioTimelineSeriesHandler.CurioTimelinePeopleMarkerSeries;
            if (data == null)
                return;
            if (data.EmotionFilters.IsNullOrEmpty())
                return;
            data.EmotionFilters.ForEach(ef => ef.IsSelected = true);
            var tag = button.Tag as ToggleButton;
            if (tag == null)
                return;
            tag.IsChecked = false;
        }

        /// <summary>
        /// After a splitter drag, marks the stored state of the series-editor column as not
        /// collapsed. The settings object is only changed in memory here; nothing calls Save.
        /// </summary>
        private void GridSplitter_DragCompleted(object sender, DragCompletedEventArgs e)
        {
            var stateSettings = StateSettingsManager.Instance.data;
            if (stateSettings.timeline == null)
                return;
            var column = stateSettings.timeline.CD_TimelineSeriesEditor_ColumnState;
            if (column == null)
                return;
            column.Collapsed = false;
        }
    }
}
