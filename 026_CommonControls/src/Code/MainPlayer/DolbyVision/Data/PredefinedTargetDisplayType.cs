/*
 * Predefined target displays. Each member is tagged with a readable Description, a
 * PredefinedTargetDisplayID pair and the supported-version values it is valid for. The enum values
 * run from 0 to 12 with no gaps. The first ID value falls by one per member, from -10 on the first
 * to -22 on the last.
 */
using IXVELIO.DataTypeHandle;
using System.ComponentModel;

namespace CommonControls.Code.MainPlayer.DolbyVision.Data
{
    /*
    dolby:target_display limitation:https://professional.dolby.com/siteassets/content-creation/dolby-vision-for-content-creators/dolby_vision_bwg_metadata_levels_7.1.pdf
    */
    public enum PredefinedTargetDisplayType
    {
        /// <summary>
        /// The only 100-nit entry; it lists versions 2, 4 and 5, like every entry from 600 nit
        /// upward.
        /// </summary>
        [Description("100-nit, BT.709/D65, BT.1886, Full (Home)")]
        [PredefinedTargetDisplayID(-10, 1)]
        [SupportedDolbyVisionVersion(2, 4, 5)]
        Nit100_bt709_bt1886 = 0,
        /// <summary>
        /// The four cinema entries, with values 1 to 4, list version 5 only. The order of the
        /// attributes on a member differs from entry to entry.
        /// </summary>
        [Description("48-nit, P3/D60, Gamma 2.6, Full (Cinema)")]
        [SupportedDolbyVisionVersion(5)]
        [PredefinedTargetDisplayID(-11,16)]
        Nit48_p3_d60_gammaDci = 1,
        [SupportedDolbyVisionVersion(5)]
        [PredefinedTargetDisplayID(-12,18)]
        [Description("48-nit, P3/DCI, Gamma 2.6, Full (Cinema)")]
        Nit48_p3_dciWhite_gammaDci = 2,
        [Description("48-nit, P3/D65, Gamma 2.6, Full (Cinema)")]
        [PredefinedTargetDisplayID(-13, 21)]
        [SupportedDolbyVisionVersion(5)]
        Nit48_p3_d65_gammaDci = 3,
        [Description("108-nit, P3/D65, ST.2084, Full (Cinema)")]
        [PredefinedTargetDisplayID(-14, 42)]
        [SupportedDolbyVisionVersion(5)]
        Nit108_p3_d65_pq = 4,
        /// <summary>
        /// Both 300-nit entries list versions 4 and 5 but not 2.
        /// </summary>
        [SupportedDolbyVisionVersion(4, 5)]
        [Description("300-nit, P3/D65, ST.2084, Full (Home)")]
        [PredefinedTargetDisplayID(-15, 24)]
        Nit300_p3_d65_pq = 5,
        /// <summary>
        /// From here upward the brightness levels come in pairs, a P3/D65 entry and then a BT.2020
        /// entry.
        /// </summary>
        [PredefinedTargetDisplayID(-16, 25)]
        [SupportedDolbyVisionVersion(4, 5)]
        [Description("300-nit, BT.2020/D65, ST.2084, Full (Home)")]
        Nit300_bt2020_pq = 6,
        /// <summary>
        /// From 600 nit upward every entry again lists versions 2, 4 and 5.
        /// </summary>
        [Description("600-nit, P3/D65, ST.2084, Full (Home)")]
        [PredefinedTargetDisplayID(-17, 27)]
        [SupportedDolbyVisionVersion(2, 4, 5)]
        Nit600_p3_d65_pq = 7,
        [Description("600-nit, BT.2020/D65, ST.2084, Full (Home)")]
        [PredefinedTargetDisplayID(-18, 28)]
        [SupportedDolbyVisionVersion(2, 4, 5)]
        Nit600_bt2020_pq = 8,
        [SupportedDolbyVisionVersion(2, 4, 5)]
        [PredefinedTargetDisplayID(-19, 48)]
        [Description("1000-nit, P3/D65, ST.2084, Full (Home)")]
        Nit1000_p3_d65_pq = 9,
        [Description("1000-nit, BT.2020/D65, ST.2084, Full (Home)")]
        [PredefinedTargetDisplayID(-20, 49)]
        [SupportedDolbyVisionVersion(2, 4, 5)]
        Nit1000_bt2020_pq = 10,
        [Description("2000-nit, P3/D65, ST.2084, Full (Home)")]
        [PredefinedTargetDisplayID(-21,37)]
        [SupportedDolbyVisionVersion(2, 4, 5)]
        Nit2000_p3_d65_pq = 11,
        /// <summary>
        /// Last member, with value 12 and first ID value -22.
        /// </summary>
        [Description("2000-nit, BT.2020/D65, ST.2084, Full (Home)")]
        [PredefinedTargetDisplayID(-22, 38)]
        [SupportedDolbyVisionVersion(2, 4, 5)]
        Nit2000_bt2020_pq = 12,
    }
}
