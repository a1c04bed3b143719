/*
 * Describes one database column by name, database type name and type name, along with nullability
 * and identity flags. Equality and hashing compare exactly those five values.
 */
using System.Runtime.Serialization;

namespace TorveNor.Data.DataTypes
{
    [DataContract]
    public class DBColumnInfo
    {
        public DBColumnInfo()
        {
            // Columns count as nullable unless told otherwise, so every new instance starts with
            // IsNullable set to true.
            IsNullable = true;
        }

        public DBColumnInfo (string name, string dbTypeName, string typeName)
        {
            Name = name;
            this.DBType = dbTypeName;
            this.Type = typeName;
            IsNullable = true;
        }

        [DataMember]
        public string Name { get; set; }
        [DataMember]
        public string DBType { get; set; }
        [DataMember]
        public string Type { get; set; }
        [DataMember]
        public bool IsNullable { get; set; }
        [DataMember]
        public bool IsIdentity { get; set; }
        /// <summary>
        /// DefaultValue is not a data member and takes no part in Equals or GetHashCode, so two
        /// columns that differ only here are equal.
        /// </summary>
        public object DefaultValue { get; set; }

        protected bool Equals(DBColumnInfo other)
        {
            return string.Equals(Name, other.Name) && string.Equals(DBType, other.DBType) && string.Equals(Type, other.Type) && IsNullable.Equals(other.IsNullable) && IsIdentity.Equals(other.IsIdentity);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = Name != null ? Name.GetHashCode() : 0;
                // Each step multiplies the running hash by 397 and XORs in the next field, with a
                // null string adding 0; unchecked lets overflow wrap instead of throwing.
                hashCode = (hashCode*397) ^ (DBType != null ? DBType.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ (Type != null ? Type.GetHashCode() : 0);
                hashCode = (hashCode*397) ^ IsNullable.GetHashCode();
                hashCode = (hashCode*397) ^ IsIdentity.GetHashCode();
                return hashCode;
            }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The runtime types must match exactly, so a DBColumnInfo never equals a subclass
            // instance that holds the same values.
            if (obj.GetType() != GetType()) return false;
            return Equals((DBColumnInfo) obj);
        }
    }
}
