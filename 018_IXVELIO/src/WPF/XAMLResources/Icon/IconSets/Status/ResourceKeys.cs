/*
 * Declares the lookup keys for status icons: okay, error, warning, and machine connected or not
 * connected. Each key is found by this type together with its id string.
 */
using System.Windows;
using System.Windows.Controls;


namespace IXVELIO.WPF.XAMLResources.Icon.IconSets.Status
{
	public static class ResourceKeys
	{
		#region Icons
			public static readonly ComponentResourceKey  Icon_Okay = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Okay" );
			public static readonly ComponentResourceKey  Icon_Error = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Error" );
			public static readonly ComponentResourceKey  Icon_Warning = new ComponentResourceKey( typeof(ResourceKeys), "Icon_Warning" );


			/// <summary>
			/// The connected and not-connected icons are two distinct keys, so markup has to pick
			/// one of them rather than pass a state.
			/// </summary>
			public static readonly ComponentResourceKey  Icon_MachineConnected = new ComponentResourceKey( typeof(ResourceKeys), "Icon_MachineConnected");
			public static readonly ComponentResourceKey  Icon_MachineNotConnected = new ComponentResourceKey( typeof(ResourceKeys), "Icon_MachineNotConnected" );
		#endregion
	}
}
