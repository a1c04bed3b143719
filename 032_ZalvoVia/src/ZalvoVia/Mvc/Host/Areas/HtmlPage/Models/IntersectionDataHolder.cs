/*
 * Defines the cached unit, which holds one cell's id, its intersection data and its parent kind.
 * Alongside it are the request objects that name a report context and cell; the chart subclass
 * fixes the kind to Chart and carries the chart model needed to rebuild series.
 */
using TorveNor.Design.Report.Matrix;
using Newtonsoft.Json;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    /// <summary>
    /// With IsReference false, Json.NET writes this type without $id and $ref reference markers.
    /// </summary>
    [JsonObject(IsReference = false)]
    public class IntersectionDataHolder
    {
        public string CellId { get; set; }
        public IntersectionData IntersectionData { get; set; }
        public IntersectionDataParentType IntersectionDataParentType { get; set; }
    }

    public class IntersectionDataHolderGetter
    {
        public string ReportContextId { get; set; }
        public string IntersectCellId { get; set; }
        public IntersectionDataParentType IntersectionDataParentType { get; set; }

        public IntersectionDataHolderGetter(string reportContextId, string intersectCellId,
                                            IntersectionDataParentType intersectionDataParentType)
        {
            ReportContextId = reportContextId;
            IntersectCellId = intersectCellId;
            IntersectionDataParentType = intersectionDataParentType;
        }
    }

    public class ChartIntersectionDataHolderGetter : IntersectionDataHolderGetter
    {
        /// <summary>
        /// Keeps the chart model so that a cache miss can rebuild holders from its series.
        /// </summary>
        public ChartIntersectionDataHolderGetter(
            string reportContextId, string intersectCellId, Decisions.Models.ChartArrayModel chartArrayModel)
            : base(reportContextId, intersectCellId, IntersectionDataParentType.Chart)
        {
            ChartArrayModel = chartArrayModel;
        }

        public Decisions.Models.ChartArrayModel ChartArrayModel { get; set; }
    }
}
