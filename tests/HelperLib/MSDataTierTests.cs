/*
 * Runs MSDataTier against the testdb database of the shared SQL Server fixture. It covers the
 * query methods with each parameter form, error reporting, transactional and plain execution,
 * stored procedures, bulk work, paging and script generation. TierWithTable creates a fresh table
 * per test, while people and add_person must already exist in testdb. The tier reports failure
 * through its return value (null or false) and leaves the cause in ErrorMessage, which is why many
 * assertions pass db.ErrorMessage as their message.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using BackEnd.Tests.SqlServer;
using HelperLib.DAL;
using HelperLib.Data;
using HelperLib.Store;
using Xunit;

namespace BackEnd.Tests.HelperLib
{
    [Collection("SqlServer")]
    public class MSDataTierTests
    {
        private readonly SqlServerFixture server;

        public MSDataTierTests(SqlServerFixture server)
        {
            this.server = server;
        }

        private MSDataTier Tier()
        {
            // Each call builds a new tier from the fixture's connection string for testdb.
            return new MSDataTier(server.ConnectionString("testdb"));
        }

        /// <summary>A new table t_name with two rows: (1, ann, 2020-01-02, u1) and (2, bob, null, u2).</summary>
        private MSDataTier TierWithTable(string name)
        {
            MSDataTier db = Tier();
            // Every test passes a different table name because the tables stay in testdb for the
            // life of the fixture. A repeated name would make this create fail.
            Assert.True(db.Execute("create table " + name + " (id int primary key, name nvarchar(20), born datetime, owner nvarchar(20))"), db.ErrorMessage);
            Assert.True(db.Execute("insert into " + name + " values (1, 'ann', '2020-01-02', 'u1'); insert into " + name + " values (2, 'bob', null, 'u2')"), db.ErrorMessage);
            return db;
        }

        private static Dictionary<string, object> P(string name, object value)
        {
            // This one-entry dictionary is the plainest parameter form the tier accepts.
            return new Dictionary<string, object> { [name] = value };
        }

        [Fact]
        public void QueriesWithEveryParameterForm()
        {
            MSDataTier db = TierWithTable("q");

            DataTable dt = db.GetDataTable("select * from q where id = @id", P("@id", 1));
            Assert.Equal("ann", ((DataRow)Assert.Single(dt.Rows))["name"]);
            Assert.Equal(new DateTime(2020, 1, 2), dt.Rows[0]["born"]);
            Assert.Equal(typeof(int), dt.Columns["id"].DataType);

            // A KeyValuePair keyed by a Type fixes the parameter's .NET type, and one keyed by an
            // SqlDbType fixes its database type. BOB finding bob relies on the server comparing
            // case-insensitively.
            Assert.Equal("bob", db.GetValue("select name from q where id = @id", P("@id", new KeyValuePair<Type, object>(typeof(int), 2))));
            Assert.Equal(2, db.GetValue("select id from q where name = @name", P("@name", new KeyValuePair<SqlDbType, object>(SqlDbType.NVarChar, "BOB"))));
            // The tier fills @__TODAY__ itself even with no dictionary. Only the 2020-01-02 birth
            // date is before it, and the null date never compares, so the count is 1.
            Assert.Equal(1, db.GetValue("select count(*) from q where born < @__TODAY__", null));
            // @__Owner__ takes its value from DataStore under the name between the underscores,
            // here u2, which selects row 2.
            DataStore.Set("Owner", "u2");
            Assert.Equal("bob", db.GetValue("select name from q where owner = @__Owner__", new Dictionary<string, object>()));

            Dictionary<string, object> record = db.GetRecord("select * from q where id = @id", P("@id", 2));
            // Record keys match without regard to case, so BORN finds born, and a null column
            // comes back as DBNull.Value.
            Assert.Equal(DBNull.Value, record["BORN"]);
            // No matching row gives null.
            Assert.Null(db.GetRecord("select * from q where id = @id", P("@id", 9)));

            var cols = new Dictionary<string, ColumnInfo> { ["name"] = new ColumnInfo(), ["owner"] = new ColumnInfo() };
            // GetRecordByCols fills the Value of each ColumnInfo whose key names a selected
            // column, and returns true when a row was found.
            Assert.True(db.GetRecordByCols("select name, owner from q where id = 1", cols));
            Assert.Equal("u1", cols["owner"].Value);

            DbDataReader reader = db.GetDataReader("select name from q order by id", new Dictionary<string, object>());
            Assert.True(reader.Read());
            Assert.Equal("ann", reader.GetString(0));
            // The reader is read while the tier's connection is open; closeconnection ends it
            // before the next query.
            db.closeconnection();

            LiteTable lite = db.GetLiteTable("select * from q order by id", null);
            Assert.Equal(2, lite.Rows.Count);
            // LiteRow lookup by name ignores case, so NAME finds the name column.
            Assert.Equal("bob", lite.Rows[1]["NAME"]);
            // Each statement in the batch becomes one table of the LiteSet, in order.
            LiteSet set = db.GetLiteSet("select * from q; select count(*) as n from q", null);
            Assert.Equal(2, set.Tables.Count);
            Assert.Equal(2, set.Tables[1].Rows[0]["n"]);

            // With these flags each value is numbered as No.1., No.2. and so on, and the values
            // are joined by the given separator.
            Assert.Equal("No.1. ann,No.2. bob", db.GetCsvResult("select name from q order by id", null, false, true, ","));
            Assert.True(db.RecordsFound("select * from q where owner = @o", P("@o", "u1")));
            Assert.False(db.RecordsFound("select * from q where owner = @o", P("@o", "u9")));

            // The trailing name arguments label the result tables in order.
            DataSet named = db.GetDataSet("select * from q; select name from q where id = @id", P("@id", 1), "all", "one");
            Assert.Equal(new[] { "all", "one" }, new[] { named.Tables[0].TableName, named.Tables[1].TableName });
            // With no names given, the one result table of this join is called q.
            DataSet joined = db.GetDataSet("SELECT q.name, b.name AS other FROM q JOIN q b ON b.id = q.id + 1", null);
            Assert.Equal("q", ((DataTable)Assert.Single(joined.Tables)).TableName);
            Assert.Equal("bob", joined.Tables[0].Rows[0]["other"]);
            // A parameter prefixed @LIKE__ is used with LIKE, so the pattern b% matches bob.
            Assert.Equal("bob", db.GetValue("select name from q where name like @LIKE__name", P("@LIKE__name", "b%")));
        }

        [Fact]
        public void ASqlErrorGivesNoResultAndTheMessage()
        {
            MSDataTier db = Tier();
            // A missing table gives null, and the server's message, which names the table, is left
            // in ErrorMessage.
            Assert.Null(db.GetDataTable("select * from missing_table", null));
            Assert.Contains("missing_table", db.ErrorMessage);
            // A syntax error likewise makes GetValue return null and leaves a non-empty message.
            Assert.Null(db.GetValue("select nope(", null));
            Assert.NotEqual(string.Empty, db.ErrorMessage);
            Assert.False(db.RecordsFound("select * from missing_table", null));
            Assert.Null(db.GetLiteTable("select * from missing_table", null));
        }

        [Fact]
        public void ExecutionInTransactions()
        {
            MSDataTier db = TierWithTable("e");
            // RecordsAffected reports the rows touched by the last Execute, here the one insert.
            Assert.True(db.Execute("insert into e (id, name) values (@id, @name)", new Dictionary<string, object> { ["@id"] = 3, ["@name"] = "cy" }));
            Assert.Equal(1, db.RecordsAffected);
            // An OuputParameter entry is sent as an output parameter. After Execute the dictionary
            // holds the returned value in place of the marker, so @tag reads GIL.
            var tag = new Dictionary<string, object> { ["@name"] = "gil", ["@tag"] = new OuputParameter(SqlDbType.VarChar) };
            Assert.True(db.Execute("insert into e (id, name) values (6, @name); set @tag = upper(@name)", tag), db.ErrorMessage);
            Assert.Equal("GIL", tag["@tag"]);
            // The extra type map forces @born to DateTime, so the string 2021-05-06 is stored as
            // that date.
            Assert.True(db.Execute("update e set born = @born where id = @id", new Dictionary<string, object> { ["@id"] = 3, ["@born"] = "2021-05-06" },
                new Dictionary<string, SqlDbType> { ["@born"] = SqlDbType.DateTime }));
            Assert.Equal(new DateTime(2021, 5, 6), db.GetValue("select born from e where id = 3", null));

            // With ColumnInfo parameters, after Execute the Value of @id holds what
            // scope_identity() set, and the next query uses it to find the new row.
            var cols = new Dictionary<string, ColumnInfo>
            {
                ["@id"] = new ColumnInfo("id", true, false, true, false, SqlDbType.Int, 4),
                ["@name"] = new ColumnInfo("name", false, false, false, true, SqlDbType.NVarChar, 50) { Value = "dee", ValueSet = true },
            };
            Assert.True(db.Execute("insert into people (name) values (@name); set @id = scope_identity()", cols), db.ErrorMessage);
            Assert.Equal("dee", db.GetValue("select name from people where id = @id", P("@id", cols["@id"].Value)));

            // A DataTable of name and value rows is another parameter form; the last two arguments
            // name its columns.
            var values = new DataTable();
            values.Columns.Add("param");
            values.Columns.Add("value");
            values.Rows.Add("@id", "4");
            values.Rows.Add("@name", "eve");
            Assert.True(db.Execute("insert into e (id, name) values (@id, @name)", values, "param", "value"));
            // ExecuteNoTrans runs outside a transaction and still sets RecordsAffected.
            Assert.True(db.ExecuteNoTrans("delete from e where id = @id", P("@id", 4)));
            Assert.Equal(1, db.RecordsAffected);

            // BeginConnection_Live opens a connection shared by the Execute_Live calls until
            // CloseConnection_Live. The GetValue after closing sees the update.
            db.BeginConnection_Live();
            Assert.True(db.Execute_Live("insert into e (id, name) values (5, 'fay')", null));
            Assert.True(db.Execute_Live("update e set name = 'fey' where id = 5", null));
            db.CloseConnection_Live();
            Assert.Equal("fey", db.GetValue("select name from e where id = 5", null));

            var names = new[] { "gus", "", "hal" };
            // BulkExecute calls the callback with a running index and the same parameter
            // dictionary, running the statement once for each call that returns true.
            Assert.True(db.BulkExecute("insert into e (id, name) values (@id, @name)", new Dictionary<string, object>(), (i, p) =>
            {
                if (i >= names.Length) return false;
                // __EMPTY__ has to be removed on each call because the dictionary is reused.
                // Setting it for the empty name skips that row, so only ids 10 and 12 are inserted
                // and the count is 2.
                p.Remove("__EMPTY__");
                if (names[i] == "") p["__EMPTY__"] = true;
                p["@id"] = 10 + i;
                p["@name"] = names[i];
                return true;
            }), db.ErrorMessage);
            Assert.Equal(2, db.GetValue("select count(*) from e where id >= 10", null));

            // Only a name is passed, so the score of 1.5 comes from add_person itself. The new id
            // comes back through the output marker in @id.
            var sp = new Dictionary<string, object> { ["@name"] = "ida", ["@id"] = new OuputParameter(SqlDbType.Int) };
            Assert.True(db.ExecuteSP("add_person", sp), db.ErrorMessage);
            Assert.Equal(1.5, db.GetValue("select score from people where id = @id", P("@id", sp["@id"])));
            // In the typed form a null Int value lets the procedure fill @id. KeyValuePair is
            // immutable, so the entry is replaced by one holding the new id, which
            // strict["@id"].Value then reads.
            var strict = new Dictionary<string, KeyValuePair<SqlDbType, object>>
            {
                ["@name"] = new KeyValuePair<SqlDbType, object>(SqlDbType.NVarChar, "jo"),
                ["@score"] = new KeyValuePair<SqlDbType, object>(SqlDbType.Float, 2.5),
                ["@id"] = new KeyValuePair<SqlDbType, object>(SqlDbType.Int, null),
            };
            Assert.True(db.ExecuteSP("add_person", strict), db.ErrorMessage);
            Assert.Equal("jo", db.GetValue("select name from people where id = @id", P("@id", strict["@id"].Value)));
            // An unknown procedure makes ExecuteSP return false, with a message that names it.
            Assert.False(db.ExecuteSP("no_such_proc", new Dictionary<string, object>()));
            Assert.Contains("no_such_proc", db.ErrorMessage);

            var bulk = new DataTable("e");
            bulk.Columns.Add("key", typeof(int));
            bulk.Columns.Add("who", typeof(string));
            bulk.Rows.Add(20, "kim");
            bulk.Rows.Add(21, "lou");
            // BulkInsert writes into the table named by the DataTable, e, and the dictionary maps
            // each source column to its target column.
            Assert.True(db.BulkInsert(bulk, new Dictionary<string, string> { ["key"] = "id", ["who"] = "name" }), db.ErrorMessage);
            Assert.Equal("lou", db.GetValue("select name from e where id = 21", null));
        }

        [Fact]
        public void AFailingStatementRollsBackTheBatch()
        {
            MSDataTier db = TierWithTable("r");
            // Both statements run in one transaction. The second fails, so the first insert is
            // undone, RecordsAffected is -1 and id 7 is absent.
            Assert.False(db.Execute("insert into r (id, name) values (7, 'x'); insert into missing_table values (1)"));
            Assert.NotEqual(string.Empty, db.ErrorMessage);
            Assert.Equal(-1, db.RecordsAffected);
            Assert.Equal(0, db.GetValue("select count(*) from r where id = 7", null));
        }

        [Fact]
        public void PagedQueriesAndScriptGeneration()
        {
            MSDataTier db = TierWithTable("g");
            int total;
            // FBEGIN and FEND mark the part of the query that is paged and counted. Total still
            // counts both rows with page size -1, and ordering by name desc puts bob first.
            DataTable page = db.GetPagedTable("select * from g where " + BaseDataTier.FBEGIN + "1=1" + BaseDataTier.FEND, null, 0, -1, "id", "name desc", out total);
            Assert.Equal(2, total);
            Assert.Equal("bob", page.Rows[0]["name"]);
            // Without markers the whole query is paged, and ordering by id puts ann first.
            List<Dictionary<string, object>> list = db.GetPagedList("select id, name from g", null, 0, 0, "id", "id", out total);
            Assert.Equal(2, total);
            Assert.Equal("ann", list[0]["name"]);
            string json = db.GetPagedJSON("select id, name from g where id = @id", P("@id", 2), 0, -1, "id", "", out total);
            Assert.Equal(1, total);
            Assert.Equal("[{\"id\":2,\"name\":\"bob\"}]", json.Replace("\r", "").Replace("\n", "").Replace(" ", ""));
            // Page 1 of size 1 ordered by name desc is the second row, ann, while total still
            // counts both rows.
            page = db.GetPagedTable(BaseDataTier.FBEGIN + "select id, name from g" + BaseDataTier.FEND, null, 1, 1, "id", "name desc", out total);
            Assert.Equal(2, total);
            Assert.Equal("ann", ((DataRow)Assert.Single(page.Rows))["name"]);
            // A statement before FBEGIN runs ahead of the paged part, and each returned dictionary
            // holds just the selected id and name.
            list = db.GetPagedList("declare @n int; " + BaseDataTier.FBEGIN + "select id, name from g" + BaseDataTier.FEND, null, 0, 1, "id", "", out total);
            Assert.Equal(2, total);
            Assert.Equal(new[] { "id", "name" }, Assert.Single(list).Keys);
            Assert.Equal("ann", list[0]["name"]);

            // insert writes one statement per row with dates as yyyy-MM-dd HH:mm:ss.fff. update,
            // matched whatever its case, sets every column except the key and writes null for
            // DBNull.
            Assert.Equal("insert into g(id,name,born) values(1,'ann','2020-01-02 00:00:00.000')", db.GenerateInsertUpdateSql("insert", "select id, name, born from g where id = 1", "g", "id", false, null).Trim());
            Assert.Equal("update g set name='bob',born=null where id = 2", db.GenerateInsertUpdateSql("UPDATE", "select id, name, born from g where id = 2", "g", "id", false, null).Trim());
            Assert.True(db.Execute("update g set born = '2020-01-02 13:45:30' where id = 1"));
            // The REPLACE script is captured while both rows exist. After one row is changed and
            // the other deleted, running it restores both names and the full time 13:45:30.
            string replace = db.GenerateInsertUpdateSql("REPLACE", "select id, name, born from g", "g", "id", false, null);
            Assert.True(db.Execute("update g set name = 'changed', born = null where id = 1; delete from g where id = 2"));
            Assert.True(db.Execute(replace), db.ErrorMessage);
            Assert.Equal(new object[] { "ann", "bob" }, db.GetDataTable("select name from g order by id", null).Rows.Cast<DataRow>().Select(r => r["name"]));
            Assert.Equal(new DateTime(2020, 1, 2, 13, 45, 30), db.GetValue("select born from g where id = 1", null));
        }
    }
}
