/*
 * Chart part that gives tests a CommonColumnsChart tied to the part's main container.
 */
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using Decisions.UnitTests.Web.PageModels.PageControls.Reports;
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Reports
{
    public class ColumnsChartPart : BaseChartPart
    {
        private CommonColumnsChart columnChart = null;
        public ColumnsChartPart(BasePage page, string componentId) : base(page, componentId)
        {
        }
        public CommonColumnsChart ColumnChart
        {
            get
            {
                // Created on the first read and reused afterwards; both the container and this
                // part are handed to the chart.
                if (columnChart == null)
                    columnChart = new CommonColumnsChart(MainContainer, this);
                return columnChart;
            }
        }
    }
}
