/*
 * Lists nine task kinds, from AUDIO_LOUDNESS to INSIGHTS, with implicit values 0 through 8.
 */
namespace CommonControls.Code.QCEye.Templates {
    public enum TaskType {
        AUDIO_LOUDNESS,COLOR_BARS,DIGITAL_SLATES,ASSET_METADATA,PHOTOSENSITIVITY_EPILEPSY,AUDIO_LANGUAGE,SUBTITLES_LANGUAGE,SILENCE,INSIGHTS
    }
}
