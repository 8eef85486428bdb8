using Avalonia.Controls;
using Dorvorio.SubtitleEdit.Logic.Config;
using System;

namespace Dorvorio.SubtitleEdit.Logic;

/// <summary>
/// A context menu for text boxes holding a regular expression: each item inserts a piece of pattern at the caret.
/// </summary>
public static class RegexContextFlyout
{
    /// <param name="textBox">The pattern box.</param>
    /// <param name="dataContext">Data context of the menu.</param>
    /// <param name="isActive">Whether the menu may open now.</param>
    public static void Attach(TextBox textBox, object dataContext, Func<bool> isActive)
    {
        var l = Se.Language.Edit.RegularExpressionContextMenu;
        var flyout = new MenuFlyout();
        foreach (var (text, insert) in new[]
                 {
                     (l.WordBoundary, @"\b"),
                     (l.AnyWhitespace, @"\s"),
                     (l.NonSpaceCharacter, @"\S"),
                     (l.AnyDigit, @"\d"),
                     (l.AnyCharacter, "."),
                     (l.ZeroOrMore, "*"),
                     (l.OneOrMore, "+"),
                     (l.InCharacterGroup, "[]"),
                     (l.NotInCharacterGroup, "[^]"),
                 })
        {
            var item = new MenuItem { Header = $"{text}  {insert}", DataContext = dataContext };
            item.Click += (_, _) => Insert(textBox, insert);
            flyout.Items.Add(item);
        }

        flyout.Opening += (_, e) =>
        {
            if (!isActive())
            {
                flyout.Hide();
            }
        };
        textBox.ContextFlyout = flyout;
    }

    private static void Insert(TextBox textBox, string insert)
    {
        var text = textBox.Text ?? string.Empty;
        var start = Math.Clamp(Math.Min(textBox.SelectionStart, textBox.SelectionEnd), 0, text.Length);
        var end = Math.Clamp(Math.Max(textBox.SelectionStart, textBox.SelectionEnd), 0, text.Length);
        textBox.Text = text[..start] + insert + text[end..];
        textBox.CaretIndex = start + insert.Length;
    }
}
