namespace Dorvorio.SubtitleEdit.Features.Files.ExportDialogueList;

/// <summary>
/// A column of the exported dialogue list.
/// </summary>
public enum DialogueListColumn
{
    Number,
    Start,
    End,
    Duration,
    Gap,
    Text,
    OriginalText,
    Actor,
    Style,
    Layer,
    Forced,
    Cps,
    Wpm,
    Characters,
}

/// <summary>
/// How time columns are written: hh:mm:ss,mmm, seconds as a number, or hh:mm:ss:ff time code.
/// </summary>
public enum DialogueListTimeCodeFormat
{
    Milliseconds,
    Seconds,
    Frames,
}
