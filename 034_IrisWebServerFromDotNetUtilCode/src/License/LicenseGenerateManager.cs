/*
 * Issues trial license keys. A JSON argument string is deserialized into
 * GenerateTrialLicenseParams and passed through checks that stop at the first failure, each
 * recording an error code and a message. The checks run in order: params present, access_key equal
 * to AccessKey, version parseable, login non-blank after trimming. Only then is LicenseGenerator
 * asked for a key, and a non-empty key sets LicenseKey and Success.
 */
using IrisLicenseGenerator;
using Newtonsoft.Json;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;

namespace IrisWebServerFromDotNetUtil.Code.License
{
    public class LicenseGenerateManager
    {
        public class GenerateTrialLicenseParams
        {
            public string login { get; set; }
            public string version { get; set; }
            public string access_key { get; set; }
        }

        public class GenerateTrialLicenseResult
        {
            public bool Success { get; set; }
            public enum eErrorCode
            {
                /// <summary>
                /// A new result starts with OTHERS (0) and Success false. A successful result keeps
                /// OTHERS because no branch changes it.
                /// </summary>
                OTHERS=0, NO_VALID_PARAMS, NO_RIGHT_TO_GENERATE_LICENSE, FAIL_TO_GENERATE_LICENSE
            }

            public eErrorCode ErrorCode { get; set; }
            public List<string> ErrorMsgs { get; set; }

            // a valid result
            public string LicenseKey { get; set; }

            public GenerateTrialLicenseResult()
            {
                ErrorMsgs = new List<string>();
            }
        }

        /// <summary>
        /// Callers must send this exact string as access_key (ordinal, case-sensitive comparison).
        /// It is also passed to the key generator.
        /// </summary>
        public const string AccessKey = "<ACCESS_KEY>";

        static public GenerateTrialLicenseResult GenerateTrialLicenseKeyFromCommandLineArgs(string args)
        {
            GenerateTrialLicenseParams param = null;
            try
            {
                // Malformed JSON, or the literal "null", leaves param null, which is reported as
                // NO_VALID_PARAMS.
                param = JsonConvert.DeserializeObject<GenerateTrialLicenseParams>(args);
            }
            catch (Exception) { }

            return GenerateTrialLicenseKey(param);
        }

        static public GenerateTrialLicenseResult GenerateTrialLicenseKey(GenerateTrialLicenseParams param)
        {
            GenerateTrialLicenseResult rs = new GenerateTrialLicenseResult();

            if(param== null)
            {
                rs.ErrorCode = GenerateTrialLicenseResult.eErrorCode.NO_VALID_PARAMS;
                rs.ErrorMsgs.Add("No valid params provided");
                return rs;
            }
            if (param.access_key != AccessKey)
            {
                rs.ErrorCode = GenerateTrialLicenseResult.eErrorCode.NO_RIGHT_TO_GENERATE_LICENSE;
                rs.ErrorMsgs.Add("No rights to generate license");
                return rs;
            }
            // Version.TryParse needs at least major.minor, so "2.1" passes while "2", "" and null
            // fail.
            if(!Version.TryParse(param.version, out var ver))
            {
                rs.ErrorCode = GenerateTrialLicenseResult.eErrorCode.NO_VALID_PARAMS;
                rs.ErrorMsgs.Add("App version must be provided");
                return rs;
            }
            // The null-conditional keeps a missing login null. Trimming turns a whitespace-only
            // login into "", which the next check rejects.
            var login = param.login?.Trim();
            if(login.IsNullOrEmpty(false))
            {
                rs.ErrorCode = GenerateTrialLicenseResult.eErrorCode.NO_VALID_PARAMS;
                rs.ErrorMsgs.Add("Empty login name");
                return rs;
            }

            // The trimmed login and the parsed Version are what the key is generated from.
            string licenseKey = LicenseGenerator.GenerateTrialLicenseKey(login, AccessKey, ver);
            if(licenseKey.IsNullOrEmpty(false))
            {
                rs.ErrorCode = GenerateTrialLicenseResult.eErrorCode.FAIL_TO_GENERATE_LICENSE;
                rs.ErrorMsgs.Add("Fail to generate license");
                return rs;
            }

            rs.LicenseKey = licenseKey;
            rs.Success = true;

            return rs;
        }
    }
}
