#region CommonControls.Code.MainPlayer.WebSocket.Publisher 参照設定
/*
 * ファイル：       Publisher.cs
 * 作成日：         2016年07月17日
 * 
 * 説明：           GUI用のPublisher
 */
#endregion import using
using static CommonControls.Code.MainPlayer.WebSocket.AssetMetadataForIrisCloudHelper;

using CommonClass.Applications;
using static CommonControls.Code.IMF.Datas.Data;
using CommonControls.Code.MainPlayer.AnnotationProject.QCResultManager;
using CommonControls.Code.MainPlayer.AssetsErrors;
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using CommonControls.Code.MainPlayer.AudioMixerManager.MixingHandlers;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.Annotations;
using static CommonControls.Code.MainPlayer.LanguageDetection.LanguageDetectionManager;
using CommonControls.Code.MainPlayer.Playlist;
using CommonControls.Code.MainPlayer.WebSocket.Data;
using System.Collections.ObjectModel;
using System.Reactive.Subjects;
using System.Windows.Controls;
using System.Windows.Media;
using IXVELIO.Video;
using IXVELIO.Object;
using CommonControls.Code.IMF;
using System.Reactive.Linq;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using CommonControls.Code.MainPlayer.WebSocket.Data.Timeline;
using CommonControls.Code.MainPlayer.WebSocket.Project.QCReport.Data;
using static CommonControls.Code.MainPlayer.Data.Subtitles;
using CommonControls.Code.MainPlayer.WebSocket.DCPManager.Data;


using CommonControls.Code.MainPlayer.WebSocket.Services;
using CommonControls.Controls.MainPlayer.Dialog.Chat;

using System.ServiceModel;
using System.Windows;
using WampSharp.V2;
using WampSharp.V2.Realm;
using WampSharp.V2.Rpc;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using static CommonControls.Code.PackageReader.Datas.BaseFileAsset;
using static CommonControls.Code.MainPlayer.IrisCloud.ScalingForStreaming;
using CommonControls.Code.MainPlayer.WebSocket.Data.Markers;
using Xceed.Wpf.AvalonDock.Layout;
using Xceed.Wpf.AvalonDock.Layout.Serialization;
using static CommonControls.Code.MainPlayer.WebSocket.Publish.Publisher;

namespace CommonControls.Code.MainPlayer.WebSocket.Publish
{
    /// <summary>
    /// GUI用のPublisher
    /// </summary>
    public partial class Publisher
    {
        #region 内部変数
        /// <summary>
        /// アセットパッケージ変更通知
        /// </summary>
        private ISubject<AssetPackage> assetPackageChanged;

        /// <summary>
        /// TRACK現在位置情報変更通知
        /// </summary>
        private ISubject<long> positionForTrackChanged;

        /// <summary>
        /// ポジションモード情報変更通知
        /// </summary>
        private ISubject<PositionInfoChangedData> positionInfoChanged;

        /// <summary>
        /// 再生状態の変更通知
        /// </summary>
        private ISubject<AXPlayerWrapper.PlayState> playStateChanged;

        /// <summary>
        /// 総フレーム数の変更通知
        /// </summary>
        private ISubject<long> totalNoOfFramesChanged;

        /// <summary>
        /// フレームレートの変更通知
        /// </summary>
        private ISubject<double> frameRateChanged;

        /// <summary>
        /// 先頭フレームのタイムコードの変更通知
        /// </summary>
        private ISubject<string> firstFrameTimcodeChanged;

        /// <summary>
        /// アセットメタデータの変更通知
        /// </summary>
        private ISubject<AssetMetadataData> assetMetadataChanged;

        /// <summary>
        /// アセットメタデータの検証結果データリストの変更通知
        /// </summary>
        private ISubject<IEnumerable<AssetMetadataExtendedData.ValidationData>> assetMetadataValidationDatasChanged;

        /// <summary>
        /// アスペクト比から計算された実際のサイズ（横）の変更通知
        /// </summary>
        private ISubject<int> unscaleWidthChanged;

        /// <summary>
        /// アスペクト比から計算された実際のサイズ（縦）の変更通知
        /// </summary>
        private ISubject<int> unscaleHeightChanged;

        /// <summary>
        /// 映像幅の変更通知
        /// </summary>
        private ISubject<int> frameWidthChanged;

        /// <summary>
        /// 映像高さの変更通知
        /// </summary>
        private ISubject<int> frameHeightChanged;

        /// <summary>
        /// インターレースかどうかの通知
        /// </summary>
        private ISubject<bool> isInterlacedChanged;

        /// <summary>
        /// 映像ビットレートの変更通知
        /// </summary>
        private ISubject<long> videoBitRateChanged;

        /// <summary>
        /// 音声ビットレートの変更通知
        /// </summary>
        private ISubject<long> audioBitRateChanged;

        /// <summary>
        /// 表示モードによって切り換わるメインの再生時間
        /// </summary>
        private ISubject<long> playDurationChanged;

        /// <summary>
        /// 表示モードによって切り換わるメインの再生時間を計れる位置の情報
        /// </summary>
        private ISubject<PositionInfoChangedData> playDurationPositionInfoChanged;

        /// <summary>
        /// メインの再生の統計情報
        /// </summary>
        private ISubject<AXPlayerWrapper.Statistics> statisticsChanged;

        /// <summary>
        /// メインの再生のRenderer統計情報
        /// </summary>
        private ISubject<int> cpuUsageChanged;

        /// <summary>
        /// PC音声出力モードの通知
        /// </summary>
        private ISubject<string> pcAudioModeChanged;

        /// <summary>
        /// position(in/out)を色付きでハイライトするかどうか
        /// </summary>
        private ISubject<AXPlayerController.PositionInfo.HighlightType> positionHighlightTypeChanged;

        /// <summary>
        /// インターレースジョグ
        /// </summary>
        private ISubject<AXPlayerWrapper.InterlaceJogMode> interlaceJogModeChanged;

        /// <summary>
        /// Playlistモードの通知
        /// </summary>
        private ISubject<AXPlayerWrapper.PlaylistMode> playlistModeChanged;

        /// <summary>
        /// Vectorscopeの色調整行列の通知
        /// </summary>
        private ISubject<AXPlayerWrapper.VectorscopeColorMatrix> vectorscopeColorMatrixChanged;

        /// <summary>
        /// Vectorscopeの色調整ダイナミックレンジの通知
        /// </summary>
        private ISubject<AXPlayerWrapper.VectorscopeColorRange> vectorscopeColorRangeChanged;

        /// <summary>
        /// Vectorscopeの画面に表示する％ラインの通知
        /// </summary>
        private ISubject<ApplicationSettings.AppSettings.Vectorscope.GraticulePercentType> vectorscopeGraticulePercentChanged;

        /// <summary>
        /// Spectrascopeの色調整行列の通知
        /// </summary>
        private ISubject<AXPlayerWrapper.SpectrascopeRGBMatrix> spectrascopeRGBMatrixChanged;

        /// <summary>
        /// Spectrascopeの色調整ダイナミックレンジの通知
        /// </summary>
        private ISubject<AXPlayerWrapper.SpectrascopeColorRange> spectrascopeColorRangeChanged;

        /// <summary>
        /// Spectrascopeの表示のモードの通知
        /// </summary>
        private ISubject<AXPlayerWrapper.SpectrascopeMode> spectrascopeModeChanged;

        /// <summary>
        /// スペクトラスコープ用のlineグラフ表示用目盛りの通知
        /// </summary>
        private ISubject<AXPlayerWrapper.SpectrascopeGraticule> spectrascopeGraticuleChanged;

        /// <summary>
        /// Waveformの色調整ダイナミックレンジの通知
        /// </summary>
        private ISubject<AXPlayerWrapper.WaveformColorRange> waveformColorRangeChanged;

        /// <summary>
        /// Waveformの表示のモードの通知
        /// </summary>
        private ISubject<AXPlayerWrapper.WaveformMode> waveformModeChanged;

        /// <summary>
        /// EOTFモードの時表示するグラフタイプ
        /// </summary>
        private ISubject<AXPlayerWrapper.WaveformEOTFModeGraphType> waveformEOTFModeGraphTypeChanged;

        /// <summary>
        /// EOTFモードの時表示グラフタイプが有効かどうか
        /// </summary>
        private ISubject<bool> waveformEOTFModeGraphTypeIsEnabledChanged;

        /// <summary>
        /// EOTFモードの時に表示するグラフにGraticulaをおくかどうか
        /// </summary>
        private ISubject<bool> waveformShowGraticlesChanged;

        /// <summary>
        /// EOTFモードの時に表示するグラフを一つにまとめるか
        /// </summary>
        private ISubject<bool> waveformEOTFModeGraphCombinedChanged;

        /// <summary>
        /// Audio position meter用変数
        /// </summary>
        private ISubject<AXPlayerController.AudioSource> audioPhaseMeterAudioSourceChanged;

        /// <summary>
        /// slow modeとnormal modeの通知
        /// </summary>
        private ISubject<int> slowModeChanged;

        /// <summary>
        /// 再生速度の通知
        /// </summary>
        private ISubject<int> speedChanged;

        /// <summary>
        /// mark inの通知
        /// </summary>
        private ISubject<PositionInfoChangedData> markInPositionInfoChanged;

        /// <summary>
        /// mark outの通知
        /// </summary>
        private ISubject<PositionInfoChangedData> markOutPositionInfoChanged;

        /// <summary>
        /// ファイルの全長の通知
        /// </summary>
        private ISubject<PositionInfoChangedData> fileDurationPositionInfoChanged;

        /// <summary>
        /// about以外の右側のパネルの状態をまとめたもの
        /// </summary>
        private ISubject<AllToolPanelState> allToolPanelStateChanged;

        /// <summary>
        /// Screen overlay（安全領域オーバーレイ）表示の制御の状態を通知
        /// </summary>
        private ISubject<ScreenOverlayState> screenOverlayStateChanged;

        /// <summary>
        /// Unresolve（発見できなかった）字幕又はSCCを通知
        /// </summary>
        private ISubject<AXPlayerController.UnresolvedSubtitleFiles> unresolvedSubtitlesChanged;

        /// <summary>
        /// 埋め込み・外部ファイル字幕、内容、選択済みフラグ含む字幕情報を通知
        /// </summary>
        private ISubject<IEnumerable<IrisCloudSubtitles>> subtitlesChanged;

        /// <summary>
        /// Live Captionsの通知
        /// </summary>
        private ISubject<Dictionary<int, ReceivedSubtitleEventData>> liveCaptionsChanged;

        /// <summary>
        /// Live Captionsの字幕数の通知
        /// </summary>
        private ISubject<int> subtitleNumberChanged;

        /// <summary>
        /// Live CaptionsのTrackの種類の通知
        /// </summary>
        private ISubject<int> liveSubtitleTrackTypeChanged;

        /// <summary>
        /// Live Captionsの形式の通知
        /// </summary>
        private ISubject<int> liveSubtitlesFormatChanged;

        /// <summary>
        /// 字幕トラックのリスト
        /// </summary>
        private ISubject<ObservableCollection<SubtitleTrackDetails>> subtitleTrackDetailsListChanged;

        /// <summary>
        /// Teletextのページ番号
        /// </summary>
        private ISubject<int> teletextPageChanged;

        /// <summary>
        /// Teletextのページ番号一覧の通知
        /// </summary>
        private ISubject<TeletextPageNumbers> teletextPageNumbersChanged;

        /// <summary>
        /// CTCタイムコードを使うかどうかのフラグの通知
        /// </summary>
        private ISubject<bool> subtitlesUseCTCTimecodeChanged;

        /// <summary>
        /// SCCファイルの字幕の時にフレームレートを上書きするかどうかの通知
        /// </summary>
        private ISubject<bool> overrideSCCFrameRateChanged;

        /// <summary>
        /// 字幕のプリロールを適応するかどうかの通知
        /// </summary>
        private ISubject<bool> applyPreRollChanged;

        /// <summary>
        /// 字幕のプリロール値の通知
        /// </summary>
        private ISubject<int> preRollValueChanged;

        /// <summary>
        /// 最小表示時間不足点数
        /// </summary>
        private ISubject<int?> minFramesWhereSCCTextDisplayTimesTooShortChanged;

        /// <summary>
        /// 最小表示時間不足を報告するかどうか
        /// </summary>
        private ISubject<bool> reportSCCTextDisplayTimesTooShortChanged;

        /// <summary>
        /// Audio meterに表示されているAudio meterのカラム数の通知
        /// </summary>
        private ISubject<int> audioMeterNumberVisibleChannelsChanged;

        /// <summary>
        /// Audio meterに表示されているAudio meterのカラム開始番号の通知
        /// </summary>
        private ISubject<int> audioMeterVisibleChannelStartNumberChanged;

        /// <summary>
        /// Audio meterが表示しているAudiosourceの通知
        /// </summary>
        private ISubject<AXPlayerController.AudioSource> audioMeterAudioSourceChanged;

        /// <summary>
        /// AudioMeterの表示対象
        /// </summary>
        private ISubject<bool> useAudioSourceFromInputChanged;

        /// <summary>
        /// Audio Meterがサポートしている最大数の通知
        /// </summary>
        private ISubject<int> audioMeterMaxAudioChannelsChanged;

        /// <summary>
        /// Audio Meterの赤色の表示範囲数の通知
        /// </summary>
        private ISubject<int> audioMeterThresholdRedChanged;

        /// <summary>
        /// Audio Meterの黄色の表示範囲数の通知
        /// </summary>
        private ISubject<int> audioMeterThresholdYellowChanged;

        /// <summary>
        /// 外部ファイルからの字幕ロードを有効通知
        /// </summary>
        private ISubject<bool> appSettingsSubtitleEnableAutoLoadExternalSubtitleFilesChanged;

        /// <summary>
        /// Audio TracksやSecondary Audioのマルチ選択通知
        /// </summary>
        private ISubject<bool> appSettingsGeneralEnableAudioTracksMultiSelectionChanged;

        /// <summary>
        /// タイプコード検索を行った場合、ダイアログを自動的に閉じるかどうかアプリ設定通知
        /// </summary>
        private ISubject<bool> appSettingsGeneralCloseDialogAfterSearchTimecodeChanged;

        /// <summary>
        /// Audio Meterの値の計算モードの通知
        /// </summary>
        private ISubject<AXPlayerWrapper.AudioMeterDBValueMode> audioMeterCalculationModeChanged;

        /// <summary>
        /// Audio MeterのPeak値表示モードの通知
        /// </summary>
        private ISubject<bool> audioMeterShowPeakChanged;

        /// <summary>
        /// Audio MeterのManualResetのPeak値表示モードの通知
        /// </summary>
        private ISubject<bool> audioMeterManualPeakChanged;

        /// <summary>
        /// Audio Meterの横表示通知
        /// </summary>
        private ISubject<Orientation> audioMeterOrientationChanged;

        /// <summary>
        /// 各chのミュートSolo状態の通知
        /// </summary>
        private ISubject<ObservableCollection<AXPlayerWrapper.Channel>> audioRoutingAudioChannelsStateChanged;

        /// <summary>
        /// Audio Phase Meterのプロファイルの通知
        /// </summary>
        private ISubject<ObservableCollection<ApplicationSettings.AppSettings.AudioPhaseMeter.PhaseProfile>> audioPhaseMeterProfilesChanged;

        /// <summary>
        /// Mixコントロのチャンネル数の通知
        /// </summary>
        private ISubject<int> audioMixerMixedChannelsCountChanged;

        /// <summary>
        /// Routingコントロのチャンネル数の通知
        /// </summary>
        private ISubject<int> audioRoutingAudioInputChannelsCountChanged;

        /// <summary>
        /// 各AudioTrackのチャンネル数などのinfo情報
        /// </summary>
        private ISubject<AXPlayerWrapper.AudioTracksInfo> audioTracksInfoChanged;

        /// <summary>
        /// AudioMixerのAudioMix
        /// </summary>
        private ISubject<ObservableCollection<MixingTrack>> audioMixerMixingTracksChanged;

        /// <summary>
        /// AudioMixerのMIX 2.0トラック => アウトプットのチャンネルのルート情報一覧
        /// </summary>
        private ISubject<List<OutputChannelRoute>> audioMixerMIX_2_0_OutputChannelRoutesChanged;

        /// <summary>
        /// AudioMixerのMIX 1トラック => アウトプットのチャンネルのルート情報一覧
        /// </summary>
        private ISubject<List<OutputChannelRoute>> audioMixerMIX_1_OutputChannelRoutesChanged;

        /// <summary>
        /// AudioMixerのMixのみモードで聴く
        /// </summary>
        private ISubject<bool> audioMixerListenMixingOnlyChanged;

        /// <summary>
        /// Band Burst/ARIB/VAUX/ITC
        /// </summary>
        private ISubject<AXPlayerWrapper.TimecodeTracksInfo> timecodeTracksInfoChanged;

        /// <summary>
        /// Fieldの番号(fCurrentVideoField fCurrentVideoFieldからとった値　0か1)
        /// </summary>
        private ISubject<int> fieldNoChanged;

        /// <summary>
        /// ライブ音声の測定結果通知(loudness関連)
        /// </summary>
        private ISubject<AXPlayerWrapper.LoudnessData> liveLoudnessDataChanged;

        /// <summary>
        /// loudness計測状況
        /// </summary>
        private ISubject<int> audioWaveformMeasurementPercentChanged;

        /// <summary>
        /// loudness計測状況
        /// </summary>
        private ISubject<int> audioWaveformOutputMeasurementPercentChanged;

        /// <summary>
        /// Project Reportに表示するAudio Waveformの計測状況
        /// </summary>
        private ISubject<int> assetAudioTrackLoudnessMeasurementPercentChanged;

        /// <summary>
        /// Audio Waveformの計測がrun中か否か
        /// </summary>
        private ISubject<bool> audioWaveformMeasurementCalculatingChanged;

        /// <summary>
        /// Audio Waveformの計測がrun中か否か
        /// </summary>
        private ISubject<bool> audioWaveformOutputMeasurementCalculatingChanged;

        /// <summary>
        /// Project Reportに表示するAudio Waveformの計測がrun中か否か
        /// </summary>
        private ISubject<bool> assetAudioTrackLoudnessCalculatingChanged;

        /// <summary>
        /// Audio Phase Meterのdb表示の有無
        /// </summary>
        private ISubject<bool> audioPhaseMeterShowDBScaleChanged;

        /// <summary>
        /// DialNorm
        /// </summary>
        private ISubject<int?> dialNormChanged;

        /// <summary>
        ///     AXPlayer側で取得したLoundness Decoder Type 
        /// </summary>
        private ISubject<AXPlayerWrapper.LoudnessDecoderType> loudnessDecoderTypeChanged;

        /// <summary>
        ///     IrisPlayerのLoudness Profile
        /// </summary>
        private ISubject<AXPlayerWrapper.LoudnessProfile> loudnessProfileChanged;

        /// <summary>
        /// Loudness Monitor設定
        /// </summary>
        private ISubject<ApplicationSettings.AppSettings.LoudnessMonitor> loudnessMonitorSettingsChanged;

        /// <summary>
        /// Loudness Monitorで計測しているグラフの設定 
        /// </summary>
        private ISubject<ExObservableCollection<ApplicationSettings.AppSettings.LoudnessMonitor.SeriesConfig>> loudnessSeriesConfigChanged;
        
        /// <summary>
        /// Loudnessの再生元
        /// </summary>
        private ISubject<bool> audioLoudnessSourceFromInputChanged;

        /// <summary>
        /// Loudnessの表示のチャンネルの数
        /// </summary>
        private ISubject<List<AXPlayerWrapper.LoudnessChannelMappingDataOnly>> currentLoudnessChannelMappingChanged;

        /// <summary>
        ///     現在Loudnessを表示させているAudio Source
        /// </summary>
        private ISubject<AXPlayerController.AudioSource> audioLoudnessMonitorAudioSourceChanged;

        /// <summary>
        /// Reset Loudnessボタンの通知
        /// </summary>
        private ISubject<bool> audioLoudnessResetLoudness;

        /// <summary>
        /// HDR適用
        /// </summary>
        private ISubject<AXPlayerWrapper.HDRMode> hdrApplyModeChanged;

        /// <summary>
        /// Dolby VisionのApply modeで使う機器のID
        /// </summary>
        private ISubject<int?> dolbyVisionSelectedTargetDisplayIdChanged;

        /// <summary>
        /// オーディオ用のエクストラメタデータ
        /// </summary>
        private ISubject<List<AssetMetadata_Audio_ExtraMetadata.ExtraMetadataForEachAudioTrack>> assetMetadataAudioExtraMetadataChanged;

        /// <summary>
        /// プレイヤー表示エリアの背景色
        /// </summary>
        private ISubject<System.Windows.Media.Color> playerDefaultBkgColorChanged;

        /// <summary>
        /// timelineのアノテーション等のデータ
        /// </summary>
        private ISubject<WebSocket.Data.Timeline.Timeline> timelineDataChanged;

        /// <summary>
        /// Waveformsで発見されたエラーの情報
        /// </summary>
        private ISubject<AssetsErrorsManager.VideoError_Waveforms_ErrorsChanged_EventArgs> assetsErrors_VideoErrors_Waveforms_ErrorsChanged;

        /// <summary>
        /// Vectorscopeで発見されたエラーの情報
        /// </summary>
        private ISubject<AssetsErrorsManager.VideoError_Vectorscope_ErrorsChanged_EventArgs> assetsErrors_VideoErrors_Vectorscope_ErrorsChanged;

        /// <summary>
        /// サードパーティのソフトからサインアウトされたされたことを送信する
        /// </summary>
        private ISubject<bool> signedOutFromAnotherPlace;

        /// <summary>
        /// アカウントの非アクティブによってサインアウトされたことを送信する
        /// </summary>
        private ISubject<bool> signedOutDueToInactivity;

        /// <summary>
        /// Dolby Vision metadata generation tool用のメタデータのAdjusted Frame Offset
        /// </summary>
        private ISubject<long> dolbyVisionMetadataAdjustedFrameOffsetChanged;

        /// <summary>
        ///     Start Timecode
        /// </summary>
        private ISubject<TimecodeData> startTimecodeChanged;

        /// <summary>
        ///     Drop Frameかどうか
        /// </summary>
        private ISubject<bool> isDropFrameChanged;

        /// <summary>
        /// Playbackの「Control Timecode Start」
        /// </summary>
        private ISubject<ApplicationSettings.AppSettings.Playback.ControlTimeCode> appSettingsPlaybackControlTimecodeStartChanged;

        /// <summary>
        /// Playbackの「Resume playback after scrubbing」
        /// </summary>
        private ISubject<bool> appSettingsPlaybackResumePlaybackAfterScrubbingChanged;

        /// <summary>
        /// Playbackの「Resume playback after selecting an annotation」
        /// </summary>
        private ISubject<bool> appSettingsPlaybackResumePlaybackAfterSelectingAnnotationChanged;

        /// <summary>
        /// ショートカットキーの割り当て表
        /// </summary>
        private ISubject<ShortcutKeyMappingsData> shortcutKeyMappingsDataChanged;

        /// <summary>
        /// AssetPackageの情報
        /// </summary>
        private ISubject<FileInformation> packageReaderAssetFileInformationChanged;

        /// <summary>
        /// IMF PhotonValidateの結果
        /// </summary>
        private ISubject<PhotonValidateProcess> packageReaderIMFPhotonValidationFinish;

        /// <summary>
        /// Open Assetの通知ステータス
        /// </summary>
        private ISubject<AXPlayerControllerService.OpenAssetLoadingStatus> openAssetLoadingStatusChanged;

        /// <summary>
        /// Templates for Metadataから先立った検索を行った結果
        /// </summary>
        private ISubject<string> assetMetadataTemplatesChanged;

        /// <summary>
        /// 現在選択しているメタデータテンプレートのID
        /// </summary>
        private ISubject<int?> assetMetadataSelectedTemplateIdChanged;

        /// <summary>
        /// IA annotations
        /// </summary>
        private ISubject<AnnotationChanges> annotationsListChanged;

        /// <summary>
        /// Data detections
        /// </summary>
        private ISubject<List<DataDetectionTypeAndGroup>> dataDetectionsListChanged;

        /// <summary>
        /// IA projects
        /// </summary>
        private ISubject<IAProjectsResults> projectsListChanged;

        /// <summary>
        /// ワークスペース設定
        /// </summary>
        private ISubject<WorkspaceDetails.Settings> workspaceSettingsChanged;

        /// <summary>
        /// IA tree
        /// </summary>
        private ISubject<IATreeChanges> IA_TreeChanged;

        /// <summary>
        /// Project userリスト
        /// </summary>
        private ISubject<ObservableCollection<IAProjectUser>> projectUsersChanged;

        /// <summary>
        /// General chat
        /// </summary>
        private ISubject<IAMessagesList> generalMessagesReceived;

        /// <summary>
        /// Annotation chat
        /// </summary>
        private ISubject<IAMessagesList> annotationsMessagesReceived;

        /// <summary>
        /// Data detection chat
        /// </summary>
        private ISubject<IAMessagesList> dataDetectionsMessagesReceived;

        /// <summary>
        /// Annotation chat
        /// </summary>
        private ISubject<List<int>> annotationsMessagesDeleted;

        /// <summary>
        /// カレントポジションにあるアノテーションのID
        /// </summary>
        private ISubject<long> annotationIDAtCurrentPosChanged;

        /// <summary>
        /// カレントポジションにあるアノテーションが存在するかどうか
        /// </summary>
        private ISubject<bool> standardAnnotationsAtSamePositionChanged;

        /// <summary>
        /// ワークスペースを作成した
        /// </summary>
        private ISubject<WorkspaceAndProjectIDs> workspaceCreated;

        /// <summary>
        /// ワークスペースを削除した
        /// </summary>
        private ISubject<int> workspaceDeleted;

        /// <summary>
        /// 現在のワークスペースID
        /// </summary>
        private ISubject<int?> currentWorkspaceChanged;

        /// <summary>
        /// 現在のプロジェクト
        /// </summary>
        private ISubject<IAProjectDetails> currentProjectChanged;

        /// <summary>
        /// 現在選択されているAnnotationのID
        /// </summary>
        private ISubject<long> selectedAnnotationIDChanged;

        /// <summary>
        /// 現在メタデータの無いプロジェクト使用のサムネが無いプロジェクトID
        /// </summary>
        private ISubject<long> projectIDOfMissingThumbnailChanged;

        /// <summary>
        /// 現在選択されているData DetectionのID
        /// </summary>
        private ISubject<long> selectedDataDetectionIDChanged;

        /// <summary>
        /// QC report
        /// </summary>
        private ISubject<List<ReportEntry>> projectGenerateQCReportEntriesChanged;

        /// <summary>
        /// QC reportの全てのAudioWaveform等が揃ったかどうか
        /// </summary>
        private ISubject<bool> projectQCReportAllDataIsReadyChanged;

        /// <summary>
        /// カラーコードと説明
        /// </summary>
        private ISubject<List<WorkspaceDetails.Settings.ColorCode>> workspaceSettingsColorCodesDescriptionsChanged;

        /// <summary>
        /// 優先順位のディスプレイのオンオフを通知、プロジェクトタブで使います
        /// </summary>
        private ISubject<bool> showPriorityNumbersChanged;

        /// <summary>
        /// アノテーションマーカーのオンオフを通知、プロジェクトタブで使います
        /// </summary>
        private ISubject<bool> showAnnotationMarkersChanged;

        /// <summary>
        /// Dolby VisionStreamなのかどうか
        /// </summary>
        private ISubject<bool> isDolbyVisionStreamChanged;

        /// <summary>
        /// Dolby VisionStreamのOutputModeの通知
        /// </summary>
        private ISubject<AXPlayerWrapper.DolbyVisionStreamOutputMode> dolbyVisionStreamSelectedOutputModeChanged;

        /// <summary>
        /// DCP managerのCertificate
        /// </summary>
        private ISubject<DCPManagerData.Certificate> dcpManagerCertificateChanged;

        /// <summary>
        /// DCP managerのKDMs
        /// </summary>
        private ISubject<DCPManagerData.KDMs> dcpManagerKdmsChanged;

        /// <summary>
        /// Log
        /// </summary>
        private ISubject<LogClass> logMessageReceived;

        //video tools
        //shared setting
        /// <summary>
        /// visible status of shared toolbar
        /// </summary>
        private ISubject<bool> videoToolbar_IsVisibleChanged;

        /// <summary>
        /// LineRangeマーカーを表示するかどうか
        /// </summary>
        private ISubject<bool> videoToolbar_ShowLineRangeMarkersChanged;

        /// <summary>
        /// LineRangeのモード
        /// </summary>
        private ISubject<AXPlayerWrapper.LineRangeMode> videoToolbar_LineRangeModeChanged;

        /// <summary>
        /// Locationが第何行目かを示すスタート
        /// </summary>
        private ISubject<int> videoToolbar_LineRangeStartChanged;

        /// <summary>
        /// Locationが第何行目かを示すエンド
        /// </summary>
        private ISubject<int> videoToolbar_LineRangeEndChanged;

        //waveform
        /// <summary>
        /// エラー表示するかどうか
        /// </summary>
        private ISubject<bool> waveforms_ShowErrorsChanged;

        /// <summary>
        /// エラー検出でbrightが適応されるしきい値
        /// </summary>
        private ISubject<double> waveforms_ErrorBlackThresholdPerecentChanged;

        /// <summary>
        /// エラー検出でdarkが適応されるしきい値
        /// </summary>
        private ISubject<double> waveforms_ErrorWhiteThresholdPerecentChanged;

        /// <summary>
        /// Waveformにあるラインレンジの同期するかどうか
        /// </summary>
        private ISubject<bool> waveforms_LineRangeSyncFromVideoToolsCommonSettingsChanged;

        /// <summary>
        /// LineRangeのモード
        /// </summary>
        private ISubject<AXPlayerWrapper.LineRangeMode> waveforms_LineRangeModeChanged;

        /// <summary>
        ///     Locationが第何行目かを示すスタート
        /// </summary>
        private ISubject<int> waveforms_LineRangeStartChanged;

        /// <summary>
        ///     Locationが第何行目かを示すエンド
        /// </summary>
        private ISubject<int> waveforms_LineRangeEndChanged;

        //vectorscope
        /// <summary>
        /// エラー表示するかどうか
        /// </summary>
        private ISubject<bool> vectorscope_ShowErrorsChanged;

        /// <summary>
        /// エラー検出でしきい値以上であれば警告トーンインレベルが適応される
        /// </summary>
        private ISubject<double> vectorscope_ErrorThresholdPerecentChanged;

        /// <summary>
        /// Vectorscopeにあるラインレンジの同期するかどうか
        /// </summary>
        private ISubject<bool> vectorscope_LineRangeSyncFromVideoToolsCommonSettingsChanged;

        /// <summary>
        /// LineRangeのモード
        /// </summary>
        private ISubject<AXPlayerWrapper.LineRangeMode> vectorscope_LineRangeModeChanged;

        /// <summary>
        ///     Locationが第何行目かを示すスタート
        /// </summary>
        private ISubject<int> vectorscope_LineRangeStartChanged;

        /// <summary>
        ///     Locationが第何行目かを示すエンド
        /// </summary>
        private ISubject<int> vectorscope_LineRangeEndChanged;


        //spectrascope
        /// <summary>
        /// Spectrascopeにあるラインレンジの同期するかどうか
        /// </summary>
        private ISubject<bool> spectrascope_LineRangeSyncFromVideoToolsCommonSettingsChanged;

        /// <summary>
        /// LineRangeのモード
        /// </summary>
        private ISubject<AXPlayerWrapper.LineRangeMode> spectrascope_LineRangeModeChanged;

        /// <summary>
        ///     Locationが第何行目かを示すスタート
        /// </summary>
        private ISubject<int> spectrascope_LineRangeStartChanged;

        /// <summary>
        ///     Locationが第何行目かを示すエンド
        /// </summary>
        private ISubject<int> spectrascope_LineRangeEndChanged;

        //audio meter
        /// <summary>
        /// Audio Meterのレンジの最大値
        /// </summary>
        private ISubject<int> audioMeter_RangeMaxChanged;

        /// <summary>
        /// Audio Meterのレンジの最小値
        /// 2019.10 マックスとミニマムでレンジ表現
        /// </summary>
        private ISubject<int> audioMeter_RangeMinChanged;

        /// <summary>
        /// Audio Meterのレンジ
        /// 2019.10 レンジの表示ステップ
        /// </summary>
        private ISubject<int> audioMeter_RangeStepChanged;

        //Audio Routing
        /// <summary>
        /// 1ページに表示するチャンネルマトリクス
        /// </summary>
        private ISubject<int> audioRouting_PageSizeChanged;

        /// <summary>
        ///     Mapping Matrixのページ番号
        /// </summary>
        private ISubject<int> audioRouting_PageNoChanged;

        //Audio Waveforms
        /// <summary>
        /// Audio Waveformsのレンジの最大値
        /// </summary>
        private ISubject<int> audioWaveforms_RangeMaxChanged;

        /// <summary>
        /// Audio Waveformsのレンジの最小値
        /// </summary>
        private ISubject<int> audioWaveforms_RangeMinChanged;

        /// <summary>
        /// Audio Waveformの音声ソース
        /// </summary>
        private ISubject<AXPlayerController.AudioSource> audioWaveforms_AudioSourceChanged;

        /// <summary>
        /// Audio Waveformの-48dBスケールをLogarithmから
        /// </summary>
        private ISubject<bool> audioWaveforms_ShowInLogScaleChanged;

        /// <summary>
        /// Audio Waveformのラウドネス計測表示
        /// </summary>
        private ISubject<bool> audioWaveforms_ShowLoudnessOverlayChanged;

        /// <summary>
        /// Audio Waveformのラウドネス計測表示
        /// </summary>
        private ISubject<bool> audioWaveforms_ShowLoudnessPanelChanged;

        /// <summary>
        /// Audio Waveformの波形色
        /// </summary>
        private ISubject<Color> audioWaveforms_WaveformColor1Changed;

        /// <summary>
        /// Audio Waveformの波形色
        /// </summary>
        private ISubject<Color> audioWaveforms_WaveformColor2Changed;

        /// <summary>
        /// Audio Waveformのラウドネス計測を自動で最初からスタートさせるかどうか
        /// </summary>
        private ISubject<bool> audioWaveforms_AutoStartLoudnessMeasurementChanged;

        /// <summary>
        /// Audio Waveformsの縦スクロールバーの情報
        /// </summary>
        private ISubject<AXPlayerWrapper.AudioWaveformScrollInfo> audioWaveforms_VerticalScrollInfoChanged;

        /// <summary>
        /// Audio Waveformsの横スクロールバーの情報
        /// </summary>
        private ISubject<AXPlayerWrapper.AudioWaveformScrollInfo> audioWaveforms_HorizontalScrollInfoChanged;

        //Timeline
        /// <summary>
        /// Waveformエラーをタイムラインに出力するか
        /// </summary>
        private ISubject<bool> timeline_AssetsErrorsLogToTimeline_WaveformsChanged;

        /// <summary>
        /// Vectorscopeエラーをタイムラインに出力するか
        /// </summary>
        private ISubject<bool> timeline_AssetsErrorsLogToTimeline_VectorscopeChanged;

        //Player settings
        /// <summary>
        /// MainPlayerの時間表示の０がスタートになるフレーム
        /// </summary>
        private ISubject<long> firstFrameNumberForDisplayChanged;

        //Ai用に追加
        /// <summary>
        /// AI作業中に受け取るQC ResultのForm
        /// </summary>
        private ISubject<QCResultManager.QCResult_Form> qcResultFormChanged;


        //AudioLoudnessManager
        /// <summary>
        /// input用の計測
        /// </summary>
        private ISubject<ExObservableCollection<LoudnessMeasurementWork>> loudnessMeasurementWorksChanged;

        /// <summary>
        /// input用の計測の結果
        /// </summary>
        private ISubject<AudioLoudnessManager.AudioLoudnessManager.LoudnessMeasurementWorkResultUpdatedEventArgs> loudnessMeasurementWorkResultChanged;

        /// <summary>
        /// Output計測用の計測
        /// </summary>
        private ISubject<ExObservableCollection<LoudnessMeasurementWork>> outputLoudnessMeasurementWorksChanged;

        /// <summary>
        /// Output計測用の計測の結果
        /// </summary>
        private ISubject<AudioLoudnessManager.AudioLoudnessManager.LoudnessMeasurementWorkResultUpdatedEventArgs> outputLoudnessMeasurementWorkResultChanged;

        /// <summary>
        /// Project Report用の計測
        /// </summary>
        private ISubject<ExObservableCollection<LoudnessMeasurementWork>> assetAudioTrackLoudnessMeasurementWorksChanged;

        /// <summary>
        /// Project Report用の計測
        /// </summary>
        private ISubject<AudioLoudnessManager.AudioLoudnessManager.LoudnessMeasurementWorkResultUpdatedEventArgs> assetAudioTrackLoudnessMeasurementWorkResultChanged;
        /// <summary>
        /// LoudnessDisplayValueDecimalPlaceCount
        /// </summary>
        private ISubject<int> loudnessDisplayValueDecimalPlaceCountChanged;

        /// <summary>
        /// カスタム計測設定
        /// </summary>
        private ISubject<ExObservableCollection<LoudnessMeasurementConfig>> customLoudnessMeasurementConfigsChanged;

        /// <summary>
        /// LanguageDetectionAPIの言語モデルのインストール状況の変更の通知
        /// </summary>
        private ISubject<LanguageDetectionAPIInstalledState.StateCode?> languageDetectionAPIInstalledStateChanged;

        /// <summary>
        /// 言語認識の処理状態の変更の通知
        /// </summary>
        private ISubject<AXPlayerWrapper.LanguageDetectionState> languageDetectionStateChanged;

        /// <summary>
        /// 言語認識で認識された言語がアセットメタデータに入力(初回入力/入力値変更)された際の通知
        /// </summary>
        private ISubject<AXPlayerWrapper.LanguageDetectionInAssetMetadataChangedEventArgs> languageDetectionValueChanged;

        /// <summary>
        /// 言語認識の機能を利用する/しないの変更の通知
        /// </summary>
        private ISubject<bool> enableLanguageDetectChanged;

        /// <summary>
        /// TextLanguageDetectionAPIの言語モデルのインストール状況の変更の通知
        /// </summary>
        private ISubject<LanguageDetectionAPIInstalledState.StateCode?> textLanguageDetectionAPIInstalledStateChanged;

        /// <summary>
        /// 外部字幕ファイルの言語認識の処理状態一覧の変更の通知
        /// </summary>
        private ISubject<List<AXPlayerController.ExternalSubtitlesLanguageDetectionState>> externalSubtitlesLanguageDetectionStatesChanged;

        /// <summary>
        /// 外部字幕ファイルの言語認識で認識された言語がアセットメタデータに入力(初回入力/入力値変更)された際の通知
        /// </summary>
        private ISubject<AXPlayerWrapper.ExternalSubtitlesLanguageDetectionInAssetMetadataChangedEventArgs> externalSubtitlesLanguageDetectionValueChanged;

        /// <summary>
        /// 外部字幕ファイルの言語認識の機能を利用する/しないの変更の通知
        /// </summary>
        private ISubject<bool> enableTextLanguageDetectChanged;

        /// <summary>
        /// 外部字幕ファイルの言語認識の処理がすべて完了したことの変更の通知
        /// </summary>
        private ISubject<bool> isExternalSubtitlesLanguageDetectionAllCompletedChanged;

        /// <summary>
        /// Audio Trackで測定をするかどうかの変更の通知
        /// </summary>
        private ISubject<bool> enableAudioTrackLoudnessMeasurementChanged;

        /// <summary>
        /// Input用のAudio Waveform計測のライブデータを表示するGraphの設定の適応中の計測設定のTrack ID
        /// </summary>
        private ISubject<ulong?> liveLoudness_CurrentLoudnessMeasurementWorkTrackIDForLiveData_ForInputChanged;

        /// <summary>
        /// Output用のAudio Waveform計測のライブデータを表示するGraphの設定の適応中の計測設定のTrack ID
        /// </summary>
        private ISubject<ulong?> liveLoudness_CurrentLoudnessMeasurementWorkTrackIDForLiveData_ForOutputChanged;

        /// <summary>
        /// 使用可否状況の変更の通知
        /// </summary>
        private ISubject<bool> notification_IsAvailableChanged;

        /// <summary>
        /// 現在のプレイリストの通知
        /// </summary>
        private ISubject<Playlist.Playlist> playlist_CurrentPlaylistChanged;

        /// <summary>
        /// AudioWaveform計測中で計測データが読み込まれていない場合にTrueとなる
        /// </summary>
        private ISubject<bool> audioWaveformLoadingDataChanged;


        /// <summary>
        /// ストリーミングの取得元となる、Squallの解像度の変更の通知
        /// </summary>
        private ISubject<StreamingResolution?> iaStreamingResolutionChanged;

        /// <summary>
        /// マーカー一覧
        /// </summary>
        private ISubject<List<Data.Markers.Marker>> markersChanged;

        /// <summary>
        /// ファイルのロードの完了
        /// </summary>
        private ISubject<AXPlayerController.LoadFileResultWithStats> afterFileLoaded;

        /// <summary>
        /// AXPlayerオーディオメータなどにEmbedded Audioが表示に含まれているかどうか
        /// </summary>
        private ISubject<bool> enableEmbeddedAudioChanged;

        /// <summary>
        /// 字幕の前処理を行うかどうか
        /// </summary>
        private ISubject<bool> enableSubtitlePreProcessingChanged;

        /// <summary>
        /// VideoSourceFileの字幕の前処理を行うかどうか
        /// </summary>
        private ISubject<bool> enableSubtitlePreProcessingForVideoSourceFileChanged;

        /// <summary>
        /// DeepScanを行うかどうか
        /// </summary>
        private ISubject<bool> enableSubtitlesDeepScanChanged;

        /// <summary>
        /// 外部字幕ファイルを自動で読み込むかどうか
        /// </summary>
        private ISubject<bool> enableAutoLoadExternalSubtitleFilesChanged;

        /// <summary>
        /// AppSettingに保存する用のPlayerの画面サイズ
        /// </summary>
        private ISubject<AXPlayerWrapper.DisplaySize> displaySizeChanged;

        /// <summary>
        /// プレイヤーのコントローラ
        /// </summary>
        private AXPlayerController axPlayerController;

        /// <summary>
        /// コマンド
        /// </summary>
        private MainPlayer.Data.Commands commands;

        /// <summary>
        /// 機能管理
        /// </summary>
        private FeaturesMgr featuresMgr;

        /// <summary>
        /// プレイヤーのコントローラのサービス
        /// </summary>
        private AXPlayerControllerService axPlayerControllerService;

        /// <summary>
        /// AudioMixerManager
        /// </summary>
        private AudioMixerManager.AudioMixerManager amm;

        /// <summary>
        /// AudioLoudnessManager
        /// </summary>
        private AudioLoudnessManager.AudioLoudnessManager alm;

        /// <summary>
        /// PlaylistManager
        /// </summary>
        private PlaylistManager plm;

        /// <summary>
        /// WAMPホストの管理
        /// </summary>
        private WampHostManager wampHostManager;
        #endregion
    }
}
