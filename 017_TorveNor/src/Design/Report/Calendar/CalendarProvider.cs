using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace TorveNor.Design.Report.Calendar
{
    /// <summary>
    /// Calendar provider for one date field: each row becomes an item on the date in FieldName,
    /// named by the calendar summary merged with the row's values.
    /// </summary>
    public class CalendarProvider : ICalendarProvider
    {
        public string FieldName { get; set; }

        public CalendarItem ProcessRow(DataRow row, DateTime startDate, DateTime endDate)
        {
            return ProcessRow(row, startDate, endDate, null);
        }

        public CalendarItem ProcessRow(DataRow row, DateTime startDate, DateTime endDate, string calendarSummary)
        {
            return ProcessRow(row, startDate, endDate, calendarSummary, null);
        }

        /// <summary>
        /// The item starts and ends on the row's date; a null or DBNull date gives
        /// DateTime.MinValue. The startDate and endDate arguments are not applied here.
        /// </summary>
        public virtual CalendarItem ProcessRow(DataRow row, DateTime startDate, DateTime endDate, string calendarSummary, DataPair[] rootObjects)
        {
            object value = ReportHelper.GetDataRowValue(row, this.FieldName);
            DateTime date = (value == null || value == DBNull.Value) ? DateTime.MinValue : Convert.ToDateTime(value);
            return GetCalendarItem(row, date, date, calendarSummary, rootObjects);
        }

        /// <summary>
        /// As the overload without providers, with the distinct actions every provider gives for
        /// the row.
        /// </summary>
        public CalendarItem ProcessRow(DataRow row, DateTime startDate, DateTime endDate, string calendarSummary, DataPair[] rootObjects, IReportFilterActionProvider[] actionProviders)
        {
            CalendarItem item = ProcessRow(row, startDate, endDate, calendarSummary, rootObjects);
            if (actionProviders != null)
            {
                item.EntityActions = actionProviders
                    .SelectMany(provider => provider.GetEntities(row) ?? new EntityReportAction[0])
                    .Distinct()
                    .ToArray();
            }
            return item;
        }

        /// <summary>
        /// Keeps the rows whose date lies in the range, both ends included.
        /// </summary>
        public virtual string GetRowFilter(DateTime startDate, DateTime endDate)
        {
            // The dates are written as invariant-culture #...# literals, which the DataTable
            // expression syntax reads as dates.
            string startDateString = string.Format(CultureInfo.InvariantCulture.DateTimeFormat, "#{0}#", startDate);
            string endDateString = string.Format(CultureInfo.InvariantCulture.DateTimeFormat, "#{0}#", endDate);

            return this.FieldName + " >= " + startDateString + " AND " + this.FieldName + " <= " + endDateString;
        }

        /// <summary>
        /// The summary is merged with the root objects when given, else with the row's own
        /// values; without a summary the item is named by the text of its date field.
        /// </summary>
        protected CalendarItem GetCalendarItem(DataRow row, DateTime startDate, DateTime endDate, string calendarSummary, DataPair[] rootObjects)
        {
            string name;
            if (string.IsNullOrEmpty(calendarSummary))
            {
                name = Convert.ToString(ReportHelper.GetDataRowValue(row, this.FieldName));
            }
            else
            {
                IDictionary<string, object> data = rootObjects != null
                    ? rootObjects.ToDictionary()
                    : row.Table.Columns.Cast<DataColumn>().ToDictionary(column => column.ColumnName, column => row.IsNull(column) ? null : row[column]);
                name = MergeDataUtility.GetRawMergedString(calendarSummary, data);
            }

            return new CalendarItem()
            {
                EntityName = name,
                StartDate = startDate,
                EndDate = endDate
            };
        }
    }
}
