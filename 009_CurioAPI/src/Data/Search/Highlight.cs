/*
 * Holds one highlight entry, a field name and its text fragments, and raises PropertyChanged when
 * either property is given a different value.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace CurioAPI.Data.Search
{
    public class Highlight : INotifyPropertyChanged
    {
        private string _field;
        private List<string> _fragments;

        public string field {
            get { return _field; }
            set {
                if (string.Equals(_field, value, System.StringComparison.Ordinal))
                    return;
                _field = value;
                OnPropertyChanged(nameof(field));
            }
        }

        public List<string> fragments {
            get { return _fragments; }
            set {
                // Compared by reference: calling fragments.Add on the existing list sends no
                // notice, while a fresh list holding the same strings still does. Assigning null
                // over null is silent.
                if (Equals(_fragments, value))
                    return;
                _fragments = value;
                OnPropertyChanged(nameof(fragments));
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
