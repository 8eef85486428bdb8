/*
 * Holds user-interface text for the video tools as a flat set of settable, nullable string
 * properties, with no behavior of its own. Most properties start as null, and only the final group
 * starts with English sentences, so a fresh instance has readable text for those keys alone.
 * Nothing here reads, checks or formats the values.
 */
namespace Dorvorio.SubtitleEdit.Logic.Config.Language.Tools;

/// <summary>
/// Only the implicit parameterless constructor exists, so every new instance starts from the
/// initializer values below. Each property can then be replaced on its own without touching the
/// others.
/// </summary>
public class LanguageVideo
{
    /// <summary>
    /// From here down to VideoProperties, each initializer is an explicit null, so these keys have
    /// no built-in text. Reading one before it is assigned yields null, so any place that shows it
    /// needs a null check or its own fallback.
    /// </summary>
    public string? RemuxVideoSelectAudioTrackDotDotDot { get; set; } = null;

    public string? RemuxVideoFilesX { get; set; } = null;

    public string? RemuxVideoMixAudio { get; set; } = null;

    public string? RemuxVideoVolumePercent { get; set; } = null;

    public string? RemuxVideoVolumeX { get; set; } = null;

    public string? RemuxVideoFastStart { get; set; } = null;

    public string? RemuxVideoSubtitlesAs { get; set; } = null;

    public string? RemuxVideoSubtitlesAsTracks { get; set; } = null;

    public string? RemuxVideoSubtitlesAsCaptions { get; set; } = null;

    public string? RemuxVideoMp4CaptionsHint { get; set; } = null;

    public string? RemuxVideoMp4MaxTwoCaptionTracks { get; set; } = null;

    public string? RemuxVideoMp4CaptionsNeedH264X { get; set; } = null;

    public string? RemuxVideoCaptionOffset { get; set; } = null;

    public string? RemuxVideoCaptionOffsetHint { get; set; } = null;

    public string? EmbedSubtitlesDotDotDot { get; set; } = null;

    public string? SyncAudioTrackDotDotDot { get; set; } = null;

    public string? SyncAudioTrackTitle { get; set; } = null;

    public string? SyncAudioTrackAudioTrack { get; set; } = null;

    public string? SyncAudioTrackOffset { get; set; } = null;

    public string? SyncAudioTrackHint { get; set; } = null;

    public string? SyncAudioTrackPreviewNeedsMpv { get; set; } = null;

    public string? SyncAudioTrackNoAudio { get; set; } = null;

    public string? SyncAudioTrackSaveVideoDotDotDot { get; set; } = null;

    public string? SyncAudioTrackSaving { get; set; } = null;

    /// <summary>
    /// SyncToAudio keys appear in two places: this block, which starts as null, and the final
    /// block, which starts with English defaults. A maintainer adding a SyncToAudio key must decide
    /// which of the two behaviors it should get.
    /// </summary>
    public string? SyncToAudioDotDotDot { get; set; } = null;

    public string? SyncToAudioTitle { get; set; } = null;

    public string? SyncToAudioReference { get; set; } = null;

    public string? SyncToAudioReferenceAudio { get; set; } = null;

    public string? SyncToAudioReferenceSubtitle { get; set; } = null;

    public string? SyncToAudioPickReferenceSubtitle { get; set; } = null;

    public string? SyncToAudioNoReferenceSubtitle { get; set; } = null;

    public string? SyncToAudioMaxOffsetSeconds { get; set; } = null;

    public string? SyncToAudioTryFrameRates { get; set; } = null;

    public string? SyncToAudioResult { get; set; } = null;

    public string? SyncToAudioAnalyze { get; set; } = null;

    public string? SyncToAudioAnalyzing { get; set; } = null;

    /// <summary>
    /// Stage2 through Stage8 are seven separate properties, not a collection, so each has to be
    /// assigned and read by name; a loop cannot index them.
    /// </summary>
    public string? SyncToAudioStage2 { get; set; } = null;

    public string? SyncToAudioStage3 { get; set; } = null;

    public string? SyncToAudioStage4 { get; set; } = null;

    public string? SyncToAudioStage5 { get; set; } = null;

    public string? SyncToAudioStage6 { get; set; } = null;

    public string? SyncToAudioStage7 { get; set; } = null;

    public string? SyncToAudioStage8 { get; set; } = null;

    public string? SyncToAudioFrameRateErrorList { get; set; } = null;

    public string? SyncToAudioOffsetErrorList { get; set; } = null;

    public string? SyncToAudioOverlapStrength { get; set; } = null;

    public string? SyncToAudioOverlapStrengthList { get; set; } = null;

    public string? SyncToAudioOverlapStrengthOut { get; set; } = null;

    public string? SyncToAudioDurationMismatch { get; set; } = null;

    public string? SyncToAudioDurationMismatchOut { get; set; } = null;

    public string? SyncToAudioCpsBad { get; set; } = null;

    public string? SyncToAudioSnapIssues { get; set; } = null;

    public string? SyncToAudioMsInFirstBin { get; set; } = null;

    public string? SyncToAudioErrorListHeader { get; set; } = null;

    public string? SyncToAudioTargetFallback { get; set; } = null;

    public string? SyncToAudioUnknown { get; set; } = null;

    /// <summary>
    /// These keys mirror six SyncAudioTrack names (Title, AudioTrack, Offset, NoAudio, Saving,
    /// SaveVideoDotDotDot) and add Intro and SaveVideoOutFile. The two sets are independent
    /// properties, so text assigned to one set does not carry over to the other.
    /// </summary>
    public string? DesynchronizeAudioTrack { get; set; } = null;

    public string? DesynchronizeAudioTrackTitle { get; set; } = null;

    public string? DesynchronizeAudioTrackAudioTrack { get; set; } = null;

    public string? DesynchronizeAudioTrackOffset { get; set; } = null;

    public string? DesynchronizeAudioTrackIntro { get; set; } = null;

    public string? DesynchronizeAudioTrackNoAudio { get; set; } = null;

    public string? DesynchronizeAudioTrackSaving { get; set; } = null;

    public string? DesynchronizeAudioTrackSaveVideoDotDotDot { get; set; } = null;

    public string? DesynchronizeAudioTrackSaveVideoOutFile { get; set; } = null;

    public string? UseDaVinciToneMapping { get; set; } = null;

    public string? Align2HevcError { get; set; } = null;

    public string? VideoTrimmer { get; set; } = null;

    public string? VideoTrimmerClickToChoose { get; set; } = null;

    public string? VideoTrimmerSelection { get; set; } = null;

    public string? VideoTrimmerNone { get; set; } = null;

    /// <summary>
    /// Start and End each come with a matching Before/After pair of keys
    /// (SetStartBefore/SetStartAfter, SetEndBefore/SetEndAfter). Adding a key to one side without
    /// the other leaves the pairs uneven.
    /// </summary>
    public string? VideoTrimmerStart { get; set; } = null;

    public string? VideoTrimmerSetStartBefore { get; set; } = null;

    public string? VideoTrimmerSetStartAfter { get; set; } = null;

    public string? VideoTrimmerEnd { get; set; } = null;

    public string? VideoTrimmerSetEndBefore { get; set; } = null;

    public string? VideoTrimmerSetEndAfter { get; set; } = null;

    public string? VideoTrimmerZeroesHint { get; set; } = null;

    public string? VideoTrimmerDotDotDot { get; set; } = null;

    public string? VideoTrimmerSaveVideoAs { get; set; } = null;

    public string? VideoTrimmerSavedVideoAs { get; set; } = null;

    public string? VideoTrimmerPleaseSelectValidClip { get; set; } = null;

    public string? VideoTrimmerApproximateLengthAlert { get; set; } = null;

    public string? CutVideoWithFfmpeg { get; set; } = null;

    public string? NextFrame { get; set; } = null;

    public string? BurnInSubtitles { get; set; } = null;

    public string? BurnIn { get; set; } = null;

    public string? Videos { get; set; } = null;

    public string? NotLoaded { get; set; } = null;

    public string? TtsGoogleDiskCache { get; set; } = null;

    public string? SelectMediaFile { get; set; } = null;

    public string? SelectVideos { get; set; } = null;

    public string? SelectAllVideos { get; set; } = null;

    public string? AspectRatio { get; set; } = null;

    public string? CropSelectionXY { get; set; } = null;

    public string? CropSelection { get; set; } = null;

    public string? Save { get; set; } = null;

    public string? TooManyFiles { get; set; } = null;

    public string? CloseAlertApplyToAllRemaining { get; set; } = null;

    public string? PercentOfWindow { get; set; } = null;

    public string? SubStation { get; set; } = null;

    public string? BurnInTitle { get; set; } = null;

    public string? VideoProperties { get; set; } = null;

    /// <summary>
    /// From here to the end, each property starts with English text, so an unassigned instance
    /// still returns a usable sentence for these keys, unlike the null group above. If this type is
    /// filled by System.Text.Json, a key missing from the input keeps this initializer value, but
    /// an explicit JSON null replaces it with null.
    /// </summary>
    public string? SyncToAudioHint { get; set; } = "Finds the offset between the subtitle lines and the speech in the audio (or a reference subtitle)";

    public string? SyncToAudioLowConfidence { get; set; } = "Low confidence: check the result before applying it";

    public string? SyncToAudioNoLines { get; set; } = "The subtitle has no timed lines";

    public string? SyncToAudioNoSpeechFound { get; set; } = "No speech was found in the audio";

    public string? SyncToAudioNoWaveform { get; set; } = "No waveform: load a video with audio first";

    public string? SyncToAudioReferenceSubtitleEmpty { get; set; } = "The reference subtitle has no timed lines";

    /// <summary>
    /// The default holds a single {0} composite-format placeholder. Text supplied for this key
    /// should keep it, because String.Format with one argument fills exactly that slot.
    /// </summary>
    public string? SyncToAudioResultConfidenceX { get; set; } = "Confidence: {0}";

    /// <summary>
    /// This default has no braces, so String.Format returns it unchanged whatever arguments it is
    /// given.
    /// </summary>
    public string? SyncToAudioResultFrameRateUnchanged { get; set; } = "Frame rate unchanged";

    /// <summary>
    /// There are two placeholders here. For example, String.Format(text, 25, 23.976) yields "Frame
    /// rate changed from 25 to 23.976". A translation may move them within the sentence, but {0}
    /// must still mark the first argument and {1} the second.
    /// </summary>
    public string? SyncToAudioResultFrameRateXToY { get; set; } = "Frame rate changed from {0} to {1}";

    /// <summary>
    /// Like SyncToAudioResultConfidenceX, this default carries one {0} placeholder after its label,
    /// and replacement text should keep that placeholder.
    /// </summary>
    public string? SyncToAudioResultOffsetX { get; set; } = "Offset: {0}";
}
