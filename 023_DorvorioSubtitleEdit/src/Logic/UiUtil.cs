using Avalonia;
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Input;

namespace Dorvorio.SubtitleEdit.Logic;

/// <summary>
/// Helpers every window uses: common buttons, font scaling, window positions, help and key handling.
/// </summary>
public static class UiUtil
{
    private static readonly Dictionary<string, PixelRect> WindowPositions = new();

    /// <summary>Factor applied to every font size, e.g. 1.25 for larger text.</summary>
    public static double FontScale { get; set; } = 1.0;

    /// <summary>Address the help pages are found under; help opens nothing while it is empty.</summary>
    public static string HelpBaseUrl { get; set; } = string.Empty;

    public static double ScaledFontSize(double size) => size * FontScale;

    /// <summary>Look of a table cell: padded, content centred vertically.</summary>
    public static readonly ControlTheme TableViewCellTheme = MakeCellTheme(new Thickness(6, 3), FontWeight.Normal);

    /// <summary>Look of a table cell holding a control that fills it.</summary>
    public static readonly ControlTheme TableViewNoPaddingCellTheme = MakeCellTheme(new Thickness(0), FontWeight.Normal);

    /// <summary>Look of a table column header.</summary>
    public static readonly ControlTheme TableViewColumnHeaderTheme = MakeCellTheme(new Thickness(6, 4), FontWeight.SemiBold);

    private static ControlTheme MakeCellTheme(Thickness padding, FontWeight fontWeight)
    {
        return new ControlTheme(typeof(ContentControl))
        {
            Setters =
            {
                new Setter(TemplatedControl.PaddingProperty, padding),
                new Setter(TemplatedControl.FontWeightProperty, fontWeight),
                new Setter(ContentControl.VerticalContentAlignmentProperty, VerticalAlignment.Center),
                new Setter(TemplatedControl.TemplateProperty, new FuncControlTemplate<ContentControl>((control, _) => new ContentPresenter
                {
                    [!ContentPresenter.ContentProperty] = control[!ContentControl.ContentProperty],
                    [!ContentPresenter.PaddingProperty] = control[!TemplatedControl.PaddingProperty],
                    [!ContentPresenter.VerticalContentAlignmentProperty] = control[!ContentControl.VerticalContentAlignmentProperty],
                })),
            },
        };
    }

    /// <summary>Binds the control's IsEnabled to <paramref name="propertyName"/> of its data context.</summary>
    public static T WithBindIsEnabled<T>(T control, string propertyName) where T : Control
    {
        control.Bind(InputElement.IsEnabledProperty, new Binding(propertyName));
        return control;
    }

    /// <summary>A colour picker button bound two-way to <paramref name="colorPath"/> of <paramref name="source"/>.</summary>
    public static ColorPicker MakeColorPickerButton(object source, string colorPath, bool showAlpha)
    {
        return new ColorPicker
        {
            IsAlphaEnabled = showAlpha,
            IsAlphaVisible = showAlpha,
            [!ColorView.ColorProperty] = new Binding(colorPath) { Source = source, Mode = BindingMode.TwoWay },
        };
    }

    /// <summary>Names the window (for its saved position) and centres it on its owner.</summary>
    public static void InitializeWindow(Window window, string name)
    {
        window.Name = name;
        window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        window.FontSize = ScaledFontSize(window.FontSize);
    }

    /// <summary>The window title: the feature's name and the application's.</summary>
    public static string MakeWindowTitle(string title)
    {
        return string.IsNullOrEmpty(title) ? ApplicationName : title + " - " + ApplicationName;
    }

    public static string ApplicationName { get; set; } = "Subtitle Edit";

    /// <summary>The title format with the file's name (not its folder) for {0}.</summary>
    public static string FormatTitleWithFileName(string format, string fileName)
    {
        return string.Format(format, string.IsNullOrEmpty(fileName) ? string.Empty : Path.GetFileName(fileName));
    }

    /// <summary>A whole number field bound two-way to <paramref name="propertyName"/> of <paramref name="source"/>.</summary>
    public static NumericUpDown MakeNumericUpDownInt(int minimum, int maximum, int defaultValue, double width, object source, string propertyName)
    {
        var field = new NumericUpDown
        {
            Minimum = minimum,
            Maximum = maximum,
            Value = defaultValue,
            Increment = 1,
            FormatString = "0",
            Width = width,
            VerticalAlignment = VerticalAlignment.Center,
        };
        field.Bind(NumericUpDown.ValueProperty, new Binding(propertyName) { Source = source, Mode = BindingMode.TwoWay });
        return field;
    }

    /// <summary>A combo box over <paramref name="items"/> whose selection is bound two-way to <paramref name="selectedPath"/>.</summary>
    public static ComboBox MakeComboBox<T>(IEnumerable<T> items, object source, string selectedPath)
    {
        var comboBox = new ComboBox { ItemsSource = items, VerticalAlignment = VerticalAlignment.Center };
        comboBox.Bind(SelectingItemsControl.SelectedItemProperty, new Binding(selectedPath) { Source = source, Mode = BindingMode.TwoWay });
        return comboBox;
    }

    public static T WithMinWidth<T>(this T control, double minWidth) where T : Control
    {
        control.MinWidth = minWidth;
        return control;
    }

    public static T WithAccessibleName<T>(T control, string name) where T : Control
    {
        AutomationProperties.SetName(control, name);
        return control;
    }

    /// <summary>A progress bar from 0 to 100, <paramref name="height"/> high.</summary>
    public static ProgressBar MakeProgressBar(double height = 6)
    {
        return new ProgressBar { Minimum = 0, Maximum = 100, Height = height, MinHeight = height, VerticalAlignment = VerticalAlignment.Center };
    }

    public static Button MakeButton(string text, ICommand command)
    {
        var button = new Button { Content = text, Command = command, MinWidth = 80 };
        AutomationProperties.SetName(button, text);
        return button;
    }

    public static Button MakeButtonOk(ICommand command)
    {
        var button = MakeButton("OK", command);
        button.IsDefault = true;
        return button;
    }

    public static Button MakeButtonCancel(ICommand command)
    {
        var button = MakeButton("Cancel", command);
        button.IsCancel = true;
        return button;
    }

    /// <summary>A text that looks and acts like a link: clicking it runs <paramref name="command"/>.</summary>
    public static TextBlock MakeLink(string text, ICommand command)
    {
        var link = new TextBlock
        {
            Text = text,
            Foreground = EditorChrome.AccentBrush,
            TextDecorations = TextDecorations.Underline,
            Cursor = new Cursor(StandardCursorType.Hand),
        };
        link.PointerPressed += (_, e) =>
        {
            if (command.CanExecute(null))
            {
                command.Execute(null);
                e.Handled = true;
            }
        };
        AutomationProperties.SetName(link, text);
        return link;
    }

    /// <summary>Moves the keyboard focus to <paramref name="control"/> the first time the window is activated.</summary>
    public static void FocusOnFirstActivation(Window window, Control control)
    {
        void OnActivated(object sender, EventArgs e)
        {
            window.Activated -= OnActivated;
            control.Focus();
        }

        window.Activated += OnActivated;
    }

    /// <summary>Puts the window where it was when it last closed in this session.</summary>
    public static void RestoreWindowPosition(Window window)
    {
        if (window.Name != null && WindowPositions.TryGetValue(window.Name, out var rect))
        {
            window.Position = rect.Position;
            if (window.CanResize)
            {
                window.Width = rect.Width;
                window.Height = rect.Height;
            }
        }
    }

    public static void SaveWindowPosition(Window window)
    {
        if (window.Name != null)
        {
            WindowPositions[window.Name] = new PixelRect(window.Position, new PixelSize((int)window.Width, (int)window.Height));
        }
    }

    /// <summary>On macOS a control-click opens the control's context flyout, as a right click does elsewhere.</summary>
    public static void AttachMacContextFlyoutHandler(Control control)
    {
        if (!OperatingSystem.IsMacOS())
        {
            return;
        }

        control.PointerPressed += (_, e) =>
        {
            if (e.KeyModifiers.HasFlag(KeyModifiers.Control) && e.GetCurrentPoint(control).Properties.IsLeftButtonPressed)
            {
                control.ContextFlyout?.ShowAt(control);
                e.Handled = true;
            }
        };
    }

    /// <summary>F1 asks for help.</summary>
    public static bool IsHelp(KeyEventArgs e) => e.Key == Key.F1 && e.KeyModifiers == KeyModifiers.None;

    /// <summary>Opens the help page (and its section) in the browser.</summary>
    public static void ShowHelp(string page, string anchor = "")
    {
        if (string.IsNullOrEmpty(HelpBaseUrl))
        {
            return;
        }

        var url = HelpBaseUrl.TrimEnd('/') + "/" + page + (string.IsNullOrEmpty(anchor) ? string.Empty : "#" + anchor);
        Process.Start(new ProcessStartInfo(url) { UseShellExecute = true });
    }
}
