/*
 * Defines the nested settings groups that AppSettings keeps for the audio meter, audio routing
 * pages, the waveform, vectorscope and spectrascope views and the audio phase meter. Each group
 * derives from ObjectWithApplyDefaultValue and exposes properties. Each setter returns early when
 * the new value equals the stored one, and otherwise stores it and calls OnPropertyChanged, so
 * listeners hear only real changes. Allowed ranges and defaults are declared with Range and
 * DefaultValue attributes; a setter does not check them itself, except AudioRouting.pageSize,
 * which clamps. AudioMeter and AudioPhaseMeter are partial, so some of their fields live in the
 * other part.
 */
using static CommonControls.Code.MainPlayer.Data.AXPlayerController;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using IXVELIO.Attributes;
using IXVELIO.Object;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Configuration;
using System.ComponentModel.DataAnnotations;
using System.Windows.Controls;
using CommonControls.Code.MainPlayer.WebSocket.Options;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    public partial class AppSettings : ApplicationSettingsBase
    {
        public partial class AudioMeter : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// These three fields have no initializer, so each starts at 0 until something assigns
            /// it. For rangeMin and rangeStep, 0 lies outside the declared Range, so a freshly
            /// created meter reads 0 there until defaults or stored values are written.
            /// </summary>
            private int _rangeMax, _rangeMin, _rangeStep;
            /// <summary>
            /// The 0 to 1023 limit is only attribute metadata that a validator can read; the setter
            /// below stores any int, negatives included.
            /// </summary>
            [Range(0, 1023)]
            [DefaultValue(0)]
            public int visibleChannelStartNo
            {
                // Most backing fields are declared in the other part of this partial class. Their
                // starting value is whatever that part gives them, not the
                // DefaultValue shown.
                get { return _trackStartIndex; }
                // Setting the same value twice, for example 5 and then 5, raises one notification,
                // because the second call returns before OnPropertyChanged. Every other setter in
                // this file uses the same guard.
                set
                {
                    if (_trackStartIndex == value) { return; }
                    _trackStartIndex = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// The backing field _dbMode comes from the other part of AudioMeter, as with
            /// visibleChannelStartNo.
            /// </summary>
            [DefaultValue(AudioMeterDBValueMode.RMS)]
            public AudioMeterDBValueMode dbValueMode
            {
                get { return _dbMode; }
                set
                {
                    if (_dbMode == value) { return; }
                    _dbMode = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// Only swapping in a different Threshold object raises a change for this property.
            /// Editing red or yellow on the current object raises PropertyChanged on the Threshold
            /// instance itself, so a listener must subscribe there to see those edits.
            /// </summary>
            public Threshold threshold
            {
                get { return _rangeThreshold; }
                set
                {
                    // The static object.Equals treats two nulls as equal and does not call Equals
                    // on a null reference, so assigning null is accepted without throwing.
                    if (object.Equals(_rangeThreshold, value)) { return; }
                    _rangeThreshold = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// Holds the two dB levels for the meter's colour bands. Each level has its own Range,
            /// and nothing here relates red to yellow, so any pair inside both ranges is stored as
            /// given.
            /// </summary>
            public class Threshold : ObjectWithApplyDefaultValue
            {
                private int _red;
                /// <summary>
                /// Red may be set from -58 up to 0, one dB narrower at the bottom than yellow.
                /// </summary>
                [DefaultValue(-10)]
                [Range(-58, 0, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                public int red
                {
                    get { return this._red; }
                    set
                    {
                        if (_red == value) { return; }
                        _red = value;
                        OnPropertyChanged();
                    }
                }
                private int _yellow;
                /// <summary>
                /// With both defaults applied, yellow at -20 sits 10 dB below red at -10. Yellow's
                /// lower bound of -59 is one below red's.
                /// </summary>
                [DefaultValue(-20)]
                [Range(-59, 0, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                public int yellow
                {
                    get { return _yellow; }
                    set
                    {
                        if (_yellow == value) { return; }
                        _yellow = value;
                        OnPropertyChanged();
                    }
                }
            }
            /// <summary>
            /// Orientation is the WPF enum from System.Windows.Controls, so a view can bind this
            /// value directly to a control's Orientation property.
            /// </summary>
            [DefaultValue(Orientation.Horizontal)]
            public Orientation orientation
            {
                get { return this._orientation; }
                set
                {
                    if (this._orientation == value) { return; }
                    this._orientation = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// The value is stored in _trackFormat from the other part of AudioMeter, not in a
            /// field named after audioSource.
            /// </summary>
            [DefaultValue(AudioSource.Default)]
            public AudioSource audioSource
            {
                get { return this._trackFormat; }
                set
                {
                    if (this._trackFormat == value) { return; }
                    this._trackFormat = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// The ranges of rangeMax (-42 to 0) and rangeMin (-90 to -48) do not overlap. Any pair
            /// that passes both checks therefore keeps rangeMin at least 6 below rangeMax: at the
            /// closest, -42 and -48 differ by 6. At the defaults, 0 and -60, the span is 60.
            /// </summary>
            [Range(-42, 0, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            [DefaultValue(0)]
            public int rangeMax
            {
                get { return this._rangeMax; }
                set
                {
                    if (this._rangeMax == value) { return; }
                    this._rangeMax = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Unlike rangeMax, this bound is negative at both ends, so 0, the field's starting
            /// value, does not pass validation.
            /// </summary>
            [DefaultValue(-60)]
            [Range(-90, -48, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            public int rangeMin
            {
                get { return this._rangeMin; }
                set
                {
                    if (this._rangeMin == value) { return; }
                    this._rangeMin = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Step is limited to 1 to 6. A step of 0 could only come from the field's starting
            /// value, because validation rejects it.
            /// </summary>
            [Range(1, 6, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            [DefaultValue(1)]
            public int rangeStep
            {
                get { return this._rangeStep; }
                set
                {
                    if (this._rangeStep == value) { return; }
                    this._rangeStep = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Creating the Threshold here means threshold is not null once construction finishes.
            /// Assigning it through the property rather than the field also runs the change
            /// notification.
            /// </summary>
            public AudioMeter()
            {
                this.threshold = new Threshold();
            }
        }
        /// <summary>
        /// Paging settings for the routing view. pageSize is the only setter in this file that
        /// changes the value it is given before storing it.
        /// </summary>
        public class AudioRouting : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// This one constant drives both the Range attribute on pageSize and the clamp in its
            /// setter, so changing it moves both limits together.
            /// </summary>
            private const int PageSize_Max = 64;
            private int _pageSizeValue;
            /// <summary>
            /// This private property is the only writer of _pageSizeValue. It raises notifications
            /// under both "pageSize" and "_pageSize", so bindings to the public name refresh even
            /// though the store happens here.
            /// </summary>
            private int _pageSize
            {
                get { return _pageSizeValue; }
                set
                {
                    if (this._pageSizeValue == value) { return; }
                    this._pageSizeValue = value;
                    OnPropertyChanged("pageSize");
                    OnPropertyChanged("_pageSize");
                }
            }
            [DefaultValue(16)]
            [Range(1, PageSize_Max, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            public int pageSize
            {
                get { return this._pageSize; }
                set
                {
                    // This guard compares the raw incoming value against the clamped stored one.
                    // With 64 stored, setting 100 passes the guard and is clamped back to 64. The
                    // _pageSize setter then returns without notifying, but the OnPropertyChanged
                    // call at the end still runs.
                    if (this.pageSize == value) { return; }
                    int t_value = value;

                    // Values at or above 64 become 64 and negatives become 0: setting 100 stores
                    // 64, and setting -5 stores 0. Values from 0 to 63 pass through unchanged.
                    if(t_value >= PageSize_Max)
                    {
                        t_value = PageSize_Max;
                    }
                    else if(t_value < 0)
                    {
                        // The clamp lets 0 through, although the Range attribute starts at 1. Only
                        // a validator reading the attribute would reject a page size of 0.
                        t_value = 0;
                    }

                    this._pageSize = t_value;                    
                    // When the stored value did change, this call comes after the two
                    // notifications already raised inside _pageSize.
                    OnPropertyChanged();
                }
            }
            private int _pageNo = 0;
            /// <summary>
            /// pageNo has no clamp and is not checked against pageSize here. The 0 to 16 limit is
            /// only attribute metadata.
            /// </summary>
            [Range(0, 16)]
            [DefaultValue(0)]
            public int pageNo
            {
                get { return this._pageNo; }
                set
                {
                    if (this._pageNo == value) { return; }
                    this._pageNo = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Settings for the waveform view: display size, mode, EOTF graph type and colour range,
        /// graticule and error overlays with their thresholds, and the line range to analyse. The
        /// Vectorscope and Spectrascope classes repeat the error and line-range settings with the
        /// same names.
        /// </summary>
        public class Waveforms : ObjectWithApplyDefaultValue
        {
            private WaveformSize _size;
            [DefaultValue(WaveformSize.Auto)]
            public WaveformSize size
            {
                get { return _size; }
                set
                {
                    if (_size == value) { return; }
                    _size = value;
                    OnPropertyChanged();
                }
            }
            private WaveformMode _mode;
            [DefaultValue(WaveformMode.Auto)]
            public WaveformMode mode
            {
                get { return _mode; }
                set
                {
                    if (_mode == value) { return; }
                    _mode = value;
                    OnPropertyChanged();
                }
            }
            private WaveformEOTFModeGraphType _eotfModeGraphType;
            [DefaultValue(WaveformEOTFModeGraphType.SDR_Percent)]
            public WaveformEOTFModeGraphType eotfModeGraphType
            {
                get { return _eotfModeGraphType; }
                set
                {
                    if (_eotfModeGraphType == value) { return; }
                    _eotfModeGraphType = value;
                    OnPropertyChanged();
                }
            }
            private WaveformColorRange _colorRange;
            [DefaultValue(WaveformColorRange.Auto)]
            public WaveformColorRange colorRange
            {
                get { return _colorRange; }
                set
                {
                    if (_colorRange == value) { return; }
                    _colorRange = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// This initializer and the DefaultValue agree, so the field starts false whether or
            /// not defaults are applied.
            /// </summary>
            private bool _eotfModeGraphCombined = false;
            [DefaultValue(false)]
            public bool eotfModeGraphCombined
            {
                get { return _eotfModeGraphCombined; }
                set
                {
                    if (_eotfModeGraphCombined == value) { return; }
                    _eotfModeGraphCombined = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// The field has no initializer, so it starts false. The DefaultValue of true takes
            /// effect only through whatever reads the attribute.
            /// </summary>
            private bool _showGraticules;
            [DefaultValue(true)]
            public bool showGraticules
            {
                get { return _showGraticules; }
                set
                {
                    if (_showGraticules == value) { return; }
                    _showGraticules = value;
                    OnPropertyChanged();
                }
            }
            private bool _showErrors = false;
            [DefaultValue(false)]
            public bool showErrors
            {
                get { return _showErrors; }
                set
                {
                    if (_showErrors == value) { return; }
                    _showErrors = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// The two error thresholds are doubles compared with ==, so the guard needs an exact
            /// match. NaN never equals itself, so assigning NaN raises a notification on every
            /// call. Neither threshold has a DefaultValue; each relies on its initializer of 0.
            /// </summary>
            private double _errorBlackThresholdPerecent = 0;
            [Range(-50, 50, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            public double errorBlackThresholdPerecent
            {
                get { return _errorBlackThresholdPerecent; }
                set
                {
                    if (_errorBlackThresholdPerecent == value) { return; }
                    _errorBlackThresholdPerecent = value;
                    OnPropertyChanged();
                }
            }
            private double _errorWhiteThresholdPerecent = 0;
            [Range(-50, 50, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            public double errorWhiteThresholdPerecent
            {
                get { return _errorWhiteThresholdPerecent; }
                set
                {
                    if (_errorWhiteThresholdPerecent == value) { return; }
                    _errorWhiteThresholdPerecent = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// No DefaultValue is declared, so the mode starts at the LineRangeMode member whose
            /// value is 0, if one exists.
            /// </summary>
            private LineRangeMode _lineRangeMode;
            public LineRangeMode lineRangeMode
            {
                get { return _lineRangeMode; }
                set
                {
                    if (_lineRangeMode == value) { return; }
                    _lineRangeMode = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// The start and end lines are checked separately for being non-negative. Nothing here
            /// requires start to be no greater than end, so both 0 and 0 or 500 and 100 are stored
            /// as given.
            /// </summary>
            private int _lineRangeStart = 0;
            [Range(0, Int32.MaxValue, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            public int lineRangeStart
            {
                get { return _lineRangeStart; }
                set
                {
                    if (_lineRangeStart == value) { return; }
                    _lineRangeStart = value;
                    OnPropertyChanged();
                }
            }
            private int _lineRangeEnd = 0;
            [Range(0, Int32.MaxValue, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            public int lineRangeEnd
            {
                get { return _lineRangeEnd; }
                set
                {
                    if (_lineRangeEnd == value) { return; }
                    _lineRangeEnd = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// Like showGraticules, the field starts false although its DefaultValue is true.
            /// </summary>
            private bool _lineRangeSyncFromVideoToolsCommonSettings;
            [DefaultValue(true)]
            public bool lineRangeSyncFromVideoToolsCommonSettings
            {
                get { return _lineRangeSyncFromVideoToolsCommonSettings; }
                set
                {
                    if (_lineRangeSyncFromVideoToolsCommonSettings == value) { return; }
                    _lineRangeSyncFromVideoToolsCommonSettings = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Vectorscope settings: size, colour matrix, colour range and graticule level, plus the
        /// error and line-range settings it shares with Waveforms.
        /// </summary>
        public class Vectorscope : ObjectWithApplyDefaultValue
        {
            private VectorscopeSize _size;
            [DefaultValue(VectorscopeSize.Auto)]
            public VectorscopeSize size
            {
                get { return _size; }
                set
                {
                    if (_size == value) { return; }
                    _size = value;
                    OnPropertyChanged();
                }
            }
            private VectorscopeColorMatrix _colorMatrix;
            [DefaultValue(VectorscopeColorMatrix.Auto)]
            public VectorscopeColorMatrix colorMatrix
            {
                get { return _colorMatrix; }
                set
                {
                    if (_colorMatrix == value) { return; }
                    _colorMatrix = value;
                    OnPropertyChanged();
                }
            }
            private VectorscopeColorRange _colorRange;
            [DefaultValue(VectorscopeColorRange.Auto)]
            public VectorscopeColorRange colorRange
            {
                get { return _colorRange; }
                set
                {
                    if (_colorRange == value) { return; }
                    _colorRange = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Each member's numeric value equals its percentage, so a cast such as
            /// (int)GraticulePercentType.Percent58 gives 58 and can be used as a number directly.
            /// </summary>
            public enum GraticulePercentType
            {
                /// <summary>
                /// DisplayOrder runs 0 to 4 from 100% down to 25%, which fixes a list order
                /// separate from the numeric values.
                /// </summary>
                [DisplayOrder(0)]
                [Description("100%")]
                Percent100 = 100,
                [Description("75%")]
                [DisplayOrder(1)]
                Percent75 = 75,
                [Description("58% (PQ Ref.White)")]
                [DisplayOrder(2)]
                Percent58 = 58,
                [Description("50%")]
                [DisplayOrder(3)]
                Percent50 = 50,
                [DisplayOrder(4)]
                [Description("25%")]
                Percent25 = 25
            }
            /// <summary>
            /// An enum field starts at 0, and no member here has the value 0 because the smallest
            /// is 25. Until graticulePercent is assigned or defaults are applied, it holds a value
            /// that no Description names.
            /// </summary>
            private GraticulePercentType _graticulePercent;
            [DefaultValue(GraticulePercentType.Percent75)]
            public GraticulePercentType graticulePercent
            {
                get { return _graticulePercent; }
                set
                {
                    if (_graticulePercent == value) { return; }
                    _graticulePercent = value;
                    OnPropertyChanged();
                }
            }
            private bool _showErrors = false;
            [DefaultValue(false)]
            public bool showErrors
            {
                get { return _showErrors; }
                set
                {
                    if (_showErrors == value) { return; }
                    _showErrors = value;
                    OnPropertyChanged();
                }
            }
            private double _errorThresholdPerecent = 0;
            /// <summary>
            /// The vectorscope allows -25 to 25, half the span that Waveforms allows for its two
            /// thresholds.
            /// </summary>
            [Range(-25, 25, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            public double errorThresholdPerecent
            {
                get { return _errorThresholdPerecent; }
                set
                {
                    if (_errorThresholdPerecent == value) { return; }
                    _errorThresholdPerecent = value;
                    OnPropertyChanged();
                }
            }
            private LineRangeMode _lineRangeMode;
            public LineRangeMode lineRangeMode
            {
                get { return _lineRangeMode; }
                set
                {
                    if (_lineRangeMode == value) { return; }
                    _lineRangeMode = value;
                    OnPropertyChanged();
                }
            }
            private int _lineRangeStart = 0;
            [Range(0, Int32.MaxValue, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            public int lineRangeStart
            {
                get { return _lineRangeStart; }
                set
                {
                    if (_lineRangeStart == value) { return; }
                    _lineRangeStart = value;
                    OnPropertyChanged();
                }
            }
            private int _lineRangeEnd = 0;
            [Range(0, Int32.MaxValue, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            public int lineRangeEnd
            {
                get { return _lineRangeEnd; }
                set
                {
                    if (_lineRangeEnd == value) { return; }
                    _lineRangeEnd = value;
                    OnPropertyChanged();
                }
            }
            private bool _lineRangeSyncFromVideoToolsCommonSettings;
            [DefaultValue(true)]
            public bool lineRangeSyncFromVideoToolsCommonSettings
            {
                get { return _lineRangeSyncFromVideoToolsCommonSettings; }
                set
                {
                    if (_lineRangeSyncFromVideoToolsCommonSettings == value) { return; }
                    _lineRangeSyncFromVideoToolsCommonSettings = value;
                    OnPropertyChanged();
                }
            }
        }
        /// <summary>
        /// Spectrascope settings: size, RGB matrix, colour range, two nullable flag words, and the
        /// same error and line-range settings as the other scopes.
        /// </summary>
        public class Spectrascope : ObjectWithApplyDefaultValue
        {
            private SpectrascopeSize _size;
            [DefaultValue(SpectrascopeSize.Auto)]
            public SpectrascopeSize size
            {
                get { return _size; }
                set
                {
                    if (_size == value) { return; }
                    _size = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// The flag words are nullable, and == on uint? is lifted. Null compared with null
            /// counts as equal, so no notification is raised. Null and 0 count as different, so
            /// assigning 0 after null raises a notification.
            /// </summary>
            private uint? _graticuleFlags;
            public uint? graticuleFlags
            {
                get { return _graticuleFlags; }
                set
                {
                    if (_graticuleFlags == value) { return; }
                    _graticuleFlags = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// Unlike the other enums in the scopes, this one defaults to a specific matrix, BT709,
            /// rather than Auto.
            /// </summary>
            private SpectrascopeRGBMatrix _RgbMatrixIndex;
            [DefaultValue(SpectrascopeRGBMatrix.BT709)]
            public SpectrascopeRGBMatrix RgbMatrixIndex
            {
                get { return _RgbMatrixIndex; }
                set
                {
                    if (_RgbMatrixIndex == value) { return; }
                    _RgbMatrixIndex = value;
                    OnPropertyChanged();
                }
            }
            /// <summary>
            /// modeFlags follows the same null rules as graticuleFlags. No DefaultValue is
            /// declared, so it starts as null.
            /// </summary>
            private uint? _modeFlags;
            public uint? modeFlags
            {
                get { return _modeFlags; }
                set
                {
                    if (_modeFlags == value) { return; }
                    _modeFlags = value;
                    OnPropertyChanged();
                }
            }
            private SpectrascopeColorRange _colorRange;
            [DefaultValue(SpectrascopeColorRange.Auto)]
            public SpectrascopeColorRange colorRange
            {
                get { return _colorRange; }
                set
                {
                    if (_colorRange == value) { return; }
                    _colorRange = value;
                    OnPropertyChanged();
                }
            }
            private bool _showErrors = false;
            [DefaultValue(false)]
            public bool showErrors
            {
                get { return _showErrors; }
                set
                {
                    if (_showErrors == value) { return; }
                    _showErrors = value;
                    OnPropertyChanged();
                }
            }
            private double _errorThresholdPerecent = 0;
            [Range(-25, 25, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            public double errorThresholdPerecent
            {
                get { return _errorThresholdPerecent; }
                set
                {
                    if (_errorThresholdPerecent == value) { return; }
                    _errorThresholdPerecent = value;
                    OnPropertyChanged();
                }
            }
            private LineRangeMode _lineRangeMode;
            public LineRangeMode lineRangeMode
            {
                get { return _lineRangeMode; }
                set
                {
                    if (_lineRangeMode == value) { return; }
                    _lineRangeMode = value;
                    OnPropertyChanged();
                }
            }
            private int _lineRangeStart = 0;
            [Range(0, Int32.MaxValue, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            public int lineRangeStart
            {
                get { return _lineRangeStart; }
                set
                {
                    if (_lineRangeStart == value) { return; }
                    _lineRangeStart = value;
                    OnPropertyChanged();
                }
            }
            private int _lineRangeEnd = 0;
            [Range(0, Int32.MaxValue, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            public int lineRangeEnd
            {
                get { return _lineRangeEnd; }
                set
                {
                    if (_lineRangeEnd == value) { return; }
                    _lineRangeEnd = value;
                    OnPropertyChanged();
                }
            }
            private bool _lineRangeSyncFromVideoToolsCommonSettings;
            [DefaultValue(true)]
            public bool lineRangeSyncFromVideoToolsCommonSettings
            {
                get { return _lineRangeSyncFromVideoToolsCommonSettings; }
                set
                {
                    if (_lineRangeSyncFromVideoToolsCommonSettings == value) { return; }
                    _lineRangeSyncFromVideoToolsCommonSettings = value;
                    OnPropertyChanged();
                }
            }
        }
        public partial class AudioPhaseMeter : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Size and AudioSource are bare type names, reached through the using static imports
            /// at the top of the file.
            /// </summary>
            private Size _size;
            [DefaultValue(Size.Auto)]
            public Size size
            {
                get { return this._size; }
                set
                {
                    if (this._size == value) { return; }
                    this._size = value;
                    OnPropertyChanged();
                }
            }

            private AudioSource _audioSource;
            [DefaultValue(AudioSource.Default)]
            public AudioSource audioSource
            {
                get { return this._audioSource; }
                set
                {
                    if (this._audioSource == value) { return; }
                    this._audioSource = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// The initializer and the DefaultValue both give false, so the starting value does not
            /// depend on defaults being applied.
            /// </summary>
            private bool _showInLogScale = false;
            [DefaultValue(false)]
            public bool showInLogScale
            {
                get { return this._showInLogScale; }
                set
                {
                    if (this._showInLogScale == value) { return; }
                    this._showInLogScale = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Nothing in this part assigns _profiles, so it stays null until the other part or a
            /// caller sets it.
            /// </summary>
            private ObservableCollection<AppSettings.AudioPhaseMeter.PhaseProfile> _profiles;
            public ObservableCollection<AppSettings.AudioPhaseMeter.PhaseProfile> profiles
            {
                get { return _profiles; }
                set
                {
                    // Assigning a different collection raises a change for profiles. Adding or
                    // removing items raises CollectionChanged on the collection itself and nothing
                    // on this object.
                    if (object.Equals(_profiles, value)) { return; }
                    _profiles = value;
                    OnPropertyChanged();
                }
            }
        }
    }
}
