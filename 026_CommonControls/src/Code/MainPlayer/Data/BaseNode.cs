/*
 * Holds the data of one node in a tree whose folders keep child nodes, and announces changes
 * through the inherited OnPropertyChanged. Every setter compares the new value with the stored one
 * and returns early when they match, so only real changes store a value and notify. Subclasses add
 * their own properties in the same pattern, while the two custom metadata lists and their nested
 * record types serve every node kind.
 */
using System;
using System.Collections.Generic;

namespace CommonControls.Code.MainPlayer.Data
{
    public class BaseNode : IXVELIO.Object.ObjectWithNotifyChanges
    {
        private List<int> _listCustomMetadataIDs;
        /// <summary>
        /// Compared with object.Equals on a List, which is reference equality. Assigning the same
        /// list again raises nothing, and adding or removing items in place never notifies for this
        /// property.
        /// </summary>
        public List<int> listCustomMetadataIDs 
        { 
            get 
            { 
                return _listCustomMetadataIDs; 
            }
            set
            {
                if (object.Equals(_listCustomMetadataIDs, value))
                {
                    return;
                }
                _listCustomMetadataIDs = value;
                // The string passed must match the property name, because a renamed property with
                // an unchanged string would still notify under the old name.
                base.OnPropertyChanged("listCustomMetadataIDs");
            }
        }

        private List<CustomMetadata> _listCustomMetadata;
        /// <summary>
        /// Starts null like listCustomMetadataIDs, and nothing here keeps the two lists consistent
        /// with each other.
        /// </summary>
        public List<CustomMetadata> listCustomMetadata
        {
            get
            {
                return _listCustomMetadata;
            }
            set
            {
                if (object.Equals(_listCustomMetadata, value))
                {
                    return;
                }
                _listCustomMetadata = value;
                base.OnPropertyChanged("listCustomMetadata");
            }
        }
        /// <summary>
        /// A plain record whose auto-properties raise no notifications, so editing an item inside
        /// the list is not announced by the owning node.
        /// </summary>
        public class CustomMetadata
        {
            public int ID { get; set; }
            public int CustomColumnID { get; set; }
            public string MetadataValue { get; set; }
        }
        /// <summary>
        /// Because listCustomMetadata is typed by the base class, it can also hold these items,
        /// which add the column header text.
        /// </summary>
        public class ProjectCustomMetadata : CustomMetadata
        {
            public string CustomColumnHeader { get; set; }
        }

        private int _ID;
        public int ID
        {
            get { return _ID; }
            set
            {
                // A new node starts at 0, so setting ID to 0 stores nothing and raises no
                // notification.
                if (_ID == value)
                {
                    return;
                }
                _ID = value;
                base.OnPropertyChanged("ID");
            }
        }

        private int? _ParentID;
        public int? ParentID
        {
            get { return _ParentID; }
            set
            {
                // In a nullable comparison null equals null, but null and 0 differ, so going from
                // no parent to 0 notifies.
                if (_ParentID == value)
                {
                    return;
                }
                _ParentID = value;
                base.OnPropertyChanged("ParentID");
            }
        }

        private string _Name;
        public string Name
        {
            get { return _Name; }
            set
            {
                // Ordinal comparison is case-sensitive, so "Report" to "report" counts as a
                // change, and null and an empty string also differ.
                if (string.Equals(_Name, value, StringComparison.Ordinal))
                {
                    return;
                }
                _Name = value;
                base.OnPropertyChanged("Name");
            }
        }

        private string _DateCreated;
        public string DateCreated
        {
            get { return _DateCreated; }
            set
            {
                // Kept as text and never parsed, so two spellings of the same moment count as
                // different values.
                if (string.Equals(_DateCreated, value, StringComparison.Ordinal))
                {
                    return;
                }
                _DateCreated = value;
                base.OnPropertyChanged("DateCreated");
            }
        }

        private bool _IsEditing;
        public bool IsEditing
        {
            get { return _IsEditing; }
            set
            {
                if (_IsEditing == value)
                {
                    return;
                }
                _IsEditing = value;
                base.OnPropertyChanged("IsEditing");
            }
        }
        /// <summary>
        /// Independent of IsEditing, because neither setter touches the other flag.
        /// </summary>
        private bool _IsEditingDescription;
        public bool IsEditingDescription
        {
            get { return _IsEditingDescription; }
            set
            {
                if (_IsEditingDescription == value)
                {
                    return;
                }
                _IsEditingDescription = value;
                base.OnPropertyChanged("IsEditingDescription");
            }
        }

        private string _Details;
        public string Details
        {
            get { return _Details; }
            set
            {
                if (string.Equals(_Details, value, StringComparison.Ordinal))
                {
                    return;
                }
                _Details = value;
                base.OnPropertyChanged("Details");
            }
        }

        private bool _Selected;
        public bool Selected
        {
            get { return _Selected; }
            set
            {
                if (_Selected == value)
                {
                    return;
                }
                _Selected = value;
                base.OnPropertyChanged("Selected");
            }
        }

        private int _CreatorID;
        public int CreatorID
        {
            get { return _CreatorID; }
            set
            {
                if (_CreatorID == value)
                {
                    return;
                }
                _CreatorID = value;
                base.OnPropertyChanged("CreatorID");
            }
        }
        private bool _Shared;
        public bool Shared
        {
            get
            {
                return _Shared;
            }
            set
            {
                if (_Shared == value)
                {
                    return;
                }
                _Shared = value;
                base.OnPropertyChanged("Shared");
            }
        }

    }
}
