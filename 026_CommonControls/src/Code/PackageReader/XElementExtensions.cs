using System.Xml;
using System.Xml.Linq;

namespace CommonControls.Code
{
    public static class XElementExtensions
    {
        /// <summary>
        /// The element as an XmlElement of the given document, or of a new one when none is given.
        /// </summary>
        public static XmlNode ToXmlNode(this XElement self, XmlDocument ownerDocument = null)
        {
            if (self == null)
                return null;
            var doc = ownerDocument ?? new XmlDocument();
            using (var reader = self.CreateReader())
            {
                return doc.ReadNode(reader);
            }
        }
    }
}
