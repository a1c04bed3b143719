/*
 * Mixed bars chart page model that inherits all lookup and assert behaviour from ColumnsChartPart
 * and adds none of its own.
 */
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Reports
{
    public class MixedBarsChartPart : ColumnsChartPart
    {
        #region Constructor
        public MixedBarsChartPart(BasePage page, string componentId) : base(page, componentId) { }
        #endregion

       
    }
}
