/*
 * WAMP RPC contract in which each method is bound to the remote procedure URI given in its
 * attribute. WampSharp callers invoke the methods asynchronously through those URIs.
 */
using System.Threading.Tasks;
using WampSharp.V2.Rpc;

namespace CommonControls.Code.MainPlayer.MediaMatch.MediaMatchWeb.Wamp.Services
{
    public interface IService
    {
        /// <summary>
        /// Changing a procedure string changes which remote procedure the call reaches.
        /// </summary>
        [WampProcedure("com.compar.start_comparison")]
        Task<bool> StartComparison(Service.CompareJobParams param);
        [WampProcedure("com.compar.get_compare_result")]
        Task<Service.CompareResultData> GetCompareResult();
        [WampProcedure("com.compar.get_frame_picture")]
        Task<bool> GetFramePicture(Service.GetFramePictureParams param);
        [WampProcedure("com.compar.shutdown")]
        Task Shutdown();
        [WampProcedure("com.compar.close_all_files")]
        Task CloseAllFiles();
    }
}
