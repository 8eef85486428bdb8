using System;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows;
using System.ComponentModel;
using System.Collections.Generic;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Data;
using SubtitleConverter;
using CommonControls.Code.MainPlayer;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.DataTypeHandle;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Threading;
using CommonControls.Code.MainPlayer.Data;
using System.IO;
using System.Linq;
using Dorvorio.SubtitleEdit.Logic;

namespace CommonControls.Controls.MainPlayer.Dialog.Subtitles
{
    using ApplicationSettings = CommonControls.Code.MainPlayer.ApplicationSettings;

    public partial class SubtitlesViewer : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Text shown in a timecode cell that holds no usable time; double-click seeking ignores
        /// such cells, and the edit paths turn it into null so ChangeSubtitles neither validates
        /// nor writes that side of the row.
        /// </summary>
        private const string INVALID = "Invalid";
        /// <summary>
        /// Matched against the trimmed FriendlyName2 of the loaded subtitles by IsEBUSTL, which
        /// gates the STL editing menus and commands.
        /// </summary>
        private const string EBUSTL_IDENTIFIER = "EBU STL";

        // Time codes
        private const int TimeInIndex = 1;
        /// <summary>
        /// Column DisplayIndex values: TimeInIndex (1) and TimeOutIndex (2) bound the timecode
        /// columns, which key handling, double-click seeking and the right-click menu test as an
        /// inclusive range; the text column is matched in CellEditEnding as the literal 4.
        /// </summary>
        private const int TimeOutIndex = 2;
        private const int TextIndex = 4;
        /// <summary>
        /// Positions in the context menu's top-level Items: the font-size submenu, whose first
        /// three children are small, medium and large, and the item whose check mark shows the
        /// active window.
        /// </summary>
        private const int iIndexFontSize = 1;
        private const int iIndexSetActive = 2;

        /// <summary>
        /// Persisted viewer state; only the font size code is read and written here.
        /// </summary>
        private StateSettings settingsData;

        /// <summary>
        /// When true, the next auto-scroll check or uncheck does not raise AutoScrollEvent; either
        /// handler clears the flag again afterwards.
        /// </summary>
        private bool m_ManualSetAutoScroll;
        /// <summary>
        /// Cell last right-clicked or located by GetCell; the context-menu commands act on its row
        /// and column.
        /// </summary>
        private DataGridCell m_selectedCell;
        private int? m_iCurrentRow;
        /// <summary>
        /// Grid index of the row marked highlightEdit, null until a row is chosen; SetSubtitles
        /// recovers it after a rebuild from m_iEditedOriginalIndex.
        /// </summary>
        private int? m_iCurrentEditRow;
        private AXPlayerController axPlayerController;
        /// <summary>
        /// Search state: total number of matches over all rows, and the 1-based number of the match
        /// the next and previous buttons currently point at.
        /// </summary>
        private long m_lTotalSearchMatches;
        private long m_lCurrentMatchNumber;
        /// <summary>
        /// Autoscroll value saved when a search starts or steps, so clearing the search text can
        /// restore it; null until a search has saved one.
        /// </summary>
        private bool? m_bPrevAutoScroll;
        /// <summary>
        /// Inclusive range of grid rows currently marked highlight for the play position; -1 when
        /// no row is marked.
        /// </summary>
        private int m_iStartHighlightIndex = -1;
        private int m_iEndHighlightIndex = -1;
        /// <summary>
        /// Grid row currently marked highlightUpcoming, -1 when none.
        /// </summary>
        private int m_iUpComingRowIndex = -1;
        /// <summary>
        /// Grid row holding the current search match, -1 while there is no active match.
        /// </summary>
        private int m_iCurrentMatchRow = -1;

        /// <summary>
        /// Chooses which wait message is shown while DisplayWaitMessage is true; it is set just
        /// before the message is switched on.
        /// </summary>
        public enum WaitMessageType
        {
            APPLY_CHANGES,
            SAVE_CHANGES,
            BLANK
        }


        #region ViewerClasses
        /// <summary>
        /// Bindable view of one grid row: timecode strings as displayed, numeric times for
        /// play-position matching, frame numbers for overlap checks, validation flags and messages,
        /// highlight flags and search numbering. Every property raises PropertyChanged only when
        /// its value actually changes, so the grid restyles just the affected cells.
        /// </summary>
        public class SubtitleRow : INotifyPropertyChanged
        {
            // Positioning values
            private const int PERCENTAGE = 0;
            /// <summary>
            /// Codes for the positioning measurement unit (0 percent, 1 pixels, 2 points) and,
            /// separately, for horizontal and vertical alignment; the alignment codes reuse 0 and
            /// 1, so each set only has meaning inside its own switch below.
            /// </summary>
            private const int PIXELS = 1;
            private const int POINTS = 2;
            private const int CENTRE = 0;
            private const int LEFT = 1;
            private const int RIGHT = 2;
            private const int TOP = 1;
            private const int BOTTOM = 2;
            /// <summary>
            /// Sentinel for an absent coordinate or extent; PERCENT100 marks an extent of 100 on an
            /// axis.
            /// </summary>
            private const double INVALID_POS = -1;
            private const double PERCENT100 = 100;

            #region Constructors
            /// <summary>
            /// Converts raw paragraph data into display strings. iIndex is kept as iOriginalIndex
            /// so the row can still be matched to its source paragraph after SetSubtitles sorts the
            /// list.
            /// </summary>
            public SubtitleRow(int iIndex,
                               string sTimeIn,
                               string sTimeOut,
                               string sSubtitleText,
                               double? dblInTime,
                               double? dblOutTime,
                               bool bForcedSubtitles,
                               string sDisplayFormat,
                               double dblX,
                               double dblY,
                               double dblXExtent,
                               double dblYExtent,
                               int iPositioningMeasurementUnit,
                               int? iHPositioning,
                               int? iVPositioning,
                               int iSubtitleType,
                               bool bDisplayTimeTooShort)
            {
                DisplayIndex = iIndex + 1; // Index supplied starts at zero so bump it up
                iOriginalIndex = iIndex;
                TimeIn = sTimeIn;
                TimeOut = sTimeOut;
                SubtitleText = sSubtitleText;
                highlight = false;
                highlightUpcoming = false;
                highlightEdit = false;
                InTime = dblInTime;
                OutTime = dblOutTime;
                ForcedSubtitle = bForcedSubtitles;

                DisplayFormat = sDisplayFormat;
                ImageFile = null;
                image = null;

                SubtitleType = iSubtitleType;
                displayTimeTooShort = bDisplayTimeTooShort;
                // Any unit code other than 0, 1 or 2 leaves the suffix empty, so coordinates are
                // then shown as bare numbers.
                string sMeasurementUnit = "";
                switch (iPositioningMeasurementUnit)
                {
                    case PIXELS:
                        sMeasurementUnit = "px";
                        break;
                    case POINTS:
                        sMeasurementUnit = "pt";
                        break;
                    case PERCENTAGE:
                        sMeasurementUnit = "%";
                        break;
                }
                // A null code, or a value outside the three known codes, leaves the text as None.
                HPositioning = "None";
                if (iHPositioning.HasValue)
                {
                    switch (iHPositioning.Value)
                    {
                        case CENTRE:
                            HPositioning = "center";
                            break;
                        case LEFT:
                            HPositioning = "left";
                            break;
                        case RIGHT:
                            HPositioning = "right";
                            break;
                    }
                }
                VPositioning = "None";
                if (iVPositioning.HasValue)
                {
                    switch (iVPositioning.Value)
                    {
                        case CENTRE:
                            VPositioning = "center";
                            break;
                        case TOP:
                            VPositioning = "top";
                            break;
                        case BOTTOM:
                            VPositioning = "bottom";
                            break;
                    }
                }

                // Origin is None only when both coordinates are absent; a single missing one shows
                // as NA, e.g. x 10 and y -1 in pixels give 10.00px, NA. ToString("0.00") follows
                // the current culture, so the decimal separator can differ between machines.
                if (dblX == INVALID_POS && dblY == INVALID_POS)
                {
                    Origin = "None";
                }
                else
                {
                    string sXPos = (dblX == INVALID_POS) ?  "NA" : dblX.ToString("0.00") + sMeasurementUnit;
                    string sYPos = (dblY == INVALID_POS) ? "NA" : dblY.ToString("0.00") + sMeasurementUnit;
                    Origin = sXPos + ", " + sYPos;
                }
                // An extent of exactly 100 on both axes, in whatever unit, also shows as None;
                // otherwise each axis is formatted like the origin, e.g. 80 and 20 in percent give
                // 80.00%, 20.00%.
                if ((dblXExtent == INVALID_POS && dblYExtent == INVALID_POS) ||
                    (dblXExtent == PERCENT100 && dblYExtent == PERCENT100))
                {
                    Extent = "None";
                }
                else
                {
                    string sXPos = (dblXExtent == INVALID_POS) ? "NA" : dblXExtent.ToString("0.00") + sMeasurementUnit;
                    string sYPos = (dblYExtent == INVALID_POS) ? "NA" : dblYExtent.ToString("0.00") + sMeasurementUnit;
                    Extent = sXPos + ", " + sYPos;
                }
            }
            #endregion

            bool _displayTimeTooShort;
            /// <summary>
            /// Flag handed in by the row builder; this file only stores it and exposes it to the
            /// grid.
            /// </summary>
            public bool displayTimeTooShort
            {
                get { return _displayTimeTooShort; }
                set
                {
                    if (_displayTimeTooShort == value) return;
                    _displayTimeTooShort = value;
                    OnPropertyChanged("displayTimeTooShort");
                }
            }

            int _DisplayIndex;
            /// <summary>
            /// 1-based row number shown in the grid, fixed at construction from the builder's index
            /// and not renumbered when the rows are sorted.
            /// </summary>
            public int DisplayIndex
            {
                get { return _DisplayIndex; }
                set
                {
                    if (_DisplayIndex == value) return;
                    _DisplayIndex = value;
                    OnPropertyChanged("DisplayIndex");
                }
            }

            int _iOriginalIndex;
            /// <summary>
            /// 0-based position assigned when the row was built; UpdateSubtitle indexes the
            /// subtitle paragraphs with it, and edit and selection tracking use it to find the same
            /// row again after a rebuild re-sorts the list.
            /// </summary>
            public int iOriginalIndex
            {
                get { return _iOriginalIndex; }
                set
                {
                    if (_iOriginalIndex == value) return;
                    _iOriginalIndex = value;
                    OnPropertyChanged("iOriginalIndex");
                }
            }

            Nullable<double> _InTime;
            /// <summary>
            /// Start time compared with the play position in seconds by HighlightSubtitle; a null
            /// value drops out of every comparison there and sorts to the end in SetSubtitles.
            /// </summary>
            public Nullable<double> InTime
            {
                get { return _InTime; }
                set
                {
                    if (Nullable.Equals(_InTime, value)) return;
                    _InTime = value;
                    OnPropertyChanged("InTime");
                }
            }

            Nullable<double> _OutTime;
            /// <summary>
            /// End time paired with InTime: a row counts as current while the play position lies
            /// within InTime..OutTime, both ends included.
            /// </summary>
            public Nullable<double> OutTime
            {
                get { return _OutTime; }
                set
                {
                    if (Nullable.Equals(_OutTime, value)) return;
                    _OutTime = value;
                    OnPropertyChanged("OutTime");
                }
            }

            string _inTimeErrorMsg;
            /// <summary>
            /// Messages explaining why the in time, or below the out time, is invalid; set by
            /// CheckSubtitleRowsForInvalidTimes and cleared to null by the total-frames handler.
            /// </summary>
            public string inTimeErrorMsg
            {
                get { return _inTimeErrorMsg; }
                set
                {
                    if (String.Equals(_inTimeErrorMsg, value, StringComparison.Ordinal)) return;
                    _inTimeErrorMsg = value;
                    OnPropertyChanged("inTimeErrorMsg");
                }
            }

            string _outTimeErrorMsg;
            public string outTimeErrorMsg
            {
                get { return _outTimeErrorMsg; }
                set
                {
                    if (String.Equals(_outTimeErrorMsg, value, StringComparison.Ordinal)) return;
                    _outTimeErrorMsg = value;
                    OnPropertyChanged("outTimeErrorMsg");
                }
            }

            string _sOutTimeError;
            public string sOutTimeError
            {
                get { return _sOutTimeError; }
                set
                {
                    if (String.Equals(_sOutTimeError, value, StringComparison.Ordinal)) return;
                    _sOutTimeError = value;
                    OnPropertyChanged("sOutTimeError");
                }
            }

            bool _invalidInTime;
            /// <summary>
            /// Set by CheckSubtitleRowsForInvalidTimes, which never clears it; only the
            /// total-frames handler resets it, once iFrameIn is known and within the player's total
            /// frame count. invalidOutTime follows the same rule with iFrameOut.
            /// </summary>
            public bool invalidInTime
            {
                get { return _invalidInTime; }
                set
                {
                    if (_invalidInTime == value) return;
                    _invalidInTime = value;
                    OnPropertyChanged("invalidInTime");
                }
            }

            bool _invalidOutTime;
            public bool invalidOutTime
            {
                get { return _invalidOutTime; }
                set
                {
                    if (_invalidOutTime == value) return;
                    _invalidOutTime = value;
                    OnPropertyChanged("invalidOutTime");
                }
            }

            Nullable<long> _iFrameIn;
            /// <summary>
            /// Frame numbers of the in and out points; when both sides of a comparison have them,
            /// the overlap checks use these instead of comparing timecode strings.
            /// </summary>
            public Nullable<long> iFrameIn
            {
                get { return _iFrameIn; }
                set
                {
                    if (Nullable.Equals(_iFrameIn, value)) return;
                    _iFrameIn = value;
                    OnPropertyChanged("iFrameIn");
                }
            }

            Nullable<long> _iFrameOut;
            public Nullable<long> iFrameOut
            {
                get { return _iFrameOut; }
                set
                {
                    if (Nullable.Equals(_iFrameOut, value)) return;
                    _iFrameOut = value;
                    OnPropertyChanged("iFrameOut");
                }
            }

            string _TimeIn;
            /// <summary>
            /// Timecode text shown and edited in the grid; UpdateSubtitle writes back the value the
            /// user entered, not the value with the start offset removed.
            /// </summary>
            public string TimeIn
            {
                get { return _TimeIn; }
                set
                {
                    if (string.Equals(_TimeIn, value, StringComparison.Ordinal)) return;
                    _TimeIn = value;
                    OnPropertyChanged("TimeIn");
                }
            }

            string _TimeOut;
            public string TimeOut
            {
                get { return _TimeOut; }
                set
                {
                    if (string.Equals(_TimeOut, value, StringComparison.Ordinal)) return;
                    _TimeOut = value;
                    OnPropertyChanged("TimeOut");
                }
            }

            string _SubtitleText;
            public string SubtitleText
            {
                get { return _SubtitleText; }
                set
                {
                    if (string.Equals(_SubtitleText, value, StringComparison.Ordinal)) return;
                    _SubtitleText = value;
                    OnPropertyChanged("SubtitleText");
                }
            }

            bool _highlight;
            /// <summary>
            /// Marks a row covered by the current play position; HighlightRow sets and clears it
            /// over a range.
            /// </summary>
            public bool highlight
            {
                get { return _highlight; }
                set
                {
                    if (_highlight == value) return;
                    _highlight = value;
                    OnPropertyChanged("highlight");
                }
            }

            bool _highlightUpcoming;
            /// <summary>
            /// Marks the next row to start after the play position.
            /// </summary>
            public bool highlightUpcoming
            {
                get { return _highlightUpcoming; }
                set
                {
                    if (_highlightUpcoming == value) return;
                    _highlightUpcoming = value;
                    OnPropertyChanged("highlightUpcoming");
                }
            }

            bool _highlightEdit;
            /// <summary>
            /// Marks the row chosen for editing; SetNewEditRowNumber clears the previous row before
            /// marking a new one.
            /// </summary>
            public bool highlightEdit
            {
                get { return _highlightEdit; }
                set
                {
                    if (_highlightEdit == value) return;
                    _highlightEdit = value;
                    OnPropertyChanged("highlightEdit");
                }
            }
            
            string _searchText;
            /// <summary>
            /// Set to the search text on matching rows and to null on the others by SearchValue.
            /// </summary>
            public string searchText
            {
                get { return _searchText; }
                set
                {
                    if (string.Equals(_searchText, value, StringComparison.Ordinal)) return;
                    _searchText = value;
                    OnPropertyChanged("searchText");
                }
            }

            long _lastMatchNumber;
            /// <summary>
            /// Running 1-based numbers of this row's first and last match across the whole grid, 0
            /// when the row has no match; e.g. a row with two matches after one earlier match holds
            /// 2 and 3.
            /// </summary>
            public long lastMatchNumber
            {
                get { return _lastMatchNumber; }
                set
                {
                    if (_lastMatchNumber == value) return;
                    _lastMatchNumber = value;
                    OnPropertyChanged("lastMatchNumber");
                }
            }

            long _firstMatchNumber;
            public long firstMatchNumber
            {
                get { return _firstMatchNumber; }
                set
                {
                    if (_firstMatchNumber == value) return;
                    _firstMatchNumber = value;
                    OnPropertyChanged("firstMatchNumber");
                }
            }

            int _matchNumber;
            /// <summary>
            /// Which of this row's matches is current, counted from 1; 0 while the current match is
            /// in another row.
            /// </summary>
            public int matchNumber
            {
                get { return _matchNumber; }
                set
                {
                    if (_matchNumber == value) return;
                    _matchNumber = value;
                    OnPropertyChanged("matchNumber");
                }
            }

            bool _ForcedSubtitle;
            public bool ForcedSubtitle
            {
                get { return _ForcedSubtitle; }
                set
                {
                    if (_ForcedSubtitle == value) return;
                    _ForcedSubtitle = value;
                    OnPropertyChanged("ForcedSubtitle");
                }
            }

            string _DisplayFormat;
            public string DisplayFormat
            {
                get { return _DisplayFormat; }
                set
                {
                    if (string.Equals(_DisplayFormat, value, StringComparison.Ordinal)) return;
                    _DisplayFormat = value;
                    OnPropertyChanged("DisplayFormat");
                }
            }

            string _Origin;
            public string Origin
            {
                get { return _Origin; }
                set
                {
                    if (string.Equals(_Origin, value, StringComparison.Ordinal)) return;
                    _Origin = value;
                    OnPropertyChanged("Origin");
                }
            }


            string _Extent;
            public string Extent
            {
                get { return _Extent; }
                set
                {
                    if (string.Equals(_Extent, value, StringComparison.Ordinal)) return;
                    _Extent = value;
                    OnPropertyChanged("Extent");
                }
            }

            string _HPositioning;
            public string HPositioning
            {
                get { return _HPositioning; }
                set
                {
                    if (string.Equals(_HPositioning, value, StringComparison.Ordinal)) return;
                    _HPositioning = value;
                    OnPropertyChanged("HPositioning");
                }
            }

            string _VPositioning;
            public string VPositioning
            {
                get { return _VPositioning; }
                set
                {
                    if (string.Equals(_VPositioning, value, StringComparison.Ordinal)) return;
                    _VPositioning = value;
                    OnPropertyChanged("VPositioning");
                }
            }

            string _ImageFile;
            public string ImageFile
            {
                get { return _ImageFile; }
                set
                {
                    if (string.Equals(_ImageFile, value, StringComparison.Ordinal)) return;
                    _ImageFile = value;
                    OnPropertyChanged("ImageFile");
                }
            }

            BitmapImage _image;
            public BitmapImage image
            {
                get { return _image; }
                set
                {
                    if (Object.Equals(_image, value)) return;
                    _image = value;
                    OnPropertyChanged("image");
                }
            }

            double _imageDisplayHeight;
            public double imageDisplayHeight
            {
                get { return _imageDisplayHeight; }
                set
                {
                    if (_imageDisplayHeight == value) return;
                    _imageDisplayHeight = value;
                    OnPropertyChanged("imageDisplayHeight");
                }
            }

            int _iSubtitleType;
            public int SubtitleType
            {
                get { return _iSubtitleType; }
                set
                {
                    if (_iSubtitleType == value) return;
                    _iSubtitleType = value;
                    OnPropertyChanged("SubtitleType");
                }
            }
            #region NotifyPropertyChanged
            /// <summary>
            /// Keeps subscribers out of any serialization of the row.
            /// </summary>
            [field: NonSerialized]
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Copies the delegate to a local first, so an unsubscribe between the null test and
            /// the call cannot leave a null to invoke.
            /// </summary>
            public virtual void OnPropertyChanged(String propertyName)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (null != handler)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion
        };
        #endregion

        #region SetActive
        /// <summary>
        /// Carries the number of the window being made active to SetActiveEvent handlers.
        /// </summary>
        public class SetActiveArgs : EventArgs
        {
            public int iActiveWindow;
        };

        /// <summary>
        /// Raised by SetActive through the application dispatcher.
        /// </summary>
        public event EventHandler<SetActiveArgs> SetActiveEvent;
        protected void OnSetActive(SetActiveArgs args)
        {
            if (SetActiveEvent != null)
            {
                SetActiveEvent(this, args);
            }
        }

        int m_iWindowNumber = -1;
        /// <summary>
        /// Number of this viewer window, -1 until assigned; SetActive reports it and MenuItem_Click
        /// stores it as the controller's subtitle number.
        /// </summary>
        public int windowNumber
        {
            get
            {
                return m_iWindowNumber;
            }
            set
            {
                if (m_iWindowNumber == value) return;
                m_iWindowNumber = value;
                OnPropertyChanged("windowNumber");
            }
        }
        #endregion

        #region OffSetDialog
        bool m_bEdit;
        /// <summary>
        /// True while a cell edit opened by EditCell is in progress; CellEditEnding only processes
        /// edits while it is set.
        /// </summary>
        public Boolean Edit
        {
            get
            {
                return m_bEdit;
            }
            set
            {
                if (m_bEdit == value) return;
                m_bEdit = value;
                OnPropertyChanged("Edit");
            }
        }
        double m_dblTotalOffset;
        /// <summary>
        /// Sum of the previous and new offsets computed by ApplyButton_Click and handed to the
        /// controller.
        /// </summary>
        public double totalOffset
        {
            get
            {
                return m_dblTotalOffset;
            }
            set
            {
                if (m_dblTotalOffset == value) return;
                m_dblTotalOffset = value;
                OnPropertyChanged("totalOffset");
            }
        }
        #endregion

        #region s
        /// <summary>
        /// Offset editor state: copied from the subtitle's offsetSettings in SetSubtitles, reset by
        /// ResetOffsets and written back by SetSubtitleOffset when Apply is pressed.
        /// </summary>
        Dorvorio.SubtitleEdit.Logic.Subtitle.OffsetSettings.StartOffsetType m_startOffsetType;
        public Dorvorio.SubtitleEdit.Logic.Subtitle.OffsetSettings.StartOffsetType startOffsetType
        {
            get {
                return m_startOffsetType;
            }
            set
            {
                if (m_startOffsetType == value)
                {
                    return;
                }
                m_startOffsetType = value;
                OnPropertyChanged("startOffsetType");
            }
        }
        long m_lStartOffset;
        public long startOffset
        {
            get
            {
                return m_lStartOffset;
            }
            set
            {
                if (m_lStartOffset == value)
                {
                    return;
                }
                m_lStartOffset = value; 
                OnPropertyChanged("startOffset");
            }
        }
        bool m_bNegativeOffset;
        /// <summary>
        /// Sign for a timecode-type offset; SetSubtitleOffset stores it as isNegative of the new
        /// start timecode.
        /// </summary>
        public bool negativeOffset
        {
            get
            {
                return m_bNegativeOffset;
            }
            set
            {
                if (m_bNegativeOffset == value)
                {
                    return;
                }
                m_bNegativeOffset = value;
                OnPropertyChanged("negativeOffset");
            }
        }
        Dorvorio.SubtitleEdit.Logic.Subtitle.OffsetSettings.StartOffsetTimeCode m_startOffsetTimecode;
        public Dorvorio.SubtitleEdit.Logic.Subtitle.OffsetSettings.StartOffsetTimeCode startOffsetTimecode
        {
            get
            {
                return m_startOffsetTimecode;
            }
            set
            {
                if (Object.Equals(m_startOffsetTimecode, value))
                {
                    return;
                }
                m_startOffsetTimecode = value;
                OnPropertyChanged("startOffsetTimecode");
            }
        }
        #endregion
        private WaitMessageType m_waitMsgType;
        public WaitMessageType waitMsgType
        {
            get
            {
                return m_waitMsgType;
            }
            set
            {
                if (m_waitMsgType == value) return;
                m_waitMsgType = value;
                OnPropertyChanged("waitMsgType");
            }
        }

        #region properties
        /// <summary>
        /// Number of rows flagged with an invalid in or out time by the last SetSubtitles; lets the
        /// total-frames handler return at once when nothing is flagged, and shrinks as rows are
        /// cleared.
        /// </summary>
        private int m_iInvalidRowCount = 0;

        private bool m_bRequireSaveAs = false;
        /// <summary>
        /// True only while an EBU STL set is loaded, as decided in SetSubtitles.
        /// </summary>
        public bool RequireSaveAs
        {
            get
            {
                return m_bRequireSaveAs;
            }
            set
            {
                if (m_bRequireSaveAs == value) return;
                m_bRequireSaveAs = value;
                OnPropertyChanged("RequireSaveAs");
            }
        }

        bool m_bDisplayWaitMessage = false;
        /// <summary>
        /// Shows the wait message chosen by waitMsgType while files are saved or the player track
        /// is reloaded.
        /// </summary>
        public bool DisplayWaitMessage
        {
            get
            {
                return m_bDisplayWaitMessage;
            }
            set
            {
                if (m_bDisplayWaitMessage == value) return;
                m_bDisplayWaitMessage = value;
                OnPropertyChanged("DisplayWaitMessage");
            }
        }

        private bool m_bRequireSave = false;
        /// <summary>
        /// Set by UpdateSubtitle and by confirmed offset edits; cleared after a successful file
        /// save or when the user declines to save.
        /// </summary>
        public bool RequireSave
        {
            get
            {
                return m_bRequireSave;
            }
            set
            {
                if (m_bRequireSave == value) return;
                m_bRequireSave = value;
                OnPropertyChanged("RequireSave");
            }
        }

        private bool m_bRequireApplyChanges = false;
        /// <summary>
        /// Set by UpdateSubtitle; cleared once ApplySubtitleChanges has reloaded the player track,
        /// when ChangesApplied reports success, or when the user declines to save.
        /// </summary>
        public bool RequireApplyChanges
        {
            get
            {
                return m_bRequireApplyChanges;
            }
            set
            {
                if (m_bRequireApplyChanges == value) return;
                m_bRequireApplyChanges = value;
                OnPropertyChanged("RequireApplyChanges");
            }
        }

        private Boolean b_AutoScroll;
        /// <summary>
        /// When true, highlight changes scroll the affected row into view; search navigation turns
        /// it off and clearing the search text restores the saved value.
        /// </summary>
        public Boolean Autoscroll
        {
            get
            {
                return b_AutoScroll;
            }
            set
            {
                if (b_AutoScroll == value) return;
                b_AutoScroll = value;
                OnPropertyChanged("Autoscroll");
            }
        }

        private List<SubtitleRow> m_lstSubtitleRows;
        /// <summary>
        /// Rows bound to the grid, in grid order once SetSubtitles has sorted them; grid indexes
        /// from the DataGrid are used directly as indexes into this list. The setter compares list
        /// identity, so a change is raised only when a different list is assigned.
        /// </summary>
        public List<SubtitleRow> m_subtitleRows
        {
            get
            {
                return m_lstSubtitleRows;
            }
            set
            {
                if (Object.Equals(m_lstSubtitleRows, value)) return;
                m_lstSubtitleRows = value;
                OnPropertyChanged("m_subtitleRows");
            }
        }

        /// <summary>
        /// EBU STL is recognised by the trimmed FriendlyName2 of the loaded set; false when no set
        /// or no name is present. The sort in SetSubtitles reads the set's isEBUSTL property
        /// instead of this test.
        /// </summary>
        private bool IsEBUSTL()
        {
            return (m_subtitles != null &&
                    m_subtitles.FriendlyName2 != null &&
                    m_subtitles.FriendlyName2.Trim() == EBUSTL_IDENTIFIER);
        }
        #endregion

        #region ReloadSubtitles
        /// <summary>
        /// Like the events that follow, raised through its On method only when at least one handler
        /// is attached.
        /// </summary>
        public event EventHandler<EventArgs> ReloadSubtitlesEvent;
        protected void OnReloadSubtitles(EventArgs args)
        {
            if (ReloadSubtitlesEvent != null)
            {
                ReloadSubtitlesEvent(this, args);
            }
        }
        #endregion

        #region AlwaysOnTop
        public event EventHandler<EventArgs> AlwaysOnTopEvent;
        protected void OnAlwaysOnTop(EventArgs args)
        {
            if (AlwaysOnTopEvent != null)
            {
                AlwaysOnTopEvent(this, args);
            }
        }
        #endregion

        #region AutoScroll
        /// <summary>
        /// Raised by the auto-scroll menu handlers unless m_ManualSetAutoScroll suppresses it; the
        /// Autoscroll property itself is not changed by those handlers.
        /// </summary>
        public event EventHandler<EventArgs> AutoScrollEvent;
        protected void OnAutoScroll(EventArgs args)
        {
            if (AutoScrollEvent != null)
            {
                AutoScrollEvent(this, args);
            }
        }
        #endregion

        #region SmallFont
        public event EventHandler<EventArgs> SmallFontEvent;
        protected void OnSmallFont(EventArgs args)
        {
            if (SmallFontEvent != null)
            {
                SmallFontEvent(this, args);
            }
        }
        #endregion

        #region MediumFont
        public event EventHandler<EventArgs> MediumFontEvent;
        protected void OnMediumFont(EventArgs args)
        {
            if (MediumFontEvent != null)
            {
                MediumFontEvent(this, args);
            }
        }
        #endregion

        #region LargeFont
        public event EventHandler<EventArgs> LargeFontEvent;
        protected void OnLargeFont(EventArgs args)
        {
            if (LargeFontEvent != null)
            {
                LargeFontEvent(this, args);
            }
        }
        #endregion


        #region SubtitlePosition
        public class SubtitlePositionArgs : EventArgs
        {
            public string sPosition;
            public bool bSubStartTime;
        };

        public event EventHandler<SubtitlePositionArgs> SubtitlePositionEvent;
        protected void OnSubtitlePosition(SubtitlePositionArgs args)
        {
            if (SubtitlePositionEvent != null)
            {
                SubtitlePositionEvent(this, args);
            }
        }
        #endregion

        #region SubtitleTC
        public class SubtitleTCArgs : EventArgs
        {
            public string sPosition;
        };

        public event EventHandler<SubtitleTCArgs> SubtitleTimecodeEvent;
        protected void OnSubtitleTimecode(SubtitleTCArgs args)
        {
            if (SubtitleTimecodeEvent != null)
            {
                SubtitleTimecodeEvent(this, args);
            }
        }
        #endregion

        /// <summary>
        /// Original index of the row last edited; SetSubtitles uses it to find that row again after
        /// the list is rebuilt and re-sorted, -1 when no edit is pending. Selection changes reset
        /// it.
        /// </summary>
        private int m_iEditedOriginalIndex = -1;
        /// <summary>
        /// Original index, not grid index, of the last selected row, used to move focus back when
        /// the grid reports no selection.
        /// </summary>
        private int m_iSelectedIndex = -1;

        #region Subtitles
        /// <summary>
        /// Registered with a double default of 0 and bound in the constructor to the controller's
        /// play time in seconds, so every position change runs OnCurrentPlayTimeChange.
        /// </summary>
        public static readonly DependencyProperty currentPlayTimeProperty =
             DependencyProperty.Register("currentPlayTime", typeof(double), typeof(SubtitlesViewer), new
                 PropertyMetadata((double)0, new PropertyChangedCallback(OnCurrentPlayTimeChange)));

        [Bindable(true)]
        public Dorvorio.SubtitleEdit.Logic.Subtitle currentPlayTime
        {
            get
            {
                return (Dorvorio.SubtitleEdit.Logic.Subtitle)GetValue(currentPlayTimeProperty);
            }
            set
            {
                if (Object.Equals(currentPlayTime, value))
                    return;
                SetValue(currentPlayTimeProperty, value);
                OnPropertyChanged("currentPlayTime");
            }
        }

        private Dorvorio.SubtitleEdit.Logic.Subtitle m_subtitlesData;
        /// <summary>
        /// The subtitle set behind the rows; GridSubtitles.Tag refers to the same object after
        /// SetSubtitles.
        /// </summary>
        public Dorvorio.SubtitleEdit.Logic.Subtitle m_subtitles
        {
            get
            {
                return m_subtitlesData;
            }
            set
            {
                if (Object.Equals(m_subtitlesData, value))
                {
                    return;
                }
                m_subtitlesData = value;
                OnPropertyChanged("m_subtitles");
            }
        }

        public Dorvorio.SubtitleEdit.Logic.Subtitle GetSubtitles()
        {
            return this.m_subtitles;
        }

        /// <summary>
        /// Offset handed to SetSubtitles by OnSubtitleChange; defaults to 0.
        /// </summary>
        public static readonly DependencyProperty offsetProperty =
            DependencyProperty.Register("offset", typeof(long), typeof(SubtitlesViewer), new
                PropertyMetadata((long)0));

        [Bindable(true)]
        public long offset
        {
            get
            {
                return (long)GetValue(offsetProperty);
            }
            set
            {
                if (offset == value)
                    return;
                SetValue(offsetProperty, value);
                OnPropertyChanged("offset");
            }
        }

        /// <summary>
        /// Property-change callback: clears the offset editor state, then rebuilds the rows from
        /// the new set with the current offset.
        /// </summary>
        protected static void OnSubtitleChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SubtitlesViewer subView = (SubtitlesViewer)d;
            Dorvorio.SubtitleEdit.Logic.Subtitle subs = (Dorvorio.SubtitleEdit.Logic.Subtitle)e.NewValue;

            subView.ResetOffsets();
            subView.SetSubtitles(subs, subView.offset);
        }

        /// <summary>
        /// Does nothing until a subtitle set is loaded. The time is rounded to milliseconds, e.g.
        /// 12.34567 becomes 12.346, and paired with the control timecode when the media has no
        /// timecode track or useCTCtimecode is on, otherwise with the track timecode.
        /// </summary>
        protected static void OnCurrentPlayTimeChange(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            SubtitlesViewer subView = (SubtitlesViewer)d;

            if (subView.m_subtitles != null)
            {
                double dblCurrentPlayTime = Math.Round((double)e.NewValue, 3);

                ApplicationSettings.AppSettings appSetting = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                if ((subView.axPlayerController.timeCodeTrackCount < 1) || appSetting.subtitle.useCTCtimecode)
                {
                    subView.HighlightSubtitle(dblCurrentPlayTime, subView.axPlayerController.positionInfo.controlTimecode);
                }
                else
                {
                    subView.HighlightSubtitle(dblCurrentPlayTime, subView.axPlayerController.positionInfo.timecode);
                }
            }
        }

        /// <summary>
        /// Returns the offset editor to a time-type offset of zero with an empty start timecode;
        /// each setter raises a change only for a field that differs.
        /// </summary>
        public void ResetOffsets()
        {
            totalOffset = 0;
            startOffsetType = Dorvorio.SubtitleEdit.Logic.Subtitle.OffsetSettings.StartOffsetType.TIME;
            startOffset = 0;
            startOffsetTimecode = new Dorvorio.SubtitleEdit.Logic.Subtitle.OffsetSettings.StartOffsetTimeCode();
        }
        #endregion

        #region NotifyPropertyChanged
        /// <summary>
        /// Same pattern as in the row class: serialization skips subscribers and the delegate is
        /// copied before the null test.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;
        public virtual void OnPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (null != handler)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        public SubtitlesViewer()
        {
            // Offsets and an empty row list are set before InitializeComponent, so the viewer
            // never holds a null row list.
            ResetOffsets();
            m_subtitleRows = new List<SubtitleRow>();
            this.InitializeComponent();
            // Shared settings singleton; SetGridFontSize writes the chosen font size into it.
            settingsData = CommonControls.Code.MainPlayer.ApplicationSettings.SettingsManagerBase<CommonControls.Code.MainPlayer.ApplicationSettings.StateSettingsManager, CommonControls.Code.MainPlayer.ApplicationSettings.StateSettings>.Instance.data;
            Edit = false;
            Autoscroll = true;
            // Shared controller instance; removing the handler before adding it keeps at most one
            // subscription from this viewer.
            axPlayerController = AXPlayerController.Instance(null, false, null);
            axPlayerController.PropertyChanged -= AxPlayerController_PropertyChanged_TotalFrames;
            axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged_TotalFrames;
            // The binding to currentPlayTimeSecs drives highlighting: each change of the
            // controller's play time reaches OnCurrentPlayTimeChange.
            Binding currentPlayTimeBinding = new Binding("currentPlayTimeSecs");
            currentPlayTimeBinding.Source = axPlayerController;
            SetBinding(currentPlayTimeProperty, currentPlayTimeBinding);

            // A ContextMenu resource lives in its own popup and does not inherit this control's
            // DataContext, so it is set explicitly for the menu's bindings.
            ContextMenu cm = this.FindResource("anContextMenu") as ContextMenu;
            cm.DataContext = this;
            cm.IsVisibleChanged += new DependencyPropertyChangedEventHandler(cm_IsVisibleChanged);

            GridSubtitles.KeyDown += new KeyEventHandler(GridSubtitles_KeyDown);
            IsVisibleChanged += new DependencyPropertyChangedEventHandler(SubtitlesViewer_IsVisibleChanged);

            // CSV export stays disabled until SetSubtitles loads a typed, non-empty set.
            EnableSaveCSVMenuItem(false);
        }

        /// <summary>
        /// Finds the CSV item by name inside the shared context menu resource.
        /// </summary>
        private void EnableSaveCSVMenuItem(bool bEnable)
        {
            ContextMenu cm = this.FindResource("anContextMenu") as ContextMenu;
            MenuItem menuSaveCSV = LogicalTreeHelper.FindLogicalNode(cm, "menuSaveCSV") as MenuItem;
            menuSaveCSV.IsEnabled = bEnable;
        }

        // Logic in handling visible for menu on windows 7/10 (and others??)
        private void SubtitlesViewer_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Prompts for unsaved STL edits whenever the viewer becomes hidden.
            if (!IsVisible)
            {
                AskToSaveChangesIfNecessary();
            }
        }


        private void cm_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The context menu's parent is its Popup; turning off the popup's animation on each
            // visibility change makes the menu open and close without animation.
            Popup popup = (sender as ContextMenu).Parent as Popup;
            if (popup != null)
                popup.PopupAnimation = PopupAnimation.None;
        }

        /// <summary>
        /// Outside GUI mode no question is asked and r stays Yes, so pending edits are saved
        /// without prompting. Answering No drops both pending flags without touching the file or
        /// the player track.
        /// </summary>
        public void AskToSaveChangesIfNecessary()
        {
            if (RequireSave)
            {
                MessageBoxResult r = MessageBoxResult.Yes;
                if( CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance( null, false, null).isGUIMode())
                {
                    r = MessageBox.Show("Do you wish to save your changes from the STL Editor?", "Save Changes", MessageBoxButton.YesNo);
                }
                if (r == MessageBoxResult.Yes)
                {
                    string sFilename = m_subtitles.FileName;
                    SaveChanges();
                }
                else
                {
                    RequireSave = false;
                    RequireApplyChanges = false;
                }
            }
        }

        /// <summary>
        /// Enter commits the open edit and marks the key handled when Ctrl is held or the last
        /// right-clicked cell lies in a timecode column.
        /// </summary>
        private void GridSubtitles_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                if (((e.KeyboardDevice.Modifiers & ModifierKeys.Control) == ModifierKeys.Control) ||
                    ((m_selectedCell != null) && ((m_selectedCell.Column.DisplayIndex >= TimeInIndex) && (m_selectedCell.Column.DisplayIndex <= TimeOutIndex))))
                {
                    GridSubtitles.CommitEdit();
                    e.Handled = true;
                }
            }
        }
        
        /// <summary>
        /// Moves the selection one row down, staying on the last row at the end, e.g. row 9 of 10
        /// stays 9, and scrolls it into view.
        /// </summary>
        public void SelectCurrentEditRowMoveDown()
        {
            int iNextRow;
            iNextRow = GridSubtitles.SelectedIndex + 1;
            if (iNextRow > m_subtitleRows.Count - 1) iNextRow = m_subtitleRows.Count - 1;
            GridSubtitles.SelectedIndex = iNextRow;
            GridSubtitles.ScrollIntoView(m_subtitleRows[iNextRow]);
        }

        /// <summary>
        /// Moves the selection one row up, clamped at row 0; with no selection (index -1) the
        /// target also becomes 0.
        /// </summary>
        public void SelectCurrentEditRowMoveUp()
        {
            int iPrevRow;
            iPrevRow = GridSubtitles.SelectedIndex - 1;
            if (iPrevRow < 0) iPrevRow = 0;
            GridSubtitles.SelectedIndex = iPrevRow;
            GridSubtitles.ScrollIntoView(m_subtitleRows[iPrevRow]);
        }

        /// <summary>
        /// Rebuilds the rows from the current set and clears the search.
        /// </summary>
        public void UpdateOffset(long iOffset)
        {
            SetSubtitles(m_subtitles, iOffset, true);
        }

        /// <summary>
        /// Clears the search box and counters only; the row search fields keep their values until
        /// SetSubtitles builds fresh rows.
        /// </summary>
        private void ResetSearch()
        {
            tbSearch.Text = "";
            m_lTotalSearchMatches = 0;
            m_lCurrentMatchNumber = 0;
            m_iCurrentMatchRow = -1;
        }

        /// <summary>
        /// Rebuilds the grid from a subtitle set. bClearSearch false keeps the search text and
        /// reapplies it to the new rows without scrolling; a null set clears the grid and the
        /// offsets instead.
        /// </summary>
        public void SetSubtitles(Dorvorio.SubtitleEdit.Logic.Subtitle subtitles, long iOffset, bool bClearSearch = true)
        {
            if (bClearSearch)
            {
                statusBarSearch.IsEnabled = false;
                ResetSearch();
            }
            // CSV export is disabled first and re-enabled below only for a typed set with at least
            // one paragraph.
            EnableSaveCSVMenuItem(false);
            if (subtitles != null)
            {
                // The offset editor mirrors the set's own offset settings when it has them;
                // otherwise the previous values stay.
                if (subtitles.offsetSettings != null)
                {
                    startOffsetType = subtitles.offsetSettings.startOffsetType;
                    startOffset = subtitles.offsetSettings.startOffset;
                    startOffsetTimecode = subtitles.offsetSettings.startOffsetTimecode;
                }

                // Edit mode is dropped because the rows are about to be replaced.
                this.Edit = false;
                ContextMenu cm = this.FindResource("anContextMenu") as ContextMenu;
                MenuItem menuSTLEditor = LogicalTreeHelper.FindLogicalNode(cm, "STLEditor") as MenuItem;
                MenuItem menuEdit = LogicalTreeHelper.FindLogicalNode(menuSTLEditor, "menuEdit") as MenuItem;
                MenuItem menuCurrentTC = LogicalTreeHelper.FindLogicalNode(menuSTLEditor, "menuSetCurrentTC") as MenuItem;
                MenuItem menuChangeTCOffset = LogicalTreeHelper.FindLogicalNode(menuSTLEditor, "menuChangeTCOffsets") as MenuItem;
                MenuItem menuAdjustTCToVideo = LogicalTreeHelper.FindLogicalNode(menuSTLEditor, "menuAdjustTC") as MenuItem;
                // Assigned before IsEBUSTL, which reads m_subtitles.
                m_subtitles = subtitles;
                // The STL editor submenu and its commands are usable only for EBU STL;
                // RequireSaveAs follows the same test.
                if (IsEBUSTL())
                {
                    menuSTLEditor.IsEnabled = true;
                    menuEdit.IsEnabled = true;
                    menuCurrentTC.IsEnabled = true;
                    menuChangeTCOffset.IsEnabled = true;
                    menuAdjustTCToVideo.IsEnabled = true;
                    RequireSaveAs = true;
                }
                else
                {
                    menuSTLEditor.IsEnabled = false;
                    menuEdit.IsEnabled = false;
                    menuCurrentTC.IsEnabled = false;
                    menuChangeTCOffset.IsEnabled = false;
                    menuAdjustTCToVideo.IsEnabled = false;
                    RequireSaveAs = false;
                }
                // The highlight indexes refer to the old list, so they are reset with it;
                // HighlightSubtitle marks the new rows on the next play-time change.
                m_subtitleRows = new List<SubtitleRow>();
                m_iStartHighlightIndex = -1;
                m_iEndHighlightIndex = -1;
                m_iUpComingRowIndex = -1;
                int iIndex = 0;

                // Type 0 disables search; otherwise search and CSV export are enabled only when
                // there is at least one paragraph.
                if (subtitles.SubtitleType == 0)
                {
                    statusBarSearch.IsEnabled = false;
                }
                else if (subtitles.Paragraphs.Count > 0)
                {
                    statusBarSearch.IsEnabled = true;
                    EnableSaveCSVMenuItem(true);
                }

                // Current frame from the player's timecode string, computed once and handed to the
                // row builder for paragraphs with positioning entries; it stays 0 when no timecode
                // string is available.
                bool bBadTimeCode = false;
                string sCurrentTC = axPlayerController.GetCurrentTimecodeString(0, false);
                long iCurrentFrame = 0;
                if (!string.IsNullOrEmpty(sCurrentTC))
                {
                    iCurrentFrame = IXVELIO.Util.SMPTE12M.ConvertTimeStringToFrame(sCurrentTC.Split(new char[] { ';', ':' }), axPlayerController.FrameRate, axPlayerController.isDropFrame);
                }

                // Each paragraph gives one row, or one row per PositionAndStyle entry when it has
                // them. iIndex advances per attempt, including attempts where the builder returns
                // null, and becomes the row's original index.
                foreach (Dorvorio.SubtitleEdit.Logic.Paragraph p in subtitles.Paragraphs)
                {
                    if (p.properties == null)
                    {
                        SubtitleRow row = axPlayerController.subtitles.CreateSubtitleRows(subtitles, p, iIndex);
                        if (row != null)
                        {
                            this.m_subtitleRows.Add(row);
                        }
                        iIndex++;
                        // Checks the just-added last row against the previous one. The log entry
                        // is written only while the set is not yet marked as containing invalid
                        // times, and its line number is the 1-based row count.
                        if (CheckSubtitleRowsForInvalidTimes(subtitles))
                        {
                            bBadTimeCode = true;
                            if (!subtitles.containsInvalidTimes)
                            {
                                string sMsg = string.Format(resources.Strings.InvalidTimingAtLine, subtitles.FileName2, m_subtitleRows.Count.ToString());
                                axPlayerController.AddLog(sMsg, IXVELIO.Util.Logger.LogState.Error, null, false);
                            }
                        }
                    }
                    else
                    {
                        foreach (Dorvorio.SubtitleEdit.Logic.PositionAndStyle ps in p.properties)
                        {

                            // This overload also takes bBadTimeCode by reference, so the builder
                            // can report bad timing itself.
                            SubtitleRow row = axPlayerController.subtitles.CreateSubtitleRows(subtitles, p, ps, iIndex, ref bBadTimeCode, iCurrentFrame);
                            if (row != null)
                            {
                                this.m_subtitleRows.Add(row);
                            }
                            iIndex++;
                            if (CheckSubtitleRowsForInvalidTimes(subtitles))
                            {
                                bBadTimeCode = true;
                                if (!subtitles.containsInvalidTimes)
                                {
                                    string sMsg = string.Format(resources.Strings.InvalidTimingAtLine, subtitles.FileName2, m_subtitleRows.Count.ToString());
                                    // The log parameters carry the 0-based index of the offending
                                    // row.
                                    SCCLogParams LE = new SCCLogParams();
                                    LE.SubtitleRowNum = m_subtitleRows.Count - 1;
                                    axPlayerController.AddLog(sMsg, IXVELIO.Util.Logger.LogState.Error, LE, false);
                                }
                            }
                        }
                    }
                }

                // Rows lacking InTime go last, then rows lacking OutTime. Non-STL sets are then
                // ordered by in and out time; STL sets otherwise keep their file order because
                // OrderBy is a stable sort.
                if (!subtitles.isEBUSTL)
                {
                    m_subtitleRows = m_subtitleRows.OrderBy(o => !o.InTime.HasValue).ThenBy(o => !o.OutTime.HasValue)
                        .ThenBy(o => o.InTime).ThenBy(o => o.OutTime).ToList();
                }
                else
                {
                    m_subtitleRows = m_subtitleRows.OrderBy(o => !o.InTime.HasValue).ThenBy(o => !o.OutTime.HasValue).ToList();
                }
                // Counted after sorting; the total-frames handler uses this count to skip or stop
                // its scan.
                int iInvalidCount = 0;
                for (int i = 0; i < m_subtitleRows.Count; i++)
                {
                    SubtitleRow row = m_subtitleRows[i];
                    if (row.invalidInTime || row.invalidOutTime)
                    {
                        iInvalidCount++;
                    }
                }
                m_iInvalidRowCount = iInvalidCount;

                // The same list object becomes the grid source, so grid indexes equal list
                // indexes.
                GridSubtitles.ItemsSource = this.m_subtitleRows;
                GridSubtitles.Tag = subtitles;

                // Finds the edited row again in the re-sorted list; the lookup gives -1 if its
                // paragraph produced no row.
                if (m_iEditedOriginalIndex > -1)
                {
                    m_iCurrentEditRow = GetGridRowIndexFromOriginalRowIndex(m_iEditedOriginalIndex);
                }

                if (!bClearSearch)
                {
                    string sSearch = tbSearch.Text.Trim();
                    SearchValue(sSearch, false);
                }
                // display message to the user if bad time codes found
                if (bBadTimeCode && !subtitles.containsInvalidTimes)
                {
                    // The flag makes the warning, and the per-row log entries above, appear only
                    // once per subtitle set; the box is shown only in GUI mode and only for EBU
                    // STL or isSpruce sets.
                    subtitles.containsInvalidTimes = true;
                    if (CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance(null, false, null).isGUIMode() && (subtitles.isEBUSTL || subtitles.isSpruce))
                    {
                        MessageBox.Show(axPlayerController.mainWindowAsOwner, string.Format(resources.Strings.ErrorsInSubtitleFiles, subtitles.FileName2),
                            ApplicationSettings.Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
                    }
                }

            } // if(subtitles != null)
            else
            {
                // Null input empties the grid and forgets the set.
                ResetOffsets();
                GridSubtitles.ItemsSource = null;
                m_subtitleRows = new List<SubtitleRow>();
                m_subtitles = null;
            }
        }

        // check for subtitle rows where the in/out time values conflict with previous rows
        // See STL Spec document section E.1.2 regarding 
        // "Spotted subtitles shall not overlap each other"
        private bool CheckSubtitleRowsForInvalidTimes(Dorvorio.SubtitleEdit.Logic.Subtitle subtitles)
        {
            // Validates only the row just appended against its predecessor, so calling it after
            // every add covers each adjacent pair in build order, before sorting. It runs only
            // with an asset package loaded and a non-zero subtitle type, and only sets flags,
            // never clears them.
            bool rtn = false;

            if ((axPlayerController.currentAssetPackage != null) && (subtitles.SubtitleType != 0))
            {
                if (m_subtitleRows != null && m_subtitleRows.Count > 0)
                {
                    SubtitleRow currentSubtitleRow = m_subtitleRows[m_subtitleRows.Count - 1];

                    if (currentSubtitleRow != null)
                    {
                        // comparison with previous row (if there is one)
                        if (m_subtitleRows.Count > 1)
                        {
                            SubtitleRow prevSubtitleRow = m_subtitleRows[m_subtitleRows.Count - 2];

                            if (prevSubtitleRow != null && IsOutTimeGreaterThanNextInTime(prevSubtitleRow, currentSubtitleRow))
                            {
                                // Exclude the case where both out time less than in time
                                if (((prevSubtitleRow.TimeOut[0] != '-') || (currentSubtitleRow.TimeIn[0] == '-')) &&
                                    ((prevSubtitleRow.TimeOut[0] == '-') || (currentSubtitleRow.TimeIn[0] != '-')))
                                {
                                    // Reached only when the previous out time and the current in
                                    // time both start with '-' or neither does; a pair with just
                                    // one of them negative is left unflagged.
                                    prevSubtitleRow.invalidOutTime = true;
                                    currentSubtitleRow.invalidInTime = true;
                                    currentSubtitleRow.inTimeErrorMsg = resources.Strings.InTimeIsLessThanPrevLineOutTime;
                                    prevSubtitleRow.outTimeErrorMsg = resources.Strings.OutTimeIGreaterThanNextLineInTime;
                                    rtn = true;
                                }
                            }
                        }

                        // Check for current row that out time less than in time
                        bool bInTimeLaterThanOutTime = false;
                        // A reversed row marks both of its own times invalid, independently of the
                        // neighbour check above.
                        if (IsInTimeLaterThanOutTime(currentSubtitleRow))
                        {
                            bInTimeLaterThanOutTime = true;
                            currentSubtitleRow.inTimeErrorMsg = resources.Strings.InTimeIsLaterThanOutTime;
                            currentSubtitleRow.outTimeErrorMsg = resources.Strings.OutTimeIsEarlierThanInTime;
                        }

                        if (bInTimeLaterThanOutTime)
                        {
                            currentSubtitleRow.invalidInTime = true;
                            currentSubtitleRow.invalidOutTime = true;
                            rtn = true;
                        }
                    }
                }
            }
            return rtn;
        }

        /// <summary>
        /// Frame numbers are compared when the previous out frame and the current in frame exist;
        /// otherwise the timecode strings are compared ordinally, which orders equal-width
        /// zero-padded timecodes, e.g. 00:00:05:10 after 00:00:05:02. Rows sharing the same in time
        /// are never reported as overlapping, and missing strings give false.
        /// </summary>
        private bool IsOutTimeGreaterThanNextInTime(SubtitleRow prevSubtitleRow, SubtitleRow currentSubtitleRow)
        {
            if (prevSubtitleRow.iFrameOut != null && currentSubtitleRow.iFrameIn != null)
            {
                // The same-in-time exemption needs the previous row's in frame; without it the
                // pair counts as overlapping whenever the out frame is larger.
                bool bSameInTime = (prevSubtitleRow.iFrameIn != null && prevSubtitleRow.iFrameIn.Value == currentSubtitleRow.iFrameIn.Value);
                return (prevSubtitleRow.iFrameOut.Value > currentSubtitleRow.iFrameIn.Value) && !bSameInTime;
            }
            else
            {
                if (string.IsNullOrEmpty(prevSubtitleRow.TimeOut) || string.IsNullOrEmpty(currentSubtitleRow.TimeIn)) return false;
                // The string branch applies the same exemption to rows with identical in-time
                // text.
                return (String.Compare(prevSubtitleRow.TimeOut, currentSubtitleRow.TimeIn, StringComparison.Ordinal) > 0) &&
                       !String.Equals(prevSubtitleRow.TimeIn, currentSubtitleRow.TimeIn, StringComparison.Ordinal);
            }
        }

        /// <summary>
        /// Same frame-then-string fallback as the overlap test; an empty TimeIn or TimeOut counts
        /// as valid.
        /// </summary>
        private bool IsInTimeLaterThanOutTime(SubtitleRow currentSubtitleRow)
        {
            if (currentSubtitleRow.iFrameIn != null && currentSubtitleRow.iFrameOut!= null)
            {
                return currentSubtitleRow.iFrameIn.Value > currentSubtitleRow.iFrameOut.Value;
            }
            else
            {
                if (string.IsNullOrEmpty(currentSubtitleRow.TimeIn) || string.IsNullOrEmpty(currentSubtitleRow.TimeOut)) return false;
                return String.Compare(currentSubtitleRow.TimeIn, currentSubtitleRow.TimeOut, StringComparison.Ordinal) > 0;
            }
        }

        /// <summary>
        /// Looks up the row container by grid index and assigns it as the selected item.
        /// </summary>
        private void SelectCurrentEditRow(int iRowIndex)
        {
            DataGridRow rw = (DataGridRow)GridSubtitles.ItemContainerGenerator.ContainerFromIndex(iRowIndex);
            GridSubtitles.SelectedItem = rw;
        }

        private void GridSubtitles_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Handler on a cell: a timecode cell seeks to its own value, any other cell seeks to the
        /// row's in time. Sets using timecodes seek by timecode, others by time.
        /// </summary>
        private void GridSubtitles_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (sender != null)
            {
                DataGridCell cell = (DataGridCell)sender;

                // Time codes
                int iColNumber = cell.Column.DisplayIndex;
                m_iCurrentRow = GridSubtitles.Items.IndexOf(GridSubtitles.CurrentItem);

                if (iColNumber >= TimeInIndex && iColNumber <= TimeOutIndex)
                {
                    string sTimeCode = null;
                    // A cell holds a TextBlock normally and a TextBox while editing; other content
                    // leaves sTimeCode null and nothing happens.
                    if (cell.Content.GetType() == typeof(TextBlock))
                    {
                        sTimeCode = ((System.Windows.Controls.TextBlock)(cell.Content)).Text;
                    }
                    else if (cell.Content.GetType() == typeof(TextBox))
                    {
                        sTimeCode = ((System.Windows.Controls.TextBox)(cell.Content)).Text;
                    }
                    // The INVALID placeholder is not a time, so it never triggers a seek.
                    if (sTimeCode != null && sTimeCode != INVALID)
                    {
                        bool bStartOffset = false;
                        if (m_subtitles != null && m_subtitles.UseTimeCode)
                        {
                            axPlayerController.subtitles.GoToSubtitleTC(sTimeCode);
                        }
                        else
                        {
                            // Seeks from a timecode column pass false for bStartOffset, while
                            // seeks from the other columns below pass true.
                            axPlayerController.subtitles.GoToSubtitleTime(sTimeCode, bStartOffset);
                        }
                    }
                }
                else
                {
                    string sTimeCode = null;
                    object item = GridSubtitles.SelectedItem;
                    if (GridSubtitles.SelectedCells.Count > 0 )
                    {
                        // Reads the in-time text through the entry at position TimeInIndex of the
                        // selected cells, whose column supplies the content for the selected item.
                        TextBlock text = GridSubtitles.SelectedCells[TimeInIndex].Column.GetCellContent(item) as TextBlock;
                        if (text != null)
                        {
                            sTimeCode = text.Text;
                            if (sTimeCode != null)
                            {
                                if (m_subtitles != null && m_subtitles.UseTimeCode)
                                {
                                    axPlayerController.subtitles.GoToSubtitleTC(sTimeCode);
                                }
                                else
                                {
                                    axPlayerController.subtitles.GoToSubtitleTime(sTimeCode, true);
                                }
                            }
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Wait for the given time while the dispatcher keeps processing
        /// </summary>
        /// <param name="time"></param>
        static void WaitFor(TimeSpan time, DispatcherPriority priority)
        {
            // Runs a nested dispatcher frame so input and rendering keep being processed while the
            // caller waits; the frame is stored in the timer's Tag so OnDispatched can end it.
            DispatcherTimer timer = new DispatcherTimer(priority);
            timer.Tick += OnDispatched;
            timer.Interval = time;

            DispatcherFrame frame = new DispatcherFrame(false);
            timer.Tag = frame;
            timer.Start();

            // Blocks here until OnDispatched sets Continue to false.
            Dispatcher.PushFrame(frame);
        }

        private static void OnDispatched(object sender, EventArgs args)
        {
            // One-shot: the timer detaches and stops itself before ending the frame, so it fires
            // only once.
            DispatcherTimer timer = (DispatcherTimer)sender;
            timer.Tick -= OnDispatched;
            timer.Stop();

            DispatcherFrame frame = (DispatcherFrame)timer.Tag;
            frame.Continue = false;
        }

        /// <summary>
        /// Only the upper bound is checked, so the caller must pass an index of 0 or more.
        /// </summary>
        public void HighlightEditRow(int iRowNumber, bool bHighlighted = true)
        {
            // Available rows visible only
            if (iRowNumber < GridSubtitles.Items.Count)
            {
                SubtitleRow updatedRow = (GridSubtitles.ItemsSource as List<SubtitleRow>)[iRowNumber];
                if (updatedRow != null)
                {
                    updatedRow.highlightEdit = bHighlighted;
                }
            }
        }

        /// <summary>
        /// Sets or clears the upcoming flag; only setting it scrolls, and only while Autoscroll is
        /// on.
        /// </summary>
        public void HighlightUpcomingRow(int iRowNumber, bool bHighlighted = true)
        {
            SubtitleRow updatedRow = m_subtitleRows[iRowNumber];
            updatedRow.highlightUpcoming = bHighlighted;
            if (bHighlighted && Autoscroll)
            {
                GridSubtitles.ScrollIntoView(updatedRow);
            }
        }

        /// <summary>
        /// Marks the inclusive range start..end, then, when highlighting with Autoscroll on,
        /// scrolls to the last row of the range.
        /// </summary>
        public void HighlightRow(int iStartRowNumber, int iEndRowNumber,  bool bHighlighted = true)
        {
            for (int i = iStartRowNumber; i <= iEndRowNumber; i++)
            {
                SubtitleRow updatedRow = m_subtitleRows[i];
                updatedRow.highlight = bHighlighted;
            }
            if (bHighlighted && Autoscroll)
            {
                GridSubtitles.ScrollIntoView(m_subtitleRows[iEndRowNumber]);
            }
        }


        /// <summary>
        /// Called for every play-time change. Finds the rows whose InTime..OutTime contain the time
        /// and the row that starts next, and restyles rows only when either result differs from the
        /// stored indexes.
        /// </summary>
        public void HighlightSubtitle(double dblTimeSecs, string sTC)
        {
            double timeMS = dblTimeSecs;
            try
            {
                if (m_subtitles != null && m_subtitles.UseTimeCode && sTC != null)
                {
                    string[] splitSource = sTC.Split(new char[] { ';', ':' });
                    // With exactly four fields the timecode replaces the play time: hours, minutes
                    // and seconds are summed and the fourth field adds hundredths, e.g.
                    // 01:00:10:50 gives 3610.5. Any other shape keeps the play time.
                    if( splitSource.Length == 4 )
                    {
                        // transform to seconds
                        timeMS = System.Convert.ToInt16(splitSource[0]) * 60 * 60 +
                                System.Convert.ToInt16(splitSource[1]) * 60 +
                                System.Convert.ToInt16(splitSource[2]) +
                                System.Convert.ToInt16(splitSource[3]) / 100.0;
                    }
                }

                m_iCurrentRow = null;
                int iStartMatchRow = -1;
                int iEndMatchRow = -1;
                // Row 0 is upcoming by default, which covers a time before the first row.
                int iUpcomingRow = 0;

                // Past the last row's out time, or with no rows, nothing is upcoming.
                if ((m_subtitleRows.Count > 0 && timeMS > m_subtitleRows[m_subtitleRows.Count - 1].OutTime) ||
                    (m_subtitleRows.Count == 0))
                {
                    iUpcomingRow = -1;
                }


                // Example with rows A 1-3 s and B 5-7 s: at 4 s nothing matches and i = 0
                // satisfies 1 < 4 < 5, so B is upcoming; at 2 s A matches, upcoming becomes -1,
                // and B's in time of 5 keeps it there.
                for (int i = 0; i < m_subtitleRows.Count; i++)
                {
                    // A null InTime or OutTime makes these lifted comparisons false, so such rows
                    // never match.
                    if ((timeMS >= m_subtitleRows[i].InTime) && (timeMS <= m_subtitleRows[i].OutTime))
                    {
                        if (iStartMatchRow == -1)
                        {
                            iStartMatchRow = i;
                        }
                        // Every row from the first to the last containing row is later
                        // highlighted, including rows in between that do not contain the time.
                        iEndMatchRow = i;
                        iUpcomingRow = -1;
                    }
                    else
                    {
                        // Needs a following row, so the last row is never chosen here; with a
                        // single row it can be upcoming only through the default of 0.
                        if (i < (m_subtitleRows.Count - 1) &&
                            timeMS > m_subtitleRows[i].InTime &&
                            timeMS < m_subtitleRows[i + 1].InTime) // more accurate
                        {
                            // determined upcoming row
                            iUpcomingRow = i+1;
                        }
                    }
                }

                // highlight rows
                if (iStartMatchRow > -1)
                {
                    // The old range is cleared before the new one is set, so no row stays marked
                    // from a previous range.
                    if (iStartMatchRow != m_iStartHighlightIndex || iEndMatchRow != m_iEndHighlightIndex)
                    {
                        if (m_iStartHighlightIndex > -1)
                        {
                            // unhighlight current set
                            HighlightRow(m_iStartHighlightIndex, m_iEndHighlightIndex, false);
                        }
                        m_iStartHighlightIndex = iStartMatchRow;
                        m_iEndHighlightIndex = iEndMatchRow;

                        // highlight new set
                        HighlightRow(iStartMatchRow, iEndMatchRow);
                    }
                }
                else
                {
                    // No containing row: the old range is cleared and the start index reset to -1,
                    // which every later use of the range tests first.
                    if (m_iStartHighlightIndex > -1)
                    {
                        // unhighlight current set
                        HighlightRow(m_iStartHighlightIndex, m_iEndHighlightIndex, false);
                    }
                    m_iStartHighlightIndex = -1;
                }

                // highlight upcoming row
                if (iUpcomingRow > -1)
                {
                    if (iUpcomingRow != m_iUpComingRowIndex)
                    {   // unhighlight existing upcoming row (if any)
                        if (m_iUpComingRowIndex > -1)
                        {
                            HighlightUpcomingRow(m_iUpComingRowIndex, false);
                        }
                        //highlight new upcoming row
                        HighlightUpcomingRow(iUpcomingRow);
                    }
                }
                else
                {
                    if (m_iUpComingRowIndex > -1)
                    {   // unhighlight existing upcoming row (if any)
                        HighlightUpcomingRow(m_iUpComingRowIndex, false);
                    }
                }

                // Stored last, so the next call compares against this call's result.
                m_iUpComingRowIndex = iUpcomingRow;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Code 0 gives 12, 1 gives 14 and any other value 20; the code is stored as given, so
        /// SubView_Loaded applies it again next time.
        /// </summary>
        public void SetGridFontSize(int iFontSize)
        {
            switch (iFontSize)
            {
                case 0:
                    //set font smaller
                    GridSubtitles.FontSize = 12;
                    break;
                case 1:
                    //set font bigger
                    GridSubtitles.FontSize = 14;
                    break;
                default:
                    //set font much bigger
                    GridSubtitles.FontSize = 20;
                    break;
            }
            settingsData.subtitlesViewer.fontSize = iFontSize;
        }

        /// <summary>
        /// Switches the grid between read-only and editable, with a dark grey background (64, 64,
        /// 64) while editing and black otherwise.
        /// </summary>
        public void SetEditMode(bool bEdit)
        {
            this.Edit = bEdit;
            GridSubtitles.IsReadOnly = !bEdit;
            if (bEdit)
            {
                GridSubtitles.Background = new SolidColorBrush(Color.FromRgb(64, 64, 64));
            }
            else
            {
                GridSubtitles.Background = Brushes.Black;
            }
        }

        /// <summary>
        /// Sets the in (column 1) or out (column 2) time of the current edit row to the player's
        /// current timecode. The return value only reports whether an EBU STL set is loaded, not
        /// whether a change was made.
        /// </summary>
        public bool UpdateSubtitleTimeToCurrentTC(int iColumnNumber)
        {
            bool rtn = IsEBUSTL();
            if (rtn)
            {
                if (m_iCurrentEditRow.HasValue)
                {
                    // The row container may be virtualized, so it is brought into view before the
                    // cell is fetched.
                    DataGridRow iRow = ScrollRowIntoView(m_iCurrentEditRow.Value);
                    if (iRow != null)
                    {
                        m_selectedCell = GetCell(iRow, iColumnNumber);
                        if (m_selectedCell != null)
                        {
                            UpdateToCurrentTC(iColumnNumber);
                        }
                    }

                }
            }
            return rtn;
        }

        /// <summary>
        /// Acts on the cell in m_selectedCell; the edited original index is recorded first so
        /// SetSubtitles can find the row again after the rebuild that follows saving.
        /// </summary>
        private void UpdateToCurrentTC(int iColumnNumber)
        {
            if (IsEBUSTL() && m_selectedCell != null)
            {
                string sFileName = m_subtitles.FileName;
                int iRowIndex = GetRowIndex(m_selectedCell);
                SubtitleRow row = this.m_subtitleRows[iRowIndex];
                m_iEditedOriginalIndex = m_subtitleRows[iRowIndex].iOriginalIndex;
                string sTimeIn = row.TimeIn;
                string sTimeOut = row.TimeOut;
                string sText = row.SubtitleText;
                if (iColumnNumber == 1) // Start Time Code
                {
                    // The other end is passed through unchanged unless it is the INVALID
                    // placeholder, which becomes null so only the changed side is written.
                    if (sTimeOut == INVALID)
                    {
                        sTimeOut = null;
                    }
                    UpdateSubtitleStartTCToCurrent(sFileName, m_subtitleRows[iRowIndex].iOriginalIndex, iRowIndex, sTimeOut, sText);
                }
                else if (iColumnNumber == 2) // End Time Code
                {
                    if (sTimeIn == INVALID)
                    {
                        sTimeIn = null;
                    }
                    UpdateSubtitleEndTCToCurrent(sFileName, m_subtitleRows[iRowIndex].iOriginalIndex, iRowIndex, sTimeIn, sText);
                }
            }
        }

        /// <summary>
        /// The current timecode comes from the timecode track, or from the control timecode when
        /// useCTCtimecode is set; it becomes the new in time while the out time is kept.
        /// </summary>
        public void UpdateSubtitleStartTCToCurrent(
            string sFilename, 
            int iOriginalIndex,
            int iRowIndex,
            string sOffsettedTCOut,
            string sText)
        {
            string sCurrentTC = axPlayerController.positionInfo.timecode;

            ApplicationSettings.AppSettings appSettings = ApplicationSettings.SettingsManagerBase<ApplicationSettings.AppSettingsManager, ApplicationSettings.AppSettings>.Instance.data;
            if (appSettings.subtitle.useCTCtimecode)
            {
                sCurrentTC = axPlayerController.positionInfo.controlTimecode;
            }

            ChangeSubtitles(sFilename, iOriginalIndex, iRowIndex, sCurrentTC, sOffsettedTCOut, sText);
        }

        /// <summary>
        /// Mirror of the start variant: the current timecode becomes the out time and the in time
        /// is kept.
        /// </summary>
        public void UpdateSubtitleEndTCToCurrent(
            string sFilename,
            int iOriginalIndex,
            int iRowIndex,
            string sOffsettedTCIn,
            string sText)
        {
            string sCurrentTC = axPlayerController.positionInfo.timecode;
            ApplicationSettings.AppSettings appSettings = ApplicationSettings.SettingsManagerBase<ApplicationSettings.AppSettingsManager, ApplicationSettings.AppSettings>.Instance.data;
            if (appSettings.subtitle.useCTCtimecode)
            {
                sCurrentTC = axPlayerController.positionInfo.controlTimecode;
            }

            ChangeSubtitles(sFilename, iOriginalIndex, iRowIndex, sOffsettedTCIn, sCurrentTC, sText);
        }

        /// <summary>
        /// The column of the right-clicked cell decides whether the in or the out time is set; any
        /// other column changes nothing.
        /// </summary>
        private void MenuItemCurrentTC_Click(object sender, RoutedEventArgs e)
        {
            if (sender != null)
            {
                if (m_selectedCell != null)
                {
                    int iColumnNumber = m_selectedCell.Column.DisplayIndex;
                    UpdateToCurrentTC(iColumnNumber);
                }
            }
        }

        // Note! uses frame accurate timecode
        private void OffsetTimecodesByFrames(int iStartRow, long lFramesOffset, bool bApplyToAllSubsequentTimeCodes)
        {
            // Shifts the in and out times of one row, or of that row and every later grid row when
            // bApplyToAllSubsequentTimeCodes is set, by lFramesOffset frames: e.g. an in time
            // converting to frame 250 with an offset of 25 is written back as the timecode for
            // frame 275. Each row goes through ChangeSubtitles, so the usual validation and offset
            // removal apply.
            string sFilename = m_subtitles.FileName;
            int iEndRow = iStartRow + 1;
            if (bApplyToAllSubsequentTimeCodes)
            {
                iEndRow = m_subtitleRows.Count;
            }

            int iTCTrack = axPlayerController.timeCodeTrack;
            for (int iIndex = iStartRow; iIndex < iEndRow; iIndex++)
            {
                SubtitleRow row = this.m_subtitleRows[iIndex];
                string sTimeIn = row.TimeIn;
                string sTimeOut = row.TimeOut;
                string sText = row.SubtitleText;
                string sOffsettedTCIn = null;
                string sOffsettedTCOut = null;
                long lOffsetInFrames = IXVELIO.Util.VideoMaths.ConvertTimeCodeToFrame(sTimeIn, axPlayerController.FrameRate, axPlayerController.isDropFrame) + lFramesOffset;
                axPlayerController.GetTimeCodeString(iTCTrack, lOffsetInFrames, ref sOffsettedTCIn, false);
                long lOffsetOutFrames = IXVELIO.Util.VideoMaths.ConvertTimeCodeToFrame(sTimeOut, axPlayerController.FrameRate, axPlayerController.isDropFrame) + lFramesOffset;
                axPlayerController.GetTimeCodeString(iTCTrack, lOffsetOutFrames, ref sOffsettedTCOut, false);

                ChangeSubtitles(sFilename, m_subtitleRows[iIndex].iOriginalIndex, iIndex, sOffsettedTCIn, sOffsettedTCOut, sText);
            }
        }

        // Note! uses frame accurate timecode
        private void OffsetTimecodesByTime(int iStartRow, long lTime, bool bApplyToAllSubsequentTimeCodes, long lStartFrame)
        {
            // Time-based shift: each timecode becomes seconds, lTime milliseconds are added and
            // the result is rounded up to whole frames before lStartFrame is removed. E.g. frame
            // 250 at 25 fps is 10 s; adding 1500 ms gives 11.5 s, or 287.5 frames, rounded up to
            // 288.
            string sFilename = m_subtitles.FileName;
            int iEndRow = iStartRow + 1;
            if (bApplyToAllSubsequentTimeCodes)
            {
                iEndRow = m_subtitleRows.Count;
            }

            int iTCTrack = axPlayerController.timeCodeTrack;
            for (int iIndex = iStartRow; iIndex < iEndRow; iIndex++)
            {
                SubtitleRow row = this.m_subtitleRows[iIndex];
                string sTimeIn = row.TimeIn;
                string sTimeOut = row.TimeOut;
                string sText = row.SubtitleText;
                string sOffsettedTCIn = null;
                string sOffsettedTCOut = null;
                double dblOffsetTimeInSec = (double)lTime/ 1000.0;
                long lOffsetInFrames = (long)Math.Ceiling((IXVELIO.Util.VideoMaths.ConvertTimeCodeToFrame(sTimeIn, axPlayerController.FrameRate, axPlayerController.isDropFrame) / axPlayerController.FrameRate + dblOffsetTimeInSec)* axPlayerController.FrameRate) - lStartFrame;
                axPlayerController.GetTimeCodeString(iTCTrack, lOffsetInFrames, ref sOffsettedTCIn, false);
                long lOffsetOutFrames = (long)Math.Ceiling((IXVELIO.Util.VideoMaths.ConvertTimeCodeToFrame(sTimeOut, axPlayerController.FrameRate, axPlayerController.isDropFrame) / axPlayerController.FrameRate + dblOffsetTimeInSec )* axPlayerController.FrameRate) - lStartFrame;
                axPlayerController.GetTimeCodeString(iTCTrack, lOffsetOutFrames, ref sOffsettedTCOut, false);
                ChangeSubtitles(sFilename, m_subtitleRows[iIndex].iOriginalIndex, iIndex, sOffsettedTCIn, sOffsettedTCOut, sText);
            }
        }

        /// <summary>
        /// Change the Time In and Time Out for the STL rows
        /// </summary>
        /// <param name="sender">Sender of event</param>
        /// <param name="e">Any additional arguments</param>
        private void MenuItem_OffsetTimecodes(object sender, RoutedEventArgs e)
        {
            // Opens the offset dialog for the right-clicked row and applies the chosen shift from
            // that row on. The frame-based offsets are reduced by lStartFrame, the frame of the
            // timecode at player position 0, while the time variant passes lStartFrame on instead.
            // Any exception ends the command without a message.
            try
            {
                // get the current edit row
                if (m_selectedCell != null)
                {
                    SubtitleOffsetDialog updateTimecodeDialog = new SubtitleOffsetDialog();
                    updateTimecodeDialog.Owner = Window.GetWindow(this);

                    // Marks the row as the edit row before the dialog opens.
                    int iRowIndex = GetRowIndex(m_selectedCell);
                    SetNewEditRowNumber(iRowIndex);

                    // set up the absolute time code with the current time from the selected row
                    string[] sTimeInHMSF = m_subtitleRows[iRowIndex].TimeIn.Split(new char[] { ';', ':' });
                    // The dialog is prefilled with the row's in time as an absolute timecode; an
                    // in time that does not split into four fields ends the command without
                    // showing the dialog.
                    if (sTimeInHMSF.Length == 4)
                    {
                        ApplicationSettings.AppSettings.Subtitle.StartOffsetTimeCode absoluteTimecode = new ApplicationSettings.AppSettings.Subtitle.StartOffsetTimeCode();
                        absoluteTimecode.isNegative = false;
                        absoluteTimecode.hour = System.Convert.ToInt16(sTimeInHMSF[0]);
                        absoluteTimecode.min = System.Convert.ToInt16(sTimeInHMSF[1]);
                        absoluteTimecode.sec = System.Convert.ToInt16(sTimeInHMSF[2]);
                        absoluteTimecode.frame = System.Convert.ToInt16(sTimeInHMSF[3]);
                        updateTimecodeDialog.absoluteTimecode = absoluteTimecode;

                        bool? res = updateTimecodeDialog.ShowDialog();
                        int iTCTrack = axPlayerController.timeCodeTrack;
                        if (res == true)
                        {
                            AppSettings appSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                            // current start of video file in frames
                            string sStartTC = null;
                            axPlayerController.GetTimeCodeString(iTCTrack, 0, ref sStartTC, false);
                            long lStartFrame = IXVELIO.Util.VideoMaths.ConvertTimeCodeToFrame(sStartTC, axPlayerController.FrameRate, axPlayerController.isDropFrame);

                            long lOffsetInFrames = 0;
                            switch (updateTimecodeDialog.offsetType)
                            {
                                case SubtitleOffsetDialog.OffSetType.ABSOLUTE_TC:
                                    {
                                        // Absolute: the shift is the target frame minus the row's
                                        // current in frame, e.g. target 1000 and current 900 give
                                        // 100, less lStartFrame.
                                        long lAbsoluteTCInFrames = IXVELIO.Util.VideoMaths.ConvertTimeToFrame(updateTimecodeDialog.absoluteTimecode.hour, updateTimecodeDialog.absoluteTimecode.min, updateTimecodeDialog.absoluteTimecode.sec, updateTimecodeDialog.absoluteTimecode.frame, axPlayerController.isDropFrame, axPlayerController.FrameRate);
                                        long lAbsoluteStartTCInFrames = IXVELIO.Util.VideoMaths.ConvertTimeCodeToFrame(m_subtitleRows[iRowIndex].TimeIn, axPlayerController.FrameRate, axPlayerController.isDropFrame);
                                        lOffsetInFrames = lAbsoluteTCInFrames - lAbsoluteStartTCInFrames;
                                        lOffsetInFrames -= lStartFrame;
                                        //No need to update number frames to ignore setting as this offset sets new START TC
                                        OffsetTimecodesByFrames(iRowIndex, lOffsetInFrames, updateTimecodeDialog.ApplyToAllSubsequentTimeCodes);
                                        break;
                                    }

                                case SubtitleOffsetDialog.OffSetType.RELATIVE_TC:
                                    {
                                        // Relative: a timecode converted to frames and negated
                                        // when the dialog marks it negative.
                                        lOffsetInFrames = IXVELIO.Util.VideoMaths.ConvertTimeToFrame(updateTimecodeDialog.relativeTimecode.hour, updateTimecodeDialog.relativeTimecode.min, updateTimecodeDialog.relativeTimecode.sec, updateTimecodeDialog.relativeTimecode.frame, axPlayerController.isDropFrame, axPlayerController.FrameRate);
                                        if (updateTimecodeDialog.relativeTimecode.isNegative)
                                        {
                                            lOffsetInFrames = -lOffsetInFrames;
                                        }
                                        lOffsetInFrames -= lStartFrame;
                                        OffsetTimecodesByFrames(iRowIndex, lOffsetInFrames, updateTimecodeDialog.ApplyToAllSubsequentTimeCodes);
                                        break;
                                    }

                                case SubtitleOffsetDialog.OffSetType.FRAMES:
                                        // Frames: the count entered in the dialog, used as is
                                        // apart from lStartFrame.
                                        lOffsetInFrames = updateTimecodeDialog.frames;
                                        lOffsetInFrames -= lStartFrame;
                                        OffsetTimecodesByFrames(iRowIndex, lOffsetInFrames, updateTimecodeDialog.ApplyToAllSubsequentTimeCodes);
                                        break;

                                case SubtitleOffsetDialog.OffSetType.TIME:
                                        // Time: milliseconds, converted to frames per row by
                                        // OffsetTimecodesByTime.
                                        long lTimeInMilliseconds = updateTimecodeDialog.time;
                                        OffsetTimecodesByTime(iRowIndex, lTimeInMilliseconds, updateTimecodeDialog.ApplyToAllSubsequentTimeCodes, lStartFrame);
                                        break;
                            }
                            // Set after any confirmed dialog, even when the shift was zero.
                            RequireSave = true;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Marks the right-clicked row as the edit row and opens its cell for editing.
        /// </summary>
        private void MenuItemEdit_Click(object sender, RoutedEventArgs e)
        {
            if (sender != null)
            {
                if (m_selectedCell != null)
                {
                    int iRowIndex = GetRowIndex(m_selectedCell);
                    SetNewEditRowNumber(iRowIndex);
                    EditCell(m_selectedCell);
                }
            }
        }

        /// <summary>
        /// An edit already open is committed first, which raises CellEditEnding and stores it,
        /// before the new one starts. Focusing the cell makes it the grid's current cell, which
        /// BeginEdit then opens.
        /// </summary>
        private void EditCell(DataGridCell cell)
        {
            if (Edit)
            {
                GridSubtitles.CommitEdit();
                Edit = false;
                GridSubtitles.IsReadOnly = true;
            }
            Edit = true;
            cell.Focus();

            GridSubtitles.IsReadOnly = false;
            GridSubtitles.BeginEdit();
        }

        /// <summary>
        /// Cancels the open edit; CellEditEnding then sees a Cancel action, writes nothing and
        /// makes the grid read-only again.
        /// </summary>
        private void EndEditCell()
        {
            GridSubtitles.CancelEdit();
        }

        /// <summary>
        /// Handler on grid cells: a right click remembers the cell, opens the shared context menu
        /// and enables the set-current-timecode item only for a timecode column of an EBU STL set.
        /// </summary>
        private void GridSubtitles_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton == MouseButton.Right)
            {
                // Clicking Right Mouse Button opens Context Menu
                ContextMenu contextMenu = this.FindResource("anContextMenu") as ContextMenu;

                if (contextMenu != null)
                {
                    contextMenu.PlacementTarget = sender as Button;
                    contextMenu.IsOpen = true;
                    e.Handled = true;
                    m_selectedCell = (DataGridCell)sender;

                    MenuItem menuSTLEditor = LogicalTreeHelper.FindLogicalNode(contextMenu, "STLEditor") as MenuItem;
                    MenuItem menuCurrentTC = LogicalTreeHelper.FindLogicalNode(menuSTLEditor, "menuSetCurrentTC") as MenuItem;

                    if (menuCurrentTC != null)
                    {
                        if (m_selectedCell != null && (m_selectedCell.Column.DisplayIndex >= TimeInIndex) && (m_selectedCell.Column.DisplayIndex <= TimeOutIndex) && IsEBUSTL())
                        {
                            menuCurrentTC.IsEnabled = true;
                        }
                        else
                        {
                            menuCurrentTC.IsEnabled = false;
                        }
                    }

                }
            }
        }
        
        /// <summary>
        /// Depth-first search of the visual tree returning the first descendant of type T, or null
        /// when there is none.
        /// </summary>
        public static T GetVisualChild<T>(System.Windows.Media.Visual parent) where T : System.Windows.Media.Visual
        {
            T child = default(T);
            int numVisuals = System.Windows.Media.VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < numVisuals; i++)
            {
                System.Windows.Media.Visual v = (System.Windows.Media.Visual)System.Windows.Media.VisualTreeHelper.GetChild(parent, i);
                child = v as T;
                if (child == null)
                {
                    child = GetVisualChild<T>(v);
                }
                if (child != null)
                {
                    break;
                }
            }
            return child;
        }

        /// <summary>
        /// When the row's cell presenter has not been generated, the row and column are scrolled
        /// into view to create it and the search repeated; the cell is then taken from the
        /// presenter by column index.
        /// </summary>
        public DataGridCell GetCell(DataGridRow row, int column)
        {
            if (row != null)
            {
                DataGridCellsPresenter presenter = GetVisualChild<DataGridCellsPresenter>(row);
                if (presenter == null)
                {
                    GridSubtitles.ScrollIntoView(row, GridSubtitles.Columns[column]);
                    presenter = GetVisualChild<DataGridCellsPresenter>(row);
                }

                return (DataGridCell)presenter.ItemContainerGenerator.ContainerFromIndex(column);
            }
            return null;

        }
        /// <summary>
        /// A virtualized row has no container until it is laid out; updating layout and scrolling
        /// it into view creates one, but the result can still be null and callers check for that.
        /// </summary>
        public DataGridRow ScrollRowIntoView(int index)
        {
            DataGridRow row = (DataGridRow)GridSubtitles.ItemContainerGenerator.ContainerFromIndex(index);
            if (row == null)
            {
                GridSubtitles.UpdateLayout();
                GridSubtitles.ScrollIntoView(GridSubtitles.Items[index]);
                row = (DataGridRow)GridSubtitles.ItemContainerGenerator.ContainerFromIndex(index);
            }
            return row;
        }
        /// <summary>
        /// Opens column iColNumber of the current edit row for editing after cancelling any open
        /// edit; like the other STL entry points it returns whether an EBU STL set is loaded.
        /// </summary>
        public bool SelectCellForEdit(int iColNumber)
        {
            bool rtn = IsEBUSTL();
            if (rtn)
            {
                if (Edit)
                {
                    EndEditCell();
                }
                if (m_iCurrentEditRow.HasValue)
                {
                    DataGridRow iRow = ScrollRowIntoView(m_iCurrentEditRow.Value);
                    if (iRow != null)
                    {
                        m_selectedCell = GetCell(iRow, iColNumber);
                        if (m_selectedCell != null)
                        {
                            EditCell(m_selectedCell);
                        }
                    }
                }
            }
            return rtn;
        }

        /// <summary>
        /// Walks up the visual parents until a DataGrid is found.
        /// </summary>
        private DataGrid GetDataGridFromChild(DependencyObject dataGridPart)
        {
            DependencyObject rts = VisualTreeHelper.GetParent(dataGridPart);
            if (VisualTreeHelper.GetParent(dataGridPart) is DataGrid)
            {
                return (DataGrid)VisualTreeHelper.GetParent(dataGridPart);
            }
            else
            {
                return GetDataGridFromChild(VisualTreeHelper.GetParent(dataGridPart));
            }
        }
        /// <summary>
        /// A cell exposes its row's data item only through the non-public RowDataItem property,
        /// read here by reflection; that item's position in the grid's Items is the grid row index.
        /// </summary>
        private int GetRowIndex(DataGridCell dataGridCell)
        {
            PropertyInfo propertyInfo = dataGridCell.GetType().GetProperty("RowDataItem", BindingFlags.NonPublic | BindingFlags.Instance);
            object rowDatItem = propertyInfo.GetValue(dataGridCell, null);
            DataGrid dataGrid = GetDataGridFromChild(dataGridCell);

            return dataGrid.Items.IndexOf(rowDatItem);
        }


        /// <summary>
        /// Milliseconds become frames as ms / 1000 × frame rate, truncated, plus lAdjustFrame, then
        /// a drop-frame or non-drop timecode string; e.g. 10500 ms at 25 fps is 262 frames before
        /// adjustment.
        /// </summary>
        private string ConvertTimeToTC(long lMilliseconds, bool bDropFrame, long lAdjustFrame, double dblFrameRate)
        {
            string rtn = null;
            if (bDropFrame)
            {
                rtn = IXVELIO.Util.VideoMaths.ConvertDropFrameToTimecode((long)(lMilliseconds / 1000.0 * dblFrameRate) + lAdjustFrame, dblFrameRate);
            }
            else
            {
                rtn = IXVELIO.Util.VideoMaths.ConvertNonDropFrameToTimeCode((long)(lMilliseconds / 1000.0 * dblFrameRate) + lAdjustFrame, dblFrameRate);
            }
            return rtn;
        }

        /// <summary>
        /// Update the Time Code of the Subtitle
        /// </summary>
        public void UpdateSubtitle(int iOriginalIndex, int iRowIndex, string sActualStart, string sActualEnd, string sOffsetStart, string sOffsetEnd, string sText)
        {
            // Writes one edit into the paragraph at iOriginalIndex and the grid row at iRowIndex.
            // The sActual values have the start offset removed, the sOffset values are what the
            // grid shows. With useTCRtimecode the strings are stored as given, nulls included;
            // otherwise each non-null value is converted to milliseconds and to a timecode
            // adjusted by the frame at position 0, and a null value leaves that field unchanged.
            ApplicationSettings.AppSettings appSettings = ApplicationSettings.SettingsManagerBase<ApplicationSettings.AppSettingsManager, ApplicationSettings.AppSettings>.Instance.data;
            Dorvorio.SubtitleEdit.Logic.Paragraph p = this.m_subtitles.Paragraphs[iOriginalIndex];
            if (appSettings.subtitle.useTCRtimecode)
            {
                p.StartTC = sActualStart;
                p.EndTC = sActualEnd;
                p.OffsetStartTC = sOffsetStart;
                p.OffsetEndTC = sOffsetEnd;
            }
            else
            {
                double dblFrameRate = axPlayerController.FrameRate;
                bool bDropFrame = axPlayerController.isDropFrame;
                string sStartTC = null;
                int iCTCTrack = axPlayerController.timeCodeTrack;
                axPlayerController.GetTimeCodeString(iCTCTrack, 0, ref sStartTC, false);
                long lStartFrame = IXVELIO.Util.VideoMaths.ConvertTimeCodeToFrame(sStartTC, dblFrameRate, bDropFrame);
                long lMilliSecs;
                if (sActualStart != null)
                {
                    lMilliSecs = TimeToMs(sActualStart);
                    p.StartTime = new Dorvorio.SubtitleEdit.Logic.TimeCode(lMilliSecs);
                    p.StartTC = ConvertTimeToTC(lMilliSecs, bDropFrame, lStartFrame, dblFrameRate);
                }
                if (sActualEnd != null)
                {
                    lMilliSecs = TimeToMs(sActualEnd);
                    p.EndTime = new Dorvorio.SubtitleEdit.Logic.TimeCode(lMilliSecs);
                    p.EndTC = ConvertTimeToTC(lMilliSecs, bDropFrame, lStartFrame, dblFrameRate);
                }
                if (sOffsetStart != null)
                {
                    lMilliSecs = TimeToMs(sOffsetStart);
                    p.OffsetStartTime = new Dorvorio.SubtitleEdit.Logic.TimeCode(lMilliSecs);
                    p.OffsetStartTC = ConvertTimeToTC(lMilliSecs, bDropFrame, lStartFrame, dblFrameRate);
                }
                if (sOffsetEnd != null)
                {
                    lMilliSecs = TimeToMs(sOffsetEnd);
                    p.OffsetEndTime = new Dorvorio.SubtitleEdit.Logic.TimeCode(lMilliSecs);
                    p.OffsetEndTC = ConvertTimeToTC(lMilliSecs, bDropFrame, lStartFrame, dblFrameRate);
                }
            }
            // The text is copied into every positioning entry too, so all rows built from this
            // paragraph carry it.
            p.Text = sText;
            if (p.properties != null)
            foreach (PositionAndStyle ps in p.properties)
            {
                ps.Text = sText;
            }
            // The row shows the offset values, as the user entered them.
            m_subtitleRows[iRowIndex].SubtitleText = sText;
            m_subtitleRows[iRowIndex].TimeIn = sOffsetStart;
            m_subtitleRows[iRowIndex].TimeOut = sOffsetEnd;
            // Both flags are raised: the file needs saving and the player's track needs reloading.
            RequireSave = true;
            RequireApplyChanges = true;
        }

        /// <summary>
        /// Splits on ':', ';' or ',' and adds the fourth field as milliseconds, e.g. 00:01:05,250
        /// gives (60 + 5) × 1000 + 250 = 65250.
        /// </summary>
        private long TimeToMs(string sTimeToConvert)
        {
            string[] sTimeComponents = sTimeToConvert.Split(new char[] { ';', ':', ',' });

            long lHours = System.Convert.ToInt16(sTimeComponents[0]);
            long lMins = System.Convert.ToInt16(sTimeComponents[1]);
            long lSecs = System.Convert.ToInt16(sTimeComponents[2]);
            long lFrames = System.Convert.ToInt16(sTimeComponents[3]);
            long lMilliseconds = ((((lHours * 3600) + (lMins * 60) + lSecs) * 1000) + lFrames);
            return lMilliseconds;
        }

        // For calculating the offsetted milliseconds *** NOTE ***
        // Required when timing information needs to be saved to the original
        // subtitle file
        private string UpdateTimeWithOffset(string sTimeToConvert)
        {
            // Used when TCR timecodes are off: removes the configured start offset in
            // milliseconds. A time-type offset is used directly; a timecode-type offset is
            // converted to frames, negated when isNegative, and then to estimated milliseconds.
            // E.g. 00:01:05,250 with a 5000 ms offset gives 00:01:00,250.
            ApplicationSettings.AppSettings appSettings = ApplicationSettings.SettingsManagerBase<ApplicationSettings.AppSettingsManager, ApplicationSettings.AppSettings>.Instance.data;

            double dblFrameRate = axPlayerController.FrameRate;
            bool bDropFrame = axPlayerController.isDropFrame;
            // get the time code offset in milliseconds
            long lOffsetMS = 0;
            if (appSettings.subtitle.startOffsetType == ApplicationSettings.AppSettings.Subtitle.StartOffsetType.Time)
            {
                lOffsetMS = appSettings.subtitle.startOffset;
            }
            else
            {
                long lAbsoluteTCInFrames = IXVELIO.Util.VideoMaths.ConvertTimeToFrame(appSettings.subtitle.startOffsetTimecode.hour, appSettings.subtitle.startOffsetTimecode.min, appSettings.subtitle.startOffsetTimecode.sec, appSettings.subtitle.startOffsetTimecode.frame, bDropFrame, dblFrameRate);
                if (appSettings.subtitle.startOffsetTimecode.isNegative)
                {
                    lAbsoluteTCInFrames = -lAbsoluteTCInFrames;
                }
                lOffsetMS = (long)(lAbsoluteTCInFrames / dblFrameRate * 1000.0); // gives estimated ms
            }

            // calculate new time in/out milliseconds and convert to time code string
            TimeSpan ts = TimeSpan.FromMilliseconds((double)(TimeToMs(sTimeToConvert) - lOffsetMS));
            // The output puts a comma before a 3-digit millisecond field, the form TimeToMs reads
            // back.
            return string.Format("{0:D2}:{1:D2}:{2:D2},{3:D3}", ts.Hours, ts.Minutes, ts.Seconds, ts.Milliseconds);
        }


        // for calculating the offsetted timecode *** NOTE ***
        // Required when timing information needs to be saved to the original
        // subtitle file
        private string UpdateWithOffset(string sTimeToConvert)
        {
            // Maps a displayed timecode to the stored one by subtracting the start offset and the
            // frame of the timecode at position 0, then formats the frame count through the
            // player's timecode track.
            ApplicationSettings.AppSettings appSettings = ApplicationSettings.SettingsManagerBase<ApplicationSettings.AppSettingsManager, ApplicationSettings.AppSettings>.Instance.data;

            // Refactor new logic - regards TCR as FrameRate time instead of program frame rate
            if (!appSettings.subtitle.useTCRtimecode)
            {
                return UpdateTimeWithOffset(sTimeToConvert);
            }
            double dblFrameRate = axPlayerController.FrameRate;
            bool bDropFrame = axPlayerController.isDropFrame;

            long lOffset = 0;
            string[] sTimeComponents = sTimeToConvert.Split(new char[] { ';', ':' });
            long lOffsetInFrames;
            string sStartTC = null;
            int iCTCTrack = axPlayerController.timeCodeTrack;
            axPlayerController.GetTimeCodeString(iCTCTrack, 0, ref sStartTC, false);
            long lStartFrame = IXVELIO.Util.VideoMaths.ConvertTimeCodeToFrame(sStartTC, dblFrameRate, bDropFrame);

            if (appSettings.subtitle.startOffsetType == ApplicationSettings.AppSettings.Subtitle.StartOffsetType.Time)
            {
                lOffset = appSettings.subtitle.startOffset;
                // Above the SMPTE 12M frame-rate limit the frame field is read at half the rate
                // and the resulting count doubled. The millisecond offset then becomes frames,
                // e.g. 2000 ms at 25 fps is 50 frames, and is subtracted with the start frame.
                lOffsetInFrames = IXVELIO.Util.SMPTE12M.ConvertTimeStringToFrame(sTimeComponents, dblFrameRate > IXVELIO.Util.SMPTE12M.SMPTE12M_FRAMERATE_LIMIT ? dblFrameRate/2 : dblFrameRate, bDropFrame);
                if (dblFrameRate > IXVELIO.Util.SMPTE12M.SMPTE12M_FRAMERATE_LIMIT)
                {
                    lOffsetInFrames *= 2;
                }
                lOffsetInFrames -= ((long)(lOffset / 1000.0 * dblFrameRate) + lStartFrame); // (frames) = (ms / 1000) * (frames/s)
            }
            else
            {
                // Timecode-type offset: converted to frames, negated when isNegative, and
                // subtracted together with the start frame.
                long lAbsoluteTCInFrames = IXVELIO.Util.VideoMaths.ConvertTimeToFrame(appSettings.subtitle.startOffsetTimecode.hour, appSettings.subtitle.startOffsetTimecode.min, appSettings.subtitle.startOffsetTimecode.sec, appSettings.subtitle.startOffsetTimecode.frame, bDropFrame, dblFrameRate);
                if (appSettings.subtitle.startOffsetTimecode.isNegative)
                {
                    lAbsoluteTCInFrames = -lAbsoluteTCInFrames;
                }
                lOffsetInFrames = IXVELIO.Util.VideoMaths.ConvertTimeToFrame(System.Convert.ToInt16(sTimeComponents[0]), System.Convert.ToInt16(sTimeComponents[1]), System.Convert.ToInt16(sTimeComponents[2]), System.Convert.ToInt16(sTimeComponents[3]), bDropFrame, dblFrameRate);
                lOffsetInFrames -= (lAbsoluteTCInFrames + lStartFrame);
            }

            String sOffsettedTimecode = null;
            axPlayerController.GetTimeCodeString(iCTCTrack, lOffsetInFrames, ref sOffsettedTimecode, false);
            return sOffsettedTimecode;
        }

        /// <summary>
        /// Runs when a cell edit ends. Only edits opened through EditCell, which set Edit, are
        /// handled; a commit takes the in time, out time and text from the row with the edited
        /// column's TextBox value in its place, and any other action just makes the grid read-only
        /// again.
        /// </summary>
        private void GridSubtitles_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (Edit)
            {
                Edit = false;
                if (e.EditAction == DataGridEditAction.Commit)
                {
                    string sFilename = m_subtitles.FileName;
                    // The grid index equals the list index because m_subtitleRows is the grid
                    // source.
                    int iRowIndex = e.Row.GetIndex();
                    SubtitleRow row = this.m_subtitleRows[iRowIndex];
                    m_iEditedOriginalIndex = m_subtitleRows[iRowIndex].iOriginalIndex;
                    string sTimeIn = row.TimeIn;
                    if (e.Column.DisplayIndex == 1) //In Time Code column
                    {
                        sTimeIn = ((TextBox)e.EditingElement).Text;
                    }
                    string sTimeOut = row.TimeOut;
                    if (e.Column.DisplayIndex == 2) //Out Time Code column
                    {
                        sTimeOut = ((TextBox)e.EditingElement).Text;
                    }
                    // The placeholder becomes null so ChangeSubtitles neither validates nor writes
                    // that side.
                    if (sTimeIn == INVALID)
                    {
                        sTimeIn = null;
                    }
                    if (sTimeOut == INVALID)
                    {
                        sTimeOut = null;
                    }
                    string sText = row.SubtitleText;
                    if (e.Column.DisplayIndex == 4)
                    {
                        sText = ((TextBox)e.EditingElement).Text;
                    }
                    ChangeSubtitles(sFilename, m_iEditedOriginalIndex, iRowIndex, sTimeIn, sTimeOut, sText);
                    // Highlight rows again if search criteria
                    string sSearch = tbSearch.Text.Trim();
                    // Reapplied without scrolling so the edited text is marked again for the
                    // current search.
                    SearchValue(sSearch, false);

                }

                // Read-only is restored for committed and cancelled edits alike.
                GridSubtitles.IsReadOnly = true;
            }
        }

        /// <summary>
        /// Validates and then writes an edit. Each non-null timecode is split on ':', ';' or ','
        /// and must be numeric; only the first failing side is reported, and nothing is written
        /// then. Valid values go to UpdateSubtitle both as shown and with the start offset removed
        /// by UpdateWithOffset.
        /// </summary>
        private void ChangeSubtitles(
                string sFilename, 
                int iOriginalIndex,
                int iRowIndex,
                string sOffsettedTCIn,
                string sOffsettedTCOut,
                string sText)
        {
            bool bChange = true;

            string[] sTimeComponentsIn = null;
            string[] sTimeComponentsOut = null;
            if (sOffsettedTCIn != null)
            {
                sTimeComponentsIn = sOffsettedTCIn.Split(new char[] { ';', ':', ',' });
            }
            if (sOffsettedTCOut != null)
            {
                sTimeComponentsOut = sOffsettedTCOut.Split(new char[] { ';', ':', ',' });
            }
            if (sTimeComponentsIn != null && IXVELIO.Util.VideoMaths.TCIsNumeric(sTimeComponentsIn) == false)
            {
                bChange = false;
                ShowError("The Time In value is in an invalid format!");
            }
            else if (sTimeComponentsOut != null && IXVELIO.Util.VideoMaths.TCIsNumeric(sTimeComponentsOut) == false)
            {
                bChange = false;
                ShowError("The Time Out value is in an invalid format!");
            }

            if (bChange)
            {
                UpdateSubtitle(
                    iOriginalIndex,
                    iRowIndex,
                    sOffsettedTCIn == null ? null : UpdateWithOffset(sOffsettedTCIn),
                    sOffsettedTCOut == null ? null : UpdateWithOffset(sOffsettedTCOut),
                    sOffsettedTCIn,
                    sOffsettedTCOut,
                    sText);
            }
        }


        /// <summary>
        /// Clears the edit-row mark, resets the offset editor and rebuilds from the same set with
        /// offset 0; bClearSearch false keeps the search.
        /// </summary>
        public void ReloadSubtitles(bool bClearSearch = true)
        {
            if (m_iCurrentEditRow.HasValue) 
                m_subtitleRows[m_iCurrentEditRow.Value].highlightEdit = false;
            ResetOffsets();
            SetSubtitles(this.m_subtitles, 0, bClearSearch);
        }

        /// <summary>
        /// Gives the user the chance to save edits to the outgoing set, then forgets all edit and
        /// selection state before loading the new one, always with offset 0 and a cleared search.
        /// </summary>
        public void LoadNewSubtitles(Dorvorio.SubtitleEdit.Logic.Subtitle subtitles, long iOffset)
        {
            AskToSaveChangesIfNecessary();
            RequireSave = false;
            RequireApplyChanges = false;
            m_iCurrentEditRow = null;
            m_iEditedOriginalIndex = -1;
            m_iSelectedIndex = -1;
            ResetOffsets();
            SetSubtitles(subtitles, 0, true);
        }


        /// <summary>
        /// Check and uncheck behave alike: raise AutoScrollEvent unless m_ManualSetAutoScroll
        /// suppresses it, then clear the flag.
        /// </summary>
        private void MenuItem_CheckedAutoScroll(object sender, RoutedEventArgs e)
        {
            if (!m_ManualSetAutoScroll)
            {
                OnAutoScroll(new EventArgs());
            }
            m_ManualSetAutoScroll = false;
        }

        private void MenuItem_UncheckedAutoScroll(object sender, RoutedEventArgs e)
        {
            if (!m_ManualSetAutoScroll)
            {
                OnAutoScroll(new EventArgs());
            }
            m_ManualSetAutoScroll = false;
        }

        /// <summary>
        /// Checks small and unchecks medium and large, so the three items behave as one choice; the
        /// medium and large variants follow the same pattern.
        /// </summary>
        public void CheckSmallFont()
        {
            CheckSmallFont(true);
            CheckMediumFont(false);
            CheckLargeFont(false);
        }

        /// <summary>
        /// The item sits at Items[0] of the font submenu at position iIndexFontSize; medium and
        /// large are at 1 and 2.
        /// </summary>
        public void CheckSmallFont(bool bChecked)
        {
            // Context menu
            ContextMenu cm = this.FindResource("anContextMenu") as ContextMenu;

            if (cm != null)
            {
                System.Windows.Controls.MenuItem menuSmallFont = (System.Windows.Controls.MenuItem)((System.Windows.Controls.MenuItem)cm.Items[iIndexFontSize]).Items[0];
                if (menuSmallFont != null)
                {
                    menuSmallFont.IsChecked = bChecked;
                }
            }
        }

        /// <summary>
        /// Keeps the menu consistent, then applies and stores size code 0. Unchecking the other
        /// items fires their Unchecked handlers, which only uncheck again.
        /// </summary>
        private void MenuItem_CheckedSmallFont(object sender, RoutedEventArgs e)
        {
            CheckSmallFont();
            SetGridFontSize(0);
        }

        /// <summary>
        /// Only clears the check mark; the font size stays until another size is chosen.
        /// </summary>
        private void MenuItem_UncheckedSmallFont(object sender, RoutedEventArgs e)
        {
            CheckSmallFont(false);
        }

        public void CheckMediumFont()
        {
            CheckMediumFont(true);
            CheckSmallFont(false);
            CheckLargeFont(false);
        }

        public void CheckMediumFont(bool bChecked)
        {
            // Context menu
            ContextMenu cm = this.FindResource("anContextMenu") as ContextMenu;

            if (cm != null)
            {
                System.Windows.Controls.MenuItem menuMediumFont = (System.Windows.Controls.MenuItem)((System.Windows.Controls.MenuItem)cm.Items[iIndexFontSize]).Items[1];

                if (menuMediumFont != null)
                {
                    menuMediumFont.IsChecked = bChecked;
                }
            }
        }

        private void MenuItem_CheckedMediumFont(object sender, RoutedEventArgs e)
        {
            CheckMediumFont();
            SetGridFontSize(1);
        }

        private void MenuItem_UncheckedMediumFont(object sender, RoutedEventArgs e)
        {
            CheckMediumFont(false);
        }

        public void CheckLargeFont()
        {
            CheckLargeFont(true);
            CheckSmallFont(false);
            CheckMediumFont(false);
        }

        public void CheckLargeFont(bool bChecked)
        {
            // Context menu
            ContextMenu cm = this.FindResource("anContextMenu") as ContextMenu;

            if (cm != null)
            {
                System.Windows.Controls.MenuItem menuLargeFont = (System.Windows.Controls.MenuItem)((System.Windows.Controls.MenuItem)cm.Items[iIndexFontSize]).Items[2];

                if (menuLargeFont != null)
                {
                    menuLargeFont.IsChecked = bChecked;
                }
            }
        }

        private void MenuItem_CheckedLargeFont(object sender, RoutedEventArgs e)
        {
            CheckLargeFont();
            SetGridFontSize(2);
        }

        private void MenuItem_UncheckedLargeFont(object sender, RoutedEventArgs e)
        {
            CheckLargeFont(false);
        }

        /// <summary>
        /// Moves the highlightEdit mark to iRowNumber. A negative row, e.g. -1 from IndexOf with
        /// nothing selected, still clears the old mark but restores the previous index, so
        /// m_iCurrentEditRow keeps pointing at that row.
        /// </summary>
        private void SetNewEditRowNumber(int iRowNumber)
        {
            int? iPrevEditRow = m_iCurrentEditRow;

            // unhighlight existing edit row
            if (m_iCurrentEditRow.HasValue && m_iCurrentEditRow != -1) // note.. "-1" indicates to ignore unhighlight
                m_subtitleRows[m_iCurrentEditRow.Value].highlightEdit = false;

            m_iCurrentEditRow = iRowNumber;

            // highlight new edit row
            if (m_iCurrentEditRow > -1)
                m_subtitleRows[m_iCurrentEditRow.Value].highlightEdit = true;
            else
                m_iCurrentEditRow = iPrevEditRow;
        }

        /// <summary>
        /// Linear search for the first grid row whose iOriginalIndex matches; -1 when none does.
        /// </summary>
        private int GetGridRowIndexFromOriginalRowIndex(int iOriginalIndex)
        {
            int iOriginalRowIndex = 0;
            bool bFound = false;
            while (iOriginalRowIndex < m_subtitleRows.Count && !bFound)
            {
                if (m_subtitleRows[iOriginalRowIndex].iOriginalIndex == iOriginalIndex)
                {
                    bFound = true;
                }
                else
                {
                    iOriginalRowIndex++;
                }
            }
            if (bFound)
            {
                return iOriginalRowIndex;
            }
            else
            {
                return -1;
            }
        }

        /// <summary>
        /// For EBU STL sets only: the selected row becomes the edit row and any pending edited
        /// original index is dropped.
        /// </summary>
        private void GridSubtitles_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (IsEBUSTL())
            {
                m_iEditedOriginalIndex = -1;
                SetNewEditRowNumber(this.GridSubtitles.Items.IndexOf(this.GridSubtitles.SelectedItem));
                if (this.GridSubtitles.SelectedIndex == -1)
                {
                    // selected row may have been deleted
                    // This is workaround from MS bug on DataGrid control for SelectedIndex Change
                    if (m_iSelectedIndex > -1)
                    {
                        // Finds the previously selected row by its original index, since the
                        // rebuilt list can order rows differently, and moves focus on from its
                        // container.
                        int iRow = GetGridRowIndexFromOriginalRowIndex(m_iSelectedIndex);
                        if (iRow > -1)
                        {
                            this.GridSubtitles.UpdateLayout();
                            DataGridRow rw = (DataGridRow)GridSubtitles.ItemContainerGenerator.ContainerFromIndex(iRow);
                            if (rw != null)
                            { 
                                rw.MoveFocus(new TraversalRequest(FocusNavigationDirection.Next));
                            }
                        }
                    }
                    // Stored as an original index, not a grid index.
                    m_iSelectedIndex = -1;
                }
                else
                {
                    m_iSelectedIndex = ((SubtitleRow)this.GridSubtitles.SelectedItem).iOriginalIndex;
                }
            }
        }

        private void MenuItemSave_Click(object sender, RoutedEventArgs e)
        {
            SaveChanges();
        }

        /// <summary>
        /// The empty Background-priority Invoke lets pending rendering run first, so the wait
        /// message is on screen before the blocking save. Playback is paused around the write and
        /// resumed afterwards.
        /// </summary>
        private void SaveChanges()
        {
            string sFilename = m_subtitles.FileName;

            waitMsgType = WaitMessageType.SAVE_CHANGES;
            DisplayWaitMessage = true;
            this.Dispatcher.Invoke(delegate { }, DispatcherPriority.Background);
            Pause();
            SaveSubtitles(sFilename, m_subtitles);
            Resume();
            DisplayWaitMessage = false;
        }


        private void MenuItemSaveAs_Click(object sender, RoutedEventArgs e)
        {
            SaveAs();
        }

        /// <summary>
        /// Copies the current file to the chosen path first, keeping everything the save does not
        /// rewrite, then updates the copy. Playback resumes whether or not a file was chosen and
        /// whether or not the save worked.
        /// </summary>
        private void SaveAs()
        {
            string sFilename = m_subtitles.FileName;
            this.Dispatcher.Invoke(delegate { }, DispatcherPriority.Background);
            Pause();

            Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();
            dlg.Filter = "EBU STL files|*.stl|All files (*.*)|*.*";
            dlg.FilterIndex = 0;
            dlg.RestoreDirectory = true;
            if (dlg.ShowDialogWithoutException(null) == true)
            {
                try
                {
                    waitMsgType = WaitMessageType.SAVE_CHANGES;
                    DisplayWaitMessage = true;
                    // File.Copy with overwrite replaces an existing file at the target path.
                    System.IO.File.Copy(sFilename, dlg.FileName, true);
                    SaveSubtitles(dlg.FileName, m_subtitles);
                    DisplayWaitMessage = false;
                }
                catch (Exception)
                {
                    DisplayWaitMessage = false;
                    ShowError("Could not save the subtitles file " + dlg.FileName + ". Please check the file is not locked by another application.");
                }
            }

            Resume();
        }

        /// <summary>
        /// Subtracts the millisecond offset converted to frames and lAdjustFrame, then formats on
        /// the player's timecode track; e.g. frame 900 with a 2000 ms offset at 25 fps and no
        /// adjustment gives frame 850.
        /// </summary>
        private string TimeOffsettedTimeCode(string sTC, double dblFrameRate, long lOffset, long lAdjustFrame)
        {
            long lOffsetInFrame = IXVELIO.Util.VideoMaths.ConvertTimeCodeToFrame(sTC, dblFrameRate, axPlayerController.isDropFrame) - (long)(lOffset / 1000.0 * dblFrameRate) - lAdjustFrame;
            string sOffsetTimeCode = null;
            axPlayerController.GetTimeCodeString(axPlayerController.timeCodeTrack, lOffsetInFrame, ref sOffsetTimeCode, false);

            return sOffsetTimeCode;
        }

        /// <summary>
        /// Same as the time variant with the offset already given in frames.
        /// </summary>
        private string FrameOffsettedTimeCode(string sTC, double dblFrameRate, long lOffset, long lAdjustFrame)
        {
            long lOffsetInFrame = IXVELIO.Util.VideoMaths.ConvertTimeCodeToFrame(sTC, dblFrameRate, axPlayerController.isDropFrame) - lOffset - lAdjustFrame;
            string sOffsetTimeCode = null;
            axPlayerController.GetTimeCodeString(axPlayerController.timeCodeTrack, lOffsetInFrame, ref sOffsetTimeCode, false);

            return sOffsetTimeCode;
        }

        /// <summary>
        /// Builds the STL lines to save from paragraphs sorted by offset in time, then offset out
        /// time, with null values last. Paragraphs missing either offset timecode are skipped, and
        /// line numbers count from 0 over the written lines only. With AdjustTCToMatchVideo the
        /// offset and the frame at position 0 are removed from each timecode; otherwise the offset
        /// timecodes are written as they are.
        /// </summary>
        private List<SubtitleConverter.STLLine> CreateSubtitlesListWithTimedOffset(Dorvorio.SubtitleEdit.Logic.Subtitle subtitles, long lStartOffset, double dblFrameRate)
        {
            List<SubtitleConverter.STLLine> subs = new List<SubtitleConverter.STLLine>();

            List<Dorvorio.SubtitleEdit.Logic.Paragraph> sortedParas = subtitles.Paragraphs.OrderBy(o => o.OffsetStartTC == null)
                .ThenBy(o => o.OffsetEndTC == null).ThenBy(o => o.OffsetStartTC).ThenBy(o => o.OffsetEndTC).ToList();

            int iCurrentStubtitleNum = 0;
            string sStartTC = null;
            long lAdjustFrame = 0;
            ApplicationSettings.AppSettings appSettings = ApplicationSettings.SettingsManagerBase<ApplicationSettings.AppSettingsManager, ApplicationSettings.AppSettings>.Instance.data;
            axPlayerController.GetTimeCodeString(axPlayerController.timeCodeTrack, 0, ref sStartTC, false);
            lAdjustFrame = IXVELIO.Util.VideoMaths.ConvertTimeCodeToFrame(sStartTC, dblFrameRate, axPlayerController.isDropFrame);
            foreach (Dorvorio.SubtitleEdit.Logic.Paragraph paragraph in sortedParas)
            {
                if (paragraph.OffsetStartTC != null && paragraph.OffsetEndTC != null)
                {
                    SubtitleConverter.STLLine sub = new SubtitleConverter.STLLine();
                    sub.LineNumber = iCurrentStubtitleNum;
                    if (appSettings.subtitle.stlEditor.AdjustTCToMatchVideo)
                    {
                        sub.StartTimeCode = TimeOffsettedTimeCode(
                                                paragraph.OffsetStartTC, 
                                                dblFrameRate, 
                                                lStartOffset,
                                                lAdjustFrame);
                        sub.EndTimeCode = TimeOffsettedTimeCode(
                                                paragraph.OffsetEndTC, 
                                                dblFrameRate, 
                                                lStartOffset, 
                                                lAdjustFrame);

                    }
                    else
                    {
                        sub.StartTimeCode = paragraph.OffsetStartTC;
                        sub.EndTimeCode = paragraph.OffsetEndTC;
                    }

                    sub.Text = paragraph.Text;
                    subs.Add(sub);
                    iCurrentStubtitleNum++;
                }
            }
            return subs;
        }

        /// <summary>
        /// Frame-offset counterpart of the timed builder; this one writes a line for every
        /// paragraph without testing its offset timecodes for null.
        /// </summary>
        private List<SubtitleConverter.STLLine> CreateSubtitlesListWithFrameOffset(Dorvorio.SubtitleEdit.Logic.Subtitle subtitles, long lFrameOffset, double dblFrameRate)
        {
            List<SubtitleConverter.STLLine> subs = new List<SubtitleConverter.STLLine>();


            List<Dorvorio.SubtitleEdit.Logic.Paragraph> sortedParas = subtitles.Paragraphs.OrderBy(o => o.OffsetStartTC == null)
                .ThenBy(o => o.OffsetEndTC == null).ThenBy(o => o.OffsetStartTC).ThenBy(o => o.OffsetEndTC).ToList();

            int iCurrentStubtitleNum = 0;
            string sStartTC = null;
            long lAdjustFrame = 0;
            ApplicationSettings.AppSettings appSettings = ApplicationSettings.SettingsManagerBase<ApplicationSettings.AppSettingsManager, ApplicationSettings.AppSettings>.Instance.data;
            axPlayerController.GetTimeCodeString(axPlayerController.timeCodeTrack, 0, ref sStartTC, false);
            lAdjustFrame = IXVELIO.Util.VideoMaths.ConvertTimeCodeToFrame(sStartTC, dblFrameRate, axPlayerController.isDropFrame);
            foreach (Dorvorio.SubtitleEdit.Logic.Paragraph paragraph in sortedParas)
            {
                SubtitleConverter.STLLine sub = new SubtitleConverter.STLLine();
                sub.LineNumber = iCurrentStubtitleNum;
                if (appSettings.subtitle.stlEditor.AdjustTCToMatchVideo)
                {
                    sub.StartTimeCode = FrameOffsettedTimeCode(
                                            paragraph.OffsetStartTC, 
                                            dblFrameRate, 
                                            lFrameOffset,
                                            lAdjustFrame);
                    sub.EndTimeCode = FrameOffsettedTimeCode(
                                            paragraph.OffsetEndTC, 
                                            dblFrameRate, 
                                            lFrameOffset,
                                            lAdjustFrame); 
                }
                else
                {
                    sub.StartTimeCode = paragraph.OffsetStartTC;
                    sub.EndTimeCode = paragraph.OffsetEndTC;
                }

                sub.Text = paragraph.Text;
                subs.Add(sub);
                iCurrentStubtitleNum++;
            }
            return subs;
        }

        /// <summary>
        /// Writes the timed-offset lines into the opened STL file object and returns whether that
        /// succeeded.
        /// </summary>
        public bool UpdateSubtitlesWithTimeOffset(SubtitleConverter.EBUSTL ebuFile, Dorvorio.SubtitleEdit.Logic.Subtitle subtitles, long lStartOffset, double dblFrameRate)
        {
            List<STLLine> stlSubList;
            stlSubList = CreateSubtitlesListWithTimedOffset(subtitles, lStartOffset, dblFrameRate);
            return ebuFile.UpdateSubtitles(stlSubList);
        }

        public bool UpdateSubtitlesWithFrameOffset(SubtitleConverter.EBUSTL ebuFile, Dorvorio.SubtitleEdit.Logic.Subtitle subtitles, long lFrames, double dblFrameRate)
        {
            List<STLLine> stlSubList;
            stlSubList = CreateSubtitlesListWithFrameOffset(subtitles, lFrames, dblFrameRate);
            return ebuFile.UpdateSubtitles(stlSubList);
        }

        /// <summary>
        /// Saves only when ValidateSubtitles passes; otherwise an error has been shown and nothing
        /// is written or applied.
        /// </summary>
        private void SaveSubtitles(string sFilename, Dorvorio.SubtitleEdit.Logic.Subtitle subtitles)
        {
            if (ValidateSubtitles(subtitles))
            {
                    // Update the file only with the subtitle text.
                    // Setting the file better keeps the header intact
                    SubtitleConverter.EBUSTL ebuFile = new EBUSTL(sFilename);

                    bool bUpdatedOk = false;
                    AppSettings appSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                    // A time-type start offset is passed in milliseconds; a timecode-type one
                    // becomes a signed frame count, and the player's subtitle offset is then
                    // recomputed from the set.
                    if (appSettings.subtitle.startOffsetType == ApplicationSettings.AppSettings.Subtitle.StartOffsetType.Time)
                    {
                        bUpdatedOk = UpdateSubtitlesWithTimeOffset(ebuFile, subtitles, appSettings.subtitle.startOffset, axPlayerController.FrameRate);
                    }
                    else
                    {
                        // Calculate the equivalent number of frames from total offset
                        long lAbsoluteTCInFrames = IXVELIO.Util.VideoMaths.ConvertTimeToFrame(appSettings.subtitle.startOffsetTimecode.hour, appSettings.subtitle.startOffsetTimecode.min, appSettings.subtitle.startOffsetTimecode.sec, appSettings.subtitle.startOffsetTimecode.frame, axPlayerController.isDropFrame, axPlayerController.FrameRate);
                        if (appSettings.subtitle.startOffsetTimecode.isNegative)
                        {
                            lAbsoluteTCInFrames = -lAbsoluteTCInFrames;
                        }

                        bUpdatedOk = UpdateSubtitlesWithFrameOffset(ebuFile, subtitles, lAbsoluteTCInFrames, axPlayerController.FrameRate);
                        //update tc splicer if this subtitle is primary subtitle
                        double dblTotalOffsetInMillsec = axPlayerController.GetOffsetFromTC(subtitles);
                        axPlayerController.UpdateSubtitlesWithOffset(subtitles, dblTotalOffsetInMillsec, true);
                    }

                    if (!bUpdatedOk)
                    {
                        ShowError("Could not save the subtitles file " + sFilename + ". Please check the file exists or is not locked by another application.");
                    }
                    else
                    {
                        // On success the rows are rebuilt from the saved data, keeping the search.
                        RequireSave = false;
                        ReloadSubtitles(false);
                    }
                    // Reloads the player's track whether or not the file write succeeded, provided
                    // validation passed.
                    ApplySubtitleChanges(subtitles);
            }
        }

        /// <summary>
        /// Checks paragraphs in StartTC order and stops at the first failure, showing one combined
        /// message: an out time earlier than the in time by string comparison, and text longer than
        /// EBUSTL.MAX_TEXTLEN, separated by a blank line when both apply.
        /// </summary>
        private bool ValidateSubtitles(Dorvorio.SubtitleEdit.Logic.Subtitle subtitles)
        {
            bool rtn = true;

            List<SubtitleConverter.STLLine> subs = new List<STLLine>();
            string error;

            List<Dorvorio.SubtitleEdit.Logic.Paragraph> sortedParas = subtitles.Paragraphs.OrderBy(o => o.StartTC == null)
                .ThenBy(o => o.EndTC == null).ThenBy(o => o.StartTC).ThenBy(o => o.EndTC).ToList();

            int iCurrentStubtitleNum = 1;
            foreach (Dorvorio.SubtitleEdit.Logic.Paragraph paragraph in sortedParas)
            {
                error = "";
                // string.Compare compares the whole timecode strings as text, culture-aware by
                // default.
                if (string.Compare(paragraph.StartTC, paragraph.EndTC) > 0)
                {
                    error = "The time out of " + paragraph.EndTC + " must not be earlier than the time in of " + paragraph.StartTC;
                    rtn = false;
                }
                if (paragraph.Text.Length > EBUSTL.MAX_TEXTLEN)
                {
                    if (error != "")
                    {
                        error += "\n\n";
                    }
                    error += "The entered text '" + paragraph.Text + "' exceeds the maximum length of " + EBUSTL.MAX_TEXTLEN.ToString() + " characters.";
                    rtn = false;
                }
                if (rtn == false)
                {

                    ShowError(error);
                    break;
                }
                iCurrentStubtitleNum++;
            }

            return rtn;
        }

        /// <summary>
        /// Messages are shown only in GUI mode; otherwise errors pass without notice.
        /// </summary>
        private void ShowError(string sError)
        {
            if (CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance(null, false, null).isGUIMode())
            {
                MessageBox.Show(sError, ApplicationSettings.Config.ProductName);
            }
        }

        /// <summary>
        /// Play state and position captured by Pause; Resume reads the state.
        /// </summary>
        private long m_lState;
        private long m_lPosition;

        /// <summary>
        /// The one-second sleep runs on the calling thread, so the UI does not respond during it.
        /// </summary>
        private void Pause()
        {
            m_lState = (int)axPlayerController.playState;
            m_lPosition = axPlayerController.currentPosition;
            axPlayerController.Pause();
            System.Threading.Thread.Sleep(1000); // give Curio time to close file pointer.
        }

        /// <summary>
        /// Restarts playback only if the state saved by Pause was above 2, then returns focus to
        /// the viewer.
        /// </summary>
        private void Resume()
        {
            if (m_lState > 2)
            {
                axPlayerController.Play(1, 1, false);
            }
            this.Focus();
        }

        /// <summary>
        /// Validated by the controller first; the wait message is forced onto the screen before the
        /// player is paused and the track reloaded, and the rows are rebuilt with the search
        /// cleared only if the apply worked.
        /// </summary>
        private void MenuItemApplyChanges_Click(object sender, RoutedEventArgs e)
        {
            if (axPlayerController != null)
            {
                if (axPlayerController.subtitles.ValidateEditedSTLSubtitles(m_subtitles))
                {
                    waitMsgType = WaitMessageType.APPLY_CHANGES;
                    DisplayWaitMessage = true;
                    this.Dispatcher.Invoke(delegate { }, DispatcherPriority.Background);
                    // Apply Changes
                    Pause();
                    if (ApplySubtitleChanges(m_subtitles))
                    {
                        ReloadSubtitles();
                    }
                    DisplayWaitMessage = false;
                    Resume();
                }
            }
        }

        /// <summary>
        /// Does nothing and returns true when no change is pending. Otherwise the set is written to
        /// a uniquely named temporary AST file, the current subtitle track is deleted by its Track_
        /// name and replaced from that file, and the selected track number restored. Any exception
        /// returns false and keeps RequireApplyChanges set, so the apply can be tried again.
        /// </summary>
        private bool ApplySubtitleChanges(Dorvorio.SubtitleEdit.Logic.Subtitle subtitles)
        {
            bool rtn = true;

            if (RequireApplyChanges)
            {
                // create a temporary ast file of the subtitles data & use this to overwrite the existing track

                string sTempFilename = IXVELIO.Util.FileUtil.GenerateUniqueTempFilename("ast");
                try
                {
                    SubtitleConverter.Converters.ASTFileWriter writeAST = new SubtitleConverter.Converters.ASTFileWriter(sTempFilename);
                    int iTrack = axPlayerController.SubtitleTrack;
                    writeAST.ConvertToAST(subtitles, iTrack, false);

                    // delete track from Curio & reload from temp file
                    axPlayerController.DeleteSubtitleTrack("Track_" + iTrack.ToString());
                    axPlayerController.AddSubtitleTrack(sTempFilename);

                    axPlayerController.SubtitleTrack = iTrack;

                    // Reset current position to force subtitle redraw
                    axPlayerController.currentPosition = axPlayerController.currentPosition;

                    // The temporary file is removed only on the success path.
                    RequireApplyChanges = false;
                    System.IO.File.Delete(sTempFilename);
                }
                catch (Exception)
                {
                    rtn = false;
                }
            }
            return rtn;
        }

        /// <summary>
        /// Lets an outside caller report that changes reached the player; only success clears the
        /// flag.
        /// </summary>
        public void ChangesApplied(bool bSuccess)
        {
            if (bSuccess)
            {
                RequireApplyChanges = false;
            }
        }

        /// <summary>
        /// Makes this viewer active and records its number as the controller's subtitle number.
        /// </summary>
        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            SetActive();
            axPlayerController.subtitles.subtitleNumber = windowNumber;
        }

        /// <summary>
        /// Records the window as active on the controller, then raises SetActiveEvent synchronously
        /// through the application's dispatcher, so handlers run on the UI thread even when this is
        /// called from another thread.
        /// </summary>
        public void SetActive()
        {
            axPlayerController.subtitles.currentActiveWindow = windowNumber;
            Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    OnSetActive(new SetActiveArgs() { iActiveWindow = windowNumber });
                }));
        }

        /// <summary>
        /// The set-active item's check mark is the inverse of bEnabled; the change is made on the
        /// UI thread through the application dispatcher.
        /// </summary>
        public void EnableActiveMenu(bool bEnabled)
        {
            ContextMenu cm = this.FindResource("anContextMenu") as ContextMenu;
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                // 'Check' menu item on (for active window & vice versa)
                (cm.Items[iIndexSetActive] as MenuItem).IsChecked = !bEnabled;
            }));
        }

        /// <summary>
        /// The adjust-to-video choice is saved to the application settings at once; the STL line
        /// builders read it on the next save.
        /// </summary>
        private void AdjustTCMenuItem_Unchecked(object sender, RoutedEventArgs e)
        {
            AppSettings appSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
            appSettings.subtitle.stlEditor.AdjustTCToMatchVideo = false;
            appSettings.Save();
        }

        private void AdjustTCMenuItem_Checked(object sender, RoutedEventArgs e)
        {
            AppSettings appSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
            appSettings.subtitle.stlEditor.AdjustTCToMatchVideo = true;
            appSettings.Save();
        }

        /// <summary>
        /// Re-validates flagged rows when the controller reports a new total frame count: a flag is
        /// cleared once its frame number is known and within the total, whichever check set it. The
        /// invalid-row count drops per fully cleared row so the scan can stop early; e.g. three
        /// flagged rows of which two clear leave m_iInvalidRowCount at 1.
        /// </summary>
        private void AxPlayerController_PropertyChanged_TotalFrames(object sender, PropertyChangedEventArgs e)
        {
            // not required for most subtitle rows
            if (m_iInvalidRowCount == 0)
            {
                return;
            }
            if (e.PropertyName != "totalFrames")
            {
                return;
            }
            List<SubtitleRow> setOfRows = m_subtitleRows;
            if (setOfRows == null)
            {
                return;
            }
            int total = setOfRows.Count;
            if (total == 0)
            {
                return;
            }
            long lPlayerTotalFrames = axPlayerController.totalFrames;
            int iMatched = m_iInvalidRowCount;
            for (int i = 0; i < total; i++)
            {
                SubtitleRow row = setOfRows[i];
                bool bInvalidIn = row.invalidInTime;
                bool bInvalidOut = row.invalidOutTime;
                if (bInvalidIn || bInvalidOut)
                {
                    // A row whose frame number is null stays flagged.
                    if (bInvalidIn && (row.iFrameIn != null && row.iFrameIn <= lPlayerTotalFrames))
                    {
                        row.invalidInTime = false;
                        row.inTimeErrorMsg = null;
                        bInvalidIn = false;
                    }
                    if (bInvalidOut && (row.iFrameOut != null && row.iFrameOut <= lPlayerTotalFrames))
                    {
                        row.invalidOutTime = false;
                        row.outTimeErrorMsg = null;
                        bInvalidOut = false;
                    }
                    if (!bInvalidIn && !bInvalidOut)
                    {
                        iMatched--;
                        if (iMatched == 0)
                        {   // exit from processing if all found
                            break;
                        }
                    }
                }
            }
            m_iInvalidRowCount = iMatched;  // update records with new total
        }

        /// <summary>
        /// Syncs the adjust-timecode check mark with the settings and applies the saved font size;
        /// a size code outside 0 to 2 gets the 20-point font but no checked menu item.
        /// </summary>
        private void SubView_Loaded(object sender, RoutedEventArgs e)
        {
            ContextMenu cm = this.FindResource("anContextMenu") as ContextMenu;

            if (cm != null)
            {
                MenuItem menuSTLEditor = LogicalTreeHelper.FindLogicalNode(cm, "STLEditor") as MenuItem;
                MenuItem menuAdjustTC = LogicalTreeHelper.FindLogicalNode(menuSTLEditor, "menuAdjustTC") as MenuItem;
                if (menuAdjustTC != null)
                {
                    AppSettings appSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                    if (appSettings.subtitle.stlEditor.AdjustTCToMatchVideo)
                    {
                        menuAdjustTC.IsChecked = true;
                    }
                    else
                    {
                        menuAdjustTC.IsChecked = false;
                    }
                }
            }
            int iFontSize = settingsData.subtitlesViewer.fontSize;
            //check for font settings

            SetGridFontSize(iFontSize);
            switch (iFontSize)
            {
                case 0:
                    //Small
                    CheckSmallFont();
                    break;
                case 1:
                    //Medium
                    CheckMediumFont();
                    break;
                case 2:
                    //Large
                    CheckLargeFont();
                    break;
            }
        }

        #region Search
        /// <summary>
        /// Enter runs the search with scrolling to the first match.
        /// </summary>
        private void tbSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                string sMatchValue = tbSearch.Text.Trim();
                SearchValue(sMatchValue, true);
            }
        }
        /// <summary>
        /// Counts matches row by row, case-insensitively, and numbers them consecutively across the
        /// grid: e.g. a row with 2 matches followed by a row with 1 gives first/last numbers 1-2
        /// and 3-3, a total of 3, and only the first row's matchNumber set to 1. The first matching
        /// row saves the Autoscroll value and switches it off, so highlight changes stop scrolling
        /// the grid away from the result.
        /// </summary>
        private void SearchValue(string sMatchValue, bool bScrollIntoView = true)
        {
            buttonNextMatch.IsEnabled = false;
            buttonPrevMatch.IsEnabled = false;

            m_lTotalSearchMatches = 0;
            m_lCurrentMatchNumber = 0;
            m_iCurrentMatchRow = -1;
            int iIndex = 0;

            foreach (var item in GridSubtitles.Items)
            {
                var obj = item as SubtitlesViewer.SubtitleRow;
                var txt = obj.SubtitleText;

                string objName = null;

                if (txt != null)
                {
                    objName = txt.ToLower();
                }

                GridSubtitles.Columns[2].GetCellContent(obj);
                // The value is added to the total as this row's match count; a row with null text
                // counts as no match whatever is returned.
                long lCurrentMatches = IXVELIO.Util.strings.FindMatch(objName, sMatchValue.ToLower());

                if (txt != null && lCurrentMatches > 0)
                {
                    if (m_iCurrentMatchRow == -1)
                    {
                        // starting autoscroll (remember previous setting)
                        m_bPrevAutoScroll = this.Autoscroll;
                        this.Autoscroll = false;

                        // starting a search, this is the first match
                        m_iCurrentMatchRow = iIndex;
                        m_lCurrentMatchNumber = 1;
                        obj.matchNumber = 1;

                        if(bScrollIntoView)
                        {
                            GridSubtitles.ScrollIntoView(obj);
                        }
                    }
                    // The first match in this row is numbered one past the matches counted so far.
                    obj.firstMatchNumber = m_lTotalSearchMatches + 1;
                    m_lTotalSearchMatches += lCurrentMatches; 
                    // Next is offered only when there is more than one match; previous stays
                    // disabled until Next is used.
                    if (m_lTotalSearchMatches > 1)
                    {
                        buttonNextMatch.IsEnabled = true;
                    }
                    obj.searchText = sMatchValue;
                    obj.lastMatchNumber = m_lTotalSearchMatches;
                }
                else
                {
                    obj.searchText = null;
                    obj.firstMatchNumber = 0;
                    obj.lastMatchNumber = 0;
                    obj.matchNumber = 0;    
                }
                iIndex++;
            }
            // An empty search restores the Autoscroll value saved before searching; a non-empty
            // one with no match reports it in GUI mode.
            if (String.IsNullOrEmpty(sMatchValue))
            {
                if (m_bPrevAutoScroll != null)
                {
                    this.Autoscroll = (bool)m_bPrevAutoScroll;
                }
            }
            else if (m_lTotalSearchMatches == 0)
            {
                if (CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance(null, false, null).isGUIMode())
                {
                    MessageBox.Show("Cannot find " + sMatchValue, "Search Text", MessageBoxButton.OK, MessageBoxImage.Error);
                }
            }
        }

        /// <summary>
        /// Steps to the next match number and finds the first row, from the current one on, whose
        /// last match number reaches it. Moving to a new row zeroes the old row's matchNumber and
        /// counts the new one from 1; e.g. from match 2 in a row numbered 1-2, the next step lands
        /// on match 1 of the row numbered 3-3.
        /// </summary>
        private void NextMatchButton_Click(object sender, RoutedEventArgs e)
        {
            // starting autoscroll
            m_bPrevAutoScroll = this.Autoscroll;
            this.Autoscroll = false;

            m_lCurrentMatchNumber++;
            // At the last match Next is disabled; Previous becomes available after any step
            // forward.
            if (m_lTotalSearchMatches == m_lCurrentMatchNumber)
            {
                buttonNextMatch.IsEnabled = false;
            }
            buttonPrevMatch.IsEnabled = true;
            var currentObj = GridSubtitles.Items[m_iCurrentMatchRow] as SubtitlesViewer.SubtitleRow;

            bool bFoundMatch = false;
            for (int i = m_iCurrentMatchRow; i < GridSubtitles.Items.Count && !bFoundMatch; i++)
            {
                var obj = GridSubtitles.Items[i] as SubtitlesViewer.SubtitleRow;
                if (obj.lastMatchNumber >= m_lCurrentMatchNumber)
                {
                    if (m_iCurrentMatchRow != i)
                    {
                        currentObj.matchNumber = 0;
                    }
                    // On entering a new row its matchNumber was 0, so it becomes 1.
                    obj.matchNumber++;
                    m_iCurrentMatchRow = i;
                    bFoundMatch = true;
                    GridSubtitles.ScrollIntoView(obj);
                }
            }
        }

        /// <summary>
        /// Steps back and searches upward for the first row whose first match number is at or below
        /// the target. Entering an earlier row selects its last match, e.g. going back from the row
        /// numbered 3-3 to match 2 selects match 2 of the row numbered 1-2; staying in the same row
        /// just decrements matchNumber.
        /// </summary>
        private void PrevMatchButton_Click(object sender, RoutedEventArgs e)
        {
            // starting autoscroll
            m_bPrevAutoScroll = this.Autoscroll;
            this.Autoscroll = false;

            m_lCurrentMatchNumber--;
            if (m_lCurrentMatchNumber == 1)
            {
                buttonPrevMatch.IsEnabled = false;
            }
            buttonNextMatch.IsEnabled = true;
            var currentObj = GridSubtitles.Items[m_iCurrentMatchRow] as SubtitlesViewer.SubtitleRow;

            bool bFoundMatch = false;
            for (int i = m_iCurrentMatchRow; i >= 0 && !bFoundMatch; i--)
            {
                var obj = GridSubtitles.Items[i] as SubtitlesViewer.SubtitleRow;
                if ((obj.firstMatchNumber > 0) && (obj.firstMatchNumber <= m_lCurrentMatchNumber))
                {
                    if (m_iCurrentMatchRow != i)
                    {
                        currentObj.matchNumber = 0;
                        // lastMatchNumber - firstMatchNumber + 1 is the row's match count, so its
                        // last match becomes current.
                        obj.matchNumber = (int)(obj.lastMatchNumber - obj.firstMatchNumber + 1);
                    }
                    else
                    {
                        obj.matchNumber--;
                    }
                    m_iCurrentMatchRow = i;
                    bFoundMatch = true;
                    GridSubtitles.ScrollIntoView(obj);
                }
            }
        }

        /// <summary>
        /// Exports the rows in grid order as CSV with a header line; every field is quoted and only
        /// the text has its quotes doubled, e.g. He said "hi" is written as "He said ""hi""".
        /// Success and failure are reported only in GUI mode.
        /// </summary>
        private void MenuItemSaveCSV_Click(object sender, RoutedEventArgs e)
        {
            if (m_subtitleRows != null && m_subtitleRows.Count > 0)
            {
                Microsoft.Win32.SaveFileDialog dlg = new Microsoft.Win32.SaveFileDialog();

                dlg.Filter = "CSV file|*.csv|All files (*.*)|*.*";
                dlg.FilterIndex = 0;
                dlg.RestoreDirectory = true;
                if (dlg.ShowDialogWithoutException(null) == true)
                {
                    string sSaveAs = dlg.FileName;
                    try
                    {
                        // StreamWriter with Encoding.UTF8 writes a byte order mark at the start of
                        // the file.
                        using (StreamWriter stream = new StreamWriter(sSaveAs, false, System.Text.Encoding.UTF8))
                        {
                            stream.WriteLine("Time In,Time Out,Subtitle Text");
                            foreach (SubtitleRow row in m_subtitleRows)
                            {
                                stream.WriteLine("\"" + row.TimeIn + "\",\"" + row.TimeOut + "\",\"" + row.SubtitleText.Replace("\"", "\"\"") + "\"");
                            }
                        }
                        if (CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance(null, false, null).isGUIMode())
                        {
                            MessageBox.Show(String.Format(resources.Strings.SuccessSave, sSaveAs), "", MessageBoxButton.OK, MessageBoxImage.None);
                        }
                    }
                    catch (Exception)
                    {
                        if (CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance(null, false, null).isGUIMode())
                        {
                            MessageBox.Show(String.Format(resources.Strings.FailedSave, sSaveAs), "", MessageBoxButton.OK, MessageBoxImage.Error);
                        }
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Ctrl+C puts one line per selected row on the clipboard: in time, out time and text
        /// separated by spaces.
        /// </summary>
        private void GridSubtitles_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.C)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    // Copy proper TimeIn and TimeOut
                    DataGrid datagrid = sender as DataGrid;
                    if (datagrid != null && datagrid.SelectedItems != null)
                    {
                        System.Text.StringBuilder sBuilder = new System.Text.StringBuilder();
                        if (datagrid.SelectedItems.Count > 0)
                        {
                            foreach (var item in datagrid.SelectedItems)
                            {
                                var obj = item as SubtitlesViewer.SubtitleRow;
                                if (obj != null)
                                {
                                    sBuilder.Append(obj.TimeIn + " " + obj.TimeOut + " " + obj.SubtitleText);
                                    sBuilder.Append(Environment.NewLine);
                                }
                            }

                            Clipboard.SetText(sBuilder.ToString());
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Copies the offset editor state into the set's offsetSettings, which must not be null. A
        /// time-type offset keeps milliseconds and a zeroed timecode; a timecode-type offset sets
        /// milliseconds to 0 and stores the editor's timecode with negativeOffset as its sign. The
        /// set-level negativeOffset flag is cleared in both cases.
        /// </summary>
        private void SetSubtitleOffset(Dorvorio.SubtitleEdit.Logic.Subtitle subtitle)
        {
            if (subtitle != null)
            {
                //no negativeOffset
                subtitle.offsetSettings.negativeOffset = false;

                subtitle.offsetSettings.startOffsetTimecode =
                    new Dorvorio.SubtitleEdit.Logic.Subtitle.OffsetSettings.StartOffsetTimeCode()
                    {
                        frame = 0,
                        hour = 0,
                        isNegative = false,
                        min = 0,
                        sec = 0
                    };

                if (startOffsetType == Dorvorio.SubtitleEdit.Logic.Subtitle.OffsetSettings.StartOffsetType.TIME)
                {
                    subtitle.offsetSettings.startOffsetType = Dorvorio.SubtitleEdit.Logic.Subtitle.OffsetSettings.StartOffsetType.TIME;
                    subtitle.offsetSettings.startOffset = startOffset;
                }
                else
                {
                    subtitle.offsetSettings.startOffsetType = Dorvorio.SubtitleEdit.Logic.Subtitle.OffsetSettings.StartOffsetType.TIMECODE;
                    subtitle.offsetSettings.startOffset = 0;
                    subtitle.offsetSettings.startOffsetTimecode =
                        new Dorvorio.SubtitleEdit.Logic.Subtitle.OffsetSettings.StartOffsetTimeCode()
                        {
                            frame = startOffsetTimecode.frame,
                            hour = startOffsetTimecode.hour,
                            isNegative = negativeOffset,
                            min = startOffsetTimecode.min,
                            sec = startOffsetTimecode.sec
                        };
                }
            }
        }

        /// <summary>
        /// Applies the offset editor to the loaded set. The controller's old offset is read before
        /// the settings change, the new one is computed from the written settings, and their sum
        /// becomes totalOffset, which the controller uses to update the set and its offset timing.
        /// The rows are then rebuilt with the search cleared, highlighted again at the current
        /// position, and the AST files reloaded with the selected track number restored.
        /// </summary>
        private void ApplyButton_Click(object sender, RoutedEventArgs e)
        {
            // Refreshes the reference to the shared controller before use.
            axPlayerController = AXPlayerController.Instance(null, false, null);

            // Apply the new time offset generators
            double dblOldOffset = axPlayerController.GetOffsetFromTC(m_subtitles);
            SetSubtitleOffset(m_subtitles);

            // Set the new subtitle offset params and Set
            axPlayerController.subtitles.ApplyOffsetToAssetPackage(m_subtitles);

            // New offset in milliseconds, computed from the settings SetSubtitleOffset has just
            // written.
            double dblNewOffset = m_subtitles.GetOffsetMSFromSettings(axPlayerController.FrameRate, axPlayerController.isDropFrame);
            totalOffset = dblNewOffset + dblOldOffset;

            // Update the edit subtitle data with the new offset. 
            // This overwrites the original subtitle file and reloads the 
            // screen with the new startTC.
            // Bug 24085: Generated offset timecode is not leaving the TC splicer subtitles to be flagged as primary subtitle file
            axPlayerController.subtitles.UpdateSubtitleOffsets(m_subtitles, totalOffset,false);
            // Need to check subtitle priority number and recreate the offset timing files if the offset fields from the STL files are not used
             axPlayerController.UpdateSubtitlesWithOffset(m_subtitles, totalOffset, true);

             SetSubtitles(m_subtitles, 0);
             HighlightSubtitle(axPlayerController.currentPosition, axPlayerController.positionInfo.controlTimecode);
            // reload ast file/track
            int iTestSubTrack = axPlayerController.SubtitleTrack;
            axPlayerController.subtitles.ReloadASTFiles();
             axPlayerController.SubtitleTrack = iTestSubTrack;
        }
    }
}
