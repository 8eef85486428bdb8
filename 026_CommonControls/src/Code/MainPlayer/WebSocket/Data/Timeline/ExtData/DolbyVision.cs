/*
 * Dolby Vision marker payload. The timeline conversion fills only Data and Duration, so
 * ImageCharacter and Trim stay null there.
 */
using System.Collections.Generic;

namespace CommonControls.Code.MainPlayer.WebSocket.Data.Timeline.ExtData
{
    public class DolbyVision
    {
        public string Data;
        public List<double> ImageCharacter;
        public List<double> Trim;
        public long Duration;
    }
}
