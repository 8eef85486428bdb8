/*
 * A timeline marker with a start time, an optional nullable end and extra data.
 */
using CommonControls.Code.MainPlayer.WebSocket.Data.Timeline.ExtData;

namespace CommonControls.Code.MainPlayer.WebSocket.Data.Timeline
{
    public class Marker
    {
        public double start;
        public double? end;

        public ExtData.ExtData extData;
    }
}
