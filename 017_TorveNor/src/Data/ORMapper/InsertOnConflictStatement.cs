/*
 * Builds and runs a single-row insert that, when the key columns collide with an existing row,
 * either overwrites the non-key columns or does nothing. GetSql lists the key fields first and the
 * value fields after them. Execute binds parameters in that same key-then-value order through the
 * shared sequence, so the two loops must stay in step. With no Values the statement ends in DO
 * NOTHING; otherwise each value column is set to the parameter it was inserted with. The table
 * name may be schema-qualified, and the command timeout starts from the connection default unless
 * CommandTimeout replaces it.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Profiler;

namespace TorveNor.Data.ORMapper
{
    [DataContract]
    [Serializable]
    public class InsertOnConflictStatement : BaseNoReturnSql
    {
        #region Fields
        private string tableName;
        private string schemaName;
        private List<FieldSetValue> values = new List<FieldSetValue>();
        /// <summary>
        /// Key columns that form the ON CONFLICT target; they are inserted but never appear in the
        /// update list.
        /// </summary>
        List<FieldSetValue> keyFieldValues = new List<FieldSetValue>();
        #endregion

        #region Constructors
        public InsertOnConflictStatement()
        {

        }

        /// <summary>
        /// Stores both lists by reference instead of copying them, so later changes to the caller's
        /// lists change this statement too.
        /// </summary>
        public InsertOnConflictStatement(string tableName, string schemaName,  List<FieldSetValue> keyFieldValues, List<FieldSetValue> values)
        {
            this.tableName = tableName;
            this.keyFieldValues = keyFieldValues;
            this.schemaName = schemaName;
            this.values = values;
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
        public List<FieldSetValue> KeyFieldValues
        {
            get { return keyFieldValues; }
            set { keyFieldValues = value; }
        }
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
                // Key fields are bound before value fields, matching the column and placeholder
                // order GetSql produced.
                foreach (FieldSetValue val in keyFieldValues)
                    val.ApplyValuesToCommand(command, driver, sequence);
                foreach (FieldSetValue val in Values)
                    val.ApplyValuesToCommand(command, driver, sequence);

                // Checked after the default timeout was assigned, so a set CommandTimeout replaces
                // the connection value.
                if (CommandTimeout != null)
                    command.CommandTimeout = (int)CommandTimeout;

                // Returns the provider's affected-row count, widened to long.
                return command.ExecuteNonQuery();
            }
        }

        public override string GetSql(IORMDatabaseInterface driver)
        {
            List<string> fields = new List<string>();
            List<string> prameters = new List<string>();
            List<string> setStatements = new List<string>();
            // Holds only key column names; they become the comma-joined ON CONFLICT column list.
            List<string> uniqueKeyParams = new List<string>();
            foreach (FieldSetValue fsv in keyFieldValues)
            {
                var endField = fsv.GetFieldName(driver);
                var endParam = fsv.GetFieldParameterName(driver, sequence);
                fields.Add(endField);
                prameters.Add(endParam);
                uniqueKeyParams.Add(endField);
            }
            foreach (FieldSetValue fsv in Values)
            {
                var endField = fsv.GetFieldName(driver);
                var endParam = fsv.GetFieldParameterName(driver, sequence);
                fields.Add(endField);
                prameters.Add(endParam);
                // Each value column gets 'column=parameter', reusing its insert placeholder, so
                // the update needs no extra binding.
                setStatements.Add(endField + "=" + endParam);
            }
            string fieldsString = string.Join(", ", fields.ToArray());
            string parametersString = string.Join(", ", prameters.ToArray());

            // With a schema the result is schema.table, where the schema is always passed with
            // false and only the table part honors IsTableNameQuoted; without a schema it is just
            // the table name.
            string tabelName = string.IsNullOrEmpty(SchemaName) ? driver.GetSafeTableName(TableName, IsTableNameQuoted) : string.Format("{0}.{1}", driver.GetSafeTableName(SchemaName, false), driver.GetSafeTableName(TableName, IsTableNameQuoted));
            string uniqueKeyList = string.Join(",", uniqueKeyParams.ToArray());
            string endSql = " DO NOTHING";
            // Example: keys {Id} and values {Name} give '... ON CONFLICT (Id)  DO UPDATE set
            // Name=<param>', while keys {Id} with no values give '... ON CONFLICT (Id)  DO
            // NOTHING'.
            if (setStatements.Count > 0)
            {
                endSql = " DO UPDATE set " + string.Join(",", setStatements);
            }
            return
                "insert into "
                + tabelName
                + "( "
                + fieldsString
                + " ) values ( "
                + parametersString
                + " ) ON CONFLICT (" + uniqueKeyList + ") " + endSql;
        }

        public override DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
        {
            return SqlStatementHelper.ConvertFieldsAndClausesToDataPairs(driver, values);
        }
        #endregion
    }
}
