/*
 * Holds the parameters of a harvest request: where the item sits (location, container and item
 * ids, or a stow URL), which extractors or profile to use, three boolean flags and an integer
 * priority.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Harvest
{
    public class HarvestData
    {
        public string location_id { get; set; }

        public string container_id { get; set; }

        public string item_stow_url { get; set; }

        public string item_id { get; set; }

        public List<string> extractors { get; set; }

        public string profile_id { get; set; }

        public bool override_extractors { get; set; }

        public bool new_extractors_only { get; set; }

        public bool force { get; set; }

        public int priority { get; set; }
    }
}
