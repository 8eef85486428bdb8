/*
 * Reports a job's progress: request, container and user ids, walked, indexed and error counts,
 * whether the walk finished or was cancelled, and created and updated times as strings.
 */
namespace CurioAPI.Data.JobStatus
{
    public class Job
    {
        public string request_id { get; set; }

        public string container_id { get; set; }

        public string user_id { get; set; }

        public int walked_count { get; set; }

        public bool walk_complete { get; set; }

        public int indexed_count { get; set; }

        public int error_count { get; set; }

        public string created { get; set; }

        public string updated { get; set; }

        public bool cancelled { get; set; }
    }
}
