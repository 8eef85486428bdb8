/*
 * Wraps the ActiveX video player's transport controls (play, pause, stop, jog, cue cancel) and its
 * stream timing settings, and turns an asset package's composition data into video, audio and
 * subtitle segments for that player. A property-changed handler ties the pieces together: when
 * properties such as the current package, timecode track, play range or streaming resolution
 * change, it resets per-asset state and raises the dependent notifications. Timecode events from
 * the player arrive off the UI thread and are handed to the application dispatcher before they
 * touch the statistics. Scaling for cloud and streaming use is worked out from configuration into
 * the shared ScaledWidth, ScaledHeight and ScaledMaintainAspect values, with -1 written to both
 * dimensions first.
 */
using AxIrisVideoPlayerLib;
using CommonClass.Applications;
using static CommonClass.Data.AssetPackage;
using CommonControls.Code.IMF.Datas;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.Applications.InstanceSync;
using CommonControls.Code.MainPlayer.Applications.InstanceSync.Service;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.DolbyVision;
using CommonControls.Code.MainPlayer.IrisCloud;
using static CommonControls.Code.MainPlayer.IrisCloud.ScalingForStreaming;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Runtime;
using System.Runtime.ExceptionServices;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Threading;
using System.Web.UI;
using System.Windows;
using System.Windows.Forms;
using WCFService;
using PlaybackSetting = CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.Playback;
using Timer = System.Threading.Timer;
using System.Xml.Schema;
using CommonControls.Code.IMF;
using Xceed.Wpf.Toolkit.PropertyGrid.Commands;
using CommonControls.Code.Playback;
using CommonControls.Code.Playback.Playlist.M3U;

namespace CommonControls.Code.MainPlayer.Data
{
    /// <summary>
    /// AXPlayerWrapper and AXPlayer are different, AXPlayerWrapper contains reference of AXPlayer ,and It helps to maintains additional data while using AXPlayer for another kind of objects AssetPackage and AssetMetadat etc,.
    /// </summary>
    public partial class AXPlayerWrapper : ObjectWithApplyDefaultValue, INotifyPropertyChanged
    {
        /// <summary>
        /// Central reaction point for this object's own notifications: each known property name
        /// triggers the follow-up work or the dependent notifications that the other members rely
        /// on.
        /// </summary>
        private void AXPlayerWrapper_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "currentAssetPackage")
            {
                // A new package gets fresh counters, so dropped and queued frame figures never
                // carry over from the previous asset.
                statistics = new Statistics();
                var dolbyVisionMetadataFile = dolbyVisionMgr.LoadDolbyVisionMetadata();

                //Get Dolby Stream Information when load.
                if ((instanceType == AXPlayerInstanceType.DoesNotMatter) || (instanceType == AXPlayerInstanceType.CompareSource))
                {
                    var am0 = AssetMetadataManager.Instance;
                    var am = am0.ParseAssetMetadata(null, this);

                    // Loaded Dolby Vision metadata replaces the parsed value only when the loader
                    // returned something, so a null result leaves the parsed one in place.
                    if (dolbyVisionMetadataFile != null)
                    {
                        am.dolby.dolbyVision = dolbyVisionMetadataFile;
                    }

                    assetMetadata = am;
                }


                // Loudness results and both calculating flags belong to the previous asset and are
                // reset here, so a stale calculation is not reported as still running.
                loudness.Clear();
                loudnessEntireWaveformsCalculating = false;
                assetAudioTrackLoudnessCalculating = false;

                // With no package loaded, language detection drops back to IDLE; the
                // installed-state checks below run only when a package exists.
                if (currentAssetPackage == null)
                {
                    languageDetectionState = LanguageDetectionState.IDLE;
                }

                ClearNameDroppers();
                OnPropertyChanged("isInterlaced");
                RefreshStartTimecode();

                if (currentAssetPackage != null)
                {
                    RefreshLanguageDetectionAPIInstalledState();
                    RefreshTextLanguageDetectionAPIInstalledState();
                }


                OnPropertyChanged("isDolbyVision");
                OnPropertyChanged("isDolbyVisionStream");
            }
            else if (e.PropertyName == "timeCodeTrack")
            {
                // Exactly the tracks whose trackNo equals the chosen timecode track become active;
                // if none match, every track ends inactive.
                var trackNo = timeCodeTrack;
                foreach (var track in currentTimecodeTracksInfo.tracks)
                {
                    track.isActive = (trackNo == track.trackNo);
                }

                OnPropertyChanged("currentTimecodeTracksInfoHasChanged");
                RefreshStartTimecode();
            }
            else if (e.PropertyName == "playStartFrame")
            {
                // While stopped, the playhead follows the new start frame; during playback or
                // pause the position is left alone.
                if (playState == PlayState.Stop)
                {
                    currentPosition = playStartFrame;
                }
                OnPropertyChanged("playDuration");
            }
            else if (e.PropertyName == "playEndFrame")
            {
                OnPropertyChanged("playDuration");
            }
            else if (e.PropertyName == "filesLoaded")
            {
                // These dependent values are re-announced only while stopped, so a load finishing
                // during playback raises no notifications here.
                if (playState == PlayState.Stop)
                {
                    OnPropertyChanged("totalFrames");
                    OnPropertyChanged("PlayingVideoFile");
                    OnPropertyChanged("videoBitRate");
                    OnPropertyChanged("audioBitRate");
                    OnPropertyChanged("playStartFrame");
                    OnPropertyChanged("playEndFrame");
                }
            }
            else if (e.PropertyName == "playState")
            {
                OnPropertyChanged("IsSDICardExist");
            }
            else if (e.PropertyName == "assetMetadata")
            {
                // New asset metadata may describe a different channel layout, so the audio channel
                // information is rebuilt from it.
                RefreshAudioChannelsInfo();
            }

            else if (e.PropertyName == "AudioLoudnessSourceFromInput")
            {
                OnPropertyChanged("currentLoudnessChannelMapping");
                OnPropertyChanged("currentAudioWaveformsLoudnessChannelMapping");
            }
            else if (e.PropertyName == "audioMeterCurrentChannelsCount")
            {
                RefreshAudioChannels();
            }
            else if (e.PropertyName == "IAStreamingResolution")
            {
                // Streaming scaling is reapplied only after a file is loaded and only when a cloud
                // configuration exists; otherwise a resolution change just stores the value.
                InstanceManager manager = InstanceManager.Instance;
                if (isLoaded == true)
                {
                    if (manager?.args?.irisCloudConfig != null)
                    {
                        ApplyScalingForStreamingForIrisCloud(manager?.args?.irisCloudConfig, UnScaledWidth, UnScaledHeight, FrameRate, isInterlaced);
                    }
                }
            }
        }

        /// <summary>
        /// Real time update the status as OCX changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OCX_TimecodeUpdateEvent(object sender, _DVideoPlayerEvents_TimecodeUpdateEventEvent e)
        {
            // fieldNo and the force-stop flag are read on the event's own thread, while the
            // remaining updates go to the UI dispatcher and run asynchronously.
            fieldNo = e.field;
            // An extraInfo of exactly 1 means the 10-bit limit was exceeded; any other value lets
            // playback continue.
            var isForceStop = e.extraInfo == 1; //10bit Exceeds Limit.
            System.Windows.Application.Current.Dispatcher.BeginInvoke((Action)(() =>
            {
                //It is the data from OCX event: OCX_TimecodeUpdateEvent.

                positionFromOCXEvent = e.currentPos;

                statistics.videoFramesDropped = e.videoFramesDropped;
                statistics.audioFramesDropped = e.audioFramesDropped;
                statistics.videoBuffersQueued = e.videoBuffersQueued;
                statistics.audioBuffersQueued = e.audioBuffersQueued;
                statistics.SDIFramesDropped = e.sDIFramesDropped;

                // Only SDIFramesDropped is announced explicitly; the other counters are assigned
                // without an extra notification from this handler.
                statistics.OnPropertyChanged("SDIFramesDropped");
                if (isForceStop == true)
                {
                    // The pause happens on the dispatcher after the statistics are stored, so the
                    // last counters of the forced stop are still recorded.
                    Pause();
                }

            }));
        }

        /// <summary>
        /// Turns feature licenses and user settings into the flags for loudness calculation, the
        /// Direct3D overlay and language detection.
        /// </summary>
        private void HandleForFeatures()
        {
            FeaturesMgr featuresMgr = FeaturesMgr.Instance;

            //Support Bypass Disable Loudness Calculation Feature.
            disableLoudnessCalculation = !featuresMgr.IsEnable(FeaturesMgr.Feature._42to01to38_BITSDisableLoudnessCalculation);


            refreshDirect3dOverlayUnderLicense();

            // Both audio and text language detection need the name dropper license and their own
            // setting; either one missing turns that detection off.
            bool licenseNameDropper = featuresMgr.IsEnable(FeaturesMgr.Feature.IAPlus_26to03to08_NameDropperV2);
            var settings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
            EnableLanguageDetect = licenseNameDropper && settings.languageDetection.enabled;
            enableTextLanguageDetect = licenseNameDropper && settings.textLanguageDetection.enabled;
        }

        private void ClearNameDroppers()
        {
            nameDroppers.Clear();
        }


        /// <summary>
        /// Cancels a running cue search.
        /// </summary>
        public void CancelCue()
        {
            // Outside the Searching state there is nothing to abort, so Pause can call this
            // without checking first.
            if (vtrStatus != VTRStatus.Searching)
            {
                return;
            }

            //target frame No. would not change
            SearchTCAbort();
            // After the abort the player counts as cued to the target frame, which keeps its
            // value.
            vtrStatus = VTRStatus.CuedToFrame;
        }

        /// <summary>
        /// Starts playback and announces only the values that actually changed, by comparing
        /// snapshots taken before the player call with the values after it.
        /// </summary>
        public virtual uint Play()
        {
            // The scaling comparison is taken before Play, so the FrameWidth and FrameHeight
            // notifications depend on whether scaling differed before playback began.
            var isWidthScalingDifferent = FrameWidth != ScaledWidth;
            var isHeightScalingDifferent = FrameHeight != ScaledHeight;

            // Channel counts are captured so that only counts changed by the active state refresh
            // below raise a notification.
            int oldAudioInputChannelsCount = audioInputChannelsCount;
            int oldAudioOutputChannelsCount = audioOutputChannelsCount;
            int oldAudioMixedChannelsCount = audioMixedChannelsCount;

            uint ret = _AXPlayer.Play();
            vtrStatus = VTRStatus.Playing;

            OnPropertyChanged("playState");

            RefreshAudioChannelsActiveState();

            if (audioInputChannelsCount != oldAudioInputChannelsCount)
            {
                OnPropertyChanged("audioInputChannelsCount");
            }
            if (audioOutputChannelsCount != oldAudioOutputChannelsCount)
            {
                OnPropertyChanged("audioOutputChannelsCount");
            }
            if (audioMixedChannelsCount != oldAudioMixedChannelsCount)
            {
                OnPropertyChanged("audioMixedChannelsCount");
            }

            if (isWidthScalingDifferent)
            {
                OnPropertyChanged("FrameWidth");
            }

            if (isHeightScalingDifferent)
            {
                OnPropertyChanged("FrameHeight");
            }

            return ret;
        }

        public virtual uint Pause()
        {
            // A repeated pause returns 0 without calling the player or raising notifications.
            if (playState == PlayState.Pause)
            {
                return 0;
            }

            // Any running cue search is aborted first, so vtrStatus moves from Searching to
            // CuedToFrame before it becomes Paused.
            CancelCue();

            uint ret = _AXPlayer.Pause();
            vtrStatus = VTRStatus.Paused;
            OnPropertyChanged("playState");

            return ret;
        }

        public virtual uint Stop()
        {
            if (playState == PlayState.Stop)
            {
                return 0;
            }

            uint ret = 0;
            // The player is told to stop only from Cued or a later state; from earlier states only
            // the position is reset and 0 is returned.
            if (playState >= PlayState.Cued)
            {
                ret = _AXPlayer.Stop();
            }
            // The playhead goes back to the start of the play range, not to frame zero.
            currentPosition = playStartFrame;

            OnPropertyChanged("playState");

            return ret;
        }

        /// <summary>
        /// Jogs by the given number of frames, a negative count presumably moving backwards; the
        /// same jog is first sent to synchronized instances when a sync manager exists, then
        /// applied to the local player.
        /// </summary>
        public int JogFrames(int iNumFrames)
        {
            instanceSyncManager?.host.DoAction(service =>
            {
                service.JogFrames(iNumFrames);
            });
            return _AXPlayer.JogFrames(iNumFrames);
        }

        /// <summary>
        /// Resets scaling to its -1 values unless streaming scaling is configured, in which case
        /// the scaling chosen by ApplyScalingForStreamingForIrisCloud stays in place.
        /// </summary>
        private void ClearScaling()
        {
            InstanceManager manager = InstanceManager.Instance;
            if (manager.args.irisCloudConfig?.ScalingForStreaming != null)
            {
                return;
            }

            ScaledWidth = -1;
            ScaledHeight = -1;
            ScaledMaintainAspect = true;
        }

        /// <summary>
        /// Turns audio or subtitle assets into player segments in two passes: first resolve
        /// overlapping sequences into pieces with a created segment number, then add the pieces to
        /// the player in order.
        /// </summary>
        private void SetCompositionDataForAsset(List<Asset> assetList, Asset.Type assetType, List<Asset> assetListForOCX)
        {
            // Within one segment index, a single sequence passes through as one created segment;
            // several sequences are cut at every end time seen in any of them, so each created
            // segment covers one interval shared by all sequences.
            static void _Reset_CreateSegmentIndex(List<Asset> assets, List<CompositionData> compositionDataList, List<CompositionData> compositionDataResolved)
            {
                // Created segment numbers run on across all segment indices, starting at 0, in the
                // order each segment index first appears in the asset list.
                var assets_DistinctBy_SegmentIndex = assets.Select(a => a.compositionData.SegmentIndex).Distinct(); //One Segment.

                int createSegmentIdx = 0;
                foreach (var segmentIndex in assets_DistinctBy_SegmentIndex)
                {
                    var sequences = compositionDataList.Where(c => c.segmentIndex == segmentIndex);
                    var sequences_DistinctBy_SequenceIndex = sequences.Select(s => s.sequenceIndex).Distinct();

                    if (sequences_DistinctBy_SequenceIndex.Count() > 1)
                    {
                        /////////////////////////////////////////////////////////////////////////////
                        //Generated Audio/Subtitle file.
                        /////////////////////////////////////////////////////////////////////////////
                        List<double> boundaryList = new List<double>() { 0 };
                        {
                            // Items in each sequence are laid end to end from 0, so seqStartTime
                            // and seqEndTime are positions inside the sequence, not offsets within
                            // the file.
                            foreach (var seq in sequences_DistinctBy_SequenceIndex) //Sequence 0,1,2,3...
                            {
                                //Foreach each Sequence Index.
                                var sequencesBySequenceIndex = sequences.Where(s => s.sequenceIndex == seq);

                                double seqStartTime = 0;
                                foreach (var s in sequencesBySequenceIndex)
                                {
                                    s.seqStartTime = seqStartTime;
                                    var sEndTime = seqStartTime + s.duration;
                                    // Equal end times from different sequences give one boundary,
                                    // so matching cut points do not produce zero-length intervals.
                                    if (boundaryList.Contains(sEndTime) == false)
                                    {
                                        boundaryList.Add(sEndTime);
                                    }

                                    seqStartTime = sEndTime;
                                    s.seqEndTime = sEndTime;
                                }
                            }
                        }

                        // Example: sequence 0 holds items of 10 and 20 seconds and sequence 1 one
                        // item of 30 seconds, giving boundaries 0, 10 and 30, which sort into the
                        // intervals 0 to 10 and 10 to 30.
                        boundaryList.Sort();

                        for (int idx = 0; idx < boundaryList.Count - 1; idx++)
                        {
                            double startTime = boundaryList[idx];
                            double endTime = boundaryList[idx + 1];

                            foreach (var acs in sequences)
                            {
                                // An item overlaps an interval unless it starts at or after the
                                // interval end or ends at or before its start; touching edges do
                                // not count.
                                var contains = !(acs.seqStartTime >= endTime || acs.seqEndTime <= startTime);
                                if (contains == false)
                                {
                                    continue;
                                }

                                //Clone new one by it.
                                var inheritance = acs.CloneByJsonSerialization();
                                inheritance.createSegmentIndex = createSegmentIdx;
                                // An item longer than the interval has its start moved to the
                                // interval end, so it also counts as overlapping the next
                                // interval.
                                if (acs.seqStartTime != startTime || acs.seqEndTime != endTime)
                                {
                                    acs.seqStartTime = endTime;
                                }
                                // The piece's file offset moves forward by the durations already
                                // resolved for the same segment and file. In the example, the
                                // 30-second item gives a piece at offset 0 lasting 10 and a piece
                                // at offset 10 lasting 20.
                                inheritance.startTime += compositionDataResolved.Where(fa => fa.segmentIndex == acs.segmentIndex)
                                                                                .Where(fa => fa.fileIndex == acs.fileIndex)
                                                                                .Sum(fa => fa.duration);
                                // Offsets and durations are rounded to six decimals, away from
                                // zero, so sums of doubles do not leave tiny fractions in the
                                // values sent to the player.
                                inheritance.startTime = Math.Round(inheritance.startTime, 6, MidpointRounding.AwayFromZero);
                                var duration = endTime - startTime;
                                inheritance.duration = duration;
                                inheritance.duration = Math.Round(inheritance.duration, 6, MidpointRounding.AwayFromZero);
                                compositionDataResolved.Add(inheritance);
                            }

                            // Each interval becomes its own created segment, even when only one
                            // sequence covers it.
                            createSegmentIdx++;
                        }
                        /////////////////////////////////////////////////////////////////////////////
                    }
                    else
                    {
                        // The composition items are shared references, so the numbers set here are
                        // carried by the objects added to the resolved list.
                        sequences.ForEach(s =>
                        {
                            s.createSegmentIndex = createSegmentIdx;
                        });
                        compositionDataResolved.AddRange(sequences);
                        createSegmentIdx++;
                    }
                }
            }

            // Sends each resolved piece to the player and records the index the player returns for
            // the first piece of every created segment.
            void _AddSegment(List<AXPlayerWrapper.CompositionData> compositionData, Dictionary<int, int> SegemntIdx2AXPlayerSegmentIndex, Asset.Type assetType)
            {
                foreach (var acs in compositionData)
                {
                    var createSegmentIndex = acs.createSegmentIndex;
                    var fileIndex = acs.fileIndex;
                    var startTime = acs.startTime;
                    var duration = acs.duration;

                    {
                        // The first piece of a created segment is passed as -1; later pieces pass
                        // the player index recorded for that created segment.
                        if (createSegmentIndex != -1)
                        {
                            if (SegemntIdx2AXPlayerSegmentIndex.ContainsKey(createSegmentIndex))
                            {
                                createSegmentIndex = SegemntIdx2AXPlayerSegmentIndex[createSegmentIndex];
                            }
                            else
                            {
                                createSegmentIndex = -1;
                            }
                        }
                    }

                    int currentSegmentIndex = -99;
                    if (assetType == Asset.Type.AUDIO)
                    {
                        currentSegmentIndex = _AXPlayer.AddAudioSegment(fileIndex, startTime, duration, createSegmentIndex, acs.sequenceIndex);
                    }
                    else if (assetType == Asset.Type.SUBTITLE)
                    {
                        currentSegmentIndex = _AXPlayer.AddSubtitleSegment(fileIndex, startTime, duration, createSegmentIndex, acs.sequenceIndex);
                    }

                    // The map is keyed by the created segment number, not by the value sent to the
                    // player, and only the first returned index is kept.
                    if (acs.createSegmentIndex != -1)
                    {
                        if (!SegemntIdx2AXPlayerSegmentIndex.ContainsKey(acs.createSegmentIndex))
                        {
                            SegemntIdx2AXPlayerSegmentIndex.Add(acs.createSegmentIndex, currentSegmentIndex);
                        }
                    }

                }
            }

            // Empty input and types other than audio and subtitle leave the player unchanged.
            if (assetList.IsNullOrEmpty() == true)
            {
                return;
            }
            if ((assetType != Asset.Type.AUDIO) && (assetType != Asset.Type.SUBTITLE))
            {
                return;
            }

            //It has one composited data per asset.
            int addedAssetCnt = 0;
            List<CompositionData> compositionData = new List<CompositionData>();
            foreach (var asset in assetList)
            {
                // Files are matched by path ignoring case; an asset absent from the OCX list gets
                // a file index of -1.
                int fileIdx = assetListForOCX.FindIndex(vdl => vdl.path.Equals(asset.path, StringComparison.OrdinalIgnoreCase));
                var iCompositionData = asset.compositionData;
                var valueTimeSeconds = iCompositionData.GetValueInTimeSeconds();
                // Assets whose composition data gives no time values are skipped and add no
                // segment.
                if (valueTimeSeconds == null)
                {
                    continue;
                }
                var startTime = valueTimeSeconds.startTime;
                var duration = valueTimeSeconds.duration;

                compositionData.Add(new CompositionData()
                {
                    fileIndex = fileIdx,
                    startTime = startTime,
                    duration = duration,
                    segmentIndex = iCompositionData.SegmentIndex,
                    sequenceIndex = iCompositionData.SequenceIndex,
                });

                addedAssetCnt++;
            }

            List<CompositionData> compositionDataResolved = new List<CompositionData>();
            _Reset_CreateSegmentIndex(assetList, compositionData, compositionDataResolved);

            Dictionary<int, int> SegmentIdx2AXPlayerSegmentIndex = new Dictionary<int, int>();
            _AddSegment(compositionDataResolved, SegmentIdx2AXPlayerSegmentIndex, assetType);
        }

        /// <summary>
        /// Adds one video segment per composited video asset, then delegates audio and subtitles to
        /// SetCompositionDataForAsset.
        /// </summary>
        private void SetCompositionData(ObservableCollection<VideoAsset> videoList, List<Asset> audioList, List<Asset> subtitleList,
            ObservableCollection<VideoAsset> videoListForOCX, List<Asset> audioListForOCX, List<Asset> subtitleListForOCX)
        {
            if (videoList.IsNullOrEmpty() == true)
            {
                return;
            }
            // A single video asset without composition data stops everything here, including the
            // audio and subtitle segments.
            if (videoList.Any(a => a.compositionData == null) == true)
            {
                return;
            }

            //It has one composited data per asset.
            int addedAssetCnt = 0;
            foreach (var asset in videoList)
            {
                int fileIdx = videoListForOCX.FindIndex(vdl => vdl.path.Equals(asset.path, StringComparison.OrdinalIgnoreCase));
                var iCompositionData = asset.compositionData;
                var valueTimeSeconds = iCompositionData.GetValueInTimeSeconds();
                if (valueTimeSeconds == null)
                {
                    continue;
                }
                var startTime = valueTimeSeconds.startTime;
                var duration = valueTimeSeconds.duration;
                // Video segments always pass -1 as the created segment index and 0 as the sequence
                // index, so they take no part in the sequence splitting used for audio.
                var createSegmentIndex = -1;
                _AXPlayer.AddVideoSegment(fileIdx, startTime, duration, createSegmentIndex, 0);

                addedAssetCnt++;
            }

            SetCompositionDataForAsset(audioList, Asset.Type.AUDIO, audioListForOCX);
            SetCompositionDataForAsset(subtitleList, Asset.Type.SUBTITLE, subtitleListForOCX);
        }

        /// <summary>
        /// Only IMF packages are read: the composition playlist whose Id matches the package's
        /// cplID supplies MaxFALL and MaxCLL.
        /// </summary>
        private void SetHDR_MaxFALL_MaxCLL(AssetPackage assetPackage)
        {
            if (assetPackage.type == AssetPackage.Type.IMF)
            {
                var type_extData = assetPackage.type_extData as AssetPackage.ExtData_IMF;
                if (type_extData == null)
                {
                    return;
                }

                var data = assetPackage.extData as CommonControls.Code.IMF.Datas.Data;
                if (data == null)
                {
                    return;
                }

                var cpl = data.cplList.FirstOrDefault(c => (c.Id == type_extData.cplID));
                if (cpl == null)
                {
                    return;
                }

                var ep = cpl.extensionProperties;
                if (ep == null)
                {
                    return;
                }

                // Values missing from the extension properties leave MaxFALL or MaxCLL as they
                // were, and nothing is reset to a default.
                if (ep.MaxFALL != null)
                {
                    MaxFALL = (double)ep.MaxFALL;
                }
                if (ep.MaxCLL != null)
                {
                    MaxCLL = (double)ep.MaxCLL;
                }
            }
        }

        /// <summary>
        /// Finds the IMF composition playlist the same way as SetHDR_MaxFALL_MaxCLL and reads its
        /// audio channel label sub-descriptors.
        /// </summary>
        private void SetAudioChannelsInfoFromPackage(AssetPackage assetPackage)
        {
            if (assetPackage.type == AssetPackage.Type.IMF)
            {
                var type_extData = assetPackage.type_extData as AssetPackage.ExtData_IMF;
                if (type_extData == null)
                {
                    return;
                }

                var data = assetPackage.extData as CommonControls.Code.IMF.Datas.Data;
                if (data == null)
                {
                    return;
                }

                var cpl = data.cplList.FirstOrDefault(c => (c.Id == type_extData.cplID));
                if (cpl == null)
                {
                    return;
                }

                var descriptors = cpl.GetAllAudioChannelLabelSubDescriptor();
                foreach (var ab in descriptors)
                {
                }
            }
        }

        /// <summary>
        /// Cancel the asynchronous loading of the file.
        /// </summary>
        /// <param name="isBlocking"></param>
        /// <returns></returns>
        public uint CancelSetFileNameAsync(bool isBlocking = false)
        {
            // The player takes an integer flag, so true becomes 1 and false becomes 0.
            return _AXPlayer.CancelSetFileNameAsync(isBlocking == true ? 1 : 0);
        }

        /// <summary>
        /// Cancel the loading of the stream.
        /// </summary>
        public int CancelLoadStreamAsync()
        {
            return _AXPlayer.CancelLoadStreamAsync();
        }

        /// <summary>
        /// This and the next two properties pass straight through to the player; the getter reads
        /// the player, so a value equal to the current one causes no write and no notification.
        /// </summary>
        public int streamMinBufferTime
        {
            get { return _AXPlayer.StreamMinBufferTime; }
            set
            {
                if (streamMinBufferTime == value)
                {
                    return;
                }

                _AXPlayer.StreamMinBufferTime = value;

                OnPropertyChanged("streamMinBufferTime");
            }
        }

        public int streamUpdateTime
        {
            get { return _AXPlayer.StreamUpdateTime; }
            set
            {
                if (streamUpdateTime == value)
                {
                    return;
                }

                _AXPlayer.StreamUpdateTime = value;

                OnPropertyChanged("streamUpdateTime");
            }
        }

        public int streamStartTimeout
        {
            get { return _AXPlayer.StreamStartTimeout; }
            set
            {
                if (streamStartTimeout == value)
                {
                    return;
                }

                _AXPlayer.StreamStartTimeout = value;

                OnPropertyChanged("streamStartTimeout");
            }
        }



        /// <summary>
        /// Works out scaling from the cloud configuration's scaling rules for the given video
        /// format, after first resetting scaling to -1 and maintain-aspect.
        /// </summary>
        public void ApplyScalingForIrisCloud(IrisCloudConfig config, int videoWidth,
                                                                     int videoHeight,
                                                                     double videoFrameRate,
                                                                     bool isInterlaced)
        {
            if (config == null)
            {
                return;
            }

            if (config.Scaling == null)
            {
                return;
            }

            ScaledWidth = -1;
            ScaledHeight = -1;
            ScaledMaintainAspect = true;

            var scaled = config.Scaling.GetScalingForVideo(videoWidth, videoHeight, videoFrameRate, isInterlaced);
            if (scaled != null)
            {
                int? scaledWidth = null;
                int? scaledHeight = null;

                //The base of a complete expression which used as a connection value of real scaledWidth/scaledHeight to param of Player.
                scaledWidth = CommonControls.Code.MainPlayer.IrisCloud.Scaling.Scaled.EvaluateScaledValue(scaled.width, videoWidth, videoHeight);
                // A null width result sets both dimensions to -1, and the height expression is
                // then never evaluated.
                if (scaledWidth == null)
                {
                    scaledWidth = -1;
                    scaledHeight = -1;
                }
                else
                {
                    scaledHeight = CommonControls.Code.MainPlayer.IrisCloud.Scaling.Scaled.EvaluateScaledValue(scaled.height, videoWidth, videoHeight);
                }

                // ScaledHeight receives the evaluated height, or -1 when either evaluation gave
                // null.
                scaledHeight ??= -1;
                ScaledHeight = (int)scaledHeight;
                ScaledMaintainAspect = true;
            }
        }

        private StreamingResolution? _IAStreamingResolution;
        /// <summary>
        /// Changing this raises a notification that the property-changed handler turns into a new
        /// call to ApplyScalingForStreamingForIrisCloud once a file is loaded.
        /// </summary>
        public StreamingResolution? IAStreamingResolution
        {
            get { return _IAStreamingResolution; }
            set
            {
                if (_IAStreamingResolution == value)
                {
                    return;
                }

                _IAStreamingResolution = value;
                OnPropertyChanged("IAStreamingResolution");
            }
        }

        /// <summary>
        /// Same reset-then-apply pattern as ApplyScalingForIrisCloud, but the rule is looked up
        /// with the selected IAStreamingResolution, which may be null.
        /// </summary>
        public void ApplyScalingForStreamingForIrisCloud(IrisCloudConfig config, int videoWidth,
                                                                                 int videoHeight,
                                                                                 double videoFrameRate,
                                                                                 bool isInterlaced)
        {
            if (config == null)
            {
                return;
            }

            if (config.ScalingForStreaming == null)
            {
                return;
            }

            ScaledWidth = -1;
            ScaledHeight = -1;
            ScaledMaintainAspect = true;

            var scaled = config.ScalingForStreaming.GetScalingForStreamingForVideo(IAStreamingResolution, videoWidth, videoHeight, videoFrameRate, isInterlaced);
            // When no streaming rule matches the video, scaling stays at the -1 values set above.
            if (scaled != null)
            {
                ScaledHeight = scaled.height;
                ScaledMaintainAspect = true;
            }
        }


        /// <summary>
        /// Returns the one media file behind a plain playlist, or null when there is not exactly
        /// one asset, parsing fails, there are no segments, or the segments name more than one
        /// resource.
        /// </summary>
        string GetAssetFilePathFileForM3UWhenItIsOnlySingleFileInside(IEnumerable<Asset> assets)
        {
            if (assets.IsNullOrEmpty())
            {
                return null;
            }

            /////////////////////////////////////////////////////////////////////////////
            //M3U Case #1) These case is only if containing only one, and non-Ts container(m4s.. etc).
            //Not M3U8, Only M3U Case can do this.(including file list for .ts)
            if (assets.Count() != 1)
            {
                return null;
            }

            var asset = assets.First();
            var parseResult = M3UReader.LoadM3Ufile(asset.path);
            if (parseResult.status != M3UReader.ParseResult.ParseStatus.SUCCESS)
            {
                return null;
            }

            var m3u = parseResult.m3u;
            if (m3u == null)
            {
                return null;
            }

            var mediaSegments = m3u.mediaSegments;
            if (mediaSegments.IsNullOrEmpty())
            {
                return null;
            }

            // Many segment entries may name the same file; only the count of distinct resource
            // URIs decides.
            var mediaSegments_DistinctBy_FileName = mediaSegments.DistinctBy(m => m.resourceURI);
            if (mediaSegments_DistinctBy_FileName.Count() != 1) //only one file is allowed.
            {
                return null;
            }

            // The resource is resolved against the playlist's folder; a rooted resource path is
            // returned unchanged, because Path.Combine keeps the second path when it is rooted.
            var fileFullPath = Path.Combine(Path.GetDirectoryName(m3u.filepath), mediaSegments_DistinctBy_FileName.First().resourceURI);
            return fileFullPath;
            /////////////////////////////////////////////////////////////////////////////
        }

        /// <summary>
        /// Returns a copy of the active read-stream configuration, so changing CommandExe here
        /// never alters the stored settings.
        /// </summary>
        public AppSettings.StreamsPlayback.ReadStreamConfig GetActiveReadStreamConfig()
        {
            var config = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data.streamsPlayback.GetActiveReadStreamConfig();
            if (config != null)
            {
                config = config.CloneByJsonSerialization();
            }

            //A relative command path is resolved against the application directory.
            if (config != null && Uri.TryCreate(config.CommandExe, UriKind.RelativeOrAbsolute, out Uri commandUri) && !commandUri.IsAbsoluteUri)
            {
                config.CommandExe = Path.Combine(CommonControls.Code.MainPlayer.ApplicationSettings.Config.Paths.ApplicationDirectory, config.CommandExe);
            }

            return config;
        }

        private bool _isLoadingFile;
        /// <summary>
        /// Notifies only on a real change, so setting the same value twice raises no event.
        /// </summary>
        public bool isLoadingFile
        {
            get { return _isLoadingFile; }
            set
            {
                if (_isLoadingFile == value)
                {
                    return;
                }

                _isLoadingFile = value;
                OnPropertyChanged("isLoadingFile");
            }
        }
    }
}
