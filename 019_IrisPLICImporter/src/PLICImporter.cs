/*
 * Imports license files from a source folder into the license database and then files them away.
 * It reads the database credentials from the shared ConnectionManager singleton and asks the
 * database which server IDs may access licenses. LicenseGenerator then reads the folder into
 * DomainLicense objects, which become activation-code and license pairs handed to
 * ImportLicense.Import, with removeExisting passed as a callback. When the import succeeds, the
 * license files it read are moved into the destination folder and the files it skipped go to a
 * FailedImports subfolder. Failures come back as an ImportLicenseResult carrying an ErrorCode and
 * messages.
 */
using IrisDB;
using IrisLicenseGenerator;
using IrisWebServerFromDotNetUtil.Code.License;
using IrisWebServerLibrary.Database;
using IrisWebServerLibrary.License;
using static IrisWebServerLibrary.License.ImportLicense;
using IXVELIO.ProgramPattern;
using System;
using System.Collections.Generic;
using System.IO;

namespace IrisPLICImporter
{
    public class PLICImporter
    {
        public PLICImporter() { }

        /// <summary>
        /// Returns early with an error code when the credentials or the folders fail. Otherwise it
        /// returns the result of Import, which is set to unsuccessful if any later file move
        /// throws.
        /// </summary>
        public static ImportLicenseResult ImportPLICFile(
            string sCustomerID, 
            string sSourceLocation, 
            string sDestLocation)
        {
            ImportLicenseResult retResult = new ImportLicenseResult();

            // Setup databse credentials
            var serverIDs = new List<string>();
            try
            {
                Credentials credentials = Singleton<ConnectionManager>.Instance.credentials;
                if (credentials == null)
                {
                    retResult.ErrorCode = ImportLicenseResult.eErrorCode.FAIL_TO_GET_DB_CREDENTIALS;
                    retResult.ErrMsgs.Add("Could not get database credentials");
                    return retResult;
                }

                var db = new cPostGresDatabase(credentials.Host, credentials.Port.ToString(), credentials.UserName, credentials.Password, false, false);
                // A null answer leaves serverIDs empty, and the import still goes ahead with that
                // empty list.
                var servers = db.MultiServer_GetServerIDs_CouldAccessLicense();
                if (servers != null)
                {
                    serverIDs.AddRange(servers);
                }
            }
            catch (Exception e)
            {
                // Any exception while connecting or querying is reported with the same code as
                // missing credentials.
                retResult.ErrorCode = ImportLicenseResult.eErrorCode.FAIL_TO_GET_DB_CREDENTIALS;
                retResult.ErrMsgs.Add("Could not get database credentials");
                return retResult;
            }

            // Setup failed import directory
            var failedImportDir = Path.Combine(sDestLocation, "FailedImports");
            try
            {
                // The source check comes before the FailedImports folder is created, so nothing is
                // created on disk when the source folder is missing.
                if (!Directory.Exists(sSourceLocation))
                {
                    retResult.ErrorCode = ImportLicenseResult.eErrorCode.SOURCE_DIR_NOT_EXISTS;
                    retResult.ErrMsgs.Add("The license directory " + sSourceLocation + " does not exist");
                    return retResult;
                }

                // FailedImports sits under the destination folder. Any exception from these checks
                // or from creating the folder is reported as CANNOT_CREATE_DEST_DIR.
                if (!Directory.Exists(failedImportDir))
                {
                    Directory.CreateDirectory(failedImportDir);
                }
            }
            catch (Exception e)
            {
                retResult.ErrorCode = ImportLicenseResult.eErrorCode.CANNOT_CREATE_DEST_DIR;
                retResult.ErrMsgs.Add("Cannot create directory " + failedImportDir + " to store imported license files");
                return retResult;
            }

            ServerIDManager.GetServerID();

            // Files that were skipped while reading the licenses
            List<string> pIgnoredFiles = null;

            // Read the license files and obtain the contained license 
            List<DomainLicense> domainLicenses = LicenseGenerator.GetServerLicenseFromFolder(
                sSourceLocation,
                ServerIDManager.GetServerID(),
                serverIDs,
                ref pIgnoredFiles,
                null);

            // Convert the DomainLicense to LicenceActivationCodeRelationship for license importing
            List<LicenceActivationCodeRelationship> licenseActivationCodeList = new List<LicenceActivationCodeRelationship>();
            // Each DomainLicense becomes one pair, with domainCode as the activation code and the
            // license details as the license text.
            foreach (DomainLicense domainLicense in domainLicenses)
            {
                LicenceActivationCodeRelationship licenceRelation = new LicenceActivationCodeRelationship();
                licenceRelation.ActivationCode = domainLicense.domainCode;
                licenceRelation.License = domainLicense.domainLicenseDetails;
                licenseActivationCodeList.Add(licenceRelation);
            }

            // do import
            ImportLicenseResult result = IrisWebServerLibrary.License.ImportLicense.Import(
                sSourceLocation, 
                sDestLocation, 
                ServerIDManager.GetServerID(), 
                licenseActivationCodeList,
                removeExisting);

            // clean up the src folder 
            if (result.Success)
            {
                // Files are moved only when the import reported success; if it failed, every file
                // stays in the source folder.
                foreach (var domainLicense in domainLicenses)
                {
                    // Licenses that have no backing file path are skipped.
                    if (domainLicense.licenseFile != null)
                    {
                        try
                        {
                            // The file keeps its name. For example, source/a.lic goes to
                            // dest/a.lic, and any file already at that path is deleted first so
                            // that Move does not fail on it.
                            string destPath = Path.Combine(sDestLocation, Path.GetFileName(domainLicense.licenseFile));
                            if (File.Exists(destPath))
                            {
                                File.Delete(destPath);
                            }
                            File.Move(domainLicense.licenseFile, destPath);
                        }
                        catch (Exception e)
                        {
                            // A failed move does not stop the loop, so later files are still
                            // moved. It sets Success to false even though the licenses were
                            // already imported, and it adds one message for each failure.
                            result.ErrorCode = ImportLicenseResult.eErrorCode.FAILED_TO_MOVE_FILE;
                            result.ErrMsgs.Add("Could not move imported files to the imported folder");
                            result.Success = false;
                        }
                    }
                }

                // pIgnoredFiles is filled by the folder reader through the ref argument and may
                // still be null here.
                if (pIgnoredFiles != null)
                {
                    foreach (var pIgnoredFile in pIgnoredFiles)
                    {
                        try
                        {
                            string destPath = Path.Combine(failedImportDir, Path.GetFileName(pIgnoredFile));
                            if (File.Exists(destPath))
                            {
                                File.Delete(destPath);
                            }
                            File.Move(pIgnoredFile, destPath);
                        }
                        catch (Exception e)
                        {
                            result.ErrorCode = ImportLicenseResult.eErrorCode.FAILED_TO_MOVE_FILE;
                            result.ErrMsgs.Add("Could not move imported files to the imported folder");
                            result.Success = false;
                        }
                    }
                }
            }


            return result;
        }

        /// <summary>
        /// Called back with the existing license rows. Each row is compared with every incoming
        /// license on AppID, ActivationCode and Version. Every match adds that row's
        /// domain_license_id to toBeRemoved, so a row matched by two incoming licenses is added
        /// twice. A null table adds nothing.
        /// </summary>
        public static void removeExisting(List<LicenceActivationCodeRelationship> licenseActivationCodeList, System.Data.DataTable dt, LicenseToDelete toBeRemoved)
        {
            if (dt != null)
            {
                foreach (System.Data.DataRow row in dt.Rows)
                {
                    if (row["license"] != DBNull.Value)
                    {
                        string license = row["license"].ToString();
                        int licId = System.Convert.ToInt32(row["domain_license_id"]);
                        if (license != null)
                        {
                            LicenseData existingLicenseData = LicenseGenerator.ParseLicenseData(license, true);
                            foreach (var licenseActivationCode in licenseActivationCodeList)
                            {
                                // Each incoming license is parsed again for every existing row, so
                                // the work grows as rows times incoming licenses.
                                LicenseData newLicenseData = LicenseGenerator.ParseLicenseData(licenseActivationCode.License, true);
                                // They are the same license so there is a license already with the same activation code (need to delete existing with the same activation code)
                                if (existingLicenseData.AppID == newLicenseData.AppID
                                        && existingLicenseData.ActivationCode == newLicenseData.ActivationCode
                                        && existingLicenseData.Version == newLicenseData.Version)
                                {
                                    toBeRemoved.toBeRemovedList.Add(licId);
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
