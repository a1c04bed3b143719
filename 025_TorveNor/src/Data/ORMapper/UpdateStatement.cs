/*
 * Builds and runs a SQL update that assigns a list of field values to the rows matching a list of
 * where conditions, optionally through a common table expression instead of a named table. GetSql
 * renders the assignments and the where string through the driver. Execute sets that text on a
 * command and then binds assignment values, non-null where conditions and any composite select
 * inside the table expression, in that order. GetParametersAsPairs reports the assignment and
 * where values as name/value pairs. The inherited sequence is handed to every renderer and binder.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Data;
using TorveNor.Utilities;

namespace TorveNor.Data.ORMapper
{
    [Serializable()]
    [DataContract]
    public class UpdateStatement : BaseNoReturnSql, IStatementHasParameters
    {

        public UpdateStatement() { }

        public UpdateStatement(String tableName)
        {
            this.tableName = tableName;
        }

        public UpdateStatement(String tableName, String schemaName)
        {
            this.tableName = tableName;
            this.schemaName = schemaName;
        }

        public UpdateStatement(String tableName, FieldSetValue[] values)
            : this(tableName)
        {
            // A null or empty array leaves the list empty rather than throwing; the same applies
            // to whereSets below.
            if (values != null && values.Length > 0)
                this.values.AddRange(values);
        }

        /// <summary>
        /// Chains through the (tableName, values) constructor, then sets the schema.
        /// </summary>
        public UpdateStatement(String tableName, String schemaName,FieldSetValue[] values)
            : this(tableName, values)
        {
            this.schemaName = schemaName;
        }

        public UpdateStatement(String tableName, FieldSetValue[] values, WhereCondition[] whereSets)
            : this(tableName, values)
        {
            if (whereSets != null && whereSets.Length > 0)
                this.whereSets.AddRange(whereSets);
        }

        private String tableName;
        private String schemaName;
        protected List<FieldSetValue> values = new List<FieldSetValue>();
        protected List<WhereCondition> whereSets = new List<WhereCondition>();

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

        [DataMember]
        public bool IsTableNameQuoted { get; set; }

        [DataMember]
        public List<WhereCondition> WhereConditions
        {
            get { return whereSets; }
            set { whereSets = value; }
        }


        /// <summary>
        /// Marked as a data member on the field, so deserialization restores it without running the
        /// property setter below.
        /// </summary>
        [DataMember]
        CommonTableExpression tableExpression;
        public CommonTableExpression TableExpression
        {
            get
            {
                return tableExpression;
            }
            // Assigning null throws, because the setter copies this statement's Sequence into the
            // new expression. A later change to Sequence is not copied into it again.
            set
            {
                tableExpression = value;
                tableExpression.Sequence = this.Sequence;
            }
        }

		[DataMember]
		public String[] TableHints {get;set;}

        public override long Execute(IDbConnection conn, IORMDatabaseInterface driver)
        {
            return Execute(conn, null, driver);
        }

        /// <summary>
        /// The command timeout starts at the connection default and is replaced by CommandTimeout
        /// when that is set. Null entries in the where list are skipped. Returns the
        /// ExecuteNonQuery row count.
        /// </summary>
        public override long Execute(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {
            using (IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
                cmd.CommandText = GetSql(driver);

                if (tr != null)
                    cmd.Transaction = tr;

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

                // Only a CompositeSelectStatement inside the table expression binds values here;
                // any other statement type binds none through this path.
                if (this.TableExpression != null && this.TableExpression.Statement is CompositeSelectStatement)
                {
                    CompositeSelectStatement compositeSelectStatement = (CompositeSelectStatement)this.TableExpression.Statement;
                    compositeSelectStatement.ApplyValuesToCommand(cmd, driver);
                }

                if (CommandTimeout.HasValue)
                {
                    cmd.CommandTimeout = CommandTimeout.Value;
                }
                return cmd.ExecuteNonQuery();
            }
        }

        public override string GetSql(IORMDatabaseInterface driver)
        {
            string whereString = ORMHelper.GetWhereString(whereSets.ToArray(), driver, true, this.sequence);

            List<String> assignments = new List<String>();
            foreach (FieldSetValue fsv in Values)
            {
                assignments.Add(fsv.GetAssignmentString(driver, this.sequence));
            }

            // Assignments are joined with a comma and a space, so two values render as "A, B". No
            // values gives an empty set list.
            String assignmentString = String.Join(", ", assignments.ToArray());

            if (this.TableExpression == null)
            {
                // For example, SchemaName "dbo", TableName "Orders" and hint NOLOCK on a driver
                // that supports hints give "update dbo.Orders with (NOLOCK) set ...", with each
                // name in the driver's safe form.
                string safeSchemaName = string.IsNullOrEmpty(SchemaName) ? driver.GetSafeTableName(TableName, this.IsTableNameQuoted) : string.Format("{0}.{1}", driver.GetSafeTableName(SchemaName, false), driver.GetSafeTableName(TableName, this.IsTableNameQuoted));
                safeSchemaName += GetTableHints(driver);

                    
                return "update " + safeSchemaName + " set " + assignmentString + " " + whereString;
            }
            else
            {
                // With a table expression, its SQL comes first and the update targets the
                // expression's name. TableName, SchemaName and TableHints are not used in this
                // branch.
                string statementStr = string.Format("{0} update {1} set {2} {3}", this.TableExpression.GetSql(driver), this.TableExpression.ExpressionName, assignmentString, whereString);
                return statementStr;
            }
        }

		/// <summary>
		/// Returns "" when the driver reports no hint support or TableHints has no entries.
		/// Otherwise it returns the hints joined by commas with a leading space:
		/// ["NOLOCK","ROWLOCK"] gives " with (NOLOCK,ROWLOCK)".
		/// </summary>
		protected string GetTableHints(IORMDatabaseInterface driver)
		{
			List<string> hints = new List<string>();

			if (driver.DoesSupportTableHint && ArrayUtilities.IsNotEmpty(this.TableHints))
				hints.AddRange(this.TableHints);

			return driver.DoesSupportTableHint && hints.Any() ? String.Format(" with ({0})", String.Join(",", hints)) : "";
		}

        public override DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
        {
            // Pairs come from the assignment values and the where conditions only, not from any
            // table expression.
            return SqlStatementHelper.ConvertFieldsAndClausesToDataPairs(driver, values, WhereConditions);
        }
    }
}
