/*
 * Holds a report's timecode tracks as TimecodeData items and starts with an empty list. Only
 * assigning a different list instance calls OnPropertyChanged, so adding tracks to the current
 * list raises no notification.
 */
using IXVELIO.Object;
using System.Collections.Generic;

namespace CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data
{
    public class TimecodeInfo : ObjectWithApplyDefaultValue
    {
        private List<TimecodeData> timecodeTracks;
        public List<TimecodeData> TimecodeTracks
        {
            get => timecodeTracks;
            set
            {
                if (Equals(timecodeTracks, value))
                    return;

                timecodeTracks = value;
                OnPropertyChanged(nameof(TimecodeTracks));
            }
        }

        public TimecodeInfo()
        {
            TimecodeTracks = new List<TimecodeData>();
        }
    }
}
