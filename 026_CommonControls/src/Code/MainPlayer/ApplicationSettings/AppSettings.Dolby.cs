/*
 * Declares nested settings groups inside the partial AppSettings settings class: audio and text
 * language detection, audio mixer and environment profile JSON text, waveform display, playback
 * options gathered under Dolby, and instance-sync ports. Each group derives from
 * ObjectWithApplyDefaultValue and keeps its values in private fields behind properties. The
 * setters return early when the new value equals the current one; otherwise they assign it and
 * call OnPropertyChanged with the property name, so listeners hear only real changes. Where a
 * [DefaultValue] attribute is present, it mirrors the field initializer. [Range] attributes record
 * bounds, but the setters store any value. Dolby and InstanceSync build their child groups in
 * their constructors, so those references start non-null.
 */
using static CommonControls.Code.MainPlayer.Data.AXPlayerController;
using CommonControls.Code.MainPlayer.WebSocket.Options;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using System.Windows.Media;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    public partial class AppSettings : ApplicationSettingsBase
    {
        /// <summary>
        /// Specifies the language of the film's signal (audio, subtitles).
        /// </summary>
        [OptionInIrisAnywhereParentClass]
        public class LanguageDetection : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// The backing value starts false, the same value that [DefaultValue(false)] declares.
            /// Change the two together, because the attribute only describes a default and never
            /// assigns it.
            /// </summary>
            private bool _enabled = false;
            /// <summary>
            /// Enable or disable the language detection.
            /// </summary>
            [DefaultValue(false)]
            [OptionInIrisAnywhere]
            public bool enabled
            {
                get
                {
                    return _enabled;
                }
                set
                {
                    // Returning before the assignment stops OnPropertyChanged from firing when a
                    // bound control writes back the value it just read. Only a real change, such
                    // as false to true, reaches listeners.
                    if (_enabled == value)
                    {
                        return;
                    }
                    _enabled = value;
                    // The name comes from nameof, so renaming the property also changes the name
                    // that listeners receive in the notification.
                    this.OnPropertyChanged(nameof(enabled));
                }
            }

            /// <summary>
            /// Starts at 20, inside the inclusive 0 to 100 bounds of [Range]. The setter itself
            /// accepts any int, so 150 or -5 would be stored and announced. The bounds are checked
            /// only where something validates against the attribute.
            /// </summary>
            private int _startOffsetPercent = 20;
            /// <summary>
            /// Skip as much % of the film as specified.
            /// </summary>
            [OptionInIrisAnywhere]
            [DefaultValue(20)]
            [Range(0, 100)]
            public int startOffsetPercent
            {
                get
                {
                    return _startOffsetPercent;
                }
                set
                {
                    // Follows the same early-return rule as enabled. Assigning 20 again does
                    // nothing, while assigning 25 stores it and raises exactly one notification.
                    if (_startOffsetPercent == value)
                    {
                        return;
                    }
                    _startOffsetPercent = value;
                    this.OnPropertyChanged(nameof(startOffsetPercent));
                }
            }

            /// <summary>
            /// Holds the model name as free text. Nothing here limits it to the names listed in the
            /// summary, and null is accepted.
            /// </summary>
            private string _modelName = "base";
            /// <summary>
            /// Select the language detection model. The size of
            /// the downloaded language detection model is given
            /// in parenthesis: tiny (40MB), base (80MB), small(250MB),
            ///medium(800MB), and large(1.5GB).
            /// </summary>
            [OptionInIrisAnywhere]
            [DefaultValue("base")]
            public string modelName
            {
                get
                {
                    return _modelName;
                }
                set
                {
                    // Ordinal comparison matches case exactly, so changing "base" to "Base" counts
                    // as a change and raises a notification. A null on either side compares
                    // without throwing, and null equals null.
                    if (string.Equals(_modelName, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    _modelName = value;
                    this.OnPropertyChanged(nameof(modelName));
                }
            }

            /// <summary>
            /// Starts at 10, within its 0 to 100 range. This field is separate from the identically
            /// named one in TextLanguageDetection, so the audio and text thresholds can hold
            /// different values.
            /// </summary>
            private int _confidenceThresholdInPercent = 10;
            /// <summary>
            /// Specify the confidence threshold. When whisper cannot detect the language
            /// of the given audio with a confidence greater than or equal to this
            /// threshold, it displays 'Undetermined' as the language.
            /// </summary>
            [OptionInIrisAnywhere]
            [Range(0, 100)]
            [DefaultValue(10)]
            public int confidenceThresholdInPercent
            {
                get
                {
                    return _confidenceThresholdInPercent;
                }
                set
                {
                    if( _confidenceThresholdInPercent == value)
                    {
                        return;
                    }
                    _confidenceThresholdInPercent = value;
                    this.OnPropertyChanged(nameof(confidenceThresholdInPercent));
                }
            }

            /// <summary>
            /// Starts at 1. Unlike the percentage settings, [Range(1, Int32.MaxValue)] leaves zero
            /// out, so the lowest declared value is one instance.
            /// </summary>
            private int _maxNoOfInstances = 1;
            /// <summary>
            /// A positive integer greater than zero. 
            /// The max no of 'whisper' instances that can
            /// run concurrently for language detection.
            /// </summary>
            [OptionInIrisAnywhere]
            [Range(1, Int32.MaxValue)]
            [DefaultValue(1)]
            public int maxNoOfInstances
            {
                get
                {
                    return _maxNoOfInstances;
                }
                set
                {
                    if( _maxNoOfInstances == value)
                    {
                        return;
                    }
                    _maxNoOfInstances = value;
                    this.OnPropertyChanged(nameof(maxNoOfInstances));
                }
            }

            /// <summary>
            /// Starts at 3600, one hour expressed in seconds. The lower bound of 1 in [Range] puts
            /// zero and negative durations outside the declared limits.
            /// </summary>
            private int _maxDurationInSeconds = 3600;
            /// <summary>
            /// Specifies the max duration of the material in seconds.
            /// If this is specified and the duration of the material
            /// is more than this, the material is divided and the detection is done
            /// in however many parts needed.
            /// </summary>
            [DefaultValue(3600)]
            [Range(1, Int32.MaxValue)]
            [OptionInIrisAnywhere]
            public int maxDurationInSeconds
            {
                get
                {
                    return _maxDurationInSeconds;
                }
                set
                {
                    if (_maxDurationInSeconds == value)
                    {
                        return;
                    }
                    _maxDurationInSeconds= value;
                    this.OnPropertyChanged(nameof(maxDurationInSeconds));
                }
            }

            /// <summary>
            /// Starts at 20. Its [Range] begins at 1 rather than the 0 that startOffsetPercent and
            /// confidenceThresholdInPercent allow, so 0 lies outside its declared bounds.
            /// </summary>
            private int _cpuThreadPercent = 20;
            /// <summary>
            /// Utilize this percentage of the CPU threads.
            /// </summary>
            [DefaultValue(20)]
            [Range(1, 100)]
            [OptionInIrisAnywhere]
            public int cpuThreadPercent
            {
                get
                {
                    return _cpuThreadPercent;
                }
                set
                {
                    if( _cpuThreadPercent == value)
                    {
                        return;
                    }
                    _cpuThreadPercent = value;
                    this.OnPropertyChanged(nameof(cpuThreadPercent));
                }
            }
        }

        /// <summary>
        /// Specifies the language of the film's captions.
        /// </summary>
        [OptionInIrisAnywhereParentClass]
        public class TextLanguageDetection : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Text detection keeps its own enabled flag, independent of LanguageDetection.enabled.
            /// Turning one on leaves the other unchanged.
            /// </summary>
            private bool _enabled = false;
            /// <summary>
            /// Enable detecing the language of the text.
            /// </summary>
            [DefaultValue(false)]
            [OptionInIrisAnywhere]
            public bool enabled
            {
                get
                {
                    return _enabled;
                }
                set
                {
                    if(_enabled == value)
                    {
                        return;
                    }
                    _enabled = value;
                    this.OnPropertyChanged(nameof(enabled));
                }
            }

            /// <summary>
            /// Starts at 10 with the same 0 to 100 bounds as the audio threshold, but it is stored
            /// and announced separately on this object.
            /// </summary>
            private int _confidenceThresholdInPercent = 10;
            /// <summary>
            /// Specify the confidence threshold. When the language detection library
            /// cannot detect the language of the given text with a confidence greater than or equal to this
            /// threshold, it displays 'Undetermined' as the language.
            /// </summary>
            [DefaultValue(10)]
            [OptionInIrisAnywhere]
            [Range(0, 100)]
            public int confidenceThresholdInPercent
            {
                get
                {
                    return _confidenceThresholdInPercent;
                }
                set
                {
                    if(_confidenceThresholdInPercent == value)
                    {
                        return;
                    }
                    _confidenceThresholdInPercent = value;
                    this.OnPropertyChanged(nameof(confidenceThresholdInPercent));
                }
            }
        }

        /// <summary>
        /// Holds two JSON strings as plain text. These setters do no parsing or schema check, so
        /// malformed JSON is stored and announced like any other string.
        /// </summary>
        public class AudioMixer : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Has no initializer and no [DefaultValue], so it starts as null.
            /// </summary>
            private string _mixingsInJSON;
            /// <summary>
            /// Unlike profilesInJSON below, this property carries no summary, but the setter treats
            /// it the same way: it stores the text and notifies once per distinct value.
            /// </summary>
            public string mixingsInJSON
            {
                get
                {
                    return _mixingsInJSON;
                }
                set
                {
                    // String == compares contents, so assigning an equal string built elsewhere
                    // raises no event. Going from null to an empty string does raise one, because
                    // null and "" differ.
                    if(_mixingsInJSON == value)
                    {
                        return;
                    }
                    _mixingsInJSON = value;
                    this.OnPropertyChanged(nameof(mixingsInJSON));
                }
            }

            /// <summary>
            /// Starts explicitly as null. Null and an empty string are distinct values to the
            /// setter, so switching between them raises a notification even though the summary
            /// treats both alike.
            /// </summary>
            private string _profilesInJSON = null;
            /// <summary>
            /// JSON represented array of AudioMixerProfile. 
            /// 
            /// This can be set to an empty string or null
            /// for the default profile is going to be shown.
            /// </summary>
            public string profilesInJSON
            {
                get
                {
                    return _profilesInJSON;
                }
                set
                {
                    if (_profilesInJSON == value)
                    {
                        return;
                    }
                    _profilesInJSON = value;
                    this.OnPropertyChanged(nameof(profilesInJSON));
                }
            }

        }

        /// <summary>
        /// Groups the waveform display settings. Only the two level bounds carry [Range], and none
        /// of the members carry the OptionInIrisAnywhere attributes that the language-detection
        /// groups use.
        /// </summary>
        public class AudioWaveforms : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Starts at AudioSource.Default, matching the attribute. AudioSource is reached
            /// through the using static directives at the top, so its members are named without a
            /// prefix.
            /// </summary>
            private AudioSource _audioSource = AudioSource.Default;
            /// <summary>
            /// Specify the audio source of the audio waveforms.
            /// </summary>
            [DefaultValue(AudioSource.Default)]
            public AudioSource audioSource
            {
                get
                {
                    return _audioSource;
                }
                set
                {
                    // AudioSource is compared by value, so choosing the same source again raises
                    // nothing.
                    if( _audioSource == value)
                    {
                        return;
                    }
                    _audioSource = value;
                    this.OnPropertyChanged(nameof(audioSource));
                }
            }

            private bool _showInLogScale = false;
            [DefaultValue(false)]
            public bool showInLogScale
            {
                get
                {
                    return _showInLogScale;
                }
                set
                {
                    if(_showInLogScale == value)
                    {
                        return;
                    }
                    _showInLogScale = value;
                    this.OnPropertyChanged(nameof(showInLogScale));
                }
            }

            /// <summary>
            /// Starts true, matching [DefaultValue(true)]. The setter itself only stores the flag
            /// and raises the notification; it changes no measurement setting directly.
            /// </summary>
            private bool _showLoudnessPanel = true;
            /// <summary>
            /// Specify if the loudness panel is visible or not.
            /// When it is turned off, all required measurements
            /// will be turned off automatically.
            /// </summary>
            [DefaultValue(true)]
            public bool showLoudnessPanel
            {
                get
                {
                    return _showLoudnessPanel;
                }
                set
                {
                    if(_showLoudnessPanel == value)
                    {
                        return;
                    }
                    _showLoudnessPanel = value;
                    this.OnPropertyChanged(nameof(showLoudnessPanel));
                }
            }

            /// <summary>
            /// Starts at -96, the bottom of its -96 to -48 range. The allowed ranges of the minimum
            /// and maximum do not overlap, so any pair inside both keeps the minimum below the
            /// maximum. The closest pair, -48 and -30, still leaves a gap of 18.
            /// </summary>
            private int _levelRangeMin = -96;
            [DefaultValue(-96)]
            [Range(-96, -48)]
            public int levelRangeMin
            {
                get
                {
                    return _levelRangeMin;
                }
                set
                {
                    if(_levelRangeMin == value)
                    {
                        return;
                    }
                    _levelRangeMin = value;
                    this.OnPropertyChanged(nameof(levelRangeMin));
                }
            }

            /// <summary>
            /// Starts at 0, the top of its -30 to 0 range, so the default span runs from -96 to 0,
            /// a width of 96.
            /// </summary>
            private int _levelRangeMax = 0;
            [DefaultValue(0)]
            [Range(-30, 0)]
            public int levelRangeMax
            {
                get
                {
                    return _levelRangeMax;
                }
                set
                {
                    if (_levelRangeMax == value)
                    {
                        return;
                    }
                    _levelRangeMax = value;
                    this.OnPropertyChanged(nameof(levelRangeMax));
                }
            }

            /// <summary>
            /// Color is not a compile-time constant, so [DefaultValue] uses the type-and-string
            /// form. The field is parsed from the same text, and both strings must be changed
            /// together. ConvertFromString returns object, hence the cast.
            /// </summary>
            // held as object so that the type loads without WPF
            private object _waveformColor1Value = (Color)ColorConverter.ConvertFromString("#FF8030F0");
            /// <summary>
            /// A private wrapper that unboxes the stored object on each read and boxes the value
            /// again on each write. This lets the public property below compare and assign Color
            /// values directly. The cast needs the field to hold a boxed Color, which is the only
            /// thing these accessors put there.
            /// </summary>
            private Color _waveformColor1
            {
                get { return (Color)_waveformColor1Value; }
                set { _waveformColor1Value = value; }
            }
            /// <summary>
            /// Gets or set the gradient color. You can specify two
            /// colors. These will be combined to form a gradient color.
            /// </summary>
            [DefaultValue(typeof(Color), "#FF8030F0")]
            public Color waveformColor1
            {
                get
                {
                    return _waveformColor1;
                }     
                set
                {
                    // EqualityComparer<Color>.Default compares the two colors by value rather than
                    // by reference to the boxed field. Reassigning a color equal to the current
                    // one therefore raises no event, even when it was produced by a separate
                    // parse.
                    if (EqualityComparer<Color>.Default.Equals(_waveformColor1, value))
                    {
                        return;
                    }
                    _waveformColor1 = value;
                    this.OnPropertyChanged(nameof(waveformColor1));
                }
            }

            /// <summary>
            /// This is the second stop of the gradient described on waveformColor1. Its field text
            /// and [DefaultValue] text must match, as for the first color.
            /// </summary>
            // held as object so that the type loads without WPF
            private object _waveformColor2Value = (Color)ColorConverter.ConvertFromString("#FFD0588C");
            /// <summary>
            /// This is the same boxing wrapper as _waveformColor1, applied to the second gradient
            /// stop.
            /// </summary>
            private Color _waveformColor2
            {
                get { return (Color)_waveformColor2Value; }
                set { _waveformColor2Value = value; }
            }
            [DefaultValue(typeof(Color), "#FFD0588C")]
            public Color waveformColor2
            {
                get
                {
                    return _waveformColor2;
                }
                set
                {
                    // As with the first stop, a write-back of an equal color, for example from a
                    // picker that echoes its current value, raises nothing.
                    if (EqualityComparer<Color>.Default.Equals(_waveformColor2, value))
                    {
                        return;
                    }
                    _waveformColor2 = value;
                    this.OnPropertyChanged(nameof(waveformColor2));
                }
            }

            /// <summary>
            /// Starts false, independent of showLoudnessPanel. The two flags are stored separately,
            /// and nothing here ties one to the other.
            /// </summary>
            private bool _showLoudnessOverlay = false;
            [DefaultValue(false)]
            public bool showLoudnessOverlay
            {
                get
                {
                    return _showLoudnessOverlay;
                }
                set
                {
                    if (_showLoudnessOverlay == value)
                    {
                        return;
                    }
                    _showLoudnessOverlay = value;
                    this.OnPropertyChanged(nameof(showLoudnessOverlay));
                }
            }

            /// <summary>
            /// Starts true, matching its attribute. Because nameof ties the notification name to
            /// this property, any rename changes the name that listeners receive.
            /// </summary>
            private bool _autoStartLoudenssMeasurement = true;
            [DefaultValue(true)]
            public bool autoStartLoudenssMeasurement
            {
                get
                {
                    return _autoStartLoudenssMeasurement;
                }
                set
                {
                    if(_autoStartLoudenssMeasurement == value)
                    {
                        return;
                    }
                    _autoStartLoudenssMeasurement = value;
                    OnPropertyChanged(nameof(autoStartLoudenssMeasurement));
                }
            }

        }

        /// <summary>
        /// Dolby playback options.
        /// </summary>
        public class Dolby : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Playback options of Atmos.
            /// </summary>
            public class Atmos : ObjectWithApplyDefaultValue
            {
                /// <summary>
                /// Starts true, so this group begins enabled, unlike the two detection groups,
                /// whose enabled flags start false.
                /// </summary>
                private bool _enabled = true;
                [DefaultValue(true)]
                public bool enabled
                {
                    get
                    {
                        return _enabled;
                    }
                    set
                    {
                        if(_enabled == value)
                        {
                            return;
                        }
                        _enabled = value;
                        OnPropertyChanged(nameof(enabled));
                    }
                }
                
                /// <summary>
                /// Starts true. The fallback and forced channel configurations are separate stored
                /// values, and this setter never touches them.
                /// </summary>
                private bool _useOriginalChannelConfig = true;
                [DefaultValue(true)]
                public bool useOriginalChannelConfig
                {
                    get
                    {
                        return _useOriginalChannelConfig;
                    }
                    set
                    {
                        if(_useOriginalChannelConfig == value)
                        {
                            return;
                        }
                        _useOriginalChannelConfig = value;
                        OnPropertyChanged(nameof(useOriginalChannelConfig));
                    }
                }

                /// <summary>
                /// Has no initializer and no [DefaultValue]. It begins at the default value of
                /// DolbyAtmosChannelConfiguration and keeps it until something assigns it.
                /// </summary>
                private DolbyAtmosChannelConfiguration _fallbackChannelConfig;
                public DolbyAtmosChannelConfiguration fallbackChannelConfig
                {
                    get
                    {
                        return _fallbackChannelConfig;
                    }
                    set
                    {
                        if( _fallbackChannelConfig == value)
                        {
                            return;
                        }
                        _fallbackChannelConfig = value;
                        OnPropertyChanged(nameof(fallbackChannelConfig));
                    }
                }

                /// <summary>
                /// Follows the same starting rule as fallbackChannelConfig: no initializer and no
                /// attribute. The two settings are stored and announced independently.
                /// </summary>
                private DolbyAtmosChannelConfiguration _forceChannelConfig;
                public DolbyAtmosChannelConfiguration forceChannelConfig
                {
                    get
                    {
                        return _forceChannelConfig;
                    }
                    set
                    {
                        if(_forceChannelConfig == value)
                        {
                            return;
                        }
                        _forceChannelConfig = value;
                        OnPropertyChanged(nameof(forceChannelConfig));
                    }
                }

                /// <summary>
                /// Starts at NONE, the value named in [DefaultValue]. A freshly built object and
                /// the declared default therefore agree, as long as both are changed together.
                /// </summary>
                private DolbyAtmosDynamicRangeCompression _dynamicRangeCompression = DolbyAtmosDynamicRangeCompression.NONE;
                [DefaultValue(DolbyAtmosDynamicRangeCompression.NONE)]
                public DolbyAtmosDynamicRangeCompression dynamicRangeCompression
                {
                    get
                    {
                        return _dynamicRangeCompression;
                    }
                    set
                    {
                        if(_dynamicRangeCompression == value)
                        {
                            return;
                        }
                        _dynamicRangeCompression = value;
                        OnPropertyChanged(nameof(dynamicRangeCompression));
                    }
                }
            }

            /// <summary>
            /// Options pertaining to Dolby Atmos Master.
            /// </summary>
            public class AtmosMaster : ObjectWithApplyDefaultValue
            {
                /// <summary>
                /// Starts at CONFIG_2_0. Its type is not the DolbyAtmosChannelConfiguration used by
                /// the Atmos channel settings, so values are not interchangeable between the two
                /// groups.
                /// </summary>
                private DolbyAtmosMasterChannelConfiguration _channelConfig = DolbyAtmosMasterChannelConfiguration.CONFIG_2_0;
                [DefaultValue(DolbyAtmosMasterChannelConfiguration.CONFIG_2_0)]
                public DolbyAtmosMasterChannelConfiguration channelConfig
                {
                    get
                    {
                        return _channelConfig;
                    }
                    set
                    {
                        if( _channelConfig == value)
                        {
                            return;
                        }
                        _channelConfig = value;
                        OnPropertyChanged(nameof(channelConfig));
                    }
                }

                /// <summary>
                /// If true, overrides the latency samples when presented via HDMI.
                /// </summary>
                private bool _enableOverrideLatencySamples = false;
                /// <summary>
                /// Stored independently of overrideLatencySamples. Setting a sample count does not
                /// turn this flag on, and turning the flag off keeps the count.
                /// </summary>
                [DefaultValue(false)]
                public bool enableOverrideLatencySamples
                {
                    get
                    {
                        return _enableOverrideLatencySamples;
                    }
                    set
                    {
                        if(_enableOverrideLatencySamples == value)
                        {
                            return;
                        }
                        _enableOverrideLatencySamples= value;
                        OnPropertyChanged(nameof(enableOverrideLatencySamples));
                    }
                }

                /// <summary>
                /// Starts at 0. The (long) cast in [DefaultValue] selects the Int64 constructor, so
                /// the attribute holds a boxed long. An uncast 0 would box an int, and a boxed int
                /// 0 does not equal a boxed long 0 under Equals.
                /// </summary>
                private long _overrideLatencySamples = 0;
                /// <summary>
                /// long.MaxValue is not an int, so this binds to RangeAttribute's double overload,
                /// and both bounds are held as doubles.
                /// </summary>
                [DefaultValue((long)0)]
                [Range(0, long.MaxValue)]
                public long overrideLatencySamples
                {
                    get
                    {
                        return _overrideLatencySamples;
                    }
                    set
                    {
                        if( _overrideLatencySamples == value)
                        {
                            return;
                        }
                        _overrideLatencySamples = value;
                        this.OnPropertyChanged(nameof(overrideLatencySamples));
                    }
                }

                /// <summary>
                /// Starts false, matching its attribute, and is not linked to the latency settings
                /// above.
                /// </summary>
                private bool _alignFFOA = false;
                [DefaultValue(false)]
                public bool alignFFOA
                {
                    get
                    {
                        return _alignFFOA;
                    }
                    set
                    {
                        if(_alignFFOA == value)
                        {
                            return;
                        }
                        _alignFFOA = value;
                        OnPropertyChanged(nameof(alignFFOA));
                    }
                }
            }

            /// <summary>
            /// Options of the Dolby E.
            /// </summary>
            public class DolbyE : ObjectWithApplyDefaultValue
            {
                private bool _enableDecoding = true;
                [DefaultValue(true)]
                public bool enableDecoding
                {
                    get
                    {
                        return _enableDecoding;
                    }
                    set
                    {
                        if(_enableDecoding == value)
                        {
                            return;
                        }
                        _enableDecoding = value;
                        OnPropertyChanged(nameof(enableDecoding));
                    }
                }

                /// <summary>
                /// If set to true, any PCM audio track from within the same media asset 
                /// as a Dolby E stream shall be muted whenever the output is configured
                /// to send the Dolby E bitstream pass-through.
                /// </summary>
                private bool _mutePCaudioWhenPassThrough = true;
                /// <summary>
                /// Respect SMPTE recommendation to mute.
                /// </summary>
                [DefaultValue(true)]
                public bool mutePCaudioWhenPassThrough
                {
                    get
                    {
                        return _mutePCaudioWhenPassThrough;
                    }
                    set
                    {
                        if(_mutePCaudioWhenPassThrough == value)
                        {
                            return;
                        }
                        _mutePCaudioWhenPassThrough = value;
                        OnPropertyChanged(nameof(mutePCaudioWhenPassThrough));
                    }
                }

                /// <summary>
                /// Starts at 0xff, that is 255, with all eight bits set. The (byte) cast in
                /// [DefaultValue] makes the attribute hold a byte that equals the property's boxed
                /// value; without the cast, the literal would be an int.
                /// </summary>
                private byte _programFlags = 0xff;
                [DefaultValue((byte)0xff)]
                public byte programFlags
                {
                    get
                    {
                        return _programFlags;
                    }
                    set
                    {
                        if (_programFlags == value)
                        {
                            return;
                        }
                        _programFlags = value;
                        OnPropertyChanged(nameof(programFlags));
                    }
                }
            }

            /// <summary>
            /// Options for Dolby Vision.
            /// </summary>
            public class DolbyVision : ObjectWithApplyDefaultValue
            {
                /// <summary>
                /// Starts true. The three DolbyVision flags are stored separately, so changing
                /// validateByMetafier does not switch this one.
                /// </summary>
                private bool _extractAssetMetadata = true;
                /// <summary>
                /// Extract the metadata from the asset.
                /// 
                /// If an asset CM metadata file is not found in media asset path,
                /// content metadata is extracted from the media asset path.
                /// </summary>
                [DefaultValue(true)]
                public bool extractAssetMetadata
                {
                    get
                    {
                        return _extractAssetMetadata;
                    }
                    set
                    {
                        if(_extractAssetMetadata == value)
                        {
                            return;
                        }
                        _extractAssetMetadata = value;
                        this.OnPropertyChanged(nameof(extractAssetMetadata));
                    }
                }

                /// <summary>
                /// Starts false. The setter does not look at extractAssetMetadata, so the two flags
                /// can be set in any combination.
                /// </summary>
                private bool _validateByMetafier = false;
                /// <summary>
                /// Validate the extracted metadata.
                /// Also verify if validations passed.
                /// </summary>
                [DefaultValue(false)]
                public bool validateByMetafier
                {
                    get
                    {
                        return _validateByMetafier;
                    }
                    set
                    {
                        if(_validateByMetafier == value)
                        {
                            return;
                        }
                        _validateByMetafier = value;
                        OnPropertyChanged(nameof(validateByMetafier));
                    }
                }

                /// <summary>
                /// Generate V2.9 metadata. This metadata format is used in DVD
                /// and Blu-ray.
                /// 
                /// This is done if the metadata is of a version newer than V2.9.
                /// </summary>
                private bool _generate_V2_9_Metadata_From_V4_or_V5_Metadata = true;
                /// <summary>
                /// Starts true, matching the initializer. The property name keeps its underscores,
                /// and nameof passes that exact name to listeners.
                /// </summary>
                [DefaultValue(true)]
                public bool generate_V2_9_Metadata_From_V4_or_V5_Metadata
                {
                    get
                    {
                        return _generate_V2_9_Metadata_From_V4_or_V5_Metadata;
                    }
                    set
                    {
                        if(_generate_V2_9_Metadata_From_V4_or_V5_Metadata== value)
                        {
                            return;
                        }
                        _generate_V2_9_Metadata_From_V4_or_V5_Metadata = value;
                        OnPropertyChanged(nameof(generate_V2_9_Metadata_From_V4_or_V5_Metadata));
                    }
                }
            }

            /// <summary>
            /// Options for Dolby Vision.
            /// </summary>
            public class DolbyVisionStream : ObjectWithApplyDefaultValue
            {
                /// <summary>
                /// Output Dolby Vision stream as Full Range YCbCr. Source Dolby Vision HDR must 
                /// be constrained to Limited Range YCbCr. Preprocess should be enabled. 
                /// </summary>
                private bool _isFullRange = false;
                /// <summary>
                /// Change the output from Limited to Full Range YCbCr PQ 12 bits.
                /// </summary>
                [DefaultValue(false)]
                public bool isFullRange
                {
                    get
                    {
                        return _isFullRange;
                    }
                    set
                    {
                        if(_isFullRange == value)
                        {
                            return;
                        }
                        _isFullRange = value;
                        OnPropertyChanged(nameof(isFullRange));
                    }
                }
                /// <summary>
                /// HDMI Path
                /// Enable Dolby Vision sink with HDMI 1.4b, 2.0a or 2.0b
                /// </summary>
                private bool _enableHDMIpassThrough = true;
                /// <summary>
                /// HDMI Path
                /// Enable Dolby Vision sink with HDMI 1.4b, 2.0a or 2.0b
                /// </summary>
                [DefaultValue(true)]
                public bool enableHDMIpassThrough
                {
                    get
                    {
                        return _enableHDMIpassThrough;
                    }
                    set
                    {
                        if(_enableHDMIpassThrough == value)
                        {
                            return;
                        }
                        _enableHDMIpassThrough = value;
                        OnPropertyChanged(nameof(enableHDMIpassThrough));
                    }
                }

                /// <summary>
                /// Specify the HDMI sink version.
                /// </summary>
                private DolbyVisionStreamDisplayManagementVersion _displayManagementVersion = DolbyVisionStreamDisplayManagementVersion.V3_1;
                /// <summary>
                /// Starts at V3_1 in both the initializer and the attribute, so the two must be
                /// changed together.
                /// </summary>
                [DefaultValue(DolbyVisionStreamDisplayManagementVersion.V3_1)]
                public DolbyVisionStreamDisplayManagementVersion displayManagementVersion
                {
                    get
                    {
                        return _displayManagementVersion;
                    }
                    set
                    {
                        if(_displayManagementVersion == value)
                        {
                            return;
                        }
                        _displayManagementVersion = value;
                        OnPropertyChanged(nameof(displayManagementVersion));
                    }
                }
            }

            /// <summary>
            /// Options for Dolby Digital Plus.
            /// </summary>
            public class DolbyDigitalPlus : ObjectWithApplyDefaultValue
            {
                /// <summary>
                /// Starts at NoNormalization. This enum is a separate type from the Atmos
                /// dynamicRangeCompression enum, even though both properties share a name.
                /// </summary>
                private DolbyDigitalPlusDynamicRangeCompression _dynamicRangeCompression = DolbyDigitalPlusDynamicRangeCompression.NoNormalization;
                /// <summary>
                /// Set the dynamic range compression.
                /// </summary>
                [DefaultValue(DolbyDigitalPlusDynamicRangeCompression.NoNormalization)]
                public DolbyDigitalPlusDynamicRangeCompression dynamicRangeCompression
                {
                    get
                    {
                        return _dynamicRangeCompression;
                    }
                    set
                    {
                        if( _dynamicRangeCompression == value)
                        {
                            return;
                        }
                        _dynamicRangeCompression = value;
                        OnPropertyChanged(nameof(dynamicRangeCompression));
                    }
                }
            }

            /// <summary>
            /// Each child group reference starts null and is filled by the constructor below. The
            /// getters therefore return non-null until a caller assigns null.
            /// </summary>
            private Atmos _atmos;
            public Atmos atmos
            {
                get
                {
                    return _atmos;
                }
                set
                {
                    // object.Equals treats two nulls as equal and tolerates a null current value.
                    // For two different instances, it defers to the current instance's Equals.
                    if (object.Equals(_atmos, value))
                    {
                        return;
                    }
                    _atmos = value;
                    OnPropertyChanged(nameof(atmos));
                }
            }

            private AtmosMaster _atmosMaster;
            public AtmosMaster atmosMaster
            {
                get
                {
                    return _atmosMaster;
                }
                set
                {
                    if (object.Equals(_atmosMaster, value))
                    {
                        return;
                    }
                    _atmosMaster = value;
                    OnPropertyChanged(nameof(atmosMaster));
                }
            }

            private DolbyE _dolbyE;
            public DolbyE dolbyE
            {
                get
                {
                    return _dolbyE;
                }
                set
                {
                    if (object.Equals(_dolbyE, value))
                    {
                        return;
                    }
                    _dolbyE = value;
                    OnPropertyChanged(nameof(dolbyE));
                }
            }

            private DolbyVision _dolbyVision;
            public DolbyVision dolbyVision
            {
                get
                {
                    return _dolbyVision;
                }
                set
                {
                    if (object.Equals(_dolbyVision, value))
                    {
                        return;
                    }
                    _dolbyVision = value;
                    OnPropertyChanged(nameof(dolbyVision));
                }
            }

            private DolbyVisionStream _dolbyVisionStream;
            /// <summary>
            /// dolbyVisionStream is assigned last in the constructor, after dolbyDigitalPlus,
            /// although it is declared before it. The order only affects the sequence of
            /// notifications raised during construction.
            /// </summary>
            public DolbyVisionStream dolbyVisionStream
            {
                get
                {
                    return _dolbyVisionStream;
                }
                set
                {
                    if (object.Equals(_dolbyVisionStream, value))
                    {
                        return;
                    }
                    _dolbyVisionStream = value;
                    OnPropertyChanged(nameof(dolbyVisionStream));
                }
            }

            private DolbyDigitalPlus _dolbyDigitalPlus;
            public DolbyDigitalPlus dolbyDigitalPlus
            {
                get
                {
                    return _dolbyDigitalPlus;
                }
                set
                {
                    if (object.Equals(_dolbyDigitalPlus, value))
                    {
                        return;
                    }
                    _dolbyDigitalPlus = value;
                    OnPropertyChanged(nameof(dolbyDigitalPlus));
                }
            }

            /// <summary>
            /// Builds one fresh child object per group through the property setters. Each
            /// assignment goes from null to a new instance, so object.Equals is false and
            /// OnPropertyChanged fires: six groups give six notifications during construction.
            /// </summary>
            public Dolby() : base()
            {
                this.atmos = new Atmos();
                this.atmosMaster = new AtmosMaster();
                this.dolbyE = new DolbyE();
                this.dolbyVision = new DolbyVision();
                this.dolbyDigitalPlus = new DolbyDigitalPlus();
                this.dolbyVisionStream = new DolbyVisionStream();
            }
        }

        /// <summary>
        /// Holds one JSON string. Like AudioMixer, it stores the text without parsing it, and null
        /// and "" count as different values.
        /// </summary>
        public class EnvironmentProfiles : ObjectWithApplyDefaultValue
        {
            private string _profilesInJSON = null;
            /// <summary>
            /// A JSON-represented array of 'AppSettingsEnvironment.EnvironmentProfile'.
            /// </summary>
            public string profilesInJSON
            {
                get
                {
                    return _profilesInJSON;
                }
                set
                {
                    if(_profilesInJSON == value)
                    {
                        return;
                    }
                    _profilesInJSON = value;
                    this.OnPropertyChanged(nameof(profilesInJSON));
                }
            }

        }

        public partial class InstanceSync : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Starts at 8124. [Range(1, 65535)] covers the valid TCP and UDP port numbers and
            /// leaves out 0.
            /// </summary>
            private int _hostPortNo = 8124;
            /// <summary>
            /// 1 - 65535. The port number 
            /// from which we are listening to.
            /// </summary>
            [DefaultValue(8124)]
            [Range(1, 65535)]
            public int hostPortNo
            {
                get
                {
                    return _hostPortNo;
                }
                set
                {
                    if(_hostPortNo == value)
                    {
                        return;
                    }
                    _hostPortNo = value;
                    this.OnPropertyChanged(nameof(hostPortNo));
                }
            }

            public partial class SyncFrom : ObjectWithApplyDefaultValue
            {
                /// <summary>
                /// Starts as the host name "localhost". The setter keeps any string, including
                /// null, without checking its form.
                /// </summary>
                private string _ipAddress = "localhost";
                [DefaultValue("localhost")]
                public string ipAddress
                {
                    get
                    {
                        return _ipAddress;
                    }
                    set
                    {
                        if( _ipAddress == value)
                        {
                            return;
                        }
                        _ipAddress = value;
                        OnPropertyChanged(nameof(ipAddress));
                    }
                }

                /// <summary>
                /// Starts at 7998, so the two defaults differ: 7998 for the sync source against
                /// 8124 for hostPortNo. Both share the same 1 to 65535 declared bounds.
                /// </summary>
                private int _portNo = 7998;
                [Range(1, 65535)]
                [DefaultValue(7998)]
                public int portNo
                {
                    get
                    {
                        return _portNo;
                    }
                    set
                    {
                        if(_portNo == value)
                        {
                            return;
                        }
                        _portNo = value;
                        OnPropertyChanged(nameof(portNo));
                    }
                }

            }


            /// <summary>
            /// Stays null only until the constructor below assigns it.
            /// </summary>
            private SyncFrom _syncFrom;
            public SyncFrom syncFrom
            {
                get
                {
                    return _syncFrom;
                }
                set
                {
                    if(object.Equals(_syncFrom, value))
                    {
                        return;
                    }
                    _syncFrom = value;
                    this.OnPropertyChanged(nameof(syncFrom));
                }
            }

            /// <summary>
            /// Creating SyncFrom here, through the setter, means syncFrom is non-null right after
            /// construction and raises one OnPropertyChanged for syncFrom.
            /// </summary>
            public InstanceSync()
            {
                this.syncFrom = new SyncFrom();
            }
        }
    }
}
