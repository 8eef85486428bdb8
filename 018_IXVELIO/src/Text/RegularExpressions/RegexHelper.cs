using System.Text.RegularExpressions;

namespace IXVELIO.Text.RegularExpressions
{
    /// <summary>
    /// Wildcard patterns ('*' any run of characters, '?' one character) as regular expressions.
    /// </summary>
    public static class RegexHelper
    {
        public static string WildcardToRegex(string pattern)
        {
            return "^" + Regex.Escape(pattern ?? "").Replace("\\*", ".*").Replace("\\?", ".") + "$";
        }

        /// <summary>Whole-text, case-insensitive wildcard match.</summary>
        public static bool IsMatchWildcard(string pattern, string input)
        {
            if (input == null)
                return false;
            return Regex.IsMatch(input, WildcardToRegex(pattern), RegexOptions.IgnoreCase);
        }
    }
}
