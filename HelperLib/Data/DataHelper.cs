namespace HelperLib.Data
{ 
    using System;
    using System.Data;
    using System.Data.Common;
    using System.Collections.Generic;
    using System.Text;
    using HelperLib.Conversion;

    /// <summary>
    /// General database/data-structure helpers such as pagination, JSON serialization
    /// and conversion of data rows / tables into dictionaries and JSON fragments.
    /// </summary>
    public sealed class DataHelper
    {
        /// <summary>
        /// Returns a slice of rows from a DataTable for the given page index and record count.
        /// </summary>
        /// <param name="dt">The source DataTable.</param>
        /// <param name="pageIndex">Zero based page index.</param>
        /// <param name="recordCount">Page size (rows per page).</param>
        /// <returns>Array of DataRow representing the requested page, or null if there are no rows.</returns>
        public static DataRow[] GetPagedRecords(DataTable dt, int pageIndex, int recordCount)
        {
            // A null or empty table yields null rather than an empty array, so callers must check
            // for null before reading the page.
            if (dt == null || dt.Rows.Count <= 0)
            {
                return null;
            }
            // When the requested page reaches past the table end, it holds the rows that remain,
            // Rows.Count - start. For example, 10 rows with pageIndex 3 and recordCount 3 gives
            // 10 - 9 = 1, and the loop copies row 9 alone.
            DataRow[] rows = new DataRow[
                pageIndex * recordCount + recordCount >= dt.Rows.Count ?
                    dt.Rows.Count - pageIndex * recordCount :
                    recordCount];
            // The first row of the page is pageIndex * recordCount. For example, page 2 with 20
            // rows per page starts at row 40.
            int index = pageIndex * recordCount;
            // The loop reads consecutive rows from the start index with no bounds check, so the
            // array length alone decides how far it reads.
            for (int i = 0; i < rows.Length; i++)
            {
                rows[i] = dt.Rows[index];
                index++;
            }
            return rows;
        }

        /// <summary>
        /// Serializes various data sources (DataTable, DataRow[], DataView, LiteTable, DbDataReader)
        /// into a JSON array string. Optional column filtering and date format specification can be supplied.
        /// </summary>
        /// <param name="data">
        /// The data source to serialize.
        /// </param>
        /// <param name="columns">
        /// Pipe separated list of column names to include. Empty string includes all columns
        /// except the system columns.
        /// </param>
        /// <param name="columnDataFormats">
        /// Pipe separated format pairs in the form: columnName:formatString e.g. "Amount:N2".
        /// </param>
        /// <param name="defaultDateFormat">
        /// Default .NET date/time format string, or a complete composite format string if it contains '{'.
        /// </param>
        /// <param name="ignoreSysCols">
        /// When true, columns that start with '_' (system columns) are omitted.
        /// </param>
        /// <param name="ignoreColumnNameCase">
        /// When true, JSON property names are output in lower case.
        /// </param>
        /// <returns>JSON array string representing the supplied data.</returns>
        public static string JsonSerialize(
            object data, string columns, string columnDataFormats, string defaultDateFormat,
            bool ignoreSysCols, bool ignoreColumnNameCase)
        {
            int recordCount;
            // The value -1 selects the plain counter branch for readers, and the record count is
            // discarded.
            return JsonSerialize(
                data, columns, columnDataFormats, defaultDateFormat,
                ignoreSysCols, ignoreColumnNameCase, out recordCount, -1);
        }

        /// <summary>
        /// Internal overload which exposes a record count result and an explicit index column awareness.
        /// </summary>
        /// <param name="data">Source data (DataTable, DataRow[], DataView, LiteTable, DbDataReader).</param>
        /// <param name="recordCount">Returns number of records processed.</param>
        /// <param name="indexColumnIndex">If a specific column index is provided for index tracking (-1 for default index counter).</param>
        /// <param name="columns">Pipe separated column list (lowercase compare if not ignoring case).</param>
        /// <param name="columnDataFormats">Pipe separated column format definitions.</param>
        /// <param name="defaultDateFormat">Default date/time format string or composite format string.</param>
        /// <param name="ignoreSysCols">If true skip columns starting with '_'.</param>
        /// <param name="ignoreColumnNameCase">If true output lower case property names.</param>
        /// <returns>JSON array string.</returns>
        internal static string JsonSerialize(
            object data, out int recordCount, int indexColumnIndex,
            string columns, string columnDataFormats, string defaultDateFormat,
            bool ignoreSysCols, bool ignoreColumnNameCase)
        {
            return JsonSerialize(
                data, columns, columnDataFormats, defaultDateFormat,
                ignoreSysCols, ignoreColumnNameCase, out recordCount, indexColumnIndex);
        }

        /// <summary>
        /// Every row fragment ends in "},", so the whole body is built first. The trailing comma is
        /// trimmed once at the end, before the closing bracket is added.
        /// </summary>
        private static string JsonSerialize(
            object data, string columns, string columnDataFormats, string defaultDateFormat,
            bool ignoreSysCols, bool ignoreColumnNameCase, out int recordCount, int indexColumnIndex)
        {
            StringBuilder jsonRows = new StringBuilder();
            jsonRows.AppendLine("[");
            // Only the DbDataReader branch advances this count. Table, view and row-array sources
            // always report zero.
            recordCount = 0;

            if (data is DataTable)
            {
                DataTable dt = (DataTable)data;
                for (int r = 0; r < dt.Rows.Count; r++)
                {
                    DataRow dr = dt.Rows[r];
                    jsonRows.Append(JsonSerializeDataRow(dr, columns, columnDataFormats, defaultDateFormat, ignoreSysCols, ignoreColumnNameCase));
                }
            }
            // This is a separate if, not an else-if. A DataTable is serialized above and then also
            // falls into the DataView/DataRow[]/reader chain below. Those branches cannot match a
            // DataTable, so it is serialized only once.
            if (data is LiteTable)
            {
                LiteTable dt = (LiteTable)data;
                for (int r = 0; r < dt.Rows.Count; r++)
                {
                    var dr = dt.Rows[r];
                    jsonRows.Append(JsonSerializeLiteRow(dr, columns, columnDataFormats, defaultDateFormat, ignoreSysCols, ignoreColumnNameCase));
                }
            }
            else if (data is DataView)
            {
                DataView dv = (DataView)data;
                for (int r = 0; r < dv.Count; r++)
                {
                    DataRow dr = dv[r].Row;
                    jsonRows.Append(JsonSerializeDataRow(dr, columns, columnDataFormats, defaultDateFormat, ignoreSysCols, ignoreColumnNameCase));
                }
            }
            else if (data is DataRow[])
            {
                DataRow[] drs = (DataRow[])data;
                for (int r = 0; r < drs.Length; r++)
                {
                    jsonRows.Append(JsonSerializeDataRow(drs[r], columns, columnDataFormats, defaultDateFormat, ignoreSysCols, ignoreColumnNameCase));
                }
            }
            else if (data is DbDataReader)
            {
                DbDataReader dr = (DbDataReader)data;
                // HasRows is checked first so an empty reader produces just "[" and "]".
                if (dr.HasRows)
                {
                    while (dr.Read())
                    {
                        // With an index column requested, the count comes from the reader's "__RN"
                        // column. The last row read therefore sets recordCount, which suits paged
                        // queries that carry a total row number.
                        if (indexColumnIndex > -1)
                        {
                            recordCount = ValueConverter.Int(dr["__RN"]);
                        }
                        else
                        {
                            recordCount++;
                        }

                        jsonRows.Append(JsonSerializeDbDataReader(dr, columns, columnDataFormats, defaultDateFormat, ignoreSysCols, ignoreColumnNameCase));
                    }
                }
            }
            // Trim removes the trailing newline so that the final Trim(',') can reach the comma
            // left by the last row.
            string json = jsonRows.ToString().Trim();
            // With no rows this returns "[" followed by "]", an empty array.
            return json.Trim(',') + "]";
        }

        /// <summary>
        /// Serializes a single DataRow into a JSON fragment (comma separated object properties).
        /// The returned string represents the row only (not the outer array).
        /// </summary>
        /// <param name="dr">The data row to serialize.</param>
        /// <param name="columns">Pipe separated list of columns to include (empty means all non-system).</param>
        /// <param name="columnDataFormats">Pipe separated column:format definitions.</param>
        /// <param name="defaultDateFormat">Default or composite date/time format applied to DateTime columns.</param>
        /// <param name="ignoreSysCols">Skip columns starting with '_' if true.</param>
        /// <param name="ignoreColumnNameCase">Output column names in lower case if true.</param>
        /// <returns>JSON fragment for a single row (properties separated by commas).</returns>
        public static string JsonSerializeDataRow(
            DataRow dr, string columns, string columnDataFormats, string defaultDateFormat,
            bool ignoreSysCols, bool ignoreColumnNameCase)
        {
            StringBuilder jsons = new StringBuilder();
            DataTable dt = dr.Table;
            // The list is wrapped in pipes so that whole names can be matched with Contains. For
            // example, " Id | Name " becomes "|id|name|". An empty list becomes "||", which means
            // all columns.
            columns = "|" + columns.Replace(" ", string.Empty).Trim(' ', '|').ToLower() + "|";
            jsons.AppendLine("{");
            // Format pairs keep their case, so case-sensitive specifiers such as "MM" stay as
            // they are; column names are matched without regard to case.
            columnDataFormats = columnDataFormats.Trim().Replace(" ", string.Empty);
            defaultDateFormat = defaultDateFormat.Trim();
            string[] colDataFormats = columnDataFormats.Split('|');
            // Pipes are added only after the split, so the colDataFormats entries stay unwrapped.
            // The wrapped string is used for the "|name:" prefix test.
            columnDataFormats = "|" + columnDataFormats + "|";
            for (int c = 0; c < dt.Columns.Count; c++)
            {
                // A column is dropped only when it starts with '_' and ignoreSysCols is true.
                // Otherwise system columns pass through.
                if ((dt.Columns[c].ColumnName.StartsWith("_") && ignoreSysCols) == false)
                {
                    if (columns == "||" ||
                        columns.Contains("|" + dt.Columns[c].ColumnName.ToLower() + "|"))
                    {
                        if (ignoreColumnNameCase)
                        {
                            jsons.Append("\"" + dt.Columns[c].ColumnName.ToLower() + "\":");
                        }
                        else
                        {
                            jsons.Append("\"" + dt.Columns[c].ColumnName + "\":");
                        }
                        string val = string.Empty;
                        // Null and DBNull both become JSON null. This check runs before any format
                        // is applied, so a format never sees a null value.
                        if (dr[c] == null || dr[c] == System.DBNull.Value)
                        {
                            val = "null, ";
                        }
                        else if (columnDataFormats.ToLower().Contains(
                                "|" + dt.Columns[c].ColumnName.ToLower() + ":"))
                        {
                            // Every matching pair is applied in turn, so when a column is listed
                            // twice the last pair wins.
                            for (int f = 0; f < colDataFormats.Length; f++)
                            {
                                if (colDataFormats[f].ToLower().StartsWith(dt.Columns[c].ColumnName.ToLower() + ":"))
                                {
                                    // Only the text after the first ':' is used as the format. For
                                    // "amount:n2" this gives "{0:n2}", and the result is always
                                    // quoted as a string.
                                    val = "\"" + string.Format("{0:" + colDataFormats[f].Substring(colDataFormats[f].IndexOf(':') + 1) + "}", dr[c]) + "\", ";
                                }
                            }
                        }
                        else if (dr[c] is DateTime)
                        {
                            if (defaultDateFormat == string.Empty)
                            {
                                // With no default format, DateTime values get a sortable pattern.
                                // FFF drops trailing zero fractions, for example 2.500 s is shown
                                // as ".5".
                                val = "\"" + string.Format("{0:yyyy-MM-dd HH:mm:ss.FFF}", dr[c]) + "\", ";
                            }
                            else if (defaultDateFormat.Contains("{"))
                            {
                                // A format containing '{' is a whole composite format and is not
                                // wrapped in quotes. The caller must supply any JSON quoting, for
                                // example "\"{0:d}\"".
                                val = string.Format(defaultDateFormat, dr[c]) + ", ";
                            }
                            else
                            {
                                val = "\"" + string.Format("{0:" + defaultDateFormat + "}", dr[c]) + "\", ";
                            }
                        }
                        else
                        {
                            // Every other value goes through ValueConverter.JSEncode, which decides
                            // its JSON form.
                            val = ValueConverter.JSEncode(dr[c]) + ", ";
                        }
                        // AppendLine leaves a newline after each ", ". The Trim below must run
                        // before Trim(',') can strip the last comma.
                        jsons.AppendLine(val);
                    }
                }
            }
            string json = jsons.ToString().Trim();
            // The fragment always ends with "},". The caller removes the comma after the last row.
            return json.Trim(',') + "},";
        }

        /// <summary>
        /// Serializes a single LiteRow into a JSON fragment (comma separated object properties).
        /// Mirrors the DataRow variant but for the lightweight LiteTable structure.
        /// </summary>
        /// <param name="dr">The LiteRow to serialize.</param>
        /// <param name="columns">Pipe separated list of columns to include (empty means all non-system).</param>
        /// <param name="columnDataFormats">Pipe separated column:format definitions.</param>
        /// <param name="defaultDateFormat">Default or composite date/time format applied to DateTime columns.</param>
        /// <param name="ignoreSysCols">Skip columns starting with '_' if true.</param>
        /// <param name="ignoreColumnNameCase">Output column names in lower case if true.</param>
        /// <returns>JSON fragment for a single row (properties separated by commas).</returns>
        public static string JsonSerializeLiteRow(
            LiteRow dr, string columns, string columnDataFormats, string defaultDateFormat,
            bool ignoreSysCols, bool ignoreColumnNameCase)
        {
            // This mirrors JsonSerializeDataRow, so any change to the format rules must be made in
            // all three row serializers.
            StringBuilder jsons = new StringBuilder();
            LiteTable dt = dr.Table;
            columns = "|" + columns.Replace(" ", string.Empty).Trim(' ', '|').ToLower() + "|";
            jsons.AppendLine("{");
            columnDataFormats = columnDataFormats.Trim().Replace(" ", string.Empty);
            defaultDateFormat = defaultDateFormat.Trim();
            string[] colDataFormats = columnDataFormats.Split('|');
            columnDataFormats = "|" + columnDataFormats + "|";
            for (int c = 0; c < dt.Columns.Count; c++)
            {
                if ((dt.Columns[c].ColumnName.StartsWith("_") && ignoreSysCols) == false)
                {
                    if (columns == "||" ||
                        columns.Contains("|" + dt.Columns[c].ColumnName.ToLower() + "|"))
                    {
                        if (ignoreColumnNameCase)
                        {
                            jsons.Append("\"" + dt.Columns[c].ColumnName.ToLower() + "\":");
                        }
                        else
                        {
                            jsons.Append("\"" + dt.Columns[c].ColumnName + "\":");
                        }
                        string val = string.Empty;
                        // This is null and DBNull handling as in the DataRow variant. LiteRow
                        // values may be either.
                        if (dr[c] == null || dr[c] == System.DBNull.Value)
                        {
                            val = "null, ";
                        }
                        else if (columnDataFormats.ToLower().Contains(
                                "|" + dt.Columns[c].ColumnName.ToLower() + ":"))
                        {
                            for (int f = 0; f < colDataFormats.Length; f++)
                            {
                                if (colDataFormats[f].ToLower().StartsWith(dt.Columns[c].ColumnName.ToLower() + ":"))
                                {
                                    val = "\"" + string.Format("{0:" + colDataFormats[f].Substring(colDataFormats[f].IndexOf(':') + 1) + "}", dr[c]) + "\", ";
                                }
                            }
                        }
                        else if (dr[c] is DateTime)
                        {
                            if (defaultDateFormat == string.Empty)
                            {
                                val = "\"" + string.Format("{0:yyyy-MM-dd HH:mm:ss.FFF}", dr[c]) + "\", ";
                            }
                            else if (defaultDateFormat.Contains("{"))
                            {
                                val = string.Format(defaultDateFormat, dr[c]) + ", ";
                            }
                            else
                            {
                                val = "\"" + string.Format("{0:" + defaultDateFormat + "}", dr[c]) + "\", ";
                            }
                        }
                        else
                        {
                            val = ValueConverter.JSEncode(dr[c]) + ", ";
                        }
                        jsons.AppendLine(val);
                    }
                }
            }
            string json = jsons.ToString().Trim();
            return json.Trim(',') + "},";
        }

        /// <summary>
        /// Serializes the current row from a DbDataReader (e.g. SqlDataReader) into a JSON fragment.
        /// The caller is responsible for iterating the reader.
        /// </summary>
        /// <param name="dr">The DbDataReader positioned on a valid row.</param>
        /// <param name="columns">Pipe separated list of columns (empty => all visible, non-system by ignoreSysCols).</param>
        /// <param name="columnDataFormats">Pipe separated column:format definitions.</param>
        /// <param name="defaultDateFormat">Default or composite date format.</param>
        /// <param name="ignoreSysCols">Skip columns starting with '_' if true.</param>
        /// <param name="ignoreColumnNameCase">Output column names in lower case if true.</param>
        /// <returns>JSON fragment for a single row.</returns>
        private static string JsonSerializeDbDataReader(
            DbDataReader dr, string columns, string columnDataFormats, string defaultDateFormat,
            bool ignoreSysCols, bool ignoreColumnNameCase)
        {
            // This works on the reader's current row only. The caller must have called Read
            // successfully.
            StringBuilder jsons = new StringBuilder();
            columns = "|" + columns.Replace(" ", string.Empty).Trim(' ', '|').ToLower() + "|";
            jsons.AppendLine("{");
            columnDataFormats = columnDataFormats.Trim().Replace(" ", string.Empty);
            defaultDateFormat = defaultDateFormat.Trim();
            string[] colDataFormats = columnDataFormats.Split('|');
            columnDataFormats = "|" + columnDataFormats + "|";
            // VisibleFieldCount excludes hidden key columns that some providers add. Those columns
            // are never written out.
            for (int c = 0; c < dr.VisibleFieldCount; c++)
            {
                if ((dr.GetName(c).StartsWith("_") && ignoreSysCols) == false)
                {
                    if (columns == "||" ||
                        columns.Contains("|" + dr.GetName(c).ToLower() + "|"))
                    {
                        if (ignoreColumnNameCase)
                        {
                            jsons.Append("\"" + dr.GetName(c).ToLower() + "\":");
                        }
                        else
                        {
                            jsons.Append("\"" + dr.GetName(c) + "\":");
                        }
                        string val = string.Empty;
                        // dr[c] is read several times per column, so each value is fetched from
                        // the reader more than once.
                        if (dr[c] == null || dr[c] == System.DBNull.Value)
                        {
                            val = "null, ";
                        }
                        else if (columnDataFormats.ToLower().Contains(
                                "|" + dr.GetName(c).ToLower() + ":"))
                        {
                            for (int f = 0; f < colDataFormats.Length; f++)
                            {
                                if (colDataFormats[f].ToLower().StartsWith(dr.GetName(c).ToLower() + ":"))
                                {
                                    val = "\"" + string.Format("{0:" + colDataFormats[f].Substring(colDataFormats[f].IndexOf(':') + 1) + "}", dr[c]) + "\", ";
                                }
                            }
                        }
                        else if (dr[c] is DateTime)
                        {
                            if (defaultDateFormat == string.Empty)
                            {
                                val = "\"" + string.Format("{0:yyyy-MM-dd HH:mm:ss.FFF}", dr[c]) + "\", ";
                            }
                            else if (defaultDateFormat.Contains("{"))
                            {
                                val = string.Format(defaultDateFormat, dr[c]) + ", ";
                            }
                            else
                            {
                                val = "\"" + string.Format("{0:" + defaultDateFormat + "}", dr[c]) + "\", ";
                            }
                        }
                        else
                        {
                            val = ValueConverter.JSEncode(dr[c]) + ", ";
                        }
                        jsons.AppendLine(val);
                    }
                }
            }
            string json = jsons.ToString().Trim();
            return json.Trim(',') + "},";
        }



        /// <summary>
        /// Converts a DataTable, LiteTable or DataView into a list of dictionaries, including all columns.
        /// </summary>
        /// <param name="data">The data source (DataTable, LiteTable or DataView).</param>
        /// <returns>List of dictionaries (one per row).</returns>
        public static List<Dictionary<string, object>> ToDictionaryArray(
            object data)
        {
            // An empty column list with both flags false keeps every column, including '_' ones,
            // under its original name.
            return ToDictionaryArray(data, string.Empty, false, false);
        }

        /// <summary>
        /// Converts a DataTable, LiteTable or DataView into a list of dictionaries.
        /// </summary>
        /// <param name="data">The data source (DataTable, LiteTable or DataView).</param>
        /// <param name="columns">Pipe separated columns to include (empty => all columns).</param>
        /// <param name="ignoreSysCols">Skip columns starting with '_' if true.</param>
        /// <param name="ignoreColumnNameCase">Use lower case dictionary keys if true.</param>
        /// <returns>List of dictionaries (one per row).</returns>
        public static List<Dictionary<string, object>> ToDictionaryArray(
            object data, string columns, bool ignoreSysCols, bool ignoreColumnNameCase)
        {
            List<Dictionary<string, object>> dictArray = new List<Dictionary<string, object>>();
            // Sources other than DataTable, LiteTable or DataView, such as DataRow[] or readers,
            // give an empty list rather than an error.
            if (data is DataTable)
            {
                DataTable dt = (DataTable)data;
                for (int r = 0; r < dt.Rows.Count; r++)
                {
                    DataRow dr = dt.Rows[r];
                    dictArray.Add(DataHelper.ToDictionary(dr, columns, ignoreSysCols, ignoreColumnNameCase));
                }
            }
            else if (data is LiteTable)
            {
                LiteTable dt = (LiteTable)data;
                for (int r = 0; r < dt.Rows.Count; r++)
                {
                    var dr = dt.Rows[r];
                    dictArray.Add(DataHelper.ToDictionary(dr, columns, ignoreSysCols, ignoreColumnNameCase));
                }
            }
            else if (data is DataView)
            {
                DataView dv = (DataView)data;
                for (int r = 0; r < dv.Count; r++)
                {
                    DataRow dr = dv[r].Row;
                    dictArray.Add(ToDictionary(dr, columns, ignoreSysCols, ignoreColumnNameCase));
                }
            }
            return dictArray;
        }

        /// <summary>
        /// Converts a DataRow into a dictionary of column-name to value.
        /// </summary>
        /// <param name="dr">The DataRow.</param>
        /// <param name="columns">Pipe separated columns to include (empty => all columns except system if ignoreSysCols).</param>
        /// <param name="ignoreSysCols">Skip columns starting with '_' if true.</param>
        /// <param name="ignoreColumnNameCase">Lower-case the dictionary keys if true.</param>
        /// <returns>Dictionary containing selected column data.</returns>
        private static Dictionary<string, object> ToDictionary(
            DataRow dr, string columns, bool ignoreSysCols, bool ignoreColumnNameCase)
        {
            Dictionary<string, Object> rowDict = new Dictionary<string, object>();

            DataTable dt = dr.Table;
            // This uses the same "|a|b|" wrapping as the JSON serializers, and "||" means all
            // columns.
            columns = "|" + columns.Replace(" ", string.Empty).Trim(' ', '|').ToLower() + "|";

            for (int c = 0; c < dt.Columns.Count; c++)
            {
                if ((dt.Columns[c].ColumnName.StartsWith("_") && ignoreSysCols) == false)
                {
                    if (columns == "||" ||
                        columns.Contains("|" + dt.Columns[c].ColumnName.ToLower() + "|"))
                    {
                        string colName = string.Empty;
                        if (ignoreColumnNameCase)
                        {
                            colName = dt.Columns[c].ColumnName.ToLower();
                        }
                        else
                        {
                            colName = dt.Columns[c].ColumnName;
                        }
                        // When ignoreColumnNameCase is true, names that differ only in case map to
                        // one key and the later column overwrites the earlier one.
                        rowDict[colName] = dr[c];
                    }
                }
            }

            return rowDict;
        }

        /// <summary>
        /// Converts a LiteRow into a dictionary of column-name to value.
        /// </summary>
        /// <param name="dr">The LiteRow.</param>
        /// <param name="columns">Pipe separated columns to include (empty => all columns except system if ignoreSysCols).</param>
        /// <param name="ignoreSysCols">Skip columns starting with '_' if true.</param>
        /// <param name="ignoreColumnNameCase">Lower-case the dictionary keys if true.</param>
        /// <returns>Dictionary containing selected column data.</returns>
        private static Dictionary<string, object> ToDictionary(
            LiteRow dr, string columns, bool ignoreSysCols, bool ignoreColumnNameCase)
        {
            Dictionary<string, Object> rowDict = new Dictionary<string, object>();

            LiteTable dt = dr.Table;
            columns = "|" + columns.Replace(" ", string.Empty).Trim(' ', '|').ToLower() + "|";

            for (int c = 0; c < dt.Columns.Count; c++)
            {
                if ((dt.Columns[c].ColumnName.StartsWith("_") && ignoreSysCols) == false)
                {
                    if (columns == "||" ||
                        columns.Contains("|" + dt.Columns[c].ColumnName.ToLower() + "|"))
                    {
                        string colName = string.Empty;
                        if (ignoreColumnNameCase)
                        {
                            colName = dt.Columns[c].ColumnName.ToLower();
                        }
                        else
                        {
                            colName = dt.Columns[c].ColumnName;
                        }
                        // Values are stored as they are, so DBNull stays DBNull and is not
                        // converted to null.
                        rowDict[colName] = dr[c];
                    }
                }
            }

            return rowDict;
        }
    }
}
