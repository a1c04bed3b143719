/*
 * Wraps a connection and forwards every member to it, adding a fallback on Open. If the first open
 * fails and the connection string holder allows a backup, it switches the holder to recovery mode,
 * loads the holder's new current string into the connection, and opens again. After that second
 * open succeeds, StringConnectionChanged is raised with the old and new strings. Any failure that
 * is not recovered surfaces as a LoggedException.
 */
using System;
using System.Data;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public class DoubleConnectionStringConnection : IDbConnection, DBConnectionWrapper
    {
		/// <summary>
		/// Inner connection; it may itself be a wrapper, which GetNativeConnection looks through.
		/// </summary>
		private IDbConnection _connection = null;
        /// <summary>
        /// Decides whether a backup is allowed and which string is current. It is not null-checked
        /// and is first used when an Open fails.
        /// </summary>
        private readonly IConnectionStringHolder _connStringHolder;

        /// <summary>
        /// Raised only after an open on the backup string has succeeded.
        /// </summary>
        public event StringConnectionChangedEventHandler StringConnectionChanged;

        /// <summary>
        /// Does nothing when there are no subscribers.
        /// </summary>
        protected void OnStringConnectionChanged(string oldConnectionString, string newConnectionString)
        {
            if (StringConnectionChanged != null)
                StringConnectionChanged(oldConnectionString, newConnectionString);
		}

        private readonly Log _log = new Log("DoubleConnectionStringConnection");
        private readonly object _lockOpen = new object();

        /// <summary>
        /// A null connection is rejected; the holder is accepted as given.
        /// </summary>
        public DoubleConnectionStringConnection(IDbConnection con, IConnectionStringHolder connStringHolder)
        {
            _connection = null;
            if (con == null)
            {
                throw new ArgumentNullException("con");
            }
            _connection = con;
            _connStringHolder = connStringHolder;
        }

        #region DBConnectionWrapper Members

        /// <summary>
        /// Asks the inner wrapper for its native connection, so nested wrappers unwrap all the way
        /// down; a plain connection is returned as is.
        /// </summary>
        public IDbConnection GetNativeConnection()
        {
            DBConnectionWrapper connection = _connection as DBConnectionWrapper;
            if (connection != null)
                return connection.GetNativeConnection();
            else
                return _connection;
        }

        #endregion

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
            get
            {
                return _connection.ConnectionTimeout;
            }
        }

        public IDbCommand CreateCommand()
        {
            return _connection.CreateCommand();
        }

        public string Database
        {
            get
            {
                return _connection.Database;
            }
        }

        public void Open()
        {
            // Serialises Open calls on this instance, so the switch to the backup string and the
            // retry happen one caller at a time.
            lock (_lockOpen)
                try
                {
                    _connection.Open();
                }
                catch (Exception ex)
                {
                    // Without a backup allowed, the first failure is wrapped and thrown with no
                    // retry.
                    if (_connStringHolder.CanUseBackupConnectionString())
                    {
                        _log.Warn("Connection failed using the primary connection string. Try to switch to the backup connection string. Error : {0}",
                                  ex.Message);

                        // Captured before switching so the event can report both the old and new
                        // strings.
                        var oldConnectionString = _connStringHolder.GetCurrentConnectionString();

                        // The switch must come before reading the current string; reading first
                        // would load the primary string again.
                        _connStringHolder.SwitchToRecoveryMode();

                        // Sets the string through this class's property, which writes it onto the
                        // inner connection.
                        ConnectionString = _connStringHolder.GetCurrentConnectionString();

                        try
                        {
                            _connection.Open();
                            _log.Warn("Backup connection is opened");

                            // If the retry fails, this is skipped and the holder stays in recovery
                            // mode.
                            OnStringConnectionChanged(oldConnectionString, _connStringHolder.GetCurrentConnectionString());
                        }
                        catch (Exception exRetry)
                        {
                            // Only the retry's exception is carried; the primary failure's message
                            // appears only in the warning above.
                            throw new LoggedException("Creating connection using the secondary connection string", exRetry);
                        }
                    }
                    else
                    {
                        throw new LoggedException("Creating connection error", ex);
                    }
                }
        }

        public ConnectionState State
        {
            get
            {
                return _connection.State;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Disposes the inner connection only; the holder is left untouched.
        /// </summary>
        public void Dispose()
        {
            _connection.Dispose();
        }

        #endregion        
    }
}
