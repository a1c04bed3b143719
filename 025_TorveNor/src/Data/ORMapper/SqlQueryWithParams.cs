/*
 * Runs caller-supplied SQL text with named parameters and returns the rows either as a DataSet or
 * as a data reader. Results can be cut to MaxResultSetSize rows. Each run creates a new command,
 * adds every CommandParam, and applies CommandTimeout over the default before executing. GetSql
 * returns the stored text unchanged. GetQueryCount loads the result through FillResult and counts
 * the rows of the first table.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Profiler;
using System.Runtime.Serialization;

namespace TorveNor.Data.ORMapper
{
	[DataContractAttribute()]
	[Serializable]
	public class SqlQueryWithParams : ReturnSetSQLStatement, IStatementHasParameters
    {
        private string queryStatement;
        private List<CommandParam> commandParams = new List<CommandParam>();
        /// <summary>
        /// -1 means no limit. Any value of zero or more, including 0, makes the loaders call
        /// ORMHelper.DataSetLimit.
        /// </summary>
        private int maxResultSetSize = - 1;

        public SqlQueryWithParams()
        {
        }

        /// <summary>
        /// Null or empty parameters leave the list empty. A null name or a name already added
        /// throws ArgumentException.
        /// </summary>
        public SqlQueryWithParams(string statement, CommandParam[]  parameters) 
        {
            QueryStatement = statement;

            if (parameters == null || parameters.Length == 0) return;

            foreach (var param in parameters)
            {
                if (param.Name == null) throw new ArgumentException("param name is null.", "parameters");
                if (CommandParams.Any(p => string.Equals(p.Name, param.Name))) throw new ArgumentException(string.Format("duplicated param name '{0}'", param.Name), "parameters");
                CommandParams.Add(param);
            }
        }

        [DataMember()]
        public string QueryStatement
        {
            get { return queryStatement; }
            set { queryStatement = value; }
        }
        
        [DataMember()]
        public List<CommandParam> CommandParams
        {
            get { return commandParams; }
            set { commandParams = value; }
        }

        /// <summary>
        /// The count comes from loading the rows, capped by MaxResultSetSize when set, rather than
        /// from a COUNT query.
        /// </summary>
        public long GetQueryCount(IDbConnection conn, IORMDatabaseInterface driver)
        {
            return FillResult(conn, driver).Tables[0].Rows.Count;
        }

        // For some reason, yes this does return an object implementing IDataReader. Yes, you need to
        // still dispose the object. Yes, I find it odd too.
        public IDataReader GetQueryResult(IDbConnection conn, IORMDatabaseInterface driver)
        {
            using (IDbCommand command = conn.CreateCommand())
            {
                command.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
                command.CommandText = GetSql(driver);

                foreach (CommandParam param in CommandParams)
                {
                    param.AddToCommand(command, driver);
                }

                if (CommandTimeout.HasValue)
                {
                    command.CommandTimeout = CommandTimeout.Value;
                }

                var reader = command.ExecuteReader();

                // With a limit, the live reader is read to the end into a DataSet and closed, and
                // the rows are trimmed. An in-memory DataTableReader over the first table is
                // returned instead of the database reader.
                if (MaxResultSetSize >= 0)
                {
                    DataSet ds = new DataSet();
                    // Constraints are switched off so that loading does not reject rows against a
                    // schema inferred from the reader.
                    ds.EnforceConstraints = false;
                    using (reader)
                    {
                        ds.Load(reader, LoadOption.OverwriteChanges, new string[1]);
                    }
                    ORMHelper.DataSetLimit(ds, MaxResultSetSize);                
                    DataTableReader dtReader = ds.Tables[0].CreateDataReader();
                    return dtReader;
                }
                
                return reader;
            }
        }

        public DataSet FillResult(IDbConnection conn, IORMDatabaseInterface driver)
        {
            DataSet ds = new DataSet();
            ds.EnforceConstraints = false;
            using (IDbCommand command = conn.CreateCommand())
            {
                command.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
                // Unlike GetQueryResult, this path sets the connection and the Text command type
                // explicitly.
                command.Connection = conn;
                command.CommandType = CommandType.Text;
                command.CommandText = GetSql(driver);
                
                foreach (CommandParam param in CommandParams)
                {
                    param.AddToCommand(command, driver);
                }

                if (CommandTimeout.HasValue)
                {
                    command.CommandTimeout = CommandTimeout.Value;
                }

				// Only executing and loading are timed, under the database profiler type with the
				// SQL text as the label.
				using (ProfileStep timer = ProfilerService.StartProfile(ProfilerType.Database, command.CommandText, null))
					using (IDataReader reader = command.ExecuteReader())
					{
						ds.Load(reader, LoadOption.OverwriteChanges, new string[1]);
					}

                // Trimming runs after every row has been loaded, so the database still sends the
                // full result.
                if (MaxResultSetSize >= 0)
                    ORMHelper.DataSetLimit(ds, MaxResultSetSize);
            }
            return ds;
        }

        [DataMember()]
        public int MaxResultSetSize
        {
            get
            {
                return maxResultSetSize;
            }
            set
            {
                maxResultSetSize = value;
            }
        }

        #region SqlStatement Members
        public string GetSql(IORMDatabaseInterface driver)
        {
            return QueryStatement;
        }

        /// <summary>
        /// Names are kept as they are, unlike the stored-procedure statement, which appends
        /// "Param".
        /// </summary>
        public DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
        {
            List<DataPair> retVal = new System.Collections.Generic.List<DataPair>();
            foreach (CommandParam param in CommandParams)
            {
                retVal.Add(SqlStatementHelper.ConvertCommandParamToDataPair(driver, param));
            }
            return retVal.ToArray();
        }

        #endregion

        /// <summary>
        /// Null keeps the default timeout from ConnectionUtilities; a value replaces it on every
        /// command this class creates.
        /// </summary>
        public int? CommandTimeout { get; set; }
	}
}
