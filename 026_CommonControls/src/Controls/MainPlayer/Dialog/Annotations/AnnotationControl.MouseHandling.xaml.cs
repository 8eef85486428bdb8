/*
 * Turns mouse presses, moves and releases on the annotation canvas into selecting, hovering,
 * moving, resizing and drawing annotation shapes. A left press records the start point, captures
 * the mouse and picks one gesture: a handle drag (m_bDragHandle), a shape move
 * (annotations.MoveShape), or drawing with the active tool when its DrawMode is not None.
 * HandleMouseOverObjects shows hover feedback or a live preview while the pointer moves, and
 * UserControl_MouseUp commits the result and then captures a new thumbnail. The handlers share
 * state through fields such as m_startPos, m_moveOffset, m_iSelectedShapeID and
 * m_iHighlightedShapeID, and through the annotations' SelectedShapeIDs list. Previews only run
 * after a press has set m_bMouseCapture, so each gesture depends on a press coming before its
 * moves and release.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.AnnotationsXML;
using CommonControls.Code.MainPlayer.Database;
using IXVELIO;
using System.Windows.Media.TextFormatting;
using IXVELIO.Util;
using System.Runtime.CompilerServices;
using static System.Resources.ResXFileRef;
using System.Windows.Media.Media3D;
using CommonControls.Controls.MainPlayer.Dialog.Annotations;
using System.Windows.Controls.Primitives;
using System.Text.RegularExpressions;
using CommonControls.Code.MainPlayer;
using DatabaseCOM;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
    /// <summary>
    /// Interaction logic for AnnotationControl.xaml
    /// </summary>
    public partial class AnnotationControl : UserControl
    {
        /// <summary>
        /// Handles a button release on the canvas. In select mode, a plain left click that did not
        /// move or drag anything selects the shape under the pointer. In select mode, a right click
        /// opens the context menu, with each item enabled to match the current selection and
        /// clipboard.
        /// </summary>
        private void canvasAnnotation_MouseUp(object sender, MouseButtonEventArgs e)
        {
            Point pos = e.GetPosition((UIElement)sender);
            // Ctrl clicks are excluded here because canvasAnnotation_MouseDown already toggles
            // selection on the press and returns early for them.
            if (m_annotationTool != null &&
                m_annotationTool.DrawMode == AnnotationDrawingShape.eDrawMode.None && 
                e.ChangedButton == System.Windows.Input.MouseButton.Left &&
                !Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) &&
                !Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl))
            {
                // The shape is selected when the mouse is not captured, when the pointer is back
                // on m_startPos, or when no move or handle drag is under way. After a handle
                // press, m_startPos holds the handle point rather than the press point, so the
                // equality test compares against that point.
                if (!m_bMouseCapture || pos == m_startPos || (!axPlayerController.annotations.MoveShape && !m_bDragHandle))
                {
                    // Hit-tests again at the release point, so the shape under the pointer now is
                    // the one selected, not the one that was under it at the press.
                    AnnotationDrawingShape mouseOverShape = CheckMouseOverShape(e.GetPosition((UIElement)sender));
                    if (mouseOverShape != null)
                    {
                        // The click replaces the selection with this shape, so any existing
                        // handles are removed first. RemoveAllHandles also empties
                        // SelectedShapeIDs, so the ID is held once even when MouseDown added it.
                        RemoveAllHandles();
                        // The old primary ID goes to SelectShape together with the new one.
                        int iPreviouslySelectedID = m_iSelectedShapeID;
                        SelectShape(mouseOverShape.ID, iPreviouslySelectedID);
                        axPlayerController.annotations.SelectedShapeIDs.Add(mouseOverShape.ID);
                        m_iSelectedShapeID = mouseOverShape.ID;
                    }
                    // Returns whether or not a shape was hit, so a click on empty space changes
                    // nothing more in this handler.
                    return;
                }
            }
            else if (e.ChangedButton == System.Windows.Input.MouseButton.Right)
            {
                // The release point is stored in m_contextMenuMousePos even when the menu does not
                // open.
                m_contextMenuMousePos = pos;

                // The context menu opens only in select mode. Cut, Copy and Delete
                // need a selection, and Paste needs something on the clipboard.
                if (m_annotationTool != null && m_annotationTool.DrawMode == AnnotationDrawingShape.eDrawMode.None)
                {
                    // The menu is looked up from this control's resources and opened before its
                    // items are adjusted.
                    ContextMenu cm = this.FindResource("anContextMenu") as ContextMenu;
                    cm.PlacementTarget = sender as Button;
                    cm.IsOpen = true;
                    // Items are matched by Name. Any item with another name keeps its current
                    // enabled state.
                    foreach (object item in cm.Items)
                    {
                        FrameworkElement fe = item as FrameworkElement;
                        if (fe.Name == "Cut")
                        {
                            if (axPlayerController.annotations.SelectedShapeIDs.Count > 0)
                            {
                                fe.IsEnabled = true;
                            }
                            else
                            {
                                fe.IsEnabled = false;
                            }
                        }
                        else if (fe.Name == "Copy")
                        {
                            if (axPlayerController.annotations.SelectedShapeIDs.Count > 0)
                            {
                                fe.IsEnabled = true;
                            }
                            else
                            {
                                fe.IsEnabled = false;
                            }
                        }
                        else if (fe.Name == "Paste")
                        {
                            // Paste depends only on clipboardMode, not on the selection, so it can
                            // be enabled when nothing is selected.
                            if (axPlayerController.annotations.clipboardMode == CommonControls.Code.MainPlayer.Data.Annotations.eClipBoardMode.NONE)
                            {
                                fe.IsEnabled = false;
                            }
                            else
                            {
                                fe.IsEnabled = true;
                            }
                        }
                        else if (fe.Name == "Delete")
                        {
                            if (axPlayerController.annotations.SelectedShapeIDs.Count > 0)
                            {
                                fe.IsEnabled = true;
                            }
                            else
                            {
                                fe.IsEnabled = false;
                            }
                        }
                    }
                    // Marking the event handled stops routed handlers further up from acting on
                    // this right click.
                    e.Handled = true;
                    return;
                }
            }
        }

        /// <summary>
        /// Handles presses on the canvas. A right press in select mode fixes the selection that the
        /// context menu will see. A left press starts a move, resize, toggle or drawing gesture and
        /// records the state that HandleMouseOverObjects and UserControl_MouseUp read later.
        /// </summary>
        private void canvasAnnotation_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // When CanEdit is false, presses are ignored entirely, so no capture or selection
            // change happens.
            if (!CanEdit()) return;
            Point pos = e.GetPosition((UIElement)sender);
            if (e.ChangedButton == System.Windows.Input.MouseButton.Right && m_annotationTool != null && m_annotationTool.DrawMode == AnnotationDrawingShape.eDrawMode.None)
            {
                AnnotationDrawingShape mouseOverShape = CheckMouseOverShape(e.GetPosition((UIElement)sender));
                if (mouseOverShape != null)
                {
                    int iPreviouslySelectedID = m_iSelectedShapeID;
                    m_iSelectedShapeID = mouseOverShape.ID;
                    // Right-clicking a shape that is already selected keeps the whole
                    // multi-selection. Right-clicking an unselected shape replaces the selection
                    // with just that shape.
                    if (!axPlayerController.annotations.SelectedShapeIDs.Contains(mouseOverShape.ID))
                    {
                        axPlayerController.annotations.SelectedShapeIDs.Clear();
                        RemoveAllHandles();
                        axPlayerController.annotations.SelectedShapeIDs.Add(mouseOverShape.ID);
                        SelectShape(mouseOverShape.ID, iPreviouslySelectedID);
                    }
                    // Only the cursor is reset here; the menu itself opens on release in
                    // canvasAnnotation_MouseUp.
                    Mouse.OverrideCursor = m_currentCursor;
                }
                else
                {
                    // A right press on empty space drops the whole selection and redraws without
                    // handles.
                    axPlayerController.annotations.SelectedShapeIDs.Clear();
                    ClearAndRedrawAnnotationShapes();
                    m_iSelectedShapeID = -1;
                    m_iHighlightedShapeID = -1;
                }
                e.Handled = true;
            }
            else if (e.ChangedButton == System.Windows.Input.MouseButton.Left)
            {
                // If the user was typing in the newly-created empty text box and has clicked outside,
                // remove that pending empty text object (treat as cancel).
                CancelEmptyPendingTextBoxIfClickedOutside(pos);

                // The press point becomes the reference for the whole gesture. m_previousPos and
                // the gesture flags are reset so nothing from an earlier press carries over.
                m_startPos = pos;
                m_sourceCapture = (UIElement)sender;
                // Capture keeps move and release events arriving at this element even if the
                // pointer leaves it. m_bMouseCapture is the flag the preview branch of
                // HandleMouseOverObjects checks.
                Mouse.Capture(m_sourceCapture);
                m_bMouseCapture = true;
                m_previousPos = null;
                m_bDragHandle = false;
                axPlayerController.annotations.MoveShape = false;

                if (m_annotationTool != null && m_annotationTool.DrawMode == AnnotationDrawingShape.eDrawMode.None)
                {
                    int iID = -1;
                    // Handles are tested before shape bodies, so pressing a handle that lies over
                    // a shape starts a resize instead of a move.
                    Point? handle = CheckMouseOverHandles(m_startPos, ref iID);
                    if (handle != null)
                    {
                        m_iSelectedShapeID = iID;
                        // m_OriginalPos keeps the real press point for RecalculateOrientation.
                        // m_startPos takes the point CheckMouseOverHandles returned, which later
                        // DrawShape calls use as the shape's start while the pointer gives its
                        // end.
                        m_OriginalPos = m_startPos;
                        m_startPos = handle.Value;
                        m_bDragHandle = true;
                        m_bStartedToDragHandle = true;
                        // Hover handles of another shape, left over from HandleMouseOverObjects,
                        // are removed so that only the resized shape shows handles.
                        if (m_iHighlightedShapeID > -1 && m_iHighlightedShapeID != m_iSelectedShapeID)
                        {
                             RemoveHandles(m_iHighlightedShapeID);
                        }
                    }
                    else
                    {
                        int iPreviouslySelectedID = m_iSelectedShapeID;
                        AnnotationDrawingShape mouseOverShape = CheckMouseOverShape(m_startPos);
                        if (mouseOverShape != null)
                        {
                            // Ctrl toggles the shape's membership in the selection and returns
                            // without starting a move. MoveShape therefore stays false for this
                            // gesture.
                            if (Keyboard.IsKeyDown(System.Windows.Input.Key.LeftCtrl) || Keyboard.IsKeyDown(System.Windows.Input.Key.RightCtrl))
                            {
                                if (axPlayerController.annotations.SelectedShapeIDs.Contains(mouseOverShape.ID))
                                {
                                    RemoveHandles(mouseOverShape.ID);
                                    axPlayerController.annotations.SelectedShapeIDs.Remove(mouseOverShape.ID);
                                    // The primary ID is cleared when the removed shape was the
                                    // primary or when the selection is now empty. Otherwise the
                                    // primary is kept.
                                    if (m_iSelectedShapeID == mouseOverShape.ID)
                                    {
                                        m_iSelectedShapeID = -1;
                                    }
                                    else if (axPlayerController.annotations.SelectedShapeIDs.Count == 0)
                                    {
                                        m_iSelectedShapeID = -1;
                                    }
                                }
                                else
                                {
                                    // The previous ID passed is -1 because the existing selection
                                    // stays in place and only this shape is added.
                                    SelectShape(mouseOverShape.ID, -1);
                                    axPlayerController.annotations.SelectedShapeIDs.Add(mouseOverShape.ID);
                                    m_iSelectedShapeID = mouseOverShape.ID;
                                }
                                return;
                            }
                            else if (!axPlayerController.annotations.SelectedShapeIDs.Any(s => s == mouseOverShape.ID))
                            {
                                RemoveAllHandles();
                                SelectShape(mouseOverShape.ID, iPreviouslySelectedID);
                                axPlayerController.annotations.SelectedShapeIDs.Add(mouseOverShape.ID);
                                m_iSelectedShapeID = mouseOverShape.ID;
                            }

                            // m_bStartedToMoveShape lets the first move event clear handles
                            // exactly once. If it is still true at release, no move event
                            // happened.
                            axPlayerController.annotations.MoveShape = true;
                            m_bStartedToMoveShape = true;
                            // The second hit test uses the same point, so it normally returns the
                            // same shape and confirms it as the primary the offsets are measured
                            // from.
                            var shape = CheckMouseOverShape(m_startPos);
                            if (shape != null)
                            {
                                m_iSelectedShapeID = shape.ID;
                            }
                            // The offset keeps the grab point fixed inside the shape. For example,
                            // a press at (120,80) on a shape starting at (100,50) gives (20,30);
                            // moving the pointer to (150,90) later puts the start at (130,60).
                            m_moveOffset = new Point(m_startPos.X - mouseOverShape.StartX, m_startPos.Y - mouseOverShape.StartY);
                        }
                        else
                        {
                            // A press on empty space in select mode clears the selection and any
                            // highlight, and no gesture is started.
                            axPlayerController.annotations.SelectedShapeIDs.Clear();
                            ClearAndRedrawAnnotationShapes();
                            m_iSelectedShapeID = -1;
                            m_iHighlightedShapeID = -1;
                        }
                    }
                }
                else
                {
                    // In drawing mode, the selection and any highlight are dropped so the new
                    // shape is drawn without other handles showing.
                    if (m_iSelectedShapeID > -1)
                    {
                        RemoveHandles(m_iSelectedShapeID);
                        axPlayerController.annotations.SelectedShapeIDs.Clear();
                        m_iSelectedShapeID = -1;
                    }

                    if (m_iHighlightedShapeID > -1)
                    {
                        RemoveHandles(m_iHighlightedShapeID);
                        m_iHighlightedShapeID = -1;
                    }
                }
                // Every left press reaches this line except a Ctrl toggle, which returns earlier.
                m_bCanRemovePreviousChild = false;
            }
        }

        /// <summary>
        /// Called for every move and once after release. With no gesture in select mode, it shows
        /// hover handles and sets a resize or move cursor. While the mouse is captured and the
        /// pointer has left m_startPos, it redraws a preview of the move, resize or new shape.
        /// </summary>
        private void HandleMouseOverObjects(Point pos)
        {
            // Sets the base cursor first: the previous cursor in select mode, or the tool cursor
            // in drawing mode when nothing is highlighted. The hover code below can override it.
            if (m_annotationTool == null || m_annotationTool.DrawMode == AnnotationDrawingShape.eDrawMode.None)
            {
                Mouse.OverrideCursor = m_previousCursor;
            }
            else if (m_iHighlightedShapeID == -1)
            {
                Mouse.OverrideCursor = m_currentCursor;
            }

            // Hover feedback runs only when no handle drag or move is under way and the tool is in
            // select mode.
            if (!m_bDragHandle && !axPlayerController.annotations.MoveShape && m_annotationTool != null && m_annotationTool.DrawMode == AnnotationDrawingShape.eDrawMode.None)
            {
                // Find hover shape
                int iID = -1;
                // The previous highlight is kept so handles are removed or drawn only when the
                // highlighted shape changes.
                int iPreviouslyHightLightedID = m_iHighlightedShapeID;
                Point? handle = CheckMouseOverHandles(pos, ref iID);
                if (handle != null)
                {
                    // The cursor follows the handle point's position relative to the pointer. For
                    // example, with the handle at (100,100), the pointer at (110,110) gives
                    // SizeNWSE and the pointer at (90,110) gives SizeNESW. An equal coordinate
                    // counts as not less.
                    if (handle.Value.Y < pos.Y)
                    {
                        if (handle.Value.X < pos.X)
                        {
                            Mouse.OverrideCursor = Cursors.SizeNWSE;
                        }
                        else
                        {
                            Mouse.OverrideCursor = Cursors.SizeNESW;
                        }
                    }
                    else if (handle.Value.X < pos.X)
                    {
                        Mouse.OverrideCursor = Cursors.SizeNESW;
                    }
                    else
                    {
                        Mouse.OverrideCursor = Cursors.SizeNWSE;
                    }

                    m_iHighlightedShapeID = iID;
                }
                else
                {
                    AnnotationDrawingShape mouseOverShape = CheckMouseOverShape(pos);
                    if (mouseOverShape != null)
                    {
                        m_iHighlightedShapeID = mouseOverShape.ID;
                    }
                    else
                    {
                        m_iHighlightedShapeID = -1;
                    }
                }

                // Over a shape body but not over a handle, the cursor signals a move.
                if (m_iHighlightedShapeID > -1 && handle == null)
                {
                    Mouse.OverrideCursor = Cursors.SizeAll;
                }

                // Hover handles are removed when the pointer leaves a shape, but not for shapes in
                // the selection, whose handles belong to the selection.
                if (iPreviouslyHightLightedID > -1 && m_iHighlightedShapeID != iPreviouslyHightLightedID && !axPlayerController.annotations.SelectedShapeIDs.Contains(iPreviouslyHightLightedID))
                {
                    RemoveHandles(iPreviouslyHightLightedID);
                }

                // Hover handles are drawn only for an unselected shape that has just become
                // highlighted, because selected shapes already show handles.
                if (!axPlayerController.annotations.SelectedShapeIDs.Contains(m_iHighlightedShapeID) && m_iHighlightedShapeID > -1 && m_iHighlightedShapeID != iPreviouslyHightLightedID)
                {
                    AnnotationDrawingShape highlightedShape = FindShapeByID(m_iHighlightedShapeID);
                    if (highlightedShape != null)
                    {
                        DrawHandles(highlightedShape.StartX, highlightedShape.StartY, highlightedShape.Width, highlightedShape.Length, m_iHighlightedShapeID, 1d);
                    }
                }
            }
            else
            {
                // Moving element
                if (m_bMouseCapture && pos != m_startPos)
                {
                    if (axPlayerController.annotations.MoveShape)
                    {
                        double xDiff = 0;
                        double yDiff = 0;
                        AnnotationDrawingShape mouseOverShape = FindShapeByID(m_iSelectedShapeID);
                        if (mouseOverShape != null)
                        {
                            // If the selection is empty, the primary shape is added to it so the
                            // loop below moves at least that shape.
                            if (axPlayerController.annotations.SelectedShapeIDs.Count == 0)
                            {
                                axPlayerController.annotations.SelectedShapeIDs.Add(mouseOverShape.ID);
                                m_iSelectedShapeID = mouseOverShape.ID;
                            }

                            // Handles are removed on the first move event only; they are redrawn
                            // at release.
                            if (m_bStartedToMoveShape)
                            {
                                m_bStartedToMoveShape = false;
                                foreach (int iID in axPlayerController.annotations.SelectedShapeIDs)
                                {
                                    RemoveHandles(iID);
                                }
                            }

                            foreach (int iID in axPlayerController.annotations.SelectedShapeIDs)
                            {
                                AnnotationDrawingShape selectedShape = FindShapeByID(iID);
                                if (selectedShape != null)
                                {
                                    if (m_iSelectedShapeID == iID)
                                    {
                                        // This is the same offset arithmetic as in MouseDown. pos
                                        // is then replaced by the shape's end corner, start plus
                                        // Width and Length, so DrawShape keeps the shape's size.
                                        m_startPos = new Point(pos.X- m_moveOffset.X, pos.Y- m_moveOffset.Y);
                                        pos = new Point(m_startPos.X + selectedShape.Width, m_startPos.Y + selectedShape.Length);
                                        DrawShape(pos, true, selectedShape.Text, selectedShape.colourBrush, selectedShape.drawMode, selectedShape.FontName, selectedShape.ScaledFontSize, selectedShape.LineType, selectedShape.LineThickness);
                                    }
                                    else
                                    {
                                        // Other shapes keep their stored distance from the
                                        // primary. For example, a primary at (100,50) and another
                                        // shape at (60,40) give a difference of (40,10); with the
                                        // primary's new start at (130,60), the other shape is
                                        // drawn from (90,50).
                                        xDiff = mouseOverShape.StartX - selectedShape.StartX;
                                        yDiff = mouseOverShape.StartY - selectedShape.StartY;
                                        Point newStartPos = m_startPos;
                                        m_startPos = new Point(m_startPos.X - xDiff, m_startPos.Y - yDiff);
                                        Point newPos = new Point(m_startPos.X + selectedShape.Width, m_startPos.Y + selectedShape.Length);
                                        int iPreviouslySelectedID = m_iSelectedShapeID;
                                        // m_iSelectedShapeID and m_startPos are swapped
                                        // temporarily so this DrawShape call acts on the other
                                        // shape. Both are restored afterwards so the primary stays
                                        // the reference.
                                        m_iSelectedShapeID = iID;
                                        DrawShape(newPos, true, selectedShape.Text, selectedShape.colourBrush, selectedShape.drawMode, selectedShape.FontName, selectedShape.ScaledFontSize, selectedShape.LineType, selectedShape.LineThickness);
                                        m_iSelectedShapeID = iPreviouslySelectedID;
                                        m_startPos = newStartPos;
                                    }
                                }

                            }
                        }
                    }
                    else if (m_bDragHandle)
                    {
                        // Handles of the resized shape are removed on the first drag event only.
                        if (m_bStartedToDragHandle)
                        {
                            m_bStartedToDragHandle = false;
                            RemoveHandles(m_iSelectedShapeID);
                        }
                        AnnotationDrawingShape selectedShape = FindShapeByID(m_iSelectedShapeID);
                        if (selectedShape != null)
                        {
                            Point newPos = pos;
                            Point newStartPos = m_startPos;
                            // The out parameters overwrite m_startPos and pos. The copies taken
                            // above restore them at the end, so the anchor stays fixed for the
                            // next move event.
                            RecalculateOrientation(pos, m_startPos, selectedShape, out m_startPos, out pos);
                            string szText = selectedShape.Text;
                            // Point-sequence shapes also get their point text rescaled to the new
                            // box. A null result keeps the stored text.
                            if (selectedShape.drawMode == AnnotationDrawingShape.eDrawMode.PointSequence)
                            {
                                string szAdjustedText = CommonControls.Code.MainPlayer.Data.Annotations.ResizePointSequences(selectedShape, m_startPos, pos);
                                if (szAdjustedText != null)
                                {
                                    szText = szAdjustedText;
                                }
                            }
                            DrawShape(pos, true, szText , selectedShape.colourBrush, selectedShape.drawMode, selectedShape.FontName, selectedShape.ScaledFontSize, selectedShape.LineType, selectedShape.LineThickness);

                            pos = newPos;
                            m_startPos = newStartPos;
                        }
                    }
                    else if (m_annotationTool != null)
                    {
                        // In drawing mode the preview uses the tool's settings and empty text.
                        DrawShape(pos, true,"", m_annotationTool.ColourBrush, m_annotationTool.DrawMode, m_annotationTool.FontName, m_annotationTool.FontSize, m_annotationTool.LineType, m_annotationTool.LineThickness);
                    }
                }
            }
        }

        /// <summary>
        /// Hover and preview handling is skipped while m_bTextboxFocus is set, so typing in a text
        /// box is not disturbed.
        /// </summary>
        private void UserControl_MouseMove(object sender, MouseEventArgs e)
        {
            if (!CanEdit() || m_bTextboxFocus) return;
            Control c = sender as Control;
            Point pos = e.GetPosition(c);
            HandleMouseOverObjects(pos);
        }

        /// <summary>
        /// Orders the anchor pos2 and the pointer pos into a start and end for a resize. Each axis
        /// keeps the sign of the shape's Width or Length unless the pointer has crossed the anchor
        /// relative to the original press point, in which case the order flips.
        /// </summary>
        private void RecalculateOrientation(Point pos, Point pos2, AnnotationDrawingShape shape, out Point start, out Point end)
        {
            Point ptLow = new Point(Math.Min(pos2.X, pos.X), Math.Min(pos2.Y, pos.Y));
            Point ptHigh = new Point(Math.Max(pos2.X, pos.X), Math.Max(pos2.Y, pos.Y));

            double xEnd;
            double yEnd;
            double xStart;
            double yStart;

            // Despite their names, these flags are true when the pointer lies on the opposite side
            // of the anchor from m_OriginalPos on that axis. Equal coordinates leave them false.
            bool bBothPointsHaveSameXValue = (m_OriginalPos.X < pos2.X && pos.X > pos2.X) || (m_OriginalPos.X > pos2.X && pos.X < pos2.X);
            bool bBothPointsHaveSameYValue = (m_OriginalPos.Y < pos2.Y && pos.Y > pos2.Y) || (m_OriginalPos.Y > pos2.Y && pos.Y < pos2.Y);

            // For example, with the anchor at x=100, the press at x=150 and a positive Width: the
            // pointer at 130 gives start 100, end 130, while the pointer at 80 crosses and gives
            // start 100, end 80.
            if (!bBothPointsHaveSameXValue)
            {
                // A Width below zero reverses the pairing, so a shape stored right-to-left keeps
                // its direction. A zero Width counts as positive.
                if (shape.Width < 0)
                {
                    xEnd = ptLow.X;
                    xStart = ptHigh.X;
                }
                else
                {
                    xEnd = ptHigh.X;
                    xStart = ptLow.X;
                }
            }
            else
            {
                if (shape.Width < 0)
                {
                    xEnd = ptHigh.X;
                    xStart = ptLow.X;
                }
                else
                {
                    xEnd = ptLow.X;
                    xStart = ptHigh.X;
                }
            }

            // The Y axis follows the same rules, using Length in place of Width.
            if (!bBothPointsHaveSameYValue)
            {
                if (shape.Length < 0)
                {
                    yEnd = ptLow.Y;
                    yStart = ptHigh.Y;
                }
                else
                {
                    yEnd = ptHigh.Y;
                    yStart = ptLow.Y;
                }
            }
            else
            {
                if (shape.Length < 0)
                {
                    yEnd = ptHigh.Y;
                    yStart = ptLow.Y;
                }
                else
                {
                    yEnd = ptLow.Y;
                    yStart = ptHigh.Y;
                }
            }

            end = new Point(xEnd, yEnd);
            start = new Point(xStart, yStart);
        }
      
        /// <summary>
        /// Resets every gesture flag before redrawing, so no move or drag state survives a redraw.
        /// </summary>
        private void ClearAndRedrawAnnotationShapes()
        {
            m_bDragHandle = false;
            axPlayerController.annotations.MoveShape = false;
            m_bStartedToDragHandle = false;
            m_bStartedToMoveShape = false;
            m_bCanRemovePreviousChild = false;
            RedrawShapes();
        }

        /// <summary>
        /// Saves the current annotation only when one exists and AnnotationIndexAtCurrentPos is not
        /// null. Otherwise the change stays only on screen.
        /// </summary>
        private void UpdateAnnotation()
        {
            Annotation currentAnnotation = axPlayerController.annotations.GetCurrentAnnotation();
            if (currentAnnotation != null)
            {
                if (axPlayerController.annotations.AnnotationIndexAtCurrentPos != null)
                {
                    axPlayerController.annotations.UpdateAnnotation(currentAnnotation);
                }
            }
        }

        /// <summary>
        /// Commits a left-button gesture on release: the final position of moved shapes, the new
        /// size of a resized shape, or a new shape from the drawing tool. It then refreshes hover
        /// state and the annotation thumbnail.
        /// </summary>
        private void UserControl_MouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!CanEdit()) return;
            if (e.ChangedButton != System.Windows.Input.MouseButton.Left)
            {
                return;
            }

            Control c = sender as Control;
            Point pos = e.GetPosition(c);

            // Releasing capture and clearing m_bMouseCapture stops HandleMouseOverObjects from
            // drawing further previews.
            Mouse.Capture(null);
            m_bMouseCapture = false;

            // These defaults only hold until a branch below sets bCanCreateShape. Each such branch
            // overwrites every value except the text, which stays empty for new tool shapes.
            string szText = "";
            SolidColorBrush brush = new SolidColorBrush(Color.FromRgb(0, 0, 0));
            string fontName = "Arial";
            int fontSize = 10;
            AnnotationDrawingShape.eDrawMode drawMode = AnnotationDrawingShape.eDrawMode.Arrow;
            AnnotationDrawingShape.eLineType lineType = AnnotationDrawingShape.eLineType.Solid;
            double lineThickness = 1;
            bool bCanCreateShape = false;

            // Picks the settings source in the same priority as the preview: a move first, then a
            // handle drag, then the drawing tool.
            if (axPlayerController.annotations.MoveShape)
            {
                AnnotationDrawingShape selectedShape = FindShapeByID(m_iSelectedShapeID);
                if (selectedShape != null)
                {
                    szText = selectedShape.Text;
                    // The final start and end of a moved shape use the same offset arithmetic as
                    // the move preview.
                    m_startPos = new Point(pos.X - m_moveOffset.X, pos.Y - m_moveOffset.Y);
                    pos = new Point(m_startPos.X + selectedShape.Width, m_startPos.Y + selectedShape.Length);
                    brush = selectedShape.colourBrush;
                    drawMode = selectedShape.drawMode;
                    fontName = selectedShape.FontName;
                    fontSize = selectedShape.ScaledFontSize;
                    lineType = selectedShape.LineType;
                    lineThickness = selectedShape.LineThickness;
                    bCanCreateShape = true;
                }
            }
            else if (m_bDragHandle)
            {
                AnnotationDrawingShape selectedShape = FindShapeByID(m_iSelectedShapeID);
                if (selectedShape != null)
                {
                    szText = selectedShape.Text;
                    // Unlike the preview, the recalculated m_startPos and pos are kept here
                    // because they are the final corners.
                    RecalculateOrientation(pos, m_startPos, selectedShape, out m_startPos, out pos);
                    brush = selectedShape.colourBrush;
                    drawMode = selectedShape.drawMode;
                    fontName = selectedShape.FontName;
                    fontSize = selectedShape.ScaledFontSize;
                    lineType = selectedShape.LineType;
                    lineThickness = selectedShape.LineThickness;
                    bCanCreateShape = true;
                }
            }
            else if (m_annotationTool != null)
            {
                brush = m_annotationTool.ColourBrush;
                drawMode = m_annotationTool.DrawMode;
                fontName = m_annotationTool.FontName;
                fontSize = m_annotationTool.FontSize;
                lineType = m_annotationTool.LineType;
                lineThickness = m_annotationTool.LineThickness;
                bCanCreateShape = true;
            }

            UIElement chgObj = null;
            if (bCanCreateShape)
            {
                // DrawShape is called with false here and with true during previews. Only a
                // non-null result lets the commit steps below run.
                chgObj = DrawShape(pos, false, szText, brush, drawMode, fontName, fontSize, lineType, lineThickness);
                if (chgObj != null)
                {
                    this.Focus();
                    if (m_bDragHandle)
                    {
                        // If m_bStartedToDragHandle is still true, no move event happened during
                        // the drag, so nothing is saved.
                        if (!m_bStartedToDragHandle)
                        {
                            
                            var selectedShape = FindShapeByID(m_iSelectedShapeID);
                            if (selectedShape != null)
                            {
                                // Any failure while resizing or saving is logged on the UI
                                // dispatcher and marks CurrentConnectionOpen false. The exception
                                // is not rethrown, so the selection reset below still runs.
                                try
                                {
                                    if (selectedShape.drawMode == AnnotationDrawingShape.eDrawMode.PointSequence)
                                    {
                                        string szAdjustedText = CommonControls.Code.MainPlayer.Data.Annotations.ResizePointSequences(selectedShape, m_startPos, pos);
                                        if (szAdjustedText != null)
                                        {
                                            selectedShape.Text = szAdjustedText;
                                        }
                                    }

                                    UpdateDrawingShapeDimensions(pos, selectedShape);
                                    UpdateAnnotation();
                                }
                                catch (Npgsql.NpgsqlException ex)
                                {
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        cPostGresDatabase.LogError(ex);
                                    });
                                    axPlayerController.annotations.CurrentConnectionOpen = false;
                                }
                                catch (System.IO.IOException ex)
                                {
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        cPostGresDatabase.LogError(ex);
                                    });
                                    axPlayerController.annotations.CurrentConnectionOpen = false;
                                }
                                catch (UnrecognisedPglException ex)
                                {
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        cPostGresDatabase.LogError(ex);
                                    });
                                    axPlayerController.annotations.CurrentConnectionOpen = false;
                                }
                                catch (Exception ex)
                                {
                                    Application.Current.Dispatcher.Invoke(() =>
                                    {
                                        cPostGresDatabase.LogError(ex);
                                    });
                                    axPlayerController.annotations.CurrentConnectionOpen = false;
                                }
                            }
                            // After a resize, the selection is reset to only the resized shape and
                            // its handles are redrawn.
                            axPlayerController.annotations.SelectedShapeIDs.Clear();
                            ClearAndRedrawAnnotationShapes();
                            SelectShape(selectedShape.ID, -1);
                            axPlayerController.annotations.SelectedShapeIDs.Add(selectedShape.ID);
                            m_iSelectedShapeID = selectedShape.ID;
                        }
                        m_bDragHandle = false;
                        // Set after both a handle drag and a move commit.
                        m_bBlockRedrawFromThread = true;
                    }
                    else if (axPlayerController.annotations.MoveShape)
                    {
                        double xDiff = 0;
                        double yDiff = 0;
                        AnnotationDrawingShape selectedShape = FindShapeByID(m_iSelectedShapeID);
                        if (selectedShape != null)
                        {
                            int iOriginalSelectedShapesCount = axPlayerController.annotations.SelectedShapeIDs.Count;
                            // Positions are saved only if at least one move event happened and
                            // something is selected. A press and release with no movement skips
                            // this block.
                            if (!m_bStartedToMoveShape && iOriginalSelectedShapesCount > 0)
                            {
                                int iX = 0;
                                int iY = 0;
                                int iWidth = 0;
                                int iHeight = 0;
                                // The picture rectangle and DPI are read once and used for every
                                // moved shape.
                                axPlayerController.GetActivePicturePos(ref iX, ref iY, ref iWidth, ref iHeight);
                                double dDPIX = axPlayerController.annotations.dpiX;
                                double dDPIY = axPlayerController.annotations.dpiY;
                                foreach (int iID in axPlayerController.annotations.SelectedShapeIDs)
                                {
                                    AnnotationDrawingShape selectedShape2 = FindShapeByID(iID);
                                    if (iID != m_iSelectedShapeID)
                                    {
                                        // Offsets come from the stored positions, as in the
                                        // preview, so each shape keeps its distance from the
                                        // primary.
                                        xDiff = selectedShape.StartX - selectedShape2.StartX;
                                        yDiff = selectedShape.StartY - selectedShape2.StartY;
                                        Point originalStartPos = m_startPos;
                                        m_startPos = new Point(m_startPos.X - xDiff, m_startPos.Y - yDiff);

                                        UpdateDrawingShapeLocation(m_startPos, selectedShape2, iX, iY, iWidth, iHeight, dDPIX, dDPIY);
                                        m_startPos = originalStartPos;
                                    }
                                }
                                // The primary is placed after the others, because their offsets
                                // read its StartX and StartY.
                                UpdateDrawingShapeLocation(m_startPos, selectedShape, iX, iY, iWidth, iHeight, dDPIX, dDPIY);
                                // The database update is issued once for the whole selection,
                                // followed by saving the annotation.
                                UpdateDrawingShapeLocationInDatabase(axPlayerController.annotations.SelectedShapeIDs);
                                UpdateAnnotation();
                                m_updatedAnnotations = null;
                                m_updatedDataDetections = null;
                                m_iHighlightedShapeID = -1;

                                // A single text shape skips the full redraw and is simply
                                // reselected. Any other case redraws and reselects every shape in
                                // the list.
                                if (selectedShape.drawMode != AnnotationDrawingShape.eDrawMode.Text || iOriginalSelectedShapesCount > 1)
                                {
                                    ClearAndRedrawAnnotationShapes();
                                    foreach (int iID in axPlayerController.annotations.SelectedShapeIDs)
                                    {
                                        SelectShape(iID, -1);
                                    }
                                    // The primary becomes the ID at the original count minus one.
                                    // For example, with three selected shapes it is the ID at
                                    // index 2.
                                    m_iSelectedShapeID = axPlayerController.annotations.SelectedShapeIDs[iOriginalSelectedShapesCount-1];
                                }
                                else
                                {
                                    SelectShape(selectedShape.ID, -1);
                                    m_iSelectedShapeID = selectedShape.ID;
                                }

                            }
                            else if (selectedShape.drawMode == AnnotationDrawingShape.eDrawMode.Text)
                            {
                                m_iTextBoxShapeID = m_iSelectedShapeID;
                                TextBox tb = (TextBox)canvasAnnotation.Children[selectedShape.canvasPosition];
                                tb.Focusable = true;
                                tb.Focus();
                            }
                        }
                        // Clearing MoveShape ends the move, so later moves return to hover
                        // handling.
                        axPlayerController.annotations.MoveShape = false;
                        m_bBlockRedrawFromThread = true;
                    }
                    else if (m_annotationTool != null)
                    {
                        // In drawing mode, any handles still showing are removed before the new
                        // shape is registered.
                        if (m_iSelectedShapeID > -1)
                        {
                            RemoveHandles(m_iSelectedShapeID);
                        }

                        if (m_iHighlightedShapeID > -1)
                        {
                            RemoveHandles(m_iHighlightedShapeID);
                        }

                        // The index of the last canvas child is passed as the new shape's canvas
                        // position.
                        int iCanvasPositionNew = this.canvasAnnotation.Children.Count - 1;
                        AnnotationDrawingShape newShape = AddDrawingShape(chgObj, pos, iCanvasPositionNew);
                        if (newShape != null)
                        {
                            // Non-text shapes clear the cached update lists and redraw right away.
                            if (newShape.drawMode != AnnotationDrawingShape.eDrawMode.Text)
                            {
                                m_updatedAnnotations = null;
                                m_updatedDataDetections = null;
                                ClearAndRedrawAnnotationShapes();
                            }
                            else
                            {
                                // Keep the newly created text box open for editing.
                                // Store shape & textbox as "pending" so the user can back out:
                                // - If they leave it empty and click away -> cancel (remove object)
                                // - If they type and click away -> save
                                m_iTextBoxShapeID = newShape.ID;
                                m_pendingTextBoxShape = newShape;

                                // The early return below skips the hover refresh and the thumbnail
                                // update while the new text box waits for input.
                                m_bCreatedTextBox = true;
                                TextBox tb = (TextBox)canvasAnnotation.Children[newShape.canvasPosition];
                                m_pendingTextBox = tb;
                                tb.Focusable = true;
                                tb.Focus();
                                e.Handled = true;
                                return;
                            }

                        }

                        // A fresh line group and a cleared m_prevPos prepare the tool for the next
                        // drawing gesture.
                        m_lineGroup = new GeometryGroup();
                        m_prevPos = null;
                    }
                }
            }
            // Refreshes hover and cursor state. After a move or handle drag, pos holds the
            // computed end corner, not the pointer position.
            HandleMouseOverObjects(pos);

            // A thumbnail is captured only when DrawShape returned an element.
            if (chgObj != null)
            {
                UpdateCurrentAnnotationThumbnail();
            }
        }

        /// <summary>
        /// Builds a thumbnail for the current annotation and stores it under annotationID. It
        /// blends the shapes onto the background image when one is shown, and falls back to a
        /// direct capture otherwise.
        /// </summary>
        private void UpdateCurrentAnnotationThumbnail()
        {
            // A negative annotationID means there is no annotation to attach a thumbnail to.
            if (axPlayerController.annotations.annotationID < 0) return;

            byte[] bytes = null;
            if (imgBackground.Source != null)
            {

                // The background is encoded as PNG bytes and decoded into a bitmap. The shapes are
                // blended onto it at display size, and the result is turned into thumbnail bytes
                // with the argument 640.
                using (var bitmap = ImageHelper.ConvertByteArrayToBitmap(
                    ImageHelper.ConvertImageSourceToBytes(new PngBitmapEncoder(), imgBackground.Source)))
                {
                    using (var blended = axPlayerController.annotations.CaptureAnnotationScreen(
                        bitmap,
                        axPlayerController.annotations.annotationDrawingShapes,
                        AXPlayerController.eScreenGrabMode.DISPLAY_SIZE))
                    {
                        bytes = axPlayerController.annotations.ConvertBitmapToThumbnailBytes(blended, 640);
                    }
                }
            }

            // The fallback capture is used when there is no background image or when the blended
            // conversion produced no bytes.
            if (bytes == null)
            {
                bytes = axPlayerController.annotations.CaptureAnnotationThumbnailBytes(640, null);
            }
            axPlayerController.annotations.UpdateAnnotationThumbnail(axPlayerController.annotations.annotationID, bytes);
        }
    }
}
