/*
 * Chart part that gives tests a CommonDotsChart bound to the part's main container.
 */
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using Decisions.UnitTests.Web.PageModels.PageControls.Reports;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Reports
{
    public class DotsChartPart : BaseChartPart
    {
        private CommonDotsChart dotChart = null;
        public DotsChartPart(BasePage page, string componentId) : base(page, componentId)
        {
        }
        public CommonDotsChart DotChart
        {
            get
            {
                // Built once on the first read, then returned unchanged; this part is passed in
                // with its container.
                if (dotChart == null)
                    dotChart = new CommonDotsChart(MainContainer, this);
                return dotChart;
            }
        }
    }
}
