using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using DatabaseCOM;
using Xunit;

namespace IrisDB.Tests
{
    [Collection("IrisDB")]
    public class IrisDBTests
    {
        const string AppID = "IrisDB.Tests";
        readonly IrisDatabase fixture;
        cPostGresDatabase db => fixture.Db;

        public IrisDBTests(IrisDatabase fixture)
        {
            this.fixture = fixture;
        }

        static string Unique(string name) => name + "-" + Guid.NewGuid().ToString("N").Substring(0, 8);

        int NewUser(string login, string password)
        {
            int groupID = Convert.ToInt32(db.Groups_GetGroups().Rows[0]["group_id"]);
            return db.Users_InsertUser(1, groupID, login, login, password, cPostGresDatabase.AllPrivileges);
        }

        [Fact]
        public void SetupAndPrepareBuildTheSchemaAndCanRunAgain()
        {
            Assert.True(db.TableExists("users"));
            Assert.True(db.TableExists("qc_result_status"));
            Assert.Equal(cPostGresDatabase.MinIrisClientVersion, db.System_GetSystemInfo("MinIrisVersion")["value1"].ToString().Trim());
            string besideAssembly = Path.GetDirectoryName(typeof(cPostGresDatabase).Assembly.Location);
            Assert.Equal(File.ReadAllBytes(Path.Combine(besideAssembly, "QCReportConfig.zip")), db.QCReport_GetConfig_ForIris(null).data);
            Assert.Equal(File.ReadAllBytes(Path.Combine(besideAssembly, "QCResultForm.zip")), db.QCResult_GetDefaultForm().data);
            // One user's customer code in two apps: two rows, not duplicates.
            int userID = NewUser(Unique("customer") + "@example.com", "pw");
            db.Users_UpdateUserCustomerID(userID, "CODE", "App1");
            db.Users_UpdateUserCustomerID(userID, "CODE", "App2");

            db.BeginTransaction();
            db.Setup();
            db.PrepareIrisDB();
            db.Commit();
            Assert.Single(db.QCReport_GetConfig(null, new[] { cPostGresDatabase.QCReport_ConfigID.DefaultFromInstaller }));
            using (var connector = new cNpgsqlConnector(Server.ConnectionString(cPostGresDatabase.DBName)))
                Assert.Equal(2, connector.ExecuteSQL_to<int>("select count(*) from userdomainrelationship where user_id = @user", new Dictionary<string, object> { { "@user", userID } }));
        }

        [Fact]
        public void AdminAndUserLogInAndResetPassword()
        {
            string admin = Unique("admin") + "@example.com";
            db.SetAdmin(admin, "first");
            db.SetAdmin(admin, "second");
            Assert.Null(db.Users_GetUserByLogin(admin, "first"));
            Assert.NotNull(db.Users_GetUserByLogin(admin, "second"));

            string login = Unique("user") + "@example.com";
            NewUser(login, "secret");
            Assert.Single(db.Users_GetLocalUserDetailsByLogin(login, "secret", AppID).Rows);
            Assert.Null(db.Users_GetLocalUserDetailsByLogin(login, "wrong", AppID));

            int userID = Convert.ToInt32(db.PasswordReset_GetUserByEmail(login.ToUpper())["user_id"]);
            db.PasswordReset_UpdatePassword(userID, "renewed");
            Assert.Null(db.Users_GetUserByLogin(login, "secret"));
            Assert.Equal(userID, Convert.ToInt32(db.Users_GetUserByLogin(login, "renewed")["user_id"]));
        }

        [Fact]
        public void GroupProjectMembersAndWorkspaceTreeWithCopy()
        {
            int organisationID = db.Organisations_InsertOrganisation(1, Unique("org"));
            int groupID = db.Groups_InsertGroup(1, organisationID, Unique("group"), 0, cPostGresDatabase.AllPrivileges);
            int ownerID = NewUser(Unique("owner") + "@example.com", "pw");
            int memberID = NewUser(Unique("member") + "@example.com", "pw");
            db.Groups_UpdateUserGroup(groupID, memberID);

            int folderID = db.Workspace_InsertFolder(Unique("folder"), DateTime.Now.ToString("MM-dd-yyyy HH:mm:ss"), 0, ownerID);
            string workspaceName = Unique("workspace");
            int workspaceID = Convert.ToInt32(db.Workspace_CreateWorkspace(workspaceName, cPostGresDatabase.AllPrivileges, folderID, ownerID, new List<int> { groupID }, 1)["ws_id"]);
            int projectID = Convert.ToInt32(db.InsertProjectBasedOnAssetsIntoWorkspace("[]", "project", 1, ownerID, workspaceID, false, 0)["proj_id"]);
            db.ProjectMembers_InsertProjectMember(projectID, memberID, 3);

            Assert.Equal(workspaceID, db.Workspaces_GetWorkspaceIDFromProjectID(projectID));
            Assert.Contains(memberID, db.ProjectMembers_GetMembersByProjectID(projectID).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["member_id"])));

            // The member also joins the workspace; the copy keeps his own rights.
            using (var connector = new cNpgsqlConnector(Server.ConnectionString(cPostGresDatabase.DBName)))
                connector.ExecuteNonQuery("select add_user_to_workspace(@ws, @member, 3)", new Dictionary<string, object> { { "@ws", workspaceID }, { "@member", memberID } });

            // The copy stays in the workspace and takes the workspace's members.
            int copyID = db.Projects_CopyProject(projectID);
            Assert.Equal("Copy of project", db.Project_GetProjectDetails(copyID).Rows[0]["name"].ToString());
            Assert.Equal(workspaceID, db.Workspaces_GetWorkspaceIDFromProjectID(copyID));
            Assert.Contains(ownerID, db.ProjectMembers_GetMembersByProjectID(copyID).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["member_id"])));
            Assert.Equal(3, Convert.ToInt32(db.ProjectMembers_GetMembersByProjectID(copyID).Rows.Cast<DataRow>().Single(r => Convert.ToInt32(r["member_id"]) == memberID)["user_rights"]));
        }

        [Fact]
        public void ProjectRequiringHarvestingIsMarkedForHarvestForTheMembers()
        {
            int ownerID = NewUser(Unique("harvester") + "@example.com", "pw");
            int workspaceID = Convert.ToInt32(db.Workspace_CreateWorkspace(Unique("harvest"), cPostGresDatabase.AllPrivileges, -1, ownerID, null, 1)["ws_id"]);
            int projectID = Convert.ToInt32(db.InsertProjectBasedOnAssetsIntoWorkspace("[]", "harvested", 1, ownerID, workspaceID, true, 0)["proj_id"]);

            Assert.Equal(1, Convert.ToInt32(db.Project_GetProjectPersonalProjectDetails(projectID).Rows.Cast<DataRow>()
                .Single(r => Convert.ToInt32(r["member_id"]) == ownerID)["harvested_state"]));
        }

        [Fact]
        public void UserWithoutGroupsSeesHisOwnWorkspaceRights()
        {
            int ownerID = NewUser(Unique("loner") + "@example.com", "pw");
            int workspaceID = Convert.ToInt32(db.Workspace_CreateWorkspace(Unique("own"), 3, -1, ownerID, null, 1)["ws_id"]);

            DataRow row = db.GetWorkspacesAndParentsBasedOnGroupIDs(cPostGresDatabase.AllPrivileges, ownerID, null, new List<int> { 1 }).Rows.Cast<DataRow>()
                .Single(r => Convert.ToInt32(r["workspace_id"]) == workspaceID && Convert.ToInt32(r["type"]) == 1);
            Assert.Equal(3, Convert.ToInt32(row["user_rights"]));
        }

        [Fact]
        public void BulkWorkspaceCopyPutsTheProjectCopiesInTheNewWorkspace()
        {
            int ownerID = NewUser(Unique("copier") + "@example.com", "pw");
            int workspaceID = Convert.ToInt32(db.Workspace_CreateWorkspace(Unique("source"), cPostGresDatabase.AllPrivileges, -1, ownerID, null, 1)["ws_id"]);
            db.InsertProjectBasedOnAssetsIntoWorkspace("[]", "copied project", 1, ownerID, workspaceID, false, 0);

            int copyID;
            using (var connector = new cNpgsqlConnector(Server.ConnectionString(cPostGresDatabase.DBName)))
                copyID = connector.ExecuteSQL_to<int>("select ws_id from copy_workspace_into_folder(@ids, -1, @owner)", new Dictionary<string, object> { { "@ids", workspaceID.ToString() }, { "@owner", ownerID } });

            Assert.Equal("copied project", db.Workspaces_GetProjectsFromWorkspace(copyID).Rows.Cast<DataRow>().Single()["name"].ToString());
            Assert.Single(db.Workspaces_GetProjectsFromWorkspace(workspaceID).Rows);
        }

        [Fact]
        public void AnnotationWithoutMessagesIsNamedInTheBlankMessageRows()
        {
            int ownerID = NewUser(Unique("annotator") + "@example.com", "pw");
            int workspaceID = Convert.ToInt32(db.Workspace_CreateWorkspace(Unique("notes"), cPostGresDatabase.AllPrivileges, -1, ownerID, null, 1)["ws_id"]);
            int projectID = Convert.ToInt32(db.InsertProjectBasedOnAssetsIntoWorkspace("[]", "notes", 1, ownerID, workspaceID, false, 0)["proj_id"]);
            DataTable annotation = db.Annotations_InsertAnnotations(new List<cPostGresDatabase.AnnotationDetails> { new cPostGresDatabase.AnnotationDetails {
                NewProjectID = projectID, FrameNumber = 1, FrameNumberEnd = 2, Username = "annotator", Colour = "#FF0000",
                TimeStamp = "2024-05-06 07:08:09", AnnotationText = "no replies", Priority = 1, Type = cPostGresDatabase.ANN_TYPE.STANDARD } });

            DataRow blank = db.Messages_GetMessagesByProjectIDIncBlankMessages(projectID).Rows.Cast<DataRow>().Single();
            Assert.Equal(DBNull.Value, blank["message_id"]);
            Assert.Equal(Convert.ToInt32(annotation.Rows[0]["annotation_id"]), Convert.ToInt32(blank["annotation_id"]));
        }

        [Fact]
        public void GroupFeaturesAreReadForTheUsersGroups()
        {
            int organisationID = db.Organisations_InsertOrganisation(1, Unique("org"));
            int groupID = db.Groups_InsertGroup(1, organisationID, Unique("group"), 0, cPostGresDatabase.AllPrivileges);
            int otherGroupID = db.Groups_InsertGroup(1, organisationID, Unique("group"), 0, cPostGresDatabase.AllPrivileges);
            using (var connector = new cNpgsqlConnector(Server.ConnectionString(cPostGresDatabase.DBName)))
            {
                connector.ExecuteNonQuery("insert into group_features (feature_id, group_id) values (3, @group), (5, @group), (5, @other)",
                    new Dictionary<string, object> { { "@group", groupID }, { "@other", otherGroupID } });
            }

            // Sign-in reads the features of all the user's groups, each once.
            Assert.Equal(new[] { 3, 5 }, db.Groups_GetGroupFeaturesFromGroups(new List<int> { groupID, otherGroupID }).OrderBy(f => f));
            Assert.Equal(new[] { 5 }, db.Groups_GetActiveDirectoryGroupFeatures(otherGroupID));
        }

        [Fact]
        public void MessageIsSentAndReceived()
        {
            int senderID = NewUser(Unique("sender") + "@example.com", "pw");
            int receiverID = NewUser(Unique("receiver") + "@example.com", "pw");
            int workspaceID = Convert.ToInt32(db.Workspace_CreateWorkspace(Unique("chat"), cPostGresDatabase.AllPrivileges, -1, senderID, null, 1)["ws_id"]);
            int projectID = Convert.ToInt32(db.InsertProjectBasedOnAssetsIntoWorkspace("[]", "chat", 1, senderID, workspaceID, false, 0)["proj_id"]);

            int messageID = Convert.ToInt32(db.GeneralMessages_InsertGeneralMessage("hello", senderID, projectID)["mess_id"]);
            int receivedID = db.GeneralReceivedMessages_InsertGeneralReceivedMessage(receiverID, messageID, false);

            DataRow waiting = db.GeneralReceivedMessages_GetNewGeneralReceivedMessages(receiverID, projectID).Rows.Cast<DataRow>().Single();
            Assert.Equal("hello", waiting["message_text"].ToString().Trim());
            db.GeneralReceivedMessages_SetGeneralReceivedMessageAsReceived(receivedID);
            Assert.Empty(db.GeneralReceivedMessages_GetNewGeneralReceivedMessages(receiverID, projectID).Rows);
            db.GeneralReceivedMessages_UpdateGeneralReceivedMessage(receivedID, receiverID, messageID, false);
            Assert.Single(db.GeneralReceivedMessages_GetNewGeneralReceivedMessages(receiverID, projectID).Rows);
        }

        [Fact]
        public void DomainLicenceIsStoredAndRead()
        {
            string code = Unique("CODE");
            int userID = NewUser(Unique("licensed") + "@example.com", "pw");
            db.LicenseImporter_UpdateLicenses(new List<LicenceActivationCodeRelationship> { new LicenceActivationCodeRelationship { ActivationCode = code, License = "licence-text" } },
                (list, existing, toDelete) => { });
            db.Domain_InsertUserIntoDomain(userID, code);

            Assert.True(db.Domain_DomainCodeExists(code));
            Assert.Equal("licence-text", db.Domain_GetDomainLicenseDetails(code).Rows[0]["license"]);
            Assert.Equal("licence-text", db.Users_GetDomainLicensesByUser(userID).Rows[0]["domainlicense"]);
        }

        [Fact]
        public void LogEntryIsWrittenAndReadBack()
        {
            string text = Unique("log");
            DateTime start = DateTime.Now.AddMinutes(-1);
            int logID = db.LogUser("tester", cPostGresDatabase.LogLevel.WARNING, text, "1.0", AppID);

            DataRow row = db.GetLogs(start, DateTime.Now.AddMinutes(1)).Rows.Cast<DataRow>().Single(r => Convert.ToInt32(r["log_id"]) == logID);
            Assert.Equal(text, row["log_text"].ToString());
            Assert.Equal("WARNING", row["severity"].ToString().Trim());
        }

        [Fact]
        public void StoredFrameIsReadAsBase64()
        {
            byte[] frame = { 0x89, 0x50, 0x4e, 0x47, 1, 2, 3 };
            long frameID;
            using (var connector = new cNpgsqlConnector(Server.ConnectionString(cPostGresDatabase.DBName)))
            {
                frameID = connector.ExecuteSQL_to<long>("insert into proxy_frames (frame) values (@frame) returning frame_id", new Dictionary<string, object> { { "@frame", frame } });
            }

            Assert.Equal(frame.Length, db.COMGetFrame(frameID, out string image));
            Assert.Equal(Convert.ToBase64String(frame), image);
            Assert.Null(db.GetFrame(frameID + 1000));
        }
    }
}
