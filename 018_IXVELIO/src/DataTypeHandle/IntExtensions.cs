/*
 * Exposes Maths.GetDigitCount as an extension method on int.
 */
using IXVELIO.Util;

namespace IXVELIO.DataTypeHandle
{
	public static class IntExtensions
	{
		public static int GetDigitCount(this int number) => Maths.GetDigitCount(number);
	}
}
