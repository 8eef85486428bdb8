using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace IXVELIO.Util
{
    public class strings
    {
        /// <summary>
        /// Removes markup tags (&lt;i&gt;, &lt;/font&gt; ...) in one pass over the characters.
        /// With tagNames only tags of those names are removed, the rest stay.
        /// </summary>
        public static string StripTagsCharArray(string source, List<string> tagNames = null)
        {
            if (source == null)
                return null;

            var result = new StringBuilder(source.Length);
            int i = 0;
            while (i < source.Length)
            {
                char c = source[i];
                int iClose = c == '<' ? source.IndexOf('>', i + 1) : -1;
                if (iClose < 0)
                {
                    result.Append(c);
                    i++;
                    continue;
                }

                string sTag = source.Substring(i + 1, iClose - i - 1);
                string sName = new string(sTag.TrimStart('/').TakeWhile(ch => !char.IsWhiteSpace(ch) && ch != '/' && ch != '=').ToArray());
                if (tagNames == null || tagNames.Any(t => string.Equals(t, sName, StringComparison.OrdinalIgnoreCase)))
                {
                    i = iClose + 1;
                }
                else
                {
                    result.Append(c);
                    i++;
                }
            }
            return result.ToString();
        }

        /// <summary>How many times match occurs in text (overlaps not counted); 0 for null or empty.</summary>
        public static long FindMatch(string text, string match)
        {
            if (string.IsNullOrEmpty(text) || string.IsNullOrEmpty(match))
                return 0;
            long count = 0;
            int index = 0;
            while ((index = text.IndexOf(match, index, StringComparison.Ordinal)) >= 0)
            {
                count++;
                index += match.Length;
            }
            return count;
        }

        /// <summary>The text split at every separator, empty parts left out.</summary>
        public static IEnumerable<string> RemoveEmptyEntities(string text, string separator)
        {
            return text.Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries);
        }
    }
}
