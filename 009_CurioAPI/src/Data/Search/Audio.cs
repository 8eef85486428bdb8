/*
 * Search-result audio data that raises PropertyChanged when duration or duration_time gets a new
 * value. Each setter compares first and returns early on an equal value, so assigning the same
 * number or string again raises no event.
 */
using System;
using System.ComponentModel;

namespace CurioAPI.Data.Search
{
    public class Audio : INotifyPropertyChanged
    {
        private int _duration;
        private string _durationTime;

        public int duration
        {
            get => _duration;
            set
            {
                if (_duration == value)
                    return;

                _duration = value;
                OnPropertyChanged(nameof(duration));
            }
        }

        public string duration_time
        {
            get => _durationTime;
            set
            {
                // Ordinal comparison, so a value that differs only in case counts as a change and
                // raises the event, while null replaced by null counts as equal and raises
                // nothing.
                if (string.Equals(_durationTime, value, System.StringComparison.Ordinal))
                    return;

                _durationTime = value;
                OnPropertyChanged(nameof(duration_time));
            }
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
