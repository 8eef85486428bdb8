/*
 * Draws a multi-channel level meter as a WPF element. The range from Minimum to Maximum is split
 * into one block per integer step, ThresholdColors colors those blocks in segments, and each entry
 * of Data becomes one bar. Dependency property callbacks and private setters all report through
 * OnPropertyChanged, and the element's own PropertyChanged handler maps each name to the Update
 * methods that rebuild cached segments, pens, brushes and channel offsets before calling
 * InvalidateVisual. OnRender then calls the drawing delegate chosen for the orientation, which
 * reads only those caches. Mouse movement reuses the same geometry to show the value under the
 * pointer in a tooltip.
 */
using static CommonControls.Controls.AudioMeter.AudioMeter;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;

namespace CommonControls.Controls.AudioMeter {
	/// <summary>
	/// Raises PropertyChanged for its own properties and listens to that event itself, so a new
	/// property only affects the caches or triggers a redraw once its name is added to the
	/// handler's lists.
	/// </summary>
	public class AudioMeterRenderer : FrameworkElement, INotifyPropertyChanged {
		/// <summary>
		/// One colored segment of the scale, covering values from ValueFrom inclusive to ValueTo
		/// exclusive, with Color for lit blocks, BackgroundColor for the unlit track, and its pixel
		/// extent for each orientation.
		/// </summary>
		public class ThresholdColorHandler {
			public Brush Color {
				get;
				set;
			}
			public int Threshold {
				get;
				set;
			}
			public Brush BackgroundColor {
				get;
				set;
			}
			public int ValueFrom {
				get;
				set;
			}
			public int ValueTo {
				get;
				set;
			}
			public RenderParamsHorizontal RenderHorizontal {
				get;
				set;
			}
			public RenderParamsVertical RenderVertical {
				get;
				set;
			}

			/// <summary>
			/// Both extent objects exist from construction, so
			/// UpdateThresholdColorHandlerRenderParams can write into them without null checks.
			/// </summary>
			public ThresholdColorHandler() {
				RenderHorizontal = new RenderParamsHorizontal();
				RenderVertical = new RenderParamsVertical();
			}

			/// <summary>
			/// Clones the source brush twice and freezes each copy, so later edits to the
			/// ThresholdColor do not reach the cached handler; the second copy at 0.2 opacity
			/// becomes the dim track behind unlit blocks. ValueFrom, ValueTo and the extents are
			/// left for the caller to fill.
			/// </summary>
			public static ThresholdColorHandler CloneFromThresholdColor(ThresholdColor tc) {
				ThresholdColorHandler handler;
				handler = new ThresholdColorHandler();
				var cloneColor = tc.ColorBrush.Clone();
				if (cloneColor.CanFreeze) {
					cloneColor.Freeze();
				}
				handler.Color = cloneColor;
				var cloneBack = tc.ColorBrush.Clone();
				cloneBack.Opacity = 0.2;
				if (cloneBack.CanFreeze) {
					cloneBack.Freeze();
				}
				handler.BackgroundColor = cloneBack;
				handler.Threshold = tc.Threshold;
				return handler;
			}

			/// <summary>
			/// Left edge and width in pixels of the segment when the meter runs horizontally.
			/// </summary>
			public class RenderParamsHorizontal {
				public double OffsetX {
					get;
					set;
				}
				public double Width {
					get;
					set;
				}

				public RenderParamsHorizontal() {
				}
			}
			/// <summary>
			/// Top edge and height in pixels of the segment when the meter runs vertically.
			/// </summary>
			public class RenderParamsVertical {
				public double OffsetY {
					get;
					set;
				}
				public double Height {
					get;
					set;
				}

				public RenderParamsVertical() {
				}
			}
		}
		/// <summary>
		/// Layout of channels stacked as rows: UnitHeight is one row's height, and the lists hold
		/// the top offsets of each row, of each narrow gap inside a pair and of each wide gap
		/// between pairs.
		/// </summary>
		public class RenderHorizontalParam {
			public double UnitHeight {
				get;
				set;
			}
			public List<RenderChannel> RenderChannels {
				get;
				set;
			}
			public List<RenderChannelSpace> RenderChannelSpaces {
				get;
				set;
			}
			public List<RenderPairSpace> RenderPairSpaces {
				get;
				set;
			}

			public RenderHorizontalParam() {
			}
			public class RenderChannel {
				public double OffsetY {
					get;
					set;
				}

				public RenderChannel() {
				}
			}
			public class RenderChannelSpace {
				public double OffsetY {
					get;
					set;
				}

				public RenderChannelSpace() {
				}
			}
			public class RenderPairSpace {
				public double OffsetY {
					get;
					set;
				}

				public RenderPairSpace() {
				}
			}
		}
		/// <summary>
		/// Layout of channels placed side by side as columns: UnitWidth is one column's width, and
		/// the lists hold left offsets of columns, narrow gaps and wide gaps.
		/// </summary>
		public class RenderVerticalParam {
			public double UnitWidth {
				get;
				set;
			}
			public List<RenderChannel> RenderChannels {
				get;
				set;
			}
			public List<RenderChannelSpace> RenderChannelSpaces {
				get;
				set;
			}
			public List<RenderPairSpace> RenderPairSpaces {
				get;
				set;
			}

			public RenderVerticalParam() {
			}
			public class RenderChannel {
				public double OffsetX {
					get;
					set;
				}

				public RenderChannel() {
				}
			}
			public class RenderChannelSpace {
				public double OffsetX {
					get;
					set;
				}

				public RenderChannelSpace() {
				}
			}
			public class RenderPairSpace {
				public double OffsetX {
					get;
					set;
				}

				public RenderPairSpace() {
				}
			}
		}

		#region PropertyChangedEvent
			public event PropertyChangedEventHandler PropertyChanged;

			/// <summary>
			/// Every dependency property callback and private setter calls this; because the
			/// constructor subscribes this element to the same event, raising a name here can start
			/// cache updates and a redraw.
			/// </summary>
			public virtual void OnPropertyChanged(string propertyName) {
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}
		#endregion // PropertyChangedEvent
		#region DependencyProperty
			#region Maximum
				/// <summary>
				/// Upper end of the scale, inclusive; with Minimum it sets NoOfBlocks, and the last
				/// threshold segment is clamped to end at Maximum + 1.
				/// </summary>
				public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register("Maximum", typeof(int), typeof(AudioMeterRenderer), new PropertyMetadata(0, MaximumPropertyChanged));
				private static void MaximumPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e) {
					((AudioMeterRenderer)element).OnPropertyChanged("Maximum");
				}
				public int Maximum {
					get {
						return (int)GetValue(MaximumProperty);
					}
					set {
						SetValue(MaximumProperty, value);
					}
				}
			#endregion // Maximum
			#region Minimum
				/// <summary>
				/// Lower end of the scale; displayed values below it are raised to it, so they
				/// still light the first block.
				/// </summary>
				public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register("Minimum", typeof(int), typeof(AudioMeterRenderer), new PropertyMetadata(-60, MinimumPropertyChanged));
				private static void MinimumPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e) {
					((AudioMeterRenderer)element).OnPropertyChanged("Minimum");
				}
				public int Minimum {
					get {
						return (int)GetValue(MinimumProperty);
					}
					set {
						SetValue(MinimumProperty, value);
					}
				}
			#endregion // Minimum
			#region ThresholdColors
			/// <summary>
			/// Each Threshold is the exclusive upper bound of its color and entries are read in
			/// order, so they should ascend; the last is clamped to Maximum + 1, which makes 1000
			/// cover everything above -10. As metadata, this default collection is one instance
			/// shared by all renderers that do not assign their own.
			/// </summary>
			public static readonly DependencyProperty ThresholdColorsProperty = DependencyProperty.Register("ThresholdColors", typeof(ObservableCollection<ThresholdColor>), typeof(AudioMeterRenderer), new PropertyMetadata(new ObservableCollection<ThresholdColor>() {
				new ThresholdColor {
					ColorBrush = (SolidColorBrush)(new BrushConverter().ConvertFrom("#00FF00")),
					Threshold = -20
				},
				new ThresholdColor {
					ColorBrush = Brushes.Yellow,
					Threshold = -10
				},
				new ThresholdColor {
					ColorBrush = Brushes.Red,
					Threshold = 1000
				},
			}, ThresholdColorsPropertyChanged));
				private static void ThresholdColorsPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e) {
					((AudioMeterRenderer)element).OnPropertyChanged("ThresholdColors");
				}
				public ObservableCollection<ThresholdColor> ThresholdColors {
					get {
						return (ObservableCollection<ThresholdColor>)GetValue(ThresholdColorsProperty);
					}
					set {
						SetValue(ThresholdColorsProperty, value);
					}
				}
			#endregion // ThresholdColors
			#region NoOfChannels
				/// <summary>
				/// Number of channel rows or columns laid out, independent of Data.Count; bars are
				/// drawn only when this many slots is at least Data.Count.
				/// </summary>
				public static readonly DependencyProperty NoOfChannelsProperty = DependencyProperty.Register("NoOfChannels", typeof(int), typeof(AudioMeterRenderer), new PropertyMetadata(16, NoOfChannelsPropertyChanged));
				private static void NoOfChannelsPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e) {
					((AudioMeterRenderer)element).OnPropertyChanged("NoOfChannels");
				}
				public int NoOfChannels {
					get {
						return (int)GetValue(NoOfChannelsProperty);
					}
					set {
						SetValue(NoOfChannelsProperty, value);
					}
				}
			#endregion // NoOfChannels
			#region ChannelStartNo
				/// <summary>
				/// Only the parity is used: an odd value shifts the pairing so the first channel
				/// stands alone before the first wide gap.
				/// </summary>
				public static readonly DependencyProperty ChannelStartNoProperty = DependencyProperty.Register("ChannelStartNo", typeof(int), typeof(AudioMeterRenderer), new PropertyMetadata(0, ChannelStartNoPropertyChanged));
				private static void ChannelStartNoPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e) {
					((AudioMeterRenderer)element).OnPropertyChanged("ChannelStartNo");
				}
				public int ChannelStartNo {
					get {
						return (int)GetValue(ChannelStartNoProperty);
					}
					set {
						SetValue(ChannelStartNoProperty, value);
					}
				}
			#endregion // ChannelStartNo
			#region Orientation
			public static readonly DependencyProperty OrientationProperty = DependencyProperty.Register("Orientation", typeof(Orientation), typeof(AudioMeterRenderer), new PropertyMetadata(Orientation.Horizontal, OrientationPropertyChanged));
				private static void OrientationPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e) {
					((AudioMeterRenderer)element).OnPropertyChanged("Orientation");
				}
				public Orientation Orientation {
					get {
						return (Orientation)GetValue(OrientationProperty);
					}
					set {
						SetValue(OrientationProperty, value);
					}
				}
			#endregion // Orientation
			#region GridLineBrush
				public static readonly DependencyProperty GridLineBrushProperty = DependencyProperty.Register("GridLineBrush", typeof(Brush), typeof(AudioMeterRenderer), new PropertyMetadata((SolidColorBrush)(new BrushConverter().ConvertFrom("#000000")), GridLineBrushPropertyChanged));
				private static void GridLineBrushPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e) {
					((AudioMeterRenderer)element).OnPropertyChanged("GridLineBrush");
				}
				public Brush GridLineBrush {
					get {
						return (Brush)GetValue(GridLineBrushProperty);
					}
					set {
						SetValue(GridLineBrushProperty, value);
					}
				}
			#endregion // GridLineBrush
			#region GridLineThickness
				/// <summary>
				/// Also used by hit testing as the gap between neighbouring blocks.
				/// </summary>
				public static readonly DependencyProperty GridLineThicknessProperty = DependencyProperty.Register("GridLineThickness", typeof(double), typeof(AudioMeterRenderer), new PropertyMetadata(1d, GridLineThicknessPropertyChanged));
				private static void GridLineThicknessPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e) {
					((AudioMeterRenderer)element).OnPropertyChanged("GridLineThickness");
				}
				public double GridLineThickness {
					get {
						return (double)GetValue(GridLineThicknessProperty);
					}
					set {
						SetValue(GridLineThicknessProperty, value);
					}
				}
			#endregion // GridLineThickness
			#region ChannelSpaceThickness
				/// <summary>
				/// Width of the narrow gap between the two channels of a pair.
				/// </summary>
				public static readonly DependencyProperty ChannelSpaceThicknessProperty = DependencyProperty.Register("ChannelSpaceThickness", typeof(double), typeof(AudioMeterRenderer), new PropertyMetadata(4d, ChannelSpaceThicknessPropertyChanged));
				private static void ChannelSpaceThicknessPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e) {
					((AudioMeterRenderer)element).OnPropertyChanged("ChannelSpaceThickness");
				}
				public double ChannelSpaceThickness {
					get {
						return (double)GetValue(ChannelSpaceThicknessProperty);
					}
					set {
						SetValue(ChannelSpaceThicknessProperty, value);
					}
				}
			#endregion // ChannelSpaceThickness
			#region PairSpaceThickness
				/// <summary>
				/// Width of the wide gap between pairs of channels.
				/// </summary>
				public static readonly DependencyProperty PairSpaceThicknessProperty = DependencyProperty.Register("PairSpaceThickness", typeof(double), typeof(AudioMeterRenderer), new PropertyMetadata(8d, PairSpaceThicknessPropertyChanged));
				private static void PairSpaceThicknessPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e) {
					((AudioMeterRenderer)element).OnPropertyChanged("PairSpaceThickness");
				}
				public double PairSpaceThickness {
					get {
						return (double)GetValue(PairSpaceThicknessProperty);
					}
					set {
						SetValue(PairSpaceThicknessProperty, value);
					}
				}
			#endregion // PairSpaceThickness
			#region SilentThreshold
				/// <summary>
				/// A raw level at or below this, while the displayed level sits at Minimum, paints
				/// the bar with SilentBrush.
				/// </summary>
				public static readonly DependencyProperty SilentThresholdProperty = DependencyProperty.Register("SilentThreshold", typeof(int), typeof(AudioMeterRenderer), new PropertyMetadata(-80, SilentThresholdPropertyChanged));
				private static void SilentThresholdPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e) {
					((AudioMeterRenderer)element).OnPropertyChanged("SilentThreshold");
				}
				public int SilentThreshold {
					get {
						return (int)GetValue(SilentThresholdProperty);
					}
					set {
						if (SilentThreshold == value) {
							return;
						}
						SetValue(SilentThresholdProperty, value);
						OnPropertyChanged("SilentThreshold");
					}
				}
			#endregion // SilentThreshold
			#region SilentBrush
				/// <summary>
				/// Cloned and frozen into BlockSilentBrush, so it must not be null.
				/// </summary>
				public static readonly DependencyProperty SilentBrushProperty = DependencyProperty.Register("SilentBrush", typeof(Brush), typeof(AudioMeterRenderer), new PropertyMetadata((SolidColorBrush)(new BrushConverter().ConvertFrom("#ff00C0C0")), SilentBrushPropertyChanged));
				private static void SilentBrushPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e) {
					((AudioMeterRenderer)element).OnPropertyChanged("SilentBrush");
				}
				public Brush SilentBrush {
					get {
						return (Brush)GetValue(SilentBrushProperty);
					}
					set {
						SetValue(SilentBrushProperty, value);
					}
				}
			#endregion // SilentBrush
			#region ShowPeak
				public static readonly DependencyProperty ShowPeakProperty = DependencyProperty.Register("ShowPeak", typeof(bool), typeof(AudioMeterRenderer), new PropertyMetadata(false, ShowPeakPropertyChanged));
				private static void ShowPeakPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e) {
					((AudioMeterRenderer)element).OnPropertyChanged("ShowPeak");
				}
				public bool ShowPeak {
					get {
						return (bool)GetValue(ShowPeakProperty);
					}
					set {
						SetValue(ShowPeakProperty, value);
					}
				}
			#endregion // ShowPeak
			#region Data
				/// <summary>
				/// Only assigning a different collection invokes this callback; changing items
				/// inside it does not, so in-place updates need Render() or a change of ReRender to
				/// be drawn.
				/// </summary>
				public static readonly DependencyProperty DataProperty = DependencyProperty.Register("Data", typeof(ObservableCollection<MeterChannel>), typeof(AudioMeterRenderer), new PropertyMetadata(null, DataPropertyChanged));
				private static void DataPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e) {
					((AudioMeterRenderer)element).OnPropertyChanged("Data");
				}
				public ObservableCollection<MeterChannel> Data {
					get {
						return (ObservableCollection<MeterChannel>)GetValue(DataProperty);
					}
					set {
						SetValue(DataProperty, value);
					}
				}
			#endregion // Data
			#region ReRender
				/// <summary>
				/// Any change of value, true to false or back, forces a redraw; setting the same
				/// value again does nothing.
				/// </summary>
				public static readonly DependencyProperty ReRenderProperty = DependencyProperty.Register("ReRender", typeof(bool), typeof(AudioMeterRenderer), new PropertyMetadata(false, ReRenderPropertyChanged));
				private static void ReRenderPropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e) {
					((AudioMeterRenderer)element).OnPropertyChanged("ReRender");
				}
				public bool ReRender {
					get {
						return (bool)GetValue(ReRenderProperty);
					}
					set {
						SetValue(ReRenderProperty, value);
					}
				}
			#endregion // ReRender
		#endregion // DependencyProperty
		#region Render params
			#region NoOfBlocks
				/// <summary>
				/// Count of integer steps from Minimum to Maximum inclusive, used as the divisor
				/// for block size in drawing and hit testing.
				/// </summary>
				int noOfBlocks;
				int NoOfBlocks {
					get {
							return noOfBlocks;
					}
					set {
						if (noOfBlocks == value) {
							return;
						}
						noOfBlocks = value;
						OnPropertyChanged("NoOfBlocks");
					}
				}
			#endregion //NoOfBlocks
			#region ThresholdColorHandlers
				/// <summary>
				/// Rebuilt as a new list by each UpdateThresholdColors call.
				/// </summary>
				List<ThresholdColorHandler> thresholdColorHandlers;
				private List<ThresholdColorHandler> ThresholdColorHandlers {
					get {
							return thresholdColorHandlers;
					}
					set {
						if (Equals(thresholdColorHandlers, value)) {
							return;
						}
						thresholdColorHandlers = value;
						OnPropertyChanged("ThresholdColorHandlers");
					}
				}
			#endregion //ThresholdColorHandlers
			#region GridLinePen
				Pen gridLinePen;
				private Pen GridLinePen {
					get {
							return gridLinePen;
					}
					set {
						if (Equals(gridLinePen, value)) {
							return;
						}
						gridLinePen = value;
						OnPropertyChanged("GridLinePen");
					}
				}
			#endregion //GridLinePen
			#region GridBackgroundBrush
				/// <summary>
				/// Fills the gaps between channels, so they look like thick grid lines.
				/// </summary>
				Brush gridBackgroundBrush;
				private Brush GridBackgroundBrush {
					get {
							return gridBackgroundBrush;
					}
					set {
						if (Equals(gridBackgroundBrush, value)) {
							return;
						}
						gridBackgroundBrush = value;
						OnPropertyChanged("GridBackgroundBrush");
					}
				}
			#endregion //GridBackgroundBrush
			#region BlockSilentBrush
				Brush blockSilentBrush;
				private Brush BlockSilentBrush {
					get {
							return blockSilentBrush;
					}
					set {
						if (Equals(blockSilentBrush, value)) {
							return;
						}
						blockSilentBrush = value;
						OnPropertyChanged("BlockSilentBrush");
					}
				}
			#endregion //BlockSilentBrush
			#region RenderHorizontalParams
				RenderHorizontalParam renderHorizontalParams;
				public RenderHorizontalParam RenderHorizontalParams {
					get {
							return renderHorizontalParams;
					}
					set {
						if (Equals(renderHorizontalParams, value)) {
							return;
						}
						renderHorizontalParams = value;
						OnPropertyChanged("RenderHorizontalParams");
					}
				}
			#endregion //RenderHorizontalParams
			#region RenderVerticalParams
				RenderVerticalParam renderVerticalParams;
				public RenderVerticalParam RenderVerticalParams {
					get {
							return renderVerticalParams;
					}
					set {
						if (Equals(renderVerticalParams, value)) {
							return;
						}
						renderVerticalParams = value;
						OnPropertyChanged("RenderVerticalParams");
					}
				}
			#endregion //RenderVerticalParams
		#endregion // Render params
		/// <summary>
		/// Reopened on every render, which replaces its previous contents, then drawn into the
		/// element's context.
		/// </summary>
		DrawingGroup backingStore = new DrawingGroup();
		Stopwatch stopWatch = new Stopwatch();

		/// <summary>
		/// The Update calls run before the handler is subscribed, so their notifications start no
		/// redraw. UpdateNoOfBlocks must come before UpdateThresholdColors because segment extents
		/// divide by it, and UpdateOrientation must run because OnRender invokes the delegate it
		/// sets without a null check. ActualWidth and ActualHeight are zero here; real extents
		/// arrive with the first SizeChanged.
		/// </summary>
		public AudioMeterRenderer() {
			this.SnapsToDevicePixels = true;
			this.UseLayoutRounding = false;
			RenderHorizontalParams = new RenderHorizontalParam();
			RenderVerticalParams = new RenderVerticalParam();
			UpdateNoOfBlocks();
			UpdateThresholdColors();
			UpdateGridLine();
			UpdateSilentBrush();
			UpdateRenderParams();
			UpdateOrientation();
			rand = new Random(Guid.NewGuid().GetHashCode());

			SizeChanged += AudioMeterRenderer_SizeChanged;
			PropertyChanged += AudioMeterRenderer_PropertyChanged;
		}

		/// <summary>
		/// For Maximum or Minimum, NoOfBlocks is recomputed before UpdateThresholdColors, whose
		/// extents divide by it. Names raised by the Update methods themselves, such as NoOfBlocks
		/// or RenderHorizontalParams, match no branch except BlockSilentBrush, which leads to a
		/// redraw.
		/// </summary>
		private void AudioMeterRenderer_PropertyChanged(object sender, PropertyChangedEventArgs e) {
			if (e.PropertyName == "Maximum" || e.PropertyName == "Minimum") {
				UpdateNoOfBlocks();
			}
			if (e.PropertyName == "Orientation") {
				UpdateThresholdColorHandlerRenderParams();
				UpdateOrientation();
			}
			if (e.PropertyName == "Maximum" || e.PropertyName == "Minimum" || e.PropertyName == "ThresholdColors") {
				UpdateThresholdColors();
			}
			if (e.PropertyName == "GridLineBrush" || e.PropertyName == "GridLineThickness") {
				UpdateGridLine();
			}
			// These settings change the number, size or grouping of channel rows or columns.
			if (e.PropertyName == "Orientation"
				|| e.PropertyName == "PairSpaceThickness"
				|| e.PropertyName == "ChannelSpaceThickness"
				|| e.PropertyName == "NoOfChannels"
				|| e.PropertyName == "ChannelStartNo"
				) {
				UpdateRenderParams();
			}
			if (e.PropertyName == "SilentBrush") {
				UpdateSilentBrush();
			}
			// Only names in this list reach InvalidateVisual.
			if (e.PropertyName == "Data"
				|| e.PropertyName == "Maximum"
				|| e.PropertyName == "Minimum"
				|| e.PropertyName == "ThresholdColors"
				|| e.PropertyName == "GridLineBrush"
				|| e.PropertyName == "GridLineThickness"
				|| e.PropertyName == "PairSpaceThickness"
				|| e.PropertyName == "ChannelSpaceThickness"
				|| e.PropertyName == "NoOfChannels"
				|| e.PropertyName == "BlockSilentBrush"
				|| e.PropertyName == "ShowPeak"
				|| e.PropertyName == "ReRender"
				) {
				InvalidateVisual();
			}
		}

		/// <summary>
		/// A change along the meter's length alters block size and therefore the segment extents; a
		/// change across it alters channel rows or columns. Either way the meter is redrawn.
		/// </summary>
		private void AudioMeterRenderer_SizeChanged(object sender, SizeChangedEventArgs e) {
			if (Orientation ==  Orientation.Horizontal && e.WidthChanged
				|| Orientation == Orientation.Vertical && e.HeightChanged) {
				UpdateThresholdColorHandlerRenderParams();
			}
			if (Orientation == Orientation.Horizontal && e.HeightChanged
				|| Orientation == Orientation.Vertical && e.WidthChanged) {
				UpdateRenderParams();
			}
			InvalidateVisual();
		}
		/// <summary>
		/// With the defaults 0 and -60: 0 - (-60) + 1 = 61 blocks.
		/// </summary>
		private void UpdateNoOfBlocks() {
			NoOfBlocks = Maximum - Minimum + 1;
		}
		private void UpdateRenderParams() {
			if (Orientation == Orientation.Horizontal) {
				UpdateRenderParams_Horizontal();
			} else if (Orientation == Orientation.Vertical) {
				UpdateRenderParams_Vertical();
			}
		}
		/// <summary>
		/// Subtracts all gaps from the height, splits the rest evenly among channels, then walks
		/// down placing each row followed by a narrow or wide gap. Example: height 200, 16
		/// channels, offset 0, gaps 4 and 8: 200 - 7*8 - 8*4 = 112, so each row is 7 pixels high.
		/// </summary>
		private void UpdateRenderParams_Horizontal() {
			var renderParams = RenderHorizontalParams;

			double channelHeight = ActualHeight;
			int noOfChannels = NoOfChannels;
			int channelStartOffset = ChannelStartNo % 2;
			// For n channels there are n - 1 gaps; with 16 channels and offset 0 this gives 8
			// narrow and 7 wide, with offset 1 it gives 7 narrow and 8 wide, matching the loop
			// below.
			int channelSpaceCount = (noOfChannels - channelStartOffset) / 2;
			int pairSpaceCount = (noOfChannels + 1 + channelStartOffset) / 2 - 1;
			channelHeight -= pairSpaceCount * PairSpaceThickness;
			channelHeight -= channelSpaceCount * ChannelSpaceThickness;
			// Rows stay at least one pixel high, so with too little space the stack can run past
			// the bottom; RenderHorizontal stops at rows more than one pixel beyond it.
			var unitHeight = Math.Max(1, channelHeight / noOfChannels);
			var renderChannels = new List<RenderHorizontalParam.RenderChannel>();
			var renderPairSpaces = new List<RenderHorizontalParam.RenderPairSpace>();
			var renderChannelSpaces = new List<RenderHorizontalParam.RenderChannelSpace>();
			double offsetY = 0;
			for (int i = 0; i < noOfChannels; i++) {
				var renderChannel = new RenderHorizontalParam.RenderChannel();
				renderChannel.OffsetY = offsetY;
				offsetY += unitHeight;
				renderChannels.Add(renderChannel);
				// No gap follows the last channel; otherwise the gap type alternates, wide after
				// every second channel counted from the parity offset.
				if (i != noOfChannels - 1) {
					if ((i + channelStartOffset) % 2 == 1) {
						var renderPairSpace = new RenderHorizontalParam.RenderPairSpace();
						renderPairSpace.OffsetY = offsetY;
						offsetY += PairSpaceThickness;
						renderPairSpaces.Add(renderPairSpace);
					} else {
						var renderChannelSpace = new RenderHorizontalParam.RenderChannelSpace();
						renderChannelSpace.OffsetY = offsetY;
						offsetY += ChannelSpaceThickness;
						renderChannelSpaces.Add(renderChannelSpace);
					}
				}
			}
			renderParams.RenderChannels = renderChannels;
			renderParams.RenderPairSpaces = renderPairSpaces;
			renderParams.RenderChannelSpaces = renderChannelSpaces;
			renderParams.UnitHeight = unitHeight;
			// The handler ignores this name, so it does not redraw by itself.
			OnPropertyChanged("RenderHorizontalParams");
		}
		/// <summary>
		/// Same layout as the horizontal case, but along the width, producing left offsets of
		/// columns and gaps.
		/// </summary>
		private void UpdateRenderParams_Vertical() {
			var renderParams = RenderVerticalParams;

			double channelWidth = ActualWidth;
			int noOfChannels = NoOfChannels;
			int channelStartOffset = ChannelStartNo % 2;
			int channelSpaceCount = (noOfChannels - channelStartOffset) / 2;
			int pairSpaceCount = (noOfChannels + 1 + channelStartOffset) / 2 - 1;
			channelWidth -= pairSpaceCount * PairSpaceThickness;
			channelWidth -= channelSpaceCount * ChannelSpaceThickness;
			var unitWidth = Math.Max(1, channelWidth / noOfChannels);
			var renderChannels = new List<RenderVerticalParam.RenderChannel>();
			var renderPairSpaces = new List<RenderVerticalParam.RenderPairSpace>();
			var renderChannelSpaces = new List<RenderVerticalParam.RenderChannelSpace>();
			double offsetX = 0;
			for (int i = 0; i < noOfChannels; i++) {
				var renderChannel = new RenderVerticalParam.RenderChannel();
				renderChannel.OffsetX = offsetX;
				offsetX += unitWidth;
				renderChannels.Add(renderChannel);
				if (i != noOfChannels - 1) {
					if ((i + channelStartOffset) % 2 == 1) {
						var renderPairSpace = new RenderVerticalParam.RenderPairSpace();
						renderPairSpace.OffsetX = offsetX;
						offsetX += PairSpaceThickness;
						renderPairSpaces.Add(renderPairSpace);
					} else {
						var renderChannelSpace = new RenderVerticalParam.RenderChannelSpace();
						renderChannelSpace.OffsetX = offsetX;
						offsetX += ChannelSpaceThickness;
						renderChannelSpaces.Add(renderChannelSpace);
					}
				}
			}
			renderParams.RenderChannels = renderChannels;
			renderParams.RenderPairSpaces = renderPairSpaces;
			renderParams.RenderChannelSpaces = renderChannelSpaces;
			renderParams.UnitWidth = unitWidth;
			OnPropertyChanged("RenderVerticalParams");
		}
		/// <summary>
		/// Converts each segment's value span into pixels along the meter. Horizontally segments
		/// run left to right in list order; vertically they are ordered by descending Threshold so
		/// the highest values sit on top. Example with defaults and width 610: 10 pixels per block,
		/// green 0 to 400, yellow 400 to 500, red 500 to 610.
		/// </summary>
		private void UpdateThresholdColorHandlerRenderParams() {
			// Nothing to lay out until UpdateThresholdColors has built the list.
			if (ThresholdColorHandlers == null) {
				return;
			}
			if (Orientation == Orientation.Horizontal) {
				double unitWidth = ActualWidth / NoOfBlocks;
				double offsetX = 0;
				foreach (var part in ThresholdColorHandlers) {
					double width = unitWidth * (part.ValueTo - part.ValueFrom);
					part.RenderHorizontal.Width = width;
					part.RenderHorizontal.OffsetX = offsetX;

					offsetX += width;
				}
			} else if (Orientation == Orientation.Vertical) {
				double unitHeight = ActualHeight / NoOfBlocks;
				double offsetY = 0;
				foreach (var part in ThresholdColorHandlers.OrderByDescending(tc=>tc.Threshold)) {
					double height = unitHeight * (part.ValueTo - part.ValueFrom);
					part.RenderVertical.Height = height;
					part.RenderVertical.OffsetY = offsetY;
					offsetY += height;
				}
			}
		}
		/// <summary>
		/// The pen and the gap brush both derive from GridLineBrush, so it must not be null;
		/// freezing makes each immutable once cached.
		/// </summary>
		private void UpdateGridLine() {
			var gridLinePen = new Pen(GridLineBrush, GridLineThickness);
			if (gridLinePen.CanFreeze) {
				gridLinePen.Freeze();
			}
			GridLinePen = gridLinePen;
			var backgroundBrush = GridLineBrush.Clone();
			if (backgroundBrush.CanFreeze) {
				backgroundBrush.Freeze();
			}
			GridBackgroundBrush = backgroundBrush;
		}
		/// <summary>
		/// A fresh frozen copy is stored, and its change notification leads to a redraw.
		/// </summary>
		private void UpdateSilentBrush() {
			var silentBrush = SilentBrush.Clone();
			if (silentBrush.CanFreeze) {
				silentBrush.Freeze();
			}
			BlockSilentBrush = silentBrush;
		}
		/// <summary>
		/// Turns ThresholdColors into consecutive segments starting at Minimum, each ending where
		/// the next begins. Example with defaults: green -60 to -20, yellow -20 to -10, red -10 to
		/// 1, spans of 40, 10 and 11 that add up to the 61 blocks.
		/// </summary>
		private void UpdateThresholdColors() {
			var thresholds = new List<ThresholdColorHandler>();
			int prevValue = Minimum;
			foreach (var threshold in ThresholdColors) {
				var handler = ThresholdColorHandler.CloneFromThresholdColor(threshold);
				handler.ValueFrom = prevValue;
				// Clamping to Maximum + 1 keeps the last segment on the scale, and the lower bound
				// makes an out-of-order threshold produce an empty segment; for -10 followed by
				// -20 the second gets ValueFrom and ValueTo both -10.
				handler.ValueTo = Math.Max(handler.ValueFrom, Math.Min(threshold.Threshold, Maximum + 1));
				thresholds.Add(handler);
				prevValue = handler.ValueTo;
			}
			ThresholdColorHandlers = thresholds;
			UpdateThresholdColorHandlerRenderParams();
		}
		/// <summary>
		/// Chooses the drawing method OnRender calls; this runs in the constructor and on every
		/// Orientation change.
		/// </summary>
		private void UpdateOrientation() {
			if (Orientation == Orientation.Horizontal) {
				renderer = RenderHorizontal;
			} else if (Orientation == Orientation.Vertical) {
				renderer = RenderVertical;
			}
		}

		private Action<DrawingContext> renderer;
		private Random rand;
		/// <summary>
		/// Created on first mouse move and reused afterwards.
		/// </summary>
		private ToolTip tooltip;

		/// <summary>
		/// Hides the value tooltip once the pointer leaves the meter.
		/// </summary>
		protected override void OnMouseLeave(MouseEventArgs e) {
			base.OnMouseLeave(e);
			if (tooltip != null) {
				tooltip.IsOpen = false;
			}
		}
		/// <summary>
		/// Shows the value of the block under the pointer, or hides the tooltip when the pointer is
		/// over a gap or outside all channels.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e) {
			base.OnMouseMove(e);
			var pos = e.GetPosition(this);
			if (tooltip == null) {
				tooltip = new ToolTip {
					Placement = PlacementMode.MousePoint
				};
			}
			var hit = GetHitItem(pos);
			if (hit == null) {
				tooltip.IsOpen = false;
				return;
			}

			// Block indices count from Minimum, so block 1 with Minimum -60 shows -59.
			tooltip.Content = Minimum + hit.HitBlockNo;
			// Moves the tooltip 30 pixels up so it sits above the pointer.
			tooltip.VerticalOffset = -30;
			tooltip.IsOpen = true;
		}

		/// <summary>
		/// Guidelines at half-pixel positions on the element's edges let WPF snap the drawing to
		/// device pixels for crisp block edges.
		/// </summary>
		protected override void OnRender(DrawingContext drawingContext) {
			base.OnRender(drawingContext);

			var guidelineSet = new GuidelineSet();
			var rect = new Rect(RenderSize);
			var halfpen = 0.5;
			guidelineSet.GuidelinesX.Add(rect.Left + halfpen);
			guidelineSet.GuidelinesX.Add(rect.Right + halfpen);
			guidelineSet.GuidelinesY.Add(rect.Top + halfpen);
			guidelineSet.GuidelinesY.Add(rect.Bottom + halfpen);
			drawingContext.PushGuidelineSet(guidelineSet);

			renderer(drawingContext);
		}

		/// <summary>
		/// Requests a redraw, for callers that update items of Data in place.
		/// </summary>
		public void Render() {
			InvalidateVisual();
		}

		/// <summary>
		/// Returns the segment color for a value, or null when no segment contains it, such as a
		/// value at Maximum + 1 or above; a rectangle drawn with a null brush and null pen paints
		/// nothing.
		/// </summary>
		private Brush GetColorBrushByDbValue(int dbValue) {
			var threshold = ThresholdColorHandlers.FirstOrDefault(t => dbValue >= t.ValueFrom && dbValue < t.ValueTo);
			if (threshold == null) {
				return null;
			}
			return threshold.Color;
		}
		/// <summary>
		/// Silent only when the displayed level is at or below Minimum and either the raw level is
		/// at or below SilentThreshold or the channel is muted. A null raw level makes the
		/// comparison false. Example, Minimum -60 and SilentThreshold -80: raw -85 is silent, raw
		/// -70 is not.
		/// </summary>
		private bool IsSilent(double dbValueDisplay, double? dbValue, bool isMute) {
			if (dbValueDisplay <= Minimum) {
				return (dbValue <= SilentThreshold) || isMute;
			}
			return false;
		}
		/// <summary>
		/// Draws in layers: dim segment tracks, lit bars, peak blocks, vertical grid lines, then
		/// the channel gaps on top so nothing spills into them.
		/// </summary>
		private void RenderHorizontal(DrawingContext drawingContext) {
			double unitHeight = RenderHorizontalParams.UnitHeight;
			double unitWidth = ActualWidth / NoOfBlocks;
			var dc = backingStore.Open();
			if (ThresholdColorHandlers != null) {
				foreach (var part in ThresholdColorHandlers) {
					dc.DrawRectangle(part.BackgroundColor, null, new Rect(part.RenderHorizontal.OffsetX, 0, part.RenderHorizontal.Width, ActualHeight));
				}
			}
			// Bars are drawn only when the layout has a row for every data item; otherwise only
			// the tracks and grid appear.
			if (Data != null && RenderHorizontalParams.RenderChannels.Count >= Data.Count) {
				for (int i = 0; i < Data.Count; i++) {
					var data = Data[i];
					// A hidden channel keeps its row, which stays empty.
					if (data.DisplayDbValue == false) {
						continue;
					}
					double offsetY = RenderHorizontalParams.RenderChannels[i].OffsetY;
					// Rows are laid out top to bottom, so once one ends more than a pixel below
					// the element all later ones do too.
					if (offsetY + unitHeight - ActualHeight > 1) {
						break;
					}
					if (data.DbValueDisplay != null) {
						// The cast drops the fractional part.
						int dbValueDisplay = (int)data.DbValueDisplay;
						bool isSilent = IsSilent(dbValueDisplay, data.DbValue, data.IsMute);
						dbValueDisplay = Math.Max(Minimum, dbValueDisplay);
						// Each segment reached by the value draws from its own start up to the
						// value or its end. Example, value -15 with 10 pixels per block: green
						// covers 41 blocks from 0 to 410, then yellow covers 6 blocks from 400 to
						// 460, painting over green's one-block overlap.
						foreach (var part in ThresholdColorHandlers) {
							if (dbValueDisplay >= part.ValueFrom) {
								int to = dbValueDisplay;
								if (dbValueDisplay > part.ValueTo) {
									to = part.ValueTo;
								}
								// The +1 includes the block that holds the value, so the bar from
								// -60 to -15 spans 46 blocks.
								double height = (to - part.ValueFrom + 1) * unitWidth;
								double offsetX = part.RenderHorizontal.OffsetX;
								Brush brush = part.Color;
								if (isSilent) {
									brush = BlockSilentBrush;
								}
								dc.DrawRectangle(brush, null, new Rect(offsetX, offsetY, height, unitHeight));
							}
						}
					}
					// Peaks are drawn only when ShowPeak is set; bars above are drawn either way.
					if (!ShowPeak) {
						continue;
					}
					if (data.PeakValue != null && data.PeakValue >= Minimum) {
						var peakValue = (int)data.PeakValue;
						// Example: peak -12 with Minimum -60 and 10 pixels per block sits at x =
						// 480, one block wide, colored yellow.
						double peakOffsetX = (peakValue - Minimum) * unitWidth;
						double peakHeight = unitWidth;
						Brush peakBrush = GetColorBrushByDbValue(peakValue);
						dc.DrawRectangle(peakBrush, null, new Rect(peakOffsetX, offsetY, peakHeight, unitHeight));
					}
				}
			}
			// Lines start at the left edge, one per block boundary.
			for (int i = 0; i < NoOfBlocks; i++) {
				double x = i * unitWidth;
				dc.DrawLine(GridLinePen, new Point(x, 0), new Point(x, ActualHeight));
			}

			foreach (var channelSpace in RenderHorizontalParams.RenderChannelSpaces) {
				double offsetY = channelSpace.OffsetY;
				dc.DrawRectangle(GridBackgroundBrush, null, new Rect(0, offsetY, ActualWidth, ChannelSpaceThickness));
			}
			foreach (var pairSpace in RenderHorizontalParams.RenderPairSpaces) {
				double offsetY = pairSpace.OffsetY;
				dc.DrawRectangle(GridBackgroundBrush, null, new Rect(0, offsetY, ActualWidth, PairSpaceThickness));
			}

			// Closing the context commits the drawing to backingStore before it is drawn.
			dc.Close();
			drawingContext.DrawDrawing(backingStore);
		}

		/// <summary>
		/// Mirrors RenderHorizontal with channels as columns and values growing upward from the
		/// bottom; horizontal grid lines start one block below the top edge.
		/// </summary>
		private void RenderVertical(DrawingContext drawingContext) {
			double unitWidth = RenderVerticalParams.UnitWidth;
			double unitHeight = ActualHeight / NoOfBlocks;
			var dc = backingStore.Open();
			if (ThresholdColorHandlers != null) {
				foreach (var part in ThresholdColorHandlers) {
					dc.DrawRectangle(part.BackgroundColor, null, new Rect(0, part.RenderVertical.OffsetY, ActualWidth, part.RenderVertical.Height));
				}
			}
			if (Data != null && RenderVerticalParams.RenderChannels.Count >= Data.Count) {
				for (int i = 0; i < Data.Count; i++) {
					var data = Data[i];
					if (data.DisplayDbValue == false) {
						continue;
					}
					double offsetX = RenderVerticalParams.RenderChannels[i].OffsetX;
					if (offsetX + unitWidth - ActualWidth > 1) {
						break;
					}
					if (data.DbValueDisplay != null) {
						int dbValueDisplay = (int)data.DbValueDisplay;
						bool isSilent = IsSilent(dbValueDisplay, data.DbValue, data.IsMute);
						dbValueDisplay = Math.Max(Minimum, dbValueDisplay);
						foreach (var part in ThresholdColorHandlers) {
							if (dbValueDisplay >= part.ValueFrom) {
								int to = dbValueDisplay;
								if (dbValueDisplay > part.ValueTo) {
									to = part.ValueTo;
								}
								double height = (to - part.ValueFrom + 1) * unitHeight;
								// Bars are bottom-aligned in each segment. Example with defaults
								// and unit u: green at -15 is 41u tall, placed at 21u + 40u - 41u
								// = 20u; yellow is 6u tall at 11u + 10u - 6u = 15u, so the bar
								// spans 15u to 61u.
								double offsetY = part.RenderVertical.OffsetY + part.RenderVertical.Height - height;
								Brush brush = part.Color;
								if (isSilent) {
									brush = BlockSilentBrush;
								}
								dc.DrawRectangle(brush, null, new Rect(offsetX, offsetY, unitWidth, height));
							}
						}
					}
					if (!ShowPeak) {
						continue;
					}
					if (data.PeakValue != null && data.PeakValue >= Minimum) {
						var peakValue = (int)data.PeakValue;
						double peakHeight = unitHeight;
						// Counted up from the bottom: a peak at Minimum occupies the lowest block
						// row.
						double peakOffsetY = ActualHeight - (peakValue - Minimum) * unitHeight - peakHeight;
						Brush peakBrush = GetColorBrushByDbValue(peakValue);
						dc.DrawRectangle(peakBrush, null, new Rect(offsetX, peakOffsetY, unitWidth, peakHeight));
					}
				}
			}
			for (int i = 1; i < NoOfBlocks; i++) {
				double y = i * unitHeight;
				dc.DrawLine(GridLinePen, new Point(0, y), new Point(ActualWidth, y));
			}
			foreach (var channelSpace in RenderVerticalParams.RenderChannelSpaces) {
				double offsetX = channelSpace.OffsetX;
				dc.DrawRectangle(GridBackgroundBrush, null, new Rect(offsetX, 0, ChannelSpaceThickness, ActualHeight));
			}
			foreach (var pairSpace in RenderVerticalParams.RenderPairSpaces) {
				double offsetX = pairSpace.OffsetX;
				dc.DrawRectangle(GridBackgroundBrush, null, new Rect(offsetX, 0, PairSpaceThickness, ActualHeight));
			}
			dc.Close();
			drawingContext.DrawDrawing(backingStore);
		}

		/// <summary>
		/// Finds the block and channel under the pointer, or returns null when either search fails.
		/// </summary>
		private HitItem GetHitItem(Point mousePos) {
			if (Orientation == Orientation.Horizontal) {
				return GetHitItemHorizontal(mousePos);
			} else if (Orientation == Orientation.Vertical) {
				return GetHitItemVertical(mousePos);
			}
			return null;
		}
		/// <summary>
		/// Blocks are separated by GridLineThickness, and a pointer inside such a gap matches no
		/// block. Example: width 670, 61 blocks, thickness 1: blocks are 10 pixels, block 0 spans 0
		/// to 10 and block 1 spans 11 to 21.
		/// </summary>
		private HitItem GetHitItemHorizontal(Point mousePos) {
			double blockWidth = (ActualWidth - (NoOfBlocks - 1) * GridLineThickness) / NoOfBlocks;
			int hitBlockNo = -1;
			double posX = 0;
			for (int i = 0; i < NoOfBlocks; i++) {
				double hitBlockPrevBoundary = posX;
				double hitBlockNextBoundary = hitBlockPrevBoundary + blockWidth;
				if (hitBlockPrevBoundary <= mousePos.X && mousePos.X <= hitBlockNextBoundary) {
					hitBlockNo = i;
					break;
				}
				posX = hitBlockNextBoundary + GridLineThickness;
			}
			if (hitBlockNo < 0) {
				return null;
			}

			// Row height comes from the stored gap counts, without the one-pixel minimum applied
			// in the layout.
			double channelHeight = (ActualHeight - (RenderHorizontalParams.RenderChannelSpaces.Count() * ChannelSpaceThickness + RenderHorizontalParams.RenderPairSpaces.Count() * PairSpaceThickness)) / NoOfChannels;
			int hitChannelIndex = -1;
			posX = 0;
			int channelStartOffset = ChannelStartNo % 2;
			for (int i = 0; i < NoOfChannels; i++) {
				var hitChannelPrevBoundary = posX;
				var hitChannelNextBoundary = hitChannelPrevBoundary + channelHeight;
				// Chooses the gap after this row with the same parity rule as the layout, so a
				// pointer inside a gap matches no channel.
				if ((i + channelStartOffset) % 2 == 1) {
					posX = hitChannelNextBoundary + PairSpaceThickness;
				} else {
					posX = hitChannelNextBoundary + ChannelSpaceThickness;
				}
				if (hitChannelPrevBoundary <= mousePos.Y && mousePos.Y <= hitChannelNextBoundary) {
					hitChannelIndex = i;
					break;
				}
			}
			if (hitChannelIndex < 0) {
				return null;
			}
			return new HitItem {
				HitBlockNo = hitBlockNo,
				hitChannelNo = hitChannelIndex
			};
		}
		/// <summary>
		/// Same search along the height, with block indices flipped because high values are on top.
		/// </summary>
		private HitItem GetHitItemVertical(Point mousePos) {
			double blockHeight = (ActualHeight - (NoOfBlocks - 1) * GridLineThickness) / NoOfBlocks;
			int hitBlockNo = -1;
			double posY = 0;
			for (int i = 0; i < NoOfBlocks; i++) {
				double hitBlockPrevBoundary = posY;
				double hitBlockNextBoundary = hitBlockPrevBoundary + blockHeight;
				if (hitBlockPrevBoundary <= mousePos.Y && mousePos.Y <= hitBlockNextBoundary) {
					// Example with 61 blocks: the top block, i = 0, becomes block 60, shown as 0
					// when Minimum is -60.
					hitBlockNo = NoOfBlocks - 1 - i;
					break;
				}
				posY = hitBlockNextBoundary + GridLineThickness;
			}
			if (hitBlockNo < 0) {
				return null;
			}

			// Channels are columns here, so the search runs along X even though the running
			// position is named posY.
			double channelWidth = (ActualWidth - (RenderVerticalParams.RenderChannelSpaces.Count() * ChannelSpaceThickness + RenderVerticalParams.RenderPairSpaces.Count() * PairSpaceThickness)) / NoOfChannels;
			int hitChannelIndex = -1;
			posY = 0;
			int channelStartOffset = ChannelStartNo % 2;
			for (int i = 0; i < NoOfChannels; i++) {
				var hitChannelPrevBoundary = posY;
				var hitChannelNextBoundary = hitChannelPrevBoundary + channelWidth;
				if ((i + channelStartOffset) % 2 == 1) {
					posY = hitChannelNextBoundary + PairSpaceThickness;
				} else {
					posY = hitChannelNextBoundary + ChannelSpaceThickness;
				}
				if (hitChannelPrevBoundary <= mousePos.X && mousePos.X <= hitChannelNextBoundary) {
					hitChannelIndex = i;
					break;
				}
			}
			if (hitChannelIndex < 0) {
				return null;
			}
			return new HitItem {
				HitBlockNo = hitBlockNo,
				hitChannelNo = hitChannelIndex
			};
		}

		/// <summary>
		/// Result of a hit test: HitBlockNo counts blocks from Minimum and hitChannelNo is the
		/// zero-based channel slot; each setter skips values equal to the current one.
		/// </summary>
		public class HitItem: ObjectWithApplyDefaultValue {
			int hitChannelNoValue;
			public int hitChannelNo {
				get {
					return hitChannelNoValue;
				}
				set {
					if (this.hitChannelNoValue == value) {
						return;
					}
					hitChannelNoValue = value;
					OnPropertyChanged("hitChannelNo");
				}
			}
			int hitBlockNo;
			public int HitBlockNo {
				get {
					return hitBlockNo;
				}
				set {
					if (this.hitBlockNo == value) {
						return;
					}
					hitBlockNo = value;
					OnPropertyChanged("HitBlockNo");
				}
			}
		}
	}
}
