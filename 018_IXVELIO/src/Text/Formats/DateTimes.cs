using System;
using System.Collections.Generic;

namespace IXVELIO.Text.Formats
{
    public static class DateTimes
    {
        /// <summary>
        /// A span in words, largest unit first, zero units left out: 1 day 2 hours 3 minutes 4
        /// seconds gives "1d 2h 3m 4s"; under a second gives "0s".
        /// </summary>
        public static string ReadableTime(TimeSpan t)
        {
            var parts = new List<string>();
            if (t.Days != 0) parts.Add(t.Days + "d");
            if (t.Hours != 0) parts.Add(t.Hours + "h");
            if (t.Minutes != 0) parts.Add(t.Minutes + "m");
            if (t.Seconds != 0 || parts.Count == 0) parts.Add(t.Seconds + "s");
            return string.Join(" ", parts);
        }
    }
}
