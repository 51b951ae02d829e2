namespace HelperLib.Data
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    /// <summary>
    /// A serializable, lightweight DataSet of LiteTables.
    /// </summary>
    [Serializable]
    public class LiteSet
    {
        private readonly List<LiteTable> tables = new List<LiteTable>();

        public List<LiteTable> Tables
        {
            get { return tables; }
        }
    }

    /// <summary>
    /// A serializable, lightweight DataTable whose indexes are kept current as rows are added,
    /// changed and deleted.
    /// </summary>
    [Serializable]
    public class LiteTable
    {
        private readonly List<LiteRow> rows = new List<LiteRow>();
        private readonly List<IndexedList> indexes = new List<IndexedList>();

        public LiteTable()
        {
            Columns = new LiteColumnCollection(this, new List<LiteColumn>());
        }

        public string TableName { get; set; }

        public LiteColumnCollection Columns { get; private set; }

        public ReadOnlyCollection<LiteRow> Rows
        {
            get { return rows.AsReadOnly(); }
        }

        /// <summary>
        /// Adds a row with the given values in column order.
        /// </summary>
        public LiteRow AddRow(params object[] values)
        {
            object[] cells = new object[Columns.Count];
            Array.Copy(values, cells, Math.Min(values.Length, cells.Length));
            LiteRow row = new LiteRow(this, cells);
            rows.Add(row);
            foreach (IndexedList index in indexes) index.Update(row);
            return row;
        }

        /// <summary>
        /// Creates an index over the given columns, most significant first.
        /// </summary>
        public IndexedList CreateIndex(params string[] colNames)
        {
            IndexedList index = new IndexedList(this);
            index.SetColNames(colNames);
            index.Create();
            indexes.Add(index);
            return index;
        }

        internal void CellChanged(LiteRow row, string colName, object value, object origValue)
        {
            foreach (IndexedList index in indexes) index.UpdateCell(row, colName, value, origValue);
        }

        internal void RowDeleted(LiteRow row)
        {
            foreach (IndexedList index in indexes) index.Update(row);
            rows.Remove(row);
        }
    }

    /// <summary>
    /// A row of a LiteTable.
    /// </summary>
    [Serializable]
    public class LiteRow
    {
        private readonly object[] cells;
        private string rowState = "Unchanged";

        internal LiteRow(LiteTable table, object[] cells)
        {
            Table = table;
            this.cells = cells;
        }

        public LiteTable Table { get; private set; }

        /// <summary>
        /// "Unchanged", "Modified" or "Deleted".
        /// </summary>
        public string RowState()
        {
            return rowState;
        }

        public object this[int index]
        {
            get { return cells[index]; }
            set
            {
                object orig = cells[index];
                cells[index] = value;
                if (rowState == "Unchanged") rowState = "Modified";
                Table.CellChanged(this, Table.Columns[index].ColumnName, value, orig);
            }
        }

        public object this[string columnName]
        {
            get { return cells[Table.Columns.GetOrdinal(columnName)]; }
            set { this[Table.Columns.GetOrdinal(columnName)] = value; }
        }

        /// <summary>
        /// Removes the row from its table and its indexes.
        /// </summary>
        public void Delete()
        {
            rowState = "Deleted";
            Table.RowDeleted(this);
        }
    }
}
