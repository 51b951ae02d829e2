/*
 * Describes a key constraint by its name, table, column, key type and clustering, all set through
 * the properties in the constructor.
 */
using System;

namespace HelperLib.DatabaseCompare
{
    [Serializable]
    public class Constraint : DatabaseObject
    {
        private string tableName;
        private string keyType;
        private bool clustered;
        private string colName;

        public Constraint(string _name, string _tableName, string _colName, string _keyType, bool _clustered) 
        {
            Name = _name;
            TableName = _tableName;
            KeyType = _keyType;
            Clustered = _clustered;
            ColName = _colName;
        }


        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }

        public string KeyType
        {
            get { return keyType; }
            set { keyType = value; }
        }

        public string ColName
        {
            get { return colName; }
            set { colName = value; }
        }

        public bool Clustered
        {
            get { return clustered; }
            set { clustered = value; }
        }


        /// <summary>
        /// Two constraints match when the name and column name agree, ignoring case. TableName,
        /// KeyType and Clustered are not compared, so constraints that differ only in key type or
        /// clustering still count as equal.
        /// </summary>
        public bool CompareTo(Constraint c)
        {
            return Name.ToLower() == c.Name.ToLower() && ColName.ToLower() == c.ColName.ToLower();

        }
    }
}
