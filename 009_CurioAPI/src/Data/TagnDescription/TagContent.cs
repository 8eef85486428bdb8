/*
 * Tag data that follows the description layout: TagContent holds a Content of one image's tags,
 * video frames with time and tags, or pages of images with tags, plus a next_page string. The
 * remaining classes are payloads for adding tags by text and for deleting them by id or by name.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.TagnDescription
{
    public class TagContent
    {
        public Content contents { get; set; }
        public string next_page { get; set; }
    }

    public class Content
    {
        public TagImage img { get; set; }
        public List<TagVideoFrame> video_frames { get; set; }
        public List<TagPages> pages { get; set; }
    }

    public class TagImage
    {
        public List<Tag> tags { get; set; }
    }

    public class Tag
    {
        public string id { get; set; }
        public string text { get; set; }
        public float confidence { get; set; }
    }

    public class TagVideoFrame
    {
        public string frame_id { get; set; }
        public List<Tag> tags { get; set; }
        public string thumbnail_path { get; set; }
        public double time { get; set; }
    }

    public class TagPages
    {
        public List<TagImages> images { get; set; }
        public string page { get; set; }
        /// <summary>
        /// A single string here, while TagImage, TagVideoFrame and TagImages hold their tags as
        /// List&lt;Tag&gt;.
        /// </summary>
        public string tags { get; set; }
        public string thumbnail_path { get; set; }
        public string page_id { get; set; }
    }

    public class TagImages
    {
        public string image_id { get; set; }
        /// <summary>
        /// A string, whereas Images.image_index in the description data is a float.
        /// </summary>
        public string image_index { get; set; }
        public List<Tag> tags { get; set; }
        public string thumbnail_path { get; set; }
    }
    public class ByNameDeleteTag
    {
        /// <summary>
        /// Named meta_id, while AddData and TagForDeleting use metadata_id. Renaming either changes
        /// the member name that name-based serializers emit.
        /// </summary>
        public string meta_id { get; set; }
        public string tag_name { get; set; }
    }
    public class AddData
    {
        public string metadata_id { get; set; }
        /// <summary>
        /// Plain tag texts only; the id and confidence carried by Tag have no place in an add.
        /// </summary>
        public List<string> tags { get; set; }
    }

    public class TagForAdding
    {
        public string item_id { get; set; }
        public AddData dataToAdd { get; set; }
    }
    public class TagForDeleting
    {
        public string item_id { get; set; }
        public string metadata_id { get; set; }
        public string tag_id { get; set; }
        public string tagText { get; set; }
    }
}
