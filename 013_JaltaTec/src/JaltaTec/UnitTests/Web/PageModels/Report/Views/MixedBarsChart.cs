using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using OpenQA.Selenium;
using OpenQA.Selenium.Support.PageObjects;

namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    /// <summary>
    /// Represents the Mixed bars chart views
    /// </summary>
    public class MixedBarsChart:ColumnsChart
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MixedBarsChart"/> class.
        /// </summary>
        /// <param name="reportViewer">The parent <see cref="ReportViewer"/> for this instance</param>
        public MixedBarsChart(ReportViewer reportViewer)
           : base(reportViewer)
        {
        }

        /// <summary>
        /// Gets the chart type Identifier
        /// </summary>
        protected override string ChartType => "chart-type-mixed-bars";

    }
}
