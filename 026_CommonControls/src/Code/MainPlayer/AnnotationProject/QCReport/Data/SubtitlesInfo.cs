/*
 * Holds a report's subtitle entries as SubtitleData items and starts with an empty list. Replacing
 * the list with another instance notifies, while adding or removing items in place does not.
 */
using IXVELIO.Object;
using System.Collections.Generic;

namespace CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data
{
    public class SubtitlesInfo : ObjectWithApplyDefaultValue
    {
        private List<SubtitleData> subtitles;
        public List<SubtitleData> Subtitles
        {
            get => subtitles;
            set
            {
                if (Equals(subtitles, value))
                    return;

                subtitles = value;
                OnPropertyChanged(nameof(Subtitles));
            }
        }

        public SubtitlesInfo()
        {
            Subtitles = new List<SubtitleData>();
        }
    }
}
