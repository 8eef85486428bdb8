using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using Xunit;

namespace IrisDB.Tests
{
    [Collection("IrisDB")]
    public class WorkspaceExportImportTests
    {
        readonly IrisDatabase fixture;

        public WorkspaceExportImportTests(IrisDatabase fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void WorkspaceExportedToXmlIsImportedIntoAFreshDatabase()
        {
            cPostGresDatabase db = fixture.Db;
            int groupID = Convert.ToInt32(db.Groups_GetGroups().Rows[0]["group_id"]);
            int userID = db.Users_InsertUser(1, groupID, "Exporter", "exporter@example.com", "pw", cPostGresDatabase.AllPrivileges);
            int workspaceID = Convert.ToInt32(db.Workspace_CreateWorkspace("Exported workspace", cPostGresDatabase.AllPrivileges, -1, userID, null, 1)["ws_id"]);
            int projectID = Convert.ToInt32(db.InsertProjectBasedOnAssetsIntoWorkspace("[]", "Exported project", 1, userID, workspaceID, false, 0)["proj_id"]);
            DataTable annotation = db.Annotations_InsertAnnotations(new List<cPostGresDatabase.AnnotationDetails> { new cPostGresDatabase.AnnotationDetails {
                NewProjectID = projectID, FrameNumber = 25, FrameNumberEnd = 50, Username = "exporter@example.com", Colour = "#FF0000",
                TimeStamp = "2024-05-06 07:08:09", AnnotationText = "scratch on frame", Priority = 2, Type = cPostGresDatabase.ANN_TYPE.STANDARD } });
            db.Annotations_InsertAnnotationShapes(new List<cPostGresDatabase.AnnotationShapeDetails> { new cPostGresDatabase.AnnotationShapeDetails {
                NewAnnotationID = Convert.ToInt32(annotation.Rows[0]["annotation_id"]), Colour = "#00FF00", Shape = 1, Xpos = 1, Ypos = 2, Width = 3, Length = 4 } });
            db.GeneralMessages_InsertGeneralMessage("see the scratch", userID, projectID);

            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "export.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Messages are exported only when sent within StartDate..EndDate.
            var options = new WorkspacesExporter.WorkspaceExportOptions { StartDate = DateTime.Now.AddDays(-1), EndDate = DateTime.Now.AddDays(1) };
            WorkspacesExporter.ExportWorkspacesToXML(db, workspaceID, file, options);

            db.CloseConnection();
            cPostGresDatabase fresh = IrisDatabase.Build();
            try
            {
                Assert.Null(fresh.Users_GetUserByEmail("exporter@example.com"));
                WorkspacesImporter.ImportWorkspacesFromXML(file, WorkspacesImporter.LoadWorkspaceXML(file), fresh);

                int importedUserID = Convert.ToInt32(fresh.Users_GetUserByEmail("exporter@example.com")["user_id"]);
                DataRow workspace = fresh.Workspaces_GetWorkspacesByUserID(importedUserID, new List<int> { 1 }).Rows.Cast<DataRow>().Single();
                Assert.StartsWith("Exported workspace (imported on ", workspace["name"].ToString());
                int importedWorkspaceID = Convert.ToInt32(workspace["workspace_id"]);
                DataRow project = fresh.Workspaces_GetProjectsFromWorkspace(importedWorkspaceID).Rows.Cast<DataRow>().Single();
                Assert.Equal("Exported project", project["name"].ToString());
                int importedProjectID = Convert.ToInt32(project["project_id"]);
                DataRow importedAnnotation = fresh.annotations_GetAnnotationsAndShapes(new List<int> { importedProjectID }, new WorkspacesExporter.WorkspaceExportOptions()).Rows.Cast<DataRow>().Single();
                Assert.Equal("scratch on frame", importedAnnotation["annotation_text"]);
                Assert.Equal(4.0, Convert.ToDouble(importedAnnotation["length"]));
                Assert.Equal("see the scratch", fresh.GeneralMessages_GetGeneralMessages(importedUserID, importedProjectID).Rows[0]["message_text"].ToString().Trim());
            }
            finally
            {
                fixture.Db.OpenConnection();
            }
        }

        [Fact]
        public void EveryWorkspaceInTheFileIsImported()
        {
            cPostGresDatabase db = fixture.Db;
            int groupID = Convert.ToInt32(db.Groups_GetGroups().Rows[0]["group_id"]);
            string login = "importer-" + Guid.NewGuid().ToString("N").Substring(0, 8) + "@example.com";
            int userID = db.Users_InsertUser(1, groupID, "Importer", login, "pw", cPostGresDatabase.AllPrivileges);
            var details = new[] { "First", "Second" }.Select(name => new WorkspacesExporter.WorkspaceExportDetails { Export = true, Name = name,
                OriginalID = Convert.ToInt32(db.Workspace_CreateWorkspace(name, cPostGresDatabase.AllPrivileges, -1, userID, null, 1)["ws_id"]) }).ToList();

            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "export.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            WorkspacesExporter.ExportWorkspacesToXML(db, details, file, new WorkspacesExporter.WorkspaceExportOptions(), null);
            WorkspacesImporter.ImportWorkspacesFromXML(file, WorkspacesImporter.LoadWorkspaceXML(file), db);

            Assert.Equal(new[] { "First", "Second" }, db.Workspaces_GetWorkspacesByUserID(userID, new List<int> { 1 }).Rows.Cast<DataRow>()
                .Select(r => r["name"].ToString()).Where(n => n.Contains(" (imported on ")).Select(n => n.Substring(0, n.IndexOf(' '))).OrderBy(n => n));
        }
    }
}
