/*
 * Keeps optional total durations for video, audio and subtitles, each raising PropertyChanged with
 * its own property name only when the stored value changes. A null value means no duration is
 * stored. Nothing here computes totals; callers assign them.
 */
using System;
using System.ComponentModel;

namespace CommonControls.Code.PackageReader.Datas
{
    public class TotalTimeInformation : INotifyPropertyChanged
    {
        #region Properties

        private TimeSpan? _video;
        /// <summary>
        /// 影片总时长
        /// </summary>
        public TimeSpan? Video
        {
            get { return _video; }
            set
            {
                // Two nulls compare equal, so setting null on an empty Video is silent, while any
                // difference, even one tick, notifies.
                if (Nullable.Equals(_video, value)) return;
                _video = value;
                OnPropertyChanged(nameof(Video));
            }
        }

        private TimeSpan? _audio;
        /// <summary>
        /// 音频总时长
        /// </summary>
        public TimeSpan? Audio
        {
            get { return _audio; }
            set
            {
                if (Nullable.Equals(_audio, value)) return;
                _audio = value;
                OnPropertyChanged(nameof(Audio));
            }
        }

        private TimeSpan? _subtitle;
        /// <summary>
        /// 字幕总时长
        /// </summary>
        public TimeSpan? Subtitle
        {
            get { return _subtitle; }
            set
            {
                if (Nullable.Equals(_subtitle, value)) return;
                _subtitle = value;
                OnPropertyChanged(nameof(Subtitle));
            }
        }

        #endregion

        #region INotifyPropertyChanged

        [field: NonSerializedAttribute()]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            // Invokes a local copy of the delegate so a concurrent unsubscribe cannot null it
            // between the check and the call.
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
