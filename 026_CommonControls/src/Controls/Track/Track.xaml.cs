/*
 * Builds a WPF range control from three sliders: a main TouchSlider for the current value, plus a
 * start slider and an end slider that act as markers bounding that value. OnApplyTemplate finds
 * the sliders and wires their events. Once the main slider has loaded, the handler finds each
 * slider's inner Primitives.Track and calculates pixel offsets and widths from their repeat-button
 * sizes, publishing them through PropertyChanged. A value written to Value is pushed into the main
 * slider only when it lies within [Start, End] and no drag is running. A user move is clamped into
 * that range and reported through the ValueChanged event. Start, End, Min and Max are kept ordered
 * by restrictStartEndInsideMaxMin, but only when they are assigned through their CLR setters.
 */
using CommonControls.Controls.TouchSlider;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace CommonControls.Controls.Track
{
	/// <summary>
	/// Interaction logic for Track.xaml
	/// </summary>
	public partial class Track : UserControl, INotifyPropertyChanged
	{
		#region Data
		/// <summary>
		/// Template part names. The first three are looked up with GetTemplateChild in
		/// OnApplyTemplate. PART_Track is looked up inside each slider's own template once the main
		/// slider has loaded.
		/// </summary>
		public const string PART_SliderMain = "PART_SliderMain";
		private const string PART_SliderStart = "PART_SliderStart";
		private const string PART_SliderEnd = "PART_SliderEnd";
		private const string PART_Track = "PART_Track";

		/// <summary>
		/// These stay null until OnApplyTemplate runs, so SetSliderValue and OnValuePropertyChanged
		/// check slider for null before using it.
		/// </summary>
		private TouchSlider.TouchSlider slider;
		private Slider sliderStart;
		private Slider sliderEnd;

		/// <summary>
		/// These are assigned only in the main slider's Loaded handler. The start and end value
		/// handlers check trackStart and trackEnd for null because those handlers can run before
		/// the slider loads.
		/// </summary>
		private System.Windows.Controls.Primitives.Track trackMain;
		private System.Windows.Controls.Primitives.Track trackStart;
		private System.Windows.Controls.Primitives.Track trackEnd;

		/// <summary>
		/// Indicates whether the DecreaseRepeatButtonSizeChange property is bind to a event in the start track.
		/// </summary>
		private bool startDecreasedButtonEventBind = false;

		/// <summary>
		/// Indicates whether the DecreaseRepeatButtonSizeChange property is bind to a event in the end track.
		/// </summary>
		private bool endDecreasedButtonEventBind = false;

		/// <summary>
		/// Used to indicate whether the value is set externally
		/// </summary>
		private bool valueSetExternally = false;

		#region DependencyProperty Member
		/// <summary>
		/// Set the progress bar's visibility
		/// </summary>
		public static readonly DependencyProperty IsMainTrackEnabledProperty =
			DependencyProperty.Register("IsMainTrackEnabled", typeof(bool), typeof(Track),
			new PropertyMetadata(true));

		/// <summary>
		/// Take control over the the start and end tracks - `enable/disable` start and end track
		/// </summary>
		public static readonly DependencyProperty IsStartEndTrackEnabledProperty =
			DependencyProperty.Register("IsStartEndTrackEnabled", typeof(bool), typeof(Track),
			new PropertyMetadata(true));

		/// <summary>
		/// Set the SliderStart and SliderEnd visibility
		/// </summary>
		public static readonly DependencyProperty IsStartEndTrackVisibleProperty =
			DependencyProperty.Register("IsStartEndTrackVisible", typeof(bool), typeof(Track),
			new PropertyMetadata(true));

		/// <summary>
		/// Set the IsDragging to indicate the MouseLeftButton is drag the track
		/// </summary>
		public static readonly DependencyProperty IsDraggingProperty =
			DependencyProperty.Register("IsDragging", typeof(bool), typeof(Track),
			new PropertyMetadata(false));



		/// <summary>
		/// The range properties register no change callback. Clamping happens only in the CLR
		/// setters below, so a value written by SetValue, SetCurrentValue or a binding is stored
		/// exactly as given.
		/// </summary>
		public static readonly DependencyProperty MaxProperty =
			DependencyProperty.Register("Max", typeof(double), typeof(Track),
			new PropertyMetadata(100.0));

		public static readonly DependencyProperty MinProperty =
			DependencyProperty.Register("Min", typeof(double), typeof(Track),
			new PropertyMetadata(0.0));

		public static readonly DependencyProperty StartProperty =
			DependencyProperty.Register("Start", typeof(double), typeof(Track),
			new PropertyMetadata(0.0));

		public static readonly DependencyProperty EndProperty =
			DependencyProperty.Register("End", typeof(double), typeof(Track),
			new PropertyMetadata(100.0));



		/// <summary>
		/// This is the only property here with a change callback. Every change, whatever its
		/// source, goes through OnValuePropertyChanged.
		/// </summary>
		public static DependencyProperty ValueProperty =
			DependencyProperty.Register("Value", typeof(double), typeof(Track),
			new PropertyMetadata(0.0, new PropertyChangedCallback(ValuePropertyChanged)));



		/// <summary>
		/// To indicate whether show the tooltip
		/// </summary>
		public static readonly DependencyProperty EnableTooltipProperty =
			DependencyProperty.Register("EnableTooltip", typeof(bool), typeof(Track),
			new PropertyMetadata(false));

		#endregion


		#region Member
		/// <summary>
		/// Backing fields for the layout values calculated in calculateProgressPixels,
		/// setThumbHeight and trackMain_MouseMove. Each one is zero until its calculation first
		/// runs.
		/// </summary>
		private Thickness _startPixel = default;
		private double _progressWidthPixel = default;
		private double _markersRegionPixel = default;
		private Thumb _thumb = default;
		private double _thumbHeight = default;
		private Thickness _trackBackgroundMargin = default;
		private double _tooltipXPos = default;
		private double _previewValue = default;
		#endregion
		#endregion


		#region EventHandler

		/// <summary>
		/// The empty delegate means PropertyChanged always has at least one subscriber, so raising
		/// it needs no null check.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged = delegate { };
		/// <summary>
		/// Raised both by the dependency-property wrappers and by the plain pixel properties, but
		/// only when a setter actually changes a value.
		/// </summary>
		public void OnPropertyChanged(string propertyName)
		{
			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		/// <summary>
		/// Carries the main slider's value after it has been clamped into [Start, End].
		/// </summary>
		public class ValueChangedArgs : EventArgs
		{
			/// <summary>
			/// Return the new value
			/// </summary>
			public double NewValue;
		}

		/// <summary>
		/// Raised from slider_ValueChanged. It is not raised when SetSliderValue changes the
		/// slider, because that method detaches the handler for the duration of the write.
		/// </summary>
		public event EventHandler<ValueChangedArgs> ValueChanged = delegate { };
		protected void OnValueChanged(ValueChangedArgs args)
		{
			ValueChanged(this, args);
		}

		#endregion

		#region Accessors

		/// <summary>
		/// Get or set whether the main slider is enabled
		/// </summary>
		[Bindable(true)]
		public bool IsMainTrackEnabled
		{
			get { return (bool)GetValue(IsMainTrackEnabledProperty); }
			set
			{
				// Assigning an equal value returns before SetValue, so no PropertyChanged is
				// raised for it.
				if (IsMainTrackEnabled == value) return;
				SetValue(IsMainTrackEnabledProperty, value);
				OnPropertyChanged("IsMainTrackEnabled");
			}
		}

		[Bindable(true)]
		public bool IsStartEndTrackEnabled
		{
			get { return (bool)GetValue(IsStartEndTrackEnabledProperty); }
			set
			{
				if (IsStartEndTrackEnabled == value) return;
				SetValue(IsStartEndTrackEnabledProperty, value);
				OnPropertyChanged("IsStartEndTrackEnabled");
			}
		}

		[Bindable(true)]
		public bool IsStartEndTrackVisible
		{
			get { return (bool)GetValue(IsStartEndTrackVisibleProperty); }
			set
			{
				if (IsStartEndTrackVisible == value) return;
				SetValue(IsStartEndTrackVisibleProperty, value);
				OnPropertyChanged("IsStartEndTrackVisible");
			}
		}

		[Bindable(true)]
		public bool IsDragging
		{
			get { return (bool)GetValue(IsDraggingProperty); }
			set
			{
				if (IsDragging == value) return;
				SetValue(IsDraggingProperty, value);
				OnPropertyChanged("IsDragging");
			}
		}

		/// <summary>
		/// Get or set the max value that the track can reach
		/// </summary>
		[Bindable(true)]
		public double Max
		{
			get { return (double)GetValue(MaxProperty); }
			set
			{
				// The new Max is stored first and then pushed onto Min, End and Start. For
				// example, with Start 0 and End 100, setting Max to 50 moves End to 50. The
				// adjusted properties are written with SetCurrentValue, which skips their CLR
				// setters, so they raise no PropertyChanged and their own clamping does not run.
				if (Max == value) return;
				SetValue(MaxProperty, value);

				restrictStartEndInsideMaxMin(value, RangeParmeterSetType.MAX);

				OnPropertyChanged("Max");
			}
		}

		/// <summary>
		/// Get or set the min value that the track can reach
		/// </summary>
		[Bindable(true)]
		public double Min
		{
			get { return (double)GetValue(MinProperty); }
			set
			{
				// Example: with Max 100, Start 0 and End 100, setting Min to 120 lifts Max, Start
				// and End to 120 as well. Those three raise no PropertyChanged, because
				// SetCurrentValue bypasses their setters.
				if (Min == value) return;
				SetValue(MinProperty, value);

				restrictStartEndInsideMaxMin(value, RangeParmeterSetType.MIN);

				OnPropertyChanged("Min");
			}
		}

		/// <summary>
		/// Get or set the start value
		/// </summary>
		[Bindable(true)]
		public double Start
		{
			get { return (double)GetValue(StartProperty); }
			set
			{
				// Start is clamped into [Min, Max]; a Start above End instead drags End up to it.
				// Example: Min 0, Max 100, End 40, Start set to 60 gives End 60. Start set to 150
				// is stored as 100.
				if (Start == value) return;
				SetValue(StartProperty, value);

				restrictStartEndInsideMaxMin(value, RangeParmeterSetType.START);

				OnPropertyChanged("Start");
			}
		}

		/// <summary>
		/// Get or set the end value
		/// </summary>
		[Bindable(true)]
		public double End
		{
			get { return (double)GetValue(EndProperty); }
			set
			{
				// End is clamped into [Min, Max]; an End below Start drags Start down to it.
				// Example: Start 50, End set to 30 gives Start 30. End set to -5 with Min 0 is
				// stored as 0.
				if (End == value) return;
				SetValue(EndProperty, value);

				restrictStartEndInsideMaxMin(value, RangeParmeterSetType.END);

				OnPropertyChanged("End");
			}
		}

		/// <summary>
		/// Get or set the value that slider is at e.g. in Horizontal slider, the value would be closed to min if thumb is leaving far left
		/// </summary>
		private static void ValuePropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
		{
			(element as Track).OnValuePropertyChanged(e.NewValue);
		}
		/// <summary>
		/// Decides whether a new Value should move the main slider. Nothing happens before the
		/// template is applied or when the slider already holds the value. A value outside [Start,
		/// End] is also ignored. For example, with Start 10 and End 90, setting Value to 95 leaves
		/// the slider where it was while the property still holds 95.
		/// </summary>
		private void OnValuePropertyChanged(object value)
		{
			double newVal = (double)value;

			valueSetExternally = true;
			// valueSetExternally is reset to false here so the check below skips the sync when
			// there is no slider yet or it already holds newVal.
			if (slider == null || newVal == slider.Value)
			{
				valueSetExternally = false;
			}

			if (valueSetExternally)
			{
				if (newVal > End)
				{
					return;
				}
				if (newVal < Start)
				{
					return;
				}

				// While a thumb is being dragged, a value arriving from outside is dropped so it
				// does not move the slider during the drag.
				if (IsDragging)
				{
					return;
				}

				// Uses SetSliderValue so this write does not raise ValueChanged back to the
				// caller.
				SetSliderValue(newVal);
			}
		}

		/// <summary>
		/// slider_ValueChanged never writes to this property. A user's movement of the slider is
		/// reported only through the ValueChanged event.
		/// </summary>
		public double Value
		{
			get { return (double)GetValue(ValueProperty); }
			set
			{
				if (Value == value) return;
				SetValue(ValueProperty, value);
				OnPropertyChanged("Value");
			}
		}
		/// <summary>
		/// Get or set whether to show the tooltip
		/// </summary>
		[Bindable(true)]
		public bool EnableTooltip
		{
			get { return (bool)GetValue(EnableTooltipProperty); }
			set
			{
				if (EnableTooltip == value) return;
				SetValue(EnableTooltipProperty, value);
				OnPropertyChanged("EnableTooltip");
			}
		}


		/// <summary>
		/// Position in pixel counting from the very beginning of the track
		/// </summary>
		public Thickness StartPixel
		{
			get { return _startPixel; }
			set
			{
				// Left margin of the main slider's progress area: the start slider's
				// decrease-button width plus half the main thumb width.
				if (System.Collections.Generic.EqualityComparer<Thickness>.Default.Equals(_startPixel, value)) return;
				_startPixel = value;
				OnPropertyChanged("StartPixel");
			}
		}

		/// <summary>
		/// Position in pixel - The area of the progress bar
		/// </summary>
		public double ProgressWidthPixel
		{
			// Main decrease-button width minus the start offset, never below zero. It becomes zero
			// when the main value sits at or before Start.
			get { return _progressWidthPixel; }
			set
			{
				if (_progressWidthPixel == value) return;
				_progressWidthPixel = value;
				OnPropertyChanged("ProgressWidthPixel");
			}
		}

		/// <summary>
		/// Defines The region where the two thumbs may be dragged.
		/// </summary>
		public double MarkersRegionPixel
		{
			// End decrease-button width minus the start offset and the horizontal region padding,
			// never below zero.
			get { return _markersRegionPixel; }
			set
			{
				if (_markersRegionPixel == value) return;
				_markersRegionPixel = value;
				OnPropertyChanged("MarkersRegionPixel");
			}
		}

		/// <summary>
		/// Main slider's thumb, taken from trackMain in the Loaded handler. It stays null until
		/// then.
		/// </summary>
		public Thumb thumb
		{
			get { return _thumb; }
			set
			{
				if (object.Equals(_thumb, value)) return;
				_thumb = value;
				OnPropertyChanged("thumb");
			}
		}

		/// <summary>
		/// Captured from the thumb by setThumbHeight, and only while it is still zero or negative.
		/// </summary>
		public double ThumbHeight
		{
			get { return _thumbHeight; }
			set
			{
				if (_thumbHeight == value) return;
				_thumbHeight = value;
				OnPropertyChanged("ThumbHeight");
			}
		}

		/// <summary>
		/// Top and bottom come from the RK_track_ThumbMargin resource; left and right are half the
		/// main thumb width.
		/// </summary>
		public Thickness TrackBackgroundMargin
		{
			get { return _trackBackgroundMargin; }
			set
			{
				if (System.Collections.Generic.EqualityComparer<Thickness>.Default.Equals(_trackBackgroundMargin, value)) return;
				_trackBackgroundMargin = value;
				OnPropertyChanged("TrackBackgroundMargin");
			}
		}

		/// <summary>
		/// X coordinate of the pointer relative to trackMain. It is updated only while
		/// EnableTooltip is true.
		/// </summary>
		public double TooltipXPos
		{
			get { return _tooltipXPos; }
			set
			{
				if (_tooltipXPos == value) return;
				_tooltipXPos = value;
				OnPropertyChanged("TooltipXPos");
			}
		}

		/// <summary>
		/// Get the preview value of the position of the mouse hover on track
		/// </summary>
		public double PreviewValue
		{
			// Track value under the pointer, as calculated by ValueFromPoint in
			// trackMain_MouseMove.
			get { return _previewValue; }
			set
			{
				if (_previewValue == value) return;
				_previewValue = value;
				OnPropertyChanged("PreviewValue");
			}
		}

		#endregion

		#region Constructor
		/// <summary>
		/// Only loads the XAML. The sliders and tracks are resolved later, in OnApplyTemplate and
		/// the main slider's Loaded handler.
		/// </summary>
		public Track()
		{
			InitializeComponent();
		}

		#endregion




		#region Methods

		/// <summary>
		/// Use to set the value in the slider in internal situation
		/// It is recommended to use this method to set the slider's value
		/// </summary>
		/// <param name="value">The value to be set in the slider</param>
		private void SetSliderValue(double value)
		{
			// Before the template is applied there is no slider yet, so the value is dropped here
			// and applied later by OnApplyTemplate.
			if (slider == null)
			{
				return;
			}

			// Detaching around the write keeps slider_ValueChanged from running, so a programmatic
			// set raises no ValueChanged and cannot recurse from inside that handler. The +=
			// afterwards also attaches the handler if it was not attached before.
			slider.ValueChanged -= slider_ValueChanged;
			slider.Value = value;
			slider.ValueChanged += slider_ValueChanged;
		}


		#region Events

		/// <summary>
		/// The order matters. The parts are fetched, Value is lifted to Start and pushed into the
		/// slider, and only then are the handlers attached. Work that needs the inner
		/// Primitives.Track parts waits until the main slider's Loaded event.
		/// </summary>
		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();

			// These are 'as' casts, so a missing part yields null. The later calls on slider,
			// sliderStart and sliderEnd do not check for null, so the template must supply all
			// three.
			slider = this.GetTemplateChild(PART_SliderMain) as TouchSlider.TouchSlider;

			sliderStart = this.GetTemplateChild(PART_SliderStart) as Slider;
			sliderEnd = this.GetTemplateChild(PART_SliderEnd) as Slider;


			// Only the lower bound is enforced here. The SetCurrentValue call goes through
			// ValuePropertyChanged, which may already move the slider.
			if (Value < Start)
			{
				this.SetCurrentValue(ValueProperty, Start);
			}

			SetSliderValue(Value);

			// The -= before each += keeps a single subscription when this runs again on the same
			// slider instance.
			slider.ValueChanged -= slider_ValueChanged;
			slider.ValueChanged += slider_ValueChanged;
			slider.DragStarted -= slider_DragStarted;
			slider.DragStarted += slider_DragStarted;
			slider.DragCompleted -= slider_DragCompleted;
			slider.DragCompleted += slider_DragCompleted;
			// The inner tracks exist only once the sliders' templates are built, so the lookup
			// waits for Loaded. trackStart and trackEnd are also read here, so sliderStart and
			// sliderEnd must have their templates applied when the main slider loads.
			slider.Loaded += delegate
			{
				trackMain = slider.Template.FindName(PART_Track, slider) as System.Windows.Controls.Primitives.Track;
				trackStart = sliderStart.Template.FindName(PART_Track, sliderStart) as System.Windows.Controls.Primitives.Track;
				trackEnd = sliderEnd.Template.FindName(PART_Track, sliderEnd) as System.Windows.Controls.Primitives.Track;

				// Captures the thumb height now, and again whenever the thumb resizes, because
				// ActualHeight can still be zero at this point.
				thumb = trackMain.Thumb;
				setThumbHeight();
				thumb.SizeChanged += delegate (object t_sender, SizeChangedEventArgs t_e)
				{
					setThumbHeight();
				};
				// Calculates the layout once, then again each time the main decrease button
				// resizes, which happens as the thumb moves.
				calculateProgressPixels();
				trackMain.DecreaseRepeatButton.SizeChanged -= DecreaseRepeatButton_SizeChanged;
				trackMain.DecreaseRepeatButton.SizeChanged += DecreaseRepeatButton_SizeChanged;
				trackMain.MouseMove += trackMain_MouseMove;
			};
			// Unlike the main slider's handlers, these subscriptions are not preceded by -=.
			sliderStart.ValueChanged += sliderStart_ValueChanged;
			sliderEnd.ValueChanged += sliderEnd_ValueChanged;

			// Thumb.DragCompleted is a routed event, so adding the handler on each slider catches
			// it as it bubbles up from that slider's thumb.
			sliderStart.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(sliderStart_DragCompleted));
			sliderEnd.AddHandler(Thumb.DragCompletedEvent, new DragCompletedEventHandler(sliderEnd_DragCompleted));
		}

		/// <summary>
		/// Same-named overloads taking DragStartedEventArgs and DragCompletedEventArgs appear
		/// further down. The += in OnApplyTemplate binds whichever overload matches the delegate
		/// type of the TouchSlider event.
		/// </summary>
		private void slider_DragCompleted(object sender, System.EventArgs e)
		{
			this.SetCurrentValue(IsDraggingProperty, false);
		}

		private void slider_DragStarted(object sender, System.EventArgs e)
		{
			this.SetCurrentValue(IsDraggingProperty, true);
		}

		/// <summary>
		/// The start and end markers only clear IsDragging on completion. The value handlers below
		/// set it when a marker is dragged across the main value.
		/// </summary>
		private void sliderStart_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			this.SetCurrentValue(IsDraggingProperty, false);
		}

		private void sliderEnd_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			this.SetCurrentValue(IsDraggingProperty, false);
		}

		/// <summary>
		/// Set the thumb height to thumbHeight
		/// </summary>
		private void setThumbHeight()
		{
			// The first positive height is the one that sticks. For example, a height of 0 before
			// layout is skipped and a later 20 is stored; after that, a change to 30 is ignored.
			if (ThumbHeight <= 0)
			{
				ThumbHeight = thumb.ActualHeight;
			}
		}

		/// <summary>
		/// Define the restriction of the start and end
		/// </summary>
		/// <param name="inValue">the value to be compared, and set the corresponding value in the other property if necessary</param>
		/// <param name="type">the parameter to be compared</param>
		private void restrictStartEndInsideMaxMin(double inValue, RangeParmeterSetType type)
		{
			// Each branch adjusts the other range properties for one changed value. In START and
			// END the else-if chain applies at most one correction. Example: Min 0, Max 100, End
			// 40, inValue 120 clamps Start to 100 and leaves End at 40, because the Max test wins
			// before the End test.
			if (type == RangeParmeterSetType.START)
			{
				if (inValue < Min)
				{
					this.SetCurrentValue(StartProperty, Min);
				}
				else if (inValue > Max)
				{
					this.SetCurrentValue(StartProperty, Max);
				}
				else if (inValue > End)
				{
					this.SetCurrentValue(EndProperty, inValue);
				}
			}
			else if (type == RangeParmeterSetType.END)
			{
				// Mirror of START. Range violations are checked before ordering against Start, so
				// End 30 with Start 50 pulls Start down to 30.
				if (inValue > Max)
				{
					this.SetCurrentValue(EndProperty, Max);
				}
				else if (inValue < Min)
				{
					this.SetCurrentValue(EndProperty, Min);
				}
				else if (inValue < Start)
				{
					this.SetCurrentValue(StartProperty, inValue);
				}
			}
			else if (type == RangeParmeterSetType.MAX)
			{
				// Independent ifs, so several corrections can apply at once. Example: Min 10,
				// Start 20, End 80 and Max set to 5 give Min, End and Start all equal to 5.
				if (inValue < Min)
				{
					this.SetCurrentValue(MinProperty, inValue);
				}
				if (inValue < End)
				{
					this.SetCurrentValue(EndProperty, inValue);
				}
				if (inValue < Start)
				{
					this.SetCurrentValue(StartProperty, inValue);
				}
			}
			else if (type == RangeParmeterSetType.MIN)
			{
				// Example: Max 100, Start 20, End 80 and Min set to 50 give Start 50 while End
				// stays 80. Min set to 120 lifts Max, Start and End to 120.
				if (inValue > Max)
				{
					this.SetCurrentValue(MaxProperty, inValue);
				}
				if (inValue > Start)
				{
					this.SetCurrentValue(StartProperty, inValue);
				}
				if (inValue > End)
				{
					this.SetCurrentValue(EndProperty, inValue);
				}
			}
		}

		/// <summary>
		/// Calculate the valide value of the ProgressWidthPixel, StartPixcel, and MarkersRegionPixcel
		/// </summary>
		private void calculateProgressPixels()
		{
			// Despite the variable's name, this is the width of the start slider's decrease repeat
			// button: the span before its thumb, which grows as Start moves right.
			double startEndThumbWidth = trackStart.DecreaseRepeatButton.ActualWidth;
			// Half the main thumb width, so offsets line up with the thumb's centre rather than
			// its edge.
			double thumbWidth = (thumb.ActualWidth / 2);

			// Example: a start decrease width of 40 and a thumb width of 20 give a left margin of
			// 50.
			StartPixel = new Thickness()
			{
				Left = startEndThumbWidth + thumbWidth,
			};

			// Example: a main decrease width of 120 and a start offset of 40 give 80. A main value
			// before Start gives a negative result, which becomes 0.
			ProgressWidthPixel = Math.Max(0, (trackMain.DecreaseRepeatButton.ActualWidth - startEndThumbWidth));
			// FindResource throws if the key cannot be resolved, so both resources must be
			// reachable from this control.
			Thickness thumbMargin = (Thickness)this.FindResource(RK_track_ThumbMargin);

			TrackBackgroundMargin = new Thickness()
			{
				Bottom = thumbMargin.Bottom,
				Top = thumbMargin.Top,
				Left = thumbWidth,
				Right = thumbWidth
			};

			Thickness regionPadding = (Thickness)this.FindResource(RK_track_RegionPadding);
			// Example: an end decrease width of 200, a start offset of 40 and padding of 4 on each
			// side give 200 - 48 = 152.
			MarkersRegionPixel = Math.Max(0, (trackEnd.DecreaseRepeatButton.ActualWidth - (startEndThumbWidth + regionPadding.Left + regionPadding.Right)));
		}

		#region Slider Event Handler

		/// <summary>
		/// Call the calculateProgressPixels method to calculate and update the value
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void DecreaseRepeatButton_SizeChanged(object sender, SizeChangedEventArgs e)
		{
			// Hooked to the decrease buttons of the main, start and end tracks, so a resize of any
			// of them recalculates every pixel value.
			calculateProgressPixels();
		}

		/// <summary>
		/// Make sure the slider value is not larger than the end value and is not smaller than the start value
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// Reads slider.Value, not e.NewValue. Example: Start 10, End 90, dragged to 95: the
			// slider is set back to 90 and 90 is reported.
			double newVal = slider.Value;

			if (newVal > End)
			{
				SetSliderValue(End);
				newVal = End;
			}
			else if (newVal < Start)
			{
				SetSliderValue(Start);
				newVal = Start;
			}

			// Raised even when the value was clamped, carrying the corrected value.
			OnValueChanged(new ValueChangedArgs
			{
				NewValue = newVal
			});
		}

		private void sliderStart_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// Moving the start marker to or past the main value during a thumb drag sets
			// IsDragging. sliderStart_DragCompleted clears it.
			if (trackStart != null && trackStart.Thumb.IsDragging && Start >= slider.Value)
			{
				this.SetCurrentValue(IsDraggingProperty, true);
			}

			// This is a direct assignment, not SetSliderValue, so slider_ValueChanged runs and
			// ValueChanged reports the pushed value.
			if (slider.Value < Start)
			{
				slider.Value = Start;
			}

			// trackStart is null until the main slider loads, so this hook is added on the first
			// value change after that, and the flag keeps it to once.
			if (!startDecreasedButtonEventBind && trackStart != null)
			{
				startDecreasedButtonEventBind = true;
				trackStart.DecreaseRepeatButton.SizeChanged -= DecreaseRepeatButton_SizeChanged;
				trackStart.DecreaseRepeatButton.SizeChanged += DecreaseRepeatButton_SizeChanged;
			}
		}

		private void sliderEnd_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{
			// Mirror of the start handler: moving the end marker to or below the main value during
			// a drag sets IsDragging.
			if (trackEnd != null && trackEnd.Thumb.IsDragging && End <= slider.Value)
			{
				this.SetCurrentValue(IsDraggingProperty, true);
			}

			// A direct assignment, so ValueChanged is raised with End.
			if (slider.Value > End)
			{
				slider.Value = End;
			}

			if (!endDecreasedButtonEventBind && trackEnd != null)
			{
				endDecreasedButtonEventBind = true;
				trackEnd.DecreaseRepeatButton.SizeChanged -= DecreaseRepeatButton_SizeChanged;
				trackEnd.DecreaseRepeatButton.SizeChanged += DecreaseRepeatButton_SizeChanged;
			}
		}

		/// <summary>
		/// Updates the preview tooltip's position and value from the pointer over the main track.
		/// Nothing is updated while EnableTooltip is false.
		/// </summary>
		private void trackMain_MouseMove(object sender, MouseEventArgs e)
		{
			if (!EnableTooltip)
			{
				return;
			}

			Point mousePoint = e.GetPosition(trackMain);
			TooltipXPos = mousePoint.X;
			// ValueFromPoint maps the pointer position onto the track's own Minimum to Maximum
			// scale.
			double previewValue = trackMain.ValueFromPoint(mousePoint);
			PreviewValue = previewValue;

		}


		/// <summary>
		/// Overloads taking the specific drag argument types. Each one sets or clears IsDragging
		/// like its EventArgs counterpart.
		/// </summary>
		private void slider_DragStarted(object sender, DragStartedEventArgs e)
		{
			this.SetCurrentValue(IsDraggingProperty, true);
		}

		private void slider_DragCompleted(object sender, DragCompletedEventArgs e)
		{
			this.SetCurrentValue(IsDraggingProperty, false);
		}

		#endregion

		#endregion
		#endregion


		#region Member Classes
		/// <summary>
		/// Selects which branch of restrictStartEndInsideMaxMin runs: the setter passes the kind of
		/// value it has just stored.
		/// </summary>
		private enum RangeParmeterSetType
		{
			START,
			END,
			MAX,
			MIN,
		};

		public enum SliderType
		{
			Main,
			Start,
			End,
		}
		#endregion


		/// <summary>
		/// Each key is created on first access and cached in its static field. ComponentResourceKey
		/// compares by type and id, so the XAML and this code resolve the same resource.
		/// </summary>
		private static ResourceKey _RK_container;
		public static ResourceKey RK_container
		{
			get { return _RK_container ?? (_RK_container = new ComponentResourceKey(typeof(Track), "RK_container")); }
		}

		private static ResourceKey _RK_container_GENERIC;
		public static ResourceKey RK_container_GENERIC
		{
			get { return _RK_container_GENERIC ?? (_RK_container_GENERIC = new ComponentResourceKey(typeof(Track), "RK_container_GENERIC")); }
		}

		private static ResourceKey _RK_sliderBase;
		public static ResourceKey RK_sliderBase
		{
			get { return _RK_sliderBase ?? (_RK_sliderBase = new ComponentResourceKey(typeof(Track), "RK_sliderBase")); }
		}

		private static ResourceKey _RK_slider;
		public static ResourceKey RK_slider
		{
			get { return _RK_slider ?? (_RK_slider = new ComponentResourceKey(typeof(Track), "RK_slider")); }
		}

		private static ResourceKey _RK_slider_GENERIC;
		public static ResourceKey RK_slider_GENERIC
		{
			get { return _RK_slider_GENERIC ?? (_RK_slider_GENERIC = new ComponentResourceKey(typeof(Track), "RK_slider_GENERIC")); }
		}

		private static ResourceKey _RK_sliderStart;
		public static ResourceKey RK_sliderStart
		{
			get { return _RK_sliderStart ?? (_RK_sliderStart = new ComponentResourceKey(typeof(Track), "RK_sliderStart")); }
		}

		private static ResourceKey _RK_sliderStart_GENERIC;
		public static ResourceKey RK_sliderStart_GENERIC
		{
			get { return _RK_sliderStart_GENERIC ?? (_RK_sliderStart_GENERIC = new ComponentResourceKey(typeof(Track), "RK_sliderStart_GENERIC")); }
		}

		private static ResourceKey _RK_sliderEnd;
		public static ResourceKey RK_sliderEnd
		{
			get { return _RK_sliderEnd ?? (_RK_sliderEnd = new ComponentResourceKey(typeof(Track), "RK_sliderEnd")); }
		}

		private static ResourceKey _RK_sliderEnd_GENERIC;
		public static ResourceKey RK_sliderEnd_GENERIC
		{
			get { return _RK_sliderEnd_GENERIC ?? (_RK_sliderEnd_GENERIC = new ComponentResourceKey(typeof(Track), "RK_sliderEnd_GENERIC")); }
		}

		private static ResourceKey _RK_slider_Height;
		public static ResourceKey RK_slider_Height
		{
			get { return _RK_slider_Height ?? (_RK_slider_Height = new ComponentResourceKey(typeof(Track), "RK_slider_Height")); }
		}

		private static ResourceKey _RK_sliderStartEnd_Height;
		public static ResourceKey RK_sliderStartEnd_Height
		{
			get { return _RK_sliderStartEnd_Height ?? (_RK_sliderStartEnd_Height = new ComponentResourceKey(typeof(Track), "RK_sliderStartEnd_Height")); }
		}

		private static ResourceKey _RK_tickBar_Height;
		public static ResourceKey RK_tickBar_Height
		{
			get { return _RK_tickBar_Height ?? (_RK_tickBar_Height = new ComponentResourceKey(typeof(Track), "RK_tickBar_Height")); }
		}

		private static ResourceKey _RK_track_Radius;
		public static ResourceKey RK_track_Radius
		{
			get { return _RK_track_Radius ?? (_RK_track_Radius = new ComponentResourceKey(typeof(Track), "RK_track_Radius")); }
		}

		private static ResourceKey _RK_trackBackground;
		public static ResourceKey RK_trackBackground
		{
			get { return _RK_trackBackground ?? (_RK_trackBackground = new ComponentResourceKey(typeof(Track), "RK_trackBackground")); }
		}

		private static ResourceKey _RK_trackBackgroundContent;
		public static ResourceKey RK_trackBackgroundContent
		{
			get { return _RK_trackBackgroundContent ?? (_RK_trackBackgroundContent = new ComponentResourceKey(typeof(Track), "RK_trackBackgroundContent")); }
		}

		private static ResourceKey _RK_trackProgress;
		public static ResourceKey RK_trackProgress
		{
			get { return _RK_trackProgress ?? (_RK_trackProgress = new ComponentResourceKey(typeof(Track), "RK_trackProgress")); }
		}

		private static ResourceKey _RK_trackProgress_Background;
		public static ResourceKey RK_trackProgress_Background
		{
			get { return _RK_trackProgress_Background ?? (_RK_trackProgress_Background = new ComponentResourceKey(typeof(Track), "RK_trackProgress_Background")); }
		}

		private static ResourceKey _RK_trackMarkersRegion_Background;
		public static ResourceKey RK_trackMarkersRegion_Background
		{
			get { return _RK_trackMarkersRegion_Background ?? (_RK_trackMarkersRegion_Background = new ComponentResourceKey(typeof(Track), "RK_trackMarkersRegion_Background")); }
		}

		private static ResourceKey _RK_trackMarkersRegion;
		public static ResourceKey RK_trackMarkersRegion
		{
			get { return _RK_trackMarkersRegion ?? (_RK_trackMarkersRegion = new ComponentResourceKey(typeof(Track), "RK_trackMarkersRegion")); }
		}

		/// <summary>
		/// Read as a Thickness in calculateProgressPixels; its Left and Right values shrink
		/// MarkersRegionPixel.
		/// </summary>
		private static ResourceKey _RK_track_RegionPadding;
		public static ResourceKey RK_track_RegionPadding
		{
			get { return _RK_track_RegionPadding ?? (_RK_track_RegionPadding = new ComponentResourceKey(typeof(Track), "RK_track_RegionPadding")); }
		}

		private static ResourceKey _RK_thumbBase;
		public static ResourceKey RK_thumbBase
		{
			get { return _RK_thumbBase ?? (_RK_thumbBase = new ComponentResourceKey(typeof(Track), "RK_thumbBase")); }
		}

		private static ResourceKey _RK_thumb;
		public static ResourceKey RK_thumb
		{
			get { return _RK_thumb ?? (_RK_thumb = new ComponentResourceKey(typeof(Track), "RK_thumb")); }
		}

		private static ResourceKey _RK_thumbIcon;
		public static ResourceKey RK_thumbIcon
		{
			get { return _RK_thumbIcon ?? (_RK_thumbIcon = new ComponentResourceKey(typeof(Track), "RK_thumbIcon")); }
		}

		private static ResourceKey _RK_thumbStart;
		public static ResourceKey RK_thumbStart
		{
			get { return _RK_thumbStart ?? (_RK_thumbStart = new ComponentResourceKey(typeof(Track), "RK_thumbStart")); }
		}

		private static ResourceKey _RK_thumbStartContentTemplate;
		public static ResourceKey RK_thumbStartContentTemplate
		{
			get { return _RK_thumbStartContentTemplate ?? (_RK_thumbStartContentTemplate = new ComponentResourceKey(typeof(Track), "RK_thumbStartContentTemplate")); }
		}

		private static ResourceKey _RK_thumbStartIcon;
		public static ResourceKey RK_thumbStartIcon
		{
			get { return _RK_thumbStartIcon ?? (_RK_thumbStartIcon = new ComponentResourceKey(typeof(Track), "RK_thumbStartIcon")); }
		}

		private static ResourceKey _RK_thumbEnd;
		public static ResourceKey RK_thumbEnd
		{
			get { return _RK_thumbEnd ?? (_RK_thumbEnd = new ComponentResourceKey(typeof(Track), "RK_thumbEnd")); }
		}

		private static ResourceKey _RK_thumbEndContentTemplate;
		public static ResourceKey RK_thumbEndContentTemplate
		{
			get { return _RK_thumbEndContentTemplate ?? (_RK_thumbEndContentTemplate = new ComponentResourceKey(typeof(Track), "RK_thumbEndContentTemplate")); }
		}

		private static ResourceKey _RK_thumbEndIcon;
		public static ResourceKey RK_thumbEndIcon
		{
			get { return _RK_thumbEndIcon ?? (_RK_thumbEndIcon = new ComponentResourceKey(typeof(Track), "RK_thumbEndIcon")); }
		}

		private static ResourceKey _RK_slider_IncreaseButton;
		public static ResourceKey RK_slider_IncreaseButton
		{
			get { return _RK_slider_IncreaseButton ?? (_RK_slider_IncreaseButton = new ComponentResourceKey(typeof(Track), "RK_slider_IncreaseButton")); }
		}

		private static ResourceKey _RK_slider_DecreaseButton;
		public static ResourceKey RK_slider_DecreaseButton
		{
			get { return _RK_slider_DecreaseButton ?? (_RK_slider_DecreaseButton = new ComponentResourceKey(typeof(Track), "RK_slider_DecreaseButton")); }
		}

		/// <summary>
		/// Read as a Thickness in calculateProgressPixels; its Top and Bottom values become
		/// TrackBackgroundMargin's vertical margins.
		/// </summary>
		private static ResourceKey _RK_track_ThumbMargin;
		public static ResourceKey RK_track_ThumbMargin
		{
			get { return _RK_track_ThumbMargin ?? (_RK_track_ThumbMargin = new ComponentResourceKey(typeof(Track), "RK_track_ThumbMargin")); }
		}

		private static ResourceKey _RK_foreground;
		public static ResourceKey RK_foreground
		{
			get { return _RK_foreground ?? (_RK_foreground = new ComponentResourceKey(typeof(Track), "RK_foreground")); }
		}

		private static ResourceKey _RK_previewTooltip;
		public static ResourceKey RK_previewTooltip
		{
			get { return _RK_previewTooltip ?? (_RK_previewTooltip = new ComponentResourceKey(typeof(Track), "RK_previewTooltip")); }
		}
	}
}
