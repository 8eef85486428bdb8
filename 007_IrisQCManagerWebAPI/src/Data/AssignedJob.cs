/*
 * Holds one assigned job and its nested file path as returned by the jobs API, and converts it to
 * and from JSON with Newtonsoft.Json. No attributes rename the properties, so their snake_case
 * names must match the JSON keys exactly.
 */
using System;
using Newtonsoft.Json;


namespace IrisQCManagerWebAPI.Data
{
    public class AssignedJob
    {

        public int id { get; set; }
        public int job_assign_id { get; set; }
        public DateTime job_assign_last_updated_at { get; set; }

        public Assets assets { get; set; }

        /// <summary>
        /// JSON文字列への変換
        /// </summary>
        public string Serialize()
        {
            return JsonConvert.SerializeObject(this);
        }

        /// <summary>
        /// JSON文字列からの変換
        /// </summary>
        /// <param name="json"></param>
        /// <returns></returns>
        public static AssignedJob Deserialize(string json)
        {
            // Malformed JSON throws here rather than returning null, unlike the Deserialize
            // helpers in the API classes, which catch every exception.
            return JsonConvert.DeserializeObject<AssignedJob>(json);
        }

        public class Assets
        {
            public string filepath { get; set; }
        }
    }
}
