/*
 * Bullet chart view: it reports its chart-type marker to the base chart view and exposes a lazily
 * built CommonBulletsChart wrapper over the chart container.
 */
namespace Decisions.UnitTests.Web.PageModels.Report.Views
{
    using JaltaTec.UnitTests.Web.PageModels.Report.Views;
    using JaltaTec.UnitTests.Web.PageModels.Report.Common;
    using Decisions.UnitTests.Web.PageModels.Report.Common;

    /// <summary>
    /// Implements bullets chart view.
    /// </summary>
    public class BulletsChart : ChartsView
    {
        protected override string ChartType => "chart-type-bullet";

        private CommonBulletsChart bulletChart = null;

        public BulletsChart(ReportViewer reportViewer) : base(reportViewer)
        {
        }

        /// <summary>
        /// Gets the instance of charts object.
        /// </summary>
        public CommonBulletsChart BulletChart
        {
            get
            {
                // Builds a wrapper on first use, and again whenever the cached one reports
                // IsContainerStale, so callers always get one made from the current
                // ChartContainer.
                if (bulletChart == null || bulletChart.IsContainerStale)
                    bulletChart = new CommonBulletsChart(ChartContainer, this);
                return bulletChart;
            }
        }
    }
}
