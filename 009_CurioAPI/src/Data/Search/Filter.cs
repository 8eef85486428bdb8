/*
 * Search filter data in which Filters holds a list of MultiTerms, each naming one field, and both
 * classes expose PropertyChanged. MultiTerms raises it when field changes to a different string
 * under ordinal comparison.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace CurioAPI.Data.Search
{
    public class MultiTerms : INotifyPropertyChanged
    {
        public string field
        {
            get => _field;
            set
            {
                if (string.Equals(_field, value, System.StringComparison.Ordinal))
                    return;

                _field = value;
                OnPropertyChanged(nameof(field));
            }
        }

        private string _field;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }

    public partial class Filters : INotifyPropertyChanged
    {
        /// <summary>
        /// A public field rather than a property, so assigning a new list or editing its items
        /// raises no PropertyChanged on Filters.
        /// </summary>
        public List<MultiTerms> multi_terms;

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
