/*
 * Turns the caption state held by this class (per-service 708 lists, the 608 field buffers and the
 * XDS entry) into AST caption text, either bit by bit or as final files. GetRealTimeASTData is
 * meant to be called over and over: each call gives open captions an end time from the frame at
 * which the next caption begins, writes the closed ones through ASTFileWriter into one string, and
 * removes them or counts past them so the next call sees only what is still pending.
 * MergeProperties and StripLeftmostAndRightmostSentencesOnSameLine join pieces that share a row
 * and a begin time before writing. WriteSCTE128CaptionsToASTFiles is the last step: it closes
 * whatever is still open at the current frame and writes one .ast file for each 708 service and
 * each 608 index and field, plus an XDS file.
 */
using IXVELIO.Util;
using SubtitleConverter;
using SubtitleConverter.Converters;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

// To decode both 608 and 708 captions/subtitles

namespace Captions_Decoder
{
    public partial class CaptionsDecoders
    {
        /// <summary>
        /// Builds one string of AST entries for the 708 services whose bits are set in i708Service
        /// and for the 608 channels and XDS whose bits are set in i608CC, using frame numbers at
        /// dblFrameRate to close captions that are still open. Entries that get an end time are
        /// written and then dropped from the class lists, or counted past. Open entries stay so
        /// that a later call can close them. bIsPreProcessed skips the row-merging step and changes
        /// how 608 progress is tracked.
        /// </summary>
        public string GetRealTimeASTData(int i608CC, long i708Service, double dblFrameRate, bool bIsPreProcessed)
        {
            try
            {
                StringBuilder stringBuilder = new StringBuilder();

                // Starts at -1 because it is incremented at the top of each pass, so the first
                // pass checks bit 0.
                int iLoop1 = -1;

                long i708Loop = i708Service;

                // Shifting a copy right until it reaches zero visits each bit up to the highest
                // set one. For example, i708Service = 5 (binary 101) gives passes for bits 0, 1
                // and 2, and only bits 0 and 2 pass the test below.
                for (; i708Loop > 0; i708Loop >>= 1)
                {
                    iLoop1++;

                    // Bits beyond the number of entries in captionsData708Service are ignored, so
                    // a wider mask does nothing extra.
                    if (((i708Service & (1 << iLoop1)) > 0) && (iLoop1 > -1 && iLoop1 < captionsData708Service.Count))
                    {
                        // Previous one 2 was written in real time, produce only unwritten text with BeginTime and EndTimes
                        if (includeInRealTime[iLoop1] != null && includeInRealTime[iLoop1].Count > 0)
                        {
                            // Index of the newest entry. The list is walked from here back to 0 so
                            // that RemoveAt on the current index never shifts an entry that has
                            // not been visited yet.
                            int iLoop2 = includeInRealTime[iLoop1].Count - 1;

                            // Last one will be the new one always
                            ASTSubtitleProperty astLastSubtPropertyInTheList = includeInRealTime[iLoop1][iLoop2];

                            // Collects the entries to write in this call, newest first because of
                            // the backward walk.
                            List<ASTSubtitleProperty> listASTSubtitleProperty = new List<ASTSubtitleProperty>();

                            for (int iSubsPropertyCount = iLoop2; iSubsPropertyCount >= 0; --iSubsPropertyCount)
                            {
                                ASTSubtitleProperty astSubtitleProperty = includeInRealTime[iLoop1][iSubsPropertyCount];

                                // Rolled-up entries are neither closed nor written here, but they
                                // can still be removed below if they are already closed.
                                if (!astSubtitleProperty.RolledUp)
                                {
                                    // The first test keeps index 0 from reading a previous entry.
                                    if ((iSubsPropertyCount > 0) && ((iSubsPropertyCount - 1) < includeInRealTime[iLoop1].Count))
                                    {

                                        ASTSubtitleProperty astSubtitlePropertyPrev = includeInRealTime[iLoop1][iSubsPropertyCount - 1];

                                        // Only an entry whose begin time differs from the newest
                                        // entry's is closed by it. Entries that share the newest
                                        // begin time stay open.
                                        if (astSubtitlePropertyPrev.BeginTime != astLastSubtPropertyInTheList.BeginTime && astLastSubtPropertyInTheList.BeginTime != null)
                                        {
                                            if ((astSubtitlePropertyPrev.EndTime == null) || (astSubtitlePropertyPrev.EndTime == "-1"))
                                            {
                                                // Just before new line appears set this one
                                                int iBeginTime = (int)VideoMaths.ConvertTimeToFrames(astLastSubtPropertyInTheList.BeginTime, dblFrameRate);

                                                // The end is set one frame after the newest entry's
                                                // begin frame, and only if that time string compares
                                                // after the previous entry's begin. For example, if
                                                // the newest entry begins at frame 250, the previous
                                                // one ends at the time of frame 251.
                                                if (ConvertFrameToTime(iBeginTime + 1).CompareTo(astSubtitlePropertyPrev.BeginTime) > 0) // iTime_tQuad > iTime_tHead)
                                                {
                                                    astSubtitlePropertyPrev.EndTime = ConvertFrameToTime(iBeginTime + 1);
                                                }
                                            }
                                        }
                                    }

                                    // The format value is the service index offset by 4 in the
                                    // SubtitleType enum, so service 2 gives value 6. The flush
                                    // lists below use the same mapping.
                                    astSubtitleProperty.Format = (ASTSubtitleProperty.SubtitleType)(4 + iLoop1);
                                    listASTSubtitleProperty.Add(astSubtitleProperty);
                                }

                                // Closing happens before this check, so an entry whose end was
                                // just set while the walk handled the next-newer entry is removed
                                // when the walk reaches it. Entries that are still open stay in
                                // includeInRealTime for a later call.
                                if (astSubtitleProperty.EndTime != null && astSubtitleProperty.EndTime != "-1")
                                {
                                    if (iSubsPropertyCount < includeInRealTime[iLoop1].Count)
                                    {
                                        includeInRealTime[iLoop1].RemoveAt(iSubsPropertyCount);
                                    }
                                }
                            }

                            // Without pre-processing, pieces on the same row with the same begin
                            // time are joined into one entry before writing.
                            if (!bIsPreProcessed)
                            {
                                listASTSubtitleProperty = StripLeftmostAndRightmostSentencesOnSameLine(listASTSubtitleProperty);
                            }

                            foreach (ASTSubtitleProperty obj in listASTSubtitleProperty)
                            {
                                string sData = ASTFileWriter.WriteCaptionAsString(obj, m_bIgnorePositioning);

                                stringBuilder.Append(sData);
                            }
                        }

                        // Each of the 8 slots of this service has its own expired list and its own
                        // rolled-up buffer, both indexed [service, slot].
                        for (int iIndex = 0; iIndex < 8; iIndex++)
                        {
                            if (textToFlushList != null)
                            {
                                List<ASTSubtitleProperty> listAstExpiredProperties = textToFlushList[iLoop1, iIndex];
                                // Nothing is flushed for a slot unless both its expired list and
                                // the rolled-up buffer array exist.
                                if (listAstExpiredProperties != null && rolledUpTextBuffer != null)
                                {

                                    if (listAstExpiredProperties.Count > 0)
                                    {
                                        // Walks the expired list backward so that removing a
                                        // closed entry keeps the lower indices valid.
                                        int iLoop2 = listAstExpiredProperties.Count - 1;

                                        int iRolledUpBufferCount = rolledUpTextBuffer[iLoop1, iIndex].Count;

                                        for (; iLoop2 >= 0; --iLoop2)
                                        {
                                            ASTSubtitleProperty astSubtitleProperty = listAstExpiredProperties[iLoop2];

                                            astSubtitleProperty.Format = (ASTSubtitleProperty.SubtitleType)(4 + iLoop1);
                                            // The expired entry itself is written first, then
                                            // copies of the rolled-up rows that go with it.
                                            string sData = ASTFileWriter.WriteCaptionAsString(astSubtitleProperty, m_bIgnorePositioning);

                                            stringBuilder.Append(sData);

                                            // Read again for each expired entry, because the inner
                                            // loop can remove Discard rows from the buffer.
                                            iRolledUpBufferCount = rolledUpTextBuffer[iLoop1, iIndex].Count;

                                            if (iRolledUpBufferCount > 0)
                                            {
                                                bool bDone = false;

                                                // Walks the buffer from newest to oldest. Each copy
                                                // takes the expired entry's times and the next ID in
                                                // sequence: an expired ID of 10 with three buffered
                                                // rows gives copies with IDs 11, 12 and 13.
                                                for (int iLoop3 = 0; iLoop3 < iRolledUpBufferCount; ++iLoop3)
                                                {
                                                    //iRolledUpBufferCount - 1 will get you same astSubtitleProperty again thus
                                                    // creating duplicate issues
                                                    ASTSubtitleProperty astProperty = new ASTSubtitleProperty(rolledUpTextBuffer[iLoop1, iIndex][iRolledUpBufferCount - 1 - iLoop3]);

                                                    // The newest row never stops the walk. Once an older
                                                    // row is marked Discard, writing stops for this
                                                    // expired entry. That row is removed, and so is any
                                                    // older Discard row reached afterwards. Removal only
                                                    // shifts rows above the removal point, so the
                                                    // indices still to be visited stay valid.
                                                    if (astProperty.Discard && iLoop3 > 0)
                                                    {
                                                        bDone = true;

                                                        rolledUpTextBuffer[iLoop1, iIndex].RemoveAt(iRolledUpBufferCount - iLoop3 - 1);
                                                    }

                                                    if (!bDone && astProperty != null)
                                                    {
                                                        astProperty.BeginTime = astSubtitleProperty.BeginTime;
                                                        astProperty.EndTime = astSubtitleProperty.EndTime;
                                                        astProperty.ID = astSubtitleProperty.ID + iLoop3 + 1;
                                                        astProperty.Format = (ASTSubtitleProperty.SubtitleType)(4 + iLoop1);

                                                        sData = ASTFileWriter.WriteCaptionAsString(astProperty, m_bIgnorePositioning);

                                                        stringBuilder.Append(sData);
                                                    }
                                                }
                                            }

                                            // Closed expired entries are dropped. Open ones stay
                                            // and are written again on the next call.
                                            if (astSubtitleProperty.EndTime != null && astSubtitleProperty.EndTime != "-1")
                                            {
                                                listAstExpiredProperties.RemoveAt(iLoop2);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                int iLoop = 0;

                // Bit n of i608CC (n from 0 to 3) selects arrayType[n] as the format of every
                // entry written for that bit.
                ASTSubtitleProperty.SubtitleType[] arrayType = { ASTSubtitleProperty.SubtitleType.UP1_608, ASTSubtitleProperty.SubtitleType.UP2_608, ASTSubtitleProperty.SubtitleType.PO_608, ASTSubtitleProperty.SubtitleType.PP_608 };

                for (; iLoop < 4; ++iLoop)
                {
                    int iServiceMask = (1 << iLoop);

                    if ((i608CC & iServiceMask) > 0)
                    {
                        // Each bit maps to one store and one field. Bit 0 maps to subtitlesToShow1
                        // field 0, bit 2 to subtitlesToShow1 field 1, bit 1 to subtitlesToShow2
                        // field 0 and bit 3 to subtitlesToShow2 field 1. For the other field
                        // neither test matches and the store stays null. For example, i608CC = 4
                        // selects only subtitlesToShow1[1], with format arrayType[2].
                        for (int iField = 0; iField < 2; ++iField)
                        {
                            List<ASTSubtitleProperty>[] astSubPropertyArray = null;

                            // First ever array will be subtitlesToShow
                            // Check if any new caption is coming in subtitlesToShow which is supposed to be kept latest always
                            if ((iField == 0 && (iServiceMask & 1) > 0) || (iField == 1 && (iServiceMask & 4) > 0))
                            {
                                astSubPropertyArray = subtitlesToShow1;
                            }
                            else if ((iField == 0 && (iServiceMask & 2) > 0) || (iField == 1 && (iServiceMask & 8) > 0))
                            {
                                astSubPropertyArray = subtitlesToShow2;
                            }
                        
                            // Set maximum length of the characters
                            astSubtitle608_Field1[iField].MaxCols = m_i608MaxCols;
                            // MaxCols is set on both field arrays at this field index, whichever
                            // bit is being handled.
                            astSubtitle608_Field2[iField].MaxCols = m_i608MaxCols;

                            if (astSubPropertyArray != null)
                            {
                                // Same backward walk as the 708 lists: the newest entry closes the
                                // open entry before it, and closed entries are removed after they
                                // are added to the output.
                                if (astSubPropertyArray[iField].Count > 0)
                                {
                                    int iPropertyCount = astSubPropertyArray[iField].Count - 1;

                                    // Last one will be the new one always
                                    ASTSubtitleProperty astLastSubtPropertyInTheList = astSubPropertyArray[iField][iPropertyCount];

                                    List<ASTSubtitleProperty> listASTSubtitleProperty = new List<ASTSubtitleProperty>();

                                    for (int iSubsPropertyCount = iPropertyCount; iSubsPropertyCount >= 0; --iSubsPropertyCount)
                                    {
                                        ASTSubtitleProperty astSubtitleProperty = astSubPropertyArray[iField][iSubsPropertyCount];

                                        if (iSubsPropertyCount > 0 && ((iSubsPropertyCount - 1) < astSubPropertyArray[iField].Count))
                                        {
                                            ASTSubtitleProperty astSubtitlePropertyPrev = astSubPropertyArray[iField][iSubsPropertyCount - 1];

                                            if (astSubtitlePropertyPrev.BeginTime != astLastSubtPropertyInTheList.BeginTime && astLastSubtPropertyInTheList.BeginTime != null)
                                            {
                                                if ((astSubtitlePropertyPrev.EndTime == null) || (astSubtitlePropertyPrev.EndTime == "-1"))
                                                {
                                                    // Just before new line appears set this one
                                                    int iBeginTime = (int)VideoMaths.ConvertTimeToFrames(astLastSubtPropertyInTheList.BeginTime, dblFrameRate);

                                                    // A rolled-up predecessor ends one frame after the
                                                    // newest begin frame, as in the 708 pass.
                                                    if (astSubtitlePropertyPrev.Rollup)
                                                    {
                                                        astSubtitlePropertyPrev.EndTime = ConvertFrameToTime(iBeginTime + 1);
                                                    }
                                                    else
                                                    {
                                                        // Otherwise the predecessor ends at or before the
                                                        // newest begin. If the begin time string equals the
                                                        // time of its own frame, the newest entry starts
                                                        // exactly on that frame and the predecessor ends one
                                                        // frame earlier. For example, a begin at exactly
                                                        // frame 100 gives an end at frame 99. If the strings
                                                        // differ, the predecessor ends at the frame number
                                                        // the conversion produced.
                                                        string sDuration = ConvertFrameToTime(iBeginTime);

                                                        if(astLastSubtPropertyInTheList.BeginTime == sDuration)
                                                        {
                                                            astSubtitlePropertyPrev.EndTime = ConvertFrameToTime(iBeginTime - 1);
                                                        }
                                                        else
                                                        {
                                                            astSubtitlePropertyPrev.EndTime = ConvertFrameToTime(iBeginTime);
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // Unlike the 708 pass, rolled-up entries here are also
                                        // added and written.
                                        astSubtitleProperty.Format = arrayType[iLoop];

                                        // Add after setting EndTime so that EndTime is not lost
                                        listASTSubtitleProperty.Add(astSubtitleProperty);

                                        if (astSubtitleProperty.EndTime != null && astSubtitleProperty.EndTime != "-1")
                                        {
                                            astSubPropertyArray[iField].RemoveAt(iSubsPropertyCount);
                                        }
                                    }

                                    if (!bIsPreProcessed)
                                    {
                                        // Without pre-processing, at most the last ten entries are
                                        // kept, and paint-on pieces on the same row are joined
                                        // before writing.
                                        listASTSubtitleProperty = MergeProperties(listASTSubtitleProperty);
                                    }

                                    foreach (ASTSubtitleProperty obj in listASTSubtitleProperty)
                                    {
                                        // Entries with no known position are placed at 0,0 before
                                        // they are written.
                                        HandleUnknownPositioning(obj);

                                        string sData = ASTFileWriter.WriteCaptionAsString(obj, m_bIgnorePositioning);

                                        stringBuilder.Append(sData);
                                    }
                                }
                            }
                            {
                                // Second stage, which handles the field buffers of decoded text.
                                // An entry there is written once the next entry's begin time gives
                                // it an end.
                                ASTSubtitle[] astSub608Array = null;

                                List<int> list608ServiceSubtitleTextCount = null;

                                if ((iField == 0 && (iServiceMask & 1) > 0) || (iField == 1 && (iServiceMask & 4) > 0))
                                {
                                    astSub608Array = astSubtitle608_Field1;

                                    // The count list holds, for each field index, the index of the
                                    // first entry not yet written. Field 2 uses its own list.
                                    list608ServiceSubtitleTextCount = list608Field1ServiceSubtitleTextCount;
                                }
                                else if ((iField == 0 && (iServiceMask & 2) > 0) || (iField == 1 && (iServiceMask & 8) > 0))
                                {
                                    astSub608Array = astSubtitle608_Field2;

                                    list608ServiceSubtitleTextCount = list608Field2ServiceSubtitleTextCount;
                                }

                                // Skipped when no field array matched this bit or the field has no
                                // entries.
                                if (astSub608Array != null && astSub608Array[iField].properties.Count > 0)
                                {
                                    if (list608ServiceSubtitleTextCount.Count > 0)
                                    {
                                        int iSubPropCount = list608ServiceSubtitleTextCount[iField];

                                        List<ASTSubtitleProperty> list608ASTSubtitleProperties;

                                        // Without pre-processing, the walk runs over a merged list
                                        // built from at most the last ten buffered entries. With
                                        // pre-processing, it walks the buffer itself.
                                        if (!bIsPreProcessed)
                                        {
                                            list608ASTSubtitleProperties = MergeProperties(astSub608Array[iField].properties);
                                        }
                                        else
                                        {
                                            list608ASTSubtitleProperties = astSub608Array[iField].properties;
                                        }

                                        // Starts at the first unwritten entry. The break below can
                                        // end the walk early.
                                        while (iSubPropCount < list608ASTSubtitleProperties.Count)
                                        {
                                            ASTSubtitleProperty astSubtitleProperty = list608ASTSubtitleProperties[iSubPropCount];

                                            // Entries without a begin time are passed over.
                                            if (astSubtitleProperty.BeginTime != null)
                                            {
                                                if (((astSubtitleProperty.EndTime == null) || (astSubtitleProperty.EndTime == "-1")))
                                                {
                                                    if ((iSubPropCount + 1) < list608ASTSubtitleProperties.Count)
                                                    {
                                                        // Read next property to set its beginning as end time
                                                        ASTSubtitleProperty astSubtitlePropertyNext = list608ASTSubtitleProperties[iSubPropCount + 1];

                                                        // Ends the whole walk, not just this entry, so later
                                                        // entries wait for a later call.
                                                        if(astSubtitlePropertyNext.BeginTime == null)
                                                        {
                                                            // It is likely that EndTime hasn't reached yet and thus none of the lines 
                                                            // could get a BeginTime, just skip writing this one
                                                            break;
                                                        }

                                                        // An entry that shares the next entry's begin time
                                                        // stays open, because no end can be derived for it.
                                                        if (astSubtitlePropertyNext.BeginTime != astSubtitleProperty.BeginTime &&
                                                            astSubtitlePropertyNext.BeginTime != null)
                                                        {
                                                            // The end of the current run is one frame before the
                                                            // next entry begins. A next begin at frame 300 gives
                                                            // the end time of frame 299.
                                                            int iSubIndex = (int)VideoMaths.ConvertTimeToFrames(astSubtitlePropertyNext.BeginTime, dblFrameRate);

                                                            string sEndTime = ConvertFrameToTime(iSubIndex - 1);

                                                            // Over here, loop will always have the 0th element to be complete
                                                            for (int jLoop = list608ServiceSubtitleTextCount[iField]; jLoop <= iSubPropCount; ++jLoop)
                                                            {
                                                                // Every entry from the first unwritten one up to the
                                                                // current one gets the same end time, as long as it
                                                                // has a begin time.
                                                                if (jLoop < list608ASTSubtitleProperties.Count &&
                                                                list608ASTSubtitleProperties[jLoop].BeginTime != null)
                                                                {
                                                                    list608ASTSubtitleProperties[jLoop].EndTime = sEndTime;

                                                                    // Rolled-up entries are not written here. Store
                                                                    // entries with the same text are marked complete,
                                                                    // but only at the first of consecutive rows with
                                                                    // equal text, and then the loop moves on.
                                                                    if (list608ASTSubtitleProperties[jLoop].Rollup)
                                                                    {
                                                                        foreach (ASTSubtitleProperty astSubProp in astSubPropertyArray[iField])
                                                                        {
                                                                            if (astSubProp.Text == list608ASTSubtitleProperties[jLoop].Text)
                                                                            {
                                                                                // Set EndTime only when it ends (multiple rows can have same text)
                                                                                if (jLoop == 0 || (jLoop > 0 && list608ASTSubtitleProperties[jLoop].Text != list608ASTSubtitleProperties[jLoop - 1].Text))
                                                                                {
                                                                                    astSubProp.InComplete = false;
                                                                                }
                                                                            }
                                                                        }

                                                                        continue;
                                                                    }

                                                                    // IDs come from the i608SubtitleID field, which
                                                                    // grows by one for each entry that lacked an ID.
                                                                    if (!list608ASTSubtitleProperties[jLoop].ID.HasValue)
                                                                    {
                                                                        list608ASTSubtitleProperties[jLoop].ID = i608SubtitleID++;
                                                                    }

                                                                    list608ASTSubtitleProperties[jLoop].Format = arrayType[iLoop];

                                                                    ASTSubtitleProperty astProperty = list608ASTSubtitleProperties[jLoop];

                                                                    HandleUnknownPositioning(astProperty);

                                                                    string sData = ASTFileWriter.WriteCaptionAsString(list608ASTSubtitleProperties[jLoop], m_bIgnorePositioning);

                                                                    stringBuilder.Append(sData);
                                                                }
                                                            }

                                                            // How this works
                                                            // Only 128 characters can be buffered for a 608 subtitle and once that is crossed it would start
                                                            // deleting older subtitles. Any previously written subtitle won't be deleted as its already written
                                                            // in a subtitle file
                                                            // If we try to delete non-existent value, we will get an error and hence following check
                                                            if (!bIsPreProcessed)
                                                            {
                                                                // Trims the buffer but keeps the four entries just
                                                                // before the current index. For example, at index 7
                                                                // the three oldest entries are removed. Math.Min
                                                                // caps the count at the buffer size. On this path
                                                                // the first-unwritten index is not advanced.
                                                                if ((iSubPropCount - 4) > 0)
                                                                {
                                                                    astSub608Array[iField].properties.RemoveRange(0, Math.Min(iSubPropCount - 4, astSub608Array[iField].properties.Count));
                                                                }
                                                            }
                                                            else
                                                            {
                                                                // With pre-processing nothing is removed. Instead,
                                                                // the first-unwritten index moves past the current
                                                                // entry.
                                                                list608ServiceSubtitleTextCount[iField] = iSubPropCount + 1;
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    // If rollup then write last data only, rest all writing was already handled above
                                                    if (!astSubtitleProperty.Rollup)
                                                    {
                                                        // An already closed entry is written directly unless
                                                        // it is rolled up or in Text display mode.
                                                        if (astSubtitleProperty.DisplayFormat != ASTSubtitleProperty.CaptioningMode608.Text)
                                                        {
                                                            if (!astSubtitleProperty.ID.HasValue)
                                                            {
                                                                astSubtitleProperty.ID = i608SubtitleID++;
                                                            }

                                                            astSubtitleProperty.Format = arrayType[iLoop];

                                                            HandleUnknownPositioning(astSubtitleProperty);

                                                            string sData = ASTFileWriter.WriteCaptionAsString(astSubtitleProperty, m_bIgnorePositioning);

                                                            stringBuilder.Append(sData);
                                                        }
                                                    }

                                                    // Advanced even when nothing was written, so a
                                                    // skipped closed entry is not visited again.
                                                    list608ServiceSubtitleTextCount[iField] = iSubPropCount + 1;
                                                }
                                            }

                                            // Entries without a begin time, and open entries with
                                            // no successor that can close them, are stepped over
                                            // without changing the stored index, so a later call
                                            // checks them again.
                                            ++iSubPropCount;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                // Unlike 708, 608 written data is handled all here when EndTime becomes available itself since it is written 
                // in a buffer of 128 (see above). XDS data can be simply written here when EndTime is available as this 
                // one won't ever fill up
                if ((i608CC & 0x20) != 0)
                {
                    astSubtitle608_XDS.MaxCols = m_i608MaxCols;

                    // XDS, selected by bit 0x20, keeps one pending entry and the last written one.
                    // With no previous entry, the pending one is written at once with an open end.
                    // Otherwise it waits for a begin time and non-blank text, then closes the
                    // previous entry and becomes the previous one itself.
                    if (subtitlesToShowXDS != null)
                    {
                        if (prev_subtitlesToShowXDS != null)
                        {
                            // Until both conditions hold, the pending entry is left for a later
                            // call.
                            if (subtitlesToShowXDS.BeginTime != null && !string.IsNullOrEmpty(subtitlesToShowXDS.Text.Trim()))
                            {
                                // The previous XDS entry ends one frame before the pending one
                                // begins. Pending at frame 500 means the previous entry ends at
                                // frame 499.
                                int iSubIndex = (int)VideoMaths.ConvertTimeToFrames(subtitlesToShowXDS.BeginTime, dblFrameRate);

                                string sEndTime = ConvertFrameToTime(iSubIndex - 1);

                                prev_subtitlesToShowXDS.EndTime = sEndTime;
                                prev_subtitlesToShowXDS.Format = ASTSubtitleProperty.SubtitleType.XDS;

                                // The previous entry was already written once when it was pending.
                                // This writes it again with its closed end.
                                string sData = ASTFileWriter.WriteCaptionAsString(prev_subtitlesToShowXDS, m_bIgnorePositioning, true);

                                stringBuilder.Append(sData);

                                subtitlesToShowXDS.Format = ASTSubtitleProperty.SubtitleType.XDS;

                                sData = ASTFileWriter.WriteCaptionAsString(subtitlesToShowXDS, m_bIgnorePositioning, true);

                                stringBuilder.Append(sData);

                                // The entry just written is kept as the previous one, so the next
                                // pending entry can close it.
                                prev_subtitlesToShowXDS = subtitlesToShowXDS;

                                subtitlesToShowXDS = null;
                            }
                        }
                        else
                        {
                            // "-1" is the same open-end marker that the loops above test for.
                            subtitlesToShowXDS.EndTime = "-1";
                            subtitlesToShowXDS.Format = ASTSubtitleProperty.SubtitleType.XDS;

                            string sData = ASTFileWriter.WriteCaptionAsString(subtitlesToShowXDS, m_bIgnorePositioning, true);

                            stringBuilder.Append(sData);
       
                            prev_subtitlesToShowXDS = subtitlesToShowXDS;

                            subtitlesToShowXDS = null;
                        }
                    }
                }

                return stringBuilder.ToString();
            }
            catch (Exception)
            {
                // Any exception discards the text built in this call. Changes already made to the
                // class lists are kept.
                return null;
            }
        }

        /// <summary>
        /// Joins pieces that share a row into one entry per row and returns a new list. Null or
        /// empty input gives an empty list. Only the last ten entries are examined: with 25
        /// entries, indices 15 to 24. The first usable piece of a row becomes the entry. Later
        /// paint-on pieces with the same Y and begin time are recorded by column and finally
        /// spliced into its text.
        /// </summary>
        private List<ASTSubtitleProperty> MergeProperties(List<ASTSubtitleProperty> astProperties)
        {
            int iLastPropIndex = astProperties != null ? astProperties.Count : 0;

            List<ASTSubtitleProperty> newAstProperties = new List<ASTSubtitleProperty>();

            // List of text row positions and strings that goes from smallest X to highest X
            Dictionary<int, List<CaptionsTextPositions>> dictMergedTextToReplace = new Dictionary<int, List<CaptionsTextPositions>>();

            if (iLastPropIndex > 0)
            {
                // Loop over only last 1 second
                int iLoopStart = Math.Max(0, iLastPropIndex - 10);

                for (int i = iLoopStart; i < iLastPropIndex; ++i)
                {
                    ASTSubtitleProperty astProperty = astProperties[i];

                    // A piece is joined to an earlier kept entry when possible; otherwise a
                    // non-blank piece is copied as a new entry. A blank piece that matches a row
                    // makes TryMergeProperty return true but adds no position, so it disappears.
                    if (astProperty != null && !TryMergeProperty(astProperty, newAstProperties, dictMergedTextToReplace))
                    {
                        // No match, copy it here
                        // Don't add the property if its whitespace
                        if (!string.IsNullOrWhiteSpace(astProperty.Text))
                        {
                            // Lets Copy astProperty to new object
                            var newProperty = ASTSubtitleProperty.CopySubtitleProperty(astProperty);

                            int iLastInsertedPropertyIndex = newAstProperties.Count;

                            newAstProperties.Add(newProperty);

                            // The entry's own text is the first position of its group, at column X
                            // with no offset, so it keeps its leading spaces.
                            AddTextPosition(dictMergedTextToReplace, iLastInsertedPropertyIndex, CreateTextPosition(newProperty, 0));
                        }
                    }
                }
            }

            // Merge the lines if needed
            foreach (KeyValuePair<int, List<CaptionsTextPositions>> textPositions in dictMergedTextToReplace)
            {
                // Every group is rebuilt, including one-piece groups, so the overflow colouring
                // applies to unmerged entries too.
                newAstProperties[textPositions.Key].Text = Apply608OverflowColor(BuildMergedText(textPositions.Value));
            }

            return newAstProperties;
        }

        /// <summary>
        /// Returns true when the piece has a column and text and matches an entry already kept. Its
        /// position is then X plus its count of leading spaces, so computed padding takes the place
        /// of those spaces. Only the first matching kept entry is used.
        /// </summary>
        private bool TryMergeProperty(ASTSubtitleProperty astProperty,
                                        List<ASTSubtitleProperty> newAstProperties,
                                        Dictionary<int, List<CaptionsTextPositions>> dictMergedTextToReplace)
        {
            if (astProperty.X < 0 || string.IsNullOrEmpty(astProperty.Text))
            {
                return false;
            }

            for (int i = 0; i < newAstProperties.Count; ++i)
            {
                if (CanMergeProperty(newAstProperties[i], astProperty))
                {
                    AddTextPosition(dictMergedTextToReplace, i, CreateTextPosition(astProperty, GetFirstNonSpaceIndex(astProperty.Text)));
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Both pieces must be paint-on with equal Y and equal begin time. The new piece's X is
        /// checked by the caller.
        /// </summary>
        private bool CanMergeProperty(ASTSubtitleProperty existingProperty, ASTSubtitleProperty astProperty)
        {
            return existingProperty.Y == astProperty.Y &&
                    existingProperty.X >= 0 &&
                    existingProperty.DisplayFormat == ASTSubtitleProperty.CaptioningMode608.PaintOn &&
                    astProperty.DisplayFormat == ASTSubtitleProperty.CaptioningMode608.PaintOn &&
                    existingProperty.BeginTime == astProperty.BeginTime;
        }

        /// <summary>
        /// Returns null for missing or empty text, or for an offset at or past the end. That
        /// includes text made only of spaces at its first non-space offset. The length of the
        /// StripTagsCharArray result serves as the piece's width when gaps are computed.
        /// </summary>
        private CaptionsTextPositions CreateTextPosition(ASTSubtitleProperty astProperty, int iTextOffset)
        {
            if (astProperty == null || string.IsNullOrEmpty(astProperty.Text) || iTextOffset >= astProperty.Text.Length)
            {
                return null;
            }

            return new CaptionsTextPositions
            {
                pos = astProperty.X + iTextOffset,
                originalText = astProperty.Text,
                textStrippedTags = strings.StripTagsCharArray(astProperty.Text)
            };
        }

        /// <summary>
        /// Keeps each row's positions sorted by pos. A piece at or beyond the last position is
        /// appended; otherwise it is inserted before the first larger pos, so equal positions keep
        /// their arrival order. For example, with [2, 10], pos 5 goes to index 1 and pos 10 is
        /// appended.
        /// </summary>
        private void AddTextPosition(Dictionary<int, List<CaptionsTextPositions>> dictMergedTextToReplace,
                                        int iPropertyIndex,
                                        CaptionsTextPositions mergedTextInfo)
        {
            // If mergedTextInfo is null, don't insert
            if (mergedTextInfo == null)
            {
                return;
            }

            if (!dictMergedTextToReplace.TryGetValue(iPropertyIndex, out List<CaptionsTextPositions> listMergedTextToReplace))
            {
                listMergedTextToReplace = new List<CaptionsTextPositions>();

                dictMergedTextToReplace[iPropertyIndex] = listMergedTextToReplace;
            }

            int count = listMergedTextToReplace.Count;

            // Keep list sorted by Position
            if (count == 0 ||
                mergedTextInfo.pos >= listMergedTextToReplace[count - 1].pos)
            {
                listMergedTextToReplace.Add(mergedTextInfo);
                return;
            }

            for (int i = 0; i < listMergedTextToReplace.Count; ++i)
            {
                if (mergedTextInfo.pos < listMergedTextToReplace[i].pos)
                {
                    listMergedTextToReplace.Insert(i, mergedTextInfo);
                    return;
                }
            }
        }

        /// <summary>
        /// Counts only the space character, not tabs. Text made only of spaces returns its length.
        /// </summary>
        private int GetFirstNonSpaceIndex(string text)
        {
            int i = 0;

            while (i < text.Length && text[i] == ' ')
            {
                i++;
            }

            return i;
        }

        /// <summary>
        /// Lays the pieces out by column. The first is copied whole. Each later piece is trimmed
        /// and preceded by the gap between its pos and the end of the previous piece. For example,
        /// "Hello" at 0 and "World" at 8 give a gap of 8 - (0 + 5) = 3 spaces. Overlapping pieces
        /// give a negative gap and no spaces.
        /// </summary>
        private string BuildMergedText(List<CaptionsTextPositions> listMergedTextToReplace)
        {
            var stringBuilder = new StringBuilder();

            for (int i = 0; i < listMergedTextToReplace.Count; i++)
            {
                var item = listMergedTextToReplace[i];

                if (i > 0)
                {
                    int spaceCount = item.pos - (listMergedTextToReplace[i - 1].pos +
                                                    listMergedTextToReplace[i - 1].textStrippedTags.Length);

                    if (spaceCount > 0)
                    {
                        stringBuilder.Append(' ', spaceCount);
                    }

                    AppendTrimmed(stringBuilder, item.originalText);
                }
                else
                {
                    stringBuilder.Append(item.originalText);
                }
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Appends the text without leading or trailing whitespace. Text that is all whitespace
        /// appends nothing.
        /// </summary>
        private void AppendTrimmed(StringBuilder stringBuilder, string text)
        {
            int start = 0;
            int end = text.Length - 1;

            while (start <= end && char.IsWhiteSpace(text[start]))
            {
                start++;
            }

            while (end >= start && char.IsWhiteSpace(text[end]))
            {
                end--;
            }

            if (start <= end)
            {
                stringBuilder.Append(text, start, end - start + 1);
            }
        }

        /// <summary>
        /// When the stripped length exceeds m_i608MaxCols, returns the stripped text with the
        /// excess wrapped in a 255,0,0 foreground tag, so any tags in the input are lost in that
        /// case. For example, 40 characters with 32 columns give 32 plain characters followed by 8
        /// inside the tag. Text that fits is returned unchanged.
        /// </summary>
        private string Apply608OverflowColor(string text)
        {
            var stripped = strings.StripTagsCharArray(text);

            if (stripped.Length > m_i608MaxCols)
            {
                return stripped.Substring(0, m_i608MaxCols) + "<fg(255,0,0)>" + stripped.Substring(m_i608MaxCols) + "</fg>";
            }

            return text;
        }

        /// <summary>
        /// Joins same-row pieces of the last ten entries for the 708 path. Pieces match on Y, begin
        /// time and a non-negative X only, without the display-mode test of MergeProperties. They
        /// are ordered by X and concatenated with no padding.
        /// </summary>
        private List<ASTSubtitleProperty> StripLeftmostAndRightmostSentencesOnSameLine(List<ASTSubtitleProperty> astProperties)
        {
            List<ASTSubtitleProperty> newAstProperties = new List<ASTSubtitleProperty>();
            // List of text row positions and strings that goes from smallest X to highest X
            Dictionary<int, List<CaptionsTextPositions>> dictMergedTextToReplace = new Dictionary<int, List<CaptionsTextPositions>>();

            int iLastPropCount = astProperties.Count;

            if (astProperties != null && iLastPropCount > 0)
            {
                int iLoopStart = 0;

                // From last 1 second
                if (iLastPropCount > 10)
                {
                    iLoopStart = iLastPropCount - 10;
                }

                for (int i = iLoopStart; i < astProperties.Count; ++i)
                {
                    bool bFound = false;

                    // A piece with a negative X never joins a row; it is kept as its own entry.
                    if (astProperties[i].X >= 0)
                    {
                        // Look for comparing rows
                        for (int jLoop = 0; jLoop < newAstProperties.Count && !bFound; ++jLoop)
                        {
                            // If match found with AST transcript Y then add transcript X to the array and sort based on X
                            if (newAstProperties[jLoop].Y == astProperties[i].Y &&
                                newAstProperties[jLoop].X >= 0 &&
                                newAstProperties[jLoop].BeginTime == astProperties[i].BeginTime)
                            {
                                bFound = true;

                                CaptionsTextPositions mergedTextInfo = new CaptionsTextPositions();

                                mergedTextInfo.pos = astProperties[i].X;
                                mergedTextInfo.originalText = astProperties[i].Text;

                                if (!dictMergedTextToReplace.ContainsKey(jLoop))
                                {
                                    dictMergedTextToReplace[jLoop] = new List<CaptionsTextPositions>();
                                }

                                List<CaptionsTextPositions> listMergedTextToReplace = dictMergedTextToReplace[jLoop];

                                int iCount = listMergedTextToReplace.Count;

                                // Same sorted insert as AddTextPosition: append at or after the
                                // last pos, otherwise insert before the first larger pos.
                                if (iCount == 0 || mergedTextInfo.pos >= listMergedTextToReplace[iCount - 1].pos)
                                {
                                    listMergedTextToReplace.Add(mergedTextInfo);
                                }
                                else
                                {
                                    bool bDone = false;

                                    // Insert it in the list such that X is sorted 
                                    for (int kLoop = 0; kLoop < listMergedTextToReplace.Count && !bDone; ++kLoop)
                                    {
                                        if (mergedTextInfo.pos < listMergedTextToReplace[kLoop].pos)
                                        {
                                            listMergedTextToReplace.Insert(kLoop, mergedTextInfo);

                                            bDone = true;
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // No match, copy it here
                    // Don't add the property if its whitespace
                    if (!bFound && astProperties[i].Text.Length > 0)
                    {
                        // Lets Copy astProperties[i] to new object
                        var newProperty = ASTSubtitleProperty.CopySubtitleProperty(astProperties[i]);

                        // Only empty Text is skipped. The kept entry starts its own group at its
                        // own X.
                        int iLastInsertedPropertyIndex = newAstProperties.Count;

                        newAstProperties.Add(newProperty);

                        CaptionsTextPositions mergedTextInfo = new CaptionsTextPositions();

                        mergedTextInfo.pos = newProperty.X;
                        mergedTextInfo.originalText = newProperty.Text;

                        dictMergedTextToReplace[iLastInsertedPropertyIndex] = new List<CaptionsTextPositions>();
                        dictMergedTextToReplace[iLastInsertedPropertyIndex].Add(mergedTextInfo);
                    }
                }
            }

            // Set the text now
            foreach (KeyValuePair<int, List<CaptionsTextPositions>> textPositions in dictMergedTextToReplace)
            {
                // For example, "Hi " at X 0, "my " at X 3 and "friend  " at X 6 become "Hi my
                // friend". A one-piece group keeps its text unchanged, trailing spaces included.
                List<CaptionsTextPositions> listMergedTextToReplace = textPositions.Value;

                for (int i = 0; i < listMergedTextToReplace.Count; ++i)
                {
                    var item = listMergedTextToReplace[i];

                    // The first piece sets the text. The last piece is appended with trailing
                    // spaces trimmed. A middle piece is appended as is.
                    if (i == 0)
                    {
                        newAstProperties[textPositions.Key].Text = item.originalText;
                    }
                    else if (i == listMergedTextToReplace.Count - 1)
                    {
                        // Append text here and trim if necessary
                        newAstProperties[textPositions.Key].Text += item.originalText.TrimEnd();
                    }
                    else
                    {
                        newAstProperties[textPositions.Key].Text += item.originalText;
                    }
                }
            }

            return newAstProperties;
        }

        /// <summary>
        /// Final write. It closes whatever is still open at m_iCurrentFrame and writes one .ast
        /// file per 708 service, four 608 files (indices 0 and 1, fields 1 and 2) and an XDS file
        /// when XDS has entries. sFolder overrides m_sOutDirectory. If the folder cannot be
        /// created, the method returns without writing anything.
        /// </summary>
        public void WriteSCTE128CaptionsToASTFiles(string sFolder = null, string sTrackTypeName = null)
        {
            string sFile;

            string sOutFolder = (sFolder == null) ? m_sOutDirectory : sFolder;

            try
            {
                if (!System.IO.Directory.Exists(sOutFolder))
                {
                    System.IO.Directory.CreateDirectory(sOutFolder);
                }
            }
            catch (Exception)
            {
                return;
            }

            // Write the sTrackName to sTrackTypeName.txt
            if (sTrackTypeName != null)
            {
                // Path pieces are joined with a backslash.
                System.IO.File.WriteAllText(sOutFolder + "\\TrackTypeName.txt", sTrackTypeName);
            }

            // If 708 captions were started, most likely possibility is that when
            // it would end we won't have any text available, thus look for next ETX/any Delay/ or Reset
            // when none of those got discovered so far and set the endtime if it is still null
            for (int iLoop = 0; iLoop < 8; ++iLoop)
            {
                New708SubtitleBlock(iLoop);
            }

            // For each 708 service, the newest entry gets the current frame as its begin if it
            // never got one. End times are then filled, and the entries are sorted before they are
            // written to the numbered 708 file.
            for (int i = 0; i < captionsData708Service.Count; i++)
            {
                if (captionsData708Service[i].astSubtitle708.properties.Count > 0 &&
                    captionsData708Service[i].astSubtitle708.properties[captionsData708Service[i].astSubtitle708.properties.Count - 1].BeginTime == null)
                {
                    captionsData708Service[i].astSubtitle708.properties[captionsData708Service[i].astSubtitle708.properties.Count - 1].BeginTime =
                        ConvertFrameToTime(m_iCurrentFrame);
                }

                SetEndTime(captionsData708Service[i].astSubtitle708, captionsData708Service[i].m_iNum708Text);

                // OrderBy compares the BeginTime strings as text, so the order follows their
                // characters rather than a parsed time.
                List<ASTSubtitleProperty> astPropertiesOrderByBeginTime = captionsData708Service[i].astSubtitle708.properties.OrderBy(o => o.BeginTime).ToList();

                captionsData708Service[i].astSubtitle708.properties = astPropertiesOrderByBeginTime;

                if (m_bAspectRatio169)
                {
                    // For 16:9 output the 708 line width is 42 columns; otherwise the value
                    // already set is kept.
                    captionsData708Service[i].astSubtitle708.MaxCols = 42;
                }

                sFile = sOutFolder + "\\708" + i + ".ast";

                // Write the captions to an AST file
                ASTFileWriter astWriter = new ASTFileWriter(sFile);

                astWriter.ConvertToAST(captionsData708Service[i].astSubtitle708, 0, m_bIgnorePositioning);
            }

            // Write 608 data as well if doesn't exists then write a blank line
            for (int i = 0; i < 2; ++i)
            {
                // A 608 entry that is still open takes the accumulated paint-on text, ends at the
                // current frame and is appended to its field's list.
                if (currentSubtitleProperty608_Field1[i].EndTime == null || currentSubtitleProperty608_Field1[i].EndTime == "-1")
                {
                    currentSubtitleProperty608_Field1[i].Text = m_s608SubtitleText_Field1PaintOn[i];
                    currentSubtitleProperty608_Field1[i].EndTime = ConvertFrameToTime(m_iCurrentFrame);

                    astSubtitle608_Field1[i].properties.Add(currentSubtitleProperty608_Field1[i]);
                }

                if (currentSubtitleProperty608_Field2[i].EndTime == null || currentSubtitleProperty608_Field2[i].EndTime == "-1")
                {
                    currentSubtitleProperty608_Field2[i].Text = m_s608SubtitleText_Field2PaintOn[i];
                    currentSubtitleProperty608_Field2[i].EndTime = ConvertFrameToTime(m_iCurrentFrame);

                    astSubtitle608_Field2[i].properties.Add(currentSubtitleProperty608_Field2[i]);
                }

                astSubtitle608_Field1[i].MaxCols = m_i608MaxCols;
                astSubtitle608_Field2[i].MaxCols = m_i608MaxCols;

                // Same begin-time fill as for 708.
                if (astSubtitle608_Field1[i].properties.Count > 0 &&
                    astSubtitle608_Field1[i].properties[astSubtitle608_Field1[i].properties.Count - 1].BeginTime == null)
                {
                    astSubtitle608_Field1[i].properties[astSubtitle608_Field1[i].properties.Count - 1].BeginTime =
                        ConvertFrameToTime(m_iCurrentFrame);
                }

                if (astSubtitle608_Field2[i].properties.Count > 0 &&
                    astSubtitle608_Field2[i].properties[astSubtitle608_Field2[i].properties.Count - 1].BeginTime == null)
                {
                    astSubtitle608_Field2[i].properties[astSubtitle608_Field2[i].properties.Count - 1].BeginTime =
                        ConvertFrameToTime(m_iCurrentFrame);
                }

                SetEndTime(astSubtitle608_Field1[i], m_iNum608Text_Field1[i]);
                SetEndTime(astSubtitle608_Field2[i], m_iNum608Text_Field2[i]);

                // Combine the 608 subtitles of on same line if any before writing to the file
                astSubtitle608_Field1[i].properties = MergeASTOnSameLine(astSubtitle608_Field1[i].properties);
                // Same-row pieces are combined before positions are normalised and the files are
                // written. The 608 files are written even when a list is empty.
                astSubtitle608_Field2[i].properties = MergeASTOnSameLine(astSubtitle608_Field2[i].properties);

                sFile = sOutFolder + "\\608CC" + i + "Field1.ast";

                ASTFileWriter astWriter = new ASTFileWriter(sFile);

                HandleLinesWithNoPositioning(astSubtitle608_Field1[i]);

                astWriter.ConvertToAST(astSubtitle608_Field1[i], 0, m_bIgnorePositioning);

                sFile = sOutFolder + "\\608CC" + i + "Field2.ast";

                astWriter = new ASTFileWriter(sFile);

                HandleLinesWithNoPositioning(astSubtitle608_Field2[i]);

                astWriter.ConvertToAST(astSubtitle608_Field2[i], 0, m_bIgnorePositioning);
            }

            astSubtitle608_XDS.MaxCols = m_i608MaxCols;

            if (astSubtitle608_XDS.properties.Count > 0 &&
                astSubtitle608_XDS.properties[astSubtitle608_XDS.properties.Count - 1].BeginTime == null)
            {
                astSubtitle608_XDS.properties[astSubtitle608_XDS.properties.Count - 1].BeginTime =
                    ConvertFrameToTime(m_iCurrentFrame);
            }

            SetEndTime(astSubtitle608_XDS, m_iNum608Text_XDS);

            // The XDS file is only created when there is at least one entry.
            if (astSubtitle608_XDS.properties.Count > 0)
            {
                sFile = sOutFolder + "\\XDS.ast";

                // Write the captions to an AST file
                var astWriter = new ASTFileWriter(sFile);
                astWriter.ConvertToAST(astSubtitle608_XDS, 0, m_bIgnorePositioning);
            }
        }

        private void HandleLinesWithNoPositioning(ASTSubtitle subtitle)
        {
            foreach (ASTSubtitleProperty property in subtitle.properties)
            {
                HandleUnknownPositioning(property);
            }
        }
        /// <summary>
        /// Only entries with both X and Y at -1 are moved to 0,0 with measurement unit 3. An entry
        /// with only one coordinate at -1 is left alone.
        /// </summary>
        private void HandleUnknownPositioning(ASTSubtitleProperty property)
        {
            if(property.X == -1 && property.Y == -1)
            {
                property.X = 0;
                property.Y = 0;
                property.PositioningMeasurementUnit = 3;
            }
        }
    }
}
