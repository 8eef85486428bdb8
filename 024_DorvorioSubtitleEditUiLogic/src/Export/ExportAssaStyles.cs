/*
 * Builds a case-insensitive lookup of ASS/SSA styles from a script header and copies a chosen
 * style onto an ImageParameter for image export. FromHeader is the only way to create an instance.
 * It returns null unless the header names a styles section and yields at least one style, and
 * otherwise records the script resolution. Apply resolves the style through GetStyle and scales
 * font size, outline, shadow, spacing and vertical margin by image height over script height. It
 * scales horizontal margins by the width ratio. After construction an instance only reads its
 * fields.
 */
using Dorvorio.SubtitleEdit.Core.Common;
using Dorvorio.SubtitleEdit.Core.SubtitleFormats;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Dorvorio.SubtitleEdit.UiLogic.Export;

/// <summary>
/// Applies an ASS/SSA [V4+ Styles] definition to the export image parameters.
/// </summary>
public sealed class ExportAssaStyles
{
    /// <summary>
    /// These defaults are used together whenever the header does not give a positive width and
    /// height.
    /// </summary>
    private const int DefaultScriptWidth = 384;  // ASS spec default PlayResX
    private const int DefaultScriptHeight = 288; // ASS spec default PlayResY

    private readonly Dictionary<string, SsaStyle> _styles;
    private readonly SsaStyle _fallback;
    private readonly int _scriptWidth;
    private readonly int _scriptHeight;

    private ExportAssaStyles(List<SsaStyle> styles, int scriptWidth, int scriptHeight)
    {
        // With TryAdd, the first style wins when trimmed names repeat in any case, and later
        // duplicates are ignored.
        _styles = new Dictionary<string, SsaStyle>(StringComparer.OrdinalIgnoreCase);
        foreach (var style in styles)
        {
            _styles.TryAdd(style.Name.Trim(), style);
        }

        // The fallback is the style named Default in any case, otherwise the first listed style.
        // styles[0] needs a non-empty list, which FromHeader ensures.
        _fallback = _styles.TryGetValue("Default", out var first) ? first : styles[0];

        // Both dimensions must be positive. If either is zero or negative, both defaults apply, so
        // a header value is never paired with a default.
        if (scriptWidth > 0 && scriptHeight > 0)
        {
            _scriptWidth = scriptWidth;
            _scriptHeight = scriptHeight;
        }
        else
        {
            _scriptWidth = DefaultScriptWidth;
            _scriptHeight = DefaultScriptHeight;
        }
    }

    /// <summary>
    /// Creates a style set from the ASS header (contains a [V4+ Styles] section),
    /// or null when no ASS styles are defined.
    /// </summary>
    public static ExportAssaStyles? FromHeader(string? header)
    {
        // The && binds tighter than ||, so either section marker is enough to continue.
        if (string.IsNullOrEmpty(header) ||
            !header.Contains("[V4+ Styles]", StringComparison.OrdinalIgnoreCase) &&
            !header.Contains("[V4 Styles]", StringComparison.OrdinalIgnoreCase))
        {
            return null;
        }

        var styles = AdvancedSubStationAlpha.GetSsaStylesFromHeader(header);
        if (styles.Count == 0)
        {
            return null;
        }

        var (scriptWidth, scriptHeight) = ExportTextTags.GetScriptResolution(header);

        return new ExportAssaStyles(styles, scriptWidth, scriptHeight);
    }

    public bool HasStyle(string? name)
    {
        // Trimming comes before stripping leading asterisks, so " *Default" resolves to Default. A
        // null or empty key gives false.
        var key = name?.Trim().TrimStart('*');
        return !string.IsNullOrEmpty(key) && _styles.ContainsKey(key);
    }

    public SsaStyle GetStyle(string? name)
    {
        var key = name?.Trim().TrimStart('*');
        // Unknown, null or empty names return the fallback instead of failing.
        return !string.IsNullOrEmpty(key) && _styles.TryGetValue(key, out var style) ? style : _fallback;
    }

    /// <summary>
    /// Applies the named style to the image parameters. Sizes are scaled from script to image resolution.
    /// Line margins (zero means unset) take precedence over the style margins.
    /// </summary>
    public void Apply(ImageParameter ip, string? styleName, string text, string? marginLeft = null, string? marginRight = null, string? marginVertical = null)
    {
        var style = GetStyle(styleName);
        // Each scale is image size over script size, e.g. 1920 over 384 gives 5.0. A non-positive
        // image size leaves the scale at 1.0.
        var widthScale = ip.ScreenWidth > 0 ? (double)ip.ScreenWidth / _scriptWidth : 1.0;
        var heightScale = ip.ScreenHeight > 0 ? (double)ip.ScreenHeight / _scriptHeight : 1.0;

        ip.FontName = style.FontName;
        ip.FontSize = (float)((double)style.FontSize * heightScale);
        ip.IsBold = style.Bold;
        ip.FontColor = style.Primary;
        ip.OutlineColor = style.Outline;
        ip.ShadowColor = style.Background;
        ip.OutlineWidth = (double)style.OutlineWidth * heightScale;
        ip.ShadowWidth = (double)style.ShadowWidth * heightScale;
        ip.IsItalic = style.Italic;
        ip.IsUnderline = style.Underline;
        ip.IsStrikeout = style.Strikeout;
        ip.BoxType = ExportBoxType.None;
        // Border styles 3 and 4 draw a box in place of an outline: 3 fills with the outline
        // colour, 4 with the background colour. Padding is the scaled outline width rounded away
        // from zero (2.5 gives 3). Outline and shadow are then zeroed.
        if (style.BorderStyle == "3" || style.BorderStyle == "4")
        {
            var padding = (int)Math.Round(ip.OutlineWidth, MidpointRounding.AwayFromZero);
            ip.BoxType = style.BorderStyle == "3" ? ExportBoxType.StringRectangle : ExportBoxType.GapRectangle;
            ip.BackgroundColor = style.BorderStyle == "3" ? style.Outline : style.Background;
            ip.BackgroundCornerRadius = 0;
            ip.BoxPaddingLeft = padding;
            ip.BoxPaddingRight = padding;
            ip.BoxPaddingTop = padding;
            ip.BoxPaddingBottom = padding;
            ip.OutlineWidth = 0;
            ip.ShadowWidth = 0;
        }

        // Only the first alignment character is read. Empty alignment falls back to bottom centre,
        // and GetAlignment may replace the result from tags in the text.
        var styleAlignment = string.IsNullOrEmpty(style.Alignment)
            ? ExportAlignment.BottomCenter
            : ExportTextTags.FromDigit(style.Alignment[0], ExportAlignment.BottomCenter);
        ip.Alignment = ExportTextTags.GetAlignment(text, styleAlignment);
        ip.ContentAlignment = ExportContentAlignment.FromAlignment;

        // Explicit per-line margins (ASS event fields) override the style
        var left = Margin(marginLeft, style.MarginLeft) * widthScale;
        var right = Margin(marginRight, style.MarginRight) * widthScale;
        // Left alignments use the left margin, right alignments the right one, and others use the
        // average: left 10 and right 30 at scale 1 give 20.
        ip.LeftRightMargin = (int)Math.Round(ip.Alignment switch
        {
            ExportAlignment.TopLeft or ExportAlignment.MiddleLeft or ExportAlignment.BottomLeft => left,
            ExportAlignment.TopRight or ExportAlignment.MiddleRight or ExportAlignment.BottomRight => right,
            _ => (left + right) / 2.0,
        }, MidpointRounding.AwayFromZero);
        ip.BottomTopMargin = (int)Math.Round(Margin(marginVertical, style.MarginVertical) * heightScale, MidpointRounding.AwayFromZero);

        ip.TagScaleX = (float)style.ScaleX;
        ip.TagScaleY = (float)style.ScaleY;
        // Zero spacing stays null rather than a scaled zero.
        ip.TagLetterSpacing = style.Spacing != 0 ? (float)((double)style.Spacing * heightScale) : null;
        ip.TagRotation = (float)style.Angle;
        ip.TagFontSizeScale = (float)heightScale;
    }

    /// <summary>
    /// Returns the line margin when given (zero means unset), otherwise the style margin.
    /// </summary>
    private static int Margin(string? lineMargin, int styleMargin)
    {
        // "5" gives 5, while "0", "-3", "abc" or null all give the style margin.
        return int.TryParse(lineMargin, NumberStyles.Integer, CultureInfo.InvariantCulture, out var value) && value > 0 ? value : styleMargin;
    }

    /// <summary>
    /// Reports the resolution in use, which may be the defaults.
    /// </summary>
    public (int ScriptWidth, int ScriptHeight) ScriptResolution => (_scriptWidth, _scriptHeight);
}
