/*
 * Implements a WPF options dialog that edits working copies of the application settings, the
 * public settings and the shortcut-key mappings, then validates and saves them. Prepare runs
 * before InitializeComponent, so the settings objects and command bindings exist before the XAML
 * binds to them. OnApplyTemplate builds the left navigation tree from an embedded XML file,
 * filtered by feature and license checks, and loads each page's content lazily into a per-instance
 * cache. Change handlers on the settings objects set isChanged, which enables Apply. ApplySettings
 * runs a chain of checks that can abort before anything is written, then saves, refreshes the
 * global managers and raises Saved. Export and Import zip or unzip the whole settings directory.
 */
using IXVELIO;
using IXVELIO.ProgramPattern;
using IXVELIO.DataTypeHandle;

using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;

using System.Collections.Generic;
using System.Collections.ObjectModel;

using System.Linq;
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using System.Xml.Linq;
using System.Xml.XPath;
using CommonClass.Applications;

namespace CommonControls.Controls.MainPlayer.Options
{
    public partial class Options : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Routed commands are bound to their handlers in Prepare. The text shown for each command
        /// comes from the localized resource strings.
        /// </summary>
        public static readonly RoutedUICommand ExportSettings = new RoutedUICommand(resources.Strings.ExportSettings, "ExportSettings", typeof(Options));
        public static readonly RoutedUICommand ImportSettings = new RoutedUICommand(resources.Strings.ImportSettings, "ImportSettings", typeof(Options));
        public static readonly RoutedUICommand Okay = new RoutedUICommand(resources.Strings.OK, "Okay", typeof(Options));
        public static readonly RoutedUICommand Cancel = new RoutedUICommand(resources.Strings.Cancel, "Cancel", typeof(Options));
        public static readonly RoutedUICommand Apply = new RoutedUICommand(resources.Strings.Apply, "Apply", typeof(Options));

        /// <summary>
        /// The field: target puts NonSerialized on the compiler-generated backing field of the
        /// event, because the attribute cannot apply to the event itself.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Saved is raised only at the end of a successful ApplySettings, with this as sender and
        /// null event args.
        /// </summary>
        public event System.EventHandler Saved;
        protected void OnSaved() { Saved?.Invoke(this, null); }

        /// <summary>
        /// Quit is raised by Cancel unconditionally, and by Okay only after ApplySettings returns
        /// true.
        /// </summary>
        public event System.EventHandler Quit;
        protected void OnQuit() { Quit?.Invoke(this, null); }

        /// <summary>
        /// The metadata has no default value, so InitPage starts as null and no page is forced to
        /// be selected.
        /// </summary>
        public static readonly DependencyProperty InitPageProperty = DependencyProperty.Register(
            "InitPage", 
            typeof(Page?), 
            typeof(Options), 
            new PropertyMetadata()
        );

        /// <summary>
        /// InitPage is read only in OnApplyTemplate, so it must be set before the template is
        /// applied. A binding that writes the dependency property directly bypasses this setter, so
        /// no PropertyChanged is raised in that case.
        /// </summary>
        [Bindable(true)]
        public Page? InitPage
        {
            get { return (Page?)GetValue(InitPageProperty); }
            set
            {
                if (Nullable.Equals(InitPage, value))
                    return; // no change

                SetValue(InitPageProperty, value);
                OnPropertyChanged(nameof(InitPage));
            }
        }

        /// <summary>
        /// Holds the working copy that the option pages edit. Only PrepareAppSettings replaces or
        /// reloads it, and it is written back in ApplySettings.
        /// </summary>
        public AppSettings appSettings
        {
            get
            {
                return this.appSettings_v;
            }
            set
            {
                if (object.Equals(this.appSettings_v, value))
                    return; // no change

                this.appSettings_v = value;
                OnPropertyChanged(nameof(appSettings));
            }
        }

        /// <summary>
        /// Created in Prepare. Its saveInPublic value is compared with appSettingSaveInPublic after
        /// each save.
        /// </summary>
        public Code.MainPlayer.ApplicationSettings.PublicAppSettings publicAppSettings
        {
            get
            {
                return this.publicAppSettings_v;
            }
            set
            {
                if (object.Equals(this.publicAppSettings_v, value))
                    return; // no change

                this.publicAppSettings_v = value;
                OnPropertyChanged(nameof(publicAppSettings));
            }
        }

        public Code.MainPlayer.ApplicationSettings.ShortcutKeyMappingSettingsManager shortcutKeysMgr
        {
            get
            {
                return this.shortcutKeysMgr_v;
            }
            set
            {
                if (object.Equals(this.shortcutKeysMgr_v, value))
                    return; // no change

                this.shortcutKeysMgr_v = value;
                OnPropertyChanged(nameof(shortcutKeysMgr));
            }
        }

        /// <summary>
        /// Holds the rows shown in the shortcut editor, built by UpdateShortcutKeysDatas. It stays
        /// null until the first build, and that null also marks the first call.
        /// </summary>
        public ObservableCollection<Controls.ShortcutKeysMappingHelper.ShortcutKeysMappingHelper.CommandData> shortcutKeysDatas
        {
            get
            {
                return this.shortcutKeysDatas_v;
            }
            set
            {
                if (object.Equals(this.shortcutKeysDatas_v, value))
                    return; // no change

                this.shortcutKeysDatas_v = value;
                OnPropertyChanged(nameof(shortcutKeysDatas));
            }
        }

        public Code.MainPlayer.ApplicationSettings.ShortcutKeyMappingSettingsData selectedShortcutKeysData
        {
            get
            {
                return this.selectedShortcutKeysData_v;
            }
            set
            {
                if (object.Equals(this.selectedShortcutKeysData_v, value))
                    return; // no change

                this.selectedShortcutKeysData_v = value;
                OnPropertyChanged(nameof(selectedShortcutKeysData));
            }
        }

        /// <summary>
        /// Acts as a one-shot flag. ApplySettings sets it before changing the manager's current
        /// mapping, and the next UpdateShortcutKeysDatas call consumes it and returns early instead
        /// of rebuilding the rows.
        /// </summary>
        public bool disabledSelectedShortcutKeysDataBinding
        {
            get
            {
                return this.disabledSelectedShortcutKeysDataBinding_v;
            }
            set
            {
                if (this.disabledSelectedShortcutKeysDataBinding_v == value)
                    return; // no change

                this.disabledSelectedShortcutKeysDataBinding_v = value;
                OnPropertyChanged(nameof(disabledSelectedShortcutKeysDataBinding));
            }
        }

        /// <summary>
        /// Set by the change handlers and by a second or later shortcut rebuild. It drives
        /// Apply_CanExecute and gates the subtitle-cache prompt. It is cleared after a save and
        /// before an import.
        /// </summary>
        public bool isChanged
        {
            get
            {
                return this.isChanged_v;
            }
            set
            {
                if (this.isChanged_v == value)
                    return; // no change

                this.isChanged_v = value;
                OnPropertyChanged(nameof(isChanged));
            }
        }

        /// <summary>
        /// These are template parts found by name in OnApplyTemplate. Each one may stay null if the
        /// template lacks it, and every use checks for null.
        /// </summary>
        System.Windows.Controls.ScrollViewer SV_page;
        System.Windows.Controls.ContentControl CC_page;
        System.Windows.Controls.TreeView TV_nav;

        /// <summary>
        /// Maps a page's UriSource to its loaded content. Each page is created once per Options
        /// instance and reused, so state kept in a page object survives navigating away and back.
        /// </summary>
        Dictionary<string, object> navCollection = new Dictionary<string, object>();

        Code.MainPlayer.Data.AXPlayerController axPlayerController;

        Code.MainPlayer.ApplicationSettings.AppSettings appSettings_v;

        /// <summary>
        /// Snapshot of saveInPublic taken at construction and after each save, used to detect when
        /// the user toggles where settings are stored.
        /// </summary>
        bool appSettingSaveInPublic;

        Code.MainPlayer.ApplicationSettings.PublicAppSettings publicAppSettings_v;

        Code.MainPlayer.ApplicationSettings.ShortcutKeyMappingSettingsManager shortcutKeysMgr_v;
        ObservableCollection<Controls.ShortcutKeysMappingHelper.ShortcutKeysMappingHelper.CommandData> shortcutKeysDatas_v;
        Code.MainPlayer.ApplicationSettings.ShortcutKeyMappingSettingsData selectedShortcutKeysData_v;

        bool disabledSelectedShortcutKeysDataBinding_v;

        bool isChanged_v;

        static System.Windows.ResourceKey _RK_container;
        /// <summary>
        /// The key is created on first access and the same instance is returned afterwards.
        /// </summary>
        public static System.Windows.ResourceKey RK_container
        {
            get { return _RK_container ?? (_RK_container = new System.Windows.ComponentResourceKey(typeof(Options), "RK_container")); }
        }

        /// <summary>
        /// Shared by the export and import file dialogs so both use the same extension and filter.
        /// </summary>
        public class Dialog
        {
            public static readonly string FILTER = resources.Strings.Options_ConfigFile + " (.zconfig)|*.zconfig";

            public const string EXTENSION = ".zconfig";

            public const string DEFAULT_FILENAME = "user.zconfig";
        }

        /// <summary>
        /// These must match the x:Name values of the parts in the control template.
        /// </summary>
        public class ControlsName
        {
            public const string CC_page = "CC_page";
            public const string TV_nav = "TV_nav";
            public const string SV_page = "SV_page";
        }

        /// <summary>
        /// Each value names a page that InitPage can preselect. OnApplyTemplate maps each value to
        /// a Page Key in the tree XML.
        /// </summary>
        public enum Page
        {
            LoudnessMeasurement,
        }

        /// <summary>
        /// Prepare must run before InitializeComponent so the XAML bindings find the settings
        /// objects already created.
        /// </summary>
        public Options()
        {
            this.Prepare();
            InitializeComponent();
        }

        /// <summary>
        /// InitPage is assigned first so it is already set when the template is later applied.
        /// </summary>
        public Options(Page? inInitPage = null)
        {
            InitPage = inInitPage;

            this.Prepare();

            InitializeComponent();
        }

        /// <summary>
        /// Resolves the template parts and loads the navigation XML. It removes pages by key, marks
        /// the initial selection and binds the tree through an XmlDataProvider. It also wires
        /// selection changes to load each page.
        /// </summary>
        public override void OnApplyTemplate()
        {
            this.CC_page = this.GetTemplateChild(ControlsName.CC_page) as ContentControl;
            this.SV_page = this.GetTemplateChild(ControlsName.SV_page) as ScrollViewer;

            this.TV_nav = this.GetTemplateChild(ControlsName.TV_nav) as System.Windows.Controls.TreeView;
            if (TV_nav != null)
            {
                // The tree definition is read as text from a component resource path built on
                // Config.componentPrefix.
                var xmlStr = new Uri(Config.componentPrefix + "Controls/MainPlayer/Options/TreeXML/Default.xml", UriKind.RelativeOrAbsolute).ReadText();
                XDocument xmlDoc = null;
                try
                {
                    xmlDoc = XDocument.Parse(xmlStr);

                    // These two keys are always removed. Further keys are added below when a
                    // feature or license check fails.
                    List<string> removeKeys = new List<string>() { "TachyonWormhole", "MediaMatch" };

                    FeaturesMgr fMgr = FeaturesMgr.Instance;

                    if (!fMgr.IsEnable(FeaturesMgr.Feature.Audio_Track_LoudnessMeasurement) && !removeKeys.Contains("LoudnessMeasurement"))
                        removeKeys.Add("LoudnessMeasurement");

                    if (!fMgr.IsEnable(FeaturesMgr.Feature.LanguageDetection) && !removeKeys.Contains("LanguageDetection"))
                        removeKeys.Add("LanguageDetection");

                    var lMgr = LicenseMgr.Instance();
                    // The HDR page stays if either license flag is present, and is removed only
                    // when both are absent.
                    if (!lMgr.HasFlag(LicenseFlag.HDR) && !lMgr.HasFlag(LicenseFlag.Main_10_profile))
                        removeKeys.Add("HDR");

                    if (removeKeys.Count > 0)
                    {
                        // Matching pages are collected first and removed afterwards, because
                        // removing an element while the lazy XPath sequence is still being
                        // enumerated would disturb that enumeration.
                        var allPages = xmlDoc.XPathSelectElements("/Pages/Page");
                        var removePages = new List<XElement>();
                        foreach (var p in allPages)
                        {
                            string key = p.Attribute("Key").Value;
                            if (removeKeys.ContainsOridinalIgnoreCase(key))
                                removePages.Add(p);
                        }

                        removePages.ForEach(p => p.Remove());
                    }

                    #region Init Page
                    // When an initial page is requested, the General page is deselected and the
                    // requested page is marked. If the requested page was removed above,
                    // selectItem is null and no page is marked selected.
                    if (InitPage.HasValue)
                    {
                        xmlDoc.XPathSelectElement("/Pages/Page[@Key=\"General\"]").SetAttributeValue("IsSelected", false);

                        XElement selectItem = null;
                        switch (InitPage.Value)
                        {
                            case Page.LoudnessMeasurement:
                                selectItem = xmlDoc.XPathSelectElement("/Pages/Page[@Key=\"LoudnessMeasurement\"]");
                                break;
                        }

                        selectItem?.SetAttributeValue("IsSelected", true);
                    }
                    #endregion
                }
                catch (Exception)
                {
                }

                // XmlDataProvider needs a System.Xml XmlDocument, so the LINQ XDocument is
                // converted. Its XPath selects the Pages root, and the binding's XPath "Page" then
                // yields one tree item per Page element.
                System.Windows.Data.XmlDataProvider xmlDataProvider = new System.Windows.Data.XmlDataProvider();

                xmlDataProvider.Document = xmlDoc.ToXmlDocument();
                xmlDataProvider.XPath = "/Pages";

                System.Windows.Data.Binding navBinding = new System.Windows.Data.Binding();
                navBinding.Source = xmlDataProvider;
                navBinding.XPath = "Page";
                navBinding.Mode = System.Windows.Data.BindingMode.OneWay;
                TV_nav.SetBinding(System.Windows.Controls.ItemsControl.ItemsSourceProperty, navBinding);
                // Tree items are XML nodes. Each must carry a UriSource attribute, and it may
                // carry a DisableScrollViewer attribute that is compared after lowercasing, so
                // "True" or "TRUE" both disable vertical scrolling.
                TV_nav.SelectedItemChanged += (sender, e) =>
                {
                    var item = e.NewValue as System.Xml.XmlLinkedNode;
                    if (item != null)
                    {
                        var uriSource = item.Attributes["UriSource"].Value;
                        var disableScrollViewer = ((item.Attributes["DisableScrollViewer"] != null) && item.Attributes["DisableScrollViewer"].Value.ToLower() == "true");

                        if (SV_page != null)
                        {
                            // The scroll position is reset before the content is swapped, so a new
                            // page does not open at the previous page's offset.
                            SV_page.ScrollToHome();
                            SV_page.VerticalScrollBarVisibility = disableScrollViewer ? System.Windows.Controls.ScrollBarVisibility.Disabled : System.Windows.Controls.ScrollBarVisibility.Auto;
                        }

                        object content;

                        // auto cache
                        if (!navCollection.ContainsKey(uriSource))
                        {
                            // The path is the component prefix, then
                            // "Controls/MainPlayer/Options/", then UriSource. For example, a
                            // UriSource of "Pages/A.xaml" would load prefix +
                            // "Controls/MainPlayer/Options/Pages/A.xaml".
                            content = System.Windows.Application.LoadComponent(new System.Uri(Config.componentPrefix + "Controls/MainPlayer/Options/" + uriSource, System.UriKind.RelativeOrAbsolute));
                            navCollection.Add(uriSource, content);
                        }
                        else
                            content = navCollection[uriSource];

                        if (CC_page != null)
                            CC_page.Content = content;
                    }
                };
            }

            // The base call comes after the parts are wired, so the template's own setup still
            // runs.
            base.OnApplyTemplate();
        }

        /// <summary>
        /// Prepares the singleton controller's loading indicator and saves the global settings data
        /// before creating the working copies. It also takes the saveInPublic snapshot and
        /// registers the command bindings.
        /// </summary>
        void Prepare()
        {
            axPlayerController = Code.MainPlayer.Data.AXPlayerController.Instance();
            axPlayerController.options_ShowLoading = false;
            axPlayerController.options_LoadingText = "Loading ...";

            Code.MainPlayer.ApplicationSettings.SettingsManagerBase<Code.MainPlayer.ApplicationSettings.AppSettingsManager, Code.MainPlayer.ApplicationSettings.AppSettings>.Instance.data.Save();

            publicAppSettings = new Code.MainPlayer.ApplicationSettings.PublicAppSettings();
            appSettingSaveInPublic = publicAppSettings.saveSettingsConfig.saveInPublic;
            // Any edit to the public settings enables Apply through isChanged.
            publicAppSettings.AttachChangedHandler((s, e) =>
            {
                this.isChanged = true;
            });

            PrepareAppSettings();

            shortcutKeysMgr = Code.MainPlayer.ApplicationSettings.ShortcutKeyMappingSettingsManager.Instance;
            // The shortcut editor starts from the mapping set the manager currently uses.
            selectedShortcutKeysData = shortcutKeysMgr.currData;

            this.CommandBindings.Add(new CommandBinding(ExportSettings, this.ExportSettings_Executed));
            this.CommandBindings.Add(new CommandBinding(ImportSettings, this.ImportSettings_Executed));

            this.CommandBindings.Add(new CommandBinding(Okay, this.Okay_Executed));
            this.CommandBindings.Add(new CommandBinding(Cancel, this.Cancel_Executed));
            // Only Apply has a CanExecute handler, which ties it to isChanged. The other commands
            // are always executable.
            this.CommandBindings.Add(new CommandBinding(Apply, this.Apply_Executed, this.Apply_CanExecute));
        }

        /// <summary>
        /// When reloadOnly is false, this creates a fresh working copy. When it is true, it reloads
        /// the existing object in place so bindings keep the same instance. The change handler is
        /// attached after creation or reload, so changes raised during those calls do not reach it.
        /// </summary>
        void PrepareAppSettings(bool reloadOnly = false)
        {
            if (!reloadOnly)
                appSettings = new Code.MainPlayer.ApplicationSettings.AppSettings();
            else
                appSettings.Reload();

            appSettings.AttachChangedHandler((s, e) =>
            {
                this.isChanged = true;
            });
        }

        /// <summary>
        /// Runs the checks in order, and any failed check returns false before anything is saved.
        /// On success it saves, refreshes the managers, writes the shortcut mappings, clears
        /// isChanged, raises Saved and returns true. Message boxes appear only in GUI mode, but a
        /// failed check returns false in either mode.
        /// </summary>
        bool ApplySettings()
        {
            #region --- Check Properties ---
            // This is the globally saved data, compared with the working copy to detect SDI output
            // being switched on or off.
            var nowAppSettings = Code.MainPlayer.ApplicationSettings.SettingsManagerBase<Code.MainPlayer.ApplicationSettings.AppSettingsManager, Code.MainPlayer.ApplicationSettings.AppSettings>.Instance.data;
            var im = InstanceManager.Instance;

            #region AudioMeter
            {
                var th = appSettings.audioMeter.threshold;
                // The red threshold must be strictly above the yellow one. For example, red 90
                // with yellow 90 is rejected, while red 91 with yellow 90 passes.
                if (th.red <= th.yellow)
                {
                    if (this.axPlayerController.isGUIMode())
                    {
                        System.Windows.MessageBox.Show(resources.Strings.Options_AudioMeterThresholdError_MessageBoxContent, resources.Strings.Options_AudioMeterThresholdError_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                    }

                    return false;
                }
            }
            #endregion

            #region Subtitle.SubtitleCache
            // The missing-folder prompt is shown only when something changed and only in GUI mode.
            // OK continues saving, and Cancel aborts. Outside GUI mode there is no prompt and the
            // save continues.
            if (isChanged)
            {
                var ssCache = appSettings.subtitle.subtitleCache;
                if (ssCache.enabled &&
                !System.IO.Directory.Exists(ssCache.storageFolder) &&
                this.axPlayerController.isGUIMode())
                {
                    var dr = System.Windows.MessageBox.Show(resources.Strings.Options_SubtitleCacheSavingWarning_MessageBoxContent, resources.Strings.Options_SubtitleCacheSavingWarning_MessageBoxTitle, MessageBoxButton.OKCancel, MessageBoxImage.Warning);

                    if (dr == MessageBoxResult.Cancel)
                        return false;
                }
            }
            #endregion

            #region Output.SDI
            // Card and channel values given on the command line override the edited ones, and the
            // pipe checks below are skipped.
            if (im.sdiFromCommandLine)
            {
                appSettings.sdi_output.defaultCardNo = im.sdiCardNo;
                appSettings.sdi_output.defaultChannel = im.sdiChannel;
            }
            else
            {
                // Only the transitions matter here. Switching from off to on refuses the save if
                // IsPipeExists reports a pipe for the chosen card and channel. Switching from on
                // to off closes the pipe. Unchanged states do nothing.
                if (!nowAppSettings.sdi_output.isEnabled && appSettings.sdi_output.isEnabled)
                {
                    var existPlayerPipe = im.IsPipeExists(appSettings.sdi_output.defaultCardNo, appSettings.sdi_output.defaultChannel);

                    if (existPlayerPipe)
                    {
                        string desc = string.Format(resources.Strings.SwitchSDICardNoChannel_FailMessageContent, appSettings.sdi_output.defaultCardNo, appSettings.sdi_output.defaultChannel);

                        if (this.axPlayerController.isGUIMode())
                        {
                            System.Windows.MessageBox.Show(desc, resources.Strings.SwitchSDICardNoChannel_FailMessageTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                        }

                        return false;
                    }
                }
                else if (nowAppSettings.sdi_output.isEnabled && !appSettings.sdi_output.isEnabled)
                {
                    im.ClosePipe();
                }
            }
            #endregion

            // A command-line COM port overrides the edited one. Otherwise, enabling VDCP starts it
            // on the selected port during validation. Only the SAME_COM_PORT_VDCP_EXIST status
            // aborts the save, and other statuses continue. Disabling VDCP stops it.
            VDCPManager vMgr = VDCPManager.Instance;
            if (vMgr.COMPortFromCommandLine)
            {
                appSettings.performance.vdcpSettings.COMPort = vMgr.COMPort;
            }
            else
            {
                if (appSettings.performance.vdcpSettings.enabled)
                {
                    int selectedCOMPort = appSettings.performance.vdcpSettings.COMPort;
                    var r = vMgr.Start(selectedCOMPort, true); // 是否為相同port同時開兩個VDCP

                    if (r == VDCPManager.VDCPStatus.SAME_COM_PORT_VDCP_EXIST)
                    {
                        if (this.axPlayerController.isGUIMode())
                        {
                            System.Windows.MessageBox.Show(string.Format(resources.Strings.Options_RS422_COMPortIsNotAvailable_MessageBoxContent, selectedCOMPort), resources.Strings.Options_RS422_COMPortIsNotAvailable_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Hand);
                        }

                        return false;
                    }
                }
                else
                {
                    vMgr.Stop();
                }
            }
            #endregion --- Check Properties ---

            #region Save
            // The working copy and the public settings are both written before the
            // storage-location prompt and the manager refreshes that follow.
            this.appSettings.Save();

            this.publicAppSettings.Save();

            var publicMgr = Code.MainPlayer.ApplicationSettings.SettingsManagerBase<Code.MainPlayer.ApplicationSettings.PublicAppSettingsManager, Code.MainPlayer.ApplicationSettings.PublicAppSettings>.Instance;

            // The information prompt appears only when saveInPublic differs from the snapshot. The
            // snapshot is then updated so the same toggle is not reported again.
            if (appSettingSaveInPublic != publicAppSettings.saveSettingsConfig.saveInPublic)
            {
                var pMsg = string.Format(resources.Strings.Options_SaveSettingsInPublicPrompt_MessageBoxContent, publicAppSettings.saveSettingsConfig.saveInPublic ? resources.Strings.Options_SaveSettingsInPublicPrompt_Enable : resources.Strings.Options_SaveSettingsInPublicPrompt_Disable);
                if (axPlayerController.isGUIMode())
                {
                    MessageBox.Show(pMsg, resources.Strings.Options_SaveSettingsInPublicPrompt_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }

            appSettingSaveInPublic = publicAppSettings.saveSettingsConfig.saveInPublic;
            publicMgr.Refresh();

            // The working copy is reloaded in place and then the global manager is refreshed, so
            // both reflect what was just saved.
            PrepareAppSettings(reloadOnly: true);

            Code.MainPlayer.ApplicationSettings.SettingsManagerBase<Code.MainPlayer.ApplicationSettings.AppSettingsManager, Code.MainPlayer.ApplicationSettings.AppSettings>.Instance.Refresh();

            // Shortcut mappings are written only after the editor has built its rows and a mapping
            // set is selected.
            if (this.shortcutKeysDatas != null && this.selectedShortcutKeysData != null)
            {
                this.disabledSelectedShortcutKeysDataBinding = true;

                shortcutKeysMgr.currData = this.selectedShortcutKeysData;
                foreach (var cmd in this.shortcutKeysDatas)
                {
                    var routedUICmd = cmd.extendData as RoutedUICommand;
                    // Blank rows are dropped before the gestures are updated. For example, rows
                    // holding null, "" and "Ctrl+O" update the command with just "Ctrl+O".
                    this.shortcutKeysMgr.UpdateCommandInputGestureFromString(routedUICmd, cmd.listOfShortcuts.Where(s => s != null && !s.shortcut.IsNullOrEmpty(true)).Select(s => s.shortcut).ToList());
                }

                shortcutKeysMgr.Save();

                // Called after the manager saves, so displayed gesture text matches the stored
                // mappings.
                Code.MainPlayer.Data.Commands.Instance.RefreshForInputGestureText();
            }

            // Clearing isChanged disables Apply until the next edit. Saved is raised only after
            // everything above has completed.
            isChanged = false;

            OnSaved();
            #endregion

            return true;
        }

        /// <summary>
        /// Rebuilds the editor rows from a mapping set, in which each group key maps command names
        /// to shortcut strings. Groups missing from cmdsDict and commands not found in their group
        /// are skipped. The collection is replaced rather than edited, so setting shortcutKeysDatas
        /// raises PropertyChanged.
        /// </summary>
        public void UpdateShortcutKeysDatas(Code.MainPlayer.ApplicationSettings.ShortcutKeyMappingSettingsData d)
        {
            if (disabledSelectedShortcutKeysDataBinding)
            {
                disabledSelectedShortcutKeysDataBinding = false;
                return;
            }

            this.selectedShortcutKeysData = d;

            var srcDatas = new ObservableCollection<Controls.ShortcutKeysMappingHelper.ShortcutKeysMappingHelper.CommandData>();
            var inCmds = Code.MainPlayer.Data.Commands.Instance;
            var inCmdsDict = Code.MainPlayer.Data.Commands.Instance.cmdsDict;
            var checkFeature = FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.Multi_View_Panel);

            foreach (var mappingSets in d.mappings)
            {
                var safeKey = mappingSets.Key;
                if (inCmdsDict.ContainsKey(safeKey))
                {
                    // The Commands property with the same name as the group key yields the group
                    // object. Its RoutedUICommand properties are searched for one whose Name
                    // matches, so that property's CommandFullNameAttribute can supply the display
                    // text. Without a match, the command's Text is used.
                    var itemType = inCmds.GetType();
                    var groupProp = itemType.GetProperty(safeKey);
                    var groupProperty = groupProp.GetValue(inCmds, null);

                    var inGroupCmds = inCmdsDict[safeKey];

                    foreach (var targetCmdEntry in mappingSets.Value)
                    {
                        var cmdName = targetCmdEntry.Key;
                        var c = inGroupCmds.FirstOrDefault(cmd => cmd.Name == cmdName);
                        if (c != null)
                        {
                            var name = c.Text;

                            var prop = groupProperty.GetType().GetProperties().FirstOrDefault(gp => 
                            {
                                if (gp.PropertyType != typeof(RoutedUICommand))
                                    return false;

                                var cmd = gp.GetValue(groupProperty, null) as RoutedUICommand;
                                if (cmd == null)
                                    return false;

                                return cmd.Name == cmdName;
                            });

                            if (prop != null)
                            {
                                var dnAttr = prop.GetCustomAttributes(typeof(Code.MainPlayer.Commands.CommandBase.CommandFullNameAttribute), false).FirstOrDefault() as Code.MainPlayer.Commands.CommandBase.CommandFullNameAttribute;
                                if (dnAttr != null)
                                    name = dnAttr.Description;
                            }

                            var isHidden = false;
                            // The NameDropper command is hidden from the editor when the
                            // Multi_View_Panel feature is disabled.
                            if (c == Code.MainPlayer.Data.Commands.Instance.viewPanel.NameDropper)
                                isHidden = !checkFeature;

                            // new data
                            {
                                ObservableCollection<Controls.ShortcutKeysMappingHelper.ShortcutKeysMappingHelper.CommandData.ShortcutData> vals = null;

                                // A command with no stored shortcuts still gets one blank
                                // ShortcutData, so its row shows one empty slot to type into.
                                if (targetCmdEntry.Value.IsNullOrEmpty())
                                {
                                    vals = new ObservableCollection<Controls.ShortcutKeysMappingHelper.ShortcutKeysMappingHelper.CommandData.ShortcutData>()
                                    {
                                        new Controls.ShortcutKeysMappingHelper.ShortcutKeysMappingHelper.CommandData.ShortcutData()
                                    };
                                }
                                else
                                {
                                    vals = targetCmdEntry.Value.Select(v => new Controls.ShortcutKeysMappingHelper.ShortcutKeysMappingHelper.CommandData.ShortcutData() { shortcut = v }).ToObservableCollection();
                                }

                                var itemData = new Controls.ShortcutKeysMappingHelper.ShortcutKeysMappingHelper.CommandData()
                                {
                                    text = name,
                                    listOfShortcuts = vals,
                                    extendData = c,
                                    isHidden = isHidden,
                                };

                                srcDatas.Add(itemData);
                            }
                        }
                    }
                }
            }

            if (this.shortcutKeysDatas != null) // 第一次是因為Init，因此只有在第二次時才需要跳出提醒
            {
                this.isChanged = true;
            }

            this.shortcutKeysDatas = srcDatas;
        }

        /// <summary>
        /// The dialog closes only when ApplySettings succeeds. A failed check leaves it open with
        /// the edits intact.
        /// </summary>
        internal void Okay_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (this.ApplySettings())
            {
                OnQuit();
            }
        }

        /// <summary>
        /// Closes without writing the working copies. Anything already written by an earlier Apply
        /// stays saved.
        /// </summary>
        internal void Cancel_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            OnQuit();
        }

        /// <summary>
        /// Apply ignores the result. After a successful save, isChanged is false, so Apply becomes
        /// disabled.
        /// </summary>
        internal void Apply_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            this.ApplySettings();
        }

        /// <summary>
        /// Zips the entire settings base directory except the vdcp.state file and the Log folder
        /// contents. The zip is written only when the save dialog returns true. The event is marked
        /// handled in every case.
        /// </summary>
        internal void ExportSettings_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var dataDir = Config.Paths.ApplicationSettingsBaseDirectory;

            var saveFileDlg = new Microsoft.Win32.SaveFileDialog();
            saveFileDlg.FileName = Dialog.DEFAULT_FILENAME;
            saveFileDlg.DefaultExt = Dialog.EXTENSION;
            saveFileDlg.Filter = Dialog.FILTER;

            var result = saveFileDlg.ShowDialogWithoutException();

            if (result == true)
            {
                using (var zip = new Ionic.Zip.ZipFile())
                {
                    zip.AddDirectory(dataDir);
                    // RemoveSelectedEntries takes a selection expression, so these patterns remove
                    // matching entries from the archive before it is saved.
                    zip.RemoveSelectedEntries("vdcp.state");
                    zip.RemoveSelectedEntries("Log/*");
                    zip.Save(saveFileDlg.FileName);
                }
            }

            e.Handled = true;
        }

        /// <summary>
        /// isChanged is cleared first, so the subtitle-cache prompt inside ApplySettings is
        /// skipped. Entries are then extracted over the settings directory, a fresh working copy is
        /// created from the extracted files, ApplySettings runs, and the shortcut manager reloads.
        /// </summary>
        internal void ImportSettings_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var dataDir = Config.Paths.ApplicationSettingsBaseDirectory;

            var openFileDlg = new Microsoft.Win32.OpenFileDialog();
            openFileDlg.DefaultExt = Dialog.EXTENSION;
            openFileDlg.Filter = Dialog.FILTER;

            var result = openFileDlg.ShowDialogWithoutException();

            if (result == true)
            {
                this.isChanged = false;

                using (var zip = Ionic.Zip.ZipFile.Read(openFileDlg.FileName))
                {
                    foreach (var entry in zip.Entries.ToList())
                    {
                        // Entries whose resolved path falls outside the settings directory are
                        // skipped instead of extracted.
                        if (!IsEntryInsideDirectory(dataDir, entry.FileName))
                            continue;

                        entry.Extract(dataDir, Ionic.Zip.ExtractExistingFileAction.OverwriteSilently);
                    }
                }

                this.PrepareAppSettings();
                this.ApplySettings();

                Code.MainPlayer.ApplicationSettings.ShortcutKeyMappingSettingsManager.Instance.Load();

                if (this.axPlayerController.isGUIMode())
                {
                    System.Windows.MessageBox.Show(resources.Strings.Options_ImportSuccess_MessageBoxContent, resources.Strings.Options_ImportSuccess_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Information);
                }
            }

            e.Handled = true;
        }

        internal void Apply_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = this.isChanged;
        }

        /// <summary>
        /// Resolves the entry against the base directory and accepts it only if the result lies
        /// inside the base or is the base itself, ignoring case. With base C:\Data, "sub/a.xml"
        /// becomes C:\Data\sub\a.xml and is accepted, "../x.txt" becomes C:\x.txt and is rejected,
        /// and "." resolves to the base and is accepted. Appending the separator to the prefix
        /// keeps C:\DataOther from matching C:\Data. An empty or null base falls back to the
        /// current directory.
        /// </summary>
        private static bool IsEntryInsideDirectory(string baseDir, string entryName)
        {
            var baseFull = System.IO.Path.GetFullPath(string.IsNullOrEmpty(baseDir) ? "." : baseDir);
            var basePrefix = baseFull.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? baseFull : baseFull + System.IO.Path.DirectorySeparatorChar;
            var targetFull = System.IO.Path.GetFullPath(System.IO.Path.Combine(baseFull, entryName));
            return targetFull.StartsWith(basePrefix, StringComparison.OrdinalIgnoreCase)
                || string.Equals(targetFull.TrimEnd(System.IO.Path.DirectorySeparatorChar), baseFull.TrimEnd(System.IO.Path.DirectorySeparatorChar), StringComparison.OrdinalIgnoreCase);
        }
    }
}
