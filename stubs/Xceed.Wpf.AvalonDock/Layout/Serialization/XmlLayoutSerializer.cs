// Stand-in for AvalonDock's XmlLayoutSerializer (Xceed.Wpf.AvalonDock.Layout.Serialization):
// writes the manager's layout as XML (LayoutRoot > RootPanel, FloatingWindows, Hidden, with each
// element's attributes) and reads such XML into a new layout, handing each content the Content of
// the previous layout's content with the same ContentId (a content with no match is hidden), then
// sets it as the manager's layout. Floating windows are read both as
// <LayoutAnchorableFloatingWindow><LayoutAnchorablePaneGroup> and as
// <LayoutFloatingWindow xsi:type="LayoutAnchorableFloatingWindow"><RootPanel>.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Xml;
using System.Xml.Linq;

namespace Xceed.Wpf.AvalonDock.Layout.Serialization
{
    public class XmlLayoutSerializer
    {
        private static readonly GridLengthConverter gridLengthConverter = new GridLengthConverter();

        public XmlLayoutSerializer(DockingManager manager)
        {
            Manager = manager ?? throw new ArgumentNullException(nameof(manager));
        }

        public DockingManager Manager { get; private set; }

        #region Serialize
        public void Serialize(TextWriter writer)
        {
            ToXml(Manager.Layout).Save(writer);
        }

        private static XDocument ToXml(LayoutRoot root)
        {
            var x = new XElement("LayoutRoot");
            x.Add(WriteGroup(root.RootPanel, "RootPanel"));
            x.Add(new XElement("TopSide"), new XElement("RightSide"), new XElement("LeftSide"), new XElement("BottomSide"));
            x.Add(new XElement("FloatingWindows", root.FloatingWindows.OfType<LayoutAnchorableFloatingWindow>()
                .Select(w => new XElement("LayoutAnchorableFloatingWindow", WriteGroup(w.RootPanel, "LayoutAnchorablePaneGroup")))));
            x.Add(new XElement("Hidden", root.Hidden.Select(WriteContent)));
            return new XDocument(x);
        }

        private static XElement WriteElement(ILayoutElement element)
        {
            if (element is LayoutContent content)
                return WriteContent(content);
            return WriteGroup((LayoutPositionableElement)element, element.GetType().Name);
        }

        private static XElement WriteGroup(LayoutPositionableElement group, string name)
        {
            var x = new XElement(name);
            if (group is LayoutPanel || group is LayoutAnchorablePaneGroup || group is LayoutDocumentPaneGroup)
                x.SetAttributeValue("Orientation", GetOrientation(group).ToString());
            if (group is LayoutAnchorablePane ap && ap.Id != null)
                x.SetAttributeValue("Id", ap.Id);
            if (group is LayoutDocumentPane dp && dp.Id != null)
                x.SetAttributeValue("Id", dp.Id);
            if (!IsDefault(group.DockWidth))
                x.SetAttributeValue("DockWidth", gridLengthConverter.ConvertToInvariantString(group.DockWidth));
            if (!IsDefault(group.DockHeight))
                x.SetAttributeValue("DockHeight", gridLengthConverter.ConvertToInvariantString(group.DockHeight));
            if (group.FloatingWidth != 0) x.SetAttributeValue("FloatingWidth", group.FloatingWidth.ToString(CultureInfo.InvariantCulture));
            if (group.FloatingHeight != 0) x.SetAttributeValue("FloatingHeight", group.FloatingHeight.ToString(CultureInfo.InvariantCulture));
            if (group.FloatingLeft != 0) x.SetAttributeValue("FloatingLeft", group.FloatingLeft.ToString(CultureInfo.InvariantCulture));
            if (group.FloatingTop != 0) x.SetAttributeValue("FloatingTop", group.FloatingTop.ToString(CultureInfo.InvariantCulture));
            foreach (var extra in group.ExtraAttributes)
                x.SetAttributeValue(extra.Key, extra.Value);
            foreach (var child in ((ILayoutContainer)group).Children)
                x.Add(WriteElement(child));
            return x;
        }

        private static XElement WriteContent(LayoutContent content)
        {
            var sb = new System.Text.StringBuilder();
            using (var w = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                w.WriteStartElement(content.GetType().Name);
                content.WriteXml(w);
                w.WriteEndElement();
            }
            return XElement.Parse(sb.ToString());
        }

        private static bool IsDefault(GridLength length) => length.IsStar && length.Value == 1;

        private static Orientation GetOrientation(LayoutPositionableElement group)
        {
            switch (group)
            {
                case LayoutPanel p: return p.Orientation;
                case LayoutAnchorablePaneGroup g: return g.Orientation;
                case LayoutDocumentPaneGroup d: return d.Orientation;
                default: return Orientation.Horizontal;
            }
        }
        #endregion

        #region Deserialize
        public void Deserialize(TextReader reader)
        {
            Apply(XDocument.Load(reader));
        }

        private void Apply(XDocument document)
        {
            var x = document.Root;
            var root = new LayoutRoot();
            var rootPanel = x.Element("RootPanel");
            if (rootPanel != null)
                root.RootPanel = (LayoutPanel)ReadGroup(rootPanel, new LayoutPanel());
            var floating = x.Element("FloatingWindows");
            if (floating != null)
            {
                foreach (var fw in floating.Elements())
                {
                    var type = fw.Attributes().FirstOrDefault(a => a.Name.LocalName == "type")?.Value;
                    if (fw.Name.LocalName != "LayoutAnchorableFloatingWindow" && type != "LayoutAnchorableFloatingWindow")
                        continue;
                    var panel = fw.Element("LayoutAnchorablePaneGroup") ?? fw.Element("RootPanel");
                    var window = new LayoutAnchorableFloatingWindow();
                    if (panel != null)
                        window.RootPanel = (LayoutAnchorablePaneGroup)ReadGroup(panel, new LayoutAnchorablePaneGroup());
                    root.FloatingWindows.Add(window);
                }
            }
            var hidden = x.Element("Hidden");
            if (hidden != null)
                foreach (var h in hidden.Elements("LayoutAnchorable"))
                    root.Hidden.Add((LayoutAnchorable)ReadContent(h));

            // Contents take the Content of the previous layout's content with the same ContentId.
            var previous = Manager.Layout?.Descendents().OfType<LayoutContent>().Where(c => c.ContentId != null).ToList();
            foreach (var content in root.Descendents().OfType<LayoutContent>().Where(c => c.Content == null).ToList())
            {
                var match = previous?.FirstOrDefault(p => p.ContentId == content.ContentId && p.GetType() == content.GetType());
                if (match != null)
                {
                    var value = match.Content;
                    match.Content = null;
                    content.Content = value;
                }
                else if (content is LayoutAnchorable anchorable)
                    anchorable.Hide(false);
            }
            Manager.Layout = root;
        }

        private static LayoutPositionableElement ReadGroup(XElement x, LayoutPositionableElement group)
        {
            foreach (var a in x.Attributes())
            {
                if (a.IsNamespaceDeclaration || a.Name.NamespaceName.Length > 0)
                    continue;
                var name = a.Name.LocalName;
                var value = a.Value;
                switch (name)
                {
                    case "Orientation":
                        var orientation = (Orientation)Enum.Parse(typeof(Orientation), value);
                        if (group is LayoutPanel p) p.Orientation = orientation;
                        else if (group is LayoutAnchorablePaneGroup g) g.Orientation = orientation;
                        else if (group is LayoutDocumentPaneGroup d) d.Orientation = orientation;
                        break;
                    case "Id":
                        if (group is LayoutAnchorablePane ap) ap.Id = value;
                        else if (group is LayoutDocumentPane dp) dp.Id = value;
                        break;
                    case "DockWidth": group.DockWidth = (GridLength)gridLengthConverter.ConvertFromInvariantString(value); break;
                    case "DockHeight": group.DockHeight = (GridLength)gridLengthConverter.ConvertFromInvariantString(value); break;
                    case "FloatingWidth": group.FloatingWidth = double.Parse(value, CultureInfo.InvariantCulture); break;
                    case "FloatingHeight": group.FloatingHeight = double.Parse(value, CultureInfo.InvariantCulture); break;
                    case "FloatingLeft": group.FloatingLeft = double.Parse(value, CultureInfo.InvariantCulture); break;
                    case "FloatingTop": group.FloatingTop = double.Parse(value, CultureInfo.InvariantCulture); break;
                    default: group.ExtraAttributes[name] = value; break;
                }
            }
            foreach (var child in x.Elements())
            {
                var element = ReadElement(child);
                if (element == null)
                    continue;
                switch (group)
                {
                    case LayoutAnchorablePane pane: if (element is LayoutAnchorable a) pane.Children.Add(a); break;
                    case LayoutDocumentPane pane: if (element is LayoutContent c) pane.Children.Add(c); break;
                    case LayoutPanel panel: if (element is ILayoutPanelElement pe) panel.Children.Add(pe); break;
                    case LayoutAnchorablePaneGroup g: if (element is ILayoutPanelElement ge) g.Children.Add(ge); break;
                    case LayoutDocumentPaneGroup d: if (element is ILayoutPanelElement de) d.Children.Add(de); break;
                }
            }
            return group;
        }

        private static ILayoutElement ReadElement(XElement x)
        {
            switch (x.Name.LocalName)
            {
                case "LayoutPanel": return ReadGroup(x, new LayoutPanel());
                case "LayoutAnchorablePaneGroup": return ReadGroup(x, new LayoutAnchorablePaneGroup());
                case "LayoutDocumentPaneGroup": return ReadGroup(x, new LayoutDocumentPaneGroup());
                case "LayoutAnchorablePane": return ReadGroup(x, new LayoutAnchorablePane());
                case "LayoutDocumentPane": return ReadGroup(x, new LayoutDocumentPane());
                case "LayoutAnchorable":
                case "LayoutDocument": return ReadContent(x);
                default: return null;
            }
        }

        private static LayoutContent ReadContent(XElement x)
        {
            LayoutContent content = x.Name.LocalName == "LayoutDocument" ? new LayoutDocument() : new LayoutAnchorable();
            using (var reader = x.CreateReader())
            {
                reader.MoveToContent();
                content.ReadXml(reader);
            }
            return content;
        }
        #endregion
    }
}
