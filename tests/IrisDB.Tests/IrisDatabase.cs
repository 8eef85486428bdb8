using System;
using Xunit;

namespace IrisDB.Tests
{
    /// <summary>
    /// The Iris database on the test server, dropped and built anew once for the collection:
    /// Instance(..., create) then Setup() and PrepareIrisDB() in one transaction, as 021's
    /// dbsetup does.
    /// </summary>
    public class IrisDatabase : IDisposable
    {
        public cPostGresDatabase Db { get; private set; }

        public IrisDatabase()
        {
            Db = Build();
        }

        public static cPostGresDatabase Build()
        {
            cPostGresDatabase.Reset();
            cPostGresDatabase db = cPostGresDatabase.Instance(Server.Host, Server.Port, Server.User, Server.Password, true, true);
            db.BeginTransaction();
            db.Setup();
            db.PrepareIrisDB();
            db.Commit();
            return db;
        }

        public void Dispose()
        {
            Db.CloseConnection();
            cPostGresDatabase.Reset();
        }
    }

    [CollectionDefinition("IrisDB")]
    public class IrisDatabaseCollection : ICollectionFixture<IrisDatabase>
    {
    }
}
