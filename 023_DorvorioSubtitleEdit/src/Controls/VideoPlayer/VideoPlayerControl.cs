namespace Dorvorio.SubtitleEdit.Controls.VideoPlayer;

/// <summary>An audio track as the player numbers it, with the ffmpeg stream index it comes from.</summary>
public sealed record VideoPlayerAudioTrack(int Id, int FfIndex, string Title);

/// <summary>
/// The video player engine behind <see cref="VideoPlayerControl"/> (mpv in the editor).
/// </summary>
public interface IVideoPlayer
{
    string FileName { get; }

    /// <summary>Whether audio can be delayed against the video while playing.</summary>
    bool SupportsAudioDelay { get; }

    Task Open(string fileName);
    void Pause();
    void CloseFile();
    double Position { get; set; }
    IReadOnlyList<VideoPlayerAudioTrack> GetAudioTracks();
    void SetAudioTrack(int id);
    void SetAudioDelay(double seconds);
}

/// <summary>
/// A player that plays nothing: it keeps the file, position, track and delay it is given. It stands in where
/// no engine is loaded.
/// </summary>
public class EmptyVideoPlayer : IVideoPlayer
{
    public string FileName { get; private set; } = string.Empty;
    public bool IsPaused { get; private set; } = true;
    public bool SupportsAudioDelay => false;
    public double Position { get; set; }
    public int AudioTrackId { get; private set; }
    public double AudioDelaySeconds { get; private set; }

    public Task Open(string fileName)
    {
        FileName = fileName;
        Position = 0;
        return Task.CompletedTask;
    }

    public void Pause() => IsPaused = true;

    public void CloseFile()
    {
        FileName = string.Empty;
        IsPaused = true;
    }

    public IReadOnlyList<VideoPlayerAudioTrack> GetAudioTracks() => Array.Empty<VideoPlayerAudioTrack>();

    public void SetAudioTrack(int id) => AudioTrackId = id;

    public void SetAudioDelay(double seconds) => AudioDelaySeconds = seconds;
}

/// <summary>
/// The video display with its player engine.
/// </summary>
public class VideoPlayerControl : ContentControl
{
    private readonly TaskCompletionSource _ready = new(TaskCreationOptions.RunContinuationsAsynchronously);

    public VideoPlayerControl(IVideoPlayer videoPlayer)
    {
        VideoPlayer = videoPlayer;
        Background = Brushes.Black;
    }

    protected override Type StyleKeyOverride => typeof(ContentControl);

    public IVideoPlayer VideoPlayer { get; private set; }

    /// <summary>Whether the full screen button is shown.</summary>
    public bool FullScreenIsVisible { get; set; } = true;

    public bool IsDisposed { get; private set; }

    [Obsolete("Open through the player and wait with WaitForPlayersReadyAsync.")]
    public async Task Open(string fileName, double startPositionSeconds)
    {
        await VideoPlayer.Open(fileName);
        VideoPlayer.Position = startPositionSeconds;
        _ready.TrySetResult();
    }

    /// <summary>Waits until the opened file is ready, at most <paramref name="timeoutMilliseconds"/>.</summary>
    public async Task WaitForPlayersReadyAsync(int timeoutMilliseconds)
    {
        await Task.WhenAny(_ready.Task, Task.Delay(timeoutMilliseconds));
    }

    public void CloseAndDisposePlayer()
    {
        VideoPlayer.CloseFile();
        (VideoPlayer as IDisposable)?.Dispose();
        IsDisposed = true;
    }
}
