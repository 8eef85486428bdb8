/*
 * Plain carriers for parsed license text: LicenseDetails for personal licenses, LicenseDetails2
 * for checked domain licenses with the server ID lifted from the extended options, and
 * DeactivatedLicenseDetails for the email and activation code of a deactivation string.
 */
using System;
using System.Collections.Generic;

namespace IrisLicenseGenerator
{
    public class LicenseDetails
    {
        public string Email { get; set; }
        public DateTime dtUTCStartDate { get; set; }
        public DateTime dtUTCEndDate { get; set; }
        public string[] featuresList { get; set; }
    }

    public class LicenseDetails2
    {
        public DateTime dtUTCStartDate { get; set; }
        public DateTime dtUTCEndDate { get; set; }
        public int NumUsers { get; set; }
        public string ActivationCode { get; set; }
        public List<string> FeaturesList { get; set; }
        public string serverID { get; set; }
    }

    public class DeactivatedLicenseDetails
    {
        public string Email { get; set; }
        public string ActivationCode { get; set; }
    }


}
