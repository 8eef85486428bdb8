/*
 * Wraps a list of People together with an item id, page number, count, a direction string and a
 * total_people value. Every setter skips values equal to the current one and otherwise stores the
 * value and raises PropertyChanged through OnPropertyChanged, the same pattern People uses for
 * each of its properties.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace CurioAPI.Data.People
{
    public class PeopleContent : INotifyPropertyChanged
    {
        private string item_id_;
        public string item_id
        {
            get { return item_id_; }
            set
            {
                if (string.Equals(item_id_, value))
                {
                    return;
                }
                item_id_ = value;
                OnPropertyChanged();
            }
        }

        private int page_;
        public int page
        {
            get { return page_; }
            set
            {
                if (page_ == value)
                {
                    return;
                }
                page_ = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// count and total_people are separate fields; nothing here keeps count equal to
        /// people.Count or no greater than total_people.
        /// </summary>
        private int count_;
        public int count
        {
            get { return count_; }
            set
            {
                if (count_ == value)
                {
                    return;
                }
                count_ = value;
                OnPropertyChanged();
            }
        }

        private string direction_;
        public string direction
        {
            get { return direction_; }
            set
            {
                if (string.Equals(direction_, value))
                {
                    return;
                }
                direction_ = value;
                OnPropertyChanged();
            }
        }

        private int total_people_;
        public int total_people
        {
            get { return total_people_; }
            set
            {
                if (total_people_ == value)
                {
                    return;
                }
                total_people_ = value;
                OnPropertyChanged();
            }
        }

        private List<People> people_;
        public List<People> people
        {
            get { return people_; }
            set
            {
                // List does not override Equals, so this compares references: adding or removing
                // entries in the current list raises nothing, and only assigning a different list
                // instance raises, even if it holds the same items.
                if (Equals(people_, value))
                {
                    return;
                }
                people_ = value;
                OnPropertyChanged();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Same local handler copy as People.OnPropertyChanged; CallerMemberName supplies the
        /// setter's property name, such as "page".
        /// </summary>
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
