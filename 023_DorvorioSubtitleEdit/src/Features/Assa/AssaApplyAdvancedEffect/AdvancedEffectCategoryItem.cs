/*
 * Holds one category picker entry: a fixed category, label, icon name and a brush built from the
 * given color, plus a settable Count that starts at zero.
 */
using Avalonia.Media;

namespace Dorvorio.SubtitleEdit.Features.Assa.AssaApplyAdvancedEffect;

public class AdvancedEffectCategoryItem
{
    public AdvancedEffectCategory Category { get; }
    public string Name { get; }
    public string IconName { get; }
    public int Count { get; set; }
    public IBrush Brush { get; }

    public AdvancedEffectCategoryItem(AdvancedEffectCategory category, string name, string iconName, Avalonia.Media.Color color)
    {
        Category = category;
        Name = name;
        IconName = iconName;
        Brush = new SolidColorBrush(color);
    }

    /// <summary>
    /// Shown as text, an item yields its label.
    /// </summary>
    public override string ToString()
    {
        return Name;
    }
}
