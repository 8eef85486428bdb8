/*
 * Describes one subtitle line to be drawn as an image and how to place it on screen.
 * ImageParameter holds settable values whose defaults are white 48-point Arial with a black
 * outline 2 wide, bottom-centred on a 1920×1080 screen with 10 px margins; the enums name the box
 * style, the nine anchor positions and the text alignment within the image.
 */
using SkiaSharp;
using System;

namespace Dorvorio.SubtitleEdit.UiLogic.Export;

/// <summary>
/// None leaves the image background transparent in the DCinema export; the other box types fill it
/// with BackgroundColor.
/// </summary>
public enum ExportBoxType
{
    None,
    StringRectangle,
    GapRectangle,
}

/// <summary>
/// The name gives the vertical part first, then the horizontal part, and the DCinema export splits
/// it into its Valign and Halign.
/// </summary>
public enum ExportAlignment
{
    TopLeft,
    TopCenter,
    TopRight,
    MiddleLeft,
    MiddleCenter,
    MiddleRight,
    BottomLeft,
    BottomCenter,
    BottomRight,
}

public enum ExportContentAlignment
{
    FromAlignment,
    Left,
    Center,
    Right,
}

/// <summary>
/// One subtitle line to export as an image, with the look it is drawn with.
/// </summary>
public class ImageParameter
{
    public string Text { get; set; } = string.Empty;
    public TimeSpan StartTime { get; set; }
    public TimeSpan EndTime { get; set; }
    /// <summary>
    /// The screen size is the base for the margin percentages, so a value of 0 or less makes those
    /// positions 0.
    /// </summary>
    public int ScreenWidth { get; set; } = 1920;
    public int ScreenHeight { get; set; } = 1080;
    public string FontName { get; set; } = "Arial";
    public float FontSize { get; set; } = 48;
    public bool IsBold { get; set; }
    public bool IsItalic { get; set; }
    public bool IsUnderline { get; set; }
    public bool IsStrikeout { get; set; }
    public SKColor FontColor { get; set; } = SKColors.White;
    public SKColor OutlineColor { get; set; } = SKColors.Black;
    public SKColor ShadowColor { get; set; } = SKColors.Black;
    public SKColor BackgroundColor { get; set; } = SKColors.Transparent;
    public double OutlineWidth { get; set; } = 2;
    public double ShadowWidth { get; set; }
    public ExportBoxType BoxType { get; set; }
    public int BackgroundCornerRadius { get; set; }
    public int BoxPaddingLeft { get; set; }
    public int BoxPaddingRight { get; set; }
    public int BoxPaddingTop { get; set; }
    public int BoxPaddingBottom { get; set; }
    public ExportAlignment Alignment { get; set; } = ExportAlignment.BottomCenter;
    public ExportContentAlignment ContentAlignment { get; set; }
    /// <summary>
    /// Both margins are in pixels of the screen size above.
    /// </summary>
    public int LeftRightMargin { get; set; } = 10;
    public int BottomTopMargin { get; set; } = 10;
    public float TagScaleX { get; set; } = 100;
    public float TagScaleY { get; set; } = 100;
    public float? TagLetterSpacing { get; set; }
    public float TagRotation { get; set; }
    public float TagFontSizeScale { get; set; } = 1;
}
