using Avalonia;
using Avalonia.Controls;
using Avalonia.Data;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Avalonia.Media;
using CommunityToolkit.Mvvm.Input;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.Config;

namespace Dorvorio.SubtitleEdit.Features.Shared;

/// <summary>
/// Shared styling helpers for download windows that show
/// errors with a retry button.
/// </summary>
public static class DownloadWindowUi
{
    /// <summary>
    /// Both bindings use this path by name; renaming the view model property without updating it
    /// silently breaks the error display.
    /// </summary>
    public const string ErrorPropertyName = "Error";

    /// <summary>
    /// Error <see cref="TextBlock"/> shown in red and hidden when there is
    /// no error. Requires the data context to have an
    /// <c>Error</c> string property (null or empty hides the block).
    /// </summary>
    public static TextBlock MakeErrorText(double maxWidth = 500)
    {
        var tb = new TextBlock
        {
            TextWrapping = TextWrapping.Wrap,
            MaxWidth = maxWidth,
            Foreground = Brushes.IndianRed,
        };
        tb.Bind(TextBlock.TextProperty, new Binding(ErrorPropertyName));
        // Visibility binds to the same Error path as the text, so the block collapses whenever
        // Error is null or empty and leaves no blank wrapped space in the layout.
        tb.Bind(Visual.IsVisibleProperty, new Binding(ErrorPropertyName) { Converter = StringConverters.IsNotNullOrEmpty });
        return tb;
    }

    /// <summary>
    /// <c>Retry</c> button that is only visible when there is an error.
    /// The button's <see cref="Control.IsEnabled"/> is driven by the
    /// command's own <c>CanExecute</c> predicate, not by a binding.
    /// </summary>
    public static Button MakeButtonRetry(IRelayCommand command)
    {
        var b = UiUtil.MakeButton(Se.Language.General.Retry, command);
        // Shares the Error binding with MakeErrorText, so the retry button and the message always
        // appear and disappear together.
        b.Bind(Visual.IsVisibleProperty, new Binding(ErrorPropertyName) { Converter = StringConverters.IsNotNullOrEmpty });
        return b;
    }
}
