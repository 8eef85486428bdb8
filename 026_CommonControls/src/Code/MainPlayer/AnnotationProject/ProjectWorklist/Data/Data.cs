/*
 * Data model for project worklist entries, built from classes that raise PropertyChanged.
 * AbstractWorklistItem<T> pairs an integer ID with a payload derived from
 * AbstractWorklistItemData. That payload holds project ID, order, timestamps and a nested
 * ItemDetails, which holds a ProjectDetail. The group variants add only a GroupID. Each setter
 * compares with the stored value and raises PropertyChanged, with the property name, only when it
 * differs. Nested objects raise their own events, which are not forwarded to the object that holds
 * them.
 */
namespace CommonControls.Code.MainPlayer.AnnotationProject.ProjectWorklist.Data
{
    /// <summary>
    /// Shared payload fields for a worklist entry; concrete kinds such as the group variant derive
    /// from it.
    /// </summary>
    public abstract class AbstractWorklistItemData : System.ComponentModel.INotifyPropertyChanged
    {
        public int ProjectID {
            get => _ProjectID;
            set {
                if (_ProjectID == value)
                    return;
                _ProjectID = value;
                OnPropertyChanged(nameof(ProjectID));
            }
        }
        private int _ProjectID;
        public int ItemOrder {
            get => _ItemOrder;
            set {
                if (_ItemOrder == value)
                    return;
                _ItemOrder = value;
                OnPropertyChanged(nameof(ItemOrder));
            }
        }
        private int _ItemOrder;
        public System.DateTime CreatedAt {
            get => _CreatedAt;
            set {
                // DateTime.Equals compares ticks only, so a value that differs just in Kind counts
                // as unchanged and raises no event.
                if (_CreatedAt.Equals(value))
                    return;
                _CreatedAt = value;
                OnPropertyChanged(nameof(CreatedAt));
            }
        }
        private System.DateTime _CreatedAt;
        public System.DateTime LastUpdatedAt {
            get => _LastUpdatedAt;
            set {
                if (_LastUpdatedAt.Equals(value))
                    return;
                _LastUpdatedAt = value;
                OnPropertyChanged(nameof(LastUpdatedAt));
            }
        }
        private System.DateTime _LastUpdatedAt;
        /// <summary>
        /// Compared with object.Equals; ItemDetails does not override Equals here, so only
        /// assigning a different instance notifies, and changes inside it do not.
        /// </summary>
        public ItemDetails ExtendedDetails {
            get => _ExtendedDetails;
            set {
                if (object.Equals(_ExtendedDetails, value))
                    return;
                _ExtendedDetails = value;
                OnPropertyChanged(nameof(ExtendedDetails));
            }
        }
        private ItemDetails _ExtendedDetails;
        /// <summary>
        /// Protected so that only derived worklist types can be created.
        /// </summary>
        protected AbstractWorklistItemData()
            : base()
        {
        }
        /// <summary>
        /// The field: target puts NonSerialized on the compiler-generated delegate field, so
        /// subscribers are not serialized along with the data.
        /// </summary>
        [field: System.NonSerialized()]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Virtual so derived types can hook every property notification raised by these setters.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Extra details of an entry; currently only the project it belongs to.
        /// </summary>
        public class ItemDetails : System.ComponentModel.INotifyPropertyChanged
        {
            public ProjectDetail Project {
                get => _Project;
                set {
                    if (object.Equals(_Project, value))
                        return;
                    _Project = value;
                    OnPropertyChanged(nameof(Project));
                }
            }
            private ProjectDetail _Project;
            public ItemDetails()
                : base()
            {
            }
            [field: System.NonSerialized()]
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }

            /// <summary>
            /// Project name and its own update time, separate from the entry's LastUpdatedAt.
            /// </summary>
            public class ProjectDetail : System.ComponentModel.INotifyPropertyChanged
            {
                public string Name {
                    get => _Name;
                    set {
                        if (string.Equals(_Name, value, System.StringComparison.Ordinal))
                            return;
                        _Name = value;
                        OnPropertyChanged(nameof(Name));
                    }
                }
                private string _Name;
                public System.DateTime LastUpdatedAt {
                    get => _LastUpdatedAt;
                    set {
                        if (_LastUpdatedAt.Equals(value))
                            return;
                        _LastUpdatedAt = value;
                        OnPropertyChanged(nameof(LastUpdatedAt));
                    }
                }
                private System.DateTime _LastUpdatedAt;
                public ProjectDetail()
                    : base()
                {
                }
                [field: System.NonSerialized()]
                public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
                public virtual void OnPropertyChanged(string propertyName)
                {
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
                }
            }
        }
    }
    /// <summary>
    /// Container for one worklist row: an ID and a payload whose type is fixed by the derived
    /// class.
    /// </summary>
    public abstract class AbstractWorklistItem<T> : System.ComponentModel.INotifyPropertyChanged
        where T : AbstractWorklistItemData
    {
        public int ID {
            get => _ID;
            set {
                if (_ID == value)
                    return;
                _ID = value;
                OnPropertyChanged(nameof(ID));
            }
        }
        private int _ID;
        /// <summary>
        /// Raises Data only when a different payload instance is assigned; edits inside the payload
        /// notify on the payload itself.
        /// </summary>
        public T Data {
            get => _Data;
            set {
                if (object.Equals(_Data, value))
                    return;
                _Data = value;
                OnPropertyChanged(nameof(Data));
            }
        }
        private T _Data;
        protected AbstractWorklistItem()
            : base()
        {
        }
        [field: System.NonSerialized()]
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
    /// <summary>
    /// Worklist payload for an entry that belongs to a group.
    /// </summary>
    public class WorklistItemData_ForGroup : AbstractWorklistItemData
    {
        public int GroupID {
            get => _GroupID;
            set {
                if (_GroupID == value)
                    return;
                _GroupID = value;
                OnPropertyChanged(nameof(GroupID));
            }
        }
        private int _GroupID;
        public WorklistItemData_ForGroup()
            : base()
        {
        }
    }
    /// <summary>
    /// Worklist row whose payload is the group variant.
    /// </summary>
    public class WorklistItem_ForGroup : AbstractWorklistItem<WorklistItemData_ForGroup>
    {
        public WorklistItem_ForGroup()
            : base()
        {
        }
    }
}
