/*
 * Central static configuration for the player: resource URIs, product identity strings, install-
 * and data-folder paths, a per-process temp directory and file-dialog filter lists. Most paths
 * come from the install folder (AppContext.BaseDirectory) or from CommonClass.Config.Paths, and
 * several getters build their value lazily and cache it in a static field. Settings-relative paths
 * go through ApplicationSettingsBaseDirectory, which reads a flag from the public app settings on
 * each call. Static fields built from it, such as the docking layout paths, keep whatever value it
 * had when their class was first touched. Members that read ProductInfo need it assigned before
 * they are used.
 */
using IXVELIO.DataTypeHandle;
using static IXVELIO.DataTypeHandle.FileDialogExtensions;
using IXVELIO.IO;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Windows;
using static CommonClass.Applications.Products;
using static CommonControls.Code.MainPlayer.Applications.LicenseMgr.OnlineActivation;

namespace CommonControls.Code.MainPlayer.ApplicationSettings
{
    /// <summary>
    /// Almost every member is static. Only the PropertyChanged event and OnPropertyChanged need an
    /// instance.
    /// </summary>
    public class Config : INotifyPropertyChanged
    {
        /// <summary>
        /// These are public backing fields for the lazy getters below. A getter builds its default
        /// only while the field is null, so a value assigned before the first read replaces the
        /// default.
        /// </summary>
        public static Uri _LogoImageUri = null;
        public static Uri _PrivacyPolicyHTMLUri = null;

        public static ProductInfo ProductInfo { get; set; }

        public static Uri LogoImageUri
        {
            get
            {
                if (_LogoImageUri == null)
                {
                    _LogoImageUri = new Uri("pack://application:,,,/" + typeof(Config).Assembly.GetName().Name + ";component/Controls/MainPlayer/Dialog/About/images/logo.png");
                }
                return _LogoImageUri;
            }
        }

        public static Uri PrivacyPolicyHTMLUri
        {
            get
            {
                if (_PrivacyPolicyHTMLUri == null)
                {

                    // Built the same way as the logo URI, so the HTML document must be compiled
                    // into this assembly as a resource at that relative path.
                    _PrivacyPolicyHTMLUri = new Uri("pack://application:,,,/" + typeof(Config).Assembly.GetName().Name + ";component/resources/documents/privacy_policy.html");
                }
                return _PrivacyPolicyHTMLUri;
            }
        }

        /// <summary>
        /// These are static fields, not constants, so they can be reassigned at run time.
        /// </summary>
        public static string ProductName = "Britedex Atlas";
        public static string CompanyFullName = "Britedex Technology, Inc.";
        /// <summary>
        /// Trademark is composed once during type initialization from the value CompanyFullName has
        /// at that point. A later change to CompanyFullName does not update it.
        /// </summary>
        public static string Trademark = "Copyright © 2019. " + CompanyFullName + Environment.NewLine + "All rights reserved.";
        public static string SupportEmailAddress = "support@vendor-two.example";
        public static string SalesContactEmail = "sales@vendor-one.example";
        public static string ConsumerProductWebsite = "https://support.vendor-two-tv.example/Store";

        /// <summary>
        /// Reads ProductInfo on every call, so ProductInfo must be assigned before any pipe ID is
        /// built.
        /// </summary>
        public static string pipeIDPrefix { get { return ProductInfo.Code; } }

        public static Version appVersion
        {
            get
            {
                // Uses the entry assembly, which is the running executable, not this library. The
                // version shown therefore follows the host application.
                return System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
            }
        }
        public static string assemblyName
        {
            get
            {
                // Uses the executing assembly, which is this library. This differs from
                // appVersion, which reads the entry assembly.
                return System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
            }
        }
        public static string componentPrefix
        {
            get
            {
                // For example, an assembly named CommonControls yields
                // "/CommonControls;component/". A relative resource path can be appended directly.
                return "/" + assemblyName + ";component/";
            }
        }

        public static bool IS_64_BIT_BUILD = false;
        public static string VersionForLoggingForIrisAnywhere { get; set; }

        /// <summary>
        /// These hold bare file names only. The folder they are combined with is chosen by the
        /// caller.
        /// </summary>
        public const string USER_CONFIG_FILENAME = "user.config";
        public const string PUBLIC_CONFIG_FILENAME = "public.config";
        public const string VDCP_STATE_FILENAME = "vdcp.state";

        /// <summary>
        /// The field: target applies NonSerialized to the compiler-generated delegate field behind
        /// the event. Serializing a Config instance then skips its subscribers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        public virtual void OnPropertyChanged(string propertyName)
        {
            // The null-conditional invoke makes this a no-op when nothing is subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public class LicenseConfig
        {
            /// <summary>
            /// This value is copied from Config.appVersion once, when LicenseConfig is first used,
            /// and is not re-read afterwards.
            /// </summary>
            public static Version AppVersion = Config.appVersion;
            public static LicenseType OnlineActivationLicenseType = LicenseType.GMPlayer;
        }

        public class Paths
        {
            /// <summary>
            /// AppContext.BaseDirectory ends with a separator, and GetDirectoryName strips it.
            /// "C:\App\" becomes "C:\App", which is why the paths below add their own "\\".
            /// </summary>
            public static string ApplicationDirectory = Path.GetDirectoryName(AppContext.BaseDirectory);
            public static string OCXDirectory = ApplicationDirectory;
            /// <summary>
            /// Cache for AppTempDirectory. It is cleared by
            /// UpdateTempDirectoryLocationFromAppSettings.
            /// </summary>
            private static string _AppTempDirectory = null;
            /// <summary>
            /// This override must be set before AppTempParentDirectory is first read, because the
            /// parent path is cached. To apply a later change, call
            /// UpdateTempDirectoryLocationFromAppSettings.
            /// </summary>
            public static string OverriddenAppTempParentDirectory = null;

            /// <summary>
            /// The temp folder name is this prefix followed by the process ID, for example
            /// "Iris.Temp.4312". HousekeepUnusedAppTempDirectory strips the prefix and parses the
            /// remainder back into an ID.
            /// </summary>
            private const string AppTempDirectoryPrefix = "Iris.Temp.";

            public const string BRITEDEX_COMPANY_WEBSITE = "http://www.vendor-one.example";
            public const string BRITEDEX_COMPANY_SUPPORT_WEBSITE = "http://support.vendor-one-tv.example";

            public const string COMPANY_WEBSITE = "http://www.vendor-two.example";
            public const string COMPANY_SUPPORT_WEBSITE = "http://support.vendor-two-tv.example";
            /// <summary>
            /// Unlike the constants above, this is a static field, so it can be changed at run
            /// time. The product-specific support URLs below are derived from it on each read.
            /// </summary>
            public static string SUPPORT_SITE = "https://support.vendor-two-tv.example/";

            /// <summary>
            /// These tool paths are fixed once at type initialization and are not checked for
            /// existence here.
            /// </summary>
            public static string TestPatternDefault = ApplicationDirectory + "\\Patterns";
            public static string diffExe = ApplicationDirectory + "\\diff\\diff.exe";
            public static string MXFdumpExe = ApplicationDirectory + "\\mxfdump.exe";
            public static string MediaInfo = ApplicationDirectory + "\\mediainfo.exe";
            public static string DoviXML = ApplicationDirectory + "\\dovixml.exe";

            public static string Wkhtmltopdf = Path.Combine(ApplicationDirectory, "wkhtmltopdf.exe");

            public static string SdiVersionDetect = Path.Combine(ApplicationDirectory, "SdiVersionDetect.exe");
            
            /// <summary>
            /// This is the system temp folder. It is separate from the per-process AppTempDirectory
            /// below.
            /// </summary>
            public static string TempFolder = Path.GetTempPath();

            /// <summary>
            /// Every path here points into the ServerSettings subfolder of the public product data
            /// folder. The constants at the end repeat the same file names without any folder.
            /// </summary>
            public class IrisAutoImportServerSettings
            {
                public const string EXTENSION = ".dbs";
                /// <summary>
                /// data>Public>ServerSettings>settings.json
                /// </summary>
                public static string IMPORT_GENERAL_SETTINGS_FROM_FOLDER =
                        Path.Combine(
                            CommonClass.Config.Paths.PRODUCT_PUBLIC,
                            "ServerSettings",
                            "settings.json");

                /// <summary>
                /// data>Public>ServerSettings>IrisAutoImportServerSettings.dbs
                /// </summary>
                public static string IMPORT_FROM_FOLDER =
                        Path.Combine(
                            CommonClass.Config.Paths.PRODUCT_PUBLIC,
                            "ServerSettings",
                            "IrisAutoImportServerSettings.dbs");

                /// <summary>
                /// data>Public>ServerSettings>PersistentIrisAutoImportServerSettings.dbs
                /// </summary>
                public static string IMPORT_PERSISTENT_SERVER_SETTINGS_FROM_FOLDER =
                Path.Combine(
                    CommonClass.Config.Paths.PRODUCT_PUBLIC,
                    "ServerSettings",
                    "PersistentIrisAutoImportServerSettings.dbs");

                /// <summary>
                /// data>Public>ServerSettings>PersistentSettings.json
                /// </summary>
                public static string IMPORT_PERSISTENT_GENERAL_SETTINGS_FROM_FOLDER =
                Path.Combine(
                    CommonClass.Config.Paths.PRODUCT_PUBLIC,
                    "ServerSettings",
                    "PersistentSettings.json");


                /// <summary>
                /// This is a folder, not a file, and sits beside the import files in
                /// ServerSettings.
                /// </summary>
                public static string IMPORTED_FOLDER =
                        Path.Combine(
                            CommonClass.Config.Paths.PRODUCT_PUBLIC,
                            "ServerSettings",
                            "ImportedServerSettings");
                public const string AutoImportFileOnStartup = "IrisAutoImportServerSettings.dbs";
                public const string AutoImportPersistentFileOnStartup = "PersistentIrisAutoImportServerSettings.dbs";
                public const string AutoImportGeneralSettingsOnStartup = "settings.json";
                public const string AutoImportPersistentGeneralSettingsOnStartup = "PersistentSettings.json";
            }

            public static string ApplicationSettingsBaseDirectoryForUser
            {
                get
                {
                    // The per-user settings root comes directly from the shared CommonClass
                    // configuration.
                    return CommonClass.Config.Paths.APP_DATA;
                }
            }
            public static string ApplicationSettingsBaseDirectoryForPublic
            {
                get
                {
                    // The public settings root is the public product data folder plus a "Settings"
                    // subfolder.
                    return Path.Combine(PublicApplicationSettingsBaseDirectory, "Settings");
                }
            }
            public static string ApplicationSettingsBaseDirectory
            {
                get
                {
                    // This flag is read from the public app settings singleton on every call.
                    // GetValueOrDefault turns an unset value into false, so without an explicit
                    // setting the per-user folder is used.
                    bool v = SettingsManagerBase<PublicAppSettingsManager, CommonControls.Code.MainPlayer.ApplicationSettings.PublicAppSettings>.Instance.initSaveSettingsSaveInPublic.GetValueOrDefault();
                    if (v)
                    {
                        return ApplicationSettingsBaseDirectoryForPublic;
                    }
                    else
                    {
                        return ApplicationSettingsBaseDirectoryForUser;
                    }
                }
            }

            /// <summary>
            /// data > public
            /// </summary>
            public static string PublicApplicationSettingsBaseDirectory
            {
                get
                {
                    // Path.Combine with a single element returns that element unchanged, so this
                    // equals PRODUCT_PUBLIC.
                    return Path.Combine(new string[] { CommonClass.Config.Paths.PRODUCT_PUBLIC });
                }
            }

            /// <summary>
            /// data > public > License
            /// </summary>
            public static string LicenseFileDirectory
            {
                get
                {
                    return Path.Combine(CommonClass.Config.Paths.PRODUCT_PUBLIC, "License");
                }
            }

            public class DockingLayoutSetting
            {
                public const string EXTENSION = ".config";
                public const string DATA_EXTENSION = ".layout";
                private const string FOLDER_NAME = "DockingLayout";

                /// <summary>
                /// The value is computed once, when DockingLayoutSetting is first touched, from
                /// whichever settings root was active then. For a root of "D:\Data" it is
                /// "D:\Data\DockingLayout\".
                /// </summary>
                public static string BASE_PATH = Config.Paths.ApplicationSettingsBaseDirectory + "\\" + FOLDER_NAME + "\\";
                public static string CurrentSetting = BASE_PATH + "\\current" + EXTENSION;
                public static string LayoutsFolder = BASE_PATH + "\\Layouts\\";
                /// <summary>
                /// Predefined layouts are read from the install folder, separate from the layouts
                /// saved under the settings root.
                /// </summary>
                public static string SystemPredefinedLayoutsFolder = Config.Paths.ApplicationDirectory + "\\" + FOLDER_NAME + "\\Layouts\\";

                /// <summary>
                /// Uses the standard file-dialog filter format, a description followed by a pattern
                /// and separated by "|".
                /// </summary>
                public const string DIALOG_FILTER = "layout file|*.layout";
            }

            public class ShortcutKeyMappingSetting
            {
                public const string EXTENSION = ".json";
                private const string FOLDER_NAME = "Shortcut Keys Profiles";

                /// <summary>
                /// Only SType.APPLICATION resolves to the install folder. Every other value falls to the
                /// settings base directory. The result ends in a backslash so a file name can be
                /// appended directly.
                /// </summary>
                public static string GetBasePath(ShortcutKeyMappingSettingsData.SType type)
                {
                    // path stays null only if the chosen directory property returns null.
                    string path = null;
                    switch (type)
                    {
                        case ShortcutKeyMappingSettingsData.SType.APPLICATION:
                            path = Config.Paths.ApplicationDirectory;
                            break;
                        case ShortcutKeyMappingSettingsData.SType.USER:
                        default:
                            path = Config.Paths.ApplicationSettingsBaseDirectory;
                            break;
                    }

                    // A null base is passed on as null instead of producing a path that starts
                    // with "\".
                    if (path == null)
                        return null;

                    // For USER with a settings root of "D:\Data", this gives "D:\Data\Shortcut
                    // Keys Profiles\".
                    path = path + "\\" + FOLDER_NAME + "\\";

                    return path;
                }

                public static string GetSavePath(ShortcutKeyMappingSettingsData d)
                {
                    // Uses the data object's type and file name. The object itself must not be
                    // null.
                    return GetSavePath(d.type, d.fileName);
                }
                public static string GetSavePath(ShortcutKeyMappingSettingsData.SType type, string fileName)
                {
                    string path = GetBasePath(type);
                    if (path == null)
                        return null;

                    // fileName is expected without an extension, because ".json" is appended. For
                    // example, "Default" becomes "...\Shortcut Keys Profiles\Default.json".
                    path = path + fileName + EXTENSION;
                    return path;
                }
            }

            public static string HelpFile
            {
                get
                {
                    // The disk is checked on every read. A locally installed manual is preferred,
                    // otherwise the online copy under the product's support folder is used, which
                    // requires ProductInfo.
                    string fName = "Manual.pdf";

                    string appPath = ApplicationDirectory + "\\Documents\\" + fName;
                    if (File.Exists(appPath))
                    {
                        return appPath;
                    }
                    else
                    {
                        return Path.Combine(SUPPORT_SITE_PRODUCT_BASE_DIRECTORY, fName);
                    }
                }
            }

            public class LicensingInformation
            {
                private const string FOLDER_NAME = "LicensingInformation";

                public static string basePath = Config.Paths.ApplicationDirectory + "\\" + FOLDER_NAME;
                public static string EULA = basePath + "\\eula.html";

                public static string thirdPartyCopyright = basePath + "\\ThirdPartyCopyright\\copyright.html";

                public static Uri URI_thirdPartyCopyright;
                public static Uri URI_EULA;

                /// <summary>
                /// A static constructor runs once, before the first access to any member of this
                /// class.
                /// </summary>
                static LicensingInformation()
                {
                    // URI_thirdPartyCopyright is set here whether or not the file exists. URI_EULA
                    // stays null when eula.html is missing, so callers must check it.
                    URI_thirdPartyCopyright = new Uri(thirdPartyCopyright);

                    if (File.Exists(EULA))
                    {
                        URI_EULA = new Uri(EULA);
                    }

                    if (File.Exists(thirdPartyCopyright))
                    {
                        URI_thirdPartyCopyright = new Uri(thirdPartyCopyright);
                    }
                }
            }

            public class Documents
            {
                private const string FOLDER_NAME = "Documents";

                /// <summary>
                /// These paths are fixed at type initialization and are not checked for existence.
                /// helpManual is the same file that HelpFile looks for.
                /// </summary>
                public static string basePath = Config.Paths.ApplicationDirectory + "\\" + FOLDER_NAME;

                public static string helpManual = basePath + "\\Manual.pdf";
                public static string releaseNote = basePath + "\\Release Note.pdf";
                public static string quickStartGuide = basePath + "\\Quick Start Guide.pdf";
            }

            public static string SUPPORT_SITE_PRODUCT_BASE_DIRECTORY
            {
                get
                {
                    // The URL is recomputed on each read from SUPPORT_SITE and the product's
                    // support folder, so it reflects later changes to either. It needs ProductInfo
                    // to be set.
                    return Path.Combine(Paths.SUPPORT_SITE, Config.ProductInfo.SupportSite_ProductFolder);
                }
            }

            public static string ONLINE_HOMEPAGE
            {
                get
                {
                    return Path.Combine(SUPPORT_SITE_PRODUCT_BASE_DIRECTORY, "home.html");
                }
            }

            public static string CHECK_VERSION_XML_PATH
            {
                get
                {
                    return Path.Combine(Paths.SUPPORT_SITE_PRODUCT_BASE_DIRECTORY, "version.xml");
                }
            }

            public static string WEBAPI_URL_BASE
            {
                get
                {
                    // Unlike the product URLs, the web API root does not depend on ProductInfo.
                    return Path.Combine(Paths.SUPPORT_SITE, "webapi");
                }
            }

            public static string SignInLogDirectory
            {
                get
                {
                    // This and the following log and cache folders are recomputed on each read
                    // under the current settings root, so they follow the public/user flag. None
                    // of them is created here.
                    return Path.Combine(Paths.ApplicationSettingsBaseDirectory, "SignIn");
                }
            }

            public static string MetaFarmHarvestingLogDirectory
            {
                get
                {
                    return Path.Combine(Paths.ApplicationSettingsBaseDirectory, "MetaFarmHarvestingServiceLogs");
                }
            }

            public static string CaptionsCommandLineProcessorLogDirectory
            {
                get
                {
                    return Path.Combine(Paths.ApplicationSettingsBaseDirectory, "CaptionsCommandLineProcessorLogs");
                }
            }

            public static string CaptionsCommandLineProcessorCache
            {
                get
                {
                    return Path.Combine(Paths.ApplicationSettingsBaseDirectory, "CaptionsCommandLineProcessorCache");
                }
            }

            /// <summary>
            /// Cache for AppTempParentDirectory. A null result is not cached, so the next read
            /// tries to resolve it again.
            /// </summary>
            private static string _AppTempParentDirectory;

            public static void AppTempDirectory_AttachHandler()
            {
                // Outside a WPF application, Application.Current is null and no exit cleanup is
                // attached.
                var currentApp = Application.Current;
                if (currentApp != null)
                {
                    // Subscribing runs on the Application's dispatcher thread. Removing the
                    // handler before adding it leaves exactly one subscription, even when this
                    // method is called more than once.
                    currentApp.Dispatcher.Invoke(() => {
                        currentApp.Exit -= CurrentApp_Exit;
                        currentApp.Exit += CurrentApp_Exit;
                    });
                }
            }

            public static string AppTempParentDirectory
            {
                get
                {
                    if (_AppTempParentDirectory == null)
                    {
                        // The override wins when it is non-empty. Otherwise the temp folder from
                        // the general app settings is used. The null-conditionals return null when
                        // the settings or their general section are not loaded yet.
                        if (!OverriddenAppTempParentDirectory.IsNullOrEmpty(true))
                        {
                            _AppTempParentDirectory = OverriddenAppTempParentDirectory;
                        }
                        else
                        {
                            _AppTempParentDirectory = AppSettingsManager.Instance.data?.general?.getTempFolderPath();
                        }
                    }
                    return _AppTempParentDirectory;
                }
            }

            /// <summary>
            /// can change dynimcally
            /// </summary>
            public static string AppTempDirectory
            {
                // The path is built once as parent plus prefix plus process ID, for example
                // "D:\Temp" with PID 4312 gives "D:\Temp\Iris.Temp.4312". Every read then creates
                // the folder if it is missing. Path.Combine rejects a null parent, so
                // AppTempParentDirectory must resolve to a value first.
                get
                {
                    if (_AppTempDirectory == null)
                    {
                        _AppTempDirectory = Path.Combine(AppTempParentDirectory, AppTempDirectoryPrefix + Process.GetCurrentProcess().Id.ToString());
                    }
                    DirectoryHelper.CreateDirectoryIfNotExist(_AppTempDirectory, false);
                    return _AppTempDirectory;
                }
            }

            public static void UpdateTempDirectoryLocationFromAppSettings()
            {
                // The old folder and its contents are deleted before the location changes. Errors
                // are swallowed, so locked files can leave it behind.
                if (_AppTempDirectory != null)
                {
                    try
                    {
                        if (Directory.Exists(_AppTempDirectory))
                        {
                            Directory.Delete(_AppTempDirectory, true);
                        }
                    }
                    catch (Exception)
                    {
                    }
                }

                // Both caches are cleared together. If only the child were cleared, the next read
                // would rebuild the folder under the old parent.
                _AppTempDirectory = null;
                _AppTempParentDirectory = null;
                // These reads re-resolve the parent and create the new temp folder immediately,
                // instead of waiting for the first use.
                var d = AppTempParentDirectory;
                d = AppTempDirectory;
            }

            private static void CurrentApp_Exit(object sender, ExitEventArgs e)
            {
                // Registered by AppTempDirectory_AttachHandler, so the process's temp folder is
                // removed when the application exits.
                DeleteAppTempDirectory(true);
            }

            public static void HousekeepUnusedAppTempDirectoryAsync()
            {
                // This is fire-and-forget on the thread pool. Nobody waits for the scan, and it
                // swallows its own exceptions.
                Task.Run(() =>
                {
                    HousekeepUnusedAppTempDirectory();
                });
            }

            public static void HousekeepUnusedAppTempDirectory()
            {
                try
                {
                    var d = new DirectoryInfo(AppTempParentDirectory);
                    if (d != null)
                    {
                        // Only top-level folders that start with the temp prefix are examined, so
                        // unrelated folders in the same parent are left alone.
                        var tmpSubDirs = d.GetDirectories(AppTempDirectoryPrefix + "*", SearchOption.TopDirectoryOnly);
                        if (tmpSubDirs != null)
                        {
                            foreach (var tmpSubDir in tmpSubDirs)
                            {
                                var subDirectoryName = tmpSubDir.Name.Replace(AppTempDirectoryPrefix, "");
                                int subDirectoryProcessId = -1;
                                // Folders whose suffix does not parse as an integer are skipped
                                // and kept.
                                if (Int32.TryParse(subDirectoryName, out subDirectoryProcessId))
                                {
                                    bool processIdRunning = false;
                                    try
                                    {
                                        // GetProcessById throws when no process has that ID, so
                                        // reaching the next line means the owner is alive. The
                                        // current process's own folder is always kept. A folder
                                        // whose ID has been reused by another running process is
                                        // also kept.
                                        Process p = Process.GetProcessById(subDirectoryProcessId);
                                        processIdRunning = true;
                                    }
                                    catch (Exception ex)
                                    {
                                    }
                                    if (!processIdRunning)
                                    {
                                        // The folder is deleted recursively. A failure here is
                                        // caught by the outer handler and ends the scan of the
                                        // remaining folders.
                                        tmpSubDir.Delete(true);
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {

                }
            }

            public static void DeleteAppTempDirectory(bool deleteDirWithOtherProcessIds = true)
            {
                // Reading through the AppTempDirectory getter builds the path if needed and
                // creates the folder before it is deleted. Deletion errors, such as files still in
                // use, are swallowed.
                string tmpDir = AppTempDirectory;

                try
                {
                    if (tmpDir != null && Directory.Exists(tmpDir))
                    {
                        Directory.Delete(tmpDir, true);
                    }
                }
                catch (Exception ex)
                {

                }
            }
        }

        public class FileDialogFilters
        {
            /// <summary>
            /// Each entry lists one extension. Playlist types (.xml, .m3u8) are included, so
            /// IS_SUPPORTED_VIDEO also accepts playlists. Several entries share a description.
            /// </summary>
            public static readonly List<FD_Filter> VIDEO_FORMATS = new List<FD_Filter>()
            {
                new FD_Filter(){ description = "MXF files", exts=new List<string>(){".mxf"} },
                new FD_Filter(){ description = "Encrypted MXF files", exts=new List<string>(){".emxf"} },
                new FD_Filter(){ description = "AVI files", exts=new List<string>(){".avi"} },
                new FD_Filter(){ description = "QuickTime files", exts=new List<string>(){".mov"} },
                new FD_Filter(){ description = "Matroska files", exts=new List<string>(){".mkv"} },
                new FD_Filter(){ description = "Cineon DPX files", exts=new List<string>(){".dpx"} },
                new FD_Filter(){ description = "TIF files", exts=new List<string>(){".tif"} },
                new FD_Filter(){ description = "TIFF files", exts=new List<string>(){".tiff"} },
                new FD_Filter(){ description = "OpenEXR files", exts=new List<string>(){".exr"} },
                new FD_Filter(){ description = "MPEG files", exts=new List<string>(){".mpg"} },
                new FD_Filter(){ description = "MPEG4 files", exts=new List<string>(){".mp4"} },
                new FD_Filter(){ description = "MPEG TS files", exts=new List<string>(){".m2t"} },
                new FD_Filter(){ description = "MPEG TS files", exts=new List<string>(){".m2ts"} },
                new FD_Filter(){ description = "Transport Stream Files", exts=new List<string>(){".trp"} },
                new FD_Filter(){ description = "Transport Stream Files", exts=new List<string>(){".ts"} },
                new FD_Filter(){ description = "GXF files", exts=new List<string>(){".gxf"} },
                new FD_Filter(){ description = "Windows Media files", exts=new List<string>(){".wmv"} },
                new FD_Filter(){ description = "MPEG Video files", exts=new List<string>(){".m2v"} },
                new FD_Filter(){ description = "Canopus Video files", exts=new List<string>(){".m2p"} },
                new FD_Filter(){ description = "Bitmap files", exts=new List<string>(){".bmp"} },
                new FD_Filter(){ description = "GIF files", exts=new List<string>(){".gif"} },
                new FD_Filter(){ description = "JPEG files", exts=new List<string>(){".jpg"} },
                new FD_Filter(){ description = "PNG files", exts=new List<string>(){".png"} },
                new FD_Filter(){ description = "TARGA files", exts=new List<string>(){".tga"} },
                new FD_Filter(){ description = "JPEG2000 files", exts=new List<string>(){".jp2"} },
                new FD_Filter(){ description = "Playlist files", exts=new List<string>(){".xml"} },
                new FD_Filter(){ description = "M3U8 Playlist files", exts=new List<string>(){".m3u8"} },
            };

            /// <summary>
            /// Several entries overlap VIDEO_FORMATS (.mxf, .emxf, .avi, .mov, .wmv). These
            /// duplicates are removed when OPENABLE_FORMATS merges the two lists.
            /// </summary>
            public static readonly List<FD_Filter> AUDIO_FORMATS = new List<FD_Filter>()
            {
                new FD_Filter(){ description = "MXF files", exts=new List<string>(){".mxf"} },
                new FD_Filter(){ description = "Encrypted MXF files", exts=new List<string>(){".emxf"} },
                new FD_Filter(){ description = "AVI files", exts=new List<string>(){".avi"} },
                new FD_Filter(){ description = "QuickTime files", exts=new List<string>(){".mov"} },
                new FD_Filter(){ description = "Wave files", exts=new List<string>(){".wav"} },
                new FD_Filter(){ description = "Windows Media files", exts=new List<string>(){".wmv"} },
                new FD_Filter(){ description = "Windows Media Audio files", exts=new List<string>(){".wma"} },
                new FD_Filter(){ description = "MP3 files", exts=new List<string>(){".mp3"} },
                new FD_Filter(){ description = "Dolby Audio files", exts=new List<string>(){".ac3", ".ec3"} },
                new FD_Filter(){ description = "AAC files", exts=new List<string>(){".aac"} },
                new FD_Filter(){ description = "FLAC files", exts=new List<string>(){".flac"} },
                new FD_Filter(){ description = "Dolby Atmos files", exts=new List<string>(){".atmos"} },
            };

            /// <summary>
            /// These caches are built on first read by their getters and then reused, so later
            /// edits to the source lists are not reflected.
            /// </summary>
            static List<FD_Filter> _OPENABLE_FORMATS = null;

            static List<FD_Filter> _OPENABLE_FORMATS_FOR_DIALOG = null;

            static List<FD_Filter> _SUPPORTED_AUDIO_FOR_DIALOG = null;

            public static List<FD_Filter> OPENABLE_FORMATS
            {
                get
                {
                    if (_OPENABLE_FORMATS == null)
                    {
                        var l = new List<FD_Filter>();
                        l.AddRange(Config.FileDialogFilters.VIDEO_FORMATS);
                        l.AddRange(Config.FileDialogFilters.AUDIO_FORMATS);
                        // Filters are grouped by their extension list and only the first of each
                        // group is kept. Video entries are added first, so for .mxf the video
                        // entry survives and the audio duplicate is dropped.
                        _OPENABLE_FORMATS = l.GroupBy(a=>a.exts.sJoin(",")).Select(a=>a.First()).ToList();
                    }
                    return _OPENABLE_FORMATS;
                }
            }
            public static List<FD_Filter> OPENABLE_FORMATS_FOR_DIALOG
            {
                get
                {
                    if (_OPENABLE_FORMATS_FOR_DIALOG == null)
                    {
                        // The list is copied so that inserting the summary entry does not change
                        // the cached OPENABLE_FORMATS.
                        var l = new List<FD_Filter>(OPENABLE_FORMATS);
                        // The combined extension list is computed before Insert runs, so the
                        // summary entry does not include its own extensions. "All files" is
                        // appended last.
                        l.Insert(0, new FD_Filter() {
                            description = "Supported Media files or Playlist files",
                            exts = l.SelectMany(a => a.exts).ToList()
                        });
                        l.Add(new FD_Filter() { description = "All files", exts = new List<string>() { ".*" } });
                        _OPENABLE_FORMATS_FOR_DIALOG = l;
                    }
                    return _OPENABLE_FORMATS_FOR_DIALOG;
                }
            }

            /// <summary>
            /// can be Actual Video or Playlist File
            /// </summary>
            public static bool IS_SUPPORTED_VIDEO(string path)
            {
                // A path with no extension gives "", which matches no filter, so the result is
                // false. path must not be null.
                string ext = Path.GetExtension(path).ToLower();
                return VIDEO_FORMATS.Any(f => f.exts.Contains(ext, StringComparer.OrdinalIgnoreCase));
            }

            public static bool IS_SUPPORTED_OPENABLE_FILES(string path)
            {
                string ext = Path.GetExtension(path).ToLower();
                // This checks the merged video and audio list, so an audio-only type such as .wav
                // passes here but fails IS_SUPPORTED_VIDEO.
                return OPENABLE_FORMATS.Any(f => f.exts.Contains(ext, StringComparer.OrdinalIgnoreCase));
            }

            public static List<FD_Filter> SUPPORTED_AUDIO_FOR_DIALOG
            {
                get
                {
                    if (_SUPPORTED_AUDIO_FOR_DIALOG == null)
                    {
                        var l = new List<FD_Filter>();
                        l.AddRange(Config.FileDialogFilters.AUDIO_FORMATS);
                        // The summary entry goes first and collects every audio extension. "All
                        // files" is appended last.
                        l.Insert(0, new FD_Filter() {
                            description = "Supported Audio files",
                            exts = l.SelectMany(a => a.exts).ToList()
                        });
                        l.Add(new FD_Filter() { description = "All files", exts = new List<string>() { ".*" } });
                        _SUPPORTED_AUDIO_FOR_DIALOG = l;
                    }
                    return _SUPPORTED_AUDIO_FOR_DIALOG;
                }
            }

            /// <summary>
            /// A single filter carries all caption and subtitle extensions, including .mxf and
            /// .xml, which are shared with media and playlist files.
            /// </summary>
            public static readonly List<FD_Filter> SUBTITLE_FORMATS = new List<FD_Filter>()
            {
                new FD_Filter(){description = "Supported Captions/Subtitles files", exts=new List<string>(){".ast", ".cap", ".csv", ".dfxp", ".fpc", ".itt", ".mxf", ".pac", ".scc", ".smi", ".son", ".srt", ".stl", ".sub", ".ttml", ".vtt", ".webvtt", ".xml", ".890" } }
            };

            /// <summary>
            /// This is the same filter without .mxf. Select is deferred, so each enumeration
            /// creates new FD_Filter objects from SUBTITLE_FORMATS as it is at that moment.
            /// </summary>
            public static readonly IEnumerable<FD_Filter> SUBTITLE_FORMATS_AUTOLOAD = SUBTITLE_FORMATS.Select(s => new FD_Filter() { description = s.description, exts = s.exts.Where(e => !string.Equals(e, ".mxf", StringComparison.OrdinalIgnoreCase)).ToList() });

            static List<FD_Filter> _SUPPORTED_SUBTITLE_FOR_DIALOG = null;
            public static List<FD_Filter> SUPPORTED_SUBTITLE_FOR_DIALOG
            {
                get
                {
                    if (_SUPPORTED_SUBTITLE_FOR_DIALOG == null)
                    {
                        var l = new List<FD_Filter>();
                        l.AddRange(Config.FileDialogFilters.SUBTITLE_FORMATS);
                        // Unlike the audio and video dialog lists, no summary entry is inserted,
                        // because SUBTITLE_FORMATS already holds one combined filter.
                        l.Add(new FD_Filter() { description = "All files", exts = new List<string>() { ".*" } });
                        _SUPPORTED_SUBTITLE_FOR_DIALOG = l;
                    }
                    return _SUPPORTED_SUBTITLE_FOR_DIALOG;
                }
            }

            public static readonly List<FD_Filter> SUPPORTED_QUAMEROER = new List<FD_Filter>()
            {
                new FD_Filter() { description = "Supported QC Report files", exts=new List<string>(){".xml", ".json"} },
                new FD_Filter() { description = "All files", exts=new List<string>(){".*"} }
            };

            public static readonly List<FD_Filter> SUPPORTED_SEGMENTDATA = new List<FD_Filter>()
            {
                new FD_Filter() { description = "Supported Segment Data files", exts=new List<string>(){".xml"} },
                new FD_Filter() { description = "All files", exts=new List<string>(){".*"} }
            };
            /// <summary>
            /// These are plain extensions, not dialog filters. Every one of them also appears in
            /// VIDEO_FORMATS.
            /// </summary>
            public static readonly List<string> IMAGE_SEQUENCE_FILE_EXTENSIONS = new List<string>() { ".dpx", ".exr", ".tif", ".tiff", ".bmp", ".gif", ".jpg", ".png", ".tga", ".jp2" };

            /// <summary>
            /// This list is wider than the video image types and includes alternates such as .jpeg,
            /// .dib and .targa.
            /// </summary>
            public static readonly List<string> CUSTOM_IMAGE_OVERLAY_FORMATS = new List<string>() { ".bmp", ".jpg", ".jpeg", ".gif", ".png", ".dib", ".tga", ".targa", ".tif", ".tiff" };
            public static readonly List<FD_Filter> CUSTOM_IMAGE_OVERLAY_FORMATS_FOR_DIALOG = new List<FD_Filter>()
            {
                new FD_Filter(){ description="Supported Image files", exts=CUSTOM_IMAGE_OVERLAY_FORMATS },
                new FD_Filter(){ description="All files", exts=new List<string>(){ ".*" } }
            };

            public static readonly List<FD_Filter> DOLBY_VISION_METADATA_XML = new List<FD_Filter>()
            {
                new FD_Filter() { description="Dolby Vision Metadata XML Files", exts = new List<string>(){".xml"} }
            };


            /// <summary>
            /// These are raw dialog filter strings in "description|pattern" pairs, used directly
            /// instead of FD_Filter lists.
            /// </summary>
            public const string DOLBY_VISION_VALIDATE_BY_METAFIER_RESULT_SAVE = "Text (.txt)|*.txt|All files|*.*";

            public const string FILE_PROPERTIES_SAVE = "Text (.txt)|*.txt|All files|*.*";

            public const string EXPORT_ASSETS_ERRORS_SAVE = "CSV (.csv)|*.csv|All files|*.*";

            public const string EXPORT_FILE_DIFF_IN_XML = "XML (.xml)|*.xml|All files|*.*";

            public const string EXPORT_FILE_DIFF_IN_PDF = "PDF (.pdf)|*.pdf|All files|*.*";

            public const string EXPORT_FILE_DIFF_IN_CSV = "CSV (.csv)|*.csv|All files|*.*";

            /// <summary>
            /// The first pair joins both patterns with ";", so one choice shows .mxf and .emxf
            /// files together.
            /// </summary>
            public const string TEST_PATTERN = "Test Pattern files|*.mxf;*.emxf|MXF files (*.mxf)|*.mxf|Encrypted MXF files (*.emxf)|*.emxf";
        }

        public class StringFormats
        {
            /// <summary>
            /// The escaped colons and dot are literal separators in a TimeSpan custom format. A
            /// span of 1 h 2 min 3.5 s prints as "01:02:03.500". The hh specifier shows only the
            /// hours part, so whole days are left out.
            /// </summary>
            public const string TIME = "{0:hh\\:mm\\:ss\\.fff}";
        }
    }
}
