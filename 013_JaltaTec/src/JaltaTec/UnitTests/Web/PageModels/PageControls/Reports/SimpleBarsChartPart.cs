/*
 * Simple bars chart page model with no members beyond its constructor, so all lookups and
 * assertions come from BarsChartPart.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using OpenQA.Selenium.Interactions;
using OpenQA.Selenium.Support.UI;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Reports
{
    public class SimpleBarsChartPart : BarsChartPart
    {
        #region Constructor
        public SimpleBarsChartPart(BasePage page,string componentId) : base(page, componentId) { }
        #endregion
    }
}
