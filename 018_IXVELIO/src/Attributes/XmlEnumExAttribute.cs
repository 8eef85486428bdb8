using System;

namespace IXVELIO.Attributes
{
    /// <summary>
    /// Attribute that enable to specify enum value, possible Enum names.
    /// With Built-in C# XmlEnumAttribute deserialization doesnt know to which value it should map the string
    ///if it doesnt find exact value. If XmlEnumAttribute for value is not defined, then it throws exception.
    ///    With XmlEnumExAttribute it is able to specify multiple possible names for one enum value to map.
    /// Default string comparision for Enum name is StringComparison.OrdinalIgnoreCase
    /// </summary>
    public class XmlEnumExAttribute : System.Attribute
    {
        /// <summary>
        /// Possible names that will be mapped to netType
        /// </summary>
        public string[] PossibleNames = null;

        /// <summary>
        /// /// If XmlEnumAttribute is specified then this comparision is used.
        /// </summary>
        public StringComparison NameStringComparision = StringComparison.OrdinalIgnoreCase;

        /// <summary>
        /// Initializes a new instance of the XmlEnumExAttribute class.
        /// </summary>
        /// <param name="possibleStrings">Possible names that will be mapped</param>
        public XmlEnumExAttribute(string[] possibleStrings, StringComparison nameStringComparision = StringComparison.OrdinalIgnoreCase)
        {
            PossibleNames = possibleStrings;
            NameStringComparision = nameStringComparision;
        }
    }
}
