/*
 * Loads an asset package into the wrapped player control and exposes thin wrappers over the
 * control's scope, timecode, subtitle, routing and analyzer calls. LoadFile edits a clone of the
 * package and flattens it into '?'-joined video paths and '|'-joined audio and subtitle paths,
 * with key strings built the same way. It then either opens a network stream or calls
 * SetFileNameAsync, and pumps the dispatcher until the player's callback moves loadFileStatus off
 * Loading. On success it hands the player the decryption keys and composition data, refreshes
 * audio, timecode and metadata state, and raises property changes; UnloadFiles resets that state
 * only when the player reports success. Most other members convert bools to 0/1, handles to ulong
 * and colours to RGB bytes before calling the player.
 */
using AxIrisVideoPlayerLib;
using static CommonClass.Data.AssetPackage;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Applications;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using IXVELIO.Video;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using WCFService;
using static CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.StreamsPlayback;
using static CommonControls.Code.MainPlayer.Data.AXPlayerWrapper;
using Color = System.Windows.Media.Color;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class AXPlayerWrapper : ObjectWithApplyDefaultValue, INotifyPropertyChanged
    {
		/// <summary>
		/// Returns ReturnCode 0 on success. Otherwise it returns the player's own nonzero code when
		/// the async start fails, and 1 for a stream-profile problem, a load error or cancel, or an
		/// exception. The package actually loaded comes from the cache copy when one is given, but
		/// encryption keys always come from inAssetPackage.
		/// </summary>
		public virtual LoadFileResult LoadFile(AssetPackage inAssetPackage, AssetPackage assetPackageWithFilesFromCache=null)
        {
            // Cleared in the finally block, which also runs for the early returns inside the try.
            isLoadingFile = true; 
            // The later edits (inserting an embedded-audio channel, replacing or clearing
            // subtitles) are made on this clone, while the refresh calls and currentAssetPackage
            // after loading get inAssetPackage.
            AssetPackage assetPackage = assetPackageWithFilesFromCache != null
                ? assetPackageWithFilesFromCache.Clone()
                : inAssetPackage.Clone();

			// Keys are copied by index, so the cache package must list the same videos, audio
			// channels, audios per channel and subtitles in the same order as inAssetPackage; a
			// shorter input list makes the indexing throw.
			if (!assetPackage.videos.IsNullOrEmpty()) {
				for (int i = 0; i < assetPackage.videos.Count(); i++) {
					assetPackage.videos[i].encryptedKey = inAssetPackage.videos[i].encryptedKey;
				}
				for(int i = 0; i < assetPackage.audioChannels.Count(); i++) {
					var ac = assetPackage.audioChannels[i];
					var ac1 = inAssetPackage.audioChannels[i];
					for (int j = 0; j < (ac.audios.Count()); j++) {
						ac.audios[j].encryptedKey = ac1.audios[j].encryptedKey;
					}
				}
				for (int i = 0; i < assetPackage.subtitles.Count(); i++) {
					assetPackage.subtitles[i].encryptedKey = inAssetPackage.subtitles[i].encryptedKey;
				}
			}

			// Guarantees a collection for the embedded-audio Insert and the audio loop below.
			if (assetPackage.audioChannels == null) {
				assetPackage.audioChannels = new ObservableCollection<AssetPackage.AudioChannel>();
			}

			string path = "";
            string pathFFMpeg = "";
            ObservableCollection<VideoAsset> videos = new ObservableCollection<VideoAsset>();
            ObservableCollection<VideoAsset> videosUnique = new ObservableCollection<VideoAsset>();
            List<Asset> subList = new List<Asset>();
            List<Asset> subListUnique = new List<Asset>();

            // For image sequences, each sequence contributes dirPath\strFormat to pathFFMpeg and
            // "startNumber=N" to path, both joined by '?', so entry i of one string matches entry
            // i of the other. For example, two sequences starting at 0 and 100 give path
            // "startNumber=0?startNumber=100".
            if (assetPackage.isImageSequence)
            {
                pathFFMpeg = assetPackage.imageSequences
                    .Select(s => "" + s.dirPath + "\\" + s.dataForFFMpeg.strFormat + "")
                    .sJoin("?");
                path = assetPackage.imageSequences
                    .Select(s => "startNumber=" + s.dataForFFMpeg.startNumber)
                    .sJoin("?");
            }
            else
            {
				// videos keeps every entry, duplicates included, for composition data.
				// videosUnique keeps the first entry per path, ignoring case: A.mxf, a.MXF and
				// B.mxf give path "A.mxf?B.mxf".
				videos = assetPackage.videos;
				videosUnique = new ObservableCollection<VideoAsset>();
				foreach (VideoAsset each in videos) {
					if (!videosUnique.Any(vdl => vdl.path.Equals(each.path, StringComparison.OrdinalIgnoreCase))) { //change the compare code without case sensitive.
						videosUnique.Add(each);
					}
				}
				path = videosUnique.Select(v => v.path).sJoin("?");

                // Embedded audio is modelled as one extra channel holding an asset for every
                // video, duplicates included, with the video's key and cloned DCP and composition
                // data. It is inserted at index 0 so it comes before the package's own channels.
                if (assetPackage.enableEmbeddedAudio)
                {
                    AssetPackage.AudioChannel newAc = new AssetPackage.AudioChannel();
                    foreach (VideoAsset each_s in assetPackage.videos)
                    {
                        Asset newAsset = new Asset();
                        newAsset.path = each_s.path;
                        newAsset.encryptedKey = each_s.encryptedKey;
                        newAsset.dcpData = each_s.dcpData.CloneByJsonSerialization();
                        newAsset.compositionData = each_s.compositionData.CloneByJsonSerialization();
                        newAc.audios.Add(newAsset);
                    }
                    assetPackage.audioChannels.Insert(0, newAc);
                }

                // For M3U8 packages, a non-empty result from the helper replaces the joined video
                // path entirely.
                if (assetPackage.type == AssetPackage.Type.M3U8)
                {
                    String assetFilePath = GetAssetFilePathFileForM3UWhenItIsOnlySingleFileInside(videos);
                    if (!assetFilePath.IsNullOrEmpty())
                    {
                        path = assetFilePath;
                    }
                }
            }

            // subList keeps every audio asset in channel order, including the embedded channel
            // added above. subListUnique drops repeated paths, ignoring case, so a video path
            // reused as embedded audio appears once in pathAudio.
            foreach (AssetPackage.AudioChannel each in assetPackage.audioChannels)
            {
                foreach (var n in each.audios)
                {
                    subList.Add(n);
                    if (!subListUnique.Any(vdl => vdl.path.Equals(n.path, StringComparison.OrdinalIgnoreCase))) { //change the compare code without case sensitive.
                        subListUnique.Add(n);
                    }
                }
            }
            string pathAudio = subListUnique.Select(a => a.path).sJoin("|");

            // The same M3U8 override for audio, applied to the full subList rather than the unique
            // list.
            if (assetPackage.type == AssetPackage.Type.M3U8) {
				String assetFilePath = GetAssetFilePathFileForM3UWhenItIsOnlySingleFileInside(subList);
				if (!assetFilePath.IsNullOrEmpty()) {
					pathAudio = assetFilePath;
				}
			}

            string pathSubtitle = "";
            List<Asset> subUniqueList = new List<Asset>();
			// Subtitles in the package are never passed through unchanged. With live captions off
			// the list is null and the subtitles are cleared; with it on they are replaced by the
			// live-caption assets.
			var VoiceListningList = ApplicationSettings.AppSettingsManager.Instance.data.subtitle.enableLiveCaptions ? assetPackage.GetListOfAssetsForLiveCaptions() : null;
            if (VoiceListningList.IsNullOrEmpty())
            {
                assetPackage.subtitles.Clear();
            }
            else
            {
                // Video assets are converted to subtitle assets; every other item must already be
                // a SubtitleAsset, or Cast throws.
                assetPackage.subtitles = VoiceListningList
                    .Select(n => (n is VideoAsset) ? AssetPackage.SubtitleAsset.CopyFromVideoAsset(n as VideoAsset) : n)
                    .Cast<AssetPackage.SubtitleAsset>().ToObservableCollection();
            }
            if (!assetPackage.subtitles.IsNullOrEmpty())
            {
                // pathSubtitle joins every subtitle path, repeats included, and dcpKeySubtitle
                // takes a key for each of them, so each key keeps the position of its file.
                pathSubtitle = assetPackage.subtitles.Select(s => s.path).sJoin("|");

                foreach (AssetPackage.SubtitleAsset each in assetPackage.subtitles)
                {
                    if (!subUniqueList.Any(vdl => vdl.path.Equals(each.path, StringComparison.OrdinalIgnoreCase))) { //change the compare code without case sensitive.
                        subUniqueList.Add(each);
                    }
                }

                // The M3U8 override for subtitles, using the full subtitle list.
                if (assetPackage.type == AssetPackage.Type.M3U8)
                {
                    String assetFilePath = GetAssetFilePathFileForM3UWhenItIsOnlySingleFileInside(assetPackage.subtitles);
                    if (!assetFilePath.IsNullOrEmpty())
                    {
                        pathSubtitle = assetFilePath;
                    }
                }
            }

            // Each key string is built from the same list and separator as its path string, and a
            // null key becomes an empty entry, so key i stays aligned with path i. For example,
            // unique videos with keys k1 and null give "k1?".
            string dcpKeyVideo = videosUnique.Select(s => s.encryptedKey == null ? "" : s.encryptedKey).sJoin("?");
            string dcpKeyAudio = subListUnique.Select(s => s.encryptedKey == null ? "" : s.encryptedKey).sJoin("|");
            string dcpKeySubtitle = assetPackage.subtitles.Select(s => s.encryptedKey == null ? "" : s.encryptedKey).sJoin("|");

            // Drops scaling left from the previous file before this package's own scaling may be
            // applied below.
            ClearScaling();

			var instanceManager = InstanceManager.Instance;
			// Package scaling is used only when no cloud streaming scaling is configured. Cloud
			// scaling is applied after a successful load instead, because it needs the loaded
			// file's unscaled size, frame rate and interlacing.
			if (instanceManager.args.irisCloudConfig == null || instanceManager.args.irisCloudConfig.ScalingForStreaming == null) {
				var _scalingData = assetPackage.scalingData;
				if (_scalingData != null) {
					ScaledWidth = _scalingData.width;
					ScaledHeight = _scalingData.height;
					ScaledMaintainAspect = _scalingData.keepAspectRatio;
				}
			}

			var rslt = new LoadFileResult();
			try {
                // Loading is set before the async call. The wait below runs while the status is
                // still Loading (Unknown is its alias), until the player's events move it on to a
                // result.
                this.loadFileStatus = LoadFileStatus.Loading;

                uint returnValue = 0;
                // A network stream URL takes priority: the paths built above are not sent to the
                // player. The active read-stream profile supplies the executable and arguments,
                // and a missing profile or executable returns ReturnCode 1 before the player is
                // called.
                var streamURL = assetPackage?.networkStream?.Url;
                if (!streamURL.IsNullOrEmpty()) {
                    var readStreamConfigInDB = GetActiveReadStreamConfig();
                    if (readStreamConfigInDB == null) {
                        rslt.ReturnCode = (uint)1;
                        rslt.ErrMsg = "Failed to get stream reading profile";
                        rslt.ErrCode = LoadFileResult.ErrorCode.StreamsPlayback_ReadStreamConfigError;
                        return rslt;
                    }
                    if (!File.Exists(readStreamConfigInDB.CommandExe)) {
                        rslt.ReturnCode = (uint)1;
                        rslt.ErrMsg = "Command executable (" + readStreamConfigInDB.CommandExe + ") does not exist in current stream reading profile. ";
                        rslt.ErrCode = LoadFileResult.ErrorCode.StreamsPlayback_ReadStreamConfigError;
                        return rslt;
                    }
                    returnValue = _AXPlayer.LoadStreamAsync(streamURL, readStreamConfigInDB.CommandExe, readStreamConfigInDB.CommandArguments);
                } else {
                    returnValue = _AXPlayer.SetFileNameAsync(path, pathFFMpeg, pathSubtitle, pathAudio);
                }
                // A nonzero code means the async load never started; the player is unloaded and
                // its code is returned unchanged.
                if (returnValue != 0)
                {
                    UnloadFiles();
                    rslt.ReturnCode = returnValue;
                    return rslt;
                }

                // Busy-waits until the player's load callback moves loadFileStatus off Loading.
                // DoEvents keeps the dispatcher pumping so that callback can run on this thread;
                // without it the loop would never exit.
                while (this.loadFileStatus == LoadFileStatus.Unknown)
                {
                    Thread.Sleep(10);
                    System.Windows.Application.Current.DoEvents();
                }
                // Error and cancel both report 1 after unloading. Any other state leaving the wait
                // is treated as a successful load.
                if (this.loadFileStatus == LoadFileStatus.LoadedError || this.loadFileStatus == LoadFileStatus.LoadedCancel)
                {
                    UnloadFiles();
                    rslt.ReturnCode = (uint)1;
                    return rslt;
                }

                if (returnValue == 0)
                {
					if (instanceManager.args.irisCloudConfig != null && instanceManager.args.irisCloudConfig.ScalingForStreaming != null) {
						ApplyScalingForStreamingForIrisCloud(instanceManager.args.irisCloudConfig, UnScaledWidth, UnScaledHeight, FrameRate, isInterlaced);
					}

					// Per-file analysis state is reset so language detection and loudness work
					// start fresh for the new file.
					languageDetectionState = LanguageDetectionState.IDLE;

                    loudnessEntireWaveformsCalculating = false;
                    assetAudioTrackLoudnessCalculating = false;

                    // Keys are sent only after the load completes, in the same order and with the
                    // same separators as the paths given to the player.
                    _AXPlayer.SetDCPDecryptionKey(dcpKeyVideo, dcpKeyAudio, dcpKeySubtitle);

                    // Records the input channel count from the loaded data; UnloadFiles sets it
                    // back to 0.
                    _audioInputChannelsCountFromData = audioInputChannelsCount;

                    if (!assetPackage.isImageSequence)
                    {
                        // Passes both the full and the unique video and audio lists; the subtitle
                        // arguments are null.
                        SetCompositionData(
                            videos, subList, null,
                            videosUnique, subListUnique
                            , null
                            );
                    }

                    // The last playable frame index: 1000 frames give 999, and 0 frames give -1.
                    playEndFrame = totalFrames - 1;

                    // These refreshes read inAssetPackage, so they do not see the embedded-audio
                    // channel or the subtitle replacement made on the clone.
                    SetHDR_MaxFALL_MaxCLL(inAssetPackage);
                    SetAudioChannelsInfoFromPackage(inAssetPackage);
                    RefreshAudioChannelsRouting();
                    RefreshTimecodeTracksInfo();
                    RefreshAudioTracksInfo(forFileLoaded: true, assetPackage: inAssetPackage);
                    RefreshAudioChannelsActiveState();
                    // The assignment is marshalled to the UI thread with a synchronous Invoke;
                    // UnloadFiles clears it the same way.
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
                        currentAssetPackage = inAssetPackage;
                    }));
                    // Notifies bindings so they re-read every value that the new file changes.
                    OnPropertyChanged("playState");
                    OnPropertyChanged("FrameRate");
                    OnPropertyChanged("totalFrames");
                    OnPropertyChanged("UnScaledWidth");
                    OnPropertyChanged("UnScaledHeight");
                    OnPropertyChanged("FrameWidth");
                    OnPropertyChanged("FrameHeight");
                    OnPropertyChanged("isInterlaced");
                    
                    OnPropertyChanged("PlayingVideoFile");
                    OnPropertyChanged("videoBitRate");
                    OnPropertyChanged("audioBitRate");
                    OnPropertyChanged("audioInputChannelsCount");
                    OnPropertyChanged("audioOutputChannelsCount");
                    OnPropertyChanged("audioChannels");
                    OnPropertyChanged("isDolbyVisionStream");
                    OnPropertyChanged("SubtitleTrack");

                    RefreshAssetMetadata();
                }
                rslt.ReturnCode = returnValue;
            }
            catch(System.Exception ex)
            {
                rslt.ReturnCode = 1;
            }
            finally
            {
			    isLoadingFile = false;
            }

            return rslt;
        }

        /// <summary>
        /// Returns the player's code. Wrapper state (package, end frame, VTR status, track and
        /// channel info) is reset only when the player returns 0.
        /// </summary>
        public int UnloadFiles()
        {
            var _result =  _AXPlayer.UnloadFiles();
            if (_result == 0)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => {
                    currentAssetPackage = null;
                }));
				playEndFrame = 0;
				vtrStatus = WCFService.VTRStatus.VTR_STATUS_UNKNOWN;
				OnPropertyChanged("playState");

                if (currentAudioTracksInfo != null)
                    currentAudioTracksInfo.Clear();

                if (currentAudioChannelsInfo != null)
                    currentAudioChannelsInfo.Clear();

                if (currentTimecodeTracksInfo != null)
                    currentTimecodeTracksInfo.Clear();
                // Matches the snapshot taken in LoadFile after a successful load.
                _audioInputChannelsCountFromData = 0;
            }
            return _result;
        }

        #region Utility Functions
        /// <summary>
        /// The handle must have a value, since reading Value on an empty nullable throws
        /// InvalidOperationException. The pointer goes through long to ulong, so the bits are kept
        /// unchanged.
        /// </summary>
        public void SetVectorscopeHandle(IntPtr? handle)
        {
            _AXPlayer.VectorscopeWindowHandle = (ulong)(long)handle.Value;
        }
        public void SetSpectrascopeHandle(IntPtr? handle)
        {
            _AXPlayer.SpectrascopeWindowHandle = (ulong)(long)handle.Value;
        }
        public void SetWaveformHandle(IntPtr? handle)
        {
            _AXPlayer.WaveformWindowHandle = (ulong)(long)handle.Value;
        }
        public void SetAudioPhaseWindowHandle(IntPtr? handle)
        {
            _AXPlayer.AudioPhaseWindowHandle = (ulong)(long)handle.Value;
        }
        public void SetAudioWaveformWindowHandle(IntPtr? handle) {
            _AXPlayer.AudioWaveformWindowHandle = (ulong)(long)handle.Value;
        }
		public void SetAudioMeterWindowHandle(IntPtr? handle) {
			_AXPlayer.AudioMeterWindowHandle = (ulong)(long)handle.Value;
		}
		/// <summary>
		/// The player gets origin 0,0 with the given width and height.
		/// </summary>
		public void SetWaveformWindowSize(int width, int height, int x = 0, int y = 0)
        {
            _AXPlayer.SetWaveformWindowSize(0, 0, width, height);
        }
        public void SetVectorscopeWindowSize(int width, int height, int x = 0, int y = 0)
        {
            _AXPlayer.SetVectorScopeWindowSize(0, 0, width, height);
        }
        public void SetSpectrascopeWindowSize(int width, int height, int x = 0, int y = 0)
        {
            _AXPlayer.SetSpectrascopeWindowSize(0, 0, width, height);
        }
        public void SetAudioPhaseWindowSize(int width, int height, int x = 0, int y = 0)
        {
            _AXPlayer.SetAudioPhaseWindowSize(0, 0, width, height);
        }
        public void SetAudioWaveformWindowSize(int width, int height, int x = 0, int y = 0) {
            _AXPlayer.SetAudioWaveformWindowSize(0, 0, width, height);
        }
		public void SetAudioMeterWindowSize(int width, int height, int x = 0, int y = 0) {
			_AXPlayer.SetAudioMeterWindowSize(0, 0, width, height);
		}
		/// <summary>
		/// Configures phase-scope pair number index as the given left and right channel numbers.
		/// </summary>
		public void SetAudioPhasePair(int index, int left, int right) { 
            _AXPlayer.SetAudioPhasePair(index, left, right);
        }
        /// <summary>
        /// Only the R, G and B bytes are sent; alpha is not passed.
        /// </summary>
        public void SetAudioPhaseColor(int index, Color color) {
            _AXPlayer.SetAudioPhaseColor(index, color.R, color.G, color.B);
        }

        /// <summary>
        /// Socket variants send only width and height to the player.
        /// </summary>
        public void SetSocketWaveformWindowSize(int width, int height, int x = 0, int y = 0)
        {
            _AXPlayer.SetSocketWaveformWindowSize(width, height);
        }
        public void SetSocketVectorscopeWindowSize(int width, int height, int x = 0, int y = 0)
        {
            _AXPlayer.SetSocketVectorScopeWindowSize(width, height);
        }
        public void SetSocketSpectrascopeWindowSize(int width, int height, int x = 0, int y = 0)
        {
            _AXPlayer.SetSocketSpectrascopeWindowSize(width, height);
        }
        public void SetSocketAudioPhaseWindowSize(int width, int height, int x = 0, int y = 0)
        {
            _AXPlayer.SetSocketAudioPhaseWindowSize(width, height);
        }
        public void SetSocketAudioWaveformWindowSize(int width, int height, int x = 0, int y = 0)
        {
            _AXPlayer.SetSocketAudioWaveformWindowSize(width, height);
        }
		public void SetSocketAudioMeterWindowSize(int width, int height, int x = 0, int y = 0) {
			_AXPlayer.SetSocketAudioMeterWindowSize(width, height);
		}


		public void LicenseInformation()
        {
            _AXPlayer.AboutBox();
        }
        /// <summary>
        /// The drop-frame mode is passed as its int value (NotOverride by default) and the
        /// extended-frame-count flag as 1 or 0.
        /// </summary>
        public uint SetControlTC(Int16 HH, Int16 MM, Int16 SS, Int16 FF, SetControlTC_DropFrameMode dropFrameMode = SetControlTC_DropFrameMode.NotOverride, bool isExtendedFrameCount = false)
        {
            return _AXPlayer.SetControlTC(HH, MM, SS, FF, (int)dropFrameMode, isExtendedFrameCount ? 1 : 0);
        }
        /// <summary>
        /// Raises playState after the search, since seeking can change the play state.
        /// </summary>
        public long SearchTC(Int16 nHH, Int16 nMM, Int16 nSS, Int16 nFF, SearchTC_Mode nMode, bool isExtendedFrameCount = false)
        {
            long rt = _AXPlayer.SearchTC(nHH, nMM, nSS, nFF, (short)nMode, isExtendedFrameCount ? 1 : 0);
            OnPropertyChanged("playState");
            return rt;
        }
		/// <summary>
		/// Takes the extended-frame-count flag from IsExtendedFrameCountForTimecode, while the
		/// display variants of the string getters below use enableExtendedTimecodeFrameCount.
		/// </summary>
		public long SearchTC_ForCurrentDisplay(Int16 nHH, Int16 nMM, Int16 nSS, Int16 nFF, SearchTC_Mode nMode) {
			return SearchTC(nHH, nMM, nSS, nFF, nMode, isExtendedFrameCount: IsExtendedFrameCountForTimecode);
		}
        public uint SearchTCAbort()
        {
            return _AXPlayer.SearchTCAbort();
        }
        /// <summary>
        /// 128 is the buffer size given to the player for the returned string.
        /// </summary>
        public uint GetTimeCodeString(int iTrack, long lFrame, ref string sBuffer, bool isExtendedFrameCount = false) {
            return _AXPlayer.GetTimeCodeString(iTrack, lFrame, ref sBuffer, 128, isExtendedFrameCount ? 1 : 0);
        }
        /// <summary>
        /// Reads the player's currently selected timecode track, whereas the control variant below
        /// always reads track 0.
        /// </summary>
        public string GetCurrentTimecodeString(long position, bool isExtendedFrameCount = false) {
            string tc = null;
            GetTimeCodeString(_AXPlayer.TimecodeTrack, position, ref tc, isExtendedFrameCount);
            return tc;
        }
		public string GetCurrentTimecodeString_ForCurrentDisplay(long position) {
			return GetCurrentTimecodeString(position, isExtendedFrameCount: enableExtendedTimecodeFrameCount);
		}
        public string GetCurrentControlTimecodeString(long position, bool isExtendedFrameCount = false) {
			string tc = null;
			GetTimeCodeString(0, position, ref tc, isExtendedFrameCount);
			return tc;
		}
		public string GetCurrentControlTimecodeString_ForCurrentDisplay(long position) {
			return GetCurrentControlTimecodeString(position, isExtendedFrameCount: enableExtendedTimecodeFrameCount);
		}
        /// <summary>
        /// Asks the player for the description of one track, with a 128-character buffer.
        /// </summary>
        public string GetTimeCodeTrackInfo(int trackNo)
        {
            string sTimecode = null;
            _AXPlayer.GetTimeCodeTrackInfo(trackNo, 0, ref sTimecode, 128);
            return sTimecode;
        }
        /// <summary>
        /// The drop-frame flag is sent as 1 or 0; the player's int result is returned unchanged.
        /// </summary>
        public int AddTimecodeTrack(string trackName, string startTimecode, int roundedTimebase, bool isDropFrame)
        {
            return _AXPlayer.AddTimecodeTrack(trackName, startTimecode, roundedTimebase, isDropFrame ? 1 : 0);
        }
        public void GetActivePicturePos(ref int iLeft, ref int iTop, ref int iWidth, ref int iHeight)
        {
            _AXPlayer.GetActivePicturePosition(ref iLeft, ref iTop, ref iWidth, ref iHeight);
        }
        public int DeleteSubtitleTrack(string sTrackID)
        {
            return _AXPlayer.DeleteSubtitleTrack(sTrackID);
        }
		public int AddSubtitleTrack(string sTrackID) {
			return _AXPlayer.AddSubtitleTrack(sTrackID);
		}
		public int SelectSubtitleTrack(string sTrackID) {
			return _AXPlayer.SelectSubtitleTrack(sTrackID);
		}
		//Setting Axplayer Mixer Track Settting
		public void SetAudioRouting(int outputChannelNo, int dataChannelNo)
        {
            if (dataChannelNo >= 0 || dataChannelNo == -3)
                OnPropertyChanged("audioRoutingChanged");
            _AXPlayer.SetAudioRouting(outputChannelNo, dataChannelNo);
        }
        public void SetAudioRoutingMute(int outputChannelNo)
        {
            SetAudioRouting(outputChannelNo, -1);
        }
        public void SetAudioRoutingNoData(int outputChannelNo)
        {
            SetAudioRouting(outputChannelNo, -3);
        }
		/// <summary>
		/// The player writes the file name into the ref string, with a buffer of _MAX_PATH
		/// characters.
		/// </summary>
		public string GetScreenBitmap(AXPlayerController.eScreenGrabMode mode)
		{
			string sFileName = null;
			_AXPlayer.GetScreenBitmap(ref sFileName, _MAX_PATH, (int)mode);
            return sFileName;
        }

        /// <summary>
        /// Starts waveform loading with both arguments 0. Progress is read through
        /// LoadAudioWaveformPercent and loading is stopped with CancelLoadAudioWaveformData.
        /// </summary>
        public uint LoadAudioWaveformData()
        {
            return _AXPlayer.LoadAudioWaveformData(0, 0);
        }
		public int LoadAudioWaveformPercent {
			get {
				return _AXPlayer.LoadAudioWaveformPercent;
			}
		}
		public uint CancelLoadAudioWaveformData() {
			return _AXPlayer.CancelLoadAudioWaveformData();
		}

		public int GetSubtitleTrackInfo(int iIndex, ref int iTrackType, ref string sTrackName, int iBufSize) {
			return _AXPlayer.GetSubtitleTrackInfo(iIndex, ref iTrackType, ref sTrackName, iBufSize);
		}

        /// <summary>
        /// Any nonzero player flag reads as true. The setter returns early when the value is
        /// unchanged, so the notification fires only on a real change; the toggles below follow the
        /// same pattern.
        /// </summary>
        public bool EnableVectorscope {
            get {
                return !(_AXPlayer.EnableVectorscope == 0);
            }
            set {
                if (EnableVectorscope == value) return;

                _AXPlayer.EnableVectorscope = value ? 1 : 0;
                OnPropertyChanged("EnableVectorscope");
            }
        }
		
		public bool EnableWaveform {
			get {
				return !(_AXPlayer.EnableWaveform == 0);
			}
			set {
				if (EnableWaveform == value) return;

				_AXPlayer.EnableWaveform = value ? 1 : 0;
				OnPropertyChanged("EnableWaveform");
			}
		}

		public bool EnableSpectrascope {
			get {
				return !(_AXPlayer.EnableSpectrascope == 0);
			}
			set {
				if (EnableSpectrascope == value) return;

				_AXPlayer.EnableSpectrascope = value ? 1 : 0;
				OnPropertyChanged("EnableSpectrascope");
			}
		}

		public bool EnableAudioMeter {
			get {
				return !(_AXPlayer.EnableAudioMeter == 0);
			}
			set {
				if (EnableAudioMeter == value) return;

				_AXPlayer.EnableAudioMeter = value ? 1 : 0;
				OnPropertyChanged("EnableAudioMeter");
			}
		}

		public bool EnableAudioWaveform {
			get {
				return !(_AXPlayer.EnableAudioWaveform == 0);
			}
			set {
				if (EnableAudioWaveform == value) return;

				_AXPlayer.EnableAudioWaveform = value ? 1 : 0;
				OnPropertyChanged("EnableAudioWaveform");
			}
		}

		public bool EnableAudioPhase {
			get {
				return !(_AXPlayer.EnableAudioPhase == 0);
			}
			set {
				if (EnableAudioPhase == value) return;

				_AXPlayer.EnableAudioPhase = value ? 1 : 0;
				OnPropertyChanged("EnableAudioPhase");
			}
		}

		/// <summary>
		/// A channel is active when its number is below the output channel count: with 8 outputs,
		/// channels 0 to 7 are active and the rest inactive.
		/// </summary>
		public void RefreshAudioChannelsActiveState() {
            foreach(Channel each in this.audioChannels) {
                each.IsActive = each.ChannelNo < audioOutputChannelsCount;
            }
            OnPropertyChanged("audioChannelsStateChanged");
        }

        /// <summary>
        /// Rebuilds the list for tracks 1 to count-1, skipping track 0, which the control-timecode
        /// getters use. With a count of 3 it lists tracks 1 and 2 and marks the one equal to
        /// timeCodeTrack active. The new collection replaces tracks wholesale, so
        /// currentTimecodeTracksInfo must already exist.
        /// </summary>
        public void RefreshTimecodeTracksInfo()
        {
            ObservableCollection<TimecodeTracksInfo.TrackInfo> trackInfos = new ObservableCollection<TimecodeTracksInfo.TrackInfo>();

            var currentTrack = timeCodeTrack;
            var count = timeCodeTrackCount;
            for (var i = 1; i < count; i++)
            {
                TimecodeTracksInfo.TrackInfo trackInfo = new TimecodeTracksInfo.TrackInfo();
                trackInfo.trackNo = i;
                trackInfo.description = GetTimeCodeTrackInfo(i);
                trackInfo.isActive = currentTrack == i;
                trackInfos.Add(trackInfo);
            }
            currentTimecodeTracksInfo.tracks = trackInfos;
        }

        #endregion
    }
}
