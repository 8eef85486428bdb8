using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace IXVELIO.DataTypeHandle
{
    /// <summary>
    /// Enum helpers for flags, cycling through values and reading attributes.
    /// </summary>
    public static class EnumExtensions
    {
        /// <summary>
        /// Holds a value widened to 64 bits. For uint or ulong underlying types it is stored as
        /// unsigned and for every other type as signed, so the OR in SetFlag never overflows.
        /// </summary>
        private sealed class _Value
        {
            private static readonly Type _UInt32 = typeof(uint);

            private static readonly Type _UInt64 = typeof(ulong);

            public readonly long? Signed;

            public readonly ulong? Unsigned;

            public _Value(object value, Type type)
            {
                if (!type.IsEnum)
                {
                    throw new ArgumentException("Value provided is not an enumerated type!");
                }

                Type enumType = Enum.GetUnderlyingType(type);

                if (enumType.Equals(_UInt32) || enumType.Equals(_UInt64))
                {
                    this.Unsigned = Convert.ToUInt64(value);
                }
                else
                {
                    this.Signed = Convert.ToInt64(value);
                }
            }
        }

        /// <summary>
        /// ORs append into value and parses the result back into value's enum type; T must be that
        /// enum type or the cast throws. Example: Read(1) with Write(2) gives 3.
        /// </summary>
        public static T SetFlag<T>(this Enum value, T append)
        {
            Type type = value.GetType();
            object result = value;
            var widenedAppend = new _Value(append, type);
            if (widenedAppend.Signed.HasValue)
            {
                result = Convert.ToInt64(value) | widenedAppend.Signed.Value;
            }
            else if (widenedAppend.Unsigned.HasValue)
            {
                result = Convert.ToUInt64(value) | widenedAppend.Unsigned.Value;
            }

            // Enum.Parse accepts a numeric string, so combined values with no named member still
            // convert.
            return (T)Enum.Parse(type, result.ToString());
        }
        public static T GetAttribute<T>(this Enum enumVal) where T : Attribute
        {
            return ObjectExtensions.GetAttribute<T>(enumVal);
        }

        /// <summary>
        /// The iterator could be start, end with handling each item from enum start one.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="src"></param>
        /// <returns></returns>
        public static T Next<T>(this T src) where T : struct
        {
            if (!typeof(T).IsEnum) throw new ArgumentException(String.Format("Argumnent {0} is not an Enum", typeof(T).FullName));

            // GetValues returns values in underlying-value order. After the last value, Next wraps
            // round to the first. A value not defined in the enum gives index -1 + 1 = 0, so the
            // first value is returned.
            T[] arr = (T[])Enum.GetValues(src.GetType());
            int j = Array.IndexOf<T>(arr, src) + 1;
            return (arr.Length == j) ? arr[0] : arr[j];
        }

        public static T? ParseFromCustomStringValueAttribute<T, TAttribute>(this string value, Func<TAttribute, string, bool> predicate) where T : struct where TAttribute : Attribute
        {
            var type = typeof(T);
            if (!type.IsEnum)
            {
                throw new ArgumentException($"Type {typeof(T).FullName} is not an Enum");
            }

            // The first field whose attribute matches wins, so duplicate attribute strings resolve
            // by field order. The value__ field has no such attribute, so it is never matched.
            var field = type.GetFields()
                .FirstOrDefault(f => f.GetCustomAttributes(typeof(TAttribute), false).Cast<TAttribute>().Any(a => predicate(a, value)));

            return field != null ? (T)field.GetValue(null) : (T?)null;
        }

        public static string GetDescriptionFromAttribute(this Enum value)
        {
            if (value == null)
            {
                return null;
            }

            // A flags combination or an undefined value gives null, because GetField returns null
            // for a name that is not a member.
            var attribute = value.GetType().GetField(value.ToString())?.GetCustomAttributes(typeof(DescriptionAttribute), true).FirstOrDefault() as DescriptionAttribute;

            if (attribute == null)
            {
                return null;
            }

            return attribute.Description;
        }
    }
}
