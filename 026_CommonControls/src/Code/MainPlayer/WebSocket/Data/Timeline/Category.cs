/*
 * Names a timeline category by its display name and a string ID.
 */
namespace CommonControls.Code.MainPlayer.WebSocket.Data.Timeline
{
    public class Category
    {
        public string name;
        public string id;
    }
}
