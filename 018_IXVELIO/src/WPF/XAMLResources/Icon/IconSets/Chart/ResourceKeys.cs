/*
 * Declares the lookup key for the line-chart icon, built from this type and the id
 * "Icon_LineChart".
 */
using System.Windows;
using System.Windows.Controls;


namespace IXVELIO.WPF.XAMLResources.Icon.IconSets.Chart
{
	public static class ResourceKeys
	{
		#region Icons
			public static readonly ComponentResourceKey  Icon_LineChart = new ComponentResourceKey( typeof(ResourceKeys), "Icon_LineChart" );
		#endregion
	}
}
