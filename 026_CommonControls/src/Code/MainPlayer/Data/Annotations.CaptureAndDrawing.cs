/*
 * Keeps the observable state for annotations, data detections and selection on the player, exposes
 * simple On... methods that raise its events, and renders annotation shapes over a grabbed video
 * frame. A frame is captured on the UI dispatcher with the player overlay turned off for the grab.
 * The frame bitmap becomes the background of a WPF Canvas, and DrawShapesToCanvas and DrawShape
 * add one child element per shape, sizing them in pixels or from percentages depending on the grab
 * mode. The canvas is then turned back into a GDI bitmap, which is copied to the clipboard or
 * scaled and JPEG-encoded into thumbnail bytes. Each property setter returns early when the new
 * value equals the old one, so change notifications fire only on real changes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using static CommonControls.Code.MainPlayer.Data.AnnotationsXML;
using CommonControls.Controls.MainPlayer.Dialog.Annotations;
using IrisServer;
using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using IXVELIO.Object;
using IXVELIO.Util;
using Point = System.Windows.Point;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class Annotations : ObjectWithNotifyChanges
    {
        /// <summary>
        /// When the Data Detection is updated through the dialog we have to update the count accordingly
        /// </summary>
        /// <param name="DDCount"></param>
        /// <param name="sOld">Old Data Detection Type</param>
        /// <param name="sNew">New Data Detection Type</param>
        public void UpdateDataDetectionCount(Dictionary<string, int> DDCount, string sOld, string sNew)
        {
            // A null dictionary means there is nothing to adjust, so the method returns without
            // touching any type.
            if (DDCount == null)
                return;

            // The old type's count drops only if the type is present and above zero, so a count
            // never goes below zero and an unknown old type adds no key.
            if (sOld != null && DDCount.TryGetValue(sOld, out int oldValue) && oldValue > 0)
            {
                DDCount[sOld] = oldValue - 1;
            }

            //if it is a new category ensure we set it to 0, else increment the current value by 1
            if (sNew != null)
            {
                // A type is known if groupedDataDetectionsTypes has an entry with that
                // dataDetectionType. A null collection makes the ?. chain yield null, and null ==
                // true is false, so the type is then treated as new.
                if (this.groupedDataDetectionsTypes?.Cast<DataDetectionTypeAndGroup>().Any(x => x.dataDetectionType == sNew) == true)
                {
                    // TryGetValue leaves Value at 0 when the key is missing, so a known type
                    // without an entry starts at 1. Example: with {"A":2}, old "A" and a known new
                    // "B" that has no entry, the result is A=1, B=1.
                    DDCount.TryGetValue(sNew, out int Value);

                    DDCount[sNew] = Value + 1;
                }
                else
                {
                    // An unknown type is written as 0 and overwrites any count already stored
                    // under that key. Example: {"C":5} with a new, ungrouped "C" becomes {"C":0}.
                    DDCount[sNew] = 0;
                }
            }
        }

        private Dictionary<string, int> _DataDetectionCount;
        /// <summary>
        /// Stores the number of Data Detection
        /// </summary>
        public Dictionary<string, int> DataDetectionCount
        {
            get { return _DataDetectionCount; }
            set
            {
                // Dictionary equality here is reference equality, so reassigning the same instance
                // raises nothing. UpdateDataDetectionCount changes the dictionary in place and
                // also raises no notification.
                if (Equals(_DataDetectionCount, value))
                    return;

                _DataDetectionCount = value;
                OnPropertyChanged("DataDetectionCount");
            }
        }

        private ObservableCollection<AnnotationsXML.ImportedAnnotation> _dataDetections;
        /// <summary>
        /// This collection is handed out by reference in GetDataDetectionAnnotationsAndList,
        /// together with dataDetectionTypes.
        /// </summary>
        public ObservableCollection<AnnotationsXML.ImportedAnnotation> dataDetections
        {
            get { return _dataDetections; }
            set
            {
                if (Equals(_dataDetections, value))
                    return;

                _dataDetections = value;
                OnPropertyChanged("dataDetections");
            }
        }

        private ObservableCollection<AnnotationTimings> _annotationsTimings;
        public ObservableCollection<AnnotationTimings> annotationsTimings
        {
            get { return _annotationsTimings; }
            set
            {
                if (Equals(_annotationsTimings, value))
                    return;

                _annotationsTimings = value;
                OnPropertyChanged("annotationsTimings");
            }
        }

        private ObservableCollection<Annotation> _annotations;
        public ObservableCollection<Annotation> annotations
        {
            get { return _annotations; }
            set
            {
                if (Equals(_annotations, value))
                    return;

                _annotations = value;
                // The two availability properties are raised along with annotations because they
                // depend on the collection, so bindings re-read them when it is replaced.
                OnPropertyChanged("prevAnnotationAvailable");
                OnPropertyChanged("nextAnnotationAvailable");
                OnPropertyChanged("annotations");
            }
        }

        private List<Annotation> _syncedAnnotations;
        public List<Annotation> syncedAnnotations
        {
            get { return _syncedAnnotations; }
            set
            {
                if (Equals(_syncedAnnotations, value))
                    return;

                _syncedAnnotations = value;
                OnPropertyChanged("syncedAnnotations");
            }
        }

        private List<AnnotationsXML.ImportedAnnotation> _syncedDataDetections;
        public List<AnnotationsXML.ImportedAnnotation> syncedDataDetections
        {
            get { return _syncedDataDetections; }
            set
            {
                if (Equals(_syncedDataDetections, value))
                    return;

                _syncedDataDetections = value;
                OnPropertyChanged("syncedDataDetections");
            }
        }

        /// <summary>
        /// Get a List of the Data Detection Types and add it to the possible types if it doesn't already exist.
        /// This lists has be to hardcoded to 'Undefined' at the start so that  it is the first item.
        /// </summary>
        /// <param name="annotations">List of Annotations</param>
        /// <returns></returns>
        public List<string> AddToDataDetectionsListFromAnnotations(ObservableCollection<Annotation> annotations)
        {
            // annotations must be non-null. Each annotation's DataDetectionList is merged into
            // dataDetectionTypes without duplicates, in first-seen order.
            foreach (Annotation annotation in annotations)
            {
                if (annotation.DataDetections != null && annotation.DataDetections.DataDetectionList != null)
                {
                    foreach (string dataDetectionType in annotation.DataDetections.DataDetectionList)
                    {
                        // The list is created lazily on the first type found. If it was null and
                        // no annotation has any types, it stays null and the method returns null.
                        if (this.dataDetectionTypes == null)
                        {
                            this.dataDetectionTypes = new List<string>();
                            this.dataDetectionTypes.Add(dataDetectionType);
                        }
                        else if(!this.dataDetectionTypes.Contains(dataDetectionType))
                        {
                            this.dataDetectionTypes.Add(dataDetectionType);
                        }
                    }
                }
            }

            // 'Undefined' is inserted at index 0 only when it is missing. If it is already in the
            // list at another index, it stays where it is.
            if (this.dataDetectionTypes != null && !this.dataDetectionTypes.Contains(sUndefinedDataDetectionType))
            {
                this.dataDetectionTypes.Insert(0, sUndefinedDataDetectionType);
            }

            // Returns the shared dataDetectionTypes instance, so callers that modify it modify the
            // field.
            return this.dataDetectionTypes;
        }


        public AnnotationsListWithDataDetectionTypes GetAnnotationsListWithDataDetectionTypes()
        {
            // The bundle shares the annotations collection reference. The grouped types are copied
            // into a new list, and Cast throws if any element is not a DataDetectionTypeAndGroup.
            AnnotationsListWithDataDetectionTypes annotationsList = new AnnotationsListWithDataDetectionTypes();
            annotationsList.annotations = this.annotations;
            if (this.groupedDataDetectionsTypes != null)
            {
                annotationsList.dataDetectionTypes = this.groupedDataDetectionsTypes.Cast<DataDetectionTypeAndGroup>().ToList();
            }
            else
            {
                annotationsList.dataDetectionTypes = null;
            }
            return annotationsList;
        }

        public AnnotationsXML.DataDetectionAnnotationsAndList GetDataDetectionAnnotationsAndList()
        {
            // Both members are the live references held by this object, not snapshots.
            return new DataDetectionAnnotationsAndList
            {
                dataDetectionAnnotations = this.dataDetections,
                dataDetectionList = this.dataDetectionTypes
            };
        }

        public long annotationFrame
        {
            get { return m_iAnnotationFrame; }
            set
            {
                // Notifies only when the frame number actually changes.
                if (m_iAnnotationFrame == value)
                    return;

                m_iAnnotationFrame = value;
                OnPropertyChanged("annotationFrame");
            }
        }

        private List<Annotation> _annotationsAtCurrentPos;
        public List<Annotation> annotationsAtCurrentPos
        {
            get { return _annotationsAtCurrentPos; }
            set
            {
                if (Equals(_annotationsAtCurrentPos, value))
                    return;

                _annotationsAtCurrentPos = value;
                OnPropertyChanged("annotationsAtCurrentPos");
            }
        }

        private bool _standardAnnotationsAtSamePosition;
        public bool standardAnnotationsAtSamePosition
        {
            get { return _standardAnnotationsAtSamePosition; }
            set
            {
                if (_standardAnnotationsAtSamePosition == value)
                    return;

                _standardAnnotationsAtSamePosition = value;
                OnPropertyChanged("standardAnnotationsAtSamePosition");
            }
        }

        public long annotationID
        {
            get { return m_iAnnotationID; }
            set
            {
                if (m_iAnnotationID == value)
                    return;

                m_iAnnotationID = value;
                OnPropertyChanged("annotationID");
                // Setting the ID to -1 also clears AnnotationIndexAtCurrentPos, which raises the
                // prev/next availability notifications through that setter.
                if (value == -1)
                {
                    AnnotationIndexAtCurrentPos = null;
                }
            }
        }
        private long _dataDetectionID;
        public long dataDetectionID
        {
            get { return _dataDetectionID; }
            set
            {
                if (_dataDetectionID == value)
                    return;

                _dataDetectionID = value;
                OnPropertyChanged("dataDetectionID");
            }
        }

        private bool m_bUseDatabase;
        public bool UseDatabase
        {
            get { return m_bUseDatabase; }
            set
            {
                if (m_bUseDatabase == value)
                    return;

                m_bUseDatabase = value;
                OnPropertyChanged("UseDatabase");
            }
        }

        private int? _SelectedAnnotationIndex;
        public int? SelectedAnnotationIndex
        {
            get
            {
                return _SelectedAnnotationIndex;
            }
            set
            {
                // object.Equals on the nullable values treats null and null as equal, so clearing
                // an already-empty selection raises nothing.
                if (object.Equals(_SelectedAnnotationIndex, value))
                {
                    return;
                }
                _SelectedAnnotationIndex = value;
                OnPropertyChanged("SelectedAnnotationIndex");
            }
        }
        #region prev and next annotations
        private int? m_iAnnotationIndex;
        public int? AnnotationIndexAtCurrentPos
        {
            get { return m_iAnnotationIndex; }
            set
            {
                // Compares through the getter, which returns the backing field, so this is the
                // same early-out check as in the other setters.
                if (object.Equals(AnnotationIndexAtCurrentPos, value))
                    return;

                m_iAnnotationIndex = value;
                // The prev/next availability flags depend on this index, so they are re-raised
                // whenever it moves.
                OnPropertyChanged("prevAnnotationAvailable");
                OnPropertyChanged("nextAnnotationAvailable");
                OnPropertyChanged("AnnotationIndexAtCurrentPos");
            }
        }
        #endregion

        // held as object so that the type loads without WPF
        private object _annotationDrawing;
        /// <summary>
        /// Casts the stored object back to AnnotationControl on every read; a null field reads as
        /// null.
        /// </summary>
        private AnnotationControl m_annotationDrawing
        {
            get { return (AnnotationControl)_annotationDrawing; }
            set { _annotationDrawing = value; }
        }
        public AnnotationControl annotationDrawing
        {
            get { return m_annotationDrawing; }
            set
            {
                // Reference comparison of the controls; assigning the same control again raises no
                // notification.
                if (object.Equals(m_annotationDrawing, value))
                    return;

                m_annotationDrawing = value;
                OnPropertyChanged("annotationDrawing");
            }
        }
  
        public event EventHandler<NewAnnotationEventArgs> NewAnnotationEvent;

        /// <summary>
        /// The null check skips raising when nobody is subscribed. Handlers run synchronously on
        /// the caller's thread, and the On... methods below follow the same pattern for their
        /// events.
        /// </summary>
        public void OnNewAnnotation(NewAnnotationEventArgs args)
        {
            if (NewAnnotationEvent != null)
            {
                NewAnnotationEvent(this, args);
            }
        }

        public event EventHandler<EventArgs> ReconnectDBEvent;
        public void OnReconnectDB(EventArgs args)
        {
            if (ReconnectDBEvent != null)
            {
                ReconnectDBEvent(this, args);
            }
        }

        public event EventHandler<AddAssetToProjectEventArgs> AddAssetToProjectEvent;
        public void OnAddAssetToProject(AddAssetToProjectEventArgs args)
        {
            if (AddAssetToProjectEvent != null)
            {
                AddAssetToProjectEvent(this, args);
            }
        }

        public event EventHandler<AddAssetToAnnotationMessagesEventArgs> AddAssetToAnnotationMessagesEvent;
        public void OnAddAssetToAnnotationMessages(AddAssetToAnnotationMessagesEventArgs args)
        {
            if (AddAssetToAnnotationMessagesEvent != null)
            {
                AddAssetToAnnotationMessagesEvent(this, args);
            }
        }

        public event EventHandler<AddAssetToGeneralAnnotationMessagesEventArgs> AddAssetToGeneralAnnotationMessagesEvent;
        public void OnAddAssetToGeneralAnnotationMessages(AddAssetToGeneralAnnotationMessagesEventArgs args)
        {
            if (AddAssetToGeneralAnnotationMessagesEvent != null)
            {
                AddAssetToGeneralAnnotationMessagesEvent(this, args);
            }
        }
        public event EventHandler<EventArgs> SyncAnnotationEvent;
        public void OnSyncAnnotation(EventArgs args)
        {
            if (SyncAnnotationEvent != null)
            {
                SyncAnnotationEvent(this, args);
            }
        }

        public event EventHandler<NewAnnotationMessagesEventArgs> NewAnnotationMessagesEvent;
        /// <summary>
        /// Send annotation messages to IrisClient
        /// </summary>
        /// <param name="args"></param>
        public void OnNewAnnotationMessage(NewAnnotationMessagesEventArgs args)
        {
            if (NewAnnotationMessagesEvent != null)
            {
                NewAnnotationMessagesEvent(this, args);
            }
        }
        /// <summary>
        /// Temporarily disable overlay
        /// </summary>
        /// <param name="axPlayerController"></param>
        private bool TemporarilyDisableOverlays(AXPlayerController axPlayerController)
        {
            // Reports whether the overlay was on before the call, so the caller can restore
            // exactly that state afterwards.
            bool bPCOverlayEnabled = axPlayerController.OverlayIsEnable(AXPlayerWrapper.OverlayFlag.Enable);
            if (bPCOverlayEnabled)
                axPlayerController.OverlaySet(AXPlayerWrapper.OverlayFlag.Enable, false);
            return bPCOverlayEnabled;
        }
        /// <summary>
        /// Restore overlay
        /// </summary>
        /// <param name="axPlayerController"></param>
        /// <param name="bPCOverlayEnabled"></param>
        private void RestoreOverlay(AXPlayerController axPlayerController, bool bPCOverlayEnabled)
        {
            // Only turns the overlay back on; an overlay that was already off before the capture
            // stays off.
            if (bPCOverlayEnabled)
                axPlayerController.OverlaySet(AXPlayerWrapper.OverlayFlag.Enable, bPCOverlayEnabled);
        }

        /// <summary>
        /// Calls AxPlayerController to capture bitmap of video then annotations are added
        /// </summary>
        /// <returns></returns>
        public Bitmap CaptureAnnotationScreen(AXPlayerController.eScreenGrabMode mode, AXPlayerController axPlayerController = null)
        {

            // Falls back to the shared controller instance when none is supplied.
            if (axPlayerController == null)
                axPlayerController = AXPlayerController.Instance();

            Bitmap bitmap = null;
            // The grab, the Canvas rendering and the clipboard write all run through
            // Dispatcher.Invoke on the UI thread. Invoke blocks until the work finishes, so bitmap
            // is assigned before it is returned.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    // The overlay is turned off before the grab so the frame file is produced
                    // without it; the finally block below puts it back.
                    bool bPCOverlayEnabled = TemporarilyDisableOverlays(axPlayerController);
                    try
                    {
                    // The controller returns a path to a bitmap file, which the string overload
                    // reads and composites with annotationDrawingShapes.
                    string sBitmapFile = axPlayerController.GetScreenBitmap(mode);
                    bitmap = CaptureAnnotationScreen(sBitmapFile, mode);
                    if (bitmap != null)
                    {
                        // As a side effect, every successful capture replaces the clipboard
                        // contents with the composited image.
                        System.Windows.Forms.Clipboard.SetImage(bitmap);
                    }
                    // The temporary frame file is removed after use. Any failure here, including a
                    // null path, is swallowed so it cannot discard the bitmap that was already
                    // produced.
                    try
                    {
                        File.Delete(sBitmapFile);
                    }
                    catch (Exception)
                    {

                    }
                    }
                    finally
                    {
                        // Runs even if the grab or rendering throws, so the overlay is never left
                        // turned off by a failed capture.
                        RestoreOverlay(axPlayerController, bPCOverlayEnabled);
                    }
                }
            );
            return bitmap;
        }

        /// <summary>
        /// Captures current annotation screen as thumbnail bytes (640px width, 90% JPEG quality)
        /// </summary>
        /// <param name="targetWidth">Target width in pixels (default 640)</param>
        /// <returns>Thumbnail bytes or null</returns>
        public byte[] CaptureAnnotationThumbnailBytes(int targetWidth = 640, AXPlayerController axPlayerController = null)
        {
            // ACTUAL_SIZE draws shapes from their percentage positions over the full frame. The
            // bitmap is handed over to ConvertBitmapToThumbnailBytes, which disposes it, and the
            // clipboard is also updated.
            Bitmap bitmap = CaptureAnnotationScreen(AXPlayerController.eScreenGrabMode.ACTUAL_SIZE, axPlayerController);
            return ConvertBitmapToThumbnailBytes(bitmap, targetWidth);
        }

        /// <summary>
        /// Captures annotation as thumbnail using source bitmap from current video player
        /// This is used when capturing annotations from new annotation messages when the video may not currently be playing
        /// </summary>
        /// <param name="sourceBitmap">Source bitmap of the video frame</param>
        /// <param name="iAnnotationID">Annotation ID to capture</param>
        /// <param name="targetWidth">Target width in pixels default 640</param>
        /// <param name="mode">Screen grab mode (default ACTUAL_SIZE)</param>
        /// <returns>Thumbnail bytes or null if annotation not found</returns>
        public byte[] CaptureAnnotationThumbnailBytesFromBitmap(
            Bitmap sourceBitmap,
            int iAnnotationID,
            int targetWidth = 640,
            AXPlayerController.eScreenGrabMode mode = AXPlayerController.eScreenGrabMode.ACTUAL_SIZE)
        {
            // When the ID has no index, or the index is out of range, the raw frame is thumbnailed
            // without any shapes drawn on it.
            var index = FindAnnotationByID(iAnnotationID);
            if (index == null || annotations == null || annotations.Count <= index)
            {
                // In this fallback the caller's sourceBitmap is passed straight to
                // ConvertBitmapToThumbnailBytes, which disposes it, so the caller must not use it
                // afterwards.
                return ConvertBitmapToThumbnailBytes(sourceBitmap, targetWidth);
            }

            Annotation annotation = annotations[index.Value];
            // Uses the annotation's own annotationDrawings, not the current
            // annotationDrawingShapes, so the stored annotation is drawn even when it is not on
            // screen. sourceBitmap is not disposed on this path.
            Bitmap bitmap = CaptureAnnotationScreen(sourceBitmap, annotation.annotationDrawings, mode);
            // The composited bitmap is new and is consumed and disposed by the conversion.
            return ConvertBitmapToThumbnailBytes(bitmap, targetWidth);
        }

        public byte[] ConvertBitmapToThumbnailBytes(Bitmap bitmap, int targetWidth)
        {
            // A null bitmap, for example from a failed capture, gives null bytes instead of an
            // exception.
            if (bitmap == null)
            {
                return null;
            }

            // Takes ownership of the incoming bitmap and disposes it when encoding finishes.
            using (bitmap)
            {
                // Keeps the aspect ratio with integer arithmetic, multiplying before dividing.
                // Example: 1920x1080 at width 640 gives 1080*640/1920 = 360.
                int height = bitmap.Height * targetWidth / bitmap.Width;

                // The Bitmap(Image, Size) constructor scales the source into a new bitmap of the
                // requested size.
                using (var resizedBitmap = new System.Drawing.Bitmap(bitmap, new System.Drawing.Size(targetWidth, height)))
                {
                    using (var ms = new MemoryStream())
                    {
                        // Find JPEG encoder
                        ImageCodecInfo jpegEncoder = null;
                        // Looks up the installed JPEG codec by format GUID, because an explicit
                        // quality parameter needs a codec object.
                        foreach (var encoder in ImageCodecInfo.GetImageEncoders())
                        {
                            if (encoder.FormatID == ImageFormat.Jpeg.Guid)
                            {
                                jpegEncoder = encoder;
                                break;
                            }
                        }

                        if (jpegEncoder != null)
                        {
                            using (var encoderParams = new EncoderParameters(1))
                            {
                                // The Quality parameter takes a long, and 90 trades file size
                                // against visible compression.
                                encoderParams.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.Quality, 90L);
                                resizedBitmap.Save(ms, jpegEncoder, encoderParams);
                            }
                        }
                        else
                        {
                            // Fallback to default JPEG if encoder not found
                            resizedBitmap.Save(ms, ImageFormat.Jpeg);
                        }

                        // ToArray copies the encoded bytes out before the stream is disposed.
                        return ms.ToArray();
                    }
                }
            }
        }

        private Canvas CaptureAnnotationScreenToCanvas(string sBitmapFile, ObservableCollection<AnnotationDrawingShape> shapes, AXPlayerController.eScreenGrabMode mode)
        {
            // Without a file path there is nothing to render, so the caller receives null.
            if (sBitmapFile == null)
                return null;

            // The loaded Bitmap is disposed when the method returns. The canvas keeps its own
            // decoded copy of the pixels, made with the OnLoad cache option below.
            using (Bitmap sourceBitmap = IXVELIO.Util.ImageHelper.ReadBMPFileIntoBitmap(sBitmapFile))
            {
                return CaptureAnnotationScreenToCanvas(sourceBitmap, shapes, mode);
            }
        }

        private Canvas CaptureAnnotationScreenToCanvas(Bitmap sourceBitmap, ObservableCollection<AnnotationDrawingShape> shapes, AXPlayerController.eScreenGrabMode mode)
        {
            if (sourceBitmap == null)
                return null;

            Canvas sourceCanvas = new Canvas();
            sourceCanvas.ClipToBounds = true;//Could happen that annotations are moved outside the video area

            BitmapImage bitmapImage = new BitmapImage();
            // The GDI bitmap is re-encoded as BMP in memory so WPF can decode it. OnLoad decodes
            // the whole stream during EndInit, which lets the stream be disposed right after, and
            // Freeze makes the image immutable.
            using (MemoryStream ms = new MemoryStream())
            {
                sourceBitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Bmp);
                ms.Position = 0;
                bitmapImage.BeginInit();
                bitmapImage.CacheOption = BitmapCacheOption.OnLoad;
                bitmapImage.StreamSource = ms;
                bitmapImage.EndInit();
                bitmapImage.Freeze();
            }
            ImageBrush imageBrush = new ImageBrush();
            imageBrush.ImageSource = bitmapImage;


            // The canvas is sized to the frame's pixel dimensions, so one canvas unit equals one
            // frame pixel.
            sourceCanvas.Width = sourceBitmap.Width;
            sourceCanvas.Height = sourceBitmap.Height;

            sourceCanvas.Background = imageBrush;

            int newWidth = (int)sourceCanvas.Width;
            int newHeight = (int)sourceCanvas.Height;
            // ACTUAL_SIZE maps percentage positions onto the full canvas through a Resize at 0,0.
            // DISPLAY_SIZE uses the shapes' absolute coordinates scaled by dpi. Any other mode
            // gives a canvas with only the frame background.
            if (mode == AXPlayerController.eScreenGrabMode.ACTUAL_SIZE)
            {
                Resize resize = new Resize();

                resize.left = 0;
                resize.top = 0;
                resize.width = newWidth;
                resize.height = newHeight;

                DrawShapesToCanvas(sourceCanvas, shapes, resize);
            }
            else if (mode == AXPlayerController.eScreenGrabMode.DISPLAY_SIZE)
            {
                DrawShapesToCanvas(sourceCanvas, shapes);
            }

            return sourceCanvas;
        }

        /// <summary>
        /// Creates complete rendering of video also renders shapes to it.
        /// </summary>
        /// <param name="sBitmapFile">Bitmapfile to video bitmap</param>
        /// <param name="mode">Screen grab mode</param>
        public System.Drawing.Bitmap CaptureAnnotationScreen(string sBitmapFile, AXPlayerController.eScreenGrabMode mode)
        {
            if (sBitmapFile != null)
            {
                // Renders the shapes currently held in annotationDrawingShapes. A null canvas,
                // from an unreadable file, ends in null.
                Canvas canvasImage = CaptureAnnotationScreenToCanvas(sBitmapFile, this.annotationDrawingShapes, mode);
                if (canvasImage != null)
                    return IXVELIO.Util.ImageHelper.CanvasToBitmap(canvasImage);
            }

            return null;
        }

        public System.Drawing.Bitmap CaptureAnnotationScreen(Bitmap sourceBitmap, ObservableCollection<AnnotationDrawingShape> shapes, AXPlayerController.eScreenGrabMode mode)
        {
            if (sourceBitmap != null)
            {
                // Same pipeline as the file overload, but with a bitmap already in memory and an
                // explicit shape collection; sourceBitmap is not disposed here.
                Canvas canvasImage = CaptureAnnotationScreenToCanvas(sourceBitmap, shapes, mode);

                if (canvasImage != null)
                    return IXVELIO.Util.ImageHelper.CanvasToBitmap(canvasImage);
            }

            return null;
        }

        public System.Windows.Media.Imaging.RenderTargetBitmap CaptureAnnotationScreenToRenderBitmap(string sBitmapFile)
        {
            if (sBitmapFile != null)
            {
                // Always renders at ACTUAL_SIZE, so shapes are placed from their percentage
                // fields, and the result stays a WPF RenderTargetBitmap.
                Canvas canvasImage = CaptureAnnotationScreenToCanvas(sBitmapFile, this.annotationDrawingShapes, AXPlayerController.eScreenGrabMode.ACTUAL_SIZE);

                System.Windows.Media.Imaging.RenderTargetBitmap bitmap = IXVELIO.Util.ImageHelper.CanvasToRenderBitmap(canvasImage);

                System.Drawing.Bitmap img = IXVELIO.Util.ImageHelper.CanvasToBitmap(canvasImage);
                return bitmap;
            }

            return null;
        }

        public void DrawShapesToCanvas(Canvas canvas, ObservableCollection<AnnotationDrawingShape> shapes, Resize resize = null)
        {
            if (canvas != null)
            {
                // Existing children are removed first, so the canvas ends up holding only the
                // shapes from this call.
                canvas.Children.Clear();

                if (shapes != null)
                {
                    foreach (AnnotationDrawingShape shape in shapes)
                    {
                        // colour is a comma-separated decimal "R,G,B" string; for example
                        // "255,0,0" is red. Convert.ToByte throws for parts outside 0–255, and
                        // fewer than three parts throws when they are indexed.
                        string[] colors = shape.colour.Split(',');
                        // Without a Resize, absolute coordinates and the scaled font size are
                        // multiplied by dpiX/dpiY. Example: StartX 100 with dpiX 1.25 gives 125.
                        double dblX = shape.StartX * dpiX;
                        double dblY = shape.StartY * dpiY;
                        double dblWidth = shape.Width * dpiX;
                        double dblLength = shape.Length * dpiY;
                        int iFontSize = (int)(shape.ScaledFontSize * dpiY);
                        string sText = shape.Text;

                        if (resize != null)
                        {
                            // With a Resize, percentage fields are multiplied by the target size
                            // and offset by its origin. Example: StartXPerCent 0.25, width 1920,
                            // left 0 gives x = 480.
                            dblX = shape.StartXPerCent * resize.width + resize.left;
                            dblY = shape.StartYPerCent * resize.height + resize.top;
                            dblWidth = shape.WidthPerCent * resize.width;
                            dblLength = shape.HeightPerCent * resize.height;

                            if (shape.drawMode == AnnotationDrawingShape.eDrawMode.Text)
                            {
                                // Text is scaled by the ratio of target height to the height the
                                // shape was authored at. Example: FontSize 20, OriginalHeight 540,
                                // resize.height 1080, dpiY 1 gives scale 2 and font 40. A
                                // non-positive OriginalHeight keeps the dpi-scaled font size.
                                if (shape.OriginalHeight > 0)
                                {
                                    //Calculate scale factor
                                    double dblScale = (resize.height / shape.OriginalHeight) * dpiY;
                                    iFontSize = (int)(shape.FontSize * dblScale);
                                }
                            }
                            //Need to resize the point sequence.
                            else if (shape.drawMode == AnnotationDrawingShape.eDrawMode.PointSequence)
                            {
                                // Point sequences store their own coordinates inside the text, so
                                // they are rewritten to fit the new box; the returned string
                                // replaces sText for drawing.
                                sText = ResizePointSequences(shape, new Point(dblX, dblY), new Point(dblX + dblWidth, dblY + dblLength));
                            }
                        }

                        Point startPos = new Point(dblX, dblY);
                        // The second corner is start plus width and length, which can lie left of
                        // or above the start; each draw method handles that sign.
                        Point pos = new Point(startPos.X + dblWidth, startPos.Y + dblLength);

                        // Only the first three colour parts are used; the shape's line type,
                        // thickness and font are passed through unchanged.
                        DrawShape(canvas, startPos, pos, sText, new SolidColorBrush(System.Windows.Media.Color.FromRgb(Convert.ToByte(colors[0]), Convert.ToByte(colors[1]), Convert.ToByte(colors[2]))),
                            shape.drawMode, shape.FontName, iFontSize, shape.LineType, shape.LineThickness);
                    }
                }
            }
        }

        private UIElement DrawShape(Canvas canvas, Point startPos, Point pos, string sText, SolidColorBrush colorBrush, AnnotationDrawingShape.eDrawMode drawMode, string sFontName, int iFontSize, AnnotationDrawingShape.eLineType lineType, double dblThickness)
        {
            UIElement uie = null;
            // Thickness is clamped to at least 1 so a zero or negative value still draws a visible
            // stroke.
            AnnotationDrawingShape.eLineType _LineType = lineType;

            double _LineThickness = dblThickness;
            if (_LineThickness < 1)
                _LineThickness = 1;

            // Every mode receives the signed width and height between the two corners and no
            // dashed border. An unknown mode leaves uie null, so nothing is added.
            switch (drawMode)
            {
                case AnnotationDrawingShape.eDrawMode.PointSequence:
                    uie = DrawPointSequence(startPos.X, startPos.Y, pos.X - startPos.X, pos.Y - startPos.Y, sText, false, _LineType, _LineThickness, colorBrush);
                    break;
                case AnnotationDrawingShape.eDrawMode.Text:
                    uie = DrawTextBox(startPos.X, startPos.Y, pos.X - startPos.X, pos.Y - startPos.Y, false, _LineType, _LineThickness, sText, colorBrush, sFontName, iFontSize);
                    break;
                case AnnotationDrawingShape.eDrawMode.Line:
                    uie = DrawLine(startPos.X, startPos.Y, pos.X - startPos.X, pos.Y - startPos.Y, false, _LineType, _LineThickness, colorBrush);
                    break;
                case AnnotationDrawingShape.eDrawMode.Arrow:
                    uie = DrawArrow(startPos.X, startPos.Y, pos.X - startPos.X, pos.Y - startPos.Y, false, _LineType, _LineThickness, colorBrush);
                    break;
                case AnnotationDrawingShape.eDrawMode.Rectangle:
                    uie = DrawRectangle(startPos.X, startPos.Y, pos.X - startPos.X, pos.Y - startPos.Y, false, _LineType, _LineThickness, colorBrush);
                    break;
                case AnnotationDrawingShape.eDrawMode.Ellipse:
                    uie = DrawEllipse(startPos.X, startPos.Y, pos.X - startPos.X, pos.Y - startPos.Y, false, _LineType, _LineThickness, colorBrush);
                    break;
            }

            // Only shapes that produced an element are attached to the canvas; the element is also
            // returned to the caller.
            if (uie != null)
                canvas.Children.Add(uie);

            return uie;
        }

        /// <summary>
        /// Draw sequence of points as line sequence
        /// </summary>
        /// <param name="dblStartX">Top left point X</param>
        /// <param name="dblStartY">Top left point Y</param>
        /// <param name="dblWidth">Width after startX</param>
        /// <param name="dblLength">Length after startY</param>
        /// <param name="sPoints">Points in the form of x1,y1,x2,y2,x3,y3,...xn,yn</param>
        /// <param name="bDashedBorder">Dashed border?</param>
        /// <param name="lineType">How to draw the line ( solid or dashed)</param>
        /// <param name="dblLineThickness">Thickness of line to be drawn</param>
        /// <param name="colorBrush">solid colour brush ( default red)</param>
        /// <returns></returns>
        public static System.Windows.Shapes.Path DrawPointSequence(double dblStartX, double dblStartY, double dblWidth, double dblLength, string sPoints, bool bDashedBorder, AnnotationDrawingShape.eLineType lineType, double dblLineThickness, SolidColorBrush colorBrush)
        {
            // All segments, and the optional border, go into one GeometryGroup so the whole
            // sequence is drawn as a single Path with one stroke.
            System.Windows.Media.GeometryGroup geom = new System.Windows.Media.GeometryGroup();

            if (!string.IsNullOrEmpty(sPoints))
            {
                Point? _topLeftPoint = null;
                Point? _bottomRightPoint = null;
                // Parses the point string into line segments and reports the sequence's bounding
                // corners through the ref parameters.
                List<System.Windows.Media.LineGeometry> lineGeomList = GetLineSequencePoints(sPoints, ref _topLeftPoint, ref _bottomRightPoint);

                // Without a bounding box no segments are placed, but a Path is still returned,
                // carrying only the border if one was requested.
                if (_topLeftPoint != null && _bottomRightPoint != null)
                {
                    foreach (System.Windows.Media.LineGeometry lineGeom in lineGeomList)
                    {
                        if (lineGeom != null)
                        {
                            double dblPointX = Convert.ToDouble(lineGeom.StartPoint.X);
                            double dblPointY = Convert.ToDouble(lineGeom.StartPoint.Y);
                            // Each point is made relative to the sequence's own top-left, then
                            // moved to the box's top-left. Example: bounding top-left (50,40),
                            // point (60,45) and box start (200,100) give (210,105). No scaling
                            // happens here.
                            Point startPoint = new Point(dblPointX - _topLeftPoint.Value.X, dblPointY - _topLeftPoint.Value.Y);
                            dblPointX = Convert.ToDouble(lineGeom.EndPoint.X);
                            dblPointY = Convert.ToDouble(lineGeom.EndPoint.Y);
                            // Math.Min picks the true top-left when width or length is negative,
                            // so a box drawn leftwards or upwards still anchors correctly.
                            double dblStartPointX = Math.Min(dblStartX, dblStartX + dblWidth);
                            double dblStartPointY = Math.Min(dblStartY, dblStartY + dblLength);

                            Point endPoint = new Point(dblPointX - _topLeftPoint.Value.X, dblPointY - _topLeftPoint.Value.Y);
                            startPoint = new Point(startPoint.X + dblStartPointX, startPoint.Y + dblStartPointY);
                            endPoint = new Point(endPoint.X + dblStartPointX, endPoint.Y + dblStartPointY);


                            System.Windows.Media.LineGeometry shapeLineGeom = new System.Windows.Media.LineGeometry();

                            shapeLineGeom.StartPoint = startPoint;
                            shapeLineGeom.EndPoint = endPoint;

                            geom.Children.Add(shapeLineGeom);
                        }
                    }
                }

                Point topLeftPoint = new Point(dblStartX, dblStartY);
                Point bottomRightPoint = new Point(dblStartX + dblWidth, dblStartY + dblLength);
                Point topRightPoint = new Point(dblStartX + dblWidth, dblStartY);
                Point bottomLeftPoint = new Point(dblStartX, dblStartY + dblLength);


                // The border runs around the box clockwise from the top-left and shares the stroke
                // and dash style of the sequence.
                if (bDashedBorder)//Draw the dashed border
                {
                    System.Windows.Media.LineGeometry lineGeomOuter = new System.Windows.Media.LineGeometry();
                    lineGeomOuter.StartPoint = topLeftPoint;
                    lineGeomOuter.EndPoint = topRightPoint;
                    geom.Children.Add(lineGeomOuter);
                    lineGeomOuter = new System.Windows.Media.LineGeometry();
                    lineGeomOuter.StartPoint = topRightPoint;
                    lineGeomOuter.EndPoint = bottomRightPoint;
                    geom.Children.Add(lineGeomOuter);
                    lineGeomOuter = new System.Windows.Media.LineGeometry();
                    lineGeomOuter.StartPoint = bottomRightPoint;
                    lineGeomOuter.EndPoint = bottomLeftPoint;
                    geom.Children.Add(lineGeomOuter);
                    lineGeomOuter = new System.Windows.Media.LineGeometry();
                    lineGeomOuter.StartPoint = bottomLeftPoint;
                    lineGeomOuter.EndPoint = topLeftPoint;
                    geom.Children.Add(lineGeomOuter);
                }

                // The dash pattern comes from LineStrokeDash for the line type. A null or empty
                // point string skips everything and returns null.
                return new System.Windows.Shapes.Path { Data = geom, StrokeThickness = dblLineThickness, Stroke = colorBrush, StrokeDashArray = LineStrokeDash(lineType) };
            }

            return null;
        }

        /// <summary>
        /// Draw text element
        /// </summary>
        /// <param name="dblStartX">Top left point X</param>
        /// <param name="dblStartY">Top left point Y</param>
        /// <param name="dblWidth">Width after startX</param>
        /// <param name="dblLength">Length after startY</param>
        /// <param name="bDashedBorder">Does text have a dashed border</param>
        /// <param name="lineType">Solid or dashed line type</param>
        /// <param name="dblLineThickness">Thickness of line</param>
        /// <param name="sText">Text content</param>
        /// <param name="colorBrush">Solid colour brush (default red)</param>
        /// <param name="sFontName">Font name</param>
        /// <param name="iFontSize">Size of font</param>
        /// <returns></returns>
        public static UIElement DrawTextBox(double dblStartX, double dblStartY, double dblWidth, double dblLength, bool bDashedBorder, AnnotationDrawingShape.eLineType lineType, double dblLineThickness, string sText, SolidColorBrush colorBrush, string sFontName, int iFontSize)
        {
            // The TextBox acts as static text: transparent, not focusable, wrapping and accepting
            // returns and tabs, so multi-line content lays out inside the box.
            System.Windows.Controls.TextBox textBox = new System.Windows.Controls.TextBox();
            textBox.Background = System.Windows.Media.Brushes.Transparent;
            textBox.BorderThickness = new Thickness(dblLineThickness);
            // A null BorderBrush means the box itself shows no border, whatever thickness is set.
            textBox.BorderBrush = null;
            textBox.FontFamily = new System.Windows.Media.FontFamily(sFontName);
            textBox.FontSize = iFontSize;
            textBox.Foreground = colorBrush;
            textBox.Focusable = false;
            textBox.TextWrapping = TextWrapping.Wrap;
            textBox.AcceptsReturn = true;
            textBox.AcceptsTab = true;
            textBox.VerticalScrollBarVisibility = ScrollBarVisibility.Auto;

            // A negative width is flipped and the start moved left by it. Example: start 300 with
            // width -100 becomes start 200 with width 100.
            if (dblWidth < 0)
            {
                dblWidth = -dblWidth;
                dblStartX -= dblWidth;
            }

            if (dblLength < 0)
            {
                dblLength = -dblLength;
                dblStartY -= dblLength;
            }
            textBox.Width = dblWidth;
            textBox.Height = dblLength;

            textBox.Text = sText;
            if (bDashedBorder)
            {
                // With a dashed border, the text and a stroked rectangle are overlaid in a Grid,
                // and the Grid is placed on the canvas instead of the TextBox.
                Grid grid = new Grid();

                System.Windows.Shapes.Rectangle rectangle = new System.Windows.Shapes.Rectangle { Stroke = colorBrush, StrokeThickness = dblLineThickness };
                if (bDashedBorder)
                {
                    rectangle.StrokeDashArray = LineStrokeDash(lineType);
                }

                if (dblWidth < 0)
                {
                    dblWidth = -dblWidth;
                    dblStartX -= dblWidth;
                }

                if (dblLength < 0)
                {
                    dblLength = -dblLength;
                    dblStartY -= dblLength;
                }
                rectangle.Width = dblWidth;
                rectangle.Height = dblLength;

                grid.Children.Add(textBox);
                grid.Children.Add(rectangle);

                // Canvas.SetLeft and SetTop only take effect once the element is added to a
                // Canvas, which DrawShape does.
                Canvas.SetLeft(grid, dblStartX);
                Canvas.SetTop(grid, dblStartY);
                return grid;
            }
            else
            {
                Canvas.SetLeft(textBox, dblStartX);
                Canvas.SetTop(textBox, dblStartY);
                return textBox;
            }
        }

        /// <summary>
        /// Draw a line (diagonal border)
        /// </summary>
        /// <param name="dblStartX">Start X coord</param>
        /// <param name="dblStartY">Start Y coord</param>
        /// <param name="dblWidth">Width</param>
        /// <param name="dblLength">Length</param>
        /// <param name="bDashedBorder">Dashed border?</param>
        /// <param name="lineType">Solid or dashed</param>
        /// <param name="dblLineThickness">Thcikness of line</param>
        /// <param name="colorBrush">Solid, colour red default</param>
        /// <returns></returns>
        public static System.Windows.Shapes.Path DrawLine(double dblStartX, double dblStartY, double dblWidth, double dblLength, bool bDashedBorder, AnnotationDrawingShape.eLineType lineType, double dblLineThickness, SolidColorBrush colorBrush)
        {
            // Draws a single segment between opposite corners of the box. Signed sizes pick the
            // direction; for example start (10,10), width 50 and length -20 ends at (60,-10).
            System.Windows.Media.GeometryGroup geom = new System.Windows.Media.GeometryGroup();

            Point topLeftPoint = new Point(dblStartX, dblStartY);
            Point bottomRightPoint = new Point(dblStartX + dblWidth, dblStartY + dblLength);
            Point topRightPoint = new Point(dblStartX + dblWidth, dblStartY);
            Point bottomLeftPoint = new Point(dblStartX, dblStartY + dblLength);

            System.Windows.Media.LineGeometry lineGeom = new System.Windows.Media.LineGeometry();
            lineGeom.StartPoint = topLeftPoint;
            lineGeom.EndPoint = bottomRightPoint;

            geom.Children.Add(lineGeom);

            // The optional border uses the same four corners as the diagonal and is stroked with
            // the same style.
            if (bDashedBorder)//Draw the dashed border
            {
                lineGeom = new System.Windows.Media.LineGeometry();
                lineGeom.StartPoint = topLeftPoint;
                lineGeom.EndPoint = topRightPoint;
                geom.Children.Add(lineGeom);
                lineGeom = new System.Windows.Media.LineGeometry();
                lineGeom.StartPoint = topRightPoint;
                lineGeom.EndPoint = bottomRightPoint;
                geom.Children.Add(lineGeom);
                lineGeom = new System.Windows.Media.LineGeometry();
                lineGeom.StartPoint = bottomRightPoint;
                lineGeom.EndPoint = bottomLeftPoint;
                geom.Children.Add(lineGeom);
                lineGeom = new System.Windows.Media.LineGeometry();
                lineGeom.StartPoint = bottomLeftPoint;
                lineGeom.EndPoint = topLeftPoint;
                geom.Children.Add(lineGeom);
            }

            // The dash array from LineStrokeDash applies to the diagonal and the border alike,
            // because they share one Path.
            return new System.Windows.Shapes.Path { Data = geom, StrokeThickness = dblLineThickness, Stroke = colorBrush, StrokeDashArray = LineStrokeDash(lineType) };
        }

    }
}
