/*
 * Bindable model of one project's details. Every setter returns early when the new value equals
 * the current one; otherwise it stores the value and raises PropertyChanged with the property's
 * name, so bindings refresh only on real changes. Strings are compared ordinally, while ints,
 * bools and the DateTime use ==. Fields keep their defaults until set, except
 * AddedPredefinedAnnotations, which starts true.
 */
namespace CommonControls.Controls.MainPlayer.Dialog.Annotations {
    using System;
using System.ComponentModel;
using System.ServiceModel;

using CommonClass;
using IrisServer;


public class ProjectDetails : INotifyPropertyChanged {
        public bool AddedPredefinedAnnotations {
            get { return m_bAddedPredefinedAnnotations; }
            set {
                if (m_bAddedPredefinedAnnotations == value)
                    return;

                m_bAddedPredefinedAnnotations = value;
                this.OnPropertyChanged("AddedPredefinedAnnotations");
            }
        }

        /// <summary>
        /// Because it starts at true, a new instance reports predefined annotations as added, and
        /// the first set to false counts as a change and raises the event.
        /// </summary>
        private bool m_bAddedPredefinedAnnotations = true;
        private int projectID;
        private int iWorkspaceID;
        private string projectName;
        private string description;
        private string dateCreated;
        private DateTime dateCreatedFromServer;
        private string originalAssets;
        private string ftpFolderDetails;
        private bool timecodedAnnotations;

        /// <summary>
        /// Starts at 0, so setting 0 on a new instance raises nothing.
        /// </summary>
        public int ProjectID {
            get { return projectID; }
            set {
                if (projectID == value)
                    return;

                projectID = value;
                this.OnPropertyChanged("ProjectID");
            }
        }
        
        public int WorkspaceID {
            get { return iWorkspaceID; }
            set {
                if (iWorkspaceID == value)
                    return;
                iWorkspaceID = value;
                this.OnPropertyChanged("WorkspaceID");
            }
        }

        /// <summary>
        /// Project name
        /// </summary>
        public string ProjectName {
            get { return projectName; }
            set {
                // Ordinal comparison is case-sensitive, so changing "demo" to "Demo" raises a
                // change; null to null does not, while null to an empty string does.
                if (string.Equals(projectName, value, StringComparison.Ordinal))
                    return;

                projectName = value;
                this.OnPropertyChanged("ProjectName");
            }
        }

        /// <summary>
        /// Project description
        /// </summary>
        public string Description {
            get { return description; }
            set {
                if (string.Equals(description, value, StringComparison.Ordinal))
                    return;

                description = value;
                this.OnPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Text form of the creation date, held separately from DateCreatedFromServer; setting one
        /// never updates the other.
        /// </summary>
        public string DateCreated {
            get { return dateCreated; }
            set {
                if (string.Equals(dateCreated, value, StringComparison.Ordinal))
                    return;

                dateCreated = value;
                this.OnPropertyChanged("DateCreated");
            }
        }

        public DateTime DateCreatedFromServer {
            get { return dateCreatedFromServer; }
            set {
                // DateTime equality compares ticks only, so a value that differs just in Kind
                // counts as unchanged and raises nothing.
                if (dateCreatedFromServer == value)
                    return;

                dateCreatedFromServer = value;
                this.OnPropertyChanged("DateCreatedFromServer");
            }
        }

        public string OriginalAssets {
            get { return originalAssets; }
            set {
                if (string.Equals(originalAssets, value, StringComparison.Ordinal))
                    return;

                originalAssets = value;
                this.OnPropertyChanged("OriginalAssets");
            }
        }

        public string FTPFolderDetails {
            get { return ftpFolderDetails; }
            set {
                if (string.Equals(ftpFolderDetails, value, StringComparison.Ordinal))
                    return;
                ftpFolderDetails = value;
                this.OnPropertyChanged("FTPFolderDetails");
            }
        }

        public bool TimecodedAnnotations {
            get { return timecodedAnnotations; }
            set {
                if (timecodedAnnotations == value)
                    return;

                timecodedAnnotations = value;
                this.OnPropertyChanged("TimecodedAnnotations");
            }
        }

        #region Property Changed Support

        /// <summary>
        /// Keeps subscribers out of serialization by marking the event's backing field.
        /// </summary>
        [field: NonSerialized()]
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Bindings match notifications by name, so each string passed here must equal its
        /// property's name exactly. The local copy guards against the handler being removed between
        /// the check and the call.
        /// </summary>
        public virtual void OnPropertyChanged(string propertyName) {
            PropertyChangedEventHandler handler = PropertyChanged;

            if (handler != null) {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
