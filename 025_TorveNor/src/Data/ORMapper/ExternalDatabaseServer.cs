/*
 * Runs SQL against an external database through a driver and a connection string, keeping one
 * shared ConnectionInfo as the current transaction scope. StartTransaction creates that scope on
 * its first call and, after that, only increments its nesting count. Commit passes the name to the
 * ConnectionInfo and drops the scope once it reports no open transaction, while Rollback always
 * drops it. Each query method wraps its work in a StartTransaction/Commit pair inside a profiler
 * scope, so a call made within an outer transaction joins it instead of opening a fresh
 * connection. On failure the query methods log, roll back if a scope is still held, and rethrow
 * the error wrapped with the SQL text.
 */
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Utilities.Profiler;
using System;
using System.Data;

namespace TorveNor.Data.ORMapper
{
    public class ExternalDatabaseServer : IDatabaseServer
    {
        private  Log log = new Log("Database");
        private IORMDatabaseInterface driver;
        private readonly string connectionString;
        /// <summary>
        /// Null whenever no transaction scope is open; every query method on this instance reads
        /// and replaces this same field.
        /// </summary>
        private ConnectionInfo _currentConnection = null;
        public ExternalDatabaseServer(IORMDatabaseInterface driver, string connectionString)
        {
            this.driver = driver;
            this.connectionString = connectionString;
        }
        public IORMDatabaseInterface DatabaseDriver
        {
            get { return driver; }
        }

        /// <summary>
        /// Closes each IDbConnection found in ConnectionObjects, then the write connection,
        /// skipping any that are already closed, and forgets the scope without committing or
        /// rolling back through ConnectionInfo. Null entries and entries that are not IDbConnection
        /// are skipped.
        /// </summary>
        public void FlushConnections()
        {
            if (_currentConnection != null)
            {
                if (_currentConnection.ConnectionObjects != null)
                {
                    foreach (string name in _currentConnection.ConnectionObjects.Keys)
                    {
                        object connectionObject = _currentConnection.ConnectionObjects[name];
                        if (connectionObject != null && connectionObject is IDbConnection)
                        {
                            IDbConnection con = (IDbConnection)connectionObject;
                            if (con.State != ConnectionState.Closed)
                            {
                                con.Close();
                            }
                        }
                    }
                }
                if (_currentConnection.WriteConnection != null && _currentConnection.WriteConnection.State != ConnectionState.Closed)
                    _currentConnection.WriteConnection.Close();
                _currentConnection = null;
            }
        }

        /// <summary>
        /// The isolation level only applies when this call creates the scope. A later call while
        /// the scope is open just increments its count, so two StartTransaction calls need two
        /// Commit calls before IsInTransaction reports false and the scope is released.
        /// </summary>
        public ConnectionInfo StartTransaction(IsolationLevel l,string name = null)
        {
            if (_currentConnection == null)
            {
                _currentConnection = new ConnectionInfo(DatabaseDriver,connectionString,l,name);   
            }
            else
            {
                _currentConnection.IncrementTranCount(l,name);
            }
            return _currentConnection;
        }

        /// <summary>
        /// Throws if no scope exists. The field is cleared only when the ConnectionInfo reports
        /// that no transaction remains, so an inner Commit leaves the outer scope in use.
        /// </summary>
        public void Commit(string name = null)
        {
            if (_currentConnection == null)
                throw new Exception("cannot commit transaction because we are not in one currently");
            _currentConnection.Commit(name);
            if (!_currentConnection.IsInTransaction())
                _currentConnection = null;
        }

        /// <summary>
        /// Unlike Commit, the finally block clears the scope whatever the nesting depth and even if
        /// Rollback throws. An exception from ConnectionInfo.Rollback is logged and swallowed, so
        /// callers only see the exception for having no scope.
        /// </summary>
        public void Rollback(string name = null)
        {
            if (_currentConnection == null)
                throw new Exception("cannot rollback transaction because we are not in one currently");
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
        /// True while any nesting level is open, because the shared scope exists until the last
        /// Commit or any Rollback.
        /// </summary>
        public bool InTransaction()
        {
            return _currentConnection != null;
        }

        public DataSet RunQuery(ReturnSetSQLStatement statement)
        {
            using (ProfilerService.StartProfile(ProfilerType.Database, statement.GetSql(DatabaseDriver)))
            {
                if (statement == null)
                    throw new ArgumentNullException("statement");
                // Chaos isolation only matters if this call opens the scope; inside a caller's
                // transaction the existing level is kept and this becomes one more nested level.
                ConnectionInfo info = StartTransaction(IsolationLevel.Chaos, "RunQuery(ex)");
                try
                {
                    DataSet result = statement.FillResult(info.ReadConnection, DatabaseDriver);
                    Commit("RunQuery(ex)");
                    return result;
                }
                catch (Exception e)
                {
                    string message = "error running query [" + statement.GetSql(DatabaseDriver) + "]";
                    log.Error(e, message);
                    // The null check matters because a Rollback clears the whole scope, including
                    // any outer transaction the caller opened; calling it with no scope would
                    // throw the "not in one" exception instead of the wrapped error.
                    if (_currentConnection != null)
                        Rollback("RunQuery(ex)");
                    throw new Exception(message, e);
                }
            }
        }
        
        /// <summary>
        /// Same open, run, commit flow as RunQuery, except that it returns the count produced by
        /// GetQueryCount on the read connection.
        /// </summary>
        public long RunQueryForCount(ReturnSetSQLStatement statement)
        {
            using (ProfilerService.StartProfile(ProfilerType.Database, statement.GetSql(DatabaseDriver)))
            {
                if (statement == null)
                    throw new ArgumentNullException("statement");
                ConnectionInfo info = StartTransaction(IsolationLevel.Chaos, "RunQueryCount(ex)");
                try
                {
                    long result = statement.GetQueryCount(info.ReadConnection, DatabaseDriver);
                    Commit("RunQueryCount(ex)");
                    return result;
                }
                catch (Exception e)
                {
                    string message = "error running query for count [" + statement.GetSql(DatabaseDriver) + "]";
                    log.Error(e, message);
                    if (_currentConnection != null)
                        Rollback("RunQueryCount(ex)");
                    throw new Exception(message, e);
                }
            }
        }

        /// <summary>
        /// Wraps raw SQL in a SqlStatementCommand so that profiling, transaction handling and error
        /// handling come from the statement overload.
        /// </summary>
        public DataSet RunQuery(string statement)
        {
            return RunQuery(new SqlStatementCommand(statement));
        }

        public long RunUpdateQuery(string query)
        {
            using (ProfilerService.StartProfile(ProfilerType.Database, query))
            {
                if (query == null)
                    throw new ArgumentNullException("query");
                ConnectionInfo info = StartTransaction(IsolationLevel.ReadCommitted, "RunUpdateQuery(ex)");
                
                // Uses the scope's write connection; binding command.Transaction to the scope's
                // transaction keeps the command inside the current nested level.
                using (IDbCommand command = info.WriteConnection.CreateCommand())
                {
                    command.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
                    
                    command.CommandText = query;
                    command.Transaction = info.Transaction;
                    // Holds the affected-row count returned by ExecuteNonQuery, widened to long.
                    long result = 0;
                    try
                    {
                        result = command.ExecuteNonQuery();
                        Commit("RunQueryCount(ex)");
                    }
                    catch (Exception e)
                    {
                        log.Error(e, string.Format("error running update query '{0}'", query));
                        if (_currentConnection != null)
                            Rollback();
                        throw new Exception(string.Format("error running update query '{0}'", query), e);
                    }
                    return result;
                }
            }
        }
        /// <summary>
        /// Same pattern for a statement object under ReadCommitted, returning whatever Execute
        /// reports. Its error message also appends the inner exception's message.
        /// </summary>
        public long RunUpdateQuery(NoReturnSqlStatement query)
        {
            using (ProfilerService.StartProfile(ProfilerType.Database, query.GetSql(DatabaseDriver)))
            {
                if (query == null)
                    throw new ArgumentNullException("query");
                ConnectionInfo info = StartTransaction(IsolationLevel.ReadCommitted, "RunQueryUpdate(ex)");
                try
                {
                    long result = query.Execute(info.ReadConnection, DatabaseDriver);
                    Commit("RunQueryUpdate(ex)");
                    return result;
                }
                catch (Exception e)
                {
                    string message = "error running update query [" + query.GetSql(DatabaseDriver) + "] : " + e.Message;
                    log.Error(e, message);
                    if (_currentConnection != null)
                        Rollback("RunQueryUpdate(ex)");
                    throw new Exception(message, e);
                }
            }
        }
    }

}
