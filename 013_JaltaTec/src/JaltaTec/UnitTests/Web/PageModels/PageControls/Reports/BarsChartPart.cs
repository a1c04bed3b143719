/*
 * Chart part that gives tests a CommonBarsChart bound to the part's main container.
 */
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using Decisions.UnitTests.Web.PageModels.PageControls.Reports;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Reports
{
    public class BarsChartPart : BaseChartPart
    {
        private CommonBarsChart barChart = null;
        public BarsChartPart(BasePage page, string componentId) : base(page, componentId)
        {
        }
        public CommonBarsChart BarChart
        {
            get
            {
                // Built on the first read, then the same instance is returned; the part passes
                // itself along with its container.
                if (barChart == null)
                    barChart = new CommonBarsChart(MainContainer, this);
                return barChart;
            }
        }
    }
}
