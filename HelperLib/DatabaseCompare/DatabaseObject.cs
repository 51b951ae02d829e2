/*
 * Base for schema objects compared across databases: it carries a name, an id and a database name,
 * subclasses may override the empty GatherData methods that take a SQL Server or a MySQL
 * connection, and CompareTo defers to the overridable LocalCompare.
 */
using System;

namespace HelperLib.DatabaseCompare
{
    /// <summary>
    /// A schema object that is compared across databases.
    /// </summary>
    [Serializable]
    public abstract class DatabaseObject
    {
        protected DatabaseObject() { }

        protected DatabaseObject(string name, int id, string dbName)
        {
            Name = name;
            Id = id;
            DbName = dbName;
        }

        public string Name { get; set; }
        public int Id { get; set; }
        public string DbName { get; set; }

        public virtual void GatherData(System.Data.SqlClient.SqlConnection conn) { }

        public virtual void GatherData(MySql.Data.MySqlClient.MySqlConnection conn) { }

        public bool CompareTo(DatabaseObject obj)
        {
            return LocalCompare(obj);
        }

        protected virtual bool LocalCompare(DatabaseObject obj)
        {
            // Null never matches; otherwise both must share a runtime type and a name equal
            // ignoring case, while Id and DbName play no part.
            return obj != null && GetType() == obj.GetType() && string.Equals(Name, obj.Name, StringComparison.OrdinalIgnoreCase);
        }
    }
}
