/*
 * Describes a package of media assets and their per-asset settings as change-notifying objects
 * that can be written and read with Newtonsoft.Json. AssetPackage holds the open file path, the
 * video assets and the Dolby Vision metadata path. Asset holds each file's path, its derived UNC
 * path, its language, and its subtitle, composition, DCP and M3U8 settings. Every setter returns
 * early when the new value equals the old one; otherwise it stores the value and raises a change
 * for that property, so listeners only see real changes. CompositionData stores a range in frames,
 * samples or seconds and converts it to seconds or to frames on request.
 */
using IXVELIO;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Collections.ObjectModel;
using Newtonsoft.Json;
using IXVELIO.Object;
using IXVELIO.Network;
using IXVELIO.Util;

namespace CommonClass.Data
{
    /// <summary>
    /// OnPropertyChanged comes from the base class. Each setter here calls it with its own property
    /// name, after the new value is stored.
    /// </summary>
    public class AssetPackage : ObjectWithApplyDefaultValue
    {
        #region openFilePath
        private string _openFilePath;
        public string openFilePath
        {
            get { return _openFilePath; }
            set
            {
                // Ordinal comparison is case-sensitive. Changing "clip.mov" to "Clip.mov" counts
                // as a change and raises a notification, while setting null over null returns
                // without one.
                if (string.Equals(_openFilePath, value, StringComparison.Ordinal))
                    return;
                _openFilePath = value;
                OnPropertyChanged("openFilePath");
            }
        }
        #endregion

        #region Video
        #region videos
        /// <summary>
        /// Null until assigned; nothing here creates the collection.
        /// </summary>
        private ObservableCollection<VideoAsset> _video;
        public ObservableCollection<VideoAsset> videos
        {
            get { return _video; }
            set
            {
                // object.Equals compares collection references. A different instance holding the
                // same items still notifies, while items added or removed in place raise nothing
                // through this property.
                if (object.Equals(_video, value))
                    return;
                _video = value;
                OnPropertyChanged("videos");
            }
        }
        #endregion
        #endregion

        #region DolbyVisionMetadataFilePath
        private string _dolbyVisionMetadataFilePath;
        public string dolbyVisionMetadataFilePath
        {
            get
            {
                // When no path is stored but the list has entries, the last entry supplies the
                // value and the list is then cleared. Example: entries a.xml then b.xml give
                // b.xml, and the list becomes null. If that last entry, or its path, is null, the
                // field stays null but the list is still dropped, so later reads return null.
                if (_dolbyVisionMetadataFilePath == null)
                {
                    if (dolbyVisionMetadataFiles != null && dolbyVisionMetadataFiles.Count > 0)
                    {
                        _dolbyVisionMetadataFilePath = dolbyVisionMetadataFiles.LastOrDefault()?.path;
                        // Clears the list through its setter, which raises changes for both the
                        // list and this path while this getter is still running.
                        dolbyVisionMetadataFiles = null;
                    }
                }
                return _dolbyVisionMetadataFilePath;
            }
            set
            {
                if (string.Equals(_dolbyVisionMetadataFilePath, value, StringComparison.Ordinal))
                    return;
                _dolbyVisionMetadataFilePath = value;
                OnPropertyChanged("dolbyVisionMetadataFilePath");
            }
        }
        #endregion

        #region DolbyVisionMetadataFiles
        private List<DolbyVisionMetadataFile> _dolbyVisionMetadataFiles;
        public List<DolbyVisionMetadataFile> dolbyVisionMetadataFiles
        {
            get { return _dolbyVisionMetadataFiles; }
            set
            {
                if (object.Equals(_dolbyVisionMetadataFiles, value))
                    return;
                _dolbyVisionMetadataFiles = value;
                // Also announces the single path, because the path getter reads this list whenever
                // no path is stored yet.
                OnPropertyChanged("dolbyVisionMetadataFilePath");
                OnPropertyChanged("dolbyVisionMetadataFiles");
            }
        }
        #endregion

        #region Asset
        /// <summary>
        /// One media file in the package with its processing settings. Each property follows the
        /// same early-return-then-notify setter pattern.
        /// </summary>
        public class Asset : ObjectWithApplyDefaultValue
        {
            #region enabled
            private bool _enabled;
            /// <summary>
            /// The attribute records true as the default but sets nothing on its own. The bool
            /// field starts false until a value is assigned.
            /// </summary>
            [DefaultValue(true)]
            public bool enabled
            {
                get { return _enabled; }
                set
                {
                    if (_enabled == value)
                        return;
                    _enabled = value;
                    OnPropertyChanged("enabled");
                }
            }
            #endregion

            #region subtitleProperties
            private SubtitleProperties _subtitleProperties;
            public SubtitleProperties subtitleProperties
            {
                get { return _subtitleProperties; }
                set
                {
                    if (object.Equals(_subtitleProperties, value))
                        return;
                    _subtitleProperties = value;
                    OnPropertyChanged("subtitleProperties");
                }
            }

            /// <summary>
            /// Subtitle settings; the one value is an optional SCC frame rate, null when not given.
            /// </summary>
            public class SubtitleProperties
            {

                #region SCCFrameRate
                public double? SCCFrameRate { get; set; }
                #endregion

                /// <summary>
                /// Copy constructor. A null argument yields an instance with a null frame rate
                /// rather than throwing.
                /// </summary>
                public SubtitleProperties(SubtitleProperties subtitlePropertiesToCopy)
                {
                    if (subtitlePropertiesToCopy != null)
                    {
                        SCCFrameRate = subtitlePropertiesToCopy.SCCFrameRate;
                    }
                }

                /// <summary>
                /// Unlike the constructor, maps null to null, so an absent value can be cloned
                /// without creating an empty one.
                /// </summary>
                public static SubtitleProperties Clone(SubtitleProperties subtitlePropertiesToCopy)
                {
                    if (subtitlePropertiesToCopy == null)
                    {
                        return null;
                    }
                    else
                    {
                        return new SubtitleProperties(subtitlePropertiesToCopy);
                    }
                }
            }
            #endregion

            #region path
            private string m_sPath;
            public string path
            {
                get
                { return m_sPath; }
                set
                {
                    if(string.Equals(m_sPath, value, StringComparison.Ordinal))
                        return;
                    m_sPath = value;
                    OnPropertyChanged("path");

                    // Every real change of path recomputes unc_path through PathHelper, after the
                    // path change is raised. A value written to unc_path directly is replaced the
                    // next time path changes, and it survives only if path is set to the same
                    // string again.
                    unc_path = PathHelper.GetUNCPathAndCheckValidity(m_sPath);
                }
            }
            #endregion

            #region unc_path
            private string _unc_path;
            public string unc_path
            {
                get { return _unc_path; }
                set
                {
                    if (string.Equals(_unc_path, value, StringComparison.Ordinal))
                        return;
                    _unc_path = value;
                    OnPropertyChanged("unc_path");
                }
            }
            #endregion

            #region encryptedKey
            private string _encryptedKey;
            /// <summary>
            /// JsonIgnore keeps the key out of Newtonsoft.Json output and input. It is not written
            /// with the package, stays null after the package is read back, and has to be set again
            /// at run time.
            /// </summary>
            [JsonIgnore]
            public string encryptedKey
            {
                get { return _encryptedKey; }
                set
                {
                    if (string.Equals(_encryptedKey, value, StringComparison.Ordinal))
                        return;
                    _encryptedKey = value;
                    OnPropertyChanged("encryptedKey");
                }
            }
            #endregion

            #region compositionData
            private CompositionData _compositionData;
            public CompositionData compositionData
            {
                get { return _compositionData; }
                set
                {
                    if (object.Equals(_compositionData, value))
                        return;
                    _compositionData = value;
                    OnPropertyChanged("compositionData");
                }
            }

            /// <summary>
            /// Describes a segment of the asset by a start and a length. valueType decides whether
            /// entryPoint and duration hold the range as counts at editRate, or whether
            /// entryPointInSeconds and durationInSeconds hold it.
            /// </summary>
            public class CompositionData : ObjectWithApplyDefaultValue
            {
                #region SegmentIndex
                private int _SegmentIndex;
                public int SegmentIndex
                {
                    get { return _SegmentIndex; }
                    set
                    {
                        if (_SegmentIndex == value)
                            return;
                        _SegmentIndex = value;
                        OnPropertyChanged("SegmentIndex");
                    }
                }
                #endregion

                #region SequenceIndex
                private int _SequenceIndex;
                public int SequenceIndex
                {
                    get { return _SequenceIndex; }
                    set
                    {
                        if (_SequenceIndex == value)
                            return;
                        _SequenceIndex = value;
                        OnPropertyChanged("SequenceIndex");
                    }
                }
                #endregion

                #region entryPoint
                private long _entryPoint;
                public long entryPoint
                {
                    get { return _entryPoint; }
                    set
                    {
                        if (_entryPoint == value)
                            return;
                        _entryPoint = value;
                        OnPropertyChanged("entryPoint");
                    }
                }
                #endregion

                #region duration
                private long _duration;
                public long duration
                {
                    get { return _duration; }
                    set
                    {
                        if (_duration == value)
                            return;
                        _duration = value;
                        OnPropertyChanged("duration");
                    }
                }
                #endregion

                #region editRate (but can be frameRate)
                private double? _editRate;
                public double? editRate
                {
                    get { return _editRate; }
                    set
                    {
                        if (object.Equals(_editRate, value))
                            return;
                        _editRate = value;
                        OnPropertyChanged("editRate");
                    }
                }
                #endregion

                #region valueType
                private ValueType _valueType;
                /// <summary>
                /// FRAME is the first enum member. The field's zero value therefore already equals
                /// this default, even if nothing applies the attribute.
                /// </summary>
                [DefaultValue(ValueType.FRAME)]
                public ValueType valueType
                {
                    get { return _valueType; }
                    set
                    {
                        if (_valueType == value)
                            return;
                        _valueType = value;
                        OnPropertyChanged("valueType");
                    }
                }
                #endregion

                #region entryPointInSeconds
                private double? _entryPointInSeconds;
                public double? entryPointInSeconds
                {
                    get { return _entryPointInSeconds; }
                    set
                    {
                        if (object.Equals(_entryPointInSeconds, value))
                            return;
                        _entryPointInSeconds = value;
                        OnPropertyChanged("entryPointInSeconds");
                    }
                }
                #endregion

                #region durationInSeconds
                private double? _durationInSeconds;
                public double? durationInSeconds
                {
                    get { return _durationInSeconds; }
                    set
                    {
                        if (object.Equals(_durationInSeconds, value))
                            return;
                        _durationInSeconds = value;
                        OnPropertyChanged("durationInSeconds");
                    }
                }
                #endregion

                /// <summary>
                /// Returns start and length in seconds, or null when an input is missing. FRAME and
                /// NO_OF_SAMPLES both need editRate and convert their counts through VideoMaths,
                /// while IN_TIME_SECONDS copies the seconds fields as they are.
                /// </summary>
                public ValueInTimeSeconds GetValueInTimeSeconds()
                {
                    double? startTime = null;
                    double? duration = null;

                    if (valueType == ValueType.FRAME || valueType == ValueType.NO_OF_SAMPLES)
                    {
                        if (!editRate.HasValue)
                            return null;

                        startTime = VideoMaths.GetTimeInSecondsFromEditRateAndNoOfDataPack(editRate.Value, entryPoint);
                        duration = VideoMaths.GetTimeInSecondsFromEditRateAndNoOfDataPack(editRate.Value, this.duration);
                    }
                    else if (valueType == ValueType.IN_TIME_SECONDS)
                    {
                        // Either seconds field may be null on its own. The check below then turns
                        // a half-filled range into null rather than a partial result.
                        if (entryPointInSeconds.HasValue)
                            startTime = (double)entryPointInSeconds.Value; // convert from double? to double

                        if (durationInSeconds.HasValue)
                            duration = (double)durationInSeconds.Value; // convert from double? to double
                    }

                    // Also catches a valueType outside the three named members, since that case
                    // leaves both values null.
                    if (!startTime.HasValue || !duration.HasValue)
                        return null;

                    return new ValueInTimeSeconds()
                    {
                        startTime = (double)startTime.Value, 
                        duration = (double)duration.Value
                    };
                }

                /// <summary>
                /// Plain result holder; it is only created when both values are known.
                /// </summary>
                public class ValueInTimeSeconds
                {
                    public double startTime { get; set; }
                    public double duration { get; set; }
                }

                /// <summary>
                /// Returns start and length in frames, or null. FRAME needs neither rate,
                /// NO_OF_SAMPLES needs both editRate and frameRate, and IN_TIME_SECONDS needs only
                /// frameRate. Results are not rounded and can be fractional.
                /// </summary>
                public ValueInFrames GetValueInFrames(double? frameRate = null)
                {
                    double? startFrame = null;
                    double? duration = null;

                    if (valueType == ValueType.FRAME)
                    {
                        // The stored counts are returned unchanged, so editRate and any frameRate
                        // passed in are ignored for this type.
                        startFrame = entryPoint;
                        duration = this.duration;
                    }
                    else if (valueType == ValueType.NO_OF_SAMPLES)
                    {
                        if (!editRate.HasValue)
                            return null;

                        if (!frameRate.HasValue)
                            return null;

                        // Samples are first converted to seconds at editRate and then multiplied
                        // by the target frame rate. frameRate has already been checked for null,
                        // so the lifted multiplication cannot yield null here.
                        startFrame = frameRate * VideoMaths.GetTimeInSecondsFromEditRateAndNoOfDataPack(editRate.Value, entryPoint);
                        duration = frameRate * VideoMaths.GetTimeInSecondsFromEditRateAndNoOfDataPack(editRate.Value, this.duration);
                    }
                    else if (valueType == ValueType.IN_TIME_SECONDS)
                    {
                        if (!frameRate.HasValue)
                            return null;

                        // Example: a 2.5 s entry and a 10 s duration at frameRate 24 give start 60
                        // and duration 240. At 29.97 the start becomes 74.925 and is kept as is.
                        if (entryPointInSeconds.HasValue)
                            startFrame = frameRate * (double)entryPointInSeconds.Value; // convert from double? to double

                        if (durationInSeconds.HasValue)
                            duration = frameRate * (double)durationInSeconds.Value; // convert from double? to double
                    }

                    if (!startFrame.HasValue || !duration.HasValue)
                        return null;

                    return new ValueInFrames()
                    {
                        start = (double)startFrame.Value,
                        duration = (double)duration.Value
                    };
                }

                public class ValueInFrames
                {
                    public double start { get; set; }
                    public double duration { get; set; }
                }

                /// <summary>
                /// Chooses which CompositionData fields carry the range, and therefore which branch
                /// both conversion methods take.
                /// </summary>
                public enum ValueType
                {
                    FRAME,
                    NO_OF_SAMPLES,
                    IN_TIME_SECONDS,
                }
            }
            #endregion

            #region dcpData
            private DCPData _dcpData;
            public DCPData dcpData
            {
                get { return _dcpData; }
                set
                {
                    if (object.Equals(_dcpData, value))
                        return;
                    _dcpData = value;
                    OnPropertyChanged("dcpData");
                }
            }

            /// <summary>
            /// Implements INotifyPropertyChanged itself instead of deriving from
            /// ObjectWithApplyDefaultValue, with the same early-return setters as the other types
            /// here.
            /// </summary>
            public class DCPData : INotifyPropertyChanged
            {
                #region cplID
                private string _cplID;
                public string cplID
                {
                    get { return _cplID; }
                    set
                    {
                        if (string.Equals(_cplID, value, StringComparison.Ordinal))
                            return;
                        _cplID = value;
                        OnPropertyChanged("cplID");
                    }
                }
                #endregion

                #region keyID
                private string _keyID;
                public string keyID
                {
                    get { return _keyID; }
                    set
                    {
                        if (string.Equals(_keyID, value, StringComparison.Ordinal))
                            return;
                        _keyID = value;
                        OnPropertyChanged("keyID");
                    }
                }
                #endregion

                #region INotifyPropertyChanged
                /// <summary>
                /// NonSerialized excludes the subscriber list from field-based serialization.
                /// </summary>
                [NonSerialized]
                private PropertyChangedEventHandler _PropertyChangedEventHandler;
                public event PropertyChangedEventHandler PropertyChanged
                {
                    add
                    {
                        PropertyChangedEventHandler prev;
                        PropertyChangedEventHandler next;

                        // Lock-free update: read the current delegate, build the combined one, and
                        // publish it only if no other thread replaced the field in the meantime.
                        // Otherwise it retries with the newer value, so concurrent subscriptions
                        // are never lost.
                        do
                        {
                            prev = _PropertyChangedEventHandler;
                            next = (PropertyChangedEventHandler)Delegate.Combine(prev, value);
                        } while (System.Threading.Interlocked.CompareExchange(ref _PropertyChangedEventHandler, next, prev) != prev);
                    }
                    remove
                    {
                        PropertyChangedEventHandler prev;
                        PropertyChangedEventHandler next;

                        // Mirrors the add loop. Removing a handler that was never added leaves the
                        // delegate as it was.
                        do
                        {
                            prev = _PropertyChangedEventHandler;
                            next = (PropertyChangedEventHandler)Delegate.Remove(prev, value);
                        } while (System.Threading.Interlocked.CompareExchange(ref _PropertyChangedEventHandler, next, prev) != prev);
                    }
                }

                public virtual void OnPropertyChanged(string propertyName)
                {
                    // Reads the field once into a local. A handler removed on another thread
                    // between the check and the call then cannot leave a null delegate to invoke.
                    PropertyChangedEventHandler handler = _PropertyChangedEventHandler;
                    if (handler != null)
                        handler(this, new PropertyChangedEventArgs(propertyName));
                }
                #endregion
            }
            #endregion

            #region type
            public enum Type
            {
                VIDEO,
                AUDIO,
                SUBTITLE
            }
            #endregion

            #region FileDoesNotExist
            private bool _FileDoesNotExist;
            public bool FileDoesNotExist
            {
                get { return _FileDoesNotExist; }
                set
                {
                    if (_FileDoesNotExist == value)
                        return;
                    _FileDoesNotExist = value;
                    OnPropertyChanged("FileDoesNotExist");
                }
            }
            #endregion

            #region forceSubtitleDeepScan
            private bool _forceSubtitleDeepScan;
            public bool forceSubtitleDeepScan
            {
                get
                {
                    return _forceSubtitleDeepScan;
                }
                set
                {
                    if (_forceSubtitleDeepScan == value)
                        return;
                    _forceSubtitleDeepScan = value;
                    OnPropertyChanged("forceSubtitleDeepScan");
                }
            }
            #endregion

            #region lang
            string _lang;
            public string lang
            {
                get { return _lang; }
                set
                {
                    if (string.Equals(_lang, value, StringComparison.Ordinal))
                        return;
                    _lang = value;
                    OnPropertyChanged("lang");
                }
            }
            #endregion

            #region m3u8Data
            private M3U8Data _m3u8Data;
            public M3U8Data m3u8Data
            {
                get
                {
                    return _m3u8Data;
                }
                set
                {
                    if (object.Equals(_m3u8Data, value))
                        return;
                    _m3u8Data = value;
                    OnPropertyChanged("m3u8Data");
                }
            }   

            /// <summary>
            /// Settings named after M3U8 playlist attributes: a name plus auto-select, forced and
            /// default flags, with the same change notification as DCPData.
            /// </summary>
            public class M3U8Data : INotifyPropertyChanged
            {
                #region name
                private string _name;
                public string name
                {
                    get { return _name; }
                    set
                    {
                        if (string.Equals(_name, value, StringComparison.Ordinal))
                            return;
                        _name = value;
                        OnPropertyChanged("name");
                    }
                }
                #endregion

                #region isAutoSelect
                private bool _isAutoSelect;
                public bool isAutoSelect
                {
                    get { return _isAutoSelect; }
                    set
                    {
                        if (_isAutoSelect == value)
                            return;
                        _isAutoSelect = value;
                        OnPropertyChanged("isAutoSelect");
                    }
                }
                #endregion

                #region isForced
                private bool _isForced;
                public bool isForced
                {
                    get { return _isForced; }
                    set
                    {
                        if (_isForced == value)
                            return;
                        _isForced = value;
                        OnPropertyChanged("isForced");
                    }
                }
                #endregion

                #region isDefault
                private bool _isDefault;
                public bool isDefault
                {
                    get { return _isDefault; }
                    set
                    {
                        if (_isDefault == value)
                            return;
                        _isDefault = value;
                        OnPropertyChanged("isDefault");
                    }
                }
                #endregion

                public M3U8Data Clone()
                {
                    // Copies through the CloneByJsonSerialization extension and casts the result
                    // back to M3U8Data, giving an instance separate from this one.
                    return ((object)this).CloneByJsonSerialization<M3U8Data>();
                }

                #region INotifyPropertyChanged
                [NonSerialized]
                private PropertyChangedEventHandler _PropertyChangedEventHandler;
                /// <summary>
                /// Same lock-free add and remove loops as in DCPData.
                /// </summary>
                public event PropertyChangedEventHandler PropertyChanged
                {
                    add
                    {
                        PropertyChangedEventHandler prev;
                        PropertyChangedEventHandler next;

                        do
                        {
                            prev = _PropertyChangedEventHandler;
                            next = (PropertyChangedEventHandler)Delegate.Combine(prev, value);
                        } while (System.Threading.Interlocked.CompareExchange(ref _PropertyChangedEventHandler, next, prev) != prev);
                    }
                    remove
                    {
                        PropertyChangedEventHandler prev;
                        PropertyChangedEventHandler next;

                        do
                        {
                            prev = _PropertyChangedEventHandler;
                            next = (PropertyChangedEventHandler)Delegate.Remove(prev, value);
                        } while (System.Threading.Interlocked.CompareExchange(ref _PropertyChangedEventHandler, next, prev) != prev);
                    }
                }

                public virtual void OnPropertyChanged(string propertyName)
                {
                    // Local copy for the same reason as in DCPData: a concurrent removal cannot
                    // null the delegate between the check and the call.
                    PropertyChangedEventHandler handler = _PropertyChangedEventHandler;
                    if (handler != null)
                        handler(this, new PropertyChangedEventArgs(propertyName));
                }
                #endregion
            }
            #endregion

            #region fileSequenceIdentifier
            private string _fileSequenceIdentifier;
            public string fileSequenceIdentifier
            {
                get { return _fileSequenceIdentifier; }
                set
                {
                    if (string.Equals(_fileSequenceIdentifier, value, StringComparison.Ordinal))
                        return;
                    _fileSequenceIdentifier = value;
                    OnPropertyChanged("fileSequenceIdentifier");
                }
            }
            #endregion
        }
        #endregion

        #region VideoAsset
        /// <summary>
        /// Adds no members. The package's videos collection holds this type, and every property
        /// comes from Asset.
        /// </summary>
        public class VideoAsset : Asset
        {
        }
        #endregion

        #region DolbyVisionMetadataFile
        /// <summary>
        /// One entry of dolbyVisionMetadataFiles. Only its path is read, and only for the last
        /// entry, when the package path is filled in lazily.
        /// </summary>
        public class DolbyVisionMetadataFile : ObjectWithApplyDefaultValue
        {
            #region path
            private string _path;
            public string path
            {
                get { return _path; }
                set
                {
                    if (string.Equals(_path, value, StringComparison.Ordinal))
                        return;
                    _path = value;
                    OnPropertyChanged("path");
                }
            }
            #endregion
        }
        #endregion
    }
}
