using NorbeTix.UI.Controls;
using TorveNor.Design.Report.SubcalcFields;
using Welnotec.Components.Page.Charts;

namespace Decisions.Models
{
    /// <summary>
    /// ViewModel to Chart information being sent to the Client when the dashboard is requested.
    /// </summary>
    public class ReportChartModel
    {
        /// <summary>
        /// Gets or sets the Name of the Chart.
        /// </summary>
        public string ChartName { get; set; }

        /// <summary>
        /// Gets or sets the ReportContextId for this chart to which the chart belongs.
        /// </summary>
        public string ReportContextId { get; set; }

        /// <summary>
        /// Gets or sets the previous ReportContextId for this chart to which the chart belongs.
        /// </summary>
        public string OldContextId { get; set; }

        /// <summary>
        /// Gets or sets the parent FolderId for this chart to which the chart belongs.
        /// </summary>
        public string FolderId { get; set; }

        /// <summary>
        /// Gets or sets the reportId for this chart to which the chart belongs.
        /// </summary>
        public string ReportId { get; set; }

        /// <summary>
        /// Gets or sets the instance Id of the report which includes this chart.
        /// </summary>
        public string InstanceId { get; set; }

        /// <summary>
        /// Gets or sets the Type of the Chart.
        /// </summary>
        public string ChartType { get; set; }

        /// <summary>
        /// Gets or sets the FieldName which belongs to the chart.
        /// </summary>
        public string FieldName { get; set; }

        /// <summary>
        /// Gets or sets the No data message.
        /// </summary>
        public string NoDataMessage { get; set; }

        /// <summary>
        /// Gets or sets the Grid mode.
        /// </summary>
        public string DataDrillmode { get; set; }

        /// <summary>
        /// Returns whether Design mode is turned on.
        /// </summary>
        public bool IsInDesignMode { get; set; }

        /// <summary>
        /// Gets or sets the flag to disable/enable the drilldown.
        /// </summary>
        public bool DisableDrillDown { get; set; }

        /// <summary>
        /// Gets or sets the select box with all the GroupBy options.
        /// </summary>
        public string GroupByOptions { get; set; }

        /// <summary>
        /// Indicates whether the DrillDown title should be overriden.
        /// </summary>
        public bool OverrideDrillDownTitle { get; set; }

        /// <summary>
        /// When <see cref="OverrideDrillDownTitle"/> is true, this title is used in the DrillDown context section.
        /// </summary>
        public string DrillDownTitle { get; set; }
    }
}
