/*
 * Holds one displayed item and its tags as bindable objects. Every setter stores a value only when
 * it differs from the current one and then raises PropertyChanged with the property's name, so
 * assigning an equal value notifies nothing. The start and end seconds drive the formatted
 * startTime and endTime strings, which their setters rewrite after their own notification. Tag
 * carries its own text, confidence and edit flags, and the confidence setter also announces the
 * read-only confidencePercent.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Media;

namespace CommonControls.Controls.MainPlayer.Dialog.Curio
{
    /// <summary>
    /// The names passed to OnPropertyChanged are literal strings that must match the property names
    /// exactly, such as "Highlighted" with a capital H and "index" in lower case, or bindings will
    /// not refresh.
    /// </summary>
    public class APIViewerData : INotifyPropertyChanged
    {
        private Int32 m_nIndex; public Int32 index 
        { get { return m_nIndex; } 
          set 
            {
                if (m_nIndex == value) return;
                m_nIndex = value;
                OnPropertyChanged("index");
            }
        }

        /// <summary>
        /// Object.Equals compares references for an ObservableCollection, so only assigning a
        /// different collection instance raises "tags"; adding or removing items is reported by the
        /// collection's own CollectionChanged instead.
        /// </summary>
        private ObservableCollection<Tag> m_oTags; public ObservableCollection<Tag> tags 
        { get { return m_oTags; } 
          set
            {
                if (Object.Equals(m_oTags, value)) return;
                m_oTags = value;
                OnPropertyChanged("tags");
            }
        }

        /// <summary>
        /// Stored independently of tags: nothing in this class rebuilds it when the tags collection
        /// or its items change, so code that edits tags must assign this string as well.
        /// </summary>
        private String m_strConcatenatedTags; public String concatenatedTags 
        { get { return m_strConcatenatedTags; } 
          set
            {
                if (String.Equals(m_strConcatenatedTags, value, StringComparison.Ordinal)) return;
                m_strConcatenatedTags = value;
                OnPropertyChanged("concatenatedTags");
            }
        }

        /// <summary>
        /// The ordinal guard treats null and an empty string as different values, so switching
        /// between them raises a notification.
        /// </summary>
        private String m_strDataItemID; public String dataItemID 
        { get { return m_strDataItemID; } 
          set
            {
                if (String.Equals(m_strDataItemID, value, StringComparison.Ordinal)) return;
                m_strDataItemID = value;
                OnPropertyChanged("dataItemID");
            }
        }

        private String m_strDataItemID2; public String dataItemID2 
        { get { return m_strDataItemID2; } 
          set
            {
                if (String.Equals(m_strDataItemID2, value, StringComparison.Ordinal)) return;
                m_strDataItemID2 = value;
                OnPropertyChanged("dataItemID2");
            }
        }

        private String m_strText; public String text 
        { get { return m_strText; } 
          set
            {
                if (String.Equals(m_strText, value, StringComparison.Ordinal)) return;
                m_strText = value;
                OnPropertyChanged("text");
            }
        }

        private tagProperties m_oConcatenatedTagProperties; public tagProperties concatenatedTagProperties 
        { get { return m_oConcatenatedTagProperties; } 
          set
            {
                // Object.Equals defers to the tagProperties type's own Equals, so what counts as a
                // change depends on that type.
                if (Object.Equals(m_oConcatenatedTagProperties, value)) return;
                m_oConcatenatedTagProperties = value;
                OnPropertyChanged("concatenatedTagProperties");
            }
        }

        /// <summary>
        /// Bindings and the notification use the name insightText while the field is
        /// m_aInsightsText; replacing the list notifies, but changing its contents does not, since
        /// a List raises no change events.
        /// </summary>
        private List<tagProperties> m_aInsightsText; public List<tagProperties> insightText 
        { get { return m_aInsightsText; } 
          set
            {
                if (Object.Equals(m_aInsightsText, value)) return;
                m_aInsightsText = value;
                OnPropertyChanged("insightText");
            }
        }
        
        /// <summary>
        /// Brush derives from DependencyObject, whose Equals compares references, so two separately
        /// created brushes of the same colour still count as a change.
        /// </summary>
        private Brush m_oInsightColor; public Brush insightColor
        { get { return m_oInsightColor; }
          set
            {
                if (Object.Equals(m_oInsightColor, value)) return;
                m_oInsightColor = value;
                OnPropertyChanged("insightColor");
            }
        }

        private String m_strSearchText; public String searchText
        { get { return m_strSearchText; }
            set
            {
                if (String.Equals(m_strSearchText, value, StringComparison.Ordinal)) return;
                m_strSearchText = value;
                OnPropertyChanged("searchText");
            }
        }

        /// <summary>
        /// The six Int64 match counters share this guard-and-notify shape and are independent:
        /// setting one never adjusts the first, last or current value of its group.
        /// </summary>
        private Int64 m_ixLastDataMatchNumber; public Int64 lastDataMatchNumber
        { get { return m_ixLastDataMatchNumber; }
            set
            {
                if (m_ixLastDataMatchNumber == value) return;
                m_ixLastDataMatchNumber = value;
                OnPropertyChanged("lastDataMatchNumber");
            }
        }

        private Int64 m_ixFirstDataMatchNumber; public Int64 firstDataMatchNumber
        { get { return m_ixFirstDataMatchNumber; }
            set
            {
                if (m_ixFirstDataMatchNumber == value) return;
                m_ixFirstDataMatchNumber = value;
                OnPropertyChanged("firstDataMatchNumber");
            }
        }

        private Int64 m_ixMatchDataNumber; public Int64 matchDataNumber {
            get { return m_ixMatchDataNumber; }
            set
            {
                if (m_ixMatchDataNumber == value) return;
                m_ixMatchDataNumber = value;
                OnPropertyChanged("matchDataNumber");
            }
        }

        private Int64 m_ixLastTagMatchNumber; public Int64 lastTagMatchNumber
        { get { return m_ixLastTagMatchNumber; }
            set
            {
                if (m_ixLastTagMatchNumber == value) return;
                m_ixLastTagMatchNumber = value;
                OnPropertyChanged("lastTagMatchNumber");
            }
        }

        private Int64 m_ixFirstTagMatchNumber; public Int64 firstTagMatchNumber
        { get { return m_ixFirstTagMatchNumber; }
            set
            {
                if (m_ixFirstTagMatchNumber == value) return;
                m_ixFirstTagMatchNumber = value;
                OnPropertyChanged("firstTagMatchNumber");
            }
        }

        private Int64 m_ixMatchTagNumber; public Int64 matchTagNumber
        {
            get { return m_ixMatchTagNumber; }
            set
            {
                if (m_ixMatchTagNumber == value) return;
                m_ixMatchTagNumber = value;
                OnPropertyChanged("matchTagNumber");
            }
        }

        //Contains the double value of start
        private Double m_dblStart; public Double start
        {
            get { return m_dblStart; }
            // "start" is raised before startTime is rewritten, so a listener reacting to "start"
            // still sees the old startTime string.
            set
            {
                // NaN never equals itself, so assigning NaN passes this guard and
                // TimeSpan.FromSeconds then throws, after the field has changed and "start" has
                // been raised.
                if (m_dblStart == value) return;
                m_dblStart = value;
                OnPropertyChanged("start");

                TimeSpan time = TimeSpan.FromSeconds(value);
                // Parts are zero-padded, D2 for hours, minutes and seconds and D3 for
                // milliseconds, so 3725.5 becomes "01:02:05.500"; only the Hours component is
                // printed, so 90000 seconds, one day and one hour, becomes "01:00:00.000".
                startTime = String.Format("{0:D2}:{1:D2}:{2:D2}.{3:D3}",
                                        time.Hours,
                                        time.Minutes,
                                        time.Seconds,
                                        time.Milliseconds);
            }
        }

        //Contains the double value of end
        private Double m_dblEnd; public Double end 
        { 
            get { return m_dblEnd; } 
            set
            {
                if (m_dblEnd == value) return;
                m_dblEnd = value;
                OnPropertyChanged("end");

                TimeSpan time = TimeSpan.FromSeconds(value);
                // Same formatting as start, written into endTime; for example 59.25 becomes
                // "00:00:59.250".
                endTime = String.Format("{0:D2}:{1:D2}:{2:D2}.{3:D3}",
                                        time.Hours,
                                        time.Minutes,
                                        time.Seconds,
                                        time.Milliseconds);
            }
        }

        //contains the start itme formated to display; it will be populated when data is added
        private String m_strStartDisplay; public String startTime 
        { get { return m_strStartDisplay; } 
            set
            {
                if (String.Equals(m_strStartDisplay, value, StringComparison.Ordinal)) return;
                m_strStartDisplay = value;
                OnPropertyChanged("startTime");
            }
        }

        //contains the end time formated to display; it will be populated when data is added
        private String m_strEndDisplay; public String endTime 
        { get { return m_strEndDisplay; } 
            set
            {
                if (String.Equals(m_strEndDisplay, value, StringComparison.Ordinal)) return;
                m_strEndDisplay = value;
                OnPropertyChanged("endTime");
            }
        }

        /// <summary>
        /// Highlighted, Editing, Edited and Deleted are independent: setting one never changes
        /// another, so combinations such as Edited and Deleted both true are possible.
        /// </summary>
        private Boolean m_blnHighlighted; public Boolean Highlighted 
        {
            get { return m_blnHighlighted; }
            set
            {
                if (m_blnHighlighted == value) return;
                m_blnHighlighted = value;
                OnPropertyChanged("Highlighted");
            }
        }

        private Boolean m_blnEditing; public Boolean Editing
        {
            get { return m_blnEditing; }
            set
            {
                if (m_blnEditing == value) return;
                m_blnEditing = value;
                OnPropertyChanged("Editing");
            }
        }

        private Boolean m_blnEdited; public Boolean Edited
        {
            get { return m_blnEdited; }
            set
            {
                if (m_blnEdited == value) return;
                m_blnEdited = value;
                OnPropertyChanged("Edited");
            }
        }

        private Boolean m_blnDeleted; public Boolean Deleted
        {
            get { return m_blnDeleted; }
            set
            {
                if (m_blnDeleted == value) return;
                m_blnDeleted = value;
                OnPropertyChanged("Deleted");
            }
        }

        #region Constructor

        /// <summary>
        /// The start field already defaults to 0, so assigning start = 0 would return at its
        /// equality guard without formatting; the string "00:00:00.000" is therefore built here
        /// directly, while endTime stays null until end is set to a value other than 0.
        /// </summary>
        public APIViewerData()
        {
            TimeSpan time = TimeSpan.FromSeconds(0);
            startTime = String.Format("{0:D2}:{1:D2}:{2:D2}.{3:D3}",
                                    time.Hours,
                                    time.Minutes,
                                    time.Seconds,
                                    time.Milliseconds);
        }

        #endregion

        #region INotifyChanges

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with this item as sender and does nothing when no handler is
        /// attached; being virtual, a subclass can intercept every notification.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }

    public class Tag : INotifyPropertyChanged
    {
        private String m_strID; public String ID
        {
            get { return m_strID; }
            set
            {
                if (String.Equals(m_strID, value, StringComparison.Ordinal)) return;
                m_strID = value;
                OnPropertyChanged("ID");
            }
        }

        private String m_strText; public String text
        {
            get { return m_strText; }
            set
            {
                if (String.Equals(m_strText, value, StringComparison.Ordinal)) return;
                m_strText = value;
                OnPropertyChanged("text");
            }
        }

        private Double m_dblConfidence; public Double confidence
        {
            get { return m_dblConfidence; }
            set
            {
                if (m_dblConfidence == value) return;
                m_dblConfidence = value;
                // confidencePercent has no setter or field of its own, so this setter must
                // announce it; without this line bound percent displays would keep the old value.
                OnPropertyChanged("confidencePercent");
                OnPropertyChanged("confidence");
            }
        }

        public Double confidencePercent
        {
            get
            {
                // Math.Round rounds halves to even by default: 0.8734 gives 87.34 and shows 87,
                // while 0.125 gives exactly 12.5 and shows 12, not 13. No clamping is applied, so
                // 1.5 gives 150.
                return Math.Round(confidence * 100);
            }
        }

        /// <summary>
        /// Tag's Editing, Changed and Delete flags are not linked to the owning item's Editing,
        /// Edited and Deleted flags.
        /// </summary>
        private Boolean m_blnEditing; public Boolean Editing
        {
            get { return m_blnEditing; }
            set
            {
                if (m_blnEditing == value) return;
                m_blnEditing = value;
                OnPropertyChanged("Editing");
            }
        }

        private Boolean m_blnChanged; public Boolean Changed
        {
            get { return m_blnChanged; }
            set
            {
                if (m_blnChanged == value) return;
                m_blnChanged = value;
                OnPropertyChanged("Changed");
            }
        }

        private Boolean m_blnDelete; public Boolean Delete
        {
            get { return m_blnDelete; }
            set
            {
                if (m_blnDelete == value) return;
                m_blnDelete = value;
                OnPropertyChanged("Delete");
            }
        }

        #region INotifyChanges

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
