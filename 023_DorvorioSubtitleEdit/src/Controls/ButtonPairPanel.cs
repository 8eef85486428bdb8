/*
 * Lays out the visible children in one row of equal-width cells, or in a column of equal-height
 * cells when that row would be wider than a finite available width. MeasureOverride picks the mode
 * and stores it in _stacked, and ArrangeOverride reads it, so arranging depends on a measure pass
 * having run first. Hidden children are neither measured nor arranged.
 */
namespace Dorvorio.SubtitleEdit.Controls;

/// <summary>
/// Two children equal sized side by side until the width gets too narrow and they
/// stack vertically. Children that are not visible are not taken into account.
/// </summary>
public class ButtonPairPanel : Panel
{
    public static readonly StyledProperty<double> SpacingProperty =
        AvaloniaProperty.Register<ButtonPairPanel, double>(nameof(Spacing), 5);

    /// <summary>
    /// Gets or sets the gap between the children, no matter the orientation.
    /// </summary>
    public double Spacing
    {
        get => GetValue(SpacingProperty);
        set => SetValue(SpacingProperty, value);
    }

    /// <summary>
    /// Written only by MeasureOverride and read by ArrangeOverride.
    /// </summary>
    private bool _stacked;

    protected override Size MeasureOverride(Size availableSize)
    {
        var visibleCount = 0;
        var maxW = 0d;
        var maxH = 0d;
        foreach (var control in Children)
        {
            if (!control.IsVisible)
            {
                continue;
            }

            // An infinite size yields each child's natural size, so the widest child sets the
            // width of every cell.
            control.Measure(Size.Infinity);
            maxW = Math.Max(maxW, control.DesiredSize.Width);
            maxH = Math.Max(maxH, control.DesiredSize.Height);
            visibleCount++;
        }

        if (visibleCount == 0)
        {
            // With nothing visible the panel asks for no space at all.
            return default;
        }

        // Example: two children, the widest 80 wide, spacing 5, gives 80*2+5=165; with 150
        // available they stack.
        var sideBySide = maxW * visibleCount + Spacing * (visibleCount - 1);
        // A single child never stacks, and neither do children given unlimited width.
        _stacked = visibleCount > 1 && !double.IsInfinity(availableSize.Width) && sideBySide > availableSize.Width;
        if (_stacked)
        {
            // The stacked width is capped at the available width, and the height is the tallest
            // child times the count plus the gaps.
            return new Size(Math.Min(maxW, availableSize.Width), maxH * visibleCount + Spacing * (visibleCount - 1));
        }

        return new Size(sideBySide, maxH);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        var visibleCount = 0;
        foreach (var control in Children)
        {
            if (control.IsVisible)
            {
                visibleCount++;
            }
        }

        if (visibleCount == 0)
        {
            return finalSize;
        }

        var index = 0;
        if (_stacked)
        {
            // Example: height 61, two children, spacing 5 gives (61-5)/2=28 each, the second
            // placed at y=33.
            var h = (finalSize.Height - Spacing * (visibleCount - 1)) / visibleCount;
            foreach (var control in Children)
            {
                if (!control.IsVisible)
                {
                    continue;
                }

                control.Arrange(new Rect(0, index * (h + Spacing), finalSize.Width, h));
                index++;
            }
        }
        else
        {
            // Cells split finalSize rather than the measured widest child, so children stretch to
            // fill the panel.
            var w = (finalSize.Width - Spacing * (visibleCount - 1)) / visibleCount;
            foreach (var control in Children)
            {
                if (!control.IsVisible)
                {
                    continue;
                }

                control.Arrange(new Rect(index * (w + Spacing), 0, w, finalSize.Height));
                index++;
            }
        }

        return finalSize;
    }
}
