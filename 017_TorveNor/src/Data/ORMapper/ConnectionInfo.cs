using System;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System.Collections.Generic;
using System.Data;
namespace TorveNor.Data.ORMapper
{
    // helper method that manages defining and holding the enviroment for a connection.
    // this class is basic a wrapper for a IDBConnection and IDBTraction so that two transactions
    // that are part of a larger transaction will use the same connection and be correctly
    // managed in a transaction sense
        public class ConnectionInfo
        {            
                    /// <summary>
                    /// One ConnectionInfo holds a stack of levels. Nested levels reuse the outer
                    /// connection and transaction, and a physical commit happens only when the
                    /// outermost transactional level is popped.
                    /// </summary>
                    private readonly IORMDatabaseInterface _db;
        private readonly string _connectionString;
        #region members

        // this is the transaction holder and there can be more than one
        private readonly Stack<TransactionLevelHolder> holder = new Stack<TransactionLevelHolder>();

        private SyncDictionary<string,object> connectionObjects = new SyncDictionary<string, object>();

        private SyncDictionary<string,object> updatedObjects = new SyncDictionary<string, object>();
        
        #endregion
        /// <summary>
        /// -1 means no timeout was set. GetConnectionTimeout uses this value only when it is
        /// greater than 1.
        /// </summary>
        private int timeoutInSeconds = -1;

        /// <summary>
        /// Constuctor for this connection info, takes in the database interface used to create connections, the connection string
        /// and the isolation level of the first transaction level
        /// </summary>
        /// <param name="db">The database interface used to create new connections</param>
        /// <param name="connectionString">The string used to connect</param>
        /// <param name="level">The isolation level of the transaction; Chaos means no transaction</param>
        /// <param name="name">The name of the transaction level</param>
        public ConnectionInfo(IORMDatabaseInterface db, string connectionString, IsolationLevel level, string name = null)
        {
            _db = db;
            _connectionString = connectionString;
            // The first level is pushed here, so a new instance is always in a transaction, and
            // its connection is opened at construction.
            IncrementTranCount(level, name);
        }
        #region properties

        public SyncDictionary<string,object> ConnectionObjects
        {
            get
            {
                return connectionObjects;
            }
        }

        public SyncDictionary<string,object> UpdatedObjects
        {
            get
            {
                return updatedObjects;
            }
        }

        /// <summary>
        /// Gets the write connection to be used in this operation, it makes a new transactionLevelHolder per level of transaction
        /// for each new transaction level needed to create for this operation, but reuses the existing IDBConnection.  each new
        /// TransactionHolder wraps the old IDBTransaction but it is the same IDBTransaction because of the internal management of the level
        /// of the transaction.  This keeps track of whether the commit of rollback should really happend or if it is wrapped in another level
        /// of trasaction
        /// </summary>
        public IDbConnection WriteConnection
        {
            get
            {
                // Reads and writes always share the current level's connection.
                return ReadConnection;
            }
        }
        /// <summary>
        /// Gets the read connection to be used in this operation, it makes a new transactionLevelHolder per level of transaction
        /// for each new transaction level needed to create for this operation, but reuses the existing IDBConnection.  each new
        /// TransactionHolder wraps the old IDBTransaction but it is the same IDBTransaction because of the internal management of the level
        /// of the transaction.  ThisThis keeps track of whether the commit of rollback should really happend or if it is wrapped in another level
        /// of trasaction
        /// </summary>
        public IDbConnection ReadConnection
        {
            get
            {
                if (!IsInTransaction())
                    return null;
                
                var transactionLevelHolder = holder.Peek();
                
                if (transactionLevelHolder == null)
                    return null;

                return transactionLevelHolder.Connection;
                
            }
        }
        #endregion

        /// <summary>
        /// Removes the current transaction, gets the next transaction in the stack and calls commit on it, the previous
        /// transaction is then wrapped with the next ones transaction object and waits its turn for a commit or rollback.
        /// this mimics the ADO.NET transaction with regard to connecting transactions.
        /// </summary>
        internal TransactionLevelHolder CommitAndGetTransactionHolder(string name = null)
        {
            // if something should have committed, then an exception would have been throw already, if there is not trasaction in the trasaction 
            // holder its because this operation doesn't have it, just return.
            if (!IsInTransaction())
                return null;
           
            // gets the current holder from the stack
            TransactionLevelHolder oldHolder = holder.Pop();

            // process any transaction, if there is no transaction, do nothing...
            if (oldHolder.Transaction != null)
            {
                // if not transaction holder exists or the next levels transaction isn't the same
                // then a new transaction object was created so commit it and dispose
                if (holder.Count == 0 || holder.Peek().Transaction == null)
                {
                    // A transaction whose Connection is null has already been ended by the
                    // provider, typically through an earlier rollback or failure. The connection
                    // is closed and the commit reported as failed.
                    if (oldHolder.Transaction.Connection != null)
                    {
                        // commit the transaction and dispose of it
                        try
                        {
                            oldHolder.Transaction.Commit();
                        }
                        catch
                        {
                            oldHolder.Connection.Close();
                            throw;
                        }
                        
                    }
                    else
                    {
                        oldHolder.Connection.Close();
                        throw new LoggedException($"Transaction {name} is doomed");
                    }
                    // The connection is closed only when this level owned the transaction. Inner
                    // levels leave the shared connection open.
                    oldHolder.Connection.Close();
                }
            }
            else
            {
                // dispose the current connection it will throw an exception if something bad is going on.
                // only close the connection if it wasn't in a transaction but the holder
                // is empty
                if(holder.Count == 0)
                    oldHolder.Connection.Close();
            }

            // return the current transactionHolder
            return oldHolder;
        }
        /// <summary>
        /// Called when a commit is being done
        /// </summary>
        /// <param name="name"></param>
        public  void Commit(string name = null)
        {
            CommitAndGetTransactionHolder(name);
        }

        /// <summary>
        /// Called when a rollback is being done 
        /// </summary>
        /// <param name="name"></param>
        public  void Rollback(string name = null)
        {
            RollbackGetTransactionHolder(name);
        }
        /// <summary>
        /// This method runs the rollback operation
        /// </summary>
        public TransactionLevelHolder RollbackGetTransactionHolder(string name = null)
        {
            // check if peek will throw exception if the Rollback was already called
            // this check does not throw an exception, only an exception for a real error
            if (!IsInTransaction())
                return null;

            // returns the last holder put on the stack, but should be the current transaction level holder
            // and then returns the connection and transaction objects in it so we can rollback

            

            TransactionLevelHolder current = holder.Pop();
            TransactionLevelHolder result = current;

            // A mismatched name is only logged. The rollback still unwinds regardless of which
            // level the caller meant.
            if (current.Name != name)
                new Log("Connections").Error($"Rollback was different name {current.Name}:{name}");

            bool doneWithTransaction = false;
            // A rollback unwinds the whole stack, not just one level. Every remaining level is
            // popped and its connection closed, leaving IsInTransaction false.
            while (current != null)
            {
                // Nested levels share one transaction object, so it is rolled back once. A second
                // call would fail on a transaction that has already ended.
                if (!doneWithTransaction && current.Transaction != null)
                {
                    // only the first transaction found is rolled back
                    doneWithTransaction = true;
                    if (current.Transaction.Connection != null)
                    {
                        current.Transaction.Rollback();
                    }
                }

                if (current.Connection.State == ConnectionState.Open)
                    current.Connection.Close();

                var previousGoodStacker = IsInTransaction() ? holder.Pop() : null;

                current = previousGoodStacker;
            }

            // return the holder for information
            return result;
        }
       /// <summary>
       /// method to peek at the stack to see if there is a transation present.
       /// </summary>
       /// <returns></returns>
        public bool IsInTransaction()
        {
            return holder.Count > 0;
        }

        #region methods

        /// <summary>
        /// This method decides if a new set of transaction objects need to be created and pushed on the stack
        /// or if it can use the last pair of connection and transaction objects.  If it can reuse that holder then it
        /// uses the same connection object and wraps that transaction in a new transaction object, if the previous holder did not
        /// have a transaction wrapped in it, then a new transaction is created and a new holder is pushed onto the stack.
        /// </summary>
        /// <param name="transactionType">Type of the transaction.</param>
        /// <returns></returns>
        /// <remarks>This provide real sub trasactions were as most products return the full provide.</remarks>
        public void IncrementTranCount(IsolationLevel transactionType, string name = null)
        {
            // first check to see if there is a holder in the stack
            if (this.holder.Count == 0)
            {
                // The first level always opens a new connection. Chaos is taken to mean a
                // connection without a transaction.
                var transactionHolder = new TransactionLevelHolder { Name = name,Connection =  new TorsanixDBConnection(this._db.CreateConnection(this._connectionString))};
                // create a new stuff
                transactionHolder.Connection.Open();
                if (transactionType != System.Data.IsolationLevel.Chaos)
                {
                    transactionHolder.Transaction = transactionHolder.Connection.BeginTransaction(transactionType);
                    // The wrapper keeps the transaction so that every command created from it is
                    // enlisted automatically.
                    transactionHolder.Connection.transaction = transactionHolder.Transaction;
                }
                holder.Push(transactionHolder);
            }
            else
            {
                // we have a last holder, so see if it has a transactions
                
                if (this.holder.Peek().Transaction == null
                    && transactionType != System.Data.IsolationLevel.Chaos)
                {
                    // there was not transaction on the last holder, so create a new one and add it to the stack
                    var transactionHolder = new TransactionLevelHolder
                                                {                                                    
                                                    Connection = new TorsanixDBConnection(this._db.CreateConnection(this._connectionString)),
                                                    Name = name
                                                };
                    transactionHolder.Connection.Open();
                    transactionHolder.Transaction = transactionHolder.Connection.BeginTransaction(transactionType);
                    transactionHolder.Connection.transaction = transactionHolder.Transaction;
                    holder.Push(transactionHolder);
                }
                else
                {
                    // Otherwise the level reuses the outer connection and transaction. The
                    // requested isolation level is ignored, and so is a nested Chaos request
                    // inside a transaction.
                    var transactionHolder = new TransactionLevelHolder
                                                {
                                                    Connection = this.holder.Peek().Connection,
                                                    Transaction = this.holder.Peek().Transaction,
                                                    Name = name
                                                };
                    holder.Push(transactionHolder);
                }
            }
        }

        #endregion

        /// <summary>
        /// Gets or sets the current database timeout.
        /// </summary>
        /// <value>The timeout in seconds.</value>
        public int TimeoutInSeconds
        {
            get { return timeoutInSeconds; }
            set { timeoutInSeconds = value; }
        }

        public IDbTransaction Transaction
        {
            get
            {
                // Peek throws when the stack is empty, so this is valid only while IsInTransaction
                // is true.
                return this.holder.Peek().Transaction;
            }
        }

        public void AddOnCompleteTrigger(ITransactionCompleteAction job)
        {
            // Triggers are silently dropped when the current level has no transaction. Peek still
            // throws if the stack is empty.
            if (this.holder.Peek()?.Transaction == null)
                return;
            
            // The trigger attaches to the current level's holder, not to the holder that owns the
            // transaction.
            this.holder.Peek().AddOnCompleteTrigger(job);

        }

        public void AddOnCancelTrigger(ITransactionCompleteAction job)
        {
            if (this.holder.Peek()?.Transaction == null)
                return;
            
            this.holder.Peek().AddOnCancelTrigger(job);
        }
    }
    
    public class TransactionLevelHolder
    {
        private IDbTransaction transaction;

        private TorsanixDBConnection connection;

        private List<ITransactionCompleteAction> onCompleteActions; 
        private List<ITransactionCompleteAction> onCancelActions; 

        public IDbTransaction Transaction
        {
            get
            {
                return transaction;
            }
            set
            {
                transaction =value;
            }
        }
        public TorsanixDBConnection Connection
        {
            get
            {
                return connection;
            }
            set
            {
                connection = value;
            }
        }

        public string Name { get; set; }

        public void AddOnCompleteTrigger(ITransactionCompleteAction job)
        {
            if (this.onCompleteActions == null)
                this.onCompleteActions = new List<ITransactionCompleteAction>();
            
            this.onCompleteActions.Add(job);
        }

        public void AddOnCancelTrigger(ITransactionCompleteAction job)
        {
            if (this.onCancelActions == null)
                this.onCancelActions = new List<ITransactionCompleteAction>();
            
            this.onCancelActions.Add(job);
        }

        public void ExecuteOnCompleteActions()
        {
            if (this.onCompleteActions != null)
            {
                // make sure to only run them if we can, optimization for no trigger
                System.Array.ForEach(this.onCompleteActions.ToArray(), a => a.Run());
            }
        }

        public void ExecuteOnCancelActions()
        {
            if (this.onCancelActions != null)
            {
                // make sure to only run them if we can, optimization for no trigger
                System.Array.ForEach(this.onCancelActions.ToArray(), a => a.Run());
            }
        }
    }

    /// <summary>
    /// Wraps a provider connection so commands it creates carry the active transaction, which
    /// IDbCommand does not do by itself.
    /// </summary>
    public class TorsanixDBConnection : IDbConnection, DBConnectionWrapper
    {
        private IDbConnection realConnection;
        internal IDbTransaction transaction;

        public TorsanixDBConnection(IDbConnection realConnection)
        {
            this.realConnection = realConnection;
        }
        public void Dispose()
        {
            this.realConnection.Dispose();
        }

        public IDbTransaction BeginTransaction()
        {
            this.transaction = realConnection.BeginTransaction();
            return transaction;
        }

        public IDbTransaction BeginTransaction(IsolationLevel il)
        {
            transaction = realConnection.BeginTransaction(il);
            return transaction;
        }

        public void Close()
        {
            realConnection.Close();
        }

        public void ChangeDatabase(string databaseName)
        {
            realConnection.ChangeDatabase(databaseName);
        }

        public IDbCommand CreateCommand()
        {
            var command = realConnection.CreateCommand();
            
            // The stored transaction is never cleared by this class, so after a commit or rollback
            // new commands still reference the ended transaction.
            if(transaction != null)
                command.Transaction = transaction;

            return command;
        }

        public void Open()
        {
            realConnection.Open();
        }

        public string ConnectionString
        {
            get { return realConnection.ConnectionString;}
            set { realConnection.ConnectionString = value; }
        }

        public int ConnectionTimeout
        {
            get { return realConnection.ConnectionTimeout; }
        }

        public string Database
        {
            get { return this.realConnection.Database; }
        }

        public ConnectionState State
        {
            get { return realConnection.State; }
        }

        /// <summary>
        /// Unwraps nested wrappers recursively until it reaches the provider's own connection.
        /// </summary>
        public IDbConnection GetNativeConnection()
        {
            var wrapper = this.realConnection as DBConnectionWrapper;
            if (wrapper == null)
                return this.realConnection;
            
            return wrapper.GetNativeConnection();
        }
    }

    public static class ConnectionUtilities
    {
        public static int GetConnectionTimeout()
        {
            if (DynamicORM.currentConnection.Value != null && DynamicORM.currentConnection.Value.TimeoutInSeconds>1)
            {
                return DynamicORM.currentConnection.Value.TimeoutInSeconds;
            }
            return TorveNor.ServiceLayer.Settings.GetSettings().DefaultDatabaseQueryTimeout;           
        }

        public static bool IsConnection<T>(IDbConnection connection) where T:class
        {
            if (connection is T)
            {
                return true;
            }

            if (!(connection is DBConnectionWrapper wrapper))
                return false;

            var nativeConnection = wrapper.GetNativeConnection();
            return nativeConnection is T;
        }

        public static T ConvertTo<T>(IDbConnection connection) where T : class
        {
            if (IsConnection<T>(connection))
            {
                // A direct match is returned first. Otherwise the native connection is returned,
                // which IsConnection has already confirmed is a T.
                return connection as T ?? (connection as DBConnectionWrapper).GetNativeConnection() as T;
            }

            throw new InvalidCastException();
        }
    }
}
