using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using System.Runtime.Serialization;
using TorveNor.Utilities.Profiler;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// Runs a stored procedure that returns result sets and can hand back output parameter values.
    /// Output values are copied into the ProcedureParam objects after each run, so callers read
    /// them from the same instances they passed in.
    /// </summary>
    public class ExecuteStoredProcedureWithReturn : ReturnSetSQLStatement, IStatementHasParameters
    {
        private bool mustAddRefCursor = true;
        private string schemaName;

        /// <summary>
        /// Creates a stored procedure with the specified procedure name and no parameters
        /// </summary>
        /// <param name="name">the name of the procedure in the database</param>
        public ExecuteStoredProcedureWithReturn(string name)
            : this(name, new ProcedureParam[0])
        {
        }

        public ExecuteStoredProcedureWithReturn(string name, string schemaName)
           : this(name, new ProcedureParam[0])
        {
            this.schemaName = schemaName;
        }

        public ExecuteStoredProcedureWithReturn(string name, string schemaName, params ProcedureParam[] parameters)
            : this(name, parameters)
        {
            this.schemaName = schemaName;
        }

        #region Filling of datasets and IQuery
        /// <summary>
        /// Returns the possible number of rows. Assumes that the first column of the result is the number of rows.
        /// </summary>
        /// <param name="conn"></param>
        /// <returns></returns>
        public long GetQueryCount(IDbConnection conn)
        {
            return this.GetQueryCount(conn, DynamicORM.DatabaseDriver);
        }

        /// <summary>
        /// Returns the query as a datareader
        /// </summary>
        /// <param name="conn"></param>
        /// <returns></returns>
        public IDataReader GetQueryResult(IDbConnection conn)
        {
            return this.GetQueryResult(conn, DynamicORM.DatabaseDriver);
        }



        /// <summary>
        /// Creates a dataset that contains the result of this select statement
        /// </summary>
        /// <param name="conn">Connection to use</param>
        /// <returns>the filled data set</returns>
        public DataSet FillResult(IDbConnection conn)
        {
            return this.FillResult(conn, DynamicORM.DatabaseDriver);
        }


        /// <summary>
        /// not supported
        /// </summary>
        /// <returns>returns null</returns>
        public string GetSql()
        {
            return null;
        }


        /// <summary>
        /// not supported
        /// </summary>
        /// <returns>an empty array</returns>
        public ValidationIssue[] GetValidationIssues()
        {
            return new ValidationIssue[0];
        }
        #endregion

        /// <summary>
        /// Specifies if the RefCursor parameter should be added for database drivers that support the feature.
        /// </summary>
        public bool MustAddRefCursor
        {
            get { return mustAddRefCursor; }
            set { mustAddRefCursor = value; }
        }

        #region Creation of statement

        /// <summary>
        /// Creates a stored procedure with the specifed procedure name and specified parameters
        /// </summary>
        /// <param name="name">the name of the procedure in the database</param>
        /// <param name="parameters">parameters of this stored procedure</param>
        public ExecuteStoredProcedureWithReturn(string name, params ProcedureParam[] parameters)
        {
            // An empty name is rejected here too, not only null, and both cases throw
            // ArgumentNullException.
            if (string.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            this.procedureName = name;

            if (parameters != null && parameters.Length > 0)
            {
                foreach (ProcedureParam param in parameters)
                {
                    if (param.Name == null)
                    {
                        throw new ArgumentException("param name is null.", "parameters");
                    }

                    // Names are compared case-sensitively, so "Id" and "id" both pass this check.
                    // Order of insertion is kept because the queue is also the order handed to
                    // FormatProcedureCommand.
                    if (procParams.Any(x => x.Name.Equals(param.Name)))
                    {
                        throw new ArgumentException("duplicated param name '" + param.Name + "'", "parameters");
                    }
                    else
                    {
                        procParams.Enqueue(param);
                    }
                }
            }
        }

        private readonly Queue<ProcedureParam> procParams = new Queue<ProcedureParam>();
        private string procedureName;

        public string SchemaName { get => schemaName; set => schemaName = value; }

        /// <summary>
        /// The first column of the first row is converted to long. A DBNull or non-numeric scalar
        /// makes Convert.ChangeType throw.
        /// </summary>
        public virtual long GetQueryCount(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {
            using (IDbCommand command = CreateExecuteCommand(conn, tr, driver))
            {
                command.CommandTimeout = CommandTimeout ?? ConnectionUtilities.GetConnectionTimeout();

                long result = (long)Convert.ChangeType(command.ExecuteScalar(), typeof(long));

                // Output values are only readable from the command when the driver supports real
                // output parameters. Otherwise they were never added to the command.
                if (driver.DoesSuportOutputParameterAndDataSet)
                {
                    foreach (ProcedureParam param in procParams.ToArray().Where(pr =>
                        pr.Direction == ParameterDirection.InputOutput || pr.Direction == ParameterDirection.Output))
                    {
                        // The parameter is looked up by the driver's safe field name, because that
                        // is the name AddToCommand is expected to register it under.
                        param.Value = driver.GetParameterValue(command.Parameters[driver.GetSafeFieldName(param.Name, param.IsQuoted)] as IDbDataParameter);
                    }
                }

                this.DisposeParameters(command);
                return result;
            }
        }

        /// <summary>
        /// Returns the number of rows that "would" be returned in a select statement.
        /// </summary>
        /// <param name="conn">The connection to use</param>
        public virtual long GetQueryCount(IDbConnection conn, IORMDatabaseInterface driver)
        {
            return this.GetQueryCount(conn, null, driver);
        }

        /// <summary>
        /// GetQueryResult will return the specified amount of the record set.
        /// </summary>
        public int MaxResultSetSize { get; set; }

        /// <summary>
        /// Returns a DataReader of the result set.
        /// </summary>
        /// <param name="conn">The database connection to use.</param>
        /// <remarks>
        /// Note that caller is likely to iterate the reader until the end, closing the
        /// underlying connection and DB command.  However,  it's possible that a caller
        /// could abort early or otherwise not iterate to the end - that's not great,
        /// might leave dangling unclosed connections unless the pool is smart enough to
        /// close/reclaim lingering connections.
        /// </remarks>
        public virtual IDataReader GetQueryResult(IDbConnection conn, IORMDatabaseInterface driver)
        {
            IDbCommand command = this.CreateExecuteCommand(conn, null, driver);
            {
                command.CommandTimeout = CommandTimeout ?? ConnectionUtilities.GetConnectionTimeout();

                var result = command.ExecuteReader();

                //For the datatables we are going to create a dataset and then transform a data table, so we can retrieve the output parameter
                if ( driver.DoesSuportOutputParameterAndDataSet 
                     && procParams
                            .ToArray()
                            .Any(pr => pr.Direction == ParameterDirection.InputOutput || pr.Direction == ParameterDirection.Output))
                {
                    DataSet ds = new DataSet();
                    using (result)
                    {
                        // The single empty table name makes Load put the first result set into one
                        // table. Only that table is returned below.
                        ds.Load(result, LoadOption.OverwriteChanges, new string[1]);
                    }

                    foreach (ProcedureParam param in procParams.ToArray().Where(pr =>
                        pr.Direction == ParameterDirection.InputOutput || pr.Direction == ParameterDirection.Output))
                    {
                        param.Value = driver.GetParameterValue(command.Parameters[driver.GetSafeFieldName(param.Name, param.IsQuoted)] as IDbDataParameter);
                    }

                    // The returned reader is over the in-memory table, so the command can be
                    // disposed while the caller still reads it. The reader returned in the other
                    // branch still depends on the live command.
                    result = ds.Tables[0].CreateDataReader();
                    this.DisposeParameters(command);
                    command.Dispose();
                }

                return result;
            }
        }

        /// <summary>
        /// Creates a dataset which is the result of this stored procedure
        /// </summary>
        /// <param name="conn">Connection to use when filling the result sets</param>
        /// <returns></returns>
        public virtual DataSet FillResult(IDbConnection conn, IORMDatabaseInterface driver)
        {
            DataSet returnValue = new DataSet();
            returnValue.EnforceConstraints = false;
            //it is important that the dbcommand is closed and disposed before the dataset and datatables is returned
            //otherwise the connection will stay open
            using (IDbCommand command = this.CreateExecuteCommand(conn, null, driver))
            {
                // The explicit timeout overrides the one already set in CreateExecuteCommand.
                // Without one, the system default is applied again.
                if (this.CommandTimeout.HasValue)
                {
                    command.CommandTimeout = CommandTimeout.Value; //if a value was specified, use that
                }
                else
                {
                    command.CommandTimeout = ConnectionUtilities.GetConnectionTimeout(); //if nothing was specified, use the system default
                }
                using (ProfilerService.StartProfile(ProfilerType.Database, command.CommandText))
                using (IDataReader dr = command.ExecuteReader())
                {                    
                    // Loading through the reader and disposing it before reading output parameters
                    // is required. Providers only populate output values once the reader is
                    // closed.
                    returnValue.Load(dr, LoadOption.OverwriteChanges, new string[1]); //load the datatable into the dataset

                    
                }

                // Output parameters are read only after the reader's using block has ended.
                if (driver.DoesSuportOutputParameterAndDataSet)
                {
                    foreach (ProcedureParam param in procParams.ToArray().Where(pr =>
                        pr.Direction == ParameterDirection.InputOutput || pr.Direction == ParameterDirection.Output))
                    {
                        param.Value = driver.GetParameterValue(command.Parameters[driver.GetSafeFieldName(param.Name, param.IsQuoted)] as IDbDataParameter);
                    }
                }

                // Only parameters the driver added itself, such as the ref cursor, are disposed.
                // User ProcedureParams are left intact so their values survive.
                this.DisposeParameters(command);

                return returnValue;
            }

        }

        /// <summary>
        /// Produces a readable form only, for example "proc a = aParam, b = bParam". The Param
        /// suffix matches the pair names from GetParametersAsPairs.
        /// </summary>
        public string GetSql(IORMDatabaseInterface driver)
        {
            StringBuilder sql = new StringBuilder(this.procedureName);
            int count = 0;
            foreach (ProcedureParam param in procParams.ToArray())
            {
                if (count == 0)
                {
                    sql.Append(" ");
                }
                else
                {
                    sql.Append(", ");
                }
                count++;
                sql.Append(param.Name + " = " + param.Name + "Param");
            }

            return sql.ToString();
        }

        public DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
        {
            List<DataPair> pairs = new List<DataPair>();
            foreach (ProcedureParam param in procParams.ToArray())
            {
                DataPair pair = SqlStatementHelper.ConvertCommandParamToDataPair(driver, param);
                pair.Name = pair.Name + "Param";
                pairs.Add(pair);
            }

            return pairs.ToArray();
        }
        #endregion

        /// <summary>
        /// Callers own the returned command and must dispose it. The order is timeout, then text,
        /// then parameters, and the ref cursor goes last, after the user parameters.
        /// </summary>
        public IDbCommand CreateExecuteCommand(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {
            IDbCommand command = conn.CreateCommand();
            command.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
            command.CommandType = driver.GetStoredProcedureCommandType();
            // Only the procedure name honours IsQuoted. The schema is always passed unquoted to
            // GetSafeTableName.
            string fullProcedureName = string.IsNullOrEmpty(SchemaName) ? driver.GetSafeTableName(this.procedureName, IsQuoted) : string.Format("{0}.{1}", driver.GetSafeTableName(SchemaName, false), driver.GetSafeTableName(this.procedureName, IsQuoted));
            command.CommandText = driver.FormatProcedureCommand(fullProcedureName, this.procParams.ToArray());
            if (tr != null)
            {
                command.Transaction = tr;
            }
            foreach (ProcedureParam param in procParams.ToArray())
            {
                if (driver.DoesSuportOutputParameterAndDataSet)
                {
                    //the out parameter is supported on this database driver, so lets just send in the direction
                    //that this parameter defines
                    param.AddToCommand(command, driver);
                }
                else
                {
                    //out parameter is not supported on all databases
                    //for that reason, we always only send in the values
                    //for the output parameter, we will specify a
                    //ref cursor and add the fetch in the end
                    if (param.Direction == ParameterDirection.Input)
                    {
                        param.AddToCommand(command, driver);
                    }
                    else if (param.Direction == ParameterDirection.InputOutput) //for input output params, we have to change the direction to input
                    {
                        // This mutates the caller's ProcedureParam permanently. Reusing it later,
                        // even with another driver, sends it as Input only.
                        param.Direction = ParameterDirection.Input;
                        param.AddToCommand(command, driver);
                    }
                }
            }
            if (this.CommandTimeout.HasValue)
            {
                command.CommandTimeout = this.CommandTimeout.Value;
            }

            // The cursor is added even when the driver supports output parameters.
            // AddOutCursorToStorageProc decides whether it applies.
            if (MustAddRefCursor)
            {
                driver.AddOutCursorToStorageProc(command);
            }

            return command;
        }


        private void DisposeParameters(IDbCommand command)
        {
            foreach (IDataParameter param in command.Parameters)
            {
                // A command parameter counts as driver-added when its name matches no
                // ProcedureParam name exactly. A safe name that differs from the raw name
                // therefore also falls into this set.
                if (!procParams.Any(x => x.Name == param.ParameterName))
                {
                    if (param.Value != DBNull.Value)
                    {
                        var paramValueDisposable = param.Value as IDisposable;
                        if (paramValueDisposable != null)
                        {
                            paramValueDisposable.Dispose();
                        }
                    }
                    var paramDisposable = param as IDisposable;
                    if (paramDisposable != null)
                    {
                        paramDisposable.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// The number of seconds before a command will time out.  If null, it'll use the setting from the connection string.
        /// </summary>
        public int? CommandTimeout { get; set; }
        /// <summary>
        /// Indicates whether or not the procedure name is quoted when building this statement
        /// </summary>
        [DataMember]
        public bool IsQuoted { get; set; }



    }
}
