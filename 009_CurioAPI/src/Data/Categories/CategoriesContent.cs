/*
 * Holds a deserialized list of category names as plain strings.
 */
using System.Collections.Generic;

namespace CurioAPI.Data.Categories
{
    public class CategoriesContent
    {
        public List<string> categoryNames { get; set; }
    }
}
