using System.Text.RegularExpressions;

namespace Dorvorio.SubtitleEdit.Core.Common;

public static class HtmlUtil
{
    private static readonly Regex HtmlTag = new Regex(@"</?(i|b|u|s|font|span)(\s[^>]*)?>", RegexOptions.IgnoreCase | RegexOptions.Compiled);
    private static readonly Regex AssaTag = new Regex(@"\{\\[^}]*\}", RegexOptions.Compiled);

    /// <summary>
    /// Removes italic, bold, underline, strikeout and font tags; with <paramref name="alsoSsaTags"/> also ASSA override blocks such as {\an8}.
    /// </summary>
    public static string RemoveHtmlTags(string text, bool alsoSsaTags = false)
    {
        if (string.IsNullOrEmpty(text))
        {
            return text;
        }

        var result = HtmlTag.Replace(text, string.Empty);
        return alsoSsaTags ? AssaTag.Replace(result, string.Empty) : result;
    }
}
