/*
 * Reads Excel workbooks and CSV or tab files through OLE DB and returns DataTables of sheet names,
 * column schemas or rows. Each public method first calls SetConnectionString, which picks the
 * provider and properties from the file extension and outputs a suffix ("$" for xls and xlsx,
 * empty otherwise) that is appended to the sheet name inside the bracketed FROM clause.
 * GetDataTable, GetSheetNames and GetSchema catch failures, store the message in ErrorMessage and
 * return null, while GetColumnNames lets exceptions propagate. ErrorMessage is shared instance
 * state that only GetSchema clears, so a message from an earlier call can remain.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data.OleDb;
using System.Data;
using HelperLib.Data;
using HelperLib.Conversion;
using HelperLib.Logging;
using System.Text.RegularExpressions;

namespace HelperLib.DAL
{
    /// <summary>
    /// Reads sheet names, column schemas and data from Excel and delimited text files through OLE DB.
    /// </summary>
    public class XLDataTier
    {
        public XLDataTier()
        {
        }
        /// <value>The error message.</value>
        string _ErrorMessage;
        /// <summary>
        /// Holds the message of the last caught exception, so a caller that gets null back reads
        /// the reason here.
        /// </summary>
        public string ErrorMessage
        {
            get { return _ErrorMessage; }
            set { _ErrorMessage = value; }
        }
        public DataTable GetDataTable(string filename, string sheetName)
        {
            string hdr = string.Empty;

            string strConn = SetConnectionString(filename, true, out hdr);
            DataTable dt = new DataTable();

            OleDbConnection objConn = new OleDbConnection(strConn);
            try
            {
                objConn.Open();

                // Any "$" and "]" are stripped from the sheet name and hdr is added back, so
                // "Sales$" or "Sales" both become "[Sales$]" for Excel. Removing "]" keeps the
                // name from closing the bracket early.
                OleDbCommand myCommand = new OleDbCommand("SELECT *  FROM [" + sheetName.Replace("$", string.Empty).Replace("]", string.Empty) + hdr + "]", objConn);
                OleDbDataAdapter myDataAdapter = new OleDbDataAdapter();
                myDataAdapter.SelectCommand = myCommand;
                myDataAdapter.Fill(dt);
                objConn.Close();
            }
            catch (Exception x)
            {

                this.ErrorMessage = x.Message;
                return null;

            }

            finally
            {
                // This runs only when an exception left the connection open, because the try block
                // already closes it on success.
                if (objConn.State == ConnectionState.Open) { objConn.Close(); }
            }
            return dt;
        }
        public DataTable GetSheetNames(string filename)
        {
            string hdr = string.Empty;

            DataTable dt = new DataTable();
            string ext = GetFileExtension(filename);
            if (filename.Contains("."))
                ext = filename.Substring(filename.LastIndexOf('.') + 1);
            ext = ext.ToLower();
            if (ext == "csv" || ext == "tab")
            {
                // The text driver treats each file in the folder as a table, so the single row is
                // the name after the last backslash, e.g. "C:\in\orders.csv" gives "orders.csv".
                string sheetName = filename.Substring(filename.LastIndexOf('\\') + 1);
                dt.Columns.Add("TABLE_NAME");

                DataRow row = dt.NewRow();
                row["TABLE_NAME"] = sheetName;
                dt.Rows.Add(row);
                return dt;
            }
            else
            {
                string connString = SetConnectionString(filename, true, out hdr);
                OleDbConnection objConn = new OleDbConnection(connString);
                try
                {
                    objConn.Open();
                    // One row is returned per sheet or named range, and its TABLE_NAME column is
                    // rewritten in place by the loop below.
                    dt = objConn.GetOleDbSchemaTable(OleDbSchemaGuid.Tables, null);
                    objConn.Close();
                    Logger.Alert("SL: " + dt.Rows.Count);
                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        string x = dt.Rows[i]["TABLE_NAME"].ToString();

                        Logger.Alert("processing: " + x);
                        // Names with spaces come back quoted, e.g. "'My Sheet$'", which loses its
                        // outer quotes here and its "$" below, giving "My Sheet".
                        if (x[0] == '\'' && Regex.IsMatch(x, @"['A-Za-z0-9_]+\$'?"))
                        {
                            x = x.Substring(1, x.Length - 2);
                        }

                        //to remove anomalies with data types - this method should never return anything with $_
                        if (x.EndsWith("$"))
                            x = x.Substring(0, x.Length - 1);
                        dt.Rows[i]["TABLE_NAME"] = x;
                    }
                }
                catch (Exception x)
                {
                    this.ErrorMessage = x.Message;
                    // Unlike the other methods, this one also logs the exception.
                    Logger.WriteException(x);
                    return null;
                }
                finally
                {
                    if (objConn.State == ConnectionState.Open) { objConn.Close(); }
                }
                return dt;
            }
        }
        /// <summary>
        /// Only the first row is read, which is enough for the reader's schema table to give one
        /// row per column. Exceptions are not caught here, and the using block disposes the
        /// connection.
        /// </summary>
        public DataTable GetColumnNames(string excelFile, string sheetName)
        {
            string hdr = string.Empty;

            string strConn = SetConnectionString(excelFile, true, out hdr);
            using (OleDbConnection conn = new OleDbConnection(strConn))
            {
                OleDbCommand cmd = new OleDbCommand(string.Format("SELECT TOP 1 * FROM [{0}" + hdr + "]", sheetName.Replace("$", string.Empty).Replace("]", string.Empty)), conn);
                conn.Open();
                OleDbDataReader dr = cmd.ExecuteReader();

                DataTable dt = dr.GetSchemaTable();
                DataRow dr1 = dt.NewRow();
                dr1["COLUMNNAME"] = "Select one";
                // A placeholder row with the text "Select one" goes in at index 0 so that a list
                // bound to the column names begins with a prompt.
                dt.Rows.InsertAt(dr1, 0);
                return dt;
            }
        }
        public DataTable GetSchema(string filename, string sheetName)
        {

            string hdr = string.Empty;
            string strConn = SetConnectionString(filename, true, out hdr);


            DataTable dt = new DataTable();

            OleDbConnection objConn = new OleDbConnection(strConn);
            // Clearing the message first means a non-empty value after this call came from this
            // call.
            this.ErrorMessage = string.Empty;

            string strSQL = "SELECT *  FROM [" + sheetName.Replace("$", string.Empty).Replace("]", string.Empty) + hdr + "]";

            try
            {
                objConn.Open();

                OleDbCommand myCommand = new OleDbCommand(strSQL, objConn);
                OleDbDataReader r = myCommand.ExecuteReader();
                dt = r.GetSchemaTable();
                objConn.Close();
            }
            catch (Exception x)
            {
                this.ErrorMessage = x.Message;
                return null;
            }

            finally
            {
                if (objConn.State == ConnectionState.Open) { objConn.Close(); }
            }
            return dt;
        }
        /// <summary>
        /// Selects only the columns with a non-blank Tag, each aliased to its DisplayName with dots
        /// replaced by underscores, e.g. "Order.Total" becomes "Order_Total".
        /// </summary>
        public DataTable GetDataTable(List<ColumnInfo> columnInfos, string filename, string sheetName)
        {
            string hdr = string.Empty;

            string strConn = SetConnectionString(filename, true, out hdr);
            DataTable dt = new DataTable();

            OleDbConnection objConn = new OleDbConnection(strConn);

            string colSelect = string.Empty;
            for (int k = 0; k < columnInfos.Count; k++)
            {

                ColumnInfo columnInfo = columnInfos[k];
                if (!ValueConverter.IsBlank(columnInfo.Tag))
                {
                    // Removing "]" from the tag keeps a header name from ending the bracketed
                    // identifier early.
                    string tag = '[' + columnInfo.Tag.Replace("]", string.Empty) + ']';
                    // If a cell's text starts with "=", the column yields Val() of the cell, or 0
                    // when the cell is null or empty. Otherwise it yields the cell as it is. For
                    // example, "=12" gives 0 because Val stops at "=", and "abc" gives "abc".
                    colSelect += " IIf(Left(CStr(" + tag + "),1)='='," + "iif(isnull(" + tag + ") or " + tag +
                        "='',0,val(" + tag + "))," + tag + ")" + " as " + columnInfo.DisplayName.Replace(".", "_") + ",";
                }
            }
            // This drops the trailing comma. With no tagged columns, colSelect is empty and the
            // query has no select list, so the provider's error ends in the catch below.
            if (colSelect.Length > 3) colSelect = colSelect.Substring(0, colSelect.LastIndexOf(','));

            string strSQL = "SELECT " + colSelect + " FROM [" + sheetName.Replace("$", string.Empty).Replace("]", string.Empty) + hdr + "]";
            try
            {
                objConn.Open();

                OleDbCommand myCommand = new OleDbCommand(strSQL, objConn);
                OleDbDataAdapter myDataAdapter = new OleDbDataAdapter();
                myDataAdapter.SelectCommand = myCommand;
                myDataAdapter.Fill(dt);
                objConn.Close();

            }
            catch (Exception x)
            {
                this.ErrorMessage = x.Message;
                return null;
            }

            finally
            {
                if (objConn.State == ConnectionState.Open) { objConn.Close(); }
            }
            return dt;
        }

        private string GetFileExtension(string filename)
        {
            // A name with no dot counts as "xls", e.g. "report" gives "xls" and "Book.XLSX" gives
            // "xlsx".
            string ext = "xls";

            // Extract actual file extension
            if (filename.Contains("."))
                ext = filename.Substring(filename.LastIndexOf('.') + 1);

            return ext.ToLower();
        }

        /// <summary>
        /// For xls this chooses Jet 4.0 and for xlsx ACE 12.0, both with HDR=Yes so the first row
        /// gives column names and IMEX=1 so mixed columns are read as text. Any other extension
        /// keeps Jet with Excel properties but an empty suffix.
        /// </summary>
        private string SetConnectionString(string filename, bool isfilename, out string ApliedHeader)
        {
            string _ExtendedProperties = "\"Excel 8.0;IMEX=1;HDR=Yes;\"";
            string ext = "xls";
            string _Provider = "Microsoft.Jet.OLEDB.4.0";
            ApliedHeader = string.Empty;

            if (filename.Contains("."))
                ext = filename.Substring(filename.LastIndexOf('.') + 1);

            ext = ext.ToLower();

            if (ext == "xls")
            {
                _ExtendedProperties = "\"Excel 8.0;IMEX=1;HDR=Yes;\"";
                ApliedHeader = "$";
            }
            else if (ext == "xlsx")
            {
                _ExtendedProperties = "\"Excel 8.0;IMEX=1;HDR=Yes;\"";
                ApliedHeader = "$";
                _Provider = "Microsoft.ACE.OLEDB.12.0";
            }
            else if (ext == "csv" || ext == "tab")
            {

                _ExtendedProperties = "\"Text;HDR=YES;FMT=Delimited\"";
                if (isfilename)
                    filename = filename.Substring(0, filename.LastIndexOf('\\'));
            }
            string strConn;

            // The extended properties are already wrapped in quotes because they contain
            // semicolons, which would otherwise split the connection string.
            strConn = "Provider=" + _Provider + ";Data Source=" + filename + ";Extended Properties=" + _ExtendedProperties;

            return strConn;

        }
    }
}
