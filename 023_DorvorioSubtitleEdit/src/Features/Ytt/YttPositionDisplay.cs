/*
 * Wraps a YTT window position as an editable row that raises change notifications. The constructor
 * stores a copy and fills the anchor and percent fields with defaults. Edits refresh the two
 * derived texts, and ToWindowPosition merges the edits back onto the stored copy.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Dorvorio.SubtitleEdit.Core.Common;
using Dorvorio.SubtitleEdit.Logic.Config;
using System.Globalization;

namespace Dorvorio.SubtitleEdit.Features.Ytt;

public partial class YttPositionDisplay : ObservableObject
{
    private readonly YttWindowPosition _original;

    public int Id { get; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Description))]
    [NotifyPropertyChangedFor(nameof(RealPositionText))]
    private int _anchorPointIndex;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Description))]
    [NotifyPropertyChangedFor(nameof(RealPositionText))]
    private decimal _horizontal;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Description))]
    [NotifyPropertyChangedFor(nameof(RealPositionText))]
    private decimal _vertical;

    [ObservableProperty]
    private int _usageCount;

    public YttPositionDisplay(YttWindowPosition wp)
    {
        _original = wp.Clone();
        Id = wp.Id;
        // An anchor that is null or outside 0–8 falls back to 7, so the starting index is valid
        // for AnchorPointNames.
        _anchorPointIndex = wp.AnchorPoint is >= 0 and <= 8 ? wp.AnchorPoint.Value : 7;
        // Missing percentages default to 50 horizontal and 100 vertical.
        _horizontal = wp.Horizontal ?? 50;
        _vertical = wp.Vertical ?? 100;
    }

    public string IdText => Id.ToString(CultureInfo.InvariantCulture);

    public string Description => $"{YttStylesViewModel.AnchorPointNames[AnchorPointIndex]}, {Horizontal:0}% / {Vertical:0}%";

    /// <summary>
    /// The casts truncate the decimals before GetRealPercent, so 49.9 becomes 49.
    /// </summary>
    public string RealPositionText => string.Format(CultureInfo.CurrentCulture, Se.Language.File.Ytt.RealPositionXY,
        YttWindowPosition.GetRealPercent((int)Horizontal), YttWindowPosition.GetRealPercent((int)Vertical));

    public YttWindowPosition ToWindowPosition()
    {
        // Starting from a clone keeps the fields this row does not edit and leaves _original as it
        // was for later calls.
        var wp = _original.Clone();
        wp.AnchorPoint = AnchorPointIndex;
        wp.Horizontal = (int)Horizontal;
        wp.Vertical = (int)Vertical;
        return wp;
    }

    /// <summary>
    /// Going through ToWindowPosition gives the new row the current edits under the given id.
    /// </summary>
    public YttPositionDisplay CloneWithId(int id)
    {
        var wp = ToWindowPosition();
        wp.Id = id;
        return new YttPositionDisplay(wp);
    }
}
