/*
 * Stacked bars chart page model that only forwards the page and component id to BarsChartPart and
 * takes all its behaviour from that class.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Reports
{
    public class StackedBarsChartPart : BarsChartPart
    {
        #region Constructor
        public StackedBarsChartPart(BasePage page, string componentId) : base(page, componentId) { }
        #endregion
    }
}
