using CommonControls.Code.MainPlayer.AudioMixerManager.Data;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.resources;
using IXVELIO.Object;
using System.Collections.Generic;

namespace CommonControls.Code.MainPlayer.AudioMixerManager.MixingHandlers
{
    /// <summary>
    /// 入力チャンネルの出力チャンネルルーティング
    /// </summary>
    public class OutputChannelRoute
    {
        /// <summary>
        /// 出力チャンネル一覧
        /// </summary>
        public List<int> OutputChannelNos { get; set; }
    }
}
