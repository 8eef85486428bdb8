/*
 * Turns live subtitle event strings into per-caption-type records, and shows or hides the docking
 * panels that display subtitles while remembering in the shared state settings which ones were
 * open. LiveSubtitlesHandler.HandleReceivedLiveSubtitles parses each incoming string into a
 * dictionary of ReceivedSubtitleEventData keyed by E_CCTYPES and publishes it through a
 * change-notifying property, or clears it on the literal "Clear". TerminalSubtitleViewerManager
 * and SubtitleViewerManager each keep a list of panels: EnableWindows hides the visible ones and
 * records them, the next call shows the recorded ones again, and ReadFromSettings rebuilds the
 * list from saved panel IDs. SubtitleViewerManager reruns ReadFromSettings after a docking layout
 * is applied or when the saved subtitle panel list changes, which it observes through a WPF
 * binding on a small dependency object. Two extension classes add a serialize-and-deserialize copy
 * of AssetPackage and an item-by-item AddRange for ObservableCollection.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;
using IXVELIO.Object;
using static CommonControls.Code.MainPlayer.Data.Subtitles;
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.ApplicationSettings;

namespace CommonControls.Code.MainPlayer.Data
{
    public static class AssetPackageExtensions
    {
        /// <summary>
        /// Creates a cloned AssetPackage by serializing and deserializing it
        /// </summary>
        public static AssetPackage Clone(this AssetPackage self)
        {
            // The copy is a new object rebuilt from the serialized form, so any state that
            // Serialize does not write is absent from it.
            return AssetPackage.Deserialize(self.Serialize());
        }
    }
    public static class ObservableCollectionExtensions
    {
        /// <summary>
        /// Adds the items one by one, so each raises its own collection change.
        /// </summary>
        public static void AddRange<T>(this System.Collections.ObjectModel.ObservableCollection<T> self, IEnumerable<T> items)
        {
            // A null items sequence throws when it is enumerated; an empty one adds nothing and
            // raises no change.
            foreach (T item in items)
                self.Add(item);
        }
    }
    /// <summary>
    /// Holds the data of a received subtitle event
    /// </summary>
    public class ReceivedSubtitleEventData : ObjectWithApplyDefaultValue
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ReceivedSubtitleEventData"/> class
        /// </summary>
        public ReceivedSubtitleEventData()
        {
            // Text and timecode start empty rather than null so the parser can call Trim on
            // SubtitleText before the first Text attribute arrives; Time stays null until an F
            // attribute sets it.
            SubtitleText = "";
            TimeCode = "";
        }

        #region SubtitleText
        private string _SubtitleText;
        /// <summary>
        /// Gets or sets the subtitle text
        /// </summary>
        public string SubtitleText
        {
            get => _SubtitleText;
            set
            {
                // Ordinal comparison skips both the assignment and the notification when the same
                // text is set again, so a repeated identical subtitle raises no PropertyChanged.
                if (string.Equals(_SubtitleText, value, StringComparison.Ordinal))
                    return;
                _SubtitleText = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region Time
        private string _Time;
        /// <summary>
        /// Gets or sets the time
        /// </summary>
        public string Time
        {
            get => _Time;
            set
            {
                // The parser may set Time to null when no Time attribute came before the F
                // attribute; null equals null here, so that raises no notification either.
                if (string.Equals(_Time, value, StringComparison.Ordinal))
                    return;
                _Time = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region TimeCode
        private string _TimeCode;
        /// <summary>
        /// Gets or sets the timecode
        /// </summary>
        public string TimeCode
        {
            get => _TimeCode;
            set
            {
                if (string.Equals(_TimeCode, value, StringComparison.Ordinal))
                    return;
                _TimeCode = value;
                OnPropertyChanged();
            }
        }
        #endregion

    }

    /// <summary>
    /// Receives raw live subtitle strings and exposes the parsed result through
    /// dictReceivedSubtitleEventData, whose setter notifies listeners.
    /// </summary>
    public class LiveSubtitlesHandler : ObjectWithNotifyChanges
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LiveSubtitlesHandler"/> class
        /// </summary>
        public LiveSubtitlesHandler()
        {
        }
        #region dictReceivedSubtitleEventData
        private Dictionary<Subtitles.E_CCTYPES, ReceivedSubtitleEventData> _dictReceivedSubtitleEventData;
        /// <summary>
        /// Gets or sets the dictReceivedSubtitleEventData
        /// </summary>
        public Dictionary<Subtitles.E_CCTYPES, ReceivedSubtitleEventData> dictReceivedSubtitleEventData
        {
            get => _dictReceivedSubtitleEventData;
            set
            {
                // Dictionaries compare by reference here, so every successful parse, which builds
                // a new dictionary, raises PropertyChanged even if its content matches the
                // previous one; setting null twice in a row does not.
                if (object.Equals(_dictReceivedSubtitleEventData, value))
                    return;
                _dictReceivedSubtitleEventData = value;
                OnPropertyChanged();
            }
        }
        #endregion
        /// <summary>
        /// Parses one event string in two passes. Lines are first cut into name=value attribute
        /// strings; the attributes are then read in order: Time remembers a time, F selects or
        /// creates the record for a caption type and stamps it with that time, and Text appends to
        /// the selected record. Returns an empty dictionary for null input, and null when any
        /// attribute is malformed, an F value is out of range, or Text comes before any F.
        /// </summary>
        private Dictionary<Subtitles.E_CCTYPES, ReceivedSubtitleEventData> ProcessSubtitleReceivedEventString(string sSubtitleReceivedEventString)
        {
            Dictionary<Subtitles.E_CCTYPES, ReceivedSubtitleEventData> dictEventData = new Dictionary<Subtitles.E_CCTYPES, ReceivedSubtitleEventData>();
            try
            {
                if (sSubtitleReceivedEventString != null)
                {
                    string time = null;

                    // Lines are split on the platform newline with blank entries dropped; a line
                    // holding only spaces survives this split and is filtered out below.
                    string[] lines = sSubtitleReceivedEventString.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);

                    List<string> listAttributes = new List<string>();
                    ReceivedSubtitleEventData receivedSubtitleEventData = null;

                    if (lines != null)
                    {
                        for (int i = 0; i < lines.Length; i++)
                        {
                            // The two-character escape sequences backslash-r and backslash-n
                            // inside a line become real line breaks, so multi-line text can travel
                            // within one line.
                            String str = lines[i].Replace("\\r\\n", "\r\n");

                            // Only the first comma splits a line, and a line that starts with a
                            // "Text" attribute is not split, so any further commas stay in the
                            // text. For example, "Time=10:00:01,Text=Hi,
                            // there" yields the attributes "Time=10:00:01" and "Text=Hi, there".
                            int firstCommaInx = str.IndexOf(',');
                            int firstEqualsInx = str.IndexOf('=');
                            if (firstCommaInx > -1 && !(firstEqualsInx > -1 && firstEqualsInx < firstCommaInx && str.Substring(0, firstEqualsInx).Trim() == "Text"))
                            {
                                listAttributes.Add(str.Substring(0, firstCommaInx));
                                listAttributes.Add(str.Substring(firstCommaInx + 1));
                            }
                            else
                            {
                                // Lines without a splitting comma are kept whole unless they are
                                // blank, so every entry in listAttributes is non-empty.
                                if (str != null && str.Trim() != "")
                                    listAttributes.Add(str);
                            }
                        }

                        foreach (String s in listAttributes)
                        {
                            // An attribute without '=' gives -1 here, and Substring(0, -1) then
                            // throws; the catch turns that into a null result for the whole
                            // string.
                            int equalsSignInx = s.IndexOf('=');
                            string attr = s.Substring(0, equalsSignInx).Trim();
                            string value = s.Substring(equalsSignInx + 1);
                            if (value != null)
                            {
                                // Surrounding double quotes are removed, so Text="Hi" yields Hi.
                                // An empty value makes value[0] throw, which also ends in a null
                                // result.
                                if (value[0] == '"' && value[value.Length - 1] == '"')
                                {
                                    value = value.Substring(1, value.Length - 2);
                                }
                            }

                            switch (attr)
                            {
                                // The time applies only to F attributes that follow it; records
                                // created earlier keep their own time.
                                case "Time":
                                    time = value;
                                    break;
                                case "F":
                                    {
                                        // A value that is not a whole number within the Int16
                                        // range throws and ends in a null result. The cast to
                                        // E_CCTYPES comes before the range check, but the field is
                                        // only used once the value passes that check.
                                        Int16 f = System.Convert.ToInt16(value);
                                        Subtitles.E_CCTYPES field = (E_CCTYPES)f;

                                        // Accepted values are 0 through 10 and 16. For example,
                                        // F=12 makes the whole string return null, which discards
                                        // any records already parsed.
                                        if (f < 0 || f > 10) // Default or CCHD only.
                                        {
                                            if (f != 16)
                                            {
                                                return null;
                                            }
                                        }

                                        // A repeated F for the same caption type reuses that
                                        // type's record, so later Text lines append to its earlier
                                        // text and its Time is overwritten with the latest time.
                                        if (dictEventData.ContainsKey(field))
                                        {
                                            receivedSubtitleEventData = dictEventData[field];
                                        }
                                        else
                                        {
                                            receivedSubtitleEventData = new ReceivedSubtitleEventData();
                                            dictEventData[field] = receivedSubtitleEventData;
                                        }
                                        receivedSubtitleEventData.Time = time;
                                        break;
                                    }
                                case "Text":
                                    // Text must follow an F attribute; without a selected record
                                    // the whole string yields null.
                                    if (receivedSubtitleEventData == null)
                                    {
                                        return null;
                                    }
                                    // Blank existing text is replaced rather than appended to, so
                                    // a record never starts with a line break. For example, F=0
                                    // followed by Text=Hello and Text=World gives Hello, a CRLF,
                                    // then World.
                                    if (receivedSubtitleEventData.SubtitleText.Trim().Length == 0)
                                    {
                                        receivedSubtitleEventData.SubtitleText = value;
                                    }
                                    else
                                    {
                                        receivedSubtitleEventData.SubtitleText = receivedSubtitleEventData.SubtitleText + "\r\n" + value;
                                    }
                                    break;
                                // Attribute names other than Time, F and Text are ignored.
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Any exception during parsing discards the partial dictionary and returns null.
                return null;
            }

            return dictEventData;
        }

        #region lastCaptions
        private ReceivedSubtitleEventData _lastCaptions;
        /// <summary>
        /// Gets or sets the lastCaptions
        /// </summary>
        public ReceivedSubtitleEventData lastCaptions
        {
            get => _lastCaptions;
            set
            {
                if (object.Equals(_lastCaptions, value))
                    return;
                _lastCaptions = value;
                OnPropertyChanged();
            }
        }
        #endregion

        #region currentIALiveTerminalCaptionsType
        private Subtitles.E_CCTYPES _currentIALiveTerminalCaptionsType;
        /// <summary>
        /// Gets or sets the currentIALiveTerminalCaptionsType
        /// </summary>
        public Subtitles.E_CCTYPES currentIALiveTerminalCaptionsType
        {
            get => _currentIALiveTerminalCaptionsType;
            set
            {
                if (_currentIALiveTerminalCaptionsType == value)
                    return;
                _currentIALiveTerminalCaptionsType = value;
                OnPropertyChanged();
            }
        }
        #endregion

        /// <summary>
        /// The literal Clear removes all captions by setting the dictionary to null. Any other
        /// string, including null, is parsed, so listeners receive a new dictionary, an empty one
        /// for null input, or null when parsing fails.
        /// </summary>
        public void HandleReceivedLiveSubtitles(string sReceivedLiveSubtitles)
        {
            if (sReceivedLiveSubtitles == "Clear")
            {
                dictReceivedSubtitleEventData = null;
            }
            else
            {
                dictReceivedSubtitleEventData = ProcessSubtitleReceivedEventString(sReceivedLiveSubtitles);
            }
        }
    }

    /// <summary>
    /// Shows and hides the docking panels of type LiveSubtitleTerminal as a group. It keeps the
    /// hidden panels in previousVisibleWindows and stores their IDs and the on/off flag in the
    /// captionsTerminalViewer section of the state settings.
    /// </summary>
    public class TerminalSubtitleViewerManager : INotifyPropertyChanged
    {
        #region previousVisibleWindows
        private List<MainDockingManager.AppDockPanel> _previousVisibleWindows;
        /// <summary>
        /// Gets or sets the previousVisibleWindows
        /// </summary>
        private List<MainDockingManager.AppDockPanel> previousVisibleWindows
        {
            get => _previousVisibleWindows;
            set
            {
                if (object.Equals(_previousVisibleWindows, value))
                    return;
                _previousVisibleWindows = value;
                OnPropertyChanged("previousVisibleWindows");
            }
        }
        #endregion

        #region TerminalSubtitleViewersEnabled
        /// <summary>
        /// True while the terminal viewers are shown. EnableWindows hides them when this is true
        /// and shows the remembered ones when it is false, then flips it.
        /// </summary>
        private bool _TerminalSubtitleViewersEnabled = false;
        /// <summary>
        /// Gets or sets the TerminalSubtitleViewersEnabled.
        /// </summary>
        public bool TerminalSubtitleViewersEnabled
        {
            get => _TerminalSubtitleViewersEnabled;
            set
            {
                if (_TerminalSubtitleViewersEnabled == value)
                    return;
                _TerminalSubtitleViewersEnabled = value;
                OnPropertyChanged("TerminalSubtitleViewersEnabled");
            }
        }
        #endregion
        /// <summary>
        /// Taken from the StateSettingsManager singleton once, when the manager is constructed; all
        /// later reads and writes go to that object.
        /// </summary>
        private StateSettings settingsData = StateSettingsManager.Instance.data;

        private AXPlayerController axplayerController;
        public TerminalSubtitleViewerManager(AXPlayerController axplayerController)
        {
            this.axplayerController = axplayerController;
            previousVisibleWindows = new List<MainDockingManager.AppDockPanel>();
        }

        /// <summary>
        /// Rebuilds previousVisibleWindows from the saved panel IDs, skipping IDs for which
        /// GetPanel returns null, then restores the flag. Nothing changes, not even the flag, when
        /// no ID list was saved or the docking manager instance is unavailable.
        /// </summary>
        public void ReadFromSettings()
        {
            if (settingsData.captionsTerminalViewer.openedPanels != null)
            {
                MainDockingManager mdm = MainDockingManager.Instance(null);
                if (mdm != null)
                {
                    previousVisibleWindows.Clear();
                    foreach (MainDockingManager.AppDockPanel.PanelID panelID in settingsData.captionsTerminalViewer.openedPanels)
                    {
                        MainDockingManager.AppDockPanel adp = mdm.GetPanel(panelID);
                        if (adp != null)
                        {
                            previousVisibleWindows.Add(adp);
                        }
                    }
                    TerminalSubtitleViewersEnabled = settingsData.captionsTerminalViewer.ViewersEnabled;
                }
            }
        }

        public void EnableWindows()
        {
            MainDockingManager mdm = MainDockingManager.Instance(null);
            if (mdm != null)
            {
                // Hiding path: only panels that are visible now are hidden and remembered, and the
                // saved ID list is replaced, so panels that were already hidden are not reopened
                // by the next call.
                if (TerminalSubtitleViewersEnabled)
                {
                    previousVisibleWindows.Clear();

                    settingsData.captionsTerminalViewer.openedPanels = new List<MainDockingManager.AppDockPanel.PanelID>();
                    foreach (MainDockingManager.AppDockPanel adp in mdm.GetPanels(MainDockingManager.AppDockPanel.PanelType.LiveSubtitleTerminal))
                    {
                        if (adp != null && adp.actualLayoutAnchorable != null)
                        {
                            if (adp.actualLayoutAnchorable?.IsVisible == true)
                            {
                                mdm.HidePanel(adp);
                                previousVisibleWindows.Add(adp);
                                settingsData.captionsTerminalViewer.openedPanels.Add(adp.panelID);
                            }
                        }

                    }
                }
                else
                {
                    // Showing path: the remembered panels are shown again. The list is kept as it
                    // is, and the next hide clears it first.
                    foreach (MainDockingManager.AppDockPanel adp in previousVisibleWindows)
                    {
                        mdm.ShowPanel(adp);
                    }
                }
                // The flag flips only when the docking manager exists, and the new value is
                // written back to the settings so ReadFromSettings can restore it.
                TerminalSubtitleViewersEnabled = !TerminalSubtitleViewersEnabled;
                settingsData.captionsTerminalViewer.ViewersEnabled = TerminalSubtitleViewersEnabled;
            }
        }
        #region INotifyPropertyChanged implementation (made virtual)

        /// <summary>
        /// NonSerialized on the event's backing field keeps subscribers out of serialized copies of
        /// this object.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    /// <summary>
    /// Applies the same show/hide toggle as the terminal manager, but to dynamic SubtitleViewer
    /// panels tracked by ContentId strings in the subtitlesViewer settings. It also reloads its
    /// list by itself when the saved IDs change or a layout is applied.
    /// </summary>
    public class SubtitleViewerManager : INotifyPropertyChanged
    {
        #region previousVisibleWindows
        private List<MainDockingManager.AppDockPanel> _previousVisibleWindows;
        /// <summary>
        /// Gets or sets the previousVisibleWindows
        /// </summary>
        private List<MainDockingManager.AppDockPanel> previousVisibleWindows
        {
            get => _previousVisibleWindows;
            set
            {
                if (object.Equals(_previousVisibleWindows, value))
                    return;
                _previousVisibleWindows = value;
                OnPropertyChanged("previousVisibleWindows");
            }
        }
        #endregion

        #region SubtitleViewersEnabled
        private bool _SubtitleViewersEnabled = false;
        /// <summary>
        /// Gets or sets the SubtitleViewersEnabled.
        /// </summary>
        public bool SubtitleViewersEnabled
        {
            get => _SubtitleViewersEnabled;
            set
            {
                if (_SubtitleViewersEnabled == value)
                    return;
                _SubtitleViewersEnabled = value;
                OnPropertyChanged("SubtitleViewersEnabled");
            }
        }
        #endregion

        public const string sFirstSubtitleViewerID = "SubtitleViewer0";

        #region monitorDependencyObject
        private MonitorDependencyObject _monitorDependencyObject;
        /// <summary>
        /// Gets or sets the monitorDependencyObject
        /// </summary>
        private MonitorDependencyObject monitorDependencyObject
        {
            get => _monitorDependencyObject;
            set
            {
                if (object.Equals(_monitorDependencyObject, value))
                    return;
                _monitorDependencyObject = value;
                OnPropertyChanged("monitorDependencyObject");
            }
        }

        #endregion

        private StateSettings settingsData = StateSettingsManager.Instance.data;

        private AXPlayerController axplayerController;
        public SubtitleViewerManager(AXPlayerController axplayerController)
        {
            this.axplayerController = axplayerController;
            ((ObjectWithNotifyChanges)axplayerController).PropertyChanged -= AxPlayerController_PropertyChanged;
            ((ObjectWithNotifyChanges)axplayerController).PropertyChanged += AxPlayerController_PropertyChanged;

            previousVisibleWindows = new List<MainDockingManager.AppDockPanel>();

            // Dispatcher.Invoke runs synchronously on the UI thread, which the DependencyObject
            // and its binding require; monitorDependencyObject is therefore already set when the
            // handler is attached below.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                monitorDependencyObject = new MonitorDependencyObject();
                Binding b = new Binding();
                b.Source = settingsData;
                // The binding follows subtitlesViewer.openedPanels on the settings object. When
                // that value changes, the dependency property's callback raises openedPanels on
                // the monitor, and MonitorDependencyObject_PropertyChanged runs ReadFromSettings.
                b.Path = new PropertyPath("subtitlesViewer.openedPanels");
                BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.openedPanelsProperty, b);
            }));


            // Removing the handler before adding it keeps it from being attached twice; the
            // controller and docking manager events use the same pattern.
            monitorDependencyObject.PropertyChanged -= MonitorDependencyObject_PropertyChanged;
            monitorDependencyObject.PropertyChanged += MonitorDependencyObject_PropertyChanged;

            // LayoutApplied can only be hooked once the docking manager exists, so until then the
            // manager waits for DockingManagerReady and hooks it there.
            if (!axplayerController.dockingManagerIsReady)
            {
                axplayerController.DockingManagerReady -= AxplayerController_DockingManagerReady;
                axplayerController.DockingManagerReady += AxplayerController_DockingManagerReady;

            }
            else
            {
                var mdm = MainDockingManager.Instance(null);
                mdm.LayoutApplied -= Mdm_LayoutApplied;
                mdm.LayoutApplied += Mdm_LayoutApplied;
            }

        }

        private void AxplayerController_DockingManagerReady(object sender, EventArgs e)
        {
            var mdm = MainDockingManager.Instance(null);
            mdm.LayoutApplied -= Mdm_LayoutApplied;
            mdm.LayoutApplied += Mdm_LayoutApplied;
        }

        /// <summary>
        /// Reruns ReadFromSettings after each applied layout, so the saved IDs are looked up again
        /// with GetPanel.
        /// </summary>
        private void Mdm_LayoutApplied(object sender, EventArgs e)
        {
            ReadFromSettings();
        }

        private void MonitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "openedPanels")
            {
                ReadFromSettings();
            }
        }

        private void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {

        }

        /// <summary>
        /// Works like the terminal manager's ReadFromSettings but looks panels up by string ID. It
        /// runs from the layout and settings-change handlers as well as from outside callers.
        /// </summary>
        public void ReadFromSettings()
        {
            if (settingsData.subtitlesViewer.openedPanels != null)
            {
                MainDockingManager mdm = MainDockingManager.Instance(null);
                if (mdm != null)
                {
                    previousVisibleWindows.Clear();
                    foreach (string panelID in settingsData.subtitlesViewer.openedPanels)
                    {
                        MainDockingManager.AppDockPanel adp = mdm.GetPanel(panelID);
                        if (adp != null)
                        {
                            previousVisibleWindows.Add(adp);
                        }
                    }
                    SubtitleViewersEnabled = settingsData.subtitlesViewer.ViewersEnabled;
                }
            }
        }

        public void EnableWindows()
        {
            MainDockingManager mdm = MainDockingManager.Instance(null);
            if (mdm != null)
            {
                // Hiding path: every SubtitleViewer panel that has a layoutAnchorable is
                // remembered, visible or not, but only the visible ones are hidden and have their
                // ContentId saved. For example, with three viewers of which two are open,
                // previousVisibleWindows holds three panels and openedPanels two IDs.
                if (SubtitleViewersEnabled)
                {
                    previousVisibleWindows.Clear();

                    List<String> openedPanels = new List<String>();
                    foreach (MainDockingManager.AppDockPanel adp in mdm.appDockPanels)
                    {
                        if (adp != null && adp.dynamicPanelType != null &&
                            adp.dynamicPanelType == MainDockingManager.AppDockPanel.DynamicPanelType.SubtitleViewer &&
                            adp.layoutAnchorable != null)
                        {
                            if (mdm.IsPanelVisible(adp))
                            {
                                mdm.HidePanel(adp);
                                openedPanels.Add(adp.layoutAnchorable.ContentId);
                            }

                            previousVisibleWindows.Add(adp);
                        }
                    }

                    // A new list is assigned rather than the old one edited. This is the value the
                    // constructor's binding watches, so when the change reaches the monitor
                    // object, ReadFromSettings rebuilds previousVisibleWindows from these IDs; the
                    // flag is set on the next line and saved after that.
                    settingsData.subtitlesViewer.openedPanels = openedPanels;

                    SubtitleViewersEnabled = false;
                }
                else
                {
                    // Showing path: each remembered panel is shown and, when the controller has a
                    // subtitles object, also marked visible there through SetVisible.
                    foreach (MainDockingManager.AppDockPanel adp in previousVisibleWindows)
                    {
                        if (adp != null && adp.layoutAnchorable != null)
                        {
                            mdm.ShowPanel(adp);
                            if (axplayerController != null && axplayerController.subtitles != null)
                                axplayerController.subtitles.SetVisible(adp.layoutAnchorable, true);
                        }
                    }
                    SubtitleViewersEnabled = true;
                }
                // Saved last, after either path has set the flag, so the settings record the state
                // just reached.
                settingsData.subtitlesViewer.ViewersEnabled = SubtitleViewersEnabled;
            }
        }

        #region INotifyPropertyChanged implementation (made virtual)

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

        }
        #endregion

        /// <summary>
        /// Connects a WPF binding to a plain PropertyChanged event: the bound openedPanels value is
        /// stored in a dependency property whose change callback raises PropertyChanged.
        /// </summary>
        public class MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            public static readonly DependencyProperty openedPanelsProperty =
                DependencyProperty.Register("openedPanels", typeof(List<string>), typeof(MonitorDependencyObject), new FrameworkPropertyMetadata(OnOpenedPanelsChanged));

            /// <summary>
            /// WPF calls this only when the stored value actually changes, including updates pushed
            /// by the binding, which go through SetValue and bypass the CLR setter below.
            /// </summary>
            private static void OnOpenedPanelsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                if (!(d is MonitorDependencyObject))
                    return;

                (d as MonitorDependencyObject).OnPropertyChanged("openedPanels");
            }

            public List<string> openedPanels
            {
                get { return (List<string>)GetValue(openedPanelsProperty); }
                set
                {
                    // Lists compare by reference, so assigning a different list that holds the
                    // same IDs still updates the value.
                    if (object.Equals(openedPanels, value))
                        return;
                    SetValue(openedPanelsProperty, value);
                    OnPropertyChanged("openedPanels");
                }
            }
        }
    }
}
