/*
 * Converts subtitle data between timed paragraphs and line-based caption files. SubtitleUtilities
 * fills in missing start and end times from timecode strings or frame numbers. MFSFileReader and
 * ASTFileReader parse files in which a bracketed "[start-end]" line opens a caption and
 * "Key=value" lines fill it in; the AST reader also splits "[Track…]" sections into separate
 * Subtitle objects that carry track-level styling. MFSFileWriter writes captions back out in the
 * same bracketed layout. Each reader keeps its current paragraph in a field that later attribute
 * lines change, so a caption's header must come before its attributes. Tracks must be written
 * starting with track 0, because only that call overwrites the output file and later tracks append
 * to it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using System.Xml.Linq;
using System.Windows.Forms;
using Dorvorio.SubtitleEdit.Logic;
using System.Linq;

namespace SubtitleConverter.Converters
{
    public class SubtitleUtilities
    {
        /// <summary>
        /// Fills in StartTime and EndTime in place on every paragraph whose start and end are both
        /// still zero; paragraphs that already have times are left alone. Each side comes from its
        /// timecode string when one is present, otherwise from its frame number when that is zero
        /// or more. Either way the frame count is divided by the frame rate and multiplied by 1000
        /// to give milliseconds.
        /// </summary>
        public static void ConvertSubtitleTCRToTime(Subtitle subtitle, double dblDefaultFrameRate, bool bDefaultIsDropFrame, string sTimeCodeAtFrame0)
        {
            // firstFrameNumber is the frame of sTimeCodeAtFrame0. It is computed once, at the
            // first paragraph that has a start timecode, and is then subtracted from every later
            // start and end frame, so times are measured from that timecode. Until then it stays
            // 0, so an end timecode seen before any start timecode is not offset.
            bool bFirst = true;
            long firstFrameNumber = 0;
            long lFrame;
            for (int i = 0; i < subtitle.Paragraphs.Count; i++)
            {
                Paragraph p = subtitle.Paragraphs[i];
                if (p.StartTime.TotalMilliseconds == 0 && p.EndTime.TotalMilliseconds == 0)
                {
                    double dblFPS;
                    lFrame = 0;
                    // The subtitle's own frame rate wins; dblDefaultFrameRate is used only when
                    // the subtitle carries none.
                    if (subtitle.FrameRate == null)
                        dblFPS = dblDefaultFrameRate;
                    else
                        dblFPS = (double)subtitle.FrameRate;

                    // set start time if tc is used
                    if (p.StartTC != null)
                    {
                        // determine whether drop frame time code should be used or not
                        bool bIsDropFrame;
                        // Without a subtitle frame rate, the caller's drop-frame flag applies;
                        // with one, a ';' anywhere in the timecode, as in 01:00:00;02, marks it as
                        // drop-frame.
                        if (subtitle.FrameRate == null)
                            bIsDropFrame = bDefaultIsDropFrame;
                        else
                            bIsDropFrame = (p.StartTC.Contains(';'));

                        // Splitting on both ';' and ':' gives four parts for either notation; any
                        // other part count leaves StartTime unchanged.
                        string[] sParts = p.StartTC.Split(';', ':');

                        if (bFirst)
                        {
                            bFirst = false;

                            // make sure the start Frame option is taken into account as well
                            if (!string.IsNullOrEmpty(sTimeCodeAtFrame0))
                                firstFrameNumber = IXVELIO.Util.VideoMaths.ConvertTimeCodeToFrame(sTimeCodeAtFrame0, dblFPS);
                        }
                        if (sParts.Length == 4)
                        {
                            // Worked example: if the timecode converts to frame 1100 and the
                            // frame-0 timecode to frame 1000, lFrame is 100, and at 25 fps
                            // StartTime becomes 100 / 25 * 1000 = 4000 ms. A non-numeric part
                            // makes Convert.ToInt16 throw, and nothing in this method catches it.
                            lFrame = IXVELIO.Util.VideoMaths.ConvertTimeToFrame(Convert.ToInt16(sParts[0]), Convert.ToInt16(sParts[1]), Convert.ToInt16(sParts[2]), Convert.ToInt16(sParts[3]),
                                                                        bIsDropFrame, dblFPS) - firstFrameNumber;
                            p.StartTime = new TimeCode((lFrame * 1.0 / dblFPS) * 1000.0);
                        }
                    }
                    else if (p.StartFrameNumber >= 0)
                    {
                        // Frame-number fallback: frame 50 at 25 fps gives 2000 ms. A negative
                        // frame number leaves StartTime at zero.
                        p.StartTime = new TimeCode((p.StartFrameNumber * 1.0 / dblFPS) * 1000.0);
                    }

                    if (p.EndTC != null)
                    {
                        // determine whether drop frame time code should be used or not
                        bool bIsDropFrame;
                        // Same drop-frame choice as for the start, judged from the separators in
                        // the end timecode itself.
                        if (subtitle.FrameRate == null)
                            bIsDropFrame = bDefaultIsDropFrame;
                        else
                            bIsDropFrame = (p.EndTC.Contains(';'));

                        string[] sParts = p.EndTC.Split(';', ':');

                        if (sParts.Length == 4)
                        {
                            // End frames get the same firstFrameNumber offset as starts, so a
                            // caption keeps its length; for example, frames 1100 and 1150 with
                            // offset 1000 at 25 fps give 4000 ms to 6000 ms.
                            lFrame = IXVELIO.Util.VideoMaths.ConvertTimeToFrame(Convert.ToInt16(sParts[0]), Convert.ToInt16(sParts[1]), Convert.ToInt16(sParts[2]), Convert.ToInt16(sParts[3]),
                                                                        bIsDropFrame, dblFPS) - firstFrameNumber;
                            p.EndTime = new TimeCode((lFrame * 1.0 / dblFPS) * 1000.0);
                        }
                    }
                    else if (p.EndFrameNumber >= 0)
                    {
                        // Frame-number fallback for the end; a negative EndFrameNumber leaves
                        // EndTime at zero.
                        p.EndTime = new TimeCode((p.EndFrameNumber * 1.0 / dblFPS) * 1000.0);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Reads a file of timed captions into a single Subtitle. ReadMFS and ReadMFSAsString each open
    /// and close the file themselves.
    /// </summary>
    public class MFSFileReader
    {
        private string m_sMFSSourceFileName;
        private StreamReader m_SourceFile;
        /// <summary>
        /// The paragraph currently being filled. HandleSection replaces it at each timed header,
        /// and attribute lines write into whichever paragraph was set last.
        /// </summary>
        private Paragraph m_paragraph;
        private Dorvorio.SubtitleEdit.Logic.Subtitle m_subtitle;
        /// <summary>
        /// The result of ReadMFS. It is created once per reader, so a second ReadMFS call adds its
        /// paragraphs to the same Subtitle.
        /// </summary>
        private Subtitle m_subtitles = new Dorvorio.SubtitleEdit.Logic.Subtitle();
        private bool m_bReadingText = false;
        private bool m_bProcessedTransparent = false;
        private bool m_bProcessedTransparentLocalStyle = false;

        /// <summary>
        /// Private so that every reader is built with a source path.
        /// </summary>
        private MFSFileReader()
        { }

        public MFSFileReader(string sSourceFile)
        {
            m_sMFSSourceFileName = sSourceFile;
        }

        public void CloseSourceFile()
        {
            m_SourceFile.Close();
        }

        /// <summary>
        /// Returns false instead of throwing when the file cannot be opened; the reader decodes the
        /// file as UTF-8.
        /// </summary>
        public bool OpenMFSFileForReading()
        {
            bool bRetVal = true;
            try
            {
                m_SourceFile = new StreamReader(m_sMFSSourceFileName, Encoding.UTF8);
            }
            catch (Exception)
            {
                bRetVal = false;
            }

            return bRetVal;
        }

        /// <summary>
        /// Reads every line and trims it. A line wrapped in square brackets goes to HandleSection
        /// with the brackets removed; any other non-blank line goes to HandleAttribute. An
        /// exception on one line is swallowed and parsing goes on with the next line, so a
        /// malformed header simply creates no paragraph.
        /// </summary>
        public Dorvorio.SubtitleEdit.Logic.Subtitle ReadMFS()
        {
            OpenMFSFileForReading();
            while (!m_SourceFile.EndOfStream)
            {
                string sLine;
                sLine = m_SourceFile.ReadLine().Trim();

                if (sLine.Length > 0)
                {
                    try
                    {
                        // Both ends must be brackets; a header missing its closing ']' is handled
                        // as an attribute line.
                        if (sLine[0] == '[' && sLine[sLine.Length - 1] == ']')
                        {
                            // Replace removes every '[' and ']' in the line, not only the outer
                            // pair.
                            HandleSection(sLine.Replace("[", "").Replace("]", ""));
                        }
                        else
                        {
                            HandleAttribute(sLine);
                        }
                    }
                    catch (Exception)
                    {
                        // ignore
                    }
                }
            }
            CloseSourceFile();
            return m_subtitles;
        }

        /// <summary>
        /// Builds a flat text dump instead of a Subtitle. Each header becomes "[…] - ", followed
        /// directly by that caption's text, with \N turned into CRLF and double quotes escaped with
        /// a backslash.
        /// </summary>
        public StringBuilder ReadMFSAsString()
        {
            OpenMFSFileForReading();
            StringBuilder sb = new StringBuilder();
            while (!m_SourceFile.EndOfStream)
            {
                string sLine;
                sLine = m_SourceFile.ReadLine().Trim();
                string sEntry = null;

                if (sLine.Length > 0)
                {
                    try
                    {
                        if (sLine[0] == '[' && sLine[sLine.Length - 1] == ']')
                        {
                            // Example: the lines "[00:00:01.000-00:00:02.000]" and
                            // "Text=Hi\NThere" give "[00:00:01.000-00:00:02.000] - Hi", a CRLF,
                            // then "There".
                            sEntry = sLine + " - ";
                        }
                        else
                        {
                            int iEqualPos = sLine.IndexOf('=');
                            // At least one character must follow '='; "Text=" on its own adds
                            // nothing.
                            if (iEqualPos > -1 && iEqualPos < sLine.Length - 1) // check a value after the delimiter
                            {
                                string sValue = sLine.Substring(iEqualPos + 1);
                                if (sLine.StartsWith("Text="))
                                {
                                    m_bReadingText = true;
                                    // sEntry starts out null here, and concatenating onto null
                                    // gives just the text.
                                    sEntry += (sValue.Replace("\\N", "\r\n")).Replace("\"", "\\\"");
                                }
                            }
                        }
                    }
                    catch (Exception)
                    {
                        // ignore
                    }
                }
                // sEntry is null for every line except headers and text, and appending null adds
                // nothing; no separator is written between one caption's text and the next header.
                sb.Append(sEntry);
            }
            CloseSourceFile();
            return sb;
        }

        /// <summary>
        /// This format has only caption-level keys, so every non-header line goes to
        /// HandleLocalAttribute.
        /// </summary>
        private void HandleAttribute(string sLine)
        {
            HandleLocalAttribute(sLine);
        }

        /// <summary>
        /// Applies a "Key=value" line to the last style entry of the current paragraph. Only
        /// "Text=" is acted on: \N sequences become CRLF, and the result is stored on both the
        /// style entry and the paragraph.
        /// </summary>
        private void HandleLocalAttribute(string sLine)
        {
            int iEqualPos = sLine.IndexOf('=');
            if (iEqualPos > -1 && iEqualPos < sLine.Length - 1) // check a value after the delimiter
            {
                // The value is everything after the first '=', so "Text=a=b" gives "a=b".
                string sValue = sLine.Substring(iEqualPos + 1);
                Dorvorio.SubtitleEdit.Logic.PositionAndStyle localProperty;
                // The style list is created lazily with one empty entry. A paragraph that never
                // receives a valued line keeps properties null, and MFSFileWriter.WriteCaption
                // uses that to choose its plain-text path.
                if (m_paragraph.properties == null)
                {
                    m_paragraph.properties = new List<PositionAndStyle>();
                    localProperty = new Dorvorio.SubtitleEdit.Logic.PositionAndStyle();
                    m_paragraph.properties.Add(localProperty);
                }
                else
                    localProperty = m_paragraph.properties[m_paragraph.properties.Count - 1];

                if (sLine.StartsWith("Text="))
                {
                    m_bReadingText = true;
                    // "Line one\NLine two" becomes two lines joined by CRLF.
                    localProperty.Text = sValue.Replace("\\N", "\r\n");
                    m_paragraph.Text = localProperty.Text;
                }
            }
            else if (m_bReadingText && m_paragraph.properties == null)
            {
                m_paragraph.properties[m_paragraph.properties.Count - 1].Text = m_paragraph.Text;
            }
        }

        /// <summary>
        /// Parses a header such as "00:00:01.500-00:00:03.000", brackets already removed. Splitting
        /// on '-' must give exactly two halves, and the start half split on '.', ';', ':' or ','
        /// must give four numbers, used as hours, minutes, seconds and milliseconds. Only the start
        /// half's count is checked; an end half with fewer than four parts throws, and the caller
        /// drops the line.
        /// </summary>
        private void HandleSection(string sSection)
        {
            string[] sSectionParts = sSection.Split('-');
            if (sSectionParts.Length == 2)
            {
                int iHr, iMin, iSec, iMS;
                string[] sParts = sSectionParts[0].Split('.',';', ':', ',');
                if (sParts.Length == 4)
                {
                    iHr = Convert.ToInt16(sParts[0]);
                    iMin = Convert.ToInt16(sParts[1]);
                    iSec = Convert.ToInt16(sParts[2]);
                    iMS = Convert.ToInt16(sParts[3]);
                    Dorvorio.SubtitleEdit.Logic.TimeCode tcStart = new Dorvorio.SubtitleEdit.Logic.TimeCode(iHr, iMin, iSec, iMS);

                    sParts = sSectionParts[1].Split('.',';', ':', ',');
                    iHr = Convert.ToInt16(sParts[0]);
                    iMin = Convert.ToInt16(sParts[1]);
                    iSec = Convert.ToInt16(sParts[2]);
                    iMS = Convert.ToInt16(sParts[3]);

                    Dorvorio.SubtitleEdit.Logic.TimeCode tcEnd = new Dorvorio.SubtitleEdit.Logic.TimeCode(iHr, iMin, iSec, iMS);

                    // The paragraph is added to the subtitle before any of its attributes are
                    // read; later lines change it through m_paragraph.
                    m_paragraph = new Paragraph();
                    m_paragraph.StartTime = tcStart;
                    m_paragraph.EndTime = tcEnd;

                    m_subtitles.Paragraphs.Add(m_paragraph);
                }
            }
        }
    }


    /// <summary>
    /// Reads a multi-track file into one Subtitle per "[Track…]" header. A track's "Key=value"
    /// lines style the whole track until it gets its first timed caption; after that they style the
    /// current caption.
    /// </summary>
    public class ASTFileReader
    {
        private string m_sASTSourceFileName;
        private StreamReader m_SourceFile;
        private Paragraph m_paragraph;
        private Dorvorio.SubtitleEdit.Logic.Subtitle m_subtitle;
        /// <summary>
        /// Holds one Subtitle per track header, in file order, and also grows across repeated
        /// ReadAST calls on the same reader.
        /// </summary>
        private List<Subtitle> m_subtitles = new List<Dorvorio.SubtitleEdit.Logic.Subtitle>();
        private bool m_bReadingText = false;
        private bool m_bProcessedTransparent = false;
        private bool m_bProcessedTransparentLocalStyle = false;
        /// <summary>
        /// Index of the last track in m_subtitles; it is -1 until the first Track header is read.
        /// </summary>
        private int m_iCurrentTrack = -1;

        private ASTFileReader()
        { }

        public ASTFileReader(string sSourceFile)
        {
            m_sASTSourceFileName = sSourceFile;
        }

        public void CloseSourceFile()
        {
            m_SourceFile.Close();
        }

        public bool OpenASTFileForReading()
        {
            bool bRetVal = true;
            try
            {
                m_SourceFile = new StreamReader(m_sASTSourceFileName, Encoding.UTF8);
            }
            catch (Exception)
            {
                bRetVal = false;
            }

            return bRetVal;
        }

        /// <summary>
        /// Uses the same line loop and per-line exception handling as the MFS reader, but returns
        /// every track.
        /// </summary>
        public List<Subtitle> ReadAST()
        {
            OpenASTFileForReading();
            while (!m_SourceFile.EndOfStream)
            {
                string sLine;
                sLine = m_SourceFile.ReadLine().Trim();

                if (sLine.Length > 0)
                {
                    try
                    {
                        if (sLine[0] == '[' && sLine[sLine.Length - 1] == ']')
                        {
                            HandleSection(sLine.Replace("[", "").Replace("]", ""));
                        }
                        else
                        {
                            HandleAttribute(sLine);
                        }
                    }
                    catch (Exception)
                    {
                        // ignore
                    }
                }
            }
            CloseSourceFile();
            return m_subtitles;
        }

        private void HandleAttribute(string sLine)
        {
            // Routing rule: once the current track holds at least one paragraph, attribute lines
            // describe that paragraph; before that, they describe the track. A track-level key
            // that appears after the first caption is therefore read as a caption key.
            if (m_iCurrentTrack > -1 && m_subtitle.Paragraphs != null && m_subtitle.Paragraphs.Count > 0)
            {
                HandleLocalAttribute(sLine);
                return;
            }

            HandleGlobalAttribute(sLine);
        }

        /// <summary>
        /// Applies one caption-level key to the last style entry of the current paragraph, creating
        /// the entry on first use. Keys are matched by prefix in the order listed, and only the
        /// first match takes effect.
        /// </summary>
        private void HandleLocalAttribute(string sLine)
        {
            int iEqualPos = sLine.IndexOf('=');
            if (iEqualPos > -1 && iEqualPos < sLine.Length - 1) // check a value after the delimiter
            {
                string sValue = sLine.Substring(iEqualPos + 1);
                Dorvorio.SubtitleEdit.Logic.PositionAndStyle localProperty;
                if (m_paragraph.properties == null)
                {
                    m_paragraph.properties = new List<PositionAndStyle>();
                    localProperty = new Dorvorio.SubtitleEdit.Logic.PositionAndStyle();
                    m_paragraph.properties.Add(localProperty);
                }
                else
                    localProperty = m_paragraph.properties[m_paragraph.properties.Count - 1];

                if (sLine.StartsWith("BitmapScaleX="))
                {
                    localProperty.BitmapScaleX = Convert.ToInt32(sValue);
                }
                else if (sLine.StartsWith("BitmapScaleY="))
                {
                    localProperty.BitmapScaleY = Convert.ToInt32(sValue);
                }
                else if (sLine.StartsWith("Graphics="))
                {
                    localProperty.SubtitleType = Convert.ToInt32(sValue);
                }
                else if (sLine.StartsWith("RolledUp=1"))
                {
                    // Only the literal "RolledUp=1" matches; any other value matches no branch and
                    // leaves RolledUp unchanged.
                    localProperty.RolledUp = true;
                }
                else if (sLine.StartsWith("DisplayFormat="))
                {
                    localProperty.DisplayFormat = sValue;
                }
                else if (sLine.StartsWith("FontFamily="))
                {
                    localProperty.font_family = sValue;
                }
                else if (sLine.StartsWith("FontSize="))
                {
                    localProperty.font_size = Convert.ToInt32(sValue);
                }
                else if (sLine.StartsWith("FontUnits="))
                {
                    localProperty.fontUnitOfMeasurement = sValue;
                }
                else if (sLine.StartsWith("FontColor="))
                {
                    // Colours are three comma-separated decimal values in red, green, blue order,
                    // such as "255,255,0". Any other count is ignored, and Color.FromArgb throws
                    // for a value outside 0 to 255.
                    string[] sRGB = sLine.Substring(iEqualPos + 1).Split(',');
                    if (sRGB.Length == 3)
                    {
                        localProperty.ForeColor = System.Drawing.Color.FromArgb(Convert.ToInt16(sRGB[0]), Convert.ToInt16(sRGB[1]), Convert.ToInt16(sRGB[2]));
                    }
                }
                else if (sLine.StartsWith("BackColor=") && !m_bProcessedTransparentLocalStyle)
                {
                    // Skipped once BackTransparent=1 has been seen for this caption, so
                    // transparency wins whichever order the two lines come in; HandleSection
                    // clears the flag for each new caption.
                    string[] sRGB = sLine.Substring(iEqualPos + 1).Split(',');
                    if (sRGB.Length == 3)
                    {
                        localProperty.background_colour = System.Drawing.Color.FromArgb(Convert.ToInt16(sRGB[0]), Convert.ToInt16(sRGB[1]), Convert.ToInt16(sRGB[2]));
                    }
                }
                else if (sLine.StartsWith("BackTransparent=1"))
                {
                    localProperty.background_colour = System.Drawing.Color.Transparent;
                    m_bProcessedTransparentLocalStyle = true;
                }
                else if (sLine.StartsWith("Justify="))
                {
                    localProperty.Justify = Convert.ToInt32(sValue);
                }
                else if (sLine.StartsWith("DisplayAlign="))
                {
                    localProperty.VerticalAlign = Convert.ToInt32(sValue);
                }
                else if (sLine.StartsWith("Position="))
                {
                    string[] sRGB = sLine.Substring(iEqualPos + 1).Split(',');
                    // Position takes four comma-separated integers: X, Y, then the horizontal and
                    // vertical extents.
                    if (sRGB.Length == 4)
                    {
                        localProperty.X = Convert.ToInt32(sRGB[0]);
                        localProperty.Y = Convert.ToInt32(sRGB[1]);
                        localProperty.XExtent = Convert.ToInt32(sRGB[2]);
                        localProperty.YExtent = Convert.ToInt32(sRGB[3]);
                    }
                }
                else if (sLine.StartsWith("PositionUnits="))
                {
                    localProperty.PositioningMeasurementUnit = Convert.ToInt32(sValue);
                }
                else if (sLine.StartsWith("Orientation="))
                {
                    localProperty.Orientation = Convert.ToInt32(sValue);
                }
                else if (sLine.StartsWith("Text="))
                {
                    // Text turns on multi-line mode: following lines without a value are appended
                    // as extra lines.
                    m_bReadingText = true;
                    localProperty.Text = sValue.Replace("\\N", "\r\n");
                    m_paragraph.Text = localProperty.Text;
                }
                else if (sLine.StartsWith("Error="))
                {
                    m_paragraph.Error = sValue;
                }
            }
            else if (m_bReadingText)
            {
                // A continuation line is appended after a CRLF, with \N also expanded, and the
                // style entry's text is kept in step with the paragraph. A continuation line that
                // has text after an '=' is parsed as a key instead.
                m_paragraph.Text += "\r\n" + sLine.Replace("\\N", "\r\n");
                if (m_paragraph.properties != null)
                {
                    m_paragraph.properties[m_paragraph.properties.Count - 1].Text = m_paragraph.Text;
                }
            }
        }

        /// <summary>
        /// Applies track-level keys to the current track's Subtitle. Any line with a value ends
        /// multi-line text mode. Bold, Italics, Underlined, UseGrid and UseSafeArea are true only
        /// when the trimmed value is exactly "1".
        /// </summary>
        private void HandleGlobalAttribute(string sLine)
        {
            int iEqualPos = sLine.IndexOf('=');
            if (iEqualPos > -1 && iEqualPos < sLine.Length - 1) // check a value after the delimiter
            {
                string sValue = sLine.Substring(iEqualPos + 1);
                m_bReadingText = false;
                if (sLine.StartsWith("Graphics="))
                {
                    m_subtitle.SubtitleType = Convert.ToInt32(sLine.Substring(iEqualPos + 1));
                }
                else if (sLine.StartsWith("Filename="))
                {
                    m_subtitle.FileName2 = sLine.Substring(iEqualPos + 1);
                }
                else if (sLine.StartsWith("MaxColumns="))
                {
                    m_subtitle.MaxCols = Convert.ToInt32(sLine.Substring(iEqualPos + 1));
                }
                else if (sLine.StartsWith("MaxRows="))
                {
                    m_subtitle.MaxRows = Convert.ToInt32(sLine.Substring(iEqualPos + 1));
                }
                else if (sLine.StartsWith("FontFamily="))
                {
                    m_subtitle.FontFamily = sLine.Substring(iEqualPos + 1);
                }
                else if (sLine.StartsWith("FontSize="))
                {
                    m_subtitle.FontSize = Convert.ToInt32(sLine.Substring(iEqualPos + 1));
                }
                else if (sLine.StartsWith("FontUnits="))
                {
                    m_subtitle.FontSizeUnitMeasurement = Convert.ToInt32(sLine.Substring(iEqualPos + 1));
                }
                else if (sLine.StartsWith("FontColor="))
                {
                    string[] sRGB = sLine.Substring(iEqualPos + 1).Split(',');
                    if (sRGB.Length == 3)
                    {
                        m_subtitle.FontColor = System.Drawing.Color.FromArgb(Convert.ToInt16(sRGB[0]), Convert.ToInt16(sRGB[1]), Convert.ToInt16(sRGB[2]));
                    }
                }
                else if (sLine.StartsWith("BackColor=") && !m_bProcessedTransparent)
                {
                    // Ignored after BackTransparent=1 in this track; the flag is reset when the
                    // next Track header begins.
                    string[] sRGB = sLine.Substring(iEqualPos + 1).Split(',');
                    if (sRGB.Length == 3)
                    {
                        m_subtitle.BackColor = System.Drawing.Color.FromArgb(Convert.ToInt16(sRGB[0]), Convert.ToInt16(sRGB[1]), Convert.ToInt16(sRGB[2]));
                    }
                }
                else if (sLine.StartsWith("BackTransparent=") && sValue.Trim() == "1")
                {
                    m_subtitle.BackColor = System.Drawing.Color.Transparent;
                    m_bProcessedTransparent = true;
                }
                else if (sLine.StartsWith("Bold="))
                {
                    m_subtitle.Bold = sLine.Substring(iEqualPos + 1).Trim() == "1";
                }
                else if (sLine.StartsWith("Italics="))
                {
                    m_subtitle.Italics = sLine.Substring(iEqualPos + 1).Trim() == "1";
                }
                else if (sLine.StartsWith("Underlined="))
                {
                    m_subtitle.Underlined = sLine.Substring(iEqualPos + 1).Trim() == "1";
                }
                else if (sLine.StartsWith("Language="))
                {
                    m_subtitle.Language = sValue;
                }
                else if (sLine.StartsWith("UseGrid="))
                {
                    m_subtitle.UseGrid = sLine.Substring(iEqualPos + 1).Trim() == "1";
                }
                else if (sLine.StartsWith("UseSafeArea="))
                {
                    m_subtitle.UseSafeArea = sLine.Substring(iEqualPos + 1).Trim() == "1";
                }
                else if (sLine.StartsWith("Type="))
                {
                    // Type replaces the default friendly name that HandleSection gave the track.
                    m_subtitle.FriendlyName2 = sLine.Substring(iEqualPos + 1).Trim();
                }
            }
        }

        /// <summary>
        /// A header starting with "Track" begins a new Subtitle and resets the track's transparency
        /// flag. Any other header is parsed as a timed caption for the current track, using the
        /// same rules as the MFS reader. Timed headers that come before the first Track header are
        /// ignored.
        /// </summary>
        private void HandleSection(string sSection)
        {
            if (sSection.StartsWith("Track"))
            {
                m_iCurrentTrack++;
                m_subtitle = new Subtitle();
                m_bProcessedTransparent = false;
                m_subtitle.FriendlyName2 = "DorsaDex AST";
                m_subtitles.Add(m_subtitle);
            }
            else if (m_iCurrentTrack > -1)
            {
                string[] sSectionParts = sSection.Split('-');
                if (sSectionParts.Length == 2)
                {
                    int iHr, iMin, iSec, iMS;
                    string[] sParts = sSectionParts[0].Split('.',';', ':', ',');
                    if (sParts.Length == 4)
                    {
                        iHr = Convert.ToInt16(sParts[0]);
                        iMin = Convert.ToInt16(sParts[1]);
                        iSec = Convert.ToInt16(sParts[2]);
                        iMS = Convert.ToInt16(sParts[3]);
                        Dorvorio.SubtitleEdit.Logic.TimeCode tcStart = new Dorvorio.SubtitleEdit.Logic.TimeCode(iHr, iMin, iSec, iMS);

                        sParts = sSectionParts[1].Split('.',';', ':', ',');
                        iHr = Convert.ToInt16(sParts[0]);
                        iMin = Convert.ToInt16(sParts[1]);
                        iSec = Convert.ToInt16(sParts[2]);
                        iMS = Convert.ToInt16(sParts[3]);

                        Dorvorio.SubtitleEdit.Logic.TimeCode tcEnd = new Dorvorio.SubtitleEdit.Logic.TimeCode(iHr, iMin, iSec, iMS);

                        m_paragraph = new Paragraph();
                        m_paragraph.StartTime = tcStart;
                        m_paragraph.EndTime = tcEnd;

                        // Each caption starts with its own transparency state, so a transparent
                        // background on one caption does not block BackColor on the next.
                        m_bProcessedTransparentLocalStyle = false;
                        // This is the same object as m_subtitle, because the index was advanced
                        // alongside the Add.
                        m_subtitles[m_iCurrentTrack].Paragraphs.Add(m_paragraph);
                    }
                }
            }
        }
    }


    /// <summary>
    /// Writes captions to one file as a "[start-end]" line, a "Text=…" line and a blank line, the
    /// layout the readers parse. Each ConvertToMFS call opens and closes the file.
    /// </summary>
    public class MFSFileWriter
    {
        private string m_sFileName;
        // STREAMS
        private StreamWriter m_file;

        /// <summary>
        /// Nullable members let null mean "not set", which is distinct from false or zero; tagNames
        /// lists lowercase tag names.
        /// </summary>
        private class TagAttributes
        {
            public static string[] tagNames = new string[]{ "fontfamily",
                                                        "fontsize",
                                                        "fontcolor",
                                                        "b",
                                                        "i",
                                                        "ul"};

            public string fontFamily { get; set; }
            public Color? fontColor { get; set; }
            public int? fontSize { get; set; }
            public int fontUnit { get; set; }
            public bool? bold { get; set; }
            public bool? italics { get; set; }
            public bool? underlined { get; set; }

            public TagAttributes()
            {
                fontFamily = null;
                fontColor = null;
                fontSize = null;
                fontUnit = 0;
                bold = null;
                italics = null;
                underlined = null;
            }
        }

        private MFSFileWriter()
        {

        }

        public MFSFileWriter(string sFileName)
        {
            m_sFileName = sFileName;
        }

        ~MFSFileWriter()
        {

        }

        /// <summary>
        /// Does nothing if OpenFile never succeeded.
        /// </summary>
        public void CloseFile()
        {
            if (m_file != null)
            {
                m_file.Close();
            }
        }

        /// <summary>
        /// Creates or overwrites the file unless bAppend is true, writing UTF-8; returns false
        /// instead of throwing when the file cannot be opened.
        /// </summary>
        public bool OpenFile(bool bAppend = false)
        {
            bool bRetVal = true;
            try
            {
                m_file = new StreamWriter(m_sFileName, bAppend, Encoding.UTF8);
            }
            catch (Exception)
            {
                bRetVal = false;
            }

            return bRetVal;
        }

        /// <summary>
        /// Header times are written with '.' in place of ','; for example, "00:00:01,500" becomes
        /// "00:00:01.500". The readers split on both characters, so either form reads back.
        /// </summary>
        string ReplaceCommasWithPoints(string sString)
        {
            return sString.Replace(',', '.');
        }

        /// <summary>
        /// Removes character data enclosed in <> to remove html tags.
        /// </summary>
        /// <returns>Cleansed character array</returns>
        public static string StripTagsCharArray(string source)
        {
            // Copies only the characters outside angle brackets into a buffer as long as the
            // input, since the output can only shrink. Example: "<i>Hi</i> there" gives "Hi
            // there". A '<' with no closing '>' drops everything after it, and a '>' outside a tag
            // is kept.
            char[] array = new char[source.Length];
            int arrayIndex = 0;
            bool inside = false;

            for (int i = 0; i < source.Length; i++)
            {
                char let = source[i];
                if (let == '<')
                {
                    inside = true;
                    continue;
                }
                if (let == '>' && inside)
                {
                    inside = false;
                    continue;
                }
                if (!inside)
                {
                    array[arrayIndex] = let;
                    arrayIndex++;
                }
            }
            return new string(array, 0, arrayIndex);

        }


        /// <summary>
        /// Removes exactly one trailing CRLF: "a\r\n\r\n" becomes "a\r\n", a lone trailing '\n' is
        /// left, and null passes through unchanged.
        /// </summary>
        string RemoveCarriageReturnOnLastPosition(string sText)
        {
            string sRetVal = sText;
            // strip out last carriage return and line feed
            if(sRetVal != null && sRetVal.Length > 1 && sRetVal[sRetVal.Length - 2] == '\r' && sRetVal[sRetVal.Length - 1] == '\n')
                sRetVal = sRetVal.Substring(0, sRetVal.Length - 2);
            return sRetVal;
        }

        /// <summary>
        /// Writes one caption from an AST property; a missing begin or end time is written as zero.
        /// The property's Text is overwritten with the tag-stripped version, so the caller's object
        /// changes.
        /// </summary>
        public void WriteCaption(ASTSubtitleProperty property, bool bIgnorePositioning)
        {
            if (property != null)
            {
                string sStart;
                string sEnd;
                sStart = property.BeginTime;
                sEnd = property.EndTime;

                if (sStart == null)
                {
                    sStart = "00:00:00.000";
                }

                if (sEnd == null)
                {
                    sEnd = "00:00:00.000";
                }

                m_file.WriteLine("[" + ReplaceCommasWithPoints(sStart) + "-"
                                            + ReplaceCommasWithPoints(sEnd) + "]");

                if(property.Text != null)
                    property.Text = StripTagsCharArray(property.Text.Replace("<u>", "<ul>").Replace("</u>", "</ul>"));
                else
                    property.Text = "";
                
                // One trailing CRLF is removed before the others become \N, so the text stays on
                // one line. An empty text writes "Text=", which the readers skip as having no
                // value.
                m_file.WriteLine(RemoveCarriageReturnOnLastPosition("Text=" + property.Text).Replace("\r\n", "\\N"));

                m_file.WriteLine();

            }
        }

        /// <summary>
        /// With style entries, writes one caption block for each entry that has text, each block
        /// repeating the paragraph's times. The times come from the offset timecode strings, then
        /// the offset TimeCodes, then StartTime/EndTime, and both members of a pair must be set for
        /// that pair to be used. Without style entries, the paragraph's own text is written. Text
        /// is tag-stripped in place on the entry or the paragraph.
        /// </summary>
        public void WriteCaption(Paragraph paragraph, bool bIgnorePositioning)
        {
            if (paragraph.properties != null)
            {
                foreach (Dorvorio.SubtitleEdit.Logic.PositionAndStyle localProperty in paragraph.properties)
                {
                    if (localProperty.Text != null)
                    {
                        if (paragraph.OffsetStartTC != null && paragraph.OffsetEndTC != null)
                        {
                            m_file.WriteLine("[" + ReplaceCommasWithPoints(paragraph.OffsetStartTC) + "-"
                                                    + ReplaceCommasWithPoints(paragraph.OffsetEndTC.ToString()) + "]");
                        }
                        else if (paragraph.OffsetStartTime != null && paragraph.OffsetEndTime != null)
                        {
                            m_file.WriteLine("[" + ReplaceCommasWithPoints(paragraph.OffsetStartTime.ToString()) + "-"
                                                    + ReplaceCommasWithPoints(paragraph.OffsetEndTime.ToString()) + "]");
                        }
                        else
                        {
                            m_file.WriteLine("[" + ReplaceCommasWithPoints(paragraph.StartTime.ToString()) + "-"
                                                    + ReplaceCommasWithPoints(paragraph.EndTime.ToString()) + "]");
                        }

                        if (localProperty.Text != null)
                        {
                            localProperty.Text = StripTagsCharArray(localProperty.Text.Replace("<u>", "<ul>").Replace("</u>", "</ul>"));
                            m_file.WriteLine("Text=" + RemoveCarriageReturnOnLastPosition(localProperty.Text).Replace("\r\n", "\\N"));
                        }
                        m_file.WriteLine();
                    }
                }
            }
            else
            {
                m_file.WriteLine("[" + ReplaceCommasWithPoints(paragraph.StartTime.ToString()) + "-"
                                        + ReplaceCommasWithPoints(paragraph.EndTime.ToString()) + "]");
                paragraph.Text = StripTagsCharArray(paragraph.Text);
                m_file.WriteLine("Text=" + RemoveCarriageReturnOnLastPosition(paragraph.Text).Replace("\r\n", "\\N"));
                m_file.WriteLine();
            }
        }

        /// <summary>
        /// Writes the properties of one AST track. Track 0 overwrites the file and higher tracks
        /// append, so tracks must be written in order starting at 0. A null subtitle opens the file
        /// without appending and closes it, leaving it empty. The finally block closes the file
        /// even when writing throws.
        /// </summary>
        public void ConvertToMFS(ASTSubtitle subtitle, int iTrackNumber, bool bIgnorePositioning)
        {
            try
            {
                if (subtitle == null)
                {
                    if (OpenFile())
                    {
                        CloseFile();
                    }
                    return;
                }

                else if (OpenFile(iTrackNumber > 0))
                {

                    int iCurrentProperty = 0;
                    ASTSubtitleProperty previousProperty = null;
                    foreach (ASTSubtitleProperty property in subtitle.properties)
                    {
                        // Properties with blank text are skipped but still advance
                        // iCurrentProperty, so the index keeps matching the list position used to
                        // look up the next property.
                        if (property.Text != null && property.Text.Trim() != "")
                        {
                            // take the start time from the previous time if it does not exist
                            if (property.BeginTime == null && previousProperty != null)
                            {
                                // Borrowed from the last property that was written, which is not
                                // necessarily the one just before in the list.
                                property.BeginTime = previousProperty.BeginTime;
                            }

                            bool bToBeProcessed = true;
                            // take the end time from the end time of the next title, if it not exists
                            if (property.EndTime == null || property.EndTime == "-1")
                            {
                                // A missing or "-1" end time takes the next property's begin time,
                                // even when that property has blank text. For example, a caption
                                // beginning at 00:00:01.000 followed by one beginning at
                                // 00:00:04.000 ends at 00:00:04.000. The last property, or one
                                // whose successor has no begin time, is not written.
                                if (iCurrentProperty < (subtitle.properties.Count - 1))
                                {
                                    property.EndTime = subtitle.properties[iCurrentProperty + 1].BeginTime;
                                    if (property.EndTime == null)
                                        bToBeProcessed = false;
                                }
                                else
                                {
                                    bToBeProcessed = false;
                                }
                            }

                            if (bToBeProcessed)
                            {
                                WriteCaption(property, bIgnorePositioning);
                                previousProperty = property;
                            }
                        }
                        iCurrentProperty++;
                    }
                }
            }
            finally
            {
                CloseFile();
            }
        }

        /// <summary>
        /// Writes a plain Subtitle as a single track, with the same rule as the AST overload: track
        /// 0 overwrites the file and higher tracks append. A null subtitle leaves an empty file.
        /// </summary>
        public void ConvertToMFS(Subtitle subtitle, int iTrackNumber, bool bIgnorePositioning)
        {
            if (subtitle == null)
            {
                if (OpenFile())
                {
                    CloseFile();
                }
                return;
            }

            else if (OpenFile(iTrackNumber > 0))
            {
                // must be ordered by stime
                List<Paragraph> lstParagraphs = subtitle.Paragraphs.OrderBy(o => o.OffsetStartTC == null).ThenBy(o => o.OffsetEndTC == null).ThenBy(o => o.OffsetStartTC).ThenBy(o => o.OffsetEndTC).ToList();
                // Paragraphs with an OffsetStartTC come first (false sorts before true), then
                // those with an OffsetEndTC, then they are ordered by the timecode strings
                // themselves. That order is chronological when the strings share one zero-padded
                // format. Paragraphs without offset timecodes keep their input order, because
                // OrderBy is stable.
                foreach (Paragraph paragraph in lstParagraphs)
                {
                    WriteCaption(paragraph, bIgnorePositioning);
                }

                CloseFile();
            }
        }
    }
}
