/*
 * Reuses all behavior of the dots chart page model, overriding only the chart-type string the base
 * class exposes.
 */
using JaltaTec.UnitTests.Web.PageModels.Report.Common;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    public class LinesChart : DotsChart
    {
        protected override string ChartType => "chart-type-lines";
        public LinesChart(ReportViewer reportViewer) : base(reportViewer)
        {
        }
    }
}
