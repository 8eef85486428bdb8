using System.Collections.Generic;

namespace Dorvorio.SubtitleEdit.Logic.SubtitleFormats
{
    /// <summary>
    /// Scenarist SCC, set as the format of subtitles SubtitleConverter's SCC decoder builds. The
    /// decoding is that decoder's, so the loader does not take SCC files itself.
    /// </summary>
    public class ScenaristClosedCaptions : SubtitleFormat
    {
        public override string Name
        {
            get { return "Scenarist Closed Captions"; }
        }

        public override bool IsMine(List<string> lines, string fileName)
        {
            return false;
        }

        public override void LoadSubtitle(Subtitle subtitle, List<string> lines, string fileName)
        {
        }
    }
}
