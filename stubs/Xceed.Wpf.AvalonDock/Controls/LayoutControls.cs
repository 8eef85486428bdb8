// Stand-in for AvalonDock's view controls (Xceed.Wpf.AvalonDock.Controls): LayoutPanelControl and
// the pane group controls (a grid of their visible children with splitters, sized by
// DockWidth/DockHeight and writing the sizes back after a drag), the pane controls (a tab strip
// over the contents, the selected one shown) and LayoutAnchorableControl/LayoutDocumentControl
// (one content, with its Model).
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock.Controls
{
    /// <summary>
    /// Each control lays out its model once, in its constructor, and builds child views through
    /// DockingManager.CreateView and CreateContentView. After that, splitter sizes flow back to the
    /// model when a drag ends, and selection and titles flow from the model to the view. Any change
    /// of shape is met by DockingManager building new controls. Unlike AvalonDock, whose pane
    /// controls derive from TabControl, the panes here are DockPanels with a row of toggle buttons,
    /// and that row is shown only when a pane holds more than one content.
    /// </summary>
    public abstract class LayoutGridControl<T> : Grid where T : class, ILayoutElement
    {
        protected LayoutGridControl(LayoutGroup<T> model, DockingManager manager)
        {
            bool horizontal = model.Orientation == Orientation.Horizontal;
            var visible = model.Children.Where(DockingManager.HasVisibleContent).ToList();
            int cell = 0;
            foreach (var child in visible)
            {
                if (cell > 0)
                {
                    var splitter = new GridSplitter
                    {
                        HorizontalAlignment = HorizontalAlignment.Stretch,
                        VerticalAlignment = VerticalAlignment.Stretch,
                        ResizeBehavior = GridResizeBehavior.PreviousAndNext
                    };
                    if (horizontal) { ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(4) }); splitter.Width = 4; SetColumn(splitter, cell); }
                    else { RowDefinitions.Add(new RowDefinition { Height = new GridLength(4) }); splitter.Height = 4; SetRow(splitter, cell); }
                    splitter.DragCompleted += (s, e) => StoreSizes(visible, horizontal);
                    Children.Add(splitter);
                    cell++;
                }
                var positionable = child as LayoutPositionableElement;
                var view = manager.CreateView(child);
                if (horizontal)
                {
                    ColumnDefinitions.Add(new ColumnDefinition { Width = positionable?.DockWidth ?? new GridLength(1, GridUnitType.Star) });
                    SetColumn(view, cell);
                }
                else
                {
                    RowDefinitions.Add(new RowDefinition { Height = positionable?.DockHeight ?? new GridLength(1, GridUnitType.Star) });
                    SetRow(view, cell);
                }
                Children.Add(view);
                cell++;
            }
        }

        private void StoreSizes(System.Collections.Generic.List<T> visible, bool horizontal)
        {
            for (int i = 0; i < visible.Count; i++)
            {
                var positionable = visible[i] as LayoutPositionableElement;
                if (positionable == null)
                    continue;
                if (horizontal)
                    positionable.DockWidth = new GridLength(ColumnDefinitions[i * 2].ActualWidth, GridUnitType.Star);
                else
                    positionable.DockHeight = new GridLength(RowDefinitions[i * 2].ActualHeight, GridUnitType.Star);
            }
        }
    }

    public class LayoutPanelControl : LayoutGridControl<ILayoutPanelElement>
    {
        internal LayoutPanelControl(LayoutPanel model, DockingManager manager) : base(model, manager)
        {
            Model = model;
        }

        public LayoutPanel Model { get; private set; }
    }

    public class LayoutAnchorablePaneGroupControl : LayoutGridControl<ILayoutPanelElement>
    {
        internal LayoutAnchorablePaneGroupControl(LayoutAnchorablePaneGroup model, DockingManager manager) : base(model, manager)
        {
            Model = model;
        }

        public LayoutAnchorablePaneGroup Model { get; private set; }
    }

    public class LayoutDocumentPaneGroupControl : LayoutGridControl<ILayoutPanelElement>
    {
        internal LayoutDocumentPaneGroupControl(LayoutDocumentPaneGroup model, DockingManager manager) : base(model, manager)
        {
            Model = model;
        }

        public LayoutDocumentPaneGroup Model { get; private set; }
    }

    /// <summary>Tabs over the contents of a pane; every content's control stays in the visual tree, the unselected ones collapsed.</summary>
    public abstract class LayoutPaneControlBase<T> : DockPanel where T : LayoutContent
    {
        protected LayoutPaneControlBase(LayoutGroup<T> model, DockingManager manager)
        {
            var contents = model.Children.ToList();
            var views = new Grid();
            var tabs = new StackPanel { Orientation = Orientation.Horizontal };
            if (!contents.Any(c => c.IsSelected) && contents.Count > 0)
                contents[0].IsSelected = true;
            foreach (var content in contents)
            {
                var view = manager.CreateContentView(content);
                view.Visibility = content.IsSelected ? Visibility.Visible : Visibility.Collapsed;
                views.Children.Add(view);

                var tab = new ToggleButton { IsChecked = content.IsSelected, Padding = new Thickness(6, 1, 6, 1) };
                tab.SetBinding(ContentControl.ContentProperty, new Binding(nameof(LayoutContent.Title)) { Source = content });
                tab.Click += (s, e) => content.IsActive = true;
                tabs.Children.Add(tab);

                System.ComponentModel.PropertyChangedEventHandler onChanged = (s, e) =>
                {
                    if (e.PropertyName != nameof(LayoutContent.IsSelected))
                        return;
                    view.Visibility = content.IsSelected ? Visibility.Visible : Visibility.Collapsed;
                    tab.IsChecked = content.IsSelected;
                };
                // Followed only while shown, so views dropped by a rebuild leave the model alone.
                Loaded += (s, e) => { content.PropertyChanged -= onChanged; content.PropertyChanged += onChanged; onChanged(content, new System.ComponentModel.PropertyChangedEventArgs(nameof(LayoutContent.IsSelected))); };
                Unloaded += (s, e) => content.PropertyChanged -= onChanged;
            }
            if (contents.Count > 1)
            {
                SetDock(tabs, Dock.Bottom);
                Children.Add(tabs);
            }
            Children.Add(views);
        }
    }

    public class LayoutAnchorablePaneControl : LayoutPaneControlBase<LayoutAnchorable>
    {
        internal LayoutAnchorablePaneControl(LayoutAnchorablePane model, DockingManager manager) : base(model, manager)
        {
            Model = model;
        }

        public LayoutAnchorablePane Model { get; private set; }
    }

    public class LayoutDocumentPaneControl : LayoutPaneControlBase<LayoutContent>
    {
        internal LayoutDocumentPaneControl(LayoutDocumentPane model, DockingManager manager) : base(model, manager)
        {
            Model = model;
        }

        public LayoutDocumentPane Model { get; private set; }
    }

    public class LayoutAnchorableControl : ContentControl
    {
        internal LayoutAnchorableControl(LayoutAnchorable model)
        {
            Model = model;
        }

        public LayoutAnchorable Model { get; private set; }
    }

    public class LayoutDocumentControl : ContentControl
    {
        internal LayoutDocumentControl(LayoutContent model)
        {
            Model = model;
        }

        public LayoutContent Model { get; private set; }
    }
}
