/*
 * Sends a stereo mix to the player and converts between a pan value and left/right levels.
 * ApplyMix walks an input channel's TargetChannels, maps L to output 0 and R to output 1, and
 * passes the input level times each target's level. The static helpers build such L/R target lists
 * from a pan value and turn a level back into a pan value. OutputChannelRoutes lists the output
 * pairs that can be picked as a route.
 */
using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.resources;
using IXVELIO.DataTypeHandle;
using IXVELIO.Object;
using System.Collections.Generic;

namespace CommonControls.Code.MainPlayer.AudioMixerManager.MixingHandlers
{
    /// <summary>
    /// ステレオMixHandler
    /// </summary>
    public class MixingHandler_MIX_2_0 : IMixingHandler
    {
        /// <summary>
        /// 出力チャンネル数
        /// </summary>
        public const int NO_OF_OUTPUT_CHANNELS = 2;

        /// <summary>
        /// 選択可能な出力チャンネルのルーティングパターン一覧
        /// </summary>
        public static List<OutputChannelRoute> OutputChannelRoutes {
            get
            {
                // Built on first read and cached in a static field shared by all instances: eight
                // routes {0,1}, {2,3} through {14,15}.
                if(_OutputChannelRoutes == null)
                {
                    // MIX_2_0
                    List<OutputChannelRoute> mix_2_0 = new List<OutputChannelRoute>();
                    for(int ch = 0;ch < 16;ch+=2)
                    {
                        mix_2_0.Add(new OutputChannelRoute() { OutputChannelNos = new List<int>() { ch, ch + 1 } });
                    }

                    _OutputChannelRoutes = mix_2_0;
                }

                return _OutputChannelRoutes;
            }
        }
        private static List<OutputChannelRoute> _OutputChannelRoutes;

        public AXPlayerController axPlayerController { get; set; }

        /// <summary>
        /// MIX_2_0では2固定
        /// </summary>
        public int NoOfOutputChannels {
            get
            {
                return NO_OF_OUTPUT_CHANNELS;
            }
        }

        public MixingHandler_MIX_2_0(AXPlayerController inAXPlayerController)
        {
            this.axPlayerController = inAXPlayerController;
        }

        /// <summary>
        /// TargetChannelsを初期値に戻す
        /// 
        /// この処理は入力チャンネルで「出力形式」を切り替えた時に呼ばれることを意図している
        /// </summary>
        /// <param name="inputChannel"></param>
        public void ResetTargetChannels(MixingInputChannel inputChannel)
        {
            if (inputChannel == null)
                return;

            // TargetChannelsのLevelをセットし直したい
            foreach(var tc in inputChannel.TargetChannels)
            {
                // Only L and R entries are reset, both to 0.5, the same as a centred pan;
                // InvertLevel and entries with other labels are left as they are.
                if(tc.Label == TargetOutputChannel.ChannelLabel.L)
                {
                    tc.Level = 0.5;
                }
                else if(tc.Label == TargetOutputChannel.ChannelLabel.R)
                {
                    tc.Level = 0.5;
                }
            }
        }

        public void ApplyMix(ulong trackID,MixingTrack mixing,MixingInputChannel inputChannel)
        {
            var _inputChannel = inputChannel;

            var targetLevel = _inputChannel.Level;
            var targetChannels = _inputChannel.TargetChannels;

            // The fallback list is local and is not stored back on the input channel, so it is
            // rebuilt on every call while TargetChannels stays empty.
            if(targetChannels.IsNullOrEmpty())
            {
                // 入力チャンネルに対応する出力チャンネルの設定がなければなんか作る
                targetChannels = new ExObservableCollection<TargetOutputChannel>()
                {
                    new TargetOutputChannel() { Label = TargetOutputChannel.ChannelLabel.L, Level = 0.5 },
                    new TargetOutputChannel() { Label = TargetOutputChannel.ChannelLabel.R, Level = 0.5 }
                };
            }

            foreach (var tc in targetChannels)
            {
                int outputChannelNo = -1;
                if(tc.Label == TargetOutputChannel.ChannelLabel.L)
                {
                    outputChannelNo = 0;
                }
                else if (tc.Label == TargetOutputChannel.ChannelLabel.R)
                {
                    outputChannelNo = 1;
                }

                // Entries whose label is neither L nor R send nothing.
                if (outputChannelNo == -1)
                    continue;

                var tlevel = tc.Level;
                // An inverted target sends a negative gain, so that side receives the channel with
                // its polarity reversed.
                if(tc.InvertLevel)
                {
                    tlevel = -1 * tlevel;
                }
                var targetChannelNo = _inputChannel.ChannelNo;
                // Example: input Level 0.8 with an L target at 0.25 and InvertLevel set gives 0.8
                // × -0.25 = -0.2 on output 0.
                double channelLevel = (targetLevel * tlevel);
                
                axPlayerController.SetAudioMix(trackID, outputChannelNo, targetChannelNo, channelLevel);
            }
        }

        /// <summary>
        /// Panning値から指定側に配分する音量を算出する
        /// </summary>
        /// <param name="panValue"></param>
        /// <returns></returns>
        public static double GetLeftChannelLevelFromPanning(double panValue)
        {
            // Left is (1 - pan) / 2: pan -1 gives 1, pan 0 gives 0.5 and pan 1 gives 0, and
            // together with the right helper the two levels always sum to 1. The pan is not
            // range-checked, so a value beyond ±1 gives a negative level on one side.
            return (1.0 - panValue) / 2;
        }

        /// <summary>
        /// Panning値から指定側に配分する音量を算出する
        /// </summary>
        /// <param name="panValue"></param>
        /// <returns></returns>
        public static double GetRightChannelLevelFromPanning(double panValue)
        {
            // Right is (pan + 1) / 2: pan 0.6 gives 0.8 while the left side gives 0.2.
            return (panValue + 1.0) / 2;
        }

        /// <summary>
        /// Panning値から左右チャンネルに配分する音量を算出する
        /// </summary>
        /// <param name="panValue"></param>
        /// <returns></returns>
        public static PanChannelLevels GetChannelLevelsFromPanning(double panValue)
        {
            var leftLevel = MixingHandler_MIX_2_0.GetLeftChannelLevelFromPanning(panValue);
            var rightLevel = MixingHandler_MIX_2_0.GetRightChannelLevelFromPanning(panValue);

            return new PanChannelLevels() { Left = leftLevel, Right = rightLevel };
        }

        public struct PanChannelLevels
        {
            public double Left;
            public double Right;
        }

        /// <summary>
        /// レベルからPanning値を算出する（左側用）
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public static double GetPanValueFromLeftChannelLevel(double level)
        {
            // Inverse of the left formula, simplifying to 1 - 2 × level: a left level of 0.2 gives
            // pan 0.6, matching the forward example.
            return (2 - level*2) - 1;
        }

        /// <summary>
        /// レベルからPanning値を算出する（右側用）
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public static double GetPanValueFromRightChannelLevel(double level)
        {
            // Inverse of the right formula: a right level of 0.8 gives pan 0.6.
            return (level*2) - 1;
        }

        /// <summary>
        /// Panning値からLR反転を含めた値を算出する
        /// </summary>
        /// <param name="panValue"></param>
        /// <param name="invertLeft"></param>
        /// <param name="invertRight"></param>
        /// <returns>元のpanningの値から逆側に動いた場合、新しい値はマイナス</returns>
        public static ExObservableCollection<TargetOutputChannel> GetTargetChannelsFromPanning(double panValue, bool invertLeft = false, bool invertRight = false)
        {
            // Levels come from the pan while the invert flags are stored as given; e.g. pan 0 with
            // invertRight gives L 0.5 and R 0.5 inverted, which ApplyMix sends as +0.5 and -0.5
            // times the input level.
            var channelLevels = MixingHandler_MIX_2_0.GetChannelLevelsFromPanning(panValue);

            var targetChannels = new ExObservableCollection<TargetOutputChannel>();
            targetChannels.Add(new TargetOutputChannel() { Label = TargetOutputChannel.ChannelLabel.L, Level = channelLevels.Left, InvertLevel = invertLeft });
            targetChannels.Add(new TargetOutputChannel() { Label = TargetOutputChannel.ChannelLabel.R, Level = channelLevels.Right, InvertLevel = invertRight });

            return targetChannels;
        }
    }
}
