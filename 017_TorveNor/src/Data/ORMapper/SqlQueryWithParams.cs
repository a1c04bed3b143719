/*
 * Runs a raw SQL text with a list of named parameters and returns the results as a reader, a
 * DataSet or a row count. Each execution path creates a command, applies the connection-wide
 * timeout and binds every CommandParam through its AddToCommand. A set CommandTimeout then
 * overrides the timeout. When MaxResultSetSize is zero or more, the loaded DataSet is passed to
 * ORMHelper.DataSetLimit after the query has run; the default of -1 skips that step. The overloads
 * without a driver forward to DynamicORM.DatabaseDriver.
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
	///<summary>A SQL query that is run with a list of command parameters</summary>
	[Serializable]
	[DataContract]
	public class SqlQueryWithParams : ReturnSetSQLStatement, SqlStatement, IValidationSource, IStatementHasParameters
	{
        public long GetQueryCount(IDbConnection conn)
        {
            return GetQueryCount(conn, DynamicORM.DatabaseDriver);
        }

        public IDataReader GetQueryResult(IDbConnection conn)
        {
            return GetQueryResult(conn, DynamicORM.DatabaseDriver);
        }

        public DataSet FillResult(IDbConnection conn)
        {
            return FillResult(conn, DynamicORM.DatabaseDriver);
        }


        public string GetSql()
        {
            return GetSql(DynamicORM.DatabaseDriver);
        }

        private string queryStatement;
        private List<CommandParam> commandParams = new List<CommandParam>();
        /// <summary>
        /// -1 is the default and skips the limit; any value of zero or more makes the execution
        /// paths call ORMHelper.DataSetLimit.
        /// </summary>
        private int maxResultSetSize = -1;
        public SqlQueryWithParams()
        {
        }

        /// <summary>
        /// Throws ArgumentException for a null name or a repeated name. The check uses
        /// string.Equals, so it is case-sensitive and "Id" and "id" are both accepted. A null or
        /// empty array leaves the list empty.
        /// </summary>
        public SqlQueryWithParams(string statement, CommandParam[] parameters)
        {
            this.QueryStatement = statement;
            if(parameters!=null && parameters.Length > 0)
            {
                foreach(CommandParam param in parameters)
                {
                    if(param.Name == null)
                    {
                        throw new ArgumentException("param name is null.", "parameters");
                    }
                    if (CommandParams.Any(p => string.Equals(p.Name, param.Name)))
                    {
                        throw new ArgumentException(string.Format("duplicated param name '{0}'", param.Name), "parameters");
                    }
                    this.CommandParams.Add(param);
                }
            }
        }

		///<summary>Gets or sets the query statement</summary>
		[DataMember]
		public string QueryStatement
		{
			get
			{
				return this.queryStatement;
			}
			set
			{
				this.queryStatement = value;
			}
		}
		///<summary>Gets or sets the command paramaters</summary>
		[DataMember] 
		public List<CommandParam> CommandParams
		{
			get
			{
				return this.commandParams;
			}
			set
			{
				this.commandParams = value;
			}
		}
        /// <summary>
        /// Will perform a query and return the number of results
        /// </summary>
        /// <returns></returns>
        public long GetQueryCount(IDbConnection conn, IORMDatabaseInterface driver)
        {
            // Counts by loading the whole result into a DataSet and taking the rows of its first
            // table. The count is taken after DataSetLimit has run whenever MaxResultSetSize is
            // zero or more.
            return this.FillResult(conn,driver).Tables[0].Rows.Count;
        }
        /// <summary>
        /// returns a IDataReader from the query
        /// </summary>
        /// <returns></returns>
        public IDataReader GetQueryResult(IDbConnection conn, IORMDatabaseInterface driver)
        {
            using(IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
                cmd.CommandText = this.GetSql(driver);
                foreach(CommandParam cp in CommandParams)
                {
                    cp.AddToCommand(cmd, driver);
                }
                // Runs after the parameters are bound and after the default timeout is set, so a
                // set CommandTimeout always wins.
                if(CommandTimeout.HasValue)
                {
                    cmd.CommandTimeout = CommandTimeout.Value;
                }
                
                // With a limit, the rows are buffered into a DataSet and an in-memory reader over
                // its first table is returned, so the database reader is closed before return.
                // Without a limit, the live reader is returned.
                if(this.MaxResultSetSize >=0)
                {
					DataSet ds = new DataSet();
					using(IDataReader rdr = cmd.ExecuteReader())
					{
						ds.Load(rdr,LoadOption.OverwriteChanges,new string[] { null });
						ORMHelper.DataSetLimit(ds,MaxResultSetSize);
						return ds.Tables[0].CreateDataReader();
					}
                }

                return cmd.ExecuteReader();
            }
        }

        public DataSet FillResult(IDbConnection conn, IORMDatabaseInterface driver)
        {
            DataSet result = new DataSet();
            // Constraint checks are turned off so that loading rows cannot fail on constraint
            // checks in the DataSet.
            result.EnforceConstraints = false;

            using(IDbCommand cmd = conn.CreateCommand())
            {
                cmd.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
                cmd.Connection = conn;
                cmd.CommandType = CommandType.Text;
                cmd.CommandText = this.GetSql(driver);
                foreach(CommandParam cp in CommandParams)
                {
                    cp.AddToCommand(cmd, driver);
                }
                if(CommandTimeout.HasValue)
                {
                    cmd.CommandTimeout = CommandTimeout.Value;
                }

                // The profiler times only command execution and loading, and labels the entry with
                // the SQL text.
                using(ProfilerService.StartProfile(ProfilerType.Database,cmd.CommandText))
                {
                    using(IDataReader rdr = cmd.ExecuteReader())
                    {
                        result.Load(rdr,LoadOption.OverwriteChanges,new string[] { null });
                    }	
                }
                // The limit is applied after every row has been loaded, so the database still
                // sends the full result.
                if(MaxResultSetSize >=0)
                {
					ORMHelper.DataSetLimit(result,MaxResultSetSize);
                }
                return result;
            }
        }
        ///<summary>Gets or sets the max results that can be returned</summary>
		[DataMember]
        public int MaxResultSetSize
        {
            get
            {
                return this.maxResultSetSize;
            }
            set
            {
                this.maxResultSetSize = value;
            }
        }
        /// <summary>
        /// The driver is ignored; the statement text is returned exactly as stored, with no dialect
        /// rewriting.
        /// </summary>
        public string GetSql(IORMDatabaseInterface driver)
        {
            return this.QueryStatement;
        }

        /// <summary>
        /// Produces one pair per parameter, in list order, each converted by SqlStatementHelper,
        /// which turns DBNull values into null.
        /// </summary>
        public DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
        {
            List<DataPair> result = new List<DataPair>();
            foreach(CommandParam cp in CommandParams)
            {
				result.Add(SqlStatementHelper.ConvertCommandParamToDataPair(driver, cp));
            }

            return result.ToArray();
        }

        /// <summary>
        /// Used primarily with update statements, this prevents timeout issue by telling the db engine to wait X seconds before timing out
        /// </summary>
        public int? CommandTimeout {
            get;
            set;
        }

        /// <summary>
        /// Flags a null or empty statement, but whitespace-only text passes. Otherwise returns an
        /// empty array, not null.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            if(String.IsNullOrEmpty(this.QueryStatement))
            {
                return new ValidationIssue[] {new ValidationIssue("The query statement  is empty")};
            }
            else
            {
                return new ValidationIssue[] { };
            }
        }
    }
}
