/*
 * A named timeline series of markers under a category ID.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Collections.Generic;

namespace CommonControls.Code.MainPlayer.WebSocket.Data.Timeline
{
    public class Series
    {
        public string id;
        public string name;
        public string categoryId;
        public List<Marker> markers;
        /// <summary>
        /// Through StringEnumConverter, the type is written to and read from JSON as its enum
        /// member name, not a number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public SeriesType type;
    }
}
