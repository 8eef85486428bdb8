/*
 * Shows time-coded rows from several named sources in a grid, keeps the row under the playhead
 * highlighted, and lets the user seek, search, edit text, delete rows and add or remove tags.
 * SetData takes a dictionary of sources and fills the source combo box. Selecting a source copies
 * that source's rows, sorted by start, into displayData, the collection the grid shows. Player
 * property changes reformat the time columns and move the playhead highlight, and the insights
 * series event recolours words. Edits, deletions and tag changes are only passed out through
 * UpdateAPIEvent, DeleteAPIEvent, DeleteAPITagEvent and AddTagAPIEvent; those handlers run
 * synchronously, and any exception they throw becomes a message box. Per-window display settings
 * are read and written in the shared StateSettings object, keyed by the window ID.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Documents;
using System.Collections.ObjectModel;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.TimelineManager;
using CommonControls.Controls.MainPlayer.Dialog.Curio;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using IXVELIO.Util;
using IXVELIO.WPF.Transversing;

namespace CommonControls.Controls.MainPlayer.Dialog.Curio
{
    /// <summary>
    /// Interaction logic for DataGridWindow.xaml
    /// </summary>
    public partial class CurioAPIViewer : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Joins a tag's text to its bracketed confidence in the tags column.
        /// BuildConcatenatedTagsString and FindTagFromPos build identical segments with it, and
        /// FindTagFromPos relies on that to map a character offset back to a tag.
        /// </summary>
        private const char m_noBreakSpace = '\xA0';

        /// <summary>
        /// Says which kind of results this viewer shows. SetData casts its int argument to it,
        /// GetSettings and StoreSettings key per-window settings on its int value, and insight
        /// highlighting acts only for SPEECH_TO_TEXT and OCR.
        /// </summary>
        public enum APIWindowID : int
        {
            SPEECH_TO_TEXT,
            CAPTIONS,
            TAGS_DESCRIPTIONS,
            OCR
        }

        /// <summary>
        /// Grid column positions, compared against DataGridColumn.DisplayIndex in the double-click
        /// and edit handlers. TAG is column 2, which SetData hides when tags are not shown.
        /// </summary>
        private enum CellColumnIndex : int
        {
            START,
            END,
            TAG,
            TEXT
        }

        private const string m_sDateParseString = "H:mm:ss.fff";
        /// <summary>
        /// Carries every row flagged Edited at the moment of raising, not just the row changed
        /// last.
        /// </summary>
        public class UpdateAPIDataEventArgs : EventArgs
        {
            public List<APIViewerData> data { get; set; }
        }

        /// <summary>
        /// Carries every row flagged Deleted at the moment of raising, including rows flagged by
        /// earlier deletions.
        /// </summary>
        public class DeleteAPIDataEventArgs : EventArgs
        {
            public List<APIViewerData> data { get; set; }
        }

        /// <summary>
        /// Carries the whole row. The tag to remove is marked only by the Delete flag set on it
        /// just before raising.
        /// </summary>
        public class DeleteAPITagEventArgs : EventArgs
        {
            public APIViewerData data { get; set; }
        }

        /// <summary>
        /// Handlers report through success, which AddTag and AddCommaSeparatedTags read after the
        /// event returns, so it has to be set synchronously. With no subscriber it stays false.
        /// </summary>
        public class AddTagEventArgs : EventArgs
        {
            public APIViewerData data { get; set; }
            public bool success { get; set; }
        }

        /// <summary>
        /// Raised by SaveEdits and MenuItem_SaveEdits. An exception thrown by a handler propagates
        /// to those callers, which show the CannotAccessCurio message and skip resetting
        /// RequiresSave.
        /// </summary>
        public event EventHandler<UpdateAPIDataEventArgs> UpdateAPIEvent;
        public void OnUpdateAPI(UpdateAPIDataEventArgs args)
        {
            UpdateAPIEvent?.Invoke(this, args);
        }

        public event EventHandler<DeleteAPIDataEventArgs> DeleteAPIEvent;
        public void OnDeleteAPI(DeleteAPIDataEventArgs args)
        {
            DeleteAPIEvent?.Invoke(this, args);
        }

        public event EventHandler<DeleteAPITagEventArgs> DeleteAPITagEvent;
        public void OnDeleteAPITag(DeleteAPITagEventArgs args)
        {
            DeleteAPITagEvent?.Invoke(this, args);
        }


        public event EventHandler<AddTagEventArgs> AddTagAPIEvent;
        public void OnAddTagAPI(AddTagEventArgs args)
        {
            AddTagAPIEvent?.Invoke(this, args);
        }


        /// <summary>
        /// Row currently marked Highlighted by the playhead tracking. It is kept so the highlight
        /// can be taken off it when another row is found; Clear resets it.
        /// </summary>
        private APIViewerData prevData = null;

        private APIWindowID m_iID;
        public APIWindowID ID
        {
            get => m_iID;
            set
            {
                if (m_iID == value)
                    return;

                m_iID = value;
                OnPropertyChanged("ID");
            }
        }

        /// <summary>
        /// Set when a deletion or a text edit is made, and reset once the matching event has been
        /// raised without throwing.
        /// </summary>
        private bool m_bRequireSave = false;
        public bool RequiresSave
        {
            get => m_bRequireSave;
            set
            {
                if (m_bRequireSave == value)
                    return;

                m_bRequireSave = value;
                OnPropertyChanged("RequiresSave");
            }
        }

        /// <summary>
        /// Set by SetData; when false, SetData also hides the tag column.
        /// </summary>
        private bool m_bShowTags;
        public bool ShowTags
        {
            get => m_bShowTags;
            set
            {
                if (m_bShowTags == value)
                    return;

                m_bShowTags = value;
                OnPropertyChanged("ShowTags");
            }
        }

        /// <summary>
        /// When false, GetSettings forces EditMode off after loading it.
        /// </summary>
        private bool m_bAllowEdit = false;
        public bool AllowEdit
        {
            get => m_bAllowEdit;
            set
            {
                if (m_bAllowEdit == value)
                    return;

                m_bAllowEdit = value;
                OnPropertyChanged("AllowEdit");
            }
        }

        private bool m_bAllowDelete = false;
        public bool AllowDelete
        {
            get => m_bAllowDelete;
            set
            {
                if (m_bAllowDelete == value)
                    return;

                m_bAllowDelete = value;
                OnPropertyChanged("AllowDelete");
            }
        }

        /// <summary>
        /// True while a text cell is being edited. EditCell will not start a second edit while it
        /// is set, and CellEditEnding clears it.
        /// </summary>
        private bool m_bEditing = false;
        public bool Editing
        {
            get => m_bEditing;
            set
            {
                if (m_bEditing == value)
                    return;

                m_bEditing = value;
                OnPropertyChanged("Editing");
            }
        }

        /// <summary>
        /// Restored from settings and forced off when AllowEdit is false; StoreSettings writes it
        /// back.
        /// </summary>
        private bool m_bEditMode = false;
        public bool EditMode
        {
            get => m_bEditMode;
            set
            {
                if (m_bEditMode == value)
                    return;

                m_bEditMode = value;
                OnPropertyChanged("EditMode");
            }
        }

        /// <summary>
        /// Derived from displayData; the displayData setter announces its change so bindings
        /// refresh.
        /// </summary>
        public bool ContainsData
        {
            get
            {
                return displayData != null && displayData.Count > 0;
            }
        }

        /// <summary>
        /// Player singleton whose PropertyChanged and timeline events drive highlighting and time
        /// formatting.
        /// </summary>
        AXPlayerController axPlayerController = AXPlayerController.Instance();
        /// <summary>
        /// Maps source name to rows. After SetData this is the caller's dictionary itself, not a
        /// copy, so Clear empties the caller's dictionary as well.
        /// </summary>
        Dictionary<string, ObservableCollection<APIViewerData>> data = new Dictionary<string, ObservableCollection<APIViewerData>>();

        private ObservableCollection<APIViewerData> m_csDisplayData;
        /// <summary>
        /// Rows shown by the grid. ChangeSource replaces it with a new sorted collection, so the
        /// reference check always passes there and change notifications, including ContainsData,
        /// are raised.
        /// </summary>
        public ObservableCollection<APIViewerData> displayData
        {
            get => m_csDisplayData;
            set
            {
                if (Equals(m_csDisplayData, value))
                    return;

                m_csDisplayData = value;
                OnPropertyChanged("ContainsData");
                OnPropertyChanged("displayData");
            }
        }

        public bool ContainsMoreThanOneSource
        {
            get
            {
                return sources != null && sources.Count > 1;
            }
        }

        private string m_sSourceName;
        public string SourceName
        {
            get => m_sSourceName;
            set
            {
                if (string.Equals(m_sSourceName, value, StringComparison.Ordinal))
                    return;

                m_sSourceName = value;
                OnPropertyChanged("SourceName");
            }
        }

        private List<string> m_csSources;
        /// <summary>
        /// Source names in the dictionary's enumeration order. SetData selects index 0 of the combo
        /// box, so the first key is loaded first.
        /// </summary>
        public List<string> sources
        {
            get => m_csSources;
            set
            {
                if (Equals(m_csSources, value))
                    return;

                m_csSources = value;
                OnPropertyChanged("ContainsMoreThanOneSource");
                OnPropertyChanged("sources");
            }
        }

        /// <summary>
        /// When true, the playhead tracking scrolls the highlighted row into view. Editing and
        /// searching turn it off for a while and save the earlier value in m_bPrevAutoScroll.
        /// </summary>
        private bool m_bAutoScroll = false;
        public bool AutoScroll
        {
            get => m_bAutoScroll;
            set
            {
                if (m_bAutoScroll == value)
                    return;

                m_bAutoScroll = value;
                OnPropertyChanged("AutoScroll");
            }
        }

        /// <summary>
        /// Checked when the player reports a new currentAssetPackage; when true, Clear runs.
        /// </summary>
        private bool m_bClearOnNewFile = false;
        public bool ClearOnNewFile
        {
            get => m_bClearOnNewFile;
            set
            {
                if (m_bClearOnNewFile == value)
                    return;

                m_bClearOnNewFile = value;
                OnPropertyChanged("ClearOnNewFile");
            }
        }

        /// <summary>
        /// Set true by every SetData call.
        /// </summary>
        private bool m_bHistoryView = false;
        public bool HistoryView
        {
            get => m_bHistoryView;
            set
            {
                if (m_bHistoryView == value)
                    return;

                m_bHistoryView = value;
                OnPropertyChanged("HistoryView");
            }
        }

        /// <summary>
        /// Stored in settings as its int value; SMALL, MEDIUM and LARGE map to m_smallFontSize,
        /// m_mediumFontSize and m_largeFontSize.
        /// </summary>
        public enum eFontSize
        {
            SMALL,
            MEDIUM,
            LARGE
        }

        private eFontSize m_eFont;

        public eFontSize fontSize
        {
            get => m_eFont;
            set
            {
                if (m_eFont == value)
                    return;

                m_eFont = value;
                OnPropertyChanged("fontSize");
            }
        }

        /// <summary>
        /// Application-wide state settings, read once in the constructor. This viewer's per-ID
        /// entries live in curioAPIViewer.instanceSettings.
        /// </summary>
        StateSettings settingsData;

        /// <summary>
        /// Exposes the grid control itself to other code.
        /// </summary>
        public DataGrid myDataGrid
        {
            get
            {
                return dgCurioAPIViewerControl;
            }
        }

        private const int m_maxHistoryLinesOfText = 10000;

        /// <summary>
        /// Point sizes that SetFontSize applies together to the grid and to both text blocks.
        /// </summary>
        private const int m_smallFontSize = 12;
        private const int m_mediumFontSize = 14;
        private const int m_largeFontSize = 20;

        /// <summary>
        /// Search state. m_lTotalMatches is the sum of tag and text matches across all rows,
        /// m_lCurrentMatchNumber is the 1-based position of the current match within that total,
        /// and m_iCurrentMatchRow is the row holding it, or -1 when there is none.
        /// </summary>
        private long m_lTotalMatches;
        private long m_lCurrentMatchNumber;
        private int m_iCurrentMatchRow = -1;
        /// <summary>
        /// The user's AutoScroll value from before editing or searching turned it off, or null when
        /// nothing is suspended. Each suspender saves only while it is null, so an edit overlapping
        /// a search keeps the first, original value until it is restored.
        /// </summary>
        private bool? m_bPrevAutoScroll;

        /// <summary>
        /// OriginalSource is checked rather than sender, so a routed SelectionChanged whose
        /// original source is not a ComboBox is ignored.
        /// </summary>
        private void ComboBoxSource_SelectionChanged(object sender, RoutedEventArgs e)
        {
            ComboBox cb = e.OriginalSource as ComboBox;
            if (cb != null && cb.SelectedItem != null)
            {
                ChangeSource(cb.SelectedItem.ToString());
            }
        }

        /// <summary>
        /// An unknown name does nothing. The rows are copied into a list, sorted by start and
        /// wrapped in a new collection, so the grid is in start order while the dictionary keeps
        /// its own order. OrderBy is stable, so rows with equal starts keep their relative order.
        /// An empty source leaves displayData as it was.
        /// </summary>
        public void ChangeSource(string sSource)
        {
            if (data.ContainsKey(sSource))
            {
                List<APIViewerData> updatedData = new List<APIViewerData>();
                // This local hides the field of the same name; the highlighted row is not touched
                // here.
                ObservableCollection<APIViewerData> prevData = data[sSource];
                if (prevData != null && prevData.Count > 0)
                {

                    // A last row with no end time string gets the media's total duration,
                    // formatted as hh:mm:ss.fff from the TotalTime seconds.
                    if (prevData[prevData.Count - 1].endTime == null)
                    {
                        TimeSpan time = TimeSpan.FromSeconds(axPlayerController.TotalTime);
                        prevData[prevData.Count - 1].endTime = string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D3}", time.Hours, time.Minutes, time.Seconds, time.Milliseconds);
                    }
                    foreach (APIViewerData prevEntry in prevData)
                    {
                        updatedData.Add(prevEntry);
                    }
                }
                if (updatedData.Count > 0)
                {
                    var sortedData = updatedData.OrderBy(i => i.start).ToList();
                    displayData = new ObservableCollection<APIViewerData>(sortedData);
                    // Rebuilds the start and end strings of the new rows in the player's current
                    // display mode.
                    UpdateTimes();
                }


            }
        }

        /// <summary>
        /// Loads a new set of sources and selects the first. Order matters here. ID and the flags
        /// are set before the combo box triggers ChangeSource. ID must also be set before
        /// GetSettings, because settings are looked up by it. displayData is filled by the
        /// selection before the insight highlighting runs over it.
        /// </summary>
        public void SetData(Dictionary<string, ObservableCollection<APIViewerData>> inputData, int ID, string sSourceName, bool bAllowEdit, bool bAllowDelete, bool bShowTags)
        {
            ResetSearch();
            m_bPrevHighlightedTexblock = null;
            this.ID = (APIWindowID)ID;
            AllowEdit = bAllowEdit;
            AllowDelete = bAllowDelete;
            ShowTags = bShowTags;
            SourceName = sSourceName;
            // Hides the tag column only; column 2 is CellColumnIndex.TAG.
            if (!bShowTags)
            {
                this.dgCurioAPIViewerControl.Columns[2].Visibility = Visibility.Hidden;
            }
            data = inputData;

            displayData = new ObservableCollection<APIViewerData>();
            List<string> temp = new List<string>();
            // Resetting to -1 first makes the later assignment of 0 a real change.
            // SelectionChanged then fires and ChangeSource loads the first source, even if index 0
            // was selected before.
            comboBoxSources.SelectedIndex = -1;

            if (data != null && data.Count() > 0)
            {
                foreach (KeyValuePair<string, ObservableCollection<APIViewerData>> kp in inputData)
                {
                    temp.Add(kp.Key);
                    ObservableCollection<APIViewerData> values = kp.Value;
                    if (values != null)
                    {
                        foreach (APIViewerData v in values)
                        {
                            if (v.tags != null)
                            {
                                // Precomputed display string for the tags column; the search and
                                // the hover hit-test also work on this string.
                                v.concatenatedTags = BuildConcatenatedTagsString(v);
                            }
                        }
                    }
                }
            }

            sources = temp;

            if (temp.Count > 0)
            {
                comboBoxSources.SelectedIndex = 0;
            }

            GetSettings();
            HistoryView = true;

            // Applies insight colouring for the insight series that are already visible, without
            // waiting for the next visibility change event.
            var insightItems = axPlayerController.timelineManager.curioSeriesHandler.GetInsightsSeriesVisibleItems();
            HighlightInisghtItems(insightItems);
        }

        /// <summary>
        /// The PropertyChanged handler is removed before it is added, so it is attached once per
        /// instance; the insight visibility handler is added without a removal.
        /// </summary>
        public CurioAPIViewer()
        {
            InitializeComponent();

            settingsData = CommonControls.Code.MainPlayer.ApplicationSettings.SettingsManagerBase<StateSettingsManager, StateSettings>.Instance.data;


            axPlayerController.PropertyChanged -= AxPlayerController_PropertyChanged;
            axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged;
            axPlayerController.timelineManager.curioSeriesHandler.InsigitsSeriesVisibleChangedEvent += new EventHandler<CurioTimelineSeriesHandler.InsigitsSeriesVisibleChangedEventArgs>(CurioSeriesHandler_InsigitsSeriesVisibleChangedEvent);

            // Replaces the field initializer's value, because the constructor body runs after
            // field initializers.
            m_sHighlightTagBackColor = "#008B8B";

            // The foreground for a hovered tag is the system highlight text colour written as
            // #RRGGBB, with alpha dropped. If the resource is not a Color, the foreground stays
            // null.
            if (Application.Current.Resources[SystemColors.HighlightTextColorKey] is System.Windows.Media.Color color)
            {
                m_sHighlightTagForeColor = "#" + color.R.ToString("X2") + color.G.ToString("X2") + color.B.ToString("X2");
            }
        }

        /// <summary>
        /// A null item list means no insights are visible, so the insight colouring is removed from
        /// every row.
        /// </summary>
        private void CurioSeriesHandler_InsigitsSeriesVisibleChangedEvent(object sender, CurioTimelineSeriesHandler.InsigitsSeriesVisibleChangedEventArgs e)
        {
            var insightItems = e.visibleInsightItems;
            if (insightItems != null)
            {
                HighlightInisghtItems(insightItems);
            }
            else
            {
                ClearInsights();
            }
        }

        /// <summary>
        /// Flattens the visible insight items into one list of word and colour pairs, keeping only
        /// timelines that match this window: SpeechToText for SPEECH_TO_TEXT and OCR for OCR. Other
        /// window IDs end up with an empty list, which still replaces each row's insightText. Every
        /// row receives the same list.
        /// </summary>
        private void HighlightInisghtItems(List<CurioTimelineSeriesHandler.InsigitsSeriesVisibleChangedEventArgs.VisibleInsightItem> insightItems)
        {
            if (insightItems != null)
            {
                List<tagProperties> props = new List<tagProperties>();
                foreach (CurioTimelineSeriesHandler.InsigitsSeriesVisibleChangedEventArgs.VisibleInsightItem visibleItem in insightItems)
                {
                    if (visibleItem.visibleTimelines != null)
                    {
                        foreach (CurioTimelineSeriesHandler.InsigitsSeriesVisibleChangedEventArgs.VisibleInsightItem.TimelineType tt in visibleItem.visibleTimelines)
                        {
                            if ((tt == CurioTimelineSeriesHandler.InsigitsSeriesVisibleChangedEventArgs.VisibleInsightItem.TimelineType.SpeechToText && ID == APIWindowID.SPEECH_TO_TEXT)
                            || (tt == CurioTimelineSeriesHandler.InsigitsSeriesVisibleChangedEventArgs.VisibleInsightItem.TimelineType.OCR && ID == APIWindowID.OCR))
                            {
                                CurioAPI.Data.Items.InsightItem copy = visibleItem.item;
                                if (copy != null)
                                {
                                    foreach (CurioAPI.Data.Items.Words w in copy.words)
                                    {
                                        tagProperties tp = new tagProperties { word = w.word, backcolor = copy.color };
                                        props.Add(tp);
                                    }
                                }
                            }
                        }
                    }
                }
                HighlightInsight(props);
            }
        }

        /// <summary>
        /// A null list leaves the rows unchanged, whereas ClearInsights sets them to null.
        /// </summary>
        private void HighlightInsight(List<tagProperties> properties)
        {
            if (displayData == null || properties == null)
            {
                return;
            }

            foreach (APIViewerData d in displayData)
            {
                if (d != null)
                {
                    d.insightText = properties;
                }
            }
        }

        private void ClearInsights()
        {
            if (displayData == null)
            {
                return;
            }

            foreach (APIViewerData d in displayData)
            {
                if (d != null)
                {
                    d.insightText = null;
                }
            }
        }

        /// <summary>
        /// Shows the wait adorner over the control until LoadedData hides it.
        /// </summary>
        public void LoadingData()
        {
            waitControl.IsAdornerVisible = true;
        }

        public void LoadedData()
        {
            waitControl.IsAdornerVisible = false;
        }

        /// <summary>
        /// Reacts to three player properties. A display mode change reformats the time strings, a
        /// new asset package clears the viewer when ClearOnNewFile is set, and a play time change
        /// moves the highlighted row.
        /// </summary>
        private void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "positionDisplayMode")
            {
                if (displayData != null)
                {
                    UpdateTimes();
                }
            }
            else if (e.PropertyName == "currentAssetPackage")
            {
                if (ClearOnNewFile)
                {
                    Clear();
                }
            }

            else if (e.PropertyName == "currentPlayTimeSecs")
            {
                if (displayData != null)
                {
                    // One frame's duration, 0.04 s at 25 fps. A time this close to a row's edge
                    // counts as touching that row.
                    double dFrameToSeconds = 1.0 / axPlayerController.FrameRate;
                    int iRowCount = displayData.Count;
                    // Before the first row, the grid scrolls only when the time is within a frame
                    // of the first start, and no row is highlighted. Example at 25 fps with a
                    // first start of 10.00: play time 9.97 scrolls, and 9.90 returns without doing
                    // anything.
                    if (iRowCount > 0 && axPlayerController.currentPlayTimeSecs < displayData[0].start)
                    {
                        if(Math.Abs((axPlayerController.currentPlayTimeSecs - displayData[0].start)) < dFrameToSeconds)
                            dgCurioAPIViewerControl.ScrollIntoView(displayData[0]);

                        return;
                    }
                    else if (iRowCount > 0 && axPlayerController.currentPlayTimeSecs > displayData[iRowCount - 1].end)
                    {
                        // The mirror case after the last row's end: the grid scrolls only within
                        // one frame of that end and highlights nothing.
                        if (Math.Abs((axPlayerController.currentPlayTimeSecs - displayData[iRowCount - 1].end)) < dFrameToSeconds)
                            dgCurioAPIViewerControl.ScrollIntoView(displayData[iRowCount - 1]);

                        return;
                    }

                    bool bFoundData = false;

                    int iRow = 0;
                    APIViewerData found = null;
                    // Linear scan in display order. A row matches if the time lies within its
                    // start and end. It also matches if the time sits in the gap before it and the
                    // nearer gap edge is within one frame; the nearer row then wins, and a tie
                    // picks the earlier row. Example at 25 fps with rows 1.0–2.0 and 3.0–4.0: 2.03
                    // selects the first row, 2.98 the second, and 2.5 neither.
                    while (!bFoundData && iRow < iRowCount)
                    {
                        found = displayData[iRow];
                        if (axPlayerController.currentPlayTimeSecs >= found.start && axPlayerController.currentPlayTimeSecs <= found.end)
                        {
                            bFoundData = true;
                        }
                        else if(iRow > 0 && axPlayerController.currentPlayTimeSecs >= displayData[iRow - 1].end && axPlayerController.currentPlayTimeSecs <= found.start)
                        {
                            double dPrevRowMinDiff = Math.Abs(axPlayerController.currentPlayTimeSecs - displayData[iRow - 1].end);
                            double dNextRowMinDiff = Math.Abs(axPlayerController.currentPlayTimeSecs - found.start);
                            double dNearestTime = Math.Min(dPrevRowMinDiff, dNextRowMinDiff);

                            if (dNearestTime < dFrameToSeconds)
                            {
                                bFoundData = true;
                                if (dPrevRowMinDiff == dNearestTime)
                                {
                                    found = displayData[iRow - 1];
                                }
                            }
                        }
                        iRow++;
                    }

                    // When the scan ends without a match, found still holds the last row
                    // inspected, so it is cleared. The previously highlighted row then stays
                    // highlighted.
                    if (!bFoundData)
                    {
                        found = null;
                    }

                    if (found != null)
                    {
                        // The old row is unhighlighted only when a different row is found, so the
                        // same row is not switched off and on again.
                        if (prevData != null && !ReferenceEquals(prevData, found))
                                prevData.Highlighted = false;

                        prevData = found;

                        found.Highlighted = true;

                        if (AutoScroll)
                        {
                            dgCurioAPIViewerControl.ScrollIntoView(found);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Resets only the source dictionary, the two text blocks and the remembered highlighted
        /// row.
        /// </summary>
        private void Clear()
        {
            data.Clear();
            tbTime.Text = "";
            tbCurrentText.Text = "";
            prevData = null;
        }

        ~CurioAPIViewer()
        {
        }

        private void CurioAPIViewer_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void MenuItem_Clear(object sender, RoutedEventArgs e)
        {
            Clear();
        }

        private void MenuItem_ClearOnNewFile(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Loads this window's AutoScroll, EditMode and font size from the entry matching ID. If
        /// none exists, it falls back to a new default entry that is not added to the list.
        /// fontSize is cast from the stored int, so a value outside 0 to 2 makes SetFontSize change
        /// nothing.
        /// </summary>
        private void GetSettings()
        {
            StateSettings.CurioAPIViewer.instanceSetting instance = null;
            if (settingsData.curioAPIViewer.instanceSettings != null)
            {
                instance = settingsData.curioAPIViewer.instanceSettings.FirstOrDefault(x => x.ID == ((int)ID));
            }

            if (instance == null)
            {
                instance = new StateSettings.CurioAPIViewer.instanceSetting();
            }

            if (instance != null)
            {
                AutoScroll = instance.autoScroll;
                EditMode = instance.editMode;
                fontSize = (eFontSize)instance.fontSize;
            }

            SetFontSize();

            if (!AllowEdit)
            {
                EditMode = false;
            }
        }

        /// <summary>
        /// Inserts or updates this window's entry, keyed by ID, in the shared settings object,
        /// creating the list on first use.
        /// </summary>
        private void StoreSettings()
        {
            StateSettings.CurioAPIViewer.instanceSetting instance = null;
            if (settingsData.curioAPIViewer.instanceSettings != null)
            {
                instance = settingsData.curioAPIViewer.instanceSettings.FirstOrDefault(x => x.ID == ((int)ID));
            }

            if (instance == null)
            {
                StateSettings.CurioAPIViewer.instanceSetting newInstance = new StateSettings.CurioAPIViewer.instanceSetting
                {
                    autoScroll = AutoScroll,
                    editMode = EditMode,
                    fontSize = (int)fontSize
                };

                if (settingsData.curioAPIViewer.instanceSettings == null)
                {
                    settingsData.curioAPIViewer.instanceSettings = new List<StateSettings.CurioAPIViewer.instanceSetting>();
                }

                settingsData.curioAPIViewer.instanceSettings.Add(newInstance);
            }
            else
            {
                instance.autoScroll = AutoScroll;
                instance.editMode = EditMode;
                instance.fontSize = (int)fontSize;
            }
        }


        private void SetFontSize()
        {
            switch (fontSize)
            {
                case eFontSize.SMALL:
                    dgCurioAPIViewerControl.FontSize = m_smallFontSize;
                    tbTime.FontSize = m_smallFontSize;
                    tbCurrentText.FontSize = m_smallFontSize;
                    break;
                case eFontSize.MEDIUM:
                    dgCurioAPIViewerControl.FontSize = m_mediumFontSize;
                    tbCurrentText.FontSize = m_mediumFontSize;
                    tbTime.FontSize = m_mediumFontSize;
                    break;
                case eFontSize.LARGE:
                    dgCurioAPIViewerControl.FontSize = m_largeFontSize;
                    tbCurrentText.FontSize = m_largeFontSize;
                    tbTime.FontSize = m_largeFontSize;
                    break;
            }
        }

        /// <summary>
        /// Each font menu item applies the size at once and stores it for this window ID.
        /// </summary>
        private void MenuItem_SmallFont(object sender, RoutedEventArgs e)
        {
            fontSize = eFontSize.SMALL;
            SetFontSize();
            StoreSettings();
        }

        private void MenuItem_MediumFont(object sender, RoutedEventArgs e)
        {
            fontSize = eFontSize.MEDIUM;
            SetFontSize();
            StoreSettings();
        }

        private void MenuItem_LargeFont(object sender, RoutedEventArgs e)
        {
            fontSize = eFontSize.LARGE;
            SetFontSize();
            StoreSettings();
        }

        private void MenuItem_HistoryView(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Attached to data grid cells, since sender is cast to DataGridCell. The row is the grid's
        /// CurrentItem, and the action depends on the cell's DisplayIndex. The start and end
        /// columns seek the player to that time, rounding the start frame up and the end frame not.
        /// The text column starts an inline edit with auto scroll suspended so the row does not
        /// scroll away. The tag column does nothing.
        /// </summary>
        private void GridAPIViewer_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (sender != null)
            {
                APIViewerData currentData = dgCurioAPIViewerControl.CurrentItem as APIViewerData;
                if (currentData != null)
                {
                    DataGridCell cell = (DataGridCell)sender;
                    int iColumn = cell.Column.DisplayIndex;

                    if (iColumn == (int)CellColumnIndex.START)
                    {
                        GoToSubtitlePos(currentData.startTime, true);
                    }
                    else if (iColumn == (int)CellColumnIndex.END)
                    {
                        GoToSubtitlePos(currentData.endTime, false);
                    }
                    else if (iColumn == (int)CellColumnIndex.TEXT)
                    {
                        if (!m_bPrevAutoScroll.HasValue)
                        {
                            m_bPrevAutoScroll = AutoScroll;
                        }
                        AutoScroll = false;
                        EditCell((DataGridCell)sender, currentData);
                    }
                }
            }
        }


        /// <summary>
        /// Starts an edit only in the text column and only when no edit is running. The grid is
        /// made writable just for this edit; CellEditEnding makes it read-only again.
        /// </summary>
        private void EditCell(DataGridCell cell, APIViewerData currentData)
        {
            if (cell.Column.DisplayIndex == (int)CellColumnIndex.TEXT && !Editing)
            {
                Editing = true;
                currentData.Editing = true;
                cell.Focus();
                dgCurioAPIViewerControl.IsReadOnly = false;
                dgCurioAPIViewerControl.BeginEdit();
            }
        }


        /// <summary>
        /// Parses a displayed start or end string back into a frame number, using the display mode
        /// that UpdateTimes used to format it, then seeks. TCR and CTC are parsed as SMPTE
        /// timecode, FRAME as a plain integer, and TIME as hh:mm:ss.fff with the rounding direction
        /// chosen by the caller. When parsing yields no value, the player is left alone.
        /// </summary>
        private void GoToSubtitlePos(string sSubtitlePos, bool bRoundUpFrameNumber)
        {
            long? position = null;

            switch (axPlayerController.positionDisplayMode)
            {
                case AXPlayerWrapper.PositionDisplayMode.TCR:
                    position = SMPTE12M.ConvertTimeStringToFrame(sSubtitlePos, axPlayerController.FrameRate);
                    break;

                case AXPlayerWrapper.PositionDisplayMode.CTC:
                    position = SMPTE12M.ConvertTimeStringToFrame(sSubtitlePos, axPlayerController.FrameRate);
                    break;

                case AXPlayerWrapper.PositionDisplayMode.FRAME:
                    long result;
                    if (long.TryParse(sSubtitlePos, out result))
                    {
                        position = result;
                    }
                    break;

                case AXPlayerWrapper.PositionDisplayMode.TIME:
                    position = VideoMaths.ConvertTimeToFramesWithRounding(sSubtitlePos, bRoundUpFrameNumber, axPlayerController.FrameRate);
                    break;
            }

            if (position.HasValue)
            {
                axPlayerController.Pause();
                axPlayerController.PlayIfStoppedAndGoToPosition(position.Value);
            }
        }

        /// <summary>
        /// Stores the current AutoScroll, EditMode and font size for this window.
        /// </summary>
        private void MenuItem_EditModeClick(object sender, RoutedEventArgs e)
        {
            StoreSettings();
        }

        /// <summary>
        /// Flags every selected row as Deleted, then passes all rows flagged so far to
        /// DeleteAPIEvent through Delete. The rows stay in displayData.
        /// </summary>
        private void MenuItem_DeleteClick(object sender, RoutedEventArgs e)
        {
            if (dgCurioAPIViewerControl.SelectedItems != null && dgCurioAPIViewerControl.SelectedItems.Count > 0)
            {
                foreach (object obj in dgCurioAPIViewerControl.SelectedItems)
                {
                    APIViewerData apiRow = obj as APIViewerData;
                    if (apiRow != null)
                    {
                        apiRow.Deleted = true;
                    }
                }

                RequiresSave = true;
                Delete();
            }
        }

        private void MenuItem_UndoClick(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs for both commit and cancel. Only a commit in the text column whose text really
        /// changed updates the row, flags it Edited and sends the edits straight away through
        /// SaveEdits. In every case the edit flags are cleared, the grid returns to read-only, and
        /// any auto scroll suspended by the double-click is restored.
        /// </summary>
        private void DgCurioAPIViewerControl_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (e != null && e.Row != null && e.Row.DataContext != null)
            {

                APIViewerData data = e.Row.DataContext as APIViewerData;
                if (data != null)
                {
                    if (e.EditAction == DataGridEditAction.Commit)
                    {
                        TextBox tb = e.EditingElement as TextBox;
                        if (tb != null && e.Column.DisplayIndex == (int)CellColumnIndex.TEXT && data.text != tb.Text)
                        {
                            data.text = tb.Text;
                            data.Edited = true;
                            RequiresSave = true;
                            SaveEdits();
                        }
                    }
                    data.Editing = false;
                }
            }
            Editing = false;
            dgCurioAPIViewerControl.IsReadOnly = true;
            if (m_bPrevAutoScroll.HasValue)
            {
                AutoScroll = m_bPrevAutoScroll.Value;
                m_bPrevAutoScroll = null;
            }
        }

        /// <summary>
        /// Sends every row still flagged Edited, not only the one just committed. RequiresSave goes
        /// false only when no handler throws; on failure the CannotAccessCurio message is shown and
        /// RequiresSave keeps its value.
        /// </summary>
        private void SaveEdits()
        {
            List<APIViewerData> editedData = displayData.Where(x => x.Edited).ToList();
            try
            {
                OnUpdateAPI(new UpdateAPIDataEventArgs { data = editedData });
                RequiresSave = false;
            }
            catch (Exception )
            {
                MessageBox.Show(this.FindParentWindow(), resources.Strings.CannotAccessCurio, Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Sends every row flagged Deleted. RequiresSave goes false only when no handler throws.
        /// </summary>
        private void Delete()
        {
            List<APIViewerData> deletedData = displayData.Where(x => x.Deleted).ToList();
            try
            {
                OnDeleteAPI(new DeleteAPIDataEventArgs { data = deletedData });
                RequiresSave = false;
            }
            catch (Exception )
            {
                MessageBox.Show(this.FindParentWindow(), resources.Strings.CannotAccessCurio, Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }

        /// <summary>
        /// Sends the edits first, then the deletions. If an update handler throws, the delete event
        /// is skipped and RequiresSave keeps its value.
        /// </summary>
        private void MenuItem_SaveEdits(object sender, RoutedEventArgs e)
        {
            List<APIViewerData> editedData = displayData.Where(x => x.Edited).ToList();
            List<APIViewerData> deletedData = displayData.Where(x => x.Deleted).ToList();
            try
            {
                OnUpdateAPI(new UpdateAPIDataEventArgs { data = editedData });
                OnDeleteAPI(new DeleteAPIDataEventArgs { data = deletedData });
                RequiresSave = false;
            }
            catch (Exception )
            {
                MessageBox.Show(this.FindParentWindow(), resources.Strings.CannotAccessCurio, Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }




        /// <summary>
        /// Stores the settings, capturing the AutoScroll value at the time of the click.
        /// </summary>
        private void MenuItemAutoscroll_Click(object sender, RoutedEventArgs e)
        {
            StoreSettings();
        }

        /// <summary>
        /// Set while a tag context menu is open, so MouseLeave keeps the hovered tag highlighted
        /// while the user picks from the menu.
        /// </summary>
        private bool m_bContextMenuDeleteTagOpened = false;
        /// <summary>
        /// Separator between tag segments. FindTagFromPos must append the same string to keep its
        /// offsets aligned with the displayed text.
        /// </summary>
        const string m_sTagBreak = "    ";

        /// <summary>
        /// Builds each tag as its text, a no-break space and the bracketed confidence, joined by
        /// four spaces. Example: if the confidences print as 90 and 80, tags cat and dog give cat,
        /// no-break space, (90), four spaces, dog, no-break space, (80). Returns null without a tag
        /// list; an empty list gives an empty string.
        /// </summary>
        private string BuildConcatenatedTagsString(APIViewerData avd)
        {
            StringBuilder concatenatedTagDisplayString = new StringBuilder();
            if (avd != null && avd.tags != null)
            {
                //Loop through the original tag node and process each as a separate string to display in the grid
                foreach (Tag t in avd.tags)
                {
                    if (concatenatedTagDisplayString.Length > 0)
                    {
                        concatenatedTagDisplayString.Append(m_sTagBreak);
                    }
                    concatenatedTagDisplayString.Append(t.text + m_noBreakSpace + "(" + t.confidencePercent.ToString() + ")");
                }

                return concatenatedTagDisplayString.ToString();
            }
            return null;
        }


        /// <summary>
        /// Opens the add-tag dialog modally over the parent window and, on OK, adds the entered
        /// comma-separated tags to the selected row. If the selection is not an APIViewerData,
        /// AddCommaSeparatedTags returns false without changing anything.
        /// </summary>
        private void MenuItem_AddTagClick(object sender, RoutedEventArgs e)
        {
            if (dgCurioAPIViewerControl.SelectedItem != null)
            {
                APIViewerData sourceData = dgCurioAPIViewerControl.SelectedItem as APIViewerData;
                AddTagWindow atw = new AddTagWindow();
                atw.Owner = this.FindParentWindow();
                atw.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                atw.ShowDialog();
                if (atw.DialogResult == true)
                {
                    AddCommaSeparatedTags(sourceData, atw.Tags);
                }
            }
        }

        /// <summary>
        /// Deletes currentTag, the tag last found under the mouse by HighlightTextIfSelected, from
        /// the row the menu belongs to. The tag is only flagged Delete before the event. The
        /// display string is rebuilt from avd.tags after the handlers return, so it shows whatever
        /// they changed.
        /// </summary>
        private void MenuItemDeleteTag_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi != null)
            {
                APIViewerData avd = mi.DataContext as APIViewerData;
                if (avd != null && currentTag != null)
                {
                    currentTag.Delete = true;
                    try
                    {
                        OnDeleteAPITag(new DeleteAPITagEventArgs { data = avd });
                        avd.concatenatedTags = BuildConcatenatedTagsString(avd);
                    }
                    catch (Exception )
                    {
                        MessageBox.Show(this.FindParentWindow(), resources.Strings.CannotAccessCurio, Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
            }
        }

        /// <summary>
        /// Focuses an inline tag editor as soon as it is created and selects its text, so typing
        /// replaces it.
        /// </summary>
        private void TextBoxEditTag_Loaded(object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                SetTextFocus(tb);
            }
        }

        private void SetTextFocus(TextBox tb)
        {
            if (tb != null)
            {
                tb.Focus();
                tb.SelectAll();
            }
        }

        /// <summary>
        /// Handles keys in the inline tag editor. The Tag object comes from the text box's Tag
        /// property, and its row from the nearest enclosing ItemsControl's DataContext. Return
        /// commits through AddTag and ends editing only when the handler reports success. Escape
        /// ends editing and also removes the tag from the row's list, whether or not it is being
        /// edited.
        /// </summary>
        private void TextBoxEditTag_KeyDown(object sender, KeyEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                Tag t = tb.Tag as Tag;
                if (t != null)
                {
                    ItemsControl ic = tb.FindParent<ItemsControl>();
                    APIViewerData avd = ic.DataContext as APIViewerData;
                    if (ic != null && avd != null)
                    {
                        if (e.Key == Key.Return && t.Editing)
                        {
                            // Changed is set before AddTag raises the event, so the row passed to
                            // the handler already carries it; it is reverted when the handler
                            // reports failure, and the editor stays open.
                            t.Changed = true;
                            if (!AddTag(avd, tb.Text))
                            {
                                t.Changed = false;
                            }
                            else
                            {
                                t.Editing = false;
                            }
                            e.Handled = true;
                        }
                        else if (e.Key == Key.Escape)
                        {
                            t.Editing = false;
                            if (avd != null)
                            {
                                avd.tags.Remove(t);
                            }
                            e.Handled = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Splits on commas, trims each piece and inserts the pieces at the front of the row's tags
        /// with confidence 1.0 and Changed set. Inserting in reverse keeps the typed order: "a, b"
        /// gives a, b, then the existing tags. The display string is rebuilt only when the handler
        /// reports success. A handler exception shows the CannotAccessCurio message and returns
        /// false.
        /// </summary>
        private bool AddCommaSeparatedTags(APIViewerData sourceData, string sTagsCommaSeparated)
        {
            if (sourceData != null && sTagsCommaSeparated != null)
            {
                string[] tags = sTagsCommaSeparated.Split(',');
                if (tags != null && tags.Length > 0)
                {
                    for (int i = tags.Length - 1; i >= 0; i--)
                    {
                        string t = tags[i].Trim();
                        sourceData.tags.Insert(0, new Tag { text = t, confidence = 1.0, Changed = true });
                    }

                    try
                    {
                        //sourceData NOW CONTAINS AN UPDATED COPY OF THE COMPLETE TAG STRUCTURE FROM "tags"
                        var apiEventArgs = new AddTagEventArgs { data = sourceData };
                        OnAddTagAPI(apiEventArgs);

                        if (apiEventArgs.success)
                        {
                            //For the UI, replace existing concatenatedTag with updated copy of full set
                            sourceData.concatenatedTags = BuildConcatenatedTagsString(sourceData);
                        }

                        return apiEventArgs.success;
                    }
                    catch (Exception )
                    {
                        MessageBox.Show(this.FindParentWindow(), resources.Strings.CannotAccessCurio, Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Writes the text into the last tag of the row's list, raises AddTagAPIEvent with the
        /// whole row and returns the handler's success. Null or empty text returns false without
        /// touching the list, so the inline editor stays open.
        /// </summary>
        private bool AddTag(APIViewerData sourceData, string sTagText)
        {
            if (sourceData != null && !string.IsNullOrEmpty(sTagText))
            {
                if (sourceData.tags != null && sourceData.tags.Count > 0)
                {
                    int i = sourceData.tags.Count -1;

                    sourceData.tags[i].text = sTagText;
                }

                try
                {
                    //Edited avd data.
                    var apiData = new AddTagEventArgs { data = sourceData };
                    OnAddTagAPI(apiData);
                    return apiData.success;
                }
                catch (Exception )
                {
                    MessageBox.Show(this.FindParentWindow(), resources.Strings.CannotAccessCurio, Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }
            }
            return false;
        }

        /// <summary>
        /// Leaving an inline tag editor commits the same way as Return, but only while the tag is
        /// still Editing, so a tag already committed or cancelled is not sent again.
        /// </summary>
        private void TextBoxEditTag_LostKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            if (tb != null)
            {
                Tag t = tb.Tag as Tag;
                if (t != null && t.Editing)
                {
                    ItemsControl ic = tb.FindParent<ItemsControl>();
                    APIViewerData avd = ic.DataContext as APIViewerData;
                    if (ic != null && avd != null)
                    {
                        t.Changed = true;
                        if (!AddTag(avd, tb.Text))
                        {
                            t.Changed = false;
                        }
                        else
                        {
                            t.Editing = false;
                        }
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Case-insensitive search over every row's tag string and text; both sides are lowered
        /// before FindMatch counts matches. The first matching row becomes the current match, with
        /// tags ahead of text within that row, and it is scrolled into view with auto scroll
        /// suspended. Example: if FindMatch reports 2 tag matches and 1 text match in row 3 and
        /// none elsewhere, the current row is 3, matchTagNumber is 1, the total is 3, and Next is
        /// enabled.
        /// </summary>
        private void SearchValue(string sMatchValue, bool bScrollIntoView = true)
        {
            if (displayData == null)
            {
                return;
            }
            //Iterate through the rabbit hole of data
            m_lTotalMatches = 0;
            long lDataMatches = 0;
            long lTagMatches = 0;
            buttonNextMatch.IsEnabled = false;
            buttonPrevMatch.IsEnabled = false;
            m_lCurrentMatchNumber = 0;
            m_iCurrentMatchRow = -1;
            int iRow = 0;

            foreach (APIViewerData d in displayData)
            {
                string sTextToSearch = null;
                long lMatches = 0;
                if (d != null)
                {
                    d.searchText = null;
                    d.firstDataMatchNumber = 0;
                    d.lastDataMatchNumber = 0;
                    d.matchDataNumber = 0;
                    d.firstTagMatchNumber = 0;
                    d.lastTagMatchNumber = 0;
                    d.matchTagNumber = 0;


                    if (d.tags != null)
                    {

                        // A row with a tag list but no built string searches null, which the
                        // sTextToSearch check below treats as no match.
                        if (d.concatenatedTags != null)
                        {
                            sTextToSearch = d.concatenatedTags.ToLower();
                        }

                        lMatches = IXVELIO.Util.strings.FindMatch(sTextToSearch, sMatchValue.ToLower());
                        if (sTextToSearch != null && lMatches > 0)
                        {
                            if (m_iCurrentMatchRow == -1)
                            {
                                if (!m_bPrevAutoScroll.HasValue)
                                {
                                    m_bPrevAutoScroll = AutoScroll;
                                }
                                AutoScroll = false;
                                m_iCurrentMatchRow = iRow;
                                m_lCurrentMatchNumber = 1;
                                d.matchTagNumber = 1;
                                if (bScrollIntoView)
                                {
                                    dgCurioAPIViewerControl.ScrollIntoView(d);
                                }
                            }

                            // firstTagMatchNumber 1 and lastTagMatchNumber, the row's count, bound
                            // the range that the Next and Prev cursors walk in this row.
                            d.firstTagMatchNumber = 1;
                            lTagMatches += lMatches;

                            // Next is enabled as soon as more than one match exists in total,
                            // counting both tags and text.
                            if (lDataMatches + lTagMatches > 1)
                            {
                                buttonNextMatch.IsEnabled = true;
                            }
                            d.searchText = sMatchValue;
                            d.lastTagMatchNumber = lMatches;
                        }
                        else
                        {
                            d.searchText = null;
                            d.firstTagMatchNumber = 0;
                            d.lastTagMatchNumber = 0;
                        }
                    }

                    if (d.text != null)
                    {
                        sTextToSearch = d.text.ToLower();
                    }
                    else
                    {
                        sTextToSearch = null;
                    }

                    lMatches = IXVELIO.Util.strings.FindMatch(sTextToSearch, sMatchValue.ToLower());
                    if (sTextToSearch != null && lMatches > 0)
                    {
                        if (m_iCurrentMatchRow == -1)
                        {
                            if (!m_bPrevAutoScroll.HasValue)
                            {
                                m_bPrevAutoScroll = AutoScroll;
                            }
                            AutoScroll = false;
                            m_iCurrentMatchRow = iRow;
                            m_lCurrentMatchNumber = 1;
                            d.matchDataNumber = 1;
                            if (bScrollIntoView)
                            {
                                dgCurioAPIViewerControl.ScrollIntoView(d);
                            }

                        }

                        d.firstDataMatchNumber = 1;
                        lDataMatches += lMatches;

                        if (lDataMatches + lTagMatches > 1)
                        {
                            buttonNextMatch.IsEnabled = true;
                        }
                        d.searchText = sMatchValue;
                        d.lastDataMatchNumber = lMatches;
                    }
                }

                iRow++;
            }

            m_lTotalMatches = lDataMatches + lTagMatches;

            // An empty query ends the search and gives back the saved auto scroll setting; a
            // non-empty query with no match shows a message.
            if (String.IsNullOrEmpty(sMatchValue))
            {
                if (m_bPrevAutoScroll.HasValue)
                {
                    AutoScroll = m_bPrevAutoScroll.Value;
                    m_bPrevAutoScroll = null;
                }
            }
            else if (m_lTotalMatches == 0)
            {
                MessageBox.Show("Cannot find " + sMatchValue, Code.MainPlayer.ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

        /// <summary>
        /// Enter runs the search on the trimmed text.
        /// </summary>
        private void tbSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                string sMatchValue = tbSearch.Text.Trim();
                SearchValue(sMatchValue);
            }
        }

        /// <summary>
        /// Steps back one match. Within a row, text matches are stepped first and tag matches
        /// after, the reverse of Next, because tag matches come first in a row. When both cursors
        /// of the row are used up, it moves to the previous row. Next left that row's cursors one
        /// past their last match, so stepping back lands on its last match. Prev is disabled once
        /// the first match is reached.
        /// </summary>
        private void PrevMatchButton_Click(object sender, RoutedEventArgs e)
        {
            bool bFoundPrevMatch = false;

            while (m_iCurrentMatchRow >= 0 && !bFoundPrevMatch)
            {
                if (PrevDataMatch())
                {
                    m_lCurrentMatchNumber -= 1;
                    bFoundPrevMatch = true;
                }
                else if (PrevTagMatch())
                {
                    m_lCurrentMatchNumber -= 1;
                    bFoundPrevMatch = true;
                }

                if (!bFoundPrevMatch)
                {
                    m_iCurrentMatchRow -= 1;
                }
                else
                {
                    buttonNextMatch.IsEnabled = true;
                    if (m_lCurrentMatchNumber == 1)
                    {
                        buttonPrevMatch.IsEnabled = false;
                    }

                    if (!m_bPrevAutoScroll.HasValue)
                    {
                        m_bPrevAutoScroll = AutoScroll;
                    }
                    AutoScroll = false;
                    dgCurioAPIViewerControl.ScrollIntoView(displayData[m_iCurrentMatchRow]);
                }
            }
        }

        /// <summary>
        /// Moves the row's tag cursor back. At 1 or below it parks at 0 and returns false, so the
        /// caller moves to the previous row.
        /// </summary>
        private bool PrevTagMatch()
        {
            bool bFound = false;
            if (displayData != null)
            {
                if (m_iCurrentMatchRow != -1)
                {
                    if (m_iCurrentMatchRow < displayData.Count)
                    {
                        var row = displayData[m_iCurrentMatchRow];
                        if (row.lastTagMatchNumber > 0)
                        {
                            if (row.matchTagNumber <= 1)
                            {
                                row.matchTagNumber = 0;
                            }
                            else
                            {
                                row.matchTagNumber -= 1;
                                bFound = true;
                            }
                        }
                    }
                }
            }
            return bFound;
        }

        /// <summary>
        /// Moves the row's text cursor back. At 1 or below it parks at 0 and returns false, so the
        /// caller tries the tag cursor next.
        /// </summary>
        private bool PrevDataMatch()
        {
            bool bFound = false;
            if (displayData != null)
            {
                if (m_iCurrentMatchRow != -1)
                {
                    if (m_iCurrentMatchRow < displayData.Count)
                    {
                        var row = displayData[m_iCurrentMatchRow];
                        if (row.lastDataMatchNumber > 0)
                        {
                            if (row.matchDataNumber <= 1)
                            {
                                row.matchDataNumber = 0;
                            }
                            else
                            {
                                row.matchDataNumber -= 1;
                                bFound = true;
                            }
                        }
                    }
                }
            }
            return bFound;
        }

        /// <summary>
        /// Moves the row's tag cursor forward. Once at the last tag match it parks one past the end
        /// and returns false, which Prev relies on later to step back into this row. A row without
        /// tag matches returns false and is left untouched.
        /// </summary>
        private bool NextTagMatch()
        {
            bool bFound = false;
            if (displayData != null)
            {
                if (m_iCurrentMatchRow != -1)
                {
                    if (m_iCurrentMatchRow < displayData.Count)
                    {
                        var row = displayData[m_iCurrentMatchRow];
                        if (row.lastTagMatchNumber > 0)
                        {
                            if (row.matchTagNumber >= row.lastTagMatchNumber)
                            {
                                row.matchTagNumber = row.lastTagMatchNumber + 1;
                            }
                            else
                            {
                                row.matchTagNumber += 1;
                                bFound = true;
                            }
                        }
                    }
                }
            }
            return bFound;
        }

        /// <summary>
        /// Moves the row's text cursor forward, with the same one-past-the-end parking as
        /// NextTagMatch.
        /// </summary>
        private bool NextDataMatch()
        {
            bool bFound = false;
            if (displayData != null)
            {
                if (m_iCurrentMatchRow != -1)
                {
                    if (m_iCurrentMatchRow < displayData.Count)
                    {
                        var row = displayData[m_iCurrentMatchRow];
                        if (row.lastDataMatchNumber > 0)
                        {
                            if (row.matchDataNumber >= row.lastDataMatchNumber)
                            {
                                row.matchDataNumber = row.lastDataMatchNumber + 1;
                            }
                            else
                            {
                                row.matchDataNumber += 1;
                                bFound = true;
                            }
                        }
                    }
                }
            }
            return bFound;
        }

        /// <summary>
        /// Steps forward one match: the tag matches of the current row first, then its text
        /// matches, then the following rows in order. Example: for a row with 2 tag matches and 1
        /// text match, currently on tag 1, Next goes to tag 2, then to text 1, then on to the next
        /// row. Next is disabled when the running number reaches the total.
        /// </summary>
        private void NextMatchButton_Click(object sender, RoutedEventArgs e)
        {
            bool bFoundNextMatch = false;

            while (m_iCurrentMatchRow < displayData.Count && !bFoundNextMatch)
            {
                if (NextTagMatch())
                {
                    m_lCurrentMatchNumber += 1;
                    bFoundNextMatch = true;
                }
                else if (NextDataMatch())
                {
                    m_lCurrentMatchNumber += 1;
                    bFoundNextMatch = true;
                }

                if (!bFoundNextMatch)
                {
                    m_iCurrentMatchRow += 1;
                }
                else
                {
                    buttonPrevMatch.IsEnabled = true;
                    if (m_lTotalMatches == m_lCurrentMatchNumber)
                    {
                        buttonNextMatch.IsEnabled = false;
                    }

                    if (!m_bPrevAutoScroll.HasValue)
                    {
                        m_bPrevAutoScroll = AutoScroll;
                    }
                    AutoScroll = false;
                    dgCurioAPIViewerControl.ScrollIntoView(displayData[m_iCurrentMatchRow]);
                }
            }
        }

        /// <summary>
        /// Clears the query and the counters; the next SearchValue resets the per-row match fields.
        /// </summary>
        private void ResetSearch()
        {
            tbSearch.Text = "";
            m_lTotalMatches = 0;
            m_lCurrentMatchNumber = 0;
            m_iCurrentMatchRow = -1;
        }


        /// <summary>
        /// Writes one line per selected row, in SelectedItems order: the start, the end, each tag's
        /// text and the row text, separated by spaces.
        /// </summary>
        private void CopyToClipboard(DataGrid dg)
        {
            if (dg != null && dg.SelectedItems != null)
            {
                StringBuilder sb = new StringBuilder();
                if (dg.SelectedItems.Count > 0)
                {
                    foreach (object so in dg.SelectedItems)
                    {
                        APIViewerData data = so as APIViewerData;
                        if (data != null)
                        {
                            sb.Append(data.startTime);
                            sb.Append(' ');
                            sb.Append(data.endTime);
                            sb.Append(' ');
                            if (data.tags != null)
                            {
                                foreach (Tag t in data.tags)
                                {
                                    sb.Append(t.text);
                                    sb.Append(' ');
                                }
                            }
                            sb.Append(data.text);
                            sb.Append(Environment.NewLine);
                        }
                    }
                    Clipboard.SetText(sb.ToString());
                }
            }
        }

        /// <summary>
        /// Ctrl+C copies the selected rows in that format and marks the key as handled.
        /// </summary>
        private void DgCurioAPIViewerControl_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.C)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    DataGrid dg = sender as DataGrid;
                    CopyToClipboard(dg);
                    e.Handled = true;
                }
            }
        }

        private void MenuItem_CopyClick(object sender, RoutedEventArgs e)
        {
            CopyToClipboard(dgCurioAPIViewerControl);
        }


        /// <summary>
        /// Tag under the mouse in a tags cell, set on every mouse move over the tags text. The
        /// delete-tag menu acts on it and is enabled only when it is set.
        /// </summary>
        Tag currentTag = null;

        /// <summary>
        /// Maps a character offset in the tags text block back to a tag by rebuilding the display
        /// string segment by segment. A tag is hit when iPos - 1 lies after the previous segment's
        /// end and iPos is within the current segment; offsets inside the four-space break hit
        /// nothing. Example with two 8-character segments: iPos 5 hits the first tag, iPos 10 falls
        /// in the break, and iPos 15 hits the second. iMatchNumber is the count of identical
        /// earlier segments plus one, so the highlight can pick the right copy of a repeated tag.
        /// </summary>
        private Tag FindTagFromPos(int iPos, APIViewerData data, ref int iMatchNumber)
        {
            if (displayData != null && data != null && data.tags != null)
            {
                StringBuilder sb = new StringBuilder();
                int iPrevPos = 0;
                int iMatchPos = iPos - 1;
                if (iMatchPos >= 0)
                {
                    for (int ii = 0; ii < data.tags.Count; ii++)
                    {
                        Tag t = data.tags[ii];
                        string sTags = t.text + m_noBreakSpace + "(" + t.confidencePercent.ToString() + ")";

                        sb.Append(sTags);

                        if (iMatchPos > iPrevPos && iPos <= sb.Length)
                        {
                            iMatchNumber = 1;

                            for (int jj = 0; jj < ii; jj++)
                            {
                                Tag tC = data.tags[jj];
                                string sTagsC = tC.text + m_noBreakSpace + "(" + tC.confidencePercent.ToString() + ")";
                                if (sTags == sTagsC)
                                {
                                    iMatchNumber += 1;
                                }
                            }
                            return t;
                        }
                        sb.Append(m_sTagBreak);

                        iPrevPos = sb.Length;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Colours passed in tagProperties for the hovered tag; the constructor overrides the back
        /// colour.
        /// </summary>
        private string m_sHighlightTagForeColor;
        private string m_sHighlightTagBackColor = "#FF0000";

        /// <summary>
        /// Last text block that received a tag highlight, so the highlight can be removed when the
        /// pointer moves to another block. SetData forgets it.
        /// </summary>
        TextBlock m_bPrevHighlightedTexblock = null;

        /// <summary>
        /// Hit-tests the mouse over a tags text block and asks FindTagFromPos for the tag at that
        /// offset from the block's start. A hit sets currentTag, gives the row a tagProperties that
        /// names the segment, its colours and which repetition to highlight, and shows a hand
        /// cursor. Moving to a different block first removes the highlight from the previous one.
        /// Returns true for any non-null block.
        /// </summary>
        private bool HighlightTextIfSelected(TextBlock textBlock)
        {
            bool bHandled = false;

            if (textBlock != null)
            {
                bool bFoundCharacter = false;

                if (!ReferenceEquals(textBlock, m_bPrevHighlightedTexblock) && m_bPrevHighlightedTexblock != null)
                {
                    APIViewerData dc = m_bPrevHighlightedTexblock.DataContext as APIViewerData;
                    if (dc != null)
                    {
                        dc.concatenatedTagProperties = null;
                    }
                }

                Point position = Mouse.GetPosition(textBlock);
                // With snapToText true, the nearest character position is returned even when the
                // pointer is not exactly over a character.
                TextPointer pointer = textBlock.GetPositionFromPoint(position, true);
                int iPos = pointer.DocumentStart.GetOffsetToPosition(pointer);
                APIViewerData dataContext = textBlock.DataContext as APIViewerData;
                if (iPos >= 0)
                {
                    int iMatchNumber = 0;

                    currentTag = FindTagFromPos(iPos, dataContext, ref iMatchNumber);

                    if (currentTag != null && dataContext != null)
                    {
                        dataContext.concatenatedTagProperties = new tagProperties { word = currentTag.text + m_noBreakSpace + "(" + Convert.ToDouble(currentTag.confidencePercent).ToString() + ")", forecolor = m_sHighlightTagForeColor, backcolor = m_sHighlightTagBackColor, matchnumber = iMatchNumber };
                        bFoundCharacter = true;
                    }
                }

                if (bFoundCharacter)
                {
                    textBlock.Cursor = Cursors.Hand;
                    m_bPrevHighlightedTexblock = textBlock;
                }
                else
                {
                    dataContext.concatenatedTagProperties = null;
                    textBlock.Cursor = Cursors.Arrow;
                }

                bHandled = true;
            }

            return bHandled;
        }

        /// <summary>
        /// Marks the event as handled once the text block has been processed.
        /// </summary>
        private void TagsTextBox_MouseMove(object sender, MouseEventArgs e)
        {
            TextBlock textBlock = sender as TextBlock;
            if (textBlock != null)
            {
                if (HighlightTextIfSelected(textBlock))
                {
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Removes the tag highlight when the pointer leaves, unless the tag context menu is open.
        /// </summary>
        private void TagsTextBlock_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!m_bContextMenuDeleteTagOpened)
            {
                TextBlock textBlock = sender as TextBlock;
                if (textBlock != null)
                {
                    APIViewerData dataContext = textBlock.DataContext as APIViewerData;
                    if (dataContext != null)
                    {
                        dataContext.concatenatedTagProperties = null;
                        e.Handled = true;
                    }
                }
            }
        }

        /// <summary>
        /// Flags the menu as open and enables the delete-tag item only when a tag is under the
        /// pointer; the item is found by its name.
        /// </summary>
        private void ContextMenu_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            m_bContextMenuDeleteTagOpened = true;
            TextBlock tb = sender as TextBlock;
            if (tb != null)
            {
                ContextMenu cm = tb.ContextMenu;
                if (cm != null)
                {
                    foreach (MenuItem mi in cm.Items)
                    {
                        if (mi != null)
                        {
                            if (mi.Name == "menuDeleteTag")
                            {
                                mi.IsEnabled = currentTag != null;
                            }
                        }
                    }
                }
            }
        }

        private void TextBlock_ContextMenuClosing(object sender, ContextMenuEventArgs e)
        {
            m_bContextMenuDeleteTagOpened = false;
        }

        /// <summary>
        /// Rebuilds every row's start and end strings from its start and end seconds for the
        /// current display mode. The timecode and frame modes first convert seconds to frames with
        /// Math.Round, which rounds halves to even. At 25 fps, 1.23 s is 30.75 and gives frame 31,
        /// while 0.5 s is 12.5 and gives frame 12. TIME mode skips frames, so 1.23 s becomes
        /// 00:00:01.230. GoToSubtitlePos parses these strings back.
        /// </summary>
        private void UpdateTimes()
        {
            foreach (APIViewerData d in displayData)
            {
                int start = (int)Math.Round((d.start * axPlayerController.FrameRate));
                int end = (int)Math.Round((d.end * axPlayerController.FrameRate));

                switch (axPlayerController.positionDisplayMode)
                {
                    case AXPlayerWrapper.PositionDisplayMode.TCR:
                        d.startTime = VideoMaths.ConvertFrameToTimecode((start), axPlayerController.FrameRate, axPlayerController.isDropFrame);
                        d.endTime = VideoMaths.ConvertFrameToTimecode((end), axPlayerController.FrameRate, axPlayerController.isDropFrame);
                        break;
                    case AXPlayerWrapper.PositionDisplayMode.CTC:
                        d.startTime = VideoMaths.ConvertFrameToTimecode((start), axPlayerController.FrameRate, axPlayerController.isDropFrame);
                        d.endTime = VideoMaths.ConvertFrameToTimecode((end), axPlayerController.FrameRate, axPlayerController.isDropFrame);
                        break;
                    case AXPlayerWrapper.PositionDisplayMode.FRAME:
                        d.startTime = start.ToString();
                        d.endTime = end.ToString();
                        break;
                    case AXPlayerWrapper.PositionDisplayMode.TIME:
                        TimeSpan time = TimeSpan.FromSeconds(d.start);
                        d.startTime = string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D3}", time.Hours, time.Minutes, time.Seconds, time.Milliseconds);
                        time = TimeSpan.FromSeconds(d.end);
                        d.endTime = string.Format("{0:D2}:{1:D2}:{2:D2}.{3:D3}", time.Hours, time.Minutes, time.Seconds, time.Milliseconds);
                        break;
                }
            }
        }


        #region INotifyPropertyChanged

        /// <summary>
        /// NonSerialized on the event's backing field keeps the subscribers out of any
        /// serialization of the control.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// propety changed event handler to notify view which elements have chnaged
        /// </summary>
        /// <param name="propertyName"></param>
        public virtual void OnPropertyChanged(string propertyName)
        {
            // Property names are passed as strings and must match the bound property names
            // exactly, including the lower-case displayData, sources and fontSize.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
