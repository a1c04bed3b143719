/*
 * Drill-down source for one matrix cell: it resolves the cell's intersection data from CellId in
 * the source report context, then fetches that page's report context and data table.
 */
using TorveNor.Utilities.Data;
using TorveNor.Design.Report.Matrix;
using TorveNor.Design.Report.Service.Utils;
using Decisions.Models;

namespace TorveNor.Design.Report.DrillDown
{
    public class MatrixViewDrillDownInfo: BaseDrillDownInfo
    {
        public string CellId { get; set; }

        protected override ReportData GetReportData(int pageIndex)
        {
            IntersectionData intersectionData = ReportDrillDownHelper.GetIntersectionDataForMatrix(this.SourceReportContextId, this.CellId);
            // The final true sits where the chart drill-down passes its UseMatrixAsSource flag, so
            // matrix cells always use that mode.
            var result = Service.ReportViewService.GetContextAndDataTableForIntersection(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), 
                this.SourceReportContextId, 
                pageIndex, 
                this.TextOutputType, 
                intersectionData, true);
            return new ReportData()
            {
                ReportContext = result.Item1,
                ReportDataTable = result.Item2
            };
        }
    }
}
