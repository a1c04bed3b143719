/*
 * Exposes the in-memory log entries as a report data source named "Current Logs". GetData adds
 * five columns to the given table, or to a new one, and writes one row per entry from
 * Log.GetLogs(), treating a null result as no entries. ReportFields lists four of those columns
 * and leaves out Id. GetEntities reads that Id column to link a row back to its LogEntry.
 */
using System;
using System.Data;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Folder;

namespace TorveNor.ServiceLayer.Services.Logging
{
    /// <summary>
    /// Logging data source
    /// </summary>
    [AutoRegisterReportElement("Current Logs", new[] { "Infrastructure" })]
    public class LoggingDataSource : AbstractCustomDataSource, IReportFilterActionProvider
    {
        public LoggingDataSource()
        {
            Name = "Current Logs";
        }

        public override DataTable GetData(DataTable table, IReportFilter[] filters, int? limitCount, int pageIndex)
        {
            if (table == null)
            {
                table = new DataTable();
            }
            // The five columns are added every time. A passed-in table must not already contain
            // any of these names, because DataColumnCollection.Add rejects duplicate column names.
            table.Columns.Add(new DataColumn("Category",typeof (string)));
            table.Columns.Add(new DataColumn("Level", typeof (string)));
            table.Columns.Add(new DataColumn("Timestamp", typeof (DateTime)));
            table.Columns.Add(new DataColumn("Message", typeof(string)));
            table.Columns.Add(new DataColumn("Id", typeof(string)));
            
            foreach (LogEntry logEntry in Log.GetLogs() ?? new LogEntry[0])
            {
                DataRow row = table.NewRow();
                row["Id"] = logEntry.Id;
                row["Category"] = logEntry.Category ?? string.Empty;
                // Enum.GetName gives the member name of the severity as text, so the Level column
                // holds a name rather than a number.
                row["Level"] = System.Enum.GetName(typeof (LogSeverity), logEntry.Severity);
                row["Timestamp"] = logEntry.TimeStamp;
                
                // A null or empty message leaves the cell unset, so it stays DBNull rather than
                // holding an empty string. Category, in contrast, is turned into an empty string
                // above.
                if (!string.IsNullOrEmpty(logEntry.Message))
                {
                    row["Message"] = logEntry.Message;
                }

                table.Rows.Add(row);
            }

            return table;
        }

        public override ReportFieldData[] ReportFields =>
            new[] {
                new ReportFieldData("log_data", "Category", typeof(string)),
                new ReportFieldData("log_data", "Level", typeof(string)),
                new ReportFieldData("log_data", "Timestamp", typeof(DateTime)),
                new ReportFieldData("log_data", "Message", typeof(string))
        };

        // The source is offered only when the report definition has no data sources or filters
        // yet.
        public override bool Applies(ReportDefinition definition)
        {
            return !definition.HasDataSourcesOrFilters();
        }

        // Links a row to its log entry through the Id column that GetData fills.
        public EntityReportAction[] GetEntities(DataRow data)
        {
            return new EntityReportAction[] { new EntityReportAction(typeof(LogEntry), data["Id"].ToString()) };
        }

        // Level, Category and Timestamp are the fields named as the keys of a row.
        public string[] GetKeyFields()
        {
            return new[] { "Level", "Category", "Timestamp" };
        }

    }
}
