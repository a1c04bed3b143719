/*
 * Decorates a database command so that the SQL of each ExecuteNonQuery call is appended to a
 * script file before the command runs. The file is the one passed in by the creating connection,
 * and its folder is created on first use. Writes are serialised across all instances by a single
 * static lock, so commands on different threads never interleave inside one file. Readers and
 * scalars run without being recorded, and the Connection getter wraps the inner connection again
 * so that commands created from it keep writing scripts.
 */
using System;
using System.Data;
using System.IO;
using TorveNor.Utilities;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    public class DBCommandFileLoggin : IDbCommand, IDBCommandWrapper
    {
        /// <summary>
        /// Static, so one lock guards file writes for every instance in the process, not just
        /// commands that share the same file.
        /// </summary>
        public static object LockObject = new object();
        private IDbCommand command;
        private string fileName;
        private string path;
        private Log log = new Log("DBCommandFileLoggin");
        /// <summary>
        /// Appended after each statement so that the file can be replayed as a script of separate
        /// statements.
        /// </summary>
        private string commandDelimiter = ";";

        /// <summary>
        /// All three arguments are required; an empty file name or path fails just like a null one.
        /// </summary>
        public DBCommandFileLoggin(IDbCommand com, string fileName, string path)
        {
            if (com == null)
            {
                throw new ArgumentNullException("command");
            }
            if (string.IsNullOrEmpty(fileName))
            {
                throw new ArgumentNullException("fileName");
            }
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            this.command = com;
            this.fileName = fileName;
            this.path = path;
        }

        /// <summary>
        /// Recurses through any chain of wrappers, so the result is always the innermost command.
        /// </summary>
        public IDbCommand GetNativeCommand()
        {
            if (command is IDBCommandWrapper)
                return ((IDBCommandWrapper)command).GetNativeCommand();
            else
                return command;
        }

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
                // The same path is passed on, but the new connection builds its own time-stamped
                // file name, so commands it creates may write to a different file than this one.
                return new DBConnectionFileLoggin(command.Connection, path);
            }
            set
            {
                // Unwraps so the provider command is never bound to a wrapper connection.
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

        /// <summary>
        /// The statement is written before it executes, so the file also holds statements that
        /// later fail. Only CommandText goes to the file; parameter values are not written.
        /// </summary>
        public int ExecuteNonQuery()
        {
            // Output commands
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            lock (LockObject)
            {
                FileInfo fileInfo = new FileInfo(fileName);
                string sql = command.CommandText + commandDelimiter;
                // Both branches write the same line; AppendText adds to an existing file, while
                // CreateText starts a new one.
                if (fileInfo.Exists)
                {
                    using (StreamWriter streamWriter = fileInfo.AppendText())
                    {
                        streamWriter.WriteLine(sql);
                    }
                }
                else
                {
                    using (StreamWriter streamWriter = fileInfo.CreateText())
                    {
                        streamWriter.WriteLine(sql);
                    }
                }
            }

            // Always run them
            return command.ExecuteNonQuery();
        }

        /// <summary>
        /// Query and scalar calls pass straight through and leave nothing in the file.
        /// </summary>
        public IDataReader ExecuteReader(CommandBehavior behavior)
        {
            return command.ExecuteReader(behavior);
        }

        public IDataReader ExecuteReader()
        {
            return command.ExecuteReader();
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

        #region Implementation of IDisposable

        public void Dispose()
        {
            command.Dispose();
        }

        #endregion
    }
}
