namespace HelperLib.Data
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;

    /// <summary>
    /// Index over one or more columns of a LiteTable, used for fast row lookups by column values.
    /// </summary>
    [Serializable]
    public class IndexedList
    {
        /// <summary>
        /// The table that this index belongs to.
        /// </summary>
        private LiteTable table;
        /// <summary>
        /// The columns that form this index. From most significant to least.
        /// </summary>
        private string[] _colNames;
        /// <summary>
        /// The index-dictionary of indexed columns: column name to (value to set of rows).
        /// </summary>
        [NonSerialized]
        private Dictionary<string, Dictionary<string, HashSet<LiteRow>>> _indexes = new Dictionary<string, Dictionary<string, HashSet<LiteRow>>>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// The index starts with no columns. SetColNames must be called before Find or Create, or
        /// ColNames() is null.
        /// </summary>
        internal IndexedList(LiteTable owner)
        {
            table = owner;
        }

        /// <summary>
        /// The index is not serialized; it starts empty again and Create rebuilds it on the next lookup.
        /// </summary>
        [OnDeserialized]
        private void OnDeserialized(StreamingContext context)
        {
            _indexes = new Dictionary<string, Dictionary<string, HashSet<LiteRow>>>(StringComparer.OrdinalIgnoreCase);
        }

        internal string[] ColNames()
        {
            return _colNames;
        }

        internal void SetColNames(string[] colNames)
        {
            _colNames = colNames;
        }

        /// <summary>
        /// Find rows with given indexed column values.
        /// </summary>
        /// <param name="data">Values of indexed columns which compose a composite index. Specify more indexed column
        /// values when indexed by multiple columns. Specify value in string or string[] format.
        /// When data is string[], the search will be union search. eg. .Find(Country = "USA" or Country = "China")</param>
        /// <returns>Result rows. Return empty list if not found.</returns>
        public List<LiteRow> Find(params object[] data)
        {
            // Any column missing from the index is built lazily on the first lookup.
            Create();
            // There must be one value per index column, in the same order as ColNames.
            if (data.Length != this.ColNames().Length)
            {
                throw new Exception("Count of find argument did not match index column count defined.");
            }

            List<HashSet<LiteRow>> sets = new List<HashSet<LiteRow>>();
            for (int i = 0; i < data.Length; i++)
            {
                // _indexes ignores case, so lower-casing the name here only keeps it consistent
                // with how keys are added.
                string colName = this.ColNames()[i].ToLower();
                Dictionary<string, HashSet<LiteRow>> dict = _indexes[colName];
                HashSet<LiteRow> rowCollection = null;

                // An array value means OR across its items, whatever the array's element type.
                if (data[i] is Array)
                {
                    var ag = (Array)data[i];
                    for (int j = 0; j < ag.Length; j++)
                    {
                        HashSet<LiteRow> temp = null;
                        dict.TryGetValue(HelperLib.Conversion.ValueConverter.Str(ag.GetValue(j)), out temp);
                        if (j == 0)
                        {
                            // The first hit is cloned so that later UnionWith and IntersectWith
                            // calls do not change the stored index set.
                            rowCollection = temp == null ? new HashSet<LiteRow>() : CloneHashSet(temp);
                        }
                        else
                        {
                            if (temp != null)
                            {
                                rowCollection.UnionWith(temp);
                            }
                        }
                    }
                }
                else
                {
                    // For a single value the stored set itself is returned, without a clone.
                    dict.TryGetValue(HelperLib.Conversion.ValueConverter.Str(data[i]), out rowCollection);
                }
                if (rowCollection == null)
                {
                    rowCollection = new HashSet<LiteRow>();
                }
                // With a single column, or when any column has no match, the result is final. An
                // empty set cannot gain rows from an intersection.
                if (data.Length == 1 || rowCollection.Count == 0)
                {
                    return rowCollection.ToList();
                }
                else
                {
                    // The set is cloned before being kept, because IntersectWith on sets[0]
                    // changes it in place.
                    rowCollection = CloneHashSet(rowCollection);
                    bool inserted = false;
                    // arrange for best performance. the smaller resultset intersecting with the rest of resultsets would be better.
                    for (int j = sets.Count, k = 0; k < j; k++)
                    {
                        // The intent is to keep smaller sets first so the intersection starts
                        // small. The loop does not stop after the insert, so one set can be
                        // inserted several times.
                        if (sets[k].Count > rowCollection.Count)
                        {
                            sets.Insert(k, rowCollection);
                            inserted = true;
                        }
                    }
                    if (!inserted)
                    {
                        sets.Add(rowCollection);
                    }
                }
            }
            // All sets are intersected into sets[0], which is a clone and so safe to change. The
            // result is rows matching every column value.
            for (int i = 1; i < sets.Count; i++)
            {
                sets[0].IntersectWith(sets[i]);
            }
            return sets[0].ToList();
        }

        /// <summary>
        /// Clone a HashSet of rows so that intersect does not ruin the actual index content.
        /// </summary>
        /// <param name="lriCol"></param>
        /// <returns></returns>
        private HashSet<LiteRow> CloneHashSet(HashSet<LiteRow> lriCol)
        {
            HashSet<LiteRow> lriNewCol = new HashSet<LiteRow>();
            foreach (LiteRow lri in lriCol)
            {
                lriNewCol.Add(lri);
            }
            return lriNewCol;
        }

        /// <summary>
        /// Find first row with given indexed columns' values.
        /// </summary>
        /// <param name="data">indexed columns' values</param>
        /// <returns>First row found. NULL if none row was found.</returns>
        public LiteRow FindFirst(params object[] data)
        {
            // Find returns a list copied from a HashSet, so which row comes first is not defined.
            List<LiteRow> rows = Find(data);
            if (rows.Count > 0)
            {
                return rows[0];
            }
            return null;
        }

        /// <summary>
        /// Test if there are any rows with given indexed columns' values
        /// </summary>
        /// <param name="data">indexed columns' values</param>
        /// <returns>True if there are rows with given value on indexed columns specified</returns>
        public bool Exists(params object[] data)
        {
            List<LiteRow> rows = Find(data);
            return rows.Count > 0;
        }

        /// <summary>
        /// Build the index for any indexed columns that are not indexed yet.
        /// </summary>
        public void Create()
        {
            CreateFromNameIndex();
        }

        private void CreateFromNameIndex()
        {
            bool ok = true;
            // Missing names are stored as ", a, b, " so that CreateIndexRow can match whole names
            // with ", name, ".
            string missingCols = ", ";
            for (int j = 0; j < this.ColNames().Length; j++)
            {
                // The lookup ignores case, so a column indexed under a lower-cased key is still
                // found here.
                if (!_indexes.ContainsKey(this.ColNames()[j]))
                {
                    ok = false;
                    missingCols += this.ColNames()[j] + ", ";
                    _indexes.Add(this.ColNames()[j].ToLower(), new Dictionary<string, HashSet<LiteRow>>(StringComparer.OrdinalIgnoreCase));
                }
            }
            // When every column is already indexed, the rows are not scanned again.
            if (ok)
            {
                return;
            }
            for (int i = 0; i < table.Rows.Count; i++)
            {
                LiteRow lr = table.Rows[i];
                CreateIndexRow(lr, missingCols);
            }
        }

        /// <summary>
        /// Build index for a certain row.
        /// </summary>
        /// <param name="lr">The row that should be indexed.</param>
        private void CreateIndexRow(LiteRow lr, string missingCols)
        {
            for (int j = 0; j < this.ColNames().Length; j++)
            {
                // A null missingCols means a new row, which is indexed under every column.
                if (missingCols == null || missingCols.Contains(", " + this.ColNames()[j] + ", "))
                {
                    string colName = this.ColNames()[j];
                    AddToIndex(lr, colName);
                }
            }
        }

        private void AddToIndex(LiteRow lr, string colName)
        {
            Dictionary<string, HashSet<LiteRow>> dict = _indexes[colName];
            HashSet<LiteRow> rowCol = null;
            // Values are keyed by their ValueConverter.Str text, so values that convert to the
            // same string share an entry.
            dict.TryGetValue(HelperLib.Conversion.ValueConverter.Str(lr[colName]), out rowCol);
            if (rowCol == null)
            {
                rowCol = new HashSet<LiteRow>();
            }
            rowCol.Add(lr);
            dict[HelperLib.Conversion.ValueConverter.Str(lr[colName])] = rowCol;
        }

        private void RemoveFromIndex(LiteRow lr)
        {
            for (int j = 0; j < this.ColNames().Length; j++)
            {
                string colName = this.ColNames()[j];
                RemoveFromIndex(lr, colName);
            }
        }

        private void RemoveFromIndex(LiteRow lr, string colName)
        {
            Dictionary<string, HashSet<LiteRow>> dict = _indexes[colName];
            HashSet<LiteRow> rowCol = null;
            dict.TryGetValue(HelperLib.Conversion.ValueConverter.Str(lr[colName]), out rowCol);
            // A missing entry leaves nothing to remove. The new empty set is never stored, so the
            // dictionary is unchanged.
            if (rowCol == null)
            {
                rowCol = new HashSet<LiteRow>();
            }
            rowCol.Remove(lr);
        }

        private void RemoveFromIndex(LiteRow lr, string colName, object origValue)
        {
            Dictionary<string, HashSet<LiteRow>> dict = _indexes[colName];
            HashSet<LiteRow> rowCol = null;
            dict.TryGetValue(HelperLib.Conversion.ValueConverter.Str(origValue), out rowCol);
            if (rowCol == null)
            {
                rowCol = new HashSet<LiteRow>();
            }
            rowCol.Remove(lr);
        }

        internal void DestroyIndex(string columnName)
        {
            _indexes.Remove(columnName);
        }

        internal void Clear()
        {
            _indexes.Clear();
        }

        internal void Update(LiteRow lr)
        {
            // Modified rows are not handled here. Their changes reach the index through
            // UpdateCell.
            if (lr.RowState() == "Modified")
            {
                return;
            }
            if (lr.RowState() == "Unchanged")
            {
                CreateIndexRow(lr, null);
                return;
            }
            if (lr.RowState() == "Deleted")
            {
                RemoveFromIndex(lr);
            }
        }

        internal void UpdateCell(LiteRow lr, string colName, object value, object origValue)
        {
            // The index is untouched when the value is unchanged or the column is not indexed.
            if (HelperLib.Conversion.ValueConverter.Eq(origValue, value) || !_indexes.ContainsKey(colName))
            {
                return;
            }
            // The row leaves the set for its old value and joins the set for its new one.
            RemoveFromIndex(lr, colName, origValue);
            AddToIndex(lr, colName);
        }

    }
}
