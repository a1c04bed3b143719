/*
 * Static helpers that reach external databases through per-type drivers. Most public methods
 * resolve a driver with GetDriver, hold it in a using block so it is disposed on return, and then
 * either read schema metadata from it or wrap it in an ExternalDatabaseServer to run statements.
 * Metadata reads go to the IDatabaseMetadataFromFlow path when the driver implements it and a
 * flowId is supplied; otherwise they query the driver directly. Query results are reshaped by
 * ConvertToQueryPreview. CreateParameter builds command parameters, choosing a string converter by
 * the value's length against the driver's limit.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;
using Oracle.ManagedDataAccess.Client;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public static class DatabaseDriversHelper
    {
		/// <summary>
		/// Shared by every method in the class; the debug messages are built only when debug
		/// logging is enabled, so timing has no cost otherwise.
		/// </summary>
		static Log log = new Log("Database");

		/// <summary>
		/// Uses Enum.GetValues to build a map from every declared enum value to its declared name.
		/// </summary>
		public static Dictionary<DataBaseTypeEnum, string> GetDatabaseTypeNames()
		{
			var dts = new Dictionary<DataBaseTypeEnum, string>();
			foreach (DataBaseTypeEnum dt in Enum.GetValues(typeof(DataBaseTypeEnum)))
				dts.Add(dt, Enum.GetName(typeof(DataBaseTypeEnum), dt));
			return dts;
		}

		/// <summary>
		/// Callers never receive null: a missing driver is logged and then raised as an exception.
		/// Callers own the returned driver and dispose it through their using blocks.
		/// </summary>
		internal static IORMDatabaseInterface GetDriver(DataBaseTypeEnum dbType, string connectionString, string databaseFolderId = null)
		{
			IORMDatabaseInterface driver = DatabaseDriversInfo.GetDriver(dbType, connectionString, databaseFolderId);
			if (driver == null)
			{
				log.Error($"error create {nameof(IORMDatabaseInterface)} for database type = {dbType}");
				throw new Exception($"error create {nameof(IORMDatabaseInterface)} for database type = {dbType}");
			}
			return driver;
		}

		public static void TestConnection(DataBaseTypeEnum type, string connectionString, string databaseFolderId = null)
		{
			// Success means Open and Close both return; any failure to connect surfaces as the
			// provider's exception from Open.
			IDbConnection testConnection = GetDriver(type, connectionString, databaseFolderId).CreateConnection(connectionString);
			DateTime startTime = DateUtilities.Now();
			if (log.IsDebugEnabled)
				log.Debug($"Start {nameof(TestConnection)}");
			testConnection.Open();
			testConnection.Close();
			if (log.IsDebugEnabled)
				log.Debug($"Completed {nameof(TestConnection)}. It  took: {DateUtilities.Now().Subtract(startTime)}");
		}

		/// <summary>
		/// Only a null connection string is rejected here; an empty one reaches the driver. The
		/// flow path returns early, so it skips the completion log and its result is passed back
		/// unchanged.
		/// </summary>
		public static DBTableInfo[] GetAllTableInfo(DataBaseTypeEnum type, string connectionString, string flowId, string databaseFolderId = null)
		{
			if (connectionString == null)
				throw new ArgumentNullException(nameof(connectionString));

			DateTime startTime = DateUtilities.Now();
			if (log.IsDebugEnabled)
				log.Debug($"Start {nameof(GetAllTableInfo)}");
			using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
			{
				if (driver is IDatabaseMetadataFromFlow && flowId != null)
					return (driver as IDatabaseMetadataFromFlow).GetTables(connectionString, flowId);
				// A null list from the driver becomes an empty array, so callers of the direct
				// path can enumerate without a null check.
				DBTableInfo[] tables = driver.GetTables(connectionString) ?? new DBTableInfo[] { };
				if (log.IsDebugEnabled)
					log.Debug($"Completed {nameof(GetAllTableInfo)}. It  took: {DateUtilities.Now().Subtract(startTime)}");
				return tables;
			}
		}

		/// <summary>
		/// Mirrors GetAllTableInfo for views, including the early flow return and the empty-array
		/// fallback.
		/// </summary>
		public static DBTableInfo[] GetAllViewInfo(DataBaseTypeEnum type, string connectionString, string flowId, string databaseFolderId = null)
		{

			if (connectionString == null)
				throw new ArgumentNullException(nameof(connectionString));

			DateTime startTime = DateUtilities.Now();
			if (log.IsDebugEnabled)
				log.Debug($"Start {nameof(GetAllViewInfo)}");

			using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
			{
				if (driver is IDatabaseMetadataFromFlow && flowId != null)
					return (driver as IDatabaseMetadataFromFlow).GetViews(connectionString, flowId);
				DBTableInfo[] views = driver.GetViews(connectionString) ?? new DBTableInfo[] { };
				if (log.IsDebugEnabled)
					log.Debug($"Completed {nameof(GetAllViewInfo)}. It  took: {DateUtilities.Now().Subtract(startTime)}");
				return views;
			}
		}

		/// <summary>
		/// Unlike the short table listing, the driver's result is not replaced when null, so null
		/// can reach the caller.
		/// </summary>
		public static DBFullTableInfo[] GetAllFullTableInfo(DataBaseTypeEnum type, string connectionString, string flowId, string databaseFolderId = null)
		{
			if (connectionString == null)
				throw new ArgumentNullException(nameof(connectionString));

			DateTime startTime = DateUtilities.Now();
			if (log.IsDebugEnabled)
				log.Debug($"Start {nameof(GetAllFullTableInfo)}");
			using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
			{
				if (driver is IDatabaseMetadataFromFlow && flowId != null)
					return (driver as IDatabaseMetadataFromFlow).GetTableInfos(connectionString, flowId);
				DBFullTableInfo[] tables = driver.GetTableInfos(connectionString);
				if (log.IsDebugEnabled)
					log.Debug($"Completed {nameof(GetAllFullTableInfo)}. It  took: {DateUtilities.Now().Subtract(startTime)}");
				return tables;
			}
		}

		/// <summary>
		/// Same shape as GetAllFullTableInfo, but for views; a null result from the driver is
		/// returned as is.
		/// </summary>
		public static DBFullTableInfo[] GetAllFullViewInfo(DataBaseTypeEnum type, string connectionString, string flowId, string databaseFolderId = null)
		{
			if (connectionString == null)
				throw new ArgumentNullException(nameof(connectionString));

			DateTime startTime = DateUtilities.Now();
			if (log.IsDebugEnabled)
				log.Debug($"Start {nameof(GetAllFullViewInfo)}");

			using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
			{
				if (driver is IDatabaseMetadataFromFlow && flowId != null)
					return (driver as IDatabaseMetadataFromFlow).GetViewInfos(connectionString, flowId);
				DBFullTableInfo[] views = driver.GetViewInfos(connectionString);
				if (log.IsDebugEnabled)
					log.Debug($"Completed {nameof(GetAllFullViewInfo)}. It  took: {DateUtilities.Now().Subtract(startTime)}");
				return views;
			}
		}

		/// <summary>
		/// Both arguments are rejected when empty as well as when null. The count comes from a
		/// simple select over the table, which the server turns into a row count; schemaName may be
		/// null and is passed through.
		/// </summary>
		public static long GetTableCount(DataBaseTypeEnum type, string connectionString, string tableName, string schemaName, string databaseFolderId = null)
		{
			if (String.IsNullOrEmpty(connectionString))
				throw new ArgumentNullException(nameof(connectionString));
			if (String.IsNullOrEmpty(tableName))
				throw new ArgumentNullException(nameof(tableName));

			DateTime startTime = DateUtilities.Now();
			if (log.IsDebugEnabled)
				log.Debug($"Start {nameof(GetTableCount)}");

			using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
			{
				ExternalDatabaseServer server = new ExternalDatabaseServer(driver, connectionString);
				SimpleSelectStatement stmt = new SimpleSelectStatement(tableName, schemaName);
				long total = server.RunQueryForCount(stmt);
				if (log.IsDebugEnabled)
					log.Debug($"Completed {nameof(GetTableCount)}. It  took: {DateUtilities.Now().Subtract(startTime)}");
				return total;
			}
		}

		/// <summary>
		/// Has no flow path and no timing logs; the driver's array is returned unchanged.
		/// </summary>
		public static DBProcedureInfo[] GetAllProcedureInfo(DataBaseTypeEnum type, string connectionString, string databaseFolderId = null)
		{
			if (connectionString == null)
			{
				throw new ArgumentNullException("connectionString");
			}
			using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
			{
				return driver.GetProcedures(connectionString);
			}
		}

		/// <summary>
		/// Parameter order differs from its siblings: databaseFolderId is required here and flowId
		/// is the optional one.
		/// </summary>
		public static DBFullProcedureInfo[] GetAllFullProcedureInfo(DataBaseTypeEnum type, string connectionString, string databaseFolderId, string flowId = null)
		{
			if (connectionString == null)
				throw new ArgumentNullException("connectionString");
			using (var driver = GetDriver(type, connectionString, databaseFolderId))
			{
				if (driver is IDatabaseMetadataFromFlow && flowId != null)
					return (driver as IDatabaseMetadataFromFlow).GetFullProcedures(connectionString, flowId);
				DBProcedureInfo[] dbProcedures = driver.GetProcedures(connectionString);
				// When the driver reports no procedures, an empty array is returned and no
				// parameter lookups are made.
				if (dbProcedures.IsEmpty())
					return new DBFullProcedureInfo[] { };
				// One parameter lookup per procedure, keyed by SpecificName when present, else
				// ProcedureName: SpecificName "" with ProcedureName "CALC" looks up "CALC". A null
				// parameter list becomes an empty array.
				return (from dbProcedureInfo in (dbProcedures) select new DBFullProcedureInfo(dbProcedureInfo.DatabaseName, dbProcedureInfo.SchemaName, dbProcedureInfo.ProcedureName, dbProcedureInfo.SpecificName, driver.GetParameters(connectionString, string.IsNullOrEmpty(dbProcedureInfo.SpecificName) ? dbProcedureInfo.ProcedureName : dbProcedureInfo.SpecificName, dbProcedureInfo.SchemaName) ?? new DBParameterInfo[] { })).ToArray();
			}
		}

		/// <summary>
		/// Reads every procedure and filters in memory, with exact string equality on both name and
		/// schema; a null schemaName matches only procedures whose SchemaName is null.
		/// </summary>
		public static bool DoesProcedureExit(DataBaseTypeEnum type, string connectionString, string procedureName, string schemaName, string databaseFolderId = null)
		{
			if (String.IsNullOrEmpty(connectionString))
				throw new ArgumentNullException(nameof(connectionString));
			if (String.IsNullOrEmpty(procedureName))
				throw new ArgumentNullException(nameof(procedureName));
			using (var driver = GetDriver(type, connectionString, databaseFolderId))
			{
				DBProcedureInfo[] dbProcedures = driver.GetProcedures(connectionString);
				if (dbProcedures.IsEmpty())
					return false;
				DBProcedureInfo[] procedures = dbProcedures.Where((p) => p.ProcedureName == procedureName && p.SchemaName == schemaName).ToArray();
				return !procedures.IsEmpty();
			}
		}

		/// <summary>
		/// Columns are read only after confirming that a table or a view with that name exists in
		/// the schema; otherwise an exception naming the object and schema is thrown. Both the flow
		/// path and the direct path make this check.
		/// </summary>
		public static DBColumnInfo[] GetAllTableColumns(DataBaseTypeEnum type, string connectionString, string tableName, string schemaName, string flowId, string databaseFolderId = null)
		{
			if (String.IsNullOrEmpty(connectionString))
				throw new ArgumentNullException(nameof(connectionString));
			if (String.IsNullOrEmpty(tableName))
				throw new ArgumentNullException(nameof(tableName));

			DateTime startTime = DateUtilities.Now();
			if (log.IsDebugEnabled)
				log.Debug($"Start {nameof(GetAllTableColumns) } tableName ={tableName}, schemaName= {schemaName}");

			DBColumnInfo[] retVal;
			using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
			{
				if (driver is IDatabaseMetadataFromFlow && flowId != null)
				{
					IDatabaseMetadataFromFlow flowDriver = driver as IDatabaseMetadataFromFlow;
					bool doesObjectExist =
						 flowDriver.DoesTableExistInSchema(connectionString, tableName, schemaName, flowId)
						 || flowDriver.DoesViewExistInSchema(connectionString, tableName, schemaName, flowId);
					if (!doesObjectExist)
						throw new Exception($"Object {tableName} does not exist in database schema {schemaName}.");
					retVal = flowDriver.GetColumnInfos(connectionString, tableName, schemaName, flowId);
				}
				else
				{
					bool doesObjectExist = driver.DoesTableExistInSchema(connectionString, tableName, schemaName)
						|| driver.DoesViewExistInSchema(connectionString, tableName, schemaName);
					if (!doesObjectExist)
						throw new Exception($"Object {tableName} does not exist in database schema {schemaName}.");
					retVal = driver.GetColumnInfos(connectionString, tableName, schemaName);
				}
				if (log.IsDebugEnabled)
					log.Debug($"Completed {nameof(GetAllTableColumns) } tableName ={tableName}, schemaName= {schemaName}. It  took: {DateUtilities.Now().Subtract(startTime)}");
				return retVal;
			}
		}

		/// <summary>
		/// On the flow path the method returns early and skips the completion log.
		/// </summary>
		public static string[] GetAllKeyFieldNames(DataBaseTypeEnum type, string connectionString, string tableName, string schemaName, string flowId, string databaseFolderId = null)
		{
			if (String.IsNullOrEmpty(connectionString))
				throw new ArgumentNullException(nameof(connectionString));
			if (String.IsNullOrEmpty(tableName))
				throw new ArgumentNullException(nameof(tableName));

			DateTime startTime = DateUtilities.Now();
			if (log.IsDebugEnabled)
				log.Debug($"Start {nameof(GetAllKeyFieldNames) } tableName ={tableName}, schemaName= {schemaName}");
			using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
			{
				if (driver is IDatabaseMetadataFromFlow && flowId != null)
					return (driver as IDatabaseMetadataFromFlow).GetPrimaryKeys(connectionString, tableName, schemaName, flowId);
				string[] keys = driver.GetPrimaryKeys(connectionString, tableName, schemaName);
				if (log.IsDebugEnabled)
					log.Debug($"Completed {nameof(GetAllKeyFieldNames)}. tableName ={tableName}, schemaName= {schemaName}. It  took: {DateUtilities.Now().Subtract(startTime)}");
				return keys;
			}
		}

		/// <summary>
		/// Here databaseFolderId is positional and flowId optional. A driver without identity
		/// support yields an empty string before the flow check, so the flow path is gated by that
		/// flag too.
		/// </summary>
		public static string GetIdentityColumn(DataBaseTypeEnum type, string connectionString, string tableName, string schemaName, string databaseFolderId, string flowId = null)
		{
			if (String.IsNullOrEmpty(connectionString))
				throw new ArgumentNullException(nameof(connectionString));
			if (String.IsNullOrEmpty(tableName))
				throw new ArgumentNullException(nameof(tableName));

			DateTime startTime = DateUtilities.Now();
			if (log.IsDebugEnabled)
				log.Debug($"Start {nameof(GetIdentityColumn) } tableName = {tableName}, schemaName = {schemaName}");
			using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
			{
				if (!driver.DoesSupportIdentityColumn)
					return String.Empty;
				if (driver is IDatabaseMetadataFromFlow && flowId != null)
					return (driver as IDatabaseMetadataFromFlow).GetIdentityColumn(connectionString, tableName, schemaName, flowId);
				string key = driver.GetIdentityColumn(connectionString, tableName, schemaName);
				if (log.IsDebugEnabled)
					log.Debug($"Completed {nameof(GetIdentityColumn) }. tableName ={tableName}, schemaName= {schemaName}. It  took: {DateUtilities.Now().Subtract(startTime)}");
				return key;
			}
		}

		/// <summary>
		/// Builds a server over a fresh driver and delegates; the driver is disposed only after the
		/// insert and identity read have finished.
		/// </summary>
		public static object InsertAndReturnIdentity(DataBaseTypeEnum type, string connectionString, NoReturnSqlStatement insertQuery, SqlStatementCommand getIdentityCommand, string databaseFolderId = null)
		{
			using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
			{
				ExternalDatabaseServer server = new ExternalDatabaseServer(driver, connectionString);
				return InsertAndReturnIdentity(server, driver, insertQuery, getIdentityCommand, databaseFolderId);
			}
		}

		/// <summary>
		/// Both statements run on the same connection inside one ReadCommitted transaction, so the
		/// identity query runs in the same session as the insert it follows.
		/// </summary>
		public static object InsertAndReturnIdentity(IDatabaseServer server, IORMDatabaseInterface driver, NoReturnSqlStatement insertQuery, SqlStatementCommand getIdentityCommand, string databaseFolderId = null)
		{
			ConnectionInfo connectionInfo = server.StartTransaction(IsolationLevel.ReadCommitted, nameof(InsertAndReturnIdentity));
			try
			{
				long inserted = insertQuery.Execute(connectionInfo.ReadConnection, driver);
				long identity = 0;
				using (var databaseReader = getIdentityCommand.GetQueryResult(connectionInfo.ReadConnection, driver))
				{
					DataSet ds = new DataSet();
					ds.Load(databaseReader, LoadOption.OverwriteChanges, new string[1]);
					if (ds.Tables.Count > 0 && ds.Tables[0].Rows.Count > 0)
					{
						DataRow row = ds.Tables[0].Rows[0];
						// Reads column "LastValue" from the first row only. A DBNull becomes 0,
						// and other values are converted, so a decimal 42 becomes 42L. With no
						// table or no rows the identity stays 0.
						identity = row["LastValue"] == DBNull.Value ? 0 : (long)Convert.ChangeType(row["LastValue"], typeof(long));
					}
				}
				// Commit happens only after both the insert and the identity read succeed.
				server.Commit(nameof(InsertAndReturnIdentity));
				return identity;
			}
			catch (Exception ex)
			{
				// The error message embeds the insert's SQL text. The transaction is rolled back
				// before rethrowing, and the original exception is kept as the inner exception.
				string message = "error running update query [" + insertQuery.GetSql(driver) + "]";
				log.Error(ex, message);
				server.Rollback(nameof(InsertAndReturnIdentity));
				throw new Exception(message, ex);
			}
		}

		/// <summary>
		/// Convenience overload with no parameters and the default command timeout.
		/// </summary>
		public static long ExecuteNonQuery(DataBaseTypeEnum type, string connectionString, string query, string databaseFolderId)
		{
			return ExecuteNonQuery(type, connectionString, query, new DataPair[] { }, databaseFolderId);
		}

		/// <summary>
		/// Parameter types come from each value's runtime type: "abc" gives "System.String" and so
		/// a string converter, while a null value gives "" and an untyped parameter.
		/// </summary>
		public static long ExecuteNonQuery(DataBaseTypeEnum type, string connectionString, string query, DataPair[] parameters, string databaseFolderId, int? commandTimeout = null)
		{
			if (String.IsNullOrEmpty(connectionString))
				throw new ArgumentNullException(nameof(connectionString));
			if (String.IsNullOrEmpty(query))
				throw new ArgumentNullException(nameof(query));

			using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
			{
				ExternalDatabaseServer server = new ExternalDatabaseServer(driver, connectionString);
				CommandParam[] commandParams = new CommandParam[] { };
				if (parameters != null && parameters.Length != 0)
				{
					commandParams = parameters.Select((p) => CreateParameter(driver, p.Name, p.OutputValue != null ? p.OutputValue.GetType().FullName : "", p.OutputValue)).ToArray();
				}
				SqlCommandWithParams command = new SqlCommandWithParams(query, commandParams) { CommandTimeout = commandTimeout };
				return server.RunUpdateQuery(command);
			}
		}

		/// <summary>
		/// Builds parameters like ExecuteNonQuery, but sends the query to be counted instead of
		/// executed for an update count.
		/// </summary>
		public static long GetQueryCount(DataBaseTypeEnum type, string connectionString, string query, DataPair[] parameters, string databaseFolderId, int? commandTimeout = null)
		{
			if (String.IsNullOrEmpty(connectionString))
				throw new ArgumentNullException(nameof(connectionString));
			if (String.IsNullOrEmpty(query))
				throw new ArgumentNullException(nameof(query));

			using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
			{
				ExternalDatabaseServer server = new ExternalDatabaseServer(driver, connectionString);
				CommandParam[] commandParams = new CommandParam[] { };
				if (parameters != null && parameters.Length != 0)
				{
					commandParams = parameters.Select((p) => CreateParameter(driver, p.Name, p.OutputValue != null ? p.OutputValue.GetType().FullName : "", p.OutputValue)).ToArray();
				}
				SqlQueryWithParams command = new SqlQueryWithParams(query, commandParams) { CommandTimeout = commandTimeout };
				return server.RunQueryForCount(command);
			}
		}

		/// <summary>
		/// A limit is applied only when positive, so null, 0 or a negative limit leaves the result
		/// set uncapped.
		/// </summary>
		public static QueryPreview ExecuteWithResults(DataBaseTypeEnum type, string connectionString, string query, DataPair[] parameters, int? limit, string databaseFolderId, int? commandTimeout = null)
		{
			if (String.IsNullOrEmpty(connectionString))
				throw new ArgumentNullException(nameof(connectionString));
			if (String.IsNullOrEmpty(query))
				throw new ArgumentNullException(nameof(query));
			DataSet result = null;

			using (IORMDatabaseInterface driver = GetDriver(type, connectionString, databaseFolderId))
			{
				ExternalDatabaseServer server = new ExternalDatabaseServer(driver, connectionString);
				CommandParam[] commandParams = new CommandParam[] { };
				if (parameters != null && parameters.Length != 0)
				{
					commandParams = (from p in parameters
										  select CreateParameter(driver, p.Name, p.OutputValue != null ? p.OutputValue.GetType().FullName : "", p.OutputValue)).ToArray();
				}
				SqlQueryWithParams command = new SqlQueryWithParams(query, commandParams) { CommandTimeout = commandTimeout };
				if (limit.HasValue && limit.Value > 0)
					command.MaxResultSetSize = limit.Value;
				result = server.RunQuery(command);
			}

			// Conversion runs after the using block, once the driver has been disposed, on the
			// DataSet already returned by the server.
			QueryPreview preview = ConvertToQueryPreview(result);
			return preview;
		}

		/// <summary>
		/// Reads only the first table of the set; null is returned when there is no usable table.
		/// </summary>
		public static QueryPreview ConvertToQueryPreview(DataSet data)
		{
			if (!(data == null || data.Tables == null || data.Tables.Count == 0 || data.Tables[0] == null || data.Tables[0].Columns == null))
			{
				QueryPreview preview = new QueryPreview();
				List<ColumnInfo> columns = new List<ColumnInfo>();
				foreach (DataColumn column in data.Tables[0].Columns)
				{
					Type columnType = column.DataType;
					// Value-type columns that allow DBNull are reported as Nullable of that type,
					// so a nullable int column gets the full name of Nullable<Int32> while
					// AllowNull stays true.
					if (columnType != null && (columnType.IsPrimitive || columnType.IsValueType) && column.AllowDBNull)
						columnType = typeof(Nullable<>).MakeGenericType(columnType);
					columns.Add(new ColumnInfo()
					{
						ColumnName = column.ColumnName,
						FullTypeName = columnType.FullName,
						AllowNull = column.AllowDBNull
					});
				}

				preview.Columns = columns.ToArray();
				List<RowInfo> rows = new List<RowInfo>();
				foreach (DataRow dataRow in data.Tables[0].Rows)
				{
					var row = new List<DataPair>();
					foreach (DataColumn column in data.Tables[0].Columns)
					{
						object value;
						// DBNull is mapped to null, so consumers of the preview never see DBNull.
						if (dataRow[column.ColumnName] is DBNull)
						{
							value = null;
						}
						else
						{
							value = dataRow[column.ColumnName];
						}
						// Each row's pairs follow the column order, which matches the order of
						// preview.Columns.
						row.Add(new DataPair(column.ColumnName, value));
					}

					rows.Add(new RowInfo() { Data = row.ToArray() });
				}

				preview.Rows = rows.ToArray();
				return preview;
			}
			return null;
		}

		/// <summary>
		/// Thin wrapper with no argument checks; returns the server's update count for the
		/// statement.
		/// </summary>
		public static long RunNoReturnSqlStatement(DataBaseTypeEnum dbType, string connectionString, NoReturnSqlStatement statement, string databaseFolderId = null)
		{
			using (IORMDatabaseInterface driver = GetDriver(dbType, connectionString, databaseFolderId))
			{
				ExternalDatabaseServer server = new ExternalDatabaseServer(driver, connectionString);
				return server.RunUpdateQuery(statement);
			}
		}

		/// <summary>
		/// Returns the server's count for the statement rather than its rows.
		/// </summary>
		public static long RunReturnCountSQLStatement(DataBaseTypeEnum dbType, string connectionString, ReturnSetSQLStatement statement, string databaseFolderId = null)
		{
			using (IORMDatabaseInterface driver = GetDriver(dbType, connectionString, databaseFolderId))
			{
				ExternalDatabaseServer server = new ExternalDatabaseServer(driver, connectionString);
				return server.RunQueryForCount(statement);
			}
		}

		/// <summary>
		/// The rows come back through ConvertToQueryPreview, so an empty DataSet yields null.
		/// </summary>
		public static QueryPreview RunReturnSetSQLStatement(DataBaseTypeEnum dbType, string connectionString, ReturnSetSQLStatement statement, string databaseFolderId = null)
		{
			using (IORMDatabaseInterface driver = GetDriver(dbType, connectionString, databaseFolderId))
			{
				ExternalDatabaseServer server = new ExternalDatabaseServer(driver, connectionString);
				return ConvertToQueryPreview(server.RunQuery(statement));
			}
		}

		/// <summary>
		/// A null value yields no converter. A string within the driver's limit gets a fixed-length
		/// converter sized to the limit rather than to the string: with a limit of 4000, a
		/// 10-character value gets size 4000. A longer string gets a text converter.
		/// </summary>
		private static BaseConverter GetStringConverterForValue(IORMDatabaseInterface driver, object value)
		{
			if (value == null)
				return null;
			string stringValue = value as string;
			if (stringValue.Length <= driver.MaxSizeOfStringParameter)
			{
				var fixedLengthStringConverter = new FixedLengthStringFieldConverter(driver);
				fixedLengthStringConverter.SetSize(driver.MaxSizeOfStringParameter);
				return fixedLengthStringConverter;
			}
			else
				return new TextFieldConverter(driver, true);
		}

		/// <summary>
		/// For non-string types, the DecisionsType is passed to the parameter so the driver can
		/// bind it explicitly.
		/// </summary>
		public static CommandParam CreateParameter(IORMDatabaseInterface driver, string name, DecisionsType type, object value)
		{
			//if driver is ODBC driver -> don't provide type for the parameter -> type will be inferred from the value
			if (driver is ODBCDatabase)
			{
				return new CommandParam(name, value);
			}

			//String converter is required when value has size > of MaxSizeOfStringParameter for the driver
			if (type.GetTypeName() == typeof(string).FullName)
				return new CommandParam(name, value, GetStringConverterForValue(driver, value));
			return new CommandParam(name, value, type);
		}

		/// <summary>
		/// In this overload, non-string type names produce an untyped parameter, unlike the
		/// DecisionsType overload, which passes its type along.
		/// </summary>
		public static CommandParam CreateParameter(IORMDatabaseInterface driver, string name, string typeName, object value)
		{
			//if driver is ODBC driver -> don't provide type for the parameter -> type will be inferred from the value
			if (driver is ODBCDatabase)
			{
				return new CommandParam(name, value);
			}
			
			//String converter is required when value has size > of MaxSizeOfStringParameter for the driver
			if (typeName == typeof(string).FullName)
				return new CommandParam(name, value, GetStringConverterForValue(driver, value));
				
			return new CommandParam(name, value);
		}
	}
}
