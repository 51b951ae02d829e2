/*
 * Keeps a foreign key's name, the scripts that drop and recreate it, and the primary constraint it
 * refers to. It also supplies this type's comparison for DatabaseObject.
 */
using System;

namespace HelperLib.DatabaseCompare
{
    [Serializable]
    public class ForeignKey : DatabaseObject
    {
        private string dropScript;
        private string createScript;
        private string primaryConstraint;



        public ForeignKey(String name, string dropScript, string createScript, string _primaryConstraint)
        {
            Name = name;

            this.dropScript = dropScript;
            this.createScript = createScript;
            PrimaryConstraint = _primaryConstraint;
        }

        public string PrimaryConstraint
        {
            get { return primaryConstraint; }
            set { primaryConstraint = value; }
        }

        public string DropScript
        {
            get { return dropScript; }
            set { dropScript = value; }
        }

        public string CreateScript
        {
            get { return createScript; }
            set { createScript = value; }
        }





        /// <summary>
        /// Equality needs the name, drop script, create script and primary constraint all to match,
        /// ignoring case. A script that differs only in letter case still counts as the same key.
        /// </summary>
        protected override bool LocalCompare(DatabaseObject obj)
        {
            ForeignKey c = null;
            if (obj is ForeignKey)
                c = (ForeignKey)obj;

            return Name.ToLower() == c.Name.ToLower() && DropScript.ToLower() == c.DropScript.ToLower() && CreateScript.ToLower() == c.CreateScript.ToLower() && PrimaryConstraint.ToLower() == c.PrimaryConstraint.ToLower();
        }
    }
}
