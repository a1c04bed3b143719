/*
 * Action control for flow runs that only sets the primary and secondary CSS class selectors; all
 * behaviour comes from BasePageActionControl.
 */
using OpenQA.Selenium;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Action
{
    public class RunFlowButton : BasePageActionControl
    {
        protected override string PrimaryActionTypeCssSelector => ".RunFlowButtons";

        protected override string SecondaryActionTypeCssSelector => ".RunFlowSecondaryButton";

        public RunFlowButton(BasePage page, string componentId) :
            base(page, componentId)
        { }
    }
}
