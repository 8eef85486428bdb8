/*
 * Extension payload attached to a marker sent over the WebSocket. type is serialized as the enum
 * name instead of a number, and data is serialized as whatever object it holds.
 */
using static CommonControls.Controls.MainPlayer.Markers.Markers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CommonControls.Code.MainPlayer.WebSocket.Data.Markers.ExtData
{
    public class ExtData
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public global::CommonControls.Controls.MainPlayer.Markers.Markers.Marker.MarkerDataType type;
        public object data;
    }
}
