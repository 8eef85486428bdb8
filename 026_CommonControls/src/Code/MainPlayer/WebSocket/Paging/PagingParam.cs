/*
 * Abstract base for paging requests, defaulting to start index 0 and limit 1000.
 */
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.WebSocket.Paging
{
    public abstract class PagingParam
    {
        public int startIndex = 0; public int limit = 1000;
    }
}
