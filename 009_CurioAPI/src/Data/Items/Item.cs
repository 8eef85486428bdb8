/*
 * Identifies one item by its location, container and item ids.
 */
namespace CurioAPI.Data.Items
{
    public class Item
    {
        public string location_id { get; set; }
        public string container_id { get; set; }
        public string item_id { get; set; }
    }
}
