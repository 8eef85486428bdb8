/*
 * Applies an XSLT stylesheet, given either as text or already compiled, to an XML string and
 * returns the result as a string.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using IXVELIO.IO;

namespace IXVELIO.Util
{
    public class XMLHelper
    {
        public static String TransformByXSLT(String xml, String xslt, Encoding encoding = null)
        {
            using (var stringReader = new StringReader(xslt))
            using (XmlReader xmlReader = XmlReader.Create(stringReader))
            {
                //create xslt object passing the transfor object thru a string
                var transformer = new XslCompiledTransform();
                transformer.Load(xmlReader);

                // The stylesheet is compiled on every call; the overload that takes a compiled
                // transform skips this step.
                return TransformByXSLT(xml, transformer, encoding);
            }
        }

        public static String TransformByXSLT(String xml, XslCompiledTransform transform, Encoding encoding = null)
        {
            if (encoding == null)
            {
                encoding = Encoding.UTF8;
            }

            using (var stringReader = new StringReader(xml))
            using (XmlReader xmlReader = XmlReader.Create(stringReader))
            using (var stringWriter = new ExtentedStringWriter(encoding))
            {
                // An empty XsltArgumentList leaves every stylesheet parameter at its default; the
                // encoding passed to ExtentedStringWriter is UTF-8 when none is given.
                transform.Transform(xmlReader, new XsltArgumentList(), stringWriter);

                return stringWriter.ToString();
            }
        }
    }
}
