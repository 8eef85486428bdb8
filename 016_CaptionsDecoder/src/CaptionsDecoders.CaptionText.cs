/*
 * Turns decoded caption bytes into timed ASTSubtitleProperty entries, for 708 windows and for the
 * two 608 fields and their channels. On the 708 side, Process708Command splits a byte pair into
 * single bytes, and Process708CommandByte either stores pending parameter bytes for the current
 * service or runs a control command. Roll-up text is kept per service and window in
 * rolledUpTextBuffer, where lines are trimmed and given new display rows. On the 608 side,
 * per-field arrays indexed by channel hold the paint-on and pop-on text, the caption mode and the
 * current property; special and extended characters are appended to or overwrite that text.
 * SetBeginTime and the SetEndTime overloads stamp times, taken from
 * ConvertFrameToTime(m_iCurrentFrame), onto ASTSubtitle property lists, so the current frame must
 * be set before they are called. Unless m_bPreProcess is set, entries are also queued into
 * subtitlesToShow1 or subtitlesToShow2.
 */
using IXVELIO.Util;
using System;
using System.Collections.Generic;
using System.Text;
using SubtitleConverter;

namespace Captions_Decoder
{
    public partial class CaptionsDecoders
    {
        /// <summary>
        /// Closes out a non-roll-up or single-row window. Each property that has text but no end
        /// time, or whose end time is the "-1" marker, is given the current frame's time, and then
        /// FlushText runs. After that, the rolled-up buffer is trimmed and a copy of the
        /// second-to-last property is pushed into it.
        /// </summary>
        private void PaintOn(WindowStyle win)
        {
            // The count is read before FlushText and before the Add below, so the trim check uses
            // the size the buffer had on entry. Example: NumRollUpRows 2 and currentCount 2 gives
            // 2 > 1, so the oldest entry is removed.
            int currentCount = rolledUpTextBuffer[this.m_iCurrentServiceNumber, win.WindowNumber].Count;

            List<ASTSubtitleProperty> subtitlePropertyList = win.GetCurrentSubtitlePropertyList();
            int iRollUp = win.RolledUpCount++;
            string endTime = ConvertFrameToTime(this.m_iCurrentFrame);

            foreach (ASTSubtitleProperty subtitleProperty in subtitlePropertyList)
            {
                // The "-1" end-time marker matches even when Text is null, while a null end time
                // matches only when there is text.
                if ((subtitleProperty.Text != null && subtitleProperty.EndTime == null) ||
                    subtitleProperty.EndTime == "-1")
                {
                    subtitleProperty.EndTime = endTime;
                }
            }
            this.FlushText(win, true);

            int numRollUpRows = win.NumRollUpRows;
            if (currentCount > (numRollUpRows - 1))
            {
                this.rolledUpTextBuffer[this.m_iCurrentServiceNumber, win.WindowNumber].RemoveAt(0);
            }

            // The list is fetched again after FlushText instead of reusing subtitlePropertyList,
            // so the count reflects the state after flushing.
            if (win.GetCurrentSubtitlePropertyList().Count >= 2)
            {
                ASTSubtitleProperty prop1 = win.GetCurrentSubtitlePropertyList()[win.GetCurrentSubtitlePropertyList().Count - 2];
                // The copy constructor keeps prop1's other fields. The copy then gets the current
                // time as its begin time, prop1's end time, and the next 708 ID, which advances
                // i708SubtitleID once per call that reaches here.
                ASTSubtitleProperty subtitleProperty2 = new ASTSubtitleProperty(prop1)
                {
                    BeginTime = this.ConvertFrameToTime(this.m_iCurrentFrame),
                    EndTime = prop1.EndTime,
                    ID = i708SubtitleID++
                };
                this.rolledUpTextBuffer[this.m_iCurrentServiceNumber, win.WindowNumber].Add(subtitleProperty2);
                ASTSubtitleProperty prop2 = win.NewSubtitleProperty();
                if (prop2 != null)
                {
                    // The new property is placed one row below the current row. Here the second
                    // argument is the literal 16, where the roll-up path passes win.RowCount.
                    prop2.Y = win.CalculateDisplayRowNum(win.Row + 1, 16);
                }
            }
        }

        /// <summary>
        /// Roll-up path for 708 windows. A window that is not roll-up, or has only one roll-up row,
        /// is handed to PaintOn. Otherwise the method closes open properties, starts a new
        /// property, re-stamps line-break entries as rolled-up copies, buffers the second-to-last
        /// line and trims the buffer. It then shifts buffered lines up or down from the current
        /// row, depending on AnchorID.
        /// </summary>
        private void AddCurrentRollUpTextToLive708Subtitles(WindowStyle win)
        {
            if (!win.RollUp || (win.NumRollUpRows == 1))
            {
                PaintOn(win);
                return;
            }

            List<ASTSubtitleProperty> subtitlePropertyList = win.GetCurrentSubtitlePropertyList();
            int iRollUp = win.RolledUpCount++;

            string endTime = ConvertFrameToTime(this.m_iCurrentFrame);
            // In preprocessing, no end times are stamped here and FlushText is skipped. In that
            // mode, timing is set directly on the list in the overflow branch further down.
            if (!this.m_bPreProcess)
            {
                foreach (ASTSubtitleProperty subtitleProperty in subtitlePropertyList)
                {
                    if ((subtitleProperty.Text != null && subtitleProperty.EndTime == null) ||
                        subtitleProperty.EndTime == "-1")
                    {
                        subtitleProperty.EndTime = endTime;
                    }
                }
                this.FlushText(win, true);
            }
            // The returned property is not used here. row and count are read after this call, so
            // they reflect whatever state NewSubtitleProperty leaves.
            win.NewSubtitleProperty();

            int row = win.Row;
            int count = subtitlePropertyList.Count;
            int propertyIndex = count - 2;
            int numRollUpRows = win.NumRollUpRows;

            // Walks backward from count - 2 in steps of 2, for at most NumRollUpRows passes, and
            // stops once propertyIndex is 1 or less; i is decremented in the body. Example: count
            // 9 and 3 rows visits indices 7, 5 and 3. Count 6 visits 4 and 2, then stops at 0.
            for (int i = numRollUpRows; (i > 0) && (propertyIndex > 1); propertyIndex -= 2)
            {
                if (subtitlePropertyList[propertyIndex].Text == "\r\n")
                {
                    // A line-break slot is replaced by a copy of the entry just before it. The
                    // copy starts now, has no end time, is flagged RolledUp and is placed one row
                    // above the current row. row is not changed inside the loop, so each replaced
                    // slot gets the same row.
                    subtitlePropertyList[propertyIndex] = new ASTSubtitleProperty(subtitlePropertyList[propertyIndex - 1])
                    {
                        BeginTime = endTime,
                        EndTime = null,
                        Y = win.CalculateDisplayRowNum(row - 1, win.RowCount),
                        RolledUp = true
                    };
                }
                i--;
            }

            // With two or more entries, the second-to-last one is copied into the buffer. With
            // fewer, a placeholder holding a single space is buffered at the current row, so the
            // buffer still gets an entry.
            if (count > 1)
            {
                ASTSubtitleProperty subtitleProperty2 = new ASTSubtitleProperty(subtitlePropertyList[count - 2])
                {
                    ID = i708SubtitleID++,
                    BeginTime = endTime
                };
                // A line-break copy is not buffered, but the initializer has already taken an ID
                // from i708SubtitleID, so that ID number is skipped.
                if (subtitleProperty2.Text != "\r\n")
                {
                    this.rolledUpTextBuffer[this.m_iCurrentServiceNumber, win.WindowNumber].Add(subtitleProperty2);
                }
                int rolledUpCount = this.rolledUpTextBuffer[this.m_iCurrentServiceNumber, win.WindowNumber].Count;
                // The buffer holds at most NumRollUpRows - 1 lines plus the one just added. When
                // it overflows, the oldest line is dropped and rolledUpCount is reduced to match, so the
                // placement loop below indexes only valid entries.
                if (rolledUpCount > (numRollUpRows - 1))
                {
                    // Preprocessing only: index = count - NumRollUpRows - 1. Example: count 8 with
                    // 3 rows gives index 4, so entry 4 ends now and entries 5 to 7 begin now. When
                    // count is no more than NumRollUpRows + 1 the index is negative and nothing
                    // changes.
                    if (this.m_bPreProcess)
                    {
                        int index = (count - numRollUpRows) - 1;
                        if (index > -1)
                        {
                            subtitlePropertyList[index].EndTime = endTime;
                            for (int j = index + 1; j < count; j++)
                            {
                                subtitlePropertyList[j].BeginTime = endTime;
                            }
                        }
                    }
                    this.rolledUpTextBuffer[this.m_iCurrentServiceNumber, win.WindowNumber].RemoveAt(0);
                    rolledUpCount--;
                }

                // Gives buffered lines rows from newest to oldest, moving one row per line: upward
                // when AnchorID is below 3, downward otherwise. Example: row 10, AnchorID 0,
                // rolledUpCount 2 and 3 rows puts entry 1 on row 9 and entry 0 on row 8. Passes
                // with no matching entry leave row unchanged.
                for (int k = 0; k < (numRollUpRows - 1); k++)
                {
                    if (((rolledUpCount - 1) - k) >= 0)
                    {
                        if (win.AnchorID < 3)
                        {
                            row--;
                        }
                        else
                        {
                            row++;
                        }
                        this.rolledUpTextBuffer[this.m_iCurrentServiceNumber, win.WindowNumber][(rolledUpCount - 1) - k].Y = win.CalculateDisplayRowNum(row, win.RowCount);
                    }
                }
            }
            else
            {
                // The single-space text keeps the placeholder non-empty. It gets its own 708 ID
                // and starts at the current frame.
                ASTSubtitleProperty subtitleProperty3 = new ASTSubtitleProperty
                {
                    Y = win.CalculateDisplayRowNum(row, win.RowCount),
                    ID = i708SubtitleID++,
                    BeginTime = endTime,
                    Text = " "
                };
                this.rolledUpTextBuffer[this.m_iCurrentServiceNumber, win.WindowNumber].Add(subtitleProperty3);
            }
        }

        /// <summary>
        /// Maps one extended-set code to one character and appends it to the current window.
        /// Nothing happens when there is no current window or the code has no case. Most labels are
        /// hex, but 50, 57, 119 and 120 are decimal, equal to 0x32, 0x39, 0x77 and 0x78.
        /// </summary>
        private void HandleG2Codes(byte code)
        {
            WindowStyle currentWindow = this.GetCurrentWindow();
            if (currentWindow != null)
            {
                switch (((int)code))
                {
                    case 0x20:
                        currentWindow.AddChar(' ');
                        return;

                    case 0x21:
                        // U+00A0 is the no-break space, which is kept apart from the plain space
                        // added for 0x20.
                        currentWindow.AddChar('\u00A0');
                        return;

                    case 0x25:
                        currentWindow.AddChar('…');
                        return;

                    case 0x2a:
                        currentWindow.AddChar('Š');
                        return;

                    case 0x2c:
                        currentWindow.AddChar('Œ');
                        return;

                    case 0x2d:
                        currentWindow.AddChar('℠');
                        return;

                    case 0x2f:
                        currentWindow.AddChar('Ÿ');
                        return;

                    case 0x30:
                        currentWindow.AddChar('█');
                        return;

                    case 0x31:
                        currentWindow.AddChar('\'');
                        return;

                    case 50:
                        currentWindow.AddChar('\'');
                        return;

                    case 0x33:
                        currentWindow.AddChar('“');
                        return;

                    case 0x34:
                        currentWindow.AddChar('”');
                        return;

                    case 0x35:
                        currentWindow.AddChar('•');
                        return;

                    case 57:
                        currentWindow.AddChar('™');
                        return;

                    case 0x3a:
                        currentWindow.AddChar('š');
                        return;

                    case 0x3c:
                        currentWindow.AddChar('œ');
                        return;

                    case 0x3d:
                        currentWindow.AddChar('℠');
                        return;

                    case 0x3f:
                        currentWindow.AddChar('Ÿ');
                        return;

                    case 0x76:
                        currentWindow.AddChar('⅛');
                        return;

                    case 119:
                        currentWindow.AddChar('⅜');
                        return;

                    case 120:
                        currentWindow.AddChar('⅝');
                        return;

                    case 0x79:
                        currentWindow.AddChar('⅞');
                        return;

                    case 0x7a:
                        currentWindow.AddChar('│');
                        return;

                    case 0x7b:
                        currentWindow.AddChar('┐');
                        return;

                    case 0x7c:
                        currentWindow.AddChar('└');
                        return;

                    case 0x7d:
                        currentWindow.AddChar('─');
                        return;

                    case 0x7e:
                        currentWindow.AddChar('┘');
                        return;

                    case 0x7f:
                        currentWindow.AddChar('┌');
                        return;
                }
            }
        }

        /// <summary>
        /// Only a single parameter byte from 32 to 0x7f (0x20 to 0x7f) is looked up in the G2
        /// table. Any other length or value is ignored, so a byte of 0x25, for example, adds '…'.
        /// </summary>
        private void HandleEXT1Command(byte[] parameters)
        {
            if ((parameters.Length == 1) &&
                ((parameters[0] >= 32) && (parameters[0] <= 0x7f)))
            {
                this.HandleG2Codes(parameters[0]);
            }
        }

        /// <summary>
        /// Setting the pending-parameter count to zero makes Process708CommandByte treat the next
        /// byte for this service as a new command, not as a parameter.
        /// </summary>
        private void Reset708Commands()
        {
            this.captionsData708Service[this.m_iCurrentServiceNumber].m_iNum708CommandParameters = 0;
        }

        /// <summary>
        /// Both bytes go through Process708CommandByte in order, byte1 then byte2. A pair flagged
        /// invalid is dropped as a whole.
        /// </summary>
        private void Process708Command(byte byte1, byte byte2, int iCCType, bool bCCValid)
        {
            if (bCCValid)
            {
                byte[] buffer = new byte[] { byte1, byte2 };
                for (int i = 0; i < 2; i++)
                {
                    this.Process708CommandByte(buffer[i], iCCType, bCCValid);
                }
            }
        }

        /// <summary>
        /// While m_iNum708CommandParameters is above zero, each byte fills the parameter array at
        /// index Length - remaining, so the array is filled from index 0 onward. Example: with
        /// length 3 the slots are 0, 1 and 2. When the count reaches zero, Additional708Parameters
        /// receives the stored command m_bControlCode708 and the filled array. The remaining count
        /// must not exceed the array length, or the index goes negative.
        /// </summary>
        private void Process708CommandByte(byte bCommand, int iCCType, bool bCCValid)
        {
            if (bCCValid)
            {
                WindowStyle currentWindow = this.GetCurrentWindow();
                if (captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters > 0)
                {
                    this.captionsData708Service[this.m_iCurrentServiceNumber].m_ControlCodeParams708[this.captionsData708Service[this.m_iCurrentServiceNumber].m_ControlCodeParams708.Length - this.captionsData708Service[this.m_iCurrentServiceNumber].m_iNum708CommandParameters] = bCommand;
                    if (--captionsData708Service[m_iCurrentServiceNumber].m_iNum708CommandParameters == 0)
                    {
                        this.Additional708Parameters(this.captionsData708Service[this.m_iCurrentServiceNumber].m_bControlCode708, iCCType, this.captionsData708Service[this.m_iCurrentServiceNumber].m_ControlCodeParams708, currentWindow);
                    }
                }
                else
                {
                    this.Run708ControlCommand(bCommand, iCCType, currentWindow);
                }
            }
        }

        /// <summary>
        /// Works on field 1 or field 2 arrays for one channel, and does nothing for any other
        /// iField. The current property's begin time is set only if it is empty. Open entries in
        /// the field's ASTSubtitle then inherit that begin time, and non-blank text is stored.
        /// </summary>
        private void SetBeginTime(int iField, int iChannel)
        {
            ASTSubtitle astSubtitle;
            ASTSubtitleProperty astSubtitleProperty;
            List<ASTSubtitleProperty>[] subtitleAry;

            if (iField == 1)
            {
                astSubtitle = astSubtitle608_Field1[iChannel];
                astSubtitleProperty = currentSubtitleProperty608_Field1[iChannel];
                subtitleAry = subtitlesToShow1;
            }
            else if (iField == 2)
            {
                astSubtitle = astSubtitle608_Field2[iChannel];
                astSubtitleProperty = currentSubtitleProperty608_Field2[iChannel];
                subtitleAry = subtitlesToShow2;
            }
            else
            {
                return;
            }

            // This is what makes a property with a null BeginTime start at the next call.
            // ResumeCaptionLoading clears the begin time in roll-up mode for this reason.
            if (astSubtitleProperty.BeginTime == null)
            {
                astSubtitleProperty.BeginTime = this.ConvertFrameToTime(this.m_iCurrentFrame);
            }

            // This checks the mode array of the given field. In roll-up mode, a non-blank
            // line is shown at once, marked incomplete, before it has an end time.
            if (((iField == 1 ? this.m_captionMode608Field1 : this.m_captionMode608Field2)[iChannel] == CaptioningMode608.ROLL_UP) && (astSubtitleProperty.Text != null) && (astSubtitleProperty.Text.Trim() != ""))
            {
                astSubtitleProperty.ID = i608SubtitleID++;
                astSubtitleProperty.InComplete = true;
                if (!m_bPreProcess)
                {
                    subtitleAry[iChannel].Add(astSubtitleProperty);
                }
            }
            
            bool bFound = false;
            // Walks from the newest stored entry backward, filling missing begin times until it
            // reaches an entry that already has one. Each roll-up entry is inserted at index 0
            // while walking newest to oldest, so the inserted block ends up in chronological
            // order. The current property is appended only after this loop, so the loop never
            // visits it.
            for (int i = (astSubtitle.properties.Count - 1); (!bFound && (i >= 0)); i--)
            {
                var prop = astSubtitle.properties[i];
                if (prop.BeginTime != null)
                {
                    bFound = true;
                }
                else
                {
                    prop.BeginTime = astSubtitleProperty.BeginTime;
                    if (((iField == 1 ? this.m_captionMode608Field1 : this.m_captionMode608Field2)[iChannel] == CaptioningMode608.ROLL_UP) && (prop.Text != null) && (prop.Text.Trim() != ""))
                    {
                        prop.ID = i608SubtitleID++;
                        if (!m_bPreProcess)
                        {
                            subtitleAry[iChannel].Insert(0, prop);
                        }
                    }
                }
            }
            // Whitespace-only or null text is not stored in properties, even though its begin time
            // was already set above.
            if ((astSubtitleProperty.Text != null) && (astSubtitleProperty.Text.Trim() != ""))
            {
                this.HighlightTextOutOfBounds(astSubtitleProperty);
                astSubtitle.properties.Add(astSubtitleProperty);
            }
        }

        /// <summary>
        /// Closes open entries of one field and channel, from newest back to the first entry with a
        /// real end time (not null and not "-1"). iSubtitleTextNumber only has to be positive.
        /// Entries with no begin time are skipped. The newest open entry ends at the current frame.
        /// Each older one ends one frame before the begin time of the next newer entry the walk
        /// visited; if the two begin times are equal, it takes that newer entry's end time.
        /// </summary>
        private void SetEndTime(int iField, int iChannel, int iSubtitleTextNumber)
        {
            ASTSubtitle astSubtitle;
            List<ASTSubtitleProperty>[] subtitleAry;

            if (iField == 1)
            {
                astSubtitle = astSubtitle608_Field1[iChannel];
                subtitleAry = subtitlesToShow1;
            }
            else if (iField == 2)
            {
                astSubtitle = astSubtitle608_Field2[iChannel];
                subtitleAry = subtitlesToShow2;
            }
            else
            {
                return;
            }
            if ((astSubtitle.properties.Count > 0) && (iSubtitleTextNumber > 0))
            {
                bool bFound = false;
                int nSubtitle = (astSubtitle.properties.Count - 1);
                string sEndTimeTemp = null;
                string sPrevEndTime = null;
                while (!bFound && (nSubtitle >= 0))
                {
                    var prop = astSubtitle.properties[nSubtitle];
                    if ((prop.EndTime != null) && (prop.EndTime != "-1"))
                    {
                        bFound = true;
                    }
                    else if (prop.BeginTime != null)
                    {
                        if (sEndTimeTemp != null)
                        {
                            if (sEndTimeTemp != prop.BeginTime)
                            {
                                // The numerator/denominator pair wins when its denominator is not
                                // zero; otherwise m_dblFramRate is used. Example: 30000/1001 gives
                                // about 29.97.
                                double dblFramRate = m_dblFramRate;
                                if (this.m_frameRateNumeratorDenominator[1] != 0)
                                {
                                    dblFramRate = ((double)this.m_frameRateNumeratorDenominator[0]) / ((double)this.m_frameRateNumeratorDenominator[1]);
                                }

                                int iCurrentFrame = (int)VideoMaths.ConvertTimeToFrames(sEndTimeTemp, dblFramRate);
                                string sEndTimeProperty = this.ConvertFrameToTime(iCurrentFrame - 1);
                                // Example: if the newer entry begins at frame 60, this entry ends
                                // at frame 59. If that time sorts before this entry's own begin
                                // time under the string CompareTo, the newer entry's begin time is
                                // used instead.
                                if (sEndTimeProperty.CompareTo(prop.BeginTime) >= 0)
                                {
                                    prop.EndTime = sEndTimeProperty;
                                    // An entry that gets an ID here is queued at the front of the
                                    // field's display list for this channel. Entries that already
                                    // had an ID are only re-timed.
                                    if (prop.ID == null)
                                    {
                                        prop.ID = i608SubtitleID++;
                                        if (!m_bPreProcess)
                                        {
                                            subtitleAry[iChannel].Insert(0, prop);
                                        }
                                    }
                                }
                                else
                                {
                                    prop.EndTime = sEndTimeTemp;
                                    if (prop.ID == null)
                                    {
                                        prop.ID = i608SubtitleID++;
                                        if (!m_bPreProcess)
                                        {
                                            subtitleAry[iChannel].Insert(0, prop);
                                        }
                                    }
                                }
                            }
                            else
                            {
                                prop.EndTime = sPrevEndTime;
                                if (prop.ID == null)
                                {
                                    prop.ID = i608SubtitleID++;
                                    if (!m_bPreProcess)
                                    {
                                        subtitleAry[iChannel].Insert(0, prop);
                                    }
                                }
                            }
                        }
                        else
                        {
                            // The newest open entry only gets its end time in this branch; no ID
                            // is assigned and nothing is queued here.
                            prop.EndTime = this.ConvertFrameToTime(this.m_iCurrentFrame);
                        }

                        sEndTimeTemp = prop.BeginTime;
                        sPrevEndTime = prop.EndTime;
                    }
                    nSubtitle--;
                }
            }
        }

        /// <summary>
        /// Uses the same backward timing walk as the field overload, but on a given ASTSubtitle.
        /// Instead of assigning IDs or queueing, it clears InComplete on each entry it closes,
        /// which undoes the flag SetBeginTime sets on roll-up lines.
        /// </summary>
        private void SetEndTime(ASTSubtitle astSubtitle, int iSubtitleTextNumber)
        {
            if ((astSubtitle.properties.Count > 0) && (iSubtitleTextNumber > 0))
            {
                bool bFound = false;
                int nSubtitle = (astSubtitle.properties.Count - 1);
                string sEndTimeTemp = null;
                string sPrevEndTime = null;
                while (!bFound && (nSubtitle >= 0))
                {
                    var prop = astSubtitle.properties[nSubtitle];
                    if ((prop.EndTime != null) && (prop.EndTime != "-1"))
                    {
                        bFound = true;
                    }
                    else if (prop.BeginTime != null)
                    {
                        if (sEndTimeTemp != null)
                        {
                            if (sEndTimeTemp != prop.BeginTime)
                            {
                                double dblFramRate = m_dblFramRate;
                                if (this.m_frameRateNumeratorDenominator[1] != 0)
                                {
                                    dblFramRate = ((double)this.m_frameRateNumeratorDenominator[0]) / ((double)this.m_frameRateNumeratorDenominator[1]);
                                }

                                int iCurrentFrame = (int)VideoMaths.ConvertTimeToFrames(sEndTimeTemp, dblFramRate);
                                string sEndTimeProperty = this.ConvertFrameToTime(iCurrentFrame - 1);
                                if (sEndTimeProperty.CompareTo(prop.BeginTime) >= 0)
                                {
                                    prop.EndTime = sEndTimeProperty;
                                    prop.InComplete = false;
                                }
                                else
                                {
                                    prop.EndTime = sEndTimeTemp;
                                    prop.InComplete = false;
                                }
                            }
                            else
                            {
                                prop.EndTime = sPrevEndTime;
                                prop.InComplete = false;
                            }
                        }
                        else
                        {
                            prop.EndTime = this.ConvertFrameToTime(this.m_iCurrentFrame);
                            prop.InComplete = false;
                        }
                        sEndTimeTemp = prop.BeginTime;
                        sPrevEndTime = prop.EndTime;
                    }
                    nSubtitle--;
                }
            }
        }

        private void EraseNonDisplayedMemory(ASTSubtitle astSubtitle, int iSubtitleTextNumber)
        {
            if ((astSubtitle.properties.Count > 0) && (iSubtitleTextNumber > 0))
            {
                bool bFound = false;
                int nSubtitle = (astSubtitle.properties.Count - 1);
                while (!bFound && (nSubtitle >= 0))
                {
                    var prop = astSubtitle.properties[nSubtitle];
                    if ((prop.EndTime != null) && (prop.EndTime != "-1"))
                    {
                        bFound = true;
                    }
                    nSubtitle--;
                }
            }
        }

        /// <summary>
        /// Replaces the last character of s1 with s2. Example: "ab" with "É" gives "aÉ". A null or
        /// empty s1 is returned as-is, so s2 is dropped in that case.
        /// </summary>
        private string ReplaceLastCharWithAnotherString(string s1, string s2)
        {
            if (!string.IsNullOrEmpty(s1))
            {
                return (s1.Remove(s1.Length - 1) + s2);
            }
            return s1;
        }

        /// <summary>
        /// Only the two 608 field types change a flag; any other ccType returns without writing.
        /// </summary>
        private void SetErased(bool bErasedValue, CC_TYPE ccType, int iChannel)
        {
            bool[] bErased;

            if (ccType == CC_TYPE.NTSC_CC_FIELD1)
            {
                bErased = m_bErasedField1;
            }
            else if (ccType == CC_TYPE.NTSC_CC_FIELD2)
            {
                bErased = m_bErasedField2;
            }
            else
            {
                return;
            }

            bErased[iChannel] = bErasedValue;
        }

        /// <summary>
        /// An extended character overwrites the character written just before it, in the current
        /// channel's text for the given field. Paint-on text is edited there, and the begin time is
        /// stamped if missing. Every other mode edits the pop-on text, and only roll-up mode
        /// refreshes the live roll-up display.
        /// </summary>
        private void ProcessExtendedChar(string sExtendedChars, CC_TYPE ccType)
        {
            int iChannel = this.GetCurrentChannel();

            if (ccType == CC_TYPE.NTSC_CC_FIELD1)
            {
                if (m_captionMode608Field1[iChannel] == CaptioningMode608.PAINT_ON)
                {
                    m_s608SubtitleText_Field1PaintOn[iChannel] = ReplaceLastCharWithAnotherString(m_s608SubtitleText_Field1PaintOn[iChannel], sExtendedChars);
                    if (currentSubtitleProperty608_Field1[iChannel].BeginTime == null)
                    {
                        currentSubtitleProperty608_Field1[iChannel].BeginTime = this.ConvertFrameToTime(this.m_iCurrentFrame);
                    }
                    this.AddCurrentRollUpTextToLive608Subtitles(ccType, iChannel);
                }
                else
                {
                    m_s608SubtitleText_Field1PopOn[iChannel] = ReplaceLastCharWithAnotherString(m_s608SubtitleText_Field1PopOn[iChannel], sExtendedChars);
                    if (m_captionMode608Field1[iChannel] == CaptioningMode608.ROLL_UP)
                    {
                        this.AddCurrentRollUpTextToLive608Subtitles(ccType, iChannel);
                    }
                }
            }
            else if (ccType == CC_TYPE.NTSC_CC_FIELD2)
            {
                if (m_captionMode608Field2[iChannel] == CaptioningMode608.PAINT_ON)
                {
                    m_s608SubtitleText_Field2PaintOn[iChannel] = ReplaceLastCharWithAnotherString(m_s608SubtitleText_Field2PaintOn[iChannel], sExtendedChars);
                    if (currentSubtitleProperty608_Field2[iChannel].BeginTime == null)
                    {
                        currentSubtitleProperty608_Field2[iChannel].BeginTime = this.ConvertFrameToTime(this.m_iCurrentFrame);
                    }
                    this.AddCurrentRollUpTextToLive608Subtitles(ccType, iChannel);
                }
                else
                {
                    m_s608SubtitleText_Field2PopOn[iChannel] = ReplaceLastCharWithAnotherString(m_s608SubtitleText_Field2PopOn[iChannel], sExtendedChars);
                    if (m_captionMode608Field2[iChannel] == CaptioningMode608.ROLL_UP)
                    {
                        this.AddCurrentRollUpTextToLive608Subtitles(ccType, iChannel);
                    }
                }
            }

            // Runs for every ccType, but SetErased writes only for the two 608 fields.
            this.SetErased(false, ccType, iChannel);
        }

        /// <summary>
        /// The lookup table is rebuilt on each call. One key comes from m_i608MaxCols and the rest
        /// are literals from 33 to 63. Codes with no entry are ignored. Entry 44 holds two
        /// characters, so overwriting the last character with it makes the text one character
        /// longer.
        /// </summary>
        private void HandleSpanishFrenchMisc(int iChar, CC_TYPE ccType)
        {
            Dictionary<int, string> sChars = new Dictionary<int, string>();
            sChars[m_i608MaxCols] = "Á";
            sChars[33] = "É";
            sChars[34] = "Ó";
            sChars[35] = "Ú";
            sChars[36] = "Ü";
            sChars[37] = "ü";
            sChars[38] = "´";
            sChars[39] = "¡";
            sChars[40] = "*";
            sChars[41] = "'";
            sChars[42] = "-";
            sChars[43] = "©";
            sChars[44] = "SM";
            sChars[45] = "·";
            sChars[46] = "\"";
            sChars[47] = "\"";
            sChars[48] = "À";
            sChars[49] = "Â";
            sChars[50] = "Ç";
            sChars[51] = "È";
            sChars[52] = "Ê";
            sChars[53] = "Ë";
            sChars[54] = "ë";
            sChars[55] = "Î";
            sChars[56] = "Ï";
            sChars[57] = "ï";
            sChars[58] = "Ô";
            sChars[59] = "Ù";
            sChars[60] = "ù";
            sChars[61] = "Û";
            sChars[62] = "«";
            sChars[63] = "»";

            if (sChars.ContainsKey(iChar))
            {
                ProcessExtendedChar(sChars[iChar], ccType);
            }
        }

        /// <summary>
        /// Works like the Spanish/French table: one key from m_i608MaxCols, literals from 33 to 63
        /// (60 to 63 all map to "+"), and unmatched codes ignored.
        /// </summary>
        private void HandlePortugueseGermanDanish(int iChar, CC_TYPE ccType)
        {
            Dictionary<int, string> sChars = new Dictionary<int, string>();
            sChars[m_i608MaxCols] = "Ã";
            sChars[33] = "ã";
            sChars[34] = "Í";
            sChars[35] = "Ì";
            sChars[36] = "ì";
            sChars[37] = "Ò";
            sChars[38] = "ò";
            sChars[39] = "Õ";
            sChars[40] = "õ";
            sChars[41] = "{";
            sChars[42] = "}";
            sChars[43] = "\\";
            sChars[44] = "^";
            sChars[45] = "_";
            sChars[46] = "|";
            sChars[47] = "~";
            sChars[48] = "Ä";
            sChars[49] = "ä";
            sChars[50] = "Ö";
            sChars[51] = "ö";
            sChars[52] = "ß";
            sChars[53] = "¥";
            sChars[54] = "¤";
            sChars[55] = "¦";
            sChars[56] = "Å";
            sChars[57] = "å";
            sChars[58] = "Ø";
            sChars[59] = "ø";
            sChars[60] = "+";
            sChars[61] = "+";
            sChars[62] = "+";
            sChars[63] = "+";

            if (sChars.ContainsKey(iChar))
            {
                ProcessExtendedChar(sChars[iChar], ccType);
            }
        }

        /// <summary>
        /// Decides whether to emit s2, given the text s1 that is already present, using
        /// m_iNumSpecialNorthAmericanCharacter as a counter shared by every field and channel. If
        /// s2 repeats the last character of s1, odd counts return "" and even counts return s2.
        /// Example: text ending "½" with a new "½" moves the counter from 0 to 1, so the character
        /// is suppressed; a second repeat reaches 2 and is emitted. A different character or an
        /// empty s1 resets the counter to 0.
        /// </summary>
        private string HandleDoubleChars(string s1, string s2)
        {
            if (string.IsNullOrEmpty(s1))
            {
                m_iNumSpecialNorthAmericanCharacter = 0;
                return s2;
            }

            if (!string.IsNullOrEmpty(s1) && !string.IsNullOrEmpty(s2))
            {
                if (s1[s1.Length - 1] == s2[0])
                {
                    m_iNumSpecialNorthAmericanCharacter++;
                    if ((m_iNumSpecialNorthAmericanCharacter % 2) == 1)
                    {
                        return "";
                    }
                    else
                    {
                        return s2;
                    }
                }
                else
                {
                    m_iNumSpecialNorthAmericanCharacter = 0;
                    return s2;
                }
            }
            else
            {
                m_iNumSpecialNorthAmericanCharacter++;
            }
            return s2;
        }

        /// <summary>
        /// Codes 48 to 63 map to special characters, and other codes are ignored. The mode decides
        /// which text, paint-on or pop-on, is checked for a repeated character. Only a non-empty
        /// result is appended through AddText, so a suppressed repeat adds nothing.
        /// </summary>
        private void HandleSpecialNorthAmericanCharacterSet(int iChar, CC_TYPE ccType)
        {
            Dictionary<int, string> sChars = new Dictionary<int, string>();
            sChars[48] = "®";
            sChars[49] = "°";
            sChars[50] = "½";
            sChars[51] = "¿";
            sChars[52] = "™";
            sChars[53] = "¢";
            sChars[54] = "£";
            sChars[55] = "♪";
            sChars[56] = "à";
            sChars[57] = " ";
            sChars[58] = "è";
            sChars[59] = "â";
            sChars[60] = "ê";
            sChars[61] = "î";
            sChars[62] = "ô";
            sChars[63] = "û";

            if (sChars.ContainsKey(iChar))
            {
                StringBuilder s;
                string[] s608SubtitleText_FieldPopOn;
                string[] s608SubtitleText_FieldPaintOn;

                int iChannel = this.GetCurrentChannel();
                if (ccType == CC_TYPE.NTSC_CC_FIELD1)
                {
                    s608SubtitleText_FieldPopOn = this.m_s608SubtitleText_Field1PopOn;
                    s608SubtitleText_FieldPaintOn = this.m_s608SubtitleText_Field1PaintOn;
                }
                else if (ccType == CC_TYPE.NTSC_CC_FIELD2)
                {
                    s608SubtitleText_FieldPopOn = this.m_s608SubtitleText_Field2PopOn;
                    s608SubtitleText_FieldPaintOn = this.m_s608SubtitleText_Field2PaintOn;
                }
                else
                {
                    return;
                }

                // The mode is read from the field given by ccType.
                if ((ccType == CC_TYPE.NTSC_CC_FIELD1 ? m_captionMode608Field1 : m_captionMode608Field2)[iChannel] == CaptioningMode608.PAINT_ON)
                {
                    s = new StringBuilder(HandleDoubleChars(s608SubtitleText_FieldPaintOn[iChannel], sChars[iChar]));
                }
                else
                {
                    s = new StringBuilder(HandleDoubleChars(s608SubtitleText_FieldPopOn[iChannel], sChars[iChar]));
                }

                if (s.Length > 0)
                {
                    this.AddText(s, ccType);
                }
            }
        }

        /// <summary>
        /// 0x12 and 26 (0x1A) select the Spanish/French table, and 0x13 and 0x1b select the
        /// Portuguese/German/Danish table. Any other command is ignored.
        /// </summary>
        private void HandleExtendedWesternEuropeanCharacterSet(int iCommand, int iChar, CC_TYPE ccType)
        {
            switch (iCommand)
            {
                case 0x12:
                case 26:
                    this.HandleSpanishFrenchMisc(iChar, ccType);
                    return;

                case 0x13:
                case 0x1b:
                    this.HandlePortugueseGermanDanish(iChar, ccType);
                    return;
            }
        }

        /// <summary>
        /// Switches the current channel of a 608 field to pop-on and handles the mode it is
        /// leaving. Paint-on ends its caption and starts a new property. Pop-on with no text
        /// restarts its timing at the current frame. Roll-up starts a new property and clears its
        /// begin time, so the next SetBeginTime stamps it.
        /// </summary>
        private void ResumeCaptionLoading(CC_TYPE ccType)
        {
            CaptioningMode608[] captionMode608;
            ASTSubtitleProperty[] astSubtitleProperty;

            int iChannel = this.GetCurrentChannel();

            if (ccType == CC_TYPE.NTSC_CC_FIELD1)
            {
                captionMode608 = this.m_captionMode608Field1;
                astSubtitleProperty = this.currentSubtitleProperty608_Field1;
            }
            else if (ccType == CC_TYPE.NTSC_CC_FIELD2)
            {
                captionMode608 = this.m_captionMode608Field2;
                astSubtitleProperty = this.currentSubtitleProperty608_Field2;
            }
            else
            {
                return;
            }

            if (captionMode608[iChannel] == CaptioningMode608.PAINT_ON)
            {
                this.EndCaption(ccType);
                // A new property replaces the ended one, so the DisplayFormat set below applies to
                // the new object.
                astSubtitleProperty[iChannel] = new ASTSubtitleProperty();
            }
            else if (captionMode608[iChannel] == CaptioningMode608.POP_ON)
            {
                if (string.IsNullOrEmpty(astSubtitleProperty[iChannel].Text))
                {
                    astSubtitleProperty[iChannel].BeginTime = this.ConvertFrameToTime(this.m_iCurrentFrame);
                    astSubtitleProperty[iChannel].EndTime = null;
                }
            }
            else if (captionMode608[iChannel] == CaptioningMode608.ROLL_UP)
            {
                this.New608SubtitleProperty(ccType, iChannel, true);
                astSubtitleProperty[iChannel].BeginTime = null;
            }
            //Sets Pop-On as the current caption mode.
            captionMode608[iChannel] = CaptioningMode608.POP_ON;
            //Sets captioning display format to pop-on mode.
            astSubtitleProperty[iChannel].DisplayFormat = ASTSubtitleProperty.CaptioningMode608.pop;

            // Only field 2 also calls EndXDS here.
            if (ccType == CC_TYPE.NTSC_CC_FIELD2)
            {
                this.EndXDS();
            }
        }

        /// <summary>
        /// Removes the last character of the current channel's paint-on text in paint-on mode, and
        /// of its pop-on text in any other mode, roll-up included. Null or empty text is left
        /// unchanged, and other ccType values do nothing.
        /// </summary>
        private void BackspaceText(CC_TYPE ccType)
        {
            if (ccType == CC_TYPE.NTSC_CC_FIELD1)
            {
                if (m_captionMode608Field1[this.GetCurrentChannel()] == CaptioningMode608.PAINT_ON)
                {
                    if ((m_s608SubtitleText_Field1PaintOn[this.GetCurrentChannel()] != null) && (m_s608SubtitleText_Field1PaintOn[this.GetCurrentChannel()].Length > 0))
                    {
                        m_s608SubtitleText_Field1PaintOn[this.GetCurrentChannel()] = m_s608SubtitleText_Field1PaintOn[this.GetCurrentChannel()].Remove(m_s608SubtitleText_Field1PaintOn[this.GetCurrentChannel()].Length - 1);
                    }
                }
                else if ((m_s608SubtitleText_Field1PopOn[this.GetCurrentChannel()] != null) && (m_s608SubtitleText_Field1PopOn[this.GetCurrentChannel()].Length > 0))
                {
                    m_s608SubtitleText_Field1PopOn[this.GetCurrentChannel()] = m_s608SubtitleText_Field1PopOn[this.GetCurrentChannel()].Remove(m_s608SubtitleText_Field1PopOn[this.GetCurrentChannel()].Length - 1);
                }
            }
            else if (ccType == CC_TYPE.NTSC_CC_FIELD2)
            {
                if (m_captionMode608Field2[this.GetCurrentChannel()] == CaptioningMode608.PAINT_ON)
                {
                    if ((m_s608SubtitleText_Field2PaintOn[this.GetCurrentChannel()] != null) && (m_s608SubtitleText_Field2PaintOn[this.GetCurrentChannel()].Length > 0))
                    {
                        m_s608SubtitleText_Field2PaintOn[this.GetCurrentChannel()] = m_s608SubtitleText_Field2PaintOn[this.GetCurrentChannel()].Remove(m_s608SubtitleText_Field2PaintOn[this.GetCurrentChannel()].Length - 1);
                    }
                }
                else if ((m_s608SubtitleText_Field2PopOn[this.GetCurrentChannel()] != null) && (m_s608SubtitleText_Field2PopOn[this.GetCurrentChannel()].Length > 0))
                {
                    m_s608SubtitleText_Field2PopOn[this.GetCurrentChannel()] = m_s608SubtitleText_Field2PopOn[this.GetCurrentChannel()].Remove(m_s608SubtitleText_Field2PopOn[this.GetCurrentChannel()].Length - 1);
                }
            }
        }
    }
}
