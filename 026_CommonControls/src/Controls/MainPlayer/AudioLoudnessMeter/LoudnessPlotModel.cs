/*
 * Builds and keeps current an OxyPlot chart of live loudness readings, with time as negative
 * seconds ending at 0 on the bottom axis and loudness on the left. Each LoudnessData property
 * marked with LoudnessPlotConfigAttribute becomes a line series, and its visibility is restored
 * from and saved to app settings. Guide lines for target loudness, true peak and dialnorm come
 * from the loudness manager and the player. Player and settings changes arrive through weak event
 * handlers and through a MonitorDependencyObject bound to the settings. A background loop redraws
 * at most once per renderPeriod milliseconds when live data has been flagged as changed, and zoom
 * and pan move the time-axis window only through this class's methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OxyPlot.Wpf;
using IXVELIO;
using IXVELIO.ProgramPattern.Threads;
using OxyPlot;
using System.Windows;
using CommonControls.Code.MainPlayer.Data;
using System.Windows.Media;
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using System.Windows.Data;
using System.ComponentModel.DataAnnotations;
using System.Reflection;
using System.ComponentModel;
using System.Threading;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using IXVELIO.DataTypeHandle;
using OxyPlot.Axes;
using IXVELIO.Object;
using OxyPlot.Series;
using CommonControls.Controls;
using IXVELIO.Events;
using OxyPlot.Annotations;
namespace CommonControls.Controls.MainPlayer.AudioLoudnessMeter
{
    /// <summary>
    /// Owns one PlotModel and one PlotController for the PlotView it is given. The constructor
    /// wires everything up, and Dispose, which also runs on application exit, stops the render loop
    /// and undoes the subscriptions.
    /// </summary>
    public class LoudnessPlotModel : ObjectWithApplyDefaultValue, IDisposable
	{
        #region Disposable Pattern

        #region Vars

		/// <summary>
		/// Set once the first Dispose(bool) call finishes, so later calls from Dispose, the exit
		/// handler or the finalizer do nothing.
		/// </summary>
		private bool disposed;

        #endregion

        

         #region Dispose

        public void Dispose()
		{
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
		}

        /// <summary>
        /// With disposing true it stops the render loop first and then removes each subscription
        /// the constructor made, including the settings bindings. With false, as from the
        /// finalizer, it only marks the object disposed and touches no other managed object.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    renderProcess.Stop();

                    var axPlayer = AXPlayerController.Instance();
                    WeakEventManager<AXPlayerController, PropertyChangedEventArgs>.RemoveHandler(axPlayer , "PropertyChanged", axPlayerController_PropertyChanged);
                    WeakEventManager<AXPlayerWrapper.Loudness, PropertyChangedEventArgs>.RemoveHandler(axPlayer.loudness, "PropertyChanged", loudness_PropertyChanged);

                    Application.Current.Exit -= Current_Exit;

                    if (plotView != null)
                    {
                        plotView.IsVisibleChanged -= PlotView_IsVisibleChanged;
                    }

                    if (seriesConfigs != null)
                    {
                        seriesConfigs.ItemPropertyChanged -= Configs_ItemPropertyChanged;
                    }

                    WeakEventManager<AudioLoudnessManager, PropertyChangedEventArgs>.RemoveHandler(AudioLoudnessManager.Instance, "PropertyChanged", alm_PropertyChanged);
                    AudioLoudnessManager.Instance.ResetLoudnessEvent -= ResetLoudness;

                    // The settings bindings are cleared before the handler is removed and the
                    // object disposed, so no later settings change reaches it.
                    if (monitorDependencyObject != null)
                    {
                        BindingOperations.ClearAllBindings(monitorDependencyObject);
                        WeakEventManager<MonitorDependencyObject, PropertyChangedEventArgs>.RemoveHandler(monitorDependencyObject, "PropertyChanged", monitorDependencyObject_PropertyChanged);
                        monitorDependencyObject.Dispose();
                    }

                    PropertyChanged -= LoudnessPlotModel_PropertyChanged;
                }

                disposed = true;
            }
        }

        /// <summary>
        /// Runs only if Dispose was never called, because Dispose suppresses finalization. It
        /// passes false so no other objects are touched from the finalizer thread.
        /// </summary>
        ~LoudnessPlotModel()
        {
            Dispose(disposing: false);
        }

        #endregion

        #endregion
        #region Vars Presentation

        /// <summary>
        /// Shared colors of the three guide lines. Each instance converts them to OxyColor in its
        /// field initializers, so changing these statics affects only instances created afterwards.
        /// </summary>
        public static Color Color_TruePeakSeries = (Color)ColorConverter.ConvertFromString("#FF956729");
        public static Color Color_TargetLoudnessSeries = (Color)ColorConverter.ConvertFromString("#FF225722");
        public static Color Color_DialnormSeries = (Color)ColorConverter.ConvertFromString("#FF802626");

        #endregion


        /// <summary>
        /// Display settings for one series, built from a LoudnessData property. FieldName is the
        /// property read for each point, RenderOrder sets drawing order, and IsSelected is the only
        /// value carried to and from app settings. Any change to an item reaches
        /// Configs_ItemPropertyChanged through the owning collection, which refreshes visibility
        /// and saves.
        /// </summary>
        public class LoudnessSeriesConfig : ObjectWithApplyDefaultValue
		{
			#region Props

			private string fieldName;
			public string FieldName
			{
				get
				{
					return fieldName;
				}
				set
				{
					// The setters return early on equal values, so they raise no redundant change
					// notice and cause no extra settings save.
					if (string.Equals(fieldName, value, StringComparison.Ordinal))
					{
						return;
					}

					fieldName = value;
					OnPropertyChanged(nameof(FieldName));
				}
			}

            private bool isSelected;
            [DefaultValue(true)]
            public bool IsSelected
            {
                get
                {
                    return isSelected;
                }
                set
                {
                    if (isSelected == value)
                    {
                        return;
                    }

                    isSelected = value;
                    OnPropertyChanged(nameof(IsSelected));
                }
            }

            private Color color;
			public Color Color
			{
				get
				{
					return color;
				}
				set
				{
                    if (EqualityComparer<Color>.Default.Equals(color, value))
                    {
                        return;
                    }

                    color = value;
					OnPropertyChanged(nameof(Color));
				}
			}

			private string title;
			public string Title
			{
				get
				{
					return title;
				}
				set
				{
					if (string.Equals(title, value, StringComparison.Ordinal))
					{
						return;
					}

					title = value;
					OnPropertyChanged(nameof(Title));
				}
			}

			private int renderOrder;
			public int RenderOrder
			{
				get
				{
					return renderOrder;
				}
				set
				{
					if (renderOrder == value)
					{
						return;
					}

					renderOrder = value;
					OnPropertyChanged(nameof(RenderOrder));
				}
			}

			/// <summary>
			/// Null or empty means the series applies to every decoder type. Otherwise the series
			/// is shown and filled only while the player's current decoder type is in this list.
			/// </summary>
			private List<AXPlayerWrapper.LoudnessDecoderType> possibleLoudnessDecoderTypes;
            public List<AXPlayerWrapper.LoudnessDecoderType> PossibleLoudnessDecoderTypes
            {
                get
                {
                    return possibleLoudnessDecoderTypes;
                }
                set
                {
                    // List does not override Equals, so this compares references: assigning a
                    // different list with the same contents still raises a change.
                    if (Object.Equals(possibleLoudnessDecoderTypes, value))
                    {
                        return;
                    }

                    possibleLoudnessDecoderTypes = value;
                    OnPropertyChanged(nameof(PossibleLoudnessDecoderTypes));
                }
            }

			#endregion
		}

        #region PropCallBack

        /// <summary>
        /// Turns app-settings values into PropertyChanged events. The constructor binds its three
        /// dependency properties to paths under AppSettingsManager, and each property-changed
        /// callback re-raises the change by name so the plot model can react through a weak
        /// handler.
        /// </summary>
        public class MonitorDependencyObject : DependencyObject, INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            #region LoudnessMinimum

            public static readonly DependencyProperty LoudnessMinimumProperty =
                DependencyProperty.Register(
                    "LoudnessMinimum",
                    typeof(double),
                    typeof(MonitorDependencyObject),
                    new FrameworkPropertyMetadata(OnLoudnessMinimumPropertyChanged));

            /// <summary>
            /// Bindings write through SetValue, not through the CLR setter, so this callback is
            /// what raises the notice when a bound settings value changes.
            /// </summary>
            private static void OnLoudnessMinimumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                var @this = d as MonitorDependencyObject;
                if (@this == null)
                {
                    return;
                }

                @this.OnPropertyChanged(nameof(LoudnessMinimum));
            }

            public double LoudnessMinimum
            {
                get { return (double)GetValue(LoudnessMinimumProperty); }
                set
                {
                    if (LoudnessMinimum == value)
                    {
                        return;
                    }
                    SetValue(LoudnessMinimumProperty, value);

                    OnPropertyChanged(nameof(LoudnessMinimum));
                }
            }

            #endregion

            #region LoudnessMaximum

            public static readonly DependencyProperty LoudnessMaximumProperty =
                DependencyProperty.Register(
                    "LoudnessMaximum",
                    typeof(double),
                    typeof(MonitorDependencyObject),
                    new FrameworkPropertyMetadata(OnLoudnessMaximumPropertyChanged));

            private static void OnLoudnessMaximumPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                var @this = d as MonitorDependencyObject;
                if (@this == null)
                {
                    return;
                }

                @this.OnPropertyChanged(nameof(LoudnessMaximum));
            }

            public double LoudnessMaximum
            {
                get { return (double)GetValue(LoudnessMaximumProperty); }
                set
                {
                    if (LoudnessMaximum == value)
                    {
                        return;
                    }
                    SetValue(LoudnessMaximumProperty, value);

                    OnPropertyChanged(nameof(LoudnessMaximum));
                }
            }

            #endregion

            #region SeriesConfigs

            public static readonly DependencyProperty SeriesConfigsProperty =
                DependencyProperty.Register(
                    "SeriesConfigs",
                    typeof(ExObservableCollection<AppSettings.LoudnessMonitor.SeriesConfig>),
                    typeof(MonitorDependencyObject),
                    new FrameworkPropertyMetadata(OnSeriesConfigsPropertyChanged));

            private static void OnSeriesConfigsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
            {
                var @this = d as MonitorDependencyObject;
                if (@this == null)
                {
                    return;
                }

                @this.OnPropertyChanged(nameof(SeriesConfigs));
                @this.AttachItemPropertyChanged();
            }

            /// <summary>
            /// Removing before adding keeps at most one handler on a collection that is attached
            /// again.
            /// </summary>
            private void AttachItemPropertyChanged()
            {
                if (SeriesConfigs != null)
                {
                    SeriesConfigs.ItemPropertyChanged -= SeriesConfigs_ItemPropertyChanged;
                    SeriesConfigs.ItemPropertyChanged += SeriesConfigs_ItemPropertyChanged;
                }
            }

            /// <summary>
            /// A change to any item inside the bound collection is reported as a change of
            /// SeriesConfigs itself, so selection edits made in settings also reach the plot model.
            /// </summary>
            private void SeriesConfigs_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                OnPropertyChanged(nameof(SeriesConfigs));
            }

            public ExObservableCollection<AppSettings.LoudnessMonitor.SeriesConfig> SeriesConfigs
            {
                get { return (ExObservableCollection<AppSettings.LoudnessMonitor.SeriesConfig>)GetValue(SeriesConfigsProperty); }
                set
                {
                    if (Object.Equals(SeriesConfigs, value))
                    {
                        return;
                    }
                    SetValue(SeriesConfigsProperty, value);

                    OnPropertyChanged(nameof(SeriesConfigs));
                }
            }

            #endregion

            /// <summary>
            /// Detaches only from the collection held now. The owner clears the bindings before
            /// calling this.
            /// </summary>
            public void Dispose()
            {
                if (SeriesConfigs != null)
                {
                    SeriesConfigs.ItemPropertyChanged -= SeriesConfigs_ItemPropertyChanged;
                }
            }

        }

        #endregion
        #region Wpf Binding

        #region PlotModel
        private PlotModel plotModel;
        public PlotModel PlotModel
        {
            get
            {
                return plotModel;
            }
            set
            {
                if (Object.Equals(plotModel, value))
                {
                    return;
                }

                plotModel = value;
                OnPropertyChanged(nameof(PlotModel));
            }
        }
        #endregion

        #region PlotController
        private PlotController plotController;
        public PlotController PlotController
        {
            get
            {
                return plotController;
            }
            set
            {
                if (Object.Equals(plotController, value))
                {
                    return;
                }

                plotController = value;
                OnPropertyChanged(nameof(PlotController));
            }
        }
        #endregion

        #region zoomValueX
        /// <summary>
        /// Horizontal zoom level, from 1 for the whole display period up to maxZoomValue; the
        /// visible span is the period divided by this value. The setter also raises the notices of
        /// the values derived from it: PanScrollSize and both zoom-enabled flags.
        /// </summary>
        private int _zoomValueX;
        public int zoomValueX
        {
            get
            {
                return _zoomValueX;
            }
            set
            {
                if (_zoomValueX == value)
                {
                    return;
                }

                _zoomValueX = value;
                OnPropertyChanged(nameof(PanScrollSize));
                OnPropertyChanged(nameof(maxZoomedEnabled));
                OnPropertyChanged(nameof(minZoomedEnabled));
                OnPropertyChanged(nameof(zoomValueX));
            }
        }
        #endregion

        #region PanScrollSize
        /// <summary>
        /// Scroll thumb size: panScrollRange divided by one less than the zoom, and 0 at zoom 1.
        /// With a 60 s period at zoom 3, panScrollRange is 40 and the size is 20.
        /// </summary>
        public double PanScrollSize
        {
            get
            {
                return zoomValueX > 1 ? panScrollRange / (zoomValueX - 1) : 0;
            }
        }
        #endregion

        #region panScrollRange
        private double _panScrollRange;
        /// <summary>
        /// Width of the scroll range in seconds, set by SetPanRange. It is 0 at zoom 1 and 40 for a
        /// 60 s period at zoom 3.
        /// </summary>
        public double panScrollRange
        {
            get
            {
                return _panScrollRange;
            }
            set
            {
                if (_panScrollRange == value)
                {
                    return;
                }

                _panScrollRange = value;
                OnPropertyChanged(nameof(PanScrollSize));
                OnPropertyChanged(nameof(panScrollRange));
            }
        }
        #endregion

        #region panScrollPosition
        /// <summary>
        /// Written by PerformZoom as panScrollRange minus the window's start second. On this scale
        /// 0 is the oldest end and panScrollRange the newest, the same scale ScrollTo reads.
        /// </summary>
        private double _panScrollPosition;
        public double panScrollPosition
        {
            get
            {
                return _panScrollPosition;
            }
            set
            {
                if (_panScrollPosition == value)
                {
                    return;
                }

                _panScrollPosition = value;
                OnPropertyChanged(nameof(panScrollPosition));
            }
        }
        #endregion

        #region maxZoomedEnabled
        /// <summary>
        /// True while one more ZoomIn step would stay within maxZoomValue.
        /// </summary>
        public bool maxZoomedEnabled
        {
            get
            {
                return zoomValueX < maxZoomValue;
            }
        }
        #endregion

        #region minZoomedEnabled
        /// <summary>
        /// False only at zoom 1, where ZoomOut would be rejected.
        /// </summary>
        public bool minZoomedEnabled
        {
            get
            {
                return zoomValueX != 1;
            }
        }
        #endregion

        #region seriesConfigs
        private ExObservableCollection<LoudnessSeriesConfig> _seriesConfigs;
        public ExObservableCollection<LoudnessSeriesConfig> seriesConfigs
        {
            get
            {
                return _seriesConfigs;
            }
            set
            {
                if (Object.Equals(_seriesConfigs, value))
                {
                    return;
                }

                _seriesConfigs = value;
                OnPropertyChanged(nameof(seriesConfigs));
            }
        }
        #endregion

        #region dataIsChanged
        private bool _dataIsChanged;
        /// <summary>
        /// Set by loudness_PropertyChanged when live data changes and cleared by the render loop,
        /// which redraws only when it finds the flag set.
        /// </summary>
        public bool dataIsChanged
        {
            get
            {
                return _dataIsChanged;
            }
            set
            {
                if (_dataIsChanged == value)
                {
                    return;
                }

                _dataIsChanged = value;
                OnPropertyChanged(nameof(dataIsChanged));
            }
        }
        #endregion

        #region plotView
        private PlotView _plotView;
        private PlotView plotView
        {
            get
            {
                return _plotView;
            }
            set
            {
                if (Object.Equals(_plotView, value))
                {
                    return;
                }

                _plotView = value;
                OnPropertyChanged(nameof(plotView));
            }
        }
        #endregion

        #region lastLiveData
        private AXPlayerWrapper.LoudnessData _lastLiveData;
        public AXPlayerWrapper.LoudnessData lastLiveData
        {
            get
            {
                return _lastLiveData;
            }
            set
            {
                if (Object.Equals(_lastLiveData, value))
                {
                    return;
                }

                _lastLiveData = value;
                OnPropertyChanged(nameof(lastLiveData));
            }
        }
        #endregion

        #region isFreezed
        private bool _isFreezed;
        /// <summary>
        /// While true, RefreshData returns without touching the points unless called from
        /// ResetLoudness. The change handler reruns InvalidateRenderProcess, which stops or resumes
        /// the loop.
        /// </summary>
        public bool isFreezed
        {
            get
            {
                return _isFreezed;
            }
            set
            {
                if (_isFreezed == value)
                {
                    return;
                }

                _isFreezed = value;
                OnPropertyChanged(nameof(isFreezed));
            }
        }
        #endregion

        #region canFreeze

        /// <summary>
        /// Both flags read the player's isLoaded on every get, so bound UI sees a new value only
        /// after a change notice; the player handler raises that notice for canFreeze.
        /// </summary>
        public bool canFreeze
        {
            get
            {
                var axPlayerController = AXPlayerController.Instance();
                return axPlayerController.isLoaded;
            }
        }
        #endregion

        #region canReset

        public bool canReset
        {
            get
            {
                var axPlayerController = AXPlayerController.Instance();
                return axPlayerController.isLoaded;
            }
        }

		#endregion

		#region monitorDependencyObject

		private MonitorDependencyObject _monitorDependencyObject;

		private MonitorDependencyObject monitorDependencyObject
		{
			get
			{
				return _monitorDependencyObject;
			}
			set
			{
				if (Object.Equals(_monitorDependencyObject, value))
				{
					return;
				}

				_monitorDependencyObject = value;
				OnPropertyChanged(nameof(monitorDependencyObject));
			}
		}

		#endregion

		#endregion
		#region Vars

		private OxyColor TruePeakSeriesColor = Color_TruePeakSeries.ToOxyColor();
        private OxyColor TargetLoudnessSeriesColor = Color_TargetLoudnessSeries.ToOxyColor();
        private OxyColor DialnormSeriesColor = Color_DialnormSeries.ToOxyColor();
        /// <summary>
        /// Minimum time in milliseconds between redraws started by the render loop.
        /// </summary>
        public double renderPeriod = 500; //ms
        /// <summary>
        /// Each Pan call moves the window by panFactorX / 10 seconds, which is 0.2 s.
        /// </summary>
        private double panFactorX = 2;
        /// <summary>
        /// Upper bound for zoomValueX, checked in PerformZoom and in maxZoomedEnabled.
        /// </summary>
        private int maxZoomValue = 10;
        /// <summary>
        /// Seconds added to the start of a centred window. ScrollTo keeps it within plus or minus
        /// that window's start offset, and larger values show older data.
        /// </summary>
        private double panXValue;
        private const int zoomFactorX = 1;
        private const double zoomToSecs = 1d;

        #endregion


        #region Constructor

        /// <summary>
        /// Order matters here. The series configs must exist before the plot is built, and both
        /// axes must exist before InitPlotFromSeriesConfigs because the guide lines read
        /// timeAxis.Maximum. The render loop starts only after all subscriptions are in place.
        /// </summary>
        public LoudnessPlotModel(PlotView inPlotView)
        {
            zoomValueX = 1;

            plotView = inPlotView;
            var settingsDataType = AppSettingsManager.Instance.data.loudnessMonitor.GetType();
            // Read by reflection from the Range attribute on the setting, then negated. It is the
            // left x of every horizontal guide line.
            totalDisplayPeriodMinimum = Convert.ToDouble(settingsDataType.GetProperty(nameof(AppSettings.LoudnessMonitor.totalDisplayPeriod)).GetCustomAttribute<RangeAttribute>().Maximum) * -1; /// totalDisplayPeriodMinimum 을 totalDisplayPeriodMaximum 과 반대로 설정함
            this.loudnessMaximum = Convert.ToDouble(settingsDataType.GetProperty(nameof(AppSettings.LoudnessMonitor.loudnessMaximum)).GetCustomAttribute<RangeAttribute>().Maximum);

            // PlotRender is the loop body. It is started and stopped later by visibility, play
            // state and freeze changes.
            renderProcess = new ThreadProcess(PlotRender);

            {
                var settings = new ExObservableCollection<LoudnessSeriesConfig>();
                var loudnessData = new AXPlayerWrapper.LoudnessData();
                // One config is made per LoudnessData property carrying
                // LoudnessPlotConfigAttribute; properties without it are never plotted. The
                // decoder-type attribute is optional, and leaving it off lets the series show for
                // every decoder.
                foreach (PropertyInfo propInfo in typeof(AXPlayerWrapper.LoudnessData).GetProperties())
                {
                    var attr = propInfo.GetCustomAttribute<LoudnessPlotConfigAttribute>();
                    if (attr != null)
                    {
                        var config = new LoudnessSeriesConfig()
                        {
                            FieldName = propInfo.Name,
                            Color = attr.Color,
                            Title = attr.Title,
                            RenderOrder = attr.RenderOrder,
                        };

                        var possibleLoudnessDecoderTypesAttr = propInfo.GetCustomAttribute<LoudnessPlotConfigPossibleLoudnessDecoderTypesAttribute>();
                        if (possibleLoudnessDecoderTypesAttr != null)
                        {
                            config.PossibleLoudnessDecoderTypes = possibleLoudnessDecoderTypesAttr.PossibleLoudnessDecoderTypes;
                        }

                        settings.Add(config);
                    }
                }
                // Subscribing before the collection is stored means the selection load below
                // already goes through Configs_ItemPropertyChanged. That handler returns early in
                // RefreshSeriesConfigs because PlotModel is still null, so those item changes
                // neither touch series nor save.
                settings.ItemPropertyChanged -= Configs_ItemPropertyChanged;
                settings.ItemPropertyChanged += Configs_ItemPropertyChanged;
                seriesConfigs = settings;
                LoadSeriesConfigsFromAppSettings();
            }

            var plotModel = new PlotModel();
            plotModel.IsLegendVisible = false;

            object res;
            // Theme colors are taken from application resources when present, and a missing key
            // leaves OxyPlot's default. A resource that is not a Color would throw at the cast.
            res = Application.Current.TryFindResource(OxyPlotStyle.ResourceKeys.PlotAreaBorderColor);
            if (res != null)
            {
                plotModel.PlotAreaBorderColor = ((Color)res).ToOxyColor();
            }
            res = Application.Current.TryFindResource(OxyPlotStyle.ResourceKeys.PlotAreaBackgroundColor);
            if (res != null)
            {
                plotModel.PlotAreaBackground = ((Color)res).ToOxyColor();
            }
            res = Application.Current.TryFindResource(SystemColors.ControlTextColorKey);
            if (res != null)
            {
                plotModel.TextColor = ((Color)res).ToOxyColor();
            }

            OxyColor? ticklineColor = null;
            res = Application.Current.TryFindResource(OxyPlotStyle.ResourceKeys.AxisTicklineColor);
            if (res != null)
            {
                ticklineColor = ((Color)res).ToOxyColor();
            }
            res = Application.Current.TryFindResource(OxyPlotStyle.ResourceKeys.MajorGridlineColor);
            if (res != null)
            {
                var color = ((Color)res).ToOxyColor();
            }
            OxyColor? extraGridlineColor = null;
            res = Application.Current.TryFindResource(ResourceKeys.TargetLoudnessGridlineColor);
            if (res != null)
            {
                extraGridlineColor = ((Color)res).ToOxyColor();
            }

            #region AudioMonitor4k.DesignWindow.LoudnessPanel.LoudnessConfigX.axisX
            {
                #region axis : Time
                // Time runs in negative seconds, with 0 as the newest reading. RefreshTimeAxis
                // replaces these bounds, and setting the absolute bounds equal to the shown ones
                // keeps the view from moving past them.
                timeAxis = new LinearAxis()
                {
                    Position = AxisPosition.Bottom,

                    Maximum = 0,
                    AbsoluteMaximum = 0,

                    LabelFormatter = TimeLabelFormatter,
                };
                if (ticklineColor != null)
                {
                    timeAxis.TicklineColor = ticklineColor.Value;
                }
                plotModel.Axes.Add(timeAxis);
                #endregion

                #region axis : Loudness
                // The bounds -70 to 0 are starting values only; RefreshLoudnessAxis replaces them
                // with the settings values. Major gridlines are transparent, so only the extra
                // gridlines get a visible color.
                loudnessAxis = new LoudnessAxis()
                {
                    Position = AxisPosition.Left,

                    Maximum = 0,
                    AbsoluteMaximum = 0,

                    Minimum = -70,
                    AbsoluteMinimum = -70,

                    MajorGridlineStyle = LineStyle.Solid,
                    MajorGridlineColor = OxyColors.Transparent,
                };
                if (ticklineColor != null)
                {
                    loudnessAxis.TicklineColor = ticklineColor.Value;
                }
                if (extraGridlineColor != null)
                {
                    loudnessAxis.ExtraGridlineColor = extraGridlineColor.Value;
                }
                plotModel.Axes.Add(loudnessAxis);
                #endregion
            }
            #endregion

            this.PlotModel = plotModel;

            InitPlotFromSeriesConfigs();

            var plotController = new PlotController();
            // All default OxyPlot mouse and key bindings are removed, and only left-button
            // tracking is added back. The user therefore cannot pan or zoom the chart directly;
            // ZoomIn, ZoomOut, Pan and ScrollTo are the only ways to move the window.
            plotController.UnbindAll();
            plotController.BindMouseDown(OxyMouseButton.Left, PlotCommands.Track);
            this.PlotController = plotController;

            #region init Axes

            RefreshTimeAxis();
            RefreshLoudnessAxis();

            #endregion

            #region Subscribe to source event

            var axPlayer = AXPlayerController.Instance();
            // Dispose removes these through WeakEventManager with the same handler methods, so the
            // singletons keep no strong reference to this instance.
            ExWeakEventManagerHelper.RemoveAndAddHandler<AXPlayerController, PropertyChangedEventArgs>(
                axPlayer,
                "PropertyChanged",
                axPlayerController_PropertyChanged);

            ExWeakEventManagerHelper.RemoveAndAddHandler<AXPlayerWrapper.Loudness, PropertyChangedEventArgs>(
                axPlayer.loudness,
                "PropertyChanged",
                loudness_PropertyChanged);
            #endregion

            #region Subscribe to self event
            // The Exit subscription is posted to the UI dispatcher rather than run here, so it
            // takes effect only once the dispatcher processes it. Removing first keeps a single
            // handler.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                Application.Current.Exit -= Current_Exit;
                Application.Current.Exit += Current_Exit;
            }));

            // Hiding the view stops the render loop and showing it resumes the loop, whatever the
            // play state.
            plotView.IsVisibleChanged -= PlotView_IsVisibleChanged;
            plotView.IsVisibleChanged += PlotView_IsVisibleChanged;
            #endregion

            #region AudioLoudnessManager

            var alm = AudioLoudnessManager.Instance;
            ExWeakEventManagerHelper.RemoveAndAddHandler<AudioLoudnessManager, PropertyChangedEventArgs>(alm, "PropertyChanged", alm_PropertyChanged);

            // Invoke runs synchronously on the UI thread, so monitorDependencyObject exists, owned
            // by that thread, before the weak handler below is attached to it.
            Application.Current.Dispatcher.Invoke(() =>
            {
                monitorDependencyObject = new MonitorDependencyObject();
                var axSettings = AppSettingsManager.Instance;

                var binding = new Binding
                {
                    Source = axSettings,
                    Path = new PropertyPath("data.loudnessMonitor.loudnessMinimum"),
                };
                BindingOperations.SetBinding(
                    monitorDependencyObject,
                    MonitorDependencyObject.LoudnessMinimumProperty,
                    binding);

                binding = new Binding
                {
                    Source = axSettings,
                    Path = new PropertyPath("data.loudnessMonitor.loudnessMaximum"),
                };
                BindingOperations.SetBinding(
                    monitorDependencyObject,
                    MonitorDependencyObject.LoudnessMaximumProperty,
                    binding);

                binding = new Binding
                {
                    Source = axSettings,
                    Path = new PropertyPath("data.loudnessMonitor.seriesConfigs"),
                };
                BindingOperations.SetBinding(
                    monitorDependencyObject,
                    MonitorDependencyObject.SeriesConfigsProperty,
                    binding);
            });

            // From here on, settings edits to the loudness bounds refresh the axis, and edits to
            // the series list reload the selections.
            ExWeakEventManagerHelper.RemoveAndAddHandler<MonitorDependencyObject, PropertyChangedEventArgs>(monitorDependencyObject, "PropertyChanged", monitorDependencyObject_PropertyChanged);

            #endregion

            PropertyChanged -= LoudnessPlotModel_PropertyChanged;
            PropertyChanged += LoudnessPlotModel_PropertyChanged;

            // Starts the loop whatever the play state. The next asset or play-state change routes
            // through InvalidateRenderProcess.
            renderProcess.StartOrResume();

            // A plain strong subscription, unlike the weak ones above; Dispose removes it.
            alm.ResetLoudnessEvent += ResetLoudness;
        }
        #endregion
        #region Private Fields
        private ThreadProcess renderProcess;

        private LinearAxis timeAxis;

        private LoudnessAxis loudnessAxis;

        private AreaSeries targetLoudnessSafeAreaSeries;
        private LineSeries truePeakSafeAreaSeries;
        private LineSeries dialnormSeries;
        private double totalDisplayPeriodMinimum;
        private double loudnessMaximum;

        #endregion

        /// <summary>
        /// Rounds (period in seconds minus 1) up to a whole number of one-second segments. A 60000
        /// ms period gives 59, and 10500 ms gives 10.
        /// </summary>
        private double CalculateMaxZoom(double totalDisplayPeriod)
        {
            double defaultSegmentLengthSec = 1;
            double zoomvalX = Math.Ceiling((totalDisplayPeriod / 1000 - 1) / defaultSegmentLengthSec);   // totalDisplayPeriod 을 초단위로 바꾸고 1초씩 조각냄
            if (zoomvalX % 1 > 0)
            {
                zoomvalX += (1 - zoomvalX % 1);
            }
            return zoomvalX;
        }

		#region Reset
		/// <summary>
		/// Lets ResetLoudnessEvent from AudioLoudnessManager run the same reset as the public
		/// Reset.
		/// </summary>
		private void ResetLoudness(object sender, EventArgs e)
        {
            ResetLoudness();
        }
        #endregion

        #region Global Callback

        /// <summary>
        /// Appends an s to the default string form of the seconds value, so -30 is labelled -30s.
        /// </summary>
        private static string TimeLabelFormatter(double d)
        {
            return d.ToString() + 's';
        }

        #endregion

        #region Callbacks
        /// <summary>
        /// Reacts to this object's own isFreezed change. Freezing stops the loop, and unfreezing
        /// resumes it when an asset is loaded and playing.
        /// </summary>
        private void LoudnessPlotModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(isFreezed))
            {
                InvalidateRenderProcess();
            }
        }

        #region source event callback

        /// <summary>
        /// Asset and play-state changes decide whether the loop runs. A new live fetch redraws at
        /// once, outside the renderPeriod cadence, and still respects the freeze.
        /// </summary>
        private void axPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var axPlayer = AXPlayerController.Instance();

            if (e.PropertyName == nameof(AXPlayerController.currentAssetPackage) || e.PropertyName == nameof(AXPlayerController.playState))
            {
                InvalidateRenderProcess();
            }
            else if (e.PropertyName == nameof(AXPlayerController.isLoaded))
            {
                OnPropertyChanged("canFreeze");
            }
            else if (e.PropertyName == nameof(AXPlayerController.dialnorm))
            {
                RefreshDialnorm();
            }
            else if (e.PropertyName == nameof(AXPlayerController.loudnessLiveLastFetched))
            {
                RefreshData();
            }
        }

        #endregion

        private void PlotView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                renderProcess.StartOrResume();
            }
            else
            {
                renderProcess.Stop();
            }
        }

        /// <summary>
        /// Disposes on application exit, so the render loop and the handlers are gone before
        /// shutdown.
        /// </summary>
        private void Current_Exit(object sender, ExitEventArgs e)
        {
            Dispose();
        }

        /// <summary>
        /// A change to any property of any config, not only IsSelected, refreshes visibility and
        /// saves.
        /// </summary>
        private void Configs_ItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            RefreshSeriesConfigs(true);
        }

        /// <summary>
        /// A new total display period resets zoom and pan to the whole window before rebuilding the
        /// axis. New loudness parameters or a new profile redraw the target and true-peak lines.
        /// </summary>
        private void alm_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var alm = AudioLoudnessManager.Instance;

            if (e.PropertyName == nameof(AudioLoudnessManager.totalDisplayPeriod))
            {
                zoomValueX = 1;
                panXValue = 0;
                RefreshTimeAxis();
            }
            else if (e.PropertyName == nameof(AudioLoudnessManager.currentLoudnessParameters) || e.PropertyName == nameof(AudioLoudnessManager.currentEntireLoudnessProfile))
            {
                RefreshSafeAreas();
            }
        }

        /// <summary>
        /// Changed bounds rebuild the axis. A changed series list reloads the selections from
        /// settings and refreshes, and that refresh writes them back.
        /// </summary>
        private void monitorDependencyObject_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(MonitorDependencyObject.LoudnessMinimum) || e.PropertyName == nameof(MonitorDependencyObject.LoudnessMaximum))
            {
                RefreshLoudnessAxis();
            }
            else if (e.PropertyName == nameof(MonitorDependencyObject.SeriesConfigs))
            {
                LoadSeriesConfigsFromAppSettingsAndRefresh();
            }
        }

        /// <summary>
        /// Only flags the change; the render loop redraws on its next period, so a burst of live
        /// updates costs one rebuild.
        /// </summary>
        private void loudness_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var axPlayer = AXPlayerController.Instance();
            var loudness = axPlayer.loudness;

            if (e.PropertyName == nameof(AXPlayerWrapper.Loudness.live))
            {
                dataIsChanged = true;
            }
        }
        #endregion

        #region Methods
        #region SeriesConfigs

        /// <summary>
        /// Rebuilds every series. The target band and the true-peak line are added before the data
        /// series so data draws on top of them. Clearing first also drops the dialnorm series,
        /// which RefreshDialnorm adds back at index 0.
        /// </summary>
        private void InitPlotFromSeriesConfigs()
        {
            PlotModel.Series.Clear();
            var axPlayer = AXPlayerController.Instance();
            var loudnessPropInfoRefType = typeof(AXPlayerWrapper.LoudnessData);

            // OrderBy is stable, so configs with equal RenderOrder keep the order in which
            // reflection listed their properties.
            var orderedSeriesConfigs = seriesConfigs.OrderBy(sc => sc.RenderOrder);

            #region AudioMonitor4k.DesignWindow.LoudnessPanel.LoudnessConfigX.SeriesX

            #region series : TargetLoudness safe area
            // The band lies between the upper-limit points and ConstantY2, which RefreshSafeAreas
            // sets to the lower limit. The transparent Fill leaves only the dotted edges visible.
            targetLoudnessSafeAreaSeries = new AreaSeries()
            {
                Selectable = false,
                CanTrackerInterpolatePoints = false,
                LineStyle = LineStyle.Dot,
                Color = this.TargetLoudnessSeriesColor,
                Fill = OxyColors.Transparent,
                Color2 = this.TargetLoudnessSeriesColor,
                TrackerKey = nameof(targetLoudnessSafeAreaSeries),
            };
            PlotModel.Series.Add(targetLoudnessSafeAreaSeries);
            #endregion

            #region series : TruePeak safe area
            truePeakSafeAreaSeries = new LineSeries()
            {
                Selectable = false,
                CanTrackerInterpolatePoints = false,
                LineStyle = LineStyle.Dot,
                Color = this.TruePeakSeriesColor,
                TrackerKey = nameof(truePeakSafeAreaSeries),
            };
            PlotModel.Series.Add(truePeakSafeAreaSeries);
            #endregion

            #region series : Dialnorm
            // Not added to the plot here. RefreshDialnorm inserts it only while the player reports
            // a dialnorm value.
            dialnormSeries = new LineSeries()
            {
                Selectable = false,
                CanTrackerInterpolatePoints = false,
                LineStyle = LineStyle.Dot,
                Color = this.DialnormSeriesColor,
                TrackerKey = nameof(dialnormSeries),
            };
            #endregion

            foreach (var seriesConfig in orderedSeriesConfigs)
            {
                // The tag marks this as a data series, since RefreshData and RefreshSeriesConfigs
                // act only on tagged series. propertyInfo is how each point's value is read from a
                // LoudnessData entry.
                var tag = new SeriesTag()
                {
                    propertyInfo = loudnessPropInfoRefType.GetProperty(seriesConfig.FieldName),
                    config = seriesConfig,
                };

                var series = new LineSeries()
                {
                    LineStyle = LineStyle.Solid,
                    Color = seriesConfig.Color.ToOxyColor(),
                    Tag = tag,
                    Title = seriesConfig.Title,
                    TrackerKey = seriesConfig.FieldName,
                };

                PlotModel.Series.Add(series);
            }
            #endregion

            // Passing false applies visibility without writing the selections back to settings.
            RefreshSeriesConfigs(false);
            RefreshSafeAreas();
            RefreshDialnorm();
        }

        /// <summary>
        /// Applies each config's selection to its series, limited by decoder type. A series whose
        /// PossibleLoudnessDecoderTypes excludes the current type is emptied and hidden even when
        /// selected. When SaveToAppSettings is true, the selections are then written back.
        /// </summary>
        private void RefreshSeriesConfigs(bool SaveToAppSettings = true)
        {
            if (PlotModel == null)
            {
                return;
            }

            var axPlayer = AXPlayerController.Instance();
            AXPlayerWrapper.LoudnessDecoderType currentLoudnessDecoderType;
            // If the player cannot report a decoder type, the method returns before changing
            // visibility or saving.
            try
            {
                currentLoudnessDecoderType = axPlayer.loudnessDecoderType;
            }
            catch (Exception)
            {
                return;
            }

            foreach (var series in PlotModel.Series)
            {
                var seriesTag = series.Tag as SeriesTag;
                if (seriesTag != null)
                {
                    if (seriesTag.config.PossibleLoudnessDecoderTypes.IsNullOrEmpty())
                    {
                        series.IsVisible = seriesTag.config.IsSelected;
                    }
                    else if (seriesTag.config.PossibleLoudnessDecoderTypes.Contains(currentLoudnessDecoderType))
                    {
                        series.IsVisible = seriesTag.config.IsSelected;
                    }
                    else
                    {
                        ((LineSeries)series).Points.Clear();
                        series.IsVisible = false;
                    }
                }
            }
            // updateData is false because only visibility changed, so OxyPlot need not re-read
            // point data.
            PlotModel.InvalidatePlot(updateData: false);

            if (SaveToAppSettings)
            {
                SaveSeriesConfigsToAppSettings();
            }
        }

        private void LoadSeriesConfigsFromAppSettingsAndRefresh()
        {
            LoadSeriesConfigsFromAppSettings();
            RefreshSeriesConfigs();
        }

        /// <summary>
        /// Copies only IsSelected from settings, matching FieldName after trimming and ignoring
        /// case. Settings entries with blank names are skipped, the first match wins, and configs
        /// with no match keep their value. When settings hold no list yet, the current selections
        /// are saved first and then read back.
        /// </summary>
        private void LoadSeriesConfigsFromAppSettings()
        {
            var settings = AppSettingsManager.Instance.data.loudnessMonitor;

            var seriesConfigsFromAppSettings = settings.seriesConfigs;
            if (seriesConfigsFromAppSettings == null)
            {
                SaveSeriesConfigsToAppSettings();
                seriesConfigsFromAppSettings = settings.seriesConfigs;
            }

            if (seriesConfigsFromAppSettings != null)
            {
                foreach (var seriesConfig in seriesConfigs)
                {
                    var seriesConfigFromAppSettings = seriesConfigsFromAppSettings.FirstOrDefault(ac => !ac.FieldName.IsNullOrEmpty(true) && string.Equals(ac.FieldName.Trim(), seriesConfig.FieldName.Trim(), StringComparison.OrdinalIgnoreCase));
                    if (seriesConfigFromAppSettings != null)
                    {
                        seriesConfig.IsSelected = seriesConfigFromAppSettings.IsSelected;
                    }
                }
            }
        }

        /// <summary>
        /// Writes a fresh collection holding the FieldName and IsSelected of every config,
        /// replacing the settings list and saving. The monitor handler is detached around the
        /// write, so the SeriesConfigs change it causes does not start another load, refresh and
        /// save.
        /// </summary>
        private void SaveSeriesConfigsToAppSettings()
        {
            var newSeriesConfigs = new ExObservableCollection<AppSettings.LoudnessMonitor.SeriesConfig>();
            foreach (var seriesConfig in seriesConfigs)
            {
                var newSeriesConfigFromAppSettings = new AppSettings.LoudnessMonitor.SeriesConfig();
                newSeriesConfigFromAppSettings.FieldName = seriesConfig.FieldName;
                newSeriesConfigFromAppSettings.IsSelected = seriesConfig.IsSelected;
                newSeriesConfigs.Add(newSeriesConfigFromAppSettings);
            }

            var settings = AppSettingsManager.Instance.data;
            if (monitorDependencyObject != null)
            {
                WeakEventManager<MonitorDependencyObject, PropertyChangedEventArgs>.RemoveHandler(monitorDependencyObject, "PropertyChanged", monitorDependencyObject_PropertyChanged);
            }
            settings.loudnessMonitor.seriesConfigs = newSeriesConfigs;
            settings.Save();
            if (monitorDependencyObject != null)
            {
                WeakEventManager<MonitorDependencyObject, PropertyChangedEventArgs>.AddHandler(monitorDependencyObject, "PropertyChanged", monitorDependencyObject_PropertyChanged);
            }
        }

        #endregion

        #region Refresh - axis

        /// <summary>
        /// Computes the visible window in seconds before now: span = period / zoom, start = (period
        /// - span) / 2 + panXValue, shown from -end to -start. For a 60000 ms period at zoom 3 with
        /// no pan, span is 20 and start is 20, so the axis shows -40 to -20; at zoom 1 it shows -60
        /// to 0.
        /// </summary>
        private void RefreshTimeAxis()
        {
            var alm = AudioLoudnessManager.Instance;

            // A zoom of 0 would divide by zero in the span, so it is taken as 1.
            if (zoomValueX == 0)
            {
                zoomValueX = 1;
            }

            double totalDisplayPeriodInSec_Neg = -1 * alm.totalDisplayPeriod / 1000;  /// asc to desc
            double axisSpan_Whole = alm.totalDisplayPeriod / 1000 / zoomValueX;

            double startSec = (alm.totalDisplayPeriod / 1000 - axisSpan_Whole) / 2 + panXValue;
            double endSec = startSec + axisSpan_Whole;

            timeAxis.Minimum = -endSec;
            timeAxis.AbsoluteMinimum = -endSec;
            timeAxis.Maximum = -startSec;
            timeAxis.AbsoluteMaximum = -startSec;
            PlotModel.InvalidatePlot(updateData: false);
        }

        /// <summary>
        /// Reads both bounds from settings each time, so a change to one bound redraws with the
        /// other's current value.
        /// </summary>
        private void RefreshLoudnessAxis()
        {
            var settings = AppSettingsManager.Instance.data.loudnessMonitor;

            double loudnessMinimum = settings.loudnessMinimum;
            loudnessAxis.Minimum = loudnessMinimum;
            loudnessAxis.AbsoluteMinimum = loudnessMinimum;

            double loudnessMaximum = settings.loudnessMaximum;
            loudnessAxis.Maximum = loudnessMaximum;
            loudnessAxis.AbsoluteMaximum = loudnessMaximum;

            PlotModel.InvalidatePlot(updateData: false);
        }

        #endregion

        #region Refresh - series

        /// <summary>
        /// Rebuilds the target-loudness band and the true-peak line as horizontal lines from
        /// totalDisplayPeriodMinimum to the time-axis maximum current at the call. With no loudness
        /// parameters, both stay empty.
        /// </summary>
        private void RefreshSafeAreas()
        {
            var alm = AudioLoudnessManager.Instance;

            var loudnessParameters = alm.currentLoudnessParameters;

            targetLoudnessSafeAreaSeries.Points.Clear();
            truePeakSafeAreaSeries.Points.Clear();
            if (loudnessParameters != null)
            {
                var targetLoudnessUpperLimit = loudnessParameters.targetLoudnessUpperLimit;
                var targetLoudnessLowerLimit = loudnessParameters.targetLoudnessLowerLimit;
                var truePeakThreshold = loudnessParameters.truePeakThreshold;

                // Two points at the same y make a horizontal line. For the band, ConstantY2
                // supplies the lower edge, so the area spans from the lower to the upper limit.
                targetLoudnessSafeAreaSeries.Points.Add(new DataPoint(totalDisplayPeriodMinimum, targetLoudnessUpperLimit));
                targetLoudnessSafeAreaSeries.Points.Add(new DataPoint(timeAxis.Maximum, targetLoudnessUpperLimit));
                targetLoudnessSafeAreaSeries.ConstantY2 = targetLoudnessLowerLimit;

                truePeakSafeAreaSeries.Points.Add(new DataPoint(totalDisplayPeriodMinimum, truePeakThreshold));
                truePeakSafeAreaSeries.Points.Add(new DataPoint(timeAxis.Maximum, truePeakThreshold));
            }

            PlotModel.InvalidatePlot(updateData: true);
        }

        private void RefreshDialnorm()
        {
            var axPlayer = AXPlayerController.Instance();

            // Removing first keeps the series from being added twice. It is put back at index 0
            // only when a dialnorm value exists, and otherwise stays off the plot.
            PlotModel.Series.Remove(dialnormSeries);
            if (axPlayer.dialnorm != null)
            {
                PlotModel.Series.Insert(0, dialnormSeries); // back rendering

                dialnormSeries.Points.Clear();
                var settings = AppSettingsManager.Instance.data.loudnessMonitor;
                var value = axPlayer.dialnorm.Value;
                dialnormSeries.Points.Add(new DataPoint(totalDisplayPeriodMinimum, value));
                dialnormSeries.Points.Add(new DataPoint(timeAxis.Maximum, value));
            }

            PlotModel.InvalidatePlot(updateData: true);
        }
        #endregion

        #region Refresh - render

        /// <summary>
        /// Stops the loop and draws once when there is no asset, playback has stopped or the view
        /// is frozen; that single RefreshData does nothing while frozen. Losing the asset also
        /// clears the freeze, so a new asset starts unfrozen. Otherwise the loop resumes.
        /// </summary>
        private void InvalidateRenderProcess()
        {
            var axPlayer = AXPlayerController.Instance();

            if (axPlayer.currentAssetPackage == null || !axPlayer.isPlaying || isFreezed)
            {
                if (axPlayer.currentAssetPackage == null) // 재생할 파일이 없어서 render 를 중단한 경우
                {
                    isFreezed = false;
                }

                renderProcess.Stop();
                RefreshData();
            }
            else
            {
                renderProcess.StartOrResume();
            }
        }

        /// <summary>
        /// Polls every 10 ms, and once more than renderPeriod ms have passed, redraws if
        /// dataIsChanged was set; the flag is cleared each period either way. A cancelled token
        /// ends the loop through the exception ThrowIfCancellationRequested throws.
        /// </summary>
        private void PlotRender(CancellationToken cancelToken)
        {
            DateTime lastUpdatedAt = DateTime.Now;
            while (true)
            {
                cancelToken.ThrowIfCancellationRequested();

                if (DateTime.Now.Subtract(lastUpdatedAt).TotalMilliseconds > renderPeriod)
                {
                    lastUpdatedAt = DateTime.Now;
                    if (dataIsChanged)
                    {
                        RefreshData();
                    }
                    dataIsChanged = false;
                }

                Thread.Sleep(10);
            }
        }

		#endregion

		/// <summary>
		/// Rebuilds every data series from the player's full live list. ignoreFreeze lets
		/// ResetLoudness redraw the cleared data while frozen.
		/// </summary>
		private void RefreshData(bool ignoreFreeze = false)
        {
            if (!ignoreFreeze && isFreezed)
            {
                return;
            }

            var axPlayer = AXPlayerController.Instance();

            var decoderType = axPlayer.loudnessDecoderType;

            var datas = axPlayer.loudness.live.datas;

            var alm = AudioLoudnessManager.Instance;
            var countOfDatas = datas.Count;

            // OxyPlot also takes PlotModel.SyncRoot while updating and rendering, so this lock
            // keeps the view from reading point lists mid-rebuild. The method runs on the render
            // thread as well as from event handlers.
            lock (PlotModel.SyncRoot)
            {
                // The query is lazy, so it re-filters PlotModel.Series each time it is enumerated
                // inside the lock.
                var seriesWithTags = PlotModel.Series.Where(serie => serie.Tag != null);
                foreach (var series in seriesWithTags)
                {
                    ((DataPointSeries)series).Points.Clear();
                }

                for (int ii = 0; ii < countOfDatas; ii++)
                {
                    // Entries are oldest first. Entry ii sits (count - 1 - ii) reading periods
                    // before now, divided by 1000 and negated; with three entries and a
                    // readingPeriod of 1000, x is -2, -1 and 0.
                    var secOfData = (countOfDatas - 1 - ii) * alm.readingPeriod;
                    secOfData = -1 * secOfData / 1000;

                    var data = datas[ii];
                    foreach (var series in seriesWithTags)
                    {
                        var lineSeries = (LineSeries)series;
                        var tag = series.Tag as SeriesTag;
                        // Applies the same decoder-type rule as RefreshSeriesConfigs, so series
                        // hidden for the current decoder stay empty.
                        if (tag.config.PossibleLoudnessDecoderTypes.IsNullOrEmpty() || tag.config.PossibleLoudnessDecoderTypes.Contains(decoderType))
                        {
                            lineSeries.Points.Add(new DataPoint(secOfData, (double)tag.propertyInfo.GetValue(data)));
                        }
                    }
                }
            }
            // Set after the lock to the newest entry, or to the default value when the list is
            // empty.
            this.lastLiveData = datas.LastOrDefault();
            PlotModel.InvalidatePlot(updateData: true);
        }

		#region ResetLoudness

		/// <summary>
		/// Asks the player to reset only when it is loaded, then clears the manager's live data and
		/// redraws ignoring the freeze, so a frozen chart also empties. It ends unfrozen, and
		/// through the isFreezed handler that lets the loop resume if playing.
		/// </summary>
		private void ResetLoudness()
        {
            var axPlayer = AXPlayerController.Instance();
            if (axPlayer.isLoaded)
            {
                axPlayer.TriggerResetLoudness();
            }

            var alm = AudioLoudnessManager.Instance;
            alm.ClearLiveData();
            this.RefreshData(true);

            isFreezed = false;
        }

		#endregion

        public void Reset()
        {
            ResetLoudness();
        }

		#region pan & zoom

		/// <summary>
		/// Returns to the whole period: zoom 1, no pan, and a pan range of 0, since a full window
		/// has no room to scroll.
		/// </summary>
		public void ResetPanAndZoom()
        {
            zoomValueX = 1;
            this.panXValue = 0;
            SetPanRange();
            RefreshTimeAxis();
        }

		#region for Zoom

		/// <summary>
		/// Returns the start second of the window shown now, from the current zoomValueX and
		/// panXValue, using the same formula as RefreshTimeAxis.
		/// </summary>
		private double calculateAnchorPos(double zoom)
		{
			var alm = AudioLoudnessManager.Instance;
			
            double axisSpan_Whole = alm.totalDisplayPeriod / 1000 / zoomValueX;
			double startSec_Whole = (alm.totalDisplayPeriod / 1000 - axisSpan_Whole) / 2 + this.panXValue;

			return startSec_Whole;
		}

        /// <summary>
        /// Keeps the window's newest edge in place while the span changes. ScrollTo receives
        /// panScrollRange minus the old start, which sets panXValue so the new start equals the old
        /// one, clamped to the new range. For a 60 s period going from zoom 1 to 2, the old start
        /// is 0 and the new range 30, so ScrollTo(30) gives panXValue -15 and the axis shows -30 to
        /// 0.
        /// </summary>
        private void PerformZoom(int prevZoom, int newZoom)
        {
            
            if ((newZoom) < 1 || newZoom > maxZoomValue)
            {
                // Invalid zoom value, do nothing
                return;
            }
            // Calculate the anchor position based on current zoom and pan values
            double anchorPos = calculateAnchorPos(prevZoom);

            // Update the zoom value
            zoomValueX = newZoom;

            // Calculate the new pan range based on the new zoom value
            SetPanRange();

            // Update the pan position and scroll to the anchor position
            panScrollPosition = panScrollRange - anchorPos;

            var alm = AudioLoudnessManager.Instance;

            // Calculate the new span of the zoomed axis
            double zoomedAxisSpan = alm.totalDisplayPeriod / 1000 / zoomValueX;
            double zoomedStartSec = (alm.totalDisplayPeriod / 1000 - zoomedAxisSpan) / 2;

            // Scroll to the anchor position after refreshing the time axis
            ScrollTo(zoomedStartSec * 2 - anchorPos);
        }

        /// <summary>
        /// Does nothing once zoomValueX already equals maxZoomValue.
        /// </summary>
        public void ZoomIn()
        {
            PerformZoom( zoomValueX, zoomValueX + 1);
        }

        /// <summary>
        /// Does nothing at zoom 1.
        /// </summary>
        public void ZoomOut()
        {
            PerformZoom(zoomValueX, zoomValueX - 1);
        }

        /// <summary>
        /// The pan range is twice the start offset of a centred window, the full distance panXValue
        /// may travel. It is 0 at zoom 1 and 30 for a 60 s period at zoom 2.
        /// </summary>
        private void SetPanRange()
        {
            var alm = AudioLoudnessManager.Instance;
            double axisSpan_Whole = alm.totalDisplayPeriod / 1000 / zoomValueX;
            double startSec_Whole = (alm.totalDisplayPeriod / 1000 - axisSpan_Whole) / 2;

            panScrollRange = startSec_Whole * 2;
        }

        /// <summary>
        /// Maps a scroll position, 0 for the oldest end and panScrollRange for the newest, to
        /// panXValue = start offset - position, clamped to plus or minus the start offset. For a 60
        /// s period at zoom 3 the offset is 20, so position 0 shows -60 to -40 and position 40
        /// shows -20 to 0.
        /// </summary>
        public void ScrollTo(double dblPosition)
        {
            var alm = AudioLoudnessManager.Instance;
            double axisSpan_Whole = alm.totalDisplayPeriod / 1000 / zoomValueX;
            double startSec_Whole = (alm.totalDisplayPeriod / 1000 - axisSpan_Whole) / 2;

            panXValue = startSec_Whole - dblPosition;
            if (panXValue < -startSec_Whole)
            {
                panXValue = -startSec_Whole;
            }
            else if (panXValue > startSec_Whole)
            {
                panXValue = startSec_Whole;
            }

            RefreshTimeAxis();
        }

        #endregion

		#region for Pan

		public enum PanDirection : int
		{
			Left,
			Right
			, Up, Down
		};

		/// <summary>
		/// At zoom 1 the start offset is 0, so neither test passes and the view stays put. Left
		/// lowers panXValue, moving both axis ends 0.2 s toward 0; Right moves them 0.2 s into the
		/// past.
		/// </summary>
		public void Pan(PanDirection direction)
        {
            var alm = AudioLoudnessManager.Instance;
            double axisSpan_Whole = alm.totalDisplayPeriod / 1000 / zoomValueX;
            double startSec_Whole = (alm.totalDisplayPeriod / 1000 - axisSpan_Whole) / 2;

            // A pan is taken while panXValue is inside ±startSec_Whole, the range ScrollTo keeps
            // it in. Each call moves the view 0.2 s (panFactorX / 10).
            if (direction == PanDirection.Left && startSec_Whole + panXValue > 0)
            {
                this.panXValue -= this.panFactorX / 10;
                RefreshTimeAxis();
            }
            else if (direction == PanDirection.Right && startSec_Whole - panXValue > 0)
            {
                this.panXValue += this.panFactorX / 10;
                RefreshTimeAxis();
            }
        }

		#endregion

		#endregion

		#endregion


		/// <summary>
		/// Attached as Tag to each data series, pairing the LoudnessData property that supplies its
		/// y values with the config that decides its visibility.
		/// </summary>
		public class SeriesTag
		{
            public PropertyInfo propertyInfo;
            public LoudnessSeriesConfig config;
        }
    }
}
