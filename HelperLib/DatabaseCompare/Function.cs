/*
 * Loads a database function's source text from SQL Server or MySQL and compares functions by that
 * text. Each GatherData first runs the base class's gathering, then appends the fetched text to
 * TextDefinition. The definition starts null, and a second call adds the text again rather than
 * replacing it.
 */
using System;
using System.Linq;
using System.Text;

namespace HelperLib.DatabaseCompare
{
    [Serializable]
    public class Function : DatabaseObject
    {
        private string textDefinition;


        public Function(String name, int id, string dbname) : base(name, id, dbname) { }

        public override void GatherData(System.Data.SqlClient.SqlConnection conn)
        {
            base.GatherData(conn);
            using (var c = conn.CreateCommand())
            {
                // SYSCOMMENTS can split one definition over several rows. Ordering by IMAGEVAL and
                // then COLID joins the pieces in sequence.
                c.CommandText = "SELECT S.TEXT FROM SYSCOMMENTS S WHERE ID = @objID ORDER BY S.IMAGEVAL, S.COLID";
                c.Parameters.AddWithValue("@objID",Id);
                using (var r = c.ExecuteReader())
                {
                    while (r.Read())
                    {
                        textDefinition += r.GetString(0);
                    }
                }
            }
        }


        public override void GatherData(MySql.Data.MySqlClient.MySqlConnection conn)
        {
            base.GatherData(conn);
            using (var c = conn.CreateCommand())
            {
                c.CommandText =
                @"SELECT ROUTINE_DEFINITION from INFORMATION_SCHEMA.ROUTINES 
WHERE ROUTINE_TYPE = 'FUNCTION' AND ROUTINE_NAME = @routineName" +
" AND ROUTINE_SCHEMA = @routineSchema" +
";";
                c.Parameters.AddWithValue("@routineName", Name);
                c.Parameters.AddWithValue("@routineSchema", DbName);
                using (var r = c.ExecuteReader())
                {
                    while (r.Read())
                    {
                        // Each MySQL row is trimmed and lowercased before it is appended, unlike
                        // the SQL Server path.
                        textDefinition += r.GetString(0).Trim().ToLower();
                    }
                }
            }
        }

        public string TextDefinition
        {
            get { return textDefinition; }
            set { textDefinition = value; }
        }

        protected override bool LocalCompare(DatabaseObject obj)
        {
            // Case is ignored here as well, and any object that is not a Function yields false.
            return obj is Function && this.TextDefinition.ToLower() == ((Function)obj).TextDefinition.ToLower();
        }
    }
}
