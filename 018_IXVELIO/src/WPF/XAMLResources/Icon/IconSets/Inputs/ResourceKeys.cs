/*
 * Declares the lookup keys for input-device icons: three mouse buttons and a keyboard key. Each
 * key combines this type with an id string that the dictionary must match exactly.
 */
using System.Windows;
using System.Windows.Controls;


namespace IXVELIO.WPF.XAMLResources.Icon.IconSets.Inputs
{
	public static class ResourceKeys
	{
		#region Icons
			public static readonly ComponentResourceKey  Icon_MouseLeftButton = new ComponentResourceKey( typeof(ResourceKeys), "Icon_MouseLeftButton" );
			public static readonly ComponentResourceKey  Icon_MouseRightButton = new ComponentResourceKey( typeof(ResourceKeys), "Icon_MouseRightButton" );
			public static readonly ComponentResourceKey  Icon_MouseMiddleButton = new ComponentResourceKey( typeof(ResourceKeys), "Icon_MouseMiddleButton" );
			public static readonly ComponentResourceKey  Icon_KeyboardButton = new ComponentResourceKey( typeof(ResourceKeys), "Icon_KeyboardButton" );
		#endregion
	}
}
