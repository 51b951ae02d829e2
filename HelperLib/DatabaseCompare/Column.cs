/*
 * Holds one table column's metadata as strings plus an ordinal, and tidies the name and length
 * when it is built so that CompareTo can match columns read from two schemas. CompareTo checks the
 * fields in a fixed chain and returns false at the first mismatch.
 */
using System;

namespace HelperLib.DatabaseCompare
{
    [Serializable]
    public class Column
    {
        private string name;
        private string type;
        private string length;
        private string isNull;
        private string status;
        private string primary;
        private string defaultVal;
        private int sequence;

        /// <summary>
        /// The name is trimmed here, so a null name throws. The type is read with ToLower when the
        /// length is worked out, so it must not be null either.
        /// </summary>
        public Column(String name, String type, String length, String isNull, String status, String primary, String defaultVal, int seq)
        {
            this.name = name.Trim();
            this.type = type;
            // A length of "-1" becomes "MAX". For uniqueidentifier the numeric length is halved,
            // so "32" becomes "16". Any other value is kept as given.
            this.length = length == "-1" ? "MAX" : 
                type.ToLower() == "uniqueidentifier" ? (HelperLib.Conversion.ValueConverter.Int(length)/2).ToString() : 
                length;
            this.isNull = isNull;
            this.status = status;
            this.primary = primary;
            this.defaultVal = defaultVal;
            Sequence = seq;

        }

        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        public String Type
        {
            get { return type; }
            set { type = value; }
        }

        public String Length
        {
            get { return length; }
            set { length = value; }
        }

        public int Sequence
        {
            get { return sequence; }
            set { sequence = value; }
        }

        public String IsNull
        {
            get { return isNull; }
            set { isNull = value; }
        }

        public String Status
        {
            get { return status; }
            set { status = value; }
        }

        public String Primary
        {
            get { return primary; }
            set { primary = value; }
        }

        public String DefaultVal
        {
            get { return defaultVal; }
            set { defaultVal = value; }
        }

        public bool CompareTo(Column c)
        {
            if (Name.ToLower().Trim() == c.Name.ToLower().Trim())   //String Checks
            {
                if (Type.ToLower() == c.Type.ToLower())
                {
                    // Nullability is compared only when this column's IsNull is "yes" in any case
                    // or exactly "1". Otherwise any value on c passes, so a.CompareTo(b) can
                    // differ from b.CompareTo(a).
                    if ((IsNull.ToLower() == "yes" || IsNull == "1") ? IsNull == c.IsNull : true)
                    {
                        // Length, Primary and DefaultVal are compared case-sensitively, unlike
                        // Name, Type and Status.
                        if (Length == c.Length)
                        {
                            if (Status.ToLower() == c.Status.ToLower())
                            {
                                if (Primary == c.Primary)
                                {
                                    return DefaultVal == c.DefaultVal;
                                }
                            }

                        }
                    }
                }
            }

            return false;
        }
    }
}
