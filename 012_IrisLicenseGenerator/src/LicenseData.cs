/*
 * Holds the fields parsed from a decrypted domain license: UTC date range, user count, activation
 * code, optional version and app ID, de-duplicated features and extended options.
 */
using System;
using System.Collections.Generic;

namespace IrisLicenseGenerator
{
    public class LicenseData
    {
        public DateTime StartDateUTC { get; set; }
        public DateTime EndDateUTC { get; set; }
        public int NoOfUsers { get; set; }
        public string ActivationCode { get; set; }
        public string Version { get; set; }
        public string AppID { get; set; }
        public List<string> FeaturesList { get; set; }
        public ExtendedLicenseOptions extendedLicenseOptions { get; set; }

    }
}
