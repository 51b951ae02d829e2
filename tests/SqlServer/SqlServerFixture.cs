/*
 * Starts a server process once per test collection and gives tests its connection strings. The
 * constructor runs SqlServer.dll under dotnet with port 0, a temporary data folder, the
 * credentials and the database scripts to load, then reads the chosen port from the first output
 * line. Dispose stops the process, clears pooled client connections and deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace BackEnd.Tests.SqlServer
{
    /// <summary>
    /// Starts the SQL Server stand-in on a free loopback port with a temporary data folder, with the
    /// databases erp3 (the program's schema) and testdb (tests/SqlServer/testdb.sql).
    /// </summary>
    public sealed class SqlServerFixture : IDisposable
    {
        public const string User = "sa", Password = "stand-in-pw";
        private readonly Process server;
        public readonly string DataFolder = Path.Combine(Path.GetTempPath(), "sqlstandin-" + Guid.NewGuid().ToString("N"));
        public readonly int Port;

        public static string Root
        {
            get
            {
                // Walks up from the test output folder to the one holding BackEnd.sln, from which
                // the other paths are built.
                var dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "BackEnd.sln"))) dir = dir.Parent;
                return dir.FullName;
            }
        }

        public SqlServerFixture()
        {
            // The parent of the output folder is the build configuration, so for
            // bin/Debug/<framework> this gives Debug and the server built in the same
            // configuration is used.
            string config = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name;
            string dll = Path.Combine(Root, "stubs", "SqlServer", "bin", config, "net10.0", "SqlServer.dll");
            var start = new ProcessStartInfo("dotnet")
            {
                Arguments = string.Join(" ", "\"" + dll + "\"", "0", "\"" + DataFolder + "\"", User, Password,
                    "\"erp3=" + Path.Combine(Root, "ERP_Serialize", "Database", "erp3.sql") + "\"",
                    "\"testdb=" + Path.Combine(Root, "tests", "SqlServer", "testdb.sql") + "\""),
                UseShellExecute = false,
                RedirectStandardOutput = true,
            };
            server = Process.Start(start);
            // With port 0 the server picks a free port and prints it after the last colon of its
            // first line, so a line ending :49152 gives Port 49152.
            string line = server.StandardOutput.ReadLine();
            Port = int.Parse(line.Substring(line.LastIndexOf(':') + 1));
        }

        public string Server { get { return "127.0.0.1," + Port; } }

        public string ConnectionString(string database)
        {
            return "server=" + Server + ";database=" + database + ";uid=" + User + ";pwd=" + Password + ";";
        }

        public void Dispose()
        {
            if (!server.HasExited) server.Kill();
            server.WaitForExit();
            // Clearing the pools drops client connections left pointing at the stopped server. An
            // IOException while deleting the folder is ignored.
            System.Data.SqlClient.SqlConnection.ClearAllPools();
            try { Directory.Delete(DataFolder, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("SqlServer")]
    public class SqlServerCollection : ICollectionFixture<SqlServerFixture> { }
}
