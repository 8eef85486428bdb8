// Stand-in for BidiSharp (Bidi.LogicalToVisual), a Unicode bidirectional-text library no
// registry serves: reorders each line from logical to visual order.
using System.Collections.Generic;
using System.Text;

namespace BidiSharp
{
    public static class Bidi
    {
        /// <summary>
        /// Each line is reordered on its own. Right-to-left letters (Hebrew, Arabic and their
        /// presentation forms) form RTL runs; other letters and digits form LTR runs; spaces and
        /// punctuation take the direction of the runs on both sides when they agree, else the
        /// line's direction (that of its first strong letter). Runs against the line's direction
        /// keep their own order, the line's runs are laid out in its direction.
        /// </summary>
        public static string LogicalToVisual(string text)
        {
            string[] lines = text.Split('\n');
            for (int i = 0; i < lines.Length; i++)
            {
                lines[i] = LineToVisual(lines[i]);
            }
            return string.Join("\n", lines);
        }

        private static bool IsRtl(char c)
        {
            return RandALCat.isRandALCat(c);
        }

        private static bool IsLtr(char c)
        {
            return char.IsLetterOrDigit(c) && !IsRtl(c);
        }

        private static string LineToVisual(string line)
        {
            int n = line.Length;
            bool? baseRtl = null;
            foreach (char c in line)
            {
                if (IsRtl(c)) { baseRtl = true; break; }
                if (IsLtr(c)) { baseRtl = false; break; }
            }
            if (baseRtl == null)
                return line;

            // Direction of every character; neutrals resolved from their strong neighbours.
            bool[] rtl = new bool[n];
            bool[] strong = new bool[n];
            for (int i = 0; i < n; i++)
            {
                strong[i] = IsRtl(line[i]) || IsLtr(line[i]);
                rtl[i] = IsRtl(line[i]);
            }
            for (int i = 0; i < n; i++)
            {
                if (strong[i])
                    continue;
                int j = i;
                while (j < n && !strong[j])
                    j++;
                bool before = i > 0 ? rtl[i - 1] : baseRtl.Value;
                bool after = j < n ? rtl[j] : baseRtl.Value;
                bool dir = before == after ? before : baseRtl.Value;
                for (int k = i; k < j; k++)
                    rtl[k] = dir;
                i = j - 1;
            }

            // Runs of one direction, laid out in the line's direction; RTL runs are reversed.
            List<string> runs = new List<string>();
            int start = 0;
            for (int i = 1; i <= n; i++)
            {
                if (i == n || rtl[i] != rtl[start])
                {
                    string run = line.Substring(start, i - start);
                    if (rtl[start])
                    {
                        char[] chars = run.ToCharArray();
                        System.Array.Reverse(chars);
                        run = new string(chars);
                    }
                    runs.Add(run);
                    start = i;
                }
            }
            if (baseRtl.Value)
                runs.Reverse();
            StringBuilder sb = new StringBuilder();
            foreach (string run in runs)
                sb.Append(run);
            return sb.ToString();
        }
    }
}
