/*
 * Opens an asset package in the player. The calling thread deletes subtitle files generated next
 * to each video, then a thread-pool task does the rest: it reloads KDMs, builds a loading dialog
 * and calls base.LoadFile. If the cancel flag is still clear afterwards, it sets speaker layouts,
 * prepares subtitles, resolves mark-in, mark-out and start position, and decides on playback.
 * Timestamped stages go into a statistics object and the outcome into a LoadFileResult. UI work
 * goes through Application.Current.Dispatcher, and loadStart, mainLoadingAsset, subtitles and
 * cancelLoad are shared with the rest of the controller.
 */
using CaptionsDecoderLibrary;
using CommonClass;
using CommonClass.Applications;
using static CommonClass.Data.AssetPackage;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using CommonControls.Code.DCP.Encryption;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.Diagnostics;
using CommonControls.Controls.CustomMessageBox;
using CommonControls.Controls.MainPlayer.Dialog.LoadingAsset;
using CommonControls.resources;
using Ionic.Zip;
using IrisDB;
using Microsoft.Win32;
using Dorvorio.SubtitleEdit.Logic;
using Dorvorio.SubtitleEdit.Logic.SubtitleFormats;
using WampSharp.V2;
using Xceed.Wpf.AvalonDock.Layout;
using Point = System.Windows.Point;
using System.Windows.Threading;
using Config = CommonControls.Code.MainPlayer.ApplicationSettings.Config;

namespace CommonControls.Code.MainPlayer.Data {
	public partial class AXPlayerController: AXPlayerWrapper {
		public static bool AUTOMATIONTEST_SHOW_DLG_GENERATE_CACHED_THUMBNAIL_FILE = false;

		/// <summary>
		/// Public entry point. It passes no pre-play callback and leaves autoplay to the settings.
		/// It returns as soon as the background task starts, not when the file is loaded.
		/// </summary>
		public void LoadFile(AssetPackage assetPackage)
		{
			OpenFile(assetPackage);
		}

		/// <summary>
		/// methodBeforePlay runs on the UI thread after the loading dialog hides and before any
		/// playback starts. disableAutoPlay suppresses only the settings-driven autoplay, not a
		/// forced play from received arguments. Nothing happens at all while cancelLoad is set.
		/// </summary>
		private void OpenFile(AssetPackage assetPackage, Action methodBeforePlay = null, bool disableAutoPlay = false) {
			if (!cancelLoad)
			{
				// Collects a timestamped item at each stage. Besides the steps below,
				// ocxStatusChangedHandler adds items while base.LoadFile is running.
				LoadFileProcessingTimeStatistics stats = new LoadFileProcessingTimeStatistics();

				LoadFileResult loadFileResult = new LoadFileResult();

				stats.LogItems.Add(new LoadFileProcessingTimeStatisticsLogItem() {
					Description = "Start processing modules",
					LogTime = DateTime.Now
				});

				// Stays true for the whole load. In this file it is set back to false only by the
				// loading dialog's finished callback.
				loadStart = true;
				this.AddLogMessage(SPECIFY_AXPLAYERLOGDISPLAY.FILE_AND_MAIN);
				this.AddLogMessage("Load Start : " + DateTime.Now.ToString("HH:mm:ss.ffff"));

				#region catch created substitle file and remove.
				// For a video "D:\a\clip.mxf" this checks "D:\a\clip.sup", "clip.ass", "clip.ssa",
				// "clip.srt" and "clip.vtt". Only files carrying the GENERATED_SUB attribute are
				// deleted, so a user's own file with the same name is kept.
				string[] ext_sub_arr = { "sup", "ass", "ssa", "srt", "vtt" };
				foreach (VideoAsset video in assetPackage.videos)
				{
					foreach (string v_sub in ext_sub_arr)
					{
						string v_sub_path = Path.Combine(Path.GetDirectoryName(video.path), Path.GetFileNameWithoutExtension(video.path) + "." + v_sub);
						if (File.Exists(v_sub_path) && FileUtil.HasFileAttribute(v_sub_path, FileAttribute.GENERATED_SUB))
						{
							File.Delete(v_sub_path);
						}
					}
				}
				#endregion

				// The task starts immediately, so OpenFile returns before loading begins. Each
				// Dispatcher.Invoke inside blocks this worker thread until the UI thread has run
				// the delegate.
				new Task(() =>
				{
					LicenseMgr licMgr = LicenseMgr.Instance();

					bool success = false;

					// Local function so it can capture stats, loadFileResult, licMgr and the caller's
					// arguments. Every exception is caught at the bottom and only recorded in
					// loadFileResult and the log file, so a failure never reaches the caller.
					void LoadFileTask(LoadingAsset loadingDialog)
					{
						try
						{
							// Removing before adding keeps the handler attached once to the
							// dialog.
							loadingDialog.PropertyChanged -= MainLoadingAssetDialog_PropertyChanged;
							loadingDialog.PropertyChanged += MainLoadingAssetDialog_PropertyChanged;
							
							// Lets other members of the controller reach the dialog while loading.
							// The finished callback clears it again.
							mainLoadingAsset = loadingDialog;
							// Stops current playback before the new package replaces it.
							Stop();

							if (!assetPackage.isImageSequence)
							{
								if (licMgr.HasFlag(LicenseFlag.CPL_KDM_CHK))
								{
									//DCP Metadata
									KDMs dcpKDM = DCPManager.Instance().data.kdms;

									bool foundKeyButNotInvalidPeriod = false;

									// The loop stops at the first asset whose key is found but
									// outside its validity window. Other results, such as a key
									// that is not found, do not stop the load here.
									foreach (Asset asset in assetPackage.allAssets)
									{
										if (GetEncryptedKey(asset) == KDMs.GetEncryptedKeyResult.FOUND_BUT_NOT_VALID_PERIOD)
										{
											foundKeyButNotInvalidPeriod = true;
											break;
										}
									}

									if (foundKeyButNotInvalidPeriod)
									{
										if (isGUIMode())
										{
											MessageBox.Show(Strings.PlayEncryptedDCPOutsideTimeWindow_MessageBoxContent, Strings.PlayEncryptedDCPOutsideTimeWindow_MessageBoxTitle, MessageBoxButton.OK, MessageBoxImage.Error);
										}

										// Leaves before base.LoadFile is called, so nothing is loaded and
										// success stays false. The dialog is shown only in GUI
										// mode. In other modes the load just ends without a
										// message.
										return;
									}
								}
							}
							
							// This single settings instance is read throughout and is the one
							// saved when the 32-bit notice is dismissed.
							AppSettings appSet = AppSettingsManager.Instance.data;

							string videoFileName = "";

							// For image sequences, or a package with no videos, videoFileName
							// stays "", and that value reaches the log message below.
							if (!assetPackage.isImageSequence && assetPackage.videos.Count > 0)
							{
								videoFileName = assetPackage.videos.First().path;
							}

							// The state moves from LOADING_FILE here to PREPARING_SUBTITLES once
							// the file itself is loaded.
							loadingDialogState = LoadingDialogState.LOADING_FILE;

							// Clears the previous file's subtitle names and list first, so none of
							// them survive if this load fails or is cancelled.
							subtitleNames = null;

							if (subtitles != null)
							{
								subtitles.m_subtitlesList = new List<Subtitle>();
							}

							#region LOG
							if (annotations.loggedInUser != null)
							{
								string msg = "";

								// For an image sequence, the first sequence's directory is logged.
								// If there are no sequences, msg stays "" and is still logged.
								if (assetPackage.isImageSequence)
								{
									if (assetPackage.imageSequences != null && assetPackage.imageSequences.Count > 0)
									{
										msg = string.Format(Strings.LogUserOpenImageSequence, annotations.loggedInUser.userName, assetPackage.imageSequences[0].dirPath);
									}
								}
								else
								{
									msg = string.Format(Strings.LogUserOpenFile, annotations.loggedInUser.userName, videoFileName);
								}

								api.Log.Log(cPostGresDatabase.LogLevel.INFO, msg, assetPackage);
							}
							#endregion

							AssetPackage ap = null;

							// ap stays null when no cache is used. When it is set, it goes to
							// base.LoadFile with the original package, and its first video path
							// later replaces videoFileName for subtitle processing.
							if (fileCacheManager != null && annotations.loggedInUser != null)
							{
								// The cache is looked up only when a user is logged in, as in the
								// log region above.
								ap = fileCacheManager.getAssetPackageWithFilesFromCache(assetPackage, annotations.loggedInUser.userName);
							}

							// The handler is a local function that captures this run's stats, so
							// it is subscribed before base.LoadFile raises the ocxStatus changes
							// it records.
							PropertyChanged -= ocxStatusChangedHandler;
							PropertyChanged += ocxStatusChangedHandler;

							AXPlayerWrapper.LoadFileResult loadResult = base.LoadFile(assetPackage, ap);
							// The error code is copied whether the load succeeded or not.
							loadFileResult.ErrCode = loadResult.ErrCode;
							// A return code of 0 means success. Any other value with an empty
							// ErrMsg ends the load without an exception and without an entry in
							// loadFileResult.ErrMsgs.
							uint rs = loadResult.ReturnCode;

							stats.LogItems.Add(new LoadFileProcessingTimeStatisticsLogItem() {
								Description = "File loaded and continue other processing",
								LogTime = DateTime.Now
							});

							// cancelLoad is checked again after base.LoadFile, because the user can cancel
							// through the loading dialog while the file is opening.
							if (!cancelLoad)
							{
								if (rs == 0)
								{
									// Set when at least one track accepted the channel layout from
									// the package. Only then are metadata refreshed and the
									// waveform measurement considered.
									bool atLeastOneAudioFixed = false;

									if (this.currentAudioTracksInfo != null)
									{
										foreach (AXPlayerWrapper.AudioTracksInfo.TrackInfo track in this.currentAudioTracksInfo.tracks)
										{
											// The package's layout for a track is found through
											// the track's index data. Tracks without a layout, or
											// with an empty one, are left alone.
											AssetPackage.AudioTrack audioTrackFileSequenceProperties = this.currentAssetPackage?.getAudioTrackFileSequencePropertiesByAudioTrackIdxData(GetAudioTrackIdxDataByAudioTrackNo(track.trackNo));
											if (audioTrackFileSequenceProperties != null && !audioTrackFileSequenceProperties.channelLayout.IsNullOrEmpty())
											{
												if (SetAudioTrackSpeakerLayout(track.trackNo, audioTrackFileSequenceProperties.channelLayout))
												{
													atLeastOneAudioFixed = true;
												}
												else
												{
													// The warning puts the failure down to a
													// channel-count mismatch and prints the layout
													// joined with commas next to the track's channel
													// count. BeginInvoke queues the log write without
													// waiting for the UI thread.
													string msg = "Failed to set speaker layout to audio track (" + track.description + ")."
														+ Environment.NewLine
														+ audioTrackFileSequenceProperties.channelLayout.sJoin(",") + " does not contain the same number of channels from the track (Channel count : " + this.GetAudioTrackNoOfChannels(track.trackNo) + ").";

													Application.Current.Dispatcher.BeginInvoke((Action)(() => 
														logHandler?.LogData(msg, IXVELIO.Util.Logger.LogState.Warn)
														)
													);
												}

											}
										}
										if (atLeastOneAudioFixed)
										{
											RefreshAssetMetadata();

											if (appSet.audioWaveforms.autoStartLoudenssMeasurement)
											{
												StartAudioWaveMeasurement();
											}
										}
									}
								    

									//Measure each of Audio Track Loudness
									StartAudioTrackLoudnessMeasurement();

									ApplySettingsFromAssetPackage(assetPackage);

									SetControlTC_FromCurrentSetting();

									loadingDialogState = LoadingDialogState.PREPARING_SUBTITLES;

									List<string> subtitleFileNames = assetPackage.subtitles.Select(s => s.path).ToList();

									var subtitleCacheStorageFolder = appSet.subtitle.subtitleCache.storageFolder;

									string cachedASTFilePath = null;

									// Looked up only when the cache is enabled, a storage folder
									// is set and the package is not an image sequence. The
									// deep-scan flag is passed as 1 or 0. Otherwise
									// cachedASTFilePath stays null.
									if (appSet.subtitle.subtitleCache.enabled && subtitleCacheStorageFolder != null && !assetPackage.isImageSequence)
									{
										cachedASTFilePath = SubtitleCache.FileExistsInSubtitleCache(subtitleCacheStorageFolder, videoFileName, assetPackage.enableSubtitlesDeepScan ? 1 : 0, "ast");
									}

									List<Subtitles.Track> subTrackLst = PrepareSubtitleTrackListFromAssetPackage(assetPackage);

									// Stays 0 when no timecode string is available for frame 0.
									// Otherwise the string is converted at the current FrameRate
									// and handed to Subtitles.
									long timecodeStartFrame = 0;

									string tc_str = GetCurrentTimecodeString(0, false);
									if (tc_str != null)
									{
										timecodeStartFrame = tc_str.ConvertTimeCodeToFrame(FrameRate);
									}

									#region Occur First Time
									// The first load builds Subtitles and wires its three events
									// once. Later loads reuse the same object through SetData,
									// which takes the same argument list, so a change to one call
									// needs the same change in the other.
									if (subtitles == null)
									{
										subtitles = new Subtitles(this, FileUtil.CleanFilename(InstanceManager.Instance.pipeID),
											cachedASTFilePath,
											subTrackLst,
											assetPackage.enableSubtitlePreProcessingForVideoSourceFile,
											Config.Paths.AppTempDirectory,
											assetPackage.enableSubtitlesDeepScan
											, appSet.subtitle.showHiddenSubtitle, appSet.subtitle.ignorePositioning, appSet.subtitle.useCTCtimecode, appSet.subtitle.useTCRtimecode,
											appSet.playback.controlTimeCodeStart,
											assetPackage.isImageSequence,
											assetPackage.enableSubtitlePreProcessing,
											FrameRate,
											isDropFrame,
											timecodeStartFrame);

										subtitles.PropertyChanged -= Subtitles_PropertyChanged;
										subtitles.PropertyChanged += Subtitles_PropertyChanged;

										subtitles.StartSubtitleLangsDetectionEvent -= Subtitles_StartSubtitleLangsDetectionEvent;
										subtitles.StartSubtitleLangsDetectionEvent += Subtitles_StartSubtitleLangsDetectionEvent;

										subtitles.SubtitleLangsDetectedEvent -= Subtitles_SubtitleLangsDetectedEvent;
										subtitles.SubtitleLangsDetectedEvent += Subtitles_SubtitleLangsDetectedEvent;
									}
									#endregion
									else
									{
										// Removes the previous file's temporary subtitle files
										// before the new data replaces them.
										subtitles.RemoveTempFiles();

										// Occur when change file after created Subtitles
										subtitles.SetData(FileUtil.CleanFilename(InstanceManager.Instance.pipeID),
												  cachedASTFilePath,
												  subTrackLst, assetPackage.enableSubtitlePreProcessingForVideoSourceFile,
												  Config.Paths.AppTempDirectory,
												  assetPackage.enableSubtitlesDeepScan,
												  appSet.subtitle.showHiddenSubtitle, appSet.subtitle.ignorePositioning, appSet.subtitle.useCTCtimecode, appSet.subtitle.useTCRtimecode,
												  appSet.playback.controlTimeCodeStart,
												  assetPackage.isImageSequence,
												  assetPackage.enableSubtitlePreProcessing,
												  FrameRate,
												  isDropFrame,
												  timecodeStartFrame
											  );
									}

									// A fresh set for each load. ProcessSubtitles fills it, and
									// its SCC and PAC lists are passed on to
									// AutoLoadExternalSubtitleFiles near the end.
									unresolvedSubtitleFiles = new UnresolvedSubtitleFiles();

									stats.LogItems.Add(new LoadFileProcessingTimeStatisticsLogItem() {
										Description = "Subtite pre-processing",
										LogTime = DateTime.Now
									});

									string vidpath = videoFileName;

									if (ap != null && ap.videos != null && ap.videos.Count > 0)
									{
										vidpath = ap.videos.First().path;
									}

									// The progress callback hops to the UI thread because the
									// dialog is a WPF element and this code runs on the worker
									// thread.
									subtitles.ProcessSubtitles(vidpath,
										(string s) =>
										{
											Application.Current.Dispatcher.Invoke(() =>
											{
												loadingDialog.DisplayText(s);
											});
										},
										unresolvedSubtitleFiles
										);

									stats.LogItems.Add(new LoadFileProcessingTimeStatisticsLogItem() {
										Description = "Subtite pre-processing finished and continue other processing",
										LogTime = DateTime.Now
									});

									Application.Current.Dispatcher.Invoke(() =>
									{
										loadingDialog.DisplayText(Strings.LoadFile_LoadingFiles);
									});

									// Ordering descending on a bool puts embedded subtitles (true)
									// before external ones (false). LINQ ordering is stable, so
									// each group keeps its previous order.
									subtitles.m_subtitlesList = subtitles.m_subtitlesList.OrderByDescending(o => o.IsEmbedded).ToList();

									bool hasErrors = false;
									// Warnings set hasErrors just as errors do, and one message
									// box covers all subtitles.
									foreach (var sub in subtitles.m_subtitlesList)
									{
										if(sub.Errors != null && sub.Errors.Count > 0)
										{
											hasErrors = true;
										}

										if(sub.Warnings != null && sub.Warnings.Count > 0)
										{
											hasErrors = true;
										}	
									}

									if (hasErrors && Instance().isGUIMode())
									{
										Application.Current.Dispatcher.Invoke(() =>
										{
											//Show Message Box of the error
											MessageBox.Show(mainWindowAsOwner, Strings.ErrorsInSubtitleFiles, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Warning);
										});
									}

									subtitles.SetSubtitleOffsetsFromAssetPackage(assetPackage);
									subtitles.SetSubtitleUserDefinedMetadata(assetPackage);

									// The cached AST file is written only under the same cache
									// conditions as the lookup, plus pre-processing. It is keyed
									// by videoFileName, not by the cached vidpath.
									if (assetPackage.enableSubtitlePreProcessing && appSet.subtitle.subtitleCache.enabled && !assetPackage.isImageSequence)
									{
										subtitles.CreateCachedASTFile(videoFileName);
									}

									// Initialise runs on the UI thread, and offsets are updated
									// only when at least one subtitle exists.
									Application.Current.Dispatcher.Invoke(() => {
										subtitles.Initialise();
									});
									
									if (subtitles.m_subtitlesList.Count > 0)
									{
										Application.Current.Dispatcher.Invoke(() =>
										{
											UpdateSubtitleOffsets(true);
										});
									}

									// The subtitle track selection is reset to 0 for the new file.
									_AXPlayer.SubtitlesTrack = 0;

									SelectAudioTrackForM3U8AssetPackage(assetPackage);

									// Waveform data loads only for the main instance, with the
									// comments feature enabled, the licence check passed and the
									// waveform panel visible.
									if (!notForMainInstance)
									{
										if (IXVELIO.ProgramPattern.Singleton<FeaturesMgr>.Instance.IsEnable(FeaturesMgr.Feature.COMMENTS_AND_ANNOTATIONS))
										{
											if (licMgr.HasFlag(LicenseFlag.COMMENTANNO_CHK_SERVER_ACCESS | LicenseFlag.COMMENTANNO_CHK_LOCAL_ACCESS))
											{
												LayoutAnchorable actualLayoutAnchorable = MainDockingManager.Instance().GetPanel(MainDockingManager.AppDockPanel.PanelID.AudioWaveforms).actualLayoutAnchorable;
												if (actualLayoutAnchorable != null && actualLayoutAnchorable.IsVisible)
												{
													LoadAudioWaveformData();
												}
											}
										}
									}

									// Set inside the UI block when a start-position seek is
									// issued. A seek suppresses settings-driven autoplay, though
									// not a forced play.
									bool doSearch = false;

									Application.Current.Dispatcher.Invoke(() =>
									{
										// The "don't show again" text sits on the OK button, so
										// only an OK result clears the setting and saves it. The
										// button labelled OK returns Cancel and just closes. The
										// box is owned by the loading dialog and shown only in GUI
										// mode.
										if (!Config.IS_64_BIT_BUILD && isHigherThanHDFiles ==true && appSet.general.showPlayHigherThanHD_in_32bitPlayer_Notice)
										{
											CustomMessageBox custom = new CustomMessageBox();

											custom.Title = Strings.PlayHigherThanHD_in_32bitPlayer_Notice_MessageBoxTitle;

											TextBlock tb = new TextBlock()
											{
												Text = Strings.PlayHigherThanHD_in_32bitPlayer_Notice_MessageBoxContent,
												Margin = new Thickness(0, 0, 0, 20),
												TextWrapping = TextWrapping.Wrap
											};

											custom.Content = tb;
											custom.Width = 400;
											custom.SizeToContent = SizeToContent.Height;

											custom.icon = MessageBoxImage.Warning;
											custom.TEXT_Okay = Strings.DontShowAgain;
											custom.TEXT_Cancel = Strings.OK;
											custom.button = MessageBoxButton.OKCancel;

											custom.Owner = loadingDialog;
											custom.CanMaximize = false;
											custom.CanMinimize = false;

											if (isGUIMode())
											{
												if (custom.ShowDialog() == MessageBoxResult.OK)
												{
													appSet.general.showPlayHigherThanHD_in_32bitPlayer_Notice = false;
													appSet.Save();
												}
											}
										}

										// A volume in the package wins. Otherwise the current
										// volume is written back into the package, so the package
										// always carries one afterwards.
										if (assetPackage.volume.HasValue)
										{
											volume = assetPackage.volume.Value;
										}
										else
										{
											assetPackage.volume = volume;
										}

										// Uses playStartFrame as it stands before the mark-in
										// below can replace it.
										positionForTrack = playStartFrame;
										currentPosition = playStartFrame;

										#region Set Mark In/Out
										AssetPackage.MarkInOutPosition markInPos = assetPackage.markInPosition;
										// An in point is resolved only when markIn is not set yet
										// and the position is not handled. Timecode is tried
										// first, then control timecode, then time, each by a
										// blocking search. A null result leaves markIn unset.
										if (!assetPackage.markIn.HasValue && markInPos != null && !markInPos.handled)
										{
											long? foundInPoint = null;

											if (!markInPos.timecode.IsNullOrEmpty())
											{
												foundInPoint = GetFrameNoBySearch(AXPlayerWrapper.SearchTC_Mode.TCR_BLOCKING, markInPos.timecode);
											}
											else if (!markInPos.controlTimecode.IsNullOrEmpty())
											{
												foundInPoint = GetFrameNoBySearch(AXPlayerWrapper.SearchTC_Mode.CTC_BLOCKING, markInPos.controlTimecode);
											}
											else if (!markInPos.time.IsNullOrEmpty())
											{
												foundInPoint = GetFrameNoBySearch(AXPlayerWrapper.SearchTC_Mode.TIME_BLOCKING, markInPos.time);
											}

											if (foundInPoint != null)
											{
												assetPackage.markIn = foundInPoint;
											}
										}

										AssetPackage.MarkInOutPosition markOutPos = assetPackage.markOutPosition;
										// The out point is resolved the same way and in the same
										// precedence order as the in point.
										if (!assetPackage.markOut.HasValue && markOutPos!=null && !markOutPos.handled)
										{
											long? foundOutPoint = null;

											if (!markOutPos.timecode.IsNullOrEmpty())
											{
												foundOutPoint = GetFrameNoBySearch(AXPlayerWrapper.SearchTC_Mode.TCR_BLOCKING, markOutPos.timecode);
											}
											else if (!markOutPos.controlTimecode.IsNullOrEmpty())
											{
												foundOutPoint = GetFrameNoBySearch(AXPlayerWrapper.SearchTC_Mode.CTC_BLOCKING, markOutPos.controlTimecode);
											}
											else if (!markOutPos.time.IsNullOrEmpty())
											{
												foundOutPoint = GetFrameNoBySearch(AXPlayerWrapper.SearchTC_Mode.TIME_BLOCKING, markOutPos.time);
											}

											if (foundOutPoint != null)
											{
												assetPackage.markOut = foundOutPoint;
											}
										}

										// Resolved or given marks become the play range. Both
										// notifications fire even when neither mark is set.
										if (assetPackage.markIn.HasValue)
										{
											playStartFrame = assetPackage.markIn.Value;
										}
										if (assetPackage.markOut.HasValue)
										{
											playEndFrame = assetPackage.markOut.Value;
										}

										OnPropertyChanged("playStartFrame");
										OnPropertyChanged("playEndFrame");
										#endregion
										

										#region Set Initial Position
										AssetPackage.StartPosition startPos = assetPackage.startPosition;

										// A frame number takes precedence, then timecode, control
										// timecode and time, each searched without blocking.
										// handled is set even when every field is empty, so a
										// package's start position is applied at most once.
										if (startPos != null && !startPos.handled)
										{
											if (startPos.frame.HasValue)
											{
												Search(0, 0, 0, 0, AXPlayerWrapper.SearchTC_Mode.FRAME, startPos.frame.Value);
												doSearch = true;
											}
											else if (!startPos.timecode.IsNullOrEmpty())
											{
												SearchByTimeOrTimecodeString(AXPlayerWrapper.SearchTC_Mode.TCR_NON_BLOCKING, startPos.timecode);
												doSearch = true;
											}
											else if (!startPos.controlTimecode.IsNullOrEmpty())
											{
												SearchByTimeOrTimecodeString(AXPlayerWrapper.SearchTC_Mode.CTC_NON_BLOCKING, startPos.controlTimecode);
												doSearch = true;
											}
											else if (!startPos.time.IsNullOrEmpty())
											{
												SearchByTimeOrTimecodeString(AXPlayerWrapper.SearchTC_Mode.TIME_NON_BLOCKING, startPos.time);
												doSearch = true;
											}

											startPos.handled = true;
										}
										#endregion
									});

									// Image sequences are not added to recent files.
									if (!assetPackage.isImageSequence)
									{
										Application.Current.Dispatcher.Invoke(() =>
										{
											RecentFiles_Add(assetPackage);
										});
									}

									OnPropertyChanged("isLoaded");

									inClearTrackBarState = false;
									this.positionInfo.Clear();

									// The default MXF timecode track is used only when the package
									// supplied none.
									if (!AddedTimecodeTrackFromAssetPackage())
									{
										SetDefaultMXFTimecodeTrack();
									}

									SetDefaultLiveCaptionTrack();

									LoadDolbyVisionMetadataFilesFromAssetPackage(assetPackage);

									//Auto Load subtitle files defined in asset package
									AutoLoadRelatedFiles();
									AutoLoadExternalSubtitleFiles(unresolvedSubtitleFiles.unresolvedSCCFiles, unresolvedSubtitleFiles.unresolvedPACFiles);

									// A new list, so later changes to subtitles.subtitleNames do
									// not alter this copy.
									this.subtitleNames = new List<string>(this.subtitles.subtitleNames);

									success = true;
									
									// The order on the UI thread is: run the caller's callback,
									// hide the dialog, then decide on playback. An unhandled
									// forcePlay in the received arguments plays regardless of
									// doSearch, disableAutoPlay and the autoplay setting, and is
									// marked handled.
									Application.Current.Dispatcher.Invoke(() =>
									{
										methodBeforePlay?.Invoke();

										loadingDialog.Hide();

										InstanceManager instMgr = InstanceManager.Instance;
										if(!instMgr.currentReceivedArgs.forcePlay_HANDLED && instMgr.currentReceivedArgs.forcePlay)
										{
											instMgr.args.forcePlay_HANDLED = true;
											Play();
										}else if (!doSearch && appSet.playback.autoPlayOnLoad && !disableAutoPlay)
										{
											stats.LogItems.Add(new LoadFileProcessingTimeStatisticsLogItem() {
												Description = "Starting playback",
												LogTime = DateTime.Now
											});
											Play();
											stats.LogItems.Add(new LoadFileProcessingTimeStatisticsLogItem() {
												Description = "Playback started",
												LogTime = DateTime.Now
											});
										}
									});

									// EndTime is recorded only on this successful path.
									stats.EndTime = DateTime.Now;
								}
								else
								{
									// A nonzero return code without a message ends the load
									// silently. Only a non-empty message becomes an error entry.
									if (!String.IsNullOrEmpty(loadResult.ErrMsg))
									{
										string s = loadResult.ErrMsg;
										// Thrown only to reach the catch below, which records the
										// message in loadFileResult.ErrMsgs.
										throw new Exception(s);
									}
								}
							}
							else
							{
								// On cancellation, the flag is recorded and whatever base.LoadFile
								// opened is unloaded.
								loadFileResult.Cancelled = true;
								UnloadFiles();
							}
						}
						catch (Exception ex)
						{
							// The log file gets both the message and the stack trace, while
							// loadFileResult keeps only the message.
							loadFileResult.ErrMsgs.Add(ex.Message);
							Log.Instance.AddAccessToFile(ex.Message);
							Log.Instance.AddAccessToFile(ex.StackTrace);
						}
					}

					// KDMs are reloaded from the KDM folder before the key check in LoadFileTask,
					// so GetEncryptedKey runs against the current key set.
					if(!assetPackage.isImageSequence && licMgr.HasFlag(LicenseFlag.CPL_KDM_CHK))
					{ 	
						//DCP
						DCPManager dcpMgr = DCPManager.Instance();
						dcpMgr.data.kdms.Load();

						//Handle KDM Decryption
						KDMs kdms = dcpMgr.data.kdms;
					}

					// The dialog is a WPF window, so it is created on the UI thread. Invoke hands
					// the instance back to this worker thread.
					LoadingAsset loadingDialog = Application.Current.Dispatcher.Invoke(() => new LoadingAsset()
					{
						assetPackage = assetPackage,
					});

					// Each status is logged as the name of the stage that follows it: LOADSTARTED
					// is logged as "Loading video", VIDEOLOADED as "Loading timecode",
					// TIMECODELOADED as "Loading audio" and AUDIOLOADED as "Loading subtitle".
					// Other properties and statuses are ignored.
					void ocxStatusChangedHandler(object sender, PropertyChangedEventArgs e)
					{
						if (e.PropertyName == "ocxStatus")
						{
							if (ocxStatus == AXPlayerWrapper.StatusChanged.LOADSTARTED)
							{
								stats.LogItems.Add(new LoadFileProcessingTimeStatisticsLogItem() {
									Description = "Loading video",
									LogTime = DateTime.Now
								});

								return;
							}

							if (ocxStatus == AXPlayerWrapper.StatusChanged.VIDEOLOADED)
							{
								stats.LogItems.Add(new LoadFileProcessingTimeStatisticsLogItem() {
									Description = "Loading timecode",
									LogTime = DateTime.Now
								});

								return;
							}

							if (ocxStatus == AXPlayerWrapper.StatusChanged.TIMECODELOADED)
							{
								stats.LogItems.Add(new LoadFileProcessingTimeStatisticsLogItem() {
									Description = "Loading audio",
									LogTime = DateTime.Now
								});

								return;
							}

							if (ocxStatus == AXPlayerWrapper.StatusChanged.AUDIOLOADED)
							{
								stats.LogItems.Add(new LoadFileProcessingTimeStatisticsLogItem() {
									Description = "Loading subtitle",
									LogTime = DateTime.Now
								});

								return;
							}
						}
					}

					// Cancelling from the dialog goes through CancelOpeningFile. The load itself
					// checks cancelLoad after base.LoadFile returns.
					loadingDialog.canceled = (LoadingAsset canceledDialog) => {

						CancelOpeningFile(canceledDialog);
					};

					// Resets the shared load flags once the dialog reports it has finished.
					loadingDialog.finished = (LoadingAsset finishedDialog) => {

						inClearTrackBarState = false;
						mainLoadingAsset = null;
						loadStart = false;
					};

					// The automation hook runs before loading starts.
					autotest_onLoadFile();
					// Runs on this task's thread after both dialog callbacks are assigned, so a
					// cancel can be handled while the file loads.
					LoadFileTask(loadingDialog);
				}).Start();
			}
		}
	
	}
}
