/*
 * Declares the lookup keys for DataGrid text-column styles. Lookup compares the owning
 * ResourceKeys type together with the id string, so these ids cannot collide with same-named ids
 * in other ResourceKeys classes.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;


namespace IXVELIO.WPF.XAMLResources.Controls.DataGrid
{
	public static class ResourceKeys
	{
		#region DataGrid styles
			#region Cell related
				#region Text (columns)
					public static readonly ComponentResourceKey  DataGridTextColumn_CellStyle = new ComponentResourceKey( typeof(ResourceKeys), "DataGridTextColumn_CellStyle" );
					public static readonly ComponentResourceKey  DataGridTextColumn_CellStyle_VerticalAlignTop = new ComponentResourceKey( typeof(ResourceKeys), "DataGridTextColumn_CellStyle_VerticalAlignTop" );

					/// <summary>
					/// Element-style key, kept apart from the two cell-style keys above, so each
					/// can be set on a column independently.
					/// </summary>
					public static readonly ComponentResourceKey  DataGridTextColumn_ElementStyle_WithEllipsis = new ComponentResourceKey( typeof(ResourceKeys), "DataGridTextColumn_ElementStyle_WithEllipsis" );
				#endregion
			#endregion
		#endregion
	}
}
