/*
 * Drill-down source for a tile. Unlike the chart and matrix variants, it needs no intersection
 * lookup: it passes TileId and TileName straight to the report view service and wraps the returned
 * context and data table for the requested page.
 */
using TorveNor.Utilities.Data;
using TorveNor.Design.Report.Matrix;
using Decisions.Models;

namespace TorveNor.Design.Report.DrillDown
{
    public class TilesViewDrillDownInfo: BaseDrillDownInfo
    {
        public string TileId { get; set; }
        public string TileName { get; set; }

        protected override ReportData GetReportData(int pageIndex)
        {
            var result = Service.ReportViewService.GetReportTileDataContext(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), this.SourceReportContextId, pageIndex, this.TextOutputType, this.TileId, this.TileName);
            {
                return new ReportData()
                {
                    ReportContext = result.Item1,
                    ReportDataTable = result.Item2
                };
            }
        }      
    }
}
