using System;

namespace IXVELIO.Util
{
    /// <summary>
    /// Flag arithmetic on integers and flag enums of any width. A flag may hold several bits;
    /// isBitEnable is true when the value and the flag share any bit.
    /// </summary>
    public static class Bitwise
    {
        private static ulong ToBits(object o)
        {
            if (o is Enum)
                o = Convert.ChangeType(o, Enum.GetUnderlyingType(o.GetType()));
            switch (o)
            {
                case sbyte v: return unchecked((ulong)v);
                case short v: return unchecked((ulong)v);
                case int v: return unchecked((ulong)v);
                case long v: return unchecked((ulong)v);
                default: return Convert.ToUInt64(o);
            }
        }

        private static T FromBits<T>(ulong bits)
        {
            Type type = typeof(T);
            Type underlying = type.IsEnum ? Enum.GetUnderlyingType(type) : type;
            object value;
            switch (Type.GetTypeCode(underlying))
            {
                case TypeCode.SByte: value = unchecked((sbyte)bits); break;
                case TypeCode.Byte: value = unchecked((byte)bits); break;
                case TypeCode.Int16: value = unchecked((short)bits); break;
                case TypeCode.UInt16: value = unchecked((ushort)bits); break;
                case TypeCode.Int32: value = unchecked((int)bits); break;
                case TypeCode.UInt32: value = unchecked((uint)bits); break;
                case TypeCode.Int64: value = unchecked((long)bits); break;
                default: value = bits; break;
            }
            return type.IsEnum ? (T)Enum.ToObject(type, value) : (T)value;
        }

        public static bool isBitEnable(object value, object flag)
        {
            return (ToBits(value) & ToBits(flag)) != 0;
        }

        /// <summary>The value with the flag's bits set.</summary>
        public static T setBitEnable<T>(object flag, T value)
        {
            return FromBits<T>(ToBits(value) | ToBits(flag));
        }

        /// <summary>The value with the flag's bits cleared.</summary>
        public static T setBitDisable<T>(object flag, T value)
        {
            return FromBits<T>(ToBits(value) & ~ToBits(flag));
        }

        /// <summary>Every flag the enum defines set (bEnable) or none.</summary>
        public static T getAllEnable<T>(bool bEnable) where T : struct
        {
            ulong bits = 0;
            if (bEnable)
                foreach (object v in Enum.GetValues(typeof(T)))
                    bits |= ToBits(v);
            return FromBits<T>(bits);
        }
    }
}
