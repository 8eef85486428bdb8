/*
 * Pairs an item's stow URL with its gm_item_id, with no logic.
 */
namespace CurioAPI.Data.Items
{
    public class ItemResult
    {
        public string stow_url { get; set; }

        public string gm_item_id { get; set; }
    }
}
