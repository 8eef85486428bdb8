using SkiaSharp;

namespace Dorvorio.SubtitleEdit.Core.Common;

/// <summary>
/// One style of an ASS/SSA [V4+ Styles] (or [V4 Styles]) section.
/// </summary>
public class SsaStyle
{
    public string Name { get; set; } = "Default";
    public string FontName { get; set; } = "Arial";
    public decimal FontSize { get; set; } = 20;
    public SKColor Primary { get; set; } = SKColors.White;
    public SKColor Secondary { get; set; } = SKColors.Yellow;
    public SKColor Outline { get; set; } = SKColors.Black;
    public SKColor Background { get; set; } = SKColors.Black;
    public bool Bold { get; set; }
    public bool Italic { get; set; }
    public bool Underline { get; set; }
    public bool Strikeout { get; set; }
    public decimal ScaleX { get; set; } = 100;
    public decimal ScaleY { get; set; } = 100;
    public decimal Spacing { get; set; }
    public decimal Angle { get; set; }

    /// <summary>"1" outline and shadow, "3" opaque box, "4" box behind the whole event.</summary>
    public string BorderStyle { get; set; } = "1";
    public decimal OutlineWidth { get; set; } = 2;
    public decimal ShadowWidth { get; set; } = 2;

    /// <summary>Numpad alignment digit ("2" is bottom center).</summary>
    public string Alignment { get; set; } = "2";
    public int MarginLeft { get; set; } = 10;
    public int MarginRight { get; set; } = 10;
    public int MarginVertical { get; set; } = 10;
}
