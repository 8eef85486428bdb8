/*
 * Nested data classes of the AXPlayerWrapper partial class that hold player state for data
 * binding: loudness results, loudness channel mappings, timecode and audio track lists, audio
 * channel lists, screen adapter availability, target-display values and an image overlay's
 * settings. Nearly every property setter compares the new value with the stored one and raises
 * PropertyChanged only when they differ, so listeners hear about real changes only. Loudness keeps
 * one whole-file result next to a Live object whose list of results exposes its last entry as a
 * computed property. ScreenAdapters builds a fixed set of eight entries up front, and
 * RefreshAdapters only flips their availability flags. Range and DefaultValue attributes record
 * limits and defaults as metadata; the setters shown do not check them.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using IXVELIO.DataTypeHandle;
using System.Linq;
using IXVELIO.Object;
using AxIrisVideoPlayerLib;

#pragma warning disable CS0162 // Unreachable code detected
namespace CommonControls.Code.MainPlayer.Data
{
    public partial class AXPlayerWrapper : ObjectWithApplyDefaultValue, INotifyPropertyChanged
    {
        public partial class AudioWaveformLoudnessLevelsJsonResult
        {
            public partial class Track
            {
                /// <summary>
                /// One peak reading tied to a channel number. Because the setter compares doubles
                /// with ==, assigning NaN when NaN is already stored still raises the notification,
                /// since NaN never compares equal to itself.
                /// </summary>
                public class PeakValue : ObjectWithApplyDefaultValue
                {
                    private int _channel;
                    private double _value;

                    public int channel { get { return _channel; } set { if (_channel == value) return; _channel = value; OnPropertyChanged("channel"); } }
                    public double value { get { return _value; } set { if (_value == value) return; _value = value; OnPropertyChanged("value"); } }
                }
            }
        }

        /// <summary>
        /// Plain public fields with no change notification, so bindings will not refresh when these
        /// values are changed after binding; unique_id is an unsigned 64-bit value.
        /// </summary>
        public class AudioTrackLoudnessParams
        {
            public UInt64 unique_id;
            public string measurement_mode;
            public string speaker_config;
            public int channels;
            public string description;
        }

        /// <summary>
        /// Holds a whole-file loudness result in entire and the running results in live; the
        /// constructor makes sure live is set before any caller reads it.
        /// </summary>
        public class Loudness : ObjectWithNotifyChanges
        {
            private LoudnessData _entire;

            /// <summary>
            /// The static Equals handles null on either side and uses LoudnessData's own Equals
            /// when one is defined, so assigning an equal object raises no notification.
            /// </summary>
            public LoudnessData entire
            { get { return _entire; } set { if (Equals(_entire, value)) return; _entire = value; OnPropertyChanged("entire"); } }

            private Live _live;

            public Live live
            { get { return _live; } set { if (Equals(_live, value)) return; _live = value; OnPropertyChanged("live"); } }

            /// <summary>
            /// Delegating to Clear keeps the starting state and the reset state the same: entire is
            /// null and live has an empty list.
            /// </summary>
            public Loudness()
            {
                Clear();
            }

            /// <summary>
            /// Resets by swapping in a new Live object rather than emptying the old list, so
            /// bindings must follow the live property of this object; anything holding the old Live
            /// instance keeps seeing the old data.
            /// </summary>
            public void Clear()
            {
                entire = null;
                live = new Live();
            }

            public class Live : ObjectWithNotifyChanges
            {
                /// <summary>
                /// Backing list of live results; appending to it in place raises nothing, because
                /// List&lt;T&gt; does not send change notifications.
                /// </summary>
                private List<LoudnessData> _datas;
                /// <summary>
                /// The setter also raises lastLiveData, because that value comes from the list.
                /// Only assigning a new list refreshes bindings to lastLiveData; calling Add on the
                /// current list does not.
                /// </summary>
                public List<LoudnessData> datas
                { get { return _datas; } set { if (Equals(_datas, value)) return; _datas = value; OnPropertyChanged("lastLiveData"); OnPropertyChanged("datas"); } }

                /// <summary>
                /// Returns null when datas.IsNullOrEmpty() is true, and otherwise the final
                /// element. For example, a list holding three results returns the third one.
                /// </summary>
                public LoudnessData lastLiveData
                {
                    get
                    {
                        if (datas.IsNullOrEmpty())
                            return null;

                        return datas.Last();
                    }
                }

                /// <summary>
                /// Starting with an empty list means lastLiveData gives null instead of failing
                /// until the first result is stored.
                /// </summary>
                public Live()
                {
                    datas = new List<LoudnessData>();
                }
            }
        }

        /// <summary>
        /// Attaches a symbol string to whatever it decorates. With no AttributeUsage declared, it
        /// can be placed on any target, at most once per member.
        /// </summary>
        public class LoudnessChannelSymbolAttribute : Attribute
        {
            public string Symbol { get; set; }
            public LoudnessChannelSymbolAttribute(string inSymbol)
            {
                Symbol = inSymbol;
            }
        }

        /// <summary>
        /// Pairs a loudness channel name with a channel number only, with no track number; compare
        /// LoudnessChannelLayoutMapping below.
        /// </summary>
        public class LoudnessChannelMappingDataOnly : ObjectWithApplyDefaultValue
        {
            private AXPlayerWrapper.LoudnessChannelName _channelName;
            public AXPlayerWrapper.LoudnessChannelName channelName
            {
                get { return _channelName; }
                set
                {
                    if (_channelName == value)
                        return;
                    _channelName = value;
                    OnPropertyChanged("channelName");
                }
            }

            private int _channelNumber;
            /// <summary>
            /// Metadata allows channel numbers 0 to 1023, which is 1024 values; the setter accepts
            /// any int.
            /// </summary>
            [Range(0, 1023), DefaultValue(0)]
            public int channelNumber
            {
                get { return _channelNumber; }
                set
                {
                    if (_channelNumber == value)
                        return;
                    _channelNumber = value;
                    OnPropertyChanged("channelNumber");
                }
            }
        }

        /// <summary>
        /// Maps a loudness channel name to a particular track and a channel within that track; both
        /// numbers notify on change.
        /// </summary>
        public class LoudnessChannelLayoutMapping : ObjectWithApplyDefaultValue
        {
            private AXPlayerWrapper.LoudnessChannelName _channelName;
            public AXPlayerWrapper.LoudnessChannelName channelName
            {
                get { return _channelName; }
                set
                {
                    if (_channelName == value)
                        return;
                    _channelName = value;
                    OnPropertyChanged("channelName");
                }
            }

            private int _trackNumber;
            /// <summary>
            /// Unlike the 0 to 1023 limit on LoudnessChannelMappingDataOnly, both numbers here are
            /// declared open up to Int32.MaxValue.
            /// </summary>
            [DefaultValue(0), Range(0, Int32.MaxValue)]
            public int trackNumber
            {
                get { return _trackNumber; }
                set
                {
                    if (_trackNumber == value)
                        return;
                    _trackNumber = value;
                    OnPropertyChanged("trackNumber");
                }
            }

            private int _channelNumber;
            [Range(0, Int32.MaxValue), DefaultValue(0)]
            public int channelNumber
            {
                get { return _channelNumber; }
                set
                {
                    if (_channelNumber == value)
                        return;
                    _channelNumber = value;
                    OnPropertyChanged("channelNumber");
                }
            }
        }

        /// <summary>
        /// Plain double fields describing a target display: minimum and peak brightness, x/y
        /// chromaticity pairs for the red, green and blue primaries and the white point, then nine
        /// trim values. There is no change notification.
        /// </summary>
        public class DolbyVision_TargetDisplay_Frame_Trim
        {
            public double MinimumBrightness;
            public double PeakBrightness;
            public double RedX;
            public double RedY;
            public double GreenX;
            public double GreenY;
            public double BlueX;
            public double BlueY;
            public double WhitePointX;
            public double WhitePointY;
            public double trim0;
            public double trim1;
            public double trim2;
            public double trim3;
            public double trim4;
            public double trim5;
            public double trim6;
            public double trim7;
            public double trim8;
        }

        /// <summary>
        /// Implements INotifyPropertyChanged by itself instead of inheriting a base class. Swapping
        /// the whole collection raises tracks, while adding or removing items is reported through
        /// the collection's own CollectionChanged event.
        /// </summary>
        public class TimecodeTracksInfo : INotifyPropertyChanged
        {
            private System.Collections.ObjectModel.ObservableCollection<TrackInfo> _tracks;
            public System.Collections.ObjectModel.ObservableCollection<TrackInfo> tracks { get { return _tracks; } set { if (Object.Equals(_tracks, value)) return; _tracks = value; OnPropertyChanged("tracks"); } }


            /// <summary>
            /// Clear sets the collection to null rather than emptying it, so anything reading
            /// tracks must handle null after a reset.
            /// </summary>
            public void Clear()
            {
                tracks = null;
            }

            /// <summary>
            /// One timecode track: its number, its description, and whether it is the active one.
            /// Each field notifies separately.
            /// </summary>
            public class TrackInfo : INotifyPropertyChanged
            {
                private int _trackNo;
                public int trackNo { get { return _trackNo; } set { if (_trackNo == value) return; _trackNo = value; OnPropertyChanged("trackNo"); } }
                private string _description;
                /// <summary>
                /// Ordinal comparison is case-sensitive and culture-independent, so "A" and "a"
                /// count as different values and assigning either one notifies.
                /// </summary>
                public string description { get { return _description; } set { if (string.Equals(_description, value, StringComparison.Ordinal)) return; _description = value; OnPropertyChanged("description"); } }
                private bool _isActive;
                public bool isActive { get { return _isActive; } set { if (_isActive == value) return; _isActive = value; OnPropertyChanged("isActive"); } }

                /// <summary>
                /// The field: target puts NonSerialized on the event's hidden backing field, so
                /// subscribed handlers are left out when the object is serialized by a formatter
                /// that honours this attribute.
                /// </summary>
                [field: NonSerialized]
                public event PropertyChangedEventHandler PropertyChanged;

                public virtual void OnPropertyChanged(string propertyName)
                {
                    // Copying the delegate to a local first means a handler removed on another
                    // thread between the null check and the call cannot cause a null reference.
                    var onPropertyChangedEvent = PropertyChanged;
                    if (onPropertyChangedEvent != null)
                    {
                        onPropertyChangedEvent(this, new PropertyChangedEventArgs(propertyName));
                    }
                }
            }
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                var onPropertyChangedEvent = PropertyChanged;
                if (onPropertyChangedEvent != null)
                {
                    onPropertyChangedEvent(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        /// <summary>
        /// Has the same shape and reset rules as TimecodeTracksInfo, but its TrackInfo is a
        /// separate nested type, so instances of the two classes cannot be swapped for each other.
        /// </summary>
        public class AudioTracksInfo : INotifyPropertyChanged
        {
            private System.Collections.ObjectModel.ObservableCollection<TrackInfo> _tracks;
            public System.Collections.ObjectModel.ObservableCollection<TrackInfo> tracks { get { return _tracks; } set { if (Object.Equals(_tracks, value)) return; _tracks = value; OnPropertyChanged("tracks"); } }


            /// <summary>
            /// Like the timecode list, a reset leaves tracks null rather than empty.
            /// </summary>
            public void Clear()
            {
                tracks = null;
            }

            public class TrackInfo : INotifyPropertyChanged
            {
                private int _trackNo;
                public int trackNo { get { return _trackNo; } set { if (_trackNo == value) return; _trackNo = value; OnPropertyChanged("trackNo"); } }
                private string _description;
                public string description { get { return _description; } set { if (string.Equals(_description, value, StringComparison.Ordinal)) return; _description = value; OnPropertyChanged("description"); } }
                private bool _isActive;
                public bool isActive { get { return _isActive; } set { if (_isActive == value) return; _isActive = value; OnPropertyChanged("isActive"); } }

                [field: NonSerialized]
                public event PropertyChangedEventHandler PropertyChanged;

                public virtual void OnPropertyChanged(string propertyName)
                {
                    var onPropertyChangedEvent = PropertyChanged;
                    if (onPropertyChangedEvent != null)
                    {
                        onPropertyChangedEvent(this, new PropertyChangedEventArgs(propertyName));
                    }
                }
            }
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                var onPropertyChangedEvent = PropertyChanged;
                if (onPropertyChangedEvent != null)
                {
                    onPropertyChangedEvent(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        /// <summary>
        /// Holds a list of audio channels; replacing the collection raises channels, and Clear
        /// leaves it null.
        /// </summary>
        public class AudioChannelsInfo : INotifyPropertyChanged
        {
            private System.Collections.ObjectModel.ObservableCollection<ChannelInfo> _channels;
            public System.Collections.ObjectModel.ObservableCollection<ChannelInfo> channels { get { return _channels; } set { if (Object.Equals(_channels, value)) return; _channels = value; OnPropertyChanged("channels"); } }


            public void Clear()
            {
                channels = null;
            }

            /// <summary>
            /// One audio channel: its number plus layout, symbol and description strings, each
            /// compared ordinally before notifying.
            /// </summary>
            public class ChannelInfo : INotifyPropertyChanged
            {
                private int _channelNo;
                public int channelNo { get { return _channelNo; } set { if (_channelNo == value) return; _channelNo = value; OnPropertyChanged("channelNo"); } }
                private string _channelLayout;
                public string channelLayout { get { return _channelLayout; } set { if (string.Equals(_channelLayout, value, StringComparison.Ordinal)) return; _channelLayout = value; OnPropertyChanged("channelLayout"); } }
                private string _symbol;
                public string symbol { get { return _symbol; } set { if (string.Equals(_symbol, value, StringComparison.Ordinal)) return; _symbol = value; OnPropertyChanged("symbol"); } }
                private string _description;
                public string description { get { return _description; } set { if (string.Equals(_description, value, StringComparison.Ordinal)) return; _description = value; OnPropertyChanged("description"); } }

                [field: NonSerialized]
                public event PropertyChangedEventHandler PropertyChanged;

                public virtual void OnPropertyChanged(string propertyName)
                {
                    var onPropertyChangedEvent = PropertyChanged;
                    if (onPropertyChangedEvent != null)
                    {
                        onPropertyChangedEvent(this, new PropertyChangedEventArgs(propertyName));
                    }
                }
            }
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                var onPropertyChangedEvent = PropertyChanged;
                if (onPropertyChangedEvent != null)
                {
                    onPropertyChangedEvent(this, new PropertyChangedEventArgs(propertyName));
                }
            }
        }

        /// <summary>
        /// A fixed table of display adapters, used to show which ones can be used for screen
        /// capture.
        /// </summary>
        public class ScreenAdapters
        {
            /// <summary>
            /// The table always has this many entries, whatever the machine reports;
            /// RefreshAdapters only changes their flags.
            /// </summary>
            public const int MAX_SCREEN_ADAPTERS_NO = 8;

            public System.Collections.ObjectModel.ObservableCollection<ScreenAdapter> adapters { get; set; }


            /// <summary>
            /// Creates entries numbered 0 to 7, all starting unavailable because isAvailable
            /// defaults to false until RefreshAdapters runs.
            /// </summary>
            public ScreenAdapters()
            {
                var screenAdapters = new System.Collections.ObjectModel.ObservableCollection<ScreenAdapter>();
                for (int i = 0; i < ScreenAdapters.MAX_SCREEN_ADAPTERS_NO; i++)
                {
                    var screenAdapter = new ScreenAdapter();
                    screenAdapter.adapterNo = i;
                    screenAdapters.Add(screenAdapter);
                }

                // The collection is filled before it is assigned, and adapters has no notification
                // of its own, so observers see the finished list.
                this.adapters = screenAdapters;
            }

            /// <summary>
            /// 刷新截圖功能可用的顯示卡清單
            /// </summary>
            /// <param name="availableAdaptersCount">可用顯示卡數量</param>
            public void RefreshAdapters(int availableAdaptersCount)
            {
                // Each entry is available when its index is below the count. With a count of 3,
                // adapters 0, 1 and 2 become available and 3 to 7 do not. A count of 0 or less
                // disables all eight, and a count above 8 enables all eight without adding
                // entries.
                foreach (var adapter in this.adapters)
                {
                    adapter.isAvailable = adapter.adapterNo < availableAdaptersCount;
                }
            }


            /// <summary>
            /// One adapter entry; isAvailable notifies, so the UI follows RefreshAdapters without
            /// rebuilding the list.
            /// </summary>
            public class ScreenAdapter : INotifyPropertyChanged
            {
                private bool _isAvailable;
                public bool isAvailable { get { return _isAvailable; } set { if (_isAvailable == value) return; _isAvailable = value; OnPropertyChanged("isAvailable"); } }
                private int _adapterNo;
                public int adapterNo { get { return _adapterNo; } set { if (_adapterNo == value) return; _adapterNo = value; OnPropertyChanged("adapterNo"); } }


                [field: NonSerialized]
                public event PropertyChangedEventHandler PropertyChanged;

                public virtual void OnPropertyChanged(string propertyName)
                {
                    var onPropertyChangedEvent = PropertyChanged;
                    if (onPropertyChangedEvent != null)
                    {
                        onPropertyChangedEvent(this, new PropertyChangedEventArgs(propertyName));
                    }
                }
            }
        }

        public partial class CustomImageOverlay : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Turns the overlay on or off; it notifies only on an actual change.
            /// </summary>
            private bool _IsEnabled;
            public bool IsEnabled
            {
                get { return _IsEnabled; }
                set
                {
                    if (_IsEnabled == value)
                        return;

                    _IsEnabled = value;
                    OnPropertyChanged("IsEnabled");
                }
            }

            private ImageFileSourceType _FileSourceType;
            /// <summary>
            /// The overlay image comes from FilePath by default; the other ImageFileSourceType
            /// values decide where the image is read from.
            /// </summary>
            [DefaultValue(ImageFileSourceType.FilePath)]
            public ImageFileSourceType FileSourceType
            {
                get { return _FileSourceType; }
                set
                {
                    if (_FileSourceType == value)
                        return;

                    _FileSourceType = value;
                    OnPropertyChanged("FileSourceType");
                }
            }

            private string _FilePath;
            public string FilePath
            {
                get { return _FilePath; }
                set
                {
                    if (string.Equals(_FilePath, value, StringComparison.Ordinal))
                        return;

                    _FilePath = value;
                    OnPropertyChanged("FilePath");
                }
            }

            /// <summary>
            /// Raw image bytes as an alternative to a path.
            /// </summary>
            private byte[] _FileContent;
            public byte[] FileContent
            {
                get { return _FileContent; }
                set
                {
                    // object.Equals on arrays compares references. So assigning a new array with
                    // identical bytes still notifies, while changing bytes inside the current
                    // array does not.
                    if (object.Equals(_FileContent, value))
                        return;

                    _FileContent = value;
                    OnPropertyChanged("FileContent");
                }
            }

            private int _TopPercent;
            /// <summary>
            /// The top offset is a percentage from 0 to 100, as metadata only; the setter stores
            /// any int.
            /// </summary>
            [Range(0, 100)]
            [DefaultValue(0)]
            public int TopPercent
            {
                get { return _TopPercent; }
                set
                {
                    if (_TopPercent == value)
                        return;

                    _TopPercent = value;
                    OnPropertyChanged("TopPercent");
                }
            }

            private int _LeftPercent;
            /// <summary>
            /// The left offset uses the same 0 to 100 percentage metadata as TopPercent.
            /// </summary>
            [DefaultValue(0)]
            [Range(0, 100)]
            public int LeftPercent
            {
                get { return _LeftPercent; }
                set
                {
                    if (_LeftPercent == value)
                        return;

                    _LeftPercent = value;
                    OnPropertyChanged("LeftPercent");
                }
            }

            private int _WidthPercent;
            /// <summary>
            /// The width defaults to 10 percent, and its metadata starts at 1 rather than 0, so the
            /// declared minimum width is not zero.
            /// </summary>
            [DefaultValue(10)]
            [Range(1, 100)]
            public int WidthPercent
            {
                get { return _WidthPercent; }
                set
                {
                    if (_WidthPercent == value)
                        return;

                    _WidthPercent = value;
                    OnPropertyChanged("WidthPercent");
                }
            }


        }
    }
}
#pragma warning restore CS0162 // Unreachable code detected
