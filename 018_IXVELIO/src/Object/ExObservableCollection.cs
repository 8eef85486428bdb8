/*
 * Forwards PropertyChanged from every item held in the collection through a single
 * ItemPropertyChanged event. Item handlers are detached and attached as collection-change
 * notifications pass through OnCollectionChanged, so removed or replaced items stop reporting and
 * added ones start.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections;

namespace IXVELIO.Object
{
    public class ExObservableCollection<T> : ObservableCollection<T>
        where T : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler ItemPropertyChanged;

        public ExObservableCollection()
        {
        }

        /// <summary>
        /// The base constructor copies these items without raising CollectionChanged, so they have
        /// to be subscribed here.
        /// </summary>
        public ExObservableCollection(IEnumerable<T> collection) : base(collection)
        {
            Subscribe(this);
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            Unsubscribe(e.OldItems);
            Subscribe(e.NewItems);

            base.OnCollectionChanged(e);
        }

        protected override void ClearItems()
        {
            // A Clear raises a Reset whose OldItems is null, so the handlers are removed here
            // while the items are still present.
            Unsubscribe(this);

            base.ClearItems();
        }

        private void Subscribe(IList iList)
        {
            if (iList == null)
                return;

            foreach (T item in iList)
            {
                item.PropertyChanged += ItemPropertyChangedInternal;
            }
        }

        private void Unsubscribe(IList iList)
        {
            if (iList == null)
                return;

            foreach (T item in iList)
            {
                item.PropertyChanged -= ItemPropertyChangedInternal;
            }
        }

        private void ItemPropertyChangedInternal(object sender, PropertyChangedEventArgs e)
        {
            ItemPropertyChanged?.Invoke(sender, e);
        }
    }
}
