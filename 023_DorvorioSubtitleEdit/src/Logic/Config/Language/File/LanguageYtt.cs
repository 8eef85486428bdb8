/*
 * Holds the captions of the timed text styles window as settable properties with English defaults.
 * Names ending in X, or in X and Y, contain composite format placeholders that the caller fills
 * with string.Format; the other captions are used as they are.
 */
namespace Dorvorio.SubtitleEdit.Logic.Config.Language.File;

/// <summary>
/// Texts of the YouTube timed text (YTT) styles window.
/// </summary>
public class LanguageYtt
{
    public string AnchorPoint { get; set; } = "Anchor point";
    public string BackgroundColor { get; set; } = "Background color";
    public string Center { get; set; } = "Center";
    public string ColumnsRightToLeft { get; set; } = "Columns right to left";
    public string Default { get; set; } = "Default";
    public string Edge { get; set; } = "Edge";
    public string EdgeBevel { get; set; } = "Edge bevel";
    public string EdgeGlow { get; set; } = "Edge glow";
    public string EdgeHardShadow { get; set; } = "Edge hard shadow";
    public string EdgeNone { get; set; } = "Edge none";
    public string EdgeSoftShadow { get; set; } = "Edge soft shadow";
    public string FontStyle { get; set; } = "Font style";
    public string Horizontal { get; set; } = "Horizontal";
    public string Justify { get; set; } = "Justify";
    public string Left { get; set; } = "Left";
    public string LeftToRight { get; set; } = "Left to right";
    public string Normal { get; set; } = "Normal";
    public string Offset { get; set; } = "Offset";
    public string Opacity { get; set; } = "Opacity";
    /// <summary>
    /// {0} is filled in, so Format(PenX, 2) gives "Pen 2".
    /// </summary>
    public string PenX { get; set; } = "Pen {0}";
    public string Pens { get; set; } = "Pens";
    /// <summary>
    /// Two placeholders, each followed by a literal percent sign: Format(RealPositionXY, 50, 90)
    /// gives "Real position 50% x 90%".
    /// </summary>
    public string RealPositionXY { get; set; } = "Real position {0}% x {1}%";
    /// <summary>
    /// Format(RealSizeX, 80) gives "Real size 80%".
    /// </summary>
    public string RealSizeX { get; set; } = "Real size {0}%";
    public string Right { get; set; } = "Right";
    public string RightToLeft { get; set; } = "Right to left";
    public string Size { get; set; } = "Size";
    /// <summary>
    /// {0} is filled with one value after the dash.
    /// </summary>
    public string StylesTitleX { get; set; } = "YouTube timed text styles - {0}";
    public string Subscript { get; set; } = "Subscript";
    public string Superscript { get; set; } = "Superscript";
    public string TextColor { get; set; } = "Text color";
    public string TextDirection { get; set; } = "Text direction";
    public string Vertical { get; set; } = "Vertical";
    public string VerticalRotated { get; set; } = "Vertical rotated";
    public string VerticalUpright { get; set; } = "Vertical upright";
    public string WindowOpacity { get; set; } = "Window opacity";
    public string WindowPosition { get; set; } = "Window position";
    /// <summary>
    /// Like PenX, Format(WindowPositionX, 1) gives "Window position 1".
    /// </summary>
    public string WindowPositionX { get; set; } = "Window position {0}";
    public string WindowPositions { get; set; } = "Window positions";
    public string WindowStyle { get; set; } = "Window style";
    public string WindowStyles { get; set; } = "Window styles";
}
