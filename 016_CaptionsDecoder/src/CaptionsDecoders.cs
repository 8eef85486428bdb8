/*
 * Scans a caption-bearing file for embedded caption payloads and hands each two-byte caption pair,
 * with its type and validity flag, to ProcessCCData, which fills the 608 field, XDS and 708
 * service state held in the fields below. Reset rebuilds that state, and both constructors call
 * it, so a new decoder starts with OFF caption modes, empty text and erased flags set.
 * DecodeStream2 looks for a GA94 marker, and DecodeGenericAncillaryStream walks a byte-level stage
 * machine that can carry a partial field from one read to the next; both finish by calling
 * WriteSCTE128CaptionsToASTFiles. DecodeH264Stream walks NAL start codes with a similar stage loop
 * and can keep polling a growing file until a timeout. InitialiseRealTimeASTData switches on
 * real-time decoding and resets subtitle IDs, counts and shown lists, so it has to follow Reset,
 * which switches real-time decoding off.
 */
using SubtitleConverter;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Timers;

namespace Captions_Decoder
{
    public partial class CaptionsDecoders
    {
        /// <summary>
        /// Number of windows: sets the length of includeInRealTime and the second dimension of
        /// textToFlushList and rolledUpTextBuffer.
        /// </summary>
        private const int m_iNumWindows = 8;
        /// <summary>
        /// Size of the 608 caption grid, 32 columns by 15 rows, and the largest roll-up depth of 4
        /// rows.
        /// </summary>
        private const int m_i608MaxCols = 32;
        private const int m_i608MaxRows = 15;
        private const int m_iMaxRollUpRows = 4;
        /// <summary>
        /// Tab offset command: first byte 0x17 followed by 0x21, 0x22 or 0x23 to move the cursor
        /// one, two or three columns.
        /// </summary>
        private const byte m_tabByte1 = 0x17;
        private const byte m_tabByte2_1space = 0x21;
        private const byte m_tabByte2_2space = 0x22;
        private const byte m_tabByte2_3space = 0x23;
        /// <summary>
        /// First and second byte of a mid-row code pair.
        /// </summary>
        private const byte m_midRowByte1 = 0x11;
        private const byte m_midRowByte2 = 0x2E;
        private const int EXTRA_LEADING_BUFFER_BYTES = 256;
        /// <summary>
        /// BUF_SIZE2 is 1 GiB (1,073,741,824 bytes), which still fits in an int; BUF_SIZE is 1 MiB
        /// and sizes the read buffer of every decode loop here.
        /// </summary>
        private const int BUF_SIZE2 = 1024 * 1024 * 1024;
        private const int BUF_SIZE = 1024 * 1024;
        /// <summary>
        /// TS_PACKETS_BLOCK equals TS_NUM_READ_PACKETS times TS_PACKET_SIZE: 11000 × 188 =
        /// 2,068,000 bytes.
        /// </summary>
        private const int TS_NUM_READ_PACKETS = 11000;
        private const int TS_PACKET_SIZE = 188;
        private const int TS_PACKETS_BLOCK = 2068000;
        private const int CDP_FRAME_RATE_INDEX = 3;
        private const int CDP_FLAGS_INDEX = 4;
        private const int CDP_HDR_SEQUENCE_CONTR_INDEX = 5;
        private const int NUM_SERVICE_BYTES = 6;
        private const int NUM_BITS_IN_SCTE20_CC_BLOCK = 26;

        /// <summary>
        /// Only changes m_bPreProcess; Reset leaves that field alone, so the mode chosen here
        /// survives later resets.
        /// </summary>
        public void SetSubtitleMode(bool bPreprocessed)
        {
            m_bPreProcess = bPreprocessed;
        }

        /// <summary>
        /// Puts the decoding state back to its starting values; bAspectRatio169 is the only input
        /// and is stored as is. Field initialisers are overwritten here, so what a new object
        /// starts with is what this method sets; for example m_captionMode608Field2 is declared as
        /// PAINT_ON but leaves Reset as OFF. Filename, output options, m_bPreProcess, the sequence
        /// numbers, the subtitle ID counters and the subtitlesToShow lists are not touched.
        /// </summary>
        public void Reset(bool bAspectRatio169)
        {
            iBlockSize = -1;
            // The 708 reader starts between packets: no packet or service block bytes owed, no
            // pending extended block, and the next byte read as a service block header.
            m_i708PacketDataBytesRemaining = 0;
            m_i708ServiceBlockBytesRemaining = 0;
            m_i708PendingExtendedBlockSize = 0;
            m_b708ExpectServiceBlockHeader = true;
            m_b708ExpectExtendedServiceNumber = false;
            m_b708SkipServiceBlock = false;
            // Real-time mode is off after every reset; InitialiseRealTimeASTData turns it back on.
            m_bRealTimeDecoding = false;
            bNew608PropertyCreated = false;
            m_iCurrentFrame = 0;
            // Starts with one 708 service entry at index 0; DecodeGenericAncillaryStream appends
            // entries as higher service numbers appear.
            captionsData708Service = new List<CaptionsData708>() { new CaptionsData708() };
            // Each 608 field keeps two parallel slots of subtitle, current property, mode, text,
            // counts and erased flag; every such array is rebuilt here with length 2.
            astSubtitle608_Field1 = new ASTSubtitle[] { new ASTSubtitle(), new ASTSubtitle() };
            currentSubtitleProperty608_Field1 = new ASTSubtitleProperty[] { new ASTSubtitleProperty(), new ASTSubtitleProperty() };
            astSubtitle608_Field2 = new ASTSubtitle[] { new ASTSubtitle(), new ASTSubtitle() };
            currentSubtitleProperty608_Field2 = new ASTSubtitleProperty[] { new ASTSubtitleProperty(), new ASTSubtitleProperty() };
            // Both fields start with captioning OFF in both slots.
            m_captionMode608Field1 = new CaptioningMode608[] { CaptioningMode608.OFF, CaptioningMode608.OFF};
            m_captionMode608Field2 = new CaptioningMode608[] { CaptioningMode608.OFF, CaptioningMode608.OFF };
            // XDS data has a single subtitle and property rather than two slots.
            astSubtitle608_XDS = new ASTSubtitle();
            currentSubtitleProperty608_XDS = new ASTSubtitleProperty();
            m_b608Channel2 = false;
            m_iCurrentServiceNumber = 0;
            // A fresh zeroed pair; GetFrameRate refills it when DecodeGenericAncillaryStream reads
            // a frame rate byte.
            m_frameRateNumeratorDenominator = new int[2];
            m_bProcessingXDS = false;
            m_iNum608Text_Field1 = new int[2];
            m_iNum608Text_Field2 = new int[2];
            m_iRollUpRows1 = 0;
            m_iRollUpRows2 = 0;
            m_iNumRowsRolledUp1 = 0;
            m_iNumRowsRolledUp2 = 0;
            // The text arrays hold null strings after this, and the XDS text is set to null too.
            m_s608SubtitleText_Field1PaintOn = new string[2];
            m_s608SubtitleText_Field1PopOn = new string[2];
            m_s608SubtitleText_Field2PaintOn = new string[2];
            m_s608SubtitleText_Field2PopOn = new string[2];
            m_s608SubtitleText_XDSPaintOn = null;
            m_s608SubtitleText_XDSPopOn = null;
            m_iNumUnderlineChangesField1 = new int[2];
            m_iNumUnderlineChangesField2 = new int[2];
            m_iNumItalicChangesField1 = new int[2];
            m_iNumItalicChangesField2 = new int[2];
            // Foreground colour goes back to white with no colour changes counted.
            m_iNumColourChanges = 0;
            m_foreColour = Color.White;
            m_bAspectRatio169 = bAspectRatio169;
            // The remembered byte pair of each field starts at 0.
            prevByte1Field1 = 0;
            prevByte2Field1 = 0;
            prevByte1Field2 = 0;
            prevByte2Field2 = 0;
            // Every slot starts marked as erased.
            m_bErasedField1 = new bool[] { true, true };
            m_bErasedField2 = new bool[] { true, true };
            // The per-window lists are created only on the first call and cleared on later ones,
            // so the same list objects stay in place across resets and any reference to them keeps
            // pointing at the live lists.
            if (includeInRealTime == null)
            {
                includeInRealTime = new List<ASTSubtitleProperty>[m_iNumWindows];
                for (int i = 0; i < m_iNumWindows; i++)
                {
                    includeInRealTime[i] = new List<ASTSubtitleProperty>();
                }
            }
            else
            {
                for (int i = 0; i < m_iNumWindows; i++)
                {
                    includeInRealTime[i].Clear();
                }
            }

            if (textToFlushList == null)
            {
                // A 6 by m_iNumWindows grid, 48 lists in all, each created empty.
                textToFlushList = new List<ASTSubtitleProperty>[6,m_iNumWindows];
                for (int i = 0; i < 6; i++)
                {
                    for (int j = 0; j < m_iNumWindows; j++)
                    {
                        textToFlushList[i,j] = new List<ASTSubtitleProperty>();
                    }
                }            
            }
            else
            {
                // Later resets empty all 48 lists in place.
                for (int i = 0; i < 6; i++)
                {
                    for (int j = 0; j < m_iNumWindows; j++)
                    {
                        textToFlushList[i,j].Clear();
                    }
                }
            }

            // Same create-once, clear-later rule as textToFlushList, with the same 6 by
            // m_iNumWindows shape.
            if (rolledUpTextBuffer == null)
            {
                rolledUpTextBuffer = new List<ASTSubtitleProperty>[6,m_iNumWindows];
                for (int i = 0; i < 6; i++)
                {
                    for (int j = 0; j < m_iNumWindows; j++)
                    {
                        rolledUpTextBuffer[i, j] = new List<ASTSubtitleProperty>();
                    }
                }
            }
            else
            {
                for (int i = 0; i < 6; i++)
                {
                    for (int j = 0; j < m_iNumWindows; j++)
                    {
                        rolledUpTextBuffer[i,j].Clear();
                    }
                }
            }
    }
        /// <summary>
        /// Frame counter: Reset and DecodeH264Stream set it to 0, and DecodeGenericAncillaryStream
        /// adds one for each CDP payload it takes in.
        /// </summary>
        public int m_iCurrentFrame { get; set; }
        public bool m_bAspectRatio169{ get; set; }

        private string m_sFilename;
        private Stage m_stage;
        private string m_s608SubtitleText_XDSPaintOn;
        private string m_s608SubtitleText_XDSPopOn;
        private int m_iLastFrame;
        private int m_iNum608Text_XDS;
        private bool m_b608Channel2;
        private string m_sOutDirectory;
        private bool m_bFoundCaptions;
        private int m_iPass;
        private bool m_bShowHiddenCaptions;
        private bool m_bIgnorePositioning;
        private bool m_bRealTimeDecoding;
        private int m_iNumColourChanges;
        private Color m_foreColour;
        /// <summary>
        /// Public, so callers can read or set the mode directly; SetSubtitleMode and both
        /// constructors write it too.
        /// </summary>
        public bool m_bPreProcess;
        private int iPrev708CaptionsCount;
        private int iPrevXDSCaptionsCount;
        private int iPrevSCTE20CaptionsCount;
        private int i608SubtitleID;
        private int iBlockNumber;
        private int m_i708PacketDataBytesRemaining;
        private int m_i708ServiceBlockBytesRemaining;
        private int m_i708PendingExtendedBlockSize;
        private bool m_b708ExpectExtendedServiceNumber;
        private bool m_b708SkipServiceBlock;
        private bool m_b2Sequences;
        /// <summary>
        /// One list per window, m_iNumWindows long; InitialiseRealTimeASTData clears only the first
        /// six.
        /// </summary>
        private List<ASTSubtitleProperty>[] includeInRealTime;
        public List<ASTSubtitleProperty>[,] textToFlushList;
        public List<ASTSubtitleProperty>[,] rolledUpTextBuffer;
        public ASTSubtitleProperty subtitlesToShowXDS;
        public ASTSubtitleProperty prev_subtitlesToShowXDS;

        /// <summary>
        /// Replaced by Reset with a one-entry list, since both constructors call Reset after these
        /// initialisers run.
        /// </summary>
        private List<CaptionsData708> captionsData708Service = new List<CaptionsData708>();
        private bool[] m_bErasedField1 = new bool[] { true, true };
        private bool[] m_bErasedField2 = new bool[] { true, true };
        private string[] m_s608SubtitleText_Field1PaintOn = new string[2];
        private string[] m_s608SubtitleText_Field1PopOn = new string[2];
        private string[] m_s608SubtitleText_Field2PaintOn = new string[2];
        private string[] m_s608SubtitleText_Field2PopOn = new string[2];
        /// <summary>
        /// Packet sequence numbers taken from the top two bits of a type 3 construct, so 0 to 3; -1
        /// means none read yet. Reset does not restore them.
        /// </summary>
        private int m_iSequence = -1;
        private int m_iPrevSequence = -1;
        private int[] m_iNum608Text_Field1 = new int[2];
        private int[] m_iNum608Text_Field2 = new int[2];
        public ASTSubtitle[] astSubtitle608_Field1 = new ASTSubtitle[] { new ASTSubtitle(), new ASTSubtitle() };
        private ASTSubtitleProperty[] currentSubtitleProperty608_Field1 = new ASTSubtitleProperty[] { new ASTSubtitleProperty(), new ASTSubtitleProperty() };
        private ASTSubtitle[] astSubtitle608_Field2 = new ASTSubtitle[] { new ASTSubtitle(), new ASTSubtitle() };
        private ASTSubtitleProperty[] currentSubtitleProperty608_Field2 = new ASTSubtitleProperty[] { new ASTSubtitleProperty(), new ASTSubtitleProperty() };
        private CaptioningMode608[] m_captionMode608Field1 = new CaptioningMode608[] { CaptioningMode608.OFF, CaptioningMode608.OFF};
        /// <summary>
        /// Declared PAINT_ON, but Reset, run by both constructors, sets both slots to OFF.
        /// </summary>
        private CaptioningMode608[] m_captionMode608Field2 = new CaptioningMode608[] { CaptioningMode608.PAINT_ON, CaptioningMode608.PAINT_ON };
        private ASTSubtitle astSubtitle608_XDS = new ASTSubtitle();
        private ASTSubtitleProperty currentSubtitleProperty608_XDS = new ASTSubtitleProperty();
        private int[] m_frameRateNumeratorDenominator = new int[2];
        private int m_iNumSequencesPerFrame = 1;
        /// <summary>
        /// Frame rate used while decoding; DecodeH264Stream overwrites it with its argument.
        /// </summary>
        public double m_dblFramRate = 29.97;
        private int[] m_iNumUnderlineChangesField1 = new int[2];
        private int[] m_iNumUnderlineChangesField2 = new int[2];
        private int[] m_iNumItalicChangesField1 = new int[2];
        private int[] m_iNumItalicChangesField2 = new int[2];
        private List<int> list708ServiceSubtitleTextCount = new List<int>();
        private List<int> list608Field1ServiceSubtitleTextCount = new List<int>();
        private List<int> list608Field2ServiceSubtitleTextCount = new List<int>();
        /// <summary>
        /// 708 subtitle IDs begin at 1000000, while InitialiseRealTimeASTData restarts
        /// i608SubtitleID at 0, so the two counters start one million apart.
        /// </summary>
        private int i708SubtitleID = 1000000;
        private int iBlockSize = -1;
        private int iPrevPktSize = -1;
        private int iPrevPacket = -1;
        private bool m_b708ExpectServiceBlockHeader = true;
        private int m_iStreamSequence = -1;
        private int m_iCurrentServiceNumber { get; set; }
        private bool m_bProcessingXDS { get; set; }
        private int m_iRollUpRows1 = 0;
        private int m_iRollUpRows2 = 0;
        private int m_iNumRowsRolledUp1 = 0;
        private int m_iNumRowsRolledUp2 = 0;
        /// <summary>
        /// Lists of 608 properties for field 1 and field 2, two slots each;
        /// InitialiseRealTimeASTData empties all four.
        /// </summary>
        public List<ASTSubtitleProperty>[] subtitlesToShow1 = new List<ASTSubtitleProperty>[2] { new List<ASTSubtitleProperty>(), new List<ASTSubtitleProperty>() };
        public List<ASTSubtitleProperty>[] subtitlesToShow2 = new List<ASTSubtitleProperty>[2] { new List<ASTSubtitleProperty>(), new List<ASTSubtitleProperty>() };
        private int m_iNumSpecialNorthAmericanCharacter = 0;
        private bool bNew608PropertyCreated = false;

        /// <summary>
        /// Last byte pair handled on each 608 field, set back to 0 by Reset.
        /// </summary>
        private byte prevByte1Field1 = 0;
        private byte prevByte2Field1 = 0;
        private byte prevByte1Field2 = 0;
        private byte prevByte2Field2 = 0;

        XDSHandlerClass XDSHandler;

        /// <summary>
        /// Builds a decoder with no input file or output directory; m_bPreProcess is stored before
        /// Reset because Reset does not set it.
        /// </summary>
        public CaptionsDecoders(bool bAspectRatio169, bool bPreProcess=false)
        {
            m_bPreProcess = bPreProcess;
            Reset(bAspectRatio169);
        }
        /// <summary>
        /// Stores the file and output options that the decode methods use, then calls Reset for the
        /// rest of the state.
        /// </summary>
        public CaptionsDecoders(string sFilename, bool bAspectRatio169, string sOutDirectory = null, bool bIgnorePositioning = false, bool bShowHiddenCaptions = false, bool bPreProcess=false)
        {
            m_sFilename = sFilename;
            m_sOutDirectory = sOutDirectory;
            m_bShowHiddenCaptions = bShowHiddenCaptions;
            m_bIgnorePositioning = bIgnorePositioning;
            m_bPreProcess = bPreProcess;
            Reset(bAspectRatio169);
        }

        ~CaptionsDecoders()
        {
        }

        /// <summary>
        /// Reads the file in BUF_SIZE chunks and steps a stage machine over the bytes to find NAL
        /// start codes. With iTimeOutSecs at -1 the outer loop runs exactly once, since bStreaming
        /// is cleared after the first pass and the elapsed-time test against -1000 ms is then
        /// false. With a positive timeout the loop keeps reading from where it stopped, so bytes
        /// appended to a growing file are picked up until none arrive for that many seconds. With 0
        /// the outer loop never runs. Any exception ends the method with nothing reported to the
        /// caller.
        /// </summary>
        public void DecodeH264Stream(double dblFrameRate, int iTimeOutSecs = -1, bool bOutputProgress = false)
        {
            m_dblFramRate = dblFrameRate;
            List<H264CDP> lstH264CDP = new List<H264CDP>();
            int iProgress = 0;
            try
            {
                FileInfo fileInfo = new FileInfo(m_sFilename);
                // The file length is taken once up front and used as the divisor for the progress
                // percentage.
                long iFileSizeBytes = fileInfo.Length;
                // FileShare.ReadWrite lets another process keep writing the file while it is read
                // here.
                using (FileStream sr = File.Open(m_sFilename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    byte[] buf = new byte[BUF_SIZE];
                    // Holds the last three bytes seen for start code matching; it survives across
                    // reads, so a start code split between two chunks is still found.
                    byte[] sequenceNALTest = new byte[65536];
                    int iRead;
                    int i = 0;
                    int iSequenceNALTestCount = 0;
                    long iTotalBytesRead = 0;

                    H264ReadStage stage = H264ReadStage.NAL;

                    m_iCurrentFrame = 0;
                    DateTime dtLast = DateTime.Now;
                    DateTime dtLastHeartBeat = dtLast;
                    bool bStreaming = false;
                    if (iTimeOutSecs == -1)
                    {
                        bStreaming = true;
                    }

                    while ((DateTime.Now.Subtract(dtLast).TotalMilliseconds < 1000.0 * iTimeOutSecs) || bStreaming)
                    {
                        while ((iRead = sr.Read(buf, 0, buf.Length)) > 0)
                        {
                            // Each chunk of data restarts the timeout window.
                            dtLast = DateTime.Now;
                            iTotalBytesRead += iRead;
                            if (bOutputProgress)
                            {
                                // Percentage of bytes read against the last known file length,
                                // e.g. 524,288 of 1,048,576 bytes gives 50.
                                iProgress = (int)((double)iTotalBytesRead / iFileSizeBytes * 100);
                                if (iTimeOutSecs == -1)
                                {
                                    Console.WriteLine("Decoding=" + iProgress + "%");
                                }
                                else
                                {
                                    // In timed mode the file length is read again for each chunk.
                                    // If it has not grown and the last growth was over five
                                    // seconds ago, the percentage is printed; otherwise the
                                    // running byte count is printed as streaming.
                                    long iLastDataSize = iFileSizeBytes;
                                    iFileSizeBytes = new FileInfo(m_sFilename).Length;
                                    if (iFileSizeBytes == iLastDataSize)
                                    {
                                        if (DateTime.Now.Subtract(dtLastHeartBeat).TotalMilliseconds > 5000)
                                        {
                                            Console.WriteLine("Decoding=" + iProgress + "%");
                                        }
                                        else
                                        {
                                            Console.WriteLine(iTotalBytesRead + " Streaming");
                                        }
                                    }
                                    else
                                    {
                                        dtLastHeartBeat = DateTime.Now;
                                        Console.WriteLine(iTotalBytesRead + " Streaming");
                                    }
                                }
                            }

                            i = 0;
                            while (i < iRead)
                            {
                                if (stage == H264ReadStage.NAL)
                                {
                                    if (i <= iRead - 1)
                                    {
                                        // The first three bytes fill the window; after that each
                                        // byte shifts the window left by one, so it always holds
                                        // the latest three bytes.
                                        if (iSequenceNALTestCount < 3)
                                        {
                                            sequenceNALTest[iSequenceNALTestCount] = buf[i];
                                            iSequenceNALTestCount++;
                                        }
                                        else
                                        {
                                            sequenceNALTest[0] = sequenceNALTest[1];
                                            sequenceNALTest[1] = sequenceNALTest[2];
                                            sequenceNALTest[2] = buf[i];
                                        }
                                        i++;

                                        // A 00 00 01 window marks a start code; the count goes
                                        // back to 0 so the window refills before the next match.
                                        if ((iSequenceNALTestCount >= 3) && (sequenceNALTest[0] == 0) && (sequenceNALTest[1] == 0) && (sequenceNALTest[2] == 1))
                                        {
                                            iSequenceNALTestCount = 0;
                                            stage = H264ReadStage.NAL_TYPE;
                                        }
                                    }
                                }

                                if (stage == H264ReadStage.NAL_TYPE)
                                {
                                    // This block can run in the same pass that just took the last
                                    // byte of the chunk, so the guard leaves the type byte to be
                                    // read from the next chunk.
                                    if (i <= iRead - 1)
                                    {
                                        // The low five bits of the byte after a start code give
                                        // the NAL unit type.
                                        int type = buf[i] & 0x1F;
                                        i++;
                                        // A type other than 7 leaves the stage at NAL_TYPE, so the
                                        // following byte is tested as a type in turn.
                                        if (type == 7) // NAL_SPS
                                        {
                                            stage = H264ReadStage.NAL_SPS;
                                        }
                                        iSequenceNALTestCount = 0;
                                    }
                                }

                                // In NAL_SPS each byte is stepped over without being inspected.
                                if (stage == H264ReadStage.NAL_SPS)
                                {
                                    i++;
                                }
                            }
                        }
                        // Clearing bStreaming after one full read makes the -1 case finish after a
                        // single pass.
                        if (iTimeOutSecs == -1)
                        {
                            bStreaming = false;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Scans the whole file once for GA94 markers followed by type code 0x03, passes each cc
        /// triplet found to ProcessCCData, then writes the collected captions. Payloads are only
        /// read when they lie wholly inside one read buffer.
        /// </summary>
        public void DecodeStream2()
        {
            using (Stream sr = File.OpenRead(m_sFilename))
            {
                byte[] buf = new byte[BUF_SIZE];
                int iRead;
                int i = 0;
                long iTotalBytesRead = 0;
                byte[] cdpBuf = null;
                while ((iRead = sr.Read(buf, 0, buf.Length)) > 0)
                {
                    i = 0;
                    while (i < iRead)
                    {
                        // The check uses iRead, so the marker test and the CDP copy look only at
                        // bytes from the current read.
                        if (i < iRead - 6) // need at least 6 chars in buffer
                        {
                            // CDP data (GA94)
                            if ((buf[i] == 71) && (buf[i + 1] == 65) && (buf[i + 2] == 57) && (buf[i + 3] == 52))
                            {
                                // Steps past the four marker bytes to the type code.
                                i += 4;

                                // DTVCC data type code
                                if (buf[i] == 0x03)
                                {
                                    // The type code and the byte after it are both skipped, so the
                                    // count byte is taken two bytes past the type code.
                                    i++;
                                    i++;
                                    int ccount = 0;

                                    byte ccount_temp = buf[i];
                                    // The low five bits give the number of three-byte cc
                                    // constructs; for example 0x54 gives a count of 20, so 60
                                    // bytes follow.
                                    ccount = ccount_temp & 0x1F;
                                    bool process_cc_data_flag = Helper.IsBitSet(ccount_temp, 6);
                                    bool additional_data_flag = Helper.IsBitSet(ccount_temp, 5);

                                    i++;

                                    // If processing is flagged off, or the 3 × count bytes run
                                    // past this read, nothing is copied and scanning continues
                                    // from the byte after the count, so a payload split between
                                    // two reads is not decoded.
                                    if (process_cc_data_flag && (i + ccount * 3 <= iRead))
                                    {
                                        cdpBuf = new byte[ccount * 3];
                                        // Blockcopy use number bytes NOT count of array units
                                        Buffer.BlockCopy(buf, i, cdpBuf, 0, (ccount * 3));
                                        int packetIndex = 0;
                                        for (int j = 0; j < ccount; j++)
                                        {
                                            // Every construct starts with a marker byte whose top
                                            // five bits must all be set; the first one that fails
                                            // ends this payload.
                                            byte marker = cdpBuf[packetIndex];
                                            packetIndex++;
                                            if ((marker & 0xF8) != 0xF8)
                                                break;
                                            // IsBitSet(marker, 2) gives the valid flag and the low
                                            // two bits the cc type; all four types go straight to
                                            // ProcessCCData here, unlike
                                            // DecodeGenericAncillaryStream, which handles types 2
                                            // and 3 separately.
                                            bool cc_valid = Helper.IsBitSet(marker, 2);
                                            int cc_type = marker & 0x03;

                                            if (packetIndex < cdpBuf.Length)
                                            {
                                                byte cc_data_1 = cdpBuf[packetIndex];
                                                byte cc_data_2 = cdpBuf[packetIndex + 1];

                                                ProcessCCData(cc_type, cdpBuf[packetIndex], cdpBuf[packetIndex + 1], cc_valid);
                                            }
                                            packetIndex += 2;
                                        }
                                        // Moves past the bytes actually looked at; if the loop
                                        // stopped on a bad marker at construct 2, packetIndex is
                                        // 7, one past that marker.
                                        i += packetIndex;
                                    }
                                }
                            }
                            else
                            {
                                i++;
                            }
                        }
                        else
                        {
                            i++;
                        }
                    }
                    iTotalBytesRead += i;
                }
            }

            // Output is written once, after the last read returns no data.
            WriteSCTE128CaptionsToASTFiles(null, null);
        }

        /// <summary>
        /// Finds caption packets in a byte stream with a stage machine: a five-byte header pattern,
        /// a count byte, a frame rate byte, a flags byte, two counter bytes, an identifier byte, a
        /// flags byte holding the construct count, then the constructs themselves. A failed check
        /// at the frame rate, flags or identifier stage sends the machine back to header search.
        /// sequenceNALTest is the shared accumulator for the header window, counter bytes and
        /// payload, with iSequenceNALTestCount bytes filled and cdpCount bytes of a split field
        /// already held, so fields cut by a read boundary are completed from the next read.
        /// </summary>
        public void DecodeGenericAncillaryStream(bool bOutputProgress = false)
        {
            int iProgress = 0;
            FileInfo fileInfo = new FileInfo(m_sFilename);
            long iFileSizeBytes = fileInfo.Length;
            using (Stream sr = File.OpenRead(m_sFilename))
            {
                byte[] buf = new byte[BUF_SIZE];
                int iRead;
                {
                    long iTotalBytesRead = 0;
                    MXFH264H265ReadStage stage = MXFH264H265ReadStage.HEADER_61_01_N_96_69;
                    byte[] sequenceNALTest = new byte[65536];
                    int iSequenceNALTestCount = 0;
                    int cdpPacketIndex = 0;
                    int cdpCount = 0;
                    while ((iRead = sr.Read(buf, 0, buf.Length)) > 0)
                    {
                        iTotalBytesRead += iRead;
                        if (bOutputProgress)
                        {
                            iProgress = (int)((double)iTotalBytesRead / iFileSizeBytes * 100);
                            Console.WriteLine("Packet decoding=" + iProgress + "%");
                        }
                        int i = 0;
                        // Read never returns more than buf.Length, which is BUF_SIZE, so lenToRead
                        // always equals iRead.
                        int lenToRead = Math.Min(BUF_SIZE, iRead);
                        while (i < lenToRead)
                        {
                            if (stage == MXFH264H265ReadStage.HEADER_61_01_N_96_69)
                            {
                                if (i <= lenToRead - 1)
                                {
                                    // Five-byte sliding window, built the same way as the start
                                    // code search in DecodeH264Stream.
                                    if (iSequenceNALTestCount < 5)
                                    {
                                        sequenceNALTest[iSequenceNALTestCount] = buf[i];
                                        iSequenceNALTestCount++;
                                    }
                                    else
                                    {
                                        sequenceNALTest[0] = sequenceNALTest[1];
                                        sequenceNALTest[1] = sequenceNALTest[2];
                                        sequenceNALTest[2] = sequenceNALTest[3];
                                        sequenceNALTest[3] = sequenceNALTest[4];
                                        sequenceNALTest[4] = buf[i];
                                    }
                                    i++;

                                    // The third window byte is not tested, so any value there
                                    // matches; on a match the window count returns to 0 for the
                                    // later stages.
                                    if ((iSequenceNALTestCount >= 5) && (sequenceNALTest[0] == 0x61) && (sequenceNALTest[1] == 0x01)
                                        && (sequenceNALTest[3] == 0x96) && (sequenceNALTest[4] == 0x69))
                                    {
                                        stage = MXFH264H265ReadStage.CDP_DATA_COUNT;
                                        iSequenceNALTestCount = 0;
                                        cdpCount = 0;
                                    }
                                }
                            }

                            if (stage == MXFH264H265ReadStage.CDP_DATA_COUNT)
                            {
                                if (i <= lenToRead - 1)
                                {
                                    // The count byte is read and stepped over without being used.
                                    byte iCDPCount = buf[i];
                                    i++;
                                    stage = MXFH264H265ReadStage.FRAME_RATE;
                                    iSequenceNALTestCount = 0;
                                    cdpCount = 0;
                                }
                            }
                            if (stage == MXFH264H265ReadStage.FRAME_RATE)
                            {
                                if (i <= lenToRead - 1)
                                {
                                    // GetFrameRate is given the whole byte, but the stage only
                                    // moves on when the low four bits are all set, e.g. 0x4F
                                    // passes and 0x40 goes back to header search.
                                    int iFrameRate = buf[i] & 0x0F;
                                    byte iFrameRateTest = buf[i];
                                    m_frameRateNumeratorDenominator = GetFrameRate(buf[i]);
                                    i++;
                                    if ((iFrameRate == 0x0F))
                                    {
                                        stage = MXFH264H265ReadStage.FLAGS;
                                    }
                                    else
                                    {
                                        stage = MXFH264H265ReadStage.HEADER_61_01_N_96_69;
                                    }
                                    iSequenceNALTestCount = 0;
                                    cdpCount = 0;
                                }
                            }

                            if (stage == MXFH264H265ReadStage.FLAGS)
                            {
                                if (i <= lenToRead - 1)
                                {
                                    // The header is only followed further when IsBitSet reports
                                    // bit 1 of this byte set.
                                    if (Helper.IsBitSet(buf[i], 1))
                                    {
                                        stage = MXFH264H265ReadStage.CDP_COUNTER;
                                    }
                                    else
                                    {
                                        stage = MXFH264H265ReadStage.HEADER_61_01_N_96_69;
                                    }
                                    i++;
                                    iSequenceNALTestCount = 0;
                                    cdpCount = 0;
                                }
                            }
                            if (stage == MXFH264H265ReadStage.CDP_COUNTER)
                            {
                                // Needs 2 − cdpCount more bytes; if fewer remain, they are kept
                                // and counted. Example: with iRead 100 and i 99, the test 99 > 98
                                // holds, one byte is saved and cdpCount becomes 1; on the next
                                // read 0 > 99 fails, one more byte is copied, and the two counter
                                // bytes are the last two in the accumulator.
                                if (i > iRead - (2 - cdpCount))   // need at least 2 bytes still in buffer
                                {
                                    // Don't have enough data, read some more
                                    cdpCount = iRead - i;
                                    Buffer.BlockCopy(buf, i, sequenceNALTest, iSequenceNALTestCount, cdpCount);
                                    i += cdpCount;
                                    iSequenceNALTestCount += cdpCount;
                                }
                                else
                                {
                                    Buffer.BlockCopy(buf, i, sequenceNALTest, iSequenceNALTestCount, 2 - cdpCount);
                                    i += (2 - cdpCount);
                                    iSequenceNALTestCount += (2 - cdpCount);
                                    // Both counter bytes are read back from the accumulator, so
                                    // the same code serves a counter that arrived in one read or
                                    // in two.
                                    byte sequenceCount1 = sequenceNALTest[iSequenceNALTestCount - 2];
                                    byte sequenceCount2 = sequenceNALTest[iSequenceNALTestCount - 1];
                                    stage = MXFH264H265ReadStage.CDP_DATA_IDENTIFIER;
                                    cdpCount = 0;
                                }
                            }
                            if (stage == MXFH264H265ReadStage.CDP_DATA_IDENTIFIER)
                            {
                                if (i <= lenToRead - 1)
                                {
                                    // Only 0x72 leads on to the construct flags; any other byte
                                    // restarts header search.
                                    if (buf[i] == 0x72)
                                    {
                                        stage = MXFH264H265ReadStage.CDP_FLAGS;
                                    }
                                    else
                                    {
                                        stage = MXFH264H265ReadStage.HEADER_61_01_N_96_69;
                                    }
                                    i++;
                                    iSequenceNALTestCount = 0;
                                    cdpCount = 0;
                                }
                            }
                            if (stage == MXFH264H265ReadStage.CDP_FLAGS)
                            {
                                if (i <= lenToRead - 1)
                                {
                                    // The low five bits are the construct count, and times 3 give
                                    // the payload length, e.g. 0xF4 gives 20 constructs and 60
                                    // bytes. The accumulator is emptied so the payload lands at
                                    // its start.
                                    cdpPacketIndex = (buf[i] & 0x1F) * 3;
                                    bool time_code_flag = Helper.IsBitSet(buf[i], 7);
                                    bool ccdata_flag = Helper.IsBitSet(buf[i], 6);
                                    bool svcinfo_flag = Helper.IsBitSet(buf[i], 5);
                                    i++;
                                    stage = MXFH264H265ReadStage.PROCESS_CDP;
                                    iSequenceNALTestCount = 0;
                                    cdpCount = 0;
                                }
                            }
                            if (stage == MXFH264H265ReadStage.PROCESS_CDP)
                            {
                                // The first test asks whether the bytes left in this read cover
                                // the rest of the payload. Example: a 60-byte payload with 20
                                // bytes left takes the else branch, saving 20 and setting cdpCount
                                // to 20; on the next read 0 <= lenToRead − 40 holds and the last
                                // 40 bytes are copied behind them.
                                if ((i <= lenToRead - cdpPacketIndex - cdpCount) || ((lenToRead - cdpPacketIndex - cdpCount) < 0))
                                {
                                    Buffer.BlockCopy(buf, i, sequenceNALTest, iSequenceNALTestCount, cdpPacketIndex - cdpCount);
                                    // The full payload is copied out of the accumulator, which the
                                    // later stages reuse.
                                    byte[] cdp_packet_temp = new byte[cdpPacketIndex];
                                    Buffer.BlockCopy(sequenceNALTest, 0, cdp_packet_temp, 0, cdpPacketIndex);
                                    // One frame is counted per payload taken in.
                                    m_iCurrentFrame++;
                                    i += (cdpPacketIndex - cdpCount);
                                    iSequenceNALTestCount += (cdpPacketIndex - cdpCount);
                                    int packetIndex = 0;
                                    // seq and iNumBytes live for one payload only, so type 2
                                    // constructs seen before the first type 3 construct in it are
                                    // dropped, since iNumBytes is still -1.
                                    int seq = 0;
                                    int iNumBytes = -1;
                                    for (int j = 0; j < cdpPacketIndex / 3; j++)
                                    {
                                        byte marker = cdp_packet_temp[packetIndex];
                                        packetIndex++;
                                        if ((marker & 0XF8) != 0xF8)
                                            break;

                                        bool cc_valid = Helper.IsBitSet(marker, 2);
                                        int cc_type = marker & 0x03;
                                        byte cc_data_1 = cdp_packet_temp[packetIndex];
                                        byte cc_data_2 = cdp_packet_temp[packetIndex + 1];

                                        // Types 0 and 1 carry 608 pairs for fields 1 and 2 and are
                                        // passed on at once.
                                        if ((cc_type == 0) || (cc_type == 1))
                                        {
                                            ProcessCCData(cc_type, cdp_packet_temp[packetIndex], cdp_packet_temp[packetIndex + 1], cc_valid);
                                        }
                                        else
                                        {
                                            // A type 3 construct restarts the byte count: the top
                                            // two bits of its first byte become the sequence
                                            // number, and its second byte gives a service number
                                            // in the top three bits, less one and never below 0,
                                            // plus a byte count in the low five bits. Example:
                                            // 0x43 gives service 1 and 3 bytes.
                                            if (cc_type == 3)
                                            {
                                                seq = 0;
                                                m_iPrevSequence = m_iSequence;
                                                m_iSequence = (cdp_packet_temp[packetIndex] & 0xC0) >> 6;
                                                byte iNumTemp = cdp_packet_temp[packetIndex];
                                                m_iCurrentServiceNumber = ((cdp_packet_temp[packetIndex + 1] & 0xE0) >> 5) - 1;
                                                iNumBytes = cdp_packet_temp[packetIndex + 1] & 0x1F;
                                                if (m_iCurrentServiceNumber < 0)
                                                    m_iCurrentServiceNumber = 0;
                                                // The service list grows until the service number is
                                                // a valid index, e.g. service 1 with one entry adds
                                                // one more.
                                                while (m_iCurrentServiceNumber >= captionsData708Service.Count)
                                                    captionsData708Service.Add(new CaptionsData708());     // Have not seen this 708 service before
                                            }
                                            else if (iNumBytes > 0)
                                            {
                                                // seq is 2 for the first construct after the type 3
                                                // header and grows by 2. With iNumBytes 3: seq 2
                                                // passes both bytes, seq 4 equals iNumBytes + 1 and
                                                // passes the first byte with 0x03 in place of the
                                                // second, and seq 6 passes nothing.
                                                if (seq == (iNumBytes + 1))
                                                {
                                                    ProcessCCData(cc_type, cdp_packet_temp[packetIndex], 0x03, cc_valid);
                                                }
                                                else if (seq <= iNumBytes)
                                                {
                                                    ProcessCCData(cc_type, cdp_packet_temp[packetIndex], cdp_packet_temp[packetIndex + 1], cc_valid);
                                                }
                                            }
                                            seq += 2;
                                        }

                                        packetIndex += 2;
                                    }
                                    // After the payload the machine always goes back to header
                                    // search, whatever the markers held.
                                    stage = MXFH264H265ReadStage.HEADER_61_01_N_96_69;
                                    iSequenceNALTestCount = 0;
                                    cdpCount = 0;
                                }
                                else
                                {
                                    // Don't have enough data, read some more
                                    cdpCount = lenToRead - i;
                                    // Keeps whatever is left of this read and records how much of
                                    // the payload is now held.
                                    Buffer.BlockCopy(buf, i, sequenceNALTest, iSequenceNALTestCount, cdpCount);
                                    i += cdpCount;
                                    iSequenceNALTestCount += cdpCount;
                                }
                            }
                        }
                    }
                }
            }
            // Captions gathered from every payload are written once the file has been read to its
            // end.
            WriteSCTE128CaptionsToASTFiles(null, null);
        }
        /// <summary>
        /// Prepares for real-time decoding after Reset, which turns real-time mode off, so calling
        /// Reset afterwards undoes the flag set here. Subtitle IDs and previous counts restart, the
        /// per-field caption counts get one zero per slot, and the 708 counts start empty.
        /// </summary>
        public void InitialiseRealTimeASTData()
        {
            // Reset some indices so captions are added correctly to list of captions
            m_bRealTimeDecoding = true;
            i608SubtitleID = 0;
            i708SubtitleID = 1000000;
            iPrev708CaptionsCount = 0;
            iPrevXDSCaptionsCount = 0;
            iPrevSCTE20CaptionsCount = 0;

            // Only the first six of the m_iNumWindows lists are emptied here; Reset empties all of
            // them.
            includeInRealTime[0].Clear();
            includeInRealTime[1].Clear();
            includeInRealTime[2].Clear();
            includeInRealTime[3].Clear();
            includeInRealTime[4].Clear();
            includeInRealTime[5].Clear();

            // Clear text that is on the current frame
            subtitlesToShow1[0].Clear();
            subtitlesToShow1[1].Clear();
            subtitlesToShow2[0].Clear();
            subtitlesToShow2[1].Clear();

            // Nothing from XDS is marked as shown or previously shown.
            subtitlesToShowXDS = null;
            prev_subtitlesToShowXDS = null;

            // Reset the count of captions per service and field
            list708ServiceSubtitleTextCount.Clear();
            list608Field1ServiceSubtitleTextCount.Clear();
            // Two zeros per field, one for each of the two 608 slots.
            list608Field1ServiceSubtitleTextCount.Add(0);
            list608Field1ServiceSubtitleTextCount.Add(0);
            list608Field2ServiceSubtitleTextCount.Clear();
            list608Field2ServiceSubtitleTextCount.Add(0);
            list608Field2ServiceSubtitleTextCount.Add(0);

            // Runs last, after all the counts and lists above have been reset; it is passed a
            // one-byte array holding 255.
            DeleteWindow(new byte[] {255});
        }
    }
}
