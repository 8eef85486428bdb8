/*
 * Fixed Windows service names: the web server service that ServiceManager looks up, its display
 * name and description, and the PostgreSQL service that ServiceManager can restart.
 */
using IXVELIO;

namespace IrisWebServerLibrary.Service
{
    public class Config
    {
        public const string ServiceName = "IrisWebServerService";//Will later use to retrieve and start service
        public const string ServiceDisplayName = "DorsaDex Iris Web Server";//Name of the service
        public const string ServiceDescription = "DorsaDex Iris Web Server";//Description of the service
        public const string PostgresqlServiceName = "postgresql-x64-14";
    }
}
