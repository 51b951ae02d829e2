/*
 * Runs SQL Server queries and commands over ADO.NET. Each call takes SQL text or a procedure name
 * plus a parameter dictionary, connects with the configured connection string, and returns
 * readers, DataSets, DataTables, LiteSet/LiteTable results, dictionaries, scalars, CSV or JSON
 * strings. Failures are caught into ErrorMessage (and RecordsAffected = -1 for writes) instead of
 * being thrown, so callers test the return value and then read ErrorMessage. Reader-based calls
 * leave the shared conn open until closeconnection runs. The FillParameters family binds
 * dictionaries, ParamToSql renders the same input as a script for the profiler, and writes run in
 * serializable transactions.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Text;
using System.Text.RegularExpressions;
using HelperLib.Configurator;
using HelperLib.Data;
using HelperLib.Logging;
using HelperLib.Conversion;
using HelperLib.Extensions;
using System.Data.Common;
using System.Globalization;
using HelperLib.Store;

namespace HelperLib.DAL
{
    /// <summary>
    /// An instance keeps state between calls: the shared conn, ErrorMessage, RecordsAffected and
    /// the live transaction. Each call overwrites the previous call's ErrorMessage, and every
    /// reader-based call reuses the same connection object.
    /// </summary>
    public class MSDataTier : BaseDataTier, IDataTier
    {
        #region fields
        /// <summary>
        /// Shared connection used by both GetDataReader overloads, GetDataReader_Throw and
        /// GetValue. Its connection string is reassigned on every call, and it has to be closed
        /// before the next of these calls, because SqlConnection.Open throws on a connection that
        /// is already open.
        /// </summary>
        private SqlConnection conn = new SqlConnection();
        /// <summary>
        /// Supplies ConnString for every connection, and caches the server major version string
        /// that GetSqlVersion fills in on first use.
        /// </summary>
        private IDBConfiguration dbConfig = null;
        /// <summary>
        /// Major version numbers as they appear before the first dot of
        /// SERVERPROPERTY('productversion'). GetSqlVersion returns a number in this scale, and
        /// ConstructPagedSql compares it with Sql2005 to pick its paging syntax.
        /// </summary>
        public struct MsSqlVersion
        {
            public static readonly int NotSet = 0;
            public static readonly int Sql2000 = 8;
            public static readonly int Sql2005 = 9;
            public static readonly int Sql2008 = 10;
            public static readonly int Sql2010 = 11;
        }

        //for transaction based methods
        private SqlConnection mainConnection;
        /// <summary>
        /// Connection and transaction for the live methods. BeginConnection_Live creates both,
        /// Execute_Live runs commands on them, and CloseConnection_Live commits and closes. The
        /// Execute_Live calls in between are committed or rolled back together.
        /// </summary>
        private SqlTransaction trans;

        /// <summary>
        /// Static, so the type map is shared by all instances. TypeToSlqDbTypeMap builds it on
        /// first use.
        /// </summary>
        private static Dictionary<Type, SqlDbType> sqlDbTypeMap;
        #endregion

        #region props
        /// <summary>
        /// Backing field for ErrorMessage. Each public call resets it to empty before doing any
        /// work.
        /// </summary>
        private string _ErrorMessage;
        private int _RecordsAffected;
        /// <summary>
        /// Holds the exception message, followed by the inner exception's message on a new line
        /// when there is one. It is empty after a call that succeeded.
        /// </summary>
        public string ErrorMessage
        {
            get { return _ErrorMessage; }
            set { _ErrorMessage = value; }
        }
        /// <summary>
        /// Rows reported by the last ExecuteNonQuery. Writes set it to -1 before running and again
        /// on failure; BulkInsert sets it to 1 on success whatever the row count.
        /// </summary>
        public int RecordsAffected
        {
            get { return _RecordsAffected; }
            set { _RecordsAffected = value; }
        }
        #endregion

        #region ctors and dtor
        public MSDataTier(IDBConfiguration cfg)
        {
            dbConfig = cfg;
        }
        /// <summary>
        /// A blank connection string falls back to the global HCfg.DBConfig. Any other string is
        /// wrapped in a new configuration with the SqlServer engine.
        /// </summary>
        public MSDataTier(string connectionString)
        {
            if (connectionString.IsBlank())
            {
                dbConfig = HCfg.DBConfig;
            }
            else
            {
                dbConfig = new DBConfiguration(connectionString, DatabaseEngine.SqlServer);
            }
        }
        public MSDataTier()
        {
            dbConfig = HCfg.DBConfig;
        }
        /// <summary>
        /// Closes the shared reader connection when the instance is finalised, so a reader left
        /// unclosed by a caller does not keep its connection after the object is collected.
        /// </summary>
        ~MSDataTier()
        {
            if (conn.State != System.Data.ConnectionState.Closed || conn.State != System.Data.ConnectionState.Broken)
            {
                conn.Close();
            }
        }
        #endregion

        #region private methods
        /// <summary>
        /// Returns the server major version and queries the server only once per configuration. The
        /// first call runs SERVERPROPERTY('productversion') through GetValue, keeps the text before
        /// the first dot, and stores it in dbConfig.SqlVersion; later calls just convert that
        /// cached string. For example, '9.00.5000.00' gives 9, which is Sql2005. A version string
        /// without a dot falls back to Sql2000 (8).
        /// </summary>
        private int GetSqlVersion()
        {
            if (dbConfig.SqlVersion.IsEmpty())
            {
                // GetValue opens the shared conn and closes it in its finally, so this lookup
                // leaves no connection open behind it.
                string sqlVer = ValueConverter.Str(GetValue("SELECT SERVERPROPERTY('productversion') as 'version';", null));

                int ver = MSDataTier.MsSqlVersion.Sql2000;
                if (sqlVer.Contains("."))
                {
                    ver = ValueConverter.Int(sqlVer.Substring(0, sqlVer.IndexOf(".")));
                }
                dbConfig.SqlVersion = ver.ToString();
            }
            return dbConfig.SqlVersion.C2Int();
        }
        #endregion
        
        #region public methods

        #region common methods
        /// <summary>
        /// Closes the shared conn, which is the only way a reader returned by GetDataReader is
        /// released. Callers of the reader methods are expected to call this once they have
        /// finished reading.
        /// </summary>
        public void closeconnection()
        {
            if (conn.State != System.Data.ConnectionState.Closed || conn.State != System.Data.ConnectionState.Broken)
            {
                conn.Close();
            }
        }
        /// <summary>
        /// Text with no space in it is taken to be a stored procedure name. 'GetUsers' runs as a
        /// procedure, while 'select * from Users' runs as a text batch.
        /// </summary>
        public System.Data.Common.DbDataReader GetDataReader(string strsql, Dictionary<string, object> parameters)
        {
            return GetDataReader(strsql, parameters, !strsql.Contains(" "));
        }
        /// <summary>
        /// Opens the shared conn and returns the live SqlDataReader without closing anything. On
        /// failure it returns null with ErrorMessage set, so callers must check for null before
        /// reading and must call closeconnection afterwards. A CommandTimeout of 0 removes the
        /// command time limit.
        /// </summary>
        public System.Data.Common.DbDataReader GetDataReader(string strsql, Dictionary<string, object> parameters, bool isProc)
        {
            // The profiling script is built only while the SQL profiler is on, because ParamToSql
            // renders every parameter into text.
            if(Logger.SQLProfilerEnabled) Logger.Profile(ParamToSql(strsql, parameters));
            SqlCommand command = new SqlCommand();
            ErrorMessage = string.Empty;
            try
            {
                conn.ConnectionString = dbConfig.ConnString;
                conn.Open();
                command.Connection = conn;
                command.CommandTimeout = 0;
                command.CommandType = isProc ? CommandType.StoredProcedure : CommandType.Text;
                command.CommandText = strsql;

                FillParameters(command, parameters);

                SqlDataReader dr = command.ExecuteReader();
                // Logs 1 or 0 for whether the reader has rows; -99 is the value logged when no
                // reader came back.
                if(dr != null) Logger.Profile(dr.HasRows ? 1 : 0);
                else Logger.Profile(-99);
                return dr;
            }
            catch (Exception ex)
            {
                Logger.Profile(ex);
                ErrorMessage = ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : string.Empty);
                return null;
            }
        }
        /// <summary>
        /// Works like the public reader method but skips profiling and turns any failure into a new
        /// Exception carrying ErrorMessage. This lets wrappers such as GetLiteSet, GetRecord,
        /// RecordsFound and the paged methods handle the failure in their own catch blocks. On
        /// success it returns the open reader and leaves conn open for the caller to close.
        /// </summary>
        private System.Data.Common.DbDataReader GetDataReader_Throw(string strsql, Dictionary<string, object> parameters)
        {
            SqlCommand command = new SqlCommand();
            ErrorMessage = string.Empty;
            try
            {
                conn.ConnectionString = dbConfig.ConnString;
                conn.Open();
                command.Connection = conn;
                command.CommandTimeout = 0;
                // Uses the same space rule as the public overload: text containing a space runs as
                // SQL text, anything else as a procedure name.
                command.CommandType = (strsql.Contains(" ")) ? CommandType.Text : CommandType.StoredProcedure;
                command.CommandText = strsql;

                FillParameters(command, parameters);
                return command.ExecuteReader();
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : string.Empty);
            }

            // Reached only after the catch has run, because a successful ExecuteReader returns
            // earlier. The new Exception keeps the combined message but not the original exception
            // type.
            if (ErrorMessage != string.Empty)
            {
                throw new Exception(ErrorMessage);
            }

            return null;
        }
        /// <summary>
        /// ColumnInfo overload, used by GetRecordByCols. It profiles only the raw SQL text, and it
        /// binds only the columns that the ColumnInfo version of FillParameters selects.
        /// </summary>
        public System.Data.Common.DbDataReader GetDataReader(string strsql, Dictionary<string, ColumnInfo> parameters)
        {
            Logger.Profile(strsql);
            SqlCommand command = new SqlCommand();
            ErrorMessage = string.Empty;
            try
            {
                conn.ConnectionString = dbConfig.ConnString;
                conn.Open();
                command.Connection = conn;
                command.CommandTimeout = 0;
                command.CommandType = !strsql.Contains(" ") ? CommandType.StoredProcedure : CommandType.Text;
                command.CommandText = strsql;

                FillParameters(command, parameters);

                SqlDataReader dr = command.ExecuteReader();
                if (dr != null) Logger.Profile(dr.HasRows ? 1 : 0);
                else Logger.Profile(-99);
                return dr;
            }
            catch (Exception ex)
            {
                Logger.Profile(ex);
                ErrorMessage = ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : string.Empty);
                return null;
            }
        }

        /// <summary>
        /// Fills a DataSet on a connection private to this call, closed in finally, so callers need
        /// not call closeconnection. For text queries each result table is then renamed after a
        /// table name found in the SQL, in order of appearance.
        /// </summary>
        public DataSet GetDataSet(string strsql, Dictionary<string, object> parameters)
        {
            if (Logger.SQLProfilerEnabled) Logger.Profile(ParamToSql(strsql, parameters));
            SqlConnection conn = new SqlConnection();
            SqlCommand command = new SqlCommand();
            SqlDataAdapter adapter;
            DataSet ds = new DataSet();
            ErrorMessage = string.Empty;
            try
            {
                conn.ConnectionString = dbConfig.ConnString;
                conn.Open();
                command.Connection = conn;
                command.CommandType = (strsql.Contains(" ")) ? CommandType.Text : CommandType.StoredProcedure;
                command.CommandText = strsql;
                command.CommandTimeout = 0;

                FillParameters(command, parameters);

                adapter = new SqlDataAdapter(command);
                adapter.Fill(ds);

                //assigning proper table name
                if (command.CommandType == CommandType.Text)
                {
                    // Each match is either a '--[Name]' comment marker or the token, ending in
                    // whitespace, that follows FROM, JOIN, delete, update or insert into. Matching
                    // is case-sensitive: FROM and JOIN match only in upper case, the other
                    // keywords only in lower case. 'SELECT * FROM Orders o JOIN Items i ON ...'
                    // gives the matches 'Orders ' and 'Items '.
                    string pattern = @"--\[\w+\]|(?<=FROM\s)[\[\d\w\]\.]+\s|(?<=FROM\s)[\[\d\w\]\.]+[0-9]*\s|(?<=FROM\s)[\[\d\w\]\.]+[a-zA-Z]*\s|(?<=JOIN\s)[\[\d\w\]\.]+\s|(?<=JOIN\s)[\[\d\w\]\.]+[0-9]*\s|(?<=JOIN\s)[\[\d\w\]\.]+[a-zA-Z]*\s|(?<=delete\s)[\[\d\w\]\.]+\s|(?<=delete\s)[\[\d\w\]\.]+[0-9]*\s|(?<=delete\s)[\[\d\w\]\.]+[a-zA-Z]*\s|(?<=update\s)[\[\d\w\]\.]+\s|(?<=update\s)[\[\d\w\]\.]+[0-9]*\s|(?<=update\s)[\[\d\w\]\.]+[a-zA-Z]*\s|(?<=insert\sinto\s)[\[\d\w\]\.]+\s|(?<=insert\sinto\s)[\[\d\w\]\.]+[0-9]*\s|(?<=insert\sinto\s)[\[\d\w\]\.]+[a-zA-Z]*\s";
                    Regex rg = new Regex(pattern);
                    MatchCollection matches = rg.Matches(strsql);
                    // Each result table needs a match at the same index. With more tables than
                    // matches the method returns null and sets a message, and the finally still
                    // closes the connection.
                    if (ds.Tables.Count > matches.Count)
                    {
                        ErrorMessage = "Too many result sets have been retrieved, please check if sql statement is returning more than once.";
                        return null;
                    }
                    for (int i = 0; i < ds.Tables.Count; i++)
                    {
                        // The Trim removes the trailing whitespace, the comment dashes and the
                        // outer square brackets. '--[Customers]' becomes 'Customers' and '[Orders]
                        // ' becomes 'Orders'.
                        ds.Tables[i].TableName = matches[i].Value.Trim(' ', '-', '[', ']');
                    }
                }

                if (ds != null) Logger.Profile(ds.Tables.Count);
                else Logger.Profile(-99);
                return ds;
            }
            catch (Exception ex)
            {
                Logger.Profile(ex);
                ErrorMessage = ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : string.Empty);
                return null;
            }
            finally
            {
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
            }
        }
        /// <summary>
        /// Names result tables by position instead of parsing the SQL. The command keeps the
        /// default timeout because CommandTimeout is not set. On failure it still returns the
        /// DataSet created at the start, empty or partly filled, with ErrorMessage set, so callers
        /// must check ErrorMessage rather than test for null.
        /// </summary>
        public DataSet GetDataSet(string strsql, Dictionary<string, object> parameters, params string[] DataSetTables)
        {
            if (Logger.SQLProfilerEnabled) Logger.Profile(ParamToSql(strsql, parameters));
            SqlConnection conn = new SqlConnection();
            SqlCommand command = new SqlCommand();
            SqlDataAdapter adapter;
            DataSet ds = new DataSet();
            ErrorMessage = string.Empty;
            try
            {
                conn.ConnectionString = dbConfig.ConnString;
                conn.Open();
                command.Connection = conn;
                command.CommandType = (strsql.Contains(" ")) ? CommandType.Text : CommandType.StoredProcedure;
                command.CommandText = strsql;

                FillParameters(command, parameters);

                adapter = new SqlDataAdapter(command);
                if (DataSetTables != null)
                {
                    for (int i = 0; i < DataSetTables.Length; i++)
                    {
                        // The adapter calls unnamed result sets Table, Table1, Table2 and so on.
                        // Passing 'Orders', 'Items' maps Table to Orders and Table1 to Items, and
                        // result sets beyond the names given keep their default names.
                        adapter.TableMappings.Add("Table" + (i == 0 ? string.Empty : i.ToString()), DataSetTables[i]);
                    }
                }
                adapter.Fill(ds);

                if (ds != null) Logger.Profile(ds.Tables.Count);
                else Logger.Profile(-99);
                return ds;
            }
            catch (Exception ex)
            {
                Logger.Profile(ex);
                ErrorMessage = ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : string.Empty);
            }
            finally
            {
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
            }

            return ds;
        }
        /// <summary>
        /// Reads through GetDataReader_Throw and converts the reader with Fill, passing the SQL
        /// text and true. The finally always closes the shared conn. The result is null when
        /// opening, reading or conversion failed.
        /// </summary>
        public LiteSet GetLiteSet(string strsql, Dictionary<string, object> parameters)
        {
            if (Logger.SQLProfilerEnabled) Logger.Profile(ParamToSql(strsql, parameters));
            ErrorMessage = string.Empty;
            try
            {
                LiteSet ds = Fill(GetDataReader_Throw(strsql, parameters), strsql, true);
                if (ds != null) Logger.Profile(ds.Tables.Count);
                else Logger.Profile(-99);
                return ds;
            }
            catch (Exception ex)
            {
                Logger.Profile(ex);
                ErrorMessage = ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : string.Empty);
            }
            finally
            {
                closeconnection();
            }

            return null;
        }
        /// <summary>
        /// The open reader is handed to FillTable, and conn is closed in finally whether or not the
        /// conversion succeeded. Failures return null with ErrorMessage set.
        /// </summary>
        public LiteTable GetLiteTable(string strsql, Dictionary<string, object> parameters)
        {
            if (Logger.SQLProfilerEnabled) Logger.Profile(ParamToSql(strsql, parameters));
            ErrorMessage = string.Empty;
            try
            {
                LiteTable dt = FillTable(GetDataReader_Throw(strsql, parameters));
                if (dt != null) Logger.Profile(dt.Rows.Count);
                else Logger.Profile(-99);
                return dt;
            }
            catch (Exception ex)
            {
                Logger.Profile(ex);
                ErrorMessage = ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : string.Empty);
            }
            finally
            {
                closeconnection();
            }

            return null;
        }

        /// <summary>
        /// Fill(DataTable) loads only the first result set. The connection is private to this call
        /// and closed in finally, and failures return null.
        /// </summary>
        public DataTable GetDataTable(string strsql, Dictionary<string, object> parameters)
        {
            if (Logger.SQLProfilerEnabled) Logger.Profile(ParamToSql(strsql, parameters));
            SqlConnection conn = new SqlConnection();
            SqlCommand command = new SqlCommand();
            SqlDataAdapter adapter;
            DataTable dt = new DataTable();
            ErrorMessage = string.Empty;
            try
            {
                conn.ConnectionString = dbConfig.ConnString;
                conn.Open();
                command.Connection = conn;
                command.CommandType = (strsql.Contains(" ")) ? CommandType.Text : CommandType.StoredProcedure;
                command.CommandText = strsql;
                command.CommandTimeout = 0;

                FillParameters(command, parameters);

                adapter = new SqlDataAdapter(command);
                adapter.Fill(dt);

                if (dt != null) Logger.Profile(dt.Rows.Count);
                else Logger.Profile(-99);
                return dt;
            }
            catch (Exception ex)
            {
                Logger.Profile(ex);
                ErrorMessage = ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : string.Empty);
                return null;
            }
            finally
            {
                if (conn.State == ConnectionState.Open) conn.Close();
            }
        }

        /// <summary>
        /// Returns the first row as a case-insensitive map from column name to value, so dc["ID"]
        /// and dc["id"] find the same entry; a duplicated column name keeps its last value. Null
        /// means either no rows or a failure, and ErrorMessage tells the two apart.
        /// </summary>
        public Dictionary<string, object> GetRecord(string strsql, Dictionary<string, object> parameters)
        {
            if (Logger.SQLProfilerEnabled) Logger.Profile(ParamToSql(strsql, parameters));
            Dictionary<string, object> dc = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            ErrorMessage = string.Empty;
            try
            {
                DbDataReader dr = GetDataReader_Throw(strsql, parameters);
                Logger.Profile(dr.HasRows ? 1 : 0);
                if (dr.HasRows)
                {
                    // The loop reads one row and then breaks, so any later rows are ignored.
                    while (dr.Read())
                    {
                        for (int i = 0; i < dr.FieldCount; i++)
                        {
                            dc[dr.GetName(i)] = dr.GetValue(i);
                        }
                        break;
                    }
                    return dc;
                }
                return null;
            }
            catch (Exception ex)
            {
                Logger.Profile(ex);
                ErrorMessage = ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : string.Empty);
                return null;
            }
            finally
            {
                closeconnection();
            }
        }
        /// <summary>
        /// Copies the first row's values into the matching ColumnInfo entries and marks them
        /// ValueSet. Columns without an entry are ignored, and entries without a column are left
        /// untouched. Returns true when a row was found. It uses the public reader overload, and
        /// the shared conn is closed in finally.
        /// </summary>
        public bool GetRecordByCols(string strsql, Dictionary<string, ColumnInfo> parameters)
        {
            try
            {
                DbDataReader dr = GetDataReader(strsql, parameters);
                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        for (int i = 0; i < dr.FieldCount; i++)
                        {
                            // Columns whose lookup yields null are skipped, so the query may
                            // return more columns than the dictionary holds.
                            ColumnInfo ci = parameters.Get<string, ColumnInfo>(dr.GetName(i));
                            if (ci != null)
                            {
                                ci.Value = dr.GetValue(i);
                                ci.ValueSet = true;
                            }
                        }
                        break;
                    }
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : string.Empty);
                // On failure the method also sets RecordsAffected to -1.
                RecordsAffected = -1;
                return false;
            }
            finally
            {
                closeconnection();
            }
        }

        /// <summary>
        /// Runs ExecuteScalar on the shared conn, closes it in finally, and returns the first
        /// column of the first row. ExecuteScalar returns null for an empty result and the catch
        /// returns null on failure, so ErrorMessage tells them apart. CommandType stays at its Text
        /// default whether or not the text contains spaces.
        /// </summary>
        public object GetValue(string strsql, Dictionary<string, object> parameters)
        {
            if (Logger.SQLProfilerEnabled) Logger.Profile(ParamToSql(strsql, parameters));
            SqlCommand command = new SqlCommand();
            ErrorMessage = string.Empty;
            try
            {
                conn.ConnectionString = dbConfig.ConnString;
                conn.Open();
                command.Connection = conn;
                command.CommandText = strsql;
                command.CommandTimeout = 0;

                FillParameters(command, parameters);
                return command.ExecuteScalar();
            }
            catch (Exception ex)
            {
                Logger.Profile(ex);
                ErrorMessage = ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : string.Empty);
                return null;
            }
            finally
            {
                if (conn.State == System.Data.ConnectionState.Open) conn.Close();
            }
        }
        /// <summary>
        /// Joins the first column of every row into one string; other columns are ignored. With
        /// newline each value ends in CRLF, otherwise in separator, and numbering adds the prefix
        /// 'No.n. '. Rows 'a' and 'b' with numbering and separator ', ' give 'No.1. a, No.2. b'.
        /// </summary>
        public string GetCsvResult(string strsql, Dictionary<string, object> parameters, bool newline, bool numbering, string separator)
        {
            string result = string.Empty;
            ErrorMessage = string.Empty;
            int recordnumber = 0;
            DbDataReader dr = GetDataReader(strsql, parameters);
            try
            {
                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        recordnumber += 1;
                        if (newline)
                        {
                            if (numbering)
                            {
                                result = result + "No." + recordnumber.ToString() + ". " + dr[0].ToString() + "\r\n";
                            }
                            else
                            {
                                result = result + dr[0].ToString() + "\r\n";
                            }
                        }
                        else
                        {
                            if (numbering)
                            {
                                result = result + "No." + recordnumber.ToString() + ". " + dr[0].ToString() + separator;
                            }
                            else
                            {
                                result = result + dr[0].ToString() + separator;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : string.Empty);
            }
            finally
            {
                closeconnection();
            }
            // Removes the CRLF or separator added after the last row, so the result never ends in
            // a delimiter.
            if (result.Length > 1)
            {
                if (newline)
                {
                    result = result.Substring(0, result.Length - "\r\n".Length);
                }
                else
                {
                    result = result.Substring(0, result.Length - separator.Length);
                }
            }
            return result;
        }
        #endregion

        #region paged methods
        /// <summary>
        /// Returns one page with the generated row-number column removed.
        /// </summary>
        public DataTable GetPagedTable(string strsql, Dictionary<string, object> parameters, int pageIndex, int recordCount, string indexColumn, string sortKey, out int totalRecords)
        {
            return GetPagedTableHelper(strsql, parameters, pageIndex, recordCount, indexColumn, sortKey, out totalRecords, false);
        }
        /// <summary>
        /// keepSysCols leaves row_id_generated in the returned table. total_rows_generated is
        /// always removed once it has been read.
        /// </summary>
        public DataTable GetPagedTable(string strsql, Dictionary<string, object> parameters, int pageIndex, int recordCount, string indexColumn, string sortKey, out int totalRecords, bool keepSysCols)
        {
            return GetPagedTableHelper(strsql, parameters, pageIndex, recordCount, indexColumn, sortKey, out totalRecords, keepSysCols);
        }
        /// <summary>
        /// Wraps the query with ConstructPagedSql and fills a table on a private connection. It
        /// then reads total_rows_generated from the first row into totalRecords and drops that
        /// column. A recordCount of -1 means no paging, and totalRecords is then just the number of
        /// rows returned. A failure returns null with totalRecords left at 0.
        /// </summary>
        private DataTable GetPagedTableHelper(string strsql, Dictionary<string, object> parameters, int pageIndex, int recordCount, string indexColumn, string sortKey, out int totalRecords, bool keepSysCols)
        {
            if (Logger.SQLProfilerEnabled) Logger.Profile(ParamToSql(strsql, parameters));
            SqlConnection conn = new SqlConnection();
            SqlCommand command = new SqlCommand();
            SqlDataAdapter adapter;
            DataTable dt = new DataTable();
            totalRecords = 0;
            ErrorMessage = string.Empty;
            try
            {
                conn.ConnectionString = dbConfig.ConnString;
                conn.Open();
                command.Connection = conn;
                // The choice between procedure and text is made on the caller's original SQL,
                // before ConstructPagedSql rewrites it.
                command.CommandType = (strsql.Contains(" ")) ? CommandType.Text : CommandType.StoredProcedure;
                command.CommandText = ConstructPagedSql(strsql, pageIndex, recordCount, indexColumn, sortKey);
                command.CommandTimeout = 0;

                FillParameters(command, parameters);

                adapter = new SqlDataAdapter(command);
                adapter.Fill(dt);
                Logger.Profile(dt.Rows.Count);
            }
            catch (Exception ex)
            {
                Logger.Profile(ex);
                ErrorMessage = ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : string.Empty);
                return null;
            }
            finally
            {
                if (conn.State == ConnectionState.Open) conn.Close();
            }

            // For a positive page size every row carries the same window count, so the first row
            // holds the total before paging. 95 matching rows with pageIndex 2 and recordCount 10
            // return 10 rows and set totalRecords to 95.
            if (dt != null && dt.Rows.Count > 0 && recordCount > -1)
            {
                totalRecords = ValueConverter.Int(dt.Rows[0]["total_rows_generated"]);
                dt.Columns.Remove("total_rows_generated");
            }

            if (dt != null && !keepSysCols && dt.Columns.Contains("row_id_generated"))
            {
                dt.Columns.Remove("row_id_generated");
            }
            if (recordCount == -1)
            {
                totalRecords = dt.Rows.Count;
            }
            return dt;
        }
        /// <summary>
        /// Reads the paged query into a list with one dictionary per row, skipping the two
        /// generated columns. totalRecords is read from total_rows_generated on each row. If that
        /// column cannot be read, allOk turns false and totalRecords counts rows instead, so a
        /// three-row result without the column ends at 3. Errors leave the rows read so far in the
        /// list, and ErrorMessage holds only the outer exception's message.
        /// </summary>
        public List<Dictionary<string, object>> GetPagedList(string strsql, Dictionary<string, object> parameters, int pageIndex, int recordCount, string indexColumn, string sortKey, out int totalRecords)
        {
            if (Logger.SQLProfilerEnabled) Logger.Profile(ParamToSql(strsql, parameters));
            List<Dictionary<string, object>> result = new List<Dictionary<string, object>>();
            ErrorMessage = string.Empty;
            totalRecords = 0;
            try
            {
                // ConstructPagedSql runs before GetDataReader_Throw opens conn. Any version lookup
                // it makes through GetValue has therefore already opened and closed the shared
                // connection.
                DbDataReader dr = GetDataReader_Throw(ConstructPagedSql(strsql, pageIndex, recordCount, indexColumn, sortKey), parameters);

                bool allOk = true;
                while (dr.Read())
                {
                    if (recordCount > -1)
                    {
                        try
                        {
                            totalRecords = ValueConverter.Int(dr["total_rows_generated"]);
                        }
                        catch
                        {
                            allOk = false;
                        }
                    }
                    if (!allOk) totalRecords += 1;
                    Dictionary<string, object> row = new Dictionary<string, object>();
                    for (int j = 0; j < dr.FieldCount; j++)
                    {
                        if (dr.GetName(j) == "total_rows_generated") continue;
                        if (dr.GetName(j) == "row_id_generated") continue;
                        row[dr.GetName(j)] = dr.GetValue(j);
                    }
                    result.Add(row);
                }
                Logger.Profile(result.Count);
            }
            catch (Exception ex)
            {
                Logger.Profile(ex);
                ErrorMessage = ex.Message;
            }
            finally
            {
                closeconnection();
            }

            // A recordCount of -1 means no paging, so the total is simply the number of rows
            // collected.
            if (recordCount == -1) totalRecords = result.Count;

            return result;
        }
        /// <summary>
        /// Writes the page out with the reader's ToJSON extension, which also sets totalRecords.
        /// This overload passes no column list, formats or date format, and passes true both for
        /// dropping system columns and for ignoring column name case. ErrorMessage gets only the
        /// outer message, and an empty string comes back on failure.
        /// </summary>
        public string GetPagedJSON(string strsql, Dictionary<string, object> parameters, int pageIndex, int recordCount, string indexColumn, string sortKey, out int totalRecords)
        {
            ErrorMessage = string.Empty;
            totalRecords = 0;
            string result = string.Empty;
            if (Logger.SQLProfilerEnabled) Logger.Profile(ParamToSql(strsql, parameters));
            try
            {
                DbDataReader dr = GetDataReader_Throw(ConstructPagedSql(strsql, pageIndex, recordCount, indexColumn, sortKey), parameters);
                result = dr.ToJSON(out totalRecords, recordCount, string.Empty, string.Empty, string.Empty, true, true, false);
                Logger.Profile(dr.HasRows ? 1 : 0);
            }
            catch (Exception ex)
            {
                Logger.Profile(ex);
                ErrorMessage = ex.Message;
            }
            finally
            {
                closeconnection();
            }
            return result;
        }
        /// <summary>
        /// Same as the short overload, but the caller chooses the column list, the per-column data
        /// formats, the default date format and the column-name case handling. keepSysCols is
        /// inverted into the drop-system-columns flag.
        /// </summary>
        public string GetPagedJSON(string strsql, Dictionary<string, object> parameters, int pageIndex, int recordCount, string indexColumn, string sortKey, out int totalRecords, bool keepSysCols, string columns, string columnDataFormats, string defaultDateFormat, bool ignoreColumnNameCase)
        {
            ErrorMessage = string.Empty;
            totalRecords = 0;
            string result = string.Empty;
            if (Logger.SQLProfilerEnabled) Logger.Profile(ParamToSql(strsql, parameters));
            try
            {
                DbDataReader dr = GetDataReader_Throw(ConstructPagedSql(strsql, pageIndex, recordCount, indexColumn, sortKey), parameters);
                result = dr.ToJSON(out totalRecords, recordCount, columns, columnDataFormats, defaultDateFormat, !keepSysCols, ignoreColumnNameCase, false);
                Logger.Profile(dr.HasRows ? 1 : 0);
            }
            catch (Exception ex)
            {
                Logger.Profile(ex);
                ErrorMessage = ex.Message;
            }
            finally
            {
                closeconnection();
            }
            return result;
        }
        /// <summary>
        /// Rewrites a query so that it returns one page. Text already containing
        /// TABLE_ALREADY_PAGED is returned unchanged. Everything up to and including the first
        /// semicolon is kept as a prefix ahead of the rewritten select, and the text between FBEGIN
        /// and FEND is the inner select that gets wrapped. A recordCount of zero or less returns
        /// the whole query with markers stripped and an optional order by.
        /// </summary>
        private string ConstructPagedSql(string strsql, int pageIndex, int recordCount, string indexColumn, string sortKey)
        {
            if (strsql.Contains(TABLE_ALREADY_PAGED)) return strsql;
            strsql = "\r\n" + strsql + "\r\n";
            string prefix = string.Empty;
            if (strsql.Contains(";"))
            {
                prefix = strsql.Substring(0, strsql.IndexOf(";") + 1);
                strsql = strsql.Substring(strsql.IndexOf(";") + 1);
            }
            int fromIndex = strsql.ToLower().IndexOf(" from ");
            // hasCTE holds when a ' from ' (in any case) occurs before FBEGIN, which means the
            // marked select sits inside a larger statement. In that case FBEGIN is not put back in
            // front of the replacement below.
            bool hasCTE = (fromIndex > -1 && strsql.Contains(FBEGIN) && fromIndex < strsql.IndexOf(FBEGIN));
            if (recordCount <= 0)
            {
                strsql = strsql.Replace(JOIN, string.Empty).Replace(FBEGIN, string.Empty).Replace(FEND, string.Empty);
                return prefix + strsql + (sortKey.IsBlank() ? string.Empty : " order by " + sortKey);
            }

            // rs is the 1-based number of the first row on the page, and pageIndex is zero-based.
            // pageIndex 2 with recordCount 10 gives rs 21, so the page covers rows 21 to 30.
            int rs = (pageIndex * recordCount) + 1;
            // The inner select is the text from two characters past the start of FBEGIN up to
            // FEND.
            string mainSql = strsql.Substring(strsql.IndexOf(FBEGIN) + 2);
            mainSql = mainSql.Substring(0, mainSql.IndexOf(FEND));
            string result = string.Empty;
            // Servers older than Sql2005 get a query assembled from TOP clauses and the JOIN
            // marker. Newer servers use the window-function form in the else branch.
            if (GetSqlVersion() < MsSqlVersion.Sql2005)
            {
                string tableAlias = "m" + indexColumn.Replace(".", "_");
                result = "select " + tableAlias + ".cnt [total_rows_generated], ";
                result += "\r\n";
                result = result + " from " + strsql.Replace(mainSql, "(select count(*) " + indexColumn + ")") + ") as ";
                result = result + "select top " + (rs + recordCount - 1) + "; ";
                result = result + "inner join (select " + tableAlias + " FROM " + strsql.Replace(mainSql, indexColumn) + " order by " + sortKey + "; ";
                result = result + "select top " + recordCount + "; ";
                result = result + strsql.Replace(FBEGIN, "(").Replace(JOIN, "select " + indexColumn + "=" + tableAlias + " from " + rs) + "; ";
                result += ") ";
            }
            else
            {
                // An empty sort key falls back to indexColumn, because ROW_NUMBER needs an ORDER
                // BY inside OVER.
                if (sortKey.Trim() == string.Empty) { sortKey = indexColumn; }
                // count(1) over() repeats the inner select's total row count on every row, and
                // ROW_NUMBER numbers the rows in sort order. The outer where keeps rows rs to
                // rs+recordCount-1 and orders them by that number; rs 21 with recordCount 10 gives
                // 'between 21 and 30'.
                result = "select * from (select count(1) over() [total_rows_generated], ";
                result = result + "ROW_NUMBER() OVER (order by " + sortKey + ") AS [row_id_generated], * ";
                result = result + " from (" + mainSql + ") as da_) as ";
                result = result + "pg where [row_id_generated] between " + rs + " and " + (rs + recordCount - 1);
                result += " order by [row_id_generated]";
                // The wrapped select replaces the marked inner text inside the full statement, so
                // any text around the markers survives the rewrite.
                result = strsql.Replace(mainSql, (hasCTE ? string.Empty : FBEGIN) + result);
            }
            // The prefix goes back in front, and every JOIN, FBEGIN and FEND is removed so that
            // none of them reaches the server.
            result = prefix + result.Replace(JOIN, string.Empty).Replace(FBEGIN, string.Empty).Replace(FEND, string.Empty);

            return result;
        }
        #endregion

        #region execute methods
        /// <summary>
        /// Returns true when the query yields at least one row, and false for no rows or any
        /// failure; ErrorMessage tells these apart. The shared conn is closed on every path,
        /// including the early returns.
        /// </summary>
        public bool RecordsFound(string strsql, Dictionary<string, object> parameters)
        {
            ErrorMessage = string.Empty;
            if (Logger.SQLProfilerEnabled) Logger.Profile(ParamToSql(strsql, parameters));
            try
            {
                System.Data.Common.DbDataReader result = GetDataReader_Throw(strsql, parameters);
                Logger.Profile(result.HasRows ? 1 : 0);
                if (result != null && result.HasRows)
                {
                    this.closeconnection();
                    return true; 
                }
                this.closeconnection();
                return false;
            }
            catch (Exception ex)
            {
                Logger.Profile(ex);
                ErrorMessage = ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : string.Empty);
            }
            finally
            {
                closeconnection();
            }
            return false;
        }
        /// <summary>
        /// Runs a text command without parameters in its own serializable transaction, committing
        /// on success and rolling back on failure. conn.Open and BeginTransaction sit outside the
        /// try, so a failure to connect reaches the caller as an exception instead of landing in
        /// ErrorMessage.
        /// </summary>
        public bool Execute(string strsql)
        {
            Logger.Profile(strsql);
            SqlConnection conn = new SqlConnection();
            SqlCommand command = new SqlCommand();

            ErrorMessage = string.Empty;
            RecordsAffected = -1;

            conn.ConnectionString = dbConfig.ConnString;
            command.Connection = conn;
            command.CommandText = strsql;
            command.CommandTimeout = 0;
            conn.Open();
            // Serializable is the strictest isolation level: locks, including range locks, are
            // held until the commit or rollback.
            SqlTransaction trans = conn.BeginTransaction(IsolationLevel.Serializable);
            command.Transaction = trans;

            try
            {
                RecordsAffected = command.ExecuteNonQuery();
                Logger.Profile(RecordsAffected);
                trans.Commit();

                return true;
            }
            catch (Exception ex)
            {
                Logger.Profile(ex);
                ErrorMessage = ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : string.Empty);
                RecordsAffected = -1;
                // After the rollback the transaction's connection is closed here, and the finally
                // then finds it already closed.
                trans.Rollback();
                if (trans.Connection != null)
                {
                    if (trans.Connection.State != System.Data.ConnectionState.Closed || trans.Connection.State != System.Data.ConnectionState.Broken)
                    {
                        trans.Connection.Close();
                    }
                }
                return false;
            }
            finally
            {
                if (conn.State == ConnectionState.Open) conn.Close();
            }
        }
        /// <summary>
        /// Starts a unit of work spanning several commands. Every call opens a new connection and
        /// serializable transaction and stores them in the fields that Execute_Live uses, until
        /// CloseConnection_Live commits.
        /// </summary>
        public void BeginConnection_Live()
        {
            mainConnection = new SqlConnection();
            mainConnection.ConnectionString = dbConfig.ConnString;
            mainConnection.Open();

            trans = mainConnection.BeginTransaction(IsolationLevel.Serializable);
        }
        /// <summary>
        /// Runs one command inside the live transaction without committing. Afterwards it copies
        /// Output parameter values back into the caller's dictionary under their '@' names. On
        /// failure it rolls back the whole live transaction, including earlier successful calls,
        /// and closes the connection, so BeginConnection_Live has to run again before more live
        /// work.
        /// </summary>
        public bool Execute_Live(string strsql, Dictionary<string, object> parameters)
        {
            if (Logger.SQLProfilerEnabled) Logger.Profile(ParamToSql(strsql, parameters));

            SqlCommand command = new SqlCommand();

            ErrorMessage = string.Empty;
            RecordsAffected = -1;

            command.Connection = this.mainConnection;
            command.CommandText = strsql;
            command.CommandTimeout = 0;
            command.Transaction = this.trans;

            try
            {
                FillParameters(command, parameters);

                RecordsAffected = command.ExecuteNonQuery();
                Logger.Profile(RecordsAffected);
                // Output values are read after ExecuteNonQuery, because SqlCommand fills Output
                // parameters when the command completes.
                for (int i = 0; i < command.Parameters.Count; i++)
                {
                    if (command.Parameters[i].Direction == ParameterDirection.Output)
                    {
                        parameters[command.Parameters[i].ParameterName] = command.Parameters[i].Value;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Profile(ex);
                ErrorMessage = ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : string.Empty);
                RecordsAffected = -1;
                trans.Rollback();
                if (trans.Connection != null)
                {
                    if (trans.Connection.State != System.Data.ConnectionState.Closed || trans.Connection.State != System.Data.ConnectionState.Broken)
                    {
                        trans.Connection.Close();
                    }
                }
                return false;
            }
        }
        /// <summary>
        /// Commits the live transaction and closes mainConnection. A commit failure goes into
        /// ErrorMessage, and the finally still closes the connection.
        /// </summary>
        public void CloseConnection_Live()
        {
            if (this.mainConnection.State != System.Data.ConnectionState.Closed || this.mainConnection.State != System.Data.ConnectionState.Broken)
            {
                try { trans.Commit(); }
                catch (Exception ex) { ErrorMessage = ex.Message; }
                finally { this.mainConnection.Close(); }
            }
        }
        /// <summary>
        /// Retries while the failure message contains 'deadlocked', the wording SQL Server uses
        /// when it picks a transaction as deadlock victim. The first retry follows at once, and
        /// each later failure waits one second; success or any other error ends the loop. There is
        /// no cap on the number of attempts.
        /// </summary>
        public bool Execute(string strsql, Dictionary<string, object> parameters)
        {
            if (Logger.SQLProfilerEnabled) Logger.Profile(ParamToSql(strsql, parameters));
            ErrorMessage = string.Empty;
            bool result = execute(strsql, parameters);
            while (!result && ErrorMessage.ToLower().Contains("deadlocked"))
            {
                result = execute(strsql, parameters);
                if (!result) System.Threading.Thread.Sleep(1000);
            }
            return result;
        }
        /// <summary>
        /// One attempt on its own connection: serializable transaction, FillParameters,
        /// ExecuteNonQuery, commit, then Output values copied back into the dictionary. Text
        /// containing a space runs as SQL, anything else as a procedure name.
        /// </summary>
        private bool execute(string strsql, Dictionary<string, object> parameters)
        {
            SqlConnection conn = new SqlConnection();
            SqlCommand command = new SqlCommand();

            ErrorMessage = string.Empty;
            RecordsAffected = -1;

            conn.ConnectionString = dbConfig.ConnString;
            command.Connection = conn;
            command.CommandText = strsql;
            command.CommandType = (strsql.Contains(" ")) ? CommandType.Text : CommandType.StoredProcedure;
            command.CommandTimeout = 0;
            conn.Open();
            SqlTransaction trans = conn.BeginTransaction(IsolationLevel.Serializable);
            command.Transaction = trans;

            try
            {
                FillParameters(command, parameters);

                RecordsAffected = command.ExecuteNonQuery();
                Logger.Profile(RecordsAffected);
                trans.Commit();
                for (int i = 0; i < command.Parameters.Count; i++)
                {
                    if (command.Parameters[i].Direction == ParameterDirection.Output)
                    {
                        parameters[command.Parameters[i].ParameterName] = command.Parameters[i].Value;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Profile(ex);
                ErrorMessage = ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : string.Empty);
                RecordsAffected = -1;
                trans.Rollback();
                if (trans.Connection != null)
                {
                    if (trans.Connection.State != System.Data.ConnectionState.Closed || trans.Connection.State != System.Data.ConnectionState.Broken)
                    {
                        trans.Connection.Close();
                    }
                }
                return false;
            }
            finally
            {
                if (conn.State == ConnectionState.Open) conn.Close();
            }
        }
        /// <summary>
        /// Same deadlock retry loop as the untyped overload, but each parameter can be given an
        /// explicit SqlDbType through sqlDbTypes, keyed by parameter name.
        /// </summary>
        public bool Execute(string strsql, Dictionary<string, object> parameters, Dictionary<string, SqlDbType> sqlDbTypes)
        {
            if (Logger.SQLProfilerEnabled) Logger.Profile(ParamToSql(strsql, parameters));
            ErrorMessage = string.Empty;
            bool result = execute(strsql, parameters, sqlDbTypes);
            while (!result && ErrorMessage.ToLower().Contains("deadlocked"))
            {
                result = execute(strsql, parameters, sqlDbTypes);
                if (!result) System.Threading.Thread.Sleep(1000);
            }
            return result;
        }
        /// <summary>
        /// CommandType stays at Text for this overload, and FillParametersWithType does the typed
        /// binding.
        /// </summary>
        private bool execute(string strsql, Dictionary<string, object> parameters, Dictionary<string, SqlDbType> sqlDbTypes)
        {
            SqlConnection conn = new SqlConnection();
            SqlCommand command = new SqlCommand();

            ErrorMessage = string.Empty;
            RecordsAffected = -1;

            conn.ConnectionString = dbConfig.ConnString;
            command.Connection = conn;
            command.CommandText = strsql;
            command.CommandTimeout = 0;
            conn.Open();
            SqlTransaction trans = conn.BeginTransaction(IsolationLevel.Serializable);
            command.Transaction = trans;

            try
            {
                FillParametersWithType(command, parameters, sqlDbTypes);
                

                RecordsAffected = command.ExecuteNonQuery();
                Logger.Profile(RecordsAffected);
                trans.Commit();
                for (int i = 0; i < command.Parameters.Count; i++)
                {
                    if (command.Parameters[i].Direction == ParameterDirection.Output)
                    {
                        parameters[command.Parameters[i].ParameterName] = command.Parameters[i].Value;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Profile(ex);
                ErrorMessage = ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : string.Empty);
                RecordsAffected = -1;
                trans.Rollback();
                if (trans.Connection != null)
                {
                    if (trans.Connection.State != System.Data.ConnectionState.Closed || trans.Connection.State != System.Data.ConnectionState.Broken)
                    {
                        trans.Connection.Close();
                    }
                }
                return false;
            }
            finally
            {
                if (conn.State == ConnectionState.Open) conn.Close();
            }
        }
        public bool Execute(string strsql, Dictionary<string, ColumnInfo> parameters)
        {
            Logger.Profile(strsql);
            SqlConnection conn = new SqlConnection();
            SqlCommand command = new SqlCommand();

            ErrorMessage = string.Empty;
            RecordsAffected = -1;

            conn.ConnectionString = dbConfig.ConnString;
            command.Connection = conn;
            command.CommandText = strsql;
            command.CommandTimeout = 0;
            conn.Open();
            SqlTransaction trans = conn.BeginTransaction(IsolationLevel.Serializable);
            command.Transaction = trans;

            try
            {
                FillParameters(command, parameters);

                RecordsAffected = command.ExecuteNonQuery();
                Logger.Profile(RecordsAffected);
                trans.Commit();
                for (int i = 0; i < command.Parameters.Count; i++)
                {
                    if (command.Parameters[i].Direction == ParameterDirection.Output)
                    {
                        // The ColumnInfo object is updated in place through its dictionary entry,
                        // keyed by the parameter name.
                        parameters[command.Parameters[i].ParameterName].Value = command.Parameters[i].Value;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Profile(ex);
                ErrorMessage = ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : string.Empty);
                RecordsAffected = -1;
                trans.Rollback();
                if (trans.Connection != null)
                {
                    if (trans.Connection.State != System.Data.ConnectionState.Closed || trans.Connection.State != System.Data.ConnectionState.Broken)
                    {
                        trans.Connection.Close();
                    }
                }
                return false;
            }
            finally
            {
                if (conn.State == ConnectionState.Open) conn.Close();
            }
        }
        public bool Execute(string strsql, DataTable dt, string colParameterName, string colValueName)
        {
            Logger.Profile(strsql);
            SqlConnection conn = new SqlConnection();
            SqlCommand command = new SqlCommand();

            ErrorMessage = string.Empty;
            RecordsAffected = -1;

            conn.ConnectionString = dbConfig.ConnString;
            command.Connection = conn;
            command.CommandText = strsql;
            command.CommandTimeout = 0;
            conn.Open();
            SqlTransaction trans = conn.BeginTransaction(IsolationLevel.Serializable);
            command.Transaction = trans;

            try
            {
                for (int j = 0; j < dt.Rows.Count; j++)
                {
                    command.Parameters.AddWithValue(ValueConverter.Str(dt.Rows[j][colParameterName]), dt.Rows[j][colValueName]);
                }
                RecordsAffected = command.ExecuteNonQuery();
                Logger.Profile(RecordsAffected);
                trans.Commit();

                return true;
            }
            catch (Exception ex)
            {
                Logger.Profile(ex);
                ErrorMessage = ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : string.Empty);
                RecordsAffected = -1;
                trans.Rollback();
                if (trans.Connection != null)
                {
                    if (trans.Connection.State != System.Data.ConnectionState.Closed || trans.Connection.State != System.Data.ConnectionState.Broken)
                    {
                        trans.Connection.Close();
                    }
                }
                return false;
            }
            finally
            {
                if (conn.State == ConnectionState.Open) conn.Close();
            }
        }
        public bool ExecuteSP(string procName, Dictionary<string, object> parameters)
        {
            if (Logger.SQLProfilerEnabled) Logger.Profile(ParamToSql(procName, parameters));
            SqlConnection conn = new SqlConnection();
            SqlCommand command = new SqlCommand();

            ErrorMessage = string.Empty;
            RecordsAffected = -1;

            conn.ConnectionString = dbConfig.ConnString;
            command.Connection = conn;
            command.CommandType = CommandType.StoredProcedure;
            command.CommandText = procName;
            command.CommandTimeout = 0;
            conn.Open();
            SqlTransaction trans = conn.BeginTransaction(IsolationLevel.Serializable);
            command.Transaction = trans;

            try
            {
                FillAsParameterized(command, parameters);

                RecordsAffected = command.ExecuteNonQuery();
                Logger.Profile(RecordsAffected);
                trans.Commit();

                for (int i = 0; i < command.Parameters.Count; i++)
                {
                    if (command.Parameters[i].Direction == ParameterDirection.Output)
                    {
                        parameters["@" + command.Parameters[i].ParameterName] = command.Parameters[i].Value;
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Profile(ex);
                ErrorMessage = ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : string.Empty);
                RecordsAffected = -1;
                trans.Rollback();
                if (trans.Connection != null)
                {
                    if (trans.Connection.State != System.Data.ConnectionState.Closed || trans.Connection.State != System.Data.ConnectionState.Broken)
                    {
                        trans.Connection.Close();
                    }
                }
                return false;
            }
            finally
            {
                if (conn.State == ConnectionState.Open) conn.Close();
            }
        }
        /// <summary>
        /// Each entry pairs a SqlDbType with a value, and a null value marks the parameter as
        /// Output. After the commit that entry is replaced by a new pair that keeps its type and
        /// holds the returned value, because a KeyValuePair cannot be changed in place.
        /// </summary>
        public bool ExecuteSP(string procName, Dictionary<string, KeyValuePair<SqlDbType, object>> parameters)
        {
            Logger.Profile(procName);
            SqlConnection conn = new SqlConnection();
            SqlCommand command = new SqlCommand();

            ErrorMessage = string.Empty;
            RecordsAffected = -1;

            conn.ConnectionString = dbConfig.ConnString;
            command.Connection = conn;
            command.CommandType = CommandType.StoredProcedure;
            command.CommandText = procName;
            command.CommandTimeout = 0;
            conn.Open();
            SqlTransaction trans = conn.BeginTransaction(IsolationLevel.Serializable);
            command.Transaction = trans;

            try
            {
                FillAsParameterizedStrict(command, parameters);

                RecordsAffected = command.ExecuteNonQuery();
                Logger.Profile(RecordsAffected);
                trans.Commit();

                for (int i = 0; i < command.Parameters.Count; i++)
                {
                    if (command.Parameters[i].Direction == ParameterDirection.Output)
                    {
                        parameters["@" + command.Parameters[i].ParameterName] = new KeyValuePair<SqlDbType, object>(parameters["@" + command.Parameters[i].ParameterName].Key, command.Parameters[i].Value);
                    }
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Profile(ex);
                ErrorMessage = ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : string.Empty);
                RecordsAffected = -1;
                trans.Rollback();
                if (trans.Connection != null)
                {
                    if (trans.Connection.State != System.Data.ConnectionState.Closed || trans.Connection.State != System.Data.ConnectionState.Broken)
                    {
                        trans.Connection.Close();
                    }
                }
                return false;
            }
            finally
            {
                if (conn.State == ConnectionState.Open) conn.Close();
            }
        }
        /// <summary>
        /// Like one Execute attempt but without a transaction, deadlock retry or Output copy-back.
        /// Each statement commits on its own as the server runs it, and CommandType stays at Text.
        /// </summary>
        public bool ExecuteNoTrans(string strsql, Dictionary<string, object> parameters)
        {
            if (Logger.SQLProfilerEnabled) Logger.Profile(ParamToSql(strsql, parameters));
            SqlConnection conn = new SqlConnection();
            SqlCommand command = new SqlCommand();

            ErrorMessage = string.Empty;
            RecordsAffected = -1;

            conn.ConnectionString = dbConfig.ConnString;
            command.Connection = conn;
            command.CommandText = strsql;
            command.CommandTimeout = 0;
            conn.Open();

            try
            {
                FillParameters(command, parameters);

                RecordsAffected = command.ExecuteNonQuery();
                Logger.Profile(RecordsAffected);

                return true;
            }
            catch (Exception ex)
            {
                Logger.Profile(ex);
                ErrorMessage = ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : string.Empty);
                RecordsAffected = -1;
                return false;
            }
            finally
            {
                if (conn.State == ConnectionState.Open) conn.Close();
            }
        }

        /// <summary>
        /// Runs the same SQL many times inside one serializable transaction, with fn driving the
        /// loop. fn gets the iteration counter and the shared parameter dictionary, returns false
        /// to stop, and may rewrite the dictionary between runs. The commit happens only after fn
        /// returns false, so any failed run rolls back every earlier one.
        /// </summary>
        public bool BulkExecute(string strsql, Dictionary<string, object> parameters, Func fn)
        {
            Logger.Profile(strsql);
            SqlConnection conn = new SqlConnection();
            SqlCommand command = new SqlCommand();

            ErrorMessage = string.Empty;
            RecordsAffected = -1;

            conn.ConnectionString = dbConfig.ConnString;
            command.Connection = conn;
            command.CommandTimeout = 0;
            conn.Open();
            SqlTransaction trans = conn.BeginTransaction(IsolationLevel.Serializable);
            command.Transaction = trans;

            try
            {
                command.CommandText = strsql;
                int counter = 0;
                Dictionary<string, object> returnedParams = new Dictionary<string, object>();
                while (fn(counter, parameters))
                {
                    // The counter fn has just seen is stored under 'count'. Without a leading '@'
                    // FillParameters skips that key, so fn can see it but it is never sent as a
                    // parameter.
                    parameters["count"] = counter;
                    counter++;

                    // While the dictionary holds an '__EMPTY__' key, rounds are skipped without
                    // ending the loop.
                    if (!parameters.ContainsKey("__EMPTY__"))
                    {
                        // Parameters are cleared and rebuilt every round so each run sees the
                        // dictionary's current values. Output values are copied back so fn can
                        // read them on its next call.
                        command.Parameters.Clear();
                        FillParameters(command, parameters);

                        // RecordsAffected keeps only the count from the most recent run.
                        RecordsAffected = command.ExecuteNonQuery();
                        for (int i = 0; i < command.Parameters.Count; i++)
                        {
                            if (command.Parameters[i].Direction == ParameterDirection.Output)
                            {
                                parameters[command.Parameters[i].ParameterName] = command.Parameters[i].Value;
                            }
                        }
                    }
                }

                trans.Commit();

                return true;
            }
            catch (Exception ex)
            {
                Logger.Profile(ex);
                ErrorMessage = ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : string.Empty);
                RecordsAffected = -1;
                trans.Rollback();
                if (trans.Connection != null)
                {
                    if (trans.Connection.State != System.Data.ConnectionState.Closed || trans.Connection.State != System.Data.ConnectionState.Broken)
                    {
                        trans.Connection.Close();
                    }
                }
                return false;
            }
            finally
            {
                if (conn.State == ConnectionState.Open) conn.Close();
            }
        }
        /// <summary>
        /// Copies every row of dt with SqlBulkCopy into the table named by dt.TableName, inside a
        /// serializable transaction, sending 5000 rows per batch. columnMappings maps source column
        /// names (keys) to destination column names (values). Here Open sits inside the try, so a
        /// failure to connect also returns false, and any failure rolls back every batch.
        /// </summary>
        public bool BulkInsert(DataTable dt, Dictionary<string, string> columnMappings)
        {
            ErrorMessage = string.Empty;
            RecordsAffected = -1;
            SqlConnection conn = new SqlConnection();
            SqlTransaction trans = null;
            conn.ConnectionString = dbConfig.ConnString;
            try
            {
                conn.Open();
                trans = conn.BeginTransaction(IsolationLevel.Serializable);

                SqlBulkCopy bulk = new SqlBulkCopy(conn, SqlBulkCopyOptions.Default, trans);
                bulk.BatchSize = 5000;
                bulk.DestinationTableName = dt.TableName;

                // With an empty columnMappings, SqlBulkCopy maps source columns to destination
                // columns by position.
                foreach (var item in columnMappings)
                {
                    bulk.ColumnMappings.Add(item.Key, item.Value);
                }

                bulk.WriteToServer(dt);
                trans.Commit();

                RecordsAffected = 1;
                return true;
            }
            catch (Exception ex)
            {
                ErrorMessage = ex.Message + (ex.InnerException != null ? "\r\n" + ex.InnerException.Message : string.Empty);
                RecordsAffected = -1;
                if (trans != null)
                {
                    trans.Rollback();
                    if (trans.Connection != null)
                    {
                        if (trans.Connection.State != System.Data.ConnectionState.Closed || trans.Connection.State != System.Data.ConnectionState.Broken)
                        {
                            trans.Connection.Close();
                        }
                    }
                }
                return false;
            }
            finally
            {
                if (conn.State == ConnectionState.Open) conn.Close();
            }
        }
        #endregion

        #region Parameter Handling
        private void FillDateParameters(SqlCommand dmlCommand, Dictionary<string, object> parameters)
        {
            if ((dmlCommand.CommandType == System.Data.CommandType.Text && dmlCommand.CommandText.Contains("@__TODAY__")) || (parameters != null && parameters.ContainsKey("@__TODAY__")))
            {
                dmlCommand.Parameters.Add("@__TODAY__", System.Data.SqlDbType.DateTime);
                dmlCommand.Parameters["@__TODAY__"].Value = ValueConverter.Date(System.DateTime.Now.ToString("yyyy-MM-dd"));
            }
            if ((dmlCommand.CommandType == System.Data.CommandType.Text && dmlCommand.CommandText.Contains("@__NOW__")) || (parameters != null && parameters.ContainsKey("@__NOW__")))
            {
                dmlCommand.Parameters.Add("@__NOW__", System.Data.SqlDbType.DateTime);
                dmlCommand.Parameters["@__NOW__"].Value = System.DateTime.Now;
            }
            // User columns apply only to SQL text, so stored procedure calls stop after the date
            // parameters.
            if (dmlCommand.CommandType != System.Data.CommandType.Text) return;

            // With no registered user columns the method returns here, and JOIN, FBEGIN and FEND
            // are left in the command text.
            if(DataStore.UserCols.Count <= 0) return;

            string output;
            string regExp = string.Empty;
            int counter;
            Regex rg;
            // cols is a '$$'-delimited list of tokens already handled, so a token that appears
            // several times is rewritten and bound only once.
            string cols = "$$";
            string colname;
            object colvalue;

            try
            {
                dmlCommand.CommandText = dmlCommand.CommandText.Replace(JOIN, string.Empty).Replace(FBEGIN, string.Empty).Replace(FEND, string.Empty);
                output = dmlCommand.CommandText;
                regExp = string.Empty;
                for (counter = 0; counter < DataStore.UserCols.Count; counter++)
                {
                    // Builds one alternation over all user columns: columns UserId and Branch give
                    // '@__UserId__|@__Branch__' once the trailing '|' is trimmed.
                    regExp += "@__" + DataStore.UserCols[counter] + "__|";
                }
                regExp = regExp.Trim('|');
                rg = new Regex(regExp);
                MatchCollection mcCollection = rg.Matches(output);

                for (int i = 0; i < mcCollection.Count; i++)
                {
                    colname = mcCollection[i].Value;
                    if (cols.Contains("$$" + colname + "$$")) continue;
                    cols += colname + "$$";
                    // IndexOf("__") is 1 for every match, so the lookup name is the token from its
                    // third character on; '@__Name__' looks up '_Name__'.
                    colname = colname.Substring(colname.IndexOf("__") + 1);
                    colvalue = DataStore.Get(colname);

                    // Replace rewrites every occurrence of the token at once, which is why later
                    // matches of the same token are skipped through cols.
                    output = output.Replace(mcCollection[i].Value, mcCollection[i].Value.Replace("__", "@"));

                    // A value the caller supplied under the rewritten name wins: the text is still
                    // rewritten, but no DataStore value is bound.
                    if (parameters != null && parameters.ContainsKey(mcCollection[i].Value.Replace("__", "@"))) continue;
                    // A missing DataStore value is sent as DBNull, so every rewritten name in the
                    // text has a parameter behind it.
                    if (colvalue != null)
                    {
                        dmlCommand.Parameters.AddWithValue(mcCollection[i].Value.Replace("__", "@"), colvalue);
                    }
                    else
                    {
                        dmlCommand.Parameters.AddWithValue(mcCollection[i].Value.Replace("__", "@"), DBNull.Value);
                    }
                }
                dmlCommand.CommandText = output;
            }
            catch
            {
            }
        }
        /// <summary>
        /// Turns the caller's dictionary into SqlParameters; only keys starting with '@' are bound,
        /// so other keys can carry extra data. An OuputParameter becomes an Output of its DataType.
        /// A KeyValuePair&lt;Type, object&gt; takes its type from TypeToSlqDbTypeMap, and a
        /// KeyValuePair&lt;SqlDbType, object&gt; uses its own type. Other values, byte[] included,
        /// have their type inferred. Arrays other than byte[] are skipped.
        /// </summary>
        private void FillParameters(SqlCommand dmlCommand, Dictionary<string, object> parameters)
        {
            FillDateParameters(dmlCommand, parameters);
            if (parameters == null) return;
            try
            {
                foreach (KeyValuePair<string, object> pair in parameters)
                {
                    if (!pair.Key.StartsWith("@")) continue;
                    if (pair.Key == "@__TODAY__") continue;
                    if (pair.Key == "@__NOW__") continue;
                    if (pair.Value is OuputParameter)
                    {
                        SqlDbType dataType = (pair.Value as OuputParameter).DataType;
                        // VarChar outputs on text commands are given a size of 350; stored
                        // procedure outputs are added without a size.
                        if (dmlCommand.CommandType != CommandType.StoredProcedure && dataType == SqlDbType.VarChar)
                        {
                            dmlCommand.Parameters.Add(pair.Key, (pair.Value as OuputParameter).DataType, 350);
                        }
                        else
                        {
                            dmlCommand.Parameters.Add(pair.Key, (pair.Value as OuputParameter).DataType);
                        }
                        dmlCommand.Parameters[pair.Key].Direction = ParameterDirection.Output;
                    }
                    else if (pair.Value is KeyValuePair<Type, object>)
                    {
                        KeyValuePair<Type, object> ikvp = (KeyValuePair<Type, object>)pair.Value;
                        SqlParameter param = new SqlParameter(pair.Key, TypeToSlqDbTypeMap(ikvp.Key));
                        // Both null and ValueConverter.NullInt are sent as DBNull, so NullInt
                        // works as a null marker for int values.
                        param.Value = 
                            (ikvp.Value == null || (ikvp.Value is int && ((int)ikvp.Value) == ValueConverter.NullInt) ? 
                            DBNull.Value : ikvp.Value);
                        dmlCommand.Parameters.Add(param);
                    }
                    else if (pair.Value is KeyValuePair<SqlDbType, object>)
                    {
                        KeyValuePair<SqlDbType, object> ikvp = (KeyValuePair<SqlDbType, object>)pair.Value;
                        SqlParameter param = new SqlParameter(pair.Key, ikvp.Key);
                        param.Value =
                            (ikvp.Value == null || (ikvp.Value is int && ((int)ikvp.Value) == ValueConverter.NullInt) ?
                            DBNull.Value : ikvp.Value);
                        dmlCommand.Parameters.Add(param);
                    }
                    else if (!(pair.Value is Array) || pair.Value is byte[])
                    {
                        SqlParameter param = new SqlParameter(pair.Key, (pair.Value == null || (pair.Value is int && ((int)pair.Value) == ValueConverter.NullInt) ? DBNull.Value : pair.Value));
                        // String values under keys that start with '@LIKE__' are sent as VarChar
                        // instead of the inferred NVarChar.
                        if (param.SqlDbType == SqlDbType.NVarChar && pair.Key.StartsWith("@LIKE__")) param.SqlDbType = SqlDbType.VarChar;
                        dmlCommand.Parameters.Add(param);
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Like FillParameters, but a key found in dbTypes gets that SqlDbType, and VarBinary is
        /// given Size -1 (max length) so values of any length fit. Keys missing from dbTypes have
        /// their type inferred from the value. Date parameters are added only when the SQL text
        /// mentions them, because null is passed instead of the dictionary.
        /// </summary>
        private void FillParametersWithType(SqlCommand dmlCommand, Dictionary<string, object> parameters, Dictionary<string, SqlDbType> dbTypes)
        {
            FillDateParameters(dmlCommand, null);
            if (parameters == null) return;

            try
            {
                foreach (KeyValuePair<string, object> pair in parameters)
                {
                    if (!pair.Key.StartsWith("@")) continue;
                    if (pair.Key == "@__TODAY__") continue;
                    if (pair.Key == "@__NOW__") continue;
                    if (pair.Value is OuputParameter)
                    {
                        SqlDbType dataType = (pair.Value as OuputParameter).DataType;
                        if (dmlCommand.CommandType != CommandType.StoredProcedure && dataType == SqlDbType.VarChar)
                        {
                            dmlCommand.Parameters.Add(pair.Key, (pair.Value as OuputParameter).DataType, 350);
                        }
                        else
                        {
                            dmlCommand.Parameters.Add(pair.Key, (pair.Value as OuputParameter).DataType);
                        }
                        dmlCommand.Parameters[pair.Key].Direction = ParameterDirection.Output;
                    }
                    else
                    {
                        SqlParameter sqlParam;
                        if (dbTypes.ContainsKey(pair.Key))
                        {
                            sqlParam = new SqlParameter(pair.Key, dbTypes[pair.Key]);
                            sqlParam.Value = (pair.Value == null || (pair.Value is int && ((int)pair.Value) == ValueConverter.NullInt) ? DBNull.Value : pair.Value);
                            if (sqlParam.SqlDbType == SqlDbType.VarBinary)
                            {
                                sqlParam.Size = -1;
                            }
                        }
                        else
                        {
                            sqlParam = new SqlParameter(pair.Key, (pair.Value == null || (pair.Value is int && ((int)pair.Value) == ValueConverter.NullInt) ? DBNull.Value : pair.Value));
                        }
                        dmlCommand.Parameters.Add(sqlParam);
                    }
                }
            }
            catch
            {
            }
        }
        private void FillParameters(SqlCommand dmlCommand, Dictionary<string, ColumnInfo> parameters)
        {
            FillDateParameters(dmlCommand, null);
            if (parameters == null) return;
            foreach (var item in parameters)
            {
                ColumnInfo ci = item.Value;
                if (ci.IsPrimary && ci.IsAuto &&
                    ci.Value == null)
                {
                    dmlCommand.Parameters.Add(item.Key, ci.DataType, ci.Length);
                    dmlCommand.Parameters[item.Key].Direction = ParameterDirection.Output;
                }
                else if (ci.ValueSet)
                {
                    dmlCommand.Parameters.Add(item.Key, ci.DataType, ci.Length);
                    dmlCommand.Parameters[item.Key].Value = (ci.Value == null ? DBNull.Value : ci.Value);
                }
            }
        }
        /// <summary>
        /// For stored procedures: the leading '@' is removed from each key when naming the
        /// parameter, and AddWithValue infers the type from the value. OuputParameter entries
        /// become Output parameters of their DataType.
        /// </summary>
        private void FillAsParameterized(SqlCommand dmlCommand, Dictionary<string, object> parameters)
        {
            FillDateParameters(dmlCommand, parameters);
            if (parameters == null) return;
            foreach (KeyValuePair<string, object> pair in parameters)
            {
                if (!pair.Key.StartsWith("@")) continue;
                if (pair.Key == "@__TODAY__") continue;
                if (pair.Key == "@__NOW__") continue;
                if (pair.Value is OuputParameter)
                {
                    dmlCommand.Parameters.Add(pair.Key.Substring(1), (pair.Value as OuputParameter).DataType);
                    dmlCommand.Parameters[pair.Key.Substring(1)].Direction = ParameterDirection.Output;
                }
                else
                {
                    dmlCommand.Parameters.AddWithValue(pair.Key.Substring(1), pair.Value);
                }
            }
        }
        /// <summary>
        /// Each entry's SqlDbType sets the parameter type and names are stored without the leading
        /// '@'. A non-null value is bound as input, and a null value makes the parameter an Output
        /// that the strict ExecuteSP reads back.
        /// </summary>
        private void FillAsParameterizedStrict(SqlCommand dmlCommand, Dictionary<string, KeyValuePair<SqlDbType, object>> parameters)
        {
            FillDateParameters(dmlCommand, null);
            if (parameters == null) return;
            foreach (KeyValuePair<string, KeyValuePair<SqlDbType, object>> pair in parameters)
            {
                if (!pair.Key.StartsWith("@")) continue;
                if (pair.Key == "@__TODAY__") continue;
                if (pair.Key == "@__NOW__") continue;
                dmlCommand.Parameters.Add(pair.Key.Substring(1), pair.Value.Key);
                if (pair.Value.Value != null)
                {
                    dmlCommand.Parameters[pair.Key.Substring(1)].Value = pair.Value.Value;
                }
                else
                {
                    dmlCommand.Parameters[pair.Key.Substring(1)].Direction = ParameterDirection.Output;
                }
            }
        }

        #endregion

        public string ParamToSql(string strSql, Dictionary<string, object> parameters)
        {
            string result = string.Empty;

            if (parameters != null)
            {
                object paramValue;
                foreach (KeyValuePair<string, object> pair in parameters)
                {
                    if (!pair.Key.StartsWith("@")) continue;
                    if (pair.Key == "@__TODAY__") continue;
                    if (pair.Key == "@__NOW__") continue;
                    paramValue = pair.Value;

                    if (pair.Value is OuputParameter)
                    {
                        // Output parameters are declared with their DataType and an empty value,
                        // since they have no input value to show.
                        paramValue = string.Empty;
                    }
                    else if (pair.Value is KeyValuePair<Type, object>)
                    {
                        KeyValuePair<Type, object> ikvp = (KeyValuePair<Type, object>)pair.Value;
                        paramValue = ikvp.Value;                        
                    }
                    SqlParameter param = new SqlParameter(pair.Key, (paramValue == null || (paramValue is int && ((int)paramValue) == ValueConverter.NullInt) ? DBNull.Value : paramValue));
                    if (pair.Value is OuputParameter)
                    {
                        param.SqlDbType = (pair.Value as OuputParameter).DataType;
                    }
                    else if (param.SqlDbType == SqlDbType.NVarChar)
                    {
                        // For NVarChar the Size is toggled: a Size above zero becomes 0, which the
                        // declare below prints as (max), and a zero Size becomes 1.
                        param.Size = (param.Size > 0 ? 0 : 1);
                    }
                    if (param.SqlDbType == SqlDbType.NVarChar && pair.Key.StartsWith("@LIKE__")) param.SqlDbType = SqlDbType.VarChar;
                    // An int parameter @Id with value 5 produces 'declare @Id Int ; set @Id=5; '.
                    // Only VarChar and NVarChar get a length in brackets.
                    result += "declare " + param.ParameterName + " " + param.SqlDbType.ToString() + " " + (param.SqlDbType == SqlDbType.VarChar || param.SqlDbType == SqlDbType.NVarChar ? "(" + (param.Size <= 0 ? "max" : param.Size.C2Str()) + ")" : string.Empty) + "; ";
                    result += "set " + param.ParameterName + "=" + ParamToSql(param) + "; ";
                }
            }
            result += "declare @__TODAY__  datetime; ";
            result += "set @__TODAY__='" + DateTime.Now.ToString("yyyy-MM-dd") + "'; ";
            result += "declare @__NOW__ datetime; ";
            result += "set @__NOW__='" + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "'; ";

            if (DataStore.UserCols.Count > 0)
            {
                try
                {
                    strSql = strSql.Replace(JOIN, string.Empty).Replace(FBEGIN, string.Empty).Replace(FEND, string.Empty);

                    string regExp = string.Empty;
                    for (int i = 0; i < DataStore.UserCols.Count; i++)
                    {
                        regExp += "@__" + DataStore.UserCols[i] + "__|";
                    }
                    regExp = regExp.Trim('|');
                    Regex rg = new Regex(regExp);
                    MatchCollection mcCollection = rg.Matches(strSql);
                    string cols = "$$";

                    for (int i = 0; i < mcCollection.Count; i++)
                    {
                        string colname = mcCollection[i].Value;
                        if (cols.Contains("$$" + colname + "$$")) continue;
                        cols += colname + "$$";
                        colname = colname.Substring(colname.IndexOf("__") + 1);
                        object colvalue = DataStore.Get(colname);

                        strSql = strSql.Replace(mcCollection[i].Value, mcCollection[i].Value.Replace("__", "@"));

                        // User columns with no DataStore value are rewritten in the text but get
                        // no declaration.
                        if (colvalue == null) continue;
                        SqlParameter param = new SqlParameter(mcCollection[i].Value.Replace("__", "@"), (colvalue == null || (colvalue is int && ((int)colvalue) == ValueConverter.NullInt) ? DBNull.Value : colvalue));
                        if (param.SqlDbType == SqlDbType.NVarChar)
                        {
                            param.SqlDbType = SqlDbType.VarChar;
                        }
                        // Strings are switched to VarChar, and their length is printed from Size
                        // as it stands.
                        result += "declare " + param.ParameterName + " " + param.SqlDbType.ToString() + " " + (param.SqlDbType == SqlDbType.VarChar ? "(" + param.Size.C2Str() + ")" : string.Empty) + "; ";
                        result += "set " + param.ParameterName + "=" + ParamToSql(param) + "; ";
                    }
                }
                catch
                {
                }
            }
            // The declarations come first, then a line break, then the SQL, so the whole script
            // can be pasted and run as one batch.
            return result + "\r\n" + strSql;
        }
        /// <summary>
        /// Formats a parameter value as a SQL literal. String, character, XML and date/time types
        /// are wrapped in single quotes with inner quotes doubled, so O'Brien becomes 'O''Brien'.
        /// Bit becomes 1 or 0. Everything else is the value's ToString with quotes doubled. Dates
        /// are formatted with the current culture's ToString.
        /// </summary>
        private string ParamToSql(SqlParameter p)
        {
            switch (p.SqlDbType)
            {
                case SqlDbType.NChar:
                case SqlDbType.NText:
                case SqlDbType.NVarChar:
                case SqlDbType.Text:
                case SqlDbType.DateTime:
                case SqlDbType.VarChar:
                case SqlDbType.Xml:
                case SqlDbType.Date:
                case SqlDbType.Time:
                case SqlDbType.DateTime2:
                case SqlDbType.DateTimeOffset:
                case SqlDbType.Char:
                    return "'" + p.Value.ToString().Replace("'", "''") + "'";
                case SqlDbType.Bit:
                    return (p.Value.C2Bool() ? "1" : "0");
                default:
                    return p.Value.ToString().Replace("'", "''");
            }
        }
        /// <summary>
        /// Formats a column value as a SQL literal for GenerateInsertUpdateSql. null and DBNull
        /// become null, int, float, decimal and double go through C2Dbl then C2Str, DateTime is
        /// quoted in invariant yyyy-MM-dd HH:mm:ss.fff form, and bool becomes 1 or 0. Any other
        /// type is quoted through C2StrDBSafe.
        /// </summary>
        private string ColToSql(Type t, object v)
        {
            if (v == null || v == System.DBNull.Value) return "null";
            if (t == typeof(int) || t == typeof(float) || t == typeof(decimal) || t == typeof(double))
            {
                return v.C2Dbl().C2Str();
            }
            else if (t == typeof(DateTime))
            {
                return "'" + v.C2Date().ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "'";
            }
            else if (t == typeof(bool))
            {
                return v.C2Bool().C2Int().C2Str();
            }
            else
            {
                return "'" + v.C2StrDBSafe() + "'";
            }
        }

        /// <summary>
        /// Maps a CLR type to the SqlDbType used for KeyValuePair&lt;Type, object&gt; parameters
        /// and builds the static table on first call. A type missing from the table, such as Single
        /// or Byte, makes the dictionary indexer throw KeyNotFoundException.
        /// </summary>
        SqlDbType TypeToSlqDbTypeMap(Type t)
        {
            if(sqlDbTypeMap == null)
            {
                sqlDbTypeMap = new Dictionary<Type, SqlDbType>();
                sqlDbTypeMap.Add(typeof(Boolean), SqlDbType.Bit);
                sqlDbTypeMap.Add(typeof(Int16), SqlDbType.SmallInt);
                sqlDbTypeMap.Add(typeof(Int32), SqlDbType.Int);
                sqlDbTypeMap.Add(typeof(Int64), SqlDbType.BigInt);
                sqlDbTypeMap.Add(typeof(Double), SqlDbType.Float);
                sqlDbTypeMap.Add(typeof(Decimal), SqlDbType.Decimal);
                sqlDbTypeMap.Add(typeof(String), SqlDbType.NVarChar);
                sqlDbTypeMap.Add(typeof(DateTime), SqlDbType.DateTime);
                sqlDbTypeMap.Add(typeof(byte[]), SqlDbType.Image);
                sqlDbTypeMap.Add(typeof(Guid), SqlDbType.UniqueIdentifier);
            }
            return sqlDbTypeMap[t];
        }

        /// <summary>
        /// Turns the rows returned by sql into literal statements for tableName. INSERT, the
        /// default for a blank mode, emits inserts; UPDATE emits updates keyed on pidCol; REPLACE
        /// emits an if exists / update / else insert block per row. mode is upper-cased first, so
        /// any letter case works. Returns an empty string when the query fails.
        /// </summary>
        public string GenerateInsertUpdateSql(string mode, string sql, string tableName, string pidCol, bool autoIncr, Dictionary<string, object> parameters)
        {
            mode = mode.ToUpper();
            mode = mode.IsBlank() ? "INSERT" : mode;
            DataTable dt = GetDataTable(sql, parameters);
            if (dt == null) return string.Empty;

            StringBuilder sb = new StringBuilder();
            for (int j = 0; j < dt.Rows.Count; j++)
            {
                DataRow outRow = dt.Rows[j];
                string cols = string.Empty;
                string vals = string.Empty;
                string updSql = string.Empty;
                for (int i = 0; i < dt.Columns.Count; i++)
                {
                    DataColumn dc = dt.Columns[i];
                    string lit = ColToSql(dc.DataType, outRow[i]);

                    if (mode == "INSERT" || mode == "REPLACE")
                    {
                        cols += dc.ColumnName + ",";
                        vals += lit + ",";
                    }
                    if (mode == "UPDATE" || mode == "REPLACE")
                    {
                        // The key column is left out of the SET list, compared without regard to
                        // case, but it stays in the insert column list built just above.
                        if(dc.ColumnName.ToUpper() == pidCol.ToUpper()) continue;
                        updSql += dc.ColumnName + "=" + lit + ",";
                    }
                }
                // Trim removes the trailing comma that each loop leaves behind.
                cols = cols.Trim(',', ' ');
                vals = vals.Trim(',', ' ');
                updSql = updSql.Trim(',', ' ');

                if (mode == "REPLACE")
                {
                    // For REPLACE each row becomes three lines: the existence check on pidCol, the
                    // update with the same where clause, and an else insert ending in a semicolon,
                    // so every row is one self-contained if/else.
                    sb.AppendLine("if exists(select * from " + tableName + " where " + pidCol + " = " + ColToSql(dt.Columns[pidCol].DataType, outRow[pidCol]) + ")");
                }
                if (mode == "UPDATE" || mode == "REPLACE")
                {
                    sb.AppendLine("update " + tableName + " set " + updSql + " where " + pidCol + " = " + ColToSql(dt.Columns[pidCol].DataType, outRow[pidCol]));
                }
                if (mode == "INSERT")
                {
                    sb.AppendLine("insert into " + tableName + "(" + cols + ") values(" + vals + ")");
                }
                if (mode == "REPLACE")
                {
                    sb.AppendLine("else insert into " + tableName + "(" + cols + ") values(" + vals + ");");
                }
            }

            return sb.ToString();
        }
        #endregion
    }
}
