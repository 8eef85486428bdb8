/*
 * Draws timeline markers into one frozen bitmap and turns mouse, wheel and command input on that
 * bitmap into selection, drag, resize, pan, zoom, clipboard and delete actions on the bound Data
 * collection. Nearly every change ends in Render, either directly from
 * TimelineMarker_PropertyChanged or through a DispatcherTimer; Render draws on the UI thread or,
 * when RenderAsync is set, on a BackgroundWorker whose pixels are copied back through the
 * dispatcher. Drawing stores each marker's pixel area and resize regions in its UI data, and
 * GetHitItemFromMousePosition reads those back, so hit testing always reflects the last finished
 * render. Controls bound to the same SyncTrigger properties signal each other by assigning a new
 * trigger with themselves as sender, and each receiver ignores triggers it sent itself. Reads and
 * writes of Data that can race with drawing are wrapped in the collection's lockObj when Data is
 * an ObservableCollection_WithLockObj.
 */
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;

using static CommonControls.Controls.MainPlayer.Timeline.Util;

using CommandBinding = System.Windows.Input.CommandBinding;

namespace CommonControls.Controls.MainPlayer.Timeline
{
    /// <summary>
    /// Interaction logic for TimelineMarkerControl.xaml
    /// 
    /// 
    /// 
    /// ***** Special care to bind items collection *****
    /// Items collection may change while rendering is happening ( collection changed )
    /// You should declare, for example, Lock.Sync object to lock access from either render thread or modifying dat thread.
    /// For now, for convenience, ObservableCollection_WithLockObj class has been provided.  
    /// Just wrap your items collection with it.
    /// Please use public wrappers, when you want to mutate items in multiple controls.
    /// 
    /// </summary>
    public partial class TimelineMarkerControl : Border, INotifyPropertyChanged
    {
        public static bool enableDebug = false;
        /// <summary>
        /// Interval in milliseconds for timer_SizeChangedRender. TimelineMarker_SizeChanged
        /// restarts that timer on every SizeChanged event, so while the window is being resized the
        /// control renders only once no further size change has arrived for 100 ms.
        /// </summary>
        private const int SIZE_CHANGED_RENDER_DELAY = 100;
        /// <summary>
        /// Zero interval for timer_DelayRender. RenderDelay still defers Render to a later
        /// dispatcher turn, and several calls before that turn restart the same timer, so they
        /// collapse into a single render instead of one per caller.
        /// </summary>
        private const int RENDER_DELAY = 0;

        /// <summary>
        /// !!Warning!!
        /// 
        /// Probably this should not be modified
        /// 
        /// Render for sync
        /// Because each component is handling different kind of events, a certain amount of delay must be required
        /// so that the other component could perform update without any interupption.
        /// 
        /// Ideally RENDER_FOR_SYNC should be 0
        /// But small rendering could actually interfere ( conflict ) with other actions
        /// </summary>
        private const int RENDER_FOR_SYNC = 0;
        /// <summary>
        /// Interval for timer_ForSelectedItemsForSyncRender, which RenderForSelectedItemsSync
        /// starts when another control reports moving markers that this control also has selected.
        /// </summary>
        private const int RENDER_FOR_SELECTED_ITEMS_FOR_SYNC = 0;

        /// <summary>
        /// Render for sync wtih delay
        /// Used mainly when zooming in/out or trying to move the view
        /// </summary>
        private const int RENDER_FOR_SYNC_DELAY = 30;

        /// Multiple hit tooltip
        /// Delay to hide tooltip so that we have enough time to hover on tooltip and does some action
        private const int MULTIPLE_HIT_TOOLTIP_HIDE_DELAY = 500;

        /// <summary>
        /// Multiple hit tooltip
        /// Delay to show tooltip so that the user isn't accidently activate the tooltip
        /// </summary>
        private const int MULTIPLE_HIT_TOOLTIP_SHOW_DELAY = 500;

        /// <summary>
        /// Timer that triggers a delayed render operation after a SizeChanged event.
        /// </summary>
        private DispatcherTimer timer_SizeChangedRender;

        /// <summary>
        /// Timer that triggers a delayed render operation.
        /// This timer is used within the control to delay the rendering process.
        /// </summary>
        private DispatcherTimer timer_DelayRender;

        /// <summary>
        /// Props 
        /// ForSyncTrigger:
        /// When some properties of the control are changed, we want to update the other components, but delay very little time
        /// 
        /// Ideally time delay here should be zero
        /// </summary>
        private DispatcherTimer timer_ForSyncRender;
        /// <summary>
        /// Started by RenderSyncWithDelay when another control pans or zooms; its
        /// RENDER_FOR_SYNC_DELAY interval lets a burst of view changes coalesce into one Render
        /// here.
        /// </summary>
        private DispatcherTimer timer_ForSyncWithDelayRender;
        /// <summary>
        /// Started by RenderForSelectedItemsSync; like the other sync timers it ticks into
        /// Timer_DelayRender_Tick, which renders and then stops whichever timer fired.
        /// </summary>
        private DispatcherTimer timer_ForSelectedItemsForSyncRender;

        /// <summary>
        /// Multiple hit tooltip
        /// </summary>
        private DispatcherTimer timer_Hide_PU_multipleHit;

        /// <summary>
        /// Background worker for render bitmap for the timeline marker control.
        /// </summary>
        private BackgroundWorker bw_Render;

        /// <summary>
        /// Represents a 2D transformation matrix specifying an affine 2D transformation.
        /// </summary>
        private System.Windows.Media.Matrix pixelTransform;

        /// <summary>
        /// Represents a 2D transformation matrix specifying an affine 2D transformation.
        /// </summary>
        private System.Windows.Media.Matrix pointTransform;

        /// <summary>
        /// Represents a video marker item within this control.
        /// </summary>
        private TimelineMarker _dataItemOnMouseOver;

        /// <summary>
        /// Indicates whether the mouse cursor enters the popup.
        /// </summary>
        private bool _multipleHitPopupMouseEnter;

        /// <summary>
        /// Item drag in progress, or null. DragItem reads it on every mouse move; setting it to
        /// null raises PropertyChanged, and the handler then releases mouse capture, drops
        /// cacheBitmapData and resets DraggingItemStartForSync.
        /// </summary>
        private DraggingDataObject _draggingData;
        /// <summary>
        /// View pan in progress, or null. Holds the display window at button down so DragView can
        /// compute each move from that origin.
        /// </summary>
        private Util.DragViewHelper.DraggingViewObject _draggingView;
        /// <summary>
        /// Ctrl drag zoom in progress, or null. Holds the window and zoom factor at button down so
        /// DragZoom recomputes each step from the same origin.
        /// </summary>
        private Util.DragZoomHelper.DraggingZoomObject _draggingZoom;
        /// <summary>
        /// Head or tail resize in progress, or null. ResizeItem reads it on every mouse move with
        /// the left button pressed.
        /// </summary>
        private ResizingDataObject _resizingData;
        /// <summary>
        /// Selection to apply at left button up. Pressing an already selected marker stores the
        /// reduced selection here instead of applying it, so a press that turns into a drag can
        /// still move the whole selection.
        /// </summary>
        private IEnumerable<TimelineMarker> _dataItemsToBeSelectedWhenMouseLeftButtonUp;
        /// <summary>
        /// Backing field of markerRenderer; filled lazily with a DefaultTimelineMarkerRenderer and
        /// replaced when the MarkerRenderer dependency property changes.
        /// </summary>
        private TimelineMarkerRenderer _markerRenderer;

        private object lockObj = new object();


        /// <summary>
        /// Wires the image mouse handlers, creates the render and popup timers, hooks self
        /// PropertyChanged, Loaded and SizeChanged, and registers the command bindings.
        /// InitializeComponent must run first because imageRender, canvasContainer and
        /// PU_multipleHit come from the XAML.
        /// </summary>
        public TimelineMarkerControl()
        {
            SnapsToDevicePixels = true;//disabling blur of image but  : only work with one device dpi
            UseLayoutRounding = false; //disabling extra antialiasing


            InitializeComponent();

            // Preview (tunnelling) events let the control see mouse input on the image before
            // child elements inside it can handle the same input.
            imageRender.PreviewMouseMove += (ImageRender_PreviewMouseMove);
            imageRender.MouseLeave += (ImageRender_MouseLeave); // used instead of timer to check if we don't need to render again
            imageRender.PreviewMouseLeftButtonDown += new MouseButtonEventHandler(ImageRender_PreviewMouseLeftButtonDown);
            imageRender.PreviewMouseLeftButtonUp += ImageRender_PreviewMouseLeftButtonUp;

            imageRender.PreviewMouseRightButtonDown += ImageRender_PreviewMouseRightButtonDown;
            imageRender.PreviewMouseRightButtonUp += ImageRender_PreviewMouseRightButtonUp;

            imageRender.PreviewMouseWheel += ImageRender_PreviewMouseWheel;


            /***** Custom height will trigger ImageRender_MouseLeave() evnet *****/
            var _markerRenderer = markerRenderer;
            // Reading markerRenderer creates and stores the default renderer when none is set, so
            // the starting height of both the container and the image comes from that renderer's
            // bitmapRenderParams before any bitmap exists.
            canvasContainer.Height = imageRender.Height = _markerRenderer.bitmapRenderParams.entireBitmapHeight;
            /***** Custom height will trigger ImageRender_MouseLeave() evnet *****/




            this.timer_SizeChangedRender = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(SIZE_CHANGED_RENDER_DELAY) };
            // Each render timer behaves as one-shot: its Tick handler renders and stops the timer,
            // and callers restart it with Stop then Start to push the deadline back instead of
            // stacking renders.
            timer_SizeChangedRender.Tick += Timer_SizeChangedRender_Tick;

            timer_DelayRender = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(RENDER_DELAY) };
            timer_DelayRender.Tick += Timer_DelayRender_Tick;


            timer_ForSyncRender = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(RENDER_FOR_SYNC) };
            // The three sync timers share Timer_DelayRender_Tick with timer_DelayRender; that
            // handler stops whichever timer raised the tick through the sender cast, so the timers
            // differ only in their interval.
            timer_ForSyncRender.Tick += Timer_DelayRender_Tick;
            timer_ForSyncWithDelayRender = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(RENDER_FOR_SYNC_DELAY) };
            timer_ForSyncWithDelayRender.Tick += Timer_DelayRender_Tick;


            timer_ForSelectedItemsForSyncRender = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(RENDER_FOR_SELECTED_ITEMS_FOR_SYNC) };
            timer_ForSelectedItemsForSyncRender.Tick += Timer_DelayRender_Tick;



            /***** Multiple hit tooltip *****/
            timer_Hide_PU_multipleHit = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(MULTIPLE_HIT_TOOLTIP_HIDE_DELAY) };
            // Started by HideMultipleHitPopupWithDelay and stopped when the pointer enters the
            // popup, which gives the user 500 ms to move from a marker onto the popup before it
            // closes.
            timer_Hide_PU_multipleHit.Tick += Timer_Hide_PU_multipleHit_Tick;

            // Removing the handler before adding it guarantees a single subscription per event, so
            // one MouseEnter never runs the handler twice.
            PU_multipleHit.MouseEnter -= PU_multipleHit_MouseEnter;
            PU_multipleHit.MouseEnter += PU_multipleHit_MouseEnter;

            PU_multipleHit.MouseLeave -= PU_multipleHit_MouseLeave;
            PU_multipleHit.MouseLeave += PU_multipleHit_MouseLeave;
            /***** Multiple hit tooltip *****/




            SizeChanged += TimelineMarker_SizeChanged;
            // The control listens to its own PropertyChanged event: every dependency property
            // callback and interaction-state setter below raises it, and
            // TimelineMarker_PropertyChanged decides whether to render, change the cursor, release
            // capture or react to a sync trigger.
            PropertyChanged += TimelineMarker_PropertyChanged;


            // Device transforms for point-to-pixel conversion are only available once a
            // presentation source exists, so they are captured in the Loaded handler, which also
            // does the first render.
            this.Loaded += TimelineMarkerControl_Loaded;


            /***** Commands *****/

            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Cut, Cut_Executed, Cut_CanExecute));
            // Copy and Cut both snapshot the current selection into Clipboard; Paste is enabled
            // only while Clipboard is non-null, Delete only while something is selected, and Add
            // always, though AddNewMarker still needs a recorded right-click position.
            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Copy, Copy_Executed, Copy_CanExecute));
            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Paste, Paste_Executed, Paste_CanExecute));
            this.CommandBindings.Add(new CommandBinding(GeneralRoutedUICommands.Delete, Delete_Executed, Delete_CanExecute));
            this.CommandBindings.Add(new CommandBinding(ListRoutedUICommands.Add, Add_Executed, Add_CanExecute));

            /***** Commands *****/

        }





        /* Multiple hit tooltip */
        /// <summary>
        /// Executes when the mouse enters the popup.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void PU_multipleHit_MouseEnter(object sender, MouseEventArgs e) { MultipleHitPopup_MouseEnter = true; timer_Hide_PU_multipleHit.Stop(); }

        /// <summary>
        /// Executes when the mouse leaves on the popup.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event data.</param>
        private void PU_multipleHit_MouseLeave(object sender, MouseEventArgs e) { HideMultipleHitPopup(); MultipleHitPopup_MouseEnter = false; }

        /// <summary>
        /// Hide multiple popup control
        /// </summary>
        private void Timer_Hide_PU_multipleHit_Tick(object sender, EventArgs e) { HideMultipleHitPopup(); }

        /* Multiple hit tooltip */





        private void Timer_DelayRender_Tick(object sender, EventArgs e)
        {
            // Renders first and then stops the timer that fired; the sender cast lets this one
            // handler serve timer_DelayRender and all three sync timers without knowing which one
            // ticked.
            Render();
            var _sender = sender as DispatcherTimer;
            _sender?.Stop();
        }

        /// <summary>
        /// Ctrl plus wheel zooms around the pointer; any other wheel input returns without setting
        /// Handled, so it stays available to other handlers in the element tree.
        /// </summary>
        private void ImageRender_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            if (Keyboard.Modifiers != ModifierKeys.Control) return;
            // A zero delta would request no change, so it returns before the event is marked
            // handled.
            if (e.Delta == 0) return;

            // Marking the wheel event handled keeps it from being processed further once it has
            // been used for zooming.
            e.Handled = true;

            var mousePos = e.GetPosition(imageRender);
            // DisplayMinimum and DisplayMaximum getters never return null because they fall back
            // to Minimum and Maximum, so Value is always available here.
            DoZoom(
                delta: e.Delta,
                mousePos: mousePos,
                displayMinimum: DisplayMinimum.Value,
                displayMaximum: DisplayMaximum.Value,
                zoomFactor: ZoomFactor.Value
                );
        }

        /// <summary>
        /// Converts the pointer X into a timeline value, asks Util.ZoomHelper for a new display
        /// window and scale around that value, and on a non-null result applies them, queues a
        /// render and tells other controls to re-render after their delay. Wheel zoom passes the
        /// current window, while DragZoom passes the one captured at button down so each drag step
        /// is computed from the same origin.
        /// </summary>
        private void DoZoom(int delta, Point mousePos, double displayMinimum, double displayMaximum, double zoomFactor)
        {
            // The value under the pointer is the zoom anchor; GetValueByPointXRelativeToElement
            // first removes half the layout margin width so the anchor matches the drawn axis.
            var posValue = GetValueByPointXRelativeToElement(mousePos.X);
            var z = Util.ZoomHelper.CalculateNewValuesForZooming(
                Minimum,
                Maximum,
                displayMinimum,
                displayMaximum,
                zoomFactor,
                delta,
                mousePos,
                posValue,
                imageRenderViewportWidth
                );

            // A null result means the helper produced no change, and then nothing is assigned,
            // rendered or broadcast.
            if (z != null)
            {
                DisplayMinimum = z.newValues.min;
                DisplayMaximum = z.newValues.max;
                // Changing DisplayMinimum and DisplayMaximum already renders synchronously through
                // TimelineMarker_PropertyChanged; ZoomFactor is not in that handler's render list,
                // so RenderDelay queues one more render after all three values are set.
                ZoomFactor = z.scale;

                RenderDelay();
                TriggerRenderSyncWithDelay();
            }
        }

        /// <summary>
        /// Context menu
        /// </summary>
        public ContextMenuOpenInfo contextMenuOpenInfo;

        /// <summary>
        /// Adjusts the selection before the context menu opens on button up, so the menu acts on
        /// the item under the pointer. Ctrl adds the hit item; a plain click on an unselected item
        /// selects only that item, a plain click on a selected item keeps the whole selection, and
        /// a plain click on empty space clears it.
        /// </summary>
        private void ImageRender_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            HideMultipleHitPopup();

            // figuring out which marker item is targeted, so that we can do context menu with that
            var pos = e.GetPosition(imageRender);
            // Returns null when Data is empty or no rendered marker covers the pointer pixel.
            var hitItem = GetHitItemFromMousePosition(pos);
            var item = hitItem?.item;

            // Only support multi-selection with ctrl key 
            if (Keyboard.Modifiers == ModifierKeys.Control)
            {
                if (item != null)
                {
                    if (DataItemsSelected.IsNullOrEmpty())
                    {
                        DataItemsSelected = new List<TimelineMarker> { item };
                    }
                    else
                    {
                        if (!DataItemsSelected.Contains(item))
                        {
                            // Append yields a new sequence object, and assigning a new object is
                            // what lets the dependency property notice the change and re-render;
                            // mutating the existing sequence would raise nothing.
                            DataItemsSelected = DataItemsSelected.Append(item);
                        }
                    }
                }
            }
            else
            {
                if (item != null)
                {
                    if (DataItemsSelected.IsNullOrEmpty())
                    {
                        DataItemsSelected = new List<TimelineMarker> { item };
                    }
                    else
                    {
                        // A plain right click on an item that is already selected leaves a
                        // multi-selection intact, so the marker menu can operate on all selected
                        // markers.
                        if (!DataItemsSelected.Any(d => d == item))
                        {
                            DataItemsSelected = new List<TimelineMarker> { item };
                        }
                    }
                }
                else
                {
                    // Clearing the selection here makes the button-up handler open the general
                    // menu instead of the marker menu.
                    DataItemsSelected = null;
                }
            }
        }


        /// <summary>
        /// Context menu
        /// </summary>
        private ContextMenu generalContextMenu
        {
            // Prefers the bound GeneralContextMenu and falls back to the resource keyed
            // ResourceKeys.GeneralContextMenuDefault; that resource must exist and be a
            // ContextMenu, because FindResource throws when the key is missing and the placement
            // assignment below needs a menu.
            get
            {
                var cm = GeneralContextMenu;
                if (cm == null)
                {
                    cm = this.FindResource(ResourceKeys.GeneralContextMenuDefault) as ContextMenu;
                }

                // PlacementTarget is reassigned on every access, so the menu is always positioned
                // against this control at the moment it is requested.
                cm.PlacementTarget = this;

                return cm;
            }
        }

        // Context menu
        private ContextMenu markerContextMenu
        {
            get
            {
                // Same fallback rule as generalContextMenu: the bound MarkerContextMenu wins,
                // otherwise the MarkerContextMenuDefault resource must exist and be a ContextMenu.
                var cm = MarkerContextMenu;
                if (cm == null)
                {
                    cm = this.FindResource(ResourceKeys.MarkerContextMenuDefault) as ContextMenu;
                }

                cm.PlacementTarget = this;
                return cm;
            }
        }


        /// <summary>
        /// Context menu
        /// </summary>
        private void ImageRender_PreviewMouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Read-only controls show no context menu and never record contextMenuOpenInfo, which
            // also leaves Paste and AddNewMarker without a target position.
            if (!IsEditable) return;

            var posPoint = e.GetPosition(imageRender);

            // The raw value under the pointer is passed through Util.SnapToTick with Minimum,
            // Maximum and TickFrequency, so pasted and added markers start on the tick grid.
            var targetStart = SnapToTick(GetValueByPointXRelativeToElement(posPoint.X));

            contextMenuOpenInfo = new ContextMenuOpenInfo
            {
                targetStartValue = targetStart
            };

            // The selection was already updated by the right button down handler, so an empty
            // selection means the press hit empty space and the general menu opens; otherwise the
            // marker menu opens.
            if (DataItemsSelected.IsNullOrEmpty())
            {
                generalContextMenu.IsOpen = true;
            }
            else
            {
                markerContextMenu.IsOpen = true;
            }
        }


        /*
         
            Item drag
        */
        public class DraggingDataObject
        {
            /// <summary>
            /// AboutToStart until the pointer has moved at least the system minimum horizontal drag
            /// distance; DragItem then switches it to StartDragging and only from then on moves
            /// items.
            /// </summary>
            public State state;
            /// <summary>
            /// Pointer position at button down in imageRender coordinates; every move computes its
            /// offset from this point rather than from the previous move, so rounding and snapping
            /// never accumulate across moves.
            /// </summary>
            public Point startMousePos;
            /// <summary>
            /// Each dragged marker paired with the UI start and end it had when the drag began;
            /// DragItem always recomputes positions from these originals.
            /// </summary>
            public IEnumerable<DraggingItem> items;

            /// <summary>
            /// originalEnd is null for a point marker, which then moves by its start only and keeps
            /// a null end.
            /// </summary>
            public class DraggingItem { public TimelineMarker item; public double originalStart; public double? originalEnd; }

            public enum State { AboutToStart, StartDragging }
        }






        /*
         *
         * 
         * Item resize ( Head + Tail )
         * 
         * 
         */
        public class ResizingDataObject
        {
            /// <summary>
            /// Head moves the start and Tail moves the end of the single marker that was hit; the
            /// mode comes from which resize region of the marker contained the pointer.
            /// </summary>
            public ResizingMode mode;
            public Point startMousePos;
            public IEnumerable<ResizingItem> items;

            /// <summary>
            /// Baseline values for one resized marker; a null originalEnd marks a point marker,
            /// which ResizeItem treats as ending at its start so dragging either side turns it into
            /// a range.
            /// </summary>
            public class ResizingItem
            {
                public TimelineMarker item;
                public double originalStart;
                public double? originalEnd;
            }

            public enum ResizingMode { Head, Tail }
        }



        /// <summary>
        /// ManipulationStarted, ManipulationDelta and ManipulationStarted couldn't not work with MouseDown ( Cannot capture )
        /// This we want to use pure generic mouse events instead
        /// </summary>
        private void ImageRender_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Any press first closes the multiple-hit popup and cancels a pending delayed show
            // before hit testing.
            HideMultipleHitPopup();

            var pos = e.GetPosition(imageRender);
            var hitItem = GetHitItemFromMousePosition(pos);

            // A double click seeks playback instead of changing selection: to the start of the hit
            // marker if there is one, otherwise to the value under the pointer, converted by
            // Util.GetPlayPosition into a long position.
            if (e.ClickCount == 2)
            {
                // Handle double click event
                double value;
                if (hitItem != null)
                {
                    value = hitItem.item.CurrentStart;
                }
                else
                {
                    value = GetValueByPointXRelativeToElement(pos.X);
                }

                long position = Util.GetPlayPosition(value);

                // Without a DblClickCallback the player controller singleton is told to pause and
                // go to the position; a bound callback replaces that default behaviour entirely.
                if (DblClickCallback == null)
                {
                    // if callback is not available, do what I do best
                    AXPlayerController.Instance().PauseAndGoToPosition(position);
                }
                else
                {
                    DblClickCallback(position);
                }

                // Returning here keeps the second press of a double click from changing selection
                // or starting any drag.
                return;
            }

            // A press inside a marker's head or tail resize region starts resizing that marker
            // alone: the selection is replaced by it and its current UI start and end become the
            // resize baseline.
            if (hitItem != null && hitItem.isResizing)
            {
                var hitted = hitItem.item;
                if (hitted != null)
                {
                    DataItemsSelected = new[] { hitted };

                    // StartResizing does nothing on a read-only control, but the selection has
                    // already been replaced by the hit marker at this point.
                    StartResizing(new ResizingDataObject
                    {
                        mode = hitItem.resizingMode,
                        startMousePos = pos,
                        items = hitted.ToEnumerable()
                            .Select(d => new ResizingDataObject.ResizingItem
                            {
                                item = d,
                                originalStart = d.UI.Start,
                                originalEnd = d.UI.End
                            }).ToList()
                    });
                }
            }
            else
            {
                // Any press outside a resize region clears a leftover resize state before the
                // selection logic runs.
                ResizingData = null;

                var hitted = hitItem?.item;

                bool isCTRLPressed = Keyboard.Modifiers == ModifierKeys.Control;

                // With Ctrl on an editable control, pressing a selected item schedules its removal
                // from the selection for button up, so a Ctrl drag can still move the whole
                // selection, and pressing an unselected item adds it. On a read-only control a
                // Ctrl press on an item selects that item alone. Ctrl on empty space leaves the
                // selection unchanged and starts a drag zoom further below.
                if (isCTRLPressed)
                {
                    if (hitted != null)
                    {
                        if (IsEditable)
                        {
                            // Partial selection
                            if (!DataItemsSelected.IsNullOrEmpty())
                            {
                                if (DataItemsSelected.Contains(hitted))
                                {
                                    // Where is lazy, so this sequence is enumerated only when it
                                    // is read at button up, filtering the selection object that
                                    // existed at this press.
                                    DataItemsToBeSelectedWhenMouseLeftButtonUp = DataItemsSelected.Where(d => d != hitted);
                                    // Unsubscribe-then-subscribe keeps exactly one
                                    // ItemSelected_WhenPreviewMouseLeftButtonUp handler; DragItem
                                    // and DragView remove it again once a real drag starts, which
                                    // cancels the pending selection change.
                                    imageRender.PreviewMouseLeftButtonUp -= ItemSelected_WhenPreviewMouseLeftButtonUp;
                                    imageRender.PreviewMouseLeftButtonUp += ItemSelected_WhenPreviewMouseLeftButtonUp;
                                }
                                else
                                {
                                    DataItemsSelected = DataItemsSelected.Append(hitted);
                                }
                            }
                            else
                            {
                                DataItemsSelected = hitted.ToEnumerable();
                            }
                        }
                        else
                        {
                            DataItemsSelected = hitted.ToEnumerable();
                        }

                    }
                }
                else
                {
                    // Without Ctrl, pressing a selected item defers collapsing the selection to
                    // that item until button up, so dragging a multi-selection moves all of it;
                    // pressing an unselected item selects only it, and pressing empty space clears
                    // the selection.
                    if (hitted != null)
                    {
                        if (!DataItemsSelected.IsNullOrEmpty())
                        {
                            if (DataItemsSelected.Contains(hitted))
                            {
                                DataItemsToBeSelectedWhenMouseLeftButtonUp = hitted.ToEnumerable();
                                imageRender.PreviewMouseLeftButtonUp -= ItemSelected_WhenPreviewMouseLeftButtonUp;
                                imageRender.PreviewMouseLeftButtonUp += ItemSelected_WhenPreviewMouseLeftButtonUp;
                            }
                            else
                            {
                                DataItemsSelected = hitted.ToEnumerable();
                            }
                        }
                        else
                        {
                            DataItemsSelected = hitted.ToEnumerable();
                        }
                    }
                    else
                    {
                        DataItemsSelected = null;
                    }
                }

                // A press on empty space never drags items; it starts a zoom drag with Ctrl or a
                // view pan without, each recording the current display window as its origin, and
                // returns before StartDragging.
                if (hitted == null)
                {
                    DraggingData = null;


                    // Start zoom
                    if (isCTRLPressed)
                    {
                        StartDraggingZoom(new Util.DragZoomHelper.DraggingZoomObject
                        {
                            startMousePos = pos,
                            originalDisplayMin = DisplayMinimum.Value,
                            originalDisplayMax = DisplayMaximum.Value,
                            originalZoomFactor = ZoomFactor.Value,
                        });
                        return;
                    }
                    else
                    {
                        StartDraggingView(new Util.DragViewHelper.DraggingViewObject
                        {
                            startMousePos = pos,
                            originalDisplayMin = DisplayMinimum.Value,
                            originalDisplayMax = DisplayMaximum.Value
                        });
                        return;
                    }
                }

                // Dragged items come from the selection as just updated, so pressing one of
                // several selected markers moves them all. ToList fixes the set and each item's UI
                // start and end at this moment; StartDragging ignores the request on a read-only
                // control.
                StartDragging(new DraggingDataObject
                {
                    items = DataItemsSelected.Select(d => new DraggingDataObject.DraggingItem
                    {
                        item = d,
                        originalStart = d.UI.Start,
                        originalEnd = d.UI.End,
                    }).ToList(),
                    startMousePos = pos
                });
            }
        }
        /// <summary>
        /// Partial selection
        /// </summary>
        private void ImageRender_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // When a drag actually moved items, Util.TimelineMarkersSort is applied to Data for
            // those items so the collection order is recomputed after the move; a press that never
            // passed the drag threshold leaves Data untouched.
            if (DraggingData != null)
            {
                if (DraggingData.state == DraggingDataObject.State.StartDragging)
                {
                    DataSort(DraggingData.items.Select(item => item.item));
                }
            }

            // Reset cursor state only when a dragging event has happened
            // Item dragging and view dragging CANT be happening at the same time
            if (DraggingData != null || DraggingView != null || DraggingZoom != null)
            {
                // A resize is not in this condition, so after a resize the cursor state stays as
                // it was until the next mouse move without a pressed button sets it again.
                MouseCursorState = CursorState.Default;
            }

            // Clearing every interaction state raises PropertyChanged for those that were set; the
            // handler releases mouse capture, and for DraggingData also drops cacheBitmapData and
            // resets DraggingItemStartForSync.
            DraggingData = null;
            ResizingData = null;
            DraggingView = null;
            DraggingZoom = null;
        }

        /// <summary>
        /// Partial selection
        /// </summary>
        private void ItemSelected_WhenPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // This handler was subscribed after ImageRender_PreviewMouseLeftButtonUp, so it runs
            // after the drag states are cleared; a null value means no deferred selection is
            // pending.
            if (DataItemsToBeSelectedWhenMouseLeftButtonUp == null) return;
            DataItemsSelected = DataItemsToBeSelectedWhenMouseLeftButtonUp;
            // Clearing after use turns the still-subscribed handler into a no-op for later
            // releases.
            DataItemsToBeSelectedWhenMouseLeftButtonUp = null;
        }



        /// <summary>
        /// Clearing the hovered marker triggers a render without hover highlight, and resetting the
        /// cursor state clears Mouse.OverrideCursor through the PropertyChanged handler.
        /// </summary>
        private void ImageRender_MouseLeave(object sender, MouseEventArgs e) { DataItemOnMouseOver = null; MouseCursorState = CursorState.Default; }


        /// <summary>
        /// With the left button down, each move is offered to every drag handler, and each returns
        /// at once unless its own state object is set. Ctrl is re-checked on every move, so
        /// releasing or pressing Ctrl mid-gesture switches between DragView and DragZoom. Without a
        /// pressed button, the move only updates the hovered marker and cursor.
        /// </summary>
        private void ImageRender_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var pos = e.GetPosition(imageRender);

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // Hover is cleared while the button is down so the render during a drag does not
                // highlight whatever marker passes under the pointer.
                DataItemOnMouseOver = null;
                DragItem(pos);
                ResizeItem(pos);

                // Zooming and viewpoint moving can not be allowed at the same time
                if (Keyboard.Modifiers != ModifierKeys.Control)
                {
                    DragView(pos);
                }
                else
                {
                    DragZoom(pos);
                }
            }
            else
            {
                /*
                 * Resizing
                 * 
                 * Most likely it happens on the tail or head of a certain marker
                */
                var hitItem = GetHitItemFromMousePosition(pos);
                // Hover is tracked on read-only controls too, but the resize cursor is shown only
                // when editing is allowed.
                if (hitItem != null)
                {
                    DataItemOnMouseOver = hitItem.item;

                    if (IsEditable)
                    {
                        if (hitItem.isResizing)
                        {
                            MouseCursorState = CursorState.Resizing;
                        }
                        else
                        {
                            MouseCursorState = CursorState.Default;
                        }
                    }
                }
                else
                {
                    DataItemOnMouseOver = null;
                    MouseCursorState = CursorState.Default;
                }
            }
        }


        /// <summary>
        /// Renders once after the size-change debounce expires, then stops the timer so it does not
        /// repeat.
        /// </summary>
        private void Timer_SizeChangedRender_Tick(object sender, EventArgs e) { Render(); timer_SizeChangedRender.Stop(); }

        /// <summary>
        /// When exit from fullscreen, the cursor state is stuck in Dragging
        /// Maybe it has to do something with the time sequence 
        /// </summary>
        private void TimelineMarker_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Mouse.OverrideCursor applies to the whole application, so the cursor set here stays
            // in effect even outside the control until MouseCursorState returns to Default.
            if (e.PropertyName == nameof(MouseCursorState))
            {
                if (MouseCursorState == CursorState.Dragging) { Mouse.OverrideCursor = Cursors.SizeAll; }
                else if (MouseCursorState == CursorState.Resizing) { Mouse.OverrideCursor = Cursors.SizeWE; }
                else { Mouse.OverrideCursor = null; }
            }

            // Subscribing with remove-first keeps one handler on the new collection;
            // DataPropertyChanged has already detached the handler from the previous collection
            // before raising this notification.
            if (e.PropertyName == nameof(Data) && this.Data != null)
            {
                this.Data.CollectionChanged -= Data_CollectionChanged;
                this.Data.CollectionChanged += Data_CollectionChanged;
            }

            // These properties change what is drawn, so each one renders immediately,
            // synchronously or by starting a background render, and returns; hover changes
            // therefore cost one render per change of hovered marker.
            if (
                e.PropertyName == nameof(Data) ||
                e.PropertyName == nameof(Maximum) || e.PropertyName == nameof(Minimum) ||
                e.PropertyName == nameof(DataItemOnMouseOver) ||
                e.PropertyName == nameof(DataItemsSelected) ||
                e.PropertyName == nameof(ReRender) ||
                e.PropertyName == nameof(DisplayMaximum) ||
                e.PropertyName == nameof(DisplayMinimum)
                )
            {
                // ReRender first drops hidden markers from the selection; that assignment itself
                // raises DataItemsSelected and renders, and then Render runs once more here.
                if (e.PropertyName == nameof(ReRender))
                {
                    RemoveSelectedItemIfHidden();
                }
                Render();
                return;
            }

            // Sync triggers are routed to handlers that ignore triggers sent by this control and
            // otherwise restart a render timer or replay the clipboard or delete action.
            if (e.PropertyName == nameof(RenderForSyncWithDelay)) { RenderSyncWithDelay(); return; }
            if (e.PropertyName == nameof(RenderForSync)) { RenderSync(); return; }
            if (e.PropertyName == nameof(RenderForSelectedItemsForSync)) { RenderForSelectedItemsSync(); return; }
            if (e.PropertyName == nameof(TooltipHideForSync)) { HideTooltipSync(); return; }

            if (e.PropertyName == nameof(ClipboardActionForSync)) { HandleClipboardActionForSync(); return; }
            if (e.PropertyName == nameof(DeleteMarkerForSync)) { HandleDeleteMarkerForSync(); return; }


            // The remaining branches react to an interaction ending: each state going to null
            // releases the mouse capture taken when that interaction started.
            if (e.PropertyName == nameof(DraggingData))
            {
                if (DraggingData == null)
                {
                    imageRender.ReleaseMouseCapture();
                    // Dropping cacheBitmapData makes the next BitmapRender redraw all markers
                    // instead of copying the cached frame; resetting DraggingItemStartForSync
                    // tells other controls bound to it that the drag is over.
                    cacheBitmapData = null;
                    DraggingItemStartForSync = false;
                }
            }
            else if (e.PropertyName == nameof(ResizingData))
            {
                if (ResizingData == null)
                {
                    imageRender.ReleaseMouseCapture();
                }
            }
            else if (e.PropertyName == nameof(DraggingView))
            {
                if (DraggingView == null)
                {
                    imageRender.ReleaseMouseCapture();
                }
            }
            else if (e.PropertyName == nameof(DraggingZoom))
            {
                if (DraggingZoom == null)
                {
                    imageRender.ReleaseMouseCapture();
                }
            }
            else if (e.PropertyName == nameof(DraggingItemStartForSync))
            {
                // When the shared drag flag drops, for example because another control finished
                // its drag, the cached frame is discarded and any local item drag cleared, which
                // in turn releases capture.
                if (!DraggingItemStartForSync)
                {
                    cacheBitmapData = null;
                    DraggingData = null;
                }
            }
            else if (e.PropertyName == nameof(MarkerRenderer))
            {
                // Keeps the backing field of markerRenderer in step with the dependency property;
                // a null value lets the markerRenderer getter recreate the default renderer on its
                // next access.
                if (MarkerRenderer == null) _markerRenderer = null;
                else _markerRenderer = MarkerRenderer;
            }
        }


        /// <summary>
        /// Called from DataPropertyChanged with the previous collection, so changes to a collection
        /// that is no longer bound stop updating this control's selection, clipboard and rendering.
        /// </summary>
        public void DeattachCollectionChangedHandler(ObservableCollection<TimelineMarker> obj)
        {
            if (obj == null) return;
            obj.CollectionChanged -= Data_CollectionChanged;
        }

        /// <summary>
        /// On Remove, the removed markers are taken out of the selection and the clipboard, and an
        /// emptied clipboard is set to null so Paste becomes disabled; other actions leave both
        /// untouched. Every notification then posts a Render to the application dispatcher, so
        /// drawing happens on the UI thread after the change completes.
        /// </summary>
        private void Data_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                var removedItems = e.OldItems.OfType<TimelineMarker>();

                if (!DataItemsSelected.IsNullOrEmpty())
                {
                    // Except removes the deleted markers and materializes the rest now: a
                    // selection of A, B, C with B removed becomes a new list of A and C, which
                    // also fires the selection change and a render.
                    DataItemsSelected = DataItemsSelected.Except(removedItems).ToList();
                }

                // If the marker which is the target of clipboard but got deleted, then the clipboard should be cleared
                if (Clipboard != null)
                {
                    // Markers that were cut or copied and then deleted must not be pasted back, so
                    // the clipboard list is pruned the same way as the selection.
                    Clipboard.items = Clipboard.items.Except(removedItems).ToList();
                    if (Clipboard.items.IsNullOrEmpty())
                    {
                        Clipboard = null;
                    }
                }
            }

            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Render();
            }));
        }


        /// <summary>
        /// The device transforms come from the composition target only when a presentation source
        /// exists; if there is none at Loaded, the transforms keep their default value and no
        /// render happens here.
        /// </summary>
        private void TimelineMarkerControl_Loaded(object sender, RoutedEventArgs e)
        {
            var source = PresentationSource.FromVisual(this);
            if (source != null)
            {
                // TransformToDevice scales device-independent points to device pixels; at 144 DPI
                // its scale is 1.5, so 100 points become 150 pixels, and TransformFromDevice is
                // the inverse.
                pixelTransform = source.CompositionTarget.TransformToDevice;
                pointTransform = source.CompositionTarget.TransformFromDevice;
                Render();
            }
        }


        /// <summary>
        /// Restarting the timer on every size change debounces rendering: only the last change in a
        /// 100 ms quiet period leads to a render.
        /// </summary>
        private void TimelineMarker_SizeChanged(object sender, SizeChangedEventArgs e) { timer_SizeChangedRender.Stop(); timer_SizeChangedRender.Start(); }

        /*
         * 
         * Clipboard 
         * 
         */
        public class ClipboardActionSyncTrigger : Util.SyncTrigger
        {
            /// <summary>
            /// Offset the sending control applied to every pasted item; a receiving control reuses
            /// it instead of computing its own from contextMenuOpenInfo, so all controls shift
            /// their markers by the same amount.
            /// </summary>
            public double locationMoved;
            public ClipboardData clipboard;
        }

        public class DeleteMarkerSyncTrigger : Util.SyncTrigger
        {
            /// <summary>
            /// Markers the sending control could not find in its own Data; receivers delete those
            /// they hold.
            /// </summary>
            public IEnumerable<TimelineMarker> items;
        }
        public class ContextMenuOpenInfo
        {
            /// <summary>
            /// Snapped timeline value under the pointer when the context menu was requested.
            /// </summary>
            public double targetStartValue;
        }

        public class ClipboardData
        {
            public Action action;
            public enum Action { COPY, CUT }
            /// <summary>
            /// Snapshot list taken when Copy or Cut ran; Data_CollectionChanged prunes removed
            /// markers from it, and Paste only acts on those still present in Data.
            /// </summary>
            public IEnumerable<TimelineMarker> items;
        }

        /// <summary>
        /// Copy + Paste
        /// </summary>
        private void Cut_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Cut, Copy and Delete need a non-empty selection; IsNullOrEmpty covers both null and
            // an empty sequence.
            e.CanExecute = !DataItemsSelected.IsNullOrEmpty();
        }

        private void Cut_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Cut only records the markers; they stay in Data and are moved, not copied, by the
            // next Paste.
            Clipboard = new ClipboardData
            {
                action = ClipboardData.Action.CUT,
                items = DataItemsSelected.ToList()
            };
        }

        private void Copy_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !DataItemsSelected.IsNullOrEmpty();
        }

        private void Copy_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Clipboard = new ClipboardData
            {
                action = ClipboardData.Action.COPY,
                items = DataItemsSelected.ToList()
            };
        }

        private void Paste_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Paste is enabled while any clipboard exists, even if none of its markers are in this
            // control's Data; Paste then returns without changes.
            e.CanExecute = Clipboard != null;
        }

        private void Paste_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Paste();
        }

        private void Delete_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !DataItemsSelected.IsNullOrEmpty();

        }

        private void Delete_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Delete();
        }

        private void Add_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Add is always enabled, but AddNewMarker returns without adding when no right-click
            // position has been recorded.
            e.CanExecute = true;
        }

        private void Add_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AddNewMarker();
        }

        /// <summary>
        /// Thin wrapper so every caller re-sorts Data through Util.TimelineMarkersSort for just the
        /// markers it touched.
        /// </summary>
        private void DataSort(IEnumerable<TimelineMarker> items)
        {
            Util.TimelineMarkersSort(Data, items);
        }

        /// <summary>
        /// Applies the clipboard to markers still present in Data: COPY adds shifted clones, CUT
        /// moves the originals, both by the same offset with the start capped at Maximum. Locally
        /// the offset is the context-menu target minus the first remaining item's start; when
        /// replaying another control's trigger the offset comes from that trigger. Pasted markers
        /// join the selection, Data is re-sorted for them and MarkerChangedEvent is raised.
        /// </summary>
        private void Paste(ClipboardActionSyncTrigger clipboardForSync = null)
        {
            /*
             *
             * Guard
             * 
             */
            var clipboard = Clipboard;
            IEnumerable<TimelineMarker> copied = null;

            // for each paste operation, locationPasted should be calculated
            double locationMoved = 0;

            var isDoCutBySynced = clipboardForSync != null;

            // Should preserve the safety of Clipboard.items as long as possible
            List<TimelineMarker> oldItems = clipboard.items.Where(i => this.Data.Contains(i)).ToList();
            if (oldItems.IsNullOrEmpty()) return;

            bool isClipboardNeedToBeCEmptied = false;

            if (!isDoCutBySynced)
            {
                if (clipboard == null) return;

                var ctx = contextMenuOpenInfo;
                if (ctx == null) return;

                var firstItem = oldItems.FirstOrDefault();
                // Example: target 5000 with a first item starting at 3200 gives locationMoved
                // 1800, so items at 3200 and 4000 land at 5000 and 5800 and keep their spacing.
                locationMoved = ctx.targetStartValue - firstItem.CurrentStart;
            }
            else
            {
                locationMoved = clipboardForSync.locationMoved;
            }

            if (clipboard.action == ClipboardData.Action.COPY)
            {
                copied = oldItems
                .Select(item =>
                {
                    TimelineMarker copy = item.CopyAsNew();

                    var start = item.CurrentStart;

                    // A point marker gets duration 0; a range keeps its length, so 3200 to 3700
                    // moved by 1800 becomes 5000 to 5500.
                    var _duration = item.CurrentEnd != null ? item.CurrentEnd - item.CurrentStart : 0;

                    var _start = start + locationMoved;
                    // Only the start is capped at Maximum; the end is later computed from the
                    // capped start plus the duration.
                    _start = Math.Min(_start, Maximum);

                    copy.CurrentStart = _start;

                    // CurrentEnd is written only for a positive duration; otherwise the copy keeps
                    // whatever end CopyAsNew gave it.
                    if (_duration > 0)
                    {
                        copy.CurrentEnd = _start + _duration;
                    }

                    return copy;
                })
                .ToList();

                // Adding the clones raises collection notifications, which post a render through
                // Data_CollectionChanged.
                Data.AddRange(copied);
            }
            else if (clipboard.action == ClipboardData.Action.CUT) // For CUT operation, the duration of the items should be maintained
            {
                // CUT moves the existing markers in place, keeps a null end null, and marks the
                // clipboard to be emptied so a second paste does not move them again.
                oldItems.ForEach(item =>
                {
                    var start = item.CurrentStart;
                    var _duration = item.CurrentEnd != null ? item.CurrentEnd - item.CurrentStart : 0;

                    var _start = start + locationMoved;
                    _start = Math.Min(_start, Maximum);

                    item.CurrentStart = _start;

                    if (item.CurrentEnd != null)
                    {
                        item.CurrentEnd = _start + _duration;
                    }
                });
                copied = oldItems;

                isClipboardNeedToBeCEmptied = true;

            }

            // The self handler is detached while the selection changes so this assignment does not
            // render synchronously in the middle of the paste; rendering comes from the posted
            // collection-change render for COPY and from RenderDelay for CUT.
            PropertyChanged -= TimelineMarker_PropertyChanged;
            if (DataItemsSelected == null)
            {
                DataItemsSelected = copied;
            }
            else
            {
                // Union keeps the existing selection and adds the pasted markers without
                // duplicates, which matters for CUT because the moved markers may already be
                // selected.
                DataItemsSelected = DataItemsSelected.Union(copied);
            }
            PropertyChanged += TimelineMarker_PropertyChanged;


            // Sorting after updating the selection lets the new collection order reflect the
            // shifted positions.
            DataSort(copied);


            /*
                For CUT operation, we shouldn't maintain UI.pixelArea which CAN'T be modified during our process
                Cut will InTime Adjust the position while its activated
             */
            if (clipboard.action == ClipboardData.Action.CUT)
            {
                // A cut moves existing markers without changing the collection, so no collection
                // notification renders; RenderDelay redraws them at their new positions.
                RenderDelay();
            }

            // Only a local paste broadcasts, and only when some clipboard markers are absent from
            // this control's Data, meaning another control holds them and must apply the same
            // offset; a replayed paste never broadcasts, which keeps controls from echoing the
            // action back and forth.
            if (!isDoCutBySynced)
            {
                //Because I once duplicated 64 x items with Paste
                //In order to boost performance, I want to reduce the synchronization of Paste_SyncTrigger

                if (clipboard.items.Count() != oldItems.Count())
                {
                    //RenderForSelectedItemsSync is much complex, so if we can use Paste_SyncTrigger
                    TriggerClipboardActionForSync(clipboard, locationMoved);
                }

                // The clipboard is emptied only after the broadcast, because
                // TriggerClipboardActionForSync copies the item list into the trigger before this
                // reset.
                if (isClipboardNeedToBeCEmptied)
                {
                    Clipboard = null;
                }
            }

            OnMarkerChanged();
        }

        /// <summary>
        /// Adds a new marker at the last right-click position and returns without change when none
        /// is recorded. It does not check IsEditable itself, but contextMenuOpenInfo is only
        /// recorded on an editable control.
        /// </summary>
        private void AddNewMarker()
        {
            var ctx = contextMenuOpenInfo;
            if (ctx == null) return;

            var newOne = TimelineMarker.CreateNew();
            newOne.CurrentStart = ctx.targetStartValue;

            // Adding to Data posts a render through Data_CollectionChanged as well; RenderDelay
            // below queues another one.
            this.Data.Add(newOne);

            DataSort(newOne.ToEnumerable());

            RenderDelay();

            OnMarkerChanged();
        }

        /// <summary>
        /// Removes the target markers that exist in this control's Data and broadcasts the ones it
        /// could not find so a control holding them can remove them too. Targets are the local
        /// selection, or the trigger's items when replaying another control's delete.
        /// </summary>
        private void Delete(DeleteMarkerSyncTrigger deleteForSync = null)
        {
            // Get deletion data
            // It will fail if the item has been removed
            IEnumerable<TimelineMarker> targetItems = null;
            IEnumerable<TimelineMarker> toBeDel = null;

            List<TimelineMarker> broadcastDelItems = new List<TimelineMarker>();

            var isDoDeleteBySynced = deleteForSync != null;
            if (isDoDeleteBySynced)
            {
                targetItems = deleteForSync.items;
            }
            else
            {
                targetItems = DataItemsSelected;
            }

            if (targetItems.IsNullOrEmpty()) { return; }
            // toBeDel is lazy: its predicate, which also records missing markers into
            // broadcastDelItems, runs whenever the sequence is enumerated, including by the
            // emptiness check and inside the removal loop.
            toBeDel = targetItems.Where(i =>
            {
                var b = this.Data.Contains(i);
                if (!b)
                {
                    broadcastDelItems.Add(i);
                }
                return b;
            });
            // When none of the targets are in this Data, nothing is removed, nothing is broadcast
            // and MarkerChangedEvent is not raised.
            if (toBeDel.IsNullOrEmpty()) { return; }


            // Do Delete
            DoActionWithLockIfAvailable(this.Data, data =>
            {
                // Removal happens under the collection's lock while Data raises Remove notifications, which
                // update the selection and clipboard.
                foreach (var i in toBeDel)
                {
                    data.Remove(i);
                }
            });



            // A local delete clears the selection and broadcasts only the markers it did not find;
            // a replayed delete renders after a delay itself.
            if (!isDoDeleteBySynced)
            {
                bool hasSomeItemsBeenRemovedBefore = !broadcastDelItems.IsNullOrEmpty();
                DataItemsSelected = null;
                if (hasSomeItemsBeenRemovedBefore)
                {
                    TriggerDeleteMarkerForSync(broadcastDelItems);
                }
            }
            else
            {
                // broadcast message will trigger RenderForSyncWithDelay
                // If synced, call RenderDelay() itself
                RenderDelay();
            }

            OnMarkerChanged();
        }


        /// <summary>
        /// Mouse capture is taken in a posted dispatcher callback, after the current button-down
        /// handling has finished; capture keeps move and up events coming to imageRender when the
        /// pointer leaves it.
        /// </summary>
        private void StartDraggingZoom(DragZoomHelper.DraggingZoomObject data)
        {
            DraggingZoom = data;
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                imageRender.CaptureMouse();
            }));

        }
        /// <summary>
        /// Same pattern as StartDraggingZoom: record the pan origin now, capture the mouse on a
        /// later dispatcher turn.
        /// </summary>
        private void StartDraggingView(DragViewHelper.DraggingViewObject data)
        {
            DraggingView = data;
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                imageRender.CaptureMouse();
            }));

        }

        private void StartDragging(DraggingDataObject data)
        {
            // Read-only controls never enter an item drag, so DragItem finds no DraggingData and
            // nothing moves.
            if (!IsEditable) return;
            DraggingData = data;
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                imageRender.CaptureMouse();
            }));

        }
        private void StartResizing(ResizingDataObject data)
        {
            // Like StartDragging, a read-only control never enters resizing; capture is again
            // taken on a later dispatcher turn.
            if (!IsEditable) return;
            ResizingData = data;
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                imageRender.CaptureMouse();
            }));

        }
        /// <summary>
        /// Restarting the zero-interval timer defers Render to the dispatcher and merges several
        /// calls made in the same turn into one render.
        /// </summary>
        private void RenderDelay()
        {
            timer_DelayRender.Stop();
            timer_DelayRender.Start();
        }


        /// <summary>
        /// Triggered after dragging, paste has finished
        /// </summary>
        private void TriggerRenderSync()
        {
            // A new SyncTrigger instance is assigned every time so the dependency property always
            // sees a different value and every bound control gets a change notification.
            RenderForSync = new Util.SyncTrigger { sender = this };
        }
        private void TriggerRenderSyncWithDelay()
        {
            RenderForSyncWithDelay = new Util.SyncTrigger { sender = this };
        }

        private void TriggerRenderForSelectedItemsSync()
        {
            RenderForSelectedItemsForSync = new Util.SyncTrigger { sender = this };
        }

        private void TriggerTooltipHideForSync()
        {
            TooltipHideForSync = new Util.SyncTrigger { sender = this };
        }

        private void TriggerClipboardActionForSync(ClipboardData targetClipboard, double locationMoved)
        {
            // The clipboard is copied with its own item list, so later pruning or clearing of this
            // control's Clipboard does not alter what other controls receive.
            ClipboardActionForSync = new ClipboardActionSyncTrigger
            {
                sender = this,
                clipboard = new ClipboardData
                {
                    action = targetClipboard.action,
                    items = targetClipboard.items.ToList()
                },
                locationMoved = locationMoved,
            };
        }

        private void TriggerDeleteMarkerForSync(IEnumerable<TimelineMarker> items)
        {
            // broadcastDelItems from Delete: the targets this control could not find in its own
            // Data.
            DeleteMarkerForSync = new DeleteMarkerSyncTrigger
            {
                sender = this,
                items = items
            };
        }

        /// <summary>
        /// triggered by others
        /// </summary>
        private void RenderSync()
        {
            // Triggers carry their sender, so a control ignores its own broadcast; only triggers
            // from other controls restart timer_ForSyncRender.
            if (RenderForSync == null) return;
            if (RenderForSync.sender == this) return;

            timer_ForSyncRender.Stop();
            timer_ForSyncRender.Start();
        }

        private void RenderSyncWithDelay()
        {
            // Same sender filter; a foreign pan or zoom restarts timer_ForSyncWithDelayRender so a
            // burst of moves produces one render after 30 ms.
            if (RenderForSyncWithDelay == null) return;
            if (RenderForSyncWithDelay.sender == this) return;

            timer_ForSyncWithDelayRender.Stop();
            timer_ForSyncWithDelayRender.Start();
        }


        /// <summary>
        /// triggered by others
        /// </summary>
        private void RenderForSelectedItemsSync()
        {
            if (RenderForSelectedItemsForSync == null) return;
            if (RenderForSelectedItemsForSync.sender == this) return;

            // Another control's drag re-renders this one only when at least one currently selected
            // marker belongs to this control's Data, because otherwise none of the moved markers
            // are drawn here.
            if (!DataItemsSelected.Any(item => Data.Contains(item)))
            {
                return;
            }

            timer_ForSelectedItemsForSyncRender.Stop();
            timer_ForSelectedItemsForSyncRender.Start();
        }

        /// <summary>
        /// triggered by others
        /// </summary>
        private void HideTooltipSync()
        {
            // When another control opens its multiple-hit popup, this control closes its own, so
            // at most one popup stays open among controls sharing TooltipHideForSync.
            if (TooltipHideForSync == null) return;
            if (TooltipHideForSync.sender == this) return;

            HideMultipleHitPopup();
        }

        /// <summary>
        /// triggered by others
        /// </summary>
        private void HandleClipboardActionForSync()
        {
            if (ClipboardActionForSync == null) return;
            if (ClipboardActionForSync.sender == this) return;

            // Replays another control's paste with the offset carried in the trigger; Paste skips
            // the broadcast for replays.
            Paste(ClipboardActionForSync);
        }

        /// <summary>
        /// triggered by others
        /// </summary>
        private void HandleDeleteMarkerForSync()
        {
            if (DeleteMarkerForSync == null) return;
            if (DeleteMarkerForSync.sender == this) return;

            // Replays another control's delete for the markers it listed; Delete does not
            // broadcast again for replays.
            Delete(DeleteMarkerForSync);
        }


        /// <summary>
        /// Resizes in two passes: first the pointer offset, converted to a value delta, is clamped
        /// so no head passes its end or Minimum and no tail passes its start or Maximum; then the
        /// snapped delta is applied to each marker from its recorded originals. Working from the
        /// originals rather than current UI values keeps repeated moves from drifting.
        /// </summary>
        private void ResizeItem(Point mousePos)
        {
            if (!IsEditable) return;

            var resizingData = ResizingData;
            if (resizingData == null) return;

            var __resizingData = resizingData.items;
            if (__resizingData.IsNullOrEmpty()) return;

            // The point offset since button down is converted into a value offset by
            // Util.GetValueByPointX using the current display window and viewport width.
            var mouseMovedValue = GetValueByPointX(mousePos.X - resizingData.startMousePos.X);

            foreach (var d in __resizingData)
            {
                var item = d.item;
                if (item != null)
                {
                    if (item.UI == null) item.UI = new TimelineMarker.UIData();

                    // A point marker's end is treated as its start, so dragging its tail stretches
                    // it into a range.
                    var originalEnd = d.originalEnd == null ? d.originalStart : d.originalEnd;

                    if (resizingData.mode == ResizingDataObject.ResizingMode.Head)
                    {
                        double newHead = d.originalStart + mouseMovedValue;
                        // Example: start 2000, end 3000 and delta 1500 give newHead 3500, so delta
                        // is reduced by 500 to 1000 and the head stops exactly at the end.
                        if (newHead >= originalEnd)
                        {
                            mouseMovedValue += originalEnd.Value - newHead;
                        }
                        else if (newHead < Minimum)
                        {
                            // Example: start 300, delta -500 and Minimum 0 give newHead -200, so
                            // delta becomes -300 and the head lands on 0.
                            mouseMovedValue += Minimum - newHead;
                        }
                    }
                    else
                    {
                        var newTail = originalEnd + mouseMovedValue;
                        // Example: start 2000, end 3000 and delta -1500 give newTail 1500, so
                        // delta grows by 500 to -1000 and the tail meets the start.
                        if (newTail <= d.originalStart)
                        {
                            mouseMovedValue += d.originalStart - newTail.Value;
                        }
                        else
                        {
                            // Example: end 9500, delta 1000 and Maximum 10000 give
                            // offsetFromRealMax -500, so delta shrinks to 500 and the tail stops
                            // at Maximum.
                            var offsetFromRealMax = Maximum - newTail.Value;
                            if (offsetFromRealMax < 0)
                            {
                                mouseMovedValue += offsetFromRealMax;
                            }
                        }
                    }

                }
            }


            // The clamped delta is snapped to the tick grid once, so every resized marker moves by
            // the same tick-aligned amount.
            mouseMovedValue = SnapToTick(mouseMovedValue);


            var isModified = false;

            foreach (var d in __resizingData)
            {
                var item = d.item;
                if (item != null)
                {
                    if (item.UI == null) item.UI = new TimelineMarker.UIData();

                    if (resizingData.mode == ResizingDataObject.ResizingMode.Head)
                    {
                        var startBackUp = item.UI.Start;
                        item.UI.Start = d.originalStart + mouseMovedValue;
                        if (item.UI.Start != startBackUp)
                        {
                            // Moving the head of a point marker gives it an end at its original
                            // start, turning it into a range from the new head to the old
                            // position.
                            if (item.UI.End == null) { item.UI.End = d.originalStart; }
                            isModified = true;
                        }
                    }
                    else
                    {
                        // The current end, or the start for a point marker, is kept to detect
                        // whether this move actually changed anything.
                        var _end = item.UI.End == null ? item.UI.Start : item.UI.End;
                        var originalEnd = d.originalEnd == null ? d.originalStart : d.originalEnd;
                        item.UI.End = originalEnd + mouseMovedValue;

                        if (item.UI.End != _end)
                        {
                            isModified = true;
                        }
                    }

                }
            }

            // The render and MarkerChangedEvent fire on every move that changed a value, not only
            // when the resize ends.
            if (isModified)
            {
                RenderDelay();
                OnMarkerChanged();
            }
        }

        /// <summary>
        /// Waits for the pointer to pass the minimum drag distance through the helper, then turns
        /// the horizontal offset from the start point into a delta for DoZoom, always against the
        /// window and zoom factor recorded at button down.
        /// </summary>
        private void DragZoom(Point mousePos)
        {
            if (this.Data == null) return;

            var data = DraggingZoom;
            if (data == null) return;

            if (data.state == Util.DragZoomHelper.DraggingZoomObject.State.AboutToStart)
            {
                data.StartDraggingWhenExceedMinimumDragDistance(mousePos);
            }
            else
            {

                // Example: 3 points right of the start gives delta 360 and 2 points left gives
                // -240; the int cast truncates, so an offset under 1/120 of a point gives 0.
                var effect = (int)((mousePos.X - data.startMousePos.X) * 120);

                DoZoom(
                    delta: effect,
                    mousePos: mousePos,
                    displayMinimum: data.originalDisplayMin,
                    displayMaximum: data.originalDisplayMax,
                    zoomFactor: data .originalZoomFactor
                    );
            }
        }

        /// <summary>
        /// Pans by shifting the display window opposite to the pointer motion, so the content
        /// follows the pointer.
        /// </summary>
        private void DragView(Point mousePos)
        {
            var data = DraggingView;
            if (data == null) return;

            var percentage = ZoomFactor;
            // ZoomFactor reads as 1 when unset, meaning the whole range is shown and there is
            // nothing to pan, so the move is ignored.
            if (percentage == 1)
            {
                data = null; // false trigger
                return;
            }

            if (data.state == Util.DragViewHelper.DraggingViewObject.State.AboutToStart)
            {
                // Once the pan really starts, the selection change deferred at button down is
                // dropped, so panning from a selected marker keeps the selection.
                if (data.StartDraggingWhenExceedMinimumDragDistance(mousePos))
                {
                    imageRender.PreviewMouseLeftButtonUp -= ItemSelected_WhenPreviewMouseLeftButtonUp;
                }
            }
            else
            {
                MouseCursorState = CursorState.Dragging;


                // Dragging right gives a positive point offset and a negative value effect, which
                // moves the window toward lower values.
                var effect = -1 * GetValueByPointX(mousePos.X - data.startMousePos.X);
                var newValues = data.CalculateNewValuesForMinMax(effect, Minimum, Maximum);
                // When the returned window reaches either end of the full range, the origin is
                // rebased to the current pointer and that window, so later moves are measured from
                // here rather than from the original press.
                if (newValues.min <= Minimum || newValues.max >= Maximum)
                {
                    data.startMousePos = mousePos;
                    data.originalDisplayMax = newValues.max;
                    data.originalDisplayMin = newValues.min;
                }

                // An unchanged minimum means the window did not move, so no render or sync is
                // triggered.
                if (newValues.min == DisplayMinimum) { return; }

                DisplayMinimum = newValues.min;
                DisplayMaximum = newValues.max;

                RenderDelay();
                TriggerRenderSyncWithDelay();
            }
        }

        /// <summary>
        /// !!!!Warning!!!!
        /// 
        /// Do not change DraggingData
        /// </summary>
        private void DragItem(Point mousePos)
        {
            if (!IsEditable) return;

            var data = DraggingData;
            if (data == null) return;

            // The drag starts only after horizontal movement reaches
            // SystemParameters.MinimumHorizontalDragDistance, so a plain click on a selected
            // marker leaves it in place and lets the deferred selection apply at button up.
            if (data.state == DraggingDataObject.State.AboutToStart)
            {
                if (Math.Abs(mousePos.X - data.startMousePos.X) >= SystemParameters.MinimumHorizontalDragDistance)
                {
                    data.state = DraggingDataObject.State.StartDragging;
                    imageRender.PreviewMouseLeftButtonUp -= ItemSelected_WhenPreviewMouseLeftButtonUp;

                    // Tells controls bound to DraggingItemStartForSync that a drag is under way;
                    // while it is set and no cache exists, the next BitmapRender stores the full
                    // frame in cacheBitmapData.
                    DraggingItemStartForSync = true;
                }
            }
            else
            {
                var _draggingItems = data.items;
                if (_draggingItems.IsNullOrEmpty()) return;

                MouseCursorState = CursorState.Dragging;
                // Here the value offset is snapped before clamping, and the clamps then shift it
                // so the whole group stays inside Minimum to Maximum while keeping the markers'
                // relative spacing.
                var mouseMovedValue = SnapToTick(GetValueByPointX(mousePos.X - data.startMousePos.X));


                foreach (var item in _draggingItems)
                {
                    var i = item.item;
                    if (i != null)
                    {
                        if (i.UI == null) i.UI = new TimelineMarker.UIData();

                        // Example: markers starting at 100 and 900, delta -300 and Minimum 0: the
                        // first candidate is -200, so delta becomes -100 and the markers land at 0
                        // and 800.
                        var candidate = item.originalStart + mouseMovedValue;
                        if (candidate < Minimum)
                        {
                            mouseMovedValue += Minimum - candidate;
                        }

                        if (item.originalEnd != null)
                        {
                            // Example: a range 8000 to 9500 with delta 1000 and Maximum 10000
                            // gives candidate end 10500, so delta is cut by 500 and the range ends
                            // at Maximum.
                            var candidateEnd = candidate + (item.originalEnd - item.originalStart);
                            var offsetFromMaximum = Maximum - candidateEnd.Value;
                            if (offsetFromMaximum < 0)
                            {
                                mouseMovedValue += offsetFromMaximum;
                            }

                        }
                        else
                        {
                            // A point marker is clamped on its start alone, since it has no end.
                            if (candidate > Maximum)
                            {
                                mouseMovedValue += Maximum - candidate;
                            }
                        }
                    }
                }


                bool isModified = false;

                foreach (var item in _draggingItems)
                {
                    var i = item.item;
                    if (i != null)
                    {
                        var start_Backup = i.UI.Start;
                        var start_Calculated = item.originalStart + mouseMovedValue;

                        // Only markers whose computed start differs are written, so a move that
                        // the clamps cancel out leaves isModified false and skips the render.
                        if (start_Calculated != start_Backup)
                        {
                            i.UI.Start = start_Calculated;
                            if (item.originalEnd != null)
                            {
                                i.UI.End = start_Calculated + (item.originalEnd - item.originalStart);
                            }
                            isModified = true;
                        }

                    }
                }


                if (isModified)
                {
                    RenderDelay();
                    OnMarkerChanged();
                    // Dragged markers that are not in this control's Data are drawn by another
                    // control, so that control is asked to re-render its selected markers.
                    if (_draggingItems.Any(d => !Data.Contains(d.item)))
                    {
                        TriggerRenderForSelectedItemsSync();
                    }
                }
            }
        }

        /// <summary>
        /// The final item
        /// </summary>
        public class HitItem
        {
            /// <summary>
            /// The marker under the pointer; isResizing and resizingMode tell whether the pixel was
            /// inside its head or tail resize region.
            /// </summary>
            public TimelineMarker item;
            public ResizingDataObject.ResizingMode resizingMode;
            public bool isResizing;
        }

        /// <summary>
        /// Converts the point to device pixels and tests each candidate's pixelArea from the last
        /// render; inside a hit, the tail region is checked before the head region. Selected
        /// markers present in Data are tested first, last to first, then all of Data from last to
        /// first, so selected markers win over unselected overlaps and later entries win over
        /// earlier ones.
        /// </summary>
        private HitItem GetHitItemFromMousePosition(Point pos)
        {
            if (this.Data.IsNullOrEmpty()) { return null; }
            var _pos = PointToPixelCoord(pos);
            int x = _pos.X;
            int y = _pos.Y;

            Func<TimelineMarker, HitItem> func = d =>
            {
                if (d == null) return null;
                if (d.UI == null) return null;
                // Markers skipped or culled in the last render have isRendered false and cannot be
                // hit, even though an older pixelArea may still be stored.
                if (!d.UI.isRendered) return null;
                if (d.IsHidden) return null;

                var hitTarget = d.UI.pixelArea;
                if (hitTarget == null) return null;

                if (hitTarget.IsHit(x, y))
                {
                    var item = new HitItem { item = d };
                    var resizeTarget = d.UI.resizeRegion;
                    if (resizeTarget != null)
                    {
                        // When the head and tail regions overlap, as on a very short marker, the
                        // tail wins.
                        if (resizeTarget.tailRegion.IsHit(x, y))
                        {
                            item.isResizing = true;
                            item.resizingMode = ResizingDataObject.ResizingMode.Tail;
                            return item;
                        }
                        else if (resizeTarget.headRegion.IsHit(x, y))
                        {
                            item.isResizing = true;
                            item.resizingMode = ResizingDataObject.ResizingMode.Head;
                            return item;
                        }
                    }
                    return item;
                }

                return null;
            };

            // Selected items are rendered with highest priority
            if (!dataItemsSelected.IsNullOrEmpty())
            {
                // Pick the last one
                for (var i = dataItemsSelected.Count() - 1; i >= 0; i--)
                {
                    // dataItemsSelected is a snapshot list taken under the Data lock, restricted
                    // to selected markers present in this control's Data.
                    var item = dataItemsSelected.ElementAt(i);
                    var result = func(item);
                    if (result != null) return result;
                }
            }

            // Same reason as Render
            for (int i = this.Data.Count - 1; i >= 0; i--)
            {
                // Indexing from the end mirrors the drawing order used by Render, so the topmost
                // drawn marker is found first.
                var item = this.Data[i];
                var result = func(item);
                if (result != null) return result;
            }

            return null;
        }
        /// <summary>
        /// View logic
        /// 
        /// 
        /// Properties
        /// </summary>

        #region CommandsDP
        public class Commands
        {

        }
        #endregion








        #region Dependency Properties



        /// <summary>
        /// The maximum window position
        /// 
        /// Maximum property DP
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(double), typeof(TimelineMarkerControl),
            new PropertyMetadata(100.0, new PropertyChangedCallback(MaximumPropertyChanged)));

        /// <summary>
        /// Like every dependency property callback in this region, this only forwards to
        /// OnPropertyChanged, so TimelineMarker_PropertyChanged is the single place that reacts;
        /// Minimum and Maximum changes re-render there.
        /// </summary>
        private static void MaximumPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TimelineMarkerControl)element;
            if (e.NewValue != e.OldValue)
            {
                slider.OnPropertyChanged("Maximum");
            }
        }

        /// <summary>
        /// The minimum window position
        /// 
        /// Minimum property DP
        /// </summary>
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(double), typeof(TimelineMarkerControl),
            new PropertyMetadata(0.0, new PropertyChangedCallback(MinimumPropertyChanged)));

        private static void MinimumPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TimelineMarkerControl)element;
            if (e.NewValue != e.OldValue)
            {
                slider.OnPropertyChanged("Minimum");
            }
        }


        /// <summary>
        /// The maximum window position
        /// 
        /// Maximum property DP
        /// </summary>
        public static readonly DependencyProperty DisplayMaximumProperty = DependencyProperty.Register("DisplayMaximum", typeof(double?), typeof(TimelineMarkerControl),
            new PropertyMetadata(null, new PropertyChangedCallback(DisplayMaximumPropertyChanged)));

        private static void DisplayMaximumPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TimelineMarkerControl)element;
            if (e.NewValue != e.OldValue)
            {
                slider.OnPropertyChanged("DisplayMaximum");
            }
        }

        /// <summary>
        /// The minimum window position
        /// 
        /// Minimum property DP
        /// </summary>
        public static readonly DependencyProperty DisplayMinimumProperty = DependencyProperty.Register("DisplayMinimum", typeof(double?), typeof(TimelineMarkerControl),
            new PropertyMetadata(null, new PropertyChangedCallback(DisplayMinimumPropertyChanged)));

        private static void DisplayMinimumPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TimelineMarkerControl)element;
            if (e.NewValue != e.OldValue)
            {
                slider.OnPropertyChanged("DisplayMinimum");
            }
        }

        /// <summary>
        /// The zoom factor
        /// 
        /// ZoomFactor property DP
        /// </summary>
        public static readonly DependencyProperty ZoomFactorProperty = DependencyProperty.Register("ZoomFactor", typeof(double?), typeof(TimelineMarkerControl),
            new PropertyMetadata(null, new PropertyChangedCallback(ZoomFactorPropertyChanged)));

        /// <summary>
        /// ZoomFactor is relayed but is not in the render list of TimelineMarker_PropertyChanged,
        /// which is why DoZoom queues its own RenderDelay.
        /// </summary>
        private static void ZoomFactorPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TimelineMarkerControl)element;
            if (e.NewValue != e.OldValue)
            {
                slider.OnPropertyChanged("ZoomFactor");
            }
        }



        public double? ZoomFactor
        {
            get
            {
                // An unset ZoomFactor reads as 1; DragView treats 1 as nothing to pan, and
                // mouse-wheel zoom starts from 1.
                return (double?)GetValue(ZoomFactorProperty) ?? 1;
            }

            set { SetValue(ZoomFactorProperty, value); }
        }

        public double Maximum
        {
            get { return (double)GetValue(MaximumProperty); }

            set { SetValue(MaximumProperty, value); }
        }

        public double Minimum
        {
            get { return (double)GetValue(MinimumProperty); }

            set { SetValue(MinimumProperty, value); }
        }

        public double? DisplayMaximum
        {
            get
            {
                // A null value falls back to Maximum and is written back, so the first read
                // initializes the display window to the full range; the write raises
                // PropertyChanged and can therefore trigger Render from inside this getter.
                var val = (double?)GetValue(DisplayMaximumProperty);
                if (val == null)
                {
                    val = Maximum;// Maximum should be initialzed on XAML with Maximum = "5400000" 
                    DisplayMaximum = val;
                }
                return val;
            }

            set { SetValue(DisplayMaximumProperty, value); }
        }
        public double? DisplayMinimum
        {
            get
            {
                // Same initialization as DisplayMaximum, with Minimum as the starting lower edge
                // of the display window.
                var val = (double?)GetValue(DisplayMinimumProperty);
                if (val == null)
                {
                    val = Minimum;
                    DisplayMinimum = val;
                }
                return val;
            }

            set { SetValue(DisplayMinimumProperty, value); }
        }

        /// <summary>
        /// Cursor state Property for the control.
        /// </summary>
        public static readonly DependencyProperty MouseCursorStateProperty = DependencyProperty.Register("MouseCursorState", typeof(CursorState), typeof(TimelineMarkerControl),
            new PropertyMetadata(CursorState.Default, new PropertyChangedCallback(MouseCursorStatePropertyChanged)));

        /// <summary>
        /// Cursor changes travel through PropertyChanged, where the handler maps Dragging and
        /// Resizing to Mouse.OverrideCursor.
        /// </summary>
        private static void MouseCursorStatePropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TimelineMarkerControl)element;
            if (e.NewValue != e.OldValue)
            {
                slider.OnPropertyChanged("MouseCursorState");
            }
        }

        /// <summary>
        /// Gets or sets the cursor state for the control.
        /// </summary>
        public CursorState MouseCursorState
        {
            get { return (CursorState)GetValue(MouseCursorStateProperty); }

            set { SetValue(MouseCursorStateProperty, value); }
        }


        /// <summary>
        /// Tick frequency Property for the control.
        /// </summary>
        public static readonly DependencyProperty TickFrequencyProperty = DependencyProperty.Register("TickFrequency", typeof(double), typeof(TimelineMarkerControl),
            new PropertyMetadata(1.0, new PropertyChangedCallback(TickFrequencyPropertyChanged)));

        private static void TickFrequencyPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TimelineMarkerControl)element;
            if (e.NewValue != e.OldValue)
            {
                slider.OnPropertyChanged("TickFrequency");
            }
        }

        /// <summary>
        /// Gets or sets tick frequency for the control. 
        /// SHOULD BE boosted into min
        /// </summary>
        public double TickFrequency
        {
            // Grid step used by SnapToTick for pasted, added, dragged and resized values.
            get { return (double)GetValue(TickFrequencyProperty); }

            set { SetValue(TickFrequencyProperty, value); }
        }


        /// <summary>
        /// data for primary bar render Property for the control.
        /// </summary>
        public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(ObservableCollection<TimelineMarker>), typeof(TimelineMarkerControl),
            new PropertyMetadata(null, new PropertyChangedCallback(DataPropertyChanged)));

        private static void DataPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            // The old collection is detached before the change is relayed, so the handler attaches
            // to the new collection only and the old one stops driving renders.
            var slider = (TimelineMarkerControl)element;
            if (e.NewValue != e.OldValue)
            {
                var oldCollection = e.OldValue as ObservableCollection<TimelineMarker>;
                if (oldCollection != null)
                {
                    slider.DeattachCollectionChangedHandler(oldCollection);
                }
                slider.OnPropertyChanged("Data");
            }
        }


        /// <summary>
        /// Gets or sets data for primary bar render for the control.
        /// </summary>
        public ObservableCollection<TimelineMarker> Data
        {
            get { return (ObservableCollection<TimelineMarker>)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }


        /// <summary>
        /// ReRender Property for the control.
        /// </summary>
        public static readonly DependencyProperty ReRenderProperty = DependencyProperty.Register("ReRender", typeof(object), typeof(TimelineMarkerControl),
            new PropertyMetadata(false, new PropertyChangedCallback(ReRenderPropertyChanged)));

        /// <summary>
        /// No equality check here: WPF calls this callback only when the value differs, so toggling
        /// a value or assigning a new object forces a render, while reassigning the same value does
        /// nothing.
        /// </summary>
        private static void ReRenderPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TimelineMarkerControl)element;
            slider.OnPropertyChanged("ReRender");
        }


        /// <summary>
        /// Gets or sets ReRender for the control.
        /// This will make the control rerender without any modification.
        /// </summary>
        public object ReRender
        {
            get { return GetValue(ReRenderProperty); }
            set { SetValue(ReRenderProperty, value); }
        }

        /// <summary>
        /// Render asynchronously.
        /// Used only when main theme color brush is Fully-Opaque.
        /// </summary>
        public static readonly DependencyProperty RenderAsyncProperty = DependencyProperty.Register("RenderAsync", typeof(bool), typeof(TimelineMarkerControl),
            new PropertyMetadata(false, new PropertyChangedCallback(RenderAsyncPropertyChanged)));

        private static void RenderAsyncPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TimelineMarkerControl)element;
            if (e.NewValue != e.OldValue)
            {
                slider.OnPropertyChanged("RenderAsync");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the render should be asynchronously.
        /// Used only when the main theme color brush is Fully-Opaque.
        /// </summary>
        public bool RenderAsync
        {
            // When true, Render draws on a BackgroundWorker and applies the result through the
            // dispatcher; when false it draws on the UI thread.
            get { return (bool)GetValue(RenderAsyncProperty); }

            set { SetValue(RenderAsyncProperty, value); }
        }

        /// <summary>
        /// Dependency property for render for synchronization.
        /// </summary>
        public static readonly DependencyProperty RenderForSyncProperty = DependencyProperty.Register("RenderForSync", typeof(Util.SyncTrigger), typeof(TimelineMarkerControl),
            new PropertyMetadata(null, new PropertyChangedCallback(RenderForSyncPropertyChanged)));

        /// <summary>
        /// Sync callbacks relay without comparing values; a new trigger object is always a change,
        /// so each broadcast reaches TimelineMarker_PropertyChanged once.
        /// </summary>
        private static void RenderForSyncPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TimelineMarkerControl)element;
            slider.OnPropertyChanged("RenderForSync");
        }

        /// <summary>
        /// Gets or sets RenderForSync for the control.
        /// </summary>
        public Util.SyncTrigger RenderForSync
        {
            get { return (Util.SyncTrigger)GetValue(RenderForSyncProperty); }
            set { SetValue(RenderForSyncProperty, value); }
        }
        /// <summary>
        /// Dependency property for render for synchronization of selected items.
        /// </summary>
        public static readonly DependencyProperty RenderForSelectedItemsForSyncProperty = DependencyProperty.Register(
            "RenderForSelectedItemsForSync",
            typeof(Util.SyncTrigger),
            typeof(TimelineMarkerControl),
            new PropertyMetadata(null, new PropertyChangedCallback(RenderForSelectedItemsForSyncPropertyChanged)));
        private static void RenderForSelectedItemsForSyncPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TimelineMarkerControl)element;
            slider.OnPropertyChanged("RenderForSelectedItemsForSync");
        }
        /// <summary>
        /// Gets or sets the RenderForSelectedItemsForSync property for the control.
        /// </summary>
        public Util.SyncTrigger RenderForSelectedItemsForSync
        {
            get { return (Util.SyncTrigger)GetValue(RenderForSelectedItemsForSyncProperty); }
            set { SetValue(RenderForSelectedItemsForSyncProperty, value); }
        }
        /// <summary>
        /// Dependency property for render for synchronization with delay.
        /// </summary>
        public static readonly DependencyProperty RenderForSyncWithDelayProperty = DependencyProperty.Register("RenderForSyncWithDelay", typeof(Util.SyncTrigger), typeof(TimelineMarkerControl),
            new PropertyMetadata(null, new PropertyChangedCallback(RenderForSyncWithDelayPropertyChanged)));

        private static void RenderForSyncWithDelayPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TimelineMarkerControl)element;
            slider.OnPropertyChanged("RenderForSyncWithDelay");
        }

        /// <summary>
        /// Gets or sets RenderForSync with delay for the control.
        /// </summary>
        public Util.SyncTrigger RenderForSyncWithDelay
        {
            get { return (Util.SyncTrigger)GetValue(RenderForSyncWithDelayProperty); }
            set { SetValue(RenderForSyncWithDelayProperty, value); }
        }

        /// <summary>
        /// Dependency property for hiding the tooltip during synchronization.
        /// </summary>
        public static readonly DependencyProperty TooltipHideForSyncProperty = DependencyProperty.Register("TooltipHideForSync", typeof(Util.SyncTrigger), typeof(TimelineMarkerControl),
            new PropertyMetadata(null, new PropertyChangedCallback(TooltipHideForSyncPropertyChanged)));

        private static void TooltipHideForSyncPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TimelineMarkerControl)element;
            slider.OnPropertyChanged("TooltipHideForSync");
        }

        /// <summary>
        /// Gets or sets the tooltip hide for sync for the control.
        /// </summary>
        public Util.SyncTrigger TooltipHideForSync
        {
            get { return (Util.SyncTrigger)GetValue(TooltipHideForSyncProperty); }
            set { SetValue(TooltipHideForSyncProperty, value); }
        }

        /// <summary>
        /// Dependency property for clipboard action during synchronization.
        /// </summary>
        public static readonly DependencyProperty ClipboardActionForSyncProperty = DependencyProperty.Register(
            "ClipboardActionForSync",
            typeof(ClipboardActionSyncTrigger),
            typeof(TimelineMarkerControl),
            new PropertyMetadata(null, new PropertyChangedCallback(ClipboardActionForSyncPropertyChanged)));

        private static void ClipboardActionForSyncPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TimelineMarkerControl)element;
            slider.OnPropertyChanged("ClipboardActionForSync");
        }

        /// <summary>
        /// Gets or sets the clipboard action for sync for the control.
        /// </summary>
        public ClipboardActionSyncTrigger ClipboardActionForSync
        {
            get { return (ClipboardActionSyncTrigger)GetValue(ClipboardActionForSyncProperty); }
            set { SetValue(ClipboardActionForSyncProperty, value); }
        }


        public static readonly DependencyProperty DeleteMarkerForSyncProperty = DependencyProperty.Register(
            "DeleteMarkerForSync",
            typeof(DeleteMarkerSyncTrigger),
            typeof(TimelineMarkerControl),
            new PropertyMetadata(null, new PropertyChangedCallback(DeleteMarkerForSyncPropertyChanged)));

        private static void DeleteMarkerForSyncPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TimelineMarkerControl)element;
            slider.OnPropertyChanged("DeleteMarkerForSync");
        }

        /// <summary>
        /// Gets or sets the delete marker for sync for the control.
        /// </summary>
        public DeleteMarkerSyncTrigger DeleteMarkerForSync
        {
            get { return (DeleteMarkerSyncTrigger)GetValue(DeleteMarkerForSyncProperty); }
            set { SetValue(DeleteMarkerForSyncProperty, value); }
        }




        /// <summary>
        /// Dependency property that represents data items selected in the control.
        /// </summary>
        public static readonly DependencyProperty DataItemsSelectedProperty = DependencyProperty.Register("DataItemsSelected", typeof(IEnumerable<TimelineMarker>), typeof(TimelineMarkerControl),
            new PropertyMetadata(null, new PropertyChangedCallback(DataItemsSelectedPropertyChanged)));

        private static void DataItemsSelectedPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TimelineMarkerControl)element;
            if (e.NewValue != e.OldValue)
            {
                slider.OnPropertyChanged("DataItemsSelected");
            }
        }
        /// <summary>
        /// Gets or sets the data items selected in the control.
        /// How to handle ConcurrentModificationException
        /// since collection could be modified by various UI
        /// </summary>
        public IEnumerable<TimelineMarker> DataItemsSelected
        {
            // To change the selection a new sequence must be assigned; mutating the current one
            // raises nothing. Assigned values may be lazy LINQ sequences, which are enumerated
            // again each time they are read.
            get { return (IEnumerable<TimelineMarker>)GetValue(DataItemsSelectedProperty); }
            set { SetValue(DataItemsSelectedProperty, value); }
        }

        /// <summary>
        /// Selection restricted to markers present in Data, built under the collection lock as a
        /// list, so hit testing iterates a stable snapshot even if the selection or Data changes
        /// meanwhile.
        /// </summary>
        private IEnumerable<TimelineMarker> dataItemsSelected
        {
            get
            {
                if (DataItemsSelected == null) { return null; }

                List<TimelineMarker> rs = null;

                Action<ObservableCollection<TimelineMarker>> action = (data) =>
                 {
                     // prevent system wide access to DataItemsSelected dependency property
                     // caused by secondary thread managed by LINQ and TPL
                     rs = DataItemsSelected.Where(d => data.Contains(d)).ToList();
                 };
                DoActionWithLockIfAvailable(Data, action);

                return rs;
            }
        }


        /// <summary>
        /// Dependency property that represents whether the item is starting to be dragged for synchronization.
        /// </summary>
        public static readonly DependencyProperty DraggingItemStartForSyncProperty = DependencyProperty.Register("DraggingItemStartForSync", typeof(bool), typeof(TimelineMarkerControl),
            new PropertyMetadata(false, new PropertyChangedCallback(DraggingItemStartForSyncPropertyChanged)));

        private static void DraggingItemStartForSyncPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TimelineMarkerControl)element;
            if (e.NewValue != e.OldValue)
            {
                slider.OnPropertyChanged("DraggingItemStartForSync");
            }
        }
        /// <summary>
        /// Gets or sets whether the item is starting to be dragged for synchronization in the control.
        /// </summary>
        public bool DraggingItemStartForSync
        {
            // Shared drag flag: set by DragItem once a drag passes the threshold and reset when
            // DraggingData ends; while set, BitmapRender caches a full frame once.
            get { return (bool)GetValue(DraggingItemStartForSyncProperty); }

            set { SetValue(DraggingItemStartForSyncProperty, value); }
        }


        /// <summary>
        /// Context menu
        /// </summary>
        public static readonly DependencyProperty MarkerContextMenuProperty = DependencyProperty.Register("MarkerContextMenu", typeof(ContextMenu), typeof(TimelineMarkerControl),
            new PropertyMetadata(null, new PropertyChangedCallback(MarkerContextMenuPropertyChanged)));

        private static void MarkerContextMenuPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TimelineMarkerControl)element;
            slider.OnPropertyChanged("MarkerContextMenu");
        }

        /// <summary>
        /// Gets or sets marker context menu for the control.
        /// </summary>
        public ContextMenu MarkerContextMenu
        {
            get { return (ContextMenu)GetValue(MarkerContextMenuProperty); }
            set { SetValue(MarkerContextMenuProperty, value); }
        }


        /// <summary>
        /// Dependency property for the general context menu.
        /// </summary>
        public static readonly DependencyProperty GeneralContextMenuProperty = DependencyProperty.Register("GeneralContextMenu", typeof(ContextMenu), typeof(TimelineMarkerControl),
            new PropertyMetadata(null, new PropertyChangedCallback(GeneralContextMenuPropertyChanged)));

        private static void GeneralContextMenuPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TimelineMarkerControl)element;
            slider.OnPropertyChanged("GeneralContextMenu");
        }

        /// <summary>
        /// Gets or sets the general context menu for the control.
        /// </summary>
        public ContextMenu GeneralContextMenu
        {
            get { return (ContextMenu)GetValue(GeneralContextMenuProperty); }
            set { SetValue(GeneralContextMenuProperty, value); }
        }


        /// <summary>
        /// Dependency property for editable support.
        /// Must set false to control only support AddNewMarker() action.
        /// </summary>
        public static readonly DependencyProperty IsEditableProperty = DependencyProperty.Register("IsEditable", typeof(bool), typeof(TimelineMarkerControl),
            new PropertyMetadata(false, new PropertyChangedCallback(IsEditablePropertyChanged)));

        private static void IsEditablePropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TimelineMarkerControl)element;
            slider.OnPropertyChanged("IsEditable");
        }

        /// <summary>
        /// Gets or sets a value indicating whether the content is editable.
        /// </summary>
        public bool IsEditable
        {
            // Gates the context menu, resizing, item dragging, the resize cursor and the Ctrl
            // partial-selection logic; selection, hover, panning, zooming and double-click seeking
            // work regardless.
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }




        /// <summary>
        /// Dependency property for enabling the popup for multiple hits.
        /// </summary>
        public static readonly DependencyProperty EnableMultipleHitPopupProperty = DependencyProperty.Register("EnableMultipleHitPopup", typeof(bool),
            typeof(TimelineMarkerControl),
            new PropertyMetadata(false, new PropertyChangedCallback(EnableMultipleHitPopupPropertyChanged)));


        private static void EnableMultipleHitPopupPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TimelineMarkerControl)element;
            slider.OnPropertyChanged(nameof(EnableMultipleHitPopup));
        }


        /// <summary>
        /// Gets or sets whether the popup for multiple hits is enabled.
        /// </summary>
        public bool EnableMultipleHitPopup
        {
            // ShowMultipleHitPopup returns immediately while this is false.
            get => (bool)GetValue(EnableMultipleHitPopupProperty);
            set => SetValue(EnableMultipleHitPopupProperty, value);
        }
        /// <summary>
        /// Dependency property for clipboard.
        /// </summary>
        public static readonly DependencyProperty ClipboardProperty = DependencyProperty.Register("Clipboard", typeof(ClipboardData), typeof(TimelineMarkerControl),
            new PropertyMetadata(null, new PropertyChangedCallback(ClipboardPropertyChanged)));

        private static void ClipboardPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TimelineMarkerControl)element;
            slider.OnPropertyChanged("Clipboard");
        }

        /// <summary>
        /// Gets or sets the clipboard data for the control.
        /// </summary>
        public ClipboardData Clipboard
        {
            // Cleared after a local CUT paste and when all of its markers are removed from Data;
            // Paste is enabled only while it is non-null.
            get { return (ClipboardData)GetValue(ClipboardProperty); }
            set { SetValue(ClipboardProperty, value); }
        }



        /// <summary>
        /// Dependency property for the marker renderer.
        /// Used for special timeline marker appearance
        /// </summary>
        public static readonly DependencyProperty MarkerRendererProperty = DependencyProperty.Register("MarkerRenderer", typeof(TimelineMarkerRenderer), typeof(TimelineMarkerControl),
            new PropertyMetadata(null, new PropertyChangedCallback(MarkerRendererPropertyChanged)));

        private static void MarkerRendererPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TimelineMarkerControl)element;
            if (e.NewValue != e.OldValue)
            {
                slider.OnPropertyChanged("MarkerRenderer");
            }
        }

        /// <summary>
        /// Gets or sets the marker renderer for the control. 
        /// </summary>
        public TimelineMarkerRenderer MarkerRenderer
        {
            // Supplies layout, timeline and marker drawing to BitmapRender;
            // TimelineMarker_PropertyChanged copies it into _markerRenderer when it changes.
            get { return (TimelineMarkerRenderer)GetValue(MarkerRendererProperty); }
            set { SetValue(MarkerRendererProperty, value); }
        }

        /// <summary>
        /// Dependency property for a double click callback function.
        /// </summary>
        public static readonly DependencyProperty DblClickCallbackProperty = DependencyProperty.Register("DblClickCallback", typeof(DblClickCallbackFunc), typeof(TimelineMarkerControl),
            new PropertyMetadata(null, new PropertyChangedCallback(DblClickCallbackPropertyChanged)));

        private static void DblClickCallbackPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
        {
            var slider = (TimelineMarkerControl)element;
            if (e.NewValue != e.OldValue)
            {
                slider.OnPropertyChanged(nameof(DblClickCallback));
            }
        }

        /// <summary>
        /// Receives the position produced by Util.GetPlayPosition from the double-clicked value.
        /// </summary>
        public delegate void DblClickCallbackFunc(long position);

        /// <summary>
        /// Gets or sets the double click callback function for the control.
        /// </summary>
        public DblClickCallbackFunc DblClickCallback
        {
            get => (DblClickCallbackFunc)GetValue(DblClickCallbackProperty);
            set => SetValue(DblClickCallbackProperty, value);
        }


        #endregion

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// The handler is copied to a local first so an unsubscribe between the null check and the
        /// call cannot leave a null delegate.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public event EventHandler<EventArgs> MarkerChangedEvent;
        /// <summary>
        /// Raised after paste, add and delete, and on every drag or resize move that changed a
        /// value.
        /// </summary>
        public void OnMarkerChanged()
        {
            var handler = MarkerChangedEvent;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }
        #endregion


        /*
         * Coordinate system
         */

        public struct PixelCoord { public int X; public int Y; }

        /// <summary>
        /// Util
        /// </summary>
        public double imageRenderViewportWidth
        {
            // Width available for the value axis in points: the image's actual width minus the
            // left and right layout margins recorded by the last render.
            get { return imageRender.ActualWidth - (imageRenderMarginWidth); }
        }

        /// <summary>
        /// Set by SetBitmapToImageRender from the renderer's layout margins; zero until the first
        /// bitmap is applied.
        /// </summary>
        private double imageRenderMarginWidth;


        public TimelineMarker DataItemOnMouseOver
        {
            get { return _dataItemOnMouseOver; }
            set
            {
                // The equality check keeps mouse moves over the same marker from re-rendering;
                // only a change of hovered marker raises PropertyChanged and renders.
                if (object.Equals(_dataItemOnMouseOver, value))
                {
                    return;
                }

                _dataItemOnMouseOver = value;
                OnPropertyChanged("DataItemOnMouseOver");
            }
        }
        /// <summary>
        /// Snapshot of everything BitmapRender needs, read on the UI thread before the worker
        /// starts, because dependency properties can only be read on the thread that owns the
        /// control.
        /// </summary>
        private class BW_Render_Params
        {
            public double width;
            public double displayMax;
            public double displayMin;
            public double max;
            public double min;
            public bool ctrlKeyPressed;
            public ObservableCollection<TimelineMarker> data;
            public IEnumerable<TimelineMarker> dataItemsSelected;
            public bool draggingItemStartForSync;
        }
        /// <summary>
        /// Multiple Hit
        /// </summary>
        public class MultipleHitMarkersPopupData : INotifyPropertyChanged
        {
            private TimelineMarker _currentMarker;
            private IEnumerable<TimelineMarker> _markers;

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Bound through the popup's DataContext; each setter raises PropertyChanged only on a
            /// real change.
            /// </summary>
            public TimelineMarker currentMarker
            {
                get => _currentMarker;
                set
                {
                    if (Equals(_currentMarker, value)) return;
                    _currentMarker = value;
                    OnPropertyChanged(nameof(currentMarker));
                }
            }

            public IEnumerable<TimelineMarker> markers
            {
                get => _markers;
                set
                {
                    if (Equals(_markers, value)) return;
                    _markers = value;
                    OnPropertyChanged(nameof(markers));
                }
            }

            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        /// <summary>
        /// True while the pointer is over the popup; ShowMultipleHitPopup then does not schedule a
        /// hide when no marker is hovered on the timeline.
        /// </summary>
        public bool MultipleHitPopup_MouseEnter
        {
            get { return _multipleHitPopupMouseEnter; }
            set
            {
                if (_multipleHitPopupMouseEnter == value) return;
                _multipleHitPopupMouseEnter = value;
                OnPropertyChanged(nameof(MultipleHitPopup_MouseEnter));
            }
        }

        /// <summary>
        /// Compared by reference, so assigning the same object twice raises nothing;
        /// TimelineMarker_PropertyChanged reacts to the transition to null.
        /// </summary>
        public DraggingDataObject DraggingData
        {
            get { return _draggingData; }
            set
            {
                if (object.Equals(_draggingData, value))
                {
                    return;
                }

                _draggingData = value;
                OnPropertyChanged("DraggingData");
            }
        }
        public Util.DragViewHelper.DraggingViewObject DraggingView
        {
            get { return _draggingView; }
            set
            {
                if (object.Equals(_draggingView, value))
                {
                    return;
                }

                _draggingView = value;
                OnPropertyChanged("DraggingView");
            }
        }
        public Util.DragZoomHelper.DraggingZoomObject DraggingZoom
        {
            get { return _draggingZoom; }
            set
            {
                if (object.Equals(_draggingZoom, value))
                {
                    return;
                }

                _draggingZoom = value;
                OnPropertyChanged("DraggingZoom");
            }
        }
        public ResizingDataObject ResizingData
        {
            get { return _resizingData; }
            set
            {
                if (object.Equals(_resizingData, value))
                {
                    return;
                }

                _resizingData = value;
                OnPropertyChanged("ResizingData");
            }
        }


        /*
         * Partial selection
         */
        private IEnumerable<TimelineMarker> DataItemsToBeSelectedWhenMouseLeftButtonUp
        {
            get { return _dataItemsToBeSelectedWhenMouseLeftButtonUp; }
            set
            {
                if (object.Equals(_dataItemsToBeSelectedWhenMouseLeftButtonUp, value))
                {
                    return;
                }

                _dataItemsToBeSelectedWhenMouseLeftButtonUp = value;
                OnPropertyChanged(nameof(DataItemsToBeSelectedWhenMouseLeftButtonUp));
            }
        }


        /// <summary>
        /// Cancels a pending delayed show, stops the hide timer and closes the popup at once.
        /// </summary>
        public void HideMultipleHitPopup()
        {
            showMultipleHitPopupDelayCts?.Cancel();
            this.timer_Hide_PU_multipleHit.Stop();
            PU_multipleHit.IsOpen = false;
        }

        /// <summary>
        /// Cancels a pending show and restarts the 500 ms hide timer, giving the pointer time to
        /// reach the popup before it closes.
        /// </summary>
        public void HideMultipleHitPopupWithDelay()
        {
            showMultipleHitPopupDelayCts?.Cancel();
            this.timer_Hide_PU_multipleHit.Stop();
            this.timer_Hide_PU_multipleHit.Start();
        }

        /// <summary>
        /// Hidden markers are neither drawn nor hittable, so they are removed from the selection;
        /// the new list re-renders through the selection change.
        /// </summary>
        private void RemoveSelectedItemIfHidden()
        {
            if (DataItemsSelected.IsNullOrEmpty()) return;
            DataItemsSelected = DataItemsSelected.Where(item => !item.IsHidden).ToList();
        }

        /// <summary>
        /// The X value is not mouse position
        /// It is a view-relative position
        /// </summary>
        private double GetValueByPointXRelativeToElement(double X)
        {
           // Half of the combined margin width is subtracted before mapping the point to a value
           // across the viewport width.
           return Util.GetValueByPointXRelativeToElement(X - imageRenderMarginWidth / 2, DisplayMaximum.Value, DisplayMinimum.Value, imageRenderViewportWidth);
        }

        /// <summary>
        /// Utils function to get value from X axis in viewport coordinate
        /// </summary>
        private double GetValueByPointX(double X)
        {
            // Converts a point distance, not a position, into a value distance within the current
            // display window; drag and resize use it for offsets from the press point.
            return Util.GetValueByPointX(X, DisplayMaximum.Value, DisplayMinimum.Value, imageRenderViewportWidth);
        }

        /// <summary>
        /// Quite a headache to design
        /// Maybe this should be in TimelineMarkerRenderer class
        /// </summary>

        public TimelineMarkerRenderer markerRenderer
        {
            get
            {
                // Lazily creates the default renderer on first access, so BitmapRender and the
                // constructor always have a renderer.
                if (_markerRenderer == null)
                {
                    _markerRenderer = new DefaultTimelineMarkerRenderer(this);
                }

                return _markerRenderer;
            }
            set
            {
                if (object.Equals(_markerRenderer, value)) return;

                _markerRenderer = value;
                OnPropertyChanged(nameof(markerRenderer));
            }
        }


        /// <summary>
        /// Uses pointTransform from Loaded; at 144 DPI a 300 pixel value maps to 200 points.
        /// </summary>
        public double PixelValueToPointValue(int value)
        {
            var point = PixelCoordToPoint(new Point { X = value, Y = 0 });
            return point.X;
        }
        public Point PixelCoordToPoint(Point pixelCoord)
        {
            // Transform the specified Pixel value to a Point in WPF
            Point pointCoord = pointTransform.Transform(pixelCoord);

            return pointCoord;
        }
        public int PointValueToPixelValue(double value)
        {
            return PointToPixelCoord(new Point { X = value, Y = 0 }).X;
        }
        /// <summary>
        /// Coordinates are clamped to the int range before the cast so very large values cannot
        /// overflow it; the cast truncates, so point 10.9 at scale 1.5 becomes pixel 16.35 and then
        /// 16.
        /// </summary>
        private PixelCoord PointToPixelCoord(Point point)
        {
            var transformer = pixelTransform;

            // Transform the specified WPF point to an absolute pixel value
            Point pixelCoord = transformer.Transform(point);

            // Transform the specified WPF point to an absolute pixel value (System.Windows.Point always represents device
            // independent pixels, so we must transform the specified coordinates to actual pixels)            
            int x = (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, pixelCoord.X));
            int y = (int)Math.Max(int.MinValue, Math.Min(int.MaxValue, pixelCoord.Y));

            return new PixelCoord { X = x, Y = y };
        }

        /// <summary>
        /// Full pixel copy of a frame taken once a drag is under way; while set, BitmapRender
        /// copies it into the new bitmap and skips clearing and drawing markers. Cleared when
        /// DraggingData ends or DraggingItemStartForSync drops.
        /// </summary>
        public BitmapCopyPixelsResult cacheBitmapData;

        /// <summary>
        /// Sizes the image in points from the bitmap's pixel size so one bitmap pixel maps to one
        /// device pixel, records the layout margins used by the value conversions, and matches the
        /// container height to the image.
        /// </summary>
        private void SetBitmapToImageRender(RenderBitmapData bmpData)
        {

            /*
             * 
             * WPF will do rendering exceptionally slower after each render operation become longer than 2s...??
             * 
             * Serious performance bug
             * 
             * global rendering is slower than WriteableBitmap
             * 
             */
            var bmp = bmpData.bmp;

            imageRender.Width = PixelValueToPointValue(bmp.PixelWidth);
            imageRender.Height = PixelValueToPointValue(bmp.PixelHeight);

            imageRender.Source = bmp;

            var layout = bmpData.bmpLayout;

            TimelineMarkerRenderer.Margin margin = layout.margin;

            imageRenderMarginWidth = PixelValueToPointValue(margin.left) + PixelValueToPointValue(margin.right);

            canvasContainer.Height = imageRender.Height;
        }


        /// <summary>
        /// Returns without drawing while the control is invisible or has no width; otherwise draws
        /// synchronously, or cancels any running worker and starts a new one with a snapshot of the
        /// inputs.
        /// </summary>
        private void Render()
        {
            if (!IsVisible) return;

            var width = this.ActualWidth;
            if (width <= 0) return;

            var ctrlKeyPressed = Keyboard.Modifiers == ModifierKeys.Control;

            if (!RenderAsync)
            {
                RenderBitmapData bmpData = BitmapRender(
                    width,
                    DisplayMaximum.Value,
                    DisplayMinimum.Value,
                    Maximum,
                    Minimum,
                    Data,
                    DataItemsSelected,
                    DraggingItemStartForSync,
                    ctrlKeyPressed);
                SetBitmapToImageRender(bmpData);
            }
            else
            {
                if (bw_Render != null)
                {
                    // CancelAsync only requests cancellation; the old worker checks
                    // CancellationPending at several points, and its posted result checks it again
                    // before being applied, so a superseded render is dropped at its next check.
                    bw_Render.CancelAsync();
                }
                // A new worker per render; there is no RunWorkerCompleted handler because the
                // result is posted to the dispatcher from inside DoWork.
                bw_Render = new BackgroundWorker();
                bw_Render.WorkerSupportsCancellation = true;

                bw_Render.DoWork += Bw_Render_DoWork;

                bw_Render.RunWorkerAsync(new BW_Render_Params
                {
                    width = width,
                    displayMax = DisplayMaximum.Value,
                    displayMin = DisplayMinimum.Value,
                    max = Maximum,
                    min = Minimum,
                    ctrlKeyPressed = ctrlKeyPressed,
                    data = this.Data,
                    dataItemsSelected = DataItemsSelected,
                    draggingItemStartForSync = DraggingItemStartForSync
                });
            }
        }


        /// <summary>
        /// Runs on the UI thread and rebuilds a WriteableBitmap from the byte copy made on the
        /// worker, checking the worker's CancellationPending between steps so a render superseded
        /// meanwhile is not shown.
        /// </summary>
        private void SetBitmapFromBackgroundWorkerRenderResult(Bw_Render_Result render_rs, BackgroundWorker bw)
        {
            var copyResult = render_rs.bitmapPixelData;
            if (bw.CancellationPending)
            {
                return;
            }

            var bmp = BitmapFactory.New(copyResult.width, copyResult.height);

            if (bw.CancellationPending)
            {
                return;
            }

            copyResult.CopyToWriteableBitmap(bmp);

            if (bw.CancellationPending)
            {
                return;
            }

            var bmpData = new RenderBitmapData()
            {
                bmp = bmp,
                bmpLayout = render_rs.bmpLayout
            };


            SetBitmapToImageRender(bmpData);
        }


        /// <summary>
        /// Runs on the worker thread and only uses the parameter snapshot and BitmapRender; after
        /// drawing, it copies all pixels into a byte array and posts that copy back to the UI
        /// thread.
        /// </summary>
        private void Bw_Render_DoWork(object sender, DoWorkEventArgs e)
        {
            var bw = sender as BackgroundWorker;

            var param = e.Argument as BW_Render_Params;
            if (param == null)
            {
                return;
            }

            double width = param.width;

            if (bw.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            /* Render */
            var bmpData = BitmapRender(
                width,
                param.displayMax,
                param.displayMin,
                param.max,
                param.min,
                param.data,
                param.dataItemsSelected,
                param.draggingItemStartForSync,
                param.ctrlKeyPressed,
                bw
                );

            if (bw.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            BitmapCopyPixelsResult bitmapPixelData = BitmapCopyAllPixels(bmpData.bmp);

            if (bw.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            Bw_Render_Result rs = new Bw_Render_Result
            {
                bitmapPixelData = bitmapPixelData,
                bmpLayout = bmpData.bmpLayout
            };
            e.Result = rs;

            // The result is posted at Render priority with the worker object attached, so the
            // UI-side step can still notice a cancellation requested after this point.
            this.Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.Render, new Action(() =>
                SetBitmapFromBackgroundWorkerRenderResult(
                    rs,
                    bw
                )
            ));
        }

        private class Bw_Render_Result
        {
            public BitmapCopyPixelsResult bitmapPixelData;
            public TimelineMarkerRenderer.EntireBitmapLayout bmpLayout;
        }

        private BitmapCopyPixelsResult BitmapCopyAllPixels(WriteableBitmap bmp)
        {
            int width = bmp.PixelWidth;
            int height = bmp.PixelHeight;
            // For a 32 bit format (32 + 7) / 8 gives 4 bytes per pixel, so an 800 pixel row has
            // stride 3200 and a 40 row bitmap needs 128000 bytes.
            int stride = width * ((bmp.Format.BitsPerPixel + 7) / 8);
            byte[] pixel = new byte[height * stride];

            bmp.CopyPixels((System.Array)pixel, stride, 0);


            BitmapCopyPixelsResult copyResult = new BitmapCopyPixelsResult
            {
                width = width,
                height = height,
                stride = stride,
                pixel = pixel
            };


            return copyResult;
        }


        public class BitmapCopyPixelsResult
        {
            public int width;
            public int height;
            public int stride;
            public byte[] pixel;

            public void CopyToWriteableBitmap(WriteableBitmap bmp)
            {
                // The target bitmap must be at least width by height pixels in the same pixel
                // format as the stored bytes; this serves both cached frames and worker results.
                bmp.WritePixels(new System.Windows.Int32Rect(0, 0, width, height), pixel, stride, 0);
            }
        }

        private double SnapToTick(double value)
        {
            // Delegates to Util.SnapToTick with the full Minimum and Maximum range and
            // TickFrequency.
            return Util.SnapToTick(value, Minimum, Maximum, TickFrequency);
        }

        /// <summary>
        /// Maps a pixel x proportionally across a reference width; with no reference, the current
        /// viewport width in device pixels is used. Example: x 250 over 500 pixels with min 0, max
        /// 1000 and Minimum 0 gives 500.
        /// </summary>
        private double GetValueFromXPos(int x, double min, double max, int? referenceWidth = null)
        {
            if (referenceWidth == null)
            {
                var viewport = PointToPixelCoord(new Point { X = imageRenderViewportWidth, Y = 0 });
                referenceWidth = viewport.X;
            }
            var width = max - min;
            return ((double)x / referenceWidth.Value) * width + Minimum;
        }


        private static int GetXPosFromValue(double value, int referenceWidth, double min, double max)
        {
            // A zero-width range returns 0 instead of dividing by zero; otherwise value 250 in 0
            // to 1000 over 800 pixels gives 200.
            var width = max - min;
            if (width == 0) return 0;
            return (int)((value - min) / width * referenceWidth);
        }

        private static double GetEachPosWidth(int referenceWidth, double min, double max)
        {
            // Pixels per value unit: 800 pixels over 0 to 4000 gives 0.2; an empty range gives 0,
            // which places every marker at the left margin.
            var width = max - min;
            if (width == 0) return 0;
            return 1.0 / width * referenceWidth;
        }


        private class RenderBitmapData
        {
            public WriteableBitmap bmp;
            public TimelineMarkerRenderer.EntireBitmapLayout bmpLayout;
        }
        /// <summary>
        /// Builds one frozen WriteableBitmap whose height comes from the renderer's layout and
        /// whose width is the control width in device pixels, drawing with GDI+ into its back
        /// buffer: optional timeline, then each visible marker through the renderer, storing hit
        /// areas in each marker's UI data. Pixel-column and range-key sets skip markers that land
        /// where one was already drawn. It can run on the worker thread, where it polls bw for
        /// cancellation.
        /// </summary>
        private RenderBitmapData BitmapRender(
            double width,
            double displayMax,
            double displayMin,
            double max,
            double min,
            ObservableCollection<TimelineMarker> data,
            IEnumerable<TimelineMarker> dataItemsSelected,
            bool draggingItemStartForSync,
            bool ctrlKeyPressed,
            BackgroundWorker bw = null
            )
        {
            /*
             * Draw result with backgroundworker then send back to main thread
             * 
             * 
             * https://stackoverflow.com/questions/53158188/write-into-a-wpf-writablebitmap-from-a-backgroundworker-thread
             * 
             * 
             * 
             * https://localcoder.org/how-to-use-backgroundworker-to-update-the-ui
             * 
             *
             */
            TimelineMarkerRenderer mr = markerRenderer;
            var wb_rs = mr.GetEntireBitmapLayout(new TimelineMarkerRenderer.GetEntireBitmapLayoutParam
            {
                data = data
            });

            // The layout's renderTotalHeight becomes the bitmap height.
            int width_border = wb_rs.renderTotalHeight();

            int pwidth = PointValueToPixelValue(width);

            // Use cached copy will be possible to boost performance by maybe 30 - 50x with some rendering overheads
            // Actually it is pretty tricky to fully take adventage of cache
            var bmp_rs = BitmapFactory.New(pwidth, width_border); // about 12 ms main problem

            // With a cached frame, its pixels are copied in first, and the clear and marker
            // drawing below are skipped.
            var useCachedBmp = false;
            if (cacheBitmapData != null)
            {
                cacheBitmapData.CopyToWriteableBitmap(bmp_rs);
                useCachedBmp = true;
            }


            // From here pwidth is the drawable width between the layout margins, used for pixels
            // per value and culling, while the bitmaps keep the full width.
            pwidth = pwidth - (wb_rs.margin.left + wb_rs.margin.right);

            // https://learn.microsoft.com/en-us/dotnet/desktop/wpf/advanced/using-a-writeablebitmap-for-dynamic-imaging?view=netframeworkdesktop-4.8
            bmp_rs.Lock();

            // Reusable Graphics object
            using (var bmp = new System.Drawing.Bitmap(bmp_rs.PixelWidth, bmp_rs.PixelHeight, bmp_rs.BackBufferStride, System.Drawing.Imaging.PixelFormat.Format32bppPArgb, bmp_rs.BackBuffer))
            {
                // The GDI+ bitmap wraps the WriteableBitmap's locked back buffer as premultiplied
                // 32 bit pixels, so drawing through g writes straight into the WPF bitmap without
                // an extra copy.
                using (var g = System.Drawing.Graphics.FromImage(bmp))
                {
                    Util.GraphicsHelper.ApplyDefaultSettingsForGraphics(g);

                    if (!useCachedBmp)
                    {
                        // A fresh bitmap is cleared to transparent; a bitmap filled from the cache
                        // keeps those pixels.
                        g.Clear(System.Drawing.Color.Transparent);
                    }

                    if (mr.EnableRenderTimeline)
                    {
                        mr.RenderTimeline(new TimelineMarkerRenderer.RenderTimelineParam
                        {
                            g = g,
                            bw = bw,
                            bitmapWidth = bmp.Width
                        });
                    }


                    // X columns where a point marker was already drawn in this render; a later
                    // point marker landing on the same column is skipped.
                    var pixel_hashSet = new System.Collections.Generic.HashSet<int> { };
                    // Keys of ranges already drawn, built from their start and end columns; a
                    // later range with the same pair is skipped.
                    var rangeHashSet = new System.Collections.Generic.HashSet<long> { };

                    // Pixels per value unit over the display window, e.g. 0.2 when 800 drawable
                    // pixels show 4000 units.
                    var each_Pos_Width = GetEachPosWidth(pwidth, displayMin, displayMax);

                    // Draws one marker: reads UI start and end when present so in-progress drags
                    // and resizes are shown, culls markers starting past the right edge, skips
                    // duplicates when checkHashSet is set, writes start and end back to UI data,
                    // and stores the renderer's hit areas. isRendered is reset first, so a culled
                    // or skipped marker cannot be hit.
                    var render_func = new Action<TimelineMarker, bool, bool, bool>((d, isHover, isSelected, checkHashSet) =>
                    {
                        var start = d.Start;
                        var end = d.End;

                        if (d.UI != null)
                        {
                            start = d.UI.Start;
                            end = d.UI.End;
                            d.UI.isRendered = false;
                        }

                        // Example: start 1500, displayMin 1000, 0.2 pixels per unit and left
                        // margin 10 give X = (int)(500 * 0.2) + 10 = 110.
                        var X = (int)((start - displayMin) * each_Pos_Width) + wb_rs.margin.left;

                        // The cull allows minimumBitmapWidth plus one unit width of slack past the
                        // right edge, so a marker starting just outside can still be drawn.
                        if (X - mr.bitmapRenderParams.minimumBitmapWidth - each_Pos_Width > pwidth)
                        {
                            // Out of sight
                            return;
                        }


                        var isRange = end != null;



                        if (checkHashSet)
                        {
                            // Only point markers are deduplicated by column; ranges use the pair
                            // key below.
                            if (!isRange)
                            {
                                if (pixel_hashSet.Contains(X))
                                {
                                    return;
                                }
                                else
                                {
                                    pixel_hashSet.Add(X);
                                }
                            }
                        }


                        var param = new TimelineMarkerRenderer.RenderMarkerParam()
                        {
                            g = g,
                            X = X,
                            item = d,
                            bw = bw,
                            isHover = isHover,
                            isSelected = isSelected,
                            eachPosWidth = each_Pos_Width,
                            max = max,
                            displayMin = displayMin,
                            displayMax = displayMax,
                            bitmapWidth = bmp.Width
                        };
                        if (isRange)
                        {
                            // X2 uses the same mapping as X, so a range 1500 to 2400 in the
                            // example above spans columns 110 to 290.
                            var X2 = (int)((end - displayMin) * each_Pos_Width) + wb_rs.margin.left;


                            if (checkHashSet)
                            {
                                /*
                                 * 
                                 * Degenerate duplication :
                                 * 
                                 * There is a special case
                                 *  1.If two range marker start and end within on Pixel
                                 *  2.and there is already one(either range or not) being rendered 
                                 * Then it is definitly that it can't be rendered anymore 
                                 * 
                                 * This degenerated case CANOT be solved by image hashing
                                 * Thus we should exclude it to improve performance
                                 * 
                                 */
                                unchecked
                                {
                                    // Combines both columns into one key: X 12 and X2 40 give
                                    // 1200040; unchecked lets extreme values wrap instead of
                                    // throwing.
                                    long code = ((long)X) * 100_000 + X2;
                                    if (rangeHashSet.Contains(code))
                                    {
                                        return;
                                    }
                                    else
                                    {
                                        rangeHashSet.Add(code);
                                    }
                                }
                            }

                            // in case the minimum bitmap width is exceeded, which means it may be visible partially
                            // The whole long bar is visible 

                            // a long range marker is rendered in pixel coordinate as follows :
                            /*                            

                                |--------------------------------------------------------|-----
                                ^                                                        ^     ^
                                X                                                        X2    displayMax
 
                             */

                            if (X2 + each_Pos_Width + mr.bitmapRenderParams.minimumBitmapWidth <= 0)
                            { // the end is not included in the canvas
                                return;
                            }


                            // end_ repeats the X2 calculation, so rangeWidth is X2 minus X: 290
                            // minus 110 gives 180 pixels in the example.
                            var end_ = (int)((end - displayMin) * each_Pos_Width) + wb_rs.margin.left;
                            var width_ = end_ - X;

                            param.rangeWidth = width_;
                        }

                        // The drawn start and end are stored in UI data before drawing, so drag
                        // and resize originals and hit testing use exactly what was drawn.
                        if (d.UI == null) d.UI = new TimelineMarker.UIData();
                        d.UI.Start = start;
                        d.UI.End = end;
                        var marker_rs = mr.RenderEachMarker(param);
                        if (marker_rs != null)
                        {
                            d.UI.pixelArea = marker_rs.pixelArea;
                            d.UI.resizeRegion = marker_rs.resizeRegion;
                            d.UI.headPixelArea = marker_rs.headPixelArea;
                            // Only a non-null renderer result marks the marker as rendered and
                            // hittable.
                            d.UI.isRendered = true;
                        }
                    });

                    if (!useCachedBmp)
                    {
                        if (data != null)
                        {
                            /*******************
                             * Take care to lock data
                             *    since it could be modified by copy/paste/delete actions inside the control
                             ******************/

                            Action so = new Action(() =>
                            {
                                /* for fast lookup inside loop with large set */
                                var ds = dataItemsSelected != null && dataItemsSelected.Count() > 0 ? new HashSet<TimelineMarker>(dataItemsSelected) : null;

                                // Count is read once at the start of the pass, so the loop covers
                                // the markers present at that moment.
                                int dataCount = data.Count;
                                // Cancellation is polled every cancelTimes markers: 1000 markers
                                // give every 20th, and fewer than 100 give every marker.
                                int cancelTimes = Math.Max(1, dataCount / 50);


                                // The hovered marker is read once so every marker in this pass is
                                // compared against the same value.
                                var di_on_mouse_over = DataItemOnMouseOver;


                                for (int i = 0; i < dataCount; i++)
                                {
                                    var d = data[i];
                                    if (d == null || d.IsHidden) continue;

                                    if (i % cancelTimes == 0 && bw != null) // other operation could happen while rendering is happening
                                    {
                                        if (bw.CancellationPending)
                                        {
                                            return;
                                        }
                                    }


                                    var isDataItemOnMouseOver = d == di_on_mouse_over;
                                    var isSelected = false;
                                    // Hover takes precedence: a hovered marker is drawn as
                                    // hovered, not selected, even if it is in the selection.
                                    if (!isDataItemOnMouseOver) // if any, then default 
                                    {
                                        isSelected = ds != null && ds.Contains(d);
                                    }

                                    render_func(d, isDataItemOnMouseOver, isSelected, true);
                                }
                            });

                            // When Data carries a lock object, the whole pass runs under that
                            // lock, which is the same lock Delete, the selection snapshot and the
                            // popup query take.
                            if (data is Code.MainPlayer.TimelineManager.ObservableCollection_WithLockObj<TimelineMarker>)
                            {
                                lock ((data as Code.MainPlayer.TimelineManager.ObservableCollection_WithLockObj<TimelineMarker>).lockObj)
                                {
                                    so();
                                }
                            }
                            else so();



                            // since data is already locked (to prevent multithread errors), 
                            // cancel token should not only surround location under lock block and paste region outside of it like this => i > 0) { lock {} if (bg.CancellationPending) { return; } }
                            // we should have another statement benifit that(in the meaning of rendering bar manipulation)
                            // 

                            if (bw != null && bw.CancellationPending)
                            {
                                // A cancelled worker returns null here; Bw_Render_DoWork then sees
                                // CancellationPending and stops before touching the result.
                                return null;
                            }
                        }


                        // The full frame is cached once per drag: when this control's drag has
                        // started or the shared flag is set, and no cache exists yet. The bitmap
                        // is unlocked around the copy and locked again so the closing AddDirtyRect
                        // and Unlock still pair with a Lock.
                        if (((DraggingData != null && DraggingData.state == DraggingDataObject.State.StartDragging) |
                                    draggingItemStartForSync) && cacheBitmapData == null)  // To boost performance, this shouldn't be call again when syncing
                        {
                            bmp_rs.Unlock();
                            cacheBitmapData = BitmapCopyAllPixels(bmp_rs);
                            bmp_rs.Lock();
                        }
                    }
                }
            }

            // https://stackoverflow.com/questions/9139240/freezable-types-cannot-be-frozen-when-writeablebitmap-datasource-is-changed
            bmp_rs.AddDirtyRect(new System.Windows.Int32Rect(0, 0, bmp_rs.PixelWidth, bmp_rs.PixelHeight));
            // Unlocking after marking the whole area dirty publishes the back-buffer changes;
            // Freeze then makes the bitmap immutable, which lets a bitmap built on the worker
            // thread be used from other threads.
            bmp_rs.Unlock();
            bmp_rs.Freeze();

            var bmpData = new RenderBitmapData()
            {
                bmp = bmp_rs,
                bmpLayout = wb_rs
            };
            return bmpData;
        }

        /// <summary>
        /// Runs the action under the collection's lockObj when Data is an
        /// ObservableCollection_WithLockObj, otherwise directly; Delete, the selection snapshot and
        /// the popup query use it to avoid racing with a render pass.
        /// </summary>
        private void DoActionWithLockIfAvailable(ObservableCollection<TimelineMarker> data, Action<ObservableCollection<TimelineMarker>> action)
        {
            var lockData = data as Code.MainPlayer.TimelineManager.ObservableCollection_WithLockObj<TimelineMarker>;
            if (lockData != null)
            {
                lock (lockData.lockObj)
                {
                    action(data);
                }
            }
            else
            {
                action(data);
            }
        }


        /// <summary>
        /// Replaced by each delayed show and cancelled by both hide methods, so only the latest
        /// request can open the popup.
        /// </summary>
        CancellationTokenSource showMultipleHitPopupDelayCts;
        /// <summary>
        /// async void, so the catch keeps exceptions from escaping. The delay ignores the token and
        /// cancellation is checked once after it, so a cancelled request still waits the full 500
        /// ms before returning.
        /// </summary>
        public async void ShowMultipleHitPopupAsyncWithDelay()
        {
            showMultipleHitPopupDelayCts?.Cancel();
            // The previous source is cancelled before being disposed, so its pending show sees the
            // cancellation when its delay ends.
            showMultipleHitPopupDelayCts?.Dispose();
            showMultipleHitPopupDelayCts = new CancellationTokenSource();
            var token = showMultipleHitPopupDelayCts.Token;

            try
            {
                await Task.Delay(MULTIPLE_HIT_TOOLTIP_SHOW_DELAY, CancellationToken.None);

                if (token.IsCancellationRequested)
                {
                    return; // Canceled, do nothing
                }


                // Opening the popup touches UI elements, so the call goes through the application
                // dispatcher.
                await Application.Current.Dispatcher.InvokeAsync(new Action(() =>
                {
                    ShowMultipleHitPopup();
                }));

            }
            catch (Exception)
            {
                // ignored
            }

        }
        /// <summary>
        /// Collects every marker whose start, and end if it has one, lie within the hovered
        /// marker's span widened on both sides by its head width converted to value units, then
        /// opens the popup with them and tells other controls to close theirs. With no hovered
        /// marker it only schedules a hide, unless the pointer is on the popup.
        /// </summary>
        public void ShowMultipleHitPopup()
        {
            if (!EnableMultipleHitPopup) { return; }

            if (timer_Hide_PU_multipleHit == null) { return; }
            this.timer_Hide_PU_multipleHit.Stop();


            var popup = PU_multipleHit;
            if (popup == null) { return; }


            TimelineMarker item = null;
            item = DataItemOnMouseOver;
            if (item == null)
            {
                if (!MultipleHitPopup_MouseEnter)
                {
                    HideMultipleHitPopupWithDelay();
                }
                return;
            }

            var width = imageRenderViewportWidth;
            var displayRange = DisplayMaximum.Value - DisplayMinimum.Value;
            // Example: 800 units of width over a 0 to 8000 window give 0.1 per value unit; a head
            // area 12 wide gives offsetValue 120, so a point marker at 5000 collects markers lying
            // within 4880 to 5120.
            var eachPosWith = width / displayRange;

            // The head area is preferred because it is the part drawn at the marker's start;
            // without one, the whole pixel area is used.
            var headArea = item.UI.headPixelArea != null ? item.UI.headPixelArea : item.UI.pixelArea;
            double offsetValue = (headArea.X2 - headArea.X1) / eachPosWith; // value from target item( unit : ms )
            double valueFrom = item.UI.Start - offsetValue;

            double valueTo = ((item.UI.End != null) ? (item.UI.End.Value) : (item.UI.Start)) + offsetValue;

            var posData = new MultipleHitMarkersPopupData();

            posData.currentMarker = item;

            List<TimelineMarker> relatedMarkers = null;
            Action<ObservableCollection<TimelineMarker>> so = new Action<ObservableCollection<TimelineMarker>>(dd =>
            {
                relatedMarkers = dd.Where(d =>
                {
                    var d_start = d.CurrentStart;
                    var d_end = d.CurrentEnd;

                    // Only markers lying entirely within the range around the hovered item
                    if (d_start < valueFrom || d_start > valueTo)
                    {
                        return false;
                    }

                    if (d_end != null)
                    {
                        if (d_end < valueFrom || d_end > valueTo)
                        {
                            return false;
                        }
                    }

                    return true;
                }).ToList();
            });

            ObservableCollection<TimelineMarker> data = null;
            // Dispatcher.Invoke runs inline when already on the UI thread, so reading Data here
            // works whether the call comes from the UI thread or from the delayed show.
            Application.Current.Dispatcher.Invoke(() => data = Data);
            DoActionWithLockIfAvailable(data, so);

            posData.markers = relatedMarkers;

            popup.DataContext = posData;
            popup.IsOpen = true;

            // Broadcasting after opening makes every other control bound to TooltipHideForSync
            // close its own popup.
            TriggerTooltipHideForSync();
        }
    }
}
