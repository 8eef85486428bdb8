/*
 * Scans a file of ancillary data for ARIB closed-caption packets and pulls a 30-byte caption text
 * slice out of each complete packet. DecodeARIBAncillaryStream reads the file in 2 MiB chunks and
 * passes every byte through a state machine. Its ReadStage moves in file order from the 00 00 01
 * start flag through DID, SDID, data count, caption header, length, labels, display timing and
 * packet length to the packet data. The Get… helpers turn raw identifier bytes or bit fields into
 * the private enums, and the type from the SDID must agree with the header's format identifier
 * before parsing goes on. The parse state lives in locals that survive across chunk reads, so a
 * packet split over two reads is resumed where it stopped.
 */
using System;
using System.IO;
using Dorvorio.SubtitleEdit.Logic.TransportStream;
using System.Text;
using StreamReader = System.IO.StreamReader;
using Color = System.Drawing.Color;

namespace Captions_Decoder
{
    /// <summary>
    /// Holds only constants, one frame counter and private enums. All parsing happens inside one
    /// public method, so an instance keeps no packet state between calls apart from
    /// m_iCurrentFrame, which that method resets to zero.
    /// </summary>
    public class ARIB
    {
        /// <summary>
        /// Expected DID byte right after the start flag; any other value drops the packet and the
        /// search for a start flag begins again.
        /// </summary>
        private const int iDIDValue = 0x5F;
        /// <summary>
        /// Chunk size for each Stream.Read, 2,097,152 bytes (2 MiB); fields that cross a chunk end
        /// are carried over by the partial-copy branches below.
        /// </summary>
        private const int BUF_SIZE = 2097152;

        private int m_iCurrentFrame;

        /// <summary>
        /// The underlying values of the four named kinds equal their SDID bytes, so 0xDF maps to
        /// HD; NONE (0) marks a byte outside the caption range and sends the parser back to the
        /// start-flag search.
        /// </summary>
        private enum ClosedCaptionType
        {
            HD = 0xDF,
            SD = 0xDE,
            ANALOG = 0xDD,
            MOBILE = 0xDC,
            UNDEFINED = 0xD0,
            NONE = 0x00
        }



        /// <summary>
        /// Stages in the order their fields occur after the start flag; the main loop tests them in
        /// this same order, so one pass can advance through several stages.
        /// </summary>
        private enum ReadStage
        {
            ADF = 1,
            DID = 2,
            SDID = 3,
            DC = 4,
            CCHEADER = 5,
            CCDATALEN = 6,
            CCDATALABEL = 7,
            CCDATADISPLAYTIMING = 8,
            CCDATALABEL2 = 9,
            CCDATAPACKETLENGTH = 10,
            CCDATAPACKETDATA = 11
        }

        /// <summary>
        /// Decoded from the low two bits of the second display-timing byte; 0 gives INVALID, 2
        /// gives RELATIVE, and 1 or 3 fall to UNDEFINED.
        /// </summary>
        private enum TimingType
        {
            INVALID = 0x00,
            UNDEFINED = 0x01,
            RELATIVE = 0x02
        }

        /// <summary>
        /// Decoded from the low two bits of the first display-timing byte; PTS selects the
        /// presentation-time-stamp decode, and every other value takes bytes 3 to 6 as a four-byte
        /// time.
        /// </summary>
        private enum TimingDataType
        {
            PTS = 0x00,
            TIME = 0x01,
            UNDEFINED = 0x02
        }

        /// <summary>
        /// Decoded from the low two bits of the third display-timing byte; 0 and 3 both give
        /// UNDEFINED.
        /// </summary>
        private enum TimingDirection
        {
            UNDEFINED = 0x00,
            PLUS = 0x01,
            MINUS = 0x02
        }

        private TimingDirection GetTimingDirection(int iTimingDirection)
        {
            switch (iTimingDirection)
            {
                case 0x01: return TimingDirection.PLUS;
                case 0x02: return TimingDirection.MINUS;
                default: return TimingDirection.UNDEFINED;
            }
        }

        private TimingType GetTimingType(int iDataTypeID)
        {
            switch (iDataTypeID)
            {
                case 0x00: return TimingType.INVALID;
                case 0x02: return TimingType.RELATIVE;
                default: return TimingType.UNDEFINED;
            }
        }

        private TimingDataType GetTimingDataType(int iTimingDataTypeID)
        {
            switch (iTimingDataTypeID)
            {
                case 0x00: return TimingDataType.PTS;
                case 0x01: return TimingDataType.TIME;
                default: return TimingDataType.UNDEFINED;
            }
        }

        /// <summary>
        /// Example: 0xDE gives SD; 0xD5 is in the 0xD0 range but has no name, so it gives
        /// UNDEFINED; 0x40 is below 0xD0 and gives NONE, which the SDID stage treats as a
        /// rejection.
        /// </summary>
        private ClosedCaptionType GetClosedCaptionTypeFromSDID(int iSDID)
        {
            switch (iSDID)
            {
                case 0xDF: return ClosedCaptionType.HD;
                case 0xDE: return ClosedCaptionType.SD;
                case 0xDD: return ClosedCaptionType.ANALOG;
                case 0xDC: return ClosedCaptionType.MOBILE;
                default:
                    if (iSDID >= 0xD0)
                    {
                        return ClosedCaptionType.UNDEFINED;
                    }
                    break;
            }
            return ClosedCaptionType.NONE;
        }

        /// <summary>
        /// The argument is the header's low nibble, 0 to 15, so NONE comes back only for 15; 0 to 3
        /// name a type and 4 to 14 give UNDEFINED. The mapping differs from the SDID one: 0x00 is
        /// ANALOG and 0x01 is HD.
        /// </summary>
        private ClosedCaptionType GetClosedCaptionTypeFromFormatIdentifier(int iFormatIdentifier)
        {
            switch (iFormatIdentifier)
            {
                case 0x00: return ClosedCaptionType.ANALOG;
                case 0x01: return ClosedCaptionType.HD;
                case 0x02: return ClosedCaptionType.SD;
                case 0x03: return ClosedCaptionType.MOBILE;
                default:
                    if (iFormatIdentifier <= 14)
                    {
                        return ClosedCaptionType.UNDEFINED;
                    }
                    break;
            }
            return ClosedCaptionType.NONE;
        }

        /// <summary>
        /// Decodes the ARIB closed caption ancillary data stream.
        /// </summary>
        /// <param name="sFilename">Path of the file to decode.</param>
        public void DecodeARIBAncillaryStream(string sFilename)
        {
            // Each call opens the file afresh, and the using block disposes it when parsing ends.
            using (Stream stream = File.OpenRead(sFilename))
            {
                // abtOriginalFileBuffer holds the current chunk. abtADFBuffer collects the
                // start-flag window and the 4-byte header and 8-byte timing fields, including
                // parts carried across chunks. abtCCData receives the packet body and is
                // reallocated to the announced length.
                byte[] abtOriginalFileBuffer = new byte[BUF_SIZE];
                byte[] abtADFBuffer = new byte[65536];
                byte[] abtCCData = new byte[192];

                // intIndex is the read position in the current chunk; intBufLocation counts the
                // bytes of the current field already stored; intPESStreamIDIndex (3) is the width
                // of the start-flag window.
                int intIndex = 0;
                int intBufLocation = 0;
                const int intPESStreamIDIndex = 0x03;

                m_iCurrentFrame = 0;

                // Counts the bytes of a multi-byte field saved from an earlier chunk, so that the
                // next chunk copies only the remainder; every stage change sets this and
                // intBufLocation back to 0.
                int iThreeByteBufferNeeded = 0;
                int iCount;
                // Keeps the type read from the SDID byte so the header stage can compare it with
                // the format identifier.
                ClosedCaptionType eSDCCType = ClosedCaptionType.UNDEFINED;
                ReadStage eADFReadStage = ReadStage.ADF;
                int iFormatIdentifier = 0;
                int iData100AddLength = 0;
                int iDataPacketLength = 0;

                // Read returns 0 at end of file, which ends the loop; the stage and carry counters
                // live outside this loop so parsing resumes in the next chunk, while intIndex
                // restarts at 0.
                while ((iCount = stream.Read(abtOriginalFileBuffer, 0, abtOriginalFileBuffer.Length)) > 0)
                {
                    intIndex = 0;
                    // Each stage below is a separate if, so once one stage consumes its bytes the
                    // next can run in the same pass. The single-byte stages also check intIndex <
                    // iCount, so they wait for the next chunk when this one is used up.
                    while (intIndex < iCount)
                    {
                        #region --------------------- Read - ADF ---------------------
                        //Need to do an ADF check, to make sure we are on the next ADF Start
                        if (eADFReadStage == ReadStage.ADF && intIndex < iCount)
                        {
                            // The first three bytes after a reset fill the window, and each later
                            // byte slides it along by one.
                            if (intBufLocation < intPESStreamIDIndex)
                            {
                                abtADFBuffer[intBufLocation] = abtOriginalFileBuffer[intIndex];
                                intBufLocation++;
                            }
                            else
                            {
                                //Keep the last three bytes ready.
                                //This also works as the ADF flag is always 3 bytes
                                abtADFBuffer[0] = abtADFBuffer[1];
                                abtADFBuffer[1] = abtADFBuffer[2];
                                abtADFBuffer[2] = abtOriginalFileBuffer[intIndex];
                            }
                            intIndex++;

                            // Requiring intBufLocation >= 3 stops stale bytes left in abtADFBuffer
                            // by an earlier field from matching. Example: bytes 00 00 01 5F DF
                            // complete the window on 01 and move to DID, which then reads 5F in
                            // the same pass.
                            if (intBufLocation >= intPESStreamIDIndex && abtADFBuffer[0] == 0x00 && abtADFBuffer[1] == 0x00 && abtADFBuffer[2] == 0x01)
                            {
                                eADFReadStage = ReadStage.DID;
                                intBufLocation = 0;
                                iThreeByteBufferNeeded = 0;
                            }
                        }
                        #endregion

                        #region --------------------- Read - DID ---------------------
                        if (eADFReadStage == ReadStage.DID && intIndex < iCount) // Should only get DID
                        {
                            byte bDIDValue = abtOriginalFileBuffer[intIndex];
                            intIndex++;

                            if (bDIDValue == iDIDValue)
                            {
                                eADFReadStage = ReadStage.SDID;
                            }
                            else
                            {
                                //This mean we found something that didn't match, let's reset
                                eADFReadStage = ReadStage.ADF;
                            }

                            // Resetting here means that after a mismatch the window is refilled
                            // with three fresh bytes before any match is tested.
                            intBufLocation = 0;
                            iThreeByteBufferNeeded = 0;
                        }
                        #endregion

                        #region --------------------- Read - SDID ---------------------
                        if (eADFReadStage == ReadStage.SDID && intIndex < iCount)
                        {
                            int iSDIDValue = abtOriginalFileBuffer[intIndex];
                            intIndex++;

                            // A NONE result (an SDID below 0xD0) drops the packet; UNDEFINED still
                            // proceeds to the data count.
                            eSDCCType = GetClosedCaptionTypeFromSDID(iSDIDValue);
                            if (eSDCCType != ClosedCaptionType.NONE)
                                eADFReadStage = ReadStage.DC;
                            else
                                eADFReadStage = ReadStage.ADF;

                            intBufLocation = 0;
                            iThreeByteBufferNeeded = 0;
                        }
                        #endregion

                        #region --------------------- Read - DC - Same as flag number ---------------------
                        //Data Count - also transfer flag number
                        if (eADFReadStage == ReadStage.DC && intIndex < iCount)
                        {
                            // This byte is stepped over without being read, so its value has no
                            // effect on parsing.
                            intIndex++;
                            eADFReadStage = ReadStage.CCHEADER;
                            intBufLocation = 0;
                            iThreeByteBufferNeeded = 0;
                        }
                        #endregion

                        #region --------------------- Read - CCHEADER - Is the CC Data Required ---------------------
                        if (eADFReadStage == ReadStage.CCHEADER)
                        {
                            // With nothing carried over, this branch needs at least 4 bytes left
                            // in the chunk. Example: iCount 100 and intIndex 97 leave 3 bytes, so
                            // the else branch stores them and sets iThreeByteBufferNeeded to 3.
                            // The next chunk then copies the last byte into offset 3.
                            if (intIndex <= iCount - 4 - iThreeByteBufferNeeded)
                            {
                                Buffer.BlockCopy(abtOriginalFileBuffer, intIndex, abtADFBuffer, intBufLocation, 4 - iThreeByteBufferNeeded);
                                intIndex = intIndex + 4 - iThreeByteBufferNeeded;
                                intBufLocation = intBufLocation + 4 - iThreeByteBufferNeeded;

                                Helper.IsBitSet(abtADFBuffer[0], 7);
                                Helper.IsBitSet(abtADFBuffer[2], 6);
                                Helper.IsBitSet(abtADFBuffer[2], 5);
                                Helper.IsBitSet(abtADFBuffer[2], 4);
                                // The low nibble of header byte 2 is the format identifier; for
                                // example 0x31 gives 1, which maps to HD.
                                iFormatIdentifier = (abtADFBuffer[2] & 0x0F);

                                ClosedCaptionType eCCType = GetClosedCaptionTypeFromFormatIdentifier(iFormatIdentifier);

                                // Parsing goes on only when the header agrees with the SDID type
                                // or the identifier is 15 (NONE). An HD SDID with format
                                // identifier 2 (SD) sends the search back to the start flag.
                                if (eCCType == eSDCCType || eCCType == ClosedCaptionType.NONE)
                                {
                                    eADFReadStage = ReadStage.CCDATALEN;
                                }
                                else
                                {
                                    //Continue Searching for ADF (Un-fixed)
                                    eADFReadStage = ReadStage.ADF;
                                }

                                intBufLocation = 0;
                                iThreeByteBufferNeeded = 0;
                            }
                            else
                            {
                                // Too few bytes remain: store what there is at intBufLocation and
                                // record the count so the next chunk supplies the rest.
                                iThreeByteBufferNeeded = iCount - intIndex;
                                Buffer.BlockCopy(abtOriginalFileBuffer, intIndex, abtADFBuffer, intBufLocation,
                                    iThreeByteBufferNeeded);
                                intIndex = intIndex + iThreeByteBufferNeeded;
                                intBufLocation = intBufLocation + iThreeByteBufferNeeded;
                            }
                        }
                        #endregion

                        #region --------------------- Read - CCDATALEN ---------------------
                        if (eADFReadStage == ReadStage.CCDATALEN && intIndex < iCount)
                        {
                            // Accepted only from 203 to 244 inclusive; for example 0xD0 (208)
                            // passes, while 0x80 (128) restarts the search.
                            iData100AddLength = abtOriginalFileBuffer[intIndex];
                            intIndex++;

                            if (iData100AddLength > 202 && iData100AddLength < 245)
                            {
                                eADFReadStage = ReadStage.CCDATALABEL;
                            }
                            else
                            {
                                //Continue Searching for ADF (Un-fixed)
                                eADFReadStage = ReadStage.ADF;
                            }
                            intBufLocation = 0;
                            iThreeByteBufferNeeded = 0;
                        }
                        #endregion

                        #region --------------------- Read - CCDATALABEL ---------------------
                        if (eADFReadStage == ReadStage.CCDATALABEL && intIndex < iCount)
                        {
                            byte bCCDataLabel = abtOriginalFileBuffer[intIndex];
                            intIndex++;

                            // The data label must be 0x01 before the display timing is read.
                            if (bCCDataLabel == 0x01)
                            {
                                eADFReadStage = ReadStage.CCDATADISPLAYTIMING;
                            }
                            else
                            {
                                //Continue Searching for ADF (Un-fixed)
                                eADFReadStage = ReadStage.ADF;
                            }
                            intBufLocation = 0;
                            iThreeByteBufferNeeded = 0;
                        }
                        #endregion

                        #region --------------------- Read - CCDATADISPLAYTIMING ---------------------
                        if (eADFReadStage == ReadStage.CCDATADISPLAYTIMING)
                        {
                            // Uses the same split scheme as the header, with an 8-byte field; once
                            // this branch runs, abtADFBuffer[0..7] holds the timing bytes.
                            if (intIndex <= iCount - 8 - iThreeByteBufferNeeded)
                            {
                                Buffer.BlockCopy(abtOriginalFileBuffer, intIndex, abtADFBuffer, intBufLocation, 8 - iThreeByteBufferNeeded);
                                intIndex = intIndex + 8 - iThreeByteBufferNeeded;
                                intBufLocation = intBufLocation + 8 - iThreeByteBufferNeeded;

                                // The low two bits of bytes 0, 1 and 2 give the data type, timing
                                // type and direction; for example byte 0 = 0x00 selects PTS.
                                int iTimingDataID = abtADFBuffer[0] & 0x03;
                                TimingDataType eTimingDataType = GetTimingDataType(iTimingDataID);
                                int iTimingTypeID = abtADFBuffer[1] & 0x03;
                                GetTimingType(iTimingTypeID);
                                int iDirectionID = abtADFBuffer[2] & 0x03;
                                GetTimingDirection(iDirectionID);

                                // PTS data is handed to Helper.DecodePresentationTimeStamp
                                // starting at offset 3; other data types take bytes 3 to 6 as a
                                // four-byte time value.
                                if (eTimingDataType == TimingDataType.PTS)
                                {
                                    Helper.DecodePresentationTimeStamp(abtADFBuffer, 3);
                                }
                                else
                                {
                                    byte[] abttime = new[]
                                    {
                                        abtADFBuffer[3], abtADFBuffer[4], abtADFBuffer[5], abtADFBuffer[6]
                                    };
                                }

                                eADFReadStage = ReadStage.CCDATALABEL2;
                                intBufLocation = 0;
                                iThreeByteBufferNeeded = 0;
                            }
                            else
                            {
                                iThreeByteBufferNeeded = iCount - intIndex;
                                Buffer.BlockCopy(abtOriginalFileBuffer, intIndex, abtADFBuffer, intBufLocation,
                                    iThreeByteBufferNeeded);
                                intIndex = intIndex + iThreeByteBufferNeeded;
                                intBufLocation = intBufLocation + iThreeByteBufferNeeded;
                            }
                        }
                        #endregion

                        #region --------------------- Read - CCDATALABEL2 ---------------------
                        if (eADFReadStage == ReadStage.CCDATALABEL2 && intIndex < iCount)
                        {
                            byte bCCDataLabel = abtOriginalFileBuffer[intIndex];
                            intIndex++;

                            // The second label must be 0x3A before a packet length is read.
                            if (bCCDataLabel == 0x3A)
                            {
                                eADFReadStage = ReadStage.CCDATAPACKETLENGTH;
                            }
                            else
                            {
                                //Continue Searching for ADF (Un-fixed)
                                eADFReadStage = ReadStage.ADF;
                            }
                            intBufLocation = 0;
                            iThreeByteBufferNeeded = 0;
                        }
                        #endregion

                        #region --------------------- Read - CCDATAPACKETLENGTH ---------------------
                        if (eADFReadStage == ReadStage.CCDATAPACKETLENGTH && intIndex < iCount)
                        {
                            // A single byte, so a packet body is 0 to 255 bytes long; abtCCData is
                            // sized to exactly this, and the copies below rely on that size.
                            iDataPacketLength = abtOriginalFileBuffer[intIndex];
                            intIndex++;
                            eADFReadStage = ReadStage.CCDATAPACKETDATA;
                            abtCCData = new byte[iDataPacketLength];
                            intBufLocation = 0;
                            iThreeByteBufferNeeded = 0;
                        }
                        #endregion

                        #region  --------------------- Read - CCDATAPACKETDATA ---------------------
                        if (eADFReadStage == ReadStage.CCDATAPACKETDATA)
                        {
                            // Enters when the chunk still holds every byte of the body not yet
                            // stored, that is the length minus iThreeByteBufferNeeded.
                            if (intIndex <= iCount - iDataPacketLength + iThreeByteBufferNeeded)
                            {
                                Buffer.BlockCopy(abtOriginalFileBuffer, intIndex, abtCCData, intBufLocation, iDataPacketLength - iThreeByteBufferNeeded);
                                intIndex = intIndex + iDataPacketLength - iThreeByteBufferNeeded;
                                intBufLocation = intBufLocation + iDataPacketLength - iThreeByteBufferNeeded;

                                // Bodies under 34 bytes are skipped, because the caption slice
                                // reads payload indexes 4 to 33.
                                if (iDataPacketLength >= 34)
                                {
                                    // Only the Payload of Packet is used here; a null or short
                                    // payload skips the text step.
                                    Packet CCDataPacket = new Packet(abtCCData);

                                    if (CCDataPacket.Payload != null && CCDataPacket.Payload.Length >= 34)
                                    {
                                        byte[] pPayload = new byte[30];

                                        // Copies the 30 payload bytes at indexes 4 to 33 into
                                        // pPayload.
                                        for (int i = 4; i < 34; i++)
                                        {
                                            pPayload[i - 4] = CCDataPacket.Payload[i];
                                        }
                                        // Decodes the slice as Shift_JIS, where one character may
                                        // take one or two bytes.
                                        string arr = Encoding.GetEncoding("shift_jis").GetString(pPayload);

                                        StringBuilder builder = new StringBuilder();

                                        // A second reading of the same 30 bytes maps each byte to
                                        // the char with the same code, 0 to 255, one char per
                                        // byte.
                                        for (int i = 4; i < 34; i++)
                                        {
                                            builder.Append(Convert.ToChar(CCDataPacket.Payload[i]));
                                        }
                                        string captionData = builder.ToString();
                                    }
                                }
                                // After each packet body, whether decoded or skipped, the machine
                                // goes back to scanning for the next start flag.
                                eADFReadStage = ReadStage.ADF;
                                intBufLocation = 0;
                                iThreeByteBufferNeeded = 0;
                            }
                            else
                            {
                                // The chunk ends inside the body: store the rest of this chunk and
                                // wait for the next one.
                                iThreeByteBufferNeeded = iCount - intIndex;
                                Buffer.BlockCopy(abtOriginalFileBuffer, intIndex, abtCCData, intBufLocation,
                                    iThreeByteBufferNeeded);
                                intIndex = intIndex + iThreeByteBufferNeeded;
                                intBufLocation = intBufLocation + iThreeByteBufferNeeded;
                                // Keeps the carry equal to the total stored so far. Example:
                                // length 188 with 100 bytes left here sets both to 100, and the
                                // next chunk copies 88 bytes at offset 100.
                                iThreeByteBufferNeeded = intBufLocation;
                            }
                        }
                        #endregion
                    }
                }


            }
        }
    }
}
