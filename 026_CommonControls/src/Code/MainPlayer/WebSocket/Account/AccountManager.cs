/*
 * Moves account details between the logged-in user, reached through wampHostManager's annotation
 * project manager, and plain data objects that callers send and receive. GetAccountDetails copies
 * the user's profile into an AccountDetailsData snapshot. SaveAccountDetails goes the other way:
 * SetAccountDetails maps the parameter into the project-level AccountDetails, which the
 * controller's account manager stores using a fresh database instance. Save failures are reported
 * in the result object rather than thrown to the caller.
 */
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.WebSocket.Paging;
using CommonControls.resources;
using System;
using System.Collections.Generic;
using System.Web;
using System.Windows;

namespace CommonControls.Code.MainPlayer.WebSocket.Account
{
    public class AccountManager
    {
        WampHostManager wampHostManager;

        public AccountManager(WampHostManager inWampHostManager)
        {
            this.wampHostManager = inWampHostManager;
        }

        public class AccountDetailsData
        {
            public string firstName { get; set; }
            public string lastName { get; set; }
            public string company { get; set; }
            public string telephone_dialling_code { get; set; }
            public string telephone_number { get; set; }
            public string telephone_extension { get; set; }
            public string country { get; set; }
            public List<Group> groups { get; set; } //List of groups member of
            public int? currentGroupID { get; set; }
        }

        public AccountManager.AccountDetailsData GetAccountDetails()
        {
            var loggedInUser = wampHostManager.annotationProjectManager.loggedInUser;
            // With no logged-in user the result is null, so callers must check before reading
            // fields.
            if (loggedInUser == null) return null;

            // currentGroupID takes the first entry of GroupIDs and falls back to 1 when the list
            // is null or empty; for example, GroupIDs [7, 3] gives 7, and no groups gives 1.
            return new AccountManager.AccountDetailsData()
            {
                firstName = loggedInUser.firstName,
                lastName = loggedInUser.lastName,
                company = loggedInUser.company,
                telephone_dialling_code = loggedInUser.dialling_code,
                telephone_number = loggedInUser.telephone_number,
                telephone_extension = loggedInUser.extension,
                country = loggedInUser.country,
                groups = loggedInUser.Groups,
                currentGroupID = loggedInUser.GroupIDs != null && loggedInUser.GroupIDs.Count > 0 ? loggedInUser.GroupIDs[0] : (int?)1,
            };
        }

        /// <summary>
        /// Each section is copied only when present: a null changePassword leaves the password
        /// fields unset, and a null data leaves the profile fields unset. The groups and
        /// currentGroupID in data are never copied.
        /// </summary>
        CommonControls.Code.MainPlayer.Projects.AccountManager.AccountDetails SetAccountDetails(Account_SaveAccountDetails_Param param)
        {
            var accountDetails = new CommonControls.Code.MainPlayer.Projects.AccountManager.AccountDetails();
            if (param.changePassword != null)
            {
                accountDetails.currentPassword = param.changePassword.currentPassword;
                accountDetails.newPassword = param.changePassword.newPassword;
                // The parameter has no separate confirmation field, so confirmPassword is filled
                // from newPassword.
                accountDetails.confirmPassword = param.changePassword.newPassword;
            }
            if (param.data != null)
            {
                accountDetails.firstName = param.data.firstName;
                accountDetails.lastName = param.data.lastName;
                accountDetails.company = param.data.company;
                accountDetails.telephone_number = param.data.telephone_number;
                accountDetails.telephone_dialling_code = param.data.telephone_dialling_code;
                accountDetails.telephone_extension = param.data.telephone_extension;
                accountDetails.country = param.data.country;
            }
            return accountDetails;
        }

        public class Account_SaveAccountDetails_Param
        {
            public AccountManager.AccountDetailsData data;
            public ChangePassword changePassword;

            public class ChangePassword
            {
                public string currentPassword { get; set; }
                public string newPassword { get; set; }
            }
        }

        public class Account_SaveAccountDetails_Result
        {
            public bool Success { get; set; }
            public string ErrMsg { get; set; }
            public AccountManager.AccountDetailsData Data { get; set; }
        }

        public AccountManager.Account_SaveAccountDetails_Result SaveAccountDetails(AccountManager.Account_SaveAccountDetails_Param param)
        {
            var r = new AccountManager.Account_SaveAccountDetails_Result();
            try
            {
                // Data echoes the incoming param.data even when the save fails; it is not reread
                // from storage.
                r.Data = param.data;

                var accountDetails = SetAccountDetails(param);

                var annotationProjectManager = wampHostManager.annotationProjectManager;
                var loggedInUser = annotationProjectManager.loggedInUser;
                // UpdateAccountDetails fills sError through ref, and it becomes the exception
                // message on failure.
                var sError = "";

                using (var db = annotationProjectManager.getDbNewInstance())
                {
                // Active Directory accounts are refused here; the throw is caught below and ends
                // as ErrMsg with Success left false. This check reads the controller's user, while
                // the update uses the userName from wampHostManager's user.
                if (!(AXPlayerController.Instance().annotations.loggedInUser.ActiveDirectoryLogin))
                {
                    // The update runs synchronously on the WPF UI thread. An exception thrown
                    // inside comes back out of Invoke to the catch below, after db is disposed.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        if (!CommonControls.Code.MainPlayer.Data.AXPlayerController.Instance().annotations.accountManager.UpdateAccountDetails(loggedInUser.userName, accountDetails, db, ref sError))
                            throw new Exception(sError);
                    });
                }
                else
                    throw new Exception(CommonControls.resources.Strings.ChangeUserDetailsNotValidForADAccounts);
                }

                // Reached only when no step threw.
                r.Success = true;
            }
            catch (Exception e)
            {
                // Only the message is kept; Success keeps its default of false.
                r.ErrMsg = e.Message;
            }
            return r;
        }
    }
}
