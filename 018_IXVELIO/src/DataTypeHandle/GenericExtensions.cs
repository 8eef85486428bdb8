/*
 * Clamps any IComparable value; max is tested before min, and a type without IComparable throws
 * InvalidCastException.
 */
using System;

namespace IXVELIO.DataTypeHandle
{
	public static class GenericExtensions
	{

		public static T Clamp<T>(this T self, T min, T max)
		{
			var comparable = (IComparable)self;
			if (comparable.CompareTo(max) > 0) return max;
			else if (comparable.CompareTo(min) < 0) return min;
			return self;
		}
	}
}
