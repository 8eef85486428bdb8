/*
 * Parses license strings in parallel into one result per distinct string, holding the parsed
 * LicenseData or null. ParseWithInputFile reads a file, splits it into lines and passes them to
 * Parse.
 */
using IrisLicenseGenerator;
using IXVELIO.DataTypeHandle;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace IrisWebServerFromDotNetUtil.Code.License
{
    public class LicenseStringParser
    {
        public class LicenseStringParsedResult
        {
            public string LicenseString { get; set; }
            public LicenseData LicenseData { get; set; }
        }

        public static List<LicenseStringParsedResult> Parse(IEnumerable<string> licenseStrings)
        {
            List<LicenseStringParsedResult> rs = new List<LicenseStringParsedResult>();

            if (licenseStrings.IsNullOrEmpty())
            {
                return rs;
            }

            // List<T> is not thread-safe, so adds are locked. Output order follows completion, not
            // input order. rsi is filled in after being added, and the list holds the same object.
            Parallel.ForEach(licenseStrings.Distinct(), f =>
            {
                var rsi = new LicenseStringParsedResult { LicenseString = f, };
                lock (rs)
                {
                    rs.Add(rsi);
                }

                if (f.IsNullOrEmpty(true))
                {
                    return;
                }

                string other = null;

                LicenseData ld = IrisLicenseGenerator.LicenseGenerator.ParseLicenseData(f, ref other, true);
                rsi.LicenseData = ld;
            }
            );

            return rs;
        }

        public static List<LicenseStringParsedResult> ParseWithInputFile(string inputFile)
        {
            List<LicenseStringParsedResult> rs = new List<LicenseStringParsedResult>();

            if (!File.Exists(inputFile))
            {
                return rs;
            }

            // Splitting uses Environment.NewLine with empty entries removed, so blank lines are
            // skipped. A missing file gives an empty list.
            return Parse((File.ReadAllText(inputFile).Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries)));
        }
    }
}
