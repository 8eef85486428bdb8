/*
 * Declares the nested setting groups of AppSettings for playback, MXF timecode, overlays,
 * playlist, HDR and DCP. Each group is a small observable object whose property setters store a
 * value and raise OnPropertyChanged only when the new value differs from the stored one. Defaults
 * are recorded as DefaultValue attributes and allowed ranges as Range attributes, but nothing in
 * these setters applies or enforces them. Groups that hold other setting objects (Overlays, HDR,
 * DCP) create those children in their constructors. Overlays also re-raises its children's change
 * notifications as its own once PrepareDefault has run.
 */
#region Using Directives

using IXVELIO.Object;
using System;
using System.ComponentModel;
using System.Configuration;
using System.ComponentModel.DataAnnotations;
using System.Windows;
using System.Windows.Media;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Playback;
using System.Windows.Controls;
using System.Diagnostics.CodeAnalysis;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.WebSocket.Options;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Playlist;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.DCP;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.HDR;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Playback.Deinterlace;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.MXFSettings;

#endregion Using Directives

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    public partial class AppSettings : ApplicationSettingsBase
    {
        #region - Subclasses -

        #region - Playback Region -
        /// <summary>
        /// Names read by the player's package loading (AXPlayerController.Load): the track a package
        /// is worked on, its main content or its preview.
        /// </summary>
        public class PlaybackSettings
        {
            public enum WorkingTrackType { Main, Preview }
        }
        public class LayoutSettings
        {
        }
        public partial class Playback : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Backs the working-track choice; Main is declared as the default, and Main is also
            /// the first enum member, so the field's zero value already matches it.
            /// </summary>
            private PlaybackSettings.WorkingTrackType _currentWorkingTrackType;
            [DefaultValue(PlaybackSettings.WorkingTrackType.Main)]
            public PlaybackSettings.WorkingTrackType currentWorkingTrackType { get => _currentWorkingTrackType; set { if (_currentWorkingTrackType == value) { return; } _currentWorkingTrackType = value; OnPropertyChanged(); } }
            /// <summary>
            /// Carries no DefaultValue attribute, so the flag starts as false.
            /// </summary>
            private bool _setAsDefaultIMSC1Rendering;
            public bool setAsDefaultIMSC1Rendering { get => _setAsDefaultIMSC1Rendering; set { if (_setAsDefaultIMSC1Rendering == value) { return; } _setAsDefaultIMSC1Rendering = value; OnPropertyChanged(); } }
            #region - Subclasses -
            public partial class CustomScalingOption : ObjectWithApplyDefaultValue
            {
                /// <summary>
                /// Both dimensions share the 10–8192 range; the declared default size is 1280 by
                /// 720.
                /// </summary>
                private int _width, _height;
                /// <summary>
                /// Range is validation metadata only: the setter accepts any int, so the limits
                /// apply only where something validates the object.
                /// </summary>
                [Range(10, 8192)]
                [DefaultValue(1280)]
                public int width { get => _width; set { if (_width == value) { return; } _width = value; OnPropertyChanged(); } }
                [Range(10, 8192)]
                [DefaultValue(720)]
                public int height { get => _height; set { if (_height == value) { return; } _height = value; OnPropertyChanged(); } }
            }
            public class AlphaChannel : ObjectWithApplyDefaultValue
            {
                /// <summary>
                /// Declared to default to true, unlike the bool field's own zero value of false.
                /// </summary>
                private bool _enabled;
                [DefaultValue(true)]
                public bool enabled { get => _enabled; set { if (_enabled == value) { return; } _enabled = value; OnPropertyChanged(); } }
            }
            /// <summary>
            /// Holds a timecode as separate hour, minute, second and frame fields, each limited by
            /// its own Range attribute.
            /// </summary>
            public class ControlTimeCode : ObjectWithApplyDefaultValue
            {
                private int _hour;
                /// <summary>
                /// In the shared error message, {0} is the member name and {1} and {2} are the
                /// range bounds, as DataAnnotations formats them.
                /// </summary>
                [Range(0, 23, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                [DefaultValue(0)]
                public int hour { get => _hour; set { if (_hour == value) { return; } _hour = value; OnPropertyChanged(); } }
                private int _min;
                [Range(0, 59, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                [DefaultValue(0)]
                public int min { get => _min; set { if (_min == value) { return; } _min = value; OnPropertyChanged(); } }
                private int _sec;
                [Range(0, 59, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                [DefaultValue(0)]
                public int sec { get => _sec; set { if (_sec == value) { return; } _sec = value; OnPropertyChanged(); } }
                private int _frame;
                /// <summary>
                /// Frames are limited to 0–29, so the largest allowed timecode is 23:59:59:29.
                /// </summary>
                [Range(0, 29, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                [DefaultValue(0)]
                public int frame { get => _frame; set { if (_frame == value) { return; } _frame = value; OnPropertyChanged(); } }
                private bool _useCTCStartAsTCR;
                /// <summary>
                /// Off by default; the flag is stored here without any logic attached to it.
                /// </summary>
                [DefaultValue(false)]
                public bool useCTCStartAsTCR { get => _useCTCStartAsTCR; set { if (_useCTCStartAsTCR == value) { return; } _useCTCStartAsTCR = value; OnPropertyChanged(); } }
            }
            public class FrameSequence : ObjectWithApplyDefaultValue
            {
                /// <summary>
                /// Attaches a numeric rate and a drop-frame flag to each DefaultFrameRate member,
                /// so code can read a rate's exact frequency through reflection instead of parsing
                /// its Description text.
                /// </summary>
                public class FrameRateDataAttribute : Attribute
                {
                    public double Frequency { get; set; }
                    public bool IsDropFrame { get; set; }
                    /// <summary>
                    /// The drop-frame flag is optional and defaults to false; every member below
                    /// passes it explicitly.
                    /// </summary>
                    public FrameRateDataAttribute(double inFrequency, bool inIsDropFrame = false)
                    {
                        Frequency = inFrequency;
                        IsDropFrame = inIsDropFrame;
                    }
                }

                /// <summary>
                /// Each member carries two attributes: a Description for display and FrameRateData
                /// for the numeric rate. The order of the two attributes differs between members
                /// but has no effect.
                /// </summary>
                public enum DefaultFrameRate
                {
                    /// <summary>
                    /// 23.976023976023978 is 24000/1001, the exact NTSC-related rate behind the
                    /// "23.98" label.
                    /// </summary>
                    [FrameRateData(23.976023976023978, false)]
                    [Description("23.98")]
                    F23_98,

                    [Description("24")]
                    [FrameRateData(24, false)]
                    F24,

                    [Description("25")]
                    [FrameRateData(25, false)]
                    F25,

                    /// <summary>
                    /// F29_97_DF and F29_97 share the frequency 30000/1001 and differ only in
                    /// IsDropFrame, so the drop-frame choice must be read from the attribute, not
                    /// from the frequency.
                    /// </summary>
                    [FrameRateData(29.97002997002997, true)]
                    [Description("29.97 (DF)")]
                    F29_97_DF,

                    [FrameRateData(29.97002997002997, false)]
                    [Description("29.97")]
                    F29_97,

                    [FrameRateData(30, false)]
                    [Description("30")]
                    F30,

                    [Description("48")]
                    [FrameRateData(48, false)]
                    F48,

                    [Description("50")]
                    [FrameRateData(50, false)]
                    F50,

                    /// <summary>
                    /// The same pairing repeats at 60000/1001: the two 59.94 members differ only in
                    /// the drop-frame flag.
                    /// </summary>
                    [Description("59.94 (DF)")]
                    [FrameRateData(59.94005994005994, true)]
                    F59_94_DF,

                    [Description("59.94")]
                    [FrameRateData(59.94005994005994, false)]
                    F59_94,

                    [Description("60")]
                    [FrameRateData(60, false)]
                    F60
                }

                private FrameRateMode _frameRateMode;
                /// <summary>
                /// Declared to default to PromptWhenMissing; the enum type is brought in by one of
                /// the static using directives.
                /// </summary>
                [DefaultValue(FrameRateMode.PromptWhenMissing)]
                public FrameRateMode frameRateMode { get => _frameRateMode; set { if (_frameRateMode == value) { return; } _frameRateMode = value; OnPropertyChanged(); } }
                private DefaultFrameRate _defaultFrameRate;
                /// <summary>
                /// F23_98 is the first member, so the declared default equals the field's zero
                /// value.
                /// </summary>
                [DefaultValue(DefaultFrameRate.F23_98)]
                public DefaultFrameRate defaultFrameRate { get => _defaultFrameRate; set { if (_defaultFrameRate == value) { return; } _defaultFrameRate = value; OnPropertyChanged(); } }
            }
            /// <summary>
            /// Deinterlacing is declared on by default with AUTO mode.
            /// </summary>
            public class Deinterlace : ObjectWithApplyDefaultValue
            {
                private bool _enabled;
                [DefaultValue(true)]
                public bool enabled { get => _enabled; set { if (_enabled == value) { return; } _enabled = value; OnPropertyChanged(); } }
                private DeinterlaceMode _mode;
                [DefaultValue(DeinterlaceMode.AUTO)]
                public DeinterlaceMode mode { get => _mode; set { if (_mode == value) { return; } _mode = value; OnPropertyChanged(); } }
            }
            #endregion - Subclasses -
        }
        #endregion
        #region - MXFSettings Region -
        [OptionInIrisAnywhereParentClass]
        public class MXFSettings : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Has no DefaultValue attribute; the field's zero value is SourcePackage, the first
            /// enum member.
            /// </summary>
            private MXFTimecodeTrack _defaultMXFTimecodeTrack;
            [OptionInIrisAnywhere]
            public MXFTimecodeTrack defaultMXFTimecodeTrack
            {
                get => _defaultMXFTimecodeTrack;
                set
                {
                    if (_defaultMXFTimecodeTrack == value) { return; }
                    _defaultMXFTimecodeTrack = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// Selects which package's timecode track is read by default.
            /// </summary>
            public enum MXFTimecodeTrack
            {
                SourcePackage,
                MaterialPackage
            }
        }
        #endregion
        #region - Overlays Region -
        [OptionInIrisAnywhereParentClass]
        public class Overlays : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Creating both overlay children here means a freshly constructed Overlays never
            /// exposes null children.
            /// </summary>
            public Overlays()
            {
                imageOverlay = new CustomImageOverlay();
                textOverlay = new CustomTextOverlay();
            }

            private CustomImageOverlay _imageOverlay;
            [OptionInIrisAnywhere]
            public CustomImageOverlay imageOverlay
            {
                get => _imageOverlay;
                set
                {
                    // The static Equals handles a null on either side. Without an override on the
                    // overlay type it compares references, so assigning the same instance again
                    // raises no event.
                    if (Equals(_imageOverlay, value)) { return; }
                    _imageOverlay = value;
                    OnPropertyChanged();
                }
            }

            private CustomTextOverlay _textOverlay;
            [OptionInIrisAnywhere]
            public CustomTextOverlay textOverlay
            {
                get => _textOverlay;
                set
                {
                    if (Equals(_textOverlay, value)) { return; }
                    _textOverlay = value;
                    OnPropertyChanged();
                }
            }

            /// <summary>
            /// PrepareDefault method is necessary to prevent future user
            /// settings from being nullified when the package updates and more properties are added
            /// </summary>
            public void PrepareDefault()
            {
                // Replaces any null child, for example one left null after loading stored
                // settings, before events are wired to it.
                if (imageOverlay == null) { imageOverlay = new CustomImageOverlay(); }
                if (textOverlay == null) { textOverlay = new CustomTextOverlay(); }

                // The flag makes wiring happen once per Overlays instance. Handlers go to the
                // child objects present at the first call that passes this check.
                if (propertyChangedEventAttached) { return; }
                // Removing before adding keeps a handler from being attached twice to the same
                // child.
                imageOverlay.PropertyChanged -= ImageOverlay_PropertyChanged;
                imageOverlay.PropertyChanged += ImageOverlay_PropertyChanged;
                textOverlay.PropertyChanged -= TextOverlay_PropertyChanged;
                textOverlay.PropertyChanged += TextOverlay_PropertyChanged;
                propertyChangedEventAttached = true;
            }

            #region - Notify Events -
            /// <summary>
            /// Getter-only and never assigned, so it always reads false; it exists only as a
            /// property name under which child changes are announced.
            /// </summary>
            public bool imageOverlaysChanged { get; }
            private void ImageOverlay_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                // Turns any change inside the image overlay into a change notification on Overlays
                // itself, so listeners watching only Overlays still hear about nested edits.
                OnPropertyChanged(nameof(imageOverlaysChanged));
            }
            public bool textOverlaysChanged { get; }
            private void TextOverlay_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                OnPropertyChanged(nameof(textOverlaysChanged));
            }
            private bool _propertyChangedEventAttached;
            /// <summary>
            /// A private flag that still raises OnPropertyChanged when it flips, so setting it in
            /// PrepareDefault produces one notification named after it.
            /// </summary>
            private bool propertyChangedEventAttached
            {
                get => _propertyChangedEventAttached;
                set
                {
                    if (_propertyChangedEventAttached == value) { return; }
                    _propertyChangedEventAttached = value;
                    OnPropertyChanged();
                }
            }
            #endregion - Notify Events -
        }
        #endregion
        #region - Playlist Region -
        public class Playlist : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Default, AppendFile and PromptToAppendFile name the choices for how opening a file
            /// relates to the playlist; Default is both the first member and the declared default.
            /// </summary>
            public enum PlaylistActionWhenOpenFile { Default, AppendFile, PromptToAppendFile }

            private PlaylistActionWhenOpenFile _playlistActionWhenOpenFile;
            [DefaultValue(PlaylistActionWhenOpenFile.Default)]
            public PlaylistActionWhenOpenFile playlistActionWhenOpenFile { get => _playlistActionWhenOpenFile; set { if (_playlistActionWhenOpenFile == value) { return; } _playlistActionWhenOpenFile = value; OnPropertyChanged(); } }
        }
        #endregion
        #region - HDR Region -
        [OptionInIrisAnywhereParentClass]
        public class HDR : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Builds the overlay and both custom PQ setting objects up front, so these properties
            /// are non-null until someone assigns null.
            /// </summary>
            public HDR()
            {
                hdrOverlay = new HDROverlay();

                customPQSetting = new HDR_PQ_Setting();
                customPQSettingColorPrimaries = new HDR_PQ_Setting_ColorPrimaries();
            }

            public class HDROverlay : ObjectWithApplyDefaultValue
            {
                private bool _filterLineRangeGraph;
                [DefaultValue(true)]
                public bool filterLineRangeGraph { get => _filterLineRangeGraph; set { if (_filterLineRangeGraph == value) { return; } _filterLineRangeGraph = value; OnPropertyChanged(); } }
                private Color _color;
                /// <summary>
                /// Color is a value type, so == compares its channels, and re-assigning an equal
                /// color raises nothing.
                /// </summary>
                public Color color { get => _color; set { if (_color == value) { return; } _color = value; OnPropertyChanged(); } }
                private Color _warningColor;
                public Color warningColor { get => _warningColor; set { if (_warningColor == value) { return; } _warningColor = value; OnPropertyChanged(); } }
                public HDROverlay()
                {
                    // In ARGB order, 0x90 gives alpha 144 of 255, about 56 percent opaque. The
                    // normal color has red 0x64, green 0xFF and blue 0x40; the warning color uses
                    // the same alpha with pure red.
                    color = Color.FromArgb(0x90, 0x64, 0xFF, 0x40);
                    warningColor = Color.FromArgb(0x90, 0xFF, 0x00, 0x00);
                }
            }

            private HDRMode _applyMode;
            [OptionInIrisAnywhere]
            [DefaultValue(HDRMode.OFF)]
            public HDRMode applyMode { get => _applyMode; set { if (_applyMode == value) { return; } _applyMode = value; OnPropertyChanged(); } }

            private decimal _displayGamma;
            /// <summary>
            /// decimal cannot be an attribute constant, so the default is given as a type plus the
            /// string "2.2", which a type converter turns into a decimal when read.
            /// </summary>
            [DefaultValue(typeof(decimal), "2.2")]
            [Range(1, 4, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            [OptionInIrisAnywhere]
            public decimal displayGamma { get => _displayGamma; set { if (_displayGamma == value) { return; } _displayGamma = value; OnPropertyChanged(); } }

            private bool _enableVividMode;
            [OptionInIrisAnywhere]
            [DefaultValue(false)]
            public bool enableVividMode { get => _enableVividMode; set { if (_enableVividMode == value) { return; } _enableVividMode = value; OnPropertyChanged(); } }

            private bool _testSplitScreen;
            [DefaultValue(true)]
            public bool testSplitScreen { get => _testSplitScreen; set { if (_testSplitScreen == value) { return; } _testSplitScreen = value; OnPropertyChanged(); } }

            private int _captionsBrightnessLevel_PQ;
            /// <summary>
            /// The PQ caption level may range from 0 to 10000, a hundred times the 0–100 range of
            /// the HLG level below; both are declared to default to 0.
            /// </summary>
            [Range(0, 10000, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            [OptionInIrisAnywhere]
            [DefaultValue(0)]
            public int captionsBrightnessLevel_PQ { get => _captionsBrightnessLevel_PQ; set { if (_captionsBrightnessLevel_PQ == value) { return; } _captionsBrightnessLevel_PQ = value; OnPropertyChanged(); } }

            private int _captionsBrightnessLevel_HLG;
            [Range(0, 100, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            [OptionInIrisAnywhere]
            [DefaultValue(0)]
            public int captionsBrightnessLevel_HLG { get => _captionsBrightnessLevel_HLG; set { if (_captionsBrightnessLevel_HLG == value) { return; } _captionsBrightnessLevel_HLG = value; OnPropertyChanged(); } }

            private HDR_PQ_Setting_ColorPrimaryType _defaultPQSettingColorPrimaryType;
            /// <summary>
            /// Default primaries are declared as BT2020_D65; customPQSettingColorPrimaries holds
            /// the separate custom values.
            /// </summary>
            [DefaultValue(HDR_PQ_Setting_ColorPrimaryType.BT2020_D65)]
            [OptionInIrisAnywhere]
            public HDR_PQ_Setting_ColorPrimaryType defaultPQSettingColorPrimaryType { get => _defaultPQSettingColorPrimaryType; set { if (_defaultPQSettingColorPrimaryType == value) { return; } _defaultPQSettingColorPrimaryType = value; OnPropertyChanged(); } }

            private HDR_PQ_Setting_ColorPrimaries _customPQSettingColorPrimaries;
            [OptionInIrisAnywhere]
            public HDR_PQ_Setting_ColorPrimaries customPQSettingColorPrimaries
            {
                get => _customPQSettingColorPrimaries;
                set
                {
                    // Like the other object-valued properties, this compares with static Equals,
                    // so assigning a different but equal-valued instance raises an event only if
                    // the type overrides Equals.
                    if (Equals(_customPQSettingColorPrimaries, value)) { return; }
                    _customPQSettingColorPrimaries = value;
                    OnPropertyChanged();
                }
            }

            private HDR_PQ_Setting _customPQSetting;
            [OptionInIrisAnywhere]
            public HDR_PQ_Setting customPQSetting
            {
                get => _customPQSetting;
                set
                {
                    if (Equals(_customPQSetting, value)) { return; }
                    _customPQSetting = value;
                    OnPropertyChanged();
                }
            }

            private HDROverlay _hdrOverlay;
            [OptionInIrisAnywhere]
            public HDROverlay hdrOverlay
            {
                get => _hdrOverlay;
                set
                {
                    if (Equals(_hdrOverlay, value)) { return; }
                    _hdrOverlay = value;
                    OnPropertyChanged();
                }
            }
        }
        #endregion
        #region - DCP Region -
        public partial class DCP : ObjectWithApplyDefaultValue
        {
            /// <summary>
            /// Creates both nested colour-correction objects, so RGB_blackOffset and RGB_gain start
            /// out non-null.
            /// </summary>
            public DCP()
            {
                RGB_blackOffset = new RGBblackOffset();
                RGB_gain = new RGBgain();
            }

            private bool _useXYZcolorSpace;
            [DefaultValue(true)]
            public bool useXYZcolorSpace { get => _useXYZcolorSpace; set { if (_useXYZcolorSpace == value) { return; } _useXYZcolorSpace = value; OnPropertyChanged(); } }

            private bool _useXYZcolorSpaceForFrameSequence;
            [DefaultValue(false)]
            public bool useXYZcolorSpaceForFrameSequence { get => _useXYZcolorSpaceForFrameSequence; set { if (_useXYZcolorSpaceForFrameSequence == value) { return; } _useXYZcolorSpaceForFrameSequence = value; OnPropertyChanged(); } }

            private decimal _XYZGamma;
            /// <summary>
            /// Both gammas share the 1–4 range: XYZ is declared to default to 2.6 and RGB to 2.2,
            /// each given as a string because of the decimal attribute limit.
            /// </summary>
            [Range(1, 4, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            [DefaultValue(typeof(decimal), "2.6")]
            public decimal XYZGamma { get => _XYZGamma; set { if (_XYZGamma == value) { return; } _XYZGamma = value; OnPropertyChanged(); } }

            private decimal _RGBGamma;
            [Range(1, 4, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
            [DefaultValue(typeof(decimal), "2.2")]
            public decimal RGBGamma { get => _RGBGamma; set { if (_RGBGamma == value) { return; } _RGBGamma = value; OnPropertyChanged(); } }

            public partial class RGBblackOffset : ObjectWithApplyDefaultValue
            {
                private int _red;
                private int _green;
                private int _blue;
                /// <summary>
                /// The offset may be negative, from -4096 to 4096, with 0 meaning no shift.
                /// </summary>
                [Range(-4096, 4096, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                [DefaultValue(0)]
                public int red { get => _red; set { if (_red == value) { return; } _red = value; OnPropertyChanged(); } }
            }
            private RGBblackOffset _RGB_blackOffset;
            /// <summary>
            /// Uses static Equals, so assigning null is allowed and raises a change like any other
            /// new value.
            /// </summary>
            public RGBblackOffset RGB_blackOffset { get => _RGB_blackOffset; set { if (Equals(_RGB_blackOffset, value)) { return; } _RGB_blackOffset = value; OnPropertyChanged(); } }

            private RGBgain _RGB_gain;
            public RGBgain RGB_gain { get => _RGB_gain; set { if (Equals(_RGB_gain, value)) { return; } _RGB_gain = value; OnPropertyChanged(); } }

            private StereoscopicDisplayMode _stereoscopicDisplayMode;
            /// <summary>
            /// LeftRight is the declared stereoscopic default.
            /// </summary>
            [DefaultValue(StereoscopicDisplayMode.LeftRight)]
            public StereoscopicDisplayMode stereoscopicDisplayMode { get => _stereoscopicDisplayMode; set { if (_stereoscopicDisplayMode == value) { return; } _stereoscopicDisplayMode = value; OnPropertyChanged(); } }
        }
        #endregion
        #endregion
    }
}
