/*
 * Turns an HLS playlist of WebVTT segments into one Subtitle. Decode pairs each #EXTINF duration
 * with the segment file named on the next non-comment line. It then calls ProcessFileSequence for
 * each segment in order, appending its cues to a single temporary WebVTT file. Each cue's times
 * are shifted by the segment's X-TIMESTAMP-MAP value minus the first segment's value;
 * GetTimestampOffset and ConvertTimes do that per-line work. The temporary file is then loaded
 * through the Main form's non-UI loader with the frame rate options, and RemoveRepeats merges the
 * duplicate cues left at segment joins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Globalization;

using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.SubtitleFormats;

using Dorvorio.SubtitleEdit.Forms;

namespace SubtitleConverter.Converters
{
    public class m3u8
    {
        const string WEBVTT_HEADER = "WEBVTT";
        const string TIMESTAMP_MAP_HEADER = "X-TIMESTAMP-MAP";
        const string EXTINF_HEADER = "#EXTINF";

        List<SubtitleProperties> properties = new List<SubtitleProperties>();

        Subtitle m_subtitle = new Subtitle();

        /// <summary>
        /// One playlist entry: the segment path, resolved against the playlist's folder, and its
        /// #EXTINF duration in milliseconds.
        /// </summary>
        class FileSequence
        {
            public string filename
            {
                set;
                get;
            }

            public double offsetInMS
            {
                set;
                get;
            }
        }

        /// <summary>
        /// Returns null when the temp folder can't be created, the playlist is empty or has a
        /// malformed #EXTINF, or any segment fails. Opening the playlist itself is not wrapped in a
        /// try, so that error propagates.
        /// </summary>
        public Subtitle Decode(string sM3U8Filename, string sTempLocation, string sLanguage, double dblVideoFrameRate, bool bVideoIsDropFrame, long StartOffsetFrame)
        {
            // Create a new subtitle
            m_subtitle.FileName2 = sM3U8Filename;
            m_subtitle.FriendlyName2 = "HLS WebVTT";
            m_subtitle.UseTimeCode = false;
            m_subtitle.Language = sLanguage;
            m_subtitle.SetFormat(new UnknownSubtitle1());
            List<FileSequence> fileSequences = new List<FileSequence>();

            string path = Path.GetDirectoryName(sM3U8Filename);

            try
            {
                // Only the folder of sTempLocation is created here; the file is created and
                // overwritten when the cues are written below.
                Directory.CreateDirectory(Path.GetDirectoryName(sTempLocation));
            }
            catch( Exception )
            {
                return null;
            }

            using (TextReader tr = new StreamReader(sM3U8Filename, Encoding.UTF8))
            {
                // Try and throw away the first few lines that might be :empty"
                string sLine = tr.ReadLine();
                // After leading blank lines are skipped, the first non-empty line is taken as the
                // playlist header and never parsed, because the while loop below starts with a
                // fresh ReadLine.
                if (sLine != null)
                {
                    if (sLine == "")
                    {
                        while (sLine != null && sLine == "")
                        {
                            sLine = tr.ReadLine();
                        }
                    }
                }

                if (sLine == null)
                {
                    return null;
                }

                // True between an #EXTINF line and its file name line. While it is set, another
                // #EXTINF is ignored; lines starting with '#' are skipped at any time.
                bool bHeaderParse = false;
                double dblFileDuration = 0;
                while ((sLine = tr.ReadLine()) != null)
                {
                    sLine = sLine.Trim();
                    if (sLine.StartsWith(EXTINF_HEADER) && !bHeaderParse)
                    {
                        string[] Tokens = sLine.Split(',');
                        if(Tokens.Length == 0) 
                        {                          
                            // Invalid Header
                            return null;
                        }
                        // Example: "#EXTINF:6.006," gives Tokens[0] "#EXTINF:6.006", whose second
                        // ':' part "6.006" becomes 6006 ms below.
                        string[] FileDurationTokens = Tokens[0].Split(':');
                        if (FileDurationTokens.Length < 2)
                        {
                            // Invalid Header
                            return null;
                        }

                        // TryParse uses the invariant culture, so "6.0" parses the same on
                        // every machine.
                        if (!Double.TryParse(FileDurationTokens[1], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dblFileDuration))
                        {
                            // Cannot get filesequence offset from the m3u8 file
                            return null;
                        }

                        dblFileDuration *= 1000; // Convert to millseconds
                        bHeaderParse = true;
                    }
                    else if (sLine != "" && sLine[0] != '#' && bHeaderParse)
                    {
                        // Filename
                        string sFilename = System.IO.Path.Combine(path, sLine);

                        // A relative name is joined to the playlist's folder; Path.Combine returns
                        // an absolute name unchanged.
                        fileSequences.Add( new FileSequence(){ filename = sFilename, offsetInMS = dblFileDuration} );
                        bHeaderParse = false;                        
                    }

                }
            }

            // m3u8 hack. The first sequence is duplicated as an intro. We need to remove the intro and leave the first sequence.
            if (fileSequences.Count > 0 )
            {
                // The copies are dropped only when every entry names the same file as the first,
                // leaving one entry. Example: [a,a,a] becomes [a], while [a,a,b] is unchanged.
                int iFileSequenceOccourenceCount = fileSequences.Count( item => item.filename == fileSequences[0].filename );
                if (iFileSequenceOccourenceCount == fileSequences.Count )
                {
                    fileSequences.RemoveRange(1, iFileSequenceOccourenceCount - 1 );
                }
            }


            // Only one WEBVTT header goes into the combined file; ProcessFileSequence drops each
            // segment's own header.
            using (StreamWriter writer = new StreamWriter(sTempLocation, false, Encoding.UTF8))
            {
                writer.WriteLine(WEBVTT_HEADER);

                double dblTimestampOffset = 0;
                double dblFirstOffset = 0;
                // Segment index; index 0 sets the reference timestamp that later segments are
                // measured against.
                int i = 0;
                foreach (var fileSequence in fileSequences)
                {
                    // dblFirstOffset is passed by ref so the first segment's X-TIMESTAMP-MAP value
                    // persists across calls.
                    bool bOK = ProcessFileSequence(ref dblFirstOffset, fileSequence.filename, writer, i, dblTimestampOffset);
                    // Segment i receives the summed durations of segments 0 to i-1 as dblOffset,
                    // since the total grows only after the call.
                    dblTimestampOffset += fileSequence.offsetInMS;
                    if (!bOK)
                    {
                        return null;
                    }
                    ++i;
                } 
                // Terminates the last cue with a blank line.
                writer.WriteLine();
            }

            // By using SubtitleEdit's loading system we can provide framerate conversion options. 
            Main sc = new Dorvorio.SubtitleEdit.Forms.Main(0, 0);
            // The loader receives the frame rate, drop-frame flag and start offset frame. The
            // StartFrame and EndFrame values of the returned paragraphs are what RemoveRepeats
            // compares.
            Subtitle decodedSubtitle = sc.OpenSubtitleNonUIHelper(sTempLocation, null, dblVideoFrameRate, bVideoIsDropFrame, StartOffsetFrame );

            try
            {
                // Errors while closing the form are ignored, since the loaded subtitle is already
                // held.
                sc.Close();
                sc.Dispose();
            }
            catch (Exception)
            {
            }

            // m3u8 hack. We end up with some repeated lines.
            RemoveRepeats(decodedSubtitle);

            // m3u8 hack. We don't want the subs to go so small that the user adjusts the zoom value.
            decodedSubtitle.FontSize = 100;
            return decodedSubtitle;
        }

        /// <summary>
        /// This method does two things. First it removes any duplicate subtitle line that have the exact same start and end timecodes.
        /// Then it removes subtitle lines where the start is the same as the previous lines end and where the text is the same.
        /// </summary>
        private void RemoveRepeats(Subtitle subtitle)
        {
            // Sorting by start frame, then end frame, puts duplicates and abutting cues next to
            // each other. Both passes rely on this because they compare only neighbours.
            subtitle.Paragraphs = subtitle.Paragraphs.OrderBy(o => o.StartFrame).ThenBy(o => o.EndFrame).ToList();

            // Remove duplicate lines with the same start and end frame number. Occurs when framerate converting.
            int i = 1;
            // A removal does not advance i, so a run of three or more identical entries collapses
            // to one. Only paragraphs with exactly one property and equal text qualify.
            while (i < subtitle.Paragraphs.Count)
            {
                Paragraph pPrevSubtitle = subtitle.Paragraphs[i - 1];
                Paragraph pCurrentSubtitle = subtitle.Paragraphs[i];

                if (pCurrentSubtitle.StartFrame == pPrevSubtitle.StartFrame
                    && pCurrentSubtitle.EndFrame == pPrevSubtitle.EndFrame
                    && pCurrentSubtitle.properties.Count == 1
                    && pPrevSubtitle.properties.Count == 1
                    && pCurrentSubtitle.properties[0].Text == pPrevSubtitle.properties[0].Text)
                {
                    subtitle.Paragraphs.RemoveAt(i);
                }
                else
                {
                    ++i;
                }
            }

            // Check for lines that are same as previous lines start and where the text is the same and remove them. 
            i = 1;
            while( i < subtitle.Paragraphs.Count )
            {
                Paragraph pCurrentSubtitle = subtitle.Paragraphs[i];
                Paragraph pPrevSubtitle = subtitle.Paragraphs[i - 1];

                // Example: previous cue 100–150 "Hi", current cue 151–200 "Hi". The previous cue
                // becomes 100–200 and the current one is removed. i stays put, so a further
                // continuation can also be absorbed.
                if (pCurrentSubtitle.StartFrame == pPrevSubtitle.EndFrame
                   || pCurrentSubtitle.StartFrame == pPrevSubtitle.EndFrame + 1 )
                {
                    if (pCurrentSubtitle.properties.Count == 1 && pPrevSubtitle.properties.Count == 1 && pCurrentSubtitle.properties[0].Text == pPrevSubtitle.properties[0].Text)
                    {
                        pPrevSubtitle.EndFrame = pCurrentSubtitle.EndFrame;
                        pPrevSubtitle.EndTime = pCurrentSubtitle.EndTime;
                        subtitle.Paragraphs.RemoveAt(i);
                        continue;
                    }
                    
                }

                ++i;
            }
        }

        /// <summary>
        /// Returns false on a read error, a missing or wrong header, a missing or invalid timestamp
        /// line, or a bad cue timing line. Lines already written for this segment stay in writer.
        /// </summary>
        private bool ProcessFileSequence(ref double dblFirstOffset, string sFilename, StreamWriter writer, int iFileSequence, double dblOffset)
        {
            try
            {
                using (TextReader tr = new StreamReader(sFilename, Encoding.UTF8))
                {
                    string sLine = tr.ReadLine();

                    // Try and throw away the first few lines that might be :empty"
                    if (sLine != null)
                    {
                        if (sLine == "")
                        {
                            while (sLine != null && sLine == "")
                            {
                                sLine = tr.ReadLine();
                            }
                        }
                    }

                    if (sLine == null)
                    {
                        return false;
                    }

                    sLine = sLine.Trim();

                    // After trimming, the first non-empty line must equal WEBVTT exactly; a header
                    // followed by extra text is rejected.
                    if (sLine != WEBVTT_HEADER)
                    {
                        return false; // Not a webvtt file
                    }

                    // The X-TIMESTAMP-MAP line must come directly after the header; a blank line
                    // in between fails here.
                    sLine = tr.ReadLine();
                    if (sLine == null) 
                    {                          
                        return false; // Not a valid timestap header
                    }

                    double? TimestampOffset = GetTimestampOffset(sLine, iFileSequence);

                    if (!TimestampOffset.HasValue)
                    {
                        return false;
                    }

                    // Segment 0 defines the reference, so its own offset becomes 0. Example: if
                    // the first map is 900000 (10000 ms) and a later one is 1800000 (20000 ms),
                    // the later cues shift by 10000 ms.
                    if( iFileSequence == 0)
                    {
                        dblFirstOffset = (double)TimestampOffset;
                    }

                    TimestampOffset = TimestampOffset - dblFirstOffset; 

                    try
                    {
                        // Set by a blank line, cleared by a timing line. It suppresses lines
                        // between a blank and the next timing line, such as cue identifiers. Blank
                        // lines themselves are never copied; the WriteLine before each timing line
                        // supplies the separator.
                        bool bSkipLine = false;
                        while ((sLine = tr.ReadLine()) != null)
                        {
                            sLine = sLine.Trim();

                            if (sLine == null || sLine == "")
                            {
                                bSkipLine = true;
                                continue;
                            }

                            if (sLine.Contains("-->"))
                            {
                                bSkipLine = false;
                                writer.WriteLine();
                                // The (int) cast drops any fractional millisecond of the offset,
                                // so 10000.5 becomes 10000.
                                sLine = ConvertTimes(sLine, (int)TimestampOffset, dblOffset);
                                if (sLine == null)
                                {
                                    return false;
                                }
                            }
                            else if (sLine.Trim() == WEBVTT_HEADER)
                            {
                                // A repeated WEBVTT header inside a segment starts skipping until
                                // the next timing line.
                                bSkipLine = true;
                            }
                            else
                            {
                                // A later X-TIMESTAMP-MAP line replaces the offset used for the
                                // cues that follow. In segment 0 it also resets the reference,
                                // making that offset 0.
                                double? ItemTimestampOffset = GetTimestampOffset(sLine, iFileSequence);

                                if (ItemTimestampOffset.HasValue)
                                {
                                    if (iFileSequence == 0)
                                    {
                                        dblFirstOffset = (double)ItemTimestampOffset;
                                    }

                                    ItemTimestampOffset = ItemTimestampOffset - dblFirstOffset;
                                    TimestampOffset = ItemTimestampOffset;
                                }
                            }

                            // Cue text lines after a timing line are copied trimmed.
                            if (!bSkipLine)
                            {
                                writer.WriteLine(sLine);
                            }
                        }
                    }
                    catch (Exception)
                    {
                        return false;
                    }

                }
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the MPEGTS value on a 90 kHz clock. For example,
        /// "X-TIMESTAMP-MAP=MPEGTS:900000,LOCAL:..." gives 10000 ms. The value is taken from the
        /// text after the first ':' in the comma-separated part that holds MPEGTS.
        /// </summary>
        private double? GetTimestampOffset(string sLine, int iFileSequence)
        {
            // Tokens[0] must hold X-TIMESTAMP-MAP, but MPEGTS is searched in every comma part, so
            // "…=LOCAL:…,MPEGTS:…" also works. Without an MPEGTS part, Tokens[0] is used:
            // "X-TIMESTAMP-MAP=LOCAL:00:00:00.000" yields "00", which gives 0 ms.
            string[] Tokens = sLine.Split(',');
            if (Tokens.Length == 0 || !(Tokens[0].Contains(TIMESTAMP_MAP_HEADER)))
            {
                return null;
            }

            // Cue in timestamps
            string sMpegTsToken = Tokens.FirstOrDefault(t => t.Contains("MPEGTS")) ?? Tokens[0];
            string[] sTimestampMapTokens = sMpegTsToken.Split(':');
            if (sTimestampMapTokens.Length < 2)
            {
                // Incorrect Length
                return null;
            }
            long timestampMappingOffset;
            // Any non-integer text after the ':' gives null, which fails the segment.
            if (!Int64.TryParse(sTimestampMapTokens[1], out timestampMappingOffset))
            {
                return null;
            }
            double offsetInMilliseconds = (((double)timestampMappingOffset) / 90000.0) * 1000.0;
            return offsetInMilliseconds; 
        }

        /// <summary>
        /// Splits a cue timing line, parses both times, adds dblTimeStampOffset to each through
        /// TimeCode.AddTime, and rebuilds the line as HH:MM:SS.mmm, even when the input had no
        /// hours. dblOffset is not read here.
        /// </summary>
        private string ConvertTimes(string sLine, double dblTimeStampOffset, double dblOffset)
        {
            // Exactly two non-empty parts around "-->" are required; otherwise null fails the
            // whole segment.
            string[] Tokens = sLine.Split(new string[]{ "-->" }, StringSplitOptions.RemoveEmptyEntries);

            if( Tokens.Length != 2 )
            {
                return null;
            }

            Tokens[0] = Tokens[0].Trim();
            Tokens[1] = Tokens[1].Trim();

            // Check for attributes after end timecode and split it out.
            int iAttributesIndex = Tokens[1].IndexOf(' ');

            string sAttributes = "";

            if( iAttributesIndex != -1 )
            {
                sAttributes = Tokens[1].Substring(iAttributesIndex);
                Tokens[1] = Tokens[1].Substring(0, iAttributesIndex);
            }

            // Try parsing the timecodes in standard vtt format HH:MM:SS.XXX. This assumes that Hours, Minutes and Seconds occupy 2 columns and milliseconds 3. 
            string [] Hours = Tokens[0].Trim().Split(new char[]{ ':','.' });

            // Three parts are read as minutes, seconds and ms ("00:01.500" gives 0, 1, 500); four
            // parts add hours first ("01:00:01.500").
            if( Hours.Length != 3 && Hours.Length != 4 )
            {
                return null;
            }

            int iHours = 0;
            int iMinutes = 0;
            int iSeconds = 0;
            int iMilliseconds = 0;

            if( Hours.Length == 4 )
            {
                // Convert.ToInt16 throws on non-numeric parts or values above 32767.
                // ProcessFileSequence catches that and returns false.
                iHours = Convert.ToInt16(Hours[0]);
                iMinutes = Convert.ToInt16(Hours[1]);
                iSeconds = Convert.ToInt16(Hours[2]);
                iMilliseconds = Convert.ToInt16(Hours[3]);
            }
            else
            {
                iMinutes = Convert.ToInt16(Hours[0]);
                iSeconds = Convert.ToInt16(Hours[1]);
                iMilliseconds = Convert.ToInt16(Hours[2]);
            }

            TimeCode tcStart = new TimeCode(iHours, iMinutes, iSeconds, iMilliseconds);

            tcStart.AddTime(dblTimeStampOffset);            

            // Try parsing the timecodes in standard vtt format HH:MM:SS.XXX. This assumes that Hours, Minutes and Seconds occupy 2 columns and milliseconds 3. 
            Hours = Tokens[1].Trim().Split(new char[] { ':', '.' });

            if( Hours.Length != 3 && Hours.Length != 4 )
            {
                return null;
            }

            // Hours is reset and the other fields are overwritten in both branches, so no
            // start-time values carry into the end time.
            iHours = 0;

            if( Hours.Length == 4 )
            {
                iHours = Convert.ToInt16(Hours[0]);
                iMinutes = Convert.ToInt16(Hours[1]);
                iSeconds = Convert.ToInt16(Hours[2]);
                iMilliseconds = Convert.ToInt16(Hours[3]);
            }
            else
            {
                iMinutes = Convert.ToInt16(Hours[0]);
                iSeconds = Convert.ToInt16(Hours[1]);
                iMilliseconds = Convert.ToInt16(Hours[2]);
            }

            TimeCode tcEnd = new TimeCode(iHours, iMinutes, iSeconds, iMilliseconds);
            tcEnd.AddTime(dblTimeStampOffset);
            // Milliseconds are formatted with D3, so values under 100 print as three digits. For
            // example, 5 ms prints as "005".
            return  tcStart.Hours.ToString("D2") + ":" + tcStart.Minutes.ToString("D2") + ":" + tcStart.Seconds.ToString("D2") + "." + tcStart.Milliseconds.ToString("D3") + " --> " +
                    tcEnd.Hours.ToString("D2") + ":" + tcEnd.Minutes.ToString("D2") + ":" + tcEnd.Seconds.ToString("D2") + "." + tcEnd.Milliseconds.ToString("D3") + sAttributes;
        }
    }
}
