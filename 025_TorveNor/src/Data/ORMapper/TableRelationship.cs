/*
 * Holds one relationship between tables: a name, the table and field it starts from, the table and
 * field it points to, and a cascading-delete flag. Each property reads and writes its backing
 * field directly, with no checks.
 */
namespace TorveNor.Data.ORMapper
{
    public class TableRelationship
    {
        string relationshipName;
        string fromTable;
        string toTable;
        string fromField;
        string toField;
        /// <summary>
        /// Backs CacadingDelete and stays false unless set.
        /// </summary>
        bool cacadingDelete;

        /// <summary>
        /// Leaves every string null and the flag false, so the values have to be filled in through
        /// the properties.
        /// </summary>
        public TableRelationship()
        { 
        }
        /// <summary>
        /// The arguments are stored as given, with no validation, so null or empty names are kept.
        /// </summary>
        public TableRelationship(string relationshipName, string fromTable, string toTable, string fromField, string toField, bool cacadingDelete)
        {
            this.relationshipName = relationshipName;
            this.fromTable = fromTable;
            this.toTable = toTable;
            this.fromField = fromField;
            this.toField = toField;
            this.cacadingDelete = cacadingDelete;
        }

        public string RelationshipName
        {
            get { return relationshipName; }
            set { relationshipName = value; }
        }
        public string FromTable
        {
            get { return fromTable; }
            set { fromTable = value; }
        }
        public string ToTable
        {
            get { return toTable; }
            set { toTable = value; }
        }
        public string FromField
        {
            get { return fromField; }
            set { fromField = value; }
        }
        public string ToField
        {
            get { return toField; }
            set { toField = value; }
        }
        public bool CacadingDelete
        {
            get { return cacadingDelete; }
            set { cacadingDelete = value; }
        }
    }
}
