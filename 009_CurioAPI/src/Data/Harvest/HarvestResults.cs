/*
 * Carries what a harvest request returns: a request id, the item's gm_item_id and stow URL, and
 * the profile id and extractor names.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Harvest
{
    public class HarvestResults
    {
        public string request_id { get; set; }

        public string gm_item_id { get; set; }

        public string stow_url { get; set; }

        public string profile_id { get; set; }

        public List<string> extractors { get; set; }
    }
}
