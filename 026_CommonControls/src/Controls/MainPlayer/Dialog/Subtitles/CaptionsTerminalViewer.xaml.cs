/*
 * Shows live closed-caption text for one subtitle format as a history grid, a current-caption box
 * and a time label. Font size and view options are restored from the shared state settings and
 * written back when they change. The constructor reads those settings and then subscribes to the
 * player controller and its live subtitles handler. Each change to the handler's received-data
 * dictionary takes the entry for this viewer's format, drops repeats, and queues it in a locked
 * list. A dispatcher callback then moves the head of that queue onto the UI. A new asset package
 * clears the view when Clear On New File is set, and a context menu can make this viewer's format
 * the live one.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.Subtitles;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace CommonControls.Controls.MainPlayer.Dialog.Subtitles
{
    public partial class CaptionsTerminalViewer : UserControl, INotifyPropertyChanged
    {
        private CommonControls.Code.MainPlayer.Data.Subtitles.E_CCTYPES _subtitleFormat;

        /// <summary>
        /// Controller fetched once per viewer; the subscriptions, the live-format check and the
        /// copy of the last captions all go through this instance.
        /// </summary>
        private AXPlayerController axPlayerController = AXPlayerController.Instance(null, false, null);
        /// <summary>
        /// History cap: when adding a row makes the grid hold 10001 rows, the oldest row is
        /// removed, so it never holds more than 10000.
        /// </summary>
        private const int m_maxHistoryLinesOfText = 10000;

        /// <summary>
        /// Queue shared between the thread raising the subtitle event and the UI dispatcher; both
        /// sides lock on the list itself. Each queued item is paired with one BeginInvoke that
        /// removes the head, so items reach the UI in arrival order.
        /// </summary>
        private List<ReceivedSubtitleEventData> cachedCaptions = new List<ReceivedSubtitleEventData>();

        //! <summary>Font sizes are mapped to indexes for saving to config file.</summary>
        public enum eFontSize
        {
            SMALL = 0,
            MEDIUM = 1,
            LARGE = 2
        };
        private const int m_smallFontSize = 12;
        private const int m_mediumFontSize = 14;
        private const int m_largeFontSize = 20;

        /// <summary>
        /// Defaults to SMALL (value 0) until the constructor maps the saved index.
        /// </summary>
        private eFontSize _fontSize;

        //! <summary>The current font size constant.</summary>
        public eFontSize fontSize
        {
            get { return _fontSize; }
            set
            {
                if (this._fontSize == value)
                    return;
                this._fontSize = value;
                // Only raises the notification; the controls are resized and the index stored by
                // SetFontSize, which every caller invokes right after the assignment.
                this.OnPropertyChanged("fontSize");
            }
        }

        private StateSettings settingsData;

        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public CommonControls.Code.MainPlayer.Data.Subtitles.E_CCTYPES subtitleFormat
        {
            get { return _subtitleFormat; }
            set
            {
                if (this._subtitleFormat == value)
                    return;
                this._subtitleFormat = value;
                // isLiveSubtitle depends on this format, so bindings to it are refreshed too.
                this.OnPropertyChanged("isLiveSubtitle");
                this.OnPropertyChanged("subtitleFormat");
            }
        }

        //! <summary>Controls autoscrolling (menu item).</summary> 
        private bool m_bAutoScroll = false;

        private bool m_bClearOnNewFile = false;
        private bool m_bHistoryView = false;

        private ObservableCollection<ReceivedSubtitleEventData> _CaptionsText;

        public ObservableCollection<ReceivedSubtitleEventData> CaptionsText
        {
            get { return this._CaptionsText; }
            set
            {
                if (object.Equals((object)this._CaptionsText, (object)value))
                    return;
                this._CaptionsText = value;
                this.OnPropertyChanged("CaptionsText");
            }
        }

        private ReceivedSubtitleEventData mostRecentCachedCaptions = null;
        /// <summary>
        /// Text of the last accepted caption, used to skip repeats; reset to null by Clear so
        /// identical text is shown again afterwards.
        /// </summary>
        private string m_sLastText = null;

        private string _currentText;

        public string currentText
        {
            get { return this._currentText; }
            set
            {
                if (string.Equals(this._currentText, value, StringComparison.Ordinal))
                    return;
                this._currentText = value;
                this.OnPropertyChanged("currentText");
            }
        }

        public bool isLiveSubtitle
        {
            // True when the controller's live format number equals this viewer's format cast to
            // int.
            get { return this.axPlayerController.LiveSubtitlesFormat == (int)subtitleFormat; }
        }


        private bool _isActive = false;

        public bool isActive
        {
            get { return this._isActive; }
            set
            {
                if (_isActive == value)
                    return;
                _isActive = value;
                this.OnPropertyChanged("isActive");
            }
        }

        //! <summary>Controls autoscrolling (menu item).</summary> 
        public bool AutoScroll
        {
            get { return this.m_bAutoScroll; }
            set
            {
                if (m_bAutoScroll == value)
                    return;
                m_bAutoScroll = value;
                this.OnPropertyChanged("AutoScroll");

                // Requires settingsData to be set; the constructor assigns it before restoring
                // this property, and the early return means an unchanged value writes nothing.
                settingsData.captionsTerminalViewer.autoScroll = value;
            }
        }

        public bool ClearOnNewFile
        {
            get { return this.m_bClearOnNewFile; }
            set
            {
                if (m_bClearOnNewFile == value)
                    return;
                m_bClearOnNewFile = value;
                this.OnPropertyChanged("ClearOnNewFile");

                settingsData.captionsTerminalViewer.clearOnNewFile = value;
            }
        }

        public bool HistoryView
        {
            get { return this.m_bHistoryView; }
            set
            {
                if (m_bHistoryView == value)
                    return;
                m_bHistoryView = value;
                this.OnPropertyChanged("HistoryView");

                settingsData.captionsTerminalViewer.historyView = value;
            }
        }

        public CaptionsTerminalViewer()
        {
            this.CaptionsText = new ObservableCollection<ReceivedSubtitleEventData>();

            InitializeComponent();

            // Must run before the AutoScroll, ClearOnNewFile and HistoryView assignments below,
            // whose setters write into this settings object.
            settingsData = SettingsManagerBase<StateSettingsManager, StateSettings>.Instance.data;

            // Saved indexes other than 0, 1 or 2 match no case and leave fontSize at SMALL, which
            // SetFontSize then stores back into settings.
            switch (settingsData.captionsTerminalViewer.fontSize)
            {
                case 0: fontSize = eFontSize.SMALL; break;
                case 1: fontSize = eFontSize.MEDIUM; break;
                case 2: fontSize = eFontSize.LARGE; break;
            }
            SetFontSize();


            AutoScroll = settingsData.captionsTerminalViewer.autoScroll;
            ClearOnNewFile = settingsData.captionsTerminalViewer.clearOnNewFile;
            HistoryView = settingsData.captionsTerminalViewer.historyView;

            axPlayerController.liveSubtitlesHandler.PropertyChanged += LiveSubtitlesHandler_PropertyChanged;
            axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged;

        }

	    private void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
	    {
		    // A new asset package means a new file; history is wiped only when the user enabled
		    // Clear On New File. The loader may set the package on its worker thread, so the
		    // clear runs on the viewer's dispatcher.
		    if(e.PropertyName == "currentAssetPackage")
			{
				if(ClearOnNewFile)
				{
					this.Dispatcher.BeginInvoke(new Action(Clear));
				}
			}
		    else if(e.PropertyName == "LiveSubtitlesFormat")
		    {
				// Refreshes bindings on isLiveSubtitle, since its getter reads this controller
				// value.
				this.OnPropertyChanged("isLiveSubtitle");
		    }
	    }



	    private void LiveSubtitlesHandler_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	    {
		    if (e.PropertyName == "dictReceivedSubtitleEventData")
		    {
				try
				{
					// A null dictionary means no live data at all, so the else branch blanks the
					// time, current text and caption box on the UI thread.
					if (axPlayerController.liveSubtitlesHandler.dictReceivedSubtitleEventData != null)
					{
						if (axPlayerController.liveSubtitlesHandler.dictReceivedSubtitleEventData.ContainsKey(subtitleFormat))
						{
							ReceivedSubtitleEventData value = axPlayerController.liveSubtitlesHandler.dictReceivedSubtitleEventData[subtitleFormat];

							// Collapses blank lines between caption rows, e.g. "A\r\n\r\nB"
							// becomes "A\r\nB", before the comparison with the last text.
							value.SubtitleText = value.SubtitleText.Replace("\r\n\r\n", "\r\n");

							// for XDS as we are using the subtitle text to update the page number
							// we need to process every XDS.
							// However, we can't skip an empty string, we then fail to removed the page number correctly for null XDS packets.
							if (subtitleFormat == Code.MainPlayer.Data.Subtitles.E_CCTYPES.XDS || (value != null && CaptionsText != null && value.SubtitleText != m_sLastText))
							{
								m_sLastText = value.SubtitleText;

								// Enqueued here, consumed in the dispatched delegate below.
								lock (cachedCaptions) cachedCaptions.Add(value);
								Application.Current.Dispatcher.BeginInvoke(new Action(delegate
								{

									lock (cachedCaptions)
									if (cachedCaptions.Count > 0)
									{
										// Whitespace-only or null text is not added to history and
										// only blanks the time label; the current-caption box is
										// still updated below.
										if (cachedCaptions[0].SubtitleText != null && cachedCaptions[0].SubtitleText.Trim() != "")
										{
											CaptionsText.Add(cachedCaptions[0]);
											// Trimming after the add keeps the count at or below
											// m_maxHistoryLinesOfText.
											if (CaptionsText.Count > m_maxHistoryLinesOfText)
											{
												CaptionsText.RemoveAt(0);
											}
											ScrollToBottom();

											tbTime.Text = "Time: " + cachedCaptions[0].Time;
										}
										else
										{
											tbTime.Text = "";
										}
										// if we move to a segment where there are no captions
										// then we need to remove the old captions.
										if (!tbCurrentCaptionsText.Text.StartsWith(cachedCaptions[0].SubtitleText.TrimEnd()))
										{
											tbCurrentCaptionsText.Text = cachedCaptions[0].SubtitleText;
										}
										currentText = cachedCaptions[0].SubtitleText;
										// the first line of text captions are handled separately as a textbox and
										// clipping only works on textbox.
										// We make a copy to keep them in sync.
										axPlayerController.liveSubtitlesHandler.lastCaptions = new ReceivedSubtitleEventData
										{
											SubtitleText = cachedCaptions[0].SubtitleText,
											Time = cachedCaptions[0].Time,
											TimeCode = cachedCaptions[0].TimeCode
										};
										// Dequeue last, after every read of cachedCaptions[0]
										// above.
										cachedCaptions.RemoveAt(0);
									}
								}), null);
							}
						}
					}
					else
					{
						Application.Current.Dispatcher.BeginInvoke(new Action(delegate
						{
							tbTime.Text = "";
							currentText = "";
							tbCurrentCaptionsText.Text = null;
						}), null);
					}
				}
				catch (Exception)
				{
				}
		    }
	    }

        /// <summary>Clear all text.</summary>
        private void Clear()
        {
            this.CaptionsText.Clear();
            tbTime.Text = "";
            currentText = "";

            // Allow updates of display with new text 
            this.m_sLastText = null;
            tbCurrentCaptionsText.Text = null;
        }

        /// <summary>Object destructor.</summary>
        ~CaptionsTerminalViewer()
        {
        }

        /// <summary>Scroll DataGrid display for autoscroll.</summary>
        private void ScrollToBottom()
        {
            // Scrolls only with AutoScroll on and at least one row, so CaptionsText[Count - 1] is
            // always a valid index.
            if (this.AutoScroll && dgCaptionsTerminal != null && this.CaptionsText.Count > 0)
            {
                dgCaptionsTerminal.ScrollIntoView(this.CaptionsText[this.CaptionsText.Count - 1]);
            }
        }

        #region EventHandlers

        private void CaptionsTerminal_Loaded(object sender, RoutedEventArgs e)
        {

        }

        // -- Controls Event Handlers --

        /// <summary>Clear context menu item clicked--clear and update display.</summary> 
        private void MenuItem_Clear(object sender, RoutedEventArgs e)
        {
            Clear();
        }

        private void MenuItem_ClearOnNewFile(object sender, RoutedEventArgs e)
        {
        }

        private void StoreFontSizeInSettings(int iFontSize)
        {
            this.settingsData.captionsTerminalViewer.fontSize = iFontSize;
        }

        /// <summary>
        /// Applies the same size to the grid, time label and current-caption box, e.g. MEDIUM sets
        /// all three to 14, and persists the enum's integer value as the settings index.
        /// </summary>
        private void SetFontSize()
        {
            switch (fontSize)
            {
                case eFontSize.SMALL:

                    dgCaptionsTerminal.FontSize = m_smallFontSize;
                    tbTime.FontSize = m_smallFontSize;
                    tbCurrentCaptionsText.FontSize = m_smallFontSize;

                    break;
                case eFontSize.MEDIUM:

                    dgCaptionsTerminal.FontSize = m_mediumFontSize;
                    tbCurrentCaptionsText.FontSize = m_mediumFontSize;
                    tbTime.FontSize = m_mediumFontSize;

                    break;
                case eFontSize.LARGE:

                    dgCaptionsTerminal.FontSize = m_largeFontSize;
                    tbCurrentCaptionsText.FontSize = m_largeFontSize;
                    tbTime.FontSize = m_largeFontSize;

                    break;
                default:
                    break;
            }

            StoreFontSizeInSettings((int)fontSize);
        }

        private void MenuItem_SmallFont(object sender, RoutedEventArgs e)
        {
            this.fontSize = eFontSize.SMALL;
            SetFontSize();
        }

        private void MenuItem_MediumFont(object sender, RoutedEventArgs e)
        {
            this.fontSize = eFontSize.MEDIUM;
            SetFontSize();
        }

        private void MenuItem_LargeFont(object sender, RoutedEventArgs e)
        {
            this.fontSize = eFontSize.LARGE;
            SetFontSize();
        }

        private void MenuItem_HistoryView(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Makes this viewer's format the live one, but only when at least one track ID from 1 to 5
        /// yields track details.
        /// </summary>
        private void MenuItemSetActive_Click(object sender, RoutedEventArgs e)
		{
            if (axPlayerController.subtitles != null)
            {
                // go through the 5 teletext pages to find a used page.
                int iTeletextNumber = 1;
                SubtitleTrackDetails subtitleTrackDetails = null;
                // Stops at the first ID that returns details; for example, with IDs 1 and 2
                // returning null and ID 3 returning a track, the loop ends at 3. If all five
                // return null, no format is selected.
                while (subtitleTrackDetails == null && iTeletextNumber <= 5)
                {
                    subtitleTrackDetails = axPlayerController.subtitles.SelectTrackTypeByID(iTeletextNumber);
                    if (subtitleTrackDetails == null)
                    {
                        iTeletextNumber++;
                    }
                }
                if (subtitleTrackDetails != null)
                {
                    // now select the subtitle format
                    axPlayerController.subtitles.SelectLiveSubtitleFormatByUser((int)subtitleFormat);
                }
            }
        }

        #endregion // EventHandlers
    }
}
