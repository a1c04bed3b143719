/*
 * Adapts a MySQL provider connection to the platform's DBConnectionWrapper contract. Each
 * IDbConnection member forwards to one held native connection. GetNativeConnection lets other
 * wrappers unwrap it, as the Oracle command's Connection setter does.
 */
using MySql.Data.MySqlClient;
using System;
using System.Data;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	/// <summary>
	/// Wraps a MySQL connection; every member passes through to the native connection, which
	/// GetNativeConnection hands out for provider-specific work.
	/// </summary>
	public class ZALVOVEXMySqlConnection : IDbConnection, IDisposable, DBConnectionWrapper
	{
		/// <summary>
		/// Always a MySqlConnection, either created here or checked in the constructor, so what
		/// GetNativeConnection returns can be cast to that type.
		/// </summary>
		private IDbConnection connection;

		public ZALVOVEXMySqlConnection()
		{
			connection = new MySqlConnection();
		}
		/// <summary>
		/// Rejects null and any non-MySQL connection at construction, so the wrong provider fails
		/// here and not on first use.
		/// </summary>
		public ZALVOVEXMySqlConnection(IDbConnection con)
		{
			if (con == null)
				throw new ArgumentNullException("connection");
			if (!(con is MySqlConnection))
				throw new Exception("Type of connection must be MySqlConnection");
			connection = con;
		}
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
			return connection.CreateCommand();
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
		/// Also disposes a native connection that was passed in, so the caller must not use it
		/// afterwards.
		/// </summary>
		public void Dispose()
		{
			connection.Dispose();
		}
	}
}
