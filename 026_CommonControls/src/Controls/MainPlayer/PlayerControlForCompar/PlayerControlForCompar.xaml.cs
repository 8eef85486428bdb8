/*
 * Connects a player-control template to the comparison player controller taken from the
 * `AXPlayerController` singleton, wiring a track bar, markers, an annotation strip and a focus
 * target found by part name in `OnApplyTemplate`. Dragging the track goes through two
 * background-worker stages: `track_ValueChanged` starts a worker that waits about 10 ms, and only
 * if it is not superseded does it call `SetPositionBackgroundWorker`, which then pauses and seeks.
 * `InSearchMode` starts true, `Loaded` sets it false and the `StartSearchMode` command sets it
 * true again; while it is true, the preview mouse and key handlers stop pulling focus to
 * `PART_C_ForFocus`. When the controller reports a new `currentAssetPackage`, the track maximum is
 * rebound to `totalFrames` and `inClearTrackBarState` is set, which makes both track workers
 * ignore position changes.
 */
namespace CommonControls.Controls.MainPlayer.PlayerControlForCompar
{
    using CommonControls.Code.MainPlayer;
    using CommonControls.Code.MainPlayer.Data;
    using CommonControls.Controls.MainPlayer.Dialog.Annotations;
    using static CommonControls.Controls.MainPlayer.Markers.Markers;
    using CommonControls.Controls.Track;
    using CommonControls.Controls.TouchSlider;
    using IXVELIO.DataTypeHandle;
    using IXVELIO.Object;
    using IXVELIO.WPF.Bindings.Converters;
    using IXVELIO.WPF.Transversing;
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using System.Windows.Shapes;
    using System.Windows.Threading;
    using Xceed.Wpf.AvalonDock.Layout;

    /// <summary>
    /// Interaction logic for PlayerControlForCompar.xaml
    /// </summary>
    public partial class PlayerControlForCompar : UserControl, INotifyPropertyChanged
    {
        #region Implementation - OnPropertyChanged

        /// <summary>
        /// Raised by every property setter below through `OnPropertyChanged`, and only when a value
        /// actually changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot cause a null reference.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion Implementation ONPropertyChanged

        #region Variables

        /// <summary>
        /// Template part names that `OnApplyTemplate` looks up. A part that is absent or of another
        /// type simply leaves its field null.
        /// </summary>
        private const string PART_Track = "PART_Track";

        private const string PART_markers = "PART_markers";

        private const string PART_SP_Track = "PART_SP_Track";

        /// <summary>
        /// Also matched case-insensitively in `PlayerControl_Loaded`, so this is the one ordinary
        /// control there that stays focusable.
        /// </summary>
        private const string PART_C_ForFocus = "PART_C_ForFocus";

        private const string PART_PSI_Search = "PART_PSI_Search";

        #endregion Variables

        #region Properties

        /// <summary>
        /// Assigned once in the constructor. Its `PropertyChanged` subscription is made on that
        /// instance and is never moved to a later value.
        /// </summary>
        private AXPlayerController _axPlayerController;

        public AXPlayerController axPlayerController
        {
            get { return _axPlayerController; }
            set
            {
                if (Equals(_axPlayerController, value))
                {
                    return;
                }
                _axPlayerController = value;
                OnPropertyChanged("axPlayerController");
            }
        }

        /// <summary>
        /// True from construction until `Loaded`, and again after `StartSearchMode` runs. Only the
        /// focus handlers read it.
        /// </summary>
        private bool _InSearchMode;

        /// <summary>
        /// 是否进入了开始查询的模式
        /// </summary>
        public bool InSearchMode
        {
            get { return _InSearchMode; }
            set
            {
                if (_InSearchMode == value)
                {
                    return;
                }
                _InSearchMode = value;
                OnPropertyChanged("InSearchMode");
            }
        }

        /// <summary>
        /// Set from the template in `OnApplyTemplate`, and null until the template is applied.
        /// </summary>
        CommonControls.Controls.Track.Track _track;

        private CommonControls.Controls.Track.Track track
        {
            get { return _track; }
            set
            {
                if (Equals(_track, value))
                {
                    return;
                }
                _track = value;
                OnPropertyChanged("track");
            }
        }

        CommonControls.Controls.MainPlayer.Markers.Markers _markers;

        private CommonControls.Controls.MainPlayer.Markers.Markers markers
        {
            get { return _markers; }
            set
            {
                if (Equals(_markers, value))
                {
                    return;
                }
                _markers = value;
                OnPropertyChanged("markers");
            }
        }

        /// <summary>
        /// Null when the template has no `PART_C_ForFocus`, which is why every use checks it first.
        /// </summary>
        private System.Windows.Controls.Control _C_ForFocus;

        /// <summary>
        /// 这个用于设定默认的焦点
        /// 因为PlayerControl 里面很多控件的 Focusable 是设定为False的，容易导致没有焦点的问题出现，影响某些快捷键（Space）
        /// </summary>
        private System.Windows.Controls.Control C_ForFocus
        {
            get { return _C_ForFocus; }
            set
            {
                if (Equals(_C_ForFocus, value))
                {
                    return;
                }
                _C_ForFocus = value;
                OnPropertyChanged("C_ForFocus");
            }
        }

        #endregion Properties


        /// <summary>
        /// The seek worker. Each call to `SetPositionBackgroundWorker` replaces it, and any earlier
        /// one is only asked to cancel.
        /// </summary>
        private BackgroundWorker trackBW;
        /// <summary>
        /// The delay worker for track changes. Each new track value replaces it after requesting
        /// cancellation of the previous one.
        /// </summary>
        private BackgroundWorker trackDelayBW;
        /// <summary>
        /// Guards the swap of `trackBW`, because `SetPositionBackgroundWorker` is entered from
        /// delay workers on thread-pool threads.
        /// </summary>
        private object trackBW_lock = new object();

        #region Functions

        /// <summary>
        /// The command bindings are added before `InitializeComponent`, so commands raised from the
        /// template's controls find handlers on this control. `InSearchMode` stays true until
        /// `Loaded` clears it.
        /// </summary>
        public PlayerControlForCompar()
        {
            InSearchMode = true;
            axPlayerController = AXPlayerController.Instance().Comparison_CompareResult_OCX.Value;
            axPlayerController.PropertyChanged += axPlayerController_PropertyChanged;

            Loaded += PlayerControl_Loaded;

            CommandBindings.Add(new CommandBinding(Markers.Markers.Commands.MarkerClick, MarkerClick_Executed));
            CommandBindings.Add(new CommandBinding(Commands.StartSearchMode,
                StartSearchMode_Executed, StartSearchMode_CanExecute)
                );

            InitializeComponent();
            PreviewMouseDown += PlayerControl_PreviewMouseDown;
            PreviewKeyDown += PlayerControl_PreviewKeyDown;

        }

        #region Restore Focus

        /// <summary>
        /// Unlike the preview handlers, this ignores `InSearchMode` and always moves focus when the
        /// target exists.
        /// </summary>
        public void RestoreFocus()
        {
            if (C_ForFocus != null)
            {
                C_ForFocus.Focus();
            }
        }

        /// <summary>
        /// Runs in the tunnelling phase, before the clicked child sees the press, so focus is
        /// already on `C_ForFocus` when the child handles it.
        /// </summary>
        private void PlayerControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (InSearchMode)
            {//如果是在查询模式下，这里则不进行焦点设定（以保证PSI可以输入）
                return;
            }
            if (C_ForFocus != null)
            {
                C_ForFocus.Focus();
            }
        }

        /// <summary>
        /// Same rule as the mouse handler: outside search mode, any key press first returns focus
        /// to `C_ForFocus`, so shortcuts such as Space reach it.
        /// </summary>
        private void PlayerControl_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (InSearchMode)
            {//如果是在查询模式下，这里则不进行焦点设定（以保证PSI可以输入）
                return;
            }
            if (C_ForFocus != null)
            {
                C_ForFocus.Focus();
            }
        }
        #endregion

        #region Command implementation

        private void MarkerClick_Executed(object sender, ExecutedRoutedEventArgs e)
        {
        }

        /// <summary>
        /// Search mode is offered only while media is loaded and not stopped.
        /// `axPlayerController_PropertyChanged` forces a requery on each `playState` change, so the
        /// button updates when playback stops.
        /// </summary>
        void StartSearchMode_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = axPlayerController.isLoadedAndNotStopped;
        }

        void StartSearchMode_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            InSearchMode = true;
        }

        #endregion

        #region Events Handling

        /// <summary>
        /// Leaves search mode, titles the docking pane `LA_PlayerControls` if it exists, then
        /// strips focusability from the visual tree.
        /// </summary>
        private void PlayerControl_Loaded(object sender, RoutedEventArgs e)
        {
            InSearchMode = false;

            LayoutAnchorable la = Code.MainPlayer.ApplicationSettings.MainDockingManager.Instance().GetLayoutAnchorableByContentId("LA_PlayerControls");
            if (la != null)
            {
                la.Title = "Player Controls";
            }

            #region 处理searchmode下面的焦点问题

            // Visits every `Control` in the visual tree. Because this runs on `Loaded`, controls
            // created later are not affected.
            UIElementExtension.FindVisualChildren<Control>(this).ForEach(
               f =>
               {

                   // The inline position search and everything inside it keep their focus
                   // settings, so text can still be typed there.
                   if (f.FindParentAndSelf<PositionSearchInline.PositionSearchInline>() != null)
                   {//如果是searchmode的控件,Focus可以是true
                       return;
                   }

                   if (String.Equals(f.Name, PlayerControlForCompar.PART_C_ForFocus, StringComparison.OrdinalIgnoreCase) == false)
                   {
                       // Both flags are cleared so the control can take focus neither by clicking
                       // nor by Tab.
                       f.Focusable = false;
                       f.IsTabStop = false;
                   }

                   return;
               });
            #endregion

        }

        #endregion

        #region implement base on p4 - Functions

        /// <summary>
        /// Each event is detached before it is attached, so applying the template again never
        /// leaves a handler subscribed twice.
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            track = this.GetTemplateChild(PART_Track) as CommonControls.Controls.Track.Track;
            if (track != null)
            {
                track.ValueChanged -= track_ValueChanged;
                track.ValueChanged += track_ValueChanged;
            }

            markers = this.GetTemplateChild(PART_markers) as CommonControls.Controls.MainPlayer.Markers.Markers;
            if (markers != null)
            {
                markers.MarkerClickEvent -= Markers_MarkerClickEvent;
                markers.MarkerClickEvent += Markers_MarkerClickEvent;
            }

            StackPanel sp_track = this.GetTemplateChild(PART_SP_Track) as StackPanel;
            if (sp_track != null)
            {
                // An `AnnotationMarkers` element is created in code and appended under the track's
                // stack panel on each template application.
                AnnotationMarkers annos = new AnnotationMarkers();
                sp_track.Children.Add(annos);
            }
            C_ForFocus = this.GetTemplateChild(PART_C_ForFocus) as Control;

            // The press and release handlers maintain `trackBarMouseIsDown` on the controller
            // while the user drags.
            track.PreviewMouseLeftButtonDown -= Track_PreviewMouseLeftButtonDown;
            track.PreviewMouseLeftButtonDown += Track_PreviewMouseLeftButtonDown;
            track.PreviewMouseLeftButtonUp -= Track_PreviewMouseLeftButtonUp;
            track.PreviewMouseLeftButtonUp += Track_PreviewMouseLeftButtonUp;
        }

        /// <summary>
        /// Any left-button release over the track clears the pressed flag and passes the release to
        /// `resumePlaybackState`.
        /// </summary>
        private void Track_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            axPlayerController.trackBarMouseIsDown = false;
            axPlayerController.resumePlaybackState.HandleMouseUp();
        }

        /// <summary>
        /// Only presses that land inside the `TouchSlider` named `PART_SliderMain` (the element
        /// itself or a descendant) set the pressed flag. Presses elsewhere on the track leave it
        /// unchanged.
        /// </summary>
        private void Track_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DependencyObject d = e?.OriginalSource as DependencyObject;
            if (d != null)
            {
                TouchSlider ts = d.FindParentAndSelf<TouchSlider>(t => t.Name == "PART_SliderMain");
                if (ts != null)
                {
                    axPlayerController.trackBarMouseIsDown = true;
                }
            }
        }

        /// <summary>
        /// The marker's value is cast to a frame number, and the player pauses there.
        /// </summary>
        private void Markers_MarkerClickEvent(object sender, MarkerClickEventArgs e)
        {
            long p = (long)e.marker.value;
            axPlayerController.PauseAndGoToPosition(p);
        }

        /// <summary>
        /// Reacts to controller changes that affect the track and the command state.
        /// </summary>
        void axPlayerController_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "currentAssetPackage")
            {
                // Set before the rebinding. Nothing here sets it back, so both track workers skip
                // seeks until other code clears it.
                axPlayerController.inClearTrackBarState = true;
                // `Invoke` runs the rebinding synchronously on the application dispatcher, so the
                // binding is in place before this handler returns.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    if (track != null)
                    {
                        Binding b = new Binding();
                        b.Source = axPlayerController;
                        b.Path = new PropertyPath("totalFrames");
                        b.Mode = BindingMode.OneWay;
                        // The maximum follows `totalFrames` through a converter set with
                        // `Increment = -1`, rather than binding to the raw count.
                        b.Converter = new Number_ValueIncrementBy_Converter() { Increment = -1 };
                        track.SetBinding(Track.MaxProperty, b);
                    }
                }));
            }
            else if (e.PropertyName == "playState")
            {
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// Seeks to `position` on a background thread. Under the lock it asks the previous seek
        /// worker to cancel and starts a new one.
        /// </summary>
        private void SetPositionBackgroundWorker(long position)
        {
            lock (trackBW_lock)
            {
                if (trackBW != null)
                {
                    trackBW.CancelAsync();
                }
                trackBW = new BackgroundWorker()
                {
                    WorkerSupportsCancellation = true
                };
                trackBW.DoWork += (object sender, DoWorkEventArgs e) =>
                {
                    long pos = (long)e.Argument;
                    // While the track is being cleared for a new asset, position changes are
                    // dropped.
                    if (axPlayerController.inClearTrackBarState)
                    {
                        return;
                    }
                    // When playback is stopped, saved resume state is discarded and no seek
                    // happens.
                    if (axPlayerController.playState == AXPlayerWrapper.PlayState.Stop)
                    {
                        axPlayerController.resumePlaybackState.Clear();
                        return;
                    }

                    // During playback, moving to a frame other than `playStartFrame` pauses first.
                    // The target is then recorded in `positionForTrack` if media is still loaded.
                    if (axPlayerController.isPlaying && position != axPlayerController.playStartFrame)
                    {
                        axPlayerController.Pause();
                        if(axPlayerController.isLoadedAndNotStopped)
                        {
                            axPlayerController.positionForTrack = pos;
                        }
                    }
                    // This reads the worker that raised DoWork, so the check reflects this
                    // worker's own cancellation, not the latest request.
                    if (((BackgroundWorker)sender).CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }
                    // Reached only when no cancellation has been requested for this worker.
                    axPlayerController.GoToPosition(pos);
                };
                // `position` is passed as the worker argument and read back as `pos` in `DoWork`.
                trackBW.RunWorkerAsync(position);
            }
        }

        /// <summary>
        /// Debounces track changes. Each new value cancels the pending delay worker and starts
        /// another. For example, three values arriving within 10 ms cause the first two workers to
        /// see cancellation in their wait loop and exit, so only the last one seeks.
        /// </summary>
        private void track_ValueChanged(object sender, Track.ValueChangedArgs e)
        {
            if (axPlayerController.inClearTrackBarState)
            {
                return;
            }

            long position = (long)e.NewValue;
            AXPlayerWrapper.PlayState state = axPlayerController.playState;
            // `resumePlaybackState` receives the play state from before any seek, together with
            // the new position.
            axPlayerController.resumePlaybackState.PositionStartChanged(state, position);
            if (trackDelayBW != null)
            {
                trackDelayBW.CancelAsync();
            }
            trackDelayBW = new BackgroundWorker()
            {
                WorkerSupportsCancellation = true
            };
            trackDelayBW.DoWork += (bw_sender, bw_e) =>
            {
                DateTime dt = DateTime.Now;
                // Checks for cancellation about every millisecond until 10 ms have elapsed since
                // the worker began.
                while (DateTime.Now.Subtract(dt).TotalMilliseconds < 10)
                {
                    System.Threading.Thread.Sleep(1);
                    if ((bw_sender as BackgroundWorker)?.CancellationPending ?? false)
                    {
                        bw_e.Cancel = true;
                        return;
                    }
                }

                long p = (long)bw_e.Argument;

                // Runs on the delay worker's thread, which is why `SetPositionBackgroundWorker`
                // takes a lock.
                SetPositionBackgroundWorker(p);
            };
            trackDelayBW.RunWorkerAsync(position);
        }
        #endregion  Functions

        #region Resource Keys

        /// <summary>
        /// Each key is built on first access and then cached. Two threads reading at the same
        /// moment could each build one, but the keys compare equal by type and id.
        /// </summary>
        private static ResourceKey _RK_container;

        public static ResourceKey RK_container
        {
            get { return _RK_container ?? (_RK_container = new ComponentResourceKey(typeof(PlayerControlForCompar), "RK_container")); }
        }

        private static ResourceKey _RK_container_GENERIC;

        public static ResourceKey RK_container_GENERIC
        {
            get { return _RK_container_GENERIC ?? (_RK_container_GENERIC = new ComponentResourceKey(typeof(PlayerControlForCompar), "RK_container_GENERIC")); }
        }

        private static ResourceKey _RK_Btn_playlistModeToggle;

        public static ResourceKey RK_Btn_playlistModeToggle
        {
            get { return _RK_Btn_playlistModeToggle ?? (_RK_Btn_playlistModeToggle = new ComponentResourceKey(typeof(PlayerControlForCompar), "RK_Btn_playlistModeToggle")); }
        }

        private static ResourceKey _RK_Btn_playlistModeToggle_NoPlaylist;

        public static ResourceKey RK_Btn_playlistModeToggle_NoPlaylist
        {
            get { return _RK_Btn_playlistModeToggle_NoPlaylist ?? (_RK_Btn_playlistModeToggle_NoPlaylist = new ComponentResourceKey(typeof(PlayerControlForCompar), "RK_Btn_playlistModeToggle_NoPlaylist")); }
        }

        private static ResourceKey _RK_Btn_toggleInterlaceJogMode;

        public static ResourceKey RK_Btn_toggleInterlaceJogMode
        {
            get { return _RK_Btn_toggleInterlaceJogMode ?? (_RK_Btn_toggleInterlaceJogMode = new ComponentResourceKey(typeof(PlayerControlForCompar), "RK_Btn_toggleInterlaceJogMode")); }
        }

        private static ResourceKey _RK_Btn_slowMode;

        public static ResourceKey RK_Btn_slowMode
        {
            get { return _RK_Btn_slowMode ?? (_RK_Btn_slowMode = new ComponentResourceKey(typeof(PlayerControlForCompar), "RK_Btn_slowMode")); }
        }

        private static ResourceKey _RK_Btn_search;

        public static ResourceKey RK_Btn_search
        {
            get { return _RK_Btn_search ?? (_RK_Btn_search = new ComponentResourceKey(typeof(PlayerControlForCompar), "RK_Btn_search")); }
        }

        private static ResourceKey _RK_Btn_fullScreenOnDefaultMonitor;

        public static ResourceKey RK_Btn_fullScreenOnDefaultMonitor
        {
            get { return _RK_Btn_fullScreenOnDefaultMonitor ?? (_RK_Btn_fullScreenOnDefaultMonitor = new ComponentResourceKey(typeof(PlayerControlForCompar), "RK_Btn_fullScreenOnDefaultMonitor")); }
        }

        /// <summary>
        /// Unlike the keys above, this one is created when the type initializes and is a public
        /// field.
        /// </summary>
        public static ResourceKey RK_Icon_playDuration = new ComponentResourceKey(typeof(PlayerControlForCompar), "RK_Icon_playDuration");

        #endregion Resource Keys

        /// <summary>
        /// Holds the routed command that `StartSearchMode_Executed` handles through the binding
        /// added in the constructor.
        /// </summary>
        public class Commands
        {
            public static readonly RoutedUICommand StartSearchMode = new RoutedUICommand("StartSearchMode", "StartSearchMode", typeof(PlayerControlForCompar.Commands));
        }
    }
    #endregion
}
