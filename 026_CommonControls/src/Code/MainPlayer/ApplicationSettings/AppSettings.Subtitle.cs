/*
 * Holds nested, observable option objects inside AppSettings: digital-audio pass-through codecs
 * and graphics-adapter overrides under the DVI/HDMI fullscreen group, and the Subtitle group with
 * its start-offset timecode, cache and STL editor children. Almost every property has the same
 * setter shape: compare with the backing field, return early when nothing changed, otherwise store
 * and raise OnPropertyChanged with the property name. The pass-through codec flags are stored as
 * an int, with -1 standing for "use the current default", so the XML form and the enum-typed view
 * stay in step through a pair of properties. The Subtitle constructor creates its three child
 * objects so they are not null after construction. The live-caption option clears the remembered
 * track type whenever it is switched off.
 */
using System.Timers;
using static CommonControls.Code.MainPlayer.Data.Subtitles;
using IXVELIO.Object;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using System.Collections.ObjectModel;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using TwoFactorAuthNet;
using System.ComponentModel.DataAnnotations;
using IXVELIO.Util;
using System.Windows;
using System.Xml.Serialization;
using System.Configuration;
using CommonControls.Code.MainPlayer.WebSocket;

using CommonControls.Code.MainPlayer.WebSocket.Options;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    // The class attributes (SettingsProvider, OptionInIrisAnywhereParentClass) stand on the part in AppSettings.cs.
    public partial class AppSettings : ApplicationSettingsBase
    {
        public partial class DVI_HDMI_fullscreen : ObjectWithApplyDefaultValue
        {
            public partial class DigitalAudio : ObjectWithApplyDefaultValue
            {
                /// <summary>
                /// Computed once per AppDomain from Bitwise.getAllEnable with true. The getter
                /// hands this value back whenever the stored int is -1, and the setter compares
                /// against it to decide whether to store -1.
                /// </summary>
                private static CompressedAudioCodec passThroughAudioCodecsDefaultValue = Bitwise.getAllEnable<CompressedAudioCodec>(true);
                /// <summary>
                /// Backing store for the codec flags in their serialized int form. It starts from
                /// passThroughAudioCodecsSerializedDefaultValue, and -1 in this field means the
                /// default codec set rather than a real bit pattern.
                /// </summary>
                private int _passThroughAudioCodecsSerialized = passThroughAudioCodecsSerializedDefaultValue;

                /// <summary>
                /// XmlSerializer skips this enum view; persistence goes only through
                /// passThroughAudioCodecsSerialized, which is written under this property's element
                /// name.
                /// </summary>
                [XmlIgnore]
                public CompressedAudioCodec passThroughAudioCodecs
                {
                    get
                    {
                        // -1 is the sentinel for the default set. Any other int is reinterpreted
                        // bit for bit as uint before the enum cast, so a stored -2147483648
                        // becomes uint 2147483648, which keeps only the top bit of the flags.
                        if (passThroughAudioCodecsSerialized == -1)
                            return passThroughAudioCodecsDefaultValue;
                        else
                            return (CompressedAudioCodec) unchecked((uint) passThroughAudioCodecsSerialized);
                    }
                    set
                    {
                        // Storing -1 for the default, rather than its bits, lets a saved setting
                        // keep following passThroughAudioCodecsDefaultValue. Together with
                        // DefaultValue(-1), it also lets XmlSerializer leave the element out.
                        // Flags whose uint value is above int.MaxValue are stored as a negative
                        // int by the (int)(uint) cast.
                        if (value == passThroughAudioCodecsDefaultValue)
                            passThroughAudioCodecsSerialized = -1;
                        else
                            passThroughAudioCodecsSerialized = (int) (uint) value;
                        // This setter has no equality guard and assigns through the property, not
                        // the field. An actual change therefore raises passThroughAudioCodecs
                        // twice, and setting the same value still raises it once.
                        OnPropertyChanged("passThroughAudioCodecs");
                    }
                }

                /// <summary>
                /// The int is written under the element name passThroughAudioCodecs, so the stored
                /// XML looks like the enum property. XmlSerializer omits the element when the value
                /// is -1 because of the DefaultValue below.
                /// </summary>
                [XmlElement(ElementName = "passThroughAudioCodecs")]
                [DefaultValue(-1)]
                public int passThroughAudioCodecsSerialized
                {
                    get
                    {
                        return _passThroughAudioCodecsSerialized;
                    }
                    set
                    {
                        // The guard stops repeated notifications and loops when bindings write
                        // back the same value.
                        if (_passThroughAudioCodecsSerialized == value)
                            return;
                        _passThroughAudioCodecsSerialized = value;
                        // Both names are raised because a change to the raw int also changes what
                        // the enum-typed passThroughAudioCodecs getter returns.
                        OnPropertyChanged("passThroughAudioCodecs");
                        OnPropertyChanged("passThroughAudioCodecsSerialized");
                    }
                }
            }

            /// <summary>
            /// Optional overrides for the graphics adapter's SD size, a low-frequency threshold and
            /// progressive output. Each is a plain guarded property with DefaultValue and, for the
            /// numbers, Range metadata.
            /// </summary>
            public class GraphicsAdapterSettings : ObjectWithApplyDefaultValue
            {
                /// <summary>
                /// The fields start at the language defaults (false and 0). DefaultValue attributes
                /// do not assign fields by themselves, so overrideDefaults reads false here until
                /// something applies or sets its declared default of true.
                /// </summary>
                private bool _overrideDefaults;
                private int _forceSD_Width;
                private int _forceSD_Height;
                private int _lowFrequencyThreshold;
                private bool _forceProgressive;

                [DefaultValue(true)]
                public bool overrideDefaults
                {
                    get
                    {
                        return _overrideDefaults;
                    }
                    set
                    {
                        if (_overrideDefaults == value)
                            return;
                        _overrideDefaults = value;
                        OnPropertyChanged("overrideDefaults");
                    }
                }

                /// <summary>
                /// The Range attribute is metadata for DataAnnotations validation only. The setter
                /// does not check it, so a value such as 20000 is stored and announced unchanged
                /// unless a validator rejects it elsewhere.
                /// </summary>
                [DefaultValue(0)]
                [Range(0, 10000, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                public int forceSD_Width
                {
                    get
                    {
                        return _forceSD_Width;
                    }
                    set
                    {
                        if (_forceSD_Width == value)
                            return;
                        _forceSD_Width = value;
                        OnPropertyChanged("forceSD_Width");
                    }
                }

                /// <summary>
                /// Same 0 to 10000 validation metadata as forceSD_Width. Width and height are set
                /// independently, and nothing here keeps them consistent with each other.
                /// </summary>
                [DefaultValue(0)]
                [Range(0, 10000, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                public int forceSD_Height
                {
                    get
                    {
                        return _forceSD_Height;
                    }
                    set
                    {
                        if (_forceSD_Height == value)
                            return;
                        _forceSD_Height = value;
                        OnPropertyChanged("forceSD_Height");
                    }
                }

                /// <summary>
                /// Validation range is 0 to 100, narrower than the two size properties. As with the
                /// others, the setter stores out-of-range values without complaint.
                /// </summary>
                [DefaultValue(0)]
                [Range(0, 100, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                public int lowFrequencyThreshold
                {
                    get
                    {
                        return _lowFrequencyThreshold;
                    }
                    set
                    {
                        if (_lowFrequencyThreshold == value)
                            return;
                        _lowFrequencyThreshold = value;
                        OnPropertyChanged("lowFrequencyThreshold");
                    }
                }

                [DefaultValue(false)]
                public bool forceProgressive
                {
                    get
                    {
                        return _forceProgressive;
                    }
                    set
                    {
                        if (_forceProgressive == value)
                            return;
                        _forceProgressive = value;
                        OnPropertyChanged("forceProgressive");
                    }
                }
            }
        }

        [OptionInIrisAnywhereParentClass]
        public partial class Subtitle : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// A custom attribute that carries a single integer percentage, fixed when the
            /// attribute is constructed from its argument.
            /// </summary>
            public class FontSizeDataAttribute : System.Attribute
            {
                /// <summary>
                /// Public setter, so a Percent value read back via reflection is whatever the
                /// attribute constructor or a named argument assigned.
                /// </summary>
                public int Percent { get; set; }

                public FontSizeDataAttribute(int inPercent)
                {
                    Percent = inPercent;
                    
                }
            }

            /// <summary>
            /// A signed hour:minute:second:frame offset, for example isNegative true with 0, 0, 10,
            /// 15 for minus 10 seconds and 15 frames. The sign is a separate flag because every
            /// component's validation range starts at zero.
            /// </summary>
            public class StartOffsetTimeCode : ObjectWithApplyDefaultValue
            {
                private bool _isNegative;
                private short _hour;
                private short _min;
                private short _sec;
                private short _frame;

                /// <summary>
                /// Carries the sign for the whole timecode, not for any single component.
                /// </summary>
                [DefaultValue(false)]
                public bool isNegative
                {
                    get
                    {
                        return _isNegative;
                    }
                    set
                    {
                        if (_isNegative == value)
                            return;
                        _isNegative = value;
                        OnPropertyChanged("isNegative");
                    }
                }

                /// <summary>
                /// Validation allows 0 to 23 hours. The short fields would accept any value if
                /// validation is not run.
                /// </summary>
                [DefaultValue((short)0)]
                [Range(0, 23, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                public short hour
                {
                    get
                    {
                        return _hour;
                    }
                    set
                    {
                        if (_hour == value)
                            return;
                        _hour = value;
                        OnPropertyChanged("hour");
                    }
                }

                [DefaultValue((short)0)]
                [Range(0, 59, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                public short min
                {
                    get
                    {
                        return _min;
                    }
                    set
                    {
                        if (_min == value)
                            return;
                        _min = value;
                        OnPropertyChanged("min");
                    }
                }

                [DefaultValue((short)0)]
                [Range(0, 59, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                public short sec
                {
                    get
                    {
                        return _sec;
                    }
                    set
                    {
                        if (_sec == value)
                            return;
                        _sec = value;
                        OnPropertyChanged("sec");
                    }
                }

                /// <summary>
                /// Frames are validated from 0 to 29, which matches a count of 30 frames per
                /// second. The class itself stores no frame rate.
                /// </summary>
                [DefaultValue((short)0)]
                [Range(0, 29, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                public short frame
                {
                    get
                    {
                        return _frame;
                    }
                    set
                    {
                        if (_frame == value)
                            return;
                        _frame = value;
                        OnPropertyChanged("frame");
                    }
                }
            }

            /// <summary>
            /// Settings for an optional subtitle cache: an on/off flag and a folder path. Both are
            /// raised through the shared OnPropertyChanged.
            /// </summary>
            public class SubtitleCache : ObjectWithApplyDefaultValue
            {
                private bool _enabled;
                /// <summary>
                /// Has no DefaultValue attribute and starts as null until assigned.
                /// </summary>
                private string _storageFolder;

                [DefaultValue(false)]
                public bool enabled
                {
                    get
                    {
                        return _enabled;
                    }
                    set
                    {
                        if (_enabled == value)
                            return;
                        _enabled = value;
                        OnPropertyChanged("enabled");
                    }
                }

                public string storageFolder
                {
                    get
                    {
                        return _storageFolder;
                    }
                    set
                    {
                        // Ordinal comparison, so a path that differs only in letter case counts as
                        // a change and raises the event. static string.Equals treats two nulls as
                        // equal, so setting null twice raises nothing.
                        if (string.Equals(_storageFolder, value, StringComparison.Ordinal)) return;
                        _storageFolder = value;
                        OnPropertyChanged("storageFolder");
                    }
                }
            }

            public partial class STLEditor : ObjectWithApplyDefaultValue
            {
                /// <summary>
                /// Backing field only. The property that exposes it is declared in another part of
                /// the partial STLEditor class.
                /// </summary>
                private bool _windowsSTLEditorUseSTLStartAtBeforeRender;
            }

            /// <summary>
            /// Backing fields for the Subtitle options. Each has the language default (false, 0,
            /// null or the enum's zero value) until it is assigned, whatever the DefaultValue
            /// attribute on its property says.
            /// </summary>
            private ShowSubtitlesAs _showSubtitleAs;
            private bool _useSolidTextBackground;
            private int _useSolidTextBackgroundTransparency;
            private FontSizeMultiplier _fontSizeMultiplier;
            private StartOffsetType _startOffsetType;
            /// <summary>
            /// Stored as a long. Its unit is not fixed here; startOffsetType is declared next to
            /// it.
            /// </summary>
            private long _startOffset;
            private StartOffsetTimeCode _startOffsetTimecode;
            private bool _enableLiveCaptions;
            private bool _enableSubtitlePreProcessing;
            private bool _enableSubtitlePreProcessingForVideoSourceFile;
            private bool _deepScan;
            private bool _enableAutoLoadExternalSubtitleFiles;
            private bool _enableEmulateRollUpSubtitlesInSubtitleViewer;
            private bool _validateSubtitleTimecodes;
            private bool _overrideSCCFrameRate;                                         // When set, it use FrameRate property to determine the type of SCC subtitles instead of using SCC header
            private bool _enableSubtitleTimeCodeToTimeWillUseRealTimeCode;              // Default value is false
            private PACSubtitleCodePage _pacSubtitleCodePage;
            private PACSubtitleCodePage _pacSubtitleCodePage2;
            private SONFrameRate _sonFrameRate;
            private bool _showHiddenSubtitle;	                                		// Default: false, Used to hide subtitle but still scan for them for analysis purpose
            private bool _ignorePositioning;	                                		// Default: false, Used to ignore line positioning when decoding
            private bool _useCTCtimecode;                                               // Default: false. useCTCtimecode before useTCRtimecode
            private bool _useTCRtimecode;                                               // Default: false.
            private bool _selectTrackOnLoad;                                       	    // Default: true. Select default subtitle track on load

		    private bool _reportSCCTextDisplayTimesTooShort;		            // Report SCC text display having display times too short
		    /// <summary>
		    /// Nullable, so "no threshold set" (null) is kept apart from an explicit 0 frames.
		    /// </summary>
		    private int? _minFramesWhereSCCTextDisplayTimesTooShort;

            private bool _applyPreRoll;                                         // Apply pre-roll
            private int _preRollValue;                                          // The pre-roll value

            /// <summary>
            /// Every Subtitle property from here on uses the same guarded setter, so listeners get
            /// one notification per real change and none for a repeated value.
            /// </summary>
            [OptionInIrisAnywhere]
            [DefaultValue(ShowSubtitlesAs.TCR)]
            public ShowSubtitlesAs showSubtitleAs
            {
                get
                {
                    return _showSubtitleAs;
                }
                set
                {
                    if (_showSubtitleAs == value) return;
                    _showSubtitleAs = value;
                    OnPropertyChanged("showSubtitleAs");
                }
            }

            [OptionInIrisAnywhere]
            [DefaultValue(false)]
            public bool useSolidTextBackground
            {
                get
                {
                    return _useSolidTextBackground;
                }
                set
                {
                    if (_useSolidTextBackground == value) return;
                    _useSolidTextBackground = value;
                    OnPropertyChanged("useSolidTextBackground");
                }
            }

            /// <summary>
            /// Validation range 0 to 100 with a default of 75. As elsewhere, the setter does not
            /// clamp, so 150 is stored and raised unless validation rejects it first.
            /// </summary>
            [OptionInIrisAnywhere]
            [Range(0, 100, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            [DefaultValue(75)]
            public int useSolidTextBackgroundTransparency
            {
                get
                {
                    return _useSolidTextBackgroundTransparency;
                }
                set
                {
                    if (_useSolidTextBackgroundTransparency == value) return;
                    _useSolidTextBackgroundTransparency = value;
                    OnPropertyChanged("useSolidTextBackgroundTransparency");
                }
            }

            [OptionInIrisAnywhere]
            [DefaultValue(FontSizeMultiplier.Medium)]
            public FontSizeMultiplier fontSizeMultiplier
            {
                get
                {
                    return _fontSizeMultiplier;
                }
                set
                {
                    if (_fontSizeMultiplier == value) return;
                    _fontSizeMultiplier = value;
                    OnPropertyChanged("fontSizeMultiplier");
                }
            }

            [OptionInIrisAnywhere]
            [DefaultValue(StartOffsetType.Time)]
            public StartOffsetType startOffsetType
            {
                get
                {
                    return _startOffsetType;
                }
                set
                {
                    if (_startOffsetType == value)
                        return;
                    _startOffsetType = value;
                    OnPropertyChanged("startOffsetType");
                }
            }

            /// <summary>
            /// Setting the offset does not touch startOffsetType or startOffsetTimecode; the three
            /// are stored independently.
            /// </summary>
            [OptionInIrisAnywhere]
            [DefaultValue((long)0)]
            public long startOffset
            {
                get
                {
                    return _startOffset;
                }
                set
                {
                    if (_startOffset == value)
                        return;
                    _startOffset = value;
                    OnPropertyChanged("startOffset");
                }
            }

            /// <summary>
            /// No DefaultValue, so XmlSerializer always writes this child object. The constructor
            /// assigns a fresh instance, so it is not null unless set to null later.
            /// </summary>
            [OptionInIrisAnywhere]
            public StartOffsetTimeCode startOffsetTimecode
            {
                get
                {
                    return _startOffsetTimecode;
                }
                set
                {
                    // Uses static object.Equals. A replacement instance counts as unchanged only
                    // if it is the same reference or if the type's Equals treats it as equal.
                    // Edits to the fields of the existing instance raise that object's own events,
                    // not this one.
                    if (Equals(_startOffsetTimecode, value))
                        return;
                    _startOffsetTimecode = value;
                    OnPropertyChanged("startOffsetTimecode");
                }
            }

            [DefaultValue(true)]
            [OptionInIrisAnywhere]
            public bool enableLiveCaptions
            {
                get
                {
                    return _enableLiveCaptions;
                }
                set
                {
                    if (_enableLiveCaptions == value)
                        return;
                    _enableLiveCaptions = value;
                    OnPropertyChanged("enableLiveCaptions");
                }
            }

            [DefaultValue(true)]
            [OptionInIrisAnywhere]
            public bool enableSubtitlePreProcessing
            {
                get
                {
                    return _enableSubtitlePreProcessing;
                }
                set
                {
                    if (_enableSubtitlePreProcessing == value)
                        return;
                    _enableSubtitlePreProcessing = value;
                    OnPropertyChanged("enableSubtitlePreProcessing");
                }
            }

            [DefaultValue(true)]
            [OptionInIrisAnywhere]
            public bool enableSubtitlePreProcessingForVideoSourceFile
            {
                get
                {
                    return _enableSubtitlePreProcessingForVideoSourceFile;
                }
                set
                {
                    if (_enableSubtitlePreProcessingForVideoSourceFile == value)
                        return;
                    _enableSubtitlePreProcessingForVideoSourceFile = value;
                    OnPropertyChanged("enableSubtitlePreProcessingForVideoSourceFile");
                }
            }

            [DefaultValue(false)]
            [OptionInIrisAnywhere]
            public bool deepScan
            {
                get
                {
                    return _deepScan;
                }
                set
                {
                    if (_deepScan == value)
                        return;
                    _deepScan = value;
                    OnPropertyChanged("deepScan");
                }
            }

            [DefaultValue(true)]
            [OptionInIrisAnywhere]
            public bool enableAutoLoadExternalSubtitleFiles
            {
                get
                {
                    return _enableAutoLoadExternalSubtitleFiles;
                }
                set
                {
                    if (_enableAutoLoadExternalSubtitleFiles == value)
                        return;
                    _enableAutoLoadExternalSubtitleFiles = value;
                    OnPropertyChanged("enableAutoLoadExternalSubtitleFiles");
                }
            }

            [DefaultValue(false)]
            [OptionInIrisAnywhere]
            public bool enableEmulateRollUpSubtitlesInSubtitleViewer
            {
                get
                {
                    return _enableEmulateRollUpSubtitlesInSubtitleViewer;
                }
                set
                {
                    if (_enableEmulateRollUpSubtitlesInSubtitleViewer == value)
                        return;
                    _enableEmulateRollUpSubtitlesInSubtitleViewer = value;
                    OnPropertyChanged("enableEmulateRollUpSubtitlesInSubtitleViewer");
                }
            }

            [OptionInIrisAnywhere]
            [DefaultValue(false)]
            public bool validateSubtitleTimecodes
            {
                get
                {
                    return _validateSubtitleTimecodes;
                }
                set
                {
                    if (_validateSubtitleTimecodes == value)
                        return;
                    _validateSubtitleTimecodes = value;
                    OnPropertyChanged("validateSubtitleTimecodes");
                }
            }

            [DefaultValue(false)]
            [OptionInIrisAnywhere]
            public bool overrideSCCFrameRate
            {
                get
                {
                    return _overrideSCCFrameRate;
                }
                set
                {
                    if (_overrideSCCFrameRate == value)
                        return;
                    _overrideSCCFrameRate = value;
                    OnPropertyChanged("overrideSCCFrameRate");
                }
            }

            [DefaultValue(false)]
            [OptionInIrisAnywhere]
            public bool enableSubtitleTimeCodeToTimeWillUseRealTimeCode
            {
                get
                {
                    return _enableSubtitleTimeCodeToTimeWillUseRealTimeCode;
                }
                set
                {
                    if (_enableSubtitleTimeCodeToTimeWillUseRealTimeCode == value)
                        return;
                    _enableSubtitleTimeCodeToTimeWillUseRealTimeCode = value;
                    OnPropertyChanged("enableSubtitleTimeCodeToTimeWillUseRealTimeCode");
                }
            }

            /// <summary>
            /// The primary PAC code page defaults to OnDemand, while the second one declared below
            /// defaults to Latin. The two are stored and changed independently.
            /// </summary>
            [OptionInIrisAnywhere]
            [DefaultValue(PACSubtitleCodePage.OnDemand)]
            public PACSubtitleCodePage pacSubtitleCodePage
            {
                get
                {
                    return _pacSubtitleCodePage;
                }
                set
                {
                    if (_pacSubtitleCodePage == value)
                        return;
                    _pacSubtitleCodePage = value;
                    OnPropertyChanged("pacSubtitleCodePage");
                }
            }

            [OptionInIrisAnywhere]
            [DefaultValue(PACSubtitleCodePage.Latin)]
            public PACSubtitleCodePage pacSubtitleCodePage2
            {
                get
                {
                    return _pacSubtitleCodePage2;
                }
                set
                {
                    // Same guard as the other setters. The event name comes from nameof, so
                    // renaming the property keeps the notification correct.
                    if( _pacSubtitleCodePage2 == value )
                        return;
                    _pacSubtitleCodePage2 = value;
                    OnPropertyChanged(nameof(pacSubtitleCodePage2));
                }
            }

            /// <summary>
            /// The DefaultValue names the 29.97 drop-frame member of SONFrameRate.
            /// </summary>
            [OptionInIrisAnywhere]
            [DefaultValue(SONFrameRate.FPS2997DF)]
            public SONFrameRate sonFrameRate
            {
                get
                {
                    return _sonFrameRate;
                }
                set
                {
                    if (_sonFrameRate == value)
                        return;
                    _sonFrameRate = value;
                    OnPropertyChanged("sonFrameRate");
                }
            }

            [OptionInIrisAnywhere]
            [DefaultValue(false)]
            public bool showHiddenSubtitle
            {
                get
                {
                    return _showHiddenSubtitle;
                }
                set
                {
                    if (_showHiddenSubtitle == value)
                        return;
                    _showHiddenSubtitle = value;
                    OnPropertyChanged(nameof(showHiddenSubtitle));
                }
            }

            [OptionInIrisAnywhere]
            [DefaultValue(false)]
            public bool ignorePositioning
            {
                get
                {
                    return _ignorePositioning;
                }
                set
                {
                    if (_ignorePositioning == value)
                        return;
                    _ignorePositioning = value;
                    OnPropertyChanged(nameof(ignorePositioning));
                }
            }

            /// <summary>
            /// The field comment above says CTC is used before TCR. Both flags can be true at once,
            /// and neither setter clears the other.
            /// </summary>
            [DefaultValue(false)]
            [OptionInIrisAnywhere]
            public bool useCTCtimecode
            {
                get
                {
                    return _useCTCtimecode;
                }
                set
                {
                    if (_useCTCtimecode == value)
                        return;
                    _useCTCtimecode = value;
                    OnPropertyChanged(nameof(useCTCtimecode));
                }
            }

            [OptionInIrisAnywhere]
            [DefaultValue(false)]
            public bool useTCRtimecode
            {
                get
                {
                    return _useTCRtimecode;
                }
                set
                {
                    if (_useTCRtimecode == value)
                        return;
                    _useTCRtimecode = value;
                    OnPropertyChanged(nameof(useTCRtimecode));
                }
            }

            /// <summary>
            /// An external subtitle file carries its own timecode track. When no timecode (neither
            /// CTC nor TCR) is enabled, an external subtitle segment switches on its TCR timecode.
            /// </summary>
            public void UseExtSubTimecodeTrackIfAbsentIfNotEnabled(Segment segment)
            {
                // Does nothing for a null segment or for any fileType other than
                // EXTERNAL_SUBTITLE.
                if (segment == null || segment.fileType != Segment.FileType.EXTERNAL_SUBTITLE)
                    return;
                // If either timecode flag is already on, it returns without changing anything. So
                // a user's choice of CTC is never overridden by TCR here.
                if (useCTCtimecode || useTCRtimecode)
                    return;
                // Goes through the property setter, so listeners and persistence see the change.
                // Nothing in this method switches it back off, so later segments also find TCR
                // enabled.
                useTCRtimecode = true;
            }

            [OptionInIrisAnywhere]
            [DefaultValue(true)]
            public bool selectTrackOnLoad
            {
                // Expression-bodied getter; the setter keeps the same guard-and-notify shape as
                // the older properties.
                get => _selectTrackOnLoad;
                set
                {
                    if (_selectTrackOnLoad == value) return;
                    _selectTrackOnLoad = value;
                    OnPropertyChanged(nameof(selectTrackOnLoad));
                }
            }

            [OptionInIrisAnywhere]
            [DefaultValue(false)]
            public bool reportSCCTextDisplayTimesTooShort
            {
                get => _reportSCCTextDisplayTimesTooShort;
                set
                {
                    if (_reportSCCTextDisplayTimesTooShort == value) return;
                    _reportSCCTextDisplayTimesTooShort = value;
                    OnPropertyChanged(nameof(reportSCCTextDisplayTimesTooShort));
                }
            }

            /// <summary>
            /// DefaultValue(null) matches the nullable field's initial state. The lifted == in the
            /// setter treats null and null as equal and null and 0 as different.
            /// </summary>
            [OptionInIrisAnywhere]
            [DefaultValue(null)]
            public int? minFramesWhereSCCTextDisplayTimesTooShort
            {
                get => _minFramesWhereSCCTextDisplayTimesTooShort;
                set
                {
                    if (_minFramesWhereSCCTextDisplayTimesTooShort == value) return;
                    _minFramesWhereSCCTextDisplayTimesTooShort = value;
                    OnPropertyChanged(nameof(minFramesWhereSCCTextDisplayTimesTooShort));
                }
            }

            [OptionInIrisAnywhere]
            [DefaultValue(false)]
            public bool applyPreRoll
            {
                get => _applyPreRoll;
                set
                {
                    if (_applyPreRoll == value) return;
                    _applyPreRoll = value;
                    OnPropertyChanged(nameof(applyPreRoll));
                }
            }

            /// <summary>
            /// The declared default is 1, but the field starts at 0 until a value is assigned or
            /// defaults are applied.
            /// </summary>
            [OptionInIrisAnywhere]
            [DefaultValue(1)]
            public int preRollValue
            {
                get => _preRollValue;
                set
                {
                    if (_preRollValue == value) return;
                    _preRollValue = value;
                    OnPropertyChanged(nameof(preRollValue));
                }
            }

            private SubtitleCache _subtitleCache;

            /// <summary>
            /// Has no OptionInIrisAnywhere or DefaultValue attribute, unlike most Subtitle options.
            /// The constructor fills it with a new SubtitleCache.
            /// </summary>
            public SubtitleCache subtitleCache
            {
                get
                {
                    return _subtitleCache;
                }
                set
                {
                    // object.Equals here means that replacing the cache with another instance
                    // raises the event unless that type's Equals reports the two as equal.
                    if (Equals(_subtitleCache, value)) return;
                    _subtitleCache = value;
                    OnPropertyChanged("subtitleCache");
                }
            }

            private STLEditor _stlEditor;

            public STLEditor stlEditor
            {
                get
                {
                    return _stlEditor;
                }
                set
                {
                    if (Equals(_stlEditor, value))
                        return;
                    _stlEditor = value;
                    OnPropertyChanged("stlEditor");
                }
            }

            /// <summary>
            /// Assigns the three child objects through their property setters, so the change events
            /// fire during construction, and none of the three is null once the constructor
            /// returns. teletextPageNumbers is not created here and stays null.
            /// </summary>
            public Subtitle()
            {
                startOffsetTimecode = new StartOffsetTimeCode();
                subtitleCache = new SubtitleCache();
                stlEditor = new STLEditor();
            }

            /// <summary>
            /// Plain guarded option with no DefaultValue or OptionInIrisAnywhere attribute. It
            /// starts false.
            /// </summary>
            private bool _FixDropFrameMisMatch;

            public bool FixDropFrameMisMatch
            {
                get => _FixDropFrameMisMatch;
                set
                {
                    if (_FixDropFrameMisMatch == value) return;
                    _FixDropFrameMisMatch = value;
                    OnPropertyChanged(nameof(FixDropFrameMisMatch));
                }
            }

            /// <summary>
            /// Starts null because the constructor does not create it.
            /// </summary>
            private ObservableCollection<int> _teletextPageNumbers;

            public ObservableCollection<int> teletextPageNumbers
            {
                get => _teletextPageNumbers;
                set
                {
                    // Only replacing the collection raises this event. ObservableCollection does
                    // not override Equals, so this is a reference check, and adding or removing
                    // page numbers raises only the collection's own CollectionChanged.
                    if (Equals(_teletextPageNumbers, value)) return;
                    _teletextPageNumbers = value;
                    OnPropertyChanged(nameof(teletextPageNumbers));
                }
            }
            #region Options

            /// <summary>
            /// Controls whether lastSelectedLiveCaptionTrackType is kept. Switching it off also
            /// clears that remembered value.
            /// </summary>
            private bool _enableRememeberLastSelectedLiveCaptionTrackType;

            [DefaultValue(false)]
            [OptionInIrisAnywhere]
            public bool enableRememeberLastSelectedLiveCaptionTrackType
            {
                get => _enableRememeberLastSelectedLiveCaptionTrackType;
                set
                {
                    if (_enableRememeberLastSelectedLiveCaptionTrackType == value) return;
                    _enableRememeberLastSelectedLiveCaptionTrackType = value;
                    
                    // This property's notification is raised before the remembered value is
                    // cleared. Listeners therefore see the flag change first and the cleared track
                    // type second.
                    OnPropertyChanged(nameof(enableRememeberLastSelectedLiveCaptionTrackType));

                    // Only the transition to false clears the value; turning the option on keeps
                    // whatever track type is stored. Because the property setter is used, a value
                    // that is already null raises no second event.
                    if (!_enableRememeberLastSelectedLiveCaptionTrackType)
                        lastSelectedLiveCaptionTrackType = null;
                }
            }

            
            
            /// <summary>
            /// Null means that no live-caption track type is remembered.
            /// </summary>
            private E_CCTYPES? _lastSelectedLiveCaptionTrackType;

            /// <summary>
            /// Has no OptionInIrisAnywhere attribute. It is cleared automatically when
            /// enableRememeberLastSelectedLiveCaptionTrackType goes false, but setting it is not
            /// blocked while that option is off.
            /// </summary>
            [DefaultValue(null)]
            public E_CCTYPES? lastSelectedLiveCaptionTrackType
            {
                get => _lastSelectedLiveCaptionTrackType;
                set
                {
                    // The lifted nullable comparison makes null to null a no-op, while null to any
                    // E_CCTYPES member, or the reverse, raises the event.
                    if (_lastSelectedLiveCaptionTrackType == value) return;
                    _lastSelectedLiveCaptionTrackType = value;
                    OnPropertyChanged(nameof(lastSelectedLiveCaptionTrackType));
                }
            }
            
            #endregion
        }
    }
}
