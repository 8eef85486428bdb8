/*
 * Bridges LINQ to XML and XmlDocument. It converts documents, reads an element's outer XML, and
 * deep-copies elements by serializing and parsing them again.
 */
using System.Xml;
using System.Xml.Linq;

namespace IXVELIO.DataTypeHandle
{
    public static class XDocumentExtensions
    {
        public static XmlDocument ToXmlDocument(this XDocument xdoc)
        {
            if (xdoc == null)
                return null;

            var xmlDocument = new XmlDocument();
            // The XDocument is streamed through a reader, so no intermediate string is built.
            using (var xmlReader = xdoc.CreateReader())
            {
                xmlDocument.Load(xmlReader);
            }
            return xmlDocument;
        }

        public static string OuterXml(this XElement self)
        {
            var r = self.CreateReader();
            // Moves the reader onto the element node so ReadOuterXml returns the whole element.
            r.MoveToContent();
            return r.ReadOuterXml();
        }
        public static XElement Clone(this XElement self)
        {
            // The copy is made by reparsing the element's text, so it is detached from any parent.
            return XElement.Parse(self.ToString());
        }
    }
}
