using System;

namespace IXVELIO.Util
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// RFC 3339 text of the time, e.g. 2024-05-01T10:20:30.000Z for UTC or
        /// 2024-05-01T10:20:30.000+09:00 for local; an unspecified kind is written as local.
        /// </summary>
        public static string ToRfc3339String(this DateTime dateTime)
        {
            if (dateTime.Kind == DateTimeKind.Utc)
                return dateTime.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'", System.Globalization.CultureInfo.InvariantCulture);
            return dateTime.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzz", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
