/*
 * Declares the lookup keys for form-level styles: field header, navigation tree view and
 * bottom-right action buttons. Each key combines this type with an id string that the resource
 * dictionary must match exactly.
 */
using System.Windows;
using System.Windows.Controls;


namespace IXVELIO.WPF.XAMLResources.Form
{
	public static class ResourceKeys
	{
		#region Styles
			public static readonly ComponentResourceKey  FieldHeaderStyle = new ComponentResourceKey( typeof(ResourceKeys), "FieldHeaderStyle");
			public static readonly ComponentResourceKey  NavigationTreeViewStyle = new ComponentResourceKey( typeof(ResourceKeys), "NavigationTreeViewStyle");
			public static readonly ComponentResourceKey  ActionButtonsAtBottomRightStyle = new ComponentResourceKey( typeof(ResourceKeys), "ActionButtonsAtBottomRightStyle");
		#endregion
	}
}
