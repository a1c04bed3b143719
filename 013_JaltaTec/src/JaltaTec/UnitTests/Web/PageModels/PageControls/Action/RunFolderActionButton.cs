/*
 * Folder variant of the run-flow action control, with the same primary and secondary selectors as
 * RunFlowButton plus its own button-type selector, ".Runflow-buttons".
 */
using System;

namespace JaltaTec.UnitTests.Web.PageModels.PageControls.Action
{
    public class RunFolderActionButton : BasePageActionControl
    {
        protected override string PrimaryActionTypeCssSelector => ".RunFlowButtons";

        protected override string ButtonTypeCssSelector => ".Runflow-buttons";

        protected override string SecondaryActionTypeCssSelector => ".RunFlowSecondaryButton";
        
        public RunFolderActionButton(BasePage page, string componentId) :
            base(page, componentId)
        { }
    }
}
