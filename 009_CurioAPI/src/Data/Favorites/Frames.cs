/*
 * Holds a frame count that raises PropertyChanged whenever it is set to a different value; setting
 * the same number raises nothing.
 */
using System.ComponentModel;

namespace CurioAPI.Data.Favorites
{
    public class Frames : INotifyPropertyChanged
    {
        private int _count;

        public int count
        {
            get => _count;
            set
            {
                if (_count == value)
                    return;
                _count = value;
                OnPropertyChanged(nameof(count));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Invokes through a local copy, so an unsubscribe after the null check does not lead to a
        /// call on null.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler changed = PropertyChanged;
            changed?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
