/*
 * Builds an XML export of workspaces from the PostgreSQL-backed database wrapper and saves it to a
 * file. Optional thumbnail PNGs are written to a "Thumbnails" folder beside that file. Each public
 * entry point creates a document with a "Projects" root and resolves the workspace rows by name,
 * by ID or from a list of user-selected details. Batched queries then fetch projects, metadata
 * templates, users, annotations and messages for all those workspaces at once. Nested generate
 * methods filter those tables in memory per workspace, project, annotation or message and append
 * the matching elements. The static CancelExport flag is polled between steps, and an optional
 * callback receives progress as a percentage from 0 to 100.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using IXVELIO.Util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace IrisDB
{
    /// <summary>
    /// Stateless static exporter apart from the shared CancelExport flag; every method writes into
    /// XElements handed down by its caller, so the element tree is built top-down and saved only
    /// once at the end.
    /// </summary>
    public class WorkspacesExporter
    {
        /// <summary>
        /// One selectable workspace row for the list-based export: OriginalID picks the database
        /// workspace, Export decides whether it is included, and Name replaces the stored workspace
        /// name in the output.
        /// </summary>
        public class WorkspaceExportDetails : INotifyPropertyChanged
        {
            /// <summary>
            /// Backing fields for the properties below; every setter compares against these first
            /// so PropertyChanged fires only on a real change.
            /// </summary>
            private int _originalID;
            private string _name;
            private string _creator;
            private string _creationDate;
            private bool _export;
            private bool _editingName;

            /// <summary>
            /// Database workspace ID; generateWorkspaces matches rows against it both when querying
            /// and when looking up the exported name.
            /// </summary>
            public int OriginalID
            {
                get
                {
                    return _originalID;
                }
                set
                {
                    // Returning early on an equal value keeps listeners from seeing change
                    // notifications that did not change anything.
                    if (_originalID == value)
                    {
                        return;
                    }

                    _originalID = value;
                    OnPropertyChanged("OriginalID");
                }
            }

            /// <summary>
            /// Name written into the export in place of the database name when this details list is
            /// supplied; a null Name falls back to "Project".
            /// </summary>
            public string Name
            {
                get
                {
                    return _name;
                }
                set
                {
                    // Ordinal comparison treats names that differ only by case or culture rules as
                    // different, so such edits still raise a notification.
                    if (string.Equals(_name, value, StringComparison.Ordinal))
                    {
                        return;
                    }

                    _name = value;
                    OnPropertyChanged("Name");
                }
            }

            public string Creator
            {
                get
                {
                    return _creator;
                }
                set
                {
                    if (string.Equals(_creator, value, StringComparison.Ordinal))
                    {
                        return;
                    }

                    _creator = value;
                    OnPropertyChanged("Creator");
                }
            }

            public string CreationDate
            {
                get
                {
                    return _creationDate;
                }
                set
                {
                    if (string.Equals(_creationDate, value, StringComparison.Ordinal))
                    {
                        return;
                    }

                    _creationDate = value;
                    OnPropertyChanged("CreationDate");
                }
            }

            /// <summary>
            /// Only entries with Export set to true have their OriginalID sent to the workspace
            /// query; unchecked entries are dropped before any database work.
            /// </summary>
            public bool Export
            {
                get
                {
                    return _export;
                }
                set
                {
                    if (_export == value)
                    {
                        return;
                    }

                    _export = value;
                    OnPropertyChanged("Export");
                }
            }

            /// <summary>
            /// Carries edit state for the Name property; nothing in the export logic reads it.
            /// </summary>
            public bool EditingName
            {
                get
                {
                    return _editingName;
                }
                set
                {
                    if (_editingName == value)
                    {
                        return;
                    }

                    _editingName = value;
                    OnPropertyChanged("EditingName");
                }
            }

            /// <summary>
            /// Standard INotifyPropertyChanged event, raised with the property's name as a string
            /// literal, so renaming a property needs the matching literal updated too.
            /// </summary>
            public event PropertyChangedEventHandler PropertyChanged;

            /// <summary>
            /// Virtual so a subclass can intercept notifications; the setters above route every
            /// change through here.
            /// </summary>
            public virtual void OnPropertyChanged(string propertyName)
            {
                // Copying the delegate to a local first means a handler removed on another thread
                // between the null check and the call cannot cause a null invocation.
                var handler = PropertyChanged;
                handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Settings bag passed through every export step and also into several database query
        /// methods, which receive the whole object.
        /// </summary>
        public class WorkspaceExportOptions
        {
            /// <summary>
            /// Every content flag starts true, so a fresh instance exports everything unless the
            /// caller turns parts off; StartDate and EndDate are not set here and keep
            /// default(DateTime) until assigned.
            /// </summary>
            public WorkspaceExportOptions()
            {
                Packages = true;
                MessageBoard = true;
                MessageBoardMessages = true;
                MessageBoardThumbnails = true;
                Annotations = true;
                AnnotationDrawings = true;
                AnnotationMessages = true;
                AnnotationMessageThumbnails = true;
            }

            /// <summary>
            /// Overwritten by each public export method with the target XML path;
            /// WriteThumbnailToFile takes its directory to place the Thumbnails folder.
            /// </summary>
            public string Filename
            {
                get;
                set;
            }

            public bool Packages
            {
                get;
                set;
            }

            public bool MessageBoard
            {
                get;
                set;
            }

            public bool MessageBoardMessages
            {
                get;
                set;
            }

            public bool MessageBoardThumbnails
            {
                get;
                set;
            }

            public bool Annotations
            {
                get;
                set;
            }

            public bool AnnotationDrawings
            {
                get;
                set;
            }

            public bool AnnotationMessages
            {
                get;
                set;
            }

            public bool AnnotationMessageThumbnails
            {
                get;
                set;
            }

            /// <summary>
            /// Lower bound, inclusive, compared against each message's sent time after conversion
            /// to local time; messages before it are left out of the XML along with their received
            /// entries.
            /// </summary>
            public DateTime StartDate
            {
                get;
                set;
            }

            /// <summary>
            /// Upper bound, inclusive, for the same local sent-time comparison; a message exactly
            /// at EndDate is still exported.
            /// </summary>
            public DateTime EndDate
            {
                get;
                set;
            }
        }

        /// <summary>
        /// Sortable 24-hour timestamp format used for every date written to the XML, so values sort
        /// correctly as plain text.
        /// </summary>
        private const string sDateFormat = "yyyy-MM-dd HH:mm:ss";
        /// <summary>
        /// Number of thumbnail or attachment rows requested per database call when fetching images
        /// in pages.
        /// </summary>
        private const int iPageSize = 40;

        /// <summary>
        /// Shared across all exports in the process; checked between the major steps, and nothing
        /// here resets it, so once set it stays set until a caller clears it.
        /// </summary>
        public static bool CancelExport { get; set; }

        #region Main Export
        /// <summary>
        /// Exports the workspaces whose name matches sWorkspaceName into sXMLFile; unlike the
        /// list-based overload it saves even when CancelExport has been set.
        /// </summary>
        public static void ExportProjectsToXML(cPostGresDatabase db, string sWorkspaceName, string sXMLFile, WorkspaceExportOptions workspaceExportOptions)
        {
            // Must happen before generating, because thumbnail writing derives its output folder
            // from this filename.
            workspaceExportOptions.Filename = sXMLFile;

            XDocument packageDoc = new XDocument();

            // Points XML viewers at a Report.xsl stylesheet, looked up relative to the saved file.
            XProcessingInstruction pi = new XProcessingInstruction("xml-stylesheet", "type=\"text/xsl\" href=\"Report.xsl\"");
            packageDoc.Add(pi);

            // Root element that every workspace becomes a "Project" child of.
            XElement packageElement = new XElement("Projects");
            packageDoc.Add(packageElement);

            // Fills packageElement in place; the document is only held in memory until Save.
            generateWorkspaces(db, sWorkspaceName, packageElement, workspaceExportOptions);

            // Save overwrites any existing file at this path.
            packageDoc.Save(sXMLFile);
        }

        /// <summary>
        /// Same as the name-based export but selects a single workspace by its database ID; it also
        /// saves regardless of CancelExport.
        /// </summary>
        public static void ExportWorkspacesToXML(cPostGresDatabase db, int iWorkspaceID, string sXMLFile, WorkspaceExportOptions workspaceExportOptions)
        {
            workspaceExportOptions.Filename = sXMLFile;

            XDocument packageDoc = new XDocument();

            XProcessingInstruction pi = new XProcessingInstruction("xml-stylesheet", "type=\"text/xsl\" href=\"Report.xsl\"");
            packageDoc.Add(pi);

            XElement packageElement = new XElement("Projects");
            packageDoc.Add(packageElement);

            generateWorkspaces(db, iWorkspaceID, packageElement, workspaceExportOptions);

            packageDoc.Save(sXMLFile);
        }

        /// <summary>
        /// List-based export that reports progress through displayProgressMethod and skips saving
        /// when the export was cancelled, leaving any existing file untouched.
        /// </summary>
        public static void ExportWorkspacesToXML(cPostGresDatabase db, IEnumerable<WorkspaceExportDetails> workspaceExportDetails, string sXMLFile, WorkspaceExportOptions workspaceExportOptions, Action<int> displayProgressMethod)
        {
            workspaceExportOptions.Filename = sXMLFile;

            XDocument packageDoc = new XDocument();

            XProcessingInstruction pi = new XProcessingInstruction("xml-stylesheet", "type=\"text/xsl\" href=\"Report.xsl\"");
            packageDoc.Add(pi);

            XElement packageElement = new XElement("Projects");
            packageDoc.Add(packageElement);

            // Returns without adding anything when the list is null or empty, in which case an
            // empty "Projects" document is still saved.
            generateWorkspaces(db, workspaceExportDetails, packageElement, workspaceExportOptions, displayProgressMethod);

            // Checked after generation so a cancelled export never writes a partial XML file.
            if (CancelExport)
            {
                return;
            }

            packageDoc.Save(sXMLFile);
        }

        /// <summary>
        /// Collects every workspace_id from dtWorkspace and fetches all projects of those
        /// workspaces in one query; each row must carry a numeric workspace_id or Convert.ToInt32
        /// throws.
        /// </summary>
        private static DataTable GenerateProjectDetails(cPostGresDatabase db, DataTable dtWorkspace)
        {
            if (dtWorkspace == null)
            {
                return null;
            }

            // The ID list is built by formatting the cell as text and parsing it back, so an
            // integer column or a numeric string both work.
            List<int> liWorkspaces = new List<int>();
            foreach (DataRow dr in dtWorkspace.Rows)
            {
                string sWorkspaceID = dr["workspace_id"].ToString();
                liWorkspaces.Add(Convert.ToInt32(sWorkspaceID));
            }

            // A single batched query for all workspaces; later steps filter its rows per workspace
            // with DataTable.Select instead of querying again.
            return db.Workspaces_GetFullProjectDetailsFromWorkspace(liWorkspaces);
        }

        /// <summary>
        /// Loads every metadata template linked to the listed workspaces in one call;
        /// generateMetadataTemplates later picks rows from this table by template id and by
        /// user_id.
        /// </summary>
        private static DataTable GenerateMetadataTemplateDetails(cPostGresDatabase db, DataTable dtWorkspace)
        {
            if (dtWorkspace == null)
            {
                return null;
            }

            List<int> liWorkspaces = new List<int>();
            foreach (DataRow dr in dtWorkspace.Rows)
            {
                string sWorkspaceID = dr["workspace_id"].ToString();
                liWorkspaces.Add(Convert.ToInt32(sWorkspaceID));
            }

            return db.MetadataTemplates_GetMetaDataTemplateByWorkspaceID(liWorkspaces);
        }

        /// <summary>
        /// Gathers template ids from the "id" column and loads their users in one call, following
        /// the same null-in, null-out pattern as the other helpers.
        /// </summary>
        private static DataTable GenerateMetadataTemplateUserDetails(cPostGresDatabase db, DataTable dtMetadataTemplates)
        {
            if (dtMetadataTemplates == null)
            {
                return null;
            }

            List<int> liMetadataTemplates = new List<int>();
            foreach (DataRow dr in dtMetadataTemplates.Rows)
            {
                string sID = dr["id"].ToString();
                liMetadataTemplates.Add(Convert.ToInt32(sID));
            }

            return db.MetadataTemplates_GetMetaDataTemplateUserByMetadataTemplateID(liMetadataTemplates);
        }

        /// <summary>
        /// Loads the membership rows for all listed workspaces at once; generateWorkspaceUsers
        /// filters them by workspace_id.
        /// </summary>
        private static DataTable GenerateWorkspaceUserDetails(cPostGresDatabase db, DataTable dtWorkspace)
        {
            if (dtWorkspace == null)
            {
                return null;
            }

            List<int> liWorkspaces = new List<int>();
            foreach (DataRow dr in dtWorkspace.Rows)
            {
                string sWorkspaceID = dr["workspace_id"].ToString();
                liWorkspaces.Add(Convert.ToInt32(sWorkspaceID));
            }

            return db.Workspace_GetUsersByWorkspaceID(liWorkspaces);
        }

        /// <summary>
        /// Takes project_id from each project row and loads all project members in one query; the
        /// result also supplies the rows used to page thumbnails in generateProjects.
        /// </summary>
        private static DataTable GenerateProjectUserDetails(cPostGresDatabase db, DataTable dtProjects)
        {
            if (dtProjects == null)
            {
                return null;
            }

            List<int> liProjects = new List<int>();
            foreach (DataRow dr in dtProjects.Rows)
            {
                string sProjectID = dr["project_id"].ToString();
                liProjects.Add(Convert.ToInt32(sProjectID));
            }

            return db.ProjectMembers_GetAllUsersByProjectID(liProjects);
        }

        /// <summary>
        /// Loads annotations with their shapes for every project, one row per shape joined to its
        /// annotation, which generateAnnotations groups by annotation_id.
        /// </summary>
        private static DataTable GenerateAnnotationDetails(cPostGresDatabase db, DataTable dtProjects, WorkspaceExportOptions workspaceExportOptions)
        {
            if (dtProjects == null)
            {
                return null;
            }

            List<int> liProjects = new List<int>();
            foreach (DataRow dr in dtProjects.Rows)
            {
                string sProjectID = dr["project_id"].ToString();
                liProjects.Add(Convert.ToInt32(sProjectID));
            }

            // The options object is passed through so the query itself can use the export
            // settings.
            return db.annotations_GetAnnotationsAndShapes(liProjects, workspaceExportOptions);
        }

        /// <summary>
        /// Gathers annotation_id from every annotation row and loads sent and received messages for
        /// them; with several shapes per annotation the same ID appears in the list more than once.
        /// </summary>
        private static DataTable GenerateAnnotationMessageDetails(cPostGresDatabase db, DataTable dtAnnotations, WorkspaceExportOptions workspaceExportOptions)
        {
            if (dtAnnotations == null)
            {
                return null;
            }

            List<int> liAnnotations = new List<int>();
            foreach (DataRow dr in dtAnnotations.Rows)
            {
                string sAnnotationID = dr["annotation_id"].ToString();
                liAnnotations.Add(Convert.ToInt32(sAnnotationID));
            }

            return db.Messages_GetSentAndReceivedMessages(liAnnotations, workspaceExportOptions);
        }

        /// <summary>
        /// Loads project-level sent and received messages for every project in one call;
        /// generateGeneralMessages groups them by sent_message_id.
        /// </summary>
        private static DataTable GenerateGeneralMessageDetails(cPostGresDatabase db, DataTable dtProjects, WorkspaceExportOptions workspaceExportOptions)
        {
            if (dtProjects == null)
            {
                return null;
            }

            List<int> liProjects = new List<int>();
            foreach (DataRow dr in dtProjects.Rows)
            {
                string sProjectID = dr["project_id"].ToString();
                liProjects.Add(Convert.ToInt32(sProjectID));
            }

            return db.GeneralMessages_GetSentAndReceivedGeneralMessages(liProjects, workspaceExportOptions);
        }

        /// <summary>
        /// Resolves workspaces by name; the resulting table can hold several rows, and each becomes
        /// its own Project element.
        /// </summary>
        private static void generateWorkspaces(cPostGresDatabase db, string sWorkspaceName, XElement projectElement, WorkspaceExportOptions workspaceExportOptions)
        {
            DataTable dtWorkspace = db.Workspaces_GetWorkspacesByWorkspaceName(sWorkspaceName);
            generateWorkspaces(dtWorkspace, db, projectElement, workspaceExportOptions);
        }

        /// <summary>
        /// Resolves a single workspace by ID, then runs the shared generator with no details list,
        /// so names come from the database row.
        /// </summary>
        private static void generateWorkspaces(cPostGresDatabase db, int iWorkspaceID, XElement projectElement, WorkspaceExportOptions workspaceExportOptions)
        {
            DataTable dtWorkspace = db.Workspaces_GetWorkspacesByWorkspaceID(iWorkspaceID);
            generateWorkspaces(dtWorkspace, db, projectElement, workspaceExportOptions);
        }

        /// <summary>
        /// Resolves only the entries marked for export, passing the details list on so their edited
        /// names are used and progress is reported.
        /// </summary>
        private static void generateWorkspaces(cPostGresDatabase db, IEnumerable<WorkspaceExportDetails> workspaceExportDetails, XElement projectElement, WorkspaceExportOptions workspaceExportOptions, Action<int> displayProgressMethod)
        {
            // Count() enumerates the sequence once here; a null or empty list adds nothing to the
            // document.
            if (workspaceExportDetails != null && workspaceExportDetails.Count() > 0)
            {
                // Deferred query: the Export and OriginalID values are read when the database
                // method enumerates it, not when this line runs.
                IEnumerable<int> liWorkspaces = workspaceExportDetails.Where(x => x.Export).Select(x => x.OriginalID);
                DataTable dtWorkspace = db.Workspaces_GetWorkspacesByWorkspaceIDs(liWorkspaces);
                generateWorkspaces(dtWorkspace, db, projectElement, workspaceExportOptions, workspaceExportDetails, displayProgressMethod);
            }
        }

        /// <summary>
        /// Shared generator: loads all related tables in bulk first, then walks the workspace rows
        /// and nests Project, Users, MetaDataTemplate and Packages elements under projectElement.
        /// </summary>
        private static void generateWorkspaces(DataTable dtWorkspace, cPostGresDatabase db, XElement projectElement, WorkspaceExportOptions workspaceExportOptions, IEnumerable<WorkspaceExportDetails> workspaceExportDetails = null, Action<int> displayProgressMethod = null)
        {
            // An export cancelled before it starts adds nothing and skips even the first progress
            // call.
            if (CancelExport)
            {
                return;
            }

            // Projects, templates and workspace users are always loaded; only the annotation and
            // message tables depend on the options.
            DataTable dtProjects = GenerateProjectDetails(db, dtWorkspace);
            DataTable dtMetadataTemplates = GenerateMetadataTemplateDetails(db, dtWorkspace);
            DataTable dtWorkspaceUsers = GenerateWorkspaceUserDetails(db, dtWorkspace);

            DataTable dtAnnotations = null;
            DataTable dtAnnotationMessages = null;
            // Project members are loaded whenever projects are, since the Users element and
            // project thumbnails both need them.
            DataTable dtProjectUsers = GenerateProjectUserDetails(db, dtProjects);

            // The bulk-loading phase owns the first 5 percent of progress, counted in steps: two
            // for annotations and one for the message board.
            int iCurrentPercent = 0;
            int iPossibleProcessSteps = 0;
            int iProcessSteps = 0;
            // Annotations count double because they need two queries, one for the annotations and
            // one for their messages.
            if (workspaceExportOptions.Annotations)
            {
                iPossibleProcessSteps += 2;
            }
            if (workspaceExportOptions.MessageBoard)
            {
                iPossibleProcessSteps += 1;
            }

            // Reports 0 before any of the optional loading begins.
            if (displayProgressMethod != null)
            {
                displayProgressMethod.Invoke(iCurrentPercent);
            }

            // With both Annotations and MessageBoard enabled there are 3 steps, so progress goes
            // 1, 3, 5 after each one (5/3 = 1.67, 10/3 = 3.33, 15/3 = 5 after truncation).
            if (workspaceExportOptions.Annotations)
            {
                dtAnnotations = GenerateAnnotationDetails(db, dtProjects, workspaceExportOptions);
                if (CancelExport)
                {
                    return;
                }

                iProcessSteps += 1;
                // Step fraction scaled to 5 percent; iPossibleProcessSteps is at least 2 inside
                // this branch, so the division is never by zero here.
                iCurrentPercent = (int)(((double)iProcessSteps / (double)iPossibleProcessSteps) * 5);
                if (displayProgressMethod != null)
                {
                    displayProgressMethod.Invoke(iCurrentPercent);
                }

                // Depends on dtAnnotations, so it must come after the annotation load; a null
                // annotation table yields a null message table.
                dtAnnotationMessages = GenerateAnnotationMessageDetails(db, dtAnnotations, workspaceExportOptions);
                if (CancelExport)
                {
                    return;
                }

                iProcessSteps += 1;
                iCurrentPercent = (int)(((double)iProcessSteps / (double)iPossibleProcessSteps) * 5);
                if (displayProgressMethod != null)
                {
                    displayProgressMethod.Invoke(iCurrentPercent);
                }
            }
            // Stays null when the message board is off, which makes generateProjects and
            // generateGeneralMessages skip all general messages.
            DataTable dtGeneralMessages = null;
            if (workspaceExportOptions.MessageBoard)
            {
                dtGeneralMessages = GenerateGeneralMessageDetails(db, dtProjects, workspaceExportOptions);
                if (CancelExport)
                {
                    return;
                }

                iProcessSteps += 1;
                iCurrentPercent = (int)(((double)iProcessSteps / (double)iPossibleProcessSteps) * 5);
                if (displayProgressMethod != null)
                {
                    displayProgressMethod.Invoke(iCurrentPercent);
                }
            }

            // A null workspace table skips the loop but still reports 100 below.
            if (dtWorkspace != null)
            {
                int iNumWorkspaces = dtWorkspace.Rows.Count;
                int iCurrentWorkspaceCount = 0;
                // Passed by ref into generateProjects so project numbering continues across
                // workspaces, which the per-user progress calculation relies on.
                int iCurrentProjectCount = 0;
                foreach (DataRow drWorkspace in dtWorkspace.Rows)
                {
                    string sWorkspaceID = drWorkspace["workspace_id"].ToString();
                    int iWorkspaceID = Convert.ToInt32(sWorkspaceID);

                    string sMetadataTemplateID = drWorkspace["metadata_template_id"].ToString();

                    XElement projectWorkspaceElement = new XElement("Project");
                    projectWorkspaceElement.Add(new XAttribute("ID", sWorkspaceID));
                    string sWorkspaceName;
                    if (workspaceExportDetails != null)
                    {
                        // Uses the edited display name from the details list; this needs an entry
                        // whose OriginalID matches the row, since the name is read from whatever
                        // FirstOrDefault returns.
                        sWorkspaceName = workspaceExportDetails.FirstOrDefault(x => x.OriginalID == iWorkspaceID).Name;
                    }
                    else
                    {
                        sWorkspaceName = drWorkspace["Name"].ToString();
                    }
                    // A null name, possible when a details entry has no Name, becomes the literal
                    // "Project" so the Name element is never empty.
                    if (sWorkspaceName == null)
                    {
                        sWorkspaceName = "Project";
                    }
                    projectWorkspaceElement.Add(new XElement("Name", sWorkspaceName));
                    // The creation date must convert to DateTime; it is then written in the fixed
                    // sDateFormat.
                    DateTime dtWorkspaceCreationDate = Convert.ToDateTime(drWorkspace["creation_date"]);
                    projectWorkspaceElement.Add(new XElement("CreationDate", dtWorkspaceCreationDate.ToString(sDateFormat)));
                    projectWorkspaceElement.Add(new XElement("Settings", drWorkspace["settings"].ToString()));
                    projectWorkspaceElement.Add(new XElement("Status", drWorkspace["status"].ToString()));

                    XElement projectWorkspaceCreatorElement = new XElement("Creator");
                    projectWorkspaceCreatorElement.Add(new XAttribute("ID", drWorkspace["creator"].ToString()));
                    // Creator details come from user columns joined onto the workspace row itself,
                    // not from a separate lookup.
                    generateWorkspaceCreator(drWorkspace, projectWorkspaceCreatorElement);
                    projectWorkspaceElement.Add(projectWorkspaceCreatorElement);

                    projectWorkspaceElement.Add(new XElement("MetaDataTemplateID", sMetadataTemplateID));
                    XElement projectMetadataTemplateElement = new XElement("MetaDataTemplate");
                    // An empty template id leaves an empty MetaDataTemplate element rather than
                    // failing the integer conversion.
                    if (!string.IsNullOrEmpty(sMetadataTemplateID))
                    {
                        generateMetadataTemplates(dtMetadataTemplates, Convert.ToInt32(sMetadataTemplateID), projectMetadataTemplateElement);
                    }
                    projectWorkspaceElement.Add(projectMetadataTemplateElement);

                    XElement projectWorkspaceUserElement = new XElement("Users");
                    // Filters the preloaded membership table for this workspace; a workspace
                    // without members gets an empty Users element.
                    generateWorkspaceUsers(dtWorkspaceUsers, iWorkspaceID, projectWorkspaceUserElement);
                    projectWorkspaceElement.Add(projectWorkspaceUserElement);

                    XElement projectPackageElement = new XElement("Packages");
                    // iCurrentPercent here is the value left after the loading phase, at most 5,
                    // which the per-user progress scales from.
                    generateProjects(dtProjects, dtProjectUsers, dtAnnotations, dtGeneralMessages, dtAnnotationMessages, iWorkspaceID, projectPackageElement, workspaceExportOptions, db, iCurrentWorkspaceCount, iNumWorkspaces, ref iCurrentProjectCount, iCurrentPercent, displayProgressMethod);
                    projectWorkspaceElement.Add(projectPackageElement);

                    projectElement.Add(projectWorkspaceElement);

                    // Incremented but not read again in this loop.
                    iCurrentWorkspaceCount = iCurrentWorkspaceCount + 1;

                    // Checked only after a whole workspace is appended, so a cancel requested
                    // mid-workspace still leaves that workspace's elements in the tree.
                    if (CancelExport)
                    {
                        return;
                    }
                }
            }

            // Also reached when the workspace table is null, so callers always see completion
            // unless an earlier cancel check returned.
            if (displayProgressMethod != null)
            {
                displayProgressMethod.Invoke(100);
            }
        }

        /// <summary>
        /// Copies creator account fields from the workspace row into creatorElement; missing
        /// columns throw, and DBNull values become empty elements.
        /// </summary>
        private static void generateWorkspaceCreator(DataRow drWorkspace, XElement creatorElement)
        {
            creatorElement.Add(new XElement("SuperUser", drWorkspace["super_user"].ToString()));
            creatorElement.Add(new XElement("Name", drWorkspace["name"].ToString()));
            creatorElement.Add(new XElement("Login", drWorkspace["login"].ToString()));
            creatorElement.Add(new XElement("FirstName", drWorkspace["first_name"].ToString()));
            creatorElement.Add(new XElement("LastName", drWorkspace["last_name"].ToString()));
            creatorElement.Add(new XElement("Company", drWorkspace["company"].ToString()));
            creatorElement.Add(new XElement("DiallingCode", drWorkspace["dialling_code"].ToString()));
            creatorElement.Add(new XElement("TelephoneNumber", drWorkspace["telephone_number"].ToString()));
            creatorElement.Add(new XElement("Extension", drWorkspace["extension"].ToString()));
            creatorElement.Add(new XElement("Country", drWorkspace["country"].ToString()));
            creatorElement.Add(new XElement("License", drWorkspace["license"].ToString()));
            creatorElement.Add(new XElement("LicenseType", drWorkspace["license_type"].ToString()));
            creatorElement.Add(new XElement("UserRights", drWorkspace["user_rights"].ToString()));
        }

        /// <summary>
        /// Adds the template with the given ID from the preloaded table; when no row matches, the
        /// element is left empty with no ID attribute.
        /// </summary>
        private static void generateMetadataTemplates(DataTable dtMetadataTemplates, int iMetadataTemplateID, XElement metadataTemplateElement)
        {
            if (dtMetadataTemplates != null)
            {
                // In-memory DataTable filter; only the first matching row is used even if the
                // table holds duplicates.
                DataRow[] drMetadataTemplateArray = dtMetadataTemplates.Select("id = '" + iMetadataTemplateID.ToString() + "'");
                if (drMetadataTemplateArray != null && drMetadataTemplateArray.Length > 0)
                {
                    DataRow drMetadataTemplate = drMetadataTemplateArray[0];
                    string sUserID = drMetadataTemplate["user_id"].ToString();

                    metadataTemplateElement.Add(new XAttribute("ID", iMetadataTemplateID.ToString()));
                    metadataTemplateElement.Add(new XElement("Description", drMetadataTemplate["description"].ToString()));
                    metadataTemplateElement.Add(new XElement("TemplateJSON", drMetadataTemplate["template_json"].ToString()));
                    metadataTemplateElement.Add(new XElement("ActivationCode", drMetadataTemplate["activation_code"].ToString()));
                    metadataTemplateElement.Add(new XElement("UserID", sUserID));
                    XElement metadataTemplateUserElement = new XElement("User");
                    // user_id must be numeric; the user is looked up in the same template table,
                    // whose rows carry the joined user columns.
                    generateMetadataTemplateUser(dtMetadataTemplates, Convert.ToInt32(sUserID), metadataTemplateUserElement);
                    metadataTemplateElement.Add(metadataTemplateUserElement);
                }
            }
        }

        /// <summary>
        /// Takes the first template row by this user and copies its user columns, so with several
        /// templates by one user any of them serves as the source.
        /// </summary>
        private static void generateMetadataTemplateUser(DataTable dtMetadataTemplates, int iUserID, XElement metadataTemplateElement)
        {
            if (dtMetadataTemplates != null)
            {
                // Filters by user_id rather than template id, which is why it can match a
                // different template row than the caller used.
                DataRow[] drUserArray = dtMetadataTemplates.Select("user_id = '" + iUserID.ToString() + "'");
                if (drUserArray != null && drUserArray.Length > 0)
                {
                    DataRow drUser = drUserArray[0];

                    metadataTemplateElement.Add(new XAttribute("ID", iUserID.ToString()));
                    metadataTemplateElement.Add(new XElement("SuperUser", drUser["super_user"].ToString()));
                    metadataTemplateElement.Add(new XElement("Name", drUser["name"].ToString()));
                    metadataTemplateElement.Add(new XElement("Login", drUser["login"].ToString()));
                    metadataTemplateElement.Add(new XElement("FirstName", drUser["first_name"].ToString()));
                    metadataTemplateElement.Add(new XElement("LastName", drUser["last_name"].ToString()));
                    metadataTemplateElement.Add(new XElement("Company", drUser["company"].ToString()));
                    metadataTemplateElement.Add(new XElement("DiallingCode", drUser["dialling_code"].ToString()));
                    metadataTemplateElement.Add(new XElement("TelephoneNumber", drUser["telephone_number"].ToString()));
                    metadataTemplateElement.Add(new XElement("Extension", drUser["extension"].ToString()));
                    metadataTemplateElement.Add(new XElement("Country", drUser["country"].ToString()));
                    metadataTemplateElement.Add(new XElement("License", drUser["license"].ToString()));
                    metadataTemplateElement.Add(new XElement("LicenseType", drUser["license_type"].ToString()));
                    metadataTemplateElement.Add(new XElement("UserRights", drUser["user_rights"].ToString()));
                }
            }
        }

        /// <summary>
        /// Appends one User element per membership row of the given workspace, combining membership
        /// dates and rights with the member's account fields.
        /// </summary>
        private static void generateWorkspaceUsers(DataTable dtWorkspaceUsers, int iWorkspaceID, XElement userElement)
        {
            if (dtWorkspaceUsers != null)
            {
                DataRow[] drUserArray = dtWorkspaceUsers.Select("workspace_id = '" + iWorkspaceID.ToString() + "'");
                // Count() on the array is re-evaluated on every iteration; for an empty match the
                // loop does nothing.
                for (int j = 0; j < drUserArray.Count(); j++)
                {
                    DataRow drUser = drUserArray[j];

                    string sUserID = drUser["member_id"].ToString();
                    int iUserID = Convert.ToInt32(sUserID);

                    XElement userElement2 = new XElement("User");
                    userElement2.Add(new XAttribute("ID", sUserID));
                    userElement2.Add(new XElement("WorkspaceID", iWorkspaceID.ToString()));
                    // All three date columns go through GetStartDate before formatting, so they
                    // share one conversion rule for database values.
                    string sDateAdded = cPostGresDatabase.GetStartDate(drUser["date_added"]).ToString(sDateFormat);
                    userElement2.Add(new XElement("DateAdded", sDateAdded));
                    string sStartDate = cPostGresDatabase.GetStartDate(drUser["start_date"]).ToString(sDateFormat);
                    userElement2.Add(new XElement("StartDate", sStartDate));
                    string sEndDate = cPostGresDatabase.GetStartDate(drUser["end_date"]).ToString(sDateFormat);
                    userElement2.Add(new XElement("EndDate", sEndDate));
                    userElement2.Add(new XElement("ProjectUserRights", drUser["project_user_rights"].ToString()));
                    userElement2.Add(new XElement("ViewMessageHistory", drUser["view_message_history"].ToString()));
                    userElement2.Add(new XElement("Layout", drUser["layout"].ToString()));

                    userElement2.Add(new XElement("SuperUser", drUser["super_user"].ToString()));
                    userElement2.Add(new XElement("Name", drUser["name"].ToString()));
                    userElement2.Add(new XElement("Login", drUser["login"].ToString()));
                    userElement2.Add(new XElement("FirstName", drUser["first_name"].ToString()));
                    userElement2.Add(new XElement("LastName", drUser["last_name"].ToString()));
                    userElement2.Add(new XElement("Company", drUser["company"].ToString()));
                    userElement2.Add(new XElement("DiallingCode", drUser["dialling_code"].ToString()));
                    userElement2.Add(new XElement("TelephoneNumber", drUser["telephone_number"].ToString()));
                    userElement2.Add(new XElement("Extension", drUser["extension"].ToString()));
                    userElement2.Add(new XElement("Country", drUser["country"].ToString()));
                    userElement2.Add(new XElement("License", drUser["license"].ToString()));
                    userElement2.Add(new XElement("LicenseType", drUser["license_type"].ToString()));
                    userElement2.Add(new XElement("UserRights", drUser["user_rights"].ToString()));

                    userElement.Add(userElement2);
                }
            }
        }

        /// <summary>
        /// Maps a QC "status" value onto XML: 1 writes Status "Pass" plus Comments, 2 writes
        /// QCResult "Fail", 0 writes QCResult "Incomplete", and any other value adds nothing.
        /// </summary>
        private static void ParseStatus(JToken results, XElement element)
        {
            // A missing "status" key gives a null token, which Convert.ToInt32 turns into 0 and so
            // takes the "Incomplete" branch.
            if (Convert.ToInt32(results["status"]) == 1)
            {
                string sComments = null;
                if (results["comments"] != null)
                {
                    sComments = results["comments"].ToString();
                }

                element.Add(new XElement("Status", "Pass"));
                element.Add(new XElement("Comments", sComments));
            }
            else if (Convert.ToInt32(results["status"]) == 2)
            {
                element.Add(new XElement("QCResult", "Fail"));
            }
            else if (Convert.ToInt32(results["status"]) == 0)
            {
                element.Add(new XElement("QCResult", "Incomplete"));
            }

        }

        /// <summary>
        /// Writes one Package element per project of the given workspace, each with its fields, QC
        /// result, users with thumbnails, annotations and general messages, in that order.
        /// </summary>
        private static void generateProjects(DataTable dtProjects, DataTable dtProjectUsers, DataTable dtAnnotations, DataTable dtGeneralMessages, DataTable dtAnnotationMessages, int iWorkspaceID, XElement packageElement, WorkspaceExportOptions workspaceExportOptions, cPostGresDatabase db, int iCurrentWorkspaceNumber, int iNumWorkspaces, ref int iCurrentProjectNumber, int iCurrentPercent, Action<int> displayProgressMethod = null)
        {
            if (dtProjects != null)
            {
                // Total across all workspaces, not just this one; the per-user progress divides by
                // it, which keeps the percentage global.
                int iNumProjects = dtProjects.Rows.Count;

                // Only the projects of this workspace are written here, though the table holds
                // projects for every selected workspace.
                DataRow[] drProjectArray = dtProjects.Select("workspace_id = '" + iWorkspaceID.ToString() + "'");
                int iNumRecords = drProjectArray.Count();
                for (int i = 0; i < iNumRecords; i++)
                {
                    // Incremented before the project's users are processed, so the first project
                    // already counts as 1 in the progress fraction.
                    iCurrentProjectNumber = iCurrentProjectNumber + 1;

                    DataRow dr = drProjectArray[i];

                    string sProjectID = dr["project_id"].ToString();
                    int iProjectID = Convert.ToInt32(sProjectID);

                    XElement projectElement = new XElement("Package");
                    projectElement.Add(new XAttribute("ID", sProjectID));
                    projectElement.Add(new XElement("OriginalAssets", dr["original_assets"].ToString()));
                    projectElement.Add(new XElement("Name", dr["name"].ToString()));
                    projectElement.Add(new XElement("StatusID", dr["status_id"].ToString()));
                    DateTime dtProjectCreationDate = Convert.ToDateTime(dr["creation_date"]);
                    projectElement.Add(new XElement("CreationDate", dtProjectCreationDate.ToString(sDateFormat)));
                    projectElement.Add(new XElement("UserID", dr["user_id"].ToString()));
                    projectElement.Add(new XElement("AssetMetadata", dr["asset_metadata"].ToString()));
                    projectElement.Add(new XElement("Settings", dr["settings"].ToString()));
                    projectElement.Add(new XElement("WorkspaceID", dr["workspace_id"].ToString()));
                    projectElement.Add(new XElement("AddedPredefinedAnnotations", dr["addedpredefinedannotations"].ToString()));
                    projectElement.Add(new XElement("TimeCodedAnnotations", dr["timecoded_annotations"].ToString()));
                    projectElement.Add(new XElement("FolderLocation", dr["folder_location"].ToString()));
                    projectElement.Add(new XElement("Description", dr["description"].ToString()));
                    projectElement.Add(new XElement("SegmentDataList", dr["data_detection_list"].ToString()));

                    // The QCResult element is added even when there is no result, so every Package
                    // has one, possibly empty.
                    XElement resultsElement = new XElement("QCResult");
                    projectElement.Add(resultsElement);

                    // DBNull and whitespace-only values both leave QCResult empty without
                    // attempting a parse.
                    if (dr["qc_result"] != DBNull.Value)
                    {
                        string qcResultJson = dr["qc_result"].ToString().Trim();

                        if (!string.IsNullOrWhiteSpace(qcResultJson))
                        {
                            try
                            {
                                // Newtonsoft wraps the JSON in a root named "QCResult"; for
                                // example {"status":1} becomes
                                // <QCResult><status>1</status></QCResult>.
                                XDocument xmlResults = JsonConvert.DeserializeXNode(qcResultJson, "QCResult");

                                if (xmlResults?.Root != null)
                                {
                                    XElement root = xmlResults.Root;
                                    // Only the root's children are moved, so the output has a
                                    // single QCResult level instead of one nested inside another.
                                    resultsElement.Add(root.Nodes());
                                }
                            }
                            catch (Exception ex)
                            {
                                // Invalid JSON is logged to the console and the export continues
                                // with an empty QCResult for this project.
                                Console.WriteLine($"Failed to parse QC result for project {sProjectID}: {ex.Message}");
                            }
                        }
                    }

                    XElement userElement2 = new XElement("Users");
                    List<DataRow> liThumbnailPackages = new List<DataRow>();
                    // Collects this project's member thumbnails in pages so no single query
                    // returns every image at once.
                    if (dtProjectUsers != null && dtProjectUsers.Rows.Count > 0)
                    {
                        // Unquoted numeric comparison plus the thumbnail_exists flag restrict the
                        // list to members that have an image stored.
                        DataRow[] drThumbnailProjectUserArray = dtProjectUsers.Select("project_id = " + iProjectID.ToString() + " and thumbnail_exists=1");

                        // Integer pages and a remainder: 95 members give 2 full pages of 40 and a
                        // remainder of 15; 40 give 1 page and a remainder of 0.
                        int iNumThumbnailPages = (int)((double)drThumbnailProjectUserArray.Count() / (double)iPageSize);
                        int iExtraThumbnails = (int)((double)drThumbnailProjectUserArray.Count() % (double)iPageSize);
                        List<string> liThumbnailProjectUserIDs = new List<string>();
                        foreach (DataRow drProjUser in drThumbnailProjectUserArray)
                        {
                            string sProjUserID = drProjUser["id"].ToString();
                            liThumbnailProjectUserIDs.Add(sProjUserID);
                        }
                        if (drThumbnailProjectUserArray != null && drThumbnailProjectUserArray.Count() > 0)
                        {
                            // Full pages fetch offsets 0, 40, 80 and so on, with iPageSize rows
                            // each.
                            for (int iThumbnailPageNum = 0; iThumbnailPageNum < iNumThumbnailPages; iThumbnailPageNum++)
                            {
                                DataTable dtThumbnail = db.GetUsersThumbnails(liThumbnailProjectUserIDs, iThumbnailPageNum * iPageSize, iPageSize);
                                foreach (DataRow drRow in dtThumbnail.Rows)
                                {
                                    liThumbnailPackages.Add(drRow);
                                }
                            }

                            // Fetches the remainder after the full pages; for 95 rows this is
                            // offset 80, 15 rows, and for an exact multiple it asks for zero rows.
                            DataTable dt = db.GetUsersThumbnails(liThumbnailProjectUserIDs, iNumThumbnailPages * iPageSize, iExtraThumbnails);
                            foreach (DataRow drRow in dt.Rows)
                            {
                                liThumbnailPackages.Add(drRow);
                            }
                        }
                    }
                    // Thumbnails are matched to users inside generateProjectUsers by project_id
                    // and member_id.
                    generateProjectUsers(dtProjectUsers, iProjectID, userElement2, workspaceExportOptions, db, iCurrentProjectNumber, iNumProjects, iCurrentPercent, liThumbnailPackages, displayProgressMethod);

                    projectElement.Add(userElement2);

                    XElement annotationsElement = new XElement("Annotations");
                    generateAnnotations(dtAnnotations, dtAnnotationMessages, iProjectID, annotationsElement, workspaceExportOptions, db);

                    projectElement.Add(annotationsElement);

                    XElement generalMessagesElement = new XElement("GeneralMessages");
                    // A fresh list is needed because the same variable now gathers general message
                    // attachments instead of user thumbnails.
                    liThumbnailPackages = new List<DataRow>();
                    if (dtGeneralMessages != null && dtGeneralMessages.Rows.Count > 0)
                    {
                        // Same paging scheme as the user thumbnails, keyed by sent_message_id and
                        // fetched through GetGeneralMessageAttachments.
                        DataRow[] drThumbnailGeneralMessageArray = dtGeneralMessages.Select("project_id = " + iProjectID.ToString() + " and thumbnail_exists=1");

                        int iNumThumbnailPages = (int)((double)drThumbnailGeneralMessageArray.Count() / (double)iPageSize);
                        int iExtraThumbnails = (int)((double)drThumbnailGeneralMessageArray.Count() % (double)iPageSize);
                        List<string> liThumbnailGeneralMessageIDs = new List<string>();
                        foreach (DataRow drGenMessage in drThumbnailGeneralMessageArray)
                        {
                            // A sent message with several recipients has several rows, so its ID
                            // can appear in this list more than once.
                            string sSentGeneralMessageID = drGenMessage["sent_message_id"].ToString();
                            liThumbnailGeneralMessageIDs.Add(sSentGeneralMessageID);
                        }
                        if (drThumbnailGeneralMessageArray != null && drThumbnailGeneralMessageArray.Count() > 0)
                        {
                            for (int iThumbnailPageNum = 0; iThumbnailPageNum < iNumThumbnailPages; iThumbnailPageNum++)
                            {
                                DataTable dtThumbnail = db.GetGeneralMessageAttachments(liThumbnailGeneralMessageIDs, iThumbnailPageNum * iPageSize, iPageSize);
                                foreach (DataRow drRow in dtThumbnail.Rows)
                                {
                                    liThumbnailPackages.Add(drRow);
                                }
                            }

                            DataTable dt = db.GetGeneralMessageAttachments(liThumbnailGeneralMessageIDs, iNumThumbnailPages * iPageSize, iExtraThumbnails);
                            foreach (DataRow drRow in dt.Rows)
                            {
                                liThumbnailPackages.Add(drRow);
                            }
                        }
                    }
                    // Attachments are matched to messages by "message_id", and received rows are
                    // grouped under their sent message.
                    generateGeneralMessages(dtGeneralMessages, iProjectID, generalMessagesElement, workspaceExportOptions, liThumbnailPackages, db);
                    projectElement.Add(generalMessagesElement);

                    packageElement.Add(projectElement);
                }
            }
        }

        /// <summary>
        /// Appends one User element per member of the project, writes that member's thumbnail to
        /// disk when one was fetched, and reports progress after each user.
        /// </summary>
        private static void generateProjectUsers(DataTable dtProjectUsers, int iProjectID, XElement userElement, WorkspaceExportOptions workspaceExportOptions, cPostGresDatabase db, int iCurrentProjectNumber, int iTotalProjects, int iCurrentPercent, List<DataRow> thumbnailPages, Action<int> displayProgressMethod = null)
        {
            if (dtProjectUsers != null)
            {
                // Filters the preloaded member table for this project; a project with no members
                // produces no users and no progress calls.
                DataRow[] drProjectUserArray = dtProjectUsers.Select("project_id = '" + iProjectID.ToString() + "'");
                int iNumProjectUsers = drProjectUserArray.Count();
                for (int i = 0; i < iNumProjectUsers; i++)
                {
                    DataRow dr = drProjectUserArray[i];

                    string sUserID = dr["member_id"].ToString();
                    int iUserID = Convert.ToInt32(sUserID);

                    XElement userElement2 = new XElement("User");
                    userElement2.Add(new XAttribute("ID", sUserID));
                    userElement2.Add(new XElement("AssetSettings", dr["asset_settings"].ToString()));
                    userElement2.Add(new XElement("ProjectAssetMetadata", dr["project_asset_metadata"].ToString()));
                    userElement2.Add(new XElement("ProjectSettings", dr["project_settings"].ToString()));
                    userElement2.Add(new XElement("ViewMessageHistory", dr["view_message_history"].ToString()));
                    string sDateAdded = cPostGresDatabase.GetStartDate(dr["date_added"]).ToString(sDateFormat);
                    userElement2.Add(new XElement("DateAdded", sDateAdded));
                    string sStartDate = cPostGresDatabase.GetStartDate(dr["start_date"]).ToString(sDateFormat);
                    userElement2.Add(new XElement("StartDate", sStartDate));
                    string sEndDate = cPostGresDatabase.GetStartDate(dr["end_date"]).ToString(sDateFormat);
                    userElement2.Add(new XElement("EndDate", sEndDate));
                    userElement2.Add(new XElement("ProjectUserRights", dr["project_user_rights"].ToString()));

                    // Stays null when no thumbnail row matches or the thumbnail is empty, in which
                    // case WriteThumbnailToFile writes nothing.
                    byte[] aThumbnailImageData = null;
                    if (thumbnailPages != null)
                    {
                        // The thumbnail rows come from the paged fetch in generateProjects; the
                        // first row matching both project and member is used.
                        IEnumerable<DataRow> drThumbnailPackageArray = thumbnailPages.Where(x => Convert.ToInt32(x["project_id"]) == iProjectID && Convert.ToInt32(x["member_id"]) == iUserID);
                        if (drThumbnailPackageArray.Count() > 0)
                        {
                            DataRow drThumbnail = drThumbnailPackageArray.ElementAt(0);
                            if (drThumbnail["thumbnail"] != DBNull.Value)
                            {
                                string sThumbnailBase64 = drThumbnail["thumbnail"].ToString();
                                if (sThumbnailBase64.Length > 0)
                                {
                                    // The thumbnail column holds Base64 text; malformed text makes
                                    // Convert.FromBase64String throw and stops the export.
                                    aThumbnailImageData = Convert.FromBase64String(sThumbnailBase64);
                                }
                            }
                        }
                    }

                    // The file is named by project ID under Thumbnails/Packages, so for a project
                    // with several members who have images, the last one written stays on disk.
                    WriteThumbnailToFile("Packages", iProjectID, aThumbnailImageData, 0, workspaceExportOptions);

                    userElement2.Add(new XElement("AssetMetadata", dr["asset_metadata"].ToString()));
                    userElement2.Add(new XElement("FullAssetMetadata", dr["full_asset_metadata"].ToString()));

                    userElement2.Add(new XElement("SuperUser", dr["super_user"].ToString()));
                    userElement2.Add(new XElement("Name", dr["name"].ToString()));
                    userElement2.Add(new XElement("Login", dr["login"].ToString()));
                    userElement2.Add(new XElement("FirstName", dr["first_name"].ToString()));
                    userElement2.Add(new XElement("LastName", dr["last_name"].ToString()));
                    userElement2.Add(new XElement("Company", dr["company"].ToString()));
                    userElement2.Add(new XElement("DiallingCode", dr["dialling_code"].ToString()));
                    userElement2.Add(new XElement("TelephoneNumber", dr["telephone_number"].ToString()));
                    userElement2.Add(new XElement("Extension", dr["extension"].ToString()));
                    userElement2.Add(new XElement("Country", dr["country"].ToString()));
                    userElement2.Add(new XElement("License", dr["license"].ToString()));
                    userElement2.Add(new XElement("LicenseType", dr["license_type"].ToString()));
                    userElement2.Add(new XElement("UserRights", dr["user_rights"].ToString()));

                    // Returns before appending the current user, so a cancelled export leaves this
                    // project's Users element with only the users completed so far.
                    if (CancelExport)
                    {
                        return;
                    }

                    userElement.Add(userElement2);

                    // Progress combines the project index with how far through this project's
                    // users the loop is; with 4 projects, 2 users and a 5 percent base, project 1
                    // reports 28 then 40.
                    double dProjectFraction = (double)iCurrentProjectNumber / (double)iTotalProjects;
                    double dMemberFraction = (double)i / (double)iNumProjectUsers * ((double)1 / (double)iTotalProjects);
                    double dFractionDone = (dMemberFraction + dProjectFraction);
                    if (displayProgressMethod != null)
                    {
                        // Maps the fraction onto the range left after the loading phase: 0.25 * 95
                        // = 23.75, truncated to 23, plus 5 gives 28.
                        displayProgressMethod.Invoke(((int)(dFractionDone * (100 - iCurrentPercent))) + iCurrentPercent);
                    }
                }
            }
        }

        /// <summary>
        /// Turns the joined annotation and shape rows of one project into Annotation elements, each
        /// with its messages and an AnnotationShapes list.
        /// </summary>
        private static void generateAnnotations(DataTable dtAnnotations, DataTable dtAnnotationMessages, int iProjectID, XElement annotationElement, WorkspaceExportOptions workspaceExportOptions, cPostGresDatabase db)
        {
            // Tracks the annotation being filled; rows of one annotation must come one after
            // another, because a repeated ID after a different one starts a new Annotation
            // element.
            int? iCurrentAnnotationID = null;
            XElement shapeElement = null;
            if (dtAnnotations != null)
            {
                DataRow[] drAnnotationArray = dtAnnotations.Select("project_id = '" + iProjectID.ToString() + "'");
                for (int i = 0; i < drAnnotationArray.Count(); i++)
                {
                    DataRow drAnnotation = drAnnotationArray[i];

                    string sAnnotationID = drAnnotation["annotation_id"].ToString();
                    int iAnnotationID = Convert.ToInt32(sAnnotationID);

                    // Comparing an int with a null int? is false-safe, so the first row always
                    // opens a new annotation.
                    if (iAnnotationID != iCurrentAnnotationID)
                    {
                        XElement annotationElement2 = new XElement("Annotation");
                        annotationElement2.Add(new XAttribute("ID", sAnnotationID));
                        annotationElement2.Add(new XElement("ProjectID", drAnnotation["project_id"].ToString()));
                        annotationElement2.Add(new XElement("FrameNumberStart", drAnnotation["frame_number"].ToString()));
                        annotationElement2.Add(new XElement("FrameNumberEnd", drAnnotation["frame_number_end"].ToString()));
                        annotationElement2.Add(new XElement("TimecodeStart", drAnnotation["timecode"].ToString()));
                        annotationElement2.Add(new XElement("TimecodeEnd", drAnnotation["timecode_end"].ToString()));
                        annotationElement2.Add(new XElement("TimeStart", drAnnotation["time"].ToString()));
                        annotationElement2.Add(new XElement("TimeEnd", drAnnotation["time_end"].ToString()));
                        annotationElement2.Add(new XElement("UserName", drAnnotation["username"].ToString()));
                        annotationElement2.Add(new XElement("Colour", drAnnotation["colour"].ToString()));
                        DateTime dtAnnotationTimestamp = Convert.ToDateTime(drAnnotation["time_stamp"]);
                        annotationElement2.Add(new XElement("TimeStamp", dtAnnotationTimestamp.ToString(sDateFormat)));
                        annotationElement2.Add(new XElement("AnnotationText", drAnnotation["annotation_text"].ToString()));
                        annotationElement2.Add(new XElement("Priority", drAnnotation["priority"].ToString()));
                        annotationElement2.Add(new XElement("CTC", drAnnotation["ctc"].ToString()));
                        annotationElement2.Add(new XElement("Type", drAnnotation["type"].ToString()));
                        annotationElement2.Add(new XElement("SegmentData", drAnnotation["data_detection"].ToString()));

                        XElement messagesElement = new XElement("AnnotationMessages");
                        // Attachment thumbnails are fetched per annotation, only for the messages
                        // flagged as having one, in pages of iPageSize.
                        List<DataRow> liThumbnailPackages = new List<DataRow>();
                        if (dtAnnotationMessages != null && dtAnnotationMessages.Rows.Count > 0)
                        {
                            // Unquoted numeric filter combined with the thumbnail flag; the IDs
                            // gathered are sent message IDs.
                            DataRow[] drThumbnailAnnotationMessageArray = dtAnnotationMessages.Select("annotation_id = " + iAnnotationID.ToString() + " and thumbnail_exists=1");

                            int iNumThumbnailPages = (int)((double)drThumbnailAnnotationMessageArray.Count() / (double)iPageSize);
                            int iExtraThumbnails = (int)((double)drThumbnailAnnotationMessageArray.Count() % (double)iPageSize);
                            List<string> liThumbnailAnnotationMessageIDs = new List<string>();
                            foreach (DataRow drAnnotationMessage in drThumbnailAnnotationMessageArray)
                            {
                                string sSentAnnotationMessageID = drAnnotationMessage["sent_message_id"].ToString();
                                liThumbnailAnnotationMessageIDs.Add(sSentAnnotationMessageID);
                            }
                            if (drThumbnailAnnotationMessageArray != null && drThumbnailAnnotationMessageArray.Count() > 0)
                            {
                                for (int iThumbnailPageNum = 0; iThumbnailPageNum < iNumThumbnailPages; iThumbnailPageNum++)
                                {
                                    DataTable dtThumbnail = db.GetMessageAttachments(liThumbnailAnnotationMessageIDs, iThumbnailPageNum * iPageSize, iPageSize);
                                    foreach (DataRow drRow in dtThumbnail.Rows)
                                    {
                                        liThumbnailPackages.Add(drRow);
                                    }
                                }

                                DataTable dt = db.GetMessageAttachments(liThumbnailAnnotationMessageIDs, iNumThumbnailPages * iPageSize, iExtraThumbnails);
                                foreach (DataRow drRow in dt.Rows)
                                {
                                    liThumbnailPackages.Add(drRow);
                                }
                            }
                        }
                        // Messages are written before the shapes container is created, so in the
                        // XML AnnotationMessages comes before AnnotationShapes.
                        generateAnnotationMessages(dtAnnotationMessages, iAnnotationID, messagesElement, workspaceExportOptions, liThumbnailPackages, db);
                        annotationElement2.Add(messagesElement);

                        // Kept in a variable so the following rows of the same annotation can add
                        // their shapes to it.
                        shapeElement = new XElement("AnnotationShapes");
                        annotationElement2.Add(shapeElement);
                        annotationElement.Add(annotationElement2);
                        // Updated only when a new annotation starts, so further rows with this ID
                        // add shapes only.
                        iCurrentAnnotationID = iAnnotationID;
                    }

                    // Runs for the first row of each annotation as well, so its own shape is not
                    // lost.
                    if (shapeElement != null)
                    {
                        string sShapeID = drAnnotation["shape_id"].ToString();
                        // An empty shape_id, which a left join yields for an annotation without
                        // shapes, adds no AnnotationShape element.
                        if (!string.IsNullOrEmpty(sShapeID))
                        {
                            int iShapeID = Convert.ToInt32(sShapeID);
                            XElement shapeElement2 = new XElement("AnnotationShape");
                            shapeElement2.Add(new XAttribute("ID", sShapeID));

                            shapeElement2.Add(new XElement("AnnotationID", drAnnotation["original_annotation_id"].ToString()));
                            shapeElement2.Add(new XElement("Colour", drAnnotation["shape_colour"].ToString()));
                            shapeElement2.Add(new XElement("Shape", drAnnotation["shape"].ToString()));
                            shapeElement2.Add(new XElement("AnnotationShapeText", drAnnotation["annotation_shape_text"].ToString()));
                            shapeElement2.Add(new XElement("LineType", drAnnotation["line_type"].ToString()));
                            shapeElement2.Add(new XElement("LineThickness", drAnnotation["line_thickness"].ToString()));
                            shapeElement2.Add(new XElement("FontName", drAnnotation["font_name"].ToString()));
                            shapeElement2.Add(new XElement("FontSize", drAnnotation["font_size"].ToString()));
                            shapeElement2.Add(new XElement("Xpos", drAnnotation["xpos"].ToString()));
                            shapeElement2.Add(new XElement("Ypos", drAnnotation["ypos"].ToString()));
                            shapeElement2.Add(new XElement("Width", drAnnotation["width"].ToString()));
                            shapeElement2.Add(new XElement("Length", drAnnotation["length"].ToString()));
                            shapeElement2.Add(new XElement("OriginalHeight", drAnnotation["original_height"].ToString()));

                            shapeElement.Add(shapeElement2);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Groups the project's sent-message rows by sent_message_id into GeneralSentMessage
        /// elements, each holding attachment data and a GeneralReceivedMessages list, limited to
        /// the export date range.
        /// </summary>
        private static void generateGeneralMessages(DataTable dtGeneralMessages, int iProjectID, XElement generalMessageElement, WorkspaceExportOptions workspaceExportOptions, List<DataRow> thumbnailPages, cPostGresDatabase db)
        {
            // Rows of one sent message must be adjacent; each row adds at most one received
            // message to the current group.
            int? iCurrentMessageID = null;
            XElement messageElement = null;
            if (dtGeneralMessages != null)
            {
                DataRow[] drGeneralMessageArray = dtGeneralMessages.Select("project_id = '" + iProjectID.ToString() + "'");
                for (int i = 0; i < drGeneralMessageArray.Count(); i++)
                {
                    DataRow drGeneralMessage = drGeneralMessageArray[i];

                    string sMessageID = drGeneralMessage["sent_message_id"].ToString();
                    int iMessageID = Convert.ToInt32(sMessageID);

                    // A change of ID starts a new sent message; the first row always does, since
                    // the int? starts as null.
                    if (iMessageID != iCurrentMessageID)
                    {
                        // Reset here so that when the new message falls outside the date range,
                        // its received rows are skipped instead of being added to the previous
                        // message.
                        messageElement = null;
                        XElement messageElement2 = new XElement("GeneralSentMessage");

                        bool bSetToSystem = false;
                        // A sender whose login is "system", in any case and with surrounding
                        // spaces, gets "system" as SenderID instead of a numeric ID.
                        if (drGeneralMessage["login"].ToString().ToLower().Trim() == "system")
                        {
                            bSetToSystem = true;
                        }

                        messageElement2.Add(new XAttribute("ID", sMessageID));
                        messageElement2.Add(new XElement("StatusID", drGeneralMessage["status_id"].ToString()));
                        messageElement2.Add(new XElement("MessageText", drGeneralMessage["message_text"].ToString()));
                        if (bSetToSystem)
                        {
                            messageElement2.Add(new XElement("SenderID", "system"));
                        }
                        else
                        {
                            messageElement2.Add(new XElement("SenderID", drGeneralMessage["sender_id"].ToString()));
                        }
                        messageElement2.Add(new XElement("Sender", drGeneralMessage["login"].ToString()));
                        DateTime dtSentTime = Convert.ToDateTime(drGeneralMessage["sent_time"]);
                        messageElement2.Add(new XElement("SentTime", dtSentTime.ToString(sDateFormat)));
                        // The range check uses the sent time converted to local time, while
                        // SentTime above is written as stored.
                        DateTime dtLocalSentTime = Convert.ToDateTime(dtSentTime).ToLocalTime();

                        messageElement2.Add(new XElement("ProjectID", drGeneralMessage["project_id"].ToString()));

                        byte[] aThumbnailImageData = null;
                        int iAttachmentType = 0;
                        bool bFoundThumbnail = false;
                        // When thumbnails are off or no attachment row matches, the empty
                        // placeholder elements below are written instead, so every message has the
                        // same four attachment elements.
                        if (workspaceExportOptions.MessageBoardThumbnails && thumbnailPages != null)
                        {
                            // Matched by text comparison of the message ID, so both columns only
                            // need to format to the same string.
                            IEnumerable<DataRow> drThumbnailArray = thumbnailPages.Where(x => x["message_id"].ToString() == sMessageID);
                            if (drThumbnailArray.Count() > 0)
                            {
                                DataRow drThumbnail = drThumbnailArray.ElementAt(0);
                                // The attachment type must convert to a 16-bit integer.
                                iAttachmentType = Convert.ToInt16(drThumbnail["attachment_type"]);
                                messageElement2.Add(new XElement("AttachmentType", iAttachmentType.ToString()));
                                byte[] aAttachment = null;
                                if (drThumbnail["attachment"] != DBNull.Value)
                                {
                                    // The attachment column must hold raw bytes for this cast; it
                                    // is then embedded in the XML as Base64.
                                    aAttachment = (byte[])drThumbnail["attachment"];
                                }

                                if (aAttachment != null)
                                {
                                    // Full attachment content goes into the XML, so large
                                    // attachments make the export file correspondingly large.
                                    messageElement2.Add(new XElement("Attachment", Convert.ToBase64String(aAttachment)));
                                }
                                else
                                {
                                    messageElement2.Add(new XElement("Attachment"));
                                }
                                messageElement2.Add(new XElement("Filename", drThumbnail["filename"].ToString()));
                                messageElement2.Add(new XElement("AttachmentProperties", drThumbnail["attachment_properties"].ToString()));

                                // The separate thumbnail column holds Base64 text and is decoded
                                // to bytes only for writing to disk.
                                if (drThumbnail["attachment_thumbnail"] != DBNull.Value)
                                {
                                    string sThumbnailBase64 = drThumbnail["attachment_thumbnail"].ToString();
                                    if (sThumbnailBase64.Length > 0)
                                    {
                                        aThumbnailImageData = Convert.FromBase64String(sThumbnailBase64);
                                    }
                                }
                                bFoundThumbnail = true;
                            }
                        }
                        // Placeholders keep the element layout identical whether or not an
                        // attachment was found.
                        if (!bFoundThumbnail)
                        {
                            messageElement2.Add(new XElement("AttachmentType", "0"));
                            messageElement2.Add(new XElement("Attachment"));
                            messageElement2.Add(new XElement("Filename"));
                            messageElement2.Add(new XElement("AttachmentProperties"));
                        }

                        // Messages outside the local-time range are built but never appended, and
                        // neither their thumbnail file nor their received messages are written.
                        if (dtLocalSentTime >= workspaceExportOptions.StartDate && dtLocalSentTime <= workspaceExportOptions.EndDate)
                        {
                            if (aThumbnailImageData != null)
                            {
                                WriteThumbnailToFile("GeneralMessages", iMessageID, aThumbnailImageData, iAttachmentType, workspaceExportOptions);
                            }

                            messageElement2.Add(new XElement("FolderLocation", drGeneralMessage["folder_location"].ToString()));
                            messageElement2.Add(new XElement("AttachmentDownloadedPath", drGeneralMessage["sent_attachment_downloaded_path"].ToString()));
                            XElement smartPackageMessageElement = new XElement("GeneralReceivedMessages");
                            messageElement2.Add(smartPackageMessageElement);

                            generalMessageElement.Add(messageElement2);
                            // From here on, the following rows with the same sent ID add their
                            // recipients under this element.
                            messageElement = smartPackageMessageElement;
                        }
                    }

                    // Also applies to the row that opened the group, so the first recipient is not
                    // dropped.
                    if (messageElement != null)
                    {
                        string sReceivedMessageID = drGeneralMessage["received_message_id"].ToString();
                        // An empty received_message_id, as for a message with no recipients, adds
                        // no received element.
                        if (!string.IsNullOrEmpty(sReceivedMessageID))
                        {
                            int iReceivedMessageID = Convert.ToInt32(sReceivedMessageID);
                            XElement receivedMessageElement2 = new XElement("GeneralReceivedMessage");
                            receivedMessageElement2.Add(new XAttribute("ID", sReceivedMessageID));
                            receivedMessageElement2.Add(new XElement("ReceiverID", drGeneralMessage["receiver_id"].ToString()));
                            receivedMessageElement2.Add(new XElement("MessageID", drGeneralMessage["original_sent_message_id"].ToString()));
                            receivedMessageElement2.Add(new XElement("MessageReceived", drGeneralMessage["message_received"].ToString()));
                            receivedMessageElement2.Add(new XElement("AttachmentDownloadedPath", drGeneralMessage["received_attachment_downloaded_path"].ToString()));

                            messageElement.Add(receivedMessageElement2);
                        }
                    }
                    // Updated on every row, unlike the annotation grouping, but with the same
                    // result because only a change of ID starts a new group.
                    iCurrentMessageID = iMessageID;
                }
            }
        }

        /// <summary>
        /// Writes an image to &lt;export folder&gt;/Thumbnails/&lt;subdir&gt;/&lt;id&gt;.png,
        /// converting ICO and BMP data to PNG first; a null byte array writes nothing.
        /// </summary>
        private static void WriteThumbnailToFile(string sSubdir, int iMessageID, byte[] attachmentThumbnailBytes, int iAttachmentType,
            WorkspaceExportOptions workspaceExportOptions)
        {
            if (attachmentThumbnailBytes != null)
            {
                // Taken from the export filename, so Filename must already be set, as the public
                // export methods do first.
                string sThumbnailsPdfDir = Path.GetDirectoryName(workspaceExportOptions.Filename);

                byte[] aPngImageData = attachmentThumbnailBytes;
                // Once in a while a corrupted icon or bitmap image gets saved into the thumbnail on the SQL database, first convert it to png
                ImageHelper.PictureFormatType t = ImageHelper.PictureFormatFromByteArray(aPngImageData);

                try
                {
                    // Only ICO and BMP are converted; any other detected format is written
                    // unchanged under the .png name.
                    if (t == ImageHelper.PictureFormatType.ICO)
                    {
                        aPngImageData = ImageHelper.ConvertIconToPNG(attachmentThumbnailBytes);
                    }
                    else if (t == ImageHelper.PictureFormatType.BMP)
                    {
                        aPngImageData = ImageHelper.ConvertBMPToPNG(aPngImageData);
                    }
                    else
                    {
                        aPngImageData = attachmentThumbnailBytes;
                    }
                }
                catch (Exception)
                {
                    aPngImageData = attachmentThumbnailBytes;
                }

                // The folder and file names come only from the subdir and ID, so the same ID in
                // the same subdir overwrites the previous file.
                String sDir = Path.Combine(sThumbnailsPdfDir, "Thumbnails", sSubdir);
                String sFile = Path.Combine(sDir, iMessageID.ToString() + ".png");
                try
                {
                    // CreateDirectory does nothing when the folder exists; errors from either call
                    // are swallowed, so a failed image write never stops the XML export.
                    Directory.CreateDirectory(sDir);
                    File.WriteAllBytes(sFile, aPngImageData);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Mirrors generateGeneralMessages for one annotation's messages: groups rows by
        /// sent_message_id, applies the date range, writes thumbnails under AnnotationMessages and
        /// nests received messages.
        /// </summary>
        private static void generateAnnotationMessages(DataTable dtAnnotationMessages, int iAnnotationID, XElement annotationMessageElement, WorkspaceExportOptions workspaceExportOptions, List<DataRow> thumbnailPages, cPostGresDatabase db)
        {
            int? iCurrentMessageID = null;
            XElement messageElement = null;
            if (dtAnnotationMessages != null)
            {
                DataRow[] drAnnotationMessageArray = dtAnnotationMessages.Select("annotation_id = '" + iAnnotationID.ToString() + "'");
                for (int i = 0; i < drAnnotationMessageArray.Count(); i++)
                {
                    DataRow drAnnotationMessage = drAnnotationMessageArray[i];

                    string sMessageID = drAnnotationMessage["sent_message_id"].ToString();
                    int iMessageID = Convert.ToInt32(sMessageID);

                    // A new group starts on each change of sent ID; messageElement is cleared so
                    // out-of-range messages do not inherit the previous message's recipients.
                    if (iMessageID != iCurrentMessageID)
                    {
                        messageElement = null;
                        XElement messageElement2 = new XElement("AnnotationSentMessage");
                        messageElement2.Add(new XAttribute("ID", sMessageID));
                        messageElement2.Add(new XElement("StatusID", drAnnotationMessage["status_id"].ToString()));
                        messageElement2.Add(new XElement("AnnotationID", drAnnotationMessage["annotation_id"].ToString()));
                        messageElement2.Add(new XElement("MessageText", drAnnotationMessage["message_text"].ToString()));

                        bool bSetToSystem = false;
                        if (drAnnotationMessage["login"].ToString().ToLower().Trim() == "system")
                        {
                            bSetToSystem = true;
                        }

                        if (bSetToSystem)
                        {
                            messageElement2.Add(new XElement("SenderID", "system"));
                        }
                        else
                        {
                            messageElement2.Add(new XElement("SenderID", drAnnotationMessage["sender_id"].ToString()));
                        }
                        messageElement2.Add(new XElement("Sender", drAnnotationMessage["login"].ToString()));
                        // Read once as an object and converted twice: once as stored for SentTime
                        // and once to local time for the range check.
                        var dt = drAnnotationMessage["sent_time"];
                        DateTime dtSentTime = Convert.ToDateTime(dt);
                        messageElement2.Add(new XElement("SentTime", dtSentTime.ToString(sDateFormat)));
                        // StartDate and EndDate are compared against this local value, so they
                        // must be given in local time too.
                        DateTime dtLocalSentTime = Convert.ToDateTime(dt).ToLocalTime();

                        byte[] aThumbnailImageData = null;
                        int iAttachmentType = 0;
                        bool bFoundThumbnail = false;

                        // Controlled by AnnotationMessageThumbnails rather than
                        // MessageBoardThumbnails; without it the placeholder attachment elements
                        // are written.
                        if (workspaceExportOptions.AnnotationMessageThumbnails && thumbnailPages != null)
                        {
                            IEnumerable<DataRow> drThumbnailArray = thumbnailPages.Where(x => x["message_id"].ToString() == sMessageID);
                            if (drThumbnailArray.Count() > 0)
                            {
                                DataRow drThumbnail = drThumbnailArray.ElementAt(0);
                                iAttachmentType = Convert.ToInt16(drThumbnail["attachment_type"]);
                                messageElement2.Add(new XElement("AttachmentType", iAttachmentType.ToString()));
                                byte[] aAttachment = null;
                                if (drThumbnail["attachment"] != DBNull.Value)
                                {
                                    aAttachment = (byte[])drThumbnail["attachment"];
                                }

                                if (aAttachment != null)
                                {
                                    messageElement2.Add(new XElement("Attachment", Convert.ToBase64String(aAttachment)));
                                }
                                else
                                {
                                    messageElement2.Add(new XElement("Attachment"));
                                }
                                messageElement2.Add(new XElement("Filename", drThumbnail["filename"].ToString()));
                                messageElement2.Add(new XElement("AttachmentProperties", drThumbnail["attachment_properties"].ToString()));

                                if (drThumbnail["attachment_thumbnail"] != DBNull.Value)
                                {
                                    string sThumbnailBase64 = drThumbnail["attachment_thumbnail"].ToString();
                                    if (sThumbnailBase64.Length > 0)
                                    {
                                        aThumbnailImageData = Convert.FromBase64String(sThumbnailBase64);
                                    }
                                }
                                bFoundThumbnail = true;
                            }
                        }
                        if (!bFoundThumbnail)
                        {
                            messageElement2.Add(new XElement("AttachmentType", "0"));
                            messageElement2.Add(new XElement("Attachment"));
                            messageElement2.Add(new XElement("Filename"));
                            messageElement2.Add(new XElement("AttachmentProperties"));
                        }

                        // Inclusive on both ends; with StartDate and EndDate left at
                        // default(DateTime), only a sent time equal to that value would pass.
                        if (dtLocalSentTime >= workspaceExportOptions.StartDate && dtLocalSentTime <= workspaceExportOptions.EndDate)
                        {
                            if (aThumbnailImageData != null)
                            {
                                WriteThumbnailToFile("AnnotationMessages", iMessageID, aThumbnailImageData, iAttachmentType,
                                     workspaceExportOptions);
                            }
                            messageElement2.Add(new XElement("FolderLocation", drAnnotationMessage["folder_location"].ToString()));
                            messageElement2.Add(new XElement("AttachmentDownloadedPath", drAnnotationMessage["sent_attachment_downloaded_path"].ToString()));

                            XElement annotationMessageMessageElement = new XElement("AnnotationReceivedMessages");
                            messageElement2.Add(annotationMessageMessageElement);
                            annotationMessageElement.Add(messageElement2);
                            // Later rows of the same sent message append their recipients to this
                            // container.
                            messageElement = annotationMessageMessageElement;
                        }
                    }

                    // Stays null for an out-of-range message, which drops all of its received
                    // rows.
                    if (messageElement != null)
                    {
                        string sReceivedMessageID = drAnnotationMessage["received_message_id"].ToString();
                        if (!string.IsNullOrEmpty(sReceivedMessageID))
                        {
                            int iReceivedMessageID = Convert.ToInt32(sReceivedMessageID);
                            XElement receivedMessageElement2 = new XElement("AnnotationReceivedMessage");
                            receivedMessageElement2.Add(new XAttribute("ID", sReceivedMessageID));
                            receivedMessageElement2.Add(new XElement("ReceiverID", drAnnotationMessage["receiver_id"].ToString()));
                            receivedMessageElement2.Add(new XElement("MessageID", drAnnotationMessage["original_sent_message_id"].ToString()));
                            receivedMessageElement2.Add(new XElement("MessageReceived", drAnnotationMessage["message_received"].ToString()));
                            receivedMessageElement2.Add(new XElement("AttachmentDownloadedPath", drAnnotationMessage["received_attachment_downloaded_path"].ToString()));

                            messageElement.Add(receivedMessageElement2);
                        }
                    }
                    // Recorded after handling the row, so the next row compares against this
                    // message's ID.
                    iCurrentMessageID = iMessageID;
                }
            }
        }
        #endregion
    }
}
