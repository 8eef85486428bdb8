/*
 * Declares the enumerations nested in AXPlayerWrapper that name player settings, modes, status
 * codes and overlay bits as integer values. Most members carry explicit numbers, and several sets
 * use single-bit values that combine with OR, so a member's number matters more than its position
 * in the list. Description, LocalizedDescription, DisplayOrder and LoudnessChannelSymbol
 * attributes attach fixed display text, a resource key, an ordering separate from the value, or a
 * channel symbol to members. This part of the class holds only type declarations, with no state or
 * methods.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Linq;
using System.Windows.Forms;
using IXVELIO.Attributes;
namespace CommonControls.Code.MainPlayer.Data{
    public partial class AXPlayerWrapper : IXVELIO.Object.ObjectWithApplyDefaultValue, INotifyPropertyChanged{
        /// <summary>
        /// Each value is written out from 0 to 3, so reordering the members leaves their numbers
        /// unchanged.
        /// </summary>
        public enum DeinterlaceMode{
            [Description("Off")]
            OFF = 0,
            [Description("Auto")]
            AUTO = 1,
            [Description("Bob")]
            BOB = 2,
            [Description("Blend")]
            BLEND = 3
        };
        /// <summary>
        /// No member has an explicit value, so AUTO is 0 and FILE_HEADER is 6; inserting or moving
        /// a member renumbers every member after it.
        /// </summary>
        public enum DisplaySize
        {
            AUTO,
            ACTUAL,
            R4_3,
            R16_9,
            R14_9,
            R21_9,
            FILE_HEADER
        }
        /// <summary>
        /// The values neither run in sequence nor follow the names: P25 = 1792 is larger than P100
        /// = 256, and FIT = 2048 falls between P75 and P25, so sorting or comparing members by
        /// value does not follow their names.
        /// </summary>
        public enum DisplaySizeZoom
        {
            NONE = 0,
            P25 = 1792,
            P50 = 1536,
            P75 = 2304,
            P100 = 256,
            P150 = 512,
            P200 = 768,
            P300 = 1024,
            P400 = 1280,
            FIT = 2048
        }
        /// <summary>
        /// Only CONFIG_2_0 has a number; the rest count up from it, so CONFIG_7_1 is 2 and
        /// CONFIG_9_1_6 is 7.
        /// </summary>
        public enum DolbyAtmosChannelConfiguration
        {
            [Description("Stereo 2.0")]
            CONFIG_2_0 = 0,
            [Description("5.1")]
            CONFIG_5_1,
            [Description("7.1")]
            CONFIG_7_1,
            [Description("5.1.2")]
            CONFIG_5_1_2,
            [Description("5.1.4")]
            CONFIG_5_1_4,
            [Description("7.1.2")]
            CONFIG_7_1_2,
            [Description("7.1.4")]
            CONFIG_7_1_4,
            [Description("9.1.6")]
            CONFIG_9_1_6,
        };
        /// <summary>
        /// Value and display order differ. NONE is 2 but listed first, LINE is 0, and RF takes 1 by
        /// following LINE. So default(DolbyAtmosDynamicRangeCompression), and any field of this
        /// type left unset, is LINE, not NONE.
        /// </summary>
        public enum DolbyAtmosDynamicRangeCompression
        {
            [Description("None")]
            [DisplayOrder(0)]
            NONE = 2,
            [Description("Line (Light compression)")]
            [DisplayOrder(1)]
            LINE = 0,
            [Description("RF (Heavy compression)")]
            [DisplayOrder(2)]
            RF,
        };
        /// <summary>
        /// Counting starts at 1: CONFIG_2_0_DIRECT is 2, CONFIG_5_1 is 3, and so on to CONFIG_7_1_4
        /// at 8, then CONFIG_9_1_6 jumps to 10. No member holds 0 or 9, so the default value has no
        /// name. The order also differs from DolbyAtmosChannelConfiguration, where CONFIG_7_1 is 2
        /// and here it is 6, so casting between the two does not keep the name.
        /// </summary>
        public enum DolbyAtmosMasterChannelConfiguration
        {
            [Description("Stereo 2.0 (Downmix from 5.1)")]
            CONFIG_2_0 = 1,
            [Description("Stereo 2.0 (Direct)")]
            CONFIG_2_0_DIRECT,
            [Description("5.1")]
            CONFIG_5_1,
            [Description("5.1.2")]
            CONFIG_5_1_2,
            [Description("5.1.4")]
            CONFIG_5_1_4,
            [Description("7.1")]
            CONFIG_7_1,
            [Description("7.1.2")]
            CONFIG_7_1_2,
            [Description("7.1.4")]
            CONFIG_7_1_4,
            [Description("9.1.6")]
            CONFIG_9_1_6 = 10,
        };
        /// <summary>
        /// BS1770_2 = 1 stands for all three loudness revisions named in its description.
        /// </summary>
        public enum DolbyDialogueIntelligenceLoudnessMode
        {
            [Description("BS1770-1 + Dialogue Intelligence")]
            BS1770_1 = 0,
            [Description("BS1770-2 / BS1770-3 / BS1770-4 + Dialogue Intelligence")]
            BS1770_2 = 1, 
            [Description("Leq(A) + Dialogue Intelligence")]
            LEQA = 2,
        }
        /// <summary>
        /// Values 0 to 5 follow declaration order; the three Portable members differ only in the
        /// level their descriptions give.
        /// </summary>
        public enum DolbyDigitalPlusDynamicRangeCompression
        {
            [Description("None")]
            NoNormalization = 0,
            [Description("Line (-31 LUFS/LKFS)")]
            Line = 1,
            [Description("RF (-20 LUFS/LKFS)")]
            RF = 2,
            [Description("Portable (-8 LUFS/LKFS)")]
            Portable_minus_8 = 3,
            [Description("Portable (-11 LUFS/LKFS)")]
            Portable_minus_11 = 4,
            [Description("Portable (-14 LUFS/LKFS)")]
            Portable_minus_14 = 5,
        };
 
        /// <summary>
        /// The underlying type is byte, so every value must fit in 0 to 255. Each member's number
        /// matches its name, so (DolbyE_ProgramFlag)3 is Program3.
        /// </summary>
        public enum DolbyE_ProgramFlag : byte
        {
            [Description("Program 0")]
            Program0 = 0,
            [Description("Program 1")]
            Program1 = 1,
            [Description("Program 2")]
            Program2 = 2,
            [Description("Program 3")]
            Program3 = 3,
            [Description("Program 4")]
            Program4 = 4,
            [Description("Program 5")]
            Program5 = 5,
            [Description("Program 6")]
            Program6 = 6,
            [Description("Program 7")]
            Program7 = 7,
        }
        public enum DolbyVisionStreamDisplayManagementVersion
        {
            [Description("3.1")]
            V3_1 = 0,
            [Description("4.0")]
            V4_0 = 1,
        };
        /// <summary>
        /// Values run from 12 to 20 with no gaps; 0, the default, is not a member.
        /// </summary>
        public enum DolbyVisionStreamOutputMode
        {
            [Description("HDMI pass through to TV")]
            HDMI_passthrough_to_TV = 12,
            [Description("SDR, 100nits, BT.709, 8bits")]
            DM_SDR100_BT709_8 = 13,
            [Description("SDR, 100nits, BT.709, 10bits")]
            DM_SDR100_BT709_10 = 14,
            [Description("HDR, 600nits, BT.2100, 10bits")]
            DM_HDR600_BT2100_10 = 15,
            [Description("HDR, 600nits, BT.2100, 12bits")]
            DM_HDR600_BT2100_12 = 16,
            [Description("HDR, 1000nits, BT.2100, 10bits")]
            DM_HDR1000_BT2100_10 = 17,
            [Description("HDR, 1000nits, BT.2100, 12bits")]
            DM_HDR1000_BT2100_12 = 18,
            [Description("HLG, BT.2100, 10bits")]
            DM_HLG_BT2100_10 = 19,
            [Description("HLG, BT.2100, 12bits")]
            DM_HLG_BT2100_12 = 20,
        };
        /// <summary>
        /// No explicit values, so AlwaysPrompt is 0 and the default, and UseDefault is 3.
        /// </summary>
        public enum FrameRateMode
        {
            AlwaysPrompt,
            PromptWhenMissing,
            UseDefaultWhenMissing,
            UseDefault,
        }
        /// <summary>
        /// Digital takes 0 as the first member and is therefore the default.
        /// </summary>
        public enum GenlockSource{
            [Description("BFLOCK/Interlock for Quad-link / Free Run for Single-link")]
            Digital,
            [Description("Analog CVBS Input")]
            Analog,
        }
        /// <summary>
        /// LocalizedDescription takes a resource key and the resources.Strings type instead of
        /// fixed text, so the shown words come from string resources. NA = -1 sits below UNLOCKED =
        /// 0 and LOCKED = 1.
        /// </summary>
        public enum GenlockStatus
        {
            [LocalizedDescription("GenlockStatus_NA",typeof(resources.Strings))]
            NA = -1,
            [LocalizedDescription("GenlockStatus_UNLOCKED",typeof(resources.Strings))]
            UNLOCKED = 0,
            [LocalizedDescription("GenlockStatus_LOCKED",typeof(resources.Strings))]
            LOCKED = 1,
        }
        /// <summary>
        /// No member holds 2; FileIndex is 3.
        /// </summary>
        public enum GetAudioTrackInfoType
        {
            TrackInfo = 0,
            NoOfChannels = 1,
            FileIndex = 3,
        }
        /// <summary>
        /// Declared without an access modifier, so as a nested type it is private to
        /// AXPlayerWrapper. LIVE is 0 and ENTIRE_WAVEFORM is 1.
        /// </summary>
        enum GetLoudnessLevelsType
        {
            LIVE = 0,
            ENTIRE_WAVEFORM,
        }
        /// <summary>
        /// Implicit values run from OFF = 0 to FORCE_HLG_EOTF = 5.
        /// </summary>
        public enum HDRMode
        {
            OFF = 0,
            YCBCR_TO_RGB_FOR_BT2020_CONTENT,
            AUTO,
            FORCE_YCBCR_TO_RGB,
            FORCE_ST2084_PQ_EOTF,
            FORCE_HLG_EOTF,
        }
        /// <summary>
        /// BT2020_D65 is 0 and so the default; Custom is 3.
        /// </summary>
        public enum HDR_PQ_Setting_ColorPrimaryType
        {
            [Description("BT.2020/D65")]
            BT2020_D65 = 0, 
            [Description("P3/D65")]
            P3_D65,
            [Description("BT.709/D65")]
            BT709_D65,
            [Description("Custom")]
            Custom,
        };
        public enum InterlaceJogMode{
            [Description("Mixed fields")]
            MixedFields = 0,
            [Description("Show field 1 only")]
            Field1 = 1,
            [Description("Show field 2 only")]
            Field2 = 2,
            [Description("Alternative field")]
            AlternativeField = 3,
        };
        public enum LanguageDetectionState
        {
            IDLE = 0,
            STARTED = 1,
            COMPLETED = 2,
        }
        /// <summary>
        /// AllLines is 0, so an unset field selects every line.
        /// </summary>
        public enum LineRangeMode{
            [Description("All")]
            AllLines = 0,
            [Description("F1")]
            F1 = 1,
            [Description("F2")]
            F2 = 2,
            [Description("Single")]
            Single = 3,
            [Description("Range")]
            Range = 4,
        }
        public enum LoadFileStatus
        {
            Loading = 0,
            LoadedError = 1,
            LoadedSuccess = 2,
            LoadedCancel = 3,
            // Other versions' names for the state before the player reports the load.
            Unloaded = Loading,
            /// <summary>
            /// Loading, Unloaded and Unknown all equal 0, so a switch cannot give them separate
            /// cases, and ToString on 0 may return any of the three names.
            /// </summary>
            Unknown = Loading,
        }
        /// <summary>
        /// LOOP is -1 rather than 1; NORMAL is 0 and the default.
        /// </summary>
        public enum LoopMode
        {
            NORMAL = 0,
            LOOP = -1,
        }
        /// <summary>
        /// Values 0 to 16 follow declaration order, each with a short symbol from
        /// LoudnessChannelSymbol; LFE is 8, between BACK_CENTER and WIDE_LEFT.
        /// </summary>
        public enum LoudnessChannelName{
            [LoudnessChannelSymbol("FL")]
            LEFT = 0,

            [LoudnessChannelSymbol("FR")]
            RIGHT = 1,

            [LoudnessChannelSymbol("FC")]
            CENTRE = 2,

            [LoudnessChannelSymbol("SL")]
            SIDE_LEFT = 3,

            [LoudnessChannelSymbol("SR")]
            SIDE_RIGHT = 4,

            [LoudnessChannelSymbol("BL")]
            LEFT_REAR_SURROUND = 5,

            [LoudnessChannelSymbol("BR")]
            RIGHT_REAR_SURROUND = 6,

            [LoudnessChannelSymbol("BC")]
            BACK_CENTER = 7,

            [LoudnessChannelSymbol("LFE")]
            LFE = 8,

            [LoudnessChannelSymbol("WL")]
            WIDE_LEFT = 9,

            [LoudnessChannelSymbol("WR")]
            WIDE_RIGHT = 10,

            [LoudnessChannelSymbol("LTF")]
            LEFT_TOP_FRONT = 11,

            [LoudnessChannelSymbol("RTF")]
            RIGHT_TOP_FRONT = 12,

            [LoudnessChannelSymbol("LTM")]
            LEFT_TOP_MIDDLE = 13,

            [LoudnessChannelSymbol("RTM")]
            RIGHT_TOP_MIDDLE = 14,
                      
            [LoudnessChannelSymbol("LTR")]
            LEFT_TOP_REAR = 15,

            [LoudnessChannelSymbol("RTR")]
            RIGHT_TOP_REAR = 16,
        }
        public enum LoudnessDecoderType
        {
            [Description("Standard")]
            Standard = 0,
            [Description("Dolby Dialogue Intelligence")]
            DolbyDialogueIntelligence = 1,
        }
        /// <summary>
        /// Numbering starts at 15: the five plain members are 15 to 19, the OUTPUT members 20 to
        /// 24, then ASSET_AUDIO_TRACK jumps to 26 and runs to 30. No member holds 25.
        /// </summary>
        public enum LoudnessStatusChanged
        {
            LOUDNESSMEASUREMENT_COMPLETE = 15,
            LOUDNESSMEASUREMENT,
            LOUDNESSMEASUREMENT_START,
            LOUDNESSMEASUREMENT_START_ALL,
            LOUDNESSMEASUREMENT_COMPLETE_ALL,
            OUTPUT_LOUDNESSMEASUREMENT_COMPLETE,
            OUTPUT_LOUDNESSMEASUREMENT,
            OUTPUT_LOUDNESSMEASUREMENT_START,
            OUTPUT_LOUDNESSMEASUREMENT_START_ALL,
            OUTPUT_LOUDNESSMEASUREMENT_COMPLETE_ALL,
            ASSET_AUDIO_TRACK_LOUDNESSMEASUREMENT_COMPLETE = 26,
            ASSET_AUDIO_TRACK_LOUDNESSMEASUREMENT,
            ASSET_AUDIO_TRACK_LOUDNESSMEASUREMENT_START,
            ASSET_AUDIO_TRACK_LOUDNESSMEASUREMENT_START_ALL,
            ASSET_AUDIO_TRACK_LOUDNESSMEASUREMENT_COMPLETE_ALL
        }
        public enum MediaMatchMode
        {
            None = 0,
            Source0,
            Source1,
            Result
        }
        /// <summary>
        /// STARTED is 1 through CANCELLED at 4; 0 has no member.
        /// </summary>
        public enum MediaMatchStatusChanged
        {
            STARTED = 1,
            ANALYSING,
            COMPLETED,
            CANCELLED,
        }
        /// <summary>
        /// Each member is a distinct power of two, so flags combine with OR and are tested with
        /// AND: TimeCode | AudioLevels is 18, and (flags &amp; OverlayFlag.AudioLevels) != 0 checks
        /// one bit. Without a Flags attribute, ToString on 18 returns "18" rather than the two
        /// names.
        /// </summary>
        public enum OverlayFlag
        {
            Enable = 1,
            TimeCode = 2,
            Time = 4,
            FrameCount = 8,
            AudioLevels = 16,
            FileInfo = 32,
            TestMode = 64,
            ControlTimeCode = 128,
            Subtitles = 256,
            Graticules = 512,
            CaptionGrid = 1024,
            HDRSplitter = 2048,
            CustomImage = 4096,
            CustomText = 8192,
            HDRLineRange = 16384,
            HDRHistogram = 32768,
            NameDropper = 65536,
            LineRangeMarkers = 131072,
            MediaMatchResults = 262144,
            ForceWatermark = 524288,
            // AXUtilities turns this off with the others before grabbing frames; the player has no annotation bit of its own.
            Annotation = 1048576,
        }
        /// <summary>
        /// Ready = 0 is the default value, and Stop, Pause and PlayNormal take the player's own
        /// values 1 to 3. Cued shares Pause's value, so "at or after Cued" is every paused or
        /// playing state, and UNINITIALISED = -1 is neither ready nor loaded.
        /// </summary>
        public enum PlayState
        {
            Ready,
            Stop,
            Pause,
            PlayNormal,
            /// <summary>
            /// Rewind is 4 and Forward 5, both above Cued, so a test for at or after Cued counts
            /// them as well.
            /// </summary>
            Rewind,
            Forward,
            Cued = Pause,
            UNINITIALISED = -1
        }
        public enum PlaylistMode{
            REPEAT_OFF  = 0,
            REPEAT_ONE  = 1,
            REPEAT_ALL  = 2,
        }
        /// <summary>
        /// Uses the same abbreviations as SearchTC_Mode but other numbers: FRAME is 1 here and 3
        /// there, CTC is 3 here and 1 there, so casting one to the other does not keep the name.
        /// </summary>
        public enum PositionDisplayMode{
            TCR = 0,
            FRAME = 1,
            TIME = 2,
            CTC = 3,
        }
        /// <summary>
        /// NONE = 0 is the default and is shown as "N/A".
        /// </summary>
        public enum SDICardType
        {
            [Description("N/A")]
            NONE = 0,
            [Description("Bluefish444")]
            BLUEFISH,
            [Description("AJA")]
            AJA,
            [Description("Black Magic Design")]
            BLACKMAGIC,
        }
        /// <summary>
        /// Apart from AUTO = 0, each value is a single bit, and 8, 16 and 32 are skipped, so
        /// counting from 0 upward reaches unnamed values; Enum.GetValues lists only the members.
        /// </summary>
        public enum ScalingMethod{
            [Description("Auto")]
            AUTO = 0,

            [Description("Fast Bilinear")]
            FAST_BILINEAR = 1,

            [Description("Bilinear")]
            BILINEAR = 2,

            [Description("Bicubic")]
            BICUBIC = 4,

            [Description("Bicublin")]
            BICUBLIN = 64,

            [Description("Gauss")]
            GAUSS = 128,

            [Description("Sinc")]
            SINC = 256,

            [Description("Lanczos")]
            LANCZOS = 512,

            [Description("Spline")]
            SPLINE = 1024,
        };
        /// <summary>
        /// For TCR, CTC and TIME the blocking member is the non-blocking one plus 4 (0 to 4, 1 to
        /// 5, 2 to 6); FRAME = 3 has only one form.
        /// </summary>
        public enum SearchTC_Mode
        {
            TCR_NON_BLOCKING = 0,
            CTC_NON_BLOCKING = 1,
            TIME_NON_BLOCKING = 2,
            FRAME = 3,
            TCR_BLOCKING = 4,
            CTC_BLOCKING = 5,
            TIME_BLOCKING = 6,
        };
        /// <summary>
        /// Only -1 and -3 are named; -2 and every non-negative value have no member.
        /// </summary>
        public enum SetAudioRoutingParam
        {
            Mute = -1,
            NoData = -3
        };
        /// <summary>
        /// NotOverride = -1 sits ahead of the two real modes 0 and 1.
        /// </summary>
        public enum SetControlTC_DropFrameMode
        {
            NotOverride = -1,
            NonDropFrame = 0,
            DropFrame = 1
        }
        /// <summary>
        /// Auto is 0 and the rest are single bits 8, 16 and 32, the same numbers as
        /// VectorscopeColorRange. WaveformColorRange uses 32, 64 and 128, so casting Jpeg from here
        /// gives Limited there.
        /// </summary>
        public enum SpectrascopeColorRange
        {
            [Description("Auto")]
            Auto = 0,
            [Description("Limited")]
            Limited = 8,
            [Description("Full")]
            Full = 16,
            [Description("JPEG Full")]
            Jpeg = 32,
        };
        /// <summary>
        /// Graticules take bits 1 to 32; Auto is int.MinValue, the sign bit, which overlaps no
        /// other member and makes any value that includes it negative.
        /// </summary>
        public enum SpectrascopeGraticule{
            [Description("BT.709")]
            BT709 = 1,

            [Description("BT.601")]
            BT601 = 2,

            [Description("CIE RGB")]
            CIERGB = 4,

            [Description("Adobe RGB")]
            AdobeRGB = 8,

            [Description("BT.2020")]
            BT2020 = 16,

            [Description("P3")]
            DCIP3 = 32,

            [Description("Auto")]
            Auto = -2147483648,
        };
        /// <summary>
        /// Each mode is one bit, so modes combine: Accummulate | RGBColor is 5.
        /// </summary>
        public enum SpectrascopeMode{
            [Description("Accumulate Trace")]
            Accummulate = 1,

            [Description("Show CIE 1931 Background")]
            CIE1931 = 2,

            [Description("Use RGB Pixel Color")]
            RGBColor = 4,
        }
        /// <summary>
        /// AUTO is -1 and the rest run from 0 to 6, each with a DisplayOrder one above its value,
        /// so the default value 0 is BT709, not AUTO.
        /// </summary>
        public enum SpectrascopeRGBMatrix{
            [Description("Auto")]
            [DisplayOrder(0)]
            AUTO = -1,

            [Description("BT.709")]
            [DisplayOrder(1)]
            BT709 = 0,

            [Description("BT.601")]
            [DisplayOrder(2)]
            BT601 = 1,

            [Description("CIE RGB")]
            [DisplayOrder(3)]
            CIERGB = 2,

            [Description("Adobe RGB")]
            [DisplayOrder(4)]
            AdobeRGB = 3,

            [Description("BT.2020")]
            [DisplayOrder(5)]
            BT2020 = 4,

            [Description("DCI-P3")]
            [DisplayOrder(6)]
            DCIP3 = 5,

            [Description("P3D65")]
            [DisplayOrder(7)]
            P3D65 = 6,
        }
        public enum SpectrascopeSize
        {
            [Description("Auto")]
            Auto = 0,
            [Description("Small")]
            Small = 1,
            [Description("Medium")]
            Medium = 2,
            [Description("Large")]
            Large = 3,
        }
        /// <summary>
        /// After LOADSTARTED = 1 and VIDEOLOADED = 2 the members count up to PLAYING at 10.
        /// HWINITIALIZED jumps to 25, and the last three are 31 to 33.
        /// </summary>
        public enum StatusChanged
        {
            ERROR = -1,
            IDLE = 0,
            LOADSTARTED = 1,
            VIDEOLOADED = 2,
            TIMECODELOADED,
            AUDIOLOADED,
            SUBTITLESLOADED,
            LOADCOMPLETE,
            LOADCANCELLED,
            PLAYSTATECHANGED,
            PAUSED,
            PLAYING,
            HWINITIALIZED = 25,
            AUDIOWAVEFORM_LOAD_START = 31,
            AUDIOWAVEFORM_LOAD_COMPLETE = 32,
            OUTPUT_CHANNEL_COUNT = 33,
        }
        /// <summary>
        /// Values run from 1 to 5; 0, the default, has no member.
        /// </summary>
        public enum StereoscopicDisplayMode{
            LeftOnly = 1,
            RightOnly = 2,
            LeftRight = 3,
            TopBottom = 4,
            Interleaved = 5
        }
        /// <summary>
        /// Names and values follow the Win32 DrawText format flags. DT_TOP and DT_LEFT are both 0,
        /// so top-left means no bits set. Flags combine with OR: DT_CENTER | DT_VCENTER is 5 and
        /// DT_RIGHT | DT_BOTTOM is 10.
        /// </summary>
        public enum TextOverlayAlignment
        {
            DT_TOP = 0x00000000,
            DT_LEFT = 0x00000000,
            DT_CENTER = 0x00000001,
            DT_RIGHT = 0x00000002,
            DT_VCENTER = 0x00000004,
            DT_BOTTOM = 0x00000008,
        }
        /// <summary>
        /// Values are 0, 1, 2 and 4; no member holds 3.
        /// </summary>
        public enum VectorscopeColorMatrix{
            [Description("Auto")]
            Auto = 0,

            [Description("BT.601")]
            BT_601 = 1,

            [Description("BT.709")]
            BT_709 = 2,

            [Description("BT.2020")]
            BT_2020 = 4
        }
        public enum VectorscopeColorRange
        {
            [Description("Auto")]
            Auto = 0, 
            [Description("Limited")]
            Limited = 8,
            [Description("Full")]
            Full = 16,
            [Description("JPEG Full")]
            Jpeg = 32, 
        }
        /// <summary>
        /// Size200x200 = 4 is the only member without a Description.
        /// </summary>
        public enum VectorscopeSize
        {
            [Description("Auto")]
            Auto = 0,
            [Description("Small")]
            Small = 1,
            [Description("Medium")]
            Medium = 2,
            [Description("Large")]
            Large = 3,
            Size200x200 = 4,
        }
        /// <summary>
        /// Limited, Full and Jpeg are 32, 64 and 128, twice the values the scope range enums above
        /// use for the same names.
        /// </summary>
        public enum WaveformColorRange
        {
            [Description("Auto")]
            Auto = 0,
            [Description("Limited")]
            Limited = 32,
            [Description("Full")]
            Full = 64,
            [Description("JPEG Full")]
            Jpeg = 128,
        }
        /// <summary>
        /// Implicit values run from 0 to 15. The PQ and HLG groups list the same six kinds in the
        /// same order, so each HLG member is its PQ match plus 6: PQ_Combine_Light_Level is 4 and
        /// HLG_Combine_Light_Level is 10.
        /// </summary>
        public enum WaveformEOTFMode
        {
            Auto = 0,
            SDR_Percent,
            SDR_MilliVolts,
            SDR_IRE,
            PQ_Combine_Light_Level,
            PQ_Separate_Light_Level,
            PQ_Combine_Percent_RGB,
            PQ_Separate_Percent_RGB,
            PQ_Combine_Percent_Light_Level,
            PQ_Separate_Percent_Light_Level,
            HLG_Combine_Light_Level,
            HLG_Separate_Light_Level,
            HLG_Combine_Percent_RGB,
            HLG_Separate_Percent_RGB,
            HLG_Combine_Percent_Light_Level,
            HLG_Separate_Percent_Light_Level,
        }
        /// <summary>
        /// Values 0 to 3 carry the same names as in WaveformEOTFMode, and 4 is the PQ light level
        /// in both. From 5 they part: PQ_PercentRGB is 5 here, while 5 there is
        /// PQ_Separate_Light_Level.
        /// </summary>
        public enum WaveformEOTFModeGraphType
        {
            [Description("Auto")]
            Auto = 0,
            [Description("SDR Percent")]
            SDR_Percent,
            [Description("SDR mV")]
            SDR_MilliVolts,
            [Description("SDR IRE")]
            SDR_IRE,
            [Description("HDR PQ Light Level")]
            PQ_LightLevel,
            [Description("HDR PQ Percent RGB")]
            PQ_PercentRGB,
            [Description("HDR PQ Percent Light Level")]
            PQ_PercentLightLevel,
            [Description("HDR HLG Light Level")]
            HLG_LightLevel,
            [Description("HDR HLG Percent RGB")]
            HLG_PercentRGB,
            [Description("HDR HLG Percent Light Level")]
            HLG_PercentLightLevel,
        }
        /// <summary>
        /// Auto is 16 but shown first by DisplayOrder. VerticalParade is 1 and HorizontalParade is
        /// 4, so the default value 0 has no member.
        /// </summary>
        public enum WaveformMode{
            [Description("Auto")]
            [DisplayOrder(0)]
            Auto = 16,

            [Description("Vertical Parade")]
            [DisplayOrder(1)]
            VerticalParade = 1,

            [Description("Horizontal Parade")]
            [DisplayOrder(2)]
            HorizontalParade = 4,
        }
        /// <summary>
        /// Uses the same values 0 to 4 as VectorscopeSize; Size200x200 again has no Description.
        /// </summary>
        public enum WaveformSize
        {
            [Description("Auto")]
            Auto = 0,
            [Description("Small")]
            Small = 1,
            [Description("Medium")]
            Medium = 2,
            [Description("Large")]
            Large = 3,
            Size200x200 = 4,
        }
    }
}
