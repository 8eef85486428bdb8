/*
 * Abstract base for paged results, defaulting to zero items, no request, and end of data set.
 */
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.WebSocket.Paging
{
    public abstract class PagingResult
    {
        public int totalNoOfItems = 0; public PagingParam pagingParam; public bool isEndOfDataSet = true;
    }
}
