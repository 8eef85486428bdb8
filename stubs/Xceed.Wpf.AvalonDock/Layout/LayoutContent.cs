// Stand-in for AvalonDock's LayoutContent, LayoutAnchorable and LayoutDocument
// (Xceed.Wpf.AvalonDock.Layout): a titled piece of content kept in a pane, which an anchorable can
// hide (to LayoutRoot.Hidden, remembering its pane) and show again. Each writes and reads itself
// as one XML element with attributes, so XmlSerializer and XmlLayoutSerializer give the layout
// file format.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows.Markup;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Xceed.Wpf.AvalonDock.Layout
{
    /// <summary>
    /// Selecting a content clears IsSelected on its siblings, and setting IsActive selects it and
    /// asks the manager to bring its floating window forward. Hide and Show move an anchorable
    /// between a pane and LayoutRoot.Hidden, and Show finds the pane again by its Id. Attributes
    /// that are not known on reading are kept and written back unchanged.
    /// </summary>
    [ContentProperty(nameof(Content))]
    public abstract class LayoutContent : LayoutElement, IXmlSerializable
    {
        private string title;
        private object content;
        private bool isSelected, isActive;

        public string Title
        {
            get { return title; }
            set { title = value; OnPropertyChanged(); }
        }

        public object Content
        {
            get { return content; }
            set { content = value; OnPropertyChanged(); }
        }

        public string ContentId { get; set; }

        public bool CanClose { get; set; } = true;

        public bool CanFloat { get; set; } = true;

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                if (isSelected == value)
                    return;
                isSelected = value;
                if (value && Parent != null)
                    foreach (var sibling in Parent.Children.OfType<LayoutContent>().Where(c => c != this))
                        sibling.IsSelected = false;
                OnPropertyChanged();
            }
        }

        /// <summary>Setting it selects the content in its pane and brings its window forward.</summary>
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                // Other contents keep their IsActive here, unlike AvalonDock, where activating one
                // content clears the content that was active before it.
                isActive = value;
                if (value)
                {
                    IsSelected = true;
                    Root?.Manager?.Activate(this);
                }
                OnPropertyChanged();
            }
        }

        public double FloatingWidth { get; set; }
        public double FloatingHeight { get; set; }
        public double FloatingLeft { get; set; }
        public double FloatingTop { get; set; }

        /// <summary>Id of the pane a hidden content returns to, and its place there.</summary>
        public string PreviousContainerId { get; set; }
        public int PreviousContainerIndex { get; set; } = -1;

        /// <summary>Removes the content from the layout.</summary>
        public virtual void Close()
        {
            // The content is only removed in this stub and no Closed event is raised, unlike
            // AvalonDock's Close, which raises the content's Closed event.
            Parent?.RemoveChild(this);
        }

        #region XML
        XmlSchema IXmlSerializable.GetSchema() => null;

        public virtual void ReadXml(XmlReader reader)
        {
            if (reader.MoveToFirstAttribute())
            {
                do
                {
                    if (reader.Prefix == "xmlns" || reader.Name == "xmlns" || reader.NamespaceURI.Length > 0)
                        continue;
                    ReadAttribute(reader.LocalName, reader.Value);
                }
                while (reader.MoveToNextAttribute());
                reader.MoveToElement();
            }
            reader.Skip();
        }

        internal virtual void ReadAttribute(string name, string value)
        {
            switch (name)
            {
                case nameof(Title): title = value; break;
                case nameof(ContentId): ContentId = value; break;
                case nameof(CanClose): CanClose = XmlConvert.ToBoolean(value.ToLowerInvariant()); break;
                case nameof(CanFloat): CanFloat = XmlConvert.ToBoolean(value.ToLowerInvariant()); break;
                case nameof(IsSelected): isSelected = XmlConvert.ToBoolean(value.ToLowerInvariant()); break;
                case nameof(FloatingWidth): FloatingWidth = double.Parse(value, CultureInfo.InvariantCulture); break;
                case nameof(FloatingHeight): FloatingHeight = double.Parse(value, CultureInfo.InvariantCulture); break;
                case nameof(FloatingLeft): FloatingLeft = double.Parse(value, CultureInfo.InvariantCulture); break;
                case nameof(FloatingTop): FloatingTop = double.Parse(value, CultureInfo.InvariantCulture); break;
                case nameof(PreviousContainerId): PreviousContainerId = value; break;
                case nameof(PreviousContainerIndex): PreviousContainerIndex = int.Parse(value, CultureInfo.InvariantCulture); break;
                default: ExtraAttributes[name] = value; break;
            }
        }

        public virtual void WriteXml(XmlWriter writer)
        {
            if (title != null) writer.WriteAttributeString(nameof(Title), title);
            if (isSelected) writer.WriteAttributeString(nameof(IsSelected), "True");
            if (ContentId != null) writer.WriteAttributeString(nameof(ContentId), ContentId);
            if (FloatingLeft != 0) writer.WriteAttributeString(nameof(FloatingLeft), FloatingLeft.ToString(CultureInfo.InvariantCulture));
            if (FloatingTop != 0) writer.WriteAttributeString(nameof(FloatingTop), FloatingTop.ToString(CultureInfo.InvariantCulture));
            if (FloatingWidth != 0) writer.WriteAttributeString(nameof(FloatingWidth), FloatingWidth.ToString(CultureInfo.InvariantCulture));
            if (FloatingHeight != 0) writer.WriteAttributeString(nameof(FloatingHeight), FloatingHeight.ToString(CultureInfo.InvariantCulture));
            if (!CanClose) writer.WriteAttributeString(nameof(CanClose), "False");
            if (!CanFloat) writer.WriteAttributeString(nameof(CanFloat), "False");
            if (PreviousContainerId != null)
            {
                writer.WriteAttributeString(nameof(PreviousContainerId), PreviousContainerId);
                writer.WriteAttributeString(nameof(PreviousContainerIndex), PreviousContainerIndex.ToString(CultureInfo.InvariantCulture));
            }
            foreach (var extra in ExtraAttributes)
                writer.WriteAttributeString(extra.Key, extra.Value);
        }
        #endregion
    }

    public class LayoutDocument : LayoutContent { }

    public class LayoutAnchorable : LayoutContent
    {
        public bool CanHide { get; set; } = true;

        public bool CanAutoHide { get; set; } = true;

        /// <summary>Kept and saved for the code that sets them; the stand-in has no drag docking.</summary>
        public bool CanDock { get; set; } = true;
        public bool CanDockInto { get; set; } = true;

        /// <summary>True while the anchorable stands in a pane (not hidden, not removed).</summary>
        public bool IsVisible => Parent != null && !(Parent is LayoutRoot);

        public bool IsHidden => Parent is LayoutRoot;

        public event EventHandler IsVisibleChanged;

        public event EventHandler<CancelEventArgs> Hiding;

        protected override void OnParentChanged(ILayoutContainer oldValue, ILayoutContainer newValue)
        {
            bool wasVisible = oldValue != null && !(oldValue is LayoutRoot);
            if (wasVisible != IsVisible)
            {
                OnPropertyChanged(nameof(IsVisible));
                IsVisibleChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Moves the anchorable to LayoutRoot.Hidden, remembering its pane; Hiding may cancel it when <paramref name="cancelable"/>.</summary>
        public void Hide(bool cancelable = true)
        {
            if (!IsVisible)
                return;
            var args = new CancelEventArgs();
            Hiding?.Invoke(this, args);
            if (cancelable && args.Cancel)
                return;
            var root = Root;
            var pane = Parent;
            if (pane is LayoutAnchorablePane anchorablePane)
            {
                if (string.IsNullOrEmpty(anchorablePane.Id))
                    anchorablePane.Id = Guid.NewGuid().ToString();
                PreviousContainerId = anchorablePane.Id;
                PreviousContainerIndex = anchorablePane.Children.IndexOf(this);
            }
            pane.RemoveChild(this);
            if (root != null)
                root.Hidden.Add(this);
        }

        /// <summary>Puts a hidden anchorable back in the pane it left (or a new pane in the root panel) and selects it.</summary>
        public void Show()
        {
            if (IsVisible)
                return;
            var root = Root;
            if (root == null)
                return;
            var pane = root.FindContainerById(PreviousContainerId) as LayoutAnchorablePane;
            root.Hidden.Remove(this);
            if (pane == null)
            {
                pane = new LayoutAnchorablePane();
                root.RootPanel.Children.Add(pane);
            }
            int index = PreviousContainerIndex;
            if (index >= 0 && index <= pane.Children.Count)
                pane.Children.Insert(index, this);
            else
                pane.Children.Add(this);
            IsSelected = true;
        }

        /// <summary>Adds the anchorable in a new pane at the side <paramref name="strategy"/> names.</summary>
        public void AddToLayout(DockingManager manager, AnchorableShowStrategy strategy)
        {
            if (IsVisible || IsHidden)
                throw new InvalidOperationException("The anchorable is already in a layout");
            var root = manager.Layout;
            var pane = new LayoutAnchorablePane();
            if ((strategy & (AnchorableShowStrategy.Left | AnchorableShowStrategy.Top)) != 0)
                root.RootPanel.Children.Insert(0, pane);
            else
                root.RootPanel.Children.Add(pane);
            pane.Children.Add(this);
        }

        internal override void ReadAttribute(string name, string value)
        {
            switch (name)
            {
                case nameof(CanHide): CanHide = XmlConvert.ToBoolean(value.ToLowerInvariant()); break;
                case nameof(CanAutoHide): CanAutoHide = XmlConvert.ToBoolean(value.ToLowerInvariant()); break;
                case nameof(CanDock): CanDock = XmlConvert.ToBoolean(value.ToLowerInvariant()); break;
                case nameof(CanDockInto): CanDockInto = XmlConvert.ToBoolean(value.ToLowerInvariant()); break;
                default: base.ReadAttribute(name, value); break;
            }
        }

        public override void WriteXml(XmlWriter writer)
        {
            if (!CanHide) writer.WriteAttributeString(nameof(CanHide), "False");
            if (!CanAutoHide) writer.WriteAttributeString(nameof(CanAutoHide), "False");
            if (!CanDock) writer.WriteAttributeString(nameof(CanDock), "False");
            if (!CanDockInto) writer.WriteAttributeString(nameof(CanDockInto), "False");
            base.WriteXml(writer);
        }
    }
}
