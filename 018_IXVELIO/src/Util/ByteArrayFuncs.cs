/*
 * Replaces byte patterns inside arrays in one left-to-right pass.
 */
using System.Collections.Generic;

namespace IXVELIO.Util
{
    public static class ByteArrayFuncs
    {
        /// <summary>
        /// A copy of source with every occurrence of pattern (scanned left to right, not
        /// overlapping) replaced by replacement.
        /// </summary>
        public static byte[] Replace(byte[] source, byte[] pattern, byte[] replacement)
        {
            // With nothing to search for, the same array comes back rather than a copy.
            if (source == null || pattern == null || pattern.Length == 0)
                return source;

            var result = new List<byte>(source.Length);
            int i = 0;
            while (i < source.Length)
            {
                if (IsMatchAt(source, pattern, i))
                {
                    result.AddRange(replacement);
                    // Skipping the whole pattern keeps matches from overlapping: source {1,2,2,2},
                    // pattern {2,2} and replacement {9} give {1,9,2}, because the last 2 is too
                    // short to match.
                    i += pattern.Length;
                }
                else
                {
                    result.Add(source[i]);
                    i++;
                }
            }
            return result.ToArray();
        }

        private static bool IsMatchAt(byte[] source, byte[] pattern, int index)
        {
            // Guards the tail so the comparison loop never reads past the end of source.
            if (index + pattern.Length > source.Length)
                return false;
            for (int j = 0; j < pattern.Length; j++)
                if (source[index + j] != pattern[j])
                    return false;
            return true;
        }
    }
}
