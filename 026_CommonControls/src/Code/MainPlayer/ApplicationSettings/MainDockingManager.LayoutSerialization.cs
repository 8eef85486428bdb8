/*
 * Keeps the AvalonDock tool-window layout in step with the panel list, and builds each panel's
 * content lazily. Prepare puts every panel into the dock manager with a placeholder grid, adds
 * dynamic panels restored from the JSON settings, and saves the resulting layout as the default
 * XML before calling Load and Attach. Load runs the XML through PrepareDockXML and then registers
 * any SubtitleViewer anchorables that no panel knows yet. PrepareDockXML and Serialize map between
 * two element shapes for floating windows in opposite directions, so saved strings load back.
 * Feature flags hide panels, and license flags cover a panel's content with a notice.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using Xceed.Wpf.AvalonDock;
using Xceed.Wpf.AvalonDock.Layout;
using Xceed.Wpf.AvalonDock.Layout.Serialization;
using Xceed.Wpf.AvalonDock.Controls;
using System;
using CommonControls.Code.MainPlayer.Applications;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF;
using IXVELIO.WPF.Controls.AdornedControl;
using IXVELIO.WPF.Windows;
using System.IO;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.WPF.Behaviors;
using System.Windows.Controls;
using System.Xml.Linq;
using CommonClass.Applications;
using System.Windows.Interactivity;
using CommonControls.Controls.LoadingAdornedControl;
using Newtonsoft.Json;
using IXVELIO.WPF.Bindings.Converters;
using System.Windows.Data;
using CommonControls.Controls.MainPlayer.BindingConverters;
using System.Windows.Documents;
using System.Text;
using System.Collections.Generic;
using System.ComponentModel.Design.Serialization;
using System.Xml.Schema;
using IXVELIO.WPF.Commands;
using System.Xml.XPath;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    public partial class MainDockingManager : INotifyPropertyChanged
    {
        /// <summary>
        /// Combines the panels excluded by unusedPanelIDsBySymbol with NameDropper, which is added
        /// only while that feature is off; the result is computed again on every read.
        /// </summary>
        private IEnumerable<AppDockPanel.PanelID> unusedPanelIDs
        {
            get
            {
                List < AppDockPanel.PanelID > result = new List<AppDockPanel.PanelID>();
                if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.NameDropper))
                {
                    result.Add(AppDockPanel.PanelID.NameDropper);
                }
                return unusedPanelIDsBySymbol.Concat(result);
            }
        }
        private void FeaturesMgr_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var featureMgr = FeaturesMgr.Instance;
            // Only a change of featureFlags re-runs the hiding; other FeaturesMgr property changes
            // are ignored.
            if (e.PropertyName == nameof(featureMgr.featureFlags))
            {
                HidePanelsByFeatures();
            }
        }
        /// <summary>
        /// Only hides panels and never shows them, so a feature switched back on does not reopen a
        /// panel here.
        /// </summary>
        private void HidePanelsByFeatures()
        {
            unusedPanelIDsByFeatures.ForEach(pid =>
            {
                HidePanel(pid);
            });
            // SubtitleViewer panels are matched by dynamicPanelType rather than panel ID, because
            // each one is created at run time under its own content ID.
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.SubtitleEditors))
            {
                (from ap in appDockPanels where ap.dynamicPanelType == AppDockPanel.DynamicPanelType.SubtitleViewer select ap).ForEach(ap =>
                {
                    HidePanel(ap);
                });
            }
        }

        /// <summary>
        /// Returns an AdornerDecorator holding a ContentControl holding a LoadingAdornedControl
        /// holding c, so the caller must put the returned element, not c, into the tree.
        /// </summary>
        private FrameworkElement AttachLicenseWrapperControl(FrameworkElement c, LicenseFlag flag)
        {
            var licenseMgr = LicenseMgr.Instance();
            string strFlag = flag.ToString();
            string strProp = nameof(licenseMgr.licensedOptions);
            AdornerDecorator src = new AdornerDecorator();
            ContentControl src1 = new ContentControl();
            LoadingAdornedControl src2 = new LoadingAdornedControl()
            {
                Text = CommonControls.resources.Strings.LicenseRequiredInToolWindow
            }; 
            // The adorner's visibility follows licensedOptions through a converter chain that gets
            // the flag name as its parameter, so the notice updates whenever the license manager
            // raises a change for that property.
            src2.SetBinding(AdornedControl.IsAdornerVisibleProperty, new Binding(strProp)
            {
                Source = licenseMgr,
                Converter = new ChainConverter()
                {
                    _converters = new ValueConverterCollection { new BOOL_HasLicenseConverter(), new Bool_InvertedConverter() }
                },
                ConverterParameter = strFlag,
                Mode = BindingMode.OneWay
            }); 
            src2.Content = c;
            src1.Content = src2;
            src.Child = src1;
            // A second binding on the same property and flag drives c's own Visibility, so the
            // content and the notice switch together when licenseMgr reports a change.
            Binding binding = new Binding(strProp)
            {
                Source = licenseMgr,
                Converter = new ChainConverter()
                {
                    _converters = new ValueConverterCollection { new BOOL_HasLicenseConverter(), new Visibility_BoolConverter() { Inverted = true } }
                },
                ConverterParameter = strFlag,
                Mode = BindingMode.OneWay
            };
            c.SetBinding(UIElement.VisibilityProperty, binding);
            return src;
        }
        
            /// <summary>
            /// Order matters: every panel must be in the layout before Serialize takes the default
            /// snapshot, and Load relies on that snapshot.
            /// </summary>
            private void Prepare()
            {
                foreach (var p in this.appDockPanels)
                {
                    var la = p.layoutAnchorable;
                    // A panel whose anchorable is not in the dock manager yet is added and hidden
                    // at once, so it is known to the layout without being shown.
                    if (GetLayoutAnchorable(p) == null)
                    {
                        la.AddToLayout(this.dockingMgr, AnchorableShowStrategy.Most);
                        la.Hide();
                    }
                    // The grid is a placeholder content: the FocusFirst behavior and a focusable
                    // Control with no focus visual give the window something to focus before the
                    // real control exists in the border.
                    Grid grid = new Grid();
                    Interaction.GetBehaviors(grid).Add(new FocusFirst());
                    grid.Children.Add(new Control() { FocusVisualStyle = null });
                    Border border = new Border();
                    border.Tag = p;
                    // Loaded can fire several times as a window is docked, floated or re-parented,
                    // so the checks below make sure the control is built only once per panel.
                    border.Loaded += delegate { 
                            // A border measured at zero by zero is not really shown yet, so
                            // creation waits for a later Loaded event.
                            if (border.ActualWidth == 0 && border.ActualHeight == 0) {
                                return;
                            }
                            var adp = border.Tag as AppDockPanel;
                            if (adp == null) {
                                return;
                            }
                            if (adp.control != null)
                            {
                                return;
                            }
                            // A panel that already has a worker started is skipped even while its
                            // control is still null, which stops a second Loaded event from
                            // queuing a second build.
                            if(adp.bw != null) {
                                return;
                            }
                            var bw = new BackgroundWorker();
                            bw.WorkerSupportsCancellation = true;
                            bw.DoWork += delegate (object bsender, DoWorkEventArgs be) {
                                try
                                {
                                    // DoWork only queues the build on the UI dispatcher, because
                                    // it creates WPF elements; the try therefore covers only the
                                    // queuing, and anything thrown inside the queued action is
                                    // raised later on the UI thread.
                                    Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                                        SetActualLayoutAnchorable(adp);
                                        adp.actualLayoutAnchorable.Title = adp.layoutAnchorable.Title;
                                        if (adp.componentUri != null)
                                        {
                                            // A panel with a componentUri gets its control from
                                            // that XAML resource; one without it gets an empty
                                            // Control.
                                            adp.control = Application.LoadComponent(adp.componentUri) as FrameworkElement;
                                        }
                                        else
                                        {
                                            adp.control = new Control();
                                        }
                                        var cv = adp.control;
                                        // The prepared callback may return a different element to
                                        // display, such as a wrapper; from here on cv is what gets
                                        // shown, while adp.control stays the raw control.
                                        if (adp.controlPreparedCallback != null)
                                        {
                                            cv = adp.controlPreparedCallback(adp);
                                        }
                                        if (adp.licenseFlag != null)
                                        {
                                            cv = AttachLicenseWrapperControl(cv, (LicenseFlag)adp.licenseFlag);
                                        }
                                        // controlCreatedCallback receives adp.control, not the
                                        // wrapped cv, and runs only when the chain above produced
                                        // a non-null element.
                                        if (cv != null)
                                        {
                                            if (adp.controlCreatedCallback != null)
                                            {
                                                adp.controlCreatedCallback(adp.control);
                                            };
                                        }
                                        border.Child = cv;
                                    
                                    }));
                                }
                                catch (Exception ex)
                                {
                                }
                            };
                            bw.RunWorkerCompleted += delegate (object bsender, RunWorkerCompletedEventArgs be) { 
                            };
                            // bw is stored before RunWorkerAsync so that the check against adp.bw
                            // sees it on any later Loaded event.
                            adp.bw = bw;
                            bw.RunWorkerAsync();

                        
                    };
                    grid.Children.Add(border);
                    p.containerBorder = border;
                    la.Content = grid;
                }
                try
                {
                    // Restores panels created at run time from the settings JSON; if the JSON is
                    // malformed, the exception is swallowed and any panels added before the
                    // failure stay.
                    var preData = JsonConvert.DeserializeObject<IEnumerable<AppDockPanel>>(settings.dyanmic_AppDockPanels_JSON);
                    if (preData != null)
                    {
                        foreach (var predefined in preData)
                        {
                            var la = predefined.layoutAnchorable;
                            // A stored floating size of 0 is replaced with
                            // DefaultFloatingWindowSize, so a floated panel never opens at zero
                            // width or height.
                            if (la.FloatingWidth == 0)
                            {
                                la.FloatingWidth = DefaultFloatingWindowSize.Width;
                            }
                            if(la.FloatingHeight == 0)
                            {
                                la.FloatingHeight = DefaultFloatingWindowSize.Height;
                            }
                            // A restored panel whose content ID starts with SubtitleViewer, in any
                            // case, is marked as that dynamic type, so feature hiding and the Load
                            // scan treat it like one created at run time.
                            if (la.ContentId.StartsWith("SubtitleViewer", StringComparison.OrdinalIgnoreCase))
                            {
                                predefined.dynamicPanelType = AppDockPanel.DynamicPanelType.SubtitleViewer;
                            }
                            this.appDockPanels.Add(predefined);
                            la.AddToLayout(this.dockingMgr, AnchorableShowStrategy.Most);
                            la.Hide();
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                // The snapshot taken here, with all panels present and hidden, becomes the
                // fallback layout that Load uses when it gets no XML.
                defaultDockingStateXML = Serialize();
                Load();
                Attach();
            }

        /// <summary>
        /// Windows whose Left and Top are both 0 are left alone; every other floating window is
        /// pulled back on screen using a margin of 30.
        /// </summary>
        private void MakeFloatingWindowsInBounds()
        {
            var fws = dockingMgr?.FloatingWindows;
            if (fws.IsNullOrEmpty())
            {
                return;
            }
            fws.Where(fw => fw.Left != 0 || fw.Top != 0).ForEach(w => { 
                WindowsUIHelper.MakeWindowInBounds(w, 30);
            });
        }

      
        /// <summary>
        /// A null argument loads the default snapshot from Prepare; every failure, including bad
        /// XML, is caught and leaves the layout as it was.
        /// </summary>
        private void Load(string xml = null)
        {
            try
            {
                if (xml == null)
                {
                    xml = defaultDockingStateXML;
                }
                // PrepareDockXML returns null for empty input, and a StringReader over null
                // throws, so an empty string ends in the catch below without loading anything.
                xml = PrepareDockXML(xml);
                var serializer = new XmlLayoutSerializer(this.dockingMgr);
                using (var reader = new StringReader(xml))
                    serializer.Deserialize(reader);
                MakeFloatingWindowsInBounds();
                // After deserializing, SubtitleViewer anchorables restored from the XML that have
                // no matching panel get one, so later hiding and persistence can find them.
                foreach (var la in GetAllLayoutAnchorable())
                {
                    if (la != null)
                    {
                        var contentID = la.ContentId;
                        if (contentID != null && contentID.StartsWith("SubtitleViewer", StringComparison.OrdinalIgnoreCase))
                        {
                            if (appDockPanels.FirstOrDefault(p => p.layoutAnchorable?.ContentId == contentID) == null)
                            {
                                // The new panel's layoutAnchorable is a separate template with
                                // default settings, while actualLayoutAnchorable points at the
                                // restored instance in the live layout.
                                AppDockPanel p = new AppDockPanel()
                                {
                                    layoutAnchorable = new LayoutAnchorable()
                                    {
                                        CanClose = true,
                                        CanAutoHide = false,
                                        FloatingHeight = DefaultFloatingWindowSize.Height,
                                        FloatingWidth = DefaultFloatingWindowSize.Width,
                                        ContentId = contentID,
                                        Title = contentID
                                    },
                                    actualLayoutAnchorable = la,
                                    dynamicPanelType = AppDockPanel.DynamicPanelType.SubtitleViewer

                                };
                                // Removing the handler before adding it keeps one subscription,
                                // even if the same anchorable is visited again.
                                p.actualLayoutAnchorable.IsVisibleChanged -= la_IsVisibleChanged;
                                p.actualLayoutAnchorable.IsVisibleChanged += la_IsVisibleChanged;
                                SetActualLayoutAnchorableIconStyle(p);
                                // DynamicCreatedAndPersist marks the panel as created at run time,
                                // separate from the fixed panel IDs.
                                p.panelID = AppDockPanel.PanelID.DynamicCreatedAndPersist;
                                this.appDockPanels.Add(p);
                            }
                        }
                    }
                }

            }
            catch (Exception ex)
            {
            }

        }

        private void LoadWithXml(string xml)
        {
            Load(xml);
        }

        /// <summary>
        /// Serializes only the panel's template anchorable and reformats it through XElement, which
        /// throws if the output is not one well-formed element.
        /// </summary>
        private string SerializeDockingPanel(AppDockPanel appDockPanel)
        {
            StringBuilder serialisedString = new StringBuilder();
            using (StringWriter writer = new StringWriter(serialisedString))
            {
                dockPanelSerializer.Serialize(writer, appDockPanel.layoutAnchorable);

                return XElement.Parse(serialisedString.ToString()).ToString();
            }
        }
        /// <summary>
        /// Returns the first direct child with that name, or appends an empty one to parent and
        /// returns that.
        /// </summary>
        private XElement GetOrCreateChildrenByName(XElement parent, string name)
        {
            var result = parent.Element(name);
            if (result == null)
            {
                result = new XElement(name);
                parent.Add(result);
            }
            return result;
        }
        /// <summary>
        /// Returns null for null or empty input, otherwise the reworked document as a string, for
        /// Load to pass to XmlLayoutSerializer.
        /// </summary>
        private string PrepareDockXML(string dockXML)
        {
            if (dockXML.IsNullOrEmpty())
            {
                return null;
            }
            var appPanels = this.appDockPanels.ToList();
            var panelsToAdd = new List<AppDockPanel>();
            var dock = XDocument.Parse(dockXML); 
            var allLayoutAnchorables = dock.Descendants("LayoutAnchorable").Where(l => l.Attribute("ContentId") != null).ToList();
            // Anchorables sharing a ContentId are cut down to the first in document order; for
            // example, three with the same ID leave one, so the same panel is not restored twice.
            foreach (var g in from la in allLayoutAnchorables group la by la.Attribute("ContentId").Value into g where g.Count() > 1 select g)
            {
                g.Skip(1).ForEach(la => { la.Remove(); });
            }
            // The list is collected again because the removals above detached elements that the
            // earlier list still held.
            allLayoutAnchorables = dock.Descendants("LayoutAnchorable").Where(l => l.Attribute("ContentId") != null).ToList();
            foreach (var adp in appPanels)
            {
                // Every panel with no anchorable of its ContentId anywhere in the XML is queued to
                // be added as a hidden floating panel.
                if (allLayoutAnchorables.FirstOrDefault(n => n.Attribute("ContentId").Value == adp.layoutAnchorable.ContentId) == null)
                {
                    panelsToAdd.Add(adp);
                }
            }

            var root = dock.Root;
            var floatingWindows = GetOrCreateChildrenByName(root, "FloatingWindows");
            // Hidden anchorables with no PreviousContainerId would have nowhere to reopen, so
            // known ones are taken out and re-added below with a floating container; unknown
            // content IDs are left as they are.
            var hidden = root.XPathSelectElement("Hidden");
            if (hidden != null)
            {
                var hiddenAnchorables = hidden.XPathSelectElements("LayoutAnchorable");
                var removedAnchorables = new List<XElement>();
                foreach (var anchorables in hiddenAnchorables)
                {
                    if (anchorables.Attribute("PreviousContainerId") == null)
                    {
                        var contentID = anchorables.Attribute("ContentId").Value;
                        var knownPanel = appPanels.FirstOrDefault(ap => ap.layoutAnchorable.ContentId == contentID);
                        if (knownPanel == null)
                        {
                            continue;
                        }
                        if (!panelsToAdd.Any(adp => adp.layoutAnchorable.ContentId == contentID))
                        {
                            panelsToAdd.Add(knownPanel);
                        }
                        removedAnchorables.Add(anchorables);
                    }
                }
                // Removal waits until after the loop so the sequence being enumerated is not
                // changed while it is read.
                removedAnchorables.ForEach(rla => { rla.Remove(); });
            }           
                // Found or created only after the removals, so a document with no Hidden element
                // still gets one for the queued panels.
                var noContainerHidden = GetOrCreateChildrenByName(root, "Hidden");
            XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
            int i = 0;
            foreach (var adp in panelsToAdd)
            {
                // Each queued panel gets a container ID made of a fixed prefix and a running
                // counter (prefix+"0", prefix+"1", and so on), which links its Hidden entry to the
                // floating window built next.
                var pid = $"77765ece-22ad-487d-b242-a0ee35ac46b8{i++}";
                var panelXML = XElement.Parse(SerializeDockingPanel(adp));
                panelXML.SetAttributeValue("PreviousContainerId", pid);
                panelXML.SetAttributeValue("PreviousContainerIndex", 0);
                noContainerHidden.Add(panelXML);
                // The floating window comes from the WrapperPanel template filled with the same
                // ID, so showing the hidden panel reopens it floating, and it gets an xsi:type of
                // LayoutAnchorableFloatingWindow.
                var floatingWindowXML = XElement.Parse(string.Format(WrapperPanel.LayoutFloatingWindowXML, pid));
                floatingWindowXML.SetAttributeValue(XNamespace.Xmlns + "xsi", xsi);
                floatingWindowXML.SetAttributeValue(xsi + "type", "LayoutAnchorableFloatingWindow");
                floatingWindows.Add(floatingWindowXML);
            }
            var hasxsi = false;
            // Only a root that declares the xsi prefix with the schema-instance namespace, as
            // Serialize writes it, gets the renaming below.
            if (root.Attributes().FirstOrDefault(a => a.Name.LocalName == "xsi" && a.Value == xsi.NamespaceName) != null)
            {
                hasxsi = true;
            }
            if (hasxsi)
            {
                var floatingWindowsOld = root.XPathSelectElements("FloatingWindows/LayoutFloatingWindow");
                foreach (var w in floatingWindowsOld)
                {
                    var type = w.Attributes().FirstOrDefault(a => a.Name.LocalName == "type");
                    if (type != null && type.Value == "LayoutAnchorableFloatingWindow")
                    {
                        // Undoes Serialize's mapping: a LayoutFloatingWindow typed as
                        // LayoutAnchorableFloatingWindow becomes that element again, and its
                        // RootPanel becomes LayoutAnchorablePaneGroup.
                        w.Name = "LayoutAnchorableFloatingWindow";
                        var rootPanel = w.Element("RootPanel");
                        if(rootPanel != null)
                        {
                            rootPanel.Name = "LayoutAnchorablePaneGroup";
                        }
                    }
                }
            }
            return dock.ToString();
        }

        /// <summary>
        /// Writes the live layout, then declares the xsd and xsi prefixes on the root and rewrites
        /// each LayoutAnchorableFloatingWindow as a LayoutFloatingWindow with an xsi:type and a
        /// RootPanel, the shape PrepareDockXML maps back.
        /// </summary>
        private string Serialize()
            {
                var serializer = new XmlLayoutSerializer(this.dockingMgr);
                StringBuilder serialisedString = new StringBuilder();
                string xml;
                using (StringWriter writer = new StringWriter(serialisedString))
                {
                    serializer.Serialize(writer);
                    xml = serialisedString.ToString();
                }
                try
                {
                    var xDocument = XDocument.Parse(xml);
                    var xRoot = xDocument.Root;
                    XNamespace xsd = "http://www.w3.org/2001/XMLSchema";
                    XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
                    // If the serializer already wrote one of these prefix attributes, adding it
                    // again throws, and the method falls through to return the unchanged XML.
                    xRoot.Add(new XAttribute(XNamespace.Xmlns + "xsd", xsd.NamespaceName),
                                    new XAttribute(XNamespace.Xmlns + "xsi", xsi.NamespaceName));
                    var floatingWindowsOld = xRoot.XPathSelectElements("FloatingWindows/LayoutAnchorableFloatingWindow");
                    foreach (var w in floatingWindowsOld)
                    {
                        w.Name = "LayoutFloatingWindow";
                        w.Add(new XAttribute(xsi + "type", "LayoutAnchorableFloatingWindow"));
                        var rootPanel = w.Element("LayoutAnchorablePaneGroup");
                        if (rootPanel != null)
                        {
                            rootPanel.Name = "RootPanel";
                        }
                    }
                    return xDocument.ToString();
                }
                catch (Exception ex)
                {

                }
                // Reached only when the XML could not be parsed or rewritten; the raw serializer
                // output is returned so a snapshot is still available.
                return xml;
            }

        /// <summary>
        /// Both arguments are ignored; every call raises the same isToolWindowVisibleChanged
        /// notification on the player controller.
        /// </summary>
        private void FireIsToolWindowVisibleChanged(AppDockPanel.PanelID? triggerByPanelID = default(AppDockPanel.PanelID?), bool? isVisible = default(bool?))
        {
            AXPlayerController.Instance().OnPropertyChanged("isToolWindowVisibleChanged");
        }
    }
}
