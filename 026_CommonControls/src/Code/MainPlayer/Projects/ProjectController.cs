/*
 * Signs a user in and prepares the session for the annotation player. LoginAndSetupUserAccount
 * first calls Login, which logs out any auto-logged-in user, fetches the API server config, builds
 * AuthenticateParams (optionally via Active Directory auto-login), and authenticates through the
 * API or a precomputed result. It then calls SetupUserAccount when a group must be chosen, applies
 * a server license, FTP settings and online work mode, and raises SignInSuccessEvent. UI-bound
 * steps run on the application dispatcher, so the UI thread must be free when these methods run on
 * another thread. DisplayLoginErrors maps a failed result to a message box, and
 * OpenProjectWithLogin signs in and then opens a project.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using CommonControls.Code.MainPlayer.Diagnostics;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Database;
using System.ServiceModel;
using IXVELIO.ProgramPattern;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.Applications;
using IrisLicenseGenerator;

namespace CommonControls.Code.MainPlayer.Projects
{
    using Annotations = CommonControls.Code.MainPlayer.Data.Annotations;
	/// <summary>
	/// Holds one Annotations instance, given at construction, and runs every sign-in step against
	/// it, so the instance's logged-in user, FTP and connection state change as a side effect of
	/// these calls.
	/// </summary>
	public class ProjectController
	{
		/// <summary>
		/// Raised from inside the dispatcher callback in LoginAndSetupUserAccount, so handlers run
		/// on the UI thread and only after a SUCCESS result with a non-null user.
		/// </summary>
		public event EventHandler<SignInSuccessEventArgs> SignInSuccessEvent;
		/// <summary>
		/// Passes the password on to subscribers in the event args; with no subscriber the null
		/// check makes this a no-op.
		/// </summary>
		public void OnSignInSuccessEvent(string password)
		{
			if (SignInSuccessEvent != null)
			{
				SignInSuccessEvent(this, new SignInSuccessEventArgs()
				{
					Password = password
				});
			}
		}

		/// <summary>
		/// Carries only the password string handed to OnSignInSuccessEvent.
		/// </summary>
		public class SignInSuccessEventArgs : EventArgs
		{
			public string Password { get; set; }
		}

		/// <summary>
		/// Set once by the constructor and used by every method for logout, FTP setup, online mode
		/// and opening projects.
		/// </summary>
		private Annotations annotations { get; set; }

		public ProjectController(Annotations annotations)
		{
			this.annotations = annotations;
		}

		public LoginResultInfo LoginAndSetupUserAccount(cPostGresDatabase db, string sLoginUsername, string sEncryptedPassword, int? iGroupID, string sGroupName, bool bAutoLoginAD, Func<List<Group>, Group> GetActiveDirectory = null, string sCustomerID = null, bool bIgnoreHardwareLicense = false, bool bUsernameAuthenticated = false, API.Controllers.AuthenticationController.Authenticate_APIResult.Authenticate_APIResponse.Result authenticateAPIResult = null, string fallbackCustomerID = null)
		{
			AXPlayerController annotController = AXPlayerController.Instance(null, false, null);
			Singleton<Log>.Instance.AddAccessToFile("LoginAndSetupUserAccount - Preparing to sign in and set up user account");
			LoginResultInfo loginResultInfo = new LoginResultInfo();


			// Login never returns null: every path ends with an object whose prms holds the
			// parameters it built, which SetupUserAccount and the success branch below read.
			AccountManager.UserAuthenticationDetails rs = Login(db, sLoginUsername, sEncryptedPassword, iGroupID, sGroupName, bAutoLoginAD, sCustomerID, bIgnoreHardwareLicense, bUsernameAuthenticated, authenticateAPIResult, fallbackCustomerID);
			loginResultInfo.user = rs.user;


			// NO_GROUP_SELECTED is handled like SUCCESS, because SetupUserAccount may resolve it
			// by asking the caller to pick a group and authenticating again.
			if (rs.loginResult == Annotations.ELOGINRESULT.SUCCESS || rs.loginResult == Annotations.ELOGINRESULT.NO_GROUP_SELECTED)
			{
				Singleton<Log>.Instance.AddAccessToFile("LoginAndSetupUserAccount - Setting up user account");
				// Replaces loginResultInfo entirely, so its user and loginResult come from
				// SetupUserAccount, which may differ from rs after a re-authentication with a
				// chosen group.
				loginResultInfo = SetupUserAccount(rs, bAutoLoginAD, sCustomerID, bIgnoreHardwareLicense, GetActiveDirectory);
				Singleton<Log>.Instance.AddAccessToFile("LoginAndSetupUserAccount - Completed setting up user account");
			}
			else
			{
				string sLogText = "LoginAndSetupUserAccount - Sign in failed with code: " + rs.loginResult.ToString();
				Singleton<Log>.Instance.AddAccessToFile(sLogText);

				if(rs.loginResult == Annotations.ELOGINRESULT.EXCEPTION)
				{
					Singleton<Log>.Instance.AddAccessToFile("There was an exception during login: " + rs.errorMessage ?? "");
				}

				// On failure the user from rs stays set (it was copied before this branch), so the
				// license block below can still run for it.
				loginResultInfo.loginResult = rs.loginResult;
			}

			// HANDLE LICENSED SERVER
			if (loginResultInfo.user != null && loginResultInfo.user.license == null && !bIgnoreHardwareLicense)
			{
				// prioritise license server over hardware license
				string sLicSrvLicense = null;
				if (!bIgnoreHardwareLicense && LicenseMgr.Instance(null).HasValidLicense)
				{
					sLicSrvLicense = Annotations.CreateServerLicenseFromHardwareLicense(sLoginUsername);
					// Builds a server license from the local hardware license and lets
					// PrioritiseServerLicenses pick the one to keep, using the product's version
					// and license app type.
					loginResultInfo.user.license = LicenseGenerator.PrioritiseServerLicenses(loginResultInfo.user.license, sLicSrvLicense, sLoginUsername, Config.appVersion, Config.ProductInfo.LicAppTypeInString, "389210");
				}
			}

			// Only a full SUCCESS with a user gets FTP and online setup; every other outcome
			// clears the logged-in user in the else branch.
			if (loginResultInfo.loginResult == Annotations.ELOGINRESULT.SUCCESS && loginResultInfo.user != null)
			{
				var annotationsUser = loginResultInfo.user;

				// With no FTP settings the annotations FTP state is reset so settings from an
				// earlier user do not carry over.
				if (annotationsUser.FTPSettings == null)
				{
					annotations.ResetFTP();
				}
				else
				{
					bool bFTPSet = annotations.SetFTP(annotationsUser.FTPSettings, annotationsUser.MaxFTPFileSize);
					// When SetFTP rejects the settings they are cleared on the user object, so
					// later code sees no FTP configured.
					if (!bFTPSet)
					{
						annotationsUser.FTPSettings = null;
					}
				}

				// Invoke is synchronous, so the loginResult change to LICENSE_ISSUE made inside is
				// in place before this method logs and returns it.
				Application.Current.Dispatcher.Invoke(new System.Action(() =>
				{
					WorkOnlineResult wonl = annotations.InitialiseWorkOnline(annotationsUser, false);
					// Starts as true and is cleared only on a successful online initialisation, so
					// any failure there turns the result into LICENSE_ISSUE.
					bool bLicenseIssue=true;
					// Reads the value Login stored in prms: the output of Decrypt, an empty string
					// for AD auto-login, or null if decryption threw.
					string sEncryptedLoginPassword = rs.prms.sLoginPassword;

					string sLogText = "LoginAndSetupUserAccount - " + sLoginUsername + " has successfully signed in";
					Singleton<Log>.Instance.AddAccessToFile(sLogText);

					// The event fires before the online result is checked, so subscribers see it
					// even when the sign-in ends as LICENSE_ISSUE.
					OnSignInSuccessEvent(sEncryptedLoginPassword);
					if (wonl.success)
					{
						// The cast truncates toward zero, so 4.9 days till expiry is reported as
						// 4.
						loginResultInfo.licenseDaysTillExpiry = (int)wonl.dblDaysTillExpiry;
						bLicenseIssue = false;
						LicenseMgr.Instance(null).SetLicensedOptionsForIrisServer();
					}

					if (bLicenseIssue)
					{
						loginResultInfo.loginResult = Annotations.ELOGINRESULT.LICENSE_ISSUE;
					}
				}));
			}
			// HANDLE ERRORS //
			else
			{
				// Covers every non-success outcome, including LICENSE_ISSUE set outside this
				// branch, by clearing the user on the annotations instance.
				annotations.loggedInUser = null;
			}

			// Copied whatever the outcome; DisplayLoginErrors uses it to show the remaining
			// lockout time.
			loginResultInfo.lastFailedLoginTime = rs.lastFailedLoginTime;

			string sLogText2 = "LoginAndSetupUserAccount - Sign in completed with code: " + loginResultInfo.loginResult.ToString();
			Singleton<Log>.Instance.AddAccessToFile(sLogText2);

			return loginResultInfo;
		}

		/// <summary>
		/// Returns authentication details whose loginResult comes from, in order: an early Active
		/// Directory failure, a supplied authenticateAPIResult, or a live API call, with
		/// UNKNOWN_AUTHENTICATION_ERROR when none produced a result.
		/// </summary>
		public AccountManager.UserAuthenticationDetails Login(cPostGresDatabase db, string sLoginUsername, string sEncryptedPassword, int? iGroupID, string sGroupName, bool bAutoLoginAD, string sCustomerID = null, bool bIgnoreHardwareLicense = false, bool bUsernameAuthenticated = false, API.Controllers.AuthenticationController.Authenticate_APIResult.Authenticate_APIResponse.Result authenticateAPIResult = null, string fallbackCustomerID = null)
		{
			var annotController = AXPlayerController.Instance(null, false, null);

			Singleton<Log>.Instance.AddAccessToFile("Sign in - Preparing for sign in");

			// Runs on the UI thread and finishes before sign-in continues, so a previous
			// auto-logged-in session is closed first.
			Application.Current.Dispatcher.Invoke(new System.Action(() =>
			{
				annotations.LogoutAutoLoggedInUser();
			}));

			Singleton<Log>.Instance.AddAccessToFile("Sign in - Getting API server config");
			// Must run before the endpoint is logged and before the api object is used for
			// authentication below.
			Singleton<AnnotationProjectManager>.Instance.apiManager.FetchAPIServerConfig();
			Singleton<Log>.Instance.AddAccessToFile("API EndpointBase = "+ annotController.api.EndpointBase);
			Singleton<Log>.Instance.AddAccessToFile("ServerConfigSource = " + annotController.api.ServerConfigSource);
			Singleton<Log>.Instance.AddAccessToFile("Sign in - Successfully retrieved API server config");

			annotations.CurrentConnectionOpen = true;

			string sLoginPassword = null;
			// A decryption failure is swallowed and leaves sLoginPassword null, which is then what
			// AuthenticateParams carries.
			try
			{
				sLoginPassword = new IXVELIO.Security.Cryptography.StringCrypt().Decrypt(sEncryptedPassword);
			}
			catch (Exception) // could have failed to decrypt, or not decrypted at all - if is the latter, should be fine
			{
			}

			// These params travel with the result via rs.prms, so SetupUserAccount can
			// re-authenticate with the same username, password and flags.
			AccountManager.AuthenticateParams prms = new AccountManager.AuthenticateParams()
			{
				db = db,
				sLoginUsername = sLoginUsername,
				sLoginPassword = sLoginPassword,
				sLicAppTypeInString = Config.ProductInfo.LicAppTypeInString,
				productVersion = Config.appVersion,
				licenseAppVersion = Config.LicenseConfig.AppVersion,
				api = AXPlayerController.Instance(null, false, null).api,
				usernameAuthenticated = bUsernameAuthenticated,
				ignoreHardwareLicense = bIgnoreHardwareLicense,
				machineName = Environment.MachineName,
			};

			// LDAP //

			AccountManager.UserAuthenticationDetails rs = null;
			IXVELIO.Util.ActiveDirectory.GetGroupsByUserResult list = null;

			// Auto-login identifies the user from the current Windows session rather than the
			// supplied password, so the password is blanked and the user is marked as already
			// authenticated.
			if (bAutoLoginAD)
			{
				prms.usernameAuthenticated = true;
				prms.sLoginPassword = "";

				string sLdapServer = null;
				// Defaults to the standard LDAP port and no encryption;
				// DecryptActiveDirectorySettings may overwrite all three values through ref.
				int iLDAPPort = 389;
				bool bLDAPEncryption = false;

				Singleton<Log>.Instance.AddAccessToFile("Authenticate User - Decrypting LDAP server settings");

				string sADConfigJSON = null;
				// Reads the AD configuration JSON from the database through the ref argument; the
				// settings are decrypted only when AD is enabled.
				if (ActiveDirectoryUtils.IsActiveDirectoryEnabled(ref sADConfigJSON, prms.db))
				{
					IrisServer.ActiveDirectorySettings.DecryptActiveDirectorySettings(sADConfigJSON, ref sLdapServer, ref iLDAPPort, ref bLDAPEncryption);

					// obtain ldap details (e.g. DN and all groups the user is in) //

					list = IXVELIO.Util.ActiveDirectory.GetCurrentUserGroups(sLdapServer, iLDAPPort);
					// Each failure branch below builds a NOT_AD_USER result and returns at once,
					// skipping the API call.
					if (list != null)
					{
						if (list.exception != null)
						{
							Singleton<Log>.Instance.AddAccessToFile("Exception: " + list.exception.StackTrace);
						}
						if (list.ident != null)
						{
							Singleton<Log>.Instance.AddAccessToFile("IdentName = " + list.identName);
							Singleton<Log>.Instance.AddAccessToFile("Ident = " + list.ident);
						}

						if (list.machineName != null)
						{
							Singleton<Log>.Instance.AddAccessToFile("MachineName = " + list.machineName);
						}

						if (list.result == IXVELIO.Util.ActiveDirectory.GetGroupsByUserResult.Result.UserNotADUser)
						{
							rs = new AccountManager.UserAuthenticationDetails();
							rs.loginResult = Annotations.ELOGINRESULT.NOT_AD_USER;
							rs.errorMessage = resources.Strings.CannotAuthenticateUserWithAD;
							Singleton<Log>.Instance.AddAccessToFile("User is not an AD user");
							return rs;
						}
						else if (list.result == IXVELIO.Util.ActiveDirectory.GetGroupsByUserResult.Result.CannotDetectCurrentUser)
						{
							rs = new AccountManager.UserAuthenticationDetails();
							rs.loginResult = Annotations.ELOGINRESULT.NOT_AD_USER;
							rs.errorMessage = resources.Strings.CannotAuthenticateUserWithAD;
							Singleton<Log>.Instance.AddAccessToFile("Did not find current AD user");
							return rs;
						}
						else if (list.userPrincipal != null) // if a user is being authenticated, auto login is true, and the userPrincipal is found
						{
							try
							{
								var up = list.userPrincipal;
								string sFieldName = up.UserPrincipalName;

								// Picks the login name in the order UserPrincipalName, then
								// SamAccountName, then DistinguishedName, logging the principal's
								// fields when the first is missing.
								if (string.IsNullOrEmpty(sFieldName))
								{
									Singleton<Log>.Instance.AddAccessToFile("UserPrincipalName is null - falling back");
									Singleton<Log>.Instance.AddAccessToFile("ContextType       = " + up.ContextType.ToString());
									Singleton<Log>.Instance.AddAccessToFile("SamAccountName    = " + (up.SamAccountName ?? "<null>"));
									Singleton<Log>.Instance.AddAccessToFile("DistinguishedName = " + (up.DistinguishedName ?? "<null>"));
									Singleton<Log>.Instance.AddAccessToFile("EmailAddress      = " + (up.EmailAddress ?? "<null>"));
									try {
										// Reading the Sid can throw, so this log line is wrapped
										// separately to keep the fallback logic running.
										Singleton<Log>.Instance.AddAccessToFile("Sid = " + up.Sid?.Value);
									} catch { }

									if (!string.IsNullOrEmpty(up.SamAccountName))
										sFieldName = up.SamAccountName;
									else if (!string.IsNullOrEmpty(up.DistinguishedName))
										sFieldName = up.DistinguishedName;
								}

								// Reached only when all three identifiers are empty, since no name
								// can be sent to the API.
								if (string.IsNullOrEmpty(sFieldName))
								{
									rs = new AccountManager.UserAuthenticationDetails();
									rs.loginResult = Annotations.ELOGINRESULT.NOT_AD_USER;
									rs.errorMessage = resources.Strings.CannotAuthenticateUserWithAD;
									Singleton<Log>.Instance.AddAccessToFile("AD principal has no UPN, SAM, or DN - cannot authenticate");
									return rs;
								}

								// The AD-derived name replaces the typed username for the API call
								// and for later re-authentication.
								prms.sLoginUsername = sFieldName;

#pragma warning disable CS8603 // Possible null reference return.
								// Sends the user and group details read on the client, so the
								// server can match AD groups without querying LDAP itself.
								prms.clientSideADGroupsAndUser = new AccountManager.ClientADGroupsAndUser()
								{
									userDetails = list.userDetails,
									groupDetails = list.groupDetails,
								};
#pragma warning restore CS8603 // Possible null reference return.
							}
							catch (System.Exception)
							{
								list.result = IXVELIO.Util.ActiveDirectory.GetGroupsByUserResult.Result.DetailsError;
							}
						}
						else
						{
							rs = new AccountManager.UserAuthenticationDetails();
							rs.loginResult = Annotations.ELOGINRESULT.NOT_AD_USER;
							rs.errorMessage = resources.Strings.CannotAuthenticateUserWithAD;
							Singleton<Log>.Instance.AddAccessToFile("Could not get userprincipal");
							return rs;
						}
					}
					else
					{
						rs = new AccountManager.UserAuthenticationDetails();
						rs.loginResult = Annotations.ELOGINRESULT.NOT_AD_USER;
						rs.errorMessage = resources.Strings.CannotAuthenticateUserWithAD;
						Singleton<Log>.Instance.AddAccessToFile("Failed to get groups for current AD user");
						return rs;
					}
				}
				else
				{
					// This branch does not return; the authentication step below still runs and
					// may replace rs.
					rs = new AccountManager.UserAuthenticationDetails();
					rs.loginResult = Annotations.ELOGINRESULT.CANNOT_ACCESS_LDAP_SERVER;
					rs.errorMessage = resources.Strings.CannotAccessLDAPServer;
					Singleton<Log>.Instance.AddAccessToFile("LDAP server not detected");
				}
			}

			// Filled from either the precomputed result or the API response; used only to point
			// the database at the API's credentials.
			API.Controllers.AuthenticationController.Authenticate_APIResult.Authenticate_APIResponse.Result.DBCredential dBCredential = null;

			//// USERNAME AND PASSWORD ////

			if (authenticateAPIResult != null)
			{
				// With a precomputed result no API call is made and the database connection is
				// left unchanged.
				rs = authenticateAPIResult.raw_authenticate_result;
				dBCredential = authenticateAPIResult.dBCredential;
			}
			else
			{
				// Making API call to Authenticate()
				Singleton<Log>.Instance.AddAccessToFile("Sign in - making API call to authenticate");

				var api = AXPlayerController.Instance(null, false, null).api;
				API.Controllers.AuthenticationController.Authenticate_APIResult result = null;

				// Auto-login sends the AD details and no password; the normal path sends the
				// password, customer ID and fallback customer ID.
				if (bAutoLoginAD)
				{
#pragma warning disable CS8604 // Possible null reference argument.
					result = api.Authentication.Authenticate_AutoLoginAD(prms.sLoginUsername, Config.ProductInfo.LicAppTypeInString, Config.appVersion, prms.clientSideADGroupsAndUser, iGroupID);
#pragma warning restore CS8604 // Possible null reference argument.
				}
				else
				{
					result = api.Authentication.Authenticate(prms.sLoginUsername, prms.sLoginPassword, Config.ProductInfo.LicAppTypeInString, Config.appVersion, iGroupID, sCustomerID, prms.usernameAuthenticated, null, fallbackCustomerID);
				}

				Singleton<Log>.Instance.AddAccessToFile("Result from Authenticate API " + (result != null ? result.Success.ToString() : "<null>"));

				Singleton<Log>.Instance.AddAccessToFile("Sign in - API call to authenticate has completed");

				// An exception reported by the API becomes an EXCEPTION result carrying its
				// message, which LoginAndSetupUserAccount logs.
				if (result.Exception != null)
				{
					rs = new AccountManager.UserAuthenticationDetails();
					rs.loginResult = Annotations.ELOGINRESULT.EXCEPTION;
					rs.errorMessage = result.Exception.Message;
				}
				else if (result.APIResponse != null)
				{
					// When the response has no data, rs is left as it was and may be turned into
					// UNKNOWN_AUTHENTICATION_ERROR below.
					if (result.APIResponse.data != null)
					{
						rs = result.APIResponse.data.raw_authenticate_result;
						dBCredential = result?.APIResponse?.data?.dBCredential;
					}
				}

				// load db credentials from API if looking at a proper API server //
				// we treat an underlying local API server as the same in this situation as we are also hosting the DB
				// technically the annotations program does not require that the API server is the same as the database server, however, for all intents and purposes, this is the configuration we assume

				// we can use the result from the authenticate API call, or we can call the API service API
				if (api.ServerConfigSource == API.API.APIServerConfigSource.FromAppSettings && dBCredential != null)
				{
					// Applies the credentials only when the API config came from app settings, so
					// the database and the API server are treated as the same host.
					db.SetConnection(dBCredential.Host, dBCredential.Port.ToString(), dBCredential.UserName, dBCredential.Password, false, false);
				}
			}

			// Clears only the local copy; prms.sLoginPassword still holds the value for
			// re-authentication and the sign-in event.
			sLoginPassword = null;

			// Guarantees callers a non-null result, since several paths above can leave rs null.
			if (rs == null)
			{
				rs = new AccountManager.UserAuthenticationDetails();
				rs.loginResult = Annotations.ELOGINRESULT.UNKNOWN_AUTHENTICATION_ERROR;
				rs.errorMessage = resources.Strings.UnknownAuthenticationError;
			}

			// Attached on every path, so callers can always read rs.prms without a null check.
			rs.prms = prms;
			return rs;
		}

		/// <summary>
		/// Copies the login outcome into a new LoginResultInfo and, when the user belongs to
		/// several groups and none was chosen, asks the caller to pick one and authenticates again
		/// with it.
		/// </summary>
		public LoginResultInfo SetupUserAccount(AccountManager.UserAuthenticationDetails rs, bool bAutoLoginAD, string sCustomerID = null, bool bIgnoreHardwareLicense = false, Func<List<Group>, Group> GetActiveDirectory = null)
		{
			LoginResultInfo loginResultInfo = new LoginResultInfo();

			// Authentication-only params skip the group selection entirely, as does a null
			// callback or fewer than two groups.
			bool bAuthenticationOnly = rs.prms.AuthenticationOnly;
			loginResultInfo.loginResult = rs.loginResult;
			loginResultInfo.user = rs.user;

			string sLoginPassword = rs.prms.sLoginPassword;
			string sLoginUsername = rs.prms.sLoginUsername;

			// If you are logging into AD, set the group//
			if (!bAuthenticationOnly &&
				GetActiveDirectory != null &&
				rs.loginResult == Annotations.ELOGINRESULT.NO_GROUP_SELECTED &&
				rs.Groups != null &&
				rs.Groups.Count > 1)
			{
				// The callback may return null (for example, a cancelled choice), in which case
				// the NO_GROUP_SELECTED result is returned unchanged.
				Group group = GetActiveDirectory(rs.Groups);
				if (group != null)
				{
					// login again with the group we have selected
					if (bAutoLoginAD)
					{
						// Re-authenticates with the stored params and the chosen group's ID and
						// name.
						rs = AccountManager.Authenticate(rs.prms, sCustomerID, null, group.ID, group.Name, false, null);
					}
					else
					{
						// Reuses the username and password kept in prms, since the caller's
						// password is no longer passed in.
						var result = AXPlayerController.Instance(null, false, null).api.Authentication.Authenticate(sLoginUsername, sLoginPassword, Config.ProductInfo.LicAppTypeInString, Config.appVersion, group.ID, sCustomerID, rs.prms.usernameAuthenticated, null, null);
						// If this second call fails, rs keeps the first result, so loginResultInfo
						// still reports NO_GROUP_SELECTED.
						if (result.Success && result.APIResponse != null && result.APIResponse.Status == API.Controllers.AuthenticationController.Authenticate_APIResult.Authenticate_APIResponse.eStatus.SUCCESS)
						{
							rs = result.APIResponse.data.raw_authenticate_result;
						}
					}

					// Reflects whichever result is now in rs, the new one or the original.
					loginResultInfo.user = rs.user;
					loginResultInfo.loginResult = rs.loginResult;
				}
			}

			return loginResultInfo;
		}

		/// <summary>
		/// Shows one error box for a known failure code; SUCCESS and any code not listed show
		/// nothing.
		/// </summary>
		public void DisplayLoginErrors(LoginResultInfo loginResultInfo, Window owner)
		{
			// Does nothing outside GUI mode, so headless runs never block on a message box.
			if (!AXPlayerController.Instance(null, false, null).isGUIMode() || loginResultInfo == null)
				return;

			Annotations.ELOGINRESULT loginResult = loginResultInfo.loginResult;
			if (loginResult == Annotations.ELOGINRESULT.WRONG_DB_VERSION)
			{
				System.Windows.MessageBox.Show(owner, resources.Strings.IncorrectDBVersion, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			else if (loginResult == Annotations.ELOGINRESULT.CANNOT_AUTHENTICATE_USER_WITH_ACTIVE_DIRECTORY)
			{
				System.Windows.MessageBox.Show(owner, resources.Strings.CannotAuthenticateUserWithAD, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			else if (loginResult == Annotations.ELOGINRESULT.ACTIVE_DIRECTORY_SETTINGS_NOT_FOUND)
			{
				System.Windows.MessageBox.Show(owner, resources.Strings.ADSettingsNotFound, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			else if (loginResult == Annotations.ELOGINRESULT.CANNOT_ACCESS_LDAP_SERVER)
			{
				System.Windows.MessageBox.Show(owner, resources.Strings.CannotAccessLDAPServer, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			else if (loginResult == Annotations.ELOGINRESULT.USER_NOT_IN_GROUP)
			{
				System.Windows.MessageBox.Show(owner, resources.Strings.NoActiveDirectoryGroup, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			else if (loginResult == Annotations.ELOGINRESULT.ANOTHER_ACCOUNT_WITH_THAT_EMAIL_EXISTS)
			{
				System.Windows.MessageBox.Show(owner, resources.Strings.IrisAccountWithThatEmailExists, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			else if (loginResult == Annotations.ELOGINRESULT.CANNOT_ACCESS_DB)
			{
				System.Windows.MessageBox.Show(owner, resources.Strings.CannotLoginDueToDatabase, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			else if (loginResult == Annotations.ELOGINRESULT.USER_DOES_NOT_EXIST)
			{
				System.Windows.MessageBox.Show(owner, resources.Strings.LoginFailedTryAgain, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			else if (loginResult == Annotations.ELOGINRESULT.AD_NOT_LICENSED)
			{
				System.Windows.MessageBox.Show(owner, resources.Strings.ADNotLicensed, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			else if (loginResult == Annotations.ELOGINRESULT.INVALID_CUSTOMER_ID)
			{
				System.Windows.MessageBox.Show(owner, resources.Strings.InvalidCustomerID, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			else if (loginResult == Annotations.ELOGINRESULT.MAX_CONCURRENT_USERS_REACHED)
			{
				System.Windows.MessageBox.Show(owner, resources.Strings.MaxConcurrentUsersWarning, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			else if (loginResult == Annotations.ELOGINRESULT.BLACK_LISTED)
			{
				System.Windows.MessageBox.Show(owner, resources.Strings.AccountBlackListed, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			else if (loginResult == Annotations.ELOGINRESULT.NOT_WHITE_LISTED)
			{
				System.Windows.MessageBox.Show(owner, resources.Strings.AccountNotWhiteListed, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			else if (loginResult == Annotations.ELOGINRESULT.GROUP_NO_LONGER_AVAILABLE)
			{
				System.Windows.MessageBox.Show(owner, resources.Strings.GroupNoLongerAvailable, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			else if (loginResult == Annotations.ELOGINRESULT.UNKNOWN_AUTHENTICATION_ERROR)
			{
				System.Windows.MessageBox.Show(owner, resources.Strings.UnknownLoginError, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			else if (loginResult == Annotations.ELOGINRESULT.EXCEPTION)
			{
				// Puts the access log path into the message, with forward slashes turned into
				// backslashes for display.
				System.Windows.MessageBox.Show(owner, string.Format(resources.Strings.ExceptionDuringLogin, Singleton<Log>.Instance.AccessLogFilePath.Replace('/', '\\')), Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			else if (loginResult == Annotations.ELOGINRESULT.FAILED_TO_SEND_OTP)
			{
				System.Windows.MessageBox.Show(owner, resources.Strings.FailedToSendOTPByEmail, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			else if (loginResult == Annotations.ELOGINRESULT.ACCOUNT_LOCKED)
			{
				string sContent = "";
				// Shows the time left on a 10-minute lockout counted from the last failed login; a
				// failure 3 minutes 20 seconds ago gives 10:00 - 3:20 = 6 minutes 40 seconds.
				if (loginResultInfo.lastFailedLoginTime != null)
				{
					TimeSpan thresholdTimeSpan = new TimeSpan(0, 10, 0);
					TimeSpan remainingTimeSpan = thresholdTimeSpan.Subtract(DateTime.Now.Subtract(loginResultInfo.lastFailedLoginTime.Value));

					sContent = string.Format(resources.Strings.AccountLockedMinutesAndSeconds, remainingTimeSpan.Minutes, remainingTimeSpan.Seconds);
				}
				else
				{
					// Without a failure time, only the full lockout length of 10 minutes is shown.
					sContent = string.Format(resources.Strings.AccountLocked, 10);
				}
				System.Windows.MessageBox.Show(owner, sContent, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
			}
			else if (loginResult == Annotations.ELOGINRESULT.CANNOT_FIND_ADMIN_V9)
			{
				System.Windows.MessageBox.Show(owner, resources.Strings.NoAdminV9, Config.ProductName, MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		/// <summary>
		/// Signs in when credentials are given, then opens the project; with no credentials it
		/// relies on the user already signed in on the annotations instance.
		/// </summary>
		public Annotations.ELOGINRESULT OpenProjectWithLogin(cPostGresDatabase db, string sLoginUsername, string sEncryptedPassword, int? iWorkspaceID, int? iProjectID, int? iGroupID, string sGroupName, int? iFrameNumber, bool bPlayVideo = false, Func<List<Group>, Group> GetActiveDirectory = null)
		{
			// Credentials are required only when no user is signed in; a signed-in user lets a
			// project open without them.
			if(annotations.loggedInUser == null) // if we are not remembering settings from another workspace
			{
				if (sLoginUsername == null || sEncryptedPassword == null)
				{
					return Annotations.ELOGINRESULT.NO_USERNAME_OR_PASSWORD_SPECIFIED;
				}
			}

			// Starts as SUCCESS so that, without credentials and with a signed-in user, the
			// project opens without a new sign-in.
			Annotations.ELOGINRESULT result = Annotations.ELOGINRESULT.SUCCESS;
			if (sLoginUsername != null && sEncryptedPassword != null)
			{
				// Passes false for AD auto-login, so this path always uses the given username and
				// password.
				LoginResultInfo loginResultInfo = LoginAndSetupUserAccount(db, sLoginUsername, sEncryptedPassword, iGroupID, sGroupName, false, GetActiveDirectory);
				result = loginResultInfo.loginResult;
			}
			if (result == Annotations.ELOGINRESULT.SUCCESS)
			{
				// BeginInvoke queues the open on the UI thread without waiting, so this method
				// returns before the project is opened.
				Application.Current.Dispatcher.BeginInvoke(new System.Action(() =>
				{
					annotations.OpenProject(iWorkspaceID, iProjectID, iFrameNumber, bPlayVideo, false);
				}));
			}
			return result;
		}

		/// <summary>
		/// Delegates to the annotations instance, the same call Login makes on the UI thread.
		/// </summary>
		private void LogoutAutoLoggedInUser()
		{
			annotations.LogoutAutoLoggedInUser();
		}
	}
}
