/*
 * Contract for audio mixing handlers bound to an AXPlayerController. A handler resets an input
 * channel's targets, applies a track's mix to that channel and reports how many output channels it
 * has.
 */
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using CommonControls.Code.MainPlayer.Data;

namespace CommonControls.Code.MainPlayer.AudioMixerManager.MixingHandlers
{
    public interface IMixingHandler
    {
        AXPlayerController axPlayerController { get; set; }
        int NoOfOutputChannels { get; }

        void ResetTargetChannels(MixingInputChannel inputChannel);
        void ApplyMix(ulong trackID, MixingTrack mixing, MixingInputChannel inputChannel);
    }
}
