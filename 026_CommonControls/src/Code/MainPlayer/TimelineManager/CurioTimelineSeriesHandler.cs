/*
 * Builds the Curio branch of the player timeline from the controller's Curio timeline data. It
 * creates a root category with child categories for people, known graphics, insights, locations,
 * audio, adult content, technical cues and sports, and converts each range from seconds to frame
 * numbers to make the markers. A bound MonitorDependencyObject relays changes to the timeline data
 * and its loading flag: a data change triggers a full rebuild through SetSeries, and a loading
 * change toggles the root's loading indicator. Person series fetch their emotion markers on a
 * BackgroundWorker the first time Show changes. Expanding categories or showing insight series
 * recomputes which insight timelines are visible, and InsigitsSeriesVisibleChangedEvent is raised
 * only when that set differs from the last one raised.
 */
using CommonClass.Applications;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.Dialog.Curio;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using CurioAPI.Data.Items;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.Video;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using static CommonControls.Code.MainPlayer.TimelineManager.CurioTimelineSeriesHandler.CurioTimelinePeopleMarkerSeries;
using static CommonControls.Code.MainPlayer.TimelineManager.CurioTimelineSeriesHandler.InsigitsSeriesVisibleChangedEventArgs;
using static CommonControls.Controls.MainPlayer.Dialog.Curio.CurioInfo;
using static CommonControls.Controls.MainPlayer.Dialog.Curio.CurioInfo.CurioTimelineData;

namespace CommonControls.Code.MainPlayer.TimelineManager {
	/// <summary>
	/// Shares two pieces of state across rebuilds: the last raised set of visible-insight keys, and
	/// the map of person timelines that currently have a worker fetching them.
	/// </summary>
	public class CurioTimelineSeriesHandler : AbstractTimelineSeriesHandler {
		/// <summary>
		/// Root and child categories use this type so that ClearTimelines can remove them by type.
		/// Per-sport sub-categories are built as plain Category instead.
		/// </summary>
		public class CurioCategory : Controls.MainPlayer.Timeline.Data.Category {
			public CurioCategory() : base() { }
		}

		/// <summary>
		/// Series type that ClearTimelines removes by type, and that PeoplesSeries_PropertyChanged
		/// casts the sender to before loading.
		/// </summary>
		public class CurioTimelineMarkerSeries : Controls.MainPlayer.Timeline.Data.TimelineMarkerSeries {
			public CurioTimelineMarkerSeries() : base() { }
		}

		/// <summary>
		/// People series add an emotion filter list to the base series. The background loader fills
		/// it only when the person's timeline has more than one emotion.
		/// </summary>
		public class CurioTimelinePeopleMarkerSeries : CurioTimelineSeriesHandler.CurioTimelineMarkerSeries {
			public CurioTimelinePeopleMarkerSeries() : base() { }

			/// <summary>
			/// List equality here is reference equality, so assigning a new list raises the
			/// notification even when its contents match the old one.
			/// </summary>
			private List<EmotionFilter> _EmotionFilters;
			public List<EmotionFilter> EmotionFilters {
				get {
					return _EmotionFilters;
				}
				set {
					if (Equals(_EmotionFilters, value)) {
						return;
					}
					_EmotionFilters = value;
					OnPropertyChanged("EmotionFilters");
				}
			}

			/// <summary>
			/// The emotion filters signal a change by raising a notification under this property's
			/// name directly, so listeners react even when this flag keeps its value.
			/// </summary>
			private bool _EmotionFiltersChanged;
			public bool EmotionFiltersChanged {
				get { return _EmotionFiltersChanged; }
				set {
					if (_EmotionFiltersChanged == value) {
						return;
					}
					_EmotionFiltersChanged = value;
					OnPropertyChanged("EmotionFiltersChanged");
				}
			}

			/// <summary>
			/// Wraps one emotion from the person's timeline with a selection flag. The handlers
			/// attached by the loader never let the last selected filter stay cleared.
			/// </summary>
			public class EmotionFilter : ObjectWithApplyDefaultValue {
				private Emotions _Emotion;
				public Emotions Emotion {
					get {
						return _Emotion;
					}
					set {
						if (object.Equals(_Emotion, value)) {
							return;
						}
						_Emotion = value;
						OnPropertyChanged("Emotion");
					}
				}

				private bool _IsSelected;
				[DefaultValue(true)]
				public bool IsSelected {
					get { return _IsSelected; }
					set {
						if (_IsSelected == value) {
							return;
						}
						_IsSelected = value;
						OnPropertyChanged("IsSelected");
					}
				}
			}
		}

		/// <summary>
		/// Raised with the current visible insight items, which may be null when nothing is
		/// visible. It fires only when the derived key set differs from the last one raised.
		/// </summary>
		public event EventHandler<InsigitsSeriesVisibleChangedEventArgs> InsigitsSeriesVisibleChangedEvent;
		/// <summary>
		/// Flattens the visible items into one key per insight group and timeline type. For
		/// example, group "g1" with SpeechToText and OCR visible gives "g1_SpeechToText" and
		/// "g1_OCR". Items with no visible timelines add no keys, and a null list gives an empty
		/// key list.
		/// </summary>
		private void OnInsigitsSeriesVisibleChanged(List<VisibleInsightItem> visibleInsightItems) {
			List<string> visibleInsightItemsKeys = new List<string>();
			if (visibleInsightItems != null) {
				foreach (var visibleInsightItem in visibleInsightItems) {
					var visibleTimelines = visibleInsightItem.visibleTimelines;
					if (!visibleTimelines.IsNullOrEmpty()) {
						var insight_group_id = visibleInsightItem.item.insight_group_id;
						foreach (var timelineType in visibleTimelines) {
							var key = insight_group_id + "_" + timelineType.ToString();
							visibleInsightItemsKeys.Add(key);
						}
					}
				}
			}
			// Once an empty set has been recorded, a further empty result raises nothing. After
			// SetSeries resets the baseline to null, the comparison below decides instead.
			if (previousVisibleInsightItemsKeys != null && previousVisibleInsightItemsKeys.Count == 0) {
				if (visibleInsightItemsKeys.IsNullOrEmpty()) {
					return;
				}
			}
			// When the key set is equivalent to the last one raised, no event is sent, so repeated
			// expand or show notifications that change nothing stay silent.
			if (visibleInsightItemsKeys.SetwiseEquivalentTo(previousVisibleInsightItemsKeys)) {
				return;
			}
			// The event carries the original items rather than the keys, so handlers can read the
			// insight items directly.
			var eventArgs = new InsigitsSeriesVisibleChangedEventArgs() {
				visibleInsightItems = visibleInsightItems
			};
			// The baseline is stored before handlers run, so a check that a handler triggers
			// compares against the new set.
			previousVisibleInsightItemsKeys = visibleInsightItemsKeys;
			this.InsigitsSeriesVisibleChangedEvent?.Invoke(this, eventArgs);
		}

		public class InsigitsSeriesVisibleChangedEventArgs : EventArgs {
			public List<VisibleInsightItem> visibleInsightItems;
			/// <summary>
			/// Pairs an insight item with the timeline types whose series are visible. The four
			/// enum values match the four series built for each insight in PrepareInsightsSeries.
			/// </summary>
			public class VisibleInsightItem {
				public CurioAPI.Data.Items.InsightItem item;
				public enum TimelineType { SpeechToText, OCR, Tag, Description }
				public List<TimelineType> visibleTimelines;
			}
		}

		/// <summary>
		/// Null means there is no baseline. SetSeries sets it back to null on every rebuild.
		/// </summary>
		private List<string> previousVisibleInsightItemsKeys = null;

		/// <summary>
		/// A WPF DependencyObject has affinity to the thread that created it, so the constructor
		/// creates this object and its bindings inside the application dispatcher.
		/// </summary>
		private MonitorDependencyObject _monitorDependencyObject;
		private MonitorDependencyObject monitorDependencyObject {
			get {
				return _monitorDependencyObject;
			}
			set {
				if (Equals(_monitorDependencyObject, value)) {
					return;
				}
				_monitorDependencyObject = value;
				OnPropertyChanged("monitorDependencyObject");
			}
		}

		/// <summary>
		/// Keys are the person records currently being fetched. A key's presence stops a second
		/// worker from starting for the same person, and the worker removes the key in its finally
		/// block.
		/// </summary>
		Dictionary<CurioTimelineData.PeopleWithTimelineData, BackgroundWorker> bwDictPeopleTimeline = new Dictionary<PeopleWithTimelineData, BackgroundWorker>();

		/// <summary>
		/// Dispatcher.Invoke is synchronous, so monitorDependencyObject is already assigned when
		/// the subscription below runs.
		/// </summary>
		public CurioTimelineSeriesHandler(TimelineManager inTimelineManager, AXPlayerController inAXPlayerController) : base(inTimelineManager, inAXPlayerController) {
			Application.Current.Dispatcher.Invoke(() => {
				monitorDependencyObject = new MonitorDependencyObject();

				{
					// Whenever the controller's curioInfo or its timelineData changes, the binding
					// updates timelineDataProperty. The change callback then raises
					// "timelineData", which rebuilds the series.
					var binding = new Binding();
					binding.Source = axPlayerController;
					binding.Path = new PropertyPath("curioInfo.timelineData");
					BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.timelineDataProperty, binding);
				}

				{
					// Mirrors the running state of the timeline-data fetch so that the root
					// category can show a loading indicator.
					var binding = new Binding();
					binding.Source = axPlayerController;
					binding.Path = new PropertyPath("curioManager.getTimelineDataTaskProcess.isRunning");
					BindingOperations.SetBinding(monitorDependencyObject, MonitorDependencyObject.timelineDataIsLoadingProperty, binding);
				}
			});

			// Removing the handler before adding it leaves exactly one subscription.
			monitorDependencyObject.PropertyChanged -= monitorDependencyObject_PropertyChanged;
			monitorDependencyObject.PropertyChanged += monitorDependencyObject_PropertyChanged;
		}

		/// <summary>
		/// A new timeline value leads to a full rebuild, and a loading-flag change only updates the
		/// indicator on the root category.
		/// </summary>
		private void monitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			if (e.PropertyName == "timelineData") {
				SetSeries();
			} else if (e.PropertyName == "timelineDataIsLoading") {
				ShowHideLoading(monitorDependencyObject.timelineDataIsLoading);
			}
		}

		/// <summary>
		/// Each call returns a new root with the fixed Curio ID and an IsExpanded listener.
		/// Collapsing the root makes GetInsightsSeriesVisibleItems return null, which can raise the
		/// visibility event.
		/// </summary>
		private CurioCategory GetCurioCategory() {
			var cISCategory = new CurioCategory() {
				ID = CategoryIDs.Curio,
				Name = "Curio"
			};
			cISCategory.PropertyChanged += CategoryIsExpanded_PropertyChanged;

			return cISCategory;
		}

		/// <summary>
		/// Loading can start before any Curio data exists. When no root is found by ID, an empty
		/// root is added and the timeline is notified, so the indicator has a node to appear on.
		/// </summary>
		private void ShowHideLoading(Boolean isLoading) {
			if (this.timelineManager == null) {
				return;
			}
			if (this.timelineManager.Data == null) {
				return;
			}
			var category = this.timelineManager.Data.Categories.FirstOrDefault(c => c.ID == CategoryIDs.Curio);
			if (category == null) {
				category = this.GetCurioCategory();
				this.timelineManager.DataAddCategory(category, null);
				this.timelineManager.FireDataChanged();
			}

			category.IsLoadingData = isLoading;
		}

		/// <summary>
		/// Resets the visibility baseline and removes all existing Curio nodes before checking for
		/// data. A missing curioInfo, missing timeline data or disabled CurioSearch feature
		/// therefore leaves the timeline with no Curio nodes rather than stale ones.
		/// </summary>
		public override void SetSeries() {
			previousVisibleInsightItemsKeys = null;
			if (this.timelineManager == null) {
				return;
			}
			if (this.timelineManager.Data == null) {
				return;
			}

			ClearTimelines();

			var curioInfo = this.axPlayerController.curioInfo;
			if (curioInfo == null) {
				return;
			}
			var timeline = curioInfo.timelineData;
			if (timeline == null) {
				return;
			}
			if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.CurioSearch)) {
				return;
			}

			// Each Prepare method returns null when it has nothing to show, and the nulls are
			// dropped below. The order of these calls sets the order of the child categories.
			List<CurioCategory> curioCategories = new List<CurioCategory>();
			curioCategories.Add(PreparePeoplesSeries(timeline));
			curioCategories.Add(PrepareLogosSeries(timeline));
			curioCategories.Add(PrepareInsightsSeries(timeline));
			curioCategories.Add(PrepareLocationsSeries(timeline));
			curioCategories.Add(PrepareAudioSeries(timeline));
			curioCategories.Add(PrepareMatureContentSeries(timeline));
			curioCategories.Add(PrepareTechnicalCuesSeries(timeline));
			curioCategories.Add(PrepareSportsSeries(timeline));

			var curioCategory = GetCurioCategory();
			// The people loader reaches this root through GetHierarchicalCategoryParent and reads
			// curioItem from this ExtData to build its API request.
			curioCategory.ExtData = curioInfo;
			List<TimelineNode> childCategories = new List<TimelineNode>();
			// The series live inside the child categories, so the top-level series list passed
			// below stays empty.
			List<TimelineMarkerSeries> curioSeries = new List<TimelineMarkerSeries>();
			foreach (var curioCategoryItem in curioCategories.Where(le => le != null)) {
				curioCategoryItem.CategoryParent = curioCategory;
				childCategories.Add(curioCategoryItem);
			}
			curioCategory.Children = childCategories;
			this.timelineManager.SetTimelineSeriesWithCategory(
				new TimelineManager.TimelineSeriesWithCategory() {
					Category = curioCategory,
					Series = curioSeries
				},
				false
			);
			this.timelineManager.FireDataChanged();

			// Reports the visible insights for the new tree against the null baseline set at the
			// start of this method.
			this.HandleInsigitsSeriesVisibleChanged();

		}

		/// <summary>
		/// Splits people into Known People and Unknown People sub-categories, with one series per
		/// person. Series start hidden and empty, and their markers are fetched only when Show
		/// changes. Returns null when there are no people, or when neither sub-category gets a
		/// series.
		/// </summary>
		private CurioCategory PreparePeoplesSeries(CurioTimelineData timeline) {
			var FrameRate = axPlayerController.FrameRate;

			List<PeopleWithTimelineData> peoples = timeline.Peoples;

			CurioCategory categoryPeoples = new CurioCategory() {
				ID = CategoryIDs.Peoples,
				Name = "Peoples",
				Type = Controls.MainPlayer.Timeline.Data.TimelineNode.NodeType.CurioPeoples
			};
			List<TimelineNode> categoryPeoplesChildren = new List<TimelineNode>();

			// This check also covers a null people list.
			if (peoples.IsNullOrEmpty()) {
				return null;
			}

			var categoryKnownPeople = new CurioCategory() {
				ID = CategoryIDs.Peoples + "_known_people",
				CategoryParent = categoryPeoples,
				Name = "Known People",
				Children = new List<TimelineNode>(),
				IsExpanded = false
			};

			// Unknown people get a separate subclass so that they can be told apart from known
			// people by type. It is still a CurioCategory, so ClearTimelines removes it too.
			var categoryUnknownPeople = new CurioUnknownPeopleCategory() {
				ID = CategoryIDs.Peoples + "_unknown_people",
				CategoryParent = categoryPeoples,
				Name = "Unknown People",
				Children = new List<TimelineNode>(),
				IsExpanded = false
			};

			foreach (var peopleWithTimeline in peoples) {
				var isKnownPeople = peopleWithTimeline.People.is_known;
				var currentCategory = isKnownPeople ? categoryKnownPeople : categoryUnknownPeople;

				var peoplesSeries = new CurioTimelinePeopleMarkerSeries();
				peoplesSeries.CategoryParent = currentCategory;
				// Every unknown person's series carries the same title, and only known people show
				// their name.
				peoplesSeries.SeriesName = isKnownPeople ? peopleWithTimeline.People.name : "Unknown name";
				var peoplesMarkers = new System.Collections.ObjectModel.ObservableCollection<Controls.MainPlayer.Timeline.Data.TimelineMarker>();
				peoplesSeries.Markers = peoplesMarkers;
				// The series starts hidden with an empty marker collection. The first Show change
				// triggers PeoplesSeriesLoadData.
				peoplesSeries.Show = false;
				peoplesSeries.ShowImageInHeader = true;
				// The loader reads person_id from this record and stores the fetched Timeline back
				// on it, which acts as a cache across Show toggles.
				peoplesSeries.ExtData = peopleWithTimeline;

				peoplesSeries.PropertyChanged -= PeoplesSeries_PropertyChanged;
				peoplesSeries.PropertyChanged += PeoplesSeries_PropertyChanged;

				currentCategory.Children.Add(peoplesSeries);
			}

			if (!categoryKnownPeople.Children.IsNullOrEmpty()) {
				categoryPeoplesChildren.Add(categoryKnownPeople);
			}

			if (!categoryUnknownPeople.Children.IsNullOrEmpty()) {
				categoryPeoplesChildren.Add(categoryUnknownPeople);
			}

			if (categoryPeoplesChildren.Count() <= 0) {
				return null;
			}
			categoryPeoples.Children = categoryPeoplesChildren;

			return categoryPeoples;
		}

		/// <summary>
		/// Any Show change, on or off, calls the loader. Its guards turn repeat calls into no-ops
		/// once a timeline is cached or a fetch is running.
		/// </summary>
		private void PeoplesSeries_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			if (e.PropertyName == "Show") {
				CurioTimelineMarkerSeries series = (sender as CurioTimelineMarkerSeries);
				PeoplesSeriesLoadData(series);
			}
		}

		/// <summary>
		/// Starts a fetch only when the series sits under the Curio root, carries person data, has
		/// no cached Timeline and has no worker already running. The worker receives the series and
		/// the root as a two-element array.
		/// </summary>
		private void PeoplesSeriesLoadData(CurioTimelineMarkerSeries series) {
			if (series == null) {
				return;
			}

			var category = series.GetHierarchicalCategoryParent(c => c.ID == CategoryIDs.Curio);
			if (category == null) {
				return;
			}

			var peopleWithTimeline = series.ExtData as PeopleWithTimelineData;
			if (peopleWithTimeline == null) {
				return;
			}

			// A non-null Timeline means the data was already fetched. If the API returns null,
			// Timeline stays null and the next Show change retries.
			if (peopleWithTimeline.Timeline != null) {
				return;
			}

			if (this.bwDictPeopleTimeline.ContainsKey(peopleWithTimeline)) {
				return;
			}

			var bw = new BackgroundWorker() {
				WorkerSupportsCancellation = true
			};
			// The entry is added before the worker starts, so a Show toggle during the fetch finds
			// it and returns.
			this.bwDictPeopleTimeline.Add(peopleWithTimeline, bw);

			// Runs on a thread-pool thread. An exception anywhere in this block ends the work, and
			// the finally block still runs.
			bw.DoWork += (bw_sender, bw_e) => {
				PeopleWithTimelineData bw_peopleWithTimeline = null;
				try {
					object[] objArray = bw_e.Argument as object[];
					if (objArray.Count() < 2) {
						return;
					}
					var bw_series_people = objArray[0] as CurioTimelineMarkerSeries;
					if (bw_series_people == null) {
						return;
					}

					bw_peopleWithTimeline = bw_series_people.ExtData as PeopleWithTimelineData;
					if (bw_peopleWithTimeline == null) {
						return;
					}

					var bw_category_curio = (objArray[1] as CurioCategory);
					var bw_curioInfo = (bw_category_curio.ExtData as CurioInfo);
					if (bw_curioInfo == null) {
						return;
					}
					var bw_curioItem = bw_curioInfo.curioItem;
					if (bw_curioItem == null) {
						return;
					}
					var bw_curioManager = this.axPlayerController.curioManager;
					// A blocking API call whose result is stored on the shared person record. This
					// happens even when the person later turns out to have no emotions, so such
					// people are not fetched again.
					bw_peopleWithTimeline.Timeline = bw_curioManager.api.GetTimelinePeople(bw_curioItem._id, bw_peopleWithTimeline.People.person_id);
					if (bw_peopleWithTimeline.Timeline == null) {
						return;
					}

					var person = bw_peopleWithTimeline.Timeline.person;
					if (person == null) {
						return;
					}
					if (person.emotions.IsNullOrEmpty()) {
						return;
					}

					// Creates one marker per histogram bin of every emotion, tagged with that
					// emotion. For example, a bin starting at 1.5 s at 25 fps gives 37.5, which
					// GetNearestFrameNo turns into a frame number.
					var markers = new System.Collections.ObjectModel.ObservableCollection<TimelineMarker>();
					double FrameRate = axPlayerController.FrameRate;
					foreach (var emotion in person.emotions) {
						if (!emotion.histogram.IsNullOrEmpty()) {
							foreach (var histogram in emotion.histogram) {
								markers.Add(new TimelineMarker() {
									Start = VideoHelper.GetNearestFrameNo(histogram.start * FrameRate),
									End = VideoHelper.GetNearestFrameNo(histogram.end * FrameRate),
									ExtData = new PeopleMarkerData() {
										Emotion = emotion.emotion,
										Histogram = histogram
									}
								});
							}
						}
					}
					// Filters are built only for people series with more than one emotion, since a
					// single emotion leaves nothing to filter. The type check passes for both
					// known and unknown people.
					if (bw_series_people is CurioTimelinePeopleMarkerSeries) {
						if (!person.emotions.IsNullOrEmpty() && person.emotions.Count > 1) {
							var bw_series_unknown_people = (CurioTimelinePeopleMarkerSeries)bw_series_people;

							List<EmotionFilter> emotionFilters = null;
							// Each handler is attached after the initializer sets Emotion, so
							// building the list raises nothing. emotionFilters is also assigned
							// before any later change reads it.
							emotionFilters = person.emotions.Select(e => {
								var emotionFilter = new EmotionFilter() {
									Emotion = e,
								};
								emotionFilter.PropertyChanged += (ef_sender, ef_e) => {
									// Clearing the last selected filter selects it again, so at
									// least one emotion stays shown. That assignment raises this
									// handler once more, and Any then finds a selection.
									if (!emotionFilters.Any(efi => efi.IsSelected)) {
										((EmotionFilter)ef_sender).IsSelected = true;
									}

									bw_series_unknown_people.OnPropertyChanged("EmotionFiltersChanged");
								};
								return emotionFilter;
							}).ToList();
							bw_series_unknown_people.EmotionFilters = emotionFilters;
							// On each filter change, every marker is hidden and then shown again
							// only if its emotion string is among the selected ones. For example,
							// with only "happy" selected, a "sad" marker stays hidden.
							bw_series_unknown_people.PropertyChanged += (bws_sender, bws_e) => {
								if (bws_e.PropertyName == "EmotionFiltersChanged") {
									CurioTimelinePeopleMarkerSeries series_unknown_people = (bws_sender as CurioTimelinePeopleMarkerSeries);
									var emotions = series_unknown_people.EmotionFilters.Where(ef => ef.IsSelected).Select(ef => ef.Emotion.emotion).ToList();
									// This is the same collection that is assigned to the series
									// below, so changes here apply to the displayed markers.
									markers
											   .ForEach(m => {
												   m.IsHidden = true;
												   var emotion = m.ExtData as PeopleMarkerData;
												   if (emotion == null) {
													   return;
												   }
												   if (emotions.Contains(emotion.Emotion)) {
													   m.IsHidden = false;
												   }
											   });
									// The markers were changed in place, so the series is told
									// explicitly to redraw.
									series_unknown_people.FireMarkersChanged();

								}
							};
						}
					}
					bw_series_people.Markers = markers;
				} catch (Exception) {
				} finally {
					// Removing the entry lets a later Show change start a new fetch for this
					// person if Timeline is still null.
					if (bw_peopleWithTimeline != null) {
						lock (this.bwDictPeopleTimeline) {
							if (this.bwDictPeopleTimeline.ContainsKey(bw_peopleWithTimeline)) {
								this.bwDictPeopleTimeline.Remove(bw_peopleWithTimeline);
							}
						}
					}
				}
			};
			// Clears the indicator whether the fetch succeeded, returned early or threw.
			bw.RunWorkerCompleted += (bwc_sender, bwc_e) => {
				series.IsLoadingData = false;
			};

			series.IsLoadingData = true;
			bw.RunWorkerAsync(new object[] { series, category });
		}

		/// <summary>
		/// Builds one series per logo that has ranges, with the title-cased logo name as its title.
		/// ToTitleCase leaves all-caps words unchanged, so "blue star" becomes "Blue Star" and
		/// "XYZ" stays "XYZ".
		/// </summary>
		private CurioCategory PrepareLogosSeries(CurioTimelineData timeline) {
			double FrameRate = axPlayerController.FrameRate;

			TimelineLogos logos = timeline.Logos;

			CurioCategory categoryLogos = new CurioCategory() {
				ID = CategoryIDs.Logos,
				Name = "Known graphics",
				Type = Controls.MainPlayer.Timeline.Data.TimelineNode.NodeType.CurioLogos
			};
			List<TimelineNode> categoryLogosChildren = new List<TimelineNode>();

			if (logos != null) {
				foreach (var logo in logos.logos) {
					if (!logo.logoRange.IsNullOrEmpty()) {
						var logoSeries = new CurioTimelineMarkerSeries();
						logoSeries.CategoryParent = categoryLogos;
						logoSeries.SeriesName = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(logo.LogoName);
						var logoMarkers = new System.Collections.ObjectModel.ObservableCollection<Controls.MainPlayer.Timeline.Data.TimelineMarker>();
						foreach (var logoRange in logo.logoRange) {
							logoMarkers.Add(new TimelineMarker() {
								Start = VideoHelper.GetNearestFrameNo(logoRange.start * FrameRate),
								End = VideoHelper.GetNearestFrameNo(logoRange.end * FrameRate),
							});
						}
						logoSeries.Markers = logoMarkers;
						if (!logoSeries.Markers.IsNullOrEmpty())
						{
							categoryLogosChildren.Add(logoSeries);
						}
					}
				}
			}

			if (categoryLogosChildren.Count() <= 0) {
				return null;
			}
			categoryLogos.Children = categoryLogosChildren;

			return categoryLogos;
		}

		/// <summary>
		/// Builds one sub-category per insight, with up to four series: speech, OCR, tags and
		/// descriptions. Each series keeps its raw list in ExtData, and
		/// GetInsightsSeriesVisibleItems later identifies the timeline type from that list's
		/// element type.
		/// </summary>
		private CurioCategory PrepareInsightsSeries(CurioTimelineData timeline) {
			double FrameRate = axPlayerController.FrameRate;

			TimelineInsights insights = timeline.Insights;

			CurioCategory categoryInsights = new CurioCategory() {
				ID = CategoryIDs.Insights,
				Name = "Insights",
				Type = Controls.MainPlayer.Timeline.Data.TimelineNode.NodeType.CurioInsights
			};
			// Expanding or collapsing the Insights category changes which insight series count as
			// visible.
			categoryInsights.PropertyChanged += CategoryIsExpanded_PropertyChanged;
			List<TimelineNode> categoryInsightsChildren = new List<TimelineNode>();

			if ((insights != null) && (insights.insights != null)) {
				foreach (var insight in insights.insights) {
					// The insight object is stored in ExtData so that it can be read back as an
					// InsightItem when visibility is reported.
					var categoryInsight = new CurioCategory() {
						ID = CategoryIDs.Insights + "_" + insight.name,
						Name = insight.name,
						CategoryParent = categoryInsights,
						ExtData = insight
					};
					categoryInsight.PropertyChanged += CategoryIsExpanded_PropertyChanged;
					var categoryInsightChildren = new List<TimelineNode>();

					// An insight without a combined timeline is skipped; the other insights
					// are still shown.
					if (insight.combined_timeline == null) {
						continue;
					}
					var combined_speech = insight.combined_timeline.speech_to_text;
					if (!combined_speech.IsNullOrEmpty()) {
						var speechSeries = new CurioTimelineMarkerSeries() {
							CategoryParent = categoryInsight,
							SeriesName = "Speech-To-Text",
							ExtData = combined_speech
						};
						// Showing or hiding a series recomputes the visible insight timelines.
						speechSeries.PropertyChanged += SeriesShow_PropertyChanged;
						var speechMarkers = new System.Collections.ObjectModel.ObservableCollection<Controls.MainPlayer.Timeline.Data.TimelineMarker>();
						foreach (var speech in combined_speech) {
							speechMarkers.Add(new TimelineMarker() {
								Start = VideoHelper.GetNearestFrameNo(speech.start * FrameRate),
								End = VideoHelper.GetNearestFrameNo(speech.end * FrameRate)
							});
						}
						speechSeries.Markers = speechMarkers;
						categoryInsightChildren.Add(speechSeries);
					}

					var combined_ocr = insight.combined_timeline.ocr;
					if (!combined_ocr.IsNullOrEmpty()) {
						var ocrSeries = new CurioTimelineMarkerSeries() {
							CategoryParent = categoryInsight,
							SeriesName = "Visual Text (OCR)",
							ExtData = combined_ocr
						};
						ocrSeries.PropertyChanged += SeriesShow_PropertyChanged;
						var ocrMarkers = new System.Collections.ObjectModel.ObservableCollection<Controls.MainPlayer.Timeline.Data.TimelineMarker>();
						foreach (var ocr in combined_ocr) {
							ocrMarkers.Add(new TimelineMarker() {
								Start = VideoHelper.GetNearestFrameNo(ocr.start * FrameRate),
								End = VideoHelper.GetNearestFrameNo(ocr.end * FrameRate)
							});
						}
						ocrSeries.Markers = ocrMarkers;
						categoryInsightChildren.Add(ocrSeries);
					}

					var combined_tag = insight.combined_timeline.tag;
					if (!combined_tag.IsNullOrEmpty()) {
						var tagSeries = new CurioTimelineMarkerSeries() {
							CategoryParent = categoryInsight,
							SeriesName = "Tags",
							ExtData = combined_tag
						};
						tagSeries.PropertyChanged += SeriesShow_PropertyChanged;
						var tagMarkers = new System.Collections.ObjectModel.ObservableCollection<Controls.MainPlayer.Timeline.Data.TimelineMarker>();
						foreach (var tag in combined_tag) {
							tagMarkers.Add(new TimelineMarker() {
								Start = VideoHelper.GetNearestFrameNo(tag.start * FrameRate),
								End = VideoHelper.GetNearestFrameNo(tag.end * FrameRate)
							});
						}
						tagSeries.Markers = tagMarkers;
						categoryInsightChildren.Add(tagSeries);
					}

					var combined_description = insight.combined_timeline.description;
					if (!combined_description.IsNullOrEmpty()) {
						var descriptionSeries = new CurioTimelineMarkerSeries() {
							CategoryParent = categoryInsight,
							SeriesName = "Scene Descriptions",
							ExtData = combined_description
						};
						descriptionSeries.PropertyChanged += SeriesShow_PropertyChanged;
						var descriptionMarkers = new System.Collections.ObjectModel.ObservableCollection<Controls.MainPlayer.Timeline.Data.TimelineMarker>();
						foreach (var description in combined_description) {
							descriptionMarkers.Add(new TimelineMarker() {
								Start = VideoHelper.GetNearestFrameNo(description.start * FrameRate),
								End = VideoHelper.GetNearestFrameNo(description.end * FrameRate)
							});
						}
						descriptionSeries.Markers = descriptionMarkers;
						categoryInsightChildren.Add(descriptionSeries);
					}

					categoryInsight.Children = categoryInsightChildren;
					// Insights with no non-empty timeline lists are left out of the tree.
					if (!categoryInsight.Children.IsNullOrEmpty()) {
						categoryInsightsChildren.Add(categoryInsight);
					}
				}
			}

			if (categoryInsightsChildren.Count() <= 0) {
				return null;
			}
			categoryInsights.Children = categoryInsightsChildren;

			return categoryInsights;
		}

		/// <summary>
		/// Returns null when there is no data, when the Curio root is missing or collapsed, when no
		/// Insights category is found, or when no insight series is visible. Otherwise it returns
		/// one item per insight category with visible series, listing the types of those series.
		/// </summary>
		public List<VisibleInsightItem> GetInsightsSeriesVisibleItems() {
			if (this.timelineManager.Data == null) {
				return null;
			}
			if (this.timelineManager.Data.Categories.IsNullOrEmpty()) {
				return null;
			}

			var categoryCurio = this.timelineManager.Data.Categories
														.FirstOrDefault(c => c.ID == CategoryIDs.Curio);
			if (categoryCurio == null) {
				return null;
			}
			if (!categoryCurio.IsExpanded) {
				return null;
			}

			// Searches the root's descendant categories for the first one whose ID is the Insights
			// ID.
			var categoryInsights = categoryCurio.GetFirstChildren(
						c => c.Children.OfType<Controls.MainPlayer.Timeline.Data.Category>(),
						cc => cc.ID == CategoryIDs.Insights);
			if (categoryInsights == null) {
				return null;
			}

			var visibleInsightItems = new List<VisibleInsightItem>();
			foreach (var insightCategory in categoryInsights.Children.OfType<Controls.MainPlayer.Timeline.Data.Category>()) {
				var insightSeriesVisible = insightCategory.Children
													 .OfType<Controls.MainPlayer.Timeline.Data.TimelineMarkerSeries>()
													 .Where(s => s.IsActualVisible);
				if (!insightSeriesVisible.IsNullOrEmpty()) {
					var item = insightCategory.ExtData as CurioAPI.Data.Items.InsightItem;
					if (item != null) {
						VisibleInsightItem visibleInsightItem = new VisibleInsightItem() {
							item = item,
							visibleTimelines = new List<VisibleInsightItem.TimelineType>()
						};
						foreach (var insightSeriesVisibleItem in insightSeriesVisible) {
							// Maps each visible series back to its timeline type by the element
							// type of its ExtData list. Series whose ExtData matches none of the
							// four are ignored.
							if (insightSeriesVisibleItem.ExtData is List<CurioAPI.Data.Items.SpeechToText>) {
								visibleInsightItem.visibleTimelines.Add(VisibleInsightItem.TimelineType.SpeechToText);
							} else if (insightSeriesVisibleItem.ExtData is List<CurioAPI.Data.Items.Ocr>) {
								visibleInsightItem.visibleTimelines.Add(VisibleInsightItem.TimelineType.OCR);
							} else if (insightSeriesVisibleItem.ExtData is List<CurioAPI.Data.Items.Tag>) {
								visibleInsightItem.visibleTimelines.Add(VisibleInsightItem.TimelineType.Tag);
							} else if (insightSeriesVisibleItem.ExtData is List<CurioAPI.Data.Items.Description>) {
								visibleInsightItem.visibleTimelines.Add(VisibleInsightItem.TimelineType.Description);
							}
						}
						if (!visibleInsightItem.visibleTimelines.IsNullOrEmpty()) {
							visibleInsightItems.Add(visibleInsightItem);
						}
					}
				}
			}
			// Null is returned instead of an empty list. OnInsigitsSeriesVisibleChanged turns both
			// into an empty key list.
			if (visibleInsightItems.Count() == 0) {
				return null;
			}
			return visibleInsightItems;
		}

		private void HandleInsigitsSeriesVisibleChanged() {
			var visibleInsightItems = GetInsightsSeriesVisibleItems();
			this.OnInsigitsSeriesVisibleChanged(visibleInsightItems);
		}

		/// <summary>
		/// Attached to the Curio root, the Insights category and each insight category, because
		/// expansion changes what counts as visible.
		/// </summary>
		private void CategoryIsExpanded_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			if (e.PropertyName == "IsExpanded") {
				HandleInsigitsSeriesVisibleChanged();
			}
		}

		/// <summary>
		/// Attached to each insight series, so every change to Show re-checks the visible set.
		/// </summary>
		private void SeriesShow_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			if (e.PropertyName == "Show") {
				HandleInsigitsSeriesVisibleChanged();
			}
		}

		/// <summary>
		/// Same pattern as logos: one series per location that has ranges. Location names are used
		/// without title-casing.
		/// </summary>
		private CurioCategory PrepareLocationsSeries(CurioTimelineData timeline) {
			double FrameRate = axPlayerController.FrameRate;

			TimelineLocations locations = timeline.Locations;

			CurioCategory categoryLocations = new CurioCategory() {
				ID = CategoryIDs.Locations,
				Name = "Locations",
				Type = Controls.MainPlayer.Timeline.Data.TimelineNode.NodeType.CurioLocations
			};
			List<TimelineNode> categoryLocationsChildren = new List<TimelineNode>();

			if (locations != null) {
				foreach (var location in locations.locations) {
					if (!location.locationRange.IsNullOrEmpty()) {
						var locationSeries = new CurioTimelineMarkerSeries();
						locationSeries.CategoryParent = categoryLocations;
						locationSeries.SeriesName = location.LocationName;
						var logoMarkers = new System.Collections.ObjectModel.ObservableCollection<Controls.MainPlayer.Timeline.Data.TimelineMarker>();
						foreach (var locationRange in location.locationRange) {
							logoMarkers.Add(new TimelineMarker() {
								Start = VideoHelper.GetNearestFrameNo(locationRange.start * FrameRate),
								End = VideoHelper.GetNearestFrameNo(locationRange.end * FrameRate),
							});
						}
						locationSeries.Markers = logoMarkers;
						categoryLocationsChildren.Add(locationSeries);
					}
				}
			}

			if (categoryLocationsChildren.Count() <= 0) {
				return null;
			}
			categoryLocations.Children = categoryLocationsChildren;

			return categoryLocations;
		}

		/// <summary>
		/// Builds one series per audio type that has ranges, titled with the type name as given.
		/// </summary>
		private CurioCategory PrepareAudioSeries(CurioTimelineData timeline) {
			double FrameRate = axPlayerController.FrameRate;

			TimelineAudioContent audio = timeline.Audio;

			CurioCategory categoryAudio = new CurioCategory() {
				ID = CategoryIDs.Audio,
				Name = "Audio",
				Type = Controls.MainPlayer.Timeline.Data.TimelineNode.NodeType.CurioAudio
			};
			List<TimelineNode> categoryAudioChildren = new List<TimelineNode>();

			if (audio != null) {
				foreach (var audioItem in audio.audio) {
					if (!audioItem.audioRange.IsNullOrEmpty()) {
						var audioSeries = new CurioTimelineMarkerSeries();
						audioSeries.CategoryParent = categoryAudio;
						audioSeries.SeriesName = audioItem.AudioTypeName;
						var logoMarkers = new System.Collections.ObjectModel.ObservableCollection<Controls.MainPlayer.Timeline.Data.TimelineMarker>();
						foreach (var audioRange in audioItem.audioRange) {
							logoMarkers.Add(new TimelineMarker() {
								Start = VideoHelper.GetNearestFrameNo(audioRange.start * FrameRate),
								End = VideoHelper.GetNearestFrameNo(audioRange.end * FrameRate),
							});
						}
						audioSeries.Markers = logoMarkers;
						categoryAudioChildren.Add(audioSeries);
					}
				}
			}

			if (categoryAudioChildren.Count() <= 0) {
				return null;
			}
			categoryAudio.Children = categoryAudioChildren;

			return categoryAudio;
		}

		/// <summary>
		/// Builds one series per adult-content type that has ranges, with the type name
		/// title-cased.
		/// </summary>
		private CurioCategory PrepareMatureContentSeries(CurioTimelineData timeline) {
			double FrameRate = axPlayerController.FrameRate;

			TimelineMatureContent matureContent = timeline.MatureContent;

			CurioCategory categoryMatureContent = new CurioCategory() {
				ID = CategoryIDs.MatureContent,
				Name = "Adult content",
				Type = Controls.MainPlayer.Timeline.Data.TimelineNode.NodeType.CurioMatureContent
			};
			List<TimelineNode> categoryMatureContentChildren = new List<TimelineNode>();

			if (matureContent != null) {
				foreach (var item in matureContent.matureContent) {
					if (!item.matureContentRange.IsNullOrEmpty()) {
						var series = new CurioTimelineMarkerSeries();
						series.CategoryParent = categoryMatureContent;
						series.SeriesName = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(item.MatureContentTypeName);
						var markers = new System.Collections.ObjectModel.ObservableCollection<Controls.MainPlayer.Timeline.Data.TimelineMarker>();
						foreach (var matureContentRange in item.matureContentRange) {
							markers.Add(new TimelineMarker() {
								Start = VideoHelper.GetNearestFrameNo(matureContentRange.start * FrameRate),
								End = VideoHelper.GetNearestFrameNo(matureContentRange.end * FrameRate),
							});
						}
						series.Markers = markers;
						categoryMatureContentChildren.Add(series);
					}
				}
			}

			if (categoryMatureContentChildren.Count() <= 0) {
				return null;
			}
			categoryMatureContent.Children = categoryMatureContentChildren;

			return categoryMatureContent;
		}

		/// <summary>
		/// Builds one series per technical-cue type that has ranges. Titles come from the map
		/// below, and codes missing from the map keep their raw name; for example "slates" becomes
		/// "Clapperboards".
		/// </summary>
		private CurioCategory PrepareTechnicalCuesSeries(CurioTimelineData timeline) {
			double FrameRate = axPlayerController.FrameRate;

			TimelineTechnicalCues technicalCues = timeline.TechnicalCues;

			CurioCategory categoryTechnicalCues = new CurioCategory() {
				ID = CategoryIDs.TechnicalCues,
				Name = "Technical cues",
				Type = Controls.MainPlayer.Timeline.Data.TimelineNode.NodeType.CurioTechnicalCues
			};
			List<TimelineNode> categoryTechnicalCuesChildren = new List<TimelineNode>();

			if (technicalCues != null) {
				Dictionary<string, string> typeToTitleDict = new Dictionary<string, string>() {
					{ "black_frames", "Black Frames" },
					{"color_bars", "Color bars" },
					{"credits", "Credits" },
					{"silence", "Silence" },
					{"slates", "Clapperboards" },
					{"start_end", "Start & End Times" },
					{"texted", "Texted" },
					{"textless", "Textless" }
				};
				foreach (var item in technicalCues.technicalCues) {
					if (!item.technicalCuesRange.IsNullOrEmpty()) {
						var series = new CurioTimelineMarkerSeries();
						series.CategoryParent = categoryTechnicalCues;
						var typeName = item.TechnicalCuesTypeName;
						if (typeToTitleDict.ContainsKey(item.TechnicalCuesTypeName)) {
							typeName = typeToTitleDict[item.TechnicalCuesTypeName];
						}
						series.SeriesName = typeName;
						var markers = new System.Collections.ObjectModel.ObservableCollection<Controls.MainPlayer.Timeline.Data.TimelineMarker>();
						foreach (var technicalCuesRange in item.technicalCuesRange) {
							markers.Add(new TimelineMarker() {
								Start = VideoHelper.GetNearestFrameNo(technicalCuesRange.start * FrameRate),
								End = VideoHelper.GetNearestFrameNo(technicalCuesRange.end * FrameRate),
							});
						}
						series.Markers = markers;
						categoryTechnicalCuesChildren.Add(series);
					}
				}
			}

			if (categoryTechnicalCuesChildren.Count() <= 0) {
				return null;
			}
			categoryTechnicalCues.Children = categoryTechnicalCuesChildren;

			return categoryTechnicalCues;
		}

		/// <summary>
		/// Builds two levels: one category per sport, and under it one series per event that has
		/// ranges. A sport is kept only if at least one of its events produced a series.
		/// </summary>
		private CurioCategory PrepareSportsSeries(CurioTimelineData timeline) {
			double FrameRate = axPlayerController.FrameRate;

			TimelineSports sports = timeline.Sports;

			CurioCategory categorySports = new CurioCategory() {
				ID = CategoryIDs.Sports,
				Name = "Sports",
				Type = Controls.MainPlayer.Timeline.Data.TimelineNode.NodeType.CurioSports
			};
			List<TimelineNode> categorySportChildren = new List<TimelineNode>();

			if (sports != null) {
				foreach (var sport in sports.sports) {
					if (!sport.Events.IsNullOrEmpty()) {
						var categoryCurioSport = new Controls.MainPlayer.Timeline.Data.Category() {
							ID = CategoryIDs.Sports + "_" + sport.Name,
							Name = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(sport.Name),
							CategoryParent = categorySports,
							ExtData = sport
						};
						var categoryCurioSportChildren = new List<TimelineNode>();

						foreach (var evnt in sport.Events) {
							if (!evnt.Ranges.IsNullOrEmpty()) {
								var series = new CurioTimelineMarkerSeries();
								series.CategoryParent = categoryCurioSport;
								series.SeriesName = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ToTitleCase(evnt.Name);
								var markers = new System.Collections.ObjectModel.ObservableCollection<Controls.MainPlayer.Timeline.Data.TimelineMarker>();
								foreach (var sportRange in evnt.Ranges) {
									markers.Add(new TimelineMarker() {
										Start = VideoHelper.GetNearestFrameNo(sportRange.start * FrameRate),
										End = VideoHelper.GetNearestFrameNo(sportRange.end * FrameRate),
									});
								}
								series.Markers = markers;
								categoryCurioSportChildren.Add(series);
							}
						}

						if (!categoryCurioSportChildren.IsNullOrEmpty()) {
							categoryCurioSport.Children = categoryCurioSportChildren;
							categorySportChildren.Add(categoryCurioSport);
						}
					}
				}
			}

			if (categorySportChildren.Count() <= 0) {
				return null;
			}
			categorySports.Children = categorySportChildren;

			return categorySports;
		}

		private CurioCategory PrepareLabelsSeries(CurioTimelineData timeline) {
			var FrameRate = axPlayerController.FrameRate;

			var labels = timeline.Labels;

			CurioCategory categoryLabels = new CurioCategory() {
				ID = CategoryIDs.Labels,
				Name = "Labels",
				Type = Controls.MainPlayer.Timeline.Data.TimelineNode.NodeType.CurioLabels
			};
			List<TimelineNode> categoryLabelChildren = new List<TimelineNode>();

			if (categoryLabelChildren.Count() <= 0) {
				return null;
			}
			categoryLabels.Children = categoryLabelChildren;

			return categoryLabels;
		}

		/// <summary>
		/// Removes timeline nodes by their Curio types, so everything built as CurioCategory or
		/// CurioTimelineMarkerSeries is removed.
		/// </summary>
		private void ClearTimelines() {
			if (this.timelineManager == null) {
				return;
			}
			this.timelineManager.ClearTimelinesByType(typeof(CurioCategory), typeof(CurioTimelineMarkerSeries));
		}

		/// <summary>
		/// IDs used to find the root by ID, to look up ancestors and to search children. Derived
		/// IDs add suffixes, for example "Curio_Peoples_known_people", or "Curio_Insights_"
		/// followed by the insight name.
		/// </summary>
		public class CategoryIDs {
			const string Prefix = "Curio_";

			public const string Curio = Prefix + "Curio";
			public const string Peoples = Prefix + "Peoples";
			public const string Logos = Prefix + "Logos";
			public const string Insights = Prefix + "Insights";
			public const string Locations = Prefix + "Locations";
			public const string Audio = Prefix + "Audio";
			public const string MatureContent = Prefix + "MatureContent";
			public const string TechnicalCues = Prefix + "TechnicalCues";
			public const string Sports = Prefix + "Sports";
			public const string Labels = Prefix + "Labels";
		}

		/// <summary>
		/// Turns WPF binding updates into PropertyChanged notifications. Bindings write through
		/// SetValue and bypass the CLR setters, so the registered change callbacks are what raise
		/// the events.
		/// </summary>
		public class MonitorDependencyObject : DependencyObject, INotifyPropertyChanged {
			public event PropertyChangedEventHandler PropertyChanged;
			public virtual void OnPropertyChanged(string propertyName) {
				this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}

			/// <summary>
			/// Registered without an explicit default, so the initial value is null, and the
			/// callback runs whenever the bound value changes.
			/// </summary>
			public static readonly DependencyProperty timelineDataProperty = DependencyProperty.Register("timelineData", typeof(CurioTimelineData), typeof(MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnTimelineDataChanged)));
			private static void OnTimelineDataChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e) {
				MonitorDependencyObject currentObject = d as MonitorDependencyObject;
				if (currentObject == null) {
					return;
				}
				currentObject.OnPropertyChanged("timelineData");
			}
			public CurioTimelineData timelineData {
				get {
					return (CurioTimelineData)GetValue(timelineDataProperty);
				}
				set {
					if (object.Equals(timelineData, value)) {
						return;
					}

					SetValue(timelineDataProperty, value);
					this.OnPropertyChanged("timelineData");
				}
			}

			/// <summary>
			/// Bound to the fetch's isRunning flag. As a bool property, its default is false.
			/// </summary>
			public static readonly DependencyProperty timelineDataIsLoadingProperty = DependencyProperty.Register("timelineDataIsLoading", typeof(bool), typeof(MonitorDependencyObject), new FrameworkPropertyMetadata(new PropertyChangedCallback(OnTimelineDataIsLoadingChanged)));
			private static void OnTimelineDataIsLoadingChanged(System.Windows.DependencyObject d, DependencyPropertyChangedEventArgs e) {
				MonitorDependencyObject currentObject = d as MonitorDependencyObject;
				if (currentObject == null) {
					return;
				}
				currentObject.OnPropertyChanged("timelineDataIsLoading");
			}
			public bool timelineDataIsLoading {
				get {
					return (bool)GetValue(timelineDataIsLoadingProperty);
				}
				set {
					if (this.timelineDataIsLoading == value) {
						return;
					}

					SetValue(timelineDataIsLoadingProperty, value);
					this.OnPropertyChanged("timelineDataIsLoading");
				}
			}
		}

		public class CurioUnknownPeopleCategory : CurioCategory {
			public CurioUnknownPeopleCategory() : base() { }
		}

		/// <summary>
		/// Attached as ExtData to each person marker. The emotion filter compares its Emotion
		/// string against the emotions of the selected filters.
		/// </summary>
		public class PeopleMarkerData : INotifyPropertyChanged {
			/// <summary>
			/// The field: target applies the attribute to the event's backing field, which keeps
			/// subscribers out of serialization.
			/// </summary>
			[field: NonSerialized]
			public event PropertyChangedEventHandler PropertyChanged;
			public virtual void OnPropertyChanged(string propertyName) {
				// Copying the delegate to a local means a concurrent unsubscribe cannot null it
				// between the check and the call.
				var eh = this.PropertyChanged;
				if (eh != null) {
					eh(this, new PropertyChangedEventArgs(propertyName));
				}
			}

			private string _Emotion;
			public string Emotion {
				get {
					return _Emotion;
				}
				set {
					// Ordinal, case-sensitive comparison, which matches the default string
					// equality used by the filter's Contains check.
					if (string.Equals(_Emotion, value, StringComparison.Ordinal)) {
						return;
					}
					_Emotion = value;
					OnPropertyChanged("Emotion");
				}
			}

			private Histogram _Histogram;
			public Histogram Histogram {
				get {
					return _Histogram;
				}
				set {
					if (object.Equals(_Histogram, value)) {
						return;
					}
					_Histogram = value;
					OnPropertyChanged("Histogram");
				}
			}
		}
	}
}
