/*
 * Builds and runs a call to a stored procedure that returns rows, keeping its named parameters in
 * a dictionary keyed by parameter name. Each execution path (count, reader, DataSet) builds its
 * command through CreateExecuteCommand. That method sets the optionally schema-qualified procedure
 * name, adds parameters according to the driver's output-parameter support, applies the timeout
 * and can ask the driver for an out cursor. After execution, Output and InputOutput values are
 * copied back into the stored ProcedureParam objects when the driver supports output parameters.
 * DisposeParameters then releases command parameters whose names are not keys in the dictionary.
 * GetSql and GetParametersAsPairs produce a textual form with "Param"-suffixed names and need no
 * connection.
 */
using System;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Profiler;

namespace TorveNor.Data.ORMapper
{
    public class ExecuteStoredProcedureWithReturn : ReturnSetSQLStatement, IStatementHasParameters
    {

        #region Constructors

        /// <summary>
        /// Delegates with an empty array, so the statement starts with no parameters and no schema.
        /// </summary>
        public ExecuteStoredProcedureWithReturn(string name)
            : this(name, new ProcedureParam[] { })
        {

        }

        /// <summary>
        /// The schema is assigned after the chained constructor has validated the name.
        /// </summary>
        public ExecuteStoredProcedureWithReturn(string name, string schemaName)
            : this(name, new ProcedureParam[] { })
        {
            this.schemaName = schemaName;
        }

        public ExecuteStoredProcedureWithReturn(string name, string schemaName, ProcedureParam[] parameters)
            : this(name, parameters)
        {
            this.schemaName = schemaName;
        }

        #endregion

        /// <summary>
        /// Gets/Sets whether or not to add the cursor param to the storage 
        /// procedure or not.
        /// </summary>
        public bool MustAddRefCursor
        {
            // Read by CreateExecuteCommand on every execution, so toggling it between runs changes
            // whether the driver adds its cursor.
            get { return mustAddRefCursor; }
            set { mustAddRefCursor = value; }
        }

        #region Members
        /// <summary>
        /// Defaults to true, so each command gets the driver's out cursor unless a caller turns
        /// this off.
        /// </summary>
        private bool mustAddRefCursor = true;

        /// <summary>
        /// ProcedureParam values are held by reference, so output values written back after
        /// execution are visible through the objects the caller passed in.
        /// </summary>
        private readonly SyncDictionary<string, ProcedureParam> procedureParams = new SyncDictionary<string, ProcedureParam>();
        private readonly string procedureName;
        private string schemaName;

        /// <summary>
        /// A null name throws; a null or empty array leaves no parameters. Every parameter needs a
        /// non-null name, and a second parameter with an already-added name throws instead of
        /// overwriting the first.
        /// </summary>
        public ExecuteStoredProcedureWithReturn(string name, ProcedureParam[] parameters)
        {

            if (name == null)
                throw new ArgumentNullException("name");

            this.procedureName = name;
            if (parameters != null && parameters.Length > 0)
            {
                foreach (var param in parameters)
                {
                    if (param.Name == null)
                        throw new ArgumentException("param name is null.", "parameters");
                    if (procedureParams.ContainsKey(param.Name))
                        throw new ArgumentException($"duplicated param name '{param.Name}'", "parameters");
                    procedureParams.Add(param.Name, param);
                }
            }

        }

        public string SchemaName
        {
            get { return  schemaName; }
            set { schemaName=value; }
        }

        /// <summary>
        /// Runs the procedure with ExecuteScalar and converts the first column of the first row to
        /// long. Output parameters are copied back only afterwards, once the command has run.
        /// </summary>
        public virtual long GetQueryCount(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {
            using (IDbCommand command = CreateExecuteCommand(conn, tr, driver))
            {
                command.CommandTimeout = CommandTimeout ?? ConnectionUtilities.GetConnectionTimeout();
                var countObject = command.ExecuteScalar();
                var count = (long)Convert.ChangeType(countObject, typeof(long));

                if (driver.DoesSuportOutputParameterAndDataSet)
                {
                    // Only Output and InputOutput parameters receive values. Each value is read
                    // from the command parameter found under the driver's safe name for that
                    // parameter, and is converted by the driver.
                    foreach (var parameter in procedureParams.Values.Where(pr => pr.Direction == System.Data.ParameterDirection.InputOutput || pr.Direction == System.Data.ParameterDirection.Output))
                    {
                        parameter.Value = driver.GetParameterValue(
                            command.Parameters[driver.GetSafeFieldName(parameter.Name, parameter.IsQuoted)]
                            as IDbDataParameter);
                    }
                }
                // Runs before returning, while the command is still alive inside the using block.
                DisposeParameters(command);
                return count;
            }
        }

        /// <summary>
        /// Same as the overload above, run outside any transaction.
        /// </summary>
        public virtual long GetQueryCount(IDbConnection conn, IORMDatabaseInterface driver)
        {
            return GetQueryCount(conn, null, driver);
        }

        public int MaxResultSetSize { get; set; }

        /// <summary>
        /// Executes the stored procedure and returns the result set
        /// </summary>
        public virtual IDataReader GetQueryResult(IDbConnection conn, IORMDatabaseInterface driver)
        {
            using (IDbCommand command = CreateExecuteCommand(conn, null, driver))
            {
                command.CommandTimeout = CommandTimeout ?? ConnectionUtilities.GetConnectionTimeout();
                IDataReader dataReader = command.ExecuteReader();
                // Output parameter values are generally only populated once the reader is closed.
                // When such parameters exist, the rows are first buffered into a DataSet so the
                // reader can be closed. Then the output values are read, and a reader over the
                // buffered first table is returned instead.
                if (driver.DoesSuportOutputParameterAndDataSet && procedureParams.Values.Any(pr => pr.Direction == System.Data.ParameterDirection.InputOutput || pr.Direction == System.Data.ParameterDirection.Output))
                {
                    var ds = new DataSet();
                    // Disposing the live reader here is what makes the output values readable in
                    // the loop below.
                    using (dataReader)
                    {
                        ds.Load(dataReader, LoadOption.OverwriteChanges, new string[1]);
                    }
                    // Note that the caller still receives rows through the replacement reader
                    // created from the buffered table.
                    foreach (var parameter in procedureParams.Values.Where(pr => pr.Direction == System.Data.ParameterDirection.InputOutput || pr.Direction == System.Data.ParameterDirection.Output))
                    {
                        parameter.Value = driver.GetParameterValue(
                            command.Parameters[driver.GetSafeFieldName(parameter.Name, parameter.IsQuoted)]
                            as IDbDataParameter);
                    }
                    dataReader = ds.Tables[0].CreateDataReader();
                }
                DisposeParameters(command);
                return dataReader;
            }
        }

        /// <summary>
        /// Executes the stored procedure and returns the result set
        /// </summary>
        public virtual DataSet FillResult(IDbConnection conn, IORMDatabaseInterface driver)
        {
            // Constraints are off so loaded rows are not rejected by keys or constraints the
            // DataSet may infer.
            var ds = new DataSet { EnforceConstraints = false };
            using (IDbCommand command = CreateExecuteCommand(conn, null, driver))
            {
                if (CommandTimeout != null)
                {
                    command.CommandTimeout = CommandTimeout.Value;
                }
                else
                {
                    command.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
                }

                // The execution and the load are timed under a database profiler scope labelled
                // with the command text.
                using (ProfilerService.StartProfile(ProfilerType.Database, command.CommandText, null, 0))
                using (IDataReader dataReader = command.ExecuteReader())
                {
                    ds.Load(dataReader, LoadOption.OverwriteChanges, new string[1]);
                }

                // The reader is already disposed at this point, so output values are final when
                // copied back.
                if (driver.DoesSuportOutputParameterAndDataSet)
                {
                    foreach (var parameter in procedureParams.Values.Where(pr => pr.Direction == System.Data.ParameterDirection.InputOutput || pr.Direction == System.Data.ParameterDirection.Output))
                    {
                        parameter.Value = driver.GetParameterValue(
                            command.Parameters[driver.GetSafeFieldName(parameter.Name, parameter.IsQuoted)]
                            as IDbDataParameter);
                    }
                }
                DisposeParameters(command);
                return ds;
            }
        }

        /// <summary>
        /// The driver argument is not used. The output lists parameters in dictionary enumeration
        /// order. For example, procedure "GetOrders" with parameters "id" and "from" gives
        /// "GetOrders id = idParam, from = fromParam".
        /// </summary>
        public string GetSql(IORMDatabaseInterface driver)
        {
            var out1 = new StringBuilder(this.procedureName);
            var count = 0;

            foreach (var param in this.procedureParams.Values)
            {
                // The first parameter is separated from the name by a space, each later one by a
                // comma.
                if (count == 0)
                    out1.Append(" ");
                else
                    out1.Append(", ");
                ++count;
                out1.Append(param.Name + " = " + param.Name + "Param");
            }
            return out1.ToString();
        }

        /// <summary>
        /// Each pair's name gets the same "Param" suffix that GetSql uses, so pairs match the names
        /// in that text.
        /// </summary>
        public DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
        {
            var myList = new System.Collections.Generic.List<DataPair>();


            foreach (var param in this.procedureParams.Values)
            {
                var p = SqlStatementHelper.ConvertCommandParamToDataPair(driver, param);
                p.Name = p.Name + "Param";
                myList.Add(p);
            }

            return myList.ToArray();
        }

        /// <summary>
        /// The caller owns the returned command and must dispose it.
        /// </summary>
        public IDbCommand CreateExecuteCommand(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {
            var command = conn.CreateCommand();

            // The connection default is set first and replaced below only when CommandTimeout has
            // a value.
            command.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();

            command.CommandType = CommandType.StoredProcedure;
            // The schema and procedure names are made safe separately, and the schema is never
            // quoted. With schema "dbo" and procedure "P", the text is the driver's safe "dbo", a
            // dot, then the driver's safe "P".
            command.CommandText = string.IsNullOrEmpty(SchemaName)
                ? driver.GetSafeTableName(procedureName, this.IsQuoted)
                : $"{driver.GetSafeTableName(SchemaName, false)}.{driver.GetSafeTableName(procedureName, this.IsQuoted)}";

            if (tr != null)
                command.Transaction = tr;

            foreach (var parameter in procedureParams.Values)
            {
                // A driver with output support gets every parameter, whatever its direction.
                if (driver.DoesSuportOutputParameterAndDataSet)
                    parameter.AddToCommand(command, driver);
                else
                {
                    // Without output support, only Input parameters are added, and InputOutput
                    // parameters are added as Input. Output and other directions are left off the
                    // command.
                    if (parameter.Direction == System.Data.ParameterDirection.Input)
                        parameter.AddToCommand(command, driver);
                    else if (parameter.Direction == System.Data.ParameterDirection.InputOutput)
                    {
                        // This changes the stored parameter itself, so it stays Input for all
                        // later executions of this statement.
                        parameter.Direction = System.Data.ParameterDirection.Input;
                        parameter.AddToCommand(command, driver);
                    }
                }
            }

            if (CommandTimeout != null)
            {
                command.CommandTimeout = CommandTimeout.Value;
            }

            // The cursor is added after the user parameters, so it follows them in the command's
            // parameter list.
            if (this.MustAddRefCursor)
                driver.AddOutCursorToStorageProc(command);

            return command;
        }

        /// <summary>
        /// For each command parameter whose name is not a key in procedureParams, the value is
        /// disposed if it is disposable and not null or DBNull. Then the parameter itself is
        /// disposed if it is disposable.
        /// </summary>
        private void DisposeParameters(IDbCommand command)
        {
            foreach (IDataParameter p in command.Parameters)
                if (!procedureParams.ContainsKey(p.ParameterName))
                {
                    if (p.Value != null && p.Value != DBNull.Value)
                    {
                        var d = p.Value as IDisposable;
                        if (d != null) d.Dispose();
                    }

                    var v = p as IDisposable;
                    if (v != null) v.Dispose();
                }
        }

        #endregion

        /// <summary>
        /// Null means the connection's default timeout is used.
        /// </summary>
        public int? CommandTimeout { get; set; }

        /// <summary>
        /// Applies to the procedure name only; the schema name is always passed unquoted.
        /// </summary>
        [DataMember]
        public bool IsQuoted { get; set; }
    }
}
