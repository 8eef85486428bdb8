/*
 * Reads license files line by line and sorts each non-blank line into a parsed license or a
 * deactivation entry, using the IrisLicenseGenerator parsers. Parse returns one result per
 * distinct path in first-seen order, including blank or missing paths, whose LicenseData stays
 * null. Each line is tried as license data first. Only when that fails is the text the parser
 * returned through its ref argument checked as a deactivation string. A file's data is attached
 * only when it yields at least one license or deactivation entry.
 */
using IrisLicenseGenerator;
using IXVELIO.DataTypeHandle;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace IrisWebServerFromDotNetUtil.Code.License
{
    public class LicenseFileParser
    {
        /// <summary>
        /// Pairs an input path with what was read from it. LicenseData is null when the path is
        /// blank, the file is missing, or no line was recognised.
        /// </summary>
        public class LicenseFileParsedResult
        {
            public string FilePath { get; set; }

            public LicenseFileParsedData LicenseData { get; set; }
        }

        #region result of parsing a license file content
        public class LicenseFileParsedData
        {
            public List<LicenseData> Licenses { get; set; }

            public List<DeactivateEmail> DeactivateEmails { get; set; }

            public LicenseFileParsedData()
            {
                Licenses = new List<LicenseData>();
                DeactivateEmails = new List<DeactivateEmail>();
            }

            public class LicenseData
            {
                /// <summary>
                /// The raw line exactly as read from the file.
                /// </summary>
                public string License { get; set; }
                public IrisLicenseGenerator.LicenseData LicenseActualData { get; set; }
                public string ActivationCode { get; set; }
            }

            public class DeactivateEmail
            {
                public string Email { get; set; }
                public string ActivationCode { get; set; }
            }
        }
        #endregion

        public static List<LicenseFileParsedResult> Parse(IEnumerable<string> files)
        {
            List<LicenseFileParsedResult> rs = new List<LicenseFileParsedResult>();

            // Null or empty input gives an empty list rather than an exception.
            if (files.IsNullOrEmpty())
            {
                return rs;
            }

            // Distinct drops repeated path strings using ordinal, case-sensitive equality, so
            // "a.lic" and "A.lic" are parsed separately.
            foreach (var fileP in files.Distinct())
            {
                var brs = new LicenseFileParsedResult { FilePath = fileP };
                // The result is added before the existence check, so unreadable paths still appear
                // in the output with null data.
                rs.Add(brs);

                if (fileP.IsNullOrEmpty(true) || !File.Exists(fileP))
                {
                    continue;
                }

                var lines = File.ReadAllLines(fileP);

                var brsData = new LicenseFileParsedData();

                foreach (string str in lines)
                {
                    if (str.IsNullOrEmpty(true))
                    {
                        continue;
                    }

                    string other = null;

                    // On failure this returns null but may leave text in other, which the
                    // deactivation check below consumes.
                    var license = IrisLicenseGenerator.LicenseGenerator.ParseLicenseData(str, ref other, true);

                    if (license != null)
                    {
                        var bLic = new LicenseFileParsedData.LicenseData { License = str, LicenseActualData = license, 
                            ActivationCode = license.ActivationCode };
                        brsData.Licenses.Add(bLic);
                    }
                    else
                    {
                        // The deactivation check is fed other rather than the raw line.
                        var deactivateEmail = IrisLicenseGenerator.LicenseGenerator.ValidDeactivationString(other);

                        if (deactivateEmail != null)
                        {
                            var bDeac = new LicenseFileParsedData.DeactivateEmail { Email = deactivateEmail.Email,
                                 ActivationCode = deactivateEmail.ActivationCode};
                            brsData.DeactivateEmails.Add(bDeac);
                        }
                    }
                }

                // A file with no recognised lines leaves LicenseData null instead of holding two
                // empty lists.
                if (brsData.DeactivateEmails.Count > 0 || brsData.Licenses.Count>0)
                {
                    brs.LicenseData = brsData;
                }
            }

            return rs;
        }
    }
}
