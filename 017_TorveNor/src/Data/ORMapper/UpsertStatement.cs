/*
 * Holds what the upsert statements share: target table and schema, the field values to write, the
 * primary-key values that find the row, an optional identity column and a table-name quoting flag.
 * Subclasses build and run the actual SQL. The two-argument Execute forwards to the subclass with
 * a null transaction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Runtime.Serialization;

namespace TorveNor.Data.ORMapper
{
    [Serializable]
    [DataContract]
    public abstract class UpsertStatement : BaseNoReturnSql, IStatementHasParameters
    {

        protected String tableName;

        protected string schemaName;

        protected String identityColumn;

        /// <summary>
        /// Both lists start empty; the setters replace them outright with whatever list is given.
        /// </summary>
        protected List<FieldSetValue> values = new List<FieldSetValue>();

        protected List<FieldSetValue> primaryKeyValues = new List<FieldSetValue>();

        public UpsertStatement()
        {
        }
        public UpsertStatement(String tableName, string schemaName)
        {
            this.tableName = tableName;
            this.schemaName = schemaName;
        }

        public override long Execute(IDbConnection conn, DatabaseDrivers.IORMDatabaseInterface driver)
        {
            return Execute(conn, null, driver);
        }

        [DataMember]
        public String TableName
        {
            get { return tableName; }
            set { tableName = value; }
        }

        [DataMember]
        public String SchemaName
        {
            get { return schemaName; }
            set { schemaName = value; }
        }

        [DataMember]
        public List<FieldSetValue> Values
        {
            get { return values; }
            set { values = value; }
        }

        /// <summary>
        /// Both subclasses leave a primary key named here out of the inserted columns.
        /// </summary>
        [DataMember]
        public String IdentityColumn
        {
            get { return identityColumn; }
            set { identityColumn = value; }
        }

        [DataMember]
        public List<FieldSetValue> PrimaryKeyValues
        {
            get { return primaryKeyValues; }
            set { primaryKeyValues = value; }
        }

        /// <summary>
        /// Applies to the table name only; subclasses pass it on to the statements they build.
        /// </summary>
        [DataMember]
        public bool IsTableNameQuoted { get; set; }
    }
}
