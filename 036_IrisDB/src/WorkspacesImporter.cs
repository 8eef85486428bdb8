/*
 * Imports projects from an exported XML document into a PostgreSQL database, together with their
 * users, metadata templates, members, packages, annotations, shapes and messages. Each batch runs
 * in two phases. First, ImportWorkspace and the Import* helpers walk the XML and fill one
 * ImportedDetails with flat lists, each row keeping the ID it had in the file. Then
 * InsertDataIntoDB writes those lists inside one transaction, parents before children, copying
 * each database-assigned id into the New* fields of the rows that refer to it.
 * GetWorkspaceElements lists the projects a login may import so a caller can untick and rename
 * them, and the third ImportWorkspacesFromXML overload imports that selection in pages with
 * progress and cancellation. The System user's id and the CancelImport flag are static state
 * shared by all these calls.
 */
using System.Xml.Linq;
using System;
using System.Collections.Generic;
using System.Data;
using System.ComponentModel;
using Newtonsoft.Json;
using System.IO;
using System.Text.RegularExpressions;
using System.Linq;
using System.Collections.ObjectModel;

namespace IrisDB
{
    /// <summary>
    /// Every member is static, so m_iSystemUserID and CancelImport are shared by all imports in the
    /// process; two imports running at the same time read and write the same values.
    /// </summary>
    public class WorkspacesImporter
    {
        /// <summary>
        /// Database id of the user whose email is "System", set at the start of each
        /// ImportWorkspacesFromXML overload. Senders written as "system" in the XML are replaced by
        /// it during parsing, and it is the fallback for senders and receivers during insertion.
        /// When the lookup finds no row, the field keeps whatever an earlier import stored, or null
        /// if none did; while it is null, system-sent messages are skipped.
        /// </summary>
        static int? m_iSystemUserID = null;

        /// <summary>
        /// One row of the pick list built by GetWorkspaceElements. It raises PropertyChanged so a
        /// bound view refreshes. The paged overload reads Import to choose the projects and Name as
        /// the base of the new workspace name, and matches each row back to its XML element through
        /// OriginalID.
        /// </summary>
        public class WorkspaceImportDetails : INotifyPropertyChanged
        {
            int originalID;
            string name;
            string creator;
            string creationDate;
            bool import;
            bool editingName;

            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Value of the Project element's ID attribute, the key that links this row to its
            /// element when importing and that ImportWorkspace uses to find the edited name.
            /// </summary>
            public int OriginalID
            {
                get { return originalID; }
                set
                {
                    // Each setter returns early when the value is unchanged, so PropertyChanged
                    // fires only for real changes and assigning the same value from a binding
                    // causes no loop of notifications.
                    if (originalID == value)
                        return;
                    originalID = value;
                    this.OnPropertyChanged("OriginalID");
                }
            }

            /// <summary>
            /// Starts as the XML Name. If the user edits it, the paged overload uses this text
            /// instead of the XML one, before the import timestamp is appended.
            /// </summary>
            public string Name
            {
                get { return name; }
                set
                {
                    // The comparison is ordinal, so a change in letter case alone counts as a
                    // change and raises the event.
                    if (string.Equals(name, value, StringComparison.Ordinal))
                        return;
                    name = value;
                    this.OnPropertyChanged("Name");
                }
            }

            public string Creator
            {
                get { return creator; }
                set
                {
                    if (string.Equals(creator, value, StringComparison.Ordinal))
                        return;
                    creator = value;
                    this.OnPropertyChanged("Creator");
                }
            }

            /// <summary>
            /// Kept as the raw text of the CreationDate element; it is only displayed, and nothing
            /// here parses it as a date.
            /// </summary>
            public string CreationDate
            {
                get { return creationDate; }
                set
                {
                    if (string.Equals(creationDate, value, StringComparison.Ordinal))
                        return;
                    creationDate = value;
                    this.OnPropertyChanged("CreationDate");
                }
            }

            /// <summary>
            /// GetWorkspaceElements sets this to true for every listed project. Only rows still
            /// true when the paged overload starts, or when its deferred query is next evaluated,
            /// are imported.
            /// </summary>
            public bool Import
            {
                get { return import; }
                set
                {
                    if (import == value)
                        return;
                    import = value;
                    this.OnPropertyChanged("Import");
                }
            }

            public bool EditingName
            {
                get { return editingName; }
                set
                {
                    if (editingName == value)
                        return;
                    editingName = value;
                    this.OnPropertyChanged("EditingName");
                }
            }

            /// <summary>
            /// The handler is copied to a local before the null check, so a subscriber removed
            /// between the check and the call cannot make the invocation run on null.
            /// </summary>
            public virtual void OnPropertyChanged(string propertyName)
            {
                var handler = PropertyChanged;
                if (handler != null)
                    handler.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Number of workspaces parsed and committed per transaction in the paged overload.
        /// Example: 45 selected workspaces give 45 / 20 = 2 full pages with a remainder of 5, so 3
        /// pages, and the last page holds 5.
        /// </summary>
        static int iPageSize = 20;
        /// <summary>
        /// Bound applied to the workspace name after the import timestamp suffix is appended; see
        /// ImportWorkspace for a worked example of the cut.
        /// </summary>
        const int MaxWorkspaceNameLength = 100;

        /// <summary>
        /// Polled after each parsed workspace in the paged overload and after each database step in
        /// InsertDataIntoDB. This class only reads the flag, so the caller must set it back to
        /// false before starting another import; otherwise the next import stops at its first
        /// check.
        /// </summary>
        public static bool CancelImport { get; set; }

        public static ObservableCollection<WorkspaceImportDetails> GetWorkspaceElements(XDocument doc, string sEmail)
        {
            ObservableCollection<WorkspaceImportDetails> lWorkspaceElements = new ObservableCollection<WorkspaceImportDetails>();

            // Get the Project elements in the file and list them
            IEnumerable<XElement> workspaceElements = from p in doc.Descendants("Project") select p;
            
            foreach (XElement workspaceElement in workspaceElements)
            {
                WorkspaceImportDetails workspaceDetails = new WorkspaceImportDetails();
                // Every listed project starts ticked, so accepting the list unchanged imports all
                // projects the login may see.
                workspaceDetails.Import = true;

                string sName = workspaceElement.Element("Name").Value;

                workspaceDetails.Name = sName;
                // Convert.ToInt32 throws FormatException on a non-numeric ID, so a malformed file
                // fails while the list is built rather than during the import.
                workspaceDetails.OriginalID = Convert.ToInt32(workspaceElement.Attribute("ID").Value);
                string sCreationDate = workspaceElement.Element("CreationDate").Value;
                workspaceDetails.CreationDate = sCreationDate;

                XElement creatorElement = workspaceElement.Element("Creator");
                
                int iCreatorID = Convert.ToInt32(creatorElement.Attribute("ID").Value);
                string sLogin = creatorElement.Element("Login").Value;
                workspaceDetails.Creator = sLogin;

                bool bValid = false;

                // The email is normalised once per project. The comparisons below apply the same
                // Trim and ToLower to the XML logins, so spacing and case never decide a match.
                string sEmailToLower = sEmail.Trim().ToLower();

                // The creator may import without appearing among the members. Anyone else needs a
                // matching User Login under this project's Users element, and the Users element
                // must exist for that check.
                if (workspaceDetails.Creator.Trim().ToLower() != sEmailToLower)
                {
                    // see if the user is a member of this workspace
                    // if not then don't allow any import
                    if (workspaceElement.Element("Users").Elements("User").Where(t => t.Element("Login").Value.Trim().ToLower() == sEmailToLower).Count() > 0)
                    {
                        bValid = true;
                    }
                }
                else
                {
                    bValid = true;
                }

                if (bValid)
                {
                    lWorkspaceElements.Add(workspaceDetails);
                }
            }

            return lWorkspaceElements;
        }

        /// <summary>
        /// Loads the whole document with XDocument.Load; load and parse errors reach the caller.
        /// The same path should later be passed as sXMLFilename, because thumbnails are looked up
        /// in a Thumbnails folder next to it.
        /// </summary>
        public static XDocument LoadWorkspaceXML(string sXMLFile)
        {
            XDocument doc = XDocument.Load(sXMLFile);
            return doc;
        }

        /// <summary>
        /// Imports every Project element in the document as one batch. All of them are parsed into
        /// a single ImportedDetails and written in one transaction, so they commit or roll back
        /// together. No progress is reported, and CancelImport is checked only between the database
        /// steps. A null doc does nothing.
        /// </summary>
        public static void ImportWorkspacesFromXML(string sXMLFilename, XDocument doc, cPostGresDatabase db)
        {
            if (doc != null)
            {
                // Descendants finds Project elements at any depth, in document order, which is the
                // same set that GetWorkspaceElements filters.
                IEnumerable<XElement> workspaceElements = from p in doc.Descendants("Project") select p;
                if (workspaceElements != null)
                {
                    // Find the id of the System user
                    DataRow systemUser = db.Users_GetUserByEmail("System");

                    if (systemUser != null)
                    {
                        // Only overwritten when a row is found; with no System user the value from
                        // an earlier import, if any, stays in use.
                        m_iSystemUserID = Convert.ToInt32(systemUser["user_id"]);
                    }

                    ImportedDetails importedDetails = new ImportedDetails();

                    importedDetails.Filename = sXMLFilename;

                    // The sequence is a deferred LINQ query, so Count() here and Count() and
                    // ElementAt inside ImportWorkspace run the Descendants search again on each
                    // call; index i picks the i-th Project in document order.
                    for (int i = 0; i < workspaceElements.Count(); i++)
                    {
                        ImportWorkspace(importedDetails, i, workspaceElements);
                    }

                    // One page with page number 0 makes the progress page offset zero, though no
                    // callback is passed here, so nothing is reported.
                    InsertDataIntoDB(importedDetails, db, 1, 0);
                }
            }
        }
        /// <summary>
        /// Imports the first Project whose Name equals sWorkspacetName, ignoring case. Only index 0
        /// of the matches is parsed, so with projects named "Demo" and "demo" only the one earlier
        /// in the document is imported. With no match, ImportWorkspace adds nothing and
        /// InsertDataIntoDB still runs its steps on empty lists. The Name is read for every
        /// Project, so one without a Name element throws.
        /// </summary>
        public static void ImportWorkspacesFromXML(string sXMLFilename, XDocument doc, cPostGresDatabase db, string sWorkspacetName)
        {
            if (doc != null)
            {
                IEnumerable<XElement> workspaceElements = doc.Descendants("Project").Where(t => t.Element("Name").Value.ToLower() == sWorkspacetName.ToLower());
                if (workspaceElements != null)
                {
                    // Find the id of the System user
                    DataRow systemUser = db.Users_GetUserByEmail("System");

                    if (systemUser != null)
                    {
                        m_iSystemUserID = Convert.ToInt32(systemUser["user_id"]);
                    }

                    ImportedDetails importedDetails = new ImportedDetails();

                    importedDetails.Filename = sXMLFilename;

                    // The default null workspaceDetails makes ImportWorkspace take the name from
                    // the XML element.
                    ImportWorkspace(importedDetails, 0, workspaceElements);

                    InsertDataIntoDB(importedDetails, db, 1, 0);
                }
            }
        }

        /// <summary>
        /// Imports the projects left ticked in workspaceDetails, in pages of iPageSize. Each page
        /// gets its own ImportedDetails and its own transaction, so pages already committed stay in
        /// the database if a later page is cancelled or throws. displayProgressMethod may be null.
        /// When given, it receives whole percentages: the first half of each page's share of 100
        /// covers parsing, the second half covers the database steps.
        /// </summary>
        public static void ImportWorkspacesFromXML(string sXMLFilename, XDocument doc, cPostGresDatabase db, IEnumerable<WorkspaceImportDetails> workspaceDetails, Action<int> displayProgressMethod)
        {
            if (doc != null)
            {
                // Both listIDs and the element query below are deferred, so they are evaluated
                // again against the current Import flags each time the elements are counted or
                // indexed. Changing Import while the import runs changes which element an index
                // points at.
                IEnumerable<int> listIDs = workspaceDetails.Where(x => x.Import).Select(x => x.OriginalID);
                // Matching elements keep document order, not the order of workspaceDetails, and a
                // Project without a numeric ID attribute throws when the query is enumerated.
                IEnumerable<XElement> workspaceElements = doc.Descendants("Project").Where(x => listIDs.Contains(Convert.ToInt32(x.Attribute("ID").Value)));
                if (workspaceElements != null)
                {
                    // Find the id of the System user
                    DataRow systemUser = db.Users_GetUserByEmail("System");

                    if (systemUser != null)
                    {
                        m_iSystemUserID = Convert.ToInt32(systemUser["user_id"]);
                    }

                    // Example of the page maths with 45 workspaces: iNumPages = 2, iOdd = 5, so
                    // iNumPages becomes 3.
                    int iNumWorkspaces = workspaceElements.Count();
                    int iNumPages = iNumWorkspaces / iPageSize;
                    int iOdd = iNumWorkspaces % iPageSize;

                    if (iOdd > 0)
                        iNumPages++;

                    for (int i = 0; i < iNumPages; i++)
                    {
                        ImportedDetails importedDetails = new ImportedDetails();

                        importedDetails.Filename = sXMLFilename;

                        // check if this is the last page
                        int iNumWorkspacesPerPage = iPageSize;
                        // Only the last page is shortened, and only when the count is not a
                        // multiple of iPageSize. With 40 workspaces iOdd is 0 and both pages take
                        // 20.
                        if (i == (iNumPages - 1) && iOdd > 0)
                        {
                            iNumWorkspacesPerPage = iOdd;
                        }

                        for (int j = 0; j < iNumWorkspacesPerPage ; j++)
                        {
                            // The global index j + i * iPageSize walks the filtered sequence
                            // across pages; on the second page (i = 1) j = 0 selects element 20.
                            // Passing workspaceDetails makes ImportWorkspace use the edited Name.
                            ImportWorkspace(importedDetails, (j + (i * iPageSize)), workspaceElements, workspaceDetails);
                            // Checked after each parsed workspace. Returning here skips
                            // InsertDataIntoDB for the current page, so its parsed rows are
                            // dropped while earlier pages stay committed.
                            if (CancelImport)
                            {
                                return;
                            }

                            // Worked example with 3 pages of 20, on page i = 1 at j = 4: (5 / 20)
                            // * 50 / 3 + 100 / 3 * 1 = 4.17 + 33.33 = 37.5, reported as 37. At j =
                            // 19 it reaches 16.67 + 33.33 = 50, the midpoint of the second page's
                            // share.
                            int percentComplete = (int)(( (j + 1) / (double)iNumWorkspacesPerPage) * 50 / (double)(iNumPages) + (100 / (double)iNumPages * i));
                            displayProgressMethod?.Invoke(percentComplete);
                        }

                        // Writes this page's rows. The page count and page number let
                        // InsertDataIntoDB report the second half of this page's share of the
                        // progress.
                        InsertDataIntoDB(importedDetails, db, iNumPages, i, displayProgressMethod);
                    }
                }
            }
        }

        /// <summary>
        /// Parses the Project at iIndex into importedDetails. It adds the workspace row and its
        /// creator as a user, then the template, members and packages with their nested data
        /// through the other Import helpers. An index at or past the end of the sequence is
        /// ignored. When workspaceDetails is given, the name comes from the row whose OriginalID
        /// equals this Project's ID; that row must exist, because FirstOrDefault returns null
        /// otherwise and reading Name then throws.
        /// </summary>
        static void ImportWorkspace(ImportedDetails importedDetails, int iIndex, IEnumerable<XElement> workspaceElements, IEnumerable<WorkspaceImportDetails> workspaceDetails = null)
        {
            if (workspaceElements != null && iIndex < workspaceElements.Count())
            {
                XElement workspaceElement = workspaceElements.ElementAt(iIndex);

                int iWorkspaceID = Convert.ToInt32(workspaceElement.Attribute("ID").Value);
                string sWorkspaceName = null;
                if (workspaceDetails != null)
                {
                    sWorkspaceName = workspaceDetails.FirstOrDefault(x => x.OriginalID == iWorkspaceID).Name;
                }
                else
                {
                    sWorkspaceName = workspaceElement.Element("Name").Value;
                }

                // XElement.Value is never null, so this fallback applies only when a picked row's
                // Name has been set to null.
                if (sWorkspaceName == null)
                    sWorkspaceName = "Project";

                // The suffix " (imported on " plus a 19-character timestamp plus ")" adds 34
                // characters. Example: "Demo" becomes "Demo (imported on 05/03/2024 14:07:09)",
                // using the local clock.
                sWorkspaceName += " (imported on " + DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss") + ")";

                // Example: a 70-character name plus the 34-character suffix is 104 characters, so
                // the last 4 characters of the timestamp are cut. Names up to 66 characters keep
                // the full suffix.
                if (sWorkspaceName.Length > MaxWorkspaceNameLength)
                {
                    sWorkspaceName = sWorkspaceName.Substring(0, MaxWorkspaceNameLength);
                }

                string sCreationDate = workspaceElement.Element("CreationDate").Value;
                string sSettings = workspaceElement.Element("Settings").Value;
                // A non-numeric Status throws; unlike MetaDataTemplateID, an empty value is not
                // allowed here.
                int iStatus = Convert.ToInt32(workspaceElement.Element("Status").Value);

                XElement creatorElement = workspaceElement.Element("Creator");

                // A Creator without an ID attribute leaves the creator id at 0 and adds no user.
                // The workspace row is still added with Creator 0, which no imported user matches
                // later, so InsertWorkspacesIntoDB assigns no NewCreator to it.
                XAttribute creatorID = creatorElement.Attribute("ID");
                int iCreatorID = 0;

                if (creatorID != null)
                {
                    iCreatorID = Convert.ToInt32(creatorID.Value);
                    
                    // Users are deduplicated by their original ID within this ImportedDetails, so
                    // a person who is creator, member and project member appears once, and the
                    // first element seen supplies the profile fields. In the paged overload each
                    // page has its own list, so the same person can be sent to the database again
                    // by a later page; InsertUsersIntoDB then relies on
                    // Users_InsertUsersIfNotExists.
                    if (importedDetails.importedUsers.Find(x => x.UserID == iCreatorID) == null)
                    {
                        bool bSuperUser = Convert.ToBoolean(creatorElement.Element("SuperUser").Value);
                        // Every imported user starts as PENDING (3), whatever their state was in
                        // the source.
                        int iStatusID = (int)UserStatus.PENDING;
                        string sName = creatorElement.Element("Name").Value;
                        string sLogin = creatorElement.Element("Login").Value;
                        string sFirstName = creatorElement.Element("FirstName").Value;
                        string sLastName = creatorElement.Element("LastName").Value;
                        string sCompany = creatorElement.Element("Company").Value;
                        string sDiallingCode = creatorElement.Element("DiallingCode").Value;
                        string sTelephoneNumber = creatorElement.Element("TelephoneNumber").Value;
                        string sExtension = creatorElement.Element("Extension").Value;
                        string sCountry = creatorElement.Element("Country").Value;
                        string sLicense = creatorElement.Element("License").Value;
                        int iLicenseType = Convert.ToInt32(creatorElement.Element("LicenseType").Value);
                        int iUserRights = Convert.ToInt32(creatorElement.Element("UserRights").Value);

                        cPostGresDatabase.UserDetails userDetails = new cPostGresDatabase.UserDetails
                        {
                            UserID = iCreatorID,
                            SuperUser = bSuperUser,
                            StatusID = iStatusID,
                            Name = sName,
                            Login = sLogin,
                            FirstName = sFirstName,
                            LastName = sLastName,
                            Company = sCompany,
                            DiallingCode = sDiallingCode,
                            TelephoneNumber = sTelephoneNumber,
                            Extension = sExtension,
                            Country = sCountry,
                            License = sLicense,
                            LicenseType = iLicenseType,
                            UserRights = iUserRights
                        };

                        importedDetails.importedUsers.Add(userDetails);
                    }
                }

                // An empty MetaDataTemplateID element means the workspace has no template and
                // becomes null; a missing element throws.
                string sMetadataTemplateID = workspaceElement.Element("MetaDataTemplateID").Value;
                int? iMetadataTemplateID = null;

                if (!String.IsNullOrEmpty(sMetadataTemplateID))
                {
                    iMetadataTemplateID = Convert.ToInt32(sMetadataTemplateID);
                }

                cPostGresDatabase.WorkspaceDetails workspaceDetail = new cPostGresDatabase.WorkspaceDetails
                {
                    WorkspaceID = iWorkspaceID,
                    Name = sWorkspaceName,
                    CreationDate = sCreationDate,
                    Settings = sSettings,
                    Status = iStatus,
                    Creator = iCreatorID,
                    MetadataTemplateID = iMetadataTemplateID
                };

                importedDetails.importedWorkspaces.Add(workspaceDetail);

                // The creator was added above, so when the creator also appears under Users or in
                // a package, the creator element's profile fields are the ones kept.
                ImportMetaDataTemplates(importedDetails, workspaceElement);
                ImportWorkspaceUsers(importedDetails, workspaceElement);
                ImportProjects(importedDetails, workspaceElement);
            }
        }

        /// <summary>
        /// Adds the workspace's MetaDataTemplate element, when it exists and has an ID attribute,
        /// together with the template's owner. Templates are not deduplicated, so two workspaces
        /// with the same template ID each add a row, and InsertWorkspacesIntoDB's Find links both
        /// workspaces to the first row's new id. A workspace links to its template only when its
        /// MetaDataTemplateID element equals this element's ID attribute.
        /// </summary>
        static void ImportMetaDataTemplates(ImportedDetails importedDetails, XElement workspaceElement)
        {
            if (workspaceElement != null)
            {
                XElement metaDataTemplateElement = workspaceElement.Element("MetaDataTemplate");

                if (metaDataTemplateElement != null)
                {
                    XAttribute metaDataTemplateID = metaDataTemplateElement.Attribute("ID");

                    if (metaDataTemplateID != null)
                    {
                        int iMetadataTemplateID = Convert.ToInt32(metaDataTemplateID.Value);
                        string sDescription = metaDataTemplateElement.Element("Description").Value;
                        string sTemplateJSON = metaDataTemplateElement.Element("TemplateJSON").Value;
                        string sActivationCode = metaDataTemplateElement.Element("ActivationCode").Value;
                        // The owner's original id; InsertMetadataTemplatesIntoDB turns it into
                        // NewUserID through importedUsers.
                        int iUserID = Convert.ToInt32(metaDataTemplateElement.Element("UserID").Value);

                        cPostGresDatabase.MetadataTemplateDetails metadataTemplateDetails = new cPostGresDatabase.MetadataTemplateDetails
                        {
                            MetadataTemplateID = iMetadataTemplateID,
                            Description = sDescription,
                            TemplateJSON = sTemplateJSON,
                            ActivationCode = sActivationCode,
                            UserID = iUserID
                        };

                        importedDetails.importedMetadataTemplates.Add(metadataTemplateDetails);

                        // The owner's profile comes from a nested User element. The id from UserID
                        // is passed separately because the helper reads no ID attribute from that
                        // element.
                        XElement metadataTemplateUserElement = metaDataTemplateElement.Element("User");

                        ImportMetaDataTemplateUser(importedDetails, metadataTemplateUserElement, iUserID);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the template owner as a PENDING user unless a user with that original ID was
        /// already collected. With no User element nothing is added, so the template gets no
        /// NewUserID unless the owner appears elsewhere in the same batch.
        /// </summary>
        static void ImportMetaDataTemplateUser(ImportedDetails importedDetails, XElement metadataTemplateUser, int iUserID)
        {
            if (importedDetails.importedUsers.Find(x => x.UserID == iUserID) == null)
            {
                if (metadataTemplateUser != null)
                {
                    bool bSuperUser = Convert.ToBoolean(metadataTemplateUser.Element("SuperUser").Value);
                    int iStatusID = (int)UserStatus.PENDING;
                    string sName = metadataTemplateUser.Element("Name").Value;
                    string sLogin = metadataTemplateUser.Element("Login").Value;
                    string sFirstName = metadataTemplateUser.Element("FirstName").Value;
                    string sLastName = metadataTemplateUser.Element("LastName").Value;
                    string sCompany = metadataTemplateUser.Element("Company").Value;
                    string sDiallingCode = metadataTemplateUser.Element("DiallingCode").Value;
                    string sTelephoneNumber = metadataTemplateUser.Element("TelephoneNumber").Value;
                    string sExtension = metadataTemplateUser.Element("Extension").Value;
                    string sCountry = metadataTemplateUser.Element("Country").Value;
                    string sLicense = metadataTemplateUser.Element("License").Value;
                    int iLicenseType = Convert.ToInt32(metadataTemplateUser.Element("LicenseType").Value);
                    int iUserRights = Convert.ToInt32(metadataTemplateUser.Element("UserRights").Value);

                    cPostGresDatabase.UserDetails userDetails = new cPostGresDatabase.UserDetails
                    {
                        UserID = iUserID,
                        SuperUser = bSuperUser,
                        StatusID = iStatusID,
                        Name = sName,
                        Login = sLogin,
                        FirstName = sFirstName,
                        LastName = sLastName,
                        Company = sCompany,
                        DiallingCode = sDiallingCode,
                        TelephoneNumber = sTelephoneNumber,
                        Extension = sExtension,
                        Country = sCountry,
                        License = sLicense,
                        LicenseType = iLicenseType,
                        UserRights = iUserRights
                    };

                    importedDetails.importedUsers.Add(userDetails);
                }
            }
        }

        /// <summary>
        /// Reads each Users/User of the workspace. The person is added to importedUsers if new and,
        /// when ProjectUserRights has text, a workspace membership row is added. The membership's
        /// WorkspaceID comes from the User's own WorkspaceID element, not from the enclosing
        /// Project's ID, so both must agree for InsertworkspaceMembersIntoDB to find the workspace.
        /// </summary>
        static void ImportWorkspaceUsers(ImportedDetails importedDetails, XElement workspaceElement)
        {
            if (workspaceElement != null)
            {
                XElement usersElement = workspaceElement.Element("Users");

                if (usersElement != null)
                {
                    // Get the User elements within the Users element
                    IEnumerable<XElement> userElements = usersElement.Elements("User");

                    if (userElements != null)
                    {
                        foreach (XElement userElement in userElements)
                        {
                            int iUserID = Convert.ToInt32(userElement.Attribute("ID").Value);
                            int iWorkspaceID = Convert.ToInt32(userElement.Element("WorkspaceID").Value);
                            string sDateAdded = userElement.Element("DateAdded").Value;
                            string sStartDate = userElement.Element("StartDate").Value;
                            string sEndDate = userElement.Element("EndDate").Value;
                            bool bNoWorkspaceUserRights = false;
                            int iProjectUserRights = 0;

                            // An empty ProjectUserRights marks a user who is recorded as a person
                            // but given no membership row; a missing element throws.
                            if (!String.IsNullOrEmpty(userElement.Element("ProjectUserRights").Value))
                            {
                                iProjectUserRights = Convert.ToInt32(userElement.Element("ProjectUserRights").Value);
                            }
                            else
                            {
                                bNoWorkspaceUserRights = true;
                            }

                            bool bViewMessageHistory = false;

                            // An empty ViewMessageHistory defaults to false. Convert.ToBoolean
                            // accepts only "True" or "False" in any letter case, so a value such
                            // as "1" throws.
                            if (!String.IsNullOrEmpty(userElement.Element("ViewMessageHistory").Value))
                            {
                                bViewMessageHistory = Convert.ToBoolean(userElement.Element("ViewMessageHistory").Value);
                            }

                            string sLayout = userElement.Element("Layout").Value;

                            // The same deduplication by original ID as for the creator; a member
                            // already collected keeps the fields from the first element seen.
                            if (importedDetails.importedUsers.Find(x => x.UserID == iUserID) == null)
                            {
                                bool bSuperUser = Convert.ToBoolean(userElement.Element("SuperUser").Value);
                                int iStatusID = (int)UserStatus.PENDING;
                                string sName = userElement.Element("Name").Value;
                                string sLogin = userElement.Element("Login").Value;
                                string sFirstName = userElement.Element("FirstName").Value;
                                string sLastName = userElement.Element("LastName").Value;
                                string sCompany = userElement.Element("Company").Value;
                                string sDiallingCode = userElement.Element("DiallingCode").Value;
                                string sTelephoneNumber = userElement.Element("TelephoneNumber").Value;
                                string sExtension = userElement.Element("Extension").Value;
                                string sCountry = userElement.Element("Country").Value;
                                string sLicense = userElement.Element("License").Value;
                                int iLicenseType = Convert.ToInt32(userElement.Element("LicenseType").Value);
                                int iUserRights = Convert.ToInt32(userElement.Element("UserRights").Value);

                                cPostGresDatabase.UserDetails userDetails = new cPostGresDatabase.UserDetails
                                {
                                    UserID = iUserID,
                                    SuperUser = bSuperUser,
                                    StatusID = iStatusID,
                                    Name = sName,
                                    Login = sLogin,
                                    FirstName = sFirstName,
                                    LastName = sLastName,
                                    Company = sCompany,
                                    DiallingCode = sDiallingCode,
                                    TelephoneNumber = sTelephoneNumber,
                                    Extension = sExtension,
                                    Country = sCountry,
                                    License = sLicense,
                                    LicenseType = iLicenseType,
                                    UserRights = iUserRights
                                };

                                importedDetails.importedUsers.Add(userDetails);
                            }

                            // Users without workspace rights are still inserted as users but get
                            // no membership, so they reach the workspace only through project
                            // membership, if any.
                            if (!bNoWorkspaceUserRights)
                            {
                                cPostGresDatabase.WorkspaceMemberDetails details = new cPostGresDatabase.WorkspaceMemberDetails
                                {
                                    WorkspaceID = iWorkspaceID,
                                    MemberID = iUserID,
                                    DateAdded = sDateAdded,
                                    StartDate = sStartDate,
                                    EndDate = sEndDate,
                                    UserRights = iProjectUserRights,
                                    ViewMessageHistory = bViewMessageHistory,
                                    Layout = sLayout
                                };

                                importedDetails.importedWorkspaceMembers.Add(details);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads each Packages/Package of a workspace as a project row, then its members,
        /// annotations and general messages. The project's WorkspaceID is read from its own element
        /// and must equal the enclosing Project's ID for InsertProjectsIntoDB to link it to the new
        /// workspace.
        /// </summary>
        static void ImportProjects(ImportedDetails importedDetails, XElement workspaceElement)
        {
            if (workspaceElement != null)
            {
                XElement packagesElement = workspaceElement.Element("Packages");

                if (packagesElement != null)
                {
                    // Get the Package elements
                    IEnumerable<XElement> projectElements = packagesElement.Elements("Package");

                    if (projectElements != null)
                    {
                        foreach (XElement projectElement in projectElements)
                        {
                            int iProjectID = Convert.ToInt32(projectElement.Attribute("ID").Value);
                            string sOrignalAssets = projectElement.Element("OriginalAssets").Value;
                            string sName = projectElement.Element("Name").Value;
                            int iStatusID = Convert.ToInt32(projectElement.Element("StatusID").Value);
                            string sCreationDate = projectElement.Element("CreationDate").Value;
                            int iUserID = Convert.ToInt32(projectElement.Element("UserID").Value);
                            string sAssetMetadata = projectElement.Element("AssetMetadata").Value;
                            string sSettings = projectElement.Element("Settings").Value;
                            int iWorkspaceID = Convert.ToInt32(projectElement.Element("WorkspaceID").Value);
                            // Both booleans must read "True" or "False"; an empty element throws.
                            bool bAddedPredefinedAnnotations = Convert.ToBoolean(projectElement.Element("AddedPredefinedAnnotations").Value);
                            bool bTimecodedAnnotations = Convert.ToBoolean(projectElement.Element("TimeCodedAnnotations").Value);
                            string sFolderLocation = projectElement.Element("FolderLocation").Value;
                            string sDescription = projectElement.Element("Description").Value;
                            string sSegmentDataList = null;
                            // The exporter writes an empty element for a project without one, which is no json.
                            if (!string.IsNullOrEmpty(projectElement.Element("SegmentDataList")?.Value))
                            {
                                sSegmentDataList = projectElement.Element("SegmentDataList").Value;
                            }

                            string sQCResults = null;
                            XElement qcResultElement = projectElement.Element("QCResult");
                            // Only a QCResult with child elements is converted; an empty or
                            // missing one leaves QCResult null.
                            if (qcResultElement != null && qcResultElement.HasElements)
                            {
                                try
                                {
                                    // Add JSON namespace if not exists
                                    XNamespace json = "http://james.newtonking.com/projects/json";
                                    // The loaded document is modified in place. Checking for the
                                    // xmlns:json declaration first, and removing any json:Array
                                    // attribute before adding one, avoids a duplicate attribute
                                    // when the same document is imported again, which XElement.Add
                                    // would reject with an exception.
                                    if (qcResultElement.Attribute(XNamespace.Xmlns + "json") == null)
                                    {
                                        qcResultElement.Add(new XAttribute(XNamespace.Xmlns + "json", json.NamespaceName));
                                    }
                                    // Add json:Array to specific elements
                                    foreach (XElement aQCResultsElement in qcResultElement.Elements())
                                    {
                                        // Json.NET writes a single repeated child as a JSON object
                                        // and several as an array. Marking these four lists with
                                        // json:Array="true" makes them arrays even with one item,
                                        // so readers always get the same shape.
                                        if (aQCResultsElement.Name.LocalName == "videos" ||
                                            aQCResultsElement.Name.LocalName == "audios" ||
                                            aQCResultsElement.Name.LocalName == "captions" ||
                                            aQCResultsElement.Name.LocalName == "subtitles") 
                                        {
                                            aQCResultsElement.Attribute(json + "Array")?.Remove();
                                            aQCResultsElement.Add(new XAttribute(json + "Array", "true"));
                                        }
                                    }

                                    // SerializeXNode with omitRootObject true drops the QCResult
                                    // wrapper, and XML text always becomes JSON strings. The regex
                                    // then turns every quoted integer status into a number.
                                    // Example: "status":"-2" becomes "status": -2, while
                                    // "status":"ok" is left unchanged.
                                    sQCResults = Regex.Replace(JsonConvert.SerializeXNode(qcResultElement, Formatting.None, true), "\"status\"\\s*:\\s*\"(-?\\d+)\"", "\"status\": $1");
                                }
                                catch (Exception ex)
                                {
                                    // A conversion failure is logged to the console and the
                                    // project is still imported, with no QC result.
                                    Console.WriteLine("Failed to convert QCResult to JSON: " + ex.Message);
                                    sQCResults = null;
                                }
                            }

                            cPostGresDatabase.ProjectDetails projectDetails = new cPostGresDatabase.ProjectDetails
                            {
                                ProjectID = iProjectID,
                                OriginalAssets = sOrignalAssets,
                                Name = sName,
                                StatusID = iStatusID,
                                CreationDate = sCreationDate,
                                UserID = iUserID,
                                AssetMetadata = sAssetMetadata,
                                Settings = sSettings,
                                WorkspaceID = iWorkspaceID,
                                AddedPredefinedAnnotations = bAddedPredefinedAnnotations,
                                TimecodedAnnotations = bTimecodedAnnotations,
                                FolderLocation = sFolderLocation,
                                Description = sDescription,
                                SegmentDataList = sSegmentDataList,
                                QCResult = sQCResults
                            };

                            importedDetails.importedProjects.Add(projectDetails);

                            // Members take their project ID from this Package's ID attribute,
                            // while annotations and general messages read their own ProjectID
                            // elements; the insert phase links them by those IDs.
                            ImportProjectMembers(importedDetails, projectElement, iProjectID);
                            ImportAnnotations(importedDetails, projectElement);
                            ImportGeneralMessages(importedDetails, projectElement);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads each GeneralMessages/GeneralSentMessage of a package into a general message row
        /// and its receipts. A sender written as "system" is replaced here by the System user's
        /// database id, and the message with all its receipts is skipped when that id is unknown.
        /// Other senders keep their original id until InsertGeneralMessagesIntoDB maps them.
        /// </summary>
        static void ImportGeneralMessages(ImportedDetails importedDetails, XElement projectElement)
        {
            if (projectElement != null)
            {
                XElement generalMessagesElement = projectElement.Element("GeneralMessages");

                if (generalMessagesElement != null)
                {
                    // Get the GeneralSentMessage elements
                    IEnumerable<XElement> generalSentMessageElements = generalMessagesElement.Elements("GeneralSentMessage");

                    if (generalSentMessageElements != null)
                    {
                        foreach (XElement generalSentMessageElement in generalSentMessageElements)
                        {
                            int iMessageID = Convert.ToInt32(generalSentMessageElement.Attribute("ID").Value);
                            int iStatusID = Convert.ToInt32(generalSentMessageElement.Element("StatusID").Value);
                            string sMessageText = generalSentMessageElement.Element("MessageText").Value;

                            int iSenderUserID;

                            // The check ignores case and surrounding spaces, so "System" and "
                            // SYSTEM " are both treated as the system sender; any other
                            // non-numeric text throws at the conversion below.
                            if (generalSentMessageElement.Element("SenderID").Value.ToLower().Trim() == "system")
                            {
                                if (m_iSystemUserID == null)
                                {
                                    // continue skips the whole message before anything is added,
                                    // so ImportGeneralReceivedMessages is not called for it
                                    // either.
                                    continue;
                                }

                                iSenderUserID = (int)m_iSystemUserID;
                            }
                            else
                            {
                                iSenderUserID = Convert.ToInt32(generalSentMessageElement.Element("SenderID").Value);
                            }

                            string sSentTime = generalSentMessageElement.Element("SentTime").Value;
                            int iProjectID = Convert.ToInt32(generalSentMessageElement.Element("ProjectID").Value);

                            int iAttachmentType = Convert.ToInt32(generalSentMessageElement.Element("AttachmentType").Value);
                            // Parse the Base64 encoded string to get the attachment as a byte array
                            byte[] attachment = Convert.FromBase64String(generalSentMessageElement.Element("Attachment").Value);
                            string sFilename = generalSentMessageElement.Element("Filename").Value;
                            string sProperties = generalSentMessageElement.Element("AttachmentProperties").Value;
                            byte[] attachmentThumbnail = null;

                            // A thumbnail is looked up only for messages with an attachment
                            // filename, under Thumbnails/GeneralMessages/<message id>.png. Without
                            // a filename, AttachmentThumbnail stays null rather than empty.
                            if (!string.IsNullOrEmpty(sFilename))
                            {
                                // read the thumbnail
                                attachmentThumbnail = ReadThumbnailFromFile("GeneralMessages", iMessageID, iAttachmentType, importedDetails);

                                // The type is switched whenever a filename exists, even when no
                                // thumbnail file was found and ReadThumbnailFromFile returned an
                                // empty array.
                                if (iAttachmentType == (int)cPostGresDatabase.ATTACHMENT_TYPE.IMAGE_FILE)
                                {
                                    // it's no longer an image file as a thumbnail was created, so change the attachment type to image
                                    iAttachmentType = (int)cPostGresDatabase.ATTACHMENT_TYPE.IMAGE;
                                }
                            }
                            string sFolderLocation = generalSentMessageElement.Element("FolderLocation").Value;
                            string sAttachmentDownloadPath = generalSentMessageElement.Element("AttachmentDownloadedPath").Value;

                            cPostGresDatabase.GeneralMessageDetails generalMessageDetails = new cPostGresDatabase.GeneralMessageDetails
                            {
                                MessageID = iMessageID,
                                ProjectID = iProjectID,
                                Status = iStatusID,
                                MessageText = sMessageText,
                                SenderID = iSenderUserID,
                                SentTime = sSentTime,
                                AttachmentType = iAttachmentType,
                                Attachment = attachment,
                                Filename = (String.IsNullOrEmpty(sFilename) ? null : sFilename),
                                AttachmentProperties = sProperties,
                                AttachmentThumbnail = attachmentThumbnail,
                                FolderLocation = sFolderLocation,
                                AttachmentDownloadedPath = sAttachmentDownloadPath
                            };

                            importedDetails.importedGeneralMessages.Add(generalMessageDetails);

                            // Receipts are parsed only for messages that were kept, so a skipped
                            // system message leaves no receipt behind.
                            ImportGeneralReceivedMessages(importedDetails, generalSentMessageElement);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds every GeneralReceivedMessage under a sent message. SentMessageID comes from each
        /// receipt's MessageID element, and InsertGeneralReceivedMessagesIntoDB matches that value
        /// against the sent messages' IDs.
        /// </summary>
        static void ImportGeneralReceivedMessages(ImportedDetails importedDetails, XElement generalSentMessageElement)
        {
            XElement generalReceivedMessagesElement = generalSentMessageElement.Element("GeneralReceivedMessages");

            if (generalReceivedMessagesElement != null)
            {
                // Get the GeneralReceivedMessage elements
                IEnumerable<XElement> generalReceivedMessageElements = generalReceivedMessagesElement.Elements("GeneralReceivedMessage");

                if (generalReceivedMessageElements != null)
                {
                    foreach (XElement generalReceivedMessageElement in generalReceivedMessageElements)
                    {
                        int iReceivedMessageID = Convert.ToInt32(generalReceivedMessageElement.Attribute("ID").Value);
                        int iReceiverUserID = Convert.ToInt32(generalReceivedMessageElement.Element("ReceiverID").Value);
                        int iSentMessageID = Convert.ToInt32(generalReceivedMessageElement.Element("MessageID").Value);
                        bool bMessageReceived = Convert.ToBoolean(generalReceivedMessageElement.Element("MessageReceived").Value);
                        string sAttachmentDownloadPath = generalReceivedMessageElement.Element("AttachmentDownloadedPath").Value;

                        cPostGresDatabase.GeneralReceivedMessageDetails generalReceivedDetails = new cPostGresDatabase.GeneralReceivedMessageDetails
                        {
                            ReceivedMessageID = iReceivedMessageID,
                            ReceiverID = iReceiverUserID,
                            SentMessageID = iSentMessageID,
                            MessageReceived = bMessageReceived,
                            AttachmentDownloadedPath = sAttachmentDownloadPath
                        };

                        importedDetails.importedGeneralReceivedMessages.Add(generalReceivedDetails);
                    }
                }
            }
        }

        /// <summary>
        /// Passes each Users/User of a package to ImportProjectMember with the Package's ID, so
        /// every member row belongs to this project whatever the User element contains.
        /// </summary>
        static void ImportProjectMembers(ImportedDetails importedDetails, XElement packageElement, int iProjectID)
        {
            if (packageElement != null)
            {
                XElement usersElement = packageElement.Element("Users");

                if (usersElement != null)
                {
                    // Get the User elements within the Users element
                    IEnumerable<XElement> userElements = usersElement.Elements("User");

                    if (userElements != null)
                    {
                        foreach (XElement userElement in userElements)
                        {
                            ImportProjectMember(importedDetails, userElement, iProjectID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds one project membership and, if the person is new to this batch, a PENDING user.
        /// Here ViewMessageHistory and ProjectUserRights must be non-empty, unlike in the workspace
        /// member parsing, because both are converted without an emptiness check.
        /// </summary>
        static void ImportProjectMember(ImportedDetails importedDetails, XElement projectMemberElement, int iProjectID)
        {
            if (projectMemberElement != null)
            {
                int iUserID = Convert.ToInt32(projectMemberElement.Attribute("ID").Value);
                string sAssetSettings = projectMemberElement.Element("AssetSettings").Value;
                string sProjectAssetMetadata = projectMemberElement.Element("ProjectAssetMetadata").Value;
                string sProjectSettings = projectMemberElement.Element("ProjectSettings").Value;
                bool bViewMessageHistory = Convert.ToBoolean(projectMemberElement.Element("ViewMessageHistory").Value);
                string sDateAdded = projectMemberElement.Element("DateAdded").Value;
                string sStartDate = projectMemberElement.Element("StartDate").Value;
                string sEndDate = projectMemberElement.Element("EndDate").Value;
                int iProjectUserRights = Convert.ToInt32(projectMemberElement.Element("ProjectUserRights").Value);

                // The thumbnail file is named after the project, not the member, so every member
                // of the same package gets the same bytes from Thumbnails/Packages/<project
                // id>.png, or an empty array when the file is absent.
                byte[] thumbnail = ReadThumbnailFromFile("Packages", iProjectID, 0, importedDetails);
                string sAssetMetadata = projectMemberElement.Element("AssetMetadata").Value;
                string sFullAssetMetadata = projectMemberElement.Element("FullAssetMetadata").Value;

                if (importedDetails.importedUsers.Find(x => x.UserID == iUserID) == null)
                {
                    bool bSuperUser = Convert.ToBoolean(projectMemberElement.Element("SuperUser").Value);
                    int iStatusID = (int)UserStatus.PENDING;
                    string sName = projectMemberElement.Element("Name").Value;
                    string sLogin = projectMemberElement.Element("Login").Value;
                    string sFirstName = projectMemberElement.Element("FirstName").Value;
                    string sLastName = projectMemberElement.Element("LastName").Value;
                    string sCompany = projectMemberElement.Element("Company").Value;
                    string sDiallingCode = projectMemberElement.Element("DiallingCode").Value;
                    string sTelephoneNumber = projectMemberElement.Element("TelephoneNumber").Value;
                    string sExtension = projectMemberElement.Element("Extension").Value;
                    string sCountry = projectMemberElement.Element("Country").Value;
                    string sLicense = projectMemberElement.Element("License").Value;
                    int iLicenseType = Convert.ToInt32(projectMemberElement.Element("LicenseType").Value);
                    int iUserRights = Convert.ToInt32(projectMemberElement.Element("UserRights").Value);

                    cPostGresDatabase.UserDetails userDetails = new cPostGresDatabase.UserDetails
                    {
                        UserID = iUserID,
                        SuperUser = bSuperUser,
                        StatusID = iStatusID,
                        Name = sName,
                        Login = sLogin,
                        FirstName = sFirstName,
                        LastName = sLastName,
                        Company = sCompany,
                        DiallingCode = sDiallingCode,
                        TelephoneNumber = sTelephoneNumber,
                        Extension = sExtension,
                        Country = sCountry,
                        License = sLicense,
                        LicenseType = iLicenseType,
                        UserRights = iUserRights
                    };

                    importedDetails.importedUsers.Add(userDetails);
                }

                cPostGresDatabase.ProjectMemberDetails memberDetails = new cPostGresDatabase.ProjectMemberDetails
                {
                    ProjectID = iProjectID,
                    MemberID = iUserID,
                    AssetSettings = sAssetSettings,
                    ProjectAssetMetadata = sProjectAssetMetadata,
                    ProjectSettings = sProjectSettings,
                    ViewMessageHistory = bViewMessageHistory,
                    DateAdded = sDateAdded,
                    StartDate = sStartDate,
                    EndDate = sEndDate,
                    ProjectUserRights = iProjectUserRights,
                    Thumbnail = thumbnail,
                    AssetMetadata = sAssetMetadata,
                    FullAssetMetadata = sFullAssetMetadata
                };

                importedDetails.importedProjectMembers.Add(memberDetails);
            }
        }

        /// <summary>
        /// Reads each Annotations/Annotation of a package. Frame, timecode and time ranges accept
        /// either a single value or a start/end pair. An end falls back to the start, and a missing
        /// start leaves -1 for frames or null for text. Messages and shapes follow after the
        /// annotation row is added.
        /// </summary>
        static void ImportAnnotations(ImportedDetails importedDetails, XElement packageElement)
        {
            if (packageElement != null)
            {
                XElement annotationsElement = packageElement.Element("Annotations");

                if (annotationsElement != null)
                {
                    // Get the Annotation elements
                    IEnumerable<XElement> annotationElements = annotationsElement.Elements("Annotation");

                    if (annotationElements != null)
                    {
                        foreach (XElement annotationElement in annotationElements)
                        {
                            int iAnnotationID = Convert.ToInt32(annotationElement.Attribute("ID").Value);
                            int iProjectID = Convert.ToInt32(annotationElement.Element("ProjectID").Value);
                            // -1 marks an annotation with no text in either FrameNumber or
                            // FrameNumberStart.
                            int iFrameNumber = -1;
                            int iFrameNumberEnd = -1;

                            // FrameNumber takes precedence over FrameNumberStart; an empty element
                            // is treated like a missing one.
                            if (annotationElement.Element("FrameNumber") != null && !String.IsNullOrEmpty(annotationElement.Element("FrameNumber").Value))
                            {
                                iFrameNumber = Convert.ToInt32(annotationElement.Element("FrameNumber").Value);
                            }
                            else
                            {
                                if (annotationElement.Element("FrameNumberStart") != null && !String.IsNullOrEmpty(annotationElement.Element("FrameNumberStart").Value))
                                {
                                    iFrameNumber = Convert.ToInt32(annotationElement.Element("FrameNumberStart").Value);
                                }
                            }

                            if (annotationElement.Element("FrameNumberEnd") != null && !String.IsNullOrEmpty(annotationElement.Element("FrameNumberEnd").Value))
                            {
                                iFrameNumberEnd = Convert.ToInt32(annotationElement.Element("FrameNumberEnd").Value);
                            }
                            else
                            {
                                // Example: FrameNumberStart 120 with no FrameNumberEnd gives a
                                // range of 120 to 120; with no frame at all, both stay -1.
                                iFrameNumberEnd = iFrameNumber;
                            }

                            string sTimecode = null;
                            string sTimecodeEnd = null;

                            if (annotationElement.Element("Timecode") != null && !String.IsNullOrEmpty(annotationElement.Element("Timecode").Value))
                            {
                                sTimecode = annotationElement.Element("Timecode").Value;
                            }
                            else
                            {
                                if (annotationElement.Element("TimecodeStart") != null && !String.IsNullOrEmpty(annotationElement.Element("TimecodeStart").Value))
                                {
                                    sTimecode = annotationElement.Element("TimecodeStart").Value;
                                }
                            }

                            if (annotationElement.Element("TimecodeEnd") != null && !String.IsNullOrEmpty(annotationElement.Element("TimecodeEnd").Value))
                            {
                                sTimecodeEnd = annotationElement.Element("TimecodeEnd").Value;
                            }
                            else
                            {
                                // As with frames, a lone Timecode or TimecodeStart becomes a
                                // zero-length range whose end equals its start.
                                sTimecodeEnd = sTimecode;
                            }

                            string sTime = null;
                            string sTimeEnd = null;

                            // Unlike frames and timecodes, Time has no single-value element; only
                            // TimeStart is read, and TimeEnd falls back to it.
                            if (annotationElement.Element("TimeStart") != null && !String.IsNullOrEmpty(annotationElement.Element("TimeStart").Value))
                            {
                                sTime = annotationElement.Element("TimeStart").Value;
                            }
                           
                            if (annotationElement.Element("TimeEnd") != null && !String.IsNullOrEmpty(annotationElement.Element("TimeEnd").Value))
                            {
                                sTimeEnd = annotationElement.Element("TimeEnd").Value;
                            }
                            else
                            {
                                sTimeEnd = sTime;
                            }

                            
                            string sUsername = annotationElement.Element("UserName").Value;
                            string sColour = annotationElement.Element("Colour").Value;
                            string sTimeStamp = annotationElement.Element("TimeStamp").Value;
                            string sAnnotationText = annotationElement.Element("AnnotationText").Value;
                            // Priority must be numeric; an empty element throws.
                            int iPriority = Convert.ToInt32(annotationElement.Element("Priority").Value);
                            string sCTC = annotationElement.Element("CTC").Value;
                            // STANDARD is used only when there is no Type element; an empty Type
                            // element throws at the conversion.
                            cPostGresDatabase.ANN_TYPE iType = cPostGresDatabase.ANN_TYPE.STANDARD;

                            if (annotationElement.Element("Type") != null)
                            {
                                iType = (cPostGresDatabase.ANN_TYPE)Convert.ToInt32(annotationElement.Element("Type").Value);
                            }
                            string sSegmentData = null;

                            // A present but empty SegmentData element yields an empty string, not
                            // null, unlike SegmentDataList on projects.
                            if (annotationElement.Element("SegmentData") != null)
                            {
                                sSegmentData = annotationElement.Element("SegmentData").Value;
                            }

                            cPostGresDatabase.AnnotationDetails annotationDetails = new cPostGresDatabase.AnnotationDetails
                            {
                                AnnotationID = iAnnotationID,
                                ProjectID = iProjectID,
                                FrameNumber = iFrameNumber,
                                FrameNumberEnd = iFrameNumberEnd,
                                Username = sUsername,
                                Colour = sColour,
                                TimeStamp = sTimeStamp,
                                AnnotationText = sAnnotationText,
                                Priority = iPriority,
                                CTC = sCTC,
                                Timecode = sTimecode,
                                TimecodeEnd = sTimecodeEnd,
                                Time = sTime,
                                TimeEnd = sTimeEnd,
                                Type = iType,
                                SegmentData = sSegmentData
                            };

                            importedDetails.importedAnnotations.Add(annotationDetails);

                            ImportAnnotationMessages(importedDetails, annotationElement);
                            ImportAnnotationShapes(importedDetails, annotationElement);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds each AnnotationShape of an annotation. A shape's AnnotationID is read from its own
        /// element, and InsertAnnotationShapesIntoDB matches that value against annotation IDs.
        /// </summary>
        static void ImportAnnotationShapes(ImportedDetails importedDetails, XElement annotationElement)
        {
            if (annotationElement != null)
            {
                XElement annotationShapesElement = annotationElement.Element("AnnotationShapes");

                if (annotationShapesElement != null)
                {
                    // Get the AnnotationShape elements
                    IEnumerable<XElement> annotationShapeElements = annotationShapesElement.Elements("AnnotationShape");

                    if (annotationShapeElements != null)
                    {
                        foreach (XElement annotationShapeElement in annotationShapeElements)
                        {
                            int iShapeID = Convert.ToInt32(annotationShapeElement.Attribute("ID").Value);
                            int iAnnotationID = Convert.ToInt32(annotationShapeElement.Element("AnnotationID").Value);
                            string sColour = annotationShapeElement.Element("Colour").Value;
                            int iShape = Convert.ToInt32(annotationShapeElement.Element("Shape").Value);
                            string sAnnotationShapeText = annotationShapeElement.Element("AnnotationShapeText").Value;
                            int iLineType = Convert.ToInt32(annotationShapeElement.Element("LineType").Value);
                            int iLineThickness = Convert.ToInt32(annotationShapeElement.Element("LineThickness").Value);
                            string sFontName = annotationShapeElement.Element("FontName").Value;
                            int iFontSize = Convert.ToInt32(annotationShapeElement.Element("FontSize").Value);
                            double dXpos = Convert.ToDouble(annotationShapeElement.Element("Xpos").Value);
                            double dYpos = Convert.ToDouble(annotationShapeElement.Element("Ypos").Value);
                            double dWidth = Convert.ToDouble(annotationShapeElement.Element("Width").Value);
                            double dLength = Convert.ToDouble(annotationShapeElement.Element("Length").Value);

                            double dOriginalHeight = 0;
                            // OriginalHeight is optional and defaults to 0; an element that is
                            // present but empty throws.
                            if (annotationShapeElement.Element("OriginalHeight") != null)
                            {
                                dOriginalHeight = Convert.ToDouble(annotationShapeElement.Element("OriginalHeight").Value);
                            }

                            cPostGresDatabase.AnnotationShapeDetails shapeDetails = new cPostGresDatabase.AnnotationShapeDetails
                            {
                                ShapeID = iShapeID,
                                AnnotationID = iAnnotationID,
                                Colour = sColour,
                                Shape = iShape,
                                AnnotationShapeText = sAnnotationShapeText,
                                LineType = iLineType,
                                LineThickness = iLineThickness,
                                FontName = sFontName,
                                FontSize = iFontSize,
                                Xpos = dXpos,
                                Ypos = dYpos,
                                Width = dWidth,
                                Length = dLength,
                                OriginalHeight = dOriginalHeight
                            };

                            importedDetails.importedAnnotationShapes.Add(shapeDetails);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Builds &lt;folder of the XML file&gt;/Thumbnails/&lt;sSubdir&gt;/&lt;id&gt;.png and
        /// returns its bytes. Example: for exports/data.xml, "Packages" and 42, it reads
        /// exports/Thumbnails/Packages/42.png. A missing file and any read error both return an
        /// empty array, never null, so callers cannot tell the two apart.
        /// </summary>
        static byte[] ReadThumbnailFromFile(string sSubdir, int iSentMessageID, int iAttachmentType, ImportedDetails importedDetails)
        {
            string sFolder = Path.Combine(Path.GetDirectoryName(importedDetails.Filename), "Thumbnails", sSubdir);
            string sFilename = Path.Combine( sFolder, iSentMessageID.ToString() + ".png");

            try
            {
                if (File.Exists(sFilename))
                {
                    return File.ReadAllBytes(sFilename);
                }
                else
                {
                    return new byte[0];
                }
            }
            catch(Exception)
            {
                return new byte[0];
            }
        }
        /// <summary>
        /// Reads each AnnotationMessages/AnnotationSentMessage of an annotation, with the same
        /// rules for system senders, Base64 attachments and thumbnails as ImportGeneralMessages,
        /// using Thumbnails/AnnotationMessages. Each kept message then has its receipts parsed.
        /// </summary>
        static void ImportAnnotationMessages(ImportedDetails importedDetails, XElement annotationElement)
        {
            if (annotationElement != null)
            {
                XElement annotationMessagesElement = annotationElement.Element("AnnotationMessages");

                if (annotationMessagesElement != null)
                {
                    // Get the AnnotationSentMessage elements
                    IEnumerable<XElement> annotationSentMessageElements = annotationMessagesElement.Elements("AnnotationSentMessage");

                    if (annotationSentMessageElements != null)
                    {
                        foreach (XElement annotationSentMessageElement in annotationSentMessageElements)
                        {
                            // The annotation ID comes from the enclosing Annotation's ID
                            // attribute, so a message always links to the annotation it is nested
                            // in.
                            int iAnnotationID = Convert.ToInt32(annotationElement.Attribute("ID").Value);
                            int iMessageID = Convert.ToInt32(annotationSentMessageElement.Attribute("ID").Value);
                            int iStatusID = Convert.ToInt32(annotationSentMessageElement.Element("StatusID").Value);
                            string sMessageText = annotationSentMessageElement.Element("MessageText").Value;
                            int iSenderUserID;
                            
                            // Same case- and space-insensitive test as for general messages; with
                            // no known System user the message and its receipts are skipped.
                            if (annotationSentMessageElement.Element("SenderID").Value.ToLower().Trim() == "system")
                            {
                                if (m_iSystemUserID == null)
                                {
                                    continue;
                                }

                                iSenderUserID = (int)m_iSystemUserID;
                            }
                            else
                            {
                                iSenderUserID = Convert.ToInt32(annotationSentMessageElement.Element("SenderID").Value);
                            }

                            string sSentTime = annotationSentMessageElement.Element("SentTime").Value;

                            int iAttachmentType = Convert.ToInt32(annotationSentMessageElement.Element("AttachmentType").Value);
                            // Parse the Base64 encoded string to get the attachment as a byte array
                            byte[] attachment = Convert.FromBase64String(annotationSentMessageElement.Element("Attachment").Value);
                            string sProperties = annotationSentMessageElement.Element("AttachmentProperties").Value;
                            byte[] attachmentThumbnail = null;

                            // The filename is read before the thumbnail is needed; an empty one
                            // gives no thumbnail and is stored as null.
                            string sFilename = annotationSentMessageElement.Element("Filename").Value;
                            if (!string.IsNullOrEmpty(sFilename))
                            {
                                // read the thumbnail
                                attachmentThumbnail = ReadThumbnailFromFile("AnnotationMessages", iMessageID, iAttachmentType, importedDetails);

                                if (iAttachmentType == (int)cPostGresDatabase.ATTACHMENT_TYPE.IMAGE_FILE)
                                {
                                    // it's no longer an image file as a thumbnail was created, so change the attachment type to image
                                    iAttachmentType = (int)cPostGresDatabase.ATTACHMENT_TYPE.IMAGE;
                                }
                            }
                            string sFolderLocation = annotationSentMessageElement.Element("FolderLocation").Value;
                            string sAttachmentDownloadPath = annotationSentMessageElement.Element("AttachmentDownloadedPath").Value;

                            cPostGresDatabase.MessageDetails messageDetails = new cPostGresDatabase.MessageDetails
                            {
                                MessageID = iMessageID,
                                AnnotationID = iAnnotationID,
                                Status = iStatusID,
                                MessageText = sMessageText,
                                SenderID = iSenderUserID,
                                SentTime = sSentTime,
                                AttachmentType = iAttachmentType,
                                Attachment = attachment,
                                Filename = (String.IsNullOrEmpty(sFilename) ? null : sFilename),
                                AttachmentProperties = sProperties,
                                AttachmentThumbnail = attachmentThumbnail,
                                FolderLocation = sFolderLocation,
                                AttachmentDownloadedPath = sAttachmentDownloadPath
                            };

                            importedDetails.importedAnnotationMessages.Add(messageDetails);

                            ImportAnnotationReceivedMessages(importedDetails, annotationSentMessageElement);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds every AnnotationReceivedMessage under a sent annotation message. SentMessageID
        /// comes from each receipt's MessageID element and is matched against annotation message
        /// IDs at insert time.
        /// </summary>
        static void ImportAnnotationReceivedMessages(ImportedDetails importedDetails, XElement annotationSentMessageElement)
        {
            XElement annotationReceivedMessagesElement = annotationSentMessageElement.Element("AnnotationReceivedMessages");

            if (annotationReceivedMessagesElement != null)
            {
                // Get the AnnotationReceivedMessage elements
                IEnumerable<XElement> annotationReceivedMessageElements = annotationReceivedMessagesElement.Elements("AnnotationReceivedMessage");

                if (annotationReceivedMessageElements != null)
                {
                    foreach (XElement annotationReceivedMessageElement in annotationReceivedMessageElements)
                    {
                        int iReceivedMessageID = Convert.ToInt32(annotationReceivedMessageElement.Attribute("ID").Value);
                        int iReceiverUserID = Convert.ToInt32(annotationReceivedMessageElement.Element("ReceiverID").Value);
                        int iSentMessageID = Convert.ToInt32(annotationReceivedMessageElement.Element("MessageID").Value);
                        bool bMessageReceived = Convert.ToBoolean(annotationReceivedMessageElement.Element("MessageReceived").Value);
                        string sAttachmentDownloadPath = annotationReceivedMessageElement.Element("AttachmentDownloadedPath").Value;

                        cPostGresDatabase.ReceivedMessageDetails messageDetails = new cPostGresDatabase.ReceivedMessageDetails
                        {
                            ReceivedMessageID = iReceivedMessageID,
                            ReceiverID = iReceiverUserID,
                            SentMessageID = iSentMessageID,
                            MessageReceived = bMessageReceived,
                            AttachmentDownloadedPath = sAttachmentDownloadPath
                        };

                        importedDetails.importedAnnotationReceivedMessages.Add(messageDetails);
                    }
                }
            }
        }

        /// <summary>
        /// Resolves every collected user to a database id stored in NewUserID. It looks up existing
        /// accounts by login, inserts the missing ones, and looks all of them up again. Each later
        /// Insert step maps original user IDs through this list, so this step must run first.
        /// </summary>
        static void InsertUsersIntoDB(ImportedDetails importedDetails, cPostGresDatabase db)
        {
            // First, get the user ids for the users by email
            List<string> lUserEmails = new List<string>();

            int iNumImportedUsers = importedDetails.importedUsers.Count;

            for (int i = 0; i < iNumImportedUsers; i++)
            {
                // Logins are normalised to trimmed lower case for the lookup; a null Login throws
                // here.
                lUserEmails.Add(importedDetails.importedUsers[i].Login.Trim().ToLower());
            }

            DataTable dtUserIDs = db.Users_GetUserIDs(lUserEmails);

            if (dtUserIDs != null)
            {
                int iNumUsers = dtUserIDs.Rows.Count;
                for (int i = 0; i < iNumUsers; i++)
                {
                    // find the imported user
                    cPostGresDatabase.UserDetails user = importedDetails.importedUsers.Find(x => x.Login.ToLower().Trim() == dtUserIDs.Rows[i]["login"].ToString().ToLower().Trim());
                    if (user != null)
                    {
                        // set its id from the database
                        user.NewUserID = Convert.ToInt32(dtUserIDs.Rows[i]["user_id"]);
                    }
                }
            }

            // Called after the first pass, so existing accounts already have NewUserID; which
            // users count as existing is decided inside Users_InsertUsersIfNotExists.
            db.Users_InsertUsersIfNotExists(importedDetails.importedUsers);

            // The second lookup covers users the insert just created, and it overwrites any
            // NewUserID from the first pass with the value now stored in the database.
            dtUserIDs = db.Users_GetUserIDs(importedDetails.importedUsers);

            if (dtUserIDs != null)
            {
                int iNumUsers = dtUserIDs.Rows.Count;
                for (int i = 0; i < iNumUsers; i++)
                {
                    // find the imported user
                    cPostGresDatabase.UserDetails user = importedDetails.importedUsers.Find(x => x.Login.ToLower().Trim() == dtUserIDs.Rows[i]["login"].ToString().ToLower().Trim());
                    if (user != null)
                    {
                        // set its id from the database
                        user.NewUserID = Convert.ToInt32(dtUserIDs.Rows[i]["user_id"]);
                    }
                }
            }
        }

        /// <summary>
        /// Sets each template's NewUserID from its owner, inserts the templates, then reads back
        /// the new ids. The returned rows are assigned by position, so the i-th row must describe
        /// the i-th template in the list; if fewer rows come back, the later templates get no new
        /// id.
        /// </summary>
        static void InsertMetadataTemplatesIntoDB(ImportedDetails importedDetails, cPostGresDatabase db)
        {
            int iNumMetadaTemplates = importedDetails.importedMetadataTemplates.Count;

            // Populate the Imported User ID
            for (int i = 0; i < iNumMetadaTemplates; i++)
            {
                // An owner that was not collected in this batch leaves the template's NewUserID
                // unassigned.
                cPostGresDatabase.UserDetails user = importedDetails.importedUsers.Find(x => x.UserID == importedDetails.importedMetadataTemplates[i].UserID);
                if (user != null)
                {
                    importedDetails.importedMetadataTemplates[i].NewUserID = user.NewUserID;
                }
            }

            DataTable dt = db.MetadataTemplates_InsertMetadataTemplates(importedDetails.importedMetadataTemplates);

            if (dt != null)
            {
                iNumMetadaTemplates = dt.Rows.Count;

                for (int i = 0; i < iNumMetadaTemplates; i++)
                {
                    importedDetails.importedMetadataTemplates[i].NewMetadataTemplateID = Convert.ToInt32(dt.Rows[i]["id"]);
                }
            }
        }

        /// <summary>
        /// Maps each workspace's creator and template to their new ids, inserts the workspaces, and
        /// stores the returned workspace_id values by position. Users and templates must already
        /// have been inserted, which InsertDataIntoDB's order ensures.
        /// </summary>
        static void InsertWorkspacesIntoDB(ImportedDetails importedDetails, cPostGresDatabase db)
        {
            // Update imported workspaces with new user ids for workspace creator
            int iNumWorkspaces = importedDetails.importedWorkspaces.Count;

            for (int i = 0; i < iNumWorkspaces; i++)
            {
                cPostGresDatabase.UserDetails user = importedDetails.importedUsers.Find(x => x.UserID == importedDetails.importedWorkspaces[i].Creator);
                if (user != null)
                {
                    importedDetails.importedWorkspaces[i].NewCreator = user.NewUserID;
                }
                // MetadataTemplateID is nullable. A workspace with null matches no template,
                // because comparing null with an int yields false.
                cPostGresDatabase.MetadataTemplateDetails metadaTemplate = importedDetails.importedMetadataTemplates.Find(x => x.MetadataTemplateID == importedDetails.importedWorkspaces[i].MetadataTemplateID);
                if (metadaTemplate != null)
                {
                    importedDetails.importedWorkspaces[i].NewMetadataTemplateID = metadaTemplate.NewMetadataTemplateID;
                }
            }

            DataTable dt = db.Workspace_InsertWorkspaces(importedDetails.importedWorkspaces);

            if (dt != null)
            {
                iNumWorkspaces = dt.Rows.Count;

                // Update new ids of inserted workspaces
                for (int i = 0; i < iNumWorkspaces; i++)
                {
                    // As with templates, the i-th returned row is taken as the new id of the i-th
                    // workspace, so the insert must return rows in list order.
                    importedDetails.importedWorkspaces[i].NewWorkspaceID = Convert.ToInt32(dt.Rows[i]["workspace_id"]);
                }
            }
        }

        /// <summary>
        /// Maps each project's workspace and user to their new ids, inserts the projects, and
        /// stores the returned project_id values by position for the members, messages and
        /// annotations inserted after it.
        /// </summary>
        static void InsertProjectsIntoDB(ImportedDetails importedDetails, cPostGresDatabase db)
        {
            int iNumProjects = importedDetails.importedProjects.Count;

            for (int i = 0; i < iNumProjects; i++)
            {
                // A project whose WorkspaceID matches no workspace in this batch keeps no
                // NewWorkspaceID.
                cPostGresDatabase.WorkspaceDetails workspace = importedDetails.importedWorkspaces.Find(x => x.WorkspaceID == importedDetails.importedProjects[i].WorkspaceID);
                if (workspace != null)
                {
                    importedDetails.importedProjects[i].NewWorkspaceID = workspace.NewWorkspaceID;
                }

                cPostGresDatabase.UserDetails user = importedDetails.importedUsers.Find(x => x.UserID == importedDetails.importedProjects[i].UserID);
                if (user != null)
                {
                    importedDetails.importedProjects[i].NewUserID = user.NewUserID;
                }
            }

            DataTable dt = db.Projects_InsertProjects(importedDetails.importedProjects);

            if (dt != null)
            {
                iNumProjects = dt.Rows.Count;

                // Update new ids of inserted projects
                for (int i = 0; i < iNumProjects; i++)
                {
                    importedDetails.importedProjects[i].NewProjectID = Convert.ToInt32(dt.Rows[i]["project_id"]);
                }
            }
        }

        /// <summary>
        /// Maps each project membership to its new project and user ids and inserts them. No ids
        /// are read back, because nothing later in the batch refers to project memberships.
        /// </summary>
        static void InsertProjectMembersIntoDB(ImportedDetails importedDetails, cPostGresDatabase db)
        {
            int iNumProjectMembers = importedDetails.importedProjectMembers.Count;

            for (int i = 0; i < iNumProjectMembers; i++)
            {
                cPostGresDatabase.ProjectDetails project = importedDetails.importedProjects.Find(x => x.ProjectID == importedDetails.importedProjectMembers[i].ProjectID);
                if (project != null)
                {
                    importedDetails.importedProjectMembers[i].NewProjectID = project.NewProjectID;
                }

                cPostGresDatabase.UserDetails user = importedDetails.importedUsers.Find(x => x.UserID == importedDetails.importedProjectMembers[i].MemberID);
                if (user != null)
                {
                    importedDetails.importedProjectMembers[i].NewMemberID = user.NewUserID;
                }
            }

            db.ProjectMembers_InsertProjectMembers(importedDetails.importedProjectMembers);
        }

        /// <summary>
        /// Maps each workspace membership to its new workspace and user ids and inserts them. The
        /// same list is then passed to Workspaces_InsertWorkspaceParents after the members exist.
        /// </summary>
        static void InsertworkspaceMembersIntoDB(ImportedDetails importedDetails, cPostGresDatabase db)
        {
            int iNumMembers = importedDetails.importedWorkspaceMembers.Count;

            for (int i = 0; i < iNumMembers; i++)
            {
                cPostGresDatabase.WorkspaceDetails workspace = importedDetails.importedWorkspaces.Find(x => x.WorkspaceID == importedDetails.importedWorkspaceMembers[i].WorkspaceID);
                if (workspace != null)
                {
                    importedDetails.importedWorkspaceMembers[i].NewWorkspaceID = workspace.NewWorkspaceID;
                }

                cPostGresDatabase.UserDetails user = importedDetails.importedUsers.Find(x => x.UserID == importedDetails.importedWorkspaceMembers[i].MemberID);
                if (user != null)
                {
                    importedDetails.importedWorkspaceMembers[i].NewMemberID = user.NewUserID;
                }
            }
            
            db.Workspaces_InsertWorkspaceMembers(importedDetails.importedWorkspaceMembers);

            db.Workspaces_InsertWorkspaceParents(importedDetails.importedWorkspaceMembers, -1);
        }

        /// <summary>
        /// Maps each general message to its new project and sender, inserts the messages, and
        /// stores the returned message_id values by position so the receipts can point at them.
        /// </summary>
        static void InsertGeneralMessagesIntoDB(ImportedDetails importedDetails, cPostGresDatabase db)
        {
            int iNumGeneralMessages = importedDetails.importedGeneralMessages.Count;

            for (int i = 0; i < iNumGeneralMessages; i++)
            {
                cPostGresDatabase.ProjectDetails project = importedDetails.importedProjects.Find(x => x.ProjectID == importedDetails.importedGeneralMessages[i].ProjectID);
                if (project != null)
                {
                    importedDetails.importedGeneralMessages[i].NewProjectID = project.NewProjectID;
                }

                cPostGresDatabase.UserDetails sender = importedDetails.importedUsers.Find(x => x.UserID == importedDetails.importedGeneralMessages[i].SenderID);
                if (sender != null)
                {
                    importedDetails.importedGeneralMessages[i].NewSenderID = sender.NewUserID;
                }
                else if (m_iSystemUserID != null)
                {
                    if (importedDetails.importedGeneralMessages[i].SenderID == m_iSystemUserID)
                    {
                        importedDetails.importedGeneralMessages[i].NewSenderID = (int)m_iSystemUserID;
                    }
                }
            }

            DataTable dtGeneralMessages = db.GeneralMessages_InsertGeneralMessages(importedDetails.importedGeneralMessages);

            if (dtGeneralMessages != null)
            {
                iNumGeneralMessages = dtGeneralMessages.Rows.Count;

                for (int i = 0; i < iNumGeneralMessages; i++)
                {
                    importedDetails.importedGeneralMessages[i].NewMessageID = Convert.ToInt32(dtGeneralMessages.Rows[i]["message_id"]);
                }
            }
        }

        /// <summary>
        /// Maps each general receipt to its new sent message and receiver, and drops receipts whose
        /// receiver cannot be resolved. The loop runs backwards so that RemoveAt does not shift
        /// receipts not yet visited. Example: with 3 receipts, removing index 2 and then index 0
        /// leaves the middle one intact.
        /// </summary>
        static void InsertGeneralReceivedMessagesIntoDB(ImportedDetails importedDetails, cPostGresDatabase db)
        {
            int iNumGeneralReceivedMessages = importedDetails.importedGeneralReceivedMessages.Count;

            for (int i = iNumGeneralReceivedMessages - 1; i >= 0; i--)
            {
                // A receipt whose message was skipped during parsing finds no message here, so it
                // keeps no NewSentMessageID.
                cPostGresDatabase.GeneralMessageDetails message = importedDetails.importedGeneralMessages.Find(x => x.MessageID == importedDetails.importedGeneralReceivedMessages[i].SentMessageID);

                if (message != null)
                {
                    importedDetails.importedGeneralReceivedMessages[i].NewSentMessageID = message.NewMessageID;
                }

                cPostGresDatabase.UserDetails user = importedDetails.importedUsers.Find(x => x.UserID == importedDetails.importedGeneralReceivedMessages[i].ReceiverID);
                if (user != null)
                {
                    importedDetails.importedGeneralReceivedMessages[i].NewReceiverID = user.NewUserID;
                }
                else
                {
                    if (m_iSystemUserID != null)
                    {
                        if (importedDetails.importedGeneralReceivedMessages[i].ReceiverID == m_iSystemUserID)
                        {
                            importedDetails.importedGeneralReceivedMessages[i].NewReceiverID = (int)m_iSystemUserID;
                        }
                        else
                        {
                            // No user to attach the received message to, so just remove it from the list
                            importedDetails.importedGeneralReceivedMessages.RemoveAt(i);
                        }
                    }
                    else
                    {
                        // No user to attach the received message to, so just remove it from the list
                        importedDetails.importedGeneralReceivedMessages.RemoveAt(i);
                    }
                }
            }

            // Receives the list after removals, so only receipts with a resolved receiver are
            // written.
            db.GeneralReceivedMessages_InsertGeneralReceivedMessages(importedDetails.importedGeneralReceivedMessages);
        }

        /// <summary>
        /// Maps each annotation to its new project id, inserts the annotations, and stores the
        /// returned annotation_id values by position for the shapes and messages written after it.
        /// </summary>
        static void InsertAnnotationsIntoDB(ImportedDetails importedDetails, cPostGresDatabase db)
        {
            int iNumAnnotations = importedDetails.importedAnnotations.Count;

            // Populate the Imported Project ID
            for (int i = 0; i < iNumAnnotations; i++)
            {
                cPostGresDatabase.ProjectDetails project = importedDetails.importedProjects.Find(x => x.ProjectID == importedDetails.importedAnnotations[i].ProjectID);
                if (project != null)
                {
                    importedDetails.importedAnnotations[i].NewProjectID = project.NewProjectID;
                }
            }

            DataTable dt = db.Annotations_InsertAnnotations(importedDetails.importedAnnotations);

            if (dt != null)
            {
                iNumAnnotations = dt.Rows.Count;

                for (int i = 0; i < iNumAnnotations; i++)
                {
                    importedDetails.importedAnnotations[i].NewAnnotationID = Convert.ToInt32(dt.Rows[i]["annotation_id"]);
                }
            }
        }

        /// <summary>
        /// Gives each shape the new id of the annotation it belongs to and inserts them. No ids are
        /// read back, because nothing later refers to shapes.
        /// </summary>
        static void InsertAnnotationShapesIntoDB(ImportedDetails importedDetails, cPostGresDatabase db)
        {
            int iNumShapes = importedDetails.importedAnnotationShapes.Count;

            for (int i = 0; i < iNumShapes; i++)
            {
                // Update the imported shape with the new Annotation ID
                cPostGresDatabase.AnnotationDetails ann = importedDetails.importedAnnotations.Find(x => x.AnnotationID == importedDetails.importedAnnotationShapes[i].AnnotationID);
                if (ann != null)
                {
                    importedDetails.importedAnnotationShapes[i].NewAnnotationID = ann.NewAnnotationID;
                }
            }

            db.Annotations_InsertAnnotationShapes(importedDetails.importedAnnotationShapes);
        }

        /// <summary>
        /// Maps each annotation message to its new annotation and sender, with the same System user
        /// fallback as general messages, inserts the messages, and stores the returned message_id
        /// values by position for the receipts.
        /// </summary>
        static void InsertAnnotationMessagesIntoDB(ImportedDetails importedDetails, cPostGresDatabase db)
        {
            int iNumAnnotationMessages = importedDetails.importedAnnotationMessages.Count;

            for (int i = 0; i < iNumAnnotationMessages; i++)
            {
                // Update the imported message with the new Annotation ID
                cPostGresDatabase.AnnotationDetails ann = importedDetails.importedAnnotations.Find(x => x.AnnotationID == importedDetails.importedAnnotationMessages[i].AnnotationID);

                if (ann != null)
                {
                    importedDetails.importedAnnotationMessages[i].NewAnnotationID = ann.NewAnnotationID;
                }

                cPostGresDatabase.UserDetails sender = importedDetails.importedUsers.Find(x => x.UserID == importedDetails.importedAnnotationMessages[i].SenderID);

                if (sender != null)
                {
                    importedDetails.importedAnnotationMessages[i].NewSenderID = sender.NewUserID;
                }
                else if (m_iSystemUserID != null)
                {
                    if (importedDetails.importedAnnotationMessages[i].SenderID == m_iSystemUserID)
                    {
                        importedDetails.importedAnnotationMessages[i].NewSenderID = (int)m_iSystemUserID;
                    }
                }
            }

            DataTable dtMessages = db.Messages_InsertMessages(importedDetails.importedAnnotationMessages);

            if (dtMessages != null)
            {
                iNumAnnotationMessages = dtMessages.Rows.Count;

                for (int i = 0; i < iNumAnnotationMessages; i++)
                {
                    importedDetails.importedAnnotationMessages[i].NewMessageID = Convert.ToInt32(dtMessages.Rows[i]["message_id"]);
                }
            }
        }

        /// <summary>
        /// Maps each annotation receipt to its new sent message and receiver, removing receipts
        /// without a resolvable receiver. The loop runs backwards for the same reason as the
        /// general receipts.
        /// </summary>
        static void InsertAnnotationReceivedMessagesIntoDB(ImportedDetails importedDetails, cPostGresDatabase db)
        {
            int iNumAnnotationReceivedMessages = importedDetails.importedAnnotationReceivedMessages.Count;

            for (int i = iNumAnnotationReceivedMessages - 1; i >= 0; i--)
            {
                // Update the imported received message with the new sent message ID
                cPostGresDatabase.MessageDetails message = importedDetails.importedAnnotationMessages.Find(x => x.MessageID == importedDetails.importedAnnotationReceivedMessages[i].SentMessageID);

                if (message != null)
                {
                    importedDetails.importedAnnotationReceivedMessages[i].NewSentMessageID = message.NewMessageID;
                }

                cPostGresDatabase.UserDetails user = importedDetails.importedUsers.Find(x => x.UserID == importedDetails.importedAnnotationReceivedMessages[i].ReceiverID);
                if (user != null)
                {
                    importedDetails.importedAnnotationReceivedMessages[i].NewReceiverID = user.NewUserID;
                }
                else
                {
                    if (m_iSystemUserID != null)
                    {
                        if (importedDetails.importedAnnotationReceivedMessages[i].ReceiverID == m_iSystemUserID)
                        {
                            importedDetails.importedAnnotationReceivedMessages[i].NewReceiverID = (int)m_iSystemUserID;
                        }
                        else
                        {
                            // No user to attach the received message to, so just remove it from the list
                            importedDetails.importedAnnotationReceivedMessages.RemoveAt(i);
                        }
                    }
                    else
                    {
                        // No user to attach the received message to, so just remove it from the list
                        importedDetails.importedAnnotationReceivedMessages.RemoveAt(i);
                    }
                }
            }

            db.ReceivedMessages_InsertReceivedMessages(importedDetails.importedAnnotationReceivedMessages);
        }

        /// <summary>
        /// Divisor for the database half of the progress. Step k reports (50 + (int)(k / 14 * 50))
        /// / pages plus the page offset. With one page, step 1 reports 53, step 12 reports 92, and
        /// the report after Commit (k = 13) reports 96.
        /// </summary>
        public static int iNumDBTasks = 14;

        /// <summary>
        /// Writes one batch inside a single transaction, in dependency order: users, templates,
        /// workspaces, workspace members, projects, project members, general messages and receipts,
        /// annotations, shapes, annotation messages and receipts. Each step reads New* ids set by
        /// the steps before it, so reordering them would leave references unresolved.
        /// </summary>
        static void InsertDataIntoDB(ImportedDetails importedDetails, cPostGresDatabase db, int iNumPages, int iPageNumber, Action<int> displayProgressMethod = null)
        {
            // Every step of the batch runs in this transaction, so a cancel or an exception rolls
            // the batch's steps back together.
            db.BeginTransaction();

            try
            {
                InsertUsersIntoDB(importedDetails, db);
                // Cancel is checked after each step, and the rollback also discards this batch's
                // earlier steps. New* ids already written into importedDetails remain, but the
                // callers do not reuse that object.
                if (CancelImport)
                {
                    db.Rollback();
                    return;
                }
                // Worked example with 3 pages, page 1: (50 + 3) / 3 + 100 / 3 * 1 = 17.67 + 33.33
                // = 51. With one page this step reports 53.
                displayProgressMethod?.Invoke((int)((50 + (int)(1 / (double)iNumDBTasks * 50)) / (double)iNumPages + (100 / (double)iNumPages * iPageNumber)));

                InsertMetadataTemplatesIntoDB(importedDetails, db);
                if (CancelImport)
                {
                    db.Rollback();
                    return;
                }
                displayProgressMethod?.Invoke((int)((50 + (int)(2 / (double)iNumDBTasks * 50)) / (double)iNumPages + (100 / (double)iNumPages * iPageNumber)));

                InsertWorkspacesIntoDB(importedDetails, db);
                if (CancelImport)
                {
                    db.Rollback();
                    return;
                }
                displayProgressMethod?.Invoke((int)((50 + (int)(3 / (double)iNumDBTasks * 50)) / (double)iNumPages + (100 / (double)iNumPages * iPageNumber)));

                InsertworkspaceMembersIntoDB(importedDetails, db);
                if (CancelImport)
                {
                    db.Rollback();
                    return;
                }
                displayProgressMethod?.Invoke((int)((50 + (int)(4 / (double)iNumDBTasks * 50)) / (double)iNumPages + (100 / (double)iNumPages * iPageNumber)));

                InsertProjectsIntoDB(importedDetails, db);
                if (CancelImport)
                {
                    db.Rollback();
                    return;
                }
                displayProgressMethod?.Invoke((int)((50 + (int)(5 / (double)iNumDBTasks * 50)) / (double)iNumPages + (100 / (double)iNumPages * iPageNumber)));

                InsertProjectMembersIntoDB(importedDetails, db);
                if (CancelImport)
                {
                    db.Rollback();
                    return;
                }
                displayProgressMethod?.Invoke((int)((50 + (int)(6 / (double)iNumDBTasks * 50)) / (double)iNumPages + (100 / (double)iNumPages * iPageNumber)));

                InsertGeneralMessagesIntoDB(importedDetails, db);
                if (CancelImport)
                {
                    db.Rollback();
                    return;
                }
                displayProgressMethod?.Invoke((int)((50 + (int)(7 / (double)iNumDBTasks * 50)) / (double)iNumPages + (100 / (double)iNumPages * iPageNumber)));

                InsertGeneralReceivedMessagesIntoDB(importedDetails, db);
                if (CancelImport)
                {
                    db.Rollback();
                    return;
                }
                displayProgressMethod?.Invoke((int)((50 + (int)(8 / (double)iNumDBTasks * 50)) / (double)iNumPages + (100 / (double)iNumPages * iPageNumber)));

                InsertAnnotationsIntoDB(importedDetails, db);
                if (CancelImport)
                {
                    db.Rollback();
                    return;
                }
                displayProgressMethod?.Invoke((int)((50 + (int)(9 / (double)iNumDBTasks * 50)) / (double)iNumPages + (100 / (double)iNumPages * iPageNumber)));

                InsertAnnotationShapesIntoDB(importedDetails, db);
                if (CancelImport)
                {
                    db.Rollback();
                    return;
                }
                displayProgressMethod?.Invoke((int)((50 + (int)(10 / (double)iNumDBTasks * 50)) / (double)iNumPages + (100 / (double)iNumPages * iPageNumber)));

                InsertAnnotationMessagesIntoDB(importedDetails, db);
                if (CancelImport)
                {
                    db.Rollback();
                    return;
                }
                displayProgressMethod?.Invoke((int)((50 + (int)(11 / (double)iNumDBTasks * 50)) / (double)iNumPages + (100 / (double)iNumPages * iPageNumber)));

                InsertAnnotationReceivedMessagesIntoDB(importedDetails, db);
                if (CancelImport)
                {
                    db.Rollback();
                    return;
                }
                displayProgressMethod?.Invoke((int)((50 + (int)(12 / (double)iNumDBTasks * 50)) / (double)iNumPages + (100 / (double)iNumPages * iPageNumber)));

                // The only commit point. Once it runs, this batch stays in the database even if a
                // later page of the paged overload is cancelled or throws.
                db.Commit();
                displayProgressMethod?.Invoke((int)((50 + (int)(13 / (double)iNumDBTasks * 50)) / (double)iNumPages + (100 / (double)iNumPages * iPageNumber)));
            }
            catch (Exception e)
            {
                // Rolls back and rethrows the caught exception to the caller; pages committed
                // earlier by the paged overload are not undone.
                db.Rollback();
                throw e;
            }
        }

        /// <summary>
        /// Status ids stored with imported users: ACTIVE is 1, DELETED 2 and PENDING 3; the parsing
        /// code assigns only PENDING.
        /// </summary>
        enum UserStatus
        {
            ACTIVE = 1,
            DELETED,
            PENDING
        }

        /// <summary>
        /// Holds one batch between the parsing and insert phases. Every list is created in the
        /// constructor, so the Import* helpers can add to it without null checks. Rows keep their
        /// original file IDs, and the Insert steps fill their New* fields with database ids.
        /// Filename locates the Thumbnails folder.
        /// </summary>
        private class ImportedDetails
        {
            public ImportedDetails()
            {
                importedProjectMembers = new List<cPostGresDatabase.ProjectMemberDetails>();
                importedWorkspaceMembers = new List<cPostGresDatabase.WorkspaceMemberDetails>();
                importedUsers = new List<cPostGresDatabase.UserDetails>();
                importedWorkspaces = new List<cPostGresDatabase.WorkspaceDetails>();
                importedMetadataTemplates = new List<cPostGresDatabase.MetadataTemplateDetails>();
                importedProjects = new List<cPostGresDatabase.ProjectDetails>();
                importedAnnotations = new List<cPostGresDatabase.AnnotationDetails>();
                importedAnnotationShapes = new List<cPostGresDatabase.AnnotationShapeDetails>();
                importedAnnotationMessages = new List<cPostGresDatabase.MessageDetails>();
                importedAnnotationReceivedMessages = new List<cPostGresDatabase.ReceivedMessageDetails>();
                importedGeneralMessages = new List<cPostGresDatabase.GeneralMessageDetails>();
                importedGeneralReceivedMessages = new List<cPostGresDatabase.GeneralReceivedMessageDetails>();
            }

            public List<cPostGresDatabase.ProjectMemberDetails> importedProjectMembers { get; set; }
            public List<cPostGresDatabase.WorkspaceMemberDetails> importedWorkspaceMembers { get; set; }
            /// <summary>
            /// Shared by every parsing helper for deduplication by original user ID, and by every
            /// insert step to map original IDs to NewUserID.
            /// </summary>
            public List<cPostGresDatabase.UserDetails> importedUsers { get; set; }
            public List<cPostGresDatabase.WorkspaceDetails> importedWorkspaces { get; set; }
            public List<cPostGresDatabase.MetadataTemplateDetails> importedMetadataTemplates { get; set; }
            public List<cPostGresDatabase.ProjectDetails> importedProjects { get; set; }
            public List<cPostGresDatabase.AnnotationDetails> importedAnnotations { get; set; }
            public List<cPostGresDatabase.AnnotationShapeDetails> importedAnnotationShapes { get; set; }
            public List<cPostGresDatabase.MessageDetails> importedAnnotationMessages { get; set; }
            public List<cPostGresDatabase.ReceivedMessageDetails> importedAnnotationReceivedMessages { get; set; }
            public List<cPostGresDatabase.GeneralMessageDetails> importedGeneralMessages { get; set; }
            public List<cPostGresDatabase.GeneralReceivedMessageDetails> importedGeneralReceivedMessages { get; set; }
            /// <summary>
            /// Path of the imported XML file; ReadThumbnailFromFile uses its directory, so it must
            /// be set before parsing begins, as each overload does.
            /// </summary>
            public String Filename { get; set; }
        }
    }
}
