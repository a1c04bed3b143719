/*
 * Wraps an IDbConnection and forwards its members to the wrapped connection. It also remembers the
 * transaction begun on it, so every command it creates is enlisted in that transaction.
 * GetNativeConnection unwraps nested wrappers to reach the underlying provider connection.
 */
using System.Data;
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace TorveNor.Data.ORMapper
{
    public class DecisionsDBConnection : IDbConnection, DBConnectionWrapper
    {
        private IDbConnection realConnection;
        /// <summary>
        /// Internal so that ConnectionInfo can assign it directly; CreateCommand reads it.
        /// </summary>
        internal IDbTransaction transaction;
                
		public DecisionsDBConnection(IDbConnection realConnection)
        {
            this.realConnection = realConnection;
        }

        public void Dispose()
        {
            this.realConnection.Dispose();
        }

        public IDbTransaction BeginTransaction()
        {
            // Both BeginTransaction overloads record the returned transaction so that later
            // commands use it.
            this.transaction = this.realConnection.BeginTransaction();
            return transaction;
        }

        public IDbTransaction BeginTransaction(IsolationLevel il)
        {
            this.transaction = this.realConnection.BeginTransaction(il);
            return transaction;
        }

        public void Close()
        {
            this.realConnection.Close();
        }

        public void ChangeDatabase(string databaseName)
        {
            this.realConnection.ChangeDatabase(databaseName);
        }

        public IDbCommand CreateCommand()
        {
            IDbCommand cmd = this.realConnection.CreateCommand();
            // Without this, commands from this connection would run outside its open transaction.
            if (this.transaction != null)
                cmd.Transaction = this.transaction;
            return cmd;
        }

        public void Open()
        {
            this.realConnection.Open();
        }

        public string ConnectionString
        {
            get
            {
                return this.realConnection.ConnectionString;
            }
            set
            {
                this.realConnection.ConnectionString = value;
            }
        }

        public int ConnectionTimeout
        {
            get { return this.realConnection.ConnectionTimeout; }
        }

        public string Database
        {
            get { return this.realConnection.Database; }
        }

        public ConnectionState State
        {
            get { return this.realConnection.State; }
        }
        //This hideousness is so that I  have something that looks like
        //(IDbConnection) to pass to a fucntion that takes it.
        public IDbConnection GetNativeConnection()
        {
            // Recurses through each DBConnectionWrapper layer until it reaches a connection that
            // is not one.
            DBConnectionWrapper wrapper = this.realConnection as DBConnectionWrapper;
            if (wrapper != null)
                return wrapper.GetNativeConnection();
            return this.realConnection;
        }
    }
}
