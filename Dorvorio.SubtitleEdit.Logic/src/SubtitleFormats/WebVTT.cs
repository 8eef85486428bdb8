using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Dorvorio.SubtitleEdit.Logic.SubtitleFormats
{
    /// <summary>
    /// WebVTT: a "WEBVTT" first line, then cues of an optional id line, a
    /// "[hh:]mm:ss.mmm --> [hh:]mm:ss.mmm [settings]" line and text lines up to a blank line. The
    /// fraction is read as a decimal fraction of a second, so ".5" and ".50" are 500 ms.
    /// NOTE blocks and STYLE blocks carry no timing line and are skipped.
    /// </summary>
    public class WebVTT : SubtitleFormat
    {
        private static readonly Regex TimeLine = new Regex(@"^\s*(?:(\d+):)?(\d\d):(\d\d)\.(\d{1,3})\s*-->\s*(?:(\d+):)?(\d\d):(\d\d)\.(\d{1,3})");

        public override string Name
        {
            get { return "WebVTT"; }
        }

        public override bool IsMine(List<string> lines, string fileName)
        {
            foreach (string line in lines)
            {
                if (line.Trim().Length > 0)
                    return line.TrimStart('\uFEFF').StartsWith("WEBVTT", StringComparison.Ordinal) && base.IsMine(lines, fileName);
            }
            return false;
        }

        public override void LoadSubtitle(Subtitle subtitle, List<string> lines, string fileName)
        {
            SubRip.LoadCues(subtitle, lines, TimeLine);
        }
    }
}
