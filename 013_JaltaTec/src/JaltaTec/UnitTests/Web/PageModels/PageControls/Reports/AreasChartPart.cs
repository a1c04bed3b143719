/*
 * Chart part that gives tests a CommonAreaChart bound to the part's main container.
 */
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using Decisions.UnitTests.Web.PageModels.PageControls.Reports;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Reports
{
    public class AreasChartPart : BaseChartPart
    {
        private CommonAreaChart areaChart = null;
        public AreasChartPart(BasePage page, string componentId) : base(page, componentId)
        {
        }
        public CommonAreaChart AreaChart
        {
            get
            {
                // Created on the first read only and reused afterwards; the part itself is also
                // passed in with its container.
                if (areaChart == null)
                    areaChart = new CommonAreaChart(MainContainer, this);
                return areaChart;
            }
        }
    }
}
