/*
 * Adds primary key names, column descriptions and an identity column name to a table description,
 * with equality that ignores the order of keys and columns. Equals(object) requires the exact same
 * runtime type and then calls the typed overload. That overload adds the base name check to the
 * key, column and identity comparisons. GetHashCode builds on the base hash using order-free set
 * hashes.
 */
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Utilities;

namespace TorveNor.Data.DataTypes
{
    [DataContract]
    public class DBFullTableInfo : DBTableInfo
    {
        
        private string[] keys;
        private DBColumnInfo[] columnInfo;
        private string identityColumn;

        /// <summary>
        /// Columns are checked both ways: each column on either side must appear in the other's columns. Keys
        /// go through ArraysMatch. A null columnInfo matches only another null columnInfo.
        /// </summary>
        protected bool Equals(DBFullTableInfo other)
        {
            // For this = {A, B} and other = {B, A, A}, this first pass and the reverse pass below
            // both succeed, so both order and duplicates are ignored.
            var columnsEqual = (columnInfo == null) == (other.columnInfo == null) &&
                               (columnInfo == null || other.columnInfo.All(c => columnInfo.Contains(c)));
            // The empty sequence skips the reverse pass when the first check has already failed or
            // both arrays are null, so a null other.columnInfo is never read.
            foreach (var t in columnsEqual && columnInfo != null ? columnInfo : Enumerable.Empty<DBColumnInfo>())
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
                // Array hashes combine the hashes of their distinct elements, so order and
                // duplicates do not affect them.
                hashCode = (hashCode*397) ^ SetHash(keys);
                hashCode = (hashCode*397) ^ SetHash(columnInfo);
                hashCode = (hashCode*397) ^ (identityColumn != null ? identityColumn.GetHashCode() : 0);
                return hashCode;
            }
        }

        private static int SetHash<T>(T[] items)
        {
            // A null array hashes to 0, the same as an empty one. For {x, x, y} only x and y are
            // XORed in, giving hash(x) ^ hash(y); a null item adds 0.
            if (items == null) return 0;
            var hash = 0;
            foreach (var item in items.Distinct())
                hash ^= item != null ? item.GetHashCode() : 0;
            return hash;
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
