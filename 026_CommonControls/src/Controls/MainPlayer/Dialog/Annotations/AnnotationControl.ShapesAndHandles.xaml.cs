/*
 * Switches the annotation surface between the live player and a paused screen grab with annotation
 * shapes drawn over it on canvasAnnotation, and handles hit-testing, selection handles and
 * text-box editing for those shapes. HandlePositionChanged looks up the annotation at the paused
 * frame and stores the result in shared state on axPlayerController.annotations.
 * InitialiseAnnotations then grabs the frame as the background, rebuilds the canvas from
 * annotationDrawingShapes and hides the player. The hit-test helpers scan the shape list from last
 * to first, so the shape drawn on top wins. Selection handles are Path elements whose Tag holds
 * the shape ID as a string. A new text shape is tracked through the pending text-box fields until
 * it loses focus (commit) or is left empty (cancel).
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using CommonControls.Code.MainPlayer.Data;
using System.Windows.Threading;
using System.Windows.Forms.Integration;
using IXVELIO.Util;
using System.IO;
using Npgsql;
using CommonControls.Code;
using Newtonsoft.Json;
using static CommonControls.Controls.MainPlayer.Dialog.Annotations.AnnotationToolBox;
using static CommonControls.Code.MainPlayer.Data.AnnotationDrawingShape;
using Path = System.Windows.Shapes.Path;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
	/// <summary>
	/// Interaction logic for AnnotationControl.xaml
	/// </summary>
	public partial class AnnotationControl : UserControl
	{
		/// <summary>
		/// Animation data reported by OCX when the position changes either by user playback or scrolling. Adjust annotations accordingly.
		/// </summary>
		private void HandlePositionChanged()
		{
			// annotationFrame is set even when the branch below is skipped;
			// UserControl_SizeChanged tests it against -1.
			axPlayerController.annotations.annotationFrame = axPlayerController.positionFromOCXEvent;
			// The lookup runs only while the connection is open, no resume is in progress and the
			// player is paused; otherwise an active annotation mode is switched off.
			if(axPlayerController.annotations.CurrentConnectionOpen == true && axPlayerController.resumePlaybackState.doingResumePlayback == false && axPlayerController.playState == AXPlayerWrapper.PlayState.Pause)
			{
				Annotation currentAnnotation;
				bool bStandardAnnotation;
				int? iAnnotationIndex = axPlayerController.annotations.FindAnnotation(axPlayerController.positionFromOCXEvent, out currentAnnotation, out bStandardAnnotation);
                // No annotation at this position: clear the current index and ID and take the
                // toolbox out of pointer mode.
                if (iAnnotationIndex == null)
				{
					axPlayerController.annotations.AnnotationIndexAtCurrentPos = null;
					axPlayerController.annotations.annotationID = -1;
					axPlayerController.annotations.standardAnnotationsAtSamePosition = false;
					if (m_annotationTool != null)
					{
						m_annotationTool.DeselectPointerMode();
					}
				}
				else
                {
					axPlayerController.annotations.AnnotationIndexAtCurrentPos = iAnnotationIndex;
					axPlayerController.annotations.standardAnnotationsAtSamePosition = bStandardAnnotation;
					axPlayerController.annotations.GetAnnotationByIndex(axPlayerController.annotations.AnnotationIndexAtCurrentPos); 
				}

				// AnnotationIndexAtCurrentPos was just set from the lookup result, so this test
				// follows whether an annotation was found.
				if (axPlayerController.annotations.AnnotationIndexAtCurrentPos != null)
				{
					axPlayerController.annotations.SelectedAnnotationIndex = axPlayerController.annotations.AnnotationIndexAtCurrentPos;
					// Makes WPF re-evaluate command CanExecute so bound buttons reflect the new
					// selection.
					System.Windows.Input.CommandManager.InvalidateRequerySuggested();

					// AnnotationMode must be true first, because InitialiseAnnotations only grabs
					// the frame and redraws when the mode is on and the player is paused.
					axPlayerController.AnnotationMode = true;
					InitialiseAnnotations();
				}
				else
                {
                    // Paused with no annotation here: drop the shapes and saved bitmap. If
                    // AnnotationMode is off, InitialiseAnnotations resets the toolbox and shows
                    // the player.
                    axPlayerController.annotations.annotationDrawingShapes.Clear();
                    axPlayerController.annotations.SavedBitmapFile = null;
                    InitialiseAnnotations();
				}
			}
			else if (axPlayerController.AnnotationMode)
			{
				// Playing or resuming while in annotation mode: leave the mode and clear its
				// state. InitialiseAnnotations then takes its else branch and shows the live
				// player.
				axPlayerController.AnnotationMode = false;
				axPlayerController.annotations.annotationID = -1;
				axPlayerController.annotations.annotationDrawingShapes.Clear();
				axPlayerController.annotations.SavedBitmapFile = null;
				if (m_annotationTool != null)
				{
					m_annotationTool.ResetButtons();
				}

				InitialiseAnnotations();
			}
		}

        /// <summary>
        /// Showing happens at once. Hiding is queued at ContextIdle priority, so it runs only after
        /// the dispatcher has handled pending higher-priority work such as input and rendering.
        /// </summary>
        void ShowPlayerImmediately(bool bShow = true)
        {
			if(bShow)
            {
                if (m_player.Visibility != Visibility.Visible)
                {
                    m_player.Visibility = Visibility.Visible;
                }
            }
			else
            {
                if (m_player.Visibility == Visibility.Visible)
 				{
                    this.Dispatcher.BeginInvoke(DispatcherPriority.ContextIdle, new Action(() =>
                    {
                        m_player.Visibility = Visibility.Hidden;
                    }));
                }
            }
        }

		/// <summary>
		/// Debounces visibility changes: each call records the wanted state and restarts a 500 ms
		/// timer, and only the last state is applied. Example: ShowPlayer(false) at 0 ms, then
		/// ShowPlayer(true) at 200 ms, restarts the timer, so the player is shown at 700 ms.
		/// </summary>
		void ShowPlayer(bool bShow = true)
		{
			if (bShow)
				playerVisibility = Visibility.Visible;
			else
				playerVisibility = Visibility.Hidden;

			if(timerShowPlayer == null)
			{
				// The timer is created once and reused; Stop then Start restarts the full
				// interval.
				timerShowPlayer = new DispatcherTimer();
				timerShowPlayer.Tick += new EventHandler(TimerShowPlayer_Tick);
				timerShowPlayer.Interval = new TimeSpan(0, 0, 0, 0, 500);

				timerShowPlayer.Start();
			}
			else
			{
				timerShowPlayer.Stop();
				timerShowPlayer.Start();
			}
		}

		void TimerShowPlayer_Tick(object sender, EventArgs e)
		{
            if (m_player != null)
            {
                ShowPlayerImmediately((playerVisibility == Visibility.Visible) ? true : false);
            }
			// Stopping makes each request fire once rather than every 500 ms.
			timerShowPlayer.Stop();
		}

		/// <summary>
		/// Toolbox controls are enabled from CanEdit before anything else. With annotation mode on
		/// and the player paused, the frame is grabbed, selection is reset, the canvas is rebuilt
		/// and the player is hidden; in any other state the mode is cleared and the player shown.
		/// </summary>
		public void InitialiseAnnotations(bool bRequireScreenGrab = true, bool bShowPlayerImmediately = false)
		{
			m_annotationTool.EnableControls(CanEdit());

			if (m_player != null && axPlayerController != null)
			{
				if (axPlayerController.AnnotationMode && axPlayerController.playState == AXPlayerWrapper.PlayState.Pause)
				{
					// Invoking an empty action at Background priority blocks until the dispatcher
					// has processed queued work of higher priority, such as layout and rendering,
					// before the screen grab.
					this.Dispatcher.Invoke(new Action(() =>
					{
					}), DispatcherPriority.Background);

					if (bRequireScreenGrab)
					{
						// Grab failures are ignored, so the previous background image stays in
						// place.
						try
						{
							SetPlayerScreenGrabAsBackground();
						}
						catch (Exception)
						{

						}
					}

					// -1 means no shape is selected or highlighted. m_AnnotationID is reset to 0
					// and then set by RedrawShapes to the shape count.
					m_iSelectedShapeID = -1;
                    axPlayerController.annotations.SelectedShapeIDs.Clear();
                    m_iHighlightedShapeID = -1;
					m_bCanRemovePreviousChild = false;
					m_AnnotationID = 0;

					ClearShapes();
					RedrawShapes();

					// The player is hidden only after the redraw, so the canvas over the grabbed
					// frame becomes visible. By default this waits the 500 ms debounce.
					if (bShowPlayerImmediately)
						ShowPlayerImmediately(false);
					else
						ShowPlayer(false);
				}
				else
				{
					if (m_annotationTool != null)
					{
						m_annotationTool.ResetButtons();
					}

					axPlayerController.AnnotationMode = false;
					ShowPlayerImmediately();
				}
			}
		}

		void SetPlayerScreenGrabAsBackground()
		{
			// GetScreenBitmap returns the path of an image file at display size. The file is
			// loaded as the background and then deleted, and delete errors are ignored.
			string sFile = axPlayerController.GetScreenBitmap(AXPlayerController.eScreenGrabMode.DISPLAY_SIZE);
			BitmapImage bmp = ImageHelper.GetImageFromFilePath(sFile);

			imgBackground.Source = bmp;

			try
			{
				File.Delete(sFile);
			}
			catch (Exception)
			{

			}
		}

		/// <summary>
		/// Shows the player, pauses it and seeks by setting currentPosition. The cast throws
		/// InvalidCastException if m_player is not a WindowsFormsHost.
		/// </summary>
		public void InitialiseAtFrame(int iFrame)
		{
			ShowPlayerImmediately();
			WindowsFormsHost host = (WindowsFormsHost)m_player;
			System.Threading.Thread.Sleep(10);

			axPlayerController.Pause();
			axPlayerController.currentPosition = iFrame;
		}

		/// <summary>
		/// InitialiseAnnotations may hide the player again after the debounce if annotation mode is
		/// on and the player is paused.
		/// </summary>
		public void ShowPlayerAndInitialise()
		{
			ShowPlayerImmediately();
			InitialiseAnnotations(true);
		}

		/// <summary>
		/// Removes every canvas child, including handles and text boxes; annotationDrawingShapes is
		/// left as it is.
		/// </summary>
		public void ClearShapes()
		{
			if (canvasAnnotation != null)
			{
				if (canvasAnnotation.Children != null)
				{
					canvasAnnotation.Children.Clear();
				}
			}
		}

		/// <summary>
		/// Resets selection and drag state, then rebuilds the canvas in list order, so later shapes
		/// are drawn above earlier ones. This matches the last-to-first order of the hit tests.
		/// </summary>
		public void RedrawShapes()
		{
			m_iSelectedShapeID = -1;
			m_iHighlightedShapeID = -1;
			m_bDragHandle = false;
			axPlayerController.annotations.MoveShape = false;
			m_bStartedToDragHandle = false;
			m_bStartedToMoveShape = false;

			m_bCanRemovePreviousChild = false;

			if (canvasAnnotation != null)
			{
				if (canvasAnnotation.Children != null)
				{
					canvasAnnotation.Children.Clear();

					if (axPlayerController.annotations.annotationDrawingShapes != null)
					{
						foreach (AnnotationDrawingShape shape in axPlayerController.annotations.annotationDrawingShapes)
						{
							// colour is a decimal "r,g,b" string; for example "255,0,0" gives red.
							// Convert.ToByte throws on values outside 0–255, and fewer than three
							// parts throw IndexOutOfRangeException.
							string[] rgb = shape.colour.Split(',');
							// Records the child count before drawing, which is the index this
							// shape's first element takes; CancelPendingTextBox removes by this
							// index.
							shape.canvasPosition = canvasAnnotation.Children.Count;

							// m_startPos is set before DrawShape, which is given only the opposite
							// corner.
							m_startPos = new Point(shape.StartX, shape.StartY);
							// Width and Length may be negative for shapes dragged left or up; the
							// Min/Max logic in the hit tests accepts either sign.
							Point currentPoint = new Point(m_startPos.X + shape.Width, m_startPos.Y + shape.Length);

							DrawShape(currentPoint, false, shape.Text, new SolidColorBrush(Color.FromRgb(Convert.ToByte(rgb[0]), Convert.ToByte(rgb[1]), Convert.ToByte(rgb[2]))), shape.drawMode, shape.FontName, shape.ScaledFontSize, shape.LineType, shape.LineThickness);
						}
						m_AnnotationID = axPlayerController.annotations.annotationDrawingShapes.Count;
					}
				}
			}
		}

		public AnnotationToolBox getAnnotationToolBoxControl()
		{
			return m_annotationTool;
		}

		private void Annotation_PreviewMouseDown(object sender, MouseButtonEventArgs e)
		{
			// Only the left button cancels an empty pending text box clicked outside of; focus
			// then moves to the control.
			if (e.ChangedButton != MouseButton.Left)
				return;

			CancelEmptyPendingTextBoxIfClickedOutside(e.GetPosition(this.canvasAnnotation));
			this.Focus();
		}

		/// <summary>
		/// True when pos lies within m_dblMouseHoverDetectRegionSize of a vertical edge while
		/// inside the vertical span, or of a horizontal edge while inside the horizontal span.
		/// Example: start (10,10), width 100, length 50, region 5: pos (12,30) has Y in [10,60] and
		/// |12−10|=2&lt;5, so it returns true.
		/// </summary>
		bool PointOverRectBorder(Point pos, double dblStartX, double dblStartY, double dblWidth, double dblLength)
		{
			double dblEndX = dblStartX + dblWidth;
			double dblEndY = dblStartY + dblLength;

			// A zero-width or zero-height rectangle is widened by 1 on each side so it still has a
			// span to test.
			if(dblStartX == dblEndX)
			{
				dblEndX++;
				dblStartX--;
			}

			if (dblStartY == dblEndY)
			{
				dblEndY++;
				dblStartY--;
			}

			//Is pos inside top and bottom horizontal lines
			if (pos.Y >= Math.Min(dblStartY, dblEndY) && pos.Y <= Math.Max(dblStartY, dblEndY))
			{
				if (Math.Abs(pos.X-Math.Min(dblStartX, dblEndX)) < m_dblMouseHoverDetectRegionSize || Math.Abs(pos.X - Math.Max(dblStartX, dblEndX)) < m_dblMouseHoverDetectRegionSize)
				{
					return true;
				}
			}

			if (pos.X >= Math.Min(dblStartX, dblEndX) && pos.X <= Math.Max(dblStartX, dblEndX))
			{
				if (Math.Abs(pos.Y - Math.Min(dblStartY, dblEndY)) < m_dblMouseHoverDetectRegionSize || Math.Abs(pos.Y - Math.Max(dblStartY, dblEndY)) < m_dblMouseHoverDetectRegionSize)
				{
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Inclusive bounds test normalised with Min/Max. Example: start X 100 with width −40 gives
		/// the X range [60,100].
		/// </summary>
		bool PointInRect(Point pos, double dblStartX, double dblStartY, double dblWidth, double dblLength)
		{
			double dblEndX = dblStartX + dblWidth;
			double dblEndY = dblStartY + dblLength;

			if (dblStartX == dblEndX)
			{
				dblEndX++;
				dblStartX--;
			}

			if (dblStartY == dblEndY)
			{
				dblEndY++;
				dblStartY--;
			}

			if (pos.X >= Math.Min(dblStartX, dblEndX) && pos.X <= Math.Max(dblStartX, dblEndX) && pos.Y >= Math.Min(dblStartY, dblEndY) && pos.Y <= Math.Max(dblStartY, dblEndY))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Checks the four corner handle boxes, each m_iHandleSize square centred on a corner, from
		/// the topmost shape down. On a hit it sets iSelectedID and returns the opposite corner.
		/// Example: shape at (10,10), width 100, length 50: a click near (10,10) returns (110,60).
		/// </summary>
		Point? CheckMouseOverHandles(Point pos, ref int iSelectedID)
		{
			bool bFound = false;

			for (int i = axPlayerController.annotations.annotationDrawingShapes.Count - 1; i >= 0 && bFound == false; i--)
			{
				Point? result = null;

				AnnotationDrawingShape shape = axPlayerController.annotations.annotationDrawingShapes[i];
				if (shape != null)
				{
					if(PointInRect(pos, shape.StartX - m_iHandleSize / 2, shape.StartY - m_iHandleSize / 2, m_iHandleSize, m_iHandleSize))
                    {
						result = new Point(shape.StartX + shape.Width, shape.StartY + shape.Length);
					}
					else if(PointInRect(pos, shape.StartX + shape.Width - m_iHandleSize / 2 , shape.StartY - m_iHandleSize / 2, m_iHandleSize, m_iHandleSize))
                    {
						result = new Point(shape.StartX, shape.StartY + shape.Length);
					}
					else if (PointInRect(pos, shape.StartX + shape.Width - m_iHandleSize / 2, shape.StartY + shape.Length - m_iHandleSize / 2, m_iHandleSize, m_iHandleSize))
					{
						result = new Point(shape.StartX, shape.StartY);
					}
					else if (PointInRect(pos, shape.StartX - m_iHandleSize / 2, shape.StartY + shape.Length - m_iHandleSize / 2, m_iHandleSize, m_iHandleSize))
					{
						result = new Point(shape.StartX + shape.Width, shape.StartY);
					}

					if(result != null)
                    {
						bFound = true;
						iSelectedID = shape.ID;
						return result;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the topmost shape whose border band or interior contains pos, or null if none
		/// does.
		/// </summary>
		AnnotationDrawingShape CheckMouseOverShape(Point pos)
		{
			for (int i = axPlayerController.annotations.annotationDrawingShapes.Count - 1; i >= 0; i--)
			{
				AnnotationDrawingShape shape = axPlayerController.annotations.annotationDrawingShapes[i];
				if (shape != null)
				{
					if (PointOverRectBorder(pos, shape.StartX, shape.StartY, shape.Width, shape.Length) || PointInRect(pos, shape.StartX, shape.StartY, shape.Width, shape.Length))
					{
						return shape;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Removes only Path children whose Tag equals the shape ID string. i-- after RemoveAt
		/// keeps the element that shifted into slot i from being skipped.
		/// </summary>
		void RemoveHandles(int iShapeID)
		{
			for (int i = 0; i < canvasAnnotation.Children.Count; i++)
			{
				UIElement element = canvasAnnotation.Children[i];
				if (element != null && element.GetType() == typeof(Path))
				{
					Path path = (Path)element;
					if (path != null)
					{
						if (path.Tag != null)
						{
							if (path.Tag.GetType() == typeof(string))
							{
								if ((string)path.Tag == iShapeID.ToString())
								{
									canvasAnnotation.Children.RemoveAt(i);
									i--;
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Removes handle Paths for every ID in SelectedShapeIDs and then empties that set. Tags
		/// that do not parse as an int are left alone.
		/// </summary>
		void RemoveAllHandles()
		{
			for (int i = 0; i < canvasAnnotation.Children.Count; i++)
			{
				UIElement element = canvasAnnotation.Children[i];
				if (element != null && element.GetType() == typeof(Path))
				{
					Path path = (Path)element;
					if (path != null)
					{
						int parsedTag;
						if (path.Tag != null && path.Tag.GetType() == typeof(string) && int.TryParse((string)path.Tag, out parsedTag) && axPlayerController.annotations.SelectedShapeIDs.Contains(parsedTag))
							{
							canvasAnnotation.Children.RemoveAt(i);
							i--;
						}
					}
				}
			}
			axPlayerController.annotations.SelectedShapeIDs.Clear();
		}

		/// <summary>
		/// Adds ten tagged Paths: the four corner squares and the bounding box are each added once
		/// with a black brush and once with a white brush, with the boolean argument false then
		/// true. The shared tag lets RemoveHandles find all of them.
		/// </summary>
		void DrawHandles(double dblStartX, double dblStartY, double dblWidth, double dblLength, int iShapeID, double dblThickness)
		{
			SolidColorBrush colourBrush = new SolidColorBrush(Color.FromRgb(0, 0, 0));
			Path shape=null;
			shape = CommonControls.Code.MainPlayer.Data.Annotations.DrawRectangle(dblStartX - m_iHandleSize / 2, dblStartY - m_iHandleSize / 2, m_iHandleSize, m_iHandleSize, false, AnnotationDrawingShape.eLineType.Dashed, dblThickness, colourBrush);
			shape.Tag = iShapeID.ToString();
			canvasAnnotation.Children.Add(shape);
			shape = CommonControls.Code.MainPlayer.Data.Annotations.DrawRectangle(dblStartX + dblWidth - m_iHandleSize / 2, dblStartY - m_iHandleSize / 2, m_iHandleSize, m_iHandleSize, false, AnnotationDrawingShape.eLineType.Dashed, dblThickness, colourBrush);
			shape.Tag = iShapeID.ToString();
			canvasAnnotation.Children.Add(shape);
			shape = CommonControls.Code.MainPlayer.Data.Annotations.DrawRectangle(dblStartX + dblWidth - m_iHandleSize / 2, dblStartY + dblLength - m_iHandleSize / 2, m_iHandleSize, m_iHandleSize, false, AnnotationDrawingShape.eLineType.Dashed, dblThickness, colourBrush);
			shape.Tag = iShapeID.ToString();
			canvasAnnotation.Children.Add(shape);
			shape = CommonControls.Code.MainPlayer.Data.Annotations.DrawRectangle(dblStartX - m_iHandleSize / 2, dblStartY + dblLength - m_iHandleSize / 2, m_iHandleSize, m_iHandleSize, false, AnnotationDrawingShape.eLineType.Dashed, dblThickness, colourBrush);
			shape.Tag = iShapeID.ToString();
			canvasAnnotation.Children.Add(shape);

			colourBrush = new SolidColorBrush(Color.FromRgb(255, 255, 255));
			shape = CommonControls.Code.MainPlayer.Data.Annotations.DrawRectangle(dblStartX - m_iHandleSize / 2, dblStartY - m_iHandleSize / 2, m_iHandleSize, m_iHandleSize, true, AnnotationDrawingShape.eLineType.Dashed, dblThickness, colourBrush);
			shape.Tag = iShapeID.ToString();
			canvasAnnotation.Children.Add(shape);
			shape = CommonControls.Code.MainPlayer.Data.Annotations.DrawRectangle(dblStartX + dblWidth - m_iHandleSize / 2, dblStartY - m_iHandleSize / 2, m_iHandleSize, m_iHandleSize, true, AnnotationDrawingShape.eLineType.Dashed, dblThickness, colourBrush);
			shape.Tag = iShapeID.ToString();
			canvasAnnotation.Children.Add(shape);
			shape = CommonControls.Code.MainPlayer.Data.Annotations.DrawRectangle(dblStartX + dblWidth - m_iHandleSize / 2, dblStartY + dblLength - m_iHandleSize / 2, m_iHandleSize, m_iHandleSize, true, AnnotationDrawingShape.eLineType.Dashed, dblThickness, colourBrush);
			shape.Tag = iShapeID.ToString();
			canvasAnnotation.Children.Add(shape);
			shape = CommonControls.Code.MainPlayer.Data.Annotations.DrawRectangle(dblStartX - m_iHandleSize / 2, dblStartY + dblLength - m_iHandleSize / 2, m_iHandleSize, m_iHandleSize, true, AnnotationDrawingShape.eLineType.Dashed, dblThickness, colourBrush);
			shape.Tag = iShapeID.ToString();
			canvasAnnotation.Children.Add(shape);
			colourBrush = new SolidColorBrush(Color.FromRgb(0, 0, 0));
			shape = CommonControls.Code.MainPlayer.Data.Annotations.DrawRectangle(dblStartX, dblStartY, dblWidth, dblLength, false, AnnotationDrawingShape.eLineType.Dashed, dblThickness, colourBrush);
			shape.Tag = iShapeID.ToString();
			canvasAnnotation.Children.Add(shape);

			colourBrush = new SolidColorBrush(Color.FromRgb(255, 255, 255));
			shape = CommonControls.Code.MainPlayer.Data.Annotations.DrawRectangle(dblStartX, dblStartY, dblWidth, dblLength, true, AnnotationDrawingShape.eLineType.Dashed, dblThickness, colourBrush);
			shape.Tag = iShapeID.ToString();
			canvasAnnotation.Children.Add(shape);
		}

		/// <summary>
		/// Returns the  stroke dash used when drawing the selected line type
		/// </summary>
		/// <param name="lineType">Selected line type</param>
		/// <returns>Stroke dash value</returns>
		public static DoubleCollection LineStrokeDash(AnnotationDrawingShape.eLineType lineType)
		{
			// In WPF, dash values are multiples of StrokeThickness, and a single value repeats as
			// both dash and gap. Solid and any unlisted line type give null, which draws an
			// unbroken line.
			DoubleCollection strokeDash = null;
			switch (lineType)
			{
				case AnnotationDrawingShape.eLineType.Solid:
					strokeDash = null;
					break;

				case AnnotationDrawingShape.eLineType.Dashed:
					strokeDash = new DoubleCollection(new double[] { 5 });
					break;

				case AnnotationDrawingShape.eLineType.Dotted:
					strokeDash = new DoubleCollection(new double[] { 2, 2 });
					break;
			}
			return strokeDash;
		}

		public static Path DrawPoint(Point p1, Point p2, double dblLineThickness, SolidColorBrush colorBrush)
		{
			//
			//  coordinates are relative to Path,
			//  not any parent Canvas
			//
			LineGeometry horizontalLine = new LineGeometry();
			horizontalLine.StartPoint = p1;
			horizontalLine.EndPoint = p2;
			// m_lineGroup is shared across calls, so each returned Path holds every line added to
			// the group so far, not just this one.
			m_lineGroup.Children.Add(horizontalLine);

			Path newLine = new Path()
			{
				Data = m_lineGroup,
				StrokeThickness = dblLineThickness,
				Stroke = colorBrush,
				StrokeDashArray = LineStrokeDash(AnnotationDrawingShape.eLineType.Solid)
			};
			return newLine;
		}

		private UIElement DrawTextBox(double dblStartX, double dblStartY, double dblWidth, double dblLength, bool bDashedBorder, AnnotationDrawingShape.eLineType lineType, double dblLineThickness, string sText, SolidColorBrush colorBrush, string sFontName, int iFontSize)
		{
			// A Grid is returned as is. A TextBox gets focus and key handlers and is placed at the
			// start point. Any other type gives null.
			UIElement shape = CommonControls.Code.MainPlayer.Data.Annotations.DrawTextBox(dblStartX, dblStartY, dblWidth, dblLength, bDashedBorder, lineType, dblLineThickness, sText, colorBrush, sFontName, iFontSize);

			if (shape.GetType() == typeof(Grid))
				return shape;

			if (shape.GetType() == typeof(TextBox))
			{
				(shape as TextBox).LostKeyboardFocus += new KeyboardFocusChangedEventHandler(tb_LostKeyboardFocus);
				(shape as TextBox).GotKeyboardFocus += new KeyboardFocusChangedEventHandler(tb_GotKeyboardFocus);
				(shape as TextBox).PreviewKeyDown += new KeyEventHandler(tb_PreviewKeyDown);

				Canvas.SetLeft(shape as TextBox, dblStartX);
				Canvas.SetTop(shape as TextBox, dblStartY);

				return shape as TextBox;
			}

			return null;
		}

		private void tb_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			// Ctrl+Delete asks for confirmation only in GUI mode; otherwise it counts as Yes.
			if (e.KeyboardDevice.Modifiers == ModifierKeys.Control && e.Key== Key.Delete)
			{
				MessageBoxResult dialogResult = MessageBoxResult.Yes;
				if (AXPlayerController.Instance().isGUIMode())
					dialogResult = MessageBox.Show("Do you really want to delete?", "Confirmation", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No);
					
				if (dialogResult == MessageBoxResult.Yes)
				{
					((TextBox)sender).LostKeyboardFocus -= new KeyboardFocusChangedEventHandler(tb_LostKeyboardFocus);
					DeleteCurrentShape();
				}
			}
		}

		private void tb_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			m_bTextboxFocus = true;
		}

		private void tb_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
		{
			// On lost focus the box is made borderless and unfocusable. The shape is the pending
			// new one or is found by m_iTextBoxShapeID.
			TextBox tb = (TextBox)sender;
			tb.BorderThickness = new Thickness(0);
			tb.Focusable = false;

            AnnotationDrawingShape shape = m_pendingTextBoxShape ?? FindShapeByID(m_iTextBoxShapeID);

            // A newly created box left empty or whitespace is discarded rather than saved.
            if (m_bCreatedTextBox && string.IsNullOrWhiteSpace(tb.Text))
            {
                CancelPendingTextBox();
                return;
            }

            if (shape != null)
			{
                // Unchanged text saves nothing. Changed text on a new box is inserted as a new
                // shape; on an existing box it is updated and logged on success.
                if (shape.Text != tb.Text)
				{
					shape.Text = tb.Text;
                    if (m_bCreatedTextBox)
                    {
                        // Pending state is cleared before the redraw so this shape is no longer
                        // treated as pending.
                        m_bCreatedTextBox = false;
                        m_pendingTextBoxShape = null;
                        m_pendingTextBox = null;
                        m_iSelectedShapeID = -1;
                        axPlayerController.annotations.SelectedShapeIDs.Clear();
                        InsertTempDrawingShape(shape);
                        ClearAndRedrawAnnotationShapes();
                        UpdateCurrentAnnotationThumbnail();
                    }
                    else if (UpdateAnnotationShape(shape))
					{
						SetLogMessage("modified annotation at frame");
					}
				}
			}
			m_bTextboxFocus = false;
			m_bBlockRedrawFromThread = true;
		}

        void CancelEmptyPendingTextBoxIfClickedOutside(Point pos)
        {
            // Without a pending reference, falls back to the last unsaved text shape (ID −1). It
            // is cancelled only when the click is outside its rectangle and the box is absent or
            // blank.
            AnnotationDrawingShape shape = m_pendingTextBoxShape ?? axPlayerController.annotations.annotationDrawingShapes.LastOrDefault(s => s.ID == -1 && s.drawMode == AnnotationDrawingShape.eDrawMode.Text);
            if (shape != null && shape.drawMode == AnnotationDrawingShape.eDrawMode.Text && !PointInRect(pos, shape.StartX, shape.StartY, shape.Width, shape.Length))
            {
                if (m_pendingTextBox == null || string.IsNullOrWhiteSpace(m_pendingTextBox.Text))
                {
                    CancelPendingTextBox();
                }
            }
        }

        void CancelPendingTextBox()
        {
            // Removes the shape's handles, then its element: by reference if the box is known,
            // otherwise by canvasPosition when that is within range. The shape is then removed
            // from the list.
            AnnotationDrawingShape shape = m_pendingTextBoxShape ?? axPlayerController.annotations.annotationDrawingShapes.LastOrDefault(s => s.ID == -1 && s.drawMode == AnnotationDrawingShape.eDrawMode.Text);
            if (shape != null)
            {
                RemoveHandles(shape.ID);
                if (m_pendingTextBox != null)
                {
                    canvasAnnotation.Children.Remove(m_pendingTextBox);
                }
                else if (shape.canvasPosition >= 0 && shape.canvasPosition < canvasAnnotation.Children.Count)
                {
                    canvasAnnotation.Children.RemoveAt(shape.canvasPosition);
                }
                axPlayerController.annotations.annotationDrawingShapes.Remove(shape);
            }

            // The text-box and selection fields are reset even when no shape was found.
            m_iTextBoxShapeID = -1;
            m_iSelectedShapeID = -1;
            m_bCreatedTextBox = false;
            m_pendingTextBoxShape = null;
            m_pendingTextBox = null;
            m_bTextboxFocus = false;
            m_bBlockRedrawFromThread = true;
            m_bCanRemovePreviousChild = false;
            axPlayerController.annotations.SelectedShapeIDs.Clear();
        }

		/// <summary>
		/// Linear search returning the first shape with the ID, or null.
		/// </summary>
		AnnotationDrawingShape FindShapeByID(int iID)
		{
			int i = 0;
			bool bFound = false;
			while (i < axPlayerController.annotations.annotationDrawingShapes.Count && bFound == false)
			{
				if (axPlayerController.annotations.annotationDrawingShapes[i].ID == iID)
				{
					bFound = true;
				}
				else
					i++;
			}
			if (bFound)
				return axPlayerController.annotations.annotationDrawingShapes[i];

			return null;
		}

		private void dispatcherTimer_Tick(object sender, EventArgs e)
		{
			// GetAsyncKeyState returns a negative value while the key is down, so >= 0 means the
			// left button has been released. This 100 ms poll waits for a resize drag to finish.
			if ((GetAsyncKeyState(VK_LBUTTON) >= 0) == true)
			{
				timer.Stop();
				timer = null;

				// The background is grabbed again and redrawn only if a size was captured; the
				// sizes are then reset to −1 so the next resize captures fresh values.
				if (m_iVisiblePlayerWidth > 0 && m_iVisiblePlayerHeight > 0)
				{
					System.Threading.Thread.Sleep(10);
					try
					{
						SetPlayerScreenGrabAsBackground();
					}
					catch (Exception)
					{

					}
					ShowPlayerImmediately(false);
					RedrawShapes();
				}

				m_iVisiblePlayerWidth = -1;
				m_iVisiblePlayerHeight = -1;
			}
		}

		private void UserControl_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			this.Focus();
			// During a resize with a frame set, the live player is shown and one polling timer is
			// started. Repeated SizeChanged events reuse it while it exists.
			if (axPlayerController.annotations.annotationFrame > -1)
			{
				ShowPlayerImmediately();

				if (timer == null)
				{
					timer = new DispatcherTimer();
					timer.Tick += new EventHandler(dispatcherTimer_Tick);
					timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
					timer.Start();
				}
			}

			// Only the first event of a resize sequence stores the visible player size; −1 marks
			// it as not yet captured.
			if (m_iVisiblePlayerWidth == -1 && m_iVisiblePlayerHeight == -1)
			{
				m_iVisiblePlayerWidth = this.VisiblePlayerWidth;
				m_iVisiblePlayerHeight = this.VisiblePlayerHeight;
			}
		}

		/// <summary>
		/// The first parameter hides the field of the same name, so the field is not read here. Old
		/// handles are removed only when the new shape exists and the previous ID is above −1.
		/// </summary>
		private void SelectShape(int m_iSelectedShapeID, int iPrevSelectedShapeID)
		{
			AnnotationDrawingShape selectedShape = FindShapeByID(m_iSelectedShapeID);
			if (selectedShape != null)
			{
				if (iPrevSelectedShapeID > -1)
				{
					RemoveHandles(iPrevSelectedShapeID);
				}
				DrawHandles(selectedShape.StartX, selectedShape.StartY, selectedShape.Width, selectedShape.Length, m_iSelectedShapeID, 3);
			}
		}

		private bool CanEdit()
		{
            // With a logged-in user and an open connection, the workspace creator may edit; anyone
            // else needs annotation-drawing rights. Without a user or connection, editing is
            // allowed.
            if (axPlayerController.annotations.loggedInUser != null && axPlayerController.annotations.CurrentConnectionOpen == true)
			{
                if (axPlayerController.annotations.currentWorkspace != null && axPlayerController.annotations.currentWorkspace.Creator == axPlayerController.annotations.loggedInUser.ID)
				{
					return true;
				}
				else
				{
					return CreateUser.CanUseAnnotationDrawings(axPlayerController.annotations.loggedInUser.rights);
				}
			}
			
			return true;
		}
	}
}
