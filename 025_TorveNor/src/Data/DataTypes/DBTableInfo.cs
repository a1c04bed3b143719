/*
 * Identifies a table by database, schema and table name, with equality over all three names and a
 * schema-qualified display name. The fuller table description builds its own checks on top of this
 * Equals.
 */
using System.Runtime.Serialization;
using TorveNor.Utilities;

namespace TorveNor.Data.DataTypes
{
    [DataContract]
    public class DBTableInfo
    {
        private string tableName;
        private string schemaName;
        private string databaseName;

        public DBTableInfo() { }

        public DBTableInfo(string databaseName, string schemaName, string tableName)
        {
            DatabaseName = databaseName;
            SchemaName = schemaName;
            TableName = tableName;
        }
        
        [DataMember]
        public string TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }
        [DataMember]
        public string SchemaName
        {
            get { return schemaName; }
            set { schemaName = value; }
        }
        [DataMember]
        public string DatabaseName
        {
            get { return databaseName; }
            set { databaseName = value; }
        }

        public override bool Equals(object obj)
        {
            // Subclass instances pass this check too, and static Equals lets a null name match
            // another null name.
            if (obj == null || !(obj is DBTableInfo)) return false;

            var other = obj as DBTableInfo;
            return Equals(TableName, other.TableName) && Equals(SchemaName, other.SchemaName) && Equals(DatabaseName, other.DatabaseName);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                int hash = 17;
                hash = hash * 31 + (TableName == null ? 0 : TableName.GetHashCode());
                hash = hash * 31 + (SchemaName == null ? 0 : SchemaName.GetHashCode());
                hash = hash * 31 + (DatabaseName == null ? 0 : DatabaseName.GetHashCode());
                return hash;
            }
        }

        public override string ToString()
        {
            // The database name is left out: schema "dbo" with table "Orders" gives "dbo.Orders",
            // and a null schema gives ".Orders".
            return string.Format("{0}.{1}", SchemaName, TableName);
        }

        [DataMember]
        public string FullName
        {
            get { return string.Format("{0}.{1}", SchemaName, TableName); }
            // The setter ignores its value. FullName is always rebuilt from SchemaName and
            // TableName, so a deserialized value is dropped.
            set { }
        }
    }
}
