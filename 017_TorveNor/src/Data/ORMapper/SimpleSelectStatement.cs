/*
 * Builds a single-table SELECT from a table name and an optional schema, column list, where sets,
 * ordering, DISTINCT, row limit and table hints. It runs the query on an IDbConnection and returns
 * a data reader, a filled DataSet or a row count. GetSql and GetSqlForCount fill a
 * SelectStatementDefinition that the database driver turns into SQL text. The execute methods bind
 * where-set values using the statement's own command sequence, the same object passed when the
 * where text is built. Overloads without a driver use DynamicORM.DatabaseDriver. When DISTINCT is
 * requested but the driver cannot express it, matching rows are loaded and de-duplicated in memory
 * by ORMHelper.DataSetDistinct, which also receives Top.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Xml.Schema;
using System.Xml.Serialization;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using System.ServiceModel;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;


namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// Properties marked DataMember make up the data-contract shape; CommandTimeout has no
    /// DataMember, so data-contract serialization does not carry it.
    /// </summary>
    [Serializable]
    [DataContract]
    public class SimpleSelectStatement : ReturnSetSQLStatement, SqlStatement, IValidationSource, ISequentialSqlStatement, IStatementHasParameters
    {
        protected string tableName;
        /// <summary>
        /// Optional; FullTableName leaves it out when it is null or empty, or when the driver is
        /// PostgreSqlDatabase.
        /// </summary>
        protected string schemaName;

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

        public string GetSql()
        {
            return this.GetSql(DynamicORM.DatabaseDriver);
        }

        /// <summary>
        /// Reports no issues by returning null rather than an empty array, so callers must allow
        /// for null.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            return null;
        }
		private bool distinct;
		[DataMember]
		public bool Distinct
		{
			get { return this.distinct; }
			set { this.distinct = value; }
		}

	    /// <summary>
	    /// Seeded from CompositeSelectStatement.NoLockReadDefault; GetTableHints emits it only when
	    /// the driver supports both read-uncommitted and table hints.
	    /// </summary>
	    private bool noLock;
		[DataMember]
	    public bool NoLock
		{
			get { return this.noLock; }
			set { this.noLock = value; }
		}

	    private int? top;
	    [DataMember]
	    public int? Top
        {
            get { return this.top; }
            // Keeps maxResultSetSize in step: null sets it to -1, and a value n sets it to n, so
            // Top = 10 gives MaxResultSetSize 10; a negative value throws before either field
            // changes.
            set
            {
                if (value.HasValue && value.Value < 0)
                {
                    throw new InvalidOperationException("Top clause can be less that zero.");
                }
                this.top = value;

                if (!top.HasValue)
                {
                    this.maxResultSetSize = -1;
                }
                else
                {
                    this.maxResultSetSize = top.Value;
                }
            }
        }

        /// <summary>
        /// Every public constructor chains here, so each new statement starts with the shared
        /// NoLock default.
        /// </summary>
        private SimpleSelectStatement()
        {
	        this.NoLock = CompositeSelectStatement.NoLockReadDefault;
        }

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
        /// Null or empty arguments leave the empty collections in place; otherwise items are added
        /// to the existing lists, so later changes to the caller's list do not reach the statement.
        /// </summary>
        public SimpleSelectStatement(string tableName, AbstractWhereSet[] whereSets, List<string> fields) : this(tableName)
        {

            if (whereSets != null && whereSets.Length > 0)
            {
                this.whereSets.AddRange(whereSets);
            }
            if (fields != null && fields.Count > 0)
            {
                this.fields.AddRange(fields);
            }
        }

        public SimpleSelectStatement(string tableName, params AbstractWhereSet[] whereSets) : this(tableName, whereSets, null)
        {
        }

        /// <summary>
        /// A null whereSet becomes a one-element array holding null, which GetQueryResult,
        /// FillResult and GetQueryCount skip when binding values.
        /// </summary>
        public SimpleSelectStatement(string tableName, AbstractWhereSet whereSet, List<string> fields) : this(tableName, new AbstractWhereSet[] { whereSet }, fields)
        {
        }

        public SimpleSelectStatement(string tableName, string schemaName, AbstractWhereSet[] whereSets, List<string> fields)
            :this(tableName,whereSets,fields)
        {
            this.schemaName = schemaName;
        }
        [DataMember]
        public string TableName
        {
            get { return this.tableName; }
            set { this.tableName = value; }
        }

        [DataMember]
        public string SchemaName
        {
            get { return this.schemaName; }
            set { this.schemaName = value; }
        }

        protected List<string> fields = new List<string>();
        [DataMember]
        public List<string> Fields
        {
            get { return this.fields; }
            set { this.fields = value; }
        }

        protected List<AbstractWhereSet> whereSets = new List<AbstractWhereSet>();
        [DataMember]
        public List<AbstractWhereSet> WhereSets
        {
            get { return this.whereSets; }
            set { this.whereSets = value; }
        }

        [DataMember]
        public string[] TableHints { get; set; }

        /// <summary>
        /// The schema is never quoted and the table is quoted per IsTableNameQuoted; with schema
        /// "dbo" and table "Orders" the result is the driver's safe "dbo" + "." + its safe
        /// "Orders".
        /// </summary>
        private string FullTableName(IORMDatabaseInterface driver)
        {
            if(String.IsNullOrEmpty(this.SchemaName) || (driver is PostgreSqlDatabase))
                return driver.GetSafeTableName(this.TableName, this.IsTableNameQuoted);

            return driver.GetSafeTableName(this.SchemaName,false) + "." + driver.GetSafeTableName(this.TableName,this.IsTableNameQuoted);
        }

        public virtual long GetQueryCount(IDbConnection conn, IORMDatabaseInterface driver)
        {
            return this.GetQueryCount(conn, null, driver);
        }

        [DataMember]
        public bool IsTableNameQuoted { get; set; }
        private List<ORMOrderBy> orderBy = new List<ORMOrderBy>();

        [DataMember]
        public List<ORMOrderBy> OrderBy
        {
            get { return this.orderBy; }
            set { this.orderBy = value; }
        }

        /// <summary>
        /// -1 means no limit; setting MaxResultSetSize to any negative value clears Top, and 0 or
        /// more becomes Top, so 25 gives Top 25.
        /// </summary>
        private int maxResultSetSize = -1;

        [DataMember]
        public int MaxResultSetSize
        {
            get { return maxResultSetSize; }
            set
            {
                maxResultSetSize = value;

                if( maxResultSetSize < 0 )
                {
                    top = null;
                }
                else
                {
                    top = maxResultSetSize;
                }
            }
        }


        

        protected ORMCommandSequence sequence = new ORMCommandSequence();
        
        [DataMember]
        public ORMCommandSequence Sequence
        {
            // Recreates the sequence when it has been set to null, so this property never returns
            // null.
            get
            {
                if( sequence == null )
                {
                    sequence = new ORMCommandSequence();
                }
                return sequence;
            }
            set
            {
                sequence = value;
            }
        }

        public int? CommandTimeout { get; set; }

        /// <summary>
        /// Builds the SQL, binds every non-null where set, logs field types, then executes; the
        /// returned reader is either the provider's own or one over in-memory rows.
        /// </summary>
        public virtual IDataReader GetQueryResult(IDbConnection conn, IORMDatabaseInterface driver)
        {
            using (var cmd = conn.CreateCommand())
            {
                // Default timeout is set first and replaced further down when CommandTimeout has a
                // value.
                cmd.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();

                cmd.CommandText = this.GetSql(driver);

                foreach (AbstractWhereSet set in this.whereSets)
                {
                    if (set != null)
                    {
                        set.ApplyValuesToCommand(cmd, driver, this.sequence);
                    }
                }

                CheckTypesLogger.LogCheckFieldsTypes(driver, conn.ConnectionString, this);
                

                if (CommandTimeout != null)
                {
                    cmd.CommandTimeout = CommandTimeout.Value;
                }

                IDataReader retReader = cmd.ExecuteReader();
                // Without driver DISTINCT support the SQL carries the DISTINCT text, but
                // duplicates are still removed here in memory, with Top passed along.
                if (Distinct && !driver.DoesSupportDistinct)
                {

                    var set = new DataSet();
                    // Disposes the provider reader once its rows are copied; the caller gets a
                    // reader over the first loaded table instead.
                    using (var reader = retReader)
                    {
                        set.Load(retReader, LoadOption.OverwriteChanges, String.Empty);
                    }

                    ORMHelper.DataSetDistinct(set, Top);
                    retReader = (set.Tables[0]).CreateDataReader();
                }
                return retReader;
            }

        }

        
        public virtual DataSet FillResult( IDbConnection conn, IORMDatabaseInterface driver )
        {
            var returnDataSet = new DataSet();
            // Constraint checks are turned off, so rows loaded from the reader are not rejected by
            // keys or constraints the DataSet infers.
            returnDataSet.EnforceConstraints = false;

            using (var cmd = conn.CreateCommand())
            {
                cmd.CommandTimeout = CommandTimeout.HasValue ? CommandTimeout.Value : ConnectionUtilities.GetConnectionTimeout();
                cmd.Connection = conn;
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = this.GetSql(driver);

                foreach (AbstractWhereSet set in this.whereSets)
                {
                    if (set != null)
                    {
                        set.ApplyValuesToCommand(cmd, driver, this.sequence);
                    }
                }

                CheckTypesLogger.LogCheckFieldsTypes(driver, conn.ConnectionString, this);
                

                if (CommandTimeout != null)
                {
                    cmd.CommandTimeout = CommandTimeout.Value;
                }
                using (var reader = cmd.ExecuteReader())
                {
                    returnDataSet.Load( reader, LoadOption.OverwriteChanges, String.Empty );
                }

                // Same in-memory DISTINCT fallback as GetQueryResult, applied to the filled
                // DataSet before it is returned.
                if (Distinct && !driver.DoesSupportDistinct)
                {
                    ORMHelper.DataSetDistinct(returnDataSet, Top);
                }
                return returnDataSet;

            }
        }



		/// <summary>
		/// Runs inside the given transaction when tr is set; the ORDER BY clause is left out of the
		/// count SQL, since order cannot change a count.
		/// </summary>
		public virtual long GetQueryCount(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
		{
		    using (var cmd = conn.CreateCommand())
		    {
		        cmd.CommandTimeout = CommandTimeout ?? ConnectionUtilities.GetConnectionTimeout();
		        cmd.Transaction = tr;
				string countSql = this.GetSqlForCount(driver);

				CheckTypesLogger.LogCheckFieldsTypes(driver, conn.ConnectionString, this);

				if (CommandTimeout != null)
				{
					cmd.CommandTimeout = CommandTimeout.Value;
				}

				// When the driver cannot do DISTINCT, all rows are fetched and de-duplicated in
				// memory, and the count is the number of rows left in the first table.
				if (Distinct && !driver.DoesSupportDistinct)
				{
					cmd.CommandText = countSql;
				    ApplyValuesToCommand(cmd, driver);

				    LogConstants.ORM.Debug("running count query : {0}", cmd.CommandText);

					IDataReader reader = cmd.ExecuteReader();
					DataSet result = new DataSet();
					using (reader)
					{
                        result.Load(reader, LoadOption.OverwriteChanges, String.Empty);
					}

					ORMHelper.DataSetDistinct(result, Top);
					return result.Tables[0] == null || result.Tables[0].Rows == null ? 0 : result.Tables[0].Rows.Count;
				}

                // Wraps the select as a derived table, e.g. "select count(*) from (select ...) AS
                // ORMSUBQUERYFORCOUNT" when the driver's alias delimiter is "AS".
                cmd.CommandText = String.Format("select count(*) from ({0}) {1} {2}", countSql,
                    driver.AliasTableDelimiter, "ORMSUBQUERYFORCOUNT");

                ApplyValuesToCommand(cmd, driver);

				object returnVal = cmd.ExecuteScalar();

    			// A null or DBNull scalar counts as 0; any other value is converted to long,
    			// whatever numeric type the provider returns.
    			return returnVal != null && returnVal != DBNull.Value ? (long)Convert.ChangeType(returnVal, typeof(long)) : 0;
		    
		    }
		}

        /// <summary>
        /// Binds the values of every non-null where set onto the command, sharing this statement's
        /// sequence.
        /// </summary>
        private void ApplyValuesToCommand(IDbCommand command, IORMDatabaseInterface driver)
        {
            foreach (AbstractWhereSet set in this.whereSets.Where(set => set != null))
            {
                set.ApplyValuesToCommand(command, driver, this.sequence);
            }
        }

        /// <summary>
        /// Each field is prefixed with the full table name and sorts ASC unless marked Descending;
        /// with table Orders, Name descending and Id, and names left unquoted by the driver, this
        /// gives "Order by  Orders.Name DESC  , Orders.Id ASC ".
        /// </summary>
        private string CreateOrderbyClause(IORMDatabaseInterface driver)
        {
            if (OrderBy == null || OrderBy.Count == 0)
            {
                return string.Empty;
            }
             String orderByClause = String.Empty;
            List<string> clauses = new List<string>();
            foreach (ORMOrderBy orderByVal in this.OrderBy)
            {
                String orderField = String.Format("{0}.{1}", this.FullTableName(driver), driver.GetSafeFieldName(orderByVal.FieldName,false));
                var val = orderByVal.Order;

                clauses.Add(val == ORMResultOrder.Descending ? String.Format(" {0} DESC ", orderField) : String.Format(" {0} ASC ", orderField));
            }

            if (clauses.Count > 0)
            {
                orderByClause = "Order by " + String.Join(" ,", clauses.ToArray());
            }
            return orderByClause;
        }

        /// <summary>
        /// A driver without table-hint support yields an empty string even when nolock qualifies;
        /// e.g. NoLock with TableHints ["INDEX(ix1)"] gives " with ( nolock ,INDEX(ix1))".
        /// </summary>
        private string GetTableHints(IORMDatabaseInterface driver)
        {
            List<string> returnValues = new List<string>();
            
            if (driver.DoesSupportReadUncommited && this.NoLock)
            {
                returnValues.Add(" nolock ");
            }

            if (driver.DoesSupportTableHint && this.TableHints.IsNotEmpty())
            {
                returnValues.AddRange(this.TableHints);
            }

            if (!(driver.DoesSupportTableHint && returnValues.Any()))
            {
                return "";
            }

            return $" with ({string.Join(",", returnValues)})";
        }

        /// <summary>
        /// Field names pass through GetSafeFieldName unquoted, hints are appended to the table
        /// source, and the driver builds the final text from these parts.
        /// </summary>
        public String GetSql( IORMDatabaseInterface driver )
        {
            var definition = new SelectStatementDefinition
            {
                Fields = this.Fields.Select(f => driver.GetSafeFieldName(f, false)).ToArray(),
                TableSource = this.FullTableName(driver) + this.GetTableHints(driver),
                Distinct = this.Distinct ? " distinct " : string.Empty,
                Top = this.Top,
                Where = ORMHelper.GetWhereString(this.whereSets.ToArray(), driver, true, this.sequence),
                OrderBy = this.CreateOrderbyClause(driver)
            };

            return driver.GetSelectStatement(definition);
        }

		/// <summary>
		/// Same definition as GetSql but without OrderBy, so the text can be wrapped as a subquery
		/// by GetQueryCount.
		/// </summary>
		private string GetSqlForCount( IORMDatabaseInterface driver )
		{
            var definition = new SelectStatementDefinition
            {
                Fields = this.Fields.Select(f => driver.GetSafeFieldName(f, false)).ToArray(),
                TableSource = this.FullTableName(driver) + this.GetTableHints(driver),
                Distinct = this.Distinct ? " distinct " : string.Empty,
                Top = this.Top,
                Where = ORMHelper.GetWhereString(this.whereSets.ToArray(), driver, true, this.sequence)
            };

            return driver.GetSelectStatement( definition );
		}

		/// <summary>
		/// Gathers the conditions of all where sets with Union, which drops conditions equal to
		/// ones already collected, then converts them to pairs with no field list.
		/// </summary>
		public DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
		{
			List<WhereCondition> whereConditions = new List<WhereCondition>();
			
			foreach (AbstractWhereSet whereSet in whereSets)
			{
				whereConditions = whereConditions.Union( whereSet.WhereConditions ).ToList();
			}

			return SqlStatementHelper.ConvertFieldsAndClausesToDataPairs( driver, null, whereConditions);
		}
	}
}
