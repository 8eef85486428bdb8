/*
 * Holds one folder record (id, name, creation date and parent id) as a bindable object. Each
 * property setter stores a new value and raises PropertyChanged with that property's name only
 * when the value actually differs, so listeners are not notified for writes that change nothing.
 * Folders link to each other through parentID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using CommonControls.Code.MainPlayer.Database;
using System.Windows;

namespace CommonControls.Code.MainPlayer.AnnotationProject
{
    public class Folder
         : INotifyPropertyChanged
    {
        int _id;
        public int id
        {
            get
            {
                return _id;
            }
            set
            {
                // Assigning the same id again returns here, so no change notification is raised.
                if (_id == value)
                    return;
                _id = value;
                OnPropertyChanged(nameof(id));
            }

        }
        string _name;
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                // Ordinal comparison means a change only in letter case (e.g. "docs" to "Docs")
                // still counts as a change and raises a notification; two nulls count as equal.
                if (string.Equals(_name, value, StringComparison.Ordinal))
                    return;
                _name = value;
                OnPropertyChanged(nameof(name));
            }
        }

        DateTime _creationDate;
        public DateTime creationDate
        {
            get
            {
                return _creationDate;
            }
            set
            {
                // The default DateTime comparer compares ticks only, so two values at the same
                // instant but with different Kind count as equal and raise nothing.
                if (EqualityComparer<DateTime>.Default.Equals(_creationDate, value))
                    return;
                _creationDate = value;
                OnPropertyChanged(nameof(creationDate));
            }
        }

        private int _parentID;
        public int parentID
        {
            get
            {
                return _parentID;
            }
            set
            {
                if (_parentID == value)
                    return;
                _parentID = value;
                OnPropertyChanged(nameof(parentID));
            }
        }

        /// <summary>
        /// The attribute applies to the compiler-generated backing field, keeping subscribed
        /// handlers out of any binary serialization of the folder.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied to a local first, so a handler removed on another thread
            // between the null check and the call cannot leave a null to invoke.
            var pc = PropertyChanged;
            if (pc != null)
                pc(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
