/*
 * Lines chart page model that takes all behaviour from DotsChartPart and differs only in its type
 * name.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Reports
{
    public class LinesChartPart : DotsChartPart
    {
        #region Constructor
        public LinesChartPart(BasePage page, string componentId) : base(page, componentId) { }
        #endregion


    }
}
