using System.Collections.Generic;

namespace Dorvorio.SubtitleEdit.Features.Files.ExportDialogueList;

/// <summary>
/// Options for the Export Dialogue List dialog and the dialog list exporter.
/// </summary>
public sealed class DialogueListOptions
{
    /// <summary>
    /// Display format for the start/end timestamp columns.
    /// </summary>
    public DialogueListTimeCodeFormat TimeCodeFormat { get; set; }

    /// <summary>
    /// Selected columns, in the order they appear left-to-right.
    /// </summary>
    public List<DialogueListColumn> Columns { get; set; } = new();

    /// <summary>
    /// True to write subtitle line breaks inside each cell; false to flatten multiline values to a single line.
    /// </summary>
    public bool LineBreaksInCell { get; set; } = true;

    /// <summary>
    /// True to write a header row (the column names).
    /// </summary>
    public bool IncludeHeader { get; set; } = true;

    /// <summary>
    /// True to strip subtitle text formatting (italic, bold, etc.) for each cell.
    /// </summary>
    public bool RemoveFormatting { get; set; } = true;
}
