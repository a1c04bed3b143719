/*
 * Describes a SELECT over one table (fields, where sets, ordering, distinct, top, lock and table
 * hints) and runs it as a reader, a filled DataSet or a row count. GetSql packs these into a
 * SelectStatementDefinition and lets the driver produce the dialect-specific text. Each where set
 * contributes text through ORMHelper.GetWhereString and binds its values onto the command through
 * ApplyValuesToCommand, and both calls receive the same ORMCommandSequence. When Distinct is set
 * but the driver cannot express it, rows are loaded into a DataSet and deduplicated in memory by
 * ORMHelper.DataSetDistinct, with Top passed along. Top and MaxResultSetSize are kept in step,
 * with -1 standing for no Top.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Profiler;

namespace TorveNor.Data.ORMapper
{
    [Serializable]
    [DataContract]
    public class SimpleSelectStatement : ReturnSetSQLStatement, IStatementHasParameters
    {

        #region Properties

        [DataMember]
        public bool Distinct
        {
            get => this.distinct;
            set => this.distinct = value;
        }

        [DataMember]
        public bool NoLock
        {
            get => this.noLock;
            set => this.noLock = value;
        }

        /// <summary>
        /// A negative value throws. Setting Top also sets maxResultSetSize: null gives -1 and 10
        /// gives 10.
        /// </summary>
        [DataMember]
        public int? Top
        {
            get => this.top;
            set
            {
                if (value.HasValue && value.Value < 0)
                    throw new InvalidOperationException("Top clause can be less that zero.");

                this.top = value;

                if (this.top == null)
                    this.maxResultSetSize = -1;
                else
                    this.maxResultSetSize = this.top.Value;
            }
        }

        protected string tableName;
        protected string schemaName;

        [DataMember]
        public List<string> Fields
        {
            get => this.fields;
            set => this.fields = value;
        }

        [DataMember]
        public List<AbstractWhereSet> WhereSets
        {
            get => this.whereSets;
            set => this.whereSets = value;
        }

        [DataMember]
        public string TableName
        {
            get => this.tableName;
            set => this.tableName = value;
        }

        [DataMember]
        public string SchemaName
        {
            get => this.schemaName;
            set => this.schemaName = value;
        }

        /// <summary>
        /// Emitted inside the "with (...)" clause only when the driver supports table hints.
        /// </summary>
        [DataMember]
        public string[] TableHints { get; set; }

        /// <summary>
        /// The schema is never quoted, while the table follows IsTableNameQuoted. With no schema,
        /// only the safe table name is returned; with schema "s", the result is the safe "s", a
        /// dot, then the safe table name.
        /// </summary>
        private string FullTableName(IORMDatabaseInterface driver)
        {
            if (string.IsNullOrEmpty(this.SchemaName))
                return driver.GetSafeTableName(this.TableName, this.IsTableNameQuoted);
            return $"{driver.GetSafeTableName(this.SchemaName, false)}.{driver.GetSafeTableName(this.TableName, this.IsTableNameQuoted)}";
        }

        public virtual long GetQueryCount(IDbConnection conn, IORMDatabaseInterface driver)
        {
            return GetQueryCount(conn, null, driver);
        }

        [DataMember]
        public List<ORMOrderBy> OrderBy
        {
            get => this.orderBy;
            set => this.orderBy = value;
        }

        /// <summary>
        /// Negative values clear Top, and zero or more become Top. Setting -5 leaves
        /// MaxResultSetSize at -5 and Top null, while setting Top to null stores -1.
        /// </summary>
        [DataMember]
        public int MaxResultSetSize
        {
            get => this.maxResultSetSize;
            set
            {
                this.maxResultSetSize = value;

                if (this.maxResultSetSize < 0)
                    this.top = null;
                else
                    this.top = this.maxResultSetSize;
            }
        }

        [DataMember]
        public ORMCommandSequence Sequence
        {
            // The getter recreates the sequence when it has been set to null, so it never returns
            // null.
            get
            {
                if (this.sequence == null)
                {
                    this.sequence = new ORMCommandSequence();
                }
                return this.sequence;
            }
            set => this.sequence = value;
        }

        /// <summary>
        /// The caller owns the returned reader, while the command itself is disposed when this
        /// method returns.
        /// </summary>
        public virtual IDataReader GetQueryResult(IDbConnection conn, IORMDatabaseInterface driver)
        {
            using (var command = conn.CreateCommand())
            {
                command.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
                command.CommandText = this.GetSql(driver);

                // Null entries in the where-set list are skipped.
                foreach (var set in this.whereSets)
                {
                    set?.ApplyValuesToCommand(command, driver, this.sequence);
                }

                CheckTypesLogger.LogCheckFieldsTypes(driver, conn.ConnectionString, this);

                if (this.CommandTimeout != null)
                {
                    command.CommandTimeout = this.CommandTimeout.Value;
                }

                var result = command.ExecuteReader();

                // When the driver cannot render DISTINCT, all rows are buffered and deduplicated
                // in memory, with Top passed along. A reader over the resulting table replaces the
                // database reader, which is disposed first.
                if (Distinct && !driver.DoesSupportDistinct)
                {
                    var ds = new DataSet();
                    using (result)
                    {
                        ds.Load(result, LoadOption.OverwriteChanges, new string[1]);
                    }
                    ORMHelper.DataSetDistinct(ds, Top);

                    var dr = ds.Tables[0].CreateDataReader();
                    return dr;
                }

                return result;
            }
        }

        public virtual DataSet FillResult(IDbConnection conn, IORMDatabaseInterface driver)
        {
            var ds = new DataSet { EnforceConstraints = false };
            using (var command = conn.CreateCommand())
            {
                // The connection default is used unless CommandTimeout has a value.
                command.CommandTimeout = CommandTimeout.HasValue ? CommandTimeout.Value : ConnectionUtilities.GetConnectionTimeout();
                command.Connection = conn;
                command.CommandType = System.Data.CommandType.Text;
                command.CommandText = this.GetSql(driver);

                foreach (var set in this.whereSets)
                {
                    set?.ApplyValuesToCommand(command, driver, this.sequence);
                }

                CheckTypesLogger.LogCheckFieldsTypes(driver, conn.ConnectionString, this);

                if (CommandTimeout != null)
                {
                    command.CommandTimeout = CommandTimeout.Value;
                }

                using (ProfilerService.StartProfile(ProfilerType.Database, command.CommandText, "", 0))
                using (var result = command.ExecuteReader())
                {
                    ds.Load(result, LoadOption.OverwriteChanges, new string[1]);
                }

                // This is the in-memory distinct fallback, applied after the full result has been
                // loaded.
                if (Distinct && !driver.DoesSupportDistinct)
                    ORMHelper.DataSetDistinct(ds, Top);

                return ds;
            }
        }

        /// <summary>
        /// Counts rows for the same query without its ORDER BY. The transaction may be null,
        /// meaning the command runs outside one.
        /// </summary>
        public virtual long GetQueryCount(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {
            using (var command = conn.CreateCommand())
            {
                command.CommandTimeout = CommandTimeout.HasValue
                    ? CommandTimeout.Value
                    : ConnectionUtilities.GetConnectionTimeout();
                command.Transaction = tr;

                // GetSqlForCount builds the same statement as GetSql minus ORDER BY, which
                // counting does not need.
                var sql = GetSqlForCount(driver);

                CheckTypesLogger.LogCheckFieldsTypes(driver, conn.ConnectionString, this);

                if (CommandTimeout != null)
                {
                    command.CommandTimeout = CommandTimeout.Value;
                }

                // Without driver DISTINCT support, every matching row is fetched and deduplicated
                // in memory with Top, and the count is the size of the first remaining table.
                if (Distinct && !driver.DoesSupportDistinct)
                {
                    command.CommandText = sql;
                    var r = new DataSet();
                    ApplyValuesToCommand(command, driver);
                    LogConstants.ORM.Debug("running count query : {0}", command.CommandText);
                    using (var result = command.ExecuteReader())
                    {
                        r.Load(result, LoadOption.OverwriteChanges, new string[1]);
                    }
                    ORMHelper.DataSetDistinct(r, Top);
                    return (r.Tables[0] != null) && (r.Tables[0].Rows != null)
                        ? r.Tables[0].Rows.Count
                        : 0;
                }

                // Wraps the query as a derived table. For example, the text becomes "select
                // count(*) from (<select ...>) <driver alias delimiter> ORMSUBQUERYFORCOUNT".
                var countSql = $"select count(*) from ({sql}) {driver.AliasTableDelimiter} {"ORMSUBQUERYFORCOUNT"}";
                command.CommandText = countSql;
                ApplyValuesToCommand(command, driver);
                var countObject = command.ExecuteScalar();
                // A null or DBNull scalar counts as 0; any other value is converted to long.
                var count = (countObject == null) || (countObject == DBNull.Value) ? 0 : 
                     (long)Convert.ChangeType(countObject, typeof(long));

                return count;
            }
        }

        /// <summary>
        /// Binds the values of all non-null where sets onto the command, using the statement's
        /// sequence.
        /// </summary>
        private void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver)
        {
            foreach (var set in whereSets.Where(set => set != null))
            {
                set.ApplyValuesToCommand(command, driver, sequence);
            }
        }

        /// <summary>
        /// Each field is qualified with the full table name and passed unquoted to the driver. For
        /// example, field A descending then B ascending on table T gives "Order by  T.A DESC  , T.B
        /// ASC ". An empty or null list yields an empty string.
        /// </summary>
        private string CreateOrderbyClause(IORMDatabaseInterface driver)
        {
            if (OrderBy == null || OrderBy.Count == 0)
                return String.Empty;

            var ret = string.Empty;

            var orderbyList = new List<string>();

            foreach (var orderByClause in OrderBy)
            {
                var el = $"{this.FullTableName(driver)}.{driver.GetSafeFieldName(orderByClause.FieldName, false)}";
                var type = orderByClause.Order;

                orderbyList.Add(type == ORMResultOrder.Descending
                    ? $" {el} DESC "
                    : $" {el} ASC ");
            }

            if (orderbyList.Count > 0)
                ret = $"Order by {string.Join(" ,", orderbyList.ToArray())}";

            return ret;
        }

        /// <summary>
        /// With NoLock set, a driver supporting both features and TableHints ["index(ix)"], the
        /// result is " with ( nolock ,index(ix))". A driver without table-hint support gets an
        /// empty string, even when NoLock is set.
        /// </summary>
        private string GetTableHints(IORMDatabaseInterface driver)
        {
            var hints = new List<string>();
            if (driver.DoesSupportReadUncommited && NoLock)
                hints.Add(" nolock ");
            if (driver.DoesSupportTableHint && TableHints.IsNotEmpty())
                hints.AddRange(this.TableHints);

            return driver.DoesSupportTableHint && hints.Any()
                ? $" with ({string.Join(",", hints)})"
                : "";
        }

        /// <summary>
        /// Fields are made safe unquoted, the table source carries any hints, and Distinct becomes
        /// the text " distinct " or empty. The driver assembles the final statement from these
        /// parts together with the where and order clauses.
        /// </summary>
        public string GetSql(IORMDatabaseInterface driver)
        {
            var selectStatementDefinetion = new SelectStatementDefinition
                                            {
                                                Fields = this.fields.Select(f => driver.GetSafeFieldName(f, false)).ToArray(),
                                                TableSource = (FullTableName(driver) + GetTableHints(driver)),
                                                Distinct = (this.Distinct ? " distinct " : string.Empty),
                                                Top = this.Top
                                            };
            WhereCondition[] whereSets = this.whereSets.ToArray();
            selectStatementDefinetion.Where =
                ORMHelper.GetWhereString(whereSets, driver, true, this.sequence);

            selectStatementDefinetion.OrderBy = this.CreateOrderbyClause(driver);

            var commandOutputString = driver.GetSelectStatement(selectStatementDefinetion);

            return commandOutputString;
        }

        /// <summary>
        /// Mirrors GetSql but leaves OrderBy unset.
        /// </summary>
        private string GetSqlForCount(IORMDatabaseInterface driver)
        {
            var selectStatementDefinetion = new SelectStatementDefinition
            {
                Fields = this.fields.Select(f => driver.GetSafeFieldName(f, false)).ToArray(),
                TableSource = this.FullTableName(driver) + this.GetTableHints(driver),
                Distinct = this.Distinct ? " distinct " : string.Empty,
                Top = this.Top
            };

            WhereCondition[] whereSets = this.whereSets.ToArray();
            selectStatementDefinetion.Where =
                ORMHelper.GetWhereString(whereSets, driver, true, this.sequence);

            var commandOutputString = driver.GetSelectStatement(selectStatementDefinetion);
            return commandOutputString;
        }

        /// <summary>
        /// Union merges the conditions of all where sets and drops those that compare equal. The
        /// merged list is converted to pairs with no field list.
        /// </summary>
        public DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
        {
            var conditionList = new List<WhereCondition>();

            foreach (var whereSet in this.whereSets)
                conditionList = conditionList.Union(whereSet.WhereConditions).ToList();

            return SqlStatementHelper.ConvertFieldsAndClausesToDataPairs(driver, null, conditionList);
        }

        #endregion

        /// <summary>
        /// -1 means no row limit and matches a null Top.
        /// </summary>
        int maxResultSetSize = -1;

        /// <summary>
        /// Every public constructor chains here, so NoLock always starts from
        /// CompositeSelectStatement.NoLockReadDefault.
        /// </summary>
        private SimpleSelectStatement()
        {
            this.NoLock = CompositeSelectStatement.NoLockReadDefault;
        }

        #region Constructors

        public SimpleSelectStatement(string tableName)
            : this()
        {

            this.tableName = tableName;

        }

        public SimpleSelectStatement(string tableName, string schemaName)
            : this()
        {

            this.tableName = tableName;
            this.schemaName = schemaName;

        }

        /// <summary>
        /// Null or empty arguments leave the lists empty; otherwise items are appended to the lists
        /// created at declaration.
        /// </summary>
        public SimpleSelectStatement(string tableName, AbstractWhereSet[] whereSets, List<string> fields)
            : this(tableName)
        {
            if (whereSets != null && whereSets.Length != 0)
                this.whereSets.AddRange(whereSets);
            if (fields != null && fields.Count > 0)
                this.fields.AddRange(fields);
        }

        /// <summary>
        /// The schema is assigned after the chained constructor has filled the where sets and
        /// fields.
        /// </summary>
        public SimpleSelectStatement(string tableName, string schemaName, AbstractWhereSet[] whereSets, List<string> fields) : this(tableName, whereSets, fields)
        {
            this.schemaName = schemaName;
        }

        #endregion

        #region Members
        /// <summary>
        /// These collections start empty rather than null, so the query methods can iterate them
        /// unless a setter assigns null.
        /// </summary>
        protected List<string> fields = new List<string>();
        protected List<AbstractWhereSet> whereSets = new List<AbstractWhereSet>();
        protected ORMCommandSequence sequence = new ORMCommandSequence();
        private List<ORMOrderBy> orderBy = new List<ORMOrderBy>();
        private bool distinct;
        private bool noLock;
        private int? top;

        /// <summary>
        /// Null means the connection's default timeout is used.
        /// </summary>
        public int? CommandTimeout { get; set; }

        /// <summary>
        /// Controls quoting of the table name only; the schema name is always made safe unquoted.
        /// </summary>
        [DataMember]
        public bool IsTableNameQuoted { get; set; }

        #endregion
    }
}
