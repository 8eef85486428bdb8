/*
 * Exposes the audio side of the wrapped player control: channel and track counts, channel-to-track
 * lookup, enabling and disabling tracks, waveform display settings and loudness measurement
 * parameters. Most properties read straight from _AXPlayer. Their setters first read the current
 * value back through the getter, write only when it differs, and then raise PropertyChanged. Input
 * channel numbers form one flat range: channels of active data tracks come first, then channels of
 * active mixing tracks from the AudioMixerManager singleton. Lookups therefore depend on the
 * isActive flags in currentAudioTracksInfo and in the mixer. Track details come from
 * GetAudioTrackInfo with a selector: 0 for text, 1 for the channel count and 3 for a file/relative
 * index pair.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class AXPlayerWrapper : ObjectWithApplyDefaultValue, INotifyPropertyChanged
    {
        #region Audio test functions (From LoudnessMonitorViewModel)
        /// <summary>
        /// Backing field for the private property below. Changes reach the public read-only
        /// property only through that property's setter.
        /// </summary>
        int _audioInputChannelsCountFromDataValue;
        int _audioInputChannelsCountFromData
        {
            get { return _audioInputChannelsCountFromDataValue; }
            set
            {
                if (_audioInputChannelsCountFromDataValue == value) return;
                _audioInputChannelsCountFromDataValue = value;
                // Both names are raised so that bindings to either the public or the private name
                // refresh.
                OnPropertyChanged(nameof(audioInputChannelsCountFromData));
                OnPropertyChanged(nameof(_audioInputChannelsCountFromData));
            }
        }

        /// <summary>
        /// Read-only public view of the private property. It has no setter of its own.
        /// </summary>
        public int audioInputChannelsCountFromData
        {
            get { return _audioInputChannelsCountFromData; }
        }

        /// <summary>
        /// Read directly from the control, without the isLoaded check that audioOutputChannelsCount
        /// applies.
        /// </summary>
        public int audioInputChannelsCount
        {
            get
            {
                return _AXPlayer.AudioInputChannels;
            }
        }

        public int audioOutputChannelsCount
        {
            get
            {
                // Reports 0 output channels while nothing is loaded, whatever the control holds.
                if (!isLoaded) return 0;

                return _AXPlayer.AudioOutputChannels;
            }
        }

        public int audioMixedChannelsCount
        {
            get
            {
                return _AXPlayer.AudioDownmixChannels;
            }
        }

        /// <summary>
        /// Data channels and downmix channels share one numbering. With 8 input and 2 mixed
        /// channels, numbers 0–7 are data channels and 8–9 are mixed channels, which is how
        /// GetAudioChannelInfoFromInputChannelNo splits its cases.
        /// </summary>
        public int audioInputAndMixedChannelsCount
        {
            get
            {
                return audioInputChannelsCount + audioMixedChannelsCount;
            }
        }

        /// <summary>
        /// The meter follows either the input count or the output count, as
        /// audioMeterSourceFromInput selects.
        /// </summary>
        public int audioMeterCurrentChannelsCount
        {
            get
            {
                if (audioMeterSourceFromInput)
                    return audioInputChannelsCount;
                else
                    return audioOutputChannelsCount;
            }
        }

        /// <summary>
        /// Get-only and initialized to false.
        /// </summary>
        public bool audioRoutingChanged { get; } = false;

        /// <summary>
        /// Picks the data-track lookup or the mixing-track lookup from where the number falls in
        /// the combined range. A number at or past audioInputAndMixedChannelsCount yields null.
        /// </summary>
        public AudioChannelInfo GetAudioChannelInfoFromInputChannelNo(int inputChannelNo)
        {
            if (inputChannelNo < audioInputChannelsCount)
            {
                return GetAudioChannelInfoFromInputChannelNoFromData(inputChannelNo);
            }
            else if (inputChannelNo < audioInputAndMixedChannelsCount)
            {
                return GetAudioChannelInfoFromInputChannelNoFromMixing(inputChannelNo);
            }

            return null;
        }

        /// <summary>
        /// Walks the active tracks in list order, adding up their channel counts until the running
        /// total passes inputChannelNo. The track where this happens owns the channel. Inactive
        /// tracks add no channels, so disabling a track shifts the numbers of every later channel.
        /// </summary>
        private AudioChannelInfo GetAudioChannelInfoFromInputChannelNoFromData(int inputChannelNo)
        {
            if (inputChannelNo >= audioInputChannelsCount) return null;
            var tracks = currentAudioTracksInfo.tracks;
            // A missing track list gives null rather than an empty result.
            if (tracks == null) return null;

            int chCountSoFar = 0;
            int chNoRelativeToTrack = -1;
            AudioTracksInfo.TrackInfo trackInfo = null;
            for (int i = 0; i < tracks.Count; i++)
            {
                if (tracks[i].isActive)
                {
                    // The list index i is passed to the control as the track number, so the list
                    // order must match the control's track numbering.
                    int trackChCount = GetAudioTrackNoOfChannels(i);
                    chCountSoFar += trackChCount;
                    if (inputChannelNo < chCountSoFar)
                    {
                        trackInfo = tracks[i];
                        // Offset inside the owning track. With active tracks of 2 and 6 channels
                        // and inputChannelNo 3, the running total reaches 8 at the second track,
                        // giving 6 - (8 - 3) = 1.
                        chNoRelativeToTrack = trackChCount - (chCountSoFar - inputChannelNo);
                        break;
                    }
                }
            }
            // Null when the active tracks hold fewer channels than inputChannelNo requires.
            if (trackInfo == null) return null;

            return new AudioChannelInfo { InputChannelNo = inputChannelNo, TrackInfo = trackInfo, ChannelNoRelativeToTrack = chNoRelativeToTrack };
        }

        private AudioChannelInfo GetAudioChannelInfoFromInputChannelNoFromMixing(int inputChannelNo)
        {
            // Mixing tracks are looked up only for the main instance; every other instance gets
            // null.
            if (notForMainInstance) return null;
            if (inputChannelNo >= audioInputAndMixedChannelsCount) return null;

            var mixingTrackManager = Singleton<AudioMixerManager.AudioMixerManager>.Instance;
            // Only mixing tracks that carry a track ID from the control take part in the
            // numbering.
            var audioMixingTracks = mixingTrackManager.MixingTracks.Where(m => m.TrackIDFromOCX != null);

            // Mixing tracks are numbered after the logical tracks. The counter starts one below
            // audioTrackCount and is incremented for each active mixing track, so the first active
            // mixing track gets audioTrackCount.
            int trackNo = (audioTrackCount - 1);
            // Counting starts after the data channels, because mixed channels follow them in the
            // flat numbering.
            int chCountSoFar = audioInputChannelsCount;
            int chNoRelativeToTrack = -1;
            AudioTracksInfo.TrackInfo trackInfo = null;
            foreach (var mt in audioMixingTracks)
            {
                if (mt.IsActive)
                {
                    int trackChCount = mixingTrackManager.GetNoOfOutputChannels(mt);
                    chCountSoFar += trackChCount;
                    trackNo++;
                    if (inputChannelNo < chCountSoFar)
                    {
                        // The track info is built from the mixer track's name rather than taken
                        // from currentAudioTracksInfo, so changes to it are not stored anywhere.
                        trackInfo = new AudioTracksInfo.TrackInfo { description = mt.Name, isActive = true, trackNo = trackNo };
                        // Example: with 8 input channels, audioTrackCount 3 and an active
                        // 2-channel mixing track, input 9 gives a total of 10, track number 3 and
                        // a relative channel of 2 - (10 - 9) = 1.
                        chNoRelativeToTrack = trackChCount - (chCountSoFar - inputChannelNo);
                        break;
                    }
                }
            }
            if (trackInfo == null) return null;

            return new AudioChannelInfo { InputChannelNo = inputChannelNo, TrackInfo = trackInfo, ChannelNoRelativeToTrack = chNoRelativeToTrack, FromMixedTrack = true };
        }

        /// <summary>
        /// Resolves an output channel through audioChannelsForOutput to the first data channel
        /// feeding it, then reuses the input-channel lookup.
        /// </summary>
        public AudioChannelInfo GetAudioChannelInfoFromOutputChannelNo(int outputChannelNo)
        {
            var cfo = audioChannelsForOutput;
            // The number is checked against the entry count before searching, so an output number
            // past the count yields null.
            if (outputChannelNo >= cfo.Count()) return null;

            var dataChannelNos = cfo.First(c => c.ChannelNo == outputChannelNo).DataChannelNo;
            if (dataChannelNos.IsNullOrEmpty()) return null;

            // An output fed by several data channels is reported through its first data channel
            // only.
            int inputChannelNo = dataChannelNos.First();
            return GetAudioChannelInfoFromInputChannelNo(inputChannelNo);
        }

        public bool audioWaveformShowInput
        {
            // The control stores flags as integers, so any nonzero value reads as true and the
            // setters write 1 or 0.
            get { return _AXPlayer.AudioWaveformShowInput != 0; }
            set
            {
                // Comparing through the getter avoids a redundant write to the control and a
                // redundant notification.
                if (audioWaveformShowInput == value) return;

                _AXPlayer.AudioWaveformShowInput = value ? 1 : 0;
                OnPropertyChanged(nameof(audioWaveformShowInput));
            }
        }

        public bool audioWaveformShowLogScale
        {
            get { return _AXPlayer.AudioWaveformShowLogScale != 0; }
            set
            {
                if (audioWaveformShowLogScale == value) return;

                _AXPlayer.AudioWaveformShowLogScale = value ? 1 : 0;
                OnPropertyChanged(nameof(audioWaveformShowLogScale));
            }
        }

        public int audioWaveformLevelRangeMin
        {
            get { return _AXPlayer.AudioWaveformRangeMin; }
            set
            {
                if (audioWaveformLevelRangeMin == value) return;

                _AXPlayer.AudioWaveformRangeMin = value;
                OnPropertyChanged(nameof(audioWaveformLevelRangeMin));
            }
        }

        public int audioWaveformLevelRangeMax
        {
            get { return _AXPlayer.AudioWaveformRangeMax; }
            set
            {
                if (audioWaveformLevelRangeMax == value) return;

                _AXPlayer.AudioWaveformRangeMax = value;
                OnPropertyChanged(nameof(audioWaveformLevelRangeMax));
            }
        }

        public System.Windows.Media.Color audioWaveformColor1
        {
            // The control holds colors as packed BGR integers. They are converted in both
            // directions here.
            get { return _AXPlayer.AudioWaveformColor1.BGRToColor(); }
            set
            {
                if (audioWaveformColor1 == value) return;

                _AXPlayer.AudioWaveformColor1 = value.ToBGRUint();
                OnPropertyChanged(nameof(audioWaveformColor1));
            }
        }

        public System.Windows.Media.Color audioWaveformColor2
        {
            get { return _AXPlayer.AudioWaveformColor2.BGRToColor(); }
            set
            {
                if (audioWaveformColor2 == value) return;

                _AXPlayer.AudioWaveformColor2 = value.ToBGRUint();
                OnPropertyChanged(nameof(audioWaveformColor2));
            }
        }

        public bool autoStartAudioWaveformMeasurement
        {
            get { return _AXPlayer.AudioWaveformAutoAnalyseLoudness != 0; }
            set
            {
                if (autoStartAudioWaveformMeasurement == value) return;

                _AXPlayer.AudioWaveformAutoAnalyseLoudness = value ? 1 : 0;
                OnPropertyChanged(nameof(autoStartAudioWaveformMeasurement));
            }
        }

        public bool audioWaveformShowLoudnessOverlay
        {
            get { return _AXPlayer.AudioWaveformShowLoudnessOverlay != 0; }
            set
            {
                if (audioWaveformShowLoudnessOverlay == value) return;

                _AXPlayer.AudioWaveformShowLoudnessOverlay = value ? 1 : 0;
                OnPropertyChanged(nameof(audioWaveformShowLoudnessOverlay));
            }
        }

        public int audioWaveformDecimalPlaces
        {
            get { return _AXPlayer.AudioWaveformDecimalPlaces; }
            set
            {
                if (audioWaveformDecimalPlaces == value) return;

                _AXPlayer.AudioWaveformDecimalPlaces = value;
                OnPropertyChanged(nameof(audioWaveformDecimalPlaces));
            }
        }

        public int audioWaveformMeasurementPercent
        {
            get
            {
                // Negative values from the control are clamped to 0. There is no upper clamp.
                int percent = _AXPlayer.AudioWaveformInputMeasurementPercent;
                if (percent < 0) percent = 0;
                return percent;
            }
        }

        public int audioWaveformOutputMeasurementPercent
        {
            get
            {
                int percent = _AXPlayer.AudioWaveformOutputMeasurementPercent;
                if (percent < 0) percent = 0;
                return percent;
            }
        }

        public int assetAudioTrackLoudnessMeasurementPercent
        {
            get
            {
                int percent = _AXPlayer.AudioTrackLoudnessMeasurementPercent;
                if (percent < 0) percent = 0;
                return percent;
            }
        }

        public void StartAudioWaveMeasurement()
        {
            // Writing 1 to this control property is what starts the measurement. No value is read
            // back.
            _AXPlayer.StartAudioWaveMeasurement = 1;
        }

        ///<summary>
        ///Returns the number of logical audio tracks.
        ///</summary>                               
        public int audioTrackCount
        {
            get { return _AXPlayer.AudioLogicalTrackCount; }
        }

        /// <summary>
        /// Returns the total number of audio tracks
        /// </summary>
        public int audioPhysicalTrackCount
        {
            get { return _AXPlayer.AudioPhysicalTrackCount; }
        }

        /// <summary>
        /// Returns the total number of mixed audio tracks
        /// </summary>
        public int audioDownmixTrackCount
        {
            get { return _AXPlayer.AudioDownmixTrackCount; }
        }

        ///<summary>
        ///Get audio track info.
        ///</summary>                               
        ///<param name="trackNo">Audio track index,the value is from 0-31.</param>                 
        public string GetAudioTrackInfo(int trackNo, AssetPackage assetPackage = null)
        {
            // Falls back to the current asset package when none is given.
            if (assetPackage == null) assetPackage = currentAssetPackage;

            string info = null;
            // Selector 0 asks for the track's text description, with a 128-character buffer.
            _AXPlayer.GetAudioTrackInfo(trackNo, 0, ref info, 128);

            var idxData = GetAudioTrackIdxDataByAudioTrackNo(trackNo);
            if (idxData != null)
            {
                // With no package, or no sequence properties for the index data, the control's
                // text is returned unchanged.
                var t = assetPackage?.getAudioTrackFileSequencePropertiesByAudioTrackIdxData(idxData); if (t != null)
                {
                    var userDefinedMetadataDisplay = t.getUserDefinedMetadataDisplay();
                    if (!userDefinedMetadataDisplay.IsNullOrEmpty())
                    {
                        if (info == null) info = "";
                        // User-defined metadata is placed before the control's text. "Dialog" and
                        // "Stereo" give "Dialog  |  Stereo". If the control returned null, the
                        // result is "Dialog  |  ".
                        info = userDefinedMetadataDisplay + "  |  " + info;
                    }
                }
            }

            return info;
        }

        ///<summary>
        ///Get no of channels of an audio track.
        ///</summary>                               
        ///<param name="trackNo">Audio track index,the value is from 0-31.</param>                 
        public int GetAudioTrackNoOfChannels(int trackNo)
        {
            string chNo = null;
            // Selector 1 returns the channel count as text.
            _AXPlayer.GetAudioTrackInfo(trackNo, 1, ref chNo, 128);
            if (chNo != null)
            {
                // Text that does not parse leaves ic at 0, so the method then returns 0, the same
                // as a null reply.
                int.TryParse(chNo, out int ic);
                return ic;
            }
            return 0;
        }

        public TrackIdxData GetAudioTrackIdxDataByAudioTrackNo(int trackNo)
        {
            // Selector 3 returns a "fileIndex,relativeTrackIndex" pair. "2,1" becomes fileIndex 2
            // and relativeTrackIndex 1.
            string info = null; _AXPlayer.GetAudioTrackInfo(trackNo, 3, ref info, 128);
            if (info.IsNullOrEmpty()) return null;

            var sp = info.Split(',');
            // Anything other than exactly two comma-separated parts gives null.
            if (sp.Length != 2) return null;

            try
            {
                return new TrackIdxData { fileIndex = int.Parse(sp[0]), relativeTrackIndex = int.Parse(sp[1]) };
            }
            catch (Exception)
            {
                // A part that is not an integer also gives null instead of an exception.
                return null;
            }
        }

        public TrackIdxData GetCaptionTrackIdxDataByCaptionTrackNo(int trackNo)
        {
            int format = -1; string info = null;
            // Subtitle tracks report the same "fileIndex,relativeTrackIndex" pair. The format
            // value the control returns is not used.
            _AXPlayer.GetSubtitleTrackInfo(trackNo, ref format, ref info, 128);
            if (info.IsNullOrEmpty()) return null;

            var sp = info.Split(',');
            if (sp.Length != 2) return null;

            try
            {
                return new TrackIdxData { fileIndex = int.Parse(sp[0]), relativeTrackIndex = int.Parse(sp[1]) };
            }
            catch (Exception)
            {
                return null;
            }
        }

        ///<summary>
        ///Get no of channels of an audio track given its trackID.
        ///</summary>                               
        ///<param name="trackID">Audio track ID.</param>       
        public int GetAudioTrackNoOfChannelsFromTrackID(ulong trackID)
        {
            // The ID is resolved to a logical track number, which is then used to read the channel
            // count.
            int trackNo = GetAudioTrackNoFromTrackID(trackID);
            return GetAudioTrackNoOfChannels(trackNo);
        }

        /// <summary>
        /// Get a track ID from a physical track index.
        /// </summary>
        public ulong GetAudioTrackIDFromPhysicalIndex(int trackIndex)
        {
            return GetAudioTrackIDFromIndex(trackIndex, false);
        }

        public ulong GetAudioTrackIDFromIndex(int trackIndex, bool trackIndexIsLogical = true)
        {
            // A negative index skips the control and returns ulong.MaxValue.
            ulong trackID = ulong.MaxValue;
            if (trackIndex >= 0)
            {
                trackID = _AXPlayer.GetAudioTrackIDFromIndex(trackIndex, trackIndexIsLogical ? 1 : 0);
            }
            return trackID;
        }

        /// <summary>
        /// Get the pysical track no from trackID by using logical track no.
        /// </summary>
        public int GetAudioTrackPhysicalNoFromTrackIndex(int trackIndex)
        {
            ulong trackID = GetAudioTrackIDFromIndex(trackIndex, true);
            int trackNo = GetAudioTrackPhysicalNoFromTrackID(trackID);
            return trackNo;
        }

        /// <summary>
        /// Get a pysical track no from track ID.
        /// </summary>
        public int GetAudioTrackPhysicalNoFromTrackID(ulong trackID)
        {
            return GetAudioTrackNoFromTrackID(trackID, false);
        }

        public int GetAudioTrackNoFromTrackID(ulong trackID, bool forLogicalNo = true)
        {
            // The flag is passed as 1 for a logical number and 0 for a physical number.
            return _AXPlayer.GetAudioTrackIndexFromID(trackID, forLogicalNo ? 1 : 0);
        }

        /// <summary>
        /// Builds the list of flat channel numbers a track occupies. Its start is the sum of the
        /// channel counts of the active tracks before it. Example: active tracks of 2 and 6
        /// channels, asking for the second, give 2 through 7. An empty list is returned when no
        /// track info is cached.
        /// </summary>
        public List<int> GetAudioChannelNosFromTrackID(ulong trackID)
        {
            int trackNo = GetAudioTrackNoFromTrackID(trackID);
            int trackNo2 = GetAudioTrackNoFromTrackID(trackID);
            int chCount = GetAudioTrackNoOfChannels(trackNo2);
            int startChInd = 0;

            if (currentAudioTracksInfo != null)
            {
                for (int i = 0; i < currentAudioTracksInfo.tracks.Count; i++)
                {
                    if (currentAudioTracksInfo.tracks[i] != null && currentAudioTracksInfo.tracks[i].isActive)
                    {
                        // Only active tracks before trackNo are counted. Inactive entries are
                        // skipped without stopping the loop.
                        if (i >= trackNo) break;
                        startChInd += GetAudioTrackNoOfChannels(i);
                    }
                }

                // A track number past the physical tracks is a mixing track. Its start also
                // includes the channels of the active mixing tracks listed before it in the mixer.
                if (trackNo >= audioPhysicalTrackCount) // handle what's set in Tracks settings for mixing tracks
                {
                    var mixingTrackManager = Singleton<AudioMixerManager.AudioMixerManager>.Instance;
                    if (mixingTrackManager != null && !mixingTrackManager.MixingTracks.IsNullOrEmpty())
                    {
                        foreach (var mt in mixingTrackManager.MixingTracks)
                        {
                            if (mt.TrackIDFromOCX != null)
                            {
                                // Counting stops at the requested mixing track, so only the tracks
                                // before it add channels.
                                if (mt.TrackIDFromOCX == trackID) break;
                                if (mt.IsActive)
                                {
                                    int trackNoForCounting = GetAudioTrackNoFromTrackID(mt.TrackIDFromOCX.Value);
                                    startChInd += GetAudioTrackNoOfChannels(trackNoForCounting);
                                }
                            }
                        }
                    }
                }

                return Enumerable.Range(startChInd, chCount).ToList();
            }

            return new List<int>();
        }

        public int EnableAudioTrack(int trackNo)
        {
            return EnableDisableAudioTrack(trackNo, true);
        }

        public int DisableAudioTrack(int trackNo)
        {
            return EnableDisableAudioTrack(trackNo, false);
        }

        /// <summary>
        /// Tells the control first, then mirrors the new state into the cached track list so that
        /// the channel lookups above see it. The control's return code is passed back, and the
        /// cache is updated whatever that code is.
        /// </summary>
        public int EnableDisableAudioTrack(int trackNo, bool enable)
        {
            int rtn = _AXPlayer.SelectAudioTrack(trackNo, enable ? 1 : 0);

            // The cached entry is matched by its trackNo field, not by its position in the list.
            var ti = currentAudioTracksInfo.tracks.FirstOrDefault(t => t.trackNo == trackNo);
            if (ti != null) ti.isActive = enable;

            return rtn;
        }

        /// <summary>
        /// Enables trackNo and disables every other logical track, one control call per track. A
        /// trackNo outside 0..audioTrackCount-1 disables them all.
        /// </summary>
        public void SelectAudioTrackOnly(int trackNo)
        {
            for (int i = 0; i < audioTrackCount; i++)
            {
                EnableDisableAudioTrack(i, (i == trackNo));
            }
        }

        public bool SetAudioTrackSpeakerLayout(int trackNo, List<string> layout)
        {
            // trackNo is treated as a logical index when it is turned into a track ID.
            ulong trackID = GetAudioTrackIDFromIndex(trackNo);
            int r = _AXPlayer.SetAudioTrackSpeakerLayout(trackID, layout.sJoin(',', "", "", ""));

            // The layout is sent as one comma-joined string. A return code of 0 from the control
            // counts as success.
            return (r == 0);
        }

        #endregion

        /// <summary>
        /// These calculating flags live only in this wrapper, not in the control. They raise
        /// PropertyChanged only on a real change.
        /// </summary>
        private bool _loudnessEntireWaveformsCalculating;
        public bool loudnessEntireWaveformsCalculating
        {
            get { return _loudnessEntireWaveformsCalculating; }
            set
            {
                if (_loudnessEntireWaveformsCalculating == value) return;
                _loudnessEntireWaveformsCalculating = value;
                OnPropertyChanged(nameof(loudnessEntireWaveformsCalculating));
            }
        }

        private bool _outputLoudnessEntireWaveformsCalculating;
        public bool outputLoudnessEntireWaveformsCalculating
        {
            get { return _outputLoudnessEntireWaveformsCalculating; }
            set
            {
                if (_outputLoudnessEntireWaveformsCalculating == value) return;
                _outputLoudnessEntireWaveformsCalculating = value;
                OnPropertyChanged(nameof(outputLoudnessEntireWaveformsCalculating));
            }
        }

        private bool _assetAudioTrackLoudnessCalculating;
        public bool assetAudioTrackLoudnessCalculating
        {
            get { return _assetAudioTrackLoudnessCalculating; }
            set
            {
                if (_assetAudioTrackLoudnessCalculating == value) return;
                _assetAudioTrackLoudnessCalculating = value;
                OnPropertyChanged(nameof(assetAudioTrackLoudnessCalculating));
            }
        }

        public int momentaryLoudnessWindow
        {
            // The control stores the window scaled by DefaultAssetsErrorsLogInterval. The getter
            // divides with integer division, so any remainder below that factor is lost when read
            // back. The setter multiplies.
            get { return _AXPlayer.MomentaryLoudnessWindow / DefaultAssetsErrorsLogInterval; }
            set
            {
                if (momentaryLoudnessWindow == value) return;

                _AXPlayer.MomentaryLoudnessWindow = value * DefaultAssetsErrorsLogInterval;
                OnPropertyChanged(nameof(momentaryLoudnessWindow));
            }
        }

        public int shortTermLoudnessWindow
        {
            get { return _AXPlayer.ShortTermLoudnessWindow / DefaultAssetsErrorsLogInterval; }
            set
            {
                if (shortTermLoudnessWindow == value) return;

                _AXPlayer.ShortTermLoudnessWindow = value * DefaultAssetsErrorsLogInterval;
                OnPropertyChanged(nameof(shortTermLoudnessWindow));
            }
        }

        public double targetLoudness
        {
            get { return _AXPlayer.TargetLoudness; }
            set
            {
                if (targetLoudness == value) return;

                _AXPlayer.TargetLoudness = value;
                OnPropertyChanged(nameof(targetLoudness));
            }
        }

        public double relativeGating
        {
            get { return _AXPlayer.RelativeGating; }
            set
            {
                if (relativeGating == value) return;

                _AXPlayer.RelativeGating = value;
                OnPropertyChanged(nameof(relativeGating));
            }
        }

        public LoudnessDecoderType loudnessDecoderType
        {
            // The control's integer is cast straight to the enum, and the setter writes the enum's
            // integer value back.
            get { return (LoudnessDecoderType)_AXPlayer.LoudnessDecoderType; }
            set
            {
                if (loudnessDecoderType == value) return;

                _AXPlayer.LoudnessDecoderType = (int)value;
                OnPropertyChanged(nameof(loudnessDecoderType));
            }
        }

        /// <summary>
        /// A layout change also notifies the two channel-mapping properties, since they depend on
        /// it.
        /// </summary>
        public CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.LoudnessMonitor.LoudnessChannelLayouts loudnessChannelLayout
        {
            get { return (CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.LoudnessMonitor.LoudnessChannelLayouts)_AXPlayer.LoudnessSpeakerConfig; }
            set
            {
                if (loudnessChannelLayout == value) return;

                _AXPlayer.LoudnessSpeakerConfig = (int)value;
                OnPropertyChanged(nameof(currentLoudnessChannelMapping));
                OnPropertyChanged(nameof(currentAudioWaveformsLoudnessChannelMapping));
                OnPropertyChanged(nameof(loudnessChannelLayout));
            }
        }

        public DolbyDialogueIntelligenceLoudnessMode dolbyLoudnessMode
        {
            get { return (DolbyDialogueIntelligenceLoudnessMode)_AXPlayer.DolbyLoudnessMode; }
            set
            {
                if (dolbyLoudnessMode == value) return;

                _AXPlayer.DolbyLoudnessMode = (int)value;
                OnPropertyChanged(nameof(dolbyLoudnessMode));
            }
        }

        public LoudnessProfile getDolbyDialogueIntelligenceLoudnessProfile(DolbyDialogueIntelligenceLoudnessMode mode)
        {
            LoudnessProfile p = null;
            if (mode == DolbyDialogueIntelligenceLoudnessMode.BS1770_1)
            {
                // A clone is returned, so changes the caller makes do not alter the stored
                // profile.
                p = GetLoudnessProfile("A85_BS1770_1").Clone();
            }
            else if (mode == DolbyDialogueIntelligenceLoudnessMode.BS1770_2)
            {
                p = GetLoudnessProfile("A85_BS1770_2").Clone();
            }
            else if (mode == DolbyDialogueIntelligenceLoudnessMode.LEQA)
            {
                // Leq(A) has no stored profile, so a fixed profile with id -1 and its own targets
                // is built here.
                p = new LoudnessProfile { id = -1, name = "Leq(A)", units = new LoudnessProfile.Units { loudness = "dBFS", loudnessRange = "dB" }, parameters = new LoudnessProfile.Parameters { targetLoudness = -24, targetLoudnessLowerTolerance = 2, targetLoudnessUpperTolerance = 2, truePeakThreshold = -2 } };
            }

            if (p != null)
            {
                // When the mode carries a Description attribute, its text replaces the profile
                // name. Modes not handled above return null.
                var attr = mode.GetAttribute<System.ComponentModel.DescriptionAttribute>();
                if (attr != null) p.name = attr.Description;
            }

            return p;
        }

        public int dolbyLoudnessSpeechDetectionThreshold
        {
            get { return _AXPlayer.DolbyLoudnessSpeechDetectionThreshold; }
            set
            {
                if (dolbyLoudnessSpeechDetectionThreshold == value) return;

                _AXPlayer.DolbyLoudnessSpeechDetectionThreshold = value;
                OnPropertyChanged(nameof(dolbyLoudnessSpeechDetectionThreshold));
            }
        }

        public bool dolbyLoudnessTruePeakDCBlock
        {
            get { return _AXPlayer.DolbyLoudnessTruePeakDCBlock != 0; }
            set
            {
                if (dolbyLoudnessTruePeakDCBlock == value) return;

                _AXPlayer.DolbyLoudnessTruePeakDCBlock = value ? 1 : 0;
                OnPropertyChanged(nameof(dolbyLoudnessTruePeakDCBlock));
            }
        }

        public bool dolbyLoudnessTruePeakEmphasis
        {
            get { return _AXPlayer.DolbyLoudnessTruePeakEmphasis != 0; }
            set
            {
                if (dolbyLoudnessTruePeakEmphasis == value) return;

                _AXPlayer.DolbyLoudnessTruePeakEmphasis = value ? 1 : 0;
                OnPropertyChanged(nameof(dolbyLoudnessTruePeakEmphasis));
            }
        }

        public string loudnessMeasurementUnit
        {
            get { return _AXPlayer.LoudnessMeasurementUnit; }
            set
            {
                // Ordinal comparison, where two nulls count as equal, so setting null over null
                // writes nothing.
                if (string.Equals(loudnessMeasurementUnit, value, StringComparison.Ordinal)) return;

                _AXPlayer.LoudnessMeasurementUnit = value;
                OnPropertyChanged(nameof(loudnessMeasurementUnit));
            }
        }

        public string loudnessRangeUnit
        {
            get { return _AXPlayer.LoudnessRangeUnit; }
            set
            {
                if (string.Equals(loudnessRangeUnit, value, StringComparison.Ordinal)) return;

                _AXPlayer.LoudnessRangeUnit = value;
                OnPropertyChanged(nameof(loudnessRangeUnit));
            }
        }

        /// <summary>
        /// Pushes each parameter through its property setter, so unchanged values cause no write
        /// and no notification. It then applies the speaker config and profile name in one control
        /// call and returns that call's code. A null param returns -1 and changes nothing.
        /// </summary>
        public int SetAudioLoudnessParamsForSpeakerConfig(LoudnessParamsForSpeakerConfig param)
        {
            if (param == null) return -1;
            loudnessDecoderType = param.loudnessDecoderType;
            targetLoudness = param.targetLoudness;
            shortTermLoudnessWindow = param.shortTermWindow;
            momentaryLoudnessWindow = param.momentaryWindow;
            relativeGating = param.gating;

            useBS1770_3FIRFilter = param.useBS1770_3FIRFilter;

            dolbyLoudnessMode = param.dolbyLoudnessMode;
            dolbyLoudnessSpeechDetectionThreshold = param.dolbyLoudnessSpeechDetectionThreshold;
            dolbyLoudnessTruePeakDCBlock = param.dolbyLoudnessTruePeakDCBlock;
            dolbyLoudnessTruePeakEmphasis = param.dolbyLoudnessTruePeakEmphasis;

            var units = param.units;
            // Missing units fall back to a default Units object, so both unit strings still get
            // written.
            if (units == null) units = new LoudnessProfile.Units();
            loudnessMeasurementUnit = units.loudness;
            loudnessRangeUnit = units.loudnessRange;

            return _AXPlayer.SetAudioLoudnessParamsForSpeakerConfig((int)param.speakerConfig, param.profileName);
        }

        public int SetAudioLoudnessOutputSpeakerConfig(CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.LoudnessMonitor.LoudnessChannelLayouts? speakerConfig)
        {
            // A null speakerConfig is passed as -1. Both the index and the start channel are 0.
            return _AXPlayer.SetAudioLoudnessOutputSpeakerConfig(0, (int)(speakerConfig ?? (CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.LoudnessMonitor.LoudnessChannelLayouts)(-1)), 0);
        }

        public void SetAudioLoudnessOutputSpeakerConfigs(ExObservableCollection<CommonControls.Code.MainPlayer.ApplicationSettings.AppSettings.LoudnessMonitor.OutputLoudnessMeasurementConfig> configs, int channelNoOffset = 0)
        {
            // The first call uses index -1, ahead of any per-config calls.
            _AXPlayer.SetAudioLoudnessOutputSpeakerConfig(-1, 0, 0);
            if (!configs.IsNullOrEmpty())
            {
                // Only enabled configs are sent, and they are renumbered 0, 1, 2 and so on in list
                // order. With configs enabled, disabled and enabled, the third config goes out as
                // index 1.
                var list = configs.Where(c => c.IsEnabled).ToList();

                for (int i = 0; i < list.Count; i++)
                {
                    var outputConfig = list[i];
                    // Every start channel is shifted by channelNoOffset before it reaches the
                    // control.
                    int startChannelIndex = outputConfig.StartChannelIndex + channelNoOffset;
                    _AXPlayer.SetAudioLoudnessOutputSpeakerConfig(i, (int)outputConfig.SpeakerConfig, startChannelIndex);
                }
            }
        }
    }
}
