/*
 * WebSocket form of one marker: start position, optional end, and optional typed extension data.
 */
using CommonControls.Code.MainPlayer.WebSocket.Data.Markers.ExtData;

namespace CommonControls.Code.MainPlayer.WebSocket.Data.Markers
{
    public class Marker
    {
        public double start;
        public double? end;
        public ExtData.ExtData extData;
    }
}
