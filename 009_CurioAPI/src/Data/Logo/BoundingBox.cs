/*
 * Gives a logo's box as int top, left, width and height, unlike the float BoundingBox used for OCR
 * entries.
 */
namespace CurioAPI.Data.Logo
{
    public class BoundingBox
    {
        public int top
        {
            get;
            set;
        }

        public int left
        {
            get;
            set;
        }

        public int width
        {
            get;
            set;
        }

        public int height
        {
            get;
            set;
        }
    }
}
