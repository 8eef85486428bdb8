/*
 * Holds a playlist as a path plus an observable list of items, where each item is an asset package
 * with a description and playing and expanded flags that raise change notifications for binding.
 * Each item also owns an ExternalData holder that links it to a project and a source asset
 * package. That holder is excluded from Newtonsoft JSON and is created the first time it is read.
 * Clone hands the copying to the CloneByJsonSerialization helper.
 */
using System.ComponentModel;
using Newtonsoft.Json;
using System;
using Newtonsoft.Json.Serialization;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.Object;
using System.Collections.ObjectModel;
using System.DirectoryServices.AccountManagement;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.Playlist
{
    /// <summary>
    /// Marker attribute with no members; its only effect is the tag it places on a property such as
    /// uuid.
    /// </summary>
    public class JsonIgnoreWhenSaveAsFileAttribute : Attribute
    {

    }

    /// <summary>
    /// Every setter in this class and its nested types returns early when the value is unchanged,
    /// so bindings are notified only of real changes.
    /// </summary>
    public class Playlist : ObjectWithApplyDefaultValue
    {
        public string path
        {
            get
            {
                return _path; 
            }
            set
            {
                // Ordinal comparison is case-sensitive: changing "a.mp4" to "A.mp4" counts as a
                // change and raises path.
                if (string.Equals(_path, value, StringComparison.Ordinal))
                {
                    return;
                }
                _path = value;
                OnPropertyChanged(nameof(path));
            }
        }
        string _path;
        public ObservableCollection<PlaylistItem> datas
        {
            get
            {
                return _datas;
            }
            set
            {
                // Static Equals uses reference identity unless the type overrides it, so assigning
                // a different collection with the same items still raises datas. Adding or
                // removing items raises only the collection's own CollectionChanged.
                if (Equals(_datas, value))
                {
                    return;
                }
                _datas = value;
                OnPropertyChanged(nameof(datas));
            }
        }
        ObservableCollection<PlaylistItem> _datas;

        public Playlist()
        {
            // Starts with an empty list so callers can add items without a null check.
            datas = new ObservableCollection<PlaylistItem>();
        }




        public class PlaylistItem : AssetPackage
        {
            /// <summary>
            /// Generated once per instance as the fixed prefix followed by a new 36-character GUID
            /// string; with no setter, it cannot be reassigned after construction.
            /// </summary>
            [JsonIgnoreWhenSaveAsFile]
            public string uuid { get; } = "PlaylistItem_" + Guid.NewGuid().ToString();

            public string description
            {
                get
                {
                    return _description;
                }
                set
                {
                    if (string.Equals(_description, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    _description = value;
                    OnPropertyChanged(nameof(description));
                }
            }
            string _description;

            public bool isPlaying
            {
                get
                {
                    return _isPlaying;
                }
                set
                {
                    if (_isPlaying == value)
                    {
                        return;
                    }
                    _isPlaying = value;
                    OnPropertyChanged(nameof(isPlaying));
                }
            }
            bool _isPlaying;
            

            /// <summary>
            /// Private backing property; a real change raises notifications for both the public
            /// externalData name and this name.
            /// </summary>
            ExternalData _externalData
            {
                get
                {
                    return __externalData;
                }
                set
                {
                    if (Equals(__externalData, value))
                    {
                        return;
                    }
                    __externalData = value;
                    OnPropertyChanged(nameof(externalData));
                    OnPropertyChanged(nameof(_externalData));
                }
            }
            ExternalData __externalData;
            /// <summary>
            /// The getter creates an empty ExternalData on first access, so reading this property
            /// never yields null.
            /// </summary>
            [JsonIgnore]
            public ExternalData externalData
            {
                get
                {
                    if (_externalData == null)
                    {
                        _externalData = new ExternalData();
                    }
                    return _externalData;
                }
                set
                {
                    // The comparison goes through the getter, which may first create an empty
                    // instance. Assigning null still stores null, and the next read replaces it
                    // with a fresh empty holder. On a real change, listeners receive externalData
                    // twice: once from the private setter and once here.
                    if (Equals(externalData, value))
                    {
                        return;
                    }
                    _externalData = value;
                    OnPropertyChanged(nameof(externalData));
                }
            }
            /// <summary>
            /// Link data for an item: the project it belongs to and the asset package it came from,
            /// each with its own change notification.
            /// </summary>
            public class ExternalData : INotifyPropertyChanged
            {
                public PersonalProjectDetails project
                {
                    get
                    {
                        return _project;
                    }
                    set
                    {
                        if (Equals(_project, value))
                        {
                            return;
                        }
                        _project = value;
                        OnPropertyChanged(nameof(ExternalData.project));
                    }
                }
                PersonalProjectDetails _project;
                public AssetPackage originAssetPackage
                {
                    get
                    {
                        return _originAssetPackage;
                    }
                    set
                    {
                        if (Equals(_originAssetPackage, value))
                        {
                            return;
                        }
                        _originAssetPackage = value;
                        OnPropertyChanged(nameof(ExternalData.originAssetPackage));
                    }
                }
                AssetPackage _originAssetPackage;

                #region INotify Events

                [field: NonSerialized]
                public event PropertyChangedEventHandler PropertyChanged;
                public virtual void OnPropertyChanged(string propertyName)
                {
                    PropertyChangedEventHandler handler = PropertyChanged;
                    if (handler != null)
                    {
                        handler(this, new PropertyChangedEventArgs(propertyName));
                    }
                }
                #endregion
            }

            public bool isExpanded
            {
                get
                {
                    return _isExpanded;
                }
                set
                {
                    if (_isExpanded == value)
                    {
                        return;
                    }
                    _isExpanded = value;
                    OnPropertyChanged(nameof(isExpanded));
                }
            }
            bool _isExpanded;



        }


        /// <summary>
        /// new playlist
        /// </summary>
        /// <returns></returns>
        public Playlist Clone()
        {
            if (this == null)
                return null;
            // The copy is produced by CloneByJsonSerialization and returned typed as Playlist.
            return this.CloneByJsonSerialization<Playlist>();

        }

    }
}
