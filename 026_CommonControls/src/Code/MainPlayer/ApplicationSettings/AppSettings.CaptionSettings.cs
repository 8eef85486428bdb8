namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    public partial class AppSettings
    {
        /// <summary>
        /// Live captions. The streams are the player's live subtitle formats, numbered as
        /// Subtitles.E_CCTYPES (NONE, CC1-CC4, Service_1-6, XDS, WST); the teletext kinds are the
        /// live track types the player reports (OP47 6, EN300472 7), which Subtitles compares with
        /// the same enum; a DVB track (type 8) is shown as bitmap subtitles (IMAGE).
        /// </summary>
        public class CaptionSettings
        {
            public enum LiveCaptionStreams
            {
                NoCaptionsFormat = -1,
                DefaultSubtitleFormat = 0,
                CaptionsStream1 = 0,
                CaptionsStream2 = 1,
                CaptionsStream3 = 2,
                CaptionsStream4 = 3,
                SubtitleStream1 = 4,
                SubtitleStream2 = 5,
                SubtitleStream3 = 6,
                SubtitleStream4 = 7,
                SubtitleStream5 = 8,
                SubtitleStream6 = 9,
                xDSStream1 = 10,
                Teletext = 11,
                TeletextSubtitles = 6,
                TeletextHearingImpaired = 7,
                MHEG5Subtitles = 16
            }
        }
    }
}
