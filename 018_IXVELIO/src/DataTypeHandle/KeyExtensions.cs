/*
 * Exposes KeysUtil.GetNumericValueFromKey as an extension method on Key.
 */
using IXVELIO.WPF.Input;
using System.Windows.Input;

namespace IXVELIO.DataTypeHandle
{

	public static class KeyExtensions
	{
		public static int? GetNumericValue(this Key key) => KeysUtil.GetNumericValueFromKey(key);
	}
}
