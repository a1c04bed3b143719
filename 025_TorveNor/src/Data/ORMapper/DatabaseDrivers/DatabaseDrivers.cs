/*
 * Runs SQL text over one shared database connection: queries are loaded into a DataSet, statements
 * run as non-query commands, and RunUpdateQuery runs its statement inside a transaction. Each
 * public entry point first checks IsExpired, which is true 30 minutes after LastUsage, and if so
 * closes and reopens the connection; setting ServerConnection and each successful run reset
 * LastUsage. When a run throws, TryAgain decides from the exception whether to reopen the
 * connection, and if it does the caller runs the same command once more; RunUpdateQuery does not
 * retry but logs, rolls back and rethrows. MsSqlCommandWithDecimalReader forwards IDbCommand
 * members to an inner command, except that the readers it returns are wrapped in
 * MssqlDecimalDataReader and Connection returns a wrapper.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Net.Sockets;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public class ServerInfo : IDisposable, IThreadDisposable
    {
        private string server;
        private IDataAdapter database;
        private IDbConnection serverConnection;

        public ServerInfo()
        {
        }

        /// <summary>
        /// Static, so every ServerInfo instance writes its errors and debug lines through this one
        /// "ORM" log.
        /// </summary>
        private static Log log = new Log("ORM");

        public string Server
        {
            get => server;
            set => server = value;
        }

        public IDataAdapter Database
        {
            get => database;
            set => database = value;
        }

        /// <summary>
        /// Whoever assigns the connection owns opening it; Dispose later closes and disposes
        /// whatever connection is held here.
        /// </summary>
        public IDbConnection ServerConnection
        {
            get => serverConnection;
            set
            {
                serverConnection = value;
                // Assigning a connection counts as a use, so a newly set connection is not expired
                // for the next 30 minutes.
                LastUsage = DateUtilities.Now();
            }
        }

        /// <summary>
        /// Until ServerConnection is set this holds DateTime's default value, so IsExpired reads
        /// true.
        /// </summary>
        private DateTime LastUsage;

        public bool IsExpired
        {
            get
            {
                // The bound is inclusive: last used at 10:00, a call at exactly 10:30 reopens the
                // connection, while one at 10:29:59 does not.
                return ((DateUtilities.Now() - this.LastUsage) >= new TimeSpan(0, 30, 0));
            }
        }

        public DataSet ExecuteWithResults(string sqlCommand)
        {
            // Refreshing before CreateCommand means the command is built on the reopened
            // connection rather than on the stale one.
            if (this.IsExpired)
                this.RefreshConnection();

            using (var cmd = this.serverConnection.CreateCommand())
            {
                cmd.CommandText = sqlCommand;
                IDataReader reader;

                try
                {
                    // If TryAgain reopens the connection the same command object is executed once
                    // more; a failure on that second run propagates unlogged.
                    reader = cmd.ExecuteReader();
                }
                catch (Exception ex)
                {
                    // run the query again after a reconnect when the connection was lost
                    if (this.TryAgain(ex))
                        reader = cmd.ExecuteReader();
                    else
                    {
                        log.Error(ex, $"error running query : {cmd.CommandText}");
                        throw;
                    }
                }

                DataSet queryData;

                // A null or empty server name leaves the DataSet with its default name; otherwise
                // the DataSet is named after the server.
                if (string.IsNullOrEmpty(this.server))
                    queryData = new DataSet();
                else
                    queryData = new DataSet(this.server);

                using (reader)
                {
                    queryData.Load(reader, LoadOption.PreserveChanges, new string[1]);
                    // LastUsage moves only after the rows are fully loaded, so a failure during
                    // Load leaves the expiry clock unchanged.
                    this.LastUsage = DateUtilities.Now();
                }

                return queryData;
            }
        }

        /// <summary>
        /// Works like ExecuteWithResults but binds parameters first and loads with OverwriteChanges
        /// instead of PreserveChanges.
        /// </summary>
        public DataSet ExecuteWithResultsWithParams(string sqlCommand, CommandParam[] parameters, IORMDatabaseInterface driver)
        {
            if (this.IsExpired)
                this.RefreshConnection();

            using (var cmd = this.serverConnection.CreateCommand())
            {
                cmd.CommandText = sqlCommand;
                IDataReader reader;

                // An empty array adds no parameters; a null array throws before anything runs. A
                // retry reuses this command with the parameters already bound.
                foreach (CommandParam param in parameters)
                {
                    // ORMHelper.BuildParameter receives the driver so the parameter object is
                    // built for that provider.
                    cmd.Parameters.Add(ORMHelper.BuildParameter(cmd, param.Name, param.Value, driver));
                }

                try
                {
                    reader = cmd.ExecuteReader();
                }
                catch (Exception ex)
                {
                    // run the query again after a reconnect when the connection was lost
                    if (this.TryAgain(ex))
                        reader = cmd.ExecuteReader();
                    else
                    {
                        log.Error(ex, $"error running query : {cmd.CommandText}");
                        throw;
                    }
                }

                DataSet queryData;

                if (string.IsNullOrEmpty(this.server))
                    queryData = new DataSet();
                else
                    queryData = new DataSet(this.server);

                using (reader)
                {
                    queryData.Load(reader, LoadOption.OverwriteChanges, new string[1]);
                    this.LastUsage = DateUtilities.Now();
                }

                return queryData;
            }
        }

        /// <summary>
        /// A timeout of -1 keeps the provider's default; any other value, including 0, is set on
        /// the command.
        /// </summary>
        public void ExecuteNonQuery(string sqlCommand, int timeout = -1)
        {
            if (this.IsExpired)
                this.RefreshConnection();

            using (IDbCommand cmd = this.serverConnection.CreateCommand())
            {
                if (timeout != -1)
                    cmd.CommandTimeout = timeout;

                cmd.CommandText = sqlCommand;

                try
                {
                    cmd.ExecuteNonQuery();
                    // On the retry path below, LastUsage was already reset by RefreshConnection
                    // inside TryAgain.
                    this.LastUsage = DateUtilities.Now();
                }
                catch (Exception ex)
                {
                    if (this.TryAgain(ex))
                        cmd.ExecuteNonQuery();
                    else
                    {
                        log.Error(ex, $"error running query : {cmd.CommandText}");
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Workaround with exception on server read http://stackoverflow.com/a/1053784/1116965
        /// No need to call you must understand category of error not connection closed
        /// </summary>
        /// <param name="ex">IO exception instance</param>
        /// <returns>True if connection broken by WSAECONNABORTED (reading exception may reconnect and read again) false otherwise</returns>
        private bool CheckWSAECONNABORTED(System.IO.IOException ex)
        {
            // The following handling uses Microsoft's implementation which can vary between .net major releases
            // therefore extensive testing needs to be done to ensure it continues to work as expected

            return ((ex.InnerException != null) &&
                    ex.InnerException is SocketException &&
                    ((SocketException)ex.InnerException).ErrorCode == 10053);
        }

        /// <summary>
        /// Close then Open on the same object reconnects with its existing connection settings and
        /// restarts the 30-minute expiry window.
        /// </summary>
        private void RefreshConnection()
        {
            this.serverConnection.Close();
            this.serverConnection.Open();
            this.LastUsage = DateUtilities.Now();
        }

        /// <summary>
        /// Returns the number of rows in the first result table, not a value read from it: "select
        /// count(*) from t" gives 1.
        /// </summary>
        public long RunQueryForCount(string sqlCommand)
        {
            if (this.IsExpired)
                this.RefreshConnection();

            // The expiry refresh above runs before this null check, so a null argument can still
            // reopen the connection.
            if (sqlCommand == null)
                throw new ArgumentNullException("sqlCommand");

            DataSet queryData = this.ExecuteWithResults(sqlCommand);

            // A statement that returns no result set yields a DataSet without tables, and the
            // count is then 0.
            return ((queryData.Tables != null) && (queryData.Tables.Count > 0))
                   ? queryData.Tables[0].Rows.Count
                   : 0;
        }

        /// <summary>
        /// Unlike ExecuteNonQuery, a failure here never goes through TryAgain: the transaction is
        /// rolled back and the exception rethrown.
        /// </summary>
        public void RunUpdateQuery(string query, int timeout = -1)
        {
            if (this.IsExpired)
                this.RefreshConnection();

            if (query == null)
                throw new ArgumentNullException("query");

            using (IDbCommand cmd = this.serverConnection.CreateCommand())
            {
                // if a time is not specified then the default is used
                if (timeout != -1)
                    cmd.CommandTimeout = timeout;

                cmd.CommandText = query;
                // The transaction is opened on the connection and attached to the command, so the
                // statement runs inside it and Commit makes it permanent.
                IDbTransaction trans = this.serverConnection.BeginTransaction();
                cmd.Transaction = trans;

                try
                {
                    cmd.ExecuteNonQuery();
                    trans.Commit();
                    this.LastUsage = DateUtilities.Now();
                }
                catch (Exception ex)
                {
                    log.Error(ex, $"error running query : {cmd.CommandText}");

                    // Rolling back before rethrowing discards any partial effect of the failed
                    // statement.
                    if (trans != null)
                        trans.Rollback();

                    throw;
                }
            }
        }

        /// <summary>
        /// The field is nulled after disposal, so a second Dispose call does nothing.
        /// </summary>
        public void Dispose()
        {
            if (this.serverConnection != null)
            {
                this.serverConnection.Close();
                this.serverConnection.Dispose();
                this.serverConnection = null;
            }
        }

        /// <summary>
        /// Returns true only after RefreshConnection has completed; if reopening throws, that
        /// exception replaces the original one in the caller. Three kinds of error lead to a
        /// reconnect: an IOException whose inner SocketException has error code 10053, any
        /// InvalidOperationException, and some DbExceptions.
        /// </summary>
        private bool TryAgain(Exception ex)
        {
            bool refresh = false;

            // catch exceptions that require us to re-open db connections
            if (ex is System.IO.IOException &&
                CheckWSAECONNABORTED(ex as System.IO.IOException))
            {
                log.Error(ex, "connection seems losted with database server");
                
                refresh = true;
            }
            else if (ex is System.InvalidOperationException) 
            {
                // requires a reconnect with this error not 100 % to why but this will cover a wide cross section of errors
                log.Error(ex, ex.Message);
                refresh = true;
            }
            else if (ex is DbException)
            {
                // The static NeedToClearPool flag read next is checked right after
                // CheckOraConnectionException has examined this exception.
                ZALVOVEXOracleConnectionErrorHandler.CheckOraConnectionException(ex);
                
                // The transport-level case needs both the exact message text and a Broken or
                // Closed connection; the same message on an open connection does not reconnect.
                if (ZALVOVEXOracleConnectionErrorHandler.NeedToClearPool || 
                    (ex.Message.Contains("A transport-level error has occurred when sending the request to the server") &&
                     ((serverConnection.State == ConnectionState.Broken || serverConnection.State == ConnectionState.Closed))))
                {
                    log.Error(ex, ex.Message);
                    
                    refresh = true;
                }

                // MsSql: System.Data.SqlClient.SqlException: A transport-level error has occurred when sending the request to the server.
                //        (provider: Named Pipes Provider, error: 40 - Could not open a connection to SQL Server)
            }

            if (refresh)
            {
                log.Debug("refreshing connection");
                this.RefreshConnection();
                return true;
            }
            else
            {
                return false;
            }
        }
    }

    #region MS SQL server classes that need to wrap the native Microsoft ones

    // reading a decimal from a SQL data reader is slow, so the command wraps its data reader

    public class MsSqlCommandWithDecimalReader : IDbCommand, IDBCommandWrapper
    {
        IDbCommand command;

        public MsSqlCommandWithDecimalReader(IDbCommand com)
        {
            if (com == null)
                throw new ArgumentNullException("com");

            command = com;
        }

        #region IDBCommandWrapper Members

        /// <summary>
        /// Unwraps recursively, so a wrapper around another wrapper still returns the innermost
        /// native command.
        /// </summary>
        public IDbCommand GetNativeCommand()
        {
            //if underlying connection is a wrapper then it may have native connection within
            if (this.command is IDBCommandWrapper)
                return (this.command as IDBCommandWrapper).GetNativeCommand();

            return this.command;
        }

        #endregion


        #region IDbCommand Members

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
                // Each read builds a new MsSqlConnectionWrapper, so two reads do not return the
                // same object.
                return new MsSqlConnectionWrapper(command.Connection);
            }
            set
            {
                // A DBConnectionWrapper is unwrapped so the inner command always receives the
                // native connection it can work with.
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
            return command.ExecuteNonQuery();
        }

        public IDataReader ExecuteReader(CommandBehavior behavior)
        {
            // Because of the as cast, a reader of any type other than SqlDataReader reaches the
            // wrapper as null.
            return new MssqlDecimalDataReader(command.ExecuteReader(behavior) as System.Data.SqlClient.SqlDataReader);
        }

        public IDataReader ExecuteReader()
        {
            return new MssqlDecimalDataReader(command.ExecuteReader() as System.Data.SqlClient.SqlDataReader);
        }

        public object ExecuteScalar()
        {
            return command.ExecuteScalar();
        }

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

        #endregion

        #region IDisposable Members

        /// <summary>
        /// The wrapper owns the inner command: disposing the wrapper disposes it.
        /// </summary>
        public void Dispose()
        {
            command.Dispose();
        }

        #endregion

    }
    #endregion
}
