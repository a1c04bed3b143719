/*
 * Wraps an ADO.NET data adapter so that Fill and Update are timed, and slow runs are written to
 * the "SQL Profiling" log. Logging happens only when
 * DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds is not -1 and the elapsed seconds
 * exceed it. The four command properties hand out DBCommandLoggin wrappers, so commands taken from
 * the adapter are also timed. Commands assigned back are unwrapped to their native form first, so
 * the inner adapter only ever holds provider commands. All other members pass straight through to
 * the inner adapter.
 */
using System;
using System.Data;
using System.Data.Common;
using TorveNor.Utilities.Profiler;
using TorveNor.Utilities;

namespace TorveNor.Data.ORMapper.DatabaseDrivers
{
	public class DBAdapterLoggin : IDbDataAdapter
	{
		/// <summary>
		/// The real adapter; every member ends up calling it, and the command setters keep it free
		/// of wrapper objects.
		/// </summary>
		private IDbDataAdapter adapter;

		public DBAdapterLoggin(IDbDataAdapter ad)
		{
			if (ad == null)
				throw new ArgumentNullException("adapter");
			adapter = ad;
		}

		#region IDbDataAdapter Members

		/// <summary>
		/// The getter builds a new wrapper on each read, so two reads never return the same
		/// reference. Because DBCommandLoggin rejects null, reading this while the inner adapter
		/// has no delete command throws ArgumentNullException.
		/// </summary>
		public IDbCommand DeleteCommand
		{
			get
			{
				return new DBCommandLoggin(adapter.DeleteCommand);
			}
			set
			{
				// Unwrapping via GetNativeCommand peels off every nested IDBCommandWrapper, so the
				// inner adapter receives the provider's own command.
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
		/// The start time is taken before the try so that the catch block can also report how long
		/// a failing Fill ran.
		/// </summary>
		public int Fill(DataSet dataSet)
		{
			DateTime startTime = DateUtilities.Now();
			try
			{
				int returnValue = adapter.Fill(dataSet);

				// Example: with a threshold of 5, a Fill taking 7 seconds is logged and one taking
				// 3 seconds is not. A threshold of -1 turns the check off.
				if (DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds != -1 &&
					((DateUtilities.Now() - startTime).TotalSeconds > DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds))
				{
					string sql = "";
					string paramString = "";
					// Only one statement is reported, taken from the first non-null of Update,
					// Insert, Delete and then Select. The inner adapter's commands are read
					// directly here, so a null command is skipped rather than wrapped.
					if (adapter.UpdateCommand != null)
						sql = adapter.UpdateCommand.CommandText;
					else if (adapter.InsertCommand != null)
						sql = adapter.InsertCommand.CommandText;
					else if (adapter.DeleteCommand != null)
						sql = adapter.DeleteCommand.CommandText;
					else if (adapter.SelectCommand != null)
					{
						sql = adapter.SelectCommand.CommandText;
						// Parameters are listed only when the Select command is the one chosen;
						// e.g. two parameters give " @id - 7  @name - x ".
						if (adapter.SelectCommand.Parameters != null && adapter.SelectCommand.Parameters.Count > 0)
						{
							foreach (IDataParameter param in adapter.SelectCommand.Parameters)
							{
								paramString += string.Format(" {0} - {1} ", param.ParameterName, param.Value);
							}
						}
					}

					// Format index {3} puts the row count returned by Fill between the duration
					// and the SQL text.
					string errorMessage =
					string.Format("statement took: {0}  results: {3} statement: {1} parameters: {2} ", DateUtilities.Now().Subtract(startTime), sql, paramString, returnValue);
					new Log("SQL Profiling").Error(errorMessage);

					// Only statements running over 59 seconds also become a profiler detail;
					// shorter slow ones go to the log alone.
					if ((DateUtilities.Now() - startTime).TotalSeconds > 59)
					{
						ProfilerService.AddDetail(ProfilerDetailType.SqlStatement, errorMessage);
					}
				}

				return returnValue;
			}
			catch (Exception e)
			{
				// log the time it takes for the error
				if (DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds != -1 &&
				((DateUtilities.Now() - startTime).TotalSeconds > DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds))
				{
					string sql = "";
					if (adapter.UpdateCommand != null)
						sql = adapter.UpdateCommand.CommandText;
					else if (adapter.InsertCommand != null)
						sql = adapter.InsertCommand.CommandText;
					else if (adapter.DeleteCommand != null)
						sql = adapter.DeleteCommand.CommandText;
					else if (adapter.SelectCommand != null)
						sql = adapter.SelectCommand.CommandText;

					new Log("SQL Profiling").Error(string.Format("statement took: {0}  statement: {1} ", DateUtilities.Now().Subtract(startTime), sql));
				}
				// The original exception is kept as the inner exception, so callers see a generic
				// message with the provider error underneath.
				throw new Exception("Error running database command", e);
			}
																			  
		}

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
		/// Only the DataSet name is logged here, because Update may run several commands and no
		/// single SQL text is chosen.
		/// </summary>
		public int Update(DataSet dataSet)
		{
			DateTime startTime = DateUtilities.Now();
			try
			{
				int returnValue = adapter.Update(dataSet);
				if (DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds != -1 &&
					((DateUtilities.Now() - startTime).TotalSeconds > DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds))
					new Log("SQL Profiling").Error(string.Format("statement took: {0}  Adapter.Update for dataSet : {1} ", DateUtilities.Now().Subtract(startTime), dataSet.DataSetName));
				return returnValue;
			}
			catch (Exception exc)
			{
				// log the time it takes for the error
				if (DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds != -1 &&
					((DateUtilities.Now() - startTime).TotalSeconds > DatabaseDriversInfo.LogSqlStatementsTakingMoreThanSeconds))
					new Log("SQL Profiling").Error(string.Format("statement took: {0}  Adapter.Update for dataSet : {1} ", DateUtilities.Now().Subtract(startTime), dataSet.DataSetName));
				// The caught exception is rethrown unchanged after the optional slow log, unlike
				// Fill, which wraps it.
				throw exc;
			}
		}

		#endregion
	}
}
