/*
 * Attribute that stores one display string, passed to its constructor, in a settable property.
 */
using System;

namespace IXVELIO.Attributes
{
    public class DefaultDisplayValueAttribute : System.Attribute
    {
        public string DisplayValue { get; set; }

        public DefaultDisplayValueAttribute(string inDisplayValue)
        {
            DisplayValue = inDisplayValue;
        }
    }
}
