namespace Dorvorio.SubtitleEdit.Core.SubtitleFormats
{
    /// <summary>
    /// The player's name for Subtitle.SubtitleType values (see Subtitle.SUBTITLE_TYPE, whose
    /// numbers these are).
    /// </summary>
    public enum SubtitleType
    {
        Unknown = Logic.Subtitle.SUBTITLE_TYPE.Unknown,
    }
}
