/*
 * Exposes player operations as async methods. Each one wraps a single action in TaskRun or
 * TaskRunInMainUIThread and forwards it to the shared axPlayerController, the screen overlay
 * commands, the docking manager, application settings or the audio mixer singleton. When a call
 * passes actionInMainUIThread false, the body does its own marshaling. Steps that touch panels,
 * subtitles or mixer objects go through Application.Current.Dispatcher.Invoke, which blocks until
 * the UI thread has run them. Mixer methods turn a track index into a track through GetMixingTrack
 * and do nothing when the track, channel or preset is not found. Many bodies catch and discard
 * exceptions, so callers see a completed task either way, and the value-returning methods fall
 * back to null or 0.
 */
using CommonControls.Code;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AudioMixerManager;
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using CommonControls.Code.MainPlayer.AudioMixerManager.Profiles;
using CommonControls.Code.MainPlayer.AudioMixerManager.Profiles.Data;
using CommonControls.Code.MainPlayer.Commands;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.Subtitles;
using CommonControls.Code.MainPlayer.WebSocket.Services;
using Dorvorio.SubtitleEdit.Logic;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.ProgramPattern;
using IXVELIO.Util;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using WampSharp.V2;
using WampSharp.V2.Rpc;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings;
using Subtitle = Dorvorio.SubtitleEdit.Logic.Subtitle;
using static CommonControls.Code.MainPlayer.AudioMixerManager.Data.MixingTrack;
using static CommonControls.Code.MainPlayer.Data.AXPlayerController;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using static CommonControls.Code.MainPlayer.WebSocket.Services.IAXPlayerControllerService;
using static WampSharp.V2.Core.Contracts.WampRpcOperationCalleeRegistrationInterceptor;
using static WampSharp.V2.Rpc.RemoteProcedure;

namespace CommonControls.Code.MainPlayer.WebSocket.Services
{
    public partial class AXPlayerControllerService : IAXPlayerControllerService
    {

        /// <summary>
        /// Sets the mark-out point on the UI thread; a null position is passed through unchanged,
        /// leaving the controller to decide what null means.
        /// </summary>
        public async Task SetMarkOut(long? position = null)
        {
            await TaskRunInMainUIThread(() =>
            {
                axPlayerController.SetMarkOut(position);
            }); 
        }

        /// <summary>
        /// Clears both markers at once through the controller's ResetMarkers, run on the UI thread
        /// like SetMarkOut.
        /// </summary>
        public async Task ResetMarkInOut()
        {
             await TaskRunInMainUIThread(() =>
            {
                axPlayerController.ResetMarkers();
            });
        }

        /// <summary>
        /// Shows or hides a docking panel on behalf of a remote session, and records that session
        /// while the change is in progress.
        /// </summary>
        public async Task SetToolPanelVisible(MainDockingManager.AppDockPanel.PanelID panelID, bool visible, string fromSessionID)
        {
            await TaskRun(() =>
            {
                // Before the docking manager reports ready, the request is dropped rather than
                // queued, so a call made too early has no effect.
                if (!axPlayerController.dockingManagerIsReady)
                {
                    return;
                }
                MainDockingManager mdm = MainDockingManager.Instance(null);
                MainDockingManager.AppDockPanel adp = mdm.GetPanel(panelID);
                // An unknown panel ID yields no panel and the call ends quietly.
                if (adp == null)
                {
                    return;
                }
                // The show/hide itself must run on the UI thread, so it is dispatched
                // synchronously from the background body.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    // The lock serializes concurrent remote requests, so only one session ID at a
                    // time is held in the shared field.
                    lock (lockObj)
                    {
                        // While ShowPanel or HidePanel runs, the field holds the requesting
                        // session ID; code that reacts to the panel change during this window can
                        // read it to tell which session caused it.
                        isSettingToolPanelStateFromWampWithSessionID = fromSessionID;
                        try
                        {
                            if (visible)
                            {
                                mdm.ShowPanel(adp);
                            }
                            else
                            {
                                mdm.HidePanel(adp);
                            }
                        }
                        catch (Exception e)
                        {
                            
                        }
                        finally
                        {
                            // Cleared in finally so the session ID never outlives this one call,
                            // even when show/hide throws; the exception itself is discarded.
                            isSettingToolPanelStateFromWampWithSessionID = null;
                        }
                    }
                });
            }, actionInMainUIThread: false);
        }

        /// <summary>
        /// The scope setters from here on forward one value to the controller without UI-thread
        /// dispatch and without any validation in this layer.
        /// </summary>
        public async Task SetVectorscopeColorMatrix(VectorscopeColorMatrix inColorMatrix)
        {
            await TaskRun(() =>
            {
                axPlayerController.SetVectorscopeColorMatrix(inColorMatrix);
            }, actionInMainUIThread: false);
        }
        public async Task SetVectorscopeColorRange(VectorscopeColorRange in_color_range)
        {
            await TaskRun(() =>
            {
                axPlayerController.SetVectorscopeColorRange(in_color_range);
            }, actionInMainUIThread: false);
        }
        public async Task SetVectorscopeGraticulePercent(AppSettings.Vectorscope.GraticulePercentType in_graticule_percent)
        {
            await TaskRun(() =>
            {
                axPlayerController.SetVectorscopeGraticulePercent(in_graticule_percent);
            }, actionInMainUIThread: false);
        }

        public async Task SetSpectrascopeColorRange(SpectrascopeColorRange in_color_range)
        {
            await TaskRun(() =>
            {
                axPlayerController.SetSpectrascopeColorRange(in_color_range);
            }, actionInMainUIThread: false);
        }
        public async Task SetSpectrascopeMode(SpectrascopeMode in_value)
        {
            await TaskRun(() =>
            {
                axPlayerController.SetSpectrascopeMode(in_value);
            }, actionInMainUIThread: false);
        }
        public async Task SetSpectrascopeRGBMatrix(SpectrascopeRGBMatrix in_value)
        {
            await TaskRun(() =>
            {
                axPlayerController.SetSpectrascopeRGBMatrix(in_value);
            }, actionInMainUIThread: false);
        }
        public async Task SetSpectrascopeGraticule(SpectrascopeGraticule in_value)
        {
            await TaskRun(() =>
            {
                axPlayerController.SetSpectrascopeGraticule(in_value);
            }, actionInMainUIThread: false);
        }
        public async Task SetWaveformColorRange(WaveformColorRange in_color_range)
        {
            await TaskRun(() =>
            {
                axPlayerController.SetWaveformColorRange(in_color_range);
            }, actionInMainUIThread: false);
        }
        public async Task SetWaveformMode(WaveformMode in_mode)
        {
            await TaskRun(() =>
            {
                axPlayerController.SetWaveformMode(in_mode);
            }, actionInMainUIThread: false);
        }
        /// <summary>
        /// Toggles rather than sets, so two quick calls cancel each other out; callers cannot
        /// choose the resulting state.
        /// </summary>
        public async Task ToggleWaveformShowGraticules()
        {
            await TaskRun(() =>
            {
                axPlayerController.ToggleWaveformShowGraticules();
            }, actionInMainUIThread: false);
        }
        /// <summary>
        /// Also a toggle, flipping the combined EOTF graph setting each time it is called.
        /// </summary>
        public async Task ToggleWaveformEOTFModeGraphCombined()
        {
            await TaskRun(() =>
           {
               axPlayerController.ToggleWaveformEOTFModeGraphCombined();
           }, actionInMainUIThread: false);
        }
        public async Task SetWaveformEOTFModeGraphType(WaveformEOTFModeGraphType in_type)
        {
            await TaskRun(() =>
           {
               axPlayerController.SetWaveformEOTFModeGraphType(in_type);
           }, actionInMainUIThread: false);
        }

        /// <summary>
        /// Writes the phase meter's audio source straight into the shared settings data object; if
        /// the settings are not loaded (data is null), the request is ignored.
        /// </summary>
        public async Task setAudioPhaseMeterAudioSource(AXPlayerController.AudioSource audioSource)
        {
            await TaskRun(() =>
            {
                CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings AppSettings = CommonControls.Code.MainPlayer.ApplicationSettings.AppSettingsManager.Instance.data;
                if(AppSettings != null)
                {
                    AppSettings.audioPhaseMeter.audioSource = audioSource;
                }
            }, actionInMainUIThread: false);
        }
        /// <summary>
        /// Same pattern as the phase meter setter, but targets the loudness monitor's audio source
        /// field in the shared settings.
        /// </summary>
        public async Task setAudioLoudnessMonitorAudioSource(AXPlayerController.AudioSource audioSource)
        {
            await TaskRun(() =>
            {
                CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings AppSettings = CommonControls.Code.MainPlayer.ApplicationSettings.AppSettingsManager.Instance.data;
                if (AppSettings != null)
                {
                    AppSettings.loudnessMonitor.audioSource = audioSource;
                }
            }, actionInMainUIThread: false);
        }

        /// <summary>
        /// The socket window size setters forward only width and height; the last two controller
        /// arguments are always passed as 0 from this layer.
        /// </summary>
        public async Task SetSocketAudioLevelMeterWindowSize(int width,int height)
        {
            await TaskRun(() =>
            {
                axPlayerController.SetSocketAudioMeterWindowSize(width, height,0,0);
            }, actionInMainUIThread: false);
        }
        public async Task SetSocketAudioWaveformsWindowSize(int width, int height)
        {
            await TaskRun(() =>
            {
                axPlayerController.SetSocketAudioWaveformWindowSize(width, height,0,0);
            }, actionInMainUIThread: false);
        }
        public async Task SetSocketAudioPhaseMeterWindowSize(int width, int height)
        {
            await TaskRun(() =>
            {
                axPlayerController.SetSocketAudioPhaseWindowSize(width, height,0,0);
            }, actionInMainUIThread: false);
        }
        public async Task SetSocketVectorscopeWindowSize(int width, int height)
        {
            await TaskRun(() =>
            {
                axPlayerController.SetSocketVectorscopeWindowSize(width, height, 0, 0);
            }, actionInMainUIThread: false);
        }
        public async Task SetSocketWaveformWindowSize(int width, int height)
        {
            await TaskRun(() =>
            {
                axPlayerController.SetSocketWaveformWindowSize(width, height, 0, 0);
            }, actionInMainUIThread: false);
        }
        public async Task SetSocketSpectrascopeWindowSize(int width, int height)
        {
            await TaskRun(() =>
            {
                axPlayerController.SetSocketSpectrascopeWindowSize(width, height, 0, 0);
            }, actionInMainUIThread: false);
        }

        /// <summary>
        /// Routes one overlay toggle request by flag. The master Enable switch is toggled without a
        /// CanExecute check; every other flag is toggled only when its command's CanExecute allows
        /// it.
        /// </summary>
        public async Task ScreenOverlayToggle(OverlayFlag overlayFlag)
        {
            await TaskRun(() =>
            {
                // The screen overlay command object supplies the CanExecute guards, and for the
                // HDR flags it also performs the toggle itself.
                CommonControls.Code.MainPlayer.Commands.ScreenOverlay so = commands.screenOverlay;
                if (overlayFlag == OverlayFlag.Enable) //master switch
                {
                    axPlayerController.ScreenOverlayToggle(overlayFlag);
                }
                else if (overlayFlag == OverlayFlag.Time)
                {
                    // The Time flag uses a dedicated position toggle rather than the generic
                    // ScreenOverlayToggle call used by the other flags.
                    if (so.TogglePositionDisplay_CanExecute())
                    {
                        axPlayerController.ScreenOverlayPositionToggle();
                    }
                }
                else if (overlayFlag == OverlayFlag.AudioLevels)
                {
                    if (so.ToggleAudioLevels_CanExecute())
                    {
                        axPlayerController.ScreenOverlayToggle(overlayFlag);
                    }
                }
                else if (overlayFlag == OverlayFlag.FileInfo)
                {
                    if (so.ToggleVideoProperties_CanExecute())
                    {
                        axPlayerController.ScreenOverlayToggle(overlayFlag);
                    }
                }
                else if (overlayFlag == OverlayFlag.Subtitles)
                {
                    if (so.ToggleClosedCaptions_CanExecute())
                    {
                        axPlayerController.ScreenOverlayToggle(overlayFlag);
                    }
                }
                else if (overlayFlag == OverlayFlag.CaptionGrid)
                {
                    if (so.ToggleCaptionGrid_CanExecute())
                    {
                        axPlayerController.ScreenOverlayToggle(overlayFlag);
                    }
                }
                else if (overlayFlag == OverlayFlag.Graticules)
                {
                    if (so.ToggleGraticules_CanExecute())
                    {
                        axPlayerController.ScreenOverlayToggle(overlayFlag);
                    }
                }
                else if (overlayFlag == OverlayFlag.CustomImage)
                {
                    if (so.ToggleCustomImage_CanExecute())
                    {
                        axPlayerController.ScreenOverlayToggle(overlayFlag);
                    }
                }
                else if (overlayFlag == OverlayFlag.CustomText)
                {
                    if (so.ToggleCustomText_CanExecute())
                    {
                        axPlayerController.ScreenOverlayToggle(overlayFlag);
                    }
                }
                else if (overlayFlag == OverlayFlag.NameDropper)
                {
                    if (so.ToggleNameDropper_CanExecute())
                    {
                        axPlayerController.ScreenOverlayToggle(overlayFlag);
                    }
                }
                else if (overlayFlag == OverlayFlag.HDRLineRange)
                {
                    // HDR line range and histogram are toggled through the command's DoToggle
                    // methods instead of the controller. Any flag not matched by this chain falls
                    // through and nothing happens.
                    if (so.ToggleHDRLineRange_CanExecute())
                    {
                        so.DoToggleHDRLineRange();
                    }
                }
                else if (overlayFlag == OverlayFlag.HDRHistogram)
                {
                    if (so.ToggleHDRHistogram_CanExecute())
                    {
                        so.DoToggleHDRHistogram();
                    }
                }
            }, actionInMainUIThread: false);
        }

        /// <summary>
        /// Flips the SDI overlay flag only when the command allows it; the new state is the inverse
        /// of whatever the controller holds now.
        /// </summary>
        public async Task SDIOverlayToggle()
        {
            await TaskRun(() =>
            {
                if (commands.screenOverlay.ToggleSDIOverlay_CanExecute())
                {
                    axPlayerController.SDIOverlayEnabled = !(axPlayerController.SDIOverlayEnabled);
                }
            } , actionInMainUIThread: false);
        }

        /// <summary>
        /// Exact-size and full-size grabs are delegated to the controller; their results are not
        /// returned to the caller.
        /// </summary>
        public async Task screenGrabExactSize()
        {
            await TaskRun(() =>
            {
                axPlayerController.screenGrabExactSize();
            }, actionInMainUIThread: false);
        }

        public async Task screenGrabFullSize()
        {
            await TaskRun(() =>
            {
                axPlayerController.screenGrabFullSize();
            }, actionInMainUIThread: false);
        }

        /// <summary>
        /// Captures the screen and returns its bytes. For the duration of the grab, the overlay
        /// master switch is made to match the SDI overlay flag, so the image shows overlays exactly
        /// when the SDI overlay is on.
        /// </summary>
        public async Task<byte[]> screenGrab(int iMode)
        {
            // Assigned inside the synchronous Dispatcher.Invoke and read after it returns, so the
            // outer lambda sees the captured bytes. If capture never assigns it, null is returned.
            byte[] image = null;
            return await TaskRunInMainUIThread(null, () =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                    {
                        bool curioSDIOverlayIsEnabled = axPlayerController.SDIOverlayEnabled;
                        bool axORSDIOverlayisEnable = axPlayerController.OverlayIsEnable(OverlayFlag.Enable);
                        // Example: SDI overlay on and master overlay off means the overlay is
                        // switched on, the frame is grabbed, then it is switched off again. When
                        // both flags already agree, nothing is changed.
                        if (curioSDIOverlayIsEnabled != axORSDIOverlayisEnable)
                        {
                            axPlayerController.OverlaySet(OverlayFlag.Enable, curioSDIOverlayIsEnabled);
                        }
                        // iMode is cast directly to eScreenGrabMode, so callers must send the
                        // numeric value of the intended mode.
                        image = axPlayerController.GetScreenBitmapIntoByteArray((AXPlayerController.eScreenGrabMode)iMode);
                        if (curioSDIOverlayIsEnabled != axORSDIOverlayisEnable)
                        {
                            // Restores the master switch to the value read before the grab. The
                            // condition is recomputed from the two saved locals, so it matches the
                            // earlier branch.
                            axPlayerController.OverlaySet(OverlayFlag.Enable, axORSDIOverlayisEnable);
                        }
                    });
                return image;
            });
        }

        /// <summary>
        /// Returns a subtitle image file's bytes, or null. A file is read only when the subtitle
        /// manager exists, lists the path in its temp directory list, and the file is on disk.
        /// </summary>
        public async Task<byte[]> GetSubtitleTextAsImage(string sFilename)
        {
            byte[] image = null;
            return await TaskRun(null, () =>
            {
                try
                {
                    // The temp-directory membership check limits reads to files the subtitle
                    // manager itself registered; any other path returns null even if it exists.
                    if (axPlayerController.subtitles != null && axPlayerController.subtitles.IsInTempDirList(sFilename) && System.IO.File.Exists(sFilename))
                    {
                        image = FileUtil.GetBytesFromFile(sFilename, false);
                    }
                }
                catch (Exception e)
                {
                }
                // Any exception from the checks or the read is swallowed, and image stays null for
                // the caller.
                return image;
            }, actionInMainUIThread: false);
        }

        /// <summary>
        /// Forwards viewer selection only when subtitles are loaded; otherwise the request is
        /// dropped.
        /// </summary>
        public async Task SelectSubtitleIndexForSubtitleViewer(int iIndex, int iViewerNumber)
        {
            await TaskRun(() =>
            {
                if (axPlayerController.subtitles != null)
                {
                    axPlayerController.subtitles.IASelectSubtitleIndexForSubtitleViewer(iIndex, iViewerNumber);
                }
            }, actionInMainUIThread: false);
        }
        /// <summary>
        /// Returns the selected index for a viewer, or 0 when no subtitle manager exists, so 0 can
        /// mean either the first entry or no subtitles.
        /// </summary>
        public async Task<int> GetSubtitleIndexForSubtitleViewer(int iViewerNumber)
        {
            return await TaskRun(0, () =>
            {
                return axPlayerController.subtitles != null ? axPlayerController.subtitles.IAGetSubtitleIndexForSubtitleViewer(iViewerNumber) : 0;
            }, actionInMainUIThread: false);
        }

        public async Task SelectLiveSubtitleFormat(int format)
        {
            await TaskRun(() =>
            {
                if (axPlayerController.subtitles != null)
                {
                    axPlayerController.subtitles.SelectLiveSubtitleFormatByUser(format);
                }
            }, actionInMainUIThread: false);
        }
        /// <summary>
        /// Sets the live terminal caption type by number. Only 0 through 10 inclusive are accepted
        /// and cast to E_CCTYPES; for example, 11 or -1 is ignored, as is any call while the live
        /// handler is null.
        /// </summary>
        public async Task SelectLiveTerminalCaptionsFormat(int format)
        {
            await TaskRun(() =>
            {
                if (axPlayerController.liveSubtitlesHandler != null && 0 <= format && format <= 10)
                {
                    axPlayerController.liveSubtitlesHandler.currentIALiveTerminalCaptionsType = (E_CCTYPES)format;
                }
            }, actionInMainUIThread: false);
        }
        public async Task SelectTeletextPage(int page)
        {
            await TaskRun(() =>
            {
                if (axPlayerController.subtitles != null)
                {
                    axPlayerController.subtitles.SelectTeletextPage(page);
                }
            }, actionInMainUIThread: false);
        }


        /// <summary>
        /// Applies new offset settings to one preprocessed subtitle and pushes the resulting offset
        /// through every dependent layer. The whole sequence runs on the UI thread.
        /// </summary>
        public async Task SetPreprocessedSubtitleOffset(int iIndex, Subtitle.OffsetSettings offsetSettings)
        {
            await TaskRun(() =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    try
                    {
                        // The index is checked only against the list count; the subtitle manager
                        // must exist first, since the list is read from it.
                        if (axPlayerController.subtitles != null && iIndex < axPlayerController.subtitles.m_subtitlesList.Count)
                        {
                            Subtitle subtitle = axPlayerController.subtitles.m_subtitlesList[iIndex];
                            // The settings are stored on the subtitle first, because
                            // ApplyOffsetToAssetPackage and GetOffsetMSFromSettings read them from
                            // the subtitle object.
                            subtitle.offsetSettings = offsetSettings;
                            axPlayerController.subtitles.ApplyOffsetToAssetPackage(subtitle);
                            // Total offset in milliseconds is the timecode-derived offset plus the
                            // offset computed from the new settings at the current frame rate and
                            // drop-frame mode. Example: 1000 ms from timecode plus 40 ms from
                            // settings gives 1040 ms.
                            double offsetMS = axPlayerController.GetOffsetFromTC(subtitle) + subtitle.GetOffsetMSFromSettings(axPlayerController.FrameRate, axPlayerController.isDropFrame);
                            // The same offset is given to both the subtitle manager and the
                            // controller, then AST files are reloaded, so all views use the new
                            // timing before ChangedSubtitles notifies listeners.
                            axPlayerController.subtitles.UpdateSubtitleOffsets(subtitle, offsetMS);
                            axPlayerController.UpdateSubtitlesWithOffset(subtitle, offsetMS);
                            axPlayerController.subtitles.ReloadASTFiles();
                            if (axPlayerController.subtitles != null)
                            {
                                axPlayerController.ChangedSubtitles();
                            }
                        }
                    }
                    catch (Exception e)
                    {
                    }
                });
            }, actionInMainUIThread: false);
        }
        /// <summary>
        /// Forwards the preprocessed subtitle selection only when subtitles are loaded; the index
        /// is passed without range checks here.
        /// </summary>
        public async Task SelectPreprocessedSubtitles(int iIndex)
        {
            await TaskRun(() =>
            {
                if (axPlayerController.subtitles != null)
                {
                    axPlayerController.subtitles.SelectPreProcessedSubtitles(iIndex);
                }
            }, actionInMainUIThread: false);
        }

        public async Task SelectLiveTrack(int iIndex)
        {
            await TaskRun(() =>
            {
                if (axPlayerController.subtitles != null)
                {
                    axPlayerController.subtitles.SelectLiveTrack(iIndex);
                }
            }, actionInMainUIThread: false);
        }

        /// <summary>
        /// Sets the mixer's listen-to-mixings-only flag directly, without the dispatcher used by
        /// the other mixer calls.
        /// </summary>
        public async Task ToggleListenToMixingOnly(bool value)
        {
            await TaskRun(() =>
            {
                AudioMixerManager.AudioMixerManager ameditor = Singleton<AudioMixerManager.AudioMixerManager>.Instance;
                ameditor.ListenMixingsOnly = value;
            }, actionInMainUIThread: false);
        }

        /// <summary>
        /// Looks up a mixing track by position. It returns null for an index outside 0..Count-1 or
        /// for a null entry; for example, with 3 tracks, indexes 0 to 2 resolve and 3 or -1 give
        /// null.
        /// </summary>
        private MixingTrack GetMixingTrack(int index)
        {
            AudioMixerManager.AudioMixerManager ameditor = Singleton<AudioMixerManager.AudioMixerManager>.Instance;
            if (ameditor.MixingTracks.Count > 0
                && 0 <= index && index < ameditor.MixingTracks.Count)
            {
                MixingTrack mixingTrack = ameditor.MixingTracks[index];
                if (mixingTrack != null) return mixingTrack;
            }
            return null;
        }

        /// <summary>
        /// Applies a stored profile preset to one mixing track. It does nothing if the track, the
        /// profiles manager, or a preset with the given ID is missing.
        /// </summary>
        public async Task SetAudioMixerMixingProfilePreset(int mixingTrackIdx, string mixingProfilePresetID)
        {
            await TaskRun(() =>
            {
                ProfilesManager pm = Singleton<AudioMixerManager.AudioMixerManager>.Instance.profilesManager;
                MixingTrack mixingTrack = GetMixingTrack(mixingTrackIdx);
                if (mixingTrack == null || pm == null)
                {
                    return;
                }

                // Presets are matched by PresetID; if several share an ID, the first one in the
                // list is applied.
                MixingProfilePreset selectedMixingProfile = pm.ProfilesPreset.FirstOrDefault(profile => profile.PresetID == mixingProfilePresetID);
                if (selectedMixingProfile == null)
                {
                    return;
                }

                try
                {
                    // Applying the profile changes mixer objects, so it runs on the UI thread; any
                    // exception it throws is discarded.
                    Application.Current.Dispatcher.Invoke(() =>
                        pm.ApplyProfile(mixingTrack, selectedMixingProfile)
                    );
                }
                catch (Exception e)
                {
                }
            }, actionInMainUIThread: false);
        }
        /// <summary>
        /// Flips the invert flag on one target output of one input channel of a track, resolved
        /// track, then channel, then target.
        /// </summary>
        public async Task ToggleAudioMixerTargetChannelInvertLevel(int mixingTrackIdx, int inputChannelIdx, TargetOutputChannel targetChannel)
        {

            await TaskRun(() =>
            {
                MixingTrack mixingTrack = GetMixingTrack(mixingTrackIdx);
                if (mixingTrack == null)
                {
                    return;
                }
                MixingInputChannel inputChannel = mixingTrack.InputChannels[inputChannelIdx];
                // A null entry in InputChannels stops the call here.
                if (inputChannel == null)
                {
                    return;
                }
                // The target is matched by Label, not by reference, because the incoming
                // targetChannel is a separate object; the first channel with that label is the one
                // flipped.
                TargetOutputChannel outputChannel = inputChannel.TargetChannels.FirstOrDefault(targetOutputchannel => targetOutputchannel.Label == targetChannel.Label);
                if (outputChannel == null)
                {
                    return;
                }
                try
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        // The flip reads and writes the flag inside the same UI-thread call, so
                        // two toggles are applied one after the other and cannot both read the old
                        // value.
                        outputChannel.InvertLevel = !outputChannel.InvertLevel;
                    });
                }
                catch (Exception e)
                {
                }
            }, actionInMainUIThread: false);
        }
        /// <summary>
        /// Flips the track's Normalized flag on the UI thread; an unknown index does nothing.
        /// </summary>
        public async Task ToggleAudioMixerNormalize(int mixingTrackIdx)
        {
            await TaskRun(() =>
            {
                MixingTrack mixingTrack = GetMixingTrack(mixingTrackIdx);
                if (mixingTrack != null)
                {
                    try
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            mixingTrack.Normalized = !mixingTrack.Normalized;
                        });
                    }
                    catch (Exception e)
                    {
                    }
                }
            }, actionInMainUIThread: false);
        }
        /// <summary>
        /// Changes a track's output layout on the UI thread.
        /// </summary>
        public async Task SetAudioMixerMixingOutputLayout(int mixingTrackIdx, MixingOutputLayout MixingOutputLayout)
        {
            await TaskRun(() =>
            {
                MixingTrack mixingTrack = GetMixingTrack(mixingTrackIdx);
                if (mixingTrack != null)
                {
                    try
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            // Playback is paused before the layout is assigned, in the same
                            // UI-thread call, so the new layout never takes effect while playing.
                            axPlayerController.Pause();
                            mixingTrack.OutputLayout = MixingOutputLayout;
                        });
                    }
                    catch (Exception e)
                    {
                    }
                }
            }, actionInMainUIThread: false);
        }

        /// <summary>
        /// Adds a mixing through the controller on the UI thread; the controller decides the new
        /// track's defaults, and errors are discarded.
        /// </summary>
        public async Task AddAudioMixerMixing()
        {
            await TaskRun(() =>
            {
                try
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        axPlayerController.AddAudioMixerMixing();
                    });
                }
                catch (Exception e)
                {
                }

            }, actionInMainUIThread: false);
        }

        /// <summary>
        /// Removes several mixing tracks at once, then resets audio routing if none remain.
        /// </summary>
        public async Task RemoveAudioMixerMixing(List<int> mixingTrackIdxs)
        {
            await TaskRun(() =>
            {
                List<MixingTrack> mt = new List<MixingTrack>();
                AudioMixerManager.AudioMixerManager amm = Singleton<AudioMixerManager.AudioMixerManager>.Instance;

                // Every index is resolved before anything is removed. A single unknown index
                // aborts the whole request; for example, [0, 5] with 3 tracks removes nothing.
                foreach (int idx in mixingTrackIdxs)
                {
                    MixingTrack mixingTrack = GetMixingTrack(idx);
                    if (mixingTrack == null)
                    {
                        return;
                    }

                    mt.Add(mixingTrack);
                }

                try
                {
                    // An empty index list leaves mt empty and returns here without touching the
                    // mixer.
                    if (mt.IsNullOrEmpty())
                    {
                        return;
                    }

                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        amm.RemoveMixings(mt);
                    });

                    // Checked after the synchronous removal has finished. When the last track is
                    // gone, routing is reset through ResetAudioRouting_Internal.
                    if (amm.MixingTracks.Count == 0)
                    {
                        ResetAudioRouting_Internal();
                    }
                }
                catch (Exception e)
                {
                }

            }, actionInMainUIThread: false);
        }

        /// <summary>
        /// Sets the input channel count of a track on the UI thread, passing the value through
        /// unvalidated; unlike its neighbours, this call has no try/catch, so failures are not
        /// swallowed here.
        /// </summary>
        public async Task SetAudioMixerNoOfInputChannels(int mixingTrackIdx, int value)
        {
            await TaskRun(() =>
            {
                MixingTrack mixingTrack = GetMixingTrack(mixingTrackIdx);
                if (mixingTrack != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        mixingTrack.NoOfInputChannels = value;
                    });
                }
            }, actionInMainUIThread: false);
        }
        /// <summary>
        /// Toggles whether a track is active through the controller on the UI thread.
        /// </summary>
        public async Task ToggleAudioMixerMixingActive(int mixingTrackIdx)
        {
            await TaskRun(() =>
            {
                MixingTrack mixingTrack = GetMixingTrack(mixingTrackIdx);
                if (mixingTrack != null)
                {
                    try
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            axPlayerController.ToggleAudioMixerMixingActive(mixingTrack);
                        });
                    }
                    catch (Exception e)
                    {
                    }
                }
            }, actionInMainUIThread: false);
        }

        /// <summary>
        /// Toggles mute for all input channels of a track through the controller. As with
        /// SetAudioMixerNoOfInputChannels, there is no try/catch around the dispatch.
        /// </summary>
        public async Task ToggleAudioMixerAllInputChannelsMute(int mixingTrackIdx)
        {
            await TaskRun(() =>
            {
                MixingTrack mixingTrack = GetMixingTrack(mixingTrackIdx);
                if (mixingTrack != null)
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        axPlayerController.ToggleAudioMixerAllInputChannelsMute(mixingTrack);
                    });
                }
            }, actionInMainUIThread: false);
        }

        /// <summary>
        /// Despite the name, this sets mute to the given value rather than toggling it, so
        /// repeating a call leaves the same state.
        /// </summary>
        public async Task ToggleAudioMixerInputChannelIsMute(int mixingTrackIdx, int inputChannelIdx, bool value)
        {
            await TaskRun(() =>
            {
                MixingTrack mixingTrack = GetMixingTrack(mixingTrackIdx);
                if (mixingTrack != null)
                {
                    // Channels are resolved by position in InputChannels; a null entry ends the
                    // call without change.
                    MixingInputChannel inputChannel = mixingTrack.InputChannels[inputChannelIdx];
                    if (inputChannel == null)
                    {
                        return;
                    }
                    try
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            inputChannel.IsMute = value;
                        });
                    }
                    catch (Exception e)
                    {
                    }
                }
            }, actionInMainUIThread: false);
        }


        /// <summary>
        /// Renames a track on the UI thread; the name string is assigned as given, including null
        /// or empty.
        /// </summary>
        public async Task RenameAudioMixerMixing(int mixingTrackIdx, string nameStr)
        {

            await TaskRun(() =>
            {
                MixingTrack mixingTrack = GetMixingTrack(mixingTrackIdx);
                if (mixingTrack == null)
                {
                    return;
                }

                try
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        mixingTrack.Name = nameStr;
                    });
                }
                catch (Exception e)
                {
                }

            }, actionInMainUIThread: false);
        }

        /// <summary>
        /// Resets all input channels of a track through the controller on the UI thread; errors are
        /// discarded.
        /// </summary>
        public async Task ResetAudioMixerAllInputChannels(int mixingTrackIdx)
        {

            await TaskRun(() =>
            {
                MixingTrack mixingTrack = GetMixingTrack(mixingTrackIdx);
                if (mixingTrack != null)
                {
                    try
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            axPlayerController.ResetAudioMixerAllInputChannels(mixingTrack);
                        });
                    }
                    catch (Exception e)
                    {
                    }
                }
            }, actionInMainUIThread: false);
        }
        /// <summary>
        /// Resets a track's master level through the controller, following the same resolve,
        /// dispatch and discard-errors pattern.
        /// </summary>
        public async Task ResetAudioMixerMasterLevel(int mixingTrackIdx)
        {
            await TaskRun(() =>
            {
                MixingTrack mixingTrack = GetMixingTrack(mixingTrackIdx);
                if (mixingTrack != null)
                {
                    try
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            axPlayerController.ResetAudioMixerMasterLevel(mixingTrack);
                        });
                    }
                    catch (Exception e)
                    {
                    }
                }
            }, actionInMainUIThread: false);
        }
        /// <summary>
        /// Resets the level of a single input channel, resolved by track index and then channel
        /// index, with the reset delegated to the controller on the UI thread.
        /// </summary>
        public async Task ResetAudioMixerInputChannelLevel(int mixingTrackIdx, int inputChannelIdx)
        {
            await TaskRun(() =>
            {
                MixingTrack mixingTrack = GetMixingTrack(mixingTrackIdx);
                if (mixingTrack != null)
                {
                    MixingInputChannel inputChannel = mixingTrack.InputChannels[inputChannelIdx];
                    if (inputChannel == null)
                    {
                        return;
                    }
                    try
                    {
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            axPlayerController.ResetAudioMixerInputChannelLevel(inputChannel);
                        });
                    }
                    catch (Exception e)
                    {
                    }
                }
            }, actionInMainUIThread: false);
        }
    }
}
