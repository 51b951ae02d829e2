/*
 * Holds process-wide static settings: two fixed strings, a project type, and SQL Server connection
 * details that every caller in the process shares. Callers set the DbConnection properties first
 * and then call TestConnection. It builds a connection string from them, hands it to the HelperLib
 * configurator, and runs a query on tbl_meta_application to see whether the database answers.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace ERP_Serialize.Globals
{
    /// <summary>
    /// Both properties return the same constant on every read, and nothing can assign them.
    /// </summary>
    public static class AppManager
    {
        public static String Salt
        {
            get
            {
                return "YOUR_SALT";
            }
        }

        public static String Pwd
        {
            get
            {
                return "YOUR_PASSWORD";
            }
        }
    }
    
    public static class ProjectStatus
    {
        /// <summary>
        /// Starts empty and keeps whatever value was assigned last.
        /// </summary>
        private static String _ProjectType = "";
        public static string ProjectType
        {
            get { return _ProjectType; }
            set { _ProjectType = value; }
        }
    }

    public static class DbConnection
    {
        private static String _Server = "";
        public static string Server
        {
            get { return _Server; }
            set { _Server = value; }
        }

        private static String _Database = "";
        public static string Database
        {
            get { return _Database; }
            set { _Database = value; }
        }

        private static String _UserName = "";
        public static string UserName
        {
            get { return _UserName; }
            set { _UserName = value; }
        }

        private static String _Password = "";
        public static string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }

        private static bool _IsTrusted = false;
        public static bool IsTrusted
        {
            get { return _IsTrusted; }
            set { _IsTrusted = value; }
        }

        private static String msg = "";
        public static bool TestConnection(out string msg)
        {
            bool val = false;
            msg = "";
            String connectionString = "";

            // With Server "s1", Database "erp", IsTrusted false, UserName "u" and Password "p",
            // the result is "server=s1;database=erp;uid=u; pwd=p;". With IsTrusted true, the
            // credentials are left out and Trusted_Connection=yes is appended instead.
            connectionString = "server=" + Server + ";database=" + Database + ";";

            if (IsTrusted == true)
                connectionString += "Trusted_Connection=yes";

            else
                connectionString += "uid=" + UserName + "; pwd=" + Password + ";";

            // The data tier never receives the connection string directly, so the configuration is
            // created before the data tier.
            HelperLib.Configurator.HCfg.CreateDBConfiguration(connectionString, HelperLib.Data.DatabaseEngine.SqlServer);
            HelperLib.DAL.MSDataTier dataTier = new HelperLib.DAL.MSDataTier();
            Dictionary<String, object> objPara = new Dictionary<String, object>();
            String cmdText = " select * from tbl_meta_application ";
            DataTable dtApplications = dataTier.GetDataTable(cmdText, objPara);
            // A null table counts as failure, and the data tier's ErrorMessage is passed back. Any
            // non-null table counts as success, even an empty one.
            if (dtApplications == null)
            {
                val = false;
                msg = dataTier.ErrorMessage;
            }
            else
            {
                val = true;
                msg = "Test Connection successfully done.";
            }
            return val;
        }
    }
}
