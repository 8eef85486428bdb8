/*
 * Collects video-level and gamut error reports from the player and keeps them as two ordered lists
 * of timeline markers, one for waveform errors and one for vectorscope errors, which can be
 * exported as CSV. The player's AddTimelineEvent supplies JSON text, which is parsed and routed by
 * its "type" field to the matching Add method; that method appends markers on a thread-pool task
 * under the collection's lockObj and then raises the matching ErrorsChanged event. Three
 * DependencyObjects are bound to the application settings so that a change to any error setting,
 * to the timeline logging switches or to the current asset package drops the affected marker
 * collection by setting it to null. Replacing a collection with null or with an empty one raises
 * the matching ErrorsChanged event with clearErrors set. The export methods read the same
 * collections under the same lock and write one row per marker.
 */
using CommonControls.Code.MainPlayer.Data;
using Microsoft.Win32;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using static CommonControls.Code.MainPlayer.DataTypeHandle.CommonDialogExtensions;

namespace CommonControls.Code.MainPlayer.AssetsErrors
{
	using TimelineMarker = CommonControls.Controls.MainPlayer.Timeline.Data.TimelineMarker;
	using AppSettings = ApplicationSettings.AppSettings;
	using TimelineSettings = ApplicationSettings.AppSettings.TimelineSettings;
	using AppSettingsManager = ApplicationSettings.AppSettingsManager;
	using SettingsManager = ApplicationSettings.SettingsManagerBase<ApplicationSettings.AppSettingsManager, ApplicationSettings.AppSettings>;

	/// <summary>
	/// All marker state lives in the two collection properties; every path that discards markers
	/// sets them to null, and every path that adds markers first creates a collection if none
	/// exists.
	/// </summary>
	public class AssetsErrorsManager : ObjectWithApplyDefaultValue
	{
		/// <summary>
		/// Player controller passed to the constructor; its PropertyChanged and its
		/// _AXPlayer.AddTimelineEvent feed this class, and the export methods read
		/// currentAssetPackage and mainWindowAsOwner from it.
		/// </summary>
		AXPlayerController axPlayerController;
		
		/// <summary>
		/// Payload for VideoError_Waveforms_ErrorsChanged: clearErrors is set by the cleared path
		/// and leaves added null, while the add path leaves clearErrors false and fills added with
		/// the marker data created by that one call.
		/// </summary>
		public class VideoError_Waveforms_ErrorsChanged_EventArgs : EventArgs
		{
			public bool clearErrors = false;
			public List<VideoError_Waveforms_MarkerData> added;
		}
		/// <summary>
		/// Per-marker payload stored in TimelineMarker.ExtData; the add path sets start to the
		/// frame number, leaves end null and puts exactly one entry in errors.
		/// </summary>
		public class VideoError_Waveforms_MarkerData : ObjectWithApplyDefaultValue
		{
			/// <summary>
			/// One error record: the frame it was reported for and the level error count read from
			/// the JSON for that frame.
			/// </summary>
			public class VideoError_Waveforms_Error : ObjectWithApplyDefaultValue
			{
				/* frameNo 
				 * the frame number
				 */
				public long frameNo
				{
					get => this._frameNo;
					set
					{
						if (this._frameNo == value)
							return;
						this._frameNo = value;
						OnPropertyChanged("frameNo");
					}
				}
				long _frameNo = default;

				/* levelErrors 
				 * the number of level errors
				 */
				public long levelErrors
				{
					get => this._levelErrors;
					set
					{
						if (this._levelErrors == value)
							return;
						this._levelErrors = value;
						OnPropertyChanged("levelErrors");
					}
				}
				long _levelErrors = default;			
			}

			/* start 
			 * frame start
			 */
			public double start
			{
				get => this._start;
				set
				{
					if (this._start == value)
						return;
					this._start = value;
					OnPropertyChanged("start");
				}
			}
			double _start = default;

			/* end 
			 * frame end
			 */
			public double? end
			{
				get => this._end;
				set
				{
					// Nullable.Equals treats two nulls as equal, so assigning null to a null end
					// raises no notification.
					if (Nullable.Equals(this._end, value))
						return;
					this._end = value;
					OnPropertyChanged("end");
				}
			}
			double? _end = default;

			/* errors 
			 */
			public List<VideoError_Waveforms_Error> errors
			{
				get => this._errors;
				set
				{
					// object.Equals compares list references here, so changing the contents of the
					// same list raises no notification; only assigning another list does.
					if (object.Equals(this._errors, value))
						return;
					this._errors = value;
					OnPropertyChanged("errors");
				}
			}
			List<VideoError_Waveforms_Error> _errors = default;
		}
		/// <summary>
		/// Raised from the add task on a thread-pool thread while the collection's lockObj is still
		/// held, so handlers run off the UI thread and must not wait for a thread that needs that
		/// lock.
		/// </summary>
		public event EventHandler<VideoError_Waveforms_ErrorsChanged_EventArgs> VideoError_Waveforms_ErrorsChanged;
		public void OnVideoError_Waveforms_ErrorsChanged(VideoError_Waveforms_ErrorsChanged_EventArgs args)
		{
			this.VideoError_Waveforms_ErrorsChanged?.Invoke(this, args);
		}
		/// <summary>
		/// Raised by AssetsErrorsManager_PropertyChanged whenever the waveform marker collection
		/// becomes null or empty.
		/// </summary>
		public void OnVideoError_Waveforms_ErrorsCleared()
		{
			this.VideoError_Waveforms_ErrorsChanged?.Invoke(this, new VideoError_Waveforms_ErrorsChanged_EventArgs() { clearErrors = true });
		}

		/* videoError_Waveforms_TimelineMarkers 
		 */
		public TimelineManager.ObservableCollection_WithLockObj<TimelineMarker> videoError_Waveforms_TimelineMarkers
		{
			get => this._videoError_Waveforms_TimelineMarkers;
			set
			{
				// Reference comparison: assigning null when the collection is already null is
				// ignored, so no second cleared event follows.
				if (object.Equals(this._videoError_Waveforms_TimelineMarkers, value))
					return;
				this._videoError_Waveforms_TimelineMarkers = value;
				OnPropertyChanged("videoError_Waveforms_TimelineMarkers");
			}
		}
		TimelineManager.ObservableCollection_WithLockObj<TimelineMarker> _videoError_Waveforms_TimelineMarkers = default;

		/// <summary>
		/// Vectorscope counterpart of the waveform event payload, with the same clearErrors and
		/// added rules.
		/// </summary>
		public class VideoError_Vectorscope_ErrorsChanged_EventArgs : EventArgs
		{
			public bool clearErrors = false;
			public List<VideoError_Vectorscope_MarkerData> added;
		}
		/// <summary>
		/// Marker payload for gamut errors; built like the waveform payload with a single error
		/// entry per marker.
		/// </summary>
		public class VideoError_Vectorscope_MarkerData : ObjectWithApplyDefaultValue
		{
			public class VideoError_Vectorscope_Error : ObjectWithApplyDefaultValue
			{
				/* frameNo 
				 * the frame number
				 */
				public long frameNo
				{
					get => this._frameNo;
					set
					{
						if (this._frameNo == value)
							return;
						this._frameNo = value;
						OnPropertyChanged("frameNo");
					}
				}
				long _frameNo = default;

				/* gamutErrors 
				 * the number of gamut errors
				 */
				public long gamutErrors
				{
					get => this._gamutErrors;
					set
					{
						if (this._gamutErrors == value)
							return;
						this._gamutErrors = value;
						OnPropertyChanged("gamutErrors");
					}
				}
				long _gamutErrors = default;
			}

			/* start 
			 * frame start
			 */
			public double start
			{
				get => this._start;
				set
				{
					if (this._start == value)
						return;
					this._start = value;
					OnPropertyChanged("start");
				}
			}
			double _start = default;

			/* end 
			 * frame end
			 */
			public double? end
			{
				get => this._end;
				set
				{
					if (Nullable.Equals(this._end, value))
						return;
					this._end = value;
					OnPropertyChanged("end");
				}
			}
			double? _end = default;

			/* errors 
			 */
			public List<VideoError_Vectorscope_Error> errors
			{
				get => this._errors;
				set
				{
					if (object.Equals(this._errors, value))
						return;
					this._errors = value;
					OnPropertyChanged("errors");
				}
			}
			List<VideoError_Vectorscope_Error> _errors = default;
		}
		/// <summary>
		/// Raised from the vectorscope add task on a thread-pool thread while that collection's
		/// lockObj is held.
		/// </summary>
		public event EventHandler<VideoError_Vectorscope_ErrorsChanged_EventArgs> VideoError_Vectorscope_ErrorsChanged;
		public void OnVideoError_Vectorscope_ErrorsChanged(VideoError_Vectorscope_ErrorsChanged_EventArgs args)
		{
			this.VideoError_Vectorscope_ErrorsChanged?.Invoke(this, args);
		}
		/// <summary>
		/// Raised when the vectorscope marker collection is set to null or to an empty collection.
		/// </summary>
		public void OnVideoError_Vectorscope_ErrorsCleared()
		{
			this.VideoError_Vectorscope_ErrorsChanged?.Invoke(this, new VideoError_Vectorscope_ErrorsChanged_EventArgs() { clearErrors = true });
		}

		/* videoError_Vectorscope_TimelineMarkers 
		 */
		public TimelineManager.ObservableCollection_WithLockObj<TimelineMarker> videoError_Vectorscope_TimelineMarkers
		{
			get => this._videoError_Vectorscope_TimelineMarkers;
			set
			{
				// Same reference rule as the waveform collection: a repeated null assignment
				// notifies nothing.
				if (object.Equals(this._videoError_Vectorscope_TimelineMarkers, value))
					return;
				this._videoError_Vectorscope_TimelineMarkers = value;
				OnPropertyChanged("videoError_Vectorscope_TimelineMarkers");
			}
		}
		TimelineManager.ObservableCollection_WithLockObj<TimelineMarker> _videoError_Vectorscope_TimelineMarkers = default;

		/// <summary>
		/// Mirror of the waveform settings, which are bound one-way to the settings manager in the
		/// constructor, so that any change in the settings surfaces here as a PropertyChanged event
		/// with the property's name.
		/// </summary>
		public class Waveforms_MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
		{
			public event PropertyChangedEventHandler PropertyChanged;
			public virtual void OnPropertyChanged(string propertyName)
			{
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}

			/* showErrors 
			 */
			public static readonly DependencyProperty showErrorsProperty = DependencyProperty.Register("showErrors", typeof(bool), typeof(Waveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(OnShowErrorsChanged));
			/// <summary>
			/// A binding writes through SetValue and never calls the CLR setter, so this
			/// property-changed callback is the step that turns a settings change into a
			/// PropertyChanged event.
			/// </summary>
			private static void OnShowErrorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				if (d is not Waveforms_MonitorDependencyObject obj)
					return;
				obj.OnPropertyChanged("showErrors");
			}
			public bool showErrors
			{
				get => (bool)GetValue(showErrorsProperty);
				set
				{
					// The early return skips SetValue and the notification when the value is
					// unchanged.
					if (showErrors == value)
						return;
					SetValue(showErrorsProperty, value);
					OnPropertyChanged("showErrors");
				}
			}

			/* errorBlackThresholdPerecent 
			 */
			public static readonly DependencyProperty errorBlackThresholdPerecentProperty = DependencyProperty.Register("errorBlackThresholdPerecent", typeof(double), typeof(Waveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(OnErrorBlackThresholdPerecentChanged));
			private static void OnErrorBlackThresholdPerecentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				if (d is not Waveforms_MonitorDependencyObject obj)
					return;
				obj.OnPropertyChanged("errorBlackThresholdPerecent");
			}
			public double errorBlackThresholdPerecent
			{
				get => (double)GetValue(errorBlackThresholdPerecentProperty);
				set
				{
					if (errorBlackThresholdPerecent == value)
						return;
					SetValue(errorBlackThresholdPerecentProperty, value);
					OnPropertyChanged("errorBlackThresholdPerecent");
				}
			}

			/* errorWhiteThresholdPerecent 
			 */
			public static readonly DependencyProperty errorWhiteThresholdPerecentProperty = DependencyProperty.Register("errorWhiteThresholdPerecent", typeof(double), typeof(Waveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(OnErrorWhiteThresholdPerecentChanged));
			private static void OnErrorWhiteThresholdPerecentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				if (d is not Waveforms_MonitorDependencyObject obj)
					return;
				obj.OnPropertyChanged("errorWhiteThresholdPerecent");
			}
			public double errorWhiteThresholdPerecent
			{
				get => (double)GetValue(errorWhiteThresholdPerecentProperty);
				set
				{
					if (errorWhiteThresholdPerecent == value)
						return;
					SetValue(errorWhiteThresholdPerecentProperty, value);
					OnPropertyChanged("errorWhiteThresholdPerecent");
				}
			}

			/* lineRangeMode 
			 */
			public static readonly DependencyProperty lineRangeModeProperty = DependencyProperty.Register("lineRangeMode", typeof(AXPlayerWrapper.LineRangeMode), typeof(Waveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(OnLineRangeModeChanged));
			private static void OnLineRangeModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				if (d is not Waveforms_MonitorDependencyObject obj)
					return;
				obj.OnPropertyChanged("lineRangeMode");
			}
			public AXPlayerWrapper.LineRangeMode lineRangeMode
			{
				get => (AXPlayerWrapper.LineRangeMode)GetValue(lineRangeModeProperty);
				set
				{
					if (lineRangeMode == value)
						return;
					SetValue(lineRangeModeProperty, value);
					OnPropertyChanged("lineRangeMode");
				}
			}

			/* lineRangeStart 
			 */
			public static readonly DependencyProperty lineRangeStartProperty = DependencyProperty.Register("lineRangeStart", typeof(int), typeof(Waveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(OnLineRangeStartChanged));
			private static void OnLineRangeStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				if (d is not Waveforms_MonitorDependencyObject obj)
					return;
				obj.OnPropertyChanged("lineRangeStart");
			}
			public int lineRangeStart
			{
				get => (int)GetValue(lineRangeStartProperty);
				set
				{
					if (lineRangeStart == value)
						return;
					SetValue(lineRangeStartProperty, value);
					OnPropertyChanged("lineRangeStart");
				}
			}

			/* lineRangeEnd 
			 */
			public static readonly DependencyProperty lineRangeEndProperty = DependencyProperty.Register("lineRangeEnd", typeof(int), typeof(Waveforms_MonitorDependencyObject), new FrameworkPropertyMetadata(OnLineRangeEndChanged));
			private static void OnLineRangeEndChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				if (d is not Waveforms_MonitorDependencyObject obj)
					return;
				obj.OnPropertyChanged("lineRangeEnd");
			}
			public int lineRangeEnd
			{
				get => (int)GetValue(lineRangeEndProperty);
				set
				{
					if (lineRangeEnd == value)
						return;
					SetValue(lineRangeEndProperty, value);
					OnPropertyChanged("lineRangeEnd");
				}
			}
		}

		/// <summary>
		/// Mirror of the vectorscope settings; it has a single error threshold where the waveform
		/// mirror has a black and a white threshold.
		/// </summary>
		public class Vectorscope_MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
		{
			public event PropertyChangedEventHandler PropertyChanged;
			public virtual void OnPropertyChanged(string propertyName)
			{
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}

			/* showErrors 
			 */
			public static readonly DependencyProperty showErrorsProperty = DependencyProperty.Register("showErrors", typeof(bool), typeof(Vectorscope_MonitorDependencyObject), new FrameworkPropertyMetadata(OnShowErrorsChanged));
			/// <summary>
			/// Forwards binding-driven changes to PropertyChanged, because a binding update does
			/// not pass through the CLR setter.
			/// </summary>
			private static void OnShowErrorsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				if (d is not Vectorscope_MonitorDependencyObject obj)
					return;
				obj.OnPropertyChanged("showErrors");
			}
			public bool showErrors
			{
				get => (bool)GetValue(showErrorsProperty);
				set
				{
					if (showErrors == value)
						return;
					SetValue(showErrorsProperty, value);
					OnPropertyChanged("showErrors");
				}
			}

			/* errorThresholdPerecent 
			 */
			public static readonly DependencyProperty errorThresholdPerecentProperty = DependencyProperty.Register("errorThresholdPerecent", typeof(double), typeof(Vectorscope_MonitorDependencyObject), new FrameworkPropertyMetadata(OnErrorThresholdPerecentChanged));
			private static void OnErrorThresholdPerecentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				if (d is not Vectorscope_MonitorDependencyObject obj)
					return;
				obj.OnPropertyChanged("errorThresholdPerecent");
			}
			public double errorThresholdPerecent
			{
				get => (double)GetValue(errorThresholdPerecentProperty);
				set
				{
					if (errorThresholdPerecent == value)
						return;
					SetValue(errorThresholdPerecentProperty, value);
					OnPropertyChanged("errorThresholdPerecent");
				}
			}

			/* lineRangeMode 
			 */
			public static readonly DependencyProperty lineRangeModeProperty = DependencyProperty.Register("lineRangeMode", typeof(AXPlayerWrapper.LineRangeMode), typeof(Vectorscope_MonitorDependencyObject), new FrameworkPropertyMetadata(OnLineRangeModeChanged));
			private static void OnLineRangeModeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				if (d is not Vectorscope_MonitorDependencyObject obj)
					return;
				obj.OnPropertyChanged("lineRangeMode");
			}
			public AXPlayerWrapper.LineRangeMode lineRangeMode
			{
				get => (AXPlayerWrapper.LineRangeMode)GetValue(lineRangeModeProperty);
				set
				{
					if (lineRangeMode == value)
						return;
					SetValue(lineRangeModeProperty, value);
					OnPropertyChanged("lineRangeMode");
				}
			}

			/* lineRangeStart 
			 */
			public static readonly DependencyProperty lineRangeStartProperty = DependencyProperty.Register("lineRangeStart", typeof(int), typeof(Vectorscope_MonitorDependencyObject), new FrameworkPropertyMetadata(OnLineRangeStartChanged));
			private static void OnLineRangeStartChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				if (d is not Vectorscope_MonitorDependencyObject obj)
					return;
				obj.OnPropertyChanged("lineRangeStart");
			}
			public int lineRangeStart
			{
				get => (int)GetValue(lineRangeStartProperty);
				set
				{
					if (lineRangeStart == value)
						return;
					SetValue(lineRangeStartProperty, value);
					OnPropertyChanged("lineRangeStart");
				}
			}

			/* lineRangeEnd 
			 */
			public static readonly DependencyProperty lineRangeEndProperty = DependencyProperty.Register("lineRangeEnd", typeof(int), typeof(Vectorscope_MonitorDependencyObject), new FrameworkPropertyMetadata(OnLineRangeEndChanged));
			private static void OnLineRangeEndChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				if (d is not Vectorscope_MonitorDependencyObject obj)
					return;
				obj.OnPropertyChanged("lineRangeEnd");
			}
			public int lineRangeEnd
			{
				get => (int)GetValue(lineRangeEndProperty);
				set
				{
					if (lineRangeEnd == value)
						return;
					SetValue(lineRangeEndProperty, value);
					OnPropertyChanged("lineRangeEnd");
				}
			}
		}

		/// <summary>
		/// Mirror of the two timeline switches that decide whether waveform and vectorscope errors
		/// are logged as timeline markers.
		/// </summary>
		public class Timeline_MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
		{
			public event PropertyChangedEventHandler PropertyChanged;
			public virtual void OnPropertyChanged(string propertyName)
			{
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
			}

			/* assetsErrorsLogToTimeline_Waveforms 
			 */
			public static readonly DependencyProperty assetsErrorsLogToTimeline_WaveformsProperty = DependencyProperty.Register("assetsErrorsLogToTimeline_Waveforms", typeof(bool), typeof(Timeline_MonitorDependencyObject), new FrameworkPropertyMetadata(OnAssetsErrorsLogToTimeline_WaveformsChanged));
			/// <summary>
			/// Forwards each change of the waveform logging switch to PropertyChanged, which
			/// Timeline_MonitorDependencyObject_PropertyChanged reads.
			/// </summary>
			private static void OnAssetsErrorsLogToTimeline_WaveformsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				if (d is not Timeline_MonitorDependencyObject obj)
					return;
				obj.OnPropertyChanged("assetsErrorsLogToTimeline_Waveforms");
			}
			public bool assetsErrorsLogToTimeline_Waveforms
			{
				get => (bool)GetValue(assetsErrorsLogToTimeline_WaveformsProperty);
				set
				{
					if (assetsErrorsLogToTimeline_Waveforms == value)
						return;
					SetValue(assetsErrorsLogToTimeline_WaveformsProperty, value);
					OnPropertyChanged("assetsErrorsLogToTimeline_Waveforms");
				}
			}

			/* assetsErrorsLogToTimeline_Vectorscope 
			 */
			public static readonly DependencyProperty assetsErrorsLogToTimeline_VectorscopeProperty = DependencyProperty.Register("assetsErrorsLogToTimeline_Vectorscope", typeof(bool), typeof(Timeline_MonitorDependencyObject), new FrameworkPropertyMetadata(OnAssetsErrorsLogToTimeline_VectorscopeChanged));
			private static void OnAssetsErrorsLogToTimeline_VectorscopeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
			{
				if (d is not Timeline_MonitorDependencyObject obj)
					return;
				obj.OnPropertyChanged("assetsErrorsLogToTimeline_Vectorscope");
			}
			public bool assetsErrorsLogToTimeline_Vectorscope
			{
				get => (bool)GetValue(assetsErrorsLogToTimeline_VectorscopeProperty);
				set
				{
					if (assetsErrorsLogToTimeline_Vectorscope == value)
						return;
					SetValue(assetsErrorsLogToTimeline_VectorscopeProperty, value);
					OnPropertyChanged("assetsErrorsLogToTimeline_Vectorscope");
				}
			}
		}

		/// <summary>
		/// Waveform property names whose change invalidates the waveform markers; the names must
		/// match the strings passed to OnPropertyChanged in Waveforms_MonitorDependencyObject.
		/// </summary>
		readonly List<string> WaveformsPropertyNamesForErrorSettings = new()
		{
			"showErrors",
			"errorWhiteThresholdPerecent",
			"errorBlackThresholdPerecent",
			"lineRangeMode",
			"lineRangeStart",
			"lineRangeEnd",
		};
		/// <summary>
		/// Created on the dispatcher thread in the constructor; any later access must come from
		/// that thread because a DependencyObject belongs to the thread that created it.
		/// </summary>
		public Waveforms_MonitorDependencyObject waveforms_MonitorDependencyObject;

		/// <summary>
		/// Vectorscope property names whose change drops the vectorscope markers; they must match
		/// the names that Vectorscope_MonitorDependencyObject raises.
		/// </summary>
		readonly List<string> VectorscopePropertyNamesForErrorSettings = new()
		{
			"showErrors",
			"errorThresholdPerecent",
			"lineRangeMode",
			"lineRangeStart",
			"lineRangeEnd",
		};
		public Vectorscope_MonitorDependencyObject vectorscope_MonitorDependencyObject;

		/// <summary>
		/// Bound to the timeline switches; its PropertyChanged drives
		/// Timeline_MonitorDependencyObject_PropertyChanged.
		/// </summary>
		public Timeline_MonitorDependencyObject timeline_MonitorDependencyObject;

		/// <summary>
		/// Wiring order matters: the mirror objects must exist before their PropertyChanged events
		/// are hooked, and the synchronous Dispatcher.Invoke guarantees that the fields are set by
		/// the time those lines run.
		/// </summary>
		public AssetsErrorsManager(AXPlayerController inAXPlayerController)
		{
			axPlayerController = inAXPlayerController;

			// Removing the handler before adding it keeps at most one subscription from this
			// instance, even if the same handler was attached earlier.
			axPlayerController.PropertyChanged -= AxPlayerController_PropertyChanged;
			axPlayerController.PropertyChanged += AxPlayerController_PropertyChanged;

			// Every AddTimelineEvent from the player carries the JSON text that AddTimelineMarker
			// parses.
			axPlayerController._AXPlayer.AddTimelineEvent -= _AXPlayer_AddTimelineEvent;
			axPlayerController._AXPlayer.AddTimelineEvent += _AXPlayer_AddTimelineEvent;

			/* create MonitorDependencyObject */
			AppSettingsManager appSetMgr = SettingsManager.Instance;
			// The DependencyObjects and their bindings are created on the UI dispatcher so that
			// the bindings attach on the thread that owns them; Invoke blocks until the delegate
			// has finished.
			Application.Current.Dispatcher.Invoke(() =>
			{
				/* waveforms */
				waveforms_MonitorDependencyObject = new Waveforms_MonitorDependencyObject();
				Binding binding;
				// The properties are registered without BindsTwoWayByDefault, so each binding
				// defaults to one-way and values flow only from the settings manager into the
				// mirror object.
				binding = new Binding()
				{
					Source = appSetMgr,
					Path = new PropertyPath("data.waveforms.showErrors"),
				};
				BindingOperations.SetBinding(waveforms_MonitorDependencyObject, Waveforms_MonitorDependencyObject.showErrorsProperty, binding);
				binding = new Binding()
				{
					Source = appSetMgr,
					Path = new PropertyPath("data.waveforms.errorBlackThresholdPerecent"),
				};
				BindingOperations.SetBinding(waveforms_MonitorDependencyObject, Waveforms_MonitorDependencyObject.errorBlackThresholdPerecentProperty, binding);
				binding = new Binding()
				{
					Source = appSetMgr,
					Path = new PropertyPath("data.waveforms.errorWhiteThresholdPerecent"),
				};
				BindingOperations.SetBinding(waveforms_MonitorDependencyObject, Waveforms_MonitorDependencyObject.errorWhiteThresholdPerecentProperty, binding);
				binding = new Binding()
				{
					Source = appSetMgr,
					Path = new PropertyPath("data.waveforms.lineRangeMode"),
				};
				BindingOperations.SetBinding(waveforms_MonitorDependencyObject, Waveforms_MonitorDependencyObject.lineRangeModeProperty, binding);
				binding = new Binding()
				{
					Source = appSetMgr,
					Path = new PropertyPath("data.waveforms.lineRangeStart"),
				};
				BindingOperations.SetBinding(waveforms_MonitorDependencyObject, Waveforms_MonitorDependencyObject.lineRangeStartProperty, binding);
				binding = new Binding()
				{
					Source = appSetMgr,
					Path = new PropertyPath("data.waveforms.lineRangeEnd"),
				};
				BindingOperations.SetBinding(waveforms_MonitorDependencyObject, Waveforms_MonitorDependencyObject.lineRangeEndProperty, binding);

				/* vectorscope */
				vectorscope_MonitorDependencyObject = new Vectorscope_MonitorDependencyObject();
				binding = new Binding()
				{
					Source = appSetMgr,
					Path = new PropertyPath("data.vectorscope.showErrors"),
				};
				BindingOperations.SetBinding(vectorscope_MonitorDependencyObject, Vectorscope_MonitorDependencyObject.showErrorsProperty, binding);
				binding = new Binding()
				{
					Source = appSetMgr,
					Path = new PropertyPath("data.vectorscope.errorThresholdPerecent"),
				};
				BindingOperations.SetBinding(vectorscope_MonitorDependencyObject, Vectorscope_MonitorDependencyObject.errorThresholdPerecentProperty, binding);
				binding = new Binding()
				{
					Source = appSetMgr,
					Path = new PropertyPath("data.vectorscope.lineRangeMode"),
				};
				BindingOperations.SetBinding(vectorscope_MonitorDependencyObject, Vectorscope_MonitorDependencyObject.lineRangeModeProperty, binding);
				binding = new Binding()
				{
					Source = appSetMgr,
					Path = new PropertyPath("data.vectorscope.lineRangeStart"),
				};
				BindingOperations.SetBinding(vectorscope_MonitorDependencyObject, Vectorscope_MonitorDependencyObject.lineRangeStartProperty, binding);
				binding = new Binding()
				{
					Source = appSetMgr,
					Path = new PropertyPath("data.vectorscope.lineRangeEnd"),
				};
				BindingOperations.SetBinding(vectorscope_MonitorDependencyObject, Vectorscope_MonitorDependencyObject.lineRangeEndProperty, binding);

				/* timeline */
				timeline_MonitorDependencyObject = new Timeline_MonitorDependencyObject();
				binding = new Binding()
				{
					Source = appSetMgr,
					Path = new PropertyPath("data.timeline.assetsErrorsLogToTimeline_Waveforms"),
				};
				BindingOperations.SetBinding(timeline_MonitorDependencyObject, Timeline_MonitorDependencyObject.assetsErrorsLogToTimeline_WaveformsProperty, binding);
				binding = new Binding()
				{
					Source = appSetMgr,
					Path = new PropertyPath("data.timeline.assetsErrorsLogToTimeline_Vectorscope"),
				};
				BindingOperations.SetBinding(timeline_MonitorDependencyObject, Timeline_MonitorDependencyObject.assetsErrorsLogToTimeline_VectorscopeProperty, binding);
			});

			// These subscriptions are made after the bindings exist, so values pushed while the
			// bindings attach raise events that nobody handles yet.
			waveforms_MonitorDependencyObject.PropertyChanged -= Waveforms_MonitorDependencyObject_PropertyChanged;
			waveforms_MonitorDependencyObject.PropertyChanged += Waveforms_MonitorDependencyObject_PropertyChanged;

			vectorscope_MonitorDependencyObject.PropertyChanged -= Vectorscope_MonitorDependencyObject_PropertyChanged;
			vectorscope_MonitorDependencyObject.PropertyChanged += Vectorscope_MonitorDependencyObject_PropertyChanged;

			timeline_MonitorDependencyObject.PropertyChanged -= Timeline_MonitorDependencyObject_PropertyChanged;
			timeline_MonitorDependencyObject.PropertyChanged += Timeline_MonitorDependencyObject_PropertyChanged;

			/* additional setting */
			this.PropertyChanged -= AssetsErrorsManager_PropertyChanged;
			// Listening to this object's own PropertyChanged turns each replacement of a marker
			// collection into a cleared event.
			this.PropertyChanged += AssetsErrorsManager_PropertyChanged;
		}

		/// <summary>
		/// Fires for every replacement of a marker collection. For example, the first add replaces
		/// null with a new, still empty collection, which also counts as empty and raises a cleared
		/// event before any markers are added.
		/// </summary>
		private void AssetsErrorsManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if(e.PropertyName == "videoError_Waveforms_TimelineMarkers")
			{
				// IsNullOrEmpty covers both a null assignment and the assignment of an empty
				// collection.
				if(this.videoError_Waveforms_TimelineMarkers.IsNullOrEmpty())
					OnVideoError_Waveforms_ErrorsCleared();
			}
			else if(e.PropertyName == "videoError_Vectorscope_TimelineMarkers")
			{
				if(this.videoError_Vectorscope_TimelineMarkers.IsNullOrEmpty())
					OnVideoError_Vectorscope_ErrorsCleared();
			}
		}

		/// <summary>
		/// Any change to one of the listed waveform settings discards the existing waveform
		/// markers; markers are rebuilt only from later player events.
		/// </summary>
		private void Waveforms_MonitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			string propertyName = e.PropertyName;
			if (WaveformsPropertyNamesForErrorSettings.Contains(propertyName))
				videoError_Waveforms_TimelineMarkers = null;
		}

		/// <summary>
		/// Same rule for vectorscope settings: a change to a listed name drops the vectorscope
		/// marker collection.
		/// </summary>
		private void Vectorscope_MonitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			string propertyName = e.PropertyName;
			if (VectorscopePropertyNamesForErrorSettings.Contains(propertyName))
				videoError_Vectorscope_TimelineMarkers = null;
		}

		/// <summary>
		/// The switch value is read from the settings manager rather than from the sender. Turning
		/// logging off drops that kind of markers; turning it on adds nothing until new events
		/// arrive.
		/// </summary>
		private void Timeline_MonitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			AppSettings.TimelineSettings assetsErrorsSetting = SettingsManager.Instance.data.timeline;
			if (e.PropertyName == "assetsErrorsLogToTimeline_Waveforms")
			{
				if (!assetsErrorsSetting.assetsErrorsLogToTimeline_Waveforms)
					videoError_Waveforms_TimelineMarkers = null; // removing them only.
			}
			else if (e.PropertyName == "assetsErrorsLogToTimeline_Vectorscope")
			{
				if (!assetsErrorsSetting.assetsErrorsLogToTimeline_Vectorscope)
					videoError_Vectorscope_TimelineMarkers = null; // removing them only.
			}
		}

		/// <summary>
		/// Handler for timecode updates that calls Test to append a batch of markers.
		/// </summary>
		private void _AXPlayer_TimecodeUpdateEvent(object sender, AxIrisVideoPlayerLib._DVideoPlayerEvents_TimecodeUpdateEventEvent e)
		{
			Test();
		}

		/// <summary>
		/// Switching to another asset package discards both marker lists, because the frame numbers
		/// belong to the previous asset.
		/// </summary>
		private void AxPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "currentAssetPackage")
			{
				videoError_Waveforms_TimelineMarkers = null;
				videoError_Vectorscope_TimelineMarkers = null;
			}
		}

		/// <summary>
		/// The event's sJson is passed through unchanged to AddTimelineMarker.
		/// </summary>
		private void _AXPlayer_AddTimelineEvent(object sender, AxIrisVideoPlayerLib._DVideoPlayerEvents_AddTimelineEventEvent e)
		{
			AddTimelineMarker(e.sJson);
		}

		/// <summary>
		/// Dispatches on the JSON "type" field: "waveform" and "vectorscope" are handled, and any
		/// other value, including a missing field that yields null, is ignored.
		/// </summary>
		private void AddTimelineMarker(string jsonStr)
		{
			try
			{
				// Text that is not a JSON object makes Parse throw, and the empty catch drops that
				// event without any report.
				JObject jObj = JObject.Parse(jsonStr);

				string markerType = jObj.Value<string>("type");

				if (markerType == "waveform")
				{
					Add_VideoError_Waveforms_TimelineMarker(jObj);
				}
				else if (markerType == "vectorscope")
				{
					Add_VideoError_Vectorscope_TimelineMarker(jObj);
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Bails out unless both the timeline logging switch and the waveform showErrors setting
		/// are on. Otherwise it ensures a collection exists and then converts and inserts the
		/// markers on a background task, so the method returns before they are added.
		/// </summary>
		private void Add_VideoError_Waveforms_TimelineMarker(JObject json)
		{
			AppSettings appSetting = SettingsManager.Instance.data;

			if (appSetting.timeline.assetsErrorsLogToTimeline_Waveforms == false)
				return;

			if (appSetting.waveforms.showErrors == false)
				return;

			// The collection is captured in a local, so if a settings change sets the property to
			// null while the task runs, the task keeps working on the captured collection, which
			// is no longer referenced by the property.
			var timelineMarkers = videoError_Waveforms_TimelineMarkers ?? new();
			if(videoError_Waveforms_TimelineMarkers == null)
			{
				videoError_Waveforms_TimelineMarkers = timelineMarkers;
			}


			// The whole conversion, insertion and event raising run inside one lock on lockObj,
			// the same lock the export code takes, so an export never sees a half-inserted batch.
			Task.Run(() =>
			{
				List<TimelineMarker> mList = new();
				// convert
				lock (timelineMarkers.lockObj)
				{
					// SupressNotification stays true for the whole batch and is reset before the
					// ErrorsChanged event is raised.
					timelineMarkers.SupressNotification = true;

					// frame_errors is expected to be a JSON object whose property names are frame
					// numbers and whose values are error counts, for example {"120": 3, "121": 5}.
					foreach (JToken token in json["frame_errors"])
					{
						JProperty property = (JProperty)token;
						
						// The property name is parsed as a decimal integer, so "120" becomes frame
						// 120. A frame that already has a marker in the collection is skipped,
						// which keeps at most one marker per frame from earlier batches.
						long frameNo = Convert.ToInt64(property.Name);
						
						/* check if the point is already added */
						if (timelineMarkers.Any(t => t.Start == frameNo)) // dup.
							continue;

						// The value must be a JSON integer; for the example "120": 3, the marker
						// gets start 120 and a single error with levelErrors 3.
						long levelErrors = (long)property.Value;
						// Only start is set; end stays null, so the export writes the same frame
						// for both start and end.
						VideoError_Waveforms_MarkerData newM = new()
						{
							start = frameNo,
							errors = new() { new() { frameNo = frameNo, levelErrors = levelErrors } },
						};

						TimelineMarker tm = new()
						{
							Start = frameNo,
							ExtData = newM,
						};
						mList.Add(tm);
					}

					// Collected before the ordering step so that the event reports exactly the
					// markers created by this call, in JSON order.
					var stamped = mList.Select(nnm => nnm.ExtData as VideoError_Waveforms_MarkerData).ToList();

					// ordering
					int startSrhIdx = 0;
					// Inserts each new marker before the first existing one whose Start is not
					// smaller, and resumes the scan from that index. For example, existing starts
					// [10, 30] and new [20, 40]: 20 goes in at index 1, giving [10, 20, 30]; the
					// scan for 40 starts at 1, finds nothing not smaller and appends, giving [10,
					// 20, 30, 40]. The order holds only when the new markers arrive in ascending
					// frame order.
					foreach (var newm in mList)
					{
						int inm = -1;
						for (int i = startSrhIdx; i < timelineMarkers.Count; i++)
						{
							if (timelineMarkers[i].Start >= newm.Start)
							{
								inm = i; 
								startSrhIdx = i;
								break;
							}
						}
						if (inm < 0)
						{
							timelineMarkers.Add(newm);
						}
						else
						{
							timelineMarkers.Insert(inm, newm);
						}
					}

					// The event fires only when at least one new marker was created, so a batch
					// made up entirely of duplicates raises nothing; it fires before the lock is
					// released.
					timelineMarkers.SupressNotification = false;

					/* notification */
					if (!stamped.IsNullOrEmpty())
					{
						/* notify update */
						this.OnVideoError_Waveforms_ErrorsChanged(new()
						{
							added = stamped,
						});
					}
				}

				
					
			});
		}

		/// <summary>
		/// Vectorscope counterpart of the waveform add: it is gated by the vectorscope logging
		/// switch and showErrors and stores gamut counts instead of level counts.
		/// </summary>
		private void Add_VideoError_Vectorscope_TimelineMarker(JObject json)
		{
			AppSettings appSetting = SettingsManager.Instance.data;

			if (appSetting.timeline.assetsErrorsLogToTimeline_Vectorscope == false)
				return;

			if (appSetting.vectorscope.showErrors == false)
				return;

			// A new collection is published through the property before the task starts, which
			// raises the cleared event once for the new empty list.
			var timelineMarkers = videoError_Vectorscope_TimelineMarkers ?? new();
			if (videoError_Vectorscope_TimelineMarkers == null)
			{
				videoError_Vectorscope_TimelineMarkers = timelineMarkers;
			}


			// Runs under the vectorscope collection's own lockObj, which is separate from the
			// waveform lock.
			Task.Run(() =>
			{
				List<TimelineMarker> mList = new();
				// convert
				lock (timelineMarkers.lockObj)
				{
					timelineMarkers.SupressNotification = true;

					foreach (JToken token in json["frame_errors"])
					{
						JProperty property = (JProperty)token;

						// The frame number comes from the JSON property name, parsed as a decimal
						// integer.
						long frameNo = Convert.ToInt64(property.Name);

						/* check if the point is already added */
						if (timelineMarkers.Any(t => t.Start == frameNo)) // dup.
							continue;

						// The JSON value for the frame becomes the gamut error count.
						long gamutErrors = (long)property.Value;
						VideoError_Vectorscope_MarkerData newM = new()
						{
							start = frameNo,
							errors = new() { new() { frameNo = frameNo, gamutErrors = gamutErrors } },
						};

						TimelineMarker tm = new()
						{
							Start = frameNo,
							ExtData = newM,
						};
						mList.Add(tm);
					}

					var stamped = mList.Select(nnm => nnm.ExtData as VideoError_Vectorscope_MarkerData).ToList();

					// ordering
					int startSrhIdx = 0;
					// Uses the same resumable sorted insertion as the waveform path and assumes
					// the new markers are in ascending frame order.
					foreach (var newm in mList)
					{
						int inm = -1;
						for (int i = startSrhIdx; i < timelineMarkers.Count; i++)
						{
							if (timelineMarkers[i].Start >= newm.Start)
							{
								inm = i;
								startSrhIdx = i;
								break;
							}
						}
						if (inm < 0)
						{
							timelineMarkers.Add(newm);
						}
						else
						{
							timelineMarkers.Insert(inm, newm);
						}
					}

					timelineMarkers.SupressNotification = false;

					/* notification */
					if (!stamped.IsNullOrEmpty())
					{
						/* notify update */
						this.OnVideoError_Vectorscope_ErrorsChanged(new()
						{
							added = stamped,
						});
					}
				}



			});
		}

		/* ************************************ */
		public string Get_VideoError_Waveforms_Export_FileName(AssetPackage currentAssetPackage)
		{
			// Returns null when no asset is loaded. Otherwise it returns the asset file name
			// without its extension plus a suffix, so "clip01.mov" becomes
			// "clip01_waveforms_errors".
			if (currentAssetPackage == null)
				return null;
			string fileName = $"{System.IO.Path.GetFileNameWithoutExtension(currentAssetPackage.availableOpenFilePath)}_waveforms_errors";
			return fileName;
		}

		/// <summary>
		/// Result of the content builders: content holds the whole CSV text, and fileExtension
		/// defaults to ".csv".
		/// </summary>
		public class ExportErrorsContentData
		{
			public StringBuilder content;
			public string fileExtension = ".csv";
		}
		/* Get_VideoError_Waveforms_Export_FileContent 
		 */
		public ExportErrorsContentData Get_VideoError_Waveforms_Export_FileContent()
		{
			// Always returns a header line; there is one data row per waveform marker, and no rows
			// when the collection is null or empty.
			ExportErrorsContentData exportData = new();

			StringBuilder sb = new();
			// build content
			// header
			sb.AppendLine("frame_start,frame_end,time_start,time_end,timecode_start,timecode_end,no_of_errors");
			// records
			var timelineMarkers = videoError_Waveforms_TimelineMarkers;
			// The property is read once into a local so that a concurrent null assignment cannot
			// change the collection between the check and the lock.
			if (timelineMarkers != null)
			{
				// Takes the same lock as the add task, so the export never reads the list while a
				// batch is being inserted.
				lock (timelineMarkers.lockObj)
				{
					if (!timelineMarkers.IsNullOrEmpty())
					{
						foreach (TimelineMarker item in timelineMarkers)
						{
							// Markers whose ExtData is not waveform marker data, such as those
							// created by Test, are left out of the export.
							var itemStamped = item.ExtData as VideoError_Waveforms_MarkerData;

							if (itemStamped == null)
								continue;

							// Start is converted to a frame number and rendered twice by
							// DisplayHelper, once as time and once as timecode.
							long actualStart = Convert.ToInt64(item.Start);
							string actualStartTimeToDisplay = CommonControls.Controls.MainPlayer.Timeline.Util.DisplayHelper.GetDisplayString(actualStart, AXPlayerController.PositionInfo.HighlightType.TIME);
							string actualStartTimecodeToDisplay = CommonControls.Controls.MainPlayer.Timeline.Util.DisplayHelper.GetDisplayString(actualStart, AXPlayerController.PositionInfo.HighlightType.TCR);

							long actualEnd;
							string actualEndTimeToDisplay, actualEndTimecodeToDisplay;
							// A null End means a single-frame marker, so the start values are
							// reused for the end columns.
							if (item.End == null)
							{
								actualEnd = actualStart;
								actualEndTimeToDisplay = actualStartTimeToDisplay;
								actualEndTimecodeToDisplay = actualStartTimecodeToDisplay;
							}
							else
							{
								actualEnd = Convert.ToInt64(item.End);
								actualEndTimeToDisplay = CommonControls.Controls.MainPlayer.Timeline.Util.DisplayHelper.GetDisplayString(actualEnd, AXPlayerController.PositionInfo.HighlightType.TIME);
								actualEndTimecodeToDisplay = CommonControls.Controls.MainPlayer.Timeline.Util.DisplayHelper.GetDisplayString(actualEnd, AXPlayerController.PositionInfo.HighlightType.TCR);
							}
							// The count is the sum over all error entries, which for markers built
							// by the add path is the single value read from the JSON for that
							// frame, and 0 when the list is null or empty.
							long levelErrors = 0;
							if (!itemStamped.errors.IsNullOrEmpty())
							{
								levelErrors = itemStamped.errors.Sum((err) => err.levelErrors);
							}
							// The time and timecode columns are wrapped in double quotes while the
							// numbers are not. For example, frame 120 with 3 errors yields
							// 120,120,"time","time","timecode","timecode",3.
							sb.AppendLine($"{actualStart},{actualEnd}"
								+ ",\"" + actualStartTimeToDisplay + "\",\"" + actualEndTimeToDisplay + "\""
								+ ",\"" + actualStartTimecodeToDisplay + "\",\"" + actualEndTimecodeToDisplay + "\""
								+ $",{levelErrors}");
						}
					}
				}
			}

			exportData.content = sb;
			return exportData;
		}

		/// <summary>
		/// Does nothing when no asset is loaded. Otherwise it suggests a file name derived from the
		/// asset, asks for a path and writes the CSV built by
		/// Get_VideoError_Waveforms_Export_FileContent.
		/// </summary>
		public void Export_VideoError_Waveforms()
		{
			if (axPlayerController.currentAssetPackage == null)
				return;
			string fileName = Get_VideoError_Waveforms_Export_FileName(axPlayerController.currentAssetPackage);

			// The filter offers CSV first and all files second; the suggested name carries no
			// extension.
			SaveFileDialog dlg = new()
			{
				FileName = fileName,
				Filter = "CSV (.csv)|*.csv" + "|" + "All files|*.*",
			};

			// GetValueOrDefault turns a null dialog result into false, so a cancelled or failed
			// dialog writes nothing.
			if (dlg.ShowDialogWithoutException().GetValueOrDefault())
			{
				string filePath = dlg.FileName;

				// get FPS
				var FPS = axPlayerController.FrameRate;

				// The file is overwritten (append is false) and written as UTF-8; a failure to
				// open or write it is reported in a message box instead of being thrown.
				try
				{
					using StreamWriter writer = new(filePath, false, Encoding.UTF8);

					ExportErrorsContentData content = Get_VideoError_Waveforms_Export_FileContent();

					writer.Write(content.content);
				}
				catch (Exception e)
				{
					// The message box is owned by the main window and shows the exception message
					// on a second line.
					MessageBox.Show(axPlayerController.mainWindowAsOwner, "Failed to export waveforms errors. " + Environment.NewLine + e.Message);
				}
			}
		}

		/* ************************************ */
		public string Get_VideoError_Vectorscope_Export_FileName(AssetPackage currentAssetPackage)
		{
			// Returns null without an asset; "clip01.mov" becomes "clip01_vectorscope_errors".
			if (currentAssetPackage == null)
				return null;
			string fileName = $"{System.IO.Path.GetFileNameWithoutExtension(currentAssetPackage.availableOpenFilePath)}_vectorscope_errors";
			return fileName;
		}
		/* Get_VideoError_Vectorscope_Export_FileContent 
		 */
		public ExportErrorsContentData Get_VideoError_Vectorscope_Export_FileContent()
		{
			// Builds the same columns as the waveform export, with the no_of_errors column holding
			// gamut counts.
			ExportErrorsContentData exportData = new();

			StringBuilder sb = new();
			// build content
			// header
			sb.AppendLine("frame_start,frame_end,time_start,time_end,timecode_start,timecode_end,no_of_errors");
			// records
			var timelineMarkers = videoError_Vectorscope_TimelineMarkers;
			// The collection is read once into a local, and rows are built under its lock so that
			// concurrent inserts are excluded.
			if (timelineMarkers != null)
			{
				lock (timelineMarkers.lockObj)
				{
					if (!timelineMarkers.IsNullOrEmpty())
					{
						foreach (TimelineMarker item in timelineMarkers)
						{
							// Only markers carrying vectorscope marker data are exported; any
							// other ExtData is skipped.
							var itemStamped = item.ExtData as VideoError_Vectorscope_MarkerData;

							if (itemStamped == null)
								continue;

							long actualStart = Convert.ToInt64(item.Start);
							string actualStartTimeToDisplay = CommonControls.Controls.MainPlayer.Timeline.Util.DisplayHelper.GetDisplayString(actualStart, AXPlayerController.PositionInfo.HighlightType.TIME);
							string actualStartTimecodeToDisplay = CommonControls.Controls.MainPlayer.Timeline.Util.DisplayHelper.GetDisplayString(actualStart, AXPlayerController.PositionInfo.HighlightType.TCR);

							long actualEnd;
							string actualEndTimeToDisplay, actualEndTimecodeToDisplay;
							// A null End writes the start frame, time and timecode in the end
							// columns.
							if (item.End == null)
							{
								actualEnd = actualStart;
								actualEndTimeToDisplay = actualStartTimeToDisplay;
								actualEndTimecodeToDisplay = actualStartTimecodeToDisplay;
							}
							else
							{
								actualEnd = Convert.ToInt64(item.End);
								actualEndTimeToDisplay = CommonControls.Controls.MainPlayer.Timeline.Util.DisplayHelper.GetDisplayString(actualEnd, AXPlayerController.PositionInfo.HighlightType.TIME);
								actualEndTimecodeToDisplay = CommonControls.Controls.MainPlayer.Timeline.Util.DisplayHelper.GetDisplayString(actualEnd, AXPlayerController.PositionInfo.HighlightType.TCR);
							}
							long gamutErrors = 0;
							if (!itemStamped.errors.IsNullOrEmpty())
							{
								// Sums gamutErrors over every entry; markers built by the add path
								// have exactly one entry.
								gamutErrors = itemStamped.errors.Sum((err) => err.gamutErrors);
							}
							sb.AppendLine($"{actualStart},{actualEnd}"
								+ ",\"" + actualStartTimeToDisplay + "\",\"" + actualEndTimeToDisplay + "\""
								+ ",\"" + actualStartTimecodeToDisplay + "\",\"" + actualEndTimecodeToDisplay + "\""
								+ $",{gamutErrors}");
						}
					}
				}
			}

			exportData.content = sb;
			return exportData;
		}

		/// <summary>
		/// Same flow as the waveform export, with its own suggested name and error message.
		/// </summary>
		public void Export_VideoError_Vectorscope()
		{
			if (axPlayerController.currentAssetPackage == null)
				return;
			string fileName = Get_VideoError_Vectorscope_Export_FileName(axPlayerController.currentAssetPackage);

			SaveFileDialog dlg = new()
			{
				FileName = fileName,
				Filter = "CSV (.csv)|*.csv" + "|" + "All files|*.*",
			};

			// A null or false dialog result ends the method without writing anything.
			if (dlg.ShowDialogWithoutException().GetValueOrDefault())
			{
				string filePath = dlg.FileName;

				// get FPS
				var FPS = axPlayerController.FrameRate;

				// Errors while creating or writing the file are caught and shown to the user.
				try
				{
					using StreamWriter writer = new(filePath, false, Encoding.UTF8);

					ExportErrorsContentData content = Get_VideoError_Vectorscope_Export_FileContent();

					writer.Write(content.content);
				}
				catch (Exception e)
				{
					MessageBox.Show(axPlayerController.mainWindowAsOwner, "Failed to export vectorscope errors. " + Environment.NewLine + e.Message);
				}
			}
		}
		/* ************************************ */

		public void Test()
		{
			// Appends a batch of 100 placeholder markers to the waveform collection, creating the
			// collection when none exists.
			var timelineMarkers = videoError_Waveforms_TimelineMarkers ?? new();
			if (videoError_Waveforms_TimelineMarkers == null)
			{
				videoError_Waveforms_TimelineMarkers = timelineMarkers;
				// The counter restarts only together with a new collection, so successive calls
				// continue where the last batch ended.
				idx = 0;
			}

			// The batch is built and added on a thread-pool task under the collection's lockObj,
			// and no ErrorsChanged event is raised.
			Task.Run(() =>
			{
				lock (timelineMarkers.lockObj)
				{
					// Each marker spans one frame. The first call on a fresh collection produces
					// starts 1 to 100 with ends 2 to 101, and the next call produces starts 101 to
					// 200.
					int insertionCount = 100;
					List<TimelineMarker> nMs = new();
					for (int i = 0; i < insertionCount; i++)
					{
						// idx is shared across calls and changes inside the locked task body.
						idx++;
						int st = idx;
						int ed = st + 1;
						TimelineMarker newM = new()
						{
							Start = st,
							End = ed,
						};
						nMs.Add(newM);
					}
					// The markers carry no ExtData, so both CSV exports leave them out.
					timelineMarkers.AddRange(nMs);
				}
			});
		}
		/// <summary>
		/// Running counter for Test's marker positions; it is reset to 0 whenever Test creates a
		/// new collection.
		/// </summary>
		int idx = 0;
		int idx2 = 0;
	}
}
