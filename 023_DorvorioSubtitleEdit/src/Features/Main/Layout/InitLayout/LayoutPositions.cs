namespace Dorvorio.SubtitleEdit.Features.Main.Layout.InitLayout;

/// <summary>
/// Saved positions of the main window's layout panes (kept in the appearance settings).
/// </summary>
public class LayoutPositions
{
}
