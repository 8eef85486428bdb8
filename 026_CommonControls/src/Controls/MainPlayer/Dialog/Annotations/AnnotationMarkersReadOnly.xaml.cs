/*
 * Draws one AnnotationMarkerFlag on AnnotationsCanvas for each annotation held by the shared
 * player controller, and seeds those annotations from imported report data. For every non-generic
 * import record, the start frame and a distinct end frame are inserted as annotations, and then
 * the canvas is rebuilt. The field m_iCurrentHighlightedFrame records the selected marker. That
 * marker gets z-index 1000000, while every other marker uses its frame number as its z-index.
 * Marker clicks and the context menu pass a frame out through OnMarkersClickEvent, and
 * AnnotationTabsClickEvent passes one back in to be highlighted. The controller subscriptions are
 * dropped on Unloaded and restored on Loaded.
 */
using CommonControls.Code.MainPlayer.AnnotationProject;
using static CommonControls.Code.MainPlayer.AnnotationProject.Import3rdPartyReportHelper;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for AnnotationMarkersReadOnly.xaml
    /// </summary>
    public partial class AnnotationMarkersReadOnly : UserControl
    {
        /// <summary>
        /// Taken from the shared player controller. Its PropertyChanged and
        /// AnnotationTabsClickEvent are subscribed in the constructor, removed when the control
        /// unloads and subscribed again when it loads.
        /// </summary>
        public AXPlayerController axPlayerController { get; set; }

        /// <summary>
        /// Frame of the marker currently highlighted, or -1 when none is. It is kept through canvas
        /// redraws, so the redrawn marker can be highlighted again.
        /// </summary>
        int m_iCurrentHighlightedFrame = -1;

        public AnnotationMarkersReadOnly()
        {
            axPlayerController = AXPlayerController.Instance();
            InitializeComponent();

            axPlayerController.PropertyChanged += new PropertyChangedEventHandler(AxPlayerController_PropertyChanged);
            axPlayerController.annotations.AnnotationTabsClickEvent += Annotations_AnnotationTabsClickEvent;
            Loaded += AnnotationMarkersReadOnly_Loaded;
            Unloaded += AnnotationMarkersReadOnly_Unloaded;

            // Processes any import data the controller already holds, so a control created after
            // an import still shows its markers.
            HandleImportedReportDatas();
        }

        private void Annotations_AnnotationTabsClickEvent(object sender, int e)
        {
            HighlightAnnotationMarker(e);
        }
        /// <summary>
        /// Does nothing for a negative frame or for a frame with no marker on the canvas. Otherwise
        /// it clears the previous highlight, points the annotations' selected index at this frame,
        /// and lifts this marker above others whose frame-number z-index is below 1000000.
        /// </summary>
        public void HighlightAnnotationMarker(int iFrameNumber)
        {
            if (iFrameNumber > -1)
            {

                int iCanvasPosition = this.GetCanvasPositionFromFrameNumber(iFrameNumber);

                if (iCanvasPosition > -1)
                {
                    UnhighlightCurrentAnnotationMarker();

                    //ensure the AX annotations are focussed on correct frame (in case we came here from video)
                    //if the frame is valid for editing, it has a annotation frame number that is the same as marker clicked on
                    axPlayerController.annotations.SelectedAnnotationIndex = axPlayerController.annotations.FindAnnotation(iFrameNumber);

                    //highlight the current marker
                    AnnotationMarkerFlag annotationMarker = (AnnotationMarkerFlag)(AnnotationsCanvas.Children[iCanvasPosition]);
                    {
                        if (annotationMarker != null)
                        {
                            annotationMarker.isHighlighted = true;
                            System.Windows.Controls.Panel.SetZIndex(annotationMarker, 1000000);
                            m_iCurrentHighlightedFrame = iFrameNumber;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Restores the z-index to the frame number, matching what DrawAnnotationMarker assigns.
        /// m_iCurrentHighlightedFrame itself is left unchanged here, and the next highlight
        /// overwrites it.
        /// </summary>
        public void UnhighlightCurrentAnnotationMarker()
        {
            if (m_iCurrentHighlightedFrame > -1)
            {
                int iCanvasPosition = this.GetCanvasPositionFromFrameNumber(m_iCurrentHighlightedFrame);
                if (iCanvasPosition > -1)
                {
                    AnnotationMarkerFlag annotationMarker = (AnnotationMarkerFlag)(AnnotationsCanvas.Children[iCanvasPosition]);
                    if (annotationMarker != null)
                    {
                        annotationMarker.isHighlighted = false;
                        System.Windows.Controls.Panel.SetZIndex(annotationMarker, annotationMarker.FrameNumber);
                    }
                }
            }
        }

        void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of importedReportDatas rebuilds the markers; all other controller
            // properties are ignored.
            if (e.PropertyName == "importedReportDatas")
            {
                HandleImportedReportDatas();
            }
        }

        /// <summary>
        /// Example: a record with level 3, start frame 100 and end frame 150 adds annotations at
        /// frames 100 and 150, both with priority 2. If the end also equals 100, only one
        /// annotation is added. If the start is null, nothing is added even when an end frame is
        /// given.
        /// </summary>
        void HandleImportedReportDatas()
        {
            ImportDatas importDatas = axPlayerController.importedReportDatas;
            // Clears the canvas and resets the highlight before the new annotations are added.
            Initialise();
            if (importDatas != null)
            {
                foreach (ImportData importData in importDatas.datas)
                {
                    if (!importData.isGeneric())
                    {
                        long? startFrameNo = importData.startFrameNo;
                        long? endFrameNo = importData.endFrameNo;

                        bool isStartEndFrameNoSpecified = startFrameNo != null && endFrameNo != null && startFrameNo != endFrameNo;

                        if (startFrameNo != null)
                        {
                            AddMarker((long)startFrameNo, importData.level - 1);
                        }
                        if (isStartEndFrameNoSpecified)
                        {
                            AddMarker((long)endFrameNo, importData.level - 1);
                        }
                    }
                }
                // Tells listeners of the annotations object that its list has changed.
                axPlayerController.annotations.OnPropertyChanged("annotations");
            }
            // Runs even when there is no import data, so the canvas is redrawn from whatever
            // annotations remain.
            Refresh();
        }

        public void Initialise()
        {
            ClearAnnotationMarkers();
        }

        /// <summary>
        /// Creates an annotation stamped with the current local time and an empty user. The static
        /// InsertAnnotation then places it in the controller's shared list.
        /// </summary>
        public void AddMarker(long iFrameNumber, int iPriority)
        {
            Annotation annotation = new Annotation
            {
                frameNumber = iFrameNumber,
                timeStamp = DateTime.Now.ToString("dd.MM.yyyy:HH:mm:ss.ff"),
                user = "",
                Priority = iPriority
            };

            Code.MainPlayer.Data.Annotations.InsertAnnotation(annotation, axPlayerController.annotations.annotations);
        }

        public void Refresh()
        {
            DrawAnnotationMarkers();
        }

        /// <summary>
        /// Rebuilds every marker from the controller's annotations. In annotation mode it then
        /// re-highlights the controller's annotationFrame, cast to int.
        /// </summary>
        public void DrawAnnotationMarkers()
        {
            AnnotationsCanvas.Children.Clear();

            if (axPlayerController.annotations != null && axPlayerController.annotations.annotations != null && axPlayerController.annotations.annotations.Count > 0)
            {
                foreach (Annotation annotation in axPlayerController.annotations.annotations)
                {
                    DrawAnnotationMarker(annotation);
                }
            }

            if (axPlayerController.AnnotationMode)
            {
                HighlightAnnotationMarker((int)axPlayerController.annotations.annotationFrame);
            }
        }

        /// <summary>
        /// Skips annotations with no frame number, and draws no marker at all when the media has
        /// exactly one frame. Width and height are read from the canvas's ActualWidth and
        /// ActualHeight at draw time, so markers drawn before layout get zero.
        /// </summary>
        public void DrawAnnotationMarker(Annotation annotation)
        {
            if (annotation.frameNumber != null)
            {
                long iFrameNumber = (long)annotation.frameNumber;
                if (axPlayerController.totalFrames == 1) return;

                AnnotationMarkerFlag annotationMarker = new AnnotationMarkerFlag(annotation);
                annotationMarker.MouseDown += annotationMarkerFlag_MouseDown;
                annotationMarker.DataContext = annotation;
                annotationMarker.AnnotationMarkerStripWidth = AnnotationsCanvas.ActualWidth;
                annotationMarker.Height = AnnotationsCanvas.ActualHeight;
                annotationMarker.FrameNumber = (int)iFrameNumber;
                annotationMarker.isHighlighted = false;
                // Using the frame number as the z-index makes later frames draw above earlier ones
                // where markers overlap.
                System.Windows.Controls.Panel.SetZIndex(annotationMarker, (int)iFrameNumber);

                AnnotationsCanvas.Children.Add(annotationMarker);
                // The tooltip is one-based: frame 0 shows as "Frame 1".
                annotationMarker.ToolTip = "Frame" + " " + (iFrameNumber + 1).ToString();
                // Every marker shares the same context menu, and MenuItem_Click finds the clicked
                // marker through its PlacementTarget.
                annotationMarker.ContextMenu = AnnotationContextMenu;

                //Highlight marker if it is the currently highlighted frame
                if (m_iCurrentHighlightedFrame == annotation.frameNumber)
                {
                    // The marker for the highlighted frame was just recreated, so the highlight
                    // and raised z-index are applied again to the new instance.
                    HighlightAnnotationMarker(m_iCurrentHighlightedFrame);
                }
            }
        }

        private void annotationMarkerFlag_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only the left button selects a frame; other buttons fall through to the context
            // menu.
            if (e.ChangedButton != MouseButton.Left)
                return;

            if (sender.GetType() == typeof(AnnotationMarkerFlag))
            {
                int frameNumber = ((AnnotationMarkerFlag)sender).FrameNumber;
                axPlayerController.annotations.OnMarkersClickEvent(new Code.MainPlayer.Data.Annotations.SelectFrameEventArgs() { FrameNumber = frameNumber });
            }
        }

        /// <summary>
        /// A linear scan that stops at the first marker with the given frame. It returns -1 when no
        /// marker matches, and the lowest index when several share a frame.
        /// </summary>
        private int GetCanvasPositionFromFrameNumber(int iFrameNumber)
        {
            bool bFound = false;
            int iFoundPosition = -1;
            for (int canvasIndex = 0; canvasIndex < AnnotationsCanvas.Children.Count && bFound == false; canvasIndex++)
            {
                AnnotationMarkerFlag annotationMarker = (AnnotationMarkerFlag)(AnnotationsCanvas.Children[canvasIndex]);
                if (annotationMarker != null)
                {
                    if (annotationMarker.FrameNumber == iFrameNumber)
                    {
                        bFound = true;
                        iFoundPosition = canvasIndex;
                    }
                }
            }

            return iFoundPosition;
        }

        private AnnotationMarkerFlag GetMarkerFromFrame(int iFrameNumber)
        {
            // Returns null when no marker on the canvas carries this frame.
            int iPosition = GetCanvasPositionFromFrameNumber(iFrameNumber);
            if (iPosition > -1)
            {
                return (AnnotationMarkerFlag)(AnnotationsCanvas.Children[iPosition]);
            }

            return null;
        }
        /// <summary>
        /// Removes all markers from the canvas and resets the highlighted frame
        /// </summary>
        public void ClearAnnotationMarkers()
        {
            m_iCurrentHighlightedFrame = -1;
            // Only the canvas is cleared; the controller's annotation list keeps its entries.
            AnnotationsCanvas.Children.Clear();
        }
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            AnnotationMarkerFlag marker = null;
            if (mi != null)
            {
                // PlacementTarget is the marker the shared menu was opened on, and its frame is
                // reported exactly as a left click would report it.
                marker = ((mi.Parent as ContextMenu).PlacementTarget as AnnotationMarkerFlag);
                if (marker != null)
                {
                    int frameNumber = marker.FrameNumber;
                    axPlayerController.annotations.OnMarkersClickEvent(new Code.MainPlayer.Data.Annotations.SelectFrameEventArgs() { FrameNumber = frameNumber });
                }
            }
        }

        private void Label_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void AnnotationMarkersReadOnly_Loaded(object sender, RoutedEventArgs e)
        {
            // Removing before adding leaves exactly one subscription, both after the constructor's
            // subscription and when Loaded fires again after an unload.
            axPlayerController.PropertyChanged -= AxPlayerController_PropertyChanged;
            axPlayerController.annotations.AnnotationTabsClickEvent -= Annotations_AnnotationTabsClickEvent;
            axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged;
            axPlayerController.annotations.AnnotationTabsClickEvent += Annotations_AnnotationTabsClickEvent;
        }

        private void AnnotationMarkersReadOnly_Unloaded(object sender, RoutedEventArgs e)
        {
            axPlayerController.PropertyChanged -= AxPlayerController_PropertyChanged;
            axPlayerController.annotations.AnnotationTabsClickEvent -= Annotations_AnnotationTabsClickEvent;
        }

        /// <summary>
        /// Pauses playback, then polls every millisecond for up to 500 ms, on the calling thread,
        /// until currentPosition equals annotationFrame. After that it jumps to the marker's frame
        /// number.
        /// </summary>
        private void annotationMarkerFlag_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (sender.GetType() == typeof(AnnotationMarkerFlag))
            {
                AnnotationMarkerFlag annotationFlag = (AnnotationMarkerFlag)sender;
                if (annotationFlag.annotation.frameNumber.HasValue)
                {
                    long iFrameInMS = (long)annotationFlag.annotation.frameNumber;
                    axPlayerController.Pause();

                    DateTime startWait = DateTime.Now;
                    while (axPlayerController.currentPosition != axPlayerController.annotations.annotationFrame
                        && DateTime.Now - startWait < TimeSpan.FromMilliseconds(500))
                    {
                        Thread.Sleep(1);
                    }

                    axPlayerController.PlayIfStoppedAndGoToPosition(iFrameInMS);
                }
            }
        }
    }
}
