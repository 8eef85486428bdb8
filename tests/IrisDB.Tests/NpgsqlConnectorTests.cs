/*
 * Exercises cNpgsqlConnector on its own against the server's postgres database. The tests cover
 * parameter binding with list expansion, the result shapes the connector fills, its streaming
 * reader, transactions, and how server errors surface. xUnit builds a new instance for every test,
 * so each test gets its own connection and temp table. That table holds 1 "one", 2 "two" and 3
 * with a null name, and it ends with the session at Dispose.
 */
using System;
using System.Collections.Generic;
using System.Data;
using DatabaseCOM;
using Xunit;

namespace IrisDB.Tests
{
    public class NpgsqlConnectorTests : IDisposable
    {
        readonly cNpgsqlConnector db = new cNpgsqlConnector(Server.ConnectionString("postgres"));

        public NpgsqlConnectorTests()
        {
            db.ExecuteNonQuery("create temp table items (id int primary key, name text)");
            // The null value is stored as SQL NULL, which row 3 later reads back as DBNull.
            db.ExecuteNonQuery("insert into items values (@id0, @name0), (@id1, @name1), (@id2, @name2)",
                new Dictionary<string, object> { { "@id0", 1 }, { "@name0", "one" }, { "@id1", 2 }, { "@name1", "two" }, { "@id2", 3 }, { "@name2", null } });
        }

        public void Dispose() => db.Dispose();

        [Fact]
        public void SqlWithParametersFillsTableListDictionaryAndScalar()
        {
            // A list value is spread into one parameter per element.
            DataTable table = db.ExecuteSQL_to_DataTable("select id, name from items where id in (@ids) order by id",
                new Dictionary<string, object> { { "@ids", new List<int> { 1, 3 } } });
            // The list {1, 3} became two parameters, so ids 1 and 3 come back in order, and row
            // 3's null name reads as DBNull.
            Assert.Equal(new object[] { 1, 3 }, new[] { table.Rows[0]["id"], table.Rows[1]["id"] });
            Assert.Equal(DBNull.Value, table.Rows[1]["name"]);

            Assert.Equal(new List<string> { "one", "two" }, db.ExecuteSQL_to_List<string>("select name from items where name is not null order by id"));
            // id < 3 gives {1: "one", 2: "two"}, keyed by the first column.
            Assert.Equal("two", db.ExecuteSQL_to_Dictionary<int, string>("select id, name from items where id < @max", new Dictionary<string, object> { { "@max", 3 } })[2]);
            Assert.Equal(2, db.ExecuteSQL_to<int>("select id from items where name = @name", new Dictionary<string, object> { { "@name", "two" } }));
            // With no row, a string scalar comes back as an empty string, not null.
            Assert.Equal("", db.ExecuteSQL_to<string>("select name from items where id = 99"));
            // With no row, the DataRow result is null.
            Assert.Null(db.ExecuteSQL_to_DataRow("select * from items where id = 99"));
        }

        [Fact]
        public void ReaderStreamsSchemaThenRows()
        {
            var names = new List<string>();
            var rows = new List<List<Tuple<Type, object>>>();
            // The cast selects the dictionary overload for an empty parameter set. BuildCommand
            // prepares the command that FetchingDataReader then runs, so the order matters.
            db.BuildCommand("select id, name from items order by id", (Dictionary<string, object>)null);
            // The schema callback receives the column names first; the row callback then runs once
            // per row with a (type, value) pair per column.
            db.FetchingDataReader(schema => names.AddRange(schema), row => rows.Add(row));

            Assert.Equal(new[] { "id", "name" }, names);
            Assert.Equal(3, rows.Count);
            Assert.Equal(Tuple.Create(typeof(string), (object)"two"), rows[1][1]);
        }

        [Fact]
        public void CommitKeepsAndRollbackDiscards()
        {
            db.BeginTransaction();
            db.ExecuteNonQuery("insert into items values (10, 'kept')");
            db.Commit();
            db.BeginTransaction();
            db.ExecuteNonQuery("insert into items values (11, 'dropped')");
            db.Rollback();

            // Only id 10 survives; the rolled-back insert of 11 left nothing.
            Assert.Equal(new List<int> { 10 }, db.ExecuteSQL_to_List<int>("select id from items where id >= 10"));
        }

        [Fact]
        public void ServerErrorSurfacesAsNpgsqlException()
        {
            // Id 1 already exists, so the primary key rejects the row; ThrowsAny also accepts
            // subclasses of NpgsqlException.
            Assert.ThrowsAny<Npgsql.NpgsqlException>(() => db.ExecuteNonQuery("insert into items values (1, 'duplicate')"));
        }
    }
}
