/*
 * Wraps a connection so that a failed Open can retry once with a backup connection string supplied
 * by an IConnectionStringHolder. On the first failure, if the holder allows it, it switches the
 * holder to recovery mode, puts the new string on the same inner connection and opens again. A
 * successful retry raises StringConnectionChanged with the old and new strings; a failed one
 * throws, with the second error inside. Open is serialised per instance by a private lock; other
 * members pass straight through.
 */
using System;
using System.Data;
using TorveNor.Utilities;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public class DoubleConnectionStringConnection : IDbConnection, DBConnectionWrapper
    {
        /// <summary>
        /// Raised only after a backup connection has opened, with the string in use before the
        /// switch and the one now in use.
        /// </summary>
        public event StringConnectionChangedEventHandler StringConnectionChanged;
        protected void OnStringConnectionChanged(string oldConnectionString, string newConnectionString)
        {
            if (this.StringConnectionChanged != null)
                StringConnectionChanged(oldConnectionString, newConnectionString);
        }

        private readonly Log _log = new Log("DoubleConnectionStringConnection");
        /// <summary>
        /// Per-instance lock, so only concurrent Open calls on this same wrapper are serialised.
        /// </summary>
        private readonly object _lockOpen = new object();
        private IDbConnection _connection;
        private readonly IConnectionStringHolder _connStringHolder;

        public DoubleConnectionStringConnection(IDbConnection con, IConnectionStringHolder connStringHolder)
        {
            _connection = null;
            if (con == null)
            {
                throw new ArgumentNullException("con");
            }
            _connection = con;
            // The holder is not null-checked; Open only touches it after a first failure.
            _connStringHolder = connStringHolder;
        }

        public IDbConnection GetNativeConnection()
        {
            if (_connection is DBConnectionWrapper)
                return ((DBConnectionWrapper)_connection).GetNativeConnection();
            else
                return _connection;
        }

        #region IDbConnection Members

        public IDbTransaction BeginTransaction(IsolationLevel il)
        {
            return _connection.BeginTransaction(il);
        }

        public IDbTransaction BeginTransaction()
        {
            return _connection.BeginTransaction();
        }

        public void ChangeDatabase(string databaseName)
        {
            _connection.ChangeDatabase(databaseName);
        }

        public void Close()
        {
            _connection.Close();
        }

        public string ConnectionString
        {
            get
            {
                return _connection.ConnectionString;
            }
            set
            {
                _connection.ConnectionString = value;
            }
        }

        public int ConnectionTimeout
        {
            get { return _connection.ConnectionTimeout; }
        }

        public IDbCommand CreateCommand()
        {
            // Commands are returned unwrapped, with no logging or failover of their own.
            return _connection.CreateCommand();
        }

        public string Database
        {
            get { return _connection.Database; }
        }

        public void Open()
        {
            lock (_lockOpen)
            {
                try
                {
                    _connection.Open();
                }
                catch (Exception firstEx)
                {
                    // The holder decides whether a retry is allowed; if not, the first error is
                    // wrapped and rethrown.
                    if (_connStringHolder.CanUseBackupConnectionString())
                    {
                        _log.Warn("Connection was fail using the primary connection string. Try to switch to the backup connection string. Error : {0}",
                            firstEx.Message);

                        // Read before switching so that the event can report which string was
                        // abandoned.
                        var oldConnectionString = _connStringHolder.GetCurrentConnectionString();
                        
                        _connStringHolder.SwitchToRecoveryMode();
                        // Assigning through the property updates the same inner connection, which
                        // is then opened again.
                        ConnectionString = _connStringHolder.GetCurrentConnectionString();

                        try
                        {
                            _connection.Open();

                            _log.Warn("Backup connection is opened");
                            this.OnStringConnectionChanged(oldConnectionString, _connStringHolder.GetCurrentConnectionString());
                        }
                        catch (Exception secondEx)
                        {
                            // The holder stays in recovery mode after this failure, so the backup
                            // string remains the current one. The log records the first error,
                            // while the thrown exception carries the second.
                            _log.Error(firstEx, "Creating connection error using the secondary connection string");
                            throw new Exception("Creating connection using the secondary connection string", secondEx);
                        }

                    }
                    else
                        throw new Exception("Creating connection error", firstEx);
                }
            }
        }

        public ConnectionState State
        {
            get { return _connection.State; }
        }
        #endregion

        #region Implementation of IDisposable

        public void Dispose()
        {
            _connection.Dispose();
        }
        #endregion
    }
}
