// Stand-in for AvalonDock's DockingManager (Xceed.Wpf.AvalonDock): shows its LayoutRoot with plain
// WPF panels - a grid with splitters per panel or pane group, a tab strip per pane - and each
// anchorable floating window of the layout as a plain window. The view is rebuilt whenever the
// layout's shape changes (a content's Content follows by binding). There is no drag docking,
// auto-hide or theming.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using Xceed.Wpf.AvalonDock.Controls;
using Xceed.Wpf.AvalonDock.Layout;

namespace Xceed.Wpf.AvalonDock
{
    [ContentProperty(nameof(Layout))]
    public class DockingManager : Control
    {
        public static readonly DependencyProperty LayoutProperty = DependencyProperty.Register(
            nameof(Layout), typeof(LayoutRoot), typeof(DockingManager),
            new FrameworkPropertyMetadata(null, (d, e) => ((DockingManager)d).OnLayoutChanged((LayoutRoot)e.OldValue, (LayoutRoot)e.NewValue)));

        private readonly Border host = new Border();
        private readonly List<LayoutFloatingWindowControl> floatingWindows = new List<LayoutFloatingWindowControl>();
        private readonly List<ContentControl> contentControls = new List<ContentControl>();
        private bool rebuilding;

        public DockingManager()
        {
            AddVisualChild(host);
            AddLogicalChild(host);
            Layout = new LayoutRoot();
            Loaded += (s, e) => Rebuild();
            Unloaded += (s, e) => CloseFloatingWindows();
        }

        public LayoutRoot Layout
        {
            get { return (LayoutRoot)GetValue(LayoutProperty); }
            set { SetValue(LayoutProperty, value); }
        }

        /// <summary>Kept for the code that turns dropping off while in full screen; the stand-in has no drag docking.</summary>
        public bool DisableDrop { get; set; }

        /// <summary>The control showing Layout.RootPanel.</summary>
        public LayoutPanelControl LayoutRootPanel { get; private set; }

        /// <summary>The windows showing the layout's floating windows.</summary>
        public IEnumerable<LayoutFloatingWindowControl> FloatingWindows => floatingWindows.ToList();

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => host;

        protected override System.Collections.IEnumerator LogicalChildren => new object[] { host }.GetEnumerator();

        protected override Size MeasureOverride(Size constraint)
        {
            host.Measure(constraint);
            return host.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            host.Arrange(new Rect(arrangeBounds));
            return arrangeBounds;
        }

        private void OnLayoutChanged(LayoutRoot oldLayout, LayoutRoot newLayout)
        {
            if (oldLayout != null)
            {
                oldLayout.Updated -= OnLayoutUpdated;
                oldLayout.Manager = null;
            }
            if (newLayout != null)
            {
                newLayout.Manager = this;
                newLayout.Updated += OnLayoutUpdated;
            }
            Rebuild();
        }

        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            Rebuild();
        }

        /// <summary>Brings the window showing <paramref name="content"/> forward.</summary>
        internal void Activate(LayoutContent content)
        {
            var window = floatingWindows.FirstOrDefault(w => w.Model.Descendents().Contains(content));
            if (window != null)
                window.Activate();
        }

        private void Rebuild()
        {
            if (rebuilding)
                return;
            rebuilding = true;
            try
            {
                // Content can only stand in one control: release it from the old view first.
                foreach (var c in contentControls)
                {
                    System.Windows.Data.BindingOperations.ClearBinding(c, ContentControl.ContentProperty);
                    c.Content = null;
                }
                contentControls.Clear();
                CloseFloatingWindows();

                var root = Layout;
                LayoutRootPanel = root == null ? null : new LayoutPanelControl(root.RootPanel, this);
                host.Child = LayoutRootPanel;

                if (root == null || !IsLoaded)
                    return;
                var owner = Window.GetWindow(this);
                foreach (var fw in root.FloatingWindows.OfType<LayoutAnchorableFloatingWindow>())
                {
                    if (!HasVisibleContent(fw.RootPanel))
                        continue;
                    var window = new LayoutAnchorableFloatingWindowControl(fw, CreateView(fw.RootPanel));
                    if (owner != null && owner != window)
                        window.Owner = owner;
                    floatingWindows.Add(window);
                    window.Show();
                }
            }
            finally
            {
                rebuilding = false;
            }
        }

        private void CloseFloatingWindows()
        {
            foreach (var w in floatingWindows.ToList())
                w.CloseByManager();
            floatingWindows.Clear();
        }

        internal static bool HasVisibleContent(ILayoutElement element)
        {
            return element is LayoutContent || element.Descendents().OfType<LayoutContent>().Any();
        }

        /// <summary>The control that shows one layout element.</summary>
        internal FrameworkElement CreateView(ILayoutElement element)
        {
            switch (element)
            {
                case LayoutPanel panel: return new LayoutPanelControl(panel, this);
                case LayoutAnchorablePaneGroup group: return new LayoutAnchorablePaneGroupControl(group, this);
                case LayoutDocumentPaneGroup group: return new LayoutDocumentPaneGroupControl(group, this);
                case LayoutAnchorablePane pane: return new LayoutAnchorablePaneControl(pane, this);
                case LayoutDocumentPane pane: return new LayoutDocumentPaneControl(pane, this);
                default: return new Grid();
            }
        }

        internal ContentControl CreateContentView(LayoutContent content)
        {
            ContentControl view = content is LayoutAnchorable a ? new LayoutAnchorableControl(a) : new LayoutDocumentControl(content);
            view.SetBinding(ContentControl.ContentProperty, new System.Windows.Data.Binding(nameof(LayoutContent.Content)) { Source = content });
            contentControls.Add(view);
            return view;
        }
    }
}
