namespace Dorvorio.SubtitleEdit.Logic;

/// <summary>
/// A view model that stops its timers and background work when its window closes.
/// </summary>
public interface IClosingCleanup
{
    void OnClosingCleanup();
}
