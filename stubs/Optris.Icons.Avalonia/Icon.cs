// Stand-in for Optris.Icons.Avalonia.Icon (the Optris icon package is not served): an icon control
// named by a string such as "mdi-arrow-right-thick", drawn by Material.Icons.Avalonia's MaterialIcon.
using System;
using Avalonia;
using Material.Icons;
using Material.Icons.Avalonia;

namespace Optris.Icons.Avalonia;

public class Icon : MaterialIcon
{
    public static readonly StyledProperty<string> ValueProperty =
        AvaloniaProperty.Register<Icon, string>(nameof(Value));

    static Icon()
    {
        ValueProperty.Changed.AddClassHandler<Icon>((icon, _) => icon.Kind = ToKind(icon.Value));
        FontSizeProperty.Changed.AddClassHandler<Icon>((icon, _) => icon.IconSize = icon.FontSize);
    }

    protected override Type StyleKeyOverride => typeof(MaterialIcon);

    /// <summary>The icon's name: "mdi-" and a Material Design icon name in kebab case, or a Font Awesome name.</summary>
    public string Value
    {
        get => GetValue(ValueProperty);
        set => SetValue(ValueProperty, value);
    }

    /// <summary>"mdi-check-circle" gives MaterialIconKind.CheckCircle, "fa-solid fa-play" MaterialIconKind.Play; an unknown name gives no icon.</summary>
    public static MaterialIconKind? ToKind(string value)
    {
        if (string.IsNullOrEmpty(value))
        {
            return null;
        }

        // Font Awesome names ("fa-solid fa-play") are looked up by their last part ("play").
        var name = value.Substring(value.LastIndexOf(' ') + 1);
        foreach (var prefix in new[] { "mdi-", "fa-" })
        {
            if (name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase))
            {
                name = name.Substring(prefix.Length);
            }
        }

        var pascal = string.Concat(Array.ConvertAll(name.Split('-', StringSplitOptions.RemoveEmptyEntries),
            part => char.ToUpperInvariant(part[0]) + part.Substring(1)));
        return Enum.TryParse<MaterialIconKind>(pascal, true, out var kind) ? kind : null;
    }
}
