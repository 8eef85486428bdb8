/*
 * Binds an annotation project to the player timeline. When the project opens, it creates one
 * category holding an "Annotations" marker series and a "Segment Data" marker series. After that,
 * each synced change set from the player's annotations object is merged into the matching series
 * by annotation ID. When the project closes, the handler drops its series. The file also defines a
 * dependency object that raises change events for an annotation collection, and an
 * ObservableCollection that guards every change with a lock and can hold back notifications.
 */
using static CommonControls.Code.MainPlayer.Data.Annotations;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using CommonControls.Controls.MainPlayer.Timeline;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using static CommonControls.Code.MainPlayer.TimelineManager.AnnotationProjectTimelineSeriesHandler;

namespace CommonControls.Code.MainPlayer.TimelineManager
{
    public class AnnotationProjectTimelineSeriesHandler : AbstractTimelineSeriesHandler
    {
        #region Category
        /// <summary>
        /// Marker type used by ClearTimelinesByType to find this handler's category on the
        /// timeline.
        /// </summary>
        public class AnnotationProjectCategory : Category
        {
            public AnnotationProjectCategory() : base()
            { }
        }
        #endregion

        #region series     
        /// <summary>
        /// Base type of both series here; the constructor gives every instance the Annotation
        /// series ID unless a subclass overwrites it.
        /// </summary>
        public class AnnotationProjectTimelineMarkerSeries : TimelineMarkerSeries
        {
            public AnnotationProjectTimelineMarkerSeries() : base()
            {
                ID = SeriesIDs.Annotation;
            }
        }

        /// <summary>
        /// Keeps the inherited SeriesIDs.Annotation ID; receives only STANDARD-type annotations in
        /// SetAnnotationSeries.
        /// </summary>
        public class AnnotationProjectAnnotationsTimelineMarkerSeries : AnnotationProjectTimelineMarkerSeries
        {
            public AnnotationProjectAnnotationsTimelineMarkerSeries() : base()
            { }
        }

        public class AnnotationProjectDataDetectionAnnotationsTimelineMarkerSeries : AnnotationProjectTimelineMarkerSeries
        {
            /// <summary>
            /// The base constructor runs first and sets SeriesIDs.Annotation, so this assignment
            /// replaces it.
            /// </summary>
            public AnnotationProjectDataDetectionAnnotationsTimelineMarkerSeries() : base()
            {
                ID = SeriesIDs.DataDetectionAnnotation;
            }
        }
        #endregion

        /// <summary>
        /// IDs are built from the prefix at compile time, e.g. Annotation becomes
        /// "AnnotationProject_Annotation".
        /// </summary>
        public class CategoryIDs
        {
            private const string Prefix = "AnnotationProject_";
            public const string Annotation = Prefix + "Annotation";
        }
        public class SeriesIDs
        {
            private const string Prefix = "AnnotationProjectSeries_";
            public const string Annotation = Prefix + "Annotation";
            public const string DataDetectionAnnotation = Prefix + "DataDetectionAnnotation";
        }

        #region Types
        /// <summary>
        /// Taken from the singleton in the constructor; its ProjectOpened flag decides whether the
        /// category is built or cleared.
        /// </summary>
        private Code.MainPlayer.AnnotationProject.AnnotationProjectManager _apm;
        /// <summary>
        /// Non-null only between a successful SetCategory and the next ClearTimelines; SetCategory
        /// uses it as its "already built" flag.
        /// </summary>
        private AnnotationProjectCategory _apCategory;
        private AnnotationProjectAnnotationsTimelineMarkerSeries _annotationSeries;
        private AnnotationProjectDataDetectionAnnotationsTimelineMarkerSeries _dataDetectionAnnotationSeries;
        private MonitorDependencyObject _monitorDependencyObject;

        private Code.MainPlayer.AnnotationProject.AnnotationProjectManager apm
        {
            get => _apm;
            set
            {
                if (Equals(_apm, value))
                {
                    return;
                }
                _apm = value;
                OnPropertyChanged(nameof(apm));
            }
        }

        public AnnotationProjectCategory APCategory
        {
            get => _apCategory;
            set
            {
                if (Equals(_apCategory, value))
                {
                    return;
                }
                _apCategory = value;
                OnPropertyChanged(nameof(APCategory));
            }
        }

        public AnnotationProjectAnnotationsTimelineMarkerSeries AnnotationSeries
        {
            get => _annotationSeries;
            set
            {
                if (Equals(_annotationSeries, value))
                {
                    return;
                }
                _annotationSeries = value;
                OnPropertyChanged(nameof(AnnotationSeries));
            }
        }

        public AnnotationProjectDataDetectionAnnotationsTimelineMarkerSeries DataDetectionAnnotationSeries
        {
            get => _dataDetectionAnnotationSeries;
            set
            {
                if (Equals(_dataDetectionAnnotationSeries, value))
                {
                    return;
                }
                _dataDetectionAnnotationSeries = value;
                OnPropertyChanged(nameof(DataDetectionAnnotationSeries));
            }
        }

        /// <summary>
        /// Wraps an annotation collection as a dependency property so WPF bindings and
        /// PropertyChanged listeners both see replacements of the collection.
        /// </summary>
        public class MonitorDependencyObject : DependencyObject, System.ComponentModel.INotifyPropertyChanged
        {
            public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

            #region -- OnPropertyChanges -- 
            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
            #endregion

            #region -- annotations --
            /// <summary>
            /// The changed callback fires only when the stored reference changes, not when items
            /// inside the collection are added or removed.
            /// </summary>
            public static readonly DependencyProperty annotationsProperty = DependencyProperty.Register("annotations", typeof(ObservableCollection<Data.Annotation>), typeof(MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnAnnotationsChanged)));
            private static void OnAnnotationsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                var instance = d as MonitorDependencyObject;
                if (instance is null)
                {
                    return;
                }
                instance.OnPropertyChanged("annotations");
            }
            /// <summary>
            /// Setting through this property raises PropertyChanged twice when the value differs:
            /// once from OnAnnotationsChanged via SetValue, and once here.
            /// </summary>
            public ObservableCollection<Data.Annotation> annotations { get => (ObservableCollection<Data.Annotation>)GetValue(annotationsProperty); set { if (Equals(annotations, value)) { return; } SetValue(annotationsProperty, value); OnPropertyChanged("annotations"); } }
            #endregion


        }

        private MonitorDependencyObject monitorDependencyObject
        {
            get => _monitorDependencyObject;
            set
            {
                if (Equals(_monitorDependencyObject, value))
                {
                    return;
                }
                _monitorDependencyObject = value;
                OnPropertyChanged(nameof(monitorDependencyObject));
            }
        }
        #endregion

        /// <summary>
        /// Subscribes to project open/close changes and to the two sync events; the series
        /// themselves are not built until a project is open.
        /// </summary>
        public AnnotationProjectTimelineSeriesHandler(TimelineManager inTimelineManager, Data.AXPlayerController inAXPlayerController) : base(inTimelineManager, inAXPlayerController)
        {
            this.apm = IXVELIO.ProgramPattern.Singleton<Code.MainPlayer.AnnotationProject.AnnotationProjectManager>.Instance;
            // Removing before adding keeps at most one subscription of this instance's handler on
            // the event.
            apm.PropertyChanged -= Apm_PropertyChanged;
            apm.PropertyChanged += Apm_PropertyChanged;

            this.axPlayerController.annotations.SyncedAnnotationEvent -= Annotations_SyncedAnnotationEvent;
            this.axPlayerController.annotations.SyncedAnnotationEvent += Annotations_SyncedAnnotationEvent;
            this.axPlayerController.annotations.SyncedDataDetectionEvent -= Annotations_SyncedDataDetectionEvent;
            this.axPlayerController.annotations.SyncedDataDetectionEvent += Annotations_SyncedDataDetectionEvent;

        }


        #region attach monitors  
        private void Annotations_SyncedDataDetectionEvent(object sender, Data.Annotations.SyncedDataDetectionEventArgs e)
        {
            SetDataDetectionAnnotationSeries(e);
        }
        private void Annotations_SyncedAnnotationEvent(object sender, Data.Annotations.SyncedAnnotationEventArgs e)
        {
            SetAnnotationSeries(e);
        }

        /// <summary>
        /// Only ProjectOpened changes matter; every other property change of the manager is
        /// ignored.
        /// </summary>
        private void Apm_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(this.apm.ProjectOpened))
            {
                SetSeries();
            }
        }
        #endregion

        #region -- Set Timelines Data -- 
        /// <summary>
        /// Returns a fresh category each call; its Children start empty and are filled by
        /// SetCategory.
        /// </summary>
        private AnnotationProjectCategory GetAPCategory()
        {
            return new AnnotationProjectCategory()
            {
                ID = CategoryIDs.Annotation,
                Name = "Opened Asset Package in Project",
            };
        }

        /// <summary>
        /// Builds the category and its two series at most once per open project. It does nothing
        /// while APCategory is set or no project is open. The handler properties are assigned only
        /// after the timeline manager has been told, so if that call throws, APCategory stays null
        /// and the next call tries again.
        /// </summary>
        private void SetCategory()
        {
            if (APCategory != null)
            {
                return;
            }
            if (apm.ProjectOpened == false)
            {
                return;
            }
            AnnotationProjectCategory category = GetAPCategory();

            var categoryWrapper = new TimelineManager.TimelineSeriesWithCategory()
            {
                Category = category,
            };

            var apAnnotations = new AnnotationProjectAnnotationsTimelineMarkerSeries
            {
                SeriesName = "Annotations",
                CategoryParent = category,
            };
            var apDataDetectionAnnotations = new AnnotationProjectDataDetectionAnnotationsTimelineMarkerSeries
            {
                SeriesName = "Segment Data",
                CategoryParent = category,
            };

            // Both series must be in Children before the wrapper is handed to the timeline
            // manager, so the manager sees the full tree in one step.
            category.Children.Add(apAnnotations);
            category.Children.Add(apDataDetectionAnnotations);

            this.timelineManager.SetTimelineSeriesWithCategory(categoryWrapper, false);
            this.timelineManager.FireDataChanged();


            //set timelie to handler property 
            APCategory = category;
            AnnotationSeries = apAnnotations;
            DataDetectionAnnotationSeries = apDataDetectionAnnotations;
        }

        /// <summary>
        /// Entry point from the base handler and from project open/close. It needs a timeline
        /// manager with non-null Data; otherwise nothing changes.
        /// </summary>
        public override void SetSeries()
        {
            if (timelineManager is null)
            {
                return;
            }
            if (timelineManager.Data is null)
            {
                return;
            }
            if (apm.ProjectOpened == true)
            {
                SetCategory();
            }
            else
            {
                ClearTimelines();
            }
        }

        /// <summary>
        /// Yields a default marker with no range or ExtData when the annotation lacks either frame
        /// number; callers check both before calling.
        /// </summary>
        private TimelineMarker ConvertAnnotationToMarker(Data.Annotation anno)
        {
            TimelineMarker marker = new TimelineMarker();
            SetAnnotationToMarker(marker, anno);
            return marker;
        }
        /// <summary>
        /// Copies the frame range into both the Start/End and CurrentStart/CurrentEnd pairs and
        /// keeps the annotation in ExtData for later ID lookups. If either frame number is missing,
        /// the marker is left untouched, so an update without frames keeps the marker's old range.
        /// </summary>
        private void SetAnnotationToMarker(TimelineMarker marker, Data.Annotation anno)
        {
            if (anno.frameNumber.HasValue)
            {
                if (anno.frameNumber_end.HasValue)
                {
                    marker.Start = anno.frameNumber.Value;
                    marker.End = anno.frameNumber_end.Value;

                    marker.CurrentStart = anno.frameNumber.Value;
                    marker.CurrentEnd = anno.frameNumber_end.Value;

                    marker.ExtData = anno;
                }
            }

        }

        /// <summary>
        /// Merges one sync batch into the Annotations series. It first ensures the category exists,
        /// then applies added and updated entries, then deletions, then sorting and notification.
        /// Because deletions run last, an ID that appears in both the updated and deleted lists
        /// ends up removed.
        /// </summary>
        private void SetAnnotationSeries(Data.Annotations.SyncedAnnotationEventArgs e)
        {
            SetCategory();
            var series = AnnotationSeries;
            if (series == null)
            {
                return;
            }
            var annotations = e.syncedAnnotations; //annotation queue to be sync to the timeline 
            if (annotations == null)
            {
                return;
            }

            // Captured before any marker is added, so the first batch into an empty series skips
            // sorting: e.g. three new annotations into an empty series stay in arrival order.
            bool isMarkersEmpty = series.Markers.IsNullOrEmpty();

            if(series.Markers == null)
            {
                series.Markers = new ObservableCollection<TimelineMarker>();
            }

            List<TimelineMarker> markersGotUpdated = new List<TimelineMarker>();
            // Only STANDARD annotations belong in this series; a null added or updated list is
            // treated as empty.
            IEnumerable<Data.Annotation> enuAdded = annotations.addedAnnotations?.Where(a => { return (a.type == Data.Annotation.ANNOTATION_TYPE.STANDARD); });
            if (enuAdded == null)
            {
                enuAdded = new List<Data.Annotation>();
            }
            IEnumerable<Data.Annotation> enuUpdate = annotations.updatedAnnotations?.Where(a => { return (a.type == Data.Annotation.ANNOTATION_TYPE.STANDARD); });
            if (enuUpdate == null)
            {
                enuUpdate = new List<Data.Annotation>();
            }


            // Added and updated entries are handled alike: a marker with the same AnnotationID is
            // updated, otherwise a new one is created. Only the first matching marker is updated.
            foreach (Data.Annotation anno in enuAdded.Concat(enuUpdate))
            {
                TimelineMarker existMarker = series.Markers.FirstOrDefault(em =>
                {
                    var extAnno = em.ExtData as Data.Annotation;
                    if (extAnno == null)
                    {
                        return false;
                    }
                    if (extAnno.AnnotationID == anno.AnnotationID)
                    {
                        return true;
                    }
                    return false;
                });

                if (existMarker is null)
                {
                    // An annotation without both frameNumber and frameNumber_end gets no marker,
                    // since a marker without ExtData could never be matched, updated or deleted.
                    if (anno.frameNumber.HasValue && anno.frameNumber_end.HasValue)
                    {
                        var newMarker = ConvertAnnotationToMarker(anno);
                        markersGotUpdated.Add(newMarker);
                        series.Markers.Add(newMarker);
                    }
                }
                else
                {
                    SetAnnotationToMarker(existMarker, anno);
                    markersGotUpdated.Add(existMarker);
                }
            }

            // Markers whose ExtData is not an Annotation are never removed here.
            if (annotations.deletedAnnotations.IsNullOrEmpty() == false)
            {
                series.Markers.RemoveAll(em =>
                {
                    Data.Annotation annotation = em.ExtData as Data.Annotation;
                    if (annotation == null)
                    {
                        return false;
                    }
                    if (annotations.deletedAnnotations.Contains(annotation.AnnotationID) == true)
                    {
                        return true;
                    }
                    return false;
                });
            }

            // Only markers touched in this batch are passed to the sort helper along with the
            // whole list.
            if (isMarkersEmpty == false)
            {
                Util.TimelineMarkersSort(series.Markers, markersGotUpdated);
            }

            // Raised even when the batch changed nothing, so listeners refresh after every sync.
            series.FireMarkersChanged();
        }

        /// <summary>
        /// Same merge as SetAnnotationSeries for the Segment Data series. Each entry's inner
        /// annotation is used, and it is not filtered by type.
        /// </summary>
        private void SetDataDetectionAnnotationSeries(Data.Annotations.SyncedDataDetectionEventArgs e)
        {
            SetCategory();
            var series = DataDetectionAnnotationSeries;
            if (series is null)
            {
                return;
            }
            var annotations = e.syncedDataDetections;
            if (annotations is null)
            {
                return;
            }

            bool isMarkersEmpty = series.Markers.IsNullOrEmpty();

            if(series.Markers == null)
            {
                series.Markers = new ObservableCollection<TimelineMarker>();
            }


            List<TimelineMarker> markersGotUpdated = new List<TimelineMarker>();

            // ToList evaluates the projection once here. A null list becomes an empty one, so the
            // loop below needs no null checks.
            var addedDD = annotations.addedDataDetections != null ? annotations.addedDataDetections.Select(a => a.annotation).ToList() : new List<Data.Annotation>();

            var updatedDD = annotations.updatedDataDetections != null ? annotations.updatedDataDetections.Select(a => a.annotation).ToList() : new List<Data.Annotation>();

            foreach (Data.Annotation anno in addedDD.Concat(updatedDD))
            {
                TimelineMarker existMarker = series.Markers.FirstOrDefault(em =>
                {
                    var extAnno = em.ExtData as Data.Annotation;
                    if (extAnno == null)
                    {
                        return false;
                    }
                    if (extAnno.AnnotationID == anno.AnnotationID)
                    {
                        return true;
                    }
                    return false;
                });

                if (existMarker is null)
                {
                    // As for annotations: no marker without both frame numbers.
                    if (anno.frameNumber.HasValue && anno.frameNumber_end.HasValue)
                    {
                        var newMarker = ConvertAnnotationToMarker(anno);
                        markersGotUpdated.Add(newMarker);
                        series.Markers.Add(newMarker);
                    }
                }
                else
                {
                    SetAnnotationToMarker(existMarker, anno);
                    markersGotUpdated.Add(existMarker);
                }
            }

            // Deletion list holds annotation IDs; as above, removal happens after adds and updates
            // in the same batch.
            List<long> deleteAnnotationsIDs = annotations.deletedDataDetections;
            if (deleteAnnotationsIDs.IsNullOrEmpty() == false)
            {
                series.Markers.RemoveAll(em =>
                {
                    Data.Annotation annotation = em.ExtData as Data.Annotation;
                    if (annotation == null)
                    {
                        return false;
                    }
                    if (deleteAnnotationsIDs.Contains(annotation.AnnotationID))
                    {
                        return true;
                    }
                    return false;
                });
            }

            if (isMarkersEmpty == false)
            {
                Util.TimelineMarkersSort(series.Markers, markersGotUpdated);
            }

            series.FireMarkersChanged();
        }
        #endregion

        #region -- Clear -- 
        /// <summary>
        /// Drops the handler's references first, so a later project open rebuilds the category
        /// through SetCategory. While an asset package is current, the method returns before
        /// touching the timeline, so only the references are dropped and the timeline entries stay.
        /// </summary>
        private void ClearTimelines()
        {
            APCategory = null;
            AnnotationSeries = null;
            DataDetectionAnnotationSeries = null;

            if (axPlayerController.currentAssetPackage != null)
            {
                return;
            }
            if (timelineManager == null)
            {
                return;
            }
            // Passes the shared base series type, so both derived series match one type argument.
            timelineManager.ClearTimelinesByType(typeof(AnnotationProjectCategory), typeof(AnnotationProjectTimelineMarkerSeries));
        }
        #endregion
    }

    /// <summary>
    /// ObservableCollection that takes lockObj around every change and every notification. While
    /// SupressNotification is true it holds back notifications and replays them as one reset.
    /// Monitor locks are reentrant, so base methods that raise events inside an already held lock
    /// do not deadlock.
    /// </summary>
    public class ObservableCollection_WithLockObj<T> : ObservableCollection<T>
    {
        /// <summary>
        /// Set when a collection change arrives during suppression; cleared once the batched reset
        /// is sent.
        /// </summary>
        private bool _havePendingNotifications;

        private bool _supressNotification = false;

        public bool SupressNotification
        {
            get { return _supressNotification; }
            // Turning suppression on raises nothing, because the flag is already true when
            // OnPropertyChanged runs. Turning it off raises the flag change and, if changes were
            // held back, Item[], Count and one Reset: e.g. five inserts while suppressed produce a
            // single Reset on release.
            set
            {
                if (_supressNotification == value)
                    return;
                _supressNotification = value;
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs(nameof(SupressNotification)));
                if (!_supressNotification
                    && _havePendingNotifications)
                {
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Item[]"));
                    OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Count"));
                    OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                    _havePendingNotifications = false;
                }
            }
        }


        /// <summary>
        /// Public so outside code can hold the same lock while reading or writing the collection.
        /// </summary>
        public object lockObj = new object();
        public ObservableCollection_WithLockObj() : base()
        {
            EnableCollectionSync();
        }
        public ObservableCollection_WithLockObj(IEnumerable<T> list) : base(list)
        {
            EnableCollectionSync();
        }
        /// <summary>
        /// Posts the registration to the application dispatcher, so it happens later on the UI
        /// thread rather than during construction. It needs Application.Current to be non-null.
        /// After registration, WPF takes lockObj when it reads the collection for bindings.
        /// </summary>
        private void EnableCollectionSync()
        {
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                BindingOperations.EnableCollectionSynchronization(this, lockObj);

            }));
        }

        /// <summary>
        /// Adds straight to Items, skipping InsertItem, so there are no per-item events, only one
        /// Reset plus Count and Item[]. These are still held back while suppression is on.
        /// </summary>
        public void AddRange(IEnumerable<T> enumerable)
        {
            lock (lockObj)
            {
                // Throws if called from inside a CollectionChanged handler while more than one
                // handler is attached.
                CheckReentrancy();

                foreach (var item in enumerable) Items.Add(item);
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Count"));
                OnPropertyChanged(new System.ComponentModel.PropertyChangedEventArgs("Item[]"));
            }
        }

        protected override void InsertItem(int index, T item)
        {
            lock (lockObj) { base.InsertItem(index, item); }
        }

        protected override void RemoveItem(int index)
        {
            lock (lockObj) { base.RemoveItem(index); }
        }

        protected override void SetItem(int index, T item)
        {
            lock (lockObj) { base.SetItem(index, item); }
        }

        protected override void MoveItem(int oldIndex, int newIndex)
        {
            lock (lockObj) { base.MoveItem(oldIndex, newIndex); }
        }

        protected override void ClearItems()
        {
            lock (lockObj) { base.ClearItems(); }
        }

        /// <summary>
        /// Property-change events dropped during suppression are not recorded; the replay in the
        /// SupressNotification setter re-sends Count and Item[] instead.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (SupressNotification)
            {
                _havePendingNotifications = true;
                return;
            }
            lock (lockObj)
            {
                base.OnCollectionChanged(e);
            }
        }

        protected override void OnPropertyChanged(System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (SupressNotification)
                return;

            lock (lockObj)
            {
                base.OnPropertyChanged(e);
            }
        }
    }
}
