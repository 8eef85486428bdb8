/*
 * Declares the lookup keys for StackPanel styles that hold action buttons. Each key is found by
 * the ResourceKeys type together with its id string.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;


namespace IXVELIO.WPF.XAMLResources.Controls.StackPanel
{
	public static class ResourceKeys
	{
		#region StackPanel Styles
			public static readonly ComponentResourceKey  ActionButtonsPanel = new ComponentResourceKey( typeof(ResourceKeys), "ActionButtonsPanel" );
			/// <summary>
			/// The bottom-right and bottom-left variants are separate keys, not parameters of
			/// ActionButtonsPanel.
			/// </summary>
			public static readonly ComponentResourceKey  ActionButtonsPanel_BottomRight = new ComponentResourceKey( typeof(ResourceKeys), "ActionButtonsPanel_BottomRight" );
			public static readonly ComponentResourceKey  ActionButtonsPanel_BottomLeft = new ComponentResourceKey( typeof(ResourceKeys), "ActionButtonsPanel_BottomLeft" );
		#endregion
	}
}
