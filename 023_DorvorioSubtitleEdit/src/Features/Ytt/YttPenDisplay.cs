/*
 * Wraps a YttPen as an editable, observable set of flags and values for the UI, filling absent pen
 * fields with defaults when constructed. Changing a property raises change notifications, and most
 * properties also refresh the derived Description and RealSizeText strings. ToPen writes the
 * edited values back onto a copy of the pen snapshot taken at construction. Fields still at their
 * default and unset in that snapshot stay null, so an unchanged pen round-trips without gaining
 * explicit values.
 */
using Avalonia.Media;
using CommunityToolkit.Mvvm.ComponentModel;
using Dorvorio.SubtitleEdit.Core.Common;
using Dorvorio.SubtitleEdit.Logic.Config;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace Dorvorio.SubtitleEdit.Features.Ytt;

public partial class YttPenDisplay : ObservableObject
{
    /// <summary>
    /// Snapshot kept so ToPen can carry over pen fields this class does not edit, and tell explicit
    /// false, zero or default values apart from unset ones.
    /// </summary>
    private readonly YttPen _original;

    public int Id { get; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Description))]
    private bool _bold;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Description))]
    private bool _italic;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Description))]
    private bool _underline;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Description))]
    private bool _useForeColor;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Description))]
    private Color _foreColor;

    [ObservableProperty]
    private decimal _foreOpacity;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Description))]
    private bool _useBackColor;

    [ObservableProperty]
    private Color _backColor;

    [ObservableProperty]
    private decimal _backOpacity;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Description))]
    private int _edgeTypeIndex;

    [ObservableProperty]
    private bool _useEdgeColor;

    [ObservableProperty]
    private Color _edgeColor;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Description))]
    private int _fontStyleIndex;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(RealSizeText))]
    [NotifyPropertyChangedFor(nameof(Description))]
    private decimal _size;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Description))]
    private int _offsetIndex;

    [ObservableProperty]
    private int _usageCount;

    public string IdText => Id.ToString(CultureInfo.InvariantCulture);

    public string RealSizeText => string.Format(
        Se.Language.File.Ytt.RealSizeX,
        Math.Round(YttPen.GetRealScale((int)Size) * 100));

    public string Description
    {
        get
        {
            var parts = new List<string>();
            if (Bold) parts.Add(Se.Language.General.Bold);
            if (Italic) parts.Add(Se.Language.General.Italic);
            if (Underline) parts.Add(Se.Language.General.Underline);
            if (UseForeColor) parts.Add(ToHtml(ForeColor));
            if (UseBackColor) parts.Add(Se.Language.File.Ytt.BackgroundColor.ToLowerInvariant());
            // Index 0 means no edge; the constructor only keeps edge types 1 to 4.
            if (EdgeTypeIndex > 0) parts.Add(YttStylesViewModel.EdgeTypeNames[EdgeTypeIndex].ToLowerInvariant());
            if (FontStyleIndex > 0) parts.Add(YttPen.FontStyleNames[FontStyleIndex]);
            // The cast truncates, so a Size of 100.7 counts as the default 100 and adds nothing.
            if ((int)Size != 100) parts.Add("sz " + ((int)Size).ToString(CultureInfo.InvariantCulture));
            // Offset 1 is the default, as the constructor falls back to 1.
            if (OffsetIndex != 1) parts.Add(YttStylesViewModel.OffsetNames[OffsetIndex].ToLowerInvariant());
            return parts.Count > 0 ? string.Join(", ", parts) : Se.Language.File.Ytt.Default;
        }
    }

    public YttPenDisplay(YttPen pen)
    {
        _original = pen.Clone();
        Id = pen.Id;
        Bold = pen.Bold == true;
        Italic = pen.Italic == true;
        Underline = pen.Underline == true;
        // Either a colour or an opacity alone turns the fore colour on; the missing half then
        // takes its default, white or 254.
        UseForeColor = pen.ForeColor != null || pen.ForeOpacity != null;
        ForeColor = ParseColor(pen.ForeColor, "#FFFFFF");
        ForeOpacity = pen.ForeOpacity ?? 254;
        UseBackColor = pen.BackColor != null || pen.BackOpacity != null;
        BackColor = ParseColor(pen.BackColor, "#080808");
        BackOpacity = pen.BackOpacity ?? 192;
        EdgeTypeIndex = pen.EdgeType is >= 1 and <= 4 ? pen.EdgeType.Value : 0;
        UseEdgeColor = pen.EdgeColor != null;
        EdgeColor = ParseColor(pen.EdgeColor, "#222222");
        FontStyleIndex = pen.FontStyle is >= 0 and <= 7 ? pen.FontStyle.Value : 0;
        Size = pen.Size ?? 100;
        OffsetIndex = pen.Offset is >= 0 and <= 2 ? pen.Offset.Value : 1;
    }

    public YttPen ToPen()
    {
        var pen = _original.Clone();
        // Checked gives true; unchecked keeps an explicit false from the original and otherwise
        // gives null, so an untouched unset flag stays unset.
        pen.Bold = Bold ? true : _original.Bold == false ? false : null;
        pen.Italic = Italic ? true : _original.Italic == false ? false : null;
        pen.Underline = Underline ? true : _original.Underline == false ? false : null;
        // Turning the colour off clears both colour and opacity together.
        pen.ForeColor = UseForeColor ? ToHtml(ForeColor) : null;
        pen.ForeOpacity = UseForeColor ? (int)ForeOpacity : null;
        pen.BackColor = UseBackColor ? ToHtml(BackColor) : null;
        pen.BackOpacity = UseBackColor ? (int)BackOpacity : null;
        pen.EdgeType = EdgeTypeIndex > 0 ? EdgeTypeIndex : null;
        // The edge colour is written only when an edge type is also set.
        pen.EdgeColor = EdgeTypeIndex > 0 && UseEdgeColor ? ToHtml(EdgeColor) : null;
        // Zero is kept only when the original had an explicit 0.
        pen.FontStyle = FontStyleIndex > 0 ? FontStyleIndex : (_original.FontStyle == 0 ? 0 : null);
        // Size 100 with an unset original gives null, while an original explicit 100 stays 100.
        pen.Size = (int)Size == 100 && _original.Size == null ? null : (int)Size;
        pen.Offset = OffsetIndex == 1 && _original.Offset == null ? null : OffsetIndex;
        return pen;
    }

    public YttPenDisplay CloneWithId(int id)
    {
        // Going through ToPen gives the copy the current edits plus the original's unedited
        // fields.
        var pen = ToPen();
        pen.Id = id;
        return new YttPenDisplay(pen);
    }

    internal static Color ParseColor(string? html, string fallback)
    {
        // A null or unparsable value falls back to the given default colour.
        return Color.TryParse(html ?? fallback, out var color) ? color : Color.Parse(fallback);
    }

    /// <summary>
    /// Alpha is dropped; opacity is carried in the separate opacity properties.
    /// </summary>
    internal static string ToHtml(Color c) => $"#{c.R:X2}{c.G:X2}{c.B:X2}";
}
