/*
 * Drill-down for a calendar view: it asks ReportViewService for the source report's rows between
 * StartDate and EndDate, and the base class then caches the returned context and table.
 */
using TorveNor.Design.Report.Service;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.Design.Report.DrillDown
{
    public class CalendarViewDrillDownInfo : BaseDrillDownInfo
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }

        /// <summary>
        /// pageIndex is not used, so each call fetches the whole date range for the current user.
        /// </summary>
        protected override ReportData GetReportData(int pageIndex)
        {
            var (reportContext, dataTable) =
                ReportViewService.GetDrillCalendarData(UserContextHolder.GetCurrent(), SourceReportContextId, StartDate,
                    EndDate, TextOutputType);

            return new ReportData
            {
                ReportContext = reportContext,
                ReportDataTable = dataTable
            };
        }
    }
}
