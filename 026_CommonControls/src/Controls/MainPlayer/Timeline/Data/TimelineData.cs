/*
 * Models the data behind a timeline as a tree. TimelineData holds the root marker series and
 * categories plus a Min/Max range. Each Category holds child categories or marker series, and each
 * TimelineMarkerSeries holds its markers. Children reach their parent through CategoryParent, and
 * a node's visibility is worked out from its own flag and whether any ancestor category is
 * collapsed. Changing IsExpanded pushes visibility notifications down the subtree, and changing
 * Show pushes one up to the parent. A series keeps a snapshot of its marker count, so
 * MarkerHasChanged can report edits until CommitChanges takes a new snapshot.
 */
using CommonControls.Controls.MainPlayer.Timeline;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;

namespace CommonControls.Controls.MainPlayer.Timeline.Data
{
    public class TimelineData : ObjectWithNotifyChanges
    {
        private ObservableCollection<TimelineMarkerSeries> _series;
        /// <summary>
        /// The setter also raises AnySeriesShowImageHeader and HasData, since both are read from
        /// this collection. This happens only when the whole collection instance is replaced;
        /// adding items to the existing collection does not pass through here.
        /// </summary>
        public ObservableCollection<TimelineMarkerSeries> Series
        {
            get => _series;
            set
            {
                // Equals compares the collection instances, so assigning the same instance again
                // raises no notifications.
                if (Equals(_series, value)) return;
                _series = value;
                OnPropertyChanged(nameof(AnySeriesShowImageHeader));
                OnPropertyChanged(nameof(HasData));
                OnPropertyChanged();
            }
        }


        private ObservableCollection<Category> _categories;
        public ObservableCollection<Category> Categories
        {
            get => _categories;
            set
            {
                if (Equals(_categories, value)) return;
                _categories = value;
                OnPropertyChanged(nameof(HasData));
                OnPropertyChanged();
            }
        }

        private double _min;
        public double Min
        {
            get => _min;
            set
            {
                // This is an exact comparison. Because NaN == NaN is false, assigning NaN again
                // still raises a notification each time.
                if (_min == value) return;
                _min = value;
                OnPropertyChanged();
            }
        }

        private double _max;
        public double Max
        {
            get => _max;
            set
            {
                if (_max == value) return;
                _max = value;
                OnPropertyChanged();
            }
        }



        /// <summary>
        /// This is used as a change token and is left out of JSON. Assigning a fresh new object()
        /// never equals the previous token, so every such assignment notifies listeners.
        /// </summary>
        private object _dataChanged;
        [JsonIgnore]
        public object DataChanged
        {
            get => _dataChanged;
            set
            {
                if (Equals(_dataChanged, value)) return;
                _dataChanged = value;
                OnPropertyChanged();
            }
        }


        private object _seriesChanged;
        [JsonIgnore]

        public object SeriesChanged
        {
            get => _seriesChanged;
            set
            {
                if (Equals(_seriesChanged, value)) return;
                _seriesChanged = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This only checks series at the root of Series, not series nested inside categories.
        /// Nothing in this class re-raises it when a series' ShowImageInHeader or visibility
        /// changes.
        /// </summary>
        [JsonIgnore]
        public bool AnySeriesShowImageHeader
        {
            get
            {
                // A null Series reports false instead of throwing.
                if (Series == null) return false;

                return Series.Any(s => s.ShowImageInHeader && s.IsActualVisible);
            }
        }

        #region Helper Function

        /// <summary>
        /// This is true when either collection has items. For example, an empty Series with one
        /// Category still gives true.
        /// </summary>
        public bool HasData
        {
            get
            {
                return !Categories.IsNullOrEmpty() ||
                    !Series.IsNullOrEmpty();
            }
        }

        #endregion

        #region Constructors
        public TimelineData()
        {
            // The collections are assigned through the setters, so the initial notifications fire
            // and both collections start out non-null.
            Series = new ObservableCollection<TimelineMarkerSeries>();
            Categories = new ObservableCollection<Category>();
        }
        #endregion
    }

    /// <summary>
    /// This is the shared base for categories and marker series, and it carries the link to the
    /// parent category.
    /// </summary>
    public class TimelineNode : ObjectWithApplyDefaultValue
    {
        private Category _categoryParent;
        /// <summary>
        /// Because of JsonIgnore, the parent link is not written or restored by JSON, so after
        /// deserialization it has to be set again for visibility to account for ancestors.
        /// </summary>
        [JsonIgnore]
        public Category CategoryParent
        {
            get => _categoryParent;
            set
            {
                if (Equals(_categoryParent, value)) return;
                _categoryParent = value;
                OnPropertyChanged();
            }
        }



        private bool _isLoadingData;

        [DefaultValue(false)]
        public bool IsLoadingData
        {
            get => _isLoadingData;
            set
            {
                if (_isLoadingData == value) return;
                _isLoadingData = value;
                OnPropertyChanged();
            }
        }

        #region Type
        private NodeType? _type;
        public NodeType? Type
        {
            get => _type;
            set
            {
                if (_type == value) return;
                _type = value;
                OnPropertyChanged();
            }
        }
        #endregion

        /// <summary>
        /// Without a predicate, null is passed on as the filter. With one, it is wrapped so that
        /// any node that is not a Category passes and only categories are tested. The result is
        /// cast with "as", so anything that is not a Category comes back as null.
        /// </summary>
        public Category GetHierarchicalCategoryParent(Func<Category, bool> predicate = null)
        {
            Func<TimelineNode, bool> predicateLocal = null;
            if (predicate != null)
            {
                predicateLocal = (TimelineNode c) => { return !(c is Category ca) || predicate(ca); };
            }
            // CategoryParent is handed over as the step from a node to its parent.
            return this.GetHierarchicalParent(c => c.CategoryParent, predicateLocal) as Category;
        }



        public enum NodeType
        {
            CurioPeoples,CurioLogos,CurioInsights,CurioLocations,CurioAudio,CurioMatureContent,CurioTechnicalCues,CurioSports,CurioLabels
        }


    }


    public class Category : TimelineNode
    {
        private string _id;
        public string ID
        {
            get => _id;
            set
            {
                if (String.Equals(_id, value, StringComparison.Ordinal)) return;
                _id = value;
                OnPropertyChanged();
            }
        }

        private string _name;
        public string Name
        {
            get => _name;
            set
            {
                if (String.Equals(_name, value, StringComparison.Ordinal)) return;
                _name = value;
                OnPropertyChanged();
            }
        }


        /// <summary>
        /// Replacing the children changes IsActualVisible, because a category with no children
        /// counts as hidden.
        /// </summary>
        private List<TimelineNode> _children;
        public List<TimelineNode> Children
        {
            get => _children;
            set
            {
                if (Equals(_children, value)) return;
                _children = value;
                OnPropertyChanged(nameof(IsActualVisible));
                OnPropertyChanged();

            }
        }
        #region Helper Functions
        [JsonIgnore]
        public IEnumerable<Category> FlattenCategoryChildren
        {
            get
            {
                // The child selector yields only Category children and skips marker series. A null
                // Children gives an empty sequence, which stops the walk at that node.
                return this.Flatten(c =>
                {
                    if (c.Children != null)
                    {
                        var predicate = c.Children
                            .OfType<Category>().ToList();
                        return predicate;
                    }
                    return Enumerable.Empty<Category>();
                });
            }
        }
        #endregion;

        private bool _isExpanded;
        /// <summary>
        /// The attribute by itself does not set the field, which still starts out false.
        /// </summary>
        [DefaultValue(true)]
        public bool IsExpanded
        {
            get => _isExpanded;
            set
            {
                if (_isExpanded == value) return;
                _isExpanded = value;
                OnPropertyChanged(nameof(IsActualVisible));
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This is not stored; it is worked out on every read. The setters and handlers below raise
        /// its change notification whenever one of its inputs changes.
        /// </summary>
        [JsonIgnore]
        public bool IsActualVisible
        {
            get
            {
                bool isVisible = IsExpanded;
                if (!isVisible) return false; // own setting
                // The root check skips the parent walk. Any collapsed ancestor hides this
                // category, even when it is expanded itself.
                if (CategoryParent != null &&
                     GetHierarchicalCategoryParent(c => c.IsExpanded == false) != null) //parent setting
                {
                    isVisible = false;
                }
                // An expanded category with no children is still hidden.
                if (Children.IsNullOrEmpty())
                {
                    isVisible = false;
                }
                else
                {
                    var markerSeriesList = Children.OfType<TimelineMarkerSeries>();
                    // This only applies when every child is a series. For example, two children
                    // that are both series with Show false give false. One such series next to a
                    // Category child makes the counts differ, so the category stays visible.
                    if (Children.Count() == markerSeriesList.Count()) //All the children are marker series
                    {
                        if (!markerSeriesList.Any(tm => tm.Show))
                        {
                            isVisible = false;
                        }
                    }
                }

                return isVisible;

            }
        }


        /// <summary>
        /// This is an opaque payload that is only compared with Equals before notifying.
        /// </summary>
        private object _extData;
        public object ExtData
        {
            get => _extData;
            set
            {
                if (Equals(_extData, value)) return;
                _extData = value;
                OnPropertyChanged();
            }
        }


        #region Constructors
        public Category()
        {
            Children = new List<TimelineNode>();
            // Removing the handler before adding it keeps exactly one subscription of this handler
            // on the object's own event.
            this.PropertyChanged -= Category_PropertyChanged;
            this.PropertyChanged += Category_PropertyChanged;
        }

        private void Category_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only IsExpanded reacts here. The setter has already raised IsActualVisible for this
            // category itself, so the handler only has to notify its descendants.
            if(e.PropertyName == nameof(IsExpanded))
            {
                HandleIsExpandedChanged(this, this.IsExpanded, this);
            }
        }

        /// <summary>
        /// This walks depth-first through the subtree, raising IsActualVisible on every descendant
        /// category and series, because their visibility depends on ancestor expansion. Children
        /// must form a real tree, since a cycle would recurse without end.
        /// </summary>
        private static void HandleIsExpandedChanged(Category child, bool show, Category caller)
        {
            if (child.Children.IsNullOrEmpty()) return;
            foreach (var item in child.Children) //Since it is a tree item, Setting IsExpanded will affect itself and all its children
            {
                if (item is Category itemCategory)
                {
                    itemCategory.OnPropertyChanged(nameof(IsActualVisible));
                    HandleIsExpandedChanged(itemCategory, show, caller);
                }
                else if (item is TimelineMarkerSeries tms)
                {
                    tms.OnPropertyChanged(nameof(TimelineMarkerSeries.IsActualVisible));
                }
            }
        }
        #endregion
    }

    public class TimelineMarkerSeries : TimelineNode
    {

        private string _id;
        public string ID
        {
            get => _id;
            set
            {
                if (String.Equals(_id, value, StringComparison.Ordinal)) return;
                _id = value;
                OnPropertyChanged();
            }
        }

        private string _seriesName;
        public string SeriesName
        {
            get => _seriesName;
            set
            {
                if (String.Equals(_seriesName, value, StringComparison.Ordinal)) return;
                _seriesName = value;
                OnPropertyChanged();
            }
        }


        private bool _show;
        /// <summary>
        /// The attribute by itself does not set the field, which still starts out false.
        /// </summary>
        [DefaultValue(true)]
        public bool Show
        {
            get => _show;
            set
            {
                if (_show == value) return;
                _show = value;
                // The handler at the end of this class also turns a change here into a visibility
                // notification for the parent category.
                OnPropertyChanged(nameof(IsActualVisible));
                OnPropertyChanged();
            }
        }


        [JsonIgnore]
        public bool IsActualVisible
        {
            get
            {
                bool isVisible = Show;
                // Marker content does not matter here; only Show and ancestor expansion decide.
                // For example, Show true under a collapsed grandparent gives false.
                if (!isVisible) return false;
                if (CategoryParent != null &&
                     GetHierarchicalCategoryParent(c => c.IsExpanded == false) != null) //parent setting
                {
                    isVisible = false;
                }

                return isVisible;

            }
        }


        private ObservableCollection<TimelineMarker> _markers;
        public ObservableCollection<TimelineMarker> Markers
        {
            get => _markers;
            set
            {
                if (Equals(_markers, value)) return;
                _markers = value;
                // A new collection can differ from the snapshot's count, so MarkerHasChanged is
                // re-raised as well.
                OnPropertyChanged(nameof(MarkerHasChanged));
                OnPropertyChanged();
            }
        }


        private object _markersChanged;
        public object MarkersChanged
        {
            get => _markersChanged;
            set
            {
                if (Equals(_markersChanged, value)) return;
                _markersChanged = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// This is for edits made inside the existing collection, which the setter cannot see. It
        /// re-raises MarkerHasChanged, then assigns a fresh token, which is never equal to the old
        /// one, so MarkersChanged always notifies.
        /// </summary>
        public void FireMarkersChanged()
        {
            OnPropertyChanged(nameof(MarkerHasChanged));
            this.MarkersChanged = new object();
        }





        private bool _showImageInHeader;
        [DefaultValue(false)]
        public bool ShowImageInHeader
        {
            get => _showImageInHeader;
            set
            {
                if (_showImageInHeader == value) return;
                _showImageInHeader = value;
                OnPropertyChanged();
            }
        }


        private object _extData;
        public object ExtData
        {
            get => _extData;
            set
            {
                if (Equals(_extData, value)) return;
                _extData = value;
                OnPropertyChanged();
            }
        }


        private bool _isMarkersEditable;

        [DefaultValue(false)]
        public bool IsMarkersEditable
        {
            get => _isMarkersEditable;
            set
            {
                if (_isMarkersEditable == value) return;
                _isMarkersEditable = value;
                OnPropertyChanged();
            }
        }

        private bool _isRealTimeUpdateSeries;
        [DefaultValue(false)]
        public bool IsRealTimeUpdateSeries
        {
            get => _isRealTimeUpdateSeries;
            set
            {
                if (_isRealTimeUpdateSeries == value) return;
                _isRealTimeUpdateSeries = value;
                OnPropertyChanged();
            }
        }


        private PreviousStateData _previousState;
        /// <summary>
        /// Without an access modifier this is private, so the snapshot can only be changed through
        /// SetPreviousState and CommitChanges.
        /// </summary>
        PreviousStateData PreviousState
        {
            get => _previousState;
            set
            {
                if (Equals(_previousState, value)) return;
                _previousState = value;
                // A new baseline changes what MarkerHasChanged compares against.
                OnPropertyChanged(nameof(MarkerHasChanged));
                OnPropertyChanged();
            }
        }
        public void SetPreviousState()
        {
            PreviousState = PreviousStateData.GetState(this);
        }


        /// <summary>
        /// This records only the marker count, so edits that keep the count the same are caught by
        /// the per-marker HasChanged check, not by this snapshot.
        /// </summary>
        public class PreviousStateData : System.ComponentModel.INotifyPropertyChanged
        {
            #region NoOfMarkers
            private int _noOfMarkers;
            public int NoOfMarkers
            {
                get => _noOfMarkers;
                set
                {
                    if (_noOfMarkers == value) return;
                    _noOfMarkers = value;
                    OnPropertyChanged(nameof(NoOfMarkers));
                }
            }
            #endregion

            public static PreviousStateData GetState(TimelineMarkerSeries tms)
            {
                if (tms == null) return null;
                // Both a null and an empty marker collection are stored as 0.
                PreviousStateData ps = new PreviousStateData() { NoOfMarkers = (tms.Markers == null || tms.Markers.IsNullOrEmpty()) ? 0 : tms.Markers.Count };
                return ps;
            }

            public bool CheckIsDifferentState(TimelineMarkerSeries tms)
            {
                // For example, a snapshot of 3 against 4 current markers gives true. A snapshot of
                // 0 against null Markers gives 0 against 0, which is false. A null series gives
                // false.
                if (tms == null) return false;
                int tmsNoOfMarkers = 0;
                if (!tms.Markers.IsNullOrEmpty()) tmsNoOfMarkers = tms.Markers.Count;

                if (NoOfMarkers != tmsNoOfMarkers) return true;

                return false;
            }

            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        public bool MarkerHasChanged
        {
            get
            {
                // Until a snapshot exists, only the markers' own HasChanged flags count.
                if (PreviousState != null && PreviousState.CheckIsDifferentState(this))
                {
                    return true;
                }
                Func<ObservableCollection<TimelineMarker>, bool> checkMarkersHasChanged = (markers) =>
                {
                    // Null or empty markers count as unchanged.
                    if (markers.IsNullOrEmpty()) return false;
                    return
                    markers.Any(m => m.HasChanged);
                };
                // When the collection is the locking subclass, its lockObj is held for the scan,
                // so the scan is serialized with other code that takes the same lock.
                if (this.Markers is CommonControls.Code.MainPlayer.TimelineManager.ObservableCollection_WithLockObj<TimelineMarker> ocollection)
                {
                    lock (ocollection.lockObj)
                    {
                        return checkMarkersHasChanged(ocollection);
                    }
                }
                else
                {
                    return checkMarkersHasChanged(this.Markers);
                }

            }
        }


        /// <summary>
        /// For every marker, the current start and end become the committed Start and End. The
        /// snapshot is taken afterwards, so the count check reports no difference until markers are
        /// added or removed. This loop does not take the collection's lock.
        /// </summary>
        public void CommitChanges()
        {
            if (!this.Markers.IsNullOrEmpty())
            {
                foreach (var m in this.Markers)
                {
                    m.Start = m.CurrentStart;
                    m.End = m.CurrentEnd;
                }
            }
            SetPreviousState();
        }


        #region Constructors

        public TimelineMarkerSeries()
        {
            // Going through the setter raises MarkerHasChanged once during construction.
            this.Markers = new ObservableCollection<TimelineMarker>();
            this.PropertyChanged -= TimelineMarkerSeries_PropertyChanged;
            this.PropertyChanged += TimelineMarkerSeries_PropertyChanged;
        }

        /// <summary>
        /// The parent's visibility can depend on whether any of its series are shown, so a change
        /// to Show is passed up one level.
        /// </summary>
        private void TimelineMarkerSeries_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName == nameof(Show))
            {
                this.CategoryParent?.OnPropertyChanged(nameof(Category.IsActualVisible));
            }
        }
        #endregion
    }

}
