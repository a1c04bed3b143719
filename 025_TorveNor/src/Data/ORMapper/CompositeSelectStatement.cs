/*
 * Builds and runs a SQL SELECT from a primary table, joined tables, selected fields, where
 * conditions, ordering, grouping, a row limit and a distinct flag, with identifier quoting and the
 * final statement shape supplied by an IORMDatabaseInterface driver. GetSql and GetSqlForCount
 * turn this model into text, while GetQueryResult, GetReader, FillResult and the count methods
 * each build that text, then bind parameter values through ApplyValuesToCommand, then execute. The
 * join and main where sets receive the same ORMCommandSequence both while building text and while
 * binding values. When Distinct is on but the driver lacks distinct support, duplicates are
 * removed after the rows are loaded into a DataSet. Nested types model tables, fields and joins,
 * plus a field collection that records each field's owning table.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using SysTrace = System.Diagnostics;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Data.SqlClient;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.Utilities.Profiler;

namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// Base class for creating SQL queries
    /// </summary>
    public class CompositeSelectStatement : IValidationSource, ReturnSetSQLStatement, SqlStatement, ISequentialSqlStatement
    {
		/// <summary>
		/// Set once, through the constructor or the PrimaryTable setter. Most SQL-building members
		/// dereference it, so it must be set before GetSql, the count methods or the readers run.
		/// </summary>
		protected CompositeSelectStatement.TableDefinition primaryTable = null;
		/// <summary>
		/// Shared with every where set and join expression while SQL text is built and while values
		/// are bound, so both passes work against the same sequence object.
		/// </summary>
		protected ORMCommandSequence sequence = new ORMCommandSequence();
        private bool noLock;
        private int? top = null;

        /// <summary>
        /// Contians all the parameter names in the query
        /// </summary>
        [DataMember]
        public ORMCommandSequence Sequence 
        {
            get
            {
                // Recreates the sequence lazily, so a null assigned through the setter, or left by
                // deserialization, never reaches the where sets as null.
                if (sequence == null)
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
		
		/// <summary>
		/// Top-level filter of the query; it is rendered after " where " only when it holds at
		/// least one condition.
		/// </summary>
		protected AndWhereSet whereConditions = new AndWhereSet();
		
		/// <summary>
		/// Gets or sets the primary table of this query
		/// </summary>
		public CompositeSelectStatement.TableDefinition PrimaryTable
		{
			get
			{
				return primaryTable;
			}
			set 
			{				
				// A null assignment while no table is set is accepted and leaves it null. Any
				// assignment after a table is present throws, even the same table again.
				if (primaryTable == null)
					this.primaryTable = value;
				else
					throw new InvalidOperationException("You can't change primary table!");
			}
		}		
		
		/// <summary>
		/// Returns all the TableDefinitions in this select (first the primary table)
		/// </summary>
		public CompositeSelectStatement.TableDefinition[] AllTables
		{
			get
			{
				// The primary table comes first, followed by each join target in join order.
				List<CompositeSelectStatement.TableDefinition> sources = new List<CompositeSelectStatement.TableDefinition>();
				if (this.primaryTable != null) 
					sources.Add(this.primaryTable);
				foreach (CompositeSelectStatement.JoinDefinition join in this.joinList)
				{
					// List.Contains compares TableDefinition objects, which do not override Equals
					// here, so a table is skipped only when the very same object was already added
					// by an earlier join.
					if (!sources.Contains(join.ToJoinTableSource)) sources.Add(join.ToJoinTableSource);
				}
				return sources.ToArray();
			}
		}
		
		/// <summary>
		/// returns all of the FieldDefinitions of this select.
		/// </summary>
		public CompositeSelectStatement.FieldDefinition[] AllFields
		{
			get
			{
				// Fields are collected in table order, and a FieldDefinition object shared by two
				// tables appears only once.
				List<CompositeSelectStatement.FieldDefinition> list = new List<CompositeSelectStatement.FieldDefinition>();
				foreach (CompositeSelectStatement.TableDefinition tblDef in AllTables)
				{										
					foreach (CompositeSelectStatement.FieldDefinition fieldDef in tblDef.Fields)
					{
						if (!list.Contains(fieldDef))
						{
							list.Add(fieldDef);	
						}
					}
				}
				return list.ToArray();
			}
		}
		
		/// <summary>
		/// All of the where stuff for this.
		/// </summary>
		public AndWhereSet WhereConditions
		{
			get
			{
				return whereConditions;
			}
		}

		/// <summary>
		/// Maps a field name to its sort direction. Keys missing from OrderByFields are emitted
		/// after them by CreateOrderByClause, in dictionary enumeration order.
		/// </summary>
		private Dictionary<string, ORMResultOrder> orderBy = new Dictionary<string, ORMResultOrder>();
		public Dictionary<string, ORMResultOrder> OrderBy
		{
			get
			{
				return orderBy;
			}
		}

		private string[] groupBy = new string[0];
		public string[] GroupBy
		{
			get { return groupBy; }
			set { groupBy = value; }
		}

		/// <summary>
		/// Gives the leading order of the ORDER BY clause; directions still come from the OrderBy
		/// dictionary.
		/// </summary>
		private string[] orderByFields = new string[0];

		public string[] OrderByFields
		{
			get { return orderByFields; }
			set { 
				orderByFields = value;

				// Each listed field without a direction yet is registered as Ascending, and
				// directions already in OrderBy are kept. For ["Name","Id"] with OrderBy {Id:
				// Descending}, Name becomes Ascending and Id stays Descending.
				if (orderByFields != null)
				{
					foreach (string field in orderByFields)
					{
						if (!OrderBy.ContainsKey(field))
							OrderBy[field] = ORMResultOrder.Ascending;
					}
				}
			}
		}

		public int? Top
		{
			get { return top; }
			set
			{
				// Zero is accepted and yields a limit of zero rows. Only negative values are
				// rejected.
				if (value.HasValue && value.Value < 0)
				{
					throw new InvalidOperationException("Top clause can not be less that zero.");
				}
				top = value;

				// Keeps maxResultSetSize in step with top: Top = 25 stores 25 in both, and Top =
				// null stores -1 in maxResultSetSize.
				if (!top.HasValue)
					maxResultSetSize = -1;
				else
					maxResultSetSize = top.Value;
			}
		}

        /// <summary>
        /// When true, the generated select carries " distinct ". Drivers without distinct support
        /// get client-side deduplication in the reader and count paths.
        /// </summary>
        public bool Distinct = false;

		/// <summary>
		/// Join order here is the order the joins appear in the FROM clause and the order their
		/// condition values are bound.
		/// </summary>
		private List<CompositeSelectStatement.JoinDefinition> joinList = new List<CompositeSelectStatement.JoinDefinition>();

		/// <summary>
		/// Returns the list of Joins that this Source will use.
		/// You'll want to operate on this if you ever want it to use more than one join.
		/// </summary>
		public List<CompositeSelectStatement.JoinDefinition> JoinList
		{
			get
			{
				return joinList;
			}
		}

        public CompositeSelectStatement()
        {
            // The static default is copied when the instance is created, so later changes to
            // NoLockReadDefault do not affect instances that already exist.
            this.NoLock = NoLockReadDefault;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="primaryTable"></param>
        public CompositeSelectStatement(CompositeSelectStatement.TableDefinition primaryTable) : this()
		{			
			// Rejecting null here means statements built with this constructor always have a
			// primary table, and the PrimaryTable setter will refuse any later change.
			if (primaryTable == null)
				throw new ArgumentNullException("primaryTable");

			
			this.primaryTable = primaryTable;
		}

        [DataMember]
        public bool NoLock
        {
            get
            {
                return this.noLock;
            }
            set
            {
                this.noLock = value;
            }
        }

		/// <summary>
		/// Retruns the table with the given name
		/// </summary>
		/// <param name="tableName"></param>
		/// <returns></returns>
		public CompositeSelectStatement.TableDefinition GetTableDefinition(string tableName)
		{
			// Matches on AliasName only, which falls back to TableName when no alias is set. The
			// primary table is checked first, then the join targets in order, and the first match
			// wins.
			if (primaryTable == null)
				return null;
			else if (this.primaryTable.AliasName.Equals(tableName))
				return primaryTable;
			else
			{
				foreach (CompositeSelectStatement.JoinDefinition join in JoinList)
				{
					if (join.ToJoinTableSource.AliasName == tableName)
					{
						return join.ToJoinTableSource;
					}
				}
				return null;
			}
		}
		
		/// <summary>
		/// checks for the existance of a table with the given name
		/// </summary>
		/// <param name="tableName"></param>
		/// <returns></returns>
		public bool TableExists(string tableName)
		{
			return GetTableDefinition(tableName) != null;
		}
		
		/// <summary>
		/// retruns the join definition with the given tablename
		/// </summary>
		/// <param name="tableName"></param>
		/// <returns></returns>
		public CompositeSelectStatement.JoinDefinition GetJoinDefinition(string tableName)
		{
			// Unlike GetTableDefinition, this accepts either the real table name or the alias, and
			// it never looks at the primary table.
			foreach (CompositeSelectStatement.JoinDefinition join in JoinList)
			{
				if (join.ToJoinTableSource.TableName == tableName || join.ToJoinTableSource.AliasName == tableName)
				{
					return join;
				}
			}
			return null;
		}
		
		/// <summary>
		/// checkts for the existance of a join with a table with the given name
		/// </summary>
		/// <param name="tableName"></param>
		/// <returns></returns>
		public bool JoinExists(string tableName)
		{
			return GetJoinDefinition(tableName) != null;				
		}
		
		/// <summary>
		/// returns all of the table sources with this field.
		/// </summary>
		/// <param name="fieldName"></param>
		/// <returns></returns>
		public CompositeSelectStatement.TableDefinition[] GetTablesWithField(string fieldName)
		{
			// ContainsField matches either a field's name or its alias, so a table is returned
			// when either one equals fieldName.
			List<CompositeSelectStatement.TableDefinition> result = new List<CompositeSelectStatement.TableDefinition>();
			if (this.PrimaryTable==null) return result.ToArray();			
			if (this.PrimaryTable.ContainsField(fieldName))
				result.Add(this.PrimaryTable);
			
			foreach (CompositeSelectStatement.JoinDefinition join in JoinList)
			{
				if (join.ToJoinTableSource.ContainsField(fieldName)) result.Add(join.ToJoinTableSource);
			}
			return result.ToArray();
		}
		
		/// <summary>
		/// returns if there are any tables with this field
		/// </summary>
		/// <param name="fieldName"></param>
		/// <returns></returns>
		public bool TablesExistWithField(string fieldName)
		{
			return GetTablesWithField(fieldName).Length > 0;
		}
		
		/// <summary>
		/// returns a table alias that is not in the list of sources.
		/// </summary>
		/// <param name="tableName"></param>
		/// <returns></returns>
		public string GetSafeTableAlias(string tableName)
		{
			// Appends a counter until the name is free: if "Orders" is taken, it tries "Orders_0",
			// then "Orders_1", and so on. Only aliases, with the table-name fallback, count as
			// taken.
			int i=0;
			string result = tableName;
			while (TableExists(result))
			{
				result = String.Format("{0}_{1}", tableName, i);
				i++;
			}
			return result;
		}

        /// <summary>
        /// Values are bound in the same order the SQL text places them: join ON conditions first,
        /// in join order, then the main where conditions. Each caller here builds the text first
        /// and binds afterwards.
        /// </summary>
        public void ApplyValuesToCommand(IDbCommand command, TorveNor.Data.ORMapper.DatabaseDrivers.IORMDatabaseInterface driver)
        {
            if (this.joinList.Count > 0)
            {
                foreach (CompositeSelectStatement.JoinDefinition join in this.joinList)
                {
                    // Reads each join's conditions directly and binds them one by one with the
                    // shared sequence. This is separate from GetExpression, which only renders the
                    // text.
                    foreach (WhereCondition whereCondtion in join.JoinFieldExpression.WhereConditions)
                    {
                        whereCondtion.ApplyValuesToCommand(command, driver, this.sequence);
                    }
                }
            }
            // Skipped when there are no conditions, matching GetSql, which emits no where clause
            // in that case.
            if (this.whereConditions.WhereConditions.Count != 0)
            {
                this.whereConditions.ApplyValuesToCommand(command, driver, this.sequence);
            }

        }

        public int? CommandTimeout
        {
            get;
            set;
        }

        /// <summary>
        /// Process-wide default for NoLock, read only by the parameterless constructor.
        /// </summary>
        public static bool NoLockReadDefault
        {
            get;
            set;
        }

        /// <summary>
        /// Creates a command
        /// </summary>
        /// <returns></returns>
        public virtual IDataReader GetQueryResult(IDbConnection conn, IORMDatabaseInterface driver)
        {
            // The command is disposed when this method returns, while the returned reader stays
            // open for the caller.
            using (IDbCommand command = conn.CreateCommand())
            {
                // The connection-level timeout applies first, and a per-statement CommandTimeout,
                // when set, replaces it below.
                command.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
                command.CommandText = GetSql(driver);
                ApplyValuesToCommand(command, driver);
                CheckTypesLogger.LogCheckFieldsTypes(driver, conn.ConnectionString, this);

                if (CommandTimeout.HasValue)
                {
                    command.CommandTimeout = CommandTimeout.Value;
                }

                LogConstants.ORM.Debug("GetQueryResult command text: {0}", command.CommandText);

                IDataReader result = command.ExecuteReader();

                // Fallback for drivers without native distinct: the whole result is loaded into
                // memory, deduplicated with Top passed along, and handed back as an in-memory
                // DataTableReader in place of the live reader.
                if (this.Distinct && !driver.DoesSupportDistinct)
                {
                    DataSet set = new DataSet();

                    using (result)
                    {
                        // Loading inside the using block closes the database reader as soon as its
                        // rows are copied; the code then reads the single table back as Tables[0].
                        set.Load(result, LoadOption.OverwriteChanges, new string[1]);
                    }
                    ORMHelper.DataSetDistinct(set, this.Top);

                    DataTableReader reader = set.Tables[0].CreateDataReader();
                    return reader;
                }
                else
                {
                    return result;
                }
            }

        }

        /// <summary>
        /// Returns schema table of the query..... at runtime.
        /// </summary>
        /// <param name="conn"></param>
        /// <param name="driver"></param>
        /// <returns></returns>
        public virtual DataTable GetSchemaTable(IDbConnection conn, IORMDatabaseInterface driver)
        {
            // Runs the full query and returns only the column metadata of the reader, which is
            // disposed before this method returns.
            using (IDbCommand command = conn.CreateCommand())
            {
                using (IDataReader reader = this.GetReader(command, conn, driver))
                {
                    // Because GetReader executes with CommandBehavior.KeyInfo, the schema table
                    // also carries key column information.
                    DataTable table = reader.GetSchemaTable();

                    return table;
                }
            }
        }

        /// <summary>
        /// The caller supplies and owns the command. The reader is opened with KeyInfo, and, unlike
        /// GetQueryResult, no client-side distinct step is applied here.
        /// </summary>
        public virtual IDataReader GetReader(IDbCommand command, IDbConnection conn, IORMDatabaseInterface driver)
        {
            command.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
            command.CommandText = GetSql(driver);
            ApplyValuesToCommand(command, driver);
            CheckTypesLogger.LogCheckFieldsTypes(driver, conn.ConnectionString, this);

            if (CommandTimeout.HasValue)
            {
                command.CommandTimeout = CommandTimeout.Value;
            }
            LogConstants.ORM.Debug("GetReader command text: {0}", command.CommandText);

            IDataReader result = command.ExecuteReader(CommandBehavior.KeyInfo);
            return result;
        }
        /// <summary>
        /// Convenience overload that creates the command itself and disposes it on return, leaving
        /// the reader open.
        /// </summary>
        public virtual IDataReader GetReader(IDbConnection conn, IORMDatabaseInterface driver)
        {
            using (IDbCommand command = conn.CreateCommand())
            {
                 return this.GetReader(command, conn, driver);
            }
        }

		/// <summary>
        /// Creates a Dataset whose columns are the property fields of this solution, inflates the dataset by executing a query, and returns that Dataset.
		/// </summary>
		public virtual DataSet FillResult(IDbConnection conn, IORMDatabaseInterface driver)
		{
			// Fills a new DataSet from the query and returns it.
			DataSet result = new DataSet();
            // Constraints are off so that rows loaded by DataSet.Load are not rejected by keys or
            // nullability the loader infers.
            result.EnforceConstraints = false;
            using (IDbCommand command = conn.CreateCommand())
            {
                command.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
                command.CommandText = GetSql(driver);
                if (LogConstants.ORM.IsDebugEnabled) LogConstants.ORM.Debug("running query : {0}", command.CommandText);
                ApplyValuesToCommand(command, driver);
                CheckTypesLogger.LogCheckFieldsTypes(driver, conn.ConnectionString, this);

                if (CommandTimeout.HasValue)
                {
                    command.CommandTimeout = CommandTimeout.Value;
                }

                // The database execution and the load are wrapped in a profiler scope labelled
                // with the SQL text.
                using (ProfilerService.StartProfile(ProfilerType.Database, command.CommandText))
                {
                    using (IDataReader reader = command.ExecuteReader())
                    {
                        result.Load(reader, LoadOption.OverwriteChanges, new string[1]);
                    }
                }

                // Deduplication runs on the already loaded DataSet only when Distinct is requested
                // and the driver cannot do it.
                if (this.Distinct && !driver.DoesSupportDistinct)
                    ORMHelper.DataSetDistinct(result, this.Top);
                return result;
            }
        }

		/// <summary>
		/// Counts the number of records in this query (after filtering on all where conditions)
		/// </summary>
		[Obsolete("GetQueryCount is not tested, please use GetQueryCount instead.")]
		public long GetExactQueryCount(IDbConnection conn, IORMDatabaseInterface driver)
		{
            // Non-distinct queries go straight to GetQueryCount. Only the distinct case builds its
            // own count statement here.
            if (!Distinct)
            {
                return GetQueryCount(conn, driver);
            }
            else // for distinct queries - when the driver does not support distinct, we need to go by returned fields 
            {
                // Mirrors the select list of GetSql but leaves out ORDER BY and GROUP BY before
                // wrapping the statement in a count.
                string whereCondition = "";
                if (this.whereConditions.WhereConditions.Count != 0)
                    whereCondition = " where " + this.whereConditions.GetWhereString(driver, this.sequence);

                List<string> fields = new List<string>();


				//If the primary table has all fields, then we don't have
				//to list all of its fields 
				if (this.primaryTable.AllFields)
				{
					fields.Add(this.primaryTable.AliasName + ".*");
				}
				else
				{
					foreach (CompositeSelectStatement.FieldDefinition field in this.primaryTable.Fields)
					{
						if (field.InResultSet)
						{
							addField(fields, this.primaryTable, field, driver);
						}
					}
				}

				foreach (CompositeSelectStatement.JoinDefinition join in this.JoinList)
				{
					if (join.ToJoinTableSource.AllFields)
					{
						fields.Add(join.ToJoinTableSource.AliasName + ".*");
					}
					else
					{
						foreach (CompositeSelectStatement.FieldDefinition field in join.ToJoinTableSource.Fields)
						{
							if (field.InResultSet)
							{
								addField(fields, join.ToJoinTableSource, field, driver);
							}
						}
					}
				}

				using (IDbCommand command = conn.CreateCommand())
				{
					command.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
					// The inner select keeps Distinct and Top, so the outer count sees the
					// limited, deduplicated row set.
					SelectStatementDefinition definition = new SelectStatementDefinition
					{
						Fields = fields.ToArray(),
						TableSource = this.GetTableSource(driver),
						Distinct = (Distinct ? " distinct " : string.Empty),
						Top = Top,
						Where = whereCondition
					};
					string sql = driver.GetSelectStatement(definition);
				    
                    // For example, "select count(*) from (select distinct ... ) as temptable". The
                    // alias keyword is written literally here, not taken from
                    // driver.AliasTableDelimiter.
                    command.CommandText = "select count(*) from (" + sql + ") as temptable";
                    this.ApplyValuesToCommand(command, driver);
                    LogConstants.ORM.Debug("running count query : {0}", command.CommandText);

                    CheckTypesLogger.LogCheckFieldsTypes(driver, conn.ConnectionString, this);

                    if (CommandTimeout.HasValue)
                    {
                        command.CommandTimeout = CommandTimeout.Value;
                    }
                    Object result = command.ExecuteScalar();
                    // A null or DBNull scalar counts as zero. Convert.ChangeType turns numeric
                    // result types the provider returns, such as a 32-bit int, into Int64.
                    long resultLong = (result == null || result == DBNull.Value) ? 0 : (long)Convert.ChangeType(result, typeof(Int64));
                    return resultLong; 
                }
                        
            }
		}

		/// <summary>
		/// Counts the number of records in this query (after filtering on all where conditions)
		/// </summary>
		public long GetQueryCount(IDbConnection conn, IORMDatabaseInterface driver)
		{
            
            // Counts rows in one of two ways: by wrapping the select in count(*), or, when
            // distinct must be done client-side, by loading and deduplicating every row and
            // counting what remains.
            using (IDbCommand command = conn.CreateCommand())
            {
                command.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
				// GetSqlForCount carries no ORDER BY, so the statement can be nested inside
				// another select.
				String sql = this.GetSqlForCount(driver);
				
                CheckTypesLogger.LogCheckFieldsTypes(driver, conn.ConnectionString, this);

                if (CommandTimeout.HasValue)
                {
                    command.CommandTimeout = CommandTimeout.Value;
                }
                
                // Without native distinct support, count(*) over the subquery would count
                // duplicates, so the rows are fetched and deduplicated in memory, with Top applied
                // there as well.
                if (this.Distinct && !driver.DoesSupportDistinct)
                {
                    command.CommandText = sql;
                    this.ApplyValuesToCommand(command, driver);
                    LogConstants.ORM.Debug("running count query : {0}", command.CommandText);

                    IDataReader reader = command.ExecuteReader();
                    DataSet set = new DataSet();

                    using (reader)
                    {
                        set.Load(reader, LoadOption.OverwriteChanges, new string[1]);
                    }
                    ORMHelper.DataSetDistinct(set, this.Top);

                    // Returns the number of rows left after deduplication, or 0 when no table or
                    // row collection is present.
                    return (set.Tables[0] == null || set.Tables[0].Rows == null) ? 0 : set.Tables[0].Rows.Count;

                }
                else
                {
                    // Wraps the select as a derived table, for example "select count(*) from
                    // (<sql>) <delimiter> ORMSUBQUERYFORCOUNT", where the delimiter comes from the
                    // driver.
                    command.CommandText = String.Format("select count(*) from ({0}) {1} {2}", sql, driver.AliasTableDelimiter, "ORMSUBQUERYFORCOUNT");

                    this.ApplyValuesToCommand(command, driver);
                    Object result = command.ExecuteScalar();

                    // Null and DBNull become 0, and other numeric types are converted to Int64.
                    Int64 resultLong = (result == null || result == DBNull.Value)? 0 : (Int64) Convert.ChangeType(result, typeof(Int64));

                    return resultLong;
                }
            }

        }

		/// <summary>
		/// generates the sql script for returning the data from this
		/// </summary>
		/// <returns></returns>
		public string GetSql(IORMDatabaseInterface driver)
		{
			// The where clause is rendered first; along with the join expressions rendered inside
			// GetTableSource, it uses the shared sequence.
			string whereCondition="";
            if (this.whereConditions.WhereConditions.Count != 0)
                whereCondition = " where " + this.whereConditions.GetWhereString(driver, this.sequence);

			List<string> fields = new List<string>();

			//If the primary table has all fields, then we don't have
			//to list all of its fields 
			if (this.primaryTable.AllFields)
			{
				// A table marked AllFields with no explicit fields contributes "alias.*" in place
				// of a column list. In that case the InResultSet flags of its fields play no part.
				fields.Add(this.PrimaryTable.AliasName + ".*");
			}
			else
			{
				foreach (CompositeSelectStatement.FieldDefinition field in this.primaryTable.Fields)
				{
					if (field.InResultSet)
					{
						addField(fields, this.primaryTable, field, driver);
					}
				}
			}

			// Each join target adds its columns after the primary table's, in join order, under
			// the same AllFields-or-InResultSet rules.
			foreach (CompositeSelectStatement.JoinDefinition join in this.JoinList)
			{
				if (join.ToJoinTableSource.AllFields)
				{
					fields.Add(join.ToJoinTableSource.AliasName + ".*");
				}
				else
				{
					foreach (CompositeSelectStatement.FieldDefinition field in join.ToJoinTableSource.Fields)
					{
						if (field.InResultSet)
						{
							addField(fields, join.ToJoinTableSource, field, driver);
						}
					}
				}
			}

			// The driver receives the parts separately and decides how Top, Distinct, ORDER BY and
			// GROUP BY are placed in the final statement.
			SelectStatementDefinition selDef = new SelectStatementDefinition
			{
				Fields = fields.ToArray(),
				TableSource = this.GetTableSource(driver),
				Distinct = (Distinct ? " distinct " : string.Empty),
				Top = Top,
				Where = whereCondition,				
				OrderBy = this.CreateOrderByClause(driver),
				GroupBy = this.CreateGroupByClause(driver)
			};
			string sql = driver.GetSelectStatement(selDef);
			return sql;
		}
		
		/// <summary>
		/// Same field, table and where assembly as GetSql but with no ORDER BY, so the result can
		/// be wrapped as a subquery by the count methods.
		/// </summary>
		private string GetSqlForCount(IORMDatabaseInterface driver)
		{
			string whereCondition="";
            if (this.whereConditions.WhereConditions.Count != 0)
                whereCondition = " where " + this.whereConditions.GetWhereString(driver, this.sequence);

			List<string> fields = new List<string>();

			//If the primary table has all fields, then we don't have
			//to list all of its fields 
			if (this.primaryTable.AllFields)
			{
				fields.Add(this.PrimaryTable.AliasName + ".*");
			}
			else
			{
				foreach (CompositeSelectStatement.FieldDefinition field in this.primaryTable.Fields)
				{
					if (field.InResultSet)
					{
						addField(fields, this.primaryTable, field, driver);
					}
				}
			}

			foreach (CompositeSelectStatement.JoinDefinition join in this.JoinList)
			{
				if (join.ToJoinTableSource.AllFields)
				{
					fields.Add(join.ToJoinTableSource.AliasName + ".*");
				}
				else
				{
					foreach (CompositeSelectStatement.FieldDefinition field in join.ToJoinTableSource.Fields)
					{
						if (field.InResultSet)
						{
							addField(fields, join.ToJoinTableSource, field, driver);
						}
					}
				}
			}

			// Guarantees a non-empty select list when no field is flagged InResultSet, so the
			// wrapped count still has a valid inner select.
			if (fields.Count == 0)
				fields.Add(this.primaryTable.AliasName + ".*");

			SelectStatementDefinition selDef = new SelectStatementDefinition
			{
				Fields = fields.ToArray(),
				TableSource = this.GetTableSource(driver),
				Distinct =  (Distinct ? " distinct " : string.Empty),
				Top = Top,
				Where = whereCondition,				
				GroupBy = this.CreateGroupByClause(driver)
			};
			string sql = driver.GetSelectStatement(selDef);
			return sql;
		}

		/// <summary>
		/// Set this to set an upper bound on the number of records that will be polled for.
		/// USE CAREFULLY, IF IT IS SET TO A INAPROPRIATE VALUE, YOU MAY GET WRONG RESULT SETS (DIDN'T GET ALL THE RECORDS THEY ASKED FOR)
		/// </summary>
		public int MaxResultSetSize
		{
			get
			{
				return maxResultSetSize;
			}
			set
			{
				// Kept in step with Top: any negative value, for example -1, clears top to null,
				// and zero or more becomes the row limit.
				maxResultSetSize = value;
				
				if (maxResultSetSize < 0)
					this.top = null;
				else
					this.top = maxResultSetSize;
			}
		}

		/// <summary>
		/// -1 is the "no limit" value, matching a null Top.
		/// </summary>
		private int maxResultSetSize = -1;

		#region IValidationSource Members

		/// <summary>
		/// Takes a gander at the source and returns its validation issues.
		/// </summary>
		/// <returns></returns>
		public ValidationIssue[] GetValidationIssues()
		{
			// Problems are collected and returned, not thrown, so a caller sees every issue in one
			// pass.
			List<ValidationIssue> ret = new List<ValidationIssue>();
			
			if (this.primaryTable == null)
			{
				ret.Add(new ValidationIssue(this, "primary table not specified"));
			}
			else if (!ValidationEngine.IsValid(this.primaryTable))
			{
				ret.Add(new ValidationIssue(this, "primary table not valid: " + this.primaryTable.TableName));
			}

			foreach (CompositeSelectStatement.JoinDefinition join in this.JoinList)
			{
				if (!ValidationEngine.IsValid(join))
				{
					ret.Add(new ValidationIssue(this, "join not valid" ));
				}
			}
			// GROUP BY names are checked only against the primary table's field names and aliases,
			// so a grouped column from a joined table is reported here.
			foreach (string s in this.GroupBy)
			{
				if (!this.PrimaryTable.ContainsField(s))
				{
					ret.Add(new ValidationIssue(this, "Group by clause contains field not from Primary table: " + s ));
				}
			}
			return ret.ToArray();
		}

		#endregion

		/// <summary>
		/// Returns an empty string when neither OrderBy nor OrderByFields holds anything, so the
		/// driver receives no ORDER BY.
		/// </summary>
		private string CreateOrderByClause(IORMDatabaseInterface driver)
        {
            if ((this.OrderBy == null || this.OrderBy.Count == 0) && (this.OrderByFields == null || this.OrderByFields.Length == 0))
			{
				return string.Empty;
			}

			string orderByParameter = string.Empty;
			List<string> orderByEntries = new List<string>();
			string[] fields;
			// A null OrderByFields means dictionary order only. Otherwise the explicit list comes
			// first, followed by the remaining dictionary keys.
			if (this.OrderByFields == null)
			{
				// Go according to default order
				fields = OrderBy.Keys.ToArray();
			}
			else
			{
				// New rules for sorting, go according to OrderByFields first and then
				// OrderBy for the rest, in what ever order they come
				fields = OrderByFields.Concat(OrderBy.Keys.Except(OrderByFields)).ToArray();
			}

			// Example: OrderByFields ["B","A"] with OrderBy {A: Descending, C: Descending} gives
			// B, A, C, rendered as " B ASC ", " A DESC " and " C DESC " and joined into "Order by
			// B ASC  , A DESC  , C DESC ".
			foreach (string fieldName in fields)
			{
				// an attempt to make backward compatible
				var fieldDefinition = AllFields.FirstOrDefault(f => f.FieldName == fieldName);
				// The quoting flag is taken from the first select field whose FieldName matches;
				// names that match no field are treated as unquoted.
				bool isQuoted = fieldDefinition != null && fieldDefinition.IsQuoted;

				string field = GetSafeExpressionField(fieldName, isQuoted, driver);
				// Names listed only in OrderByFields with no dictionary entry sort ascending.
				ORMResultOrder fieldOrder =  OrderBy.ContainsKey(fieldName) ? OrderBy[fieldName] : ORMResultOrder.Ascending;
					
                orderByEntries.Add((fieldOrder == ORMResultOrder.Descending) ? String.Format(" {0} DESC ", field) : String.Format(" {0} ASC ", field));
			}
			
			if (orderByEntries.Count > 0) 
				orderByParameter = "Order by " + String.Join(" ,", orderByEntries.ToArray());
			return orderByParameter;
        }

		/// <summary>
		/// Emits "Group by a, b" using the same per-field quoting lookup as ORDER BY, or an empty
		/// string when the group list is null or empty.
		/// </summary>
		private string CreateGroupByClause(IORMDatabaseInterface driver)
		{
			// if nothing to group - return empty string
			if (this.GroupBy == null || !this.GroupBy.Any()) return string.Empty;
			
			// an attempt to make backward compatible
			return String.Format("Group by {0}", String.Join(", ", this.GroupBy.Select(g =>
			{
				var fieldDefinition = AllFields.FirstOrDefault(f => f.FieldName == g);
				return GetSafeExpressionField(g, fieldDefinition != null && fieldDefinition.IsQuoted, driver);
			}).ToArray()));
		}

		/// <summary>
		/// Appends one select-list entry as "&lt;expression or column&gt; as &lt;alias&gt;",
		/// choosing among three renderings depending on whether the field is an expression.
		/// </summary>
		private void addField(List<string> fields, TableDefinition td , CompositeSelectStatement.FieldDefinition fd, IORMDatabaseInterface driver)
		{
			// Expression fields are written without a table qualifier; plain columns are qualified
			// with the table alias.
			if (fd.IsExpression)
			{
				// A raw ExpressionValue is copied verbatim, for example "a+b as Total". The alias
				// falls back to FieldName and is not passed through the driver.
				if (!string.IsNullOrEmpty(fd.ExpressionValue))
				{
					// this is a specific case that doesn't need field name cleaning
					fields.Add(fd.ExpressionValue + " as " + (string.IsNullOrEmpty(fd.Alias) ? fd.FieldName : fd.Alias));
				}
				else if (fd.CleanFieldNameForCrossDB)
				{
					// With cross-database cleaning on, the default, FieldName is treated as an
					// expression: for example "max(t.Price)" keeps the function text and has "t"
					// and "Price" made safe separately.
					fields.Add(GetSafeExpressionField(fd.FieldName, fd.IsQuoted, driver) + " as " + driver.GetSafeFieldName(fd.Alias, fd.IsQuoted));
				}
				else
				{
					// With cleaning off, the whole FieldName goes through the driver as a single
					// field name.
					fields.Add(driver.GetSafeFieldName(fd.FieldName, fd.IsQuoted) + " as " + driver.GetSafeFieldName(fd.Alias, fd.IsQuoted));
				}
			}
			else
			{
				// A plain column is qualified with the table alias, using the table's and the
				// field's quoting flags. The alias falls back to FieldName.
				fields.Add(driver.GetSafeFieldName(td.AliasName, fd.FieldName, td.IsQuoted, fd.IsQuoted) + " as " + driver.GetSafeFieldName(fd.Alias, fd.IsQuoted));
			}
		}

        /// <summary>
        /// Combines the nolock hint with the table's own hints into " with (...)". For example,
        /// noLock plus ["INDEX(ix1)"] gives " with ( nolock ,INDEX(ix1))".
        /// </summary>
        private static string GetTableHints(TableDefinition table, IORMDatabaseInterface driver, bool noLock)
        {
            List<string> hints = new List<string>();
            // Uses a non-short-circuit & on two bools, so both operands are always read; the
            // result is the same as &&.
            if (driver.DoesSupportReadUncommited & noLock)
                hints.Add(" nolock ");
            // Custom hints are added only when the driver supports table hints at all.
            if (driver.DoesSupportTableHint && table.TableHints.IsNotEmpty())
                hints.AddRange(table.TableHints);

            // Nothing is emitted unless the driver supports table hints, so on a driver that
            // supports read-uncommitted but not hints, the nolock entry is dropped.
            return driver.DoesSupportTableHint && hints.Any() ? String.Format(" with ({0})", String.Join(",", hints)) : "";
        }

		/// <summary>
		/// Creates the table source portion of the Sql script
		/// </summary>
		/// <param name="driver"></param>
		/// <returns></returns>
		private string GetTableSource(IORMDatabaseInterface driver)
		{
			// Renders the FROM part: the primary table with optional schema, alias and hints,
			// followed by each join expression.
			System.Text.StringBuilder sb = new System.Text.StringBuilder();			
			
			#region Primary Table
			string primaryTableStr = primaryTable.TableName;
			if (!primaryTable.IsSubQuery)
			{
				// For schema "dbo" and table "Orders" this is the driver-safe "dbo" and "Orders"
				// joined by a dot. The schema name is always made safe with quoting off.
				primaryTableStr = 
					string.IsNullOrEmpty(primaryTable.SchemaName) 
					? driver.GetSafeTableName(primaryTable.TableName, primaryTable.IsQuoted)
					: string.Format("{0}.{1}", driver.GetSafeTableName(primaryTable.SchemaName, false), driver.GetSafeTableName(primaryTable.TableName, primaryTable.IsQuoted));
			}
			else
			{
				// For a subquery, TableName holds SQL text, which is wrapped in parentheses as-is,
				// without any driver escaping.
				primaryTableStr = String.Format("({0})", primaryTableStr);
			}
			
			// An alias is written only when it differs from the table name, using the driver's
			// alias delimiter. A subquery therefore needs an AliasName that differs from its text
			// to be aliased.
			if (!(this.primaryTable.TableName.Equals(this.primaryTable.AliasName)))
			{
				primaryTableStr += string.Format(" {0} {1} ", driver.AliasTableDelimiter, driver.GetSafeTableName(this.primaryTable.AliasName, primaryTable.IsQuoted));
			}

		    // Hints go after the alias and are never applied to subqueries.
		    if (!primaryTable.IsSubQuery)
		        primaryTableStr += GetTableHints(primaryTable, driver, NoLock);

			sb.Append(primaryTableStr);
			#endregion			
			
			#region Join table stuff
			
			if (joinList.Count > 0)
			{
				foreach (CompositeSelectStatement.JoinDefinition joinDef in joinList)
				{
					if (joinDef != null)
					{
						// Null entries in the join list are skipped. Each join renders its own "
						// ... join ... on (...) " fragment using the shared sequence.
						sb.Append(joinDef.GetExpression(driver, NoLock, sequence)).Append(" ");
					}
				}
			}
			#endregion
			
			string tableSource = sb.ToString();
			return tableSource;
		}

		private string GetSafeExpressionField(string fieldName, bool isQuoted, IORMDatabaseInterface driver) 
		{
			// Makes identifiers inside an expression safe while keeping its function syntax. Text
			// before the first '(' and from the last ')' onward is kept, and the part between them
			// is processed recursively.
			if (fieldName.Contains('('))
			{
				int iFirstOpenParenthesis = fieldName.IndexOf('(');
				int iLastCloseParenthesis = fieldName.LastIndexOf(')');

				// A leading "distinct " inside the parentheses is kept as literal text: for
				// "count(distinct t.Name)" the split point moves from the '(' at index 5 to the
				// space at index 14, so only "t.Name" is recursed into.
				if (fieldName.Length > iFirstOpenParenthesis + 1 && fieldName.Substring(iFirstOpenParenthesis + 1).TrimStart(' ').ToLower().StartsWith("distinct "))
				{
					iFirstOpenParenthesis = fieldName.IndexOf(' ', iFirstOpenParenthesis);
				}

				// For "max(abs(x))" this keeps "max(" and ")", recurses on "abs(x)", and finally
				// makes "x" safe.
				return
					fieldName.Substring(0, iFirstOpenParenthesis + 1) +
					GetSafeExpressionField(fieldName.Substring(iFirstOpenParenthesis + 1, iLastCloseParenthesis - iFirstOpenParenthesis - 1), isQuoted, driver) +
					fieldName.Substring(iLastCloseParenthesis, fieldName.Length - iLastCloseParenthesis);
			}
			else if (fieldName.Contains('.'))
			{
				// Dotted names are split and each part is made safe on its own, so "t.Name"
				// becomes safe("t") + "." + safe("Name").
				string[] parts = fieldName.Split('.');
				if (parts.Length > 0)
					return string.Join(".", parts.Select(f=>GetSafeExpressionField(f, isQuoted, driver)).ToArray());
			}
			// A plain name with no parentheses or dots is passed straight to the driver.
			return driver.GetSafeFieldName(fieldName, isQuoted);
		}

        /// <summary>
        /// Definition of a table
        /// </summary>
        [Serializable()]
        public class TableDefinition : IValidationSource
        {
            /// <summary>
            /// Describes one FROM source: a real table or a subquery, with optional schema and
            /// alias, its fields, and its hints.
            /// </summary>
            private string tableName;
            private string aliasName;
            private string schemaName;
            private readonly FieldDefinitionCollection fields;
            private bool allFields = false;
            private bool isSubQuery = false;

            public TableDefinition()
            {
                // The field collection is created with this table as owner, so every field added
                // to it gets TableDef pointing back here.
                this.fields = new FieldDefinitionCollection(this);
            }

            public TableDefinition(string tableName)
                : this()
            {
                this.tableName = tableName;
            }
            public TableDefinition(string tableName, string aliasName)
                : this()
            {
                this.tableName = tableName;
                this.aliasName = aliasName;
            }


            /// <summary>
            /// Returns the field with the given name
            /// </summary>
            /// <param name="fieldName"></param>
            /// <returns></returns>
            public FieldDefinition GetField(string fieldName)
            {
                foreach (FieldDefinition field in this.Fields)
                {
                    // Matches when the field's non-empty Alias equals the name or its FieldName
                    // does. Because Alias falls back to FieldName,
                    // FieldDefinition("cust_id","CustomerId") is found by either "CustomerId" or
                    // "cust_id".
                    if (!(string.IsNullOrEmpty(field.Alias) || !(field.Alias == fieldName)) || field.FieldName == fieldName) return field;
                }

                return null;
            }

            /// <summary>
            /// checks for the existance of a field within this definition
            /// </summary>
            /// <param name="fieldName"></param>
            /// <returns></returns>
            public bool ContainsField(string fieldName)
            {
                return this.GetField(fieldName) != null;
            }

            public string TableName
            {
                get { return this.tableName; }
                set { this.tableName = value; }
            }

            public string SchemaName
            {
                get { return this.schemaName; }
                set { this.schemaName = value; }
            }

            public bool IsQuoted { get; set; }

            public bool AllFields
            {
                get
                {
                    // Reads true only while no fields are defined, so adding any explicit field
                    // switches SQL generation from "alias.*" to listing columns, even when the
                    // flag was set.
                    return this.fields.Count == 0 && this.allFields;
                }
                set
                {
                    this.allFields = value;
                }
            }

            public string AliasName
            {
                get
                {
                    // With no alias, or an empty one, the table name doubles as the alias. That
                    // fallback is what makes TableName equal AliasName and suppresses the alias in
                    // SQL.
                    return string.IsNullOrEmpty(this.aliasName) ? this.tableName : this.aliasName;
                }
                set { this.aliasName = value; }
            }

            public bool IsSubQuery
            {
                get { return this.isSubQuery; }
                set { this.isSubQuery = value; }
            }

            public FieldDefinitionCollection Fields
            {
                get
                {
                    return this.fields;
                }
            }

            public List<string> ResultSetFields
            {
                get { 
                    // Lists the Alias of each field in the result set, which is FieldName, or
                    // FieldName in single quotes for expressions, when no alias is set.
                    List<string> ret = new List<string>();
                    foreach (FieldDefinition field in this.Fields)
                    {
                        if (field.InResultSet)
                            ret.Add(field.Alias);
                    }
                    return ret;
                }
            }

            /// <summary>
            /// Hints for SQL server over a specific table
            /// </summary>
            public string[] TableHints { get; set; }


            #region IValidationSource Members

            /// <summary>
            /// Goes over all the fields and returs any glaring mistakes.
            /// </summary>
            /// <returns></returns>
            public ValidationIssue[] GetValidationIssues()
            {
                List<ValidationIssue> retVal = new List<ValidationIssue>();
                // Since AllFields needs zero fields, this reports only tables that have no fields
                // and do not have the all-fields flag set.
                if (this.Fields.Count == 0 && !this.AllFields)
                {
                    retVal.Add(new ValidationIssue("no fields specified in table " + this.tableName));
                }
                if (String.IsNullOrEmpty(this.tableName))
                {
                    retVal.Add(new ValidationIssue("table name cannot be null"));
                }
                foreach (CompositeSelectStatement.FieldDefinition field in this.fields)
                {
                    if (!ValidationEngine.IsValid(field))
                    {
                        retVal.Add(new ValidationIssue(this, "field not valid: " + field.FieldName));
                    }
                }
                return retVal.ToArray();
            }

            #endregion
        }

        [Serializable()]
        public class FieldDefinition : IValidationSource
        {
			/// <summary>
			/// Defaults to true, so expression fields are parsed by GetSafeExpressionField unless
			/// this is turned off.
			/// </summary>
			private bool cleanFieldName = true;
            private string fieldName;
            private string alias;
            /// <summary>
            /// The parameterless constructor leaves this false, so such a field is not selected
            /// until InResultSet is set; the named-field constructors default it to true.
            /// </summary>
            private bool inResultSet;
            private bool isExpression;
            private bool isPrimaryKey;
            private string expressionValue;
            private TableDefinition tableDef;

            public bool IsPrimaryKey
            {
                get
                {
                    return this.isPrimaryKey;
                }
                set
                {
                    this.isPrimaryKey = value;
                }
            }

            #region Constructors

            public FieldDefinition()
            {
            }

            public FieldDefinition(string fieldName)
            {
                this.fieldName = fieldName;
                this.inResultSet = true;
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
                this.inResultSet = true;
            }
            public FieldDefinition(string fieldName, string alias, bool inResultSet)
            {
                this.fieldName = fieldName;
                this.alias = alias;
                this.inResultSet = inResultSet;
            }
            #endregion

            public string FieldName
            {
                get
                {
                    return this.fieldName;
                }
                set
                {
                    this.fieldName = value;
                }
            }
            public string Alias
            {
                get
                {
                    if (String.IsNullOrEmpty(this.alias))
                    {
                        // An expression with no alias gets its own text in single quotes as the
                        // alias, for example "'count(*)'", which is then passed to the driver as
                        // the alias name.
                        if (this.isExpression) return String.Format("'{0}'", this.fieldName);
                        return this.fieldName;
                    }
                    return this.alias;
                }
                set
                {
                    this.alias = value;
                }
            }
            public bool InResultSet
            {
                get
                {
                    return this.inResultSet;
                }
                set
                {
                    this.inResultSet = value;
                }
            }
            public bool IsExpression
            {
                get
                {
                    return this.isExpression;
                }
                set
                {
                    this.isExpression = value;
                }
            }

            public string ExpressionValue
            {
                // A value assigned while IsExpression is false is kept but reads back as empty, so
                // addField ignores it for plain columns.
                get { return IsExpression ? this.expressionValue : String.Empty; }
                set { this.expressionValue = value; }

            }

            public TableDefinition TableDef
            {
                get { return this.tableDef; }
                set { this.tableDef = value; }
            }

			/// <summary>
			/// Chooses, for expression fields without ExpressionValue, between parsing the
			/// expression per identifier and quoting the whole text as one name.
			/// </summary>
			public bool CleanFieldNameForCrossDB
			{
				get { return this.cleanFieldName; }
				set { this.cleanFieldName = value; }
			}

            public bool IsQuoted { get; set; }

            #region IValidationSource Members

            public ValidationIssue[] GetValidationIssues()
            {
                List<ValidationIssue> retVal = new List<ValidationIssue>();
                if (String.IsNullOrEmpty(this.fieldName))
                {
                    retVal.Add(new ValidationIssue(this, "field name cannot be null"));
                }
                return retVal.ToArray();
            }

            #endregion
        }

        [Serializable()]
        public enum JoinType
        {
            /// <summary>
            /// The order here only matters to callers storing the value; GetJoinType maps each
            /// member to its SQL keyword by name.
            /// </summary>
            InnerJoin,
            LeftJoin,
            RightJoin,
        }

        [Serializable()]
        public class JoinDefinition : IValidationSource
        {
            private TableDefinition toJoinTableSource;
            /// <summary>
            /// Inner join is the default when a join is built with the parameterless constructor.
            /// </summary>
            private JoinType type = JoinType.InnerJoin;
            // with this you can use whatever join "method" you want
            // (as long as it isn't dependent on the table alias!!)
            private AbstractWhereSet joinFieldExpression = new AndWhereSet();

            public JoinDefinition()
            {
            }
            /// <summary>
            /// The join condition set is rendered inside "on (...)" and its values are bound by the
            /// statement's ApplyValuesToCommand.
            /// </summary>
            public JoinDefinition(JoinType type, TableDefinition toJoinTableSource, AbstractWhereSet joinFieldExpression)
            {
                this.type = type;
                this.toJoinTableSource = toJoinTableSource;
                this.joinFieldExpression = joinFieldExpression;
            }
            public JoinType Type
            {
                get
                {
                    return this.type;
                }
                set
                {
                    this.type = value;
                }
            }
            public TableDefinition ToJoinTableSource
            {
                get
                {
                    return this.toJoinTableSource;
                }
                set
                {
                    this.toJoinTableSource = value;
                }
            }
            public AbstractWhereSet JoinFieldExpression
            {
                get
                {
                    return this.joinFieldExpression;
                }
                set
                {
                    this.joinFieldExpression = value;
                }
            }

            private string GetJoinType()
            {
                string join = string.Empty;
                switch (this.type)
                {
                    case JoinType.LeftJoin: join = " left join "; break;
                    case JoinType.InnerJoin: join = " inner join "; break;
                    case JoinType.RightJoin: join = " right join "; break;
                    // Any value outside the three members also renders as an inner join.
                    default: join = " inner join "; break;
                }
                return join;
            }

            /// <summary>
            /// Builds " &lt;join type&gt; &lt;table&gt; [&lt;delimiter&gt; alias] [hints] on
            /// (&lt;conditions&gt;) ", for example " left join " + safe("Customers") + alias "c" +
            /// " on (" + conditions + ") ".
            /// </summary>
            public string GetExpression(IORMDatabaseInterface driver, bool noLoock, ORMCommandSequence sequence)
            {
                System.Text.StringBuilder str = new System.Text.StringBuilder();
                str.Append(this.GetJoinType());

                string toJoinTableStr = this.toJoinTableSource.TableName;
                // Schema, subquery and alias handling mirror the primary table rendering in
                // GetTableSource, so the two must change together.
                if (!toJoinTableSource.IsSubQuery)
                {
                    toJoinTableStr = 
                        string.IsNullOrEmpty(toJoinTableSource.SchemaName) 
                        ? driver.GetSafeTableName(toJoinTableSource.TableName, toJoinTableSource.IsQuoted) 
                        : string.Format("{0}.{1}", driver.GetSafeTableName(toJoinTableSource.SchemaName, false), driver.GetSafeTableName(toJoinTableSource.TableName, toJoinTableSource.IsQuoted));
                }
                else
                {
                    toJoinTableStr = String.Format("({0})", toJoinTableStr);
                }

                if (!(this.toJoinTableSource.TableName.Equals(this.toJoinTableSource.AliasName)))
                {
                    toJoinTableStr += string.Format(" {0} {1} ", driver.AliasTableDelimiter, driver.GetSafeTableName(this.toJoinTableSource.AliasName, this.toJoinTableSource.IsQuoted));
                }
                // As for the primary table, hints are skipped for subqueries.
                if (!toJoinTableSource.IsSubQuery)
                    toJoinTableStr += GetTableHints(toJoinTableSource, driver, noLoock);

                str.Append(toJoinTableStr);

                // The join conditions use the statement's shared sequence, the same one
                // ApplyValuesToCommand later binds against.
                str.Append(" on (").Append(this.joinFieldExpression.GetWhereString(driver, sequence)).Append(") ");
                return str.ToString();
            }

            #region IValidationSource Members

            public ValidationIssue[] GetValidationIssues()
            {
                List<ValidationIssue> retVal = new List<ValidationIssue>();
                // A join needs a target table and at least one condition, and each missing part is
                // reported separately.
                if (this.ToJoinTableSource == null)
                {
                    retVal.Add(new ValidationIssue(this, "join table not specified"));
                }
                else if (!ValidationEngine.IsValid(this.ToJoinTableSource))
                {
                    retVal.Add(new ValidationIssue(this, "join table not valid: " + this.ToJoinTableSource.TableName));
                }
                // A join without conditions is reported because it would render an empty "on ()".
                if (JoinFieldExpression.WhereConditions.Count == 0)
                {
                    retVal.Add(new ValidationIssue(this, "no join fields specified" + this.ToJoinTableSource.TableName));
                }
                return retVal.ToArray();
            }

            #endregion
        }

        [Serializable()]
        public class FieldDefinitionCollection : System.Collections.ObjectModel.Collection<CompositeSelectStatement.FieldDefinition>
        {
            /// <summary>
            /// The table stamped onto each inserted or replaced field while OverwriteOwner is true.
            /// </summary>
            private TableDefinition owner;
            /// <summary>
            /// When true, the default, every inserted or replaced field has its TableDef
            /// overwritten with Owner, even when Owner is null.
            /// </summary>
            private bool overwriteOwner = true;

            /// <summary>
            /// The constructor TableDefinition uses, so fields added through the table point back
            /// to it.
            /// </summary>
            public FieldDefinitionCollection(TableDefinition owner)
            {
                
                this.owner = owner;
            }

            /// <summary>
            /// No owner is set, so with the default OverwriteOwner each added field gets a null
            /// TableDef.
            /// </summary>
            public FieldDefinitionCollection()
            {
                
            }

            public FieldDefinitionCollection(bool overwriteOwner)
            {
                
                this.overwriteOwner = overwriteOwner;
            }

            /// <summary>
            /// Collection&lt;T&gt; wraps the given list, so the fields already in it are not passed
            /// through InsertItem and keep their existing TableDef.
            /// </summary>
            public FieldDefinitionCollection(IList<FieldDefinition> collection)
                : base(collection)
            {
                
            }


            public TableDefinition Owner
            {
                get { return this.owner; }
                set { this.owner = value; }
            }

            public bool OverwriteOwner
            {
                get { return this.overwriteOwner; }
                set { this.overwriteOwner = value; }
            }

            public void AddRange(IEnumerable<FieldDefinition> collection)
            {
                foreach (FieldDefinition field in collection)
                {
                    // The owner is stamped here and again by InsertItem when Add runs, so both
                    // give the same result.
                    if (this.overwriteOwner) field.TableDef = this.owner;
                    this.Add(field);
                }
            }

            /// <summary>
            /// Collection&lt;T&gt; sends Add and Insert through this override, which is what makes
            /// the owner stamping apply to every addition.
            /// </summary>
            protected override void InsertItem(int index, CompositeSelectStatement.FieldDefinition item)
            {
                if (this.overwriteOwner) item.TableDef = this.Owner;
                base.InsertItem(index, item);
            }

            /// <summary>
            /// Replacing an item by index stamps the new item's owner as well.
            /// </summary>
            protected override void SetItem(int index, CompositeSelectStatement.FieldDefinition item)
            {
                if (this.overwriteOwner) item.TableDef = this.Owner;
                base.SetItem(index, item);
            }

            /// <summary>
            /// Matches on Alias, which falls back to FieldName, so an unaliased field is found by
            /// its name.
            /// </summary>
            public bool AliasExists(string fName)
            {
                return this.FindByName(fName) != null;
            }

            /// <summary>
            /// Returns the first field whose Alias equals fName exactly, with a case-sensitive
            /// comparison, or null when none does.
            /// </summary>
            public FieldDefinition FindByName(string fName)
            {
                return Find(new FindFieldByName(fName).Find);
            }

            /// <summary>
            /// Linear scan in collection order that returns the first match, or null when no field
            /// satisfies the predicate.
            /// </summary>
            public FieldDefinition Find(Predicate<FieldDefinition> much)
            {
                foreach (FieldDefinition fd in this)
                {
                    if (much(fd))
                        return fd;
                }

                return null;
            }

            /// <summary>
            /// Returns a new array in collection order, so changing the array does not change the
            /// collection.
            /// </summary>
            public CompositeSelectStatement.FieldDefinition[] ToArray()
            {
                CompositeSelectStatement.FieldDefinition[] result = new CompositeSelectStatement.FieldDefinition[this.Count];

                CopyTo(result, 0);

                return result;
            }

            /// <summary>
            /// a helper class for the Find method
            /// </summary>
            internal class FindFieldByName
            {
                /// <summary>
                /// The name compared against each field's Alias, which falls back to FieldName.
                /// </summary>
                private readonly string name;

                public FindFieldByName(string name)
                {
                    this.name = name;
                }

                /// <summary>
                /// Uses string.Equals, so the match is ordinal and case-sensitive.
                /// </summary>
                internal bool Find(FieldDefinition field)
                {
                    return this.name.Equals(field.Alias);
                }
            }
        }
    }
}
