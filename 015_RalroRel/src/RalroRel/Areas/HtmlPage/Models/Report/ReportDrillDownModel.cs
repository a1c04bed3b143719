/*
 * Carries the state of a drill-down request: report, folder, context and instance ids; the tile,
 * chart and matrix cell that started it; grouping, sorting and navigation settings; calendar
 * bounds; series names; sub-calculated field definitions; and a title override.
 */
using System;
using TorveNor.Design.Report;
using TorveNor.Design.Report.SubcalcFields;
using Welnotec.Components.Page.ReportViewer;

namespace RalroRel.Areas.HtmlPage.Models.Report
{
    public class ReportDrillDownModel
    {
        public string ReportId { get; set; }
        public string FolderId { get; set; }
        public string ReportContextId { get; set; }
        public string InstanceId { get; set; }
        public string MatrixCellId { get; set; }
        public string TileId { get; set; }
        public string TileType { get; set; }
        public string TileName { get; set; }
        public string ReportSearchKey { get; set; }
        /// <summary>
        /// IsDrill and IsDrillDownComplete are separate flags and both start false.
        /// </summary>
        public bool IsDrill { get; set; }
        public string DrillDownMode { get; set; }
        public string ComponentId { get; set; }
        public string GroupingFields { get; set; }
        public string SortStyle { get; set; }
        public string ChartId { get; set; }
        public bool UseMatrixAsSource { get; set; }
        public string DrillDownFrom { get; set; }
        public string GridNavigationBehaviour { get; set; }
        public string ParentReportViewerInstanceId { get; set; }
        public bool IsDrillDownComplete { get; set; }
        /// <summary>
        /// The calendar bounds are kept as raw strings and are not parsed here.
        /// </summary>
        public String CalendarStartDate { get; set; }
        public String CalendarEndDate { get; set; }
        public string ChartAvailableSeriesNames { get; set; }
        /// <summary>
        /// Written with its full namespace, so the property type stays fixed even if another
        /// imported namespace also has a ChartType.
        /// </summary>
        public TorveNor.Design.Report.ChartType ChartType { get; set; }
        public string SeriesNames { get; set; }
        /// <summary>
        /// Null until set.
        /// </summary>
        public SubCalcFieldDefinition[] FieldsDefinition { get; set; }
        /// <summary>
        /// DrillDownReportTitle is paired with this flag; both are stored as given.
        /// </summary>
        public bool OverrideDrillDownReportTitle { get; set; }
        public string DrillDownReportTitle { get; set; }
        public ReportDrillDownModel()
        {
        }
    }
}
