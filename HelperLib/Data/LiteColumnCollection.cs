namespace HelperLib.Data
{
    using System.Collections.Generic;
    using System;

    [Serializable]
    public class LiteColumn
    {
        /// <summary>
        /// Internal column name
        /// </summary>
        private string _columnName = string.Empty;
        /// <summary>
        /// This only records whether a default was set. No default value is stored on the column.
        /// </summary>
        private bool _hasDefaultValue = false;

        /// <summary>
        /// Initializes a column with a given column name
        /// </summary>
        /// <param name="columnName"></param>
        public LiteColumn(string columnName)
        {
            // DataType is set to object so it is never null for columns added by name only.
            _columnName = columnName;

            //set the default data type, since we don't want it to be null
            DataType = typeof(object);
        }

        /// <summary>
        /// Column type
        /// </summary>
        public Type DataType { get; set; }

        /// <summary>
        /// Access only
        /// </summary>
        public string ColumnName
        {
            get
            {
                return _columnName;
            }
        }

        internal bool HasDefaultValue()
        {
            return _hasDefaultValue;
        }

        internal void SetHasDefaultValue(bool hasDefaultValue)
        {
            _hasDefaultValue = hasDefaultValue;
        }
    }

    [Serializable]
    public class LiteColumnCollection
    {
        /// <summary>
        /// Internal ref to the LiteTable that owns this
        /// </summary>
        private LiteTable owner;

        /// <summary>
        /// Internal ref to the columns
        /// </summary>
        private List<LiteColumn> columns;

        /// <summary>
        /// Dictionary that maps column names to indexes for quick searching
        /// </summary>
        private Dictionary<string, int> colIndices = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Initializes the column collection
        /// </summary>
        /// <param name="owner"></param>
        /// <param name="Cols"></param>
        internal LiteColumnCollection(LiteTable owner, List<LiteColumn> Cols)
        {
            this.owner = owner;
            this.columns = Cols;
        }

        /// <summary>
        /// Add column by name only
        /// </summary>
        /// <param name="columnName"></param>
        public void Add(string columnName)
        {
            //maintain the index
            colIndices[columnName] = columns.Count;

            //add the column
            columns.Add(new LiteColumn(columnName));
        }

        /// <summary>
        /// Adds a column with the given data type
        /// </summary>
        /// <param name="columnName"></param>
        /// <param name="t"></param>
        public void Add(string columnName, Type t)
        {
            //maintain the index
            colIndices[columnName] = columns.Count;

            //add the column
            columns.Add(new LiteColumn(columnName) { DataType = t });

        }

        /// <summary>
        /// Adds a LiteColumn to the collection
        /// </summary>
        /// <param name="liteColumn"></param>
        public void Add(LiteColumn liteColumn)
        {
            //maintain the index
            colIndices[liteColumn.ColumnName] = columns.Count;

            //add the column
            columns.Add(liteColumn);
        }

        /// <summary>
        /// Gets the ordinal for a specific column
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public int GetOrdinal(string columnName)
        {
            // An unknown name throws KeyNotFoundException. Use Contains first when the column may
            // be absent.
            return colIndices[columnName];
        }

        /// <summary>
        /// Get it by name
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public LiteColumn this[string columnName]
        {
            get
            {
                // The name is resolved through the case-insensitive map, then the column is taken
                // by position in the list.
                return columns[GetOrdinal(columnName)];
            }
        }

        /// <summary>
        /// Get it by index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public LiteColumn this[int index]
        {
            get
            {
                return columns[index];
            }
        }

        /// <summary>
        /// Check if a certain column exists
        /// </summary>
        /// <param name="columnName"></param>
        /// <returns></returns>
        public bool Contains(string columnName)
        {
            return colIndices.ContainsKey(columnName);
        }

        /// <summary>
        /// Access only
        /// </summary>
        public int Count
        {
            get { return columns.Count; }
        }
    }
}
