/*
 * Extends the update statement so that the database returns the updated rows. GetSql adds SQL
 * Server's OUTPUT inserted.* clause between the set list and the where string. Added methods count
 * those rows, hand back a reader over them or fill a DataSet with them. Counting goes through the
 * inherited Execute. Reading and filling go through CreateAndPrepareCommand, which repeats the
 * base binding order. The constructors only forward to the matching UpdateStatement constructors.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Profiler;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

namespace TorveNor.Data.ORMapper
{
    public class UpdateStatementWithOutput : UpdateStatement, ReturnSetSQLStatement
    {
        public UpdateStatementWithOutput() : base()
        {
        }

        public UpdateStatementWithOutput(string tableName) : base(tableName)
        {
        }

        public UpdateStatementWithOutput(string tableName, string schemaName) : base(tableName, schemaName)
        {
        }

        public UpdateStatementWithOutput(string tableName, FieldSetValue[] values) : base(tableName, values)
        {
        }

        public UpdateStatementWithOutput(string tableName, string schemaName, FieldSetValue[] values) : base(tableName, schemaName, values)
        {
        }

        public UpdateStatementWithOutput(string tableName, FieldSetValue[] values, WhereCondition[] whereSets) : base(tableName, values, whereSets)
        {
        }

        /// <summary>
        /// Runs the inherited Execute, which calls this class's GetSql through virtual dispatch.
        /// The OUTPUT clause is therefore sent, and the ExecuteNonQuery affected-row count is
        /// returned.
        /// </summary>
        public long GetQueryCount(IDbConnection conn, IORMDatabaseInterface driver)
        {
            return this.Execute(conn, driver);
        }

        /// <summary>
        /// Binds values in the base class's order before setting the text: assignments, non-null
        /// where conditions, then a composite select inside the table expression. No transaction is
        /// attached. The caller owns and disposes the returned command.
        /// </summary>
        private IDbCommand CreateAndPrepareCommand(IDbConnection conn, IORMDatabaseInterface driver)
        {
            IDbCommand cmd = conn.CreateCommand();
            cmd.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();

            foreach (FieldSetValue fsv in this.Values)
            {
                fsv.ApplyValuesToCommand(cmd, driver, this.sequence);
            }

            foreach (WhereCondition w in whereSets)
            {
                if (w != null)
                {
                    w.ApplyValuesToCommand(cmd, driver, this.sequence);
                }
            }

            if (this.TableExpression != null && this.TableExpression.Statement is CompositeSelectStatement)
            {
                CompositeSelectStatement compositeSelectStatement = (CompositeSelectStatement)this.TableExpression.Statement;
                compositeSelectStatement.ApplyValuesToCommand(cmd, driver);
            }

            if (CommandTimeout.HasValue)
            {
                cmd.CommandTimeout = CommandTimeout.Value;
            }

            cmd.CommandText = GetSql(driver);

            if (CommandTimeout.HasValue)
            {
                cmd.CommandTimeout = CommandTimeout.Value;
            }

            return cmd;
        }

        /// <summary>
        /// The caller must close the returned reader.
        /// </summary>
        public IDataReader GetQueryResult(IDbConnection conn, IORMDatabaseInterface driver)
        {
            using (IDbCommand cmd = this.CreateAndPrepareCommand(conn, driver))
            {
                return cmd.ExecuteReader();
            }
        }

        /// <summary>
        /// Constraints are off, so rows that break keys or relations in the loaded schema still
        /// load. OverwriteChanges sets both the current and the original values of loaded rows.
        /// Only execution and loading are profiled, labelled with the SQL text.
        /// </summary>
        public DataSet FillResult(IDbConnection conn, IORMDatabaseInterface driver)
        {
            DataSet dtset = new DataSet();
            dtset.EnforceConstraints = false;

            using (IDbCommand cmd = this.CreateAndPrepareCommand(conn, driver))
            {
                using (ProfilerService.StartProfile(ProfilerType.Database, cmd.CommandText))
                {
                    using (IDataReader reader = cmd.ExecuteReader())
                    {
                        dtset.Load(reader, LoadOption.OverwriteChanges, new string[1]);
                    }
                }
            }

            return dtset;
        }

        public int MaxResultSetSize { get; set; }

        public override string GetSql(IORMDatabaseInterface driver)
        {
            string whereString = ORMHelper.GetWhereString(whereSets.ToArray(), driver, true, this.sequence);

            List<String> assignments = new List<String>();
            foreach (FieldSetValue fsv in Values)
            {
                assignments.Add(fsv.GetAssignmentString(driver, this.sequence));
            }

            String assignmentString = String.Join(", ", assignments.ToArray());

            if (this.TableExpression == null)
            {
                string safeSchemaName = string.IsNullOrEmpty(SchemaName) ? driver.GetSafeTableName(TableName, this.IsTableNameQuoted) : string.Format("{0}.{1}", driver.GetSafeTableName(SchemaName, false), driver.GetSafeTableName(TableName, this.IsTableNameQuoted));
                safeSchemaName += GetTableHints(driver);

                // For example, assignments "A, B" on table T with where string W give "update T
                // set A, B OUTPUT inserted.* W". SQL Server expects OUTPUT after the set list and
                // before the where clause.
                return "update " + safeSchemaName + " set " + assignmentString + " OUTPUT inserted.* " + whereString;
            }
            else
            {
                // In the table-expression form the clause is the fourth format argument, so it
                // also sits between the assignments and the where string.
                string statementStr = string.Format("{0} update {1} set {2} {3} {4}", this.TableExpression.GetSql(driver), this.TableExpression.ExpressionName, assignmentString, " OUTPUT inserted.* ", whereString);
                return statementStr;
            }
        }
    }
}
