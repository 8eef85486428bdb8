/*
 * One logo entry: id, name, a double confidence and an int bounding box.
 */
namespace CurioAPI.Data.Logo
{
    public class Logo
    {
        public string id { get; set; }

        public double confidence { get; set; }

        public string name { get; set; }

        public BoundingBox bounding_box { get; set; }
    }
}
