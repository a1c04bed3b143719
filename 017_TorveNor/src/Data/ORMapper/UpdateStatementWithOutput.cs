/*
 * Turns an UPDATE into a row-returning statement by inserting the driver's return clause, so the
 * changed rows can be read through a data reader or loaded into a DataSet. GetSql builds the text.
 * CreateAndPrepareCommand binds parameters for the values, the where conditions and a composite
 * table expression, then sets that text. The reader and DataSet methods execute the prepared
 * command. Both binding and rendering pass this.sequence. The overloads without a driver argument
 * fall back to DynamicORM.DatabaseDriver.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Utilities.Profiler;

namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// Provides an Update Statement and ReturnSet statement so that it can return the rows that were changed
    /// </summary>
    public class UpdateStatementWithOutput : UpdateStatement, ReturnSetSQLStatement
    {
        

        public long GetQueryCount(IDbConnection conn)
        {
            return this.GetQueryCount(conn, DynamicORM.DatabaseDriver);
        }

        public IDataReader GetQueryResult(IDbConnection conn)
        {
            return this.GetQueryResult(conn, DynamicORM.DatabaseDriver);
        }

        public DataSet FillResult(IDbConnection conn)
        {
            return this.FillResult(conn, DynamicORM.DatabaseDriver);
        }

        public UpdateStatementWithOutput() : base()
        {
        }

        public UpdateStatementWithOutput(string tableName)
            : base(tableName)
        {
        }
        public UpdateStatementWithOutput(string tableName, string schemaName)
            : base(tableName, schemaName)
        {
        }
        public UpdateStatementWithOutput(string tableName, FieldSetValue[] values)
            : base(tableName, values)
        {
        }
        public UpdateStatementWithOutput(string tableName, string schemaName, FieldSetValue[] values)
            : base(tableName, schemaName, values)
        {
        }

        public UpdateStatementWithOutput(string tableName, FieldSetValue[] values, WhereCondition[] whereSets)
            : base(tableName, values, whereSets)
        {
        }

        /// <summary>
        /// This runs the update through the base Execute instead of counting output rows, so
        /// calling it changes data. The number returned is whatever Execute reports.
        /// </summary>
        public long GetQueryCount(IDbConnection conn, IORMDatabaseInterface driver)
        {
            return this.Execute(conn, driver);
        }

        private IDbCommand CreateAndPrepareCommand(IDbConnection conn, IORMDatabaseInterface driver)
        {
            IDbCommand command = conn.CreateCommand();
            // The connection default is the starting timeout. A set CommandTimeout replaces it
            // further down.
            command.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();

            // Values and where conditions bind their parameters with this.sequence, which GetSql
            // also receives when it renders the same objects into text.
            foreach (FieldSetValue value in Values)
            {
                value.ApplyValuesToCommand(command, driver, this.sequence);
            }

            foreach (WhereCondition wh in this.whereSets)
            {
                // Null entries in whereSets are skipped here, while GetSql passes the whole array
                // to ORMHelper.GetWhereString.
                if (wh != null)
                {
                    wh.ApplyValuesToCommand(command, driver, this.sequence);
                }
            }

            // Only a table expression whose inner statement is a CompositeSelectStatement adds
            // parameters at this step. Any other inner statement adds none here.
            if (this.TableExpression != null)
            {
                if (this.TableExpression.Statement is CompositeSelectStatement)
                {
                    ((CompositeSelectStatement)this.TableExpression.Statement).ApplyValuesToCommand(command, driver);
                }
            }

            if (this.CommandTimeout.HasValue)
            {
                command.CommandTimeout = this.CommandTimeout.Value;
            }

            // The command text is set only after every parameter has been applied through the
            // sequence.
            command.CommandText = this.GetSql(driver);

            if (this.CommandTimeout.HasValue)
            {
                command.CommandTimeout = this.CommandTimeout.Value;
            }

            return command;
        }

        /// <summary>
        /// Returns a DataReader of the result set.
        /// </summary>
        /// <param name="conn">The database connection to use.</param>
        public IDataReader GetQueryResult(IDbConnection conn, IORMDatabaseInterface driver)
        {
            using (IDbCommand command = this.CreateAndPrepareCommand(conn, driver))
            {
                return command.ExecuteReader();
            }
        }

        public DataSet FillResult(IDbConnection conn, IORMDatabaseInterface driver)
        {
            DataSet returnValue = new DataSet();
            returnValue.EnforceConstraints = false;
            // The command is created, used and disposed inside this method. The returned DataSet
            // holds the rows already loaded from the reader.
            using (IDbCommand command = this.CreateAndPrepareCommand(conn, driver))
            {
                // The load is recorded as a database profiler entry keyed by the command text.
                using (ProfilerService.StartProfile(ProfilerType.Database, command.CommandText))
                using (IDataReader dr = command.ExecuteReader())                
                {
                    returnValue.Load(dr, LoadOption.OverwriteChanges, new string[1]);
                }
            }
            return returnValue;
        }


        /// <summary>
        /// Sets the maximum number of results to return from this Select statement
        /// </summary>
        public int MaxResultSetSize
        {
            get; set;
        }

        /// <summary>
        /// The SQL returned from this method will be the UPDATE statement with an OUTPUT clause.
        /// </summary>
        /// <param name="driver"></param>
        /// <returns></returns>
        public override string GetSql(IORMDatabaseInterface driver)
        {
            // Where conditions and assignments are rendered with this.sequence, the same object
            // used to bind their parameters in CreateAndPrepareCommand.
            string whereSql = ORMHelper.GetWhereString(this.whereSets.ToArray(), driver, true, this.sequence);
            //build values clause
            List<string> valueClauses = new List<string>();
            foreach (FieldSetValue v in this.Values)
            {
                valueClauses.Add(v.GetAssignmentString(driver, this.sequence));
            }
            // Assignments are joined by a comma and a space, so assignments X and Y become "X, Y".
            // An empty Values collection gives an empty set list.
            string valueClause = string.Join(", ", valueClauses.ToArray());
            //build SQL
            
            if (TableExpression == null)
            {
                // Without a schema, the name is just the safe table name. With schema S and table
                // T, each part passes through GetSafeTableName, with the schema never quoted, and
                // the parts are joined as "S.T".
                string fullTableName = string.IsNullOrEmpty(SchemaName) ? driver.GetSafeTableName(this.TableName, this.IsTableNameQuoted) : string.Format("{0}.{1}", driver.GetSafeTableName(SchemaName, false), driver.GetSafeTableName(this.TableName, this.IsTableNameQuoted));

                // Any table hints from GetTableHints are appended directly after the table name.
                fullTableName += GetTableHints(driver);

                // The format places the driver's return clause ({3}) before the where text ({2}),
                // giving the order: update, table, set list, return clause, where text.
                return string.Format("update {0} set {1} {3} {2}", fullTableName, valueClause, whereSql, driver.GetUpdateWithReturnClause());
            }
            else
            {
                // With a table expression, its SQL comes first and the driver chooses the target
                // name. An extra driver clause goes between the set list and the return clause,
                // and the where text stays last.
                return string.Format("{0} update {1} set {2} {3} {4} {5}", this.TableExpression.GetSql(driver), driver.GetTableExpressionUpdateTargetTableName(this.TableExpression), valueClause, driver.GetUpdateWithTableExpressionBeforeReturnClause(this.TableExpression), driver.GetUpdateWithReturnClause(), whereSql);
            }
        }
    }
}
