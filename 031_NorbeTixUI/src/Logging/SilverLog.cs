/*
 * Builds one static logging hub and exposes ways to read what it collected. The static constructor
 * registers four writers with Log, in this order: debug output, an empty writer, an in-memory
 * SessionLogs buffer and, when isolated storage allows it, a rolling file writer. It then creates
 * the "logging" bus and sets the default levels. Initialize must be called later, once the
 * settings service is usable: it attaches the bus converter and merges saved settings.
 * ReadPersistentLog and LogOutputRead read the session buffer and the files back as plain text or
 * as report data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.IO.IsolatedStorage;
using System.Diagnostics;

using TorveNor;
using TorveNor.Utilities.Messaging;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report;
using TorveNor.Utilities.Data;
using NorbeTix.UI.LocalServices;

namespace NorbeTix.UI.Logging
{
	// Silverlight Log wrapper class
	public static class SilverLog
	{
		#region Private Members

		private const string LOGS_PATH = "";

		/// <summary>
		/// Used twice: as the file name given to the rolling writer, and as the suffix in the "*" +
		/// LOGS_BASE_FILE_NAME search pattern in ReadPersistentLog, so that search finds the
		/// current file and its numbered backups.
		/// </summary>
		private const string LOGS_BASE_FILE_NAME = ".log";

		private static ToStringRollingWriter fileLogWriter;

		/// <summary>
		/// Created before any writer is registered, so every entry that reaches Log from this point
		/// on is also kept in memory, newest first.
		/// </summary>
		private static SessionLogs sessionLogs;

		private static INotificationBus tram;

		private static bool initialized;

		#endregion

		#region Static Constructor
		
		static SilverLog()
		{
			sessionLogs = new SessionLogs();
			initialized = false;

			// Create debug log writer
			Log.AddLogWriter(new OutputDebugLogWriter());

			// Create silver light logs writer
			Log.AddLogWriter( new SilverLogWriter());

			// Create session logs
			Log.AddLogWriter(sessionLogs);
			
			// Create a persistent log writer to the Isolated Storage
			if (IsolatedStorageFile.IsEnabled)
			{
				try
				{
					// Limits: about 25600 characters per file before it rolls over, 2 numbered
					// backups and 3 log files in total. The constructor already touches storage:
					// it creates the directory, deletes old logs and starts a new file.
					fileLogWriter = new ToStringRollingWriter(
						IsolatedStorageFile.GetUserStoreForApplication(),
						LOGS_PATH,
						LOGS_BASE_FILE_NAME,
						25600,
						2,
						3);
					// Registered only if construction succeeded. After an IsolatedStorageException
					// the field stays null and logging goes on with the other writers only.
					Log.AddLogWriter(fileLogWriter);
				}
				catch (IsolatedStorageException)
				{
				}
			}

            // The bus exists from here on, but nothing converts its messages until Initialize
            // attaches the converter.
            tram = NotificationBusRepository.Create("logging");
			// Baseline levels. LoadSettings can only OR more levels on top, so a stored LogError
			// or LogFatal of false does not remove these two.
			Log.LoggingLevel = LogSeverity.Error | LogSeverity.Fatal;


		}

		#endregion

		#region Public Methods

		public static string ReadPersistentLog()
		{
			StringBuilder returnValue = new StringBuilder();
			returnValue.AppendLine("********************************************");
			returnValue.AppendLine("Session logs");
			returnValue.AppendLine("********************************************");
			// SessionLogs inserts at index 0, so GetLogs is newest first; Reverse prints the
			// session oldest first.
			foreach (LogData data in sessionLogs.GetLogs().Reverse())
			{
				returnValue.AppendLine(data.ToString());
			}
			
			// Read all existing logs from isolated storage
			if (IsolatedStorageFile.IsEnabled)
			{
				// One IsolatedStorageException ends the loop. Files already appended stay in the
				// output, and the rest are skipped.
				try
				{
					// Get collection of log files
					IsolatedStorageFile isoFile = IsolatedStorageFile.GetUserStoreForApplication();
					string[] fileNames = isoFile.GetFileNames(Path.Combine(LOGS_PATH,"*" + LOGS_BASE_FILE_NAME));
					foreach (string filename in fileNames)
					{
						// Open file for reading
                        using (StreamReader streamReader = new StreamReader(isoFile.OpenFile(Path.Combine(LOGS_PATH, filename), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
						{
							// Get the formatted date if the file is a number
							string fileNameWithoutExtension = null;
							DateTime? fileNameDate = default(DateTime?);
							try
							{
								fileNameWithoutExtension = Path.GetFileNameWithoutExtension(filename);
							}
							catch
							{}
							if (fileNameWithoutExtension != null)
							{
								long fileDateUtcInTicks = 0;
								// The rolling writer names its current file with a file-time
								// stamp. A name like 1234.log parses to 1234 and gets a date line.
								// A backup like 1234.1.log leaves 1234.1, which does not parse, so
								// its header has no date.
								if (long.TryParse(fileNameWithoutExtension, out fileDateUtcInTicks))
								{
									try
									{
										// FromFileTimeUtc throws for out-of-range values; the
										// catch simply drops the date line.
										fileNameDate = DateTime.FromFileTimeUtc(fileDateUtcInTicks);
									}
									catch {}
								}
							}

							// Read contents of file
							string fileContents = streamReader.ReadToEnd();
							returnValue.AppendLine("********************************************");
							returnValue.AppendLine("File : " + filename);
							if (fileNameDate != null)
							{
								returnValue.AppendLine("UTC Date : " + fileNameDate.Value);
							}
							returnValue.AppendLine("********************************************");
							returnValue.Append(fileContents);
							returnValue.AppendLine();
						} // using StreamReader
					} // foreach
				}
				catch (IsolatedStorageException)
				{
					
				}
			}


			return returnValue.ToString();
		}


        public static INotificationBus LoggingTram
        {
            get
            {
                return tram;
            }
        }
		
		public static void Initialize()
		{
			if ( initialized )
				return;
			// The flag is set before the converter is added, so a second call never registers a
			// duplicate converter.
			initialized = true;
			// an easier way to log things - just put the thing in a bus
			tram.AddConverter<object, LogData>((input) => LogDataSink(input), MessageThreadOption.SenderThread);

			LoadSettings();
		}

		/// <summary>
		/// Settings only add severity levels and disable categories. Nothing here clears a level or
		/// re-enables a category, so calling it again adds only what the settings add.
		/// </summary>
		public static void LoadSettings()
		{
			LoggingSettings settings = LocalServicesHelper.LocalSettingsService.LoadSettings<LoggingSettings>();
			if (settings != null)
			{
				if (settings.LogFatal)
					Log.LoggingLevel = Log.LoggingLevel | LogSeverity.Fatal;
				if (settings.LogError)
					Log.LoggingLevel = Log.LoggingLevel | LogSeverity.Error;
				if (settings.LogWarn)
					Log.LoggingLevel = Log.LoggingLevel | LogSeverity.Warn;
				if (settings.LogInfo)
					Log.LoggingLevel = Log.LoggingLevel | LogSeverity.Info;
				if (settings.LogDebug)
					Log.LoggingLevel = Log.LoggingLevel | LogSeverity.Debug;
				// A null category list is treated as empty.
				foreach (string category in settings.DisabledCategories ?? new string[0])
				{
					Log.DisableLoggingCategory(category);
				}

			}
		}

		/// <summary>
		/// Starts from the stored settings when they exist, so fields this method does not set keep
		/// their saved values. Each flag is true only if its bit is set in the current level mask.
		/// </summary>
		public static void SaveSettings()
		{
			LoggingSettings settings = LocalServicesHelper.LocalSettingsService.LoadSettings<LoggingSettings>() ?? new LoggingSettings();
			if (settings != null)
			{
				settings.LogFatal = (Log.LoggingLevel & LogSeverity.Fatal) == LogSeverity.Fatal;
				settings.LogError = (Log.LoggingLevel & LogSeverity.Error) == LogSeverity.Error;
				settings.LogWarn = (Log.LoggingLevel & LogSeverity.Warn) == LogSeverity.Warn;
				settings.LogInfo = (Log.LoggingLevel & LogSeverity.Info) == LogSeverity.Info;
				settings.LogDebug = (Log.LoggingLevel & LogSeverity.Debug) == LogSeverity.Debug;

				settings.DisabledCategories = Log.GetDisabledLoggingCategories() ?? new string[0];

				LocalServicesHelper.LocalSettingsService.SaveSettings(settings);
			}
		}

		/// <summary>
		/// We need to adapt to several types of input.
		/// </summary>
		private static TorveNor.LogData LogDataSink(object input)
        {
            if (input is LogData)
                return input as LogData;
            else if (input is Exception)
            {
                return new LogData(LogSeverity.Error, string.Empty, ((Exception)input).Message)
                {
                    Exception = (input as Exception)
                };
            }
            else
            {
                return new LogData(LogSeverity.Debug, string.Empty, "{0}", input);
            }
		}

		/// <summary>
		/// Retreives Log object for a specific name
		/// </summary>
		/// <param name="name">Name to retreive Log for</param>
		/// <returns>Log object</returns>
		public static Log CreateLog(string name)
		{
			// Create log manager object
            return new Log(name);
		}
		public static Log CreateLog(Type type)
		{
			// Create log manager object
            return new Log(type);
		}


		/// <summary>
		/// Retrieves all log data
		/// </summary>
		/// <returns>Array of log data</returns>
		public static LogData[] LogRead()
		{
			// Returns the in-memory entries in storage order, newest first; file contents are not
			// included.
			return sessionLogs.GetLogs();
		}

		/// <summary>
		/// Clears all log data
		/// </summary>

		public static void ClearSessionLogs()
		{
			// Only the in-memory buffer is emptied; log files in isolated storage are left as they
			// are.
			sessionLogs.Clear();
		}

        /// <summary>
        /// Turns the session buffer into a four-column report. Each column's FieldName matches the
        /// Name of a DataPair in every row, which is how a cell finds its column.
        /// </summary>
        public static TorveNor.Design.Report.Service.Comunication.ResultData LogOutputRead()
        {
            LogData[] logList = LogRead();
            ResultData result = new ResultData();
            List<ReportRow> rows = new List<ReportRow>();
            ReportColumnInfo column1 = new ReportColumnInfo() { Title = "Category", FieldName = "Category", AllowSort=true, AllowGroup=true, FullTypeName = typeof(string).FullName, IsVisible = true, Width = 150, SortingOrder=SortOrder.None, Alignment = TextAlignment.Left };
            ReportColumnInfo column2 = new ReportColumnInfo() { Title = "Level", FieldName = "Level", AllowSort = true, AllowGroup = true, FullTypeName = typeof(string).FullName, IsVisible = true, Width = 85, SortingOrder = SortOrder.None, Alignment = TextAlignment.Left };
            // Date Time is the only column with an initial sort, descending, so the newest entries
            // show first.
            ReportColumnInfo column3 = new ReportColumnInfo() { Title = "Date Time", FieldName = "Date Time", AllowSort = true, AllowGroup = true, FullTypeName = typeof(DateTime).FullName, IsVisible = true, Width = 135, SortingOrder = SortOrder.Descending, Alignment = TextAlignment.Left, DateTimeFormat = default(DateTimeFormat) };
            // Message takes whatever width is left and cannot be sorted or grouped.
            ReportColumnInfo column4 = new ReportColumnInfo() { Title = "Message", FieldName = "Message", AllowSort = false, AllowGroup = false, FullTypeName = typeof(string).FullName, IsVisible = true, Width = double.PositiveInfinity, SortingOrder = SortOrder.None, Alignment = TextAlignment.Left };
            result.Columns = new ReportColumnInfo[] { column1, column2, column3, column4 };
            foreach (LogData log in logList)
            {
                ReportRow row = new ReportRow();
                TorveNor.ServiceLayer.Services.ContextData.DataPair data1 = new TorveNor.ServiceLayer.Services.ContextData.DataPair() { Name = "Category", OutputValue= log.Category };
                // The level is shown by its enum member name rather than its number.
                TorveNor.ServiceLayer.Services.ContextData.DataPair data2 = new TorveNor.ServiceLayer.Services.ContextData.DataPair() { Name = "Level", OutputValue = Enum.GetName(typeof(LogSeverity), log.Level) };
                TorveNor.ServiceLayer.Services.ContextData.DataPair data3 = new TorveNor.ServiceLayer.Services.ContextData.DataPair() { Name = "Date Time", OutputValue = log.TimeStamp };
                TorveNor.ServiceLayer.Services.ContextData.DataPair data4 = new TorveNor.ServiceLayer.Services.ContextData.DataPair() { Name = "Message", OutputValue = log.Message };
                row.Data = new TorveNor.ServiceLayer.Services.ContextData.DataPair[] { data1, data2, data3, data4 };
                // An empty array rather than null, so rows offer no actions.
                row.EntityActions = new EntityReportAction[] { };
                // The preview text includes the exception's ToString only when one is attached;
                // otherwise null is passed.
                row.PreviewText = TorveNor.Utilities.Logging.LogFormatter.RichFormat(log.Message, log.Category, log.Level.ToString(), log.TimeStamp, (log.Exception != null)? log.Exception.ToString() : null);
                rows.Add(row);
            }
            result.Rows = rows.ToArray();
            return result;
        }
        #endregion
	}
}
