/*
 * Imports license data into the Iris PostgreSQL database in two guarded stages. Import first
 * checks that the source directory exists and creates the destination directory if needed. It then
 * opens a database with the shared ConnectionManager credentials and hands the activation-code
 * list and removal callback to LicenseImporter_UpdateLicenses. Each stage stops at its first
 * failure and returns an ImportLicenseResult with an error code and message. Success is set only
 * after both stages finish without an exception.
 */
using IrisDB;
using IrisWebServerLibrary.Database;
using IrisWebServerLibrary.Generic;
using IXVELIO.ProgramPattern;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;

namespace IrisWebServerLibrary.License
{
    public class ImportLicense
    {
        #region Public classes
        public class ImportLicenseResult : LogicResult
        {
            /// <summary>
            /// Set only on failure. On success the code keeps its default, the first member, and
            /// should be ignored.
            /// </summary>
            public enum eErrorCode
            {
                CANNOT_CREATE_DEST_DIR,
                SOURCE_DIR_NOT_EXISTS,
                FAIL_TO_GET_DB_CREDENTIALS,
                FAILED_TO_IMPORT_LICENSE,
                FAILED_TO_MOVE_FILE,
            }

            public eErrorCode ErrorCode { get; set; }

            public LogicResult NotificationEmailSentResult { get; set; }

            public ImportLicenseResult() : base()
            {
                NotificationEmailSentResult = new LogicResult();
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Import an Iris license into target server
        /// </summary>
        /// <param name="sSourceLocation">directory containing licence file to be imported</param>
        /// <param name="sDestLocation">directory to move the licence files to after import</param>
        /// <param name="sServerID">server id</param>
        /// <param name="licenseActivationCodeList">relationship between licenses and activation codes</param>
        /// <param name="removeExisting">optional method to remove uploaded licenses from database</param>
        /// <returns>error message if there is one</returns>
        public static ImportLicenseResult Import(string sSourceLocation, string sDestLocation, string sServerID, List<LicenceActivationCodeRelationship> licenseActivationCodeList, Action<List<LicenceActivationCodeRelationship>, DataTable, LicenseToDelete> removeExisting)
        {
            ImportLicenseResult r = new ImportLicenseResult();
            
            // Both directory steps share this try, so any exception here, such as access denied
            // while creating the directory, is reported as CANNOT_CREATE_DEST_DIR.
            try
            {
           
                ///
                ///We check that destination path is valid for file moving after import is complete
                ///
                if (!Directory.Exists(sSourceLocation))
                {
                    // A missing source directory returns before any directory is created or the
                    // database is touched.
                    r.ErrorCode = ImportLicenseResult.eErrorCode.SOURCE_DIR_NOT_EXISTS;
                    r.ErrMsgs.Add("The license directory " + sSourceLocation + " does not exist");
                    return r;
                }
                if (!Directory.Exists(sDestLocation))
                {
                    // CreateDirectory also creates any missing parent directories, so a nested
                    // path works in one call.
                    Directory.CreateDirectory(sDestLocation);
                }
            }
            catch (Exception)
            {
                r.ErrorCode = ImportLicenseResult.eErrorCode.CANNOT_CREATE_DEST_DIR;
                r.ErrMsgs.Add("Cannot create directory " + sDestLocation + " to store imported license files"); 
                return r;
            }

            ///
            ///Read in specified licensing data and insert them into the relevant tables.
            ///
            ///
            try
            {
                var credentials = ConnectionManager.Instance.credentials;
                // The credentials property has a public setter, so this guards against it having
                // been set to null after startup.
                if (credentials == null)
                {
                    r.ErrorCode = ImportLicenseResult.eErrorCode.FAIL_TO_GET_DB_CREDENTIALS;
                    r.ErrMsgs.Add("Could not get database credentials");
                    return r;
                }

                cPostGresDatabase db = new cPostGresDatabase(credentials.Host, credentials.Port.ToString(), credentials.UserName, credentials.Password, false, false);

                // The list and the removeExisting callback are passed through unchanged. Any
                // exception from the import becomes FAILED_TO_IMPORT_LICENSE with its message.
                db.LicenseImporter_UpdateLicenses(licenseActivationCodeList, removeExisting);
                        
            }
            catch (Exception ex)
            {
                r.ErrorCode = ImportLicenseResult.eErrorCode.FAILED_TO_IMPORT_LICENSE;
                r.ErrMsgs.Add("Failed to import license. Error is " + ex.Message);
                return r;
            }

            r.Success = true;

            return r;
        }

        #endregion

    }

}
