/*
 * Action control for running a report. It locates its primary and secondary buttons by the bare
 * dp-primary-action-button and dp-secondary-action-button classes, with no container prefix.
 */
using TorveNor.Utilities.FrameworkUnitTests;
using OpenQA.Selenium;
using JaltaTec.UnitTests.Web.Extenders;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Reports
{
    public class RunReportButton : BasePageActionControl
    {
        #region Constructor
        protected override string PrimaryActionTypeCssSelector => ".dp-primary-action-button";
        protected override string SecondaryActionTypeCssSelector => ".dp-secondary-action-button";
        public RunReportButton(BasePage page,string componentId)
           : base(page, componentId)
        {
        }
        #endregion
    }
}
