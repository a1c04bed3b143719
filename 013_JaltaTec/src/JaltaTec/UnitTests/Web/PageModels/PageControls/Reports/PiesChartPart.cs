/*
 * Chart part that gives tests a CommonPiesChart bound to the part's main container.
 */
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using Decisions.UnitTests.Web.PageModels.PageControls.Reports;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Reports
{
    public class PiesChartPart : BaseChartPart
    {
        private CommonPiesChart pieChart = null;
        public PiesChartPart(BasePage page, string componentId) : base(page, componentId)
        {
        }
        public CommonPiesChart PieChart
        {
            get
            {
                // Created on the first read and reused afterwards; the chart receives this part
                // and its container.
                if (pieChart == null)
                    pieChart = new CommonPiesChart(MainContainer, this);
                return pieChart;
            }
        }
    }
}
