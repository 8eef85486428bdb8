/*
 * Declares the lookup keys for popup resources: a popup style, a content-control template and
 * style, and shadow margins. Every key is created once with this type as owner and an id string,
 * and markup resolves it only against a dictionary entry that uses the same owner and id.
 */
using System.Windows;


namespace IXVELIO.WPF.XAMLResources.Controls.Popup
{
	public static class ResourceKeys
	{
		#region Popup Styles
			public static readonly ComponentResourceKey   PopupDefaultStyle = new ComponentResourceKey( typeof(ResourceKeys), "PopupDefaultStyle" );

			/// <summary>
			/// The template and the style have separate ids, so a dictionary can replace either one
			/// without touching the other.
			/// </summary>
			public static readonly ComponentResourceKey   PopupContentControlDefaultTemplate = new ComponentResourceKey( typeof(ResourceKeys), "PopupContentControlDefaultTemplate" );
			public static readonly ComponentResourceKey  PopupContentControlDefaultStyle = new ComponentResourceKey( typeof(ResourceKeys), "PopupContentControlDefaultStyle" );

			/// <summary>
			/// Five shadow-margin keys, one overall and one for each side. Each is its own lookup
			/// id, and none is derived from another.
			/// </summary>
			public static readonly ComponentResourceKey  PopupShadowMargin = new ComponentResourceKey( typeof(ResourceKeys), "PopupShadowMargin" );
			public static readonly ComponentResourceKey  PopupShadowMarginTop = new ComponentResourceKey( typeof(ResourceKeys), "PopupShadowMarginTop" );
			public static readonly ComponentResourceKey  PopupShadowMarginLeft = new ComponentResourceKey( typeof(ResourceKeys), "PopupShadowMarginLeft" );
			public static readonly ComponentResourceKey  PopupShadowMarginRight = new ComponentResourceKey( typeof(ResourceKeys), "PopupShadowMarginRight" );
			public static readonly ComponentResourceKey  PopupShadowMarginBottom = new ComponentResourceKey( typeof(ResourceKeys), "PopupShadowMarginBottom" );
		#endregion
	}
}
