using System.Xml.Linq;

namespace IXVELIO.JSON
{
    /// <summary>
    /// A namespace to save Linq.XDocument's namespace
    /// </summary>
    public class JsonNetNamespaceForXDocument
    {
        /// <summary>
        /// Namespace Json.NET uses for its special attributes when converting XML.
        /// </summary>
        public static XNamespace JsonNS = (XNamespace)(@"http://james.newtonking.com/projects/json");

        public JsonNetNamespaceForXDocument()
        {
        }
    }
}
