/*
 * Decorates a database connection so that each command it creates writes its non-query SQL to a
 * script file. The file name is fixed once, when the connection is built, from the current time
 * under the given folder. Every command from this connection therefore appends to the same file,
 * and all other members pass straight through.
 */
using System;
using System.Data;
using TorveNor.Utilities;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public class DBConnectionFileLoggin : IDbConnection, DBConnectionWrapper
    {
        private IDbConnection connection;
        private string fileName;
        private string path;

        /// <summary>
        /// The path is not checked here; DBCommandFileLoggin rejects an empty one when a command is
        /// created.
        /// </summary>
        public DBConnectionFileLoggin(IDbConnection con, string path)
        {
            if (con == null)
            {
                throw new ArgumentNullException("connection");
            }
            connection = con;
            this.path = path;

            // The name is "alter_db_" plus the current time as a string, passed through
            // StripInvalidCharactersFromLanguageName, combined with path and given a ".sql"
            // extension.
            fileName = System.IO.Path.Combine(path, ("alter_db_" + DateUtilities.Now().ToString()).StripInvalidCharactersFromLanguageName()) + ".sql";
        }

        /// <summary>
        /// Recurses through nested DBConnectionWrapper layers to reach the provider connection.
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
            get
            {
                return connection.ConnectionString;
            }
            set
            {
                connection.ConnectionString = value;
            }
        }

        public int ConnectionTimeout
        {
            get { return connection.ConnectionTimeout; }
        }

        public IDbCommand CreateCommand()
        {
            // Every created command shares this connection's file name and folder, so its
            // statements land in one script.
            return new DBCommandFileLoggin(connection.CreateCommand(), fileName, path);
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
