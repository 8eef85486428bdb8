using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data;
using System.Linq;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Data;
using CommonControls.Code.MainPlayer.Database;
using CommonControls.Code.MainPlayer.EnvironmentManager.Data;
using Xunit;

namespace CommonControls.Tests
{
    /// <summary>
    /// The player's database ("Britedex QC Player" on the PostgreSQL of .ci/postgres.sh, read from
    /// PGHOST, PGPORT, PGUSER, PGPASSWORD), dropped and built anew as 021's dbsetup does, with one
    /// user.
    /// </summary>
    public class PlayerDatabase : IDisposable
    {
        public cPostGresDatabase Db { get; private set; }
        public int UserID { get; private set; }
        public int GroupID { get; private set; }

        public PlayerDatabase()
        {
            IrisDB.cPostGresDatabase.Reset();
            // Mono's WCF (the instance-sync test) can leave an ambient transaction on a pool thread
            // that Npgsql would enlist in; the database is built outside of any.
            using (new System.Transactions.TransactionScope(System.Transactions.TransactionScopeOption.Suppress))
                Db = new cPostGresDatabase(Get("PGHOST"), Get("PGPORT"), Get("PGUSER"), Get("PGPASSWORD"), true, true);
            Db.BeginTransaction();
            Db.Setup();
            Db.PrepareIrisDB();
            Db.Commit();
            GroupID = Convert.ToInt32(Db.Groups_GetGroups().Rows[0]["group_id"]);
            UserID = Db.Users_InsertUser(1, GroupID, "reviewer@example.com", "reviewer@example.com", "secret", IrisDB.cPostGresDatabase.AllPrivileges);
        }

        static string Get(string name)
        {
            string value = Environment.GetEnvironmentVariable(name);
            if (string.IsNullOrEmpty(value))
                throw new InvalidOperationException(name + " is not set: run `bash .ci/postgres.sh start` and source /var/tmp/iris-pg/env");
            return value;
        }

        public void Dispose()
        {
            Db.CloseConnection();
            IrisDB.cPostGresDatabase.Reset();
        }
    }

    // One database for the classes that use it, built once.
    [CollectionDefinition("PlayerDatabase")]
    public class PlayerDatabaseCollection : ICollectionFixture<PlayerDatabase> { }

    [Collection("PlayerDatabase")]
    public class PlayerDatabaseTests
    {
        readonly PlayerDatabase fixture;
        cPostGresDatabase db => fixture.Db;

        public PlayerDatabaseTests(PlayerDatabase fixture)
        {
            this.fixture = fixture;
        }

        // A workspace of the reviewer's with one project in it, as the player creates them.
        int NewProject(string name, out int workspaceID)
        {
            workspaceID = Convert.ToInt32(db.Workspace_CreateWorkspace(name + " " + Guid.NewGuid().ToString("N"), IrisDB.cPostGresDatabase.AllPrivileges, -1, fixture.UserID, null, 1)["ws_id"]);
            return Convert.ToInt32(db.InsertProjectBasedOnAssetsIntoWorkspace("[]", name, 1, fixture.UserID, workspaceID, false, 0)["proj_id"]);
        }

        [Fact]
        public void ProjectIsCreatedWithMembersAndReopened()
        {
            int projectID = NewProject("Feature", out _);
            int memberID = db.Users_InsertUser(1, fixture.GroupID, "member", "member." + Guid.NewGuid().ToString("N") + "@example.com", "secret", IrisDB.cPostGresDatabase.AllPrivileges);
            db.ProjectMembers_AddAndRemoveProjectMembers(projectID, new List<IrisUser> { new IrisUser() { ID = memberID, rights = 3 } }, null);

            var members = db.ProjectMembers_GetMembersByProjectID(projectID).Rows.Cast<DataRow>().ToDictionary(r => Convert.ToInt32(r["member_id"]), r => Convert.ToInt32(r["user_rights"]));
            Assert.Equal(3, members[memberID]);
            Assert.Contains(fixture.UserID, members.Keys);
            // The member opens the project: its details come back for that member.
            Assert.Equal(projectID, Convert.ToInt32(db.Project_GetProjectDetailsAndPersonalProjectDetails(projectID, memberID, false).Rows.Cast<DataRow>().Single()["project_id"]));

            // Removing the member leaves the owner alone.
            db.ProjectMembers_AddAndRemoveProjectMembers(projectID, null, new[] { memberID });
            Assert.Equal(new[] { fixture.UserID }, db.ProjectMembers_GetMembersByProjectID(projectID).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["member_id"])));
        }

        [Fact]
        public void UsersAddedToAWorkspaceBecomeMembersOfItsProjects()
        {
            int projectID = NewProject("Episode", out int workspaceID);
            int[] added = new[] { "editor", "colourist" }.Select(name => db.Users_InsertUser(1, fixture.GroupID, name, name + "." + Guid.NewGuid().ToString("N") + "@example.com", "secret", IrisDB.cPostGresDatabase.AllPrivileges)).ToArray();
            var users = added.Select(id => new WorkspaceDetails.WorkspaceUser { workspaceUser = new IrisUser() { ID = id, individualRights = 3 } }).ToList();
            var owner = new List<WorkspaceDetails.WorkspaceUser> { new WorkspaceDetails.WorkspaceUser { workspaceUser = new IrisUser() { ID = fixture.UserID, individualRights = IrisDB.cPostGresDatabase.AllPrivileges } } };

            db.ProjectMembers_AddAndRemoveProjectMembers(workspaceID, users, null, owner);

            var members = db.ProjectMembers_GetMembersByProjectID(projectID).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["member_id"])).ToList();
            Assert.Contains(added[0], members);
            Assert.Contains(added[1], members);

            // With no member to refresh, or nothing at all to do, the call changes nothing.
            db.ProjectMembers_AddAndRemoveProjectMembers(workspaceID, users, null, null);
            db.ProjectMembers_AddAndRemoveProjectMembers(workspaceID, null, null, null);
            Assert.Equal(members.Count, db.ProjectMembers_GetMembersByProjectID(projectID).Rows.Count);
        }

        [Fact]
        public void ProjectIsMovedToAnotherWorkspace()
        {
            int projectID = NewProject("Trailer", out int fromID);
            NewProject("Other", out int toID);

            db.Workspace_ReparentProjects(new ObservableCollection<BaseNode> { new BaseNode() { ID = projectID } }, new WorkspaceNode() { ID = toID }, fixture.UserID);

            Assert.Equal(toID, db.GetWorkspaceIDFromProjectID(projectID));
            Assert.Empty(db.GetProjectsFromWorkspace(fromID).Rows);
        }

        [Fact]
        public void EnvironmentProfileIsSavedAndReadBack()
        {
            var data = new EnvironmentData() { DockingLayout = new EnvironmentData.DockingLayoutSetting() { layoutXML = "<LayoutRoot />" } };
            var saved = db.EnvironmentProfile_SaveNew(fixture.UserID, new IrisDB.cPostGresDatabase.EnvironmentProfile_Data() { description = "Grading ", data_json = data.Serialize() });
            Assert.Equal(IrisDB.cPostGresDatabase.EnvironmentProfile_SaveProfileResult.State.SUCCESS, saved.state);

            var profile = db.EnvironmentProfile_GetProfile(fixture.UserID, null, saved.saveNewID.Value);
            Assert.Equal("Grading", profile.description);
            Assert.Equal("<LayoutRoot />", EnvironmentData.Deserialize(profile.data_json).DockingLayout.layoutXML);
        }

        [Fact]
        public void DockingLayoutIsSavedAndReadBackAndASecondOfTheSameNameRefused()
        {
            var layout = new MainDockingManager.OnlineDockingLayoutData()
            {
                description = " Review ",
                data = new MainDockingManager.DockingLayoutData.JsonData() { xml = "<LayoutRoot />" }
            };
            db.DockingLayout_SaveNew(layout, fixture.UserID);

            var row = db.DockingLayout_LoadLayouts(fixture.UserID, null).Rows.Cast<DataRow>().Single(r => r["description"].ToString() == "Review");
            Assert.Equal("<LayoutRoot />", MainDockingManager.DockingLayoutData.DeserializeData(row["layout_json"].ToString()).xml);

            var sameName = new MainDockingManager.OnlineDockingLayoutData()
            {
                description = "REVIEW",
                data = new MainDockingManager.DockingLayoutData.JsonData() { xml = "<LayoutRoot />" }
            };
            Assert.Throws<cPostGresDatabase.DockingLayout_SameDescriptionExistException>(() => db.DockingLayout_SaveNew(sameName, fixture.UserID));
        }

        [Fact]
        public void MetadataTemplatesAreStoredUnderUniqueNames()
        {
            var first = db.MetadataTemplates_CreateTemplate(fixture.UserID);
            var second = db.MetadataTemplates_CreateTemplate(fixture.UserID);
            Assert.NotEqual(first.description, second.description);

            var stored = db.MetadataTemplates_GetTemplates(fixture.UserID).Rows.Cast<DataRow>().Select(r => Convert.ToInt32(r["id"])).ToList();
            Assert.Contains(first.onlineData.id, stored);
            Assert.Contains(second.onlineData.id, stored);

            // Renaming the second to the first's name (in other case) is refused and changes nothing.
            string secondName = second.description;
            second.description = first.description.ToUpper();
            Assert.ThrowsAny<Exception>(() => db.MetadataTemplates_SaveTemplate(fixture.UserID, second));
            var row = db.MetadataTemplates_GetTemplates(fixture.UserID).Rows.Cast<DataRow>().Single(r => Convert.ToInt32(r["id"]) == second.onlineData.id);
            Assert.Equal(secondName, row["description"].ToString());
        }
    }
}
