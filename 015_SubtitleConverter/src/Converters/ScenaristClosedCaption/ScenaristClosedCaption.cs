using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.SubtitleFormats;

namespace SubtitleConverter.Converters.ScenaristClosedCaption
{
    public class ScenaristClosedCaption
    {
        #region Private Variables
        private String m_sLineTimeCode;
        private String m_sTimeCode;
        private String m_sPrevTimeCode;
        private Paragraph m_paragraph;
        private bool m_bStartedCaption;
        #endregion

        #region Constants

        /// <summary>
        /// Number of failed attempts until aborting.
        /// </summary>
        private const int iFailedAttemptsUntilAbort = 10;

        #region White no underline formatting
        /// <summary>
        /// Switch to white and no underline.
        /// </summary>
        private const int iChangeToWhiteNoFormatting = 0x9120;
        #endregion

        #region Switch to white and underline
        /// <summary>
        /// Switch to white with underlining.
        /// </summary>
        private const int iChangeToWhiteUnderline = 0x91A1;
        #endregion

        #region Switch to green and no underline
        /// <summary>
        /// The iChangeToGreenNoFormatting.
        /// </summary>
        private const int iChangeToGreenNoFormatting = 0x91A2;
        #endregion

        #region Switch to Green and underline.
        /// <summary>
        /// The iChangeToGreenUnderline.
        /// </summary>
        private const int iChangeToGreenUnderline = 0x9123;
        #endregion

        #region Switch to blue and no underline.
        /// <summary>
        /// The iChangeToBlueNoFormatting.
        /// </summary>
        private const int iChangeToBlueNoFormatting = 0x91A4;
        #endregion

        #region Switch to blue and underline.
        /// <summary>
        /// The iChangeToBlueUnderline.
        /// </summary>
        private const int iChangeToBlueUnderline = 0x9125;
        #endregion

        /// <summary>
        /// The iChangeToCyanNoFormatting.
        /// </summary>
        private const int iChangeToCyanNoFormatting = 0x9126;

        #region Switch to cyan and underline.
        /// <summary>
        /// The iChangeToCyanUnderline.
        /// </summary>
        private const int iChangeToCyanUnderline = 0x91A7;
        #endregion

        #region Switch to red and no underline
        /// <summary>
        /// The iChangeToRedNoFormatting.
        /// </summary>
        private const int iChangeToRedNoFormatting = 0x91A8;
        #endregion

        #region Switch to red and underline.
        /// <summary>
        /// The iChangeToRedUnderline.
        /// </summary>
        private const int iChangeToRedUnderline = 0x9129;
        #endregion

        #region Switch to yellow and no underline.
        /// <summary>
        /// The iChangeToYellowNoFormatting.
        /// </summary>
        private const int iChangeToYellowNoFormatting = 0x912A;
        #endregion

        #region Switch to yellow and underline.
        /// <summary>
        /// The iChangeToYellowUnderline.
        /// </summary>
        private const int iChangeToYellowUnderline = 0x91AB;
        #endregion

        #region Switch to magenta and no underline
        /// <summary>
        /// The iChangeToMagentaNoFormatting.
        /// </summary>
        private const int iChangeToMagentaNoFormatting = 0x912C;
        #endregion

        #region Switch to magenta and underline.
        /// <summary>
        /// The iChangeToMagentaUnderline.
        /// </summary>
        private const int iChangeToMagentaUnderline = 0x91AD;

        #endregion

        #region Turn on italics emphasis (control+i).
        /// <summary>
        /// The iTurnOnItalics.
        /// </summary>
        private const int iTurnOnItalics = 0x91AE;
        #endregion

        #region Turn on italics emphasis and underline (control+i and control+u).
        /// <summary>
        /// The iTurnOnItalicsAndUnderline.
        /// </summary>
        private const int iTurnOnItalicsAndUnderline = 0x912F;

        #endregion

        #region Turn flashing emphasis on (control+f).
        /// <summary>
        /// The iTurnFlashOn.
        /// </summary>
        private const int iTurnFlashOn = 0x94A8;
        #endregion

        #region Add One Column
        /// <summary>
        /// The iAddOneColumn.
        /// </summary>
        private const int iAddOneColumn = 0x97A1;
        #endregion

        #region Add Two Columns
        /// <summary>
        /// The iAddTwoColumns.
        /// </summary>
        private const int iAddTwoColumns = 0x97A2;
        #endregion

        #region Add Three Columns
        /// <summary>
        /// The iAddThressColumns.
        /// </summary>
        private const int iAddThressColumns = 0x9723;
        #endregion

        #region Insert Transparent Space
        /// <summary>
        /// The iTransparentSpace.
        /// </summary>
        private const int iTransparentSpace = 0x91B9;
        #endregion

        #region Clear Buffer
        /// <summary>
        /// The iClearBuffer.
        /// </summary>
        private const int iClearBuffer = 0x94AE;
        #endregion

        #region Start Caption
        /// <summary>
        /// The iStartCaption.
        /// </summary>
        private const int iStartCaption = 0x9420;
        #endregion

        #region Paint On
        /// <summary>
        /// The iPaintOn.
        /// </summary>
        private const int iPaintOn = 0x9429;
        #endregion

        #region Clear Caption
        /// <summary>
        /// The iClearCaption.
        /// </summary>
        private const int iClearCaption = 0x942C;
        #endregion

        #region Wait for a frame
        /// <summary>
        /// The iWaitFrame.
        /// </summary>
        private const int iWaitFrame = 0x8080;
        #endregion

        #region Display Caption
        /// <summary>
        /// The iDisplayCaption.
        /// </summary>
        private const int iDisplayCaption = 0x942F;
        #endregion

        #region Roll Up 2 Rows
        /// <summary>
        /// The iRollUp2.
        /// </summary>
        private const int iRollUp2 = 0x9425;
        #endregion

        #region Roll Up 3 Rows
        /// <summary>
        /// The iRollUp3.
        /// </summary>
        private const int iRollUp3 = 0x9426;
        #endregion

        #region Roll Up 4 Rows
        /// <summary>
        /// The iRollUp4.
        /// </summary>
        private const int iRollUp4 = 0x94A7;
        #endregion

        #region Music Note
        /// <summary>
        /// The iMusicalNote.
        /// </summary>
        private const int iMusicalNote = 0x9137;
        #endregion

        #endregion

        #region Fields
        /// <summary>
        /// Current line (used for error detection).
        /// </summary>
        private int iCurrentLine;


        /// <summary>
        /// Number of failed attempts.
        /// </summary>
        private int m_iFailedAttempts;

        /// <summary>
        /// The m_sub title.
        /// </summary>
        private Subtitle m_subtitle = new Subtitle();
        #endregion

        private int m_iCurrentStyleIndex;

        /// <summary>
        /// Instruction high byte.
        /// </summary>
        private readonly int[] iInstructionHighByte = new int[]
        {
          0x91, 0x91, 0x92, 0x92, 0x15, 0x15, 0x16, 0x16,
          0x97, 0x97, 0x10, 0x13, 0x13, 0x94, 0x94
        };

        /// <summary>
        /// Column 0 white row and column values low byte.
        /// </summary>
        private readonly int[] iColumn0WhiteLowByte = new int[]
        {
           0xD0, 0x70, 0xD0, 0x70, 0xD0, 0x70, 0xD0, 0x70,
          0xD0, 0x70, 0xD0, 0xD0, 0x70, 0xD0, 0x70
        };

        /// <summary>
        /// Column 0 white underline row and column values low byte.
        /// </summary>
        private readonly int[] iColumn0WhiteUnderlineLowByte = new int[]
        {
           0x51, 0xF1, 0x51, 0xF1, 0x51, 0xF1, 0x51, 0xF1,
          0x51, 0xF1, 0x51, 0x51, 0xF1, 0x51, 0xF1
        };

        /// <summary>
        /// Column 0 green row and column values low byte.
        /// </summary>
        private readonly int[] iColumn0GreenLowByte = new int[]
        {
          0xC2, 0x62, 0xC2, 0x62, 0xC2, 0x62, 0xC2, 0x62,
          0xC2, 0x62, 0xC2, 0xC2, 0x62, 0xC2, 0x62
        };

        /// <summary>
        /// Column 0 green underline row and column values low byte.
        /// </summary>
        private readonly int[] iColumn0GreenUnderlineLowByte = new int[]
        {
           0x43, 0xE3, 0x43, 0xE3, 0x43, 0xE3, 0x43, 0xE3,
          0x43, 0xE3, 0x43, 0x43, 0xE3, 0x43, 0xE3
        };

        /// <summary>
        /// Column 0 blue row and column values low byte.
        /// </summary>
        private readonly int[] iColumn0BlueLowByte = new int[]
        {
          0xC4, 0x64, 0xC4, 0x64, 0xC4, 0x64, 0xC4, 0x64,
          0xC4, 0x64, 0xC4, 0xC4, 0x64, 0xC4, 0x64
        };

        /// <summary>
        /// Column 0 blue underline row and column values low byte.
        /// </summary>
        private readonly int[] iColumn0BlueUnderlineLowByte = new int[]
        {
           0x45, 0xE5, 0x45, 0xE5, 0x45, 0xE5, 0x45, 0xE5,
          0x45, 0xE5, 0x45, 0x45, 0xE5, 0x45, 0xE5
        };

        /// <summary>
        /// Column 0 cyan row and column values low byte.
        /// </summary>
        private readonly int[] iColumn0CyanLowByte = new int[]
        {
          0x46, 0xE6, 0x46, 0xE6, 0x46, 0xE6, 0x46, 0xE6,
          0x46, 0xE6, 0x46, 0x46, 0xE6, 0x46, 0xE6
        };

        /// <summary>
        /// Column 0 cyan underline row and column values low byte.
        /// </summary>
        private readonly int[] iColumn0CyanUnderlineLowByte = new int[]
        {
           0xC7, 0x67, 0xC7, 0x67, 0xC7, 0x67, 0xC7, 0x67,
          0xC7, 0x67, 0xC7, 0xC7, 0x67, 0xC7, 0x67
        };

        /// <summary>
        /// Column 0 red row and column values low byte.
        /// </summary>
        private readonly int[] iColumn0RedLowByte = new int[]
        {
          0xC8, 0x68, 0xC8, 0x68, 0xC8, 0x68, 0xC8, 0x68,
          0xC8, 0x68, 0xC8, 0xC8, 0x68, 0xC8, 0x68
        };

        /// <summary>
        /// Column 0 red underline row and column values low byte.
        /// </summary>
        private readonly int[] iColumn0RedUnderlineLowByte = new int[]
        {
           0x49, 0xE9, 0x49, 0xE9, 0x49, 0xE9, 0x49, 0xE9,
          0x49, 0xE9, 0x49, 0x49, 0xE9, 0x49, 0xE9
        };

        /// <summary>
        /// Column 0 yellow row and column values low byte.
        /// </summary>
        private readonly int[] iColumn0YellowLowByte = new int[]
        {
          0x4A, 0xEA, 0x4A, 0xEA, 0x4A, 0xEA, 0x4A, 0xEA,
          0x4A, 0xEA, 0x4A, 0x4A, 0xEA, 0x4A, 0xEA
        };

        /// <summary>
        /// Column 0 yellow underline row and column values low byte.
        /// </summary>
        private readonly int[] iColumn0YellowUnderlineLowByte = new int[]
        {
           0xCB, 0x6B, 0xCB, 0x6B, 0xCB, 0x6B, 0xCB, 0x6B,
          0xCB, 0x6B, 0xCB, 0xCB, 0x6B, 0xCB, 0x6B
        };

        /// <summary>
        /// Column 0 magenta row and column values low byte.
        /// </summary>
        private readonly int[] iColumn0MagentaLowByte = new int[]
        {
          0x4C, 0xEC, 0x4C, 0xEC, 0x4C, 0xEC, 0x4C, 0xEC,
          0x4C, 0xEC, 0x4C, 0x4C, 0xEC, 0x4C, 0xEC
        };

        /// <summary>
        /// Column 0 magenta underline row and column values low byte.
        /// </summary>
        private readonly int[] iColumn0MagentaUnderlineLowByte = new int[]
        {
           0xCD, 0x6D, 0xCD, 0x6D, 0xCD, 0x6D, 0xCD, 0x6D,
          0xCD, 0x6D, 0xCD, 0xCD, 0x6D, 0xCD, 0x6D
        };

        /// <summary>
        /// Column 4 white row and column values low byte.
        /// </summary>
        private readonly int[] iColumn4WhiteLowByte = new int[]
        {
           0x52, 0xF2, 0x52, 0xF2, 0x52, 0xF2, 0x52, 0xF2,
          0x52, 0xF2, 0x52, 0x52, 0xF2, 0x52, 0xF2
        };

        /// <summary>
        /// Column 4 white underline row and column values low byte.
        /// </summary>
        private readonly int[] iColumn4WhiteUnderlineLowByte = new int[]
        {
           0xD3, 0x73, 0xD3, 0x73, 0xD3, 0x73, 0xD3, 0x73,
          0xD3, 0x73, 0xD3, 0xD3, 0x73, 0xD3, 0x73
        };

        /// <summary>
        /// Column 8 white row and column values low byte.
        /// </summary>
        private readonly int[] iColumn8WhiteLowByte = new int[]
        {
           0x54, 0xF4, 0x54, 0xF4, 0x54, 0xF4, 0x54, 0xF4,
          0x54, 0xF4, 0x54, 0x54, 0xF4, 0x54, 0xF4
        };

        /// <summary>
        /// Column 8 white underline row and column values low byte.
        /// </summary>
        private readonly int[] iColumn8WhiteUnderlineLowByte = new int[]
        {
           0xD5, 0x75, 0xD5, 0x75, 0xD5, 0x75, 0xD5, 0x75,
          0xD5, 0x75, 0xD5, 0xD5, 0x75, 0xD5, 0x75
        };

        /// <summary>
        /// Column 12 white row and column values low byte.
        /// </summary>
        private readonly int[] iColumn12WhiteLowByte = new int[]
        {
           0xD6, 0x76, 0xD6, 0x76, 0xD6, 0x76, 0xD6, 0x76,
          0xD6, 0x76, 0xD6, 0xD6, 0x76, 0xD6, 0x76
        };

        /// <summary>
        /// Column 12 white underline row and column values low byte.
        /// </summary>
        private readonly int[] iColumn12WhiteUnderlineLowByte = new int[]
        {
           0x57, 0xF7, 0x57, 0xF7, 0x57, 0xF7, 0x57, 0xF7,
          0x57, 0xF7, 0x57, 0x57, 0xF7, 0x57, 0xF7
        };

        /// <summary>
        /// Column 16 white row and column values low byte.
        /// </summary>
        private readonly int[] iColumn16WhiteLowByte = new int[]
        {
           0x58, 0xF8, 0x58, 0xF8, 0x58, 0xF8, 0x58, 0xF8,
          0x58, 0xF8, 0x58, 0x58, 0xF8, 0x58, 0xF8
        };

        /// <summary>
        /// Column 16 white underline row and column values low byte.
        /// </summary>
        private readonly int[] iColumn16WhiteUnderlineLowByte = new int[]
        {
           0xD9, 0x79, 0xD9, 0x79, 0xD9, 0x79, 0xD9, 0x79,
          0xD9, 0x79, 0xD9, 0xD9, 0x79, 0xD9, 0x79
        };

        /// <summary>
        /// Column 20 white row and column values low byte.
        /// </summary>
        private readonly int[] iColumn20WhiteLowByte = new int[]
        {
           0xDA, 0x7A, 0xDA, 0x7A, 0xDA, 0x7A, 0xDA, 0x7A,
          0xDA, 0x7A, 0xDA, 0xDA, 0x7A, 0xDA, 0x7A
        };
        
        /// <summary>
        /// Column 20 white underline row and column values low byte.
        /// </summary>
        private readonly int[] iColumn20WhiteUnderlineLowByte = new int[]
        {
           0x5B, 0xFB, 0x5B, 0xFB, 0x5B, 0xFB, 0x5B, 0xFB,
          0x5B, 0xFB, 0x5B, 0x5B, 0xFB, 0x5B, 0xFB
        };

        /// <summary>
        /// Column 24 white row and column values low byte.
        /// </summary>
        private readonly int[] iColumn24WhiteLowByte = new int[]
        {
           0xDC, 0x7C, 0xDC, 0x7C, 0xDC, 0x7C, 0xDC, 0x7C,
          0xDC, 0x7C, 0xDC, 0xDC, 0x7C, 0xDC, 0x7C
        };

        /// <summary>
        /// Column 24 white underline row and column values low byte.
        /// </summary>
        private readonly int[] iColumn24WhiteUnderlineLowByte = new int[]
        {
           0x5D, 0xFD, 0x5D, 0xFD, 0x5D, 0xFD, 0x5D, 0xFD,
          0x5D, 0xFD, 0x5D, 0x5D, 0xFD, 0x5D, 0xFD
        };

        /// <summary>
        /// Column 28 white row and column values low byte.
        /// </summary>
        private readonly int[] iColumn28WhiteLowByte = new int[]
        {
          0x5E, 0xFE, 0x5E, 0xFE, 0x5E, 0xFE, 0x5E, 0xFE, 
          0x5E, 0xFE, 0x5E, 0x5E, 0xFE, 0x5E, 0xFE 
        };

        /// <summary>
        /// Column 28 white underline row and column values low byte.
        /// </summary>
        private readonly int[] iColumn28WhiteUnderlineLowByte = new int[]
        {
           0xDF, 0x7F, 0xDF, 0x7F, 0xDF, 0x7F, 0xDF, 0x7F,
           0xDF, 0x7F, 0xDF, 0xDF, 0x7F, 0xDF, 0x7F
        };

        private List<SubtitleProperties> properties = new List<SubtitleProperties>();

        #region Public Methods

        public List<SubtitleProperties> DecodeToAST(string sFilename)  // not currently implemented: only Decode
        {
            return null;
        } // End of bool DecodeToAST

        /// <summary>
        /// Decode Method.
        /// </summary>
        /// <param name="sFilename">The file to load.</param>
        /// <param name="dblSCCFrameRate">The SCC frame rate.</param>
        /// <param name="dblVideoFrameRate">The video frame rate.</param>
        /// <returns>The decoded subtitle, or null if decoding failed.</returns>
        public Subtitle Decode(string sFilename, double dblSCCFrameRate = 29.97002997002997, double dblVideoFrameRate = 29.97002997002997)
        {
            // These counters and the Subtitle are reset on every call, so a second call on the
            // same instance does not add to the earlier result.
            m_subtitle = new Subtitle();
            m_iFailedAttempts = 0;
            iCurrentLine = 0;
            iPrevInstruction = -1;

            #region Handle Scenarist Closed Captions specific information.

            {
                // Set Closed Caption specific parameters to the subtitle assembly.
                m_subtitle.FrameRate = dblSCCFrameRate;
                m_subtitle.FileName2 = sFilename;
                m_subtitle.FriendlyName2 = "Scenarist Closed Captions";
                m_subtitle.TimeRepresentedInTCFormat = true;
                m_subtitle.SetFormat(new ScenaristClosedCaptions());
                m_subtitle.UseGrid = true;
            }

            #endregion

            #region Process the file line by line.
            // A blank paragraph must exist before any instruction is decoded, because every
            // handler indexes into m_paragraph.properties.
            NewParagraph();
            TextFileReader sStreamIn = new TextFileReader(sFilename);

            if (sStreamIn.OpenFile() == true)
            {
                // The first two lines are skipped as header. A file with fewer than two lines
                // returns null.
                String sLine = sStreamIn.ReadNextLine();

                if (sLine == null)
                    return null;

                sLine = sStreamIn.ReadNextLine();

                if (sLine == null)
                    return null;

                bool bProcessLine = false;
                while ((sLine = sStreamIn.ReadNextLine()) != null)
                {
                    // Only every other line after the header is decoded: the first, third, fifth
                    // and so on.
                    if (bProcessLine == false) // cc's are 60 fps - so we must process every other line
                    {
                        // This field is set but never read in the code shown.
                        m_bStartedCaption = false;
                        ProcessLine(sLine);
                        // ProcessLine counts a line as failed when it throws. Decoding is
                        // abandoned after ten such lines, and null is returned.
                        if (m_iFailedAttempts >= iFailedAttemptsUntilAbort)
                        {
                            return null;
                        }
                        iCurrentLine++;
                        bProcessLine = true;
                    }
                    else
                        bProcessLine = false;
                }
            }
            #endregion

            #region Tidy up the subtitles2 so there are no missing start and end times.
            // Styles with null or empty text are removed first, so a paragraph that held only
            // formatting ends up empty and is dropped.
            for (int i = 0; i < m_subtitle.Paragraphs.Count; i++)  // remove any paragraphs which don't have contents
            {
                for (int j = 0; j < m_subtitle.Paragraphs[i].properties.Count; j++)
                {
                    // check the contents of this property
                    string sText = m_subtitle.Paragraphs[i].properties[j].Text;
                    if (sText == "" || sText == null)
                    {
                        m_subtitle.Paragraphs[i].properties.RemoveAt(j);
                        // After RemoveAt the index is stepped back so the element that moved into
                        // this slot is checked too.
                        j--;
                    }
                }

                if (m_subtitle.Paragraphs[i].properties.Count == 0)
                {
                    m_subtitle.Paragraphs.RemoveAt(i);
                    i--;
                }


                else if (m_subtitle.Paragraphs[i].StartTC == null || m_subtitle.Paragraphs[i].EndTC == null)
                {
                    m_subtitle.Paragraphs.RemoveAt(i);
                    i--;
                }
            }

            #endregion

            // A fixed monospaced font is set, since caption positions are given in character
            // cells.
            m_subtitle.FontFamily = "Lucida Console";
            m_subtitle.FontSize = 100;
            m_subtitle.FontSizeUnitMeasurement = Toolbox.SizeUnitMeasurement.Normal;

            return m_subtitle;
        } // End of Subtitle Decode

        /// <summary>
        /// The current paragraph is added to the list before a new one is created. The new one has
        /// a single pop-on style on a black background, and the style index goes back to 0.
        /// </summary>
        private void NewParagraph()
        {
            if(m_paragraph != null)
            {
                m_subtitle.Paragraphs.Add(m_paragraph);
            }
            

            m_paragraph = new Paragraph();
            PositionAndStyle style = new PositionAndStyle();
            {
                style.DisplayFormat = "Pop On";
                style.background_colour = System.Drawing.Color.Black;
                m_paragraph.properties = new List<PositionAndStyle>();
                m_paragraph.properties.Add(style);
            }
            m_iCurrentStyleIndex = 0;
        }

        /// <summary>
        /// Bumps up the Y value of the last N paragraphs and converts these N paragraphs into rollup style subtitles2.
        /// </summary>
        /// <param name="iNumRollUpRows">Number of rows to roll up (2, 3, 4)</param>
        /// <param name="sTimeCode">The roll-up start for the last paragraph ( which will be added to the internal list inside this method)</param>
        private void RollUp(int iNumRollUpRows, String sTimeCode)
        {
            // Up to iNumRollUpRows - 1 of the last paragraphs are copied, newest first. Each copy
            // moves up one row (Y - 1), starts at sTimeCode, and has no end time. Copying stops at
            // a cleared paragraph or at the start of the list.
            if(m_subtitle.Paragraphs.Count > 0)
            {
                int iParagraphCount = m_subtitle.Paragraphs.Count;
                int iInserted = 0;
                bool bStop = false;
                int iTotalCount = iParagraphCount - 1;
                while (iInserted < (iNumRollUpRows - 1) && !bStop)
                {
                    int index = iTotalCount - iInserted;
                    if (index >= 0)
                    {
                        Paragraph copy = new Paragraph(m_subtitle.Paragraphs[index]);
                        if (!copy.Clear)
                        {
                            copy.StartTC = sTimeCode;
                            // The time is stored in whole milliseconds. For example, frame 30 at
                            // 29.97 fps is about 1.001 s, so 1001.
                            copy.StartTime.TotalMilliseconds = (int)(ConvertTimeCodeToTime(copy.StartTC, (double)m_subtitle.FrameRate) * 1000);
                            copy.EndTC = null;
                            if (copy.properties.Count > 0)
                            {
                                copy.properties[0].Y -= 1;
                                copy.properties[0].RolledUp = true;
                                // the original list is traversed backwards (starting from the end) and the copy is added at the end decreasing Ys for each copied line.
                                m_subtitle.Paragraphs.Insert(iParagraphCount, copy);
                            }
                            iInserted++;
                        }
                        else
                        {
                            bStop = true;
                        }
                    }
                    else
                        bStop = true;
                }
            }
            
        }


        /// <summary>
        /// Is 2997 time code.
        /// </summary>
        /// <param name="sFilename">The filename.</param>
        /// <param name="bInvalidFormat">Set to true if the file has an invalid format.</param>
        /// <returns>True if 2997 time code.</returns>
        public static bool CheckFor2997TimeCode(string sFilename, ref bool bInvalidFormat)
        {
            bool bIs2997TimeCode = false;
            bInvalidFormat = false;

            // Open file for parsing.
            TextFileReader sStreamIn = new TextFileReader(sFilename);

            // Determine if the file is valid.
            if (sStreamIn.OpenFile() == true)
            {
                // Process the header (FilePos 0).
                // Retrieve the next string
                String sLine = sStreamIn.ReadNextLine();

                // Check EOF - an invalid Scenarist Closed Caption file.
                if (sLine == null)
                {
                    bInvalidFormat = true;
                    return false;
                }

                sLine = sStreamIn.ReadNextLine();

                // Check EOF.
                if (sLine == null)
                {
                    bInvalidFormat = true;
                    return false;
                }

                bool bProcessLine = false;

                // Process every line in the file after the header.
                while ((bIs2997TimeCode == false) && ((sLine = sStreamIn.ReadNextLine()) != null))
                {
                    if (bProcessLine == false) // cc's are 60 fps - so we must process every other line
                    {
                        char[] iTokenDelimiter = new char[] { ' ', '\t' };
                        String[] sTemp;
                        sTemp = sLine.Split(iTokenDelimiter);

                        try
                        {
                            if (sTemp.Length > 1)
                            {
                                // TimeCode in 2997 format.
                                bIs2997TimeCode = Is2997(sTemp[0]);
                            }
                        }
                        catch (Exception)
                        {
                            // Invalid file - no dropframe identifier.
                        }
                        bProcessLine = true;
                    }
                    else
                        bProcessLine = false;
                }
            }
            return bIs2997TimeCode;
        } // End of bool CheckFor2997TimeCode

        /// <summary>
        /// Is 2997 time code.
        /// </summary>
        /// <param name="sTimeCode">The sTime code.</param>
        /// <returns>True of false.</returns>
        private static bool Is2997(string sTimeCode)
        {
            bool bIs2997TimeCode = false;
            // The timecode must split into exactly four fields on ':' or ';'. The file is treated
            // as 29.97 when any frame field is from 25 to 29, which cannot occur at 25 fps.
            String[] sTokens = sTimeCode.Split(new char[] { ';', ':' });
            int iPos;
            if (sTokens.Length == 4 && int.TryParse(sTokens[3], out iPos) == true)
            {
                if (iPos > 24 && iPos < 30)
                    bIs2997TimeCode = true;
            }
            return bIs2997TimeCode;
        } // End of bool Is2997 (TimeCode)

        #endregion

        #region ProcessLine

        /// <summary>
        /// Main parse loop for current line of processing.
        /// </summary>
        /// <param name="sLine">Line to process.</param>
        private void ProcessLine(String sLine)
        {
            char[] iTokenDelimiter = new char[] { ' ', '\t' };
            String[] sTemp;
            sTemp = sLine.Split(iTokenDelimiter);

            try
            {
                if (sTemp.Length > 1)
                {
                    // Each hex word after the timecode takes up one frame. m_sTimeCode moves
                    // forward by one frame per word, and m_sPrevTimeCode holds the frame before
                    // the current one.
                    m_sTimeCode = sTemp[0].Trim();
                    m_sLineTimeCode = m_sTimeCode;
                    m_sPrevTimeCode = m_sTimeCode;

                    for (int i = 1; i < sTemp.Length; i++)
                    {
                        if (sTemp[i] != null)
                        {
                            int iInstruction;
                            // A word that is not valid hex gives 0 here. It is still decoded, and
                            // as character data it adds no text.
                            int.TryParse(sTemp[i],
                                NumberStyles.HexNumber,  // styles
                                null, // format provider
                                out iInstruction); // out

                            // Empty tokens come from repeated spaces or tabs. They are not
                            // decoded, but they still move the timecode forward by a frame.
                            if (string.IsNullOrEmpty(sTemp[i]) == false)
                            {
                                DecodeInstruction(iInstruction);
                            }
                        }
                        m_sPrevTimeCode = m_sTimeCode;
                        m_sTimeCode = IXVELIO.Util.VideoMaths.NextFrame(m_sTimeCode, (double)m_subtitle.FrameRate);
                    } // End of for loop
                }
            }
            catch (Exception)
            {
                m_iFailedAttempts++;
            }
        } // End of void ProcessLine

        /// <summary>
        /// Obtain the low byte for a given integer value.
        /// </summary>
        /// <param name="iNumber">Number to get low byte for.</param>
        /// <returns>Value of low byte (including zero (0) values).</returns>
        private byte LowByte(int iNumber)
        {
            return (byte)(iNumber & 0xff);
        } // End of byte LowByte

        /// <summary>
        /// Obtain the high byte for a given integer value.
        /// </summary>
        /// <param name="iNumber">Number to get the high byte for.</param>
        /// <returns>Value of high byte (including zero (0) values).</returns>
        private byte HighByte(int iNumber)
        {
            // Values above 0xFFFF are cut down to their second byte by the byte cast.
            return (byte)(iNumber >> 8);
        } // End of byte HighByte

        #endregion

        #region DecodeInstruction

        private int iPrevInstruction { get; set; }

        /// <summary>
        /// Decode a given instruction.
        /// </summary>
        /// <param name="iInstruction">Instruction to decode.</param>
        /// <returns>True if successful, false if instruction failed to parse.</returns>
        private bool DecodeInstruction(int iInstruction)
        {
            byte iHighByte = HighByte(iInstruction);
            byte iLowByte = LowByte(iInstruction);
            int iHighIndex = Array.IndexOf(iInstructionHighByte, iHighByte);
            bool bFoundInstruction = false;
            Color newColor = Color.White;
            int newX = 0;

            // The same high byte appears on more than one row of the table, so the search moves to
            // the next matching index on each pass. The index found at the end becomes the row
            // (Y).
            while (iHighIndex != -1 && bFoundInstruction == false)
            {
                // Check for White no underline instruction sequence.
                if (iColumn0WhiteLowByte[iHighIndex] + (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.White;
                    newX = 0;
                }
                // Check for White with underline instruction sequence.
                else if (iColumn0WhiteUnderlineLowByte[iHighIndex] + (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.White;
                    newX = 0;
                }
                // Check for Green no underline instruction sequence.
                else if (iColumn0GreenLowByte[iHighIndex] + (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.Green;
                    newX = 0;
                }
                // Check for Green with underline instruction sequence.
                else if (iColumn0GreenUnderlineLowByte[iHighIndex] +
                  (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.Green;
                    newX = 0;
                }
                // Check for Blue no underline instruction sequence.
                else if (iColumn0BlueLowByte[iHighIndex] + (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.Blue;
                    newX = 0;
                }
                // Check for Blue with underline instruction sequence.
                else if (iColumn0BlueUnderlineLowByte[iHighIndex] +
                  (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.Blue;
                    newX = 0;
                }
                // Check for Cyan no underline instruction sequence.
                else if (iColumn0CyanLowByte[iHighIndex] + (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.Cyan;
                    newX = 0;
                }
                // Check for Cyan with underline instruction sequence.
                else if (iColumn0CyanUnderlineLowByte[iHighIndex] +
                  (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.Cyan;
                    newX = 0;
                }
                // Check for Red no underline instruction sequence.
                else if (iColumn0RedLowByte[iHighIndex] + (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.Red;
                    newX = 0;
                }
                // Check for Red with underline instruction sequence.
                else if (iColumn0RedUnderlineLowByte[iHighIndex] + (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.Red;
                    newX = 0;
                }
                // Check for Yellow no underline instruction sequence.
                else if (iColumn0YellowLowByte[iHighIndex] + (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.Yellow;
                    newX = 0;
                }
                // Check for Yellow with underline instruction sequence.
                else if (iColumn0YellowUnderlineLowByte[iHighIndex] +
                  (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.Yellow;
                    newX = 0;
                }
                // Check for Magenta no underline instruction sequence.
                else if (iColumn0MagentaLowByte[iHighIndex] + (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.Magenta;
                    newX = 0;
                }
                // Check for Magenta with underline instruction sequence.
                else if (iColumn0MagentaUnderlineLowByte[iHighIndex] +
                  (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.Magenta;
                    newX = 0;
                }
                // Check for White column 4 instruction sequence.
                else if (iColumn4WhiteLowByte[iHighIndex] + (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.White;
                    newX = 4;
                }
                // Check for White underline column 4 instruction sequence.
                else if (iColumn4WhiteUnderlineLowByte[iHighIndex] +
                  (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.White;
                    newX = 4;
                }
                // Check for White column 8 instruction sequence.
                else if (iColumn8WhiteLowByte[iHighIndex] + (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.White;
                    newX = 8;
                }
                // Check for White underline column 8 instruction sequence.
                else if (iColumn8WhiteUnderlineLowByte[iHighIndex] +
                  (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.White;
                    newX = 8;
                }
                // Check for White column 12 instruction sequence.
                else if (iColumn12WhiteLowByte[iHighIndex] + (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.White;
                    newX = 12;
                }
                // Check for White underline column 12 instruction sequence.
                else if (iColumn12WhiteUnderlineLowByte[iHighIndex] +
                  (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.White;
                    newX = 12;
                }
                // Check for White column 16 instruction sequence.
                else if (iColumn16WhiteLowByte[iHighIndex] + (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.White;
                    newX = 16;
                }
                // Check for White underline column 16 instruction sequence.
                else if (iColumn16WhiteUnderlineLowByte[iHighIndex] +
                  (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.White;
                    newX = 16;
                }
                // Check for White column 20 instruction sequence.
                else if (iColumn20WhiteLowByte[iHighIndex] + (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.White;
                    newX = 20;
                }
                // Check for White underline column 20 instruction sequence.
                else if (iColumn20WhiteUnderlineLowByte[iHighIndex] +
                  (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.White;
                    newX = 20;
                }
                // Check for White column 24 instruction sequence.
                else if (iColumn24WhiteLowByte[iHighIndex] + (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.White;
                    newX = 24;
                }
                // Check for White underline column 24 instruction sequence.
                else if (iColumn24WhiteUnderlineLowByte[iHighIndex] +
                  (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.White;
                    newX = 24;
                }
                // Check for White column 28 instruction sequence.
                else if (iColumn28WhiteLowByte[iHighIndex] + (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.White;
                    newX = 28;
                }
                // Check for White underline column 28 instruction sequence.
                else if (iColumn28WhiteUnderlineLowByte[iHighIndex] +
                  (iHighByte << 8) == iInstruction)
                {
                    bFoundInstruction = true;
                    newColor = Color.White;
                    newX = 28;
                }
                else
                {
                    // Array.IndexOf returns -1 when there are no more matches, and that ends the
                    // loop.
                    iHighIndex = Array.IndexOf(iInstructionHighByte, iHighByte, iHighIndex + 1);
                }
                if (bFoundInstruction == true)
                {
                    // A style that already holds text is never overwritten. Its state is cloned
                    // into a new style with empty text, so earlier text keeps its own colour and
                    // position.
                    if(m_paragraph.properties[m_iCurrentStyleIndex].Text != null)
                    {
                        
                        PositionAndStyle copy = new PositionAndStyle();
                        
                        copy = (PositionAndStyle) m_paragraph.properties[m_iCurrentStyleIndex].Clone();
                        copy.Text = null;

                        m_paragraph.properties.Add(copy);
                        m_iCurrentStyleIndex++;
                    }




                    #region Update the format and position
                    {
                        m_paragraph.properties[m_iCurrentStyleIndex].ForeColor = newColor;
                        m_paragraph.properties[m_iCurrentStyleIndex].X = newX;
                        // The row is the position of the matched high byte in
                        // iInstructionHighByte, so a value from 0 to 14.
                        m_paragraph.properties[m_iCurrentStyleIndex].Y = iHighIndex;
                        m_paragraph.properties[m_iCurrentStyleIndex].PositioningMeasurementUnit = (int)PositionAndStyle.POSITION_UNIT.Cell;
                    }
                    #endregion
                }
            }
            if(bFoundInstruction == false)
            { 
                // Check for mid-row format changes.
                switch (iInstruction)
                {             
                    case iChangeToGreenNoFormatting:
                    case iChangeToBlueNoFormatting:
                    case iChangeToCyanNoFormatting:
                    case iChangeToRedNoFormatting:
                    case iChangeToYellowNoFormatting:
                    case iChangeToMagentaNoFormatting:
                    case iTurnOnItalics:
                    case iTurnOnItalicsAndUnderline:
                        bFoundInstruction = true;
                        break;
                    case iChangeToWhiteUnderline:
                        bFoundInstruction = true;
                        break;
                    case iChangeToGreenUnderline:
                        bFoundInstruction = true;
                        break;
                    case iChangeToBlueUnderline:
                        bFoundInstruction = true;
                        break;
                    case iChangeToCyanUnderline:
                        bFoundInstruction = true;
                        break;
                    case iChangeToRedUnderline:
                        bFoundInstruction = true;
                        break;
                    case iChangeToYellowUnderline:
                        bFoundInstruction = true;
                        break;
                    case iChangeToMagentaUnderline:
                        bFoundInstruction = true;
                        break;
                    case iTurnFlashOn:
                        bFoundInstruction = true;
                        break;

                }

            }
            #region Another handling of tab commands
            if (bFoundInstruction == false)
            {
                switch (iInstruction)
                {
                    case (iAddOneColumn):
                        bFoundInstruction = true;
                        // The same tab offset code received twice in a row is applied only once.
                        if (iInstruction != iPrevInstruction)
                            newX += 1;
                        break;
                    case (iAddTwoColumns):
                        bFoundInstruction = true;
                        if (iInstruction != iPrevInstruction)
                            newX += 2;
                        break;
                    case (iAddThressColumns):
                        bFoundInstruction = true;
                        if (iInstruction != iPrevInstruction)
                            newX += 3;
                        break;
                }
                if(bFoundInstruction == true)
                {
                    if(iInstruction != iPrevInstruction)
                    {
                        if (m_paragraph.properties[m_iCurrentStyleIndex].Text != null)
                        {

                            PositionAndStyle copy = new PositionAndStyle();
                            copy = (PositionAndStyle)m_paragraph.properties[m_iCurrentStyleIndex].Clone();
                            copy.Text = null;

                            m_paragraph.properties.Add(copy);
                            m_iCurrentStyleIndex++;
                        }
                        // The offset is added to the current style's X, not assigned to it. newX
                        // here holds only the 1, 2 or 3 column offset.
                        m_paragraph.properties[m_iCurrentStyleIndex].X += newX;
                    }
                    
                }
            }
            #endregion
            if (bFoundInstruction == false)
            {

                switch (iInstruction)
                {
                    // Check for Clear Buffer case.
                    case (iClearBuffer):
                        {
                            bFoundInstruction = true;
                            break;
                        }
                    // Check for Clear Start caption case.
                    case (iStartCaption):
                        {
                            // there could be text in these properties
                            if(m_paragraph.properties[m_iCurrentStyleIndex].DisplayFormat == "Paint On")                            
                            {
                                SetPreviousPropertyEndTimes(m_sPrevTimeCode);
                                NewParagraph();

                            }
                            m_paragraph.properties[m_iCurrentStyleIndex].DisplayFormat = "Pop On";
                            bFoundInstruction = true;
                            break;
                        }
                    // Check for roll up case.
                    case (iRollUp2):
                    case (iRollUp3):
                    case (iRollUp4):
                        {
                            // A roll-up code repeated straight after itself is skipped, so the
                            // rows roll only once.
                            if (iPrevInstruction == iInstruction)
                            {
                                break;
                            }
                            int iRowsUp = 2;
                            if (iInstruction == iRollUp3)
                            {
                                iRowsUp = 3;
                            }
                            else if (iInstruction == iRollUp4)
                            {
                                iRowsUp = 4;
                            }
                            if (m_paragraph.properties[m_iCurrentStyleIndex].Text != null)
                            { // Set the ending time for this subtitle. Then
                              // roll up the previous rows and start a new paragraph.

                                if (m_paragraph.StartTC != m_sLineTimeCode)
                                {
                                    SetPreviousPropertyEndTimes(IXVELIO.Util.VideoMaths.PrevFrame(m_paragraph.StartTC, (double)m_subtitle.FrameRate));
                                    RollUp(iRowsUp, m_paragraph.StartTC);
                                    NewParagraph();
                                }
                                else // The line timecode shifts slightly forwards every line for some reason - so we would have caption overlaps
                                { // unless we adjust for roll up times.
                                    SetPreviousPropertyEndTimes(IXVELIO.Util.VideoMaths.PrevFrame(m_sLineTimeCode, (double)m_subtitle.FrameRate));
                                    RollUp(iRowsUp, m_paragraph.StartTC);
                                    NewParagraph();
                                }

                            }
                            // The new paragraph starts at the frame of this instruction, not at
                            // the line timecode.
                            m_paragraph.StartTC = m_sTimeCode;
                            m_paragraph.StartTime.TotalMilliseconds = (int)(ConvertTimeCodeToTime(m_paragraph.StartTC,
                                (double)m_subtitle.FrameRate) * 1000);
                            m_paragraph.properties[m_iCurrentStyleIndex].DisplayFormat = "Roll Up";
                            // The line timecode is moved up to this frame so the comparison above
                            // on the next roll-up uses it.
                            m_sLineTimeCode = m_sTimeCode;
                            break;
                        }
                    // Check for Paint On.
                    case (iPaintOn):
                        {
                            // Set the ending time for this subtitle. Then start
                            // a new paragraph and change the display format.
                            if (m_paragraph.properties[m_iCurrentStyleIndex].Text != null)
                            {
                                SetPreviousPropertyEndTimes(m_sPrevTimeCode);
                                NewParagraph();
                            }
                            m_paragraph.StartTC = m_sTimeCode;
                            m_paragraph.StartTime.TotalMilliseconds = (int)(ConvertTimeCodeToTime(
                                m_paragraph.StartTC, (double)m_subtitle.FrameRate) * 1000);
                            m_paragraph.properties[m_iCurrentStyleIndex].DisplayFormat = "Paint On";
                            break;
                        }
                    // Check for new Caption case.
                    case (iClearCaption):
                        {
                            if (m_paragraph.properties[m_iCurrentStyleIndex].DisplayFormat == "Paint On")
                            { // Clear this subtitle, it was a paint on that was cleared. Set
                              // the end time of the previous subtitle and reset the x and y positions.
                                if (m_paragraph.properties[m_iCurrentStyleIndex].Text != null)
                                {
                                    SetPreviousPropertyEndTimes(m_sPrevTimeCode);
                                    NewParagraph();
                                }

                                //NOTE: this part only happens when we had paint-on captions that weren't terminated by a display command
                                // before next clear command.
                                m_paragraph.Clear = true;
                                m_paragraph.StartTC = m_sTimeCode;
                                m_paragraph.StartTime.TotalMilliseconds = (int)(ConvertTimeCodeToTime(m_paragraph.StartTC,
                                    (double)m_subtitle.FrameRate) * 1000);
                            }
                            // Set the end time for the previous time thing - the last caption must end somehow.
                            SetPreviousPropertyEndTimes(m_sPrevTimeCode);
                            bFoundInstruction = true;
                            break;
                        }
                    // Check for Wait for a frame case
                    case (iWaitFrame):
                        {
                            bFoundInstruction = true;
                            break;
                        }
                    // Check for Display Caption (or end of caption) case.
                    case (iDisplayCaption):
                        {
                            if (m_paragraph.properties[m_iCurrentStyleIndex].Text != null)
                            {
                                // A pop-on caption gets its start time when it is displayed, not
                                // when it is built. The earlier open paragraph ends one frame
                                // before that.
                                m_paragraph.StartTC = m_sTimeCode;
                                m_paragraph.StartTime.TotalMilliseconds = (int)(ConvertTimeCodeToTime(m_paragraph.StartTC,
                                    (double)m_subtitle.FrameRate) * 1000);
                                SetPreviousPropertyEndTimes(m_sPrevTimeCode);
                                // Until a Display Caption arrives, the text stays in the current
                                // paragraph and is not added to the subtitle list.
                                NewParagraph();
                            }
                            bFoundInstruction = true;
                            break;
                        }
                }
            }
            // Handle preamble address commands.
            if (bFoundInstruction == false)
            {
                // Only the low 7 bits of each byte are kept, so the parity bit that SCC data
                // carries in bit 7 is ignored. For example, 0x9470 becomes byte1 0x14 and byte2
                // 0x70.
                byte iByte1 = (byte)((iInstruction / 256) & 0x7F);
                byte iByte2 = (byte)((iInstruction % 256) & 0x7F);

                // Check for a valid control character pair and whether this is a preamble address command.
                if ((IsBitSet(iByte1, 6) == false) &&
                    (IsBitSet(iByte1, 5) == false) &&
                    (IsBitSet(iByte1, 4) == true) &&
                    (IsBitSet(iByte2, 6) == true))
                {
                    #region Handle the Preamble Address.

                    // Address what to do.
                    HandlePreambleAddress(iByte1, iByte2, m_paragraph);


                    bFoundInstruction = true;
                    #endregion
                }

            }

            // Handle characters.
            if (bFoundInstruction == false)
            {
                // Anything that reaches this point is treated as character data, so this method
                // never returns false.
                bFoundInstruction = true;

                // Compact to 7-bits only.
                iHighByte = (byte)(0x7F & iHighByte);
                iLowByte = (byte)(0x7F & iLowByte);

                // Check for an extended character command.
                bool bExtendedCommand = ((IsBitSet(iHighByte, 6) == true) ||
                                         (IsBitSet(iHighByte, 5) == true));

                // Check for a special North American character command.
                bool bSpecialCommand = (((iHighByte == 0x11) ||
                                         (iHighByte == 0x19)) &&
                                         (iLowByte >= 0x30) && (iLowByte <= 0x3F));

                // Check for extended Western European character command.
                bool bExtendedCharacterCommand = ((IsBitSet(iHighByte, 6) == false) &&
                                                  (IsBitSet(iHighByte, 5) == false) &&
                                                  (IsBitSet(iHighByte, 4) == true) &&
                                                  (IsBitSet(iHighByte, 2) == false) &&
                                                  (IsBitSet(iHighByte, 1) == true) &&
                                                  (IsBitSet(iLowByte, 6) == false) &&
                                                  (IsBitSet(iLowByte, 5) == true));

                if (bExtendedCommand == true)
                {
                    if (iHighByte != 0)
                    {
                        m_paragraph.properties[m_iCurrentStyleIndex].Text +=
                          ((char)EnsureBasicNorthAmericanCharSet(iHighByte)).ToString();
                    }
                    if (iLowByte != 0)
                    {
                        m_paragraph.properties[m_iCurrentStyleIndex].Text +=
                          ((char)EnsureBasicNorthAmericanCharSet(iLowByte)).ToString();
                    }
                }
                else if (bSpecialCommand == true)
                {
                    string s = HandleSpecialNorthAmericanCharacterSet(iLowByte);
                    if (string.IsNullOrEmpty(s) == false && iInstruction != iPrevInstruction)
                    {
                        m_paragraph.properties[m_iCurrentStyleIndex].Text += s;
                    }
                    else if (iInstruction == iPrevInstruction)
                    {
                        // Only the redundant copy is skipped, so a third copy adds the character again.
                        iInstruction = -1;
                    }

                }
                else if (bExtendedCharacterCommand == true)
                {
                    string s = HandleExtendedWesternEuropeanCharacterSet(iHighByte, iLowByte);
                    if (!string.IsNullOrEmpty(m_paragraph.properties[m_iCurrentStyleIndex].Text) && !string.IsNullOrEmpty(s))
                        m_paragraph.properties[m_iCurrentStyleIndex].Text =
                            m_paragraph.properties[m_iCurrentStyleIndex].Text.Remove(m_paragraph.properties[m_iCurrentStyleIndex].Text.Length - 1) +
                            s;
                }
            }
            // The previous instruction is recorded here so that a repeated tab offset or roll-up
            // code is not applied a second time.
            iPrevInstruction = iInstruction;
            return bFoundInstruction;
        } // End of bool DecodeInstruction

        #endregion

        #region ConvertTimeCodeToTime

        /// <summary>
        /// Converts a SMPTE time code into a standardized time format 
        /// so that it can work with the encoder.
        /// </summary>
        /// <param name="sTC">Time code to convert.</param>
        /// <param name="dblFrameRate">Frame rate to apply
        /// to the time for calculation.</param>
        /// <returns>Seconds representation of frame number.</returns>
        private static double ConvertTimeCodeToTime(String sTC, double dblFrameRate)
        {
            // A null timecode gives 0 seconds, so a paragraph without a start time gets 0 ms, not
            // an exception.
            if (sTC == null)
                return 0;

            // Return the total number of seconds from a given frame count.
            return IXVELIO.Util.VideoMaths.ConvertTimeCodeToFrame(sTC, dblFrameRate) / dblFrameRate;
        } // End of double ConvertTimeCodeToTime

        #endregion

        #region HandlePreambleAddress

        /// <summary>
        /// Handle a preamble address case header.
        /// </summary>
        /// <param name="byte1">First byte of data.</param>
        /// <param name="byte2">Second byte of data.</param>
        /// <param name="paragraph">Paragraph to update.</param>
        private void HandlePreambleAddress(byte byte1, byte byte2, Paragraph paragraph)
        {

            // The row number is built from bits R1 to R4, with R1 as the most significant bit,
            // then mapped to a screen row. For example, bits 0101 (5) give row 3.
            bool bR1 = IsBitSet(byte1, 2);
            bool bR2 = IsBitSet(byte2, 4);
            bool bR3 = IsBitSet(byte1, 3);
            bool bR4 = IsBitSet(byte2, 5);

            bool bUnderLine = IsBitSet(byte2, 0);

            int iRow = 0;

            if (bR1 == true)
                iRow |= 0x08;
            if ((byte1 >> 1 & 0x01) > 0)
                iRow |= 0x04;
            if ((byte1 >> 0 & 0x01) > 0)
                iRow |= 0x02;
            if ((byte2 >> 5 & 0x01) > 0)
                iRow |= 0x01;

            #region Determine origional iRow # based on bits R1 - R4.
            // A 4-bit value of 1 has no case here, so iRow keeps the value 1.
            switch (iRow)
            {
                case (0):
                    iRow = 10;
                    break;
                case (2):
                    iRow = 0;
                    break;
                case (3):
                    iRow = 1;
                    break;
                case (4):
                    iRow = 2;
                    break;
                case (5):
                    iRow = 3;
                    break;
                case (6):
                    iRow = 11;
                    break;
                case (7):
                    iRow = 12;
                    break;
                case (8):
                    iRow = 13;
                    break;
                case (9):
                    iRow = 14;
                    break;
                case (10):
                    iRow = 4;
                    break;
                case (11):
                    iRow = 5;
                    break;
                case (12):
                    iRow = 6;
                    break;
                case (13):
                    iRow = 7;
                    break;
                case (14):
                    iRow = 8;
                    break;
                case (15):
                    iRow = 9;
                    break;
            }
            #endregion

            // Compute column.
            // Check for a Pac code with a foreground color change.
            int iPCcolumn = 0;

            // Values 0 to 6 of this 4-bit value select a colour, and values 8 to 15 select an
            // indent of (value - 8) * 4 columns. For example, 11 gives column 12.
            if (bR2 == true)
                iPCcolumn |= 0x08;
            if ((byte2 >> 3 & 0x01) > 0)
                iPCcolumn |= 0x04;
            if ((byte2 >> 2 & 0x01) > 0)
                iPCcolumn |= 0x02;
            if ((byte2 >> 1 & 0x01) > 0)
                iPCcolumn |= 0x01;

            Color ForeColour = Color.White;
            int newX = 0;
            switch (iPCcolumn)
            {
                case (0):
                    ForeColour = Color.White;
                    break; // Default is white.
                case (1):
                    {
                        ForeColour = Color.Green;
                        break;
                    }
                case (2):
                    {
                        ForeColour = Color.Blue;
                        break;
                    }
                case (3):
                    {
                        ForeColour = Color.Cyan;
                        break;
                    }
                case (4):
                    {
                        ForeColour = Color.Red;
                        break;
                    }
                case (5):
                    {
                        ForeColour = Color.Yellow;
                        break;
                    }
                case (6):
                    {
                        ForeColour = Color.Magenta;
                        break;
                    }

                case (8):
                    {
                        newX = 0;
                        break;
                    }
                case (9):
                    {
                        newX = 4;
                        break;
                    }
                case (10):
                    {
                        newX = 8;
                        break;
                    }
                case (11):
                    {
                        newX = 12;
                        break;
                    }
                case (12):
                    {
                        newX = 16;
                        break;
                    }
                case (13):
                    {
                        newX = 20;
                        break;
                    }
                case (14):
                    {
                        newX = 24;
                        break;
                    }
                case (15):
                    {
                        newX = 28;
                        break;
                    }
            }
            // Bit 4 of byte2 decides the meaning. When it is clear, the colour is used and the
            // column is 0. When it is set, the indent is used and the colour is left as it was.
            bool bForeColourChange = !IsBitSet(byte2, 4);


            // Update their properties.
            if (paragraph.properties[m_iCurrentStyleIndex].Text != null)
            {
                PositionAndStyle copy = new PositionAndStyle();
                copy = (PositionAndStyle)paragraph.properties[m_iCurrentStyleIndex].Clone();
                copy.Text = null;
                paragraph.properties.Add(copy);
                // Jump to the next property in the list.
                m_iCurrentStyleIndex++;
            }

            // The underline flag is read but never applied to the style.
            if (bForeColourChange)
            {
                paragraph.properties[m_iCurrentStyleIndex].ForeColor = ForeColour;
                paragraph.properties[m_iCurrentStyleIndex].X = 0;
            }
            else
            {
                paragraph.properties[m_iCurrentStyleIndex].X = newX;
            }

            paragraph.properties[m_iCurrentStyleIndex].Y = iRow;

            paragraph.properties[m_iCurrentStyleIndex].PositioningMeasurementUnit = (int)PositionAndStyle.POSITION_UNIT.Cell;

        } // End of void HandlePreambleAddress

        #endregion

        #region HandleExtendedWesternEuropeanCharacterSet

        /// <summary>
        /// Handle the extended Western European character set.
        /// </summary>
        /// <param name="iCommand">High byte used to determine the character set.</param>
        /// <param name="iChar">Low byte used to determine character.</param>
        /// <returns>String corresponding to the extended character.</returns>
        private string HandleExtendedWesternEuropeanCharacterSet(int iCommand, int iChar)
        {
            switch (iCommand)
            {
                case (0x12):
                case (0x1A):
                    return HandleSpanishFrenchMisc(iChar);
                case (0x13):
                case (0x1B):
                    return HandlePortugueseGermanDanish(iChar);
            }
            return null;

        } // End of string HandleExtendedWesternEuropeanCharacterSet

        #endregion

        #region HandleSpanishFrenchMisc

        /// <summary>
        /// Handle the Spanish, French and Miscellaneous.
        /// </summary>
        /// <param name="iChar">Second byte of extended character set.</param>
        /// <returns>String corresponding to iChar combination</returns>
        private string HandleSpanishFrenchMisc(int iChar)
        {
            Dictionary<int, string> dictionary = new Dictionary<int, string>();
            dictionary[0x20] = "Á";
            dictionary[0x21] = "É";
            dictionary[0x22] = "Ó";
            dictionary[0x23] = "Ú";
            dictionary[0x24] = "Ü";
            dictionary[0x25] = "ü";
            dictionary[0x26] = "´";
            dictionary[0x27] = "¡";
            dictionary[0x28] = "*";
            dictionary[0x29] = "'";
            dictionary[0x2A] = "-";
            dictionary[0x2B] = "©";
            dictionary[0x2C] = "SM";
            dictionary[0x2D] = "·";
            dictionary[0x2E] = "\"";
            dictionary[0x2F] = "\"";
            dictionary[0x30] = "À";
            dictionary[0x31] = "Â";
            dictionary[0x32] = "Ç";
            dictionary[0x33] = "È";
            dictionary[0x34] = "Ê";
            dictionary[0x35] = "Ë";
            dictionary[0x36] = "ë";
            dictionary[0x37] = "Î";
            dictionary[0x38] = "Ï";
            dictionary[0x39] = "ï";
            dictionary[0x3A] = "Ô";
            dictionary[0x3B] = "Ù";
            dictionary[0x3C] = "ù";
            dictionary[0x3D] = "Û";
            dictionary[0x3E] = "«";
            dictionary[0x3F] = "»";
            if (dictionary.ContainsKey(iChar))
                return dictionary[iChar];
            return null;
        } // End of string HandleSpanishFrenchMisc

        #endregion
        #region HandlePortugueseGermanDanish

        /// <summary>
        /// Handle the Portuguese, German and Danish character
        /// sets.
        /// </summary>
        /// <param name="iChar">Second byte of extended character set.</param>
        /// <returns>String corresponding to iChar combination</returns>
        private string HandlePortugueseGermanDanish(int iChar)
        {
            Dictionary<int, string> dictionary = new Dictionary<int, string>();
            dictionary[0x20] = "Ã";
            dictionary[0x21] = "ã";
            dictionary[0x22] = "Í";
            dictionary[0x23] = "Ì";
            dictionary[0x24] = "ì";
            dictionary[0x25] = "Ò";
            dictionary[0x26] = "ò";
            dictionary[0x27] = "Õ";
            dictionary[0x28] = "õ";
            dictionary[0x29] = "{";
            dictionary[0x2A] = "}";
            dictionary[0x2B] = "\\";
            dictionary[0x2C] = "^";
            dictionary[0x2D] = "_";
            dictionary[0x2E] = "|";
            dictionary[0x2F] = "~";
            dictionary[0x30] = "Ä";
            dictionary[0x31] = "ä";
            dictionary[0x32] = "Ö";
            dictionary[0x33] = "ö";
            dictionary[0x34] = "ß";
            dictionary[0x35] = "¥";
            dictionary[0x36] = "¤";
            dictionary[0x37] = "¦";
            dictionary[0x38] = "Å";
            dictionary[0x39] = "å";
            dictionary[0x3A] = "Ø";
            dictionary[0x3B] = "ø";
            dictionary[0x3C] = "+";
            dictionary[0x3D] = "+";
            dictionary[0x3E] = "+";
            dictionary[0x3F] = "+";
            if (dictionary.ContainsKey(iChar))
                return dictionary[iChar];
            return null;
        } // End of string HandlePortugueseGermanDanish

        #endregion

        #region HandleSpecialNorthAmericanCharacterSet
        /// <summary>
        /// Handle the Special North American character set.
        /// </summary>
        /// <param name="iChar">Second byte of extended character set.</param>
        /// <returns>String corresponding to iChar combination.</returns>
        private string HandleSpecialNorthAmericanCharacterSet(int iChar)
        {
            Dictionary<int, string> dictionary = new Dictionary<int, string>();
            dictionary[0x30] = "®";
            dictionary[0x31] = "°";
            dictionary[0x32] = "½";
            dictionary[0x33] = "¿";
            dictionary[0x34] = "™";
            dictionary[0x35] = "¢";
            dictionary[0x36] = "£";
            dictionary[0x37] = "♪";
            dictionary[0x38] = "à";
            dictionary[0x39] = " ";
            dictionary[0x3A] = "è";
            dictionary[0x3B] = "â";
            dictionary[0x3C] = "ê";
            dictionary[0x3D] = "î";
            dictionary[0x3E] = "ô";
            dictionary[0x3F] = "û";
            if (dictionary.ContainsKey(iChar))
                return dictionary[iChar];
            return null;
        } // End of string HandleSpecialNorthAmericanCharacterSet
        #endregion

        /// <summary>
        /// This maps the positions where the basic caption set differs from ASCII to Latin-1 code
        /// points, for example 0x2A to 0xE1. Every other byte is returned unchanged.
        /// </summary>
        byte EnsureBasicNorthAmericanCharSet(byte ch)
        {
            byte char1 = ch; ;
            switch (ch)
            {
                case (0x2A):
                    char1 = 0xE1;
                    break;

                case (0x5C):
                    char1 = 0xE9;
                    break;

                case (0x5E):
                    char1 = 0xED;
                    break;

                case (0x5F):
                    char1 = 0xF3;
                    break;

                case (0x60):
                    char1 = 0xFA;
                    break;

                case (0x7B):
                    char1 = 0xE7;
                    break;

                case (0x7C):
                    char1 = 0xF7;
                    break;

                case (0x7D):
                    char1 = 0xD1;
                    break;

                case (0x7E):
                    char1 = 0xF1;
                    break;

                case (0x7F):
                    char1 = 0x20;
                    break;
                case (0x5D):
                    break;
            }
            return char1;
        }


        #region IsBitSet

        /// <summary>
        /// Determine if a specific bit is set.
        /// </summary>
        /// <param name="b">Byte to check against.</param>
        /// <param name="pos">Position of bit.</param>
        /// <returns>True if bit was set, false if not.</returns>
        public bool IsBitSet(byte b, int pos)
        {
            // pos counts from bit 0, the least significant bit.
            return ((b & (1 << pos)) != 0);
        } // End of bool IsBitSet

        #endregion

        #region SetPreviousPropertyStartTimes

        /// <summary>
        /// Set the start time of the previous property list.
        /// </summary>
        /// <param name="sStartTimeCode">Timecode to set.</param>
        private void SetPreviousPropertyStartTimes(String sStartTimeCode)
        {
            bool bAdjustStartTimes = true;

            // Go through previous property list and apply start time code where necessary.
            for (int i = m_subtitle.Paragraphs.Count - 1; (i > 0) & (bAdjustStartTimes == true); i--)
            {
                if (m_subtitle.Paragraphs[i].StartTC == null)
                {
                    m_subtitle.Paragraphs[i].StartTC = m_subtitle.Paragraphs[i - 1].EndTC;
                    m_subtitle.Paragraphs[i].StartTime.TotalMilliseconds = (int)(ConvertTimeCodeToTime(
                        m_subtitle.Paragraphs[i].StartTC, (double)m_subtitle.FrameRate) * 1000);
                }
                else
                {
                    bAdjustStartTimes = false;
                }
            }
        } // End of void SetPreviousPropertyStartTimes

        #endregion

        #region SetPreviousPropertyEndTimes

        /// <summary>
        /// Set the end time of the previous property list.
        /// </summary>
        /// <param name="sEndTimeCode">Timecode to set.</param>
        private void SetPreviousPropertyEndTimes(String sEndTimeCode)
        {
            bool bAdjustEndTimes = true;

            // Go through previous property list and apply end time code where necessary.
            for (int i = m_subtitle.Paragraphs.Count - 1; (i >= 0) & (bAdjustEndTimes == true); i--)
            {
                if (m_subtitle.Paragraphs[i].EndTC == null)
                {
                    m_subtitle.Paragraphs[i].EndTC = sEndTimeCode;
                    m_subtitle.Paragraphs[i].EndTime.TotalMilliseconds = (int)(ConvertTimeCodeToTime(m_subtitle.Paragraphs[i].EndTC, (double)m_subtitle.FrameRate) * 1000);
                }
                else
                {
                    bAdjustEndTimes = false;
                }
            }
        } // End of void SetPreviousPropertyEndTimes

        #endregion
    } // End of ScenaristClosedCaption
}
