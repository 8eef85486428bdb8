/*
 * Plain nested containers for aggregation results: Aggregations.terms.fileExtension holds a list
 * of Buckets, each a Key with a count, plus a separate othersCount integer.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Search
{
    public class Aggregations
    {
        public Terms terms { get; set; }
    }

    public class Terms
    {
        public FileExtension fileExtension { get; set; }
    }

    public class FileExtension
    {
        public List<Buckets> buckets { get; set; }
        public int othersCount { get; set; }
    }

    public class Buckets
    {
        public string Key { get; set; }
        public int count { get; set; }
    }
}
