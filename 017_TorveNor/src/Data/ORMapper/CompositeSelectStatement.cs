/*
 * Turns a description of one primary table, its joins, where conditions, ordering, grouping and a
 * row limit into SQL text through a database driver, then runs it as a data reader, a filled
 * DataSet, a schema table or a row count. GetSql gathers a column list from each table's
 * result-set fields (or alias.* for an all-fields table), GetTableSource renders the FROM part
 * with join clauses and table hints, and the driver's GetSelectStatement assembles the pieces.
 * Each execution method sets the command text first and then calls ApplyValuesToCommand, passing
 * the same ORMCommandSequence to the where and join rendering and to value binding. When Distinct
 * is on but the driver cannot do distinct, rows are buffered in a DataSet and deduplicated in
 * memory by ORMHelper.DataSetDistinct. Nested types describe tables, fields and joins; the field
 * collection stamps its owning table onto each field added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.Utilities.Extensions;

namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// Build a statement by setting PrimaryTable once, adding joins to JoinList and conditions to
    /// WhereConditions, and setting ordering, grouping and Top; then call GetSql or an execution
    /// method. GetValidationIssues reports a missing or invalid primary table, invalid joins, and
    /// group-by entries not found on the primary table.
    /// </summary>
    public class CompositeSelectStatement : IValidationSource, ReturnSetSQLStatement, ISequentialSqlStatement
    {
        /// <summary>
        /// Shared by where-string rendering, join on-clause rendering and ApplyValuesToCommand, so
        /// SQL generation and value binding for one command work against the same sequence object.
        /// </summary>
        protected ORMCommandSequence sequence = new ORMCommandSequence();

        /// <summary>
        /// The getter recreates the sequence when it has been set to null, so readers of this
        /// property never receive null; the private field itself can still hold null after a null
        /// assignment.
        /// </summary>
        [DataMember]
        public ORMCommandSequence Sequence
        {
            get { if (sequence == null) { sequence = new ORMCommandSequence(); }; return sequence; }
            set { sequence = value; }
        }

        private bool forUpdate = false;
        /// <summary>
        /// Passed into the SelectStatementDefinition only by GetSql; the count SQL built by
        /// GetSqlForCount leaves it out.
        /// </summary>
        [DataMember]
        public bool ForUpdate
        {
            get { return forUpdate; }
            set { forUpdate = value; }
        }

        /// <summary>
        /// Rendered behind " where " only when it holds at least one condition; its values are
        /// bound after those of the join conditions.
        /// </summary>
        protected AndWhereSet whereConditions = new AndWhereSet();
        /// <summary>
        /// Stays null until set through the constructor or the write-once PrimaryTable setter.
        /// GetSql, GetSqlForCount and GetExactQueryCount read its members without a null check, so
        /// it must be set before any SQL is generated.
        /// </summary>
        protected TableDefinition primaryTable = null;
        /// <summary>
        /// When true, " distinct " goes into the select definition, and drivers whose
        /// DoesSupportDistinct is false get the rows deduplicated in memory instead.
        /// </summary>
        public bool Distinct = false;
        #region Constructors
        public CompositeSelectStatement()
        {
            // The static default is copied once per instance here, so changing NoLockReadDefault
            // later does not affect statements already constructed.
            NoLock = NoLockReadDefault;
        }

        /// <summary>
        /// Chains to the parameterless constructor so the NoLock default is applied before the
        /// primary table is stored.
        /// </summary>
        public CompositeSelectStatement(TableDefinition primaryTable) : this()
        {
            if (primaryTable == null)
            {
                throw new ArgumentNullException("primaryTable");
            }

            this.primaryTable = primaryTable;
        }
        #endregion


        #region Properties
        public TableDefinition PrimaryTable
        {
            get { return primaryTable; }
            set
            {
                // The table can be assigned only while none is set; a second assignment throws
                // even when it passes the same table, and assigning null while unset leaves it
                // unset.
                if(primaryTable == null)
                {
                    primaryTable = value;
                }
                else
                {
                    throw new InvalidOperationException("You can't change primary table!");
                }
            }
        }

        /// <summary>
        /// Returns the primary table first, then each join's target table in join order.
        /// List.Contains uses Equals, which TableDefinition does not override here, so the same
        /// instance joined twice appears once, while two distinct instances for one table name both
        /// appear.
        /// </summary>
        public TableDefinition[] AllTables
        {
            get
            {
                List<TableDefinition> tables = new List<TableDefinition>();
                if (primaryTable != null)
                {
                    tables.Add(primaryTable);
                }
                foreach (JoinDefinition jd in joinList)
                {
                    if (!tables.Contains(jd.ToJoinTableSource))
                    {
                        tables.Add(jd.ToJoinTableSource);
                    }
                }
                return tables.ToArray();
            }
        }

        /// <summary>
        /// Flattens the Fields of every table from AllTables, dropping repeated instances. A table
        /// using AllFields has no field entries and adds nothing. The ORDER BY and GROUP BY
        /// builders search this list to learn whether a column is quoted.
        /// </summary>
        public FieldDefinition[] AllFields
        {
            get
            {
                List<FieldDefinition> fields = new List<FieldDefinition>();
                foreach (TableDefinition td in AllTables)
                {
                    foreach (FieldDefinition fd in td.Fields)
                    {
                        if (!fields.Contains(fd))
                            fields.Add(fd);
                    }
                }
                return fields.ToArray();
            }
        }

        public AndWhereSet WhereConditions
        {
            get { return whereConditions; }
        }

        /// <summary>
        /// Maps field text to sort direction. CreateOrderByClause emits the OrderByFields entries
        /// first and then the remaining keys in the dictionary's enumeration order.
        /// </summary>
        private Dictionary<string, ORMResultOrder> orderBy = new Dictionary<string, ORMResultOrder>();

        private string[] groupBy = new string[] { };

        public Dictionary<string, ORMResultOrder> OrderBy { get { return orderBy; } }

        /// <summary>
        /// Assigning a list adds an Ascending entry for each field not yet in OrderBy and keeps
        /// existing directions. For example, with OrderBy {b: Descending}, setting ["a","b"] adds a
        /// as Ascending and leaves b Descending. Assigning null or a shorter list removes no
        /// dictionary entries.
        /// </summary>
        public string[] OrderByFields
        {
            get { return orderByFields; }
            set
            {
                orderByFields = value;
                if (orderByFields != null)
                {
                    foreach (string @field in orderByFields)
                    {
                        if (!OrderBy.ContainsKey(@field))
                        {
                            OrderBy[@field] = ORMResultOrder.Ascending;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Entries are field names or expressions, each passed through GetSafeExpressionField when
        /// the clause is built; validation requires each one to be found on the primary table.
        /// </summary>
        public string[] GroupBy
        {
            get { return groupBy; }
            set { groupBy = value; }
        }
        /// <summary>
        /// if greater than -1 -> this limits the number of the rows returned to the value in the results
        /// </summary>
        private int maxResultSetSize = -1;

        /// <summary>
        /// Starts empty rather than null, so CreateOrderByClause takes the branch that merges it
        /// with the OrderBy keys.
        /// </summary>
        private string[] orderByFields = new string[] { };

        private bool noLock = false;
        /// <summary>
        /// Decides whether GetTableHints adds a nolock hint for the primary table and for every
        /// join table.
        /// </summary>
        [DataMember]
        public bool NoLock { get => noLock; set => noLock = value; }

        /// <summary>
        /// When set, replaces the connection-wide timeout from ConnectionUtilities; every execution
        /// method applies it after that default.
        /// </summary>
        public int? CommandTimeout { get; set; }
        /// <summary>
        /// Read only by the parameterless constructor, which both constructors run.
        /// </summary>
        public static bool NoLockReadDefault { get; set; }
        private int? top = null;

        public int? Top
        {
            get { return top; }
            // Top and MaxResultSetSize mirror each other: null stores -1 and a value n stores n,
            // so Top = 5 makes MaxResultSetSize 5. Negative values are rejected, and zero is
            // accepted.
            set
            {
                if (value != null && value < 0) {
                    throw new InvalidOperationException("Top clause can not be less that zero.");
                }
                top = value;
                if (top == null)
                {
                    maxResultSetSize = -1;
                }
                else
                {
                    maxResultSetSize = (int) top;
                }
            }
        }

        #endregion

        /// <summary>
        /// Matches by AliasName, which falls back to the table name when no alias is set. The
        /// primary table is checked first, and null is returned whenever no primary table is set,
        /// even if joins exist.
        /// </summary>
        public TableDefinition GetTableDefinition(string tableName)
        {
            if (primaryTable == null)
            {
                return null;
            }
            if (primaryTable.AliasName.Equals(tableName))
            {
                return primaryTable;
            }
            foreach (JoinDefinition currentJoin in JoinList)
            {
                if (currentJoin.ToJoinTableSource.AliasName == tableName) return currentJoin.ToJoinTableSource;
            }

            return null;
        }
        public bool TableExists(string tableName)
        {
            return GetTableDefinition(tableName) != null;
        }
        /// <summary>
        /// Unlike GetTableDefinition, this matches a join target by either its table name or its
        /// alias, never considers the primary table, and returns the first matching join in list
        /// order.
        /// </summary>
        public JoinDefinition GetJoinDefinition(string tableName)
        {


            foreach (JoinDefinition currentJoin in JoinList)
            {
                if (currentJoin.ToJoinTableSource.TableName == tableName || currentJoin.ToJoinTableSource.AliasName == tableName) return currentJoin;
            }

            return null;
        }

        public bool JoinExists(string tableName)
        {
            return GetJoinDefinition(tableName) != null;
        }

        /// <summary>
        /// ContainsField matches a field by alias or by field name, so a table is included if
        /// either matches. The primary table comes first, and the result is empty when no primary
        /// table is set.
        /// </summary>
        public TableDefinition[] GetTablesWithField(string fieldName)
        {
            List<TableDefinition> result = new List<TableDefinition>();

            if (this.PrimaryTable == null)
            {
                return result.ToArray();
            }

            if (PrimaryTable.ContainsField(fieldName))
            {
                result.Add(PrimaryTable);
            }
            foreach (JoinDefinition currentJoin in JoinList)
            {
                if (currentJoin.ToJoinTableSource.ContainsField(fieldName)) result.Add(currentJoin.ToJoinTableSource);
            }

            return result.ToArray();
        }

        public bool TablesExistWithField(string fieldName)
        {
            return GetTablesWithField(fieldName).Length != 0;
        }
        /// <summary>
        /// Appends a numeric suffix to the original name until the alias is not in use. For
        /// example, if "orders" and "orders_0" are taken, the loop tries "orders_0" and then
        /// returns "orders_1"; a free name is returned unchanged.
        /// </summary>
        public string GetSafeTableAlias(string tableName)
        {
            int tryIndex = 0;
            string currentAlias = tableName;
            while (TableExists(currentAlias))
            {
                currentAlias = tableName + "_" + tryIndex.ToString();
                tryIndex++;
            }
            return currentAlias;
        }

        /// <summary>
        /// Binds parameter values for every join's on-clause conditions in join order, then for the
        /// where set, all against the shared sequence. Call it after the command text has been
        /// generated from this statement.
        /// </summary>
        public void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver)
        {
            if (joinList.Count > 0)
            {

                foreach (JoinDefinition currentJoinDef in joinList)
                {
                    foreach (WhereCondition wc in currentJoinDef.JoinFieldExpression.WhereConditions)
                    {
                        wc.ApplyValuesToCommand(command, driver, sequence);

                    }
                }
            }
            if (whereConditions.WhereConditions.Count != 0)
            {
                whereConditions.ApplyValuesToCommand(command, driver, sequence);
            }
        }

        /// <summary>
        /// Uses the process-wide DynamicORM.DatabaseDriver; the overload below accepts an explicit
        /// driver.
        /// </summary>
        public IDataReader GetQueryResult(IDbConnection conn)
        {
            return GetQueryResult(conn, DynamicORM.DatabaseDriver);
        }

        public virtual IDataReader GetQueryResult(IDbConnection conn, IORMDatabaseInterface driver)
        {
            using (IDbCommand command = conn.CreateCommand())
            {
                // The connection-wide timeout is set first so that a per-statement CommandTimeout,
                // applied further down, can override it.
                command.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
                command.CommandText = GetSql(driver);
                ApplyValuesToCommand(command, driver);
                CheckTypesLogger.LogCheckFieldsTypes(driver, conn.ConnectionString,this);

                if (CommandTimeout.HasValue)
                {
                    command.CommandTimeout = CommandTimeout.Value;
                }

                LogConstants.ORM.Debug("GetQueryResult command text: {0}", command.CommandText);

                IDataReader result = command.ExecuteReader();

                // When the driver cannot apply DISTINCT, the whole result is buffered and
                // deduplicated in memory with Top passed along, the original reader is disposed,
                // and the caller gets a reader over the in-memory table.
                if (Distinct && !driver.DoesSupportDistinct)
                {
                    DataSet dataSet = new DataSet();
                    using (result)
                    {
                        // The one-element table-name array loads the first result set into one
                        // table, which is why the code afterwards reads Tables[0].
                        dataSet.Load(result, LoadOption.OverwriteChanges, new string[1]);
                    }
                    ORMHelper.DataSetDistinct(dataSet, Top);

                    return dataSet.Tables[0].CreateDataReader();
                }

                return result;
            }
        }

        /// <summary>
        /// Runs the full query through GetReader, so the schema comes from a reader opened with
        /// CommandBehavior.KeyInfo and carries key column information.
        /// </summary>
        public virtual DataTable GetSchemaTable(IDbConnection conn, IORMDatabaseInterface driver)
        {
            using (IDbCommand command = conn.CreateCommand())
            {
                // The reader is disposed once the schema table is read, so it does not stay open
                // on the connection.
                using (IDataReader reader = GetReader(command, conn, driver))
                {
                    return reader.GetSchemaTable();
                }
            }
        }


        /// <summary>
        /// Prepares the caller's command exactly as GetQueryResult does, but opens the reader with
        /// KeyInfo and never applies in-memory distinct.
        /// </summary>
        public virtual IDataReader GetReader(IDbCommand command, IDbConnection conn, IORMDatabaseInterface driver)
        {
            command.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
            command.CommandText = GetSql(driver);
            ApplyValuesToCommand(command, driver);
            CheckTypesLogger.LogCheckFieldsTypes(driver, conn.ConnectionString,this);

            if (CommandTimeout.HasValue)
            {
                command.CommandTimeout = CommandTimeout.Value;
            }

            LogConstants.ORM.Debug("GetReader command text: {0}", command.CommandText);

            return command.ExecuteReader(CommandBehavior.KeyInfo);
        }

        /// <summary>
        /// Creates its own command inside a using block and hands it to the overload that takes a
        /// command.
        /// </summary>
        public virtual IDataReader GetReader(IDbConnection conn, IORMDatabaseInterface driver)
        {
            using (IDbCommand command = conn.CreateCommand())
            {
                return GetReader(command, conn, driver);
            }
        }

        public System.Data.DataSet FillResult(IDbConnection conn)
        {
            return FillResult(conn, DynamicORM.DatabaseDriver);
        }

        public virtual System.Data.DataSet FillResult(IDbConnection conn, IORMDatabaseInterface driver)
        {
            // EnforceConstraints is off, so constraint violations among the loaded rows are not
            // raised while the reader is loaded.
            DataSet dataSet = new DataSet();
            dataSet.EnforceConstraints = false;
            using (IDbCommand command = conn.CreateCommand())
            {
                command.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
                command.CommandText = GetSql(driver);
                // Checking IsDebugEnabled first avoids formatting the message when debug logging
                // is off.
                if (LogConstants.ORM.IsDebugEnabled)
                {
                    LogConstants.ORM.Debug("running query : {0}", command.CommandText);
                }
                ApplyValuesToCommand(command, driver);
                CheckTypesLogger.LogCheckFieldsTypes(driver, conn.ConnectionString, this);

                if (CommandTimeout.HasValue)
                {
                    command.CommandTimeout = CommandTimeout.Value;
                }

                using (System.Data.IDataReader reader = command.ExecuteReader())
                {
                    dataSet.Load(reader, LoadOption.OverwriteChanges, new string[1]);
                }

                // In-memory distinct runs on the DataSet itself, and Top is passed along for the
                // row limit.
                if (Distinct && !driver.DoesSupportDistinct)
                {
                    ORMHelper.DataSetDistinct(dataSet, Top);
                }
                return dataSet;
            }
        }

        /// <summary>
        /// Uses the process-wide DynamicORM.DatabaseDriver.
        /// </summary>
        public long GetQueryCount(IDbConnection conn)
        {
            return GetQueryCount(conn, DynamicORM.DatabaseDriver);
        }

        [Obsolete("GetQueryCount is not tested, please use GetQueryCount instead.")]
        public long GetExactQueryCount(IDbConnection conn, IORMDatabaseInterface driver)
        {
            // Non-distinct statements go straight to GetQueryCount. Distinct ones build the column
            // list the same way GetSql does and count the rows of that select, with no ORDER BY,
            // GROUP BY or FOR UPDATE.
            if (!Distinct)
            {
                return GetQueryCount(conn, driver);
            }
            string whereString = "";
            if (whereConditions.WhereConditions.Count != 0)
            {
                whereString = " where " + whereConditions.GetWhereString(driver, sequence);
            }

            List<string> fieldList = new List<string>();
            if (primaryTable.AllFields)
            {
                fieldList.Add(driver.GetSafeTableName(primaryTable.AliasName, primaryTable.IsQuoted) + ".*");
            }
            else
            {
                foreach (FieldDefinition fd in primaryTable.Fields)
                {
                    if (fd.InResultSet)
                    {
                        addField(fieldList, primaryTable, fd, driver);
                    }
                }
            }
            foreach (JoinDefinition joinDef in JoinList)
            {
                if (joinDef.ToJoinTableSource.AllFields)
                {
                    fieldList.Add(driver.GetSafeTableName(joinDef.ToJoinTableSource.AliasName, joinDef.ToJoinTableSource.IsQuoted) + ".*");
                }
                else
                {
                    foreach (FieldDefinition fd in joinDef.ToJoinTableSource.Fields)
                    {
                        if (fd.InResultSet)
                        {
                            addField(fieldList, joinDef.ToJoinTableSource, fd, driver);
                        }
                    }
                }
            }
            using (IDbCommand command = conn.CreateCommand())
            {
                command.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
                SelectStatementDefinition def = new SelectStatementDefinition()
                {
                    Fields = fieldList.ToArray(),
                    TableSource = GetTableSource(driver),
                    Distinct = Distinct ? " distinct " : string.Empty,
                    Top = this.Top,
                    Where = whereString
                };
                string finalQuery = driver.GetSelectStatement(def);

                // The subquery is aliased with a literal "as temptable" rather than the driver's
                // AliasTableDelimiter, which GetQueryCount uses.
                command.CommandText = "select count(*) from (" + finalQuery + ") as temptable";
                ApplyValuesToCommand(command, driver);
                LogConstants.ORM.Debug("running count query : {0}", command.CommandText);
                CheckTypesLogger.LogCheckFieldsTypes(driver, conn.ConnectionString, this);

                if (CommandTimeout.HasValue)
                {
                    command.CommandTimeout = CommandTimeout.Value;
                }

                object result = command.ExecuteScalar();
                // A null or DBNull scalar counts as zero.
                if (result == null || result == DBNull.Value)
                {
                    return 0;
                }
                else
                {
                    // Convert.ChangeType accepts whichever numeric type the provider returns for
                    // count(*), such as int or decimal, and widens it to long.
                    return (long)Convert.ChangeType(result, typeof(long));
                }
            }
        }

        /// <summary>
        /// Builds the count SQL first, then either counts rows in memory (distinct the driver
        /// cannot do) or wraps the SQL in select count(*) and reads a scalar.
        /// </summary>
        public long GetQueryCount(IDbConnection conn, IORMDatabaseInterface driver)
        {
            using (IDbCommand command = conn.CreateCommand())
            {
                command.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
                var sqlForCount = GetSqlForCount(driver);
                CheckTypesLogger.LogCheckFieldsTypes(driver, conn.ConnectionString, this);

                if (CommandTimeout.HasValue)
                {
                    command.CommandTimeout = CommandTimeout.Value;
                }
                // Here the command runs the full count SQL, which returns rows, not a number; the
                // rows are buffered, deduplicated with Top, and the remaining rows are counted.
                if (Distinct && !driver.DoesSupportDistinct)
                {
                    command.CommandText = sqlForCount;
                    ApplyValuesToCommand(command, driver);
                    LogConstants.ORM.Debug("running count query : {0}", command.CommandText);
                    IDataReader reader = command.ExecuteReader();
                    DataSet set = new DataSet();
                    using (reader)
                    {
                        set.Load(reader, LoadOption.OverwriteChanges, new string[1]);
                    }
                    ORMHelper.DataSetDistinct(set, Top);

                    if(set.Tables[0] != null  && set.Tables[0].Rows != null)
                    {
                        return set.Tables[0].Rows.Count;
                    }
                    else
                    {
                        return 0;
                    }

                }
                else
                {
                    // The driver's alias delimiter and the fixed alias ORMSUBQUERYFORCOUNT name
                    // the derived table, giving text of the form select count(*) from (inner
                    // select) delimiter ORMSUBQUERYFORCOUNT.
                    command.CommandText = string.Format("select count(*) from ({0}) {1} {2}", sqlForCount, driver.AliasTableDelimiter, "ORMSUBQUERYFORCOUNT");

                    ApplyValuesToCommand(command, driver);

                    object result = command.ExecuteScalar();

                    // A null or DBNull scalar counts as zero; any other value is converted to
                    // long.
                    if (result == null || result == DBNull.Value)
                    {
                        return 0;
                    }
                    else
                    {
                        return (long)Convert.ChangeType(result, typeof(long));
                    }
                }
            }
        }

        /// <summary>
        /// Uses the process-wide DynamicORM.DatabaseDriver.
        /// </summary>
        public string GetSql()
        {
            return GetSql(DynamicORM.DatabaseDriver);

        }

        public string GetSql(IORMDatabaseInterface driver)
        {
            // The where string stays empty when there are no conditions, so the driver gets no "
            // where " keyword.
            string whereString = "";
            if (whereConditions.WhereConditions.Count != 0)
            {
                whereString = " where " + whereConditions.GetWhereString(driver, sequence);
            }

            List<string> fieldList = new List<string>();

            // An all-fields table contributes alias.* instead of listing its columns; otherwise
            // only fields with InResultSet set are emitted, through addField.
            if (primaryTable.AllFields)
            {
                fieldList.Add(driver.GetSafeTableName(primaryTable.AliasName, primaryTable.IsQuoted) + ".*");
            }
            else {
                foreach (FieldDefinition fd in primaryTable.Fields)
                {
                    if (fd.InResultSet)
                    {
                        addField(fieldList, primaryTable, fd, driver);
                    }
                }
            }
            // Each join target follows the same rule as the primary table, in join order, so
            // result columns appear primary table first and then per join.
            foreach (JoinDefinition joinDef in JoinList)
            {
                if (joinDef.ToJoinTableSource.AllFields)
                {
                    fieldList.Add(driver.GetSafeTableName(joinDef.ToJoinTableSource.AliasName, joinDef.ToJoinTableSource.IsQuoted) + ".*");
                }
                else
                {
                    foreach (FieldDefinition fd in joinDef.ToJoinTableSource.Fields)
                    {
                        if (fd.InResultSet)
                        {
                            addField(fieldList, joinDef.ToJoinTableSource, fd, driver);
                        }
                    }
                }
            }
            // Distinct goes in as the literal " distinct " with surrounding spaces; Top and the
            // ORDER BY, GROUP BY and FOR UPDATE parts are passed for the driver to place in its
            // own syntax.
            SelectStatementDefinition def = new SelectStatementDefinition()
            {
                Fields = fieldList.ToArray(),
                TableSource = GetTableSource(driver),
                Distinct = Distinct ? " distinct " : string.Empty,
                Top = this.Top,
                Where = whereString,
                OrderBy = CreateOrderByClause(driver),
                GroupBy = CreateGroupByClause(driver),
                ForUpdate = ForUpdate,
            };

            return driver.GetSelectStatement(def);
        }

        /// <summary>
        /// Produces the same select as GetSql but without ORDER BY and FOR UPDATE, while keeping
        /// Distinct, Top, WHERE and GROUP BY, so the count follows the grouped and limited row set
        /// as the driver renders it.
        /// </summary>
        private string GetSqlForCount(IORMDatabaseInterface driver)
        {
            string whereString = "";
            if (whereConditions.WhereConditions.Count != 0)
            {
                whereString = " where " + whereConditions.GetWhereString(driver, sequence);
            }

            List<string> fieldList = new List<string>();

            if (primaryTable.AllFields)
            {
                fieldList.Add(driver.GetSafeTableName(primaryTable.AliasName, primaryTable.IsQuoted) + ".*");
            }
            else
            {
                foreach (FieldDefinition fd in primaryTable.Fields)
                {
                    if (fd.InResultSet)
                    {
                        addField(fieldList, primaryTable, fd, driver);
                    }
                }
            }
            foreach (JoinDefinition joinDef in JoinList)
            {
                if (joinDef.ToJoinTableSource.AllFields)
                {
                    fieldList.Add(driver.GetSafeTableName(joinDef.ToJoinTableSource.AliasName, joinDef.ToJoinTableSource.IsQuoted) + ".*");
                }
                else
                {
                    foreach (FieldDefinition fd in joinDef.ToJoinTableSource.Fields)
                    {
                        if (fd.InResultSet)
                        {
                            addField(fieldList, joinDef.ToJoinTableSource, fd, driver);
                        }
                    }
                }
            }
            if (fieldList.Count == 0)                // At least one field needs to be present for the query to be valid.
            {
                // The fallback uses the primary table's alias with .*, even when the columns that
                // are missing belong to join tables.
                fieldList.Add(driver.GetSafeTableName(primaryTable.AliasName, primaryTable.IsQuoted) + ".*");
            }
          
            SelectStatementDefinition def = new SelectStatementDefinition()
            {
                Fields = fieldList.ToArray(),
                TableSource = GetTableSource(driver),
                Distinct = Distinct ? " distinct " : string.Empty,
                Top = this.Top,
                Where = whereString,
                GroupBy = CreateGroupByClause(driver),
            };

            return driver.GetSelectStatement(def);
        }

        /// <summary>
        /// if greater than -1 -> this limits the number of the rows returned to the value in the results
        /// </summary>
        public int MaxResultSetSize
        {
            get { return maxResultSetSize; }
            // Any negative value clears Top to null, and a value of zero or more becomes Top, so
            // MaxResultSetSize = 0 gives Top = 0.
            set
            {
                maxResultSetSize = value;
                if (maxResultSetSize < 0)
                {
                    top = null;
                }
                else
                {
                    top = maxResultSetSize;
                }
            }
        }

        /// <summary>
        /// Describes one table source for the statement: a named table with optional schema and
        /// alias, or, when IsSubQuery is set, SQL text in TableName that is wrapped in parentheses.
        /// </summary>
        [Serializable]
        public class TableDefinition : IValidationSource
        {
            private string tableName;
            private string aliasName;
            private string schemaName;
            private bool allFields;
            /// <summary>
            /// When true, TableName holds SQL text; the FROM and JOIN builders skip schema
            /// handling, name cleaning and table hints for it.
            /// </summary>
            private bool isSubQuery;

            /// <summary>
            /// The field collection is created with this table as owner, so every field added to
            /// Fields gets its TableDef set to this table.
            /// </summary>
            public TableDefinition()
            {
                fields = new FieldDefinitionCollection(this);
            }

            public TableDefinition(string tableName) : this()
            {
                this.tableName = tableName;
            }

            public TableDefinition(string tableName, string aliasName) : this()
            {
                this.tableName = tableName;
                this.aliasName = aliasName;
            }
            private readonly FieldDefinitionCollection fields;

            /// <summary>
            /// For each field, the alias is tested before the field name, and the first field
            /// matching either is returned. Because Alias falls back to FieldName, an unaliased
            /// field matches by its name in the first test; an unaliased expression field has a
            /// quoted alias and matches through the FieldName test.
            /// </summary>
            public FieldDefinition GetField(string fieldName)
            {
                foreach (FieldDefinition currentField in Fields)
                {
                    if (!string.IsNullOrEmpty(currentField.Alias) && currentField.Alias == fieldName)
                    {
                        return currentField;
                    }
                    else if (currentField.FieldName == fieldName)
                    {
                        return currentField;
                    }
                }
                return null;
            }

            public bool ContainsField(string fieldName)
            {
                return GetField(fieldName) != null;
            }

            public string TableName
            {
                get { return tableName; }
                set { tableName = value; }
            }

            public string SchemaName
            {
                get { return schemaName; }
                set { schemaName = value; }
            }

            public bool IsQuoted { get; set; }

            /// <summary>
            /// True only while the flag is set and the table has no fields, so adding any field
            /// switches SQL generation from alias.* to the explicit column list.
            /// </summary>
            public bool AllFields
            {
                get { return fields.Count == 0 && allFields; }
                set { allFields = value; }
            }
            public string AliasName
            {
                // Falls back to the table name when no alias is set, so comparisons of TableName
                // with AliasName elsewhere detect whether an alias must be written.
                get { return string.IsNullOrEmpty(aliasName) ? tableName : aliasName; }
                set { aliasName = value; }
            }

            public string SafeAliasName
            {
                // Always cleans the name with the global driver and isQuoted false, independent of
                // any driver passed to GetSql or IsQuoted.
                get { return DynamicORM.DatabaseDriver.GetSafeTableName(AliasName,false); }
            }

            public bool IsSubQuery
            {
                get { return isSubQuery; }
                set { isSubQuery = value; }
            }

            public FieldDefinitionCollection Fields
            {
                get { return fields; }
            }

            /// <summary>
            /// Lists the Alias of each InResultSet field, so unaliased fields appear under their
            /// field name and unaliased expressions under the quoted form.
            /// </summary>
            public List<string> ResultSetFields
            {
                get
                {
                    List<string> result = new List<string>();
                    foreach (FieldDefinition fd in Fields)
                    {
                        if (fd.InResultSet)
                        {
                            result.Add(fd.Alias);

                        }


                    }
                    return result;
                }
            }
            /// <summary>
            /// Emitted only when the driver supports table hints, and only for tables that are not
            /// subqueries.
            /// </summary>
            public string[] TableHints { get; set; }

            public ValidationIssue[] GetValidationIssues()
            {
                List<ValidationIssue> issues = new List<ValidationIssue>();

                // Because the AllFields getter already requires an empty field list, this reports
                // a table that has no fields and does not have the all-fields flag set.
                if (Fields.Count == 0 && !AllFields)
                {
                    issues.Add(new ValidationIssue("no fields specified in table " + tableName));
                }

                if (string.IsNullOrEmpty(tableName))
                {
                    issues.Add(new ValidationIssue("table name cannot be null"));
                }

                foreach (FieldDefinition fd in fields)
                {
                    if (ValidationEngine.IsValid(fd) == false)
                    {
                        issues.Add(new ValidationIssue(this, "field not valid: " + fd.FieldName));
                    }
                }

                return issues.ToArray();
            }
        }

        /// <summary>
        /// Describes one column or expression to select: a plain field is qualified with its table
        /// alias, while an expression field is written as raw ExpressionValue text or as a cleaned
        /// function-style FieldName.
        /// </summary>
        [Serializable]
        public class FieldDefinition : IValidationSource
        {
            private string fieldName;
            private string alias;
            private bool inResultSet;
            private bool isExpression = false;
            private bool isPrimaryKey = false;
            private string expressionValue;
            private TableDefinition tableDef;
            public bool IsPrimaryKey { get => isPrimaryKey; set => isPrimaryKey = value; }

            /// <summary>
            /// The parameterless constructor leaves InResultSet false, whereas the constructors
            /// without an explicit flag set it true, so a default-constructed field is not selected
            /// until the flag is set.
            /// </summary>
            public FieldDefinition()
            {
            }

            public FieldDefinition(string fieldName)
            {
                this.fieldName = fieldName;
                inResultSet = true;
            }

            public FieldDefinition(string fieldName, bool inResultSet)
            {
                this.fieldName = fieldName;
                this.inResultSet = inResultSet;
            }

            public FieldDefinition(string fieldName, string alias)
            {
                this.fieldName = fieldName;
                this.alias = alias;
                inResultSet = true;
            }

            public FieldDefinition(string fieldName, string alias, bool inResultSet)
            {
                this.fieldName = fieldName;
                this.alias = alias;
                this.inResultSet = inResultSet;
            }

            public string FieldName
            {
                get { return fieldName; }
                set { fieldName = value; }
            }

            public string Alias
            {
                // With no alias set, a plain field returns its field name, while an expression
                // field returns the field name wrapped in single quotes; for example, FieldName
                // price gives price, or 'price' when IsExpression is true.
                get { return  string.IsNullOrEmpty(alias) ? isExpression ? $"'{fieldName}'" : fieldName : alias; }
                set { alias = value; }
            }

            public bool InResultSet
            {
                get { return inResultSet; }
                set { inResultSet = value; }
            }

            public bool IsExpression
            {
                get { return isExpression; }
                set { isExpression = value; }
            }

            public string ExpressionValue
            {
                // Returns empty unless IsExpression is true, even when a value has been stored, so
                // addField treats a non-expression field's stored text as absent.
                get { return IsExpression ? expressionValue : string.Empty; }
                set { expressionValue = value; }
            }

            /// <summary>
            /// Set automatically by the owning FieldDefinitionCollection when the field is inserted
            /// or replaced while OverwriteOwner is true.
            /// </summary>
            public TableDefinition TableDef
            {
                get { return tableDef; }
                set { tableDef = value; }
            }

            /// <summary>
            /// Defaults to true. For an expression field without ExpressionValue, true sends
            /// FieldName through GetSafeExpressionField, which cleans the parts inside function
            /// calls and dotted names; false cleans the whole text as one field name.
            /// </summary>
            private bool cleanFieldName = true;
            public bool CleanFieldNameForCrossDB { get => cleanFieldName; set => cleanFieldName = value; }
            public bool IsQuoted { get; set; }

            public ValidationIssue[] GetValidationIssues()
            {
                List<ValidationIssue> issues = new List<ValidationIssue>();

                if (string.IsNullOrEmpty(fieldName))
                {
                    issues.Add(new ValidationIssue(this, "field name cannot be null"));
                }

                return issues.ToArray();
            }
        }


        /// <summary>
        /// Describes one join: the join kind, the target table source and the where set rendered as
        /// its on-clause.
        /// </summary>
        [Serializable]
        public class JoinDefinition : IValidationSource
        {
            private JoinType type;
            private TableDefinition toJoinTableSource;
            /// <summary>
            /// Starts as an empty AndWhereSet so joins built with the parameterless constructor
            /// have a non-null expression to add conditions to.
            /// </summary>
            private AbstractWhereSet joinFieldExpression = new AndWhereSet();

            public JoinDefinition()
            {
            }

            public JoinDefinition(JoinType type, TableDefinition toJoinTableSource, AbstractWhereSet joinFieldExpression)
            {
                this.type = type;
                this.toJoinTableSource = toJoinTableSource;
                this.joinFieldExpression = joinFieldExpression;
            }

            public JoinType Type
            {
                get { return type; }
                set { type = value; }
            }

            public TableDefinition ToJoinTableSource
            {
                get { return toJoinTableSource; }
                set { toJoinTableSource = value; }
            }

            public AbstractWhereSet JoinFieldExpression
            {
                get { return joinFieldExpression; }
                set { joinFieldExpression = value; }
            }

            /// <summary>
            /// Any value outside the three known kinds falls back to an inner join.
            /// </summary>
            private string GetJoinType()
            {
                string joinType = string.Empty;
                switch (type)
                {
                    case JoinType.LeftJoin:
                        joinType = " left join ";
                        break;
                    case JoinType.InnerJoin:
                        joinType = " inner join ";
                        break;
                    case JoinType.RightJoin:
                        joinType = " right join ";
                        break;
                    default:
                        joinType = " inner join ";
                        break;
                }
                return joinType;
            }

            /// <summary>
            /// Renders text of the form " left join schema.table delimiter alias with (hints) on
            /// (conditions) ". A subquery target is parenthesised, gets no schema cleaning and no
            /// hints, and the on-clause is rendered with the shared sequence.
            /// </summary>
            public string GetExpression(IORMDatabaseInterface driver, bool noLoock, ORMCommandSequence sequence)
            {
                StringBuilder result = new StringBuilder();

                result.Append(GetJoinType());
                string tempName = toJoinTableSource.TableName;

                if (!toJoinTableSource.IsSubQuery)
                {
                    // With a schema, both parts are cleaned separately and joined by a dot; the
                    // schema is never quoted, while the table name follows the table's IsQuoted.
                    tempName = string.IsNullOrEmpty(toJoinTableSource.SchemaName) ? driver.GetSafeTableName(toJoinTableSource.TableName, toJoinTableSource.IsQuoted) : string.Format("{0}.{1}", driver.GetSafeTableName(toJoinTableSource.SchemaName, false), driver.GetSafeTableName(toJoinTableSource.TableName, toJoinTableSource.IsQuoted));
                }
                else
                {
                    tempName = string.Format("({0})", tempName);
                }

                // The alias is written only when it differs from the table name. AliasName falls
                // back to TableName, so unaliased tables get no alias text, while a subquery's SQL
                // text almost always differs from its alias.
                if (!toJoinTableSource.TableName.Equals(toJoinTableSource.AliasName))
                {
                    tempName += string.Format(" {0} {1} ", driver.AliasTableDelimiter, driver.GetSafeTableName(toJoinTableSource.AliasName, toJoinTableSource.IsQuoted));
                }
                if (!toJoinTableSource.IsSubQuery)
                {
                    tempName += GetTableHints(toJoinTableSource, driver, noLoock);
                }
                result.Append(tempName);

                // cook join expression
                result.Append(" on (");
                result.Append(joinFieldExpression.GetWhereString(driver, sequence));
                result.Append(") ");

                return result.ToString();
            }

            public ValidationIssue[] GetValidationIssues()
            {
                List<ValidationIssue> issues = new List<ValidationIssue>();

                if (ToJoinTableSource == null)
                {
                    issues.Add(new ValidationIssue(this, "join table not specified"));
                }
                else if (ValidationEngine.IsValid(ToJoinTableSource) == false)
                {
                    issues.Add(new ValidationIssue(this, "join table not valid: " + ToJoinTableSource.TableName));
                }

                // A join with no on-clause conditions is reported as invalid, and the message
                // concatenates the target table name directly after the text.
                if (JoinFieldExpression.WhereConditions.Count == 0)
                {
                    issues.Add(new ValidationIssue(this, "no join fields specified" + ToJoinTableSource.TableName));
                }

                return issues.ToArray();
            }
        }

        /// <summary>
        /// Join order here is the order of JOIN clauses in the SQL, of the join columns in the
        /// select list, and of value binding in ApplyValuesToCommand.
        /// </summary>
        private List<JoinDefinition> joinList = new List<JoinDefinition>();

        [Serializable]
        public enum JoinType
        {
            InnerJoin = 0, LeftJoin = 1, RightJoin = 2
        }

        public List<JoinDefinition> JoinList
        {
            get { return joinList; }
        }

        /// <summary>
        /// A Collection of fields that, while OverwriteOwner is true, sets each inserted or
        /// replaced field's TableDef to Owner, and offers lookup by alias.
        /// </summary>
        [Serializable]
        public class FieldDefinitionCollection : System.Collections.ObjectModel.Collection<FieldDefinition>
        {
            public FieldDefinitionCollection(TableDefinition owner)
            {
                this.owner = owner;
            }

            /// <summary>
            /// Leaves the owner null while OverwriteOwner stays true, so fields added to such a
            /// collection get their TableDef set to null.
            /// </summary>
            public FieldDefinitionCollection()
            {
            }

            public FieldDefinitionCollection(bool overwriteOwner)
            {
                this.overwriteOwner = overwriteOwner;
            }

            /// <summary>
            /// Collection&lt;T&gt; wraps the given list rather than copying it, and the fields
            /// already in it keep whatever TableDef they had, since only later inserts go through
            /// InsertItem.
            /// </summary>
            public FieldDefinitionCollection(IList<FieldDefinition> collection) : base(collection)
            {
            }
            private TableDefinition owner;
            private bool overwriteOwner = true;

            public TableDefinition Owner
            {
                get { return owner; }
                set { owner = value; }
            }
            public bool OverwriteOwner
            {
                get { return overwriteOwner; }
                set { overwriteOwner = value; }
            }

            #region Some usefullness
            /// <summary>
            /// Add routes through InsertItem, which applies the same owner stamping as this loop.
            /// </summary>
            public void AddRange(IEnumerable<FieldDefinition> collection)
            {
                foreach (FieldDefinition fd in collection)
                {
                    if (overwriteOwner)
                    {
                        fd.TableDef = owner;
                    }
                    Add(fd);
                }

            }
            #endregion

            #region Modify insert and set
            /// <summary>
            /// Collection&lt;T&gt;.Add and Insert both call this override, so every insertion path
            /// stamps the owner when OverwriteOwner is true.
            /// </summary>
            protected override void InsertItem(int index, FieldDefinition item)
            {
                if (overwriteOwner)
                {
                    item.TableDef = Owner;
                }
                base.InsertItem(index, item);
            }

            /// <summary>
            /// Replacing a field through the indexer stamps the owner onto the new field as well.
            /// </summary>
            protected override void SetItem(int index, FieldDefinition item)
            {
                if (overwriteOwner)
                {
                    item.TableDef = Owner;
                }
                base.SetItem(index, item);
            }
            #endregion

            /// <summary>
            /// Matches on Alias, which falls back to the field name, or to the quoted name for
            /// unaliased expression fields.
            /// </summary>
            public bool AliasExists(string fName)
            {
                return FindByName(fName) != null;
            }

            public FieldDefinition FindByName(string fName)
            {
                return Find(new FindFieldByName(fName).Find);
            }

            /// <summary>
            /// Wraps the searched name so an instance method can serve as the Predicate; the
            /// comparison is a plain string Equals, so it is case-sensitive.
            /// </summary>
            internal class FindFieldByName
            {
                public FindFieldByName(string name)
                {
                    this.name = name;
                }
                readonly string name;

                internal bool Find(FieldDefinition field)
                {
                    return name.Equals(field.Alias);
                }
            }
            /// <summary>
            /// Walks the fields in order and returns the first one the predicate accepts, or null
            /// when none does.
            /// </summary>
            public FieldDefinition Find(Predicate<FieldDefinition> much)
            {
                foreach (FieldDefinition fd in this)
                {
                    if (much(fd))
                    {
                        return fd;
                    }
                }

                return null;
            }

            /// <summary>
            /// Copies the current items into a new array, so later changes to the collection do not
            /// show in the returned array.
            /// </summary>
            public FieldDefinition[] ToArray()
            {
                FieldDefinition[] result = new FieldDefinition[Count];
                this.CopyTo(result, 0);
                return result;
            }
        }


        /// <summary>
        /// Adds " nolock " when the driver supports read-uncommitted and noLock is true, then the
        /// table's own hints when the driver supports table hints. For example, with both
        /// supported, noLock true and hints ["h1"], the result is " with ( nolock ,h1)". Without
        /// table-hint support nothing is emitted, including nolock.
        /// </summary>
        private static string GetTableHints(TableDefinition table, IORMDatabaseInterface driver, bool noLock)
        {
            List<string> tableHints = new List<string>();

            if (driver.DoesSupportReadUncommited & noLock)
            {
                tableHints.Add(" nolock ");
            }
            if (driver.DoesSupportTableHint)
            {
                if (table.TableHints.IsNotEmpty())
                {
                    tableHints.AddRange(table.TableHints);
                }
            }

            return driver.DoesSupportTableHint && tableHints.Any() ? string.Format(" with ({0})", string.Join(",", tableHints)) : "";
        }

        /// <summary>
        /// Renders the primary table with schema, alias and hints in the same way as
        /// JoinDefinition.GetExpression, then appends each non-null join's expression followed by a
        /// space, in join order.
        /// </summary>
        private string GetTableSource(IORMDatabaseInterface driver)
        {
            StringBuilder tableSource = new StringBuilder();
            // Subqueries keep their raw SQL text here and are only wrapped in parentheses below.
            var tName = this.primaryTable.TableName;
            if(!primaryTable.IsSubQuery)
            {
                // With a schema name set, the schema and the table name are both cleaned, as for a
                // join table with a schema.
                tName = string.IsNullOrEmpty(
                this.primaryTable.SchemaName)
                ? driver.GetSafeTableName(this.primaryTable.TableName,primaryTable.IsQuoted )
                : string.Format("{0}.{1}", driver.GetSafeTableName(this.primaryTable.SchemaName, false), driver.GetSafeTableName(this.primaryTable.TableName, primaryTable.IsQuoted));
            }
            else
            {
                tName = string.Format("({0})", tName);
            }

            if (!primaryTable.TableName.Equals(primaryTable.AliasName))
            {
                tName += string.Format(" {0} {1} ", driver.AliasTableDelimiter, driver.GetSafeTableName(this.primaryTable.AliasName,primaryTable.IsQuoted));
            }
            if (!primaryTable.IsSubQuery)              // If it's not a subquery we do the table hints, otherwise we skip it, since there's no table alias and nothing it would apply to.
            {
                tName += GetTableHints(primaryTable, driver, NoLock);
            }
            tableSource.Append(tName);

            if (joinList.Count > 0)
            {
                foreach (JoinDefinition currentJoinDef in joinList)
                {
                    if (currentJoinDef != null)
                    {
                        // The statement's NoLock is passed to every join, so the nolock hint
                        // applies to all joined tables or to none.
                        tableSource.Append(currentJoinDef.GetExpression(driver, NoLock, sequence)).Append(" ");
                    }
                }
            }

            return tableSource.ToString();
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();

            if (primaryTable == null)
            {
                issues.Add(new ValidationIssue(this, "primary table not specified"));
            }
            else if (ValidationEngine.IsValid(primaryTable) == false)
            {
                issues.Add(new ValidationIssue(this, "primary table not valid: " + primaryTable.TableName));
            }

            foreach (JoinDefinition currentJoinDef in JoinList)
            {
                if (ValidationEngine.IsValid(currentJoinDef) == false)
                {
                    issues.Add(new ValidationIssue(this, "join not valid"));
                }
            }
            if(GroupBy != null)
            {
                // Each group-by entry is checked with ContainsField on the primary table only,
                // which matches a field alias or field name; expressions or join-table columns are
                // reported as issues.
                foreach(var ug in GroupBy )
                {
                    if(!PrimaryTable.ContainsField(ug))
                    {
                        issues.Add(new ValidationIssue(this, "Group by clause contains field not from Primary table: " + ug));
                    }
                }
            }


            return issues.ToArray();
        }

        private string CreateOrderByClause(IORMDatabaseInterface driver)
        {
            // Returns empty only when both OrderBy and OrderByFields are empty or null; either one
            // alone is enough to produce a clause.
            if (OrderBy == null || OrderBy.Count == 0)
            {
                if (OrderByFields == null || OrderByFields.Length == 0)
                {
                    return string.Empty;
                }
            }

            String orderByClause = String.Empty;
            List<String> currentOrderByParts = new List<string>();

            string[] orderByMembers;

            if (OrderByFields == null)
            {
                orderByMembers = OrderBy.Keys.ToArray();
            }
            else
            {
                // OrderByFields keep their given order, and dictionary keys not listed there
                // follow. For example, OrderByFields ["a"] with OrderBy {a: Descending, c:
                // Ascending} gives members a then c, rendered as "Order by  a DESC  , c ASC ".
                orderByMembers = OrderByFields.Concat(OrderBy.Keys.Except(OrderByFields)).ToArray();
            }

            foreach (var field in orderByMembers)
            {
                // Quoting comes from the first field in AllFields whose FieldName equals the text;
                // aliases, qualified names like t.col and expressions find no definition and are
                // cleaned unquoted.
                var fieldDef = AllFields.FirstOrDefault(f => f.FieldName == field);

                var realField = GetSafeExpressionField(field, fieldDef != null && fieldDef.IsQuoted, driver);

                // A member listed in OrderByFields but no longer in the dictionary sorts
                // ascending.
                ORMResultOrder currentOrder = OrderBy.ContainsKey(field) ? OrderBy[field] : ORMResultOrder.Ascending;
                currentOrderByParts.Add(
                    currentOrder == ORMResultOrder.Descending
                    ? string.Format(" {0} DESC ", realField)
                    : string.Format(" {0} ASC ", realField));
            }

            if (currentOrderByParts.Count > 0)
            {
                orderByClause = "Order by " + string.Join(" ,", currentOrderByParts.ToArray());
            }
            return orderByClause;
        }

        private string CreateGroupByClause(IORMDatabaseInterface driver)
        {
            if (GroupBy == null || !GroupBy.Any())
            {
                return string.Empty;
            }

            // Each entry is cleaned through GetSafeExpressionField using the quoting of a matching
            // field definition, and entries are joined with ", ", so ["a","b"] gives "Group by "
            // then the cleaned a, ", " and the cleaned b.
            return $"Group by {string.Join(", ", GroupBy.Select(g => {
                var fieldDef = AllFields.FirstOrDefault(f => f.FieldName == g);

                return GetSafeExpressionField(g, fieldDef != null && fieldDef?.IsQuoted == true, driver);
            }).ToArray())}";
        }

        /// <summary>
        /// Appends one select-list item. An expression with ExpressionValue is written as that text
        /// plus its alias without driver cleaning; an expression without it is cleaned by
        /// GetSafeExpressionField or GetSafeFieldName depending on CleanFieldNameForCrossDB; a
        /// plain field is qualified with the table alias and aliased.
        /// </summary>
        private void addField(List<string> fields, TableDefinition td, FieldDefinition fd, IORMDatabaseInterface driver)
        {
            if (fd.IsExpression)
            {
                if(!string.IsNullOrEmpty(fd.ExpressionValue))
                {
                    fields.Add(fd.ExpressionValue + " as " + (string.IsNullOrEmpty(fd.Alias) ? fd.FieldName : fd.Alias));
                }
                else
                {
                    if (fd.CleanFieldNameForCrossDB)
                    {
                        fields.Add(GetSafeExpressionField(fd.FieldName, fd.IsQuoted, driver) + " as " + driver.GetSafeFieldName(fd.Alias, fd.IsQuoted));
                    }
                    else
                    {
                        fields.Add(driver.GetSafeFieldName(fd.FieldName, fd.IsQuoted) + " as " + driver.GetSafeFieldName(fd.Alias, fd.IsQuoted));
                    }
                }
            }
            else
            {
                // The table alias and field name are cleaned together, each with its own IsQuoted
                // flag, then aliased by the field's Alias.
                fields.Add(driver.GetSafeFieldName(td.AliasName, fd.FieldName, td.IsQuoted ,fd.IsQuoted) + " as " + driver.GetSafeFieldName(fd.Alias, fd.IsQuoted));
            }
        }

        /// <summary>
        /// Recursively cleans names inside an expression. For "MIN(price)", the text between the
        /// first "(" and the last ")" is cleaned, giving "MIN(" + clean("price") + ")". For
        /// "COUNT(distinct t.x)", the start moves to the space after distinct, so "COUNT(distinct "
        /// is kept as is and "t.x" goes through the dot branch.
        /// </summary>
        private string GetSafeExpressionField(string fieldName, bool isQuoted, IORMDatabaseInterface driver)
        {
            if (fieldName.Contains('('))
            {
                int startPos = fieldName.IndexOf('(');
                int endPos = fieldName.LastIndexOf(')');

                // Covers scenario where the field is wrapped in a function - Does not support recursive functions
                // For example MIN(price) would only CleanSafe the price values

                // Covers scenario where attribute update uses DISTINCT field names - supports recursive function then

                if (fieldName.Length > startPos + 1 && fieldName.Substring(startPos + 1).TrimStart(' ').ToLower().StartsWith("distinct "))
                {
                    startPos = fieldName.IndexOf(' ', startPos);
                }

                // The prefix runs through the opening parenthesis, or through the space after
                // distinct, and the suffix starts at the last closing parenthesis, so a nested
                // call like ROUND(MIN(p)) reaches the inner name through further recursion.
                return fieldName.Substring(0, startPos + 1) + GetSafeExpressionField(fieldName.Substring(startPos + 1, endPos - startPos - 1), isQuoted, driver) + fieldName.Substring(endPos, fieldName.Length - endPos);
            }
            else if (fieldName.Contains('.'))
            {
                // Each dot-separated part, such as schema, table and column, is cleaned on its own
                // with the same quoting and rejoined with dots.
                string[] fields = fieldName.Split('.');
                if (fields.Length != 0)
                {
                    return string.Join(".", fields.Select(f => GetSafeExpressionField(f, isQuoted, driver)).ToArray());
                }
            }

            // Text with no parenthesis or dot, including each piece reached by recursion, is
            // cleaned as a single field name.
            return driver.GetSafeFieldName(fieldName, isQuoted);
        }
    }
}
