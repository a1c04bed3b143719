/*
 * Wraps an Oracle managed-driver connection behind IDbConnection. Every member except Close and
 * Dispose reports a failure to a shared handler before rethrowing the original exception. The
 * handler sets a static flag when an error message contains one of four listed ORA codes, and the
 * next Open clears all Oracle connection pools before opening. Commands created here bind
 * parameters by name and are wrapped in ZALVOVEXOracleCommand.
 */
using Oracle.ManagedDataAccess.Client;
using System;
using System.Data;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	public class ZALVOVEXOracleConnection : IDbConnection, IDisposable, DBConnectionWrapper
	{
		private IDbConnection connection;
		/// <summary>
		/// Per-instance lock used only by Open's second check of the pool-clear flag.
		/// </summary>
		private object lock_open = new object(); 

		public ZALVOVEXOracleConnection()
		{
			connection = new OracleConnection();
		}
		/// <summary>
		/// Accepts only an existing OracleConnection; null or any other connection type throws,
		/// since CreateCommand casts the commands it creates to OracleCommand.
		/// </summary>
		public ZALVOVEXOracleConnection(IDbConnection con)
		{
			if (con == null)
				throw new ArgumentNullException("connection");
			if (!(con is OracleConnection))
				throw new Exception("Type of connection must be OracleConnection");
			connection = con;
		}
		public IDbConnection GetNativeConnection()
		{
			return this.connection;
		}

		public IDbTransaction BeginTransaction(IsolationLevel il)
		{
			try
			{
				return connection.BeginTransaction(il);
			}
			catch (Exception ex)
			{
				// Lets the handler set or reset the pool-clear flag from this failure; the bare
				// throw then rethrows the original exception with its stack trace intact.
				ZALVOVEXOracleConnectionErrorHandler.CheckOraConnectionException(ex);
				throw;
			}
		}

		public IDbTransaction BeginTransaction()
		{
			try
			{
				return connection.BeginTransaction();
			}
			catch (Exception ex)
			{
				ZALVOVEXOracleConnectionErrorHandler.CheckOraConnectionException(ex);
				throw;
			}
		}

		public void ChangeDatabase(string databaseName)
		{
			try
            {
				connection.ChangeDatabase(databaseName);
			}
			catch (Exception ex)
			{
				ZALVOVEXOracleConnectionErrorHandler.CheckOraConnectionException(ex);
				throw;
			}
		}

		public void Close()
		{
			connection.Close();
		}

		public string ConnectionString
		{
			get
			{
				try
				{
					return connection.ConnectionString;
				}
				catch (Exception ex)
				{
					ZALVOVEXOracleConnectionErrorHandler.CheckOraConnectionException(ex);
					throw;
				}
			}
			set
			{
				try
				{
					connection.ConnectionString = value;
				}
				catch (Exception ex)
				{
					ZALVOVEXOracleConnectionErrorHandler.CheckOraConnectionException(ex);
					throw;
				}
			}
		}

		public int ConnectionTimeout
		{
			get
			{
				try
				{
					return connection.ConnectionTimeout;
				}
				catch (Exception ex)
				{
					ZALVOVEXOracleConnectionErrorHandler.CheckOraConnectionException(ex);
					throw;
				}
			}
		}

		public IDbCommand CreateCommand()
		{
			try
			{
				// BindByName makes Oracle match parameters by name instead of position, so the
				// order in which parameters are added need not follow their placeholder order in
				// the SQL.
				var command = connection.CreateCommand();
				(command as OracleCommand).BindByName = true;
				return new ZALVOVEXOracleCommand(command);
			}
			catch (Exception ex)
			{
				ZALVOVEXOracleConnectionErrorHandler.CheckOraConnectionException(ex);
				throw;
			}
		}

		public string Database
		{
			get
			{
				try
				{
					return connection.Database;
				}
				catch (Exception ex)
				{
					ZALVOVEXOracleConnectionErrorHandler.CheckOraConnectionException(ex);
					throw;
				}
			}
		}

		
		public void Open()
		{
			try
			{
				// The unlocked read skips locking when no clear is pending. The second read inside
				// the lock stops a caller that waited from clearing the pools again after another
				// holder of the same lock already reset the flag.
				if (ZALVOVEXOracleConnectionErrorHandler.NeedToClearPool)
				{
					lock (lock_open)
					{
						if (ZALVOVEXOracleConnectionErrorHandler.NeedToClearPool)
						{
							OracleConnection.ClearAllPools();
							ZALVOVEXOracleConnectionErrorHandler.NeedToClearPool = false;
						}
					}
				}

				connection.Open();
			}
			catch (Exception ex)
			{
				ZALVOVEXOracleConnectionErrorHandler.CheckOraConnectionException(ex);
				throw;
			}
		}
		public ConnectionState State
		{
			get
			{
				try
				{
					return connection.State;
				}
				catch (Exception ex)
				{
					ZALVOVEXOracleConnectionErrorHandler.CheckOraConnectionException(ex);
					throw;
				}
			}
		}
		public void Dispose()
		{
			connection.Dispose();
		}
	}

	class ZALVOVEXOracleConnectionErrorHandler
	{
		/// <summary>
		/// Static, so it is shared by every wrapper in the process; the handler sets it and Open
		/// reads and resets it.
		/// </summary>
		public static bool NeedToClearPool;
		/// <summary>
		/// Every call overwrites the flag: it becomes true only when the message contains one of
		/// the listed codes, and false otherwise. For example, if an Open fails with one of the
		/// codes, the flag becomes true. If a later failure without a code comes before the next
		/// Open, the flag goes back to false and that Open does not clear the pools.
		/// </summary>
		public static void CheckOraConnectionException(Exception ex)
		{
			if (!(ex is OracleException))
				NeedToClearPool = false;

			if (
				ex.Message.Contains("ORA-03113") ||
				ex.Message.Contains("ORA-03114") ||
				ex.Message.Contains("ORA-12571") ||
				ex.Message.Contains("ORA-03135")
			)
			{
				NeedToClearPool = true;
				return;
			}
			NeedToClearPool = false;
		}
	}
}
