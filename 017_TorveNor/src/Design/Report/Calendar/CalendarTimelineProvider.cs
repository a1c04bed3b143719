/*
 * Extends the calendar provider to items that span a range. Each row's start comes from FieldName
 * and its end from EndDateFieldName, and the row filter keeps rows whose span overlaps the
 * requested window.
 */
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer.Services.ContextData;
using System;
using System.Globalization;
using System.Data;

namespace TorveNor.Design.Report.Calendar
{
    public class CalendarTimelineProvider : CalendarProvider, ICalendarTimelineProvider
    {
        public string EndDateFieldName { get; set; }

        public override CalendarItem ProcessRow(DataRow row, DateTime startDate, DateTime endDate, string calendarSummary, DataPair[] rootObjects)
        {
            // A database null in either column leaves that date at DateTime.MinValue instead of
            // failing the conversion.
            DateTime startDateToUse = DateTime.MinValue;
            DateTime endDateToUse = DateTime.MinValue;

            object dataRowValueStart = ReportHelper.GetDataRowValue(row, this.FieldName);

            if (dataRowValueStart == DBNull.Value)
            {
                dataRowValueStart = null;
            }

            object dataRowValueEnd = ReportHelper.GetDataRowValue(row, this.EndDateFieldName);

            if (dataRowValueEnd == DBNull.Value)
            {
                dataRowValueEnd = null;
            }

            if (dataRowValueStart != null)
            {
                startDateToUse = Convert.ToDateTime(dataRowValueStart);
            }

            if (dataRowValueEnd != null)
            {
                endDateToUse = Convert.ToDateTime(dataRowValueEnd);
            }

            return GetCalendarItem(row, startDateToUse, endDateToUse, calendarSummary, rootObjects);
        }

        public override string GetRowFilter(DateTime startDate, DateTime endDate)
        {
            // Invariant culture inside # delimiters gives the date literal form that DataTable row
            // filter expressions accept.
            string startDateString = string.Format(CultureInfo.InvariantCulture.DateTimeFormat, "#{0}#", startDate);
            string endDateString = string.Format(CultureInfo.InvariantCulture.DateTimeFormat, "#{0}#", endDate);

            // Overlap test: a row matches when the window starts on or before the row's end and
            // ends on or after the row's start; for example, a window from day 1 to day 10 matches
            // a row spanning day 8 to day 15.
            return startDateString + " <= " + this.EndDateFieldName + " AND " + endDateString + " >= " + this.FieldName;
        }
    }
}
