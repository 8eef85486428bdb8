/*
 * Holds the project data passed around the main player: a notifying workspace group, a notifying
 * project record, and plain result wrappers for project, folder-group, unread-message and save
 * replies. WorkspaceGroup and IAProjectDetails share one setter pattern: a value equal to the
 * stored one returns early, and any other value is stored and then announced through
 * OnPropertyChanged. WorkspaceGroup raises through OnPropertyChanged inherited from
 * ObjectWithNotifyChanges, while IAProjectDetails implements INotifyPropertyChanged itself. The
 * result classes are bare get/set containers with no logic beyond two constructors that pre-create
 * a member.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Newtonsoft.Json.Linq;
using IXVELIO.Object;
using System.Collections.ObjectModel;
using CommonControls.Controls.MainPlayer.Dialog.Annotations;
using static CommonControls.Controls.MainPlayer.Dialog.Annotations.groupsSelector;
using static CommonControls.Controls.MainPlayer.Dialog.Annotations.folderGroupsSelector;


namespace CommonControls.Code.MainPlayer.Data
{
public class WorkspaceGroup: ObjectWithNotifyChanges{
    public int ID { get => _ID; set { if(_ID == value) return; _ID = value; OnPropertyChanged(nameof(ID)); } }
    public int rights { get => _rights; set { if(_rights == value) return; _rights = value; OnPropertyChanged(nameof(rights)); } }
    /// <summary>
    /// The static object.Equals is null-safe: two nulls count as equal and raise nothing. Non-null
    /// values go to Rights' own Equals, so without an override a new instance always raises an
    /// event.
    /// </summary>
    public Rights listOfRights { get => _listOfRights; set { if(Equals(_listOfRights, value)) return; _listOfRights = value; OnPropertyChanged(nameof(listOfRights)); } }
    public string GroupName { get => _groupName; set { if(_groupName == value) return; _groupName = value; OnPropertyChanged(nameof(GroupName)); } }

    public DateTime currentProjectStartDate
    {
        get => _currentProjectStartDate;
        set
        {
            // DateTime equality compares ticks only, so a value that differs from the stored one
            // only in Kind raises no event and is not stored.
            if (_currentProjectStartDate == value) return;
            _currentProjectStartDate = value;
            OnPropertyChanged(nameof(currentProjectStartDate));
        }
    }

    public DateTime currentProjectEndDate
    {
        get => _currentProjectEndDate;
        set
        {
            if (_currentProjectEndDate == value) return;
            _currentProjectEndDate = value;
            OnPropertyChanged(nameof(currentProjectEndDate));
        }
    }

    private int _ID;
    private int _rights;
    private Rights _listOfRights;
    private string _groupName;
    private DateTime _currentProjectStartDate;
    private DateTime _currentProjectEndDate;
}

public class IAProjectDetails : INotifyPropertyChanged {
    /// <summary>
    /// Ordinal comparison is case-sensitive and null-safe, so changing "a" to "A", or null to "",
    /// does raise PropertyChanged.
    /// </summary>
    public string AssetSettings { get => _assetSettings; set { if(string.Equals(_assetSettings, value, StringComparison.Ordinal)) return; _assetSettings = value; OnPropertyChanged(nameof(AssetSettings)); } }
    public string Creator { get => _creator; set { if(string.Equals(_creator, value, StringComparison.Ordinal)) return; _creator = value; OnPropertyChanged(nameof(Creator)); } }
    public int ProjectID { get => _projectID; set { if(_projectID == value) return; _projectID = value; OnPropertyChanged(nameof(ProjectID)); } }
    public int WorkspaceID { get => _workspaceID; set { if(_workspaceID == value) return; _workspaceID = value; OnPropertyChanged(nameof(WorkspaceID)); } }
    public string ProjectName { get => _projectName; set { if(string.Equals(_projectName, value, StringComparison.Ordinal)) return; _projectName = value; OnPropertyChanged(nameof(ProjectName)); } }
    public string AssetMetadata { get => _assetMetadata; set { if(string.Equals(_assetMetadata, value, StringComparison.Ordinal)) return; _assetMetadata = value; OnPropertyChanged(nameof(AssetMetadata)); } }
    public DateTime DateCreated { get => _dateCreated; set { if(_dateCreated == value) return; _dateCreated = value; OnPropertyChanged(nameof(DateCreated)); } }
    public JObject qcResult { get => _qcResult; set { if(Equals(_qcResult, value)) return; _qcResult = value; OnPropertyChanged(nameof(qcResult)); } }
    /// <summary>
    /// Arrays compare by reference here, so assigning a new array with identical bytes still raises
    /// an event, while editing the current array in place raises none.
    /// </summary>
    public byte[] Thumbnail { get => _thumbnail; set { if(Equals(_thumbnail, value)) return; _thumbnail = value; OnPropertyChanged(nameof(Thumbnail)); } }
    public eReplicateStatus ReplicateStatus { get => _replicateStatus; set { if(_replicateStatus == value) return; _replicateStatus = value; OnPropertyChanged(nameof(ReplicateStatus)); } }
    public int numUnreadMessages { get => _numUnreadMessages; set { if(_numUnreadMessages == value) return; _numUnreadMessages = value; OnPropertyChanged(nameof(numUnreadMessages)); } }

    private string _assetSettings;
    private string _creator;
    private int _projectID;
    private int _workspaceID;
    private string _projectName;
    private string _assetMetadata;
    private DateTime _dateCreated;
    private JObject _qcResult;
    private byte[] _thumbnail;
    private eReplicateStatus _replicateStatus;
    private int _numUnreadMessages;
    /// <summary>
    /// The field target puts NonSerialized on the compiler-generated delegate field behind the
    /// event, so binary serialization skips the subscribers.
    /// </summary>
    [field: NonSerialized]
    public event PropertyChangedEventHandler PropertyChanged;
    public virtual void OnPropertyChanged(string propertyName) {
        // The delegate is copied to a local first, so a handler that unsubscribes between the null
        // check and the call cannot cause a NullReferenceException.
        var propertyChanged = PropertyChanged;
        if(propertyChanged != null)
            propertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }

    /// <summary>
    /// NORMAL is the first member and thus value 0, so a new IAProjectDetails reports NORMAL rather
    /// than NOTSET until ReplicateStatus is set.
    /// </summary>
    public enum eReplicateStatus{
        NORMAL, OFFLINE, PENDING, INPROGRESS, REPLICATED, COMPLETED, ERROR, NOTSET
    }
}
public class IAProjectResult {
    public IAProjectDetails project { get; set; }
    public bool success { get; set; }
    public string errorMessage { get; set; }
}
public class IAProjects {
    public ObservableCollection<IAProjectDetails> projects { get; set; }
    public int totalItems { get; set; }
}

public class SaveProjectAssetsResults {
    public bool success { get; set; }
    public string errorMessage { get; set; }
}

public class IAFolderGroupResults {
    /// <summary>
    /// The full name is needed because both selectors are imported with using static and each
    /// exposes a nested Groups type, so a bare Groups would be ambiguous.
    /// </summary>
    public ObservableCollection<CommonControls.Controls.MainPlayer.Dialog.Annotations.folderGroupsSelector.Groups> groups { get; set; }
    public bool success { get; set; }
    public string errorMessage { get; set; }
}

public class IAUnreadMessagesResults
{
    public int projectID { get; set; }
    public int unreadMessagesCount { get; set; }
}

public class IAProjectsResults {
    /// <summary>
    /// Only projects is created here; projectRights, groups, workspaceMembers and settings stay
    /// null until assigned.
    /// </summary>
    public IAProjectsResults()
    {
        this.projects = new IAProjects();
    }
    public IAProjects projects { get; set; }
    public bool success { get; set; }
    public string errorMessage { get; set; }
    public ProjectRightsResults projectRights { get; set; }
    public ObservableCollection<CommonControls.Controls.MainPlayer.Dialog.Annotations.groupsSelector.Groups> groups { get; set; }
    public ObservableCollection<WorkspaceGroupMemberRights> workspaceMembers { get; set; }
    /// <summary>
    /// Each entry carries both overrideRights and rights, plus the group the member belongs to.
    /// </summary>
    public class WorkspaceGroupMemberRights{
        public int userID {get; set;}
        public string login {get; set;}
        public Rights overrideRights {get; set;}
        public CommonControls.Controls.MainPlayer.Dialog.Annotations.groupsSelector.Groups group { get; set; }
        public Rights rights { get; set; }
    }
    public WorkspaceDetails.Settings settings { get; set; }
}
public class IAProjectsResultsWithUnreadMessages : IAProjectsResults
{
    /// <summary>
    /// The map starts empty rather than null, keyed by project ID with the unread count as value,
    /// e.g. {42: 3}.
    /// </summary>
    public IAProjectsResultsWithUnreadMessages()
    {
        this.projectIDToUnreadMessages = new Dictionary<int, int>();
    }
    public Dictionary<int, int> projectIDToUnreadMessages { get; set; }
}

}
