namespace Dorvorio.SubtitleEdit.Logic.Config;

/// <summary>
/// How time codes are shown: hh:mm:ss.ms, hh:mm:ss:ff, or frame numbers.
/// </summary>
public enum TimeCodeMode
{
    Time,
    Frames,
    FrameNumbers,
}
