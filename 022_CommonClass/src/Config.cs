/*
 * Holds the branding strings and the folder names that the application uses to build its data
 * paths. Config.Paths joins system folders with COMPANY_FOLDER_NAME and the entry assembly's name
 * on every read, so the paths always reflect the current static values.
 */
using System;
using System.Reflection;
using System.IO;

namespace CommonClass
{
    public class Config_DorsaDex
    {
        public Config_DorsaDex() { }

        public static string COMPANY_FOLDER_NAME = "DorsaDex";
        public static string CompanyFullName = "DorsaDex, Inc.";
        /// <summary>
        /// Built once when the type initializes, so the year is the one current at that moment and
        /// does not advance while the process runs.
        /// </summary>
        public static string Trademark = "Copyright © " + DateTime.Now.Year + " " + CompanyFullName + Environment.NewLine +"All rights reserved.";
        public static string SalesContactEmail = "support@vendor.example";
        public static string ConsumerProductWebsite = "https://support.vendor.example/Store";
    }

    public class Config_Obrero
    {
        public Config_Obrero() { }

        /// <summary>
        /// Reuses the DorsaDex folder, name and trademark so both configurations share the same data
        /// folders; only the sales contact differs.
        /// </summary>
        public static string COMPANY_FOLDER_NAME = Config_DorsaDex.COMPANY_FOLDER_NAME;
        public static string CompanyFullName = Config_DorsaDex.CompanyFullName;
        /// <summary>
        /// These copies are taken once at type initialization. Assigning new values to the source
        /// fields later does not change them.
        /// </summary>
        public static string Trademark = Config_DorsaDex.Trademark;
        public static string SalesContactEmail = "sales@reseller.example";
    }

	public class Config
	{
        public Config() { }

        public static string NEW_COMPANY_FOLDER_NAME = "DorsaDex";
        public static string COMPANY_FOLDER_NAME = "Britedex Technology"; // don't change this
        /// <summary>
        /// GetFileNameWithoutExtension drops everything after the last dot. An entry assembly named
        /// "Foo.App" gives the folder "Foo".
        /// </summary>
        public static string PRODUCT_FOLDER_NAME = Path.GetFileNameWithoutExtension(Assembly.GetEntryAssembly().GetName().Name);

        #region Paths
        public class Paths
        {
            #region PRODUCT_PUBLIC
            public static string PRODUCT_PUBLIC_BASE
            {
                // Uses COMPANY_FOLDER_NAME, not NEW_COMPANY_FOLDER_NAME. Because this is a
                // property rather than a stored field, a change to that static value shows up on
                // the next read.
                get { return Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.CommonDocuments), COMPANY_FOLDER_NAME); }
            }

            public static string PRODUCT_PUBLIC
            {
                get { return Path.Combine(PRODUCT_PUBLIC_BASE, PRODUCT_FOLDER_NAME); }
            }
            #endregion

            #region APP_DATA
            public static string APP_DATA_BASE
            {
                get { return Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), COMPANY_FOLDER_NAME); }
            }

            public static string APP_DATA
            {
                get { return Path.Combine(APP_DATA_BASE, PRODUCT_FOLDER_NAME); }
            }
            #endregion

            #region ApplicationDirectory
            public static string ApplicationDirectory
            {
                get
                {
                    // This is the folder of the assembly that contains this code, which can differ
                    // from the folder of the entry executable.
                    return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                }
            }
            #endregion

            #region CaptionsCommandLineProcessor
            public static string CaptionsCommandLineProcessorLogDirectory
            {
                // Sits under APP_DATA_BASE, not APP_DATA, so every product under the same company
                // folder writes to the same log and cache folders.
                get { return Path.Combine(APP_DATA_BASE, "CaptionsCommandLineProcessorLogs"); }
            }
            #endregion

            #region CaptionsCommandLineProcessorCache
            public static string CaptionsCommandLineProcessorCache
            {
                get { return Path.Combine(APP_DATA_BASE, "CaptionsCommandLineProcessorCache"); }
            }
            #endregion
        }
        #endregion
    }
}
