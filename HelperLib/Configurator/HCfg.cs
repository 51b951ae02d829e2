using HelperLib.Data;

namespace HelperLib.Configurator
{
    public interface IDBConfiguration
    {
        string ConnString { get; }
        /// <summary>
        /// The server's major version, cached after the first lookup.
        /// </summary>
        string SqlVersion { get; set; }
    }

    public class DBConfiguration : IDBConfiguration
    {
        public DBConfiguration(string connectionString, DatabaseEngine engine)
        {
            ConnString = connectionString;
            Engine = engine;
            SqlVersion = string.Empty;
        }
        public string ConnString { get; private set; }
        public DatabaseEngine Engine { get; private set; }
        public string SqlVersion { get; set; }
    }

    /// <summary>
    /// Holds the current database configuration that a new MSDataTier reads.
    /// </summary>
    public static class HCfg
    {
        public static IDBConfiguration DBConfig { get; private set; }

        public static IDBConfiguration CreateDBConfiguration(string connString, DatabaseEngine engine = DatabaseEngine.SqlServer)
        {
            DBConfig = new DBConfiguration(connString, engine);
            return DBConfig;
        }
    }
}
