/*
 * Builds and runs an UPDATE that assigns the fields in Values on a table filtered by
 * WhereConditions. When a CommonTableExpression is set, it instead updates through that
 * expression's name after its WITH text. GetSql renders each field as an assignment and the
 * conditions as a where string. Execute binds the set values, then the non-null where conditions,
 * then the expression's parameters when its statement is a CompositeSelectStatement. Table hints
 * are appended only on drivers that support them, and CommandTimeout, when set, replaces the
 * connection default timeout.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;

namespace TorveNor.Data.ORMapper
{
    [DataContract]
    [Serializable]
    public class UpdateStatement : BaseNoReturnSql , IStatementHasParameters
    {
        #region Fields
        private string tableName;
        private string schemaName;
        [DataMember]
        private CommonTableExpression tableExpression;

        protected List<FieldSetValue> values = new List<FieldSetValue>();
        protected List<WhereCondition> whereSets = new List<WhereCondition>();
        #endregion

        #region Constructors
        public UpdateStatement()
        {

        }
        public UpdateStatement(string tableName)
        {
            this.tableName = tableName;
        }

        public UpdateStatement(string tableName, string schemaName)
        {
            this.tableName = tableName;
            this.schemaName = schemaName;
        }

        /// <summary>
        /// Copies the array into the existing list; a null or empty array adds nothing.
        /// </summary>
        public UpdateStatement(string tableName, FieldSetValue[] values)
            : this(tableName)
        {
            if (values != null && values.Length > 0)
                this.values.AddRange(values);
        }
        
        public UpdateStatement(string tableName, string schemaName, FieldSetValue[] values)
            : this(tableName,values)
        {
            this.schemaName = schemaName;
        }

        /// <summary>
        /// Runs the table-and-values constructor first, then copies any where conditions. Null
        /// entries inside the array are kept and are skipped when binding.
        /// </summary>
        public UpdateStatement(string tableName, FieldSetValue[] values, WhereCondition[] whereSets)
            : this(tableName, values)
        {
            if (whereSets != null && whereSets.Length > 0)
                this.whereSets.AddRange(whereSets);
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
        public List<FieldSetValue> Values
        {
            get { return values; }
            set { values = value; }
        }


        [DataMember]
        public bool IsTableNameQuoted { get; set; }

        [DataMember]
        public List<WhereCondition> WhereConditions
        {
            get { return whereSets; }
            set { whereSets = value; }
        }
         
        public CommonTableExpression TableExpression
        {
            get
            {
                return tableExpression;
            }
            set
            {
                tableExpression = value;
                // Links the expression to this statement's Sequence so both name parameters
                // through the same sequence. Assigning null throws here, because Sequence is then
                // set on a null reference.
                tableExpression.Sequence = Sequence;
            }
        }

        /// <summary>
        /// Hint names joined into ' with (...)' after the table; they are ignored when the driver
        /// lacks hint support or a CTE is used.
        /// </summary>
        [DataMember]
        public string[] TableHints { get; set; }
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
                {
                    val.ApplyValuesToCommand(command, driver, sequence);
                }
                foreach (WhereCondition whereSet in whereSets)
                {
                    // Null entries in the where list are skipped rather than bound.
                    if (whereSet != null)
                        whereSet.ApplyValuesToCommand(command, driver, sequence);
                }

                // Only a CompositeSelectStatement inside the expression has its values bound here;
                // other statement kinds bind nothing.
                if (TableExpression != null && TableExpression.Statement is CompositeSelectStatement)
                    (TableExpression.Statement as CompositeSelectStatement).ApplyValuesToCommand(command, driver);

                if (CommandTimeout != null)
                    command.CommandTimeout = (int)CommandTimeout;

                return command.ExecuteNonQuery();
            }
        }

        public override string GetSql(IORMDatabaseInterface driver)
        {
            string whereString = ORMHelper.GetWhereString(whereSets.ToArray(), driver, true, sequence);

            List<string> setStatePramasList = new List<string>();
            foreach (FieldSetValue fsv in Values)
            {
                setStatePramasList.Add(fsv.GetAssignmentString(driver, sequence));
            }
            string setsString = string.Join(", ", setStatePramasList.ToArray());
            
            if (TableExpression == null)
            {
                // When a schema is present it is always passed with false, so only the table part
                // honors IsTableNameQuoted.
                string tableName = string.IsNullOrEmpty(SchemaName) ? driver.GetSafeTableName(TableName, IsTableNameQuoted) : string.Format("{0}.{1}", driver.GetSafeTableName(SchemaName, false), driver.GetSafeTableName(TableName, IsTableNameQuoted));
                tableName = tableName + GetTableHints(driver);
                return
                    "update "
                    + tableName
                    + " set "
                    + setsString
                    + " " + whereString;
            }
            else
            {
                // CTE form: the WITH text from the expression, then an update on ExpressionName,
                // so TableName, SchemaName and TableHints are not used.
                return String.Format("{0} update {1} set {2} {3}",
                    TableExpression.GetSql(driver), TableExpression.ExpressionName, setsString, whereString);
            }

            
        }

        protected string GetTableHints(IORMDatabaseInterface driver)
        {
            List<string> _hints = new List<string>();

            // Example: TableHints {X, Y} on a driver with hint support give ' with (X,Y)'. An
            // empty array, or a driver without support, gives an empty string.
            if (driver.DoesSupportTableHint && TableHints.IsNotEmpty())
                _hints.AddRange(TableHints);

            return driver.DoesSupportTableHint && _hints.Any() ? $" with ({string.Join(",", _hints)})" : "";
        }

        public override DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
        {
            return SqlStatementHelper.ConvertFieldsAndClausesToDataPairs(driver, values, WhereConditions);
        }

        /// <summary>
        /// Returns only the comma-joined assignment list that GetSql places after 'set', with no
        /// table or where text.
        /// </summary>
        public string GetOnlySetsSql(IORMDatabaseInterface driver)
        {
            List<string> setStatePramasList = new List<string>();
            foreach (FieldSetValue fsv in Values)
            {
                setStatePramasList.Add(fsv.GetAssignmentString(driver, sequence));
            }
            return string.Join(", ", setStatePramasList.ToArray());
        }
        #endregion
    }
}
