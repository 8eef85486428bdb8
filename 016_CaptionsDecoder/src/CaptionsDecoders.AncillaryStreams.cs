using System;
using System.IO;
using SubtitleConverter;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;

namespace Captions_Decoder
{
    public partial class CaptionsDecoders
    {
        /// <summary>
        /// Decodes caption data from an SMPTE 291 ancillary data stream held in an MXF file.
        /// </summary>
        public void DecodeMXFAncillaryStream()
        {
            // Any exception ends decoding silently, but the finally block still closes open
            // captions and writes output, so whatever was decoded up to the failure is kept.
            try
            {
                while ((!m_bFoundCaptions || m_bShowHiddenCaptions) && m_iPass < 2)
                {
                    // Each pass reopens the file, so reading restarts at byte 0, and the using
                    // block releases the handle at the end of the pass.
                    using (Stream sourceStream = File.OpenRead(m_sFilename))
                    {
                        // Each Read fills this chunk; fields that straddle two chunks are stitched
                        // together in BufferStore rather than here.
                        byte[] buffer = new byte[BUF_SIZE];

                        //holds a chunk of data that includes lots of surrounding bytes for this packet
                        byte[] BufferStore = new byte[65536];
                        // Allocated fresh for each CDP found in a line, sized by the packet's own
                        // length byte.
                        byte[] cdp_buffer = null;
                        int iCdpSize = -1;
                        int iPacketIndex = 0;
                        // Write position in BufferStore; it grows through one ancillary line's
                        // header fields and payload and returns to 0 once that line's payload has
                        // been searched for a CDP.
                        int iPacketStoreIndex = 0;
                        int iBufferStoreIndex = 0;
                        long lReadBytes = 0;

                        // Frame count restarts at 0 on every pass, so the caption times computed
                        // on a later pass do not continue from the earlier one.
                        m_iCurrentFrame = 0;
                        int iRetVal;
                        // Number of bytes of the current field that were already copied into
                        // BufferStore from the end of the previous chunk; the next chunk supplies
                        // only the rest. Example: a chunk ends with one byte of a two-byte count,
                        // so this becomes 1 and the next chunk contributes 2 - 1 = 1 byte.
                        int iPartialBufferOffSet = 0;

                        // Stages run NUMBER_OF_LINES, LINE_NUMBER, WRAPPING_TYPE,
                        // PAYLOAD_SAMPLE_CODING, PAYLOAD_SAMPLE_COUNT, PAYLOAD, then back to
                        // LINE_NUMBER for the next line, or to NUMBER_OF_LINES after the frame's
                        // last line.
                        ReadStage readStage = ReadStage.NUMBER_OF_LINES;
                        int iNumberOfLines = 0;
                        int iLineNumber = 0;
                        int iPayloadSize = 0;

                        int iTest = 0;

                        //read through the file, until we have captions to report, or all the file has been read (if boolean has passed)
                        while ((iRetVal = sourceStream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            // Only stage and partial-offset state survive between chunks; the
                            // index into the new chunk always starts at 0.
                            iBufferStoreIndex = 0;
                            lReadBytes += iRetVal;
                            // The stage blocks below are tried in sequence within one iteration,
                            // so several fields can be consumed at once when the chunk holds them;
                            // a block that lacks bytes saves the tail and moves the index to
                            // iRetVal, which ends this loop.
                            while (iBufferStoreIndex < iRetVal)
                            {
                                if (readStage == ReadStage.NUMBER_OF_LINES)
                                {
                                    // The count is taken whole only when enough of this chunk
                                    // remains; otherwise the else branch saves the leftover bytes
                                    // in BufferStore and records how many in iPartialBufferOffSet.
                                    if (iBufferStoreIndex <= iRetVal - 2 - iPartialBufferOffSet)
                                    {
                                        Buffer.BlockCopy(buffer, iBufferStoreIndex, BufferStore, iPacketStoreIndex, 2 - iPartialBufferOffSet);
                                        iBufferStoreIndex += 2 - iPartialBufferOffSet;
                                        iPacketStoreIndex += 2 - iPartialBufferOffSet;
                                        // The count is assembled from the last two bytes stored in
                                        // BufferStore, not from buffer, so a count split across
                                        // two chunks still reads correctly; the high byte is
                                        // scaled by EXTRA_LEADING_BUFFER_BYTES.
                                        iNumberOfLines = BufferStore[iPacketStoreIndex - 2] * EXTRA_LEADING_BUFFER_BYTES + BufferStore[iPacketStoreIndex - 1];
                                        // A zero count leaves the stage at NUMBER_OF_LINES, so the
                                        // next two bytes are read as a new count.
                                        if (iNumberOfLines > 0)
                                            readStage = ReadStage.LINE_NUMBER;
                                        iPartialBufferOffSet = 0;
                                    }
                                    else
                                    {
                                        // The chunk's remaining bytes are kept, and the index
                                        // reaches iRetVal so the next Read resumes this same
                                        // field.
                                        iPartialBufferOffSet = iRetVal - iBufferStoreIndex;
                                        Buffer.BlockCopy(buffer, iBufferStoreIndex, BufferStore, iPacketStoreIndex, iPartialBufferOffSet);
                                        iBufferStoreIndex += iPartialBufferOffSet;
                                        iPacketStoreIndex += iPartialBufferOffSet;
                                    }
                                }
                                if (readStage == ReadStage.LINE_NUMBER)
                                {
                                    if (iBufferStoreIndex <= iRetVal - 2 - iPartialBufferOffSet)
                                    {
                                        // The line number is taken big-endian straight from the
                                        // chunk; it only decides whether to move on to
                                        // WRAPPING_TYPE, and a zero value keeps this stage so the
                                        // next two bytes are tried as a line number.
                                        int iTmpLineNumber = (buffer[iBufferStoreIndex + 1] + buffer[iBufferStoreIndex] * EXTRA_LEADING_BUFFER_BYTES);
                                        Buffer.BlockCopy(buffer, iBufferStoreIndex, BufferStore, iPacketStoreIndex, 2 - iPartialBufferOffSet);
                                        iBufferStoreIndex += 2 - iPartialBufferOffSet;
                                        iPacketStoreIndex += 2 - iPartialBufferOffSet;
                                        if (iTmpLineNumber > 0)
                                            readStage = ReadStage.WRAPPING_TYPE;
                                        iPartialBufferOffSet = 0;
                                    }
                                    else
                                    {
                                        iPartialBufferOffSet = iRetVal - iBufferStoreIndex;
                                        Buffer.BlockCopy(buffer, iBufferStoreIndex, BufferStore, iPacketStoreIndex, iPartialBufferOffSet);
                                        iBufferStoreIndex += iPartialBufferOffSet;
                                        iPacketStoreIndex += iPartialBufferOffSet;
                                    }

                                }
                                // The wrapping-type byte is copied only so that BufferStore keeps
                                // the line's bytes contiguous for the later CDP search.
                                if (readStage == ReadStage.WRAPPING_TYPE && iBufferStoreIndex <= iRetVal - 1)
                                {
                                    Buffer.BlockCopy(buffer, iBufferStoreIndex, BufferStore, iPacketStoreIndex, 1);
                                    byte bTmp = buffer[iBufferStoreIndex];
                                    iBufferStoreIndex++;
                                    iPacketStoreIndex++;
                                    readStage = ReadStage.PAYLOAD_SAMPLE_CODING;
                                    iPartialBufferOffSet = 0;
                                }
                                // The sample-coding byte is likewise copied into BufferStore so
                                // the stored line stays in order.
                                if (readStage == ReadStage.PAYLOAD_SAMPLE_CODING && iBufferStoreIndex <= iRetVal - 1)
                                {
                                    Buffer.BlockCopy(buffer, iBufferStoreIndex, BufferStore, iPacketStoreIndex, 1);
                                    byte bTmp = buffer[iBufferStoreIndex];
                                    iBufferStoreIndex++;
                                    iPacketStoreIndex++;
                                    readStage = ReadStage.PAYLOAD_SAMPLE_COUNT;
                                    iPartialBufferOffSet = 0;
                                }
                                if (readStage == ReadStage.PAYLOAD_SAMPLE_COUNT)
                                {
                                    if (iBufferStoreIndex <= iRetVal - 2 - iPartialBufferOffSet)
                                    {
                                        Buffer.BlockCopy(buffer, iBufferStoreIndex, BufferStore, iPacketStoreIndex, 2 - iPartialBufferOffSet);
                                        iBufferStoreIndex += 2 - iPartialBufferOffSet;
                                        iPacketStoreIndex += 2 - iPartialBufferOffSet;
                                        // The payload length comes from the sample count, with the
                                        // same cross-chunk assembly as the line count.
                                        iPayloadSize = BufferStore[iPacketStoreIndex - 2] * EXTRA_LEADING_BUFFER_BYTES + BufferStore[iPacketStoreIndex - 1];
                                        if (iPayloadSize % 4 != 0)
                                            iPayloadSize += (4 - (iPayloadSize % 4));
                                        iPayloadSize += 8;
                                        readStage = ReadStage.PAYLOAD;
                                        iPartialBufferOffSet = 0;
                                    }
                                    else
                                    {
                                        iPartialBufferOffSet = iRetVal - iBufferStoreIndex;
                                        Buffer.BlockCopy(buffer, iBufferStoreIndex, BufferStore, iPacketStoreIndex, iPartialBufferOffSet);
                                        iBufferStoreIndex += iPartialBufferOffSet;
                                        iPacketStoreIndex += iPartialBufferOffSet;
                                    }
                                }
                                if (readStage == ReadStage.PAYLOAD)
                                {
                                    // The payload is processed only once all of it is in
                                    // BufferStore; a payload that spans chunks is accumulated
                                    // through the else branch first.
                                    if (iBufferStoreIndex <= iRetVal - iPayloadSize - iPartialBufferOffSet)
                                    {
                                        Buffer.BlockCopy(buffer, iBufferStoreIndex, BufferStore, iPacketStoreIndex, iPayloadSize - iPartialBufferOffSet);
                                        iBufferStoreIndex += iPayloadSize - iPartialBufferOffSet;
                                        iPacketStoreIndex += iPayloadSize - iPartialBufferOffSet;
                                        // The search covers the line's stored bytes from index 0
                                        // to the write position; the byte at the returned index is
                                        // used as the packet size, and the copy starts at that
                                        // same index.
                                        int? iTmpCDP = FindCDP(BufferStore, iPacketStoreIndex, 0);
                                        if (iTmpCDP.HasValue)
                                        {
                                            iCdpSize = BufferStore[iTmpCDP.Value];
                                            cdp_buffer = new byte[iCdpSize];
                                            // Packets of size 2 or less are not decoded, but the
                                            // line still counts toward the frame's line total
                                            // below.
                                            if (iCdpSize > 2)
                                            {
                                                iPacketIndex = iCdpSize;
                                                Buffer.BlockCopy(BufferStore, iTmpCDP.Value, cdp_buffer, 0, iPacketIndex);
                                                ProcessCDP(cdp_buffer);
                                            }
                                        }
                                        // The store is emptied for the next line. Frames are
                                        // counted here per group of iNumberOfLines lines, not per
                                        // CDP found.
                                        iPacketStoreIndex = 0;
                                        iLineNumber++;
                                        if (iLineNumber == iNumberOfLines)
                                        {
                                            readStage = ReadStage.NUMBER_OF_LINES;
                                            iLineNumber = 0;
                                            iNumberOfLines = 0;
                                            m_iCurrentFrame++;
                                        }
                                        else
                                        {
                                            readStage = ReadStage.LINE_NUMBER;
                                        }
                                        iPartialBufferOffSet = 0;
                                    }
                                    else
                                    {
                                        iPartialBufferOffSet = iRetVal - iBufferStoreIndex;
                                        Buffer.BlockCopy(buffer, iBufferStoreIndex, BufferStore, iPacketStoreIndex, iPartialBufferOffSet);
                                        iBufferStoreIndex += iPartialBufferOffSet;
                                        iPacketStoreIndex += iPartialBufferOffSet;
                                    }
                                }
                                iTest++;
                            }
                        }

                    }
                    if (!m_bFoundCaptions || m_bShowHiddenCaptions)
                        m_iPass++;
                }
            }
            catch (ArgumentException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                // After N complete frames m_iCurrentFrame holds N; stepping back to N - 1 makes
                // the end times below use the index of the last frame read.
                m_iCurrentFrame--;
                // Closes any open caption in both fields and sets end times on entries 0 and 1 of
                // each field's subtitle arrays.
                for (int i = 0; i < 2; ++i)
                {
                    EndCaption(CC_TYPE.NTSC_CC_FIELD1);
                    SetEndTime(astSubtitle608_Field1[i], m_iNum608Text_Field1[i]);
                    EndCaption(CC_TYPE.NTSC_CC_FIELD2);
                    SetEndTime(astSubtitle608_Field2[i], m_iNum608Text_Field2[i]);
                }

                // The XDS flag routes the field-2 EndCaption to the XDS entry; an XDS entry still
                // open (null or "-1") is first given the last frame's time.
                this.m_bProcessingXDS = true;
                if (this.currentSubtitleProperty608_XDS.EndTime == null || this.currentSubtitleProperty608_XDS.EndTime == "-1")
                    this.currentSubtitleProperty608_XDS.EndTime = ConvertFrameToTime(m_iCurrentFrame);
                this.EndCaption(CC_TYPE.NTSC_CC_FIELD2);
                this.m_bProcessingXDS = false;

                // Writes every caption collected from all passes.
                WriteSCTE128CaptionsToASTFiles(null, null);
            }
        }

        /// <summary>
        /// Finds CDPs anywhere in the file by their two header ID bytes, decodes each complete
        /// packet as one frame, rereads the file for a second pass if nothing was found, then
        /// closes and writes captions the same way as the MXF decoder but without the XDS step or
        /// the frame step-back.
        /// </summary>
        public void DecodeGenericAncillaryStream()
        {
            try
            {
                // Unlike the MXF decoder, showing hidden captions does not extend the passes here.
                while (!m_bFoundCaptions && m_iPass < 2)
                {
                    using (Stream sourceStream = File.OpenRead(m_sFilename))
                    {
                        byte[] buffer = new byte[BUF_SIZE];

                        //holds a single CDP packet together, which may or may not span multiple buffers
                        byte[] cdp_buffer = null;
                        // -1 means the length byte of the current packet has not been read yet.
                        int iCDPLength = -1;
                        // Counts bytes copied into cdp_buffer after its two header bytes; the
                        // packet is complete when this equals iCDPLength - 2.
                        int iPacketIndex = 0;
                        int iRetVal;
                        // Passed by reference to FindCDP and declared outside the read loop, so
                        // whatever FindCDP stores here persists across chunks within a pass.
                        byte _end_of_cdp_header_id = 0;

                        m_iCurrentFrame = 0;
                        // FindCDP leaves the index on the length byte, so the header bytes are
                        // written back into positions 0 and 1 to give ProcessCDP a packet that
                        // starts with its header.
                        const byte Cdp_HeaderId_b0 = 0x96;
                        const byte Cdp_HeaderId_b1 = 0x69;

                        m_stage = Stage.SEARCH_CDO_IDENTIFIER;

                        //read through the file, until we have captions to report, or all the file has been read (if boolean has passed)
                        while ((iRetVal = sourceStream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            int iBufferIndex = 0;
                            while (iBufferIndex < iRetVal)
                            {
                                // This branch continues a packet whose bytes ran past the previous
                                // chunk; if the header matched at the very end of that chunk, the
                                // length byte is read here instead (iCDPLength still -1).
                                if (m_stage == Stage.PROCESSING_CDP)
                                {
                                    if (iCDPLength == -1)
                                    {
                                        // The length counts the whole packet including the two
                                        // header bytes, so iCDPLength - 2 bytes are copied,
                                        // starting with the length byte itself. Example: length 73
                                        // gives a 73-byte array with the header at 0 and 1 and 71
                                        // copied bytes.
                                        iCDPLength = buffer[iBufferIndex];
                                        cdp_buffer = new byte[iCDPLength];
                                        if (iCDPLength > 2)
                                        {
                                            cdp_buffer[0] = Cdp_HeaderId_b0;
                                            cdp_buffer[1] = Cdp_HeaderId_b1;
                                        }
                                        else if (iCDPLength < 2)
                                        {
                                            // A length below 2 abandons the packet: that byte is
                                            // skipped and the search resumes. A length of exactly
                                            // 2 copies nothing, and the completion check below
                                            // hands ProcessCDP only the two header bytes, which it
                                            // returns from at its first bounds check.
                                            iBufferIndex += 1;
                                            m_stage = Stage.NONE;
                                            iCDPLength = -1;
                                        }
                                    }
                                    // Copying resumes at iPacketIndex + 2. Example: length 73 with
                                    // 40 bytes left in this chunk copies 40, and the remaining 31
                                    // come from the next chunk.
                                    if (iPacketIndex < iCDPLength - 2)
                                    {
                                        int iNumBytesToCopy = Math.Min(iCDPLength - iPacketIndex - 2, iRetVal - iBufferIndex); //number of bytes we can copy is limited by both cdp_buffer and source buffer we are copying from
                                        Buffer.BlockCopy(buffer, iBufferIndex, cdp_buffer, iPacketIndex + 2, iNumBytesToCopy);
                                        iPacketIndex += iNumBytesToCopy;
                                        iBufferIndex += iNumBytesToCopy;
                                    }
                                }
                                else if (FindCDP(buffer, iRetVal, ref iBufferIndex, ref _end_of_cdp_header_id))
                                {
                                    // A header match switches to packet assembly; if the match
                                    // ends the chunk, the length byte is read at the start of the
                                    // next chunk instead.
                                    m_stage = Stage.PROCESSING_CDP;
                                    if (iBufferIndex < iRetVal)
                                    {
                                        iCDPLength = buffer[iBufferIndex];
                                        cdp_buffer = new byte[iCDPLength];
                                        if (iCDPLength > 2)
                                        {
                                            cdp_buffer[0] = Cdp_HeaderId_b0;
                                            cdp_buffer[1] = Cdp_HeaderId_b1;
                                            // The first chunk of the packet is the smaller of the
                                            // packet's remaining length and the bytes left in this
                                            // chunk.
                                            iPacketIndex = Math.Min(iCDPLength - 2, iRetVal - iBufferIndex);
                                            Buffer.BlockCopy(buffer, iBufferIndex, cdp_buffer, 2, iPacketIndex);
                                            iBufferIndex += iPacketIndex;
                                        }
                                        else
                                        {
                                            iBufferIndex += 1;
                                            m_stage = Stage.NONE;
                                            iCDPLength = -1;
                                        }
                                    }
                                }

                                // Once the packet is whole, state is reset before decoding so the
                                // next search starts fresh; every completed packet counts as one
                                // frame.
                                if (m_stage == Stage.PROCESSING_CDP && iPacketIndex == iCDPLength - 2)
                                {
                                    m_stage = Stage.SEARCH_CDO_IDENTIFIER;
                                    iCDPLength = -1;
                                    iPacketIndex = 0;

                                    // ProcessCDP may set m_bFoundCaptions, which decides whether a
                                    // second pass runs.
                                    ProcessCDP(cdp_buffer);
                                    m_iCurrentFrame += 1;
                                }
                            }
                        }
                    }
                    // Without any captions the pass number advances, and ProcessCDP then accepts
                    // packets lacking service info on the next pass.
                    if (!m_bFoundCaptions)
                        m_iPass++;
                }
            }
            catch (ArgumentException)
            {
            }
            catch (Exception)
            {
            }
            finally
            {
                // Closes any open caption in both fields and sets end times on entries 0 and 1 of
                // the field arrays.
                for (int i = 0; i < 2; ++i)
                {
                    EndCaption(CC_TYPE.NTSC_CC_FIELD1);
                    SetEndTime(astSubtitle608_Field1[i], m_iNum608Text_Field1[i]);
                    EndCaption(CC_TYPE.NTSC_CC_FIELD2);
                    SetEndTime(astSubtitle608_Field2[i], m_iNum608Text_Field2[i]);
                }

                // Writes the captions gathered by the passes.
                WriteSCTE128CaptionsToASTFiles(null, null);
            }
        }

        /// <summary>
        /// Probes the start of the file for caption-bearing CDPs with the same assembly steps as
        /// DecodeGenericAncillaryStream, passing each packet through ProcessCDP under the current
        /// m_iPass, and returns m_bFoundCaptions. It stops after the chunk in which captions are
        /// found or once the given percentage of the file has been scanned.
        /// </summary>
        public bool FileContainsCDP(int iMaxFilePercentToSearch)
        {
            // Cleared first so the result reflects only this scan.
            m_bFoundCaptions = false;

            try
            {
                FileInfo fi = new FileInfo(m_sFilename);
                long filesize = fi.Length;

                using (Stream sourceStream = File.OpenRead(m_sFilename))
                {
                    byte[] buffer = new byte[BUF_SIZE];

                    //holds a single CDP packet together, which may or may not span multiple buffers
                    byte[] cdp_buffer = null;
                    int iCDPLength = -1;
                    int iPacketIndex = 0;
                    int iBufferIndex;
                    int iRetVal;
                    byte _end_of_cdp_header_id = 0;

                    m_iCurrentFrame = 0;
                    const byte Cdp_HeaderId_b0 = 0x96;
                    const byte Cdp_HeaderId_b1 = 0x69;

                    m_stage = Stage.SEARCH_CDO_IDENTIFIER;
                    long lReadBytes = 0;

                    //read through the file, until we have captions to report, or all the file has been read (if boolean has passed)
                    while (!m_bFoundCaptions && (iRetVal = sourceStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        // Example: for a 1,000,000-byte file and a limit of 10, any chunk that
                        // starts before byte 100,000 is scanned in full, and the first chunk
                        // starting at or after it stops the scan. A limit of 0 stops on the first
                        // chunk and returns false, and an empty file never enters the loop.
                        lReadBytes += iRetVal;

                        // Percentage of the source file read before this read.
                        double readPercentage = (double)(lReadBytes - iRetVal) / (double)filesize * 100;

                        // maximum percertage search already exceeded, jump out...
                        if ((int)readPercentage >= iMaxFilePercentToSearch)
                            break;

                        // The found flag is checked only before each Read, so the rest of the
                        // chunk where captions were found is still processed.
                        iBufferIndex = 0;
                        while (iBufferIndex < iRetVal)
                        {
                            // Same continuation step as in DecodeGenericAncillaryStream, for a
                            // packet spanning chunks.
                            if (m_stage == Stage.PROCESSING_CDP)
                            {
                                if (iCDPLength == -1)
                                {
                                    iCDPLength = buffer[iBufferIndex];
                                    cdp_buffer = new byte[iCDPLength];
                                    if (iCDPLength > 2)
                                    {
                                        cdp_buffer[0] = Cdp_HeaderId_b0;
                                        cdp_buffer[1] = Cdp_HeaderId_b1;
                                    }
                                    else if (iCDPLength < 2)
                                    {
                                        iBufferIndex += 1;
                                        m_stage = Stage.NONE;
                                        iCDPLength = -1;
                                    }
                                }
                                if (iPacketIndex < iCDPLength - 2)
                                {
                                    int iNumBytesToCopy = Math.Min(iCDPLength - iPacketIndex - 2, iRetVal - iBufferIndex); //number of bytes we can copy is limited by both cdp_buffer and source buffer we are copying from
                                    Buffer.BlockCopy(buffer, iBufferIndex, cdp_buffer, iPacketIndex + 2, iNumBytesToCopy);
                                    iPacketIndex += iNumBytesToCopy;
                                    iBufferIndex += iNumBytesToCopy;
                                }
                            }
                            else if (FindCDP(buffer, iRetVal, ref iBufferIndex, ref _end_of_cdp_header_id))
                            {
                                // A header match starts packet assembly; the length byte is read
                                // now if it is in this chunk.
                                m_stage = Stage.PROCESSING_CDP;
                                if (iBufferIndex < iRetVal)
                                {
                                    iCDPLength = buffer[iBufferIndex];
                                    cdp_buffer = new byte[iCDPLength];
                                    if (iCDPLength > 2)
                                    {
                                        cdp_buffer[0] = Cdp_HeaderId_b0;
                                        cdp_buffer[1] = Cdp_HeaderId_b1;
                                        iPacketIndex = Math.Min(iCDPLength - 2, iRetVal - iBufferIndex);
                                        Buffer.BlockCopy(buffer, iBufferIndex, cdp_buffer, 2, iPacketIndex);
                                        iBufferIndex += iPacketIndex;
                                    }
                                    else
                                    {
                                        iBufferIndex += 1;
                                        m_stage = Stage.NONE;
                                        iCDPLength = -1;
                                    }
                                }
                            }

                            // A complete packet is decoded right away; ProcessCDP sets
                            // m_bFoundCaptions, which ends the outer loop.
                            if (m_stage == Stage.PROCESSING_CDP && iPacketIndex == iCDPLength - 2)
                            {
                                m_stage = Stage.SEARCH_CDO_IDENTIFIER;
                                iCDPLength = -1;
                                iPacketIndex = 0;

                                ProcessCDP(cdp_buffer);
                                m_iCurrentFrame += 1;
                            }
                        }
                    }

                }
            }
            catch (ArgumentException)
            {

            }
            catch (Exception)
            { }

            // Exceptions, including a missing file when its length is read, are swallowed, so the
            // result is then false unless a packet had already set the flag.
            return m_bFoundCaptions;

        }

        /// <summary>
        /// Single-pass GXF decoder that can follow a file still being written. It searches for
        /// pattern2, checks a fixed signature after it, reads a length-prefixed run of two-byte
        /// samples and keeps every other byte as the CDP. When iTimeOutSecs is given, it keeps
        /// polling for new bytes at end of file until that many seconds pass without data.
        /// </summary>
        public void DecodeGXFStream(double dblFrameRate, int iTimeOutSecs = -1, bool bOutputProgress = false)
        {
            m_dblFramRate = dblFrameRate;
            int iPercentage = 0;

            try
            {
                FileInfo fi = new FileInfo(m_sFilename);
                long filesize = fi.Length;

                using (FileStream fsSource = File.Open(m_sFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    // The extra EXTRA_LEADING_BUFFER_BYTES leave room for carried-over bytes at
                    // the front plus a full BUF_SIZE read; the carry-over must stay within that
                    // margin.
                    int iBufferSize = BUF_SIZE + EXTRA_LEADING_BUFFER_BYTES;
                    byte[] buffer = new byte[iBufferSize];
                    int iBytesRead = 0;
                    long iCount = 0;
                    int iOffset = 0;
                    int iBytesRemaining = 0;
                    // dtStart is reset on every successful read, so the timeout counts from the
                    // last data received; dtStart2 marks when the file size last changed, for
                    // progress messages.
                    DateTime dtStart = DateTime.Now;
                    DateTime dtStart2 = dtStart;

                    GXFStage stage = GXFStage.FIND_PAYLOAD;

                    byte[] pattern = { 0x76, 0x49, 0x53, 0x54 };
                    byte[] pattern2 = { 0x70, 0x79, 0x6C, 0x64 };
                    byte[] pattern3 = { 0x96, 0x69 };
                    byte[] pattern4 = { 0x96, 0x02, 0x69, 0x02 };

                    // Defines a timeout, in seconds, indicating how long (if at all)
                    // the the EOF can be hold off while waiting for additional bytes 
                    // to stream.
                    //
                    // If no value is passed, no timeout is assumed - EOF means EOF.
                    bool bNoStreaming = false;
                    if (iTimeOutSecs == -1)
                        bNoStreaming = true;

                    // Pass 1 makes ProcessCDP accept packets without service info; this method
                    // never runs a second pass.
                    m_iPass = 1;
                    m_iCurrentFrame = 0;

                    // With iTimeOutSecs = -1 the time bound is -1000 ms and is never met, so only
                    // bNoStreaming keeps the loop going for a single pass. With a timeout of 10,
                    // reading retries at end of file until 10 s pass since the last data.
                    while (DateTime.Now.Subtract(dtStart).TotalMilliseconds < (iTimeOutSecs * 1000.0) || bNoStreaming)
                    {
                        // New data is read in after any bytes carried over from the previous
                        // chunk.
                        while ((iBytesRead = fsSource.Read(buffer, iBytesRemaining, BUF_SIZE)) > 0)
                        {
                            dtStart = DateTime.Now;

                            iCount += iBytesRead;

                            if (bOutputProgress)
                            {
                                // The percentage uses the size known at start, or the size
                                // refreshed below while streaming.
                                iPercentage = (int)((double)iCount / (double)filesize * 100);

                                if (iTimeOutSecs == -1)
                                {
                                    Console.WriteLine("Decoding=" + iPercentage.ToString() + "%");
                                }
                                else
                                {
                                    // The file's length is re-read so growth can be detected while
                                    // it is still being written.
                                    long lastFileSize = filesize;

                                    fi = new FileInfo(m_sFilename);
                                    filesize = fi.Length;

                                    if (lastFileSize != filesize)
                                    {
                                        dtStart2 = DateTime.Now;
                                        Console.WriteLine(iCount.ToString() + " Streaming");
                                    }
                                    else
                                    {
                                        // "Streaming" is printed while the file grew within the
                                        // last 5 s; a percentage is printed once it has stayed the
                                        // same size longer.
                                        if (DateTime.Now.Subtract(dtStart2).TotalMilliseconds > 5000)
                                        {
                                            Console.WriteLine("Decoding=" + iPercentage.ToString() + "%");
                                        }
                                        else
                                        {
                                            Console.WriteLine(iCount.ToString() + " Streaming");
                                        }
                                    }
                                }
                            }

                            iOffset = 0;
                            // The carried bytes sit at the start of buffer, so they are counted
                            // together with the new ones.
                            iBytesRead += iBytesRemaining;
                            iBytesRemaining = 0;

                            // The loop ends when a stage needs more bytes than remain
                            // (iBytesRemaining set) or the chunk is used up.
                            while (iBytesRemaining == 0 && iOffset < iBytesRead)
                            {
                                switch (stage)
                                {

                                    case GXFStage.FIND_PAYLOAD:
                                        // On a miss, the last pattern2.Length bytes are carried
                                        // into the next chunk so a pattern split across chunks can
                                        // still match.
                                        if (findPattern(buffer, iBytesRead, pattern2, ref iOffset))
                                        {
                                            stage = GXFStage.FIND610101;
                                        }
                                        else
                                        {
                                            iBytesRemaining = pattern2.Length;
                                        }
                                        break;

                                    case GXFStage.FIND610101:
                                        // Make sure we have enough buffer remaining to complete the given op
                                        if ((iBytesRead - iOffset) < 14)
                                        {
                                            // Fewer than 14 bytes from iOffset: the rest of the
                                            // chunk is carried over and this stage retries once
                                            // more data has been read.
                                            iBytesRemaining = iBytesRead - iOffset;
                                            iOffset = iBytesRead;
                                            break;
                                        }
                                        // Bytes 4 to 7 must match a fixed signature, and bytes 10
                                        // and 12 must hold the two CDP header ID bytes, one in
                                        // every other byte; on a match, iOffset moves 14 bytes to
                                        // the length sample.
                                        if (buffer[iOffset + 4] == 0x61 && buffer[iOffset + 5] == 0x01 && buffer[iOffset + 6] == 0x01 && buffer[iOffset + 7] == 0x01 && buffer[iOffset + 10] == 0x96 && buffer[iOffset + 12] == 0x69)
                                        {
                                            stage = GXFStage.PROCESSING_CDP;
                                            iOffset += 14;
                                        }
                                        else
                                        {
                                            stage = GXFStage.FIND_PAYLOAD;
                                        }
                                        break;

                                    case GXFStage.PROCESSING_CDP:
                                        // The length byte counts CDP bytes, and each takes a
                                        // two-byte sample, so it is doubled. Example: 73 gives 146
                                        // bytes.
                                        int ilength = (buffer[iOffset]) * 2;

                                        // The whole sample run must be in the chunk; otherwise the
                                        // rest is carried over and the same length is read again
                                        // after the next Read.
                                        if ((iBytesRead - iOffset) < ilength)
                                        {
                                            iBytesRemaining = iBytesRead - iOffset;
                                            iOffset = iBytesRead;
                                        }
                                        else
                                        {
                                            // The four header samples are written first, so
                                            // even-indexed bytes 0 and 2 carry the two header ID
                                            // bytes.
                                            byte[] data = new byte[ilength];
                                            data[0] = 0x96;
                                            data[1] = 0x02;
                                            data[2] = 0x69;
                                            data[3] = 0x02;
                                            // Copying starts at the length sample and fills the
                                            // rest of data. Example: 146 - 4 = 142 bytes.
                                            Buffer.BlockCopy(buffer, iOffset, data, 4, ilength - 4);
                                            iOffset += ilength - 4;
                                            // Keeping only the even-indexed bytes halves the run
                                            // back to the CDP. Example: 146 bytes give a 73-byte
                                            // packet that starts with the header ID and length.
                                            int iNumBytesToCopy = data.Length / 2;
                                            byte[] cdp_data = new byte[iNumBytesToCopy];
                                            for (int iBufferIndex = 0; iBufferIndex < iNumBytesToCopy; iBufferIndex++)
                                            {
                                                cdp_data[iBufferIndex] = data[iBufferIndex * 2];
                                            }
                                            ProcessCDP(cdp_data);
                                            m_iCurrentFrame += 1;

                                            stage = GXFStage.FIND_PAYLOAD;
                                        }
                                        break;
                                }
                                // Carried bytes move to the front of buffer, where the next Read
                                // appends after them.
                                if (iBytesRemaining > 0)
                                {
                                    Buffer.BlockCopy(buffer, iBytesRead - iBytesRemaining, buffer, 0, iBytesRemaining);
                                }
                            }
                        }

                        // Without a timeout this ends the outer loop after the first end of file.
                        if (iTimeOutSecs == -1)
                            bNoStreaming = false;
                    }
                }
            }
            catch (Exception)
            { }
            finally
            {
                // Closes any open caption in both fields and sets end times on entries 0 and 1 of
                // the field arrays, even after an exception.
                for (int i = 0; i < 2; ++i)
                {
                    EndCaption(CC_TYPE.NTSC_CC_FIELD1);
                    SetEndTime(astSubtitle608_Field1[i], m_iNum608Text_Field1[i]);
                    EndCaption(CC_TYPE.NTSC_CC_FIELD2);
                    SetEndTime(astSubtitle608_Field2[i], m_iNum608Text_Field2[i]);
                }

                WriteSCTE128CaptionsToASTFiles(null, null);
            }

        }

        /// <summary>
        /// Searches within a GXF file for buffers that contain a match of Anc Data.
        /// 
        /// Once found, it pulls the CDP data out and passes it to the processor
        /// </summary>
        public void DecodeGXFStream()
        {
            // Multi-pass GXF scan with stages FIND_PAYLOAD, FIND610101, FIND9669 and
            // PROCESSING_CDP. It rereads the file while no captions are found and m_iPass is below
            // 2, and unlike the overload above it carries no bytes between chunks.
            while (!m_bFoundCaptions && m_iPass < 2)
            {
                using (Stream sourceStream = File.OpenRead(m_sFilename))
                {
                    byte[] buffer = new byte[BUF_SIZE];

                    //holds a single CDP packet together, which may or may not span multiple buffers
                    byte[] cdp_buffer = null;
                    int iCDPLength = -1;
                    int iPacketIndex = 0;
                    int iRetVal;

                    m_iCurrentFrame = 0;
                    // The header is written as four bytes because each CDP byte is held as a
                    // two-byte sample; taking every other byte later leaves the two header ID
                    // bytes.
                    const byte Cdp_HeaderId_b0 = 0x96;
                    const byte Cdp_HeaderId_b1 = 0x02;
                    const byte Cdp_HeaderId_b2 = 0x69;
                    const byte Cdp_HeaderId_b3 = 0x02;

                    GXFStage stage = GXFStage.FIND_PAYLOAD;

                    byte[] pattern = { 0x76, 0x49, 0x53, 0x54 };
                    byte[] pattern2 = { 0x70, 0x79, 0x6C, 0x64 };
                    byte[] pattern3 = { 0x96, 0x69 };
                    byte[] pattern4 = { 0x96, 0x02, 0x69, 0x02 };

                    //read through the file, until we have captions to report, or all the file has been read (if boolean has passed)
                    while ((iRetVal = sourceStream.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        int iBufferIndex = 0;
                        while (iBufferIndex < iRetVal)
                        {
                            // When the stage holds the enum's zero value, it is set to
                            // FIND_PAYLOAD and the rest of this chunk is skipped, because break
                            // leaves the while loop, not a switch.
                            if (stage == 0)
                            {
                                stage = GXFStage.FIND_PAYLOAD;
                                break;
                            }

                            switch (stage)
                            {

                                case GXFStage.FIND_PAYLOAD:
                                    // On a miss the index moves one byte and the stage becomes
                                    // NONE.
                                    if (findPattern(buffer, iRetVal, pattern2, ref iBufferIndex))
                                    {
                                        stage = GXFStage.FIND610101;
                                    }
                                    else
                                    {
                                        iBufferIndex++;
                                        stage = GXFStage.NONE;
                                    }
                                    break;

                                case GXFStage.FIND610101:
                                    // The signature check reads up to index + 7; when that would
                                    // pass the chunk's end, the rest of the chunk is dropped and
                                    // the search restarts in the next chunk.
                                    if (iBufferIndex + 7 >= iRetVal)
                                    {
                                        stage = GXFStage.FIND_PAYLOAD;
                                        iBufferIndex = iRetVal;
                                    }
                                    else if (buffer[iBufferIndex + 4] == 0x61 && buffer[iBufferIndex + 5] == 0x01 && buffer[iBufferIndex + 6] == 0x01 && buffer[iBufferIndex + 7] == 0x01)
                                    {
                                        // After the signature, the four-byte header pattern4 is
                                        // searched for before any length is read.
                                        stage = GXFStage.FIND9669;
                                        iBufferIndex += 4;
                                    }
                                    else
                                    {
                                        stage = GXFStage.FIND_PAYLOAD;
                                    }
                                    break;

                                case GXFStage.FIND9669:
                                    // A missing header sends the scan back to searching for
                                    // pattern2.
                                    if (findPattern(buffer, iRetVal, pattern4, ref iBufferIndex))
                                    {
                                        stage = GXFStage.PROCESSING_CDP;
                                    }
                                    else
                                    {
                                        stage = GXFStage.FIND_PAYLOAD;
                                    }
                                    break;

                                case GXFStage.PROCESSING_CDP:
                                    if (iCDPLength == -1)
                                    {
                                        // The doubled length counts the two-byte samples; the four
                                        // header bytes are pre-filled and iCDPLength - 4 bytes are
                                        // copied across one or more chunks.
                                        iCDPLength = buffer[iBufferIndex] * 2;
                                        cdp_buffer = new byte[iCDPLength];
                                        if (iCDPLength > 4)
                                        {
                                            cdp_buffer[0] = Cdp_HeaderId_b0;
                                            cdp_buffer[1] = Cdp_HeaderId_b1;
                                            cdp_buffer[2] = Cdp_HeaderId_b2;
                                            cdp_buffer[3] = Cdp_HeaderId_b3;
                                        }
                                        else if (iCDPLength < 4)
                                        {
                                            // Lengths under 4 abandon the packet. A length of
                                            // exactly 4 copies nothing, and the next iteration
                                            // completes a two-byte CDP that ProcessCDP rejects at
                                            // its first bounds check.
                                            stage = GXFStage.FIND_PAYLOAD;
                                            iCDPLength = -1;
                                        }
                                    }
                                    else if (iPacketIndex < iCDPLength - 4)
                                    {
                                        int iNumBytesToCopy = Math.Min(iCDPLength - iPacketIndex - 4, iRetVal - iBufferIndex);
                                        Buffer.BlockCopy(buffer, iBufferIndex, cdp_buffer, iPacketIndex + 4, iNumBytesToCopy);
                                        iPacketIndex += iNumBytesToCopy;
                                        iBufferIndex += iNumBytesToCopy;
                                    }
                                    else if (iPacketIndex == iCDPLength - 4)
                                    {
                                        // A complete run resets state, keeps every other byte (146
                                        // bytes give 73) and decodes the result as one frame.
                                        stage = GXFStage.FIND_PAYLOAD;
                                        iCDPLength = -1;
                                        iPacketIndex = 0;
                                        int iNumBytesToCopy = cdp_buffer.Length / 2;
                                        byte[] cdp_data = new byte[iNumBytesToCopy];
                                        for (int iBufferCounter = 0; iBufferCounter < iNumBytesToCopy; iBufferCounter++)
                                        {
                                            cdp_data[iBufferCounter] = cdp_buffer[iBufferCounter * 2];
                                        }
                                        ProcessCDP(cdp_data);
                                        m_iCurrentFrame += 1;
                                    }
                                    break;

                                case GXFStage.NONE:
                                    break;
                            }
                        }
                    }
                }
                // The pass advances only when no captions were found, so ProcessCDP then accepts
                // packets without service info.
                if (!m_bFoundCaptions)
                    m_iPass++;
            }
            // Runs after the passes with no try block around it, so an exception during reading
            // skips this step and the write below.
            for (int i = 0; i < 2; ++i)
            {
                EndCaption(CC_TYPE.NTSC_CC_FIELD1);
                SetEndTime(astSubtitle608_Field1[i], m_iNum608Text_Field1[i]);
                EndCaption(CC_TYPE.NTSC_CC_FIELD2);
                SetEndTime(astSubtitle608_Field2[i], m_iNum608Text_Field2[i]);
            }

            WriteSCTE128CaptionsToASTFiles(null, null);
        }

        /// <summary>
        /// Determines if the passed buffer holds sufficient allocation to 
        /// request a buffer data sample at a given index.
        /// </summary>
        bool EnsureBounds(byte[] buffer, int iIndex)
        {
            // True when iIndex is a valid index for iIndex of 0 or more. Example: for a 7-byte
            // array, 6 passes and 7 fails.
            if (buffer.Length < iIndex + 1)
                return false;

            return true;
        }

        /// <summary>
        /// Parses one CDP: frame rate, flags, the sequence counter, then the optional timecode,
        /// cc_data and service sections in that order, with each read guarded by EnsureBounds. It
        /// returns 0 for a packet too short for its header or with a failed timecode, otherwise a
        /// status set by the sequence checks and overridden by the cc_data parse.
        /// </summary>
        int ProcessCDP(byte[] cdp_buffer)
        {
            int iRetVal = 0;

            // 0x96 0x69			// Header ID
            // cdp_length			// Counting all bytes between cdp_length and checksum, inclusive. Mask off top two bits to get full count of buffer length not including checksum.
            // cdp_framerate = top four bits
            // reserved = bottom four bits
            // ccdata_present[24] = fine for now
            if (!EnsureBounds(cdp_buffer, 3))
                return 0;

            // Stores the frame-rate value decoded by GetFrameRate from the header's frame-rate
            // byte on the instance.
            m_frameRateNumeratorDenominator = GetFrameRate(cdp_buffer[CDP_FRAME_RATE_INDEX]);

            if (!EnsureBounds(cdp_buffer, 4))
                return 0;

            byte Flags = cdp_buffer[CDP_FLAGS_INDEX];

            // Process flags...
            // 7 = timecode
            // 6 = cc_data
            // 5 = svc_info
            // 4 = future_use
            // 2 = cdp_header_sequence_cntr
            // 1 = packet_footer
            bool bTimeCode = (Flags.IsBitSet(7));
            bool bCCData = (Flags.IsBitSet(6));
            bool bServices = (Flags.IsBitSet(5));

            bool bFutureUse = (Flags.IsBitSet(4));
            bool bReserved = (Flags.IsBitSet(3));
            bool b2ByteBlock = (Flags.IsBitSet(2));
            bool bFooter = (Flags.IsBitSet(1));

            if (!EnsureBounds(cdp_buffer, 6))
                return 0;
            // Big-endian 16-bit counter. Example: bytes 0x01 and 0x02 give 258; after 257 the
            // packets are in sequence, and any other value sets m_b2Sequences.
            int iHeaderSequence = cdp_buffer[CDP_HDR_SEQUENCE_CONTR_INDEX] * 256 + cdp_buffer[6];

            // The first packet ever seen gives status 1. After a gap, m_b2Sequences stays set
            // within this code and every later packet gives 2; a consecutive packet with no
            // earlier gap gives 0.
            if (m_iStreamSequence == -1)
                iRetVal = 1;    //only the first block has valid data
            else if (m_iStreamSequence + 1 != iHeaderSequence)
                m_b2Sequences = true;

            if (m_b2Sequences)
                iRetVal = 2;    //all blocks after the first have valid data


            m_iStreamSequence = iHeaderSequence;

            // Offset 7 is the first byte after the fixed header read above; each section parser
            // advances it by reference.
            int iOffset = 7;

            if (bTimeCode)
            {
                // A timecode that cannot be parsed aborts the packet, so neither cc_data nor
                // services are read.
                if (!ProcessTimecode(cdp_buffer, ref iOffset))
                {
                    return 0;
                }
            }

            // cc_data is parsed only for packets with the footer flag, or for any packet when
            // hidden captions are shown.
            if (bFooter || m_bShowHiddenCaptions)
            {
                // Pass 0 takes only packets with the service-info flag and pass 1 only packets
                // without it, so a file with no service-info packets yields nothing on pass 0 and
                // the decoders' second pass picks it up.
                if (((m_iPass == 0) && bServices) | ((m_iPass == 1) && !bServices))
                {
                    if (bCCData)
                    {
                        // The flag is set before parsing, so a packet whose cc_data fails its
                        // bounds checks still counts as found.
                        m_bFoundCaptions = true;
                        if (!ProcessData(cdp_buffer, ref iOffset, true))
                        {
                            iRetVal = 0;
                        }
                        else
                        {
                            iRetVal = 1;
                        }
                    }
                }
            }

            // When a packet's service info parses, it sets the language on the current 708
            // service.
            if (bServices)
            {
                if (!ProcesService(cdp_buffer, ref iOffset))
                {
                    return iRetVal;
                }
            }

            // Running out of bytes at the footer or checksum keeps the status already computed,
            // since the caption data has been handled by then.
            if (!EnsureBounds(cdp_buffer, iOffset))
                return iRetVal;
            byte bFooterByte = cdp_buffer[iOffset];
            iOffset++;

            if (!EnsureBounds(cdp_buffer, iOffset + 1))
                return iRetVal;

            // Skip the checksum
            byte bChecksumByte1 = cdp_buffer[iOffset];
            byte bChecksumByte2 = cdp_buffer[iOffset + 1];
            iOffset += 2;

            return iRetVal;
        }

        /// <summary>
        /// Reads the svc_info section: a first byte, a count byte, then one 7-byte entry per
        /// service. Each entry with any nonzero byte in its last six contributes its first three as
        /// language letters. The letters of all entries are concatenated, trimmed and stored on the
        /// current 708 service, or "Unknown" if empty; a bounds failure leaves the language
        /// unchanged.
        /// </summary>
        bool ProcesService(byte[] cdp_buffer, ref int iOffset)
        {
            if (!EnsureBounds(cdp_buffer, iOffset))
                return false;
            byte b = cdp_buffer[iOffset];
            iOffset++;

            if (!EnsureBounds(cdp_buffer, iOffset))
                return false;
            // The count of 7-byte service entries is this byte masked with m_i608MaxRows.
            int iServicesActive = cdp_buffer[iOffset] & m_i608MaxRows;

            bool bUnknown = (cdp_buffer[iOffset].IsBitSet(6));
            bool bUnknown2 = (cdp_buffer[iOffset].IsBitSet(5));
            bool bUnknown3 = (cdp_buffer[iOffset].IsBitSet(4));

            iOffset++;

            String sLanguage = "";
            for (int iService = 0; iService < iServicesActive; iService++)
            {
                // Each entry needs its flag byte and six more; a short packet ends the section
                // with false before any language is stored.
                if (!EnsureBounds(cdp_buffer, iOffset))
                    return false;
                if (cdp_buffer[iOffset].IsBitSet(6))
                {
                    byte bDigital = (byte)(cdp_buffer[iOffset] & 0x3f);
                }
                else
                {
                    byte bAnalog = cdp_buffer[iOffset];
                }
                iOffset++;

                // Check sLanguage for high-order buffers in the block
                if (!EnsureBounds(cdp_buffer, iOffset + 6 - 1))
                    return false;
                // An entry whose six bytes are all zero adds no letters.
                byte[] sTmpLanguage = new byte[6];
                Buffer.BlockCopy(cdp_buffer, iOffset, sTmpLanguage, 0, 6);
                if (sTmpLanguage[0] > 0 || sTmpLanguage[1] > 0 || sTmpLanguage[2] > 0 || sTmpLanguage[3] > 0 || sTmpLanguage[4] > 0 || sTmpLanguage[5] > 0)
                {
                    sLanguage += Convert.ToChar(sTmpLanguage[0]).ToString();
                    sLanguage += Convert.ToChar(sTmpLanguage[1]).ToString();
                    sLanguage += Convert.ToChar(sTmpLanguage[2]).ToString();
                }

                iOffset += 6;
            }

            // Example: entries with letters "eng" and "spa" give "engspa"; entries that are all
            // zero give "", which becomes "Unknown".
            sLanguage = sLanguage.Trim();

            if (sLanguage == "")
                sLanguage = "Unknown";

            // The target is the service chosen by the latest cc_type 3 pair in ProcessData, which
            // also grows the list so that index exists.
            captionsData708Service[m_iCurrentServiceNumber].astSubtitle708.Language = sLanguage;

            return true;
        }

        /// <summary>
        /// Maps the 608 channel-2 flag to index 1 and otherwise 0.
        /// </summary>
        int GetCurrentChannel()
        {
            if (m_b608Channel2)
                return 1;
            return 0;
        }

        /// <summary>
        /// Skips the cc_data marker byte, reads the pair count from the low five bits of the next
        /// byte, then handles that many 3-byte entries of one marker byte followed by two data
        /// bytes. Example: a count byte of 0xF4 gives 0xF4 &amp; 0x1F = 20 entries, 60 bytes.
        /// </summary>
        bool ProcessData(byte[] cdp_buffer, ref int iOffset, bool bProcessCCData)
        {
            if (!EnsureBounds(cdp_buffer, iOffset))
                return false;
            int cdp_count = 0;
            byte bFooter = cdp_buffer[iOffset];
            iOffset++;

            if (!EnsureBounds(cdp_buffer, iOffset))
                return false;
            // ccdata_count & 0x1f amounts to ((total_length - 2) / 3)
            int ccdata_count = cdp_buffer[iOffset] & 0x1f;
            iOffset++;

            for (int cdp_idx = 0; cdp_idx < ccdata_count; cdp_idx++)
            {
                if (!EnsureBounds(cdp_buffer, iOffset))
                    return false;
                // Bit 2 of the marker is the valid flag and its low two bits are the cc type, 0 to
                // 3.
                byte marker_bits = cdp_buffer[iOffset];
                bool cc_valid = marker_bits.IsBitSet(2);
                int cc_type = (marker_bits & 0x03);

                iOffset++;
                if (iOffset < cdp_buffer.Length)
                {
                    if (!EnsureBounds(cdp_buffer, iOffset + 1))
                        return false;
                    byte cc_data_1 = cdp_buffer[iOffset];
                    byte cc_data_2 = cdp_buffer[iOffset + 1];

                    // Type 3 is not passed on as caption data; instead it sets the sequence number
                    // and the 708 service that later pairs and ProcesService use.
                    if (cc_type == 3)
                    {
                        cdp_count = 0;
                        m_iPrevSequence = m_iSequence;
                        // The sequence is the top two bits of the first data byte and the service
                        // the top three bits of the second, minus one and clamped at 0. Example:
                        // 0x41 gives 2, so service index 1, and the list grows to at least two
                        // entries.
                        m_iSequence = (cdp_buffer[iOffset] & 192) >> 6;
                        m_iCurrentServiceNumber = ((cdp_buffer[iOffset + 1] & 224) >> 5) - 1;
                        if (m_iCurrentServiceNumber < 0)
                            m_iCurrentServiceNumber = 0;
                        while (m_iCurrentServiceNumber >= captionsData708Service.Count)
                            captionsData708Service.Add(new CaptionsData708());
                    }
                    else
                    {
                        ProcessCCData(cc_type, cdp_buffer[iOffset], cdp_buffer[iOffset + 1], cc_valid);
                    }
                    cdp_count += 2;
                }
                iOffset += 2;
            }

            return true;
        }

        /// <summary>
        /// Valid field-1 and field-2 pairs go to the 608 decoder with bit 7 (the 608 parity bit)
        /// cleared from each byte; every other pair, including invalid 608 pairs, goes to
        /// Process708Command with its type and validity.
        /// </summary>
        public void ProcessCCData(int iCCType, byte bCCData1, byte bCCData2, bool bCCValid)
        {
            StringBuilder sb = new StringBuilder();

            if (bCCValid && iCCType == (int)CC_TYPE.NTSC_CC_FIELD1)
            {
                byte byte0 = (byte)(bCCData1 & 0x7f);
                byte byte1 = (byte)(bCCData2 & 0x7f);
                Process608ControlCommand(byte0, byte1, CC_TYPE.NTSC_CC_FIELD1);
            }
            else if (bCCValid && iCCType == (int)CC_TYPE.NTSC_CC_FIELD2)
            {
                byte byte0 = (byte)(bCCData1 & 0x7f);
                byte byte1 = (byte)(bCCData2 & 0x7f);
                Process608ControlCommand(byte0, byte1, CC_TYPE.NTSC_CC_FIELD2);
            }
            else
            {
                Process708Command(bCCData1, bCCData2, iCCType, bCCValid);
            }
        }

        /// <summary>
        /// The low six bits hold two bits each for red, green and blue, which are moved to the top
        /// of an 8-bit value. Any nonzero colour gets the low six bits of every component filled.
        /// Example: 0x03 gives red 0xFF and green and blue 0x3F each, while 0 gives all zeros.
        /// </summary>
        System.Drawing.Color Convert2BitTo8BitColour(int iColour)
        {
            int red = (iColour & 0x03) << 6;
            int green = (iColour & 0x0c) << 4;
            int blue = (iColour & 0x30) << 2;
            if (red != 0 || green != 0 || blue != 0)
            {
                red |= 0x3f;
                green |= 0x3f;
                blue |= 0x3f;
            }
            return System.Drawing.Color.FromArgb(blue, green, red);
        }

        /// <summary>
        /// Only a 4-byte parameter block is used, and only when a current window exists. When the
        /// horizontal field is 0 or 1, the vertical field picks Justify; otherwise it picks
        /// VerticalAlign. Example: a third byte of 0x21 gives horizontal 2 and vertical 1, so
        /// VerticalAlign becomes BOTTOM.
        /// </summary>
        void SetWindowAttributes(byte[] parameters)
        {
            if (parameters.Length == 4)
            {
                WindowStyle win = GetCurrentWindow();
                if (win != null)
                {
                    int iWindowFillColor = (parameters[0] & 0x3f);
                    int iWindowBorderColor = (parameters[0] & 0x3f);
                    int wordWrap = (parameters[1] & 0x40);
                    int iVerticalAlign = (parameters[2] & 0x03);	    // 00 = top, 01 = center, 10 = bottom
                    int iHorizontalAlign = (parameters[2] & 0x30) >> 4;	// 00 or 01 = left, 10 = center, 11 = right

                    if (iHorizontalAlign <= 1)
                    {
                        if (iVerticalAlign == 0)
                            win.Justify = (int)CCJustify.LEFT_JUSTIFY;
                        else if (iVerticalAlign == 1)
                            win.Justify = (int)CCJustify.RIGHT_JUSTIFY;
                        else
                            win.Justify = (int)CCJustify.CENTERED;
                    }
                    else
                    {
                        if (iVerticalAlign == 0)
                            win.VerticalAlign = (int)VERTICALALIGN.TOP;
                        else if (iVerticalAlign == 1)
                            win.VerticalAlign = (int)VERTICALALIGN.BOTTOM;
                        else
                            win.VerticalAlign = (int)VERTICALALIGN.NONE;
                    }
                }
            }
        }

        /// <summary>
        /// Pulls the property's end time back to the start of any subtitle in another of the 8
        /// windows of the current service that begins strictly inside it. Times are compared as
        /// strings, so the text that ConvertFrameToTime produces must sort in time order; an end of
        /// null or "-1" is treated as open and left alone.
        /// </summary>
        void EnsureSubtitleTimesDoNotOverlap(int iWindow, ASTSubtitleProperty subtitleProperty, WindowStyle win)
        {
            for (int iWin = 0; iWin < 8; iWin++)
            {
                if (iWin != iWindow)
                {
                    WindowStyle win2 = captionsData708Service[m_iCurrentServiceNumber].Windows708[iWin];
                    if (win2 != null)
                    {
                        if (win2.BeginTime != null)
                        {
                            foreach (ASTSubtitleProperty windowSubtitleProperty in win2.subtitleProperties708)
                            {
                                // Example: a property running from 1 s to 5 s, with another
                                // window's subtitle starting at 3 s, ends at 3 s.
                                if (subtitleProperty.EndTime != null && subtitleProperty.EndTime != "-1" && windowSubtitleProperty.BeginTime.CompareTo(subtitleProperty.EndTime) < 0 && windowSubtitleProperty.BeginTime.CompareTo(subtitleProperty.BeginTime) > 0)
                                {
                                    subtitleProperty.EndTime = windowSubtitleProperty.BeginTime;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Looks the window up in the current service; an empty slot means there is nothing to
        /// close.
        /// </summary>
        void New708SubtitleBlock(int iWindow)
        {
            WindowStyle win = captionsData708Service[m_iCurrentServiceNumber].Windows708[iWindow];
            if (win == null)
                return;
            New708SubtitleBlock(win);
        }

        /// <summary>
        /// Closes a window's pending subtitle properties with times and stores them, then starts a
        /// new current property; a window that is null or has no text is left unchanged.
        /// </summary>
        void New708SubtitleBlock(WindowStyle win)
        {
            if (win == null || win.Text == null)
                return;
            List<ASTSubtitleProperty> subtitlePropertyList = win.GetCurrentSubtitlePropertyList();
            string sLastEndTime = null;
            // The running begin time starts from the end of the service's last stored subtitle, or
            // "-1" when none is stored or that end is unset.
            if (captionsData708Service[m_iCurrentServiceNumber].astSubtitle708.properties.Count == 0 || captionsData708Service[m_iCurrentServiceNumber].astSubtitle708.properties[captionsData708Service[m_iCurrentServiceNumber].astSubtitle708.properties.Count - 1].EndTime == null)
                sLastEndTime = "-1";
            else
                sLastEndTime = captionsData708Service[m_iCurrentServiceNumber].astSubtitle708.properties[captionsData708Service[m_iCurrentServiceNumber].astSubtitle708.properties.Count - 1].EndTime;

            // A property without a begin takes the running time, and one with a begin becomes the
            // running time for the next. Example: with a last stored end t1, [A without a begin, B
            // beginning t2] gives A t1 and B t2.
            foreach (ASTSubtitleProperty subtitleProperty in subtitlePropertyList)
            {
                if (subtitleProperty.BeginTime == null)
                    subtitleProperty.BeginTime = sLastEndTime;
                else
                    sLastEndTime = subtitleProperty.BeginTime;
                // Properties still open end at the current frame's time.
                if (subtitleProperty.EndTime == null)
                    subtitleProperty.EndTime = ConvertFrameToTime(m_iCurrentFrame);
                if (subtitleProperty.BeginTime != null)
                {
                    // Roll-up windows flush their text after the property is stored; other windows
                    // also add it to the real-time subtitles.
                    AddSubtitleProperty(subtitleProperty, win);
                    if (win.RolledUpCount > 0)
                        FlushText(win, false);
                    else
                        AddToRealTimeSubtitles(subtitleProperty);
                }
            }
            // Resets the window's current property, using the 16:9 aspect flag, so later text
            // starts a fresh block.
            win.ResetCurrentSubtitleProperty(m_bAspectRatio169);
        }

    }

}
