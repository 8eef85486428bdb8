/*
 * Pages through the player's video error markers for WAMP clients. Waveform errors and vectorscope
 * errors each get their own parameter type, result type and method. Each method reaches the player
 * controller and its assets errors manager through the host and returns null if either is missing.
 * It then slices the marker list by startIndex and limit and returns each marker's ExtData cast to
 * its marker-data type. The paging parameters are echoed back along with the total count.
 */
using CommonControls.Code.MainPlayer.WebSocket.Paging;
using CommonControls.Controls.MainPlayer.Timeline.Data;
using IXVELIO.DataTypeHandle;
using System.Collections.Generic;
using System.Linq;

namespace CommonControls.Code.MainPlayer.WebSocket.AssetsErrors
{
    public class AssetsErrorsManager
    {
        WampHostManager wampHostManager;

        public AssetsErrorsManager(WampHostManager inWampHostManager)
        {
            this.wampHostManager = inWampHostManager;
        }

        #region Video Errors - Waveforms
        public class VideoErrors_Waveforms_GetErrors_Param : PagingParam
        {
            public VideoErrors_Waveforms_GetErrors_Param() : base() { }
        }

        public class VideoErrors_Waveforms_GetErrors_Result : PagingResult
        {
            public List<CommonControls.Code.MainPlayer.AssetsErrors.AssetsErrorsManager.VideoError_Waveforms_MarkerData> data;

            public VideoErrors_Waveforms_GetErrors_Result() : base() { }
        }

        public VideoErrors_Waveforms_GetErrors_Result VideoErrors_Waveforms_GetErrors(VideoErrors_Waveforms_GetErrors_Param param)
        {
            // A null return here means no player is available, which differs from an empty result.
            var player = wampHostManager.axPlayerController;
            if (player == null) return null;

            var assetsErrorsManager = player.assetsErrorsManager;
            if (assetsErrorsManager == null) return null;

            // The request's paging parameters are echoed so the client can tell which page this
            // is.
            var result = new VideoErrors_Waveforms_GetErrors_Result() { pagingParam = param };
            var items = assetsErrorsManager.videoError_Waveforms_TimelineMarkers;
            // With no markers, data is left null and the total count is not set.
            if (!items.IsNullOrEmpty())
            {
                // Skip and Take stop at the end of the list: with 25 markers, startIndex 20 and
                // limit 10, five entries come back. An ExtData of another type becomes a null
                // entry through as instead of throwing.
                result.data = items.Skip(param.startIndex).Take(param.limit).Select(m => m.ExtData as CommonControls.Code.MainPlayer.AssetsErrors.AssetsErrorsManager.VideoError_Waveforms_MarkerData).ToList();
                result.totalNoOfItems = items.Count;

                // Cleared only when items remain past this page: start 0, limit 10 and total 25
                // gives 10 < 25, so it is set false; start 20 gives 30, which is not below 25, so
                // the flag keeps its earlier value.
                if (param.startIndex + param.limit < result.totalNoOfItems) result.isEndOfDataSet = false;
            }
            return result;
        }
        #endregion

        #region Video Errors - Vectorscope
        public class VideoErrors_Vectorscope_GetErrors_Param : PagingParam
        {
            public VideoErrors_Vectorscope_GetErrors_Param() : base() { }
        }

        public class VideoErrors_Vectorscope_GetErrors_Result : PagingResult
        {
            public List<CommonControls.Code.MainPlayer.AssetsErrors.AssetsErrorsManager.VideoError_Vectorscope_MarkerData> data;

            public VideoErrors_Vectorscope_GetErrors_Result() : base() { }
        }

        /// <summary>
        /// Works the same way as the waveform method, but reads the vectorscope marker list and
        /// marker-data type.
        /// </summary>
        public VideoErrors_Vectorscope_GetErrors_Result VideoErrors_Vectorscope_GetErrors(VideoErrors_Vectorscope_GetErrors_Param param)
        {
            var player = wampHostManager.axPlayerController;
            if (player == null) return null;

            var assetsErrorsManager = player.assetsErrorsManager;
            if (assetsErrorsManager == null) return null;

            var result = new VideoErrors_Vectorscope_GetErrors_Result() { pagingParam = param };
            var items = assetsErrorsManager.videoError_Vectorscope_TimelineMarkers;
            if (!items.IsNullOrEmpty())
            {
                // Same slicing as the waveform case; markers whose ExtData is not vectorscope data
                // appear as null entries.
                result.data = items.Skip(param.startIndex).Take(param.limit).Select(m => m.ExtData as CommonControls.Code.MainPlayer.AssetsErrors.AssetsErrorsManager.VideoError_Vectorscope_MarkerData).ToList();
                result.totalNoOfItems = items.Count;

                // Cleared only when startIndex plus limit is still below the total, that is, when
                // another page exists.
                if (param.startIndex + param.limit < result.totalNoOfItems) result.isEndOfDataSet = false;
            }
            return result;
        }
        #endregion
    }
}
