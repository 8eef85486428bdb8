/*
 * Keeps a DataGrid's column widths across hiding and reloading. When the grid stops being visible,
 * it records each column's rendered width keyed by header text. On each Loaded, it writes those
 * widths back. The two steps share only the columnSettings object, so a restore has effect only
 * after a store has run or after that object was set from outside.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace IXVELIO.WPF.Controls
{
    public class DataGridExtended : DataGrid
    {
        public DataGridExtendedColumnSettings columnSettings { get; set; }
        public DataGridExtended()
        {
            this.Loaded += DataGridExtended_Loaded;
            this.IsVisibleChanged += DataGridExtended_IsVisibleChanged;
        }

        private void DataGridExtended_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The snapshot is taken only on hide, so a grid that is hidden and then loaded again
            // gets back the widths it had when it was hidden.
            if (!this.IsVisible) { StoreColumnSettings(); }
        }

        public void StoreColumnSettings()
        {
            //ذخیره کردن سایز ستون های جدول  
            columnSettings = new DataGridExtendedColumnSettings() { };
            columnSettings.columnSettings = new List<ColumnSetting>();
            foreach (DataGridColumn c in this.Columns)
            {
                // Entries are keyed by header text, so a renamed header loses its width.
                // ActualWidth stores the rendered pixel width, not a star or auto setting.
                ColumnSetting columnSetting = new ColumnSetting() { columnHeader = c.Header.ToString(), columnWidth = c.ActualWidth };
                columnSettings.columnSettings.Add(columnSetting);
            }
        }
        private void DataGridExtended_Loaded(object sender, RoutedEventArgs e)
        {
            //بازگرداندن سایز ستون های جدول  
            if (columnSettings != null)
            {
                foreach (DataGridColumn column in this.Columns)
                {
                    // Find returns the first entry with matching header text, so two columns
                    // sharing a header both get the first stored width.
                    ColumnSetting columnSetting = columnSettings.columnSettings.Find(x => x.columnHeader == column.Header.ToString());
                    if (columnSetting!=null) {
                        // A stored width of -1 or below counts as no width and, like a column with
                        // no entry, falls back to sizing to its header.
                        if (columnSetting.columnWidth > -1)
                        {
                            column.Width = columnSetting.columnWidth;
                        }
                        else
                        {
                            column.Width = DataGridLength.SizeToHeader;
                        }
                    }
                    else
                    {
                        column.Width = DataGridLength.SizeToHeader;
                    }
                }
            }
        }
    }

    public class ColumnSetting
    {
        public string columnHeader { get; set; }
        public double columnWidth { get; set; }
    }
    public class DataGridExtendedColumnSettings
    {
        public DataGridExtendedColumnSettings ()
        {
            columnSettings = new List<ColumnSetting>();
        }
        public List<ColumnSetting> columnSettings { get; set; }
    }

}
