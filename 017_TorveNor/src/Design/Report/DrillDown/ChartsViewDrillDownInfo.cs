/*
 * Drill-down source for a chart. It finds the intersection data behind the chart identified by
 * ChartId in the source report context. It then asks the report view service for the matching
 * report context and data table for the requested page.
 */
using TorveNor.Utilities.Data;
using TorveNor.Design.Report.Matrix;
using Decisions.Models;

namespace TorveNor.Design.Report.DrillDown
{
    public class ChartsViewDrillDownInfo: BaseDrillDownInfo
    {
        public string ChartId { get; set; }
        public bool UseMatrixAsSource { get; set; }
        public ChartArrayModel ChartArrayModel { get; set; }

        protected override ReportData GetReportData(int pageIndex)
        {
            IntersectionData intersectionData = Service.Utils.ReportDrillDownHelper.GetIntersectionDataForChart(this.SourceReportContextId, this.ChartId, this.ChartArrayModel);
            // UseMatrixAsSource is forwarded unchanged; the returned pair is unpacked into
            // ReportData below.
            var reportViewContextData = Service.ReportViewService.GetContextAndDataTableForIntersection(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), this.SourceReportContextId, pageIndex, this.TextOutputType, intersectionData, this.UseMatrixAsSource);
            return new ReportData() { ReportContext = reportViewContextData.Item1, ReportDataTable = reportViewContextData.Item2 };
        }
    }
}
