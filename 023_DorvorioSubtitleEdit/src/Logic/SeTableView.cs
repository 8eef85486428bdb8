/*
 * Shows a ListBox as a table. The control template docks a header Grid above the usual scrolling
 * items presenter. Every change to Columns rebuilds both the header cells and the item template,
 * so each row is a Grid built from the same column widths as the header. A cell shows either the
 * column's own template built for the item, or a trimmed TextBlock bound through the column's
 * Binding. The extension class adds a factory with single selection and Home/End navigation for
 * any selecting list.
 */
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Templates;
using Avalonia.Data;
using System.Collections.ObjectModel;

namespace Dorvorio.SubtitleEdit.Logic;

/// <summary>
/// One column of a <see cref="SeTableView"/>: its header, width, and either a bound text or a cell template.
/// </summary>
public class SeTableViewColumn
{
    public string Header { get; set; } = string.Empty;
    public GridLength Width { get; set; } = new(1, GridUnitType.Star);
    public BindingBase? Binding { get; set; }
    public IDataTemplate? CellTemplate { get; set; }
    public ControlTheme? CellTheme { get; set; }
    public ControlTheme? HeaderTheme { get; set; }
}

/// <summary>
/// A list drawn as a table: a header row over rows whose cells line up with the <see cref="Columns"/>.
/// </summary>
public class SeTableView : ListBox
{
    /// <summary>
    /// Created once per table and placed into the template. RebuildColumns refills it in place, so
    /// the template needs no rebuilding when columns change.
    /// </summary>
    private readonly Grid _header = new();

    /// <summary>
    /// Styles the control as a plain ListBox, so the ListBox theme and item container styles apply
    /// to this subclass.
    /// </summary>
    protected override Type StyleKeyOverride => typeof(ListBox);

    public ObservableCollection<SeTableViewColumn> Columns { get; } = new();

    /// <summary>Whether the header row is shown.</summary>
    public bool ShowHeader { get; set; } = true;

    /// <summary>Whether a line is drawn under each row.</summary>
    public bool ShowGridLines { get; set; }

    public SeTableView()
    {
        // Any add, remove or replace in Columns rebuilds both the header and the row template.
        Columns.CollectionChanged += (_, _) => RebuildColumns();
        Template = new FuncControlTemplate<SeTableView>((table, scope) =>
        {
            var presenter = new ItemsPresenter { Name = "PART_ItemsPresenter" }.RegisterInNameScope(scope);
            var scrollViewer = new ScrollViewer { Name = "PART_ScrollViewer", Content = presenter }.RegisterInNameScope(scope);
            var panel = new DockPanel();
            DockPanel.SetDock(table._header, Dock.Top);
            // ShowHeader is read only when the template is applied, so it has to be set before the
            // table is shown.
            table._header.IsVisible = table.ShowHeader;
            panel.Children.Add(table._header);
            // Added last so the scroll viewer fills the space the docked header leaves. The header
            // stays in place while the rows scroll vertically.
            panel.Children.Add(scrollViewer);
            return new Border
            {
                Child = panel,
                [!Border.BackgroundProperty] = table[!BackgroundProperty],
            };
        });
    }

    private void RebuildColumns()
    {
        _header.ColumnDefinitions.Clear();
        _header.Children.Clear();
        for (var i = 0; i < Columns.Count; i++)
        {
            _header.ColumnDefinitions.Add(new ColumnDefinition(Columns[i].Width));
            var cell = new ContentControl { Content = Columns[i].Header, Theme = Columns[i].HeaderTheme, FontWeight = FontWeight.SemiBold };
            Grid.SetColumn(cell, i);
            _header.Children.Add(cell);
        }

        // The template reads Columns and ShowGridLines each time a row is built, not when the
        // template was made. With recycling off, every item gets freshly built cells.
        ItemTemplate = new FuncDataTemplate<object>((item, _) =>
        {
            var row = new Grid();
            for (var i = 0; i < Columns.Count; i++)
            {
                var column = Columns[i];
                // Each row has its own Grid. Pixel or star widths line up with the header, while
                // Auto widths would size to each row's own content.
                row.ColumnDefinitions.Add(new ColumnDefinition(column.Width));
                Control content;
                if (column.CellTemplate != null)
                {
                    // A template that builds nothing still yields an empty cell, so later columns
                    // keep their places.
                    content = column.CellTemplate.Build(item) ?? new TextBlock();
                }
                else
                {
                    var text = new TextBlock { VerticalAlignment = VerticalAlignment.Center, TextTrimming = TextTrimming.CharacterEllipsis };
                    if (column.Binding != null)
                    {
                        // The binding resolves against the row's data context, which is the list
                        // item.
                        text.Bind(TextBlock.TextProperty, column.Binding);
                    }

                    content = text;
                }

                var cell = new ContentControl { Content = content, Theme = column.CellTheme };
                Grid.SetColumn(cell, i);
                row.Children.Add(cell);
            }

            return ShowGridLines
                ? new Border { Child = row, BorderBrush = EditorChrome.LineBrush, BorderThickness = new Thickness(0, 0, 0, 1) }
                : row;
        }, supportsRecycling: false);
    }
}

public static class TableViewExtras
{
    /// <summary>A table with single selection, with or without column headers and row lines.</summary>
    public static SeTableView MakeTableView(bool showHeader = true, bool showGridLines = false)
    {
        return new SeTableView { ShowHeader = showHeader, ShowGridLines = showGridLines, SelectionMode = SelectionMode.Single };
    }

    /// <summary>Home and End move the selection to the first and last row.</summary>
    public static void AttachListNavigation(SelectingItemsControl list)
    {
        list.KeyDown += (_, e) =>
        {
            var count = list.ItemCount;
            // With no rows, the keys are left unhandled and pass on to other handlers.
            if (count == 0)
            {
                return;
            }

            if (e.Key == Key.Home)
            {
                list.SelectedIndex = 0;
                // Marking the key handled keeps the list's own key handling from acting on it as
                // well.
                e.Handled = true;
            }
            else if (e.Key == Key.End)
            {
                list.SelectedIndex = count - 1;
                e.Handled = true;
            }
        };
    }
}
