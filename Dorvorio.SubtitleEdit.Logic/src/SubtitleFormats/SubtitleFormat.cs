using System.Collections.Generic;

namespace Dorvorio.SubtitleEdit.Logic.SubtitleFormats
{
    /// <summary>
    /// A subtitle file format the loader (Forms.Main) can recognise and read. IsMine looks at the
    /// file's lines; LoadSubtitle fills the subtitle's paragraphs from them.
    /// </summary>
    public abstract class SubtitleFormat
    {
        public abstract string Name { get; }


        public virtual bool IsMine(List<string> lines, string fileName)
        {
            Subtitle subtitle = new Subtitle();
            LoadSubtitle(subtitle, lines, fileName);
            return subtitle.Paragraphs.Count > 0;
        }

        public abstract void LoadSubtitle(Subtitle subtitle, List<string> lines, string fileName);
    }
}
