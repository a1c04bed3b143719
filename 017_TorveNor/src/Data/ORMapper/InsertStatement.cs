/*
 * Builds and runs a plain single-row INSERT of the fields in Values into a table, which may be
 * schema-qualified. GetSql turns each FieldSetValue into a column name and a parameter
 * placeholder. Execute binds the same fields in the same order through the shared sequence and
 * runs the command as a non-query. The command timeout starts from the connection default and is
 * replaced by CommandTimeout when that is set.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Data.ORMapper
{
    [DataContract]
    [Serializable]
    public class InsertStatement : BaseNoReturnSql
    {
        #region Fields
        private string tableName;
        private string schemaName;
        private List<FieldSetValue> values = new List<FieldSetValue>();

        #endregion

        #region Constructors
        public InsertStatement()
        {

        }

        public InsertStatement(string tableName)
        {
            this.tableName = tableName;
        }

        public InsertStatement(string tableName, string schemaName)
        {
            this.tableName = tableName;
            this.schemaName = schemaName;
        }

        /// <summary>
        /// Copies the given fields into this statement's own list; a null or empty list leaves it
        /// empty. The Values setter, by contrast, swaps in the caller's list reference.
        /// </summary>
        public InsertStatement(string tableName, List<FieldSetValue> values)
            : this(tableName)
        {
            if (values != null && values.Count > 0)
                this.values.AddRange(values);
        }

        /// <summary>
        /// Chains through the table-and-values constructor, then sets the schema.
        /// </summary>
        public InsertStatement(string tableName, string schemaName, List<FieldSetValue> values)
            : this(tableName, values)
        {
            this.schemaName = schemaName;
        }
        #endregion

        #region Data Members

        [DataMember]
        public string TableName
        {
            get
            {
                return tableName;
            }
            set
            {
                tableName = value;
            }
        }

        [DataMember]
        public string SchemaName
        {
            get
            {
                return schemaName;
            }
            set
            {
                schemaName = value;
            }
        }


        [DataMember]
        public bool IsTableNameQuoted { get; set; }

        
        [DataMember]
        public List<FieldSetValue> Values
        {
            get { return values; }
            set { values = value; }
        }
        #endregion
        
        #region SqlStatement Members

        override public long Execute(IDbConnection conn, IORMDatabaseInterface driver)
        {
            return Execute(conn, null, driver);
        }

        public override long Execute(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {
            using (IDbCommand command = conn.CreateCommand())
            {
                command.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
                command.CommandText = GetSql(driver);
                if (tr != null) command.Transaction = tr;
                foreach (FieldSetValue val in Values)
                    val.ApplyValuesToCommand(command, driver, sequence);
                // Checked after the default was assigned, so a set CommandTimeout wins.
                if (CommandTimeout != null)
                    command.CommandTimeout = (int)CommandTimeout;
                // Yields the provider's affected-row count as long.
                return command.ExecuteNonQuery();
            }
        }

        public override string GetSql(IORMDatabaseInterface driver)
        {
            List<string> fields = new List<string>();
            List<string> prameters = new List<string>();
            // Columns and placeholders are added in pairs, so position N in one list matches
            // position N in the other.
            foreach (FieldSetValue fsv in Values)
            {
                fields.Add(fsv.GetFieldName(driver));
                prameters.Add(fsv.GetFieldParameterName(driver, sequence));
            }
            string fieldsString = string.Join(", ", fields.ToArray());
            string parametersString = string.Join(", ", prameters.ToArray());

            // Only the table part honors IsTableNameQuoted; the schema is always passed with
            // false.
            string tabelName = string.IsNullOrEmpty(SchemaName) ? driver.GetSafeTableName(TableName, IsTableNameQuoted) : string.Format("{0}.{1}", driver.GetSafeTableName(SchemaName, false), driver.GetSafeTableName(TableName, IsTableNameQuoted));

            // Example: table Items with fields A and B gives 'insert into Items( A, B ) values (
            // <pA>, <pB> );' with driver-formatted names. It ends with a semicolon, unlike the ON
            // CONFLICT statement.
            return
                "insert into "
                + tabelName
                + "( "
                + fieldsString
                + " ) values ( "
                + parametersString
                + " );";
        }

        public override DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
        {
            return SqlStatementHelper.ConvertFieldsAndClausesToDataPairs(driver, values);
        }
        #endregion
    }
}
