using System;
using System.Collections.Generic;

namespace Dorvorio.SubtitleEdit.Core.Common;

public static class StringExtensions
{
    /// <summary>
    /// The lines of a text split on CRLF, LF or CR.
    /// </summary>
    public static List<string> SplitToLines(this string s)
    {
        return new List<string>(s.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'));
    }

    /// <summary>
    /// Words are runs of letters and digits (an apostrophe inside a word does not split it).
    /// </summary>
    public static int CountWords(this string source)
    {
        if (string.IsNullOrEmpty(source))
        {
            return 0;
        }

        var count = 0;
        var inWord = false;
        for (var i = 0; i < source.Length; i++)
        {
            var c = source[i];
            var isWordChar = char.IsLetterOrDigit(c) || (inWord && (c == '\'' || c == '’') && i + 1 < source.Length && char.IsLetter(source[i + 1]));
            if (isWordChar && !inWord)
            {
                count++;
            }

            inWord = isWordChar;
        }

        return count;
    }
}
