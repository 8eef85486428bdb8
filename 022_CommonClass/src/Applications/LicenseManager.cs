/*
 * Links each LicenseFlag value to the FeatureInfoAttribute placed on it, which names a
 * FeaturesMgr.Feature and a license symbol. LicenseFlagHelper builds that list on first read by
 * walking every LicenseFlag value, keeps only the values that carry the attribute, and caches the
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using Newtonsoft.Json;

namespace CommonClass.Applications
{
    #region FeatureInfoAttribute
    /// <summary>
    /// Placed on LicenseFlag members; both values are fixed by the attribute arguments on each
    /// member.
    /// </summary>
    public class FeatureInfoAttribute : Attribute
    {
        public FeaturesMgr.Feature feature { get; set; }
        public string licenseSymbol { get; set; }

        public FeatureInfoAttribute(FeaturesMgr.Feature feature, string licenseSymbol)
        {
            this.feature = feature;
            this.licenseSymbol = licenseSymbol;
        }
    }
    #endregion

    #region LicenseFlagWithFeatureInfo
    public class LicenseFlagWithFeatureInfo
    {
        public LicenseFlag License { get; set; }
        public FeatureInfoAttribute FeatureInfo { get; set; }
    }
    #endregion

    #region LicenseFlagHelper
    public class LicenseFlagHelper
    {
        #region LicenseFlags
        private static List<LicenseFlagWithFeatureInfo> _LicenseFlagsWithFeatureInfo;
        public static List<LicenseFlagWithFeatureInfo> LicenseFlagsWithFeatureInfo
        {
            get
            {
                // Built once and then shared. Every later read returns the same list instance, so
                // anything added to or removed from it is seen by all callers.
                if (_LicenseFlagsWithFeatureInfo == null)
                {
                    var temp = new List<LicenseFlagWithFeatureInfo>();

                    // Values come in Enum.GetValues order, which is sorted by underlying value. A
                    // flag without the attribute gets a null from GetAttribute and is left out.
                    foreach (LicenseFlag licenseFlag in Enum.GetValues(typeof(LicenseFlag)).OfType<LicenseFlag>())
                    {
                        FeatureInfoAttribute featureInfo = licenseFlag.GetAttribute<FeatureInfoAttribute>();
                        if(featureInfo != null)
                            temp.Add(new LicenseFlagWithFeatureInfo() { License = licenseFlag, FeatureInfo = featureInfo });
                    }
                    _LicenseFlagsWithFeatureInfo = temp;
                }

                return _LicenseFlagsWithFeatureInfo;
            }
        }
        #endregion
    }
    #endregion
}
