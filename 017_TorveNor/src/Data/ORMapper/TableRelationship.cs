/*
 * Holds the description of a relationship between two tables: its name, the from and to tables,
 * the from and to fields, and a flag for cascading delete. Each property reads and writes its own
 * backing field, with no checks. The parameterless constructor leaves every string null and
 * CacadingDelete false, so callers fill in the properties afterwards.
 */
using System;

namespace TorveNor.Data.ORMapper
{
    public class TableRelationship
    {
        #region Constructors
        public TableRelationship() {}

        /// <summary>
        /// Arguments are copied in order into the matching fields. Nothing is checked, so null or
        /// empty names are kept as given.
        /// </summary>
        public TableRelationship(String relationshipName, String fromTable, String toTable, String fromField, String toField, Boolean cacadingDelete)
        {
            this.relationshipName = relationshipName;
            this.fromTable = fromTable;
            this.toTable = toTable;
            this.fromField = fromField;
            this.toField = toField;
            this.cacadingDelete = cacadingDelete;
        }
        #endregion

        #region Instance properties
        private String relationshipName;
        private String fromTable;
        private String toTable;
        private String fromField;
        private String toField;
        private Boolean cacadingDelete;
        #endregion

        #region Instance public field access
        public String RelationshipName
        {
            set { this.relationshipName = value; }
            get { return this.relationshipName; }
        }

        public String FromTable
        {
            set { this.fromTable = value; }
            get { return this.fromTable; }
        }

        public String ToTable
        {
            set { this.toTable = value; }
            get { return this.toTable; }
        }


        public String FromField
        {
            set { this.fromField = value; }
            get { return this.fromField; }
        }

        public String ToField
        {
            set { this.toField = value; }
            get { return this.toField; }
        }

        /// <summary>
        /// Exposes the cascading-delete flag under the spelling CacadingDelete, which matches the
        /// constructor parameter and the backing field.
        /// </summary>
        public Boolean CacadingDelete
        {
            set { this.cacadingDelete = value; }
            get { return this.cacadingDelete; }
        }
        #endregion
    }
}
