/*
 * Describes one subtitle track as a bindable model that implements INotifyPropertyChanged
 * directly. Each setter compares the new value with the stored one and, only on a difference,
 * stores it and raises PropertyChanged through OnPropertyChanged with the property's name. The
 * properties do not read one another, so each change raises exactly one notification.
 */
namespace CommonControls.Code.MainPlayer.Data
{
    using System;
    using System.ComponentModel;
    using System.Xml.Serialization;
    using Ionic.Zlib;

    public class SubtitleTrackDetails : INotifyPropertyChanged
    {
        public SubtitleTrackDetails()
        {

        }

        #region DetectedLanguage

        private string _DetectedLanguage;
        public string DetectedLanguage
        {
            get
            {
                return _DetectedLanguage;
            }
            set
            {
                // The comparison is ordinal, so values that differ only in letter case count as
                // different.
                if (string.Equals(_DetectedLanguage, value, StringComparison.Ordinal))
                {
                    return;
                }
                _DetectedLanguage = value;
                OnPropertyChanged("DetectedLanguage");
            }
        }
        #endregion DetectedLanguage

        #region TrackNumber

        private int? _TrackNumber;
        /// <summary>
        /// Null stands for no track number. Nullable.Equals treats two nulls as equal and a null
        /// and a number as different, so going from null to 0 still raises a notification.
        /// </summary>
        public int? TrackNumber
        {
            get
            {
                return _TrackNumber;
            }
            set
            {
                if (Nullable.Equals(_TrackNumber, value))
                {
                    return;
                }
                _TrackNumber = value;
                OnPropertyChanged("TrackNumber");
            }
        }
        #endregion TrackNumber

        #region TrackName

        private string _TrackName;
        public string TrackName
        {
            get
            {
                return _TrackName;
            }
            set
            {
                if (string.Equals(_TrackName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _TrackName = value;
                OnPropertyChanged("TrackName");
            }
        }
        #endregion TrackName

        #region fullPath

        private string _fullPath;
        public string fullPath
        {
            get
            {
                return _fullPath;
            }
            set
            {
                if (string.Equals(_fullPath, value, StringComparison.Ordinal))
                {
                    return;
                }
                _fullPath = value;
                OnPropertyChanged("fullPath");
            }
        }
        #endregion fullPath

        #region Selected

        private bool _Selected;
        public bool Selected
        {
            get
            {
                return _Selected;
            }
            set
            {
                if (_Selected == value)
                {
                    return;
                }
                _Selected = value;
                OnPropertyChanged("Selected");
            }
        }
        #endregion Selected

        #region LiveWindowShown

        private bool _LiveWindowShown;
        public bool LiveWindowShown
        {
            get
            {
                return _LiveWindowShown;
            }
            set
            {
                if (_LiveWindowShown == value)
                {
                    return;
                }
                _LiveWindowShown = value;
                OnPropertyChanged("LiveWindowShown");
            }
        }
        #endregion LiveWindowShown

        #region IsVisible

        private bool _IsVisible;
        public bool IsVisible
        {
            get
            {
                return _IsVisible;
            }
            set
            {
                if (_IsVisible == value)
                {
                    return;
                }
                _IsVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }
        #endregion IsVisible

        #region TrackType

        private int _TrackType;
        /// <summary>
        /// Stored as a plain int with no range check, so any value is accepted.
        /// </summary>
        public int TrackType
        {
            get
            {
                return _TrackType;
            }
            set
            {
                if (_TrackType == value)
                {
                    return;
                }
                _TrackType = value;
                OnPropertyChanged("TrackType");
            }
        }
        #endregion TrackType

        #region containsSubtype

        private string _containsSubtype;
        public string containsSubtype
        {
            get
            {
                return _containsSubtype;
            }
            set
            {
                if (string.Equals(_containsSubtype, value, StringComparison.Ordinal))
                {
                    return;
                }
                _containsSubtype = value;
                OnPropertyChanged("containsSubtype");
            }
        }
        #endregion containsSubtype

        #region UserDefinedMetadata

        private string _UserDefinedMetadata;
        public string UserDefinedMetadata
        {
            get
            {
                return _UserDefinedMetadata;
            }
            set
            {
                if (string.Equals(_UserDefinedMetadata, value, StringComparison.Ordinal))
                {
                    return;
                }
                _UserDefinedMetadata = value;
                OnPropertyChanged("UserDefinedMetadata");
            }
        }
        #endregion UserDefinedMetadata

        #region PreprocessedFromEmbeddedTrack

        private bool _PreprocessedFromEmbeddedTrack;
        public bool PreprocessedFromEmbeddedTrack
        {
            get
            {
                return _PreprocessedFromEmbeddedTrack;
            }
            set
            {
                if (_PreprocessedFromEmbeddedTrack == value)
                {
                    return;
                }
                _PreprocessedFromEmbeddedTrack = value;
                OnPropertyChanged("PreprocessedFromEmbeddedTrack");
            }
        }
        #endregion PreprocessedFromEmbeddedTrack

        #region INotifyPropertyChanged

        /// <summary>
        /// Applying the attribute to the event's backing field keeps subscribed listeners out of
        /// binary serialization, so a deserialized copy starts with no subscribers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Virtual, so a subclass can override how notifications are raised; every setter in this
        /// class calls it.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a listener that unsubscribes between the
            // null check and the call cannot turn the field null in between.
            var handler = PropertyChanged;
            if (handler != null)
            {
                // Each call creates new event args holding just the property name, with this
                // object as the sender.
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion INotifyPropertyChanged
    }
}
