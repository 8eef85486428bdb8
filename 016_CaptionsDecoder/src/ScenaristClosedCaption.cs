/*
 * Decodes a Scenarist Closed Caption text file and checks whether such a file uses 29.97 fps
 * timecodes. Decode reads the file line by line; ProcessLine turns each data line's hex words into
 * CEA-608 byte pairs and feeds them to a shared CaptionsDecoders, one frame per word, while
 * warning when a line starts before the previous line's data has ended. The decoder's captions are
 * then written to temporary AST files and read back as a Subtitle. Its paragraphs are then
 * re-timed in frames, nudged apart where they collide, and flagged when shown too briefly. The
 * static CheckFor2997TimeCode works on its own, without an instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Drawing;
using Dorvorio.SubtitleEdit;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.SubtitleFormats;
using SubtitleConverter;
using SubtitleConverter.Converters;
using Dorvorio.SubtitleEdit.Core;
using IXVELIO.Util;
using System.Globalization;

namespace Captions_Decoder
{
    public class ScenaristClosedCaption
    {
        /// <summary>
        /// Describes the file's timebase; a null dropFrame is treated as non-drop by both Decode
        /// and ProcessLine.
        /// </summary>
        public class SCCFrameRateData
        {
            public double SCCFrameRate { get; set; }
            public bool? dropFrame { get; set; }
        }

        /// <summary>
        /// One entry per SCC data line: its start frame at the caller's SCC rate, its index counted
        /// from the line after the header, and its raw text. Decode uses these entries to point
        /// short-display warnings back at a source line.
        /// </summary>
        private class StartFrameNumbers
        {
            public int frameNumber { get; set; }
            public int lineNumber { get; set; }
            public string lineData { get; set; }
        }

        /// <summary>
        /// Rebuilt on every Decode call and filled by ProcessLine in file order, so frame numbers
        /// rise unless the file goes backwards.
        /// </summary>
        List<StartFrameNumbers> startFrameNumbers;

        Subtitle m_subtitle = new Subtitle();        

        CaptionsDecoders captionDecoder = new CaptionsDecoders(false, true);

        /// <summary>
        /// 30000/1001, the NTSC rate at which the SCC timecodes are parsed and the decoder's frame
        /// counter runs.
        /// </summary>
        double dblSCCFrameRate = 29.97002997002997;

        /// <summary>
        /// These two are not reset by Decode, so they carry over if Decode is called again on the
        /// same instance.
        /// </summary>
        string sPreviousTimeCode;
        string sPreviousLine;

        #region Decode

        /// <summary>
        /// Returns null when SCCFrameRate is null, the file cannot be opened, or it is empty.
        /// Otherwise it returns a Subtitle whose Errors collect misalignment and decode failures,
        /// and whose Warnings collect overlap and too-short-display messages.
        /// </summary>
        public Subtitle Decode(string sTempFolder, string sFilename, SCCFrameRateData SCCFrameRate = null, double dblVideoFrameRate = 29.97002997002997, int?minFramesToDisplayTextBeforeError = null)
        {
            
            if (SCCFrameRate == null)
            {
                
                return null;
            }
            captionDecoder.m_dblFramRate = dblSCCFrameRate;
            m_subtitle.FrameRate = SCCFrameRate == null ? VideoMaths.NTSC30 : SCCFrameRate.SCCFrameRate;

            m_subtitle.FileName2 = sFilename;
            m_subtitle.FriendlyName2 = "Scenarist Closed Captions";
            m_subtitle.TimeRepresentedInTCFormat = true;
            m_subtitle.SetFormat(new ScenaristClosedCaptions());
            m_subtitle.UseTimeCode = true;
            m_subtitle.UseGrid = true;
            m_subtitle.FontFamily = "Lucida Console";
            m_subtitle.FontSize = 100;
            m_subtitle.FontSizeUnitMeasurement = 0;
            startFrameNumbers = new List<StartFrameNumbers>();

            StreamReader sr;

            try
            {
                sr = new StreamReader(sFilename);
            }
            catch (Exception)
            {
                return null;
            }

            if (sr != null)
            {
                string sLine;

                if ((sLine = sr.ReadLine()) == null)
                {
                    sr.Close();
                    return null;
                }

                // After the header, SCC lines alternate blank and data, starting with a blank
                // line. Any data line that falls where a blank line was expected marks the whole
                // file as misaligned, but it is still processed.
                bool blankLineExpected = true;
                bool linesMisaligned = false;

                captionDecoder.m_iCurrentFrame = 0;
                int i = 0;

                while ((sLine = sr.ReadLine()) != null)
                {
                    bool bBlankLine = (sLine != null && sLine.Trim().Length == 0);

                    if (blankLineExpected && !bBlankLine)
                    {
                        linesMisaligned = true;
                    }

                    if (!bBlankLine)
                    {
                        ProcessLine(i, sLine, dblSCCFrameRate, SCCFrameRate.SCCFrameRate, SCCFrameRate.dropFrame.HasValue && SCCFrameRate.dropFrame.Value);
                    }
                    
                    // Parity flips on every line, blank or not, so i is the line's index after the
                    // header and its 1-based file line number is i + 2.
                    blankLineExpected = !blankLineExpected;
                    i++;
                }

                if (linesMisaligned)
                {
                    m_subtitle.Errors.Add("The file '" + m_subtitle.FileName2 + "' does not conform to the SCC specifications as each alternate line needs to be a blank line.");
                }
                
                sr.Close();

                try
                {
                    string sOutputFolder;

                    // A random subfolder keeps concurrent decodes from sharing the AST output; it
                    // is deleted right after the read, and a failed delete is ignored.
                    if (sTempFolder == null)
                    {
                        sOutputFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
                    }
                    else
                    {
                        sOutputFolder = Path.Combine(sTempFolder, Path.GetRandomFileName());
                    }

                    // Type and UseGrid are copied onto the decoder's first field-1 subtitle before
                    // writing, so they go into the AST output.
                    captionDecoder.astSubtitle608_Field1[0].Type = m_subtitle.FriendlyName2;
                    captionDecoder.astSubtitle608_Field1[0].UseGrid = m_subtitle.UseGrid;

                    captionDecoder.WriteSCTE128CaptionsToASTFiles(sOutputFolder, m_subtitle.FriendlyName2);

                    // Only field 1, channel 0 (the CC1 service) is read back; any other channel
                    // the decoder produced is discarded with the folder.
                    ASTFileReader reader =
                        new ASTFileReader(Path.Combine(sOutputFolder, "608CC0Field1.ast"));

                    List<Subtitle> subtitles = reader.ReadAST();

                    // Now to tidy up...
                    try
                    {
                        // Delete the temporary AST CC files...
                        Directory.Delete(sOutputFolder, true);
                    }
                    catch (Exception)
                    {
                    }

                    if (subtitles != null)
                    {
                        // The read-back subtitle replaces m_subtitle, so the errors, warnings and
                        // info gathered while parsing are moved onto it first.
                        subtitles[0].Errors = m_subtitle.Errors;
                        subtitles[0].Warnings = m_subtitle.Warnings;
                        subtitles[0].Info = m_subtitle.Info;

                        m_subtitle = subtitles[0];
                        double dblPrevFrameNumber = -1;
                        double dblCurrentFrameNumber = -1;

                        double dblPreviousCurrentFrameNumber = -1;

                        m_subtitle.RemoveRepeatsWithSameStartTime();

                        double dblPreviousStartFrameNumber = -1;
                        double dblPreviousEndFrameNumber = -1;
                        
                        for (int j = 0; j < m_subtitle.Paragraphs.Count; j++)
                        {
                            Paragraph paragraph = m_subtitle.Paragraphs[j];

                            // Paragraph times are re-expressed as frame counts at the caller's SCC
                            // rate, and all collision and duration checks below work in frames.
                            double dblStartFrameNumber = VideoMaths.ConvertTimeToFrames(paragraph.StartTime.ToString(), SCCFrameRate.SCCFrameRate);
                            double dblEndFrameNumber = VideoMaths.ConvertTimeToFrames(paragraph.EndTime.ToString(), SCCFrameRate.SCCFrameRate);

                            double dblTotalFrames = dblEndFrameNumber - dblStartFrameNumber;

                            // A paragraph is flagged only when a minimum is given and it lasts at
                            // least one frame but fewer than the minimum, among the other
                            // conditions. A paragraph starting on the same frame as the one before
                            // it is not flagged again.
                            if (startFrameNumbers != null && minFramesToDisplayTextBeforeError != null && dblStartFrameNumber != dblPreviousStartFrameNumber && dblEndFrameNumber != dblPreviousEndFrameNumber && dblTotalFrames > 0 && dblTotalFrames < minFramesToDisplayTextBeforeError)
                            {
                                bool lineFound = false;
                                int linePos = 0;

                                // Blames the first recorded data line whose start frame is at or
                                // after the paragraph's start; if none qualifies, the last data
                                // line is used.
                                while (linePos < startFrameNumbers.Count && !lineFound)
                                {
                                    if (dblStartFrameNumber <= startFrameNumbers[linePos].frameNumber)
                                    {
                                        lineFound = true;
                                    }
                                    else
                                    {
                                        linePos++;
                                    }
                                }

                                string strErrorText = Properties.Resources.DisplayTimeTooShort;
                                string sWarning = null;

                                if (lineFound)
                                {
                                    sWarning = string.Format(strErrorText, sFilename, startFrameNumbers[linePos].lineNumber, startFrameNumbers[linePos].lineData);
                                }
                                else
                                {
                                    sWarning = string.Format(strErrorText, sFilename, startFrameNumbers[startFrameNumbers.Count - 1].lineNumber, startFrameNumbers[startFrameNumbers.Count-1].lineData);
                                }

                                sWarning += string.Format(Properties.Resources.ExplainTooShort, (int)dblTotalFrames, minFramesToDisplayTextBeforeError);

                                m_subtitle.Warnings.Add(sWarning);
                                paragraph.displayTimeTooShort = true;
                            }

                            dblPreviousStartFrameNumber = dblStartFrameNumber;
                            dblPreviousEndFrameNumber = dblStartFrameNumber;

                            // When a paragraph repeats the original start of a paragraph that was
                            // pushed forward, it reuses the pushed value, so both land on the same
                            // frame.
                            if (dblStartFrameNumber == dblPreviousCurrentFrameNumber &&
                                dblCurrentFrameNumber > -1)
                            {
                                dblStartFrameNumber = dblCurrentFrameNumber;
                            }

                            // A paragraph that starts on the previous paragraph's end frame is
                            // moved one frame later. For example, if the previous paragraph ends
                            // at frame 100 and this one starts at 100, its start becomes 101, and
                            // a later paragraph also starting at 100 gets 101 through the check
                            // above.
                            if (dblStartFrameNumber == dblPrevFrameNumber)
                            {
                                dblPreviousCurrentFrameNumber = dblStartFrameNumber;
                                dblStartFrameNumber += 1;
                                dblCurrentFrameNumber = dblStartFrameNumber;
                            }
                            else
                            {
                                dblPrevFrameNumber = dblEndFrameNumber;
                                dblPreviousCurrentFrameNumber = dblStartFrameNumber;
                                dblCurrentFrameNumber = -1;
                            }
                            paragraph.StartTC = null;
                            paragraph.EndTC = null;

                            // Fractional frame counts round up, so 100.2 becomes frame 101.
                            int iStartFrames = (int)Math.Ceiling(dblStartFrameNumber);
                            int iEndFrames = (int)Math.Ceiling(dblEndFrameNumber);

                            if (SCCFrameRate.dropFrame == true)
                            {
                                paragraph.StartTC = VideoMaths.ConvertDropFrameToTimecode(iStartFrames, SCCFrameRate.SCCFrameRate);
                                paragraph.EndTC = VideoMaths.ConvertDropFrameToTimecode(iEndFrames, SCCFrameRate.SCCFrameRate);

                            }
                            else
                            {
                                paragraph.StartTC = VideoMaths.ConvertNonDropFrameToTimeCode(iStartFrames, SCCFrameRate.SCCFrameRate);
                                paragraph.EndTC = VideoMaths.ConvertNonDropFrameToTimeCode(iEndFrames, SCCFrameRate.SCCFrameRate);

                            }

                            // Timecode strings are built from frame counts at the caller's rate
                            // and then converted from the 30000/1001 base, which keeps StartTC and
                            // EndTC in step with the SCC timebase.
                            paragraph.StartTC = VideoMaths.AdjustTimecodeForFrameRate(paragraph.StartTC, dblSCCFrameRate, SCCFrameRate.SCCFrameRate);
                            paragraph.EndTC = VideoMaths.AdjustTimecodeForFrameRate(paragraph.EndTC, dblSCCFrameRate, SCCFrameRate.SCCFrameRate);

                            int iHour = 0, iMin = 0, iSec = 0, iFrames = 0;

                            // StartTime and EndTime are rebuilt from the same rounded frame counts
                            // so that they agree with StartTC and EndTC.
                            VideoMaths.ConvertFrameToTime((long)iStartFrames, SCCFrameRate.SCCFrameRate, ref iHour, ref iMin, ref iSec, ref iFrames);

                            paragraph.StartTime = new TimeCode(iHour, iMin, iSec, iFrames);

                            VideoMaths.ConvertFrameToTime((long)iEndFrames, SCCFrameRate.SCCFrameRate, ref iHour, ref iMin, ref iSec, ref iFrames);

                            paragraph.EndTime = new TimeCode(iHour, iMin, iSec, iFrames);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any failure while writing, reading back or re-timing is recorded as an
                    // error, and the partly built subtitle is still returned.
                    m_subtitle.Errors.Add("The file '" + sFilename + "' could not be decoded: " + ex.Message);
                }
            }


            return m_subtitle;
        }

        /// <summary>
        /// Handles one non-blank line: the first word is a timecode and every later word is a
        /// four-digit hex CEA-608 pair. Lines with no second word, and any exception, are ignored
        /// silently.
        /// </summary>
        private void ProcessLine(int iLineNumber, string sLine, double dblSCCFrameRate, double dblVideoFrameRate, bool bIsDropFrame)
        {
            string[] Words = sLine.Split(new char[] { ' ', '\t' });

            try
            {
                // Handle a line of caption data...
                if (Words.Length > 1)
                {
                    // Setup the frame number
                    string sFrameTimeCode = Words[0].Trim();

                    // A timecode identical to the previous line's is replaced by the decoder's
                    // current frame, so the repeated line continues where the last one's data
                    // stopped.
                    if (sPreviousTimeCode == sFrameTimeCode)
                    {
                        sFrameTimeCode = VideoMaths.ConvertFrameToTimecode(captionDecoder.m_iCurrentFrame, dblSCCFrameRate, bIsDropFrame);
                    }

                    sPreviousTimeCode = sFrameTimeCode;

                    bool bContainsSemiColon = sFrameTimeCode.Contains(';');

                    // The separator is forced to match the drop-frame setting: semicolons become
                    // colons for non-drop, and for drop-frame the last colon becomes a semicolon,
                    // as in 01:00:00:00 becoming 01:00:00;00.
                    if (bContainsSemiColon && !bIsDropFrame)
                    {
                        sFrameTimeCode = sFrameTimeCode.Replace(';', ':');
                    }
                    else if (!bContainsSemiColon & bIsDropFrame)
                    {
                        int iPos = sFrameTimeCode.LastIndexOf(':');

                        if (iPos != -1)
                        {
                            sFrameTimeCode = sFrameTimeCode.Remove(iPos, 1).Insert(iPos, ";");
                        }
                    }

                    int iFrame = (int)VideoMaths.ConvertTimeCodeToFrame(sFrameTimeCode, dblSCCFrameRate);
                    
                    // m_iCurrentFrame is one past the previous line's last data frame, so a start
                    // below it means that line's data overruns this one's start. The warning
                    // reports the previous data line as file line i and the current one as i + 2.
                    if (iFrame < captionDecoder.m_iCurrentFrame && sPreviousLine != null)
                    {
                        string sEndTimeCode = bContainsSemiColon ? VideoMaths.ConvertDropFrameToTimecode(captionDecoder.m_iCurrentFrame - 1, dblSCCFrameRate) : VideoMaths.ConvertNonDropFrameToTimeCode(captionDecoder.m_iCurrentFrame - 1, dblSCCFrameRate);
                        string sExplanationAddition = null;

                        if (sPreviousLine != null)
                        {
                            string[] sPreviousWords = sPreviousLine.Split(new char[] { ' ', '\t' });

                            // Handle a line of caption data...
                            if (sPreviousWords != null && sPreviousWords.Length > 1)
                            {
                                sExplanationAddition = string.Format("\r\nExplanation: Line {0} starts at timecode {1} and contains {2} frames of data, therefore ending at timecode {3} but this timecode exceeds the start timecode ({4}) in Line {5}\r\n", iLineNumber, sPreviousWords[0], sPreviousWords.Length - 1, sEndTimeCode, Words[0], iLineNumber + 2);
                            }
                        }

                        string sMessage = "\r\nThe end timecode at line {1} exceeds the start timecode at line {3} at file:\r\n\r\n{0}:\r\n\r\nfor the following lines:\r\n\r\n" + "Line {1} - {2}\r\n\r\n" + "Line {3} - {4}\r\n" + sExplanationAddition;
                        m_subtitle.Warnings.Add(string.Format(sMessage, m_subtitle.FileName2, iLineNumber, sPreviousLine, iLineNumber + 2, sLine));
                    }

                    sPreviousLine = sLine;


                    // This frame number uses the caller's rate, unlike iFrame, which uses the
                    // 30000/1001 rate.
                    StartFrameNumbers frameNumber = new StartFrameNumbers()
                    {
                        frameNumber = (int)VideoMaths.ConvertTimeCodeToFrame(sFrameTimeCode, dblVideoFrameRate),
                        lineNumber = iLineNumber,
                        lineData = sLine
                    };

                    startFrameNumbers.Add(frameNumber);

                    // Add the frame
                    captionDecoder.m_iCurrentFrame = iFrame;
                    
                    // Each word takes one frame: a line at frame 300 with words 9420 and 9420
                    // sends two pairs, at frames 300 and 301, and leaves the counter at 302.
                    for (int i = 1; i < Words.Length; i++)
                    {
                        if (Words[i] != null)
                        {
                            int iData = 0;
                            // A word that fails to parse leaves iData at 0, so a 0x00, 0x00 pair
                            // is still sent for it.
                            int.TryParse(Words[i], NumberStyles.HexNumber, null, out iData);

                            if (!string.IsNullOrEmpty(Words[i]))
                            {
                                // High byte first: 9420 splits into 0x94 then 0x20.
                                byte byTemp1 = (byte)(iData >> 8);
                                byte byTemp2 = (byte)(iData & 0xFF);

                                captionDecoder.ProcessCCData(0, byTemp1, byTemp2, true);
                            }

                            // The counter advances even for empty words produced by doubled
                            // separators, so an extra space shifts all later frames on that line.
                            captionDecoder.m_iCurrentFrame++;
                        }
                    }

                }
            }
            catch (Exception)
            {
            }

        }
        
        #endregion Decode

        #region CheckFor2997TimeCode
        /// <summary>
        /// Skips the header line and scans the non-blank lines until one has a timecode whose frame
        /// field shows 29.97 fps. An empty file sets bInvalidFormat and returns false, and a file
        /// that cannot be opened returns false with bInvalidFormat cleared.
        /// </summary>
        public static bool CheckFor2997TimeCode(string sFilename, ref bool bInvalidFormat, ref bool bDropFrameTimecodes)
        {
            bool bResult = false;

            bInvalidFormat = false;

            TextFileReader fileReader = new TextFileReader(sFilename);

            if (fileReader.OpenFile())
            {
                string sLine;

                if ((sLine = fileReader.ReadNextLine()) == null)
                {
                    bInvalidFormat = true;
                    return false;
                }

                while ((bResult == false) && ((sLine = fileReader.ReadNextLine()) != null))
                {
                    if (sLine.Trim().Length > 0)
                    {
                        // Set from every non-blank line examined, so it reflects the line that
                        // stopped the scan, or else the last non-blank line.
                        bDropFrameTimecodes = sLine.Contains(';');

                        string[] Frame = sLine.Split(new char[] { ' ', '\t' });

                        try
                        {
                            // Handle a line of caption data...
                            if (Frame.Length > 1)
                            {
                                // Check if the video type is 29.97fps
                                bResult = Is2997(Frame[0]);
                            }
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            return bResult;
        }

        private static bool Is2997(string sTimeCode)
        {
            bool bResult = false;

            string[] TimeCodesParts = sTimeCode.Split(new char[] { ';', ':' });
            int iFrames;

            // A frame field of 25 to 29 can only occur at roughly 30 fps, so "00:00:01;27" returns
            // true. "00:00:01:12" returns false because it fits either rate, and the scan moves
            // on.
            if ((TimeCodesParts.Length == 4) && (int.TryParse(TimeCodesParts[3], out iFrames)) && (iFrames > 24) && (iFrames < 30))
            {
                bResult = true;
            }

            return bResult;
        }
        #endregion CheckFor2997TimeCode

    }
}
