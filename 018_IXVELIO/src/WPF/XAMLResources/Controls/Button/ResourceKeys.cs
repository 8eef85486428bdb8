/*
 * Declares the lookup keys for button styles. Each key pairs this ResourceKeys type with an id
 * string, and a dictionary entry must use the same pair to be found.
 */
using System.Windows;


namespace IXVELIO.WPF.XAMLResources.Controls.Button
{
	public static class ResourceKeys
	{
		#region Button Styles
			public static readonly ComponentResourceKey  LinkButtonStyle = new ComponentResourceKey( typeof(ResourceKeys), "LinkButtonStyle" );
			public static readonly ComponentResourceKey  ButtonDefaultStyle = new ComponentResourceKey( typeof(ResourceKeys), "ButtonDefaultStyle" );

			public static readonly ComponentResourceKey  ButtonActionDefaultStyle = new ComponentResourceKey( typeof(ResourceKeys), "ButtonActionDefaultStyle" );
		#endregion
	}
}
