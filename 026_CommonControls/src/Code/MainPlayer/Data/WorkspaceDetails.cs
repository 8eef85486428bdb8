/*
 * Holds the bindable details of one workspace (its ID, name, status, creator, settings, members
 * and project IDs) together with the nested types used to describe a workspace tree and its
 * per-workspace options. IANodeDetails nodes form a tree of folders and workspaces, and the static
 * Remove helpers walk that tree to prune dictionaries of node IDs down to the entries that are not
 * nested under a given folder. Settings carries the colour codes, predefined annotation messages
 * and thumbnail option; its list setters repair any incoming list into exactly the codes 1 to
 * COLOR_CODES_COUNT, sorted by value. Settings is loaded by Deserialize through a private JSON
 * constructor with replace handling, so JSON lists pass through those same repairing setters.
 * Every bindable property skips equal values and raises a change notification only on a real
 * change.
 */
using Newtonsoft.Json;
using IXVELIO.Attributes;
using IXVELIO.DataTypeHandle;
using IXVELIO.IO;
using IXVELIO.Object;
using IXVELIO.Serialization.JsonNet;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using CommonControls.resources;
using System.Xml.Serialization;
using System.Windows.Controls;
using Microsoft.CSharp.RuntimeBinder;
using System.Xml.Schema;
using WampSharp.Core.Serialization;
using WampSharp.Core;
using IXVELIO.Video;
using System.Runtime.CompilerServices;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.ComponentModel;

namespace CommonControls.Code.MainPlayer.Data
{
    /// <summary>
    /// Notifications for the workspace-level properties go through OnPropertyChanged of the
    /// ObjectWithNotifyChanges base; the nested classes each implement INotifyPropertyChanged
    /// themselves.
    /// </summary>
    public class WorkspaceDetails : ObjectWithNotifyChanges
    {
        /// <summary>
        /// Used as the [DefaultValue] of ThumbnailOption.positionInPercent, which must lie between
        /// 1 and 100 per its Range attribute.
        /// </summary>
        public const int defaultPositionInPercent = 50;

        
        /// <summary>
        /// One node of the workspace tree; type tells whether it is a folder or a workspace, and
        /// children holds the nested nodes that the static Remove helpers recurse through.
        /// </summary>
        public class IANodeDetails : INotifyPropertyChanged
        {
            /// <summary>
            /// Backing fields for the bindable properties below; each setter returns early on an
            /// equal value so no notification fires for a no-op assignment.
            /// </summary>
            private WorkspaceTree.NodeType _type;
            private string _Key;
            private string _header;
            private int _PageNumber;
            private int _ID;
            private string _Name;
            private System.DateTime _DateCreated;
            private int _CreatorID;
            private int _ParentID;
            private bool _sharedFolder;
            private Rights _CurrentUserRights;
            private List<int> _containingProjectIDs;
            private ObservableCollection<IANodeDetails> _children;

            /// <summary>
            /// CurrentUserRights starts as a fresh Rights object, so a newly built node never
            /// exposes a null rights value.
            /// </summary>
            public IANodeDetails()
            {
                this.CurrentUserRights = new Rights();
            }

            #region Binded Properties
            public WorkspaceTree.NodeType type
            {
                get { return _type; }
                set
                {
                    if (_type == value)
                        return;
                    _type = value;
                    OnPropertyChanged("type");
                }
            }

            /// <summary>
            /// Strings here and below are compared ordinally, so a change in case alone counts as a
            /// change and raises the notification.
            /// </summary>
            public string Key
            {
                get { return _Key; }
                set
                {
                    if (string.Equals(_Key, value, StringComparison.Ordinal))
                        return;
                    _Key = value;
                    OnPropertyChanged("Key");
                }
            }

            public string header
            {
                get { return _header; }
                set
                {
                    if (string.Equals(_header, value, StringComparison.Ordinal))
                        return;
                    _header = value;
                    OnPropertyChanged("header");
                }
            }

            public int PageNumber
            {
                get { return _PageNumber; }
                set
                {
                    if (_PageNumber == value)
                        return;
                    _PageNumber = value;
                    OnPropertyChanged("PageNumber");
                }
            }

            public int ID
            {
                get { return _ID; }
                set
                {
                    if (_ID == value)
                        return;
                    _ID = value;
                    OnPropertyChanged("ID");
                }
            }

            public string Name
            {
                get { return _Name; }
                set
                {
                    if (string.Equals(_Name, value, StringComparison.Ordinal))
                        return;
                    _Name = value;
                    OnPropertyChanged("Name");
                }
            }

            public System.DateTime DateCreated
            {
                get { return _DateCreated; }
                set
                {
                    if (_DateCreated == value)
                        return;
                    _DateCreated = value;
                    OnPropertyChanged("DateCreated");
                }
            }

            public int CreatorID
            {
                get { return _CreatorID; }
                set
                {
                    if (_CreatorID == value)
                        return;
                    _CreatorID = value;
                    OnPropertyChanged("CreatorID");
                }
            }

            public int ParentID
            {
                get { return _ParentID; }
                set
                {
                    if (_ParentID == value)
                        return;
                    _ParentID = value;
                    OnPropertyChanged("ParentID");
                }
            }

            public bool sharedFolder
            {
                get { return _sharedFolder; }
                set
                {
                    if (_sharedFolder == value)
                        return;
                    _sharedFolder = value;
                    OnPropertyChanged("sharedFolder");
                }
            }

            /// <summary>
            /// object.Equals defers to the Rights type's own Equals, so whether an
            /// equal-but-distinct Rights object raises a notification depends on that type.
            /// </summary>
            public Rights CurrentUserRights
            {
                get { return _CurrentUserRights; }
                set
                {
                    if (object.Equals(_CurrentUserRights, value))
                        return;
                    _CurrentUserRights = value;
                    OnPropertyChanged("CurrentUserRights");
                }
            }

            /// <summary>
            /// List&lt;int&gt; does not override Equals, so only assigning a different list
            /// instance notifies; adding to the current list raises nothing here.
            /// </summary>
            public List<int> containingProjectIDs
            {
                get { return _containingProjectIDs; }
                set
                {
                    if (object.Equals(_containingProjectIDs, value))
                        return;
                    _containingProjectIDs = value;
                    OnPropertyChanged("containingProjectIDs");
                }
            }

            /// <summary>
            /// Replacing the collection notifies through this setter, while adding or removing
            /// nodes is reported by the ObservableCollection itself.
            /// </summary>
            public ObservableCollection<IANodeDetails> children
            {
                get { return _children; }
                set
                {
                    if (object.Equals(_children, value))
                        return;
                    _children = value;
                    OnPropertyChanged("children");
                }
            }
            #endregion Binded Properties


            #region INotifyPropertyChanged
            /// <summary>
            /// Marks the event's backing delegate field as non-serialized, so formatters that
            /// honour the attribute do not try to carry subscribers along with the node.
            /// </summary>
            [field:NonSerializedAttribute]
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Takes the handler into a local before the null check, so a subscriber removed
            /// between the check and the call cannot cause a null reference.
            /// </summary>
            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion INotifyPropertyChanged
        }

        /// <summary>
        /// Returns the rights of the member whose workspaceUser.ID matches, otherwise falls back to
        /// the logged-in user's rights held by the AXPlayerController singleton. Members must not
        /// be null here, because FirstOrDefault throws on a null source.
        /// </summary>
        public int GetRights(int iUserID)
        {
            // If several members share the ID, the first one in Members order decides the result.
            WorkspaceUser userWorkspaceUser = Members.FirstOrDefault(x => x.workspaceUser.ID == iUserID);
            if (userWorkspaceUser != null)
                return userWorkspaceUser.workspaceUser.rights;
            else
                return AXPlayerController.Instance().annotations.loggedInUser.rights;  // return rights for loged in user
        }

        #region Static Functions

        /// <summary>
        /// Applies the single-node overload to each root; a root that is itself a workspace is not
        /// removed, because that overload returns at once for non-folder nodes.
        /// </summary>
        public static void RemoveWorkspacesThatAreChildrenOfFolder(ObservableCollection<IANodeDetails> folderNodes, Dictionary<int, IANodeDetails> workspaces)
        {
            foreach(IANodeDetails child in folderNodes)
            {
                RemoveWorkspacesThatAreChildrenOfFolder(child, workspaces);
            }
        }

        /// <summary>
        /// Removes from the dictionary every workspace ID found anywhere below folderNode, depth
        /// first. Example: for F1 holding W5 and F2, with F2 holding W7, a dictionary keyed {5, 7,
        /// 9} ends as {9}. The dictionary is changed in place, and nothing happens for a null node,
        /// a null or empty dictionary, or a node with no children.
        /// </summary>
        public static void RemoveWorkspacesThatAreChildrenOfFolder(IANodeDetails folderNode, Dictionary<int, IANodeDetails> workspaces)
        {
            if (folderNode == null || workspaces == null || workspaces.Count == 0)
                return;

            // Only folders are walked; a workspace node has nothing below it that counts.
            if (folderNode.type != WorkspaceTree.NodeType.FOLDER)
                return;

            if (folderNode.children == null || folderNode.children.Count == 0)
                return;

            // An index loop over children; the tree itself is never modified here, only the
            // dictionary.
            for (int i = 0; i < folderNode.children.Count; i++)
            {
                IANodeDetails child = folderNode.children[i];

                if (child.type == WorkspaceTree.NodeType.WORKSPACE)
                {
                    // Workspace IDs that are not keys are ignored, so one workspace may appear in
                    // the tree many times without error.
                    if (workspaces.ContainsKey(child.ID))
                    {
                        workspaces.Remove(child.ID);

                        // Stops early once nothing is left to remove; this returns from the
                        // current level only, and any outer level's next call then exits at the
                        // Count == 0 check.
                        if (workspaces.Count == 0)
                            return;
                    }
                }
                else if (child.type == WorkspaceTree.NodeType.FOLDER)
                {
                    // Any node type other than WORKSPACE or FOLDER is skipped without recursion.
                    RemoveWorkspacesThatAreChildrenOfFolder(child, workspaces);
                }
            }
        }

        /// <summary>
        /// Runs the folder pruning over each root in turn, sharing the same dictionary so removals
        /// from one subtree are seen by the next.
        /// </summary>
        public static void RemoveFoldersThatAreChildrenOfFolder(ObservableCollection<IANodeDetails> folderNodes, Dictionary<int, IANodeDetails> folders)
        {
            foreach (IANodeDetails child in folderNodes)
            {
                RemoveFoldersThatAreChildrenOfFolder(child, folders);
            }
        }

        /// <summary>
        /// Removes every folder ID nested below folderNode, keeping folderNode's own entry, so only
        /// top-most folders survive. Example: roots F1 containing F2 containing F3, plus F4, with
        /// the dictionary keyed {1, 2, 3, 4}, leave {1, 4}.
        /// </summary>
        public static void RemoveFoldersThatAreChildrenOfFolder(IANodeDetails folderNode, Dictionary<int, IANodeDetails> folders)
        {
            // Same guards as the workspace variant: null inputs, an empty dictionary, a non-folder
            // node or a folder without children end the call with no change.
            if (folderNode == null || folders == null || folders.Count == 0)
                return;

            if (folderNode.type != WorkspaceTree.NodeType.FOLDER)
                return;

            if (folderNode.children == null || folderNode.children.Count == 0)
                return;
            

            for (int i = 0; i < folderNode.children.Count; i++)
            {
                IANodeDetails child = folderNode.children[i];

                // Workspace children are ignored here; only folder children can be removed or
                // descended into.
                if (child.type == WorkspaceTree.NodeType.FOLDER)
                {
                    // A missing key is not an error; the child folder is still searched below.
                    if (folders.ContainsKey(child.ID))
                    {
                        folders.Remove(child.ID);

                        // Once the dictionary is empty there is nothing more to prune, so the walk
                        // of this level ends before descending further.
                        if (folders.Count == 0)
                            return;
                    }

                    // Recursion happens whether or not the child's ID was a key, because a folder
                    // absent from the dictionary may still hold folders that are keys.
                    RemoveFoldersThatAreChildrenOfFolder(child, folders);
                }
            }
        }

        #endregion Static Functions


        #region Binded Properties

        /// <summary>
        /// Backing fields of the workspace-level bindable properties; notifications for them are
        /// raised by the inherited OnPropertyChanged.
        /// </summary>
        private int _WorkspaceID;
        private string _Name;
        private string _NewName;
        private bool _SaveAsWorkspace;
        private PersonalProjectDetails.PROJECT_STATUS _Status;
        private int _Creator;
        private DateTime _DateCreated;
        private string _CreationDate;
        private Settings _WorkspaceSettings;
        /// <summary>
        /// Nullable, so the equality test treats two nulls as equal and a change between null and a
        /// value as a real change.
        /// </summary>
        private int? _MetadataTemplateID;
        private ObservableCollection<WorkspaceUser> _Members;
        private List<int> _ProjectIDs;

        /// <summary>
        /// Like the other setters here, an equal assignment returns before the field is written, so
        /// bindings see no event.
        /// </summary>
        public int WorkspaceID
        {
            get { return _WorkspaceID; }
            set
            {
                if (_WorkspaceID == value)
                    return;
                _WorkspaceID = value;
                OnPropertyChanged("WorkspaceID");
            }
        }

        public string Name
        {
            get { return _Name; }
            set
            {
                if (string.Equals(_Name, value, StringComparison.Ordinal))
                    return;
                _Name = value;
                OnPropertyChanged("Name");
            }
        }

        public string NewName
        {
            get { return _NewName; }
            set
            {
                if (string.Equals(_NewName, value, StringComparison.Ordinal))
                    return;
                _NewName = value;
                OnPropertyChanged("NewName");
            }
        }

        public bool SaveAsWorkspace
        {
            get { return _SaveAsWorkspace; }
            set
            {
                if (_SaveAsWorkspace == value)
                    return;
                _SaveAsWorkspace = value;
                OnPropertyChanged("SaveAsWorkspace");
            }
        }

        public PersonalProjectDetails.PROJECT_STATUS Status
        {
            get { return _Status; }
            set
            {
                if (_Status == value)
                    return;
                _Status = value;
                OnPropertyChanged("Status");
            }
        }

        public int Creator
        {
            get { return _Creator; }
            set
            {
                if (_Creator == value)
                    return;
                _Creator = value;
                OnPropertyChanged("Creator");
            }
        }

        public DateTime DateCreated
        {
            get { return _DateCreated; }
            set
            {
                if (_DateCreated == value)
                    return;
                _DateCreated = value;
                OnPropertyChanged("DateCreated");
            }
        }

        public string CreationDate
        {
            get { return _CreationDate; }
            set
            {
                if (string.Equals(_CreationDate, value, StringComparison.Ordinal))
                    return;
                _CreationDate = value;
                OnPropertyChanged("CreationDate");
            }
        }

        /// <summary>
        /// The getter creates a default Settings on first read without raising a notification, so
        /// callers never receive null even if nothing was assigned or null was set.
        /// </summary>
        public Settings WorkspaceSettings
        {
            get
            {
                // The lazily created Settings is kept, so later reads return the same instance and
                // edits on it persist.
                if (_WorkspaceSettings == null)
                    _WorkspaceSettings = new Settings();
                return _WorkspaceSettings;
            }
            set
            {
                // Settings does not override Equals, so this compares references: assigning the
                // current instance again is a no-op.
                if (object.Equals(_WorkspaceSettings, value))
                    return;
                _WorkspaceSettings = value;
                OnPropertyChanged("WorkspaceSettings");
            }
        }

        public int? MetadataTemplateID
        {
            get { return _MetadataTemplateID; }
            set
            {
                if (_MetadataTemplateID == value)
                    return;
                _MetadataTemplateID = value;
                OnPropertyChanged("MetadataTemplateID");
            }
        }

        /// <summary>
        /// Members may be null until assigned; GetRights relies on it being set.
        /// </summary>
        public ObservableCollection<WorkspaceUser> Members
        {
            get { return _Members; }
            set
            {
                if (object.Equals(_Members, value))
                    return;
                _Members = value;
                OnPropertyChanged("Members");
            }
        }

        /// <summary>
        /// Compared by reference like the other list properties, so in-place edits to the list are
        /// not announced.
        /// </summary>
        public List<int> ProjectIDs
        {
            get { return _ProjectIDs; }
            set
            {
                if (object.Equals(_ProjectIDs, value))
                    return;
                _ProjectIDs = value;
                OnPropertyChanged("ProjectIDs");
            }
        }




        #endregion Binded Properties


        /// <summary>
        /// Pairs a single workspace node with a success flag and an error message.
        /// </summary>
        public class IAWorkspaceResult
        {
            #region Binded Properties
            public IANodeDetails workspace { get; set; }
            #endregion Binded Properties

            #region Default Code
            public bool success { get; set; }
            public string errorMessage { get; set; }
            #endregion Default Code
        }

        /// <summary>
        /// Carries only the success flag and error message; no other data comes with it.
        /// </summary>
        public class UpdateWorkspaceGroupDatesResults
        {
            #region Binded Properties
            #endregion Binded Properties

            #region Default Code
            public bool success { get; set; }
            public string errorMessage { get; set; }
            #endregion Default Code
        }

        /// <summary>
        /// Same two-field shape as UpdateWorkspaceGroupDatesResults: a success flag and an error
        /// message.
        /// </summary>
        public class UpdateFolderWorkspaceGroupsResults
        {
            #region Binded Properties
            #endregion Binded Properties

            #region Default Code
            public bool success { get; set; }
            public string errorMessage { get; set; }
            #endregion Default Code
        }

        /// <summary>
        /// A collection of workspace nodes together with a totalItems count, which may differ from
        /// the number of nodes held in workspaces.
        /// </summary>
        public class IAWorkspaces
        {
            #region Binded Properties
            public ObservableCollection<IANodeDetails> workspaces { get; set; }
            public int totalItems { get; set; }
            #endregion Binded Properties

            #region Default Code
            #endregion Default Code
        }

        /// <summary>
        /// Wraps an IAWorkspaces value with the success flag and error message.
        /// </summary>
        public class IAWorkspacesResults
        {
            #region Binded Properties
            public IAWorkspaces workspaces { get; set; }
            #endregion Binded Properties

            #region Default Code
            public bool success { get; set; }
            public string errorMessage { get; set; }
            #endregion Default Code
        }

        /// <summary>
        /// One workspace membership entry: the IrisUser whose ID and rights GetRights reads, plus
        /// flags describing how the entry is shown and whether it was added, removed or comes from
        /// a group.
        /// </summary>
        public class WorkspaceUser
        {
            #region Binded Properties
            public IrisUser workspaceUser { get; set; }
            public bool visible { get; set; }
            public bool added { get; set; }
            public bool removed { get; set; }
            public bool groupUser { get; set; }
            public bool isWorkspaceMemberGroup { get; set; }
            public bool controlledByGroup { get; set; }
            #endregion Binded Properties

            #region Default Code


            /// <summary>
            /// Delegates to the CloneByJsonSerialization extension, so which members reach the copy
            /// is decided by how that extension serializes this type.
            /// </summary>
            public WorkspaceUser Clone()
            {
                return this.CloneByJsonSerialization();
            }
            #endregion Default Code
        }



        /// <summary>
        /// Per-workspace options. Both list properties are normalised on assignment to hold one
        /// entry per code value 1 to COLOR_CODES_COUNT, ordered by value, and both fill themselves
        /// with defaults when read while empty.
        /// </summary>
        public class Settings : INotifyPropertyChanged
        {
            /// <summary>
            /// Code values run from 1 to this count, and code value i takes its default colour from
            /// colorCodes[i - 1], so the count must not exceed the number of colours in that list.
            /// </summary>
            public const int COLOR_CODES_COUNT = 12;
            /// <summary>
            /// Twelve default colours, one per code value; Red belongs to code 1 and Black to code
            /// 12.
            /// </summary>
            public static List<Color> colorCodes = new List<Color>()
            {
                Colors.Red,
                Colors.OrangeRed,
                Colors.Orange ,
                Colors.Yellow ,
                Colors.YellowGreen,
                Colors.Green  ,
                Colors.Blue   ,
                Colors.BlueViolet ,
                Colors.Violet ,
                Colors.Wheat ,
                Colors.Turquoise,
                Colors.Black
            };

            #region Binded Properties

            /// <summary>
            /// Backing fields; the two ending in Value are reached only through the private
            /// notifying properties _preDefinedAnnotationMessages and _thumbnailOption.
            /// </summary>
            private List<ColorCode> _colorCodesDescriptions;
            private List<PreDefinedAnnotationMessages> _preDefinedAnnotationMessagesValue;
            private ObservableCollection<PreDefinedAddedAnnotationMessages> _preDefinedAddedAnnotationMessages;
            private ThumbnailOption _thumbnailOptionValue;

            /// <summary>
            /// Builds the full default set; for example i = 3 yields value 3, description "3" and
            /// colour Orange.
            /// </summary>
            private static List<ColorCode> GetDefaultColorCodesDescriptions()
            {
                List<ColorCode> result = new List<ColorCode>();
                for (int i = 1; i <= COLOR_CODES_COUNT; i++)
                {
                    result.Add(new ColorCode { value = i, description = i.ToString(), color = colorCodes[i - 1] });
                }
                return result;
            }
                
            /// <summary>
            /// Replace makes Json.NET build a new list from the JSON and assign it through the
            /// setter instead of adding items into the existing list, so the repairs below run on
            /// loaded data.
            /// </summary>
            [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
            public List<ColorCode> colorCodesDescriptions
            {
                // Never returns null: a missing list is replaced by the defaults on first read,
                // without a notification.
                get
                {
                    if (_colorCodesDescriptions == null)
                        _colorCodesDescriptions = GetDefaultColorCodesDescriptions();

                    return _colorCodesDescriptions;
                }
                // Repairs the incoming list before storing it. Example: a list holding {value 3,
                // colour left at default(Color), description null} and {value 15} ends as twelve
                // entries 1 to 12, where entry 3 becomes Orange with description "3", codes 1, 2
                // and 4 to 12 get defaults, and 15 is dropped.
                set
                {
                    // A repeat assignment of the stored list instance returns before any repair or
                    // notification.
                    if (object.Equals(_colorCodesDescriptions, value))
                        return;

                    // A null assignment resets to the full default set instead of storing null.
                    List<ColorCode> list = value;
                    if (list == null)
                        list = GetDefaultColorCodesDescriptions();
                    else
                    {
                        // Fills each missing code with a default entry and patches the gaps of an
                        // existing one; items are added to and edited in the caller's list itself.
                        for (int i = 1; i <= COLOR_CODES_COUNT; i++)
                        {
                            // Only the first entry with a given value is patched; other entries
                            // with the same value stay in the list.
                            var current = list.FirstOrDefault(x => x.value == i);
                            if (current == null)
                            {
                                list.Add(new ColorCode { value = i, description = i.ToString(), color = colorCodes[i - 1] });
                            }
                            else
                            {
                                // Only a colour left at default(Color) is replaced; any explicitly
                                // set colour, including one that matches a default, is kept.
                                if (current.color == default(Color))
                                {
                                    current.color = colorCodes[i - 1];
                                }
                                if (current.description == null)
                                {
                                    current.description = i.ToString();  
                                }
                            }
                        }
                        // Removes entries outside 1 to COLOR_CODES_COUNT after the fill loop, so
                        // out-of-range items never count toward the twelve.
                        list.RemoveAll(r => r.value < 1 || r.value > COLOR_CODES_COUNT);
                        // Sorting produces a new list, so the stored list is no longer the
                        // instance the caller passed in.
                        list = list.OrderBy(r => r.value).ToList();
                    }

                    // The field is written directly and a single notification is raised, unlike
                    // the annotation messages property which goes through a private notifying
                    // property.
                    _colorCodesDescriptions = list;
                    OnPropertyChanged("colorCodesDescriptions");
                }
            }



            /// <summary>
            /// Default annotation messages: one per code value with an empty message, each linked
            /// to the colour code of the same number.
            /// </summary>
            private static List<PreDefinedAnnotationMessages> GetDefaultPreDefinedAnnotationMessages()
            {
                List<PreDefinedAnnotationMessages> result = new List<PreDefinedAnnotationMessages>();
                for (int i = 1; i <= COLOR_CODES_COUNT; i++)
                {
                    // For example i = 5 gives value 5, message string.Empty and colorCodeValue 5.
                    result.Add(new PreDefinedAnnotationMessages { value = i, message = string.Empty, colorCodeValue = i });
                }
                return result;
            }
            
            /// <summary>
            /// A notifying wrapper over the backing field; it raises both the public and private
            /// names so bindings on preDefinedAnnotationMessages also update when the public getter
            /// fills in defaults.
            /// </summary>
            private List<PreDefinedAnnotationMessages> _preDefinedAnnotationMessages
            {
                get { return _preDefinedAnnotationMessagesValue; }
                set
                {
                    if (object.Equals(_preDefinedAnnotationMessagesValue, value))
                        return;
                    _preDefinedAnnotationMessagesValue = value;
                    OnPropertyChanged("preDefinedAnnotationMessages");
                    OnPropertyChanged("_preDefinedAnnotationMessages");
                }
            }
            
            /// <summary>
            /// Replace again forces deserialization to assign a fresh list through the setter, so
            /// loaded messages are repaired like assigned ones.
            /// </summary>
            [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
            public List<PreDefinedAnnotationMessages> preDefinedAnnotationMessages
            {
                get
                {
                    // Reading the property while the field is null installs the defaults through
                    // the private setter, which does raise change notifications.
                    if (_preDefinedAnnotationMessages == null)
                        _preDefinedAnnotationMessages = GetDefaultPreDefinedAnnotationMessages();

                    return _preDefinedAnnotationMessages;
                }
                set
                {
                    // The comparison reads the public getter, so when the field is still null the
                    // defaults are created before the check.
                    if (object.Equals(preDefinedAnnotationMessages, value))
                        return;

                    List<PreDefinedAnnotationMessages> list = value;
                    if (list == null)
                        list = GetDefaultPreDefinedAnnotationMessages();
                    else
                    {
                        // Adds an empty message for each missing code value and resets an
                        // out-of-range colour link. Example: a list with only {value 2,
                        // colorCodeValue 0} ends with entry 2 linked to colour 1, and new entries
                        // 1 and 3 to 12 each linked to their own code.
                        for (int i = 1; i <= COLOR_CODES_COUNT; i++)
                        {
                            var current = list.FirstOrDefault(x => x.value == i);
                            if (current == null)
                            {
                                list.Add(new PreDefinedAnnotationMessages { value = i, message = string.Empty, colorCodeValue = i });
                            }
                            else if (current.colorCodeValue < 1 || current.colorCodeValue > COLOR_CODES_COUNT)
                            {
                                // An invalid colour link falls back to colour code 1 rather than
                                // to the entry's own value.
                                current.colorCodeValue = 1;  
                            }
                        }
                        // Entries with a value outside 1 to COLOR_CODES_COUNT are dropped after
                        // the fill, leaving exactly one entry per valid code unless the input
                        // repeated a value.
                        list.RemoveAll(r => r.value < 1 || r.value > COLOR_CODES_COUNT);
                        list = list.OrderBy(r => r.value).ToList();
                    }

                    // Assigning through the private property raises notifications for both names
                    // before the explicit one below, so listeners of the public name are notified
                    // twice on a change.
                    _preDefinedAnnotationMessages = list;
                    OnPropertyChanged("preDefinedAnnotationMessages");
                }
            }
            
            /// <summary>
            /// Unlike the two lists above, this collection has no default and no repair: it stays
            /// null until assigned and is stored as given.
            /// </summary>
            public ObservableCollection<PreDefinedAddedAnnotationMessages> preDefinedAddedAnnotationMessages
            {
                get { return _preDefinedAddedAnnotationMessages; }
                set
                {
                    if (object.Equals(_preDefinedAddedAnnotationMessages, value))
                        return;
                    _preDefinedAddedAnnotationMessages = value;
                    OnPropertyChanged("preDefinedAddedAnnotationMessages");
                }
            }

            /// <summary>
            /// Same wrapper pattern as _preDefinedAnnotationMessages: raising both names lets the
            /// public getter's lazy creation update bindings.
            /// </summary>
            private ThumbnailOption _thumbnailOption
            {
                get { return _thumbnailOptionValue; }
                set
                {
                    if (object.Equals(_thumbnailOptionValue, value))
                        return;
                    _thumbnailOptionValue = value;
                    OnPropertyChanged("thumbnailOption");
                    OnPropertyChanged("_thumbnailOption");
                }
            }

            /// <summary>
            /// Never returns null after a read: a missing option is created with new
            /// ThumbnailOption() through the private setter.
            /// </summary>
            public ThumbnailOption thumbnailOption
            {
                get
                {
                    if (_thumbnailOption == null)
                        _thumbnailOption = new ThumbnailOption();
                    
                    return _thumbnailOption;
                }
                set
                {
                    // Compares against the public getter, so a default option may be created just
                    // before the comparison; assigning null then stores null and the next read
                    // creates a new default.
                    if (object.Equals(thumbnailOption, value))
                        return;

                    _thumbnailOption = value;
                    OnPropertyChanged("thumbnailOption");
                }
            }
            #endregion Binded Properties

            #region Functions

            /// <summary>
            /// Assigning through the setters runs the repair logic on full default lists, which
            /// leaves them unchanged but stores them and raises notifications.
            /// </summary>
            public Settings() 
            {
                colorCodesDescriptions = GetDefaultColorCodesDescriptions();
                preDefinedAnnotationMessages = GetDefaultPreDefinedAnnotationMessages();
            }

            /// <summary>
            /// Json.NET calls this constructor when deserializing; with no JSON property named
            /// notUsed it receives null, and the fields stay null so the lazy getters or the JSON
            /// values fill them.
            /// </summary>
            [JsonConstructor]
            private Settings(string notUsed)
            {

            }

            /// <summary>
            /// Built once by JsonSerializerHelper and shared by every Deserialize call.
            /// </summary>
            private static JsonSerializerSettings jsonSerializerSettings = JsonSerializerHelper.GetJsonSerializerSettingsWithErrorIgnored();
            /// <summary>
            /// Parses a Settings instance from JSON text; the private constructor and the Replace
            /// handling mean any list that appears in the JSON is normalised by its setter.
            /// </summary>
            public static Settings Deserialize(string json)
            {
                return JsonConvert.DeserializeObject<Settings>(json, jsonSerializerSettings);
            }
            #endregion Functions


            #region INotifyPropertyChanged
            /// <summary>
            /// Keeps the subscriber delegates out of formatters that honour NonSerialized when
            /// Settings itself is serialized.
            /// </summary>
            [field: NonSerializedAttribute]
            public event PropertyChangedEventHandler PropertyChanged;
            /// <summary>
            /// Raised by the public setters and by the private wrapper properties, with either the
            /// public or the private property name.
            /// </summary>
            public virtual void OnPropertyChanged(string propertyName)
            {
                PropertyChangedEventHandler handler = PropertyChanged;
                if (handler != null)
                {
                    handler(this, new PropertyChangedEventArgs(propertyName));
                }
            }
            #endregion INotifyPropertyChanged


            #region Settings
            /// <summary>
            /// One colour code: a numeric value from 1 to COLOR_CODES_COUNT, its display colour and
            /// a description; the colorCodesDescriptions setter keeps those fields filled.
            /// </summary>
            public class ColorCode : INotifyPropertyChanged
            {
                #region Binded Properties
                private int _value;
                private Color _color;
                private string _description;

                public int value
                {
                    get { return _value; }
                    set
                    {
                        if (_value == value)
                            return;
                        _value = value;
                        OnPropertyChanged("value");
                    }
                }

                /// <summary>
                /// A Color left at its default is what the colorCodesDescriptions setter treats as
                /// unset and replaces with the default colour for the code.
                /// </summary>
                public Color color
                {
                    get { return _color; }
                    set
                    {
                        // Color is a struct, so this compares colour values rather than
                        // references.
                        if (_color.Equals(value))
                            return;
                        _color = value;
                        OnPropertyChanged("color");
                    }
                }

                public string description
                {
                    get { return _description; }
                    set
                    {
                        if (string.Equals(_description, value, StringComparison.Ordinal))
                            return;
                        _description = value;
                        OnPropertyChanged("description");
                    }
                }
                #endregion Binded Properties

                #region Functions

                #endregion Functions


                #region INotifyPropertyChanged
                [field: NonSerializedAttribute]
                public event PropertyChangedEventHandler PropertyChanged;
                public virtual void OnPropertyChanged(string propertyName)
                {
                    PropertyChangedEventHandler handler = PropertyChanged;
                    if (handler != null)
                    {
                        handler(this, new PropertyChangedEventArgs(propertyName));
                    }
                }
                #endregion INotifyPropertyChanged
            }

            /// <summary>
            /// A predefined message for one code value; colorCodeValue links it to a ColorCode and
            /// is kept within 1 to COLOR_CODES_COUNT by the settings setter.
            /// </summary>
            public class PreDefinedAnnotationMessages : INotifyPropertyChanged
            {
                #region Binded Properties
                private int _value;
                private int _colorCodeValue;
                private string _message;

                public int value
                {
                    get { return _value; }
                    set
                    {
                        if (_value == value)
                            return;
                        _value = value;
                        OnPropertyChanged("value");
                    }
                }

                /// <summary>
                /// The setter here accepts any number; the range is enforced only when the whole
                /// list is assigned to Settings.preDefinedAnnotationMessages.
                /// </summary>
                public int colorCodeValue
                {
                    get { return _colorCodeValue; }
                    set
                    {
                        if (_colorCodeValue == value)
                            return;
                        _colorCodeValue = value;
                        OnPropertyChanged("colorCodeValue");
                    }
                }

                public string message
                {
                    get { return _message; }
                    set
                    {
                        if (string.Equals(_message, value, StringComparison.Ordinal))
                            return;
                        _message = value;
                        OnPropertyChanged("message");
                    }
                }

                #endregion Binded Properties

                #region Functions

                #endregion Functions


                #region INotifyPropertyChanged
                [field: NonSerializedAttribute]
                public event PropertyChangedEventHandler PropertyChanged;
                public virtual void OnPropertyChanged(string propertyName)
                {
                    PropertyChangedEventHandler handler = PropertyChanged;
                    if (handler != null)
                    {
                        handler(this, new PropertyChangedEventArgs(propertyName));
                    }
                }
                #endregion INotifyPropertyChanged
            }

            /// <summary>
            /// A user-added annotation message with its own colour code and a position given in one
            /// of the modes below; the Range attributes are metadata and the setters here do not
            /// check them.
            /// </summary>
            public class PreDefinedAddedAnnotationMessages : ObjectWithApplyDefaultValue
            {
                /// <summary>
                /// Each member carries a LocalizedDescription key looked up in the Strings
                /// resources for its display text.
                /// </summary>
                public enum Mode
                {
                    [LocalizedDescription("PreDefinedAddedAnnotationMessages_Mode_PositionInPercent", typeof(Strings))]
                    POSITION_IN_PERCENT,

                    [LocalizedDescription("PreDefinedAddedAnnotationMessages_Mode_FrameNo", typeof(Strings))]
                    FRAME_NO,

                    [LocalizedDescription("PreDefinedAddedAnnotationMessages_Mode_Timecode", typeof(Strings))]
                    TIMECODE,

                    [LocalizedDescription("PreDefinedAddedAnnotationMessages_Mode_Time", typeof(Strings))]
                    TIME
                }

                /// <summary>
                /// Localized the same way as Mode, through keys in the Strings resources.
                /// </summary>
                public enum PositionMode
                {
                    [LocalizedDescription("PreDefinedAddedAnnotationMessages_PositionMode_StartFrom", typeof(Strings))]
                    START_FROM,

                    [LocalizedDescription("PreDefinedAddedAnnotationMessages_PositionMode_EndFrom", typeof(Strings))]
                    END_FROM,
                }

                #region Binded Properties
                /// <summary>
                /// Backing fields; _timecodeValue and _timeValue are reached through the private
                /// notifying properties _timecode and _time.
                /// </summary>
                private bool _isEnabled;
                private Mode _mode;
                private PositionMode _positionMode;
                private int _colorCodeValue;
                private string _message;
                private int _positionInPercent;
                private long _frameNo;
                private TimecodeData _timecodeValue;
                private TimeData _timeValue;

                /// <summary>
                /// DefaultValue only records true as the default; the field itself starts false
                /// until something applies the attribute.
                /// </summary>
                [DefaultValue(true)]
                public bool isEnabled
                {
                    get { return _isEnabled; }
                    set
                    {
                        if (_isEnabled == value)
                            return;
                        _isEnabled = value;
                        OnPropertyChanged("isEnabled");
                    }
                }

                public Mode mode
                {
                    get { return _mode; }
                    set
                    {
                        if (_mode == value)
                            return;
                        _mode = value;
                        OnPropertyChanged("mode");
                    }
                }

                public PositionMode positionMode
                {
                    get { return _positionMode; }
                    set
                    {
                        if (_positionMode == value)
                            return;
                        _positionMode = value;
                        OnPropertyChanged("positionMode");
                    }
                }

                /// <summary>
                /// Constrained by attribute to the same 1 to COLOR_CODES_COUNT range used by the
                /// colour code list.
                /// </summary>
                [Range(1, COLOR_CODES_COUNT, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                [DefaultValue(1)]
                public int colorCodeValue
                {
                    get { return _colorCodeValue; }
                    set
                    {
                        if (_colorCodeValue == value)
                            return;
                        _colorCodeValue = value;
                        OnPropertyChanged("colorCodeValue");
                    }
                }

                public string message
                {
                    get { return _message; }
                    set
                    {
                        if (string.Equals(_message, value, StringComparison.Ordinal))
                            return;
                        _message = value;
                        OnPropertyChanged("message");
                    }
                }

                /// <summary>
                /// Unlike ThumbnailOption's percent, this range includes 0.
                /// </summary>
                [Range(0, 100, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                [DefaultValue(0)]
                public int positionInPercent
                {
                    get { return _positionInPercent; }
                    set
                    {
                        if (_positionInPercent == value)
                            return;
                        _positionInPercent = value;
                        OnPropertyChanged("positionInPercent");
                    }
                }
                /// <summary>
                /// Allows any non-negative frame number; the long type leaves room beyond int.
                /// </summary>
                [Range(0, long.MaxValue, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                [DefaultValue((long)0)]
                public long frameNo
                {
                    get { return _frameNo; }
                    set
                    {
                        if (_frameNo == value)
                            return;
                        _frameNo = value;
                        OnPropertyChanged("frameNo");
                    }
                }

                /// <summary>
                /// Notifying wrapper that raises both the public and private names, so bindings on
                /// timecode see changes made from either side.
                /// </summary>
                private TimecodeData _timecode
                {
                    get { return _timecodeValue; }
                    set
                    {
                        if (object.Equals(_timecodeValue, value))
                            return;
                        _timecodeValue = value;
                        OnPropertyChanged("timecode");
                        OnPropertyChanged("_timecode");
                    }
                }

                /// <summary>
                /// A null assignment stores a new TimecodeData instead, so once set the property
                /// does not hold null.
                /// </summary>
                public TimecodeData timecode
                {
                    get { return _timecode; }
                    set
                    {
                        // Compares against the current value first, so reassigning an equal object
                        // raises nothing.
                        if (object.Equals(timecode, value))
                            return;

                        // Replacing null with a fresh object keeps later reads of timecode free of
                        // null checks.
                        if (value == null)
                            _timecode = new TimecodeData();
                        else
                            _timecode = value;
                        OnPropertyChanged("timecode");
                    }
                }

                /// <summary>
                /// Same wrapper pattern as _timecode, for the time value.
                /// </summary>
                private TimeData _time
                {
                    get { return _timeValue; }
                    set
                    {
                        if (object.Equals(_timeValue, value))
                            return;
                        _timeValue = value;
                        OnPropertyChanged("time");
                        OnPropertyChanged("_time");
                    }
                }

                /// <summary>
                /// Mirrors timecode: a null assignment stores a new TimeData, so the property does
                /// not go back to null after construction.
                /// </summary>
                public TimeData time
                {
                    get { return _time; }
                    set
                    {
                        if (object.Equals(time, value))
                            return;

                        if (value == null)
                            _time = new TimeData();
                        else
                            _time = value;
                        OnPropertyChanged("time");
                    }
                }
                #endregion Binded Properties

                
                /// <summary>
                /// An entry counts as valid only when its message passes the IsNullOrEmpty(true)
                /// check as non-empty; position and colour do not affect the result.
                /// </summary>
                public bool isValid()
                {
                    return !message.IsNullOrEmpty(true);
                }

                /// <summary>
                /// Both position objects are created up front, so a new entry never has a null
                /// timecode or time.
                /// </summary>
                public PreDefinedAddedAnnotationMessages()
                {
                    timecode = new TimecodeData();
                    time = new TimeData();
                }
            }


            /// <summary>
            /// Thumbnail settings of a workspace, holding only the position percentage.
            /// </summary>
            public class ThumbnailOption : ObjectWithApplyDefaultValue
            {
                #region Binded Properties
                private int _positionInPercent;


                /// <summary>
                /// Its DefaultValue is the outer defaultPositionInPercent of 50; the range starts
                /// at 1, unlike the 0 allowed for message positions.
                /// </summary>
                [Range(1, 100, ErrorMessage = "Value for {0} must be between {1} and {2}.")]
                [DefaultValue(defaultPositionInPercent)]
                public int positionInPercent
                {
                    get { return _positionInPercent; }
                    set
                    {
                        if (_positionInPercent == value)
                            return;
                        _positionInPercent = value;
                        OnPropertyChanged("positionInPercent");
                    }
                }

                #endregion Binded Properties
            }
            #endregion Settings
        }
    }
}
