/*
 * Keeps the PostgreSQL login details for the web server in one shared instance, and reads them
 * from a JSON file in the public product directory as soon as that instance is built. Static
 * helpers turn a Credentials object into an Npgsql connection string, test a server with it, and
 * read or write the file. The instance methods only pass the stored credentials and the fixed file
 * path to those helpers. Assigning a different credentials object, including the assignment made
 * while loading, raises PropertyChanged.
 */
using Npgsql;
using IXVELIO;
using IXVELIO.ProgramPattern;
using System;
using System.ComponentModel;
using System.IO;

namespace IrisWebServerLibrary.Database
{
    public class ConnectionManager : Singleton<ConnectionManager> , INotifyPropertyChanged
    {
        public class Paths
        {
            public static string CredentialsFile = Path.Combine(Config.Paths.PublicProductDir, "db.json");
        }

        private Credentials _credentials;
        public Credentials credentials
        {
            get
            {
                return _credentials;
            }

            set
            {
                // object.Equals treats two nulls as equal and otherwise uses Credentials' own
                // Equals, so assigning an equal value raises no change event.
                if (object.Equals(_credentials, value)) { return; }

                _credentials = value;

                OnPropertyChanged(nameof(credentials));
            }
        }

        public ConnectionManager()
        {
            LoadCredentials();
        }

        public void LoadCredentials()
        {
            credentials = LoadCredentials(Paths.CredentialsFile);
        }

        public void SaveCredentials()
        {
            // The static save catches every exception and reports it only as false, so this
            // wrapper raises an IOException that names the path.
            if (!SaveCredentials(credentials, Paths.CredentialsFile))
            {
                throw new IOException("Could not save credentials to " + Paths.CredentialsFile);
            }
        }
         
        public static string GetConnectionString(Credentials credentials)
        {
            NpgsqlConnectionStringBuilder csb = new NpgsqlConnectionStringBuilder()
            {
                Host = credentials.Host,
                Port = credentials.Port ?? 5432,
                Password = credentials.Password,
                Username = credentials.UserName,
                SslMode = credentials.UseSSL ? SslMode.VerifyFull : SslMode.Disable,
                Database = IrisDB.cPostGresDatabase.DBName,
                TrustServerCertificate = false
            };

            return csb.ConnectionString;
        }

        public static bool TestConnection(Credentials credentials)
        {
            // This call sits outside the try, so an exception while building the string reaches
            // the caller instead of becoming false.
            var connectionString = GetConnectionString(credentials);
            try
            {
                if (connectionString != null)
                {
                    using (NpgsqlConnection con = new NpgsqlConnection(connectionString))
                    {
                            // Opening the connection is the real test: a refused login, an unknown
                            // host or a certificate failure throws and ends in the false below.
                            con.Open();
                            con.Close();
                    }
                    return true;
                }

            }
            catch (Exception)
            {
            }

            return false;
        }

        public static Credentials LoadCredentials(string filePath)
        {
            Credentials c = null;

            if (File.Exists(filePath))
            {
                try
                {
                    c = Credentials.Deserialize(File.ReadAllText(filePath));
                }
                catch (Exception)
                {

                }
            }
            // This is reached with null when the file is missing, cannot be read or deserializes
            // to nothing, so callers always get an object, at worst a default Credentials.
            if (c == null)
            {
                c = new Credentials();
            }

            return c;
        }
        public static bool SaveCredentials(Credentials credentials, string filePath)
        {
            try
            {
                File.WriteAllText(filePath, credentials.Serialize());
                return true;
            }
            catch (Exception)
            {

            }
            return false;
        }

        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }


}
