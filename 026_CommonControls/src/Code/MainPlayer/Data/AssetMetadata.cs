/*
 * Holds the metadata of one media asset as a tree of change-notifying objects: general track
 * counts, a loudness summary, lists of video, audio, live caption, external subtitle and timecode
 * tracks, a Dolby block, one raw JALLETOR XML string and the AS-11 frameworks. Each property
 * setter compares the incoming value with the stored one, stores it only when it differs, and then
 * raises PropertyChanged with the property's own name, so a bound view refreshes once per real
 * change. Attributes on each property supply a display label, a validation rule type and data-free
 * marker flags. Serialize and Deserialize convert the whole tree to and from JSON with Json.NET.
 * The nested enums fix the text each choice takes when serialized.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AssetMetadataValidations;
using CommonControls.Code.MainPlayer.DolbyVision.Data;
using Newtonsoft.Json;
using IXVELIO.Attributes;
using IXVELIO.Object;
using IXVELIO.Validations.ValidationRules;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;

namespace CommonControls.Code.MainPlayer.Data
{
    /// <summary>
    /// Root of the tree. It raises PropertyChanged only for its own ten properties and does not
    /// subscribe to its children. A change such as loudness.integrated is therefore raised by the
    /// Loudness object and not here, so a listener that needs nested changes must subscribe at that
    /// level. Replacing a whole child, such as assigning a new Loudness, is raised here.
    /// </summary>
    public class AssetMetadata : INotifyPropertyChanged
    {
        #region Field

        /// <summary>
        /// The constructor never creates this object, so general stays null after construction
        /// until a caller or the JSON sets it. Readers must check it for null.
        /// </summary>
        General   _general;
        /// <summary>
        /// Created empty by the constructor, so its nullable readings all start as null rather than
        /// zero.
        /// </summary>
        Loudness  _loudness;
        /// <summary>
        /// The setters for these list fields compare references. Assigning a different list with
        /// the same items still raises PropertyChanged. Adding to or removing from the current list
        /// raises nothing, because List&lt;T&gt; sends no notifications.
        /// </summary>
        List<Video>     _videos;
        List<Audio>     _audios;
        List<Subtitle>  _subtitles;
        /// <summary>
        /// Kept apart from _subtitles. General has track counts for video, audio, timecode and live
        /// captions, but none for external subtitles.
        /// </summary>
        List<ExternalSubtitle> _externalSubtitles;
        List<Timecode>  _timecodes;
        Dolby     _dolby;
        /// <summary>
        /// Created by the constructor with its XML string still null.
        /// </summary>
        JALLETORMeta   _jalletorMeta;
        /// <summary>
        /// Backs the as_11 property even though its name differs. Like _general, the constructor
        /// leaves it null, so as_11 and each of its frameworks need null checks.
        /// </summary>
        AS_11     _as_11_22;

        #endregion

        #region Property

        /// <summary>
        /// The Description text is the label for the block. JSON uses the property name general as
        /// the key, so renaming the property means text written under the old key no longer fills
        /// it.
        /// </summary>
        [Description("General")]
        public General general
        {
            get { return _general; }
            set
            {
                // object.Equals tolerates null on either side and treats two nulls as equal, so
                // assigning null over null returns early. For two objects it defers to the type's
                // own Equals.
                if (Equals(_general, value))
                    return;
                _general = value;
                // CallerMemberName fills the name here, so listeners receive general. The same
                // pattern in every setter below passes that setter's property name without it
                // being typed out.
                OnPropertyChanged();
            }
        }

        [Description("Loudness")]
        public Loudness loudness
        {
            get { return _loudness; }
            set
            {
                if (Equals(_loudness, value))
                    return;
                _loudness = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The JSON key and the display label both read videos. Each element carries its own
        /// relative_index, and its position in this list is separate from that index.
        /// </summary>
        [Description("Videos")]
        public List<Video> videos
        {
            get { return _videos;}
            set
            {
                // For a List this Equals is a reference check. Assigning the same list instance
                // again returns early, while a new list raises the event even when it has
                // identical contents.
                if (Equals(_videos, value))
                    return;
                _videos = value;
                OnPropertyChanged();
            }
        }

        [Description("Audios")]
        public List<Audio> audios
        {
            get { return _audios; }
            set
            {
                if (Equals(_audios, value))
                    return;
                _audios = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The label reads Live Captions while the property and JSON key stay subtitles. These
        /// entries are Subtitle objects, not ExternalSubtitle ones.
        /// </summary>
        [Description("Live Captions")]
        public List<Subtitle> subtitles
        {
            get { return _subtitles; }
            set
            {
                if (Equals(_subtitles, value))
                    return;
                _subtitles = value;
                OnPropertyChanged();
            }
        }

        [Description("External Subtitles")]
        public List<ExternalSubtitle> externalSubtitles
        {
            get { return _externalSubtitles; }
            set
            {
                if (Equals(_externalSubtitles, value))
                    return;
                _externalSubtitles = value;
                OnPropertyChanged();
            }
        }

        [Description("Timecodes")]
        public List<Timecode> timecodes
        {
            get { return _timecodes; }
            set
            {
                if (Equals(_timecodes, value))
                    return;
                _timecodes = value;
                OnPropertyChanged();
            }
        }

        [Description("Dolby")]
        public Dolby dolby
        {
            get { return _dolby; }
            set
            {
                if (Equals(_dolby, value))
                    return;
                _dolby = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Holds the wrapper object rather than the XML string itself. Setting a new string on the
        /// wrapper raises an event from the wrapper, not from this property.
        /// </summary>
        [Description("JALLETOR Meta")]
        public JALLETORMeta jalletorMeta
        {
            get { return _jalletorMeta; }
            set
            {
                if (Equals(_jalletorMeta, value))
                    return;
                _jalletorMeta = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// The JSON key is as_11, taken from the property name, even though the field is _as_11_22.
        /// </summary>
        [Description("AS 11")]
        public AS_11 as_11
        {
            get { return _as_11_22; }
            set
            {
                if (Equals(_as_11_22, value))
                    return;
                _as_11_22 = value;
                OnPropertyChanged();
            }
        }

        #endregion

        /// <summary>
        /// Creates the containers that callers add to or read from directly: the loudness block,
        /// the five track lists, dolby and jalletorMeta. general and as_11 are deliberately left
        /// null.
        /// </summary>
        public AssetMetadata()
        {
            // Goes through the setter, which calls OnPropertyChanged. No handler can be attached
            // yet at this point, so nothing is delivered.
            loudness = new Loudness();
            videos = new List<Video>();
            audios = new List<Audio>();
            subtitles = new List<Subtitle>();
            externalSubtitles = new List<ExternalSubtitle>();
            timecodes = new List<Timecode>();
            // Only the Dolby wrapper is created. Its dolbyVision stays null until set.
            dolby = new Dolby();
            jalletorMeta = new JALLETORMeta();
        }

        #region Restore Settings
        /// <summary>
        /// Used by Serialize. TypeNameHandling.Auto writes a $type entry only when a value's
        /// runtime type differs from the declared type, for example an object of a class derived
        /// from Video stored in videos. The field is static and not readonly, so replacing it
        /// changes every later call in the process.
        /// </summary>
        private static JsonSerializerSettings JsonSerializerSettings = new JsonSerializerSettings()
        {
            TypeNameHandling = TypeNameHandling.Auto,
        };

        /// <summary>
        /// Used by Deserialize. With TypeNameHandling.None, a $type entry in the text is not used
        /// to choose a class, so each object is rebuilt as the declared type of its property. An
        /// object written with a derived type by Serialize therefore comes back as the declared
        /// base type.
        /// </summary>
        private static JsonSerializerSettings JsonDeserializerSettings = new JsonSerializerSettings()
        {
            TypeNameHandling = TypeNameHandling.None,
        };

        /// <summary>
        /// Writes the public properties of the whole tree, tracks and frameworks included.
        /// Audio.extraMetadata carries JsonIgnore and is left out. The PropertyChanged event is not
        /// a property, so subscribers are never written.
        /// </summary>
        public string Serialize()
        {
            // Null children such as general or as_11 are written as JSON nulls under these
            // settings, because the null value handling is left at its default.
            return JsonConvert.SerializeObject(this, JsonSerializerSettings);
        }

        /// <summary>
        /// Json.NET calls the public constructor first, so the lists and child blocks already exist
        /// when the text is read. For a property whose getter returns an existing object, the
        /// default creation handling fills that object in place instead of creating a new one.
        /// </summary>
        public static AssetMetadata Deserialize(string jsonStr)
        {
            // A JSON text of null yields a null result, and a null argument throws from Json.NET.
            // Properties missing from the text keep what the constructor set, so an older text
            // without as_11 leaves it null.
            return JsonConvert.DeserializeObject<AssetMetadata>(jsonStr, JsonDeserializerSettings);
        }

        #endregion

        #region Property Changed Event Handler

        /// <summary>
        /// Keeps the subscriber list out of serializers that walk fields. Json.NET with these
        /// settings writes public properties only.
        /// </summary>
        [NonSerialized]
        PropertyChangedEventHandler _propertyChanged;
        /// <summary>
        /// Subscribers live in the private delegate. Adding the same handler twice stores it twice,
        /// so it runs twice per change, and each remove takes out one copy.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        /// <summary>
        /// Virtual, so a derived class can add work around the raise. Handlers run synchronously on
        /// the caller's thread before the setter returns, so a slow handler slows every property
        /// assignment.
        /// </summary>
        public virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The null-conditional call does nothing when no handler is attached. This is why
            // setters can call it freely, including from the constructor.
            _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #region Attribute

        /// <summary>
        /// These six attributes have no members, so only their presence on a property carries
        /// meaning. In this file ExcludedInAssetMetadataWindow marks
        /// Audio.loudness_measurement_result.
        /// </summary>
        public class ExcludedInAssetMetadataWindowAttribute : Attribute { }
        /// <summary>
        /// LoudnessUnit marks integrated, maxMomentary, maxShortTerm and integratedSpeechGating.
        /// LoudnessRangeUnit marks range, and LoudnessDBUnit marks truePeak and samplePeak.
        /// Together they match the three format constants in Loudness.
        /// </summary>
        public class LoudnessUnitAttribute:Attribute { }
        public class LoudnessRangeUnitAttribute : Attribute { }
        public class LoudnessDBUnitAttribute : Attribute { }
        /// <summary>
        /// Marks Audio.dialnorm only.
        /// </summary>
        public class DialnormAttribute:Attribute { }
        /// <summary>
        /// Marks total_frames and total_time on Video and Audio, both bitrate properties, and
        /// Timecode.end.
        /// </summary>
        public class ValueChangedDynamicallyAttribute:Attribute { }

        #endregion

        #region Custom Validation Rule

        /// <summary>
        /// Validation rule named by each Loudness property. It overrides GetActualValue, so the
        /// value handed on to the DoubleRule logic is first rounded to the decimal places the
        /// loudness monitor settings specify.
        /// </summary>
        public class LoudnessDoubleRule : DoubleRule
        {
            public override double? GetActualValue(object value)
            {
                // A Loudness reading left null comes through as null, not as zero, so an
                // unmeasured value is not treated as a measured 0.
                if (value == null)
                {
                    return null;
                }
                // Read again on every call, so a changed setting applies to the next check without
                // rebuilding the rule. Math.Round accepts 0 to 15 digits and throws
                // ArgumentOutOfRangeException outside that range.
                int decimalPlaceCount = AppSettingsManager.Instance.data.loudnessMonitor.displayValueDecimalPlaceCount;
                // The cast unboxes, so value must be a boxed double. A boxed int or float throws
                // InvalidCastException. Math.Round sends midpoints to the even digit: with 1
                // digit, -23.25 becomes -23.2, and with 2 digits, -23.456 becomes -23.46.
                return Math.Round((double)value, decimalPlaceCount);
            }
        }

        #endregion

        #region Assets

        /// <summary>
        /// Common base for General, Loudness, the track types and the AS-11 frameworks. It adds
        /// nothing to ObjectWithApplyDefaultValue, which supplies the OnPropertyChanged that their
        /// setters call.
        /// </summary>
        public class Asset:ObjectWithApplyDefaultValue
        {
        
        }

        /// <summary>
        /// Base class for Video, Audio, Timecode, Subtitle and ExternalSubtitle. It adds the
        /// per-file track index shared by all of them.
        /// </summary>
        public class TrackAsset : Asset
        {
            /// <summary>
            /// An int that starts at 0, so a track whose index was never set reads as 0.
            /// </summary>
            int _relative_index;
            [ExcludeInValidationTemplate]
            [Description("Track Index Relative To File")]
            public int relative_index
            {
                get { return _relative_index; }
                set 
                {
                    // Plain int comparison. Assigning the current index again raises nothing.
                    if (_relative_index == value)
                        return;
                    _relative_index = value;
                    OnPropertyChanged();
                }
            }
        }

        /// <summary>
        /// Per-kind track counts, each checked with IntRule. They are stored values. No code in
        /// this class updates them when the videos, audios, timecodes or subtitles lists change, so
        /// a count of 2 can sit beside a list of 3.
        /// </summary>
        public class General : Asset
        {
            #region Fields

            /// <summary>
            /// All four start at 0, so a General created empty reports no tracks of any kind.
            /// </summary>
            int _video_track_count;
            int _audio_track_count;
            int _timecode_track_count;
            int _subtitle_track_count;
            #endregion

            #region Properties
         
            /// <summary>
            /// The rule is named by type. Each property here uses IntRule because its value is an
            /// int.
            /// </summary>
            [ValidationRule(typeof(IntRule))]   
            [Description("Video Track Count")]
            public int video_track_count
            {
                get 
                {
                    return _video_track_count;
                }
                set 
                {
                    if (_video_track_count == value)
                        return;
                    _video_track_count = value;
                    OnPropertyChanged();
                }
            }

            [ValidationRule(typeof(IntRule))]
            [Description("Audio Track Count")]
            public int audio_track_count
            {
                get
                {
                    return _audio_track_count;
                }
                set
                {
                    if (_audio_track_count == value)
                        return;
                    _audio_track_count = value;
                    OnPropertyChanged();
                }
            }

            [ValidationRule(typeof(IntRule))]
            [Description("Timecode Track Count")]
            public int timecode_track_count
            {
                get
                {
                    return _timecode_track_count;
                }
                set
                {
                    if (_timecode_track_count == value)
                        return;
                    _timecode_track_count = value;
                    OnPropertyChanged();
                }
            }

            [ValidationRule(typeof(IntRule))]
            [Description("Live Captions Track Count")]
            public int subtitle_track_count
            {
                get
                {
                    return _subtitle_track_count;
                }
                set
                {
                    if (_subtitle_track_count == value)
                        return;
                    _subtitle_track_count = value;
                    OnPropertyChanged();
                }
            }

            #endregion
        }

        /// <summary>
        /// Summary loudness figures. Every value is a double?, so null means not measured. Each one
        /// is checked with LoudnessDoubleRule at the display precision, and each carries one of the
        /// three unit markers.
        /// </summary>
        public class Loudness : Asset
        {
            #region Fields

            /// <summary>
            /// Composite format for loudness values. 0.### prints up to three decimals and drops
            /// trailing zeros, so -23.4567 becomes -23.457 LUFS and -23.0 becomes -23 LUFS.
            /// </summary>
            const string loudnessFormat = "{0:0.###} LUFS";
            /// <summary>
            /// Same pattern for the loudness range: 7.50 becomes 7.5 LU.
            /// </summary>
            const string loudnessRangeFormat = "{0:0.###} LU";
            /// <summary>
            /// Same pattern for the peak values: -1.0 becomes -1 dBFS.
            /// </summary>
            const string dbFormat = "{0:0.###} dBFS";

            /// <summary>
            /// All seven start as null rather than 0.
            /// </summary>
            double? _integrated;
            double? _range;
            double? _maxMomentary;
            double? _maxShortTerm;
            double? _truePeak;
            double? _samplePeak;
            double? _integratedSpeechGating;

            #endregion

            #region Properties

            /// <summary>
            /// Marked LoudnessUnit, which puts it with the values that the LUFS format above suits.
            /// </summary>
            [LoudnessUnit]
            [ValidationRule(typeof(LoudnessDoubleRule))]
            [Description("Integrated")]
            public double? integrated
            {
                get { return _integrated; }
                set 
                {
                    // Equals on double? boxes both sides. Two nulls are equal. 0.0 assigned over
                    // null is a change and raises. NaN assigned over NaN counts as equal here,
                    // because Double.Equals treats NaN as equal to itself.
                    if (Equals(_integrated, value))
                        return;
                    _integrated = value;
                    OnPropertyChanged();
                }
            }
 
            /// <summary>
            /// The only LoudnessRangeUnit value. Its format constant uses LU rather than LUFS.
            /// </summary>
            [LoudnessRangeUnit]
            [ValidationRule(typeof(LoudnessDoubleRule))]
            [Description("Loudness Range")]
            public double? range
            {
                get { return _range; }
                set
                {
                    if (Equals(_range, value))
                        return;
                    _range = value;
                    OnPropertyChanged();
                }
            }

            [LoudnessUnit]
            [ValidationRule(typeof(LoudnessDoubleRule))]
            [Description("Momentary Max")]
            public double? maxMomentary
            {
                get { return _maxMomentary; }
                set
                {
                    if (Equals(_maxMomentary, value))
                        return;
                    _maxMomentary = value;
                    OnPropertyChanged();
                }
            }

            [LoudnessUnit]
            [ValidationRule(typeof(LoudnessDoubleRule))]
            [Description("Short Term Max")]
            public double? maxShortTerm
            {
                get { return _maxShortTerm; }
                set
                {
                    if (Equals(_maxShortTerm, value))
                        return;
                    _maxShortTerm = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// One of the two LoudnessDBUnit values, matching the dBFS format.
            /// </summary>
            [LoudnessDBUnit]
            [ValidationRule(typeof(LoudnessDoubleRule))]
            [Description("True Peak")]
            public double? truePeak
            {
                get { return _truePeak; }
                set
                {
                    if (Equals(_truePeak, value))
                        return;
                    _truePeak = value;
                    OnPropertyChanged();
                }
            }

            [LoudnessDBUnit]
            [ValidationRule(typeof(LoudnessDoubleRule))]
            [Description("Sample Peak")]
            public double? samplePeak
            {
                get { return _samplePeak; }
                set
                {
                    if (Equals(_samplePeak, value))
                        return;
                    _samplePeak = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// A separate gated reading. Nothing in this class derives it from integrated or
            /// compares the two.
            /// </summary>
            [LoudnessUnit]
            [ValidationRule(typeof(LoudnessDoubleRule))]
            [Description("Integrated Speech Gating")]
            public double? integratedSpeechGating
            {
                get { return _integratedSpeechGating; }
                set
                {
                    if (Equals(_integratedSpeechGating, value))
                        return;
                    _integratedSpeechGating = value;
                    OnPropertyChanged();
                }
            }
            #endregion
        }

        /// <summary>
        /// Per-video-track properties covering geometry, timing, scan, colour, coding and mastering
        /// data. Plain values use IntRule, DoubleRule, Int64Rule or StringRule. Enum values use the
        /// nested EnumRule subclasses, and the nested enums define the text each choice takes in
        /// XML and JSON.
        /// </summary>
        public class Video : TrackAsset
        {
            #region Field

            /// <summary>
            /// Numeric fields start at 0 and strings at null. Enum fields start at their 0 member,
            /// so a new Video reports Interlaced scan mode with Progressive frame layout, and
            /// Unknown scan order, colour space, chroma sampling and compression until set.
            /// </summary>
            string _filename;
            int _stored_width;
            int _stored_height;
            int _display_width;
            int _display_height;
            int _display_x_offset;
            int _display_y_offset;
            double _display_aspect;

            /// <summary>
            /// Frame rate is a double, total frames a long and total time a string. Nothing here
            /// keeps them consistent, so 25 fps with 250 frames can sit beside any total_time text.
            /// </summary>
            double _frame_rate;
            long _total_frames;
            string _total_time;
            ScanMode _scan_mode;
            ScanOrder _scan_order;
       
            /// <summary>
            /// The colour and coding descriptors are kept as free text, checked only by StringRule.
            /// </summary>
            string _video_codec;
            string _color_matrix;
            string _color_primaries;
            string _transfer_characteristics;
            ColorSpace _color_space;
            ChromaSampling _chroma_sampling;
            int _color_depth;
            string _color_range;
            FrameLayout  _frame_layout;
            long _bitrate;

            /// <summary>
            /// Defaults to CompressionMode.Unknown because that member is 0.
            /// </summary>
            CompressionMode _compression_mode;

            string _essence_profile;
            string _coding_settings;

            /// <summary>
            /// Mastering and light-level values are stored as text exactly as supplied. Nothing
            /// parses them into numbers.
            /// </summary>
            string _mastering_color_primaries;
            string _mastering_display_luminance;
            string _maximum_content_light_level;
            string _maximum_frame_average_light_level;

            /// <summary>
            /// long so large offsets fit. Audio, Timecode and Subtitle each keep their own origin,
            /// and nothing here aligns them.
            /// </summary>
            long _origin;
            int? _start_active_line_number;
            int? _end_active_line_number;
            #endregion
        
            #region Property

            [ValidationRule(typeof(StringRule))]
            [Description("Filename")]
            public string filename
            {
                get { return _filename; }
                set
                {
                    // Static string.Equals is ordinal, case-sensitive and null-safe. Changing only
                    // case, as from a.mxf to A.MXF, raises the event, and null over null returns
                    // early.
                    if (string.Equals(_filename, value))
                        return;
                    _filename = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Stored and display sizes are separate values. Nothing here derives display_width,
            /// display_height or the offsets from the stored size.
            /// </summary>
            [ValidationRule(typeof(IntRule))]
            [Description("Stored Width")]
            public int stored_width
            {
                get { return _stored_width; }
                set
                {
                    if (_stored_width == value)
                        return;
                    _stored_width = value;
                    OnPropertyChanged();
                }
            }

            [ValidationRule(typeof(IntRule))]
            [Description("Stored Height")]
            public int stored_height
            {
                get { return _stored_height; }
                set
                {
                    if (_stored_height == value)
                        return;
                    _stored_height = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Validated independently of stored_width, so a display width larger than the stored
            /// width passes this rule alone.
            /// </summary>
            [ValidationRule(typeof(IntRule))]
            [Description("Display Width")]
            public int display_width
            {
                get { return _display_width; }
                set
                {
                    if (_display_width == value)
                        return;
                    _display_width = value;
                    OnPropertyChanged();
                }
            }

            [ValidationRule(typeof(IntRule))]
            [Description("Display Height")]
            public int display_height
            {
                get { return _display_height; }
                set
                {
                    if (_display_height == value)
                        return;
                    _display_height = value;
                    OnPropertyChanged();
                }
            }

            [ValidationRule(typeof(IntRule))]
            [Description("Display X Offset")]
            public int display_x_offset
            {
                get { return _display_x_offset; }
                set
                {
                    if (_display_x_offset == value)
                        return;
                    _display_x_offset = value;
                    OnPropertyChanged();
                }
            }

            [ValidationRule(typeof(IntRule))]
            [Description("Display Y Offset")]
            public int display_y_offset
            {
                get { return _display_y_offset; }
                set
                {
                    if (_display_y_offset == value)
                        return;
                    _display_y_offset = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// A double, so 16:9 is stored as about 1.7778. Nothing here computes it from
            /// display_width and display_height.
            /// </summary>
            [ValidationRule(typeof(DoubleRule))]
            [Description("Display Aspect Ratio")]
            public double display_aspect
            {
                get { return _display_aspect; }
                set
                {
                    // The == operator on double never treats NaN as equal to itself. Assigning NaN
                    // again therefore raises the event each time, unlike the double? properties,
                    // which use Equals.
                    if (_display_aspect == value)
                        return;
                    _display_aspect = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// A double, so fractional rates such as 29.97 or 23.976 are stored as given.
            /// </summary>
            [ValidationRule(typeof(DoubleRule))]
            [Description("Frame Rate")]
            public double frame_rate
            {
                get { return _frame_rate; }
                set
                {
                    if (_frame_rate == value)
                        return;
                    _frame_rate = value;
                    OnPropertyChanged();
                }
            }


            /// <summary>
            /// Int64Rule matches the long type. ValueChangedDynamically marks this count along with
            /// total_time and bitrate.
            /// </summary>
            [ValidationRule(typeof(Int64Rule))]
            [ValueChangedDynamically]
            [Description("Total Frames")]
            public long total_frames
            {
                get { return _total_frames; }
                set
                {
                    if (_total_frames == value)
                        return;
                    _total_frames = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Kept as text, and nothing here parses it or checks it against total_frames and
            /// frame_rate.
            /// </summary>
            [ValidationRule(typeof(StringRule))]
            [ValueChangedDynamically]
            [Description("Total Time")]
            public string total_time
            {
                get { return _total_time; }
                set
                {
                    if (string.Equals(_total_time, value))
                        return;
                    _total_time = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Validated by ScanModeRule, which binds EnumRule to ScanMode.
            /// </summary>
            [ValidationRule(typeof(ScanModeRule))]
            [Description("Scan Mode")]
            public ScanMode scan_mode
            {
                get { return _scan_mode; }
                set
                {
                    if (_scan_mode == value)
                        return;
                    _scan_mode = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// ScanOrder has its own Progressive member with value 3, separate from
            /// ScanMode.Progressive with value 1, so the two properties can disagree.
            /// </summary>
            [ValidationRule(typeof(ScanOrderRule))]
            [Description("Scan Order")]
            public ScanOrder scan_order
            {
                get { return _scan_order; }
                set
                {
                    if (_scan_order == value)
                        return;
                    _scan_order = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Codec name as free text. Comparison is ordinal, so spelling and case both count as
            /// changes.
            /// </summary>
            [ValidationRule(typeof(StringRule))]
            [Description("Video Codec")]
            public string video_codec
            {
                get { return _video_codec; }
                set
                {
                    if (string.Equals(_video_codec, value))
                        return;
                    _video_codec = value;
                    OnPropertyChanged();
                }
            }

            [ValidationRule(typeof(StringRule))]
            [Description("Color Matrix")]
            public string color_matrix
            {
                get { return _color_matrix; }
                set
                {
                    if (string.Equals(_color_matrix, value))
                        return;
                    _color_matrix = value;
                    OnPropertyChanged();
                }
            }

            [ValidationRule(typeof(StringRule))]
            [Description("Color Primaries")]
            public string color_primaries
            {
                get { return _color_primaries; }
                set
                {
                    if (string.Equals(_color_primaries, value))
                        return;
                    _color_primaries = value;
                    OnPropertyChanged();
                }
            }

            [ValidationRule(typeof(StringRule))]
            [Description("Transfer Characteristics")]
            public string transfer_characteristics
            {
                get { return _transfer_characteristics; }
                set
                {
                    if (string.Equals(_transfer_characteristics, value))
                        return;
                    _transfer_characteristics = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Enum-valued, unlike color_matrix and color_primaries, which are free text.
            /// </summary>
            [ValidationRule(typeof(ColorSpaceRule))]
            [Description("Color Space")]
            public ColorSpace color_space
            {
                get { return _color_space; }
                set
                {
                    if (_color_space == value)
                        return;
                    _color_space = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Defaults to Unknown, which serializes as ?:?:?.
            /// </summary>
            [ValidationRule(typeof(ChromaSamplingRule))]
            [Description("Chroma Sampling")]
            public ChromaSampling chroma_sampling
            {
                get { return _chroma_sampling; }
                set
                {
                    if (_chroma_sampling == value)
                        return;
                    _chroma_sampling = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Colour bit depth as an int, for example 10 for a 10-bit stream. IntRule is the only
            /// check applied.
            /// </summary>
            [ValidationRule(typeof(IntRule))]
            [Description("Color Bit Depth")]
            public int color_depth
            {
                get { return _color_depth; }
                set
                {
                    if (_color_depth == value)
                        return;
                    _color_depth = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Free text, unlike color_space. No enum limits its values.
            /// </summary>
            [ValidationRule(typeof(StringRule))]
            [Description("Color Range")]
            public string color_range
            {
                get { return _color_range; }
                set
                {
                    if (string.Equals(_color_range, value))
                        return;
                    _color_range = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Defaults to Progressive, which is FrameLayout's 0 member.
            /// </summary>
            [ValidationRule(typeof(FrameLayoutRule))]
            [Description("Frame Layout")]
            public FrameLayout frame_layout
            {
                get { return _frame_layout; }
                set
                {
                    if (_frame_layout == value)
                        return;
                    _frame_layout = value;
                    OnPropertyChanged();
                }
            }

          


            /// <summary>
            /// The format prints the first value with exactly three decimals and writes the second
            /// value directly before bps. long lets rates above 2,147,483,647 fit, whereas
            /// Audio.bitrate is an int.
            /// </summary>
            [DisplayWithFormatInUnits("{0:0.000} {1}bps", false, true)]
            [ValidationRule(typeof(Int64Rule))]
            [ValueChangedDynamically]
            [Description("Bit Rate")]
            public long bitrate
            {
                get { return _bitrate; }
                set
                {
                    if (_bitrate == value)
                        return;
                    _bitrate = value;
                    OnPropertyChanged();
                }
            }


            /// <summary>
            /// Defaults to Unknown, the 0 member, until a value is assigned.
            /// </summary>
            [ValidationRule(typeof(CompressionModeRule))]
            [Description("Compression Mode")]
            public CompressionMode compression_mode
            {
                get { return _compression_mode; }
                set
                {
                    if (_compression_mode == value)
                        return;
                    _compression_mode = value;
                    OnPropertyChanged();
                }
            }

            [ValidationRule(typeof(StringRule))]
            [Description("Essence Profile")]
            public string essence_profile
            {
                get { return _essence_profile; }
                set
                {
                    if (string.Equals(_essence_profile, value))
                        return;
                    _essence_profile = value;
                    OnPropertyChanged();
                }
            }

            [ValidationRule(typeof(StringRule))]
            [Description("Coding Settings")]
            public string coding_settings
            {
                get { return _coding_settings; }
                set
                {
                    if (string.Equals(_coding_settings, value))
                        return;
                    _coding_settings = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// The mastering values and the two light levels are text. A reading such as 1000 must
            /// be parsed by whoever needs a number.
            /// </summary>
            [ValidationRule(typeof(StringRule))]
            [Description("Mastering Color Primaries")]
            public string mastering_color_primaries
            {
                get { return _mastering_color_primaries; }
                set
                {
                    if (string.Equals(_mastering_color_primaries, value))
                        return;
                    _mastering_color_primaries = value;
                    OnPropertyChanged();
                }
            }

            [ValidationRule(typeof(StringRule))]
            [Description("Mastering Display Luminance")]
            public string mastering_display_luminance
            {
                get { return _mastering_display_luminance; }
                set
                {
                    if (string.Equals(_mastering_display_luminance, value))
                        return;
                    _mastering_display_luminance = value;
                    OnPropertyChanged();
                }
            }

            [ValidationRule(typeof(StringRule))]
            [Description("Maximum Content Light Level")]
            public string maximum_content_light_level
            {
                get { return _maximum_content_light_level; }
                set
                {
                    if (string.Equals(_maximum_content_light_level, value))
                        return;
                    _maximum_content_light_level = value;
                    OnPropertyChanged();
                }
            }

            [ValidationRule(typeof(StringRule))]
            [Description("Maximum Frame Average Light Level")]
            public string maximum_frame_average_light_level
            {
                get { return _maximum_frame_average_light_level; }
                set
                {
                    if (string.Equals(_maximum_frame_average_light_level, value))
                        return;
                    _maximum_frame_average_light_level = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Checked with Int64Rule to match the long type.
            /// </summary>
            [ValidationRule(typeof(Int64Rule))]
            [Description("Origin")]
            public long origin
            {
                get { return _origin; }
                set
                {
                    if (_origin == value)
                        return;
                    _origin = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Nullable, so an unknown line stays null rather than 0. IntRule is still the rule
            /// type for it.
            /// </summary>
            [ValidationRule(typeof(IntRule))]
            [Description("Start Active Line Number")]
            public int? start_active_line_number
            {
                get { return _start_active_line_number; }
                set
                {
                    // Equals on int? treats two nulls as equal and null against 0 as different, so
                    // assigning 0 over null raises the event.
                    if (Equals(_start_active_line_number, value))
                        return;
                    _start_active_line_number = value;
                    OnPropertyChanged();
                }
            }

            [ValidationRule(typeof(IntRule))]
            [Description("End Active Line Number")]
            public int? end_active_line_number
            {
                get { return _end_active_line_number; }
                set
                {
                    if (Equals(_end_active_line_number, value))
                        return;
                    _end_active_line_number = value;
                    OnPropertyChanged();
                }
            }

            #endregion

            #region Enumeration Custom Validation Rule

            /// <summary>
            /// Each empty subclass fixes EnumRule's type argument to one nested enum, giving a
            /// named rule type per enum for the ValidationRule attributes on the enum-valued
            /// properties.
            /// </summary>
            public class ScanModeRule : EnumRule<ScanMode>{}

            public class ScanOrderRule : EnumRule<ScanOrder>{}

            public class ColorSpaceRule : EnumRule<ColorSpace>{}

            public class ChromaSamplingRule : EnumRule<ChromaSampling>{}

            public class FrameLayoutRule : EnumRule<FrameLayout>{ }

            public class FieldDominanceRule : EnumRule<FieldDominance> { }

            public class CompressionModeRule : EnumRule<CompressionMode>{}

            #endregion

            #region Xml Enumeration Class
            /// <summary>
            /// XmlEnum gives the text XmlSerializer reads and writes. EnumMember gives the text
            /// used by DataContract serializers and by Json.NET's string enum converter. Here both
            /// match the member names.
            /// </summary>
            public enum ScanMode
            {
                [XmlEnum("Interlaced")]
                [EnumMember(Value = "Interlaced")]
                Interlaced = 0,

                /// <summary>
                /// XmlEnumEx lists the spellings Progressive and progressiveMode with an ordinal
                /// case-insensitive comparison. Any reader that applies it would match both, in any
                /// letter case, to this member.
                /// </summary>
                [XmlEnum("Progressive")]
                [EnumMember(Value = "Progressive")]
                [XmlEnumEx(new[] { "Progressive", "progressiveMode" }, StringComparison.OrdinalIgnoreCase)]
                Progressive = 1,
            }

            /// <summary>
            /// Values run 0 to 3, and the serialized text differs from the display text for the two
            /// field orders.
            /// </summary>
            public enum ScanOrder 
            {
                /// <summary>
                /// The serialized text is the literal Uknown. Existing XML or JSON carrying that
                /// text maps to Unknown only while this string stays as it is.
                /// </summary>
                [XmlEnum("Uknown")]
                [EnumMember(Value = "Uknown")]
                Unknown = 0,

                /// <summary>
                /// Written as BottomFieldFirst but shown as Bottom Field First through its
                /// Description.
                /// </summary>
                [Description("Bottom Field First")]
                [EnumMember(Value = "BottomFieldFirst")]
                [XmlEnum("BottomFieldFirst")]
                BottomFieldFirst = 1,

                [XmlEnum("TopFieldFirst")]
                [EnumMember(Value = "TopFieldFirst")]
                [Description("Top Field First")]
                TopFieldFirst = 2,

                /// <summary>
                /// Written as Progressive, the same text ScanMode uses, but in a different enum
                /// with a different number.
                /// </summary>
                [XmlEnum("Progressive")]
                [EnumMember(Value = "Progressive")]
                Progressive = 3,
            }

            /// <summary>
            /// The text for RGBA and XYZA includes +Alpha, so parsing by member name would not read
            /// the serialized form.
            /// </summary>
            public enum ColorSpace
            {
                [XmlEnum("Unknown")]
                [EnumMember(Value = "Unknown")]
                Unknown = 0,

                /// <summary>
                /// Written and shown as RGB+Alpha while the member is named RGBA. Enum.Parse on
                /// RGB+Alpha would fail, so readers must go through these attributes.
                /// </summary>
                [Description("RGB+Alpha")]
                [EnumMember(Value = "RGB+Alpha")]
                [XmlEnum("RGB+Alpha")]
                RGBA = 1,

                [EnumMember(Value = "RGB")]
                [XmlEnum("RGB")]
                RGB = 2,

                [EnumMember(Value = "YCbCr")]
                [XmlEnum("YCbCr")]
                YCbCr = 3,

                [XmlEnum("XYZ+Alpha")]
                [Description("XYZ+Alpha")]
                [EnumMember(Value = "XYZ+Alpha")]
                XYZA = 4,

                [EnumMember(Value = "XYZ")]
                [XmlEnum("XYZ")]
                XYZ = 5,
            }

            /// <summary>
            /// Member names spell out the ratio with underscores because identifiers cannot hold
            /// colons. The serialized forms keep the colons, so S__4_2_2 is written 4:2:2.
            /// </summary>
            public enum ChromaSampling
            {
                /// <summary>
                /// Shown as Unknown but written as ?:?:?. Text of ?:?:? read back maps to this 0
                /// member.
                /// </summary>
                [Description("Unknown")]
                [XmlEnum("?:?:?")]
                [EnumMember(Value = "?:?:?")]
                Unknown = 0,

                /// <summary>
                /// The first named ratio, value 1. Values rise by one through S__1_2_1, which is
                /// 13.
                /// </summary>
                [XmlEnum("4:0:0")]
                [EnumMember(Value = "4:0:0")]
                [Description("4:0:0")]
                S__4_0_0 = 1,

                [Description("4:1:0")]
                [EnumMember(Value = "4:1:0")]
                [XmlEnum("4:1:0")]
                S__4_1_0 = 2,

                [XmlEnum("4:1:1")]
                [EnumMember(Value = "4:1:1")]
                [Description("4:1:1")]
                S__4_1_1 = 3,

                /// <summary>
                /// The only chroma member with XmlEnumEx. It lists its own text 4:2:0 with a
                /// case-insensitive comparison.
                /// </summary>
                [Description("4:2:0")]
                [EnumMember(Value = "4:2:0")]
                [XmlEnum("4:2:0")]
                [XmlEnumEx(new[] { "4:2:0" }, StringComparison.OrdinalIgnoreCase)]
                S__4_2_0 = 4,

                [Description("4:2:2")]
                [XmlEnum("4:2:2")]
                [EnumMember(Value = "4:2:2")]
                S__4_2_2 = 5,

                [XmlEnum("4:4:0")]
                [EnumMember(Value = "4:4:0")]
                [Description("4:4:0")]
                S__4_4_0 = 6,

                [EnumMember(Value = "4:4:4")]
                [Description("4:4:4")]
                [XmlEnum("4:4:4")]
                S__4_4_4 = 7,

                /// <summary>
                /// The one four-part ratio. Text split on colons yields four parts here and three
                /// for the other members.
                /// </summary>
                [XmlEnum("4:4:4:4")]
                [EnumMember(Value = "4:4:4:4")]
                [Description("4:4:4:4")]
                S__4_4_4_4 = 8,

                [XmlEnum("8:8:8")]
                [EnumMember(Value = "8:8:8")]
                [Description("8:8:8")]
                S__8_8_8 = 9,

                [XmlEnum("5:5:5")]
                [EnumMember(Value = "5:5:5")]
                [Description("5:5:5")]
                S__5_5_5 = 10,

                [Description("5:6:5")]
                [EnumMember(Value = "5:6:5")]
                [XmlEnum("5:6:5")]
                S__5_6_5 = 11,

                [Description("3:3:2")]
                [EnumMember(Value = "3:3:2")]
                [XmlEnum("3:3:2")]
                S__3_3_2 = 12,

                [XmlEnum("1:2:1")]
                [EnumMember(Value = "1:2:1")]
                [Description("1:2:1")]
                S__1_2_1 = 13,
            }

            /// <summary>
            /// Serialized as the digit of its numeric value, so InterlacedPackedFields is written
            /// 2. Description supplies the readable label.
            /// </summary>
            public enum FrameLayout 
            {
                [XmlEnum("0")]
                [EnumMember(Value = "0")]
                [Description("Progressive")]
                Progressive = 0,

                [EnumMember(Value = "1")]
                [Description("Interlaced separate fields")]
                [XmlEnum("1")]
                InterlacedSeparateFields = 1,

                [EnumMember(Value = "2")]
                [XmlEnum("2")]
                [Description("Interlaced packed fields")]
                InterlacedPackedFields = 2,

                [XmlEnum("3")]
                [EnumMember(Value = "3")]
                [Description("Mixed fields interlaced")]
                MixedFieldsInterlaced = 3,
            }

            /// <summary>
            /// Uses the same digit scheme as FrameLayout, from 0 for Unknown to 2. It is the enum
            /// behind FieldDominanceRule.
            /// </summary>
            public enum FieldDominance
            {
                [XmlEnum("0")]
                [EnumMember(Value = "0")]
                [Description("Unknown")]
                Unknown = 0,

                [XmlEnum("1")]
                [EnumMember(Value = "1")]
                [Description("Top field first")]
                TopFieldFirst = 1,

                [Description("Bottom field first")]
                [XmlEnum("2")]
                [EnumMember(Value = "2")]
                ButtomFieldFirst = 2,
            }

            /// <summary>
            /// Lossy and Lossless are written under their own names. Unknown is the 0 member and
            /// therefore the default.
            /// </summary>
            public enum CompressionMode
            {
                [XmlEnum("")]
                [EnumMember(Value = "")]
                [Description("Unknown")]
                Unknown = 0,

                [XmlEnum("Lossy")]
                [EnumMember(Value = "Lossy")]
                [Description("Lossy")]
                Lossy = 1,

                [XmlEnum("Lossless")]
                [EnumMember(Value = "Lossless")]
                [Description("Lossless")]
                Lossless = 2,
            }

            #endregion
        }

        /// <summary>
        /// Per-audio-track properties plus MCA labelling and display-only Dolby metadata. Sample
        /// rates and bit rate are ints, and output quantization is a double. Measured loudness is a
        /// nullable double checked with plain DoubleRule rather than LoudnessDoubleRule, so it is
        /// not rounded to the monitor's display setting.
        /// </summary>
        public class Audio : TrackAsset
        {
            #region Field
            /// <summary>
            /// Strings start as null, ints and longs at 0, and _integrated_loudness at null. The
            /// MCA label objects and both metadata objects also start null.
            /// </summary>
            string _filename;
            int _channels;
            string _codec;
            int _sampling;
            int _bitrate;
            int _quantization;
            int _output_sampling;
            double _output_quantization;
            long _total_frames;
            string _total_time;
            string _channel_layout;
            string _essence_profile;
            string _language;
            int _dialnorm;
            string _program_name;
            long _origin;
            string _detected_language;
            double? _integrated_loudness;
            /// <summary>
            /// Written with its full namespace to name the loudness measurement type. The property
            /// below reaches the same type through the shorter AudioLoudnessManager prefix.
            /// </summary>
            CommonControls.Code.MainPlayer.AudioLoudnessManager.LoudnessMeasurementWork _loudness_measurement_result;
            MCAGroupLabel _mca_group_label;
            List<MCAChannelLabel> _mca_channel_labels;
            ExtraMetadata _extraMetadata;
            AssetPackage.UserDefinedMetadata _userDefinedMetadata;
            #endregion
            #region Property

            [Description("Filename")]
            [ValidationRule(typeof(StringRule))]
            public string filename
            {
                get { return _filename; }
                set
                {
                    if (string.Equals(_filename, value))
                        return;
                    _filename = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Channel count as an int. Nothing here checks it against mca_channel_labels.Count.
            /// </summary>
            [Description("Audio Channels")]
            [ValidationRule(typeof(IntRule))]
            public int channels
            {
                get { return _channels; }
                set
                {
                    if (_channels == value)
                        return;
                    _channels = value;
                    OnPropertyChanged();
                }
            }

            [ValidationRule(typeof(StringRule))]
            [Description("Audio Codec")]
            public string codec
            {
                get { return _codec; }
                set
                {
                    if (string.Equals(_codec, value))
                        return;
                    _codec = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// The format prints the first value with one decimal and writes the second value
            /// directly before Hz. The stored value is a whole-number int.
            /// </summary>
            [Description("Audio Sampling Rate")]
            [ValidationRule(typeof(IntRule))]
            [DisplayWithFormatInUnits("{0:0.0} {1}Hz")]
            public int sampling
            {
                get { return _sampling; }
                set
                {
                    if (_sampling == value)
                        return;
                    _sampling = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// An int, so values top out at 2,147,483,647, unlike Video.bitrate, which is a long.
            /// It uses the same three-decimal bps format.
            /// </summary>
            [Description("Audio Bit Rate")]
            [ValueChangedDynamically]
            [ValidationRule(typeof(IntRule))]
            [DisplayWithFormatInUnits("{0:0.000} {1}bps", false, true)]
            public int bitrate
            {
                get { return _bitrate; }
                set
                {
                    if (_bitrate == value)
                        return;
                    _bitrate = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Source quantization depth as an int, separate from output_quantization, which is a
            /// double.
            /// </summary>
            [Description("Quantization Depth")]
            [ValidationRule(typeof(IntRule))]
            public int quantization
            {
                get { return _quantization; }
                set
                {
                    if (_quantization == value)
                        return;
                    _quantization = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Output rate kept separately from sampling. Nothing here derives one from the other.
            /// </summary>
            [Description("Output Sampling Rate")]
            [ValidationRule(typeof(IntRule))]
            [DisplayWithFormatInUnits("{0:0.0} {1}Hz")]

            public int output_sampling
            {
                get { return _output_sampling; }
                set
                {
                    if (_output_sampling == value)
                        return;
                    _output_sampling = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// A double, unlike quantization. == is used, so NaN assigned again raises the event
            /// each time.
            /// </summary>
            [ValidationRule(typeof(DoubleRule))]
            [Description("Output Quantization Depth")]
            public double output_quantization
            {
                get { return _output_quantization; }
                set
                {
                    if (_output_quantization == value)
                        return;
                    _output_quantization = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// Audio frame count. It is independent of Video.total_frames, and nothing here matches
            /// the two.
            /// </summary>
            [Description("Total Frames")]
            [ValueChangedDynamically]
            [ValidationRule(typeof(Int64Rule))]
            public long total_frames
            {
                get { return _total_frames; }
                set
                {
                    if (_total_frames == value)
                        return;
                    _total_frames = value;
                    OnPropertyChanged();
                }
            }

            [ValidationRule(typeof(StringRule))]
            [Description("Total Time")]
            [ValueChangedDynamically]
            public string total_time
            {
                get { return _total_time; }
                set
                {
                    if (string.Equals(_total_time, value))
                        return;
                    _total_time = value;
                    OnPropertyChanged();
                }
            }

            [ValidationRule(typeof(StringRule))]
            [Description("Channel Layout")]
            public string channel_layout
            {
                get { return _channel_layout; }
                set
                {
                    if (string.Equals(_channel_layout, value))
                        return;
                    _channel_layout = value;
                    OnPropertyChanged();
                }
            }

            [ValidationRule(typeof(StringRule))]
            [Description("Essence Profile")]
            public string essence_profile
            {
                get { return _essence_profile; }
                set
                {
                    if (string.Equals(_essence_profile, value))
                        return;
                    _essence_profile = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// The declared language. detected_language below is a separate field, and nothing here
            /// compares the two.
            /// </summary>
            [ValidationRule(typeof(StringRule))]
            [Description("Language")]
            public string language
            {
                get { return _language; }
                set
                {
                    if (string.Equals(_language, value))
                        return;
                    _language = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Carries the Dialnorm marker and is stored as a whole number. It starts at 0 until
            /// set.
            /// </summary>
            [Dialnorm]
            [ValidationRule(typeof(IntRule))]
            [Description("Dialnorm")]
            public int dialnorm
            {
                get { return _dialnorm; }
                set
                {
                    if (_dialnorm == value)
                        return;
                    _dialnorm = value;
                    OnPropertyChanged();
                }
            }

            [ValidationRule(typeof(StringRule))]
            [Description("Program Name")]
            public string program_name
            {
                get { return _program_name; }
                set
                {
                    if (string.Equals(_program_name, value))
                        return;
                    _program_name = value;
                    OnPropertyChanged();
                }
            }

            [ValidationRule(typeof(Int64Rule))]
            [Description("Origin")]
            public long origin
            {
                get { return _origin; }
                set
                {
                    if (_origin == value)
                        return;
                    _origin = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Held apart from language so a detected value never overwrites the declared one
            /// through this class.
            /// </summary>
            [ValidationRule(typeof(StringRule))]
            [Description("Detected Language")]
            public string detected_language
            {
                get { return _detected_language; }
                set
                {
                    if (string.Equals(_detected_language, value))
                        return;
                    _detected_language = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// A single measured figure, null until measured. Unlike the Loudness block, it is not
            /// rounded by LoudnessDoubleRule during validation.
            /// </summary>
            [ValidationRule(typeof(DoubleRule))]
            [Description("Measured Loudness")]
            public double? integrated_loudness
            {
                get { return _integrated_loudness; }
                set
                {
                    if (Equals(_integrated_loudness, value))
                        return;
                    _integrated_loudness = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// JsonIgnoreInQcReport is its own attribute type, not Json.NET's JsonIgnore, so
            /// Serialize here still writes this value along with the track.
            /// </summary>
            [ExcludedInAssetMetadataWindow]
            [ExcludeInValidationTemplate]
            [AnnotationProject.QCReport.QCReportManager.JsonIgnoreInQcReport]
            public AudioLoudnessManager.LoudnessMeasurementWork loudness_measurement_result
            {
                get { return _loudness_measurement_result; }
                set
                {
                    // Uses the measurement type's own Equals. Assigning the same instance again
                    // returns early.
                    if (Equals(_loudness_measurement_result, value))
                        return;
                    _loudness_measurement_result = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Null until set. MCAGroupLabel.IsEmpty can tell a created but blank label from a
            /// filled one.
            /// </summary>
            [Description("MCA Group Label")]
            [ExcludeInValidationTemplate]
            public MCAGroupLabel mca_group_label
            {
                get { return _mca_group_label; }
                set
                {
                    if (Equals(_mca_group_label, value))
                        return;
                    _mca_group_label = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// The list is never created by this class, so it stays null until assigned. Like the
            /// other lists, only a new list instance raises the event.
            /// </summary>
            [ExcludeInValidationTemplate]
            public List<MCAChannelLabel> mca_channel_labels
            {
                get { return _mca_channel_labels; }
                set
                {
                    if (Equals(_mca_channel_labels, value))
                        return;
                    _mca_channel_labels = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// JsonIgnore leaves it out of Serialize, so after Deserialize it is null even if it
            /// held data before.
            /// </summary>
            [JsonIgnore]
            [ExcludeInValidationTemplate]
            [Description("Extra Metadata")]
            public ExtraMetadata extraMetadata
            {
                get { return _extraMetadata; }
                set
                {
                    if (Equals(_extraMetadata, value))
                        return;
                    _extraMetadata = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// XmlIgnore keeps XmlSerializer from reading or writing it. JSON still carries it,
            /// since it has no JsonIgnore.
            /// </summary>
            [XmlIgnore]
            [ExcludeInValidationTemplate]
            [Description("User Defined Metadata")]
            public AssetPackage.UserDefinedMetadata userDefinedMetadata
            {
                get { return _userDefinedMetadata; }
                set
                {
                    if (Equals(_userDefinedMetadata, value))
                        return;
                    _userDefinedMetadata = value;
                    OnPropertyChanged();
                }
            }

            #endregion

            #region MCA MetaData
            /// <summary>
            /// Implements INotifyPropertyChanged itself instead of deriving from Asset. All eight
            /// properties are strings that follow the same compare, store and raise setter.
            /// </summary>
            public class MCAGroupLabel : INotifyPropertyChanged
            {
                #region Field

                /// <summary>
                /// Every field is a string that starts as null, so a new label is empty by
                /// IsEmpty's test.
                /// </summary>
                string _mca_title;
                string _mca_title_version;
                string _mca_tag_name;
                string _mca_tag_symbol;
                string _mca_label_dictionary_id;
                string _mca_audio_element_kind;
                string _mca_audio_content_kind;
                string _RFC5646_spoken_language;

                #endregion

                #region Property

                /// <summary>
                /// Each label field is checked with StringRule and compared ordinally in its
                /// setter.
                /// </summary>
                [Description("Title")]
                [ValidationRule(typeof(StringRule))]
                public string mca_title
                {
                    get { return _mca_title; }
                    set
                    {
                        if (string.Equals(_mca_title, value))
                            return;
                        _mca_title = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Title Version")]
                [ValidationRule(typeof(StringRule))]
                public string mca_title_version
                {
                    get { return _mca_title_version; }
                    set
                    {
                        if (string.Equals(_mca_title_version, value))
                            return;
                        _mca_title_version = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Tag Name")]
                [ValidationRule(typeof(StringRule))]
                public string mca_tag_name
                {
                    get { return _mca_tag_name; }
                    set
                    {
                        if (string.Equals(_mca_tag_name, value))
                            return;
                        _mca_tag_name = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Tag Symbol")]
                [ValidationRule(typeof(StringRule))]
                public string mca_tag_symbol
                {
                    get { return _mca_tag_symbol; }
                    set
                    {
                        if (string.Equals(_mca_tag_symbol, value))
                            return;
                        _mca_tag_symbol = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Label Dictionary ID")]
                [ValidationRule(typeof(StringRule))]
                public string mca_label_dictionary_id
                {
                    get { return _mca_label_dictionary_id; }
                    set
                    {
                        if (string.Equals(_mca_label_dictionary_id, value))
                            return;
                        _mca_label_dictionary_id = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Audio Element Kind")]
                [ValidationRule(typeof(StringRule))]
                public string mca_audio_element_kind
                {
                    get { return _mca_audio_element_kind; }
                    set
                    {
                        if (string.Equals(_mca_audio_element_kind, value))
                            return;
                        _mca_audio_element_kind = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Audio Content Kind")]
                [ValidationRule(typeof(StringRule))]
                public string mca_audio_content_kind
                {
                    get { return _mca_audio_content_kind; }
                    set
                    {
                        if (string.Equals(_mca_audio_content_kind, value))
                            return;
                        _mca_audio_content_kind = value;
                        OnPropertyChanged();
                    }
                }

                /// <summary>
                /// Kept as the spoken-language text it is given. Nothing here checks its format.
                /// </summary>
                [Description("RFC5646 Spoken Language")]
                [ValidationRule(typeof(StringRule))]
                public string RFC5646_spoken_language
                {
                    get { return _RFC5646_spoken_language; }
                    set
                    {
                        if (string.Equals(_RFC5646_spoken_language, value))
                            return;
                        _RFC5646_spoken_language = value;
                        OnPropertyChanged();
                    }
                }

                #endregion

                /// <summary>
                /// Reflects over the public properties of the runtime type and returns true only if
                /// every value is null, stopping at the first non-null. Any non-null string, even
                /// whitespace, makes the label non-empty.
                /// </summary>
                public bool IsEmpty()
                {
                    // GetProperties with no flags returns the public properties, both instance and
                    // static. A derived type's extra public properties are included because
                    // GetType returns the runtime type.
                    var ps = GetType().GetProperties();
                    bool isEmpty = true;
                    foreach (var p in ps)
                    {
                        var value = p.GetValue(this);
                        // Every property here is a string, so only null counts as empty. A
                        // value-typed property added later would box to a non-null value and make
                        // this return false every time.
                        if (value != null)
                        {
                            isEmpty = false;
                            break;
                        }
                    }
                    return isEmpty;
                }

                #region Property Changed Event Handler

                /// <summary>
                /// Keeps subscribers out of field-walking serializers, as in the root class.
                /// </summary>
                [NonSerialized]
                PropertyChangedEventHandler _propertyChanged;
                public event PropertyChangedEventHandler PropertyChanged
                {
                    add { _propertyChanged += value; }
                    remove { _propertyChanged -= value; }
                }

                public virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
                {
                    _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
                }
                #endregion
            }

            /// <summary>
            /// Plain auto-properties with no change notification. Editing a label inside
            /// mca_channel_labels raises no event anywhere.
            /// </summary>
            public class MCAChannelLabel 
            {
                #region Property

                [Description("Channel ID")]
                [ValidationRule(typeof(StringRule))]
                public string mca_channel_id { get; set; }

                [Description("Tag Name")]
                [ValidationRule(typeof(StringRule))]
                public string mca_tag_name { get; set; }

                [Description("Tag Symbol")]
                [ValidationRule(typeof(StringRule))]
                public string mca_tag_symbol { get; set; }

                [Description("Label Dictionary ID")]
                [ValidationRule(typeof(StringRule))]
                public string mca_label_dictionary_id { get; set; }

                #endregion

                /// <summary>
                /// Same reflection test as MCAGroupLabel.IsEmpty: true only when all four strings
                /// are null.
                /// </summary>
                public bool IsEmpty()
                {
                    var ps = GetType().GetProperties();
                    bool isEmpty = true;
                    foreach (var p in ps)
                    {
                        var value = p.GetValue(this);
                        if (value != null)
                        {
                            isEmpty = false;
                            break;
                        }
                    }
                    return isEmpty;
                }

            }
            #endregion

            #region Extra MetaData for Display

            /// <summary>
            /// Derives from ObjectWithApplyDefaultValue directly, not from Asset. It holds five
            /// Dolby metadata objects from AXPlayerWrapper, each null until set.
            /// </summary>
            public class ExtraMetadata : ObjectWithApplyDefaultValue
            {
                #region Property

                /// <summary>
                /// Dolby Digital Plus Evolution Status
                /// </summary>
                [Description("Dolby Digital Plus Evolution Status")]
                public AXPlayerWrapper.DolbyDigitalPlusEvolutionStatus dolbyDigitalPlusEvolutionStatus
                {
                    get { return _dolbyDigitalPlusEvolutionStatus; }
                    set
                    {
                        // Uses each AXPlayerWrapper type's own Equals. Assigning the same instance
                        // again returns early.
                        if (Equals(_dolbyDigitalPlusEvolutionStatus, value))
                            return;
                        _dolbyDigitalPlusEvolutionStatus = value;
                        OnPropertyChanged();
                    }
                }
                AXPlayerWrapper.DolbyDigitalPlusEvolutionStatus _dolbyDigitalPlusEvolutionStatus;

                /// <summary>
                /// Dolby Digital Plus Metadata
                /// </summary>
                [Description("Dolby Digital Plus Metadata")]
                public AXPlayerWrapper.DolbyDigitalPlusMetadata dolbyDigitalPlusMetadata
                {
                    get { return _dolbyDigitalPlusMetadata; }
                    set
                    {
                        if (Equals(_dolbyDigitalPlusMetadata, value))
                            return;
                        _dolbyDigitalPlusMetadata = value;
                        OnPropertyChanged();
                    }
                }
                AXPlayerWrapper.DolbyDigitalPlusMetadata _dolbyDigitalPlusMetadata;

                /// <summary>
                /// Dolby Atmos Metadata
                /// </summary>
                [Description("Dolby Atmos Metadata")]
                public AXPlayerWrapper.DolbyAtmosMetadata dolbyAtmosMetadata
                {
                    get { return _dolbyAtmosMetadata; }
                    set
                    {
                        if (Equals(_dolbyAtmosMetadata, value))
                            return;
                        _dolbyAtmosMetadata = value;
                        OnPropertyChanged();
                    }
                }
                AXPlayerWrapper.DolbyAtmosMetadata _dolbyAtmosMetadata;

                /// <summary>
                /// Dolby Atmos Program Level Metadata
                /// </summary>
                [Description("Dolby Atmos Program Level Metadata")]
                public AXPlayerWrapper.DolbyAtmosMasterMetadata dolbyAtmosMasterMetadata
                {
                    get { return _dolbyAtmosMasterMetadata; }
                    set
                    {
                        if (Equals(_dolbyAtmosMasterMetadata, value))
                            return;
                        _dolbyAtmosMasterMetadata = value;
                        OnPropertyChanged();
                    }
                }
                AXPlayerWrapper.DolbyAtmosMasterMetadata _dolbyAtmosMasterMetadata;

                /// <summary>
                /// Dolby E Metadata
                /// </summary>
                [Description("Dolby E Metadata")]
                public AXPlayerWrapper.DolbyEMetadata dolbyEMetadata
                {
                    get { return _dolbyEMetadata; }
                    set
                    {
                        if (Equals(_dolbyEMetadata, value))
                            return;
                        _dolbyEMetadata = value;
                        OnPropertyChanged();
                    }
                }
                AXPlayerWrapper.DolbyEMetadata _dolbyEMetadata;
                #endregion
            }

            #endregion
        }

        /// <summary>
        /// Per-timecode-track properties. Start and end are kept as the text given, and the
        /// drop-frame flag and mode are enums with their own rules.
        /// </summary>
        public class Timecode : TrackAsset
        {
            #region Field

            string _filename;
            string _type;
            string _start;
            string _end;
            DropFrameMode _drop_frame;
            TimecodeMode _mode;
            long _origin;

            #endregion

            #region Property

            [Description("Filename")]
            [ValidationRule(typeof(StringRule))]
            public string filename
            {
                get { return _filename; }
                set
                {
                    if (string.Equals(_filename, value))
                        return;
                    _filename = value;
                    OnPropertyChanged();
                }
            }

            [Description("Type")]
            [ValidationRule(typeof(StringRule))]
            public string type
            {
                get { return _type; }
                set
                {
                    if (string.Equals(_type, value))
                        return;
                    _type = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Start and end are strings, so 10:00:00:00 and 10:00:00;00 are stored as given.
            /// Nothing here parses them or checks end against start.
            /// </summary>
            [ValidationRule(typeof(StringRule))]
            [Description("Start")]
            public string start
            {
                get { return _start; }
                set
                {
                    if (string.Equals(_start, value))
                        return;
                    _start = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Marked ValueChangedDynamically, like the totals on Video and Audio.
            /// </summary>
            [ValueChangedDynamically]
            [ValidationRule(typeof(StringRule))]
            [Description("End")]
            public string end
            {
                get { return _end; }
                set
                {
                    if (string.Equals(_end, value))
                        return;
                    _end = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Defaults to DropFrame, because that member's numeric value is 0.
            /// </summary>
            [Description("Drop Frame")]
            [ValidationRule(typeof(DropFrameModeRule))]
            public DropFrameMode drop_frame
            {
                get { return _drop_frame; }
                set
                {
                    if (_drop_frame == value)
                        return;
                    _drop_frame = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Defaults to Striped, the 0 member.
            /// </summary>
            [Description("Mode")]
            [ValidationRule(typeof(TimecodeModeRule))]
            public TimecodeMode mode
            {
                get { return _mode; }
                set
                {
                    if (_mode == value)
                        return;
                    _mode = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// long, matching the origin properties on the other track types.
            /// </summary>
            [ValidationRule(typeof(Int64Rule))]
            [Description("Origin")]
            public long origin
            {
                get { return _origin; }
                set
                {
                    if (_origin == value)
                        return;
                    _origin = value;
                    OnPropertyChanged();
                }
            }
            #endregion
            #region Enumeration Custom Validation Rule
            /// <summary>
            /// Fix EnumRule to the two timecode enums for the ValidationRule attributes above.
            /// </summary>
            public class DropFrameModeRule : EnumRule<DropFrameMode>{}
            public class TimecodeModeRule : EnumRule<TimecodeMode>{}
            #endregion

            #region Enumeration Class
            /// <summary>
            /// The numeric values and the serialized text run opposite ways: DropFrame is 0 in
            /// memory but written as 1, and NonDropFrame is 1 in memory but written as 0. Code that
            /// casts to int must not treat the number as the text.
            /// </summary>
            public enum DropFrameMode 
            {
                /// <summary>
                /// Text 1 read from XML becomes DropFrame, whose numeric value is 0.
                /// </summary>
                [XmlEnum("1")]
                [EnumMember(Value = "1")]
                [Description("Drop frame")]
                DropFrame = 0,

                /// <summary>
                /// Text 0 read from XML becomes NonDropFrame, whose numeric value is 1.
                /// </summary>
                [XmlEnum("0")]
                [EnumMember(Value = "0")]
                [Description("Non-Drop frame")]
                NonDropFrame = 1,
            }

            /// <summary>
            /// Both members serialize under their own names.
            /// </summary>
            public enum TimecodeMode
            {
                [XmlEnum("Striped")]
                [EnumMember(Value = "Striped")]
                Striped = 0,

                [XmlEnum("Embedded")]
                [EnumMember(Value = "Embedded")]
                Embedded = 1,
            }

            #endregion
        }

        /// <summary>
        /// Entries of the subtitles list, labelled Live Captions. They carry a name and an origin,
        /// which ExternalSubtitle lacks.
        /// </summary>
        public class Subtitle : TrackAsset
        {
            #region Fields

            /// <summary>
            /// All strings start as null and origin at 0.
            /// </summary>
            string _filename;
            string _language;
            string _name;
            string _type;
            long _origin;
            AssetPackage.UserDefinedMetadata _userDefinedMetadata;

            #endregion

            #region Properties

            [Description("Filename")]
            [ValidationRule(typeof(StringRule))]
            public string filename
            {
                get { return _filename; }
                set
                {
                    if (string.Equals(_filename, value))
                        return;
                    _filename = value;
                    OnPropertyChanged();
                }
            }

            [Description("Language")]
            [ValidationRule(typeof(StringRule))]
            public string language
            {
                get { return _language; }
                set
                {
                    if (string.Equals(_language, value))
                        return;
                    _language = value;
                    OnPropertyChanged();
                }
            }

            [Description("Name")]
            [ValidationRule(typeof(StringRule))]
            public string name
            {
                get { return _name; }
                set
                {
                    if (string.Equals(_name, value))
                        return;
                    _name = value;
                    OnPropertyChanged();
                }
            }

            [Description("Type")]
            [ValidationRule(typeof(StringRule))]
            public string type
            {
                get { return _type; }
                set
                {
                    if (string.Equals(_type, value))
                        return;
                    _type = value;
                    OnPropertyChanged();
                }
            }

            [Description("Origin")]
            [ValidationRule(typeof(Int64Rule))]
            public long origin
            {
                get { return _origin; }
                set
                {
                    if (_origin == value)
                        return;
                    _origin = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// XmlIgnore drops it from XML while JSON keeps it, the same as
            /// Audio.userDefinedMetadata.
            /// </summary>
            [XmlIgnore]
            [ExcludeInValidationTemplate]
            [Description("User Defined Metadata")]
            public AssetPackage.UserDefinedMetadata userDefinedMetadata
            {
                get { return _userDefinedMetadata; }
                set
                {
                    if (Equals(_userDefinedMetadata, value))
                        return;
                    _userDefinedMetadata = value;
                    OnPropertyChanged();
                }
            }

            #endregion
        }

        /// <summary>
        /// Entries of externalSubtitles. They have a detected language and a captions subtype, but
        /// no name or origin. The fields are declared after the properties.
        /// </summary>
        public class ExternalSubtitle: TrackAsset
        {
            #region Properties
            [Description("Filename")]
            [ValidationRule(typeof(StringRule))]
            public string filename
            {
                get { return _filename; }
                set
                {
                    if (string.Equals(_filename, value))
                        return;
                    _filename = value;
                    OnPropertyChanged();
                }
            }

            [Description("Language")]
            [ValidationRule(typeof(StringRule))]
            public string language
            {
                get { return _language; }
                set
                {
                    if (string.Equals(_language, value))
                        return;
                    _language = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Held apart from language, like Audio.detected_language.
            /// </summary>
            [Description("Detected Language")]
            [ValidationRule(typeof(StringRule))]
            public string detectedLanguage
            {
                get { return _detectedLanguage; }
                set
                {
                    if (string.Equals(_detectedLanguage, value))
                        return;
                    _detectedLanguage = value;
                    OnPropertyChanged();
                }
            }

            [Description("Type")]
            [ValidationRule(typeof(StringRule))]
            public string type
            {
                get { return _type; }
                set
                {
                    if (string.Equals(_type, value))
                        return;
                    _type = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// The only property here without a ValidationRule attribute. Its label reads Captions
            /// Type.
            /// </summary>
            [Description("Captions Type")]
            [ExcludeInValidationTemplate]
            public string subType
            {
                get { return _subType; }
                set
                {
                    if (string.Equals(_subType, value))
                        return;
                    _subType = value;
                    OnPropertyChanged();
                }
            }

            [XmlIgnore]
            [ExcludeInValidationTemplate]
            [Description("User Defined Metadata")]
            public AssetPackage.UserDefinedMetadata userDefinedMetadata
            {
                get { return _userDefinedMetadata; }
                set
                {
                    if (Equals(_userDefinedMetadata, value))
                        return;
                    _userDefinedMetadata = value;
                    OnPropertyChanged();
                }
            }
            #endregion

            #region Fields
            /// <summary>
            /// All six start as null, so a new entry has neither filename nor language.
            /// </summary>
            string _filename;
            string _language;
            string _detectedLanguage;
            string _subType;
            string _type;
            AssetPackage.UserDefinedMetadata _userDefinedMetadata;
            #endregion
        }

        #endregion

        #region As_11

        /// <summary>
        /// AS-11 metadata is separated into a Core framework, which applies to the whole of the programme carried by the syndicated UI package, and Segmentation framework metadata that applies to individual segments of the programme intended for use by broadcast playout systems
        /// </summary>
        public class AS_11 : Asset
        {
            #region Properties

            /// <summary>
            /// The three framework properties start null and are never created by AS_11. The JSON
            /// keys keep the underscores: Core_Framework, Segmentation_Framework and
            /// UKDPP_Framework.
            /// </summary>
            [Description("Core Framework")]
            public CoreFramework Core_Framework
            {
                get { return _coreFramework; }
                set
                {
                    if (Equals(_coreFramework, value))
                        return;
                    _coreFramework = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Segmentation data is kept apart from Core_Framework, each with its own
            /// generationuid.
            /// </summary>
            [Description("Segmentation Framework")]
            public SegmentationFramework Segmentation_Framework
            {
                get { return _segmentationFramework; }
                set
                {
                    if (Equals(_segmentationFramework, value))
                        return;
                    _segmentationFramework = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Null until set, independent of the other two frameworks.
            /// </summary>
            [Description("UKDPP Framework")]
            public UKDPPFramework UKDPP_Framework
            {
                get { return _UKDPPFramework; }
                set
                {
                    if (Equals(_UKDPPFramework, value))
                        return;
                    _UKDPPFramework = value;
                    OnPropertyChanged();
                }
            }
            #endregion

            #region Fields

            /// <summary>
            /// Declared after the properties that use them. All three start as null.
            /// </summary>
            CoreFramework _coreFramework;
            SegmentationFramework _segmentationFramework;
            UKDPPFramework _UKDPPFramework;

            #endregion

            #region Class

            /// <summary>
            /// Core framework fields, all strings checked with StringRule. Flags such as
            /// closedcaptionspresent stay text, so true, True and 1 are stored as distinct values.
            /// </summary>
            public class CoreFramework : Asset
            {
                #region Properties

                [ValidationRule(typeof(StringRule))]
                [Description("Series Title")]
                public string seriestitle
                {
                    get { return _seriestitle; }
                    set
                    {
                        if (string.Equals(_seriestitle, value))
                            return;
                        _seriestitle = value;
                        OnPropertyChanged();
                    }
                }

                [ValidationRule(typeof(StringRule))]
                [Description("Programme Title")]
                public string programmetitle
                {
                    get { return _programmetitle; }
                    set
                    {
                        if (string.Equals(_programmetitle, value))
                            return;
                        _programmetitle = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Episode Title Episode No")]
                [ValidationRule(typeof(StringRule))]
                public string episodetitleepisodeno
                {
                    get { return _episodetitleepisodeno; }
                    set
                    {
                        if (string.Equals(_episodetitleepisodeno, value))
                            return;
                        _episodetitleepisodeno = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Shim Name")]
                [ValidationRule(typeof(StringRule))]
                public string shimname
                {
                    get { return _shimname; }
                    set
                    {
                        if (string.Equals(_shimname, value))
                            return;
                        _shimname = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Shim Version")]
                [ValidationRule(typeof(StringRule))]
                public string shimversion
                {
                    get { return _shimversion; }
                    set
                    {
                        if (string.Equals(_shimversion, value))
                            return;
                        _shimversion = value;
                        OnPropertyChanged();
                    }
                }

                /// <summary>
                /// A flag kept as text. Comparison is ordinal, so a change only in case raises the
                /// event.
                /// </summary>
                [Description("Closed Captions Present")]
                [ValidationRule(typeof(StringRule))]
                public string closedcaptionspresent
                {
                    get { return _closedcaptionspresent; }
                    set
                    {
                        if (string.Equals(_closedcaptionspresent, value))
                            return;
                        _closedcaptionspresent = value;
                        OnPropertyChanged();
                    }
                }

                [ValidationRule(typeof(StringRule))]
                [Description("Primary Audio Language")]

                public string primaryaudiolanguage
                {
                    get { return _primaryaudiolanguage; }
                    set
                    {
                        if (string.Equals(_primaryaudiolanguage, value))
                            return;
                        _primaryaudiolanguage = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Audio Track Layout")]
                [ValidationRule(typeof(StringRule))]
                public string audiotracklayout
                {
                    get { return _audiotracklayout; }
                    set
                    {
                        if (string.Equals(_audiotracklayout, value))
                            return;
                        _audiotracklayout = value;
                        OnPropertyChanged();
                    }
                }

                [ValidationRule(typeof(StringRule))]
                [Description("Closed Captions Type")]
                public string closedcaptionstype
                {
                    get { return _closedcaptionstype; }
                    set
                    {
                        if (string.Equals(_closedcaptionstype, value))
                            return;
                        _closedcaptionstype = value;
                        OnPropertyChanged();
                    }
                }

                /// <summary>
                /// Each framework keeps its own generationuid. Setting one leaves the others
                /// unchanged.
                /// </summary>
                [Description("Generation UID")]
                [ValidationRule(typeof(StringRule))]
                public string generationuid
                {
                    get { return _generationuid; }
                    set
                    {
                        if (string.Equals(_generationuid, value))
                            return;
                        _generationuid = value;
                        OnPropertyChanged();
                    }
                }
                #endregion

                #region Fields
                string _seriestitle;
                string _programmetitle;
                string _episodetitleepisodeno;
                string _shimname;
                string _shimversion;
                string _closedcaptionspresent;
                string _primaryaudiolanguage;
                string _audiotracklayout;
                string _closedcaptionstype;
                string _generationuid;
                #endregion
            }

            /// <summary>
            /// Part number and total are text. Nothing here parses them or checks that partnumber
            /// does not exceed parttotal.
            /// </summary>
            public class SegmentationFramework : Asset
            {
                #region Fields

                string _partnumber;
                string _parttotal;
                string _generationuid;

                #endregion

                #region Properties
                /// <summary>
                /// Compared ordinally, so 1 and 01 count as different values.
                /// </summary>
                [Description("Part Number")]
                [ValidationRule(typeof(StringRule))]
                public string partnumber
                {
                    get { return _partnumber; }
                    set
                    {
                        if (string.Equals(_partnumber, value))
                            return;
                        _partnumber = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Part Total")]
                [ValidationRule(typeof(StringRule))]
                public string parttotal
                {
                    get { return _parttotal; }
                    set
                    {
                        if (string.Equals(_parttotal, value))
                            return;
                        _parttotal = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Generation UID")]
                [ValidationRule(typeof(StringRule))]
                public string generationuid
                {
                    get { return _generationuid; }
                    set
                    {
                        if (string.Equals(_generationuid, value))
                            return;
                        _generationuid = value;
                        OnPropertyChanged();
                    }
                }
                #endregion
            }

            /// <summary>
            /// UK JALLETOR fields. Dates, years, durations and yes or no flags are all kept as text as
            /// read.
            /// </summary>
            public class UKDPPFramework : Asset
            {
                #region Fields

                /// <summary>
                /// Every field is a string that starts as null. None is parsed or cross-checked
                /// with the other frameworks.
                /// </summary>
                string _productionnumber;
                string _synopsis;
                string _audiodescriptionpresent;
                string _signingpresent;
                string _opencaptionspresent;
                string _copyrightyear;
                string _mode3d;
                string _secondaryaudiolanguage;
                string _tertiaryaudiolanguage;
                string _lineupstart;
                string _identclockstart;
                string _originator;
                string _compliantaudiostandard;
                string _totalnumberofparts;
                string _completiondate;
                string _contactemail;
                string _contacttelephoneno;
                string _psepass;
                string _otheridentifiertype;
                string _distributor;
                string _pictureratio;
                string _productplacement;
                string _videocomments;
                string _audiocomments;
                string _totalprogrammeduration;
                string _textlesselementsexist;
                string _programmehastext;
                string _generationuid;

                #endregion

                #region Properties

                [Description("Production Number")]
                [ValidationRule(typeof(StringRule))]
                public string productionnumber
                {
                    get { return _productionnumber; }
                    set
                    {
                        if (string.Equals(_productionnumber, value))
                            return;
                        _productionnumber = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Synopsis")]
                [ValidationRule(typeof(StringRule))]

                public string synopsis
                {
                    get { return _synopsis; }
                    set
                    {
                        if (string.Equals(_synopsis, value))
                            return;
                        _synopsis = value;
                        OnPropertyChanged();
                    }
                }

                /// <summary>
                /// A present flag kept as text, like signingpresent and opencaptionspresent.
                /// </summary>
                [Description("Audio Description Present")]
                [ValidationRule(typeof(StringRule))]
                public string audiodescriptionpresent
                {
                    get { return _audiodescriptionpresent; }
                    set
                    {
                        if (string.Equals(_audiodescriptionpresent, value))
                            return;
                        _audiodescriptionpresent = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Signing Present")]
                [ValidationRule(typeof(StringRule))]
                public string signingpresent
                {
                    get { return _signingpresent; }
                    set
                    {
                        if (string.Equals(_signingpresent, value))
                            return;
                        _signingpresent = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Open Captions Present")]
                [ValidationRule(typeof(StringRule))]
                public string opencaptionspresent
                {
                    get { return _opencaptionspresent; }
                    set
                    {
                        if (string.Equals(_opencaptionspresent, value))
                            return;
                        _opencaptionspresent = value;
                        OnPropertyChanged();
                    }
                }

                /// <summary>
                /// Stored as given. A year such as 2021 is not checked to be four digits.
                /// </summary>
                [Description("Copyright Year")]
                [ValidationRule(typeof(StringRule))]
                public string copyrightyear
                {
                    get { return _copyrightyear; }
                    set
                    {
                        if (string.Equals(_copyrightyear, value))
                            return;
                        _copyrightyear = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Mode 3D")]
                [ValidationRule(typeof(StringRule))]
                public string mode3d
                {
                    get { return _mode3d; }
                    set
                    {
                        if (string.Equals(_mode3d, value))
                            return;
                        _mode3d = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Secondary Audio Language")]
                [ValidationRule(typeof(StringRule))]

                public string secondaryaudiolanguage
                {
                    get { return _secondaryaudiolanguage; }
                    set
                    {
                        if (string.Equals(_secondaryaudiolanguage, value))
                            return;
                        _secondaryaudiolanguage = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Tertiary Audio Language")]
                [ValidationRule(typeof(StringRule))]
                public string tertiaryaudiolanguage
                {
                    get { return _tertiaryaudiolanguage; }
                    set
                    {
                        if (string.Equals(_tertiaryaudiolanguage, value))
                            return;
                        _tertiaryaudiolanguage = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Line Up Start")]
                [ValidationRule(typeof(StringRule))]

                public string lineupstart
                {
                    get { return _lineupstart; }
                    set
                    {
                        if (string.Equals(_lineupstart, value))
                            return;
                        _lineupstart = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Ident Clock Start")]
                [ValidationRule(typeof(StringRule))]
                public string identclockstart
                {
                    get { return _identclockstart; }
                    set
                    {
                        if (string.Equals(_identclockstart, value))
                            return;
                        _identclockstart = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Originator")]
                [ValidationRule(typeof(StringRule))]
                public string originator
                {
                    get { return _originator; }
                    set
                    {
                        if (string.Equals(_originator, value))
                            return;
                        _originator = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Compliant Audio Standard")]
                [ValidationRule(typeof(StringRule))]
                public string compliantaudiostandard
                {
                    get { return _compliantaudiostandard; }
                    set
                    {
                        if (string.Equals(_compliantaudiostandard, value))
                            return;
                        _compliantaudiostandard = value;
                        OnPropertyChanged();
                    }
                }

                /// <summary>
                /// Independent of SegmentationFramework.parttotal. Nothing here keeps the two in
                /// step.
                /// </summary>
                [Description("Total Number Of Parts")]
                [ValidationRule(typeof(StringRule))]
                public string totalnumberofparts
                {
                    get { return _totalnumberofparts; }
                    set
                    {
                        if (string.Equals(_totalnumberofparts, value))
                            return;
                        _totalnumberofparts = value;
                        OnPropertyChanged();
                    }
                }

                /// <summary>
                /// Dates are compared as text, so two spellings of the same date count as a change.
                /// </summary>
                [Description("Completion Date")]
                [ValidationRule(typeof(StringRule))]
                public string completiondate
                {
                    get { return _completiondate; }
                    set
                    {
                        if (string.Equals(_completiondate, value))
                            return;
                        _completiondate = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Contact Email")]
                [ValidationRule(typeof(StringRule))]
                public string contactemail
                {
                    get { return _contactemail; }
                    set
                    {
                        if (string.Equals(_contactemail, value))
                            return;
                        _contactemail = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Contact Telephone No")]
                [ValidationRule(typeof(StringRule))]
                public string contacttelephoneno
                {
                    get { return _contacttelephoneno; }
                    set
                    {
                        if (string.Equals(_contacttelephoneno, value))
                            return;
                        _contacttelephoneno = value;
                        OnPropertyChanged();
                    }
                }

                [Description("PSE Pass")]
                [ValidationRule(typeof(StringRule))]
                public string psepass
                {
                    get { return _psepass; }
                    set
                    {
                        if (string.Equals(_psepass, value))
                            return;
                        _psepass = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Other Identifier Type")]
                [ValidationRule(typeof(StringRule))]
                public string otheridentifiertype
                {
                    get { return _otheridentifiertype; }
                    set
                    {
                        if (string.Equals(_otheridentifiertype, value))
                            return;
                        _otheridentifiertype = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Distributor")]
                [ValidationRule(typeof(StringRule))]
                public string distributor
                {
                    get { return _distributor; }
                    set
                    {
                        if (string.Equals(_distributor, value))
                            return;
                        _distributor = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Picture Ratio")]
                [ValidationRule(typeof(StringRule))]
                public string pictureratio
                {
                    get { return _pictureratio; }
                    set
                    {
                        if (string.Equals(_pictureratio, value))
                            return;
                        _pictureratio = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Product Placement")]
                [ValidationRule(typeof(StringRule))]
                public string productplacement
                {
                    get { return _productplacement; }
                    set
                    {
                        if (string.Equals(_productplacement, value))
                            return;
                        _productplacement = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Video Comments")]
                [ValidationRule(typeof(StringRule))]
                public string videocomments
                {
                    get { return _videocomments; }
                    set
                    {
                        if (string.Equals(_videocomments, value))
                            return;
                        _videocomments = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Audio Comments")]
                [ValidationRule(typeof(StringRule))]
                public string audiocomments
                {
                    get { return _audiocomments; }
                    set
                    {
                        if (string.Equals(_audiocomments, value))
                            return;
                        _audiocomments = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Total Programme Duration")]
                [ValidationRule(typeof(StringRule))]
                public string totalprogrammeduration
                {
                    get { return _totalprogrammeduration; }
                    set
                    {
                        if (string.Equals(_totalprogrammeduration, value))
                            return;
                        _totalprogrammeduration = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Textless Elements Exist")]
                [ValidationRule(typeof(StringRule))]
                public string textlesselementsexist
                {
                    get { return _textlesselementsexist; }
                    set
                    {
                        if (string.Equals(_textlesselementsexist, value))
                            return;
                        _textlesselementsexist = value;
                        OnPropertyChanged();
                    }
                }

                [Description("Programme Has Text")]
                [ValidationRule(typeof(StringRule))]
                public string programmehastext
                {
                    get { return _programmehastext; }
                    set
                    {
                        if (string.Equals(_programmehastext, value))
                            return;
                        _programmehastext = value;
                        OnPropertyChanged();
                    }
                }

                /// <summary>
                /// Separate from the generationuid values in the other two frameworks.
                /// </summary>
                [Description("Generation UID")]
                [ValidationRule(typeof(StringRule))]
                public string generationuid
                {
                    get { return _generationuid; }
                    set
                    {
                        if (string.Equals(_generationuid, value))
                            return;
                        _generationuid = value;
                        OnPropertyChanged();
                    }
                }
                #endregion
            }
            #endregion
        }
        #endregion

        /// <summary>
        /// Implements INotifyPropertyChanged itself, like MCAGroupLabel. It holds a single Dolby
        /// Vision data object.
        /// </summary>
        public class Dolby : INotifyPropertyChanged
        {
            #region Fields

            /// <summary>
            /// Starts null even though the constructor creates the Dolby wrapper, so
            /// dolby.dolbyVision needs a null check.
            /// </summary>
            DolbyVisionData _dolbyVision;
            #endregion

            #region Properties

            [Description("Dolby Vision")]
            public DolbyVisionData dolbyVision 
            {
                get { return _dolbyVision; }
                set 
                {
                    if (Equals(_dolbyVision, value))
                        return;
                    _dolbyVision = value;
                    OnPropertyChanged();
                }
            }

            #endregion

            #region Property Changed Event Handler

            /// <summary>
            /// Same subscriber storage as the root class, excluded from field-walking serializers.
            /// </summary>
            [NonSerialized]
            PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            public virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
            {
                _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion
        }

        /// <summary>
        /// Keeps the JALLETOR metadata as one raw XML string without parsing it. Null means none was
        /// read.
        /// </summary>
        public class JALLETORMeta : INotifyPropertyChanged
        {
            /// <summary>
            /// Starts null. Any text set here is stored without parsing, so malformed XML is
            /// accepted.
            /// </summary>
            string _JALLETORMetaXml;
            [Description("JALLETOR Metadata")]
            public string JALLETORMetaXml
            {
                get { return _JALLETORMetaXml; }
                set 
                {
                    // String.Equals is ordinal. Reformatted XML, such as added whitespace or
                    // reordered attributes, counts as a change and raises the event.
                    if (String.Equals(_JALLETORMetaXml, value))
                        return;
                    _JALLETORMetaXml = value;
                    OnPropertyChanged();
                }
            }

            #region Property Changed Event Handler

            [NonSerialized]
            PropertyChangedEventHandler _propertyChanged;
            public event PropertyChangedEventHandler PropertyChanged
            {
                add { _propertyChanged += value; }
                remove { _propertyChanged -= value; }
            }

            /// <summary>
            /// Raises with JALLETORMetaXml as the name when called from the setter. Handlers run
            /// synchronously before the setter returns.
            /// </summary>
            public virtual void OnPropertyChanged([CallerMemberName] string propertyName = "")
            {
                _propertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
            #endregion
        }
    }
}
