/*
 * Holds the list of favorite items as a bindable object; assigning a different list instance
 * raises PropertyChanged.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace CurioAPI.Data.Favorites
{
    public class FavoritesContent : INotifyPropertyChanged
    {
        private List<FavoriteItem> _favorite_items;

        /// <summary>
        /// Equality here is by reference. Adding to or removing from the existing list raises no
        /// notification; only replacing the list does.
        /// </summary>
        public List<FavoriteItem> favorite_items
        {
            get => _favorite_items;
            set
            {
                if (Equals(_favorite_items, value))
                    return;
                _favorite_items = value;
                OnPropertyChanged(nameof(favorite_items));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler changed = PropertyChanged;
            changed?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
