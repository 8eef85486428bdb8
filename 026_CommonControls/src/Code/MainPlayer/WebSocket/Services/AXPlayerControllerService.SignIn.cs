/*
 * Answers calls from a remote web client: two async lookups and a synchronous sign-in that brings
 * the player into a logged-in state. The two lookups send their work through TaskRun, and each one
 * returns settings or database rows. signIn first checks and decodes its inputs, returning early
 * if any check fails. It then writes the Iris Server connection settings and runs the database
 * login on the WPF dispatcher thread. Afterward it turns on product features and builds the
 * returned SignInResult from the logged-in user, the stored settings, the license state and any
 * environment profile loaded during login. Any exception from these steps becomes the result's
 * error message.
 */
using CommonClass;
using CommonClass.Applications;
using static CommonControls.Code.API.Controllers.AuthenticationController;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using static CommonControls.Code.MainPlayer.Data.Annotations;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.Diagnostics;
using CommonControls.Code.MainPlayer.EnvironmentManager;
using CommonControls.Code.MainPlayer.EnvironmentManager.Profiles.Data;
using CommonControls.Code.MainPlayer.FileCache;
using CommonControls.Code.MainPlayer.Playlist;
using CommonControls.Code.MainPlayer.Projects;
using CommonControls.Code.MainPlayer.WebSocket.Data;
using CommonControls.Code.MainPlayer.WebSocket.IrisAppSettings.Data;
using DatabaseCOM;
using Ionic.Zip;
using IrisServer;
using IrisWebServerLibrary;
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXVELIO;
using IXVELIO.Database;
using IXVELIO.DataTypeHandle;
using IXVELIO.Diagnostics;
using IXVELIO.IO;
using IXVELIO.ProgramPattern;
using IXVELIO.Security;
using IXVELIO.WPF;
using SubtitleConverter;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Odbc;
using System.Linq;
using System.Linq.Expressions;
using System.Net.WebSockets;
using System.Reactive.Linq;
using System.Threading.Tasks;
using System.Timers;
using System.Web;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Threading;
using WampSharp.V2;
using WampSharp.V2.Binding;
using WampSharp.V2.Binding.Parsers;
using WampSharp.V2.Client;
using WampSharp.V2.Core.Contracts;
using WampSharp.V2.Fluent;
using WampSharp.V2.Realm;
using WampSharp.V2.Rpc;
using WampSharp.V2.Wamp;
using static CommonControls.Code.MainPlayer.WebSocket.IrisAppSettings.Data.Settings;
using Log = CommonControls.Code.MainPlayer.Diagnostics.Log;
using Config = CommonControls.Code.MainPlayer.ApplicationSettings.Config;


namespace CommonControls.Code.MainPlayer.WebSocket.Services
{
    public partial class AXPlayerControllerService : IAXPlayerControllerService
    {
        public async Task<IEnumerable<IrisDB.cPostGresDatabase.EnvironmentProfilePreset_Data>> getAllEnvironmentProfilePresetsWithoutDataJsonFromDB()
        {
            // The database work runs inside TaskRun, and null is what the lambda returns when the
            // query throws, so a caller sees null both when loading failed and when the query
            // itself produced no list.
            return await TaskRun(null, () =>
            {
                IEnumerable<IrisDB.cPostGresDatabase.EnvironmentProfilePreset_Data> presets = null;
                try
                {
                    // Each call opens its own database instance from the annotation project
                    // manager, and the using block disposes it even when the query throws before
                    // CloseConnection is reached.
                    using (var db = Singleton<AnnotationProjectManager>.Instance.getDbNewInstance())
                    {
                        presets = db.EnvironmentProfile_GetAllEnvironmentProfilePresetsWithoutDataJson();
                        db.CloseConnection();
                    }
                }
                catch (Exception e)
                {
                }
                return presets;
            }, false);
        }

        public async Task<CaptionsDecoderLibrary.CaptionsDecoderLibrary.cPACCodePages> getPACCodePages()
        {
            // The object with both code pages set to 0 is passed as TaskRun's first argument,
            // ahead of the lambda that reads the real values.
            return await TaskRun(new CaptionsDecoderLibrary.CaptionsDecoderLibrary.cPACCodePages()
            {
                CodePage1 = 0,
                CodePage2 = 0
            }, () =>
            {
                var settings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                // Both PAC subtitle code pages come straight from the saved subtitle settings and
                // are cast to int for the caption decoder's type.
                var result = new CaptionsDecoderLibrary.CaptionsDecoderLibrary.cPACCodePages()
                {
                    CodePage1 = (int)settings.subtitle.pacSubtitleCodePage,
                    CodePage2 = (int)settings.subtitle.pacSubtitleCodePage2
                };

                return result;
            }, false);
        }
        
        /// <summary>
        /// Returns a SignInResult rather than throwing. errMsg holds the first reported problem,
        /// and success is set to true only at the end of the main path. irisServerCredentials is
        /// required. When usernameIsAuthenticated is true the password may be empty. A non-null
        /// authenticateAPIResultInJson must be an encrypted JSON Authenticate result.
        /// </summary>
        public SignInResult signIn(string username, string password, bool usernameIsAuthenticated, DBCredentials irisServerCredentials, string authenticateAPIResultInJson, 
            string productID, string versionForLogging, string fileCacheSettingsInJson, string customerID = null, int? groupID = null)
        {
            Singleton<Log>.Instance.AddAccessToFile("WAMP call - Received WAMP call to sign in user + " + username);

            SignInResult rs = new SignInResult();
            if (username != null)
            {
                username = username.Trim();
            }
            if (password != null)
            {
                password = password.Trim();
            }

            //Encrypt the password
            string sEncryptedPassword = null;
            // If encryption throws, sEncryptedPassword stays null and that null is what is passed
            // to the login call later on.
            IXVELIO.Security.Cryptography.StringCrypt sc = new IXVELIO.Security.Cryptography.StringCrypt();
            try
            {
                sEncryptedPassword = sc.Encrypt(password);
            }
            catch (Exception err)
            {
            }

            // Only the first failing check sets errMsg here, for example an empty username hides a
            // missing password. The code does not return yet, so the block that parses the
            // authentication result can still overwrite this message.
            if (username.IsNullOrEmpty())
            {
                rs.errMsg = "Please provide username";
            }
            else if (!usernameIsAuthenticated && password.IsNullOrEmpty())
            {
                rs.errMsg = "Please provide password";
            }

            else if (irisServerCredentials == null)
            {
                rs.errMsg = "Please provide Iris Server credentials";
            }

            Singleton<Log>.Instance.AddAccessToFile("WAMP call - parsing API parameters prior to making API call");
            Authenticate_APIResult.Authenticate_APIResponse.Result authenticateAPIResult = null;
            // A null value means no prior API authentication was supplied and the step is skipped.
            // Only a supplied but blank string is rejected.
            if (authenticateAPIResultInJson != null)
            {
                //if the parameter is passed, then it cannot be empty
                if (authenticateAPIResultInJson.IsNullOrEmpty(true))
                {
                    rs.errMsg = "authenticateAPIResultInJson cannot be empty string";
                }
                else
                {
                    Encryptor encrypt = new Encryptor();
                    try
                    {
                        Singleton<Log>.Instance.AddAccessToFile("WAMP call - begin decrypting authenticatre API result");
                        // The string is decrypted first and then deserialized. If either step
                        // throws, errMsg is replaced with the parse failure message.
                        string authenticateAPIResultInJsonDecrypted = encrypt.Decrypt(authenticateAPIResultInJson);
                        authenticateAPIResult = Newtonsoft.Json.JsonConvert.DeserializeObject<Authenticate_APIResult.Authenticate_APIResponse.Result>(authenticateAPIResultInJsonDecrypted);
                        Singleton<Log>.Instance.AddAccessToFile("WAMP call - finished decrypted authenticatre API result");
                        // The API access token is replaced only when the decoded result actually
                        // carries a non-empty token, so any earlier token is kept otherwise.
                        if (authenticateAPIResult != null && !authenticateAPIResult.access_token.IsNullOrEmpty())
                        {
                            axPlayerController.api.AccessToken = authenticateAPIResult.access_token;
                        }
                    }
                    catch (Exception e)
                    {
                        rs.errMsg = "failed to parse authentication API result from authenticateResultInJson";
                    }
                }
            }

            // Any problem found during validation or decoding ends the call here, before settings,
            // the database or product features are touched.
            if (!rs.errMsg.IsNullOrEmpty())
            {
                return rs;
            }

            try
            {
                // Only these two product IDs mark an Anywhere Play sign-in. Any other ID leaves
                // Config.ProductInfo as it was and skips feature activation and the
                // Anywhere-specific settings load.
                bool isIrisQCAnywherePlay = productID == "IRIS_ANYWHERE_PLAY" || productID == "IRIS_ANYWHERE_PLAY_PLUS";
                if (productID == "IRIS_ANYWHERE_PLAY")
                {
                    Config.ProductInfo = CommonClass.Applications.Products.IRIS_QC_PRO_ANYHERE_PLAY;
                }
                else if (productID == "IRIS_ANYWHERE_PLAY_PLUS")
                {
                    Config.ProductInfo = CommonClass.Applications.Products.IRIS_QC_PRO_ANYHERE_PLAY_PLUS;
                }
                Config.VersionForLoggingForIrisAnywhere = versionForLogging;

                EnvironmentProfile profileLoaded = null;
                var aPM = this.wampHostManager.annotationProjectManager;

                // The handler keeps the last profile the environment profile manager reports while
                // this sign-in runs. That profile's docking layout later takes priority over the
                // one stored in the database.
                EventHandler<EnvironmentProfileManager.ProfileLoadedEventArgs> profileLoadedEvent = (sender, e) =>
                {
                    profileLoaded = e.Profile;
                };
                aPM.environmentProfileManager.ProfileLoadedEvent -= profileLoadedEvent;
                aPM.environmentProfileManager.ProfileLoadedEvent += profileLoadedEvent;

                ELOGINRESULT? login_rs = null;
                Projects.LoginResultInfo loginResultInfo = null;

                // Dispatcher.Invoke runs this block synchronously on the UI thread, and any
                // exception it throws, such as the database connection failure, is rethrown here
                // and ends up in the catch below.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    Singleton<Log>.Instance.AddAccessToFile("WAMP call - getting database settings");
                    AppSettings appSettings = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;
                    // The supplied Iris Server credentials are saved into the application settings
                    // before connecting, and the port falls back to 5432, the PostgreSQL default,
                    // when none is given.
                    appSettings.annotations.IPAddress = irisServerCredentials.IPaddress;
                    appSettings.annotations.portNumber = irisServerCredentials.portNo.HasValue ? irisServerCredentials.portNo.Value : 5432;
                    appSettings.annotations.userID = irisServerCredentials.username;
                    appSettings.annotations.password = irisServerCredentials.password;
                    appSettings.Save();

                    var projectController = axPlayerController.annotations.projectController;

                    Singleton<Log>.Instance.AddAccessToFile("WAMP call - trying to make connection to database");
                    cPostGresDatabase db = cPostGresDatabase.Instance();
                    if (db == null)
                    {
                        Singleton<Log>.Instance.AddAccessToFile("WAMP call - could not connect to database server");
                        throw new Exception("WAMP call - Could not connect to Iris Database Server");
                    }

                    Singleton<Log>.Instance.AddAccessToFile("WAMP call - Preparing to authenticate");
                    // The group callback records every group with a non-null ID as an Active
                    // Directory choice in rs.adGroups. If anything later in sign-in throws, the
                    // catch then asks the client to choose a group instead of reporting the
                    // exception text.
                    loginResultInfo = projectController.LoginAndSetupUserAccount(db, username, sEncryptedPassword, groupID, null, false,
                        (groups) =>
                        {
                            if (!groups.IsNullOrEmpty())
                            {
                                var ADgroups = groups.Where(g => g.ID != null);
                                if (!ADgroups.IsNullOrEmpty())
                                {
                                    rs.adGroups = ADgroups.Select(g => new SignInResult.ADGroup()
                                    {
                                        id = g.ID,
                                        name = g.Name
                                    }).ToList();
                                }
                            }
                            return null;
                        }, null, true, usernameIsAuthenticated, authenticateAPIResult, customerID);

                    if (loginResultInfo != null)
                    {
                        login_rs = loginResultInfo.loginResult;
                    }
                }));

                void activateFeaturesForIrisQCAnywherePlay()
                {
                    Applications.Initialization.SetFeaturesForIrisQCAnywherePlay(Config.ProductInfo);
                    this.axPlayerController.SetToolWindowEnableForOCX();

                    this.axPlayerController.updateDirect3dOverlayBasedOnProduct();
                }

                //Need to execute this on main thread because activating features will open the onscreen caption preview windows, and the opening of the 
                //onscreen caption preview windows will try to applying webClientSettingsV1 (which is available in the Settings class), but because the asynchronous
                //call, the javascript message has not been parsed to the webapp --> Settings.webClient = null, and hence may cause crashing
                if (isIrisQCAnywherePlay)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(activateFeaturesForIrisQCAnywherePlay));
                }

                // A null result means LoginAndSetupUserAccount returned no info object, so there
                // is no outcome to report.
                if (login_rs == null)
                {
                    throw new Exception("Unknown error");
                }

                rs.returnCode = login_rs;
                Singleton<Log>.Instance.AddAccessToFile($"WAMP Call - login and setup user account returned with result {login_rs.ToString()}");
                // A failing result only becomes an exception when no user is logged in. If a user
                // is logged in, the code carries on and the client reads the non-success code from
                // rs.returnCode.
                if (this.axPlayerController.annotations.loggedInUser == null)
                {
                    if (login_rs != ELOGINRESULT.SUCCESS)
                    {
                        throw new Exception(login_rs.ToString());
                    }
                }

                IrisUser user = this.axPlayerController.annotations.loggedInUser;
                // groupId uses the user's first group ID, or 1 when the user has no group IDs. For
                // example, GroupIDs [7, 3] gives groupId 7.
                UserData userData = new UserData()
                {
                    id = user.ID,
                    login = user.userName,
                    firstName = user.firstName,
                    lastName = user.lastName,
                    groupId = user.GroupIDs != null && user.GroupIDs.Count > 0 ? user.GroupIDs[0] : 1,
                    groupName = user.groupName,
                    groups = user.getGroupData(),
                    isActiveDirectoryLogin = user.ActiveDirectoryLogin,
                    productID = productID,
                    hasCurioAccess = user.CurioAccess
                };

                rs.user = userData;

                Singleton<Log>.Instance.AddAccessToFile(resources.Strings.WampHostManagerLoadSettings);
                // The database docking layout set here is only a default, because the environment
                // profile check further down may replace it.
                IrisAppSettings.Data.Settings loadedSettings = this.wampHostManager.irisAppSettingsManager.LoadSettings(isIrisQCAnywherePlay);
                if (loadedSettings != null)
                {
                    if (loadedSettings.DataFromDb != null)
                    {
                        rs.browserClientDockingLayout = loadedSettings.DataFromDb.browser_client_docking_layout; //json string /escaped
                    }

                    if (loadedSettings.IrisSettingsData != null && loadedSettings.IrisSettingsData.SettingsForWebClient != null)
                    {
                        this.wampHostManager.irisAppSettingsManager.settingsForWebClient = loadedSettings.IrisSettingsData.SettingsForWebClient;
                    }
                    else
                    {
                        // Clearing the value when the loaded settings carry no web-client section
                        // keeps web-client settings from a previous sign-in from being served to
                        // this user.
                        this.wampHostManager.irisAppSettingsManager.settingsForWebClient = null;
                    }
                }

                if (loginResultInfo != null)
                {
                    SignInResult.LicenseInfo licenseInfo = new SignInResult.LicenseInfo();
                    licenseInfo.licenseStatus = aPM.CurrentLoggedInLicenseStatus;
                    var allowShowHideLicenseExpireOrIsAboutToExpireNotice = aPM.usersSettingsManager.CurrentIrisSettingsStoreToDB;
                    // The notice flag is turned off only when the stored user settings exist and
                    // explicitly hold false. In every other case the LicenseInfo default is sent.
                    if (allowShowHideLicenseExpireOrIsAboutToExpireNotice != null && allowShowHideLicenseExpireOrIsAboutToExpireNotice.showLicenseExpireOrIsAboutToExpireNotice == false)
                    {
                        licenseInfo.showLicenseExpireOrIsAboutToExpireNotice = false;
                    }
                    rs.licenseInfo = licenseInfo;
                }

                // The handler is removed once the login is over, so profiles loaded after sign-in
                // do not change profileLoaded.
                aPM.environmentProfileManager.ProfileLoadedEvent -= profileLoadedEvent;

                //Override browserClientDockingLayout with the docking layout of the loaded environment profile
                if (profileLoaded != null && profileLoaded.Data != null && profileLoaded.Data.IrisAnywhereSetting != null)
                {
                    // The profile's WebClient setting is read only when it is a JObject. Its
                    // dockingLayout token is turned back into a JSON string, and a blank string
                    // leaves the database layout in place.
                    var dockingLayout = (profileLoaded.Data.IrisAnywhereSetting.WebClient as JObject)?["dockingLayout"];
                    if (dockingLayout != null)
                    {
                        var dockingLayoutString = dockingLayout.ToString();
                        if (!dockingLayoutString.IsNullOrEmpty(true))
                        {
                            rs.browserClientDockingLayout = dockingLayoutString;
                        }
                    }
                }

                // Removing before adding keeps exactly one subscription to Apm_PropertyChanged,
                // because a method-group delegate on the same instance and method matches the one
                // already attached when sign-in repeats.
                aPM.PropertyChanged -= Apm_PropertyChanged;
                aPM.PropertyChanged += Apm_PropertyChanged;

                // Playlist items are cleared on the UI thread as part of each sign-in.
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(Singleton<PlaylistManager>.Instance.ClearItems));

                // A new file cache manager replaces the current one only when the supplied JSON
                // deserializes to settings. Otherwise the existing manager stays.
                FileCacheSettings fileCacheSettings = FileCacheSettings.Deserialize(fileCacheSettingsInJson);
                if (fileCacheSettings != null)
                {
                    this.axPlayerController.fileCacheManager = new FileCacheManager(fileCacheSettings);
                }

                Singleton<Log>.Instance.AddAccessToFile(resources.Strings.EndOfWAMPLogin);

                rs.success = true;

                return rs;
            }
            catch (Exception e1)
            {
                // Once Active Directory groups were reported during login, any later failure is
                // shown to the client as a prompt to pick a group rather than as the exception
                // message.
                if (!rs.adGroups.IsNullOrEmpty())
                {
                    rs.errMsg = "Please choose the active directory group";
                }
                else
                {
                    rs.errMsg = e1.Message;    
                }
            }
            // Reached only after an exception, so success is never set to true on this path and
            // errMsg carries the reason.
            return rs;
        }
    }
}
