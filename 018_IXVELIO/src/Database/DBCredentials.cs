/*
 * Holds connection settings for a database server.
 */
namespace IXVELIO.Database
{
    public class DBCredentials
    {
        public string IPaddress { get; set; }
        /// <summary>
        /// Nullable, so no port can be stated at all.
        /// </summary>
        public int? portNo { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public bool useSSL { get; set; }
    }
}
