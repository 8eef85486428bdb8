/*
 * Holds the nested types the caption decoder shares. These are the CEA-708 window geometry that
 * turns an anchor point, row and column into screen percentages, the per-decoder 708 state,
 * containers that group raw caption packets by timestamp or by picture, and the enums that name
 * each step of the per-format parsing state machines. Within WindowStyle,
 * ResetCurrentSubtitleProperty starts a fresh property list positioned at row 0 and column 0 via
 * the two Calculate methods, and MoveSubtitlesUpRow later shifts every stored entry upward.
 */
using SubtitleConverter;
using System;
using System.Collections.Generic;

namespace Captions_Decoder
{
    public partial class CaptionsDecoders
    {
        private partial class WindowStyle
        {
            /// <summary>
            /// Replaces the list instead of clearing it, leaving exactly one default property. It
            /// then zeroes the roll-up row count and places the window origin at row 0 and column 0
            /// for the chosen aspect ratio.
            /// </summary>
            public void ResetCurrentSubtitleProperty(bool bAspectRatio169)
            {
                subtitleProperties708 = new List<ASTSubtitleProperty>();
                var subtitleProperty = new ASTSubtitleProperty();
                subtitleProperties708.Add(subtitleProperty);

                NumRollUpRows = 0;
                // Uses the default row count of 16, so the zero-count early return cannot trigger
                // here.
                Y = CalculateDisplayRowNum(0);
                X = CalculateDisplayColNum(0, bAspectRatio169);
            }

            /// <summary>
            /// Converts AnchorHorizontal to a percentage of a 210-unit (16:9) or 160-unit (4:3)
            /// width, then adds iCol as a share of ColumnCount plus one columns. Example with
            /// AnchorID 0, AnchorHorizontal 80, 4:3, iCol 4 and ColumnCount 31: 80/160*100 = 50,
            /// plus 4/32*100 = 12.5, gives 62.
            /// </summary>
            public int CalculateDisplayColNum(int iCol, Boolean bAspectRatio169)
            {
                int iColWidth = ColumnCount + 1;

                double iMaxWidth = (bAspectRatio169 == true) ? 210 : 160;
                int iAnchorPointX = 0;

                // Anchors 1, 4 and 7 subtract half the width first, so 4:3 with AnchorHorizontal
                // 120 gives (120-80)/160*100 = 25. Negative results are clamped to 0.
                if (AnchorID == 1 || AnchorID == 4 || AnchorID == 7)
                {
                    iAnchorPointX = (int)(((AnchorHorizontal - (iMaxWidth / 2)) / iMaxWidth) * 100);
                    if (iAnchorPointX < 0)
                        iAnchorPointX = 0;
                }
                else if (AnchorID == 2 || AnchorID == 5 || AnchorID == 8)
                {
                    // Anchors 2, 5 and 8 subtract the full width, so any AnchorHorizontal below
                    // the width clamps to 0.
                    iAnchorPointX = (int)(((AnchorHorizontal - iMaxWidth) / iMaxWidth) * 100);
                    if (iAnchorPointX < 0)
                        iAnchorPointX = 0;
                }
                else
                {
                    // Anchors 0, 3, 6 and any other AnchorID land here without clamping.
                    iAnchorPointX = (int)((AnchorHorizontal / (double)iMaxWidth) * 100);
                }
                
                // Truncates once after summing, and the result is not limited to 100.
                return (int)(iAnchorPointX + ((iCol / (double)iColWidth) * 100));
            }

            /// <summary>
            /// Returns a Y percentage. iRowCount is only tested for zero, because each row is
            /// always 1/16 of the height. AnchorVertical is scaled against 100 with relative
            /// positioning and against 75 otherwise.
            /// </summary>
            public int CalculateDisplayRowNum(int iRow, int iRowCount = 16)
            {
                if (iRowCount == 0)
                    return 0;
                
                double iMaxHeight = (RelativePositioning == true) ? 100 : 75;
                int iAnchorPointYPercentage = 0;
                // find out anchor loc
                iAnchorPointYPercentage = (int)((AnchorVertical / (double)iMaxHeight) * 100);

                int iRowY = 0;
                if (AnchorID < 3)
                {
                    // Example: AnchorVertical 30 without relative positioning gives 40. Row 2 adds
                    // 12.5, so the result truncates to 52.
                    iRowY = (int)(iAnchorPointYPercentage + ((iRow / 16d) * 100));
                }
                else if (AnchorID > 5)
                {
                    // AnchorIDs above 5 subtract iRow+1 rows. With the same anchor of 40 and row
                    // 2, 40 - 18.75 truncates to 21.
                    iRowY = (int)(iAnchorPointYPercentage -
                                  (((iRow + 1) / 16d) * 100));
                }
                else
                {
                    // AnchorIDs 3 to 5 use the same formula as 0 to 2.
                    iRowY = (int)(iAnchorPointYPercentage +
                                  ((iRow / 16d) * 100));
                }

                return iRowY;
            }

            /// <summary>
            /// Shifts every stored subtitle property up by the height of iNumRows rows.
            /// Each row is 1/16 of the screen height, and the window's anchor offset is not added.
            /// </summary>
            public void MoveSubtitlesUpRow(int iNumRows)
            {
                // Truncation happens per call, so one row moves by 6, not 6.25, and eight rows
                // move by 50. Repeated single-row moves can therefore differ from positions built
                // by CalculateDisplayRowNum.
                int diff = (int)((iNumRows / 16d) * 100);
                foreach (var ast in subtitleProperties708)
                {
                    ast.Y -= diff;
                }
            } 
        }
        /// <summary>
        /// Per-decoder CEA-708 state: the window slots, the selected window, counters and
        /// parameters for the control code being read, and the subtitle being assembled.
        /// </summary>
        private class CaptionsData708
        {
            public WindowStyle[] Windows708 { get; set; }
            /// <summary>
            /// Null means no window has been selected yet.
            /// </summary>
            public int? m_iCurrentWindow708 { get; set; }

            public int m_iNum708CommandParameters { get; set; }
            public int m_iNum708Text { get; set; }
            public byte m_bControlCode708 { get; set; }
            public byte[] m_ControlCodeParams708 { get; set; }
            public ASTSubtitle astSubtitle708 { get; set; }
            public bool m_bLastCommandWasDeleteWindows708 { get;  set; }
            /// <summary>
            /// Not set in the constructor, so it starts at 0.
            /// </summary>
            public int MaxColumns { get; set; }

            public CaptionsData708()
            {
                // Eight slots, all null until assigned, so readers must check an entry before
                // using it.
                Windows708 = new WindowStyle[8];
                m_iCurrentWindow708 = null;
                m_iNum708CommandParameters = 0;
                m_iNum708Text = 0;
                m_ControlCodeParams708 = null;
                astSubtitle708 = new ASTSubtitle();
                m_bLastCommandWasDeleteWindows708 = false;
            }
        }
        /// <summary>
        /// Collects raw caption packets as byte arrays under one presentation timestamp.
        /// </summary>
        private class CDP
        {
            ulong m_uPTS;
            private List<byte[]> m_CDPList = new List<byte[]>();
            /// <summary>
            /// Returns the same list created with the object, so callers add packets to it
            /// directly.
            /// </summary>
            public List<byte[]> CDPList { get { return m_CDPList; } }

            public ulong PTS
            {
                get
                {
                    return m_uPTS;
                }

                set
                {
                    m_uPTS = value;
                }
            }
        }
        /// <summary>
        /// Raw SCTE 128 and SCTE 20 caption payloads for one picture, tagged with its sequence
        /// number and frame type.
        /// </summary>
        public class MPEGCDP
        {
            public int SequenceNumber { get; set; }
            public int FrameType { get; set; }

            byte[] m_SCTE128CDP;
            public byte[] SCTE128CTP
            {
                get
                {
                    return m_SCTE128CDP;
                }

                set
                {
                    m_SCTE128CDP = value;
                }
            }

            private byte[] m_SCTE20CDP;
            public byte[] SCTE20CTP
            {
                get
                {
                    return m_SCTE20CDP;
                }

                set
                {
                    m_SCTE20CDP = value;
                }
            }
        }
        /// <summary>
        /// Like MPEGCDP but carries only the SCTE 128 payload.
        /// </summary>
        private class H264CDP
        {
            public int SequenceNumber { get; set; }
            public int FrameType { get; set; }

            byte[] m_SCTE128CDP;
            public byte[] SCTE128CTP
            {
                get
                {
                    return m_SCTE128CDP;
                }

                set
                {
                    m_SCTE128CDP = value;
                }
            }
        }
        /// <summary>
        /// ROLL is zero, so a default-initialized value reads as roll-up.
        /// </summary>
        public enum CaptioningMode608
        {
            ROLL = 0,
            POP_ON,
            PAINT_ON,
            OFF,
            // CaptionsDecoders.CaptionText.cs names roll-up so, as ASTSubtitleProperty.CaptioningMode608 does.
            ROLL_UP = ROLL
        }
        /// <summary>
        /// Values match the two-bit cc_type field of CEA-708 cc_data entries: 0 and 1 carry line-21
        /// field data, and 2 and 3 carry DTVCC packet bytes, with 3 starting a packet.
        /// </summary>
        public enum CC_TYPE
        {
            NTSC_CC_FIELD1 = 0,
            NTSC_CC_FIELD2 = 1,
            DTVCC_PACKET_DATA = 2,
            DTVCC_PACKET_DATA_START = 3
        }
        private enum Stage
        {
            NONE = 0,
            SEARCH_CDO_IDENTIFIER,
            PROCESSING_CDP
        }
        /// <summary>
        /// Starts at 1, so default(ReadStage) is not a named member. Several stage enums below
        /// follow the same pattern.
        /// </summary>
        private enum ReadStage
        {
            NUMBER_OF_LINES = 1,
            LINE_NUMBER,
            WRAPPING_TYPE,
            PAYLOAD_SAMPLE_CODING,
            PAYLOAD_SAMPLE_COUNT,
            PAYLOAD,
        }
        private enum GXFStage
        {
            NONE = 0,
            FIND_PAYLOAD,
            FIND610101,
            FIND9669,
            PROCESSING_CDP
        }
        private enum MXFH264H265ReadStage
        {
            HEADER_61_01_N_96_69 = 1,
            CDP_DATA_COUNT,
            FRAME_RATE,
            FLAGS,
            CDP_COUNTER,
            CDP_DATA_IDENTIFIER,
            CDP_FLAGS,
            PROCESS_CDP,
        }
        public class CaptionsTextPositions
        {
            public int pos { get; set; }
            public string textStrippedTags { get; set; }
            public string originalText { get; set; }
        }

        /// <summary>
        /// GA_94 and SCTE distinguish ATSC A/53 user data from SCTE caption user data.
        /// </summary>
        enum enumUserDataType
        {
            NONE = 1,
            GA_94 = 2,
            SCTE = 3
        }
        enum TSReadStage
        {
            GA_94 = 1,
            USER_DATA_TYPE_CODE,
            BLOCK_SIZE,
            COUNT_AND_FLAGS,
            CDP,
        }
        private enum MPEGElementaryReadStage
        {
            HEADER = 1,
            HEADER_TYPE,
            FRAME_TYPE,
            READ_PICTURE_HEADER,
            GA_94,
            USER_DATA_TYPE_CODE,
            COUNT_AND_FLAGS,
            EM_DATA,
            CDP,
            SCTE20CDPCOUNT,
            SCTE20CDP,
        }
        /// <summary>
        /// Values follow the H.264 nal_unit_type numbering. Numbers 14 to 18 are not named, so
        /// casting them yields unnamed values.
        /// </summary>
        private enum NAL_TYPE
        {
            NAL_UNIT_TYPE_UNSPECIFIED = 0,// Unspecified          non - VCL
            NAL_UNIT_TYPE_CODED_SLICE_NON_IDR = 1,// Coded slice of a non-IDR picture VCL
            NAL_UNIT_TYPE_CODED_SLICE_DATA_PARTITION_A = 2,// Coded slice data partition A VCL
            NAL_UNIT_TYPE_CODED_SLICE_DATA_PARTITION_B = 3,// Coded slice data partition B VCL
            NAL_UNIT_TYPE_CODED_SLICE_DATA_PARTITION_C = 4,// Coded slice data partition C VCL
            NAL_UNIT_TYPE_CODED_SLICE_IDR = 5,// Coded slice of an IDR picture VCL
            NAL_UNIT_TYPE_SEI = 6,// Supplemental enhancement information(SEI) non - VCL
            NAL_UNIT_TYPE_SPS = 7,// Sequence parameter set non - VCL
            NAL_UNIT_TYPE_PPS = 8,// Picture parameter set non - VCL
            NAL_UNIT_TYPE_AUD = 9,// Access unit delimiter non - VCL
            NAL_UNIT_TYPE_END_OF_SEQUENCE = 10,// End of sequence non - VCL
            NAL_UNIT_TYPE_END_OF_STREAM = 11,// End of stream non - VCL
            NAL_UNIT_TYPE_FILLER = 12,// Filler data  non - VCL
            NAL_UNIT_TYPE_SPS_EXT = 13,// Sequence parameter set extension non - VCL
            NAL_UNIT_TYPE_CODED_SLICE_AUX = 19,// Coded slice of an auxiliary coded picture without partitioning non - VCL
            // other values reserved
        }
        /// <summary>
        /// Values 1 to 4 follow the MPEG-2 picture_coding_type numbering.
        /// </summary>
        enum FrameType
        {
            I = 1,
            P,
            B,
            D,
        }
        private enum H264ReadStage
        {
            NAL = 1,
            NAL_TYPE,
            NAL_SPS,
            GA_94,
            CDP,
        }
    }
    /// <summary>
    /// Carries the same sequence number and frame type pair as MPEGCDP, without payloads.
    /// </summary>
    public class PictureHeaderInfo
    {
        public int SequenceNumber { get; set; }
        public int FrameType { get; set; }
    }
}
