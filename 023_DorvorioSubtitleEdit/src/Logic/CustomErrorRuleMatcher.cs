using System.Text.RegularExpressions;

namespace Dorvorio.SubtitleEdit.Logic;

/// <summary>
/// Finds the text custom error rules mark.
/// </summary>
public static class CustomErrorRuleMatcher
{
    private static readonly TimeSpan Timeout = TimeSpan.FromSeconds(1);

    /// <summary>The rule's regular expression, or null when the pattern is not valid.</summary>
    public static Regex TryCreateRegex(string pattern, bool matchCase)
    {
        try
        {
            return new Regex(pattern, matchCase ? RegexOptions.None : RegexOptions.IgnoreCase, Timeout);
        }
        catch (ArgumentException)
        {
            return null;
        }
    }
}
