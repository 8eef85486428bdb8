using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using CommunityToolkit.Mvvm.Input;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.Config;

namespace Dorvorio.SubtitleEdit.Features.Video.TextToSpeech;

/// <summary>
/// Shared layout for the TTS configuration windows. The panels use the
/// editor panel tone (card surface, dim label column) over the panel
/// background.
/// </summary>
internal static class TtsSettingsChrome
{
    internal const double DefaultLabelWidth = 150;
    internal const double SliderWidth = 200;
    internal const double WindowWidth = 620;

    /// <summary>
    /// Width plus a content fit height: the window grows to its content and
    /// cannot be resized.
    /// </summary>
    internal static void Apply(Window window, double width = WindowWidth)
    {
        window.Width = width;
        // With a fixed width and content fitted height, the window follows its content. Any
        // overflow is handled by the scrolling area from MakeContent.
        window.SizeToContent = SizeToContent.Height;
        window.CanResize = false;
        // The shared editor window styling is applied after the sizing properties are set.
        EditorChrome.ApplyWindow(window, EditorWindowStyles.None);
    }

    /// <summary>
    /// Editor style modal layout: header and sections above the button bar.
    /// The sections scroll when they outgrow the fitted window, so the
    /// action buttons stay reachable.
    /// </summary>
    internal static Grid MakeContent(Control header, Border buttonBar, params Border[] sections)
    {
        var stack = new StackPanel();
        stack.Children.Add(header);
        foreach (var section in sections)
        {
            stack.Children.Add(section);
        }

        var grid = new Grid();
        // The star row takes whatever height the window leaves after the auto sized button bar.
        // When the sections need more than that, the ScrollViewer scrolls instead of pushing the
        // buttons out of view.
        grid.RowDefinitions.Add(new RowDefinition(new GridLength(1, GridUnitType.Star)));
        grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));
        // The scrolling area takes row 0, and the button bar from the caller takes row 1.
        grid.Add(new Border
        {
            Background = EditorChrome.PanelBrush,
            Child = new ScrollViewer
            {
                Content = stack,
                VerticalScrollBarVisibility = ScrollBarVisibility.Auto,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Disabled,
            },
        }, 0, 0);
        grid.Add(buttonBar, 1, 0);
        return grid;
    }

    /// <summary>
    /// Standalone window header on the editor panel tone: bold title plus a
    /// short description. Optional extra controls follow the description
    /// with a small gap.
    /// </summary>
    internal static Border MakeHeader(string title, string description, params Control[] extra)
    {
        var stack = new StackPanel { Spacing = 3 };
        stack.Children.Add(new TextBlock
        {
            Text = title,
            FontSize = 15,
            FontWeight = FontWeight.SemiBold,
            Foreground = EditorChrome.StrongTextBrush,
        });
        stack.Children.Add(new TextBlock
        {
            Text = description,
            FontSize = 12,
            Foreground = EditorChrome.DimTextBrush,
            TextWrapping = TextWrapping.Wrap,
        });
        // Extra controls go after the description in the order given. With none passed, the header
        // holds just the title and description.
        foreach (var control in extra)
        {
            stack.Children.Add(control);
        }

        return new Border
        {
            Child = stack,
            Padding = new Thickness(14, 14, 14, 12),
        };
    }

    /// <summary>
    /// Small command link used on settings windows.
    /// </summary>
    internal static TextBlock MakeLicenseLink(string text, IRelayCommand command)
    {
        // The link is restyled here to a smaller size, with a 2 pixel top gap below the text
        // before it.
        var link = UiUtil.MakeLink(text, command);
        link.FontSize = 12;
        link.Margin = new Thickness(0, 2, 0, 0);
        return link;
    }

    /// <summary>
    /// Two column aligned grid: dim setting label left, value editor right,
    /// one row per setting with a top padded label cell so the label text
    /// lines up with its value field.
    /// </summary>
    internal static Grid MakeRows(double labelWidth, params (string Label, Control Value)[] rows)
    {
        var grid = new Grid
        {
            ColumnSpacing = 12,
            RowSpacing = 8,
        };
        grid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(labelWidth)));
        grid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(1, GridUnitType.Star)));
        // There is one auto height row per tuple, in the order given. An empty array yields a grid
        // with column definitions only.
        for (var row = 0; row < rows.Length; row++)
        {
            grid.RowDefinitions.Add(new RowDefinition(GridLength.Auto));

            var label = EditorChrome.MakeDimLabel(rows[row].Label, new Thickness(0));
            // The label column has a fixed width, so labels longer than labelWidth are cut with an
            // ellipsis rather than widening the column.
            label.TextTrimming = TextTrimming.CharacterEllipsis;
            label.MinHeight = 28;
            label.VerticalAlignment = VerticalAlignment.Top;
            // The 6 pixel top padding, with the 28 pixel minimum height, lines the label text up
            // with value controls that are 28 pixels tall. The label stays top aligned, so a value
            // that grows taller, such as a wrapped folder path, keeps its label on the first line.
            label.Padding = new Thickness(0, 6, 0, 0);
            grid.Add(label, row, 0);
            grid.Add(rows[row].Value, row, 1);
        }

        return grid;
    }

    /// <summary>
    /// Coloured status dot beside a bound line plus action buttons, kept on
    /// a single 28 pixel row so the dot centres with the text.
    /// </summary>
    internal static StackPanel MakeStatus(string brushBindingPath,  string labelBindingPath, params Control[] actions)
    {
        var panel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            MinHeight = 28,
        };
        // The dot is fixed at 9 by 9 and gets its fill from the bound brush path.
        panel.Children.Add(new Ellipse
        {
            Width = 9,
            Height = 9,
            VerticalAlignment = VerticalAlignment.Center,
            [!Shape.FillProperty] = new Binding(brushBindingPath),
        });
        panel.Children.Add(new TextBlock
        {
            FontSize = 12.5,
            VerticalAlignment = VerticalAlignment.Center,
            [!TextBlock.TextProperty] = new Binding(labelBindingPath),
        });

        // Actions follow the bound text in the order given, on the same 28 pixel row as the dot.
        foreach (var action in actions)
        {
            panel.Children.Add(action);
        }

        return panel;
    }

    /// <summary>
    /// Download button with a download icon and bound text.
    /// </summary>
    internal static Button MakeEngineDownloadButton(System.Windows.Input.ICommand command, string textBindingPath)
    {
        var button = new Button
        {
            Command = command,
            Height = 28,
            Padding = new Thickness(8, 0, 10, 0),
            Margin = new Thickness(4, 0, 0, 0),
            VerticalAlignment = VerticalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center,
        };
        var content = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 6 };
        content.Children.Add(new Optris.Icons.Avalonia.Icon
        {
            Value = "mdi-download",
            FontSize = 14,
            VerticalAlignment = VerticalAlignment.Center,
        });
        content.Children.Add(new TextBlock
        {
            FontSize = 12.5,
            VerticalAlignment = VerticalAlignment.Center,
            [!TextBlock.TextProperty] = new Binding(textBindingPath),
        });
        button.Content = content;
        button.Classes.Add("tool");
        // The visible text comes from a binding, so screen readers get the fixed Download name
        // instead.
        AutomationProperties.SetName(button, Se.Language.General.Download);
        return button;
    }

    /// <summary>
    /// Icon download button for one model, carrying the model key as its
    /// command parameter.
    /// </summary>
    internal static Button MakeModelDownloadButton(System.Windows.Input.ICommand command, string modelKey)
    {
        // The tooltip and accessible text both name the model, so buttons in a list of models can
        // be told apart.
        var button = EditorChrome.CreateToolButton(
           "mdi-download", Se.Language.General.Download + " " + modelKey, command, 26);
        // The model key is passed as the parameter, so a single command can serve every model's
        // button and tell which model to download.
        button.CommandParameter = modelKey;
        button.Margin = new Thickness(2, 0, 0, 0);
        return button;
    }

    /// <summary>
    /// Compact open folder button used right of a folder's path.
    /// </summary>
    internal static Button MakeFolderButton(string tooltip, System.Windows.Input.ICommand command)
    {
        var button = EditorChrome.CreateToolButton("mdi-folder-open", tooltip, command, 26);
        button.Margin = new Thickness(2, 0, 0, 0);
        return button;
    }

    /// <summary>
    /// Read only value that keeps the row height, followed by optional
    /// inline action buttons. The text is bound to a view model property.
    /// </summary>
    internal static StackPanel MakeValue(string bindingPath, params Control[] actions)
    {
        var text = new TextBlock();
        text[!TextBlock.TextProperty] = new Binding(bindingPath);
        return MakeValuePanel(text, actions);
    }

    /// <summary>
    /// Read only value with text known at build time.
    /// </summary>
    internal static StackPanel MakeFixedValue(string text, params Control[] actions)
    {
        return MakeValuePanel(new TextBlock { Text = text }, actions);
    }

    /// <summary>
    /// Both value builders share this panel, so fixed and bound values get the same font size and
    /// 28 pixel row height.
    /// </summary>
    private static StackPanel MakeValuePanel(TextBlock text, Control[] actions)
    {
        text.FontSize = 12.5;
        text.VerticalAlignment = VerticalAlignment.Center;
        var panel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 8,
            MinHeight = 28,
        };
        panel.Children.Add(text);
        foreach (var action in actions)
        {
            panel.Children.Add(action);
        }

        return panel;
    }

    /// <summary>
    /// Tick slider with the value shown as companion text, optionally
    /// enabled through a bound property.
    /// </summary>
    internal static StackPanel MakeSlider(
        string accessibleName,
        double minimum,
        double maximum,
        double tickFrequency,
        string valueBindingPath,
        string labelBindingPath,
        string? isEnabledBindingPath = null)
    {
        var slider = new Slider
        {
            Minimum = minimum,
            Maximum = maximum,
            Width = SliderWidth,
            TickFrequency = tickFrequency,
            IsSnapToTickEnabled = true,
            VerticalAlignment = VerticalAlignment.Center,
            Margin = new Thickness(0, -6),
            [!RangeBase.ValueProperty] = new Binding(valueBindingPath),
        };
        AutomationProperties.SetName(slider, accessibleName);
        var label = new TextBlock
        {
            FontSize = 12.5,
            Foreground = EditorChrome.DimTextBrush,
            VerticalAlignment = VerticalAlignment.Center,
            [!TextBlock.TextProperty] = new Binding(labelBindingPath),
        };
        if (isEnabledBindingPath is not null)
        {
            // The slider and its label share the one binding so the companion text dims together
            // with the slider. When no path is given, both stay enabled.
            slider[!InputElement.IsEnabledProperty] = new Binding(isEnabledBindingPath);
            label[!InputElement.IsEnabledProperty] = new Binding(isEnabledBindingPath);
        }

        var panel = new StackPanel
        {
            Orientation = Orientation.Horizontal,
            Spacing = 12,
            MinHeight = 28,
        };
        panel.Children.Add(slider);
        panel.Children.Add(label);
        return panel;
    }

    /// <summary>
    /// Read only folder value with an open folder button. The text can wrap
    /// so paths that do not fit show in full.
    /// </summary>
    internal static Grid MakeFolder(string bindingPath, System.Windows.Input.ICommand openCommand)
    {
        // A read only TextBox lets the path be selected and copied. With no border, background,
        // padding or minimum height, it looks like the plain value text and fits the 28 pixel row.
        var text = new TextBox
        {
            IsReadOnly = true,
            BorderThickness = new Thickness(0),
            Background = Brushes.Transparent,
            Foreground = EditorChrome.DimTextBrush,
            Padding = new Thickness(0),
            MinHeight = 0,
            TextWrapping = TextWrapping.Wrap,
            VerticalAlignment = VerticalAlignment.Center,
            VerticalContentAlignment = VerticalAlignment.Center,
            FontSize = 12,
        };
        text[!TextBox.TextProperty] = new Binding(bindingPath);
        AutomationProperties.SetName(text, Se.Language.General.InstallFolder);

        var grid = new Grid
        {
            ColumnSpacing = 6,
            MinHeight = 28,
        };
        // The star column gives the path all width not taken by the auto sized button, so long
        // paths wrap while the button stays at the right edge.
        grid.ColumnDefinitions.Add(new ColumnDefinition(new GridLength(1, GridUnitType.Star)));
        grid.ColumnDefinitions.Add(new ColumnDefinition(GridLength.Auto));
        grid.Add(text, 0, 0);
        grid.Add(MakeFolderButton(Se.Language.General.OpenContainingFolder, openCommand), 0, 1);
        return grid;
    }

    /// <summary>
    /// Button bar holding the close button, styled as primary and aligned
    /// to the right.
    /// </summary>
    internal static Border MakeButtonBar(Button close)
    {
        // The passed button is changed in place: it gains the primary class and right alignment
        // before it is wrapped.
        close.Classes.Add("primary");
        close.HorizontalAlignment = HorizontalAlignment.Right;
        return EditorChrome.WrapButtonBar(close);
    }
}
