/*
 * Holds the OCR window captions as settable properties with English defaults.
 */
namespace Dorvorio.SubtitleEdit.Logic.Config.Language;

/// <summary>
/// Texts of the OCR windows.
/// </summary>
public class LanguageOcr
{
    public string DrawMode { get; set; } = "Draw mode";
    /// <summary>
    /// A full sentence, with no placeholders.
    /// </summary>
    public string NOcrDrawHelp { get; set; } = "Draw lines with the mouse: left button for foreground lines, right button for background lines";
    public string NOcrZoomIn { get; set; } = "Zoom in";
    public string NOcrZoomOut { get; set; } = "Zoom out";
}
