/*
 * Wraps an Oracle provider command so the platform can use it through IDbCommand and
 * IDBCommandWrapper, with every member forwarding to the native command. Each execute call and
 * Prepare runs inside a try block: a failure goes first to
 * ZALVOVEXOracleConnectionErrorHandler.CheckOraConnectionException and is then rethrown unchanged,
 * so callers still see the provider's exception. Connections cross the boundary both ways: a
 * wrapper assigned to Connection is unwrapped, and the native connection read back is wrapped
 * again.
 */
using System;
using System.Data;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	/// <summary>
	/// Wraps an Oracle command so that lost-connection errors while it runs flag the pool to be
	/// cleared before the next Open, like ZALVOVEXOracleConnection.
	/// </summary>
	public class ZALVOVEXOracleCommand : IDbCommand, IDisposable, IDBCommandWrapper
	{
		/// <summary>
		/// Never null, as the constructor checks; GetNativeCommand hands it out for
		/// provider-specific work.
		/// </summary>
		private IDbCommand command;

		public ZALVOVEXOracleCommand(IDbCommand com)
		{
			if (com == null)
				throw new ArgumentNullException("com");
			command = com;
		}

		public IDbCommand GetNativeCommand()
		{
			return this.command;
		}

		public void Cancel()
		{
			command.Cancel();
		}

		public string CommandText
		{
			get
			{
				return command.CommandText;
			}
			set
			{
				command.CommandText = value;
			}
		}

		public int CommandTimeout
		{
			get
			{
				return command.CommandTimeout;
			}
			set
			{
				command.CommandTimeout = value;
			}
		}

		public CommandType CommandType
		{
			get
			{
				return command.CommandType;
			}
			set
			{
				command.CommandType = value;
			}
		}

		public IDbConnection Connection
		{
			get
			{
				// Builds a new ZALVOVEXOracleConnection on each read, so two reads return
				// different objects over the same native connection; a null connection stays null.
				return command.Connection == null ? null : new ZALVOVEXOracleConnection(command.Connection);
			}
			set
			{
				// The native command takes the provider connection, not the wrapper.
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

		public int ExecuteNonQuery()
		{
			try
			{
				return command.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				ZALVOVEXOracleConnectionErrorHandler.CheckOraConnectionException(ex);
				// A bare throw keeps the original exception and its stack trace after the handler
				// has seen it.
				throw;
			}
		}

		public IDataReader ExecuteReader(CommandBehavior behavior)
		{
			try
			{
				// Only errors raised while starting the reader reach the handler; errors raised
				// while reading rows come from the returned provider reader.
				return command.ExecuteReader(behavior);
			}
			catch (Exception ex)
			{
				ZALVOVEXOracleConnectionErrorHandler.CheckOraConnectionException(ex);
				throw;
			}
		}

		public IDataReader ExecuteReader()
		{
			try
			{
				return command.ExecuteReader();
			}
			catch (Exception ex)
			{
				ZALVOVEXOracleConnectionErrorHandler.CheckOraConnectionException(ex);
				throw;
			}
		}

		public object ExecuteScalar()
		{
			try
			{
				return command.ExecuteScalar();
			}
			catch (Exception ex)
			{
				ZALVOVEXOracleConnectionErrorHandler.CheckOraConnectionException(ex);
				throw;
			}
		}

		public IDataParameterCollection Parameters
		{
			get { return command.Parameters; }
		}

		public void Prepare()
		{
			try
			{
				command.Prepare();
			}
			catch (Exception ex)
			{
				ZALVOVEXOracleConnectionErrorHandler.CheckOraConnectionException(ex);
				throw;
			}
		}

		public IDbTransaction Transaction
		{
			get
			{
				return command.Transaction;
			}
			set
			{
				command.Transaction = value;
			}
		}

		public UpdateRowSource UpdatedRowSource
		{
			get
			{
				return command.UpdatedRowSource;
			}
			set
			{
				command.UpdatedRowSource = value;
			}
		}

		public void Dispose()
		{
			command.Dispose();
		}
	}
}
