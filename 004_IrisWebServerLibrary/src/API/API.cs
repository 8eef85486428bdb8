/*
 * Writes an API server config to the Postgres database in one transaction. A null database is
 * ignored, and any failure rolls back and is swallowed, so callers never see an error.
 */
using IrisDB;
using IrisDB.API;

namespace IrisWebServerLibrary.API
{
    internal class API
    {
        public static void UpdateAPIServerConfig(cPostGresDatabase db, APIServerConfig config)
        {
            if(db == null)
            {
                return;
            }

            try
            {
                db.BeginTransaction();
                db.APIServer_UpdateAPIServerConfig(config);
                db.Commit();
            }
            catch(System.Exception)
            {
                db.Rollback();
            }
        }
    }
}
