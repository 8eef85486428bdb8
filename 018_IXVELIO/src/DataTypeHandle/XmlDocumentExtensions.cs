/*
 * Serializes an XmlDocument to an indented string.
 */
using System.IO;
using System.Xml;

namespace IXVELIO.DataTypeHandle {
    public static class XmlDocumentExtensions {
        public static string AsString(this XmlDocument xmlDoc) {
            using (var sw = new StringWriter()) {
                using (var xw = new XmlTextWriter(sw) { Formatting = Formatting.Indented }) {
                    // The string is read before the writers are disposed, while both are still
                    // open.
                    xmlDoc.WriteTo(xw);
                    return sw.ToString();
                }
            }
        }
    }
}
