/*
 * Stacked bar chart view that inherits everything from BarsChart and differs only in the
 * chart-type marker string it reports to the base class.
 */
namespace Decisions.UnitTests.Web.PageModels.Report.Views
{
    using Decisions.UnitTests.Web.PageModels.Report.Common;
    using JaltaTec.UnitTests.Web.PageModels.Report.Views;
    using JaltaTec.UnitTests.Web.PageModels.Report.Common;

    /// <summary>
    /// Implements stackedbars chart view.
    /// </summary>
    public class StackedBarsChart : BarsChart
    {
        protected override string ChartType => "chart-type-stacked-bars";

        public StackedBarsChart(ReportViewer reportViewer) : base(reportViewer)
        {
        }
    }
}
