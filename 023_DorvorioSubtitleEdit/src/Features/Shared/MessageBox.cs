/*
 * Builds a dialog window in code with a message, an optional icon and a row of buttons chosen by
 * MessageBoxButtons. It shows the window modally over its owner and returns the result of the
 * button that was clicked. Each button's click handler writes the captured result and closes the
 * window. ClipboardHelper writes text to the clipboard of a window's top level.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input.Platform;
using Avalonia.Layout;
using Dorvorio.SubtitleEdit.Logic;
using Optris.Icons.Avalonia;
using System.Threading.Tasks;

namespace Dorvorio.SubtitleEdit.Features.Shared;

public enum MessageBoxButtons
{
    OK,
    OKCancel,
    YesNo,
    YesNoCancel,
}

public enum MessageBoxIcon
{
    None,
    Information,
    Question,
    Warning,
    Error,
}

public enum MessageBoxResult
{
    /// <summary>
    /// Returned when the dialog is closed without any button, for example from the title bar.
    /// </summary>
    None,
    OK,
    Cancel,
    Yes,
    No,
}

/// <summary>
/// A modal message with an icon and the chosen buttons.
/// </summary>
public static class MessageBox
{
    public static async Task<MessageBoxResult> Show(Window owner, string title, string text, MessageBoxButtons buttons, MessageBoxIcon icon)
    {
        // Captured by the button handlers below; it keeps None unless a button is clicked.
        var result = MessageBoxResult.None;
        var window = new Window
        {
            Title = title,
            SizeToContent = SizeToContent.WidthAndHeight,
            CanResize = false,
            MinWidth = 320,
            MaxWidth = 640,
            WindowStartupLocation = WindowStartupLocation.CenterOwner,
        };

        var buttonBar = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8, HorizontalAlignment = HorizontalAlignment.Right };
        // IsDefault makes Enter press the button and IsCancel makes Escape press it. Each button
        // sets the result and then closes the window, which ends the await below.
        void AddButton(string caption, MessageBoxResult value, bool isDefault = false, bool isCancel = false)
        {
            var button = new Button { Content = caption, MinWidth = 80, IsDefault = isDefault, IsCancel = isCancel };
            button.Click += (_, _) =>
            {
                result = value;
                window.Close();
            };
            buttonBar.Children.Add(button);
        }

        switch (buttons)
        {
            case MessageBoxButtons.OK:
                // The single OK is both default and cancel, so Enter and Escape both give OK.
                AddButton("OK", MessageBoxResult.OK, true, true);
                break;
            case MessageBoxButtons.OKCancel:
                AddButton("OK", MessageBoxResult.OK, true);
                AddButton("Cancel", MessageBoxResult.Cancel, isCancel: true);
                break;
            case MessageBoxButtons.YesNo:
                AddButton("Yes", MessageBoxResult.Yes, true);
                AddButton("No", MessageBoxResult.No, isCancel: true);
                break;
            // Covers YesNoCancel and any other value. Here No is neither default nor cancel, so
            // Escape gives Cancel.
            default:
                AddButton("Yes", MessageBoxResult.Yes, true);
                AddButton("No", MessageBoxResult.No);
                AddButton("Cancel", MessageBoxResult.Cancel, isCancel: true);
                break;
        }

        var message = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 12 };
        // MessageBoxIcon.None and unknown values give no icon, and the message then starts at the
        // left edge.
        var iconName = icon switch
        {
            MessageBoxIcon.Error => "mdi-alert-circle",
            MessageBoxIcon.Warning => "mdi-alert",
            MessageBoxIcon.Question => "mdi-help-circle",
            MessageBoxIcon.Information => "mdi-information",
            _ => null,
        };
        if (iconName != null)
        {
            message.Children.Add(new Icon { Value = iconName, FontSize = 32, VerticalAlignment = VerticalAlignment.Top });
        }

        // Caps the text width so that, with the icon and spacing, it fits the window's MaxWidth of
        // 640.
        message.Children.Add(new TextBlock { Text = text, TextWrapping = Avalonia.Media.TextWrapping.Wrap, MaxWidth = 540 });
        var content = new StackPanel { Spacing = 16, Margin = new Thickness(16) };
        content.Children.Add(message);
        content.Children.Add(buttonBar);
        window.Content = content;

        // Completes when the window closes; by then the result holds the clicked button's value.
        await window.ShowDialog(owner);
        return result;
    }
}

/// <summary>
/// Text to and from the clipboard of a window.
/// </summary>
public static class ClipboardHelper
{
    public static async Task SetTextAsync(Window window, string text)
    {
        // When the window has no top level or clipboard, nothing is written and no error is
        // raised.
        var clipboard = TopLevel.GetTopLevel(window)?.Clipboard;
        if (clipboard != null)
        {
            await clipboard.SetTextAsync(text);
        }
    }
}
