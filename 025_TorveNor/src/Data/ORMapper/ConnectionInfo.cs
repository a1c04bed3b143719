/*
 * Tracks nested transaction scopes on one logical connection as a stack of TransactionLevelHolder
 * entries. IncrementTranCount pushes a level, opening a new connection and transaction only when
 * needed and otherwise sharing the level below. Commit pops one level and commits and closes only
 * at the level that owns the transaction, while Rollback unwinds the whole stack. The read and
 * write connections, the current transaction and the trigger registration all refer to the top of
 * the stack, and each level carries its own lists of completion and cancel actions.
 */
using System;
using System.Collections.Generic;
using System.Data;
using TorveNor.Utilities.Data;
using TorveNor.Data.ORMapper.DatabaseDrivers;


namespace TorveNor.Data.ORMapper
{
    /// <summary>
    /// The constructor already pushes the first level, so a new instance starts with
    /// IsInTransaction true.
    /// </summary>
    public class ConnectionInfo
    {
        private readonly IORMDatabaseInterface _db;
        private readonly string _connectionString;
        private Stack<TransactionLevelHolder> holder = new Stack<TransactionLevelHolder>();
        /// <summary>
        /// Object maps exposed to callers; this class only holds them.
        /// </summary>
        private  SyncDictionary<string, object> connectionObjects = new SyncDictionary<string, object>();
        private SyncDictionary<string, object> updatedObjects = new SyncDictionary<string, object>();
        private int timeoutInSeconds = -1;

        public ConnectionInfo(IORMDatabaseInterface db, string connectionString, IsolationLevel level, string name = null)
        {
            _db = db;
            _connectionString = connectionString;
            this.IncrementTranCount(level, name);           
        }

        public SyncDictionary<string, object> ConnectionObjects => this.connectionObjects;
        public SyncDictionary<string, object> UpdatedObjects => this.updatedObjects;
            
        /// <summary>
        /// Reads and writes share the top level's connection.
        /// </summary>
        public IDbConnection WriteConnection
        {
            get { return this.ReadConnection; }
        }

        public IDbConnection ReadConnection
        {
            get
            {
                // Returns null once every level has been committed or rolled back.
                if (!IsInTransaction())
                {
                    return null;
                }
                var currentHolder = holder.Peek();
                return currentHolder == null ? null : currentHolder.Connection;
            }
        }

        /// <summary>
        /// Pops one level. The commit runs only when the popped level has a transaction and there
        /// is either no level below or one without a transaction, meaning this level opened it;
        /// levels that share a parent's transaction only pop. Returns the popped level, or null
        /// when no level is open.
        /// </summary>
        internal TransactionLevelHolder CommitAndGetTransactionHolder(string name = null)
        {
            if (!IsInTransaction())
                return null;

            var currentHolder = holder.Pop();

            //We need to call Commit only once. we can't call commit
            //on nested connections.
            if (currentHolder.Transaction != null)
            {
                // Example: an outer ReadCommitted level and an inner level that shares it;
                // committing the inner one finds a transaction below and only pops, and committing
                // the outer one finds an empty stack and commits.
                if ((holder.Count == 0) || holder.Peek().Transaction == null)
                {
                    if (currentHolder.Transaction != null)
                    {
                        // since transactions were added as nested connectioninfo.
                        // currentHolder.Transaction.Connection will only be null if the transaction is doomed
                        // A transaction becomes doomed and the connection is broken if we wait too long to commit a transaction with 
                        // nested connections.
                        if (currentHolder.Transaction.Connection != null) {
                            try
                            {
                                currentHolder.Transaction.Commit();
                            }
                            catch
                            {
                                // The connection is closed before the failure is rethrown, so it
                                // is not left open.
                                currentHolder.Connection.Close();
                                throw;
                            }
                        }
                        else {
                            
                            // A doomed transaction cannot be committed, so the connection is
                            // closed and the commit is reported as failed.
                            currentHolder.Connection.Close();
                            throw new Exception(string.Format("Transaction {0} is doomed", name));
                            
                        }
                    }
                    currentHolder.Connection.Close();
                }
            }
            else if (holder.Count == 0)
            {
                // A level opened with Chaos has no transaction; its connection is closed when it
                // is the last level.
                currentHolder.Connection.Close();
            }
            return currentHolder;
        }

        public void Commit(string name = null)
        {
            this.CommitAndGetTransactionHolder(name);
        }

        public void Rollback(string name = null)
        {
            this.RollbackGetTransactionHolder(name);
        }

        /// <summary>
        /// Unlike commit, rollback does not stop at one level: it logs a name mismatch, then pops
        /// every remaining level, rolls back the first transaction it meets, and closes each
        /// connection that is still open.
        /// </summary>
        public TransactionLevelHolder RollbackGetTransactionHolder(string name = null)
        {
            if (!IsInTransaction())
                return null;
            
            var currentHolder = holder.Pop();
            if (currentHolder.Name != name)
            {
                new Log("Connections").Error(string.Format("Rollback was different name {0}:{1}", currentHolder.Name, name));
            }

            var rolledback = false;
            while (currentHolder != null)
            {
                if (!rolledback && currentHolder.Transaction != null)
                {
                    rolledback = true;
                    // since transactions were added as nested connectioninfo.
                    // currentHolder.Transaction.Connection will only be null if the transaction is doomed
                    // A transaction becomes doomed and the connection is broken if we wait too long to commit a transaction with 
                    // nested connections.
                    if (currentHolder.Transaction.Connection != null) { 
                        currentHolder.Transaction.Rollback();
                    }
                }
                // Levels that share a connection would close it again and again; the state check
                // skips a connection that is already closed.
                if (currentHolder.Connection.State == ConnectionState.Open)
                    currentHolder.Connection.Close();

                // Popping continues until the stack is empty.
                currentHolder = IsInTransaction() ? holder.Pop() : null;
            }
            return currentHolder;
        }

        public bool IsInTransaction()
        {
            return holder.Count != 0;
        }

        /// <summary>
        /// Opens a scope. With an empty stack it opens a new connection, with a transaction unless
        /// the level is Chaos. If the top level has no transaction and one is requested, a separate
        /// connection is opened for it. In every other case the new level shares the top level's
        /// connection and transaction, so nesting never begins a second transaction on a connection
        /// that already has one.
        /// </summary>
        public void IncrementTranCount(
            IsolationLevel transactionType, 
            string name = null)
        {
            if (holder.Count == 0)
            {
                TransactionLevelHolder newLevel = new TransactionLevelHolder() { Name = name, Connection = new DecisionsDBConnection(this._db.CreateConnection(this._connectionString)) };
                newLevel.Connection.Open();
                // IsolationLevel.Chaos is used here to mean a level without a transaction.
                if (transactionType != IsolationLevel.Chaos)
                {
                    newLevel.Transaction = newLevel.Connection.BeginTransaction(transactionType);                    
                    // Stores the transaction on the wrapper so the commands it creates join that
                    // transaction.
                    newLevel.Connection.transaction = newLevel.Transaction;
                }
                holder.Push(newLevel);
            }
            else if (holder.Peek().Transaction == null && transactionType != IsolationLevel.Chaos)
            {

                TransactionLevelHolder newLevel = new TransactionLevelHolder() { Connection = new DecisionsDBConnection(this._db.CreateConnection(this._connectionString)), Name = name };
                newLevel.Connection.Open();
                newLevel.Transaction = newLevel.Connection.BeginTransaction(transactionType);
                newLevel.Connection.transaction = newLevel.Transaction;
                holder.Push(newLevel);
            }
            else
            {
                TransactionLevelHolder newLevel = new TransactionLevelHolder() { Connection = holder.Peek().Connection, Transaction = holder.Peek().Transaction, Name = name };
                holder.Push(newLevel);
            }
        }

        public int TimeoutInSeconds
        {
            get { return timeoutInSeconds; }
            set { timeoutInSeconds = value; }
        }
        
        public IDbTransaction Transaction
        {
            // Stack.Peek throws InvalidOperationException when no level is open.
            get { return holder.Peek().Transaction; }
        }

        public void AddOnCompleteTrigger(ITransactionCompleteAction job)
        {
            // The action is kept only when the top level has a transaction and is dropped
            // otherwise; nested levels are separate holder objects, so it is tied to the current
            // level, not the outermost one.
            if (holder.Peek()?.Transaction != null)
                holder.Peek().AddOnCompleteTrigger(job);
        }
        public void AddOnCancelTrigger(ITransactionCompleteAction job)
        {
            if (holder.Peek()?.Transaction != null)
                holder.Peek().AddOnCancelTrigger(job);
        }
    }

    /// <summary>
    /// One stack entry: a connection, an optional transaction and lazily created action lists.
    /// </summary>
    public class TransactionLevelHolder
    {
        private IDbTransaction transaction;
        private DecisionsDBConnection connection;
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
                transaction = value;
            }
        }

        public DecisionsDBConnection Connection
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
            // The lists are created on first use, so levels without triggers allocate nothing.
            if (onCompleteActions == null)
                onCompleteActions = new List<ITransactionCompleteAction>();
            onCompleteActions.Add(job);
        }
        public void AddOnCancelTrigger(ITransactionCompleteAction job)
        {
            if (onCancelActions == null)
                onCancelActions = new List<ITransactionCompleteAction>();
            onCancelActions.Add(job);
        }
        public void ExecuteOnCompleteActions()
        {
            if (onCompleteActions != null)
                Array.ForEach(onCompleteActions.ToArray(), a => a.Run());
        }
        public void ExecuteOnCancelActions()
        {
            if (onCancelActions != null)
                Array.ForEach(onCancelActions.ToArray(), a => a.Run());
        }
    }
}
