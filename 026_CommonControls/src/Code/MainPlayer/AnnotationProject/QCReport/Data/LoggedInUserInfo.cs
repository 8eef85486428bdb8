using System;
using System.Collections.Generic;
using IXVELIO.Object;

namespace CommonControls.Code.MainPlayer.AnnotationProject.QCReport.Data {
    /// <summary>
    /// Class LoggedInUserInfo.
    /// </summary>
    public class LoggedInUserInfo : ObjectWithApplyDefaultValue {
        /// <summary>
        /// First name
        /// </summary>
        private string firstName;

        /// <summary>
        /// Last name
        /// </summary>
        private string lastName;

        /// <summary>
        /// Username
        /// </summary>
        private string username;

        /// <summary>
        /// Group the user belongs to as displayed in the report as the main group
        /// </summary>
        private string groupName;

        /// <summary>
        /// Group name
        /// </summary>
        private List<string> groupNames;

        /// <summary>
        /// First name
        /// </summary>
        public string FirstName {
            get { return this.firstName; }
            set {
                // Ordinal comparison, so a change in letter case alone still counts as a change
                // and raises a notification.
                if (String.Equals(this.firstName, value, StringComparison.Ordinal)) {
                    return;
                }

                this.firstName = value;
                // The property name passed here must match the property name exactly, or bindings
                // listening for it will not refresh.
                this.OnPropertyChanged("FirstName"); // Change notification
            }
        }

        /// <summary>
        /// Last name
        /// </summary>
        public string LastName {
            get { return this.lastName; }
            set {
                if (String.Equals(this.lastName, value, StringComparison.Ordinal)) {
                    return;
                }

                this.lastName = value;
                this.OnPropertyChanged("LastName"); // Change notification
            }
        }

        /// <summary>
        /// Username
        /// </summary>
        public string UserName {
            get { return this.username; }
            set {
                if (String.Equals(this.username, value, StringComparison.Ordinal)) {
                    return;
                }

                this.username = value;
                this.OnPropertyChanged("UserName"); // Change notification
            }
        }

        /// <summary>
        /// Group the user belongs to as displayed in the report
        /// </summary>
        public string GroupName {
            get { return this.groupName; }
            set {
                if (String.Equals(this.groupName, value, StringComparison.Ordinal)) {
                    return;
                }

                this.groupName = value;
                this.OnPropertyChanged("GroupName"); // Change notification
            }
        }

        /// <summary>
        /// Group name
        /// </summary>
        public List<string> GroupNames {
            get => groupNames;
            set {
                // Object.Equals on a List compares references only, so replacing the list with an
                // equal copy still notifies, while adding to or removing from the same list never
                // notifies.
                if (Object.Equals(this.groupNames, value)) {
                    return; // No change
                }

                // The list is stored as given, not copied, so later edits by the caller show up
                // here without a notification.
                this.groupNames = value;
                this.OnPropertyChanged("GroupNames"); // Change notification
            }
        }
    }
}
