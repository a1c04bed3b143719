/*
 * Chart part that gives tests a CommonBubblesChart tied to the part's main container.
 */
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using Decisions.UnitTests.Web.PageModels.PageControls.Reports;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Reports
{
    public class BubblesChartPart : BaseChartPart
    {
        private CommonBubblesChart bubblesChart = null;
        public BubblesChartPart(BasePage page, string componentId) : base(page, componentId)
        {
        }
        public CommonBubblesChart BubblesChart
        {
            get
            {
                // Created on the first read only; later reads return the same object, which also
                // holds a reference to this part.
                if (bubblesChart == null)
                    bubblesChart = new CommonBubblesChart(MainContainer, this);
                return bubblesChart;
            }
        }
    }
}
