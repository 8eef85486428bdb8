/*
 * Holds compilation data as exchanged with the server. CompilationContent lists Compilations
 * summaries, each with an item count, a thumbnail, timestamps and an author. Compilation pairs one
 * summary with its list of Items. The last four classes are request bodies: creating a
 * compilation, adding an item at a display order, reordering by a list of strings, and cloning
 * under a new name.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Compilations
{
    public class CompilationContent
    {
        public List<Compilations> Compilations { get; set; }
    }
    public class Compilation
    {
        public Compilations Compilations { get; set; }
        public List<Items> items { get; set; }
    }
    public class Items
    {
        public string item_id { get; set; }
        public string filename { get; set; }
        public Thumbnails thumbnails { get; set; }
        public string added_at { get; set; }
        public int order { get; set; }
    }
    public class Compilations
    {
        public string compilation_id { get; set; }
        public string name { get; set; }
        public int num_items { get; set; }
        /// <summary>
        /// Json.NET falls back to a case-insensitive match when reading, so a lower-case "public"
        /// key still fills this property.
        /// </summary>
        public bool Public { get; set; }
        public Thumbnails thumbnails { get; set; }
        public string updated_at { get; set; }
        public string created_at { get; set; }
        public Author author { get; set; }
    }

    public class Thumbnails
    {
        public int height { get; set; }
        public int width { get; set; }
        public string path { get; set; }
        public string type { get; set; }
    }
    public class Author
    {
        public string email { get; set; }
        public string first_name { get; set; }
        public string last_name { get; set; }
        public string user_id { get; set; }
        public string avatar { get; set; }
    }
    public class CreateCompilation
    {
        public string name { get; set; }
        /// <summary>
        /// Written to JSON under the name Public as declared, since no JsonProperty attribute
        /// renames it.
        /// </summary>
        public bool Public { get; set; }
    }

    public class CreateItemCompilation
    {
        public string item_id { get; set; }
        public int display_order { get; set; }
    }

    public class Reorder
    {
        public List<string> items { get; set; }
    }

    public class Clone
    {
        public string new_name { get; set; }
    }
}
