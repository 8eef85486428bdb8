using Avalonia.Controls;

namespace Dorvorio.SubtitleEdit.Logic;

public static class GridExtensions
{
    /// <summary>
    /// Adds <paramref name="control"/> to the grid's cell at <paramref name="row"/>, <paramref name="column"/>.
    /// </summary>
    public static void Add(this Grid grid, Control control, int row, int column = 0, int rowSpan = 1, int columnSpan = 1)
    {
        Grid.SetRow(control, row);
        Grid.SetColumn(control, column);
        Grid.SetRowSpan(control, rowSpan);
        Grid.SetColumnSpan(control, columnSpan);
        grid.Children.Add(control);
    }
}
