/*
 * Extension envelope for timeline markers. type is written as its enum name by
 * StringEnumConverter, and data as whatever object it holds.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CommonControls.Code.MainPlayer.WebSocket.Data.Timeline.ExtData
{
    public class ExtData
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public ExtDataType type;
        public object data;
    }
}
