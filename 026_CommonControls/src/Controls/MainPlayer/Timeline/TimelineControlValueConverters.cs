/*
 * Multi-value converters that link timeline controls to view state, mostly through side effects
 * rather than through returned values. One scrollbar converter maps the MarkersState display
 * window onto the scrollbar position, and its ValueChanged handler maps user scrolling back into
 * DisplayMinimum and DisplayMaximum. The other scrollbar converter sizes the thumb from the zoom
 * factor. The remaining converters choose a marker renderer for a series, refresh annotation
 * marker brushes, and build the caption for the emotion filter selection.
 */
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using CommonControls.resources;
using CurioAPI.Data.Items;
using Npgsql;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace CommonControls.Controls.MainPlayer.Timeline
{
	/// <summary>
	/// Links the scrollbar to the visible window in both directions through one converter instance.
	/// Convert writes ScrollBar.Value, and the handler writes user scrolling back. The instance
	/// keeps the last Timeline it received and attaches its handler once, to the first ScrollBar
	/// passed in.
	/// </summary>
	public class TimleineScrollbar_ValueConverter : IMultiValueConverter
	{
		private bool ScrollBarValueChangedAttached { get; set; }
		/// <summary>
		/// Set around Convert's write to scrollBar.Value, so the ValueChanged event that the write
		/// raises is not stored back into MarkersState as if the user had scrolled.
		/// </summary>
		private bool ScrollBarValueSetByThisConverter { get; set; }
		private Timeline Timeline { get; set; }

		/// <summary>
		/// Expects values[0] to be a ScrollBar and values[1] a Timeline with Data and MarkersState
		/// set. It returns null on every path, because the work is done by setting the scrollbar
		/// value.
		/// </summary>
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values.IsNullOrEmpty()) { return null; }
			if (values.Length < 2) { return null; }

			ScrollBar scrollBar = values[0] as ScrollBar;
			if (scrollBar == null) { return null; }

			Timeline timeline = values[1] as Timeline;
			if (timeline == null) { return null; }
			if (timeline.MarkersState == null) { return null; }
			if (timeline.Data == null) { return null; }

			this.Timeline = timeline;

			if (!ScrollBarValueChangedAttached)
			{
				// Removing the handler before adding it stops a second subscription from forming
				// on the same scrollbar.
				scrollBar.ValueChanged -= ScrollBar_ValueChanged;
				scrollBar.ValueChanged += ScrollBar_ValueChanged;

				ScrollBarValueChangedAttached = true;
			}

			ZoomFactorCalculatedResult result = ZoomFactorCalculatedResult.Calculate(timeline);
			if (result == null)
			{
				return null;
			}

			double start = result.start;
			double zoomFactor = result.zoomFactor;

			double offset = 0;
			// Maps the window start to a scrollbar position. With Data 0..100 and display 20..70,
			// zoomFactor is 0.5 and offset is 20 * 1/(1 - 0.5) = 40. The right-most start, 50,
			// maps to 100. At zoomFactor 1 the whole range is shown and offset stays 0.
			if (zoomFactor != 1)
			{
				offset = start * (1 / (1 - zoomFactor));
			}

			ScrollBarValueSetByThisConverter = true;

			// A NaN offset leaves the scrollbar untouched. This happens, for example, when
			// Data.Max equals Data.Min, which makes zoomFactor 0/0.
			if (!double.IsNaN(offset))
			{
				scrollBar.Value = offset;

				ScrollBarValueSetByThisConverter = false;
			}

			return null;
		}

		/// <summary>
		/// Recomputes the zoom factor from the current state, so the window keeps its width and
		/// only its position moves.
		/// </summary>
		private void ScrollBar_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			if (ScrollBarValueSetByThisConverter)
				return;

			Timeline timeline = Timeline;
			if (timeline == null)
				return;

			ZoomFactorCalculatedResult result = ZoomFactorCalculatedResult.Calculate(timeline);
			if (result == null)
				return;

			double zoomFactor = result.zoomFactor;
			double max = result.max;
			double min = result.min;

			double newValue = e.NewValue;

			// Calculate the new display range based on the ScrollBar value
			double displayMin = 0;

			if (zoomFactor != 1)
			{
				// Reverses Convert's mapping. With zoomFactor 0.5 and scrollbar value 40,
				// displayMin is 40 / 2 = 20 and displayMax is 0.5 * (100 - 0) + 20 = 70, the same
				// window Convert started from.
				displayMin = newValue / (1 / (1 - zoomFactor));
			}

			double displayMax = zoomFactor * (max - min) + displayMin;

			// Update the markers display range
			timeline.MarkersState.DisplayMinimum = displayMin;
			timeline.MarkersState.DisplayMaximum = displayMax;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}

		public class ZoomFactorCalculatedResult
		{
			public double max;
			public double min;
			public double start;
			public double end;
			public double zoomFactor;

			/// <summary>
			/// Returns null when the timeline, its Data or its MarkersState is missing. An unset
			/// DisplayMinimum or DisplayMaximum falls back to Data.Min or Data.Max, and with
			/// neither set zoomFactor is 1.
			/// </summary>
			public static ZoomFactorCalculatedResult Calculate(Timeline timeline)
			{
				if (timeline == null)
				{
					return null;
				}

				TimelineData data = timeline.Data;
				if (data == null)
				{
					return null;
				}

				Timeline.MarkersSyncState markersState = timeline.MarkersState;
				if (markersState == null)
				{
					return null;
				}

				double max = data.Max;
				double end = 0;
				if (markersState.DisplayMaximum != null)
				{
					end = (double)markersState.DisplayMaximum;
				}
				else
				{
					if (timeline.Data != null)
					{
						end = timeline.Data.Max;
					}
				}

				double min = data.Min;
				double start = 0;
				if (markersState.DisplayMinimum != null)
				{
					start = (double)markersState.DisplayMinimum;
				}
				else
				{
					if (timeline.Data != null)
					{
						start = timeline.Data.Min;
					}
				}

				double zoomFactor = 1;
				// The fraction of the data span that is visible: window 20..70 over 0..100 gives
				// 0.5.
				zoomFactor = (end - start) / (max - min);

				return new ZoomFactorCalculatedResult()
				{
					max = max,
					min = min,
					start = start,
					end = end,
					zoomFactor = zoomFactor
				};
			}
		}
	}

	/// <summary>
	/// Sets ViewportSize so the thumb shows the visible share of the timeline. Missing inputs or a
	/// missing MarkersState.ZoomFactor give double.MaxValue.
	/// </summary>
	public class TimleineScrollbar_ViewportSizeConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values.IsNullOrEmpty()) { return double.MaxValue; }
			if (values.Length < 2) { return double.MaxValue; }

			ScrollBar scrollBar = values[0] as ScrollBar;
			if (scrollBar == null) { return double.MaxValue; }

			Timeline timeline = values[1] as Timeline;
			if (timeline == null) { return double.MaxValue; }

			double result = double.MaxValue;
			Timeline.MarkersSyncState markersState = timeline.MarkersState;
			if (markersState != null)
			{
				if (markersState.ZoomFactor != null)
				{
					// z is the visible fraction. WPF sizes the thumb as viewport / (range +
					// viewport), and viewport = z * range / (1 - z) makes that share equal z.
					// ZoomFactor 2 gives z 0.5, which on a 0..100 scrollbar is a viewport of 100,
					// a thumb half the track.
					double zoomFactor = 1 / (double)markersState.ZoomFactor;
					result = zoomFactor * (scrollBar.Maximum - scrollBar.Minimum) / (1 - zoomFactor);
				}
			}

			// ZoomFactor 1 makes 1 - z zero, so an infinite viewport is replaced by MaxValue.
			if (double.IsInfinity(result))
			{
				result = double.MaxValue;
			}

			return result;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Refreshes annotation marker brushes as a side effect and passes values[0] through unchanged,
	/// so the bound target keeps its value. It needs at least three values, though it reads only
	/// the first two.
	/// </summary>
	public class AnnotationsTimelineMarkerRendererUpdateBrushesConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values.IsNullOrEmpty()) { return null; }
			object result = values[0];
			if (values.Length < 3) { return result; }

			TimelineMarkerControl markerControl = values[1] as TimelineMarkerControl;
			if (markerControl == null) { return result; }

			AXPlayerController axPlayerController = AXPlayerController.Instance();
			if (axPlayerController.annotations.currentWorkspace == null) { return result; }

			AnnotationsTimelineMarkerRenderer renderer = markerControl.MarkerRenderer as AnnotationsTimelineMarkerRenderer;
			if (renderer == null) { return result; }

			WorkspaceDetails workspaceDetails = axPlayerController.annotations.currentWorkspace;

			// Brushes come from AXPlayerController.annotations.currentWorkspace. Raising ReRender
			// makes the marker control redraw with them.
			renderer.SetMarkersBrushes(AnnotationsTimelineMarkerRenderer.GetMarkersBrushesForWorkspace(workspaceDetails));

			markerControl.OnPropertyChanged("ReRender");

			return result;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	/// <summary>
	/// Returns the localized all-emotions text when every filter is selected. Otherwise it returns
	/// the title-cased names of the selected filters joined by commas: Happy selected and Sad
	/// cleared gives "Happy". It returns null when there is no series or no filters.
	/// </summary>
	public class TimelineMarkerEmotionFiltersSummaryConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values.IsNullOrEmpty()) { return null; }

			CommonControls.Code.MainPlayer.TimelineManager.CurioTimelineSeriesHandler.CurioTimelinePeopleMarkerSeries peopleMarkerSeries = values[0] as CommonControls.Code.MainPlayer.TimelineManager.CurioTimelineSeriesHandler.CurioTimelinePeopleMarkerSeries;
			if (peopleMarkerSeries == null) { return null; }
			if (peopleMarkerSeries.EmotionFilters.IsNullOrEmpty()) { return null; }

			bool allSelected = true;
			List<string> summaryStrings = new List<string>();

			foreach (CommonControls.Code.MainPlayer.TimelineManager.CurioTimelineSeriesHandler.CurioTimelinePeopleMarkerSeries.EmotionFilter item in peopleMarkerSeries.EmotionFilters)
			{
				if (!item.IsSelected)
				{
					allSelected = false;
				}
				else
				{
					summaryStrings.Add(CultureInfo.CurrentCulture.TextInfo.ToTitleCase(item.Emotion.emotion));
				}
			}

			if (!allSelected)
			{
				return summaryStrings.sJoin(", ");
			}

			return Strings.CurioTimelinePeopleMarkerSeries_AllEmotions;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}

	public class TimelineMarkerRendererConverter : IMultiValueConverter
	{
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			if (values.IsNullOrEmpty()) { return null; }
			if (values.Length < 2) { return null; }

			TimelineMarkerControl markerControl = values[0] as TimelineMarkerControl;
			if (markerControl == null) { return null; }

			TimelineMarkerSeries markerSeries = values[1] as TimelineMarkerSeries;
			if (markerSeries == null) { return null; }
			if (markerSeries.CategoryParent == null) { return null; }

			{
				// Insight categories are checked first. The colour string is parsed by
				// ColorConverter, and the renderer key is built from insight_group_id, so series
				// in one group share a key.
				InsightItem item = markerSeries.CategoryParent.ExtData as InsightItem;
				if (item != null)
				{
					DefaultTimelineMarkerRenderer.MarkerSetting setting = new DefaultTimelineMarkerRenderer.MarkerSetting();
					setting.SetColorFromHighlightColor((System.Windows.Media.Color)ColorConverter.ConvertFromString(item.color));
					return new DefaultTimelineMarkerRenderer(markerControl, setting, "Curio_InsightItem_" + item.insight_group_id);
				}
			}

			// Both annotation series types take their brushes from the AnnotationProjectManager's
			// current workspace. Any other series gets null.
			if (markerSeries is CommonControls.Code.MainPlayer.TimelineManager.AnnotationProjectTimelineSeriesHandler.AnnotationProjectAnnotationsTimelineMarkerSeries ||
				markerSeries is CommonControls.Code.MainPlayer.TimelineManager.AnnotationProjectTimelineSeriesHandler.AnnotationProjectDataDetectionAnnotationsTimelineMarkerSeries)
			{
				AnnotationsTimelineMarkerRenderer.MarkerSetting setting = new AnnotationsTimelineMarkerRenderer.MarkerSetting();
				var temp = AnnotationsTimelineMarkerRenderer.GetMarkersBrushesForWorkspace(Singleton<AnnotationProjectManager>.Instance.workspaceManager.currentWorkspace);
				setting.MarkersBrushes = temp;
				return new AnnotationsTimelineMarkerRenderer(markerControl, setting);
			}

			return null;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotSupportedException();
		}
	}
}
