using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Utilities;

namespace TorveNor.Data.DataTypes
{
    /// <summary>
    /// A table description that adds columns, primary keys and an identity column.
    /// </summary>
    [DataContract]
    public class DBFullTableInfo : DBTableInfo
    {
        
        private string[] keys;
        private DBColumnInfo[] columnInfo;
        private string identityColumn;

        /// <summary>
        /// Columns are checked one way only: each column here must appear in other's columns. Keys
        /// go through ArraysMatch. columnInfo must be non-null.
        /// </summary>
        protected bool Equals(DBFullTableInfo other)
        {
            var columnsEqual = true;
            foreach (var t in columnInfo)
                if (!other.columnInfo.Contains(t))
                {
                    columnsEqual = false;
                    break;
                }

            return base.Equals(other) &&Equals(TableName, other.TableName) && Equals(SchemaName, other.SchemaName) && ArrayUtilities.ArraysMatch(keys, other.keys)  && columnsEqual &&
                   string.Equals(identityColumn, other.identityColumn);
        }

        public override int GetHashCode()
        {
            unchecked {
                var hashCode = base.GetHashCode();
                // Array hashes are reference-based, so equal contents in separate arrays can hash
                // differently.
                hashCode = (hashCode*397) ^ (keys != null ? keys.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (columnInfo != null ? columnInfo.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (identityColumn != null ? identityColumn.GetHashCode() : 0);
                return hashCode;
            }
        }

        [DataMember]
        public string[] PrimaryKeys
        {
            get { return keys; }
            set { keys = value; }
        }
        [DataMember]
        public DBColumnInfo[] ColumnInfo
        {
            get { return columnInfo; }
            set { columnInfo = value; }
        }
        [DataMember]
        public string IdentityColumn
        {
            get { return identityColumn; }
            set { identityColumn = value; }
        }

        public DBFullTableInfo()
        {
        }

        public DBFullTableInfo(string databaseName, string schemaName, string tableName) : base(databaseName, schemaName, tableName)
        {
        }

        public DBFullTableInfo(string databaseName, string schemaName, string tableName, DBColumnInfo[] columns, string[] primaryKeys) : base(databaseName, schemaName, tableName)
        {
            this.ColumnInfo = columns;
            PrimaryKeys = primaryKeys;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((DBFullTableInfo) obj);
        }
    }
    
}
