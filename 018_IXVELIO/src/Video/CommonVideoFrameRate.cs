/*
 * Common video frame rates, each tagged with a Description label for display and a
 * CommonVideoFrameRateData attribute holding the exact rate and a drop-frame flag. The 1001-based
 * rates are stored as exact fractions, such as 23.976023976023978 = 24000/1001, so their labels
 * are rounded forms.
 */
using System.ComponentModel;
namespace IXVELIO.Video
{
    public enum CommonVideoFrameRate
    {
        [Description("23.98")]
        [CommonVideoFrameRateData(23.976023976023978)]
        F23_98,
        [Description("24")]
        [CommonVideoFrameRateData(24)]
        F24,
        [Description("25")]
        [CommonVideoFrameRateData(25)]

        F25,
        /// <summary>
        /// Drop-frame and non-drop entries share the same rate; only the inIsDropFrame flag and the
        /// label tell them apart.
        /// </summary>
        [Description("29.97 (DF)")]
        [CommonVideoFrameRateData(inFrameRate: 29.97002997002997, inIsDropFrame: true)]
      
        F29_97_DF,
        [Description("29.97")]
        [CommonVideoFrameRateData(29.97002997002997)]

        F29_97,
        [Description("30")]
        [CommonVideoFrameRateData(30)]

        F30,
        [Description("48")]
        [CommonVideoFrameRateData(48)]

        F48,
        [Description("50")]
        [CommonVideoFrameRateData(50)]

        F50,
        [Description("59.94 (DF)")]
        [CommonVideoFrameRateData(inFrameRate: 59.94005994005994, inIsDropFrame: true)]

        F59_94_DF,
        [Description("59.94")]
        [CommonVideoFrameRateData(59.94005994005994)]

        F59_94,
        [Description("60")]
        [CommonVideoFrameRateData(60)]
        F60,
    }
}
