/*
 * Draws one clickable flag per annotation on a canvas strip and keeps those flags in step with the
 * annotation collection held by the shared player controller. Controller events, workspace and
 * settings changes, and resizes lead to a full rebuild through DrawAnnotationMarkers. The sync
 * events instead run an incremental pass that updates, then deletes, then adds individual flags.
 * The highlighted flag is tracked in m_iCurrentHighlightedFrame and in the controller's
 * SelectedAnnotationIndex, and it is raised to z-index 1000000 while every other flag uses its
 * frame number as z-index. A shared context menu lets the user jump to a flag's frame, delete its
 * annotation or set its priority, and m_bDontUpdatePriority stops checks made by code from writing
 * a priority back.
 */
namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    using CommonControls.Code.MainPlayer;
    using static CommonControls.Code.MainPlayer.Data.Annotations;
    using CommonControls.Code.MainPlayer.Data;
    using IXVELIO.Object;
    using IXVELIO.WPF.Transversing;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Interaction logic for AnnotationMarkers.xaml
    /// </summary>
    public partial class AnnotationMarkers : UserControl
    {
        // annotation toolbox    
        private AnnotationToolBox m_annotationToolBox;
        // frame number of highlighted annotation marker.
        private int m_iCurrentHighlightedFrame = -1;

        /// <summary>
        /// Controller singleton that is the source of all annotation data, player position and mode
        /// flags read here; the constructor assigns it before any event wiring.
        /// </summary>
        public AXPlayerController axPlayerController { get; set; }

        /// <summary>
        /// Subscribes to controller, workspace and settings events. Workspace and settings handlers
        /// are attached only if those objects exist now; replacements set later are picked up by
        /// annotations_PropertyChanged and currentWorkspace_PropertyChanged.
        /// </summary>
        public AnnotationMarkers()
        {
            axPlayerController = AXPlayerController.Instance();
            InitializeComponent();

            //add events for updates
            axPlayerController.annotations.annotations.CollectionChanged +=
                new NotifyCollectionChangedEventHandler(annotations_CollectionChanged);
            //whenever annotations are loaded the project changes so we need to indicate
            //that we need to reload the annotations.
            axPlayerController.annotations.PropertyChanged +=
                new PropertyChangedEventHandler(annotations_PropertyChanged);

            // An explicit redraw request from the annotations object discards every flag and
            // rebuilds them all.
            axPlayerController.annotations.RedrawAnnotationMarkersEvent +=
                Annotations_RedrawAnnotationMarkersEvent;

            //listen for zoom changes
            axPlayerController.PropertyChanged +=
                new PropertyChangedEventHandler(ax_PropertyChanged);

            // Two sync paths: SyncAnnotationEvent carries no data, so this control diffs its
            // canvas against the collection itself; SyncedAnnotationEvent carries the added,
            // updated and deleted lists already worked out.
            axPlayerController.annotations.SyncAnnotationEvent += Annotations_SyncAnnotationEvent;
            axPlayerController.annotations.SyncedAnnotationEvent += Annotations_SyncedAnnotationEvent;

            // With no workspace yet, neither workspace nor settings handlers are attached here.
            if (axPlayerController.annotations.currentWorkspace != null)
            {
                axPlayerController.annotations.currentWorkspace.PropertyChanged +=
                    new PropertyChangedEventHandler(currentWorkspace_PropertyChanged);
                if (axPlayerController.annotations.currentWorkspace.WorkspaceSettings != null)
                {
                    axPlayerController.annotations.currentWorkspace.WorkspaceSettings.PropertyChanged +=
                    new PropertyChangedEventHandler(workspaceSettings_PropertyChanged);
                }
            }

            // Each flag receives the canvas ActualWidth and ActualHeight when it is created, so a
            // resize must rebuild every flag to pass the new size.
            this.SizeChanged += AnnotationMarkers_SizeChanged;
        }

        /// <summary>
        /// Incremental path that uses the change lists supplied in the event arguments.
        /// </summary>
        private void Annotations_SyncedAnnotationEvent(object sender, SyncedAnnotationEventArgs e)
        {
            SyncAnnotations(e.syncedAnnotations);
        }

        /// <summary>
        /// Find annotations that are old and update the local database with the latest annotation information from the server
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Annotations_SyncAnnotationEvent(object sender, EventArgs e)
        {
            // Diff path that compares the flags on the canvas with the controller's collection.
            SyncAnnotations();
        }

        private void Annotations_RedrawAnnotationMarkersEvent(object sender, EventArgs e)
        {
            DrawAnnotationMarkers();
        }


        private void AnnotationMarkers_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            DrawAnnotationMarkers();
        }

        /// <summary>
        /// Reacts to a change of asset package and to a switch of the extended frame-count display;
        /// all other controller properties are ignored.
        /// </summary>
        void ax_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "currentAssetPackage":
                    // Nothing happens until both a project and a logged-in user exist. Once they
                    // do, a null package removes all flags and a new package rebuilds them.
                    if (axPlayerController.annotations.currentProject != null &&
                           axPlayerController.annotations.loggedInUser != null)
                    {
                        if (axPlayerController.currentAssetPackage == null)
                        {
                            ClearAnnotationMarkers();
                        }
                        else
                        {
                            DrawAnnotationMarkers();
                        }
                    }
                    break;

                case "IsExtendedFrameCountForTimecode":
                    // The extended display is refreshed first; ClearAnnotationMarkers then resets
                    // m_iCurrentHighlightedFrame to -1, so after the rebuild a flag is highlighted
                    // only if AnnotationMode is on.
                    axPlayerController.annotations.RefreshExtendedDisplay();
                    {
                        ClearAnnotationMarkers();
                        DrawAnnotationMarkers();
                    }

                    break;
            }
        }

        void annotations_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                //when a new project and log on was done, load the markers
                case "currentProject":
                    // Only a non-null project clears the flags; setting the project to null leaves
                    // the current flags in place.
                    if (axPlayerController.annotations.currentProject != null)
                    {
                        ClearAnnotationMarkers();
                    }
                    break;
                case "currentWorkspace":
                    if (axPlayerController.annotations.currentWorkspace != null)
                    {
                        // Removing the handler before adding it keeps it from being attached twice
                        // when the same workspace object is set again; removing a handler that was
                        // never attached has no effect on a .NET event.
                        axPlayerController.annotations.currentWorkspace.PropertyChanged -=
                            new PropertyChangedEventHandler(currentWorkspace_PropertyChanged);
                        axPlayerController.annotations.currentWorkspace.PropertyChanged +=
                            new PropertyChangedEventHandler(currentWorkspace_PropertyChanged);
                        if (axPlayerController.annotations.currentWorkspace.WorkspaceSettings != null)
                        {
                            axPlayerController.annotations.currentWorkspace.WorkspaceSettings.PropertyChanged -=
                                new PropertyChangedEventHandler(workspaceSettings_PropertyChanged);
                            axPlayerController.annotations.currentWorkspace.WorkspaceSettings.PropertyChanged +=
                                new PropertyChangedEventHandler(workspaceSettings_PropertyChanged);
                        }
                    }
                    break;
                case "annotationFrame":
                    // The annotation frame is cast to int; HighlightAnnotationMarker ignores
                    // negative frames.
                    HighlightAnnotationMarker((int)axPlayerController.annotations.annotationFrame);

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// When the workspace gets a new settings object, the settings handler is moved onto it
        /// using the same remove-then-add pattern, and the flags are rebuilt.
        /// </summary>
        void currentWorkspace_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "WorkspaceSettings")
            {
                if (axPlayerController.annotations.currentWorkspace.WorkspaceSettings != null)
                {
                    axPlayerController.annotations.currentWorkspace.WorkspaceSettings.PropertyChanged -=
                        new PropertyChangedEventHandler(workspaceSettings_PropertyChanged);
                    axPlayerController.annotations.currentWorkspace.WorkspaceSettings.PropertyChanged +=
                        new PropertyChangedEventHandler(workspaceSettings_PropertyChanged);
                }
                DrawAnnotationMarkers();
            }
        }

        void workspaceSettings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change to the color code descriptions rebuilds the flags; other settings
            // changes are ignored.
            if (e.PropertyName == "colorCodesDescriptions")
            {
                DrawAnnotationMarkers();
            }
        }

        #region  "Sync"

        /// <summary>
        /// Applies the three lists in the order update, delete, add; any list that is null is
        /// skipped.
        /// </summary>
        private void SyncAnnotations(AnnotationChanges syncedAnnotations)
        {
            if (syncedAnnotations.updatedAnnotations != null)
            {
                UpdateMarkers(syncedAnnotations.updatedAnnotations);
            }
            if (syncedAnnotations.deletedAnnotations != null)
            {
                DeleteMarkers(syncedAnnotations.deletedAnnotations);
            }
            if (syncedAnnotations.addedAnnotations != null)
            {
                AddMarkers(syncedAnnotations.addedAnnotations);
            }
        }

        /// <summary>
        /// Works out the differences itself. For example, if the collection holds IDs {1,2,3}, the
        /// canvas shows {2,3,4} and flag 2's priority differs, the pass updates 2, deletes 4 and
        /// adds 1.
        /// </summary>
        private void SyncAnnotations()
        {
            if (axPlayerController.annotations != null && axPlayerController.annotations.annotations != null)
            {
                // IDs of every annotation currently in the collection; used below to find
                // annotations that have no flag yet.
                List<int> currentAnnotations = new List<int>();

                //get list of annotations
                foreach (Annotation currentAnnotation in axPlayerController.annotations.annotations)
                {
                    currentAnnotations.Add(currentAnnotation.AnnotationID);
                }

                //get list of markers
                List<int> markers = new List<int>();
                List<Annotation> updatedAnnotations = new List<Annotation>();
                List<long> markersToDelete = new List<long>();

                // Every canvas child is cast to AnnotationMarkerFlag, so the canvas must hold only
                // flags or the cast throws.
                foreach (UIElement element in AnnotationsCanvas.Children)
                {
                    AnnotationMarkerFlag annotationMarker = (AnnotationMarkerFlag)element;
                    // A flag without an annotation is neither deleted nor counted as present.
                    if (annotationMarker.annotation != null)
                    {
                        //find matching annotation
                        Annotation foundAnnotation = axPlayerController.annotations.annotations.FirstOrDefault(x => x.AnnotationID == annotationMarker.annotation.AnnotationID);
                        if (foundAnnotation != null)
                        {
                            //check if the annotation has been updated
                            if (foundAnnotation.NumUnreadMsgs != annotationMarker.annotation.NumUnreadMsgs ||
                                foundAnnotation.Priority != annotationMarker.annotation.Priority)
                            {
                                updatedAnnotations.Add(foundAnnotation);
                            }
                            else
                            {
                                //check if the annotation has been moved.
                                if (foundAnnotation.frameNumber != annotationMarker.annotation.frameNumber)
                                {
                                    updatedAnnotations.Add(foundAnnotation);

                                    // If the moved annotation is the one currently open, GUI mode
                                    // shows its new frame as 1-based (frameNumber + 1), and the
                                    // open annotation is exited in either mode.
                                    if (axPlayerController.annotations.annotationID == foundAnnotation.AnnotationID)
                                    {
                                        if (AXPlayerController.Instance().isGUIMode())
                                        {
                                            MessageBox.Show(this.FindParentWindow(),
                                                           string.Format(CommonControls.resources.Strings.CurrentAnnotationMoved, (foundAnnotation.frameNumber + 1)),
                                                           Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK);
                                        }

                                        //if moved we need to exit the current annotation
                                        axPlayerController.annotations.OnExitAnnotationEvent(new EventArgs());
                                    }
                                }
                            }
                        }
                        else
                        {
                            //mark as needing deleting
                            markersToDelete.Add(Convert.ToInt32(annotationMarker.annotation.AnnotationID));
                        }

                        // Every flag's ID is recorded whether it was found or not, so IDs queued
                        // for deletion are not treated below as needing a new flag.
                        markers.Add(Convert.ToInt32(annotationMarker.annotation.AnnotationID));
                    }
                }

                // Updates run before deletions, and both finish before the additions that follow.
                UpdateMarkers(updatedAnnotations);
                DeleteMarkers(markersToDelete);

                //Find which annotations haven't been added
                var markersToAdd = currentAnnotations.Except(markers);

                AddMarkers(markersToAdd);
            }
        }

        private void UpdateMarkers(List<Annotation> updatedAnnotations)
        {
            if (updatedAnnotations != null)
            {
                foreach (Annotation annotation in updatedAnnotations)
                {
                    UpdateAnnotationMarker(annotation);
                }
            }
        }

        /// <summary>
        /// Draws flags for the annotations supplied by the synced event. The open annotation is
        /// looked up by ID. Each added annotation at or before its frame marks the current list
        /// index for re-lookup. An addition on exactly that frame, or on the frame the player last
        /// reported through positionFromOCXEvent, becomes the highlight target;
        /// DrawAnnotationMarker then highlights the flag because its frame matches
        /// m_iCurrentHighlightedFrame.
        /// </summary>
        private void AddMarkers(List<Annotation> addedAnnotations)
        {
            if (addedAnnotations != null)
            {
                Annotation currentAnnotation = axPlayerController.annotations.FindAnnotationObjectByID(axPlayerController.annotations.annotationID);
                Boolean bAddedPreviousAnnotation = false;
                foreach (Annotation annotation in addedAnnotations)
                {
                    int? iNewFrameNumber = null;
                    // Example: with the open annotation at frame 100, an addition at frame 40 only
                    // sets the re-index flag, while an addition at frame 100 also moves the
                    // highlight to frame 100.
                    if (currentAnnotation != null && annotation != null && annotation.frameNumber != null &&
                        currentAnnotation.frameNumber != null && annotation.frameNumber <= currentAnnotation.frameNumber)
                    {
                        bAddedPreviousAnnotation = true;
                        if (annotation.frameNumber == currentAnnotation.frameNumber)
                        {
                            iNewFrameNumber = (int)currentAnnotation.frameNumber;
                        }
                    }
                    else
                    {
                        if (annotation.frameNumber != null)
                        {
                            if (axPlayerController.positionFromOCXEvent == (int)annotation.frameNumber)
                            {
                                iNewFrameNumber = (int)annotation.frameNumber;
                            }
                        }
                    }
                    if (iNewFrameNumber != null)
                    {
                        // The old highlight is cleared before the tracked frame changes, because
                        // the unhighlight step finds its flag through the previous
                        // SelectedAnnotationIndex.
                        UnhighlightCurrentAnnotationMarker();
                        m_iCurrentHighlightedFrame = (int)iNewFrameNumber;
                    }
                    if (annotation != null)
                    {
                        DrawAnnotationMarker(annotation);
                    }
                }

                // Whenever a frame is tracked as highlighted, the controller's selected index is
                // recomputed from that frame after all flags are drawn.
                if (m_iCurrentHighlightedFrame > -1)
                {
                    axPlayerController.annotations.SelectedAnnotationIndex =
                        axPlayerController.annotations.FindAnnotation(m_iCurrentHighlightedFrame);
                }

                // Adding at or before the open annotation shifts its position in the list, so its
                // index is looked up again by ID.
                if (bAddedPreviousAnnotation)
                {
                    //if we have moved the current annotation forward a frame we need to reindex the annotation
                    axPlayerController.annotations.SetCurrentAnnotationIndexByID(currentAnnotation.AnnotationID);
                }
            }
        }

        /// <summary>
        /// Adds flags for IDs found by the diff pass. Here the open annotation is found by the
        /// current annotation frame, not by ID, and there is no check against the player position.
        /// First cannot miss, because every ID came from the collection itself.
        /// </summary>
        private void AddMarkers(IEnumerable<int> markersToAdd)
        {
            if (markersToAdd != null)
            {
                Annotation currentAnnotation = axPlayerController.annotations.GetAnnotationByFrame(axPlayerController.annotations.annotationFrame);
                Boolean bAddedPreviousAnnotation = false;

                for (int i = 0; i < markersToAdd.Count(); i++)
                {
                    int iAnnotaionID = markersToAdd.ElementAt(i);
                    Annotation addedAnnotation = axPlayerController.annotations.annotations.First(x => x.AnnotationID == iAnnotaionID);

                    // An addition at or before the open annotation's frame moves that annotation's
                    // index; an addition on the same frame moves the highlight to it.
                    if (currentAnnotation != null && addedAnnotation != null &&
                        addedAnnotation.frameNumber <= currentAnnotation.frameNumber)
                    {
                        bAddedPreviousAnnotation = true;

                        if (addedAnnotation.frameNumber == currentAnnotation.frameNumber)
                        {
                            UnhighlightCurrentAnnotationMarker();
                            m_iCurrentHighlightedFrame = (int)currentAnnotation.frameNumber;
                        }
                    }

                    if (addedAnnotation != null)
                    {
                        DrawAnnotationMarker(addedAnnotation);
                    }
                }

                if (m_iCurrentHighlightedFrame > -1)
                {
                    axPlayerController.annotations.SelectedAnnotationIndex =
                        axPlayerController.annotations.FindAnnotation(m_iCurrentHighlightedFrame);
                }
                if (bAddedPreviousAnnotation)
                {
                    //if we have moved the current annotation forward a frame we need to reindex the annotation
                    axPlayerController.annotations.SetCurrentAnnotationIndexByID(currentAnnotation.AnnotationID);
                }
            }
        }

        /// <summary>
        /// Removes every flag whose annotation ID is in the list. The open annotation is found by
        /// frame so that its index can be re-found afterwards if anything before it was removed.
        /// </summary>
        private void DeleteMarkers(List<long> markersToDelete)
        {
            if (markersToDelete != null)
            {
                Annotation currentAnnotation = axPlayerController.annotations.GetAnnotationByFrame(axPlayerController.annotations.annotationFrame);
                Boolean bDeletedPrevious = false;
                // The loop walks the live Children collection while removing from it, and the j--
                // keeps it from skipping elements. For example, with children [A,B,C], removing B
                // at j=1 sets j back to 0, and the next pass reads C at index 1.
                for (int j = 0; j < AnnotationsCanvas.Children.Count; j++)
                {
                    AnnotationMarkerFlag annotationMarker = (AnnotationMarkerFlag)AnnotationsCanvas.Children[j];

                    // The flag's ID is converted to int and compared against the long values in
                    // the list.
                    if (markersToDelete.Any(a => a == Convert.ToInt32(annotationMarker.annotation.AnnotationID)))
                    {
                        // Deleting a flag at or before the open annotation's frame shifts that
                        // annotation's list index.
                        if (currentAnnotation != null && annotationMarker.annotation != null &&
                            annotationMarker.annotation.frameNumber <= currentAnnotation.frameNumber)
                        {
                            bDeletedPrevious = true;
                        }
                        // In GUI mode the user is told whenever the deleted flag is the open
                        // annotation, but annotation mode is exited below only if it is actually
                        // active.
                        if (axPlayerController.annotations.annotationID == annotationMarker.annotation.AnnotationID)
                        {
                            if (AXPlayerController.Instance().isGUIMode())
                            {
                                MessageBox.Show(this.FindParentWindow(),
                                                    CommonControls.resources.Strings.CurrentAnnotationDeleted,
                                                    Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK);
                            }
                        }
                        // Annotation mode is exited only when the deleted marker is the one that
                        // is open.
                        if (axPlayerController.AnnotationMode &&
                            axPlayerController.annotations.annotationID == annotationMarker.annotation.AnnotationID)
                        {
                            axPlayerController.annotations.OnExitAnnotationEvent(new EventArgs());
                        }
                        AnnotationsCanvas.Children.Remove(annotationMarker);
                        j--;
                    }
                }
                if (bDeletedPrevious)
                {
                    //if we have moved the current annotation forward a frame we need to reindex the annotation
                    axPlayerController.annotations.SetCurrentAnnotationIndexByID(currentAnnotation.AnnotationID);
                }
            }
        }

        #endregion

        /// <summary>
        /// Every kind of collection change, whether add, remove, move or reset, leads to the same
        /// full rebuild.
        /// </summary>
        void annotations_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            //In any case just redraw all the markers.
            DrawAnnotationMarkers();
        }

        /// <summary>
        /// draws all the annotation markers over the player control, scaling them to the zoom level
        /// </summary>
        public void DrawAnnotationMarkers()
        {
            // Events can arrive off the UI thread. In that case the rebuild is queued
            // asynchronously on the dispatcher and this call returns before any flag is drawn.
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new Action(DrawAnnotationMarkers));
                return;
            }

            // Every flag is discarded. m_iCurrentHighlightedFrame is kept, so DrawAnnotationMarker
            // can highlight the matching flag again.
            AnnotationsCanvas.Children.Clear();

            if (axPlayerController.annotations != null && axPlayerController.annotations.annotations != null)
            {
                if (axPlayerController.annotations.annotations.Count > 0)
                {
                    foreach (var annotation in axPlayerController.annotations.annotations)
                    {
                        DrawAnnotationMarker(annotation);
                    }
                }
            }

            // In annotation mode the open annotation's frame is highlighted after all flags exist,
            // because HighlightAnnotationMarker looks the flag up on the canvas.
            if (axPlayerController.AnnotationMode)
            {
                HighlightAnnotationMarker((int)axPlayerController.annotations.annotationFrame);
            }
        }

        /// <summary>
        /// Set the reference to the annotation toolbox.
        /// </summary>
        /// <param name="annotationToolBox">Annotation toolbox.</param>
        public void SetAnnotationTool(AnnotationToolBox annotationToolBox)
        {
            // Stores the toolbox reference; nothing else in this control reads it.
            m_annotationToolBox = annotationToolBox;
        }
        /// <summary>
        /// draw a single annotation marker
        /// </summary>
        /// <param name="annotation">Annotation objecct.</param>
        public void DrawAnnotationMarker(Annotation annotation)
        {
            // An annotation without a frame gets no flag.
            if (annotation.frameNumber == null)
            {
                return;
            }

            //get the frame position
            long frameNumber = (long)annotation.frameNumber;

            // When the clip reports exactly one frame, no flag is drawn.
            if (axPlayerController.totalFrames == 1)
            {
                //if the ratio for some reason produce a not a number then the annotation marker
                //can't be drawn, must return.
                    return;
            }

            //create a new annotation marker, show the start and end
            AnnotationMarkerFlag flag = new AnnotationMarkerFlag(annotation);
            // A flag's z-index equals its frame, so where flags overlap a later frame draws above
            // an earlier one. Highlighting overrides this with 1000000, and unhighlighting
            // restores the value from FrameNumber.
            flag.MouseDown += annotationMarkerFlag_MouseDown;
            flag.DataContext = annotation;
            flag.AnnotationMarkerStripWidth = AnnotationsCanvas.ActualWidth;
            flag.Height = AnnotationsCanvas.ActualHeight;
            flag.FrameNumber = (int)frameNumber;
            flag.isHighlighted = false;
            Panel.SetZIndex(flag, (int)frameNumber);
            AnnotationsCanvas.Children.Add(flag);
            // The tooltip starts with the display frame number and gains further lines for time,
            // timecode (read from extendedTC whenever timecode is set), a positive unread count,
            // and the last message text.
            flag.ToolTip = "Frame " + axPlayerController.GetDisplayFrameNo(frameNumber);

            if (annotation.time != null)
            {
                flag.ToolTip += "\nTime =  " + annotation.time;
            }

            if (annotation.timecode != null)
            {
                flag.ToolTip += "\nTimecode =  " + annotation.extendedTC.Timecode;
            }

            if (annotation.NumUnreadMsgs > 0)
            {
                flag.ToolTip += "\n\nNumber of Unread Messages " + annotation.NumUnreadMsgs;
            }

            if (annotation.lastMessageText != null)
            {
                flag.ToolTip += "\n\nLast Message = " + annotation.lastMessageText;
            }

            // Every flag shares the one AnnotationContextMenu. The menu handlers find the clicked
            // flag through PlacementTarget, and the opening handler resets the priority checks to
            // match that flag.
            flag.ContextMenu = AnnotationContextMenu;
            flag.ContextMenuOpening += AnnotationContextMenu_ContextMenuOpening;

            // This is how the highlight survives a full rebuild or a flag being replaced by
            // UpdateAnnotationMarker.
            if (m_iCurrentHighlightedFrame == frameNumber)
            {
                HighlightAnnotationMarker(m_iCurrentHighlightedFrame);
            }

        }


        /// <summary>
        /// A left click moves the player to the flag's frame, records the flag's annotation as the
        /// open one, and sets the current index by looking it up by ID.
        /// </summary>
        void annotationMarkerFlag_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //so right clicking does not go to the frame
            switch (e.ChangedButton)
            {
                // Only the left button continues; right and every other button return here, so a
                // right click opens the context menu without navigating.
                case MouseButton.Left:
                    break;
                case MouseButton.Right:
                default:
                    return;
            }
            // The exact type is compared, so a subclass of AnnotationMarkerFlag would be ignored.
            if (sender.GetType() == typeof(AnnotationMarkerFlag))
            {
                AnnotationMarkerFlag flag = (AnnotationMarkerFlag)sender;
                if (flag.annotation.frameNumber != null)
                {
                    long frameNumber = (long)flag.annotation.frameNumber;

                    axPlayerController.annotations.GoToAnnotation((int)frameNumber);

                    axPlayerController.annotations.annotationID = flag.annotation.AnnotationID;
                    axPlayerController.annotations.AnnotationIndexAtCurrentPos = axPlayerController.annotations.FindAnnotationByID((int)axPlayerController.annotations.annotationID);
                }
            }
        }

        /// <summary>
        /// update the annotation by clearing then redrawing
        /// </summary>
        /// <param name="annotation">Annotation object.</param>
        private void UpdateAnnotationMarker(Annotation annotation)
        {
            bool bFound = false;

                for (int i = 0; i < AnnotationsCanvas.Children.Count && !bFound; i++)
                {
                if (((AnnotationMarkerFlag)AnnotationsCanvas.Children[i]).annotation.AnnotationID == annotation.AnnotationID)
                    {
                        AnnotationsCanvas.Children.Remove(AnnotationsCanvas.Children[i]);
                        DrawAnnotationMarker(annotation);
                        bFound = true;
                    }
                }
        }

        /// <summary>
        /// Loop through the annotation canvas for the matching frame number. Return the canvas index if matched.
        /// </summary>
        /// <param name="iFrameNumber">Frame number of the matching annotation.</param>
        /// <returns>array index of matched canvas element, -1 otherwise.</returns>
        private int GetCanvasPositionFromFrameNumber(int iFrameNumber)
        {
            // Linear scan that stops at the first flag on the given frame; if two annotations
            // share a frame, the one earlier in Children wins. Returns -1 when no flag matches.
            bool bFound = false;
            int index = -1;
            for (int i = 0; i < AnnotationsCanvas.Children.Count && !bFound; i++)
            {
                AnnotationMarkerFlag flag = (AnnotationMarkerFlag)AnnotationsCanvas.Children[i];
                if (flag != null)
                {
                    if (flag.annotation.frameNumber == iFrameNumber)
                    {
                        bFound = true;
                        index = i;
                    }
                }
            } // end for all annotations on canvas
            return index;
        }

        /// <summary>
        /// Helper function to get the marker according to the requested frame number.
        /// </summary>
        /// <param name="iFrameNumber">Frame number of the matching annotation.</param>
        /// <returns>AnnotationMarkerFlag object if found, null otherwise.</returns>
        private AnnotationMarkerFlag GetMarkerFromFrame(int iFrameNumber)
        {
            // Thin wrapper that turns the canvas index into the flag itself, or null for -1.
            int index = GetCanvasPositionFromFrameNumber(iFrameNumber);
            if (index > -1)
            {
                return (AnnotationMarkerFlag)AnnotationsCanvas.Children[index];
            }
            return null;
        }

        /// <summary>
        /// Highlight the annotation marker at the specific frame.
        /// </summary>
        /// <param name="iFrameNumber">Frame number of the matching annotation.</param>
        public void HighlightAnnotationMarker(int iFrameNumber)
        {
            // A negative frame does nothing at all, not even clearing the current highlight.
            if (iFrameNumber > -1)
            {
                int index = GetCanvasPositionFromFrameNumber(iFrameNumber);
                if (index > -1)
                {
                    // This must run before SelectedAnnotationIndex is reassigned, because the
                    // unhighlight step finds the old flag through that index; in the other order
                    // it would clear the flag about to be highlighted.
                    UnhighlightCurrentAnnotationMarker();

                    axPlayerController.annotations.SelectedAnnotationIndex =
                        axPlayerController.annotations.FindAnnotation(iFrameNumber);

                    AnnotationMarkerFlag flag =
                        (AnnotationMarkerFlag)AnnotationsCanvas.Children[index];
                    if (flag != null)
                    {
                        //highlight the marker
                        flag.isHighlighted = true;
                        //force the marker to be at the top of the z-order
                        Panel.SetZIndex(flag, 1000000);

                        m_iCurrentHighlightedFrame = iFrameNumber;
                    }
                }
                else
                {
                    //We may have has the previous annotation selected.
                    UnhighlightCurrentAnnotationMarker();
                }
            }
        }

        /// <summary>
        /// Unhighlight the previous annotation marker.
        /// </summary>
        public void UnhighlightCurrentAnnotationMarker()
        {
            // The flag to reset is found through the controller's SelectedAnnotationIndex, then
            // that annotation's frame, then its canvas position. m_iCurrentHighlightedFrame serves
            // only as a guard that something is highlighted.
            int? iIndex = axPlayerController.annotations.SelectedAnnotationIndex;
            int index = -1;
            if (iIndex != null)
            {
                // An index past the end of the collection leaves index at -1, so no flag is
                // touched.
                if (iIndex < axPlayerController.annotations.annotations.Count)
                {
                    var annotation = axPlayerController.annotations.annotations[(int)iIndex];
                    index = GetCanvasPositionFromFrameNumber((int)annotation.frameNumber);
                }
            }
            if (m_iCurrentHighlightedFrame > -1 && index > -1)
            {
                AnnotationMarkerFlag flag =
                    (AnnotationMarkerFlag)AnnotationsCanvas.Children[index];
                if (flag != null)
                {
                    flag.isHighlighted = false;
                    // reset the z-order index to the original value
                    Panel.SetZIndex(flag, flag.FrameNumber);
                }
            }
        }

        /// <summary>
        /// Clear the annotation markers.
        /// </summary>
        public void ClearAnnotationMarkers()
        {
            // Resetting the tracked frame keeps a later rebuild from highlighting a frame left
            // over from the previous content.
            m_iCurrentHighlightedFrame = -1;
            AnnotationsCanvas.Children.Clear();
        }

        /// <summary>
        /// Event handler when the user clicks the context menu item.
        /// </summary>
        /// <param name="sender">Object sender.</param>
        /// <param name="e">Routed event argument.</param>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            // Navigation menu item. The flag is reached through the parent ContextMenu's
            // PlacementTarget, so this item must sit directly in the context menu.
            MenuItem menu = sender as MenuItem;
            AnnotationMarkerFlag flag = null;

            // get the parent object, which is the annotation marker we clicked.
            if (menu != null)
            {
                flag = (menu.Parent as ContextMenu).PlacementTarget as AnnotationMarkerFlag;
                if (flag != null)
                {
                    if (flag.annotation.frameNumber != null)
                    {
                        long frameNumber = (long)flag.annotation.frameNumber;

                        //goto the selected frame position.
                        axPlayerController.PlayIfStoppedAndGoToPosition(frameNumber);
                    }
                }
            }
        }

        /// <summary>
        /// Event handler when the delete menu item is clicked.
        /// </summary>
        /// <param name="sender">Object sender.</param>
        /// <param name="e">Routed event argument.</param>
        private void MenuItem_Click_1(object sender, RoutedEventArgs e)
        {
            // Deletes the annotation on the flag's frame. In non-GUI mode no prompt is shown and
            // result stays Yes, so the deletion goes ahead. In GUI mode the prompt defaults to No.
            try
            {
                MenuItem menu = sender as MenuItem;
                AnnotationMarkerFlag flag = null;

                if (menu != null)
                {
                    //get the parent object.
                    flag = (menu.Parent as ContextMenu).PlacementTarget as AnnotationMarkerFlag;
                    if (flag != null)
                    {
                        MessageBoxResult result = MessageBoxResult.Yes;

                        if (AXPlayerController.Instance().isGUIMode())
                        {
                            result = MessageBox.Show("Do you really want to delete?",
                                                        "Confirmation",
                                                        MessageBoxButton.YesNo,
                                                        MessageBoxImage.Question,
                                                        MessageBoxResult.No);

                        }

                        //show dialog before performing deletion
                        if (result == MessageBoxResult.Yes)
                        {
                            if (flag.annotation.frameNumber != null)
                            {
                                long frameNumber = (long)flag.annotation.frameNumber;
                                // After deleting, the open annotation ID is reset to -1, a change
                                // to "annotations" is raised, and the list is marked as changed.
                                axPlayerController.annotations.DeleteAnnotation(frameNumber);
                                axPlayerController.annotations.annotationID = -1;
                                axPlayerController.annotations.OnPropertyChanged("annotations");
                                axPlayerController.annotations.AnnotationListChanged = true;
                            }
                        }
                    }
                }
            }
            catch (Npgsql.NpgsqlException ex)
            {
                // All four catch blocks do the same thing: log the error on the UI thread through
                // the dispatcher and mark the database connection as closed.
                Application.Current.Dispatcher.Invoke(new Action(
                                () => CommonControls.Code.MainPlayer.Database.cPostGresDatabase.LogError(ex)));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (System.IO.IOException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(
                                () => CommonControls.Code.MainPlayer.Database.cPostGresDatabase.LogError(ex)));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (DatabaseCOM.UnrecognisedPglException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(
                            () => CommonControls.Code.MainPlayer.Database.cPostGresDatabase.LogError(ex)));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(
                                () => CommonControls.Code.MainPlayer.Database.cPostGresDatabase.LogError(ex)));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
        }

        private void Label_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Label label = (Label)sender;
        }
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Pauses, then waits for the player position to reach the annotation frame, and finally
        /// moves to the flag's frame. The loop sleeps on the calling thread in 1 ms steps and gives
        /// up after 500 ms whether or not the positions match.
        /// </summary>
        private void annotationMarkerFlag_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {

            if (sender.GetType() == typeof(AnnotationMarkerFlag))
            {
                AnnotationMarkerFlag flag = (AnnotationMarkerFlag)sender;
                if (flag.annotation.frameNumber != null)
                {
                    long frameNumber = (long)flag.annotation.frameNumber;

                    //show the annotation details
                    axPlayerController.Pause();

                    //Here we need to check that the player has reached the position of the current annotation
                    //otherwise it will jump to the end of file.
                    DateTime startTime = DateTime.Now;
                    while (axPlayerController.currentPosition != axPlayerController.annotations.annotationFrame &&
                        ((DateTime.Now - startTime) < TimeSpan.FromMilliseconds(500)))
                    {
                        System.Threading.Thread.Sleep(1);
                    }
                    axPlayerController.PlayIfStoppedAndGoToPosition(frameNumber);
                }
            }
        }

        private void MenuItem_Unchecked(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Set to true only inside CheckMenuItem, so a priority check made by code updates the menu
        /// state without writing a priority change.
        /// </summary>
        private bool m_bDontUpdatePriority = false;

        /// <summary>
        /// Priority items sit under one parent MenuItem inside the context menu. Checking one
        /// clears its siblings, which makes them behave as a single choice, and the unchecked
        /// handler does nothing.
        /// </summary>
        private void MenuItem_Checked(object sender, RoutedEventArgs e)
        {
            try
            {
                if (sender != null)
                {
                    MenuItem item = (MenuItem)sender;

                    //get parent menu
                    MenuItem parent = (MenuItem)item.Parent;

                    if (parent != null)
                    {
                        //uncheck sibling items.
                        foreach (MenuItem child in parent.Items)
                        {
                            if (child != item)
                            {
                                child.IsChecked = false;
                            }
                        }

                        if (m_bDontUpdatePriority == false)
                        {
                            //get the priority
                            short iPriority = Convert.ToInt16(item.Tag);

                            //get the annotation marker
                            ContextMenu menu = (ContextMenu)parent.Parent;
                            if (menu != null)
                            {
                                AnnotationMarkerFlag marker = menu.PlacementTarget as AnnotationMarkerFlag;
                                if (marker != null)
                                {
                                    //get the annotation
                                    Annotation annotation = marker.annotation;

                                    //call priority change function
                                    axPlayerController.annotations.SetPriority(new AnnotationPriority
                                    {
                                        AnnotationID = annotation.AnnotationID,
                                        Priority = iPriority
                                    });
                                }
                            }
                        }
                    }
                }
            }
            catch (Npgsql.NpgsqlException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(
                                () => CommonControls.Code.MainPlayer.Database.cPostGresDatabase.LogError(ex)));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (System.IO.IOException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(
                                () => CommonControls.Code.MainPlayer.Database.cPostGresDatabase.LogError(ex)));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (DatabaseCOM.UnrecognisedPglException ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(
                            () => CommonControls.Code.MainPlayer.Database.cPostGresDatabase.LogError(ex)));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
            catch (Exception ex)
            {
                Application.Current.Dispatcher.Invoke(new Action(
                                () => CommonControls.Code.MainPlayer.Database.cPostGresDatabase.LogError(ex)));
                axPlayerController.annotations.CurrentConnectionOpen = false;
            }
        }

        private void CheckMenuItem(MenuItem menuItemByName)
        {
            // IsChecked raises Checked synchronously, so the guard is already true while
            // MenuItem_Checked runs. If the item is already checked, no event fires.
            m_bDontUpdatePriority = true;
            menuItemByName.IsChecked = true;
            m_bDontUpdatePriority = false;
        }

        /// <summary>
        /// Because the menu is shared, the checks must be reset for each flag. The item named
        /// "Priority" plus the annotation's priority is checked (priority 3 looks for "Priority3"),
        /// which clears its siblings. If no such item exists, Priority1 through Priority12 are all
        /// unchecked.
        /// </summary>
        private void AnnotationContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            var marker = sender as AnnotationMarkerFlag;
            if (marker != null)
            {
                if (marker.annotation != null)
                {
                    var annotation = marker.annotation;
                    MenuItem item;
                    string sName = "Priority" + annotation.Priority.ToString();
                    item = LogicalTreeHelper.FindLogicalNode(AnnotationContextMenu, sName) as MenuItem;
                    if (item != null)
                    {
                        CheckMenuItem(item);
                    }
                    else
                    {
                        for (int i = 1; i <= 12; i++)
                        {
                            sName = "Priority" + i.ToString();
                            item = LogicalTreeHelper.FindLogicalNode(AnnotationContextMenu, sName) as MenuItem;
                            if (item != null)
                            {
                                item.IsChecked = false;
                            }
                        }
                    }
                }
            }
        }
    }
}
