/*
 * Wraps one stored-procedure call as a serializable statement whose result is only the
 * affected-row count. The constructors check and store the procedure name and a list of uniquely
 * named parameters. Execute builds a StoredProcedure command from them and runs it with
 * ExecuteNonQuery. It then writes the values of Output and InputOutput parameters back into the
 * same ProcedureParam objects, so callers read results from the list they supplied. GetSql and
 * GetParametersAsPairs give a text rendering and name/value pairs that Execute itself does not
 * use.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Runtime.Serialization;
using TorveNor.Utilities.Profiler;

namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// This SQLStatement type executes a stored procedure and returns no results. If you need to get output from this stored procedure, consider adding your 
    /// OUT parameters with ProcedureParam class
    /// </summary>
    [DataContractAttribute()]
    public class ExecuteStoredProcedureNoReturn : BaseNoReturnSql
    {
        public ExecuteStoredProcedureNoReturn(string name) : this(name, new ProcedureParam[0])
        {

        }

        /// <summary>
        /// Chains to the main constructor with an empty array, so only the name is checked there;
        /// the schema is assigned after that constructor returns.
        /// </summary>
        public ExecuteStoredProcedureNoReturn(string name, string schemaName) : this(name, new ProcedureParam[0])
        {
            this.schemaName = schemaName;
        }

        public ExecuteStoredProcedureNoReturn(string name, string schemaName, ProcedureParam[] parameters) : this(name, parameters)
        {
            this.schemaName = schemaName;
        }

        private List<ProcedureParam> procedureParams = new List<ProcedureParam>();
        private string procedureName;
        private string schemaName;

        /// <summary>
        /// A null name throws ArgumentNullException, and a null or empty parameter array leaves the
        /// list empty. A parameter with a null name throws ArgumentException. A second parameter
        /// with an already-added name also throws, so two parameters both named "id" fail on the
        /// second.
        /// </summary>
        public ExecuteStoredProcedureNoReturn(string name, ProcedureParam[] parameters)
        {
            if (name == null)
            {
                throw new ArgumentNullException("name");
            }

            this.procedureName = name;

            if (parameters == null || parameters.Length == 0)
            {
                return;
            }

            foreach (var param in parameters)
            {
                if (param.Name == null)
                {
                    throw new ArgumentException("param name is null.", "parameters");
                }

                // The duplicate check runs against the list being filled, so it only compares
                // parameters passed in this array.
                if (ProcedureParams.Any(p => string.Equals(p.Name, param.Name)))
                {
                    throw new ArgumentException(string.Format("duplicated param name '{0}'", param.Name), "parameters");
                }

                ProcedureParams.Add(param);
            }
        }

        /// <summary>
        /// Gets or sets the name of the schema.
        /// </summary>
        /// <value>The name of the schema.</value>
        [DataMember()]
        public string SchemaName
        {
            get { return schemaName; }
            set { schemaName = value; }
        }

        [DataMember()]
        public List<ProcedureParam> ProcedureParams
        {
            get { return procedureParams; }
            set { procedureParams = value; }
        }

        [DataMember()]
        public string ProcedureName
        {
            get { return procedureName; }
            set { procedureName = value; }
        }

        /// <summary>
        /// Delegates with a null transaction, so the command is not enlisted in one.
        /// </summary>
        public override long Execute(IDbConnection conn, IORMDatabaseInterface driver)
        {
            return Execute(conn, null, driver);
        }

        public override long Execute(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
        {
            using (IDbCommand command = conn.CreateCommand())
            {
                // Sets the default timeout first; a set CommandTimeout replaces it further down.
                command.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
                command.CommandType = CommandType.StoredProcedure;
                // With schema "dbo" and procedure "Save" the text is the driver-safe "dbo" and
                // "Save" joined by a dot. The schema part is always passed unquoted, while the
                // procedure name follows IsQuoted.
                command.CommandText = string.IsNullOrEmpty(SchemaName) ? driver.GetSafeTableName(ProcedureName, IsQuoted) : 
                    string.Format("{0}.{1}", driver.GetSafeTableName(SchemaName, false), driver.GetSafeTableName(ProcedureName, IsQuoted));

                if (tr != null)
                    command.Transaction = tr;

                foreach (ProcedureParam param in ProcedureParams)
                {
                    param.AddToCommand(command, driver);
                }

                if (CommandTimeout.HasValue)
                {
                    command.CommandTimeout = CommandTimeout.Value;
                }

                // Output values are read only after this call, because the provider fills them
                // during execution.
                long result = command.ExecuteNonQuery();

                var outParams = ProcedureParams.Where(pr => pr.Direction == ParameterDirection.InputOutput || pr.Direction == ParameterDirection.Output);

                foreach (ProcedureParam pr in outParams)
                {
                    // Looks the command parameter up by the driver's safe field name, so
                    // AddToCommand must have registered it under that same name.
                    pr.Value = driver.GetParameterValue(command.Parameters[driver.GetSafeFieldName(pr.Name, pr.IsQuoted)] as IDbDataParameter);
                }

                return result;
            }
        }

        public override string GetSql(IORMDatabaseInterface driver)
        {
            // For procedure "Save" with parameters a and b this yields "Save a = aParam, b =
            // bParam"; an empty list yields just "Save".
            StringBuilder sb = new StringBuilder(ProcedureName);
            int count = 0;
            foreach (ProcedureParam param in ProcedureParams)
            {
                if(count == 0)
                    sb.Append(" ");
                else
                    sb.Append(", ");
                count++;
                sb.Append(param.Name + " = " + param.Name + "Param");
            }

            return sb.ToString();
        }

        public override DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
        {
            List<DataPair> retVal = new System.Collections.Generic.List<DataPair>();
            foreach (ProcedureParam param in ProcedureParams)
            {
                DataPair pair = SqlStatementHelper.ConvertCommandParamToDataPair(driver, param);
                // The "Param" suffix makes these names match the right-hand side written by
                // GetSql.
                pair.Name = pair.Name + "Param";
                retVal.Add(pair);
            }
            return retVal.ToArray();
        }

        /// <summary>
        /// Applies only to the procedure name when the command text is built, not to the schema.
        /// </summary>
        [DataMember()]
        public bool IsQuoted { get; set; }

    }
}
