/*
 * Wraps a YTT window style as an editable row that raises change notifications, and converts it
 * back. Justify and print direction become list indexes shifted up by one, with index 0 meaning
 * the value is unset. ToWindowStyle undoes that shift on a clone of the stored original, so fields
 * not edited here carry over.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Globalization;

namespace Dorvorio.SubtitleEdit.Features.Ytt;

public partial class YttWindowStyleDisplay : ObservableObject
{
    private readonly Dorvorio.SubtitleEdit.Core.Common.YttWindowStyle _original;

    public int Id { get; }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Description))]
    private int _justifyIndex;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Description))]
    private int _printDirectionIndex;

    [ObservableProperty]
    private bool _reverseColumns;

    [ObservableProperty]
    private bool _useWindowOpacity;

    [ObservableProperty]
    private decimal _windowOpacity;

    [ObservableProperty]
    private int _usageCount;

    public YttWindowStyleDisplay(Dorvorio.SubtitleEdit.Core.Common.YttWindowStyle ws)
    {
        _original = ws.Clone();
        Id = ws.Id;
        // Justify 0–2 maps to index 1–3, so Justify 2 gives index 3. Null or any other value gives
        // 0, and ToWindowStyle turns that back into null.
        _justifyIndex = ws.Justify is >= 0 and <= 2 ? ws.Justify.Value + 1 : 0;
        // Print direction 0–3 maps the same way to index 1–4.
        _printDirectionIndex = ws.PrintDirection is >= 0 and <= 3 ? ws.PrintDirection.Value + 1 : 0;
        _reverseColumns = ws.ScrollDirection == 1;
        // A null opacity turns the flag off and shows 0. While the flag is off, ToWindowStyle
        // writes null again.
        _useWindowOpacity = ws.WindowOpacity != null;
        _windowOpacity = ws.WindowOpacity ?? 0;
    }

    public string IdText => Id.ToString(CultureInfo.InvariantCulture);

    public string Description => YttStylesViewModel.JustifyNames[JustifyIndex] + ", " +
                                 YttStylesViewModel.PrintDirectionNames[PrintDirectionIndex];

    public Dorvorio.SubtitleEdit.Core.Common.YttWindowStyle ToWindowStyle()
    {
        var ws = _original.Clone();
        ws.Justify = JustifyIndex <= 0 ? null : JustifyIndex - 1;
        ws.PrintDirection = PrintDirectionIndex <= 0 ? null : PrintDirectionIndex - 1;
        // When checked this gives 1. When unchecked it gives 0 only if the original had a scroll
        // direction, and otherwise it stays null.
        ws.ScrollDirection = ReverseColumns ? 1 : _original.ScrollDirection != null ? 0 : null;
        ws.WindowOpacity = UseWindowOpacity ? (int)WindowOpacity : null;
        return ws;
    }

    public YttWindowStyleDisplay CloneWithId(int id)
    {
        var ws = ToWindowStyle();
        ws.Id = id;
        return new YttWindowStyleDisplay(ws);
    }
}
