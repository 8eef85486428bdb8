using System;

namespace Dorvorio.SubtitleEdit.Features.Files.ExportDialogueList;

/// <summary>
/// One row of subtitle data prepared for the Export Dialogue List dialog's preview and for the exporter itself.
/// </summary>
public sealed record DialogueListRow(
    int Number,
    TimeSpan Start,
    TimeSpan End,
    string Text,
    string OriginalText,
    string Actor,
    string Style,
    int Layer,
    bool Forced);
