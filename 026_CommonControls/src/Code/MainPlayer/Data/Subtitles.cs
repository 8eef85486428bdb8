/*
 * Holds bindable subtitle state for the main player and turns decoded subtitle paragraphs into
 * SubtitleRow entries. Each property setter raises PropertyChanged only when the new value differs
 * from the stored one, and the two On... methods raise their events for whoever has subscribed.
 * SetTeletextPageNumbers rebuilds this instance's teletext page lists from the known pages and the
 * pages listed in application settings. GetTeletextPageNumbers instead reads the lists held by the
 * player controller's subtitles object and adds the controller's current track. CreateSubtitleRows
 * cleans the line text, decodes position values and computes in and out frames from either offset
 * times or extended timecode, shifting by the control timecode and start offset and correcting for
 * midnight rollover.
 */
using CaptionsDecoderLibrary;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Dorvorio.SubtitleEdit.Logic;
using System.Windows.Threading;
using static CommonControls.Controls.MainPlayer.Dialog.Subtitles.SubtitlesViewer;
using System.Windows.Controls;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using CommonControls.resources;
using System.Windows.Media.TextFormatting;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class Subtitles : ObjectWithNotifyChanges
    {
        #region Constants
        /// <summary>
        /// Shown as the in or out time text of a row when the paragraph has no extended timecode
        /// for that point. Such a row keeps a null frame and seconds value for that point but is
        /// not flagged as an invalid time.
        /// </summary>
        private const String m_sInvalid = "Invalid";
        #endregion

        #region Command

        /// <summary>
        /// Starts at -1 before any live track is chosen. Like the other bindable properties here,
        /// the setter returns early on an equal value, so PropertyChanged fires only on a real
        /// change.
        /// </summary>
        private int _liveTrackNumber = -1;
        public int LiveTrackNumber
        {
            get => _liveTrackNumber;
            set
            {
                if (_liveTrackNumber == value) return;

                _liveTrackNumber = value;
                // The string passed must match the property name exactly, or bindings to this
                // property will not refresh.
                OnPropertyChanged("LiveTrackNumber");
            }
        }

        /// <summary>
        /// The command properties compare with Equals, so assigning the same command instance again
        /// raises no notification.
        /// </summary>
        RoutedUICommand _SelectSubtitleTrackCmd;
        public RoutedUICommand SelectSubtitleTrackCmd
        {
            get => _SelectSubtitleTrackCmd;
            set
            {
                if (Equals(_SelectSubtitleTrackCmd, value)) return;

                _SelectSubtitleTrackCmd = value;
                OnPropertyChanged("SelectSubtitleTrackCmd");
            }
        }

        RoutedUICommand _SelectSubtitleTypeCmd;
        public RoutedUICommand SelectSubtitleTypeCmd
        {
            get => _SelectSubtitleTypeCmd;
            set
            {
                if (Equals(_SelectSubtitleTypeCmd, value)) return;

                _SelectSubtitleTypeCmd = value;
                OnPropertyChanged("SelectSubtitleTypeCmd");
            }
        }

        RoutedUICommand _SelectTeletextPageCmd;
        public RoutedUICommand SelectTeletextPageCmd
        {
            get => _SelectTeletextPageCmd;
            set
            {
                if (Equals(_SelectTeletextPageCmd, value)) return;

                _SelectTeletextPageCmd = value;
                OnPropertyChanged("SelectTeletextPageCmd");
            }
        }

        public event EventHandler<SubtitleLangsDetectedEventArgs> SubtitleLangsDetectedEvent;
        /// <summary>
        /// Raises the event only when at least one handler is attached. Without the null check,
        /// invoking an empty delegate would throw NullReferenceException.
        /// </summary>
        public void OnSubtitleLangsDetected(SubtitleLangsDetectedEventArgs args)
        {
            if (this.SubtitleLangsDetectedEvent != null)
            {
                this.SubtitleLangsDetectedEvent(this, args);
            }
        }

        public event EventHandler<StartSubtitleLangsDetectionEventArgs> StartSubtitleLangsDetectionEvent;
        /// <summary>
        /// Follows the same pattern as OnSubtitleLangsDetected: nothing happens when no handler is
        /// attached.
        /// </summary>
        public void OnStartSubtitleLangsDetection(StartSubtitleLangsDetectionEventArgs args)
        {
            if (this.StartSubtitleLangsDetectionEvent != null)
            {
                this.StartSubtitleLangsDetectionEvent(this, args);
            }
        }

        RoutedUICommand _ToggleSubtitleViewer;
        public RoutedUICommand ToggleSubtitleViewer
        {
            get => _ToggleSubtitleViewer;
            set
            {
                if (Equals(_ToggleSubtitleViewer, value)) return;

                _ToggleSubtitleViewer = value;
                OnPropertyChanged("ToggleSubtitleViewer");
            }
        }

        RoutedUICommand _CustomTeletextPageCmd;
        public RoutedUICommand CustomTeletextPageCmd
        {
            get => _CustomTeletextPageCmd;
            set
            {
                if (Equals(_CustomTeletextPageCmd, value)) return;

                _CustomTeletextPageCmd = value;
                OnPropertyChanged("CustomTeletextPageCmd");
            }
        }

        /// <summary>
        /// Supplies the frame rate, drop-frame flag, total frame count, selected track and teletext
        /// lists read by the methods below. Those methods dereference it without a null check, so
        /// it must be set before they run.
        /// </summary>
        AXPlayerController _axPlayerController;
        private AXPlayerController axPlayerController
        {
            get => _axPlayerController;
            set
            {
                if (Equals(_axPlayerController, value)) return;

                _axPlayerController = value;
                OnPropertyChanged("axPlayerController");
            }
        }

        /// <summary>
        /// Reads the lists from axPlayerController.subtitles rather than from this instance's own
        /// properties, and records the player's current subtitle track in the result.
        /// </summary>
        public TeletextPageNumbers GetTeletextPageNumbers()
        {
            TeletextPageNumbers pageNumbers = new TeletextPageNumbers();

            // When both lists exist, Union returns the found pages first, then the default pages
            // not already present by TeletextPageNumber equality. When found is null, the default
            // list is returned as is, and it may itself be null. Otherwise the found list is
            // returned and a null default list simply drops out.
            if (axPlayerController.subtitles.foundTeletextPageNumbers != null && axPlayerController.subtitles.defaultTeletextPageNumbers != null)
            {
                pageNumbers.pageNumbers = axPlayerController.subtitles.foundTeletextPageNumbers.Union(axPlayerController.subtitles.defaultTeletextPageNumbers).ToObservableCollection();
            }
            else if (axPlayerController.subtitles.foundTeletextPageNumbers == null)
            {
                pageNumbers.pageNumbers = axPlayerController.subtitles.defaultTeletextPageNumbers;
            }
            else
            {
                pageNumbers.pageNumbers = axPlayerController.subtitles.foundTeletextPageNumbers;
            }

            pageNumbers.CurrentTrackIndex = axPlayerController.SubtitleTrack;

            return pageNumbers;
        }

        /// <summary>
        /// Fills the teletext page number lists from the known page numbers and
        /// the page numbers defined in settings.
        /// </summary>
        public void SetTeletextPageNumbers(List<TeletextPageNumber> knownTeletextPageNumbers)
        {
            // Each call replaces all four collections with new instances, so previous contents,
            // including any custom pages, are discarded and bound views receive PropertyChanged.
            // The custom list is always left empty by this method. If the parameter is null, the
            // settings pages are not added either and every list stays empty.
            allTeletextPageNumbers = new ObservableCollection<TeletextPageNumber>();
            foundTeletextPageNumbers = new ObservableCollection<TeletextPageNumber>();
            customTeletextPageNumbers = new ObservableCollection<TeletextPageNumber>();
            defaultTeletextPageNumbers = new ObservableCollection<TeletextPageNumber>();
            //Adds the known teletext pagenumbers to the lists
            if (knownTeletextPageNumbers != null)
            {
                // Known pages go into both the all and found lists as new objects marked isKnown
                // that keep their track index. Changing these items therefore leaves the caller's
                // list untouched.
                foreach (TeletextPageNumber item in knownTeletextPageNumbers)
                {
                    allTeletextPageNumbers.Add(new TeletextPageNumber { PageNumber = item.PageNumber, isKnown = true, trackIndex = item.trackIndex });
                    foundTeletextPageNumbers.Add(new TeletextPageNumber { PageNumber = item.PageNumber, isKnown = true, trackIndex = item.trackIndex });
                }
                //Adds the pagenumbers from settings that are not known to the lists
                foreach (int pageNumber in SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data.subtitle.teletextPageNumbers)
                {
                    // A settings page is skipped when any known page has the same PageNumber.
                    // Otherwise it goes into the all and default lists with isKnown false and
                    // trackIndex -1, and repeats within the settings list are not filtered. For
                    // example, known page 888 on track 1 with settings 801 and 888 gives all =
                    // 801, 888; found = 888; default = 801.
                    if (knownTeletextPageNumbers.Where(item => item.PageNumber == pageNumber).FirstOrDefault() == null)
                    {
                        allTeletextPageNumbers.Add(new TeletextPageNumber { PageNumber = pageNumber, isKnown = false, trackIndex = -1 });
                        defaultTeletextPageNumbers.Add(new TeletextPageNumber { PageNumber = pageNumber, isKnown = false, trackIndex = -1 });
                    }
                }
            }
            //Orders the lists.
            allTeletextPageNumbers = allTeletextPageNumbers.OrderBy(o => o.PageNumber).ToObservableCollection();
            // Each list is sorted by ascending page number into a new collection. Assigning it
            // raises PropertyChanged a second time after the reset above, and the custom list is
            // not sorted.
            foundTeletextPageNumbers = foundTeletextPageNumbers.OrderBy(o => o.PageNumber).ToObservableCollection();
            defaultTeletextPageNumbers = defaultTeletextPageNumbers.OrderBy(o => o.PageNumber).ToObservableCollection();
        }

        /// <summary>
        /// This int collection is separate from the knownTeletextPageNumbers parameter of
        /// SetTeletextPageNumbers, which shadows it inside that method.
        /// </summary>
        private ObservableCollection<int> _knownTeletextPageNumbers;
        public ObservableCollection<int> knownTeletextPageNumbers
        {
            get { return _knownTeletextPageNumbers; }
            set
            {
                if (object.Equals(_knownTeletextPageNumbers, value)) return;

                _knownTeletextPageNumbers = value;
                OnPropertyChanged("knownTeletextPageNumbers");
            }
        }

        /// <summary>
        /// The ObservableCollection properties compare by reference, so only swapping in another
        /// instance raises PropertyChanged. Adding or removing items is reported through the
        /// collection's own CollectionChanged event instead.
        /// </summary>
        private ObservableCollection<TeletextPageNumber> _allTeletextPageNumbers;
        public ObservableCollection<TeletextPageNumber> allTeletextPageNumbers
        {
            get { return _allTeletextPageNumbers; }
            set
            {
                if (object.Equals(_allTeletextPageNumbers, value)) return;

                _allTeletextPageNumbers = value;
                OnPropertyChanged("allTeletextPageNumbers");
            }
        }

        private ObservableCollection<TeletextPageNumber> _defaultTeletextPageNumbers;
        public ObservableCollection<TeletextPageNumber> defaultTeletextPageNumbers
        {
            get { return _defaultTeletextPageNumbers; }
            set
            {
                if (object.Equals(_defaultTeletextPageNumbers, value)) return;

                _defaultTeletextPageNumbers = value;
                OnPropertyChanged("defaultTeletextPageNumbers");
            }
        }

        private ObservableCollection<TeletextPageNumber> _foundTeletextPageNumbers;
        public ObservableCollection<TeletextPageNumber> foundTeletextPageNumbers
        {
            get { return _foundTeletextPageNumbers; }
            set
            {
                if (object.Equals(_foundTeletextPageNumbers, value)) return;

                _foundTeletextPageNumbers = value;
                OnPropertyChanged("foundTeletextPageNumbers");
            }
        }

        private ObservableCollection<TeletextPageNumber> _customTeletextPageNumbers;
        public ObservableCollection<TeletextPageNumber> customTeletextPageNumbers
        {
            get { return _customTeletextPageNumbers; }
            set
            {
                if (object.Equals(_customTeletextPageNumbers, value)) return;

                _customTeletextPageNumbers = value;
                OnPropertyChanged("customTeletextPageNumbers");
            }
        }

        public const int MAX_TRACK_TYPES = 5;

        private ObservableCollection<SubtitleTrackDetails> _subtitleTrackDetailsList;
        public ObservableCollection<SubtitleTrackDetails> subtitleTrackDetailsList
        {
            get { return _subtitleTrackDetailsList; }
            set
            {
                if (object.Equals(_subtitleTrackDetailsList, value)) return;

                _subtitleTrackDetailsList = value;
                OnPropertyChanged("subtitleTrackDetailsList");
            }
        }

        private ObservableCollection<PreProcessedTracks> _preProcessedSubtitleTrackDetailsList;
        public ObservableCollection<PreProcessedTracks> preProcessedSubtitleTrackDetailsList
        {
            get { return _preProcessedSubtitleTrackDetailsList; }
            set
            {
                if (object.Equals(_preProcessedSubtitleTrackDetailsList, value)) return;

                _preProcessedSubtitleTrackDetailsList = value;
                OnPropertyChanged("preProcessedSubtitleTrackDetailsList");
            }
        }

        private int _CurrentLiveSubtitleTrackType = 0;
        public int CurrentLiveSubtitleTrackType
        {
            get { return _CurrentLiveSubtitleTrackType; }
            set
            {
                if (_CurrentLiveSubtitleTrackType == value) return;

                _CurrentLiveSubtitleTrackType = value;
                OnPropertyChanged("CurrentLiveSubtitleTrackType");
            }
        }

        #endregion Command

        #region Local Vars
        /// <summary>
        /// Cancel forwards a stop request to this decoder only when it is not null.
        /// </summary>
        private CaptionsDecoderLibrary.CaptionsDecoderLibrary m_decoder = null;

        /// <summary>
        /// Temp folder in which the subtitles are saved, in the computers temp folder.
        /// </summary>
        public const String m_sCaptionsTempFolder = "Subtitles";

        /// <summary>
        /// Name of the menu name for the subtitles in main window.
        /// </summary>
        public const String sSubtitlesMenuTag = "Subtitles";

        /// <summary>
        /// Name of the menu name for the tools in main window.
        /// </summary>
        public const String sToolsMenuTag = "ToolsMenu";

        private const Int32 iMXFEssenceSubtitleType = 2;
        private const Int64 MinFreeDriveSpace = 1048576;

        private const Int32 Max708SubtitleServiceNumber = 63;
        private const char m_sFilenameSeparator = '|';

        /// <summary>
        /// The dblVideoFrameRate is the Video framerate
        /// </summary>
        private double m_dblVideoFrameRate;

        private bool m_bVideoIsDropFrame;

        private Int64 _m_lStartOffsetFrame = 0;
        private Int64 m_lStartOffsetFrame
        {
            get { return _m_lStartOffsetFrame; }
            set
            {
                if (_m_lStartOffsetFrame == value) return;

                _m_lStartOffsetFrame = value;
                OnPropertyChanged("m_lStartOffsetFrame");
            }
        }

        private bool m_bEnableSubtitlePreProcessing = false;
        private bool m_bEnableSubtitles = false;
        public String m_sCachedSubtitleFile = null;
        private List<Segment> m_subtitlesfile = null;

        private List<String> _SubtitleFileSources = null;
        /// <summary>
        /// List properties compare with List equality, which is reference equality. Mutating the
        /// stored list in place therefore raises no notification; only assigning a different list
        /// does.
        /// </summary>
        public List<String> SubtitleFileSources
        {
            get { return _SubtitleFileSources; }
            set
            {
                if (object.Equals(_SubtitleFileSources, value)) return;

                _SubtitleFileSources = value;
                OnPropertyChanged("SubtitleFileSources");
            }
        }

        private List<System.String> _subtitleNames = null;
        public List<System.String> subtitleNames
        {
            get { return _subtitleNames; }
            set
            {
                if (object.Equals(_subtitleNames, value)) return;

                _subtitleNames = value;
                OnPropertyChanged("subtitleNames");
            }
        }

        private List<Subtitle> _m_subtitlesList = null;
        public List<Subtitle> m_subtitlesList
        {
            get { return _m_subtitlesList; }
            set
            {
                if (object.Equals(_m_subtitlesList, value)) return;

                _m_subtitlesList = value;
                OnPropertyChanged("m_subtitlesList");
            }
        }

        public List<MainDockingManager.AppDockPanel> subtitleWindowList = null;
        public bool bSetSubtitles = false;

        private Int32 _subtitlesIndex = 0;
        public Int32 subtitlesIndex
        {
            get { return _subtitlesIndex; }
            set
            {
                if (_subtitlesIndex == value) return;

                _subtitlesIndex = value;
                OnPropertyChanged("subtitlesIndex");
            }
        }

        //Deep Scan options ULD movie specific.
        private bool m_bDeepScan = false;
        private bool m_bShowHiddenCaptions = false;
        private bool m_bIgnorePositioning = false;
        private bool m_bIsImageSequence = false;

        private string m_sTempLocation = null;
        private String m_sTempFolder = null;

        //To enable use of the control time code
        private bool m_bUseCTC = false;
        //To use the Timecode Range from the decode
        private bool m_bUseTCR = false;

        private CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Playback.ControlTimeCode m_controlTimeCodeOffset = null;

        //To limit the number of index channels/tracks displayed in the UI
        private int _NumLiveEmbeddedTracks = 0;
        public int NumLiveEmbeddedTracks
        {
            get { return _NumLiveEmbeddedTracks; }
            set
            {
                if (_NumLiveEmbeddedTracks == value) return;

                _NumLiveEmbeddedTracks = value;
                OnPropertyChanged("NumLiveEmbeddedTracks");
            }
        }

        int _subtitleNumber = 0;
        public int subtitleNumber
        {
            get { return _subtitleNumber; }
            set
            {
                if (_subtitleNumber == value) return;

                _subtitleNumber = value;
                OnPropertyChanged("subtitleNumber");
            }
        }

        //To enable cancel of conversion/decode
        private bool bCancelDecode = false;

        private int m_iPrevLiveSubtitleTrack = 0;

        /// <summary>
        /// Notifies only when the stored window index actually changes.
        /// </summary>
        public int currentActiveWindow
        {
            get { return m_iCurrentActiveWindow; }
            set
            {
                if (m_iCurrentActiveWindow == value) return;

                m_iCurrentActiveWindow = value;
                OnPropertyChanged("currentActiveWindow");
            }
        }
        #endregion Local Vars

        /// <summary>
        /// Sets the cancel flag first, then asks the decoder to stop its conversion if one exists.
        /// The flag is set whether or not a decoder is present, and nothing in this method clears
        /// it again.
        /// </summary>
        public void Cancel()
        {
            bCancelDecode = true;
            if (m_decoder != null)
                m_decoder.CancelSubtitleConversion();
        }



        /// <summary>
        /// Turns one decoded paragraph and its position and style into a SubtitleRow. Returns null
        /// in two cases: when the line is rolled up and roll-up emulation is off, or when timecode
        /// mode is used and either timecode fails TCIsNumericOrNull. iStartFrameOffset is
        /// subtracted from timecode-derived frames only when control timecode is not in use.
        /// </summary>
        public SubtitleRow CreateSubtitleRows(Subtitle subtitles, Paragraph paragraph, PositionAndStyle property, int iIndex, ref bool bContainsInvalidTimes, Int64 iStartFrameOffset)
        {
            SubtitleRow subTitleRow = null;
            // Lists the tag names stripped from the text before the entities &lt;, &gt;, &amp;,
            // &quot; and &apos; are decoded. Because &amp; is replaced after &lt; and &gt;, the
            // text &amp;lt; ends as &lt; rather than <.
            List<string> remove = new List<string>() { "dh", "dw", "ds", "ns", "ul", "i", "b", "fg", "fn", "bg", "rt", "abg" };

            var appSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
            //Unknown why, but some subtitle lines have trailing line breaks
            string sSubtitleText = property.Text;
            while (sSubtitleText != null && sSubtitleText.EndsWith("\r\n"))
                sSubtitleText = sSubtitleText.Remove(sSubtitleText.Length - 2);
            while (sSubtitleText != null && sSubtitleText.EndsWith("\r\n\u00A0"))
                sSubtitleText = sSubtitleText.Remove(sSubtitleText.Length - 3);
            while (sSubtitleText != null && sSubtitleText.StartsWith("\r\n"))
                sSubtitleText = sSubtitleText.Remove(0, 2);
            while (sSubtitleText != null && sSubtitleText.StartsWith("\u00A0\r\n"))
                sSubtitleText = sSubtitleText.Remove(0, 3);
            //Do not import rolled up captions
            if (!property.RolledUp || appSettings.subtitle.enableEmulateRollUpSubtitlesInSubtitleViewer == true)
            {
                //In order to export styled subtitles a writer (SRT, STL etc.) is needed 
                //that supports styled subtitles and at the moment italics are the only
                //styled subtitles that are fully supported. Underlining and other tags are
                //stripped out and not transfered.

                if (sSubtitleText != null)
                    sSubtitleText = IXVELIO.Util.strings.StripTagsCharArray(sSubtitleText, remove).TrimEnd(Environment.NewLine.ToCharArray())
                                               .Replace("&lt;", "<")
                                               .Replace("&gt;", ">")
                                               .Replace("&amp;", "&")
                                               .Replace("&quot;", "\"")
                                               .Replace("&apos;", "'");


                // Position uses OriginalX or OriginalY when it is greater than -1, otherwise X or
                // Y. Any coordinate of 100000 or more is decoded as (value - 100000) / 1000, so
                // 150500 becomes 50.5, while smaller values pass through unchanged.
                Double dblx = property.X;
                if (property.OriginalX > -1)
                    dblx = property.OriginalX;
                if (dblx >= 100000)
                    dblx = (dblx - 100000) / 1000;

                Double dbly = property.Y;
                if (property.OriginalY > -1)
                    dbly = property.OriginalY;
                if (dbly >= 100000)
                    dbly = (dbly - 100000) / 1000;

                // Extents have no Original fallback and only go through the same 100000 decoding.
                Double dblxextent = property.XExtent;
                if (dblxextent >= 100000)
                    dblxextent = (dblxextent - 100000) / 1000;

                Double dblyextent = property.YExtent;
                if (dblyextent >= 100000)
                    dblyextent = (dblyextent - 100000) / 1000;

                //Now get the Frame In time and the Frame Out time


                String sInTimeMsg = "";
                String sOutTimeMsg = "";

                // Holds the frame count of the control timecode start, which is subtracted from
                // every computed frame. It stays 0 unless the CTC setting is on and a start
                // timecode is configured. The conversion uses the player's drop-frame flag and
                // frame rate.
                Int32 iControlTimeCode = 0;

                if (appSettings.subtitle.useCTCtimecode && appSettings.playback.controlTimeCodeStart != null)
                    iControlTimeCode = (Int32)IXVELIO.Util.VideoMaths.ConvertTimeToFrame(appSettings.playback.controlTimeCodeStart.hour, appSettings.playback.controlTimeCodeStart.min, appSettings.playback.controlTimeCodeStart.sec, appSettings.playback.controlTimeCodeStart.frame
                                                                      , axPlayerController.isDropFrame, axPlayerController.FrameRate);

                // Without timecode, start and end come from the paragraph's offset times at
                // millisecond precision. The row shows them as TimeCode strings and stores their
                // seconds rounded to three decimals.
                if (subtitles.UseTimeCode == false)
                {
                    TimeCode timecodeStart = new TimeCode(paragraph.OffsetStartTime.Hours, paragraph.OffsetStartTime.Minutes, paragraph.OffsetStartTime.Seconds, paragraph.OffsetStartTime.Milliseconds);
                    TimeCode timecodeEnd = new TimeCode(paragraph.OffsetEndTime.Hours, paragraph.OffsetEndTime.Minutes, paragraph.OffsetEndTime.Seconds, paragraph.OffsetEndTime.Milliseconds);

                    subTitleRow = new SubtitleRow(iIndex
                                                  , ((Object)timecodeStart).ToString()
                                                  , ((Object)timecodeEnd).ToString()
                                                  , sSubtitleText
                                                  , Math.Round(paragraph.ConvertTimeToSeconds(timecodeStart), 3)
                                                  , Math.Round(paragraph.ConvertTimeToSeconds(timecodeEnd), 3)
                                                  , paragraph.ForcedSubtitle
                                                  , property.DisplayFormat
                                                  , dblx, dbly, dblxextent, dblyextent
                                                  , property.PositioningMeasurementUnit
                                                  , property.Justify
                                                  , property.VerticalAlign
                                                  , property.SubtitleType
                                                  , paragraph.displayTimeTooShort);

                    Double dbStartInS = paragraph.ConvertTimeToSeconds(timecodeStart);
                    Double dbEndInS = paragraph.ConvertTimeToSeconds(timecodeEnd);

                    // Frames use the unrounded seconds multiplied by the frame rate, truncated
                    // toward zero by the cast, minus the control timecode. For example, 12.5 s at
                    // 25 fps with no CTC gives frame 312. iStartFrameOffset is not applied in this
                    // branch.
                    Int32 iFrameIn = (Int32)(dbStartInS * axPlayerController.FrameRate) - iControlTimeCode;
                    Int32 iFrameOut = (Int32)(dbEndInS * axPlayerController.FrameRate) - iControlTimeCode;

                    subTitleRow.iFrameIn = iFrameIn;
                    subTitleRow.iFrameOut = iFrameOut;

                    // In this branch a frame past totalFrames sets the invalid flag and error text
                    // directly on the row.
                    if (iFrameIn > axPlayerController.totalFrames)
                    {
                        subTitleRow.invalidInTime = true;
                        subTitleRow.inTimeErrorMsg = Strings.TCOutOfRange;
                    }
                    if (iFrameOut > axPlayerController.totalFrames)
                    {
                        subTitleRow.invalidOutTime = true;
                        subTitleRow.outTimeErrorMsg = Strings.TCOutOfRange;
                    }
                }
                else
                {
                    // With timecode, the in and out points are the extended timecode strings. If
                    // either fails TCIsNumericOrNull, no row is built and the method returns null.
                    String sInPoint = paragraph.OffsetStartExtendedTC;

                    String sOutPoint = paragraph.OffsetEndExtendedTC;
                    Double? dbInInSeconds = null;
                    Double? dbOutInSeconds = null;
                    if (IXVELIO.Util.VideoMaths.TCIsNumericOrNull(sInPoint) && IXVELIO.Util.VideoMaths.TCIsNumericOrNull(sOutPoint))
                    {
                        bool bInTimeInvalid = false;
                        bool bOutTimeInvalid = false;
                        long? lStartFrame = null;
                        long? lEndFrame = null;
                        // A missing in point shows as Invalid with null seconds and a null frame,
                        // and is not flagged as an invalid time.
                        if (sInPoint == null)
                            sInPoint = m_sInvalid;
                        else
                        {
                            // A leading minus gives negative seconds from the rest of the string,
                            // marks the time out of range and leaves the frame null.
                            if (sInPoint.StartsWith("-"))
                            {
                                bInTimeInvalid = true;
                                dbInInSeconds = -Math.Round(paragraph.ConvertTCToDouble(sInPoint.Substring(1), axPlayerController.FrameRate), 3);
                                sInTimeMsg = Strings.TCOutOfRange;
                            }
                            else
                            {
                                dbInInSeconds = Math.Round(paragraph.ConvertTCToDouble(sInPoint, axPlayerController.FrameRate), 3);
                                // The frame is the timecode's frame count minus the control
                                // timecode. Without CTC, it is also made relative to the start
                                // offset and corrected for midnight. For example, a start offset
                                // of 90000 frames and an in point worth 90100 frames give frame
                                // 100.
                                long lTempFrame = IXVELIO.Util.VideoMaths.ConvertTimeCodeToFrame(sInPoint, axPlayerController.FrameRate) - iControlTimeCode;
                                if (appSettings.subtitle.useCTCtimecode == false)
                                {
                                    lTempFrame -= iStartFrameOffset;
                                    lTempFrame = NormalizeFrameForMidnightRollover(lTempFrame, iStartFrameOffset);
                                }
                                lStartFrame = lTempFrame;

                                // The valid range is 0 to totalFrames inclusive. The frame is kept
                                // on the row even when it falls outside that range.
                                if (lTempFrame > axPlayerController.totalFrames || lTempFrame < 0)
                                {
                                    sInTimeMsg = Strings.TCOutOfRange;
                                    bInTimeInvalid = true;
                                }
                            }
                        }

                        if (sOutPoint == null)
                            sOutPoint = m_sInvalid;
                        else
                        {
                            // The out point follows the same rules as the in point, including the
                            // Invalid text, the leading minus handling and the range check.
                            if (sOutPoint.StartsWith("-"))
                            {
                                bOutTimeInvalid = true;
                                dbOutInSeconds = -Math.Round(paragraph.ConvertTCToDouble(sOutPoint.Substring(1), axPlayerController.FrameRate), 3);
                                sOutTimeMsg = Strings.TCOutOfRange;
                            }
                            else
                            {
                                dbOutInSeconds = Math.Round(paragraph.ConvertTCToDouble(sOutPoint, axPlayerController.FrameRate), 3);
                                long lTempFrame = IXVELIO.Util.VideoMaths.ConvertTimeCodeToFrame(sOutPoint, axPlayerController.FrameRate) - iControlTimeCode;
                                if (appSettings.subtitle.useCTCtimecode == false)
                                {                                    
                                    lTempFrame -= iStartFrameOffset;
                                    lTempFrame = NormalizeFrameForMidnightRollover(lTempFrame, iStartFrameOffset);
                                }
                                lEndFrame = lTempFrame;

                                if (lTempFrame > axPlayerController.totalFrames || lTempFrame < 0)
                                {
                                    sOutTimeMsg = Strings.TCOutOfRange;
                                    bOutTimeInvalid = true;
                                }
                            }
                        }
                        // Seconds and frames are nullable here. The error flags and messages are
                        // applied after construction, and only for the points that failed.
                        subTitleRow = new SubtitleRow(iIndex, sInPoint, sOutPoint, sSubtitleText, dbInInSeconds, dbOutInSeconds, paragraph.ForcedSubtitle, property.DisplayFormat
                                         , dblx, dbly, dblxextent, dblyextent
                                        , property.PositioningMeasurementUnit
                                        , property.Justify
                                        , property.VerticalAlign
                                        , property.SubtitleType
                                        , paragraph.displayTimeTooShort);
                        subTitleRow.iFrameIn = lStartFrame;
                        subTitleRow.iFrameOut = lEndFrame;

                        if (bInTimeInvalid)
                        {
                            subTitleRow.inTimeErrorMsg = sInTimeMsg;
                            subTitleRow.invalidInTime = true;
                        }
                        if (bOutTimeInvalid)
                        {
                            subTitleRow.outTimeErrorMsg = sOutTimeMsg;
                            subTitleRow.invalidOutTime = true;
                        }
                    }
                }
            }
            return subTitleRow;
        }

        /// <summary>
        /// deep scanned subtitles may have an in point less than zero
        /// which means it started on the previous day. 
        /// </summary>
        private long NormalizeFrameForMidnightRollover(long lFrames, long iStartFrameOffset)
        {
            // Adds one day of frames only when the frame is negative and the start offset is
            // positive. For instance, if 24 hours at 25 fps converts to 2,160,000 frames, a start
            // offset of 2,159,000 and an in point of 250 give -2,158,750, which becomes 1,250. A
            // frame more than one day before the offset stays negative, and the caller then flags
            // it out of range.
            if (lFrames < 0L && iStartFrameOffset > 0L)
            {
                //one 24 hour day
                long dayframes = IXVELIO.Util.VideoMaths.ConvertTimeToFrame(24, 0, 0, 0, this.axPlayerController.isDropFrame, this.axPlayerController.FrameRate);
                // If the day length converts to zero or less, the frame is returned unchanged.
                if (dayframes > 0)
                {
                    //add one day of frames
                    lFrames += dayframes;   // lFrames will be a negative number
                }
            }
            return lFrames;
        }
    }
}
