namespace CommonControls.Code.MainPlayer.Data
{
    public partial class AXPlayerController
    {
        /// <summary>
        /// Live subtitle formats handed to the player (LiveSubtitlesFormat), by the index of
        /// Subtitles.E_CCTYPES: captions start at CC1, teletext is WST (11, as
        /// Subtitles.SelectLiveSubtitleFormat(11) selects it) and bitmap subtitles shown on screen
        /// (DVB tracks) are IMAGE.
        /// </summary>
        public enum enumSubtitlesFormat
        {
            CLOSED_CAPTIONS = 0,
            TELETEXT = 11,
            ON_SCREEN_DISPLAY = 16
        }
    }
}
