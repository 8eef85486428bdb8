/*
 * Reads a SON subtitle listing line by line and turns each numbered entry into a graphics
 * Paragraph whose image is a PNG made from the TIFF the entry names. Decode prepares the Subtitle,
 * falls back to a 29.97 drop-frame SON rate when none is given, creates a randomly named temp
 * folder and hands each line to ProcessLine. ProcessLine handles three kinds of line: base_time
 * sets a frame offset, BG sets the colour key, and numbered entries become paragraphs. The offset
 * and the previous end frame carry from one line to the next, so line order matters. Cancel sets a
 * flag that Decode checks before each line.
 */
namespace SubtitleConverter.Converters.son
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.IO;
    using Dorvorio.SubtitleEdit.Logic;
    using IXVELIO.Util;

    public class son
    {
        private List<SubtitleProperties> properties = new List<SubtitleProperties>();

        private bool m_bCancel;
        /// <summary>
        /// Frame number taken from the latest base_time line and subtracted from every later
        /// entry's start and end; it stays 0 until such a line is read.
        /// </summary>
        private long m_iBaseFrame;
        private Subtitle m_subtitle = new Subtitle();
        /// <summary>
        /// Rate and drop-frame flag used to read the SON timecodes, as distinct from the target
        /// video rate passed to Decode.
        /// </summary>
        private SONFrameRateData m_SONFrameRate;

        /// <summary>
        /// End frame of the previous entry; it starts at -1, so the first entry is compared against
        /// -1.
        /// </summary>
        private long m_prevEndFrame = -1;

        public void Cancel()
        {
            m_bCancel = true;
        }

        public Subtitle Decode(
            string sFilename,
            string sTempLocation,
            double dblVideoFrameRate,
            bool bVideoIsDropFrame,
            SONFrameRateData SONFrameRate
        )
        {
            // ProcessLine writes colorKey and SubtitleType onto this shared object, so it must be
            // replaced before any line is processed.
            m_subtitle = new Subtitle();
            m_SONFrameRate = SONFrameRate;

            // With no rate given, SON timecodes are read as 29.97 drop frame.
            if (m_SONFrameRate == null)
            {
                m_SONFrameRate = new SONFrameRateData();
                m_SONFrameRate.SONFrameRate = 29.97002997002997;
                m_SONFrameRate.dropFrame = true;
            }

            m_bCancel = false;

            m_subtitle.UseSafeArea = false;
            m_subtitle.FontFamily = "Arial Unicode MS";
            m_subtitle.FileName2 = sFilename;
            m_subtitle.FriendlyName2 = "SON";
            m_subtitle.UseTimeCode = true;

            m_subtitle.SetFormat(new Dorvorio.SubtitleEdit.Logic.SubtitleFormats.UnknownSubtitle1());

            TextReader tr;

            string sTempName = Path.GetRandomFileName();
            // Only the directory part of sTempLocation is used, so it is treated as a file path.
            // PNGs are written here and their paths are stored in the paragraphs, so the folder
            // has to outlive the returned Subtitle.
            string sTempPath = Path.Combine(Path.GetDirectoryName(sTempLocation), sTempName);

            try
            {
                Directory.CreateDirectory(sTempPath);
            }
            catch (Exception e)
            {
                // If the folder cannot be created, the result carries this error and has no
                // paragraphs.
                m_subtitle.Errors.Add("Couldn't create directory - " + e.Message);
                return m_subtitle;
            }

            try
            {
                using (tr = new StreamReader(sFilename))
                {
                    string sLine;

                    while ((sLine = tr.ReadLine()) != null)
                    {
                        // Cancellation is seen only between lines. On cancel the temp folder and
                        // any PNGs in it are deleted and null is returned, while errors return the
                        // partial Subtitle instead.
                        if (m_bCancel)
                        {
                            Directory.Delete(sTempPath, true);

                            return null;
                        }

                        if (sLine != null)
                        {
                            // The SON file path goes in as the image base; only its directory is
                            // used to find the TIFFs.
                            Paragraph p = ProcessLine(sLine, sFilename, sTempPath, dblVideoFrameRate, bVideoIsDropFrame);

                            if (p != null)
                            {
                                m_subtitle.Paragraphs.Add(p);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception from a line, such as a bad BG value or an unreadable image, stops
                // the reading; paragraphs already added stay in the result.
                m_subtitle.Errors.Add("Exception generated when processing SON file - " + e.Message);
                return m_subtitle;
            }

            return m_subtitle;
        }

        /// <summary>
        /// Keeps only the text after the last ':' as the image name, so "X:Y:sub001.tif" gives
        /// "sub001.tif". It returns null when the name, resolved against the SON file's folder (or
        /// the current folder if there is none), lands outside that folder; "..\a.tif" is one
        /// example.
        /// </summary>
        private string FormFilename(string sText, string sFilename)
        {
            if ((sText != null) && (sFilename != null))
            {
                string[] filenameParts = sText.Split(':');
                string sName = filenameParts[filenameParts.Length - 1];
                string sDirectory = Path.GetDirectoryName(sFilename);

                string sBaseDir = Path.GetFullPath(string.IsNullOrEmpty(sDirectory) ? "." : sDirectory);
                // The trailing separator stops a folder such as "subs" from prefix-matching a
                // sibling such as "subs2".
                if (!sBaseDir.EndsWith(Path.DirectorySeparatorChar.ToString()))
                    sBaseDir += Path.DirectorySeparatorChar;

                string sFullPath = Path.GetFullPath(Path.Combine(sBaseDir, sName));
                if (!sFullPath.StartsWith(sBaseDir, StringComparison.OrdinalIgnoreCase))
                    return null;

                // The returned path joins the unresolved directory with the name, not the full
                // path checked above.
                return Path.Combine(sDirectory, sName);
            }
            else
                return null;
        }

        /// <summary>
        /// Loads the image, draws it into a new bitmap of the same size and saves that as a PNG in
        /// the temp folder, then returns the PNG's full path.
        /// </summary>
        private string TiffToPNG(string sTiffFilename, string sPathToTiffFile, string sTempLocation)
        {
            using (Image imOriginal = Image.FromFile(sPathToTiffFile))
            //Clone the image to a bitmap that stays valid while in use - otherwise exceptions throws when
            //trying to access properties
            using (Bitmap imIntermediate = new Bitmap(imOriginal, imOriginal.Width, imOriginal.Height))
            using (Bitmap imCloned = new Bitmap(imOriginal.Width, imOriginal.Height))
            {
            using (Graphics gfx = Graphics.FromImage(imCloned))
                gfx.DrawImage(imOriginal, 0, 0, imOriginal.Width, imOriginal.Height);

            // "sub001.tif" becomes "sub001.png", so two entries that name the same image write to
            // the same PNG.
            string sPNGFilename = Path.GetFileNameWithoutExtension(sTiffFilename) + ".png";
            string sPNGPath = Path.Combine(sTempLocation, sPNGFilename);

            imCloned.Save(sPNGPath, System.Drawing.Imaging.ImageFormat.Png);

            return sPNGPath;
            }
        }

        private Paragraph ProcessLine(string sLine, string sTiffFilename, string sTempLocation, double dblVideoFrameRate,
                                      bool bVideoIsDropFrame)
        {
            if (string.IsNullOrEmpty(sLine))
                return null;

            // The split is on single spaces, so runs of spaces leave empty tokens, which the loops
            // below skip. Lines with only one token are ignored.
            string[] sParts = sLine.Trim().Split(' ');

            if (sParts != null && sParts.Length > 1)
            {
                // The keyword is matched without regard to case and is followed by a single
                // timecode.
                if (sParts[0].ToLower() == "base_time")
                {
                    int i = 1;

                    while (i < sParts.Length && sParts[i] == "")
                        i++;

                    if (i < sParts.Length)
                    {
                        m_iBaseFrame = VideoMaths.ConvertTimeCodeToFrame(sParts[i], m_SONFrameRate.SONFrameRate, m_SONFrameRate.dropFrame);
                    }
                }
                else if (sParts[0].ToUpper() == "BG")
                {
                    int i = 1;

                    while (i < sParts.Length && sParts[i] == "")
                        i++;

                    // Three values must follow the keyword; with fewer, the line is ignored.
                    if (i < sParts.Length && i + 1 < sParts.Length && i+2 < sParts.Length)
                    {
                        string r = null;
                        string g = null;
                        string b = null;

                        if (sParts[i].StartsWith("("))
                        {
                            r = sParts[i].Substring(1);
                        }
                        g = sParts[i + 1];
                        b = sParts[i + 2].TrimEnd(')');

                        // The red value is read only when the first token starts with "(";
                        // otherwise it stays null. A closing ")" on the blue token is dropped; a
                        // value that still cannot be converted makes Convert throw, and the
                        // exception aborts the whole file through the outer catch.
                        m_subtitle.colorKey = Color.FromArgb(Convert.ToInt16(r), Convert.ToInt16(g), Convert.ToInt16(b));
                    }
                }
                else
                {
                    // A line counts as an entry only when its first token parses as an integer;
                    // the number itself is not used after that. The expected order is number,
                    // start, end, image.
                    int subNum = 0;
                    string sStartTime = null;
                    string sEndTime = null;
                    string sImage = null;

                    if (Int32.TryParse(sParts[0], out subNum))
                    {
                        int i = 1;


                        while (i < sParts.Length && sParts[i] == "")
                            i++;

                        if (i < sParts.Length)
                            sStartTime = sParts[i++];

                        while (i < sParts.Length && sParts[i] == "")
                            i++;

                        if (i < sParts.Length)
                            sEndTime = sParts[i++];

                        while (i < sParts.Length && sParts[i] == "")
                            i++;

                        if (i < sParts.Length)
                            sImage = sParts[i];

                        // If any of the three fields is missing, the line yields no paragraph.
                        if (sStartTime != null && sEndTime != null && sImage != null)
                        {
                            Paragraph pRetval = new Paragraph();
                            pRetval.properties = new System.Collections.Generic.List<PositionAndStyle>();

                            pRetval.timeUsage = Paragraph.TimeUsage.FPS;
                            sStartTime = VideoMaths.ConvertTimecodeFormatToDropFrame(sStartTime);
                            sEndTime = VideoMaths.ConvertTimecodeFormatToDropFrame(sEndTime);

                            // Start times are made relative to base_time. If the base converts to
                            // frame 1000 and the start to frame 1300, iStartFrame is 300.
                            long iStartFrame = VideoMaths.ConvertTimeCodeToFrame(sStartTime, m_SONFrameRate.SONFrameRate,
                                                                                 m_SONFrameRate.dropFrame) - m_iBaseFrame;

                            // A title starting on the previous title's end frame is moved one frame later.
                            if (iStartFrame == m_prevEndFrame)
                                iStartFrame++;

                            long iEndFrame = VideoMaths.ConvertTimeCodeToFrame(sEndTime, m_SONFrameRate.SONFrameRate,
                                                                               m_SONFrameRate.dropFrame) - m_iBaseFrame;

                            // Saved for the next entry. If this entry ends on frame 500 and the
                            // next one starts on frame 500, the next start becomes 501.
                            m_prevEndFrame = iEndFrame;

                            // Frames are turned back into timecodes at the SON rate but with the
                            // video's drop-frame flag, and ConvertTimecodeFrame then maps them to
                            // the video rate.
                            string frameSTC = VideoMaths.ConvertFrameToTimecode(iStartFrame, m_SONFrameRate.SONFrameRate,
                                                                          bVideoIsDropFrame);
                            string frameETC = VideoMaths.ConvertFrameToTimecode(iEndFrame, m_SONFrameRate.SONFrameRate, bVideoIsDropFrame);

                            pRetval.StartTC = VideoMaths.ConvertTimecodeFrame(frameSTC,
                                m_SONFrameRate.SONFrameRate, dblVideoFrameRate, bVideoIsDropFrame);
                            pRetval.EndTC = VideoMaths.ConvertTimecodeFrame(frameETC,
                                m_SONFrameRate.SONFrameRate, dblVideoFrameRate, bVideoIsDropFrame);

                            // If either timecode cannot be converted, the entry is dropped.
                            if (pRetval.StartTC == null || pRetval.EndTC == null)
                                return null;

                            PositionAndStyle pas = new PositionAndStyle();

                            string sTiffPath = FormFilename(sImage, sTiffFilename);

                            // An image name that resolves outside the SON file's folder drops the
                            // entry.
                            if (sTiffPath == null)
                                return null;

                            string sPNGFilename = TiffToPNG(sImage, sTiffPath, sTempLocation);

                            pas.X = 0;
                            pas.Y = 0;
                            pas.Justify = 1;
                            pas.VerticalAlign = 1;
                            // Text holds the PNG path here, not caption text.
                            pas.Text = sPNGFilename;
                            pas.SubtitleType = (int)Subtitle.SUBTITLE_TYPE.Graphics;
                            // A single graphics entry marks the whole subtitle as graphics.
                            m_subtitle.SubtitleType = (int)Subtitle.SUBTITLE_TYPE.Graphics;

                            pRetval.properties.Add(pas);

                            return pRetval;
                        }
                    }
                }
            }

            // Blank, unknown or malformed lines end up here, and Decode skips the null result.
            return null;
        }
    }
}
