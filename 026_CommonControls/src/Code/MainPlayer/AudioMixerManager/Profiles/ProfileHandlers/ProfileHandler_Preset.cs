/*
 * Builds the two built-in downmix presets in code, LoRo and LtRt. Each is a normalized six-input
 * MixingTrack with channels numbered 0 to 5. Their target lists come from
 * MixingHandler_MIX_2_0.GetTargetChannelsFromPanning, and both presets mute channel 3. Each preset
 * gets a fixed PresetID and Name. Nothing here is stored or read from settings.
 */
using System.Collections.ObjectModel;
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using CommonControls.Code.MainPlayer.AudioMixerManager.MixingHandlers;
using CommonControls.Code.MainPlayer.AudioMixerManager.Profiles.Data;
using IXVELIO.Audio;
using IXVELIO.Object;

namespace CommonControls.Code.MainPlayer.AudioMixerManager.Profiles.ProfileHandlers
{
    public class ProfileHandler_Preset
    {
        public ObservableCollection<MixingProfilePreset> Load()
        {
            // Both presets are built anew on each call, so changing a returned preset does not
            // change what the next Load returns.
            return new ObservableCollection<MixingProfilePreset>
            {
                GetPresetProfile_Downmix_5_1_to_Stereo_LoRo(),
                GetPresetProfile_Downmix_5_1_to_Stereo_LtRt()
            };
        }

        private MixingProfilePreset GetPresetProfile_Downmix_5_1_to_Stereo_LoRo()
        {
            // Channels 0 and 1 are sent to opposite ends of the pan range. Channel 2 keeps the
            // empty target list its constructor creates, with the -3 dB linear level doubled.
            // Channels 4 and 5 follow 0 and 1, each at a single -3 dB.
            MixingTrack mixing = new MixingTrack(null, true)
            {
                Normalized = true,
                InputChannels = new ExObservableCollection<MixingInputChannel>
                {
                    new MixingInputChannel { ChannelNo = 0, TargetChannels = MixingHandler_MIX_2_0.GetTargetChannelsFromPanning(-1f) },
                    new MixingInputChannel { ChannelNo = 1, TargetChannels = MixingHandler_MIX_2_0.GetTargetChannelsFromPanning(1f) },
                    new MixingInputChannel { ChannelNo = 2, Level = AudioHelper.ConvertDBToLinear(-3) * 2.0 },
                    new MixingInputChannel { ChannelNo = 3, IsMute = true },
                    new MixingInputChannel { ChannelNo = 4, Level = AudioHelper.ConvertDBToLinear(-3), TargetChannels = MixingHandler_MIX_2_0.GetTargetChannelsFromPanning(-1f) },
                    new MixingInputChannel { ChannelNo = 5, Level = AudioHelper.ConvertDBToLinear(-3), TargetChannels = MixingHandler_MIX_2_0.GetTargetChannelsFromPanning(1f) }
                }
            };
            // Set after the initializer, because mixing cannot be read inside its own initializer;
            // here the count is 6.
            mixing.NoOfInputChannels = mixing.InputChannels.Count;

            // PresetID is a fixed identifier for this preset, kept separate from Name.
            return new MixingProfilePreset
            {
                PresetID = "DOWNMIX_5_1_TO_STEREO_LoRo",
                Name = "Downmix 5.1 to Stereo LoRo",
                Mixing = mixing
            };
        }

        /// <summary>
        /// LtRt preset: surround-encoded downmix. Both surrounds are panned centre in Dolby
        /// Surround mode (inverted on Lt, in phase on Rt) and use the doubled -3 dB level instead
        /// of being sent hard to one side.
        /// </summary>
        private MixingProfilePreset GetPresetProfile_Downmix_5_1_to_Stereo_LtRt()
        {
            // Channels 0 to 3 are set up exactly as in the LoRo preset; only inputs 4 and 5
            // differ.
            MixingTrack mixing = new MixingTrack(null, true)
            {
                Normalized = true,
                InputChannels = new ExObservableCollection<MixingInputChannel>
                {
                    new MixingInputChannel { ChannelNo = 0, TargetChannels = MixingHandler_MIX_2_0.GetTargetChannelsFromPanning(-1f) },
                    new MixingInputChannel { ChannelNo = 1, TargetChannels = MixingHandler_MIX_2_0.GetTargetChannelsFromPanning(1f) },
                    new MixingInputChannel { ChannelNo = 2, Level = AudioHelper.ConvertDBToLinear(-3) * 2.0 },
                    new MixingInputChannel { ChannelNo = 3, IsMute = true },
                    new MixingInputChannel { ChannelNo = 4, Level = AudioHelper.ConvertDBToLinear(-3) * 2.0, TargetChannels = MixingHandler_MIX_2_0.GetTargetChannelsFromPanning(0, invertLeft: true) },
                    new MixingInputChannel { ChannelNo = 5, Level = AudioHelper.ConvertDBToLinear(-3) * 2.0, TargetChannels = MixingHandler_MIX_2_0.GetTargetChannelsFromPanning(0, invertLeft: true) }
                }
            };
            mixing.NoOfInputChannels = mixing.InputChannels.Count;

            return new MixingProfilePreset
            {
                PresetID = "DOWNMIX_5_1_TO_STEREO_LtRt",
                Name = "Downmix 5.1 to Stereo LtRt",
                Mixing = mixing
            };
        }
    }
}
