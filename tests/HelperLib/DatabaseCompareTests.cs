/*
 * Tests the schema-comparison objects: Column, Constraint, ForeignKey and Function each decide
 * with CompareTo whether two definitions match, ignoring case. The first tests build the objects
 * in memory. The last two read a function's text from a live server through GatherData: SQL Server
 * through the shared fixture, and MySQL only when its connection string is set in the environment.
 */
using System;
using System.Data.SqlClient;
using BackEnd.Tests.SqlServer;
using HelperLib.DatabaseCompare;
using MySql.Data.MySqlClient;
using Xunit;

namespace BackEnd.Tests.HelperLib
{
    /// <summary>
    /// Joining the SqlServer collection shares one fixture server process and keeps these tests
    /// from running in parallel with the other database tests.
    /// </summary>
    [Collection("SqlServer")]
    public class DatabaseCompareTests
    {
        private readonly SqlServerFixture server;

        public DatabaseCompareTests(SqlServerFixture server)
        {
            this.server = server;
        }

        /// <summary>
        /// The name is padded with spaces and the last argument is 1. The match below, against
        /// "name" with 2, shows that padding, case and that number are not compared.
        /// </summary>
        private static Column Col(string type = "nvarchar", string length = "50", string isNull = "1")
        {
            return new Column(" Name ", type, length, isNull, "active", "0", "('')", 1);
        }

        [Fact]
        public void ColumnsMatchOnEveryComparedField()
        {
            Assert.True(Col().CompareTo(new Column("name", "NVARCHAR", "50", "1", "Active", "0", "('')", 2)));
            // Type, length and nullability are each compared, so changing any one of them breaks
            // the match.
            Assert.False(Col().CompareTo(Col(type: "varchar")));
            Assert.False(Col().CompareTo(Col(length: "60")));
            Assert.False(Col().CompareTo(Col(isNull: "0")));
            // A length of -1 reads back as MAX, and a uniqueidentifier given 16 reports 8.
            Assert.Equal("MAX", Col(length: "-1").Length);
            Assert.Equal("8", Col(type: "uniqueidentifier", length: "16").Length);
        }

        [Fact]
        public void ConstraintsMatchOnNameAndColumnOnly()
        {
            var pk = new Constraint("PK_a", "tbl_a", "id", "PRIMARY KEY", true);
            // Table, type and the last flag all differ here, yet the constraints still match: only
            // name and column are compared, ignoring case.
            Assert.True(pk.CompareTo(new Constraint("pk_A", "tbl_b", "ID", "UNIQUE", false)));
            Assert.False(pk.CompareTo(new Constraint("PK_a", "tbl_a", "code", "PRIMARY KEY", true)));
        }

        [Fact]
        public void ForeignKeysAndFunctionsCompareThroughDatabaseObject()
        {
            DatabaseObject fk = new ForeignKey("FK_m_a", "DROP FK", "ADD FK", "PK_a");
            // Foreign keys match when name, drop script, add script and referenced key agree
            // ignoring case. Changing only the add script breaks the match.
            Assert.True(fk.CompareTo(new ForeignKey("fk_m_a", "drop fk", "add fk", "pk_a")));
            Assert.False(fk.CompareTo(new ForeignKey("FK_m_a", "DROP FK", "ADD FK2", "PK_a")));

            DatabaseObject fn = new Function("fn", 1, "db1") { TextDefinition = "RETURN 1" };
            // Functions compare by text definition ignoring case, and the differing id and
            // database arguments play no part. A function does not match a foreign key.
            Assert.True(fn.CompareTo(new Function("fn", 2, "db2") { TextDefinition = "return 1" }));
            Assert.False(fn.CompareTo(new Function("fn", 2, "db2") { TextDefinition = "return 2" }));
            Assert.False(fn.CompareTo(fk));
        }

        [Fact]
        public void FunctionTextFromSqlServer()
        {
            using (var conn = new SqlConnection(server.ConnectionString("testdb")))
            {
                conn.Open();
                var cmd = conn.CreateCommand();
                // The object id comes from sysobjects because Function takes it alongside the
                // name.
                cmd.CommandText = "select id from sysobjects where name = 'fn_double'";
                var fn = new Function("fn_double", Convert.ToInt32(cmd.ExecuteScalar()), "testdb");
                fn.GatherData(conn);
                Assert.StartsWith("CREATE FUNCTION dbo.fn_double (@x int) RETURNS int", fn.TextDefinition);
                // CR characters are removed and trailing whitespace trimmed, so the check holds
                // whether the stored text uses CRLF or LF.
                Assert.EndsWith("RETURN @x * 2\nEND", fn.TextDefinition.Replace("\r", "").TrimEnd());
            }
        }

        /// <summary>Needs MariaDB: .ci/run starts it and sets MYSQL_TEST_CONNECTION.</summary>
        [SkippableFact]
        public void FunctionTextFromMySql()
        {
            string cs = Environment.GetEnvironmentVariable("MYSQL_TEST_CONNECTION");
            // The test is skipped, not failed, when no MySQL connection string is configured.
            Skip.If(string.IsNullOrEmpty(cs), "MYSQL_TEST_CONNECTION is not set");
            using (var conn = new MySqlConnection(cs))
            {
                conn.Open();
                var cmd = conn.CreateCommand();
                // The function is dropped and created again so the test can rerun on the same
                // database.
                cmd.CommandText = "DROP FUNCTION IF EXISTS fn_triple; CREATE FUNCTION fn_triple(x INT) RETURNS INT DETERMINISTIC RETURN X * 3";
                cmd.ExecuteNonQuery();
                var fn = new Function("fn_triple", 0, conn.Database);
                fn.GatherData(conn);
                // The text comes back as the body only and in lower case, although it was created
                // with RETURN X * 3.
                Assert.Equal("return x * 3", fn.TextDefinition);
            }
        }
    }
}
