/*
 * Holds one favorite as a bindable object. Each setter stores the new value and raises
 * PropertyChanged with the property's name, and does neither when the value equals the current
 * one. Strings are compared with string.Equals and the thumbnail with object.Equals, which for
 * Thumbnail is reference equality because it does not override Equals.
 */
using System.ComponentModel;

namespace CurioAPI.Data.Favorites
{
    public class FavoriteItem : INotifyPropertyChanged
    {
        private string _item_id;

        private string _filename;

        private Thumbnail _thumbnail;

        private string _favorited_at;

        public string item_id
        {
            get => _item_id;
            set
            {
                if (string.Equals(_item_id, value))
                    return;
                _item_id = value;
                OnPropertyChanged(nameof(item_id));
            }
        }

        public string filename
        {
            get => _filename;
            set
            {
                if (string.Equals(_filename, value))
                    return;
                _filename = value;
                OnPropertyChanged(nameof(filename));
            }
        }

        public Thumbnail thumbnail
        {
            get => _thumbnail;
            set
            {
                if (Equals(_thumbnail, value))
                    return;
                _thumbnail = value;
                OnPropertyChanged(nameof(thumbnail));
            }
        }

        public string favorited_at
        {
            get => _favorited_at;
            set
            {
                if (string.Equals(_favorited_at, value))
                    return;
                _favorited_at = value;
                OnPropertyChanged(nameof(favorited_at));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the handler to a local before the null check, so a subscriber removed in between
        /// cannot cause a call on null. It is virtual so subclasses can add behavior around the
        /// notification.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler changed = PropertyChanged;
            changed?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
