using System;
using System.Data;
using System.Linq;
using CommonControls.Code.MainPlayer.ApplicationSettings;
using CommonControls.Code.MainPlayer.Database;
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

        public PlayerDatabase()
        {
            IrisDB.cPostGresDatabase.Reset();
            Db = new cPostGresDatabase(Get("PGHOST"), Get("PGPORT"), Get("PGUSER"), Get("PGPASSWORD"), true, true);
            Db.BeginTransaction();
            Db.Setup();
            Db.PrepareIrisDB();
            Db.Commit();
            int groupID = Convert.ToInt32(Db.Groups_GetGroups().Rows[0]["group_id"]);
            UserID = Db.Users_InsertUser(1, groupID, "reviewer@example.com", "reviewer@example.com", "secret", IrisDB.cPostGresDatabase.AllPrivileges);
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

    public class PlayerDatabaseTests : IClassFixture<PlayerDatabase>
    {
        readonly PlayerDatabase fixture;
        cPostGresDatabase db => fixture.Db;

        public PlayerDatabaseTests(PlayerDatabase fixture)
        {
            this.fixture = fixture;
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
