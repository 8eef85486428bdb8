/*
 * Wraps a Category in a new UnknownPeopleDataHolder and passes it on through ToEnumerable, so the
 * binding receives a sequence rather than a single object. Any value that is not a Category gives
 * null. The holder only stores the category and raises PropertyChanged when the category changes.
 */
using CommonControls.Controls.MainPlayer.Timeline.Data;
using IXVELIO.DataTypeHandle;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Data;

namespace CommonControls.Controls.MainPlayer.Timeline
{
    public class TimelineUnknownPeopleDummyHolderConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is not Category category)
            {
                return null;
            }

            // A new holder is made on every conversion, so no two evaluations share a holder.
            return new UnknownPeopleDataHolder() { Category = category}.ToEnumerable();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public class UnknownPeopleDataHolder : INotifyPropertyChanged
        {
            private Category category;
            public Category Category
            {
                get => category;
                set
                {
                    // Assigning a category equal to the current one raises no PropertyChanged.
                    if (Equals(category, value)) return;
                    category = value;
                    this.OnPropertyChanged("Category");
                }
            }
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                // The handler is copied to a local first, so an unsubscribe between the null check
                // and the call cannot make it null.
                PropertyChangedEventHandler eventHandler = PropertyChanged;
                if ((object)eventHandler != null)
                    eventHandler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
