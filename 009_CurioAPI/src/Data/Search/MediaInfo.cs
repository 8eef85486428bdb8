/*
 * Pairs two Audio-typed values, exposed as audio and Video, and raises PropertyChanged when either
 * is replaced by a different object according to object.Equals.
 */
using System.ComponentModel;

namespace CurioAPI.Data.Search
{
    public class MediaInfo : INotifyPropertyChanged
    {
        private Audio _audio;
        private Audio _video;

        public Audio audio {
            get { return _audio; }
            set {
                if (Equals(_audio, value))
                    return;
                _audio = value;
                OnPropertyChanged(nameof(audio));
            }
        }

        /// <summary>
        /// Its change notice carries the capitalised name "Video", unlike the lowercase audio, so
        /// listeners filtering by name must match that case.
        /// </summary>
        public Audio Video {
            get { return _video; }
            set {
                if (Equals(_video, value))
                    return;
                _video = value;
                OnPropertyChanged(nameof(Video));
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
