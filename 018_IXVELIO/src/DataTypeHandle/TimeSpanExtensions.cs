/*
 * Formats a TimeSpan as readable text through the shared date-time formatter.
 */
using System;

namespace IXVELIO.DataTypeHandle
{
    public static class TimeSpanExtensions
    {
        public static string ReadableTime(this TimeSpan t) => Text.Formats.DateTimes.ReadableTime(t);
    }
}
