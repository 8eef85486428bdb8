using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace CommonControls.Code
{
    /// <summary>
    /// Reads playlist tag lines such as "#EXT-X-STREAM-INF:BANDWIDTH=1280000,CODECS="avc1,mp4a"":
    /// the text after a header, and that text as separated key/value pairs.
    /// </summary>
    public static class HeaderLineExtensions
    {
        /// <summary>
        /// The text after the header, or null when the line does not start with it.
        /// </summary>
        public static string GetValueIfStartWithHeader(this string line, string header, StringComparison comparison)
        {
            if (line == null || !line.StartsWith(header, comparison))
                return null;
            return line.Substring(header.Length);
        }

        /// <summary>
        /// The key/value pairs after the header, or null when the line does not start with it.
        /// Separators inside double quotes do not split; a pair without the key/value separator
        /// gets an empty value.
        /// </summary>
        public static Dictionary<string, string> GetValuesIfStartWithHeader(this string line, string header, StringComparison comparison, string separator, string keyValueSeparator)
        {
            var value = line.GetValueIfStartWithHeader(header, comparison);
            if (value == null)
                return null;

            var result = new Dictionary<string, string>();
            foreach (var pair in value.SplitRow(separator))
            {
                int i = pair.IndexOf(keyValueSeparator, StringComparison.Ordinal);
                string key = (i < 0 ? pair : pair.Substring(0, i)).Trim();
                if (key.Length == 0)
                    continue;
                result[key] = i < 0 ? "" : pair.Substring(i + keyValueSeparator.Length).Trim();
            }
            return result;
        }

        /// <summary>
        /// Splits at each separator that is not inside double quotes; the quotes are kept.
        /// </summary>
        public static IEnumerable<string> SplitRow(this string row, string separator)
        {
            var parts = new List<string>();
            var current = new StringBuilder();
            bool quoted = false;
            for (int i = 0; i < row.Length; ++i)
            {
                if (row[i] == '"')
                    quoted = !quoted;
                if (!quoted && string.CompareOrdinal(row, i, separator, 0, separator.Length) == 0)
                {
                    parts.Add(current.ToString());
                    current.Clear();
                    i += separator.Length - 1;
                    continue;
                }
                current.Append(row[i]);
            }
            parts.Add(current.ToString());
            return parts;
        }
    }
}
