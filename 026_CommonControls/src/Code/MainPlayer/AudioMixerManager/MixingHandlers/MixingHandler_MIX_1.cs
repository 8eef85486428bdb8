/*
 * Sends a mono mix to the player: each input channel is routed to output 0 at its own level, and a
 * static list offers the single output channels that can be chosen as a route. TargetChannels play
 * no part here, so resetting them does nothing.
 */
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.resources;
using IXVELIO.Object;
using System.Collections.Generic;

namespace CommonControls.Code.MainPlayer.AudioMixerManager.MixingHandlers
{
    /// <summary>
    /// モノラルMixのためのMixingHandler
    /// </summary>
    public class MixingHandler_MIX_1 : IMixingHandler
    {
        /// <summary>
        /// 出力チャンネル数
        /// </summary>
        public const int NO_OF_OUTPUT_CHANNELS = 1;

        /// <summary>
        /// 選択可能な出力チャンネルのルーティングパターン一覧
        /// </summary>
        public static List<OutputChannelRoute> OutputChannelRoutes {
            get
            {
                // Built on first read and cached in a static field shared by all instances: 16
                // routes {0}, {1} through {15}.
                if(_OutputChannelRoutes == null)
                {
                    // MIX_1
                    List<OutputChannelRoute> mix_1 = new List<OutputChannelRoute>();
                    for(int ch = 0;ch < 16;ch++)
                    {
                        mix_1.Add(new OutputChannelRoute() { OutputChannelNos = new List<int>() { ch } });
                    }

                    _OutputChannelRoutes = mix_1;
                }

                return _OutputChannelRoutes;
            }
        }
        private static List<OutputChannelRoute> _OutputChannelRoutes;

        public AXPlayerController axPlayerController { get; set; }

        /// <summary>
        /// MIX_1では1固定
        /// </summary>
        public int NoOfOutputChannels {
            get
            {
                return NO_OF_OUTPUT_CHANNELS;
            }
        }

        public MixingHandler_MIX_1(AXPlayerController inAXPlayerController)
        {
            this.axPlayerController = inAXPlayerController;
        }

        /// <summary>
        /// MIX_1ではターゲットチャンネルを持たないため処理なし
        /// </summary>
        /// <param name="inputChannel"></param>
        public void ResetTargetChannels(MixingInputChannel inputChannel)
        {

        }

        public void ApplyMix(ulong trackID,MixingTrack mixing,MixingInputChannel inputChannel)
        {
            var _inputChannel = inputChannel;

            var targetLevel = _inputChannel.Level;
            var targetChannelNo = _inputChannel.ChannelNo;

            // Output 0 is the single mix output; e.g. input channel 3 at Level 0.7 becomes
            // SetAudioMix(trackID, 0, 3, 0.7).
            int outputChannelNo = 0;
            double channelLevel = targetLevel;

            axPlayerController.SetAudioMix(trackID, outputChannelNo, targetChannelNo, channelLevel);
        }
    }
}
