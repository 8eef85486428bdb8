/*
 * Manages which dock panels exist, are shown and are hidden in a docking layout, and how their
 * state is saved. When the docking manager has loaded, each AppDockPanel entry is linked to the
 * live LayoutAnchorable with the same ContentId, and its initial options, icon and feature-based
 * hiding are applied. Show, hide and toggle requests all go through the entry's
 * actualLayoutAnchorable and report changes through FireIsToolWindowVisibleChanged. When the
 * owning window closes, closable panels are closed and the layout XML and persisted dynamic panels
 * are written to settings. After that, background workers are cancelled.
 */
using CommonClass.Applications;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.Themes.Icon;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.WPF.Behaviors;
using IXVELIO.WPF.Transversing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using Xceed.Wpf.AvalonDock;
using Xceed.Wpf.AvalonDock.Controls;
using Xceed.Wpf.AvalonDock.Layout;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    // information about main dockingManager.
    public partial class MainDockingManager : INotifyPropertyChanged
    {
        /// <summary>
        /// Yields the panel IDs whose feature is switched off in the FeaturesMgr singleton. Because
        /// this is an iterator, the flags are read again on every enumeration, so later flag
        /// changes show up in the result. Some features cover several panels: with InstantMessaging
        /// off, two IDs are yielded, and with Curio off, five are yielded.
        /// </summary>
        IEnumerable<AppDockPanel.PanelID> unusedPanelIDsByFeatures
        {
            get
            {
                var featuresMgr = Singleton<FeaturesMgr>.Instance;

                if (featuresMgr.IsEnable(FeaturesMgr.Feature.AudioMeter) == false)
                    yield return AppDockPanel.PanelID.AudioMeter;

                if (featuresMgr.IsEnable(FeaturesMgr.Feature.AudioRouting) == false)
                    yield return AppDockPanel.PanelID.AudioRouting;

                if (featuresMgr.IsEnable(FeaturesMgr.Feature.Vectorscope) == false)
                    yield return AppDockPanel.PanelID.Vectorscope;

                if (featuresMgr.IsEnable(FeaturesMgr.Feature.Spectrascope) == false)
                    yield return AppDockPanel.PanelID.Spectrascope;

                if (featuresMgr.IsEnable(FeaturesMgr.Feature.Waveform) == false)
                    yield return AppDockPanel.PanelID.Waveform;

                if (featuresMgr.IsEnable(FeaturesMgr.Feature.AssetMetadata) == false)
                    yield return AppDockPanel.PanelID.AssetMetadata;

                if (featuresMgr.IsEnable(FeaturesMgr.Feature.StatusPanel) == false)
                    yield return AppDockPanel.PanelID.StatusPanel;

                if (featuresMgr.IsEnable(FeaturesMgr.Feature.AudioPhaseMeter) == false)
                    yield return AppDockPanel.PanelID.AudioPhaseMeter;

                if (featuresMgr.IsEnable(FeaturesMgr.Feature.AudioWaveforms) == false)
                    yield return AppDockPanel.PanelID.AudioWaveforms;

                if (featuresMgr.IsEnable(FeaturesMgr.Feature.LoudnessMonitor) == false)
                    yield return AppDockPanel.PanelID.LoudnessMonitor;

                if (featuresMgr.IsEnable(FeaturesMgr.Feature.AudioMixer) == false)
                    yield return AppDockPanel.PanelID.AudioMixer;

                if (featuresMgr.IsEnable(FeaturesMgr.Feature.Playlist) == false)
                    yield return AppDockPanel.PanelID.Playlist;

                if (featuresMgr.IsEnable(FeaturesMgr.Feature.TachyonWormhole) == false)
                    yield return AppDockPanel.PanelID.TachyonWormhole;

                if (featuresMgr.IsEnable(FeaturesMgr.Feature.DorsaDexFarm) == false)
                    yield return AppDockPanel.PanelID.DorsaDexFarm;



                if (featuresMgr.IsEnable(FeaturesMgr.Feature.InstantMessaging) == false)
                {
                    yield return AppDockPanel.PanelID.GeneralInstantMessaging;
                    yield return AppDockPanel.PanelID.InstantMessaging;
                }

                if (featuresMgr.IsEnable(FeaturesMgr.Feature.NameDropper) == false)
                    yield return AppDockPanel.PanelID.NameDropper;

                if (featuresMgr.IsEnable(FeaturesMgr.Feature.Metadata_Timeline) == false)
                    yield return AppDockPanel.PanelID.Timeline;


                if (featuresMgr.IsEnable(FeaturesMgr.Feature.Curio) == false)
                {
                    yield return AppDockPanel.PanelID.CurioSearcher;
                    yield return AppDockPanel.PanelID.CurioSpeechToText;
                    yield return AppDockPanel.PanelID.CurioCaptions;
                    yield return AppDockPanel.PanelID.CurioTagsAndDescriptions;
                    yield return AppDockPanel.PanelID.CurioOCR;
                }

                // This branch yields something either way. With FilecomparableMode off, the four
                // comparison panels are reported as unused. With it on, LoggingViewer is reported
                // instead, so exactly one of the two groups is always treated as unused.
                if (featuresMgr.IsEnable(FeaturesMgr.Feature.FilecomparableMode) == false)
                {
                    yield return AppDockPanel.PanelID.Comparison_CompareSource;
                    yield return AppDockPanel.PanelID.Comparison_CompareResult;
                    yield return AppDockPanel.PanelID.TimelineForFileDifference;
                    // this is embedded in fileComparison MainDockPanel
                    yield return AppDockPanel.PanelID.AssetMetadata_CompareSource;
                }
                else
                {
                    yield return AppDockPanel.PanelID.LoggingViewer;
                }
            }
        }




        /// <summary>
        /// If the entry is already linked to a live anchorable, only the unused-panel check runs
        /// again. Otherwise the live anchorable is found by the template's ContentId and stored,
        /// and the ready actions are run. If no anchorable matches, the stored value is null and
        /// those actions return early.
        /// </summary>
        void SetActualLayoutAnchorable(MainDockingManager.AppDockPanel adp)
        {
            if (adp.actualLayoutAnchorable != null)
            {
                if (unusedPanelIDs.Contains(adp.panelID))
                {
                    HidePanel(adp); // hide unused default pannel if it's already added from json.
                }

                return;
            }

            var la = GetLayoutAnchorable(adp);
            adp.actualLayoutAnchorable = la;
            // if panel is default panel, then it might be hidden by unused Feature (at first)
            // and then leter modified by layoutSerializer.
            // so set again.
            DoActionWhenActualLayoutAnchroableIsReady(adp);
        }

        /// <summary>
        /// Removing the handler before adding it keeps exactly one subscription, even when this
        /// runs more than once for the same anchorable. Initial options are applied first, and the
        /// unused-panel check runs last. That way a panel for a disabled feature ends up hidden
        /// even if its initial options or the loaded layout would show it.
        /// </summary>
        void DoActionWhenActualLayoutAnchroableIsReady(AppDockPanel adp)
        {
            var la = adp?.actualLayoutAnchorable;
            if (la == null)
                return;

            la.IsVisibleChanged -= la_IsVisibleChanged;
            la.IsVisibleChanged += la_IsVisibleChanged;

            var initialOptions = adp.initialOptions;
            if (initialOptions != null)
            {
                if (initialOptions.title.IsNullOrEmpty() == false)
                {
                    // Only a non-empty title replaces the one already in the layout, so an empty
                    // option keeps the saved or default title.
                    la.Title = initialOptions.title;
                }

                if (initialOptions.hide)
                {
                    la.Hide();
                }
            }

            // icon
            SetActualLayoutAnchorableIconStyle(adp);

            if (unusedPanelIDs.Contains(adp.panelID))
            {
                HidePanel(adp); // hide unused default pannel if it's already added from json. 
            }
        }

        /// <summary>
        /// Starts from the entry's own icon style. Dynamic subtitle-viewer panels always get the
        /// subtitle-viewer resource style instead. The `as Style` cast gives null when the resource
        /// is not a Style, and a null style leaves the current icon unchanged.
        /// </summary>
        void SetActualLayoutAnchorableIconStyle(AppDockPanel adp)
        {
            if (adp == null)
                return;

            if (adp.actualLayoutAnchorable == null)
                return;

            var iconStyle = adp.iconStyle;
            if(adp.dynamicPanelType == AppDockPanel.DynamicPanelType.SubtitleViewer)
            {
                iconStyle = Application.Current.FindResource(ResourceKeys.Icon_TitleIcon_SubtitleViewer) as Style;
            }

            if(iconStyle != null)
                adp.actualLayoutAnchorable.SetValue(AP_LayoutContent.IconStyleProperty, iconStyle);
        }

        /// <summary>
        /// Closable panels are closed before serializing, so they are not written into stateXML.
        /// The ToList call matters because closing changes the layout collections that
        /// GetAllLayoutAnchorable enumerates lazily. Panels created at runtime with
        /// DynamicCreatedAndPersist are stored separately as JSON through the custom converter, and
        /// then both values are persisted together by settings.Save.
        /// </summary>
        void Save()
        {
            // close closable unfixed panels. for sample, subtitle viewer. (false for player control).
            GetAllLayoutAnchorable().Where(a => a.CanClose)
                                    .ToList()
                                    .ForEach(a =>
                                    {
                                        a.Close();
                                    });


            string xml = Serialize();
            settings.stateXML = xml;



            // serializing dynamic panels.
            var x = this.appDockPanels.Where(a => a.panelID == AppDockPanel.PanelID.DynamicCreatedAndPersist);
            settings.dyanmic_AppDockPanels_JSON = JsonConvert.SerializeObject(x, appDockPanel_LayoutAnchorable_JsonConverter);

            settings.Save();
        }

        /// <summary>
        /// Unsubscribing first means repeated Attach calls never run the Loaded handler twice.
        /// </summary>
        void Attach()
        {
            dockingMgr.Loaded -= dockingMgr_Loaded;
            dockingMgr.Loaded += dockingMgr_Loaded;
        }


        /// <summary>
        /// The order matters. Floating windows are first brought within bounds, then the two fixed
        /// anchorables are configured, then every panel entry is linked, and only then are disabled
        /// features hidden, once the links exist. The call with null arguments signals a general
        /// visibility change rather than one for a single panel. If the docking manager has no
        /// parent window, Closing is not hooked, so Save does not run from this path.
        /// </summary>
        void dockingMgr_Loaded(object sender, RoutedEventArgs e)
        {
            MakeFloatingWindowsInBounds();

            // OCX
            var laOCX = GetLayoutAnchorableOCX();
            if (laOCX != null)
            {
                // Changes the docking flags on the "LA_OCX" anchorable: CanDock is turned on and
                // CanDockInto is turned off.
                laOCX.CanDock = true;
                laOCX.CanDockInto = false;
            }


            var laPlayerControl = GetLayoutAnchorablePlayerControls();
            if (laPlayerControl != null)
            {
                var iconStyle = Application.Current.FindResource(ResourceKeys.Icon_TitleIcon_PlayerControls) as Style;
                if (iconStyle != null)
                {
                    laPlayerControl.SetValue(AP_LayoutContent.IconStyleProperty, iconStyle);
                }
                
                // The player-controls panel is always shown on load, whatever visibility the
                // restored layout gave it.
                laPlayerControl.Show();
            }


            foreach (var adp in appDockPanels)
            {
                SetActualLayoutAnchorable(adp);
            }

            HidePanelsByFeatures();

            FireIsToolWindowVisibleChanged(null, null);

            var win = Window.GetWindow(dockingMgr);
            if (win == null)
                return;

            win.Closing -= win_Closing;
            win.Closing += win_Closing;
        }

        /// <summary>
        /// Save runs first, while the layout is still intact. Each background worker is then asked
        /// to cancel and disposed. CancelAsync only sets a request flag, so the worker's code must
        /// check for it.
        /// </summary>
        void win_Closing(object sender, CancelEventArgs e)
        {
            Save();

            foreach (var adp in appDockPanels)
            {
                if (adp.bw != null)
                {
                    adp.bw.CancelAsync();
                    adp.bw.Dispose();
                }
            }
        }

        /// <summary>
        /// Applies ShowPanel to every entry with the given PanelType, including its feature gating.
        /// </summary>
        public void ShowPanels(AppDockPanel.PanelType panelType)
        {
            foreach (var adp in GetPanels(panelType))
            {
                ShowPanel(adp);
            }
        }

        public bool IsPanelVisible(AppDockPanel adp)
        {
            var la = adp.actualLayoutAnchorable;
            if (la == null)
                return false;

            return la.IsVisible;
        }

        public void ShowPanel(AppDockPanel.PanelID panelID)
        {
            var adp = GetPanel(panelID);
            ShowPanel(adp);
        }

        /// <summary>
        /// Returns silently if the entry is null or not yet linked. A panel whose featureFlag names
        /// a disabled feature is hidden rather than shown. A hidden panel is shown on the UI thread
        /// with the visibility handler detached, and the notification is then fired directly with
        /// true. Dispatcher.Invoke is synchronous, so the panel is visible before IsActive is set.
        /// </summary>
        public void ShowPanel(AppDockPanel adp)
        {
            if (adp == null)
                return;

            var la = adp.actualLayoutAnchorable;
            if (la == null)
                return;
            
            if(adp.featureFlag is FeaturesMgr.Feature feature)
            {
                var instance = Singleton<FeaturesMgr>.Instance;

                if(instance.IsEnable(feature) == false)
                {
                    HidePanel(adp);
                    return;
                }
            }

            if (la.IsVisible == false)
            {
                Application.Current.Dispatcher.Invoke(() => 
                {
                    la.IsVisibleChanged -= la_IsVisibleChanged;
                    la.Show();
                    la.IsVisibleChanged += la_IsVisibleChanged;

                    FireIsToolWindowVisibleChanged(adp.panelID, true);
                });
                
                la.IsActive = true;
            }
            else // already visible. 
            {
                // An already visible panel is only brought forward when it floats; a docked
                // visible panel is left as it is.
                var win = GetLayoutFloatingWindowControl(adp);
                if (win != null) // if floating.
                {
                    bool canActivate = true;

                    Window rw = win.Owner;
                    if (rw != null)
                    {
                        // A floating window whose owner is minimized cannot be activated or
                        // focused, so it is only left visible.
                        if (rw.WindowState == WindowState.Minimized)
                        {
                            // minimized owner window can't be activated or focused.
                            // let it just visible. don't activate.
                            canActivate = false;
                        }
                    }

                    if (canActivate)
                    {
                        Application.Current.Dispatcher.Invoke(() => 
                        {
                            win.Activate();
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Applies HidePanel to every entry of the given PanelType.
        /// </summary>
        public void HidePanels(AppDockPanel.PanelType panelType)
        {
            foreach (var adp in GetPanels(panelType))
            {
                HidePanel(adp);
            }
        }

        public void HidePanel(AppDockPanel.PanelID panelID)
        {
            var adp = GetPanel(panelID);
            HidePanel(adp);
        }

        /// <summary>
        /// Does nothing if the entry is null, not linked, or already hidden. Unlike ShowPanel, the
        /// visibility handler stays attached here, so the notification comes from
        /// la_IsVisibleChanged when Hide takes effect.
        /// </summary>
        public void HidePanel(AppDockPanel adp)
        {
            if (adp == null)
                return;

            var la = adp.actualLayoutAnchorable;
            if (la == null)
                return;

            if (la.IsVisible == false)
                return;


            Application.Current.Dispatcher.Invoke(() =>
            {
                la.Hide();
            });
        }

        public void TogglePanel(AppDockPanel.PanelID panelID)
        {
            var adp = GetPanel(panelID);
            TogglePanel(adp);
        }

        /// <summary>
        /// Chooses between show and hide from the live anchorable's current IsVisible. Showing
        /// still goes through the feature gating, so toggling a disabled panel leaves it hidden.
        /// </summary>
        public void TogglePanel(AppDockPanel adp)
        {
            if (adp == null)
                return;

            var la = adp.actualLayoutAnchorable;
            if (la == null)
                return;

            if (la.IsVisible == false)
            {
                ShowPanel(adp);
            }
            else
            {
                HidePanel(adp);
            }
        }

        /// <summary>
        /// Maps the sending anchorable back to its panel entry by reference. If the sender is not a
        /// LayoutAnchorable or matches no entry, both arguments stay null, and the same general
        /// notification is fired as on load.
        /// </summary>
        void la_IsVisibleChanged(object sender, EventArgs e)
        {
            AppDockPanel.PanelID? panelID = null;
            bool? isVisible = null;

            var la = sender as LayoutAnchorable;
            if (la != null)
            {
                var p = appDockPanels.FirstOrDefault(a => a.actualLayoutAnchorable == sender);
                if (p != null)
                {
                    panelID = p.panelID;
                    isVisible = la.IsVisible;
                }
            }

            FireIsToolWindowVisibleChanged(panelID, isVisible);
        }

        public void SetPanelTitle(AppDockPanel.PanelID panelID, string sTitle)
        {
            var adp = GetPanel(panelID);
            SetPanelTitle(adp, sTitle);
        }

        /// <summary>
        /// Writes the title to both the template anchorable and the live one, because the entry
        /// keeps them as separate references. Each is skipped when null.
        /// </summary>
        public void SetPanelTitle(AppDockPanel adp, string title)
        {
            if (adp == null)
                return;


            if (adp.layoutAnchorable != null)
            {
                adp.layoutAnchorable.Title = title;
            }

            if (adp.actualLayoutAnchorable != null)
            {
                adp.actualLayoutAnchorable.Title = title;
            }
        }

        /// <summary>
        /// Restores the title from initialOptions. If there are no initial options, the title is
        /// left unchanged. Unlike the ready actions, an empty or null option title is passed on
        /// unchanged.
        /// </summary>
        public void ResetPanelTitle(AppDockPanel.PanelID panelID)
        {
            var adp = GetPanel(panelID);
            if (adp == null)
                return;

            if (adp.initialOptions == null)
                return;

            SetPanelTitle(adp, adp.initialOptions.title);
        }

        /// <summary>
        /// Collects anchorables lazily from three places: controls in the docking manager's visual
        /// tree, the models of floating windows, and the layout's Hidden collection. Callers that
        /// change the layout while enumerating should first copy the result, as Save does.
        /// </summary>
        public IEnumerable<LayoutAnchorable> GetAllLayoutAnchorable()
        {
            IEnumerable<LayoutAnchorable> anchros = dockingMgr.FindVisualChildren<LayoutAnchorableControl>().Select(l => l.Model);
            foreach (var anc in anchros)
            {
                yield return anc;
            }

            foreach (var w in dockingMgr.FloatingWindows)
            {
                anchros = w.Model.FindAvalonLogicalChildren<LayoutAnchorable>();
                foreach (var anc in anchros)
                {
                    yield return anc;
                }
            }

            anchros = dockingMgr.Layout.Hidden.OfType<LayoutAnchorable>();
            foreach (var anc in anchros)
            {
                yield return anc;
            }
        }

        /// <summary>
        /// Chooses which player panel to leave out based on the instance type. CompareSource and
        /// CompareResult map to their comparison content IDs, and null or any other type leaves out
        /// "LA_OCX". Only visible anchorables are returned.
        /// </summary>
        public IEnumerable<LayoutAnchorable> GetVisibleLayoutAnchorablesUnderRootPanelExceptOCXPanel(AXPlayerWrapper.AXPlayerInstanceType? instanceType = null)
        {
            string ocxPanelContentID = "LA_OCX";
            if (instanceType == AXPlayerWrapper.AXPlayerInstanceType.CompareSource)
                ocxPanelContentID = "LA_Comparison_CompareSource";
            else if (instanceType == AXPlayerWrapper.AXPlayerInstanceType.CompareResult)
                ocxPanelContentID = "LA_Comparison_CompareResult";

            return GetLayoutAnchorablesUnderRootPanel().Where(la => la.ContentId != ocxPanelContentID && la.IsVisible);
        }
        /// <summary>
        /// Returns null, not an empty sequence, when the root panel or its model is not available
        /// yet.
        /// </summary>
        public IEnumerable<LayoutAnchorable> GetLayoutAnchorablesUnderRootPanel()
        {
            if (dockingMgr.LayoutRootPanel == null || dockingMgr.LayoutRootPanel.Model == null)
                return null;

            return dockingMgr.LayoutRootPanel.Model.FindAvalonLogicalChildren<LayoutAnchorable>();
        }

        public LayoutAnchorable GetLayoutAnchorableOCX()
        {
            return GetLayoutAnchorableByContentId("LA_OCX");
        }
        public LayoutAnchorable GetLayoutAnchorablePlayerControls()
        {
            return GetLayoutAnchorableByContentId("LA_PlayerControls");
        }

        /// <summary>
        /// Searches floating windows first, then hidden anchorables, then the root panel, and
        /// returns the first match. It returns null when nothing matches, and it also returns null
        /// when the root panel is unavailable and the earlier searches found nothing.
        /// </summary>
        public LayoutAnchorable GetLayoutAnchorableByContentId(string contentID)
        {
            LayoutAnchorable o;

            // from floating
            foreach (var w in dockingMgr.FloatingWindows)
            {
                o = w.Model.FindAvalonLogicalChildren<LayoutAnchorable>().FirstOrDefault(l => l.ContentId == contentID);
                if (o != null)
                    return o;
            }

            // from hidden
            o = dockingMgr.Layout.Hidden.OfType<LayoutAnchorable>().FirstOrDefault(l => l.ContentId == contentID);
            if (o != null)
                return o;


            // from embedded.
            if (dockingMgr.LayoutRootPanel != null && dockingMgr.LayoutRootPanel.Model != null)
            {
                o = dockingMgr.LayoutRootPanel.Model.FindAvalonLogicalChildren<LayoutAnchorable>().FirstOrDefault(l => l.ContentId == contentID);
                return o;
            }

            return o;
        }

        /// <summary>
        /// Uses the template anchorable's ContentId to find the instance that is currently in the
        /// layout. That instance is what SetActualLayoutAnchorable stores as
        /// actualLayoutAnchorable. The entry and its layoutAnchorable must not be null.
        /// </summary>
        public LayoutAnchorable GetLayoutAnchorable(AppDockPanel adp)
        {
            var cid = adp.layoutAnchorable.ContentId;
            return GetLayoutAnchorableByContentId(cid);
        }
        public LayoutAnchorable GetLayoutAnchorable(AppDockPanel.PanelID panelID)
        {
            return GetLayoutAnchorable(GetPanel(panelID));
        }

        public LayoutFloatingWindowControl GetLayoutFloatingWindowControl(AppDockPanel.PanelID panelID)
        {
            return GetLayoutFloatingWindowControl(GetPanel(panelID));
        }

        /// <summary>
        /// Returns the floating window that holds the panel's ContentId, or null when the panel is
        /// docked or hidden.
        /// </summary>
        public LayoutFloatingWindowControl GetLayoutFloatingWindowControl(AppDockPanel adp)
        {
            var contentID = adp.layoutAnchorable.ContentId;
            foreach (var w in dockingMgr.FloatingWindows)
            {
                if (w.Model.FindAvalonLogicalChildren<LayoutAnchorable>().Any(l => l.ContentId == contentID))
                {
                    return w;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first entry with this PanelID, or null. The PanelID overloads of show, hide
        /// and toggle depend on this null, since they return early on it.
        /// </summary>
        public AppDockPanel GetPanel(AppDockPanel.PanelID panelID)
        {
            return appDockPanels.FirstOrDefault(pp => pp.panelID == panelID);
        }
        /// <summary>
        /// Matches on the template anchorable's ContentId and skips entries that have no template.
        /// </summary>
        public AppDockPanel GetPanel(string contentID)
        {
            return appDockPanels.FirstOrDefault(pp => pp.layoutAnchorable != null && pp.layoutAnchorable.ContentId == contentID);
        }

        public IEnumerable<AppDockPanel> GetPanels(AppDockPanel.PanelType panelType)
        {
            return appDockPanels.Where(x => x.panelType == panelType);
        }

        /// <summary>
        /// When a license flag is given, the control is first wrapped by
        /// AttachLicenseWrapperControl. It is then placed in a Grid behind an empty focusable
        /// Control that has a FocusFirst behavior. The entry stores the wrapped control as control
        /// and the caller's original element as attachedFrameworkElement. The entry must already be
        /// linked to its live anchorable, because the grid becomes that anchorable's content. The
        /// callback runs last, after the content has been set.
        /// </summary>
        public void AttachControlToAppDockPanel(AppDockPanel adp, FrameworkElement control, LicenseFlag? licenseFlag = null, AppDockPanel.InitialOptions initialOptions = null, Action<AppDockPanel> controlAttachedCallback = null)
        {
            var masterControl = control;
            if(licenseFlag != null)
            {
                control = AttachLicenseWrapperControl(control, (LicenseFlag)licenseFlag);
            }

            // Make it can be stroked by keyboard first.
            var gridWrapper = new Grid();
            var quickBehavior = new FocusFirst(); 
            Interaction.GetBehaviors(gridWrapper).Add(quickBehavior);
            // Setting FocusVisualStyle to null keeps the placeholder from drawing a focus
            // rectangle when it receives keyboard focus.
            var c = new Control() { FocusVisualStyle = null };
            gridWrapper.Children.Add(c);


            // and then actual control.
            gridWrapper.Children.Add(control);


            adp.initialOptions = initialOptions;
            adp.control = control;
            adp.attachedFrameworkElement = masterControl;
            adp.actualLayoutAnchorable.Content = gridWrapper;
            if (controlAttachedCallback != null)
            {
                controlAttachedCallback(adp);
            }
        }

        /// <summary>
        /// Returns false when no entry has this ContentId, or when the entry is not yet linked to a
        /// live anchorable.
        /// </summary>
        public bool IsPanelByContentIDVisible(string contentID)
        {
            var adp = GetPanelByContentID(contentID);
            if (adp == null)
                return false;

            return adp.actualLayoutAnchorable?.IsVisible == true;
        }

        public AppDockPanel GetPanelByContentID(string contentID)
        {
            return appDockPanels.FirstOrDefault(a => a.layoutAnchorable != null && a.layoutAnchorable.ContentId == contentID);
        }

        /// <summary>
        /// Returns null for a null or empty content ID. Otherwise it creates a persisted panel
        /// marked as SubtitleViewer, and that type makes SetActualLayoutAnchorableIconStyle use the
        /// subtitle-viewer icon.
        /// </summary>
        public AppDockPanel CreateSubtitleViewerPanel(string contentID, FrameworkElement control, Action<AppDockPanel> createdCallback = null, LicenseFlag? licenseFlag = null, AppDockPanel.InitialOptions initialOptions = null)
        {
            if (contentID.IsNullOrEmpty())
                return null;

            return CreatePersistPanel(contentID, control, createdCallback, licenseFlag, initialOptions, AppDockPanel.DynamicPanelType.SubtitleViewer);
        }
    }
}
