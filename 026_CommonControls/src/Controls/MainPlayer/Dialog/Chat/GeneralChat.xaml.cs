/*
 * Holds the data behind a chat view and its code-behind control. ChatMessage stores one message:
 * its sender, text, display and raw stamps, colour, grouping flags and an optional Attachments
 * object. Attachments tracks the files sent with a message and the progress, cancel and failure
 * flags of their upload and download. Every settable property on these two types compares the new
 * value with the stored one. It raises PropertyChanged with its own name only when the value
 * differs, so bound WPF elements refresh once per real change. Plain contact records, an
 * observable contact list and a UserControl that only loads its XAML complete the set.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Controls;
using System.Windows.Media;

namespace CommonControls.Controls.MainPlayer.Dialog.Chat
{
    #region CHATMESSAGE
    /// <summary>
    /// Bindable model for a single chat message. Each property pairs a private field with a setter
    /// that returns early on an equal value and otherwise stores it and notifies.
    /// </summary>
    public class ChatMessage : INotifyPropertyChanged
    {
        /// <summary>
        /// Null means the message carries no attachment. Nothing in this type creates one, so
        /// callers must assign it.
        /// </summary>
        private Attachments _attachment;
        /// <summary>
        /// Nullable, so a message can exist before it has an id. Nullable.Equals treats two nulls
        /// as equal, so assigning null to a null id raises nothing.
        /// </summary>
        private int? _id;
        private int _senderID;
        private string _name;
        private bool _isSender;
        private string _messageText;
        private string _timeStampToDisplay;
        private string _actualTimeStamp;
        private string _dateStampToDisplay;
        private string _actualDateStamp;
        private Brush _userColour;
        private bool _beginBlock;
        private bool _endBlock;
        private bool _included;

        /// <summary>
        /// Included defaults to true, unlike the other flags, which default to false. Setting it
        /// here goes through the setter, but no handler can be attached yet, so the notification
        /// reaches no one.
        /// </summary>
        public ChatMessage()
        {
            Included = true;
        }

        /// <summary>
        /// Reassigning the same Attachments instance raises nothing. Changes made inside the
        /// instance raise that object's own PropertyChanged, not this one's.
        /// </summary>
        public Attachments attachment
        {
            get
            {
                return _attachment;
            }
            set
            {
                if (Equals(_attachment, value)) return;
                _attachment = value;
                OnPropertyChanged("attachment");
            }
        }

        public int? id
        {
            get
            {
                return _id;
            }
            set
            {
                if (Nullable.Equals(_id, value)) return;
                _id = value;
                OnPropertyChanged("id");
            }
        }

        public int senderID
        {
            get
            {
                return _senderID;
            }
            set
            {
                if (_senderID == value) return;
                _senderID = value;
                OnPropertyChanged("senderID");
            }
        }

        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                // Ordinal comparison means a change in letter case alone, such as "anna" to
                // "Anna", counts as a change and notifies.
                if (string.Equals(_name, value, StringComparison.Ordinal)) return;
                _name = value;
                OnPropertyChanged("name");
            }
        }

        public bool isSender
        {
            get
            {
                return _isSender;
            }
            set
            {
                if (_isSender == value) return;
                _isSender = value;
                OnPropertyChanged("isSender");
            }
        }

        public string messageText
        {
            get
            {
                return _messageText;
            }
            set
            {
                if (string.Equals(_messageText, value, StringComparison.Ordinal)) return;
                _messageText = value;
                OnPropertyChanged("messageText");
            }
        }

        /// <summary>
        /// The display stamps and the actual stamps are independent strings. Nothing here derives
        /// one from the other, so callers must keep each pair consistent.
        /// </summary>
        public string timeStampToDisplay
        {
            get
            {
                return _timeStampToDisplay;
            }
            set
            {
                if (string.Equals(_timeStampToDisplay, value, StringComparison.Ordinal)) return;
                _timeStampToDisplay = value;
                OnPropertyChanged("timeStampToDisplay");
            }
        }

        public string actualTimeStamp
        {
            get
            {
                return _actualTimeStamp;
            }
            set
            {
                if (string.Equals(_actualTimeStamp, value, StringComparison.Ordinal)) return;
                _actualTimeStamp = value;
                OnPropertyChanged("actualTimeStamp");
            }
        }

        public string dateStampToDisplay
        {
            get
            {
                return _dateStampToDisplay;
            }
            set
            {
                if (string.Equals(_dateStampToDisplay, value, StringComparison.Ordinal)) return;
                _dateStampToDisplay = value;
                OnPropertyChanged("dateStampToDisplay");
            }
        }

        public string actualDateStamp
        {
            get
            {
                return _actualDateStamp;
            }
            set
            {
                if (string.Equals(_actualDateStamp, value, StringComparison.Ordinal)) return;
                _actualDateStamp = value;
                OnPropertyChanged("actualDateStamp");
            }
        }

        /// <summary>
        /// The static Equals checks reference identity and nulls first, then the Brush's own
        /// Equals. Assigning a different brush instance is normally treated as a change even if the
        /// colour is the same.
        /// </summary>
        public Brush userColour
        {
            get
            {
                return _userColour;
            }
            set
            {
                if (Equals(_userColour, value)) return;
                _userColour = value;
                OnPropertyChanged("userColour");
            }
        }

        /// <summary>
        /// BeginBlock and EndBlock are only stored and notified here. Whatever sets them lives
        /// outside this type, so they stay false until a caller assigns them.
        /// </summary>
        public bool BeginBlock
        {
            get
            {
                return _beginBlock;
            }
            set
            {
                if (_beginBlock == value) return;
                _beginBlock = value;
                OnPropertyChanged("BeginBlock");
            }
        }

        public bool EndBlock
        {
            get
            {
                return _endBlock;
            }
            set
            {
                if (_endBlock == value) return;
                _endBlock = value;
                OnPropertyChanged("EndBlock");
            }
        }

        /// <summary>
        /// Starts as true through the constructor. Callers clear it to mark the message as not
        /// included.
        /// </summary>
        public bool Included
        {
            get
            {
                return _included;
            }
            set
            {
                if (_included == value) return;
                _included = value;
                OnPropertyChanged("Included");
            }
        }

        #region EVENTS
        /// <summary>
        /// The field target puts NonSerialized on the event's backing delegate field.
        /// Formatter-based serialization of a message therefore skips its subscribers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the delegate into a local before the null test. If the last handler unsubscribes
        /// on another thread between the test and the call, the local still holds the old list and
        /// no NullReferenceException occurs.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion //EVENTS

        #region ATTACHMENTS
        /// <summary>
        /// Nested model for the files attached to a message and their transfer state. It uses the
        /// same early-return-then-notify setter pattern as the enclosing class.
        /// </summary>
        public class Attachments : INotifyPropertyChanged
        {
            /// <summary>
            /// Raw thumbnail bytes, kept alongside the ImageSource in thumbnail. Neither setter
            /// builds one from the other.
            /// </summary>
            private byte[] _thumbnailBytes;
            private ImageSource _thumbnail;
            private int _fileNumber;
            private List<UploadFiles> _files;
            private string _filename;
            private eMessageType _messageType;
            private eAttachmentType _attachmentType;
            private string _properties;
            private bool _startedUpload;
            private bool _startedDownload;
            private int _uploadProgress;
            private int _downloadProgress;
            private bool _cancelDownload;
            private bool _cancelUpload;
            private bool _failedDownload;
            private bool _failedUpload;
            private bool _awaitingUpload;
            private bool _awaitingDownload;
            private bool _deleteAfterUpload;
            private string _uploadedFolder;
            private string _uploadedPath;
            private List<string> _downloadPaths;
            private string _downloadedPath;
            private int _projectID;
            private int _workspaceID;
            private int _id;
            private bool _openAfterDownload;
            private bool _processThumbnails;
            private object _tag;
            private bool _selected;

            /// <summary>
            /// Builds a copy whose collections, thumbnail buffer and image can be changed without
            /// touching the source. MemberwiseClone first copies every field by value or reference.
            /// That includes the PropertyChanged delegate, so handlers attached to the source are
            /// also attached to the copy. The steps below then replace each shared reference that
            /// is not null. Strings stay shared, which is harmless because they are immutable. The
            /// Tag object stays shared because it is not copied.
            /// </summary>
            public Attachments DeepCopy()
            {
                var copy = (Attachments)MemberwiseClone();

                // Each UploadFiles entry is shallow-copied into a new list. The copy can add,
                // remove or edit entries without affecting the source's entries. Assigning through
                // the setter raises a Files notification on the copy, because the new list differs
                // from the cloned reference.
                if (Files != null)
                {
                    var files = new List<UploadFiles>();
                    foreach (var file in Files)
                    {
                        files.Add(file.ShallowCopy());
                    }
                    copy.Files = files;
                }

                if (DownloadPaths != null)
                {
                    // The List<string> copy constructor gives a new list holding the same string
                    // references.
                    copy.DownloadPaths = new List<string>(DownloadPaths);
                }

                // For byte arrays the byte count equals the length. For example, a 2048-byte
                // thumbnail gives a new 2048-element array, and BlockCopy copies 2048 bytes from
                // offset 0 into offset 0.
                if (thumbnailBytes != null)
                {
                    copy.thumbnailBytes = new byte[thumbnailBytes.Length];
                    Buffer.BlockCopy(thumbnailBytes, 0, copy.thumbnailBytes, 0, thumbnailBytes.Length);
                }

                if (thumbnail != null)
                {
                    // ImageSource.Clone comes from Freezable and returns a modifiable copy of the
                    // image. A frozen source image still yields an independent, unfrozen copy.
                    copy.thumbnail = thumbnail.Clone();
                }

                return copy;
            }

            public byte[] thumbnailBytes
            {
                get
                {
                    return _thumbnailBytes;
                }
                set
                {
                    // Equals on an array compares references, not contents. Assigning a different
                    // array with identical bytes still notifies, while changing bytes inside the
                    // current array does not.
                    if (Equals(_thumbnailBytes, value)) return;
                    _thumbnailBytes = value;
                    OnPropertyChanged("thumbnailBytes");
                }
            }

            public ImageSource thumbnail
            {
                get
                {
                    return _thumbnail;
                }
                set
                {
                    if (Equals(_thumbnail, value)) return;
                    _thumbnail = value;
                    OnPropertyChanged("thumbnail");
                }
            }

            public int FileNumber
            {
                get
                {
                    return _fileNumber;
                }
                set
                {
                    if (_fileNumber == value) return;
                    _fileNumber = value;
                    OnPropertyChanged("FileNumber");
                }
            }

            /// <summary>
            /// Notifies only when a different list instance is assigned. Adding to or removing from
            /// the current list raises nothing, so bound views see such edits only after the list
            /// is replaced.
            /// </summary>
            public List<UploadFiles> Files
            {
                get
                {
                    return _files;
                }
                set
                {
                    // The static Equals on two List references reduces to reference identity,
                    // because List does not override Equals.
                    if (Equals(_files, value)) return;
                    _files = value;
                    OnPropertyChanged("Files");
                }
            }

            public string Filename
            {
                get
                {
                    return _filename;
                }
                set
                {
                    if (string.Equals(_filename, value, StringComparison.Ordinal)) return;
                    _filename = value;
                    OnPropertyChanged("Filename");
                }
            }

            public eMessageType MessageType
            {
                get
                {
                    return _messageType;
                }
                set
                {
                    if (_messageType == value) return;
                    _messageType = value;
                    OnPropertyChanged("MessageType");
                }
            }

            /// <summary>
            /// Uses the outer eAttachmentType, not the enum nested in UploadFiles. The two enums
            /// give different names to the same numbers.
            /// </summary>
            public eAttachmentType AttachmentType
            {
                get
                {
                    return _attachmentType;
                }
                set
                {
                    if (_attachmentType == value) return;
                    _attachmentType = value;
                    OnPropertyChanged("AttachmentType");
                }
            }

            public string Properties
            {
                get
                {
                    return _properties;
                }
                set
                {
                    if (string.Equals(_properties, value, StringComparison.Ordinal)) return;
                    _properties = value;
                    OnPropertyChanged("Properties");
                }
            }

            public bool StartedUpload
            {
                get
                {
                    return _startedUpload;
                }
                set
                {
                    if (_startedUpload == value) return;
                    _startedUpload = value;
                    OnPropertyChanged("StartedUpload");
                }
            }

            public bool StartedDownload
            {
                get
                {
                    return _startedDownload;
                }
                set
                {
                    if (_startedDownload == value) return;
                    _startedDownload = value;
                    OnPropertyChanged("StartedDownload");
                }
            }

            /// <summary>
            /// No range is enforced on either progress value. Any int, including negative numbers
            /// or values above 100, is stored and notified as given.
            /// </summary>
            public int UploadProgress
            {
                get
                {
                    return _uploadProgress;
                }
                set
                {
                    if (_uploadProgress == value) return;
                    _uploadProgress = value;
                    OnPropertyChanged("UploadProgress");
                }
            }

            public int DownloadProgress
            {
                get
                {
                    return _downloadProgress;
                }
                set
                {
                    if (_downloadProgress == value) return;
                    _downloadProgress = value;
                    OnPropertyChanged("DownloadProgress");
                }
            }

            /// <summary>
            /// These cancel, failed and awaiting flags are plain stored booleans. Setting one does
            /// not change any of the others, so callers decide which combinations are meaningful.
            /// </summary>
            public bool CancelDownload
            {
                get
                {
                    return _cancelDownload;
                }
                set
                {
                    if (_cancelDownload == value) return;
                    _cancelDownload = value;
                    OnPropertyChanged("CancelDownload");
                }
            }

            public bool CancelUpload
            {
                get
                {
                    return _cancelUpload;
                }
                set
                {
                    if (_cancelUpload == value) return;
                    _cancelUpload = value;
                    OnPropertyChanged("CancelUpload");
                }
            }

            public bool FailedDownload
            {
                get
                {
                    return _failedDownload;
                }
                set
                {
                    if (_failedDownload == value) return;
                    _failedDownload = value;
                    OnPropertyChanged("FailedDownload");
                }
            }

            public bool FailedUpload
            {
                get
                {
                    return _failedUpload;
                }
                set
                {
                    if (_failedUpload == value) return;
                    _failedUpload = value;
                    OnPropertyChanged("FailedUpload");
                }
            }

            public bool AwaitingUpload
            {
                get
                {
                    return _awaitingUpload;
                }
                set
                {
                    if (_awaitingUpload == value) return;
                    _awaitingUpload = value;
                    OnPropertyChanged("AwaitingUpload");
                }
            }

            public bool AwaitingDownload
            {
                get
                {
                    return _awaitingDownload;
                }
                set
                {
                    if (_awaitingDownload == value) return;
                    _awaitingDownload = value;
                    OnPropertyChanged("AwaitingDownload");
                }
            }

            public bool DeleteAfterUpload
            {
                get
                {
                    return _deleteAfterUpload;
                }
                set
                {
                    if (_deleteAfterUpload == value) return;
                    _deleteAfterUpload = value;
                    OnPropertyChanged("DeleteAfterUpload");
                }
            }

            public string UploadedFolder
            {
                get
                {
                    return _uploadedFolder;
                }
                set
                {
                    if (string.Equals(_uploadedFolder, value, StringComparison.Ordinal)) return;
                    _uploadedFolder = value;
                    OnPropertyChanged("UploadedFolder");
                }
            }

            public string UploadedPath
            {
                get
                {
                    return _uploadedPath;
                }
                set
                {
                    if (string.Equals(_uploadedPath, value, StringComparison.Ordinal)) return;
                    _uploadedPath = value;
                    OnPropertyChanged("UploadedPath");
                }
            }

            /// <summary>
            /// Notifies only when a different list instance is assigned; editing the current list
            /// raises nothing. DeepCopy gives the copy its own list.
            /// </summary>
            public List<string> DownloadPaths
            {
                get
                {
                    return _downloadPaths;
                }
                set
                {
                    if (Equals(_downloadPaths, value)) return;
                    _downloadPaths = value;
                    OnPropertyChanged("DownloadPaths");
                }
            }

            public string DownloadedPath
            {
                get
                {
                    return _downloadedPath;
                }
                set
                {
                    if (string.Equals(_downloadedPath, value, StringComparison.Ordinal)) return;
                    _downloadedPath = value;
                    OnPropertyChanged("DownloadedPath");
                }
            }

            public int ProjectID
            {
                get
                {
                    return _projectID;
                }
                set
                {
                    if (_projectID == value) return;
                    _projectID = value;
                    OnPropertyChanged("ProjectID");
                }
            }

            public int WorkspaceID
            {
                get
                {
                    return _workspaceID;
                }
                set
                {
                    if (_workspaceID == value) return;
                    _workspaceID = value;
                    OnPropertyChanged("WorkspaceID");
                }
            }

            /// <summary>
            /// This ID is a non-nullable int, unlike the enclosing message's nullable id, so an
            /// unset value reads as 0.
            /// </summary>
            public int ID
            {
                get
                {
                    return _id;
                }
                set
                {
                    if (_id == value) return;
                    _id = value;
                    OnPropertyChanged("ID");
                }
            }

            public bool OpenAfterDownload
            {
                get
                {
                    return _openAfterDownload;
                }
                set
                {
                    if (_openAfterDownload == value) return;
                    _openAfterDownload = value;
                    OnPropertyChanged("OpenAfterDownload");
                }
            }

            public bool ProcessThumbnails
            {
                get
                {
                    return _processThumbnails;
                }
                set
                {
                    if (_processThumbnails == value) return;
                    _processThumbnails = value;
                    OnPropertyChanged("ProcessThumbnails");
                }
            }

            /// <summary>
            /// Holds any caller-supplied object. It is compared with the static Equals, so the
            /// object's own Equals override decides whether an assignment counts as a change.
            /// </summary>
            public object Tag
            {
                get
                {
                    return _tag;
                }
                set
                {
                    if (Equals(_tag, value)) return;
                    _tag = value;
                    OnPropertyChanged("Tag");
                }
            }

            public bool Selected
            {
                get
                {
                    return _selected;
                }
                set
                {
                    if (_selected == value) return;
                    _selected = value;
                    OnPropertyChanged("Selected");
                }
            }

            #region EVENTS
            /// <summary>
            /// Same pattern as the message's event: subscribers are excluded when the object is
            /// serialized with formatter-based serialization.
            /// </summary>
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                var handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion //EVENTS

            /// <summary>
            /// One file entry within an attachment. It uses auto-properties and raises no change
            /// notifications, so edits to an entry are not seen by bindings until the containing
            /// list is replaced.
            /// </summary>
            public class UploadFiles
            {
                /// <summary>
                /// MemberwiseClone copies the fields one by one. The copy shares its string values
                /// with the source and gets its own ints and enum values.
                /// </summary>
                public UploadFiles ShallowCopy()
                {
                    return (UploadFiles)MemberwiseClone();
                }

                public string Filename { get; set; }
                public string UploadedPath { get; set; }
                public string DownloadedPath { get; set; }
                public eAttachmentType AttachmentType { get; set; }
                public string AssetPackage { get; set; }
                public int WorkspaceID { get; set; }

                /// <summary>
                /// Numbered independently of the outer eAttachmentType. Here 4 is
                /// BINARY_WITH_THUMBNAIL, while in the outer enum 4 is
                /// BINARY_WITH_THUMBNAIL_DEPRECATED and 5 is BINARY_WITH_THUMBNAIL. Converting
                /// between the two by number therefore changes the name.
                /// </summary>
                public enum eAttachmentType
                {
                    BINARY = 0,
                    IMAGE = 1,
                    TEXT = 2,
                    VIDEO = 3,
                    BINARY_WITH_THUMBNAIL = 4,
                    SUBTITLE = 5,
                    AUDIO = 6,
                    IMAGE_SEQUENCE = 7
                }
            }

            /// <summary>
            /// Values 0 to 3 have the same names as in the UploadFiles enum. Values 4 and 5 map to
            /// different names there. The values this enum declares stop at 5.
            /// </summary>
            public enum eAttachmentType
            {
                BINARY = 0,
                IMAGE = 1,
                TEXT = 2,
                VIDEO = 3,
                BINARY_WITH_THUMBNAIL_DEPRECATED = 4,
                BINARY_WITH_THUMBNAIL = 5
            }

            /// <summary>
            /// Stored in Attachments.MessageType. Its default is 0, ANNOTATION, until a caller
            /// assigns another value.
            /// </summary>
            public enum eMessageType
            {
                ANNOTATION = 0,
                GENERAL = 1,
                PACKAGE = 2
            }
        }
        #endregion //ATTACHMENTS
    }
    #endregion

    #region CONTACTS
    /// <summary>
    /// Contact record for one person. Its colour is a WPF Brush that can be bound directly; plain
    /// auto-properties, no notifications.
    /// </summary>
    public class IndividualContact
    {
        public int ID { get; set; }
        public string name { get; set; }
        public int MessagesWaiting { get; set; }
        public Brush userColour { get; set; }
    }

    /// <summary>
    /// Has the same shape as IndividualContact except that userColour is a string. Nothing here
    /// converts it to a Brush.
    /// </summary>
    public class IAProjectUser
    {
        public int ID { get; set; }
        public string name { get; set; }
        public int MessagesWaiting { get; set; }
        public string userColour { get; set; }
    }

    /// <summary>
    /// Group contact record with an id, a name and a waiting-message count, but no colour.
    /// </summary>
    public class GroupContact
    {
        public int ID { get; set; }
        public string name { get; set; }
        public int MessagesWaiting { get; set; }
    }

    /// <summary>
    /// Wraps an observable list of individual contacts. Item changes come from the collection's own
    /// CollectionChanged. This class's PropertyChanged fires only when the whole collection is
    /// replaced.
    /// </summary>
    public class IndividualContacts : INotifyPropertyChanged
    {
        /// <summary>
        /// Initialised at construction, so contactsList is never null unless a caller assigns null.
        /// </summary>
        private ObservableCollection<IndividualContact> m_individualContacts = new ObservableCollection<IndividualContact>();

        public ObservableCollection<IndividualContact> contactsList
        {
            get
            {
                return m_individualContacts;
            }
            set
            {
                // Compares through the getter, which returns the current field. Assigning the same
                // collection instance raises nothing.
                if (Equals(contactsList, value)) return;
                m_individualContacts = value;
                OnPropertyChanged("contactsList");
            }
        }

        #region EVENTS
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Same local-copy pattern as the other models, so a handler removed concurrently does not
        /// cause a null call.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion //EVENTS
    }
    #endregion

    #region GENERALCHAT
    public partial class GeneralChat : UserControl
    {
        private ChatHistory m_ChatHistory;

        /// <summary>
        /// InitializeComponent loads the control's XAML and connects its named elements. Code in
        /// the constructor must come after this call to use those elements.
        /// </summary>
        public GeneralChat()
        {
            InitializeComponent();
        }
    }
    #endregion
}
