using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace IXVELIO.XML
{
    public static class XElementExtensions
    {
        #region StripNamespace

        /// <summary>
        /// Puts every element and attribute of the tree in no namespace and drops the xmlns
        /// declarations, so it can be read with plain local names. Changes the element itself
        /// and returns it.
        /// </summary>
        public static XElement StripNamespace(this XElement self)
        {
            if (self == null)
                return null;
            foreach (XElement e in self.DescendantsAndSelf())
            {
                e.Name = e.Name.LocalName;
                var attributes = e.Attributes()
                                  .Where(a => !a.IsNamespaceDeclaration)
                                  .Select(a => new XAttribute(a.Name.LocalName, a.Value))
                                  .ToList();
                e.ReplaceAttributes(attributes);
            }
            return self;
        }

        /// <summary>The document's root loses its namespaces (see the XElement form); returns the document.</summary>
        public static XDocument StripNamespace(this XDocument self)
        {
            self?.Root?.StripNamespace();
            return self;
        }

        /// <summary>The XML text with its namespaces removed (declaration kept).</summary>
        public static string StripNamespace(this string xml)
        {
            if (string.IsNullOrEmpty(xml))
                return xml;
            XDocument doc = XDocument.Parse(xml);
            doc.StripNamespace();
            return doc.Declaration != null ? doc.Declaration + Environment.NewLine + doc.ToString() : doc.ToString();
        }

        #endregion

        /// <summary>The first attribute whose local name matches, ignoring case; null when none.</summary>
        public static XAttribute AttributeIgnoreCase(this XElement self, string name)
        {
            return self?.Attributes().FirstOrDefault(a => string.Equals(a.Name.LocalName, name, StringComparison.OrdinalIgnoreCase));
        }

        #region GetValue

        /// <summary>
        /// The element's text as T; defaultValue when the element is missing or its text does
        /// not convert (an empty text gives "" for string, defaultValue otherwise).
        /// </summary>
        public static T GetValue<T>(this XElement self, T defaultValue = default(T))
        {
            return self == null ? defaultValue : ConvertValue(self.Value, defaultValue);
        }

        public static T GetValue<T>(this XAttribute self, T defaultValue = default(T))
        {
            return self == null ? defaultValue : ConvertValue(self.Value, defaultValue);
        }

        /// <summary>The value of the first child element found under any of the names, in order.</summary>
        public static T GetElementValue<T>(this XElement self, IEnumerable<string> names, T defaultValue = default(T))
        {
            if (self == null || names == null)
                return defaultValue;
            foreach (string name in names)
            {
                XElement child = self.Element(name);
                if (child != null)
                    return child.GetValue(defaultValue);
            }
            return defaultValue;
        }

        private static T ConvertValue<T>(string text, T defaultValue)
        {
            Type type = Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T);
            if (type == typeof(string))
                return (T)(object)text;
            if (string.IsNullOrWhiteSpace(text))
                return defaultValue;

            text = text.Trim();
            try
            {
                object value;
                if (type == typeof(bool))
                    value = text == "1" || text.Equals("true", StringComparison.OrdinalIgnoreCase);
                else if (type.IsEnum)
                    value = Enum.Parse(type, text, true);
                else if (type == typeof(Guid))
                    value = Guid.Parse(text);
                else if (type == typeof(DateTime))
                    value = DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                else if (type == typeof(TimeSpan))
                    value = TimeSpan.Parse(text, CultureInfo.InvariantCulture);
                else if (typeof(IConvertible).IsAssignableFrom(type))
                    value = Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
                else
                    value = TypeDescriptor.GetConverter(type).ConvertFromInvariantString(text);
                return (T)value;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        #endregion
    }
}
