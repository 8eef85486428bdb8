using System;

namespace Dorvorio.SubtitleEdit.Logic;

/// <summary>
/// Groups of styles <see cref="EditorChrome.ApplyWindow"/> adds to a window.
/// </summary>
[Flags]
public enum EditorWindowStyles
{
    None = 0,
    TextFields = 1,
    FieldStates = 2,
    AutoComplete = 4,
    TimeCodes = 8,
    FadeDisabledPrimary = 16,
    CompactListRows = 32,
    Dialog = 64,
    Video = 128,
    VideoTool = 256,
}
