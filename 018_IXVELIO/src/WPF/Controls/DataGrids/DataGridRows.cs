/*
 * Lists the DataGridRow containers of a grid's items lazily, in items-source order; a grid with no
 * ItemsSource yields nothing.
 */
namespace IXVELIO.WPF.Controls.DataGrids
{
    using System.Collections.Generic;
    using System.Windows.Controls;

    public class DataGridRows
    {
        public static IEnumerable<DataGridRow> GetDataGridRows(DataGrid grid)
        {
            var itemsSource = grid.ItemsSource;
            if (null == itemsSource) yield break;
            foreach (var item in itemsSource)
            {
                // Items whose rows are not currently generated, such as virtualized ones, give
                // null and are skipped.
                var row = grid.ItemContainerGenerator.ContainerFromItem(item) as DataGridRow;
                if (null != row) yield return row;
            }
        }
    }
}
