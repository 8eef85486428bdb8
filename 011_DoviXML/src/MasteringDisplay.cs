using System.Collections.Generic;

namespace DoviXML
{
    /// <summary>
    /// Class that contains the Level 254 (0xFE) profile information
    /// </summary>
    class MasteringDisplay
    {
        /// <summary>
        /// Constructor for the MasterDisplay class
        /// </summary>
        public MasteringDisplay()
        {
            
        }

        /// <summary>
        /// Constructor for the MasterDisplay class that also sets its display ID and name members using the provided strings
        /// </summary>
        /// <param name="sDisplayID"></param>
        /// <param name="sName"></param>
        public MasteringDisplay(string sDisplayID, string sName)
        {
            // The other properties keep their defaults: peakBrightness 0, and chromaticities and
            // applicationType null until assigned.
            displayID = sDisplayID;
            name = sName;
        }

        /// <summary>
        /// Provides/stores the name of the monitor for which the metadata was authored
        /// </summary>
        public string name
        {
            get;set;
        }

        /// <summary>
        /// Provides/stores the unique identifier for the monitor
        /// </summary>
        public string displayID
        {
            get;set;
        }

        /// <summary>
        /// Provides/stores the monitor's peak brightness value
        /// </summary>
        public double peakBrightness
        {
            get;set;
        }

        /// <summary>
        /// Provides/stores the monitor's chromaticity values
        /// </summary>
        public List<double> chromaticities
        {
            // The list is not created here, so callers must check for null before reading it.
            get;set;
        }

        /// <summary>
        /// Provides/stores the applicationType. Added here to allow quicker access
        /// </summary>
        public Validation.eApplicationType? applicationType
        {
            // Nullable, so "not set" stays distinct from any real application type.
            get;set;
        }
    }
}
