using System.Collections.Generic;

namespace Dorvorio.SubtitleEdit.Logic.SubtitleFormats
{
    /// <summary>
    /// The format of a subtitle built by one of Iris's own decoders rather than read by the
    /// loader: the loader never takes a file as it, so it reads nothing.
    /// </summary>
    public class UnknownSubtitle1 : SubtitleFormat
    {
        public override string Name
        {
            get { return "Unknown 1"; }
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
