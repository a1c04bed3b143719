/*
 * Rings chart page model that behaves as PiesChartPart does. Its element, action and assert
 * regions are empty, so every member comes from the base class.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Reports
{
    public class RingsChartPart : PiesChartPart
    {
        #region Constructor
        public RingsChartPart(BasePage page, string componentId) : base(page, componentId){ }
        #endregion

        #region Elements
        #endregion

        #region UI Actions
        #endregion

        #region Asserts
        #endregion
    }
}
