/*
 * Holds captions used across many windows as settable properties with English defaults. Names
 * ending in X, or in X and Y, contain composite format placeholders. Several defaults, such as
 * DiscardChangesTitle and OpenSubtitleFileTitle, are just the property name split into words.
 */
namespace Dorvorio.SubtitleEdit.Logic.Config.Language;

/// <summary>
/// Texts shared by many windows, English by default; a language file replaces them.
/// </summary>
public class LanguageGeneral
{
    public string Add { get; set; } = "Add";
    public string All { get; set; } = "All";
    public string Apply { get; set; } = "Apply";
    public string Bold { get; set; } = "Bold";
    /// <summary>
    /// Six of the nine screen positions, bottom, middle and top crossed with left, center and
    /// right, are spread through the alphabetical list.
    /// </summary>
    public string BottomCenter { get; set; } = "Bottom center";
    public string BottomLeft { get; set; } = "Bottom left";
    public string BottomRight { get; set; } = "Bottom right";
    public string CaseSensitive { get; set; } = "Case sensitive";
    public string Color { get; set; } = "Color";
    /// <summary>
    /// {0} is the file and {1} the error, which goes on its own line because of the \n. For
    /// example, Format(CouldNotSaveFileXErrorY, "a.srt", "Access denied") gives two lines.
    /// </summary>
    public string CouldNotSaveFileXErrorY { get; set; } = "Could not save file {0}\n{1}";
    public string Delete { get; set; } = "Delete";
    public string Description { get; set; } = "Description";
    /// <summary>
    /// The default is the property name spelled out, not a finished sentence.
    /// </summary>
    public string DiscardChangesTitle { get; set; } = "Discard changes title";
    public string Download { get; set; } = "Download";
    public string Duplicate { get; set; } = "Duplicate";
    public string Duration { get; set; } = "Duration";
    public string Enabled { get; set; } = "Enabled";
    public string Error { get; set; } = "Error";
    public string FileSaved { get; set; } = "File saved";
    /// <summary>
    /// {0} is filled with one value, such as a path passed to string.Format.
    /// </summary>
    public string FileSavedToX { get; set; } = "File saved to {0}";
    public string Filter { get; set; } = "Filter";
    public string Font { get; set; } = "Font";
    public string Help { get; set; } = "Help";
    public string Id { get; set; } = "Id";
    public string InstallFolder { get; set; } = "Install folder";
    public string Italic { get; set; } = "Italic";
    public string MiddleCenter { get; set; } = "Middle center";
    public string MiddleLeft { get; set; } = "Middle left";
    public string MiddleRight { get; set; } = "Middle right";
    public string MoveDown { get; set; } = "Move down";
    public string MoveUp { get; set; } = "Move up";
    public string Name { get; set; } = "Name";
    public string New { get; set; } = "New";
    public string None { get; set; } = "None";
    public string OpenContainingFolder { get; set; } = "Open containing folder";
    /// <summary>
    /// Like DiscardChangesTitle, the default is the property name in words.
    /// </summary>
    public string OpenSubtitleFileTitle { get; set; } = "Open subtitle file title";
    public string Options { get; set; } = "Options";
    public string Preview { get; set; } = "Preview";
    public string RegularExpression { get; set; } = "Regular expression";
    public string Remove { get; set; } = "Remove";
    public string ReplaceWith { get; set; } = "Replace with";
    public string Reset { get; set; } = "Reset";
    public string Retry { get; set; } = "Retry";
    public string Rules { get; set; } = "Rules";
    public string SampleText { get; set; } = "Sample text";
    public string Search { get; set; } = "Search";
    public string Seconds { get; set; } = "Seconds";
    public string Settings { get; set; } = "Settings";
    public string Styles { get; set; } = "Styles";
    public string TopCenter { get; set; } = "Top center";
    public string TopLeft { get; set; } = "Top left";
    public string TopRight { get; set; } = "Top right";
    public string Underline { get; set; } = "Underline";
    public string Usages { get; set; } = "Usages";
}
