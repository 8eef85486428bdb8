namespace Dorvorio.SubtitleEdit.Logic.Config;

/// <summary>
/// Settings of the synchronization windows.
/// </summary>
public class SeSynchronization
{
    /// <summary>Largest offset, in seconds, sync to audio searches for.</summary>
    public int SyncToAudioMaxOffsetSeconds { get; set; } = 120;

    /// <summary>Whether sync to audio also tries the common frame rate changes.</summary>
    public bool SyncToAudioTryFrameRates { get; set; } = true;
}
