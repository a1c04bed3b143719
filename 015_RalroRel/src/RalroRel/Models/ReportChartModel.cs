/*
 * Property bag for one report chart. It holds where the report lives (folder, report, instance and
 * context ids, plus an older context id), how the chart is drawn (type, field, grouping, no-data
 * message) and its drill-down behaviour. Each optional title override pairs a flag with its text.
 * It also carries a designer view context.
 */
using TorveNor.Design.Report.Service.Comunication;

namespace RalroRel.Models
{
    public class ReportChartModel
    {

        public string ChartName { get; set; }
        public string ReportContextId { get; set; }
        public string OldContextId { get; set; }
        public string FolderId { get; set; }
        public string ReportId { get; set; }
        public string InstanceId { get; set; }
        public string ChartType { get; set; }
        public string FieldName { get; set; }
        public string NoDataMessage { get; set; }
        public string DataDrillmode { get; set; }
        public bool IsInDesignMode { get; set; }
        public bool DisableDrillDown { get; set; }
        public string GroupByOptions { get; set; }
        public bool OverrideDrillDownTitle { get; set; }
        public string DrillDownTitle { get; set; }
        public bool OverrideDrillDownReportTitle { get; set; }
        public string DrillDownReportTitle { get; set; }
        public ReportViewContext DesignerReportViewContext { get; set; }

    }
}
