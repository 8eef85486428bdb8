/*
 * A WPF user control that hosts a second, comparison player next to the main one. The constructor
 * takes the comparison controller from the main controller's singleton, binds routed commands that
 * forward file, screen-grab, HDR, target-display, stream output and audio-track actions to it, and
 * places the controller's Windows Forms host inside WFH_player. Command bindings are added before
 * InitializeComponent, and the host wiring comes after it because that wiring needs named XAML
 * elements. Track-bar moves are debounced: each change cancels a pending delay worker and waits
 * about 10 ms, then passes the position to a seek worker that is swapped under a lock.
 */
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.DolbyVision.Data;
using CommonControls.Controls.MainPlayer.OpenAsset;
using CommonControls.Controls.MainPlayer.Util.UI;
using CommonControls.Controls.Track;
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using CommonClass.Applications;
using IXVELIO;
using Microsoft.WindowsAPICodePack.Dialogs;
using static IXVELIO.WPF.ContextMenus.Util;
using IXVELIO.WPF.Transversing;
using CommonClass;

namespace CommonControls.Controls.MainPlayer.CompareSource
{
    /// <summary>
    /// CompareSource.xaml の相互作用ロジック
    /// </summary>
    public partial class CompareSource : UserControl, INotifyPropertyChanged
    {
        //--------------------------------------------------------
        // Commands
        //--------------------------------------------------------
        public class Commands
        {
            /// <summary>
            /// Commands owned by this nested class and bound in the constructor; the HDR simulation
            /// command comes from the shared Commands instance in the Data namespace instead.
            /// </summary>
            public static readonly RoutedUICommand OpenFile = new RoutedUICommand("Open File", "OpenFile", typeof(Commands));

            public static readonly RoutedUICommand OpenImageSequenceFolder = new RoutedUICommand("Open Image Sequence Folder", "OpenImageSequenceFolder", typeof(Commands));


            public static readonly RoutedUICommand CloseFile = new RoutedUICommand("Close File", "CloseFile", typeof(Commands));


            /// <summary>
            /// 直近のファイルを開きます
            /// </summary>
            public static readonly RoutedUICommand OpenRecentFile = new RoutedUICommand("Open Recent File ...", "OpenRecentFile", typeof(Commands));


            /// <summary>
            /// 画面キャプチャー(表示サイズ)
            /// </summary>
            public static readonly RoutedUICommand ScreenGrabExactSize = new RoutedUICommand(resources.Strings.CommandFullName_VideoControls_ScreenGrabExactSize, "ScreenGrabExactSize", typeof(Commands));


            /// <summary>
            /// 画面キャプチャー（100%）
            /// </summary>
            public static readonly RoutedUICommand ScreenGrabFullSize = new RoutedUICommand(resources.Strings.CommandFullName_VideoControls_ScreenGrabFullSize, "ScreenGrabFullSize", typeof(Commands));


            public static readonly RoutedUICommand DolbyVision_SetTargetDisplay = new RoutedUICommand("Dolby Vision Target Display", "DolbyVision_SetTargetDisplay", typeof(Commands));



            
            public static readonly RoutedUICommand DolbyVisionStream_SetOutputMode = new RoutedUICommand("Dolby Vision Stream Set Output Mode", "DolbyVisionStream_SetOutputMode", typeof(Commands));





            // Audio Controls

            public static readonly RoutedUICommand AudioControls_ToggleAudioTrack = new RoutedUICommand("Toggle Audio Track", "AudioControls_ToggleAudioTrack", typeof(Commands));

        }

        //--------------------------------------------------------


        AXPlayerController _axPlayerController = AXPlayerController.Instance();
        /// <summary>
        /// Starts as the controller singleton; the setter ignores equal values so bindings get no
        /// redundant PropertyChanged.
        /// </summary>
        public AXPlayerController axPlayerController { get { return _axPlayerController; } set
            {
                if (Equals(_axPlayerController, value))
                    return;
                _axPlayerController = value;
                OnPropertyChanged("axPlayerController");
            }
        }



        /// <summary>
        /// Assigned in the constructor from the main controller's comparison entry and null when
        /// that entry is missing, in which case the host wiring is skipped.
        /// </summary>
        AXPlayerController _csPlayerController;
        public AXPlayerController csPlayerController
        {
            get { return _csPlayerController; }
            set
            {
                if (Equals(_csPlayerController, value))
                    return;
                _csPlayerController = value;
                OnPropertyChanged("csPlayerController");
            }
        }




        /// <summary>
        /// アプリケーション設定
        /// </summary>
        AppSettings appSet => AppSettingsManager.Instance.data;


        /// <summary>
        /// Worker that performs the actual seek; replaced on every request in
        /// SetPositionBackgroundWorker.
        /// </summary>
        BackgroundWorker trackBW;
        /// <summary>
        /// Short-lived delay worker, cancelled and replaced on every track change so only the last
        /// value within about 10 ms leads to a seek.
        /// </summary>
        BackgroundWorker trackDelayBW;

        /// <summary>
        /// Guards the swap of trackBW, because SetPositionBackgroundWorker runs on delay-worker
        /// threads and several may overlap.
        /// </summary>
        object trackBW_lock = new object();

        public CompareSource()
        {
            // The null-conditional yields null when the comparison entry itself is null.
            csPlayerController = axPlayerController.Comparison_CompareSource_OCX?.Value;
            // Bound on this control, so commands routed from inside it, including the context menu
            // whose command target is set below, resolve here.
            CommandBindings.Add(new CommandBinding(Commands.OpenFile, OpenFile_Executed));
            CommandBindings.Add(new CommandBinding(Commands.OpenImageSequenceFolder, OpenImageSequenceFolder_Executed));
            CommandBindings.Add(new CommandBinding(Commands.CloseFile, CloseFile_Executed, CloseFile_CanExecute));
            CommandBindings.Add(new CommandBinding(Commands.OpenRecentFile, OpenRecentFile_Executed));

            CommandBindings.Add(new CommandBinding(Commands.ScreenGrabExactSize, ScreenGrabExactSize_Executed, ScreenGrabExactSize_CanExecute));
            CommandBindings.Add(new CommandBinding(Commands.ScreenGrabFullSize, ScreenGrabFullSize_Executed, ScreenGrabFullSize_CanExecute));

            CommandBindings.Add(new CommandBinding(Code.MainPlayer.Data.Commands.Instance.hdr.SetHDRSimulationMode, SetHDRSimulationMode_Executed));



            CommandBindings.Add(new CommandBinding(Commands.DolbyVision_SetTargetDisplay, DolbyVision_SetTargetDisplay_Executed));

            CommandBindings.Add(new CommandBinding(Commands.DolbyVisionStream_SetOutputMode, DolbyVisionStream_SetOutputMode_Executed));


            CommandBindings.Add(new CommandBinding(Commands.AudioControls_ToggleAudioTrack, AudioControls_ToggleAudioTrack_Executed));

            // Creates WFH_player, G_WFH_Wrapper and the ContextMenu used in the block below.
            InitializeComponent();



            if (csPlayerController != null)
            {
                OCXHost host = csPlayerController.ocxHost;
#pragma warning disable CA2000 // メソッドから返される直前に、型のインスタンスを破棄します
#pragma warning disable IDISP001 // Dispose created.
                // The instance is not stored; it is created only for the link its constructor sets
                // up between the WPF menu and the host's menu.
                new OpenContextMenuFromWindowsFormHostContextMenu(ContextMenu, host.ContextMenu);
#pragma warning restore IDISP001 // Dispose created.
#pragma warning restore CA2000 // メソッドから返される直前に、型のインスタンスを破棄します
                // Items bind to this control and route their commands at it, so they reach the
                // bindings registered above.
                ContextMenu.DataContext = this;
                ContextMenu.SetAllItemsCommandTarget(this);

                // Evaluated at call time, because during construction the control has no parent
                // window yet.
                csPlayerController._mainWindowFunc = () =>
                {
                    return this.FindParent<Window>();
                };

                csPlayerController.axHostElement = WFH_player;
                csPlayerController.axHostElementWrapper = G_WFH_Wrapper;

                WFH_player.Child = host;


                // リサイズ時にOCXがどう追従すれば良いのか手探りで実験してみた結果
                // 各サイズに何を代入すれば良いか分からなかったので、
                // とりあえず汚いけど良い案が閃くまでの暫定対処としてサイズ変更のイベントで
                // 移譲している Grid の要素のサイズを代入する仕様に
                // しました……
                G_WFH_Wrapper.SizeChanged -= G_WFH_Wrapper_SizeChanged;
                // Removing first means the handler is never attached twice.
                G_WFH_Wrapper.SizeChanged += G_WFH_Wrapper_SizeChanged;

                csPlayerController.fullscreenHelper = new WindowFullscreenHelper(host, csPlayerController);
            }
        }

        /// <summary>
        /// Ignored while the controller is clearing the track bar, so programmatic resets don't
        /// trigger a seek.
        /// </summary>
        private void PART_Track_ValueChanged(object sender, Track.Track.ValueChangedArgs e)
        {
            if (csPlayerController.inClearTrackBarState)
                return;
            // The track value is a double; the cast truncates it to a frame position.
            var position = (long)e.NewValue;

            var playState = csPlayerController.playState;
            // Records the start position with the current play state before any seek is queued.
            csPlayerController.resumePlaybackState.PositionStartChanged(playState, position);


            // Cancels the previous delay. Example: three changes 4 ms apart; the first two workers
            // see CancellationPending within about 1 ms and exit, so only the last one waits the
            // full 10 ms and seeks.
            trackDelayBW?.CancelAsync();
            trackDelayBW = new BackgroundWorker() { WorkerSupportsCancellation = true };
            trackDelayBW.DoWork += (bw_sender, bw_e) =>
            {
                DateTime dt = DateTime.Now;
                // Polls for cancellation roughly every millisecond for up to 10 ms.
                while (DateTime.Now.Subtract(dt).TotalMilliseconds < 10)
                {
                    System.Threading.Thread.Sleep(1);
                    if ((bw_sender as BackgroundWorker)?.CancellationPending ?? false)
                    {
                        bw_e.Cancel = true;
                        return;
                    }
                }

                var playPosition = (long)bw_e.Argument;
                // Runs on the delay worker's thread, not the UI thread.
                SetPositionBackgroundWorker(playPosition);
            };

            trackDelayBW.RunWorkerAsync(position);
        }

        private void SetPositionBackgroundWorker(long position)
        {
            lock (trackBW_lock)
            {
                // The old worker checks cancellation only just before GoToPosition, so one already
                // past that check still completes its seek.
                trackBW?.CancelAsync();
                trackBW = new BackgroundWorker() { WorkerSupportsCancellation = true };
                trackBW.DoWork += (sender, e) =>
                {
                    var jumpTo_playPosition = (long)e.Argument;
                    // Checked again because the clearing state may have changed since the UI
                    // event.
                    if (csPlayerController.inClearTrackBarState)
                    {
                        return;
                    }
                    // When stopped, no seek happens and the resume state is dropped.
                    if (csPlayerController.playState == AXPlayerWrapper.PlayState.Stop)
                    {
                        csPlayerController.resumePlaybackState.Clear();
                        return;
                    }

                    // 停止中も再生中もする処理

                    // 再生中なら一旦止めてからループで処理して再生を再開する
                    if (csPlayerController.isPlaying)
                    {
                        // `position` and jumpTo_playPosition hold the same value; a jump to the
                        // start frame doesn't pause playback.
                        if (position != csPlayerController.playStartFrame)
                        {
                            #region 再生中にシークしたのを検知して再生を一度停止する
                            // 再生中だがトラックバーをクリックしただけだとまだ動画ファイルが再生中になっているので一度停止する。

                            csPlayerController.Pause();

                            // Pause後に PlayState.Stop のままになっているケースがあるので判定。
                            if (csPlayerController.isLoadedAndNotStopped)
                            {
                                // 再生を再開するときにこの値を指定するようにする。
                                csPlayerController.positionForTrack = jumpTo_playPosition;
                            }

                            #endregion // 再生中にシークしたのを検知して再生を一度停止する
                        }
                    }

                    // Last cancellation point; after it the seek always runs.
                    if (((BackgroundWorker)sender).CancellationPending)
                    {
                        e.Cancel = true;
                        return;
                    }

                    csPlayerController.GoToPosition(jumpTo_playPosition);
                };

                trackBW.RunWorkerAsync(position);
            }
        }

        /// <summary>
        /// Runs on each wrapper resize; setting explicit Width and Height makes WFH_player match
        /// the Grid cell exactly.
        /// </summary>
        void G_WFH_Wrapper_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            WFH_player.Width = this.G_WFH_Wrapper.ActualWidth;
            WFH_player.Height = this.G_WFH_Wrapper.ActualHeight;
        }




        internal void OpenFile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Does nothing when there is no comparison controller.
            csPlayerController?.BrowseAsset(false);
        }

        internal void OpenImageSequenceFolder_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            csPlayerController?.BrowseImageSequenceFolder();
        }
        #region //--- CloseFile

        void CloseFile_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // False both when no controller exists and when no asset package is open.
            e.CanExecute = csPlayerController?.currentAssetPackage != null;
        }

        internal void CloseFile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            csPlayerController?.CloseFile();
        }

        #endregion // CloseFile

        #region //--- OpenRecentFile
        internal void OpenRecentFile_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A non-string parameter becomes null and is passed on as is.
            string filePath = e.Parameter as string;

            csPlayerController?.OpenRecentFile(filePath);


            // Marked handled even when the controller is null.
            e.Handled = true;
        }
        #endregion // OpenRecentFile

        #region // ScreenGrab

        internal void ScreenGrabExactSize_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Grabs at display size; the full-size variant below differs only in the mode passed.
            csPlayerController.ScreenGrab(AXPlayerController.eScreenGrabMode.DISPLAY_SIZE);
            e.Handled = true;
        }

        internal void ScreenGrabExactSize_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only once the comparison controller reports a loaded asset.
            e.CanExecute = csPlayerController != null && csPlayerController.isLoaded;
        }

        internal void ScreenGrabFullSize_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            csPlayerController.ScreenGrab(AXPlayerController.eScreenGrabMode.ACTUAL_SIZE);
            e.Handled = true;
        }

        internal void ScreenGrabFullSize_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = csPlayerController != null && csPlayerController.isLoaded;
        }

        #endregion // ScreenGrab

        #region // SetHDRSimulationMode
        /// <summary>
        /// Silently ignored when the HDR control and simulation feature is disabled.
        /// </summary>
        void DoSetHDRSimulateionMode(AXPlayerWrapper.HDRMode hdrMode)
        {
            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.HDR_HDRControlAndSimulation))
                return;

            csPlayerController.hdrMode = hdrMode;
        }

        internal void SetHDRSimulationMode_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter must be a boxed HDRMode; any other type yields null and the handler
            // returns early.
            var mode = e.Parameter as AXPlayerWrapper.HDRMode?;
            if (mode == null)
                return;

            DoSetHDRSimulateionMode(mode.Value);

            e.Handled = true;
        }
        #endregion // SetHDRSimulationMode


        internal void DolbyVision_SetTargetDisplay_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The parameter is checked before the feature gate; a missing or wrongly typed value
            // returns early.
            var value = e.Parameter as DolbyVisionEachData.TargetDisplay;
            if (value == null)
                return;

            if (!FeaturesMgr.Instance.IsEnable(FeaturesMgr.Feature.HDR_DolbyVisionCoreControl))
                return;

            csPlayerController.dolbyVisionMgr.SetTargetDisplay(value);
            e.Handled = true;
        }




        internal void DolbyVisionStream_SetOutputMode_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A non-enum parameter yields null and nothing is set.
            var value = e.Parameter as AXPlayerWrapper.DolbyVisionStreamOutputMode?;
            if (value == null)
                return;
            csPlayerController.dolbyVisionStreamMgr.SetOutputMode((AXPlayerWrapper.DolbyVisionStreamOutputMode)value);
            e.Handled = true;
        }

        #region // AudioControls_ToggleAudioTrack

        internal void AudioControls_ToggleAudioTrack_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // A wrongly typed parameter gives null, which is passed to ToggleAudioTrack unchanged.
            var trackInfo = e.Parameter as AXPlayerWrapper.AudioTracksInfo.TrackInfo;
            csPlayerController.ToggleAudioTrack(trackInfo);

            e.Handled = true;
        }
        #endregion // AudioControls_ToggleAudioTrack

        #region // INotifyPropertyChanged

        /// <summary>
        /// The field target applies NonSerialized to the event's backing delegate field.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called by the property setters with the property name.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion // INotifyPropertyChanged
    }
}
