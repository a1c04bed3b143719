/*
 * Page model for a win/loss bars chart component, found by its component id through BaseChartPart.
 * It adds one member, a CommonWinLossChart. That chart is built on first access over MainContainer
 * with this part as its owner, and reused on every later access.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using Decisions.UnitTests.Web.PageModels.Common;
using Decisions.UnitTests.Web.PageModels.Action;
using Decisions.UnitTests.Web.PageModels.Dialogs;
using JaltaTec.UnitTests.Web;
using TorveNor.Utilities;
using OpenQA.Selenium;
using TorveNor.Utilities.FrameworkUnitTests;
using JaltaTec.UnitTests.Web.Extenders;
using OpenQA.Selenium.Support.PageObjects;
using JaltaTec.UnitTests.Web.PageModels.PropertyGrid;
using JaltaTec.UnitTests.Web.PageModels.Report;
using JaltaTec.UnitTests.Web.PageModels.Report.Common;
using Decisions.UnitTests.Web.PageModels.PageControls.Reports;

namespace Decisions.UnitTests.Web.PageModels.PageControls.Reports
{
    internal class WinLossBarsChartPart : BaseChartPart
    {
        private CommonWinLossChart winLossChart = null;

        public WinLossBarsChartPart( BasePage page, string componentId ) : base( page, componentId )
        {
        }
        public CommonWinLossChart WinLossChart
        {
            get
            {
                // Built once, so the chart keeps the MainContainer element read at first access.
                if ( winLossChart == null )
                    winLossChart = new CommonWinLossChart( MainContainer, this );
                return winLossChart;
            }
        }
    }
}
