using Dorvorio.SubtitleEdit.Features.Video.TextToSpeech.ActorVoices;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.Config;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Layout;
using System.Collections.Generic;
using System.Windows.Input;

namespace Dorvorio.SubtitleEdit.Features.Video.TextToSpeech;

/// <summary>
/// Builders shared by the TTS editor views: horizontal control rows,
/// muted hint text, switch rows with hint text below, and rounded chips.
/// </summary>
internal static class TtsMainEditorLook
{
    internal static StackPanel Horizontal(params Control[] controls)
    {
        var stack = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 4, VerticalAlignment = VerticalAlignment.Center };
        // Children keep the order of the arguments; with no controls the result is an empty panel.
        foreach (var c in controls)
        {
            stack.Children.Add(c);
        }

        return stack;
    }

    /// <summary>Muted hint text (small secondary text).</summary>
    internal static Avalonia.Controls.TextBlock Hint(string? text = null, string? binding = null)
    {
        var tb = EditorChrome.MakeHint(text, 11.5);
        tb.VerticalAlignment = VerticalAlignment.Center;
        // When a binding path is given, the one-way binding replaces any fixed text once a data
        // context supplies the value.
        if (binding != null)
        {
            tb.Bind(Avalonia.Controls.TextBlock.TextProperty, new Binding(binding) { Mode = BindingMode.OneWay });
        }

        return tb;
    }

    /// <summary>
    /// One option row: a switch with its label, an optional control aligned
    /// to the right on the switch's row, and the hint text underneath.
    /// </summary>
    internal static Avalonia.Controls.Grid SwitchRow(string property, string text, string? hint = null, Avalonia.Controls.Control? after = null)
    {
        var g = new Avalonia.Controls.Grid
        {
            ColumnSpacing = 8,
            RowSpacing = 1,
        };
        g.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
        g.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(1, GridUnitType.Star)));
        g.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
        g.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        g.RowDefinitions.Add(new RowDefinition(GridLength.Auto));

        // The switch and its label share the top row. The hint is added to the second row starting
        // at the label's column, so it lines up under the label text rather than under the switch.
        g.Add(EditorChrome.MakeSwitch(property, text), 0, 0, 1, 1);
        g.Add(EditorChrome.MakeSwitchLabel(text), 0, 1);

        if (after != null)
        {
            after.VerticalAlignment = VerticalAlignment.Center;
            g.Add(after, 0, 2);
        }

        if (hint != null)
        {
            // The hint spans the star and right columns so long hint text can use the width under
            // the optional right-hand control.
            g.Add(Hint(hint), 1, 1, 1, 2);
        }

        return g;
    }

    /// <summary>
    /// A rounded panel with the hover background and a 10px corner radius.
    /// </summary>
    internal static Avalonia.Controls.Border MakeChip(Avalonia.Controls.Control content)
    {
        var border = new Avalonia.Controls.Border
        {
            Background = EditorChrome.HoverBrush,
            CornerRadius = new CornerRadius(10),
            Padding = new Thickness(9, 2, 9, 3),
            VerticalAlignment = VerticalAlignment.Center,
        };
        border.Child = content;

        return border;
    }

    internal static Avalonia.Controls.Button MakeHelpButton(ICommand command, string name)
    {
        return EditorChrome.CreateToolButton("fa-solid fa-circle-question", name, command, 26);
    }

    internal static string SettingsName(string what)
    {
        // For example, "Voice" gives "Voice - " followed by the localized word for settings.
        return what + " - " + Se.Language.General.Settings;
    }
}

/// <summary>Import/export container for TTS items and actor voice mappings.</summary>
public class TtsImportExport
{
    public string VideoFileName { get; set; }

    public List<TtsImportExportItem> Items { get; set; }
    public List<ActorVoiceMapping> ActorVoiceMappings { get; set; }

    public TtsImportExport()
    {
        // Starting from empty values keeps a new instance free of nulls; the public setters can
        // still assign null.
        VideoFileName = string.Empty;
        Items = new List<TtsImportExportItem>();
        ActorVoiceMappings = new List<ActorVoiceMapping>();
    }
}

public class TtsLanguage
{
    public string Name { get; set; }
    public string Code { get; set; }

    public TtsLanguage(string name, string code)
    {
        Name = name;
        Code = code;
    }

    /// <summary>
    /// Anything that shows this object as text shows Name, not Code.
    /// </summary>
    public override string ToString()
    {
        return Name;
    }
}
