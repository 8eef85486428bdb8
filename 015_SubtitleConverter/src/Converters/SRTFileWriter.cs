/*
 * Writes a Subtitle's paragraphs to a UTF-8 file in SRT layout: a counter line, a "start --> end"
 * line, then the paragraph's property texts, with a blank line between cues. WriteToSRT drives the
 * whole write. It opens the file through OpenFile, which stores the StreamWriter in a shared
 * field, and its finally block ends with CloseFile, so the writer is released whether the write
 * succeeds or throws.
 */
using System;
using System.Text;

using System.IO;

using Dorvorio.SubtitleEdit.Logic;

namespace SubtitleConverter.Converters
{
    /// <summary>
    /// This class outputs a Subtitle as a .srt
    /// </summary>
    public class SRTFileWriter
    {
        private string m_sFileName;
        private StreamWriter m_file;

        /// <summary>
        /// Private, so a writer is only built with a target file name.
        /// </summary>
        private SRTFileWriter()
        {

        }

        public SRTFileWriter( string sFileName )
        {
            m_sFileName = sFileName;
        }

        /// <summary>
        /// Can be called more than once: after the first close the field is null and later calls do
        /// nothing.
        /// </summary>
        public void CloseFile()
        {
            if (m_file != null)
            {
                m_file.Close();
                m_file = null;
            }
        }

        /// <summary>
        /// Any failure to create the writer turns into false. With bAppend false an existing file
        /// is truncated.
        /// </summary>
        public bool OpenFile( bool bAppend = false)
        {
            bool bRetValue = true;
            try
            {
                m_file = new StreamWriter(m_sFileName, bAppend, Encoding.UTF8);
            }
            catch (Exception)
            {
                bRetValue = false;
            }
            
            return bRetValue;
        }

        /// <summary>
        /// Writes an entire subtitle to a .srt
        /// </summary>
        /// <param name="subtitle"> An entire subtitle </param>
        /// <returns> (bool) Success </returns>
        public bool WriteToSRT(Subtitle subtitle)
        {
            bool bRetValue = false;

            try
            {
                // A null subtitle still opens and closes the file, leaving it empty, while the
                // result stays false.
                if (subtitle == null)
                {
                    if( OpenFile(false) )
                        CloseFile();
                }
                else if (subtitle.Paragraphs != null)
                {
                    if (OpenFile(false))
                    {
                        int iSubtitleCounter = 1;
                        Paragraph pPrevParagraph = null;
                        foreach (Paragraph paragraphCurrent in subtitle.Paragraphs)
                        {
                            // Consecutive paragraphs with identical start and end times share one
                            // cue header, so their texts go under the same number. Example: A at
                            // 1000–2000 ms then B at 1000–2000 ms gives one "1" header with both
                            // texts.
                            if (pPrevParagraph == null || pPrevParagraph.StartTime.TotalMilliseconds != paragraphCurrent.StartTime.TotalMilliseconds
                                || pPrevParagraph.EndTime.TotalMilliseconds != paragraphCurrent.EndTime.TotalMilliseconds )
                            {
                                if (pPrevParagraph != null)
                                {
                                    // The blank separator is written only before a new header,
                                    // never before the first cue.
                                    m_file.WriteLine();
                                }

                                m_file.WriteLine(iSubtitleCounter.ToString());
                                m_file.Write(paragraphCurrent.StartTime.ToString());
                                m_file.Write(" --> ");
                                m_file.WriteLine(paragraphCurrent.EndTime.ToString());
                            }

                            foreach (var property in paragraphCurrent.properties)
                            {
                                m_file.WriteLine(property.Text);
                            }
                            
                            // The counter grows for every paragraph, merged ones included, so in
                            // the example above the next distinct cue is numbered 3.
                            ++iSubtitleCounter;
                            pPrevParagraph = paragraphCurrent;
                        }
                        // Reached only when every paragraph was written. Exceptions are swallowed
                        // and leave false.
                        bRetValue = true;
                    }
                }
            }
            catch (Exception)
            {
                
            }
            finally
            {
                CloseFile();
            }

            return bRetValue;
        }
    }
}
