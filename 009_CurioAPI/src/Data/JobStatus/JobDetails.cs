/*
 * Wraps a single Job under the property job, with no logic.
 */
namespace CurioAPI.Data.JobStatus
{
    public class JobDetails
    {
        public Job job { get; set; }
    }
}
