/*
 * Declares the lookup keys under which converter instances are stored as resources. Markup
 * resolves a key only when a dictionary entry uses this type and the identical id string.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;


namespace IXVELIO.WPF.XAMLResources.Converters
{
	public static class ResourceKeys
	{
		#region Converters
			public static readonly ComponentResourceKey  INT_ElementDisplayIndexAtIEnumerableConverter = new ComponentResourceKey( typeof(ResourceKeys), "INT_ElementDisplayIndexAtIEnumerableConverter" );

			/// <summary>
			/// The two visibility keys differ only in their id, so markup must name the exact one
			/// it needs.
			/// </summary>
			public static readonly ComponentResourceKey  VISIBILITY_VisibleIfTrueConverter = new ComponentResourceKey( typeof(ResourceKeys), "VISIBILITY_VisibleIfTrueConverter" );
			public static readonly ComponentResourceKey  VISIBILITY_VisibleIfFalseConverter = new ComponentResourceKey( typeof(ResourceKeys), "VISIBILITY_VisibleIfFalseConverter" );
		#endregion
	}
}
