/*
 * Decodes 608 caption byte pairs for two fields, each holding per-channel state arrays indexed by
 * GetCurrentChannel(), and turns them into ASTSubtitleProperty entries. Process608ControlCommand
 * classifies each pair by its bit pattern and dispatches it: preamble pairs go to
 * HandlePreambleAddress, printable pairs to AddText, and XDS pairs to XDSHandler and EndXDS.
 * AddText keeps pop-on, paint-on and roll text in separate buffers. For roll and paint-on modes it
 * also calls AddCurrentRollUpTextToLive608Subtitles, which copies the current state into the
 * subtitlesToShow lists with open end times. The last pair seen on each field is kept so that a
 * repeated pair can be recognised. The nested WindowStyle class forwards styling to the last entry
 * of its property list, and the remaining helpers read frame-rate codes and scan raw buffers for
 * byte markers.
 */
using Dorvorio.SubtitleEdit.Logic;
using SubtitleConverter;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Text;

namespace Captions_Decoder
{
    public partial class CaptionsDecoders
    {
        /// <summary>
        /// Applies a preamble pair to the field selected by ccType; any other ccType returns before
        /// state changes. The pair sets the row, roll-up clamping, colour or indent, italics and
        /// underline of a fresh current property, and may start a new destination subtitle after an
        /// erase.
        /// </summary>
        private void HandlePreambleAddress(byte byte1, byte byte2, CC_TYPE ccType)//327
        {
            ASTSubtitleProperty[] currentSubtitleProperty;
            if (ccType == CC_TYPE.NTSC_CC_FIELD1)//329
            {
                currentSubtitleProperty = currentSubtitleProperty608_Field1;
            }
            else if (ccType == CC_TYPE.NTSC_CC_FIELD2)//330
            {
                currentSubtitleProperty = currentSubtitleProperty608_Field2;
            }
            else
                return;
            // Formatting is closed before the row changes, so open styling stays attached to the
            // text already placed on the old row.
            CloseFormatting(ccType);//332
            // Builds a 4-bit row code: byte1 bits 2, 1 and 0 supply values 8, 4 and 2, and byte2
            // bit 5 supplies 1. For example, byte1 0x14 and byte2 0x60 give 8 | 1 = 9.
            int iRow = 0;
            if (Helper.IsBitSet(byte1, 2))
            {
                iRow = iRow | 8;
            }
            if (Helper.IsBitSet(byte1, 1))
            {
                iRow = iRow | 4;
            }
            if (Helper.IsBitSet(byte1, 0))
            {
                iRow = iRow | 2;
            }
            if (Helper.IsBitSet(byte2, 5))
            {
                iRow = iRow | 1;
            }
            // Maps the 4-bit code to a zero-based screen row; the code 9 from the example above
            // becomes row 14. Code 1 has no case, so it passes through as row 1.
            switch (iRow)//358
            {
                case 0://360
                    iRow = 10;
                    break;
                case 2:
                    iRow = 0;
                    break;
                case 3:
                    iRow = 1;
                    break;
                case 4:
                    iRow = 2;
                    break;
                case 5:
                    iRow = 3;
                    break;
                case 6:
                    iRow = 11;
                    break;
                case 7:
                    iRow = 12;
                    break;
                case 8:
                    iRow = 13;
                    break;
                case 9:
                    iRow = 14;
                    break;
                case 10:
                    iRow = 4;
                    break;
                case 11:
                    iRow = 5;
                    break;
                case 12:
                    iRow = 6;
                    break;
                case 13:
                    iRow = 7;
                    break;
                case 14:
                    iRow = 8;
                    break;
                case 15:
                    iRow = 9;
                    break;
            }
            // Roll mode needs room for the whole roll-up window above the base row. A row that is
            // too high on screen is pushed down to iRollUpRows - 1; for example, with 3 roll-up
            // rows a requested row 0 becomes row 2.
            CaptioningMode608[] capMode608 = null;//403
            int iRollUpRows = 0;//404
            if (ccType == CC_TYPE.NTSC_CC_FIELD1)//406
            {
                capMode608 = m_captionMode608Field1;//407
                iRollUpRows = m_iRollUpRows1;//408
            }
            else if (ccType == CC_TYPE.NTSC_CC_FIELD2)//409
            {
                capMode608 = m_captionMode608Field2;//410
                iRollUpRows = m_iRollUpRows2;//411
            }
            if (capMode608 != null && capMode608[GetCurrentChannel()] == CaptioningMode608.ROLL && iRow < iRollUpRows - 1)//414
            {
                iRow = iRollUpRows - 1;
            }
            // In roll mode, a preamble that points at the row already in use changes nothing: the
            // current property and its styling are kept as they are.
            if (capMode608[GetCurrentChannel()] == CaptioningMode608.ROLL && iRow == currentSubtitleProperty[GetCurrentChannel()].Y)//417
            {
                return;
            }
            // Text loaded in paint-on mode is resumed before a new property is started, so
            // characters already received go to the old property.
            if(currentSubtitleProperty[GetCurrentChannel()].DisplayFormat == ASTSubtitleProperty.CaptioningMode608.PAINT_ON)//419
            {
                ResumeCaptionLoading(ccType);
            }
            // The Rollup flag passed here follows the field's current captioning mode for this
            // channel.
            if (ccType == CC_TYPE.NTSC_CC_FIELD1)//431
            {
                New608SubtitleProperty(ccType, GetCurrentChannel(),m_captionMode608Field1[GetCurrentChannel()] == CaptioningMode608.ROLL);
            }
            else//432
            {
                New608SubtitleProperty(ccType, GetCurrentChannel(), m_captionMode608Field2[GetCurrentChannel()] == CaptioningMode608.ROLL);
            }
            bool[] bErased;//434
            if (ccType == CC_TYPE.NTSC_CC_FIELD1)//436
            {
                bErased = m_bErasedField1;
            }
            else if (ccType == CC_TYPE.NTSC_CC_FIELD2)//437
            {
                bErased = m_bErasedField2;
            }
            else//438
            {
                return;
            }
            // After an erase, roll-up and pop-on text starts in a fresh destination subtitle. The
            // begin time is cleared only while the property has no end time, so the next text sets
            // it again.
            if (bErased[GetCurrentChannel()])//440
            {
                if (currentSubtitleProperty[GetCurrentChannel()].DisplayFormat == ASTSubtitleProperty.CaptioningMode608.ROLL_UP
                    || currentSubtitleProperty[GetCurrentChannel()].DisplayFormat == ASTSubtitleProperty.CaptioningMode608.POP_ON)//443
                {
                    ASTSubtitle[] ast608Sub;//433
                    if (ccType == CC_TYPE.NTSC_CC_FIELD1)//446
                    {
                        ast608Sub = astSubtitle608_Field1;
                    }
                    else if ((ccType == CC_TYPE.NTSC_CC_FIELD2))//447
                    {
                        ast608Sub = astSubtitle608_Field2;
                    }
                    else
                        return;
                    // During the preprocessing pass the destination subtitle is left alone and
                    // only the timing reset below applies.
                    if (!m_bPreProcess)//450
                    {// createa a new destination subtitle when the screen has been erased.
                        ast608Sub[GetCurrentChannel()] = new ASTSubtitle();//451
                    }
                    if (currentSubtitleProperty[GetCurrentChannel()].EndTime == null)//453
                    {
                        currentSubtitleProperty[GetCurrentChannel()].BeginTime = null;//454
                    }                    
                }
            }
            // Builds a 4-bit attribute code from byte2 bits 4 to 1. For example, byte2 0x54 has
            // bits 4 and 2 set, which gives 8 | 2 = 10.
            int iColor = 0;//456
            if (Helper.IsBitSet(byte2, 4))//458
            {
                iColor = iColor | 8;
            }
            if (Helper.IsBitSet(byte2, 3))//459
            {
                iColor = iColor | 4;
            }
            if (Helper.IsBitSet(byte2, 2))//461
            {
                iColor = iColor | 2;
            }
            if (Helper.IsBitSet(byte2, 1))//462
            {
                iColor = iColor | 1;
            }
            Color foreColour = Color.White;//458
            bool bItalic = false;//464
            int attr = 0;//470
            // Codes 0 to 6 pick a foreground colour and code 7 turns on italics. Codes 8 to 15
            // give an indent of (code - 8) * 4 columns, so the example code 10 gives attr 8.
            switch (iColor)//466
            {
                case 0://468
                    foreColour = Color.White;//469
                    break;
                case 1:
                    foreColour = Color.Green;//473
                    break;
                case 2:
                    foreColour = Color.Blue;//477
                    break;
                case 3:
                    foreColour = Color.Cyan;//481
                    break;
                case 4:
                    foreColour = Color.Red;//485
                    break;
                case 5:
                    foreColour = Color.Yellow;//489
                    break;
                case 6:
                    foreColour = Color.Magenta;//493
                    break;
                case 7:
                    bItalic = true;//496
                    break;
                case 8:
                    attr = 0;
                    break;//500
                case 9:
                    attr = 4;
                    break;//504
                case 10:
                    attr = 8;
                    break;//508
                case 11:
                    attr = 12;
                    break;//512
                case 12:
                    attr = 16;
                    break;//516
                case 13:
                    attr = 20;
                    break;//520
                case 14:
                    attr = 24;
                    break;//524
                case 15:
                    attr = 28;
                    break;//528
            }
            // Bit 4 is the same bit that puts the code in the 8 to 15 range. An indent pair
            // therefore sets X to attr and leaves the colour unchanged, while a colour pair resets
            // X to 0.
            bool bIsIndent = Helper.IsBitSet(byte2, 4);//503
            if (ccType == CC_TYPE.NTSC_CC_FIELD1)//533
            {
                currentSubtitleProperty608_Field1[GetCurrentChannel()].Rollup = m_captionMode608Field1[GetCurrentChannel()] == CaptioningMode608.ROLL;
                if (bIsIndent)
                {
                    currentSubtitleProperty608_Field1[GetCurrentChannel()].X = attr;
                }
                else
                {
                    currentSubtitleProperty608_Field1[GetCurrentChannel()].X = 0;//538
                    currentSubtitleProperty608_Field1[GetCurrentChannel()].ForeColor = foreColour;//539
                }
                currentSubtitleProperty608_Field1[GetCurrentChannel()].Y = iRow;//541
                currentSubtitleProperty608_Field1[GetCurrentChannel()].PositioningMeasurementUnit = 3;//542
                currentSubtitleProperty608_Field1[GetCurrentChannel()].Italics = bItalic;//543
                // Underline comes from the lowest bit of byte2, independent of the colour or
                // indent code.
                currentSubtitleProperty608_Field1[GetCurrentChannel()].Underlined = Helper.IsBitSet(byte2, 0);//544
            }
            else if(ccType == CC_TYPE.NTSC_CC_FIELD2)//546
            {
                currentSubtitleProperty608_Field2[GetCurrentChannel()].Rollup = m_captionMode608Field2[GetCurrentChannel()] == CaptioningMode608.ROLL;//547
                if (bIsIndent)
                {
                    currentSubtitleProperty608_Field2[GetCurrentChannel()].X = attr;
                }
                else
                {
                    currentSubtitleProperty608_Field2[GetCurrentChannel()].X = 0;//552
                    currentSubtitleProperty608_Field2[GetCurrentChannel()].ForeColor = foreColour;//553
                }
                currentSubtitleProperty608_Field2[GetCurrentChannel()].Y = iRow;//555
                currentSubtitleProperty608_Field2[GetCurrentChannel()].PositioningMeasurementUnit = 3;//556
                currentSubtitleProperty608_Field2[GetCurrentChannel()].Italics = bItalic;//557
                currentSubtitleProperty608_Field2[GetCurrentChannel()].Underlined = Helper.IsBitSet(byte2, 0);//558
            }
        }

        /// <summary>
        /// Translates one byte of a printable pair into the character value that AddText appends.
        /// The listed punctuation bytes are swapped for the accented letters and symbols in the
        /// switch. Any result below m_i608MaxCols comes back as 0, which the caller treats as
        /// 'append nothing'. Byte 0x7F becomes m_i608MaxCols itself; that value is not below the
        /// limit, so it is returned.
        /// </summary>
        public static byte EnsureBasicNorthAmericanCharSet(byte ch)//564
        {
            byte usCh = ch;
            switch (ch)//568
            {
                case (byte)'*':
                    usCh = 0xE1;
                    break;
                case (byte)'\\':
                    usCh = 0xE9;
                    break;
                case (byte)'^':
                    usCh = 0xED;
                    break;
                case (byte)'_':
                    usCh = 0xF3;
                    break;
                case (byte)'`':
                    usCh = 0xFA;
                    break;
                case (byte)'{':
                    usCh = 0xE7;
                    break;
                case (byte)'|':
                    usCh = 0xF7;
                    break;
                case (byte)'}':
                    usCh = 0xD1;
                    break;
                case (byte)'~':
                    usCh = 0xF1;
                    break;
                case (byte)'\x007F':
                    usCh = (byte)m_i608MaxCols;//593
                    break;
            }
            if (usCh < m_i608MaxCols)//598
            {
                return 0;
            }
            return usCh;
        }

        /// <summary>
        /// Decides whether a pair may change caption state. Every pair is accepted while XDS data
        /// is being collected. Otherwise a pair is accepted only if the current channel of its
        /// field is not in OFF mode, and false is returned for any other ccType.
        /// </summary>
        private bool CaptionsResumed(CC_TYPE ccType)
        {
            if (m_bProcessingXDS)
                return true;//603
            if (ccType == CC_TYPE.NTSC_CC_FIELD1)//605
            {
                return m_captionMode608Field1[GetCurrentChannel()] != CaptioningMode608.OFF;//607
            }
            if (ccType == CC_TYPE.NTSC_CC_FIELD2)//608
            {
                return m_captionMode608Field2[GetCurrentChannel()] != CaptioningMode608.OFF;//610
            }
            return false;//612
        }

        /// <summary>
        /// Classifies one byte pair and routes it to a handler. The else-if chain decides which
        /// class wins, and some classes are skipped when the pair repeats the previous pair of the
        /// same field. The all-zero pair is ignored and does not update the stored previous pair.
        /// </summary>
        private void Process608ControlCommand(byte byte1, byte byte2, CC_TYPE ccType)//616
        {
            if (byte1 == 0 && byte2 == 0)//618
            {
                return;
            }
            // Each flag tests fixed bits. A preamble needs bit 4 of byte1 and bit 6 of byte2. A
            // control code is byte1 0x14, 0x15, 0x1C or 0x1D with byte2 0x20 to 0x2F. A mid-row
            // code is byte1 0x11 or 0x19 with byte2 0x20 to 0x2F. The misc pair is byte1 0x17 or
            // 0x1F with byte2 0x20 to 0x23.
            bool bPreambleAddressCode = !(Helper.IsBitSet(byte1, 6)) && !(Helper.IsBitSet(byte1, 5)) && Helper.IsBitSet(byte1, 4) && Helper.IsBitSet(byte2, 6);//621
            bool bMidRowCode = (!(Helper.IsBitSet(byte1, 6)) && !(Helper.IsBitSet(byte1, 5)) && !(Helper.IsBitSet(byte1, 2)) && !(Helper.IsBitSet(byte1, 1)) && !(Helper.IsBitSet(byte2, 6)) && !(Helper.IsBitSet(byte2, 4)) && (Helper.IsBitSet(byte1, 4)) && (Helper.IsBitSet(byte1, 0)) && (Helper.IsBitSet(byte2, 5)));//622
            bool bControlCode = (!(Helper.IsBitSet(byte1, 6)) && !(Helper.IsBitSet(byte1, 5)) && !(Helper.IsBitSet(byte1, 1)) && !(Helper.IsBitSet(byte2, 6)) && !(Helper.IsBitSet(byte2, 4)) && (Helper.IsBitSet(byte1, 4)) && (Helper.IsBitSet(byte1, 2)) && (Helper.IsBitSet(byte2, 5)));//625
            bool bMisc = (!(Helper.IsBitSet(byte1, 6)) && !(Helper.IsBitSet(byte1, 5)) && !(Helper.IsBitSet(byte2, 6)) && !(Helper.IsBitSet(byte2, 4)) && !(Helper.IsBitSet(byte2, 3)) && !(Helper.IsBitSet(byte2, 2)) && (Helper.IsBitSet(byte1, 4)) && (Helper.IsBitSet(byte1, 2)) && (Helper.IsBitSet(byte1, 1)) && (Helper.IsBitSet(byte1, 0)) && (Helper.IsBitSet(byte2, 5)));//628
            bool bMidRowCode2 = (!(Helper.IsBitSet(byte1, 6)) && !(Helper.IsBitSet(byte1, 5)) && !(Helper.IsBitSet(byte1, 4)) && !(Helper.IsBitSet(byte2, 6)) && !(Helper.IsBitSet(byte2, 5)) && !(Helper.IsBitSet(byte2, 4)));//629
            bool bMidRowSpecial = (byte1 == 0x11 || byte1 == 0x19) && (byte2 >= 0x30 && byte2 <= 0x3F);//631
            // This flag is set when byte1 has bit 5 or bit 6 set. That routes every byte1 of 0x20
            // or above to the printable-character branch below.
            bool bTabOffsetCode = Helper.IsBitSet(byte1, 6) || Helper.IsBitSet(byte1, 5);//633

            // This flag matches byte1 0x12, 0x13, 0x1A or 0x1B with byte2 0x20 to 0x3F.
            bool bExtended = !(Helper.IsBitSet(byte1, 6)) && !(Helper.IsBitSet(byte1, 5)) && (Helper.IsBitSet(byte1, 4)) && !(Helper.IsBitSet(byte1, 2)) && (Helper.IsBitSet(byte1, 1)) && !(Helper.IsBitSet(byte2, 6)) && (Helper.IsBitSet(byte2, 5));

            // The last pair stored for this field is compared with the new pair to detect an
            // identical repeat.
            byte b1 = prevByte1Field1, b2 = prevByte2Field1;//635
            if (ccType == CC_TYPE.NTSC_CC_FIELD2)//637
            {
                b1 = prevByte1Field2; b2 = prevByte2Field2;
            }
            if (bControlCode)//639
            {
                // The low bits of byte2, masked with m_i608MaxRows, select the display command.
                // The repeat flag lets HandleCommandDisplay deal with a doubled command.
                int iNum = byte2 & m_i608MaxRows;//641
                // Bit 3 of byte1 sets the channel flag before the handler runs; several handlers
                // read per-channel arrays at GetCurrentChannel().
                m_b608Channel2 = Helper.IsBitSet(byte1, 3);//643
                HandleCommandDisplay(iNum, ccType, b1 == byte1 && b2 == byte2);//644
            }
            else if (bMidRowSpecial)//646
            {
                if (CaptionsResumed(ccType))//648
                {
                    HandleSpecialNorthAmericanCharacterSet(byte2, ccType);//650
                }
            }
            else if (bExtended)//652
            {
                m_b608Channel2 = Helper.IsBitSet(byte1, 3);//654
                if (CaptionsResumed(ccType))//656
                {
                    HandleExtendedWesternEuropeanCharacterSet(byte1, byte2, ccType);
                }
            }
            else if (bTabOffsetCode)//660
            {
                if (CaptionsResumed(ccType))//662
                {
                    // While XDS is active, printable pairs on field 2 feed the XDS parser rather
                    // than the caption text.
                    if (m_bProcessingXDS && ccType == CC_TYPE.NTSC_CC_FIELD2)//664
                    {
                        XDSHandler.ProcessXDS(byte1, byte2);//666
                    }
                    else//667
                    {
                        StringBuilder build = new StringBuilder();//669

                        // byte1 and byte2 are overwritten with their translated values here, so
                        // the pair stored as 'previous' at the end of the method is the translated
                        // one.
                        byte1 = EnsureBasicNorthAmericanCharSet(byte1);//671
                        byte2 = EnsureBasicNorthAmericanCharSet(byte2);//672

                        if (byte1 > 0)//682
                        {
                            build.Append(Convert.ToChar(byte1));
                        }
                        if (byte2 > 0)//683
                        {
                            build.Append(Convert.ToChar(byte2));
                        }
                        AddText(build, ccType);
                    }
                }
            }
            else if (bPreambleAddressCode)//688
            {
                m_b608Channel2 = Helper.IsBitSet(byte1, 3);//690
                if (CaptionsResumed(ccType))//692
                {
                    HandlePreambleAddress(byte1, byte2, ccType);//693
                }
            }
            else if (bMidRowCode)//696
            {
                // A mid-row pair identical to the previous pair on this field is dropped, so a
                // doubled attribute is applied once.
                if (b1 == byte1 && b2 == byte2)//698
                {
                    return;
                }
                if (CaptionsResumed(ccType))//700
                {
                    HandleMidRow(byte1, byte2, ccType);
                }
            }
            else if (bMisc)//706
            {
                if (b1 == byte1 && b2 == byte2)//708
                {
                    return;
                }
                if (CaptionsResumed(ccType))//710
                {
                    // The two low bits of byte2 give a space count from 0 to 3. For example, byte2
                    // 0x22 appends two spaces to the paint-on buffer in paint-on mode, and to the
                    // pop-on buffer in any other mode.
                    int iNum = byte2 & 3;//712
                    string s = new string(' ', iNum);//713
                    if (ccType == CC_TYPE.NTSC_CC_FIELD1)//715
                    {
                        if (m_captionMode608Field1[GetCurrentChannel()] == CaptioningMode608.PAINT_ON)//717
                        {
                            m_s608SubtitleText_Field1PaintOn[GetCurrentChannel()] = m_s608SubtitleText_Field1PaintOn[GetCurrentChannel()] + s;
                        }
                        else//719
                        {
                            m_s608SubtitleText_Field1PopOn[GetCurrentChannel()] = m_s608SubtitleText_Field1PopOn[GetCurrentChannel()] + s;
                        }
                    }
                    else if (ccType == CC_TYPE.NTSC_CC_FIELD2)//722
                    {
                        if (m_captionMode608Field2[GetCurrentChannel()] == CaptioningMode608.PAINT_ON)//723
                        {
                            m_s608SubtitleText_Field2PaintOn[GetCurrentChannel()] = m_s608SubtitleText_Field2PaintOn[GetCurrentChannel()] + s;
                        }
                        else//725
                        {
                            m_s608SubtitleText_Field2PopOn[GetCurrentChannel()] = m_s608SubtitleText_Field2PopOn[GetCurrentChannel()] + s;
                        }
                    }
                }
            }
            else if (byte1 == m_i608MaxRows)//734
            {
                if (CaptionsResumed(ccType))
                {
                    EndXDS();
                }
            }
            else if (bMidRowCode2)//751
            {
                m_bProcessingXDS = true;//753
                XDSHandler = new XDSHandlerClass();//755
                m_s608SubtitleText_XDSPopOn = null;//757
                currentSubtitleProperty608_XDS.BeginTime = ConvertFrameToTime(m_iCurrentFrame);//758
                XDSHandler.ProcessXDS(byte1, byte2);
            }
            // The pair is stored for the field, so the next call can detect a repeat of it.
            if (ccType == CC_TYPE.NTSC_CC_FIELD1)//823
            {
                prevByte1Field1 = byte1;
                prevByte2Field1 = byte2;
            }
            else if (ccType == CC_TYPE.NTSC_CC_FIELD2)//828
            {
                prevByte1Field2 = byte1;
                prevByte2Field2 = byte2;
            }
        }

        /// <summary>
        /// Appends decoded characters for the current channel of the given field. Paint-on text
        /// goes to the paint-on buffer; pop-on and roll text share the pop-on buffer. Paint-on and
        /// roll modes set the begin time on their first text and publish a live copy of the text at
        /// once. Pop-on text only accumulates. Any call, even with empty text, clears the channel's
        /// erased flag.
        /// </summary>
        private void AddText(StringBuilder sText, CC_TYPE ccType)
        {
            int iChannel = GetCurrentChannel();
            string[] sPopOnText = m_s608SubtitleText_Field1PopOn;
            string[] sPaintOnText = m_s608SubtitleText_Field1PaintOn;
            ASTSubtitleProperty subtitleProperty = currentSubtitleProperty608_Field1[iChannel];
            CaptioningMode608 captionMode = m_captionMode608Field1[iChannel];
            if (ccType == CC_TYPE.NTSC_CC_FIELD2)
            {
                sPopOnText = m_s608SubtitleText_Field2PopOn;
                sPaintOnText = m_s608SubtitleText_Field2PaintOn;
                subtitleProperty = currentSubtitleProperty608_Field2[iChannel];
                captionMode = m_captionMode608Field2[iChannel];
            }
            if (captionMode == CaptioningMode608.PAINT_ON)
            {
                if (sText.Length > 0)
                {
                    sPaintOnText[iChannel] += sText.ToString();
                }
                if (subtitleProperty.BeginTime == null)
                {
                    subtitleProperty.BeginTime = ConvertFrameToTime(m_iCurrentFrame);
                }
                AddCurrentRollUpTextToLive608Subtitles(ccType, iChannel);
            }
            else
            {
                if (sText.Length > 0)
                {
                    sPopOnText[iChannel] += sText.ToString();
                }
                if (captionMode == CaptioningMode608.ROLL)
                {
                    if (subtitleProperty.BeginTime == null)
                    {
                        subtitleProperty.BeginTime = ConvertFrameToTime(m_iCurrentFrame);
                    }
                    AddCurrentRollUpTextToLive608Subtitles(ccType, iChannel);
                }
            }
            SetErased(false, ccType, iChannel);
        }

        /// <summary>
        /// Marks text that cannot fit the caption grid: it is wrapped in a red foreground tag and
        /// an error message is recorded. Null properties, null text and text with no visible
        /// characters are left unchanged.
        /// </summary>
        private void HighlightTextOutOfBounds(ASTSubtitleProperty subtitleProperty608)
        {
            if (ReferenceEquals(subtitleProperty608, null) || subtitleProperty608.Text == null)
            {
                return;
            }
            int iNumChars = NumCharsExcludingTag(subtitleProperty608.Text);
            if (iNumChars <= 0)
            {
                return;
            }
            // A row at or beyond m_i608MaxRows puts the whole text out of bounds.
            if (subtitleProperty608.Y >= m_i608MaxRows)
            {
                subtitleProperty608.Text = "<fg(255,0,0)>" + subtitleProperty608.Text + "</fg>";
                subtitleProperty608.Error = "Positioning out of bounds";
            }
            else if (subtitleProperty608.X + iNumChars > m_i608MaxCols)
            {
                int iVisible = m_i608MaxCols - subtitleProperty608.X;
                subtitleProperty608.Text = subtitleProperty608.Text.Substring(0, iVisible) + "<fg(255,0,0)>" + subtitleProperty608.Text.Substring(iVisible) + "</fg>";
                subtitleProperty608.Error = "Positioning out of bounds";
            }
        }

        /// <summary>
        /// Counts characters outside angle-bracket tags by tracking nesting depth; for example,
        /// "&lt;i&gt;ab&lt;/i&gt;" counts 2. A stray '&gt;' drives the depth below zero, and later
        /// characters are not counted until a matching '&lt;' brings it back to zero.
        /// </summary>
        private int NumCharsExcludingTag(string s)
        {
            if (s == null)
            {
                return 0;
            }
            int iTagDepth = 0;
            int iCount = 0;
            foreach (char ch in s)
            {
                if (ch == '<')
                {
                    iTagDepth++;
                }
                else if (ch == '>')
                {
                    iTagDepth--;
                }
                else if (iTagDepth == 0)
                {
                    iCount++;
                }
            }
            return iCount;
        }

        /// <summary>
        /// Publishes the current roll-up or paint-on line of one channel as open entries in
        /// subtitlesToShow, with EndTime "-1", InComplete set and the current frame as begin time.
        /// It also re-adds earlier rows still visible in the roll-up window, and it closes older
        /// open entries that a rolled row now covers. Nothing is published during the preprocessing
        /// pass.
        /// </summary>
        private void AddCurrentRollUpTextToLive608Subtitles(CC_TYPE ccType, int iChannel)
        {
            CaptioningMode608[] captionMode;
            List<ASTSubtitleProperty>[] subtitlesToShow;
            string[] sPopOnText, sPaintOnText;
            ASTSubtitleProperty[] currentProperties;
            ASTSubtitle[] ast608Sub;
            int iNumRowsRolledUp, iRollUpRows;
            if (ccType == CC_TYPE.NTSC_CC_FIELD1)
            {
                captionMode = m_captionMode608Field1;
                subtitlesToShow = subtitlesToShow1;
                sPopOnText = m_s608SubtitleText_Field1PopOn;
                sPaintOnText = m_s608SubtitleText_Field1PaintOn;
                currentProperties = currentSubtitleProperty608_Field1;
                ast608Sub = astSubtitle608_Field1;
                iNumRowsRolledUp = m_iNumRowsRolledUp1;
                iRollUpRows = m_iRollUpRows1;
            }
            else if (ccType == CC_TYPE.NTSC_CC_FIELD2)
            {
                captionMode = m_captionMode608Field2;
                subtitlesToShow = subtitlesToShow2;
                sPopOnText = m_s608SubtitleText_Field2PopOn;
                sPaintOnText = m_s608SubtitleText_Field2PaintOn;
                currentProperties = currentSubtitleProperty608_Field2;
                ast608Sub = astSubtitle608_Field2;
                iNumRowsRolledUp = m_iNumRowsRolledUp2;
                iRollUpRows = m_iRollUpRows2;
            }
            else
            {
                return;
            }
            if (m_bPreProcess)
            {
                return;
            }
            // The live entry is a copy of the current property, so changing its text, ID or times
            // leaves the field state untouched.
            ASTSubtitleProperty liveProperty = new ASTSubtitleProperty(currentProperties[iChannel]);
            if (captionMode[iChannel] == CaptioningMode608.ROLL)
            {
                liveProperty.Text = sPopOnText[iChannel];
            }
            else if (captionMode[iChannel] == CaptioningMode608.PAINT_ON)
            {
                liveProperty.Text = sPaintOnText[iChannel];
            }
            liveProperty.ID = i608SubtitleID++;
            liveProperty.BeginTime = ConvertFrameToTime(m_iCurrentFrame);
            liveProperty.EndTime = "-1";
            liveProperty.InComplete = true;
            liveProperty.Rollup = true;

            List<ASTSubtitleProperty> properties = ast608Sub[iChannel].properties;
            int iIndex = properties.Count - 1;
            // In paint-on mode, open roll-up properties are walked back from the end of the list
            // and re-shown with the live begin time. The walk stops at the first property that is
            // not open roll-up. iIndex is decremented even for that stopping entry, so it ends one
            // position before it.
            if (captionMode[iChannel] == CaptioningMode608.PAINT_ON)
            {
                bool bReachedEnd = false;
                while (iIndex >= 0 && !bReachedEnd)
                {
                    ASTSubtitleProperty previous = new ASTSubtitleProperty(properties[iIndex]);
                    if (previous.DisplayFormat == ASTSubtitleProperty.CaptioningMode608.ROLL_UP && (previous.EndTime == null || previous.EndTime == "-1"))
                    {
                        ASTSubtitleProperty stillShown = new ASTSubtitleProperty(previous);
                        if (!stillShown.ID.HasValue)
                        {
                            stillShown.ID = i608SubtitleID++;
                        }
                        stillShown.BeginTime = liveProperty.BeginTime;
                        stillShown.EndTime = "-1";
                        stillShown.InComplete = true;
                        stillShown.Rollup = true;
                        subtitlesToShow[iChannel].Add(stillShown);
                    }
                    else
                    {
                        bReachedEnd = true;
                    }
                    iIndex--;
                }
            }
            subtitlesToShow[iChannel].Add(liveProperty);
            // The rolled-up rows are rebuilt only when the entry at iIndex has the Rollup flag. An
            // index of 0 or less also stops here.
            if (iIndex <= 0 || !properties[iIndex].Rollup)
            {
                return;
            }
            // Fills at most iRollUpRows - 1 rows above the live row, and only as many as have been
            // rolled so far. iIndex steps back two list entries for each row. A property flagged
            // LastRollUpInWindow ends the fill unless it is the first entry in the list.
            for (int iRow = 0; iRow < iRollUpRows - 1; iRow++)
            {
                if (iRow < iNumRowsRolledUp && iIndex >= 0)
                {
                    ASTSubtitleProperty rolledUp = new ASTSubtitleProperty(properties[iIndex]);
                    if (rolledUp.LastRollUpInWindow && iIndex > 0)
                    {
                        break;
                    }
                    if (!rolledUp.ID.HasValue)
                    {
                        rolledUp.ID = i608SubtitleID++;
                    }
                    rolledUp.BeginTime = liveProperty.BeginTime;
                    rolledUp.EndTime = "-1";
                    // Each rolled row sits one line higher than the one before. For example, with
                    // the live row at 14, rows 13 and then 12 are filled; rows that would be above
                    // 0 are not shown.
                    rolledUp.Y = liveProperty.Y - 1 - iRow;
                    rolledUp.InComplete = true;
                    if (rolledUp.Y >= 0)
                    {
                        subtitlesToShow[iChannel].Add(rolledUp);
                        // Any other open entry on the same row is closed at the live begin time,
                        // since the rolled row now covers it. Entries that began at the live time
                        // are skipped, and so are entries whose text is contained in the rolled
                        // row.
                        foreach (ASTSubtitleProperty shown in subtitlesToShow[iChannel])
                        {
                            bool bOpen = shown.EndTime == null || shown.EndTime == "-1";
                            if (shown.Text != null && shown.BeginTime != liveProperty.BeginTime && !rolledUp.Text.Contains(shown.Text) && bOpen && shown.Y == rolledUp.Y)
                            {
                                shown.EndTime = liveProperty.BeginTime;
                                shown.InComplete = false;
                            }
                        }
                    }
                }
                iIndex -= 2;
            }
        }

        /// <summary>
        /// Ends XDS collection. If a parser is active and more than two bytes were read, the packet
        /// becomes a published XDS subtitle with the current frame as its end time. A fresh
        /// property is then prepared for the next packet. The XDS text buffer and the processing
        /// flag are cleared in every case.
        /// </summary>
        private void EndXDS()
        {
            if (XDSHandler != null && m_bProcessingXDS)
            {
                currentSubtitleProperty608_XDS.EndTime = ConvertFrameToTime(m_iCurrentFrame);
                if (XDSHandler.XDSText != null && XDSHandler.iXDSByteNumber > 2)
                {
                    currentSubtitleProperty608_XDS.Text = XDSHandler.XDSText.ToString();
                    currentSubtitleProperty608_XDS.ID = i608SubtitleID++;
                    subtitlesToShowXDS = currentSubtitleProperty608_XDS;
                    astSubtitle608_XDS.properties.Add(currentSubtitleProperty608_XDS);
                    m_iNum608Text_XDS++;
                }
                currentSubtitleProperty608_XDS = new ASTSubtitleProperty();
            }
            m_s608SubtitleText_XDSPopOn = null;
            m_bProcessingXDS = false;
        }

        private partial class WindowStyle//15394
        {
            /// <summary>
            /// The styling for a 708 window whose current property is always the last entry of
            /// subtitleProperties708. Most setters write straight into that entry, so every
            /// accessor that uses GetCurrentSubtitleProperty needs the list to hold at least one
            /// property.
            /// </summary>
            private string m_sBeginTime;
            private string m_sEndTime;
            /// <summary>
            /// These fields record whether an italic or underline tag is open in Text, so the
            /// setters below emit a tag only when the state changes.
            /// </summary>
            private bool ItalicsMode = false;
            private bool UnderlineMode = false;
            public bool RollUp
            {
                get;set;
            }//15396
            public bool PenLocationHasBeenSet
            {
                get;set;
            }//15397
            public int Priority
            {
                get;set;
            }//15398
            public bool ColumnLock
            {
                get;set;
            }//15399
            public bool RowLock
            {
                get;set;
            }//15400
            public bool Visible
            {
                get;set;
            }//15401
            public int AnchorVertical
            {
                get;set;
            }//15402
            public bool RelativePositioning
            {
                get;set;
            }//15403
            public int AnchorHorizontal
            {
                get;set;
            }//15404
            public int RowCount
            {
                get;set;
            }//15405
            public int AnchorID
            {
                get;set;
            }//15406
            public int ColumnCount
            {
                get;set;
            }//15407
            public int PenStyle
            {
                get;set;
            }//15408
            public int WinStyle
            {
                get;set;
            }//15409
            /// <summary>
            /// Derived from Row: a window whose Row is 2 reports 3 roll-up rows. Assigned values
            /// are discarded.
            /// </summary>
            public int NumRollUpRows
            {
                get
                {
                    return Row + 1;
                } // this is a number so we don't subtract 1// 15413
                set
                {
                } // 15417
            }
            public int RolledUpCount
            {
                get;set;
            }//15425

            public string BeginTime
            {
                get
                {
                    return m_sBeginTime;
                }//15428
                // Stores the window begin time and gives it to each property in the window that
                // has no begin time yet. Properties that already have one keep it.
                set
                {
                    m_sBeginTime = value;//15434
                    foreach (ASTSubtitleProperty subtitlePropertyLocal in subtitleProperties708)
                    {
                        if (subtitlePropertyLocal.BeginTime == null)
                        {
                            subtitlePropertyLocal.BeginTime = m_sBeginTime;
                        }
                    }

                } // 15445
            }
            public string EndTime
            {
                get
                {
                    return m_sEndTime;
                } // 15433
                set
                {
                    m_sEndTime = value;
                } // 15437
            }
            public string font_family
            {
                set
                {
                    GetCurrentSubtitleProperty().font_family = value;
                } // 15450
            }
            public FontStyle? Style
            {
                set
                {
                    GetCurrentSubtitleProperty().Style = value;
                } // 15455
            }
            public bool Italics
            {
                get
                {//15458
                    return (ItalicsMode);
                }
                // Appends "<i>" when italics turn on and "</i>" when they turn off. Setting the
                // same value again adds nothing.
                set
                {//15459
                    if (value)
                    {
                        if (!ItalicsMode)
                        {
                            Text += "<i>";
                        }
                    }
                    else
                    {
                        if (ItalicsMode)
                        {
                            Text += "</i>";
                        }
                    }
                    ItalicsMode = value;
                } // 15462
            }
            public bool Underlined
            {
                get
                {
                    return UnderlineMode;
                } // 15458
                // Works like Italics, with "<ul>" and "</ul>" tags.
                set
                {
                    if (value)
                    {
                        if (!UnderlineMode)
                        {
                            Text += "<ul>";
                        }
                    }
                    else
                    {
                        if (UnderlineMode)
                        {
                            Text += "</ul>";
                        }
                    }
                    UnderlineMode = value;
                } // 15462
            }
            public int? font_size
            {
                set
                {
                    GetCurrentSubtitleProperty().font_size = value;
                } // 15470
            }
            public int? fontUnitOfMeasurement
            {
                set
                {
                    GetCurrentSubtitleProperty().fontUnitOfMeasurement = value;
                } // 15474
            }
            public Color? ForeColor
            {
                set
                {
                    GetCurrentSubtitleProperty().ForeColor = value;
                } // 15478
            }
            public Color? background_colour
            {
                set
                {
                    GetCurrentSubtitleProperty().background_colour = value;
                } // 15482
            }
            /// <summary>
            /// Appends one character to the current property's text. When that text is null or
            /// empty, the open italic and underline tags are written first, so a new property
            /// carries on the active styling.
            /// </summary>
            public void AddChar(char ch)//15485
            {
                if (String.IsNullOrEmpty(Text))//15487
                {
                    if (Italics)
                    {
                        Text += "<i>";
                    }
                    if (Underlined)
                    {
                        Text += "<ul>";
                    }
                }
                Text = Text + ch;//15499
            }
            public string Text
            {
                get
                {
                    return GetCurrentSubtitleProperty().Text;
                } // 15502
                set
                {
                    GetCurrentSubtitleProperty().Text = value;
                } // 15506
            }
            public int X
            {
                set
                {
                    GetCurrentSubtitleProperty().X = value;
                } // 15510
            }

            public int Row

            {
                get;
                set;
            }//15511

            public int Col

            {
                get;
                set;
            }//15512

            public int Y
            {
                set
                {
                    GetCurrentSubtitleProperty().Y = value;
                } // 15514
            }
            public int XExtent
            {
                set
                {
                    GetCurrentSubtitleProperty().XExtent = value;
                } // 15518
            }
            public int YExtent
            {
                set
                {
                    GetCurrentSubtitleProperty().YExtent = value;
                } // 15522
            }
            public int PositioningMeasurementUnit
            {
                set
                {
                    GetCurrentSubtitleProperty().PositioningMeasurementUnit = value;
                } // 15527
            }
            public int? Justify
            {
                set
                {
                    GetCurrentSubtitleProperty().Justify = value;
                } // 15531
            }
            public int? VerticalAlign
            {
                set
                {
                    GetCurrentSubtitleProperty().VerticalAlign = value;
                } // 15535
            }
            public int? TextDirection
            {
                set
                {
                    GetCurrentSubtitleProperty().TextDirection = value;
                } // 15539
            }
            public String Language
            {
                set
                {
                    GetCurrentSubtitleProperty().Language = value;
                } // 15543
            }
            public int WindowNumber
            {
                get;
                set;
            }//15540
            public List<ASTSubtitleProperty> subtitleProperties708
            {
                get;
                set;
            }//15541

            /// <summary>
            /// Stores the window number and sets up the first current property, which the
            /// forwarding accessors rely on.
            /// </summary>
            public WindowStyle(int iWindowNumber, bool bAspectRatio169)//15545
            {
                WindowNumber = iWindowNumber;//15547
                ResetCurrentSubtitleProperty(bAspectRatio169);//15548
            }
            /// <summary>
            /// Starts a new current property only when the current one has text. The copy keeps its
            /// styling and position but has no text, times or LastRollUpInWindow flag, and it is
            /// appended so that it becomes current. Returns null, with the list unchanged, when the
            /// current text is null.
            /// </summary>
            public ASTSubtitleProperty NewSubtitleProperty()//15550
            {
                if (Text != null)//15553
                {
                    ASTSubtitleProperty tmp = new ASTSubtitleProperty(GetCurrentSubtitleProperty());//15555
                    tmp.Text = null;//15559
                    tmp.LastRollUpInWindow = false;//15560
                    tmp.BeginTime = null;//15561
                    tmp.EndTime = null;//15562
                    subtitleProperties708.Add(tmp);//15564
                    return tmp;
                }
                return null;//15566
            }
            /// <summary>
            /// Returns the last list entry. An empty list makes the index -1 and the List indexer
            /// throws.
            /// </summary>
            public ASTSubtitleProperty GetCurrentSubtitleProperty()//15568
            {
                return subtitleProperties708[subtitleProperties708.Count - 1];
            }
            public List<ASTSubtitleProperty> GetCurrentSubtitlePropertyList()
            {
                return subtitleProperties708;
            }
        }
        /// <summary>
        /// Turns the high four bits of iValue into a frame rate given as numerator and denominator.
        /// For example, 0x4F selects case 4 and returns 30000/1001. Codes 0, 3 and any code above 8
        /// give 25/1.
        /// </summary>
        private int[] GetFrameRate(int iValue)//16062
        {
            int[] arrFrameRate = new int[2] { 25, 1 };//16064

            switch (iValue >> 4)
            {
                case 0:
                    arrFrameRate[0] = 25;
                    arrFrameRate[1] = 1;
                    break;
                case 1:
                    arrFrameRate[0] = 24000;
                    arrFrameRate[1] = 1001;
                    break;
                case 2:
                    arrFrameRate[0] = 24;
                    arrFrameRate[1] = 1;
                    break;
                case 3:
                    arrFrameRate[0] = 25;
                    arrFrameRate[1] = 1;
                    break;
                case 4:
                    arrFrameRate[0] = 30000;
                    arrFrameRate[1] = 1001;
                    break;
                case 5:
                    arrFrameRate[0] = 30;
                    arrFrameRate[1] = 1;
                    break;
                case 6:
                    arrFrameRate[0] = 50;
                    arrFrameRate[1] = 1;
                    break;
                case 7:
                    arrFrameRate[0] = 60000;
                    arrFrameRate[1] = 1001;
                    break;
                case 8:
                    arrFrameRate[0] = 60;
                    arrFrameRate[1] = 1;
                    break;
                default:
                    arrFrameRate[0] = 25; arrFrameRate[1] = 1;
                    break;
            }
            return arrFrameRate;
        }
        /// <summary>
        /// Skips five bytes at iOffset and reports success without reading the buffer.
        /// </summary>
        private bool ProcessTimecode(byte[] cdp_buffer, ref int iOffset)//16085
        {
            iOffset += 5;//16087
            return true;//16088
        }

        /// <summary>
        /// Scans forward for the byte 0x96 followed by 0x69. The last byte seen is kept in
        /// byteLastValue, so a marker split across two buffers is still found. For example, if the
        /// previous buffer ended in 0x96 and this one starts with 0x69, the call returns true with
        /// iOffset 1. On success iOffset points just past the 0x69.
        /// </summary>
        private bool FindCDP(byte[] buffer, int iSize, ref int iOffset, ref byte byteLastValue)
        {
            bool bFound = false;
            while (iOffset < iSize && !bFound)
            {
                bFound = byteLastValue == 0x96 && buffer[iOffset] == 0x69;
                byteLastValue = buffer[iOffset];
                iOffset++;
            }
            return bFound;
        }

        /// <summary>
        /// Returns the index of the first 0x96 that is followed by 0x69 within iSize. Stopping at
        /// iSize - 1 keeps the look-ahead byte inside the range; if no marker is found, the result
        /// is null.
        /// </summary>
        private int? FindCDP(byte[] buffer, int iSize, int iOffset)
        {
            for (; iOffset < iSize - 1; iOffset++)
            {
                if (buffer[iOffset] == 0x96 && buffer[iOffset + 1] == 0x69)
                {
                    return iOffset;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the start index of the first ASCII "GA94" sequence, or null if there is none.
        /// The bound iSize - 3 keeps all four compared bytes inside the range.
        /// </summary>
        private int? FindGA94(byte[] buffer, int iSize, int iOffset)
        {
            for (; iOffset < iSize - 3; iOffset++)
            {
                if (buffer[iOffset] == (byte)'G' && buffer[iOffset + 1] == (byte)'A' && buffer[iOffset + 2] == (byte)'9' && buffer[iOffset + 3] == (byte)'4')
                {
                    return iOffset;
                }
            }
            return null;
        }
    }
}
