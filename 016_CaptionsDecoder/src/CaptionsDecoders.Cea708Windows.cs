/*
 * Decodes caption service commands into timed subtitle entries, tracking up to eight windows per
 * caption service and the text written into them. Run708ControlCommand sees each command byte
 * first: it handles single-byte controls and printable characters at once and, for commands that
 * take arguments, sizes the argument buffer. Additional708Parameters then sends a command and its
 * filled arguments to the window handlers. Text reaches the output by two paths: FlushText keeps
 * per-window flush lists, and AddToRealTimeSubtitles queues entries for live output. Every
 * timestamp comes from ConvertFrameToTime on the current frame, and all state is indexed by the
 * current service number.
 */
namespace Captions_Decoder
{
    #region System Namespaces
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    #endregion
    #region Other Namespaces
    using SubtitleConverter;
    using IXVELIO.Util;
    using Captions_Decoder;
    #endregion

    public partial class CaptionsDecoders
    {
        #region Methods
        /// <summary>
        /// Adds a finished entry to the current service's subtitle list and trims earlier entries
        /// that overlap it. Times are compared as strings; the fixed-width, zero-padded time format
        /// keeps string order the same as time order.
        /// </summary>
        private void AddSubtitleProperty(ASTSubtitleProperty subtitleProperty, WindowStyle win)
        {
            // An entry that arrives with no display mode is stored as paint-on.
            if (subtitleProperty.DisplayFormat == ASTSubtitleProperty.CaptioningMode608.Unknown)
            {
                subtitleProperty.DisplayFormat = ASTSubtitleProperty.CaptioningMode608.PaintOn;
            }
            // Walks back from the newest entry and stops at the first one whose span does not
            // strictly contain the new begin time. Example: an entry spanning 00:00:01.000 to
            // 00:00:05.000 and a new entry beginning at 00:00:03.000 give the older entry an end
            // of 00:00:03.000. A null new begin time stops the walk at once.
            for (int i = captionsData708Service[m_iCurrentServiceNumber].astSubtitle708.properties.Count - 1; i >= 0; i--)
            {
                ASTSubtitleProperty subtitlePropertyInList = captionsData708Service[m_iCurrentServiceNumber].astSubtitle708.properties[i];
                if ((subtitlePropertyInList.DisplayFormat != ASTSubtitleProperty.CaptioningMode608.VerticalScrollUp || subtitlePropertyInList.DisplayFormat != ASTSubtitleProperty.CaptioningMode608.POPON) && (subtitleProperty.BeginTime != null && subtitleProperty.BeginTime.CompareTo(subtitlePropertyInList.BeginTime) > 0 && subtitleProperty.BeginTime.CompareTo(subtitlePropertyInList.EndTime) < 0))
                {
                    subtitlePropertyInList.EndTime = subtitleProperty.BeginTime;
                }
                else
                {
                    break;
                }
            }
            // The trimming above runs even when the new entry is blank; only entries with
            // non-whitespace text are stored.
            if (subtitleProperty.Text != null && subtitleProperty.Text.Trim() != "")
            {
                captionsData708Service[m_iCurrentServiceNumber].astSubtitle708.properties.Add(subtitleProperty);
            }
        }

        /// <summary>
        /// The single argument byte is a window bitmap: bit i selects window i. For example, 0x05
        /// hides windows 0 and 2. Any other argument length is ignored.
        /// </summary>
        private void HideWindow(byte[] parameters)
        {
            if (parameters.Length == 1)
            {
                for (byte i = 0; i < 8; i++)
                {
                    if (Helper.IsBitSet(parameters[0], i))
                    {
                        HideWindow(i);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the same one-byte window bitmap as HideWindow, and starts a new subtitle block for
        /// each selected window.
        /// </summary>
        private void ClearWindow(byte[] parameters)
        {
            if (parameters.Length == 1)
            {
                for (byte i = 0; i < 8; i++)
                {
                    if (Helper.IsBitSet(parameters[0], i))
                    {
                        New708SubtitleBlock(i);
                    }
                }
            }
        }

        /// <summary>
        /// Takes the same one-byte window bitmap as HideWindow, and shows each selected window.
        /// </summary>
        private void ShowWindow(byte[] parameters)
        {
            if (parameters.Length == 1)
            {
                for (byte i = 0; i < 8; i++)
                {
                    if (Helper.IsBitSet(parameters[0], i))
                    {
                        ShowWindow(i);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null when no window has been selected for the current service, or when the
        /// selected slot holds no window, so callers must check for null.
        /// </summary>
        private WindowStyle GetCurrentWindow()
        {
            if (captionsData708Service[m_iCurrentServiceNumber].m_iCurrentWindow708.HasValue)
            {
                return captionsData708Service[m_iCurrentServiceNumber].Windows708[captionsData708Service[m_iCurrentServiceNumber].m_iCurrentWindow708.Value];
            }
            return null;
        }

        /// <summary>
        /// A slot that was never defined is skipped. A window is flushed only when it is on screen,
        /// so hiding an already hidden window produces no duplicate entries.
        /// </summary>
        private void HideWindow(int iWindow)
        {
            WindowStyle win = captionsData708Service[m_iCurrentServiceNumber].Windows708[iWindow];
            if (win != null)
            {
                if (win.Visible)
                {
                    FlushWindowText(win);
                }
                win.Visible = false;
            }
        }

        /// <summary>
        /// Closes and outputs every entry the window holds, using the current frame time as the end
        /// time for any entry still open.
        /// </summary>
        private void FlushWindowText(WindowStyle win)
        {
            string tempend = ConvertFrameToTime(m_iCurrentFrame);

            foreach (ASTSubtitleProperty subtitleProperty in win.subtitleProperties708)
            {
                // An entry with no begin time borrows the first entry's begin time, so the
                // window's lines share one start time.
                if (subtitleProperty.BeginTime == null)
                {
                    subtitleProperty.BeginTime = win.subtitleProperties708[0].BeginTime;
                }
                // The string "-1" is treated the same as a missing end time: the entry is still
                // open.
                if (subtitleProperty.EndTime == null || subtitleProperty.EndTime == "-1")
                {
                    subtitleProperty.EndTime = tempend;
                }
                AddSubtitleProperty(subtitleProperty, win);
                // A roll-up window calls FlushText without adding a new item, which only closes
                // the newest flush-list entry. Any other window sends each entry to the live queue
                // instead.
                if (win.RolledUpCount > 0)
                {
                    FlushText(win, false);
                }
                else
                {
                    AddToRealTimeSubtitles(subtitleProperty);
                }
            }
            // Clears the window's current entries so text typed after the hide starts a new entry,
            // and records the hide time as the window's end time.
            win.ResetCurrentSubtitleProperty(m_bAspectRatio169);
            win.EndTime = tempend;
        }

        /// <summary>
        /// Showing a window also makes it the current window for later pen and text commands. Its
        /// stored entries are queued for live output.
        /// </summary>
        private void ShowWindow(int iWindow)
        {
            WindowStyle win = captionsData708Service[m_iCurrentServiceNumber].Windows708[iWindow];
            if (win != null)
            {
                captionsData708Service[m_iCurrentServiceNumber].m_iCurrentWindow708 = iWindow;

                foreach (ASTSubtitleProperty subtitleProperty in win.subtitleProperties708)
                {
                    // Begin times are set to the moment the window is shown, so the entries are
                    // timed from when they appear on screen.
                    subtitleProperty.BeginTime = ConvertFrameToTime(m_iCurrentFrame);
                    AddToRealTimeSubtitles(subtitleProperty);
                }
                // The window's own begin time is later read back when its first entry needs a
                // start time.
                win.BeginTime = ConvertFrameToTime(m_iCurrentFrame);
                win.Visible = true;
            }
        }

        /// <summary>
        /// Uses the one-byte window bitmap. A visible window is hidden; a hidden or empty slot goes
        /// through ShowWindow, which does nothing for an empty slot.
        /// </summary>
        private void ToggleWindow(byte[] parameters)
        {
            if (parameters.Length == 1)
            {
                for (byte i = 0; i < 8; i++)
                {
                    if (Helper.IsBitSet(parameters[0], i))
                    {
                        if (captionsData708Service[m_iCurrentServiceNumber].Windows708[i] != null && captionsData708Service[m_iCurrentServiceNumber].Windows708[i].Visible)
                        {
                            HideWindow(i);
                        }
                        else
                        {
                            ShowWindow(i);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Rebuilds the roll-up buffers for all 6 services by 8 windows, but replaces the subtitle
        /// list and deletes the windows only for the current service.
        /// </summary>
        private void ResetAll708()
        {
            rolledUpTextBuffer = new List<ASTSubtitleProperty>[6, 8];
            for (int i = 0; i < 6; i++)
            {
                for (int j = 0; j < 8; j++)
                {
                    rolledUpTextBuffer[i, j] = new List<ASTSubtitleProperty>();
                }
            }
            captionsData708Service[m_iCurrentServiceNumber].astSubtitle708 = new ASTSubtitle();

            // The loop variable is a byte, so this calls the single-window overload, not the
            // bitmap overload.
            for (byte i = 0; i < 8; i++)
            {
                DeleteWindow(i);
            }
        }

        /// <summary>
        /// Uses the one-byte window bitmap. Additional708Parameters sets the delete flag right
        /// after this call, and that flag makes the next two-byte character command be ignored.
        /// </summary>
        private void DeleteWindow(byte[] parameters)
        {
            if (parameters.Length == 1)
            {
                for (byte i = 0; i < 8; i++)
                {
                    if (Helper.IsBitSet(parameters[0], i))
                    {
                        DeleteWindow(i);
                    }
                }
            }
        }

        /// <summary>
        /// Closes everything the window still holds at the current frame, then puts a fresh default
        /// window in the slot, so the slot is not null afterwards.
        /// </summary>
        private void DeleteWindow(int iWindow)
        {
            #region Add last live subtitle
            WindowStyle win = captionsData708Service[m_iCurrentServiceNumber].Windows708[iWindow];
            if (win != null)
            {
                foreach (var subtitleProperty in win.GetCurrentSubtitlePropertyList())
                {
                    // Only entries with visible text that are still open are closed and queued.
                    // Entries that already have an end time were sent on earlier.
                    if (subtitleProperty.Text != null && subtitleProperty.Text.Trim().Length > 0)
                    {
                        if (subtitleProperty.EndTime == null || subtitleProperty.EndTime == "-1")
                        {
                            subtitleProperty.EndTime = ConvertFrameToTime(m_iCurrentFrame);
                            AddToRealTimeSubtitles(subtitleProperty);
                        }
                    }
                }

                // Marks the newest buffered roll-up line as discarded, so it is not carried into
                // later output.
                int iLastIndex = rolledUpTextBuffer[m_iCurrentServiceNumber, iWindow].Count;
                if (iLastIndex > 0)
                {
                    rolledUpTextBuffer[m_iCurrentServiceNumber, iWindow][iLastIndex - 1].Discard = true;
                }
            }

            // The flush list is closed even when the slot was empty, so a deleted window leaves no
            // open-ended entries behind.
            List<ASTSubtitleProperty> subTextToFlushList = textToFlushList[m_iCurrentServiceNumber, iWindow];
            int iFlushListCount = subTextToFlushList.Count;
            ASTSubtitleProperty subFlushProperty = null;
            if (iFlushListCount > 0)
            {
                for (int i = iFlushListCount - 1; i >= 0; i--)
                {
                    subFlushProperty = subTextToFlushList[i];
                    if (subFlushProperty.EndTime == null || subFlushProperty.EndTime == "-1")
                    {
                        subFlushProperty.EndTime = ConvertFrameToTime(m_iCurrentFrame);
                    }
                }
            }
            #endregion

            New708SubtitleBlock(iWindow);
            captionsData708Service[m_iCurrentServiceNumber].Windows708[iWindow] = new WindowStyle(iWindow, m_bAspectRatio169);
        }

        /// <summary>
        /// Expects two bytes. In the second byte, the low three bits select a font family, bit 7
        /// sets italics and bit 6 sets underline. For example, 0x83 gives font code 3 in italics.
        /// Codes 0 and 4 map to the same family name.
        /// </summary>
        private void SetPenAttributes(byte[] parameters)
        {
            if (parameters.Length == 2)
            {
                WindowStyle win = GetCurrentWindow();
                if (win != null)
                {
                    int iTextTag = parameters[0];
                    switch (parameters[1] & 7)
                    {
                        case 0:
                            win.font_family = "Arial";
                            break;
                        case 1:
                            win.font_family = "Miriam Fixed";
                            break;
                        case 2:
                            win.font_family = "Times New Roman";
                            break;
                        case 3:
                            win.font_family = "Courier New";
                            break;
                        case 4:
                            win.font_family = "Arial";
                            break;
                        case 5:
                            win.font_family = "Segoe Script";
                            break;
                        case 6:
                            win.font_family = "Script";
                            break;
                        case 7:
                            win.font_family = "Copperplate Gothic Light";
                            break;
                    }
                    win.Italics = Helper.IsBitSet(parameters[1], 7);
                    win.Underlined = Helper.IsBitSet(parameters[1], 6);
                }
            }
        }

        /// <summary>
        /// Expects three bytes: foreground, background and edge. In each byte the low six bits are
        /// a colour code and the top two bits are an opacity.
        /// </summary>
        private void SetPenColour(byte[] parameters)
        {
            if (parameters.Length == 3)
            {
                WindowStyle win = GetCurrentWindow();
                if (win != null)
                {
                    int iForegroundColour = parameters[0] & 0x3F;
                    int iForegroundOpacity = parameters[0] & 0xc0;
                    int iBackgroundColour = parameters[1] & 0x3F;
                    // Only the background opacity is shifted down to 0–3. A value of 3 makes the
                    // background transparent. For example, 0xC5 gives transparent, while 0x45
                    // gives opacity 1 with colour 5.
                    int iBackgroundOpacity = (parameters[1] & 0xc0) >> 6;
                    int iEdgeColour = parameters[2] & 0x3F;
                    int iEdgeOpacity = parameters[2] & 0xc0;

                    win.ForeColor = Convert2BitTo8BitColour(iForegroundColour);
                    if (iBackgroundOpacity == 3)
                    {
                        win.background_colour = Color.Transparent;
                    }
                    else
                    {
                        win.background_colour = Convert2BitTo8BitColour(iBackgroundColour);
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing during the pre-process pass or for entries with null text. Otherwise it
        /// gives the entry the next ID, counting up by one, if it has none, and queues it for the
        /// current service.
        /// </summary>
        private void AddToRealTimeSubtitles(ASTSubtitleProperty subProperty)
        {
            if (!m_bPreProcess)
            {
                if (subProperty.Text != null)
                {
                    if (!subProperty.ID.HasValue)
                    {
                        subProperty.ID = i708SubtitleID++;
                    }
                    includeInRealTime[m_iCurrentServiceNumber].Add(subProperty);
                }
            }
        }

        /// <summary>
        /// Pulls a closed entry's end time back when it runs past an entry in another window. The
        /// other entry must be closed, and both its begin and end times must come before the
        /// checked end time. The checked end time is then moved back to that entry's begin time.
        /// Open entries (null or "-1") are skipped on both sides.
        /// </summary>
        private void AvoidSutitleTimesOverlap(int iWindow, ASTSubtitleProperty subPropertyToCheck)
        {
            if (subPropertyToCheck.EndTime != null && subPropertyToCheck.EndTime != "-1")
            {
                for (int iCurrentWindow = 0; iCurrentWindow < 8; iCurrentWindow++)
                {
                    if (iCurrentWindow != iWindow)
                    {
                        WindowStyle listWinStyle = captionsData708Service[m_iCurrentServiceNumber].Windows708[iCurrentWindow];
                        if (listWinStyle != null)
                        {
                            foreach (ASTSubtitleProperty astsubProperty in listWinStyle.subtitleProperties708)
                            {
                                if (astsubProperty.EndTime != null && astsubProperty.EndTime != "-1" && subPropertyToCheck.EndTime.CompareTo(astsubProperty.BeginTime) > 0 && subPropertyToCheck.EndTime.CompareTo(astsubProperty.EndTime) > 0)
                                {
                                    subPropertyToCheck.EndTime = astsubProperty.BeginTime;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Expects a row byte and a column byte. When the window already holds text, the new
        /// position decides whether the text continues the current entry or starts a new one.
        /// </summary>
        private void SetPenLocation(byte[] parameters)
        {
            if (parameters.Length == 2)
            {
                WindowStyle win = GetCurrentWindow();
                if (win != null)
                {
                    int iRow = parameters[0];
                    int iCol = parameters[1];
                    bool bNewLine = false;
                    if (win.Text != null)
                    {
                        // Moving along the same row counts as continuing the line. A roll-up
                        // window ignores such a move entirely and keeps its old position. A pop-on
                        // window accepts the move but keeps the current entry.
                        if (iRow == win.Row && iCol != win.Col)
                        {
                            if (win.RollUp)
                            {
                                return;
                            }
                            else
                            {
                                bNewLine = true;
                            }
                        }
                        else
                        {
                            // Any move to another row, or to the same cell, starts a new entry so
                            // lines at different positions stay separate.
                            win.NewSubtitleProperty();
                        }
                    }
                    win.Row = iRow;
                    win.Col = iCol;
                    int displayRow = win.CalculateDisplayRowNum(iRow, win.RowCount);
                    win.Y = displayRow;
                    // When the pen lands on a display row that already has an entry, the window's
                    // begin time is reset to the current frame.
                    if (win.Text != null && !bNewLine)
                    {
                        foreach (ASTSubtitleProperty subtitleProperty in win.subtitleProperties708)
                        {
                            if (subtitleProperty.Y == displayRow)
                            {
                                win.BeginTime = ConvertFrameToTime(m_iCurrentFrame);
                                break;
                            }
                        }
                    }
                    int displayCol = win.CalculateDisplayColNum(iCol, m_bAspectRatio169);
                    win.X = displayCol;
                    win.PenLocationHasBeenSet = true;

                    // A visible window pushes its roll-up text live after the move, unless some
                    // entry is exactly a line break. Lines ended by a carriage return have already
                    // been pushed by the 0x0D handler.
                    if (win.Visible)
                    {
                        bool newline = false;

                        foreach (var subtitlePropertyItem in win.subtitleProperties708)
                        {
                            if (subtitlePropertyItem.Text == Environment.NewLine)
                            {
                                newline = true;
                                break;
                            }
                        }

                        if (!newline)
                        {
                            AddCurrentRollUpTextToLive708Subtitles(win);
                        }
                    }
                }
            }
        }

        private void AdjustPositions(ref int iRow, ref int iCol, WindowStyle win)
        {
            int iAnchorPoint = win.AnchorID;
        }

        #region Private Methods
        /// <summary>
        /// Turns a frame count into "HH:MM:SS.mmm". A nonzero denominator makes the
        /// numerator/denominator pair override the plain frame rate. Example: frame 60 with 2
        /// sequences per frame at 30000/1001 gives 60 / 2 / 29.97 ≈ 1.001 s, shown as
        /// "00:00:01.001".
        /// </summary>
        private string ConvertFrameToTime(int iFrame)
        {
            double dblActualFramerate = m_dblFramRate;
            if (m_frameRateNumeratorDenominator[1] != 0)
            {
                dblActualFramerate = (double)m_frameRateNumeratorDenominator[0] / (double)m_frameRateNumeratorDenominator[1];
            }
            TimeSpan time = TimeSpan.FromSeconds((double)iFrame / (double)m_iNumSequencesPerFrame / dblActualFramerate);

            // TimeSpan.Hours drops whole days, so times of 24 hours or more wrap around.
            string str = string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D3}",
                            time.Hours,
                            time.Minutes,
                            time.Seconds,
                            time.Milliseconds);
            return str;
        }
        #endregion
        #region Run CC
        /// <summary>
        /// Runs a command once its arguments have been gathered. The argument lengths that
        /// Run708ControlCommand allocates match the lengths each handler here checks, for example
        /// six bytes for window definition.
        /// </summary>
        private void Additional708Parameters(byte bCommand, int iCCType, byte[] parameters, WindowStyle win)
        {
            bool c0 = bCommand >= 0 && bCommand <= 0x1F;
            bool c1 = bCommand >= 0x80 && bCommand <= 0x9F;
            if (c0)
            {
                switch (bCommand)
                {
                    case 0x3:
                        break;
                    case 0x10:
                        HandleEXT1Command(parameters);
                        break;
                    case 0x18:
                        if (bCommand > 0)
                        {
                            if (win != null && !captionsData708Service[m_iCurrentServiceNumber].m_bLastCommandWasDeleteWindows708)
                            {
                                // Builds a two-byte character from the arguments, with the first
                                // argument byte as the high byte on little-endian machines. For
                                // example, arguments 0x30, 0x42 give U+3042. The character is
                                // skipped right after a delete-windows command.
                                char c = BitConverter.ToChar(new byte[] { parameters[1], parameters[0] }, 0);
                                win.AddChar(c);

                                if (win.Visible)
                                {
                                    // Each character added to a visible window produces a
                                    // flush-list entry at once, so live output follows the typing.
                                    FlushText(win, true);
                                }
                            }
                        }
                        break;
                }
            }
            else if (c1)
            {
                switch (bCommand)
                {
                    // Commands 0x80–0x87 select windows 0–7 as the target of later pen and text
                    // commands.
                    case 0x80:
                        captionsData708Service[m_iCurrentServiceNumber].m_iCurrentWindow708 = 0;
                        break;
                    case 0x81:
                        captionsData708Service[m_iCurrentServiceNumber].m_iCurrentWindow708 = 1;
                        break;
                    case 0x82:
                        captionsData708Service[m_iCurrentServiceNumber].m_iCurrentWindow708 = 2;
                        break;
                    case 0x83:
                        captionsData708Service[m_iCurrentServiceNumber].m_iCurrentWindow708 = 3;
                        break;
                    case 0x84:
                        captionsData708Service[m_iCurrentServiceNumber].m_iCurrentWindow708 = 4;
                        break;
                    case 0x85:
                        captionsData708Service[m_iCurrentServiceNumber].m_iCurrentWindow708 = 5;
                        break;
                    case 0x86:
                        captionsData708Service[m_iCurrentServiceNumber].m_iCurrentWindow708 = 6;
                        break;
                    case 0x87:
                        captionsData708Service[m_iCurrentServiceNumber].m_iCurrentWindow708 = 7;
                        break;
                    case 0x88:
                        ClearWindow(parameters);
                        break;
                    case 0x89:
                        ShowWindow(parameters);
                        break;
                    case 0x8A:
                        HideWindow(parameters);
                        break;
                    case 0x8B:
                        ToggleWindow(parameters);
                        break;
                    case 0x8C:
                        DeleteWindow(parameters);
                        // The flag stays set only until Run708ControlCommand finishes handling the
                        // next command byte, where it is cleared.
                        captionsData708Service[m_iCurrentServiceNumber].m_bLastCommandWasDeleteWindows708 = true;
                        break;
                    case 0x90:
                        SetPenAttributes(parameters);
                        break;
                    case 0x91:
                        SetPenColour(parameters);
                        break;
                    case 0x92:
                        SetPenLocation(parameters);
                        break;
                    case 0x97:
                        SetWindowAttributes(parameters);
                        break;
                    case 0x98:
                        DefineWindow(parameters, 0);
                        break;
                    case 0x99:
                        DefineWindow(parameters, 1);
                        break;
                    case 0x9A:
                        DefineWindow(parameters, 2);
                        break;
                    case 0x9B:
                        DefineWindow(parameters, 3);
                        break;
                    case 0x9C:
                        DefineWindow(parameters, 4);
                        break;
                    case 0x9D:
                        DefineWindow(parameters, 5);
                        break;
                    case 0x9E:
                        DefineWindow(parameters, 6);
                        break;
                    case 0x9F:
                        DefineWindow(parameters, 7);
                        break;
                }
            }
        }

        /// <summary>
        /// Expects six bytes. An existing window keeps its text and only has its layout updated; an
        /// empty slot gets a new window first. The window defined here becomes the current one.
        /// </summary>
        private void DefineWindow(byte[] parameters, int iWindowNum)
        {
            if (parameters.Length == 6)
            {
                WindowStyle win = captionsData708Service[m_iCurrentServiceNumber].Windows708[iWindowNum];
                // Bits 3–5 of the last byte give the window style and bits 0–2 give the pen style.
                // For example, 0x0A gives window style 1 and pen style 2. A zero style leaves the
                // window's earlier value unchanged.
                int iWindowStyle = (parameters[5] & 0x38) >> 3;
                if (win == null)
                {
                    win = new WindowStyle(iWindowNum, m_bAspectRatio169);
                }

                // The high nibble of byte 3 is the anchor point. The low six bits of byte 4 are
                // the column count, and byte 1 without its top bit is the vertical anchor.
                win.AnchorID = parameters[3] >> 4;
                win.ColumnCount = (parameters[4] & 0x3F);
                win.AnchorHorizontal = parameters[2];
                win.AnchorVertical = parameters[1] & 0x7F;
                int iRollUps = rolledUpTextBuffer[m_iCurrentServiceNumber, iWindowNum].Count;
                // The window's begin time is reset to the current frame each time it is defined.
                win.BeginTime = ConvertFrameToTime(m_iCurrentFrame);

                int pen_style = parameters[5] & 0x07;
                win.Priority = parameters[0] & 0x07;
                win.ColumnLock = Helper.IsBitSet(parameters[0], 3);
                win.RowLock = Helper.IsBitSet(parameters[0], 4);
                // Bit 5 of the first byte sets visibility directly, so a definition can show or
                // hide a window without a show or hide command.
                win.Visible = Helper.IsBitSet(parameters[0], 5);
                win.RelativePositioning = Helper.IsBitSet(parameters[1], 7);
                int iRCount = win.RowCount;

                // The row count is the masked low bits of byte 3 plus one, so an encoded value of
                // 0 means one row.
                win.RowCount = (parameters[3] & m_i608MaxRows) + 1;

                // When the row count changes before any pen location has been set, the pen is
                // placed at row 0, column 0 of the new shape. This happens for multi-row windows,
                // or when the current entry has no text yet.
                if (!win.PenLocationHasBeenSet && iRCount != win.RowCount)
                {
                    if (win.RowCount > 1 || string.IsNullOrEmpty(win.GetCurrentSubtitleProperty().Text))
                    {
                        win.Y = win.CalculateDisplayRowNum(0, win.RowCount);
                        win.X = win.CalculateDisplayColNum(0, m_bAspectRatio169);
                    }
                }

                // Keeps the subtitle's column width at least the widest window's column count plus
                // one. For example, 41 columns raise MaxCols to 42, while 31 columns leave a
                // MaxCols of 32 unchanged.
                if (win.ColumnCount > captionsData708Service[m_iCurrentServiceNumber].astSubtitle708.MaxCols - 1)
                {
                    captionsData708Service[m_iCurrentServiceNumber].astSubtitle708.MaxCols = win.ColumnCount + 1;
                }
                if (pen_style > 0)
                {
                    win.PenStyle = (parameters[5] & 0x07);
                }

                if (iWindowStyle > 0)
                {
                    win.WinStyle = (parameters[5] & 0x38) >> 3;
                }

                captionsData708Service[m_iCurrentServiceNumber].Windows708[iWindowNum] = win;
                captionsData708Service[m_iCurrentServiceNumber].m_iCurrentWindow708 = iWindowNum;
            }
        }
        #endregion
        /// <summary>
        /// First step for each service byte. Block data packets are ignored before anything else,
        /// which also leaves the delete flag set. Control codes record themselves and say how many
        /// argument bytes follow; printable bytes go straight into the window.
        /// </summary>
        private void Run708ControlCommand(byte bCommand, int iCCType, WindowStyle win)
        {
            if (iCCType == (int)CCBlockType.DTVCCBlockDataPacket)
            { return; }
            bool c0 = bCommand >= 0 && bCommand <= 0x1F;
            bool c1 = bCommand >= 0x80 && bCommand <= 0x9F;
            if (c0)
            {
                captionsData708Service[m_iCurrentServiceNumber].m_bControlCode708 = bCommand;
                switch (bCommand)
                {
                    // A backspace with no text in the window is ignored.
                    case 0x08:
                        if (win != null)
                        {
                            if (win.Text != null && win.Text.Length > 0)
                            {
                                backspace708(win);
                            }
                        }
                        break;
                    case 0x10:
                        //To handle double byte character packets
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 1;// For [EXT1] CHARACTER
                        break;
                    // A carriage return adds CR and LF and switches the window to roll-up. If the
                    // window is visible, the current entry becomes scroll-up and the roll-up text
                    // is pushed live.
                    case 0x0D:
                        if (win != null)
                        {
                            win.AddChar(Convert.ToChar(bCommand));	//Add Carriage Return Character
                            win.AddChar('\n');
                            win.RollUp = true;
                            if (win.Visible)
                            {
                                win.GetCurrentSubtitleProperty().DisplayFormat = ASTSubtitleProperty.CaptioningMode608.VerticalScrollUp;

                                AddCurrentRollUpTextToLive708Subtitles(win);
                            }
                        }
                        break;
                    case 0x03:
                        break;
                    default:
                        //INVALID PACKETS 7.1.6				
                        if (bCommand >= 0x10 && bCommand <= 0x17)
                        {
                            captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 1;
                        }
                        else if (bCommand >= 0x18 && bCommand <= 0x1F)
                        {
                            captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 2;
                        }
                        break;
                }

                // A new argument buffer is allocated only when arguments are expected; the
                // previous buffer is left unchanged otherwise.
                if (captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters > 0)
                {
                    captionsData708Service[m_iCurrentServiceNumber].m_ControlCodeParams708 = new byte[captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters];
                }
            }
            else if (c1)
            {
                captionsData708Service[m_iCurrentServiceNumber].m_bControlCode708 = bCommand;
                switch (bCommand)
                {
                    // A window selection takes no arguments and is applied here at once.
                    case 0x80:
                        captionsData708Service[m_iCurrentServiceNumber].m_iCurrentWindow708 = 0;
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 0;
                        break;
                    case 0x81:
                        captionsData708Service[m_iCurrentServiceNumber].m_iCurrentWindow708 = 1;
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 0;
                        break;
                    case 0x82:
                        captionsData708Service[m_iCurrentServiceNumber].m_iCurrentWindow708 = 2;
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 0;
                        break;
                    case 0x83:
                        captionsData708Service[m_iCurrentServiceNumber].m_iCurrentWindow708 = 3;
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 0;
                        break;
                    case 0x84:
                        captionsData708Service[m_iCurrentServiceNumber].m_iCurrentWindow708 = 4;
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 0;
                        break;
                    case 0x85:
                        captionsData708Service[m_iCurrentServiceNumber].m_iCurrentWindow708 = 5;
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 0;
                        break;
                    case 0x86:
                        captionsData708Service[m_iCurrentServiceNumber].m_iCurrentWindow708 = 6;
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 0;
                        break;
                    case 0x87:
                        captionsData708Service[m_iCurrentServiceNumber].m_iCurrentWindow708 = 7;
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 0;
                        break;
                    case 0x88:
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 1;
                        break;
                    case 0x89:
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 1;
                        break;
                    case 0x8A:
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 1;
                        break;
                    case 0x8B:
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 1;
                        break;
                    case 0x8C:
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 1;
                        break;
                    case 0x8D:
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 1;
                        break;
                    case 0x8E:
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 0;
                        break;
                    // Reset takes no arguments and runs at once, clearing windows and roll-up
                    // buffers before any later command.
                    case 0x8F:
                        ResetAll708();
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 0;
                        break;
                    case 0x90:
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 2;
                        break;
                    case 0x91:
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 3;
                        break;
                    case 0x92:
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 2;
                        break;
                    case 0x97:
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 4;
                        break;
                    case 0x98:
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 6;
                        break;
                    case 0x99:
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 6;
                        break;
                    case 0x9A:
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 6;
                        break;
                    case 0x9B:
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 6;
                        break;
                    case 0x9C:
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 6;
                        break;
                    case 0x9D:
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 6;
                        break;
                    case 0x9E:
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 6;
                        break;
                    case 0x9F:
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 6;
                        break;
                    default:
                        captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters = 0;
                        break;
                }
                if (captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters > 0)
                {
                    captionsData708Service[m_iCurrentServiceNumber].m_ControlCodeParams708 = new byte[captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters];
                }
            }
            else
            {
                // Printable bytes count only in this block type and in the ranges 0x20–0x7F and
                // 0xA0–0xFF. Any other byte just records the current frame as the last frame.
                if (iCCType == (int)CCBlockType.CCTypeApp && (bCommand >= 0x20 && bCommand <= 0x7F || bCommand >= 0xA0 && bCommand <= 0xFF))
                {
                    if (bCommand > 0x00 && win != null)
                    {
                        char c = Convert.ToChar(bCommand);
                        // 0x7F is shown as a music note.
                        if (bCommand == 0x7F)
                        {
                            c = '♪';
                        }

                        // An apostrophe directly after another apostrophe is dropped, so doubled
                        // quotes collapse to one.
                        bool bRepeatedApostrophe = bCommand == 0x27 && win.Text != null && win.Text.Length > 0 && win.Text[win.Text.Length - 1] == '\'';
                        if (!bRepeatedApostrophe)
                        {
                            if (win.Visible)
                            {
                                // The first character of a visible, empty window picks the entry's
                                // start time. If the entry list is empty or its first entry has no
                                // text, the current frame is used. If there are two or more
                                // entries, the second-to-last entry's begin time is used;
                                // otherwise the first entry's begin time.
                                if (win.Text == null || win.Text.Length == 0)
                                {
                                    List<ASTSubtitleProperty> listSubtitleProperties = win.GetCurrentSubtitlePropertyList();
                                    if (listSubtitleProperties.Count == 0 || string.IsNullOrEmpty(listSubtitleProperties[0].Text))
                                    {
                                        win.GetCurrentSubtitleProperty().BeginTime = ConvertFrameToTime(m_iCurrentFrame);
                                    }
                                    else if (win.GetCurrentSubtitlePropertyList().Count >= 2)
                                    {
                                        ASTSubtitleProperty subtitleProperty = win.GetCurrentSubtitlePropertyList()[win.GetCurrentSubtitlePropertyList().Count - 2];
                                        win.GetCurrentSubtitleProperty().BeginTime = subtitleProperty.BeginTime;
                                    }
                                    else
                                    {
                                        win.GetCurrentSubtitleProperty().BeginTime = listSubtitleProperties[0].BeginTime;
                                    }

                                }
                            }

                            win.AddChar(c);
                            if (win.Visible)
                            {
                                // The display mode is set per character, so switching to roll-up
                                // with a carriage return changes how the following text is shown.
                                if (win.RollUp)
                                {
                                    win.GetCurrentSubtitleProperty().DisplayFormat = ASTSubtitleProperty.CaptioningMode608.VerticalScrollUp;
                                }
                                else
                                {
                                    win.GetCurrentSubtitleProperty().DisplayFormat = ASTSubtitleProperty.CaptioningMode608.POPON;
                                }
                                FlushText(win);
                            }
                        }
                    }
                }
                else
                {
                    m_iLastFrame = m_iCurrentFrame;
                }
            }

            // Clearing the delete flag here means only the command directly after a delete is
            // affected by it.
            captionsData708Service[m_iCurrentServiceNumber].m_bLastCommandWasDeleteWindows708 = false;
        }

        /// <summary>
        /// Removes the last visible character. When italics or underline is on, trailing tags are
        /// skipped. Example: "ab&lt;i&gt;" scans back past "&lt;i&gt;" and removes 'b', leaving
        /// "a&lt;i&gt;".
        /// </summary>
        private void backspace708(WindowStyle win)
        {
            int iCharIndex = win.Text.Length - 1;
            if (win.Italics || win.Underlined)
            {
                bool bTagStartFound = false;
                // Each pass skips one complete tag from '>' back to '<'. The for loop also steps
                // once past the '<', so the index ends on the character before the tag.
                while (iCharIndex > -1 && win.Text[iCharIndex] == '>')
                {
                    iCharIndex--;
                    bTagStartFound = false;
                    for (; iCharIndex > -1 && !bTagStartFound; iCharIndex--)
                    {
                        if (win.Text[iCharIndex] == '<')
                        {
                            bTagStartFound = true;
                        }
                    }
                }
            }

            if (iCharIndex > -1)
            {
                win.Text = win.Text.Remove(iCharIndex, 1);
            }
        }

        /// <summary>
        /// Copies the window's current entry with a begin time at the current frame, closes the
        /// newest flush-list entry one frame later, and appends the copy when bAddNew is true. With
        /// bAddNew false, the call only closes the newest entry.
        /// </summary>
        private void FlushText(WindowStyle win, bool bAddNew = true)
        {
            if (win != null)
            {
                int iWindowId = win.WindowNumber;
                ASTSubtitleProperty subtitleProperty = new ASTSubtitleProperty(win.GetCurrentSubtitleProperty());

                List<ASTSubtitleProperty> subTextToFlushList = textToFlushList[m_iCurrentServiceNumber, iWindowId];
                int iFlushListCount = subTextToFlushList.Count;
                ASTSubtitleProperty subFlushProperty = null;
                if (iFlushListCount > 0)
                {
                    subFlushProperty = subTextToFlushList[iFlushListCount - 1];
                }

                // IDs handed out here step by 4, while the other paths step by 1, so IDs from the
                // two paths can still meet.
                if (!win.GetCurrentSubtitleProperty().ID.HasValue)
                {
                    win.GetCurrentSubtitleProperty().ID = i708SubtitleID;
                    i708SubtitleID += 4;
                }

                subtitleProperty.BeginTime = ConvertFrameToTime(m_iCurrentFrame);

                if (iFlushListCount > 0)
                {
                    if (subFlushProperty != null)
                    {
                        if (subFlushProperty.EndTime == null || subFlushProperty.EndTime == "-1")
                        {
                            int iFrame = m_iCurrentFrame;
                            // Closing one frame after the current frame keeps the previous entry
                            // on screen until the new copy takes over, with no gap between them.
                            subFlushProperty.EndTime = ConvertFrameToTime(iFrame + 1);
                        }
                    }
                }

                if (bAddNew)
                {
                    if (!subtitleProperty.ID.HasValue)
                    {
                        subtitleProperty.ID = i708SubtitleID;
                        i708SubtitleID += 4;
                    }
                    subTextToFlushList.Add(subtitleProperty);
                }
            }
        }

        /// <summary>
        /// Appends a given entry after closing the list's newest open entry at the current frame.
        /// This overload adds no extra frame, and it hands out IDs one at a time.
        /// </summary>
        private void FlushText(ASTSubtitleProperty subtitleProperty, WindowStyle win)
        {
            if (win != null)
            {
                int iWindowId = win.WindowNumber;

                List<ASTSubtitleProperty> listSubtitleProperties = textToFlushList[m_iCurrentServiceNumber, iWindowId];
                int iListCount = listSubtitleProperties.Count;
                if (iListCount > 0)
                {
                    ASTSubtitleProperty subtitleProperty_lastitem = listSubtitleProperties[iListCount - 1];
                    if (subtitleProperty_lastitem.EndTime == null || subtitleProperty_lastitem.EndTime == "-1")
                    {
                        subtitleProperty_lastitem.EndTime = ConvertFrameToTime(m_iCurrentFrame);
                    }
                }

                if (!subtitleProperty.ID.HasValue)
                {
                    subtitleProperty.ID = i708SubtitleID++;
                }
                listSubtitleProperties.Add(subtitleProperty);
            }
        }
        #endregion
    }
}
