// Stand-in for AvalonDock's layout model base (Xceed.Wpf.AvalonDock.Layout): ILayoutElement,
// ILayoutContainer, LayoutElement, LayoutPositionableElement and the generic LayoutGroup<T>, whose
// changes are reported to the LayoutRoot (and so to the DockingManager showing it).
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace Xceed.Wpf.AvalonDock.Layout
{
    public interface ILayoutElement
    {
        ILayoutContainer Parent { get; }
        LayoutRoot Root { get; }
    }

    public interface ILayoutContainer : ILayoutElement
    {
        IEnumerable<ILayoutElement> Children { get; }
        int ChildrenCount { get; }
        void RemoveChild(ILayoutElement element);
    }

    /// <summary>An element that can stand in a LayoutPanel.</summary>
    public interface ILayoutPanelElement : ILayoutElement { }

    public interface ILayoutPane : ILayoutPanelElement, ILayoutContainer { }

    public abstract class LayoutElement : DependencyObject, ILayoutElement, INotifyPropertyChanged
    {
        private ILayoutContainer parent;

        public event PropertyChangedEventHandler PropertyChanged;

        public ILayoutContainer Parent
        {
            get { return parent; }
            set
            {
                if (parent == value)
                    return;
                var old = parent;
                parent = value;
                OnParentChanged(old, value);
                OnPropertyChanged();
                OnPropertyChanged(nameof(Root));
            }
        }

        public LayoutRoot Root
        {
            get
            {
                ILayoutElement e = this;
                while (e.Parent != null)
                    e = e.Parent;
                return e as LayoutRoot;
            }
        }

        protected virtual void OnParentChanged(ILayoutContainer oldValue, ILayoutContainer newValue) { }

        protected void OnPropertyChanged([CallerMemberName] string name = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>Tells the root (and the manager showing it) that the layout's shape changed.</summary>
        internal void NotifyLayoutChanged()
        {
            Root?.RaiseUpdated();
        }

        /// <summary>Attributes read from a layout file that the stand-in does not use, written back unchanged.</summary>
        internal readonly Dictionary<string, string> ExtraAttributes = new Dictionary<string, string>();
    }

    public abstract class LayoutPositionableElement : LayoutElement
    {
        private GridLength dockWidth = new GridLength(1, GridUnitType.Star);
        private GridLength dockHeight = new GridLength(1, GridUnitType.Star);

        public GridLength DockWidth
        {
            get { return dockWidth; }
            set { dockWidth = value; OnPropertyChanged(); }
        }

        public GridLength DockHeight
        {
            get { return dockHeight; }
            set { dockHeight = value; OnPropertyChanged(); }
        }

        /// <summary>
        /// FloatingWidth, FloatingHeight, FloatingLeft and FloatingTop are plain properties in this
        /// stub and raise no PropertyChanged, unlike AvalonDock, whose setters raise change
        /// notifications.
        /// </summary>
        public double FloatingWidth { get; set; }
        public double FloatingHeight { get; set; }
        public double FloatingLeft { get; set; }
        public double FloatingTop { get; set; }
    }

    [ContentProperty(nameof(Children))]
    public abstract class LayoutGroup<T> : LayoutPositionableElement, ILayoutContainer where T : class, ILayoutElement
    {
        private readonly ObservableCollection<T> children = new ObservableCollection<T>();

        protected LayoutGroup()
        {
            children.CollectionChanged += OnChildrenChanged;
        }

        public ObservableCollection<T> Children => children;

        IEnumerable<ILayoutElement> ILayoutContainer.Children => children;

        public int ChildrenCount => children.Count;

        /// <summary>
        /// In this stub every group has an Orientation that raises no PropertyChanged when set; in
        /// AvalonDock only the panel and pane-group classes have one, and setting it raises change
        /// notifications.
        /// </summary>
        public Orientation Orientation { get; set; }

        public void RemoveChild(ILayoutElement element)
        {
            var child = element as T;
            if (child != null)
                children.Remove(child);
        }

        private void OnChildrenChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
                foreach (LayoutElement old in e.OldItems.OfType<LayoutElement>())
                    if (old.Parent == this && !children.Contains(old as T))
                        old.Parent = null;
            if (e.NewItems != null)
                foreach (LayoutElement added in e.NewItems.OfType<LayoutElement>())
                {
                    if (added.Parent != null && added.Parent != this)
                        added.Parent.RemoveChild(added);
                    added.Parent = this;
                }
            OnChildrenCollectionChanged();
            NotifyLayoutChanged();
        }

        protected virtual void OnChildrenCollectionChanged() { }
    }

    public static class LayoutElementExtensions
    {
        /// <summary>Every element below <paramref name="element"/>, depth first.</summary>
        public static IEnumerable<ILayoutElement> Descendents(this ILayoutElement element)
        {
            var container = element as ILayoutContainer;
            if (container == null)
                yield break;
            foreach (var child in container.Children.ToList())
            {
                yield return child;
                foreach (var d in child.Descendents())
                    yield return d;
            }
        }

        /// <summary>The layout elements of type T below <paramref name="element"/> (the code's name for Descendents().OfType&lt;T&gt;()).</summary>
        public static IEnumerable<T> FindAvalonLogicalChildren<T>(this ILayoutElement element)
        {
            return element == null ? Enumerable.Empty<T>() : element.Descendents().OfType<T>();
        }
    }
}
