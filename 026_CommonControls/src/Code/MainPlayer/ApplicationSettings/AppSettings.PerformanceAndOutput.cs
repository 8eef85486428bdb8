/*
 * Holds nested groups of AppSettings: DCP color correction, playback performance, SDI output and
 * fullscreen DVI/HDMI output, each a class derived from
 * IXVELIO.Object.ObjectWithApplyDefaultValue. Every property uses one pattern: a private backing
 * field, a getter, and a setter that returns early when the new value equals the stored one and
 * otherwise stores it and calls OnPropertyChanged. Defaults and allowed ranges are declared as
 * DefaultValue and DataAnnotations Range attributes, not enforced in code, so the setters accept
 * any value and the attributes matter only to code that reads them. Performance, J2KDecoder,
 * SDI_output and DVI_HDMI_fullscreen build their child groups in their constructors, so a newly
 * built object has those children set.
 */
using System;
using System.Configuration;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.ServiceModel;
using CommonControls.Code.MainPlayer.WebSocket.Options;
using CommonControls.Code.MainPlayer.Data;
using System.Windows;

/// <summary>
/// Notes
/// We have default settings for SDI cards
/// </summary>

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    public partial class AppSettings : ApplicationSettingsBase
    {
        public partial class DCP : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            public partial class RGBblackOffset : IXVELIO.Object.ObjectWithApplyDefaultValue
            {
                /// <summary>
                /// The setter accepts any int. The Range limits apply only where a DataAnnotations
                /// validator checks the object. -(1 &lt;&lt; 12) to (1 &lt;&lt; 12) is -4096 to
                /// 4096, both ends inclusive, so the offset can move the same distance either way
                /// from the default of 0.
                /// </summary>
                [DefaultValue(0)]
                [System.ComponentModel.DataAnnotations.Range(-(1 << 12), (1 << 12), ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                public int green
                {
                    get => _green;
                    set
                    {
                        // Returning before the assignment means that writing the current value
                        // again stores nothing and skips OnPropertyChanged, so repeated writes of
                        // the same value cause no notifications.
                        if (_green == value)
                            return;
                        _green = value;
                        // OnPropertyChanged is called only after the field holds the new value, so
                        // anything it triggers that reads green sees the updated number.
                        OnPropertyChanged();
                    }
                }
                /// <summary>
                /// Same range and default as green, but each channel is checked on its own. Any
                /// combination, such as green -4096 with blue 4096, passes validation.
                /// </summary>
                [DefaultValue(0)]
                [System.ComponentModel.DataAnnotations.Range(-(1 << 12), (1 << 12), ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                public int blue
                {
                    get => _blue;
                    set
                    {
                        if (_blue == value)
                            return;
                        _blue = value;
                        OnPropertyChanged();
                    }
                }

            }
            /// <summary>
            /// Per-channel gains for red, green and blue. Each has DefaultValue 100 and Range 0 to
            /// 500, so numerically a channel can drop to 0 or rise to five times its default. The
            /// backing fields start at 0, not 100, when the object is constructed.
            /// DefaultValueAttribute only records the number, and something must read it and assign
            /// it for 100 to appear.
            /// </summary>
            public class RGBgain : IXVELIO.Object.ObjectWithApplyDefaultValue
            {
                //0000_0000_0000
                private int _red;
                /// <summary>
                /// Range(0, 500) is inclusive: 500 passes validation and 501 fails. Negative gains
                /// fail, unlike the black offsets above.
                /// </summary>
                [DefaultValue(100)]
                [System.ComponentModel.DataAnnotations.Range(0, 500, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                public int red
                {
                    get => _red;
                    set
                    {
                        // Plain int comparison, so only a different number reaches the assignment
                        // and OnPropertyChanged.
                        if (_red == value)
                            return;
                        _red = value;
                        OnPropertyChanged();
                    }
                }
                //0000_0000_0000
                private int _green;
                [DefaultValue(100)]
                [System.ComponentModel.DataAnnotations.Range(0, 500, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                public int green
                {
                    get => _green;
                    set
                    {
                        if (_green == value)
                            return;
                        _green = value;
                        OnPropertyChanged();
                    }
                }
                //0000_0000_0000
                private int _blue;
                [DefaultValue(100)]
                [System.ComponentModel.DataAnnotations.Range(0, 500, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                public int blue
                {
                    get => _blue;
                    set
                    {
                        if (_blue == value)
                            return;
                        _blue = value;
                        OnPropertyChanged();
                    }
                }

            }
        }
        /// <summary>
        /// Combines buffering values and decoder thread counts with four child groups. The
        /// child-group setters compare with the static Equals(a, b), which is true for the same
        /// reference or for two nulls and otherwise defers to the first object's Equals method.
        /// Whether a new instance with the same contents counts as unchanged depends on that
        /// method.
        /// </summary>
        public class Performance : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            private double _playBuffersTimeSeconds;
            /// <summary>
            /// Passing 2d makes the attribute store a double that matches the property type. Range
            /// uses its double overload, inclusive: 0.4 fails validation, 0.5 and 10.0 pass. The
            /// field itself starts at 0.0 until the default is applied.
            /// </summary>
            [DefaultValue(2d)]
            [System.ComponentModel.DataAnnotations.Range(0.5, 10, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            public double playBuffersTimeSeconds
            {
                get => _playBuffersTimeSeconds;
                set
                {
                    // Exact double equality. A value that differs only in its last bit still
                    // counts as a change, is stored and calls OnPropertyChanged.
                    if (_playBuffersTimeSeconds == value)
                        return;
                    _playBuffersTimeSeconds = value;
                    OnPropertyChanged();
                }
            }
            private int _startPlaybackAfterBuffersFilledPercent;
            /// <summary>
            /// Range 1 to 100 excludes 0 and accepts 100, which is also the default. A value of 50
            /// is valid, and 0 or 101 fail validation.
            /// </summary>
            [DefaultValue(100)]
            [System.ComponentModel.DataAnnotations.Range(1, 100, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            public int startPlaybackAfterBuffersFilledPercent
            {
                get => _startPlaybackAfterBuffersFilledPercent;
                set
                {
                    if (_startPlaybackAfterBuffersFilledPercent == value)
                        return;
                    _startPlaybackAfterBuffersFilledPercent = value;
                    OnPropertyChanged();
                }
            }
            private int _decoderThreads;
            /// <summary>
            /// 1 &lt;&lt; 8 is 256, so 0 to 256 inclusive. The default 0 lies inside the range, so
            /// an unconfigured value passes validation.
            /// </summary>
            [DefaultValue(0)]
            [System.ComponentModel.DataAnnotations.Range(0, 1 << 8, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            public int decoderThreads
            {
                get => _decoderThreads;
                set
                {
                    if (_decoderThreads == value)
                        return;
                    _decoderThreads = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// Child group with no DefaultValue of its own. It is filled by the constructor, and
            /// its own properties carry their own defaults.
            /// </summary>
            private PreCache _preCache;
            public PreCache preCache
            {
                get => _preCache;
                set
                {
                    // Reference comparison through Equals: assigning the same instance again does
                    // nothing, while assigning null over an instance stores null and calls
                    // OnPropertyChanged.
                    if (Equals(_preCache, value))
                        return;
                    _preCache = value;
                    OnPropertyChanged();
                }
            }
            private J2KDecoder _j2kDecoder;
            public J2KDecoder j2kDecoder
            {
                get => _j2kDecoder;
                set
                {
                    if (Equals(_j2kDecoder, value))
                        return;
                    _j2kDecoder = value;
                    OnPropertyChanged();
                }
            }
            private CodecSettings _codecSettings;
            public CodecSettings codecSettings
            {
                get => _codecSettings;
                set
                {
                    if (Equals(_codecSettings, value))
                        return;
                    _codecSettings = value;
                    OnPropertyChanged();
                }
            }

            private VDCPSettings _vdcpSettings;
            public VDCPSettings vdcpSettings
            {
                get => _vdcpSettings;
                set
                {
                    if (Equals(_vdcpSettings, value))
                        return;
                    _vdcpSettings = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Each child is assigned through its property setter, not its field. The old value is
            /// null and Equals(null, newInstance) is false, so all four assignments store the
            /// instance and call OnPropertyChanged while the object is still being built.
            /// </summary>
            public Performance()
            {
                preCache = new PreCache();
                j2kDecoder = new J2KDecoder();
                codecSettings = new CodecSettings();
                vdcpSettings = new VDCPSettings();
            }

            public class PreCache : IXVELIO.Object.ObjectWithApplyDefaultValue
            {
                //1KB - 64MB
                private int _bufferSizeInKiloBytes;
                /// <summary>
                /// 1 &lt;&lt; 16 is 65536, so the upper bound in kilobytes is 65536 KB, that is 64
                /// × 1024. The default 128 KB is 1/512 of that maximum.
                /// </summary>
                [DefaultValue(128)]
                [System.ComponentModel.DataAnnotations.Range(1, (1 << 16), ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                public int bufferSizeInKiloBytes
                {
                    get => _bufferSizeInKiloBytes;
                    set
                    {
                        // The same early-return rule as the other int properties: setting 128
                        // twice calls OnPropertyChanged at most once.
                        if (_bufferSizeInKiloBytes == value)
                            return;
                        _bufferSizeInKiloBytes = value;
                        OnPropertyChanged();
                    }
                }

            }
            /// <summary>
            /// Pairs a fixed customQuality number with an AutoQuality child group. The constructor
            /// creates the child, so autoQuality is set before any caller gets the object.
            /// </summary>
            public class J2KDecoder : IXVELIO.Object.ObjectWithApplyDefaultValue
            {
                //0
                private int _customQuality;
                /// <summary>
                /// Range 0 to 10000 inclusive with default 0, so the unconfigured value sits at the
                /// lower edge and still passes validation.
                /// </summary>
                [DefaultValue(0)]
                [System.ComponentModel.DataAnnotations.Range(0, 10000, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                public int customQuality
                {
                    get => _customQuality;
                    set
                    {
                        if (_customQuality == value)
                            return;
                        _customQuality = value;
                        OnPropertyChanged();
                    }
                }
                private AutoQuality _autoQuality;
                public AutoQuality autoQuality
                {
                    get => _autoQuality;
                    set
                    {
                        if (Equals(_autoQuality, value))
                            return;
                        _autoQuality = value;
                        OnPropertyChanged();
                    }
                }
                /// <summary>
                /// Assigning through the setter replaces null with a new instance, so
                /// OnPropertyChanged runs once here during construction.
                /// </summary>
                public J2KDecoder()
                {
                    autoQuality = new AutoQuality();
                }
                /// <summary>
                /// Both bitrate thresholds share Range 8 to 8000, and both strip-pass counts share
                /// 0 to 10000. Each bound is validated alone, so nothing here requires min to stay
                /// at or below max: min 2000 with max 300 passes attribute validation. Callers that
                /// need min ≤ max must check the pair themselves. The declared defaults, 300/2000
                /// and 50/300, keep each min below its max.
                /// </summary>
                public class AutoQuality : IXVELIO.Object.ObjectWithApplyDefaultValue
                {
                    //true
                    private bool _enabled;
                    /// <summary>
                    /// DefaultValue(true) records true, but a new AutoQuality has enabled false
                    /// until the default is applied.
                    /// </summary>
                    [DefaultValue(true)]
                    public bool enabled
                    {
                        get => _enabled;
                        set
                        {
                            if (_enabled == value)
                                return;
                            _enabled = value;
                            OnPropertyChanged();
                        }
                    }
                    //300
                    private int _minBitrateThreshold;
                    /// <summary>
                    /// 8 to 8000 inclusive. A value of 7 fails validation, and the default 300
                    /// passes.
                    /// </summary>
                    [DefaultValue(300)]
                    [System.ComponentModel.DataAnnotations.Range(8, 8000, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                    public int minBitrateThreshold
                    {
                        get => _minBitrateThreshold;
                        set
                        {
                            if (_minBitrateThreshold == value)
                                return;
                            _minBitrateThreshold = value;
                            OnPropertyChanged();
                        }
                    }
                    //2000
                    private int _maxBitrateThreshold;
                    [DefaultValue(2000)]
                    [System.ComponentModel.DataAnnotations.Range(8, 8000, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                    public int maxBitrateThreshold
                    {
                        get => _maxBitrateThreshold;
                        set
                        {
                            if (_maxBitrateThreshold == value)
                                return;
                            _maxBitrateThreshold = value;
                            OnPropertyChanged();
                        }
                    }
                    //50
                    private int _minStripPasses;
                    /// <summary>
                    /// The lower bound 0 is allowed here, unlike the bitrate thresholds, which
                    /// start at 8.
                    /// </summary>
                    [DefaultValue(50)]
                    [System.ComponentModel.DataAnnotations.Range(0, 10000, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                    public int minStripPasses
                    {
                        get => _minStripPasses;
                        set
                        {
                            if (_minStripPasses == value)
                                return;
                            _minStripPasses = value;
                            OnPropertyChanged();
                        }
                    }
                    //300
                    private int _maxStripPasses;
                    [DefaultValue(300)]
                    [System.ComponentModel.DataAnnotations.Range(0, 10000, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                    public int maxStripPasses
                    {
                        get => _maxStripPasses;
                        set
                        {
                            if (_maxStripPasses == value)
                                return;
                            _maxStripPasses = value;
                            OnPropertyChanged();
                        }
                    }
                }
            }
            /// <summary>
            /// Four thread counts, each 0 to 256 inclusive with default 0. The Range attribute is
            /// written before DefaultValue here, the reverse of Performance, but attribute order
            /// does not change what either attribute means.
            /// </summary>
            public class CodecSettings : IXVELIO.Object.ObjectWithApplyDefaultValue
            {
                private int _proResThreads;
                [System.ComponentModel.DataAnnotations.Range(0, (1 << 8), ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                [DefaultValue(0)]
                public int proResThreads
                {
                    get => _proResThreads;
                    set
                    {
                        // Same early return: an unchanged count neither stores nor calls
                        // OnPropertyChanged.
                        if (_proResThreads == value)
                            return;
                        _proResThreads = value;
                        OnPropertyChanged();
                    }
                }
                private int _hevcThreads;
                [System.ComponentModel.DataAnnotations.Range(0, (1 << 8), ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                [DefaultValue(0)]
                public int hevcThreads
                {
                    get => _hevcThreads;
                    set
                    {
                        if (_hevcThreads == value)
                            return;
                        _hevcThreads = value;
                        OnPropertyChanged();
                    }
                }
                private int _frameSequencesThreads;
                [System.ComponentModel.DataAnnotations.Range(0, (1 << 8), ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                [DefaultValue(0)]
                public int frameSequencesThreads
                {
                    get => _frameSequencesThreads;
                    set
                    {
                        if (_frameSequencesThreads == value)
                            return;
                        _frameSequencesThreads = value;
                        OnPropertyChanged();
                    }
                }

                private int _j2kThreads;
                [System.ComponentModel.DataAnnotations.Range(0, (1 << 8), ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                [DefaultValue(0)]
                public int j2kThreads
                {
                    get => _j2kThreads;
                    set
                    {
                        if (_j2kThreads == value)
                            return;
                        _j2kThreads = value;
                        OnPropertyChanged();
                    }
                }
            }

            /// <summary>
            /// enabled carries no DefaultValue attribute, unlike the other flags in this file, so
            /// it has no declared default and starts false. The other two properties do declare
            /// defaults and ranges.
            /// </summary>
            public class VDCPSettings : IXVELIO.Object.ObjectWithApplyDefaultValue
            {
                private bool _enabled;
                public bool enabled
                {
                    get => _enabled;
                    set
                    {
                        if (_enabled == value)
                            return;
                        _enabled = value;
                        OnPropertyChanged();
                    }
                }
                private int _jogSensitivityValue;
                /// <summary>
                /// Range 1 to 1000 inclusive with default 100, so 0 fails validation and
                /// sensitivity can be set up to ten times the default.
                /// </summary>
                [System.ComponentModel.DataAnnotations.Range(1, 1000, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                [DefaultValue(100)]
                public int jogSensitivityValue
                {
                    get => _jogSensitivityValue;
                    set
                    {
                        if (_jogSensitivityValue == value)
                            return;
                        _jogSensitivityValue = value;
                        OnPropertyChanged();
                    }
                }
                private int _COMPort;
                /// <summary>
                /// The range starts at 1, so port 0 fails validation. 1 &lt;&lt; 8 gives an upper
                /// bound of 256, and the default 1 is the lowest accepted port.
                /// </summary>
                [System.ComponentModel.DataAnnotations.Range(1, 1 << 8, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                [DefaultValue(1)]
                public int COMPort
                {
                    get => _COMPort;
                    set
                    {
                        if (_COMPort == value)
                            return;
                        _COMPort = value;
                        OnPropertyChanged();
                    }
                }
            }
        }
        /// <summary>
        /// SDI output options: flags, default card and channel, a color space setting, and a
        /// Genlock child group created in the constructor. Most values are bools with declared
        /// defaults. Because of the early return in each setter, OnPropertyChanged runs only when a
        /// flag actually flips.
        /// </summary>
        public class SDI_output : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            //enabled
            private bool _isEnabled;
            [DefaultValue(true)]
            public bool isEnabled
            {
                get => _isEnabled;
                set
                {
                    if (_isEnabled == value)
                        return;
                    _isEnabled = value;
                    OnPropertyChanged();
                }
            }
            //1
            private int _defaultCardNo;
            /// <summary>
            /// Card numbers are counted from 1 with two allowed (1 and 2), while channel numbers
            /// are counted from 0 with four allowed (0 to 3). With the defaults, card 1 and channel
            /// 0 are selected.
            /// </summary>
            [System.ComponentModel.DataAnnotations.Range(1, 2, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            [DefaultValue(1)]
            public int defaultCardNo
            {
                get => _defaultCardNo;
                set
                {
                    if (_defaultCardNo == value)
                        return;
                    _defaultCardNo = value;
                    OnPropertyChanged();
                }
            }
            //0
            private int _defaultChannel;
            [System.ComponentModel.DataAnnotations.Range(0, 3, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            [DefaultValue(0)]
            public int defaultChannel
            {
                get => _defaultChannel;
                set
                {
                    if (_defaultChannel == value)
                        return;
                    _defaultChannel = value;
                    OnPropertyChanged();
                }
            }
            //false
            private bool _forceDualCards;
            [DefaultValue(false)]
            public bool forceDualCards
            {
                get => _forceDualCards;
                set
                {
                    if (_forceDualCards == value)
                        return;
                    _forceDualCards = value;
                    OnPropertyChanged();
                }
            }
            //false
            private bool _useCGI_RGBrange;
            [DefaultValue(false)]
            public bool useCGI_RGBrange
            {
                get => _useCGI_RGBrange;
                set
                {
                    if (_useCGI_RGBrange == value)
                        return;
                    _useCGI_RGBrange = value;
                    OnPropertyChanged();
                }
            }
            //Enable Sdi Vanc
            private bool _enableSDI_VANC;
            /// <summary>
            /// Declared default true, while the field starts false until the default is applied,
            /// the same as isEnabled and the other true defaults in this group.
            /// </summary>
            [DefaultValue(true)]
            public bool enableSDI_VANC
            {
                get => _enableSDI_VANC;
                set
                {
                    if (_enableSDI_VANC == value)
                        return;
                    _enableSDI_VANC = value;
                    OnPropertyChanged();
                }
            }

            //Enable Sdi Vanc Digital
            private bool _enableSDI_VANC_DIGITAL;
            [DefaultValue(true)]
            public bool enableSDI_VANC_DIGITAL
            {
                get => _enableSDI_VANC_DIGITAL;
                set
                {
                    if (_enableSDI_VANC_DIGITAL == value)
                        return;
                    _enableSDI_VANC_DIGITAL = value;
                    OnPropertyChanged();
                }
            }
            //false
            private bool _forcePSF;
            [DefaultValue(false)]
            public bool forcePSF
            {
                get => _forcePSF;
                set
                {
                    if (_forcePSF == value)
                        return;
                    _forcePSF = value;
                    OnPropertyChanged();
                }
            }
            //false
            private bool _enableDualLink;
            [DefaultValue(false)]
            public bool enableDualLink
            {
                get => _enableDualLink;
                set
                {
                    if (_enableDualLink == value)
                        return;
                    _enableDualLink = value;
                    OnPropertyChanged();
                }
            }
            //false
            private bool _use3G_Level_B;
            [DefaultValue(false)]
            public bool use3G_Level_B
            {
                get => _use3G_Level_B;
                set
                {
                    if (_use3G_Level_B == value)
                        return;
                    _use3G_Level_B = value;
                    OnPropertyChanged();
                }
            }
            //Use3GSample_Interlace
            private bool _enableTSISampleInterlace;
            [DefaultValue(false)]
            public bool enableTSISampleInterlace
            {
                get => _enableTSISampleInterlace;
                set
                {
                    if (_enableTSISampleInterlace == value)
                        return;
                    _enableTSISampleInterlace = value;
                    OnPropertyChanged();
                }
            }
            //true
            private bool _autoColorSpaceAndDepth;
            /// <summary>
            /// When true, the manual setting below is paired with it. Both are stored
            /// independently, and neither setter changes the other.
            /// </summary>
            [DefaultValue(true)]
            public bool autoColorSpaceAndDepth
            {
                get => _autoColorSpaceAndDepth;
                set
                {
                    if (_autoColorSpaceAndDepth == value)
                        return;
                    _autoColorSpaceAndDepth = value;
                    OnPropertyChanged();
                }
            }
            //ColorSpaceAndDepth.YUV_422_10bit
            private AXPlayerWrapper.ColorSpaceAndDepth _manualColorSpaceAndDepth;
            /// <summary>
            /// DefaultValue holds the enum member YUV_422_10bit, but the field starts at whatever
            /// member of the enum has the underlying value 0 until the default is applied.
            /// </summary>
            [DefaultValue(AXPlayerWrapper.ColorSpaceAndDepth.YUV_422_10bit)]
            public AXPlayerWrapper.ColorSpaceAndDepth manualColorSpaceAndDepth
            {
                get => _manualColorSpaceAndDepth;
                set
                {
                    // Enum values compare by underlying value, so setting the same member again is
                    // ignored.
                    if (_manualColorSpaceAndDepth == value)
                        return;
                    _manualColorSpaceAndDepth = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// Reference-typed child group set in the constructor. Replacing it with a different
            /// instance calls OnPropertyChanged.
            /// </summary>
            private Genlock _genlock;
            public Genlock genlock
            {
                get => _genlock;
                set
                {
                    if (Equals(_genlock, value))
                        return;
                    _genlock = value;
                    OnPropertyChanged();
                }
            }
            //true
            private bool _SDI_HDR_Enabled;
            [DefaultValue(true)]
            public bool SDI_HDR_Enabled
            {
                get => _SDI_HDR_Enabled;
                set
                {
                    if (_SDI_HDR_Enabled == value)
                        return;
                    _SDI_HDR_Enabled = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// Creating genlock through its setter calls OnPropertyChanged once during
            /// construction, because the old value is null.
            /// </summary>
            public SDI_output()
            {
                genlock = new Genlock();
            }
            public class Genlock : IXVELIO.Object.ObjectWithApplyDefaultValue
            {
                /// <summary>
                /// No DefaultValue is declared for source, so it starts at the enum's zero value
                /// and stays there until assigned.
                /// </summary>
                private AXPlayerWrapper.GenlockSource _source;
                public AXPlayerWrapper.GenlockSource source
                {
                    get => _source;
                    set
                    {
                        if (_source == value)
                            return;
                        _source = value;
                        OnPropertyChanged();
                    }
                }
                //0
                private int _verticalPhase;
                /// <summary>
                /// Integer phase from -100 to 100 inclusive, centered on the default 0. Horizontal
                /// phase below is a double limited to 0 to 100.
                /// </summary>
                [System.ComponentModel.DataAnnotations.Range(-100, 100, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                [DefaultValue(0)]
                public int verticalPhase
                {
                    get => _verticalPhase;
                    set
                    {
                        if (_verticalPhase == value)
                            return;
                        _verticalPhase = value;
                        OnPropertyChanged();
                    }
                }
                //0
                private double _horizontalPhase;
                /// <summary>
                /// DefaultValue(0) stores an Int32 here, not a double. Code that reads the
                /// attribute for this double property gets a boxed int 0, unlike
                /// playBuffersTimeSeconds, which passes 2d.
                /// </summary>
                [DefaultValue(0)]
                [System.ComponentModel.DataAnnotations.Range(0d, 100d, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                public double horizontalPhase
                {
                    get => _horizontalPhase;
                    set
                    {
                        // Exact double comparison: 50.0 then 50.0 is ignored, while 50.0 then
                        // 50.000001 counts as a change.
                        if (_horizontalPhase == value)
                            return;
                        _horizontalPhase = value;
                        OnPropertyChanged();
                    }
                }
            }

        }
        public partial class DVI_HDMI_fullscreen : IXVELIO.Object.ObjectWithApplyDefaultValue
        {
            //true
            private bool _showWarningSwitchingToFullScreen;
            /// <summary>
            /// Default true, but the field starts false until the default is applied.
            /// </summary>
            [DefaultValue(true)]
            public bool showWarningSwitchingToFullScreen
            {
                get => _showWarningSwitchingToFullScreen;
                set
                {
                    if (_showWarningSwitchingToFullScreen == value)
                        return;
                    _showWarningSwitchingToFullScreen = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// Child group created in the constructor. Its setter uses Equals, so assigning the
            /// same instance again does nothing.
            /// </summary>
            private GraphicsAdapterSettings _graphicsAdapterSettings;
            public GraphicsAdapterSettings graphicsAdapterSettings
            {
                get => _graphicsAdapterSettings;
                set
                {
                    if (Equals(_graphicsAdapterSettings, value))
                        return;
                    _graphicsAdapterSettings = value;
                    OnPropertyChanged();
                }
            }
            //false
            private bool _lockVideoToDesktopRefreshRate;
            [DefaultValue(false)]
            public bool lockVideoToDesktopRefreshRate
            {
                get => _lockVideoToDesktopRefreshRate;
                set
                {
                    if (_lockVideoToDesktopRefreshRate == value)
                        return;
                    _lockVideoToDesktopRefreshRate = value;
                    OnPropertyChanged();
                }
            }
            private int _defaultScreenAdapter;
            /// <summary>
            /// Range 0 to 7 inclusive allows eight adapter indices. The default 0 is the first.
            /// </summary>
            [DefaultValue(0)]
            [System.ComponentModel.DataAnnotations.Range(0, 7, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            public int defaultScreenAdapter
            {
                get => _defaultScreenAdapter;
                set
                {
                    if (_defaultScreenAdapter == value)
                        return;
                    _defaultScreenAdapter = value;
                    OnPropertyChanged();
                }
            }
            private DigitalAudio _digitalAudio;
            public DigitalAudio digitalAudio
            {
                get => _digitalAudio;
                set
                {
                    if (Equals(_digitalAudio, value))
                        return;
                    _digitalAudio = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// Both children are assigned through their setters, so OnPropertyChanged runs twice
            /// while the object is being built, once per child.
            /// </summary>
            public DVI_HDMI_fullscreen()
            {
                graphicsAdapterSettings = new GraphicsAdapterSettings();
                digitalAudio = new DigitalAudio();
            }
            public partial class DigitalAudio : IXVELIO.Object.ObjectWithApplyDefaultValue
            {
                //false
                private bool _enablePassThrough;
                /// <summary>
                /// Default false, which matches the field's starting value, so this flag is already
                /// at its declared default before anything applies defaults.
                /// </summary>
                [DefaultValue(false)]
                public bool enablePassThrough
                {
                    get => _enablePassThrough;
                    set
                    {
                        if (_enablePassThrough == value)
                            return;
                        _enablePassThrough = value;
                        OnPropertyChanged();
                    }
                }
                /// <summary>
                /// Being a private const, -1 is fixed at compile time and visible only inside
                /// DigitalAudio.
                /// </summary>
                private const int passThroughAudioCodecsSerializedDefaultValue = -1;
                private int _volumePercentage;
            }
        }
    }
}
