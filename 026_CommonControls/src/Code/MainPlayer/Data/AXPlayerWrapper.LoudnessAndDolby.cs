/*
 * Wraps the native player's loudness, audio-mix and Dolby controls as bindable members of the
 * player wrapper. Most boolean and enum properties read the player's integer fields on every get
 * and write them on set. A setter returns early when the value is unchanged, so the player is
 * written and PropertyChanged is raised only on a real change. The methods that fetch loudness
 * levels or parameters get JSON or out-parameters from the player and turn them into result
 * objects, returning null on failure. The track-editing methods save the channel counts first,
 * then refresh channel state and notify only the counts that changed. RefreshAssetMetadata
 * re-parses metadata but keeps measured values from the previous metadata object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using IXVELIO.Object;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.AudioLoudnessManager;
using System.Windows.Forms;
using ProgramPatternSingletonNamespace = IXVELIO.ProgramPattern;
using CommonControls.Code.MainPlayer;

using Microsoft.WindowsAPICodePack.Shell.PropertySystem;
using IXVELIO;
using Microsoft.WindowsAPICodePack.Shell;
using System.Windows.Controls.Primitives;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class AXPlayerWrapper : ObjectWithApplyDefaultValue, INotifyPropertyChanged
    {

        #region Loudness

        public void SetAudioLoudnessInputSpeakerConfigs(ExObservableCollection<AppSettings.LoudnessMonitor.OutputLoudnessMeasurementConfig> configs)
        {
            // Clearing every slot first means configs disabled or removed since the last call do
            // not stay active in the player.
            _AXPlayer.SetAudioLoudnessInputSpeakerConfig(-1, 0, 0); // clear all 
            if (!configs.IsNullOrEmpty())
            {
                // Slot numbers count only enabled configs, so disabled entries leave no gaps; for
                // example [A on, B off, C on] puts A in slot 0 and C in slot 1.
                var enableConfigs = configs.Where(c => c.IsEnabled).ToList();
                for (int x = 0; x < enableConfigs.Count; x++)
                {
                    var config = enableConfigs[x];
                    int startChannelIndex = config.StartChannelIndex; // we use SMPTE Channel numbers here, which is 1 based; since a 5.1 config normal covers channel 1 through 6; if we enter 2 ie: not 1; then we talk start at the 2 channel ie: ie skip the first channel.
                    // The speaker config enum is passed as its integer value, so the enum values
                    // must match what the player expects.
                    _AXPlayer.SetAudioLoudnessInputSpeakerConfig(x, (int)config.SpeakerConfig, startChannelIndex);
                }
            }

        }

        public bool enableAudioLoudnessMeasurementFromInputTracks
        {
            get
            {
                // Any nonzero player value reads as true; the setter only ever writes 1 or 0.
                return _AXPlayer.AudioLoudnessMeasureTrackEnable != 0;
            }
            set
            {
                // Reading the getter here compares against the player's live value, not a cached
                // field, so a change made directly on the player is still detected.
                if (Object.Equals(enableAudioLoudnessMeasurementFromInputTracks, value))
                {
                    return;
                }

                _AXPlayer.AudioLoudnessMeasureTrackEnable = value ? 1 : 0;
                OnPropertyChanged(nameof(enableAudioLoudnessMeasurementFromInputTracks));
            }
        }

        public bool useBS1770_3FIRFilter
        {
            get
            {
                // Like the other flag properties, this reads the player every time and caches
                // nothing here.
                return _AXPlayer.BS1770_3FIRFilter != 0;
            }
            set
            {
                if (Object.Equals(useBS1770_3FIRFilter, value))
                {
                    return;
                }

                _AXPlayer.BS1770_3FIRFilter = value ? 1 : 0;
                OnPropertyChanged(nameof(useBS1770_3FIRFilter));
            }
        }


        public List<LoudnessProfile> loudnessProfiles
        {
            get
            {
                return _loudnessProfiles;
            }
            set
            {
                // Object.Equals on two lists compares references, so assigning a different list
                // with the same contents still notifies.
                if (Object.Equals(_loudnessProfiles, value))
                {
                    return;
                }

                _loudnessProfiles = value;
                OnPropertyChanged(nameof(loudnessProfiles));
            }
        }

        public List<LoudnessProfile> GetLoudnessProfiles()
        {
            // The four built-in profiles are built once and cached, so every call returns the same
            // list instance and a caller that edits it changes what later callers see.
            if (_allEBULoudnessProfiles == null)
            {
                var allEBULoudnessProfiles = new List<LoudnessProfile>()
                {
                    new LoudnessProfile()
                    {
                        // Ids 0 to 3 follow list order, so a profile's id matches its index in
                        // this list.
                        id = 0,
                        type = "EBU_R128",
                        name = LoudnessMeasurementTypes.GetDescription("EBU_R128"),
                        parameters = new LoudnessProfile.Parameters()
                        {
                            targetLoudness = -23.0,
                            truePeakThreshold = -1.0,
                            targetLoudnessUpperTolerance = 0.5,
                            targetLoudnessLowerTolerance = 0.5,
                            shortTermWindow = 30,
                            momentaryWindow = 4,
                            gating = -10.0,
                            useBS1770_3FIRFilter = true
                        },
                        units = new LoudnessProfile.Units()
                        {
                            loudness = "LUFS",
                            loudnessRange = "LU"
                        }
                    },

                    new LoudnessProfile()
                    {
                        id = 1,
                        type = "A85_BS1770_1",
                        name = LoudnessMeasurementTypes.GetDescription("A85_BS1770_1"),
                        parameters = new LoudnessProfile.Parameters()
                        {
                            targetLoudness = -24.0,
                            truePeakThreshold = -2.0,
                            targetLoudnessUpperTolerance = 2,
                            targetLoudnessLowerTolerance = 2,
                            shortTermWindow = 30,
                            momentaryWindow = 4,
                            gating = 0,
                            useBS1770_3FIRFilter = false
                        },
                        units = new LoudnessProfile.Units()
                        {
                            loudness = "LKFS",
                            loudnessRange = "LK"
                        }
                    },

                    new LoudnessProfile()
                    {
                        id = 2,
                        type = "A85_BS1770_2",
                        name = LoudnessMeasurementTypes.GetDescription("A85_BS1770_2"),
                        parameters = new LoudnessProfile.Parameters()
                        {
                            targetLoudness = -24.0,
                            truePeakThreshold = -2.0,
                            targetLoudnessUpperTolerance = 2,
                            targetLoudnessLowerTolerance = 2,
                            shortTermWindow = 30,
                            momentaryWindow = 4,
                            gating = -10.0,
                            useBS1770_3FIRFilter = false
                        },
                        units = new LoudnessProfile.Units()
                        {
                            loudness = "LKFS",
                            loudnessRange = "LK"
                        }
                    },

                    new LoudnessProfile()
                    {
                        id = 3,
                        type = "A85_BS1770_3_OR_4",
                        name = LoudnessMeasurementTypes.GetDescription("A85_BS1770_3_OR_4"),
                        parameters = new LoudnessProfile.Parameters()
                        {
                            targetLoudness = -24.0,
                            truePeakThreshold = -2.0,
                            targetLoudnessUpperTolerance = 2,
                            targetLoudnessLowerTolerance = 2,
                            shortTermWindow = 30,
                            momentaryWindow = 4,
                            gating = -10.0,
                            useBS1770_3FIRFilter = true
                        },
                        units = new LoudnessProfile.Units()
                        {
                            loudness = "LKFS",
                            loudnessRange = "LK"
                        }
                    }


                };

                // This caches the list for GetLoudnessProfiles only; it does not assign
                // loudnessProfiles, which the lookup methods below search.
                _allEBULoudnessProfiles = allEBULoudnessProfiles;
            }

            return _allEBULoudnessProfiles;
        }

        public LoudnessProfile GetLoudnessProfile(int profileID)
        {
            // Returns null both for a missing or empty list and, through FirstOrDefault, for an id
            // that no profile has.
            if (loudnessProfiles.IsNullOrEmpty())
            {
                return null;
            }

            return loudnessProfiles.FirstOrDefault(lp => lp.id == profileID);
        }

        public LoudnessProfile GetLoudnessProfile(String type)
        {
            // The type match ignores case, so "ebu_r128" finds the profile whose type is
            // "EBU_R128"; with no match, FirstOrDefault gives null.
            return loudnessProfiles.FirstOrDefault(lp => lp.type.Equals(type, StringComparison.OrdinalIgnoreCase));
        }

        public int ApplyLoudnessProfile(int profileID)
        {
            // The player applies the profile by id and its integer result is passed back to the
            // caller unchanged.
            var result = _AXPlayer.ApplyLoudnessProfile(profileID);
            // These four notifications come after the player call, so bindings re-read the window,
            // target and gating values after the profile has taken effect.
            OnPropertyChanged(nameof(shortTermLoudnessWindow));
            OnPropertyChanged(nameof(momentaryLoudnessWindow));
            OnPropertyChanged(nameof(targetLoudness));
            OnPropertyChanged(nameof(relativeGating));
            return result;
        }

        public AudioWaveformLoudnessLevelsJsonResult GetAudioWaveformLoudnessLevels_ForInput(ulong trackIDOrIndex)
        {
            // Fixes the output flag to false so callers of this method always get input-side
            // levels.
            bool forOutput = false;
            return GetAudioWaveformLoudnessLevels(trackIDOrIndex, forOutput);
        }

        public AudioWaveformLoudnessLevelsJsonResult GetAudioWaveformLoudnessLevels(ulong trackIDOrIndex, Boolean forOutput = false)
        {
            String jsonString = null;

            // Size limit on the JSON string the player may return for this query.
            const int MaxSize = 1048576;
            // A negative player result means failure and returns null without parsing.
            if (_AXPlayer.GetAudioWaveformLoudnessLevels(trackIDOrIndex, ref jsonString, MaxSize, forOutput ? 1 : 0) < 0)
            {
                return null;
            }

            try
            {
                // Malformed JSON is caught below and also gives null, so callers cannot tell a
                // player failure from a parse failure.
                var rv = JsonConvert.DeserializeObject<AudioWaveformLoudnessLevelsJsonResult>(jsonString);
                return rv;
            }
            catch (Exception)
            {

            }

            return null;
        }

        public AudioWaveformLoudnessLevelsJsonResult GetAssetAudioTrackLoudnessLevels(ulong trackIDOrIndex)
        {
            String jsonString = null;

            const int MaxSize = 1048576;
            // Same flow as GetAudioWaveformLoudnessLevels, but it uses the player's per-track
            // query and has no input/output flag.
            if (_AXPlayer.GetAudioTrackLoudnessLevels(trackIDOrIndex, ref jsonString, MaxSize) < 0)
            {
                return null;
            }

            try
            {
                var rv = JsonConvert.DeserializeObject<AudioWaveformLoudnessLevelsJsonResult>(jsonString);
                return rv;
            }
            catch (Exception)
            {

            }

            return null;
        }

        public AudioWaveformLoudnessLevelsJsonResult GetAllAudioWaveformLoudnessLevels_ForInputTracks()
        {
            // ulong.MaxValue is the player's value for every track at once.
            ulong trackIDOrIndex = ulong.MaxValue; // all tracks
            return GetAudioWaveformLoudnessLevels_ForInput(trackIDOrIndex);
        }

        public AudioTrackLoudnessParams GetAssetAudioTrackLoudnessParams(int trackIndex)
        {
            var forLogicalTrack = false;
            // The index is first mapped to a physical track ID (not logical), and the same
            // physical flag is then passed on so both calls agree.
            var trackIDOrIndex = GetAudioTrackIDFromIndex(trackIndex, forLogicalTrack);
            return GetAudioTrackLoudnessParams(trackIDOrIndex, false, forLogicalTrack);
        }

        public AudioTrackLoudnessParams GetAudioTrackLoudnessParams(ulong trackIDOrIndex, Boolean forOutput = false, Boolean forLogicalTrack = true)
        {
            if (trackIDOrIndex < 0)
            {
                return null;
            }

            String jsonString = null;
            const int MaxSize = 1048576;
            try
            {
                // The player call's return value is ignored; success is judged only by whether it
                // filled jsonString.
                _AXPlayer.GetAudioTrackLoudnessParams(trackIDOrIndex, ref jsonString, MaxSize, forOutput ? 1 : 0, forLogicalTrack ? 1 : 0);
                // An empty or missing string gives null here, before JSON parsing is tried.
                if (jsonString.IsNullOrEmpty(false))
                {
                    return null;
                }
                var rv = JsonConvert.DeserializeObject<AudioTrackLoudnessParams>(jsonString);
                return rv;
            }
            catch (Exception)
            {

            }

            return null;
        }

        public Boolean ClearAudioLoudnessMonitorTrack(Boolean isForOutput = false)
        {
            int trackIDOrIndex = -1;
            // Casting -1 to ulong gives ulong.MaxValue, the same value used elsewhere for all
            // tracks, which the player treats here as clearing the monitored track.
            return SetAudioLoudnessMonitorTrack((ulong)trackIDOrIndex, isForOutput);
        }

        public Boolean SetAudioLoudnessMonitorTrack(ulong trackIDOrIndex, Boolean isForOutput = false)
        {
            // Only a result of exactly 1 counts as success; any other value, including other
            // positive numbers, gives false.
            return _AXPlayer.SetAudioLoudnessMonitorTrack(trackIDOrIndex, isForOutput ? 1 : 0) == 1;
        }

        private LoudnessData GetLoudnessData(GetLoudnessLevelsType type)
        {
            // Every output is preset to LOUDNESS_MINIMUM, so any level the player does not write
            // comes back as the minimum rather than zero.
            var loudnessData = LOUDNESS_MINIMUM;
            double globalLevel = loudnessData, maxTruePeakLevel = loudnessData, maxSamplePeakLevel = loudnessData, momentaryLevel = loudnessData, maxMomentaryLevel = loudnessData, shortTermLevel = loudnessData, maxShortTermLevel = loudnessData, range = loudnessData, integratedSpeechGating = loudnessData;
            // Here a zero result means success and any nonzero result gives null, unlike the mix
            // and track calls, which expect exactly 1.
            if (_AXPlayer.GetLoudnessLevels((int)type, ref globalLevel, ref momentaryLevel, ref maxMomentaryLevel, ref shortTermLevel, ref maxShortTermLevel, ref range, ref maxTruePeakLevel, ref maxSamplePeakLevel, ref integratedSpeechGating) != 0)
            {
                return null;
            }

            // The player's maxTruePeak and maxSamplePeak outputs go into the truePeak and
            // samplePeak fields.
            var rv = new LoudnessData()
            {
                global = globalLevel,
                momentary = momentaryLevel,
                maxMomentary = maxMomentaryLevel,
                shortTerm = shortTermLevel,
                maxShortTerm = maxShortTermLevel,
                range = range,
                truePeak = maxTruePeakLevel,
                samplePeak = maxSamplePeakLevel,
                integratedSpeechGating = integratedSpeechGating
            };

            return rv;
        }

        public LoudnessData GetLoudnessLiveData()
        {
            // LIVE selects the running measurement, as opposed to the entire-waveform totals
            // below.
            return GetLoudnessData(GetLoudnessLevelsType.LIVE);

        }
        public LoudnessData GetLoudnessEntireWaveformData()
        {
            return GetLoudnessData(GetLoudnessLevelsType.ENTIRE_WAVEFORM);

        }

        public void ReadLoudnessEntireWaveformData()
        {
            // A failed read returns early and leaves the stored loudness and metadata as they
            // were.
            var entireLoudnessData = GetLoudnessEntireWaveformData();
            if (entireLoudnessData == null)
            {
                return;
            }

            // Writing into loudness.entire changes a nested field and does not go through the
            // loudness setter, so no loudness notification is raised here.
            loudness.entire = entireLoudnessData;

            // A new object never equals the previous value, so whatever compares
            // calculatedLoudnessData sees a change every time.
            calculatedLoudnessData = new object(); // to force refresh

            if (assetMetadata != null)
            {
                // The entire-waveform results are copied field by field into the asset metadata so
                // the metadata shows the latest measurement.
                assetMetadata.loudness.integrated = entireLoudnessData.global;
                assetMetadata.loudness.range = entireLoudnessData.range;
                assetMetadata.loudness.maxMomentary = entireLoudnessData.maxMomentary;
                assetMetadata.loudness.maxShortTerm = entireLoudnessData.maxShortTerm;
                assetMetadata.loudness.truePeak = entireLoudnessData.truePeak;
                assetMetadata.loudness.samplePeak = entireLoudnessData.samplePeak;
                assetMetadata.loudness.integratedSpeechGating = entireLoudnessData.integratedSpeechGating;
                // The metadata object's fields change in place, so this notification is raised by
                // hand to make bindings re-read it.
                OnPropertyChanged(nameof(assetMetadata));
            }


        }

        public Loudness loudness
        {
            get
            {
                return _loudness;
            }
            set
            {
                if (Object.Equals(_loudness, value))
                {
                    return;
                }

                _loudness = value;
                OnPropertyChanged(nameof(loudness));
            }
        }

        private bool _loudnessLiveLastFetched;
        public bool loudnessLiveLastFetched
        {
            get
            {
                return _loudnessLiveLastFetched;
            }
            set
            {
                // Unlike the player-backed flags, this one lives only in this wrapper's field.
                if (_loudnessLiveLastFetched == value)
                {
                    return;
                }

                _loudnessLiveLastFetched = value;
                OnPropertyChanged(nameof(loudnessLiveLastFetched));
            }
        }

        public void ResetAudioLoudness()
        {
            // Resets the player's loudness monitor; nothing cached in this wrapper is cleared
            // here.
            _AXPlayer.ResetLoudnessMonitor();
        }


        public bool disableLoudnessCalculation
        {
            get
            {
                // Reads the player's flag as a bool; the inverted name means true turns
                // calculation off.
                return _AXPlayer.DisableLoudnessCalculation != 0;
            }
            set
            {
                if (Object.Equals(disableLoudnessCalculation, value))
                {
                    return;
                }

                _AXPlayer.DisableLoudnessCalculation = value ? 1 : 0;
                OnPropertyChanged(nameof(disableLoudnessCalculation));
            }
        }

        public bool enableAudioTrackLoudnessMeasurement
        {
            get
            {
                return _AXPlayer.EnableAudioTrackLoudnessMeasurement != 0;
            }
            set
            {
                if (Object.Equals(enableAudioTrackLoudnessMeasurement, value))
                {
                    return;
                }

                _AXPlayer.EnableAudioTrackLoudnessMeasurement = value ? 1 : 0;
                OnPropertyChanged(nameof(enableAudioTrackLoudnessMeasurement));
            }
        }

        public void StartAudioTrackLoudnessMeasurement()
        {
            // Writes 1 to start the measurement; nothing here writes 0 back or waits for it to
            // finish.
            _AXPlayer.StartAudioTrackMeasurements = 1;
        }

        public int? dialnorm
        {
            get
            {
                if (assetMetadata == null)
                {
                    return null;
                }

                // Only negative dialnorm values count, so 0 and positive values are skipped; for
                // example audios with [0, -27, -24] give -27.
                var dialnormValues = assetMetadata.audios.Where(a => a.dialnorm < 0).Select(a => a.dialnorm);
                if (dialnormValues.IsNullOrEmpty())
                {
                    return null;
                }

                // The first negative value in track order wins; later tracks with different values
                // are ignored.
                return dialnormValues.FirstOrDefault();
            }
        }

        public void RefreshAssetMetadata()
        {
            // Only the main player instance re-parses metadata; other instances return without
            // doing anything.
            if (notForMainInstance)
            {
                return;
            }
            if (assetMetadata == null)
            {
                return;
            }

            // Parses a new metadata object for this wrapper, passing null and false as the first
            // and third arguments.
            var newAssetMetadata = ProgramPatternSingletonNamespace.Singleton<AssetMetadataManager>.Instance.ParseAssetMetadata(null, this, false);

            // Loudness, Dolby and AS-11 sections are carried over whole, because the re-parse
            // would replace the measured values.
            newAssetMetadata.loudness = assetMetadata.loudness;
            newAssetMetadata.dolby = assetMetadata.dolby;
            newAssetMetadata.as_11 = assetMetadata.as_11;

            List<AssetMetadata.Audio> oldAudios = assetMetadata.audios;
            List<AssetMetadata.Audio> newAudios = newAssetMetadata.audios;
            if (!oldAudios.IsNullOrEmpty() && !newAudios.IsNullOrEmpty())
            {
                // Audio entries are matched by position and the loop stops at the shorter list;
                // with 4 old and 2 new tracks only the first two get their values back.
                for (int x = 0; x < oldAudios.Count; x++)
                {
                    if (x >= newAudios.Count)
                    {
                        break;
                    }
                    newAudios[x].integrated_loudness = oldAudios[x].integrated_loudness;
                    newAudios[x].detected_language = oldAudios[x].detected_language; // for audio track resources like Dante AVIO
                    newAudios[x].loudness_measurement_result = oldAudios[x].loudness_measurement_result;
                }

            }


            var oldExternalSubtitles = assetMetadata.externalSubtitles;
            var newExternalSubtitles = newAssetMetadata.externalSubtitles;
            if (!oldExternalSubtitles.IsNullOrEmpty() && !newExternalSubtitles.IsNullOrEmpty())
            {
                // Subtitles are matched by position the same way, and only the detected language
                // is carried over.
                for (int x = 0; x < oldExternalSubtitles.Count; x++)
                {
                    if (x >= newExternalSubtitles.Count)
                    {
                        break;
                    }
                    newExternalSubtitles[x].detectedLanguage = oldExternalSubtitles[x].detectedLanguage;
                }

            }

            // The old metadata is replaced only after all carry-overs are done, so readers never
            // see a new object with its measured values not yet copied.
            assetMetadata = newAssetMetadata;
        }

        public void RefreshAssetMetadata_ExternalSubtitles()
        {
            if (notForMainInstance)
            {
                return;
            }
            if (assetMetadata == null)
            {
                return;
            }

            ProgramPatternSingletonNamespace.Singleton<AssetMetadataManager>.Instance.GetExternalSubtitleMetadata(assetMetadata);
        }

        #region Audio Workflow

        public bool AddAudioTrack(String trackName, int noOfChannels, ref UInt64 newTrackID)
        {

            // The counts are saved before the player call so that only counts that actually
            // changed are notified afterwards.
            var prevoutputChannelsCount = audioOutputChannelsCount;
            var prevMixedChannelsCount = audioMixedChannelsCount;

            // newTrackID is written even when the add fails, so the caller must check the return
            // value before using it.
            newTrackID = _AXPlayer.AddAudioTrack(trackName, noOfChannels);

            // Read as a signed number, a negative ID means failure; for example 0xFFFFFFFFFFFFFFFF
            // as long is -1 and gives false.
            var success = (long)newTrackID >= 0;
            if (success)
            {
                // Refreshing channel state must come before the comparisons below, since the
                // counts are compared after the refresh.
                RefreshAudioChannelsActiveState();

                if (audioOutputChannelsCount != prevoutputChannelsCount)
                {
                    OnPropertyChanged(nameof(audioOutputChannelsCount));
                }
                if (audioMixedChannelsCount != prevMixedChannelsCount)
                {
                    OnPropertyChanged(nameof(audioMixedChannelsCount));
                }
            }
            return success;
        }

        public bool DeleteAudioTrack(UInt64 trackID)
        {
            var prevoutputChannelsCount = audioOutputChannelsCount;
            var prevMixedChannelsCount = audioMixedChannelsCount;
            // Deletion succeeds only when the player returns exactly 1; on failure the counts are
            // neither refreshed nor notified.
            var success = _AXPlayer.DeleteAudioTrack(trackID) == 1;

            if (success)
            {

                RefreshAudioChannelsActiveState();

                if (audioOutputChannelsCount != prevoutputChannelsCount)
                {
                    OnPropertyChanged(nameof(audioOutputChannelsCount));
                }
                if (audioMixedChannelsCount != prevMixedChannelsCount)
                {
                    OnPropertyChanged(nameof(audioMixedChannelsCount));
                }
            }

            return success;
        }

        public Boolean RenameAudioTrack(UInt64 trackID, string trackName)
        {
            // The track's current channel count is read and passed back unchanged, so a rename
            // does not change the track's layout.
            var rv = this.GetAudioTrackNoOfChannelsFromTrackID(trackID);
            var success = ModifyAudioTrack(trackID, trackName, rv);
            if (success)
            {
                // This extra notification is raised only for renames, not for other
                // ModifyAudioTrack calls.
                OnPropertyChanged(nameof(currentAudioTracksInfoHasChanged));
            }
            return success;
        }


        public bool ModifyAudioTrack(UInt64 trackID, string trackName, int noOfChannels)
        {
            var prevoutputChannelsCount = audioOutputChannelsCount;
            var prevMixedChannelsCount = audioMixedChannelsCount;
            // The player replaces name and channel count together; the channel refresh and count
            // notifications follow the same pattern as add and delete.
            var success = _AXPlayer.ModifyAudioTrack(trackID, trackName, noOfChannels) == 1;

            if (success)
            {

                RefreshAudioChannelsActiveState();

                if (audioOutputChannelsCount != prevoutputChannelsCount)
                {
                    OnPropertyChanged(nameof(audioOutputChannelsCount));
                }
                if (audioMixedChannelsCount != prevMixedChannelsCount)
                {
                    OnPropertyChanged(nameof(audioMixedChannelsCount));
                }
            }

            return success;

        }

        public bool ClearAllAudioMix(UInt64 trackID)
        {
            // Passing -1 for both the output channel and the input channel with zero gain clears
            // every mix route of the track.
            return SetAudioMix(trackID, -1, -1, 0.0);
        }

        public bool ClearAudioMix(UInt64 trackID, int channelNo)
        {
            // Here only the input channel is -1, so only the routes of the given output channel
            // are cleared.
            return SetAudioMix(trackID, channelNo, -1, 0.0);
        }

        public bool SetAudioMix(UInt64 trackID, int channelNo, int inputChannelNo, double gain)
        {
            // Returns true only when the player returns exactly 1.
            return _AXPlayer.SetAudioMix(trackID, channelNo, inputChannelNo, gain) == 1;
        }

        public bool SetAudioMixMasterGain(UInt64 trackID, double gain)
        {
            return _AXPlayer.SetAudioMixMasterGain(trackID, gain) == 1;
        }

        private List<LoudnessChannelMappingDataOnly> ParseLoudnessChannelMapping(String s)
        {
            // Empty entries are dropped, so "1,,2" yields two entries, not three.
            var strrv = s.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            var LoudnessChannelMapping = strrv.Select(a =>
            {
                int rv = 0;
                try
                {
                    // Player channel numbers are 1-based and become 0-based here; an entry that
                    // fails to parse falls back to 0, so "1,2,x" becomes [0, 1, 0].
                    rv = Convert.ToInt32(a) - 1;
                }
                catch (Exception)
                {

                }
                return rv;
            });

            // The Select is lazy, so the parsing above runs only when this call enumerates the
            // sequence.
            var OCX_LoudnessChannelMappings = AudioLoudnessManager.AudioLoudnessManager.GetLoudnessChannelMappingsFromOCX(loudnessChannelLayout, LoudnessChannelMapping);
            return OCX_LoudnessChannelMappings;

        }

        public List<LoudnessChannelMappingDataOnly> currentLoudnessChannelMapping
        {
            get
            {
                String rv = null;
                // The map is fetched from the player on every get, with 128 as the size limit for
                // the returned string.
                _AXPlayer.GetLoudnessMonitorChannelMap(ref rv, 128);

                var OCX_LoudnessChannelMappings = ParseLoudnessChannelMapping(rv);
                return OCX_LoudnessChannelMappings;
            }
        }

        public List<LoudnessChannelMappingDataOnly> currentAudioWaveformsLoudnessChannelMapping
        {
            get
            {
                String rv = null;
                // Same as currentLoudnessChannelMapping but reads the waveform map, through the
                // same parse.
                _AXPlayer.GetAudioWaveformLoudnessChannelMap(ref rv, 128);

                var OCX_LoudnessChannelMappings = ParseLoudnessChannelMapping(rv);
                return OCX_LoudnessChannelMappings;
            }
        }

        public Boolean SetAudioLoudnessChannelMapOutput(IEnumerable<int> LoudnessChannelMappings)
        {
            // Each value is cast to byte, which wraps values outside 0 to 255 (256 becomes 0, -1
            // becomes 255), then joined with commas, so [1, 2, 3] is sent as "1,2,3".
            var strrv = LoudnessChannelMappings.Select(x => (byte)x).ToArray();
            var rv = _AXPlayer.SetLoudnessMonitorChannelMapOutput(String.Join(",", strrv));
            // The current-map notifications are raised only while the monitor reads from output,
            // the side this map was written for.
            if (!AudioLoudnessSourceFromInput)
            {
                OnPropertyChanged(nameof(currentLoudnessChannelMapping));
                OnPropertyChanged(nameof(currentAudioWaveformsLoudnessChannelMapping));
            }
            return rv == 1;
        }


        public Boolean SetAudioLoudnessChannelMapInput(IEnumerable<int> LoudnessChannelMappings)
        {
            var strrv = LoudnessChannelMappings.Select(x => (byte)x).ToArray();
            var rv = _AXPlayer.SetLoudnessMonitorChannelMapInput(String.Join(",", strrv));
            // Mirror of the output setter: notifications are raised only while the monitor reads
            // from input.
            if (AudioLoudnessSourceFromInput)
            {
                OnPropertyChanged(nameof(currentLoudnessChannelMapping));
                OnPropertyChanged(nameof(currentAudioWaveformsLoudnessChannelMapping));
            }

            return rv == 1;
        }

        public Boolean AudioLoudnessSourceFromInput
        {
            get
            {
                return _AXPlayer.LoudnessMonitorFromInput != 0;
            }
            set
            {
                if (Object.Equals(AudioLoudnessSourceFromInput, value))
                {
                    return;
                }

                _AXPlayer.LoudnessMonitorFromInput = value ? 1 : 0;
                OnPropertyChanged(nameof(AudioLoudnessSourceFromInput));
            }
        }

        public bool SetAudioNormalize(UInt64 trackID, bool isNormalized)
        {
            // Applies to the whole track; -1 is passed as the second argument, as in the clear
            // calls.
            return _AXPlayer.SetAudioNormalize(trackID, -1, isNormalized ? 1 : 0) == 1;
        }

        public bool SetAudioGain(int outputChannelNo, double gain)
        {
            // Gain is set per output channel, not per track, and succeeds only on a player result
            // of 1.
            return _AXPlayer.SetAudioGain(outputChannelNo, gain) == 1;
        }

        /// <summary>
        /// This allows input to bypass the x53 hardware and instead calculate loudness with the mixer output instead. 
        /// 
        /// 
        /// </summary>
        public Boolean ShowMixerOutputOnAudioInput
        {
            // This allows input to bypass the x53 hardware and instead calculate loudness with the mixer output instead
            get
            {
                // Nonzero from the player reads as true.
                return _AXPlayer.ShowMixerOutputOnAudioInput != 0;
            }
            set
            {
                if (Object.Equals(ShowMixerOutputOnAudioInput, value))
                {
                    return;
                }

                _AXPlayer.ShowMixerOutputOnAudioInput = value ? 1 : 0;
                OnPropertyChanged(nameof(ShowMixerOutputOnAudioInput));
            }
        }

        #endregion

        #region Dolby Atmos

        /// <summary>
        /// Enable observation of Dolby Atmos and setup settings
        /// 
        /// NOTE:
        /// This setting be called immediately after asset is ready and use same settings on subsequent asset open
        ///     (so that we can detect if key atmos is availible fro metadat tab on project settings)
        /// Once we are observing Atmos and finish all the process, we should call this function to disable (just to optimize)
        /// </summary>
        public Boolean dolbyAtmosEnabled
        {
            get
            {
                // Nonzero from the player reads as enabled; the setter writes 1 or 0.
                return _AXPlayer.AtmosEnableDecoding != 0;
            }
            set
            {
                if (Object.Equals(dolbyAtmosEnabled, value))
                {
                    return;
                }

                _AXPlayer.AtmosEnableDecoding = value ? 1 : 0;
                OnPropertyChanged(nameof(dolbyAtmosEnabled));
            }
        }

        /// <summary>
        /// Determine whether or not stereo master should be used (Default Setting: false)
        /// </summary>
        public Boolean dolbyAtmosUseOriginalChannelConfig
        {
            get
            {
                // Any nonzero player value reads as true.
                return _AXPlayer.AtmosUseOriginalChannelConfig != 0;
            }
            set
            {
                if (Object.Equals(dolbyAtmosUseOriginalChannelConfig, value))
                {
                    return;
                }

                _AXPlayer.AtmosUseOriginalChannelConfig = value ? 1 : 0;
                OnPropertyChanged(nameof(dolbyAtmosUseOriginalChannelConfig));
            }
        }

        public DolbyAtmosChannelConfiguration dolbyAtmosFallbackChannelConfig
        {
            get
            {
                // The player's integer is cast straight to the enum without range checks, so an
                // undefined value is passed through as is.
                return (DolbyAtmosChannelConfiguration)_AXPlayer.AtmosFallbackChannelConfig;
            }
            set
            {
                if (Object.Equals(dolbyAtmosFallbackChannelConfig, value))
                {
                    return;
                }

                // The enum is written back as its integer value, so enum members must keep the
                // player's numbering.
                _AXPlayer.AtmosFallbackChannelConfig = (int)value;
                OnPropertyChanged(nameof(dolbyAtmosFallbackChannelConfig));
            }
        }

        public DolbyAtmosChannelConfiguration dolbyAtmosForceChannelConfig
        {
            get
            {
                // Read back with an unchecked cast, like the fallback config.
                return (DolbyAtmosChannelConfiguration)_AXPlayer.AtmosForcedChannelConfig;
            }
            set
            {

                if (Object.Equals(dolbyAtmosForceChannelConfig, value))
                {
                    return;
                }

                _AXPlayer.AtmosForcedChannelConfig = (int)value;
                OnPropertyChanged(nameof(dolbyAtmosForceChannelConfig));

            }
        }

        public DolbyAtmosDynamicRangeCompression dolbyAtmosDynamicRangeCompression
        {
            get
            {
                // The compression mode enum maps one to one onto the player's integer field.
                return (DolbyAtmosDynamicRangeCompression)_AXPlayer.AtmosCompressionMode;
            }
            set
            {

                if (Object.Equals(dolbyAtmosDynamicRangeCompression, value))
                {
                    return;
                }

                _AXPlayer.AtmosCompressionMode = (int)value;
                OnPropertyChanged(nameof(dolbyAtmosDynamicRangeCompression));

            }
        }

        public DolbyAtmosMasterChannelConfiguration dolbyAtmosMasterChannelConfig
        {
            get
            {
                // As with the other Atmos enums, no range validation happens on either read or
                // write.
                return (DolbyAtmosMasterChannelConfiguration)_AXPlayer.AtmosMasterChannelConfig;
            }
            set
            {

                if (Object.Equals(dolbyAtmosMasterChannelConfig, value))
                {
                    return;
                }

                _AXPlayer.AtmosMasterChannelConfig = (int)value;
                OnPropertyChanged(nameof(dolbyAtmosMasterChannelConfig));

            }
        }
        /// <summary>
        /// Latency of Atmos, this returns "-1" if the value is not set 
        /// (eg. if the estimated latency is zero, this function returns -1, instead of 0)
        /// </summary>
        long dolbyAtmosMasterOverrideLatencySamples
        {
            get
            {
                // -1 means no override is set, as the summary above describes.
                return _AXPlayer.AtmosMasterLatencySamples;
            }
            set
            {

                if (Object.Equals(dolbyAtmosMasterOverrideLatencySamples, value))
                {
                    return;
                }

                _AXPlayer.AtmosMasterLatencySamples = value;
                OnPropertyChanged(nameof(dolbyAtmosMasterOverrideLatencySamples));

            }
        }
        public void setDolbyAtmosMasterOverrideLatencySamples(Boolean enabled, long overrideLatencySamples)
        {
            // When enabled, the given count is written as is, so
            // setDolbyAtmosMasterOverrideLatencySamples(true, 480) sets 480 samples.
            if (enabled)
            {
                dolbyAtmosMasterOverrideLatencySamples = overrideLatencySamples;
            }
            else
            {
                // Writing -1 turns the override off; the setter still skips the write when the
                // value is already -1.
                dolbyAtmosMasterOverrideLatencySamples = -1;
            }
        }

        /// <summary>
        /// Perform or not to perform OFA Alignment on MASTER (Default Setting: false)
        /// </summary>
        public Boolean dolbyAtmosMasterAlignFFOA
        {
            get
            {
                // Nonzero from the player reads as true.
                return _AXPlayer.AtmosMasterAlignFFOA != 0;
            }
            set
            {

                if (Object.Equals(dolbyAtmosMasterAlignFFOA, value))
                {
                    return;
                }

                _AXPlayer.AtmosMasterAlignFFOA = value ? 1 : 0;
                OnPropertyChanged(nameof(dolbyAtmosMasterAlignFFOA));

            }
        }

        #endregion

        #region Dolby E

        /// <summary>
        /// Enable or disable observation of Dolby E decoding 
        /// (Default Setting: true)
        /// </summary>
        public Boolean dolbyE_EnableDecoding
        {
            get
            {
                // Nonzero means decoding is enabled; the setter writes 1 or 0.
                return _AXPlayer.DolbyEEnableDecoding != 0;
            }
            set
            {

                if (Object.Equals(dolbyE_EnableDecoding, value))
                {
                    return;
                }

                _AXPlayer.DolbyEEnableDecoding = value ? 1 : 0;
                OnPropertyChanged(nameof(dolbyE_EnableDecoding));

            }
        }
        /// <summary>
        /// Determine whether of not to mute Dolby E Pass Through to PC audio output (Default Setting: false)
        /// </summary>
        public Boolean dolbyE_MutePCaudioWhenPassThrough
        {
            get
            {
                // Backed by the player's MuteDolbyEDecoding field.
                return _AXPlayer.MuteDolbyEDecoding != 0;
            }
            set
            {

                if (Object.Equals(dolbyE_MutePCaudioWhenPassThrough, value))
                {
                    return;
                }

                _AXPlayer.MuteDolbyEDecoding = value ? 1 : 0;
                OnPropertyChanged(nameof(dolbyE_MutePCaudioWhenPassThrough));

            }
        }

        /// <summary>
        /// Program Flags b0 - b6 (Read from Metadata of Dolby E)
        /// </summary>
        public Byte dolbyE_ProgramFlags
        {
            get
            {
                // The raw flag byte is read from the player; use the static helpers below to test
                // or change single flags.
                return _AXPlayer.DolbyEProgramFlags;
            }
            set
            {

                if (Object.Equals(dolbyE_ProgramFlags, value))
                {
                    return;
                }

                // The whole byte is written at once, so changing one flag means reading this
                // value, updating it with DolbyE_ProgramFlags_SetEnable and assigning the result.
                _AXPlayer.DolbyEProgramFlags = value;
                OnPropertyChanged(nameof(dolbyE_ProgramFlags));

            }
        }

        public static Boolean DolbyE_ProgramFlags_IsEnable(Byte flagsValue, DolbyE_ProgramFlag flag)
        {
            // The flag enum's value is cast to byte and passed as the bit to test in flagsValue.
            return IXVELIO.Util.Bitwise.isBitEnable(flagsValue, (byte)flag);
        }


        public static Byte DolbyE_ProgramFlags_SetEnable(Byte flagsValue, DolbyE_ProgramFlag flag, Boolean disable = false)
        {
            // Note the argument order: the set and clear helpers take the flag byte first and the
            // flags value second, the reverse of the test helper above.
            Byte flagAsByteValue = (Byte)flag;
            if (!disable)
            {
                // Returns a new byte and leaves the input as it was; the caller must store the
                // result, for example into dolbyE_ProgramFlags.
                return IXVELIO.Util.Bitwise.setBitEnable(flagAsByteValue, flagsValue);
            }
            else
            {
                return IXVELIO.Util.Bitwise.setBitDisable(flagAsByteValue, flagsValue);
            }
        }

        public Boolean isDolbyVision
        {
            get
            {
                // Read-only: the value comes from the player and this wrapper raises no change
                // notification for it.
                return _AXPlayer.IsDolbyVision != 0;
            }
        }

        #endregion

        #endregion // loudness

    }
}
