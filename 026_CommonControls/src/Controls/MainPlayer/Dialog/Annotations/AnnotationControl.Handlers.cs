using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.Annotations;
using static CommonControls.Code.MainPlayer.Data.WorkspaceDetails;
using ImportedAnnotation = CommonControls.Code.MainPlayer.Data.AnnotationsXML.ImportedAnnotation;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// AnnotationControl's event handlers and shape drawing, used by the other halves and by
    /// AnnotationToolBox. Shapes live in axPlayerController.annotations.annotationDrawingShapes
    /// (the shapes shown) and in the current annotation's annotationDrawings (what is saved).
    /// </summary>
    public partial class AnnotationControl : UserControl
    {
        private bool _contentLoaded;

        // Frame at which the player was paused for annotating; cleared when the drawing is cleared.
        private long? AnnotationPausedFramePos;

        #region Player and tool box

        public void SetPlayer(FrameworkElement player)
        {
            m_player = player;
        }

        public void SetAnnotationToolBox(AnnotationToolBox annotationToolBox)
        {
            m_annotationTool = annotationToolBox;
            if (m_annotationTool != null)
            {
                m_annotationTool.annotationDrawing = this;
            }
        }

        public int VisiblePlayerWidth
        {
            get
            {
                int iX = 0, iY = 0, iWidth = 0, iHeight = 0;
                axPlayerController.GetActivePicturePos(ref iX, ref iY, ref iWidth, ref iHeight);
                return iWidth;
            }
        }

        public int VisiblePlayerHeight
        {
            get
            {
                int iX = 0, iY = 0, iWidth = 0, iHeight = 0;
                axPlayerController.GetActivePicturePos(ref iX, ref iY, ref iWidth, ref iHeight);
                return iHeight;
            }
        }

        #endregion

        #region Player state and position

        private void ax_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The player raises these from its own threads, so the dependency properties are set
            // on the UI thread.
            if (e.PropertyName == "playState")
            {
                Dispatcher.BeginInvoke(new Action(() => SetValue(PlayerStateProperty, axPlayerController.playState)));
            }
            else if (e.PropertyName == "positionFromOCXEvent")
            {
                Dispatcher.BeginInvoke(new Action(() => SetValue(PositionProperty, (int)axPlayerController.positionFromOCXEvent)));
            }
        }

        private static void OnPlayerStatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((AnnotationControl)d).HandlePositionChanged();
        }

        private static void OnPositionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Scrubbing fires many positions; the annotation at the frame is looked up once the
            // position has been still for the timer's interval.
            AnnotationControl control = (AnnotationControl)d;
            control.positionChangedTimer.Stop();
            control.positionChangedTimer.Start();
        }

        private void positionChangedTimer_Tick(object sender, EventArgs e)
        {
            positionChangedTimer.Stop();
            HandlePositionChanged();
        }

        private void resizeTimer_Tick(object sender, EventArgs e)
        {
            resizeTimer.Stop();
            InitialiseAnnotations();
        }

        #endregion

        #region User control events

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            m_bLoaded = true;
        }

        private void UserControl_MouseEnter(object sender, MouseEventArgs e)
        {
            m_previousCursor = Cursor;
            if (m_annotationTool != null && m_annotationTool.DrawMode != AnnotationDrawingShape.eDrawMode.None && CanEdit())
            {
                m_currentCursor = m_penCursor;
                Cursor = m_currentCursor;
            }
        }

        private void UserControl_MouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = m_previousCursor;
        }

        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {
            // A focused text box keeps the Delete key for its own text.
            if (e.Key == Key.Delete && !m_bTextboxFocus)
            {
                DeleteCurrentShape();
                e.Handled = true;
            }
        }

        private void SaveAsImage_Click(object sender, RoutedEventArgs e)
        {
            SaveImage(true);
        }

        private void CopyImage_Click(object sender, RoutedEventArgs e)
        {
            CopyImage();
        }

        private void Delete_Click(object sender, RoutedEventArgs e)
        {
            DeleteCurrentShape();
        }

        private void Cut_Click(object sender, RoutedEventArgs e)
        {
            CutCurrentShape();
        }

        private void Copy_Click(object sender, RoutedEventArgs e)
        {
            CopyCurrentShape();
        }

        // The context menu pastes where it was opened.
        private void Paste_Click(object sender, RoutedEventArgs e)
        {
            PasteCurrentShape(m_contextMenuMousePos);
        }

        // Ctrl+V pastes under the mouse.
        private void PasteShortCut_Click(object sender, RoutedEventArgs e)
        {
            PasteCurrentShape(Mouse.GetPosition(canvasAnnotation));
        }

        #endregion

        #region Images

        public bool SaveScreenGrab(string sFilename, SaveScreenGrabFormat format)
        {
            return axPlayerController.annotations.SaveScreenGrab(sFilename, format);
        }

        /// <summary>
        /// Puts the frame with its annotations on the clipboard, at the chosen capture size.
        /// </summary>
        public void CopyImage()
        {
            AXPlayerController.eScreenGrabMode mode = (captureMode == CaptureMode.ACTUAL_SIZE) ? AXPlayerController.eScreenGrabMode.ACTUAL_SIZE : AXPlayerController.eScreenGrabMode.DISPLAY_SIZE;
            // CaptureAnnotationScreen puts the image on the clipboard itself.
            axPlayerController.annotations.CaptureAnnotationScreen(mode)?.Dispose();
        }

        #endregion

        #region Drawing

        /// <summary>
        /// Draws one shape from m_startPos to pos on the canvas and returns its element. A
        /// preview (bPreview) replaces the element drawn before it: the selected shape's own
        /// element while it is moved or resized, else the previous preview of a new shape.
        /// </summary>
        UIElement DrawShape(Point pos, bool bPreview, string sText, SolidColorBrush colourBrush, AnnotationDrawingShape.eDrawMode drawMode, string sFontName, int iFontSize, AnnotationDrawingShape.eLineType lineType, double dblLineThickness)
        {
            double dblThickness = dblLineThickness < 1 ? 1 : dblLineThickness;
            double dblX = m_startPos.X;
            double dblY = m_startPos.Y;
            double dblWidth = pos.X - m_startPos.X;
            double dblLength = pos.Y - m_startPos.Y;

            UIElement uie = null;
            switch (drawMode)
            {
                case AnnotationDrawingShape.eDrawMode.Freehand:
                case AnnotationDrawingShape.eDrawMode.PointSequence:
                    if (string.IsNullOrEmpty(sText))
                    {
                        // A freehand shape being drawn: each move adds a segment to m_lineGroup.
                        uie = DrawPoint(m_prevPos ?? m_startPos, pos, dblThickness, colourBrush);
                        m_prevPos = pos;
                    }
                    else
                    {
                        uie = CommonControls.Code.MainPlayer.Data.Annotations.DrawPointSequence(dblX, dblY, dblWidth, dblLength, sText, false, lineType, dblThickness, colourBrush);
                    }
                    break;
                case AnnotationDrawingShape.eDrawMode.Text:
                    uie = DrawTextBox(dblX, dblY, dblWidth, dblLength, false, lineType, dblThickness, sText, colourBrush, sFontName, iFontSize);
                    break;
                case AnnotationDrawingShape.eDrawMode.Line:
                    uie = CommonControls.Code.MainPlayer.Data.Annotations.DrawLine(dblX, dblY, dblWidth, dblLength, false, lineType, dblThickness, colourBrush);
                    break;
                case AnnotationDrawingShape.eDrawMode.Arrow:
                    uie = CommonControls.Code.MainPlayer.Data.Annotations.DrawArrow(dblX, dblY, dblWidth, dblLength, false, lineType, dblThickness, colourBrush);
                    break;
                case AnnotationDrawingShape.eDrawMode.Rectangle:
                    uie = CommonControls.Code.MainPlayer.Data.Annotations.DrawRectangle(dblX, dblY, dblWidth, dblLength, false, lineType, dblThickness, colourBrush);
                    break;
                case AnnotationDrawingShape.eDrawMode.Ellipse:
                    uie = CommonControls.Code.MainPlayer.Data.Annotations.DrawEllipse(dblX, dblY, dblWidth, dblLength, false, lineType, dblThickness, colourBrush);
                    break;
            }

            if (uie == null)
                return null;

            AnnotationDrawingShape selectedShape = bPreview ? FindShapeByID(m_iSelectedShapeID) : null;
            if (selectedShape != null && selectedShape.canvasPosition >= 0 && selectedShape.canvasPosition < canvasAnnotation.Children.Count)
            {
                canvasAnnotation.Children.RemoveAt(selectedShape.canvasPosition);
                canvasAnnotation.Children.Insert(selectedShape.canvasPosition, uie);
            }
            else
            {
                if (m_bCanRemovePreviousChild && canvasAnnotation.Children.Count > 0)
                {
                    canvasAnnotation.Children.RemoveAt(canvasAnnotation.Children.Count - 1);
                }
                canvasAnnotation.Children.Add(uie);
                m_bCanRemovePreviousChild = bPreview;
            }

            return uie;
        }

        /// <summary>
        /// Makes the shape just drawn with the tool box's settings (chgObj, the last canvas child)
        /// into an annotation shape. A text shape stays pending with ID -1 until its text is
        /// entered (see tb_LostKeyboardFocus); other shapes are saved at once.
        /// </summary>
        AnnotationDrawingShape AddDrawingShape(UIElement chgObj, Point pos, int iCanvasPosition)
        {
            if (chgObj == null || m_annotationTool == null)
                return null;

            AnnotationDrawingShape shape = new AnnotationDrawingShape();
            shape.ID = -1;
            // The Freehand tool's line is stored as the point sequence it is drawn as.
            shape.drawMode = m_annotationTool.DrawMode == AnnotationDrawingShape.eDrawMode.Freehand ? AnnotationDrawingShape.eDrawMode.PointSequence : m_annotationTool.DrawMode;
            shape.colour = m_annotationTool.ColourBrush.Color.R + "," + m_annotationTool.ColourBrush.Color.G + "," + m_annotationTool.ColourBrush.Color.B;
            shape.FontName = m_annotationTool.FontName;
            shape.FontSize = m_annotationTool.FontSize;
            shape.ScaledFontSize = m_annotationTool.FontSize;
            shape.LineType = m_annotationTool.LineType;
            shape.LineThickness = m_annotationTool.LineThickness;
            shape.StartX = Math.Min(m_startPos.X, pos.X);
            shape.StartY = Math.Min(m_startPos.Y, pos.Y);
            shape.Width = Math.Abs(pos.X - m_startPos.X);
            shape.Length = Math.Abs(pos.Y - m_startPos.Y);
            shape.OriginalHeight = canvasAnnotation.ActualHeight;
            shape.canvasPosition = iCanvasPosition;

            if (shape.drawMode == AnnotationDrawingShape.eDrawMode.PointSequence)
            {
                // The freehand segments become the "x1,y1-x2,y2;..." text that
                // GetLineSequencePoints reads; the shape's box is the bounds of the points.
                StringBuilder sbPoints = new StringBuilder();
                foreach (LineGeometry line in m_lineGroup.Children.OfType<LineGeometry>())
                {
                    if (sbPoints.Length > 0)
                        sbPoints.Append(";");
                    sbPoints.Append(line.StartPoint.X.ToString(CultureInfo.InvariantCulture) + "," + line.StartPoint.Y.ToString(CultureInfo.InvariantCulture) + "-" + line.EndPoint.X.ToString(CultureInfo.InvariantCulture) + "," + line.EndPoint.Y.ToString(CultureInfo.InvariantCulture));
                }
                shape.Text = sbPoints.ToString();

                Point? topLeft = null;
                Point? bottomRight = null;
                CommonControls.Code.MainPlayer.Data.Annotations.GetLineSequencePoints(shape.Text, ref topLeft, ref bottomRight);
                if (topLeft == null || bottomRight == null)
                    return null;
                shape.StartX = topLeft.Value.X;
                shape.StartY = topLeft.Value.Y;
                shape.Width = bottomRight.Value.X - topLeft.Value.X;
                shape.Length = bottomRight.Value.Y - topLeft.Value.Y;
            }
            else if (shape.drawMode != AnnotationDrawingShape.eDrawMode.Text)
            {
                shape.Text = "";
            }

            // A click without a drag makes no shape.
            if (shape.drawMode != AnnotationDrawingShape.eDrawMode.Text && shape.Width < m_iMinShapeSize && shape.Length < m_iMinShapeSize)
            {
                canvasAnnotation.Children.Remove(chgObj);
                return null;
            }

            axPlayerController.annotations.annotationDrawingShapes.Add(shape);
            if (shape.drawMode != AnnotationDrawingShape.eDrawMode.Text)
            {
                InsertTempDrawingShape(shape);
                SetLogMessage("added annotation at frame");
            }

            return shape;
        }

        /// <summary>
        /// Saves a new shape (ID -1, already in annotationDrawingShapes) to the current annotation
        /// and the database, and gives it its database ID. With no current annotation the shape
        /// stays on screen only.
        /// </summary>
        void InsertTempDrawingShape(AnnotationDrawingShape shape)
        {
            if (!axPlayerController.annotations.annotationDrawingShapes.Contains(shape))
            {
                axPlayerController.annotations.annotationDrawingShapes.Add(shape);
            }

            Annotation currentAnnotation = axPlayerController.annotations.GetCurrentAnnotation();
            if (currentAnnotation == null)
                return;

            int iX = 0, iY = 0, iWidth = 0, iHeight = 0;
            axPlayerController.GetActivePicturePos(ref iX, ref iY, ref iWidth, ref iHeight);
            shape.ID = axPlayerController.annotations.InsertAnnotationDrawingShapeToDatabase(axPlayerController.annotations.dbHelper, currentAnnotation, shape,
                iX, iY, iWidth, iHeight, axPlayerController.annotations.dpiX, axPlayerController.annotations.dpiY);
            if (shape.ID > m_iMaxShapeID)
            {
                m_iMaxShapeID = shape.ID;
            }
            currentAnnotation.annotationDrawings.Add(shape);
            m_iRecentlyModifiedLocalAnnotationID = currentAnnotation.AnnotationID;
            m_recentlyModifiedLocalAnnotationTimeUtc = DateTime.UtcNow;
        }

        /// <summary>
        /// Saves a changed shape (its text or style). Returns false when there is nothing to save.
        /// </summary>
        bool UpdateAnnotationShape(AnnotationDrawingShape shape)
        {
            if (shape == null || shape.ID < 0 || axPlayerController.annotations.GetCurrentAnnotation() == null)
                return false;

            axPlayerController.annotations.UpdateAnnotationInDatabase(axPlayerController.annotations.dbHelper, shape);
            UpdateAnnotation();
            UpdateCurrentAnnotationThumbnail();
            return true;
        }

        /// <summary>
        /// Stores a resized shape's new box (m_startPos to pos) in the shape and the database, as
        /// fractions of the picture (the ratios WriteAnnotationShapeToDatabase stores).
        /// </summary>
        void UpdateDrawingShapeDimensions(Point pos, AnnotationDrawingShape shape)
        {
            shape.StartX = Math.Min(m_startPos.X, pos.X);
            shape.StartY = Math.Min(m_startPos.Y, pos.Y);
            shape.Width = Math.Abs(pos.X - m_startPos.X);
            shape.Length = Math.Abs(pos.Y - m_startPos.Y);

            int iX = 0, iY = 0, iWidth = 0, iHeight = 0;
            axPlayerController.GetActivePicturePos(ref iX, ref iY, ref iWidth, ref iHeight);
            if (iWidth <= 0 || iHeight <= 0)
                return;

            double dDPIX = axPlayerController.annotations.dpiX;
            double dDPIY = axPlayerController.annotations.dpiY;
            shape.StartXPerCent = (shape.StartX * dDPIX - iX) / iWidth;
            shape.StartYPerCent = (shape.StartY * dDPIY - iY) / iHeight;
            shape.WidthPerCent = shape.Width * dDPIX / iWidth;
            shape.HeightPerCent = shape.Length * dDPIY / iHeight;
            axPlayerController.annotations.UpdateAnnotationShapeDimensionsInDatabase(shape, shape.StartXPerCent, shape.StartYPerCent, shape.WidthPerCent, shape.HeightPerCent);
        }

        /// <summary>
        /// Moves a shape so its box starts at startPos (a freehand shape's points are drawn into
        /// its box). The database is written by UpdateDrawingShapeLocationInDatabase.
        /// </summary>
        void UpdateDrawingShapeLocation(Point startPos, AnnotationDrawingShape shape, int iX, int iY, int iWidth, int iHeight, double dDPIX, double dDPIY)
        {
            if (shape == null)
                return;

            shape.StartX = startPos.X;
            shape.StartY = startPos.Y;
            if (iWidth > 0 && iHeight > 0)
            {
                shape.StartXPerCent = (shape.StartX * dDPIX - iX) / iWidth;
                shape.StartYPerCent = (shape.StartY * dDPIY - iY) / iHeight;
            }
        }

        void UpdateDrawingShapeLocationInDatabase(IEnumerable<int> shapeIDs)
        {
            List<AnnotationDrawingShape> shapes = shapeIDs.Select(FindShapeByID).Where(x => x != null && x.ID >= 0).ToList();
            axPlayerController.annotations.UpdateAnnotationShapePosInDatabase(shapes);
        }

        #endregion

        #region Tool box settings

        /// <summary>
        /// Applies a tool box setting to the selected shapes and saves them; with nothing selected
        /// the setting only applies to the next shape drawn.
        /// </summary>
        private void UpdateSelectedShapes(Action<AnnotationDrawingShape> update)
        {
            List<AnnotationDrawingShape> shapes = axPlayerController.annotations.SelectedShapeIDs.Select(FindShapeByID).Where(x => x != null).Distinct().ToList();
            if (shapes.Count == 0)
                return;

            foreach (AnnotationDrawingShape shape in shapes)
            {
                update(shape);
            }

            List<AnnotationDrawingShape> savedShapes = shapes.Where(x => x.ID >= 0).ToList();
            if (savedShapes.Count > 0 && axPlayerController.annotations.GetCurrentAnnotation() != null)
            {
                axPlayerController.annotations.UpdateAnnotationShapePropertiesInDatabase(axPlayerController.annotations.dbHelper, savedShapes);
                UpdateAnnotation();
            }

            List<int> selectedIDs = axPlayerController.annotations.SelectedShapeIDs.ToList();
            ClearAndRedrawAnnotationShapes();
            foreach (int iID in selectedIDs)
            {
                SelectShape(iID, -1);
            }
            m_iSelectedShapeID = selectedIDs.Last();
            UpdateCurrentAnnotationThumbnail();
        }

        public void UpdateCurrentShapeColour(SolidColorBrush colourBrush)
        {
            UpdateSelectedShapes(shape => shape.colour = colourBrush.Color.R + "," + colourBrush.Color.G + "," + colourBrush.Color.B);
        }

        public void UpdateLineType(AnnotationDrawingShape.eLineType lineType)
        {
            UpdateSelectedShapes(shape => shape.LineType = lineType);
        }

        public void UpdateLineThickness(double dblLineThickness)
        {
            UpdateSelectedShapes(shape => shape.LineThickness = dblLineThickness);
        }

        public void UpdateCurrentFontSize(int iFontSize)
        {
            UpdateSelectedShapes(shape =>
            {
                if (shape.drawMode == AnnotationDrawingShape.eDrawMode.Text)
                {
                    shape.FontSize = iFontSize;
                    shape.ScaledFontSize = iFontSize;
                }
            });
        }

        public void UpdateCurrentFontName(string sFontName)
        {
            UpdateSelectedShapes(shape =>
            {
                if (shape.drawMode == AnnotationDrawingShape.eDrawMode.Text)
                {
                    shape.FontName = sFontName;
                }
            });
        }

        #endregion

        #region Shape clipboard

        /// <summary>
        /// Deletes the selected shapes from the screen, the current annotation and the database.
        /// </summary>
        public void DeleteCurrentShape()
        {
            if (!CanEdit())
                return;

            List<AnnotationDrawingShape> shapes = axPlayerController.annotations.SelectedShapeIDs.Select(FindShapeByID).Where(x => x != null).Distinct().ToList();
            if (shapes.Count == 0 && m_iSelectedShapeID > -1)
            {
                AnnotationDrawingShape shape = FindShapeByID(m_iSelectedShapeID);
                if (shape != null)
                    shapes.Add(shape);
            }
            if (shapes.Count == 0)
                return;

            ObservableCollection<int> savedIDs = new ObservableCollection<int>();
            foreach (AnnotationDrawingShape shape in shapes)
            {
                axPlayerController.annotations.annotationDrawingShapes.Remove(shape);
                if (shape.ID >= 0)
                {
                    axPlayerController.annotations.DeleteAnnotationDrawingShape(shape.ID);
                    savedIDs.Add(shape.ID);
                }
            }
            if (savedIDs.Count > 0)
            {
                axPlayerController.annotations.DeleteAnnotationShapeFromDatabase(savedIDs, axPlayerController.annotations.dbHelper);
                UpdateAnnotation();
            }

            axPlayerController.annotations.SelectedShapeIDs.Clear();
            m_iSelectedShapeID = -1;
            m_iHighlightedShapeID = -1;
            m_iTextBoxShapeID = -1;
            m_bTextboxFocus = false;
            ClearAndRedrawAnnotationShapes();
            UpdateCurrentAnnotationThumbnail();
            SetLogMessage("deleted annotation shape at frame");
        }

        public void CopyCurrentShape()
        {
            CopySelectedShapesToClipboard(eClipBoardMode.COPY);
        }

        public void CutCurrentShape()
        {
            if (CopySelectedShapesToClipboard(eClipBoardMode.CUT))
            {
                DeleteCurrentShape();
            }
        }

        private bool CopySelectedShapesToClipboard(eClipBoardMode mode)
        {
            List<AnnotationDrawingShape> shapes = axPlayerController.annotations.SelectedShapeIDs.Select(FindShapeByID).Where(x => x != null).Distinct().ToList();
            if (shapes.Count == 0)
                return false;

            clipboardShapes = shapes.Select(CopyShape).ToList();
            axPlayerController.annotations.clipboardMode = mode;
            lastClipboardPasteLocation = null;
            return true;
        }

        /// <summary>
        /// Pastes the clipboard shapes as new shapes of the current annotation, the first one's
        /// corner at pastePos; without a position each paste lands 10 points on from the last.
        /// </summary>
        public void PasteCurrentShape(Point? pastePos = null)
        {
            if (!CanEdit() || clipboardShapes == null || clipboardShapes.Count == 0 || axPlayerController.annotations.clipboardMode == eClipBoardMode.NONE)
                return;

            AnnotationDrawingShape firstShape = clipboardShapes[0];
            Point target = pastePos ?? (lastClipboardPasteLocation.HasValue
                ? new Point(lastClipboardPasteLocation.Value.X + 10, lastClipboardPasteLocation.Value.Y + 10)
                : new Point(firstShape.StartX + 10, firstShape.StartY + 10));
            lastClipboardPasteLocation = target;

            int iX = 0, iY = 0, iWidth = 0, iHeight = 0;
            axPlayerController.GetActivePicturePos(ref iX, ref iY, ref iWidth, ref iHeight);
            foreach (AnnotationDrawingShape clipShape in clipboardShapes)
            {
                AnnotationDrawingShape shape = CopyShape(clipShape);
                shape.ID = -1;
                UpdateDrawingShapeLocation(new Point(target.X + clipShape.StartX - firstShape.StartX, target.Y + clipShape.StartY - firstShape.StartY), shape,
                    iX, iY, iWidth, iHeight, axPlayerController.annotations.dpiX, axPlayerController.annotations.dpiY);
                InsertTempDrawingShape(shape);
            }

            axPlayerController.annotations.SelectedShapeIDs.Clear();
            m_iSelectedShapeID = -1;
            ClearAndRedrawAnnotationShapes();
            UpdateAnnotation();
            UpdateCurrentAnnotationThumbnail();
            SetLogMessage("pasted annotation shape at frame");
        }

        private static AnnotationDrawingShape CopyShape(AnnotationDrawingShape source)
        {
            return new AnnotationDrawingShape
            {
                ID = source.ID,
                drawMode = source.drawMode,
                colour = source.colour,
                FontName = source.FontName,
                FontSize = source.FontSize,
                ScaledFontSize = source.ScaledFontSize,
                LineType = source.LineType,
                LineThickness = source.LineThickness,
                StartX = source.StartX,
                StartY = source.StartY,
                StartXPerCent = source.StartXPerCent,
                StartYPerCent = source.StartYPerCent,
                Width = source.Width,
                Length = source.Length,
                WidthPerCent = source.WidthPerCent,
                HeightPerCent = source.HeightPerCent,
                OriginalHeight = source.OriginalHeight,
                Text = source.Text,
            };
        }

        #endregion
        #region Annotation list sync

        // How long a just-saved local change is trusted over snapshots that do not have it yet.
        const double m_dblRecentLocalAnnotationSeconds = 10d;

        /// <summary>
        /// Shows the current annotation's shapes again after the annotation list was replaced: the
        /// annotation is found again by its ID, and its shapes are cleared if it has gone.
        /// </summary>
        private void UpdateAnnotationsFromList()
        {
            axPlayerController.annotations.AnnotationIndexAtCurrentPos = axPlayerController.annotations.FindAnnotationByID(axPlayerController.annotations.annotationID);
            axPlayerController.annotations.GetAnnotationByIndex(axPlayerController.annotations.AnnotationIndexAtCurrentPos);
            ClearAndRedrawAnnotationShapes();
        }

        /// <summary>
        /// True when the snapshot lacks the annotation changed here a moment ago, so it was read
        /// before that change. Once a snapshot has it, or the change is older than
        /// m_dblRecentLocalAnnotationSeconds, snapshots are taken again.
        /// </summary>
        private bool IsStaleSnapshotMissingRecentLocalAnnotation(IEnumerable<Annotation> snapshot)
        {
            if (m_iRecentlyModifiedLocalAnnotationID < 0)
                return false;

            if (snapshot.Any(x => x != null && x.AnnotationID == m_iRecentlyModifiedLocalAnnotationID) ||
                (DateTime.UtcNow - m_recentlyModifiedLocalAnnotationTimeUtc).TotalSeconds > m_dblRecentLocalAnnotationSeconds)
            {
                m_iRecentlyModifiedLocalAnnotationID = -1;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Records the annotations found new by the sync pass in the synced list, as copies, so the
        /// next pass compares the live annotations against them.
        /// </summary>
        private void AddAnnotations(List<Annotation> addedAnnotations)
        {
            foreach (Annotation annotation in addedAnnotations)
            {
                axPlayerController.annotations.syncedAnnotations.Add(annotation.Clone());
            }
        }

        private void DeleteAnnotations(List<long> deletedAnnotations)
        {
            axPlayerController.annotations.syncedAnnotations.RemoveAll(x => deletedAnnotations.Contains(x.AnnotationID));
        }

        private void AddDataDetections(List<ImportedAnnotation> addedDataDetections)
        {
            foreach (ImportedAnnotation dataDetection in addedDataDetections)
            {
                axPlayerController.annotations.syncedDataDetections.Add(new ImportedAnnotation { annotation = dataDetection.annotation.Clone() });
            }
        }

        private void DeleteDataDetections(List<long> deletedDataDetections)
        {
            axPlayerController.annotations.syncedDataDetections.RemoveAll(x => deletedDataDetections.Contains(x.annotation.AnnotationID));
        }

        /// <summary>
        /// Takes the results of the finished thumbnail process: each annotation of the batch gets
        /// the image made for its frame, saved to the database; a frame the process could not
        /// grab marks its annotation unavailable, and one with no result marks it failed. The
        /// batch's ids are then settled and the process is cleaned up.
        /// </summary>
        private void FinalizeActiveBatch(AnnotationsDBHelper dbHelper)
        {
            AnnotationsThumbnailProcess process = m_thumbnailProcess;
            List<Annotation> batch = m_currentBatch ?? new List<Annotation>();
            try
            {
                process.ReadDataFromTempFile();
            }
            catch (Exception)
            {
                // No readable result: every annotation of the batch counts as failed below.
            }

            Dictionary<string, int> fileNamesToFrames = process.dictThumbnailFileNamesToFrameNumbers ?? new Dictionary<string, int>();
            List<int> invalidFrames = process.invalidThumbnailFrameNumbers ?? new List<int>();
            foreach (Annotation annotation in batch)
            {
                string sFile = fileNamesToFrames.Where(x => x.Value == annotation.frameNumber).Select(x => x.Key).FirstOrDefault();
                byte[] thumbnail = null;
                if (sFile != null)
                {
                    try
                    {
                        thumbnail = System.IO.File.ReadAllBytes(sFile);
                    }
                    catch (Exception)
                    {
                    }
                }

                if (thumbnail != null)
                {
                    try
                    {
                        dbHelper.GetDB()?.Annotations_UpdateThumbnail(annotation.AnnotationID, thumbnail);
                        annotation.thumbnail = thumbnail;
                    }
                    catch (Exception)
                    {
                        CommonControls.Code.MainPlayer.Data.Annotations.m_FailedThumbnailAnnotationID.Add(annotation.AnnotationID);
                    }
                }
                else if (annotation.frameNumber.HasValue && invalidFrames.Contains((int)annotation.frameNumber.Value))
                {
                    CommonControls.Code.MainPlayer.Data.Annotations.m_UnavailableThumbnailAnnotationID.Add(annotation.AnnotationID);
                }
                else
                {
                    CommonControls.Code.MainPlayer.Data.Annotations.m_FailedThumbnailAnnotationID.Add(annotation.AnnotationID);
                }

                lock (m_thumbnailTrackingLock)
                {
                    m_thumbnailDispatchedIds.Remove(annotation.AnnotationID);
                    m_cachedAnnotationIdsRequiringThumbnails.Remove(annotation.AnnotationID);
                    m_processedThumbnailIdsForCurrentProject.Add(annotation.AnnotationID);
                }
                AnnotationIDsRequireThumbnailUpdate.Remove(annotation.AnnotationID);
            }

            process.CleanUp();
            m_thumbnailProcess = null;
            m_currentBatch = null;
        }

        #endregion

        #region Auto-login housekeeping thread

        private void InitialiseAutoLoginHouseKeepingThread()
        {
            if (backgroundAutoLoginWorkerHouseKeeping == null)
            {
                backgroundAutoLoginWorkerHouseKeeping = StartWorker(backgroundAutoLoginWorkerHouseKeeping_DoWork);
            }
        }

        /// <summary>
        /// Keeps an automatically signed-in user's session alive with the same heartbeat that
        /// backgroundWorkerHouseKeeping_DoWork sends for a signed-in user.
        /// </summary>
        private void backgroundAutoLoginWorkerHouseKeeping_DoWork(object sender, DoWorkEventArgs e)
        {
            BackgroundWorker worker = sender as BackgroundWorker;
            if (threadDBHelperAutoLoginHouseKeeping == null)
            {
                threadDBHelperAutoLoginHouseKeeping = SetThreadsDBConnections();
            }

            DateTime dtLastHeartbeat = DateTime.MinValue;
            while (!worker.CancellationPending)
            {
                IrisUser user = axPlayerController.annotations.AutoLoggedInUser;
                if (user != null && DateTime.Now.Subtract(dtLastHeartbeat).TotalMinutes >= CommonControls.Code.MainPlayer.Data.Annotations.iHeartbeatInterval)
                {
                    try
                    {
                        if (threadDBHelperAutoLoginHouseKeeping.GetDB() != null || ChangeThreadsDBConnections(threadDBHelperAutoLoginHouseKeeping))
                        {
                            threadDBHelperAutoLoginHouseKeeping.SendHeartbeat(user.ID, CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductInfo.LicAppTypeInString);
                            dtLastHeartbeat = DateTime.Now;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                for (int iCount = 0; iCount < 10 && !worker.CancellationPending; iCount++)
                {
                    System.Threading.Thread.Sleep(10);
                }
            }
            e.Cancel = true;
        }

        #endregion

        #region Workspace changes thread

        /// <summary>
        /// Reads the workspace page again when a workspace change is flagged, or about every 5
        /// seconds, and reports added, renamed and deleted workspaces through OnSyncedIATree.
        /// The arguments are those InitialiseCheckWorkspaceChangesThread puts in its list.
        /// </summary>
        private void backgroundWorkerCheckWorkspaceChanges_DoWork(object sender, DoWorkEventArgs e)
        {
            List<object> arguments = e.Argument as List<object>;
            if (arguments == null || arguments.Count != 6)
                return;

            IAWorkspaces originalWorkspaces = arguments[0] as IAWorkspaces;
            int iPageNumber = Convert.ToInt32(arguments[1]);
            int iNumItemsPerPage = Convert.ToInt32(arguments[2]);
            string[] sSearchWorkspaceNames = arguments[3] as string[];
            bool bSortCreationdate = Convert.ToBoolean(arguments[4]);
            int? iSearchOperator = arguments[5] as int?;

            BackgroundWorker worker = sender as BackgroundWorker;
            while (!worker.CancellationPending)
            {
                bool bWorkspaceChangedMade = false;
                for (int i = 0; i < m_iSleepCountRepetition && !bWorkspaceChangedMade && !worker.CancellationPending; i++)
                {
                    System.Threading.Thread.Sleep(100);
                    bWorkspaceChangedMade = axPlayerController.annotations.workspaceChangedMade;
                }
                if (bWorkspaceChangedMade)
                {
                    Application.Current.Dispatcher.Invoke(new Action(() => axPlayerController.annotations.workspaceChangedMade = false));
                }
                if (worker.CancellationPending)
                    break;

                IrisUser loggedInUser = axPlayerController.annotations.loggedInUser;
                if (loggedInUser == null)
                    continue;

                AnnotationsDBHelper threadDBHelper = null;
                try
                {
                    threadDBHelper = SetThreadsDBConnections();
                    if (threadDBHelper.GetDB() == null)
                        continue;

                    IAWorkspacesResults results = axPlayerController.annotations.GetIAWorkspaces(threadDBHelper.GetDB(), loggedInUser.ID, loggedInUser.GroupIDs, iPageNumber, iNumItemsPerPage, bSortCreationdate, sSearchWorkspaceNames, iSearchOperator);
                    if (results == null || !results.success || results.workspaces == null || results.workspaces.workspaces == null)
                        continue;

                    List<IANodeDetails> oldNodes = originalWorkspaces?.workspaces?.ToList() ?? new List<IANodeDetails>();
                    List<IANodeDetails> newNodes = results.workspaces.workspaces.ToList();
                    IATreeChanges changes = new IATreeChanges
                    {
                        addedNodes = newNodes.Where(x => !oldNodes.Any(y => y.ID == x.ID)).ToList(),
                        deletedNodes = oldNodes.Where(x => !newNodes.Any(y => y.ID == x.ID)).ToList(),
                        changedNodes = newNodes.Where(x => oldNodes.Any(y => y.ID == x.ID && y.Name != x.Name)).ToList(),
                    };

                    if (changes.addedNodes.Count > 0 || changes.deletedNodes.Count > 0 || changes.changedNodes.Count > 0)
                    {
                        originalWorkspaces = results.workspaces;
                        Application.Current.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            axPlayerController.annotations.OnSyncedIATree(new CommonControls.Code.MainPlayer.Data.Annotations.SyncedIAWorkspacesEventArgs() { workspaceChanges = changes });
                        }));
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    threadDBHelper?.CloseConnectionAndDestroyInstance();
                }
            }
            e.Cancel = true;
        }

        #endregion
    }
}
