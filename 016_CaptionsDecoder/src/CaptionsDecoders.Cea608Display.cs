/*
 * Turns 608 caption control and mid-row codes into timed subtitle entries. State is kept
 * separately for field 1 and field 2, and within each field in per-channel arrays indexed by
 * GetCurrentChannel. Text builds up in a paint-on or a pop-on string buffer, chosen by the
 * channel's mode. EndCaptionCommand, New608SubtitleProperty and EndCaption move that text into the
 * pending ASTSubtitleProperty and then into the field's subtitle list, RollUp appends shifted
 * copies of recent entries, and EraseDisplayedMemory closes what is on screen at the current
 * frame's time. HandleCommandDisplay dispatches commands to these steps, while HandleMidRow and
 * CloseFormatting wrap text in colour, italic and underline tags.
 */
using System;
using System.Drawing;
using SubtitleConverter;

namespace Captions_Decoder
{
    public partial class CaptionsDecoders
    {
        /// <summary>
        /// Dispatches one display-control command by index; the inline notes pair index 0 with
        /// 0x20, 1 with 0x21 and 15 with 0x2f. Indexes without a case, such as 2, 8 or 10, do
        /// nothing. bSameCommandAsPreviousOne lets backspace and roll-up ignore an immediate repeat
        /// of the same command, so a doubled pair acts once.
        /// </summary>
        void HandleCommandDisplay(int iCommand, CC_TYPE ccType, bool bSameCommandAsPreviousOne)
        {
            switch (iCommand)
            {
                case 0:
                    ResumeCaptionLoading(ccType);//0x20
                    break;
                case 1:
                    if (true == bSameCommandAsPreviousOne)
                        break;
                    BackspaceText(ccType);//0x21
                    break;
                // Cases 5, 6 and 7 select roll-up with 2, 3 and 4 rows (the case number minus 3).
                // Pending text is committed first with the roll-up flag. EndCaptionCommand then
                // flips the buffers under the old mode. SetRollUpMode switches to ROLL last, so
                // the flip still follows the previous mode's rules.
                case 5:
                    New608SubtitleProperty(ccType, GetCurrentChannel(), true);
                    EndCaptionCommand(ccType);
                    SetRollUpMode(2, GetCurrentChannel(), ccType);
                    break;
                case 6:
                    New608SubtitleProperty(ccType, GetCurrentChannel(), true);
                    EndCaptionCommand(ccType);
                    SetRollUpMode(3, GetCurrentChannel(), ccType);
                    break;
                case 7:
                    New608SubtitleProperty(ccType, GetCurrentChannel(), true);
                    EndCaptionCommand(ccType);
                    SetRollUpMode(4, GetCurrentChannel(), ccType);
                    break;
                // Switches the channel to paint-on. The pending property's begin time is stamped
                // with the current frame only when none is set (null or "-1"), so repeated
                // paint-on commands keep the first start; EndTime is cleared only together with
                // that stamp. A ccType other than the two NTSC fields changes nothing.
                case 9:
                    if (ccType == CC_TYPE.NTSC_CC_FIELD1)
                    {
                        m_captionMode608Field1[GetCurrentChannel()] = CaptioningMode608.PAINT_ON;
                        if (currentSubtitleProperty608_Field1[GetCurrentChannel()].BeginTime == null || currentSubtitleProperty608_Field1[GetCurrentChannel()].BeginTime == "-1")
                        {
                            currentSubtitleProperty608_Field1[GetCurrentChannel()].BeginTime = ConvertFrameToTime(m_iCurrentFrame);
                            currentSubtitleProperty608_Field1[GetCurrentChannel()].EndTime = null;
                        }
                        currentSubtitleProperty608_Field1[GetCurrentChannel()].DisplayFormat = ASTSubtitleProperty.CaptioningMode608.PAINT_ON;
                    }
                    else
                    {
                        // Field 2 records the paint-on mode in its per-channel mode array, as
                        // field 1 does.
                        if (ccType == CC_TYPE.NTSC_CC_FIELD2)
                        {
                            m_captionMode608Field2[GetCurrentChannel()] = CaptioningMode608.PAINT_ON;
                            if (currentSubtitleProperty608_Field2[GetCurrentChannel()].BeginTime == null || currentSubtitleProperty608_Field2[GetCurrentChannel()].BeginTime == "-1")
                            {
                                currentSubtitleProperty608_Field2[GetCurrentChannel()].BeginTime = ConvertFrameToTime(m_iCurrentFrame);
                                currentSubtitleProperty608_Field2[GetCurrentChannel()].EndTime = null;
                            }
                            currentSubtitleProperty608_Field2[GetCurrentChannel()].DisplayFormat = ASTSubtitleProperty.CaptioningMode608.PAINT_ON;
                        }
                    }
                    break;
                // Erasing displayed text only acts once captions have resumed. CancelRollUp runs
                // first, so its last-row flag is already set when EraseDisplayedMemory closes the
                // timings.
                case 12:
                    if (CaptionsResumed(ccType))
                    {
                        CancelRollUp(ccType);
                        EraseDisplayedMemory(ccType, GetCurrentChannel(), m_iCurrentFrame);
                    }
                    break;
                // Roll-up runs once per distinct command; an immediate duplicate is ignored.
                case 13:
                    if (!bSameCommandAsPreviousOne)
                        RollUp(ccType, GetCurrentChannel());
                    break;
                // With m_bShowHiddenCaptions false, the off-screen memory is erased using the
                // current channel's subtitle list and committed text count. When hidden captions
                // are shown, this command performs the end-of-caption flip instead.
                case 14:
                    if (m_bShowHiddenCaptions == false)
                    {
                        if (ccType == CC_TYPE.NTSC_CC_FIELD1)
                            EraseNonDisplayedMemory(astSubtitle608_Field1[GetCurrentChannel()], m_iNum608Text_Field1[GetCurrentChannel()]);
                        else
                        {
                            if (ccType == CC_TYPE.NTSC_CC_FIELD2)
                                EraseNonDisplayedMemory(astSubtitle608_Field2[GetCurrentChannel()], m_iNum608Text_Field2[GetCurrentChannel()]);
                        }
                    }
                    else
                        EndCaptionCommand(ccType);
                    break;
                // Formatting tags are closed before the flip, so the closing italic and underline
                // tags land in the same buffer as the text they wrap.
                case 15:
                    CloseFormatting(ccType);
                    EndCaptionCommand(ccType);//0x2f
                    break;
            }
        }

        /// <summary>
        /// Closes the on-screen caption for one field and channel at iFrameNumber's time. Pending
        /// roll-up or paint-on text is committed if the list is still empty. Roll-up entries queued
        /// for display get their end time, and the pending property is ended when some completed
        /// text exists. Finally, the field's rolled-up row counter goes back to -1.
        /// </summary>
        void EraseDisplayedMemory(CC_TYPE ccType, int iChannel, int iFrameNumber)
        {
            CaptioningMode608[] captionMode608;
            string[] sPaintOn, sPopOn;
            ASTSubtitleProperty[] subtitleProperties;
            ASTSubtitle[] subtitles;
            System.Collections.Generic.List<ASTSubtitleProperty>[] subtitlesToShow;
            int[] piNum608Text;
            int iInstanceField;
            // Field 1 and field 2 each have their own arrays; any other ccType returns before
            // SetErased, leaving all state untouched.
            if (ccType == CC_TYPE.NTSC_CC_FIELD1)
            {
                captionMode608 = m_captionMode608Field1;
                subtitlesToShow = subtitlesToShow1;
                subtitleProperties = currentSubtitleProperty608_Field1;
                subtitles = astSubtitle608_Field1;
                sPaintOn = m_s608SubtitleText_Field1PaintOn;
                sPopOn = m_s608SubtitleText_Field1PopOn;
                piNum608Text = m_iNum608Text_Field1;
                iInstanceField = 1;
            }
            else if (ccType == CC_TYPE.NTSC_CC_FIELD2)
            {
                captionMode608 = m_captionMode608Field2;
                subtitlesToShow = subtitlesToShow2;
                subtitleProperties = currentSubtitleProperty608_Field2;
                subtitles = astSubtitle608_Field2;
                sPaintOn = m_s608SubtitleText_Field2PaintOn;
                sPopOn = m_s608SubtitleText_Field2PopOn;
                piNum608Text = m_iNum608Text_Field2;
                iInstanceField = 2;
            }
            else
                return;
            SetErased(true, ccType, iChannel);
            // The pop-on buffer is taken as the last completed text. When it is null, the text of
            // the last committed entry is used instead, so the matching below can still find the
            // row that was on screen.
            string sLastCompletedText = sPopOn[iChannel];
            // Counted before the commit below, so an entry added here is never used as the
            // fallback text.
            int iNumProperties = subtitles[iChannel].properties.Count;
            if (iNumProperties == 0)
            {
                // With nothing committed yet, roll-up text, or non-empty paint-on text, is pushed
                // as the only entry; in ROLL mode this happens even when the paint-on buffer is
                // null. Add stores the same object, so setting EndTime afterwards changes the
                // listed entry. That end time also makes the later end-time check skip this
                // property.
                if (captionMode608[iChannel] == CaptioningMode608.ROLL || (captionMode608[iChannel] == CaptioningMode608.PAINT_ON && !String.IsNullOrEmpty(sPaintOn[iChannel])))
                {
                    subtitleProperties[iChannel].Text = sPaintOn[iChannel];
                    subtitles[iChannel].properties.Add(subtitleProperties[iChannel]);
                    subtitleProperties[iChannel].EndTime = ConvertFrameToTime(iFrameNumber);
                }
            }
            if (sLastCompletedText == null && iNumProperties > 0)
                sLastCompletedText = subtitles[iChannel].properties[iNumProperties - 1].Text;
            // Outside pre-processing, every roll-up entry queued for display ends at this frame,
            // and any whose text equals the last completed text is marked complete. Entries that
            // are not roll-up keep their times.
            if (m_bPreProcess == false)
            {
                foreach (ASTSubtitleProperty ast in subtitlesToShow[iChannel])
                {
                    if (ast.Rollup)
                    {
                        ast.EndTime = ConvertFrameToTime(iFrameNumber);
                        if (ast.Text == sLastCompletedText)
                            ast.InComplete = false;
                    }
                }
            }
            // The pending property is ended here only in roll or paint-on mode, only if it has no
            // end time yet, and only when completed text was found. It is then flagged as the last
            // roll-up row, so once committed, a later RollUp stops its walk when it reaches it.
            if (captionMode608[iChannel] == CaptioningMode608.ROLL || captionMode608[iChannel] == CaptioningMode608.PAINT_ON)
            {
                if (subtitleProperties[iChannel].EndTime == null || subtitleProperties[iChannel].EndTime == "-1")
                {
                    if (sLastCompletedText != null)
                    {
                        subtitleProperties[iChannel].EndTime = ConvertFrameToTime(iFrameNumber);
                        subtitleProperties[iChannel].LastRollUpInWindow = true;
                    }
                }
            }
            // SetEndTime receives the field number (1 or 2) and the channel's committed text
            // count.
            SetEndTime(iInstanceField, iChannel, piNum608Text[iChannel]);
            // -1 means no rows have rolled since the erase. Each RollUp that finds an empty pop-on
            // buffer adds one, so the first such RollUp brings the counter back to 0.
            if (ccType == CC_TYPE.NTSC_CC_FIELD1)
                m_iNumRowsRolledUp1 = -1;
            else
                m_iNumRowsRolledUp2 = -1;
        }

        /// <summary>
        /// Records roll-up for one field. The row count is kept per field and shared by both
        /// channels, while the mode and the pending property's display format are set for iChannel
        /// only. Any ccType other than field 1 is treated as field 2 here.
        /// </summary>
        void SetRollUpMode(int iNumRows, int iChannel,CC_TYPE ccType)
        {
            if (ccType == CC_TYPE.NTSC_CC_FIELD1)
            {
                m_iRollUpRows1 = iNumRows;
                m_captionMode608Field1[iChannel] = CaptioningMode608.ROLL;
                currentSubtitleProperty608_Field1[iChannel].DisplayFormat = ASTSubtitleProperty.CaptioningMode608.ROLL;
            }
            else
            {
                m_iRollUpRows2 = iNumRows;
                m_captionMode608Field2[iChannel] = CaptioningMode608.ROLL;
                currentSubtitleProperty608_Field2[iChannel].DisplayFormat = ASTSubtitleProperty.CaptioningMode608.ROLL;
            }
        }

        /// <summary>
        /// Moves the newest roll-up rows of one field and channel up by one row, by appending
        /// shifted copies to the subtitle list. A channel in another mode is first forced into roll
        /// mode with two rows. The work happens only while the pop-on buffer is empty, and each
        /// such call is counted in the field's rolled-up row counter.
        /// </summary>
        void RollUp(CC_TYPE ccType, int iChannel)
        {
            CaptioningMode608[] captionMode608;
            string[] sPopOn;
            ASTSubtitleProperty[] subtitleProperties;
            ASTSubtitle[] subtitles;
            System.Collections.Generic.List<ASTSubtitleProperty>[] subtitlesToShow;
            int[] piNum608Text;
            // Outside pre-processing the walk always uses two rows, which examines only the newest
            // entry. During pre-processing, the row count stored by SetRollUpMode is used instead.
            int iNumRowsToRoll = 2;
            if (ccType == CC_TYPE.NTSC_CC_FIELD1)
            {
                captionMode608 = m_captionMode608Field1;
                subtitlesToShow = subtitlesToShow1;
                subtitleProperties = currentSubtitleProperty608_Field1;
                subtitles = astSubtitle608_Field1;
                sPopOn = m_s608SubtitleText_Field1PopOn;
                piNum608Text = m_iNum608Text_Field1;
                if (m_bPreProcess)
                    iNumRowsToRoll = m_iRollUpRows1;
            }
            else if (ccType == CC_TYPE.NTSC_CC_FIELD2)
            {
                captionMode608 = m_captionMode608Field2;
                subtitlesToShow = subtitlesToShow2;
                subtitleProperties = currentSubtitleProperty608_Field2;
                subtitles = astSubtitle608_Field2;
                sPopOn = m_s608SubtitleText_Field2PopOn;
                piNum608Text = m_iNum608Text_Field2;
                if (m_bPreProcess)
                    iNumRowsToRoll = m_iRollUpRows2;
            }
            else
                return;
            if (captionMode608[iChannel] != CaptioningMode608.ROLL)
                SetRollUpMode(2, iChannel, ccType);
            if (captionMode608[iChannel] == CaptioningMode608.ROLL)
            {
                if (String.IsNullOrEmpty(sPopOn[iChannel]))
                {
                    int iNumProperties = subtitles[iChannel].properties.Count;
                    if (iNumProperties > 0)
                    {
                        bool bExit = true;
                        //Rolled up item
                        System.Collections.Generic.List<ASTSubtitleProperty> newPropList = new System.Collections.Generic.List<ASTSubtitleProperty>();
                        string sBeginTime = null;
                        // Rows 1 to iNumRowsToRoll - 1 are examined, newest entry first. Example:
                        // with 5 entries and 3 rows, row 1 reads index 4 and row 2 reads index 3.
                        // The walk stops as soon as bExit turns false.
                        for (int iRolledUpRow = 1; iRolledUpRow < iNumRowsToRoll && bExit == true; iRolledUpRow++)
                        {
                            // Guards against reading before index 0 when there are fewer entries
                            // than rows to roll.
                            if ((iNumProperties - iRolledUpRow) > -1)
                            {
                                // A copy is edited, so the committed entry keeps its original
                                // position and times.
                                ASTSubtitleProperty astSubRolledUp = new ASTSubtitleProperty(subtitles[iChannel].properties[iNumProperties - iRolledUpRow]);
                                // The first examined entry's begin time becomes the reference;
                                // later rows must share it to be moved.
                                if (sBeginTime == null)
                                    sBeginTime = astSubRolledUp.BeginTime;
                                // If the newest entry is not a roll-up row, nothing is moved and
                                // the pending property's end time is cleared, leaving it open.
                                if (iRolledUpRow == 1 && astSubRolledUp.Rollup == false)
                                {
                                    subtitleProperties[iChannel].EndTime = null;
                                    bExit = false;
                                }
                                else
                                {
                                    // A row flagged as the last in its window ends the walk, so
                                    // neither it nor any older row is moved.
                                    if (astSubRolledUp.LastRollUpInWindow == true)
                                        bExit = false;
                                    else
                                    {
                                        // A begin time that differs from the newest entry's ends
                                        // the walk; for row 1 the two always match.
                                        if (astSubRolledUp.BeginTime != sBeginTime)
                                            bExit = false;
                                        else
                                        {
                                            // Only roll-up rows that do not already share the
                                            // pending property's begin time are moved. Rows
                                            // failing this test are skipped without stopping the
                                            // walk. Each moved copy takes the pending begin time
                                            // and "-1" as its end time.
                                            if ((astSubRolledUp.Rollup == true && astSubRolledUp.LastRollUpInWindow == false) && astSubRolledUp.BeginTime != subtitleProperties[iChannel].BeginTime)
                                            {
                                                astSubRolledUp.BeginTime = subtitleProperties[iChannel].BeginTime;
                                                astSubRolledUp.EndTime = "-1";
                                                // A row already at Y 0 cannot move up, so its copy
                                                // is dropped. YExtent is lowered only while it is
                                                // positive. Example: Y 14 with YExtent 1 becomes Y
                                                // 13 with YExtent 0.
                                                if (astSubRolledUp.Y > 0)
                                                {
                                                    astSubRolledUp.Y--;
                                                    if (astSubRolledUp.YExtent > 0)
                                                        astSubRolledUp.YExtent--;
                                                    astSubRolledUp.RolledUp = true;
                                                    // The walk visits newest first, so inserting at the
                                                    // front keeps newPropList oldest first. AddRange
                                                    // then appends the copies in that order.
                                                    newPropList.Insert(0, astSubRolledUp);
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        if (newPropList.Count > 0)
                            subtitles[iChannel].properties.AddRange(newPropList);
                    }
                    // The counter grows even when the list had no entries to roll.
                    if (ccType == CC_TYPE.NTSC_CC_FIELD1)
                        m_iNumRowsRolledUp1++;
                    else
                        m_iNumRowsRolledUp2++;
                }
            }
        }

        /// <summary>
        /// Performs the flip from a mode other than paint-on, using the field's arrays. The channel
        /// switches to paint-on, the two buffers swap, the pending property is stamped with the
        /// current frame's time, and EndCaption runs. Trailing list entries that begin at that same
        /// time with no end time then get "-1", an ID if they lack one, and, outside
        /// pre-processing, a place in subtitlesToShow.
        /// </summary>
        private void EndCaptionCommand(CC_TYPE ccType, 
            CaptioningMode608[] captionMode608, int iCurrentChannel, 
            string[] sPaintOn, string[] sPopOn, 
            ASTSubtitleProperty[] subtitleProperties, 
            ASTSubtitle[] subtitles,System.Collections.Generic.List<ASTSubtitleProperty>[] subtitlesToShow)
        {
                // The mode must read paint-on before EndCaption runs, so only its paint-on branch
                // can act. After the swap, that buffer holds the former pop-on text.
                captionMode608[iCurrentChannel] = CaptioningMode608.PAINT_ON;
                string sTempText = sPaintOn[iCurrentChannel];
                sPaintOn[iCurrentChannel] = sPopOn[iCurrentChannel];
                sPopOn[iCurrentChannel] = sTempText;
                // The stamp and the loop's match use this one string, so entries stamped in this
                // frame compare equal.
                string sBeginTime = ConvertFrameToTime(m_iCurrentFrame);
                subtitleProperties[iCurrentChannel].BeginTime = sBeginTime;
                EndCaption(ccType);
                int iIndex = subtitles[iCurrentChannel].properties.Count - 1;
                bool bExit = true;
                // Walks backward from the newest entry. It stops at the first entry that has no
                // begin time, begins at another time, or already has an end time.
                while (iIndex > -1 && bExit == true)
                {
                    ASTSubtitleProperty subProp = subtitles[iCurrentChannel].properties[iIndex];
                    if (subProp.BeginTime != null && subProp.BeginTime == sBeginTime && subProp.EndTime == null)
                    {
                        subProp.EndTime = "-1";
                        // Entries that already have an ID keep it and are not queued again. New
                        // ones take the next i608SubtitleID, so IDs are handed out from the newest
                        // entry backward.
                        if (subProp.ID == null)
                        {
                            subProp.ID = i608SubtitleID;
                            i608SubtitleID++;
                            subProp.InComplete = false;
                            if (m_bPreProcess == false)
                                subtitlesToShow[iCurrentChannel].Add(subProp);
                        }
                    }
                    else
                        bExit = false;
                    iIndex--;
                }
        }

        /// <summary>
        /// Flags element 0 of the field's pending-property array as the last roll-up row,
        /// independent of GetCurrentChannel. Other ccTypes change nothing.
        /// </summary>
        void CancelRollUp(CC_TYPE ccType)
        {
            if (ccType == CC_TYPE.NTSC_CC_FIELD1)
                currentSubtitleProperty608_Field1[0].LastRollUpInWindow = true;
            else
            {
                if (ccType == CC_TYPE.NTSC_CC_FIELD2)
                    currentSubtitleProperty608_Field2[0].LastRollUpInWindow = true;
            }
        }


        /// <summary>
        /// Toggles the current channel of one field between the paint-on and pop-on buffers. From
        /// paint-on, EndCaption runs while the mode still reads paint-on; then the mode becomes
        /// pop-on and the buffers swap. From any other mode, ROLL included, the overload takes over
        /// and leaves the mode at paint-on. Example: two calls starting in POP_ON go to PAINT_ON,
        /// then back to POP_ON.
        /// </summary>
        void EndCaptionCommand(CC_TYPE ccType)
        {
            if (ccType == CC_TYPE.NTSC_CC_FIELD1)
            {
                if (m_captionMode608Field1[GetCurrentChannel()] == CaptioningMode608.PAINT_ON)
                {
                    EndCaption(ccType);
                    m_captionMode608Field1[GetCurrentChannel()] = CaptioningMode608.POP_ON;
                    string sTempText = m_s608SubtitleText_Field1PaintOn[GetCurrentChannel()];
                    m_s608SubtitleText_Field1PaintOn[GetCurrentChannel()] = m_s608SubtitleText_Field1PopOn[GetCurrentChannel()];
                    // After EndCaption the paint-on buffer is always null, so this swap moves the
                    // pop-on text into paint-on and leaves pop-on null.
                    m_s608SubtitleText_Field1PopOn[GetCurrentChannel()] = sTempText;
                }
                else
                {
                    EndCaptionCommand(ccType, m_captionMode608Field1, GetCurrentChannel(),m_s608SubtitleText_Field1PaintOn,m_s608SubtitleText_Field1PopOn,currentSubtitleProperty608_Field1,astSubtitle608_Field1,subtitlesToShow1);
                }
            }
            else
            {
                if (ccType == CC_TYPE.NTSC_CC_FIELD2)
                {
                    if (m_captionMode608Field2[GetCurrentChannel()] == CaptioningMode608.PAINT_ON)
                    {
                        EndCaption(ccType);
                        m_captionMode608Field2[GetCurrentChannel()] = CaptioningMode608.POP_ON;
                        string sTempText = m_s608SubtitleText_Field2PaintOn[GetCurrentChannel()];
                        m_s608SubtitleText_Field2PaintOn[GetCurrentChannel()] = m_s608SubtitleText_Field2PopOn[GetCurrentChannel()];
                        m_s608SubtitleText_Field2PopOn[GetCurrentChannel()] = sTempText;
                    }
                    else
                    {
                        EndCaptionCommand(ccType, m_captionMode608Field2, GetCurrentChannel(), m_s608SubtitleText_Field2PaintOn, m_s608SubtitleText_Field2PopOn, currentSubtitleProperty608_Field2, astSubtitle608_Field2, subtitlesToShow2);
                    }
                }
            }
        }

        /// <summary>
        /// Commits buffered text of the current channel into the field's pending property and
        /// starts a fresh property. While bNew608PropertyCreated is false, it only clears the
        /// paint-on and pop-on buffers of both fields for this channel. Paint-on text is committed
        /// without an end time. Pop-on text, taken only in POP_ON mode, also ends at the current
        /// frame.
        /// </summary>
        void EndCaption(CC_TYPE ccType)
        {
            int iChannel = GetCurrentChannel();
            if(bNew608PropertyCreated==false)
            {
                m_s608SubtitleText_Field1PaintOn[iChannel] = null;
                m_s608SubtitleText_Field1PopOn[iChannel] = null;
                m_s608SubtitleText_Field2PaintOn[iChannel] = null;
                m_s608SubtitleText_Field2PopOn[iChannel] = null;
                return;
            }
            CaptioningMode608[] captionMode608;
            string[] sPopOn, sPaintOn;
            ASTSubtitleProperty[] subtitleProperties;
            int[] piNum608Text;
            int iInstance = 1;
            if (ccType == CC_TYPE.NTSC_CC_FIELD1)
            {
                captionMode608 = m_captionMode608Field1;
                sPopOn = m_s608SubtitleText_Field1PopOn;
                sPaintOn = m_s608SubtitleText_Field1PaintOn;
                subtitleProperties = currentSubtitleProperty608_Field1;
                piNum608Text = m_iNum608Text_Field1;
                iInstance = 1;
            }
            else
            {
                if (ccType == CC_TYPE.NTSC_CC_FIELD2)
                {
                    captionMode608 = m_captionMode608Field2;
                    sPopOn = m_s608SubtitleText_Field2PopOn;
                    sPaintOn = m_s608SubtitleText_Field2PaintOn;
                    subtitleProperties = currentSubtitleProperty608_Field2;
                    piNum608Text = m_iNum608Text_Field2;
                    iInstance = 2;
                }
                else
                    return;
            }
            // A non-null paint-on buffer is always consumed. Its text reaches the property only
            // when X is above -1, but the property is replaced and the buffer nulled either way,
            // so text with X at -1 is dropped.
            if(sPaintOn[iChannel]!=null)
            {
                if (subtitleProperties[iChannel].X > -1)
                {
                    subtitleProperties[iChannel].Text = sPaintOn[iChannel];
                    SetBeginTime(iInstance, iChannel);
                    piNum608Text[iChannel]++;
                }
                subtitleProperties[iChannel] = new ASTSubtitleProperty();
                sPaintOn[iChannel] = null;
            }
            // This branch tests the mode, not the buffer. In POP_ON mode, a null buffer still
            // yields an entry with null text when X is above -1; piNum608Text counts each such
            // commit.
            if (captionMode608[iChannel] == CaptioningMode608.POP_ON)
            {
                if (subtitleProperties[iChannel].X > -1)
                {
                    subtitleProperties[iChannel].Text = sPopOn[iChannel];
                    SetBeginTime(iInstance, iChannel);
                    subtitleProperties[iChannel].EndTime = ConvertFrameToTime(m_iCurrentFrame);
                    piNum608Text[iChannel]++;
                }
                subtitleProperties[iChannel] = new ASTSubtitleProperty();
                sPopOn[iChannel] = null;
            }
        }

        /// <summary>
        /// Decides whether a property can take its begin time from the end of the last committed
        /// entry. Outside real-time decoding, it returns true only when the property has no begin
        /// time, the list is non-empty, and the last entry's end time is set and not "-1"; that end
        /// time then becomes the property's begin time. Example: a last entry ending at T and a
        /// property without a begin time give true and begin time T. A property that already has a
        /// begin time, or an empty list, gives false.
        /// </summary>
        bool CheckSubtitlePropertyIsValid(ASTSubtitleProperty property, ASTSubtitle subtitle)
        {
            // Real-time decoding accepts every property unchanged.
            if (true == m_bRealTimeDecoding)
                return true;
            bool bIsValid = true;
            string sEndTime = null;
            if (property.BeginTime == null && subtitle.properties.Count > 0)
            {
                sEndTime = subtitle.properties[subtitle.properties.Count - 1].EndTime;
                if (sEndTime == null || sEndTime == "-1")
                    bIsValid = false;
            }
            if (bIsValid == true)
            {
                if (property.BeginTime == null && sEndTime != null)
                    property.BeginTime = sEndTime;
                else
                    bIsValid = false;
            }
            return bIsValid;
        }

        /// <summary>
        /// Commits the channel's pending text as a list entry and starts a new pending property
        /// that inherits the old one's begin time and display format. Paint-on text takes priority;
        /// pop-on text is used only when the paint-on buffer is null, so at most one buffer is
        /// committed per call. With neither buffer set, the pending property stays as it is, but
        /// formatting state is still reset.
        /// </summary>
        void New608SubtitleProperty(CC_TYPE ccType, int iChannel, bool bIsRollUp = false)
        {
            CaptioningMode608[] captionMode608;
            string[] sPopOn, sPaintOn;
            ASTSubtitleProperty[] subtitleProperties;
            ASTSubtitle[] subtitles;
            System.Collections.Generic.List<ASTSubtitleProperty>[] subtitlesToShow;
            int[] piNum608Text;
            if (ccType == CC_TYPE.NTSC_CC_FIELD1)
            {
                captionMode608 = m_captionMode608Field1;
                subtitlesToShow = subtitlesToShow1;
                sPopOn = m_s608SubtitleText_Field1PopOn;
                sPaintOn = m_s608SubtitleText_Field1PaintOn;
                subtitleProperties = currentSubtitleProperty608_Field1;
                subtitles = astSubtitle608_Field1;
                piNum608Text = m_iNum608Text_Field1;
            }
            else
            {
                if (ccType == CC_TYPE.NTSC_CC_FIELD2)
                {
                    captionMode608 = m_captionMode608Field2;
                    subtitlesToShow = subtitlesToShow2;
                    sPopOn = m_s608SubtitleText_Field2PopOn;
                    sPaintOn = m_s608SubtitleText_Field2PaintOn;
                    subtitleProperties = currentSubtitleProperty608_Field2;
                    subtitles = astSubtitle608_Field2;
                    piNum608Text = m_iNum608Text_Field2;
                }
                else
                    return;
            }

            // Create a context for formatting and comparison purposes
            bNew608PropertyCreated = true;
            // The reset covers both fields and both channels, not just ccType. The colour also
            // returns to white, so the next non-white colour code opens a fresh <fg> tag without
            // closing one first.
            m_iNumUnderlineChangesField1 = new int[2] { 0,0};
            m_iNumUnderlineChangesField2 = new int[2] { 0, 0 };
            m_iNumItalicChangesField1 = new int[2] { 0, 0 };
            m_iNumItalicChangesField2 = new int[2] { 0, 0 };
            m_iNumColourChanges = 0;
            m_foreColour = Color.White;


            // Paint-on text is committed as it is, without setting an end time and without the
            // out-of-bounds highlighting applied to pop-on text.
            if (sPaintOn[iChannel] != null)
            {
                subtitleProperties[iChannel].Text = sPaintOn[iChannel];
                subtitles[iChannel].properties.Add(subtitleProperties[iChannel]);
                sPaintOn[iChannel] = null;
                // The next pending property copies the old one but drops its text and last-row
                // flag; begin time and display format are copied over explicitly.
                ASTSubtitleProperty nextProp = new ASTSubtitleProperty(subtitleProperties[iChannel]);
                nextProp.LastRollUpInWindow = false;
                nextProp.Text = null;
                nextProp.BeginTime = subtitleProperties[iChannel].BeginTime;
                nextProp.DisplayFormat = subtitleProperties[iChannel].DisplayFormat;
                subtitleProperties[iChannel] = nextProp;
            }
            else
            {
                if (sPopOn[iChannel] != null)
                {
                    subtitleProperties[iChannel].Text = sPopOn[iChannel];
                    // In roll mode, an entry with no end time is closed at the current frame as it
                    // is committed; in other modes its end time is left as it was.
                    if (subtitleProperties[iChannel].EndTime == null && captionMode608[iChannel] == CaptioningMode608.ROLL)
                        subtitleProperties[iChannel].EndTime = ConvertFrameToTime(m_iCurrentFrame);
                    HighlightTextOutOfBounds(subtitleProperties[iChannel]);
                    subtitles[iChannel].properties.Add(subtitleProperties[iChannel]);
                    sPopOn[iChannel] = null;
                    ASTSubtitleProperty nextProp = new ASTSubtitleProperty(subtitleProperties[iChannel]);
                    // Only this branch sets Rollup from bIsRollUp, which HandleCommandDisplay
                    // passes as true for the roll-up commands.
                    nextProp.Rollup = bIsRollUp;
                    nextProp.Text = null;
                    nextProp.LastRollUpInWindow = false;
                    nextProp.BeginTime = subtitleProperties[iChannel].BeginTime;
                    nextProp.DisplayFormat = subtitleProperties[iChannel].DisplayFormat;
                    subtitleProperties[iChannel] = nextProp;
                }
            }

        }

        /// <summary>
        /// Applies a mid-row code to the active buffer as colour, italic and underline tags, plus a
        /// possible space. It acts only for field 1 or 2, only after captions have resumed, and
        /// only for byte1 0x11 or 0x19, which differ just in bit 3. Bit 3 must also equal the
        /// m_b608Channel2 value held before this call; that field is updated either way.
        /// </summary>
        void HandleMidRow(byte byte1, byte byte2, CC_TYPE ccType)
        {
            int[] piNumUnderlineChanges, piNumItalicChanges;
            int iChannel = GetCurrentChannel();
            if (ccType == CC_TYPE.NTSC_CC_FIELD1)
            {
                piNumUnderlineChanges = m_iNumUnderlineChangesField1;
                piNumItalicChanges = m_iNumItalicChangesField1;
            }
            else
            {
                if (ccType == CC_TYPE.NTSC_CC_FIELD2)
                {
                    piNumUnderlineChanges = m_iNumUnderlineChangesField2;
                    piNumItalicChanges = m_iNumItalicChangesField2;
                }
                else
                    return;
            }
            bool b608Channel2Previous = m_b608Channel2;
            m_b608Channel2 = Helper.IsBitSet(byte1, 3);
            if (CaptionsResumed(ccType) && m_b608Channel2 == b608Channel2Previous)
            {
                // Checked before any tag is appended, so the test sees the text as it stood when
                // the code arrived.
                bool bDoubleTabRecorded = PreviousCharCausesDoubleTab(ccType);
                if (byte1 == 0x11 || byte1 == 0x19)
                {
                    // byte2 must lie from m_i608MaxCols up to 0x2F inclusive; otherwise the code
                    // is ignored.
                    if ((byte2 >= m_i608MaxCols) && (byte2 <= 0x2F))
                    {
                        // Bits 3, 2 and 1 of byte2 form a value from 0 to 7. Example: an in-range
                        // byte2 of 0x24 sets only bit 2, giving 2, so Blue is written as
                        // <fg(0,0,255)>. A byte2 of 0x2E sets all three bits, giving 7, the italic
                        // case.
                        int colour = 0;
                        if (Helper.IsBitSet(byte2, 3))
                            colour |= 0x04;
                        if (Helper.IsBitSet(byte2, 2))
                            colour |= 0x02;
                        if (Helper.IsBitSet(byte2, 1))
                            colour |= 0x01;
                        Color newForeColour = Color.White;
                        bool bItalicBitSet = false;
                        switch (colour)
                        {
                            case 0:
                                newForeColour = Color.White;
                                break;
                            case 1:
                                newForeColour = Color.Green;
                                break;
                            case 2:
                                newForeColour = Color.Blue;
                                break;
                            case 3:
                                newForeColour = Color.Cyan;
                                break;
                            case 4:
                                newForeColour = Color.Red;
                                break;
                            case 5:
                                newForeColour = Color.Yellow;
                                break;
                            case 6:
                                newForeColour = Color.Magenta;
                                break;
                            case 7:
                                // The italic value leaves newForeColour at white, so an italic
                                // code also resets a non-white colour to white.
                                bItalicBitSet = true;
                                break;
                        }
                        // A colour tag is written only when the colour changes, and every tag
                        // after the first closes the previous one with </fg>. The count is reset
                        // only by New608SubtitleProperty.
                        if (newForeColour != m_foreColour)
                        {
                            m_foreColour = newForeColour;
                            if (m_iNumColourChanges > 0)
                                AppendSubtitleText(ccType, "</fg>");
                            m_iNumColourChanges++;
                            string sAppendString = "<fg(" + m_foreColour.R.ToString() + "," + m_foreColour.G.ToString() + "," + m_foreColour.B.ToString() + ")>";
                            AppendSubtitleText(ccType, sAppendString);
                        }
                        // Italic is counted, not toggled. Each italic code adds one and opens <i>
                        // only from zero; each other code removes one and closes the tag at zero.
                        // Example: italic, italic, then plain leaves the count at 1 with <i> still
                        // open.
                        if (bItalicBitSet)
                        {
                            if (piNumItalicChanges[iChannel] == 0)
                                AppendSubtitleText(ccType, "<i>");
                            piNumItalicChanges[iChannel]++;
                        }
                        else if (piNumItalicChanges[iChannel] > 0)
                        {
                            piNumItalicChanges[iChannel]--;
                            if (piNumItalicChanges[iChannel] == 0)
                                AppendSubtitleText(ccType, "</i>");
                        }
                        // Bit 0 of byte2 drives underline with the same counting scheme.
                        if (Helper.IsBitSet(byte2, 0))
                        {
                            if (piNumUnderlineChanges[iChannel] == 0)
                                AppendSubtitleText(ccType, "<ul>");
                            piNumUnderlineChanges[iChannel]++;
                        }
                        else if (piNumUnderlineChanges[iChannel] > 0)
                        {
                            piNumUnderlineChanges[iChannel]--;
                            if (piNumUnderlineChanges[iChannel] == 0)
                                AppendSubtitleText(ccType, "</ul>");
                        }
                        // Bit 0 of byte1 is set for both accepted byte1 values. A space is
                        // appended unless this exact byte pair equals the field's prevByte1 and
                        // prevByte2 values. It is also skipped when the text already ends in one
                        // space after a non-space.
                        byte byte1Previous = (ccType == CC_TYPE.NTSC_CC_FIELD1) ? prevByte1Field1 : prevByte1Field2;
                        byte byte2Previous = (ccType == CC_TYPE.NTSC_CC_FIELD1) ? prevByte2Field1 : prevByte2Field2;
                        if (Helper.IsBitSet(byte1, 0))
                        {
                            if ((byte1Previous != byte1) || (byte2Previous != byte2))
                            {
                                if (bDoubleTabRecorded == false)
                                    AppendSubtitleText(ccType, " ");
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports whether the active buffer of the current channel ends with exactly one space
        /// after a non-space character; paint-on is the active buffer in PAINT_ON mode, pop-on
        /// otherwise. Example: "ab " gives true, while "ab  ", " " and null give false. Any ccType
        /// other than field 2 uses field 1's buffers.
        /// </summary>
        bool PreviousCharCausesDoubleTab(CC_TYPE ccType)
        {
            string[] sPaintOn = m_s608SubtitleText_Field1PaintOn;
            string[] sPopOn = m_s608SubtitleText_Field1PopOn;
            CaptioningMode608[] captionMode608 = m_captionMode608Field1;
            if (ccType == CC_TYPE.NTSC_CC_FIELD2)
            {
                sPaintOn = m_s608SubtitleText_Field2PaintOn;
                sPopOn = m_s608SubtitleText_Field2PopOn;
                captionMode608 = m_captionMode608Field2;
            }
            string sPrev = null;
            if (captionMode608[GetCurrentChannel()] == CaptioningMode608.PAINT_ON)
                sPrev = sPaintOn[GetCurrentChannel()];
            else
                sPrev = sPopOn[GetCurrentChannel()];
            // double-tab will cause a space character that is not on a cell boundary (i.e. char 
            // before the space char is not a space char) - ignore this
            if ((null != sPrev) && (sPrev.Length > 0) && (sPrev[sPrev.Length - 1] == ' ') &&
                    (sPrev.Length > 1) && (sPrev[sPrev.Length - 2] != ' '))
                return true;
            return false;
        }

        /// <summary>
        /// Appends to the current channel's paint-on buffer in PAINT_ON mode, and to the pop-on
        /// buffer in every other mode, ROLL included. A null buffer simply becomes the appended
        /// string, since C# concatenation treats null as empty.
        /// </summary>
        void AppendSubtitleText(CC_TYPE ccType, string sStringToAppend)
        {
            string[] sPopOn = m_s608SubtitleText_Field1PopOn;
            string[] sPaintOn = m_s608SubtitleText_Field1PaintOn;
            CaptioningMode608[] captionMode608 = m_captionMode608Field1;
            if (ccType == CC_TYPE.NTSC_CC_FIELD2)
            {
                sPopOn = m_s608SubtitleText_Field2PopOn;
                sPaintOn = m_s608SubtitleText_Field2PaintOn;
                captionMode608 = m_captionMode608Field2;
            }
            if (captionMode608[GetCurrentChannel()] == CaptioningMode608.PAINT_ON)
                sPaintOn[GetCurrentChannel()] += sStringToAppend;
            else
                sPopOn[GetCurrentChannel()] += sStringToAppend;
        }

        /// <summary>
        /// Closes open italic and underline tags in the active buffer and zeroes both counters
        /// whatever their depth, so one closing tag is written even after nested openings. Colour
        /// tags are not closed here, and a ccType other than the two fields changes nothing.
        /// </summary>
        void CloseFormatting(CC_TYPE ccType)
        {
            int[] piNumUnderlineChanges, piNumItalicChanges;
            int iChannel = GetCurrentChannel();
            if (ccType == CC_TYPE.NTSC_CC_FIELD1)
            {
                piNumUnderlineChanges = m_iNumUnderlineChangesField1;
                piNumItalicChanges = m_iNumItalicChangesField1;
            }
            else
            {
                if (ccType == CC_TYPE.NTSC_CC_FIELD2)
                {
                    piNumUnderlineChanges = m_iNumUnderlineChangesField2;
                    piNumItalicChanges = m_iNumItalicChangesField2;
                }
                else
                    return;
            }

            if (piNumItalicChanges[iChannel] > 0)
            {
                AppendSubtitleText(ccType, "</i>");
                piNumItalicChanges[iChannel] = 0;
            }
            if(piNumUnderlineChanges[iChannel]>0)
            {
                AppendSubtitleText(ccType, "</ul>");
                piNumUnderlineChanges[iChannel] = 0;
            }
        }
    }
}
