/*
 * Extension payload for asset markers; it holds only the path the web client receives.
 */
namespace CommonControls.Code.MainPlayer.WebSocket.Data.Timeline.ExtData
{
    public class Asset
    {
        public string path;
    }
}
