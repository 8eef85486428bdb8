/*
 * Builds, encrypts, decrypts and checks license strings whose fields are joined by a
 * double-backslash separator. Personal licenses carry email, start, end, major version and
 * optional features. Domain licenses carry start, end, user count and activation code, then
 * optional version, app ID, features and JSON extended options. Domain licenses come from .plic
 * files or from callers, are parsed into LicenseData and checked into LicenseDetails2, then
 * ProcessLicenseDetails merges them into one date range, user total and feature list, which
 * ProcessLicenses re-encrypts as a personal license. Generators return null unless the caller's
 * key equals the access key constant, and two shared StringCrypt instances split new and older
 * domain licenses.
 */
using System;
using System.Collections.Generic;
using IXVELIO.Security;
using IXVELIO.Security.Cryptography;
using IXVELIO.Util;

using System.IO;
using Newtonsoft.Json;
using System.Linq;
using System.Globalization;
using IXVELIO.DataTypeHandle;

namespace IrisLicenseGenerator
{   
    /// <summary>
    /// Pairs a domain license's activation code with its still-encrypted text and the file it came
    /// from; ProcessLicenseDetails drops the entry when domainCode differs from the code inside the
    /// decrypted license.
    /// </summary>
    public class DomainLicense
    {
        public string domainCode { get; set; }
        public string domainLicenseDetails { get; set; }
        public string licenseFile { get; set; }
    }

    public class LicenseGenerator
    {
        /// <summary>
        /// Used only by the deactivation-key pair; license strings and deactivation strings use
        /// decryptKey instead.
        /// </summary>
        private static string sDeactivateCryptKey = "<DEACTIVATE_CRYPT_KEY>";
        private static string sLicenseDecryptCryptKey = "<LICENSE_CRYPT_KEY>";
        /// <summary>
        /// Shared instance that encrypts personal licenses, deactivation strings and domain
        /// licenses of major version 8 or later, and decrypts everything except older domain
        /// licenses.
        /// </summary>
        private static StringCrypt decryptKey = new StringCrypt(sLicenseDecryptCryptKey);
        /// <summary>
        /// Parameterless instance used for domain licenses below major version 8 and for the
        /// fallback in DecryptOldDomainLicense.
        /// </summary>
        private static StringCrypt oldDecryptKey = new StringCrypt();

        /// <summary>
        /// Each Generate method that takes a key compares it to this constant by exact string
        /// equality and returns null on mismatch; ProcessLicenses returns null before doing any
        /// work.
        /// </summary>
        private const string sAccessKey = "<ACCESS_KEY>";

        /// <summary>
        /// Major version assumed for three-field personal licenses, which carry no version field.
        /// </summary>
        private const string sOldLicMajorVersion = "2";

        /// <summary>
        /// Feature token that makes ProcessLicenses set bCurio; the match is exact and
        /// case-sensitive.
        /// </summary>
        private const string sCurioFeature = "CURIO";

        /// <summary>
        /// The trailing UTC text is matched literally by the format string, so the parsed value has
        /// unspecified Kind rather than UTC Kind.
        /// </summary>
        public static DateTime MAX_DATETIME = DateTime.ParseExact("01-01-9999 00:00 UTC", "MM-dd-yyyy HH:mm UTC", CultureInfo.InvariantCulture);

        public enum eLicenseType { TRIAL = 0, PURCHASED = 1, DEACTIVATED = 2 };

        /// <summary>
        /// Search pattern passed to Directory.GetFiles in GetServerLicenseFromFolder.
        /// </summary>
        private const string sPLICExt = "*.plic";

        /// <summary>
        /// Every date field is written and parsed with this invariant-culture format, so seconds
        /// and milliseconds are lost once a date goes through a license string.
        /// </summary>
        public const string sDateFormat = "MM-dd-yyyy HH:mm";

        // a string used to generate a deactivation key to return to the license server
        public static string GenerateDeactivationKey(string sEmail)
        {
            // A fresh instance per call with the deactivation key; DecryptDeactivationKey must use
            // the same key to get the email back.
            StringCrypt sc = new StringCrypt(sDeactivateCryptKey);
            return sc.Encrypt(sEmail);
        }

        public static string DecryptDeactivationKey(string sEncryptedLicense)
        {
            StringCrypt sc = new StringCrypt(sDeactivateCryptKey);
            return sc.Decrypt(sEncryptedLicense);
        }

        /// <summary>
        /// Issues a license over the widest DateTime range, which DaysTillLicenseExpiry recognises
        /// by its minimum start and reports as 0 days; returns null unless sKey matches the access
        /// key.
        /// </summary>
        public static string GenerateEmptyLicense(string sEmail, string sKey, Version IrisVersion)
        {
            DateTime dtUTCStart = DateTime.MinValue;
            DateTime dtUTCEnd = DateTime.MaxValue;

            return GenerateLicense(sEmail, dtUTCStart.ToUniversalTime(), dtUTCEnd.ToUniversalTime(), sKey, IrisVersion);
        }

        /// <summary>
        /// Produces email\\start\\end\\major, e.g. app version 9.2 writes 9 as the fourth field,
        /// which ParseLicense reads as the version; no field may itself contain the separator, or
        /// every later field shifts.
        /// </summary>
        public static string GenerateLicense(string sEmail, DateTime dtStartDate, DateTime dtEndDate, string sKey, Version IrisVersion)
        {
            if (sKey == sAccessKey)
            {
                // Create a string to encrypt.
                string sLicense = sEmail + "\\\\" + dtStartDate.ToString(sDateFormat, CultureInfo.InvariantCulture) + "\\\\" + dtEndDate.ToString(sDateFormat, CultureInfo.InvariantCulture) + "\\\\" + IrisVersion.Major.ToString();

                // create encryption key string
                return decryptKey.Encrypt(sLicense);
            }

            return null;
        }

        /// <summary>
        /// Same as the four-field overload plus a fifth features field, normally
        /// semicolon-separated; an empty or null sFeatures still writes the separator, giving a
        /// five-field license that ParseLicense reads as having no features.
        /// </summary>
        public static string GenerateLicense(string sEmail, DateTime dtStartDate, DateTime dtEndDate, string sKey, Version IrisVersion, string sFeatures)
        {
            if (sKey == sAccessKey)
            {
                // Create a string to encrypt.
                string sLicense = sEmail + "\\\\" + dtStartDate.ToString(sDateFormat, CultureInfo.InvariantCulture) + "\\\\" + dtEndDate.ToString(sDateFormat, CultureInfo.InvariantCulture) + "\\\\" + IrisVersion.Major.ToString() + "\\\\" + sFeatures;

                // create encryption key string
                return decryptKey.Encrypt(sLicense);
            }

            return null;
        }

        /// <summary>
        /// Produces email\\code encrypted with the license key, which ValidDeactivationString
        /// splits back into exactly two fields after decryption; unlike the license generators it
        /// needs no access key.
        /// </summary>
        public static string GenerateDeactivationString(string sEmail, string sActivationCode)
        {
            string sLicense = sEmail + "\\\\" + sActivationCode;

            // create encryption key string
            return decryptKey.Encrypt(sLicense);
        }

        public static string GenerateDomainLicense(DateTime dtStartDate, DateTime dtEndDate, int iNumConcurrentUsers, string sActivationCode, string sVersion, string sAppID, string sFeatures, ExtendedLicenseOptions extendedOptions = null)
        {
            string sLicense = dtStartDate.ToString(sDateFormat, CultureInfo.InvariantCulture) + "\\\\" + dtEndDate.ToString(sDateFormat, CultureInfo.InvariantCulture) + "\\\\" + iNumConcurrentUsers.ToString() + "\\\\" + sActivationCode;
            int majorVersion = 0;
            if (!string.IsNullOrEmpty(sVersion))
            {
                // The version is written only when it parses as a whole integer above 2: "9" is
                // written and selects the new key, "7" is written and keeps the old key, while "2"
                // or "8.1" leave majorVersion at 2 or 0 and are not written, though app ID and
                // features are still appended.
                if (int.TryParse(sVersion.Trim(), out majorVersion) && majorVersion > 2)
                {
                    //Invalid version number schemes means license server not up to date.
                    sLicense += "\\\\" + sVersion;
                }

                // When the app ID is empty it gets no field at all, so the fields after it move up
                // one position.
                if (!StringExtensions.IsNullOrEmpty(sAppID, true))
                {
                    sLicense += "\\\\" + sAppID;
                }

                string sFeaturesTemp = sFeatures;
                if (sFeatures != null)
                {
                       sFeaturesTemp = sFeatures.Trim();
                }

                // A blank feature list becomes a single space so the field is never empty text;
                // ParseLicenseData trims that space away and leaves FeaturesList null.
                if (string.IsNullOrEmpty(sFeaturesTemp))
                {
                    sFeaturesTemp = " ";
                }

                sLicense += "\\\\" + sFeaturesTemp;

                string sExtendedOptions = null;
                if (extendedOptions != null)
                {
                    // If serialization throws, sExtendedOptions stays null and concatenation
                    // appends only the separator, leaving an empty last field.
                    try
                    {
                        sExtendedOptions = JsonConvert.SerializeObject(extendedOptions);
                    }
                    catch (Exception)
                    {

                    }
                    sLicense += "\\\\" + sExtendedOptions;
                }
            }

            string sEncrypted = null;
            // Only an integer version of 8 or more selects the new key; a missing, small or dotted
            // version uses the parameterless instance, and ParseLicenseData tries that key only
            // when bForServer is set.
            if (majorVersion >= 8)
            {
                sEncrypted = decryptKey.Encrypt(sLicense);
            }
            else
            {
                sEncrypted = oldDecryptKey.Encrypt(sLicense);
            }

            return sEncrypted;
        }

        /// <summary>
        /// Returns null for null or empty input or when decryption yields null, otherwise the
        /// decrypted text as is.
        /// </summary>
        public static string DecryptTrialLicense(string sEncryptedLicense)
        {
            if (sEncryptedLicense == null || sEncryptedLicense == "")
            {
                return null;
            }

            string sDecryptedString = decryptKey.Decrypt(sEncryptedLicense);

            if (sDecryptedString == null)
            {
                return null;
            }

            return sDecryptedString;
        }

        /// <summary>
        /// Uses the same key as DecryptTrialLicense, so domain licenses below major 8 need
        /// DecryptOldDomainLicense.
        /// </summary>
        public static string DecryptDomainLicense(string sEncryptedLicense)
        {
            if (sEncryptedLicense == null || sEncryptedLicense == "")
            {
                return null;
            }

            string sDecryptedString = decryptKey.Decrypt(sEncryptedLicense);

            if (sDecryptedString == null)
            {
                return null;
            }

            return sDecryptedString;
        }

        // Version 7 licenses are not usually decryptable as version 8 changed the encryption VaultKeys used. However, we can decrypt the v7
        // licenses on the license server, so that we can return to the client upgraded licenses.
        public static string DecryptOldDomainLicense(string sEncryptedLicense)
        {
            if (sEncryptedLicense == null || sEncryptedLicense == "")
            {
                return null;
            }

            // ParseLicenseData calls this only for server-side parsing, after the current key
            // yields nothing.
            string sDecryptedString = oldDecryptKey.Decrypt(sEncryptedLicense);

            if (sDecryptedString == null)
            {
                return null;
            }

            return sDecryptedString;
        }

        /// <summary>
        /// Sums the character codes of the deactivation key and of the email in the decrypted
        /// license and joins both sums as decimal text, e.g. sums 1234 and 567 give "1234567"; with
        /// no readable email the second sum is 0, giving "12340".
        /// </summary>
        public static string GenerateDeactivationCode(string sDeactivationKey, string sEncryptedLicense)
        {
            ulong ulSumDeact = 0;
            foreach (char deact in sDeactivationKey)
            {
                // Convert.ToByte throws OverflowException for characters above 255, so such input
                // fails here rather than being summed.
                ulSumDeact += Convert.ToByte(deact);
            }

            string sDecryptedTrialLicense = DecryptTrialLicense(sEncryptedLicense);
            // GetEmailFromLicense accepts only four-field licenses, so a license that carries a
            // features field adds nothing to the email sum.
            string sEmail = GetEmailFromLicense(sDecryptedTrialLicense);
            ulong ulSumLic = 0;
            if (sEmail != null)
            {
                foreach (char e in sEmail)
                {
                    ulSumLic += Convert.ToByte(e);
                }
            }

            return ulSumDeact.ToString() + ulSumLic.ToString();
        }


        /// <summary>
        /// Returns the email trimmed and lower-cased, or null when the text is null, does not split
        /// into exactly four fields, or the email fails validation; the literal superuser skips
        /// validation.
        /// </summary>
        public static string GetEmailFromLicense(string sDecryptedLicense)
        {
            if (sDecryptedLicense == null)
            {
                return null;
            }

            // StringSplitOptions.None keeps empty fields, so a trailing separator still counts as
            // a field.
            string[] license = sDecryptedLicense.Split(new string[] { "\\\\" }, StringSplitOptions.None);

            // There should be 4 items: email\\startdate\\enddate\\major version.
            if (license.Length == 4)
            {
                if (license[0].ToLower() != "superuser")
                {
                    // Is this email valid
                    if (!IXVELIO.Util.Email.IsValidEmail(license[0].ToLower()))
                    {
                        return null;
                    }
                }

                return license[0].ToLower().Trim();
            }

            return null;
        }

        /// <summary>
        /// Parses field 1 of a four-field license with DateTimeStyles.None, so the result has
        /// unspecified Kind; any other field count or a bad date gives null.
        /// </summary>
        public static DateTime? GetStartDateFromLicense(string sDecryptedLicense)
        {
            if (sDecryptedLicense == null)
            {
                return null;
            }

            string[] license = sDecryptedLicense.Split(new string[] { "\\\\" }, StringSplitOptions.None);


            // There should be 4 items: email\\startdate\\enddate\\major version.
            if (license.Length == 4)
            {
                DateTime dtUTCStart;
                if (!DateTime.TryParseExact(license[1], sDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtUTCStart))
                {
                    return null;
                }

                return dtUTCStart;
            }

            return null;
        }

        /// <summary>
        /// Active means started and not expired; a null argument fails LicenseStarted and so is
        /// never active.
        /// </summary>
        public static bool LicenseActive(LicenseDetails licenseDetails)
        {
            if (!LicenseExpired(licenseDetails) && LicenseStarted(licenseDetails))
            {
                return true;
            }
            return false;
        }

        public static bool LicenseActive(LicenseData licenseDetails)
        {
            if (!LicenseExpired(licenseDetails) && LicenseStarted(licenseDetails))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Compares in local time: ToLocalTime converts a UTC-kind value and treats an
        /// unspecified-kind value as UTC first; a start exactly equal to now counts as not yet
        /// started.
        /// </summary>
        public static bool LicenseStarted(LicenseData licDetails)
        {
            if (licDetails != null)
            {
                return licDetails.StartDateUTC.ToLocalTime() < DateTime.Now;
            }
            return false;
        }

        /// <summary>
        /// Expired only strictly after the end; a null argument reports not expired, and
        /// LicenseActive still rejects it through LicenseStarted.
        /// </summary>
        public static bool LicenseExpired(LicenseData licDetails)
        {
            if (licDetails != null)
            {
                return DateTime.Now > licDetails.EndDateUTC.ToLocalTime();
            }
            return false;
        }

        /// <summary>
        /// Domain versions of LicenseStarted and LicenseExpired, with the same strict comparisons
        /// and null handling.
        /// </summary>
        public static bool DomainLicenseStarted(LicenseDetails2 licDetails)
        {
            if (licDetails != null)
            {
                return licDetails.dtUTCStartDate.ToLocalTime() < DateTime.Now;
            }
            return false;
        }

        public static bool DomainLicenseExpired(LicenseDetails2 licDetails)
        {
            if (licDetails != null)
            {
                return DateTime.Now > licDetails.dtUTCEndDate.ToLocalTime();
            }
            return false;
        }

        public static bool DomainLicenseActive(LicenseDetails2 licenseDetails)
        {
            if (!DomainLicenseExpired(licenseDetails) && DomainLicenseStarted(licenseDetails))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Collects the .plic licenses in sDirectory that belong to currentServerID and, when
        /// sCustomerID is given, carry that activation code; every other file, including unreadable
        /// licenses, goes to invalidFiles, which is always replaced with a new list.
        /// </summary>
        public static List<DomainLicense> GetServerLicenseFromFolder(string sDirectory, string currentServerID, List<string> alternativeServerIDs, ref List<string> invalidFiles, string sCustomerID = null)
        {
            string[] sFiles = null;
            var licenses = new List<DomainLicense>();

            invalidFiles = new List<string>();
            try
            {
                // A missing or inaccessible directory is swallowed and yields an empty result;
                // exceptions from opening a single file in ProcessPLICFile are not caught here.
                sFiles = Directory.GetFiles(sDirectory, sPLICExt);
            }
            catch (Exception)
            {

            }

            if (sFiles != null)
            {
                foreach (string sFile in sFiles)
                {
                    string sEncryptedLicense = null;
                    LicenseDetails2 licDetails = ProcessPLICFile(sFile, ref sEncryptedLicense);
                    // The accepted server IDs are the alternatives plus the license's own embedded
                    // ID, rebuilt per file so one file's ID never carries into the next.
                    var alternativeServerIDList = new List<string>();
                    if (alternativeServerIDs != null)
                    {
                        alternativeServerIDList.AddRange(alternativeServerIDs);
                    }
                    if (licDetails != null)
                    {
                        alternativeServerIDList.Add(licDetails.serverID);
                    }
                    if (licDetails != null && alternativeServerIDList.Contains(currentServerID))
                    {
                        // A null sCustomerID accepts any activation code; otherwise the codes must
                        // match exactly.
                        if (sCustomerID == null || licDetails.ActivationCode == sCustomerID)
                        {
                            // continue skips the invalidFiles add below, so each file ends up in
                            // exactly one of the two lists.
                            licenses.Add(new DomainLicense() { domainCode = licDetails.ActivationCode, domainLicenseDetails = sEncryptedLicense, licenseFile = sFile });
                            continue;
                        }
                    }

                    invalidFiles.Add(sFile);
                }
            }

            return licenses;
        }

        /// <summary>
        /// Returns the first non-empty line that parses as a domain license and stores that line in
        /// sEncryptedLicense; if none parse it returns null and leaves sEncryptedLicense as it was.
        /// </summary>
        public static LicenseDetails2 ProcessPLICFile(string sFilename, ref string sEncryptedLicense)
        {
            List<string> lLines = new List<string>();

            String line;
            // All lines are read and the reader closed before any decryption runs.
            StreamReader reader = new StreamReader(sFilename);
            while ((line = reader.ReadLine()) != null)
            {
                lLines.Add(line);
            }
            reader.Close();

            foreach (var item in lLines)
            {
                if (!string.IsNullOrEmpty(item))
                {
                    string sDecryptedLicense = null;

                    // No version check and bForServer set: any parsable line is accepted, and
                    // licenses under the older key are read through the fallback.
                    var licDetails = ValidDomainLicense(item, ref sDecryptedLicense, null, null, false, true);
                    if (licDetails != null)
                    {
                        sEncryptedLicense = item;
                        return licDetails;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Given an email address and license information, this function verifies whether the license key is valid. Also, iNumConcurrentUsers is set
        /// by the license that returns the highest iNumConcrrentUsers.
        /// </summary>
        /// <param name="sEmail">Email address to be validated</param>
        /// <param name="sEncryptedLicense">Enrypted license to validate email address against</param>
        /// <param name="iNumConcurrentUsers">When function exits this parameter is set the number of concurrent users in the valid license with the most number of concurrent users </param>
        /// <param name="sKey">Access key (if not valid this function won't do anything)</param>
        /// <param name="IrisVersion">If this function will only return a valid key if it is less than or equal to version</param>
        /// <returns></returns>
        public static string ProcessLicenses(List<string> alternativeServerIDs, string sServerID, string sEmail, string sEncryptedLicense, List<DomainLicense> domainlicenses, ref int iNumConcurrentUsers, string sKey, Version IrisVersion, string sAppID, ref string sDomainCode, ref bool bCurio, bool bEnterpriseCheck, Logger logger = null)
        {
            bCurio = false;

            // On key mismatch only bCurio has been reset; iNumConcurrentUsers and sDomainCode keep
            // the caller's values.
            if (sKey != sAccessKey)
            {
                return null;
            }

            DateTime? dtUTCStartDate = null;
            DateTime? dtUTCEndDate = null;

            // A personal license counts only if it decrypts, its email matches sEmail ignoring
            // case and surrounding spaces, and its version suits IrisVersion; its dates then seed
            // the range that domain licenses widen.
            LicenseDetails licDetails = ParseLicense(DecryptTrialLicense(sEncryptedLicense), sEmail, IrisVersion, sAppID);

            //Default to zero
            iNumConcurrentUsers = 0;

            bool bPersonalLicensePresent = false;
            if (licDetails != null)
            {
                dtUTCStartDate = licDetails.dtUTCStartDate;
                dtUTCEndDate = licDetails.dtUTCEndDate;
                bPersonalLicensePresent = true;
            }

            string sFeatures = null;
            // Passing false for bAuthenticateOnly makes domain licenses go through the version and
            // app ID check; range, user total, features and domain code come back through the ref
            // parameters.
            ProcessLicenseDetails(alternativeServerIDs, sServerID, domainlicenses, IrisVersion, sAppID, ref dtUTCStartDate, ref dtUTCEndDate, ref sFeatures, ref iNumConcurrentUsers, ref sDomainCode, bEnterpriseCheck, false, logger);

            if (sFeatures != null)
            {
                // Features from several licenses may repeat, so they are de-duplicated before the
                // exact CURIO match.
                string[] sFeaturesArray = sFeatures.Split(new char[] { ';' }).Distinct().ToArray();

                foreach (var f in sFeaturesArray)
                {
                    if (f == sCurioFeature)
                    {
                        bCurio = true;
                    }
                }
            }

            if (bPersonalLicensePresent)
            {
                // Domain license isn't valid included on its own.
                iNumConcurrentUsers = -1;
            }

            // Both dates are set together by a matched personal license or by any active domain
            // license, e.g. no personal license and one active domain license gives that license's
            // range; with neither, the result is null.
            if (dtUTCStartDate != null && dtUTCEndDate != null)
            {
                // The re-issued license always has five fields, because a null sFeatures
                // concatenates as empty text.
                return GenerateLicense(sEmail, dtUTCStartDate.Value, dtUTCEndDate.Value, sKey, IrisVersion, sFeatures);
            }

            return null;
        }

        /// <summary>
        /// Skips domain licenses that fail parsing, carry a different activation code than their
        /// entry, belong to another server or are not currently active; each remaining one widens
        /// startDate and endDate, adds its users and appends its features. sDomainCode and
        /// sFeatures are reset here, but the dates and user count build on the caller's values.
        /// </summary>
        public static void ProcessLicenseDetails(List<string> alternativeServerIDs, string sServerID, List<DomainLicense> domainlicenses, Version IrisVersion, string sAppID, ref DateTime? startDate, ref DateTime? endDate, ref string sFeatures, ref int iNumConcurrentUsers, ref string sDomainCode, bool bEnterpriseCheck, bool bAuthenticateOnly = false, Logger logger = null)
        {
            sDomainCode = null;
            sFeatures = null;
            foreach (var dLicense in domainlicenses)
            {
                // bCheckVersion is the inverse of bAuthenticateOnly, so authentication-only calls
                // accept licenses whatever their version or app ID.
                LicenseDetails2 licDetails = LicenseGenerator.ValidDomainLicense(dLicense.domainLicenseDetails, IrisVersion, sAppID, !bAuthenticateOnly);

                // Logging covers only licenses that parsed and happens before the server and
                // activation code checks.
                if (licDetails != null && logger != null)
                {
                    logger.Log("domainLicenseDetails = " + dLicense.domainLicenseDetails, Logger.LogState.Debug, true, null, "License Generation");
                    logger.Log("IrisVersion = " + IrisVersion.ToString(), Logger.LogState.Debug, true, null, "License Generation");
                    logger.Log("IrisVersion = " + sAppID, Logger.LogState.Debug, true, null, "License Generation");
                    logger.Log("ServerID = " + licDetails.serverID, Logger.LogState.Debug, true, null, "License Generation");
                    logger.Log("StartDate = " + licDetails.dtUTCStartDate.ToString(), Logger.LogState.Debug, true, null, "License Generation");
                    logger.Log("EndDate = " + licDetails.dtUTCEndDate.ToString(), Logger.LogState.Debug, true, null, "License Generation");
                }

                var alternativeServerIDList = new List<string>();
                if (alternativeServerIDs != null)
                {
                    alternativeServerIDList.AddRange(alternativeServerIDs);
                }

                if (licDetails != null)
                {
                    // The embedded server ID is added only when a server ID is being checked, so a
                    // license matches when sServerID is null, equals its embedded ID or is among
                    // the alternatives.
                    if (sServerID != null && !alternativeServerIDList.Contains(licDetails.serverID))
                    {
                        alternativeServerIDList.Add(licDetails.serverID);
                    }
                    if (dLicense.domainCode != licDetails.ActivationCode)
                    {
                        //domain code in license doesn't match activation code. Invalid
                        licDetails = null;
                    }
                    else if (alternativeServerIDList == null)
                    {
                        //no saved server ID. Can't use license.
                        licDetails = null;
                    }
                    else if (sServerID != null && !alternativeServerIDList.Contains(sServerID))
                    {
                        //Has its server ID been listed in licence as being valid
                        licDetails = null;
                    }
                    else if (DomainLicenseActive(licDetails))
                    {
                        // A lifted comparison with a null startDate is false, so the HasValue
                        // check is what lets the first license set the date.
                        if (!startDate.HasValue || licDetails.dtUTCStartDate < startDate)
                        {
                            // earliest start date
                            startDate = licDetails.dtUTCStartDate;
                        }

                        if (!endDate.HasValue || licDetails.dtUTCEndDate > endDate)
                        {
                            // latest end date
                            endDate = licDetails.dtUTCEndDate;
                        }

                        // Users from all active licenses are summed; ProcessLicenses replaces the
                        // total with -1 when a personal license matched.
                        iNumConcurrentUsers += licDetails.NumUsers;

                        if (licDetails.FeaturesList != null)
                        {
                            // Features keep duplicates across licenses, e.g. [A, B] then [B] gives
                            // A;B;B.
                            string sTempFeature = String.Join(";", licDetails.FeaturesList.Select(x => x.ToString()));
                            if (string.IsNullOrEmpty(sFeatures))
                            {
                                sFeatures = sTempFeature;
                            }
                            else
                            {
                                sFeatures = sFeatures + ";" + sTempFeature;
                            }
                        }

                        // With bEnterpriseCheck only a license listing the exact feature AD may
                        // supply sDomainCode, though its dates, users and features were already
                        // counted above.
                        bool bLicenseValidForCheck = true;
                        if (bEnterpriseCheck)
                        {
                            if (licDetails.FeaturesList == null)
                            {
                                bLicenseValidForCheck = false;
                            }
                            else
                            {
                                string sAD = licDetails.FeaturesList.Find(s => s.Equals("AD"));
                                if (sAD == null || sAD.Length == 0)
                                {
                                    bLicenseValidForCheck = false;
                                }
                            }
                        }

                        // The first qualifying license wins; later ones never replace sDomainCode.
                        if (bLicenseValidForCheck && sDomainCode == null)
                        {
                            sDomainCode = dLicense.domainCode;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Overload for callers that do not need the decrypted text.
        /// </summary>
        public static LicenseData ParseLicenseData(string license, bool bForServer = false)
        {
            string sDecryptedLicense = null;
            return ParseLicenseData(license, ref sDecryptedLicense, bForServer);
        }

        /// <summary>
        /// Returns null for empty decryption, fewer than four fields, unparsable dates or user
        /// count, or unreadable extended options JSON; the decrypted text is passed back through
        /// decrypted_license_str even when parsing later fails.
        /// </summary>
        public static LicenseData ParseLicenseData(string licenseToCheck, ref string decrypted_license_str, bool bForServer = false)
        {
            string sDecryptedLicense = LicenseGenerator.DecryptDomainLicense(licenseToCheck);
            if (bForServer && StringExtensions.IsNullOrEmpty(sDecryptedLicense, true))
            {
                // for 2018 and earlier licenses, we used an older encryption routine that is no longer in the licensing library.
                // We still need to decrypt them for upgrade purposes.
                sDecryptedLicense = LicenseGenerator.DecryptOldDomainLicense(licenseToCheck);
            }
            decrypted_license_str = sDecryptedLicense;

            if (StringExtensions.IsNullOrEmpty(sDecryptedLicense, true))
            {
                return null;
            }

            // Field positions are fixed: 0 start, 1 end, 2 users, 3 activation code, then optional
            // 4 version, 5 app ID, 6 features and 7 extended options JSON.
            string[] sLineSplit = strings.RemoveEmptyEntities(sDecryptedLicense.ToString(), "\\\\").ToArray();

            // Must be at least four items: Start date, End date, # Users, Activation code
            if (sLineSplit.Length < 4)
            {
                return null;
            }

            DateTime startDate;
            // AssumeUniversal reads the text as UTC but returns a local-kind value;
            // ToUniversalTime below turns it back into UTC Kind.
            if (!DateTime.TryParseExact(sLineSplit[0], LicenseGenerator.sDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out startDate))
            {
                return null;
            }

            DateTime endDate;
            if (!DateTime.TryParseExact(sLineSplit[1], LicenseGenerator.sDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out endDate))
            {
                return null;
            }

            int noOfUsers = -1;
            if (!int.TryParse(sLineSplit[2], out noOfUsers))
            {
                return null;
            }

            string sActivationCode = sLineSplit[3];

            // Check for a version
            string sVersion = null;

            // Each optional field is read only if present, so a four-field license leaves version,
            // app ID, features and options null.
            if (sLineSplit.Length >= 5)
            {
                sVersion = sLineSplit[4];
            }

            string sAppID = null;
            if (sLineSplit.Length >= 6)
            {
                sAppID = sLineSplit[5];
            }

            // Check for features
            string sFeatures = null;

            if (sLineSplit.Length >= 7)
            {
                sFeatures = sLineSplit[6];
            }

            ExtendedLicenseOptions extendedLicenseOptions = null;
            if (sLineSplit.Length >= 8)
            {
                try
                {
                    // Malformed JSON rejects the whole license rather than just dropping the
                    // options.
                    extendedLicenseOptions = JsonConvert.DeserializeObject<ExtendedLicenseOptions>(sLineSplit[7]);
                }
                catch (Exception)
                {
                    return null;
                }
            }

            LicenseData licenseData = new LicenseData()
            {
                StartDateUTC = startDate.ToUniversalTime(),
                EndDateUTC = endDate.ToUniversalTime(),
                NoOfUsers = noOfUsers,
                ActivationCode = sActivationCode,
                Version = sVersion,
                AppID = sAppID,
                extendedLicenseOptions = extendedLicenseOptions
            };

            if (!StringExtensions.IsNullOrEmpty(sFeatures, true))
            {
                // Features are trimmed, split on semicolons with empty entries dropped and
                // de-duplicated, e.g. " A;B;;A " becomes [A, B]; a blank field leaves FeaturesList
                // null.
                licenseData.FeaturesList = sFeatures.Trim().Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Distinct().ToList();
            }

            return licenseData;
        }

        /// <summary>
        /// Swaps field 0 for sEmail when they differ ignoring case and surrounding spaces and keeps
        /// the other fields, e.g. OLD\\s\\e\\9 with NEW gives NEW\\s\\e\\9; the text comes back
        /// unchanged when the email already matches or there are not 3 to 5 fields. Input and
        /// result are plain, not encrypted.
        /// </summary>
        public static string ChangeLicenseEmail(string sLicense, string sEmail)
        {
            if (sLicense == null)
            {
                return null;
            }

            string[] license = sLicense.Split(new string[] { "\\\\" }, StringSplitOptions.None);

            // There should be a minimum length of 3 items: email\\startdate\\enddate\\sitecode
            if (license.Length == 3 || license.Length == 4 || license.Length == 5)
            {
                if (sEmail.Trim().ToLower() != license[0].Trim().ToLower())
                {
                    string sNewLicense = sEmail + "\\\\";

                    // Separators go only between fields, so no trailing separator is added.
                    for (int i = 1; i < license.Length; ++i)
                    {
                        sNewLicense += license[i];
                        if (i < license.Length - 1)
                        {
                            sNewLicense += "\\\\";
                        }
                    }

                    return sNewLicense;
                }
            }

            return sLicense;
        }

        /// <summary>
        /// Returns null for field counts outside 3 to 5 or when field 0 differs from sEmail after
        /// trimming and lower-casing both; all other checks are left to the three-argument
        /// overload.
        /// </summary>
        public static LicenseDetails ParseLicense(string sLicense, string sEmail, Version IrisVersion, string sAppID)
        {
            if (sLicense == null)
            {
                return null;
            }
            string[] license = sLicense.Split(new string[] { "\\\\" }, StringSplitOptions.None);


            if (license.Length == 3 || license.Length == 4 || license.Length == 5)
            {
                if (sEmail.Trim().ToLower() != license[0].Trim().ToLower())
                {
                    return null;
                }
                else
                {
                    return ParseLicense(sLicense, IrisVersion, sAppID);
                }
            }
            return null;
        }

        /// <summary>
        /// Accepts email, start and end, then optional major version and features. Every check
        /// feeds bValid, so any failure returns null rather than partial details.
        /// </summary>
        public static LicenseDetails ParseLicense(string sLicense, Version IrisVersion, string sAppID)
        {
            if (sLicense == null) {
                return null;
            }
            string[] license = sLicense.Split(new string[] { "\\\\" }, StringSplitOptions.None);


            // There should be a minimum length of 3 items: email\\startdate\\enddate\\(sitecode)
            if (license.Length == 3 || license.Length == 4 || license.Length == 5)
            {
                bool bValid = true;

                // Is this email valid
                if (license[0].ToLower() != "superuser")
                {
                    if (!IXVELIO.Util.Email.IsValidEmail(license[0]))
                    {
                        bValid = false;
                    }
                }

                // Start date
                DateTime dtUTCStart;
                // DateTimeStyles.None leaves unspecified Kind, which LicenseStarted and
                // LicenseExpired treat as UTC when converting to local time.
                if (!DateTime.TryParseExact(license[1], sDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtUTCStart))
                {
                    bValid = false;
                }

                // End date
                DateTime dtUTCEnd;
                if (!DateTime.TryParseExact(license[2], sDateFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out dtUTCEnd))
                {
                    bValid = false;
                }

                // Features
                string[] sFeatures = null;

                // Product
                if (license.Length == 4 || license.Length == 5)
                {
                    // Check the license is supposed to be used with this version of the software
                    if (IrisVersion == null)
                    {
                        bValid = false;
                    }
                    else
                    {
                        // Field 3 holds the license's version text, and LicenseVersionValid
                        // compares its leading integer before any dot.
                        bValid = bValid && LicenseVersionValid(IrisVersion, license[3], sAppID);
                    }

                    // Check features
                    if (bValid && license.Length == 5)
                    {
                        // Features are read only from a valid five-field license; an empty fifth
                        // field, as GenerateLicense writes for empty features, leaves featuresList
                        // null.
                        try
                        {
                            if (!string.IsNullOrEmpty(license[4]))
                            {
                                sFeatures = license[4].Split(new char[] { ';' }).Distinct().ToArray();
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }
                else
                {
                    // Check the license is supposed to be used with this version of the software
                    bValid = bValid && LicenseVersionValid(IrisVersion, sOldLicMajorVersion, sAppID);
                }

                // Three-field licenses were checked as version 2, which LicenseVersionValid
                // accepts only for app majors of 2 or less.
                if (bValid)
                {
                    LicenseDetails licDetails = new LicenseDetails();
                    licDetails.Email = license[0];
                    licDetails.dtUTCStartDate = dtUTCStart;
                    licDetails.dtUTCEndDate = dtUTCEnd;
                    licDetails.featuresList = sFeatures;
                    return licDetails;
                }
            }

            return null;
        }

        /// <summary>
        /// Splits a decrypted deactivation string into email and activation code; any count other
        /// than exactly two fields returns null, and the email is not validated.
        /// </summary>
        public static DeactivatedLicenseDetails ValidDeactivationString(string sDeactivationString)
        {
            if (sDeactivationString == null)
            {
                return null;
            }
            string[] deactString = sDeactivationString.Split(new string[] { "\\\\" }, StringSplitOptions.None);

            if (deactString.Length == 2)
            {
                DeactivatedLicenseDetails licDetails = new DeactivatedLicenseDetails();
                licDetails.Email = deactString[0];
                licDetails.ActivationCode = deactString[1];
                return licDetails;
            }

            return null;
        }

        public static LicenseDetails2 ValidDomainLicense(string sLicense, ref string sDecryptedLicense, Version IrisVersion = null, string sAppID = null, bool bCheckVersion = false, bool bForServer = false)
        {
            LicenseData licenseData = ParseLicenseData(sLicense, ref sDecryptedLicense, bForServer);
            return ValidDomainLicense(licenseData, IrisVersion, sAppID, bCheckVersion);
        }

        public static LicenseDetails2 ValidDomainLicense(string sLicense, Version IrisVersion = null, string sAppID = null, bool bCheckVersion = false)
        {
            LicenseData licenseData = ParseLicenseData(sLicense);
            return ValidDomainLicense(licenseData, IrisVersion, sAppID, bCheckVersion);
        }

        /// <summary>
        /// With bCheckVersion false any parsed license is accepted. With it true the license needs
        /// a version, a non-null IrisVersion, app IDs on both sides that match after trimming and a
        /// version that LicenseVersionValid accepts; otherwise the result is null.
        /// </summary>
        private static LicenseDetails2 ValidDomainLicense(LicenseData licenseData, Version IrisVersion = null, string sAppID = null, bool bCheckVersion = false)
        {
            if (licenseData == null)
            {
                return null;
            }

            // Product
            bool bValid = true;
            if (bCheckVersion)
            {
                if (licenseData.Version != null)
                {
                    // Check the license is supposed to be used with this version of the software
                    if (IrisVersion == null)
                    {
                        bValid = false;
                    }
                    // Check the license is supposed to be used with this lane software
                    else if (sAppID != null && licenseData.AppID != null)
                    {
                        bValid = LicenseVersionValid(IrisVersion, licenseData.Version, sAppID);
                        if (bValid && licenseData.AppID != null)
                        {
                            if (licenseData.AppID.Trim() != sAppID.Trim())
                            {
                                bValid = false;
                            }
                        }
                    }
                    else
                    {
                        bValid = false;
                    }
                }
                else
                {
                    bValid = false;
                }
            }

            if (bValid)
            {
                LicenseDetails2 licDetails = new LicenseDetails2();
                licDetails.dtUTCStartDate = licenseData.StartDateUTC;
                licDetails.dtUTCEndDate = licenseData.EndDateUTC;
                licDetails.NumUsers = licenseData.NoOfUsers;
                licDetails.ActivationCode = licenseData.ActivationCode;
                licDetails.FeaturesList = licenseData.FeaturesList;
                // serverID is null when the license has no extended options.
                licDetails.serverID = licenseData.extendedLicenseOptions == null ? null : licenseData.extendedLicenseOptions.ServerID;
                return licDetails;
            }

            return null;
        }

        /// <summary>
        /// Compares the integer before the first dot of the license version with the app's major,
        /// e.g. "9.1" gives 9. Apps at 9 or later need a license of 9 or later, and apps at 8 need
        /// 8 or later; below 8 a license of 5 or later, or at least the app major, passes. App 7
        /// with license "4" fails, app 3 with "2" fails, and non-numeric text always fails.
        /// </summary>
        private static bool LicenseVersionValid(Version IrisVersion, string sLicenseVersion, string sAppID)
        {
            int iMajor = IrisVersion.Major;

            string sMajor;
            int check = sLicenseVersion.IndexOf('.');
            if (check > -1)
            {
                sMajor = sLicenseVersion.Substring(0, check);
            }
            else
            {
                sMajor = sLicenseVersion;
            }

            int licMaj;
            if (int.TryParse(sMajor, out licMaj))
            {
                bool bMajor = false;
                if (iMajor >= 9)
                {
                    if (licMaj >= 9)
                    {
                        return true;
                    }
                    return false;
                }

                if (iMajor >= 8)
                {
                    if (licMaj >= 8)
                    {
                        return true;
                    }
                    return false;
                }

                if (licMaj >= 5)
                {
                    // Personal Lock licenses version 5 or our product
                    bMajor = true;
                }
                else if (licMaj >= iMajor)
                {
                    bMajor = true;
                }

                // bLaneMajor holds only for licenses of major 2 or less that are at least the app
                // major.
                bool bLaneMajor = !(licMaj > 2 || licMaj < iMajor);

                return (bMajor || bLaneMajor);
            }

            return false;
        }

        /// <summary>
        /// Returns a 30-day trial starting now in UTC, or null on key mismatch; nothing is
        /// encrypted at this step.
        /// </summary>
        public static LicenseDetails GenerateTrialLicense(string sEmail, string sKey)
        {
            if (sKey == sAccessKey)
            {
                DateTime dtUTCStart = DateTime.Now.ToUniversalTime();
                DateTime dtUTCEnd = dtUTCStart.AddDays(30.0);
                LicenseDetails licDetails = new LicenseDetails();
                licDetails.Email = sEmail;
                licDetails.dtUTCStartDate = dtUTCStart;
                licDetails.dtUTCEndDate = dtUTCEnd;
                return licDetails;
            }

            return null;
        }

        /// <summary>
        /// Encrypts the trial as a four-field license; the minutes-only date format drops the
        /// seconds of the start time.
        /// </summary>
        public static string GenerateTrialLicenseKey(string sEmail, string sKey, System.Version appVersion)
        {
            LicenseDetails info = GenerateTrialLicense(sEmail, sKey);
            if (info == null)
            {
                return null;
            }

            return GenerateLicense(info.Email, info.dtUTCStartDate, info.dtUTCEndDate, sKey, appVersion);
        }

        /// <summary>
        /// Same as GenerateTrialLicense, but the range runs from DateTime.MinValue to
        /// DateTime.MaxValue.
        /// </summary>
        public static LicenseDetails GenerateUnlimitedTrialLicense(string sEmail, string sKey)
        {
            if (sKey == sAccessKey)
            {
                DateTime dtUTCStart = DateTime.MinValue;
                DateTime dtUTCEnd = DateTime.MaxValue;

                LicenseDetails licDetails = new LicenseDetails();
                licDetails.Email = sEmail;
                licDetails.dtUTCStartDate = dtUTCStart;
                licDetails.dtUTCEndDate = dtUTCEnd;
                return licDetails;
            }

            return null;
        }

        public static bool LicenseStarted(LicenseDetails licDetails)
        {
            if (licDetails != null)
            {
                return licDetails.dtUTCStartDate.ToLocalTime() < DateTime.Now;
            }
            return false;
        }

        public static bool LicenseExpired(LicenseDetails licDetails)
        {
            if (licDetails != null)
            {
                return DateTime.Now > licDetails.dtUTCEndDate.ToLocalTime();
            }
            return false;
        }

        /// <summary>
        /// Returns 0 when the start equals DateTime.MinValue converted to UTC, as
        /// GenerateEmptyLicense produces; otherwise the fractional days from now to the end,
        /// negative once the end has passed.
        /// </summary>
        public static double DaysTillLicenseExpiry(LicenseDetails licDetails)
        {
            if (licDetails != null)
            {
                if (licDetails.dtUTCStartDate == DateTime.MinValue.ToUniversalTime())
                {
                    return 0;
                }
                TimeSpan nDiff = licDetails.dtUTCEndDate.ToLocalTime() - DateTime.Now;
                return nDiff.TotalDays;
            }
            return 0;
        }

        /// <summary>
        /// TimeSpan.Days truncates toward zero, so any gap under a full day gives 0.
        /// </summary>
        public static int NumDaysRemaining(LicenseDetails licDetails)
        {
            if (licDetails != null)
            {
                TimeSpan ts = DateTime.Now - licDetails.dtUTCEndDate.ToLocalTime();
                return ts.Days;
            }
            return 0;
        }

        /// <summary>
        /// Keeps sServerLicense when it decrypts, matches sEmail, suits the version and has not
        /// expired; otherwise it switches to the hardware license only if that one passes the same
        /// checks. If neither passes, the original string comes back unchanged unless it is null or
        /// empty, in which case an empty full-range license is generated.
        /// </summary>
        public static string PrioritiseServerLicenses(string sServerLicense, string serverLicenseFromHardwareLicense, string sEmail, Version licenseAppVersion, string sLicAppTypeInString, string sAccessKey)
        {
            string sDeceyrptedPersonalLicense = DecryptTrialLicense(sServerLicense);
            string sPersonalLicense = sServerLicense;
            LicenseDetails licPersonalDetails = LicenseGenerator.ParseLicense(sDeceyrptedPersonalLicense, sEmail, licenseAppVersion, sLicAppTypeInString);

            if (licPersonalDetails == null || LicenseExpired(licPersonalDetails))
            {
                if (serverLicenseFromHardwareLicense != null)
                {
                    licPersonalDetails = LicenseGenerator.ParseLicense(DecryptTrialLicense(serverLicenseFromHardwareLicense), sEmail, licenseAppVersion, sLicAppTypeInString);
                    if (licPersonalDetails != null && !LicenseExpired(licPersonalDetails))
                    {
                        sPersonalLicense = serverLicenseFromHardwareLicense;
                    }
                }
            }

            if (string.IsNullOrEmpty(sPersonalLicense))
            {
                // no license made available so 'issue' an empty license
                // be careful issuing empty licenses it's easy to get conflicts
                DateTime dtUTCStart = DateTime.MaxValue;
                DateTime dtUTCEnd = DateTime.MinValue;
                // sAccessKey here is the parameter, which hides the class constant, so
                // GenerateLicense returns null unless the caller passed the matching key; the
                // start and end arguments are the minimum and maximum DateTime.
                sPersonalLicense = GenerateLicense(sEmail, dtUTCEnd.ToUniversalTime(), dtUTCStart.ToUniversalTime(), sAccessKey, licenseAppVersion, "");
            }

            return sPersonalLicense;
        }
    }
}
