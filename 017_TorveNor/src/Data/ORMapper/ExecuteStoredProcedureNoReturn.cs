/*
 * Runs a stored procedure that returns no result set and copies output parameter values back onto
 * its ProcedureParam objects. The constructors check the name and the parameter list once. Execute
 * asks the driver for the command type and the call text, adds each parameter, runs the command
 * and then reads Output and InputOutput values. GetSql and GetParametersAsPairs describe the call
 * in a separate "name = nameParam" form, and the pair names carry the same suffix.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Utilities;

namespace TorveNor.Data.ORMapper
{
	[DataContract]
	public class ExecuteStoredProcedureNoReturn : BaseNoReturnSql
	{
		private string procedureName;
		private string schemaName;

		/// <summary>
		/// The name-only and name-plus-schema overloads pass an empty parameter array, so they go
		/// through the same checks with nothing to check.
		/// </summary>
		public ExecuteStoredProcedureNoReturn(String name) : this(name, new ProcedureParam[0]) { }
		
		public ExecuteStoredProcedureNoReturn(String name, string schemaName) : this(name, new ProcedureParam[0])
		{
			this.schemaName = schemaName;
		}

		public ExecuteStoredProcedureNoReturn(String name, string schemaName, params ProcedureParam[] parameters) : this(name, parameters)
		{
			this.schemaName = schemaName;
		}

		private List<ProcedureParam> procedureParams = new List<ProcedureParam>();

		/// <summary>
		/// Throws on a null name, on a parameter with a null name, or on a name already added.
		/// Names are compared case-sensitively, so "Id" and "id" are both accepted.
		/// </summary>
		public ExecuteStoredProcedureNoReturn(String name, params ProcedureParam[] parameters)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			this.procedureName = name;

			if (!parameters.IsEmpty())
			{
				foreach (ProcedureParam param in parameters)
				{
					if (param.Name == null)
						throw new ArgumentException("param name is null.", "parameters");
					if (this.ProcedureParams.Any(p => string.Equals(p.Name, param.Name)))
						throw new ArgumentException(string.Format("duplicated param name '{0}'", param.Name), "parameters");
					this.ProcedureParams.Add(param);
				}
			}
		}

		[DataMember]
		public String SchemaName { get { return this.schemaName; } set { this.schemaName = value; } }

		[DataMember]
		public List<ProcedureParam> ProcedureParams
		{
			get { return procedureParams; }
			set { procedureParams = value; }
		}
		[DataMember]
		public String ProcedureName
		{
			get { return procedureName; }
			set { procedureName = value; }
		}
		public override long Execute(IDbConnection conn, IORMDatabaseInterface driver)
		{
			return Execute(conn, null, driver);
		}

		public override long Execute(IDbConnection conn, IDbTransaction tr, IORMDatabaseInterface driver)
		{
			using (IDbCommand cmd = conn.CreateCommand())
			{
				cmd.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
				cmd.CommandType = driver.GetStoredProcedureCommandType();
				// The schema name is always passed unquoted; only the procedure name follows
				// IsQuoted.
				string tableDefinition = string.IsNullOrEmpty(this.SchemaName)
				? driver.GetSafeTableName(ProcedureName, IsQuoted)
				: string.Format("{0}.{1}", driver.GetSafeTableName(this.SchemaName, false), driver.GetSafeTableName(ProcedureName, IsQuoted));

				cmd.CommandText = driver.FormatProcedureCommand(tableDefinition, this.ProcedureParams);

				if (tr != null)
					cmd.Transaction = tr;

				foreach (ProcedureParam p in this.ProcedureParams)
					p.AddToCommand(cmd, driver);

				// make sure this is after the command is built.
				if (CommandTimeout != null)
					cmd.CommandTimeout = (int)CommandTimeout;

				long rows = cmd.ExecuteNonQuery();

				// Each output value is looked up in the command's parameters by the driver's safe
				// field name for that parameter and written back to Value, so callers read results
				// from the objects they passed in.
				foreach (ProcedureParam pp in this.ProcedureParams.Where(pr => pr.Direction == ParameterDirection.InputOutput || pr.Direction == ParameterDirection.Output))
					pp.Value = driver.GetParameterValue(cmd.Parameters[driver.GetSafeFieldName(pp.Name, pp.IsQuoted)] as IDbDataParameter);

				return rows;

			}
		}
		/// <summary>
		/// Example: ProcedureName "p" with parameters a and b gives "p a = aParam, b = bParam";
		/// with no parameters only the name is returned. Execute does not send this text.
		/// </summary>
		public override String GetSql(IORMDatabaseInterface driver)
		{
			// have to build the sql
			System.Text.StringBuilder sb = new System.Text.StringBuilder(ProcedureName);
			int i = 0;
			foreach (ProcedureParam p in this.ProcedureParams)
			{
				if (i == 0)
				{
					sb.Append(" ");
				}
				else
				{
					sb.Append(", ");
				}
				i++;
				sb.Append(p.Name + " = " + p.Name + "Param");
			}

			return sb.ToString();
		}

		public override DataPair[] GetParametersAsPairs(IORMDatabaseInterface driver)
		{
			List<DataPair> ret = new List<DataPair>();
			foreach (ProcedureParam param in this.ProcedureParams)
			{
				DataPair fieldParam = SqlStatementHelper.ConvertCommandParamToDataPair(driver, param);
				// we rename it to make sure there isn't any discrepency. check the getSql method 
				fieldParam.Name = fieldParam.Name + "Param";
				ret.Add(fieldParam);
			}
			return ret.ToArray();
		}
		[DataMember]
		public bool IsQuoted { get; set; } = false;
	}
}
