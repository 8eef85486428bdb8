/*
 * Resets user passwords in the Iris database. Reset validates the email, finds the user through
 * the ConnectionManager credentials and accepts only plain Iris accounts. It then generates a
 * random password, stores it and optionally emails it, all inside one transaction. Every failure
 * before Commit is thrown to the outer catch, which rolls back so the stored password is unchanged
 * and adds the message to the result. ResetAdminPassword writes a caller-supplied admin password
 * with the same transaction pattern. Both return a result object instead of throwing.
 */
using IrisDB;
using IrisDB.Encryption;
using IrisWebServerLibrary.Database;
using IrisWebServerLibrary.Generic;
using Newtonsoft.Json;
using IXVELIO;
using IXVELIO.DataTypeHandle;
using IXVELIO.Security.Cryptography;
using IXVELIO.Util;
using static IXVELIO.Util.Email;
using System;

namespace IrisWebServerLibrary.UsersManagement
{
    public class PasswordReset
    {
        #region public classes
        public enum IrisAccountType
        {
            Iris,
            ActiveDirectory,
            Admin
        }

        public class PasswordResetResult : LogicResult
        {
            public enum eErrorCode
            {
                /// <summary>
                /// OTHERS is the default, so failures not given a specific code, such as database
                /// errors, report OTHERS.
                /// </summary>
                OTHERS,
                EMAIL_IS_EMPTY,
                EMAIL_DOES_NOT_EXIST,
                EMAIL_IS_NOT_A_VALID_ADDRESS,
                FAIL_TO_GET_DB_CREDENTIALS,
                ACCOUNT_TYPE_IS_NOT_VALID,
                NO_SMTP_SETTINGS,
                FAIL_TO_SEND_EMAIL_NOTIFICATION
            }

            public eErrorCode ErrorCode { get; set; }

            /// <summary>
            /// Tracks the email step separately: it can show failure while the reset itself
            /// succeeds, when no notification is required.
            /// </summary>
            public LogicResult NotificationEmailSentResult { get; set; }

            /// <summary>
            /// Set only after Commit, so it is null on any failure.
            /// </summary>
            public string NewPassword { get; set; }

            public PasswordResetResult() : base()
            {
                NotificationEmailSentResult = new LogicResult();
            }
        }

        public class AdminPasswordResetResult : LogicResult
        {
            public enum eErrorCode
            {
                OTHERS,
                PASSWORD_IS_EMPTY,
                FAIL_TO_GET_DB_CREDENTIALS
            }

            public eErrorCode ErrorCode { get; set; }

            public AdminPasswordResetResult() : base()
            {
            }
        }
        #endregion

        #region Private methods

        private static string GenerateRandomPassword()
        {
            // The four minimums of 2 add up to 8, matching minLength, so even the shortest
            // password can hold every required character class.
            return new PasswordGenerator(minLength: 8, maxLength: 12, minLowercase: 2, minUppercase: 2, minNumeric: 2, minSpecial: 2).Generate();
        }

        /// <summary>
        /// To send a notification email to inform user
        /// </summary>
        /// <param name="targetUserEmail"></param>
        /// <param name="newPassword"></param>
        private static void SendNotificationEmail(SMTPSetting smtp, string targetUserEmail, string newPassword)
        {
            // The new password is embedded in the HTML body in clear text, and the recipient's
            // email address doubles as the greeting name.
            string sMessage = "Dear " + targetUserEmail + ",<br><br>Your password to login to Iris has been reset to <b>" + newPassword + "</b>. For security reasons, we recommend you change your password after you have logged in.<br><br><br>Regards,<br><br>DorsaDex Support";

            CredentialsEncryptor cred = new CredentialsEncryptor();
            // Decrypts in place, so the caller's SMTPSetting object holds the plain password after
            // this call.
            smtp.password = cred.Decrypt(smtp.password);

            SendEmail(smtp,
                        targetUserEmail,
                        "Password Reset",
                        sMessage);
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Reset Iris user's password and send notification email.
        /// </summary>
        /// <param name="targetUserEmail">Password will be reset for this target user</param>
        /// <param name="requireNotificationEmail">If This is true, an email alert will be sent to the target user and the operation will only be considered to be completed if all the process pass.</param>
        public static PasswordResetResult Reset(string targetUserEmail, bool requireNotificationEmail = true)
        { 
            var r = new PasswordResetResult();

            //We can't reset the admin password in this method (because Admin is not registered as a member of GMVS_USERS)
            //Use the method ResetAdminPassword instead

            if (targetUserEmail.IsNullOrEmpty(true))
            {
                r.ErrorCode = PasswordResetResult.eErrorCode.EMAIL_IS_EMPTY;
                r.ErrMsgs.Add("User email is empty");
                return r;  
            }
            if (!Email.IsValidEmail(targetUserEmail))
            {
                r.ErrorCode = PasswordResetResult.eErrorCode.EMAIL_IS_NOT_A_VALID_ADDRESS;
                r.ErrMsgs.Add("User email is not a valid email address");
                return r;
            }

            cPostGresDatabase db = null;

            try
            {
                var credentials = ConnectionManager.Instance.credentials;
                if (credentials == null)
                {
                    r.ErrorCode = PasswordResetResult.eErrorCode.FAIL_TO_GET_DB_CREDENTIALS;
                    r.ErrMsgs.Add("Could not get database credentials");
                    return r;
                }

                db = new cPostGresDatabase(credentials.Host, credentials.Port.ToString(), credentials.UserName, credentials.Password, false, false);

                db.BeginTransaction();
                #region check if the user exists for given accountType

                // A null row sets EMAIL_DOES_NOT_EXIST and throws, so the transaction rolls back
                // and the message reaches ErrMsgs.
                var configRow = db.PasswordReset_GetUserByEmail(targetUserEmail);
                if (configRow == null)
                {
                    r.ErrorCode = PasswordResetResult.eErrorCode.EMAIL_DOES_NOT_EXIST;
                    throw new Exception("Could not find user with this email");
                }

                //The user exists
                if (Convert.ToBoolean(configRow["super_user"]) || Convert.ToInt32(configRow["account_type"]) != 0)//account_type = Iris (not AD or Admin)
                {
                    r.ErrorCode = PasswordResetResult.eErrorCode.ACCOUNT_TYPE_IS_NOT_VALID;
                    throw new Exception("Password is not allowed to reset for this account type");
                }
                #endregion

                var smtpSetting = db.PasswordReset_GetSMTPSetting();
                SMTPSetting smtp = null;
                // Without stored SMTP settings, smtp stays null; that is an error only when a
                // notification is required.
                if (smtpSetting.IsNullOrEmpty(false))
                {
                    //We don't really need the SMTP settings if no notification is required
                    if (requireNotificationEmail)
                    {
                        r.ErrorCode = PasswordResetResult.eErrorCode.NO_SMTP_SETTINGS;
                        throw new Exception("Could not get SMTP setting");
                    }
                }
                else
                {
                    smtp = Newtonsoft.Json.JsonConvert.DeserializeObject<SMTPSetting>(smtpSetting);
                }
                // Also rejects settings that parsed but fail HasValidData. When no email is
                // required, both cases simply skip the email step below.
                if(smtp == null || !smtp.HasValidData())
                {
                    //We don't really need the SMTP settings if no notification is required
                    if (requireNotificationEmail)
                    {
                        r.ErrorCode = PasswordResetResult.eErrorCode.NO_SMTP_SETTINGS;
                        throw new Exception("Could not get SMTP setting");
                    }
                }

                int userID = Convert.ToInt32(configRow["user_id"]);
                string newPassword = GenerateRandomPassword();

                // The password is written before the email is sent and becomes permanent only at
                // Commit, so a failed required email rolls it back.
                db.PasswordReset_UpdatePassword(userID, newPassword);

                //Send Email to the user
                if (smtp != null && smtp.HasValidData())
                {
                    try
                    {
                        PasswordReset.SendNotificationEmail(smtp, targetUserEmail, newPassword);
                        r.NotificationEmailSentResult.Success = true;
                    }
                    catch (Exception ex)
                    {
                        // The message is kept on the email sub-result even when no notification
                        // was required and the reset still succeeds.
                        r.NotificationEmailSentResult.ErrMsgs.Add(ex.Message);

                        if (requireNotificationEmail)
                        {
                            r.ErrorCode = PasswordResetResult.eErrorCode.FAIL_TO_SEND_EMAIL_NOTIFICATION;
                            // Rethrown to the outer catch, which rolls back the password change
                            // and adds the same message to the main ErrMsgs.
                            throw ex;
                        }
                     }
                }

                // Ensures a required notification either went out or the whole reset is undone.
                if (requireNotificationEmail && !r.NotificationEmailSentResult.Success)
                {
                    r.ErrorCode = PasswordResetResult.eErrorCode.FAIL_TO_SEND_EMAIL_NOTIFICATION;
                    throw new Exception("Fail to send notification email");
                }

               

                db.Commit();

                // Trace with requireNotificationEmail false and no SMTP settings: the password is
                // updated and committed, Success is true, NewPassword is set, and
                // NotificationEmailSentResult.Success stays false.
                r.Success = true;
                r.NewPassword = newPassword;

            }
            catch (Exception ex)
            {
                // db is null if the error came before the connection existed; otherwise the open
                // transaction is rolled back.
                if(db != null)
                    db.Rollback();

                r.ErrMsgs.Add(ex.Message);
            }

            return r;
        }

        /// <summary>
        /// Stores the caller's password as given, with no generation or email. Only the
        /// IsNullOrEmpty check runs before the database is touched.
        /// </summary>
        public static AdminPasswordResetResult ResetAdminPassword(string password)
        {
            var r = new AdminPasswordResetResult();

            if (password.IsNullOrEmpty(true))
            {
                r.ErrorCode = AdminPasswordResetResult.eErrorCode.PASSWORD_IS_EMPTY;
                r.ErrMsgs.Add("Password is empty");
                return r;
            }


            cPostGresDatabase db = null;

            try
            {
                var credentials = ConnectionManager.Instance.credentials;
                if (credentials == null)
                {
                    r.ErrorCode = AdminPasswordResetResult.eErrorCode.FAIL_TO_GET_DB_CREDENTIALS;
                    r.ErrMsgs.Add("Could not get database credentials");
                    return r;
                }
                db = new cPostGresDatabase(credentials.Host, credentials.Port.ToString(), credentials.UserName, credentials.Password, false, false);


                db.BeginTransaction();

                db.PasswordReset_UpdateAdminPassword(password);

                db.Commit();
                // Exceptions leave ErrorCode at OTHERS, its default, and put the message in
                // ErrMsgs.
                r.Success = true;
            }
            catch (Exception ex)
            {
                if (db != null)
                    db.Rollback();
                
                r.ErrMsgs.Add(ex.Message);
            }

            return r;
        }
        #endregion
    }
}
