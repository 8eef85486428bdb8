/*
 * Timeline series kinds. The member order differs from ExtDataType, so values do not line up; for
 * example, IMF is 2 here but 6 there.
 */
using CommonControls.Code.MainPlayer.MediaMatch.MediaMatchWeb.Wamp.Services;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using IXVELIO.DataTypeHandle;

namespace CommonControls.Code.MainPlayer.WebSocket.Data.Timeline
{
    public enum SeriesType
    {
        Generic, DCP, IMF, DolbyVision, Encompass, ISRReport, QCReport, Annotations
    }
}
