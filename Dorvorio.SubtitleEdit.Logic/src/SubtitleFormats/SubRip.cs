using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Dorvorio.SubtitleEdit.Logic.SubtitleFormats
{
    /// <summary>
    /// SubRip (.srt): a number line, a "00:00:01,000 --> 00:00:02,500" line, then text lines up
    /// to a blank line.
    /// </summary>
    public class SubRip : SubtitleFormat
    {
        private static readonly Regex TimeLine = new Regex(@"^\s*(\d+):(\d\d):(\d\d)[,.](\d{1,3})\s*-->\s*(\d+):(\d\d):(\d\d)[,.](\d{1,3})");

        public override string Name
        {
            get { return "SubRip"; }
        }

        public override void LoadSubtitle(Subtitle subtitle, List<string> lines, string fileName)
        {
            LoadCues(subtitle, lines, TimeLine);
        }

        /// <summary>
        /// Cues of a timing line matched by timeLine (four groups each for start and end: hours,
        /// which may be absent, minutes, seconds, fraction) and text lines up to a blank line.
        /// </summary>
        internal static void LoadCues(Subtitle subtitle, List<string> lines, Regex timeLine)
        {
            Paragraph paragraph = null;
            foreach (string line in lines)
            {
                Match match = timeLine.Match(line);
                if (match.Success)
                {
                    paragraph = new Paragraph(ReadTime(match, 1), ReadTime(match, 5), "");
                    subtitle.Paragraphs.Add(paragraph);
                }
                else if (line.Trim().Length == 0)
                {
                    paragraph = null;
                }
                else if (paragraph != null)
                {
                    paragraph.Text = paragraph.Text.Length == 0 ? line.TrimEnd() : paragraph.Text + Environment.NewLine + line.TrimEnd();
                }
            }
        }

        /// <summary>Reads hours (0 when absent), minutes, seconds and milliseconds from four groups starting at first.</summary>
        private static TimeCode ReadTime(Match match, int first)
        {
            int hours = match.Groups[first].Success ? int.Parse(match.Groups[first].Value) : 0;
            string milliseconds = match.Groups[first + 3].Value.PadRight(3, '0');
            return new TimeCode(hours, int.Parse(match.Groups[first + 1].Value), int.Parse(match.Groups[first + 2].Value), int.Parse(milliseconds));
        }
    }
}
