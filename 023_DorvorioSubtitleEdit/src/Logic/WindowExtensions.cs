namespace Dorvorio.SubtitleEdit.Logic;

public static class WindowExtensions
{
    /// <summary>Adds the editor's style groups to the window (see <see cref="EditorChrome.ApplyWindow"/>).</summary>
    public static void ApplyWindow(this Window window, EditorWindowStyles styles)
    {
        EditorChrome.ApplyWindow(window, styles);
    }

    /// <summary>Shows <paramref name="dialog"/> as a modal dialog of the window and waits for it to close.</summary>
    public static Task ShowModalAsync(this Window owner, Window dialog)
    {
        return dialog.ShowDialog(owner);
    }
}
