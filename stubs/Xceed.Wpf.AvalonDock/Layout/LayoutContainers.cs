// Stand-in for AvalonDock's layout containers (Xceed.Wpf.AvalonDock.Layout): LayoutRoot (root
// panel, floating windows, hidden anchorables), LayoutPanel, the pane groups, the anchorable and
// document panes and the anchorable floating window.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Markup;

namespace Xceed.Wpf.AvalonDock.Layout
{
    /// <summary>
    /// Containers keep their own Parent links. LayoutRoot makes itself the parent of the root panel
    /// and of every item added to FloatingWindows or Hidden, first removing the item from any
    /// earlier container, and raises Updated for the DockingManager on each such change.
    /// AvalonDock's LayoutRoot also holds the four auto-hide sides (LeftSide, RightSide, TopSide,
    /// BottomSide), which this stub lacks, so Children and ChildrenCount cover only the root panel,
    /// floating windows and hidden anchorables.
    /// </summary>
    [ContentProperty(nameof(RootPanel))]
    public class LayoutRoot : LayoutElement, ILayoutContainer
    {
        private LayoutPanel rootPanel;
        private DockingManager manager;

        public LayoutRoot()
        {
            FloatingWindows = new ObservableCollection<LayoutFloatingWindow>();
            Hidden = new ObservableCollection<LayoutAnchorable>();
            FloatingWindows.CollectionChanged += OnItemsChanged;
            Hidden.CollectionChanged += OnItemsChanged;
            RootPanel = new LayoutPanel();
        }

        /// <summary>Raised whenever an element is added, removed or moved anywhere in the layout.</summary>
        public event EventHandler Updated;

        public LayoutPanel RootPanel
        {
            get { return rootPanel; }
            set
            {
                if (rootPanel == value)
                    return;
                if (rootPanel != null && rootPanel.Parent == this)
                    rootPanel.Parent = null;
                rootPanel = value ?? new LayoutPanel();
                rootPanel.Parent = this;
                OnPropertyChanged();
                RaiseUpdated();
            }
        }

        public ObservableCollection<LayoutFloatingWindow> FloatingWindows { get; private set; }

        /// <summary>Hidden anchorables; their Parent is the root and PreviousContainerId names where Show puts them back.</summary>
        public ObservableCollection<LayoutAnchorable> Hidden { get; private set; }

        public DockingManager Manager
        {
            get { return manager; }
            internal set { manager = value; OnPropertyChanged(); }
        }

        public IEnumerable<ILayoutElement> Children
        {
            get
            {
                yield return rootPanel;
                foreach (var w in FloatingWindows.ToList())
                    yield return w;
                foreach (var h in Hidden.ToList())
                    yield return h;
            }
        }

        public int ChildrenCount => 1 + FloatingWindows.Count + Hidden.Count;

        public void RemoveChild(ILayoutElement element)
        {
            if (element is LayoutFloatingWindow w)
                FloatingWindows.Remove(w);
            else if (element is LayoutAnchorable a)
                Hidden.Remove(a);
        }

        internal void RaiseUpdated()
        {
            Updated?.Invoke(this, EventArgs.Empty);
        }

        private void OnItemsChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (LayoutElement old in e.OldItems)
                    if (old.Parent == this && !FloatingWindows.Contains(old as LayoutFloatingWindow) && !Hidden.Contains(old as LayoutAnchorable))
                        old.Parent = null;
            if (e.NewItems != null)
                foreach (LayoutElement added in e.NewItems)
                {
                    if (added.Parent != null && added.Parent != this)
                        added.Parent.RemoveChild(added);
                    added.Parent = this;
                }
            RaiseUpdated();
        }

        /// <summary>The pane or group carrying this Id, in the root panel or a floating window.</summary>
        internal ILayoutContainer FindContainerById(string id)
        {
            if (string.IsNullOrEmpty(id))
                return null;
            return rootPanel.Descendents().Concat(FloatingWindows.SelectMany(w => new ILayoutElement[] { w }.Concat(w.Descendents())))
                .OfType<LayoutAnchorablePane>().FirstOrDefault(p => p.Id == id);
        }
    }

    public class LayoutPanel : LayoutGroup<ILayoutPanelElement>, ILayoutPanelElement { }

    public class LayoutAnchorablePaneGroup : LayoutGroup<ILayoutPanelElement>, ILayoutPanelElement { }

    public class LayoutDocumentPaneGroup : LayoutGroup<ILayoutPanelElement>, ILayoutPanelElement { }

    public class LayoutAnchorablePane : LayoutGroup<LayoutAnchorable>, ILayoutPane
    {
        /// <summary>Identifies the pane in a saved layout, so hidden anchorables can return to it.</summary>
        public string Id { get; set; }
    }

    public class LayoutDocumentPane : LayoutGroup<LayoutContent>, ILayoutPane
    {
        public string Id { get; set; }
    }

    public abstract class LayoutFloatingWindow : LayoutElement, ILayoutContainer
    {
        public abstract IEnumerable<ILayoutElement> Children { get; }
        public abstract int ChildrenCount { get; }
        public abstract void RemoveChild(ILayoutElement element);
    }

    /// <summary>A floating window's layout: its panes stand in RootPanel.</summary>
    public class LayoutAnchorableFloatingWindow : LayoutFloatingWindow
    {
        private LayoutAnchorablePaneGroup rootPanel;

        public LayoutAnchorableFloatingWindow()
        {
            RootPanel = new LayoutAnchorablePaneGroup();
        }

        public LayoutAnchorablePaneGroup RootPanel
        {
            get { return rootPanel; }
            set
            {
                if (rootPanel != null && rootPanel.Parent == this)
                    rootPanel.Parent = null;
                rootPanel = value ?? new LayoutAnchorablePaneGroup();
                rootPanel.Parent = this;
                NotifyLayoutChanged();
            }
        }

        public override IEnumerable<ILayoutElement> Children
        {
            get { yield return rootPanel; }
        }

        public override int ChildrenCount => 1;

        public override void RemoveChild(ILayoutElement element)
        {
            if (element == rootPanel)
                RootPanel = null;
        }
    }

    [Flags]
    public enum AnchorableShowStrategy : byte
    {
        Most = 0x0001,
        Left = 0x0002,
        Right = 0x0004,
        Top = 0x0010,
        Bottom = 0x0020
    }
}
