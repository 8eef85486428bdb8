using System;
using System.Collections.Generic;
using System.Linq;

namespace IXVELIO.Certificates
{
    internal static class helper
    {
        /// <summary>
        /// Return true if the value is not null.
        /// </summary>
        /// <typeparam name="T">Type the Value is associated with.</typeparam>
        /// <param name="value">The value that is being checked for null.</param>
        /// <returns></returns>
        public static bool NotNull<T>(this T value) where T : class
        {
            return !object.Equals(value, null);
        }

        /// <summary>
        /// Return true if the string value is null or empty.
        /// </summary>
        /// <param name="value">The value that is being checked for empty.</param>
        /// <returns></returns>
        public static bool IsEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Returns everything leading up to the character index.
        /// </summary>
        /// <param name="value">The value this extension method is being associated with.</param>
        /// <param name="end">The character index to return everything up to.</param>
        /// <returns></returns>
        public static string Before(this string value, int end)
        {
            if (end == 0)
                return string.Empty;
            return value.Between(0, end - 1);
        }

        /// <summary>
        /// Returns everything following the character index.
        /// </summary>
        /// <param name="value">The value this extension method is being associated with.</param>
        /// <param name="start">The character index to start returning from.</param>
        /// <returns></returns>
        public static string After(this string value, int start)
        {
            return value.Between(start + 1, int.MaxValue);
        }

        /// <summary>
        /// Extracts a substring between two inclusive indexes. Negative end starts from the end of the string.
        /// </summary>
        /// <param name="value">The value this extension method is being associated with.</param>
        /// <param name="start">The start index.</param>
        /// <param name="end">The ending index.</param>
        /// <returns></returns>
        public static string Between(this string value, int start, int end)
        {
            int strlength = string.IsNullOrEmpty(value) ? 0 : value.Length;

            if (start < 0)
                start += strlength;
            if (end < 0)
                end += strlength;

            // check for out of range positions and empty string.
            if (strlength == 0 || start > strlength - 1 || end < start)
                return string.Empty;

            // clip any out of bounds indexes.
            if (start < 0)
                start = 0;
            if (end >= strlength)
                end = strlength - 1;

            return value.Substring(start, (end - start) + 1);
        }

        /// <summary>
        /// Formats, similar to printf and sprintf.
        /// This extension is just a wrapper for string.Format()
        /// </summary>
        /// <param name="format"></param>
        /// <param name="args"></param>
        /// <returns>The resultant string.</returns>
        public static string Substitute(this string format, params object[] args)
        {
            string result = string.Empty;

            if (string.IsNullOrEmpty(format))
                // nothing to do with null or empty string format
                return result;

            if (args.Length == 0)
                // nothing to substitute with no args, just return the unmanipulated string
                return format;

            try
            {
                result = string.Format(format, args);
            }
            // Malformed strings, i.e. "The pigeon has {0 feathers and is {1}.", are returned as is.
            catch (FormatException)
            {
                result = format;
            }
            catch
            {
                result = "***";
            }

            return result;
        }

        public static V TryGet<K, V>(this Dictionary<K, V> dictionary, K key)
        {
            return TryGet(dictionary, key, default(V));
        }

        public static V TryGet<K, V>(this Dictionary<K, V> dictionary, K key, V defaultValue)
        {
            if (dictionary != null && dictionary.ContainsKey(key))
                return dictionary[key];
            else
                return defaultValue;
        }
    }
}
