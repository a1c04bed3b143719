/*
 * Wraps an ADO.NET command so that each execution is profiled and can be logged, while other
 * members pass straight to the wrapped command. DBCommandLoggin runs ExecuteNonQuery,
 * ExecuteReader and ExecuteScalar inside two profiles. The outer one is an ORM profile; the inner
 * database profile is named by the SQL text. It warns when a statement goes past the configured
 * seconds threshold, hands the SQL to DBAdapterLoggin.WriteSql when profile output is on, and
 * rethrows any failure as LoggedException. DBCommandFileLoggin instead appends each non-query
 * statement to a text file under a process-wide lock before running it. Both classes strip
 * connection wrappers on set, rewrap on get, and reach the provider command through
 * GetNativeCommand.
 */
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using TorveNor.Utilities.Profiler;
using System;
using System.Data;
using System.IO;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
    // Summary:
    //     Represents an SQL statement or stored procedure to execute against a database.
    public class DBCommandLoggin : IDbCommand, IDisposable, IDBCommandWrapper
    {
        /// <summary>
        /// The wrapped command may itself be a wrapper, which GetNativeCommand unwraps; a null
        /// command fails here rather than on first use.
        /// </summary>
        public DBCommandLoggin(IDbCommand com)
        {
            if (com == null)
                throw new ArgumentNullException("command");

            command = com;
        }

        /// <summary>
        /// Every member delegates to this single instance, and Dispose disposes it, so the wrapper
        /// owns it after construction.
        /// </summary>
        private IDbCommand command;

        // Summary:
        //     Tries to cancel the execution of the command.
        public void Cancel()
        {
            command.Cancel();
        }
        //
        // Summary:
        //     Gets or sets the text command to run against the data source.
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
        //
        // Summary:
        //     Gets or sets the wait time before terminating the attempt to execute the
        //     command and generating an error.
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
        //
        // Summary:
        //     Gets or sets a value indicating how the CommandText
        //     property is to be interpreted.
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
        //
        // Summary:
        //     Gets or sets the connection used by this command.
        public IDbConnection Connection
        {
            get
            {
                // Each read builds a new DBConnectionLoggin around the inner command's connection,
                // so two reads return two distinct wrapper objects over the same connection.
                return new DBConnectionLoggin(command.Connection);
            }
            set
            {
                // Wrappers are stripped so the provider command is given the native connection
                // rather than the wrapper object.
                if (value is DBConnectionWrapper)
                    command.Connection = ((DBConnectionWrapper)value).GetNativeConnection();
                else
                    command.Connection = value;
            }
        }
        //
        // Summary:
        //     Creates a new parameter object.
        public IDbDataParameter CreateParameter()
        {
            return command.CreateParameter();
        }
        //
        // Summary:
        //     Executes an SQL statement against the connection and returns the number of
        //     rows affected.
        //
        // Returns:
        //     The number of rows affected.
        public int ExecuteNonQuery()
        {
            // The outer ORM profile spans the whole call, including the logging and error
            // handling; the inner database profile below spans only the driver call.
            using (
            ProfilerService.StartProfile(
                ProfilerType.ORM,
                "Run Non Query"
                )
            )
            {
                // The start time is taken before the inner profile opens, so the elapsed time
                // checked below covers the driver call plus profiler overhead.
                DateTime started = DateUtilities.Now();
                try
                {
                    int result;
                    using (
                    ProfilerService.StartProfile(
                        ProfilerType.Database,
                        command.CommandText
                        )
                    )
                    {
                        result = command.ExecuteNonQuery();
                    }
                    // A value of -1 turns the slow-statement warning off. Otherwise the elapsed
                    // seconds, a double, are compared with the integer threshold: with a threshold
                    // of 5, a statement taking 7.2 s logs a warning and one taking exactly 5.0 s
                    // does not.
                    if (DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds != -1)
                    {
                        if ((DateUtilities.Now() - started).TotalSeconds > DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds)
                        {
                            var log = new Log("SQL Profiling");
                            // The reported duration comes from a fresh Now, so it can be slightly
                            // larger than the value that passed the comparison.
                            log.Warn(String.Format("statement took: {0}  statement: {1} ", DateUtilities.Now().Subtract(started), command.CommandText));
                        }
                    }

                    if (DatabaseDriversInfo.OutputSqlProfile)
                    {
                        // A successful statement is recorded with its raw text and start time;
                        // failures get an "[Exception] " prefix in the catch below.
                        RecordSqlCommand(command.CommandText, started);
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    // The catch repeats the slow check, so a statement that failed after a long
                    // wait is still reported as slow.
                    if (DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds != -1)
                    {
                        if ((DateUtilities.Now() - started).TotalSeconds > DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds)
                        {
                            var log = new Log("SQL Profiling");
                            log.Warn(String.Format("statement took: {0}  statement: {1} ", DateUtilities.Now().Subtract(started), command.CommandText));
                        }
                    }

                    if (DatabaseDriversInfo.OutputSqlProfile)
                    {
                        RecordSqlCommand("[Exception] " + command.CommandText, started);
                    }

                    // The message carries only the driver's error text; the SQL goes to the ORM
                    // debug log and the original exception stays as the inner exception.
                    String message = String.Format(" Error message: {0}", ex.Message);
                    LogConstants.ORM.Debug(this.CommandText);
                    // Callers see LoggedException for anything thrown inside the try block,
                    // including errors from the slow-log or recording steps.
                    throw new LoggedException(message, ex);
                }
            }
        }
        //
        // Summary:
        //     Executes the CommandText against the Connection and returns a data reader.
        //
        // Parameters:
        //   behavior:
        //     One of the System.Data.CommandBehavior values.
        public IDataReader ExecuteReader(CommandBehavior behavior)
        {
            // Same pattern as ExecuteNonQuery, except the slow check and the SQL recording run
            // inside the database profile, so that profile's time includes the logging.
            using (
            ProfilerService.StartProfile(
                ProfilerType.ORM,
                "Run Query - Reader"
                )
            )
            {
                DateTime started = DateUtilities.Now();
                try
                {
                    IDataReader result = null;
                    using (
                    ProfilerService.StartProfile(
                        ProfilerType.Database,
                        command.CommandText
                        )
                    )
                    {
                        // The returned reader is still open and its rows are read later by the
                        // caller, so the timing covers only the wait until the driver hands back
                        // the reader.
                        result = command.ExecuteReader(behavior);
                        if (DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds != -1)
                        {
                            if ((DateUtilities.Now() - started).TotalSeconds > DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds)
                            {
                                var log = new Log("SQL Profiling");
                                log.Warn(String.Format("statement took: {0}  statement: {1} ", DateUtilities.Now().Subtract(started), command.CommandText));
                            }
                        }

                        if (DatabaseDriversInfo.OutputSqlProfile)
                        {
                            RecordSqlCommand(command.CommandText, started);
                        }
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    if (DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds != -1)
                    {
                        if ((DateUtilities.Now() - started).TotalSeconds > DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds)
                        {
                            var log = new Log("SQL Profiling");
                            log.Warn(String.Format("statement took: {0}  statement: {1} ", DateUtilities.Now().Subtract(started), command.CommandText));
                        }
                    }

                    if (DatabaseDriversInfo.OutputSqlProfile)
                    {
                        RecordSqlCommand("[Exception] " + command.CommandText, started);
                    }

                    String message = String.Format(" Error message: {0}", ex.Message);
                    LogConstants.ORM.Debug(this.CommandText);
                    throw new LoggedException(message, ex);
                }
            }
        }
        //
        // Summary:
        //     Executes the CommandText against the Connection and returns a data reader.
        public IDataReader ExecuteReader()
        {
            // Same as the overload that takes a behavior, but the provider's default behavior
            // applies, and the logging runs after the database profile closes.
            using (
            ProfilerService.StartProfile(
                ProfilerType.ORM,
                "Run Query - Reader"
                )
            )
            {
                DateTime started = DateUtilities.Now();
                try
                {
                    IDataReader result = null;
                    using (
                    ProfilerService.StartProfile(
                        ProfilerType.Database,
                        command.CommandText
                        )
                    )
                    {
                        result = command.ExecuteReader();
                    }
                    if (DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds != -1)
                    {
                        if ((DateUtilities.Now() - started).TotalSeconds > DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds)
                        {
                            var log = new Log("SQL Profiling");
                            log.Warn(String.Format("statement took: {0}  statement: {1} ", DateUtilities.Now().Subtract(started), command.CommandText));
                        }
                    }

                    if (DatabaseDriversInfo.OutputSqlProfile)
                    {
                        RecordSqlCommand(command.CommandText, started);
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    if (DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds != -1)
                    {
                        if ((DateUtilities.Now() - started).TotalSeconds > DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds)
                        {
                            var log = new Log("SQL Profiling");
                            log.Warn(String.Format("statement took: {0}  statement: {1} ", DateUtilities.Now().Subtract(started), command.CommandText));
                        }
                    }

                    if (DatabaseDriversInfo.OutputSqlProfile)
                    {
                        RecordSqlCommand("[Exception] " + command.CommandText, started);
                    }

                    String message = String.Format(" Error message: {0}", ex.Message);
                    LogConstants.ORM.Debug(this.CommandText);
                    throw new LoggedException(message, ex);
                }
            }
        }
        //
        // Summary:
        //     Executes the query, and returns the first column of the first row in the
        //     result set returned by the query. Additional columns or rows are ignored.
        public object ExecuteScalar()
        {
            using (
            ProfilerService.StartProfile(
                ProfilerType.ORM,
                "Run Query - Scalar"
                )
            )
            {
                DateTime started = DateUtilities.Now();
                try
                {
                    object result = null;
                    using (
                    ProfilerService.StartProfile(
                        ProfilerType.Database,
                        command.CommandText
                        )
                    )
                    {
                        // Whatever the provider returns is passed back unchanged, including null
                        // for an empty result set.
                        result = command.ExecuteScalar();
                    }
                    if (DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds != -1)
                    {
                        if ((DateUtilities.Now() - started).TotalSeconds > DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds)
                        {
                            var log = new Log("SQL Profiling");
                            log.Warn(String.Format("statement took: {0}  statement: {1} ", DateUtilities.Now().Subtract(started), command.CommandText));
                        }
                    }

                    if (DatabaseDriversInfo.OutputSqlProfile)
                    {
                        RecordSqlCommand(command.CommandText, started);
                    }
                    return result;
                }
                catch (Exception ex)
                {
                    if (DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds != -1)
                    {
                        if ((DateUtilities.Now() - started).TotalSeconds > DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds)
                        {
                            var log = new Log("SQL Profiling");
                            log.Warn(String.Format("statement took: {0}  statement: {1} ", DateUtilities.Now().Subtract(started), command.CommandText));
                        }
                    }

                    if (DatabaseDriversInfo.OutputSqlProfile)
                    {
                        RecordSqlCommand("[Exception] " + command.CommandText, started);
                    }

                    String message = String.Format(" Error message: {0}", ex.Message);
                    LogConstants.ORM.Debug(this.CommandText);
                    throw new LoggedException(message, ex);
                }
            }
        }
        //
        // Summary:
        //     Gets the collection of parameter objects.
        //
        // Returns:
        //     The parameters of the SQL statement or stored procedure.
        public IDataParameterCollection Parameters
        {
            get
            {
                // Parameters live on the inner command, so anything added here goes to the command
                // that actually executes.
                return command.Parameters;
            }
        }
        //
        // Summary:
        //     Creates a prepared version of the command on the data source.
        public void Prepare()
        {
            command.Prepare();
        }
        //
        // Summary:
        //     Gets or sets the transaction within which this command executes.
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
        //
        // Summary:
        //     Gets or sets how command results are applied to the DataRow.
        //
        // Returns:
        //     One of the System.Data.UpdateRowSource values.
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

        public void Dispose()
        {
            // Disposes the wrapped command; the wrapper holds no other field.
            command.Dispose();
        }

        /// <summary>
        /// The parameter shadows the field: here command is the SQL text to record, not the
        /// IDbCommand.
        /// </summary>
        private void RecordSqlCommand(String command, DateTime started)
        {
            DBAdapterLoggin.WriteSql(command, started);
        }


        public IDbCommand GetNativeCommand()
        {
            // Recurses through any stack of wrappers; for example, a DBCommandLoggin over a
            // DBCommandFileLoggin over a provider command returns the provider command.
            if (command is IDBCommandWrapper)
            {
                return ((IDBCommandWrapper)command).GetNativeCommand();
            }

            return command;
        }
    }

    /// <summary>
    /// Only ExecuteNonQuery writes to the file; readers, scalars and every other member pass
    /// straight through with no profiling or logging.
    /// </summary>
    public class DBCommandFileLoggin : IDbCommand, IDisposable, IDBCommandWrapper 
    {
        private IDbCommand command;
        /// <summary>
        /// Static, so every instance in the process shares one lock and lines from concurrent
        /// commands are written one at a time.
        /// </summary>
        public static Object LockObject = new Object(); 
        private Log log = new Log("DBCommandFileLoggin");
        /// <summary>
        /// Appended to each statement so that the file reads as a series of statements; WriteLine
        /// then adds a newline after the delimiter.
        /// </summary>
        private String commandDelimiter = ";";
        private string fileName;
        private string path;

        /// <summary>
        /// All three arguments are required; an empty file name or path is rejected in the same way
        /// as null.
        /// </summary>
        public DBCommandFileLoggin(IDbCommand com, string fileName, string path)
        {
            if (com == null)
                throw new ArgumentNullException("command");

            if (string.IsNullOrEmpty(fileName))
                throw new ArgumentNullException("fileName");

            if (string.IsNullOrEmpty(path))
                throw new ArgumentNullException("path");

            command = com;
            this.fileName = fileName;
            this.path = path;
        }

        public IDbCommand GetNativeCommand()
        {
            if (command is IDBCommandWrapper)
            {
                return ((IDBCommandWrapper)command).GetNativeCommand();
            }

            return command;
        }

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
                // Each read wraps the inner connection in a new DBConnectionFileLoggin that is
                // given only the path, not the file name.
                return new DBConnectionFileLoggin(command.Connection, path);
            }
            set
            {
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
            // Directory.CreateDirectory does nothing when the directory already exists.
            if (!Directory.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            lock (DBCommandFileLoggin.LockObject)
            {
                // The file is opened by fileName as given; path is used only for the directory
                // check above and for the connection wrapper.
                FileInfo file = new FileInfo(fileName);
                String newText = this.CommandText + this.commandDelimiter;
                // An existing file is appended to; otherwise a new file is created that holds this
                // first statement.
                if (file.Exists)
                {
                    using (StreamWriter sw = file.AppendText())
                    {
                        sw.WriteLine(newText);
                    }
                }
                else
                {
                    using (StreamWriter sw = file.CreateText()) 
                    {
                        sw.WriteLine(newText);
                    }
                }
            }
            // The statement is written before it runs, so a statement that then fails or is rolled
            // back still appears in the file.
            return command.ExecuteNonQuery();
        }

        public IDataReader ExecuteReader(CommandBehavior behavior)
        {
            // Reads are not logged to the file.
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
            get
            {
                return command.Parameters;
            }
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

        public void Dispose()
        {
            command.Dispose();
        }
    }
}
