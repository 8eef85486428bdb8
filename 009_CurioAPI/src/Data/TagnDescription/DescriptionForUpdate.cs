/*
 * Update request for one description, located by item_id and desc_id, with the new segment index,
 * image index, item type and text carried in a nested UpdateData.
 */
namespace CurioAPI.Data.TagnDescription
{
    public class DescriptionForUpdate
    {
        #region Nested Types

        public class UpdateData
        {
            #region Public Properties

            public double segment_index { get; set; }
            public int image_index { get; set; }
            public string item_type { get; set; }
            public string text { get; set; }

            #endregion Public Properties
        }

        #endregion Nested Types

        #region Public Enums

        /// <summary>
        /// Not referenced by item_type, which is a string. ToString on a member gives its lowercase
        /// name, so ItemType.video yields video.
        /// </summary>
        public enum ItemType
        {
            image,
            video,
            document,
            audio,
        }

        #endregion Public Enums

        #region Public Properties

        public string item_id { get; set; }
        public string desc_id { get; set; }
        public UpdateData dataToUpdate { get; set; }

        #endregion Public Properties
    }
}
