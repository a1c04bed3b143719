/*
 * Page object for a dots chart. It builds on AreasChart and overrides ChartType, so ChartMainDiv
 * looks for the chart-type-dots div. Colour checks go to a CommonDotsChart, created on first
 * access from ChartContainer and this chart.
 */
using JaltaTec.UnitTests.Web.PageModels.Report.Common;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    public class DotsChart : AreasChart
    {
        protected override string ChartType => "chart-type-dots";
        private CommonDotsChart dotChart = null;
        public DotsChart(ReportViewer reportViewer) : base(reportViewer)
        {
        }
        public CommonDotsChart DotChart
        {
            get
            {
                if (dotChart == null)
                    dotChart = new CommonDotsChart(ChartContainer, this);
                return dotChart;
            }

        }
        public void AssertAppliedColor(string intersectionText, string colorRGBAValue, string failMessage)
        {
            DotChart.AssertAppliedColor(intersectionText, colorRGBAValue, failMessage);
        }
    }
}
