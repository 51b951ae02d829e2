/*
 * Exercises the HelperLib DataTable helpers (JSON serialization, dictionary conversion, single-row
 * select and paging) and LiteTable with its IndexedList indexes. The LiteTable test shows that an
 * index made before later rows are added still sees those rows. It also follows value changes and
 * deletes, and survives binary serialization.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using HelperLib.Data;
using HelperLib.Data.FilterCollections;
using Xunit;

namespace BackEnd.Tests.HelperLib
{
    public class DataTests
    {
        /// <summary>
        /// Builds the shared fixture table: an int id, a Name and a _sys column, and one row per
        /// number from 1 to count, so row n has id n and Name "n" + n.
        /// </summary>
        private static DataTable Numbers(int count)
        {
            var dt = new DataTable();
            dt.Columns.Add("id", typeof(int));
            dt.Columns.Add("Name", typeof(string));
            // The JSON expected in the first test has no _sys key, so the serialize call with
            // those arguments leaves this column out.
            dt.Columns.Add("_sys", typeof(string));
            for (int i = 1; i <= count; i++) dt.Rows.Add(i, "n" + i, "x");
            return dt;
        }

        [Fact]
        public void JsonAndDictionariesFromTables()
        {
            DataTable dt = Numbers(2);
            dt.Rows[1]["Name"] = DBNull.Value;
            string json = DataHelper.JsonSerialize(dt, string.Empty, string.Empty, string.Empty, true, true);
            // Column names come out lower-cased and DBNull comes out as null. Spaces and line
            // breaks are stripped before comparing, so indentation does not matter.
            Assert.Equal("[{\"id\":1,\"name\":\"n1\"},{\"id\":2,\"name\":null}]", json.Replace("\r", "").Replace("\n", "").Replace(" ", ""));

            // Naming the Name column keeps only that column, so each dictionary holds exactly one
            // entry.
            List<Dictionary<string, object>> rows = DataHelper.ToDictionaryArray(dt, "Name", false, false);
            Assert.Equal(2, rows.Count);
            Assert.Equal("n1", rows[0]["Name"]);
            Assert.Single(rows[0]);

            var when = new DataTable();
            when.Columns.Add("When", typeof(DateTime));
            when.Rows.Add(new DateTime(2020, 1, 2, 13, 45, 0));
            // The format argument when:HH:mm names the When column and a pattern for it, so 13:45
            // on that date serializes as "13:45".
            Assert.Contains("\"13:45\"", DataHelper.JsonSerialize(when, string.Empty, "when:HH:mm", string.Empty, true, true));

            // SelectSingle returns the first matching row, and null when none matches.
            Assert.Equal(2, dt.SelectSingle("Name is null")["id"]);
            Assert.Null(dt.SelectSingle("id = 9"));
        }

        [Fact]
        public void PagesIncludingTheLastOne()
        {
            DataTable dt = Numbers(10);
            // Page numbers start at zero: page 1 of size 3 skips rows 1 to 3 and returns ids 4, 5
            // and 6.
            DataRow[] page = DataHelper.GetPagedRecords(dt, 1, 3);
            Assert.Equal(new object[] { 4, 5, 6 }, Array.ConvertAll(page, r => r["id"]));
            // Page 3 of size 3 starts at row 10, so the last page holds just the one row left.
            DataRow[] last = DataHelper.GetPagedRecords(dt, 3, 3);
            Assert.Single(last);
            Assert.Equal(10, last[0]["id"]);
            // An empty table gives null, not an empty array.
            Assert.Null(DataHelper.GetPagedRecords(new DataTable(), 0, 3));
        }

        [Fact]
        public void LiteTableIndexFindsRowsAsTheyChange()
        {
            var lt = new LiteTable();
            lt.Columns.Add("Country", typeof(string));
            lt.Columns.Add("City", typeof(string));
            LiteRow a = lt.AddRow("USA", "Boston");
            LiteRow b = lt.AddRow("USA", "Denver");
            // Both indexes are built before the third row is added, and the Find calls below show
            // that they pick it up.
            IndexedList byCountry = lt.CreateIndex("Country");
            IndexedList byBoth = lt.CreateIndex("Country", "City");
            LiteRow c = lt.AddRow("China", "Beijing");

            Assert.Equal(2, byCountry.Find("USA").Count);
            Assert.Same(b, byBoth.FindFirst("USA", "Denver"));
            // A nested object array gives several values for the one key column; USA or China
            // matches all three rows.
            Assert.Equal(3, byCountry.Find(new object[] { new object[] { "USA", "China" } }).Count);
            // Passing two values to a one-column index throws.
            Assert.Throws<Exception>(() => byCountry.Find("USA", "Boston"));

            // Changing an indexed value marks the row Modified and moves it to its new key in each
            // index that uses the column.
            a["Country"] = "Canada";
            Assert.Equal("Modified", a.RowState());
            Assert.Same(b, Assert.Single(byCountry.Find("USA")));
            Assert.Same(a, byCountry.FindFirst("Canada"));
            Assert.False(byBoth.Exists("USA", "Boston"));

            // A deleted row leaves both the index and the table's Rows collection.
            c.Delete();
            Assert.Empty(byCountry.Find("China"));
            Assert.Equal(2, lt.Rows.Count);
            var stream = new MemoryStream();
            // The BinaryFormatter round trip shows that the index keeps its rows and its lookups
            // after deserialization.
            new BinaryFormatter().Serialize(stream, byCountry);
            stream.Position = 0;
            Assert.Equal("Denver", ((IndexedList)new BinaryFormatter().Deserialize(stream)).FindFirst("USA")["City"]);
            // JsonSerialize also takes a LiteTable and lower-cases its column names in the output.
            Assert.Contains("\"city\":\"Denver\"", DataHelper.JsonSerialize(lt, "city", string.Empty, string.Empty, true, true));
        }
    }
}
