/*
 * Ring chart view that keeps all of PiesChart's behaviour and changes only the chart-type marker
 * string it reports.
 */
namespace Decisions.UnitTests.Web.PageModels.Report.Views
{
    using JaltaTec.UnitTests.Web.PageModels.Report.Common;
    using JaltaTec.UnitTests.Web.PageModels.Report.Views;

    /// <summary>
    /// Implements rings chart view.
    /// </summary>
    public class RingsChart : PiesChart
    {
        protected override string ChartType => "chart-type-ring";

        public RingsChart(ReportViewer reportViewer) : base(reportViewer)
        {
        }
    }
}
