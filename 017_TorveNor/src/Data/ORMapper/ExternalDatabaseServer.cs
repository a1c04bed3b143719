using System;
using System.Data;
using System.Data.Common;

using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Profiler;
namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// An implementation of <see cref="IDatabaseServer"/> that represents an external database.
    /// <seealso cref="IDatabaseServer"/>
    /// </summary>
    public class ExternalDatabaseServer : IDatabaseServer
    {
        /// <summary>
        /// Wraps one external database with a single nested transaction shared by all calls on this
        /// instance; instances hold no locks, so one instance must not be used from several threads
        /// at once.
        /// </summary>
        private IORMDatabaseInterface driver;
        readonly string connectionString;
        /// <summary>
        /// Non-null exactly while a transaction is open; nested StartTransaction calls reuse it and
        /// raise its count.
        /// </summary>
        private ConnectionInfo _currentConnection;
        private Log log = new Log("Database");

        /// <summary>
        /// A constructor of ExternalDatabaseServers.
        /// </summary>
        /// <param name="driver">The database driver.</param>
        /// <param name="connectionString">A string representing the database connection</param>
        public ExternalDatabaseServer(IORMDatabaseInterface driver, string connectionString)
        {
            this.driver = driver;
            this.connectionString = connectionString;
        }

        /// <value>
        /// Gets the driver of the current database.
        /// </value>
        public IORMDatabaseInterface DatabaseDriver
        {
            get
            {
                return driver;
            }
        }

        /// <summary>
        /// A function that closes all active connections in the current database.
        /// </summary>
        public void FlushConnections()
        {
            // Closes every connection and discards the transaction without committing or rolling
            // back.
            if (_currentConnection != null)
            {
                if (_currentConnection.ConnectionObjects != null)
                {
                    foreach (string k in _currentConnection.ConnectionObjects.Keys)
                    {
                        object o = _currentConnection.ConnectionObjects[k];
                        if (o != null && o is IDbConnection)
                        {
                            IDbConnection iconn = (IDbConnection)o;
                            if (iconn.State != ConnectionState.Closed)
                                iconn.Close();

                        }
                    }
                }
                if (_currentConnection.WriteConnection != null
                    && _currentConnection.WriteConnection.State != ConnectionState.Closed)
                    _currentConnection.WriteConnection.Close();

                _currentConnection = null;
            }
        }

        /// <summary>
        /// Provides a connection across the current server. One must be called at the beginning of a series of
        /// database calls so that on rollback they all get rolled back. 
        /// </summary>
        /// <returns>The connection info of the current transaction.</returns>
        public ConnectionInfo StartTransaction(IsolationLevel l, string name = null)
        {
            if (_currentConnection == null)
            {
                 _currentConnection = new ConnectionInfo(DatabaseDriver, connectionString, l, name);
            }
            else
            {
                _currentConnection.IncrementTranCount(l, name);
            }
            return _currentConnection;
        }
       
        /// <summary>
        /// Commits the last transaction in the stack of transactions.
        /// </summary>
        public void Commit(string name = null)
        {
            // Commit only pops one nesting level; the connection is released once the outermost
            // level commits.
            if (_currentConnection == null)
            {
                throw new LoggedException("cannot commit transaction because we are not in one currently");
            }
            _currentConnection.Commit(name);
            if (!_currentConnection.IsInTransaction())
            {
                _currentConnection = null;
            }


        }

        /// <summary>
        /// Rolls back the current transaction.
        /// </summary>
        public void Rollback(string name = null)
        {
            if (_currentConnection == null)
            {
                throw new LoggedException("cannot rollback transaction because we are not in one currently");
            }

            // Rollback always discards the whole transaction, including outer levels, and logs
            // rather than rethrows rollback errors so the caller's original failure is kept.
            try
            {
                _currentConnection.Rollback(name);
            }
            catch (Exception e)
            {
                log.Exception(e);
            }
            finally
            {
                _currentConnection = null;
            }

        }

        /// <summary>
        /// Checks if the current database is in a transaction.
        /// </summary>
        /// <returns>Returns true if the database is currently in a transaction.</returns>
        public bool InTransaction()
        {
            return _currentConnection != null;
        }

        /// <summary>
        /// Runs a query that returns a DataSet
        /// </summary>
        /// <param name="statement"></param>
        /// <returns></returns>
        public DataSet RunQuery(ReturnSetSQLStatement statement)
        {
            // GetSql is called on the statement before the null check, so a null statement fails
            // with a null reference rather than ArgumentNullException.
            using (ProfilerService.StartProfile(ProfilerType.Database, statement.GetSql(DatabaseDriver)))
            {
                if (statement == null)
                    throw new ArgumentNullException("statement");
                // Joins any open outer transaction so the read sees its uncommitted writes; the
                // matching Commit only closes this level.
                ConnectionInfo info = StartTransaction(IsolationLevel.Chaos, "RunQuery(ex)");
                try
                {
                    DataSet ds = statement.FillResult(info.ReadConnection, DatabaseDriver);
                    Commit("RunQuery(ex)");
                    return ds;
                }
                catch (Exception e)
                {
                    LoggedException err = new LoggedException("error running query [" + statement.GetSql(DatabaseDriver) + "]", e);

                    // Rollback ends the entire shared transaction, so a failed query also discards
                    // an enclosing caller's work.
                    if (_currentConnection != null)
                        Rollback("RunQuery(ex)");
                    throw err;
                }
            }
        }

        /// <summary>
        /// Runs a query that returns a count of the number of items the query will select.
        /// </summary>
        /// <param name="statement"></param>
        /// <returns></returns>
        public long RunQueryForCount(ReturnSetSQLStatement statement)
        {
            using (ProfilerService.StartProfile(ProfilerType.Database, statement.GetSql(DatabaseDriver)))
            {
                if (statement == null)
                    throw new ArgumentNullException("statement");
                ConnectionInfo info = StartTransaction(System.Data.IsolationLevel.Chaos, "RunQueryCount(ex)");
                try
                {
                    long count = statement.GetQueryCount(info.ReadConnection, DatabaseDriver);
                    Commit("RunQueryCount(ex)");
                    return count;
                }
                catch (Exception e)
                {
                    LoggedException err = new LoggedException("error running query for count [" + statement.GetSql(this.DatabaseDriver) + "]", e);
                    if (_currentConnection != null)
                        Rollback("RunQueryCount(ex)");
                    throw err;
                }
            }
        }

        /// <summary>
        /// Runs a select SQL string on the current database, returns the result as a DataSet
        /// </summary>
        /// <param name="statement">The SQL statement to run</param>
        /// <returns>A DataSet with the results</returns>
        public DataSet RunQuery(string statement)
        {
            return RunQuery(new SqlStatementCommand(statement));
        }

        /// <summary>
        /// Runs an SQL INSERT, UPDATE, or DELETE statement directly against the DB.  This should only be used as a last resort
        /// because it will make code that uses caching throw errors if it attempts to access an item that has been deleted
        /// or any item that has been updated and its cache has not been invalidated.
        /// </summary>
        /// <param name="query">The SQL string to run</param>
        /// <returns>The number of records updated.</returns>
        public long RunUpdateQuery(string query)
        {
            using (ProfilerService.StartProfile(ProfilerType.Database, query))
            {
                if (query == null)
                    throw new ArgumentNullException("query");
                ConnectionInfo info = StartTransaction(IsolationLevel.ReadCommitted, "RunUpdateQuery(ex)");
                using (System.Data.IDbCommand cmd = info.WriteConnection.CreateCommand())
                {
                    cmd.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
                    cmd.CommandText = query;
                    cmd.Transaction = info.Transaction;
                    long count = 0;
                    try
                    {
                        count = cmd.ExecuteNonQuery();
                        // The commit name differs from the one used at start.
                        Commit("RunQueryCount(ex)");
                    }
                    catch (Exception e)
                    {
                        string message = "Error running update query: " + e.Message + ".  Enable debug logging for full query.";

                        if (LogConstants.ORM.IsDebugEnabled)
                            LogConstants.ORM.Debug(query);

                        LoggedException err = new LoggedException(message, e);
                        if (_currentConnection != null)
                            Rollback();
                        throw err;
                    }
                    return count;
                }
            }
        }

        /// <summary>
        /// Runs a no results query
        /// </summary>
        /// <param name="query"></param>
        /// <returns></returns>
        public long RunUpdateQuery(NoReturnSqlStatement query)
        {
            using (ProfilerService.StartProfile(ProfilerType.Database, query.GetSql(DatabaseDriver)))
            {
                if (query == null)
                    throw new ArgumentNullException("query");
                ConnectionInfo info = StartTransaction(IsolationLevel.ReadCommitted, "RunQueryUpdate(ex)");
                try
                {
                    // The statement is executed on ReadConnection although the transaction was
                    // opened for a write.
                    long count = query.Execute(info.ReadConnection, DatabaseDriver);
                    Commit("RunQueryUpdate(ex)");
                    return count;
                }
                catch (Exception e)
                {
                    string message = "Error running update query: " + e.Message + ".  Enable debug logging for full query.";

                    if (LogConstants.ORM.IsDebugEnabled)
                        LogConstants.ORM.Debug(query.GetSql(DatabaseDriver));

                    LoggedException err = new LoggedException(message, e);
                    if (_currentConnection != null)
                        Rollback("RunQueryUpdate(ex)");
                    throw err;
                }

            }
        }

    }

    public class AlternateKeyStructure
    {
        private string keyName;
        private string keyValue;

        public AlternateKeyStructure(string keyName, string keyValue)
        {
            this.keyName = keyName;
            this.keyValue = keyValue;

        }



        public string KeyName
        {
            get
            {
                return keyName;
            }
            set
            {
                keyName = value;
            }
        }

        public string KeyValue
        {
            get
            {
                return keyValue;
            }
            set
            {
                keyValue = value;
            }
        }
    }
}
