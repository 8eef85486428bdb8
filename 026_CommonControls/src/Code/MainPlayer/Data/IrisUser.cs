/*
 * Holds one user's account record as a change-notifying model. Each setter stores a value only
 * when it differs from the current one, then calls OnPropertyChanged for that property and for any
 * computed property that reads it. License state is never stored: HasValidLicense,
 * HasServerValidLicense and LicenseFlags each decrypt and parse the license string again on every
 * read, through GetLicenseIfItIsValid. HasUserRight combines that license check with a bit test on
 * rights. IsInGroup, GroupIDs, getGroupData and getGroupNameByGroupID all derive their answers
 * from the Groups list.
 */
namespace CommonControls.Code.MainPlayer.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using static CommonClass.Applications.FeaturesMgr;
    using CommonClass;
    using CommonClass.Applications;
    using static CommonControls.Controls.MainPlayer.Dialog.Annotations.CreateUser;
    using IrisLicenseGenerator;
    using Newtonsoft.Json;
    using IXVELIO.DataTypeHandle;
    using IXVELIO.Object;
    using IXVELIO.Util;
    using eUserRights = Controls.MainPlayer.Dialog.Annotations.CreateUser.eUserRights;

    public class IrisUser : ObjectWithNotifyChanges
    {
        /// <summary>
        /// The constructor sets nothing, so every field starts at its default: strings and lists
        /// are null, bools are false, numbers are zero and DateTime fields are DateTime.MinValue.
        /// </summary>
        public IrisUser()
        {

        }

        #region Public Properties

        /// <summary>
        /// Computed on each read and never stored, which is why the firstName and lastName setters
        /// also raise a change for this name.
        /// </summary>
        public string displayName
        {
            get
            {
                // A null name concatenates as an empty string, and Trim drops the leftover space.
                // For example, firstName "Ann" with lastName null gives "Ann " and returns "Ann";
                // with both null the result is an empty string.
                return (firstName + " " + lastName).Trim();
            }
        }

        /// <summary>
        /// Passes the login name and the computed display name to Email.GetEmailFormat and returns
        /// its result unchanged.
        /// </summary>
        public string GetEmailFormat()
        {
            return Email.GetEmailFormat(userName, displayName);
        }

        private bool _ActiveDirectoryLogin;
        public bool ActiveDirectoryLogin
        {
            get
            {
                return _ActiveDirectoryLogin;
            }
            set
            {
                // An equal value returns early, so bindings get a change notification only when
                // the stored value actually changes. Every setter in this class follows the same
                // pattern.
                if (_ActiveDirectoryLogin == value)
                {
                    return;
                }
                _ActiveDirectoryLogin = value;
                OnPropertyChanged("ActiveDirectoryLogin");
            }
        }

        private bool _newUser;
        public bool newUser
        {
            get
            {
                return _newUser;
            }
            set
            {
                if (_newUser == value)
                {
                    return;
                }
                _newUser = value;
                OnPropertyChanged("newUser");
            }
        }
        #endregion Public Properties

        #region Mal properties

        #region added

        private bool _added;
        public bool added
        {
            get
            {
                return _added;
            }
            set
            {
                if (_added == value)
                {
                    return;
                }
                _added = value;
                this.OnPropertyChanged("added");
            }
        }
        #endregion added

        #region ID

        private int _ID;
        public int ID
        {
            get
            {
                return _ID;
            }
            set
            {
                if (_ID == value)
                {
                    return;
                }
                _ID = value;
                this.OnPropertyChanged("ID");
            }
        }
        #endregion ID

        #region userName

        private string _userName;
        public string userName
        {
            get
            {
                return _userName;
            }
            set
            {
                // The comparison is ordinal, so a change in letter case alone counts as a new
                // value and raises notifications.
                if (string.Equals(_userName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _userName = value;
                // Both license properties depend on userName, because GetLicenseIfItIsValid parses
                // the license against it. Listeners are therefore told to re-read them whenever
                // the name changes.
                OnPropertyChanged("HasValidLicense");
                OnPropertyChanged("HasServerValidLicense");
                OnPropertyChanged("userName");
            }
        }
        #endregion userName

        #region rights

        private int _rights;
        /// <summary>
        /// Read by HasUserRight as a bit mask in which bit n stands for the eUserRights member
        /// whose value is n.
        /// </summary>
        public int rights
        {
            get
            {
                return _rights;
            }
            set
            {
                if (_rights == value)
                {
                    return;
                }
                _rights = value;
                this.OnPropertyChanged("rights");
            }
        }
        #endregion rights

        #region individualRights

        private int _individualRights;
        public int individualRights
        {
            get
            {
                return _individualRights;
            }
            set
            {
                if (_individualRights == value)
                {
                    return;
                }
                _individualRights = value;
                this.OnPropertyChanged("individualRights");
            }
        }
        #endregion individualRights

        #region Features

        private List<Feature> _features;
        public List<Feature> features
        {
            get
            {
                return this._features;
            }
            set
            {
                // For a List this is reference equality. Assigning the same list instance again
                // raises nothing, and adding or removing items in the current list raises nothing
                // either.
                if (Equals(this._features, value))
                {
                    return;
                }
                this._features = value;
                this.OnPropertyChanged("features");
            }
        }
        #endregion Features

        #region groupName

        private string _groupName;
        public string groupName
        {
            get
            {
                return _groupName;
            }
            set
            {
                if (string.Equals(_groupName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _groupName = value;
                this.OnPropertyChanged("groupName");
            }
        }
        #endregion groupName

        #region currentProjectStartDate

        private DateTime _currentProjectStartDate;
        public DateTime currentProjectStartDate
        {
            get
            {
                return _currentProjectStartDate;
            }
            set
            {
                // DateTime equality compares ticks only. Two values with the same ticks but a
                // different Kind count as equal, so such an assignment is skipped without
                // notification.
                if (EqualityComparer<DateTime>.Default.Equals(_currentProjectStartDate, value))
                {
                    return;
                }
                _currentProjectStartDate = value;
                OnPropertyChanged("currentProjectStartDate");
            }
        }
        #endregion currentProjectStartDate

        #region currentProjectEndDate

        private DateTime _currentProjectEndDate;
        public DateTime currentProjectEndDate
        {
            get
            {
                return _currentProjectEndDate;
            }
            set
            {
                if (EqualityComparer<DateTime>.Default.Equals(_currentProjectEndDate, value))
                {
                    return;
                }
                _currentProjectEndDate = value;
                OnPropertyChanged("currentProjectEndDate");
            }
        }
        #endregion currentProjectEndDate

        #region dateAdded

        private DateTime _dateAdded;
        public DateTime dateAdded
        {
            get
            {
                return _dateAdded;
            }
            set
            {
                if (EqualityComparer<DateTime>.Default.Equals(_dateAdded, value))
                {
                    return;
                }
                _dateAdded = value;
                OnPropertyChanged("dateAdded");
            }
        }
        #endregion dateAdded

        #region license

        /// <summary>
        /// The members are numbered explicitly from 1 to 4, so default(UserStatus), which is 0,
        /// matches no named member.
        /// </summary>
        public enum UserStatus
        {
            ACTIVE = 1,
            DELETED = 2,
            PENDING = 3,
            EXPIRED = 4
        }

        private string _license;
        public string license
        {
            get
            {
                return _license;
            }
            set
            {
                if (string.Equals(_license, value, StringComparison.Ordinal))
                {
                    return;
                }
                // All three computed license properties derive from this string via
                // GetLicenseIfItIsValid, so they are announced together with license itself.
                _license = value;
                OnPropertyChanged("HasValidLicense");
                OnPropertyChanged("HasServerValidLicense");
                OnPropertyChanged("LicenseFlags");
                OnPropertyChanged("license");
            }
        }

        /// <summary>
        /// Returns the parsed license only if every step succeeds: a non-empty string, a successful
        /// parse, not expired and already started. Any failed step returns null rather than
        /// throwing a result of its own. Nothing is cached, so each caller repeats the decryption
        /// and parsing.
        /// </summary>
        private LicenseDetails GetLicenseIfItIsValid()
        {
            if (StringExtensions.IsNullOrEmpty(license))
            {
                return null;
            }

            // The stored license is in encrypted form and must be decrypted before it can be
            // parsed.
            var decryptedLicense = LicenseGenerator.DecryptTrialLicense(license);

            var instance = AXPlayerController.Instance();
            LicenseDetails parsedLicense = null;

            // When auto-login is enabled and an auto-logged-in user exists, the license is parsed
            // against that user's name instead of this object's userName. In that case the result
            // can differ from what this user's own name would give.
            if (instance.annotations.AutoLoggedInEnabled && instance.annotations.AutoLoggedInUser != null)
            {
                // Parsing also receives the configured application version and the licensed
                // application type, so the same license string can parse differently under another
                // configuration.
                parsedLicense = LicenseGenerator.ParseLicense(decryptedLicense, instance.annotations.AutoLoggedInUser.userName, ApplicationSettings.Config.LicenseConfig.AppVersion, ApplicationSettings.Config.ProductInfo.LicAppTypeInString);
            }
            else
            {
                parsedLicense = LicenseGenerator.ParseLicense(decryptedLicense, this.userName, ApplicationSettings.Config.LicenseConfig.AppVersion, ApplicationSettings.Config.ProductInfo.LicAppTypeInString);
            }

            // Each null return below makes HasValidLicense false and leaves LicenseFlags empty.
            if (parsedLicense == null)
            {
                return null;
            }

            if (LicenseGenerator.LicenseExpired(parsedLicense))
            {
                return null;
            }

            if (!LicenseGenerator.LicenseStarted(parsedLicense))
            {
                return null;
            }

            return parsedLicense;
        }

        /// <summary>
        /// True exactly when GetLicenseIfItIsValid returns a license. It is recomputed on every
        /// read, so a license can become invalid as time passes even without any setter running.
        /// </summary>
        public bool HasValidLicense
        {
            get
            {
                if (this.GetLicenseIfItIsValid() == null)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// A server-valid license is a valid license that also has a UTC start date different from
        /// DateTime.MinValue converted to UTC.
        /// </summary>
        private bool IsValidServerLicense(LicenseDetails lic)
        {
            if (lic == null)
            {
                return false;
            }

            // ToUniversalTime is applied to MinValue on both sides of the intent, so the
            // comparison is against that converted value and not the raw DateTime.MinValue.
            if (lic.dtUTCStartDate == DateTime.MinValue.ToUniversalTime())
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Stricter than HasValidLicense: a license can pass HasValidLicense and still fail here
        /// when its start date is the minimum value.
        /// </summary>
        public bool HasServerValidLicense
        {
            get
            {
                var lic = this.GetLicenseIfItIsValid();
                if (lic == null)
                {
                    return false;
                }

                return this.IsValidServerLicense(lic);
            }
        }

        /// <summary>
        /// This is a lazy iterator. None of the checks below run until the result is enumerated,
        /// and each new enumeration decrypts and parses the license again.
        /// </summary>
        public IEnumerable<LicenseFlag> LicenseFlags
        {
            get
            {
                var lic = this.GetLicenseIfItIsValid();
                if (lic == null)
                {
                    yield break;
                }

                if (!this.IsValidServerLicense(lic))
                {
                    yield break;
                }

                // A valid server license with no listed features yields an empty sequence, the
                // same as an invalid license.
                if (lic.featuresList.IsNullOrEmpty())
                {
                    yield break;
                }

                var calculatedList = LicenseFlagHelper.LicenseFlagsWithFeatureInfo;

                foreach (var flag in lic.featuresList)
                {
                    // Each feature symbol is matched case-insensitively against licenseSymbol, and
                    // only the first match is used. Symbols with no match are skipped silently. A
                    // symbol listed twice in featuresList yields its flag twice.
                    var l = calculatedList.FirstOrDefault(_ => string.Equals(flag, _.FeatureInfo.licenseSymbol, StringComparison.OrdinalIgnoreCase));
                    if (l == null)
                    {
                        continue;
                    }

                    yield return l.License;
                }
            }
        }

        #endregion license

        #region isGroupLicense

        private bool _isGroupLicense;
        public bool isGroupLicense
        {
            get
            {
                return _isGroupLicense;
            }
            set
            {
                if (_isGroupLicense == value)
                {
                    return;
                }
                _isGroupLicense = value;
                OnPropertyChanged("isGroupLicense");
            }
        }
        #endregion isGroupLicense

        #region viewMessageHistory

        private bool _viewMessageHistory;
        public bool viewMessageHistory
        {
            get
            {
                return _viewMessageHistory;
            }
            set
            {
                if (_viewMessageHistory == value)
                {
                    return;
                }
                _viewMessageHistory = value;
                OnPropertyChanged("viewMessageHistory");
            }
        }
        #endregion viewMessageHistory

        #region firstName

        private string _firstName;
        public string firstName
        {
            get
            {
                return _firstName;
            }
            set
            {
                if (string.Equals(_firstName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _firstName = value;
                OnPropertyChanged("displayName");
                OnPropertyChanged("firstName");
            }
        }
        #endregion firstName

        #region lastName

        private string _lastName;
        public string lastName
        {
            get
            {
                return _lastName;
            }
            set
            {
                if (string.Equals(_lastName, value, StringComparison.Ordinal))
                {
                    return;
                }
                _lastName = value;
                OnPropertyChanged("displayName");
                OnPropertyChanged("lastName");
            }
        }
        #endregion lastName

        #region company

        private string _company;
        public string company
        {
            get
            {
                return _company;
            }
            set
            {
                if (string.Equals(_company, value, StringComparison.Ordinal))
                {
                    return;
                }
                _company = value;
                OnPropertyChanged("company");
            }
        }
        #endregion company

        #region dialling_code

        private string _dialling_code;
        public string dialling_code
        {
            get
            {
                return _dialling_code;
            }
            set
            {
                if (string.Equals(_dialling_code, value, StringComparison.Ordinal))
                {
                    return;
                }
                _dialling_code = value;
                OnPropertyChanged("dialling_code");
            }
        }
        #endregion dialling_code

        #region telephone_number

        private string _telephone_number;
        public string telephone_number
        {
            get
            {
                return _telephone_number;
            }
            set
            {
                if (string.Equals(_telephone_number, value, StringComparison.Ordinal))
                {
                    return;
                }
                _telephone_number = value;
                OnPropertyChanged("telephone_number");
            }
        }
        #endregion telephone_number

        #region extension

        private string _extension;
        public string extension
        {
            get
            {
                return _extension;
            }
            set
            {
                if (string.Equals(_extension, value, StringComparison.Ordinal))
                {
                    return;
                }
                _extension = value;
                OnPropertyChanged("extension");
            }
        }
        #endregion extension

        #region country

        private string _country;
        public string country
        {
            get
            {
                return _country;
            }
            set
            {
                if (string.Equals(_country, value, StringComparison.Ordinal))
                {
                    return;
                }
                _country = value;
                OnPropertyChanged("country");
            }
        }
        #endregion country

        #region domain_code

        private string _domain_code;
        public string domain_code
        {
            get
            {
                return _domain_code;
            }
            set
            {
                if (string.Equals(_domain_code, value, StringComparison.Ordinal))
                {
                    return;
                }
                _domain_code = value;
                OnPropertyChanged("domain_code");
            }
        }
        #endregion domain_code

        #region BlackListed

        private bool _BlackListed;
        public bool BlackListed
        {
            get
            {
                return _BlackListed;
            }
            set
            {
                if (_BlackListed == value)
                {
                    return;
                }
                _BlackListed = value;
                OnPropertyChanged("BlackListed");
            }
        }
        #endregion BlackListed

        #region WhiteListed

        private bool _WhiteListed;
        public bool WhiteListed
        {
            get
            {
                return _WhiteListed;
            }
            set
            {
                if (_WhiteListed == value)
                {
                    return;
                }
                _WhiteListed = value;
                OnPropertyChanged("WhiteListed");
            }
        }
        #endregion WhiteListed

        #region MaxConcurrentUsersReached

        private bool _MaxConcurrentUsersReached;
        public bool MaxConcurrentUsersReached
        {
            get
            {
                return _MaxConcurrentUsersReached;
            }
            set
            {
                if (_MaxConcurrentUsersReached == value)
                {
                    return;
                }
                _MaxConcurrentUsersReached = value;
                OnPropertyChanged("MaxConcurrentUsersReached");
            }
        }
        #endregion MaxConcurrentUsersReached

        #region LoggedInTime

        private DateTime? _LoggedInTime;
        public DateTime? LoggedInTime
        {
            get
            {
                return _LoggedInTime;
            }
            set
            {
                if (Nullable.Equals(_LoggedInTime, value))
                {
                    return;
                }
                _LoggedInTime = value;
                OnPropertyChanged("LoggedInTime");
            }
        }
        #endregion LoggedInTime

        #region FTPSettings

        private string _FTPSettings;
        public string FTPSettings
        {
            get
            {
                return _FTPSettings;
            }
            set
            {
                if (string.Equals(_FTPSettings, value, StringComparison.Ordinal))
                {
                    return;
                }
                _FTPSettings = value;
                OnPropertyChanged("FTPSettings");
            }
        }
        #endregion FTPSettings

        #region MaxFTPFileSize

        private long _MaxFTPFileSize;
        public long MaxFTPFileSize
        {
            get
            {
                return _MaxFTPFileSize;
            }
            set
            {
                if (_MaxFTPFileSize == value)
                {
                    return;
                }
                _MaxFTPFileSize = value;
                OnPropertyChanged("MaxFTPFileSize");
            }
        }
        #endregion MaxFTPFileSize

        #region UsingAutoLogin

        private bool _UsingAutoLogin;

        public bool UsingAutoLogin
        {
            get
            {
                return _UsingAutoLogin;
            }
            set
            {
                if (_UsingAutoLogin == value)
                {
                    return;
                }
                _UsingAutoLogin = value;
                OnPropertyChanged("UsingAutoLogin");
            }
        }
        #endregion UsingAutoLogin

        #region CurioAccess

        private bool _CurioAccess;

        public bool CurioAccess
        {
            get
            {
                return _CurioAccess;
            }
            set
            {
                if (_CurioAccess == value)
                {
                    return;
                }
                _CurioAccess = value;
                OnPropertyChanged("CurioAccess");
            }
        }
        #endregion CurioAccess

        #region ignoreHardwareLicense

        private bool _ignoreHardwareLicense;
        public bool ignoreHardwareLicense
        {
            get
            {
                return _ignoreHardwareLicense;
            }
            set
            {
                if (_ignoreHardwareLicense == value)
                {
                    return;
                }
                _ignoreHardwareLicense = value;
                OnPropertyChanged("ignoreHardwareLicense");
            }
        }
        #endregion ignoreHardwareLicense

        #endregion Mal properties

        #region Group Functionality

        /// <summary>
        /// False both when Groups is null and when it is an empty list.
        /// </summary>
        public bool IsInGroup
        {
            get
            {
                return this.Groups != null && this.Groups.Count > 0;
            }
        }

        /// <summary>
        /// When checkHasValidLicense is true, which is the default, a user with no valid license
        /// has no rights at all, whatever rights holds. Passing false tests the bit alone.
        /// </summary>
        public bool HasUserRight(eUserRights userRight, bool checkHasValidLicense = true)
        {
            if (checkHasValidLicense && !this.HasValidLicense)
            {
                return false;
            }
            // Converts the right's enum value into its single-bit mask. For example, a right with
            // value 3 gives 2^3 = 8.
            var userRights = (int)(Math.Pow(2, (int)userRight));

            // Continuing the example, rights = 12 (binary 1100) & 8 = 8, so the result is true;
            // with rights = 4 (binary 0100) the result is 0 and false.
            return (this.rights & userRights) > 0;
        }

        /// <summary>
        /// A plain ID-and-name pair that getGroupData fills as a new object for each group.
        /// Changing one of these objects leaves the Group it was copied from untouched.
        /// </summary>
        public class GroupData : ObjectWithNotifyChanges
        {
            public int ID
            {
                get
                {
                    return _ID;
                }
                set
                {
                    if (_ID == value)
                    {
                        return;
                    }
                    _ID = value;
                    this.OnPropertyChanged("ID");
                }
            }
            private int _ID;

            public string Name
            {
                get
                {
                    return _Name;
                }
                set
                {
                    if (string.Equals(_Name, value, StringComparison.Ordinal))
                    {
                        return;
                    }
                    _Name = value;
                    OnPropertyChanged("Name");
                }
            }
            private string _Name;
        }

        #region Groups

        private List<Group> _Groups;

        public List<Group> Groups
        {
            get
            {
                return _Groups;
            }
            set
            {
                // Only replacing the whole list triggers notifications. Editing the current list
                // in place leaves IsInGroup and GroupIDs listeners unaware of the change.
                if (Equals(_Groups, value))
                {
                    return;
                }
                _Groups = value;
                // IsInGroup and GroupIDs are computed from Groups, so they are raised together
                // with it.
                OnPropertyChanged("IsInGroup");
                OnPropertyChanged("GroupIDs");
                OnPropertyChanged("Groups");
            }
        }

        /// <summary>
        /// Excluded from JSON because it is derived from Groups on every read.
        /// </summary>
        [JsonIgnore]
        public List<int> GroupIDs
        {
            get
            {
                // Returns null rather than an empty list when there are no groups, so callers must
                // check for null.
                if (this.Groups.IsNullOrEmpty())
                {
                    return null;
                }

                return
                    this.Groups.Select(_ => _.ID).
                    ToList();
            }
        }

        /// <summary>
        /// Builds new GroupData objects in the same order as Groups, and returns null when Groups
        /// is null or empty.
        /// </summary>
        public List<GroupData> getGroupData()
        {
            if (this.Groups.IsNullOrEmpty())
            {
                return null;
            }

            return Groups.Select(_ => new GroupData()
            {
                ID = _.ID,
                Name = _.Name
            }).ToList();
        }

        /// <summary>
        /// Returns null both when there are no groups and when no group has this ID. With duplicate
        /// IDs, the first group in list order wins.
        /// </summary>
        public string getGroupNameByGroupID(int groupID)
        {
            if (this.Groups.IsNullOrEmpty())
            {
                return null;
            }

            var group = this.Groups.FirstOrDefault(_ => _.ID == groupID);
            if (group == null)
            {
                return null;
            }

            return group.Name;
        }

        #endregion Groups

        #endregion Group Functionality
    }
}
