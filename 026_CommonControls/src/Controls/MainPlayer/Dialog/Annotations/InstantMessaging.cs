/*
 * Manages two things on the annotations grid: delayed preview popups for thumbnail cells, and
 * edits to an annotation's start, end or duration cell. A show timer's tick opens the Popup that
 * sits inside the hovered Grid cell. A 250 ms close timer closes it only after two ticks in a row
 * find neither the cell nor the preview under the mouse. The pending cell, open cell, armed flag
 * and image-hover flag are shared by all the hover handlers. For edits, CellEditEnding snapshots
 * the row, UpdateTiming parses the text according to the player's position display mode, and
 * SaveEdits writes the flagged rows; if the write fails, the row is restored from the snapshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;

using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using IXVELIO.WPF.Transversing;
using IXVELIO.Util;
using IXVELIO.DataTypeHandle;
using IrisDB;
using System.Windows.Threading;

namespace CommonControls.Controls.MainPlayer.Dialog.Annotations
{
	public partial class InstantMessaging : UserControl
	{
		/// <summary>
		/// Leaving a cell cancels a preview that has not opened yet. If the cell's preview is open,
		/// the close countdown starts instead of closing it at once, so the mouse can move from the
		/// cell onto the popup.
		/// </summary>
		private void ThumbnailCell_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			Grid thumbnailCell = sender as Grid;
			if (thumbnailCell == null)
			{
				return;
			}

			// Only the cell waiting for its preview is cleared here; a different pending cell
			// keeps its show timer running.
			if (m_pendingThumbnailToolTipCell == thumbnailCell)
			{
				m_pendingThumbnailToolTipCell = null;
				if (m_thumbnailToolTipTimer != null)
				{
					m_thumbnailToolTipTimer.Stop();
				}
			}

			if (m_openThumbnailToolTipCell == thumbnailCell)
			{
				// The close timer is created the first time it is needed and then reused; later
				// handlers only restart it when it already exists.
				if (m_thumbnailToolTipCloseTimer == null)
				{
					m_thumbnailToolTipCloseTimer = new DispatcherTimer();
					m_thumbnailToolTipCloseTimer.Interval = TimeSpan.FromMilliseconds(250);
					m_thumbnailToolTipCloseTimer.Tick += ThumbnailToolTipCloseTimer_Tick;
				}

				// Stopping before starting resets the interval, so the countdown always begins at
				// the moment of the latest leave.
				m_thumbnailToolTipCloseTimer.Stop();
				m_thumbnailToolTipCloseTimer.Start();
				// Disarmed means the next tick only arms the close. With a 250 ms interval, the
				// popup closes about 500 ms after the leave if nothing is hovered again.
				m_thumbnailToolTipCloseArmed = false;
			}
		}

		/// <summary>
		/// Closes the open thumbnail preview popup unless the mouse is over the cell or the preview.
		/// </summary>
		private void ThumbnailToolTipCloseTimer_Tick(object sender, EventArgs e)
		{
			// Each tick stops the timer; it runs again only when this method or a hover handler
			// restarts it explicitly.
			if (m_thumbnailToolTipCloseTimer != null)
			{
				m_thumbnailToolTipCloseTimer.Stop();
			}

			if (m_openThumbnailToolTipCell == null)
			{
				return;
			}

			Popup previewPopup = GetThumbnailPreviewPopup(m_openThumbnailToolTipCell);
			Image previewImage = GetThumbnailPreviewImage(previewPopup);
			// The image flag is checked along with IsMouseOver because the popup is a separate
			// window; the image enter and leave handlers keep that flag current.
			bool stillHovered = m_openThumbnailToolTipCell.IsMouseOver ||
								m_isMouseOverThumbnailToolTipImage ||
								(previewImage != null && previewImage.IsMouseOver);

			// Hovering stops the countdown without closing; a later leave handler has to restart
			// it.
			if (stillHovered)
			{
				m_thumbnailToolTipCloseArmed = false;
				return;
			}

			// First idle tick: arm and wait one more interval. Only a second idle tick in a row
			// reaches the close below.
			if (!m_thumbnailToolTipCloseArmed)
			{
				m_thumbnailToolTipCloseArmed = true;
				if (m_thumbnailToolTipCloseTimer != null)
				{
					m_thumbnailToolTipCloseTimer.Start();
				}
				return;
			}

			if (previewPopup != null)
			{
				previewPopup.IsOpen = false;
			}

			// Clearing the open cell makes the tooltip leave handlers and later ticks do nothing
			// until another preview opens.
			m_openThumbnailToolTipCell = null;
			m_thumbnailToolTipCloseArmed = false;
		}

		/// <summary>
		/// Entering the popup cancels any pending close while the pointer is over the preview.
		/// </summary>
		private void ThumbnailToolTip_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			m_thumbnailToolTipCloseArmed = false;
			if (m_thumbnailToolTipCloseTimer != null)
			{
				m_thumbnailToolTipCloseTimer.Stop();
			}
		}

		/// <summary>
		/// Leaving the popup restarts the two-tick close countdown from the disarmed state, just as
		/// leaving the cell does.
		/// </summary>
		private void ThumbnailToolTip_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			if (m_openThumbnailToolTipCell == null)
			{
				return;
			}

			if (m_thumbnailToolTipCloseTimer != null)
			{
				m_thumbnailToolTipCloseArmed = false;
				m_thumbnailToolTipCloseTimer.Stop();
				m_thumbnailToolTipCloseTimer.Start();
			}
		}

		/// <summary>
		/// Records image hover separately so the close tick sees it even when the popup's
		/// IsMouseOver is not set.
		/// </summary>
		private void ThumbnailToolTipImage_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
		{
			m_isMouseOverThumbnailToolTipImage = true;
			m_thumbnailToolTipCloseArmed = false;
			if (m_thumbnailToolTipCloseTimer != null)
			{
				m_thumbnailToolTipCloseTimer.Stop();
			}
		}

		private void ThumbnailToolTipImage_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
		{
			// The flag is cleared before the open-cell check so it never stays set after the
			// preview has closed.
			m_isMouseOverThumbnailToolTipImage = false;
			if (m_openThumbnailToolTipCell == null)
			{
				return;
			}

			if (m_thumbnailToolTipCloseTimer != null)
			{
				m_thumbnailToolTipCloseArmed = false;
				m_thumbnailToolTipCloseTimer.Stop();
				m_thumbnailToolTipCloseTimer.Start();
			}
		}

		/// <summary>
		/// Fires after the hover delay; the preview opens only if the mouse is still on the cell
		/// that started the wait.
		/// </summary>
		private void ThumbnailToolTipTimer_Tick(object sender, EventArgs e)
		{
			if (m_thumbnailToolTipTimer != null)
			{
				m_thumbnailToolTipTimer.Stop();
			}

			Grid pendingThumbnailCell = m_pendingThumbnailToolTipCell;
			// If the pointer has left, or the cell was cleared by MouseLeave, nothing opens.
			if (pendingThumbnailCell == null || !pendingThumbnailCell.IsMouseOver)
			{
				return;
			}

			Popup previewPopup = GetThumbnailPreviewPopup(pendingThumbnailCell);
			if (previewPopup == null)
			{
				return;
			}

			// At most one preview stays open: a different cell's popup is closed and forgotten
			// before this one opens.
			if (m_openThumbnailToolTipCell != null && m_openThumbnailToolTipCell != pendingThumbnailCell)
			{
				Popup openPopup = GetThumbnailPreviewPopup(m_openThumbnailToolTipCell);
				if (openPopup != null)
				{
					openPopup.IsOpen = false;
				}

				m_openThumbnailToolTipCell = null;
			}

			previewPopup.PlacementTarget = pendingThumbnailCell;
			// Copying the cell's DataContext lets the popup's bindings show this row's annotation.
			previewPopup.DataContext = pendingThumbnailCell.DataContext;
			previewPopup.IsOpen = true;
			m_openThumbnailToolTipCell = pendingThumbnailCell;
			// The image flag is reset because the pointer cannot yet be over the newly opened
			// image.
			m_isMouseOverThumbnailToolTipImage = false;
		}

		/// <summary>
		/// Returns the first Popup among the cell's direct children, or null if there is none;
		/// nested popups are not searched.
		/// </summary>
		private static Popup GetThumbnailPreviewPopup(Grid thumbnailCell)
		{
			if (thumbnailCell == null)
			{
				return null;
			}

			foreach (object childObject in thumbnailCell.Children)
			{
				Popup popup = childObject as Popup;
				if (popup != null)
				{
					return popup;
				}
			}

			return null;
		}

		/// <summary>
		/// Returns null when there is no popup or its Child is not a FrameworkElement; otherwise
		/// returns whatever FindVisualChild yields for an Image.
		/// </summary>
		private static Image GetThumbnailPreviewImage(Popup popup)
		{
			if (popup == null)
			{
				return null;
			}

			FrameworkElement popupChild = popup.Child as FrameworkElement;
			if (popupChild == null)
			{
				return null;
			}

			return popupChild.FindVisualChild<Image>(null);
		}

		/// <summary>
		/// A cell without a ProjectAnnotation DataContext passes null thumbnail data down, which
		/// counts as not invalid.
		/// </summary>
		private bool IsInvalidThumbnailCell(Grid thumbnailCell)
		{
			ProjectAnnotation annotationData = thumbnailCell.DataContext as ProjectAnnotation;
			return IsInvalidThumbnailData(annotationData?.ThumbnailData);
		}

		/// <summary>
		/// True only when the bytes exactly equal the rendered placeholder image. Null or empty
		/// data returns false, so a missing thumbnail is not reported as invalid.
		/// </summary>
		private bool IsInvalidThumbnailData(byte[] thumbnailData)
		{
			if (thumbnailData == null || thumbnailData.Length == 0)
			{
				return false;
			}

			// The placeholder is rendered once and cached. If rendering yields null, the cache
			// stays null and rendering is retried on the next call.
			if (m_invalidThumbnailBytes == null)
			{
				m_invalidThumbnailBytes = CreateInvalidThumbnailBytes();
			}

			// Comparing lengths first skips the byte-by-byte SequenceEqual for most real
			// thumbnails, whose sizes differ.
			return m_invalidThumbnailBytes != null &&
				   m_invalidThumbnailBytes.Length == thumbnailData.Length &&
				   m_invalidThumbnailBytes.SequenceEqual(thumbnailData);
		}

		/// <summary>
		/// Renders a 640 x 360 placeholder (640 * 9 / 16 = 360): a dark background, a 4-pixel
		/// border and centred text. Stored data matches it only if it is byte-identical to this
		/// output.
		/// </summary>
		private static byte[] CreateInvalidThumbnailBytes()
		{
			int width = 640;
			int height = (int)Math.Round(width * 9.0 / 16.0);

			using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(width, height))
			{
				using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bitmap))
				{
					graphics.Clear(System.Drawing.Color.FromArgb(20, 20, 20));
					using (System.Drawing.Pen borderPen = new System.Drawing.Pen(System.Drawing.Color.FromArgb(220, 80, 80), 4))
					{
						// The pen is centred on the rectangle path, so a rectangle at 2,2 with
						// size 636 x 356 puts the 4-pixel stroke flush with all four bitmap edges.
						graphics.DrawRectangle(borderPen, 2, 2, width - 4, height - 4);
					}

					using (System.Drawing.Font font = new System.Drawing.Font("Segoe UI", 30, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel))
					using (System.Drawing.SolidBrush textBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(240, 230, 230)))
					using (System.Drawing.StringFormat format = new System.Drawing.StringFormat())
					{
						format.Alignment = System.Drawing.StringAlignment.Center;
						format.LineAlignment = System.Drawing.StringAlignment.Center;
						graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
						graphics.DrawString("Invalid Thumbnail", font, textBrush, new System.Drawing.RectangleF(0, 0, width, height), format);
					}
				}

				// The bitmap is still alive inside the using block while ConvertBMPToPNG reads it;
				// the returned bytes become the reference for comparisons.
				return IXVELIO.Util.ImageHelper.ConvertBMPToPNG(bitmap);
			}
		}

		/// <summary>
		/// Generate a modified output string for each modified annotation.
		/// </summary>
		private string ModifiedAnnotationTimingString(ProjectAnnotation modifiedAnnotation, string sNewValue, int colIndex)
		{
			string sCol = null;
			string sMode = null;

			// Display columns 5, 6 and 7 are start, end and duration; any other column or display
			// mode returns null, so no log text is produced.
			if (colIndex == 5)
			{
				sCol = "start";
			}
			else if (colIndex == 6)
			{
				sCol = "end";
			}
			else if (colIndex == 7)
			{
				sCol = "duration";
			}
			else
			{
				return null;
			}

			if (axPlayerController.positionDisplayMode == CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.PositionDisplayMode.CTC)
			{
				sMode = "CTC";
			}
			else if (axPlayerController.positionDisplayMode == CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.PositionDisplayMode.TCR)
			{
				sMode = "TCR";
			}
			else if (axPlayerController.positionDisplayMode == CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.PositionDisplayMode.TIME)
			{
				sMode = "Time";
			}
			else if (axPlayerController.positionDisplayMode == CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.PositionDisplayMode.FRAME)
			{
				sMode = "Frame";
			}
			else
			{
				return null;
			}

			// The start and end in the message are read from the annotation when this method is
			// called. The timecode and frame branches assign the new value first, but the TIME
			// branch calls this before assigning, so there the message shows the previous value.
			string sOutput = " modified annotation with start time = " + modifiedAnnotation.start + " and end time = " + modifiedAnnotation.end +
							 ". The " + sCol + " was changed to " + sMode + " " + sNewValue;
			return sOutput;
		}

		/// <summary>
		/// Return type for annotation timing parsing.
		/// Indicates which containing error message and whether or not the return value is valid.
		/// </summary>
		private enum EDIT_TIMING_RESULT
		{
			/// <summary>
			/// SUCCESS marks the row as edited. INVALID_TIMECODE also makes the caller cancel the
			/// grid edit. INVALID_RANGE and UNKNOWN only cancel the commit. UNKNOWN is also
			/// returned when the column is not 5, 6 or 7.
			/// </summary>
			SUCCESS,
			INVALID_TIMECODE,
			INVALID_RANGE,
			UNKNOWN
		}
		/// <summary>
		/// Parses sTime for the column at iColDisplayIndex and the current display mode, then
		/// writes the frame number and display text into currentData. It shows a warning in GUI
		/// mode and returns a status that the caller uses to accept or cancel the edit.
		/// </summary>
		private EDIT_TIMING_RESULT UpdateTiming(int iColDisplayIndex, CommonControls.Controls.MainPlayer.Dialog.Annotations.InstantMessaging.ProjectAnnotation currentData, string sTime)
		{
			EDIT_TIMING_RESULT result = EDIT_TIMING_RESULT.UNKNOWN;
			bool isNumeric;
			int iResult;
			//variables for checking format of timecode
			isNumeric = Int32.TryParse(sTime, out iResult);
			// m1 matches HH:MM:SS;FF with a semicolon, m2 matches HH:MM:SS:FF and m3 matches
			// HH:MM:SS.mmm. Hours run 00 to 23, minutes and seconds 00 to 59, frames are any two
			// digits and milliseconds exactly three.
			Match m1 = Regex.Match(sTime, @"^([01][0-9]|2[0-3]):([0-5][0-9]):([0-5][0-9]);([0-9][0-9])$");
			Match m2 = Regex.Match(sTime, @"^([01][0-9]|2[0-3]):([0-5][0-9]):([0-5][0-9]):([0-9][0-9])$");
			Match m3 = Regex.Match(sTime, @"^([01][0-9]|2[0-3]):([0-5][0-9]):([0-5][0-9])[.]([0-9][0-9][0-9])$");

			switch (axPlayerController.positionDisplayMode)
			{
				//---TCR AND CTC ---
				case CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.PositionDisplayMode.TCR:
				case CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.PositionDisplayMode.CTC:

					// Either frames separator passes the format check here; the round-trip
					// comparison below decides whether this separator and frame value are
					// accepted.
					if ((m2.Success) || (m1.Success))
					{
						//GET TIMECODE FOR FIRST FRAME FROM MEDIAPLAYER
						string firstFrame = axPlayerController.GetCurrentTimecodeString(0, false);

						long firstFrameInFrames = 0;

						//first frame in frames
						if (axPlayerController.positionDisplayMode == CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.PositionDisplayMode.TCR)
						{
							// In TCR mode the offset is the frame count of the timecode the player
							// reports for position 0.
							firstFrameInFrames = VideoMaths.ConvertTimeCodeToFrame(firstFrame, axPlayerController.FrameRate);
						}

						//CONTROL TIME CODE (DefaultStartTimeCode)
						if (axPlayerController.positionDisplayMode == CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.PositionDisplayMode.CTC)
						{
							// In CTC mode the offset comes from the configured control timecode
							// start. The separator depends on isDropFrame, so the string is in the
							// form the converter expects.
							CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Playback.ControlTimeCode controlTimeCode = CommonControls.Code.MainPlayer.ApplicationSettings.SettingsManagerBase<CommonControls.Code.MainPlayer.ApplicationSettings.AppSettingsManager, CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings>.Instance.data.playback.controlTimeCodeStart;
							firstFrameInFrames = VideoMaths.ConvertTimeCodeToFrame(controlTimeCode.hour + ":" + controlTimeCode.min + ":" + controlTimeCode.sec + (axPlayerController.isDropFrame ? ";" : ":") + controlTimeCode.frame, axPlayerController.FrameRate);
						}

						long displayFrame = VideoMaths.ConvertTimeCodeToFrame(sTime, axPlayerController.FrameRate);

						// Exact string equality is required: text is accepted only if converting
						// it to frames and back gives the same characters. Otherwise
						// INVALID_TIMECODE is returned.
						if (VideoMaths.ConvertFrameToTimecode(displayFrame, axPlayerController.FrameRate, axPlayerController.isDropFrame) == sTime)
						{
							if (iColDisplayIndex == 5)
							{
								// Start and end are stored relative to the first frame. For
								// example, if the offset converts to 900000 and the entered
								// timecode to 900025, frameNumber becomes 25.
								currentData.frameNumber = displayFrame - firstFrameInFrames;
								currentData.start = sTime;
								this.axPlayerController.annotations.LogMessage = ModifiedAnnotationTimingString(currentData, sTime, iColDisplayIndex);
								result = EDIT_TIMING_RESULT.SUCCESS;
							}
							else if (iColDisplayIndex == 6)
							{
								currentData.frameNumber_end = displayFrame - firstFrameInFrames;
								currentData.end = sTime;
								this.axPlayerController.annotations.LogMessage = ModifiedAnnotationTimingString(currentData, sTime, iColDisplayIndex);
								result = EDIT_TIMING_RESULT.SUCCESS;
							}
							else if (iColDisplayIndex == 7)
							{
								// Duration is a length, so no offset is subtracted, and the end
								// frame is inclusive. Start 100 with a duration of 50 frames gives
								// frameNumber_end 149.
								long endFrame = currentData.frameNumber + displayFrame;
								currentData.frameNumber_end = endFrame - 1;
								currentData.duration = sTime;
								this.axPlayerController.annotations.LogMessage = ModifiedAnnotationTimingString(currentData, sTime, iColDisplayIndex);
								result = EDIT_TIMING_RESULT.SUCCESS;
							}
						}
						else
						{

							// The warning is shown only in GUI mode; the returned status alone
							// tells the caller the edit failed.
							if (AXPlayerController.Instance(null, false, null).isGUIMode())
							{
								MessageBox.Show(this.FindParentWindow(), CommonControls.resources.Strings.InvalidTimecode, CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
							}

							result = EDIT_TIMING_RESULT.INVALID_TIMECODE;
						}
					}
					else
					{

						if (AXPlayerController.Instance(null, false, null).isGUIMode())
						{
							MessageBox.Show(this.FindParentWindow(), CommonControls.resources.Strings.InvalidFormatTimecode, CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
						}

						// A format mismatch returns INVALID_RANGE, not INVALID_TIMECODE, so the
						// caller does not call the grid's CancelEdit for it.
						result = EDIT_TIMING_RESULT.INVALID_RANGE;
					}
					break;

				//---PLAYER FRAMES---
				case CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.PositionDisplayMode.FRAME:
					// Int32.TryParse rejects non-digits, decimals and values beyond the int range
					// before any frame arithmetic is done.
					if (isNumeric)
					{
						long? displayFrame = StringExtensions.ToInt32(sTime);
						// Zero is allowed; only negative numbers are rejected.
						if (displayFrame == null || displayFrame < 0)
						{

							if (AXPlayerController.Instance(null, false, null).isGUIMode())
							{
								MessageBox.Show(this.FindParentWindow(), CommonControls.resources.Strings.FrameNumberNotNegative, CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
							}

							result = EDIT_TIMING_RESULT.INVALID_RANGE;
						}
						else
						{
							if (iColDisplayIndex == 5)
							{
								// Displayed frame numbers are shifted by the
								// firstFrameNumberForDisplay setting. With that setting at 1,
								// typing 101 stores frameNumber 100.
								currentData.frameNumber = Int64.Parse(sTime) - CommonControls.Code.MainPlayer.ApplicationSettings.SettingsManagerBase<CommonControls.Code.MainPlayer.ApplicationSettings.AppSettingsManager, CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings>.Instance.data.playback.firstFrameNumberForDisplay;
								currentData.start = sTime;
								this.axPlayerController.annotations.LogMessage = ModifiedAnnotationTimingString(currentData, sTime, iColDisplayIndex);
								result = EDIT_TIMING_RESULT.SUCCESS;
							}
							else if (iColDisplayIndex == 6)
							{
								currentData.frameNumber_end = Int64.Parse(sTime) - CommonControls.Code.MainPlayer.ApplicationSettings.SettingsManagerBase<CommonControls.Code.MainPlayer.ApplicationSettings.AppSettingsManager, CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings>.Instance.data.playback.firstFrameNumberForDisplay;
								currentData.end = sTime;
								this.axPlayerController.annotations.LogMessage = ModifiedAnnotationTimingString(currentData, sTime, iColDisplayIndex);
								result = EDIT_TIMING_RESULT.SUCCESS;
							}
							else if (iColDisplayIndex == 7)
							{
								// The end frame is inclusive: start 100 with duration 1 gives end
								// 100.
								currentData.frameNumber_end = currentData.frameNumber + displayFrame.Value - 1;
								currentData.duration = sTime;
								this.axPlayerController.annotations.LogMessage = ModifiedAnnotationTimingString(currentData, sTime, iColDisplayIndex);
								result = EDIT_TIMING_RESULT.SUCCESS;
							}
						}
					}
					else
					{

						if (AXPlayerController.Instance(null, false, null).isGUIMode())
						{
							MessageBox.Show(this.FindParentWindow(), CommonControls.resources.Strings.InvalidFormatFrame, CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
						}

						result = EDIT_TIMING_RESULT.INVALID_RANGE;
					}

					break;

				//---TIME---
				case CommonControls.Code.MainPlayer.Data.AXPlayerWrapper.PositionDisplayMode.TIME:
					// Time mode needs exactly three millisecond digits, so "00:00:01.5" fails and
					// must be typed as "00:00:01.500".
					if (m3.Success)
					{
						double displayFrame = VideoMaths.ConvertTimeToFrames(sTime, axPlayerController.FrameRate);

						if (iColDisplayIndex == 5)
						{
							// The parsed time is rounded to the nearest whole frame, and the start
							// text is regenerated from that frame. The stored text therefore lands
							// on a frame boundary, not necessarily on what was typed.
							currentData.frameNumber = (long)Math.Round(displayFrame);
							string newTime = VideoMaths.GetTimeFromFrame(currentData.frameNumber, axPlayerController.FrameRate, true, '.');
							this.axPlayerController.annotations.LogMessage = ModifiedAnnotationTimingString(currentData, newTime, iColDisplayIndex);
							result = EDIT_TIMING_RESULT.SUCCESS;
							currentData.start = newTime;
						}
						else if (iColDisplayIndex == 6)
						{
							currentData.frameNumber_end = (long)Math.Round(displayFrame);
							string newTime = VideoMaths.GetTimeFromFrame(currentData.frameNumber_end, axPlayerController.FrameRate, false, '.');
							this.axPlayerController.annotations.LogMessage = ModifiedAnnotationTimingString(currentData, newTime, iColDisplayIndex);
							result = EDIT_TIMING_RESULT.SUCCESS;
							currentData.end = newTime;
						}
						else if (iColDisplayIndex == 7)
						{
							if (TimeSpan.ParseExact(sTime, @"hh\:mm\:ss\.FFF", System.Globalization.CultureInfo.InvariantCulture) >= TimeSpan.ParseExact("00:00:00.000", @"hh\:mm\:ss\.FFF", System.Globalization.CultureInfo.InvariantCulture))
							{
								// As in the other modes, the end is inclusive. The duration text
								// is rebuilt from the rounded frame count, endTime minus
								// frameNumber.
								long endTime = currentData.frameNumber + (long)Math.Round(displayFrame);
								currentData.frameNumber_end = endTime - 1;
								string newTime = VideoMaths.GetTimeFromFrame(endTime - currentData.frameNumber, axPlayerController.FrameRate, false, '.');
								this.axPlayerController.annotations.LogMessage = ModifiedAnnotationTimingString(currentData, newTime, iColDisplayIndex);
								result = EDIT_TIMING_RESULT.SUCCESS;
								currentData.duration = newTime;
							}
							else
							{

								if (AXPlayerController.Instance(null, false, null).isGUIMode())
								{
									MessageBox.Show(this.FindParentWindow(), CommonControls.resources.Strings.InvalidDuration, CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Information);
								}

							}
						}
					}
					else
					{

						if (AXPlayerController.Instance(null, false, null).isGUIMode())
						{
							MessageBox.Show(this.FindParentWindow(), CommonControls.resources.Strings.InvalidTime, CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
						}

						result = EDIT_TIMING_RESULT.INVALID_RANGE;
					}
					break;

			} //end switch

			return result;

		} //end function UpdateTiming

		/// <summary>
		/// Commits timing edits from the annotations grid. Each committed text edit is parsed,
		/// saved to the database, and rolled back in memory if the save fails.
		/// </summary>
		private void dgAnnotations_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
		{
			if (e != null && e.Row != null && e.Row.DataContext != null)
			{
				CommonControls.Controls.MainPlayer.Dialog.Annotations.InstantMessaging.ProjectAnnotation currentData = e.Row.DataContext as CommonControls.Controls.MainPlayer.Dialog.Annotations.InstantMessaging.ProjectAnnotation;
				DataGrid dgAnnotations = (DataGrid)sender;

				if (currentData != null)
				{
					// Snapshot of every field UpdateTiming can change, so a failed database write
					// can restore the row exactly.
					long oldFrameNumber = currentData.frameNumber;
					long oldFrameNumber_end = currentData.frameNumber_end;
					string oldStart = currentData.start;
					string oldEnd = currentData.end;
					string oldDuration = currentData.duration;

					if (e.EditAction == DataGridEditAction.Commit)
					{
						TextBox txtEdit = e.EditingElement as TextBox;
						if (txtEdit != null)
						{
							// Edited is the marker SaveEdits uses to choose rows. It is cleared
							// first so a failed parse never sends this row.
							currentData.Edited = false;

							EDIT_TIMING_RESULT result = UpdateTiming(e.Column.DisplayIndex, currentData, txtEdit.Text);

							if (result == EDIT_TIMING_RESULT.SUCCESS)
							{
								currentData.Edited = true;
							}
							else if (result == EDIT_TIMING_RESULT.INVALID_TIMECODE)
							{
								// A value that fails the round-trip check discards the typed text
								// through the grid's CancelEdit, as well as stopping the commit.
								dgAnnotations.CancelEdit();
								e.Cancel = true;
							}
							else if (result == EDIT_TIMING_RESULT.INVALID_RANGE)
							{
								// Setting e.Cancel stops the commit and leaves the cell in edit
								// mode, so the user can correct the text.
								e.Cancel = true;
							}
							else
							{
								e.Cancel = true;
							}

							if (currentData.Edited)
							{
								// When the save fails, the row's in-memory values are restored
								// from the snapshot.
								if (!SaveEdits())
								{
									currentData.frameNumber = oldFrameNumber;
									currentData.frameNumber_end = oldFrameNumber_end;
									currentData.start = oldStart;
									currentData.end = oldEnd;
									currentData.duration = oldDuration;

									if (AXPlayerController.Instance(null, false, null).isGUIMode())
									{
										MessageBox.Show(this.FindParentWindow(), CommonControls.resources.Strings.CouldNotWriteAnnotationsToDB, CommonControls.Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
									}
								}
							}
						}
						// Refresh makes the grid show regenerated text, such as frame-rounded
						// times, or restored values. It runs for every commit, even one whose
						// editor is not a TextBox.
						dgAnnotations.Items.Refresh();
					}

					// Cleared on every path so that a later SaveEdits does not send this row
					// again.
					currentData.Edited = false;
				}
			}
		}

		/// <summary>
		/// Collects every annotation flagged Edited into EditedAnnotation records and returns the
		/// database call's success flag. A false result makes the caller roll the row back.
		/// </summary>
		private bool SaveEdits()
		{
			List<IrisDB.cPostGresDatabase.EditedAnnotation> editedAnnotations = new List<IrisDB.cPostGresDatabase.EditedAnnotation>();

			foreach (ProjectAnnotation projectAnnotation in projectAnnotations)
			{
				if (projectAnnotation != null && projectAnnotation.Edited)
				{
					IrisDB.cPostGresDatabase.EditedAnnotation editedAnnotationTmp = new IrisDB.cPostGresDatabase.EditedAnnotation();
					editedAnnotationTmp.annotationID = projectAnnotation.annotationID;
					editedAnnotationTmp.frameNumber = projectAnnotation.frameNumber;
					editedAnnotationTmp.frameNumberEnd = projectAnnotation.frameNumber_end;
					// Both the frame numbers and the display strings are sent, so the stored text
					// matches the frames computed by UpdateTiming.
					editedAnnotationTmp.Editedduration = projectAnnotation.duration;
					editedAnnotationTmp.start = projectAnnotation.start;
					editedAnnotationTmp.end = projectAnnotation.end;
					editedAnnotations.Add(editedAnnotationTmp);
				}
			}

			return this.axPlayerController.annotations.UpdateAnnotationTimes(editedAnnotations);
		}

	}
}
