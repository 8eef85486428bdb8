/*
 * Wires a templated track bar and marker strip to a shared AXPlayerController and turns track
 * movement into player seeks. The Mode property picks which controller is used, and the control
 * moves its PropertyChanged subscription whenever the mode changes. Track value changes pass
 * through a roughly 10 ms debounce worker and then a second background worker that pauses and
 * seeks the player. A new asset package rebinds the track maximum to the controller's frame count.
 * Outside search mode, mouse and key presses send keyboard focus back to one focus holder, because
 * Loaded makes every other control non-focusable.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.WPF.Transversing;

using CommonControls.Controls.Track;
using CommonControls.Controls.MainPlayer.Markers;
using System.Threading;
using CommonControls.Controls.MainPlayer.PositionSearchInline;
using IXVELIO.Object;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using IXVELIO.WPF.Bindings.Converters;

namespace CommonControls.Controls.MainPlayer.PlayerControl
{
    public partial class PlayerControl : UserControl, INotifyPropertyChanged
	{
		#region Class Declarations
		/// <summary>
		/// Routed commands handled here; StartSearchMode is bound in the constructor and is enabled
		/// only while the controller is loaded and not stopped.
		/// </summary>
		public class Commands
		{
			public static readonly RoutedUICommand StartSearchMode = new RoutedUICommand("StartSearchMode", "StartSearchMode", typeof(Commands));
		}
		/// <summary>
		/// Selects the controller: MediaMatch_Source2 uses the comparison source controller, while
		/// Normal and MediaMatch_Source1 both use the main AXPlayerController instance.
		/// </summary>
		public enum PlayerControlMode
		{
			Normal,
			MediaMatch_Source1,
			MediaMatch_Source2
		}
		#endregion
		#region UserControl Template Part Declarations
		/// <summary>
		/// Names of template parts looked up in OnApplyTemplate; PART_C_ForFocus is also matched by
		/// name in Loaded to keep that control focusable.
		/// </summary>
		private const string PART_Track = "PART_Track";
		private const string PART_markers = "PART_markers";
		private const string PART_SP_Track = "PART_SP_Track";
		private const string PART_C_ForFocus = "PART_C_ForFocus";
		private const string PART_PSI_Search = "PART_PSI_Search";
		#endregion
		#region Resource Keys
		private static ResourceKey _RK_container;
		private static ResourceKey _RK_container_GENERIC;
		private static ResourceKey _RK_Btn_playlistModeToggle;
		private static ResourceKey _RK_Btn_playlistModeToggle_NoPlaylist;
		private static ResourceKey _RK_Btn_toggleInterlaceJogMode;
		private static ResourceKey _RK_Btn_slowMode;
		private static ResourceKey _RK_Btn_search;
		private static ResourceKey _RK_Btn_fullScreenOnDefaultMonitor;

		/// <summary>
		/// Each key is created on first access and cached in its backing field, so later reads
		/// return the same instance.
		/// </summary>
		public static ResourceKey RK_container
		{
			get { return _RK_container ?? (_RK_container = new ComponentResourceKey(typeof(PlayerControl), "RK_container")); }
		}
		public static ResourceKey RK_container_GENERIC
		{
			get { return _RK_container_GENERIC ?? (_RK_container_GENERIC = new ComponentResourceKey(typeof(PlayerControl), "RK_container_GENERIC")); }
		}
		public static ResourceKey RK_Btn_playlistModeToggle
		{
			get { return _RK_Btn_playlistModeToggle ?? (_RK_Btn_playlistModeToggle = new ComponentResourceKey(typeof(PlayerControl), "RK_Btn_playlistModeToggle")); }
		}
		public static ResourceKey RK_Btn_playlistModeToggle_NoPlaylist
		{
			get { return _RK_Btn_playlistModeToggle_NoPlaylist ?? (_RK_Btn_playlistModeToggle_NoPlaylist = new ComponentResourceKey(typeof(PlayerControl), "RK_Btn_playlistModeToggle_NoPlaylist")); }
		}
		public static ResourceKey RK_Btn_toggleInterlaceJogMode
		{
			get { return _RK_Btn_toggleInterlaceJogMode ?? (_RK_Btn_toggleInterlaceJogMode = new ComponentResourceKey(typeof(PlayerControl), "RK_Btn_toggleInterlaceJogMode")); }
		}
		public static ResourceKey RK_Btn_slowMode
		{
			get { return _RK_Btn_slowMode ?? (_RK_Btn_slowMode = new ComponentResourceKey(typeof(PlayerControl), "RK_Btn_slowMode")); }
		}
		public static ResourceKey RK_Btn_search
		{
			get { return _RK_Btn_search ?? (_RK_Btn_search = new ComponentResourceKey(typeof(PlayerControl), "RK_Btn_search")); }
		}
		public static ResourceKey RK_Btn_fullScreenOnDefaultMonitor
		{
			get { return _RK_Btn_fullScreenOnDefaultMonitor ?? (_RK_Btn_fullScreenOnDefaultMonitor = new ComponentResourceKey(typeof(PlayerControl), "RK_Btn_fullScreenOnDefaultMonitor")); }
		}
		public static ResourceKey RK_Icon_playDuration = new ComponentResourceKey(typeof(PlayerControl), "RK_Icon_playDuration");
		#endregion
		#region Private Variables
		private AXPlayerController _axPlayerController;
		private Boolean _InSearchMode;
		private Track.Track _track;
		private Markers.Markers _markers;
		#endregion
		#region Dependency Property Declarations

		#region PropertyChanged
		/// <summary>
		/// Runs on every change of the dependency property, including bindings or styles that
		/// bypass the CLR setter, so HandleWhenModeChanged sees each mode change.
		/// </summary>
		private static void ModePropertyChanged(DependencyObject element, DependencyPropertyChangedEventArgs e)
		{
			(element as PlayerControl).OnPropertyChanged("Mode");
		}
		public event PropertyChangedEventHandler PropertyChanged;
		public virtual void OnPropertyChanged(string propertyName)
		{
			if(PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		#endregion
		#region Mode register __ PlayerControlMode
			public static readonly DependencyProperty ModeProperty =
				DependencyProperty.Register("Mode", typeof(PlayerControlMode), typeof(PlayerControl),
					new PropertyMetadata(PlayerControlMode.Normal, ModePropertyChanged));

			public PlayerControlMode Mode
			{
				get { return (PlayerControlMode)GetValue(ModeProperty); }
				set
				{
					if (Mode == value)
						return;
					SetValue(ModeProperty, value);
				  // Setting through this accessor raises PropertyChanged twice, once from
				  // ModePropertyChanged inside SetValue and once here, so HandleWhenModeChanged
				  // runs twice and must tolerate repeated calls.
				  OnPropertyChanged("Mode");
				}
			}
		#endregion

		#endregion
		#region Public variables

		public AXPlayerController axPlayerController
		{
			get { return _axPlayerController; }
			set
			{
				if (Object.Equals(_axPlayerController, value))
					return;
				_axPlayerController = value;
				this.OnPropertyChanged("axPlayerController");
			}
		}
		public Boolean InSearchMode
		{
			get { return _InSearchMode; }
			set
			{
				if (_InSearchMode == value)
					return;
				_InSearchMode = value;
				this.OnPropertyChanged("InSearchMode");
			}
		}
		#endregion
		#region Private Variables
		private Track.Track track
		{
			get { return _track; }
			set
			{
				if (Object.Equals(_track, value))
					return;
				_track = value;
				this.OnPropertyChanged("track");
			}
		}
		private Markers.Markers markers
		{
			get { return _markers; }
			set
			{
				if (Object.Equals(_markers, value))
					return;
				_markers = value;
				this.OnPropertyChanged("markers");
			}
		}
		private Control C_ForFocus
		{
			get { return _C_ForFocus; }
			set
			{
				if (Object.Equals(_C_ForFocus, value))
					return;
				_C_ForFocus = value;
				this.OnPropertyChanged("C_ForFocus");
			}
		}
		private Control _C_ForFocus;
		#endregion



		public PlayerControl()
		{
			// Starts true so the preview handlers leave focus alone until Loaded sets it false.
			InSearchMode = true;

			axPlayerController = AXPlayerController.Instance();
			// The first subscription is to the main controller; HandleWhenModeChanged moves it
			// when Mode changes.
			axPlayerController.PropertyChanged += axPlayerController_PropertyChanged;
			Loaded += PlayerControl_Loaded;
			CommandBindings.Add(new CommandBinding(Markers.Markers.Commands.MarkerClick, MarkerClick_Executed));
			CommandBindings.Add(new CommandBinding(Commands.StartSearchMode, StartSearchMode_Executed, StartSearchMode_CanExecute));
			PropertyChanged += PlayerControl_PropertyChanged;

			InitializeComponent();

			PreviewMouseDown += PlayerControl_PreviewMouseDown;
			PreviewKeyDown += PlayerControl_PreviewKeyDown;
		}

		private void PlayerControl_PropertyChanged(Object sender, PropertyChangedEventArgs e)
		{
			if(e.PropertyName == "Mode")
			{
				HandleWhenModeChanged();
			}
		}
		/// <summary>
		/// Unsubscribes from the current controller, picks the new one from Mode, then subscribes
		/// to it. Removing before adding keeps a single subscription when this runs twice for one
		/// change or the controller stays the same.
		/// </summary>
		private void HandleWhenModeChanged()
		{
			if(axPlayerController != null)
			{
				axPlayerController.PropertyChanged -= axPlayerController_PropertyChanged;
			}
			// Default to the normal mode
				AXPlayerController controller = AXPlayerController.Instance();
			if(Mode == PlayerControlMode.MediaMatch_Source2)
			{
				// MediaMatch_Source2 follows the comparison source controller held by the main
				// instance.
				controller = controller.Comparison_CompareSource_OCX.Value;
			}
			axPlayerController = controller;
			axPlayerController.PropertyChanged -= axPlayerController_PropertyChanged;	// Just in case
			axPlayerController.PropertyChanged += axPlayerController_PropertyChanged;
		}

		/// <summary>
		/// This will be called by the tab when it changes - because this control itself will not catch the onchange event
		///   - needed because colorcorrection screen will steal the focus, and then focus will be off and cause the trackbar volume keys not to work
		/// </summary>
		public void RestoreFocus()
		{
			if(C_ForFocus != null)
			{
				C_ForFocus.Focus();
			}
		}
		/// <summary>
		/// While InSearchMode is true, focus stays where the user put it. Otherwise any mouse press
		/// inside the control pulls keyboard focus back to C_ForFocus, which after Loaded is the
		/// only focusable control outside the search panel.
		/// </summary>
		private void PlayerControl_PreviewMouseDown(Object sender, MouseButtonEventArgs e)
		{
			if(InSearchMode)
			{ return; }
			if(C_ForFocus != null)
			{
				C_ForFocus.Focus();
			}
		}
		/// <summary>
		/// Same rule for key presses, applied in the tunnelling preview phase.
		/// </summary>
		private void PlayerControl_PreviewKeyDown(Object sender, KeyEventArgs e)
		{
			if(InSearchMode)
			{ return; }
			if(C_ForFocus != null)
			{
				C_ForFocus.Focus();
			}
		}
		private void MarkerClick_Executed(Object sender, ExecutedRoutedEventArgs e)
		{
		}

		private void StartSearchMode_CanExecute(Object sender, CanExecuteRoutedEventArgs e)
		{
			e.CanExecute = axPlayerController.isLoadedAndNotStopped;
		}

		private void StartSearchMode_Executed(Object sender, ExecutedRoutedEventArgs e)
		{
			InSearchMode = true;
		}
		private void PlayerControl_Loaded(Object sender, RoutedEventArgs e)
		{
			// Clearing InSearchMode here turns on the focus pull for mouse and key presses.
			InSearchMode = false;

			//Set the playerControls Title
			Xceed.Wpf.AvalonDock.Layout.LayoutAnchorable playerControlLA =
				MainDockingManager.Instance().GetLayoutAnchorableByContentId("LA_PlayerControls");
			if(playerControlLA != null)
			{
				playerControlLA.Title = "Player Controls";
			}

			// Walks all Control descendants. Those inside a PositionSearchInline keep their
			// settings so search input still works, and the PART_C_ForFocus holder (its name
			// compared case-insensitively) stays focusable. Every other control loses focus and
			// tab stops, so keys go to the holder.
			this.FindVisualChildren<Control>(false).ForEach(f =>
			{
				// Ignore children of search panel
				if(f.FindParentAndSelf<PositionSearchInline.PositionSearchInline>() != null)
				{ return; }

				// Only the focus holder stays focusable
				if(f.Name.Equals(PART_C_ForFocus, StringComparison.OrdinalIgnoreCase) == false)
				{
					f.Focusable = false;
					f.IsTabStop = false;
				}
			});
		}

		public override void OnApplyTemplate()
		{
			base.OnApplyTemplate();
			track = GetTemplateChild(PART_Track) as Track.Track;
			if(track != null)
			{
				// Unsubscribing before subscribing keeps one handler per event if the template is
				// applied again to the same parts.
				this.track.ValueChanged -= track_ValueChanged;
				this.track.ValueChanged += track_ValueChanged;
			}
			markers = GetTemplateChild(PART_markers) as Markers.Markers;
			if(markers != null)
			{
				this.markers.MarkerClickEvent -= Markers_MarkerClickEvent;
				this.markers.MarkerClickEvent += Markers_MarkerClickEvent;
			}

			StackPanel SP_Track = GetTemplateChild(PART_SP_Track) as StackPanel;
			if(SP_Track != null)
			{
				// An AnnotationMarkers strip is created in code and appended to the track panel.
				Controls.MainPlayer.Dialog.Annotations.AnnotationMarkers annotationMarker = new Controls.MainPlayer.Dialog.Annotations.AnnotationMarkers();
				SP_Track.Children.Add(annotationMarker);
			}

			C_ForFocus = GetTemplateChild(PART_C_ForFocus) as Control;

			this.track.PreviewMouseLeftButtonDown -= this.Track_PreviewMouseLeftButtonDown;
			this.track.PreviewMouseLeftButtonDown += this.Track_PreviewMouseLeftButtonDown;

			this.track.PreviewMouseLeftButtonUp -= this.Track_PreviewMouseLeftButtonUp;
			this.track.PreviewMouseLeftButtonUp += this.Track_PreviewMouseLeftButtonUp;
		}

		/// <summary>
		/// Releasing the left button over the track clears the drag flag and lets
		/// resumePlaybackState act on the release.
		/// </summary>
		private void Track_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			axPlayerController.trackBarMouseIsDown = false;

			
			axPlayerController.resumePlaybackState.HandleMouseUp();
		}

		private void Track_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
		{
			var source = e?.OriginalSource as DependencyObject;
			if(source != null)
			{
				// Defect #48375 - Right clicks were incorrectly setting axPlayerController.trackBarMouseIsDown to true
			   // If it was not slider, then it was probably some UI element around the slider, and should stop with it
			   var slider = source.FindParentAndSelf<TouchSlider.TouchSlider>(ts => ts.Name == "PART_SliderMain");
			   // FindParentAndSelf walks up from the original source, so a press on the thumb or
			   // on any element inside the main slider counts, while presses on surrounding track
			   // parts leave the flag unchanged.
			   if(slider != null)
				{
					axPlayerController.trackBarMouseIsDown = true;
				}
			}
		}


		private void Markers_MarkerClickEvent(Object sender, Markers.Markers.MarkerClickEventArgs e)
		{
			// The marker's value is taken as a frame number, and the player pauses and seeks there
			// directly, without the debounce workers.
			Int64 trackMarkerStartFrame = (Int64)e.marker.value;

			axPlayerController.PauseAndGoToPosition(trackMarkerStartFrame);

		}

		private void axPlayerController_PropertyChanged(Object sender, PropertyChangedEventArgs e)
		{
			// A new asset package puts the controller in clear-track-bar state, which makes
			// track_ValueChanged and the seek worker ignore values while the track's range is
			// rebuilt.
			if(e.PropertyName == "currentAssetPackage")
			{
				axPlayerController.inClearTrackBarState = true;
				// SetBinding must run on the UI thread because the track is a DependencyObject;
				// Invoke blocks the raising thread until rebinding is done.
				Application.Current.Dispatcher.Invoke(new Action(() =>
				{
					if(track != null)
					{
						// Max follows totalFrames through a Number_ValueIncrementBy_Converter with
						// Increment -1, bound to the current controller each time.
						Binding maxBinding = new Binding
						{
							Source = axPlayerController,
							Path = new PropertyPath("totalFrames"),
							Mode = BindingMode.OneWay,
							Converter = new Number_ValueIncrementBy_Converter { Increment = -1 }
						};
						track.SetBinding(Track.Track.MaxProperty, maxBinding);
					}
				}));
			}
		}

		private BackgroundWorker trackBW;

		private object trackBW_lock = new object();

		/// <summary>
		/// Sets the position of the player on a background worker.
		/// </summary>
		private void SetPositionBackgroundWorker(Int64 position)
		{
			// The lock serialises cancelling the old worker and starting a new one, because calls
			// arrive from separate delay workers on thread-pool threads.
			lock (trackBW_lock)
			{
				// Cancellation is cooperative: the old worker checks it only once, just before
				// seeking, so a pause it has already made stands.
				if(trackBW != null)
				{ trackBW.CancelAsync();}
				this.trackBW = new BackgroundWorker
				{
					WorkerSupportsCancellation = true
				};
				this.trackBW.DoWork += new DoWorkEventHandler((sender, e) =>
				{
					Int64 posForTrack = (Int64)e.Argument;

					if(axPlayerController.inClearTrackBarState)
					{ return; } 

					// When stopped, no seek happens and any saved resume state is cleared.
					if(axPlayerController.playState == AXPlayerWrapper.PlayState.Stop)
					{
						axPlayerController.resumePlaybackState.Clear();
						return;
					}
					
					// During playback, a move to a frame other than playStartFrame pauses first.
					if(this.axPlayerController.isPlaying
						&& position != this.axPlayerController.playStartFrame)
					{
						this.axPlayerController.Pause();

						// State = {Paused} if we pause to fast via mouse, then mouse track doesn't update
						if(axPlayerController.isLoadedAndNotStopped)
						{
							axPlayerController.positionForTrack = posForTrack;
						}
					}
					// A newer request cancels this one, so only the latest position is sought.
					if((sender as BackgroundWorker)?.CancellationPending == true)
					{
						e.Cancel = true;
					}
					else
					{
							axPlayerController.GoToPosition(posForTrack);
					}
				});
				// Run our Background Worker
				
				this.trackBW.RunWorkerAsync(position);
			}
		}

		/// <summary>
		/// Debounce worker for track_ValueChanged; each new value cancels the previous one.
		/// </summary>
		private BackgroundWorker trackDelayBW;

		private void track_ValueChanged(object sender, Track.Track.ValueChangedArgs e)
		{
			if(axPlayerController.inClearTrackBarState)
			{ return; }

			Int64 position = (Int64)e.NewValue;

			var playBackState = this.axPlayerController.playState;
			// The resume state hears about every change, with the play state from before any
			// pause, even for changes the debounce later drops.
			this.axPlayerController.resumePlaybackState.PositionStartChanged(playBackState, position);


			if(trackDelayBW != null)
			{ trackDelayBW.CancelAsync(); }

			this.trackDelayBW = new BackgroundWorker
			{
				WorkerSupportsCancellation = true
			};
			// Waits about 10 ms, checking for cancellation after each short sleep. If values
			// arrive every 5 ms while dragging, each one cancels the wait before it, so only a
			// value left unchanged for 10 ms reaches SetPositionBackgroundWorker.
			trackDelayBW.DoWork += (bw_sender, bw_e) =>
			{
				var start = DateTime.Now;

				while(DateTime.Now.Subtract(start).TotalMilliseconds < 10)
				{
					Thread.Sleep(1);
					if(((bw_sender as BackgroundWorker)?.CancellationPending == true))
					{ bw_e.Cancel = true; return; }
				}

				Int64 position2 = (Int64)bw_e.Argument;
				SetPositionBackgroundWorker(position2);
			};
			trackDelayBW.RunWorkerAsync(position);
			return;
		}
	}
}
