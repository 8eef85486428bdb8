/*
 * Wraps one search hit: the CurioItemData in result, a list of Highlight entries and a score. Each
 * setter raises PropertyChanged only when it receives a different value.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace CurioAPI.Data.Search
{
    public class CurioSearchResultsItem : INotifyPropertyChanged
    {
        private CurioItemData _result;
        private List<Highlight> _highlight;
        private double _score;

        public CurioItemData result {
            get { return _result; }
            set {
                if (Equals(_result, value))
                    return;
                _result = value;
                OnPropertyChanged(nameof(result));
            }
        }

        public List<Highlight> highlight {
            get { return _highlight; }
            set {
                // List<Highlight> uses reference equality, so adding to the current list raises
                // nothing. Only assigning another list instance raises, even when its contents are
                // identical.
                if (Equals(_highlight, value))
                    return;
                _highlight = value;
                OnPropertyChanged(nameof(highlight));
            }
        }

        public double score {
            get { return _score; }
            set {
                // A double compared with ==. NaN never equals itself, so assigning NaN again
                // raises every time.
                if (_score == value)
                    return;
                _score = value;
                OnPropertyChanged(nameof(score));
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
