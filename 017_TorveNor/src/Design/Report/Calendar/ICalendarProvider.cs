/*
 * Turns report data rows into calendar items for a date range. Each of the four ProcessRow
 * overloads adds one parameter to the one before: summary text, then root objects, then filter
 * action providers. GetRowFilter takes the same start and end dates and returns a filter string.
 */
using System;
using System.Data;
using TorveNor.Design.Report;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Report.Calendar;

public interface ICalendarProvider
{
    string FieldName { get; set; }

    CalendarItem ProcessRow(DataRow row, DateTime startDate, DateTime endDate);
    CalendarItem ProcessRow(DataRow row, DateTime startDate, DateTime endDate, string calendarSummary);
    CalendarItem ProcessRow(DataRow row, DateTime startDate, DateTime endDate, string calendarSummary, DataPair[] rootObjects);
    CalendarItem ProcessRow(DataRow row, DateTime startDate, DateTime endDate, string calendarSummary, DataPair[] rootObjects, IReportFilterActionProvider[] actionProviders);

    string GetRowFilter(DateTime startDate, DateTime endDate);
}
