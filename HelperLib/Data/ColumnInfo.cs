using System;
using System.Data;

namespace HelperLib.Data
{
    /// <summary>
    /// This class holds the actual metadata information for a particular column in, for example, 
    /// a SQL Server table.  It specifies whether the column is nullable, unique, an autonumber column, 
    /// a foreign key reference, a primary key, etc.  In addition, it contains a reference to what 
    /// constraints apply when deleting columns (including cascading deletes).
    /// </summary>
    public class ColumnInfo
    {
        //Determines if this column is unique in table
        internal bool HasUniqueConstraints = false;
        /// <summary>
        /// This is non-null only between SetUniqueConstraints and ClearUniqueConstraints, which
        /// keeps it in step with HasUniqueConstraints.
        /// </summary>
        public string[] UniqueConstraints;
        //Determines if the column needs to have its 
        //deletion constraint set in the case a table has
        //multiple parents and a circular tree is not desirable
        //This is useful for stopping rows being deleted in parent
        //tables - as long as the row is used in the child table
        internal bool DeleteConstraint = false;
        /// <summary>
        /// This is set together with DeleteConstraint by SetDeleteConstraints, and nulled by
        /// ClearDeleteConstraints.
        /// </summary>
        internal string[] ConstraintForeignKeys;
        //Determines if the column needs to have its
        // ON DELETE CASCADE set - Usually the default except for
        //in (at least) 2 cases
        // 1) when the table is self-referential (using ForeignID)
        // 2) when the table has multiple parent tables
        internal bool DeleteCascade = false;
        /// <summary>
        /// This is set together with DeleteCascade by SetDeleteCascade, and nulled by
        /// ClearDeleteCascade.
        /// </summary>
        internal string[] CascadingForeignKey;

        /// <summary>
        /// Gets or sets the name of the column.
        /// </summary>
        private string _ColumnName;
        /// <summary>
        /// Gets or sets the name of the column.
        /// </summary>
        /// <value>The name of the column.</value>
        public string ColumnName
        {
            get { return _ColumnName; }
            set { _ColumnName = value; }
        }

        /// <summary>
        /// XLDataTier uses this as the column alias, with dots replaced by underscores.
        /// </summary>
        private string _DisplayName;
        /// <summary>
        /// Gets or sets the name to display in the GUI, this helps with debugging and logging.
        /// </summary>
        /// <value>The name of the displayed in GUI.</value>
        public string DisplayName
        {
            get { return _DisplayName; }
            set { _DisplayName = value; }
        }

        /// <summary>
        /// XLDataTier puts this in brackets as the source column name, after removing any "]". A
        /// blank tag leaves the column out of the query.
        /// </summary>
        private string _Tag;
        /// <summary>
        /// Gets or sets the name that is referenced when using importing and exporting in CSV format.
        /// </summary>
        /// <value>The tag which must match CSV exports and imports.</value>
        public string Tag
        {
            get { return _Tag; }
            set { _Tag = value; }
        }

        private bool _IsNullable;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is nullable.
        /// </summary>
        /// <value><c>true</c> if this instance is nullable; otherwise, <c>false</c>.</value>
        public bool IsNullable
        {
            get { return _IsNullable; }
            set { _IsNullable = value; }
        }

        private bool _IsUnique;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is a unique column.
        /// </summary>
        /// <value><c>true</c> if this instance is unique; otherwise, <c>false</c>.</value>
        public bool IsUnique
        {
            get { return _IsUnique; }
            set { _IsUnique = value; }
        }

        private bool _IsPrimary;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is primary key.
        /// </summary>
        /// <value><c>true</c> if this instance is primary key; otherwise, <c>false</c>.</value>
        public bool IsPrimary
        {
            get { return _IsPrimary; }
            set { _IsPrimary = value; }
        }

        private bool _IsForeign;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is foreign key.
        /// </summary>
        /// <value><c>true</c> if this instance is foreign key; otherwise, <c>false</c>.</value>
        public bool IsForeign
        {
            get { return _IsForeign; }
            set { _IsForeign = value; }
        }

        private string _ForeignTable;
        /// <summary>
        /// Gets or sets the name of the foreign key table which must be one of the included tables.
        /// </summary>
        /// <value>The name of the foreign key table.</value>
        public string ForeignTable
        {
            get { return _ForeignTable; }
            set { _ForeignTable = value; }
        }

        private string _ForeignTableID;
        /// <summary>
        /// Gets or sets the name of the primary key column and so should be a primary key column from the foreign key table.
        /// </summary>
        /// <value>The foreign table ID.</value>
        public string ForeignTableID
        {
            get { return _ForeignTableID; }
            set { _ForeignTableID = value; }
        }

        private string _ForeignTableTag;
        /// <summary>
        /// Gets or sets the tag used for for lookups in some cases, so it should be a unique identifier in the foreign
        /// key table.
        /// </summary>
        /// <value>The foreign table tag.</value>
        public string ForeignTableTag
        {
            get { return _ForeignTableTag; }
            set { _ForeignTableTag = value; }
        }

        private bool _IsAuto;
        /// <summary>
        /// Gets or sets a value indicating whether this instance is auto incremented on a row insert.
        /// </summary>
        /// <value><c>true</c> if this instance is auto; otherwise, <c>false</c>.</value>
        public bool IsAuto
        {
            get { return _IsAuto; }
            set { _IsAuto = value; }
        }


        private SqlDbType _DataType;
        /// <summary>
        /// Gets or sets the type of the data.
        /// </summary>
        /// <value>The type of the data.</value>
        public SqlDbType DataType
        {
            get { return _DataType; }
            set { _DataType = value; }
        }

        private int _Length;
        /// <summary>
        /// Gets or sets the length of the data with 0 corresponding to infinite length (like the NVARCHAR type in SQL Server).
        /// </summary>
        /// <value>The length.</value>
        public int Length
        {
            // 0 means unbounded length, not empty. A bounded length must be positive to mean
            // anything.
            get { return _Length; }
            set { _Length = value; }
        }

        private Object _Value;
        /// <summary>
        /// Gets or sets the current value for the column.  This is used when inserting a new row.
        /// </summary>
        /// <value>The value which must be a valid value for the dataType if it is not null.</value>
        public Object Value
        {
            // Null is allowed. A non-null value should fit DataType. ValueSet tells an unset value
            // apart from one set on purpose to null.
            get { return _Value; }
            set { _Value = value; }
        }

        private bool _ValueSet;
        /// <summary>
        /// Gets or sets a value indicating whether [value set].
        /// </summary>
        /// <value><c>true</c> if [value set]; otherwise, <c>false</c>.</value>
        public bool ValueSet
        {
            // This is kept separately from Value and is not updated when Value is assigned, so
            // callers must set both.
            get { return _ValueSet; }
            set { _ValueSet = value; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnInfo"/> class.
        /// </summary>
        public ColumnInfo()
        {
        }
        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnInfo"/> class.
        /// </summary>
        /// <param name="_ColumnName">Name of the column.</param>
        /// <param name="_IsPrimary">if set to <c>true</c> [is primary].</param>
        /// <param name="_IsForeign">if set to <c>true</c> [is foreign].</param>
        /// <param name="_IsAuto">if set to <c>true</c> [is automatic].</param>
        /// <param name="_IsNullable">if set to <c>true</c> [is nullable].</param>
        /// <param name="_DataType">Type of the _ data.</param>
        /// <param name="_Length">The _ length.</param>
        public ColumnInfo(string _ColumnName, bool _IsPrimary,
            bool _IsForeign, bool _IsAuto, bool _IsNullable, SqlDbType _DataType, int _Length)
        {
            // The constructor leaves Tag, DisplayName, the foreign-table fields, Value and the
            // constraint arrays at their defaults (null or false).
            ColumnName = _ColumnName;
            IsNullable = _IsNullable;
            IsPrimary = _IsPrimary;
            IsForeign = _IsForeign;
            IsAuto = _IsAuto;
            DataType = _DataType;
            Length = _Length;
        }

        /// <summary>
        /// Sets the unique constraints.
        /// </summary>
        /// <param name="columns">The columns.</param>
        public void SetUniqueConstraints(params string[] columns)
        {
            // The array is stored by reference. Passing no arguments stores an empty array and
            // still sets the flag to true.
            this.UniqueConstraints = columns;
            this.HasUniqueConstraints = true;
        }
        /// <summary>
        /// Clears the unique constraints.
        /// </summary>
        /// <param name="columns">The columns.</param>
        public void ClearUniqueConstraints(params string[] columns)
        {
            // The columns argument is ignored, and any call clears everything.
            this.UniqueConstraints = null;
            this.HasUniqueConstraints = false;
        }
        /// <summary>
        /// Sets the delete constraints.
        /// </summary>
        /// <param name="constraints">The constraints.</param>
        public void SetDeleteConstraints(params string[] constraints)
        {
            // The flag and the array change together. Calling with no arguments sets the flag with
            // an empty array.
            this.DeleteConstraint = true;
            this.ConstraintForeignKeys = constraints;
        }
        /// <summary>
        /// Clears the delete constraints.
        /// </summary>
        public void ClearDeleteConstraints()
        {
            this.DeleteConstraint = false;
            this.ConstraintForeignKeys = null;
        }
        /// <summary>
        /// Sets the delete cascade.
        /// </summary>
        /// <param name="constraints">The constraints.</param>
        public void SetDeleteCascade(params string[] constraints)
        {
            // The flag and the array change together, just as with the delete constraints.
            this.DeleteCascade = true;
            this.CascadingForeignKey = constraints;
        }
        /// <summary>
        /// Clears the delete cascade.
        /// </summary>
        public void ClearDeleteCascade()
        {
            this.DeleteCascade = false;
            this.CascadingForeignKey = null;
        }
    }
}
