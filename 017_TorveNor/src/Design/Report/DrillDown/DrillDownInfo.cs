/*
 * Defines the drill-down base. A subclass supplies report data, and GetReportViewContext stores
 * that data under ReportContextId in three caches before handing back the view context. ReportData
 * only pairs a view context with its data table.
 */
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report.Service.Utils;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using System.Data;

namespace TorveNor.Design.Report.DrillDown
{
    public abstract class BaseDrillDownInfo
    {
        public string SourceReportContextId { get; set; }
        public string ReportContextId { get; set; }

        public ReportTextOutputType TextOutputType { get; set; }

        protected abstract ReportData GetReportData(int pageIndex);

        /// <summary>
        /// The subclass fetch runs first and caching second, so the caches only ever receive what
        /// the subclass produced for this page.
        /// </summary>
        public ReportViewContext GetReportViewContext(int pageIndex)
        {
            var reportData = GetReportData(pageIndex);
            UpdateCaches(reportData.ReportContext, reportData.ReportDataTable);

            return reportData.ReportContext;
        }

        private void UpdateCaches(ReportViewContext reportViewContext, DataTable dataTable)
        {
            ReportViewContextStorage.UpdateContext(reportViewContext, ReportContextId);
            ReportDataTable.AddOrUpdate(ReportContextId, dataTable);
            // The drill-down object itself is cached under the same id, so the settings that
            // produced this view can be found next to its context and table.
            ReportDrillDownData.AddOrUpdate(ReportContextId, this);
        }
    }
    public class ReportData
    {
        public ReportViewContext ReportContext { get; set; }
        public DataTable ReportDataTable { get; set; }
    }
}
