using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace CommonControls.Code.MainPlayer.DiffPatchParser
{
    /// <summary>
    /// Compares two line files (the player's per-frame lists, one frame a line) the way diff does,
    /// and gives the differences as change blocks. Line numbers are 1-based, so a line number is
    /// the frame number FileDiffHelper expects. A block holding lines of both files is a change;
    /// each such pair of lines gets its change as a percent of its characters, and a block whose
    /// paired lines all change by no more than minChangeToConsider percent is not reported.
    /// </summary>
    public class DiffPatchParser
    {
        public class ParseResult
        {
            public bool success { get; set; }
            public List<ChangeBlock> changeBlocks { get; set; } = new List<ChangeBlock>();
        }

        public ParseResult Parse(string file1, string file2, double minChangeToConsider)
        {
            var result = new ParseResult();
            if (!File.Exists(file1) || !File.Exists(file2))
                return result;

            string[] a = File.ReadAllLines(file1);
            string[] b = File.ReadAllLines(file2);

            foreach (var hunk in Diff(a, b))
            {
                int start1 = hunk.Item1, count1 = hunk.Item2, start2 = hunk.Item3, count2 = hunk.Item4;
                var cb = new ChangeBlock(start1 + 1, count1, start2 + 1, count2);
                for (int i = 0; i < count1; i++)
                    cb.AddFile1Change(start1 + i + 1, a[start1 + i]);
                for (int i = 0; i < count2; i++)
                    cb.AddFile2Change(start2 + i + 1, b[start2 + i]);

                for (int i = 0; i < Math.Min(count1, count2); i++)
                    cb.lineChangeAsPercent.Add(ChangeAsPercent(a[start1 + i], b[start2 + i]));
                cb.maxChangesAsPercent = cb.lineChangeAsPercent.Count > 0 ? cb.lineChangeAsPercent.Max() : 100;

                if (count1 == count2 && cb.maxChangesAsPercent <= minChangeToConsider)
                    continue;
                result.changeBlocks.Add(cb);
            }
            result.success = true;
            return result;
        }

        /// <summary>
        /// The share of character positions that differ between two lines, in percent of the
        /// longer line.
        /// </summary>
        private static double ChangeAsPercent(string x, string y)
        {
            int len = Math.Max(x.Length, y.Length);
            if (len == 0) return 0;
            int diff = len - Math.Min(x.Length, y.Length);
            for (int i = 0; i < Math.Min(x.Length, y.Length); i++)
                if (x[i] != y[i]) diff++;
            return diff * 100.0 / len;
        }

        /// <summary>
        /// Myers' shortest edit script, returned as hunks (0-based start and count in each file) of
        /// consecutive removed and added lines.
        /// </summary>
        private static List<Tuple<int, int, int, int>> Diff(string[] a, string[] b)
        {
            int n = a.Length, m = b.Length, max = n + m, offset = max + 1;
            var v = new int[2 * max + 3];
            var trace = new List<int[]>();
            int dFound = 0;
            for (int d = 0; d <= max; d++)
            {
                // Only the diagonals step d can reach back to are kept (k = -d-1 .. d+1).
                var snapshot = new int[2 * d + 3];
                Array.Copy(v, offset - d - 1, snapshot, 0, 2 * d + 3);
                trace.Add(snapshot);
                bool done = false;
                for (int k = -d; k <= d; k += 2)
                {
                    int x = (k == -d || (k != d && v[offset + k - 1] < v[offset + k + 1])) ? v[offset + k + 1] : v[offset + k - 1] + 1;
                    int y = x - k;
                    while (x < n && y < m && a[x] == b[y]) { x++; y++; }
                    v[offset + k] = x;
                    if (x >= n && y >= m) { done = true; break; }
                }
                if (done) { dFound = d; break; }
            }

            // Walk the trace back into single-line edits, then join neighbours into hunks.
            var removed = new bool[n];
            var added = new bool[m];
            int cx = n, cy = m;
            for (int d = dFound; d > 0; d--)
            {
                var vd = trace[d];
                int o = d + 1;
                int k = cx - cy;
                int prevK = (k == -d || (k != d && vd[o + k - 1] < vd[o + k + 1])) ? k + 1 : k - 1;
                int prevX = vd[o + prevK], prevY = prevX - prevK;
                while (cx > prevX && cy > prevY) { cx--; cy--; }
                if (cx == prevX) added[prevY] = true; else removed[prevX] = true;
                cx = prevX; cy = prevY;
            }

            var hunks = new List<Tuple<int, int, int, int>>();
            int i = 0, j = 0;
            while (i < n || j < m)
            {
                if (i < n && j < m && !removed[i] && !added[j]) { i++; j++; continue; }
                int s1 = i, s2 = j;
                while (i < n && removed[i]) i++;
                while (j < m && added[j]) j++;
                hunks.Add(Tuple.Create(s1, i - s1, s2, j - s2));
            }
            return hunks;
        }
    }
}
