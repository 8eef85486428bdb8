/*
 * Subtitle language task settings that add an SCC frame rate choice, a pair of PAC code pages and
 * a PreProcess flag to TaskSettings. The constructor defaults to 29.97 non-drop-frame and to Latin
 * for both code pages, so a new instance is usable without further setup. GetSCCFrameRateFromType
 * turns the stored enum choice into an SCCFrameRateData holding the numeric rate and a drop-frame
 * flag.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using static Captions_Decoder.ScenaristClosedCaption;

namespace CommonControls.Code.QCEye.Templates
{
    public class SubtitlesLanguageTaskSettings : TaskSettings
    {
        /// <summary>
        /// Each member maps to exactly one case in GetSCCFrameRateFromType; a new member needs a
        /// matching case there, or the lookup returns null.
        /// </summary>
        public enum enumSCCFrameRate
        {
            SCC23_98,
            SCC24_0,
            SCC25_0,
            SCC29_97_DETERMINE_FROM_FILE,
            SCC29_97_DROP_FRAME,
            SCC29_97_NON_DROP_FRAME,
            SCC30_0,
            SCC48_0,
            SCC50_0,
            SCC59_94,
            SCC60_0,
        }

        /// <summary>
        /// Reads SCC_FrameRate at call time, so the result tracks whatever the property currently
        /// holds.
        /// </summary>
        public SCCFrameRateData GetSCCFrameRateFromType()
        {
            return GetSCCFrameRateFromType(SCC_FrameRate);
        }

        /// <summary>
        /// Every declared member has a case; only a value outside the enum, such as a cast integer,
        /// leaves sccFrameRate null.
        /// </summary>
        private SCCFrameRateData GetSCCFrameRateFromType(enumSCCFrameRate SCCFrameRateType)
        {
            SCCFrameRateData sccFrameRate = null;
            switch (SCCFrameRateType)
            {
                // 23.976023976023978 is 24000/1001, the NTSC film rate, set as non-drop.
                case enumSCCFrameRate.SCC23_98:

                    sccFrameRate = new SCCFrameRateData()
                    {
                        dropFrame = false,
                        SCCFrameRate = 23.976023976023978
                    };
                    break;

                case enumSCCFrameRate.SCC24_0:

                    sccFrameRate = new SCCFrameRateData()
                    {
                        dropFrame = false,
                        SCCFrameRate = 24
                    };
                    break;

                case enumSCCFrameRate.SCC25_0:

                    sccFrameRate = new SCCFrameRateData()
                    {
                        dropFrame = false,
                        SCCFrameRate = 25
                    };
                    break;

                // Unlike every other case, this one leaves dropFrame unset, so it keeps
                // SCCFrameRateData's default.
                case enumSCCFrameRate.SCC29_97_DETERMINE_FROM_FILE:
                    sccFrameRate = new SCCFrameRateData()
                    {
                        SCCFrameRate = 29.97002997002997
                    };
                    break;

                // The rate is the same 30000/1001 as in the neighbouring cases; the three 29.97
                // choices differ only in the drop-frame flag.
                case enumSCCFrameRate.SCC29_97_DROP_FRAME:
                    sccFrameRate = new SCCFrameRateData()
                    {
                        dropFrame = true,
                        SCCFrameRate = 29.97002997002997
                    };
                    break;

                case enumSCCFrameRate.SCC29_97_NON_DROP_FRAME:
                    sccFrameRate = new SCCFrameRateData()
                    {
                        dropFrame = false,
                        SCCFrameRate = 29.97002997002997
                    };
                    break;

                case enumSCCFrameRate.SCC30_0:

                    sccFrameRate = new SCCFrameRateData()
                    {
                        dropFrame = false,
                        SCCFrameRate = 30
                    };
                    break;

                case enumSCCFrameRate.SCC48_0:

                    sccFrameRate = new SCCFrameRateData()
                    {
                        dropFrame = false,
                        SCCFrameRate = 48
                    };
                    break;

                case enumSCCFrameRate.SCC50_0:
                    sccFrameRate = new SCCFrameRateData()
                    {
                        dropFrame = false,
                        SCCFrameRate = 50
                    };
                    break;

                // 59.94005994005994 is 60000/1001, set as non-drop.
                case enumSCCFrameRate.SCC59_94:
                    sccFrameRate = new SCCFrameRateData()
                    {
                        dropFrame = false,
                        SCCFrameRate = 59.94005994005994
                    };
                    break;

                case enumSCCFrameRate.SCC60_0:
                    sccFrameRate = new SCCFrameRateData()
                    {
                        dropFrame = false,
                        SCCFrameRate = 60
                    };
                    break;

            }

            return sccFrameRate;
        }

        public bool PreProcess { get; set; }

        /// <summary>
        /// Two PAC code pages chosen together; the constructor sets both to Latin.
        /// </summary>
        public class PACCodePage
        {
            public AppSettings.Subtitle.PACSubtitleCodePage CodePage1 { get; set; }
            public AppSettings.Subtitle.PACSubtitleCodePage CodePage2 { get; set; }
        }
        public PACCodePage codePages { get; set; }

        public enumSCCFrameRate SCC_FrameRate { get; set; }

        /// <summary>
        /// Sets SCC_FrameRate to 29.97 non-drop and assigns a new PACCodePage, so codePages is not
        /// null right after construction.
        /// </summary>
        public SubtitlesLanguageTaskSettings()
        {
            SCC_FrameRate = enumSCCFrameRate.SCC29_97_NON_DROP_FRAME;

            codePages = new PACCodePage
            {
                CodePage1 = AppSettings.Subtitle.PACSubtitleCodePage.Latin,
                CodePage2 = AppSettings.Subtitle.PACSubtitleCodePage.Latin
            };
        }
    }
}
