using System.Collections.Generic;

namespace Dorvorio.SubtitleEdit.Logic.Config;

/// <summary>
/// A keyboard shortcut of the settings file.
/// </summary>
public class SeShortCut
{
}

/// <summary>
/// A user-made shortcut: named steps run one after another in the window named by <see cref="ActiveIn"/>.
/// </summary>
public class SeCustomShortcut
{
    public string Name { get; set; } = string.Empty;
    public List<SeCustomShortcutStep> Steps { get; set; } = new();
    public string ActiveIn { get; set; } = string.Empty;
}

/// <summary>
/// One step of a custom shortcut: an action, a text to insert at a position, or a find and replace.
/// </summary>
public class SeCustomShortcutStep
{
    public string Type { get; set; } = string.Empty;
    public string ActionName { get; set; } = string.Empty;
    public string Text { get; set; } = string.Empty;
    public string Position { get; set; } = string.Empty;
    public string Find { get; set; } = string.Empty;
    public string ReplaceWith { get; set; } = string.Empty;
    public bool UseRegex { get; set; }
    public bool CaseSensitive { get; set; }
}

/// <summary>
/// Settings of the batch convert window, saved in a file of their own.
/// </summary>
public class SeBatchConvert
{
}
