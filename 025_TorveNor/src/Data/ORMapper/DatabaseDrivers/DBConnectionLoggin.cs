/*
 * Decorates a database connection so that every command it creates is a DBCommandLoggin, giving
 * each execution profiling and slow-statement logging. Everything except CreateCommand is passed
 * straight to the inner connection. GetNativeConnection lets commands and adapters bind to the
 * provider's own connection.
 */
using System;
using System.Data;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	public class DBConnectionLoggin : IDbConnection, DBConnectionWrapper
	{
		private IDbConnection connection;

		public DBConnectionLoggin(IDbConnection con)
		{
			if (con == null)
				throw new ArgumentNullException("connection");
			connection = con;
		}

		/// <summary>
		/// Recurses through nested wrappers, so the innermost connection comes back however many
		/// layers there are.
		/// </summary>
		public IDbConnection GetNativeConnection()
		{
			if (connection is DBConnectionWrapper)
				return ((DBConnectionWrapper)connection).GetNativeConnection();
			else
				return connection;
		}

		#region IDbConnection Members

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
			get { return connection.ConnectionString; }
			set { connection.ConnectionString = value; }
		}

		public int ConnectionTimeout
		{
			get { return connection.ConnectionTimeout; }
		}

		public IDbCommand CreateCommand()
		{
			// The wrap happens here, so commands made through this connection, and the connections
			// they report, stay instrumented.
			return new DBCommandLoggin(connection.CreateCommand());
		}

		public string Database
		{
			get { return connection.Database; }
		}

		public void Open()
		{
			connection.Open();
		}

		public ConnectionState State
		{
			get { return connection.State; }
		}

		#endregion

		#region Implementation of IDisposable

		public void Dispose()
		{
			connection.Dispose();
		}
		#endregion
	}
}
