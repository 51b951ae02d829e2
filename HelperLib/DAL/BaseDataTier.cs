using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using HelperLib.Data;

namespace HelperLib.DAL
{
    /// <summary>
    /// Fills the next row's parameters; returns false when there are no more rows.
    /// Setting the "__EMPTY__" key skips the row.
    /// </summary>
    public delegate bool Func(int counter, Dictionary<string, object> parameters);

    public interface IDataTier
    {
    }

    /// <summary>
    /// A parameter value that asks for an output parameter of the given type.
    /// </summary>
    public class OuputParameter
    {
        public OuputParameter(SqlDbType dataType)
        {
            DataType = dataType;
        }
        public SqlDbType DataType { get; private set; }
    }

    public abstract class BaseDataTier
    {
        /// <summary>SQL that holds this marker is returned unpaged.</summary>
        public const string TABLE_ALREADY_PAGED = "--TABLE_ALREADY_PAGED";
        /// <summary>Begin marker of the main select part.</summary>
        public const string FBEGIN = "{{";
        /// <summary>End marker of the main select part.</summary>
        public const string FEND = "}}";
        /// <summary>Join marker; removed before execution.</summary>
        public const string JOIN = "[[JOIN]]";

        /// <summary>
        /// Reads every result set of the reader into a LiteSet, named Table, Table1, ...
        /// </summary>
        protected LiteSet Fill(DbDataReader reader, string sql, bool closeReader)
        {
            LiteSet ds = new LiteSet();
            do
            {
                LiteTable dt = ReadTable(reader);
                dt.TableName = "Table" + (ds.Tables.Count == 0 ? string.Empty : ds.Tables.Count.ToString());
                ds.Tables.Add(dt);
            } while (reader.NextResult());
            if (closeReader) reader.Close();
            return ds;
        }

        protected LiteTable FillTable(DbDataReader reader)
        {
            LiteTable dt = ReadTable(reader);
            reader.Close();
            return dt;
        }

        private static LiteTable ReadTable(DbDataReader reader)
        {
            LiteTable dt = new LiteTable();
            for (int i = 0; i < reader.FieldCount; i++)
            {
                dt.Columns.Add(reader.GetName(i), reader.GetFieldType(i));
            }
            object[] values = new object[reader.FieldCount];
            while (reader.Read())
            {
                reader.GetValues(values);
                dt.AddRow(values);
            }
            return dt;
        }
    }
}
