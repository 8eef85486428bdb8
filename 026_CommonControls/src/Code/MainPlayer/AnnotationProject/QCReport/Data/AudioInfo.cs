/*
 * Wraps the audio track entries of a report section and starts with an empty list. Only assigning
 * a different list instance calls OnPropertyChanged, so in-place edits to the list raise nothing.
 */
using IXVELIO.Object;
using System.Collections.Generic;

namespace CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data
{
    public class AudioInfo : ObjectWithApplyDefaultValue
    {
        private List<AudioData> audios;
        public List<AudioData> Audios
        {
            get => audios;
            set
            {
                if (Equals(audios, value))
                    return;

                audios = value;
                OnPropertyChanged(nameof(Audios));
            }
        }

        public AudioInfo()
        {
            Audios = new List<AudioData>();
        }
    }
}
