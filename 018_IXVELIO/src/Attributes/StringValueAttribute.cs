/*
 * Attribute allowed on fields only, holding one read-only string set by its constructor.
 */
using System;

namespace IXVELIO.Attributes
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class StringValueAttribute : Attribute
    {
        public StringValueAttribute(string value)
        {
            Value = value;
        }

        public string Value { get; }
    }
}
