/*
 * Decorates a database command so that each execution is measured with the profiler and, when it
 * is slow, logged to "SQL Profiling". Each Execute method opens an outer profile named after the
 * kind of call and an inner one named after the SQL text. It times the call and, on failure, logs
 * the time as well and rethrows a new Exception carrying the SQL and the provider message.
 * DBConnectionLoggin creates these wrappers, and the Connection getter wraps again in
 * DBConnectionLoggin, so commands created through either stay instrumented.
 */
using System;
using System.Data;
using TorveNor;
using TorveNor.Utilities.Profiler;
using TorveNor.Utilities;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	public class DBCommandLoggin : IDbCommand, IDBCommandWrapper
	{
		/// <summary>
		/// The command being decorated; every member delegates to it.
		/// </summary>
		private IDbCommand command;

		public DBCommandLoggin(IDbCommand com)
		{
			if (com == null)
				throw new ArgumentNullException("command");
			command = com;
		}

		/// <summary>
		/// Follows nested IDBCommandWrapper layers down to the innermost command, so adapters and
		/// connections can be handed the provider's own object.
		/// </summary>
		public IDbCommand GetNativeCommand()
		{
			if (command is IDBCommandWrapper)
				return ((IDBCommandWrapper)command).GetNativeCommand();
			else
				return command;
		}

		#region IDbCommand Members

		public void Cancel()
		{
			command.Cancel();
		}

		public string CommandText
		{
			get { return command.CommandText; }
			set { command.CommandText = value; }
		}

		public int CommandTimeout
		{
			get { return command.CommandTimeout; }
			set { command.CommandTimeout = value; }
		}

		public CommandType CommandType
		{
			get { return command.CommandType; }
			set { command.CommandType = value; }
		}

		public IDbConnection Connection
		{
			// A new wrapper is returned on each read; if the inner command has no connection,
			// DBConnectionLoggin's null check throws.
			get { return new DBConnectionLoggin(command.Connection); }
			set
			{
				// Wrapper connections are unwrapped so that the provider command is bound to a
				// native connection.
				if (value is DBConnectionWrapper) 
					command.Connection = ((DBConnectionWrapper)value).GetNativeConnection();
				else
					command.Connection = value;
			}
		}

		public IDbDataParameter CreateParameter()
		{
			return command.CreateParameter();
		}

		/// <summary>
		/// The outer profile covers the whole call, including logging and wrapping the exception;
		/// the inner one covers only the provider execution.
		/// </summary>
		public int ExecuteNonQuery()
		{
			using (ProfilerService.StartProfile(ProfilerType.Database, "Run Non Query"))
			{
				DateTime startTime = DateUtilities.Now();
				try
				{
					int value;
					using (ProfilerService.StartProfile(ProfilerType.Database, command.CommandText))
					{
						value = command.ExecuteNonQuery();
					}
					// Example: with a threshold of 2, a statement taking 2.5 seconds is logged
					// with its duration and SQL, and at 1.9 seconds nothing is written. The logged
					// duration is measured again, so it can be slightly longer than the one
					// tested.
					if (DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds != -1 &&
						((DateUtilities.Now() - startTime).TotalSeconds > DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds))
						new Log("SQL Profiling").Error(string.Format("statement took: {0}  statement: {1} ", DateUtilities.Now().Subtract(startTime), command.CommandText));

					return value;
				}
				catch (Exception ex)
				{
					// log the time it takes for the error
					if (DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds != -1 &&
						((DateUtilities.Now() - startTime).TotalSeconds > DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds))
						new Log("SQL Profiling").Error(string.Format("statement took: {0}  statement: {1} ", DateUtilities.Now().Subtract(startTime), command.CommandText));

					// Both the SQL text and the provider message go into the new exception's
					// message, and the original is kept as the inner exception.
					string message = string.Format(" Error message: {0}", ex.Message);
					throw new Exception("Error executing database command: " + this.CommandText + message, ex);
				}
			}
		}

		/// <summary>
		/// Unlike the parameterless overload, the slow check here runs inside the inner profile, so
		/// that profile also spans the logging.
		/// </summary>
		public IDataReader ExecuteReader(CommandBehavior behavior)
		{
			using(ProfilerService.StartProfile(ProfilerType.Database, "Run Query - Reader"))
			{
				DateTime startTime = DateUtilities.Now();
				try
				{
					IDataReader value = null;
					using (ProfilerService.StartProfile(ProfilerType.Database, command.CommandText))
					{
						value = command.ExecuteReader(behavior);

						if (DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds != -1 &&
							((DateUtilities.Now() - startTime).TotalSeconds > DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds))
							new Log("SQL Profiling").Error(string.Format("statement took: {0}  statement: {1} ", DateUtilities.Now().Subtract(startTime), command.CommandText));
					}
					// The reader is returned unwrapped, so only the time until the reader is
					// available is measured, not the time spent reading rows.
					return value;
				}
				catch (Exception ex)
				{
					// log the time it takes for the error
					if (DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds != -1 &&
						((DateUtilities.Now() - startTime).TotalSeconds > DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds))
						new Log("SQL Profiling").Error(string.Format("statement took: {0}  statement: {1} ", DateUtilities.Now().Subtract(startTime), command.CommandText));

					string message = string.Format(" Error message: {0}", ex.Message);
					throw new Exception("Error executing database command: " + this.CommandText + message, ex);
				}
			}
		}

		/// <summary>
		/// Same flow as ExecuteNonQuery, with the reader returned directly to the caller.
		/// </summary>
		public IDataReader ExecuteReader()
		{
			using (ProfilerService.StartProfile(ProfilerType.Database, "Run Query - Reader"))
			{
				DateTime startTime = DateUtilities.Now();
				try
				{
					IDataReader value = null;
					using (ProfilerService.StartProfile(ProfilerType.Database, command.CommandText))
					{
						value = command.ExecuteReader();
					}

					if (DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds != -1 &&
						((DateUtilities.Now() - startTime).TotalSeconds > DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds))
						new Log("SQL Profiling").Error(string.Format("statement took: {0}  statement: {1} ", DateUtilities.Now().Subtract(startTime), command.CommandText));

					return value;
				}
				catch (Exception ex)
				{
					// log the time it takes for the error
					if (DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds != -1 &&
						((DateUtilities.Now() - startTime).TotalSeconds > DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds))
						new Log("SQL Profiling").Error(string.Format("statement took: {0}  statement: {1} ", DateUtilities.Now().Subtract(startTime), command.CommandText));

					string message = string.Format(" Error message: {0}", ex.Message);
					throw new Exception("Error executing database command: " + this.CommandText + message, ex);
				}
			}
		}

		/// <summary>
		/// Same timing, logging and wrapping as the other Execute methods; a null result from the
		/// provider is returned as null.
		/// </summary>
		public object ExecuteScalar()
		{
			using (ProfilerService.StartProfile(ProfilerType.Database, "Run Query - Scalar"))
			{
				DateTime startTime = DateUtilities.Now();
				try
				{
					object value = null;
					using (ProfilerService.StartProfile(ProfilerType.Database, command.CommandText))
					{
						value = command.ExecuteScalar();
					}

					if (DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds != -1 &&
						((DateUtilities.Now() - startTime).TotalSeconds > DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds))
						new Log("SQL Profiling").Error(string.Format("statement took: {0}  statement: {1} ", DateUtilities.Now().Subtract(startTime), command.CommandText));

					return value;
				}
				catch (Exception ex)
				{
					// log the time it takes for the error
					if (DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds != -1 &&
						((DateUtilities.Now() - startTime).TotalSeconds > DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds))
						new Log("SQL Profiling").Error(string.Format("statement took: {0}  statement: {1} ", DateUtilities.Now().Subtract(startTime), command.CommandText));

					string message = string.Format(" Error message: {0}", ex.Message);
					throw new Exception("Error executing database command: " + this.CommandText + message, ex);
				}
			}
		}

		/// <summary>
		/// Parameters pass straight through, so values added here reach the provider command
		/// unchanged.
		/// </summary>
		public IDataParameterCollection Parameters
		{
			get { return command.Parameters; }
		}

		public void Prepare()
		{
			command.Prepare();
		}

		public IDbTransaction Transaction
		{
			get { return command.Transaction; }
			set { command.Transaction = value; }
		}

		public UpdateRowSource UpdatedRowSource
		{
			get { return command.UpdatedRowSource; }
			set { command.UpdatedRowSource = value; }
		}

		#endregion

		#region Implementation of IDisposable

		public void Dispose()
		{
			command.Dispose();
		}

		#endregion
	}
}
