/*
 * Identifies a stored procedure by database, schema and procedure name plus an optional specific
 * name, and is the base of the fuller procedure description. Equals accepts any DBProcedureInfo,
 * including subclasses, and compares all four names. ToString gives a schema-qualified label.
 */
using System;
using System.Runtime.Serialization;
using TorveNor.Utilities;

namespace TorveNor.Data.DataTypes
{    
    [DataContract]
    public class DBProcedureInfo
    {
        private string procName;
        private string schemaName;
        private string databaseName;
        private string specificName;

        public DBProcedureInfo() { }

        public DBProcedureInfo(string databaseName, string schemaName, string procedureName)
        {
            DatabaseName = databaseName;
            SchemaName = schemaName;
            ProcedureName = procedureName;
        }

        [DataMember]
        public string ProcedureName
        {
            get { return procName; }
            set { procName = value; }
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
        [DataMember]
        public string SpecificName
        {
            get { return specificName; }
            set { specificName = value; }
        }

        public override bool Equals(object obj)
        {
            // An object of this type or of any subclass passes, so a plain and a full description
            // of the same procedure can compare equal here.
            if (obj == null || !(obj is DBProcedureInfo)) return false;

            var other = obj as DBProcedureInfo;
            // ProcedureName and SchemaName are compared with instance Equals, so this instance
            // must have both set. DatabaseName and SpecificName go through static Equals, where
            // two nulls match.
            return this.ProcedureName.Equals(other.ProcedureName) && this.SchemaName.Equals(other.SchemaName) && Equals(this.DatabaseName, other.DatabaseName) && Equals(this.SpecificName, other.SpecificName);
        }

        /// <summary>
        /// The hash comes from the names compared in Equals.
        /// </summary>
        public override int GetHashCode()
        {
            unchecked
            {
                // Starts at 17 and multiplies by 31 before adding each name, so position matters:
                // swapping the schema and procedure names changes the hash.
                int hash = 17;
                hash = hash * 31 + (ProcedureName == null ? 0 : ProcedureName.GetHashCode());
                hash = hash * 31 + (SchemaName == null ? 0 : SchemaName.GetHashCode());
                hash = hash * 31 + (DatabaseName == null ? 0 : DatabaseName.GetHashCode());
                hash = hash * 31 + (SpecificName == null ? 0 : SpecificName.GetHashCode());
                return hash;
            }
        }

        public override string ToString()
        {
            // With no schema the bare name is returned, e.g. "Load"; with schema "dbo" the result
            // is "dbo.Load".
            return string.IsNullOrEmpty(SchemaName) ? ProcedureName : String.Format("{0}.{1}", SchemaName, ProcedureName);
        }
    }
}
