/*
 * Draws file-difference markers on a timeline as horizontal range bars, with an optional per-frame
 * magnitude graph drawn underneath each bar. The constructor converts the point sizes in
 * MarkerSetting into pixels and fills the brush table. It then pre-renders one ring-shaped circle
 * bitmap per display type and state. It splits each circle into left and right halves, which
 * become the rounded ends of the bars. These bitmaps go into a static cache that is shared by key,
 * and each instance also keeps its own deep copy. At render time, a non-null bw selects the
 * private copy and locks around drawing; otherwise the shared bitmaps are used directly. Each
 * marker's colour comes from its diff type, and for changed data from its maximum magnitude,
 * bucketed into ten levels.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using static CommonControls.Controls.MainPlayer.Timeline.Util;
using static CommonControls.Controls.MainPlayer.Timeline.Data.TimelineMarker.UIData;
using static CommonControls.Controls.MainPlayer.Timeline.TimelineMarkerRenderer;
using static CommonControls.Controls.MainPlayer.TimelineForDiffDisplay.TimelineForDiffDisplayMarkerRenderer.MarkerSetting;
using Brushes = System.Drawing.Brushes;
using Colors = System.Windows.Media.Colors;
using CommonControls.Controls.MainPlayer.Timeline;
using IXVELIO.Object;
using CommonControls.Code.MainPlayer.CompareFileDifference.FileDiff;
using CommonControls.Code.MainPlayer.CompareFileDifference;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Controls.MainPlayer.TimelineForDiffDisplay
{
	/// <summary>
	/// Overrides GetEntireBitmapLayout, RenderEachMarker and RenderTimeline of
	/// TimelineMarkerRenderer. Every piece of state those overrides read is prepared in the
	/// constructor.
	/// </summary>
	public class TimelineForDiffDisplayMarkerRenderer
	: TimelineMarkerRenderer
	{
		#region Field

		/// <summary>
		/// Key into the static cache dictionary. Instances that use the same key share one
		/// BitmapCache. Each of them rebuilds that cache's markers from its own brushes, so the
		/// last one built wins.
		/// </summary>
		public string globalBitmapCacheID = "FileDifference";
		/// <summary>
		/// Static, so bitmap cache rebuilds are serialized across all instances in the process, not
		/// just within one instance.
		/// </summary>
		static object globalBitmapCacheLock = new object();
		/// <summary>
		/// Process-wide store of shared caches, one per cache ID, kept for as long as the type is
		/// loaded.
		/// </summary>
		static Dictionary<string, BitmapCache> globalBitmapCacheDict = new Dictionary<string, BitmapCache>();
		/// <summary>
		/// The getter creates and registers an empty cache the first time an ID is asked for, so
		/// callers never receive null.
		/// </summary>
		BitmapCache globalBitmapCache
		{
			get
			{
				BitmapCache returnValue;
				if (globalBitmapCacheDict.ContainsKey(globalBitmapCacheID))
				{
					returnValue = globalBitmapCacheDict[globalBitmapCacheID];
				}
				else
				{
					returnValue = new BitmapCache();
					globalBitmapCacheDict[globalBitmapCacheID] = returnValue;
				}

				return returnValue;
			}
			set
			{
				globalBitmapCacheDict[globalBitmapCacheID] = value;
			}
		}
		/// <summary>
		/// Per-instance cache. PrepareBitmapCache fills it with independent copies of the shared
		/// bitmaps, so renders with a non-null bw draw from bitmap objects that no other instance
		/// touches.
		/// </summary>
		BitmapCache _localBitmapCache = null;
		/// <summary>
		/// Taken in RenderRangeMarker around the whole draw when the private cache is in use.
		/// </summary>
		object localBitmapCacheLock = new object();
		BitmapCache localBitmapCache
		{
			get
			{
				if (_localBitmapCache == null)
				{
					_localBitmapCache = new BitmapCache();
				}
				return _localBitmapCache;
			}
			set
			{
				_localBitmapCache = value;
			}
		}

		/// <summary>
		/// Holds the size settings in points and the brush table per display type.
		/// SetMarkersBrushes replaces the table.
		/// </summary>
		MarkerSetting markerSetting;
		private TimelineMarkerControl timelineMarkerControl;

		/// <summary>
		/// Casts the base class field back to this class's type. PrepareRenderParams stores a
		/// RenderParams there in the constructor, so after construction the cast is not null.
		/// </summary>
		RenderParams renderParams { get { return bitmapRenderParams as RenderParams; } }
		/// <summary>
		/// The graph and backdrop pens and brushes below are shared by every render with a null bw.
		/// RenderTimeline makes fresh disposable copies when bw is set.
		/// </summary>
		Pen magnitudeGraphBorderPen = CreateMagnitudeGraphBorderPen();
		Pen magnitudeGraphLinePen = CreateMagnitudeGraphLinePen();
		SolidBrush magnitudeGraphBrush = CreateMagnitudeGraphBrush();
		SolidBrush magnitudeGraphBackgroundBrush = CreateMagnitudeGraphBackgroundBrush();
		SolidBrush magnitudeGraphBackgroundBrush_ForAdded = CreateMagnitudeGraphBackgroundBrush_ForAdded();
		SolidBrush magnitudeGraphBackgroundBrush_ForRemoved = CreateMagnitudeGraphBackgroundBrush_ForRemoved();

		/// <summary>
		/// When true, three things happen: graph height and margins are added to the bitmap height,
		/// timeline backdrop rendering is turned on, and each marker gets a graph below it.
		/// </summary>
		bool drawMagnitudeGraph = false;

		#endregion


		#region Method

		/// <summary>
		/// Order matters here. PrepareRenderParams must run first, because building the cache reads
		/// diameter, border width and height from renderParams. SetMarkersBrushes builds the cache
		/// once itself, and the final PrepareBitmapCache call rebuilds it with the same brushes.
		/// </summary>
		public TimelineForDiffDisplayMarkerRenderer
		(
			TimelineMarkerControl inTimelineMarkerControl,
			MarkerSetting inMarkerSetting = null,
			string inGlobalBitmapCacheID = null,
			bool inDrawMagnitudeGraph = false
		)
		{
			timelineMarkerControl = inTimelineMarkerControl;

			// A missing setting becomes a fresh MarkerSetting. Its brush table starts empty until
			// SetMarkersBrushes fills it just below.
			inMarkerSetting = inMarkerSetting ?? new MarkerSetting();
			markerSetting = inMarkerSetting;
			// A null ID keeps the default key, so every instance created without an ID shares one
			// cache.
			if (inGlobalBitmapCacheID != null)
			{
				globalBitmapCacheID = inGlobalBitmapCacheID;
			}
			drawMagnitudeGraph = inDrawMagnitudeGraph;

			if (drawMagnitudeGraph)
			{
				// Only ever switched on here, never off, so timeline backdrop rendering is enabled
				// exactly when the graph is drawn.
				EnableRenderTimeline = true;
			}

			PrepareRenderParams();
			SetMarkersBrushes();
			PrepareBitmapCache();
		}

		static Pen CreateMagnitudeGraphBorderPen()
		{
			// Thin opaque black outline drawn around the graph band by RenderTimeline.
			Pen returnValue = new Pen(Color.FromArgb(255, 0, 0, 0), 0.3f);
			return returnValue;
		}
		static Pen CreateMagnitudeGraphLinePen()
		{
			// Opaque red pen that traces the top edge of each magnitude curve.
			Pen returnValue = new Pen(Color.FromArgb(255, 220, 0, 0), 0.3f);
			return returnValue;
		}
		static SolidBrush CreateMagnitudeGraphBrush()
		{
			// The same red at alpha 60, so the filled area under the curve stays translucent and
			// the traced line stands out.
			SolidBrush returnValue = new SolidBrush(Color.FromArgb(60, 220, 0, 0));
			return returnValue;
		}
		static SolidBrush CreateMagnitudeGraphBackgroundBrush()
		{
			// Opaque dark grey fill for the graph band behind the markers.
			SolidBrush returnValue = new SolidBrush(Color.FromArgb(255, 30, 30, 30));
			return returnValue;
		}
		static SolidBrush CreateMagnitudeGraphBackgroundBrush_ForAdded()
		{
			// Graph band colour for added ranges. With a factor of 0.5 the result is the midpoint
			// between the added colour and black.
			SolidBrush returnValue = new SolidBrush(ColorExtensions.ToDrawingColor(ColorExtensions.Lerp(GetAddedColor(), System.Windows.Media.Colors.Black, 0.5f)));
			return returnValue;
		}
		static SolidBrush CreateMagnitudeGraphBackgroundBrush_ForRemoved()
		{
			// Graph band colour for removed ranges, blended halfway to black the same way.
			SolidBrush returnValue = new SolidBrush(ColorExtensions.ToDrawingColor(ColorExtensions.Lerp(GetRemovedColor(), System.Windows.Media.Colors.Black, 0.5f)));
			return returnValue;
		}

		/// <summary>
		/// Parses the ARGB hex string on every call and returns a new value each time.
		/// </summary>
		static System.Windows.Media.Color GetAddedColor()
		{
			System.Windows.Media.Color added = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF28A745");
			return added;
		}
		static System.Windows.Media.Color GetRemovedColor()
		{
			System.Windows.Media.Color removed = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFECB83C");
			return removed;
		}
		static (System.Windows.Media.Color darkColor, System.Windows.Media.Color weakColor) GetRemovedColorWithStripes()
		{
			System.Windows.Media.Color darkColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FF333333");
			System.Windows.Media.Color weakColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFECB83C");
			return (darkColor, weakColor);
		}

		/// <summary>
		/// The first three members get 0, 1 and 2. The magnitude levels are offset so they start at
		/// 103 and run to 112. Each level covers a 10 percent band of maximum change, as picked in
		/// GetMarkerDisplayType.
		/// </summary>
		public enum MarkerDisplayType
		{
			Added,
			Removed,
			Changed,
			Changed_Magnitude_Lv1 = 100 + 3,
			Changed_Magnitude_Lv2,
			Changed_Magnitude_Lv3,
			Changed_Magnitude_Lv4,
			Changed_Magnitude_Lv5,
			Changed_Magnitude_Lv6,
			Changed_Magnitude_Lv7,
			Changed_Magnitude_Lv8,
			Changed_Magnitude_Lv9,
			Changed_Magnitude_Lv10,
		}
		/// <summary>
		/// Builds a new dictionary with new SolidBrush objects on every call, so two callers never
		/// share brushes. Each entry has three states. Hover blends the fill toward black with Lerp
		/// factor 0.25. Selected keeps the default fill but uses a different border colour.
		/// </summary>
		public static Dictionary<MarkerDisplayType, MarkersBrush> GetMarkersBrushes()
		{
			System.Windows.Media.Color added = GetAddedColor();
			System.Windows.Media.Color removed = GetRemovedColor();

			System.Windows.Media.Color borderColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFF1F1F1");
			System.Windows.Media.Color selectedBorderColor = (System.Windows.Media.Color)System.Windows.Media.ColorConverter.ConvertFromString("#FFE3E3E3");
			// The magnitude levels raise only the red channel, in steps of 18 from 80 up to 224,
			// then jump to 255 for the top level. Level 1 reuses the plain Changed colour.
			System.Windows.Media.Color changedColor = System.Windows.Media.Color.FromRgb(80, 0, 0);
			System.Windows.Media.Color mag_0_10 = changedColor;
			System.Windows.Media.Color mag_10_20 = System.Windows.Media.Color.FromRgb(98, 0, 0);
			System.Windows.Media.Color mag_20_30 = System.Windows.Media.Color.FromRgb(116, 0, 0);
			System.Windows.Media.Color mag_30_40 = System.Windows.Media.Color.FromRgb(134, 0, 0);
			System.Windows.Media.Color mag_40_50 = System.Windows.Media.Color.FromRgb(152, 0, 0);
			System.Windows.Media.Color mag_50_60 = System.Windows.Media.Color.FromRgb(170, 0, 0);
			System.Windows.Media.Color mag_60_70 = System.Windows.Media.Color.FromRgb(188, 0, 0);
			System.Windows.Media.Color mag_70_80 = System.Windows.Media.Color.FromRgb(206, 0, 0);
			System.Windows.Media.Color mag_80_90 = System.Windows.Media.Color.FromRgb(224, 0, 0);
			System.Windows.Media.Color mag_90_100 = System.Windows.Media.Color.FromRgb(255, 0, 0);
			// Thirteen entries in all: Added, Removed, Changed, and the ten magnitude levels. This
			// covers every value GetMarkerDisplayType can return.
			var t = new Dictionary<MarkerDisplayType, MarkersBrush>()
			{
				{
					MarkerDisplayType.Added,
					new MarkersBrush()
					{
						Default = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(added.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Hover = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(added.Lerp(Colors.Black, 0.25f).ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Selected = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(added.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(selectedBorderColor.ToDrawingColor()),
						},
					}
				},
				{
					MarkerDisplayType.Removed,
					new MarkersBrush()
					{
						Default = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(removed.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Hover = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(removed.Lerp(Colors.Black, 0.25f).ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Selected = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(removed.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(selectedBorderColor.ToDrawingColor()),
						},
					}
				},
				{
					MarkerDisplayType.Changed,
					new MarkersBrush()
					{
						Default = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(changedColor.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Hover = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(changedColor.Lerp(Colors.Black, 0.25f).ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Selected = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(changedColor.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(selectedBorderColor.ToDrawingColor()),
						},
					}
				},
				{
					MarkerDisplayType.Changed_Magnitude_Lv1,
					new MarkersBrush()
					{
						Default = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_0_10.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Hover = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_0_10.Lerp(Colors.Black, 0.25f).ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Selected = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_0_10.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(selectedBorderColor.ToDrawingColor()),
						},
					}
				},
				{
					MarkerDisplayType.Changed_Magnitude_Lv2,
					new MarkersBrush()
					{
						Default = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_10_20.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Hover = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_10_20.Lerp(Colors.Black, 0.25f).ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Selected = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_10_20.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(selectedBorderColor.ToDrawingColor()),
						},
					}
				},
				{
					MarkerDisplayType.Changed_Magnitude_Lv3,
					new MarkersBrush()
					{
						Default = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_20_30.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Hover = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_20_30.Lerp(Colors.Black, 0.25f).ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Selected = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_20_30.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(selectedBorderColor.ToDrawingColor()),
						},
					}
				},
				{
					MarkerDisplayType.Changed_Magnitude_Lv4,
					new MarkersBrush()
					{
						Default = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_30_40.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Hover = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_30_40.Lerp(Colors.Black, 0.25f).ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Selected = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_30_40.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(selectedBorderColor.ToDrawingColor()),
						},
					}
				},
				{
					MarkerDisplayType.Changed_Magnitude_Lv5,
					new MarkersBrush()
					{
						Default = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_40_50.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Hover = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_40_50.Lerp(Colors.Black, 0.25f).ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Selected = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_40_50.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(selectedBorderColor.ToDrawingColor()),
						},
					}
				},
				{
					MarkerDisplayType.Changed_Magnitude_Lv6,
					new MarkersBrush()
					{
						Default = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_50_60.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Hover = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_50_60.Lerp(Colors.Black, 0.25f).ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Selected = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_50_60.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(selectedBorderColor.ToDrawingColor()),
						},
					}
				},
				{
					MarkerDisplayType.Changed_Magnitude_Lv7,
					new MarkersBrush()
					{
						Default = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_60_70.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Hover = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_60_70.Lerp(Colors.Black, 0.25f).ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Selected = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_60_70.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(selectedBorderColor.ToDrawingColor()),
						},
					}
				},
				{
					MarkerDisplayType.Changed_Magnitude_Lv8,
					new MarkersBrush()
					{
						Default = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_70_80.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Hover = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_70_80.Lerp(Colors.Black, 0.25f).ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Selected = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_70_80.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(selectedBorderColor.ToDrawingColor()),
						},
					}
				},
				{
					MarkerDisplayType.Changed_Magnitude_Lv9,
					new MarkersBrush()
					{
						Default = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_80_90.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Hover = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_80_90.Lerp(Colors.Black, 0.25f).ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Selected = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_80_90.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(selectedBorderColor.ToDrawingColor()),
						},
					}
				},
				{
					MarkerDisplayType.Changed_Magnitude_Lv10,
					new MarkersBrush()
					{
						Default = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_90_100.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Hover = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_90_100.Lerp(Colors.Black, 0.25f).ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(borderColor.ToDrawingColor()),
						},
						Selected = new MarkersBrush.MarkerBrush()
						{
							Background = new System.Drawing.SolidBrush(mag_90_100.ToDrawingColor()),
							Border = new System.Drawing.SolidBrush(selectedBorderColor.ToDrawingColor()),
						},
					}
				},
			};
			return t;
		}
		/// <summary>
		/// A null argument restores the default table. Both caches are always rebuilt afterwards,
		/// because the cached bitmaps are baked from these brushes and would otherwise keep the old
		/// colours.
		/// </summary>
		public void SetMarkersBrushes(Dictionary<MarkerDisplayType, MarkersBrush> markersBrushes = null)
		{
			if (markersBrushes == null)
			{
				markersBrushes = GetMarkersBrushes();
			}
			markerSetting.MarkersBrushes = markersBrushes;
			PrepareBitmapCache();
		}

		/// <summary>
		/// Converts each point setting to pixels through the control. For example, a 12 point
		/// marker plus an 80 point graph with 8 and 2 point margins gives a bitmap height equal to
		/// the sum of the four separately converted values. This method is only called from the
		/// constructor, so later size edits in MarkerSetting are not picked up.
		/// </summary>
		void PrepareRenderParams()
		{
			var st = markerSetting;
			var rp = new RenderParams();
			rp.radius = timelineMarkerControl.PointValueToPixelValue(st.Radius);
			rp.diameter = rp.radius * 2;
			rp.borderWidth = timelineMarkerControl.PointValueToPixelValue(st.BorderWidth);
			rp.markerHeight = timelineMarkerControl.PointValueToPixelValue(st.MarkerHeight);
			rp.magnitudeGraphHeight = timelineMarkerControl.PointValueToPixelValue(st.MagnitudeGraphHeight);
			rp.magnitudeGraphMarginTop = timelineMarkerControl.PointValueToPixelValue(st.MagnitudeGraphMarginTop);
			rp.magnitudeGraphMarginBottom = timelineMarkerControl.PointValueToPixelValue(st.MagnitudeGraphMarginBottom);
			var m = new Margin
			{
				top = timelineMarkerControl.PointValueToPixelValue(st.WholeBitmapMarginTop),
				bottom = timelineMarkerControl.PointValueToPixelValue(st.WholeBitmapMarginBottom),
				left = timelineMarkerControl.PointValueToPixelValue(st.WholeBitmapMarginLeft),
				right = timelineMarkerControl.PointValueToPixelValue(st.WholeBitmapMarginRight),
			};
			rp.entireBitmapMargin = m;
			int entireBitmapHeight = timelineMarkerControl.PointValueToPixelValue(st.MarkerHeight);
			if (drawMagnitudeGraph)
			{
				entireBitmapHeight +=
				timelineMarkerControl.PointValueToPixelValue(st.MagnitudeGraphHeight)
				+ timelineMarkerControl.PointValueToPixelValue(st.MagnitudeGraphMarginTop)
				+ timelineMarkerControl.PointValueToPixelValue(st.MagnitudeGraphMarginBottom)
				;
			}
			rp.entireBitmapHeight = entireBitmapHeight;
			// A bitmap narrower than one diameter could not hold a full end circle.
			rp.minimumBitmapWidth = rp.diameter;
			// Every marker row is drawn starting at the top margin. The graph band is placed
			// relative to this same value.
			rp.renderY1 = m.top;
			rp.renderOffsetX = -1 * rp.radius;

			// Stored in the base class field, where GetEntireBitmapLayout and the render methods
			// read it back through renderParams.
			bitmapRenderParams = rp;
		}
		/// <summary>
		/// For every entry in the brush table, this paints three diameter-by-markerHeight bitmaps,
		/// one each for default, hover and selected. Each is then cut into left and right halves
		/// for range ends, and the result replaces the shared cache's dictionary. The shared
		/// bitmaps are then deep-copied into this instance's private cache.
		/// </summary>
		void PrepareBitmapCache()
		{
			var c = globalBitmapCache;
			var c1 = localBitmapCache;
			var st = markerSetting;
			RenderParams rp = renderParams;
			int diameter = rp.diameter;
			int borderWidth = rp.borderWidth;
			int height = rp.markerHeight;

			// Paints a solid circle in the border brush, then a smaller fill circle inset by the
			// border width on every side. For example, diameter 12 and border 1 give a fill circle
			// at (1,1) of size 10, leaving a one-pixel ring.
			Action<System.Drawing.Graphics, System.Drawing.Brush, System.Drawing.Brush> DrawEachMarker = (in_g, in_brush, in_borderBrush) =>
			{
				in_g.FillEllipse(in_borderBrush, 0, 0, diameter, diameter);
				in_g.FillEllipse(in_brush, borderWidth, borderWidth, diameter - (borderWidth * 2), diameter - (borderWidth * 2));
			};
			// The halves use integer division. For a width of 13, the head is columns 0 to 5 and
			// the tail is columns 6 to 11, so column 12 is in neither.
			Func<Bitmap, Bitmap> GetHeadRangeBitmap = bmp =>
			{
				return bmp.Clone(new Rectangle(0, 0, bmp.Width / 2, bmp.Height), bmp.PixelFormat);
			};
			Func<Bitmap, Bitmap> GetTailRangeBitmap = bmp =>
			{
				return bmp.Clone(new Rectangle(bmp.Width / 2, 0, bmp.Width / 2, bmp.Height), bmp.PixelFormat);
			};

			lock (globalBitmapCacheLock)
			{
				var markersA = new Dictionary<MarkerDisplayType, BitmapCache.Marker>();
				foreach (var kvp in st.MarkersBrushes)
				{
					var markerType = kvp.Key;
					var markersBrush = kvp.Value;
					BitmapCache.Marker m = new BitmapCache.Marker();

					var bmp = GraphicsHelper.CreateBitmap(diameter, height);
					var brush = markersBrush.Default.Background;
					var borderBrush = markersBrush.Default.Border;
					using (Graphics g = Graphics.FromImage(bmp))
					{
						GraphicsHelper.ApplyDefaultSettingsForGraphics(g);
						DrawEachMarker(g, brush, borderBrush);
					}
					m.Default = bmp;

					bmp = GraphicsHelper.CreateBitmap(diameter, height);
					brush = markersBrush.Hover.Background;
					borderBrush = markersBrush.Hover.Border;
					using (Graphics g = Graphics.FromImage(bmp))
					{
						GraphicsHelper.ApplyDefaultSettingsForGraphics(g);
						DrawEachMarker(g, brush, borderBrush);
					}
					m.Hover = bmp;

					bmp = GraphicsHelper.CreateBitmap(diameter, height);
					brush = markersBrush.Selected.Background;
					borderBrush = markersBrush.Selected.Border;
					using (Graphics g = Graphics.FromImage(bmp))
					{
						GraphicsHelper.ApplyDefaultSettingsForGraphics(g);
						DrawEachMarker(g, brush, borderBrush);
					}
					m.Selected = bmp;

					m.RangeDefaultHead = GetHeadRangeBitmap(m.Default);
					m.RangeDefaultTail = GetTailRangeBitmap(m.Default);
					m.RangeHoverHead = GetHeadRangeBitmap(m.Hover);
					m.RangeHoverTail = GetTailRangeBitmap(m.Hover);
					m.RangeSelectedHead = GetHeadRangeBitmap(m.Selected);
					m.RangeSelectedTail = GetTailRangeBitmap(m.Selected);

					markersA.Add(markerType, m);
				}
				// Replaces the shared cache's whole dictionary in one assignment. Every instance
				// using this ID then draws with bitmaps built from this instance's brushes.
				c.markers = markersA;

				// new Bitmap(Image) makes separate bitmap objects, so the private cache shares no
				// Bitmap instances with the shared cache.
				var markersB = new Dictionary<MarkerDisplayType, BitmapCache.Marker>();
				foreach (var kvp in c.markers)
				{
					var k = kvp.Key;
					var marker = kvp.Value;
					BitmapCache.Marker newMarker = new BitmapCache.Marker();
					newMarker.Default = new Bitmap(marker.Default);
					newMarker.Hover = new Bitmap(marker.Hover);
					newMarker.Selected = new Bitmap(marker.Selected);
					newMarker.RangeDefaultHead = new Bitmap(marker.RangeDefaultHead);
					newMarker.RangeDefaultTail = new Bitmap(marker.RangeDefaultTail);
					newMarker.RangeHoverHead = new Bitmap(marker.RangeHoverHead);
					newMarker.RangeHoverTail = new Bitmap(marker.RangeHoverTail);
					newMarker.RangeSelectedHead = new Bitmap(marker.RangeSelectedHead);
					newMarker.RangeSelectedTail = new Bitmap(marker.RangeSelectedTail);
					markersB.Add(k, newMarker);
				}
				c1.markers = markersB;
			}
		}

		/// <summary>
		/// The layout depends only on the precomputed pixel height and margins, and param is not
		/// read.
		/// </summary>
		public override EntireBitmapLayout GetEntireBitmapLayout(GetEntireBitmapLayoutParam param)
		{
			EntireBitmapLayout returnValue = new EntireBitmapLayout()
			{
				height = renderParams.entireBitmapHeight,
				margin = renderParams.entireBitmapMargin,
			};
			return returnValue;
		}
		/// <summary>
		/// Null data maps to the plain Changed type. Changed diffs are bucketed by maximum
		/// magnitude with inclusive upper bounds: 10 gives Lv1, 35 gives Lv4, and 90.5 or any value
		/// over 90 gives Lv10. Values of 10 or below, including negative ones, give Lv1. Any other
		/// diff type falls through to plain Changed.
		/// </summary>
		MarkerDisplayType GetMarkerDisplayType(CommonControls.Code.MainPlayer.CompareFileDifference.CompareFileDifferenceManager.CompareFileDifference_MarkerData data)
		{
			if (data == null)
			{
				return MarkerDisplayType.Changed;
			}
			var diffType = data.diff.diffType;
			switch (diffType)
			{
				case FileDiffHelper.DiffResult.Diff.DiffType.Added:
					return MarkerDisplayType.Added;
				case FileDiffHelper.DiffResult.Diff.DiffType.Removed:
					return MarkerDisplayType.Removed;
				case FileDiffHelper.DiffResult.Diff.DiffType.Changed:
					{
						var mag = data.diff.maxDiffMagnitudeInPercent;
						if (mag <= 10)
						{
							return MarkerDisplayType.Changed_Magnitude_Lv1;
						}
						else if (mag <= 20)
						{
							return MarkerDisplayType.Changed_Magnitude_Lv2;
						}
						else if (mag <= 30)
						{
							return MarkerDisplayType.Changed_Magnitude_Lv3;
						}
						else if (mag <= 40)
						{
							return MarkerDisplayType.Changed_Magnitude_Lv4;
						}
						else if (mag <= 50)
						{
							return MarkerDisplayType.Changed_Magnitude_Lv5;
						}
						else if (mag <= 60)
						{
							return MarkerDisplayType.Changed_Magnitude_Lv6;
						}
						else if (mag <= 70)
						{
							return MarkerDisplayType.Changed_Magnitude_Lv7;
						}
						else if (mag <= 80)
						{
							return MarkerDisplayType.Changed_Magnitude_Lv8;
						}
						else if (mag <= 90)
						{
							return MarkerDisplayType.Changed_Magnitude_Lv9;
						}
						else
						{
							return MarkerDisplayType.Changed_Magnitude_Lv10;
						}
					}
				default:
					break;
			}

			return MarkerDisplayType.Changed;
		}
		/// <summary>
		/// Returns points whose x is an index into rawData, not a pixel. If the data fits in max(2
		/// × width, 4) samples, every sample is returned. Otherwise the data is split into
		/// targetSamples/2 bins, and the first sample, a min and max pair for each bin but the
		/// last, and the final sample are kept. For example, 1000 samples at width 100 gives 100
		/// bins of 10. Bins 0 to 98 add 198 points, plus the first and last, for 200 points in
		/// total.
		/// </summary>
		public List<(int x, double y)> GetDownSamplingDataForDiffMagnitudeGraph(IReadOnlyList<double> rawData, int targetPixelWidth)
		{
			if (rawData == null || rawData.Count == 0)
			{
				return new List<(int x, double y)>();
			}
			int rawDataLength = rawData.Count;
			// A width of zero or less still yields at least 4 samples, so tiny bitmaps keep some
			// shape.
			int targetSamples = Math.Max(targetPixelWidth * 2, 4);
			if (rawDataLength <= targetSamples)
			{
				var temp_returnValue1 = new List<(int x, double y)>(rawDataLength);
				for (int xPos = 0; xPos < rawDataLength; xPos++)
				{
					temp_returnValue1.Add((xPos, rawData[xPos]));
				}
				return temp_returnValue1;
			}

			var returnValue = new List<(int x, double y)>(targetSamples);
			// A fractional bin size spreads the remainder across the bins. Each bin's start and
			// end are truncated to whole indexes.
			double binSize = (double)rawDataLength / (targetSamples / 2);
			returnValue.Add((0, rawData[0]));
			for (int binIndex = 0; binIndex < targetSamples / 2 - 1; binIndex++)
			{
				int binStart = (int)(binIndex * binSize);
				int binEnd = Math.Min((int)((binIndex + 1) * binSize), rawDataLength);
				if (binStart >= binEnd)
				{
					break;
				}
				int minIndex = binStart;
				int maxIndex = binStart;
				double minValue = rawData[binStart];
				double maxValue = rawData[binStart];
				for (int dataIndex = binStart + 1; dataIndex < binEnd; dataIndex++)
				{
					double frame = rawData[dataIndex];
					if (frame < minValue)
					{
						minValue = frame;
						minIndex = dataIndex;
					}
					if (frame > maxValue)
					{
						maxValue = frame;
						maxIndex = dataIndex;
					}
				}
				// The min and max are added in index order so the x values of the polyline never
				// go backwards. In a flat bin both indexes equal binStart, and the same point is
				// added twice.
				if (minIndex < maxIndex)
				{
					returnValue.Add((minIndex, minValue));
					returnValue.Add((maxIndex, maxValue));
				}
				else
				{
					returnValue.Add((maxIndex, maxValue));
					returnValue.Add((minIndex, minValue));
				}
			}
			returnValue.Add((rawDataLength - 1, rawData[rawDataLength - 1]));

			return returnValue;
		}
		/// <summary>
		/// Picks the cache and the brushes for the marker's display type and state, then clips the
		/// range to the visible positions. Inside one closure it draws the head half, the tail
		/// half, the body strip between them and the optional graph. Its returned hit areas depend
		/// on the X2 value the closure sets, so the closure must run before they are built.
		/// </summary>
		RenderMarkerResult RenderRangeMarker(RenderMarkerParam renderParam)
		{
			// Chooses the private cache and the locked drawing path below. It does not change what
			// is drawn.
			bool isCreatingColoredBitmap = renderParam.bw != null;
			BitmapCache cache = isCreatingColoredBitmap ? localBitmapCache : globalBitmapCache;

			var tm = renderParam.item;
			// Markers whose ExtData is not diff data get null here, which means plain Changed
			// colours and no graph.
			var md = tm.ExtData as CompareFileDifferenceManager.CompareFileDifference_MarkerData;
			var mdt = GetMarkerDisplayType(md);

			MarkerSetting st = markerSetting;
			// The indexer throws if the brush table lacks this display type. This can happen when
			// a custom table passed to SetMarkersBrushes leaves some types out.
			MarkersBrush markersBrush = st.MarkersBrushes[mdt];
			System.Drawing.Brush borderBrush = markersBrush.Default.Border;
			// The raw setting value, used below as the body strip's top and bottom inset and as
			// the graph's inner border.
			int borderWidth = st.BorderWidth;
			System.Drawing.Brush brush = markersBrush.Default.Background;
			// A missing type falls back to the first cached entry. If the cache is empty,
			// FirstOrDefault gives a null Value, and the Width read below throws.
			BitmapCache.Marker marker = cache.markers.ContainsKey(mdt)
				? cache.markers[mdt]
				: cache.markers.FirstOrDefault().Value;
			Bitmap bitmapHead = marker.RangeDefaultHead;
			Bitmap bitmapTail = marker.RangeDefaultTail;
			// Selected takes precedence over hover when both flags are set.
			if (renderParam.isSelected)
			{
				bitmapHead = marker.RangeSelectedHead;
				bitmapTail = marker.RangeSelectedTail;
				borderBrush = markersBrush.Selected.Border;
				brush = markersBrush.Selected.Background;
			}
			else if (renderParam.isHover)
			{
				bitmapHead = marker.RangeHoverHead;
				bitmapTail = marker.RangeHoverTail;
				borderBrush = markersBrush.Hover.Border;
				brush = markersBrush.Hover.Background;
			}

			// Each end is half of a diameter-wide circle bitmap, so head plus tail together make
			// one full circle.
			int headWidth = bitmapHead.Width;
			int headHeight = bitmapHead.Height;
			int tailWidth = bitmapTail.Width;
			int tailHeight = bitmapTail.Height;

			RenderParams rp = renderParams;
			Graphics rg = renderParam.g;
			int X1 = renderParam.X;
			int Y1 = rp.renderY1;
			// The caller supplies the range's pixel width. When it is missing, the range collapses
			// to its two ends.
			int rangeWidth = renderParam.rangeWidth ?? 0;
			bool renderPartialPartOfMarker = false;
			double startPos = tm.Start;
			double eachPosWidth = renderParam.eachPosWidth;
			// A marker with no End is treated as a range of zero length at Start.
			double endPos = tm.Start;
			if (tm.End != null)
			{
				endPos = tm.End.Value;
			}

			#region Clip Position

			#region Clip Start Position
			// Runs only when the range starts left of the bitmap. It moves startPos toward
			// displayMin so the body and graph skip off-screen positions. For example: start 100,
			// end 500, displayMin 300, eachPosWidth 2, headWidth 6. The offset is ceil(12/2) = 6
			// positions back, giving 294. The width delta is 194 × 2 = 388, which is added to X1
			// and taken from rangeWidth.
			if (X1 < 0)
			{
				double clippedStart = Math.Max(startPos, renderParam.displayMin);
				bool shouldClip_startPos = false;
				if (clippedStart * renderParam.eachPosWidth + headWidth > 0)
				{
					shouldClip_startPos = true;
				}

				if (shouldClip_startPos)
				{
					// The range is backed off by twice the head width, converted to positions, so
					// the head is drawn off-screen instead of at the left edge. If eachPosWidth is
					// 0, the offset is infinite, and the check below rejects the clip.
					double offsetPosition = Math.Ceiling(2 * headWidth / renderParam.eachPosWidth);
					clippedStart -= offsetPosition;
				}

				clippedStart = Math.Truncate(clippedStart);
				// The clip applies only when the new start lies strictly after the original start
				// and not past the end. Otherwise X1, rangeWidth and startPos stay unchanged.
				if (clippedStart > startPos && clippedStart <= endPos)
				{
					int widthDelta = (int)((clippedStart - startPos) * renderParam.eachPosWidth);
					startPos = clippedStart;
					rangeWidth -= widthDelta;
					X1 += widthDelta;
					renderPartialPartOfMarker = true;
				}
			}
			#endregion Clip Start Position
			#region Clip End Position
			// At the end of the timeline, the extra one-position width is dropped. This local
			// value feeds the tail position below.
			if (endPos >= renderParam.max)
			{
				eachPosWidth = 0;
			}
			// This mirrors the start clip for ranges that run past the right edge. For example: X1
			// 0, end 1000, displayMax 400, eachPosWidth 2, tailWidth 6, bitmapWidth 800. Since 0 +
			// 800 − 6 < 800, the end moves 6 positions out to 406. rangeWidth then drops by (1000
			// − 406) × 2 = 1188.
			if (X1 + rangeWidth > renderParam.bitmapWidth)
			{
				double clippedEnd = Math.Min(endPos, renderParam.displayMax);
				bool shouldClip_endPos = false;
				if (X1 + (clippedEnd - startPos) * eachPosWidth - tailWidth < renderParam.bitmapWidth)
				{
					shouldClip_endPos = true;
				}

				if (shouldClip_endPos)
				{
					// The same twice-the-width margin as the head, so the clipped tail lands past
					// the right edge. Here the divisor is the caller's width, not the local one
					// that may have been zeroed above.
					double offsetPosition = Math.Ceiling(2 * tailWidth / renderParam.eachPosWidth);
					clippedEnd += offsetPosition;
				}

				clippedEnd = Math.Ceiling(clippedEnd);
				// The clip applies only when the new end is before the original end and not before
				// the start. Clipping either end sets renderPartialPartOfMarker, which makes the
				// graph use a sub-range of the data.
				if (clippedEnd < endPos && clippedEnd >= startPos)
				{
					int widthDelta = (int)((endPos - clippedEnd) * renderParam.eachPosWidth);
					endPos = clippedEnd;
					rangeWidth -= widthDelta;
					renderPartialPartOfMarker = true;
				}
			}
			#endregion Clip End Position
			#endregion Clip Position

			// Assigned inside the closure by the tail step. The body strip and the returned areas
			// read it only after the closure has run.
			int X2 = 0;
			int Y2 = Y1 + headHeight;
			// Wrapped in a closure so the same drawing can run either under the locks of the
			// private-cache path or without them.
			Action action = () =>
			{
				#region Render Marker & Selection Bound
				#region Marker Head
				{
					int rangeHeadStart = X1 + (0 * rp.renderOffsetX);
					int rangeHeadEnd = rangeHeadStart + headWidth;
					// An end is drawn only if it overlaps the bitmap's horizontal span. Fully
					// off-screen halves are skipped.
					bool isRangeHeadVisibleInBitmap = rangeHeadStart < renderParam.bitmapWidth
						&& rangeHeadEnd > 0;
					if (isRangeHeadVisibleInBitmap)
					{
						rg.DrawImage(bitmapHead, X1, Y1, headWidth, headHeight);
					}
				}
				#endregion Marker Head
				#region Marker Tail
				{
					// The tail's left edge is X1 + rangeWidth + eachPosWidth − tailWidth, but
					// never left of the head's right edge. For example, X1 100, rangeWidth 40,
					// eachPosWidth 2 and both widths 6 give 136. A point marker with rangeWidth 0
					// would give 96, which is raised to 106, so head and tail meet as one circle.
					int rangeTailStart = (int)Math.Max(X1 + headWidth + rangeWidth + eachPosWidth - headWidth - tailWidth, X1 + headWidth);
					X2 = rangeTailStart + tailWidth;
					int rangeTailEnd = X2;
					bool isRangeTailVisibleInBitmap = rangeTailStart < renderParam.bitmapWidth
						&& rangeTailEnd > 0;
					if (isRangeTailVisibleInBitmap)
					{
						rg.DrawImage(bitmapTail, rangeTailStart, Y1, tailWidth, tailHeight);
					}
				}
				#endregion Marker Tail
				#region Range
				{
					#region FillRectangle - Range
					{
						// The body fills only the gap between the head's right edge and the tail's
						// left edge. A negative gap is clamped to zero, and nothing is drawn then.
						int rangeBodyStart = X1 + (0 * rp.renderOffsetX) + headWidth;
						int rangeBodyEnd = X2 - tailWidth;
						if (rangeBodyEnd < rangeBodyStart)
						{
							rangeBodyEnd = rangeBodyStart;
						}
						int rangeBodyWidth = rangeBodyEnd - rangeBodyStart;
						if (rangeBodyWidth > 0)
						{
							int finalStart = rangeBodyStart;
							int finalWidth = rangeBodyWidth;
							// A body starting off the left edge is cut to start at 0, and its
							// width becomes the visible part up to its end.
							if (finalStart < 0)
							{
								finalStart = 0;
								finalWidth = rangeBodyEnd;
							}
							else if (finalStart > rangeBodyEnd)
							{
								finalWidth = 0;
							}
							// Only bodies wider than the whole bitmap are trimmed here. A body
							// that starts inside and runs past the right edge is left to the
							// bitmap bounds to cut.
							if (finalWidth > renderParam.bitmapWidth)
							{
								finalWidth = renderParam.bitmapWidth - finalStart;
							}
							if (finalWidth > 0)
							{
								// A full-height strip in the border brush, then the fill inset by
								// the border width top and bottom. This reproduces the ring look
								// of the end bitmaps along the body.
								rg.FillRectangle(borderBrush, finalStart, Y1, finalWidth, headHeight);
								rg.FillRectangle(brush, finalStart, Y1 + borderWidth, finalWidth, headHeight - (borderWidth * 2));
							}
						}
					}
					#endregion FillRectangle - Range
				}
				#endregion Range
				#endregion Render Marker & Selection Bound

				#region Diff Magnitude Graph
				// Drawn only when the graph is enabled and the marker carries diff data, below the
				// marker row and inside the graph margins.
				if (drawMagnitudeGraph && md != null)
				{
					Y2 += rp.magnitudeGraphHeight + rp.magnitudeGraphMarginTop + rp.magnitudeGraphMarginBottom;

					int borderPixels = borderWidth;
					// The usable plot height excludes the border on both sides. graphTop sits
					// below the marker row, the top margin and the border.
					int height = rp.magnitudeGraphHeight - (borderPixels * 2);
					int graphTop = Y1 + headHeight + rp.magnitudeGraphMarginTop + borderPixels;
					int graphBottom = graphTop + height;
					int graphStartX = X1;
					int graphEndX = X2;
					float eachPosWidthF = (float)renderParam.eachPosWidth;
					// The positions are made whole and made relative to the marker's own start, so
					// they can index the per-frame list. For example, a clipped start of 294 on a
					// marker starting at 100 skips 194 frames. Running up to 406 gives an
					// inclusive count of 113.
					int iStartPos = (int)Math.Truncate(startPos);
					int iEndPos = (int)Math.Ceiling(endPos);
					int offsetStart = Math.Max(iStartPos - (int)tm.Start, 0);
					int copyLength = iEndPos - iStartPos + 1;
					// The count is capped at the frames left after the offset. A 250-frame list
					// gives min(250 − 194, 113) = 56. The graph width follows this count, with a
					// minimum of 1 pixel.
					if (!md.diff.diffMagnitudesInPercentPerFrame.IsNullOrEmpty())
					{
						copyLength = Math.Min((md.diff.diffMagnitudesInPercentPerFrame == null ? 0 : md.diff.diffMagnitudesInPercentPerFrame.Count) - offsetStart, copyLength);
					}
					graphEndX = (int)(graphStartX + ((double)copyLength * renderParam.eachPosWidth));
					if (graphEndX == graphStartX)
					{
						graphEndX = graphStartX + 1;
					}

					switch (md.diff.diffType)
					{
						case FileDiffHelper.DiffResult.Diff.DiffType.Changed:
							{
								List<double> list = null;
								// Unclipped markers graph the full list, whose index 0 is the
								// marker start at X1. Clipped markers take the sub-range from the
								// offset, so index 0 again lines up with the moved X1. A missing
								// list or a count of zero or less yields no points.
								if (!renderPartialPartOfMarker)
								{
									list = md.diff.diffMagnitudesInPercentPerFrame;
								}
								else if (!md.diff.diffMagnitudesInPercentPerFrame.IsNullOrEmpty() && copyLength > 0)
								{
									list = md.diff.diffMagnitudesInPercentPerFrame.GetRange(offsetStart, copyLength);
								}

								// The target is the full bitmap width, not this marker's width, so
								// at most max(2 × bitmapWidth, 4) points are produced.
								var downSampledData = GetDownSamplingDataForDiffMagnitudeGraph(list, renderParam.bitmapWidth);

								PointF[] points = null;
								int length = downSampledData.Count;
								if (length > 0)
								{
									// Room for the sampled points plus three closing points, which
									// close the shape down to the graph's baseline.
									points = new PointF[length + 1 + 2];

									for (int i = 0; i < length; i++)
									{
										int position = downSampledData[i].x;
										double value = downSampledData[i].y;
										// x steps by eachPosWidth per frame from X1. y maps 0
										// percent to the bottom and 100 percent to graphTop. For
										// example, with height 78, a value of 50 lands 39 pixels
										// above the bottom. Values over 100 plot above graphTop.
										float pixelX = X1 + (eachPosWidthF * position);
										float pixelY = graphTop + height - (float)(value / 100d * height);
										points[i] = new PointF(pixelX, pixelY);
									}

									// The last value is extended flat to graphEndX, drops to the
									// baseline, and runs back to graphStartX. FillPolygon closes
									// the shape to the first point.
									points[length] = new PointF(graphEndX, points[length - 1].Y);
									points[length + 1] = new PointF(points[length].X, graphBottom);
									points[length + 2] = new PointF(graphStartX, graphBottom);

									rg.FillPolygon(magnitudeGraphBrush, points);

									// The outline takes the sampled points plus the flat extension
									// only, so the baseline and sides get no red line.
									PointF[] line = new PointF[length + 1];
									Array.Copy(points, 0, line, 0, line.Length);
									rg.DrawLines(magnitudeGraphLinePen, line);
								}
							}

							break;
						// Added and removed ranges have no curve. The graph area is filled solid
						// with the darkened added or removed colour.
						case FileDiffHelper.DiffResult.Diff.DiffType.Added:
						case FileDiffHelper.DiffResult.Diff.DiffType.Removed:
							Brush bgBrush = magnitudeGraphBackgroundBrush_ForAdded;
							if (md.diff.diffType == FileDiffHelper.DiffResult.Diff.DiffType.Removed)
							{
								bgBrush = magnitudeGraphBackgroundBrush_ForRemoved;
							}
							rg.FillRectangle(bgBrush, graphStartX, graphTop, graphEndX - graphStartX, graphBottom - graphTop);

							break;
						default:
							break;
					}
				}
				#endregion Diff Magnitude Graph
			};
			// The lock order is always the private-cache lock, then the fill brush, then the
			// border brush. If fill and border are the same object, the nested lock just
			// re-enters.
			if (isCreatingColoredBitmap)
			{
				lock (localBitmapCacheLock)
				{
					lock (brush)
					{
						lock (borderBrush)
						{
							action();
						}
					}
				}
			}
			else
			{
				// The shared cache path draws without taking any lock.
				action();
			}

			// The raw setting value is used as the width, in pixels, of the grab zone just inside
			// each end.
			int updatedResizeOffset = st.ResizeOffset;
			// The hit area covers only the marker row from X1 to X2, not the graph. For example,
			// with X1 100, X2 142 and ResizeOffset 2, the head zone spans 100 to 102 and the tail
			// zone 140 to 142. headPixelArea is one diameter wide from X1.
			var returnValue = new RenderMarkerResult()
			{
				pixelArea = new TimelineMarker.UIData.PixelArea()
				{
					X1 = X1,
					Y1 = Y1,
					X2 = X2,
					Y2 = Y1 + headHeight,
				},
				resizeRegion = new ResizeRegion()
				{
					headRegion = new TimelineMarker.UIData.PixelArea()
					{
						X1 = X1,
						Y1 = Y1,
						X2 = X1 + updatedResizeOffset,
						Y2 = Y1 + headHeight,
					},
					tailRegion = new TimelineMarker.UIData.PixelArea()
					{
						X1 = X2 - updatedResizeOffset,
						Y1 = Y1,
						X2 = X2,
						Y2 = Y1 + tailHeight,
					},
				},
				headPixelArea = new TimelineMarker.UIData.PixelArea()
				{
					X1 = X1,
					Y1 = Y1,
					X2 = X1 + rp.diameter,
					Y2 = Y1 + headHeight,
				},
			};
			return returnValue;
		}
		/// <summary>
		/// Every marker goes through the range path. A marker without an End becomes a zero-length
		/// range showing just its two ends.
		/// </summary>
		public override RenderMarkerResult RenderEachMarker(RenderMarkerParam param)
		{
			return RenderRangeMarker(param);
		}

		/// <summary>
		/// Fills and outlines the graph band across the full bitmap width. With renderY1 0, a
		/// 12-pixel marker row, an 8-pixel top margin, a 102-pixel bitmap and a 2-pixel bottom
		/// margin, the band runs from 20 to 100.
		/// </summary>
		private void _RenderTimeline(RenderTimelineParam param, SolidBrush backgroundBrush, Pen borderBrush)
		{
			if (!drawMagnitudeGraph)
			{
				return;
			}

			Graphics g = param.g;
			RenderParams renderParams = this.renderParams;
			int markerHeight = renderParams.markerHeight;
			int top = renderParams.renderY1 + markerHeight + renderParams.magnitudeGraphMarginTop;
			int bottom = renderParams.entireBitmapHeight - renderParams.magnitudeGraphMarginBottom;
			Rectangle rect = Rectangle.FromLTRB(0, top, param.bitmapWidth, bottom);

			g.FillRectangle(backgroundBrush, rect);
			g.DrawRectangle(borderBrush, rect);
		}
		/// <summary>
		/// With a non-null bw, a new brush and pen are made and disposed around the draw, and the
		/// shared instances are not touched. Otherwise the instance's own brush and pen are used.
		/// </summary>
		public override void RenderTimeline(RenderTimelineParam param)
		{
			if (!drawMagnitudeGraph)
			{
				return;
			}

			if (param.bw != null)
			{
				using (var backgroundBrush = CreateMagnitudeGraphBackgroundBrush())
				using (var borderBrush = CreateMagnitudeGraphBorderPen())
				{
					_RenderTimeline(param, backgroundBrush, borderBrush);
				}
			}
			else
			{
				_RenderTimeline(param, magnitudeGraphBackgroundBrush, magnitudeGraphBorderPen);
			}
		}

		#endregion


		#region Sub Structure

		/// <summary>
		/// Size settings in points, plus the brush table. Each setter returns early on an unchanged
		/// value, so OnPropertyChanged fires only on real changes.
		/// </summary>
		public class MarkerSetting
		: ObjectWithApplyDefaultValue
		{
			int _WholeBitmapMarginTop = default;
			[System.ComponentModel.DefaultValue(default(int))]
			public int WholeBitmapMarginTop
			{
				get { return _WholeBitmapMarginTop; }
				set
				{
					if (_WholeBitmapMarginTop == value) return;
					_WholeBitmapMarginTop = value;
					OnPropertyChanged(nameof(WholeBitmapMarginTop));
				}
			}
			int _WholeBitmapMarginBottom = default;
			[System.ComponentModel.DefaultValue(default(int))]
			public int WholeBitmapMarginBottom
			{
				get { return _WholeBitmapMarginBottom; }
				set
				{
					if (_WholeBitmapMarginBottom == value) return;
					_WholeBitmapMarginBottom = value;
					OnPropertyChanged(nameof(WholeBitmapMarginBottom));
				}
			}
			int _WholeBitmapMarginLeft;
			[System.ComponentModel.DefaultValue(6)]
			public int WholeBitmapMarginLeft
			{
				get { return _WholeBitmapMarginLeft; }
				set
				{
					if (_WholeBitmapMarginLeft == value) return;
					_WholeBitmapMarginLeft = value;
					OnPropertyChanged(nameof(WholeBitmapMarginLeft));
				}
			}
			int _WholeBitmapMarginRight;
			[System.ComponentModel.DefaultValue(6)]
			public int WholeBitmapMarginRight
			{
				get { return _WholeBitmapMarginRight; }
				set
				{
					if (_WholeBitmapMarginRight == value) return;
					_WholeBitmapMarginRight = value;
					OnPropertyChanged(nameof(WholeBitmapMarginRight));
				}
			}
			int _Radius;
			[System.ComponentModel.DefaultValue(6)]
			public int Radius
			{
				get { return _Radius; }
				set
				{
					if (_Radius == value) return;
					_Radius = value;
					OnPropertyChanged(nameof(Radius));
				}
			}
			int _MarkerHeight;
			[System.ComponentModel.DefaultValue(12)]
			public int MarkerHeight
			{
				get { return _MarkerHeight; }
				set
				{
					if (_MarkerHeight == value) return;
					_MarkerHeight = value;
					OnPropertyChanged(nameof(MarkerHeight));
				}
			}
			int _MagnitudeGraphHeight;
			[System.ComponentModel.DefaultValue(80)]
			public int MagnitudeGraphHeight
			{
				get { return _MagnitudeGraphHeight; }
				set
				{
					if (_MagnitudeGraphHeight == value) return;
					_MagnitudeGraphHeight = value;
					OnPropertyChanged(nameof(MagnitudeGraphHeight));
				}
			}
			int _MagnitudeGraphMarginTop;
			[System.ComponentModel.DefaultValue(8)]
			public int MagnitudeGraphMarginTop
			{
				get { return _MagnitudeGraphMarginTop; }
				set
				{
					if (_MagnitudeGraphMarginTop == value) return;
					_MagnitudeGraphMarginTop = value;
					OnPropertyChanged(nameof(MagnitudeGraphMarginTop));
				}
			}
			int _MagnitudeGraphMarginBottom;
			[System.ComponentModel.DefaultValue(2)]
			public int MagnitudeGraphMarginBottom
			{
				get { return _MagnitudeGraphMarginBottom; }
				set
				{
					if (_MagnitudeGraphMarginBottom == value) return;
					_MagnitudeGraphMarginBottom = value;
					OnPropertyChanged(nameof(MagnitudeGraphMarginBottom));
				}
			}
			int _BorderWidth;
			[System.ComponentModel.DefaultValue(1)]
			public int BorderWidth
			{
				get { return _BorderWidth; }
				set
				{
					if (_BorderWidth == value) return;
					_BorderWidth = value;
					OnPropertyChanged(nameof(BorderWidth));
				}
			}
			int _ResizeOffset;
			[System.ComponentModel.DefaultValue(2)]
			public int ResizeOffset
			{
				get { return _ResizeOffset; }
				set
				{
					if (_ResizeOffset == value) return;
					_ResizeOffset = value;
					OnPropertyChanged(nameof(ResizeOffset));
				}
			}

			Dictionary<MarkerDisplayType, MarkersBrush> _MarkersBrushes = null;
			public Dictionary<MarkerDisplayType, MarkersBrush> MarkersBrushes
			{
				get { return _MarkersBrushes; }
				set
				{
					// Dictionary does not override Equals, so this is a reference check. Assigning
					// back the same dictionary after editing it raises no change notification.
					if (object.Equals(_MarkersBrushes, value)) return;
					_MarkersBrushes = value;
					OnPropertyChanged(nameof(MarkersBrushes));
				}
			}

			public MarkerSetting()
			{
				// Starts empty rather than null, so the renderer's loop over the table is safe
				// before SetMarkersBrushes runs.
				MarkersBrushes = new Dictionary<MarkerDisplayType, MarkersBrush>();
			}

			/// <summary>
			/// Brushes for one display type in its three interaction states. PrepareBitmapCache
			/// bakes all three into bitmaps, and RenderRangeMarker reads the matching pair for the
			/// body strip.
			/// </summary>
			public class MarkersBrush
			: ObjectWithApplyDefaultValue
			{
				CommonControls.Code.MainPlayer.CompareFileDifference.FileDiff.FileDiffHelper.DiffResult.Diff.DiffType _DiffType = default;
				public CommonControls.Code.MainPlayer.CompareFileDifference.FileDiff.FileDiffHelper.DiffResult.Diff.DiffType DiffType
				{
					get { return _DiffType; }
					set
					{
						if (_DiffType == value) return;
						_DiffType = value;
						OnPropertyChanged(nameof(DiffType));
					}
				}
				MarkerBrush _Default = null;
				public MarkerBrush Default
				{
					get { return _Default; }
					set
					{
						if (object.Equals(_Default, value)) return;
						_Default = value;
						OnPropertyChanged(nameof(Default));
					}
				}
				MarkerBrush _Selected = null;
				public MarkerBrush Selected
				{
					get { return _Selected; }
					set
					{
						if (object.Equals(_Selected, value)) return;
						_Selected = value;
						OnPropertyChanged(nameof(Selected));
					}
				}
				MarkerBrush _Hover = null;
				public MarkerBrush Hover
				{
					get { return _Hover; }
					set
					{
						if (object.Equals(_Hover, value)) return;
						_Hover = value;
						OnPropertyChanged(nameof(Hover));
					}
				}

				/// <summary>
				/// The fill and the outer ring colour for one state. The border brush also paints
				/// the body strip behind the inset fill.
				/// </summary>
				public class MarkerBrush
				: ObjectWithApplyDefaultValue
				{
					System.Drawing.Brush _Background = null;
					public System.Drawing.Brush Background
					{
						get { return _Background; }
						set
						{
							if (object.Equals(_Background, value)) return;
							_Background = value;
							OnPropertyChanged(nameof(Background));
						}
					}
					System.Drawing.Brush _Border = null;
					public System.Drawing.Brush Border
					{
						get { return _Border; }
						set
						{
							if (object.Equals(_Border, value)) return;
							_Border = value;
							OnPropertyChanged(nameof(Border));
						}
					}
				}
			}
		}

		/// <summary>
		/// Pixel values derived from MarkerSetting in PrepareRenderParams. They hold the marker
		/// geometry and the graph band placement read while drawing.
		/// </summary>
		public class RenderParams
		: TimelineMarkerRenderer.BitmapRenderParams
		{
			public int radius;
			public int diameter;
			public int borderWidth;
			public int renderY1;
			public int renderOffsetX;

			public int markerHeight;
			public int magnitudeGraphHeight;
			public int magnitudeGraphMarginTop;
			public int magnitudeGraphMarginBottom;
		}
		/// <summary>
		/// The bitmaps pre-rendered per display type. One instance per key is shared through the
		/// static dictionary, and each renderer also holds its own copy.
		/// </summary>
		public class BitmapCache
		{
			/// <summary>
			/// Full circles per state, plus their left and right halves, which serve as the rounded
			/// head and tail of range markers.
			/// </summary>
			public class Marker
			{
				public Bitmap Default;
				public Bitmap Hover;
				public Bitmap Selected;
				public Bitmap RangeDefaultHead;
				public Bitmap RangeDefaultTail;
				public Bitmap RangeHoverHead;
				public Bitmap RangeHoverTail;
				public Bitmap RangeSelectedHead;
				public Bitmap RangeSelectedTail;
			}

			/// <summary>
			/// Replaced as a whole in PrepareBitmapCache rather than updated entry by entry.
			/// </summary>
			public Dictionary<MarkerDisplayType, BitmapCache.Marker> markers = new Dictionary<MarkerDisplayType, BitmapCache.Marker>();
		}

		#endregion
	}
}
