/*
 * Holds a duration as an int plus a duration_time string, raising PropertyChanged with the
 * property's name whenever a setter receives a value different from the stored one.
 */
using System.ComponentModel;

namespace CurioAPI.Data.Search
{
    public class Video : INotifyPropertyChanged
    {
        private int _duration;
        private string _durationTime;

        public int duration {
            get { return _duration; }
            set {
                if (_duration == value)
                    return;
                _duration = value;
                OnPropertyChanged(nameof(duration));
            }
        }

        /// <summary>
        /// The two values are stored independently: changing duration leaves duration_time as it
        /// was, so a caller that keeps them in step must set both.
        /// </summary>
        public string duration_time {
            get { return _durationTime; }
            set {
                if (string.Equals(_durationTime, value, System.StringComparison.Ordinal))
                    return;
                _durationTime = value;
                OnPropertyChanged(nameof(duration_time));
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
