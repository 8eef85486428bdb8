/*
 * Describes one stored item in full: ItemResult2 only wraps a nested Item whose properties cover
 * identity, file size and paths, four hashes, harvest and change times, location and stow
 * placement, MIME type, a thumbnail and a preview. The nested Item, Thumbnail and Preview classes
 * have no behavior, and every value is kept exactly as assigned.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Items
{
    public class ItemResult2
    {
        public Item item { get; set; }

        /// <summary>
        /// Nested, so this is a separate type from the top-level Data.Items.Item; inside
        /// ItemResult2 the bare name Item means this nested class.
        /// </summary>
        public class Item
        {
            public string id { get; set; }

            public string location_id { get; set; }

            public string container_id { get; set; }

            public string gm_asset_title { get; set; }

            public string gm_item_type { get; set; }

            /// <summary>
            /// A long, so a size above int's limit of 2,147,483,647 still fits.
            /// </summary>
            public long file_size { get; set; }

            public string etag { get; set; }

            public string file_extension { get; set; }

            public string path { get; set; }

            public string file_path { get; set; }

            public string folder_path { get; set; }

            public string hash_c4id { get; set; }

            public string hash_md5 { get; set; }

            public string hash_sha1 { get; set; }

            public string hash_sha512 { get; set; }

            public string harvester_version { get; set; }

            /// <summary>
            /// These time values are strings, not dates, so callers parse them; comparing them as
            /// text gives time order only if their format happens to sort that way.
            /// </summary>
            public string first_harvested { get; set; }

            public string last_harvested { get; set; }

            public string last_modified { get; set; }

            public string location_kind { get; set; }

            public string location_name { get; set; }

            public string mime_type { get; set; }

            public string mime_category { get; set; }

            public string name { get; set; }

            public string parent_id { get; set; }

            public string root_id { get; set; }

            public string shared_link { get; set; }

            public string stow_container_id { get; set; }

            public string stow_container_name { get; set; }

            public string stow_name { get; set; }

            public string stow_url { get; set; }

            /// <summary>
            /// Thumbnail and Preview are nested class references and stay null unless a value is
            /// assigned.
            /// </summary>
            public Thumbnail thumbnail { get; set; }

            public int segment_interval { get; set; }

            public List<string> stow_metadata { get; set; }

            public List<string> stow_tags { get; set; }

            public string drm { get; set; }

            public string created_at { get; set; }

            public string updated_at { get; set; }

            public bool in_progress { get; set; }

            public Preview preview { get; set; }

            public long duration { get; set; }

            public class Thumbnail
            {
                public string path { get; set; }

                public string type { get; set; }

                public int frame_count { get; set; }

                public int height { get; set; }

                public int width { get; set; }
            }

            public class Preview
            {
                public string path { get; set; }
                public string mime_type { get; set; }
            }
        }
    }
}
