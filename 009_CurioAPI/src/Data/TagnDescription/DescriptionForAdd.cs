/*
 * Request and reply shapes for adding a description. DescriptionForAdd carries the position, text
 * and item type, and AddedDescriptionResult wraps the created DescriptionResult.
 */
namespace CurioAPI.Data.TagnDescription
{
    /// <summary>
    /// item_type is free text. DescriptionForUpdate.ItemType lists image, video, document and audio.
    /// </summary>
    public class DescriptionForAdd
    {
        /// <summary>
        /// A float, while DescriptionForUpdate.UpdateData.segment_index is a double.
        /// </summary>
        public float segment_index { get; set; }
        public int image_index { get; set; }
        public string text { get; set; }
        public string item_type { get; set; }
    }
   
   public  class AddedDescriptionResult
    {
        public DescriptionResult description { get; set; }
    }

    public  class DescriptionResult
    {
        public string id { get; set; }
        public string item_id { get; set; }
        public float confidence { get; set; }
        /// <summary>
        /// A plain string with a separate language_confidence, unlike Description, which nests a
        /// Language object.
        /// </summary>
        public string language { get; set; }
        public float language_confidence { get; set; }
        public string text { get; set; }
    }

}
