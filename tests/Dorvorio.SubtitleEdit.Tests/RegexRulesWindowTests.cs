/*
 * Drives `RegexRulesViewModel` and `RegexRulesWindow` in a headless Avalonia app, using a
 * replace-list file with two rules. The first rule is enabled ("rn" to "m"); the second turns a
 * lone "l" into "I" and is disabled. The tests check testing a rule against text and applying all
 * enabled rules. They also check that changes are saved to the file and that an invalid pattern
 * cannot be added.
 */
using Avalonia.Automation;
using Avalonia.Controls;
using Avalonia.LogicalTree;
using Dorvorio.SubtitleEdit.Features.Options.WordLists;
using System.IO;
using System.Linq;
using Xunit;

namespace Dorvorio.SubtitleEdit.Tests;

public class RegexRulesWindowTests
{
    private static string WriteReplaceList()
    {
        var fileName = Path.GetTempFileName();
        // The second rule's `enabled="false"` is what makes the counts below read "1 of 2".
        File.WriteAllText(fileName, @"<ReplaceList><RegularExpressions>
  <RegEx find=""rn"" replaceWith=""m"" />
  <RegEx find=""\bl\b"" replaceWith=""I"" enabled=""false"" />
</RegularExpressions></ReplaceList>");
        return fileName;
    }

    [Fact]
    public void WindowTestsRuleAgainstText()
    {
        HeadlessApp.Run(() =>
        {
            var vm = new RegexRulesViewModel();
            vm.Initialize(WriteReplaceList(), "English");
            var window = new RegexRulesWindow(vm);
            window.Show();

            vm.SelectedRule = vm.Rules[0];
            // The test box is found by its placeholder text, so changing that text breaks this
            // lookup.
            var testBox = window.GetLogicalDescendants().OfType<TextBox>().Single(t => t.PlaceholderText == "Type a text to test the rule on");
            // "rnodern" contains "rn" twice, hence "2 matches" and the output "modem".
            testBox.Text = "rnodern";

            Assert.Equal("Regular expression rules - English", window.Title);
            Assert.Equal("1 of 2 enabled", vm.EnabledCountText);
            Assert.Equal("2 matches", vm.MatchInfo);
            // The previews are read through their automation names, in order: input, then result.
            var previews = window.GetLogicalDescendants().OfType<SelectableTextBlock>().Select(AutomationProperties.GetName).ToList();
            Assert.Equal(new[] { "rnodern", "modem" }, previews);
            window.Close();
        });
    }

    [Fact]
    public void ApplyAllUsesEnabledRulesAndEnablingIsSaved()
    {
        HeadlessApp.Run(() =>
        {
            var fileName = WriteReplaceList();
            var vm = new RegexRulesViewModel();
            vm.Initialize(fileName, "English");
            vm.TestText = "l saw rn";
            vm.ApplyAllEnabled = true;
            // Only the first rule runs here, so the "l" is left alone.
            Assert.Equal("l saw m", string.Concat(vm.OutputSegments.Select(s => s.Text)));

            // Enabling a rule reruns the rules at once and writes the list back to the file.
            vm.Rules[1].IsEnabled = true;

            Assert.Equal("I saw m", string.Concat(vm.OutputSegments.Select(s => s.Text)));
            Assert.Equal("2 rule(s) changed the text", vm.MatchInfo);
            Assert.Equal("2 of 2 enabled", vm.EnabledCountText);
            // The saved file no longer holds any `enabled` attribute, since both rules are now
            // enabled.
            Assert.DoesNotContain("enabled=", File.ReadAllText(fileName));
        });
    }

    [Fact]
    public void InvalidPatternCannotBeAdded()
    {
        HeadlessApp.Run(() =>
        {
            var vm = new RegexRulesViewModel();
            vm.Initialize(WriteReplaceList(), "English");

            // "(unclosed" fails to parse as a regex, which turns off adding and sets the status
            // message.
            vm.EditFind = "(unclosed";

            Assert.False(vm.IsPatternValid);
            Assert.False(vm.CanAdd);
            Assert.StartsWith("Invalid pattern: ", vm.PatternStatus);
        });
    }
}
