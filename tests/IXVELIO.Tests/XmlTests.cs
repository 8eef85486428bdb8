/*
 * Checks the XML extensions: namespace stripping on parsed documents and on raw strings, and
 * GetValue reading typed values or falling back to a default.
 */
using System.Xml.Linq;
using IXVELIO.XML;
using Xunit;

namespace IXVELIO.Tests
{
    public class XmlTests
    {
        [Fact]
        public void StripNamespaceLetsElementsBeReadByLocalName()
        {
            var doc = XDocument.Parse("<a:Root xmlns:a=\"urn:a\" xmlns=\"urn:d\" a:id=\"7\"><Item>5</Item></a:Root>");
            doc.StripNamespace();

            Assert.Equal("Root", doc.Root.Name.ToString());
            // Item lay in the default namespace, so only after stripping does its bare local name
            // find it.
            Assert.Equal(5, doc.Root.Element("Item").GetValue(0));
            Assert.Equal("7", doc.Root.Attribute("id").GetValue<string>());
            Assert.DoesNotContain("urn:", "<x:R xmlns:x=\"urn:x\"><x:C/></x:R>".StripNamespace());
        }

        [Fact]
        public void GetValueFallsBackToTheDefaultForMissingOrUnreadableValues()
        {
            var e = XElement.Parse("<R><N>abc</N><D>2.5</D></R>");

            // Text that does not parse as an int gives back the supplied default.
            Assert.Equal(-1, e.Element("N").GetValue(-1));
            // Element returns null here, and GetValue on that null still yields the default.
            Assert.Equal(-1, e.Element("Missing").GetValue(-1));
            Assert.Equal(2.5, e.Element("D").GetValue(0.0));
            // With no default given, a missing element gives default(long?), which is null.
            Assert.Null(e.Element("Missing").GetValue<long?>());
        }
    }
}
