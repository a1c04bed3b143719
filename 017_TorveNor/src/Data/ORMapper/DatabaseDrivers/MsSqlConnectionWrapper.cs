/*
 * Adapts a SqlConnection to the data layer's IDbConnection and DBConnectionWrapper contracts. The
 * wrapper owns the connection it holds and disposes it.
 */
using System.Data.SqlClient;
using System;
using System.Data;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	/// <summary>
	/// Wraps a SQL Server connection; every member passes through to the native connection, which
	/// GetNativeConnection hands out for provider-specific work, except CreateCommand, whose
	/// commands read decimals through MssqlDecimalDataReader.
	/// </summary>
	public class MsSqlConnectionWrapper : IDbConnection, IDisposable, DBConnectionWrapper
	{
		/// <summary>
		/// Always a SqlConnection, because both constructors ensure it.
		/// </summary>
		private IDbConnection connection;

		public MsSqlConnectionWrapper()
		{
			// The new connection has no connection string, so ConnectionString must be set before
			// Open.
			connection = new SqlConnection();
		}
		public MsSqlConnectionWrapper(IDbConnection con)
		{
			// The parameter name reported in the exception is "connection", not "con".
			if (con == null)
				throw new ArgumentNullException("connection");
			if (!(con is SqlConnection))
				throw new Exception("Type of connection must be SqlConnection");
			connection = con;
		}
		/// <summary>
		/// Commands made directly on this native connection read decimals without
		/// MssqlDecimalDataReader.
		/// </summary>
		public IDbConnection GetNativeConnection()
		{
			return this.connection;
		}

		public IDbTransaction BeginTransaction(IsolationLevel il)
		{
			return connection.BeginTransaction(il);
		}

		public IDbTransaction BeginTransaction()
		{
			return connection.BeginTransaction();
		}

		public void ChangeDatabase(string databaseName)
		{
			connection.ChangeDatabase(databaseName);
		}

		public void Close()
		{
			connection.Close();
		}

		public string ConnectionString
		{
			get
			{
				return connection.ConnectionString;
			}
			set
			{
				connection.ConnectionString = value;
			}
		}

		public int ConnectionTimeout
		{
			get
			{
				return connection.ConnectionTimeout;
			}
		}

		public IDbCommand CreateCommand()
		{
			// Only commands made through this method get the decimal reader; the inner command
			// still belongs to the native connection.
			return new MsSqlCommandWithDecimalReader(connection.CreateCommand());
		}

		public string Database
		{
			get
			{
				return connection.Database;
			}
		}

		public void Open()
		{
			connection.Open();
		}

		public ConnectionState State
		{
			get
			{
				return connection.State;
			}
		}

		/// <summary>
		/// Disposes the inner connection even when the caller handed it in, so the caller must not
		/// use that connection afterwards.
		/// </summary>
		public void Dispose()
		{
			connection.Dispose();
		}
	}
}
