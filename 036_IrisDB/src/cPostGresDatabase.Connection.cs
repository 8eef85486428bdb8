/*
 * Keeps one shared PostgreSQL access object and wraps its connector with domain-license,
 * deactivation, message and frame queries. Static members build or rebuild that shared object from
 * settings that pair a fixed cloud host, port 5432 and the postgres user with a password decrypted
 * from a file beside the assembly. SetConnection turns those settings into an Npgsql connection
 * string. It can first drop or create the database through the postgres maintenance database, then
 * installs a connector bound to the application database. Every query method delegates to
 * m_DBConnector, so SetConnection (run by the constructor) must succeed before any of them.
 * currentDBSettings holds the last settings applied, and Instance compares against it to decide
 * whether to replace the shared object.
 */
using System;
using System.Data;
using Npgsql;
using System.IO;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using System.Security.Cryptography;
using System.Net;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Net.NetworkInformation;
using IXVELIO.Security.Cryptography;
using DatabaseCOM;
using static IXVELIO.DataTypeHandle.EnumerableExtensions;


namespace IrisDB
{
    public partial class cPostGresDatabase : IcDatabase, IDisposable
    {
        public delegate void ExecutedHandler(object sender);
        public delegate void ExecutedDataReadyHandler(object sender);
        public delegate void ExecutedBeginTransactionHandler(object sender);
        public delegate void PreExecuteHandler(object sender, string sql);

        /// <summary>
        /// Raised with the SQL text before the connector runs it, relayed by
        /// m_DBConnector_PreExecute once attachEvent has wired the connector.
        /// </summary>
        public event PreExecuteHandler PreExecute;
        public event ExecutedHandler Executed;
        public event ExecutedDataReadyHandler ExecutedDataReady;
        public event ExecutedBeginTransactionHandler BeginTransactionEvent;

        #region Static Methods - This segment need to implement the singleton
        
        /// <summary>
        /// Builds the shared object only when none exists, using the cloud settings. It subscribes
        /// instance_Executed so each executed statement resets the last-request timestamp. Any
        /// exception from settings lookup or connection setup leaves instance null, so callers must
        /// check the return value for null.
        /// </summary>
        private static cPostGresDatabase NewInstance()
        {
            try
            {
                if (instance == null)
                {
                    string sIPAddress = "";
                    string sPort = "";
                    string sUsername = "";
                    string sPassword = "";
                    GetDatabaseConnectionSettings(ref sIPAddress, ref sPort, ref sUsername, ref sPassword);
                    instance = new IrisDB.cPostGresDatabase(sIPAddress, sPort, sUsername, sPassword);
                    instance.Executed += instance_Executed;
                }
            }
            catch (Npgsql.NpgsqlException ex)
            {
                // No half-built object is kept; because instance stays null, the next call tries
                // the whole construction again.
                instance = null;
            }
            catch (System.IO.IOException ex)
            {
                instance = null;
            }
            catch (DatabaseCOM.UnrecognisedPglException ex)
            {
                instance = null;
            }
            catch (Exception ex)
            {
                instance = null;
            }
            return instance;
        }

        /// <summary>
        /// A static constructor runs once, before any member of this class is used, so these
        /// switches are in place before this class opens any connection.
        /// </summary>
        static cPostGresDatabase()
        {
            // NOTE: This switch must be set before any other calls in order to have Npgsql's new logical timestamp behavior not complain about various errors
            // Finally we found that this is the magic bullet in functioning with timestamps that occur before 1/1/2000
            System.AppContext.SetSwitch("Npgsql.EnableLegacyTimestampBehavior", true);

            // NOTE: Even though  DB server support dates before 4713 BC, .net interprets 31 DEC 9999 23:59:59 as DateTime.MaxValue. Npgsql 6 and later has converted these dates into infinity
            System.AppContext.SetSwitch("Npgsql.DisableDateTimeInfinityConversions", true);
        }

        /// <summary>
        /// NewInstance attaches this handler to Executed, so every completed statement on the
        /// shared object calls ResetLastDBRequestTimeStamp.
        /// </summary>
        public static void instance_Executed(object sender)
        {
            ResetLastDBRequestTimeStamp();
        }

        /// <summary>
        /// Closes the connection before dropping the reference, so the next NewInstance or Instance
        /// call builds a fresh object. Does nothing when no shared object exists.
        /// </summary>
        public static void CloseInstance()
        {
            if (instance != null)
            {
                instance.CloseConnection();
                instance = null;
            }
        }

        /// <summary>
        /// This function to be called when we need to make sure the connection is valid.
        /// </summary>
        public static void RetryConnection()
        {
            // Only an existing shared object is rebuilt in place: its connection is closed, the
            // cloud settings are read again and SetConnection installs a new connector. Exceptions
            // from every step are caught and dropped, so the caller does not learn whether the
            // retry succeeded.
            try
            {
                if (instance != null)
                {
                    instance.CloseConnection();
                    string sIPAddress = "";
                    string sPort = "";
                    string sUsername = "";
                    string sPassword = "";
                    GetDatabaseConnectionSettings(ref sIPAddress, ref sPort, ref sUsername, ref sPassword);
                    instance.SetConnection(sIPAddress, sPort, sUsername, sPassword);
                }
            }
            catch (Npgsql.NpgsqlException ex)
            {
            }
            catch (System.IO.IOException ex)
            {
            }
            catch (DatabaseCOM.UnrecognisedPglException ex)
            {
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Returns the shared object, replacing it when none exists or when host, port, user or
        /// password differs from currentDBSettings. Example: a shared object on port "5432" asked
        /// for "5433" is replaced. The same four values return the existing object, and bResetDB
        /// and bCreateDB are then ignored. The comparison is on strings, so "05432" also causes a
        /// rebuild. The replaced object is neither closed nor disposed here.
        /// </summary>
        public static cPostGresDatabase Instance(string sIPAddress, string sPortNumber, string sUserID, string sPassword, bool bResetDB = false, bool bCreateDB = false)
        {
            if (instance == null || ((instance != null) && ((currentDBSettings.IPAddress != sIPAddress) || (currentDBSettings.Port != sPortNumber) || (currentDBSettings.Username != sUserID) || (currentDBSettings.Password != sPassword))))
            {
                instance = new IrisDB.cPostGresDatabase(sIPAddress, sPortNumber, sUserID, sPassword, bResetDB, bCreateDB);
            }
            return instance;
        }

        /// <summary>
        /// Reads the whole file in the executing assembly's folder (path joined with a backslash),
        /// trims surrounding whitespace and newlines, and returns StringCrypt's decryption. A
        /// missing file throws an IOException, which NewInstance catches.
        /// </summary>
        public static string GetCloudDBConnectionPass()
        {
            string loc = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string encrypted = File.ReadAllText(loc + @"\db.txt");
            StringCrypt sc = new StringCrypt();
            return sc.Decrypt(encrypted.Trim());
        }

        /// <summary>
        /// Prefers the settings last applied by SetConnection. Only before any connection has been
        /// set up does it fall back to the cloud defaults, which decrypt the password file.
        /// </summary>
        public static void GetDBConnection(ref string sIPAddress, ref string sPort, ref string sUsername, ref string sPassword)
        {
            if (currentDBSettings != null)
            {
                sIPAddress = currentDBSettings.IPAddress;
                sPort = currentDBSettings.Port.ToString();
                sUsername = currentDBSettings.Username;
                sPassword = currentDBSettings.Password;
            }
            else
            {
                GetDatabaseConnectionSettings(ref sIPAddress, ref sPort, ref sUsername, ref sPassword);

            }
        }



        /// Get the database IP Address, port, user name and password
        /// The address is the cloud service, port number for Postgresql is 5432 and username is postgres
        /// The password is read encrypted from db.txt beside the assembly.
        /// @param sIPAddress The database IP address
        /// @param sPort The database port
        /// @param sUserName The database user name
        /// @param sPassword The database password
        public static void GetDatabaseConnectionSettings(ref string sIPAddress,  ref string sPort, ref string sUsername, ref string sPassword)
        {
            sIPAddress = m_sCloudIP;
            sPort = "5432";
            sUsername = "postgres";
            // Read fresh on every call, so a changed password file takes effect at the next
            // connection set-up or retry.
            sPassword = GetCloudDBConnectionPass();
        }

        #endregion

        ~cPostGresDatabase()
        {
           // destructor implementation that is run at GarbageCollector time.
           Dispose(false);
        }

        public void Dispose()
        {
             // implement the Dispose pattern to properly dispose managed and
             // unmanged resources.
             Dispose(true);
             // Get Garbage collector not to run the destructor, if we have already
             // disposed of our resources.
             GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The connector is disposed only on the explicit Dispose path. From the finalizer
        /// (disposing false) it is left alone, because it may already have been finalized. The flag
        /// is set in both cases, so later calls do nothing more.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!this.m_bDisposed)
             {
                if (disposing)
                {
                 // dispose of any managed resources
                    m_DBConnector.Dispose();
                }
                
            }
            m_bDisposed = true;
        }

        /// <summary>
        /// Close and open act on whichever connector SetConnection installed last.
        /// </summary>
        public void CloseConnection()
        {
            m_DBConnector.CloseConnection();
        }

        public void OpenConnection()
        {
            m_DBConnector.OpenConnection();
        }

        /// Set up the connection to the database, 
        /// @param sIPAddress The database IP address
        /// @param sPort The database port
        /// @param sUserName The database user name
        /// @param sPassword The database password
        /// @param bResetDB Whether to drop and recreate the database
        /// @param bCreateDB Whether to create the database
        public void SetConnection(string sIPAddress, string sPort, string sUserName, string sPassword, bool bResetDB = false, bool bCreateDB = false)
        {
            // A null port falls back to 5432. A non-numeric or empty string makes Convert.ToInt32
            // throw a FormatException before anything else is changed.
            int iPort = 5432;
            if (sPort != null)
            {
                iPort = Convert.ToInt32(sPort);
            }

            NpgsqlConnectionStringBuilder connectionStringBuilder = new NpgsqlConnectionStringBuilder();
            connectionStringBuilder.Host = sIPAddress;
            connectionStringBuilder.Port = iPort;
            connectionStringBuilder.Password = sPassword;
            connectionStringBuilder.Username = sUserName;
            // VerifyFull makes Npgsql require TLS and check both the server certificate chain and
            // the host name, so sIPAddress must match the certificate.
            connectionStringBuilder.SslMode = SslMode.VerifyFull;
            // Exact string comparison with m_sCloudIP; an equivalent address written differently
            // counts as not cloud.
            bool bUseCloudService = (sIPAddress == m_sCloudIP);

            // Stored before any database work, so it reflects these settings even if the drop or
            // create below throws. Port is the normalised integer text, e.g. "05432" is stored as
            // "5432".
            currentDBSettings = new DBConnectionSettings
            {
                IPAddress = connectionStringBuilder.Host,
                Port = connectionStringBuilder.Port.ToString(),
                Username = connectionStringBuilder.Username,
                Password = connectionStringBuilder.Password,
                UseCloudService = bUseCloudService
            };

            // PostgreSQL cannot drop or create a database over a connection to that same database,
            // so these steps connect to postgres with the longer creation timeouts.
            if (bCreateDB || bResetDB)
            {
                //Use default database because we are mainly going to create a new databse etc
                connectionStringBuilder.Database = "postgres";
                connectionStringBuilder.Timeout = iCreateDBTimeOut;
                connectionStringBuilder.CommandTimeout = iCreateDBCommandTimeOut;

                // This temporary connector only serves the drop and create below and is replaced
                // at the end of the method.
                SetConnectorType(ConnectorType.npgsql, connectionStringBuilder.ConnectionString);

                // Reset implies create. Both flags false skips this block. Create only creates
                // without dropping. Reset, with either create value, drops if present and then
                // always recreates.
                bool created = bCreateDB;
                if (bResetDB)
                {
                    // A database name cannot be a bind parameter, so it is concatenated. The
                    // double quotes keep its case and any special characters as PostgreSQL
                    // identifiers.
                    m_DBConnector.ExecuteNonQuery("drop database if exists \"" + m_sDBName + "\"", null);
                    created = true;
                }

                if (created)
                {
                    //make sure we have the right database from this point onward.
                    //This needs to run to create the database and ensure it exists before further activity.
                    CreateDatabase(m_sDBName, sUserName);
                }
            }

            //We now move onto our common database going forward - either its just created(on the last line) or it was already existing
            connectionStringBuilder.Database = m_sDBName;
            // The connection timeout switches to the normal value, while the command timeout stays
            // at the creation value.
            connectionStringBuilder.Timeout = iDBTimeOut;
            connectionStringBuilder.CommandTimeout = iCreateDBCommandTimeOut;
            //Connection pooling is disabled - http://www.npgsql.org/doc/connection-string-parameters.html
            connectionStringBuilder.Pooling = false;
            // Replaces the connector, including the temporary one from the create path, with one
            // bound to the application database; all later queries go through it.
            SetConnectorType(ConnectorType.npgsql, connectionStringBuilder.ConnectionString);
        }

        /// <summary>
        /// Transaction control goes straight to the connector. The LicenseImporter methods call the
        /// connector's own versions and roll back on any exception.
        /// </summary>
        public void BeginTransaction()
        {
            m_DBConnector.BeginTransaction();
        }

        public void Commit()
        {
            m_DBConnector.Commit();
        }

        public void Rollback()
        {
            m_DBConnector.Rollback();
        }
       
        /// class constructor with default value
        public cPostGresDatabase(string sIPAddress, string sPortNumber, string sUserID, string sPassword, bool bResetDB = false, bool bCreateDB = false)
        {
            // Connects immediately, so construction throws whatever SetConnection throws and no
            // object is produced; NewInstance relies on this to leave instance null.
            SetConnection(sIPAddress, sPortNumber, sUserID, sPassword, bResetDB, bCreateDB);
        }

        /// <summary>
        /// Only the npgsql type builds a connector; odbc and any other value throw and leave the
        /// previous connector in place. The new connector's events reach this class only after
        /// attachEvent is called with it.
        /// </summary>
        public void SetConnectorType(ConnectorType connectorType, [MarshalAs(UnmanagedType.BStr)]string sConnectionString)
        {
            switch (connectorType)
            {
                case ConnectorType.npgsql:
                    {
                        m_DBConnector = new cNpgsqlConnector(sConnectionString, false);
                        break;
                    }
                case ConnectorType.odbc:
                default:
                    {
                        throw new Exception("Not implemented");
                    }
            }
        }

        /// <summary>
        /// COM-facing wrapper that returns the frame as a base64 BSTR plus its byte count, e.g. 3
        /// bytes give 4 base64 characters and a return of 3. A frame ID with no row makes GetFrame
        /// return null, on which Convert.ToBase64String throws.
        /// </summary>
        public int COMGetFrame(long iProxyFrameID, [MarshalAs(UnmanagedType.BStr)] out string sImage)
        {
            byte[] imgBytes = GetFrame(iProxyFrameID);
            sImage = Convert.ToBase64String(imgBytes);
            return imgBytes.Length;
        }

        /// This function returns the image bytes of the proxy frame.
        public byte[] GetFrame(long iProxyFrameID)
        {
            // Returns the FRAME column of the first matching row cast to byte[]; no row, or a null
            // table, gives null. A database NULL in FRAME arrives as DBNull, and the cast throws
            // on it.
            string sSQLSentence = "Select FRAME from PROXY_FRAMES where FRAME_ID=@frame_id";
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("@frame_id", iProxyFrameID);

            DataTable dt = m_DBConnector.ExecuteSQL_to_DataTable(sSQLSentence, pars);
            if ((dt != null) && (dt.Rows.Count > 0))
            {
                return (byte[])dt.Rows[0][0];
            }

            return null;
        }

        /// <summary>
        /// Puts a semicolon only between items: appending "A" and then "B" to an empty builder
        /// gives "A;B". Null or empty input is skipped, so no stray separator is added.
        /// </summary>
        public void AppendSQL(StringBuilder sSQL, string sSQLToAppend)
        {
            if ((sSQLToAppend != null) && (sSQLToAppend.Length > 0))
            {
                if (sSQL.Length > 0)
                    sSQL.Append(';');

                sSQL.Append(sSQLToAppend);
            }
        }

        #region Database events

        /// <summary>
        /// The null check skips raising the event when nobody has subscribed.
        /// </summary>
        private void m_DBConnector_PreExecute(object sender, string sql)
        {
            if (PreExecute != null) PreExecute(sender, sql);
        }

        /// <summary>
        /// Each handler is removed before it is added, so calling this repeatedly with the same
        /// connector leaves exactly one subscription per event instead of duplicate raises. A null
        /// connector is ignored.
        /// </summary>
        public void attachEvent(cDBConnector connector)
        {
            if (connector != null)
            {
                connector.PreExecute -= m_DBConnector_PreExecute;
                connector.Executed -= m_DBConnector_Executed;
                connector.ExecutedDataReady -= m_DBConnector_ExecutedDataReady;
                connector.BeginTransactionEvent -= m_DBConnector_BeginTransaction;

                connector.PreExecute += m_DBConnector_PreExecute;
                connector.Executed += m_DBConnector_Executed;
                connector.ExecutedDataReady += m_DBConnector_ExecutedDataReady;
                connector.BeginTransactionEvent += m_DBConnector_BeginTransaction;
            }
        }

        private void m_DBConnector_Executed(object sender)
        {
            if (Executed != null)
                Executed(sender);
        }

        private void m_DBConnector_ExecutedDataReady(object sender)
        {
            if (ExecutedDataReady != null)
                ExecutedDataReady(sender);
        }

        private void m_DBConnector_BeginTransaction(object sender)
        {
            if (BeginTransactionEvent != null)
                BeginTransactionEvent(sender);
        }
        #endregion

        #region domainlicenses table functions

        /// <summary>
        /// Deletes every license row for the given domain code. The code travels as a parameter
        /// rather than in the SQL text.
        /// </summary>
        public void LicenseImporter_DeleteLicensesByIssuer(string sDomainCode)
        {
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("@domainCode", sDomainCode);
            m_DBConnector.ExecuteNonQuery("delete from domainlicenses where domain_code=@domainCode", pars);
        }

        private static string AddInListParameters(Dictionary<string, object> pars, List<string> values, string sPrefix)
        {
            StringBuilder sList = new StringBuilder();
            for (int ii = 0; ii < values.Count; ++ii)
            {
                string varName = sPrefix + ii.ToString();
                if (ii > 0)
                    sList.Append(',');
                sList.Append(varName);
                pars.Add(varName, values[ii] ?? "");
            }
            return sList.ToString();
        }

        /// <summary>
        /// Deletes license rows whose domain_code matches any given code. An empty list does
        /// nothing, since "in ()" would not parse; a null list throws when Count is read.
        /// </summary>
        public void LicenseImporter_DeleteLicensesByActivationCode(List<String> activationCodes)
        {
            if (activationCodes.Count > 0)
            {
                Dictionary<string, object> pars = new Dictionary<string, object>();
                string inactivationCodes = AddInListParameters(pars, activationCodes, "@code");
                m_DBConnector.ExecuteNonQuery("delete from domainlicenses where domain_code in (" + inactivationCodes + ")", pars);
            }
        }

        /// <summary>
        /// The IDs are integers formatted straight into the SQL, so pars stays empty; e.g. [3, 7]
        /// gives "in (3,7)". A null or empty list does nothing.
        /// </summary>
        public void LicenseImporter_DeleteLicensesByIDs(List<int> ids)
        {
            if (ids != null && ids.Count > 0)
            {
                Dictionary<string, object> pars = new Dictionary<string, object>();
                string sids = string.Join(",", ids.Select<int, string>((x) => x.ToString()).ToArray());
                m_DBConnector.ExecuteNonQuery("delete from domainlicenses where domain_license_id in (" + sids + ")", pars);
            }
        }

        /// <summary>
        /// Same pattern as the license delete above, applied to deactivatedcodes.
        /// </summary>
        public void LicenseImporter_DeleteDeactivatedLicensesByActivationCode(List<String> activationCodes)
        {
            if (activationCodes.Count > 0)
            {
                Dictionary<string, object> pars = new Dictionary<string, object>();
                string inactivationCodes = AddInListParameters(pars, activationCodes, "@code");
                m_DBConnector.ExecuteNonQuery("delete from deactivatedcodes where domain_code in (" + inactivationCodes + ")", pars);
            }
        }

        /// <summary>
        /// Runs as one transaction. It clears existing deactivatedcodes rows for the affected
        /// codes, records each email/code pair as deactivated, then removes the matching
        /// user-domain links. Any failure rolls back every step and rethrows.
        /// </summary>
        public void LicenseImporter_DeactivateLicenses(List<EmailActivationCodeRelationship> licenseDeactivationCodeList)
        {
            try
            {
                m_DBConnector.BeginTransaction();

                // Codes are de-duplicated before the clear step. Rows for a code are cleared even
                // when none of its pairs has an email, and nothing is reinserted for such a code.
                List<string> activationCodes = licenseDeactivationCodeList.Select(x => x.ActivationCode).Distinct().ToList();
                LicenseImporter_DeleteDeactivatedLicensesByActivationCode(activationCodes);

                Dictionary<string, object> pars = new Dictionary<string, object>();
                // Counter for the @emailN/@codeN names. It advances only for pairs with an email,
                // so the names stay dense. This dictionary is separate from the clear step's, so
                // @code0 can be reused.
                int iPair = 0;
                StringBuilder deactivatedCodes = new StringBuilder();
                StringBuilder whereClause = new StringBuilder();
                foreach (EmailActivationCodeRelationship emailActivationCButPair in licenseDeactivationCodeList)
                {
                    if (emailActivationCButPair.Email != null && emailActivationCButPair.Email.Length > 0)
                    {
                        string varEmail = "@email" + iPair.ToString();
                        string varCode = "@code" + iPair.ToString();
                        pars.Add(varEmail, emailActivationCButPair.Email);
                        pars.Add(varCode, emailActivationCButPair.ActivationCode ?? "");
                        ++iPair;

                        if (deactivatedCodes.Length > 0)
                        {
                            deactivatedCodes.Append(',');
                        }
                        // Example with two pairs: values "(@email0,@code0),(@email1,@code1)" and
                        // conditions "(login=@email0 and
                        // userdomainrelationship.domain_code=@code0) or (login=@email1 and ...)".
                        deactivatedCodes.Append("(" + varEmail + "," + varCode + ")");

                        if (whereClause.Length != 0)
                        {
                            whereClause.Append(" or ");
                        }
                        whereClause.Append("(login=" + varEmail + " and userdomainrelationship.domain_code=" + varCode + ")");
                    }
                }

                if (deactivatedCodes.Length > 0)
                {
                    m_DBConnector.ExecuteNonQuery("insert into deactivatedcodes (email,domain_code) values " + deactivatedCodes.ToString(), pars);
                }

                // The text is always built but runs only when at least one pair added a condition;
                // with none, "where )" would not parse.
                StringBuilder delete = new StringBuilder(
                    @"delete from userdomainrelationship where id in 
(
select id from users
inner join userdomainrelationship on
userdomainrelationship.user_id=users.user_id
where " + whereClause.ToString() + ")");
                if (whereClause.Length > 0)
                {
                    m_DBConnector.ExecuteNonQuery(delete.ToString(), pars);
                }

                m_DBConnector.Commit();
            }
            catch (Exception ex)
            {
                // Rolls back before rethrowing so the exception surfaces with the transaction
                // undone; throw; keeps the original stack trace.
                m_DBConnector.Rollback();
                throw;
            }
        }

        //licenseActivationCodeList must not be empty.
        public void LicenseImporter_UpdateLicenses(List<LicenceActivationCodeRelationship> licenseActivationCodeList, Action<List<LicenceActivationCodeRelationship>, DataTable, LicenseToDelete> removeExisting)
        {
            // A null or empty list does nothing, and no transaction is opened.
            if (licenseActivationCodeList != null && licenseActivationCodeList.Count > 0)
            {
                try
                {
                    m_DBConnector.BeginTransaction();

                    // Unlike the other lookups, codes are quoted inline: each is wrapped in single
                    // quotes with embedded quotes doubled, then de-duplicated. For example O'Neil
                    // becomes 'O''Neil'. sJoin combines them into the IN list that
                    // Domain_GetDomainLicenseDetailsList expects.
                    List<string> activationCodesList = licenseActivationCodeList.Select(x => "'" + (x.ActivationCode ?? "").Replace("'", "''") + "'").Distinct().ToList();
                    string activationCodes = activationCodesList.sJoin(',', "", "", "");
                    DataTable dt = Domain_GetDomainLicenseDetailsList(activationCodes);
                    LicenseToDelete toDelete = new LicenseToDelete();
                    // The caller's removeExisting callback reads the new list and the existing
                    // rows in dt and fills toDelete.toBeRemovedList with domain_license_id values.
                    // Those IDs are deleted inside the same transaction.
                    removeExisting(licenseActivationCodeList, dt, toDelete);

                    // Select(x => x) is an identity projection; Distinct drops repeated IDs before
                    // the delete.
                    List<int> tobeRemoved = toDelete.toBeRemovedList.Select(x => x).Distinct().ToList();
                    LicenseImporter_DeleteLicensesByIDs(tobeRemoved);

                    Dictionary<string, object> pars = new Dictionary<string, object>();
                    int iLicense = 0;
                    StringBuilder values = new StringBuilder();
                    // Every entry still in the list after removeExisting ran is inserted; null
                    // codes or licenses become empty strings.
                    foreach (LicenceActivationCodeRelationship emailActivationCButPair in licenseActivationCodeList)
                    {
                        string varCode = "@code" + iLicense.ToString();
                        string varLicense = "@license" + iLicense.ToString();
                        pars.Add(varCode, emailActivationCButPair.ActivationCode ?? "");
                        pars.Add(varLicense, emailActivationCButPair.License ?? "");
                        ++iLicense;

                        if (values.Length > 0)
                        {
                            values.Append(',');
                        }
                        values.Append("(" + varCode + "," + varLicense + ")");
                    }

                    // One multi-row INSERT, e.g. "VALUES (@code0,@license0),(@code1,@license1)"
                    // for two entries, committed together with the deletes.
                    m_DBConnector.ExecuteNonQuery("INSERT INTO domainlicenses( \r\n   domain_code, license) VALUES " + values.ToString(), pars);
                    m_DBConnector.Commit();
                }
                catch (Exception ex)
                {
                    m_DBConnector.Rollback();
                    throw;
                }
            }
        }


        #region Domain licenses

        #region Domain licenses table functions
        /// <summary>
        /// COUNT always returns one row, so no matches give 0 rather than no result, and the method
        /// returns false.
        /// </summary>
        public bool Domain_DomainCodeExists(string sDomainCode)
        {
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("@domain", sDomainCode);
            bool bDeactivated = (int)m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(domain_license_id) FROM domainlicenses WHERE domain_code=@domain", pars) > 0;
            return bDeactivated;
        }

        /// <summary>
        /// sDomainCodes goes into the IN list as-is, so callers must pass comma-separated quoted
        /// literals such as the ones LicenseImporter_UpdateLicenses builds.
        /// </summary>
        public DataTable Domain_GetDomainLicenseDetailsList(string sDomainCodes)
        {
            return m_DBConnector.ExecuteSQL_to_DataTable("SELECT domain_license_id,domain_code,license FROM domainlicenses WHERE domain_code in (" + sDomainCodes + ")", null);
        }

        public DataTable Domain_GetDomainLicenseDetails(string sDomainCode)
        {
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("@domain", sDomainCode);
            return m_DBConnector.ExecuteSQL_to_DataTable("SELECT domain_code,license FROM domainlicenses WHERE domain_code=@domain", pars);
        }

        public DataTable Domain_GetDomainLicenseDetails()
        {
            return m_DBConnector.ExecuteSQL_to_DataTable("SELECT domain_code,license FROM domainlicenses", null);
        }

        public DataTable Domain_GetDomainLicenseDetailsFromADGroups(List<string> groupGUIDs, string sAppID)
        {
            if (groupGUIDs == null || string.IsNullOrEmpty(sAppID))
                return null;

            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("@appID", sAppID);
            StringBuilder strQuery = new StringBuilder(@"select groupdomainrelationship.domain_code,domainlicenses.license from activedirectorygroups 
inner join groupdomainrelationship
on groupdomainrelationship.group_id=activedirectorygroups.group_id
left join domainlicenses
on domainlicenses.domain_code=groupdomainrelationship.domain_code
where guid in (");

            for (int ii = 0; ii < groupGUIDs.Count; ++ii)
            {
                string guid = groupGUIDs[ii];
                string varConditionAdGuid = "@guid" + ii.ToString();
                if (ii > 0)
                    strQuery.Append(',');
                strQuery.Append(varConditionAdGuid);
                pars.Add(varConditionAdGuid, guid);
            }

            strQuery.Append(") and app_id=@appID");

            return m_DBConnector.ExecuteSQL_to_DataTable(strQuery.ToString(), pars);
        }

        /// <summary>
        /// Same join shape as the AD group lookup, but the groups come from the user's own
        /// memberships. The license is returned under the alias domainlicense.
        /// </summary>
        public DataTable Domain_GetDomainLicenseDetailsFromUserGroups(int iUserID, string sAppID)
        {
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("@appID", sAppID);
            pars.Add("@userID", iUserID);

            StringBuilder domain_lic_from_user_group_query = new StringBuilder(
@"select groupdomainrelationship.domain_code,domainlicenses.license as domainlicense from UserGroupRelationship
inner join groupdomainrelationship
on groupdomainrelationship.group_id=UserGroupRelationship.group_id
left join domainlicenses on
domainlicenses.domain_code=groupdomainrelationship.domain_code
where user_id=@userID and app_id=@appID 
"
            );

            return m_DBConnector.ExecuteSQL_to_DataTable(domain_lic_from_user_group_query.ToString(), pars);
        }

        /// <summary>
        /// The email is compared after trimming and lowercasing both sides, so " User@X " matches
        /// "user@x"; the domain code must match exactly.
        /// </summary>
        public bool Domain_DomainCodeIsDeactivated(string sEmail, string sDomainCode)
        {
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("@email", sEmail);
            pars.Add("@domainCode", sDomainCode);

            bool bDeactivated = (int)m_DBConnector.ExecuteSQL_to<int>(
@"
select 
count(email) 
from deactivatedcodes
where 
deactivatedcodes.domain_code = @domainCode 
and trim(lower(deactivatedcodes.email)) = trim(lower(@email))
", pars) > 0;
            return bDeactivated;
        }

        /// <summary>
        /// Sums two counts: user-domain links for this user and code, and deactivatedcodes rows for
        /// this email and code, where the email must match exactly including case. UNION drops
        /// duplicate rows, so counts of 1 and 1 collapse to one row and sum to 1. The result is
        /// still positive, so the true or false answer is unchanged.
        /// </summary>
        public bool Domain_DomainCodeAlreadyApplied(int iUserID, string sEmail, string sDomainCode)
        {
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("@userID", iUserID);
            pars.Add("@email", sEmail);
            pars.Add("@domainCode", sDomainCode);

            bool bDeactivated = (int)m_DBConnector.ExecuteSQL_to<int>(
@"select sum(numUserDeactivated) from
(
select count(user_id) as numUserDeactivated from userdomainrelationship 
where domain_code=@domainCode and user_id=@userID
union
(
select count(email) as numUserDeactivated from deactivatedcodes
where deactivatedcodes.domain_code=@domainCode and deactivatedcodes.email=@email
)
) as a
", pars) > 0;
            return bDeactivated;
        }

        /// <summary>
        /// Same existence query as Domain_DomainCodeExists; true when any license row carries the
        /// code.
        /// </summary>
        public bool Domain_DomainCodeValid(string sDomainCode)
        {
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("@domainCode", sDomainCode);
            bool bDeactivated = (int)m_DBConnector.ExecuteSQL_to<int>(@"SELECT COUNT(domain_license_id) FROM domainlicenses 
WHERE domain_code=@domainCode", pars) > 0;
            return (bDeactivated);
        }
        #endregion

        #region userdomainrelationship

        /// <summary>
        /// Inserts one link row with no existence check; Domain_DomainCodeAlreadyApplied can test
        /// for an existing link beforehand.
        /// </summary>
        public void Domain_InsertUserIntoDomain(int iUserID, string sDomainCode)
        {
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("@userID", iUserID);
            pars.Add("@sDomainCode", sDomainCode);
            m_DBConnector.ExecuteNonQuery(@"INSERT INTO userdomainrelationship (user_id,domain_code) VALUES
            (@userID, @sDomainCode)", pars);
        }

        /// <summary>
        /// The inner join leaves out links whose code has no license row.
        /// </summary>
        public DataTable Users_GetDomainLicensesByUser(int iUserID)
        {
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("@userID", iUserID);
            return m_DBConnector.ExecuteSQL_to_DataTable(@"select domainlicenses.license as domainlicense
from userdomainrelationship
inner join domainlicenses
on domainlicenses.domain_code=userdomainrelationship.domain_code
where userdomainrelationship.user_id=@userID", pars);
        }

        public DataTable Users_GetDomainLicenses()
        {
            return m_DBConnector.ExecuteSQL_to_DataTable(@"select domainlicenses.domain_code,domainlicenses.license as domainlicense
from domainlicenses", null);
        }

        /// <summary>
        /// limit 1 has no ORDER BY, so the server chooses which row comes back. Returns null when
        /// the table is empty.
        /// </summary>
        public DataRow Users_GetFirstDomainLicense()
        {
            DataTable dt = m_DBConnector.ExecuteSQL_to_DataTable(@"select domain_code,license as domainlicense from domainlicenses limit 1", null);
            if (dt != null && dt.Rows != null && dt.Rows.Count > 0)
            {
                return dt.Rows[0];
            }

            return null;
        }
        #endregion

        /// <summary>
        /// Returns the ftpsettings and maxfilesize columns for the code through the connector's
        /// single-row call.
        /// </summary>
        public DataRow Domain_GetFTPSettingsFromDomainCode(string sDomainCode)
        {
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("@domain", sDomainCode);
            return m_DBConnector.ExecuteSQL_to_DataRow("SELECT ftpsettings, maxfilesize FROM domainftpsettings WHERE domain_code=@domain"
            , pars);
        }
        #endregion

        #region PLIC Licenses
        /// This function imports the PLIC License from the <Path>\<iPlicListImporter.exe>
        public int Domain_ImportPLICLicenses(string sExePath, string sExecutable)
        {
            // The server-side function CallImportPLIC receives the path and executable name and
            // does the import; its integer result is returned unchanged.
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("@Path", sExePath);
            pars.Add("@Executable", sExecutable);
            int result = m_DBConnector.ExecuteSQL_to<int>("select CallImportPLIC(\r\n" +
                "@Path,@Executable)", pars);
            return result;
        }
        #endregion
        #endregion

        #region GENERALMESSAGE

        public bool GeneralMessages_GeneralMessageExists(int iMessageID)
        {
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("@iMessageID", iMessageID);
            bool bExist = m_DBConnector.ExecuteSQL_to<int>("SELECT COUNT(message_id) FROM GeneralMessages WHERE message_id=@iMessageID", pars) > 0;
            return bExist;
        }

        /// <summary>
        /// Adds the counts from GeneralMessages and Messages for the same folder_location, leaving
        /// out rows whose message_id equals iMessageID in either table. Example: one other general
        /// message and no regular message using the location give 1, so the result is true.
        /// </summary>
        public bool GeneralMessages_FTPUploadedLocationExistsInAnotherMessage(int iMessageID, string sFTPUploadedLocation)
        {
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("@iMessageID", iMessageID);
            pars.Add("@FTPUploadedLocation", sFTPUploadedLocation);
            bool bExist = m_DBConnector.ExecuteSQL_to<int>(@"select (SELECT COUNT(message_id) FROM GeneralMessages WHERE folder_location=@FTPUploadedLocation
and message_id != @iMessageID)
+
(SELECT COUNT(message_id) FROM Messages WHERE folder_location=@FTPUploadedLocation
and message_id != @iMessageID)
", pars) > 0;
            return bExist;
        }

        /// <summary>
        /// sSentTime must be month-day-year followed by HH:MM:SS in 24-hour time, which
        /// TO_TIMESTAMP parses on the server. message_id is written back with its own value.
        /// </summary>
        public void GeneralMessages_UpdateGeneralMessage(int iMessageID, string sMessageText, int iSenderID, string sSentTime)
        {
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("@messageID", iMessageID);
            pars.Add("@messageText", sMessageText);
            pars.Add("@senderID", iSenderID);
            pars.Add("@sentTime", sSentTime);

            m_DBConnector.ExecuteNonQuery(@"UPDATE GeneralMessages set message_id=@messageID, 
message_text=@messageText, 
sender_id=@senderID, sent_time=TO_TIMESTAMP(@sentTime,'MM-dd-yyyy HH24:MI:SS') where message_id=@messageId", pars);
        }

        /// <summary>
        /// The server function insert_general_message does the insert. The returned row carries the
        /// new mess_id and its timestamp ts, and iMessageSource defaults to 0.
        /// </summary>
        public DataRow GeneralMessages_InsertGeneralMessage(string sMessageText, int iSenderID, int iProjectID, int iMessageSource = 0)
        {
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("@messageText", sMessageText);
            pars.Add("@senderID", iSenderID);
            pars.Add("@projectID", iProjectID);
            pars.Add("@messageSource", iMessageSource);

            return m_DBConnector.ExecuteSQL_to_DataRow(@"select mess_id, ts from insert_general_message(@messageText, @senderID, @projectID, @messageSource)"
                    , pars);
        }

        /// <summary>
        /// Returns the project's messages that this user sent, plus those they received with
        /// message_received true. They come oldest first, with message_id breaking ties, and the
        /// thumbnail is encoded as base64 text.
        /// </summary>
        public DataTable GeneralMessages_GetGeneralMessages(int iSenderID, int iProjectID)
        {
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("@senderID", iSenderID);
            pars.Add("@projectID", iProjectID);

            return m_DBConnector.ExecuteSQL_to_DataTable(@"
    SELECT 
        m.message_id,
        m.status_id,
        m.message_text,
        m.sender_id,
        m.sent_time,
        m.project_id,
        m.attachment_type,
        m.filename,
        m.attachment_properties,
        ENCODE(m.attachment_thumbnail, 'base64') AS attachment_thumbnail,
        m.folder_location,
        m.attachment_downloaded_path,
        u.first_name,
        u.last_name,
        u.login
    FROM GeneralMessages m
    INNER JOIN users u 
        ON u.user_id = m.sender_id
    WHERE 
        m.project_id = :projectID
        AND (
            m.sender_id = :senderID 
            OR EXISTS (SELECT 1 FROM GeneralReceivedMessages r WHERE r.message_id = m.message_id AND r.receiver_id = :senderID AND r.message_received = TRUE)
        )
    ORDER BY m.sent_time, m.message_id;", pars);
        }

        /// Deleting this particular message from table - GeneralMessages
        public void GeneralMessages_DeleteMessage(int iMessageID)
        {
            // Deletes the GeneralMessages row with that ID; this statement touches no other table.
            Dictionary<string, object> pars = new Dictionary<string, object>();
            pars.Add("@messageID", iMessageID);
            m_DBConnector.ExecuteNonQuery("delete from GeneralMessages where message_id=@messageID", pars);
        }

        #endregion
    }
}
