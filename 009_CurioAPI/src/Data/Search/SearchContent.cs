/*
 * Holds the query text, limit, page, total_hits, the results collection, the filters and the
 * aggregations in one observable object. Each setter returns early when the new value equals the
 * stored one; otherwise it raises PropertyChanged with the property's name. Nested objects are
 * compared by object.Equals, so swapping in a new results collection or Filters object notifies,
 * while edits inside the current one do not reach this object's listeners.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace CurioAPI.Data.Search
{
    public class SearchContent : INotifyPropertyChanged
    {
        private string _query;
        private int _limit;
        private int _page;
        private int _totalHits;
        private ObservableCollection<CurioSearchResultsItem> _results;
        private Filters _filters;
        private Aggregations _aggregations;

        public string query {
            get { return _query; }
            set {
                if (string.Equals(_query, value, System.StringComparison.Ordinal))
                    return;
                _query = value;
                OnPropertyChanged(nameof(query));
            }
        }

        /// <summary>
        /// limit, page and total_hits are ints compared with ==. All of them default to 0, so
        /// assigning 0 to a new instance sends no notice.
        /// </summary>
        public int limit {
            get { return _limit; }
            set {
                if (_limit == value)
                    return;
                _limit = value;
                OnPropertyChanged(nameof(limit));
            }
        }

        public int page {
            get { return _page; }
            set {
                if (_page == value)
                    return;
                _page = value;
                OnPropertyChanged(nameof(page));
            }
        }

        public int total_hits {
            get { return _totalHits; }
            set {
                if (_totalHits == value)
                    return;
                _totalHits = value;
                OnPropertyChanged(nameof(total_hits));
            }
        }

        /// <summary>
        /// results is an ObservableCollection, so adding or removing hits raises that collection's
        /// own CollectionChanged, not PropertyChanged here. Replacing the whole collection raises
        /// "results".
        /// </summary>
        public ObservableCollection<CurioSearchResultsItem> results {
            get { return _results; }
            set {
                if (Equals(_results, value))
                    return;
                _results = value;
                OnPropertyChanged(nameof(results));
            }
        }

        public Filters filters {
            get { return _filters; }
            set {
                if (Equals(_filters, value))
                    return;
                _filters = value;
                OnPropertyChanged(nameof(filters));
            }
        }

        public Aggregations aggregations {
            get { return _aggregations; }
            set {
                if (Equals(_aggregations, value))
                    return;
                _aggregations = value;
                OnPropertyChanged(nameof(aggregations));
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
