/*
 * Holds the choices for how subtitles are shown: Time, TCR or CTC.
 */
namespace CommonControls.Controls.MainPlayer.Options.Pages {
    public enum ShowSubtitlesAs {
        Time,
        TCR,
        CTC
    }
}
