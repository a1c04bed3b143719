/*
 * Wraps an IDbDataAdapter and forwards every member to it, timing Fill and Update. When a call
 * runs longer than DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds, a value of -1
 * switches this off, a warning goes to the "SQL Profiling" log. When
 * DatabaseDriversInfo.OutputSqlProfile is set, each call is also written as a CSV row through
 * WriteSql. Command getters hand out DBCommandLoggin wrappers, and setters unwrap them again, so
 * the inner adapter holds native commands. WriteSql builds a per-thread row prefix once and
 * creates the process-wide file writer on first use.
 */
using System;
using System.Data;
using System.IO;
using TorveNor.Utilities;
using TorveNor.Utilities.Threading;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.AOP;
using TorveNor.ServiceLayer.Utilities;
using Decisions.Logging;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using System.Threading;
using TorveNor.Utilities.Profiler;

namespace TorveNor.Data.ORMapper.DatabaseDrivers {
	public class DBAdapterLoggin : IDbDataAdapter {
        /// <summary>
        /// Inner adapter; every member of this class delegates to it.
        /// </summary>
        private IDbDataAdapter adapter;

        /// <summary>
        /// Guards creation of the shared writer.
        /// </summary>
        private static object lockObj = new object();
        /// <summary>
        /// One writer shared by all threads and instances; null until the first WriteSql.
        /// </summary>
        private static Serilog.ILogger writer;
				/// <summary>
				/// Row prefix cached per thread. It is built on the first WriteSql on that thread
				/// and kept until DBLoggingDisposer.Reset clears it.
				/// </summary>
				[ThreadStatic]
        internal static string threadHeader = null;
        /// <summary>
        /// A null adapter is rejected; the exception reports the name "adapter" rather than "ad".
        /// </summary>
        public DBAdapterLoggin(IDbDataAdapter ad )
			{
				if (ad == null)
        		{
            		throw new ArgumentNullException("adapter");
        		}
			adapter = ad;
		}
        public IDbCommand DeleteCommand
		{
			get
			{
				// Each read creates a new wrapper, so two reads never return the same object.
				return new DBCommandLoggin(adapter.DeleteCommand);
			}
			set
			{
                // Unwrapping keeps the inner adapter from receiving the logging wrapper this class
                // hands out. The same applies to the other three command setters.
                if (value is DBCommandLoggin)
                    adapter.DeleteCommand = ((DBCommandLoggin)value).GetNativeCommand();
                else
                    adapter.DeleteCommand = value;
			}
		}

		public IDbCommand InsertCommand
		{
			get
			{
				return new DBCommandLoggin(adapter.InsertCommand);
			}
			set
			{
                if (value is DBCommandLoggin)
                    adapter.InsertCommand = ((DBCommandLoggin)value).GetNativeCommand();
                else
                    adapter.InsertCommand = value;
			}
		}

		public IDbCommand SelectCommand
		{
			get
			{
				return new DBCommandLoggin(adapter.SelectCommand);
			}
			set
			{
                if (value is DBCommandLoggin)
                    adapter.SelectCommand = ((DBCommandLoggin)value).GetNativeCommand();
                else
                    adapter.SelectCommand = value;
			}
		}

		public IDbCommand UpdateCommand
		{
			get
			{
				return new DBCommandLoggin(adapter.UpdateCommand);
			}
			set
			{
                if (value is DBCommandLoggin)
                    adapter.UpdateCommand = ((DBCommandLoggin)value).GetNativeCommand();
                else
                    adapter.UpdateCommand = value;
			}
		}

		/// <summary>
		/// Runs the inner Fill, then the slow-statement warning, then the profile row. On failure,
		/// it does the same logging and rethrows the error wrapped in a LoggedException. Elapsed
		/// time is measured from start with DateUtilities.Now.
		/// </summary>
		public int Fill(DataSet dataSet)
		{	

        	DateTime start = DateUtilities.Now();
            try {				
                int res = adapter.Fill(dataSet);
                // For example, with a threshold of 5 seconds, a Fill taking 7.2 seconds is warned
                // about and one taking 3 seconds is not.
                if (DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds != -1)
                {
                    if ((DateUtilities.Now() - start).TotalSeconds > DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds)
                    {
						string cmdTxt = "";
						string outputLog = "";
						// Logs the text of the first non-null command, checked in the order
						// update, insert, delete, select. If an update command is set, its text is
						// logged even though Fill ran the select. Parameter names and values are
						// listed only when the select command is chosen.
						if(adapter.UpdateCommand != null){
							cmdTxt = adapter.UpdateCommand.CommandText;
						}else if(adapter.InsertCommand != null){
							cmdTxt = adapter.InsertCommand.CommandText;
						}else if(adapter.DeleteCommand != null){
							cmdTxt = adapter.DeleteCommand.CommandText;
						}else if(adapter.SelectCommand != null){
							cmdTxt = adapter.SelectCommand.CommandText;
							if(adapter.SelectCommand.Parameters != null && adapter.SelectCommand.Parameters.Count > 0){
								foreach(IDataParameter item in adapter.SelectCommand.Parameters){
									outputLog += string.Format(" {0} - {1} ", item.ParameterName, item.Value);
								}
							}
						}
						
						// The arguments are elapsed time, command text, parameters and row count,
						// filling {0}, {1}, {2} and {3} in that order, even though the template
						// shows them out of order.
						string message = string.Format("statement took: {0}  results: {3} statement: {1} parameters: {2} ", 
								DateUtilities.Now().Subtract(start),cmdTxt, outputLog, res
						);
						(new Log("SQL Profiling")).Warn(message);

            			// Only statements longer than 59 seconds go to the profiler, to not conflict with other profiling information
						if((DateUtilities.Now() - start).TotalSeconds > 59){
							ProfilerService.AddDetail(ProfilerDetailType.SqlStatement, message);
						}
					}
				}

                // This check is independent of the threshold, so a slow statement with profiling
                // on is both warned about and written to the CSV.
                if (DatabaseDriversInfo.OutputSqlProfile)
                {
					string cmdTxt = "";
					string outputLog = "";
					if(adapter.UpdateCommand != null){
						cmdTxt = adapter.UpdateCommand.CommandText;
					}else if(adapter.InsertCommand != null){
						cmdTxt = adapter.InsertCommand.CommandText;
					}else if(adapter.DeleteCommand != null){
						cmdTxt = adapter.DeleteCommand.CommandText;
					}else if(adapter.SelectCommand != null){
						cmdTxt = adapter.SelectCommand.CommandText;
						if(adapter.SelectCommand.Parameters != null && adapter.SelectCommand.Parameters.Count > 0){
							foreach(IDataParameter item in adapter.SelectCommand.Parameters){
								outputLog += string.Format(" {0} - {1} ", item.ParameterName, item.Value);
							}
						}
					}
					
					string message = string.Format("statement took: {0}  results: {3} statement: {1} parameters: {2} ", 
							DateUtilities.Now().Subtract(start), cmdTxt, outputLog, res);

					// The CSV row's milliseconds are measured again from start, so they include
					// the time spent building this message.
					RecordSqlCommand(message, start);
				}

                return res;

            }
            catch (Exception e)
            {
                // Failure path: the warning here has no parameters or row count, since Fill
                // produced no result.
                if (DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds != -1)
                {
                    if ((DateUtilities.Now() - start).TotalSeconds > DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds)
                    {
						string cmdTxt = "";
						if(adapter.UpdateCommand != null){
							cmdTxt = adapter.UpdateCommand.CommandText;
						}else if(adapter.InsertCommand != null){
							cmdTxt = adapter.InsertCommand.CommandText;
						}else if(adapter.DeleteCommand != null){
							cmdTxt = adapter.DeleteCommand.CommandText;
						}else if(adapter.SelectCommand != null){
							cmdTxt = adapter.SelectCommand.CommandText;
						}
						(new Log("SQL Profiling")).Warn(string.Format("statement took: {0}  statement: {1} ",
							DateUtilities.Now().Subtract(start), cmdTxt)
						);

						// When the statement was slow and profiling is on, this writes one
						// "[Exception]" row and the block below writes a second, with parameters.
						if (DatabaseDriversInfo.OutputSqlProfile)
                        {
							RecordSqlCommand("[Exception] "+ cmdTxt, start);
						}
					}
				}

                if (DatabaseDriversInfo.OutputSqlProfile)
                {
					string cmdTxt = "";
					string outputLog = "";
					if(adapter.UpdateCommand != null){
						cmdTxt = adapter.UpdateCommand.CommandText;
					}else if(adapter.InsertCommand != null){
						cmdTxt = adapter.InsertCommand.CommandText;
					}else if(adapter.DeleteCommand != null){
						cmdTxt = adapter.DeleteCommand.CommandText;
					}else if(adapter.SelectCommand != null){
						cmdTxt = adapter.SelectCommand.CommandText;
						if(adapter.SelectCommand.Parameters != null && adapter.SelectCommand.Parameters.Count > 0){
							foreach(IDataParameter item in adapter.SelectCommand.Parameters){
								outputLog += string.Format(" {0} - {1} ", item.ParameterName, item.Value);
							}
						}
					}
					
					string message = string.Format("statement took: {0}  statement: {1} parameters: {2} ", 
					DateUtilities.Now().Subtract(start), cmdTxt, outputLog);
					
					RecordSqlCommand("[Exception] "+ message, start);
				}

                // Callers receive a LoggedException with the provider's exception as the inner
                // exception, not the provider exception itself.
                throw new LoggedException("Error running database command", e);
            }
        }

		/// <summary>
		/// Passes straight through with no timing or logging, as do the members down to
		/// TableMappings.
		/// </summary>
		public DataTable[] FillSchema(DataSet dataSet, SchemaType schemaType) 
		{
			return adapter.FillSchema(dataSet, schemaType);
		}

		public IDataParameter[] GetFillParameters()
		{
			return adapter.GetFillParameters();
		}

		public MissingMappingAction MissingMappingAction 
		{
			get 
			{
				return adapter.MissingMappingAction; 
			}
			set 
			{
				adapter.MissingMappingAction = value; 
			}
		}

		public MissingSchemaAction MissingSchemaAction 
		{
			get 
			{
				return adapter.MissingSchemaAction; 
			}
			set 
			{
				adapter.MissingSchemaAction = value; 
			}
		}

		public ITableMappingCollection TableMappings 
		{
			get { return adapter.TableMappings; }
		}

		/// <summary>
		/// Timed like Fill, but the logs name the DataSet instead of a command text. The profile
		/// row is written on both success and failure.
		/// </summary>
		public int Update(DataSet dataSet)
		{
			DateTime start = DateUtilities.Now();
            try {
                int res = adapter.Update(dataSet);
                if (DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds != -1)
                {
                    if ((DateUtilities.Now() - start).TotalSeconds > DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds)
                    {
                        (new Log("SQL Profiling")).Warn(string.Format("statement took: {0}  Adapter.Update for dataSet : {1} ",
                            DateUtilities.Now().Subtract(start), dataSet.DataSetName)
                        );
                    }
                }

                if (DatabaseDriversInfo.OutputSqlProfile)
                {
                    RecordSqlCommand("[Update Dataset] "+ dataSet.DataSetName, start);
                }

                return res;

            }
            catch (Exception)
            {

                if (DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds != -1)
                {
                    if ((DateUtilities.Now() - start).TotalSeconds > DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds)
                    {
                        (new Log("SQL Profiling")).Warn(string.Format("statement took: {0}  Adapter.Update for dataSet : {1} ",
                            DateUtilities.Now().Subtract(start), dataSet.DataSetName)
                        );
                    }
                }

                if (DatabaseDriversInfo.OutputSqlProfile)
                {
                    RecordSqlCommand("[Update Dataset] "+ dataSet.DataSetName, start);
                }

                // Unlike Fill, this rethrows the original exception unchanged instead of wrapping
                // it.
                throw;
            }
		}

		/// <summary>
		/// Instance entry point for profile rows; adds nothing to WriteSql.
		/// </summary>
		private void RecordSqlCommand(string command, DateTime start)
        {
            WriteSql(command, start);
        }
        /// <summary>
        /// Public and static, so code without an adapter can write rows to the same file. Each row
        /// is the thread prefix, the elapsed milliseconds since start, and the command in double
        /// quotes.
        /// </summary>
        public static void WriteSql(string command, DateTime start)
        {
            // The prefix is built once per thread, so the time in it is the time of that thread's
            // first row, not the time of each row.
            if (threadHeader == null)
            {
                string currentUser = "Unknown";
                if (UserContextHolder.GetRootUserContext() != null)
                {
                    currentUser = UserContextHolder.GetRootUserContext().GetCurrentUserString();
                }
                // The caller name is "Type.Member" from the current AOP target, for example
                // "OrderService.Save". If there is no target, it becomes the current thread job's
                // type name with its Id in brackets. If there is neither, it stays null and
                // string.Format leaves that field empty.
                string header = AspectProxyFactory.AOPTarget?.GetType()?.Name;
                if (header != null)
                {
                    header += "." + AspectProxyFactory.AOPMemberInfo?.Name;
                } else
                {
                    IThreadJob job = ThreadJobService.CurrentJob?.Job;
                    if (job != null)
                    {
                        header = job.GetType().Name + "[" + job.Id + "]";
                    }
                }
                
                threadHeader = string.Format("{0},{1},{2},{3}", 
                    Thread.CurrentThread.ManagedThreadId, 
                    DateUtilities.Now().ToLongTimeString(),
                    currentUser,
                    header
                );
            }
            // The check is repeated inside the lock so only one thread creates the writer.
            if (DBAdapterLoggin.writer == null) {
                lock (lockObj) {
                    if (DBAdapterLoggin.writer == null) {
                        string logDirectory = Path.Combine(BaseDirectoryConstant.BaseDirectory, "Logs");
                        // If the Logs folder cannot be created, the file goes directly in the base
                        // directory instead.
                        try {
                            if (!Directory.Exists(logDirectory)) {
                                Directory.CreateDirectory(logDirectory);
                            }
                        } catch {
                            logDirectory = BaseDirectoryConstant.BaseDirectory;
                        }
                        // The file is named "SqlProfile." plus the configured log base name plus
                        // ".csv", sized and rotated by the log settings. The output template
                        // writes only the message and a newline, so each line is exactly one CSV
                        // row.
                        DBAdapterLoggin.writer = new SerilogConfiguration()
                            .ConfigureFileSink(
                                    Path.Combine(logDirectory, "SqlProfile."+ Settings.GetSettings().LogFileBaseName + ".csv"),
                                    true,
                                    Settings.GetSettings().LogFileMaxSize,
                                    Settings.GetSettings().LogMaxBackups,
                                    "{Message:lj}{NewLine}",
                                    false,
                                    true
                            )
                        ;
                    }
                }
            }
            // The row's elapsed time is taken here, after the caller's work and message building.
            DBAdapterLoggin.writer.Write(LogEventLevel.Information, string.Format("{0},{1},\"{2}\"", 
                threadHeader,
                DateUtilities.Now().Subtract(start).TotalMilliseconds,
                command
            ));
        }
    }
}
