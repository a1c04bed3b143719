/*
 * Maps entity types to database tables. It builds entity objects from rows, checking the per-type
 * caches first, and stores whole entity graphs as upserts plus relationship statements. It also
 * deletes logically or physically, runs raw SQL, leases rows to worker processes and checks or
 * creates table structure for each type. Every database call goes through one per-thread
 * ConnectionInfo in currentConnection: StartTransaction creates it or raises its nesting count,
 * the outermost Commit clears it, and Rollback clears it at any depth. Type checking runs the
 * first time RowBuildData is requested for a type, and its results are kept per connection string.
 * Caches are made per type on demand, with short-lived startup caches until the system finishes
 * initializing, and per-type generation ticks and last-changed times record when each type was
 * last written.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Reflection;


using TorveNor.Data.Caching.Implementations;
using TorveNor.Data.Caching.Interface;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.AuditService;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Replay;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.FrameworkUnitTests;
using TorveNor.Utilities.Profiler;
using System.IO;
using System.Collections.Immutable;

namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// Data layer for fetching, quering, and updating records in a database.
    /// Assumes 'relation to object' mapping; mapping of database rows to objects.
    /// </summary>
    public class DynamicORM : IORM, IDatabaseServer
    {
        /// <summary>
        /// One static logger shared by every DynamicORM instance and by the nested job and helper
        /// classes below.
        /// </summary>
        private static Log log = new Log("ORM");
        /// <summary>
        /// Static, so every instance shares one driver; the default constructor reassigns it from
        /// DatabaseDriver, and SetDriver replaces it outright.
        /// </summary>
        private static IORMDatabaseInterface driver = null;

        /// <summary>
        /// Per-thread transaction state. A null value means the thread is not in a transaction;
        /// StartTransaction, Commit and Rollback are the only members here that create or clear it,
        /// and most read paths consult its ConnectionObjects to reuse entities already built in the
        /// current transaction.
        /// </summary>
        internal static ThreadVariable<ConnectionInfo> currentConnection = new ThreadVariable<ConnectionInfo>("ORMConnection");

        /// <summary>
        /// Static backing field, so the connection-string constructor changes the holder for every
        /// instance in the process, and the default constructor sets it back to the shared ORM
        /// holder.
        /// </summary>
        private static IConnectionStringHolder _connectionStringHolder;
        /// <summary>
        /// Queue name used for all background work this class schedules: asynchronous stores,
        /// asynchronous update queries and delayed auto-batch inserts.
        /// </summary>
        private const string JobQueueName = "ORM Storage";
        /// <summary>
        /// Entities waiting for an automatic batch insert, grouped by runtime type. A type's entry
        /// exists only between its first AutoBatchInsert and the moment its scheduled job or
        /// FlushAutoBatchQueue removes it.
        /// </summary>
        private static ConcurrentDictionary<Type, List<IORMEntity>> itemsToStore = new ConcurrentDictionary<Type, List<IORMEntity>>();
        /// <summary>
        /// Keys (type full name followed by primary key) of entities newly instantiated on this
        /// thread whose AfterRead has not yet fired; ProcessAfterRead consumes entries and sets the
        /// value to null once the set is empty.
        /// </summary>
        private static ThreadVariable<HashSet<string>> justBuilt = new ThreadVariable<HashSet<string>>("JustBuiltORMObjects");
        /// <summary>
        /// New entities saved on this thread, added in BuildSaveStatement; entries are removed only
        /// when AfterHardDelete deletes the entity, and GetCreatedOnThread returns a snapshot.
        /// </summary>
        private static ThreadVariable<List<IORMEntity>> createdOnThread = new ThreadVariable<List<IORMEntity>>("ORMCreatedOnThread");
        /// <summary>
        /// When false, the internal CheckType(Type, bool) returns at once; the private overload
        /// used by saves, deletes and failed-type retries does not read this flag.
        /// </summary>
        public static bool DoTypeChecks = true;
        /// <summary>
        /// Type-check state per connection-string key, so each database is checked separately;
        /// FlushConnections clears it, forcing last-check rows to be reloaded on the next check.
        /// </summary>
        private static SyncDictionary<string, TypeCheckedAgainstDB> typesChecked = new SyncDictionary<string, TypeCheckedAgainstDB>();


        /// <summary>
        /// Holds, for one connection string, which types are fully checked, which are in progress
        /// on the current thread, the last-check rows read from the database, and the types whose
        /// check failed and may be retried.
        /// </summary>
        private class TypeCheckedAgainstDB
        {
            /// <summary>
            /// Completed checks for this connection string, shared by all threads; UnLoadAssembly
            /// removes entries for types from an unloaded assembly so they are checked again later.
            /// </summary>
            internal readonly List<Type> internalTypesChecked = new List<Type>();

            /// <summary>
            /// Thread-static, so the initializer runs only on the thread that first initializes the
            /// class; every other thread starts with null, which is why each method here tests for
            /// null before use.
            /// </summary>
            [ThreadStatic]
            private static List<Type> typesChecking = new List<Type>();
            /// <summary>
            /// Null until CheckType decides it from the Folder assembly's recorded size and write
            /// time; true forces every type to be rechecked, false lets types from unchanged
            /// assemblies be skipped.
            /// </summary>
            public bool? CheckAllTypes;
            /// <summary>
            /// Last-check rows loaded from the database, keyed by type full name; CheckType reads
            /// them to skip unchanged types and SaveOffLastCheckTime writes them back.
            /// </summary>
            public SyncDictionary<string, LastCheckTime> dbChecks = new SyncDictionary<string, LastCheckTime>();

            /// <summary>
            /// Marks a type as being checked on this thread, so TryCheckType will not push it again
            /// while it walks the relationships of the types it depends on; creates the thread's
            /// list on first use and never adds a duplicate.
            /// </summary>
            public void SetTypeCheckStart(Type t)
            {
                if (typesChecking == null)
                {
                    typesChecking = new List<Type>();
                }

                if (!typesChecking.Contains(t))
                {
                    typesChecking.Add(t);
                }
            }

            /// <summary>
            /// Moves a type from in-progress on this thread to the shared completed list; from then
            /// on IsCheckDone returns true for it on every thread.
            /// </summary>
            public void SetTypeCheckEnd(Type t)
            {
                if (typesChecking != null)
                {
                    typesChecking.Remove(t);
                }

                internalTypesChecked.Add(t);
            }

            /// <summary>
            /// True when the type is completed or is in progress on this thread; TryCheckType uses
            /// this to stop cycles such as two entity types that reference each other.
            /// </summary>
            public bool IsCheckDoneOrStarted(Type t)
            {
                if (this.internalTypesChecked.Contains(t))
                {
                    return true;
                }

                if (typesChecking != null && typesChecking.Contains(t))
                {
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Only completed checks count here; a type still in progress on this thread returns
            /// false.
            /// </summary>
            public bool IsCheckDone(Type t)
            {
                return this.internalTypesChecked.Contains(t);
            }

            /// <summary>
            /// Failed types mapped to the number of retries that have failed so far.
            /// </summary>
            private ConcurrentDictionary<Type, int> checkData = new ConcurrentDictionary<Type, int>();

            /// <summary>
            /// Called from CheckType's finally block, so a check that throws part way does not
            /// leave types marked as in progress on this thread.
            /// </summary>
            public void ClearTryCheckList()
            {
                if (typesChecking != null)
                {
                    typesChecking.Clear();
                }
            }

            /// <summary>
            /// Records a failed type with zero retries; TryAdd leaves an existing count unchanged
            /// when the same type fails again.
            /// </summary>
            public void AddFailedType(Type t)
            {
                checkData.TryAdd(t, 0);
            }

            /// <summary>
            /// Retries each failed type whose count is 5 or less; success removes it and failure
            /// adds one. Example: a type at count 5 that fails again moves to 6 and is skipped on
            /// every later pass, so a type gets at most six retries.
            /// </summary>
            public void RerunFailedTypes()
            {
                if (checkData.Count == 0)
                {
                    return;
                }

                // A default-constructed instance also sets the static driver, so the retry uses
                // the configured database driver.
                DynamicORM orm = new DynamicORM();
                // Iterating over a snapshot lets entries be removed or updated while the loop
                // runs.
                foreach (var typeInformation in checkData.ToArray())
                {
                    if (typeInformation.Value > 5)
                    {
                        continue;
                    }

                    try
                    {
                        log.Info($"Retrying ({typeInformation.Value}) ORM table check on {typeInformation.Key.Name}");
                        // Setting the flag makes the nested CheckType skip its own retry pass in
                        // its finally block, so retries do not recurse; the outer CheckType's
                        // finally resets it to false.
                        DynamicORM.CheckingFailed.Value = true;
                        orm.CheckType(typeInformation.Key, DatabaseDriver, true);
                        int dummy = 0;
                        checkData.TryRemove(typeInformation.Key, out dummy);
                    }
                    catch
                    {
                        // TryUpdate only succeeds if the count still holds the value read at the
                        // start of the loop, so a concurrent change wins over this increment.
                        checkData.TryUpdate(typeInformation.Key, typeInformation.Value + 1, typeInformation.Value);
                    }
                }
            }
        }

        /// <summary>
        /// Per-thread flag that is true while failed types are being retried, read in CheckType's
        /// finally block.
        /// </summary>
        internal static ThreadVariable<bool> CheckingFailed = new ThreadVariable<bool>("CheckTypeState");

        /// <summary>
        /// Lowercased table name mapped to the full name of the entity type stored in it, filled in
        /// as each type passes its structure check.
        /// </summary>
        internal static ConcurrentDictionary<string, string> TableToTypeMapping = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// Serializes type checking across the process; Monitor locks are re-entrant, so a check
        /// that fetches or stores entities on the same thread does not block itself.
        /// </summary>
        public static object LockObject = new object();


        /// <summary>
        /// Live per-type caches, created by GetCache once startup has finished; a type mapped to
        /// null stays uncached because ContainsKey then keeps returning true.
        /// </summary>
        private static SyncDictionary<Type, ICache<IORMEntity>> caches = new SyncDictionary<Type, ICache<IORMEntity>>();
        /// <summary>
        /// Temporary caches handed out while SystemFolders is still starting; the first GetCache
        /// miss after startup replaces this dictionary with an empty one.
        /// </summary>
        private static SyncDictionary<Type, ICache<IORMEntity>> startupCaches = new SyncDictionary<Type, ICache<IORMEntity>>();

        /// <summary>
        /// UTC ticks of the latest write or delete per type; GetCurrentGeneration returns 0 for a
        /// type never written, because TryGetValue resets its out value when the key is missing.
        /// </summary>
        private static ConcurrentDictionary<Type, long> generation = new ConcurrentDictionary<Type, long>();
        /// <summary>
        /// Time of the latest save or delete statement build per type, set by SetChanged and
        /// compared by HasValueChangedSince.
        /// </summary>
        private static ConcurrentDictionary<Type, DateTime> lastChanged = new ConcurrentDictionary<Type, DateTime>();

        /// <summary>
        /// Creates a database connection with default connection string.
        /// </summary>
        public DynamicORM()
        {
            // Resolves the driver through DatabaseDriver (lazily created on first use) and
            // restores the shared ORM connection-string holder; both are static, so this affects
            // every other instance too.
            driver = DatabaseDriver;
            ConnectionStringHolder = OrmConnectionStringHolder.GetInstance();
        }

        /// <summary>
        /// Creates a database connection with the connection string passed.
        /// </summary>
        public DynamicORM(string connectionString)
        {
            // Swaps the static holder for one that always returns the given string; every instance
            // created later, until a default constructor runs, uses that database as well.
            ConnectionStringHolder = new SingleConnectionStringHolder(connectionString);
        }

        /// <summary>
        /// The connection string.
        /// </summary>
        public static string ConnectionString
        {
            // Read from the holder on every call, so its value follows whatever the holder returns
            // at that moment.
            get { return ConnectionStringHolder.GetCurrentConnectionString(); }
        }

        /// <summary>
        /// Falls back to the shared ORM holder if nothing has been assigned yet; setting null makes
        /// the next read restore that default.
        /// </summary>
        public static IConnectionStringHolder ConnectionStringHolder
        {
            get
            {
                if(_connectionStringHolder == null)
                {
                    _connectionStringHolder = OrmConnectionStringHolder.GetInstance();
                }

                return _connectionStringHolder;
            }
            set
            {
                _connectionStringHolder = value;
            }
        }

        /// <summary>
        /// Resolves the driver once from the configured database type; a database failure handler
        /// is attached only when the driver comes back without one, so a handler set elsewhere is
        /// kept.
        /// </summary>
        public static IORMDatabaseInterface DatabaseDriver
        {
            get
            {
                if (driver == null)
                {
                    driver = DatabaseDriversInfo.GetDriver(Settings.GetSettings().DataBaseType, (IConnectionStringHolder)OrmConnectionStringHolder.GetInstance());
                    if (driver != null && driver.DatabaseErrorHandler == null)
                    {
                        driver.DatabaseErrorHandler = DatabaseFailureErrorHandler.GetInstance();
                    }
                }

                return driver;
            }
        }

        /// <summary>
        /// overrides the interface to be used -- only used for unit testing
        /// </summary>
        /// <param name="databaseInterface">the interface to use for the orm</param>
        public static void SetDriver(IORMDatabaseInterface databaseInterface)
        {
            // Replacing the driver affects all instances; passing null makes the next
            // DatabaseDriver read resolve the configured driver again.
            driver = databaseInterface;
        }

        /// <summary>
        /// Holds, during BuildSaveStatement, the list of entities collected for the current save,
        /// so GetFromCache can return them to fetches made while the graph is walked; it is reset
        /// to null after the walk.
        /// </summary>
        private static ThreadVariable<List<IORMEntity>> entitiesBeingSaved = new ThreadVariable<List<IORMEntity>>("ORM_ITEMS_Being_Saved");


        #region connections

        /// <summary>
        /// Closes the connections held for this thread and drops its ConnectionInfo without
        /// committing or rolling back, then clears every type-check record so the next CheckType
        /// reloads last-check data.
        /// </summary>
        public static void FlushConnections()
        {
            if (currentConnection.Value != null)
            {
                if (currentConnection.Value.ConnectionObjects != null)
                {
                    // Any open IDbConnection stored among the connection objects is closed here
                    // before the write connection below.
                    foreach (string key in currentConnection.Value.ConnectionObjects.Keys)
                    {
                        object connectionObject = currentConnection.Value.ConnectionObjects[key];
                        if (connectionObject is IDbConnection connection && connection.State != ConnectionState.Closed)
                        {
                            connection.Close();
                            currentConnection.Value.ReadConnection.Dispose();
                        }
                    }
                }

                // The write connection is closed and disposed only when it exists and is not
                // already closed.
                if (currentConnection.Value.WriteConnection != null && currentConnection.Value.WriteConnection.State != ConnectionState.Closed)
                {
                    currentConnection.Value.WriteConnection.Close();
                    currentConnection.Value.WriteConnection.Dispose();
                }

                // Dropping the ConnectionInfo means the next StartTransaction on this thread opens
                // a fresh connection.
                currentConnection.Value = null;
            }

            if (typesChecked != null)
            {
                typesChecked.Clear();
            }
        }

        #endregion

        #region transactions

        /// <summary>
        /// Keys of entities whose Delete is running on this thread; IsBeingDeleted reads it so
        /// hooks and cascades can tell that an entity is on its way out.
        /// </summary>
        private static ThreadVariable<List<string>> entitiesBeingDeleted = new ThreadVariable<List<string>>("ORM_ITEM_IDs_Being_Deleted");

        #endregion


        #region retreival

        /// <summary>
        /// Passing -1 as the timeout means the existing connection timeout is never raised by this
        /// overload.
        /// </summary>
        public ConnectionInfo StartTransaction(IsolationLevel l, string name = null)
        {
            return StartTransaction(l, -1, name);
        }

        /// <summary>
        /// The first call on a thread creates the ConnectionInfo; later calls only raise its
        /// nesting count, passing the isolation level and name along. Callers must pair every call
        /// with Commit or Rollback. The timeout only grows: with 30 seconds set, a request for 60
        /// raises it to 60, while a request for 20 or for 1 leaves 30.
        /// </summary>
        public ConnectionInfo StartTransaction(IsolationLevel l, int timeoutInSeconds, string name = null)
        {
            if (currentConnection.Value == null)
            {
                currentConnection.Value = new ConnectionInfo(DatabaseDriver, ConnectionString, l, name);
            }
            else
            {
                currentConnection.Value.IncrementTranCount(l, name);
            }
            if (timeoutInSeconds > 1 && currentConnection.Value.TimeoutInSeconds < timeoutInSeconds)
            {
                currentConnection.Value.TimeoutInSeconds = timeoutInSeconds;
            }
            return currentConnection.Value;
        }

        /// <summary>
        /// Commits one nesting level; the ConnectionInfo reports through IsInTransaction whether
        /// levels remain. Only when the outermost level is committed is the thread connection
        /// cleared and are the holder's on-complete actions run.
        /// </summary>
        public void Commit(string name = null)
        {
            if (currentConnection.Value == null)
                throw new LoggedException("cannot commit transaction because we are not in one currently");

            TransactionLevelHolder holder = currentConnection.Value.CommitAndGetTransactionHolder(name);
            if (!currentConnection.Value.IsInTransaction())
            {
                currentConnection.Value = null;
                if (holder != null)
                {
                    holder.ExecuteOnCompleteActions();
                }
            }
        }

        /// <summary>
        /// Discards the thread's transaction at any nesting depth, so every enclosing caller's
        /// later Commit would find no transaction and throw. Calling it outside a transaction does
        /// nothing.
        /// </summary>
        public void Rollback(string name = null)
        {
            ConnectionInfo dbCon = currentConnection.Value;
            if (dbCon == null)
            {
                return;
            }

            /*
             * the object lists need to be cleared before the try/catch in case something in the following reverting could throw.  
             * if the object lists are not reverted, it can cause the ORM to fetch the old objects even after the rollback is complete and currentConnection is set to null.
             * we also need to wrap the clearing of the current connection object and the hold actions in a finally in case it throws.  Otherwise, after a commit or rollback there
             *  is a possibility that currentConnection doesn't get set to null which will ruin the Transactionality of the ORM.  It will think every store/save is part of a bigger transaction.
             */
            TransactionLevelHolder holder = null;
            try
            {

                // UpdatedObjects holds entities written in this transaction (filled by Store);
                // removing them from every cache makes later reads go back to the database instead
                // of returning in-memory values the rollback has undone.
                if (dbCon.UpdatedObjects != null)
                {
                    foreach (string entityKey in dbCon.UpdatedObjects.Keys)
                    {
                        object updatedObject = dbCon.UpdatedObjects[entityKey];

                        if (updatedObject is IORMEntity)
                        {
                            EntityCacheHelper.UpdateAllCaches(updatedObject.GetType(), entityKey, UpdateType.Delete, null, null);
                        }
                    }
                }

                // Errors from the cache eviction or the rollback itself are only logged; the
                // finally block below still clears the thread connection and runs the holder's
                // cancel actions.
                holder = dbCon.RollbackGetTransactionHolder(name);

            }
            catch (Exception e)
            {
                log.Exception(e);
            }
            finally
            {
                currentConnection.Value = null;
                if (holder != null)
                {
                    holder.ExecuteOnCancelActions();
                }
            }
        }

        #endregion

        #region running raw queries

        /// <summary>
        /// Runs a result-returning statement on the read connection inside a nested transaction and
        /// returns the first result set as a DataSet. The nested level is committed before the
        /// reader is closed, so an enclosing transaction stays open. On failure the error is
        /// wrapped with the statement's SQL text.
        /// </summary>
        public DataSet RunQuery(ReturnSetSQLStatement statement)
        {
            if (statement is null)
            {
                throw new ArgumentNullException(nameof(statement));
            }

            // Chaos isolation is passed to StartTransaction, but it only takes effect when this
            // call opens the thread's first transaction; nested calls keep the existing
            // connection.
            var myCon = StartTransaction(IsolationLevel.Chaos, nameof(RunQuery) + "(statement)");

            try
            {
                using (var dataReader = statement.GetQueryResult(myCon.ReadConnection))
                {
                    var ds = new DataSet();
                    ds.Load(dataReader, LoadOption.OverwriteChanges, new string[1]);

                    Commit(nameof(RunQuery) + "(statement)");
                    dataReader.Close();
                    return ds;
                }
            }
            catch (Exception e)
            {
                LoggedException le = new LoggedException("error running query [" + statement.GetSql() + "]", e);
                // An inner call may already have rolled back and cleared the thread connection, so
                // Rollback is only attempted while one still exists.
                if (currentConnection.Value != null)
                {
                    Rollback(nameof(RunQuery) + "(statement)");
                }
                throw le;
            }
        }

        /// <summary>
        /// Returns the statement's count result through the same nested-transaction pattern as
        /// RunQuery; the transaction name shares the RunQuery prefix with a count suffix.
        /// </summary>
        public long RunQueryForCount(ReturnSetSQLStatement statement)
        {
            if (statement == null)
            {
                throw new ArgumentNullException(nameof(statement));
            }

            var myCon = StartTransaction(IsolationLevel.Chaos, nameof(RunQuery) + "(count)");

            try
            {
                // GetQueryCount runs on the read connection, so it sees the same transaction
                // context as the other reads on this thread.
                var retVal = statement.GetQueryCount(myCon.ReadConnection);

                Commit(nameof(RunQuery) + "(count)");

                return retVal;
            }
            catch (Exception err)
            {
                LoggedException le = new LoggedException("error running query [" + statement.GetSql() + "]", err);
                if (currentConnection.Value != null)
                {
                    Rollback(nameof(RunQuery) + "(count)");
                }
                throw le;
            }
        }

        /// <summary>
        /// Wraps raw SQL text in a SqlStatementCommand so it goes through the same transaction and
        /// error handling as statement objects.
        /// </summary>
        public DataSet RunQuery(string statement)
        {
            return RunQuery(new SqlStatementCommand(statement));
        }

        /// <summary>
        /// Background job that runs one raw SQL update; all such jobs share the one static
        /// DynamicORM instance created with the class.
        /// </summary>
        class RunUpdateStatementAsync: IThreadJob
        {
            private static DynamicORM orm = new DynamicORM();


            private string query;
            public RunUpdateStatementAsync(string query)
            {
                this.query = query;
                // Each job gets a Guid-based Id, so two jobs with identical SQL still have
                // distinct Ids.
                id = "Update Query " + Guid.NewGuid().ToString();
            }

            private string id;
            public string Id
            {
                get
                {
                    return id;
                }
            }

            public void Run()
            {
                orm.RunUpdateQuery(query);
            }
        }
        /// <summary>
        /// Queues the update on the ORM storage queue, due at once; any failure happens on the job
        /// thread and never reaches this caller.
        /// </summary>
        public void RunUpdateQueryAsync(string query)
        {
            ThreadJobService.AddToQueue(DateTime.Now, new RunUpdateStatementAsync(query), JobQueueName);
        }
        /// <summary>
        /// Runs raw SQL on the write connection inside a nested ReadCommitted transaction and
        /// returns the affected-row count from ExecuteNonQuery. The error message carries only the
        /// driver's message; the full SQL is logged only when ORM debug logging is on.
        /// </summary>
        public long RunUpdateQuery(string query)
        {
            if (query is null)
            {
                throw new ArgumentNullException(nameof(query));
            }

            // The transaction is opened before the try block, so a failure while opening the
            // connection is not wrapped or rolled back here.
            var dynorm = StartTransaction(IsolationLevel.ReadCommitted, "RunUpdateQuery");
            var cmd = dynorm.WriteConnection.CreateCommand();
            cmd.CommandTimeout = ConnectionUtilities.GetConnectionTimeout();
            cmd.CommandText = query;
            // The command must be enlisted in the thread's transaction, or most providers reject
            // running it on a connection that has an open transaction.
            cmd.Transaction = dynorm.Transaction;
            long retVal = 0;
            try
            {
                retVal = cmd.ExecuteNonQuery();

                Commit("RunUpdateQuery");
            }
            catch (Exception e)
            {
                string message = "Error running update query: " + e.Message + ".  Enable debug logging for full query.";
                if (LogConstants.ORM.IsDebugEnabled)
                {
                    LogConstants.ORM.Debug(query);
                }
                LoggedException le = new LoggedException(message , e);
                if (currentConnection.Value != null)
                {
                    Rollback("RunUpdateQuery");
                }
                throw le;
            }
            return retVal;
        }

        /// <summary>
        /// Background job that runs one NoReturnSqlStatement through the shared static instance,
        /// with a Guid-based Id per job.
        /// </summary>
        class RunUpdateAsync: IThreadJob
        {
            private static DynamicORM orm = new DynamicORM();


            private NoReturnSqlStatement query;
            public RunUpdateAsync(NoReturnSqlStatement query)
            {
                this.query = query;
                id = "Update Query " + Guid.NewGuid().ToString();
            }

            private string id;
            public string Id
            {
                get
                {
                    return id;
                }
            }

            public void Run()
            {
                orm.RunUpdateQuery(query);
            }
        }
        /// <summary>
        /// Queues the statement on the ORM storage queue, due at once; the caller never sees the
        /// row count or any error.
        /// </summary>
        public void RunUpdateQueryAsync(NoReturnSqlStatement query)
        {
            ThreadJobService.AddToQueue(DateTime.Now, new RunUpdateAsync(query), JobQueueName);
        }
        /// <summary>
        /// Executes the statement on the write connection within a nested ReadCommitted transaction
        /// and returns what Execute reports, which the leasing methods treat as the affected-row
        /// count.
        /// </summary>
        public long RunUpdateQuery(NoReturnSqlStatement query)
        {
            // A unit-test override, if registered for this statement, replaces the database call
            // entirely; it is consulted before the null check.
            RunUpdateQueryDelegate unitTestOverride = UnitTestController.GetUpdateQueryDelegate(query);
            if (unitTestOverride != null)
            {
                return unitTestOverride.Invoke(query);
            }

            if (query is null)
            {
                throw new ArgumentNullException("query");
            }

            var myCon = StartTransaction(IsolationLevel.ReadCommitted, "RunUpdateQuery");
            try
            {
                var retVal = query.Execute(myCon.WriteConnection, myCon.Transaction);

                Commit("RunUpdateQuery");
                return retVal;
            }
            catch (Exception e)
            {
                string message = ("Error running update query: " + e.Message + ".  Enable debug logging for full query.");
                if (LogConstants.ORM.IsDebugEnabled)
                {
                    LogConstants.ORM.Debug(query.GetSql());
                }
                LoggedException le = new LoggedException(message, e);
                if (currentConnection.Value != null)
                {
                    Rollback("RunUpdateQuery");
                }
                throw le;
            }
        }

        #endregion

        #region storing

        /// <summary>
        /// Saves each entity through the full single-entity Store inside one enclosing transaction,
        /// so the database changes are all committed together or all rolled back. Each inner Store
        /// commits only its own nested level.
        /// </summary>
        public void Store(IORMEntity[] objects)
        {
            StartTransaction(IsolationLevel.ReadCommitted, "Store[]");
            try
            {
                foreach (IORMEntity o in objects)
                {
                    Store(o);
                }
                Commit("Store[]");
            }
            catch (Exception e)
            {
                // A null array makes the foreach throw inside the try, so it too surfaces as this
                // wrapped exception after a rollback.
                LoggedException le = new LoggedException("could not save objects", e);
                if (currentConnection.Value != null)
                {
                    Rollback("Store[]");
                }
                throw le;
            }
        }
        /// <summary>
        /// Background job that saves one entity with the given options; all store jobs share one
        /// static DynamicORM instance.
        /// </summary>
        class StoreAsyncJob: IThreadJob
        {
            private static DynamicORM orm = new DynamicORM();
            private IORMEntity o;
            private bool storeRelationships;
            private bool processBeforeAndAfterSaveMethods;
            private string[] onlyUpdateFields;

            public StoreAsyncJob(IORMEntity o, bool storeRelationships, bool processBeforeAndAfterSaveMethods, string[] onlyUpdateFields)
            {
                this.o = o;
                this.storeRelationships = storeRelationships;
                this.processBeforeAndAfterSaveMethods = processBeforeAndAfterSaveMethods;
                this.onlyUpdateFields = onlyUpdateFields;
                // GetPrimaryKeyValue(true) is the call used elsewhere to give a new entity its
                // key, so a new entity gets its key here at queue time, before the save runs.
                id = "Store " + o.GetType().Name + " - " + o.GetPrimaryKeyValue(true);
            }

            private string id;
            public string Id
            {
                get
                {
                    return id;
                }
            }

            public void Run()
            {
                orm.Store(o, storeRelationships, processBeforeAndAfterSaveMethods, onlyUpdateFields);
            }
        }
        /// <summary>
        /// Queues the save on the ORM storage queue, due at once; hooks, errors and cache updates
        /// all happen later on the job thread.
        /// </summary>
        public void StoreAsync(IORMEntity o, bool storeRelationships, bool processBeforeAndAfterSaveMethods, params string[] onlyUpdateFields)
        {
            ThreadJobService.AddToQueue(DateTime.Now, new StoreAsyncJob(o, storeRelationships, processBeforeAndAfterSaveMethods, onlyUpdateFields), JobQueueName);
        }

        /// <summary>
        /// Saves an entity and, optionally, its relationship graph. BuildSaveStatement first
        /// collects all statements, written entities and orphaned entities. The statements run in
        /// one nested transaction, and after commit the code runs AfterSave, updates folder caches,
        /// deletes orphans and refreshes caches. A cached instance of the same key that is a
        /// different object is updated in place or refetched. onlyUpdateFields limits the written
        /// columns of the root and related entities alike.
        /// </summary>
        public void Store(IORMEntity o, bool storeRelationships, bool processBeforeAndAfterSaveMethods, params string[] onlyUpdateFields)
        {
            ModifyDelegate delegateUnitTest = UnitTestController.GetORMModifyDelegateByType(o.GetType());
            // A registered unit-test delegate that returns 0 takes the place of the save
            // completely.
            if (delegateUnitTest != null && delegateUnitTest.Invoke(o, UnitTestChangeType.Save) == 0)
            {
                return;
            }

            if (o is null)
            {
                throw new ArgumentNullException("o");
            }

            Type T = o.GetType();

            // The entity attribute is checked before the interface test, so a type lacking the
            // attribute reports the missing attribute.
            if (ORMEntityAttribute.Of(T) == null)
            {
                throw new MissingORMEntityAttributeException(string.Format("type {0} does not have ORMEntityAttribute", T));
            }

            if (!typeof(IORMEntity).IsAssignableFrom(T))
            {
                throw new NotORMTypeException(string.Format("type {0} is not a relational mapping type", T));
            }

            // Filled by BuildSaveStatement: statements to run, keys already visited (which stops
            // cycles), every entity that will be written, and orphans to delete after the commit.
            List<NoReturnSqlStatement> statements = new List<NoReturnSqlStatement>();
            List<string> savedObjects = new List<string>();
            List<IORMEntity> entitiesBeingSaved = new List<IORMEntity>();
            List<IORMEntity> entitiesToDelete = new List<IORMEntity>();
            BuildSaveStatement(o, ref statements, ref savedObjects, entitiesBeingSaved, storeRelationships, processBeforeAndAfterSaveMethods, entitiesToDelete, onlyUpdateFields);

            var refreshQueue = new List<Tuple<IORMEntity, IORMEntity>>();
            var entitiesToWriteToCache = new List<IORMEntity>();

            // Splits written entities into those whose cache slot can simply be overwritten and
            // those whose key already maps to a different cached instance. Other code may hold
            // references to that instance, so it must be updated or refetched rather than
            // replaced.
            foreach (var entity in entitiesBeingSaved)
            {
                // Asking with true yields a key even for a brand-new entity, so the cache
                // comparison uses the key the entity will be saved under.
                var key = entity.GetPrimaryKeyValue(true);
                var current = this.GetFromCache(entity.GetType(), key, false, false);

                if (current != null && current != entity)
                {
                    refreshQueue.Add(new Tuple<IORMEntity, IORMEntity>(entity, current));

                    // Edit copies are an expected way to save, so only a duplicate-filtered debug
                    // message is written for them.
                    if (entity.IsEditCopy())
                    {
                        log.LogDebugFilteredForDuplicates(entity, "You are saving an edit copy of an object.  ");
                    }
                    else
                    {
                        log.Debug("You are saving a copy of any object that exists in cache.  This can often cause issues.  The ORM will attempt to refetch this object.  This situation often occurs when ORM entities are used in service methods.  ");
                        log.Debug("Type/ID: {0}   {1}", entity.GetType().Name, key);
                    }
                }
                else
                {
                    entitiesToWriteToCache.Add(entity);
                }
            }

            // The transaction opens only after statement building, so fetches made while walking
            // the graph (such as orphan lookups) run in their own transactions.
            var myCon = StartTransaction(IsolationLevel.ReadCommitted, "Store");
            IDbConnection con = myCon.WriteConnection;
            IDbTransaction tran = myCon.Transaction;

            try
            {
                // Statements are sorted before running; BuildSaveStatement gives upserts ordinals
                // from the list count, junction deletes and merges 50000 plus the count, and
                // foreign-key updates 100000 plus the count.
                statements.Sort();
                foreach (NoReturnSqlStatement statement in statements)
                {

                    log.Debug("statement = {0}", statement.GetSql());
                    statement.Execute(con, tran);
                }

                // Registering each written entity in UpdatedObjects lets a rollback of this or an
                // enclosing transaction evict it from every cache.
                foreach (var entity in entitiesBeingSaved)
                {
                    string key = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity, false);
                    myCon.UpdatedObjects[key] = entity;
                }

                // If an outer transaction is open this commit only closes the nested level, yet
                // the post-save steps below still run before the outer transaction finishes.
                Commit("Store");
            }
            catch (Exception e)
            {
                LoggedException le = new LoggedException("could not save object " + o, e);
                if (currentConnection.Value != null)
                {
                    Rollback("Store");
                }
                throw le;
            }

            // AfterSave runs after the commit, so an exception from a hook cannot undo the saved
            // rows.
            if (processBeforeAndAfterSaveMethods)
            {
                foreach (IORMEntity savedObject in entitiesBeingSaved)
                {
                    savedObject.AfterSave();
                }
            }

            // Folder-based entities also live in their folder's cached item list, which is
            // refreshed here with the saved instance.
            foreach(IORMEntity e in entitiesBeingSaved)
            {
                if (e is AbstractFolderEntity)
                {
                    Folder folder = (e as AbstractFolderEntity).GetFolder();
                    if (folder != null)
                    {
                        folder.UpdateCacheItem((e as AbstractFolderEntity), false);
                    }
                }
            }

            // Orphans found while walking the graph are deleted only after the owner's save
            // committed, each through the normal Delete path and its own nested transaction.
            foreach (IORMEntity deleteMe in entitiesToDelete)
            {
                Delete(deleteMe);
            }

            // Entities with no conflicting cached instance are written straight into all caches;
            // an edit copy's flag is cleared first, so the object placed in the cache is not
            // itself marked as a copy.
            foreach (var entity in entitiesToWriteToCache)
            {
                if (entity.IsEditCopy())
                {
                    entity.ClearEditCopy();
                }

                EntityCacheHelper.UpdateAllCaches(entity.GetType(), entity.GetPrimaryKeyValue(true), UpdateType.Update, entity, null);
            }



            // Item1 is the saved entity and Item2 the different instance already cached under its
            // key. A logically deleted entity is removed from the caches. An edit copy's values
            // are copied onto the cached instance, and any other copy causes the cached instance
            // to be reloaded from the database.
            foreach (var toRefetch in refreshQueue)
            {
                try
                {
                    if (toRefetch.Item1 is ILogicalDeleteEntity && ((toRefetch.Item1 as ILogicalDeleteEntity).Deleted || (entitiesBeingSaved.FirstOrDefault(e => e.GetPrimaryKeyValue(false) == toRefetch.Item1.GetPrimaryKeyValue(false)) as ILogicalDeleteEntity).Deleted))
                    {
                        EntityCacheHelper.UpdateAllCaches(toRefetch.Item1.GetType(), toRefetch.Item1.GetPrimaryKeyValue(false), UpdateType.Delete, toRefetch.Item1);
                    }
                    else if (toRefetch.Item1.IsEditCopy())
                    {
                        // Copies every writable mapped field or writable-value member from the
                        // saved copy onto the cached instance, so code holding the cached
                        // reference sees the saved values.
                        foreach (var accessor in DataUtilities.GetDataMemberAccessorsForClass(toRefetch.Item1.GetType(), true, false, false))
                        {
                            if (accessor.CanWrite)
                            {
                                if (!accessor.IsProperty || accessor.GetCustomAttribute<ORMFieldAttribute>(true) != null || accessor.GetCustomAttribute<WritableValueAttribute>(true) != null)
                                {
                                    // The edit-copy flag and relationship objects are left alone,
                                    // so the cached instance keeps its own relationship state.
                                    if (accessor.Name == nameof(BaseORMEntity.isEditCopy))
                                    {
                                        // We don't want to overwrite this on the cached object
                                        continue;
                                    }

                                    var value = accessor.GetValue(toRefetch.Item1);

                                    if (value is IORMBaseRelationship)
                                    {
                                        // We don't want to overwrite this on the cached object
                                        continue;
                                    }

                                    accessor.SetValue(toRefetch.Item2, value);
                                }
                            }
                        }

                        EntityCacheHelper.UpdateAllCaches(toRefetch.Item2.GetType(), toRefetch.Item2.GetPrimaryKeyValue(true), UpdateType.Update, toRefetch.Item2);
                    }
                    else
                    {

                        // Refetch loads the committed row into the cached instance itself, keeping
                        // references to it valid.
                        Refetch(toRefetch.Item2, false, false);
                        EntityCacheHelper.UpdateAllCaches(toRefetch.Item2.GetType(), toRefetch.Item2.GetPrimaryKeyValue(false), UpdateType.Update, toRefetch.Item2);
                    }
                }
                catch (Exception)
                {
                    // Can't refetch, this is bad
                    throw;
                }
            }
        }

        /// <summary>
        /// Full save: relationships are stored and BeforeSave and AfterSave run.
        /// </summary>
        public void Store(IORMEntity o)
        {
            Store(o, true, true);
        }

        #endregion

        #region batch insert

        /// <summary>
        /// Takes the staging-table route when the first entity's type has a public staging type,
        /// otherwise bulk copy. Only the first element's type is inspected, and null or empty input
        /// does nothing. The staging route is called with updateExisted true, so rows whose key
        /// already exists are updated.
        /// </summary>
        public void BatchInsert(IORMEntity[] values, bool fireTriggers = true)
        {
            if (ArrayUtilities.IsEmpty(values))
            {
                return;
            }

            var valueType = values[0].GetType();
            var stagingType = this.GetStagingType(valueType);

            if (stagingType == null)
            {
                this.BatchInsertByBulkCopy(values, fireTriggers);
            }
            else
            {
                this.BatchInsertUsingStaging(values, valueType, stagingType, true);
            }
        }

        /// <summary>
        /// Inserts new entities in one driver bulk copy. When the driver has no bulk-copy support
        /// or refuses this table and options, it falls back to Store on the whole array, which runs
        /// the full save per entity in one transaction. BeforeSave runs before the copy and
        /// AfterSave after it, but no cache is updated here.
        /// </summary>
        protected void BatchInsertByBulkCopy(IORMEntity[] values, bool fireTriggers = true)
        {
            if (values.FirstOrDefault() != null)
            {
                // Only the first element's type is checked against the database before copying.
                CheckType(values.FirstOrDefault().GetType(), true);
            }


            // Any entity that is not new rejects the whole batch before anything is written.
            if (values.Where(v => !v.IsNew()).Count() > 0)
            {
                throw new LoggedException("You cannot batch insert items that are not new.  Save the entity instead");
            }

            if (!(DatabaseDriver is IBulkCopy bulkCopyDriver))
            {
                this.Store(values);
                return;
            }

            var sourceTable = new ORMEntityArrayReaderForBulkCopy(values);
            var options = BulkCopyOptions.Default;
            // Triggers fire only when the caller asks; the staging route turns them off for its
            // staging rows.
            options.FireTriggers = fireTriggers;

            if (!bulkCopyDriver.CanApplyBulkCopy(DynamicORM.ConnectionString, sourceTable.GetTableName(), options))
            {
                this.Store(values);
                return;
            }

            foreach (var value in values)
            {
                value.BeforeSave();
            }

            // Generations are bumped once per runtime type in the batch before the rows are
            // written.
            foreach (var sameTypeValues in values.GroupBy(t => t.GetType()))
            {
                UpdateGeneration(sameTypeValues.Key);
            }

            (DatabaseDriver as IBulkCopy).BulkCopy(DynamicORM.ConnectionString, sourceTable.GetTableName(), sourceTable.GetSourceTable(), options);

            foreach (var value in values)
            {
                // Turning off the after-save checksum for base entities happens before AfterSave
                // runs for them.
                if(value is BaseORMEntity b)
                {
                    b.runCheckSumAfterSave = false;
                }

                value.AfterSave();
            }
        }

        /// <summary>
        /// Inserts at once every pending auto-batch list, one batch per type; a job already
        /// scheduled for that type later finds nothing to remove and does nothing.
        /// </summary>
        public void FlushAutoBatchQueue()
        {
            foreach (var type in itemsToStore.Keys.ToArray())
                if (itemsToStore.TryRemove(type, out var values))
                    new DynamicORM().BatchInsert(values.ToArray(), true);
        }

        /// <summary>
        /// Adds a new entity to its type's pending list; the first entity of a type also schedules
        /// a job that inserts the whole list after batchTime. Example: with a 5-second batch time,
        /// three entities of one type added at 0, 1 and 2 seconds are inserted together by the
        /// single job due at 5 seconds.
        /// </summary>
        public void AutoBatchInsert(IORMEntity value, TimeSpan batchTime)
        {
            if (!value.IsNew())
            {
                throw new LoggedException("You cannot batch insert items that are not new.  Save the entity instead.");
            }

            List<IORMEntity> list;

            if (itemsToStore.TryGetValue(value.GetType(), out list))
            {
                // Appends are locked on the list itself because several threads may add to the
                // same type's list.
                lock (list)
                {
                    list.Add(value);
                }
            }
            else
            {
                list = new List<IORMEntity>();
                list.Add(value);
                // If another thread created the type's list first, TryAdd fails and the call
                // retries, landing on that thread's list and leaving the job it scheduled to
                // insert this entity too.
                if (!itemsToStore.TryAdd(value.GetType(), list))
                {
                    AutoBatchInsert(value, batchTime);
                    return;
                }
                // The job Id is the type's full name plus a fixed suffix, so jobs for the same
                // type share one Id.
                ThreadJobService.AddToQueue(DateUtilities.Now().Add(batchTime), new AutoBatchInsertJob(value.GetType().FullName + "AutoBatchInsert", value.GetType()), JobQueueName);
            }
        }

        /// <summary>
        /// Scheduled job that takes the pending list for one type and batch-inserts it; a fresh
        /// DynamicORM is created for each run.
        /// </summary>
        class AutoBatchInsertJob : IThreadJob
        {
            public AutoBatchInsertJob(string id, Type type)
            {
                this.id = id;
                _type = type;
            }

            private readonly Type _type;
            private string id;
            public string Id
            {
                get { return this.id; }
            }
            public void Run()
            {
                if (itemsToStore.TryRemove(_type, out var values))
                    new DynamicORM().BatchInsert(values.ToArray(), true);
            }
        }

        /// <summary>
        /// Inserts or merges entities through a staging table inside one nested transaction. Keys
        /// are assigned and BeforeSave is run, then one staging object per entity is built and
        /// bulk-copied without triggers. A merge copies this batch's staging rows into the target
        /// table, the batch's staging rows are deleted and AfterSave runs. With updateExisted, rows
        /// whose key already exists get their non-key columns updated.
        /// </summary>
        public void BatchInsertUsingStaging(IORMEntity[] values, Type targetType, Type stagingType, bool updateExisted = false)
        {
            if (ArrayUtilities.IsEmpty(values))
            {
                return;
            }

            var transaction = this.StartTransaction(IsolationLevel.ReadCommitted, "BatchInsertUsingStaging");

            try
            {
                // Collects every mapped field of the target type: its column names, the accessors
                // used to read values, and the key column (left empty if no primary-key attribute
                // is found).
                var dataAccessors = DataUtilities.GetDataMemberAccessorsForClass(targetType, true, false);

                var idField = "";
                var fieldNames = new List<string>();
                var properties = new List<DataMemberAccessor>();
                foreach (var prop in dataAccessors)
                {
                    var field = ORMFieldAttribute.Of(prop);
                    if (field != null)
                    {
                        var name = field.GetFieldName(prop);
                        fieldNames.Add(name);
                        properties.Add(prop);
                        if (field is ORMPrimaryKeyFieldAttribute)
                        {
                            idField = name;
                        }
                    }

                }

                foreach (var value in values)
                {
                    // A new entity gets its key here, so the staging row carries it and the
                    // caller's entity holds the key its row is merged under.
                    value.GetPrimaryKeyValue(true);
                    value.BeforeSave();
                }

                // Generations are bumped per runtime type before any row is written.
                foreach (var sameTypeValues in values.GroupBy(t => t.GetType()))
                {
                    DynamicORM.UpdateGeneration(sameTypeValues.Key);
                }

                var stagingItems = new List<IORMEntity>();

                // Staging members are matched to target members by member name, not by column
                // name; target fields with no same-named staging member are left out of the
                // staging row.
                var typeProps = DataUtilities.GetDataMemberAccessorsForClass(stagingType, true);

                // A Guid shared by every staging row of this call keeps its rows apart from
                // concurrent batches that use the same staging table; the merge and the cleanup
                // delete both filter on it.
                var uniqueId = Guid.NewGuid().ToString();
                foreach (var value in values)
                { 
                    var stagingItem = Activator.CreateInstance(stagingType);

                    foreach (var prop in properties)
                    {
                        var stagingProp = typeProps.FirstOrDefault(f => f.Name == prop.Name);
                        if (stagingProp != null)
                        {
                            stagingProp.SetValue(stagingItem, prop.GetValue(value));
                        }
                    }

                    // Staging types must declare a public StagingBatchUniqueId property; it is set
                    // by reflection on each staging object.
                    stagingType.GetProperty("StagingBatchUniqueId").SetValue(stagingItem, uniqueId);
                    stagingItems.Add((IORMEntity)stagingItem);
                }

                // Staging rows carry all their values, so the staging copy goes through the
                // bulk-copy path with triggers off.
                this.BatchInsertByBulkCopy(stagingItems.ToArray(), false);


                var fieldSetValues = new List<FieldSetValue>();

                var tableName = ORMEntityAttribute.Of(targetType).GetTableName(targetType);
                var stagingTableName = ORMEntityAttribute.Of(stagingType).GetTableName(stagingType);
                var updateFieldSetValues = new List<FieldSetValue>();
                // Insert values take every column from the staging row; update values leave out
                // the key column, since the key is what the merge matches on.
                foreach (var field in fieldNames)
                {
                    fieldSetValues.Add(new FieldSetExpression(field, DatabaseDriver.GetSafeFieldName(stagingTableName, field)));
                    if (field != idField)
                    {
                        updateFieldSetValues.Add(new FieldSetExpression(field, DatabaseDriver.GetSafeFieldName(stagingTableName, field)));
                    }

                }

                // The merge matches target and staging rows on the key column within this batch's
                // staging rows. Unmatched staging rows of the batch are inserted, and matched ones
                // are updated only when updateExisted is true; otherwise the matched clause is
                // null.
                var mergeStatement = new SQLBaseMergeStatemenet()
                {
                    TargetTable = tableName,
                    SourceTable = new SQLBaseMergeStatemenet.SourceTableDefinition()
                    {
                        TableName = stagingTableName
                    },
                    MergeSearchCondition = new AndWhereSet(
                        new FieldToFieldWhereCondition(DatabaseDriver.GetSafeFieldName(tableName, idField), DatabaseDriver.GetSafeFieldName(stagingTableName, idField), QueryMatchType.Equals),
                        new FieldWhereCondition("staging_batch_unique_id", QueryMatchType.Equals, uniqueId)
                    ),
                    NotMatchedByTargetSearchCondition = new AndWhereSet(new FieldWhereCondition("staging_batch_unique_id", QueryMatchType.Equals, uniqueId)),
                    MergeNotMatchedByTarger = new SQLBaseMergeStatemenet.MergeNotMatched()
                    {
                        Values = fieldSetValues.ToArray()
                    },
                    MergeMatchedClause = !updateExisted ? null : new SQLBaseMergeStatemenet.MergeMatched()
                    {
                        Type = MergeMatchedType.Update,
                        Values = updateFieldSetValues.ToArray(),
                    },
                    MergeOption = SQLBaseMergeStatemenet.OptionJoin.Merge
                };

                mergeStatement.Execute(transaction.WriteConnection, transaction.Transaction);

                var deleteStatement = new DeleteStatement()
                {
                    TableName = stagingTableName
                };

                deleteStatement.WhereSets.Add(new AndWhereSet(new FieldWhereCondition("staging_batch_unique_id", QueryMatchType.Equals, uniqueId)));
                // Cleanup runs through RunUpdateQuery, which nests inside this method's
                // transaction, so a failure rolls back the merge as well.
                RunUpdateQuery(deleteStatement);

                foreach (var value in values)
                {
                    value.AfterSave();
                }

                this.Commit("BatchInsertUsingStaging");
            }
            catch (Exception error)
            {
                LoggedException l = new LoggedException("Error running Batch Insert " + error.Message, error);
                if (currentConnection.Value != null)
                {
                    Rollback("BatchInsertUsingStaging");
                }

                throw l;
            }
        }

        /// <summary>
        /// Returns the first type from FindAllPublicTypes on the target type that implements
        /// IStagingORMEntity, or null when none does.
        /// </summary>
        private Type GetStagingType(Type targetType)
        {
            return targetType.FindAllPublicTypes().FirstOrDefault(t => typeof(IStagingORMEntity).IsAssignableFrom(t));
        }

        #endregion



        #region retreval

        /// <summary>
        /// Looks in the alternative-key cache under keyName first; on a miss it queries the
        /// database on ormFieldName, skipping the primary-key cache shortcut, and returns the first
        /// match or null.
        /// </summary>
        public IORMEntity FetchByAlternativeKey(Type t, string keyName, string keyValue, string ormFieldName)
        {
            IORMEntity ret = EntityCacheHelper.GetByAlternativeKey(t, keyName, keyValue);
            if (ret != null)
            {
                return ret;
            }

            IORMEntity[] retVals = Fetch(t, new WhereCondition[] { new FieldWhereCondition(ormFieldName, keyValue) }, false, false, false);

            if (retVals == null)
            {
                return null;
            }

            return retVals.FirstOrDefault();
        }

        /// <summary>
        /// Fetches every row of the type, leaving out logically deleted rows unless includeDeleted
        /// is set.
        /// </summary>
        public IORMEntity[] Fetch(Type T, bool includeDeleted = false, bool runChecksum = false)
        {
            if (T is null)
            {
                throw new ArgumentNullException("T");
            }

            // Requesting RowBuildData first makes sure the type has been checked (and its table
            // created or updated) before the select runs; the returned value is not otherwise used
            // here.
            DynamicORM.RowBuildData unusedBuildData = RowBuildData.GetForType(this, T);

            ORMEntityAttribute attrib = ORMEntityAttribute.Of(T);
            if (attrib == null)
            {
                throw new MissingORMEntityAttributeException(string.Format("type {0} does not have ORMEntityAttribute", T));
            }

            string table = DatabaseDriver.GetSafeTableName(attrib.GetTableName(T));
            string id = DatabaseDriver.GetSafeFieldName(attrib.GetKeyName(T));

            var selectStatement = GetSelectStatement(T, includeDeleted);

            IORMEntity[] retVal = BuildObjectsFromSelectStatement(T, selectStatement, includeDeleted, runChecksum) ?? Array.Empty<IORMEntity>();
            // AfterRead fires here only for entities this thread just instantiated, not for
            // instances returned from a cache.
            ProcessAfterRead(retVal);

            return retVal;
        }

        /// <summary>
        /// Runs AfterRead once for each entity in the result that BuildObjectFromRow instantiated
        /// on this thread, then forgets it. Example: if one row came from the cache and another was
        /// built new, only the new entity's AfterRead runs. The thread set is dropped when it
        /// becomes empty.
        /// </summary>
        private static void ProcessAfterRead(IORMEntity[] result)
        {
            var builtOnThread = justBuilt.Value;
            if (builtOnThread is null)
            {
                return;
            }

            foreach (IORMEntity entity in result)
            {
                // The key is the type's full name followed by the primary key with no separator,
                // matching how BuildObjectFromRow records it.
                var key = (entity.GetType().FullName + entity.GetPrimaryKeyValue(false));

                if (builtOnThread.Contains(key))
                {
                    entity.AfterRead();
                    builtOnThread.Remove(key);
                }
            }

            if (builtOnThread.Count == 0)
            {
                justBuilt.Value = null;
            }
        }

        /// <summary>
        /// Returns a snapshot of new entities saved on this thread, or null if none has been saved
        /// since the thread started or the list was created.
        /// </summary>
        public IORMEntity[] GetCreatedOnThread()
        {
            if (createdOnThread.Value != null)
            {
                return createdOnThread.Value.ToArray();
            }

            return null;
        }

        /// <summary>
        /// Reloads an entity's current row into the same instance, so existing references see fresh
        /// values. It throws when the row is gone, which includes a logically deleted row unless
        /// includeDeleted is set, and always runs AfterRead afterwards.
        /// </summary>
        public IORMEntity Refetch(IORMEntity entity, bool includeDeleted = false, bool runChecksum = false)
        {
            if (entity is null)
            {
                throw new LoggedException("cannot refetch entity that is null");
            }

            Type T = entity.GetType();
            if (T is null)
            {
                throw new ArgumentNullException("T");
            }

            DynamicORM.RowBuildData unusedBuildData = RowBuildData.GetForType(this, T);

            if (ORMEntityAttribute.Of(T) == null)
            {
                throw new MissingORMEntityAttributeException(string.Format("type {0} does not have ORMEntityAttribute", T));
            }

            var id = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity, true);

            var selectStatement = BuildSingleIdPKStatement(T, id, includeDeleted, runChecksum);
            // RunQuery is used instead of the object builder, so the row is read straight from the
            // database and not from any cache.
            DataSet ds = RunQuery(selectStatement);

            if (ds.Tables.Count == 0 || ds.Tables[0].Rows.Count == 0)
            {
                throw new LoggedException("Could not find the data in database for the object on refresh");
            }

            // Passing the entity as the shell makes BuildObjectFromRow overwrite its fields in
            // place, skipping the cache and connection-object lookups; a fresh connection-object
            // dictionary keeps this reload separate from the transaction's shared one.
            BuildObjectFromRow(entity.GetType(), ds.Tables[0].Rows[0], new SyncDictionary<string, object>(), RowBuildData.GetForType(this, entity.GetType()), entity, runChecksum ,  false);
            entity.AfterRead();
            return entity;
        }

        /// <summary>
        /// Runs a statement that modifies rows and returns them, building a fresh object for each
        /// returned row; GetLeasedEntities uses it to claim rows and load them in one round trip.
        /// </summary>
        public IORMEntity[] UpdateAndRefetch(Type T, ReturnSetSQLStatement statement, bool includeDeleted = false, bool runChecksum = false,  bool avoidCache = false)
        {
            if (T is null)
            {
                throw new ArgumentNullException("T");
            }

            DynamicORM.RowBuildData unusedBuildData = RowBuildData.GetForType(this, T);

            IORMEntity[] retVal = BuildObjectsFromUpdateStatement(T, statement, includeDeleted, runChecksum, avoidCache) ?? Array.Empty<IORMEntity>();
            ProcessAfterRead(retVal);
            return retVal;
        }

        /// <summary>
        /// Fetches at most count rows of the type by setting the statement's maximum result size;
        /// no ordering is applied.
        /// </summary>
        public IORMEntity[] Fetch(Type T, int count, bool includeDeleted = false, bool runChecksum = false)
        {
            if (T is null)
            {
                throw new ArgumentNullException("T");
            }

            DynamicORM.RowBuildData unusedBuildData = RowBuildData.GetForType(this, T);

            log.Debug("Fetching first {1} entities of type {0}", T, count);

            if (ORMEntityAttribute.Of(T) == null)
            {
                throw new MissingORMEntityAttributeException(string.Format("type {0} does not have ORMEntityAttribute", T));
            }

            var selectStatement = GetSelectStatement(T, includeDeleted);
            selectStatement.MaxResultSetSize = count;

            IORMEntity[] retVal = BuildObjectsFromSelectStatement(T, selectStatement, includeDeleted, runChecksum) ?? Array.Empty<IORMEntity>();
            ProcessAfterRead(retVal);
            return retVal;
        }

        /// <summary>
        /// Fetches at most count rows ordered by the given field in the given direction; the field
        /// name goes into the ORDER BY as given.
        /// </summary>
        public IORMEntity[] Fetch(Type T, int count, string field, ORMResultOrder order, bool includeDeleted = false, bool runChecksum = false)
        {
            if (T is null)
            {
                throw new ArgumentNullException("T");
            }

            DynamicORM.RowBuildData unusedBuildData = RowBuildData.GetForType(this, T);

            if (field is null)
            {
                throw new ArgumentNullException("field");
            }

            log.Debug("Fetching first {1} entities of type {0} order by field {2} order type {3}", T, count, field, order);

            var selectStatement = GetSelectStatement(T, includeDeleted);
            selectStatement.OrderBy.Add(new ORMOrderBy(field, order));
            selectStatement.MaxResultSetSize = count;

            IORMEntity[] retVal = BuildObjectsFromSelectStatement(T, selectStatement, includeDeleted, runChecksum) ?? Array.Empty<IORMEntity>();
            ProcessAfterRead(retVal);
            return retVal;
        }

        /// <summary>
        /// Makes equality conditions on fields the type declares as key-converter fields use
        /// KeyFieldConverter, so their values are compared the same way as stored keys. The
        /// caller's condition objects are changed in place.
        /// </summary>
        private void ProcessWhereConditionsForKeyFields(Type t, WhereCondition[] whereConditions)
        {
            if (whereConditions == null || whereConditions.Length == 0)
            {
                return;
            }
            foreach (WhereCondition wc in whereConditions)
            {
                List<string> keyConvertFields = null;
                if (wc is FieldWhereCondition && ((FieldWhereCondition)wc).ConditionMatchType == QueryMatchType.Equals)
                {
                    if (keyConvertFields == null)
                    {
                        keyConvertFields = ORMEntityAttribute.GetKeyConverterFieldNames(t);
                    }

                    if (keyConvertFields.Contains(((FieldWhereCondition)wc).FieldName))
                    {
                        ((FieldWhereCondition)wc).FieldConverter = new KeyFieldConverter();
                    }
                }
            }
        }

        /// <summary>
        /// Uses the defaults: no deleted rows, no checksum, cache shortcut allowed.
        /// </summary>
        public IORMEntity[] Fetch(Type T, params WhereCondition[] whereConditions)
        {
            return Fetch(T, whereConditions, false, false, false);
        }

        /// <summary>
        /// Before querying, two single-equality shortcuts are tried unless skipCacheCheck is set. A
        /// folder-id condition on a folder entity type is answered from Folder's own entity list
        /// without the database, and a primary-key condition goes through Fetch by id, which checks
        /// the cache first. Any other conditions are ANDed into the select.
        /// </summary>
        public IORMEntity[] Fetch(Type T, WhereCondition[] whereConditions, bool includeDeleted = false, bool runChecksum = false, bool skipCacheCheck = false)
        {
            if (T is null)
            {
                throw new ArgumentNullException("T");
            }
            if (!skipCacheCheck)
            {
                if (whereConditions != null && whereConditions.Length == 1 && whereConditions.First() is FieldWhereCondition
                    && ((FieldWhereCondition)whereConditions.First()).ConditionMatchType == QueryMatchType.Equals)
                {
                    // check to see if the fetching criteria is to fetch the primary key.
                    // in that case, we can check the cache to see if the object we are trying to fetch is in the cache.
                    // If it is, skip the database roundtrip
                    string fieldName = ((FieldWhereCondition)whereConditions.First()).FieldName;
                    // The folder shortcut returns whatever the folder list holds, so
                    // includeDeleted and runChecksum play no part when it applies.
                    if (fieldName == "entity_folder_id" && typeof(AbstractFolderEntity).IsAssignableFrom(T))
                    {
                        string folderId = ((FieldWhereCondition) whereConditions.First()).Value?.ToString();
                        if (folderId != null)
                        {
                            var arr = new ArrayList();
                            var folders = Folder.GetEntitiesInFolderOfType(folderId, T);
                            if(folders !=null) arr.AddRange(folders);
                            // ArrayList.ToArray(T) builds an array whose runtime element type is
                            // T, which can be cast to IORMEntity[] because arrays of reference
                            // types are covariant.
                            return (IORMEntity[])arr.ToArray(T);
                        }

                    }

                    var attrib = ORMEntityAttribute.Of(T);
                    if (attrib == null)
                    {
                        throw new MissingORMEntityAttributeException(string.Format("type {0} does not have ORMEntityAttribute", T));
                    }

                    var pkFieldName = DatabaseDriver.GetSafeFieldName(attrib.GetKeyName(T));

                    // The shortcut only applies when the condition's field name equals the
                    // driver's safe form of the key name. Example: a condition written with the
                    // bare key name while the driver quotes names skips the shortcut and queries
                    // normally.
                    if (fieldName == pkFieldName)
                    {
                        string val = ((FieldWhereCondition)whereConditions.First()).Value?.ToString();
                        if (val != null)
                        {
                            // Fetch by id may also query the database; if it returns null the code
                            // falls through to the general select.
                            IORMEntity cacheVal = this.Fetch(T, val, false, false);
                            if (cacheVal != null)
                            {
                                return (IORMEntity[])new ArrayList() { cacheVal }.ToArray(T);
                            }
                        }
                    }

                }

            }

            RowBuildData unusedBuildData = RowBuildData.GetForType(this, T);

            ProcessWhereConditionsForKeyFields(T, whereConditions);


            log.Debug("Fetching entities of type {0} by conditions", T);

            var selectStatement = GetSelectStatement(T, includeDeleted);
            if (whereConditions != null && whereConditions.Length > 0)
            {
                selectStatement.WhereSets.Add(new AndWhereSet(whereConditions));
            }

            IORMEntity[] retVal = BuildObjectsFromSelectStatement(T, selectStatement, includeDeleted, runChecksum) ?? Array.Empty<IORMEntity>();
            ProcessAfterRead(retVal);
            return retVal;
        }

        /// <summary>
        /// Fetches at most count rows matching all conditions; no cache shortcut is tried for this
        /// overload.
        /// </summary>
        public IORMEntity[] Fetch(Type T, WhereCondition[] whereConditions, int count, bool includeDeleted = false,
            bool runChecksum = false)
        {
            if (T is null)
            {
                throw new ArgumentNullException("T");
            }

            RowBuildData unusedBuildData = RowBuildData.GetForType(this, T);

            ProcessWhereConditionsForKeyFields(T, whereConditions);


            log.Debug("Fetching first {1} entities of type {0} by conditions", T, count);

            var selectStatement = GetSelectStatement(T, includeDeleted);

            if (whereConditions != null && whereConditions.Length > 0)
            {
                selectStatement.WhereSets.Add(new AndWhereSet(whereConditions));
            }

            selectStatement.MaxResultSetSize = count;

            IORMEntity[] retVal = BuildObjectsFromSelectStatement(T, selectStatement, includeDeleted, runChecksum);
            ProcessAfterRead(retVal);
            return retVal;
        }

        /// <summary>
        /// Fetches at most count rows matching all conditions, ordered by orderByField; the
        /// conditions are added to the statement without the null check the other overloads
        /// perform.
        /// </summary>
        public IORMEntity[] Fetch(Type T, WhereCondition[] whereConditions, int count, string orderByField, ORMResultOrder order, bool includeDeleted = false, bool runChecksum = false)
        {
            if (T is null)
            {
                throw new ArgumentNullException("T");
            }

            RowBuildData unusedBuildData = RowBuildData.GetForType(this, T);

            ProcessWhereConditionsForKeyFields(T, whereConditions);

            log.Debug("Fetching first {1} entities of type {0} order by {2} order type {3} ", T, count, orderByField, order);

            var selectStatement = GetSelectStatement(T, includeDeleted);
            selectStatement.WhereSets.Add(new AndWhereSet(whereConditions));
            selectStatement.OrderBy.Add(new ORMOrderBy(orderByField, order));
            selectStatement.MaxResultSetSize = count;

            IORMEntity[] retVal = BuildObjectsFromSelectStatement(T, selectStatement, includeDeleted, runChecksum);
            ProcessAfterRead(retVal);
            return retVal;
        }

        /// <summary>
        /// Returns the entity with the given key, or null. A unit-test override wins first, then
        /// the cache. An empty or null id returns null without a query, and otherwise a single-key
        /// select runs in a nested transaction.
        /// </summary>
        public IORMEntity Fetch(Type T, string id, bool includeDeleted = false, bool runChecksum = false)
        {

            FetchByIdDelegate unitTestOverride = UnitTestController.GetORMFetchByIdDelegateForCache(T);
            if (unitTestOverride != null)
            {
                return unitTestOverride.Invoke(id);
            }


            if (T is null)
            {
                throw new ArgumentNullException("T");
            }

            DynamicORM.RowBuildData unusedBuildData = RowBuildData.GetForType(this, T);

            // A cache hit skips the type check, the empty-id test and the database entirely.
            IORMEntity cacheVal = GetFromCache(T, id, false, false);
            if (cacheVal != null)
            {
                return cacheVal;
            }

            log.Debug("Fetching entity of type {0} with id {1}", T, id ?? "");

            if (string.IsNullOrEmpty(id))
            {
                return null;
            }
            
            var myCon = StartTransaction(IsolationLevel.Chaos, "Fetch(id)");
            try
            {
                var selectStatement = BuildSingleIdPKStatement(T, id, includeDeleted, runChecksum);
                IORMEntity[] ret = BuildObjectsFromSelectStatement(T, selectStatement, includeDeleted, runChecksum);
                ProcessAfterRead(ret);
                
                Commit("Fetch(id)");
                if (ret != null && ret.Length > 0)
                {
                    return ret[0];
                }

            }
            catch (Exception e)
            {
                LoggedException le = new LoggedException(string.Format("error fetching. Entity Type = {0}", T), e);
                if (currentConnection.Value != null)
                {
                    Rollback("Fetch(id)");
                }
                throw le;
            }

            return null;
        }

        /// <summary>
        /// Public entry that fetches by key list; it forwards to InternalFetch with secondary left
        /// false, so extension filtering stays on.
        /// </summary>
        public IORMEntity[] Fetch(Type t, string[] ids, bool includeDeleted = false, bool runChecksum = false)
        {            
            return InternalFetch(t, ids, includeDeleted, runChecksum);
        }

        /// <summary>
        /// Returns entities for the given keys, taking cached ones first and querying the rest with
        /// one key-list select. Cached entities come first in the result, then database rows in
        /// query order. Example: keys a, b, c with a cached queries only b and c and returns a
        /// followed by those rows. Keys with no row are simply missing from the result.
        /// </summary>
        internal IORMEntity[] InternalFetch(Type t, string[] ids, bool includeDeleted = false, bool runChecksum = false, bool secondary = false)
        {
            if (t is null)
            {
                throw new ArgumentNullException("t");
            }

            var idList = new List<string>(ids ?? Array.Empty<string>());

            DynamicORM.RowBuildData unusedBuildData = RowBuildData.GetForType(this, t);

            log.Debug("Fetching entities of type {0}", t);

            // A null or empty key list returns an empty array of the requested element type
            // without touching the database.
            if (ids == null || ids.Length == 0)
            {
                return (IORMEntity[])Array.CreateInstance(t, 0);
            }
            var fetchResult = new ArrayList();
            foreach (var id in ids)
            {
                IORMEntity cacheVal = GetFromCache(t, id, false, false);
                if (cacheVal != null)
                {
                    fetchResult.Add(cacheVal);
                    idList.Remove(id);
                }
            }

            // When every key came from the cache no transaction is opened at all.
            if (fetchResult.Count == ids.Length)
            {
                return (IORMEntity[])fetchResult.ToArray(t);
            }

            var myCon = StartTransaction(IsolationLevel.Chaos, "Fetch(ids)");

            try
            {
                if (idList.Count != 0)
                {
                    SimpleSelectStatement selectStatement = BuildMultiIDPKStatement(t, idList.ToArray(), includeDeleted, runChecksum);
                    // secondary is passed through so extension-data rows fetched on behalf of
                    // their entities skip the check that their owning entity still exists.
                    var queryResult = BuildObjectsFromSelectStatement(t, selectStatement, includeDeleted, runChecksum, false, secondary);
                    ProcessAfterRead(queryResult);
                    fetchResult.AddRange(queryResult);
                }
                Commit("Fetch(ids)");
                return (IORMEntity[])fetchResult.ToArray(t);

            }
            catch (Exception e)
            {
                LoggedException le = new LoggedException(string.Format("error fetching. Entity Type = {0}", t), e);
                if (currentConnection.Value != null)
                {
                    Rollback("Fetch(ids)");
                }
                throw le;
            }
        }

        /// <summary>
        /// Builds a select of the type's table with one equality on the safe key column, compared
        /// through KeyFieldConverter, plus the logical-delete filter unless includeDeleted.
        /// </summary>
        public SimpleSelectStatement BuildSingleIdPKStatement(Type forType, string id, bool includeDeleted = false, bool runChecksum = false)
        {
            if (forType == null)
            {
                throw new ArgumentNullException("forType");
            }

            ORMEntityAttribute attrib = ORMEntityAttribute.Of(forType);
            if (attrib == null)
            {
                throw new MissingORMEntityAttributeException(string.Format("type {0} does not have ORMEntityAttribute", forType));
            }

            var keyField = DatabaseDriver.GetSafeFieldName(attrib.GetKeyName(forType));

            var selectStatement = GetSelectStatement(forType, includeDeleted);
            var set = new AndWhereSet();
            set.WhereConditions.Add(new FieldWhereCondition(keyField, QueryMatchType.Equals, id) { FieldConverter = new KeyFieldConverter() });
            selectStatement.WhereSets.Add(set);

            return selectStatement;
        }

        /// <summary>
        /// Uses the single-key equality form for exactly one key and an IN list compared through
        /// KeyFieldConverter for more; ids must not be null, because its length is read first.
        /// </summary>
        private SimpleSelectStatement BuildMultiIDPKStatement(Type forType, string[] ids, bool includeDeleted = false, bool runChecksum = false)
        {
            if (forType == null)
            {
                throw new ArgumentNullException("forType");
            }

            if (ids.Length == 1)
                return BuildSingleIdPKStatement(forType,ids[0], includeDeleted, runChecksum);

            ORMEntityAttribute attrib = ORMEntityAttribute.Of(forType);
            if (attrib == null)
            {
                throw new MissingORMEntityAttributeException(string.Format("type {0} does not have ORMEntityAttribute", forType));
            }

            var keyField = DatabaseDriver.GetSafeFieldName(attrib.GetKeyName(forType));

            var selectStatement = GetSelectStatement(forType, includeDeleted);

            if(ids != null && ids.Length >0)
            {
                var set = new AndWhereSet();
                var keyInList = new FieldInListCondition(keyField);
                keyInList.FieldConverter = new KeyFieldConverter();
                foreach (var id in ids)
                    keyInList.Values.Add(id);

                set.WhereConditions.Add(keyInList);
                selectStatement.WhereSets.Add(set);
            }

            return selectStatement;
        }

        /// <summary>
        /// Runs a caller-built result statement and builds entities from its rows; no cache
        /// shortcut is tried first, but rows whose key is already cached come back as the cached
        /// instances.
        /// </summary>
        public IORMEntity[] Fetch(Type T, ReturnSetSQLStatement statement, bool includeDeleted = false, bool runChecksum = false)
        {
            if (T is null)
            {
                throw new ArgumentNullException("T");
            }

            DynamicORM.RowBuildData unusedBuildData = RowBuildData.GetForType(this, T);

            IORMEntity[] retVal = BuildObjectsFromSelectStatement(T, statement, includeDeleted, runChecksum) ?? Array.Empty<IORMEntity>();
            ProcessAfterRead(retVal);
            return retVal;
        }

        #endregion

        #region deleting

        /// <summary>
        /// Deletes logically when the type supports it, because forceHardDelete is false.
        /// </summary>
        public void Delete(Type T, string id)
        {
            Delete(T, id, false);
        }

        /// <summary>
        /// Nothing happens for an empty key or a key with no visible row; logically deleted rows
        /// are not found, so they are not hard-deleted through this overload.
        /// </summary>
        public void Delete(Type T, string id, bool forceHardDelete)
        {
            if (!string.IsNullOrEmpty(id))
            {
                IORMEntity o = Fetch(T, id, false, false);
                if (o != null)
                {
                    Delete(o, forceHardDelete);
                }
            }
        }

        /// <summary>
        /// Fetches the matching entities first and deletes each one inside one enclosing
        /// transaction, so a failure rolls back all of the hard deletes.
        /// </summary>
        public void Delete(Type T, ReturnSetSQLStatement statement, bool includeDeleted = false, bool runChecksum = false)
        {
            IORMEntity[] os = Fetch(T, statement, includeDeleted, runChecksum);
            if (os != null)
            {
                StartTransaction(IsolationLevel.ReadCommitted, "Delete(where)");
                try
                {
                    foreach (IORMEntity entity in os)
                    {
                        if (entity != null)
                        {
                            Delete(entity);
                        }
                    }
                    Commit("Delete(where)");
                }
                catch (Exception e)
                {
                    LoggedException le = new LoggedException("exception deleting objects", e);
                    if (currentConnection.Value != null)
                    {
                        Rollback("Delete(where)");
                    }
                    throw le;
                }
            }
        }

        /// <summary>
        /// Same as the statement-based delete but with ANDed conditions; a single key condition can
        /// be answered from the cache.
        /// </summary>
        public void Delete(Type T, params WhereCondition[] conditions)
        {
            IORMEntity[] os = Fetch(T, conditions, false, false);
            if (os != null)
            {
                StartTransaction(IsolationLevel.ReadCommitted, "Delete(where)");
                try
                {
                    foreach (IORMEntity entity in os)
                    {
                        if (entity != null)
                        {
                            Delete(entity);
                        }
                    }
                    Commit("Delete(where)");
                }
                catch (Exception e)
                {
                    LoggedException le = new LoggedException("exception deleting objects", e);
                    if (currentConnection.Value != null)
                    {
                        Rollback("Delete(where)");
                    }
                    throw le;
                }
            }
        }

        /// <summary>
        /// Logical delete when the entity supports it, hard delete otherwise.
        /// </summary>
        public void Delete(IORMEntity obj)
        {
            Delete(obj, false);
        }

        /// <summary>
        /// Deletes one entity and, for cascade-delete entities, the entities it names first. The
        /// entity's key is listed in entitiesBeingDeleted for the duration, so IsBeingDeleted
        /// reports it to hooks and cascades. Logical-delete entities are flagged and stored unless
        /// forceHardDelete; all others are hard-deleted with their relationship graph.
        /// </summary>
        public void Delete(IORMEntity obj, bool forceHardDelete)
        {
            if (obj == null)
            {
                return;
            }

            // A registered unit-test delegate returning 0 replaces the delete.
            ModifyDelegate delegateUnitTest = UnitTestController.GetORMModifyDelegateByType(obj.GetType());
            if (delegateUnitTest != null && delegateUnitTest.Invoke(obj, UnitTestChangeType.Delete) == 0)
            {
                return;
            }

            if (obj == null)
            {
                throw new LoggedException("Object is not an ORM Entity");
            }

            var key = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(obj, true);
            if (entitiesBeingDeleted.Value == null)
            {
                entitiesBeingDeleted.Value = new List<string>();
            }

            // The key is added even if already present; the finally block removes one occurrence,
            // so nested deletes of the same key each undo only their own entry.
            entitiesBeingDeleted.Value.Add(key);

            try
            {
                if (obj is ICascadeDeleteEntity entity)
                {
                    // Null entries from the cascade list are dropped before the batch delete.
                    IEnumerable<IORMEntity> entitiesToDelete = entity.GetEntitiesToDelete()?.SkipNulls();
                    if (entitiesToDelete != null && entitiesToDelete.Count() > 0)
                    {
                        this.BatchDelete(entitiesToDelete.ToArray());
                    }
                }

                // forceHardDelete makes even a logical-delete entity lose its row.
                if (!forceHardDelete && obj is ILogicalDeleteEntity logicalDelete)
                {
                    //then do logical delete
                    LogicalDelete(logicalDelete);
                    return;
                }

                //otherwise do regular delete
                HardDelete(obj);
            }
            finally
            {
                // If we were the ones who set this, then we need to clear it. Otherwise other parts of the
                // ORM will pick us out as deleting this particular item.
                if (entitiesBeingDeleted.Value.Contains(key))
                {
                    entitiesBeingDeleted.Value.Remove(key);
                }
            }
        }

        /// <summary>
        /// Deletes a set of entities in one nested transaction: logical-delete entities are flagged
        /// and stored one by one, the rest get hard-delete statements that are sorted and run
        /// together. On failure the transaction is rolled back and each entity already flagged is
        /// undeleted again, which stores it once more after the rollback.
        /// </summary>
        private void BatchDelete(IORMEntity[] entities)
        {
            if (entities == null)
            {
                throw new ArgumentNullException(nameof(entities));
            }

            var deletedLogicalEntities = new List<ILogicalDeleteEntity>();

            var methodName = nameof(BatchDelete);
            var transaction = this.StartTransaction(IsolationLevel.ReadCommitted, methodName);

            try
            {
                var hardDeleteStatements = new List<DeleteStatement>();
                List<IORMEntity> entitiesToDelete = new List<IORMEntity>();
                foreach (var entity in entities)
                {
                    ILogicalDeleteEntity logicalDeleteEntity = entity as ILogicalDeleteEntity;

                    if (logicalDeleteEntity != null)
                    {
                        // LogicalDelete stores through its own nested transaction, which here is
                        // inside this method's transaction.
                        this.LogicalDelete(logicalDeleteEntity);
                        deletedLogicalEntities.Add(logicalDeleteEntity);
                        continue;
                    }

                    this.BuildDeleteStatements(entity, ref hardDeleteStatements, entitiesToDelete);
                }

                // Statements for all hard-deleted entities are sorted together, so junction
                // deletes and child deletes from different entities are ordered as one set.
                hardDeleteStatements.Sort();

                foreach (var statement in hardDeleteStatements)
                {
                    statement.Execute(transaction.WriteConnection, transaction.Transaction);
                }

                // Cache eviction and AfterDelete hooks run before this method's commit.
                this.AfterHardDelete(entitiesToDelete.ToArray());

                Commit(methodName);
            }
            catch (Exception e)
            {
                LoggedException le = new LoggedException("Error running Batch Delete " + e.Message, e);
                if (currentConnection.Value != null)
                {
                    Rollback(methodName);
                }

                foreach(var deletedEntity in deletedLogicalEntities)
                {
                    this.Undelete(deletedEntity);
                }

                throw le;
            }
        }

        /// <summary>
        /// Marks the entity deleted now, by the root user's email when a user context exists. The
        /// same values go onto any cached header for the key, so existing references to that header
        /// see the deletion. Only the deletion columns (plus archive columns for archived entities)
        /// are stored, without relationships or save hooks. On failure the in-memory values are
        /// reset and the exception is rethrown.
        /// </summary>
        private void LogicalDelete(ILogicalDeleteEntity entity)
        {
            entity.Deleted = true;
            entity.DeletedOn = DateUtilities.Now();

            if(UserContextHolder.GetRootUserContext() != null)
            {
                Account currentAccount = UserContextHolder.GetRootUserContext().GetAccount();
                entity.DeletedBy = currentAccount.EmailAddress;
            }

            // We don't actually want to update the cache here, we want to keep the existing cached item and update the fields to match the deleted item.
            // This is important because there are often references to these cached items elsewhere in the system, and we need to make sure they are updated as well.
            EntityHeaderData headerData = this.GetFromCache(typeof(EntityHeaderData), ORMPrimaryKeyFieldAttribute.GetKeyOnObject(entity, true), false, false) as EntityHeaderData;

            if(headerData != null)
            {
                headerData.Deleted = true;
                headerData.DeletedOn = entity.DeletedOn;
                headerData.DeletedBy = entity.DeletedBy;
            }

            try
            {

                entity.BeforeDelete();

                // The type's generation is bumped before the store, which bumps it again while
                // building the statement.
                UpdateGeneration(entity.GetType());

                if (entity is IArchivedEntity)
                {
                    IArchivedEntity archived = (IArchivedEntity)entity;
                    archived.Archived = true;
                    // The archive date is the deletion time plus the type's configured archive
                    // days; for example, 30 archive days gives DeletedOn plus 30 days.
                    archived.ArchivedDate = entity.DeletedOn.AddDays(ArchiveSettingsUtility.GetArchiveDays(entity.GetType().FullName));
                    archived.ArchivedBy = entity.DeletedBy;

                    this.Store(entity, false, false, "deleted", "deleted_by", "deleted_on", "archived", "archived_date", "archived_by");
                }
                else
                {
                    this.Store(entity, false, false, "deleted", "deleted_by", "deleted_on");
                }
            }
            catch (Exception)
            {
                // The reset uses DateTime.MinValue and null rather than the values held before the
                // call.
                entity.Deleted = false;
                entity.DeletedOn = DateTime.MinValue;
                entity.DeletedBy = null;
                if (headerData != null)
                {
                    headerData.Deleted = false;
                    headerData.DeletedOn = DateTime.MinValue;
                    headerData.DeletedBy = null;
                }
                throw;
            }


            // AfterDelete and the folder cache refresh run only after the store succeeded.
            entity.AfterDelete();

            if (entity is AbstractFolderEntity)
            {
                Folder folder = (entity as AbstractFolderEntity).GetFolder();
                if (folder != null)
                {
                    folder.UpdateCacheItem((entity as AbstractFolderEntity), false);
                }
            }
        }

        /// <summary>
        /// Builds delete statements for each entity's graph before opening the transaction, runs
        /// them sorted in one nested transaction, and performs the after-delete cleanup only when
        /// that succeeds. BeforeDelete hooks and cache evictions already happen while statements
        /// are built, so they are not undone by a failed delete.
        /// </summary>
        private void HardDelete(params IORMEntity[] objects)
        {
            if (objects == null || objects.Length == 0)
            {
                return;
            }

            var statements = new List<DeleteStatement>();
            var entitiesToDelete = new List<IORMEntity>();
            foreach (IORMEntity currentObject in objects)
            {
                BuildDeleteStatements(currentObject, ref statements, entitiesToDelete);
            }

            statements.Sort();
            var myCon = StartTransaction(IsolationLevel.ReadCommitted, "Delete(entity)");
            try
            {

                foreach (DeleteStatement statement in statements)
                    statement.Execute(myCon.WriteConnection, myCon.Transaction);

                Commit("Delete(entity)");
            }
            catch (Exception e)
            {
                LoggedException le;
                // A single-entity failure names the entity in the message; several entities get a
                // generic one.
                if (objects.Length != 1)
                {
                    le = new LoggedException("exception deleting objects", e);
                }
                else
                {
                    le = new LoggedException("exception deleting object " + objects[0], e);
                }

                if (currentConnection.Value != null)
                {
                    Rollback("Delete(entity)");
                }

                throw le;
            }

            // Cleanup runs after commit, so hooks see the rows already gone.
            this.AfterHardDelete(entitiesToDelete.ToArray());
        }

        /// <summary>
        /// For each deleted entity: evicts its header entry, runs AfterDelete, drops it from the
        /// thread's created list and removes it from its folder's cached items.
        /// </summary>
        private void AfterHardDelete(IORMEntity[] entitiesToDelete)
        {
            foreach (IORMEntity obj in (entitiesToDelete ?? new IORMEntity[0]))
            {
                RemoveItemFromCache(typeof(EntityHeaderData), ORMPrimaryKeyFieldAttribute.GetKeyOnObject(obj, true));
                obj.AfterDelete();
                if (createdOnThread.Value != null)
                {
                    createdOnThread.Value.Remove(obj);
                }

                if (obj is AbstractFolderEntity)
                {
                    Folder folder = (obj as AbstractFolderEntity).GetFolder();
                    if (folder != null)
                    {
                        folder.RemoveFromCache((obj as AbstractFolderEntity), false);
                    }
                }
            }
        }

        #endregion

        #region utilities

        /// <summary>
        /// Checks the header cache, then counts header rows with the key; runChecksum is not used.
        /// </summary>
        public virtual bool Exists(string id, bool includeDeleted = false, bool runChecksum = false)
        {
            if (this.GetFromCache(typeof(EntityHeaderData), id, false, false) != null)
                return true;

            return this.Exists(typeof(EntityHeaderData), id, includeDeleted, false);
        }

        /// <summary>
        /// True when the entity is cached and not logically deleted, or when exactly one row has
        /// the key. More than one row with the same key throws, wrapped with the type and key in
        /// the error.
        /// </summary>
        public bool Exists(Type t, string id, bool includeDeleted = false, bool runChecksum = false)
        {
            if (t is null)
            {
                throw new ArgumentNullException("t");
            }

            if (id is null)
            {
                throw new ArgumentNullException("id");
            }

            DynamicORM.RowBuildData unusedBuildData = RowBuildData.GetForType(this, t);

            log.Debug("Looking for entity '{1}' of type {0}", t, id);

            // if the item is in the cache skip the db query
            if (GetFromCache(t, id, false, false) != null)
            {
                return true;
            }

            var myCon = StartTransaction(IsolationLevel.Chaos, "Exists");
            try
            {
                var selectStatement = BuildSingleIdPKStatement(t, id, includeDeleted, false);

                // RunQueryForCount nests its own transaction inside this one.
                long checkResult = RunQueryForCount(selectStatement);

                if (checkResult > 1)
                {
                    throw new LoggedException("more than one entity of type " + t.FullName + " was found with id '" + id + "'");
                }

                Commit("Exists");
                return checkResult == 1;
            }
            catch (Exception e)
            {
                LoggedException le = new LoggedException(string.Format("error looking for entity Type = {0}, Id = {1}", t, id), e);
                if (currentConnection.Value != null)
                {
                    Rollback("Exists");
                }
                throw le;
            }
        }

        /// <summary>
        /// Clears the deleted flag and user and stores the entity. Archived entities store only the
        /// deletion and archive columns; any other entity gets a full Store with relationships and
        /// hooks. Cascade entities then undelete the entities they name, recursively, before
        /// AfterUndelete runs on this one.
        /// </summary>
        public void Undelete(ILogicalDeleteEntity entity)
        {
            entity.Deleted = false;
            entity.DeletedBy = null;
            if (entity is IArchivedEntity)
            {
                //set the archived flag and archived date back to default values
                (entity as IArchivedEntity).Archived = false;
                (entity as IArchivedEntity).ArchivedDate = new DateTime(0, DateTimeKind.Utc);
                (entity as IArchivedEntity).ArchivedBy = null;

                this.Store(entity, false, false, "deleted", "deleted_by", "deleted_on", "archived", "archived_date", "archived_by");
            }
            else
            {
                this.Store(entity);
            }


            if (entity is ICascadeDeleteEntity cascadeEntity)
            {
                ILogicalDeleteEntity[] undeletedEntites = cascadeEntity.GetEntitiesToUndelete() ?? new ILogicalDeleteEntity[0];

                foreach (ILogicalDeleteEntity undeleteMe in undeletedEntites)
                {
                    if (undeleteMe != null)
                    {
                        Undelete(undeleteMe);
                    }
                }
            }

            entity.AfterUndelete();
        }

        #endregion

        #region unsupported apis

        /// <summary>
        /// Returns the keys of rows matching the attributes, ANDed by default or ORed for
        /// QueryType.Any, without building entities. Each key is read with as string, so a
        /// non-string key column value comes back as null. The logical-delete filter is not
        /// applied.
        /// </summary>
        public string[] ListPrimaryKeyIDs(Type T, QueryAttributes[] attributes, QueryType queryType)
        {
            if (T is null)
            {
                throw new ArgumentNullException("T");
            }

            DynamicORM.RowBuildData unusedBuildData = RowBuildData.GetForType(this, T);

            ORMEntityAttribute attrib = ORMEntityAttribute.Of(T);
            if (attrib == null)
            {
                throw new MissingORMEntityAttributeException(string.Format("type {0} does not have ORMEntityAttribute", T));
            }

            string table = DatabaseDriver.GetSafeTableName(attrib.GetTableName(T));
            string id = DatabaseDriver.GetSafeFieldName(attrib.GetKeyName(T));

            var retVal = new SimpleSelectStatement(table);
            retVal.Fields.Add(id);

            AbstractWhereSet set;
            if (queryType == QueryType.Any)
            {
                set = new OrWhereSet();
            }
            else
            {
                set = new AndWhereSet();
            }

            var whereConds = new List<WhereCondition>();
            foreach (QueryAttributes qa in attributes)
            {
                whereConds.Add(new FieldWhereCondition(qa.Name, qa.QueryMatchType, qa.Value));
            }

            set.WhereConditions.AddRange(whereConds.ToArray());

            retVal.WhereSets.Add(set);
            List<string> ids = new List<string>();

            var myCon = StartTransaction(IsolationLevel.Chaos, "ListKeys");
            try
            {
                using (IDataReader reader = retVal.GetQueryResult(myCon.ReadConnection))
                {
                    while (reader.Read())
                    {
                        ids.Add(reader.GetValue(0) as string);
                    }
                }
                Commit("ListKeys");
            }
            catch (Exception e)
            {
                LoggedException le = new LoggedException(string.Format("error listing PKs. Entity Type = {0}", T), e);
                if (currentConnection.Value != null)
                {
                    Rollback("ListKeys");
                }
                throw le;
            }

            return ids.ToArray();
        }

        /// <summary>
        /// Fills the query's select result from the read connection inside a nested Chaos
        /// transaction and returns it.
        /// </summary>
        public object RunCommand(SimpleSelectStatementQuery q)
        {
            var myCon = StartTransaction(IsolationLevel.Chaos, "RunCommand");
            try
            {
                var ret = q.Statement.FillResult(myCon.ReadConnection);

                Commit("RunCommand");
                return ret;
            }
            catch (Exception e)
            {
                LoggedException le = new LoggedException("could not process sql statement", e);
                if (currentConnection.Value != null)
                {
                    Rollback("RunCommand");
                }
                throw le;
            }
        }

        /// <summary>
        /// Executes a statement with no result set on the write connection inside a nested
        /// ReadCommitted transaction and returns what Execute reports.
        /// </summary>
        public object RunCommand(NoResultStatementQuery q)
        {
            var myCon = StartTransaction(IsolationLevel.ReadCommitted, "RunCommand(no result)");
            try
            {
                var ret = q.Statement.Execute(myCon.WriteConnection, myCon.Transaction);
                Commit("RunCommand(no result)");
                return ret;
            }
            catch (Exception e)
            {
                LoggedException le = new LoggedException("could not process sql statement", e);
                if (currentConnection.Value != null)
                {
                    Rollback("RunCommand(no result)");
                }
                throw le;
            }
        }

        /// <summary>
        /// Runs raw SQL with ReadCommitted isolation: a query that expects a result is filled from
        /// the read connection, with the query's command timeout applied; otherwise the SQL is
        /// executed on the write connection within the transaction.
        /// </summary>
        public object RunCommand(SqlStatementQuery q)
        {
            var myCon = StartTransaction(IsolationLevel.ReadCommitted, "RunCommand(sql statement)");

            try
            {

                if (q.ExpectResult)
                {

                    SqlStatementCommand statement = new SqlStatementCommand(q.Sql);
                    statement.CommandTimeout = q.CommandTimeout;
                    var ret = statement.FillResult(myCon.ReadConnection);

                    Commit("RunCommand(sql statement)");
                    return ret;
                }

                var statement2 = new SqlStatementCommand(q.Sql);
                var ret2 = statement2.Execute(myCon.WriteConnection, myCon.Transaction);

                Commit("RunCommand(sql statement)");

                return ret2;
            }
            catch (Exception e)
            {
                LoggedException le = new LoggedException("could not process sql statement", e);
                if (currentConnection.Value != null)
                {
                    Rollback();
                }
                throw le;
            }
        }

        /// <summary>
        /// Run command without a transaction. 
        /// </summary>
        /// <param name="q">query to execute</param>
        public void RunCommandWithoutTransaction(SqlStatementQuery q)
        {
            var conn = DatabaseDriver.CreateConnection(DynamicORM.ConnectionString);
            conn.Open();
            try
            {
                var statement = new SqlStatementCommand(q.Sql);
                statement.CommandTimeout = q.CommandTimeout;
                statement.Execute(conn);

            }
            catch (Exception e)
            {
                throw new LoggedException("count not process sql statement", e);
            }
            finally
            {
                conn.Close();
            }
        }


        #endregion

        #region stubs

        /// <summary>
        /// Turns attribute triples into conditions. For QueryType.Any they are wrapped in one OR
        /// set passed as a single condition; otherwise they are passed as separate conditions,
        /// which Fetch ANDs and which may use the primary-key cache shortcut when there is only
        /// one.
        /// </summary>
        public IORMEntity[] Fetch(Type T, QueryAttributes[] attributes, QueryType queryType, bool includeDeleted = false, bool runChecksum = false)
        {
            AbstractWhereSet set;
            if (queryType == QueryType.Any)
            {
                set = new OrWhereSet();
            }
            else
            {
                set = new AndWhereSet();
            }

            var whereConds = new List<WhereCondition>();
            foreach (QueryAttributes qa in attributes)
            {
                whereConds.Add(new FieldWhereCondition(qa.Name, qa.QueryMatchType, qa.Value));
            }

            if (queryType == QueryType.Any)
            {
                set.WhereConditions.AddRange(whereConds.ToArray());
                return Fetch(T, new WhereCondition[] { set }, includeDeleted, false, false);
            }

            return Fetch(T, whereConds.ToArray(), includeDeleted, false, false);
        }
        /// <summary>
        /// Always passes one wrapped set (OR for Any, AND otherwise) to the ordered, limited fetch.
        /// </summary>
        public IORMEntity[] Fetch(Type T, int count, QueryAttributes[] attributes, QueryType queryType, string attributeToOrderBy, ORMResultOrder order, bool includeDeleted = false, bool runChecksum = false)
        {
            AbstractWhereSet set;
            if (queryType == QueryType.Any)
            {
                set = new OrWhereSet();
            }
            else
            {
                set = new AndWhereSet();
            }

            foreach (QueryAttributes qa in attributes)
            {
                set.WhereConditions.Add(new FieldWhereCondition(qa.Name, qa.QueryMatchType, qa.Value));
            }

            return Fetch(T, new WhereCondition[] { set }, count, attributeToOrderBy, order, includeDeleted, false);
        }

        #endregion

        #region count

        /// <summary>
        /// Counts rows of the type, leaving out logically deleted rows unless includeDeleted,
        /// inside a nested Chaos transaction.
        /// </summary>
        public long GetTotalCount(Type T, bool includeDeleted = false, bool runChecksum = false)
        {
            if (T is null)
            {
                throw new ArgumentNullException("T");
            }

            DynamicORM.RowBuildData unusedBuildData = RowBuildData.GetForType(this, T);

            var myCon = StartTransaction(IsolationLevel.Chaos, "Count");

            try
            {
                var selectStatement = GetSelectStatement(T, includeDeleted);
                long retVal = selectStatement.GetQueryCount(myCon.ReadConnection);

                Commit("Count");
                return retVal;
            }
            catch (Exception e)
            {
                LoggedException le = new LoggedException("could not run count", e);
                if (currentConnection.Value != null)
                {
                    Rollback("Count");
                }
                throw le;
            }
        }

        /// <summary>
        /// Adds the unquoted key column to the type's select and returns the keys ORMHelper reads
        /// from it; the logical-delete filter applies unless includeDeleted.
        /// </summary>
        public string[] GetList(Type T, bool includeDeleted = false, bool runChecksum = false)
        {
            if (T is null)
            {
                throw new ArgumentNullException("T");
            }

            var stmt = GetSelectStatement(T, includeDeleted);
            
            ORMEntityAttribute attrib = ORMEntityAttribute.Of(T);
            if (attrib == null)
            {
                throw new MissingORMEntityAttributeException(string.Format("type {0} does not have ORMEntityAttribute", T));
            }

            stmt.Fields.Add(attrib.GetKeyName(T));

            return ORMHelper.FetchIDs(this, stmt).ToArray();
        }

        #endregion

        /// <summary>
        /// Builds one entity from a row using a fresh connection-object dictionary; the cache is
        /// used unless avoidCache, and any failure is wrapped with the type name.
        /// </summary>
        public IORMEntity BuildObjectFromRow(Type typeToBuild, DataRow row, bool runChecksum = false, bool avoidCache = false)
        {
            if (typeToBuild == null)
            {
                throw new ArgumentNullException("typeToBuild");
            }

            if (!typeof(IORMEntity).IsAssignableFrom(typeToBuild))
            {
                throw new NotORMTypeException("The type " + typeToBuild.FullName + " is not a relational mapping type.");
            }

            try
            {
                return BuildObjectFromRow(typeToBuild, row, new SyncDictionary<string, object>(), RowBuildData.GetForType(this, typeToBuild),  null , runChecksum,avoidCache);
            }
            catch (Exception e)
            {
                throw new LoggedException("Could not build object of type " + typeToBuild.Name, e);
            }
        }

        #region type checks

        /// <summary>
        /// The only check entry point that honours DoTypeChecks.
        /// </summary>
        internal void CheckType(Type typeToCheck, bool fix)
        {
            if (!DoTypeChecks)
            {
                return;
            }

            CheckType(typeToCheck, DatabaseDriver, fix);
        }

        /// <summary>
        /// Checks a type's tables against the database under the process-wide lock, creating or
        /// fixing structure when fix is true. The first check for a connection string loads
        /// last-check rows, and types from assemblies whose size and write time match their row are
        /// skipped unless every type must be rechecked. Related types are pushed on a stack and
        /// checked in the same pass. Failures are recorded, saved to the last-check row and retried
        /// later.
        /// </summary>
        private void CheckType(Type typeToCheck, IORMDatabaseInterface driverInfo, bool fix)
        {
            TypeCheckedAgainstDB checks = null;
            Type checking = null;
            try
            {
                if (!typeof(IORMEntity).IsAssignableFrom(typeToCheck))
                {
                    throw new NotORMTypeException("The type " + typeToCheck.FullName + " is not a relational mapping type.");
                }

                try
                {
                    lock (LockObject)
                    {
                        if (typesChecked.ContainsKey(ConnectionStringHolder.GetConnectionStringKey()))
                        {
                            checks = typesChecked[ConnectionStringHolder.GetConnectionStringKey()];
                        }
                        else
                        {
                            // The record is stored in the dictionary before its last-check data
                            // loads, so a check started again on this thread finds it instead of
                            // creating a second one.
                            checks = new TypeCheckedAgainstDB();
                            typesChecked[ConnectionStringHolder.GetConnectionStringKey()] = checks;
                            try
                            {
                                TableStructure lastCheckStructure = new TableStructure();
                                BuildTableStructureWithRename(lastCheckStructure, typeof(LastCheckTime));
                                // The last-check table is checked with fix forced on whenever it
                                // is missing or not yet checked for this record, since every other
                                // type's record lives in it.
                                if (!driverInfo.DoesTableExist(ConnectionString, lastCheckStructure.TableName) || !checks.IsCheckDone(typeof(LastCheckTime)))
                                {
                                    driverInfo.CheckTableStructure(ConnectionString, lastCheckStructure, true);
                                }

                                if (!checks.IsCheckDone(typeof(LastCheckTime)))
                                {
                                    checks.SetTypeCheckEnd(typeof(LastCheckTime));
                                }

                                // This fetch requests RowBuildData for the last-check type, which
                                // re-enters CheckType on the same thread; the re-entrant lock and
                                // the type being marked done above make that call return at once.
                                IORMEntity[] lastChecks = Fetch(typeof(LastCheckTime), false, false);
                                if (lastChecks != null)
                                {
                                    foreach (LastCheckTime lastCheck in lastChecks)
                                    {
                                        checks.dbChecks[lastCheck.TypeName] = lastCheck;
                                    }
                                }

                                // Resetting to null makes the code below decide from the Folder
                                // assembly's recorded size and write time.
                                checks.CheckAllTypes = null;
                            }
                            catch (Exception e)
                            {
                                // A failure while loading last-check data is only logged; checking
                                // then goes on with whatever the record holds.
                                LogConstants.ORM.Warn("Error type checking and failure. ", new object[] { e });
                            }
                        }

                        if (checks.IsCheckDone(typeToCheck))
                        {
                            return;
                        }

                        Stack<Type> typesToCheck = new Stack<Type>();
                        typesToCheck.Push(typeToCheck);
                        // Folder entities depend on the header table, so it is pushed too when not
                        // yet checked and, being pushed last, is checked first.
                        if (typeof(AbstractFolderEntity).IsAssignableFrom(typeToCheck) && !checks.IsCheckDone(typeof(EntityHeaderData)))
                        {
                            typesToCheck.Push(typeof(EntityHeaderData));
                        }

                        if (!checks.CheckAllTypes.HasValue)
                        {
                            string folderTypeName = typeof(Folder).FullName;
                            if (checks.dbChecks.ContainsKey(folderTypeName))
                            {
                                FileInfo folderDll = new FileInfo(typeof(Folder).Assembly.Location);
                                LastCheckTime folderCheck = checks.dbChecks[folderTypeName];
                                // If the Folder assembly's size and write ticks equal its recorded
                                // values, CheckAllTypes becomes false and unchanged types may be
                                // skipped. Any difference, or no Folder row at all, makes every
                                // type be checked again for this connection string.
                                checks.CheckAllTypes = !(folderCheck.DllSize == folderDll.Length && folderCheck.DllDate == folderDll.LastWriteTime.Ticks);
                            }
                            else
                            {
                                checks.CheckAllTypes = true;
                            }
                        }

                        while (typesToCheck.Count > 0)
                        {
                            checking = typesToCheck.Pop();
                            // Abstract types have no instance to inspect and are never checked
                            // themselves; their concrete types are.
                            if (checks.IsCheckDone(checking) || checking.IsAbstract)
                            {
                                continue;
                            }

                            using (ProfilerService.StartProfile(ProfilerType.ORM, "Check Database Structure"))
                            {
                                object instance;
                                try
                                {
                                    // An instance is needed because relationship configuration
                                    // lives on the relationship objects each entity creates, so
                                    // checked types need a parameterless constructor.
                                    instance = Activator.CreateInstance(checking);
                                }
                                catch (Exception e)
                                {
                                    throw new LoggedException(string.Format("error creating instance of type '{0}'", checking), e);
                                }

                                if (checks.CheckAllTypes.HasValue && !checks.CheckAllTypes.Value && checks.dbChecks.ContainsKey(checking.FullName))
                                {
                                    LastCheckTime lastCheck = checks.dbChecks[checking.FullName];
                                    if (checking.Assembly != null && !string.IsNullOrEmpty(checking.Assembly.Location))
                                    {
                                        FileInfo dllInfo = new FileInfo(checking.Assembly.Location);
                                        if (dllInfo.Exists)
                                        {
                                            // Equal size and write ticks mean the assembly is
                                            // unchanged since the recorded check, so the type
                                            // counts as checked without touching the database.
                                            if (lastCheck.DllSize == dllInfo.Length && lastCheck.DllDate == dllInfo.LastWriteTime.Ticks)
                                            {
                                                // A recorded error is only logged again; the type is
                                                // still marked done for this process.
                                                if (!lastCheck.IsValid)
                                                {
                                                    log.Warn(string.Format("Type '{0}' is not a valid ORM Type. Last Error Trying to Check Type : {1}", checking, lastCheck.ErrorMessage));
                                                }

                                                checks.SetTypeCheckEnd(checking);
                                                continue;
                                            }

                                            log.Debug(checking.Name + " is out of date, updating");
                                        }
                                    }
                                }

                                // Marking the type in progress first keeps TryCheckType from
                                // pushing it again through a relationship cycle.
                                checks.SetTypeCheckStart(checking);
                                TryCheckType(driverInfo, checking, checks, typesToCheck, instance, fix);
                                // The table-to-type map is filled only after a successful
                                // structure check.
                                TableToTypeMapping[ORMEntityAttribute.Of(checking).GetTableName(checking).ToLower()] = checking.FullName;
                                SaveOffLastCheckTime(checking, checks, null);
                            }
                        }
                    }
                }
                finally
                {
                    // Runs even when the check threw, so this thread does not keep types marked in
                    // progress; failed types are retried only when this is not already a retry
                    // pass, and the flag is reset afterwards.
                    checks.ClearTryCheckList();
                    if (!CheckingFailed.Value)
                    {
                        try
                        {
                            checks.RerunFailedTypes();
                        }
                        finally
                        {
                            CheckingFailed.Value = false;
                        }
                    }
                }
            }
            catch (ORMException e)
            {
                // The failed type is queued for retry and its error saved, which leaves it not
                // done so later calls check it again.
                if (checking != null)
                {
                    checks.AddFailedType(checking);
                    SaveOffLastCheckTime(checking, checks, e.Message);
                }
                throw new LoggedException("Error in check type", e);
            }
            catch (Exception e)
            {
                if (checking != null)
                {
                    checks.AddFailedType(checking);
                    SaveOffLastCheckTime(checking, checks, e.Message);
                }
                throw new LoggedException(string.Format("exception creating table = {0}", checking.FullName), e);
            }
        }

        /// <summary>
        /// Stores the type's assembly size and write ticks, with the error if any, as its
        /// last-check row; nothing is stored for a type whose assembly has no file on disk. The
        /// type is marked done only when no error was given, so failed types stay eligible for
        /// another check.
        /// </summary>
        private void SaveOffLastCheckTime(Type checking, TypeCheckedAgainstDB checks, string errorMessage = null)
        {
            if (checking.Assembly != null && !string.IsNullOrEmpty(checking.Assembly.Location))
            {
                LastCheckTime lastCheck = null;
                FileInfo dllInfo = new FileInfo(checking.Assembly.Location);
                if (dllInfo.Exists)
                {
                    if (checks.dbChecks.ContainsKey(checking.FullName))
                    {
                        lastCheck = checks.dbChecks[checking.FullName];
                        lastCheck.DllDate = dllInfo.LastWriteTime.Ticks;
                        lastCheck.DllSize = dllInfo.Length;
                        lastCheck.UpdateCheckDateTime();
                        lastCheck.ErrorMessage = errorMessage;
                    }
                    else
                    {
                        lastCheck = new LastCheckTime(checking, dllInfo.Length, dllInfo.LastWriteTime.Ticks);
                        lastCheck.ErrorMessage = errorMessage;
                    }

                    // The last-check type is marked done before it is stored, because storing
                    // calls CheckType on it and would otherwise start checking it again.
                    if (checking == typeof(LastCheckTime))
                    {
                        checks.SetTypeCheckEnd(checking);
                    }

                    // Stored without relationships or save hooks, so only this row is written.
                    Store(lastCheck, false, false);
                    checks.dbChecks[checking.FullName] = lastCheck;
                    if (lastCheck.IsValid)
                    {
                        checks.SetTypeCheckEnd(checking);
                    }
                }
            }
        }

        /// <summary>
        /// Checks one type's table, its triggers and the tables its relationships need, and pushes
        /// referenced entity types for the caller's loop. Nothing happens when no instance settings
        /// exist, or while the instance is starting and settings ask to skip checks then.
        /// Many-to-many relationships get a join table, one-to-many relationships add a key column
        /// to each child table, and single relationships add key columns either here or on the
        /// other table.
        /// </summary>
        private void TryCheckType(IORMDatabaseInterface driverInfo, Type checking, TypeCheckedAgainstDB checks, Stack<Type> typesToCheck, object valueToCheck, bool fix)
        {
            if (Settings.InstanceSettings == null || (Settings.InstanceSettings.Status == InstanceStatus.Starting && Settings.GetSettings().SkipTypeCheckOnInitialization))
            {
                return;
            }

            if (ORMEntityAttribute.Of(checking) == null)
            {
                throw new MissingORMEntityAttributeException(Translation.Translate("Type") + " " + checking?.ToString() + " " + Translation.Translate("is a mapping type but does not define its table name with a") + " [ORMEntityAttribute]");
            }

            TableStructure tableStructure = new TableStructure();
            // The base structure comes from the type's mapped fields, with table and field renames
            // applied so the driver can rename old tables and columns instead of creating new
            // ones.
            BuildTableStructureWithRename(tableStructure, checking);
            List<TableStructure> relatedTables = new List<TableStructure>();

            foreach (DataMemberAccessor accessor in DataUtilities.GetDataMemberAccessorsForClass(checking, true, false))
            {
                Type memberType = accessor.DataType;
                if (memberType.IsArray)
                {
                    memberType = memberType.GetElementType();
                }

                // Any member typed as an entity, or as an entity array, queues that type unless it
                // is done or in progress on this thread.
                if (typeof(IORMEntity).IsAssignableFrom(memberType) && !checks.IsCheckDoneOrStarted(memberType))
                {
                    typesToCheck.Push(memberType);
                }

                if (!typeof(IORMBaseRelationship).IsAssignableFrom(accessor.DataType))
                {
                    continue;
                }

                // Relationship settings are read from the relationship object held by the fresh
                // instance, so each relationship member must be created in the type's constructor
                // or field initializer.
                IORMBaseRelationship relationship = accessor.GetValue(valueToCheck) as IORMBaseRelationship;
                Type relatedType = relationship.DataType;
                if (relatedType.IsArray)
                {
                    relatedType = relatedType.GetElementType();
                }

                if (typeof(IORMEntity).IsAssignableFrom(relatedType) && !checks.IsCheckDoneOrStarted(relatedType))
                {
                    typesToCheck.Push(relatedType);
                }

                // Every concrete allowed type of a polymorphic relationship is queued as well,
                // since its table must hold the relationship's columns too.
                if (relationship.AllowMultipleTypes && relationship.AllowedTypesProvider != null)
                {
                    foreach (Type allowedType in relationship.AllowedTypesProvider.GetAllowedTypes())
                    {
                        if (!allowedType.IsAbstract && !checks.IsCheckDoneOrStarted(allowedType))
                        {
                            typesToCheck.Push(allowedType);
                        }
                    }
                }

                // The join table has the owner key column, the related key column and a _type
                // column for each. Example: a key column x_id gets x_id_type beside it. Unless
                // indexing is turned off, each type column is indexed and the two key columns form
                // a unique primary index.
                if (relationship is IORMManyToManyRelationship manyToMany)
                {
                    TableStructure joinTable = new TableStructure();
                    joinTable.TableName = manyToMany.JoinTableName;
                    joinTable.RenamedFromName = manyToMany.TableRenamedFrom;
                    joinTable.Fields.Add(new TableStructure.TableFieldStructure(manyToMany.KeyMapsTo, typeof(string), ORMHelper.GetKeyFieldConverter().GetSqlDataType(), false, null) { RenamedFromName = manyToMany.KeyMapsRenamedFrom });

                    string typeField = manyToMany.KeyMapsTo + "_type";
                    joinTable.Fields.Add(new TableStructure.TableFieldStructure(typeField, typeof(string), false, null) { RenamedFromName = string.IsNullOrEmpty(manyToMany.KeyMapsRenamedFrom) ? string.Empty : manyToMany.KeyMapsRenamedFrom + "_type" });
                    if (!manyToMany.DoNotIndex)
                    {
                        joinTable.Indexes.Add(new TableStructure.TableIndex(new string[] { typeField }, false));
                    }

                    joinTable.Fields.Add(new TableStructure.TableFieldStructure(manyToMany.RelatedKeyMapsTo, typeof(string), ORMHelper.GetKeyFieldConverter().GetSqlDataType(), false, null) { RenamedFromName = manyToMany.RelatedKeyMapsRenamedFrom });

                    typeField = manyToMany.RelatedKeyMapsTo + "_type";
                    joinTable.Fields.Add(new TableStructure.TableFieldStructure(typeField, typeof(string), false, null) { RenamedFromName = string.IsNullOrEmpty(manyToMany.RelatedKeyMapsRenamedFrom) ? string.Empty : manyToMany.RelatedKeyMapsRenamedFrom + "_type" });
                    if (!manyToMany.DoNotIndex)
                    {
                        joinTable.Indexes.Add(new TableStructure.TableIndex(new string[] { typeField }, false));
                        joinTable.Indexes.Add(new TableStructure.TableIndex(new string[] { manyToMany.KeyMapsTo, manyToMany.RelatedKeyMapsTo }, true) { IndexIsPrimary = true });
                    }

                    driverInfo.CheckTableStructure(ConnectionString, joinTable, fix);
                }
                else if (relationship is IORMOneToManyRelationship oneToMany)
                {
                    // Each allowed child type must derive from the relationship's data type and
                    // carry an entity attribute, or the check throws; each child table gets the
                    // foreign-key column, renamed from its old name if set, and an index unless
                    // indexing is off.
                    Type[] childTypes = oneToMany.AllowMultipleTypes ? oneToMany.AllowedTypesProvider.GetAllowedTypes() : new Type[] { relatedType };
                    if (childTypes != null)
                    {
                        foreach (Type childType in childTypes)
                        {
                            if (!relatedType.IsAssignableFrom(childType))
                            {
                                throw new InvalidRelatedEntityException(string.Format("related entity type {0} is not derived from {1}", childType, relatedType));
                            }

                            ORMEntityAttribute childAttrib = ORMEntityAttribute.Of(childType);
                            if (childAttrib == null)
                            {
                                throw new InvalidRelatedEntityException(string.Format("related entity type {0} does not have ORMEntityAttribute", childType));
                            }

                            TableStructure childTable = new TableStructure();
                            childTable.TableName = childAttrib.GetTableName(childType);
                            if (childAttrib.MustRename)
                            {
                                childTable.RenamedFromName = childAttrib.GetOldName(childType);
                            }

                            TableStructure.TableFieldStructure keyField = new TableStructure.TableFieldStructure(oneToMany.FieldName, typeof(string), ORMHelper.GetKeyFieldConverter().GetSqlDataType(), true, null);
                            keyField.RenamedFromName = oneToMany.FieldRenamedFrom;
                            keyField.DeclaringType = accessor.DeclaringType;
                            childTable.Fields.Add(keyField);
                            if (!oneToMany.DoNotIndex)
                            {
                                childTable.Indexes.Add(new TableStructure.TableIndex(new string[] { oneToMany.FieldName }, false));
                            }

                            relatedTables.Add(childTable);
                        }
                    }
                }
                else if (relationship is IORMRelationship singleRelationship)
                {
                    // KeyContained means the key lives in this type's own table: a key column and
                    // a matching _type column are added here, each indexed unless indexing is off.
                    if (singleRelationship.RelationshipType == ORMRelationshipType.KeyContained)
                    {
                        tableStructure.Fields.Add(new TableStructure.TableFieldStructure(singleRelationship.FieldName, typeof(string), ORMHelper.GetKeyFieldConverter().GetSqlDataType(), true, null) { RenamedFromName = singleRelationship.FieldRenamedFrom, DeclaringType = accessor.DeclaringType });
                        tableStructure.Fields.Add(new TableStructure.TableFieldStructure(singleRelationship.FieldName + "_type", typeof(string), true, null) { RenamedFromName = string.IsNullOrEmpty(singleRelationship.FieldRenamedFrom) ? "" : singleRelationship.FieldRenamedFrom + "_type", DeclaringType = accessor.DeclaringType });
                        if (!singleRelationship.DoNotIndex)
                        {
                            tableStructure.Indexes.Add(new TableStructure.TableIndex(new string[] { singleRelationship.FieldName }, false));
                            tableStructure.Indexes.Add(new TableStructure.TableIndex(new string[] { singleRelationship.FieldName + "_type" }, false));
                        }
                    }
                    else
                    {
                        // Otherwise the key lives on the other side: every allowed other type's
                        // table gets the key column, validated the same way as one-to-many child
                        // types.
                        Type[] otherTypes = singleRelationship.AllowMultipleTypes ? singleRelationship.AllowedTypesProvider.GetAllowedTypes() : new Type[] { relatedType };
                        if (otherTypes != null)
                        {
                            foreach (Type otherType in otherTypes)
                            {
                                if (!relatedType.IsAssignableFrom(otherType))
                                {
                                    throw new InvalidRelatedEntityException(string.Format("related entity type {0} is not derived from {1}", otherType, relatedType));
                                }

                                ORMEntityAttribute otherAttrib = ORMEntityAttribute.Of(otherType);
                                if (otherAttrib == null)
                                {
                                    throw new InvalidRelatedEntityException(string.Format("related entity type {0} does not have ORMEntityAttribute", otherType));
                                }

                                TableStructure otherTable = new TableStructure();
                                otherTable.TableName = otherAttrib.GetTableName(otherType);
                                otherTable.RenamedFromName = otherAttrib.MustRename ? otherAttrib.GetOldName(otherType) : "";
                                otherTable.Fields.Add(new TableStructure.TableFieldStructure(singleRelationship.FieldName, typeof(string), ORMHelper.GetKeyFieldConverter().GetSqlDataType(), true, null) { RenamedFromName = singleRelationship.FieldRenamedFrom, DeclaringType = accessor.DeclaringType });
                                if (!singleRelationship.DoNotIndex)
                                {
                                    otherTable.Indexes.Add(new TableStructure.TableIndex(new string[] { singleRelationship.FieldName }, false));
                                }

                                relatedTables.Add(otherTable);
                            }
                        }
                    }
                }
            }

            // The type's own table is checked before its triggers and before the related tables
            // that add columns to other tables.
            driverInfo.CheckTableStructure(ConnectionString, tableStructure, fix);

            // Runs one trigger script kind; a null script means that trigger is not defined. The
            // script is split on the driver's command delimiters when it has any, blank parts are
            // skipped and each part runs through RunQuery.
            void RunTriggerStatements(string triggerSql, string triggerKind)
            {
                if (triggerSql == null)
                {
                    return;
                }

                string[] parts = new string[] { triggerSql };
                if (DatabaseDriver.CommandDelimiters != null)
                {
                    parts = triggerSql.Split(DatabaseDriver.CommandDelimiters, StringSplitOptions.RemoveEmptyEntries);
                }

                foreach (string part in parts)
                {
                    if (!string.IsNullOrEmpty(part.TrimEnd()))
                    {
                        log.Debug("running sql statement: {0}", part);
                        try
                        {
                            RunQuery(part);
                        }
                        catch (Exception e)
                        {
                            throw new LoggedException("error running create " + triggerKind + " trigger statement for type " + checking.FullName, e);
                        }
                    }
                }
            }

            // Types marked INeverIndex never get triggers created.
            if (!typeof(INeverIndex).IsAssignableFrom(checking))
            {
                AbstractORMTriggerAttribute triggerAttribute = AbstractORMTriggerAttribute.Of(checking);
                if (triggerAttribute != null)
                {
                    RunTriggerStatements(triggerAttribute.GetAddTrigger(checking), "insert");
                    RunTriggerStatements(triggerAttribute.GetUpdateTrigger(checking), "update");
                    RunTriggerStatements(triggerAttribute.GetDeleteTrigger(checking), "delete");
                }
            }

            // Related table failures are wrapped with the table name, or a placeholder when the
            // name is null.
            foreach (TableStructure relatedTable in relatedTables)
            {
                try
                {
                    driverInfo.CheckTableStructure(ConnectionString, relatedTable, fix);
                }
                catch (Exception e)
                {
                    throw new LoggedException(string.Format("error checking related table structure. tablename : {0}", relatedTable.TableName ?? "<NULL>"), e);
                }
            }
        }

        /// <summary>
        /// Builds the base select for a type, whose table is checked first through RowBuildData.
        /// For logical-delete types it adds a condition that keeps rows whose deleted column is
        /// false or null unless includeDeleted; runChecksum is not used.
        /// </summary>
        public SimpleSelectStatement GetSelectStatement(Type type, bool includeDeleted = false, bool runChecksum = false)
        {
            if (type == null)
            {
                throw new ArgumentNullException("type");
            }

            if (!typeof(IORMEntity).IsAssignableFrom(type))
            {
                throw new NotORMTypeException("The type " + type.FullName + " is not a relational mapping type.");
            }

            RowBuildData.GetForType(this, type);

            bool filterDeleted = !includeDeleted && typeof(ILogicalDeleteEntity).IsAssignableFrom(type);

            ORMEntityAttribute attrib = ORMEntityAttribute.Of(type);
            if (attrib == null)
            {
                throw new MissingORMEntityAttributeException(string.Format("type {0} does not have ORMEntityAttribute", type));
            }

            SimpleSelectStatement selectStatement = new SimpleSelectStatement(DatabaseDriver.GetSafeTableName(attrib.GetTableName(type)));
            if (filterDeleted)
            {
                selectStatement.WhereSets.Add(new OrWhereSet(new FieldWhereCondition("deleted", QueryMatchType.Equals, false), new FieldWhereCondition("deleted", QueryMatchType.IsNull, true)));
            }

            return selectStatement;
        }

        /// <summary>
        /// Fills a table structure for the type through the driver and adds rename and index
        /// information. The table rename comes from a second attribute lookup that passes false,
        /// while field renames are matched to structure fields by their mapped column names. Every
        /// index attribute on the type adds its named index.
        /// </summary>
        private void BuildTableStructureWithRename(TableStructure tstruct, Type ormType)
        {
            DataMemberAccessor[] accessors = DataUtilities.GetDataMemberAccessorsForClass(ormType, true, false);
            ORMEntityAttribute attrib = ORMEntityAttribute.Of(ormType);
            string tableName = attrib.GetTableName(ormType);
            string keyName = attrib.GetKeyName(ormType);

            ORMEntityAttribute declaredAttrib = ORMEntityAttribute.Of(ormType, false);
            if (declaredAttrib != null && declaredAttrib.MustRename)
            {
                tstruct.RenamedFromName = declaredAttrib.GetOldName(ormType);
            }
            else
            {
                tstruct.RenamedFromName = string.Empty;
            }

            // Uses the static driver field, which is set once any DynamicORM has been
            // default-constructed or SetDriver has run.
            driver.BuildTableStructure(tstruct, tableName, keyName, accessors, ormType, attrib);

            foreach (DataMemberAccessor info in accessors)
            {
                ORMFieldAttribute fieldAttrib = ORMFieldAttribute.Of(info);
                if (fieldAttrib != null && fieldAttrib.MustRename)
                {
                    TableStructure.TableFieldStructure field = tstruct.Fields.FirstOrDefault(f => f.Name == fieldAttrib.GetFieldName(info));
                    if (field != null)
                    {
                        field.RenamedFromName = fieldAttrib.GetOldName(info);
                    }
                }
            }

            foreach (ORMTableIndexAttribute indexAttrib in ORMTableIndexAttribute.Of(ormType))
            {
                if (indexAttrib != null)
                {
                    tstruct.Indexes.Add(new TableStructure.TableIndex(indexAttrib.IndexName, indexAttrib.Fields, indexAttrib.Unique));
                }
            }
        }

        #endregion

        #region caching

        /// <summary>
        /// Empties the type's cache when it has one.
        /// </summary>
        public void ClearCache(Type t)
        {
            if (GetCache(t) != null)
            {
                GetCache(t).RemoveAll();
            }
        }

        /// <summary>
        /// Removes one cached entity; when it is an entity with extension data, the extension's own
        /// cache entry is removed as well, so the two do not drift apart.
        /// </summary>
        public void RemoveItemFromCache(Type t, string id)
        {
            ICache<IORMEntity> cache = GetCache(t);
            if (cache == null)
            {
                return;
            }

            IORMEntity cached = cache.Get(id);
            if (cached != null)
            {
                if (cached is AbstractEntity entity)
                {
                    AbstractEntityExtensionData extensionData = entity.ExtensionData;
                    if (extensionData != null)
                    {
                        ICache<IORMEntity> extensionCache = GetCache(extensionData.GetType());
                        if (extensionCache != null && extensionData.GetPrimaryKeyValue(false) != null)
                        {
                            extensionCache.Remove(extensionData.GetPrimaryKeyValue(false));
                        }
                    }
                }

                GetCache(t).Remove(id);
            }
        }

        /// <summary>
        /// Reads the entity through the normal cache lookup and discards the result.
        /// </summary>
        public void TouchCacheItem(Type t, string id)
        {
            GetFromCache(t, id, false, false);
        }

        /// <summary>
        /// Looks an entity up without the database: the type's cache, then this thread's connection
        /// objects of exactly that type, then entities being saved on this thread, then
        /// EntityCacheHelper. A type configured as uncached returns null at once, and logically
        /// deleted entities are hidden unless includeDeleted. Example: while a parent is saved, a
        /// fetch of its new child by key finds the child among the entities being saved.
        /// </summary>
        public IORMEntity GetFromCache(Type t, string id, bool includeDeleted = false, bool runChecksum = false)
        {
            ICache<IORMEntity> cache = GetCache(t);
            if (cache is NoCacheImpl<IORMEntity>)
            {
                return null;
            }

            if (cache == null || id == null)
            {
                return null;
            }

            IORMEntity cached = cache.Get(id);
            // A connection-object entry holding a list never matches here, because its runtime
            // type is the list type.
            if (cached == null && currentConnection.Value != null && currentConnection.Value.ConnectionObjects.ContainsKey(id)
                && currentConnection.Value.ConnectionObjects[id] != null && currentConnection.Value.ConnectionObjects[id].GetType() == t)
            {
                cached = currentConnection.Value.ConnectionObjects[id] as IORMEntity;
            }

            if (cached == null && entitiesBeingSaved.Value != null)
            {
                cached = entitiesBeingSaved.Value.FirstOrDefault(v => v.GetType() == t && v.GetPrimaryKeyValue(true) == id);
            }

            if (cached == null)
            {
                cached = EntityCacheHelper.GetCachedItem(t, id);
            }

            if (cached is ILogicalDeleteEntity logicalDelete && logicalDelete.Deleted && !includeDeleted)
            {
                return null;
            }

            return cached;
        }

        /// <summary>
        /// Clears the caches of every cached type, not only those from the assembly, then forgets
        /// completed checks for types that reference the assembly so they are checked again when
        /// reloaded; the Folder cache is cleared last.
        /// </summary>
        public static void UnLoadAssembly(Assembly assembly)
        {
            DynamicORM orm = new DynamicORM();
            foreach (Type cachedType in orm.GetCachedTypes())
            {
                orm.ClearCache(cachedType);
            }

            foreach (string key in typesChecked.Keys)
            {
                TypeCheckedAgainstDB checks = typesChecked[key];
                if (checks.internalTypesChecked != null)
                {
                    checks.internalTypesChecked.RemoveAll(t => ReferencesUnloadedAssembly(t, assembly));
                }
            }

            orm.ClearCache(typeof(Folder));
        }

        /// <summary>
        /// True when the type comes from the assembly, or is a generic type whose definition or any
        /// argument (searched recursively) does. Example: a list of a type from that assembly
        /// matches even though the list type itself comes from the framework.
        /// </summary>
        private static bool ReferencesUnloadedAssembly(Type type, Assembly unloadedAssembly)
        {
            if (type.Assembly == unloadedAssembly)
            {
                return true;
            }

            return type.IsGenericType
                && (type.GetGenericTypeDefinition().Assembly == unloadedAssembly
                    || type.GetGenericArguments().Any(t => ReferencesUnloadedAssembly(t, unloadedAssembly)));
        }

        private Type[] GetCachedTypes()
        {
            return caches.Keys.ToArray();
        }

        /// <summary>
        /// With a cache, applies the type's update policy; without one, only the alternative-key
        /// cache is updated.
        /// </summary>
        public void UpdateCache(Type t, string id, IORMEntity entity)
        {
            ICache<IORMEntity> cache = GetCache(t);
            if (cache != null)
            {
                ORMCacheUpdatePolicy updatePolicy = ORMEntityAttribute.Of(t).CacheUpdatePolicy;
                InternalUpdateCache(cache, updatePolicy, t, id, entity, false);
                return;
            }

            EntityCacheHelper.UpdateAltCache(t, entity, UpdateType.Update);
        }

        /// <summary>
        /// A logically deleted entity is dropped from the cache and its alternative keys. Otherwise
        /// alternative keys are updated and the policy applied: clear the whole cache, remove this
        /// key, or store the entity. Outside reads, the header entry for an entity key is removed
        /// so it will be rebuilt from the stored entity.
        /// </summary>
        private void InternalUpdateCache(ICache<IORMEntity> cache, ORMCacheUpdatePolicy updatePolicy, Type t, string id, IORMEntity entity, bool onFetch = false)
        {
            if (entity is ILogicalDeleteEntity logicalDelete && logicalDelete.Deleted)
            {
                cache.Remove(id);
                EntityCacheHelper.UpdateAltCache(t, entity, UpdateType.Delete);
                return;
            }

            EntityCacheHelper.UpdateAltCache(t, entity, UpdateType.Update);

            if (cache != null)
            {
                switch (updatePolicy)
                {
                    case ORMCacheUpdatePolicy.ClearAllOnStore:
                        cache.RemoveAll();
                        break;
                    case ORMCacheUpdatePolicy.ClearOnStore:
                        cache.Remove(id);
                        break;
                    case ORMCacheUpdatePolicy.UpdateCacheOnStore:
                        cache.Put(id, entity);
                        break;
                }
            }

            if (!onFetch && typeof(AbstractEntity).IsAssignableFrom(t))
            {
                GetCache(typeof(EntityHeaderData)).Remove(id);
            }
        }

        /// <summary>
        /// Returns the type's live cache or creates it from the type's cache policy; header data
        /// always gets the dedicated header cache. Before startup completes, a temporary cache with
        /// ten-minute spans is handed out instead. Types deriving from BaseCache get null while no
        /// live cache exists, and a policy with no matching case stores null, leaving the type
        /// uncached.
        /// </summary>
        public static ICache<IORMEntity> GetCache(Type t)
        {
            if (caches.ContainsKey(t))
            {
                return caches[t];
            }

            if (SystemFolders.StartupProgress != SystemFolders.StartupProgressData.Initialized)
            {
                if (startupCaches.ContainsKey(t))
                {
                    return startupCaches[t];
                }

                startupCaches[t] = (ICache<IORMEntity>)new TimeBoundCache<string, IORMEntity>(new TimeSpan(0, 10, 0), new TimeSpan(0, 10, 0));
                return startupCaches[t];
            }

            // Each miss after startup replaces the startup dictionary with an empty one, so
            // temporary caches are no longer returned once live caches are built.
            startupCaches = new SyncDictionary<Type, ICache<IORMEntity>>();

            if (caches.Count == 0 && typeof(BaseCache).IsAssignableFrom(t))
            {
                return null;
            }

            ORMCachePolicy cachePolicy = ORMEntityAttribute.Of(t).CachePolicy;
            ICache<IORMEntity> cache = null;

            if (t == typeof(EntityHeaderData))
            {
                cache = new EntityHeaderCache();
            }
            else
            {
                switch (cachePolicy)
                {
                    case ORMCachePolicy.Cache:
                        cache = CacheFactory.Get<IORMEntity>("Default.ORMCache", "ORM__" + t.FullName, false);
                        break;
                    case ORMCachePolicy.MemoryCache:
                        cache = new MemoryCacheImpl<IORMEntity>("ORM__" + t.FullName, false);
                        break;
                    case ORMCachePolicy.DoNotCache:
                        cache = new NoCacheImpl<IORMEntity>();
                        break;
                    case ORMCachePolicy.SpecifiedCache:
                        cache = CacheFactory.Get<IORMEntity>(ORMEntityAttribute.Of(t).SpecifiedCacheName, "ORM__" + t.FullName, false);
                        break;
                    case ORMCachePolicy.DefaultTimeCache:
                        cache = CacheFactory.Get<IORMEntity>("Default.DefaultTimeCache", "ORM__" + t.FullName, false);
                        break;
                    case ORMCachePolicy.DefaultShortTimeCache:
                        cache = CacheFactory.Get<IORMEntity>("Default.DefaultShortTimeCache", "ORM__" + t.FullName, false);
                        break;
                    case ORMCachePolicy.WeakCache:
                        cache = CacheFactory.Get<IORMEntity>(Constants.DEFAULT_WEAK_CACHE_CONFIG, "ORM__" + t.FullName, false);
                        break;
                }
            }

            caches[t] = cache;
            return caches[t];
        }

        #endregion

        #region leasing

        /// <summary>
        /// Claims a row with one update, which succeeds only when the row is unleased (leased_until
        /// earlier than now or null) or already leased by this machine, IP and process. The UPDLOCK
        /// table hint is attached, and the result is true when at least one row changed. The first
        /// address reported by IPVerifier identifies this host.
        /// </summary>
        public bool LeaseEntity(Type t, string id, string uniqueLeaseId, string processName, DateTime leaseTill)
        {
            string tableName = ORMEntityAttribute.Of(t).GetTableName(t);
            string keyName = ORMEntityAttribute.Of(t).GetKeyName(t);
            string machineName = Environment.MachineName;
            string ipAddress = IPVerifier.GetCurrentIps().FirstOrDefault()?.ToString();

            UpdateStatement update = new UpdateStatement(tableName);
            update.TableHints = new string[] { "UPDLOCK" };

            OrWhereSet notLeased = new OrWhereSet(
                new FieldWhereCondition("leased_until", QueryMatchType.LessThan, DateUtilities.Now()),
                new FieldWhereCondition("leased_until", QueryMatchType.IsNull, null));
            AndWhereSet leasedBySelf = new AndWhereSet(
                new FieldWhereCondition("leased_by_machine", QueryMatchType.Equals, machineName),
                new FieldWhereCondition("leased_by_ip", QueryMatchType.Equals, ipAddress),
                new FieldWhereCondition("leased_by_process_name", QueryMatchType.Equals, processName));

            update.WhereConditions.Add(new AndWhereSet(new FieldWhereCondition(keyName, QueryMatchType.Equals, id), new OrWhereSet(leasedBySelf, notLeased)));
            update.Values.Add(new FieldSetValue("lease_reference_id", uniqueLeaseId, new KeyFieldConverter()));
            update.Values.Add(new FieldSetValue("leased_until", leaseTill));
            update.Values.Add(new FieldSetValue("leased_by_machine", machineName));
            update.Values.Add(new FieldSetValue("leased_by_ip", ipAddress));
            update.Values.Add(new FieldSetValue("leased_by_process_name", processName));

            return RunUpdateQuery(update) > 0;
        }

        /// <summary>
        /// Claims at most one row through GetLeasedEntities and returns it, or null when nothing
        /// was free.
        /// </summary>
        public ILeasedEntity GetLeasedEntity(Type t, string uniqueLeaseId, string processName, WhereCondition[] whereConditions, DateTime leaseTill)
        {
            ILeasedEntity[] leased = GetLeasedEntities(t, uniqueLeaseId, processName, whereConditions, leaseTill, 1);
            if (!ArrayUtilities.IsEmpty(leased))
            {
                return leased.FirstOrDefault();
            }

            return null;
        }

        /// <summary>
        /// Claims up to fetchCount unleased rows matching the conditions in one statement: a table
        /// expression selects the candidate keys and the update stamps the lease columns and
        /// returns the rows. The select carries the UPDLOCK hint, plus FOR UPDATE on the PostgreSQL
        /// driver. Logically deleted rows are left out, and the returned rows are built as fresh
        /// objects that skip the cache.
        /// </summary>
        public ILeasedEntity[] GetLeasedEntities(Type t, string uniqueLeaseId, string processName, WhereCondition[] whereConditions, DateTime leaseTill, int fetchCount)
        {
            if (!typeof(ILeasedEntity).IsAssignableFrom(t))
            {
                throw new LoggedException(string.Format("{0} is not a leased entity type.  ", t.Name));
            }

            if (string.IsNullOrEmpty(uniqueLeaseId))
            {
                throw new ArgumentNullException("uniqueLeaseId");
            }

            ORMEntityAttribute attrib = ORMEntityAttribute.Of(t);
            string tableName = attrib.GetTableName(t);
            string keyName = attrib.GetKeyName(t);

            CompositeSelectStatement.TableDefinition tableDefinition = new CompositeSelectStatement.TableDefinition(tableName);
            tableDefinition.TableHints = new string[] { "UPDLOCK" };
            CompositeSelectStatement selectStatement = new CompositeSelectStatement(tableDefinition) { Top = fetchCount };
            if (driver is PostgreSqlDatabase)
            {
                selectStatement.ForUpdate = true;
            }

            OrWhereSet notLeased = new OrWhereSet(
                new FieldWhereCondition("leased_until", QueryMatchType.LessThan, DateUtilities.Now()),
                new FieldWhereCondition("leased_until", QueryMatchType.IsNull, null));
            selectStatement.WhereConditions.WhereConditions.Add(notLeased);

            if (ArrayUtilities.IsNotEmpty(whereConditions))
            {
                selectStatement.WhereConditions.WhereConditions.AddRange(whereConditions);
            }

            if (typeof(ILogicalDeleteEntity).IsAssignableFrom(t))
            {
                selectStatement.WhereConditions.WhereConditions.Add(new OrWhereSet(new FieldWhereCondition("deleted", QueryMatchType.Equals, false), new FieldWhereCondition("deleted", QueryMatchType.IsNull, true)));
            }

            UpdateStatementWithOutput update = new UpdateStatementWithOutput()
            {
                TableExpression = new CommonTableExpression(driver.GetSafeTableName("LeasedEntityST"), new string[0], selectStatement, tableName, keyName)
            };

            string machineName = Environment.MachineName;
            string ipAddress = IPVerifier.GetCurrentIps().FirstOrDefault()?.ToString();

            update.Values.Add(new FieldSetValue("lease_reference_id", uniqueLeaseId, new KeyFieldConverter()));
            update.Values.Add(new FieldSetValue("leased_until", leaseTill));
            update.Values.Add(new FieldSetValue("leased_by_machine", machineName));
            update.Values.Add(new FieldSetValue("leased_by_ip", ipAddress));
            update.Values.Add(new FieldSetValue("leased_by_process_name", processName));

            // UpdateAndRefetch gives each row a new instance, so cached copies of these entities
            // are not updated by the lease.
            IORMEntity[] leased = UpdateAndRefetch(t, update, false, false, true);
            if (ArrayUtilities.IsEmpty(leased))
            {
                return new ILeasedEntity[0];
            }

            return leased.Select(e => e as ILeasedEntity).ToArray();
        }

        /// <summary>
        /// Extends a held lease to an absolute time and records the renewal, matching on lease id
        /// and process name; true when a row changed.
        /// </summary>
        public bool RenewLease(Type t, string uniqueLeaseId, string processName, DateTime leaseTill)
        {
            if (!typeof(ILeasedEntity).IsAssignableFrom(t))
            {
                throw new LoggedException(string.Format("{0} is not a leased entity type.  ", t.Name));
            }

            string tableName = ORMEntityAttribute.Of(t).GetTableName(t);

            UpdateStatement update = new UpdateStatement(tableName);
            update.TableHints = new string[] { "UPDLOCK" };
            update.WhereConditions.Add(new FieldWhereCondition("lease_reference_id", QueryMatchType.Equals, uniqueLeaseId) { FieldConverter = new KeyFieldConverter() });
            update.WhereConditions.Add(new FieldWhereCondition("leased_by_process_name", QueryMatchType.Equals, processName));
            update.Values.Add(new FieldSetValue("leased_until", leaseTill));
            update.Values.Add(new FieldSetValue("last_lease_renewal", DateUtilities.Now()));

            return RunUpdateQuery(update) > 0;
        }

        /// <summary>
        /// Sets the lease end to now plus the extension regardless of its previous value, for rows
        /// that are not logically deleted. Example: a five-minute extension at noon sets
        /// leased_until to 12:05 even if the lease ran until 12:30.
        /// </summary>
        public bool RenewLease(Type t, string uniqueLeaseId, string processName, TimeSpan extendLease)
        {
            if (!typeof(ILeasedEntity).IsAssignableFrom(t))
            {
                throw new LoggedException(string.Format("{0} is not a leased entity type.  ", t.Name));
            }

            UpdateStatement update = new UpdateStatement(ORMEntityAttribute.Of(t).GetTableName(t));
            update.TableHints = new string[] { "UPDLOCK" };
            update.WhereConditions.Add(new FieldWhereCondition("lease_reference_id", QueryMatchType.Equals, uniqueLeaseId) { FieldConverter = new KeyFieldConverter() });
            update.WhereConditions.Add(new FieldWhereCondition("leased_by_process_name", QueryMatchType.Equals, processName));
            update.WhereConditions.Add(new OrWhereSet(new FieldWhereCondition("deleted", QueryMatchType.Equals, false), new FieldWhereCondition("deleted", QueryMatchType.IsNull, true)));
            update.Values.Add(new FieldSetValue("leased_until", DateUtilities.Now().Add(extendLease)));
            update.Values.Add(new FieldSetValue("last_lease_renewal", DateUtilities.Now()));

            return RunUpdateQuery(update) > 0;
        }

        /// <summary>
        /// Releases the rows held under the lease id and process name: UnLease clears leased_until,
        /// LogicallyDelete flags the rows deleted by the root user's email (null without a user
        /// context), and anything else deletes them. All three run as raw statements, so no entity
        /// hooks run and no cache is updated.
        /// </summary>
        public void ReleaseLease(Type t, string uniqueLeaseId, string processName, ReleaseLeaseBehavior releaseBehavior)
        {
            if (!typeof(ILeasedEntity).IsAssignableFrom(t))
            {
                throw new LoggedException(string.Format("{0} is not a leased entity type.  ", t.Name));
            }

            if (releaseBehavior == ReleaseLeaseBehavior.UnLease)
            {
                UpdateStatement unlease = new UpdateStatement(ORMEntityAttribute.Of(t).GetTableName(t));
                unlease.TableHints = new string[] { "UPDLOCK" };
                unlease.WhereConditions.Add(new FieldWhereCondition("lease_reference_id", QueryMatchType.Equals, uniqueLeaseId) { FieldConverter = new KeyFieldConverter() });
                unlease.WhereConditions.Add(new FieldWhereCondition("leased_by_process_name", QueryMatchType.Equals, processName));
                unlease.WhereConditions.Add(new OrWhereSet(new FieldWhereCondition("deleted", QueryMatchType.Equals, false), new FieldWhereCondition("deleted", QueryMatchType.IsNull, true)));
                unlease.Values.Add(new FieldSetValue("leased_until", null));
                unlease.Values.Add(new FieldSetValue("last_lease_renewal", DateUtilities.Now()));
                RunUpdateQuery(unlease);
                return;
            }

            if (releaseBehavior == ReleaseLeaseBehavior.LogicallyDelete)
            {
                UpdateStatement logicalDelete = new UpdateStatement(ORMEntityAttribute.Of(t).GetTableName(t));
                logicalDelete.TableHints = new string[] { "UPDLOCK" };
                logicalDelete.WhereConditions.Add(new FieldWhereCondition("lease_reference_id", QueryMatchType.Equals, uniqueLeaseId) { FieldConverter = new KeyFieldConverter() });
                logicalDelete.WhereConditions.Add(new FieldWhereCondition("leased_by_process_name", QueryMatchType.Equals, processName));
                logicalDelete.WhereConditions.Add(new OrWhereSet(new FieldWhereCondition("deleted", QueryMatchType.Equals, false), new FieldWhereCondition("deleted", QueryMatchType.IsNull, true)));
                logicalDelete.Values.Add(new FieldSetValue("deleted", true));
                logicalDelete.Values.Add(new FieldSetValue("deleted_by", UserContextHolder.GetRootUserContext()?.GetAccount().EmailAddress));
                logicalDelete.Values.Add(new FieldSetValue("deleted_on", DateUtilities.Now()));
                RunUpdateQuery(logicalDelete);
                return;
            }

            DeleteStatement delete = new DeleteStatement();
            delete.TableName = ORMEntityAttribute.Of(t).GetTableName(t);
            delete.WhereSets.Add(new AndWhereSet(
                new FieldWhereCondition("lease_reference_id", QueryMatchType.Equals, uniqueLeaseId) { FieldConverter = new KeyFieldConverter() },
                new FieldWhereCondition("leased_by_process_name", QueryMatchType.Equals, processName)));
            delete.WhereSets.Add(new OrWhereSet(new FieldWhereCondition("deleted", QueryMatchType.Equals, false), new FieldWhereCondition("deleted", QueryMatchType.IsNull, true)));
            RunUpdateQuery(delete);
        }

        #endregion

        /// <summary>
        /// False when nothing is being deleted on this thread.
        /// </summary>
        public static bool IsBeingDeleted(string entityId)
        {
            return DynamicORM.entitiesBeingDeleted.Value?.Contains(entityId) ?? false;
        }

        #region private/internal methods

        /// <summary>
        /// Per-type reflection and cache data reused for every row built. Each type's entry is
        /// created after its structure check; the whole map is dropped once, the first time the
        /// instance is seen started, so entries built during startup with temporary caches are
        /// rebuilt with the live ones.
        /// </summary>
        internal class RowBuildData
        {
            static bool hasDoneStartupRefresh = false;
            static ConcurrentDictionary<Type, RowBuildData> dataForType = new ConcurrentDictionary<Type, RowBuildData>(); 
            internal ORMEntityAttribute EntityAttribute;
            internal string KeyName;
            internal DataMemberAccessor PKDataMemberInfo;
            internal DataMemberAccessor PKExtraDatamemberInfo;
            internal ORMPrimaryKeyFieldAttribute PKORMFiledAttribute;
            internal DataMemberAccessor[] ChildDatas;
            internal ICache<IORMEntity> Cache;
            internal ORMCacheUpdatePolicy UpdatePolicy;


            internal static RowBuildData GetForType(DynamicORM orm, Type t)
            {
                if(!hasDoneStartupRefresh && Settings.InstanceSettings != null && Settings.InstanceSettings.Status == InstanceStatus.Started)
                {
                    hasDoneStartupRefresh = true;
                    RowBuildData.dataForType = new ConcurrentDictionary<Type, RowBuildData>();
                }

                RowBuildData data = null;
                if (dataForType.TryGetValue(t, out data))
                    return data;

                // The type is checked before its data is built, so its table exists before rows
                // are read.
                orm.CheckType(t, true);
                data = new RowBuildData(t);
                dataForType[t] = data;

                return data;

            }

            /// <summary>
            /// Gathers the key member, the pkValueForCache member, the key column name, the cache
            /// and its update policy. ChildDatas keeps only relationship members and mapped non-key
            /// fields, which are the members BuildObjectFromRow fills.
            /// </summary>
            private RowBuildData(Type t)
            {
                PKORMFiledAttribute = ORMPrimaryKeyFieldAttribute.GetPrimaryKeyAttribute(t);
                EntityAttribute = ORMEntityAttribute.Of(t);
                PKDataMemberInfo = ORMPrimaryKeyFieldAttribute.GetPrimaryKeyPropertyInfo(t);
                PKExtraDatamemberInfo = DataUtilities.GetDataMemberAccessor(t, "pkValueForCache");
                KeyName = EntityAttribute.GetKeyName(t);
                ChildDatas = DataUtilities.GetDataMemberAccessorsForClass(t, true, false);
                ChildDatas = ChildDatas.Where(cd => typeof(IORMBaseRelationship).IsAssignableFrom(cd.DataType) || ORMFieldAttribute.Of(cd) != null && !(ORMFieldAttribute.Of(cd) is ORMPrimaryKeyFieldAttribute)).ToArray();
                Cache = GetCache(t);
                UpdatePolicy = EntityAttribute.CacheUpdatePolicy;

            }
        }

        /// <summary>
        /// Stack entry for the save-graph walk, pairing an entity with the entity that led to it.
        /// </summary>
        private struct SaveTemp
        {
            public IORMEntity owner;
            public IORMEntity owned;

            public SaveTemp(IORMEntity owner, IORMEntity owned)
            {
                this.owner = owner;
                this.owned = owned;
            }
        }

        /// <summary>
        /// Runs a select in a nested transaction and turns each row into an entity. A row that
        /// fails to build is logged and skipped. Logically deleted rows are left out unless
        /// includeDeleted, and so are extension rows whose owning entity is missing or deleted when
        /// the extension checks are on. Extension data not yet cached is then fetched in bulk, so
        /// later access to it is served from the cache.
        /// </summary>
        private IORMEntity[] BuildObjectsFromSelectStatement(Type typeToBuild, ReturnSetSQLStatement statement, 
           bool includeDeleted, bool runChecksum, bool avoidCache = false, bool secondaryFetch = false)
        {
            var unitTestOverride = UnitTestController.GetORMFetchByStatementDelegate(typeToBuild);
            if (unitTestOverride != null)
            {
                return unitTestOverride(statement);
            }

            bool isExtensionType = false;
            bool isFlowExecutionExtensionData = false;
            // The extension checks are switched off for secondary fetches and for includeDeleted,
            // so extensions loaded on behalf of their entities are not filtered again.
            if (!secondaryFetch && !includeDeleted)
            {
                isExtensionType = typeof(AbstractEntityExtensionData).IsAssignableFrom(typeToBuild);
                isFlowExecutionExtensionData = typeof(AbstractFlowExecutionExtensionData).IsAssignableFrom(typeToBuild);
            }

            using (ProfilerService.StartProfile(ProfilerType.ORM, "ORM Fetch (" + typeToBuild.Name + ")"))
            {
                if (typeToBuild == null)
                {
                    throw new ArgumentNullException("typeToBuild");
                }

                if (!typeof(IORMEntity).IsAssignableFrom(typeToBuild))
                {
                    throw new NotORMTypeException("The type " + typeToBuild.FullName + " is not a relational mapping type.");
                }

                log.Debug("sql statement: {0}", statement.GetSql());

                var myCon = StartTransaction(IsolationLevel.Chaos, "BuildObjectsFromSelectStatement");

                ArrayList returnValues = new ArrayList();
                try
                {
                    var dataTable = statement.FillResult(myCon.ReadConnection, DatabaseDriver).Tables[0];
                    if (dataTable.Rows.Count == 0)
                    {
                        Commit("BuildObjectsFromSelectStatement");
                        return (IORMEntity[])returnValues.ToArray(typeToBuild);
                    }

                    List<Tuple<Type, string>> extensions = null;

                    var buildData = DynamicORM.RowBuildData.GetForType(this, typeToBuild);

                    // All rows share the transaction's connection objects, so a key repeated
                    // within the transaction resolves to the same instance.
                    foreach (DataRow row in dataTable.Rows)
                    {
                        IORMEntity newObject;

                        try
                        {
                            newObject = BuildObjectFromRow(typeToBuild, row, myCon.ConnectionObjects, buildData, null , runChecksum, avoidCache);
                            if (newObject is AbstractEntity newEntity)
                            {
                                var extensionType = newEntity.GetExtensionType();
                                var extensionId = newEntity.GetExtensionId();
                                
                                if (extensionType != null && extensionId != null && GetFromCache(extensionType, extensionId, false, false) == null)
                                {
                                    if (extensions == null)
                                    {
                                        extensions = new List<Tuple<Type, string>>();
                                    }
                                    extensions.Add(new Tuple<Type, string>(extensionType, extensionId));
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            log.Warn(e, "Error building entity from row. Type: '" + typeToBuild.FullName + "'");
                            continue;
                        }

                        if (newObject != null)
                        {
                            if ((!includeDeleted && newObject is ILogicalDeleteEntity && (newObject as ILogicalDeleteEntity).Deleted)
                                || (isExtensionType && ((newObject as AbstractEntityExtensionData).GetEntity() == null || (newObject as AbstractEntityExtensionData).GetEntity().Deleted)))
                            {
                                continue;
                            }

                            if (isFlowExecutionExtensionData)
                            {
                                if ((newObject as AbstractFlowExecutionExtensionData).ProcessData?.GetEntity() == null
                                  || (newObject as AbstractFlowExecutionExtensionData).ProcessData.GetEntity().Deleted)
                                {
                                    continue;
                                }
                            }
                            
                        }
                        returnValues.Add(newObject);
                    }

                    // Fetch the extension data
                    if (extensions != null && extensions.Count > 0)
                    {
                        // Missing extensions are fetched per extension type in chunks of 1500
                        // keys; for example 4000 keys become queries of 1500, 1500 and 1000.
                        foreach (var group in extensions.GroupBy(e => e.Item1))
                        {
                            foreach (var items in DataUtilities.SplitListIntoChunks(group.Select(item => item.Item2).ToList(), 1500))
                                this.InternalFetch(group.Key, items.ToArray(), secondary: true);
                        }

                        // Ok, now we push in the extension data, if any was found
                        foreach (var obj in returnValues)
                        {
                            if (obj is AbstractEntity entity)
                            {
                                var extensionType = entity.GetExtensionType();
                                var extensionId = entity.GetExtensionId();

                                if (extensionType != null && extensionId != null && GetFromCache(extensionType, extensionId, false, false) != null)
                                {
                                    var extensionData = entity.ExtensionData;
                                }
                            }
                        }
                    }

                    Commit("BuildObjectsFromSelectStatement");
                    return (IORMEntity[])returnValues.ToArray(typeToBuild);
                }
                catch (Exception e)
                {
                    LoggedException le = new LoggedException("Error building objects from select statement of type " + typeToBuild.Name + ".", e);
                    // When the built objects come from a different assembly than the requested
                    // type, both assembly locations are logged to help diagnose a type mismatch.
                    if (returnValues.Count > 0 && returnValues[0].GetType().Assembly != typeToBuild.Assembly)
                    {
                        log.Info("Type Mismatch:  " + returnValues[0].GetType().Assembly.Location + "  --  " + typeToBuild.Assembly.Location);
                    }
                    if (currentConnection.Value != null)
                    {
                        Rollback("BuildObjectsFromSelectStatement");
                    }
                    throw le;
                }
            }
        }

        /// <summary>
        /// Runs an update that returns rows, with ReadCommitted isolation since it writes, and
        /// builds a new object per row. Each row gets a new shell instance and its own
        /// connection-object dictionary, so cached copies are never returned. Logically deleted
        /// rows are kept only when includeDeleted is set.
        /// </summary>
        private IORMEntity[] BuildObjectsFromUpdateStatement(Type typeToBuild, ReturnSetSQLStatement statement, 
            bool includeDeleted, bool runChecksum, bool avoidCache = false)
        {
            var unitTestOverride = UnitTestController.GetORMFetchByStatementDelegate(typeToBuild);
            if (unitTestOverride != null)
            {
                return unitTestOverride(statement);
            }

            using (ProfilerService.StartProfile(ProfilerType.ORM, "ORM Update and Fetch (" + typeToBuild.Name + ")"))
            {
                if (typeToBuild == null)
                {
                    throw new ArgumentNullException("typeToBuild");
                }

                if (!typeof(IORMEntity).IsAssignableFrom(typeToBuild))
                {
                    throw new NotORMTypeException("The type " + typeToBuild.FullName + " is not a relational mapping type.");
                }

                log.Debug("sql statement: {0}", statement.GetSql());

                var myCon = StartTransaction(IsolationLevel.ReadCommitted, "BuildObjectsFromUpdateStatement");

                ArrayList returnValues = new ArrayList();
                try
                {
                    var dataTable = statement.FillResult(myCon.ReadConnection, DatabaseDriver).Tables[0];
                    if (dataTable.Rows.Count == 0)
                    {
                        Commit("BuildObjectsFromUpdateStatement");
                        return (IORMEntity[])returnValues.ToArray(typeToBuild);
                    }

                    var buildData = RowBuildData.GetForType(this, typeToBuild);

                    foreach (DataRow row in dataTable.Rows)
                    {
                        IORMEntity newObject;

                        try
                        {
                            var shellObject = (IORMEntity)Activator.CreateInstance(typeToBuild);
                            newObject = BuildObjectFromRow(typeToBuild, row, new SyncDictionary<string, object>(), buildData, shellObject , runChecksum, avoidCache);
                        }
                        catch (Exception e)
                        {
                            log.Warn(e, "Error building entity from row. Type: '" + typeToBuild.FullName + "'");
                            continue;
                        }

                        if (newObject == null || includeDeleted || !(newObject is ILogicalDeleteEntity) || !(newObject as ILogicalDeleteEntity).Deleted)
                        {
                            returnValues.Add(newObject);
                        }
                    }

                    Commit("BuildObjectsFromUpdateStatement");
                    return (IORMEntity[])returnValues.ToArray(typeToBuild);
                }
                catch (Exception e)
                {
                    LoggedException le = new LoggedException("Error building objects from update statement of type " + typeToBuild.Name + ".", e);
                    if (returnValues.Count > 0 && returnValues[0].GetType().Assembly != typeToBuild.Assembly)
                    {
                        log.Info("Type Mismatch:  " + returnValues[0].GetType().Assembly.Location + "  --  " + typeToBuild.Assembly.Location);
                    }
                    if (currentConnection.Value != null)
                    {
                        Rollback("BuildObjectsFromSelectStatement");
                    }
                    throw le;
                }
            }
        }

        /// <summary>
        /// Turns one row into an entity. An entity of the exact type already built under the same
        /// key in this transaction is reused, otherwise a cached one unless avoidCache, and only
        /// then a new instance. Without a shell, a cached or reused instance is returned without
        /// reading the row. Otherwise it fills key, relationships and fields, registers the object
        /// under its key and updates the cache as a read.
        /// </summary>
        private IORMEntity BuildObjectFromRow(Type typeToBuild, DataRow row, SyncDictionary<string, object> connectionObjects, RowBuildData rowBuildData, IORMEntity shellObject, bool runChecksum , bool avoidCache = false)
        {
            string field = rowBuildData.KeyName;
            string id = (string)ORMHelper.GetValue(row[field]);

            String connId = id;
            object connOb;
            // Only the exact type matches, so an entity and its extension data that share a key
            // each get their own object.
            if (shellObject is null && connectionObjects.TryGetValue(connId, out connOb))
            {
                if (connOb is IORMEntity && connOb.GetType() == typeToBuild)
                {
                    return (IORMEntity)connOb;
                }
                List<object> connList = connOb as List<object>;
                if (connList != null)
                {
                    foreach (object o in connList)
                    {
                        if (o.GetType() == typeToBuild)
                        {
                            return (IORMEntity)o;
                        }
                    }
                }
            }

            IORMEntity newObject = null;

            if (shellObject != null)
            {
                newObject = shellObject;
            }
            else
            {
                // Try to get from Cache
                if (!avoidCache)
                {
                     newObject = GetFromCache(typeToBuild, id , false , false);
                }

                // A cached instance is returned unchanged, so the cached values win over the
                // values in the row.
                if (newObject != null && newObject.GetType() == typeToBuild)
                {
                    return newObject;
                }

                newObject = (IORMEntity)Activator.CreateInstance(typeToBuild);

                // Track entities build on this thread to fire AfterRead whenever they qualify
                if (justBuilt.Value == null)
                {
                    justBuilt.Value = new HashSet<string>();
                }
                // Registering the new object here is what lets ProcessAfterRead fire AfterRead for
                // it once.
                justBuilt.Value.Add(typeToBuild.FullName + id);
            }

            // Header data and audit settings never run the read checksum; changed-entity and
            // audited types always do; any other base entity runs it only when runChecksum is set.
            if(newObject is EntityHeaderData || newObject is DefaultAuditSettings)
            {
                // Intentionally skip saving for the header, it doesn't make sense to check it and set it to be resaved as this could cause issues.
                (newObject as BaseORMEntity).runChecksumOnRead = false;
            }
            else if(typeof(IChangedEntity).IsAssignableFrom(newObject.GetType())
                    || DefaultAuditSettings.ShouldAudit(newObject.GetType()))
            {
                (newObject as BaseORMEntity).runChecksumOnRead = true;
            }
            else if (!runChecksum
                    && newObject is BaseORMEntity)
            {
                (newObject as BaseORMEntity).runChecksumOnRead = false;
            }

            // Set the primary key
            var info = rowBuildData.PKDataMemberInfo;
            // The key is written both to the key member and to the pkValueForCache member.
            rowBuildData.PKORMFiledAttribute.SetValue(info, newObject, id);
            rowBuildData.PKExtraDatamemberInfo.SetValue(newObject, id);

            // The first object under a key is stored directly; a second under the same key turns
            // the entry into a list. Example: an entity and its extension sharing key 42 end up as
            // a list of both.
            if (!connectionObjects.TryAdd(connId, newObject))
            {
                object conn = connectionObjects[connId];
                if (conn is List<Object>)
                {
                    (conn as List<Object>).Add(newObject);
                }
                else
                {
                    List<Object> l = new List<Object>();
                    l.Add(conn);
                    l.Add(newObject);
                    connectionObjects[connId] = l;
                }
            }

            //set the properties
            foreach (DataMemberAccessor childData in rowBuildData.ChildDatas)
            {
                // Relationship members are marked ORM-managed, prepared from the row and loaded at
                // once unless lazy; other mapped fields read their column through a converter when
                // one is declared.
                Type childDataType = childData.DataType;
                bool isArray = childDataType.IsArray;
                if (isArray)
                {
                    childDataType = childDataType.GetElementType();
                }
                if (typeof(IORMBaseRelationship).IsAssignableFrom(childDataType))
                {
                    var relationship = childData.GetValue(newObject) as IORMBaseRelationship;
                    relationship.SetORMManaged();

                    relationship.PreFetch(this, newObject, row);

                    if (!relationship.Lazy)
                    {
                        relationship.Fetch();
                    }
                }
                else
                {
                    ORMFieldAttribute fieldAttrib = ORMFieldAttribute.Of(childData);
                    if (fieldAttrib != null && !(fieldAttrib is ORMPrimaryKeyFieldAttribute))
                    {
                        string childField = fieldAttrib.GetFieldName(childData);

                        object value = ORMHelper.GetValue(row[childField]);
                        // A database null writes null only into arrays, reference types and
                        // nullable types; other value-type fields keep their current value,
                        // usually their default.
                        if (value != null)
                        {
                            IORMFieldConverter converter = fieldAttrib.GetConverter(childData);
                            if (converter != null)
                            {
                                converter.SetValue(newObject, childDataType, isArray, childData.Name, value, childData);
                            }
                            else
                            {
                                childData.SetValue(newObject, value);
                            }
                        }
                        else if (isArray || !childDataType.IsValueType || (childDataType.IsGenericType && childDataType.GetGenericTypeDefinition() == typeof(Nullable<>)))
                        {
                            childData.SetValue(newObject, null);
                        }
                    }
                }

            }

            // onFetch true keeps the header cache entry when an entity is read.
            InternalUpdateCache(rowBuildData.Cache, rowBuildData.UpdatePolicy, typeToBuild, id, newObject, true);

            // A unit-test build override, if registered, receives the row and the filled object
            // and decides what is returned.
            var fetchByIDUnitTestOverride = UnitTestController.GetORMBuildObjectDelegate(typeToBuild);
            if (fetchByIDUnitTestOverride != null)
            {
                return fetchByIDUnitTestOverride(row, newObject);
            }

            return newObject;
        }

        /// <summary>
        /// Walks the entity graph from the root with a stack and adds one upsert per unvisited
        /// entity, then the statements its fetched, changed relationships require. The walk runs
        /// BeforeSave once per key when hooks are on, records new entities on the thread and
        /// collects orphans for later deletion. At the end it clears the thread's list of entities
        /// being saved and bumps the generation of every visited type.
        /// </summary>
        private void BuildSaveStatement(IORMEntity armo, ref List<NoReturnSqlStatement> statements, ref List<string> savedObjects, List<IORMEntity> entitiesBeingSaved, bool storeRelationships , bool processBeforeAndAfterSaveMethods , List<IORMEntity> toDelete, params string[] onlyUpdateFields)
        {
            // Exposing the shared list to GetFromCache lets fetches during the walk, such as
            // orphan lookups, see entities that are about to be saved.
            DynamicORM.entitiesBeingSaved.Value = entitiesBeingSaved;
            if (armo == null)
            {
                return;
            }
            SetChanged(armo.GetType());
            string[] updatedByFields = { "modified_date", "modified_by", "created_by" };
           
            // A root whose existing key was already visited in this save adds nothing.
            var savedObjKey = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(armo, false);
            if (!string.IsNullOrEmpty(savedObjKey) && savedObjects.Contains(savedObjKey))
            {
                return;
            }

            Stack<SaveTemp> objStack = new Stack<SaveTemp>();
            Dictionary<Type, Type> changedTypes = new Dictionary<Type, Type>();

            objStack.Push(new SaveTemp(null, armo));
            while (objStack.Count > 0)
            {
                IORMEntity currentObject = objStack.Pop().owned;
                // Each visited type is checked before its statements are built, so its tables and
                // columns exist.
                this.CheckType(currentObject.GetType(), DatabaseDriver, true);

                var orm_field_names_to_convert_to_key_type = ORMEntityAttribute.GetKeyConverterFieldNames(currentObject.GetType());
                string pkvalue;
                string keyToSaved = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(currentObject, false);

                // BeforeSave runs only the first time a key is seen, even if the entity is reached
                // again through another relationship.
                if (!savedObjects.Contains(keyToSaved))
                {
                    // need to consider running beforesave on owner
                    if (processBeforeAndAfterSaveMethods)
                    {
                        currentObject.BeforeSave();
                    }
                }
                changedTypes[currentObject.GetType()] = currentObject.GetType();


                // An entity without a key gets one here, and that key becomes the upsert's key
                // value.
                if (string.IsNullOrEmpty(keyToSaved))
                {
                    keyToSaved = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(currentObject, true);
                }
                pkvalue = keyToSaved;


                if (currentObject.IsNew())
                {
                    if (createdOnThread.Value == null)
                    {
                        createdOnThread.Value = new List<IORMEntity>();
                    }
                    createdOnThread.Value.Add(currentObject);

                    if (currentObject is Folder)
                    {
                        (currentObject as Folder).createdOnThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId;
                    }
                }

                // Header data shares its entity's key, so it is written even when that key was
                // already visited.
                if (currentObject != null && (currentObject is EntityHeaderData || !savedObjects.Contains(keyToSaved)))
                {
                    ReplayService.RegisterSavedObjectKey(keyToSaved, currentObject.GetType().Name);
                    savedObjects.Add(keyToSaved);
                    entitiesBeingSaved.Add(currentObject);
                    Type T = currentObject.GetType();

                    ORMEntityAttribute attrib = ORMEntityAttribute.Of(T);
                    if (attrib == null)
                    {
                        throw new MissingORMEntityAttributeException(string.Format("type {0} does not have ORMEntityAttribute", T));
                    }

                    string table = attrib.GetTableName(T);

                    UpsertStatement statement = UpsertStatementFactory.GetStatement(currentObject, table);
                    statement.PrimaryKeyValues.Add(new FieldSetValue(attrib.GetKeyName(T), pkvalue, ORMHelper.GetKeyFieldConverter()));
                    // The ordinal is the statement count at creation, so upserts keep walk order
                    // and, for graphs with fewer than 50000 statements, stay below the junction
                    // and foreign-key ordinals. Example: the third statement gets 2, and a
                    // foreign-key update added right after it gets 100003.
                    statement.ExecutionOrdinal = statements.Count;

                    // A saved entity's header is derived from it, so its cached header is evicted.
                    if(!(currentObject is EntityHeaderData) && currentObject is AbstractEntity)
                    {
                        RemoveItemFromCache(typeof(EntityHeaderData), keyToSaved);
                    }

                    foreach (var childData in DataUtilities.GetDataMemberAccessorsForClass(T, true, false))
                    {
                        // happens for the parent object
                        if (typeof(IORMBaseRelationship).IsAssignableFrom(childData.DataType) && storeRelationships)
                        {
                            IORMBaseRelationship rel = childData.GetValue(currentObject) as IORMBaseRelationship;
                            rel.IsORMManaged(); // force to fetch
                            rel.SetORMManaged();

                            // Only loaded relationships are considered, so an unloaded lazy
                            // relationship leaves its database rows untouched; with the Always
                            // policy a loaded relationship is saved even when clean.
                            if (rel.WasFetched())
                            {
                                if ((rel.UpdatePolicy == ORMRelationshipUpdatePolicy.Always) || rel.IsDirty())
                                {

                                    List<IORMEntity> childMoList = new List<IORMEntity>();

                                    if (rel is IORMContainerRelationship)
                                    {
                                        childMoList.AddRange((rel as IORMContainerRelationship).GetItems());
                                    }
                                    else if (rel is IORMRelationship)
                                    {
                                        // this means that the old value of the foreign key is not persisted.
                                        // this could mean the old FK is not removed if the relationship is not an owner.
                                        // suggested solution: in the ORM attribute of the relationship, update to not allow null.
                                        // This causes the ORM to remove the ON DELETE constraint.
                                        // another solutoin is to make sure the other side of the relationship is an owner.  However, this could cause double deletes because
                                        // one side of the relationship is being deleted on the owner side, while the other side is being deleted because of the orphan removal.

                                        if ((rel as IORMRelationship).EntityObject != null)
                                        {
                                            childMoList.Add((rel as IORMRelationship).EntityObject);
                                        }

                                    }
                                    else
                                    {
                                        throw new LoggedException("not sure what type of relationship this is");
                                    }

                                    // Children are saved only when new or dirty, or always under
                                    // the Always policy; the Never policy still updates keys and
                                    // joins but never saves the children themselves.
                                    if (rel.UpdatePolicy != ORMRelationshipUpdatePolicy.Never)
                                    {
                                        foreach (IORMEntity childMo in childMoList)
                                        {
                                            if ((rel.UpdatePolicy == ORMRelationshipUpdatePolicy.Always) || childMo.IsNew() || childMo.IsDirty())
                                            {
                                                objStack.Push(new SaveTemp(currentObject, childMo));
                                                this.CheckType(childMo.GetType(), DatabaseDriver, true);
                                            }
                                        }
                                    }

                                    // Drivers that support merge sync the join table with one
                                    // merge statement; the others use per-row inserts and deletes.
                                    if (rel is IORMManyToManyRelationship)
                                    {
                                        if (DatabaseDriver.DoesSupportMerge)
                                            UpdateManyToManyRelationshipUsingMergeStatement(statements, toDelete, rel, childMoList, pkvalue, currentObject);
                                        else UpdateManyToManyRelationshipUsingInsertsAndDeletes(statements, toDelete, rel, childMoList, pkvalue, currentObject);
                                    }
                                    else if (rel is IORMOneToManyRelationship)
                                    {
                                        IORMOneToManyRelationship rel1 = (IORMOneToManyRelationship)rel;
                                        List<Type> typesToCheck = new List<Type>();
                                        if (rel1.AllowMultipleTypes)
                                        {
                                            typesToCheck.AddRange(rel1.AllowedTypesProvider.GetAllowedTypes());
                                        }
                                        else
                                        {
                                            typesToCheck.Add(rel1.DataType);
                                        }

                                        // in one to many, remove all children that are with this owner's pkvalue.  Will save the rest later.
                                        List<string> currentChildKeyVals = new List<string>();
                                        // Keys of the children now in the collection, used to
                                        // spare them from the removal below.
                                        foreach (IORMEntity currentChildEntity in childMoList)
                                        {
                                            var currentChildKey = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(currentChildEntity, false);
                                            if (currentChildKey != null)
                                            {
                                                currentChildKeyVals.Add(currentChildKey);
                                            }
                                        }

                                        foreach (Type childType in typesToCheck)
                                        {
                                            var orm_field_names_to_convert_to_key_type_for_type = ORMEntityAttribute.GetKeyConverterFieldNames(childType);
                                            if (!orm_field_names_to_convert_to_key_type_for_type.Contains(rel1.FieldName))
                                            {
                                                orm_field_names_to_convert_to_key_type_for_type.Add(rel1.FieldName);
                                            }
                                            ORMEntityAttribute curTableAttrib = ORMEntityAttribute.Of(childType);
                                            if (curTableAttrib == null)
                                            {
                                                throw new MissingORMEntityAttributeException(string.Format("type {0} does not have ORMEntityAttribute", childType));
                                            }
                                            // Targets rows of each child table that point at this
                                            // owner; the not-in-list condition below narrows it to
                                            // rows no longer in the collection. Example: keys a
                                            // and b in the collection affect every other row
                                            // pointing here, and an empty collection affects all
                                            // of them.
                                            List<WhereCondition> deleteConditions = new List<WhereCondition>(
                                                    new WhereCondition[]{
                                                            new FieldWhereCondition(rel1.FieldName, QueryMatchType.Equals, pkvalue) { FieldConverter = ORMHelper.GetKeyFieldConverter() }
                                                        }
                                                );
                                            if (currentChildKeyVals.Count > 0) // only delete existing children if their key values don't match any children in list
                                            {
                                                FieldNotInListCondition fw = new FieldNotInListCondition(curTableAttrib.GetKeyName(childType)) { FieldConverter = ORMHelper.GetKeyFieldConverter() };
                                                fw.Values.AddRange(currentChildKeyVals);
                                                deleteConditions.Add(fw);
                                            }

                                            // With DeleteOrphans the rows are fetched now, outside
                                            // the save transaction, and deleted as entities after
                                            // the commit; otherwise their foreign key is set to
                                            // null in the same transaction.
                                            if (rel1.DeleteOrphans)
                                            {
                                                //get the orphan items, and add them for delete
                                                var del_list = this.Fetch(childType, deleteConditions.ToArray(), false, false, false);

                                                toDelete.AddRange(del_list);
                                            }
                                            else
                                            {
                                                UpdateStatement deleteRelationshipStatement = new UpdateStatement(curTableAttrib.GetTableName(childType),
                                                        new FieldSetValue[] { new FieldSetValue(rel1.FieldName, null) }, deleteConditions.ToArray());

                                                statements.Add(deleteRelationshipStatement);
                                            }


                                        }


                                        //given the current collection, iterate through and save, and update the parent id
                                        if (childMoList.Count > 0)
                                        {
                                            // Children are grouped by table so each table gets one
                                            // update that sets the owner key on all listed
                                            // children, ordered after the upserts that create
                                            // them.
                                            Dictionary<string, List<string>> tableToPks = new Dictionary<string, List<string>>();
                                            Dictionary<string, string> tableToPkNames = new Dictionary<string, string>();
                                            foreach (IORMEntity child in childMoList)
                                            {
                                                rel1.OnSaving(this, currentObject, child);

                                                ORMEntityAttribute curTableAttrib = ORMEntityAttribute.Of(child.GetType());
                                                if (curTableAttrib == null)
                                                {
                                                    throw new MissingORMEntityAttributeException(string.Format("type {0} does not have ORMEntityAttribute", child.GetType()));
                                                }

                                                string childPkVal = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(child, true);
                                                string curTableName = curTableAttrib.GetTableName(child.GetType());
                                                if (childPkVal != null)
                                                {
                                                    if (tableToPks.ContainsKey(curTableName))
                                                    {
                                                        tableToPks[curTableName].Add(childPkVal);
                                                    }
                                                    else
                                                    {
                                                        tableToPks.Add(curTableName, new List<string>(new string[] { childPkVal }));
                                                        if (!tableToPkNames.ContainsKey(curTableName))
                                                        {
                                                            tableToPkNames.Add(curTableName, curTableAttrib.GetKeyName(child.GetType()));
                                                        }
                                                    }
                                                }
                                            }

                                            List<FieldSetValue> onetomanyupdate = new List<FieldSetValue>();
                                            onetomanyupdate.Add(new FieldSetValue(rel1.FieldName, pkvalue, ORMHelper.GetKeyFieldConverter()));
                                            foreach (string key in tableToPks.Keys)
                                            {
                                                FieldInListCondition whereInList = new FieldInListCondition(tableToPkNames[key]) { FieldConverter = ORMHelper.GetKeyFieldConverter() };
                                                whereInList.Values.AddRange(tableToPks[key]);

                                                UpdateStatement children1tom = new UpdateStatement(key, onetomanyupdate.ToArray(), new WhereCondition[] { whereInList });
                                                children1tom.ExecutionOrdinal = 100000 + statements.Count;
                                                statements.Add(children1tom);
                                            }
                                        }
                                    }
                                    else if (rel is IORMRelationship)
                                    {
                                        IORMRelationship relationship = (IORMRelationship)rel;
                                        // For KeyContained, the related key and its _type column
                                        // are written into this entity's own upsert, honouring
                                        // onlyUpdateFields; a null related entity writes null to
                                        // both.
                                        if (relationship.RelationshipType == ORMRelationshipType.KeyContained)
                                        {
                                            if (!orm_field_names_to_convert_to_key_type.Contains(relationship.FieldName))
                                            {
                                                orm_field_names_to_convert_to_key_type.Add(relationship.FieldName);
                                            }
                                            if (relationship.EntityObject != null)
                                            {
                                                IORMEntity objRel = relationship.EntityObject;

                                                relationship.OnSaving(this, currentObject, objRel);
                                                FieldSetValue va = new FieldSetValue(relationship.FieldName,
                                                        ORMPrimaryKeyFieldAttribute.GetKeyOnObject(objRel, true),
                                                        ORMHelper.GetKeyFieldConverter());

                                                FieldSetValue va_type = new FieldSetValue(relationship.FieldName + "_type", objRel.GetType().FullName);

                                                if (onlyUpdateFields == null || onlyUpdateFields.Length == 0 || onlyUpdateFields.Contains(va.FieldName))
                                                {
                                                    statement.Values.Add(va);
                                                }
                                                if (onlyUpdateFields == null || onlyUpdateFields.Length == 0 || onlyUpdateFields.Contains(va_type.FieldName))
                                                {
                                                    statement.Values.Add(va_type);
                                                }
                                            }
                                            else
                                            {
                                                FieldSetValue va =
                                                        new FieldSetValue(relationship.FieldName, null);
                                                FieldSetValue va_type = new FieldSetValue(relationship.FieldName + "_type", null);

                                                if (onlyUpdateFields == null || onlyUpdateFields.Length == 0 || onlyUpdateFields.Contains(va.FieldName))
                                                {
                                                    statement.Values.Add(va);
                                                }
                                                if (onlyUpdateFields == null || onlyUpdateFields.Length == 0 || onlyUpdateFields.Contains(va_type.FieldName))
                                                {
                                                    statement.Values.Add(va_type);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            //one to many or many to one backref collections
                                            if (relationship.EntityObject != null)
                                            {
                                                // Otherwise the other side's row holds the key: it
                                                // is updated to point here, after the upserts.
                                                IORMEntity obj = relationship.EntityObject;
                                                relationship.OnSaving(this, currentObject, obj);
                                                ORMEntityAttribute attrib_other = ORMEntityAttribute.Of(obj.GetType());
                                                if (attrib_other == null)
                                                {
                                                    throw new MissingORMEntityAttributeException(string.Format("type {0} does not have ORMEntityAttribute", obj.GetType()));
                                                }

                                                List<FieldSetValue> q = new List<FieldSetValue>();
                                                q.Add(new FieldSetValue(relationship.FieldName, pkvalue, ORMHelper.GetKeyFieldConverter()));
                                                UpdateStatement children1to1 = new UpdateStatement(attrib_other.GetTableName(obj.GetType()), q.ToArray(),
                                                    new WhereCondition[] { new FieldWhereCondition(
                                                            attrib_other.GetKeyName(obj.GetType()), QueryMatchType.Equals, ORMPrimaryKeyFieldAttribute.GetKeyOnObject(obj, true))});

                                                children1to1.ExecutionOrdinal = 100000 + statements.Count;
                                                statements.Add(children1to1);

                                            }
                                            else if (relationship.FormerEntityObject != null)
                                            {
                                                // When the other side was replaced by nothing, the
                                                // previous related row's foreign key is set to null.
                                                IORMEntity obj = relationship.FormerEntityObject;

                                                ORMEntityAttribute attrib_other = ORMEntityAttribute.Of(obj.GetType());
                                                if (attrib_other == null)
                                                {
                                                    throw new MissingORMEntityAttributeException(string.Format("type {0} does not have ORMEntityAttribute", obj.GetType()));
                                                }

                                                //remove foreign key
                                                FieldWhereCondition check = new FieldWhereCondition(attrib_other.GetKeyName(obj.GetType()), QueryMatchType.Equals, ORMPrimaryKeyFieldAttribute.GetKeyOnObject(obj, true));//set previous children with this owner's id to null

                                                List<FieldSetValue> q = new List<FieldSetValue>();
                                                q.Add(new FieldSetValue(relationship.FieldName, null));
                                                UpdateStatement children1to1 = new UpdateStatement(attrib_other.GetTableName(obj.GetType()), q.ToArray(), new WhereCondition[] { check });

                                                children1to1.ExecutionOrdinal = 100000 + statements.Count;
                                                statements.Add(children1to1);
                                            }
                                        }
                                        relationship.AfterSaving();
                                    }

                                }

                            }

                        }
                        else
                        {
                            Type dataType = childData.DataType;
                            bool isArray = dataType.IsArray;
                            if (isArray)
                            {
                                dataType = dataType.GetElementType();
                            }

                            ORMFieldAttribute fieldAttrib = ORMFieldAttribute.Of(childData);
                            if (fieldAttrib != null && !(fieldAttrib is ORMPrimaryKeyFieldAttribute) && !fieldAttrib.IsReadOnly())
                            {
                                string db_field_name = fieldAttrib.GetFieldName(childData);

                                // With onlyUpdateFields, other columns are skipped, but entities
                                // deriving from AbstractEntity always write modified_date,
                                // modified_by and created_by.
                                if (onlyUpdateFields != null && onlyUpdateFields.Length > 0)
                                {
                                    //do not ignore updated by fields if this isn't an abstract entity
                                    if (! (currentObject is AbstractEntity && updatedByFields.Contains(db_field_name)) 
                                        && ! onlyUpdateFields.Contains(db_field_name))
                                        continue;
                                }

                                object dataValue = null;
                                // A declared converter produces the stored value; otherwise the
                                // member's raw value is written and the statement gets no
                                // converter.
                                IORMFieldConverter converter = fieldAttrib.GetConverter(childData);

                                if (converter != null)
                                {
                                    dataValue = converter.GetValue(currentObject, dataType, isArray, childData.Name, childData);
                                }
                                else
                                {
                                    dataValue = childData.GetValue(currentObject);
                                }

                                FieldSetValue v = new FieldSetValue(db_field_name, dataValue, converter);

                                statement.Values.Add(v);
                            }
                        }
                    }

                    // The upsert is added after relationship processing, so any key columns added
                    // above are part of it.
                    statements.Add(statement);
                }
            }

            // Cleared only after the walk, so fetches made while walking can still find the
            // entities being saved.
            DynamicORM.entitiesBeingSaved.Value = null;

            Array.ForEach(changedTypes.Keys.ToArray(), t => UpdateGeneration(t));

        }

        /// <summary>
        /// Syncs a many-to-many join table without merge: an insert-or-update per child with both
        /// keys and their types, then a delete for each previously related entity no longer in the
        /// collection. Removed entities are also queued for deletion when orphans are deleted.
        /// OnSaving runs for each child in the collection and for each one that was not related
        /// before.
        /// </summary>
        private void UpdateManyToManyRelationshipUsingInsertsAndDeletes(List<NoReturnSqlStatement> statements, List<IORMEntity> toDelete, IORMBaseRelationship rel, List<IORMEntity> childMoList, string pkvalue, IORMEntity current)
        {
            IORMManyToManyRelationship rel1 = (IORMManyToManyRelationship)rel;

            //given the current collection, iterate through and save, and update the parent id in junction.

            //required a list for that
            foreach (IORMEntity child in childMoList)
            {
                rel1.OnSaving(this, current, child);
                InsertOrUpdateStatement insertJunction = new InsertOrUpdateStatement(rel1.JoinTableName, true);

                insertJunction.PrimaryKeyValues.Add(new FieldSetValue(rel1.KeyMapsTo, pkvalue, ORMHelper.GetKeyFieldConverter()));
                insertJunction.Values.Add(new FieldSetValue(rel1.KeyMapsTo + "_type", current.GetType().FullName));

                insertJunction.PrimaryKeyValues.Add(new FieldSetValue(rel1.RelatedKeyMapsTo, ORMPrimaryKeyFieldAttribute.GetKeyOnObject(child, true), ORMHelper.GetKeyFieldConverter()));
                insertJunction.Values.Add(new FieldSetValue(rel1.RelatedKeyMapsTo + "_type", child.GetType().FullName));
                // Junction inserts get the foreign-key ordinal band so they follow the upserts of
                // the children they point to.
                insertJunction.ExecutionOrdinal = 100000 + statements.Count;
                statements.Add(insertJunction);
            }

            Dictionary<string, IORMEntity> currentItemsDict = new Dictionary<string, IORMEntity>();
            Array.ForEach(childMoList.OfType<IORMEntity>().ToArray(), ir => currentItemsDict[ORMPrimaryKeyFieldAttribute.GetKeyOnObject(ir, true)] = ir);



            //fetch all the existing relations and clean up the ones that have been deleted in the collections
            Dictionary<string, IORMEntity> existingItemsDict = new Dictionary<string, IORMEntity>();

            // RawDataFetch gives the entities currently related in the database for this owner
            // key, which is compared against the collection.
            Array.ForEach(rel1.RawDataFetch(pkvalue).OfType<IORMEntity>().ToArray(), ir => existingItemsDict[ORMPrimaryKeyFieldAttribute.GetKeyOnObject(ir, true)] = ir);

            foreach (var exKvPair in existingItemsDict)
            {
                if (!currentItemsDict.ContainsKey(exKvPair.Key))
                {
                    DeleteStatement delJunction = new DeleteStatement();
                    delJunction.TableName = rel1.JoinTableName;
                    FieldWhereCondition pair1 = new FieldWhereCondition(rel1.KeyMapsTo, QueryMatchType.Equals, pkvalue) { FieldConverter = ORMHelper.GetKeyFieldConverter() };
                    FieldWhereCondition pair2 = new FieldWhereCondition(rel1.RelatedKeyMapsTo, QueryMatchType.Equals, exKvPair.Value.GetPrimaryKeyValue(false)) { FieldConverter = ORMHelper.GetKeyFieldConverter() };
                    delJunction.WhereSets.Add(new AndWhereSet(pair1, pair2));
                    // Junction deletes use the 50000 band, above the upserts and below the
                    // junction inserts.
                    delJunction.ExecutionOrdinal = 50000 + statements.Count;
                    statements.Add(delJunction);

                    if (rel1.DeleteOrphans)
                    {
                        toDelete.Add(exKvPair.Value);
                    }

                }
            }

            foreach (var curKvPair in currentItemsDict)
            {
                if (!existingItemsDict.ContainsKey(curKvPair.Key))
                {
                    rel1.OnSaving(this, current, curKvPair.Value);
                }
            }
        }

        /// <summary>
        /// Syncs a many-to-many join table with one merge: the source holds the related keys and
        /// types of the collection. Unmatched source rows are inserted, and join rows of this owner
        /// that are missing from the source are deleted. Example: joins for a and b with a
        /// collection of b and c delete a, insert c and leave b. Removed entities are queued for
        /// deletion only when orphans are deleted.
        /// </summary>
        private void UpdateManyToManyRelationshipUsingMergeStatement(List<NoReturnSqlStatement> statements, List<IORMEntity> toDelete, IORMBaseRelationship rel, List<IORMEntity> childMoList, string pkvalue, IORMEntity current)
        {
            IORMManyToManyRelationship rel1 = (IORMManyToManyRelationship)rel;

            //target table
            var targetTable = rel1.JoinTableName;

            //source table

            var sourceRecords = new List<FieldSetValue[]>();
            // An empty collection still yields one all-null source row, so the merge has a source;
            // the not-null condition on inserts keeps that row from being inserted, while the
            // delete branch still removes every join of this owner.
            if (ArrayUtilities.IsEmpty(childMoList.ToArray()))
            {
                sourceRecords.Add(new FieldSetValue[]
                {
                                new FieldSetValue("sourseId", null),
                                new FieldSetValue("sourseType", null),
                });
            }
            else
            {
                foreach (var child in childMoList)
                {
                    sourceRecords.Add(new FieldSetValue[]
                    {
                                new FieldSetValue("sourseId", child.GetPrimaryKeyValue(true)),
                                new FieldSetValue("sourseType", child.GetType().FullName),
                    });
                }
            }

            var mergeSource = new SQLBaseMergeStatemenet.SourceTableDefinition()
            {
                TableName = "ORM_SOURCE_MERGE_TABLE2",
                FieldNames = new string[] { "sourseId", "sourseType" },
                Values = sourceRecords.ToArray()
            };

            // Matches on a non-null source key, a join row belonging to this owner and the related
            // key equal to the source key.
            var whereMerge = new AndWhereSet(
                    new FieldWhereCondition(DatabaseDriver.GetSafeFieldName(mergeSource.TableName, "sourseId"), QueryMatchType.IsNotNull, null),
                    new FieldWhereCondition(DatabaseDriver.GetSafeFieldName(targetTable, rel1.KeyMapsTo), pkvalue) { FieldConverter = ORMHelper.GetKeyFieldConverter() },
                    new FieldToFieldWhereCondition(DatabaseDriver.GetSafeFieldName(targetTable, rel1.RelatedKeyMapsTo),
                        DatabaseDriver.GetSafeFieldName(mergeSource.TableName, "sourseId")));


            var valuesForSave = new List<FieldSetValue>();

            valuesForSave.Add(new FieldSetValue(rel1.KeyMapsTo, pkvalue, ORMHelper.GetKeyFieldConverter()));
            valuesForSave.Add(new FieldSetValue(rel1.KeyMapsTo + "_type", current.GetType().FullName));
            valuesForSave.Add(new FieldSetExpression(rel1.RelatedKeyMapsTo, DatabaseDriver.GetSafeFieldName(mergeSource.TableName, "sourseId")));
            valuesForSave.Add(new FieldSetExpression(rel1.RelatedKeyMapsTo + "_type", DatabaseDriver.GetSafeFieldName(mergeSource.TableName, "sourseType")));

            SQLBaseMergeStatemenet mergeCollection = new SQLBaseMergeStatemenet()
            {
                TargetTable = targetTable,
                SourceTable = mergeSource,

                MergeSearchCondition = whereMerge,
                MergeNotMatchedBySource = new SQLBaseMergeStatemenet.MergeMatched
                {
                    Type = MergeMatchedType.Delete,
                },
                MergeNotMatchedByTarger = new SQLBaseMergeStatemenet.MergeNotMatched
                {
                    Values = valuesForSave.ToArray()
                },
                NotMatchedByTargetSearchCondition = new AndWhereSet(
                    new FieldWhereCondition(DatabaseDriver.GetSafeFieldName(mergeSource.TableName, "sourseId"), QueryMatchType.IsNotNull, null)
                ),
                NotMatchedBySourceSearchCondition = new AndWhereSet(
                    new FieldWhereCondition(rel1.KeyMapsTo, QueryMatchType.Equals, pkvalue)
                ),
            };

            mergeCollection.ExecutionOrdinal = 50000 + statements.Count;
            statements.Add(mergeCollection);

            Dictionary<string, IORMEntity> currentItemsDict = new Dictionary<string, IORMEntity>();
            Array.ForEach(childMoList.OfType<IORMEntity>().ToArray(), ir => currentItemsDict[ORMPrimaryKeyFieldAttribute.GetKeyOnObject(ir, true)] = ir);

            //fetch all the existing relations and clean up the ones that have been deleted in the collections
            Dictionary<string, IORMEntity> existingItemsDict = new Dictionary<string, IORMEntity>();
            Array.ForEach(rel1.RawDataFetch(pkvalue).OfType<IORMEntity>().ToArray(), ir => existingItemsDict[ORMPrimaryKeyFieldAttribute.GetKeyOnObject(ir, true)] = ir);

            if (rel1.DeleteOrphans)
            {
                foreach (var exKvPair in existingItemsDict)
                {
                    if (!currentItemsDict.ContainsKey(exKvPair.Key))
                    {
                        toDelete.Add(exKvPair.Value);
                    }
                }
            }


            foreach (var curKvPair in currentItemsDict)
            {
                if (!existingItemsDict.ContainsKey(curKvPair.Key))
                {
                    rel1.OnSaving(this, current, curKvPair.Value);
                }
            }
        }
        #endregion

        /// <summary>
        /// True only when a change was recorded for the type after the given time; a type with no
        /// recorded change gives false.
        /// </summary>
        public static bool HasValueChangedSince(global::System.Type getType, DateTime freshedDateTime)
        {
            return lastChanged.TryGetValue(getType, out var changedOn) && changedOn > freshedDateTime;
        }

        /// <summary>
        /// Uses the fast clock, so the recorded time may lag slightly behind the precise time.
        /// </summary>
        public static void SetChanged(Type t)
        {
            lastChanged[t] = DateUtilities.FastNow();
        }

        #region deleting entities

        /// <summary>
        /// Builds the audited delete of one entity's row by its key, compared through
        /// KeyFieldConverter, with the given ordinal; a null entity gives an empty list.
        /// </summary>
        private static List<DeleteStatement> GetDeleteStatementForObject(IORMEntity obj, int startingOrdinal)
        {
            List<DeleteStatement> statements = new List<DeleteStatement>();

            if (obj is null)
            {
                return statements;
            }

            ORMEntityAttribute attrib = ORMEntityAttribute.Of(obj.GetType());
            if (attrib is null)
            {
                throw new MissingORMEntityAttributeException(string.Format("type {0} does not have ORMEntityAttribute", obj.GetType()));
            }

            DeleteStatement statement;
            statement = new AuditDeleteStatement(obj)
            {
                TableName = attrib.GetTableName(obj.GetType()),
                WhereSets =
                {
                    new AndWhereSet(
                        new FieldWhereCondition(attrib.GetKeyName(obj.GetType()), QueryMatchType.Equals, ORMPrimaryKeyFieldAttribute.GetKeyOnObject(obj, true)) { FieldConverter = new KeyFieldConverter() }
                    )
                },
                ExecutionOrdinal = startingOrdinal,
            };
            statements.Add(statement);
            return statements;
        }

        /// <summary>
        /// Walks the entity graph with a stack, running BeforeDelete on each popped entity and
        /// evicting it and its header from the caches. One delete per key is added, plus junction
        /// deletes for many-to-many relationships. One-to-many children are always pushed, while
        /// many-to-many and single related entities are pushed only when their relationship
        /// cascades. Generations of all visited types are bumped at the end.
        /// </summary>
        private void BuildDeleteStatements(IORMEntity armo, ref List<DeleteStatement> statements, List<IORMEntity> entitiesToDelete)
        {
            SetChanged(armo.GetType());
            if (armo == null)
            {
                return;
            }

            this.CheckType(armo.GetType(), DatabaseDriver, true);

            List<string> deletedObjects = new List<string>();
            Stack<IORMEntity> objStack = new Stack<IORMEntity>();
            Dictionary<Type, Type> changedTypes = new Dictionary<Type, Type>();

            objStack.Push(armo);

            while (objStack.Count > 0)
            {
                IORMEntity currentObject = objStack.Pop();
                currentObject.BeforeDelete();
                changedTypes[currentObject.GetType()] = currentObject.GetType();


                var pkValue = ORMPrimaryKeyFieldAttribute.GetKeyOnObject(currentObject, true);

                // Header data shares its entity's key, so it is deleted even when that key was
                // already visited.
                if (currentObject != null && (currentObject is EntityHeaderData || !deletedObjects.Contains(pkValue)))
                {
                    deletedObjects.Add(pkValue);
                    entitiesToDelete.Add(currentObject);

                    Type T = currentObject.GetType();

                    RemoveItemFromCache(T, pkValue);

                    if (typeof(AbstractEntity).IsAssignableFrom(T))
                    {
                        RemoveItemFromCache(typeof(EntityHeaderData), pkValue);
                    }

                    ORMEntityAttribute attrib2 = ORMEntityAttribute.Of(T);
                    if (attrib2 == null)
                    {
                        throw new MissingORMEntityAttributeException(string.Format("type {0} does not have ORMEntityAttribute", T));
                    }

                    attrib2.GetTableName(T);

                    // Row deletes get ordinals counting down from int.MaxValue by statement count.
                    // Example: with no junction rows, an owner gets int.MaxValue, its first child
                    // int.MaxValue - 1 and the second int.MaxValue - 2, while junction deletes use
                    // small ordinals from the count.
                    List<DeleteStatement> extraDeletes = GetDeleteStatementForObject(currentObject, int.MaxValue - statements.Count);

                    foreach (var childData in DataUtilities.GetDataMemberAccessorsForClass(T, true))
                    {

                        Type childDataType = childData.DataType;
                        if (childDataType.IsArray)
                        {
                            childDataType = childDataType.GetElementType();
                        }

                        if (typeof(IORMBaseRelationship).IsAssignableFrom(childDataType))
                        {
                            var exValue = childData.GetValue(currentObject);
                            if(exValue is IORMBaseRelationship rel)
                            {
                                rel.SetORMManaged();
                                //list is irrelevant for one to many owning
                                if (rel is IORMManyToManyRelationship)
                                {
                                    List<IORMEntity> childMoList = new List<IORMEntity>();
                                    IORMManyToManyRelationship rel1 = (IORMManyToManyRelationship)rel;
                                    childMoList.AddRange(rel1.GetItems());

                                    //delete the junction table:
                                    DeleteStatement delJunction = new DeleteStatement();
                                    delJunction.TableName = rel1.JoinTableName;
                                    delJunction.WhereSets.Add(
                                            new AndWhereSet(new WhereCondition[]{
                                                    new FieldWhereCondition(rel1.KeyMapsTo, QueryMatchType.Equals, pkValue) { FieldConverter = ORMHelper.GetKeyFieldConverter() }
                                                })
                                        );

                                    // The junction delete removes every join row of this entity,
                                    // whichever related rows remain.
                                    delJunction.ExecutionOrdinal = statements.Count;
                                    statements.Add(delJunction);

                                    if (rel1.CascadingDelete)
                                    {
                                        //delete the child:
                                        foreach (IORMEntity child in childMoList)
                                        {
                                            if (child != null)
                                            {
                                                objStack.Push(child);
                                            }
                                        }
                                    }
                                }
                                else if (rel is IORMOneToManyRelationship)
                                {
                                    List<IORMEntity> childMoList = new List<IORMEntity>();
                                    IORMOneToManyRelationship rel1 = (IORMOneToManyRelationship)rel;
                                    childMoList.AddRange(rel1.GetItems());

                                    //delete the child
                                    foreach (IORMEntity child in childMoList)
                                    {
                                        if (child != null)
                                        {
                                            objStack.Push(child);
                                        }
                                    }
                                }
                                else if (rel is IORMRelationship)
                                {
                                    IORMRelationship rel1 = (IORMRelationship)rel;
                                    List<IORMEntity> childMoList = new List<IORMEntity>();
                                    if (rel1.EntityObject != null)
                                    {
                                        childMoList.Add(rel1.EntityObject);
                                    }
                                    //delete the child
                                    if (rel1.CascadingDelete && childMoList.Count > 0 && childMoList[0] != null)
                                    {
                                        objStack.Push(childMoList[0]);
                                    }
                                }
                            }
                        }

                    }

                    // The entity's own delete is added after the junction deletes found among its
                    // members.
                    statements.AddRange(extraDeletes);
                }  // not deleted.

            }// iterate object stack.

            Array.ForEach(changedTypes.Keys.ToArray(), t => UpdateGeneration(t));
        }
        #endregion

        #region object generation

        /// <summary>
        /// UTC ticks let callers compare generations by size.
        /// </summary>
        public static void UpdateGeneration(Type t)
        {
            generation[t] = DateTime.UtcNow.Ticks;
        }


        public static long GetCurrentGeneration(Type t)
        {
            long val = long.MinValue;
            generation.TryGetValue(t, out val);
            return val;
        }

        #endregion

        #region transaction methods

        /// <summary>
        /// The live per-thread connection, or null outside a transaction.
        /// </summary>
        public ConnectionInfo GetCurrentTransaction()
        {
            return currentConnection.Value;
        }

        /// <summary>
        /// True from the first StartTransaction until the outermost Commit or any Rollback.
        /// </summary>
        public bool InTransaction()
        {
            return currentConnection.Value != null;
        }

        #endregion

        /// <summary>
        /// One stored row per checked type and database: the type's assembly size and write ticks
        /// at the last check and the error from it, if any. The key is the type's full name, and
        /// IsValid means no error was recorded.
        /// </summary>
        [Serializable]
        [ORMEntity("ObjectStructureCheck", DoNotUpdatePeerCache = true)]
        public class LastCheckTime : BaseORMEntity
        {
            [ORMPrimaryKeyField]
            private string typeName;

            [ORMField]
            private long dllSize;

            [ORMField]
            private long dllDate;

            [ORMField]
            private string errorMessage;

            /// <summary>
            /// Set when the record is created and refreshed only through UpdateCheckDateTime.
            /// </summary>
            [ORMField]
            private long checkDateTime = DateUtilities.Now().Ticks;

            public LastCheckTime()
            {
            }

            public LastCheckTime(Type t, long dllSize, long dllDate)
            {
                typeName = t.FullName;
                this.dllSize = dllSize;
                this.dllDate = dllDate;
            }

            public string TypeName
            {
                get { return typeName; }
                set { typeName = value; }
            }

            public long DllSize
            {
                get { return dllSize; }
                set { dllSize = value; }
            }

            public long DllDate
            {
                get { return dllDate; }
                set { dllDate = value; }
            }

            public long CheckDateTime
            {
                get { return checkDateTime; }
            }

            public void UpdateCheckDateTime()
            {
                checkDateTime = DateUtilities.Now().Ticks;
            }

            public bool IsValid
            {
                get { return errorMessage == null; }
            }

            public string ErrorMessage
            {
                get { return errorMessage; }
                internal set { errorMessage = value; }
            }
        }

        /// <summary>
        /// In-memory, time-bound cache used only for header data, whatever the header type's cache
        /// policy says. Put without a key stores the value under a new Guid, the peer-notification
        /// flag is ignored, and GetCount reports 0 when the cache lists no keys.
        /// </summary>
        private class EntityHeaderCache : ICache<IORMEntity>, ICacheCore
        {
            private TimeBoundCache<string, IORMEntity> cache = new TimeBoundCache<string, IORMEntity>(TimeSpan.FromSeconds(120), TimeSpan.FromSeconds(600));

            public string CacheFillFlow { get; set; }

            public ICacheFillProcessor CacheFillProcessor { get; set; }

            public string CacheName { get; set; }

            public IORMEntity Get(string id)
            {
                return cache[id];
            }

            public string Put(string id, IORMEntity val)
            {
                cache[id] = val;
                return id;
            }

            public string Put(string id, IORMEntity val, bool notifyPeerOnInitialAdd)
            {
                return Put(id, val);
            }

            public string Put(IORMEntity val)
            {
                string id = Guid.NewGuid().ToString();
                cache[id] = val;
                return id;
            }

            public IORMEntity[] GetAll()
            {
                return cache.AllValues;
            }

            public IORMEntity[] GetAllRaw()
            {
                return GetAll();
            }

            public Type GetCacheType()
            {
                return typeof(IORMEntity);
            }

            public string[] ListIds()
            {
                return cache.AllKeys;
            }

            public void Remove(string id)
            {
                cache.Remove(id);
            }

            public void RemoveAll()
            {
                cache.RemoveAll();
            }

            public long GetCount()
            {
                string[] ids = ListIds();
                if (ids == null)
                {
                    return 0;
                }

                return ids.Length;
            }
        }

        private enum TypeCheckResult
        {
            NotSure = 0,
            Current = 1,
        }

    }
}
