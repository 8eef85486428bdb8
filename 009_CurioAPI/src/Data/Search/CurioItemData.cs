/*
 * Holds one search hit's item metadata together with download and proxy state, and raises
 * PropertyChanged whenever a property actually changes. Every setter first compares the incoming
 * value with its backing field and returns early on a match, so listeners hear only real changes
 * and re-assigning the same value is silent. Strings compare ordinally, value types by ==, and the
 * nested MediaInfo and Thumbnail objects through object.Equals, which for those classes as shown
 * is reference equality. Each change notice carries the property's own name, such as "_id", not
 * the backing field's name.
 */
using System.ComponentModel;

namespace CurioAPI.Data.Search
{
    public class CurioItemData : INotifyPropertyChanged
    {
        /// <summary>
        /// Backing fields: each is written only inside its matching setter, so writing a field
        /// directly from new code here would skip the change notice.
        /// </summary>
        private string _itemId;
        private long _fileSize;
        private string _gmItemType;
        private string _lastHarvested;
        private string _lastModified;
        private string _locationId;
        private string _locationKind;
        private string _locationName;
        private MediaInfo _mediainfo;
        private string _mimeType;
        private string _name;
        private string _stowContainerId;
        private string _stowUrl;
        private Thumbnail _thumbnail;

        /// <summary>
        /// Download state. DownloadedState is a bool?, so it has three values: null, false and
        /// true, each distinct to the setter's == check.
        /// </summary>
        private bool _downloading;
        private string _downloadProgress;
        private string _downloadTextStatus;
        private bool? _downloadedState;
        private string _downloadedLocation;

        private bool _isProxy;
        private string _proxyExt;

        /// <summary>
        /// _id reads and writes _itemId, and its notice is raised as "_id". Because the comparison
        /// is ordinal, replacing "abc" with "ABC" counts as a change and raises, while replacing
        /// null with null does not.
        /// </summary>
        public string _id {
            get { return _itemId; }
            set {
                if (string.Equals(_itemId, value, System.StringComparison.Ordinal))
                    return;
                _itemId = value;
                OnPropertyChanged(nameof(_id));
            }
        }

        /// <summary>
        /// file_size is a long compared with ==, so setting 0 on a fresh instance raises nothing,
        /// because the default is already 0.
        /// </summary>
        public long file_size {
            get { return _fileSize; }
            set {
                if (_fileSize == value)
                    return;
                _fileSize = value;
                OnPropertyChanged(nameof(file_size));
            }
        }

        public string gm_item_type {
            get { return _gmItemType; }
            set {
                if (string.Equals(_gmItemType, value, System.StringComparison.Ordinal))
                    return;
                _gmItemType = value;
                OnPropertyChanged(nameof(gm_item_type));
            }
        }

        public string last_harvested {
            get { return _lastHarvested; }
            set {
                if (string.Equals(_lastHarvested, value, System.StringComparison.Ordinal))
                    return;
                _lastHarvested = value;
                OnPropertyChanged(nameof(last_harvested));
            }
        }

        public string last_modified {
            get { return _lastModified; }
            set {
                if (string.Equals(_lastModified, value, System.StringComparison.Ordinal))
                    return;
                _lastModified = value;
                OnPropertyChanged(nameof(last_modified));
            }
        }

        public string location_id {
            get { return _locationId; }
            set {
                if (string.Equals(_locationId, value, System.StringComparison.Ordinal))
                    return;
                _locationId = value;
                OnPropertyChanged(nameof(location_id));
            }
        }

        public string location_kind {
            get { return _locationKind; }
            set {
                if (string.Equals(_locationKind, value, System.StringComparison.Ordinal))
                    return;
                _locationKind = value;
                OnPropertyChanged(nameof(location_kind));
            }
        }

        public string location_name {
            get { return _locationName; }
            set {
                if (string.Equals(_locationName, value, System.StringComparison.Ordinal))
                    return;
                _locationName = value;
                OnPropertyChanged(nameof(location_name));
            }
        }

        /// <summary>
        /// Compared through object.Equals. MediaInfo does not override it, so only assigning a
        /// different instance raises here; changing audio or Video inside the current instance
        /// notifies only that MediaInfo's own listeners.
        /// </summary>
        public MediaInfo mediainfo {
            get { return _mediainfo; }
            set {
                if (Equals(_mediainfo, value))
                    return;
                _mediainfo = value;
                OnPropertyChanged(nameof(mediainfo));
            }
        }

        public string mime_type {
            get { return _mimeType; }
            set {
                if (string.Equals(_mimeType, value, System.StringComparison.Ordinal))
                    return;
                _mimeType = value;
                OnPropertyChanged(nameof(mime_type));
            }
        }

        public string name {
            get { return _name; }
            set {
                if (string.Equals(_name, value, System.StringComparison.Ordinal))
                    return;
                _name = value;
                OnPropertyChanged(nameof(name));
            }
        }

        public string stow_container_id {
            get { return _stowContainerId; }
            set {
                if (string.Equals(_stowContainerId, value, System.StringComparison.Ordinal))
                    return;
                _stowContainerId = value;
                OnPropertyChanged(nameof(stow_container_id));
            }
        }

        public string stow_url {
            get { return _stowUrl; }
            set {
                if (string.Equals(_stowUrl, value, System.StringComparison.Ordinal))
                    return;
                _stowUrl = value;
                OnPropertyChanged(nameof(stow_url));
            }
        }

        /// <summary>
        /// Same rule as mediainfo: Thumbnail uses reference equality, so edits to its width, path
        /// or images raise on the Thumbnail itself and not on this item.
        /// </summary>
        public Thumbnail thumbnail {
            get { return _thumbnail; }
            set {
                if (Equals(_thumbnail, value))
                    return;
                _thumbnail = value;
                OnPropertyChanged(nameof(thumbnail));
            }
        }

        // Downloading
        public bool Downloading {
            get { return _downloading; }
            set {
                if (_downloading == value)
                    return;
                _downloading = value;
                OnPropertyChanged(nameof(Downloading));
            }
        }

        /// <summary>
        /// Progress is kept as a string, so an update raises only when the text changes: going from
        /// "50" to "50" is silent.
        /// </summary>
        public string DownloadProgress {
            get { return _downloadProgress; }
            set {
                if (string.Equals(_downloadProgress, value, System.StringComparison.Ordinal))
                    return;
                _downloadProgress = value;
                OnPropertyChanged(nameof(DownloadProgress));
            }
        }

        // Download Status Text
        public string DownloadTextStatus {
            get { return _downloadTextStatus; }
            set {
                if (string.Equals(_downloadTextStatus, value, System.StringComparison.Ordinal))
                    return;
                _downloadTextStatus = value;
                OnPropertyChanged(nameof(DownloadTextStatus));
            }
        }

        /// <summary>
        /// bool? uses lifted ==, so changing null to false raises, while false to false or null to
        /// null does not.
        /// </summary>
        public bool? DownloadedState {
            get { return _downloadedState; }
            set {
                if (_downloadedState == value)
                    return;
                _downloadedState = value;
                OnPropertyChanged(nameof(DownloadedState));
            }
        }

        public string DownloadedLocation {
            get { return _downloadedLocation; }
            set {
                if (string.Equals(_downloadedLocation, value, System.StringComparison.Ordinal))
                    return;
                _downloadedLocation = value;
                OnPropertyChanged(nameof(DownloadedLocation));
            }
        }

        public bool IsProxy {
            get { return _isProxy; }
            set {
                if (_isProxy == value)
                    return;
                _isProxy = value;
                OnPropertyChanged(nameof(IsProxy));
            }
        }

        // Proxy Extensioon
        public string ProxyExt {
            get { return _proxyExt; }
            set {
                if (string.Equals(_proxyExt, value, System.StringComparison.Ordinal))
                    return;
                _proxyExt = value;
                OnPropertyChanged(nameof(ProxyExt));
            }
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Raised synchronously on the thread that ran the setter, so every handler has finished
        /// before the setter returns.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Copies the delegate to a local before the null check, so a handler removed on another
        /// thread between the check and the call cannot leave a null to invoke. The method is
        /// public and virtual, so callers and subclasses may raise a notice for any name, even one
        /// that no property has.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
