/*
 * Issues and checks a one-time password (OTP) that serves as a user's second sign-in factor.
 * GenerateTwoFactorAuthData reads database credentials from the shared ConnectionManager instance
 * and opens a database connection. It then confirms MFA is on both globally and for the user,
 * resolves a deliverable address, and emails an OTP produced by the CommonControls MFAManager. It
 * returns that generated data with the OTP cleared. VerifyTwoFactorAuthData expects the caller to
 * hand back that data with the OTP the user typed, and passes the check to the same CommonControls
 * manager. Both methods report failure through a result object rather than by throwing.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using IXVELIO.DataTypeHandle;

namespace IrisWebServerFromDotNetUtil.Code.MultiFactorAuthentication
{
    public class MFAManager
    {
        #region -=-=-=-=-= GenerateTwoFactorAuthData =-=-=-=-=-


        public class GenerateTwoFactorAuthParams
        {
            public int userID;
        }

        public class GenerateTwoFactorAuthResult
        {
            public bool success;
            /// <summary>
            /// Every early return sets one of these, and success stays false for all of them.
            /// UNKNOWN remains only when the outer catch handles an unexpected exception.
            /// </summary>
            public enum ErrorCode
            {
                UNKNOWN = 0,
                INVALID_PARAMS = 1,
                FAIL_TO_GET_DB_CREDENTIALS = 2,
                MFA_IS_NOT_ENABLED = 3,
                USER_NOT_EXISTS = 4,
                USER_EMAIL_NOT_EXISTS = 5,
                FAIL_TO_SEND_OTP = 6,
                FAIL_TO_CONNECT_TO_DB = 7,
            }
            public ErrorCode errorCode;
            public List<string> errorMsgs = new List<string>();
            public List<string> errorMsgsForDebug = new List<string>();

            /// <summary>
            /// Set only on success, and by then its otp has been cleared, so the code reaches the
            /// user only through the email.
            /// </summary>
            public CommonControls.Code.MainPlayer.MultiFactorAuthentication.MFAManager.TwoFactorAuthData mfaData;
        }

        public static GenerateTwoFactorAuthResult GenerateTwoFactorAuthData(GenerateTwoFactorAuthParams param) {
            var result = new GenerateTwoFactorAuthResult();


            if (param == null) {
                result.errorCode = GenerateTwoFactorAuthResult.ErrorCode.INVALID_PARAMS;
                result.errorMsgs.Add("Please provide params");
                return result;
            }

            var userID = param.userID;

            try {
                // Credentials come from the process-wide ConnectionManager instance, the same one
                // UpdateDatabaseConnectionSettings replaces and saves.
                var credentials = IrisWebServerLibrary.Database.ConnectionManager.Instance.credentials;
                if (credentials == null) {
                    result.errorCode = GenerateTwoFactorAuthResult.ErrorCode.FAIL_TO_GET_DB_CREDENTIALS;
                    result.errorMsgs.Add("Could not get database credentials");
                    return result;
                }

                // connect to the database
                IrisDB.cPostGresDatabase db = null;
                try {
                    // The connection attempt has its own catch so a connection failure gets
                    // FAIL_TO_CONNECT_TO_DB and the exception text in the debug list, rather than
                    // falling to the outer catch with UNKNOWN.
                    db = new IrisDB.cPostGresDatabase(credentials.Host, credentials.Port.ToString(), credentials.UserName, credentials.Password, false, false);
                }
                catch (Exception err) {
                    result.errorCode = GenerateTwoFactorAuthResult.ErrorCode.FAIL_TO_CONNECT_TO_DB;
                    result.errorMsgs.Add("Could not connect to the database");
                    result.errorMsgsForDebug.Add("Could not connect to the database");
                    result.errorMsgsForDebug.Add(err.Message);
                    return result;
                }


                // get the MFA settings
                var mfaSettings = db.MultiFactorAuthentication_GetSettings();
                // A missing settings row is treated the same as MFA being switched off.
                if (mfaSettings == null || mfaSettings.is_enabled == false) {
                    result.errorCode = GenerateTwoFactorAuthResult.ErrorCode.MFA_IS_NOT_ENABLED;
                    result.errorMsgs.Add("Two factor authentication is not enabled");
                    return result;
                }

                // find the user
                var user = db.Users_GetUserByID(userID);
                if (user == null) {
                    result.errorCode = GenerateTwoFactorAuthResult.ErrorCode.USER_NOT_EXISTS;
                    result.errorMsgs.Add("User does not exists");
                    return result;
                }

                // check if the user account excluded from MFA
                if (Convert.ToInt16(user["excluded_from_mfa"]) == 1) {
                    // A per-user exclusion reuses MFA_IS_NOT_ENABLED, so callers can tell it from
                    // the global switch-off only by the message text.
                    result.errorCode = GenerateTwoFactorAuthResult.ErrorCode.MFA_IS_NOT_ENABLED;
                    result.errorMsgs.Add("Two factor authentication is not enabled for this user account");
                    return result;
                }

                // get email address
                var userData = new
                {
                    user_id = user.Field<int>("user_id"),
                    login = user.Field<string>("login"),
                    first_name = user.Field<string>("first_name")?.Trim(),
                    last_name = user.Field<string>("last_name")?.Trim(),
                    email = user.Field<string>("email")?.Trim()
                };
                // Field<string> yields null for database nulls and ?.Trim() keeps that null, so
                // the empty check covers both missing and blank addresses. When the address is
                // empty the login is tried instead, so a login that is itself an address can
                // receive the OTP, while one that fails IsValidEmail ends in
                // USER_EMAIL_NOT_EXISTS.
                var email = userData.email;
                if (email.IsNullOrEmpty()) {
                    email = userData.login;
                }
                if (email.IsNullOrEmpty() || IXVELIO.Util.Email.IsValidEmail(email) == false) {
                    result.errorCode = GenerateTwoFactorAuthResult.ErrorCode.USER_EMAIL_NOT_EXISTS;
                    result.errorMsgs.Add("Email is not found or not valid for this user account");
                    return result;
                }

                // The OTP is generated only after every check has passed.
                var mfaData = CommonControls.Code.MainPlayer.MultiFactorAuthentication.MFAManager.GenerateTwoFactorAuthData();


                var name = "";

                // The greeting uses whichever of first and last name are present, so a user with
                // only a first name is greeted by that alone. With neither name, the login is
                // used.
                var nameParts = new List<string>();
                if (userData.first_name.IsNullOrEmpty() == false)
                    nameParts.Add(userData.first_name);
                if (userData.last_name.IsNullOrEmpty() == false)
                    nameParts.Add(userData.last_name);

                if (nameParts.IsNullOrEmpty()) {
                    name = userData.login;
                }
                else {
                    name = nameParts.sJoin(" ");
                }

                // create email messageBody
                var messageBody = new StringBuilder();
                // The body uses <br> line breaks, so SendEmail receives HTML-style text with the
                // OTP embedded in it.
                messageBody.Append("Dear " + name + ",<br><br>");
                messageBody.Append("You have accessed Iris Admin for which a One Time Password (OTP) has been generated. Please enter the OTP " + mfaData.otp);
                messageBody.Append(" in the Iris Admin when requested.<br><br>");
                messageBody.Append("If you did not attempt sign in to Iris Admin, please contact support@vendor.example.<br><br>");
                messageBody.Append("DorsaDex support");

                // send email to the user
                try {
                    // A send failure returns before otp is cleared, but result.mfaData is never
                    // set on that path, so the code still does not leave this method.
                    IXVELIO.Util.Email.SendEmail(mfaSettings.smtp_settings, email, "Your One Time Password", messageBody.ToString());
                }
                catch (Exception) {
                    result.errorCode = GenerateTwoFactorAuthResult.ErrorCode.FAIL_TO_SEND_OTP;
                    result.errorMsgs.Add("Failed to send email for one time password");
                    return result;
                }

                // Clearing otp keeps the code out of the returned data. The rest of mfaData goes
                // back to the caller, which must later pass it to VerifyTwoFactorAuthData with the
                // user's OTP filled in.
                mfaData.otp = null;
                result.mfaData = mfaData;
                result.success = true;
            }
            catch (Exception err) {
                // Unexpected exceptions, including those from the settings and user lookups, leave
                // success false and errorCode UNKNOWN, with only a debug message recorded.
                result.errorMsgsForDebug.Add(err.Message);
            }

            return result;
        }






        #endregion



        #region -=-=-=-=-= VerifyTwoFactorAuthData =-=-=-=-=- 

        public class VerifyTwoFactorAuthParams
        {
            public CommonControls.Code.MainPlayer.MultiFactorAuthentication.MFAManager.TwoFactorAuthData mfa;
        }

        public class VerifyTwoFactorAuthResult
        {
            public bool success;

            public enum ErrorCode
            {
                UNKNOWN = 0,
                INVALID_PARAMS = 1,
                OTP_NOT_VERIFIED = 2
            }
            public VerifyTwoFactorAuthResult.ErrorCode errorCode;
            public List<string> errorMsgs = new List<string>();
            public List<string> errorMsgsForDebug = new List<string>();
        }

        public static VerifyTwoFactorAuthResult VerifyTwoFactorAuthData(VerifyTwoFactorAuthParams param) {
            var result = new VerifyTwoFactorAuthResult();

            // Params, mfa, a non-empty secretKey and a non-empty otp (as judged by
            // IsNullOrEmpty(true)) are all required. Any gap returns INVALID_PARAMS without
            // calling the verifier.
            if (param == null || param.mfa == null || param.mfa.secretKey.IsNullOrEmpty(true) || param.mfa.otp.IsNullOrEmpty(true)) {
                result.errorCode = VerifyTwoFactorAuthResult.ErrorCode.INVALID_PARAMS;
                result.errorMsgs.Add("Please provide params");
                return result;
            }

            try {

                // The actual OTP comparison happens in the CommonControls manager; this wrapper
                // only maps its outcome onto the local error codes.
                var verifyResult = CommonControls.Code.MainPlayer.MultiFactorAuthentication.MFAManager.VerifyTwoFactorAuth(param.mfa);

                if (verifyResult.success == false) {
                    result.errorCode = VerifyTwoFactorAuthResult.ErrorCode.OTP_NOT_VERIFIED;
                    result.errorMsgs.Add("One time password is not verified.");
                    // The verifier's single debug string is copied only when present, so
                    // errorMsgsForDebug otherwise stays empty.
                    if (verifyResult.errorMsgForDebug.IsNullOrEmpty() == false)
                        result.errorMsgsForDebug.Add(verifyResult.errorMsgForDebug);
                    return result;
                }

                result.success = verifyResult.success;
            }
            catch (Exception err) {
                // An exception from the verifier skips the success assignment, leaving success
                // false and errorCode UNKNOWN.
                result.errorMsgsForDebug.Add(err.Message);
            }

            return result;
        }

        #endregion
    }
}
