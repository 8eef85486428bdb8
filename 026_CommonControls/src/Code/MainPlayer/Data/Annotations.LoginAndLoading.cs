/*
 * Handles automatic sign-in for a machine, creating and changing user accounts, and loading
 * annotations with their drawing shapes from the PostgreSQL-backed database. AutoLoginAuthenticate
 * runs a whole sign-in inside one database transaction. It creates or reuses an account for the
 * machine, authenticates it and records the login. AutoLogin gets the same kind of result through
 * the API layer and then switches the player to online work. LoadAnnotations and the
 * GetAnnotationsFromDatabase overloads turn one joined row set of annotations and shapes into an
 * ObservableCollection, scaling stored fractional positions to the current display area.
 * GetLineSequencePoints and ResizePointSequences share the "x1,y1-x2,y2;..." text format used by
 * point-sequence shapes.
 */
using CommonControls.Code.API.Controllers;
using CommonControls.Code.MainPlayer.AnnotationProject;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Applications;
using CommonControls.Code.MainPlayer.Database;
using IrisLicenseGenerator;
using IXVELIO.Object;
using IXVELIO.ProgramPattern;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;

namespace CommonControls.Code.MainPlayer.Data
{
    public partial class Annotations : ObjectWithNotifyChanges
    {
        /// <summary>
        /// Returns a results object instead of throwing. A null database, an authentication
        /// failure, a missing server licence and any exception each come back with success false
        /// and an ELOGINRESULT code. On success the transaction is committed and result.user is
        /// filled from the user row and from the values returned through the ref parameters.
        /// </summary>
        public static AutoLoginAuthenticateResults AutoLoginAuthenticate(cPostGresDatabase db, string serverID, string sHostID, string sInstanceNumber, string sCustomerID, string sLicAppTypeInString, Version appVersion, Version licenseConfigAppVersion, string sMachineName)
        {
            // The account name comes from the machine values alone, so the same host ID and
            // instance number give the same account name on every call; for example host "H1" and
            // instance "2" give "H12" followed by the fixed domain suffix.
            string sEmail = sHostID + sInstanceNumber + "@autologin.example";
            // Each call makes a new random 15-character password with at least two
            // non-alphanumeric characters. It is written to the account below, so the
            // authentication step can sign in with it.
            string sPassword = System.Web.Security.Membership.GeneratePassword(15, 2);

            AutoLoginAuthenticateResults result = new AutoLoginAuthenticateResults();
            // Without a database nothing can be created or checked, so the call ends before any
            // transaction is opened.
            if (db == null)
            {
                result.success = false;
                result.result = ELOGINRESULT.CANNOT_ACCESS_DB;
                result.errorMsg = CommonControls.resources.Strings.CannotLoginDueToDatabase;
                return result;
            }

            try
            {
                // Every write below belongs to this transaction, from creating the user to
                // recording the login state. It is committed only on full success and rolled back
                // on every other path.
                db.BeginTransaction();
                // The auto sign-in account gets AllPrivileges, and the same value is copied into
                // the returned user's rights.
                int serverRight = AllPrivileges;

                //now create user if client does not exist
                int newUserID = CreateUser(db, sEmail, sPassword, serverRight, IrisUser.UserStatus.ACTIVE, "Auto Sign In User - " + sHostID, "", "", "", "", "", "", ACCOUNTTYPE.IRIS, true, null, false);
                // bReturnUserIDIfExists is true in the call above, so an existing account in a
                // live status yields its ID instead of -1. The password is then overwritten in
                // every case, so it matches sPassword for the authentication call.
                db.Users_UpdateUserPassword(newUserID, sPassword);

                // Assign customer ID to the machine ID
                UpdateUserCustomerID(db, newUserID, sCustomerID, sLicAppTypeInString);

                // These locals start empty and are filled by IrisServerAuthenticate through its
                // ref parameters; the returned user below is built from them.
                DataRow drUser = null;
                string irisServerLicense = null;
                string sDomainCode = null;
                bool blacklisted = false;
                bool whitelisted = false;
                bool maxConcurrentUsersReached = false;
                string folderIDsForFTP = null;
                long maxFTPFileSize = 0;
                bool bExtraResult1 = false;
                bool bExtraResult2 = false;
                bool bExtraResult3 = false;
                // Authentication is called on the same db object that holds the open transaction,
                // with the email and the password set just above.
                result.result = Authentication.IrisServerAuthenticate(db, serverID, sEmail, sPassword, sLicAppTypeInString,
                                                                      appVersion, licenseConfigAppVersion,
                                                                      false, ref newUserID, ref drUser, ref irisServerLicense,
                                                                      ref sDomainCode, ref blacklisted, ref whitelisted,
                                                                      ref maxConcurrentUsersReached, ref folderIDsForFTP,
                                                                      ref maxFTPFileSize, ref bExtraResult1, ref bExtraResult2, ref bExtraResult3, ACCOUNTTYPE.IRIS,
                                                                      false, true, null, false, sCustomerID, null);

                if (result.result == ELOGINRESULT.SUCCESS)
                {
                    // A SUCCESS result without a server licence is still treated as a failure. It
                    // is reported as INVALID_CUSTOMER_ID, and everything written in this call is
                    // rolled back.
                    if (irisServerLicense == null)
                    {
                        result.result = ELOGINRESULT.INVALID_CUSTOMER_ID;
                        result.errorMsg = CommonControls.resources.Strings.FailedToGetServerLicense;
                        result.success = false;
                        db.Rollback();
                        return result;
                    }

                    result.success = true;
                    // The local time is converted once to UTC. That same instant is used both for
                    // the stored login status and for the returned user's LoggedInTime.
                    DateTime now = DateTime.Now;
                    DateTime nowUTC = now.ToUniversalTime();
                    // The login status is recorded before Commit, so it is part of the same
                    // transaction; no group IDs are passed for this account.
                    ActionsAfterAuthentication(db, newUserID, null, sMachineName, nowUTC, sLicAppTypeInString, appVersion, bUpdateLoggedInStatus: true);
                    db.Commit();
                    // The user object is built after Commit from the row that authentication
                    // returned; the column names read here must exist in that row.
                    result.user = new IrisUser
                    {
                        ID = newUserID,
                        userName = drUser["login"].ToString(),
                        rights = serverRight,
                        license = irisServerLicense,
                        firstName = drUser["first_name"].ToString(),
                        lastName = drUser["last_name"].ToString(),
                        company = drUser["company"].ToString(),
                        dialling_code = drUser["dialling_code"].ToString(),
                        telephone_number = drUser["telephone_number"].ToString(),
                        extension = drUser["extension"].ToString(),
                        country = drUser["country"].ToString(),
                        domain_code = sDomainCode, BlackListed = blacklisted, WhiteListed = whitelisted,
                        MaxConcurrentUsersReached = maxConcurrentUsersReached,
                        LoggedInTime = nowUTC,
                        FTPSettings = folderIDsForFTP,
                        MaxFTPFileSize = maxFTPFileSize
                    };
                    return result;
                }
                else
                {
                    // Any other authentication result keeps its own code in result.result and gets
                    // a generic message. The rollback undoes the account creation and the password
                    // change.
                    result.success = false;
                    result.errorMsg = CommonControls.resources.Strings.AutoLoginAuthenticateFailed;
                    db.Rollback();
                    return result;
                }
            }
            catch (Exception)
            {
                // Every exception inside the try, including one thrown during account creation, is
                // mapped to CANNOT_ACCESS_DB after the transaction is rolled back.
                db.Rollback();
                result.result = ELOGINRESULT.CANNOT_ACCESS_DB;
                result.errorMsg = CommonControls.resources.Strings.CannotLoginDueToDatabase;
                result.success = false;
                return result;
            }
        }

        /// <summary>
        /// Groups and the cloud instance ID are optional and may be null. Nothing is written when
        /// bUpdateLoggedInStatus is false. bUsingGroupLicense (the licence came through a user
        /// group) is passed by the sign-in; the session row has no place for it.
        /// </summary>
        public static void ActionsAfterAuthentication(cPostGresDatabase db, int iUserID, List<int> groupIDs, string sMachineName, DateTime userLoggedInTimeUTC, string sLicAppTypeInString, Version appVersion,
                                                      bool bUsingGroupLicense = false, bool bUpdateLoggedInStatus = true, string loggedInAWSInstanceID = null)
        {
            if (bUpdateLoggedInStatus)
            {
                // The stored text is the date in month-day-year order, a space, then the time on a
                // 24-hour clock. The DateTime is formatted without any conversion, so callers must
                // already pass UTC, as AutoLoginAuthenticate does.
                string sTimeStampUTC = userLoggedInTimeUTC.ToString("HH:mm:ss");
                string sLastLoggedInStatusUpdateUTC = userLoggedInTimeUTC.ToString("MM-dd-yyyy") + " " + sTimeStampUTC;
                // Only the Major component of appVersion is stored with the login status, so
                // versions that differ only in minor or build number record the same value.
                db.Users_UpdateLoggedInStatus(iUserID, true, sLastLoggedInStatusUpdateUTC, appVersion.Major, sLicAppTypeInString, groupIDs);

                // The machine name and the cloud instance ID are written in a second call after
                // the login flag; a null instance ID is passed on as it is.
                db.Users_SetLoginComputerNameAndAWSInstanceID(iUserID, sMachineName, loggedInAWSInstanceID);
            }
        }

        /// <summary>
        /// Tries a sign-in through the API with this machine's host ID and the configured customer
        /// ID; on success it switches the player to online work with a merged licence. The method
        /// returns true only on SUCCESS. After the licence check, every other outcome clears
        /// AutoLoggedInEnabled, resets isBusy and returns false, and shows a message box in GUI
        /// mode.
        /// </summary>
        public bool AutoLogin()
        {
            // a valid license exist. No point to perform auto login to the SSO
            if (LicenseMgr.Instance().HasValidLicense)
                return false;

            AXPlayerController axPlayerController = AXPlayerController.Instance();
            // isBusy is set for the length of the attempt, and each return path below clears it
            // again.
            axPlayerController.isBusy = true;
            // AutoLoggedInEnabled starts false here, and only the SUCCESS branch sets it to true.
            AutoLoggedInEnabled = false;

            // The pipe ID from the instance manager and the player's host ID are sent to the
            // server together with the customer ID from the application settings.
            var eyeType = Singleton<InstanceManager>.Instance.pipeID;
            var hostId = axPlayerController._AXPlayer.HostID;
                      
            var appSetting = SettingsManagerBase<AppSettingsManager, AppSettings>.Instance.data;

            // first make sure API server config is set
            Singleton<AnnotationProjectManager>.Instance.apiManager.FetchAPIServerConfig();

            AutoLoginAuthenticateResults loginResults = null;
            // A null response, or one with no APIResponse, data or raw_authenticate_result, leaves
            // loginResults null because of the null-conditional chain.
            var res = axPlayerController.api.Authentication.Authenticate_ForGettingHardwareLicenseFromServer(hostId, eyeType, Config.ProductInfo.LicAppTypeInString, Config.appVersion,
                appSetting.annotations.AutoLoginCustomerID);
            if (res != null)
            {
                loginResults = res.APIResponse?.data?.raw_authenticate_result;
            }

            // A missing result becomes an UNKNOWN_AUTHENTICATION_ERROR result, so the checks below
            // never see null. That result matches no named case and ends in the final else branch
            // with the server-licence message.
            if (loginResults == null)
            {
                loginResults = new AutoLoginAuthenticateResults()
                {
                    result = ELOGINRESULT.UNKNOWN_AUTHENTICATION_ERROR,
                    success = false,
                    errorMsg = CommonControls.resources.Strings.UnknownAuthenticationError
                };
            }
                        
            // Each failure branch below shows its message only in GUI mode, using
            // DefaultDesktopOnly. Without a GUI, the false return is the only sign of the failure.
            if (loginResults.result == ELOGINRESULT.WRONG_DB_VERSION)
            {
                axPlayerController.isBusy = false;
                AutoLoggedInEnabled = false;

                if (axPlayerController.isGUIMode())
                {
                    MessageBox.Show(CommonControls.resources.Strings.IncorrectDBVersion,
                          CommonControls.resources.Strings.LoginFail,
                          MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK,
                          MessageBoxOptions.DefaultDesktopOnly);
                }

                return false;
            }
            else if (loginResults.result == ELOGINRESULT.BLACK_LISTED || loginResults.result == ELOGINRESULT.NOT_WHITE_LISTED)
            {
                axPlayerController.isBusy = false;
                AutoLoggedInEnabled = false;

                if (axPlayerController.isGUIMode())
                {
                    MessageBox.Show(CommonControls.resources.Strings.AccountBlackListed,
                          CommonControls.resources.Strings.LoginFail,
                          MessageBoxButton.OK, MessageBoxImage.Information, MessageBoxResult.OK,
                          MessageBoxOptions.DefaultDesktopOnly);
                }
                return false;
            }
            else if (loginResults.result == ELOGINRESULT.MAX_CONCURRENT_USERS_REACHED)
            {
                axPlayerController.isBusy = false;
                AutoLoggedInEnabled = false;

                if (axPlayerController.isGUIMode())
                {
                    MessageBox.Show(CommonControls.resources.Strings.MaxConcurrentUsersWarningAutoLogin,
                          CommonControls.resources.Strings.LoginFail,
                          MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK,
                          MessageBoxOptions.DefaultDesktopOnly);
                }
                return false;
            }
            else if (loginResults.result == ELOGINRESULT.SUCCESS)
            {
                // The server licence and a licence built from the user name by
                // CreateServerLicenseFromHardwareLicense are passed to PrioritiseServerLicenses.
                // Its result replaces user.license before the user is handed to
                // InitialiseWorkOnline.
                var user = loginResults.user;
                user.license = LicenseGenerator.PrioritiseServerLicenses(user.license, CreateServerLicenseFromHardwareLicense(user.userName),
                    user.userName, Config.appVersion,
                    Config.ProductInfo.LicAppTypeInString, sLICGENKEY);

                // Both flags are set before InitialiseWorkOnline and before the licensed options
                // are applied, so those calls run with the connection already marked open.
                AutoLoggedInEnabled = true;
                CurrentConnectionOpen = true;

                InitialiseWorkOnline(user, true);
                LicenseMgr.Instance().SetLicensedOptionsForIrisServer();

                axPlayerController.isBusy = false;
                return true;
            }
            else if (loginResults.result == ELOGINRESULT.CANNOT_FIND_ADMIN_V9)
            {
                // This result shows its own message with the product name as the title. It then
                // falls through to the shared reset and the false return after the chain.
                if (axPlayerController.isGUIMode())
                {
                    MessageBox.Show(CommonControls.resources.Strings.NoAdminV9,
                          Config.ProductName,
                          MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK,
                          MessageBoxOptions.DefaultDesktopOnly);
                }
            }
            else
            {
                if (axPlayerController.isGUIMode())
                {
                    MessageBox.Show(CommonControls.resources.Strings.FailedToGetServerLicense,
                          CommonControls.resources.Strings.LoginFail,
                          MessageBoxButton.OK, MessageBoxImage.Error, MessageBoxResult.OK,
                          MessageBoxOptions.DefaultDesktopOnly);
                }
            }
            axPlayerController.isBusy = false;
            AutoLoggedInEnabled = false;
            return false;
        }

        /// <summary>
        /// Creates an account with a new trial licence, or revives an expired or deleted account
        /// with the same email. It returns the database's result for the insert or update. An
        /// account in any other status yields its user ID when bReturnUserIDIfExists is true,
        /// otherwise -1. -1 also means that licence generation failed.
        /// </summary>
        public int CreateUser(string sEmail, string sPassword, int iRights, IrisUser.UserStatus iStatus = IrisUser.UserStatus.ACTIVE, bool bReturnUserIDIfExists = false)
        {
            // Create test license
            LicenseDetails licenseDetails = LicenseGenerator.GenerateTrialLicense(sEmail, sLICGENKEY);
            // The licence is made in two steps: first trial details for the email, then a licence
            // string for the start and end dates in those details. A null from either step stops
            // before the database is touched.
            if (licenseDetails == null)
            {
                return -1;
            }
            string sLicense = LicenseGenerator.GenerateLicense(licenseDetails.Email, licenseDetails.dtUTCStartDate, licenseDetails.dtUTCEndDate, sLICGENKEY, Config.LicenseConfig.AppVersion);
            if (sLicense == null)
            {
                return -1;
            }

            cPostGresDatabase db = cPostGresDatabase.Instance();

            // Create user
            DataRow dr = db.Users_GetUserByEmail(sEmail);
            if (dr == null)
            {
                return db.Users_InsertUser((int)iStatus, 1, "", sEmail, sPassword, iRights, sLicense, 0, false);
            }
            else
            {
                // Only EXPIRED and DELETED rows are overwritten with the new status, password,
                // rights and licence. For example, a DELETED row with the same email is updated in
                // place under its existing user_id.
                if (Convert.ToInt16(dr["status_id"]) == (int)IrisUser.UserStatus.EXPIRED || Convert.ToInt16(dr["status_id"]) == (int)IrisUser.UserStatus.DELETED)
                {
                    return db.Users_UpdateUser(Convert.ToInt32(dr["user_id"]), (int)iStatus, sEmail, sPassword, iRights, sLicense, 0);
                }
                else
                {
                    if (bReturnUserIDIfExists)
                    {
                        return Convert.ToInt32(dr["user_id"]);
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
        }

        /// <summary>
        /// Follows the same rules as the instance overload but works on the passed database, so it
        /// can run inside a caller's transaction such as the one in AutoLoginAuthenticate. It also
        /// stores profile fields, the account type and an optional native GUID. The user row is
        /// looked up before the licence is generated, but the lookup is only acted on after both
        /// licence steps succeed.
        /// </summary>
        public static int CreateUser(cPostGresDatabase db, string sEmail, string sPassword, int iRights, IrisUser.UserStatus iStatus,
                                     string sFirstName, string sLastName, string sCompany,
                                     string sDiallingCode, string sPhoneNumber, string sExtension,
                                     string sCountry, ACCOUNTTYPE accountType, bool bReturnUserIDIfExists = false, string sNativeGUID = null, bool bUseGUIDColumn = false)
        {
            DataRow dr = db.Users_GetUserByEmail(sEmail);
            // Create test license
            LicenseDetails licenseDetails = LicenseGenerator.GenerateTrialLicense(sEmail, sLICGENKEY);
            if (licenseDetails == null)
            {
                return -1;
            }
            string sLicense = LicenseGenerator.GenerateLicense(licenseDetails.Email, licenseDetails.dtUTCStartDate, licenseDetails.dtUTCEndDate, sLICGENKEY, Config.LicenseConfig.AppVersion);
            if (sLicense == null)
            {
                return -1;
            }

            // Create user
            if (dr == null)
            {
                return db.Users_InsertUser((int)iStatus, 1, "", sEmail, sPassword, iRights, sFirstName, sLastName, sCompany, sDiallingCode, sPhoneNumber, sExtension, sCountry, sLicense, 0, (int)accountType, sNativeGUID, bUseGUIDColumn);
            }
            else
            {
                if (Convert.ToInt16(dr["status_id"]) == (int)IrisUser.UserStatus.EXPIRED || Convert.ToInt16(dr["status_id"]) == (int)IrisUser.UserStatus.DELETED)
                {
                    return db.Users_UpdateUser(Convert.ToInt32(dr["user_id"]), (int)iStatus, sPassword, iRights, sFirstName, sLastName, sCompany, sDiallingCode, sPhoneNumber, sExtension, sCountry, sLicense, 0, (int)accountType, sNativeGUID, false);
                }
                else
                {
                    if (bReturnUserIDIfExists)
                    {
                        return Convert.ToInt32(dr["user_id"]);
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
        }

        /// <summary>
        /// Changes an account found by its current email. When the trimmed new email differs from
        /// the trimmed old one and already belongs to a user, -1 is returned before anything is
        /// written. -1 also comes back when no user has the old email; otherwise the database's
        /// update result is returned. An old value with a trailing space counts as equal to the
        /// same value without it, so no duplicate check runs.
        /// </summary>
        public int UpdatteUser(string sOldEmail, string sNewEmail, string sPassword, string sFirstName, string sLastName, string sCompany,
            string sDiallingCode, string sPhoneNumber, string sExtension, string sCountry, string sCustomerID, string sValidationCode, string sAppID)
        {
            cPostGresDatabase db = cPostGresDatabase.Instance();

            // Create user
            if (sOldEmail.Trim() != sNewEmail.Trim())
            {
                DataRow tmpUser = db.Users_GetUserByEmail(sNewEmail.Trim());
                if (tmpUser != null)
                    return -1;
            }

            DataRow dr = db.Users_GetUserByEmail(sOldEmail);
            if (dr != null)
            {
                return db.Users_UpdateUser(Convert.ToInt32(dr["user_id"]),
                                            sPassword, sNewEmail, sFirstName, sLastName,
                                            sCompany, sDiallingCode, sPhoneNumber, sExtension,
                                            sCountry, sCustomerID, sValidationCode, sAppID);
            }
            return -1;
        }

        /// <summary>
        /// Sets a user's email and rights by ID. The change is allowed when no user has the email,
        /// or when the user who has it is this same user, so keeping one's own email passes. The
        /// method returns true after issuing the update, and false without writing when another
        /// user already has the email.
        /// </summary>
        public bool AmendUser(int iUserID, string sEmail, int iRights)
        {
            cPostGresDatabase db = cPostGresDatabase.Instance();

            DataRow dr = db.Users_GetUserByEmail(sEmail);
            if (dr == null || Convert.ToInt32(dr["user_id"]) == iUserID)
            {
                db.Users_UpdateUser(iUserID, sEmail, iRights);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces the annotations collection with the rows for the project and the logged-in
        /// user, placed in the given display rectangle. If GetAnnotationsFromDatabase returns null
        /// (no dbHelper field, no open connection or no current asset package), annotations becomes
        /// null. Nothing changes when the helper returns no database.
        /// </summary>
        public void LoadAnnotations(AnnotationsDBHelper dbHelper, int iLeft, int iTop, int iWidth, int iHeight, int iProjectID)
        {
            cPostGresDatabase db = dbHelper.GetDB();
            if (db != null)
            {
                ObservableCollection<Annotation> observableAnnotations = GetAnnotationsFromDatabase(iProjectID, loggedInUser.ID, db, iLeft, iTop, iWidth, iHeight);

                annotations = observableAnnotations;

                // The stored current-position index, when set, is passed again to
                // GetAnnotationByIndex against the new collection.
                if (AnnotationIndexAtCurrentPos.HasValue)
                {
                    GetAnnotationByIndex(AnnotationIndexAtCurrentPos);
                }
            }
        }


        /// <summary>
        /// Parses "x1,y1-x2,y2;x1,y1-x2,y2" text into line segments and widens TopLeft and
        /// BottomRight to the bounds of all parsed points. For "0,0-10,5;20,8-4,2" it returns two
        /// lines, TopLeft (0,0) and BottomRight (20,8). The ref points are left untouched when no
        /// point parses, for example for an empty string.
        /// </summary>
        public static List<LineGeometry> GetLineSequencePoints(string sPoints, ref Point? TopLeft, ref Point? BottomRight)
        {
            double? dblxStart = null;
            double? dblxEnd = null;

            double? dblyStart = null;
            double? dblyEnd = null;

            List<LineGeometry> lines = new List<LineGeometry>();
            // Numbers are read with the invariant culture, so '.' is the decimal mark. A number
            // that fails to parse throws FormatException out of this method.
            foreach (string sSequence in sPoints.Split(';'))
            {
                //each sequence item is like 43,444-56,44
                string[] pointsSequences = sSequence.Split('-');
                // A segment is skipped unless it splits into exactly two parts. A negative
                // coordinate adds another '-', so such a segment is also skipped; "-3,4-5,6"
                // splits into three parts.
                if (pointsSequences.Length == 2)//each point a pair of x,y values separated by comma
                {

                    //the first point value
                    string[] points = pointsSequences[0].Split(',');
                    if (points.Length == 2)
                    {
                        double x1 = Convert.ToDouble(points[0], CultureInfo.InvariantCulture);
                        double y1 = Convert.ToDouble(points[1], CultureInfo.InvariantCulture);

                        // The bounds are widened by the first point even when the second point
                        // then fails to split into two values and no line is added.
                        if (dblxStart == null || dblxStart > x1)
                            dblxStart = x1;
                        if (dblxEnd == null || dblxEnd < x1)
                            dblxEnd = x1;

                        if (dblyStart == null || dblyStart > y1)
                            dblyStart = y1;
                        if (dblyEnd == null || dblyEnd < y1)
                            dblyEnd = y1;

                        Point point1 = new Point(x1, y1);                      

                        //the second point value
                        points = pointsSequences[1].Split(',');
                        if (points.Length == 2)
                        {
                            double x2 = Convert.ToDouble(points[0], CultureInfo.InvariantCulture);
                            double y2 = Convert.ToDouble(points[1], CultureInfo.InvariantCulture);

                            if (dblxStart == null || dblxStart > x2)
                                dblxStart = x2;
                            if (dblxEnd == null || dblxEnd < x2)
                                dblxEnd = x2;

                            if (dblyStart == null || dblyStart > y2)
                                dblyStart = y2;
                            if (dblyEnd == null || dblyEnd < y2)
                                dblyEnd = y2;

                            Point point2 = new Point(x2, y2);


                            LineGeometry line = new LineGeometry();
                            line.StartPoint = point1;
                            line.EndPoint = point2;

                            lines.Add(line);
                        }
                    }
                }
            }

            // The first parsed point sets all four bounds at once, so either all of them are null
            // or none are.
            if (dblxStart != null && dblxEnd != null && dblyStart != null && dblyEnd != null)
            {
                TopLeft = new Point((double)dblxStart, (double)dblyStart);
                BottomRight = new Point((double)dblxEnd, (double)dblyEnd);
            }

            return lines;
        }


        /// <summary>
        /// Maps a point-sequence shape's lines from their own bounding box to the new rectangle.
        /// Each point is moved relative to the old top-left, scaled per axis by new size over old
        /// size, then offset by newTopLeft. With old bounds (0,0)-(10,5) and new
        /// (100,200)-(120,210), both ratios are 2, so (10,5) becomes (120,210). Returns null for
        /// other draw modes, for null text, or for text with no parseable point.
        /// </summary>
        public static string ResizePointSequences(AnnotationDrawingShape annotationShape, Point newTopLeft, Point newBottomRight)
        {
            if (annotationShape.drawMode == AnnotationDrawingShape.eDrawMode.PointSequence)
            {
                if (annotationShape.Text != null)
                {
                    Point? TopLeft = null;
                    Point? BottomRight = null;

                    List<LineGeometry> lines = Annotations.GetLineSequencePoints(annotationShape.Text, ref TopLeft, ref BottomRight);

                    if (TopLeft != null && BottomRight != null)
                    {
                        double dblOldWidth = Math.Abs(((Point)BottomRight).X - ((Point)TopLeft).X);
                        double dblOldHeight = Math.Abs(((Point)TopLeft).Y - ((Point)BottomRight).Y);

                        double dblNewWidth = newBottomRight.X - newTopLeft.X;
                        double dblNewHeight = newBottomRight.Y - newTopLeft.Y;

                        // When all points share one x (or one y), the old size is zero and the
                        // ratio is 0, so every output coordinate on that axis equals newTopLeft on
                        // that axis. The new size is not clamped, so a rectangle whose right edge
                        // is left of its left edge gives a negative ratio and mirrors the points.
                        double dblWidthRatio = dblOldWidth > 0 ? dblNewWidth / dblOldWidth : 0d;
                        double dblHeightRatio = dblOldHeight > 0 ? dblNewHeight / dblOldHeight : 0d;

                        // recalculate points

                        StringBuilder newPoints = new StringBuilder();

                        foreach (LineGeometry line in lines)
                        {
                            if (line != null)
                            {
                                Point newPoint1 = new Point(line.StartPoint.X - ((Point)TopLeft).X, line.StartPoint.Y - ((Point)TopLeft).Y);
                                Point newPoint2 = new Point(line.EndPoint.X - ((Point)TopLeft).X, line.EndPoint.Y - ((Point)TopLeft).Y);

                                newPoint1 = new Point(newPoint1.X * dblWidthRatio + newTopLeft.X, newPoint1.Y * dblHeightRatio + newTopLeft.Y);
                                newPoint2 = new Point(newPoint2.X * dblWidthRatio + newTopLeft.X, newPoint2.Y * dblHeightRatio + newTopLeft.Y);

                                if (newPoints.Length > 0)
                                    newPoints.Append(";");

                                // The output uses the same "x1,y1-x2,y2;..." format that
                                // GetLineSequencePoints reads, so the result can be fed back in.
                                // Numbers are written with the invariant culture.
                                newPoints.Append(newPoint1.X.ToString(CultureInfo.InvariantCulture) + "," + newPoint1.Y.ToString(CultureInfo.InvariantCulture) + "-" + newPoint2.X.ToString(CultureInfo.InvariantCulture) + "," + newPoint2.Y.ToString(CultureInfo.InvariantCulture));
                            }
                        }

                        return newPoints.ToString();
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Convert the annotation into a frame number, prefer user specified annotation (timecode or frame)
        /// </summary>
        /// <param name="dr"></param>
        /// <param name="dblFrameRate"></param>
        /// <returns></returns>
        private int ConvertAnnotationToFrame(DataRow dr, double dblFrameRate)
        {
            //if the user has specified a preference, use that first. If that fails then try to look at all the annotations individually
            if (dr["frame_number"] != DBNull.Value)
            {
                return Convert.ToInt32(dr["frame_number"]);
            }

            // Without an explicit frame number, a stored time string is converted at the given
            // frame rate and truncated to int.
            if (dr["time"] != DBNull.Value)
            {
                return (int)IXVELIO.Util.VideoMaths.ConvertTimeToFrames(dr["time"].ToString(), dblFrameRate);
            }

            if (dr["timecode"] != DBNull.Value)
            {
                // A timecode is split on ';' or ':' and needs exactly four parts. It is converted
                // with the player's frame rate and drop-frame setting and taken relative to the
                // player's current first timecode. For example, first frame 1000 and annotation
                // frame 1025 give 25. dblFrameRate is not used on this path.
                string[] tcComponents = dr["timecode"].ToString().Split(new char[] { ';', ':' });

                if (tcComponents.Length == 4)
                {
                    //convert timecode to frames and return
                    AXPlayerController axCtrl = AXPlayerController.Instance();

                    long lFirstFrame = IXVELIO.Util.SMPTE12M.ConvertTimeStringToFrame((axCtrl.GetCurrentTimecodeString(0).Split(new char[] { ';', ':' })), axCtrl.FrameRate, axCtrl.isDropFrame);
                    long lAnnotationFrame = IXVELIO.Util.SMPTE12M.ConvertTimeStringToFrame(tcComponents, axCtrl.FrameRate, axCtrl.isDropFrame);

                    return (int)(lAnnotationFrame - lFirstFrame);
                }
            }
            // -1 means that none of the three columns gave a usable value.
            return -1;
        }


        /// <summary>
        /// Loads only when the dbHelper field is set, a connection is open and an asset package is
        /// loaded. It supplies the player's first timecode, frame rate and drop-frame flag plus the
        /// dpiX and dpiY fields, then recounts data detections on the result. In every other case
        /// it returns null.
        /// </summary>
        public ObservableCollection<Annotation> GetAnnotationsFromDatabase(int iProjectID, int iLoggedInUserID, cPostGresDatabase db, int iLeft, int iTop, int iWidth, int iHeight)
        {
            if (dbHelper != null && CurrentConnectionOpen)
            {
                AXPlayerController axPlayerController = AXPlayerController.Instance();                
                if (axPlayerController.currentAssetPackage != null)
                {
                    var ret = GetAnnotationsFromDatabase(iProjectID, iLoggedInUserID, db, iLeft, iTop, iWidth, iHeight, dpiX, dpiY, axPlayerController.GetCurrentTimecodeString(0), axPlayerController.FrameRate, axPlayerController.isDropFrame, axPlayerController.currentAssetPackage, axPlayerController.currentAssetPackage.isNetworkStream);
                    CountDataDetections(ret, axPlayerController);
                    return ret;
                }                
            }
            return null;
        }

        /// <summary>
        /// Loads annotations with neutral display geometry: left and top 0, width, height and both
        /// dpi values 1, and no asset package. With these values a shape's StartX, StartY, Width
        /// and Length equal the stored fractions, and thumbnail messages stay null.
        /// </summary>
        public static ObservableCollection<Annotation> GetAnnotationsFromDatabase(int iProjectID, int iLoggedInUserID, cPostGresDatabase db, string sFirstFrameTC, double dblFrameRate, bool bIsDropFrame)
        {
            return GetAnnotationsFromDatabase(iProjectID, iLoggedInUserID, db, 0, 0, 1, 1, 1, 1, sFirstFrameTC, dblFrameRate, bIsDropFrame, null, false);
        }

        /// <summary>
        /// Builds the collection from one joined table in which the rows of an annotation are
        /// expected to be adjacent, each row holding the annotation's columns and optionally one
        /// drawing shape. A new Annotation is built whenever annotation_id changes, and shapes on
        /// its rows are added to it. It is inserted once through InsertAnnotation. A row that
        /// throws is skipped. An annotation whose start or end frame cannot be resolved is left out
        /// together with its shapes.
        /// </summary>
        public static ObservableCollection<Annotation> GetAnnotationsFromDatabase(int iProjectID, int iLoggedInUserID, cPostGresDatabase db, int iLeft, int iTop, int iWidth, int iHeight, double dpiX, double dpiY, string sFirstFrameTC, double dblFrameRate, bool bIsDropFrame, AssetPackage currentAssetPackage, bool bIsNetworkstream)
        {
            ObservableCollection<Annotation> annotations = new ObservableCollection<Annotation>();

            if (db != null)
            {
                DataTable dtAnnotations = db.annotations_GetAnnotationsAndShapes(iProjectID, iLoggedInUserID);
                if (dtAnnotations != null)
                {
                    int iLastAnnotationID = -1;
                    Annotation tmpAnnotation = null;
                    // The first-frame timecode is converted once, without the drop-frame flag, and
                    // passed to GetAnnotationTimings for every row.
                    long livoFirstFrameNumber = IXVELIO.Util.SMPTE12M.ConvertTimeStringToFrame(sFirstFrameTC, dblFrameRate);

                    foreach (DataRow dr in dtAnnotations.Rows)
                    {
                        try
                        {
                            int iAnnotationID = Convert.ToInt32(dr["annotation_id"]);

                            // iLastAnnotationID only moves forward once an annotation has been
                            // inserted, so if the first row of an ID throws, the next row with
                            // that ID runs this branch again. If a shape on the first row throws,
                            // the annotation is rebuilt from the next row and inserted then,
                            // without that first shape.
                            if (iLastAnnotationID != iAnnotationID)
                            {
                                //start of new annotation - later it will be collected and added to the annotations list

                                int iNumUnRead = 0;
                                if (dr["numunread"] != DBNull.Value)
                                {
                                    iNumUnRead = Convert.ToInt32(dr["numunread"]);
                                }

                                string sFrameStart = null;
                                string sFrameEnd = null;

                                if (dr["frame_number"] != DBNull.Value)
                                {
                                    sFrameStart = dr["frame_number"].ToString();
                                }

                                if (dr["frame_number_end"] != DBNull.Value)
                                {
                                    sFrameEnd = dr["frame_number_end"].ToString();
                                }

                                string sTCStart = null;
                                string sTCEnd = null;
                                if (dr["timecode"] != DBNull.Value)
                                {
                                    sTCStart = dr["timecode"].ToString();
                                }

                                if (dr["timecode_end"] != DBNull.Value)
                                {
                                    sTCEnd = dr["timecode_end"].ToString();
                                }

                                string sTimeStart = null;
                                string sTimeEnd = null;
                                if (dr["time"] != DBNull.Value)
                                {
                                    sTimeStart = dr["time"].ToString();
                                }

                                if (dr["time_end"] != DBNull.Value)
                                {
                                    sTimeEnd = dr["time_end"].ToString();
                                }

                                // GetAnnotationTimings works out the frame numbers, timecodes,
                                // time strings, extended display and reference type from whichever
                                // of the three start/end pairs are present; its tuple is unpacked
                                // here.
                                AnnotationTimeReference referenceType;
                                long? lnanFrameNumber;
                                long? lnanFrameNumber_end;
                                ExtendedTCDisplay extendedTC;
                                string sTimeCode;
                                string sTimeCode_end;
                                string sTime;
                                string sTime_end;
                                (referenceType, lnanFrameNumber, lnanFrameNumber_end, extendedTC, sTimeCode, sTimeCode_end, sTime, sTime_end) = GetAnnotationTimings(sFrameStart, sFrameEnd, sTCStart, sTCEnd, sTimeStart, sTimeEnd, livoFirstFrameNumber, dblFrameRate, bIsDropFrame);

                                Annotation.DataDetection dataDetection = null;

                                if (dr["data_detection"] != DBNull.Value)
                                {
                                    dataDetection = Annotation.DataDetection.Deserialise(dr["data_detection"].ToString()); ;
                                }

                                string messageText = null;

                                if (dr["message_text"] != DBNull.Value)
                                {
                                    messageText = dr["message_text"].ToString();
                                }

                                // Both the start and the end frame must resolve. Otherwise
                                // tmpAnnotation is set to null so that shape rows of this ID are
                                // not attached to the previous annotation.
                                if (lnanFrameNumber != null && lnanFrameNumber_end != null)
                                {
                                    string sAnnotationThumbnailMessage = null;

                                    // The thumbnail message depends on the source. For a local
                                    // asset, an ID in m_FailedThumbnailAnnotationID gives the
                                    // invalid-thumbnail text. For a network stream, an ID in
                                    // m_UnavailableThumbnailAnnotationID gives the no-thumbnail
                                    // text. With no asset package it stays null.
                                    if (currentAssetPackage != null && !bIsNetworkstream)
                                    {
                                        sAnnotationThumbnailMessage = m_FailedThumbnailAnnotationID.Contains(iAnnotationID) ?
                                                                      CommonControls.resources.Strings.InvalidThumbnail : (string)null;
                                    }
                                    else if (currentAssetPackage != null && bIsNetworkstream)
                                    {
                                        sAnnotationThumbnailMessage = m_UnavailableThumbnailAnnotationID.Contains(iAnnotationID) ?
                                                                      CommonControls.resources.Strings.NoThumbnailAvailable : (string)null;
                                    }

                                    // time_stamp is shown as
                                    // day.month.year:hours:minutes:seconds.hundredths. time_stamp,
                                    // priority and type are converted directly, so a null in any
                                    // of them throws and the catch skips the row; a null thumbnail
                                    // becomes null.
                                    tmpAnnotation = new Annotation
                                    {
                                        AnnotationID = iAnnotationID,
                                        frameNumber = (long)lnanFrameNumber,
                                        frameNumber_end = (long)lnanFrameNumber_end,
                                        annotationText = dr["annotation_text"].ToString(),
                                        timeStamp = Convert.ToDateTime(dr["time_stamp"]).ToString("dd.MM.yyyy:HH:mm:ss.ff"),
                                        user = dr["username"].ToString(),
                                        NumUnreadMsgs = iNumUnRead,
                                        Priority = Convert.ToInt16(dr["priority"]),
                                        DataDetections = dataDetection,
                                        timecode = sTimeCode,
                                        timecode_end = sTimeCode_end,
                                        extendedTC = extendedTC,
                                        time = sTime,
                                        time_end = sTime_end,
                                        type = (Annotation.ANNOTATION_TYPE)Convert.ToInt32(dr["type"]),
                                        positionReferenceType = referenceType,
                                        lastMessageText = messageText,
                                        thumbnail = dr["thumbnail"] != DBNull.Value ? (byte[])dr["thumbnail"] : null,
                                        thumbnailMessage = sAnnotationThumbnailMessage                                       
                                    };

                                }
                                else
                                {
                                    tmpAnnotation = null;
                                }
                            }

                            // A row is treated as carrying a shape only when shape_id is not null.
                            if (dr["shape_id"] != DBNull.Value)
                            {
                                //this is an annotation drawing shape - add it to the current annotation
                                bool bImageUpdate = false;

                                int iScaledFontSize = Convert.ToInt16(dr["font_size"].ToString());
                                double dblOriginalHeight = dr["original_height"] != DBNull.Value ? Convert.ToDouble(dr["original_height"].ToString()) : -1d;

                                // When original_height is null or below 1, the current height
                                // becomes OriginalHeight and the font size is not scaled. An Image
                                // shape in this state is flagged to be written back below.
                                // Otherwise the font is scaled by current height over original
                                // height: size 20 stored at 1080 and shown at iHeight 540 becomes
                                // 10.
                                if (dblOriginalHeight < 1)
                                {
                                    if (Convert.ToInt16(dr["shape"]) == (int)AnnotationDrawingShape.eDrawMode.Image)
                                    {
                                        bImageUpdate = true;
                                    }

                                    dblOriginalHeight = iHeight;
                                }
                                else
                                {
                                    double dblResizeRatio = iHeight / dblOriginalHeight;
                                    iScaledFontSize = (int)(iScaledFontSize * dblResizeRatio);
                                }

                                // drawMode keeps the low seven bits of the stored shape value,
                                // while the Image check above used the unmasked value. Positions
                                // are stored as fractions of the frame. StartX is xpos times
                                // iWidth plus iLeft, divided by dpiX: xpos 0.25, iWidth 800, iLeft
                                // 40 and dpiX 1 give 240. Width and Length scale the same way
                                // without the offset. FontSize keeps the stored value.
                                AnnotationDrawingShape shape = new AnnotationDrawingShape
                                {
                                    ID = Convert.ToInt32(dr["shape_id"]),
                                    colour = dr["colour"].ToString(),
                                    drawMode = (AnnotationDrawingShape.eDrawMode)(Convert.ToInt16(dr["shape"]) & 0x7F),
                                    Text = dr["annotation_shape_text"].ToString(),
                                    LineType = (AnnotationDrawingShape.eLineType)Convert.ToInt16(dr["line_type"]),
                                    LineThickness = Convert.ToDouble(dr["line_thickness"]),
                                    FontName = dr["font_name"].ToString(),
                                    FontSize = Convert.ToInt16(dr["font_size"].ToString()),
                                    ScaledFontSize = iScaledFontSize,

                                    StartXPerCent = Convert.ToDouble(dr["xpos"].ToString()),
                                    StartYPerCent = Convert.ToDouble(dr["ypos"].ToString()),
                                    WidthPerCent = Convert.ToDouble(dr["width"].ToString()),
                                    HeightPerCent = Convert.ToDouble(dr["length"].ToString()),

                                    StartX = (Convert.ToDouble(dr["xpos"].ToString()) * iWidth + iLeft) / dpiX,
                                    StartY = (Convert.ToDouble(dr["ypos"].ToString()) * iHeight + iTop) / dpiY,
                                    Width = Convert.ToDouble(dr["width"].ToString()) * iWidth / dpiX,
                                    Length = Convert.ToDouble(dr["length"].ToString()) * iHeight / dpiY,
                                    OriginalHeight = dblOriginalHeight
                                };

                                // The target rectangle runs from StartX,StartY to
                                // StartX+Width,StartY+Length. Text with no parseable point yields
                                // null, and that null replaces the text.
                                if (shape.drawMode == AnnotationDrawingShape.eDrawMode.PointSequence)
                                {
                                    //update the text of the PointSequence so it is re-calculated. It is stored as percentage values from DB but a recalculation is required.
                                    shape.Text = Annotations.ResizePointSequences(shape, new Point(shape.StartX, shape.StartY), new Point(shape.StartX + shape.Width, shape.StartY + shape.Length));
                                }

                                // The shape passed here already carries OriginalHeight set to the
                                // current height.
                                if (bImageUpdate)
                                {
                                    //width and height of an Image shape is in pixels. For old annotations, during read from DB, this has to be converted based on the original frame size
                                    //so we update the width and height again to keep it correct from then on
                                    db.annotations_UpdateAnnotationShape(shape);
                                }

                                if (tmpAnnotation != null)//this could be null if not able to convert the times etc used by the annotation
                                {
                                    tmpAnnotation.annotationDrawings.Add(shape);
                                }
                            }


                            // Insertion happens on the first row of each annotation, after any
                            // shape on that row has been added. Later shape rows add to the same
                            // object, which is already in the collection.
                            if (iLastAnnotationID != iAnnotationID && tmpAnnotation != null)
                            {
                                //this is new - new annotation and thumbnails must have been received first in the ORDER by clause
                                //from this moment all drawings and thumbnails will be referenced to this annotation
                                Annotations.InsertAnnotation(tmpAnnotation, annotations);
                                iLastAnnotationID = iAnnotationID;
                            }
                        }
                        catch (Exception)
                        {
                            //forge ahead but do not display annotation
                        }
                    }
                }

            }
            // An empty collection, not null, is returned when db is null, when the query returns
            // no table, or when no row yields an annotation.
            return annotations;
        }

        /// <summary>
        /// Clears existing data detection counts on the provided annotations and then performs a recount as necessary
        /// </summary>
        /// <param name="annotations"></param>
        public static void CountDataDetections(IList<Annotation> annotations, AXPlayerController axPlayerController)
        {
            // A null list is ignored. Otherwise ProcessCounts receives a getter that returns the
            // current count as text, or null when it is null, and a setter that stores the new
            // count.
            if (annotations == null)
            {
                return;
            }

            ProcessCounts(annotations, (a) => a.CountDataDetections?.ToString(),
                (a, count) => a.CountDataDetections = count,
                axPlayerController
                );
        }
    }
}
