#pragma warning disable 1591

namespace CommonControls.Code.MainPlayer.ApplicationSettings {
    using IXVELIO.Object;
    using System.Configuration;
    using System.ComponentModel;
    using System.Runtime.CompilerServices;
    using System.Windows;
    using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
    using CommonControls.Code.MainPlayer.AudioLoudnessManager;
    using System.Windows.Threading;
    using System.Windows.Controls;
    using CommonControls.Code.MainPlayer.WebSocket.Options;

    /// <summary>
    /// Class to handle main application settings
    /// </summary>
    public partial class AppSettings : ApplicationSettingsBase {

        public partial class LoudnessMonitor : ObjectWithApplyDefaultValue {
            /// <summary>
            /// Define the available profile against the supported standard
            /// </summary>
            public enum LoudnessChannelLayouts {
                /// <summary>
                /// Members get implicit underlying values counted from zero in declaration order,
                /// so ChannelLayout_MONO is 0 and ChannelLayout_9_1_6 is 11. Inserting or
                /// reordering members shifts every later number, which matters wherever these
                /// values are stored or compared as integers. Within a member, the order of
                /// attributes inside the brackets carries no meaning, so each member can list them
                /// in a different sequence. Mono lists only LEFT as its channel and allows all
                /// seven support-type names, both decoder types, the five profiles from EBU_R128
                /// through BS1770_4, and all three Dialogue Intelligence modes.
                /// </summary>
                [Description("Mono"), LoudnessChannelLayoutSupportTypesAttributes(new string[] { "EBU_R128", "A85_BS1770_1", "A85_BS1770_2", "A85_BS1770_3_OR_4", "DDI_WITH_BS1770_1", "DDI_WITH_BS1770_2", "DDI_WITH_LEQA" }), LoudnessChannelLayoutMeasurementTypeAttributes(new LoudnessDecoderType[] { LoudnessDecoderType.Standard, LoudnessDecoderType.DolbyDialogueIntelligence }), LoudnessChannelLayoutAttributes(new LoudnessChannelName[] { LoudnessChannelName.LEFT }),
                LoudnessChannelLayoutLoudnessStandardProfileAttributes(new AudioLoudnessManager.PredefinedProfileID[] { AudioLoudnessManager.PredefinedProfileID.EBU_R128, AudioLoudnessManager.PredefinedProfileID.BS1770_1, AudioLoudnessManager.PredefinedProfileID.BS1770_2, AudioLoudnessManager.PredefinedProfileID.BS1770_3, AudioLoudnessManager.PredefinedProfileID.BS1770_4 }), LoudnessChannelLayoutDolbyDialogueIntelligenceModeAttributes(new DolbyDialogueIntelligenceLoudnessMode[] { DolbyDialogueIntelligenceLoudnessMode.BS1770_1, DolbyDialogueIntelligenceLoudnessMode.BS1770_2, DolbyDialogueIntelligenceLoudnessMode.LEQA })]
                ChannelLayout_MONO,
                /// <summary>
                /// Stereo shares Mono's support types, decoder types, profiles and modes unchanged.
                /// Only the channel list differs, holding LEFT then RIGHT. That list has no LFE
                /// entry for either variant the name covers, so code that counts or iterates these
                /// channels sees exactly two.
                /// </summary>
                [Description("Stereo"), LoudnessChannelLayoutSupportTypesAttributes(new string[] { "EBU_R128", "A85_BS1770_1", "A85_BS1770_2", "A85_BS1770_3_OR_4", "DDI_WITH_BS1770_1", "DDI_WITH_BS1770_2", "DDI_WITH_LEQA" }), LoudnessChannelLayoutMeasurementTypeAttributes(new LoudnessDecoderType[] { LoudnessDecoderType.Standard, LoudnessDecoderType.DolbyDialogueIntelligence }), LoudnessChannelLayoutAttributes(new LoudnessChannelName[] { LoudnessChannelName.LEFT, LoudnessChannelName.RIGHT }),
                LoudnessChannelLayoutLoudnessStandardProfileAttributes(new AudioLoudnessManager.PredefinedProfileID[] { AudioLoudnessManager.PredefinedProfileID.EBU_R128, AudioLoudnessManager.PredefinedProfileID.BS1770_1, AudioLoudnessManager.PredefinedProfileID.BS1770_2, AudioLoudnessManager.PredefinedProfileID.BS1770_3, AudioLoudnessManager.PredefinedProfileID.BS1770_4 }), LoudnessChannelLayoutDolbyDialogueIntelligenceModeAttributes(new DolbyDialogueIntelligenceLoudnessMode[] { DolbyDialogueIntelligenceLoudnessMode.BS1770_1, DolbyDialogueIntelligenceLoudnessMode.BS1770_2, DolbyDialogueIntelligenceLoudnessMode.LEQA })]
                ChannelLayout_2_0_or_2_1,
                /// <summary>
                /// The 3.0 layout lists LEFT, RIGHT and CENTRE, three channels with no LFE entry.
                /// Its other lists match Mono and Stereo: seven support-type names, both decoder
                /// types, five predefined profiles and three Dialogue Intelligence modes. Nothing
                /// in the enum ties one member's lists to another's, so a change to one layout must
                /// be copied by hand to any others meant to match.
                /// </summary>
                [Description("3.0"), LoudnessChannelLayoutSupportTypesAttributes(new string[] { "EBU_R128", "A85_BS1770_1", "A85_BS1770_2", "A85_BS1770_3_OR_4", "DDI_WITH_BS1770_1", "DDI_WITH_BS1770_2", "DDI_WITH_LEQA" }), LoudnessChannelLayoutMeasurementTypeAttributes(new LoudnessDecoderType[] { LoudnessDecoderType.Standard, LoudnessDecoderType.DolbyDialogueIntelligence }), LoudnessChannelLayoutDolbyDialogueIntelligenceModeAttributes(new DolbyDialogueIntelligenceLoudnessMode[] { DolbyDialogueIntelligenceLoudnessMode.BS1770_1, DolbyDialogueIntelligenceLoudnessMode.BS1770_2, DolbyDialogueIntelligenceLoudnessMode.LEQA }), LoudnessChannelLayoutAttributes(new LoudnessChannelName[] { LoudnessChannelName.LEFT, LoudnessChannelName.RIGHT, LoudnessChannelName.CENTRE }),
                LoudnessChannelLayoutLoudnessStandardProfileAttributes(new AudioLoudnessManager.PredefinedProfileID[] { AudioLoudnessManager.PredefinedProfileID.EBU_R128, AudioLoudnessManager.PredefinedProfileID.BS1770_1, AudioLoudnessManager.PredefinedProfileID.BS1770_2, AudioLoudnessManager.PredefinedProfileID.BS1770_3, AudioLoudnessManager.PredefinedProfileID.BS1770_4 })]
                ChannelLayout_3_0_or_3_1,
                /// <summary>
                /// The Description attribute sits mid-bracket here, which changes nothing at run
                /// time. The 4.0 channel list is LEFT, RIGHT, SIDE_LEFT, SIDE_RIGHT: four channels
                /// with no CENTRE, unlike 3.0 and 5.0, which both include it. Its profile, mode,
                /// support-type and decoder lists are the same full sets as the layouts above.
                /// </summary>
                [LoudnessChannelLayoutLoudnessStandardProfileAttributes(new AudioLoudnessManager.PredefinedProfileID[] { AudioLoudnessManager.PredefinedProfileID.EBU_R128, AudioLoudnessManager.PredefinedProfileID.BS1770_1, AudioLoudnessManager.PredefinedProfileID.BS1770_2, AudioLoudnessManager.PredefinedProfileID.BS1770_3, AudioLoudnessManager.PredefinedProfileID.BS1770_4 }), LoudnessChannelLayoutDolbyDialogueIntelligenceModeAttributes(new DolbyDialogueIntelligenceLoudnessMode[] { DolbyDialogueIntelligenceLoudnessMode.BS1770_1, DolbyDialogueIntelligenceLoudnessMode.BS1770_2, DolbyDialogueIntelligenceLoudnessMode.LEQA }), LoudnessChannelLayoutSupportTypesAttributes(new string[] { "EBU_R128", "A85_BS1770_1", "A85_BS1770_2", "A85_BS1770_3_OR_4", "DDI_WITH_BS1770_1", "DDI_WITH_BS1770_2", "DDI_WITH_LEQA" }), Description("4.0"), LoudnessChannelLayoutMeasurementTypeAttributes(new LoudnessDecoderType[] { LoudnessDecoderType.Standard, LoudnessDecoderType.DolbyDialogueIntelligence }), LoudnessChannelLayoutAttributes(new LoudnessChannelName[] { LoudnessChannelName.LEFT, LoudnessChannelName.RIGHT, LoudnessChannelName.SIDE_LEFT, LoudnessChannelName.SIDE_RIGHT })]
                ChannelLayout_4_0,
                /// <summary>
                /// The 5.0 layout lists five channels in the order LEFT, RIGHT, CENTRE, SIDE_LEFT,
                /// SIDE_RIGHT. It keeps the full seven support types and five profiles of the
                /// earlier layouts.
                /// </summary>
                [Description("5.0"), LoudnessChannelLayoutSupportTypesAttributes(new string[] { "EBU_R128", "A85_BS1770_1", "A85_BS1770_2", "A85_BS1770_3_OR_4", "DDI_WITH_BS1770_1", "DDI_WITH_BS1770_2", "DDI_WITH_LEQA" }), LoudnessChannelLayoutMeasurementTypeAttributes(new LoudnessDecoderType[] { LoudnessDecoderType.Standard, LoudnessDecoderType.DolbyDialogueIntelligence }), LoudnessChannelLayoutAttributes(new LoudnessChannelName[] { LoudnessChannelName.LEFT, LoudnessChannelName.RIGHT, LoudnessChannelName.CENTRE, LoudnessChannelName.SIDE_LEFT, LoudnessChannelName.SIDE_RIGHT }),
                LoudnessChannelLayoutLoudnessStandardProfileAttributes(new AudioLoudnessManager.PredefinedProfileID[] { AudioLoudnessManager.PredefinedProfileID.EBU_R128, AudioLoudnessManager.PredefinedProfileID.BS1770_1, AudioLoudnessManager.PredefinedProfileID.BS1770_2, AudioLoudnessManager.PredefinedProfileID.BS1770_3, AudioLoudnessManager.PredefinedProfileID.BS1770_4 }), LoudnessChannelLayoutDolbyDialogueIntelligenceModeAttributes(new DolbyDialogueIntelligenceLoudnessMode[] { DolbyDialogueIntelligenceLoudnessMode.BS1770_1, DolbyDialogueIntelligenceLoudnessMode.BS1770_2, DolbyDialogueIntelligenceLoudnessMode.LEQA })]
                ChannelLayout_5_0,
                /// <summary>
                /// The 5.1 attributes are split across two bracket sections, which C# merges into
                /// one attribute list on the member. Its six channels run LEFT, RIGHT, CENTRE, LFE,
                /// SIDE_LEFT, SIDE_RIGHT, and this six-entry prefix opens every larger layout
                /// below. It is the last member that still allows all seven support-type names and
                /// all five predefined profiles.
                /// </summary>
                [LoudnessChannelLayoutSupportTypesAttributes(new string[] { "EBU_R128", "A85_BS1770_1", "A85_BS1770_2", "A85_BS1770_3_OR_4", "DDI_WITH_BS1770_1", "DDI_WITH_BS1770_2", "DDI_WITH_LEQA" }), LoudnessChannelLayoutMeasurementTypeAttributes(new LoudnessDecoderType[] { LoudnessDecoderType.Standard, LoudnessDecoderType.DolbyDialogueIntelligence }), LoudnessChannelLayoutDolbyDialogueIntelligenceModeAttributes(new DolbyDialogueIntelligenceLoudnessMode[] { DolbyDialogueIntelligenceLoudnessMode.BS1770_1, DolbyDialogueIntelligenceLoudnessMode.BS1770_2, DolbyDialogueIntelligenceLoudnessMode.LEQA }), LoudnessChannelLayoutAttributes(new LoudnessChannelName[] { LoudnessChannelName.LEFT, LoudnessChannelName.RIGHT, LoudnessChannelName.CENTRE, LoudnessChannelName.LFE, LoudnessChannelName.SIDE_LEFT, LoudnessChannelName.SIDE_RIGHT })]
                [Description("5.1"), LoudnessChannelLayoutLoudnessStandardProfileAttributes(new AudioLoudnessManager.PredefinedProfileID[] { AudioLoudnessManager.PredefinedProfileID.EBU_R128, AudioLoudnessManager.PredefinedProfileID.BS1770_1, AudioLoudnessManager.PredefinedProfileID.BS1770_2, AudioLoudnessManager.PredefinedProfileID.BS1770_3, AudioLoudnessManager.PredefinedProfileID.BS1770_4 })]
                ChannelLayout_5_1,
                /// <summary>
                /// From 7.1 onward, the support-type list shrinks to four names, dropping EBU_R128,
                /// A85_BS1770_1 and A85_BS1770_2, and the profile list holds only BS1770_4. Both
                /// decoder types and all three modes remain. For example, 7.1 carries one
                /// predefined profile where 5.1 carries five. Its eight channels add
                /// LEFT_REAR_SURROUND and RIGHT_REAR_SURROUND after the 5.1 set. The support-type
                /// names are plain strings, so the compiler checks their spelling no more than any
                /// string's, unlike the enum-typed lists.
                /// </summary>
                [Description("7.1"), LoudnessChannelLayoutSupportTypesAttributes(new string[] { "A85_BS1770_3_OR_4", "DDI_WITH_BS1770_1", "DDI_WITH_BS1770_2", "DDI_WITH_LEQA" }), LoudnessChannelLayoutDolbyDialogueIntelligenceModeAttributes(new DolbyDialogueIntelligenceLoudnessMode[] { DolbyDialogueIntelligenceLoudnessMode.BS1770_1, DolbyDialogueIntelligenceLoudnessMode.BS1770_2, DolbyDialogueIntelligenceLoudnessMode.LEQA }), LoudnessChannelLayoutAttributes(new LoudnessChannelName[] { LoudnessChannelName.LEFT, LoudnessChannelName.RIGHT, LoudnessChannelName.CENTRE, LoudnessChannelName.LFE, LoudnessChannelName.SIDE_LEFT, LoudnessChannelName.SIDE_RIGHT, LoudnessChannelName.LEFT_REAR_SURROUND, LoudnessChannelName.RIGHT_REAR_SURROUND }), LoudnessChannelLayoutMeasurementTypeAttributes(new LoudnessDecoderType[] { LoudnessDecoderType.Standard, LoudnessDecoderType.DolbyDialogueIntelligence }), LoudnessChannelLayoutLoudnessStandardProfileAttributes(new AudioLoudnessManager.PredefinedProfileID[] { AudioLoudnessManager.PredefinedProfileID.BS1770_4 })]
                ChannelLayout_7_1,
                /// <summary>
                /// 5.1.2 has the same channel count as 7.1 but different members. After the 5.1 set
                /// it adds LEFT_TOP_MIDDLE and RIGHT_TOP_MIDDLE instead of rear surrounds, giving 5
                /// + 1 + 2 = 8 as its label reads. Its support types, profile and modes match 7.1.
                /// </summary>
                [Description("5.1.2"), LoudnessChannelLayoutSupportTypesAttributes(new string[] { "A85_BS1770_3_OR_4", "DDI_WITH_BS1770_1", "DDI_WITH_BS1770_2", "DDI_WITH_LEQA" }), LoudnessChannelLayoutAttributes(new LoudnessChannelName[] { LoudnessChannelName.LEFT, LoudnessChannelName.RIGHT, LoudnessChannelName.CENTRE, LoudnessChannelName.LFE, LoudnessChannelName.SIDE_LEFT, LoudnessChannelName.SIDE_RIGHT, LoudnessChannelName.LEFT_TOP_MIDDLE, LoudnessChannelName.RIGHT_TOP_MIDDLE }), LoudnessChannelLayoutDolbyDialogueIntelligenceModeAttributes(new DolbyDialogueIntelligenceLoudnessMode[] { DolbyDialogueIntelligenceLoudnessMode.BS1770_1, DolbyDialogueIntelligenceLoudnessMode.BS1770_2, DolbyDialogueIntelligenceLoudnessMode.LEQA }), LoudnessChannelLayoutMeasurementTypeAttributes(new LoudnessDecoderType[] { LoudnessDecoderType.Standard, LoudnessDecoderType.DolbyDialogueIntelligence }), LoudnessChannelLayoutLoudnessStandardProfileAttributes(new AudioLoudnessManager.PredefinedProfileID[] { AudioLoudnessManager.PredefinedProfileID.BS1770_4 })]
                ChannelLayout_5_1_2,
                /// <summary>
                /// 5.1.4 adds four height channels to the 5.1 set: the top front pair, then the top
                /// rear pair, for ten channels. It uses the front and rear top pairs rather than
                /// the top middle pair used by 5.1.2.
                /// </summary>
                [Description("5.1.4"), LoudnessChannelLayoutSupportTypesAttributes(new string[] { "A85_BS1770_3_OR_4", "DDI_WITH_BS1770_1", "DDI_WITH_BS1770_2", "DDI_WITH_LEQA" }), LoudnessChannelLayoutAttributes(new LoudnessChannelName[] { LoudnessChannelName.LEFT, LoudnessChannelName.RIGHT, LoudnessChannelName.CENTRE, LoudnessChannelName.LFE, LoudnessChannelName.SIDE_LEFT, LoudnessChannelName.SIDE_RIGHT, LoudnessChannelName.LEFT_TOP_FRONT, LoudnessChannelName.RIGHT_TOP_FRONT, LoudnessChannelName.LEFT_TOP_REAR, LoudnessChannelName.RIGHT_TOP_REAR }), LoudnessChannelLayoutLoudnessStandardProfileAttributes(new AudioLoudnessManager.PredefinedProfileID[] { AudioLoudnessManager.PredefinedProfileID.BS1770_4 }), LoudnessChannelLayoutDolbyDialogueIntelligenceModeAttributes(new DolbyDialogueIntelligenceLoudnessMode[] { DolbyDialogueIntelligenceLoudnessMode.BS1770_1, DolbyDialogueIntelligenceLoudnessMode.BS1770_2, DolbyDialogueIntelligenceLoudnessMode.LEQA }), LoudnessChannelLayoutMeasurementTypeAttributes(new LoudnessDecoderType[] { LoudnessDecoderType.Standard, LoudnessDecoderType.DolbyDialogueIntelligence })]
                ChannelLayout_5_1_4,
                /// <summary>
                /// 7.1.2 combines the 7.1 list with the top middle pair of 5.1.2. That gives ten
                /// channels: the 5.1 set, the rear surrounds, then LEFT_TOP_MIDDLE and
                /// RIGHT_TOP_MIDDLE. Like every layout from 7.1 on, it carries only the BS1770_4
                /// profile and the four reduced support-type names.
                /// </summary>
                [Description("7.1.2"), LoudnessChannelLayoutSupportTypesAttributes(new string[] { "A85_BS1770_3_OR_4", "DDI_WITH_BS1770_1", "DDI_WITH_BS1770_2", "DDI_WITH_LEQA" }), LoudnessChannelLayoutAttributes(new LoudnessChannelName[] { LoudnessChannelName.LEFT, LoudnessChannelName.RIGHT, LoudnessChannelName.CENTRE, LoudnessChannelName.LFE, LoudnessChannelName.SIDE_LEFT, LoudnessChannelName.SIDE_RIGHT, LoudnessChannelName.LEFT_REAR_SURROUND, LoudnessChannelName.RIGHT_REAR_SURROUND, LoudnessChannelName.LEFT_TOP_MIDDLE, LoudnessChannelName.RIGHT_TOP_MIDDLE }), LoudnessChannelLayoutLoudnessStandardProfileAttributes(new AudioLoudnessManager.PredefinedProfileID[] { AudioLoudnessManager.PredefinedProfileID.BS1770_4 }), LoudnessChannelLayoutDolbyDialogueIntelligenceModeAttributes(new DolbyDialogueIntelligenceLoudnessMode[] { DolbyDialogueIntelligenceLoudnessMode.BS1770_1, DolbyDialogueIntelligenceLoudnessMode.BS1770_2, DolbyDialogueIntelligenceLoudnessMode.LEQA }), LoudnessChannelLayoutMeasurementTypeAttributes(new LoudnessDecoderType[] { LoudnessDecoderType.Standard, LoudnessDecoderType.DolbyDialogueIntelligence })]
                ChannelLayout_7_1_2,
                /// <summary>
                /// 7.1.4 joins the 7.1 list with the top front and top rear pairs of 5.1.4. That
                /// gives twelve channels, 7 + 1 + 4 as its label reads, with the other lists
                /// matching 7.1.
                /// </summary>
                [Description("7.1.4"), LoudnessChannelLayoutSupportTypesAttributes(new string[] { "A85_BS1770_3_OR_4", "DDI_WITH_BS1770_1", "DDI_WITH_BS1770_2", "DDI_WITH_LEQA" }), LoudnessChannelLayoutDolbyDialogueIntelligenceModeAttributes(new DolbyDialogueIntelligenceLoudnessMode[] { DolbyDialogueIntelligenceLoudnessMode.BS1770_1, DolbyDialogueIntelligenceLoudnessMode.BS1770_2, DolbyDialogueIntelligenceLoudnessMode.LEQA }), LoudnessChannelLayoutAttributes(new LoudnessChannelName[] { LoudnessChannelName.LEFT, LoudnessChannelName.RIGHT, LoudnessChannelName.CENTRE, LoudnessChannelName.LFE, LoudnessChannelName.SIDE_LEFT, LoudnessChannelName.SIDE_RIGHT, LoudnessChannelName.LEFT_REAR_SURROUND, LoudnessChannelName.RIGHT_REAR_SURROUND, LoudnessChannelName.LEFT_TOP_FRONT, LoudnessChannelName.RIGHT_TOP_FRONT, LoudnessChannelName.LEFT_TOP_REAR, LoudnessChannelName.RIGHT_TOP_REAR }), LoudnessChannelLayoutMeasurementTypeAttributes(new LoudnessDecoderType[] { LoudnessDecoderType.Standard, LoudnessDecoderType.DolbyDialogueIntelligence }), LoudnessChannelLayoutLoudnessStandardProfileAttributes(new AudioLoudnessManager.PredefinedProfileID[] { AudioLoudnessManager.PredefinedProfileID.BS1770_4 })]
                ChannelLayout_7_1_4,
                /// <summary>
                /// 9.1.6 is the largest layout at sixteen channels, 9 + 1 + 6 as its label reads.
                /// It holds the 7.1 list, then WIDE_LEFT and WIDE_RIGHT, then all three top pairs
                /// in front, middle, rear order. As the last member it has no trailing comma, so
                /// appending a layout needs one added here. Appending at the end keeps every
                /// existing member's numeric value unchanged.
                /// </summary>
                [Description("9.1.6"), LoudnessChannelLayoutSupportTypesAttributes(new string[] { "A85_BS1770_3_OR_4", "DDI_WITH_BS1770_1", "DDI_WITH_BS1770_2", "DDI_WITH_LEQA" }), LoudnessChannelLayoutDolbyDialogueIntelligenceModeAttributes(new DolbyDialogueIntelligenceLoudnessMode[] { DolbyDialogueIntelligenceLoudnessMode.BS1770_1, DolbyDialogueIntelligenceLoudnessMode.BS1770_2, DolbyDialogueIntelligenceLoudnessMode.LEQA }), LoudnessChannelLayoutAttributes(new LoudnessChannelName[] { LoudnessChannelName.LEFT, LoudnessChannelName.RIGHT, LoudnessChannelName.CENTRE, LoudnessChannelName.LFE, LoudnessChannelName.SIDE_LEFT, LoudnessChannelName.SIDE_RIGHT, LoudnessChannelName.LEFT_REAR_SURROUND, LoudnessChannelName.RIGHT_REAR_SURROUND, LoudnessChannelName.WIDE_LEFT, LoudnessChannelName.WIDE_RIGHT, LoudnessChannelName.LEFT_TOP_FRONT, LoudnessChannelName.RIGHT_TOP_FRONT, LoudnessChannelName.LEFT_TOP_MIDDLE, LoudnessChannelName.RIGHT_TOP_MIDDLE, LoudnessChannelName.LEFT_TOP_REAR, LoudnessChannelName.RIGHT_TOP_REAR }), LoudnessChannelLayoutLoudnessStandardProfileAttributes(new AudioLoudnessManager.PredefinedProfileID[] { AudioLoudnessManager.PredefinedProfileID.BS1770_4 }), LoudnessChannelLayoutMeasurementTypeAttributes(new LoudnessDecoderType[] { LoudnessDecoderType.Standard, LoudnessDecoderType.DolbyDialogueIntelligence })]
                ChannelLayout_9_1_6
            }
        }
    }
}
