using System.Timers;

namespace Dorvorio.SubtitleEdit.Logic;

public static class TimerExtensions
{
    /// <summary>Stops the timer, detaches <paramref name="handler"/> and disposes it.</summary>
    public static void StopAndDispose(this System.Timers.Timer timer, ElapsedEventHandler handler)
    {
        timer.Stop();
        timer.Elapsed -= handler;
        timer.Dispose();
    }
}
