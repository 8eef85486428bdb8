using Dorvorio.SubtitleEdit.Controls.VideoPlayer;

namespace Dorvorio.SubtitleEdit.Features.Main.Layout;

public static class InitVideoPlayer
{
    /// <summary>The player engine factory; without an engine the control gets an <see cref="EmptyVideoPlayer"/>.</summary>
    public static Func<IVideoPlayer> CreatePlayer { get; set; } = () => new EmptyVideoPlayer();

    public static VideoPlayerControl MakeVideoPlayer()
    {
        return new VideoPlayerControl(CreatePlayer());
    }
}
