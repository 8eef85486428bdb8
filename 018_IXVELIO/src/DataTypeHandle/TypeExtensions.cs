/*
 * IsDefaultValue compares a struct with default(T) through Equals; IsSubClassOfGeneric forwards to
 * ObjectHelper.
 */
using IXVELIO.Util;
using System;

namespace IXVELIO.DataTypeHandle
{
	public static class TypeExtensions
	{
		public static bool IsDefaultValue<T>(this T value) where T : struct => value.Equals(default(T));

		public static bool IsSubClassOfGeneric(this Type child, Type parent) => ObjectHelper.IsSubClassOfGeneric(child, parent);
	}
}
